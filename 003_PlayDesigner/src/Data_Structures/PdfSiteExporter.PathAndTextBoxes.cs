/*
 * Turns WPF path geometry, text boxes, leaders and lines into PdfSharp drawing calls on an
 * XGraphics page, as one part of the PdfSiteExporter class. DrawPathAsync maps each path point
 * from component space to page points through its own local transform, and works in one of three
 * modes: collecting extents into a BoundsTracker, building one XGraphicsPath to fill, or stroking
 * segment by segment with black pens. In the fill and stroke modes, arcs are flattened into
 * straight pieces by ArcToLinesAsync. RenderTextBox and RenderQuavivanTextBox place text at the
 * box's Canvas position, optionally rotated about a parent centre, then convert, scale, translate,
 * wrap and align it line by line; the second then hands its leader to RenderLeaderLine, which
 * draws the shaft and an open arrowhead. RenderLine draws a single WPF Line, and every method
 * reads shared exporter settings such as the font and pen modifiers, the excluded tags and the
 * output location used to open a LogManager when none is passed in.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Utilities;
using PlayDesignerData;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using WinForms = System.Windows.Forms;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Handles export to PDF format.
    /// </summary>
    public partial class PdfSiteExporter
    {
        /// <summary>
        /// Either records page-point extents or draws the path, depending on computeBoundsOnly and
        /// fillOnly. Extents are stored before the boundsX/boundsY shift, scale and translation,
        /// while drawn points pass through all of them, so the boundsX, boundsY, scale and
        /// translate arguments of a drawing call move those same unshifted coordinates onto the
        /// page.
        /// </summary>
        private async Task DrawPathAsync(
            Component2D component,
            Path path,
            XGraphics gfx,
            double baseLeft,
            double baseTop,
            double rotationAngle,
            Point insertionPoint,
            BoundsTracker boundsTracker = null,
            bool computeBoundsOnly = false,
            bool useWpfCoordinates = false,
            double boundsX = 0,
            double boundsY = 0,
            double scale = 1.0,
            double translateX = 0,
            double translateY = 0,
            bool fillOnly = false, LogManager logManager = null)
        {
            Component2D parentComponent2D;

            double parentRotation = 0;
            Point parentRotationAxis = new Point(0, 0);

            if (component.Parent is Canvas parentcanvas && (parentComponent2D = parentcanvas.Parent as Component2D) != null)
            {
                parentRotation = parentComponent2D.Rotation;
                parentRotationAxis = parentComponent2D.InsertionPoint;
                Point parentPosition = parentComponent2D.Position;
                Point parentTopLeft = parentComponent2D.CanvasTopLeft;
            }

            // A path point goes to the page the way its bounds do: relative to the insertion
            // point, rotated, base offset added, converted to points, then moved from the bounds
            // origin, scaled and translated (as TransformDevMarkingsLineAsync does for lines).
            async Task<XPoint> TransformPointToPdfCoordinateAsync(Point pointWpf)
            {
                // For insertionPoint (10, 10) and a path point (25, 40), the relative point is
                // (15, 30); it is then rotated about the origin, so the rotation pivots on the
                // insertion point.
                Point relative = new Point(pointWpf.X - insertionPoint.X, pointWpf.Y - insertionPoint.Y);
                if (rotationAngle != 0)
                {
                    relative = await RotatePointAsync(relative, new Point(0, 0), rotationAngle);
                }

                // baseLeft and baseTop are added in WPF units before conversion, so
                // ConvertToPointsAsync turns the whole placed coordinate into points in one step.
                double x = await ConvertToPointsAsync(relative.X + baseLeft);
                double y = await ConvertToPointsAsync(relative.Y + baseTop);
                // Example: with x = 100 points, boundsX = 40, scale = 0.5 and translateX = 20, the
                // page X is 20 + (100 - 40) * 0.5 = 50.
                return new XPoint(translateX + (x - boundsX) * scale, translateY + (y - boundsY) * scale);
            }

            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = await LogManager.CreateLogManagerAsync(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            // Skip paths for excluded tags
            if (path.Tag is string pathTag && _tagsToExclude.Contains(pathTag))
            {
                return;
            }

            // In a stroke call, a path with no positive stroke thickness and no fill has nothing
            // to draw and is skipped; a fill call never stops here.
            if (!fillOnly &&
                path.StrokeThickness <= 0 &&
                path.Fill == null)
            {
                return;
            }

            // Fully transparent paths are skipped in every mode, including bounds-only, so they
            // add nothing to the tracked extents either.
            if (path.Opacity <= 0)
            {
                return;
            }

            // In the fill call a solid fill with alpha 0 would paint nothing, so the path is
            // dropped; other brush types go on to HandleBrushOptimized.
            if (path.Fill is SolidColorBrush fillBrush && fillBrush.Color.A == 0 &&
                fillOnly)
            {
                return;
            }

            // In a stroke call a fully transparent solid stroke normally ends the path, with the
            // one exception worked out below.
            if (path.Stroke is SolidColorBrush strokeBrush && strokeBrush.Color.A == 0 &&
                !fillOnly)
            {
                // The path is still stroked only when opacity is exactly 1.0 and the upper-cased
                // family contains neither ROOF nor CANOPIES. Example: family "Deck" at opacity 1.0
                // continues, "Roof Panel" at 1.0 returns, and "Deck" at 0.8 returns.
                if (!(path.Opacity == 1.0 && !component.Family.ToUpper().Contains("ROOF")) ||
                                           component.Family.ToUpper().Contains("CANOPIES"))
                {
                    return;
                }
            }

            // Splits paths between the two passes: the fill call handles only paths with a Fill,
            // and the stroke call skips paths that have a Fill but no Stroke, leaving such shapes
            // entirely to the fill call.
            if (fillOnly && path.Fill == null)
            {
                return;
            }
            else if (!fillOnly && path.Fill != null && path.Stroke == null)
            {
                return;
            }

            // Apply modifiers to pen thickness
            double penthickness = (path.StrokeThickness > 0 ? path.StrokeThickness : 1.0) * scale * _penLineWeightModifier;

            // Handle EllipseGeometry if necessary
            if (path.Data is EllipseGeometry ellipseGeometry)
            {
                // Ellipses only contribute to bounds: the axis-aligned box from Center and the two
                // radii is reduced to its top-left and bottom-right corners, which go through the
                // same insertion-point, rotation and base-offset steps as path points.
                if (computeBoundsOnly && boundsTracker != null)
                {
                    Point topLeft = new Point(ellipseGeometry.Center.X - ellipseGeometry.RadiusX,
                                              ellipseGeometry.Center.Y - ellipseGeometry.RadiusY);
                    Point bottomRight = new Point(ellipseGeometry.Center.X + ellipseGeometry.RadiusX,
                                                  ellipseGeometry.Center.Y + ellipseGeometry.RadiusY);

                    topLeft = new Point(topLeft.X - insertionPoint.X, topLeft.Y - insertionPoint.Y);
                    bottomRight = new Point(bottomRight.X - insertionPoint.X, bottomRight.Y - insertionPoint.Y);

                    if (rotationAngle != 0)
                    {
                        topLeft = await RotatePointAsync(topLeft, new Point(0, 0), rotationAngle);
                        bottomRight = await RotatePointAsync(bottomRight, new Point(0, 0), rotationAngle);
                    }

                    double boundsLeft = await ConvertToPointsAsync(topLeft.X + baseLeft);
                    double boundsTop = await ConvertToPointsAsync(topLeft.Y + baseTop);
                    double boundsRight = await ConvertToPointsAsync(bottomRight.X + baseLeft);
                    double boundsBottom = await ConvertToPointsAsync(bottomRight.Y + baseTop);

                    // UpdateBounds takes one point per call, so both corners are fed in turn to
                    // widen the tracked extents over the box.
                    boundsTracker.UpdateBounds(boundsLeft, boundsTop);
                    boundsTracker.UpdateBounds(boundsRight, boundsBottom);
                }

                // Ellipses are not rendered
                return;
            }

            // Only PathGeometry data is handled further; any other geometry type reaches the final
            // return with no drawing and no bounds.
            if (path.Data is PathGeometry geometry)
            {
                XGraphicsPath xPath = null;

                // In the fill call every figure is appended to this single XGraphicsPath, and all
                // of them are painted together by one DrawPath after the loop.
                if (fillOnly)
                {
                    // Initialize the path for filling
                    xPath = new XGraphicsPath();
                    xPath.StartFigure();
                }

                // Each figure starts from its own StartPoint and gets a fresh pen, so figures
                // never connect to one another.
                foreach (var figure in geometry.Figures)
                {
                    // Stroke colour is always black whatever path.Stroke holds; the width
                    // penthickness is StrokeThickness, or 1.0 when that is not positive, times
                    // scale and _penLineWeightModifier, e.g. 2 * 0.5 * 1.5 = 1.5.
                    XPen pen = new XPen(XColors.Black, penthickness)
                    {
                        LineCap = XLineCap.Round
                    };

                    XBrush brush = fillOnly ? HandleBrushOptimized(path.Fill) : null;

                    // Calculate the starting point
                    Point currentPointWpf = new Point(figure.StartPoint.X, figure.StartPoint.Y);
                    // currentPoint (page) and currentPointWpf (component space) advance together:
                    // the page point is used for drawing, while the WPF copy is the start that
                    // ArcToLinesAsync needs.
                    XPoint currentPoint = await TransformPointToPdfCoordinateAsync(currentPointWpf);

                    if (fillOnly)
                    {
                        // Start a new figure in the XGraphicsPath
                        xPath.StartFigure();
                    }

                    // In bounds-only mode the start point is converted again without the
                    // boundsX/boundsY shift, scale or translation, so the tracker holds extents in
                    // the base-offset page-point frame.
                    if (computeBoundsOnly && boundsTracker != null)
                    {
                        // Update bounds for StartPoint
                        Point adjustedStart = new Point(currentPointWpf.X - insertionPoint.X, currentPointWpf.Y - insertionPoint.Y);
                        Point rotatedStart = adjustedStart;

                        if (rotationAngle != 0)
                        {
                            rotatedStart = await RotatePointAsync(adjustedStart, new Point(0, 0), rotationAngle);
                        }

                        double boundsXPoint = await ConvertToPointsAsync(rotatedStart.X + baseLeft);
                        double boundsYPoint = await ConvertToPointsAsync(rotatedStart.Y + baseTop);
                        boundsTracker.UpdateBounds(boundsXPoint, boundsYPoint);
                    }

                    foreach (var segment in figure.Segments)
                    {
                        // Only LineSegment and ArcSegment are handled; any other segment type,
                        // such as a Bezier segment, is passed over and does not move the current
                        // point.
                        if (segment is LineSegment lineSegment)
                        {
                            Point endPointWpf = lineSegment.Point;
                            XPoint endPoint = await TransformPointToPdfCoordinateAsync(endPointWpf);

                            // The three branches are exclusive: in bounds-only mode nothing is
                            // added to the fill path or drawn for this segment, even when fillOnly
                            // is set.
                            if (computeBoundsOnly && boundsTracker != null)
                            {
                                // Update bounds for EndPoint
                                Point adjustedEnd = new Point(endPointWpf.X - insertionPoint.X, endPointWpf.Y - insertionPoint.Y);
                                Point rotatedEnd = adjustedEnd;

                                if (rotationAngle != 0)
                                {
                                    rotatedEnd = await RotatePointAsync(adjustedEnd, new Point(0, 0), rotationAngle);
                                }

                                double boundsXPoint = await ConvertToPointsAsync(rotatedEnd.X + baseLeft);
                                double boundsYPoint = await ConvertToPointsAsync(rotatedEnd.Y + baseTop);
                                boundsTracker.UpdateBounds(boundsXPoint, boundsYPoint);
                            }
                            else if (fillOnly && xPath != null)
                            {
                                // Add line to the XGraphicsPath
                                xPath.AddLine(currentPoint, endPoint);
                            }
                            else if (!fillOnly && lineSegment.IsStroked)
                            {
                                // Draw individual lines when stroking
                                gfx.DrawLine(pen, currentPoint, endPoint);
                            }

                            // Update currentPoint and currentPointWpf
                            currentPointWpf = endPointWpf;
                            // Advancing here for every line segment, stroked or not, keeps the
                            // next segment starting where this one ended.
                            currentPoint = endPoint;
                        }
                        else if (segment is ArcSegment arcSegment)
                        {
                            Point endPointWpf = new Point(arcSegment.Point.X, arcSegment.Point.Y);
                            XPoint endPoint = await TransformPointToPdfCoordinateAsync(endPointWpf);

                            // For arcs the fill branch comes first: in a fill call the flattened
                            // arc is appended even when computeBoundsOnly is set, so arc bounds
                            // are gathered only in a stroke call for a stroked arc.
                            if (fillOnly && xPath != null)
                            {
                                // Approximate arc with lines and add to XGraphicsPath
                                double radiusX = arcSegment.Size.Width;
                                double radiusY = arcSegment.Size.Height;
                                bool isLargeArc = arcSegment.IsLargeArc;
                                bool isClockwise = arcSegment.SweepDirection == SweepDirection.Clockwise;
                                double rotation = arcSegment.RotationAngle;

                                // ArcToLinesAsync works on the untransformed WPF endpoints and arc
                                // parameters, so the arc is flattened in component space and each
                                // resulting point is transformed afterwards.
                                List<Point> linePoints = await ArcToLinesAsync(
                                    currentPointWpf,
                                    endPointWpf,
                                    radiusX,
                                    radiusY,
                                    rotation,
                                    isLargeArc,
                                    isClockwise
                                );

                                // Add lines to the XGraphicsPath
                                XPoint previousPoint = currentPoint;
                                // Skip the first point since it's the same as currentPoint
                                foreach (var point in linePoints.Skip(1))
                                {
                                    // Each flattened point goes through the same transform as the
                                    // segment endpoints, so the pieces follow the component's
                                    // rotation, scale and offset.
                                    XPoint nextPoint = await TransformPointToPdfCoordinateAsync(point);
                                    xPath.AddLine(previousPoint, nextPoint);
                                    previousPoint = nextPoint;
                                }
                            }
                            else if (!fillOnly && arcSegment.IsStroked)
                            {
                                // Draw individual arcs if stroking
                                double radiusX = arcSegment.Size.Width;
                                double radiusY = arcSegment.Size.Height;
                                bool isLargeArc = arcSegment.IsLargeArc;
                                bool isClockwise = arcSegment.SweepDirection == SweepDirection.Clockwise;
                                double rotation = arcSegment.RotationAngle;

                                List<Point> linePoints = await ArcToLinesAsync(
                                    currentPointWpf,
                                    endPointWpf,
                                    radiusX,
                                    radiusY,
                                    rotation,
                                    isLargeArc,
                                    isClockwise
                                );

                                // In bounds-only mode every flattened point, including the first,
                                // is converted to base-offset page points, and only the smallest
                                // and largest coordinates of the batch reach the tracker, as two
                                // corner points.
                                if (computeBoundsOnly && boundsTracker != null)
                                {
                                    // Update bounds for intermediate points
                                    double minX = double.MaxValue;
                                    // Starting from the extreme doubles lets the first point set
                                    // all four running values.
                                    double minY = double.MaxValue;
                                    double maxX = double.MinValue;
                                    double maxY = double.MinValue;

                                    foreach (var point in linePoints)
                                    {
                                        // Adjust for any offset
                                        Point adjustedPoint = new Point(point.X - insertionPoint.X, point.Y - insertionPoint.Y);
                                        Point rotatedPoint = adjustedPoint;

                                        if (rotationAngle != 0)
                                        {
                                            rotatedPoint = await RotatePointAsync(adjustedPoint, new Point(0, 0), rotationAngle);
                                        }

                                        double px = await ConvertToPointsAsync(rotatedPoint.X + baseLeft);
                                        double py = await ConvertToPointsAsync(rotatedPoint.Y + baseTop);

                                        minX = Math.Min(minX, px);
                                        minY = Math.Min(minY, py);
                                        maxX = Math.Max(maxX, px);
                                        maxY = Math.Max(maxY, py);
                                    }

                                    boundsTracker.UpdateBounds(minX, minY);
                                    boundsTracker.UpdateBounds(maxX, maxY);
                                }
                                else
                                {
                                    // Draw the arc using line segments
                                    XPoint previousPoint = currentPoint;
                                    // A stroked arc is drawn as a chain of short DrawLine calls
                                    // between consecutive flattened points rather than as one PDF
                                    // arc.
                                    foreach (var point in linePoints.Skip(1))
                                    {
                                        XPoint nextPoint = await TransformPointToPdfCoordinateAsync(point);
                                        gfx.DrawLine(pen, previousPoint, nextPoint);
                                        previousPoint = nextPoint;
                                    }
                                }
                            }

                            // Update the current point
                            currentPointWpf = endPointWpf;
                            currentPoint = endPoint;
                        }
                    }

                    // Closing is skipped in bounds-only mode, where the start point is already
                    // recorded; otherwise the fill path closes its figure and the stroke call
                    // draws the closing edge itself.
                    if (figure.IsClosed && !computeBoundsOnly)
                    {
                        if (fillOnly && xPath != null)
                        {
                            xPath.CloseFigure();
                        }
                        else if (!fillOnly)
                        {
                            // The closing edge runs from the last current point back to the
                            // transformed figure StartPoint with the same black pen.
                            gfx.DrawLine(pen, currentPoint, await TransformPointToPdfCoordinateAsync(figure.StartPoint));
                        }
                    }
                }

                // The collected path is painted once after all figures; a null brush from
                // HandleBrushOptimized leaves it unfilled.
                if (fillOnly && xPath != null && !computeBoundsOnly)
                {
                    XBrush brush = HandleBrushOptimized(path.Fill);
                    if (brush != null)
                    {
                        gfx.DrawPath(brush, xPath);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Draws a TextBox's text at its Canvas position; only the box's top-left corner is rotated
        /// about parentRotationCenter, and the text itself is always drawn horizontally. Empty or
        /// null text returns before anything is drawn.
        /// </summary>
        private void RenderTextBox(
            TextBox textBox,
            XGraphics gfx,
            double scale,
            double translateX,
            double translateY,
            double parentRotationAngle,
            Point parentRotationCenter,
            LogManager logManager = null)
        {
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            // Get the text content
            string textContent = textBox.Text;
            bool hasText = !string.IsNullOrEmpty(textContent);

            logManager?.Log($"TextBox Text: '{textContent}', HasText: {hasText}", LogLevel.Info);

            if (!hasText)
                return;

            // Get TextBox position in WPF units
            double left = Canvas.GetLeft(textBox);
            double top = Canvas.GetTop(textBox);
            // Canvas.GetLeft and GetTop give NaN when no position was set, so such a box falls
            // back to the canvas origin.
            if (double.IsNaN(left)) left = 0;
            if (double.IsNaN(top)) top = 0;

            // Apply parent rotation if necessary
            if (parentRotationAngle != 0)
            {
                // The rotation moves only the anchor point: a 90 degree parent rotation relocates
                // the corner, but the lines are still laid out left to right.
                Point rotatedPosition = RotatePoint(new Point(left, top), parentRotationCenter, parentRotationAngle);
                left = rotatedPosition.X;
                top = rotatedPosition.Y;
                logManager?.Log($"Applied rotation of {parentRotationAngle} degrees, new position: X={left}, Y={top}", LogLevel.Debug);
            }

            // Get font properties with adjustments
            double fontSize = textBox.FontSize * scale * _FontSizeModifier;

            // fontSize already includes scale and _FontSizeModifier, e.g. 10 * 0.5 * 1.2 = 6; a
            // null FontFamily falls back to the default output font.
            string fontFamily = textBox.FontFamily != null ? textBox.FontFamily.Source : PlayDesignerUserExt.DefaultOutputFont;

            // Only an exact Bold weight and the Italic style carry over, so SemiBold or Oblique
            // become Regular, while Bold with Italic sets both flags.
            XFontStyleEx fontStyle =
                (textBox.FontWeight == System.Windows.FontWeights.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) |
                (textBox.FontStyle == System.Windows.FontStyles.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);

            XFont font = new XFont(fontFamily, fontSize, fontStyle);

            // Get text color
            XBrush textBrush = XBrushes.Black; // Default to black
            // Text alpha is the brush alpha times the box Opacity, truncated by the byte cast,
            // e.g. 255 * 0.5 = 127.5 becomes 127; brushes that are not solid keep the black
            // default.
            if (textBox.Foreground is SolidColorBrush solidColorBrush)
            {
                textBrush = new XSolidBrush(XColor.FromArgb(
                    (byte)(solidColorBrush.Color.A * textBox.Opacity),
                    solidColorBrush.Color.R,
                    solidColorBrush.Color.G,
                    solidColorBrush.Color.B));
            }

            // Convert WPF coordinates to PDF coordinates
            double pdfX = ConvertToPoints(left);
            double pdfY = ConvertToPoints(top);

            // Apply scaling and translation to position
            pdfX = translateX + pdfX * scale;
            // Unlike path points, text positions get no bounds shift: the page position is the
            // translation plus the converted position times scale.
            pdfY = translateY + pdfY * scale;

            logManager?.Log($"TextBox Render Position (points): X={pdfX}, Y={pdfY}", LogLevel.Debug);

            // Get box dimensions
            double boxWidth = textBox.ActualWidth * scale;
            // ActualWidth and ActualHeight come from WPF layout, so a box that was never measured
            // reports 0 and falls into the fallbacks below.
            double boxHeight = textBox.ActualHeight * scale;

            // Handle NaN or negative values: an unmeasured box takes the text's own width plus the
            // 20 percent WrapText adds, so the text stays on one line and alignment stays on the box.
            if (double.IsNaN(boxWidth) || boxWidth <= 0)
                boxWidth = gfx.MeasureString(textContent, font).Width * 1.20 / (_FontSizeModifier * TextBoxWidthAdjustmentFactor);
            // Worked width fallback: measured text 50 wide, _FontSizeModifier 1.0 and
            // TextBoxWidthAdjustmentFactor 0.9 give 50 * 1.2 / 0.9 = 66.7, the modifier keeps it
            // at 66.7, and wrapWidth becomes 60, the text width plus 20 percent.
            if (double.IsNaN(boxHeight) || boxHeight <= 0)
                boxHeight = fontSize * _FontSizeAdjustment; // Minimal height for one line

            // Apply font size modifier to box dimensions
            boxWidth *= _FontSizeModifier;
            boxHeight *= _FontSizeModifier;

            // Adjust width for text wrapping calculation
            double wrapWidth = boxWidth * TextBoxWidthAdjustmentFactor;
            logManager?.Log($"TextBox Adjusted Width: Original={boxWidth / _FontSizeModifier}, AfterFontSizeModifier={boxWidth}, " +
                          $"Adjusted={wrapWidth}, Factor={TextBoxWidthAdjustmentFactor}", LogLevel.Debug);

            // Default padding (in WPF units)
            double padding = 0;
            // These change only in the block below, for boxes inside a SketchCanvasItem, where
            // they become 2 * scale and 4 * scale.
            double lineSpacing = 0;

            if (logManager != null)
            {
                // Draw text box background
                XBrush bgBrush = PdfTextBoxBackground;

                // A box inside a SketchCanvasItem gets a white background, text shifted right by
                // padding and every baseline moved down by lineSpacing.
                if (textBox.Parent is SketchCanvasItem)
                {
                    bgBrush = XBrushes.White;
                    padding = 2 * scale;
                    lineSpacing = 4 * scale;
                }

                // The background rectangle uses the scaled box size, so it spans the same width
                // the alignment below is measured against.
                gfx.DrawRectangle(bgBrush, pdfX, pdfY, boxWidth, boxHeight);
                logManager.Log($"TextBox Background: X={pdfX}, Y={pdfY}, Width={boxWidth}, Height={boxHeight}", LogLevel.Debug);
            }

            // Wrap the text manually to respect the box width
            List<string> wrappedLines = textBox.TextWrapping == TextWrapping.Wrap ? WrapText(textContent, font, gfx, wrapWidth, logManager) : new List<string> { textContent };

            // Calculate line height (approximate)
            double lineHeight = fontSize * _FontSizeAdjustment;

            // Render each line
            for (int i = 0; i < wrappedLines.Count; i++)
            {
                // Without TextWrapping.Wrap the list holds the whole text as one line, which can
                // run past the box width.
                string line = wrappedLines[i];
                XSize lineSize = gfx.MeasureString(line, font);

                // Calculate horizontal position based on alignment
                double xPosition = pdfX;
                switch (textBox.TextAlignment)
                {
                    case TextAlignment.Center:
                        xPosition += (boxWidth - lineSize.Width) / 2;
                        break;
                    case TextAlignment.Right:
                        xPosition += (boxWidth - lineSize.Width);
                        break;
                    case TextAlignment.Left:
                    default:
                        // Left alignment is default
                        break;
                }

                // Padding is added after alignment, so it shifts centred and right-aligned lines
                // as well as left-aligned ones.
                xPosition += padding;

                // Calculate vertical position (top-aligned by default)
                // Adjust for text baseline
                double yPosition = pdfY + (i * lineHeight);
                // DrawString with a plain x, y treats y as the baseline, so each line sits
                // fontSize * _FontSizeModifier below its row top. Example: pdfY 100, fontSize 12,
                // modifier 1, _FontSizeAdjustment 1.2 and no spacing put the second line (i = 1)
                // at 100 + 14.4 + 12 = 126.4.
                yPosition += fontSize * _FontSizeModifier + lineSpacing;

                logManager?.Log($"Rendering Line {i + 1}: '{line}' at X={xPosition}, Y={yPosition}", LogLevel.Debug);

                // Draw the text
                gfx.DrawString(line, font, textBrush, xPosition, yPosition);
            }
        }

        /// <summary>
        /// Runs the same placement, font, colour, sizing, wrapping and alignment steps as
        /// RenderTextBox, but with no sketch padding, line spacing or white background, and
        /// finishes by drawing the box's leader, if it has one, with the same scale, translation
        /// and parent rotation.
        /// </summary>
        private void RenderQuavivanTextBox(
             QuavivanTextBox quavivanTextBox,
             XGraphics gfx,
             double scale,
             double translateX,
             double translateY,
             double parentRotationAngle,
             Point parentRotationCenter,
             LogManager logManager = null)
        {
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            // Get the text content
            string textContent = quavivanTextBox.Text;
            bool hasText = !string.IsNullOrEmpty(textContent);

            logManager?.Log($"QuavivanTextBox Text: '{textContent}', HasText: {hasText}", LogLevel.Info);

            if (!hasText)
                return;

            // Get TextBox position in WPF units
            double left = Canvas.GetLeft(quavivanTextBox);
            double top = Canvas.GetTop(quavivanTextBox);
            if (double.IsNaN(left)) left = 0;
            if (double.IsNaN(top)) top = 0;

            // Apply parent rotation if necessary
            if (parentRotationAngle != 0)
            {
                // As in RenderTextBox, only the anchor corner is rotated and the text stays
                // horizontal.
                Point rotatedPosition = RotatePoint(new Point(left, top), parentRotationCenter, parentRotationAngle);
                left = rotatedPosition.X;
                top = rotatedPosition.Y;
                logManager?.Log($"Applied rotation of {parentRotationAngle} degrees, new position: X={left}, Y={top}", LogLevel.Debug);
            }

            // Get font properties with adjustments
            double fontSize = quavivanTextBox.FontSize * scale * _FontSizeModifier;

            // fontSize here also carries scale and _FontSizeModifier, and a null family falls back
            // to the default output font.
            string fontFamily = quavivanTextBox.FontFamily != null ? quavivanTextBox.FontFamily.Source : PlayDesignerUserExt.DefaultOutputFont;

            XFontStyleEx fontStyle =
                (quavivanTextBox.FontWeight == System.Windows.FontWeights.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) |
                (quavivanTextBox.FontStyle == System.Windows.FontStyles.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);

            XFont font = new XFont(fontFamily, fontSize, fontStyle);

            // Get text color
            XBrush textBrush = XBrushes.Black; // Default to black
            // Alpha is scaled by Opacity and truncated as in RenderTextBox; other brush types keep
            // black.
            if (quavivanTextBox.Foreground is SolidColorBrush solidColorBrush)
            {
                textBrush = new XSolidBrush(XColor.FromArgb(
                    (byte)(solidColorBrush.Color.A * quavivanTextBox.Opacity),
                    solidColorBrush.Color.R,
                    solidColorBrush.Color.G,
                    solidColorBrush.Color.B));
            }

            // Convert WPF coordinates to PDF coordinates
            double pdfX = ConvertToPoints(left);
            double pdfY = ConvertToPoints(top);

            // Apply scaling and translation to position
            pdfX = translateX + pdfX * scale;
            // The position is scaled and translated with no bounds shift, the same as for a plain
            // TextBox.
            pdfY = translateY + pdfY * scale;

            logManager?.Log($"QuavivanTextBox Render Position (points): X={pdfX}, Y={pdfY}", LogLevel.Debug);

            // Get box dimensions
            double boxWidth = quavivanTextBox.ActualWidth * scale;
            // A zero or NaN size falls back to the text-derived width and one line height; both
            // are then multiplied by _FontSizeModifier, as measured sizes are.
            double boxHeight = quavivanTextBox.ActualHeight * scale;

            // Handle NaN or negative values; an unmeasured box is sized to its text as in RenderTextBox
            if (double.IsNaN(boxWidth) || boxWidth <= 0)
                boxWidth = gfx.MeasureString(textContent, font).Width * 1.20 / (_FontSizeModifier * TextBoxWidthAdjustmentFactor);
            if (double.IsNaN(boxHeight) || boxHeight <= 0)
                boxHeight = fontSize * _FontSizeAdjustment;

            // Apply font size modifier to box dimensions
            boxWidth *= _FontSizeModifier;
            boxHeight *= _FontSizeModifier;

            // Adjust width for text wrapping calculation
            double wrapWidth = boxWidth * TextBoxWidthAdjustmentFactor;
            logManager?.Log($"QuavivanTextBox Adjusted Width: Original={boxWidth / _FontSizeModifier}, AfterFontSizeModifier={boxWidth}, " +
                           $"Adjusted={wrapWidth}, Factor={TextBoxWidthAdjustmentFactor}", LogLevel.Debug);

            // Draw text box background
            if (logManager != null)
            {
                // The background here always uses PdfTextBoxBackground, with no sketch-canvas
                // case.
                XBrush bgBrush = PdfTextBoxBackground;

                gfx.DrawRectangle(bgBrush, pdfX, pdfY, boxWidth, boxHeight);
                logManager.Log($"QuavivanTextBox Background: X={pdfX}, Y={pdfY}, Width={boxWidth}, Height={boxHeight}", LogLevel.Debug);
            }

            // Wrap the text manually
            List<string> wrappedLines = quavivanTextBox.TextWrapping == TextWrapping.Wrap ? WrapText(textContent, font, gfx, wrapWidth, logManager) : new List<string> { textContent };

            // Calculate line height
            double lineHeight = fontSize * _FontSizeAdjustment;

            // Render each line
            for (int i = 0; i < wrappedLines.Count; i++)
            {
                string line = wrappedLines[i];
                XSize lineSize = gfx.MeasureString(line, font);

                // Calculate horizontal position based on alignment
                double xPosition = pdfX;
                // Alignment offsets are measured against boxWidth, and no padding is added
                // afterwards.
                switch (quavivanTextBox.TextAlignment)
                {
                    case TextAlignment.Center:
                        xPosition += (boxWidth - lineSize.Width) / 2;
                        break;
                    case TextAlignment.Right:
                        xPosition += (boxWidth - lineSize.Width);
                        break;
                    case TextAlignment.Left:
                    default:
                        // Left alignment is default
                        break;
                }

                // Calculate vertical position
                double yPosition = pdfY + (i * lineHeight);
                // There is no lineSpacing term, so lines sit lineHeight apart, starting one font
                // height below the box top.
                yPosition += fontSize * _FontSizeModifier;

                logManager?.Log($"Rendering Line {i + 1}: '{line}' at X={xPosition}, Y={yPosition}", LogLevel.Debug);

                // Draw the text
                gfx.DrawString(line, font, textBrush, xPosition, yPosition);
            }

            // Render the leader if present
            if (quavivanTextBox.Leader != null)
            {
                logManager?.Log($"Rendering Leader for QuavivanTextBox: BasePoint=({quavivanTextBox.Leader.BasePoint.X}, {quavivanTextBox.Leader.BasePoint.Y}), " +
                               $"ArrowPoint=({quavivanTextBox.Leader.ArrowPoint.X}, {quavivanTextBox.Leader.ArrowPoint.Y})", LogLevel.Info);
                // The leader is drawn after the text and from its own BasePoint and ArrowPoint
                // rather than from the box position, so those points are taken in the same canvas
                // coordinates as the box's Canvas position.
                RenderLeaderLine(quavivanTextBox.Leader, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
            }
        }

        /// <summary>
        /// Draws a straight leader from BasePoint to ArrowPoint and an open V arrowhead at
        /// ArrowPoint, both with a round-capped black pen 0.7 * scale wide.
        /// </summary>
        private void RenderLeaderLine(
         LeaderInformation leader,
         XGraphics gfx,
         double scale,
         double translateX,
         double translateY,
         double parentRotationAngle,
         Point parentRotationCenter,
         LogManager logManager = null)
        {
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            // Log WPF coordinates for debugging
            logManager?.Log($"Leader WPF Coordinates: BasePoint=({leader.BasePoint.X}, {leader.BasePoint.Y}), " +
                            $"ArrowPoint=({leader.ArrowPoint.X}, {leader.ArrowPoint.Y})", LogLevel.Debug);

            // Convert WPF coordinates to PDF coordinates
            double pdfBaseX = ConvertToPoints(leader.BasePoint.X);
            double pdfBaseY = ConvertToPoints(leader.BasePoint.Y);
            double pdfArrowX = ConvertToPoints(leader.ArrowPoint.X);
            double pdfArrowY = ConvertToPoints(leader.ArrowPoint.Y);

            // Apply parent rotation if necessary
            if (parentRotationAngle != 0)
            {
                // When a parent rotation applies, the converted values above are replaced: the WPF
                // points are rotated first and converted afterwards.
                Point rotatedBase = RotatePoint(new Point(leader.BasePoint.X, leader.BasePoint.Y), parentRotationCenter, parentRotationAngle);
                Point rotatedArrow = RotatePoint(new Point(leader.ArrowPoint.X, leader.ArrowPoint.Y), parentRotationCenter, parentRotationAngle);
                pdfBaseX = ConvertToPoints(rotatedBase.X);
                pdfBaseY = ConvertToPoints(rotatedBase.Y);
                pdfArrowX = ConvertToPoints(rotatedArrow.X);
                pdfArrowY = ConvertToPoints(rotatedArrow.Y);
                logManager?.Log($"Applied rotation of {parentRotationAngle} degrees, new coordinates: " +
                                $"BasePoint=({pdfBaseX}, {pdfBaseY}), ArrowPoint=({pdfArrowX}, {pdfArrowY})", LogLevel.Debug);
            }

            // Apply scaling and translation
            pdfBaseX = translateX + pdfBaseX * scale;
            // Scaling and translation come last, so the rotation centre is used in the same
            // unscaled WPF frame as the leader points.
            pdfBaseY = translateY + pdfBaseY * scale;
            pdfArrowX = translateX + pdfArrowX * scale;
            pdfArrowY = translateY + pdfArrowY * scale;

            logManager?.Log($"Leader PDF Coordinates (after rotation, scale, and translation): BasePoint=({pdfBaseX}, {pdfBaseY}), ArrowPoint=({pdfArrowX}, {pdfArrowY})", LogLevel.Debug);

            // Calculate vector from BasePoint to ArrowPoint
            Vector leaderVector = new Point(pdfArrowX, pdfArrowY) - new Point(pdfBaseX, pdfBaseY);
            double leaderLength = leaderVector.Length;

            // The unit direction below divides by this length, so leaders shorter than 1e-6 points
            // draw nothing at all, arrowhead included.
            if (leaderLength < 1e-6)
            {
                logManager?.Log("Leader length is too small, skipping rendering.", LogLevel.Warning);
                return;
            }

            // Compute the rotation angle from the leader vector (logged only)
            double angleRad = Math.Atan2(leaderVector.Y, leaderVector.X);
            double angleDeg = angleRad * 180.0 / Math.PI;
            logManager?.Log($"Arrowhead Angle (from leader vector): {angleDeg} degrees", LogLevel.Debug);

            // Calculate offsets for arrowhead (scaled to PDF space)
            double pdfXOffset = ConvertToPoints(leader.ArrowXOffset) * scale;
            // ArrowXOffset sets the arrowhead's half width across the leader and ArrowYOffset its
            // depth back along it, both converted to points and scaled.
            double pdfYOffset = ConvertToPoints(leader.ArrowYOffset) * scale;

            logManager?.Log($"Arrow Offsets (PDF points): XOffset={pdfXOffset}, YOffset={pdfYOffset}", LogLevel.Debug);

            // Unit direction of the leader
            Vector direction = leaderVector / leaderLength;

            // ArrowPoint is the top of the arrowhead
            Point arrowTop = new Point(pdfArrowX, pdfArrowY);

            // Baseline of the arrowhead is arrowYOffset along the direction from ArrowPoint
            Point baselineCenter = new Point(
                pdfArrowX - direction.X * pdfYOffset,
                pdfArrowY - direction.Y * pdfYOffset
            );

            // Perpendicular direction to the leader vector
            Vector perpendicular = new Vector(direction.Y, -direction.X);

            // Calculate the two corners of the baseline
            Point baselineLeft = new Point(
                baselineCenter.X + perpendicular.X * pdfXOffset,
                baselineCenter.Y + perpendicular.Y * pdfXOffset
            );
            // Example: base (0, 0), arrow (10, 0), depth 3 and half width 2 give direction (1, 0),
            // baseline centre (7, 0), perpendicular (0, -1) and corners (7, -2) and (7, 2).
            Point baselineRight = new Point(
                baselineCenter.X - perpendicular.X * pdfXOffset,
                baselineCenter.Y - perpendicular.Y * pdfXOffset
            );

            logManager?.Log($"Arrowhead Points: Left=({baselineLeft.X}, {baselineLeft.Y}), Right=({baselineRight.X}, {baselineRight.Y})", LogLevel.Debug);

            // Draw the arrowhead lines from ArrowPoint to the baseline corners
            double penThickness = 0.7; // Thinner arrowhead lines

            // The arrowhead and shaft pens both use 0.7 * scale, so at scale 2 every leader stroke
            // is 1.4 points wide.
            XPen arrowPen = new XPen(XColors.Black, scale*penThickness)
            {
                LineCap = XLineCap.Round
            };

            logManager?.Log($"Drawing arrowhead from ({pdfArrowX}, {pdfArrowY}) to Left=({baselineLeft.X}, {baselineLeft.Y}) and Right=({baselineRight.X}, {baselineRight.Y})", LogLevel.Debug);
            // Only the two sides are drawn, from the tip to each corner, so the arrowhead is an
            // open V with no baseline edge and no fill.
            gfx.DrawLine(arrowPen, pdfArrowX, pdfArrowY, baselineLeft.X, baselineLeft.Y);
            gfx.DrawLine(arrowPen, pdfArrowX, pdfArrowY, baselineRight.X, baselineRight.Y);
            logManager?.Log($"Drew arrowhead lines with thickness {scale}", LogLevel.Debug);

            // Draw the leader line with consistent thickness
            XPen leaderPen = new XPen(XColors.Black, scale*penThickness)
            {
                LineCap = XLineCap.Round
            };

            logManager?.Log($"Drawing leader line from ({pdfBaseX}, {pdfBaseY}) to ({pdfArrowX}, {pdfArrowY})", LogLevel.Debug);
            // The shaft runs right up to the tip, so it meets both arrowhead sides at ArrowPoint.
            gfx.DrawLine(leaderPen, pdfBaseX, pdfBaseY, pdfArrowX, pdfArrowY);
            logManager?.Log($"Drew leader line with thickness {scale}", LogLevel.Debug);
        }

        /// <summary>
        /// Draws one WPF Line from its X1, Y1 to X2, Y2 with a round-capped pen as wide as scale:
        /// black, or gray when the line sits in a SketchCanvasItem.
        /// </summary>
        private void RenderLine(
            Line line,
            XGraphics gfx,
            double scale,
            double translateX,
            double translateY,
            double parentRotationAngle,
            Point parentRotationCenter,
            LogManager logManager = null)
        {
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            // Log WPF coordinates for debugging
            logManager?.Log($"Line WPF Coordinates: X1={line.X1}, Y1={line.Y1}, X2={line.X2}, Y2={line.Y2}", LogLevel.Debug);

            // Convert WPF coordinates to PDF coordinates
            double pdfX1 = ConvertToPoints(line.X1);
            // Only the line's own X1..Y2 are used; its Canvas.Left and Canvas.Top do not enter the
            // position.
            double pdfY1 = ConvertToPoints(line.Y1);
            double pdfX2 = ConvertToPoints(line.X2);
            double pdfY2 = ConvertToPoints(line.Y2);

            // Apply parent rotation if necessary
            if (parentRotationAngle != 0)
            {
                Point rotatedStart = RotatePoint(new Point(pdfX1, pdfY1), parentRotationCenter, parentRotationAngle);
                Point rotatedEnd = RotatePoint(new Point(pdfX2, pdfY2), parentRotationCenter, parentRotationAngle);
                pdfX1 = rotatedStart.X;
                pdfY1 = rotatedStart.Y;
                pdfX2 = rotatedEnd.X;
                pdfY2 = rotatedEnd.Y;
                logManager?.Log($"Applied rotation of {parentRotationAngle} degrees, new coordinates: " +
                                $"X1={pdfX1}, Y1={pdfY1}, X2={pdfX2}, Y2={pdfY2}", LogLevel.Debug);
            }

            // Apply scaling and translation
            pdfX1 = translateX + pdfX1 * scale;
            // Scale multiplies the rotated coordinates and the translation is added last, in the
            // same order as for text positions.
            pdfY1 = translateY + pdfY1 * scale;
            pdfX2 = translateX + pdfX2 * scale;
            pdfY2 = translateY + pdfY2 * scale;

            logManager?.Log($"Line PDF Coordinates (after rotation, scale, and translation): " +
                            $"X1={pdfX1}, Y1={pdfY1}, X2={pdfX2}, Y2={pdfY2}", LogLevel.Debug);

            // Get line color and width
            double penThickness = scale;

            XColor lineColor = XColors.Black;

            if (line.Parent is SketchCanvasItem)
                lineColor = XColors.Gray;

            // Round caps extend each end by half the pen width, e.g. 0.25 points at scale 0.5.
            XPen linePen = new XPen(lineColor, penThickness)
            {
                LineCap = XLineCap.Round
            };

            // Draw the line
            gfx.DrawLine(linePen, pdfX1, pdfY1, pdfX2, pdfY2);
            logManager?.Log($"Drew line with thickness {scale}", LogLevel.Debug);
        }

    }
}
