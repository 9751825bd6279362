/*
 * Builds and removes overlays on a 2D design panel: an ordinate table listing each footing's X, Y
 * and diagonal offset from a reference footing, and number labels drawn beside each footing.
 * CreateFOT_Table orders the footings with post footings first and then the rest, each group
 * sorted by X. The first footing in that order is the origin for every row of the table.
 * LabelFootings numbers the footings in the same order, so a label's number matches the table's #
 * cell. Overlays are Canvas children of the panel, told apart by their Tag strings, and the remove
 * methods match those tags to take them back off.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Site Plan - Interaction logic for OutputSitePlanTab.xaml
    /// </summary>
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Columns and MaxRows arrive as text and go through Convert.ToInt32, so each must hold an
        /// integer or a FormatException is thrown. Footings fill the columns top to bottom,
        /// FOT_MaxRows per column. A MaxRows of "0" means a single column holding every footing.
        /// The finished table is one Canvas tagged FOTTABLE, added to designPanel, and
        /// _FOT_TableShown is set only when there was at least one footing.
        /// </summary>
        private void CreateFOT_Table(PanelControl2D designPanel, double dataFontSize, string Columns, string MaxRows)
        {
            // Sets how many column groups are built, and it is the divisor in the row calculation
            // below.
            int columns = Convert.ToInt32(Columns);
            if (MaxRows == "0")
            {
                // Zero is replaced by the footing count, both here and in the FOT_Rows box, so
                // with 10 footings the first column is sized to hold all 10.
                MaxRows = _FootingPointsList.Count().ToString();
                FOT_Rows.Text = _FootingPointsList.Count().ToString();
            }

            int FOT_MaxRows = Convert.ToInt32(MaxRows);
            int FOT_Count = _FootingPointsList.Count();
            // Smallest row count that fits every footing into the given columns. With 10 footings,
            // 3 columns and MaxRows 3, Ceiling(10 / 3) = 4 > 3, so rows rise to 4 and the columns
            // hold keys 1–4, 5–8 and 9–10. With MaxRows 5 nothing changes: the columns hold 1–5
            // and 6–10, and the third column is left empty.
            double test = System.Math.Ceiling(Convert.ToDouble(FOT_Count) / columns);
            if (test > FOT_MaxRows)
            {
                // The raised count is written back to FOT_Rows so the UI shows the row count
                // actually used.
                FOT_Rows.Text = test.ToString();
                MaxRows = test.ToString();
                FOT_MaxRows = Convert.ToInt32(MaxRows);
            }
            if (_FootingPointsList.Count > 0)
            {
                #region TABLE HEADER
                // The footing detail table is built together with this one whenever there are
                // footings to list.
                CreateFootingDetail_Table(DesignPanel, dataFontSize);
                // All cell sizes scale from dataFontSize. At dataFontSize 7 this gives cellMargin
                // 1, boxHeight 14 and numberBoxWidth 21, and the X, Y and DIAG widths are 33.6
                // each.
                double footingFontSize = dataFontSize + 0.5;
                double cellMargin = dataFontSize / 7;
                double boxHeight = dataFontSize * 2;
                double numberBoxWidth = dataFontSize * 3;
                double XBoxWidth = dataFontSize * 4.8;
                double YBoxWidth = dataFontSize * 4.8;
                double DIAGBoxWidth = dataFontSize * 4.8;
                // Width of one four-cell column group. Three of the four cells shift left by
                // cellMargin so neighbouring borders overlap, which is why three margins are taken
                // off. At dataFontSize 7 this is 21 + 3 × 33.6 − 3 = 118.8.
                double adjustableSpace = numberBoxWidth + XBoxWidth + YBoxWidth + DIAGBoxWidth - cellMargin * 3;
                Brush brush1 = System.Windows.Media.Brushes.LightGray;
                Brush brushX = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                Thickness borderX = new Thickness(cellMargin);
                FontWeight normalWeight = FontWeights.Normal;
                FontWeight boldWeight = FontWeights.Bold;
                #endregion TABLE HEADER

                #region GET DATA
                Point ptXX = _FootingPointsList.First().Point;
                // Rows are keyed by their 1-based position in the ordered footing list. The key is
                // both the # cell text and the number LabelFootings draws beside that footing.
                Dictionary<int, XYD> xydHoles = new Dictionary<int, XYD>();

                List<Point> footingList = new List<Point>();
                // Post footings come first and all other types follow, each group sorted by X.
                // Union keeps that order but drops any footing already yielded, using
                // FootingPoint's equality.
                var drilledPointList = _FootingPointsList.Where(vt => vt.FootingType == "PostFooting").OrderBy(vt => vt.Point.X);
                var grilledPointList = _FootingPointsList.Where(vt => vt.FootingType != "PostFooting").OrderBy(vt => vt.Point.X);
                List<FootingPoint> drilledBuilt = drilledPointList.ToList();
                List<FootingPoint> grilledBuilt = grilledPointList.ToList();
                List<FootingPoint> orderedFootings = drilledBuilt.Union(grilledBuilt).ToList();

                List<Point> foundationPoints = new List<Point>();
                foreach (var pt in orderedFootings)
                {
                    foundationPoints.Add(pt.Point);
                }
                bool isUnique = true;
                bool prefer_roll_forward = false;
                if (isUnique)
                {
                    Dictionary<double, Point> xPts = new Dictionary<double, Point>();
                    foreach (var fdn in foundationPoints)
                    {
                        if (!xPts.ContainsKey(fdn.X)) { xPts.Add(fdn.X, fdn); footingList.Add(fdn); }
                        else
                        {
                            footingList.Add(fdn);
                            var defaultPt = xPts[fdn.X];
                            if (defaultPt.Y > fdn.Y) xPts[fdn.X] = fdn;
                        }
                    }
                    if (prefer_roll_forward)
                    {
                        foreach (var fdnPt in footingList)
                        {
                            foundationPoints.Remove(fdnPt);
                        }

                        foreach (var kvp in xPts)
                        {
                            // kvp.Key = X|  kvp.Value = YPt
                            foundationPoints.Add(kvp.Value);
                        }
                        var sortedList = from fdn in foundationPoints orderby fdn.X select fdn;
                        foundationPoints = sortedList.ToList();
                    }
                }

                double minY = 10000;
                double maxY = 0;
                foreach (Point pt in foundationPoints)
                {
                    if (pt.Y <= minY) minY = pt.Y;
                    if (pt.Y >= maxY) maxY = pt.Y;
                }

                // Rows are built only when there are two or more footings; a single footing leaves
                // xydHoles empty.
                if (foundationPoints.Count > 1)
                {
                    for (int i = 0; i < foundationPoints.Count; i++)
                    {
                        // Every row is measured from the first footing in the order. So key 1 is
                        // that footing compared with itself, and it shows zero offsets.
                        Point p_1 = foundationPoints[0];
                        Point p_i = foundationPoints[i];
                        int key = Convert.ToInt32(i + 1);
                        // GetDistance is given points that differ only in X, then points that
                        // differ only in Y, then the full pair. This yields the horizontal,
                        // vertical and straight-line separations from the first footing.
                        double x_dist = GetDistance(p_1.X, p_1.Y, p_i.X, p_1.Y);
                        double y_dist = GetDistance(p_1.X, p_1.Y, p_1.X, p_i.Y);
                        double diag_dist = GetDistance(p_1, p_i);

                        string x_distText = GetArchMeasurementFromDistance(x_dist, _imperialDigits);
                        string y_distText = GetArchMeasurementFromDistance(y_dist, _imperialDigits);
                        string diag_distText = GetArchMeasurementFromDistance(diag_dist, _imperialDigits);

                        string x_distTextMetric = GetMetricMeasurementFromDistance(x_dist, _metricDigits);
                        string y_distTextMetric = GetMetricMeasurementFromDistance(y_dist, _metricDigits);
                        string diag_distTextMetric = GetMetricMeasurementFromDistance(diag_dist, _metricDigits);

                        // The offsets are unsigned, so signs are added from position. A footing
                        // left of the first one gets a minus on X. Because WPF Y grows downward, a
                        // footing lower on screen (larger Y) gets a minus on Y. A zero offset,
                        // formatted as 0'-0" with a trailing space, stays unsigned.
                        if (foundationPoints[0].X > p_i.X && x_distText != string.Format("0'-0\" "))
                        {
                            x_distText = string.Format("-{0}", x_distText);
                            x_distTextMetric = string.Format("-{0}", x_distTextMetric);
                        }
                        if (foundationPoints[0].Y < p_i.Y && y_distText != string.Format("0'-0\" ")) y_distText = string.Format("-{0}", y_distText);

                        // Each row keeps the raw distances and the formatted imperial text. The
                        // table cells below show only the text.
                        XYD xyd = new XYD
                        {
                            X_Distance = x_dist,
                            Y_Distance = y_dist,
                            Diag_Distance = diag_dist,
                            X_DistanceText = x_distText,
                            Y_DistanceText = y_distText,
                            Diag_DistanceText = diag_distText,
                            Point = p_i,
                        };
                        xydHoles.Add(key, xyd);
                    }
                }
                #endregion GET DATA

                // The FOTTABLE tag identifies this canvas among the panel's children, and the
                // margin places the table at _FootingOrdinateTableMargin.
                Canvas myCanvas = new Canvas()
                {
                    Margin = new Thickness(_FootingOrdinateTableMargin.X, _FootingOrdinateTableMargin.Y, 0.0, 0.0),
                    Tag = "FOTTABLE",
                };

                // mainPanel stacks the title above mainRowPanel, and mainRowPanel lays the column
                // groups side by side.
                StackPanel mainPanel = new StackPanel() { Orientation = Orientation.Vertical, };
                StackPanel mainRowPanel = new StackPanel() { Orientation = Orientation.Horizontal, };

                List<StackPanel> list_XY_DistancesPanels = new List<StackPanel>();
                // A zero row count falls back to the last key, which puts every row in the first
                // range.
                if (FOT_MaxRows == 0)
                {
                    FOT_MaxRows = xydHoles.Last().Key;
                }
                // xydHoles is split into six consecutive key ranges of FOT_MaxRows keys each, one
                // range per column. With FOT_MaxRows 4, part1 holds keys 1–4, part2 holds 5–8,
                // part3 holds 9–12, and so on. Ranges past the last key come out empty.
                var partA = from hole in xydHoles where hole.Key <= FOT_MaxRows select hole;
                Dictionary<int, XYD> part1 = (from xydKey in partA let dict_key = xydKey.Key let value = xydKey.Value select new KeyValuePair<int, XYD>(dict_key, value)).ToDictionary(kv => kv.Key, kv => kv.Value);

                var partB = from hole in xydHoles where hole.Key >= (FOT_MaxRows + 1) && hole.Key <= FOT_MaxRows * 2 select hole;
                Dictionary<int, XYD> part2 = (from xydKey in partB let dict_key = xydKey.Key let value = xydKey.Value select new KeyValuePair<int, XYD>(dict_key, value)).ToDictionary(kv => kv.Key, kv => kv.Value);

                var partC = from hole in xydHoles where hole.Key >= ((FOT_MaxRows * 2) + 1) && hole.Key <= FOT_MaxRows * 3 select hole;
                Dictionary<int, XYD> part3 = (from xydKey in partC let dict_key = xydKey.Key let value = xydKey.Value select new KeyValuePair<int, XYD>(dict_key, value)).ToDictionary(kv => kv.Key, kv => kv.Value);

                var partD = from hole in xydHoles where hole.Key >= ((FOT_MaxRows * 3) + 1) && hole.Key <= FOT_MaxRows * 4 select hole;
                Dictionary<int, XYD> part4 = (from xydKey in partD let dict_key = xydKey.Key let value = xydKey.Value select new KeyValuePair<int, XYD>(dict_key, value)).ToDictionary(kv => kv.Key, kv => kv.Value);

                var partE = from hole in xydHoles where hole.Key >= ((FOT_MaxRows * 4) + 1) && hole.Key <= FOT_MaxRows * 5 select hole;
                Dictionary<int, XYD> part5 = (from xydKey in partE let dict_key = xydKey.Key let value = xydKey.Value select new KeyValuePair<int, XYD>(dict_key, value)).ToDictionary(kv => kv.Key, kv => kv.Value);

                var partF = from hole in xydHoles where hole.Key >= ((FOT_MaxRows * 5) + 1) && hole.Key <= FOT_MaxRows * 6 select hole;
                Dictionary<int, XYD> part6 = (from xydKey in partF let dict_key = xydKey.Key let value = xydKey.Value select new KeyValuePair<int, XYD>(dict_key, value)).ToDictionary(kv => kv.Key, kv => kv.Value);

                // indexCount advances with j and picks which key range fills the current column.
                int indexCount = 1;
                for (int j = 1; j <= columns; j++)
                {
                    StackPanel rowPanel = new StackPanel()
                    {
                        Name = string.Format("Column{0}", j),
                        Orientation = Orientation.Vertical,
                    };
                    if (j != 1) rowPanel.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);

                    // The title box is created once, with the first column's width. Each later
                    // column widens it by adjustableSpace, so with three columns it spans 3 ×
                    // adjustableSpace.
                    if (j == 1)
                    {
                        TextBox textBox3 = new TextBox()
                        {
                            Width = adjustableSpace,
                            Text = FOT_Title,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                            IsHitTestVisible = false,
                            FontSize = footingFontSize,
                            Height = boxHeight,
                            FontWeight = boldWeight,
                            BorderThickness = borderX,
                            Background = brush1,
                        };
                        mainPanel.Children.Add(textBox3);
                    }
                    else
                    {
                        ((TextBox)mainPanel.Children[0]).Width = ((TextBox)mainPanel.Children[0]).Width + adjustableSpace;
                    }

                    #region BUILD 1st PAIR OF COLUMNS
                    // Header row of #, X, Y and DIAG cells. The negative top margin pulls each row
                    // up by cellMargin so its top border overlaps the border above instead of
                    // doubling it.
                    StackPanel stackPanel_ht = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Height = boxHeight,
                        IsHitTestVisible = false,
                        Margin = new Thickness(0.0, -cellMargin, 0.0, 0.0),
                    };

                    TextBox textBox = new TextBox()
                    {
                        Width = numberBoxWidth,
                        Text = "#",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = boldWeight,
                        BorderThickness = borderX,
                        Background = brushX,
                        Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                    };
                    stackPanel_ht.Children.Add(textBox);

                    TextBox textBox1 = new TextBox()
                    {
                        Width = XBoxWidth,
                        Text = "X",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = boldWeight,
                        BorderThickness = borderX,
                        Background = brushX,
                        Margin = new Thickness(-cellMargin, 0.0, 0.0, 0.0),
                    };
                    stackPanel_ht.Children.Add(textBox1);

                    TextBox textBox2 = new TextBox()
                    {
                        Width = YBoxWidth,
                        Text = "Y",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = boldWeight,
                        BorderThickness = borderX,
                        Background = brushX,
                        Margin = new Thickness(-cellMargin, 0.0, 0.0, 0.0),
                    };
                    stackPanel_ht.Children.Add(textBox2);

                    TextBox textBox4 = new TextBox()
                    {
                        Width = DIAGBoxWidth,
                        Text = "DIAG",
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        FontSize = dataFontSize,
                        FontWeight = boldWeight,
                        BorderThickness = borderX,
                        Background = brushX,
                        Margin = new Thickness(-cellMargin, 0.0, 0.0, 0.0),
                    };
                    stackPanel_ht.Children.Add(textBox4);
                    rowPanel.Children.Add(stackPanel_ht);

                    // Columns after the sixth keep this empty dictionary and show only their
                    // header row.
                    var xYDPart = new Dictionary<int, XYD>();
                    if (indexCount == 1) xYDPart = part1; else if (indexCount == 2) xYDPart = part2;
                    else if (indexCount == 3) xYDPart = part3;
                    else if (indexCount == 4) xYDPart = part4;
                    else if (indexCount == 5) xYDPart = part5;
                    else if (indexCount == 6) xYDPart = part6;
                    // Each entry becomes one horizontal row of four cells (key, X text, Y text and
                    // DIAG text), overlapped the same way as the header.
                    foreach (KeyValuePair<int, XYD> xydKeyPair in xYDPart)
                    {
                        StackPanel myStackPanel = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Height = boxHeight,
                            Margin = new Thickness(0.0, -cellMargin, 0.0, 0.0),
                        };

                        // Data cells copy their alignment from the matching header cell and are
                        // read-only. The # cell's tooltip shows the row's X and Y rounded to whole
                        // numbers.
                        TextBox textBox10 = new TextBox()
                        {
                            Width = numberBoxWidth,
                            Text = xydKeyPair.Key.ToString(),
                            HorizontalContentAlignment = textBox.HorizontalContentAlignment,
                            VerticalContentAlignment = textBox.VerticalContentAlignment,
                            IsReadOnly = true,
                            FontSize = dataFontSize,
                            FontWeight = normalWeight,
                            BorderThickness = borderX,
                            Background = brushX,
                            ToolTip = string.Format("{0}, {1}", Math.Round(xydKeyPair.Value.X, 0), Math.Round(xydKeyPair.Value.Y, 0)),
                            Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                        };
                        myStackPanel.Children.Add(textBox10);

                        TextBox textBox11 = new TextBox()
                        {
                            Width = XBoxWidth,
                            Text = xydKeyPair.Value.X_DistanceText,
                            HorizontalContentAlignment = textBox1.HorizontalContentAlignment,
                            VerticalContentAlignment = textBox1.VerticalContentAlignment,
                            IsReadOnly = true,
                            FontSize = dataFontSize,
                            FontWeight = normalWeight,
                            BorderThickness = borderX,
                            Margin = new Thickness(-cellMargin, 0.0, 0.0, 0.0),
                        };
                        myStackPanel.Children.Add(textBox11);

                        TextBox textBox12 = new TextBox()
                        {
                            Width = YBoxWidth,
                            Text = xydKeyPair.Value.Y_DistanceText,
                            HorizontalContentAlignment = textBox2.HorizontalContentAlignment,
                            VerticalContentAlignment = textBox2.VerticalContentAlignment,
                            IsReadOnly = true,
                            FontSize = dataFontSize,
                            FontWeight = normalWeight,
                            BorderThickness = borderX,
                            Margin = new Thickness(-cellMargin, 0.0, 0.0, 0.0),
                        };
                        myStackPanel.Children.Add(textBox12);

                        TextBox textBox13 = new TextBox()
                        {
                            Width = DIAGBoxWidth,
                            Text = xydKeyPair.Value.Diag_DistanceText,
                            HorizontalContentAlignment = textBox4.HorizontalContentAlignment,
                            VerticalContentAlignment = textBox4.VerticalContentAlignment,
                            IsReadOnly = true,
                            FontSize = dataFontSize,
                            FontWeight = normalWeight,
                            BorderThickness = borderX,
                            Margin = new Thickness(-cellMargin, 0.0, 0.0, 0.0),
                        };
                        myStackPanel.Children.Add(textBox13);

                        rowPanel.Children.Add(myStackPanel);
                    }
                    list_XY_DistancesPanels.Add(rowPanel);
                    #endregion BUILD 1st PAIR OF COLUMNS
                    indexCount++;
                }

                // Columns are added left to right in the order built. The table reaches the panel
                // only after every cell exists.
                foreach (StackPanel panel in list_XY_DistancesPanels)
                {
                    mainRowPanel.Children.Add(panel);
                }
                mainPanel.Children.Add(mainRowPanel);
                myCanvas.Children.Add(mainPanel);
                designPanel.Children.Add(myCanvas);

                _FOT_TableShown = true;
            }
            else
            {
                // With no footings nothing is drawn, _FOT_TableShown is left as it was, and a beep
                // is the only response.
                System.Console.Beep();
            }
        }

        /// <summary>
        /// Sets _FOT_Shown to false and removes the ordinate table. It then removes every canvas
        /// whose Tag text contains DIM|.
        /// </summary>
        private void Remove_FOT_Table_Canvas(PanelControl2D designPanel)
        {
            _FOT_Shown = false;
            RemoveFOT_Table(DesignPanel);
            List<Canvas> myCanvasList = new List<Canvas>();
            // Matching canvases are gathered first and removed in a second loop, because removing
            // from Children while enumerating it would invalidate the enumerator.
            foreach (var child in designPanel.Children)
            {
                if (child is Canvas && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().Contains("DIM|")) myCanvasList.Add(child as Canvas);
            }
            foreach (var myCanvas in myCanvasList) designPanel.Children.Remove(myCanvas);
        }

        /// <summary>
        /// Draws a number beside each footing, in the same order CreateFOT_Table uses, so each
        /// label matches its table row key. A footing whose type, width, length and depth match
        /// exactly one entry in uniqueFootingTypes also gets that entry's Letter, for example 3A.
        /// With no match, or with several matches, the label shows the bare number.
        /// </summary>
        private void LabelFootings()
        {
            // Children are copied to a list first because the loop adds canvases to
            // DesignPanel.Children. Every Component2D child found adds its own FOOTING_LABELS
            // canvas, holding a label for every footing.
            foreach (var child in DesignPanel.Children.Cast<object>().ToList())
            {
                if (child is Component2D)
                {
                    var myComponent = child as Component2D;
                    Canvas myLabelsCanvas = new Canvas()
                    {
                        Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                        Tag = "FOOTING_LABELS",
                    };

                    var drilledPointList = _FootingPointsList.Where(vt => vt.FootingType == "PostFooting").OrderBy(vt => vt.Point.X);
                    var grilledPointList = _FootingPointsList.Where(vt => vt.FootingType != "PostFooting").OrderBy(vt => vt.Point.X);
                    List<FootingPoint> drilledBuilt = drilledPointList.ToList();
                    List<FootingPoint> grilledBuilt = grilledPointList.ToList();
                    List<FootingPoint> orderedFootings = drilledBuilt.Union(grilledBuilt).ToList();

                    for (int i = 0; i < orderedFootings.Count; i++)
                    {
                        var fp1 = orderedFootings[i];
                        // Type names are compared without regard to case, while width, length and
                        // depth must be exactly equal.
                        var distinctFootings = from footingType in uniqueFootingTypes.Values.Cast<FootingPoint>()
                                               where footingType.FootingType.ToUpper() == fp1.FootingType.ToUpper() && footingType.FootingWidth == fp1.FootingWidth && footingType.FootingLength == fp1.FootingLength && footingType.FootingDepth == fp1.FootingDepth
                                               select footingType;

                        // Each label sits 1.5 units right of and below its footing point, in the
                        // same coordinates as the points.
                        TextBlock FTN_txt = new TextBlock()
                        {
                            Text = string.Format("{0}", (i + 1).ToString()),
                            FontSize = 6.5,
                            FontWeight = FontWeights.Normal,
                            FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                            Margin = new Thickness(fp1.Point.X + 1.5, fp1.Point.Y + 1.5, 0.0, 0.0),
                        };
                        TextBlock newFTN_txt = FTN_txt;

                        // The count is taken from a fresh list, so a type that matches two entries
                        // is left without a letter rather than taking the first one.
                        if (distinctFootings.ToList().Count == 1)
                        {
                            newFTN_txt.Text = string.Format("{0}{1}", (i + 1).ToString(), distinctFootings.First().Letter);
                        }
                        myLabelsCanvas.Children.Add(newFTN_txt);
                    }
                    DesignPanel.Children.Add(myLabelsCanvas);
                }
            }
        }

        /// <summary>
        /// Removes every canvas tagged exactly FOOTING_LABELS, so labels added for several
        /// components all go at once. Any exception during the scan or the removal is swallowed,
        /// and the panel is left as it stands.
        /// </summary>
        private void RemoveFootingLabelsCanvas()
        {
            try
            {
                List<Canvas> myCanvasList = new List<Canvas>();
                foreach (var child in DesignPanel.Children)
                {
                    if (child is Canvas && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString() == "FOOTING_LABELS") myCanvasList.Add(child as Canvas);
                }
                foreach (var myCanvas in myCanvasList)
                {
                    DesignPanel.Children.Remove(myCanvas);
                }
            }
            catch
            {
                //do nothing
            }
        }
    }
}
