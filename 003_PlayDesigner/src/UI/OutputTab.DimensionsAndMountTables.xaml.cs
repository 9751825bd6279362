/*
 * Draws one dimension line as a rotated canvas, formats sketch distances as feet-and-inches or
 * metre strings, and handles the buttons that move, resize and re-lay-out the footing ordinate and
 * detail tables on OT_DesignPanel. A dimension comes from a '|'-separated tag: its two points are
 * reduced to a vertical span, measured in raw canvas units for layout and in scaled units (via
 * _SketchScale) for the label text, then drawn as a horizontal line with leaders, ends and text,
 * and turned into place. The table handlers read the TranslateIncrement, MOT_ColumnsTb and
 * MOT_RowsTb text boxes. Moves change the table canvases' margins and save them in
 * _MountOrdinateTableMargin and _MountDetailTableMargin. Layout and font changes remove the
 * tables, clear uniqueFootingTypes and the labels canvas, and then call CreateMOT_Table; table
 * canvases are found by their Tag strings "FOTTABLE" and "FOOTINGDETAILTABLE".
 */
using HelixToolkit.Wpf;
using HtmlAgilityPack;
using Ionic.Zip;
using MathHelper;
using Microsoft.Win32;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using Renci.SshNet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Media;
using System.Net.NetworkInformation;
using System.Printing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Xps;
using System.Xml.Linq;
using System.Windows.Controls;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using Clipboard = System.Windows.Clipboard;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.MessageBox;
using Binding = System.Windows.Data.Binding;
using System.Windows.Threading;
using Point = System.Windows.Point;
using EventArgs = System.EventArgs;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using FlowDirection = System.Windows.FlowDirection;
using ColorHelper = PlayDesigner.Utilities.ColorHelper;

namespace PlayDesigner.UI;

/// <summary>
/// Interaction logic for OutputTab.xaml
/// </summary>
public partial class OutputTab : TabItem
{
    #region Methods ( Misc )


    /// <summary>
    /// Builds a canvas that draws the line, the leaders, the end marks and the label in local
    /// coordinates along +X, and then rotates and places it so the line runs from pt1 to pt2. The
    /// tag is copied onto most children, and onto the label with a suffix.
    /// </summary>
    private Canvas DrawVerticalDimensionLine(double MaxX, string tag)
    {
        string[] tagsplit = tag.ToString().Split('|');

        //Values 1 to 4 are the points of the Line, value 5 is the offset
        Point p1 = new Point(Convert.ToDouble(tagsplit[1]), Convert.ToDouble(tagsplit[2]));
        Point p2 = new Point(Convert.ToDouble(tagsplit[3]), Convert.ToDouble(tagsplit[4]));
        var offset = Convert.ToDouble(tagsplit[5]);


        // At most one flag ends up true. Segments that match none of the three tests (for example
        // x1 > x2 with equal Y, or x1 == x2 with y1 <= y2) leave all three false, so no oblique
        // ticks are drawn for them.
        bool horizontal = false;
        bool vertical = false;
        bool diagonal = false;

        var x1 = p1.X;
        var x2 = p2.X;
        var y1 = p1.Y;
        var y2 = p2.Y;

        //Same Y values implies Line is horizontal
        if (x1 < x2 && y1 == y2)
        {
            horizontal = true;
            vertical = false;
            diagonal = false;
        }
        //Line matches a vertical orientation
        else if (x1 == x2 && y1 > y2)
        {
            horizontal = false;
            vertical = true;
            diagonal = false;
        }
        //Line matches hypotnuse orientation
        else if (x1 != x2 && y1 != y2)
        {
            horizontal = false;
            vertical = false;
            diagonal = true;
        }

        Canvas c = new Canvas();

        System.Windows.Media.Brush lineBrush = System.Windows.Media.Brushes.Blue;
        System.Windows.Media.Brush arrowBrush = System.Windows.Media.Brushes.Red;
        System.Windows.Media.Brush leaderBrush = System.Windows.Media.Brushes.Orange;

        Line line;
        Line lineHitBox;

        Line leader1;
        Line leader2;
        Line arrow11 = new Line();
        Line arrow12 = new Line();
        Line arrow21 = new Line();
        Line arrow22 = new Line();
        Line arrow31 = new Line();
        Line arrow32 = new Line();

        TextBlock t;


        // Both points take x2 as their X, so only the vertical extent is measured: for p1 (10,300)
        // and p2 (40,200), pt1 is (40,300), pt2 is (40,200), and the length is 100.
        Point pt1 = new Point(x2, y1);           //Pt1
        Point pt2 = new Point(x2, y2);           //point2
        // The scale of 1 keeps DimLength in raw canvas units for layout, while the two label
        // strings below measure the same points through GetDistance(Point, Point), which
        // multiplies by _SketchScale.
        double DimLength = GetDistance(pt1, pt2, 1);

        // Leaders start at line.Y1 + lineLength, which is 4 + 5 = 9 in local coordinates, just
        // past the end marks.
        double lineLength = 5;

        int ArrowLength = 10;
        int ArrowHeight = 4;
        double StrokeThickness = 2;

        string ArchMeasure = GetArchMeasurementFromPoints(pt1, pt2, _imperialDigits);
        string MetricMeasure = GetMetricMeasurementFromPoints(pt1, pt2, _metricDigits);

        double offsetY = 9;

        // Width is used only to centre the label. If DimUnits is neither Imperial nor Metric,
        // sizeF stays 0 by 0 and the label text stays empty.
        SizeF sizeF = new();
        if (DimUnits == DimUnitType.Imperial)
            sizeF = GetStringLengthInPixels(ArchMeasure, PlayDesignerUserExt.DefaultOutputFont, _FontSize);
        else if (DimUnits == DimUnitType.Metric)
            sizeF = GetStringLengthInPixels(MetricMeasure, PlayDesignerUserExt.DefaultOutputFont, _FontSize);

        //Draw main line
        line = new Line()
        {
            Stroke = System.Windows.Media.Brushes.DarkGray,
            StrokeThickness = StrokeThickness / 2,
            StrokeStartLineCap = CurrentPenLineCap,
            StrokeEndLineCap = CurrentPenLineCap,
            X1 = 0,
            X2 = 0 + DimLength,
            Y1 = ArrowHeight,
            Y2 = ArrowHeight,
            IsHitTestVisible = false,
            Margin = new Thickness(0, offset, 0, 0),
            Tag = tag
        };


        // A 10-unit-wide transparent copy of the main line with the same geometry and margin. It
        // is named "HitBox" and has an empty Tag, unlike the other children.
        lineHitBox = new Line()
        {
            Name = "HitBox",
            Stroke = System.Windows.Media.Brushes.Transparent,
            StrokeThickness = 10,
            StrokeStartLineCap = CurrentPenLineCap,
            StrokeEndLineCap = CurrentPenLineCap,
            X1 = 0,
            Y1 = ArrowHeight,
            X2 = 0 + DimLength,
            Y2 = ArrowHeight,
            IsHitTestVisible = false,
            Margin = new Thickness(0, offset, 0, 0),
            Tag = string.Empty
        };

        //Left tick line
        leader1 = new Line()
        {
            Stroke = lineBrush,
            StrokeThickness = StrokeThickness / 2,
            StrokeStartLineCap = CurrentPenLineCap,
            StrokeEndLineCap = CurrentPenLineCap,
            IsHitTestVisible = false,
            Tag = tag,
            X1 = line.X1,
            Y1 = line.Y1 + lineLength,
            X2 = line.X1,
        };

        // The leaders have no margin, while the main line sits at Y = offset + 4 through its top
        // margin, so either branch ends the leader 10 units beyond the line: offset 20 gives Y2 =
        // 34 against a line at 24, and offset -20 gives Y2 = -26 against a line at -16.
        if (offset > 0)
            leader1.Y2 = offset + ArrowHeight + 10;
        else
            leader1.Y2 = offset - ArrowHeight - 2;

        //Right tick line
        leader2 = new Line()
        {
            Stroke = arrowBrush,
            StrokeThickness = StrokeThickness / 2,
            StrokeStartLineCap = CurrentPenLineCap,
            StrokeEndLineCap = CurrentPenLineCap,
            IsHitTestVisible = false,
            Tag = tag,
            X1 = line.X1 + DimLength,
            Y1 = line.Y1 + lineLength,
            X2 = line.X1 + DimLength,
            Y2 = offset + ArrowHeight + 10,
        };

        // This overrides the Y2 set in the initializer with the same sign-dependent rule used for
        // leader1.
        if (offset > 0) leader2.Y2 = offset + ArrowHeight + 10;
        else leader2.Y2 = offset - ArrowHeight - 2;

        //Top arrow
        if (_DrawArrows)
        {
            // Each end gets two 10-by-4 strokes meeting at the line's endpoint: arrow11 and
            // arrow21 open rightwards from X1, and arrow12 and arrow22 open leftwards from X2,
            // with the same top margin as the line.
            arrow11 = new Line()
            {
                Stroke = System.Windows.Media.Brushes.DarkGray,
                StrokeThickness = StrokeThickness,
                StrokeStartLineCap = CurrentPenLineCap,
                StrokeEndLineCap = CurrentPenLineCap,

                X1 = line.X1,
                Y1 = line.Y1,
                X2 = line.X1 + ArrowLength,
                Y2 = line.Y1 - ArrowHeight,
                Margin = new Thickness(0, offset, 0, 0),
                IsHitTestVisible = false,
                Tag = tag

            };

            //bottom arrow
            arrow21 = new Line()
            {
                Stroke = System.Windows.Media.Brushes.DarkGray,
                StrokeThickness = StrokeThickness,
                StrokeStartLineCap = CurrentPenLineCap,
                StrokeEndLineCap = CurrentPenLineCap,
                X1 = line.X1,
                Y1 = line.Y1,
                X2 = line.X1 + ArrowLength,
                Y2 = line.Y1 + ArrowHeight,
                Margin = new Thickness(0, offset, 0, 0),
                IsHitTestVisible = false,
                Tag = tag
            };

            //top arrow
            arrow12 = new Line()
            {
                Stroke = System.Windows.Media.Brushes.DarkGray,
                StrokeThickness = StrokeThickness,
                StrokeStartLineCap = CurrentPenLineCap,
                StrokeEndLineCap = CurrentPenLineCap,
                X1 = line.X2,
                Y1 = line.Y2,
                X2 = line.X2 - ArrowLength,
                Y2 = line.Y2 - ArrowHeight,
                Margin = new Thickness(0, offset, 0, 0),
                IsHitTestVisible = false,
                Tag = tag
            };

            //bottom arrow
            arrow22 = new Line()
            {
                Stroke = System.Windows.Media.Brushes.DarkGray,
                StrokeThickness = StrokeThickness,
                StrokeStartLineCap = CurrentPenLineCap,
                StrokeEndLineCap = CurrentPenLineCap,
                X1 = line.X2,
                Y1 = line.Y2,
                X2 = line.X2 - ArrowLength,
                Y2 = line.Y2 + ArrowHeight,
                Margin = new Thickness(0, offset, 0, 0),
                IsHitTestVisible = false,
                Tag = tag
            };
        }
        else
        {

            // In place of arrowheads, each end gets one square-capped grey stroke 8 wide and 10
            // tall crossing the line endpoint. The '&' operators on these bools give the same
            // result as '&&'.
            if (horizontal && !vertical & !diagonal)
            {
                arrow31 = new Line() //Left hand oblique tick
                {
                    Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                    StrokeThickness = StrokeThickness + 1,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Square,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Square,
                    X1 = line.X1 + 4,
                    Y1 = line.Y1 - 5,
                    X2 = line.X1 - 4,
                    Y2 = line.Y1 + 5,
                    Margin = new Thickness(0, offset, 0, 0),
                    IsHitTestVisible = false,
                    Tag = tag
                };

                //Right hand oblique tick
                arrow32 = new Line()
                {
                    Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                    StrokeThickness = StrokeThickness + 1,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Square,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Square,
                    X1 = line.X2 + 4,
                    Y1 = line.Y2 - 5,
                    X2 = line.X2 - 4,
                    Y2 = line.Y2 + 5,
                    Margin = new Thickness(0, offset, 0, 0),
                    IsHitTestVisible = false,
                    Tag = tag
                };
            }
            else if (!horizontal & vertical && !diagonal)
            {
                // For vertical segments the tick's offsets swap to 10 wide and 4 tall and slope
                // the other way, so after the canvas is rotated by 90 degrees the tick keeps a
                // slant.
                arrow31 = new Line() //Left hand oblique tick
                {
                    Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                    StrokeThickness = StrokeThickness + 1,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Square,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Square,
                    X1 = line.X1 - 5,
                    Y1 = line.Y1 - 4,
                    X2 = line.X1 + 5,
                    Y2 = line.Y1 + 4,
                    Margin = new Thickness(0, offset, 0, 0),
                    IsHitTestVisible = false,
                    Tag = tag
                };

                //Right hand oblique tick
                arrow32 = new Line()
                {
                    Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                    StrokeThickness = StrokeThickness + 1,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Square,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Square,
                    X1 = line.X2 - 5,
                    Y1 = line.Y2 - 4,
                    X2 = line.X2 + 5,
                    Y2 = line.Y2 + 4,
                    Margin = new Thickness(0, offset, 0, 0),
                    IsHitTestVisible = false,
                    Tag = tag
                };
            }
            else if (!horizontal && !vertical && diagonal)
            {
                // Diagonal segments reuse the horizontal tick geometry unchanged.
                arrow31 = new Line() //Left hand oblique tick
                {
                    Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                    StrokeThickness = StrokeThickness + 1,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Square,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Square,
                    X1 = line.X1 + 4,
                    Y1 = line.Y1 - 5,
                    X2 = line.X1 - 4,
                    Y2 = line.Y1 + 5,
                    Margin = new Thickness(0, offset, 0, 0),
                    IsHitTestVisible = false,
                    Tag = tag
                };

                //Right hand oblique tick
                arrow32 = new Line()
                {
                    Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                    StrokeThickness = StrokeThickness + 1,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Square,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Square,
                    X1 = line.X2 + 4,
                    Y1 = line.Y2 - 5,
                    X2 = line.X2 - 4,
                    Y2 = line.Y2 + 5,
                    Margin = new Thickness(0, offset, 0, 0),
                    IsHitTestVisible = false,
                    Tag = tag
                };
            }
        }

        //Draw dimension label below line
        TextBox canvasTextbox = new TextBox();
        canvasTextbox.IsHitTestVisible = false;

        // offsetY is replaced before use: the label's top is raised by _FontSize - 3 above the
        // offset, for example 9 units at font size 12.
        offsetY = _FontSize - 3;

        // Centres the label on the line: DimLength 200 and text width 60 give startX = 100 - 30 =
        // 70.
        double startX = (DimLength / 2) - (sizeF.Width / 2);
        double startY = (offset - offsetY);


        canvasTextbox.Margin = new Thickness(startX, startY, 0, 0);

        if (DimUnits == DimUnitType.Imperial)
            canvasTextbox.Text = ArchMeasure;
        else if (DimUnits == DimUnitType.Metric)
            canvasTextbox.Text = MetricMeasure;

        canvasTextbox.FontSize = _FontSize;
        canvasTextbox.Background = System.Windows.Media.Brushes.Transparent;
        canvasTextbox.BorderThickness = new Thickness(0);
        canvasTextbox.BorderBrush = System.Windows.Media.Brushes.Transparent;
        canvasTextbox.Padding = new Thickness(5);
        canvasTextbox.IsHitTestVisible = false;
        // The suffix lets the label be told apart from the other children that carry the plain
        // tag.
        canvasTextbox.Tag = tag + "| DimText";

        // Children are added in drawing order, so the main line and then the label are painted
        // over the leaders and end marks.
        c.Children.Add(lineHitBox);
        c.Children.Add(leader1);
        c.Children.Add(leader2);

        if (_DrawArrows)
        {
            c.Children.Add(arrow11);
            c.Children.Add(arrow21);
            c.Children.Add(arrow12);
            c.Children.Add(arrow22);
        }
        else
        {
            // When no orientation flag was set, these are still the default Line objects with no
            // stroke and zero coordinates, so they add nothing visible.
            c.Children.Add(arrow31);
            c.Children.Add(arrow32);
        }

        c.Children.Add(line);

        // Both inner branches add the label whenever DimLength > 1, so in effect the label appears
        // only when DimLength is greater than 50 canvas units, whatever the text width.
        if (DimLength > 50)
        {
            if (sizeF.Width * 2 < DimLength)
            {
                if (DimLength > 1)
                    c.Children.Add(canvasTextbox);
            }
            else
            {
                if (DimLength > 1)
                    c.Children.Add(canvasTextbox);
            }
        }

        // pt1 and pt2 share X, so the angle is 90 when pt2 is above pt1 on screen (y1 > y2), -90
        // when it is below, and 0 when they coincide.
        double angle = Angle(pt1, pt2);

        // Turning by -90 degrees about (0,2) turns the local +X line counter-clockwise on screen,
        // so it runs upward from pt1 to pt2 and its length matches the vertical span.
        c.RenderTransform = new RotateTransform(-angle, 0, 2);

        // Puts the canvas origin at pt1, moved up by ArrowHeight / 2, which integer division makes
        // 2.
        c.Margin = new Thickness(pt1.X, pt1.Y - (ArrowHeight / 2), 0, 0);
        c.Tag = tag;

        return c;
    }

    #endregion

    #region Methods ( Misc )
    /// <summary>
    /// Returns degrees in the usual math sense with Y pointing up. The Y difference is start minus
    /// end because screen Y grows downward, so (0,100) to (0,0) gives 90.
    /// </summary>
    private double Angle(Point start, Point end)
    {
        return Math.Atan2(start.Y - end.Y, end.X - start.X) * (180.0 / Math.PI);
    }
    #endregion


    #region Methods ( Measurement Calc )

    /// <summary>
    /// Unlike the Point overloads, this one divides the Euclidean distance by scale: points 30
    /// apart with scale 2 give 15.
    /// </summary>
    private double GetDistance(double x1, double y1, double x2, double y2, double scale)
    {
        return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) / scale;
    }

    /// <summary>
    /// This overload multiplies the distance by scale; DrawVerticalDimensionLine passes 1 to get
    /// raw canvas units.
    /// </summary>
    private double GetDistance(Point Pt1, Point Pt2, double scale)
    {
        return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * scale;
    }

    /// <summary>
    /// Converts a canvas distance to the sketch's measuring unit by multiplying by _SketchScale.
    /// The measurement formatters below feed this result into their inches logic.
    /// </summary>
    private double GetDistance(Point Pt1, Point Pt2)
    {
        return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * _SketchScale;
    }


    #region Methods ( Measurement Calc )
    /// <summary>
    /// Measures text with GDI+ on a throwaway 1x1 bitmap, so WPF layout can use the width before
    /// the TextBox is drawn. Both the bitmap and the Graphics are disposed; the Font created for
    /// the call is not wrapped in a using.
    /// </summary>
    public static SizeF GetStringLengthInPixels(string text, string font, double fontSize)
    {
        SizeF sizeF = new SizeF();

        using (Bitmap bitmap = new Bitmap(1, 1))
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // The font size is rounded to a whole point (Convert.ToInt32 rounds halves to
                // even, so 8.5 becomes 8), and the widths for sizes 4, 5 and 6 are then padded by
                // 4, 3 and 2 units.
                sizeF = graphics.MeasureString(text, new System.Drawing.Font(font, Convert.ToInt32(fontSize), System.Drawing.FontStyle.Regular, GraphicsUnit.Point));
                //Account for rounding 
                if (fontSize == 4) sizeF.Width += 4;
                if (fontSize == 5) sizeF.Width += 3;
                if (fontSize == 6) sizeF.Width += 2;
            }
        }

        return sizeF;
    }
    #endregion


    /// <summary>
    /// Scales a raw distance by _SketchScale, rounds to whole inches, and splits the result into
    /// feet and leftover inches: 50 inches gives "4'-2\" " with a trailing space. The digits
    /// argument has no effect on the returned text.
    /// </summary>
    private string GetArchMeasurementFromDistance(double XYDistance, int digits)
    {
        double inches = Math.Round((XYDistance * _SketchScale), 0);
        double feet = Math.Truncate(inches / 12);
        double i = Math.Round(inches - feet * 12, 0);
        double metricValue = Math.Round((feet * 12.0 + i) * 0.0254, digits);

        return feet.ToString() + "'-" + i.ToString() + "\" ";
    }

    /// <summary>
    /// Returns the scaled distance rounded to whole inches; with scale 1, 37.6 gives "38\"".
    /// </summary>
    private string GetInchesFromDistance(double XYDistance, int digits)
    {
        double inches = Math.Round((XYDistance * _SketchScale), 0);

        return inches.ToString() + "\"";
    }

    /// <summary>
    /// Same feet-and-inches format as GetArchMeasurementFromDistance, but the distance comes from
    /// two points through GetDistance(Point, Point), so _SketchScale is applied there.
    /// </summary>
    private string GetArchMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
    {
        double lengthInInches = GetDistance(Pt1, Pt2);
        // Math.Round rounds halves to even: 143.5 becomes 144, giving "12'-0\" ", while 142.5
        // becomes 142, giving "11'-10\" ". The inch part is always a whole number from 0 to 11.
        double inches = Math.Round(lengthInInches, 0);
        double feet = Math.Truncate(inches / 12);
        double i = Math.Round(inches - feet * 12, 0);
        double metricValue = Math.Round((feet * 12.0 + i) * 0.0254, 1);

        return feet.ToString() + "'-" + i.ToString() + "\" ";
    }
    /// <summary>
    /// Returns the scaled point-to-point distance in feet rounded to digits: 30 inches gives 2.5.
    /// </summary>
    private double GetDistanceFromPoints(Point Pt1, Point Pt2, int digits)
    {
        double lengthInInches = GetDistance(Pt1, Pt2);
        double lengthInFeet = (lengthInInches / 12);
        return Math.Round(lengthInFeet, digits);
    }

    /// <summary>
    /// Converts through whole feet and inches, so the metre value only ever reflects a whole number
    /// of inches.
    /// </summary>
    private string GetMetricMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
    {
        double lengthInInches = GetDistance(Pt1, Pt2);
        // Rounding to whole inches comes before the conversion: 39.37 becomes 39 inches, which is
        // 0.9906 m and, with digits 2, "0.99m".
        double inches = Math.Round(lengthInInches, 0);
        double feet = Math.Truncate(inches / 12);
        double i = Math.Round(inches - feet * 12, 0);
        double metricValue = Math.Round((feet * 12.0 + i) * 0.0254, digits);

        return metricValue.ToString() + "m";
    }
    /// <summary>
    /// Like GetMetricMeasurementFromPoints, but it applies no _SketchScale, so the caller must
    /// already have converted the distance.
    /// </summary>
    private string GetMetricMeasurementFromDistance(double XYDistance, int digits)
    {
        //pass in distance is inches
        double inches = Math.Round(XYDistance, 0);
        double feet = Math.Truncate(inches / 12);
        double i = Math.Round(inches - feet * 12, 0);
        double metricValue = Math.Round((feet * 12.0 + i) * 0.0254, digits);

        return metricValue.ToString() + "m";
    }

    #endregion

    #region Mount Table Controls
    /// <summary>
    /// Moves the ordinate table by TranslateIncrement in the direction named by the RepeatButton's
    /// Tag, and moves the detail table too when the lock box is checked. Positions are kept as the
    /// canvases' left and top margins.
    /// </summary>
    private void Move_FOT_Table_Click(object sender, RoutedEventArgs e)
    {
        if (sender is RepeatButton)
        {
            //Tag of the button sets the direction
            RepeatButton rb = sender as RepeatButton;

            var MountOrdTable = Get_FOT_TableCanvas(OT_DesignPanel);

            double left = MountOrdTable.Margin.Left;
            double top = MountOrdTable.Margin.Top;
            double right = MountOrdTable.Margin.Right;
            double bottom = MountOrdTable.Margin.Bottom;

            // Text that does not parse stops the handler before anything is moved or saved.
            if (!double.TryParse(TranslateIncrement.Text, out double increment))
                return;

            //If the two tables are "locked" we'll move them together otherwise they move independently
            if (Lock_FOT_FDT.IsChecked == false)
            {
                // WPF's Y axis grows downward, so "Up" subtracts from the top margin. A tag other
                // than these four leaves the margins unchanged, though they are still saved below.
                switch (rb.Tag.ToString())
                {
                    case "Up":
                        MountOrdTable.Margin = new Thickness(left, top - increment, right, bottom);
                        break;
                    case "Down":
                        MountOrdTable.Margin = new Thickness(left, top + increment, right, bottom);
                        break;
                    case "Left":
                        MountOrdTable.Margin = new Thickness(left - increment, top, right, bottom);
                        break;
                    case "Right":
                        MountOrdTable.Margin = new Thickness(left + increment, top, right, bottom);
                        break;
                }
            }
            else
            {
                // Any lock state other than false, checked included, moves both tables by the same
                // direction and amount.
                var MountDetailTable = GetFootingDetailTableCanvas(OT_DesignPanel);

                double left2 = MountDetailTable.Margin.Left;
                double top2 = MountDetailTable.Margin.Top;
                double right2 = MountDetailTable.Margin.Right;
                double bottom2 = MountDetailTable.Margin.Bottom;

                // This parses the same text that already passed TryParse above, so increment2
                // equals increment.
                double increment2 = Convert.ToDouble(TranslateIncrement.Text);


                switch (rb.Tag.ToString())
                {

                    case "Up":
                        MountOrdTable.Margin = new Thickness(left, top - increment, right, bottom);
                        MountDetailTable.Margin = new Thickness(left2, top2 - increment2, right2, bottom2);
                        break;
                    case "Down":
                        MountOrdTable.Margin = new Thickness(left, top + increment, right, bottom);
                        MountDetailTable.Margin = new Thickness(left2, top2 + increment2, right2, bottom2);
                        break;
                    case "Left":
                        MountOrdTable.Margin = new Thickness(left - increment, top, right, bottom);
                        MountDetailTable.Margin = new Thickness(left2 - increment2, top2, right2, bottom2);
                        break;
                    case "Right":
                        MountOrdTable.Margin = new Thickness(left + increment, top, right, bottom);
                        MountDetailTable.Margin = new Thickness(left2 + increment2, top2, right2, bottom2);
                        break;
                }

                // The detail table's position is saved only on this locked path; the unlocked path
                // leaves _MountDetailTableMargin as it was.
                _MountDetailTableMargin = new Point(MountDetailTable.Margin.Left, MountDetailTable.Margin.Top);
            }


            // Saved on both paths, so the ordinate table's stored position always follows the last
            // move.
            _MountOrdinateTableMargin = new Point(MountOrdTable.Margin.Left, MountOrdTable.Margin.Top);

        }
    }

    /// <summary>
    /// Steps the ordinate table font size by one and then rebuilds the tables at the new size.
    /// </summary>
    private void btn_FOT_TableFontSize_Click(object sender, RoutedEventArgs e)
    {
        if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
        {
            //Tag of the button sets the direction
            RepeatButton ListenBox = sender as RepeatButton;
            var Click = ListenBox.Tag.ToString();

            // The limits keep the size between 3 and 11: Increase works only below 11 and Decrease
            // only above 3, and a press at a limit does nothing.
            if (Click == "Increase" && _MountOrdinateTableFontSize < 11)
            {
                _MountOrdinateTableFontSize++;

                // Both tables, the footing-type list and the labels canvas are removed before
                // CreateMOT_Table, so the rebuild starts with none of the previous table's
                // elements or entries left.
                RemoveFOT_Table(OT_DesignPanel);
                RemoveFootingDetailTable(OT_DesignPanel);

                uniqueFootingTypes.Clear();
                RemoveFootingLabelsCanvas();

                // The overload is chosen by whether a button is selected; the rows and columns
                // come straight from the text boxes, without the adjustment done in
                // GetTableRowsAndColumns.
                if (SelectedButton == null)
                    CreateMOT_Table(OT_DesignPanel, _MountOrdinateTableFontSize, MOT_ColumnsTb.Text, MOT_RowsTb.Text, _ShowInches);
                else
                    CreateMOT_Table(SelectedButton, OT_DesignPanel, _MountOrdinateTableFontSize, MOT_ColumnsTb.Text, MOT_RowsTb.Text, _ShowInches);
            }
            else if (Click == "Decrease" && _MountOrdinateTableFontSize > 3)
            {
                _MountOrdinateTableFontSize--;

                RemoveFOT_Table(OT_DesignPanel);
                RemoveFootingDetailTable(OT_DesignPanel);

                uniqueFootingTypes.Clear();
                RemoveFootingLabelsCanvas();

                if (SelectedButton == null)
                    CreateMOT_Table(OT_DesignPanel, _MountOrdinateTableFontSize, MOT_ColumnsTb.Text, MOT_RowsTb.Text, _ShowInches);
                else
                    CreateMOT_Table(SelectedButton, OT_DesignPanel, _MountOrdinateTableFontSize, MOT_ColumnsTb.Text, MOT_RowsTb.Text, _ShowInches);

            }
        }
    }


    /// <summary>
    /// Moves only the detail table by TranslateIncrement in the Tag's direction, independent of the
    /// lock box, and saves its new position.
    /// </summary>
    private void MoveFootingDetailTable_Click(object sender, RoutedEventArgs e)
    {
        if (sender is RepeatButton)
        {
            //Tag of the button sets the direction
            RepeatButton rb = sender as RepeatButton;

            var MountDetailTable = GetFootingDetailTableCanvas(OT_DesignPanel);

            double left = MountDetailTable.Margin.Left;
            double top = MountDetailTable.Margin.Top;
            double right = MountDetailTable.Margin.Right;
            double bottom = MountDetailTable.Margin.Bottom;

            if (!double.TryParse(TranslateIncrement.Text, out double increment))
                return;


            switch (rb.Tag.ToString())
            {

                case "Up":
                    MountDetailTable.Margin = new Thickness(left, top - increment, right, bottom);
                    break;
                case "Down":
                    MountDetailTable.Margin = new Thickness(left, top + increment, right, bottom);
                    break;
                case "Left":
                    MountDetailTable.Margin = new Thickness(left - increment, top, right, bottom);
                    break;
                case "Right":
                    MountDetailTable.Margin = new Thickness(left + increment, top, right, bottom);
                    break;
            }

            _MountDetailTableMargin = new Point(MountDetailTable.Margin.Left, MountDetailTable.Margin.Top);

        }
    }


    /// <summary>
    /// Adds or removes one column of the ordinate table and recomputes the rows as the footing
    /// count divided by the columns, rounded up. A refused change keeps the current layout.
    /// </summary>
    private void MOT_ColumnsChange_Click(object sender, RoutedEventArgs e)
    {
        if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
        {
            //Tag of the button sets the direction
            string type = (sender as RepeatButton).Tag.ToString();

            // Text that does not parse leaves columns at 0.
            double.TryParse(MOT_ColumnsTb.Text.Trim(), out double columns);

            bool valid = true;


            // The total number of footings across every dictionary entry; each footing takes one
            // table cell.
            int Footingcount = 0;
            foreach (var f in _FootingPointsDictionary)
            {
                Footingcount += f.Value.Count();
            }

            switch (type)
            {
                case "+":
                    if ((columns + 1) <= MaxFOT_Columns)
                    {
                        int CalcRows;
                        int totalRows = Footingcount;
                        // columns is a double, so this is real division: 10 footings in 4 columns
                        // gives a ceiling of 2.5, which is 3 rows.
                        CalcRows = Convert.ToInt32(Math.Ceiling(totalRows / (columns + 1)));
                        // Refuses the extra column when the empty cells would fill a whole column.
                        // With 10 footings, going from 5 to 6 columns gives 2 rows, and 12 > 10 +
                        // 2 - 1, so it is refused; going from 3 to 4 gives 12 > 12, which is
                        // false, so it is allowed. With no footings, 0 > -1 always refuses.
                        if ((CalcRows * (columns + 1)) > (totalRows + CalcRows - 1))
                            valid = false;
                        else
                        {

                            columns++;
                            MOT_ColumnsTb.Text = columns.ToString();
                        }
                    }
                    else
                        valid = false;
                    break;
                case "-":

                    // The column count never drops below 1.
                    if ((columns - 1) >= 1)
                    {

                        columns--;
                        MOT_ColumnsTb.Text = columns.ToString();

                    }
                    else
                        valid = false;

                    break;
            }

            if (valid)
            {
                int CalcRows;
                int totalRows = Footingcount;
                // Recomputed for the final column count: 10 footings in 3 columns gives 4 rows.
                CalcRows = Convert.ToInt32(Math.Ceiling(totalRows / columns));

                MOT_RowsTb.Text = CalcRows.ToString();
                // The rows box is updated first because the overload called here may read it again
                // through GetTableRowsAndColumns.
                RemoveReplaceFootingTables(Convert.ToInt32(columns), CalcRows, totalRows);
            }
        }
    }

    /// <summary>
    /// Rebuilds both tables from the values in the text boxes, after GetTableRowsAndColumns has
    /// adjusted them.
    /// </summary>
    private void RemoveReplaceFootingTables()
    {
        RemoveMOT_Table();
        RemoveMountsTable();

        uniqueFootingTypes.Clear();
        RemoveFootingLabelsCanvas();

        // This can rewrite MOT_ColumnsTb and MOT_RowsTb as well as return the values used for
        // MOT_Columns, MOT_Rows and the rebuild.
        GetTableRowsAndColumns(out int columns, out int rows);
        MOT_Columns = columns;
        MOT_Rows = rows;

        if (SelectedButton == null)
            CreateMOT_Table(OT_DesignPanel, _MountOrdinateTableFontSize, columns.ToString(), rows.ToString(), _ShowInches);
        else
            CreateMOT_Table(SelectedButton, OT_DesignPanel, _MountOrdinateTableFontSize, columns.ToString(), rows.ToString(), _ShowInches);
    }

    /// <summary>
    /// Like the parameterless overload, but a single-column layout that holds every footing in its
    /// rows is used as passed instead of being re-derived.
    /// </summary>
    private void RemoveReplaceFootingTables(int MOT_MaxColumns, int CalcRows, int TotalRows)
    {
        RemoveMOT_Table();
        RemoveMountsTable();

        uniqueFootingTypes.Clear();
        RemoveFootingLabelsCanvas();

        int columns = 0;
        int rows = 0;

        // Only the 1-column, one-row-per-footing case skips GetTableRowsAndColumns; every other
        // case takes its values from the text boxes that the caller has just set.
        if (MOT_MaxColumns == 1 && CalcRows == TotalRows)
        {
            MOT_Columns = 1;
            MOT_Rows = Convert.ToInt32(CalcRows);
            columns = 1;
            rows = MOT_Rows;
        }
        else
        {
            GetTableRowsAndColumns(out columns, out rows);
            MOT_Columns = columns;
            MOT_Rows = rows;
        }

        if (SelectedButton == null)
            CreateMOT_Table(OT_DesignPanel, _MountOrdinateTableFontSize, columns.ToString(), rows.ToString(), _ShowInches);
        else
            CreateMOT_Table(SelectedButton, OT_DesignPanel, _MountOrdinateTableFontSize, columns.ToString(), rows.ToString(), _ShowInches);
    }

    /// <summary>
    /// Removes every canvas tagged "FOTTABLE", not only the first, and marks the ordinate table as
    /// hidden.
    /// </summary>
    private void RemoveMOT_Table()
    {
        var listCanv = Get_MOT_TableCanvases(OT_DesignPanel);

        // The canvases are collected into a separate list first, because removing items from
        // Children while enumerating it directly would throw.
        foreach (Canvas Canvas in listCanv)
            OT_DesignPanel.Children.Remove(Canvas);

        _MOT_TableShown = false;
    }

    /// <summary>
    /// Removes every canvas tagged "FOOTINGDETAILTABLE" and clears the _MOT_Shown flag.
    /// </summary>
    private void RemoveMountsTable()
    {
        var listCanv = Get_MLT_TableCanvases(OT_DesignPanel);

        foreach (Canvas Canvas in listCanv)
            OT_DesignPanel.Children.Remove(Canvas);

        _MOT_Shown = false;
    }

    /// <summary>
    /// Reads columns and rows from the text boxes, where unparsable text gives 0. It picks a column
    /// count from the row count, or sets the rows to the footing count for one column, writes the
    /// changed values back to the boxes, and returns them.
    /// </summary>
    private void GetTableRowsAndColumns(out int columns, out int rows)
    {
        //Get MOT Rows and Columns 
        int.TryParse(MOT_ColumnsTb.Text, out columns);
        int.TryParse(MOT_RowsTb.Text, out rows);

        // Any column count other than 1, including 0, goes through the banding by row count.
        if (columns != 1)
        {
            // Row counts in the bands 41–60, 61–90, 91–120, 121–150 and 151–180 (bounds as
            // IsBetween defines them) force 2 to 6 columns. Counts outside these bands keep the
            // parsed column count.
            if (Utilities.Utilities.IsBetween(rows, 41, 60))
            {
                MOT_ColumnsTb.Text = "2";
                columns = 2;
            }
            else if (Utilities.Utilities.IsBetween(rows, 61, 90))
            {
                MOT_ColumnsTb.Text = "3";
                columns = 3;
            }
            else if (Utilities.Utilities.IsBetween(rows, 91, 120))
            {
                MOT_ColumnsTb.Text = "4";
                columns = 4;
            }
            else if (Utilities.Utilities.IsBetween(rows, 121, 150))
            {
                MOT_ColumnsTb.Text = "5";
                columns = 5;
            }
            else if (Utilities.Utilities.IsBetween(rows, 151, 180))
            {
                MOT_ColumnsTb.Text = "6";
                columns = 6;
            }
        }
        else
        {
            // For a single column, the rows box and the out value rows are reset to the total
            // footing count.
            int Footingcount = 0;
            foreach (var f in _FootingPointsDictionary)
            {
                Footingcount += f.Value.Count();
            }

            rows = Footingcount;
            MOT_RowsTb.Text = Footingcount.ToString();
        }

        // Halves the rows (rounding up) whatever the column count: 75 rows falls in the 61–90
        // band, which sets 3 columns, and is then cut to 38 rows.
        if (columns > 1 && rows > 60)
        {
            double newRows = Math.Ceiling(Convert.ToDouble(rows) / 2);
            MOT_RowsTb.Text = newRows.ToString();
            rows = Convert.ToInt32(newRows);
        }

    }

    #endregion

    #region Misc Methods
    /// <summary>
    /// Returns the first canvas on the panel tagged "FOTTABLE", or null when there is none. The Tag
    /// is compared through ToString.
    /// </summary>
    private Canvas? Get_MOT_TableCanvas(PanelControl2D designPanel)
    {
        List<Canvas> result = new List<Canvas>();

        foreach (var item in designPanel.Children)
        {
            if (item is Canvas canvas
                && (canvas as Canvas).Tag != null
                && (canvas as Canvas).Tag.ToString() == "FOTTABLE")
            {
                result.Add(canvas as Canvas);
            }
        }

        if (result.Count > 0)
            return result.First();
        else
            return null;
    }

    /// <summary>
    /// Returns a new list of every "FOTTABLE" canvas, so callers can remove them from the panel
    /// while looping over it.
    /// </summary>
    private List<Canvas> Get_MOT_TableCanvases(PanelControl2D designPanel)
    {
        List<Canvas> result = new List<Canvas>();

        foreach (var item in designPanel.Children)
        {
            if (item is Canvas canvas
                && (canvas as Canvas).Tag != null
                && (canvas as Canvas).Tag.ToString() == "FOTTABLE")
            {
                result.Add(canvas as Canvas);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first canvas tagged "FOOTINGDETAILTABLE", or null when there is none.
    /// </summary>
    private Canvas? Get_MLT_TableCanvas(PanelControl2D designPanel)
    {
        List<Canvas> result = new List<Canvas>();

        foreach (var item in designPanel.Children)
        {
            if (item is Canvas canvas
                && (canvas as Canvas).Tag != null
                && (canvas as Canvas).Tag.ToString() == "FOOTINGDETAILTABLE")
            {
                result.Add(canvas as Canvas);
            }
        }

        if (result.Count > 0)
            return result.First();
        else
            return null;
    }

    /// <summary>
    /// Returns a new list of every "FOOTINGDETAILTABLE" canvas; RemoveMountsTable removes the panel
    /// children through it.
    /// </summary>
    private List<Canvas> Get_MLT_TableCanvases(PanelControl2D designPanel)
    {
        List<Canvas> result = new List<Canvas>();

        foreach (var item in designPanel.Children)
        {
            if (item is Canvas canvas
                && (canvas as Canvas).Tag != null
                && (canvas as Canvas).Tag.ToString() == "FOOTINGDETAILTABLE")
            {
                result.Add(canvas as Canvas);
            }
        }

        return result;
    }



    #endregion



}
