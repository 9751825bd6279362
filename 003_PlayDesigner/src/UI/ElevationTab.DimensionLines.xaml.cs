/*
 * Builds, adds, deletes and counts dimension annotations drawn over the elevation image.
 * DrawDimensionLine assembles one SketchCanvasItem from WPF lines and a TextBox label for a Top,
 * Bottom, Left or Right side, registers it through CreateDimListViewItem and updates the shared
 * FixedScaleAmount field. DimListView acts as the shared registry: its ListViewItems carry the
 * SketchCanvasItem in their Tag, and GetDimsOfType and RemoveDimCanvasFromListView both search it
 * by that Tag. AddDimensionBtn_Click may rescale the image before the first dimension, forces a
 * layout pass and then calls AddDimension, which maps the button tag to an AutoDimensionImage
 * call. DimDeleteBtn_Click confirms with the user and then removes a dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Shapes;

using MathHelper;

using PlayDesignerData;
using PlayDesigner.Data_Structures;


namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml
    /// </summary>
    public partial class ElevationTab : TabItem
    {
        #region "Dimension Functions"

        /// <summary>
        /// Returns a new SketchCanvasItem holding a dimension between Pt1 and Pt2 on the side named
        /// by direction, matched case-insensitively as TOP, BOTTOM, LEFT or RIGHT. Any other value
        /// yields an item with no children that is still registered and returned. direction must
        /// not be null because ToUpper is called on it. Every line built here gets tag and
        /// IsHitTestVisible false, so the item's children do not take mouse input.
        /// </summary>
        private SketchCanvasItem DrawDimensionLine(Point Pt1, Point Pt2, double scalefactor, string direction, DimUnitType DimUnits, Line Leader1, Line Leader2, double LeaderLength, double scaleamount, string tag)
        {
            SketchCanvasItem Can = new SketchCanvasItem { Pt1 = Pt1, Pt2 = Pt2, LeaderLength = LeaderLength, ContentType = "Dimension" };

            // Caller-supplied leaders are stored first. Each side's branch then tests
            // Can.LeaderLine1 and Can.LeaderLine2 for null, so a supplied leader keeps its own
            // coordinates and stroke and is only added as a child.
            if (Leader1 != null)
                Can.LeaderLine1 = Leader1;

            if (Leader2 != null)
                Can.LeaderLine2 = Leader2;

            Brush LeaderLine1Stroke = Brushes.Gray;
            Brush LeaderLine2Stroke = Brushes.Gray;
            Brush Arrow1lineStroke = Brushes.DarkGray;
            Brush Arrow2lineStroke = Brushes.DarkGray;

            Line DimLine = new Line();
            Line GhostLine = new Line();
            // These locals point at the supplied leaders when present, so the later Children.Add
            // calls add those same Line objects.
            Line LeaderLine1 = Can.LeaderLine1 == null ? new Line() : Can.LeaderLine1;
            Line LeaderLine2 = Can.LeaderLine2 == null ? new Line() : Can.LeaderLine2;
            Line Arrowline = new Line();
            Line Arrowline1 = new Line();
            Line Arrowline2 = new Line();
            Line Arrowline3 = new Line();
            TextBlock DimTextBlock = new TextBlock();

            // ScaledXYDistance is computed with a factor of 1.00 and serves as the on-screen
            // length: horizontal dimension lines run exactly this many units right of Pt1.
            Can.ScaledXYDistance = GetDistance(Pt1, Pt2, 1.00);

            // Depth is the gap between a measured point and the start of its leader. arrowslength
            // and arrowswidth give each arrowhead arm a run of 10 along the line and 4 across it.
            // Thickness 2.00 makes the arrow arms heavier than the 1.00 dimension line.
            double Depth = 5.00;
            int arrowslength = 10;
            int arrowswidth = 4;
            double Thickness = 2.00;
            // DistanceXY uses the caller's scalefactor and is the value shown in the label. Both
            // the architectural and the metric strings are built from it whichever unit is chosen,
            // and the metric one is also passed the decimalplaces field.
            Can.DistanceXY = GetDistance(Pt1, Pt2, scalefactor);
            string ArchMeasurement = GetArchMeasurementFromXYDistance(Can.DistanceXY);
            string MetricMeasurement = GetMetricMeasurementFromXYDistance(Can.DistanceXY, decimalplaces);

            // YOffset is overwritten in every side's branch before it is used: it becomes the font
            // size for Top and Bottom, and the font size minus 3 for Left and Right.
            double YOffset = 9.00;

            // Measured in pixels for Arial at DimFontSize. If DimUnits is neither Arch nor Metric,
            // the size stays 0 by 0 and no label is given text.
            System.Drawing.SizeF DimStringSize = new System.Drawing.SizeF();

            if (DimUnits == DimUnitType.Arch)
            {
                DimStringSize = GetStringLengthInPixels(ArchMeasurement, "Arial", DimFontSize);
            }
            else if (DimUnits == DimUnitType.Metric)
            {
                DimStringSize = GetStringLengthInPixels(MetricMeasurement, "Arial", DimFontSize);
            }

            var angle = Angle(Pt1, Pt2);

            CalculatePixelUnits(null, null);

            switch (direction.ToUpper())
            {

                case "TOP":

                    DimLine = new Line();
                    DimLine.Stroke = Arrow1lineStroke;
                    DimLine.StrokeThickness = 1.00;
                    DimLine.StrokeStartLineCap = CurrentPenLineCap;
                    DimLine.StrokeEndLineCap = CurrentPenLineCap;
                    DimLine.X1 = Pt1.X;
                    // Depth and LeaderLength move the line up, and arrowswidth plus 1 moves it
                    // back down, so Y1 works out to Pt1.Y minus LeaderLength. With Pt1.Y 300 and
                    // LeaderLength 25, the line sits at 275. Its Y comes only from Pt1, and it
                    // runs horizontally from Pt1.X.
                    DimLine.Y1 = Pt1.Y - Depth - LeaderLength + arrowswidth + 1.00;
                    DimLine.X2 = DimLine.X1 + Can.ScaledXYDistance;
                    DimLine.Y2 = DimLine.Y1;
                    DimLine.IsHitTestVisible = false;
                    DimLine.Tag = tag;

                    Can.DimLine = DimLine;

                    if (Can.LeaderLine1 == null)
                    {
                        LeaderLine1 = new Line();
                        LeaderLine1.Stroke = LeaderLine1Stroke;
                        LeaderLine1.StrokeThickness = 1.00;
                        LeaderLine1.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine1.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine1.IsHitTestVisible = false;
                        LeaderLine1.Tag = tag;
                        LeaderLine1.X1 = Pt1.X;
                        LeaderLine1.Y1 = Pt1.Y - Depth;
                        LeaderLine1.X2 = Pt1.X;

                        // A positive LeaderLength carries the leader 10 past the dimension line:
                        // from Pt1.Y - 5 = 295 up to 300 - 25 - 10 = 265, beyond the line at 275.
                        // A zero or negative length instead ends the leader at Pt1.Y -
                        // LeaderLength plus 2.
                        if (LeaderLength > 0.00)
                            LeaderLine1.Y2 = Pt1.Y - LeaderLength - 10.00;
                        else
                            LeaderLine1.Y2 = Pt1.Y - LeaderLength + 2.00;

                        Can.LeaderLine1 = LeaderLine1;
                    }

                    // Leader 2 repeats the same geometry at Pt2 and uses Pt2's own Y, even though
                    // the dimension line's Y comes from Pt1.
                    if (Can.LeaderLine2 == null)
                    {
                        LeaderLine2 = new Line();
                        LeaderLine2.Stroke = LeaderLine2Stroke;
                        LeaderLine2.StrokeThickness = 1.00;
                        LeaderLine2.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine2.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine2.IsHitTestVisible = false;
                        LeaderLine2.Tag = tag;
                        LeaderLine2.X1 = Pt2.X;
                        LeaderLine2.Y1 = Pt2.Y - Depth;
                        LeaderLine2.X2 = Pt2.X;

                        if (LeaderLength > 0.00)
                            LeaderLine2.Y2 = Pt2.Y - LeaderLength - 10.00;
                        else
                            LeaderLine2.Y2 = Pt2.Y - LeaderLength + 2.00;

                        Can.LeaderLine2 = LeaderLine2;
                    }

                    // The first arrowhead is two arms running from the line's left end to points
                    // 10 to the right and 4 above and below. The tip therefore points left, away
                    // from the measured span.
                    Arrowline = new Line();
                    Arrowline.Stroke = Arrow1lineStroke;
                    Arrowline.StrokeThickness = Thickness;
                    Arrowline.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline.X1 = Can.DimLine.X1;
                    Arrowline.Y1 = Can.DimLine.Y1;
                    Arrowline.X2 = Can.DimLine.X1 + arrowslength;
                    Arrowline.Y2 = Can.DimLine.Y1 - arrowswidth;
                    Arrowline.IsHitTestVisible = false;
                    Arrowline.Tag = tag;

                    Arrowline1 = new Line();
                    Arrowline1.Stroke = Arrow1lineStroke;
                    Arrowline1.StrokeThickness = Thickness;
                    Arrowline1.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline1.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline1.X1 = Can.DimLine.X1;
                    Arrowline1.Y1 = Can.DimLine.Y1;
                    Arrowline1.X2 = Can.DimLine.X1 + arrowslength;
                    Arrowline1.Y2 = Can.DimLine.Y1 + arrowswidth;
                    Arrowline1.IsHitTestVisible = false;
                    Arrowline1.Tag = tag;

                    // ArrowLines1 keeps the arms at the Pt1 end and ArrowLines2 keeps those at the
                    // Pt2 end. The same Line objects are also added to Children below.
                    Can.ArrowLines1.Add(Arrowline);
                    Can.ArrowLines1.Add(Arrowline1);

                    // The second arrowhead mirrors the first at the right end, with its arms
                    // reaching 10 to the left.
                    Arrowline2 = new Line();
                    Arrowline2.Stroke = Arrow1lineStroke;
                    Arrowline2.StrokeThickness = Thickness;
                    Arrowline2.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline2.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline2.X1 = Can.DimLine.X2;
                    Arrowline2.Y1 = Can.DimLine.Y2;
                    Arrowline2.X2 = Can.DimLine.X2 - arrowslength;
                    Arrowline2.Y2 = Can.DimLine.Y2 - arrowswidth;
                    Arrowline2.IsHitTestVisible = false;
                    Arrowline2.Tag = tag;

                    Arrowline3 = new Line();
                    Arrowline3.Stroke = Arrow1lineStroke;
                    Arrowline3.StrokeThickness = Thickness;
                    Arrowline3.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline3.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline3.X1 = Can.DimLine.X2;
                    Arrowline3.Y1 = Can.DimLine.Y2;
                    Arrowline3.X2 = Can.DimLine.X2 - arrowslength;
                    Arrowline3.Y2 = Can.DimLine.Y2 + arrowswidth;
                    Arrowline3.IsHitTestVisible = false;
                    Arrowline3.Tag = tag;

                    Can.ArrowLines2.Add(Arrowline2);
                    Can.ArrowLines2.Add(Arrowline3);

                    TextBox Tx = new TextBox { IsHitTestVisible = false };

                    // XOffset is a third of the rounded measured text width, so a 60-pixel string
                    // gives 20. The box's left margin then sits 20 left of the midpoint Pt1.X +
                    // ScaledXYDistance / 2, and its top margin is one font size above the line.
                    YOffset = DimFontSize;

                    var XOffset = Math.Round((Math.Round(DimStringSize.Width, 0) / 3.00), 0);
                    Tx.Margin = new Thickness((Pt1.X + (Can.ScaledXYDistance / 2.00) - XOffset), Can.DimLine.Y1 - YOffset, 0.00, 0.00);

                    // The text follows DimUnits; any other unit leaves the box empty.
                    if (DimUnits == DimUnitType.Arch)
                    {
                        Tx.Text = ArchMeasurement;
                    }
                    else if (DimUnits == DimUnitType.Metric)
                    {
                        Tx.Text = MetricMeasurement;
                    }

                    Tx.FontSize = DimFontSize;
                    Tx.Background = Brushes.White;
                    Tx.BorderThickness = new Thickness(0.00);
                    Tx.BorderBrush = Brushes.Transparent;
                    Tx.Padding = new Thickness(5.00);
                    Tx.IsHitTestVisible = false;
                    Can.DimTextBox = Tx;

                    // Child order sets drawing order: leaders, then arrows, then the dimension
                    // line, and the label last so its white background is drawn over the line
                    // where they overlap.
                    Can.Children.Add(LeaderLine1);
                    Can.Children.Add(LeaderLine2);

                    Can.Children.Add(Arrowline);
                    Can.Children.Add(Arrowline1);
                    Can.Children.Add(Arrowline2);
                    Can.Children.Add(Arrowline3);
                    Can.Children.Add(Can.DimLine);

                    // The label keeps its first position only when twice the measured width is
                    // less than the line length. For example, a 60-pixel string needs a line
                    // longer than 120; otherwise the else branch moves the label.
                    if (DimStringSize.Width * 2.00f < Can.ScaledXYDistance)
                        Can.Children.Add(Tx);
                    else
                    {
                        // Negating YOffset twice yields 2 × YOffset, so with DimFontSize 12 the
                        // label moves to 24 above the line.
                        var newoffset = (-YOffset * -2.00);
                        
                        // This margin places the label over the line's midpoint, twice the font
                        // size above the line.
                        Tx.Margin = new Thickness((Pt1.X + (Can.ScaledXYDistance / 2.00) - XOffset), Can.DimLine.Y1 - newoffset, 0.00, 0.0);
                        
                        Can.Children.Add(Tx);
                    }

                    break;
                // Bottom mirrors Top below the points: the line's Y1 is Pt1.Y + 5 + LeaderLength -
                // 4 - 1, which is Pt1.Y + 25 for a leader length of 25.
                case "BOTTOM":

                    DimLine = new Line();
                    DimLine.Stroke = Arrow1lineStroke;
                    DimLine.StrokeThickness = 1.00;
                    DimLine.StrokeStartLineCap = CurrentPenLineCap;
                    DimLine.StrokeEndLineCap = CurrentPenLineCap;
                    DimLine.X1 = Pt1.X;
                    DimLine.Y1 = Pt1.Y + Depth + LeaderLength - arrowswidth - 1.00;
                    DimLine.X2 = DimLine.X1 + Can.ScaledXYDistance;
                    DimLine.Y2 = DimLine.Y1;
                    DimLine.IsHitTestVisible = false;
                    DimLine.Tag = tag;

                    Can.DimLine = DimLine;

                    if (Can.LeaderLine1 == null)
                    {
                        LeaderLine1 = new Line();
                        LeaderLine1.Stroke = LeaderLine1Stroke;
                        LeaderLine1.StrokeThickness = 1.00;
                        LeaderLine1.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine1.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine1.IsHitTestVisible = false;
                        LeaderLine1.Tag = tag;
                        LeaderLine1.X1 = Pt1.X;
                        LeaderLine1.Y1 = Pt1.Y + Depth;
                        LeaderLine1.X2 = Pt1.X;

                        // With a positive LeaderLength, the leader runs from Pt1.Y + 5 to Pt1.Y +
                        // LeaderLength + 10, again 10 past the line. Otherwise it stops 2 short of
                        // Pt1.Y + LeaderLength.
                        if (LeaderLength > 0.00)
                            LeaderLine1.Y2 = Pt1.Y + LeaderLength + 10.00;
                        else
                            LeaderLine1.Y2 = Pt1.Y + LeaderLength - 2.00;

                        Can.LeaderLine1 = LeaderLine1;
                    }

                    if (Can.LeaderLine2 == null)
                    {
                        LeaderLine2 = new Line();
                        LeaderLine2.Stroke = LeaderLine2Stroke;
                        LeaderLine2.StrokeThickness = 1.00;
                        LeaderLine2.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine2.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine2.IsHitTestVisible = false;
                        LeaderLine2.Tag = tag;
                        LeaderLine2.X1 = Pt2.X;
                        LeaderLine2.Y1 = Pt2.Y + Depth;
                        LeaderLine2.X2 = Pt2.X;

                        if (LeaderLength > 0.00)
                            LeaderLine2.Y2 = Pt2.Y + LeaderLength + 10.00;
                        else
                            LeaderLine2.Y2 = Pt2.Y + LeaderLength - 2.00;

                        Can.LeaderLine2 = LeaderLine2;
                    }

                    // The arrowheads use the same offsets as Top: tips sit at both ends of the
                    // line, with arms 10 along it toward the middle and 4 to each side.
                    Arrowline = new Line();
                    Arrowline.Stroke = Arrow1lineStroke;
                    Arrowline.StrokeThickness = Thickness;
                    Arrowline.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline.X1 = Can.DimLine.X1;
                    Arrowline.Y1 = Can.DimLine.Y1;
                    Arrowline.X2 = Can.DimLine.X1 + arrowslength;
                    Arrowline.Y2 = Can.DimLine.Y1 - arrowswidth;
                    Arrowline.IsHitTestVisible = false;
                    Arrowline.Tag = tag;

                    Arrowline1 = new Line();
                    Arrowline1.Stroke = Arrow1lineStroke;
                    Arrowline1.StrokeThickness = Thickness;
                    Arrowline1.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline1.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline1.X1 = Can.DimLine.X1;
                    Arrowline1.Y1 = Can.DimLine.Y1;
                    Arrowline1.X2 = Can.DimLine.X1 + arrowslength;
                    Arrowline1.Y2 = Can.DimLine.Y1 + arrowswidth;
                    Arrowline1.IsHitTestVisible = false;
                    Arrowline1.Tag = tag;

                    Can.ArrowLines1.Add(Arrowline);
                    Can.ArrowLines1.Add(Arrowline1);

                    Arrowline2 = new Line();
                    Arrowline2.Stroke = Arrow1lineStroke;
                    Arrowline2.StrokeThickness = Thickness;
                    Arrowline2.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline2.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline2.X1 = Can.DimLine.X2;
                    Arrowline2.Y1 = Can.DimLine.Y2;
                    Arrowline2.X2 = Can.DimLine.X2 - arrowslength;
                    Arrowline2.Y2 = Can.DimLine.Y2 - arrowswidth;
                    Arrowline2.IsHitTestVisible = false;
                    Arrowline2.Tag = tag;

                    Arrowline3 = new Line();
                    Arrowline3.Stroke = Arrow1lineStroke;
                    Arrowline3.StrokeThickness = Thickness;
                    Arrowline3.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline3.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline3.X1 = Can.DimLine.X2;
                    Arrowline3.Y1 = Can.DimLine.Y2;
                    Arrowline3.X2 = Can.DimLine.X2 - arrowslength;
                    Arrowline3.Y2 = Can.DimLine.Y2 + arrowswidth;
                    Arrowline3.IsHitTestVisible = false;
                    Arrowline3.Tag = tag;

                    Can.ArrowLines2.Add(Arrowline2);
                    Can.ArrowLines2.Add(Arrowline3);

                    TextBox Tx1 = new TextBox { IsHitTestVisible = false };

                    YOffset = DimFontSize;

                    var XOffset1 = Math.Round((Math.Round(DimStringSize.Width, 0) / 3.00), 0);
                    // The label's first position matches Top's: one font size above the line, with
                    // the same third-of-width horizontal offset.
                    Tx1.Margin = new Thickness((Pt1.X + (Can.ScaledXYDistance / 2.00) - XOffset1), Can.DimLine.Y1 - YOffset, 0.00, 0.00);

                    if (DimUnits == DimUnitType.Arch)
                    {
                        Tx1.Text = ArchMeasurement;
                    }
                    else if (DimUnits == DimUnitType.Metric)
                    {
                        Tx1.Text = MetricMeasurement;
                    }

                    Tx1.FontSize = DimFontSize;
                    Tx1.Background = Brushes.White;
                    Tx1.BorderThickness = new Thickness(0.00);
                    Tx1.BorderBrush = Brushes.Transparent;
                    Tx1.Padding = new Thickness(5.00);
                    Tx1.IsHitTestVisible = false;
                    Can.DimTextBox = Tx1;

                    Can.Children.Add(GhostLine);
                    Can.Children.Add(LeaderLine1);
                    Can.Children.Add(LeaderLine2);

                    Can.Children.Add(Arrowline);
                    Can.Children.Add(Arrowline1);
                    Can.Children.Add(Arrowline2);
                    Can.Children.Add(Arrowline3);
                    Can.Children.Add(Can.DimLine);

                    if (DimStringSize.Width * 2.00f < Can.ScaledXYDistance)
                        Can.Children.Add(Tx1);
                    else
                    {
                        // This mirrors the top case's fallback: the label is placed at the line's
                        // midpoint, twice the font size below the line.
                        var newoffset1 = (-YOffset * -2.00);
                        
                        Tx1.Margin = new Thickness((Pt1.X + (Can.ScaledXYDistance / 2.00) - XOffset1), Can.DimLine.Y1 + newoffset1, 0.00, 0.00);
                        
                        Can.Children.Add(Tx1);
                    }

                    break;
                // Left draws a line parallel to the segment from Pt1 to Pt2, shifted left by Depth
                // + LeaderLength + arrowswidth + 1. With LeaderLength 25, both ends sit 35 left of
                // their points. Unlike Top and Bottom, both endpoints come from the two points, so
                // the line follows Pt2's X as well.
                case "LEFT":

                    DimLine = new Line();
                    DimLine.Stroke = Arrow1lineStroke;
                    DimLine.StrokeThickness = 1.00;
                    DimLine.StrokeStartLineCap = CurrentPenLineCap;
                    DimLine.StrokeEndLineCap = CurrentPenLineCap;
                    DimLine.X1 = Pt1.X - Depth - LeaderLength - arrowswidth - 1.00;
                    DimLine.Y1 = Pt1.Y;
                    DimLine.X2 = Pt2.X - Depth - LeaderLength - arrowswidth - 1.00;
                    DimLine.Y2 = Pt2.Y;
                    DimLine.IsHitTestVisible = false;
                    DimLine.Tag = tag;

                    Can.DimLine = DimLine;

                    if (Can.LeaderLine1 == null)
                    {
                        LeaderLine1 = new Line();
                        LeaderLine1.Stroke = LeaderLine1Stroke;
                        LeaderLine1.StrokeThickness = 1.00;
                        LeaderLine1.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine1.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine1.IsHitTestVisible = false;
                        LeaderLine1.Tag = tag;
                        LeaderLine1.X1 = Pt1.X - Depth;
                        LeaderLine1.Y1 = Pt1.Y;
                        // The leader starts 5 left of the point and extends LeaderLength + 4 + 10
                        // further left. For a length of 25, it ends 44 left of the point, 9 past
                        // the dimension line at 35. Left and Right leaders have no separate case
                        // for a zero or negative LeaderLength.
                        LeaderLine1.X2 = LeaderLine1.X1 - LeaderLength - arrowswidth - 10.00;
                        LeaderLine1.Y2 = LeaderLine1.Y1;
                        Can.LeaderLine1 = LeaderLine1;
                    }

                    if (Can.LeaderLine2 == null)
                    {
                        LeaderLine2 = new Line();
                        LeaderLine2.Stroke = LeaderLine2Stroke;
                        LeaderLine2.StrokeThickness = 1.00;
                        LeaderLine2.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine2.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine2.IsHitTestVisible = false;
                        LeaderLine2.Tag = tag;
                        LeaderLine2.X1 = Pt2.X - Depth;
                        LeaderLine2.Y1 = Pt2.Y;
                        LeaderLine2.X2 = LeaderLine2.X1 - LeaderLength - arrowswidth - 10.00;
                        LeaderLine2.Y2 = LeaderLine2.Y1;

                        Can.LeaderLine2 = LeaderLine2;
                    }

                    // At the first end both arms go 10 toward smaller Y and 4 to either side, so
                    // that tip points toward larger Y. At the second end the arms go toward larger
                    // Y, so that tip points toward smaller Y.
                    Arrowline = new Line();
                    Arrowline.Stroke = Arrow1lineStroke;
                    Arrowline.StrokeThickness = Thickness;
                    Arrowline.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline.X1 = Can.DimLine.X1;
                    Arrowline.Y1 = Can.DimLine.Y1;
                    Arrowline.X2 = Arrowline.X1 - arrowswidth;
                    Arrowline.Y2 = Arrowline.Y1 - arrowslength;
                    Arrowline.IsHitTestVisible = false;
                    Arrowline.Tag = tag;

                    Arrowline1 = new Line();
                    Arrowline1.Stroke = Arrow1lineStroke;
                    Arrowline1.StrokeThickness = Thickness;
                    Arrowline1.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline1.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline1.X1 = Can.DimLine.X1;
                    Arrowline1.Y1 = Can.DimLine.Y1;
                    // Arrowline.X1 and Y1 equal DimLine.X1 and Y1 here, so this arm mirrors the
                    // previous one across the line.
                    Arrowline1.X2 = Arrowline.X1 + arrowswidth;
                    Arrowline1.Y2 = Arrowline.Y1 - arrowslength;
                    Arrowline1.IsHitTestVisible = false;
                    Arrowline1.Tag = tag;

                    Can.ArrowLines1.Add(Arrowline);
                    Can.ArrowLines1.Add(Arrowline1);

                    Arrowline2 = new Line();
                    Arrowline2.Stroke = Arrow1lineStroke;
                    Arrowline2.StrokeThickness = Thickness;
                    Arrowline2.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline2.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline2.X1 = Can.DimLine.X2;
                    Arrowline2.Y1 = Can.DimLine.Y2;
                    Arrowline2.X2 = Arrowline2.X1 - arrowswidth;
                    Arrowline2.Y2 = Arrowline2.Y1 + arrowslength;
                    Arrowline2.IsHitTestVisible = false;
                    Arrowline2.Tag = tag;

                    Arrowline3 = new Line();
                    Arrowline3.Stroke = Arrow1lineStroke;
                    Arrowline3.StrokeThickness = Thickness;
                    Arrowline3.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline3.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline3.X1 = Can.DimLine.X2;
                    Arrowline3.Y1 = Can.DimLine.Y2;
                    Arrowline3.X2 = Arrowline3.X1 + arrowswidth;
                    Arrowline3.Y2 = Arrowline3.Y1 + arrowslength;
                    Arrowline3.IsHitTestVisible = false;
                    Arrowline3.Tag = tag;

                    Can.ArrowLines2.Add(Arrowline2);
                    Can.ArrowLines2.Add(Arrowline3);

                    TextBox Tx2 = new TextBox();
                    Tx2.IsHitTestVisible = false;

                    // rotXOffset adds half the signed vertical span Y1 - Y2 to YOffset, so the top
                    // margin Y1 - rotXOffset comes to the line's vertical midpoint minus YOffset.
                    // For Y1 400, Y2 200 and font size 12, rotXOffset is 100 + 9 = 109, giving a
                    // top of 291.
                    YOffset = DimFontSize - 3.00;
                    var rotXOffset = (Can.DimLine.Y1 - Can.DimLine.Y2) / 2.00 + YOffset;

                    if (DimUnits == DimUnitType.Arch)
                    {
                        Tx2.Text = ArchMeasurement;
                    }
                    else if (DimUnits == DimUnitType.Metric)
                    {
                        Tx2.Text = MetricMeasurement;
                    }

                    // The left edge is X1 minus (Depth + half of text length × font size − twice
                    // the font size), rounded. Six characters at font size 12 give 5 + 36 − 24 =
                    // 17. The estimate uses the character count rather than DimStringSize, so it
                    // must follow the Text assignment above.
                    var XOffset2 = Math.Round((Depth + ((Tx2.Text.Length * DimFontSize) / 2.00) - (DimFontSize * 2.00)), 0);
                    Tx2.Margin = new Thickness(Can.DimLine.X1 - XOffset2, Can.DimLine.Y1 - rotXOffset, 0.00, 0.00);
                    Tx2.FontSize = DimFontSize;
                    Tx2.Background = Brushes.White;
                    Tx2.BorderThickness = new Thickness(0.00);
                    Tx2.BorderBrush = Brushes.Transparent;
                    Tx2.Padding = new Thickness(5.00);
                    Tx2.IsHitTestVisible = false;
                    Can.DimTextBox = Tx2;

                    Can.Children.Add(LeaderLine1);
                    Can.Children.Add(LeaderLine2);

                    Can.Children.Add(Arrowline);
                    Can.Children.Add(Arrowline1);
                    Can.Children.Add(Arrowline2);
                    Can.Children.Add(Arrowline3);
                    Can.Children.Add(Can.DimLine);
                    Can.Children.Add(Tx2);

                    break;
                // Right mirrors Left toward larger X: the dimension line sits 35 and the leaders
                // end 44 from the points for a leader length of 25.
                case "RIGHT":

                    DimLine = new Line();
                    DimLine.Stroke = Arrow1lineStroke;
                    DimLine.StrokeThickness = 1.00;
                    DimLine.StrokeStartLineCap = CurrentPenLineCap;
                    DimLine.StrokeEndLineCap = CurrentPenLineCap;
                    DimLine.X1 = Pt1.X + Depth + LeaderLength + arrowswidth + 1.00;
                    DimLine.Y1 = Pt1.Y;
                    DimLine.X2 = Pt2.X + Depth + LeaderLength + arrowswidth + 1.00;
                    DimLine.Y2 = Pt2.Y;
                    DimLine.IsHitTestVisible = false;
                    DimLine.Tag = tag;

                    Can.DimLine = DimLine;

                    if (Can.LeaderLine1 == null)
                    {
                        LeaderLine1 = new Line();
                        LeaderLine1.Stroke = LeaderLine1Stroke;
                        LeaderLine1.StrokeThickness = 1.00;
                        LeaderLine1.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine1.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine1.IsHitTestVisible = false;
                        LeaderLine1.Tag = tag;
                        LeaderLine1.X1 = Pt1.X + Depth;
                        LeaderLine1.Y1 = Pt1.Y;
                        LeaderLine1.X2 = LeaderLine1.X1 + LeaderLength + arrowswidth + 10.00;
                        LeaderLine1.Y2 = LeaderLine1.Y1;

                        Can.LeaderLine1 = LeaderLine1;
                    }

                    if (Can.LeaderLine2 == null)
                    {
                        LeaderLine2 = new Line();
                        LeaderLine2.Stroke = LeaderLine2Stroke;
                        LeaderLine2.StrokeThickness = 1.00;
                        LeaderLine2.StrokeStartLineCap = CurrentPenLineCap;
                        LeaderLine2.StrokeEndLineCap = CurrentPenLineCap;
                        LeaderLine2.IsHitTestVisible = false;
                        LeaderLine2.Tag = tag;
                        LeaderLine2.X1 = Pt2.X + Depth;
                        LeaderLine2.Y1 = Pt2.Y;
                        LeaderLine2.X2 = LeaderLine2.X1 + LeaderLength + arrowswidth + 10.00;
                        LeaderLine2.Y2 = LeaderLine2.Y1;

                        Can.LeaderLine2 = LeaderLine2;
                    }

                    // Arrow directions are reversed from Left: at the first end the arms go toward
                    // larger Y, so that tip points toward smaller Y, and the second end does the
                    // opposite.
                    Arrowline = new Line();
                    Arrowline.Stroke = Arrow1lineStroke;
                    Arrowline.StrokeThickness = Thickness;
                    Arrowline.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline.X1 = Can.DimLine.X1;
                    Arrowline.Y1 = Can.DimLine.Y1;
                    Arrowline.X2 = Arrowline.X1 - arrowswidth;
                    Arrowline.Y2 = Arrowline.Y1 + arrowslength;
                    Arrowline.IsHitTestVisible = false;
                    Arrowline.Tag = tag;

                    Arrowline1 = new Line();
                    Arrowline1.Stroke = Arrow1lineStroke;
                    Arrowline1.StrokeThickness = Thickness;
                    Arrowline1.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline1.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline1.X1 = Can.DimLine.X1;
                    Arrowline1.Y1 = Can.DimLine.Y1;
                    Arrowline1.X2 = Arrowline.X1 + arrowswidth;
                    Arrowline1.Y2 = Arrowline.Y1 + arrowslength;
                    Arrowline1.IsHitTestVisible = false;
                    Arrowline1.Tag = tag;

                    Can.ArrowLines1.Add(Arrowline);
                    Can.ArrowLines1.Add(Arrowline1);

                    Arrowline2 = new Line();
                    Arrowline2.Stroke = Arrow1lineStroke;
                    Arrowline2.StrokeThickness = Thickness;
                    Arrowline2.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline2.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline2.X1 = Can.DimLine.X2;
                    Arrowline2.Y1 = Can.DimLine.Y2;
                    Arrowline2.X2 = Arrowline2.X1 - arrowswidth;
                    Arrowline2.Y2 = Arrowline2.Y1 - arrowslength;
                    Arrowline2.IsHitTestVisible = false;
                    Arrowline2.Tag = tag;

                    Arrowline3 = new Line();
                    Arrowline3.Stroke = Arrow1lineStroke;
                    Arrowline3.StrokeThickness = Thickness;
                    Arrowline3.StrokeStartLineCap = CurrentPenLineCap;
                    Arrowline3.StrokeEndLineCap = CurrentPenLineCap;
                    Arrowline3.X1 = Can.DimLine.X2;
                    Arrowline3.Y1 = Can.DimLine.Y2;
                    Arrowline3.X2 = Arrowline3.X1 + arrowswidth;
                    Arrowline3.Y2 = Arrowline3.Y1 - arrowslength;
                    Arrowline3.IsHitTestVisible = false;
                    Arrowline3.Tag = tag;

                    Can.ArrowLines2.Add(Arrowline2);
                    Can.ArrowLines2.Add(Arrowline3);

                    TextBox Tx3 = new TextBox { HorizontalAlignment = HorizontalAlignment.Left };
                    Tx3.IsHitTestVisible = false;

                    // Vertical placement works as in Left: the top margin comes to the midpoint of
                    // Y1 and Y2 minus (font size − 3).
                    YOffset = DimFontSize - 3.00;
                    double rotxoffset;

                    rotxoffset = rotxoffset = (Can.DimLine.Y1 - Can.DimLine.Y2) / 2.00 + YOffset;

                    if (DimUnits == DimUnitType.Arch)
                    {
                        Tx3.Text = ArchMeasurement;
                    }
                    else if (DimUnits == DimUnitType.Metric)
                    {
                        Tx3.Text = MetricMeasurement;
                    }

                    // The horizontal offset is a quarter of text length × font size, plus Depth,
                    // rounded. Six characters at font size 12 give 18 + 5 = 23, so the box starts
                    // 23 left of the line. This box alone is given left horizontal alignment.
                    var XOffset3 = Tx3.Text.Length * DimFontSize / 4.00;
                    var RoundedXOffset3 = Math.Round((Depth + XOffset3), 0);
                    Tx3.Margin = new Thickness(Can.DimLine.X1 - RoundedXOffset3, Can.DimLine.Y1 - rotxoffset, 0.00, 0.00);
                    Tx3.FontSize = DimFontSize;
                    Tx3.Background = Brushes.White;
                    Tx3.BorderThickness = new Thickness(0.00);
                    Tx3.BorderBrush = Brushes.Transparent;
                    Tx3.Padding = new Thickness(5.00);
                    Tx3.IsHitTestVisible = false;
                    Can.DimTextBox = Tx3;

                    Can.Children.Add(LeaderLine1);
                    Can.Children.Add(LeaderLine2);

                    Can.Children.Add(Arrowline);
                    Can.Children.Add(Arrowline1);
                    Can.Children.Add(Arrowline2);
                    Can.Children.Add(Arrowline3);
                    Can.Children.Add(Can.DimLine);
                    Can.Children.Add(Tx3);

                    break;

            }

            // Tag and ScaleFactor are set before CreateDimListViewItem receives the item.
            // Direction, units, decimal places and font size are stored only after that call.
            Can.Tag = tag;
            Can.ScaleFactor = scalefactor;

            CreateDimListViewItem(Can, direction, tag);

            Can.Direction = direction;
            Can.ScaleFactor = scalefactor;
            Can.DecimalPlaces = decimalplaces;
            Can.DimUnits = DimUnits;
            Can.DimFontSize = DimFontSize;
            // SingleImageSize records the image's current ActualWidth and ActualHeight, which
            // reflect the most recent WPF layout pass.
            Can.SingleImageSize = new Size(SingleImage.ActualWidth, SingleImage.ActualHeight);
            Can.DimUnits = DimUnits;

            // FixedScaleAmount is a field shared across dimensions. When no amount is passed and
            // the image is narrower than its border, the gap becomes the amount: a border of 800
            // and an image of 650 give 150. A passed amount larger than the field raises the
            // field, so ScaleAmount ends equal to the field's value.
            if (scaleamount == 0.00 && SingleImage.ActualWidth < SingleImageBorder.Width)
            {
                FixedScaleAmount = SingleImageBorder.Width - SingleImage.ActualWidth;
                scaleamount = FixedScaleAmount;
            }

            if (scaleamount > FixedScaleAmount)
                FixedScaleAmount = scaleamount;

            Can.ScaleAmount = Math.Max(FixedScaleAmount, scaleamount);

            // Each call creates a fresh Guid, so drawing the same dimension again yields an item
            // with a different ID.
            Can.ID = Guid.NewGuid();

            return Can;
        }

        /// <summary>
        /// Finds the list entry whose Tag is this exact SketchCanvasItem instance, using reference
        /// equality through object ==. Only the first match is removed, and RefreshDimensions runs
        /// only when a match was found. FixedScaleAmount is reset to 0 whenever the list ends up
        /// empty, even if nothing was removed.
        /// </summary>
        private void RemoveDimCanvasFromListView(SketchCanvasItem DimCanvas)
        {
            ListViewItem foundItem = null;

            foreach (var item in DimListView.Items)
            {
                if (item is ListViewItem && ((ListViewItem)item).Tag == DimCanvas)
                {
                    foundItem = item as ListViewItem;
                    break;
                }
            }

            if (foundItem != null)
            {
                DimListView.Items.Remove(foundItem);

                RefreshDimensions();
            }

            if (DimListView.Items.Count == 0)
                FixedScaleAmount = 0.00;
        }

        /// <summary>
        /// Expects the button's Tag to be a List&lt;object&gt;. Its first element is the
        /// SketchCanvasItem, and its second, read only when the list has exactly two elements, is
        /// the text shown in the prompt. If either is missing, nothing happens. On Yes, the canvas
        /// leaves SingleImageGrid before its list entry is removed, and RefreshDimensions runs
        /// again even when no list entry matched.
        /// </summary>
        private void DimDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && ((Button)sender).Tag != null && ((Button)sender).Tag is List<object>)
            {
                Button ButtonSender = sender as Button;
                SketchCanvasItem Can = null;
                string DimensionToDelete = string.Empty;

                List<object> foundSketchCanvasAndButtonTag = ButtonSender.Tag as List<object>;

                // The type check leaves Can null when the first element is some other type, and
                // the later null test then turns the click into no action.
                if (foundSketchCanvasAndButtonTag[0] is SketchCanvasItem)
                    Can = foundSketchCanvasAndButtonTag[0] as SketchCanvasItem;

                // ToString is applied to the second element, so the prompt text can come from any
                // object type.
                if (foundSketchCanvasAndButtonTag.Count == 2)
                    DimensionToDelete = foundSketchCanvasAndButtonTag[1].ToString();

                if (Can != null && DimensionToDelete != string.Empty)
                {
                    // Any answer other than Yes leaves both the canvas and its list entry in
                    // place.
                    MessageBoxResult result = MessageBox.Show(string.Format("Delete the dimension {0}?", DimensionToDelete), "Delete Dimension", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        SingleImageGrid.Children.Remove(Can);
                        RemoveDimCanvasFromListView(Can);

                        RefreshDimensions();
                    }
                }
            }
        }

        /// <summary>
        /// Adds a dimension only when the first entry of ElevationsCb is selected. The exact tag
        /// text selects the side: horizontal tags pass 0, 1 and vertical tags pass 1, 0 as the
        /// first two arguments, with 25.00, 0.00 and false as the remaining values. An unknown tag
        /// adds nothing. UpdateImageSizeInformation runs in every case, and the list panel is
        /// collapsed when no dimensions remain.
        /// </summary>
        private void AddDimension(string tag, Line leader1, Line leader2)
        {
            if (ElevationsCb.SelectedIndex == 0)
            {
                switch (tag)
                {
                    case "Horizontal|Bottom":

                        AutoDimensionImage(0, 1, "Bottom", leader1, leader2, 25.00, 0.00, false);
                        break;
                    case "Horizontal|Top":

                        AutoDimensionImage(0, 1, "Top", leader1, leader2, 25.00, 0.00, false);
                        break;
                    case "Vertical|Left":

                        AutoDimensionImage(1, 0, "Left", leader1, leader2, 25.00, 0.00, false);
                        break;
                    case "Vertical|Right":

                        AutoDimensionImage(1, 0, "Right", leader1, leader2, 25.00, 0.00, false);
                        break;
                }
            }

            UpdateImageSizeInformation();

            if (DimListView.Items.Count == 0)
                DimensionsListStack.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Acts only once an image is loaded, and hides LoadDimsBtn. When dimensions already exist,
        /// the button tag goes straight to AddDimension. For the first dimension, the image may
        /// first be resized through ScaleImageByPixels. UpdateLayout is forced on both paths so
        /// that the layout, including the image's actual size, is current before AddDimension runs.
        /// </summary>
        private void AddDimensionBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SingleImage.Source != null)
            {
                LoadDimsBtn.Visibility = Visibility.Collapsed;

                if (DimListView.Items.Count > 0)
                {
                    if (sender is Button && ((Button)sender).Tag != null)
                    {
                        Button ButtonSender = sender as Button;
                        // The tag string, such as "Vertical|Left", is passed unchanged to
                        // AddDimension, which compares it exactly, case included.
                        string newdims = ButtonSender.Tag.ToString();

                        GetDimsOfType(out List<SketchCanvasItem> HorizontalDims, out List<SketchCanvasItem> VerticalDims, out int HTop, out int HBottom, out int VLeft, out int VRight);

                        //--------------------- Update Layout 
                        this.UpdateLayout();

                        AddDimension(newdims, null, null);
                    }
                }
                else
                {
                    if (sender is Button && ((Button)sender).Tag != null)
                    {
                        Button ButtonSender = sender as Button;
                        string newdims = ButtonSender.Tag.ToString();

                        GetDimsOfType(out List<SketchCanvasItem> HorizontalDims, out List<SketchCanvasItem> VerticalDims, out int HTop, out int HBottom, out int VLeft, out int VRight);

                        // This branch runs only with an empty list, so VerticalDims is empty and
                        // windowwidth is the border width minus 100. Each existing vertical
                        // dimension would take another 50 off.
                        double windowwidth = VerticalDims.Count == 0 ? SingleImageBorder.Width - 100.00 : SingleImageBorder.Width + (VerticalDims.Count * -50.00) - 100.00;

                        // The image is resized when its Width is unset (NaN), wider than
                        // windowwidth, or has a width-to-height ratio under 1.3333 after rounding
                        // to four places. An image of 600 by 500 has ratio 1.2 and gets 200; an
                        // 800 by 500 image that is wider than windowwidth gets 130.
                        if (SingleImage.Width.ToString() == "NaN" ||
                            SingleImage.Width > windowwidth ||
                            Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4) < 1.3333)
                        {
                            ///--------------- We expand the image by it's width for vertical dims to make room for them
                            double width = 130.00;

                            if (Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4) < 1.3333)
                            {
                                width = 200.00;
                                ///--------------- set width for odd ratio elevations
                            }

                            ScaleImageByPixels(SingleImage, SingleImageBorder, width, true);
                        }

                        //--------------------- Update Layout 
                        this.UpdateLayout();

                        AddDimension(newdims, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the registered dimensions by side. TOP and BOTTOM, compared case-insensitively,
        /// go to HorizontalDims, and every other direction goes to VerticalDims. Only LEFT and
        /// RIGHT are counted, so VLeft + VRight can be less than VerticalDims.Count. Entries that
        /// are not ListViewItems tagged with a SketchCanvasItem are skipped, and every output is
        /// empty or zero when the list is empty.
        /// </summary>
        private void GetDimsOfType(out List<SketchCanvasItem> HorizontalDims, out List<SketchCanvasItem> VerticalDims, out int HTop, out int HBottom, out int VLeft, out int VRight)
        {
            HorizontalDims = new List<SketchCanvasItem>();
            VerticalDims = new List<SketchCanvasItem>();

            HTop = 0;
            HBottom = 0;
            VLeft = 0;
            VRight = 0;

            if (DimListView.Items.Count > 0)
            {
                foreach (var item in DimListView.Items)
                {
                    if (item is ListViewItem && ((ListViewItem)item).Tag is SketchCanvasItem)
                    {
                        SketchCanvasItem Can = (item as ListViewItem).Tag as SketchCanvasItem;

                        if (Can.Direction.ToUpper() == "TOP" || Can.Direction.ToUpper() == "BOTTOM")
                        {
                            HorizontalDims.Add(Can);

                            if (Can.Direction.ToUpper() == "TOP")
                                HTop += 1;
                            else if (Can.Direction.ToUpper() == "BOTTOM")
                                HBottom += 1;
                        }
                        else
                        {
                            VerticalDims.Add(Can);

                            if (Can.Direction.ToUpper() == "LEFT")
                                VLeft += 1;
                            else if (Can.Direction.ToUpper() == "RIGHT")
                                VRight += 1;
                        }
                    }
                }
            }
        }

        #endregion

    }
}
