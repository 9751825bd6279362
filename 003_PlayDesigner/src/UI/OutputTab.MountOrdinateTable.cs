/*
 * Draws a table that lists the sketch's footing points as numbered holes, with each hole's
 * horizontal, vertical and diagonal distance from a single reference point. Post footings are
 * listed first and the rest after them, each group sorted left to right, and the first point in
 * that order is the reference. Each distance is formatted as feet-and-inches, inches or metric
 * text, with a minus sign on the X and Y text for the direction away from the reference. The rows
 * are split into consecutive blocks of r holes, one block per column, under a shared title bar.
 * The result is a canvas added to the given design panel, and the tab's column and row text boxes
 * are updated to the sizes actually used.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Xml.Linq;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Columns and MaxRows arrive as text and must parse as integers, since Convert.ToInt32
        /// throws on any other text. A MaxRows of "0" means one column holding every footing point.
        /// </summary>
        private void CreateMOT_Table(PanelControl2D designPanel, double dataFontSize, string Columns, string MaxRows, bool showInches)
        {
            int c = Convert.ToInt32(Columns);
            // The "0" check runs before parsing, so the row count becomes the number of footing
            // points and the rows text box shows that number too.
            if (MaxRows == "0")
            {
                MaxRows = _FootingPointsList.Count().ToString();
                MOT_RowsTb.Text = _FootingPointsList.Count().ToString();
            }
            int r = Convert.ToInt32(MaxRows);

            // Raises r to the fewest rows that fit every point in c columns, e.g. 25 points in 2
            // columns gives ceil(12.5) = 13, so a requested 10 rows becomes 13.
            int numberOfFootingPoints = _FootingPointsList.Count();
            double minRows = Math.Ceiling(Convert.ToDouble(numberOfFootingPoints)/c);
            if(minRows > r) 
            {
                MOT_RowsTb.Text = minRows.ToString();
                MaxRows = minRows.ToString();
                r = Convert.ToInt32(MaxRows);
            }

            // With more than one column or more than 60 rows, both c and r are replaced by
            // whatever GetTableRowsAndColumns returns, discarding the values worked out above.
            if (c > 1 || r > 60)
            {
                GetTableRowsAndColumns(out c, out r);
            }

            // Writes the final sizes back to the text boxes so the user sees the layout that was
            // actually drawn.
            MOT_ColumnsTb.Text = c.ToString();
            MOT_RowsTb.Text = r.ToString();

            // With no footing points, nothing is drawn and _MOT_TableShown keeps its earlier
            // value.
            if (_FootingPointsList.Count > 0)
            {
                // Passes a new, empty XYD to the footing detail table, and that table goes onto
                // OT_DesignPanel instead of the designPanel argument.
                CreateFootingDetail_Table(new PlayDesigner.Data_Structures.XYD(), OT_DesignPanel, dataFontSize);

                // Every size below scales with the data font, e.g. a font of 14 gives a border of
                // 2 and a row height of 28.
                double headerFontSize = dataFontSize + 0.5;
                double lineThickness = dataFontSize / 7;

                double rowHeight = dataFontSize * 2;
                double holeColumnWidth = dataFontSize * 3;
                double XDimColumnWidth = dataFontSize * 4.8;
                double YDimColumnWidth = dataFontSize * 4.8;
                double DiagDimColumnWidth = dataFontSize * 4.8;

                // Metric text needs wider distance columns, so their width rises from 4.8 to 5.8
                // times the font size.
                if(_MainWindow.MetricUnits)
                {
                    XDimColumnWidth = dataFontSize * 5.8;
                    YDimColumnWidth = dataFontSize * 5.8;
                    DiagDimColumnWidth = dataFontSize * 5.8;
                }

                // Adjacent cells overlap by one border width through negative left margins, so
                // three border widths are taken off. With font 10 that is 30 + 48 × 3 − 3 × 10/7 ≈
                // 169.7.
                double headerColumnWidth = holeColumnWidth + XDimColumnWidth + YDimColumnWidth + DiagDimColumnWidth - (lineThickness * 3);

                Brush logoTextBorderColor = Brushes.LightGray;
                Brush borderColor = ColorHelper.GetBrushFromHexString("#FFEBEBEB");

                Thickness borderThickness = new Thickness(lineThickness);

                FontWeight fontWeight = FontWeights.Normal;
                FontWeight fontBoldWeight = FontWeights.Bold;

                //point for base of footing points (usually the first point in the list)
                Point basePoint = _FootingPointsList.First().Point;

                Dictionary<int, PlayDesigner.Data_Structures.XYD> Holes = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();

                List<Point> points = new List<Point>();

                // The footing type is compared in upper case, so "PostFooting" and "POSTFOOTING"
                // both count as post footings; every other type falls into the second list.
                var ftList = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() == "POSTFOOTING").OrderBy(vt => vt.Point.X);
                var btList = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() != "POSTFOOTING").OrderBy(vt => vt.Point.X);

                List<PlayDesigner.Data_Structures.FootingPoint> connectorTP_List = ftList.ToList();
                List<PlayDesigner.Data_Structures.FootingPoint> bottomTP_List = btList.ToList();

                // Union keeps post footings before the others and drops repeated items, so the
                // numbering runs through post footings first, each group ordered by X.
                List<PlayDesigner.Data_Structures.FootingPoint> allFootingPoints = (connectorTP_List.Union(bottomTP_List)).ToList();

                List<Point> tempFootingPoints = new List<Point>();

                foreach (PlayDesigner.Data_Structures.FootingPoint footingPoint in allFootingPoints)
                {
                    tempFootingPoints.Add(footingPoint.Point);
                }

                // Both flags are fixed here. The block below always runs, and the keepYPointsOnly
                // branch never does.
                bool xAlignedPoints = true;
                bool keepYPointsOnly = false;

                if (xAlignedPoints)
                {
                    // Keeps, for each distinct X, the point with the smallest Y. The points list
                    // gets every point whether or not its X is new.
                    Dictionary<double, Point> xPointDictionary = new Dictionary<double, Point>();

                    foreach (Point temppoint in tempFootingPoints)
                    {
                        if (!xPointDictionary.ContainsKey(temppoint.X))
                        {
                            xPointDictionary.Add(temppoint.X, temppoint);
                            points.Add(temppoint);
                        }
                        else
                        {
                            points.Add(temppoint);
                            // On a repeated X, the stored point is replaced only when the new
                            // point has a strictly smaller Y.
                            if (xPointDictionary[temppoint.X].Y > temppoint.Y)
                                xPointDictionary[temppoint.X] = temppoint;
                        }

                    }

                    // With keepYPointsOnly false, tempFootingPoints stays the full ordered list
                    // built above.
                    if (keepYPointsOnly)
                    {
                        foreach (Point tempPoint in points)
                        {
                            tempFootingPoints.Remove(tempPoint);
                        }

                        foreach (var dictionaryPoint in xPointDictionary)
                        {
                            tempFootingPoints.Add(dictionaryPoint.Value);
                        }

                        var orderedTempPoints = tempFootingPoints.OrderBy(vt => { Point p = vt; return p.X; });
                        tempFootingPoints = orderedTempPoints.ToList();
                    }
                }

                double miny = 10000;
                double maxy = 0;
                foreach(var dict in tempFootingPoints)
                {
                    if (dict.Y <= miny)
                        miny = dict.Y;
                    if (dict.Y >= maxy)
                        maxy = dict.Y;
                }

                // Holes are built only when there are at least two points. With exactly one, Holes
                // stays empty and each column shows only its header.
                if (tempFootingPoints.Count > 1)
                {
                    for (int i = 0; i < (tempFootingPoints.Count); i++)
                    {
                        // Every hole is measured from the first point, so hole 1 is that point
                        // itself, with zero distances.
                        Point basepoint = tempFootingPoints[0];
                        Point point1 = tempFootingPoints[i];

                        // Hole numbers start at 1, and they are the keys used later to split holes
                        // into column blocks.
                        int holeNumber = Convert.ToInt32(i + 1);

                        // The X distance is measured along the base point's Y and the Y distance
                        // along the base point's X, so these are the two separate axis offsets
                        // rather than the straight-line gap.
                        double xDistance = GetDistance(basepoint.X, basepoint.Y, point1.X, basepoint.Y, _SketchScale);
                        double yDistance = GetDistance(basepoint.X, basepoint.Y, basepoint.X, point1.Y, _SketchScale);
                        // The diagonal uses the two-point GetDistance overload, without the
                        // _SketchScale argument that the axis distances pass.
                        double diagDistance = GetDistance(basepoint, point1);

                        // Each distance is formatted three ways: architectural feet-and-inches,
                        // plain inches and metric. The table chooses which one to show when it
                        // builds the rows.
                        string XArchString = GetArchMeasurementFromDistance(xDistance, _imperialDigits);
                        string YArchString = GetArchMeasurementFromDistance(yDistance, _imperialDigits);
                        string DiagArchString = GetArchMeasurementFromDistance(diagDistance, _imperialDigits);

                        string XStringInches = GetInchesFromDistance(xDistance, _imperialDigits);
                        string YStringInches = GetInchesFromDistance(yDistance, _imperialDigits);
                        string DiagStringInches = GetInchesFromDistance(diagDistance, _imperialDigits);

                        string XStringMetrics = GetMetricMeasurementFromDistance(xDistance, _metricDigits);
                        string YStringMetrics = GetMetricMeasurementFromDistance(yDistance, _metricDigits);
                        string DiagStringMetrics = GetMetricMeasurementFromDistance(diagDistance, _metricDigits);

                        // A point left of the reference gets a minus sign on its X arch and metric
                        // text. The inch text keeps no sign. The sign is skipped when the arch
                        // text is the zero form, so a zero offset never reads as negative.
                        if (tempFootingPoints[0].X > point1.X && XArchString != $"0'-0\" ")
                        {
                            XArchString = $"-{XArchString}";
                            XStringMetrics = $"-{XStringMetrics}";
                        }
                        // A point with a larger Y than the reference gets the minus sign on Y. In
                        // WPF screen coordinates, where Y grows downward, that is a point below
                        // the reference.
                        if (tempFootingPoints[0].Y < point1.Y && YArchString != $"0'-0\" ")
                        {
                            YArchString = $"-{YArchString}";
                            YStringMetrics = $"-{YStringMetrics}";
                        }

                        // Keeps the raw distances, all nine formatted strings and the point
                        // itself, so the row cells and the button Tag can use whichever they need.
                        PlayDesigner.Data_Structures.XYD xyd = new PlayDesigner.Data_Structures.XYD
                        {
                            X_Distance = xDistance,
                            Y_Distance = yDistance,
                            Diag_Distance = diagDistance,
                            X_DistanceText = XArchString,
                            Y_DistanceText = YArchString,
                            Diag_DistanceText = DiagArchString,
                            X_Inch_DistanceText = XStringInches,
                            Y_Inch_DistanceText = YStringInches,
                            Diag_Inch_DistanceText = DiagStringInches,
                            X_M_DistanceText = XStringMetrics,
                            Y_M_DistanceText = YStringMetrics,
                            Diag_M_DistanceText = DiagStringMetrics,
                            Point = point1
                        };

                        // Hole numbers come from the loop counter, so each key is unique and Add
                        // never meets a duplicate.
                        Holes.Add(holeNumber, xyd);
                    }
                }

                // The table is positioned by _MountOrdinateTableMargin and tagged "FOTTABLE" so
                // the canvas can be recognised among the design panel's children.
                Canvas mot_canvas = new Canvas
                {
                    Margin = new Thickness(_MountOrdinateTableMargin.X, _MountOrdinateTableMargin.Y, 0, 0),
                    Tag = "FOTTABLE"
                };

                // The vertical panel holds the title bar on top and the row of columns below it.
                StackPanel txtColumnStackPanel = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                };
                StackPanel columnStackPanel = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                };

                List<StackPanel> columnStackPanelCollection = new List<StackPanel>();

                // An r of 0 falls back to the last hole number, which puts every hole into the
                // first block.
                if (r == 0)
                {
                    r = Holes.Last().Key;
                }

                // Hole numbers are split into consecutive blocks of r, e.g. with r = 30: 1–30,
                // 31–60, 61–90, up to 211–240. Holes numbered above 8 × r land in no block.
                var first30Holes = Holes.Where(hole => hole.Key <= r);
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict30 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in first30Holes)
                {
                    dict30.Add(value.Key, value.Value);
                }

                // A block past the last hole is simply empty, so a column that uses it shows only
                // its header row.
                var second30Holes = Holes.Where(hole => hole.Key >= r + 1 && hole.Key <= (r * 2));
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict61 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in second30Holes)
                {
                    dict61.Add(value.Key, value.Value);
                }

                var third30Holes = Holes.Where(hole => hole.Key >= (r * 2) + 1 && hole.Key <= (r * 3));
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict91 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in third30Holes)
                {
                    dict91.Add(value.Key, value.Value);
                }

                var four30Holes = Holes.Where(hole => hole.Key >= (r * 3) + 1 && hole.Key <= (r * 4));
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict121 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in four30Holes)
                {
                    dict121.Add(value.Key, value.Value);
                }

                var five30Holes = Holes.Where(hole => hole.Key >= (r * 4) + 1 && hole.Key <= (r * 5));
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict151 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in five30Holes)
                {
                    dict151.Add(value.Key, value.Value);
                }

                var six30Holes = Holes.Where(hole => hole.Key >= (r * 5) + 1 && hole.Key <= (r * 6));
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict181 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in six30Holes)
                {
                    dict181.Add(value.Key, value.Value);
                }

                var seven30Holes = Holes.Where(hole => hole.Key >= (r * 6) + 1 && hole.Key <= (r * 7));
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict211 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in seven30Holes)
                {
                    dict211.Add(value.Key, value.Value);
                }

                var eight30Holes = Holes.Where(hole => hole.Key >= (r * 7) + 1 && hole.Key <= (r * 8));
                Dictionary<int, PlayDesigner.Data_Structures.XYD> dict241 = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();
                foreach (var value in eight30Holes)
                {
                    dict241.Add(value.Key, value.Value);
                }

                // startNumber goes up with each column, so column i always draws block i.
                int startNumber = 1;

                // Each pass builds one column: a header row of #, X, Y and DIAG, then one row per
                // hole in that column's block.
                for (int i = 1; i <= c; i++)
                {
                    StackPanel sp = new StackPanel()
                    {
                        Name = $"Column{i}",
                        Orientation = System.Windows.Controls.Orientation.Vertical,
                    };
                    // Columns sit side by side with no gap or overlap, so each one is
                    // headerColumnWidth wide, the same width the title grows by per column.
                    if (i > 1)
                        sp.Margin = new Thickness(0, 0, 0, 0);

                    // The title box is made once, for the first column. Each later column widens
                    // it by one column width, so the title spans c columns.
                    if (i == 1)
                    {
                        TextBox textBox = new TextBox()
                        {
                            Width = headerColumnWidth,
                            Text = FOT_Title,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            IsHitTestVisible = false,
                            FontSize = headerFontSize,
                            Height = rowHeight,
                            FontWeight = fontBoldWeight,
                            BorderThickness = borderThickness,
                            Background = logoTextBorderColor,
                        };


                        txtColumnStackPanel.Children.Add(textBox);
                    }
                    else
                    {
                        ((TextBox)txtColumnStackPanel.Children[0]).Width += headerColumnWidth;
                    }

                    // The negative top margin pulls the header row up by one border width, so its
                    // top border overlaps the title's bottom border instead of doubling it.
                    StackPanel txtStackPanel = new StackPanel()
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Height = rowHeight,
                        IsHitTestVisible=false,
                        Margin = new Thickness(0, -lineThickness, 0, 0)
                    };

                    // The header cells also act as templates: each data cell below copies its
                    // width and alignment from the header cell of the same column.
                    TextBox column1Textbox = new TextBox()
                    {
                        Width = holeColumnWidth,
                        Text = "#",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = fontBoldWeight,
                        BorderThickness = borderThickness,
                        Background = borderColor,
                        Margin = new Thickness(0, 0, 0, 0)
                    };
                    txtStackPanel.Children.Add(column1Textbox);

                    // The −lineThickness left margin overlaps this cell's left border with the
                    // right border of the cell before it, giving a single line between columns.
                    TextBox column2Textbox = new TextBox()
                    {
                        Width = XDimColumnWidth,
                        Text = "X",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = fontBoldWeight,
                        BorderThickness = borderThickness,
                        Background = borderColor,
                        Margin = new Thickness(-lineThickness, 0, 0, 0)
                    };
                    txtStackPanel.Children.Add(column2Textbox);

                    TextBox column3Textbox = new TextBox()
                    {
                        Width = YDimColumnWidth,
                        Text = "Y",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = fontBoldWeight,
                        BorderThickness = borderThickness,
                        Background = borderColor,
                        Margin = new Thickness(-lineThickness, 0, 0, 0)
                    };
                    txtStackPanel.Children.Add(column3Textbox);

                    TextBox column4Textbox = new TextBox()
                    {
                        Width = DiagDimColumnWidth,
                        Text = "DIAG",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = fontBoldWeight,
                        BorderThickness = borderThickness,
                        Background = borderColor,
                        Margin = new Thickness(-lineThickness, 0, 0, 0)
                    };
                    txtStackPanel.Children.Add(column4Textbox);

                    sp.Children.Add(txtStackPanel);


                    // With more than eight columns, startNumber matches no block, so this empty
                    // dictionary stays and the extra columns show only headers.
                    Dictionary<int, PlayDesigner.Data_Structures.XYD> DictToLoop = new Dictionary<int, PlayDesigner.Data_Structures.XYD>();

                    if (startNumber == 1)
                        DictToLoop = dict30;
                    else if (startNumber == 2)
                        DictToLoop = dict61;
                    else if (startNumber == 3)
                        DictToLoop = dict91;
                    else if (startNumber == 4)
                        DictToLoop = dict121;
                    else if (startNumber == 5)
                        DictToLoop = dict151;
                    else if (startNumber == 6)
                        DictToLoop = dict181;
                    else if (startNumber == 7)
                        DictToLoop = dict211;
                    else if (startNumber == 8)
                        DictToLoop = dict241;

                    // Rows follow the block's insertion order, which is ascending hole number.
                    foreach (KeyValuePair<int, PlayDesigner.Data_Structures.XYD> hole in DictToLoop)
                    {
                        // Each row moves up by one border width, just like the header row, so the
                        // horizontal borders between rows don't double up.
                        StackPanel rowStackPanel = new StackPanel()
                        {
                            Orientation = System.Windows.Controls.Orientation.Horizontal,
                            Height = rowHeight,
                            Margin = new Thickness(0, -lineThickness, 0, 0)
                        };

                        // The button's Tag carries the hole's XYD, which is the only link
                        // HOLE_Btn_Click has back to this hole's data. The tooltip shows the XYD's
                        // X and Y rounded to whole numbers.
                        Button holeButton = new Button
                        {
                            Width = column1Textbox.Width,
                            Content = hole.Key.ToString(),
                            HorizontalContentAlignment = column1Textbox.HorizontalContentAlignment,
                            VerticalContentAlignment = column1Textbox.VerticalContentAlignment,
                            FontSize = dataFontSize,
                            FontWeight = fontWeight,
                            BorderThickness = borderThickness,
                            BorderBrush = Brushes.DarkGray,
                            Background = borderColor,
                            ToolTip = $"{Math.Round(hole.Value.X, 0)}, {Math.Round(hole.Value.Y, 0)}",
                            Margin = new Thickness(0, 0, 0, 0),
                            Tag = hole.Value
                        };
                        holeButton.Click += HOLE_Btn_Click;

                        rowStackPanel.Children.Add(holeButton);

                        // The text choice goes in three steps: inches when showInches is set,
                        // otherwise the feet-and-inches form, and metric units override both.
                        TextBox column2 = new TextBox()
                        {
                            Width = column2Textbox.Width,
                            Text = showInches ? hole.Value.X_Inch_DistanceText : hole.Value.X_DistanceText,
                            HorizontalContentAlignment = column2Textbox.HorizontalContentAlignment,
                            VerticalContentAlignment = column2Textbox.VerticalContentAlignment,
                            IsReadOnly = true,
                            FontSize = dataFontSize,
                            FontWeight = fontWeight,
                            BorderThickness = borderThickness,
                            Margin = new Thickness(-lineThickness, 0, 0, 0)
                        };

                        // Metric is checked after the initial text is set, so it wins regardless
                        // of showInches.
                        if (_MainWindow.MetricUnits)
                            column2.Text = hole.Value.X_M_DistanceText;

                        rowStackPanel.Children.Add(column2);

                        TextBox column3 = new TextBox()
                        {
                            Width = column3Textbox.Width,
                            Text = showInches ? hole.Value.Y_Inch_DistanceText : hole.Value.Y_DistanceText,
                            HorizontalContentAlignment = column3Textbox.HorizontalContentAlignment,
                            VerticalContentAlignment = column3Textbox.VerticalContentAlignment,
                            IsReadOnly = true,
                            FontSize = dataFontSize,
                            FontWeight = fontWeight,
                            BorderThickness = borderThickness,
                            Margin = new Thickness(-lineThickness, 0, 0, 0)
                        };
                        if (_MainWindow.MetricUnits)
                            column3.Text = hole.Value.Y_M_DistanceText;

                        rowStackPanel.Children.Add(column3);

                        TextBox column4 = new TextBox()
                        {
                            Width = column4Textbox.Width,
                            Text = showInches ? hole.Value.Diag_Inch_DistanceText : hole.Value.Diag_DistanceText,
                            HorizontalContentAlignment = column4Textbox.HorizontalContentAlignment,
                            VerticalContentAlignment = column4Textbox.VerticalContentAlignment,
                            IsReadOnly = true,
                            FontSize = dataFontSize,
                            FontWeight = fontWeight,
                            BorderThickness = borderThickness,
                            Margin = new Thickness(-lineThickness, 0, 0, 0)
                        };
                        if (_MainWindow.MetricUnits)
                            column4.Text = hole.Value.Diag_M_DistanceText;

                        rowStackPanel.Children.Add(column4);

                        sp.Children.Add(rowStackPanel);
                    }

                    // A column goes into the collection even when its block is empty, so the
                    // column count always matches c.
                    columnStackPanelCollection.Add(sp);
                    startNumber++;
                }


                // Columns are added left to right in the order they were built, so hole numbers
                // run down each column and then across.
                foreach (StackPanel columnPanel in columnStackPanelCollection)
                    columnStackPanel.Children.Add(columnPanel);

                // The order matters: the column row goes under the title in the vertical panel,
                // and only then does the whole table go onto the canvas.
                txtColumnStackPanel.Children.Add(columnStackPanel);
                mot_canvas.Children.Add(txtColumnStackPanel);

                // The canvas is added on top of whatever designPanel already holds, so anything
                // that redraws the table has to deal with any canvas already there.
                designPanel.Children.Add(mot_canvas);

                // The flag is set only when the table was actually drawn, meaning there was at
                // least one footing point.
                _MOT_TableShown = true;
            }
        }
    }
}
