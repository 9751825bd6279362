/*
 * Draws the contents of WPF canvases onto a PdfSharp page: polygons, the path, line and text-block
 * children of a component's canvas, and text boxes with optional leader arrows. Shapes follow one
 * coordinate pipeline: canvas position, optional rotation about a supplied center in canvas units,
 * conversion by ConvertToPoints, then scale and translation into page space.
 * ProcessComponentForGfx can run in a bounds-only mode that feeds a BoundsTracker instead of
 * drawing, and it returns the distinct path tags it met. The text box renderers measure text on
 * the same XGraphics they draw on, optionally wrap it, and place each line by alignment; the
 * Quavivan variant then passes its leader to RenderLeaderLineAsync with the same scale,
 * translation and rotation. The async renderers create their own LogManager from the output path
 * when none is passed.
 */
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Provides functionality to export mate components and associated data to a PDF file.
    /// Handles vector graphics and text rendering with proper scaling and positioning.
    /// </summary>
    public partial class PdfSiteExporter
    {
        /// <summary>
        /// Renders a Polygon element to XGraphics.
        /// </summary>
        private void RenderPolygon(Polygon polygon, XGraphics gfx, double scale, double translateX, double translateY, LogManager logManager = null)
        {
            // pLog collects one "x1,y1, x2,y2" row per vertex and is written to the debug log only
            // when the polygon is actually drawn.
            string pLog = string.Empty;
            XGraphicsPath gp = new XGraphicsPath();

            // A polygon with null or empty Points yields an empty path; the brush and pen checks
            // below still decide whether DrawPath runs.
            if (polygon.Points != null && polygon.Points.Count > 0)
            {
                gp.StartFigure();
                // Each vertex becomes a segment whose start and end are both that vertex after
                // scaling and translation, e.g. scale 2 and translateX 10 put a point converting
                // to 5 at x 20; no bounds origin is subtracted here, unlike the line and text code
                // in ProcessComponentForGfx.
                foreach (Point p in polygon.Points)
                {
                    // Apply scaling and translation
                    float x1 = (float)(translateX + ConvertToPoints(p.X) * scale);
                    float y1 = (float)(translateY + ConvertToPoints(p.Y) * scale);
                    float x2 = (float)(translateX + ConvertToPoints(p.X) * scale);
                    float y2 = (float)(translateY + ConvertToPoints(p.Y) * scale);
                    gp.AddLine(x1, y1, x2, y2);
                    pLog += string.Format("{0},{1}, {2},{3}\n", x1, y1, x2, y2);
                }
                // CloseFigure ends the figure opened by StartFigure so the outline returns to its
                // first vertex.
                gp.CloseFigure();
            }

            XBrush fb = null;
            // Only the brush type is checked: the polygon's own fill colour is never read, and a
            // solid fill maps to a transparent PDF brush. Any other brush type, or no fill, leaves
            // fb null.
            if (polygon.Fill is SolidColorBrush fillBrush)
            {
                fb = XBrushes.Transparent;
            }

            XPen bp = null;
            // Likewise only the stroke's type matters: the outline is black with a width equal to
            // scale, so it thickens as the page scale grows.
            if (polygon.Stroke is SolidColorBrush strokeBrush)
            {
                XColor lc = XColors.Black;
                bp = new XPen(lc, (float)scale);
            }

            // Drawing and logging both require a solid fill and a solid stroke; a polygon missing
            // either is skipped without a log entry.
            if (gp != null && bp != null && fb != null)
            {
                gfx.DrawPath(bp, fb, gp);
                string segment = string.Empty;
                // The tag match is case-insensitive through ToUpper, so "UseZone" also prefixes
                // the points log with its tag in brackets.
                if (polygon.Tag != null && polygon.Tag.ToString().ToUpper() == "USEZONE")
                {
                    segment = "[" + polygon.Tag.ToString() + "] ";
                }
                logManager?.Log("Rendered DrawingCanvas Polygon with " + (fb != null ? "[fill]" : "") + (bp != null ? " [stroke]" : ""), LogLevel.Debug);
                logManager?.Log(segment + "Polygon Points:\n" + pLog, LogLevel.Debug);
            }
        }

        /// <summary>
        /// Wraps text to fit within a specified width, measuring actual rendered width.
        /// </summary>
        private List<string> WrapText(string text, XFont font, XGraphics gfx, double maxWidth, LogManager logManager = null)
        {
            // Null or empty text, or a non-positive width, returns a one-element list holding the
            // input unchanged, so null text comes back as a list containing null rather than an
            // empty list.
            if (string.IsNullOrEmpty(text) || maxWidth <= 0)
            {
                logManager?.Log($"WrapText: Input='{text}', maxWidth={maxWidth}, Lines=[{text}]", LogLevel.Debug);
                return new List<string> { text };
            }

            List<string> lines = new List<string>();
            string currentLine = "";
            double spaceWidth = gfx.MeasureString(" ", font).Width;

            // Splitting on single spaces gives empty entries for runs of spaces; those are skipped
            // below, so output lines join words with exactly one space.
            string[] words = text.Split(' ');
            int index = 0;

            while (index < words.Length)
            {
                string word = words[index];
                if (string.IsNullOrEmpty(word)) { index++; continue; }

                // Each candidate is the current line plus one more word, measured as a whole so
                // the joining spaces count toward its width.
                string testLine = string.IsNullOrEmpty(currentLine) ? word : currentLine + " " + word;
                double rawWidth = gfx.MeasureString(testLine, font).Width;
                // A 20 percent margin is added to every measurement before comparison, so a line
                // fits only if its raw width is at most about 83 percent of maxWidth.
                double adjustedWidth = rawWidth * 1.20;
                logManager?.Log($"WrapText: Measuring '{testLine}', RawWidth={rawWidth}, AdjustedWidth={adjustedWidth}, maxWidth={maxWidth}", LogLevel.Debug);

                // The last word gets one extra point of tolerance. Example with maxWidth 100: a
                // final candidate measuring 83.5 becomes 100.2, fails the first test but passes
                // 100.2 <= 101, so the last word stays on the line instead of wrapping alone.
                if (adjustedWidth <= maxWidth || (adjustedWidth <= maxWidth + 1 && index == words.Length - 1))
                {
                    currentLine = testLine;
                    index++;
                }
                else
                {
                    // A word that does not fit even on an empty line is emitted on its own,
                    // overflowing the width, and index advances so the loop cannot stall on it.
                    if (string.IsNullOrEmpty(currentLine))
                    {
                        lines.Add(word); // Add long word as-is
                        index++;
                    }
                    else
                    {
                        // A full line is flushed without advancing index, so the same word is
                        // retried on the next pass as the start of an empty line.
                        lines.Add(currentLine);
                        currentLine = "";
                    }
                }
            }

            // The partly filled final line is kept; text made only of spaces ends up as an empty
            // list.
            if (!string.IsNullOrEmpty(currentLine))
            {
                lines.Add(currentLine);
            }

            logManager?.Log($"WrapText: Input='{text}', maxWidth={maxWidth}, Lines=[{string.Join(" | ", lines)}]", LogLevel.Debug);
            return lines;
        }

        /// <summary>
        /// Processes a Component2D and renders its vector graphics and text elements using XGraphics.
        /// Skips hidden elements and elements whose tag is in the excluded tag set.
        /// </summary>
        private List<string> ProcessComponentForGfx(Component2D component, XGraphics gfx, PdfPage page, int matePointIndex, BoundsTracker boundsTracker, bool computeBoundsOnly, bool useWpfCoordinates, double boundsX, double boundsY, double scale, double translateX, double translateY, double totalRotationAngle, Point rotationCenter)
        {
            // usedTags collects each distinct path tag, after the pipe rewriting below, and is the
            // method's result; it stays empty when Content is not a Canvas.
            List<string> usedTags = new List<string>();
            bool _checkText = true;

            if (component.Content is Canvas canvas)
            {
                // _checkText is a local set to true, so this console line is written for every
                // canvas component.
                if (_checkText)
                    Console.WriteLine($"Component Rotation: Original={totalRotationAngle}, Adjusted={totalRotationAngle}, Component.Rotation={component.Rotation}");

                // Children are drawn in ascending effective Z order so higher layers paint over
                // lower ones; OrderBy is stable, so equal Z values keep their canvas order.
                var children = canvas.Children.Cast<UIElement>()
                    .OrderBy(childElement => GetEffectiveZIndex(childElement))
                    .ToList();

                foreach (var child in children)
                {
                    // Hidden and Collapsed elements are both skipped, since anything other than
                    // Visible fails this test; children that are not FrameworkElements pass
                    // through.
                    if (child is FrameworkElement element && element.Visibility != Visibility.Visible)
                        continue;

                    // The tag is read with as string, so a tag of any other type is looked up in
                    // _tagsToExclude as null.
                    if (child is FrameworkElement el && _tagsToExclude.Contains(el.Tag as string))
                        continue;

                    if (child is System.Windows.Shapes.Path pathShape)
                    {
                        // A drawable copy is built from the converted geometry, falling back to
                        // the original Data when conversion returns null; the element on the
                        // canvas is not handed to DrawPath itself.
                        PathGeometry flattenedGeometry = ConvertPathGeometry(pathShape);
                        System.Windows.Shapes.Path flattenedPath = new System.Windows.Shapes.Path
                        {
                            Data = flattenedGeometry ?? pathShape.Data,
                            Fill = pathShape.Fill,
                            Stroke = pathShape.Stroke,
                            StrokeThickness = pathShape.StrokeThickness,
                            Opacity = pathShape.Opacity,
                            Tag = pathShape.Tag
                        };

                        // The copy already holds the tag as it was read here, so the rewriting
                        // below changes the canvas element's Tag and the returned list, not the
                        // path passed to DrawPath.
                        string tag = pathShape.Tag?.ToString() ?? string.Empty;
                        // A tag already recorded in this call is neither rewritten nor added
                        // again.
                        if (!string.IsNullOrEmpty(tag) && !usedTags.Contains(tag))
                        {
                            // Tags containing "|" are cleared on the source element unless they
                            // mention OUTLINE, in which case they collapse to "OUTLINE"; plain
                            // tags are recorded as they are. Example: "A|OUTLINE" becomes
                            // "OUTLINE", "A|B" becomes null and is not recorded, and later passes
                            // over this canvas see the rewritten tags.
                            if (tag.Contains("|") && !tag.Contains("OUTLINE")) pathShape.Tag = null;
                            else if (tag.Contains("|") && tag.Contains("OUTLINE"))
                            {
                                tag = "OUTLINE";
                                pathShape.Tag = tag;
                                if (!usedTags.Contains(tag)) usedTags.Add(tag);
                            }
                            else usedTags.Add(tag);
                        }

                        // A path with a fill goes to DrawPath twice, first with the final argument
                        // true and then with false; a path without a fill gets only the false
                        // call.
                        if (pathShape.Fill != null)
                            DrawPath(component, flattenedPath, gfx, component.Position.X, component.Position.Y, totalRotationAngle, component.InsertionPoint, boundsTracker, computeBoundsOnly, useWpfCoordinates, boundsX, boundsY, scale, translateX, translateY, true);

                        DrawPath(component, flattenedPath, gfx, component.Position.X, component.Position.Y, totalRotationAngle, component.InsertionPoint, boundsTracker, computeBoundsOnly, useWpfCoordinates, boundsX, boundsY, scale, translateX, translateY, false);
                    }
                    else if (child is System.Windows.Shapes.Line lineShape)
                    {
                        // Line colour defaults to black; a solid stroke keeps its RGB and has its
                        // alpha multiplied by Opacity, e.g. alpha 255 at opacity 0.5 gives 127
                        // once the byte cast truncates 127.5.
                        XColor strokeColor = XColors.Black;
                        if (lineShape.Stroke is SolidColorBrush solidColorBrush)
                        {
                            strokeColor = XColor.FromArgb(
                                (byte)(solidColorBrush.Color.A * lineShape.Opacity),
                                solidColorBrush.Color.R,
                                solidColorBrush.Color.G,
                                solidColorBrush.Color.B);
                        }
                        // A zero or negative StrokeThickness is drawn as 1 before scaling, so
                        // every line keeps a visible width.
                        XPen xpen = new XPen(
                            strokeColor,
                            (lineShape.StrokeThickness > 0 ? lineShape.StrokeThickness : 1) * scale * _penLineWeightModifier);

                        // Endpoints are made relative to the insertion point so rotation happens
                        // in the component's local frame; they are shifted to the component's
                        // position afterwards.
                        Point start = new Point(lineShape.X1 - component.InsertionPoint.X, lineShape.Y1 - component.InsertionPoint.Y);
                        Point end = new Point(lineShape.X2 - component.InsertionPoint.X, lineShape.Y2 - component.InsertionPoint.Y);
                        // RotatePoint turns both ends about rotationCenter by totalRotationAngle;
                        // an angle of zero skips the call.
                        if (totalRotationAngle != 0)
                        {
                            start = RotatePoint(start, rotationCenter, totalRotationAngle);
                            end = RotatePoint(end, rotationCenter, totalRotationAngle);
                        }

                        // Worked example without rotation: X1 50, insertion X 10 and position X
                        // 200 give 240 canvas units, which ConvertToPoints turns into the point
                        // value used below.
                        double x1 = ConvertToPoints(start.X + component.Position.X);
                        double y1 = ConvertToPoints(start.Y + component.Position.Y);
                        double x2 = ConvertToPoints(end.X + component.Position.X);
                        double y2 = ConvertToPoints(end.Y + component.Position.Y);

                        // Page coordinates are the point value minus the bounds origin, times
                        // scale, plus the translation, so the bounds corner (boundsX, boundsY)
                        // lands at (translateX, translateY).
                        x1 = translateX + (x1 - boundsX) * scale;
                        y1 = translateY + (y1 - boundsY) * scale;
                        x2 = translateX + (x2 - boundsX) * scale;
                        y2 = translateY + (y2 - boundsY) * scale;

                        // In bounds-only mode the tracker receives unscaled, untranslated point
                        // coordinates, the same space boundsX and boundsY are subtracted from
                        // above, and nothing is drawn.
                        if (computeBoundsOnly && boundsTracker != null)
                        {
                            boundsTracker.UpdateBounds(ConvertToPoints(start.X + component.Position.X), ConvertToPoints(start.Y + component.Position.Y));
                            boundsTracker.UpdateBounds(ConvertToPoints(end.X + component.Position.X), ConvertToPoints(end.Y + component.Position.Y));
                        }
                        else if (gfx != null)
                        {
                            gfx.DrawLine(xpen, x1, y1, x2, y2);
                        }
                    }
                    else if (child is TextBlock textBlock)
                    {
                        // Text blocks contribute nothing to the bounds; they are drawn only when a
                        // graphics object exists and bounds-only mode is off.
                        if (!computeBoundsOnly && gfx != null)
                        {
                            string text = textBlock.Text;
                            if (string.IsNullOrEmpty(text))
                            {
                                // continue moves on to the next child, so an empty text block
                                // draws nothing.
                                continue;
                            }

                            // Font size scales with the page but the style is always Regular, so a
                            // TextBlock's weight and italics are not carried over.
                            double fontSize = textBlock.FontSize * scale;
                            XFont font = new XFont(textBlock.FontFamily.Source, fontSize, XFontStyleEx.Regular);
                            XBrush brush = XBrushes.Black;
                            if (textBlock.Foreground is SolidColorBrush solidColorBrush)
                            {
                                brush = new XSolidBrush(XColor.FromArgb(
                                    (byte)(solidColorBrush.Color.A * textBlock.Opacity),
                                    solidColorBrush.Color.R,
                                    solidColorBrush.Color.G,
                                    solidColorBrush.Color.B));
                            }

                            double x = Canvas.GetLeft(textBlock);
                            double y = Canvas.GetTop(textBlock);
                            // An unset Canvas.Left or Canvas.Top reads as NaN, which is treated as
                            // 0.
                            if (double.IsNaN(x)) x = 0;
                            if (double.IsNaN(y)) y = 0;
                            // The anchor goes through the same insertion-point, rotation,
                            // position, conversion and bounds steps as line endpoints, so text
                            // stays aligned with the shapes; only the anchor rotates, and the
                            // string is drawn horizontally.
                            x -= component.InsertionPoint.X;
                            y -= component.InsertionPoint.Y;
                            if (totalRotationAngle != 0)
                            {
                                var rotatedPoint = RotatePoint(new Point(x, y), rotationCenter, totalRotationAngle);
                                x = rotatedPoint.X;
                                y = rotatedPoint.Y;
                            }
                            x += component.Position.X;
                            y += component.Position.Y;

                            double x_ = ConvertToPoints(x);
                            double y_ = ConvertToPoints(y);
                            x_ = translateX + (x_ - boundsX) * scale;
                            y_ = translateY + (y_ - boundsY) * scale;

                            // Text blocks get no wrapping or alignment; the whole string is drawn
                            // from the mapped anchor.
                            gfx.DrawString(text, font, brush, x_, y_);
                        }
                    }
                }
            }
            return usedTags;
        }

        /// <summary>
        /// Renders a TextBox element to XGraphics, handling multiline text and proper positioning.
        /// Falls back to the default output font when the TextBox has no font family.
        /// </summary>
        private async Task RenderTextBoxAsync(TextBox textBox, XGraphics gfx, double scale, double translateX, double translateY, double parentRotationAngle, Point parentRotationCenter, LogManager logManager = null)
        {
            // Without a supplied LogManager one is created from OutputDirectory and
            // OutputFileName; when OutputFileName is empty, logManager stays null and every log
            // call below is skipped.
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            string text = textBox.Text;
            bool hasText = !string.IsNullOrEmpty(text);
            if (logManager != null) await logManager.LogAsync($"TextBox Text: '{text}', HasText: {hasText}", LogLevel.Info);

            // Empty text ends the method after the log entry, before any font or brush is built.
            if (!hasText)
                return;

            // An unset Canvas.Left or Canvas.Top gives NaN and falls back to 0.
            double textX = Canvas.GetLeft(textBox);
            double textY = Canvas.GetTop(textBox);
            if (double.IsNaN(textX)) textX = 0;
            if (double.IsNaN(textY)) textY = 0;

            // Rotation acts on the raw canvas position before unit conversion, so
            // parentRotationCenter is taken in canvas units.
            if (parentRotationAngle != 0)
            {
                var rotatedPoint = RotatePoint(new Point(textX, textY), parentRotationCenter, parentRotationAngle);
                textX = rotatedPoint.X;
                textY = rotatedPoint.Y;
                if (logManager != null) await logManager.LogAsync($"Applied rotation of {parentRotationAngle} degrees, new position: X={textX}, Y={textY}", LogLevel.Debug);
            }

            // Font size combines the element size, the page scale and _FontSizeModifier; e.g. 12
            // at scale 0.5 with a modifier of 1.5 gives 9.
            double fontSize = textBox.FontSize * scale * _FontSizeModifier;
            // A null FontFamily falls back to PlayDesignerUserExt.DefaultOutputFont.
            string fontFamily = textBox.FontFamily != null ? textBox.FontFamily.Source : PlayDesignerUserExt.DefaultOutputFont;

            // Bold and italic are OR-ed as flags and Regular adds nothing, so a bold italic box
            // gets both; any weight other than exactly Bold renders regular.
            XFontStyleEx fontStyle = (textBox.FontWeight == FontWeights.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) |
                                  (textBox.FontStyle == FontStyles.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            XFont font = new XFont(fontFamily, fontSize, fontStyle);

            // Colour follows the text-block rule: black unless the foreground is a solid brush,
            // whose alpha is scaled by Opacity.
            XBrush brush = XBrushes.Black;
            if (textBox.Foreground is SolidColorBrush textBrush)
            {
                brush = new XSolidBrush(XColor.FromArgb(
                    (byte)(textBrush.Color.A * textBox.Opacity),
                    textBrush.Color.R,
                    textBrush.Color.G,
                    textBrush.Color.B));
            }

            double x = ConvertToPoints(textX);
            double y = ConvertToPoints(textY);
            // Position is translation plus scaled points, with no bounds origin subtracted as
            // ProcessComponentForGfx does.
            x = translateX + (x * scale);
            y = translateY + (y * scale);
            if (logManager != null) await logManager.LogAsync($"TextBox Render Position (points): X={x}, Y={y}", LogLevel.Debug);

            // ActualWidth and ActualHeight are scaled directly, without the ConvertToPoints step
            // applied to the position.
            double textBoxWidth = textBox.ActualWidth * scale;
            double textBoxHeight = textBox.ActualHeight * scale;
            // An unmeasured box (zero or NaN ActualWidth) takes the text's own width plus the 20
            // percent WrapTextAsync adds, which keeps the text whole and the alignment on the box.
            // A missing height falls back to one line height.
            if (double.IsNaN(textBoxWidth) || textBoxWidth <= 0)
                textBoxWidth = gfx.MeasureString(text, font).Width * 1.20 / (_FontSizeModifier * TextBoxWidthAdjustmentFactor);
            // The fallback height is one line height, the same fontSize × _FontSizeAdjustment used
            // as line spacing below, before the modifier enlarges it.
            if (double.IsNaN(textBoxHeight) || textBoxHeight <= 0)
                textBoxHeight = fontSize * _FontSizeAdjustment;

            // Worked example for the width fallback: text measuring 50 with _FontSizeModifier 1.25
            // and factor 0.8 gives 60 / 1.0 = 60, then 75 after this line and 60 again as the
            // effective width, which is 50 × 1.20.
            textBoxWidth *= _FontSizeModifier;
            textBoxHeight *= _FontSizeModifier;

            // Wrapping uses this factor-adjusted width while the background and alignment use
            // textBoxWidth, so the two differ whenever the factor is not 1.
            double effectiveTextBoxWidth = textBoxWidth * TextBoxWidthAdjustmentFactor;
            if (logManager != null) await logManager.LogAsync($"TextBox Adjusted Width: Original={textBoxWidth / _FontSizeModifier}, AfterFontSizeModifier={textBoxWidth}, Adjusted={effectiveTextBoxWidth}, Factor={TextBoxWidthAdjustmentFactor}", LogLevel.Debug);

            // Both offsets stay zero unless the box sits in a SketchCanvasItem and a log manager
            // is present.
            double xmodifier = 0;
            double ymodifier = 0;

            // The background rectangle and the SketchCanvasItem offsets live inside this block, so
            // they appear only when a log manager exists, either passed in or created from the
            // output path above.
            if (logManager != null)
            {
                XBrush backgroundBrush = PdfTextBoxBackground;
                // A box whose parent is a SketchCanvasItem gets a white background instead of
                // PdfTextBoxBackground, and its text is nudged 2 right and 4 down, both scaled.
                if (textBox.Parent is SketchCanvasItem)
                {
                    backgroundBrush = XBrushes.White;
                    xmodifier = 2 * scale;
                    ymodifier = 4 * scale;
                }
                // The rectangle is drawn before the lines so the text paints on top of it.
                gfx.DrawRectangle(backgroundBrush, x, y, textBoxWidth, textBoxHeight);
                await logManager.LogAsync($"TextBox Background: X={x}, Y={y}, Width={textBoxWidth}, Height={textBoxHeight}", LogLevel.Debug);
            }

            // Only TextWrapping.Wrap splits the text; any other mode draws it as one line whatever
            // the box width.
            List<string> lines = textBox.TextWrapping == TextWrapping.Wrap
                ? await WrapTextAsync(text, font, gfx, effectiveTextBoxWidth, logManager)
                : new List<string> { text };

            // Line spacing is fontSize × _FontSizeAdjustment, so the height fallback above equals
            // one line before the modifier.
            double lineHeight = fontSize * _FontSizeAdjustment;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                XSize lineSize = gfx.MeasureString(line, font);

                double lineX = x;
                // Alignment offsets come from the box width and each line's measured width; a
                // 120-wide box and an 80-wide line move 20 right when centred and 40 when
                // right-aligned, while Left and Justify get no offset.
                switch (textBox.TextAlignment)
                {
                    case TextAlignment.Center:
                        lineX += (textBoxWidth - lineSize.Width) / 2;
                        break;
                    case TextAlignment.Right:
                        lineX += (textBoxWidth - lineSize.Width);
                        break;
                }

                lineX += xmodifier;

                double lineY = y + (i * lineHeight);
                // Each line is pushed down by fontSize × _FontSizeModifier plus the sketch offset,
                // so the first line starts that distance below the box top.
                lineY += (fontSize * _FontSizeModifier) + ymodifier;

                if (logManager != null) await logManager.LogAsync($"Rendering Line {i + 1}: '{line}' at X={lineX}, Y={lineY}", LogLevel.Debug);
                gfx.DrawString(line, font, brush, lineX, lineY);
            }
        }

        /// <summary>
        /// Renders a QuavivanTextBox element to XGraphics, rendering both the text and the leader line.
        /// Falls back to the default output font when the text box has no font family.
        /// </summary>
        private async Task RenderQuavivanTextBoxAsync(QuavivanTextBox quavivanTextBox, XGraphics gfx, double scale, double translateX, double translateY, double parentRotationAngle, Point parentRotationCenter, LogManager logManager = null)
        {
            // Same LogManager fallback as RenderTextBoxAsync; the created instance is passed on to
            // the leader renderer so both write to one log.
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            string text = quavivanTextBox.Text;
            bool hasText = !string.IsNullOrEmpty(text);
            if (logManager != null) await logManager.LogAsync($"QuavivanTextBox Text: '{text}', HasText: {hasText}", LogLevel.Info);

            if (!hasText)
                return;

            double textX = Canvas.GetLeft(quavivanTextBox);
            double textY = Canvas.GetTop(quavivanTextBox);
            if (double.IsNaN(textX)) textX = 0;
            if (double.IsNaN(textY)) textY = 0;

            if (parentRotationAngle != 0)
            {
                var rotatedPoint = RotatePoint(new Point(textX, textY), parentRotationCenter, parentRotationAngle);
                textX = rotatedPoint.X;
                textY = rotatedPoint.Y;
                if (logManager != null) await logManager.LogAsync($"Applied rotation of {parentRotationAngle} degrees, new position: X={textX}, Y={textY}", LogLevel.Debug);
            }

            // Font, colour, position and box sizing match RenderTextBoxAsync step for step,
            // including the width fallback and the _FontSizeModifier and
            // TextBoxWidthAdjustmentFactor steps.
            double fontSize = quavivanTextBox.FontSize * scale * _FontSizeModifier;
            string fontFamily = quavivanTextBox.FontFamily != null ? quavivanTextBox.FontFamily.Source : PlayDesignerUserExt.DefaultOutputFont;

            XFontStyleEx fontStyle = (quavivanTextBox.FontWeight == FontWeights.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) |
                                  (quavivanTextBox.FontStyle == FontStyles.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            XFont font = new XFont(fontFamily, fontSize, fontStyle);
            XBrush brush = XBrushes.Black;
            if (quavivanTextBox.Foreground is SolidColorBrush textBrush)
            {
                brush = new XSolidBrush(XColor.FromArgb(
                    (byte)(textBrush.Color.A * quavivanTextBox.Opacity),
                    textBrush.Color.R,
                    textBrush.Color.G,
                    textBrush.Color.B));
            }

            double x = ConvertToPoints(textX);
            double y = ConvertToPoints(textY);
            x = translateX + (x * scale);
            y = translateY + (y * scale);
            if (logManager != null) await logManager.LogAsync($"QuavivanTextBox Render Position (points): X={x}, Y={y}", LogLevel.Debug);

            double textBoxWidth = quavivanTextBox.ActualWidth * scale;
            double textBoxHeight = quavivanTextBox.ActualHeight * scale;
            if (double.IsNaN(textBoxWidth) || textBoxWidth <= 0)
                textBoxWidth = gfx.MeasureString(text, font).Width * 1.20 / (_FontSizeModifier * TextBoxWidthAdjustmentFactor);
            if (double.IsNaN(textBoxHeight) || textBoxHeight <= 0)
                textBoxHeight = fontSize * _FontSizeAdjustment;

            textBoxWidth *= _FontSizeModifier;
            textBoxHeight *= _FontSizeModifier;

            double effectiveTextBoxWidth = textBoxWidth * TextBoxWidthAdjustmentFactor;
            if (logManager != null) await logManager.LogAsync($"QuavivanTextBox Adjusted Width: Original={textBoxWidth / _FontSizeModifier}, AfterFontSizeModifier={textBoxWidth}, Adjusted={effectiveTextBoxWidth}, Factor={TextBoxWidthAdjustmentFactor}", LogLevel.Debug);

            // Here the background is always PdfTextBoxBackground, with no SketchCanvasItem case
            // and no nudge; it is likewise drawn only when a log manager is present.
            if (logManager != null)
            {
                XBrush backgroundBrush = PdfTextBoxBackground;
                gfx.DrawRectangle(backgroundBrush, x, y, textBoxWidth, textBoxHeight);
                await logManager.LogAsync($"QuavivanTextBox Background: X={x}, Y={y}, Width={textBoxWidth}, Height={textBoxHeight}", LogLevel.Debug);
            }

            // Wrapping again uses effectiveTextBoxWidth while the alignment below uses
            // textBoxWidth.
            List<string> lines = quavivanTextBox.TextWrapping == TextWrapping.Wrap
                ? await WrapTextAsync(text, font, gfx, effectiveTextBoxWidth, logManager)
                : new List<string> { text };

            double lineHeight = fontSize * _FontSizeAdjustment;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                XSize lineSize = gfx.MeasureString(line, font);

                double lineX = x;
                switch (quavivanTextBox.TextAlignment)
                {
                    case TextAlignment.Center:
                        lineX += (textBoxWidth - lineSize.Width) / 2;
                        break;
                    case TextAlignment.Right:
                        lineX += (textBoxWidth - lineSize.Width);
                        break;
                }

                // Line placement has no ymodifier term, since this renderer applies no sketch
                // offset.
                double lineY = y + (i * lineHeight);
                lineY += (fontSize * _FontSizeModifier);
                if (logManager != null) await logManager.LogAsync($"Rendering Line {i + 1}: '{line}' at X={lineX}, Y={lineY}", LogLevel.Debug);
                gfx.DrawString(line, font, brush, lineX, lineY);
            }

            // The leader is drawn after the text with the same scale, translation and rotation, so
            // its points move with the box; a null Leader draws text only.
            if (quavivanTextBox.Leader != null)
            {
                if (logManager != null) await logManager.LogAsync($"Rendering Leader for QuavivanTextBox: BasePoint=({quavivanTextBox.Leader.BasePoint.X}, {quavivanTextBox.Leader.BasePoint.Y}), ArrowPoint=({quavivanTextBox.Leader.ArrowPoint.X}, {quavivanTextBox.Leader.ArrowPoint.Y})", LogLevel.Info);
                await RenderLeaderLineAsync(quavivanTextBox.Leader, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
            }
        }

        /// <summary>
        /// Renders a leader line with an arrowhead for a Quavivan TextBox.
        /// Positions the arrowhead based on the Leader's fixed canvas coordinates for export, accounting for both scaling and rotation.
        /// </summary>
        private async Task RenderLeaderLineAsync(LeaderInformation leader, XGraphics gfx, double scale, double translateX, double translateY, double parentRotationAngle, Point parentRotationCenter, LogManager logManager = null)
        {
            // Use OutputFileName and OutputDirectory if logManager is null
            if (logManager == null && !string.IsNullOrEmpty(OutputFileName))
            {
                // A LogManager is created here only when the method is called without one;
                // RenderQuavivanTextBoxAsync passes its own.
                logManager = new LogManager(System.IO.Path.Combine(OutputDirectory, OutputFileName));
            }

            // Log raw WPF coordinates
            if (logManager != null) await logManager.LogAsync($"Leader WPF Coordinates: BasePoint=({leader.BasePoint.X}, {leader.BasePoint.Y}), ArrowPoint=({leader.ArrowPoint.X}, {leader.ArrowPoint.Y})", LogLevel.Debug);

            // Use WPF coordinates directly (now in canvas coordinates)
            double baseX = leader.BasePoint.X;
            // Leader points are rotated about parentRotationCenter in canvas units, like the text
            // box, and converted to points afterwards.
            double baseY = leader.BasePoint.Y;
            // ArrowPoint is where the arrowhead is drawn; BasePoint is the other end of the shaft.
            double arrowX = leader.ArrowPoint.X;
            double arrowY = leader.ArrowPoint.Y;

            // Apply rotation if needed
            if (parentRotationAngle != 0)
            {
                // Both ends rotate about the same center, so the leader keeps its length and turns
                // with the text box.
                var rotatedBase = RotatePoint(new Point(baseX, baseY), parentRotationCenter, parentRotationAngle);
                var rotatedArrow = RotatePoint(new Point(arrowX, arrowY), parentRotationCenter, parentRotationAngle);
                baseX = rotatedBase.X;
                baseY = rotatedBase.Y;
                arrowX = rotatedArrow.X;
                arrowY = rotatedArrow.Y;
                if (logManager != null) await logManager.LogAsync($"Applied rotation of {parentRotationAngle} degrees, new coordinates: BasePoint=({baseX}, {baseY}), ArrowPoint=({arrowX}, {arrowY})", LogLevel.Debug);
            }

            // Conversion follows rotation, matching the order used for the text box position.
            baseX = ConvertToPoints(baseX);
            baseY = ConvertToPoints(baseY);
            arrowX = ConvertToPoints(arrowX);
            arrowY = ConvertToPoints(arrowY);

            // Apply scaling and translation
            baseX = translateX + (baseX * scale);
            // No bounds origin is subtracted, consistent with the text box renderers.
            baseY = translateY + (baseY * scale);
            arrowX = translateX + (arrowX * scale);
            arrowY = translateY + (arrowY * scale);
            if (logManager != null) await logManager.LogAsync($"Leader PDF Coordinates (after rotation, scale, and translation): BasePoint=({baseX}, {baseY}), ArrowPoint=({arrowX}, {arrowY})", LogLevel.Debug);

            // Calculate arrowhead angle directly from the leader's direction
            Vector leaderVec = new Point(arrowX, arrowY) - new Point(baseX, baseY);
            double leaderLength = leaderVec.Length;
            // A leader shorter than one millionth after scaling draws nothing, neither shaft nor
            // head, since the unit vector below divides by its length.
            if (leaderLength < 0.000001) // Avoid division by zero
            {
                if (logManager != null) await logManager.LogAsync($"Leader length is too small, skipping rendering.", LogLevel.Warning);
                return;
            }

            // Calculate angle of the leader vector (in radians)
            double angleRad = Math.Atan2(leaderVec.Y, leaderVec.X);

            // Convert angle to degrees for logging
            double angle = angleRad * 180 / Math.PI;
            // The angle is only logged; the head geometry below uses the unit vector, not the
            // angle.
            if (logManager != null) await logManager.LogAsync($"Arrowhead Angle (from leader vector): {angle} degrees", LogLevel.Debug);

            // ArrowXOffset and ArrowYOffset are converted and scaled like coordinates; XOffset
            // becomes the half-width of the head and YOffset its length back along the leader.
            double arrowXOffset = ConvertToPoints(leader.ArrowXOffset) * scale;
            double arrowYOffset = ConvertToPoints(leader.ArrowYOffset) * scale;
            if (logManager != null) await logManager.LogAsync($"Arrow Offsets (PDF points): XOffset={arrowXOffset}, YOffset={arrowYOffset}", LogLevel.Debug);

            // Calculate the unit vector of the leader
            Vector unitLeaderVec = leaderVec / leaderLength;

            // Calculate the arrowhead base point (moved back along the leader vector by ArrowYOffset)
            Point arrowBase = new Point(
                arrowX - (unitLeaderVec.X * arrowYOffset),
                arrowY - (unitLeaderVec.Y * arrowYOffset)
            );

            // Calculate the perpendicular vector for the arrowhead width
            Vector perpVec = new Vector(unitLeaderVec.Y, -unitLeaderVec.X); // Perpendicular to the leader

            // Calculate the endpoints of the arrowhead lines (starting from the arrowhead base)
            Point leftArrowPoint = new Point(
                arrowBase.X + (perpVec.X * arrowXOffset),
                arrowBase.Y + (perpVec.Y * arrowXOffset)
            );
            // Worked example: base (0,0), tip (10,0), YOffset 3 and XOffset 2 give unit vector
            // (1,0), head base (7,0) and perpendicular (0,-1), so the wings end at (7,-2) and
            // (7,2).
            Point rightArrowPoint = new Point(
                arrowBase.X - (perpVec.X * arrowXOffset),
                arrowBase.Y - (perpVec.Y * arrowXOffset)
            );

            if (logManager != null) await logManager.LogAsync($"Arrowhead Points: Left=({leftArrowPoint.X}, {leftArrowPoint.Y}), Right=({rightArrowPoint.X}, {rightArrowPoint.Y})", LogLevel.Debug);

            // Render the arrowhead
            double modifier = 0.7;
            // Head and shaft share a width of 0.7 × scale with round caps, so the three strokes
            // meeting at the tip end in rounded points.
            XPen arrowPen = new XPen(XColors.Black, scale * modifier);
            arrowPen.LineCap = XLineCap.Round;

            // Draw arrowhead lines from the arrowhead tip (arrowX, arrowY) to the endpoints
            if (logManager != null) await logManager.LogAsync($"Drawing arrowhead from ({arrowX}, {arrowY}) to Left=({leftArrowPoint.X}, {leftArrowPoint.Y}) and Right=({rightArrowPoint.X}, {rightArrowPoint.Y})", LogLevel.Debug);
            // The head is two open strokes from the tip to the wing ends, not a filled triangle.
            gfx.DrawLine(arrowPen, arrowX, arrowY, leftArrowPoint.X, leftArrowPoint.Y);
            gfx.DrawLine(arrowPen, arrowX, arrowY, rightArrowPoint.X, rightArrowPoint.Y);
            if (logManager != null) await logManager.LogAsync($"Drew arrowhead lines with thickness {scale}", LogLevel.Debug);

            // Render the leader line
            XPen leaderPen = new XPen(XColors.Black, scale * modifier);
            leaderPen.LineCap = XLineCap.Round;
            if (logManager != null) await logManager.LogAsync($"Drawing leader line from ({baseX}, {baseY}) to ({arrowX}, {arrowY})", LogLevel.Debug);
            // The shaft runs from the base all the way to the tip, passing through the head's base
            // point.
            gfx.DrawLine(leaderPen, baseX, baseY, arrowX, arrowY);
            if (logManager != null) await logManager.LogAsync($"Drew leader line with thickness {scale}", LogLevel.Debug);
        }
    }
}
