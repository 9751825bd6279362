/*
 * Draws a component's WPF shapes, lines, polygons and text blocks into a PDFsharp XGraphics page,
 * and measures the area those items cover. Coordinates go through the same chain each time: made
 * relative to an insertion point or rotation centre, rotated with RotatePoint, offset back to
 * canvas position, converted to PDF points with ConvertToPoints, then scaled and translated onto
 * the page. ProcessComponentForGfxAsync either draws or, in bounds-only mode, feeds points to a
 * BoundsTracker. Several methods create their own LogManager from OutputDirectory and
 * OutputFileName when none is passed. The helpers wrap text to a width, find named visual
 * children, and break elliptical arcs into point lists.
 */
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.Data_Structures
{
    public partial class PdfSiteExporter
    {
        /// <summary>
        /// Draws one WPF Line with a round-capped pen, optionally rotated about
        /// parentRotationCenter, and logs each stage when a logger exists.
        /// </summary>
        private async Task RenderLineAsync(
    Line line,
    XGraphics gfx,
    double scale,
    double translateX,
    double translateY,
    double parentRotationAngle,
    Point parentRotationCenter,
    LogManager logManager = null)
        {
            // A LogManager is created here only when the caller passed none and an output file
            // name is set. Otherwise logManager stays null and the logging below is skipped.
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName), false);
            }

            // Step 1: Log original WPF coordinates
            if (logManager != null) await logManager.LogAsync($"Line WPF Coordinates: X1={line.X1}, Y1={line.Y1}, X2={line.X2}, Y2={line.Y2}", LogLevel.Debug);

            // Step 2: Convert WPF coordinates to PDF points
            double x1 = ConvertToPoints(line.X1);
            double y1 = ConvertToPoints(line.Y1);
            double x2 = ConvertToPoints(line.X2);
            double y2 = ConvertToPoints(line.Y2);

            // Step 3: Apply rotation about parentRotationCenter in WPF units, like the text, then
            // convert the rotated points
            if (parentRotationAngle != 0)
            {
                // The rotation runs on the raw WPF coordinates because parentRotationCenter is in
                // WPF units, so the converted values from Step 2 are replaced. Rotating the
                // already converted points would turn them about the wrong centre.
                Point p1 = RotatePoint(new Point(line.X1, line.Y1), parentRotationCenter, parentRotationAngle);
                Point p2 = RotatePoint(new Point(line.X2, line.Y2), parentRotationCenter, parentRotationAngle);
                x1 = ConvertToPoints(p1.X); y1 = ConvertToPoints(p1.Y);
                x2 = ConvertToPoints(p2.X); y2 = ConvertToPoints(p2.Y);
                if (logManager != null) await logManager.LogAsync($"Applied rotation of {parentRotationAngle} degrees, new coordinates: X1={x1}, Y1={y1}, X2={x2}, Y2={y2}", LogLevel.Debug);
            }

            // Step 4: Apply scaling and translation
            x1 = translateX + x1 * scale;
            // Only the converted point value is multiplied by scale, and translateX/translateY are
            // added afterwards, so they must already be in scaled page points. Unlike the
            // component path, no bounds origin is subtracted here.
            y1 = translateY + y1 * scale;
            x2 = translateX + x2 * scale;
            y2 = translateY + y2 * scale;
            if (logManager != null) await logManager.LogAsync($"Line PDF Coordinates (after rotation, scale, and translation): X1={x1}, Y1={y1}, X2={x2}, Y2={y2}", LogLevel.Debug);

            // Step 5: Determine stroke color based on parent
            XColor penColor = XColors.Black;
            // The parent check comes first, so a line inside a SketchCanvasItem is gray even when
            // it is tagged DevMarkings.
            if (line.Parent is SketchCanvasItem)
            {
                penColor = XColors.Gray;
            }
            else if (line.Tag != null && line.Tag.ToString() == "DevMarkings")
            {
                // Brush has no value equality, so only the shared Brushes.Blue and Brushes.Green
                // instances match; any other brush, including a separately built blue one, leaves
                // the pen black.
                if (line.Stroke == Brushes.Blue)
                    penColor = XColors.Blue;
                else if (line.Stroke == Brushes.Green)
                    penColor = XColors.Green;
            }

            // Step 6: Draw the line using XPen with LineCap set to Round
            XPen linePen = new XPen(penColor, scale)
            {
                LineCap = XLineCap.Round
            };
            // The pen width equals scale, meaning a one-point line grown by the page scale; the
            // line's own StrokeThickness is not used.
            gfx.DrawLine(linePen, x1, y1, x2, y2);
            if (logManager != null) await logManager.LogAsync($"Drew line with thickness {scale}", LogLevel.Debug);
        }

        /// <summary>
        /// Maps a DevMarkings line into page coordinates without drawing it. The endpoints are made
        /// relative to parentInsertionPoint and rotated about that point. They are then shifted by
        /// baseLeft/baseTop, converted to points, taken relative to the bounds origin, scaled,
        /// translated and rounded.
        /// </summary>
        private async Task<(XPoint Start, XPoint End)> TransformDevMarkingsLineAsync(
    Line line,
    double parentRotationAngle,
    Point parentInsertionPoint,
    double baseLeft,
    double baseTop,
    double boundsX,
    double boundsY,
    double scale,
    double translateX,
    double translateY,
    LogManager logManager = null)
        {
            // Step 1: Log original WPF coordinates
            if (logManager != null) await logManager.LogAsync($"[TransformDevMarkingsLineAsync] Line WPF Coordinates: X1={line.X1}, Y1={line.Y1}, X2={line.X2}, Y2={line.Y2}", LogLevel.Debug);

            // Step 2: Compute coordinates relative to parent’s InsertionPoint
            double x1 = line.X1 - parentInsertionPoint.X;
            // Subtracting the insertion point makes it the origin, so the rotation below turns the
            // line about the insertion point itself.
            double y1 = line.Y1 - parentInsertionPoint.Y;
            double x2 = line.X2 - parentInsertionPoint.X;
            double y2 = line.Y2 - parentInsertionPoint.Y;

            // Step 3: Apply parent’s rotation around InsertionPoint
            if (parentRotationAngle != 0)
            {
                // Rotating about (0,0) is rotation about the parent's insertion point, since the
                // coordinates were made relative to it above.
                Point p1 = await RotatePointAsync(new Point(x1, y1), new Point(0, 0), parentRotationAngle);
                Point p2 = await RotatePointAsync(new Point(x2, y2), new Point(0, 0), parentRotationAngle);
                x1 = p1.X;
                y1 = p1.Y;
                x2 = p2.X;
                y2 = p2.Y;
                if (logManager != null) await logManager.LogAsync($"[TransformDevMarkingsLineAsync] Applied rotation of {parentRotationAngle} degrees: X1={x1}, Y1={y1}, X2={x2}, Y2={y2}", LogLevel.Debug);
            }

            // Step 4: Add base offset
            x1 += baseLeft;
            // The base offset is in WPF units and is added before conversion, so it is converted
            // together with the line coordinates.
            y1 += baseTop;
            x2 += baseLeft;
            y2 += baseTop;
            x1 = await ConvertToPointsAsync(x1);
            y1 = await ConvertToPointsAsync(y1);
            x2 = await ConvertToPointsAsync(x2);
            y2 = await ConvertToPointsAsync(y2);

            // Step 5: Scale and translate
            x1 = translateX + (x1 - boundsX) * scale;
            // Subtracting boundsX/boundsY puts the content's top-left corner at
            // translateX/translateY. For example, x1=150, boundsX=100, scale=0.5 and translateX=20
            // gives 20 + 50*0.5 = 45.
            y1 = translateY + (y1 - boundsY) * scale;
            x2 = translateX + (x2 - boundsX) * scale;
            y2 = translateY + (y2 - boundsY) * scale;

            // Rounding to three decimals turns, for example, 45.123456 into 45.123, giving stable
            // values for logging and comparison.
            var start = new XPoint(Math.Round(x1, 3), Math.Round(y1, 3));
            var end = new XPoint(Math.Round(x2, 3), Math.Round(y2, 3));
            if (logManager != null) await logManager.LogAsync($"[TransformDevMarkingsLineAsync] Line PDF Coordinates: Start=({start.X}, {start.Y}), End=({end.X}, {end.Y})", LogLevel.Debug);

            return (start, end);
        }

        /// <summary>
        /// Adds a polygon's vertices, converted, scaled and translated, to a closed XGraphicsPath
        /// and draws it with a black pen and a transparent brush. It draws only when both Fill and
        /// Stroke are SolidColorBrush, and logs the points with an optional USEZONE prefix.
        /// </summary>
        private async Task RenderPolygonAsync(
            Polygon polygon,
            XGraphics gfx,
            double scale,
            double translateX,
            double translateY,
            LogManager logManager = null)
        {
            string PointsTxt = "";
            XGraphicsPath xPath = new XGraphicsPath();
            // A null or empty Points collection leaves the path with no figure.
            if (polygon.Points != null && polygon.Points.Count > 0)
            {
                xPath.StartFigure();
                foreach (var point in polygon.Points)
                {
                    // Convert WPF point to PDF coordinates
                    float x1 = (float)(translateX + ConvertToPoints(point.X) * scale);
                    float y1 = (float)(translateY + ConvertToPoints(point.Y) * scale);

                    // Both endpoints come from the same vertex, so each AddLine call adds a
                    // segment that starts and ends at that vertex.
                    float x2 = (float)(translateX + ConvertToPoints(point.X) * scale);
                    float y2 = (float)(translateY + ConvertToPoints(point.Y) * scale);

                    xPath.AddLine(x1, y1, x2, y2);
                    PointsTxt += $"{x1},{y1}, {x2},{y2}\n";
                }
                xPath.CloseFigure();
            }

            XBrush xBrush = null;
            // Any solid fill colour becomes a transparent brush, so the polygon's interior is not
            // painted. A non-solid or null Fill leaves xBrush null and blocks drawing.
            if (polygon.Fill is SolidColorBrush FillBrush)
            {
                xBrush = XBrushes.Transparent;
            }

            XPen xPen = null;
            // The pen is black with width scale whatever the stroke brush's colour; a non-solid or
            // null Stroke leaves xPen null.
            if (polygon.Stroke is SolidColorBrush PenBrush)
            {
                XColor penColor = XColors.Black;
                xPen = new XPen(penColor, (float)scale);
            }

            // Drawing and logging need both a pen and a brush; xPath is always non-null here.
            if (xPath != null && xPen != null && xBrush != null)
            {
                gfx.DrawPath(xPen, xBrush, xPath);
                string polygonTag = "";
                // The tag is compared case-insensitively through ToUpper, but the log prefix keeps
                // its original case.
                if (polygon.Tag != null && polygon.Tag.ToString().ToUpper() == "USEZONE")
                {
                    polygonTag = "[" + polygon.Tag.ToString() + "] ";
                }
                if (logManager != null) await logManager.LogAsync($"Rendered DrawingCanvas Polygon with " +
                    (xBrush != null ? "[fill]" : "") +
                    (xPen != null ? " [stroke]" : ""), LogLevel.Debug);
                if (logManager != null) await logManager.LogAsync($"{polygonTag}Polygon Points:\n{PointsTxt}", LogLevel.Debug);
            }
        }

        /// <summary>
        /// Greedily packs space-separated words into lines whose measured width, padded by 20%,
        /// fits maxWidth. It returns the lines in order.
        /// </summary>
        private async Task<List<string>> WrapTextAsync(string text, XFont font, XGraphics gfx, double maxWidth, LogManager logManager = null)
        {
            // Empty text or a non-positive width is returned unwrapped as a single entry; a null
            // text yields a list holding null.
            if (string.IsNullOrEmpty(text) || maxWidth <= 0)
            {
                if (logManager != null) await logManager.LogAsync($"WrapText: Input='{text}', maxWidth={maxWidth}, Lines=[{text}]", LogLevel.Debug);
                return new List<string> { text };
            }

            List<string> lines = new List<string>();
            string currentLine = "";
            // Runs of spaces give empty entries, which are skipped, so repeated spaces collapse to
            // one in the output.
            string[] words = text.Split(new[] { ' ' }, StringSplitOptions.None);

            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                if (string.IsNullOrEmpty(word)) continue;

                string testLine = string.IsNullOrEmpty(currentLine) ? word : currentLine + " " + word;
                double rawWidth = gfx.MeasureString(testLine, font).Width;
                // The 1.2 factor makes each measured line count as 20% wider than PDFsharp
                // reports, so lines break earlier.
                double adjustedWidth = rawWidth * 1.2;
                if (logManager != null) await logManager.LogAsync($"WrapText: Measuring '{testLine}', RawWidth={rawWidth}, AdjustedWidth={adjustedWidth}, maxWidth={maxWidth}", LogLevel.Debug);

                // Only the last word gets one extra point of slack. For maxWidth 100, a final test
                // line with adjusted width 100.8 is kept, while 101.5 forces a break.
                if (adjustedWidth <= maxWidth || (adjustedWidth <= maxWidth + 1 && i == words.Length - 1))
                {
                    currentLine = testLine;
                }
                else
                {
                    // A single word that does not fit on its own still gets its own line, so
                    // overlong words are never split and may exceed maxWidth.
                    if (string.IsNullOrEmpty(currentLine))
                    {
                        lines.Add(word);
                    }
                    else
                    {
                        lines.Add(currentLine);
                        currentLine = "";
                        // Decrementing i retries the same word on the now-empty line. Because an
                        // empty line always accepts its word, each word is retried at most once.
                        i--;
                    }
                }
            }

            // The last partly filled line is added here, since the loop only adds a line when it
            // breaks.
            if (!string.IsNullOrEmpty(currentLine))
            {
                lines.Add(currentLine);
            }

            if (logManager != null) await logManager.LogAsync($"WrapText: Input='{text}', maxWidth={maxWidth}, Lines=[{string.Join(" | ", lines)}]", LogLevel.Debug);
            return lines;
        }

        /// <summary>
        /// Walks the component's content canvas in z-order and handles each visible, non-excluded
        /// child. Paths go to DrawPathAsync, lines are transformed and drawn or added to the
        /// BoundsTracker, and text blocks are drawn only when not in bounds-only mode. It returns
        /// each distinct path tag it met, with "|"-separated tags that contain OUTLINE reported as
        /// "OUTLINE".
        /// </summary>
        private async Task<List<string>> ProcessComponentForGfxAsync(Component2D component, XGraphics gfx,
            PdfPage page, int matePointIndex, BoundsTracker boundsTracker, bool computeBoundsOnly,
            bool useWpfCoordinates, double boundsX, double boundsY, double scale,
            double translateX, double translateY, double totalRotationAngle,
            Point rotationCenter, LogManager logManager = null)
        {
            List<string> tagNames = new List<string>();
            bool debug = true;

            // A logger made here is handed on to DrawPathAsync, so the calls below share one log
            // file.
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName), false);
            }

            if (component.Content is Canvas componentCanvas)
            {
                // Logging is skipped when no logger was passed and OutputFileName is empty.
                if (debug && logManager != null) await logManager.LogAsync($"Component Rotation: Original={totalRotationAngle}, Adjusted={totalRotationAngle}, " +
                    $"Component.Rotation={component.Rotation}", LogLevel.Debug);

                // Children with a lower effective z-index are handled first and so end up under
                // later ones. OrderBy is stable, so equal z-indices keep canvas order.
                var sortedCanvasChildren = componentCanvas.Children
                    .Cast<UIElement>()
                    .OrderBy(childElement => GetEffectiveZIndex(childElement))
                    .ToList();

                foreach (var childElement in sortedCanvasChildren)
                {
                    // Both Hidden and Collapsed children are skipped; non-FrameworkElement
                    // children pass this check.
                    if (childElement is FrameworkElement childFrameworkElement &&
                        childFrameworkElement.Visibility != Visibility.Visible)
                        continue;

                    // Only string tags are checked against _tagsToExclude; a non-string tag never
                    // excludes an element.
                    if (childElement is FrameworkElement taggedElement &&
                        taggedElement.Tag is string elementTag &&
                        _tagsToExclude.Contains(elementTag))
                        continue;

                    if (childElement is Path path)
                    {
                        // A null conversion result falls back to the path's original Data.
                        PathGeometry convertedGeometry = ConvertPathGeometry(path);

                        var tempPath = new Path
                        {
                            Data = convertedGeometry ?? path.Data,
                            Fill = path.Fill,
                            Stroke = path.Stroke,
                            StrokeThickness = path.StrokeThickness,
                            Opacity = path.Opacity,
                            Tag = path.Tag,
                        };
                        // Tag Handling
                        string tagText = path.Tag?.ToString() ?? string.Empty;
                        // tempPath has already copied the original tag, so clearing or rewriting
                        // path.Tag here changes the source path but not what DrawPathAsync
                        // receives.
                        if (!string.IsNullOrEmpty(tagText) && !tagNames.Contains(tagText))
                        {
                            if (tagText.Contains("|") && !tagText.Contains("OUTLINE") )
                                path.Tag = null;
                            else if(tagText.Contains("|") && tagText.Contains("OUTLINE") )
                            {
                                tagText = "OUTLINE";
                                path.Tag = tagText;
                                if (!tagNames.Contains(tagText))
                                    tagNames.Add(tagText);
                            }
                            else
                                tagNames.Add(tagText);
                        }

                        // The angle is folded and negated when it is negative, when Category is
                        // anything but "" or "None" (null included), or when it is exactly 270.
                        // For example, -90 becomes -(-90 + 360) = -270, and 90 with a category
                        // becomes -(90 + 360) = -450.
                        double correctedAngle = component.Rotation;                        
                        if(correctedAngle < 0 || (component.Category != "" && component.Category != "None" )
                            || ( component.Rotation == 270)) 
                        {
                            correctedAngle = (correctedAngle % 360) + 360;
                            correctedAngle = correctedAngle * (-1);
                        }                                

                        // The call with true runs only when the path has a Fill; the call with
                        // false runs for every path.
                        if (path.Fill != null)
                            await DrawPathAsync(component,tempPath, gfx, component.Position.X, component.Position.Y,
                                correctedAngle, component.InsertionPoint, boundsTracker, computeBoundsOnly,
                                useWpfCoordinates, boundsX, boundsY, scale, translateX, translateY, true, logManager);

                        await DrawPathAsync(component, tempPath, gfx, component.Position.X, component.Position.Y,
                            correctedAngle, component.InsertionPoint, boundsTracker, computeBoundsOnly,
                            useWpfCoordinates, boundsX, boundsY, scale, translateX, translateY, false, logManager);
                    }
                    else if (childElement is System.Windows.Shapes.Line line)
                    {
                        XColor strokeColor = XColors.Black;
                        // The alpha is scaled by the line's Opacity and truncated: A=255 with
                        // Opacity 0.5 gives 127.
                        if (line.Stroke is SolidColorBrush solidColorBrush)
                            strokeColor = XColor.FromArgb((byte)(solidColorBrush.Color.A * line.Opacity),
                                solidColorBrush.Color.R, solidColorBrush.Color.G, solidColorBrush.Color.B);
                        // A zero or negative StrokeThickness counts as 1 before scaling and before
                        // the _penLineWeightModifier factor.
                        XPen pen = new XPen(strokeColor, (line.StrokeThickness > 0 ? line.StrokeThickness : 1) * scale * _penLineWeightModifier);

                        // Endpoints become relative to the insertion point, but the rotation below
                        // uses the rotationCenter argument, so the two must match for rotation
                        // about the insertion point.
                        Point p1 = new Point(line.X1 - component.InsertionPoint.X, line.Y1 - component.InsertionPoint.Y);
                        Point p2 = new Point(line.X2 - component.InsertionPoint.X, line.Y2 - component.InsertionPoint.Y);
                        if (totalRotationAngle != 0)
                        {
                            p1 = RotatePoint(p1, rotationCenter, totalRotationAngle);
                            p2 = RotatePoint(p2, rotationCenter, totalRotationAngle);
                        }

                        // Adding Position puts the rotated offsets back in canvas space before
                        // conversion to points.
                        double x1 = ConvertToPoints(p1.X + component.Position.X);
                        double y1 = ConvertToPoints(p1.Y + component.Position.Y);
                        double x2 = ConvertToPoints(p2.X + component.Position.X);
                        double y2 = ConvertToPoints(p2.Y + component.Position.Y);
                        x1 = translateX + (x1 - boundsX) * scale;
                        y1 = translateY + (y1 - boundsY) * scale;
                        x2 = translateX + (x2 - boundsX) * scale;
                        y2 = translateY + (y2 - boundsY) * scale;

                        // Bounds get the converted but unscaled, untranslated points, in the same
                        // space as boundsX/boundsY. The scaled x1..x2 are used only for drawing.
                        if (computeBoundsOnly && boundsTracker != null)
                        {
                            boundsTracker.UpdateBounds(ConvertToPoints(p1.X + component.Position.X),
                                ConvertToPoints(p1.Y + component.Position.Y));
                            boundsTracker.UpdateBounds(ConvertToPoints(p2.X + component.Position.X),
                                ConvertToPoints(p2.Y + component.Position.Y));
                        }
                        else if (gfx != null)
                        {
                            gfx.DrawLine(pen, x1, y1, x2, y2);
                        }
                    }
                    else if (childElement is TextBlock textBlock && !computeBoundsOnly && gfx != null)
                    {
                        // Text is handled only in drawing mode with a graphics context; empty text
                        // is skipped.
                        string text = textBlock.Text;
                        if (string.IsNullOrEmpty(text))
                            continue;

                        // The font size is scaled with the page; the style is always Regular,
                        // whatever the TextBlock's weight or style.
                        double fontSize = textBlock.FontSize * scale;
                        XFont font = new XFont(textBlock.FontFamily.Source, fontSize, XFontStyleEx.Regular);
                        XBrush brush = XBrushes.Black;
                        if (textBlock.Foreground is SolidColorBrush textBrush)
                            brush = new XSolidBrush(XColor.FromArgb((byte)(textBrush.Color.A * textBlock.Opacity),
                                textBrush.Color.R, textBrush.Color.G, textBrush.Color.B));

                        // An unset Canvas.Left or Canvas.Top is NaN and counts as 0.
                        double textX = Canvas.GetLeft(textBlock);
                        double textY = Canvas.GetTop(textBlock);
                        if (double.IsNaN(textX)) textX = 0;
                        if (double.IsNaN(textY)) textY = 0;
                        textX -= component.InsertionPoint.X;
                        textY -= component.InsertionPoint.Y;
                        if (totalRotationAngle != 0)
                        {
                            // Only the text's top-left anchor is rotated; the string itself is
                            // drawn unrotated.
                            Point rotatedPoint = RotatePoint(new Point(textX, textY), rotationCenter, totalRotationAngle);
                            textX = rotatedPoint.X;
                            textY = rotatedPoint.Y;
                        }
                        textX += component.Position.X;
                        textY += component.Position.Y;
                        double x = ConvertToPoints(textX);
                        double y = ConvertToPoints(textY);
                        x = translateX + (x - boundsX) * scale;
                        y = translateY + (y - boundsY) * scale;

                        if (computeBoundsOnly && boundsTracker != null)
                        {
                            boundsTracker.UpdateBounds(x, y);
                            XSize textSize = gfx.MeasureString(text, font);
                            boundsTracker.UpdateBounds(x + textSize.Width, y + textSize.Height);
                        }
                        else
                        {
                            // The text is drawn at the transformed anchor with the
                            // opacity-adjusted foreground, or black for a non-solid brush.
                            gfx.DrawString(text, font, brush, x, y);
                        }
                    }
                }
            }
            // The list holds each tag once, in the order first met.
            return tagNames;
        }

        /// <summary>
        /// Unions the rectangles of visible Component2D children that lie in or overlap the border
        /// area widened by 100 units, recursing into nested canvases with accumulated offsets. At
        /// top level an empty result falls back to a rectangle at the border's top-left; nested
        /// calls return Rect.Empty instead.
        /// </summary>
        private Rect CalculateContentBoundsForCanvas(
    Canvas canvas,
    LogManager logManager,
    Border selectionBorder,
    double parentLeft,
    double parentTop,
    double borderLeft,
    double borderTop,
    double borderRight,
    double borderBottom,
    bool nested = false)
        {
            // This starts as Rect.Empty, so the first Union takes the
            // first component's bounds.
            Rect bounds = Rect.Empty;
            bool hasContent = false;

            foreach (UIElement child in canvas.Children)
            {
                if (child is Component2D component && component.Visibility == Visibility.Visible)
                {
                    // The parent offsets carry the nested canvas positions down the recursion; a
                    // NaN position becomes 0 after the offset is added.
                    double left = Canvas.GetLeft(component) + parentLeft;
                    if (double.IsNaN(left)) left = 0;
                    double top = Canvas.GetTop(component) + parentTop;
                    if (double.IsNaN(top)) top = 0;
                    // Components that contain nested Component2D children use their set
                    // Width/Height converted to points; others use ActualWidth/ActualHeight as
                    // they are.
                    double componentWidth = IsDesignTabComponent2D(component) ? component.Width : component.ActualWidth;
                    double componentHeight = IsDesignTabComponent2D(component) ? component.Height : component.ActualHeight;
                    logManager?.Log($"Nested Component {component.Name}: Raw Width={componentWidth}, Raw Height={componentHeight}", LogLevel.Debug);

                    double width = IsDesignTabComponent2D(component) ? ConvertToPoints(componentWidth) : componentWidth;
                    double height = IsDesignTabComponent2D(component) ? ConvertToPoints(componentHeight) : componentHeight;
                    // An unusable size becomes 100, so a component not yet laid out still adds a
                    // box of that size.
                    if (double.IsInfinity(width) || double.IsNaN(width) || width <= 0) width = 100;
                    if (double.IsInfinity(height) || double.IsNaN(height) || height <= 0) height = 100;

                    double right = left + width;
                    double bottom = top + height;

                    double tolerance = 100;
                    // The second test alone admits any box that overlaps the border widened by 100
                    // on each side; the first admits boxes contained in that area.
                    if ((left >= borderLeft - tolerance && top >= borderTop - tolerance && right <= borderRight + tolerance && bottom <= borderBottom + tolerance) ||
                        (left < borderRight + tolerance && right > borderLeft - tolerance && top < borderBottom + tolerance && bottom > borderTop - tolerance))
                    {
                        hasContent = true;
                        Rect componentBounds = new Rect(left, top, width, height);

                        if (component.Content is Canvas nestedCanvas)
                        {
                            // The child's own left/top become the parent offsets, and nested=true
                            // makes an empty child canvas return Rect.Empty rather than the border
                            // fallback.
                            Rect nestedBounds = CalculateContentBoundsForCanvas(nestedCanvas, logManager, selectionBorder, left, top, borderLeft, borderTop, borderRight, borderBottom, true);
                            if (!nestedBounds.IsEmpty)
                            {
                                componentBounds.Union(nestedBounds);
                            }
                        }

                        // Rect.Union with Rect.Empty returns the other rectangle, so the first
                        // accepted component sets the starting bounds.
                        bounds = Rect.Union(bounds, componentBounds);
                    }
                }
            }

            // With no qualifying children the size falls back to the border's size, and never
            // below 100; a nested canvas with none gives Rect.Empty.
            if (!bounds.IsEmpty && (double.IsInfinity(bounds.Width) || double.IsNaN(bounds.Width) || bounds.Width <= 0)) bounds.Width = Math.Max(selectionBorder.Width, 100);
            if (!bounds.IsEmpty && (double.IsInfinity(bounds.Height) || double.IsNaN(bounds.Height) || bounds.Height <= 0)) bounds.Height = Math.Max(selectionBorder.Height, 100);

            // The top-level fallback rectangle starts at borderLeft/borderTop.
            return bounds.IsEmpty && !nested ? new Rect(borderLeft, borderTop, Math.Max(selectionBorder.Width, 100), Math.Max(selectionBorder.Height, 100)) : bounds;
        }

        /// <summary>
        /// Returns true when the component's content canvas has any direct Component2D child; a
        /// null component or non-canvas content gives false, and the z-index sort does not change
        /// the result.
        /// </summary>
        private bool IsDesignTabComponent2D(Component2D component)
        {
            if (component?.Content is Canvas canvas)
            {
                var sortedChildren = canvas.Children
                    .Cast<UIElement>()
                    .OrderBy(child => Panel.GetZIndex(child))
                    .ToList();

                foreach (var child in sortedChildren)
                {
                    if (child is Component2D)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Helper functions
        private T FindVisualChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            // Searches depth-first in pre-order and returns the first element of type T with the
            // given Name, testing each child before its descendants; null is returned when the
            // parent is null or nothing matches.
            if (parent == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T element && element.Name == name)
                {
                    return element;
                }

                T childResult = FindVisualChild<T>(child, name);
                if (childResult != null)
                {
                    return childResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Flattens an SVG-style elliptical arc into points roughly one degree apart. It finds the
        /// ellipse centre from the endpoints, radii, x-axis rotation and the two flags, then
        /// samples between the start and end angles. The list begins with start and ends with end
        /// exactly.
        /// </summary>
        private List<Point> ArcToLines(Point start, Point end, double radiusX, double radiusY, double rotationAngle, bool isLargeArc, bool isClockwise)
        {
            List<Point> points = new List<Point>();

            // Handle edge cases
            if (start == end || radiusX == 0 || radiusY == 0)
            {
                // Identical endpoints or a zero radius give a straight two-point segment, which
                // also avoids the division by zero below.
                points.Add(start);
                points.Add(end);
                return points;
            }

            // Convert to standard ellipse arc (based on SVG spec)
            radiusX = Math.Abs(radiusX);
            radiusY = Math.Abs(radiusY);
            // The x-axis rotation arrives in degrees and is used in radians.
            double phi = rotationAngle * Math.PI / 180.0;
            double dx = (start.X - end.X) / 2;
            double dy = (start.Y - end.Y) / 2;

            // Step 1: Compute (x1', y1') 
            double x1p = Math.Cos(phi) * dx + Math.Sin(phi) * dy;
            // The half-difference of the endpoints is rotated into the ellipse's own frame, where
            // its axes line up with x and y.
            double y1p = -Math.Sin(phi) * dx + Math.Cos(phi) * dy;

            // Step 2: Ensure radii are large enough
            double lambda = (x1p * x1p) / (radiusX * radiusX) + (y1p * y1p) / (radiusY * radiusY);
            // Radii too small to reach both endpoints are scaled up. For start (0,0), end (10,0)
            // and radii 2, x1p=-5 and lambda = 25/4 = 6.25, so both radii grow by 2.5 to 5.
            if (lambda > 1)
            {
                radiusX *= Math.Sqrt(lambda);
                radiusY *= Math.Sqrt(lambda);
            }

            // Step 3: Compute (cx', cy')
            double sign = (isLargeArc == isClockwise) ? -1 : 1;
            // The flags choose which of the two candidate centres is used. In the example above,
            // sq = (625 - 0 - 625)/625 = 0, so the centre falls at the chord midpoint (5,0).
            double sq = ((radiusX * radiusX * radiusY * radiusY) - (radiusX * radiusX * y1p * y1p) - (radiusY * radiusY * x1p * x1p)) /
                        ((radiusX * radiusX * y1p * y1p) + (radiusY * radiusY * x1p * x1p));
            // Floating-point error after the radius scaling can make sq slightly negative;
            // clamping to 0 keeps Math.Sqrt from returning NaN.
            sq = sq < 0 ? 0 : sq;
            double coef = sign * Math.Sqrt(sq);
            double cxp = coef * ((radiusX * y1p) / radiusY);
            double cyp = coef * (-(radiusY * x1p) / radiusX);

            // Step 4: Compute (cx, cy)
            double cx = Math.Cos(phi) * cxp - Math.Sin(phi) * cyp + (start.X + end.X) / 2;
            // The centre is rotated back out of the ellipse frame and moved to the chord midpoint.
            double cy = Math.Sin(phi) * cxp + Math.Cos(phi) * cyp + (start.Y + end.Y) / 2;

            // Step 5: Compute angles
            double theta1 = Math.Atan2((y1p - cyp) / radiusY, (x1p - cxp) / radiusX);
            // These are the start and end angles on the unit circle after dividing by the radii.
            // In the example theta1 = atan2(0, -1) = π and theta2 = 0.
            double theta2 = Math.Atan2((-y1p - cyp) / radiusY, (-x1p - cxp) / radiusX);
            double deltaTheta = theta2 - theta1;

            // Adjust deltaTheta based on direction
            if (isClockwise && deltaTheta < 0)
            {
                // The sweep is made positive for clockwise and negative otherwise. In the example,
                // deltaTheta = -π becomes π when isClockwise is true.
                deltaTheta += 2 * Math.PI;
            }
            else if (!isClockwise && deltaTheta > 0)
            {
                deltaTheta -= 2 * Math.PI;
            }

            // Step 6: Generate points
            int segments = (int)Math.Ceiling(Math.Abs(deltaTheta) / (2 * Math.PI / 360)); // 360 points per full circle
            // There is one segment per degree of sweep, rounded up, so the example's π sweep gives
            // 180 segments and 181 points.
            double delta = deltaTheta / segments;

            // Only intermediate angles are computed; the exact endpoints are added so the polyline
            // meets its neighbours without rounding drift.
            points.Add(start);
            for (int i = 1; i < segments; i++)
            {
                double theta = theta1 + i * delta;
                double x = radiusX * Math.Cos(theta);
                double y = radiusY * Math.Sin(theta);
                double px = Math.Cos(phi) * x - Math.Sin(phi) * y + cx;
                double py = Math.Sin(phi) * x + Math.Cos(phi) * y + cy;
                points.Add(new Point(px, py));
            }
            points.Add(end);

            return points;
        }

        /// <summary>
        /// Computes the same points as ArcToLines by the same steps; it does no asynchronous work
        /// and returns a completed task.
        /// </summary>
        private async Task<List<Point>> ArcToLinesAsync(Point start, Point end, double radiusX, double radiusY, double rotationAngle, bool isLargeArc, bool isClockwise)
        {
            List<Point> points = new List<Point>();

            // Handle edge cases
            if (start == end || radiusX == 0 || radiusY == 0)
            {
                points.Add(start);
                points.Add(end);
                // Task.FromResult makes the await complete at once, so this method runs
                // synchronously to its end.
                return await Task.FromResult(points);
            }

            // Convert to standard ellipse arc (based on SVG spec)
            radiusX = Math.Abs(radiusX);
            radiusY = Math.Abs(radiusY);
            double phi = rotationAngle * Math.PI / 180.0;
            double dx = (start.X - end.X) / 2;
            double dy = (start.Y - end.Y) / 2;

            // Step 1: Compute (x1', y1') 
            double x1p = Math.Cos(phi) * dx + Math.Sin(phi) * dy;
            double y1p = -Math.Sin(phi) * dx + Math.Cos(phi) * dy;

            // Step 2: Ensure radii are large enough
            double lambda = (x1p * x1p) / (radiusX * radiusX) + (y1p * y1p) / (radiusY * radiusY);
            if (lambda > 1)
            {
                radiusX *= Math.Sqrt(lambda);
                radiusY *= Math.Sqrt(lambda);
            }

            // Step 3: Compute (cx', cy')
            double sign = (isLargeArc == isClockwise) ? -1 : 1;
            double sq = ((radiusX * radiusX * radiusY * radiusY) - (radiusX * radiusX * y1p * y1p) - (radiusY * radiusY * x1p * x1p)) /
                        ((radiusX * radiusX * y1p * y1p) + (radiusY * radiusY * x1p * x1p));
            sq = sq < 0 ? 0 : sq;
            double coef = sign * Math.Sqrt(sq);
            double cxp = coef * ((radiusX * y1p) / radiusY);
            double cyp = coef * (-(radiusY * x1p) / radiusX);

            // Step 4: Compute (cx, cy)
            double cx = Math.Cos(phi) * cxp - Math.Sin(phi) * cyp + (start.X + end.X) / 2;
            double cy = Math.Sin(phi) * cxp + Math.Cos(phi) * cyp + (start.Y + end.Y) / 2;

            // Step 5: Compute angles
            double theta1 = Math.Atan2((y1p - cyp) / radiusY, (x1p - cxp) / radiusX);
            double theta2 = Math.Atan2((-y1p - cyp) / radiusY, (-x1p - cxp) / radiusX);
            double deltaTheta = theta2 - theta1;

            // Adjust deltaTheta based on direction
            if (isClockwise && deltaTheta < 0)
            {
                deltaTheta += 2 * Math.PI;
            }
            else if (!isClockwise && deltaTheta > 0)
            {
                deltaTheta -= 2 * Math.PI;
            }

            int segments = (int)Math.Ceiling(Math.Abs(deltaTheta) / (2 * Math.PI / 360));
            double delta = deltaTheta / segments;

            points.Add(start);
            for (int i = 1; i < segments; i++)
            {
                double theta = theta1 + i * delta;
                double x = radiusX * Math.Cos(theta);
                double y = radiusY * Math.Sin(theta);
                double px = Math.Cos(phi) * x - Math.Sin(phi) * y + cx;
                double py = Math.Sin(phi) * x + Math.Cos(phi) * y + cy;
                points.Add(new Point(px, py));
            }
            points.Add(end);

            return await Task.FromResult(points);
        }

    }
}
