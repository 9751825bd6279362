using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using Path = System.Windows.Shapes.Path;
using Polygon = System.Windows.Shapes.Polygon;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Site plan members its other pieces call that no piece declared: the composite use zone,
    /// snapshots for saving, footing table data and canvas helpers.
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Composite use zone

        /// <summary>
        /// The site plan's copy of the output site plan tab's composite use zone: the union of the
        /// components' outlines drawn as one dashed "UseZone" path on the site canvas.
        /// </summary>
        public void ShowCompositeZone(bool show)
        {
            // The Tag is read without a null check, so every Path placed directly on the panel
            // needs a non-null Tag, or ToString throws.
            IEnumerable<Path> zNLPath = SitePlan2D.Children.Cast<UIElement>()
                .Where(temp => temp is Path && (temp as Path).Tag.ToString() == "UseZone").Select(temp => temp as Path);

            // ToArray takes a snapshot before removing, because removing children while the lazy
            // query still enumerates them would invalidate the enumeration.
            foreach (Path tempPath in zNLPath.ToArray())
            {
                SitePlan2D.Children.Remove(tempPath);
            }

            List<Path> zNLPathList = new List<Path>();

            Path tempComponentShapes = new Path();

            foreach (UIElement uie in SitePlan2D.Children)
            {
                if (uie is Component2D)
                {
                    Component2D component2D = uie as Component2D;

                    if (component2D.Content is Canvas)
                    {
                        Canvas drawableCanvas = component2D.Content as Canvas;

                        foreach (UIElement uie2 in drawableCanvas.Children)
                        {
                            if (uie2 is Path)
                            {
                                Path temp = uie2 as Path;

                                zNLPathList.Add(temp);

                                //get path data for the path and clone it
                                Geometry g = temp.Data.Clone();

                                TranslateTransform tempTrans = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                RotateTransform rotateTrans = new RotateTransform(-component2D.Rotation, component2D.Position.X, component2D.Position.Y);

                                g.Transform = new MatrixTransform(g.Transform.Value * tempTrans.Value);
                                g.Transform = new MatrixTransform(g.Transform.Value * rotateTrans.Value);

                                CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, tempComponentShapes.Data, g);
                                tempComponentShapes.Data = combinedGeometry;
                            }
                        }
                    }
                }
            }

            // With show false, only the old outlines are cleared and the component strokes are
            // restored below.
            if (show && tempComponentShapes.Data != null)
            {
                //get the outlined geometry of the combined component shapes
                PathGeometry pathGeo = tempComponentShapes.Data.GetOutlinedPathGeometry();

                List<Point> ptsList = new List<Point>();

                foreach (PathFigure figure in pathGeo.Figures)
                {
                    Path tempPath = new Path();

                    //create a new path geometry containing only this figure
                    var figureGeo = new PathGeometry();
                    figureGeo.Figures.Add(figure);

                    Point testFirst;
                    Point testAngle;

                    int sampleCount = 1000;

                    try
                    {
                        Int32.TryParse(SamplesTb.Text, out sampleCount);

                        if (sampleCount < 5)
                        {
                            sampleCount = 5;
                            SamplesTb.Text = String.Format("{0}", sampleCount);
                        }
                        else if (sampleCount > 1000)
                        {
                            sampleCount = 1000;
                            SamplesTb.Text = String.Format("{0}", sampleCount);
                        }
                    }
                    catch
                    {
                        sampleCount = 1000;
                        SamplesTb.Text = String.Format("{0}", sampleCount);
                    }

                    for (int i = 0; i < sampleCount; i++)
                    {
                        double dist = (double)i / (sampleCount - 1);
                        figureGeo.GetPointAtFractionLength(dist, out testFirst, out testAngle);

                        ptsList.Add(testFirst);

                        // These markers have a transparent stroke, so they are invisible. They are
                        // tagged "TEMP_DOT" so that show = false can find and remove them.
                        Line l = new Line()
                        {
                            X1 = testFirst.X,
                            Y1 = testFirst.Y,
                            X2 = testFirst.X + .1,
                            Y2 = testFirst.Y + .1,
                            Stroke = Brushes.Transparent,
                            StrokeThickness = 4,
                            Opacity = 0.5,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Tag = "TEMP_DOT"
                        };

                        SitePlan2D.Children.Add(l);                        
                    }

                    {
                        tempPath.Data = figureGeo;
                        // The "UseZone" tag lets later calls find this outline, both to measure it
                        // and to remove it.
                        tempPath.Tag = "UseZone";
                        tempPath.Stroke = Brushes.Black;
                        tempPath.StrokeDashArray = new DoubleCollection { 10, 5 };
                        tempPath.StrokeThickness = 0.5;
                        tempPath.Opacity = 1.0;

                        SitePlan2D.Children.Add(tempPath);
                    }
                }
            }

            // Cleanup of the TEMP_DOT and TEMP shapes sits inside this loop, so it runs only when
            // at least one component path exists.
            foreach(Path drawPath in zNLPathList)
            {
                if(show)
                {
                    // While the composite outline is shown, the individual component outlines are
                    // hidden so that only the merged boundary is visible.
                    drawPath.Stroke = Brushes.Transparent;
                }
                else
                {
                    drawPath.Stroke = Brushes.Black;

                    List<Line> lineList = new List<Line>();
                    List<Polygon> polyList = new List<Polygon>();

                    foreach (object obj in SitePlan2D.Children)
                    {
                        if(obj is Line && (obj as Line).Tag != null && (obj as Line).Tag.ToString() == "TEMP_DOT")
                        {
                            lineList.Add(obj as Line);
                        }

                        if (obj is Polygon && (obj as Polygon).Tag != null && (obj as Polygon).Tag.ToString() == "TEMP")
                        {
                            polyList.Add(obj as Polygon);
                        }
                    }

                    foreach(Line remLine in lineList)
                    {
                        SitePlan2D.Children.Remove(remLine);
                    }

                    foreach (Polygon remPoly in polyList)
                    {
                        SitePlan2D.Children.Remove(remPoly);
                    }
                }
            }

            SitePlan2D.UpdateLayout();
        }

        #endregion

        #region Geometry and selection

        /// <summary>
        /// ShowGeometry marshalled to the UI thread, like RemoveFootingLabelsCanvasAsync.
        /// </summary>
        public async Task ShowGeometryAsync()
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() => ShowGeometry());
            });
        }

        /// <summary>
        /// Clears the selection glow on the panel's children and one level of nested canvas
        /// children.
        /// </summary>
        private void UnselectAllObjects(PanelControl2D designPanel)
        {
            if (designPanel != null)
            {
                foreach (UIElement element in designPanel.Children)
                {
                    element.Effect = null;
                    if (element is Canvas)
                    {
                        Canvas c = element as Canvas;
                        foreach (UIElement ele in c.Children)
                        {
                            ele.Effect = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unselects every structure on the site canvas (the click landed on empty ground).
        /// </summary>
        private void UnSelectAll2D()
        {
            UnselectAllObjects(SitePlan2D);
        }

        /// <summary>
        /// The content canvases of the components on the panel, the structures and the
        /// components inside them (each canvas's Parent is its Component2D). The label commands
        /// match these against a label's DependentComponent.
        /// </summary>
        private List<Canvas> GetAllOutputCanvas(PanelControl2D designPanel)
        {
            List<Canvas> canvases = new List<Canvas>();
            AddComponentCanvases(designPanel.Children, canvases);
            return canvases;
        }

        private static void AddComponentCanvases(UIElementCollection children, List<Canvas> canvases)
        {
            foreach (UIElement element in children)
            {
                if (element is Component2D component && component.Content is Canvas canvas)
                {
                    canvases.Add(canvas);
                    AddComponentCanvases(canvas.Children, canvases);
                }
            }
        }

        /// <summary>
        /// Removes the temporary outline rectangles (DrawRectangleInComp2D) so they are not
        /// measured or handled with the labels: with inComponents those in the components'
        /// canvases, with onPanel those placed on the panel itself.
        /// </summary>
        private void PurgeAllDevObjects(PanelControl2D designPanel, bool inComponents, bool onPanel)
        {
            List<UIElement> panelRectangles = new List<UIElement>();

            foreach (UIElement element in designPanel.Children)
            {
                if (onPanel && IsDevRectangle(element))
                    panelRectangles.Add(element);

                if (inComponents && element is Component2D component && component.Content is Canvas canvas)
                {
                    List<UIElement> rectangles = canvas.Children.Cast<UIElement>().Where(IsDevRectangle).ToList();
                    foreach (UIElement rectangle in rectangles)
                        canvas.Children.Remove(rectangle);
                }
            }

            foreach (UIElement element in panelRectangles)
                designPanel.Children.Remove(element);
        }

        private static bool IsDevRectangle(UIElement element)
        {
            return element is Rectangle rectangle && rectangle.Tag?.ToString() == "DevRectangle";
        }

        #endregion

        #region Component helpers

        /// <summary>
        /// A point of a component's canvas in panel coordinates, truncated to whole units as
        /// DesignTabFunctions.GetRelativeMatePoint does; (-1, -1) when it cannot be placed.
        /// </summary>
        private Point GetRelativeMatePoint(PanelControl2D designPanel, Component2D component, Point localPoint)
        {
            try
            {
                Point panelPoint = component.TranslatePoint(localPoint, designPanel);
                Point truncPoint = new Point(Math.Truncate(panelPoint.X), Math.Truncate(panelPoint.Y));
                if (truncPoint == new Point())
                    return new Point(-1, -1);
                return truncPoint;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetRelativeMatePoint\n{0}", ex.Message));
                return new Point(-1, -1);
            }
        }

        /// <summary>
        /// A detached copy of the component's path whose tag contains the given word (OUTLINE,
        /// USEZONE), for measuring; null when the component has none.
        /// </summary>
        private Path GetBoundingPathFromComponent2D(Component2D component, string tag)
        {
            if (!(component.Content is Canvas canvas))
                return null;

            Path outline = canvas.Children.OfType<Path>()
                .FirstOrDefault(path => path.Data != null && path.Tag != null && path.Tag.ToString().ToUpper().Contains(tag.ToUpper()));
            if (outline == null)
                return null;

            return new Path
            {
                Data = outline.Data.Clone(),
                Stroke = outline.Stroke,
                StrokeThickness = outline.StrokeThickness,
                Tag = outline.Tag
            };
        }

        /// <summary>
        /// An outline rectangle to place in a component's canvas (a development aid, removed by
        /// PurgeAllDevObjects).
        /// </summary>
        private Rectangle DrawRectangleInComp2D(double width, double height, Brush brushColor, Component2D component)
        {
            return new Rectangle
            {
                Width = width,
                Height = height,
                Stroke = brushColor,
                StrokeThickness = 1,
                Fill = Brushes.Transparent,
                IsHitTestVisible = false,
                Tag = "DevRectangle"
            };
        }

        #endregion

        #region Footing tables

        /// <summary>
        /// Keeps the footing tables' layout in the site information that is saved with the site
        /// plan: table margins (from the table canvases when shown), font sizes, columns and rows.
        /// </summary>
        public void UpdateFootingTableData(PanelControl2D designPanel)
        {
            Canvas motTable = Get_MOT_TableCanvas(designPanel);
            if (motTable != null)
                TopViewSiteInformation.Instance.MOTMargin = new Thickness(motTable.Margin.Left, motTable.Margin.Top, 0, 0);

            Canvas mltTable = Get_MLT_TableCanvas(designPanel);
            if (mltTable != null)
                TopViewSiteInformation.Instance.MLTMargin = new Thickness(mltTable.Margin.Left, mltTable.Margin.Top, 0, 0);

            TopViewSiteInformation.Instance.MOTFontSize = _MOT_FontSize;
            TopViewSiteInformation.Instance.MOTLabelFontSize = _MOT_LabelFontSize;
            TopViewSiteInformation.Instance.MOTColumns = _MOT_Columns;
            TopViewSiteInformation.Instance.MOTRows = _MOT_Rows;
        }

        #endregion

        #region Snapshots

        /// <summary>
        /// DPI is always 96. Scale follows the 3D paper size, as the output window reads it:
        /// letter and legal (8.5 x 11, 8.5 x 14) give 4, ledger (11 x 17) 6, Arch D (24 x 36) 8;
        /// anything else keeps 4.
        /// </summary>
        public (int dpi, int scale) GetDPIandScale()
        {
            int dpi = 96;
            int scale = 4;

            switch (PaperSize3DCb.SelectionBoxItem?.ToString())
            {
                case "Letter":
                case "Legal":
                case "8.5 x 11":
                case "8.5 x 14":
                    scale = 4;
                    break;
                case "Ledger":
                case "11 x 17":
                    scale = 6;
                    break;
                case "Arch D":
                case "24 x 36":
                    scale = 8;
                    break;
            }

            return (dpi, scale);
        }

        /// <summary>
        /// Renders the 3D view at scale times its size into the site plan's 3D image, the picture
        /// the output documents print. With whiteBackground the view is drawn over white.
        /// </summary>
        public void Canvas3DSnapShot(Viewport3D viewport, int dpi, int scale, bool whiteBackground)
        {
            try
            {
                viewport.UpdateLayout();
                int width = (int)(viewport.ActualWidth * scale);
                int height = (int)(viewport.ActualHeight * scale);
                if (width <= 0 || height <= 0)
                    return;

                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    Rect rect = new Rect(new Size(width, height));
                    if (whiteBackground)
                        dc.DrawRectangle(Brushes.White, null, rect);
                    dc.DrawRectangle(new VisualBrush(viewport), null, rect);
                }

                RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Pbgra32);
                bitmap.Render(dv);
                TopViewSiteInformation.Instance.SitePlanImage3D = bitmap;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Canvas3DSnapShot\n{0}", ex.Message));
            }
        }

        #endregion
    }
}
