/*
 * Builds the mount ordinate table on the output tab: a grid of footing points, each with X, Y and
 * diagonal distances measured from one chosen reference footing. CreateMOT_Table takes the
 * reference from the clicked button's XYD tag and settles the row and column counts, writing them
 * back to MOT_RowsTb and MOT_ColumnsTb. It then orders the footings, turns each offset into
 * imperial, inch or metric text, and lays the rows out in side-by-side column panels on a tagged
 * canvas. Each row number is a button wired to HOLE_Btn_Click, which clears the current table and
 * its overlays and rebuilds it around the clicked point. Remove_FOT_Table_Canvas clears the table
 * and the dimension canvases and resets _MOT_Shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Pen = System.Windows.Media.Pen;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Draws the table around the footing whose point is held in sender.Tag. The column and row
        /// counts arrive as text from the text boxes and are normalised before any layout happens.
        /// After drawing, _MOT_TableShown is set so other code can tell the table is on the panel.
        /// </summary>
        private void CreateMOT_Table(Button sender, PanelControl2D designPanel, double dataFontSize, string Columns, string MaxRows, bool showInches)
        {
            // Only a button tagged with an XYD can act as the reference; for any other sender
            // nothing is drawn and the text boxes are left unchanged.
            if (sender.Tag != null && sender.Tag is XYD)
            {
                // Convert.ToInt32 throws on text that is not a whole number, so the column box
                // must hold digits when this runs.
                var InputColumns = Convert.ToInt32(Columns);
                // A row count of "0" means "fit everything in one column": the row limit becomes
                // the total number of footings, and the box is updated to show it.
                if (MaxRows == "0")
                {
                    MaxRows = _FootingPointsList.Count().ToString();
                    MOT_RowsTb.Text = _FootingPointsList.Count().ToString();
                }

                var FOT_MaxRows = Convert.ToInt32(MaxRows);

                var totalPointsToDisplay = _FootingPointsList.Count();
                // Rows is the fewest rows that fit every point into the requested columns. For
                // example, 23 points in 3 columns gives Ceiling(23 / 3.0) = 8.
                var Rows = Math.Ceiling(Convert.ToDouble(totalPointsToDisplay) / InputColumns);

                // A row limit that is too small to hold all points is raised to the computed
                // count. With the 23-point, 3-column example and a limit of 5, the limit becomes
                // 8.
                if (Rows > FOT_MaxRows)
                {
                    MOT_RowsTb.Text = Rows.ToString();
                    MaxRows = Rows.ToString();
                    FOT_MaxRows = Convert.ToInt32(MaxRows);
                }

                // With more than one column, or more than 60 rows, GetTableRowsAndColumns
                // overwrites both counts through its out parameters, so the values computed above
                // are replaced.
                if (InputColumns > 1 || FOT_MaxRows > 60)
                    GetTableRowsAndColumns(out InputColumns, out FOT_MaxRows);

                // The final counts are written back to the boxes, because HOLE_Btn_Click rebuilds
                // the table from the text of these boxes.
                MOT_ColumnsTb.Text = InputColumns.ToString();
                MOT_RowsTb.Text = FOT_MaxRows.ToString();

                if (_FootingPointsList.Count > 0)
                {
                    var xyd = sender.Tag as XYD;

                    // The footing detail table is drawn first, on OT_DesignPanel, each time this
                    // table is built.
                    CreateFootingDetail_Table(xyd, OT_DesignPanel, dataFontSize);

                    // The title font is half a point larger than the data font. All cell sizes
                    // scale with dataFontSize, so the whole table grows or shrinks together.
                    var Font_Size = dataFontSize + 0.5;

                    // dividerSpacing serves as each cell's border thickness and as the negative
                    // margin that overlaps neighbouring cells. Adjacent borders therefore merge
                    // into one line instead of doubling.
                    var dividerSpacing = dataFontSize / 7;
                    var tbHeight = dataFontSize * 2;

                    var firstColumnValueWidth = dataFontSize * 3;
                    var secondColumnValueWidth = dataFontSize * 4.8;
                    var thirdColumnValueWidth = dataFontSize * 4.8;
                    var fourthColumnValueWidth = dataFontSize * 4.8;

                    // The four cell widths are summed, less three overlaps, because the X, Y and
                    // DIAG cells each slide left by dividerSpacing. At dataFontSize 7 that is 21 +
                    // 33.6 × 3 − 3 × 1 = 118.8.
                    double TABLE_Width = firstColumnValueWidth + secondColumnValueWidth + thirdColumnValueWidth + fourthColumnValueWidth - dividerSpacing * 3;

                    var tbBackgroundColor = Brushes.LightGray;
                    var tbForegroundColor = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                    // Despite its name, tbMargin is applied as BorderThickness on every cell and
                    // is never used as a margin.
                    var tbMargin = new Thickness(dividerSpacing);
                    var colNormalFontWeight = FontWeights.Normal;
                    var colBoldFontWeight = FontWeights.Bold;

                    var holeStartingPoint = _FootingPointsList.First().Point;

                    var finalHoleCollection = new Dictionary<int, XYD>();
                    var sortedPoints = new List<Point>();
                    var holeCollection = new List<Point>();
                    var sortedFootings = new List<FootingPoint>();
                    var postFootings = new List<FootingPoint>();
                    var nonPostFootings = new List<FootingPoint>();
                    var currentFooting = new FootingPoint();
                    // Finds the footing at the reference point. If none matches, currentFooting
                    // keeps the freshly constructed FootingPoint.
                    foreach (var footingPoint in _FootingPointsList)
                    {
                        if (footingPoint.Point == xyd.Point)
                        {
                            currentFooting = footingPoint;
                            break;
                        }
                    }

                    // Post footings are matched on FootingType case-insensitively, leave out the
                    // reference point, and are ordered left to right by X.
                    var posts = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() == "POSTFOOTING" && vt.Point != xyd.Point).OrderBy(vt => vt.Point.X);
                    postFootings = posts.ToList();

                    // All other footing types, again without the reference point, are ordered by X
                    // and placed after the posts.
                    var nonposts = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() != "POSTFOOTING" && vt.Point != xyd.Point).OrderBy(vt => vt.Point.X);
                    nonPostFootings = nonposts.ToList();
                    // The order is fixed here: reference first, then posts, then the rest. That
                    // makes the reference row 1. Union also drops any entry that compares equal to
                    // one already taken.
                    sortedFootings = new List<FootingPoint>(new List<FootingPoint>() { currentFooting }.Union(postFootings).Union(nonPostFootings));

                    // holeCollection is the ordered point list. Its index + 1 becomes the row
                    // number shown in the table.
                    foreach (var footing in sortedFootings)
                    {
                        holeCollection.Add(footing.Point);
                    }

                    var removeDuplicates = true;

                    if (removeDuplicates)
                    {
                        var dict = new Dictionary<double, Point>();
                        foreach (var p in holeCollection)
                        {
                            if (!dict.ContainsKey(p.X))
                            {
                                dict.Add(p.X, p);//store first point with unique X coordinate
                                sortedPoints.Add(p); //this will be our list of sorted points
                            }
                            else
                            {
                                sortedPoints.Add(p);
                                //if the current point has lesser Y coordinate than the currently stored value, it becomes new value for this X key
                                if (dict[p.X].Y > p.Y) dict[p.X] = p;
                            }
                        }
                    }

                    var minY = 10000.0;
                    var maxY = 00.0;
                    foreach (var p in holeCollection)
                    {
                        if (p.Y <= minY) minY = p.Y;
                        if (p.Y >= maxY) maxY = p.Y;
                    }

                    // Rows are built only when there is more than the reference point; with a
                    // single point finalHoleCollection stays empty.
                    if (holeCollection.Count > 1)
                    {
                        for (var i = 0; i < holeCollection.Count; i++)
                        {
                            // Every row is measured from holeCollection[0], the reference footing,
                            // so row 1 always measures zero in all three directions.
                            var startingPoint = holeCollection[0];
                            var currentPoint = holeCollection[i];
                            var rowNumber = Convert.ToInt32(i + 1);
                            // Keeping the reference Y for both ends makes this a purely horizontal
                            // distance. The next call keeps the reference X to get a purely
                            // vertical one. Both are scaled by _SketchScale.
                            var distanceX = GetDistance(startingPoint.X, startingPoint.Y, currentPoint.X, startingPoint.Y, _SketchScale);
                            var distanceY = GetDistance(startingPoint.X, startingPoint.Y, startingPoint.X, currentPoint.Y, _SketchScale);
                            // The diagonal uses the point-to-point overload and is the
                            // straight-line distance between the two points.
                            var distanceDiag = GetDistance(startingPoint, currentPoint);
                            var measurementX = GetArchMeasurementFromDistance(distanceX, _imperialDigits);
                            var measurementY = GetArchMeasurementFromDistance(distanceY, _imperialDigits);
                            var measurementDiag = GetArchMeasurementFromDistance(distanceDiag, _imperialDigits);
                            var measurementInchesX = GetInchesFromDistance(distanceX, _imperialDigits);
                            var measurementInchesY = GetInchesFromDistance(distanceY, _imperialDigits);
                            var measurementInchesDiag = GetInchesFromDistance(distanceDiag, _imperialDigits);
                            var measurementmX = GetMetricMeasurementFromDistance(distanceX, _metricDigits);
                            var measurementmY = GetMetricMeasurementFromDistance(distanceY, _metricDigits);
                            var measurementmDiag = GetMetricMeasurementFromDistance(distanceDiag, _metricDigits);

                            // Points left of the reference get a minus sign on both the imperial
                            // and metric X text. A zero-length imperial reading stays unsigned.
                            // The inch text is never signed.
                            if (holeCollection[0].X > currentPoint.X)
                            {
                                if (measurementX != string.Format("0'-0\" "))
                                {
                                    measurementX = string.Format("-{0}", measurementX);
                                    measurementmX = string.Format("-{0}", measurementmX);
                                }
                            }

                            // Points with a greater Y than the reference get a minus sign on the Y
                            // text, under the same zero-reading rule. For example, reference
                            // (100,200) and point (40,260) give negative X and negative Y.
                            if (holeCollection[0].Y < currentPoint.Y)
                            {
                                if (measurementY != string.Format("0'-0\" "))
                                {
                                    measurementY = string.Format("-{0}", measurementY);
                                    measurementmY = string.Format("-{0}", measurementmY);
                                }
                            }

                            // Every unit variant is stored, so the display loop below can choose
                            // among arch, inch and metric text without recomputing distances.
                            var holeData = new XYD
                            {
                                X_Distance = distanceX,
                                Y_Distance = distanceY,
                                Diag_Distance = distanceDiag,
                                X_DistanceText = measurementX,
                                Y_DistanceText = measurementY,
                                Diag_DistanceText = measurementDiag,
                                X_Inch_DistanceText = measurementInchesX,
                                Y_Inch_DistanceText = measurementInchesY,
                                Diag_Inch_DistanceText = measurementInchesDiag,
                                X_M_DistanceText = measurementmX,
                                Y_M_DistanceText = measurementmY,
                                Diag_M_DistanceText = measurementmDiag,
                                Point = currentPoint
                            };
                            // Keys run 1 to n in the sorted order. The column buckets below slice
                            // this dictionary by key range.
                            finalHoleCollection.Add(rowNumber, holeData);
                        }
                    }

                    // The Tag "FOTTABLE" identifies this canvas among the panel's children. The
                    // margin places the table at _MountOrdinateTableMargin.
                    var FOT_Canvas = new Canvas()
                    {
                        Margin = new Thickness(_MountOrdinateTableMargin.X, _MountOrdinateTableMargin.Y, 0.0, 0.0),
                        Tag = "FOTTABLE"
                    };

                    // FOT_Holder stacks the title above FOT_Columns, which places the column
                    // panels side by side.
                    var FOT_Holder = new StackPanel()
                    {
                        Orientation = System.Windows.Controls.Orientation.Vertical
                    };

                    var FOT_Columns = new StackPanel()
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal
                    };

                    var FOT_Column_Holders = new List<StackPanel>();

                    if (FOT_MaxRows == 0)
                        FOT_MaxRows = finalHoleCollection.Last().Key;

                    #region First Column
                    // Each bucket takes FOT_MaxRows consecutive row numbers. With FOT_MaxRows = 10
                    // and 23 rows, column 1 gets keys 1–10, column 2 gets 11–20 and column 3 gets
                    // 21–23. Later buckets stay empty.
                    var firstColumnPointCollection = finalHoleCollection.Where(hole => hole.Key <= FOT_MaxRows);

                    var firstColumnHoleCollection = new Dictionary<int, XYD>();
                    foreach (var value in firstColumnPointCollection)
                    {
                        firstColumnHoleCollection.Add(value.Key, value.Value);
                    }
                    #endregion
                    #region Second Column
                    // Second bucket: keys FOT_MaxRows+1 through 2×FOT_MaxRows.
                    var secondColumnPointCollection = finalHoleCollection.Where(hole => hole.Key >= (FOT_MaxRows + 1) && hole.Key <= (FOT_MaxRows * 2));

                    var secondColumnHoleCollection = new Dictionary<int, XYD>();
                    foreach (var value in secondColumnPointCollection)
                    {
                        secondColumnHoleCollection.Add(value.Key, value.Value);
                    }
                    #endregion
                    #region Third Column
                    var thirdColumnPointCollection = finalHoleCollection.Where(hole => hole.Key >= ((FOT_MaxRows * 2) + 1) && hole.Key <= (FOT_MaxRows * 3));

                    var thirdColumnHoleCollection = new Dictionary<int, XYD>();
                    foreach (var value in thirdColumnPointCollection)
                    {
                        thirdColumnHoleCollection.Add(value.Key, value.Value);
                    }
                    #endregion
                    #region Fourth Column
                    var fourthColumnPointCollection = finalHoleCollection.Where(hole => hole.Key >= ((FOT_MaxRows * 3) + 1) && hole.Key <= (FOT_MaxRows * 4));

                    var fourthColumnHoleCollection = new Dictionary<int, XYD>();
                    foreach (var value in fourthColumnPointCollection)
                    {
                        fourthColumnHoleCollection.Add(value.Key, value.Value);
                    }
                    #endregion
                    #region Fifth Column
                    var fifthColumnPointCollection = finalHoleCollection.Where(hole => hole.Key >= ((FOT_MaxRows * 4) + 1) && hole.Key <= (FOT_MaxRows * 5));

                    var fifthColumnHoleCollection = new Dictionary<int, XYD>();
                    foreach (var value in fifthColumnPointCollection)
                    {
                        fifthColumnHoleCollection.Add(value.Key, value.Value);
                    }
                    #endregion
                    #region Sixth Column
                    var sixthColumnPointCollection = finalHoleCollection.Where(hole => hole.Key >= ((FOT_MaxRows * 5) + 1) && hole.Key <= (FOT_MaxRows * 6));

                    var sixthColumnHoleCollection = new Dictionary<int, XYD>();
                    foreach (var value in sixthColumnPointCollection)
                    {
                        sixthColumnHoleCollection.Add(value.Key, value.Value);
                    }
                    #endregion

                    // ColType counts along with x, so column x takes the x-th bucket. Buckets
                    // 1 to 8 are drawn, as many as MaxFOT_Columns allows.
                    var ColType = 1;//this will identify which column is created
                    // One column panel is built per requested column. Each gets its own header
                    // row, and its rows come from the bucket that ColType selects.
                    for (var x = 1; x <= InputColumns; x++)
                    {
                        var COL_Holder = new StackPanel()
                        {
                            Name = string.Format("Column{0}", x),
                            Orientation = System.Windows.Controls.Orientation.Vertical
                        };

                        if (x != 1)
                            COL_Holder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);

                        // The title is created once, sized to one table width. Every later column
                        // widens it by TABLE_Width, so it always spans all the columns drawn.
                        if (x == 1)
                        {
                            var FOT_TB_Title_Holder = new TextBox()
                            {
                                Width = TABLE_Width,
                                Text = FOT_Title,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                IsHitTestVisible = false,
                                FontSize = Font_Size,
                                Height = tbHeight,
                                FontWeight = colBoldFontWeight,
                                BorderThickness = tbMargin,
                                Background = tbBackgroundColor
                            };
                            FOT_Holder.Children.Add(FOT_TB_Title_Holder);
                        }
                        else
                        {
                            (FOT_Holder.Children[0] as TextBox).Width = (FOT_Holder.Children[0] as TextBox).Width + TABLE_Width;
                        }

                        // The header row is pulled up by dividerSpacing so its border overlaps the
                        // title's border.
                        var FOT_Col_Headers = new StackPanel()
                        {
                            Orientation = System.Windows.Controls.Orientation.Horizontal,
                            Height = tbHeight,
                            IsHitTestVisible = false,
                            Margin = new Thickness(0.0, -dividerSpacing, 0.0, 0.0)
                        };

                        var tbCol_Hole_Header = new TextBox()
                        {
                            Width = firstColumnValueWidth,
                            Text = "#",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = colBoldFontWeight,
                            BorderThickness = tbMargin,
                            Background = tbForegroundColor,
                            Margin = new Thickness(0.0, 0.0, 0.0, 0.0)
                        };
                        FOT_Col_Headers.Children.Add(tbCol_Hole_Header);

                        var tbCol_X_Header = new TextBox()
                        {
                            Width = secondColumnValueWidth,
                            Text = string.Format("X"),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = colBoldFontWeight,
                            BorderThickness = tbMargin,
                            Background = tbForegroundColor,
                            Margin = new Thickness(-dividerSpacing, 0.0, 0.0, 0.0)
                        };
                        FOT_Col_Headers.Children.Add(tbCol_X_Header);

                        var tbCol_Y_Header = new TextBox()
                        {
                            Width = thirdColumnValueWidth,
                            Text = string.Format("Y"),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = colBoldFontWeight,
                            BorderThickness = tbMargin,
                            Background = tbForegroundColor,
                            Margin = new Thickness(-dividerSpacing, 0.0, 0.0, 0.0)
                        };
                        FOT_Col_Headers.Children.Add(tbCol_Y_Header);

                        var tbCol_Diag_Header = new TextBox()
                        {
                            Width = fourthColumnValueWidth,
                            Text = string.Format("DIAG"),
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = colBoldFontWeight,
                            BorderThickness = tbMargin,
                            Background = tbForegroundColor,
                            Margin = new Thickness(-dividerSpacing, 0.0, 0.0, 0.0)
                        };
                        FOT_Col_Headers.Children.Add(tbCol_Diag_Header);

                        COL_Holder.Children.Add(FOT_Col_Headers);

                        // A ColType above 8 matches no branch, so that column keeps this empty
                        // dictionary and shows only headers. Buckets 7 and 8 are sliced inline
                        // with the same key-range rule as the others.
                        var holeCollectionAdd = new Dictionary<int, XYD>();
                        if (ColType == 1) holeCollectionAdd = firstColumnHoleCollection;
                        else if (ColType == 2) holeCollectionAdd = secondColumnHoleCollection;
                        else if (ColType == 3) holeCollectionAdd = thirdColumnHoleCollection;
                        else if (ColType == 4) holeCollectionAdd = fourthColumnHoleCollection;
                        else if (ColType == 5) holeCollectionAdd = fifthColumnHoleCollection;
                        else if (ColType == 6) holeCollectionAdd = sixthColumnHoleCollection;
                        else if (ColType == 7) holeCollectionAdd = finalHoleCollection.Where(hole => hole.Key >= ((FOT_MaxRows * 6) + 1) && hole.Key <= (FOT_MaxRows * 7)).ToDictionary(hole => hole.Key, hole => hole.Value);
                        else if (ColType == 8) holeCollectionAdd = finalHoleCollection.Where(hole => hole.Key >= ((FOT_MaxRows * 7) + 1) && hole.Key <= (FOT_MaxRows * 8)).ToDictionary(hole => hole.Key, hole => hole.Value);

                        foreach (var hole in holeCollectionAdd)
                        {
                            // Each row is pulled up by dividerSpacing so its border merges with
                            // the row above.
                            var COL_Row_Holder = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal,
                                Height = tbHeight,
                                Margin = new Thickness(0.0, -dividerSpacing, 0.0, 0.0),
                            };

                            // The row-number cell is a button whose Tag carries that row's XYD.
                            // Clicking it hands the row to HOLE_Btn_Click as the new reference.
                            // The tooltip shows the hole's X and Y rounded to whole numbers.
                            var btnCol_Hole = new Button()
                            {
                                Width = tbCol_Hole_Header.Width,
                                Content = hole.Key.ToString(),
                                HorizontalContentAlignment = tbCol_Hole_Header.HorizontalContentAlignment,
                                VerticalContentAlignment = tbCol_Hole_Header.VerticalContentAlignment,
                                FontSize = dataFontSize,
                                FontWeight = colNormalFontWeight,
                                BorderThickness = tbMargin,
                                BorderBrush = Brushes.DarkGray,
                                Background = tbForegroundColor,
                                ToolTip = string.Format("{0}, {1}", Math.Round(hole.Value.X, 0), Math.Round(hole.Value.Y, 0)),
                                Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                                Tag = hole.Value
                            };
                            btnCol_Hole.Click += HOLE_Btn_Click;
                            COL_Row_Holder.Children.Add(btnCol_Hole);

                            // showInches chooses inch text over the feet-and-inches text. The
                            // metric check that follows overrides either choice when
                            // _MainWindow.MetricUnits is set.
                            var tbCol_X = new TextBox()
                            {
                                Width = tbCol_X_Header.Width,
                                Text = showInches ? hole.Value.X_Inch_DistanceText : hole.Value.X_DistanceText,
                                HorizontalContentAlignment = tbCol_X_Header.HorizontalContentAlignment,
                                VerticalContentAlignment = tbCol_X_Header.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = colNormalFontWeight,
                                BorderThickness = tbMargin,
                                Margin = new Thickness(-dividerSpacing, 0.0, 0.0, 0.0)
                            };

                            // Metric mode takes priority, so the signed metric X text replaces
                            // whichever imperial text was chosen.
                            if (_MainWindow.MetricUnits)
                                tbCol_X.Text = hole.Value.X_M_DistanceText;

                            COL_Row_Holder.Children.Add(tbCol_X);

                            var tbCol_Y = new TextBox()
                            {
                                Width = tbCol_Y_Header.Width,
                                Text = showInches ? hole.Value.Y_Inch_DistanceText : hole.Value.Y_DistanceText,
                                HorizontalContentAlignment = tbCol_Y_Header.HorizontalContentAlignment,
                                VerticalContentAlignment = tbCol_Y_Header.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = colNormalFontWeight,
                                BorderThickness = tbMargin,
                                Margin = new Thickness(-dividerSpacing, 0.0, 0.0, 0.0)
                            };

                            // The same metric override applies to the Y cell.
                            if (_MainWindow.MetricUnits)
                                tbCol_Y.Text = hole.Value.Y_M_DistanceText;

                            COL_Row_Holder.Children.Add(tbCol_Y);

                            var tbCol_Diag = new TextBox()
                            {
                                Width = tbCol_Diag_Header.Width,
                                Text = showInches ? hole.Value.Diag_Inch_DistanceText : hole.Value.Diag_DistanceText,
                                HorizontalContentAlignment = tbCol_Diag_Header.HorizontalContentAlignment,
                                VerticalContentAlignment = tbCol_Diag_Header.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = colNormalFontWeight,
                                BorderThickness = tbMargin,
                                Margin = new Thickness(-dividerSpacing, 0.0, 0.0, 0.0)
                            };
                            // The same metric override applies to the diagonal cell.
                            if (_MainWindow.MetricUnits)
                                tbCol_Diag.Text = hole.Value.Diag_M_DistanceText;

                            COL_Row_Holder.Children.Add(tbCol_Diag);

                            COL_Holder.Children.Add(COL_Row_Holder);
                        }

                        FOT_Column_Holders.Add(COL_Holder);
                        // ColType moves in step with x, so the next column reads the next bucket.
                        ColType += 1;
                    }

                    // The panels are added only after every column is built. Then the
                    // title-plus-columns stack goes onto the canvas, and the canvas onto the
                    // design panel.
                    foreach (var col in FOT_Column_Holders)
                    {
                        FOT_Columns.Children.Add(col);
                    }

                    FOT_Holder.Children.Add(FOT_Columns);
                    FOT_Canvas.Children.Add(FOT_Holder);
                    designPanel.Children.Add(FOT_Canvas);

                    _MOT_TableShown = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the table with the clicked row as the reference point, using the row and column
        /// counts currently in the text boxes.
        /// </summary>
        private void HOLE_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var btn = sender as Button;
                // Row "1" is already the reference, so no button is selected and the rebuild takes
                // the overload that has no sender. Any other row becomes SelectedButton and is
                // passed as the sender, which makes its tagged point the new row 1.
                if (btn.Content.ToString() == "1") SelectedButton = null;
                else SelectedButton = btn;

                var holeSelected = new XYD();
                if (btn.Tag != null && btn.Tag is XYD) holeSelected = btn.Tag as XYD;

                if ((object)holeSelected != (object)new XYD())
                {
                    // The existing table, the detail table, the footing-type list and the labels
                    // canvas are cleared before rebuilding, so the rebuild does not stack new
                    // elements on old ones.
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
        /// Removes the ordinate table and the dimension canvases from the design panel - called internally
        /// </summary>
        /// <param name="designPanel"></param>
        private void Remove_FOT_Table_Canvas(PanelControl2D designPanel)
        {
            // The shown flag is cleared first, then the table itself is removed through
            // RemoveFOT_Table.
            _MOT_Shown = false;
            RemoveFOT_Table(OT_DesignPanel);
            // Matching canvases are collected first and removed afterwards, because removing from
            // designPanel.Children while enumerating it would invalidate the enumerator.
            var removeCol = new System.Collections.Generic.List<Canvas>();
            foreach (var col in designPanel.Children)
            {
                // Only canvases whose Tag text contains "DIM|" are removed; untagged canvases and
                // all other children stay.
                if (col is Canvas && (col as Canvas).Tag != null && (col as Canvas).Tag.ToString().Contains("DIM|")) removeCol.Add(col as Canvas);
            }

            foreach (var rc in removeCol) designPanel.Children.Remove(rc);
        }
    }
}
