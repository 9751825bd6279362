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
        /// The output site plan tab's composite use zone, drawn on the site canvas.
        /// </summary>
        public void ShowCompositeZone(bool show)
        {
            OutputSitePlanTab.ShowCompositeZone(SitePlan2D, SamplesTb, show);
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
        /// Clears the selection glow as the output tab does.
        /// </summary>
        private void UnselectAllObjects(PanelControl2D designPanel)
        {
            OutputTab.UnselectAllObjects(designPanel);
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
