using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PdfSharp.Drawing;
using PlayDesigner.UI;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.Data_Structures
{
    public partial class PdfSiteExporter
    {
        #region Log location

        /// <summary>
        /// Folder and file of the export log that a render step opens when its caller passed no
        /// LogManager.
        /// </summary>
        public string OutputDirectory { get; set; } = System.IO.Path.GetTempPath();
        public string OutputFileName { get; set; } = "PdfSiteExporterLog.txt";

        #endregion

        #region Units and points

        // WPF units (96 per inch) to PDF points (72 per inch): the same conversion as ExportSiteToPDF.
        private static double ConvertToPoints(double valueInPixels)
        {
            return ExportSiteToPDF.ConvertToPoints(valueInPixels);
        }

        private static Task<double> ConvertToPointsAsync(double valueInPixels)
        {
            return Task.FromResult(ConvertToPoints(valueInPixels));
        }

        // Rotates a point about a centre by degrees, as the site plan does (SitePlan.RotatePoint).
        private static Point RotatePoint(Point point, Point rotationCenter, double rotationAngle)
        {
            return SitePlan.RotatePoint(point, rotationAngle, rotationCenter);
        }

        private static Task<Point> RotatePointAsync(Point point, Point rotationCenter, double rotationAngle)
        {
            return Task.FromResult(RotatePoint(point, rotationCenter, rotationAngle));
        }

        #endregion

        #region Bounds

        // Bounds of an element on the site canvas, as ExportSiteToPDF measures them.
        private static Rect GetElementBounds(UIElement element, PanelControl2D viewCanvas)
        {
            return ExportSiteToPDF.GetElementBounds(element, viewCanvas);
        }

        private static Task<Rect> GetElementBoundsAsync(UIElement element, PanelControl2D viewCanvas)
        {
            return Task.FromResult(GetElementBounds(element, viewCanvas));
        }

        /// <summary>
        /// Bounds of an element inside a component's canvas, turned with the component about its
        /// insertion point: the box around the rotated corners.
        /// </summary>
        private static Rect GetCanvasElementBounds(UIElement element, Canvas canvas, double rotation, Point insertionPoint)
        {
            double left = Canvas.GetLeft(element);
            double top = Canvas.GetTop(element);
            if (double.IsNaN(left)) left = 0;
            if (double.IsNaN(top)) top = 0;

            Rect bounds;
            if (element is Path path && path.Data != null)
            {
                bounds = path.Data.Bounds;
                if (!bounds.IsEmpty)
                    bounds.Offset(left, top);
            }
            else if (element is Line line)
            {
                bounds = new Rect(new Point(line.X1 + left, line.Y1 + top), new Point(line.X2 + left, line.Y2 + top));
            }
            else if (element is FrameworkElement frameworkElement)
            {
                bounds = new Rect(left, top, frameworkElement.ActualWidth, frameworkElement.ActualHeight);
            }
            else
            {
                bounds = new Rect(0, 0, canvas.ActualWidth, canvas.ActualHeight);
            }

            if (rotation == 0 || bounds.IsEmpty)
                return bounds;

            Point[] corners = { bounds.TopLeft, bounds.TopRight, bounds.BottomLeft, bounds.BottomRight };
            Rect rotated = Rect.Empty;
            foreach (Point corner in corners)
                rotated.Union(RotatePoint(corner, insertionPoint, rotation));
            return rotated;
        }

        #endregion

        #region Drawing helpers

        // Adds the tags not yet in the list, keeping their order.
        private static List<string> AppendUniqueItems(List<string> items, List<string> newItems)
        {
            List<string> result = items ?? new List<string>();
            if (newItems == null)
                return result;

            foreach (string item in newItems)
            {
                if (!result.Contains(item))
                    result.Add(item);
            }
            return result;
        }

        // Draw order: a Component2D by its own ZIndex, anything else by Panel.ZIndex.
        private static int GetEffectiveZIndex(UIElement element)
        {
            return (element is Component2D component) ? component.ZIndex : Panel.GetZIndex(element);
        }

        /// <summary>
        /// A solid PDF brush for a WPF fill, with the brush opacity in its alpha; a gradient uses
        /// its first stop. Null when there is nothing to fill with.
        /// </summary>
        private static XBrush HandleBrushOptimized(Brush fill)
        {
            Color color;
            if (fill is SolidColorBrush solid)
                color = solid.Color;
            else if (fill is GradientBrush gradient && gradient.GradientStops.Count > 0)
                color = gradient.GradientStops[0].Color;
            else
                return null;

            byte alpha = (byte)(color.A * fill.Opacity);
            if (alpha == 0)
                return null;

            return new XSolidBrush(XColor.FromArgb(alpha, color.R, color.G, color.B));
        }

        /// <summary>
        /// The path's geometry as figures of lines and arcs, the two segment kinds the path
        /// drawing handles; other segments become lines through their flattened points. Null for
        /// a path without data and for an ellipse (measured, never drawn).
        /// </summary>
        private static PathGeometry ConvertPathGeometry(Path path)
        {
            if (path == null || path.Data == null || path.Data is EllipseGeometry)
                return null;

            PathGeometry source = path.Data as PathGeometry ?? PathGeometry.CreateFromGeometry(path.Data);
            PathGeometry result = new PathGeometry { FillRule = source.FillRule };

            foreach (PathFigure figure in source.Figures)
            {
                PathFigure converted = new PathFigure { StartPoint = figure.StartPoint, IsClosed = figure.IsClosed, IsFilled = figure.IsFilled };
                Point current = figure.StartPoint;

                foreach (PathSegment segment in figure.Segments)
                {
                    if (segment is LineSegment lineSegment)
                    {
                        converted.Segments.Add(lineSegment.Clone());
                        current = lineSegment.Point;
                    }
                    else if (segment is ArcSegment arcSegment)
                    {
                        converted.Segments.Add(arcSegment.Clone());
                        current = arcSegment.Point;
                    }
                    else
                    {
                        PathFigure single = new PathFigure { StartPoint = current };
                        single.Segments.Add(segment.Clone());
                        PathGeometry flat = new PathGeometry(new[] { single }).GetFlattenedPathGeometry();

                        foreach (PathFigure flatFigure in flat.Figures)
                        {
                            foreach (PathSegment flatSegment in flatFigure.Segments)
                            {
                                IEnumerable<Point> points = flatSegment is PolyLineSegment polyLine
                                    ? polyLine.Points
                                    : flatSegment is LineSegment flatLine ? new[] { flatLine.Point } : Enumerable.Empty<Point>();
                                foreach (Point point in points)
                                {
                                    converted.Segments.Add(new LineSegment(point, segment.IsStroked));
                                    current = point;
                                }
                            }
                        }
                    }
                }

                result.Figures.Add(converted);
            }

            return result;
        }

        /// <summary>
        /// DrawPathAsync for the synchronous component pass. It is given its own log, so that every
        /// step it awaits has already completed and nothing waits on the calling thread.
        /// </summary>
        private void DrawPath(Component2D component, Path path, XGraphics gfx, double baseLeft, double baseTop,
            double rotationAngle, Point insertionPoint, BoundsTracker boundsTracker, bool computeBoundsOnly,
            bool useWpfCoordinates, double boundsX, double boundsY, double scale, double translateX,
            double translateY, bool fillOnly)
        {
            LogManager logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName), false);
            DrawPathAsync(component, path, gfx, baseLeft, baseTop, rotationAngle, insertionPoint, boundsTracker,
                computeBoundsOnly, useWpfCoordinates, boundsX, boundsY, scale, translateX, translateY, fillOnly,
                logManager).GetAwaiter().GetResult();
        }

        /// <summary>
        /// One log line per element type with its count ("Component2D: 12"), by type name.
        /// </summary>
        private static Task<List<string>> CountObjectTypesAsync(List<UIElement> elements)
        {
            List<string> counts = elements
                .Where(element => element != null)
                .GroupBy(element => element.GetType().Name)
                .OrderBy(group => group.Key)
                .Select(group => $"{group.Key}: {group.Count()}")
                .ToList();
            return Task.FromResult(counts);
        }

        #endregion
    }
}
