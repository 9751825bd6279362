/*
 * Builds the footing offset table. Every footing point of every component in
 * _FootingPointsDictionary gets a number, and its X, Y and diagonal offsets are measured from the
 * first point of the first component. The results are laid out as a multi-column WPF grid on a
 * Canvas. Row and column counts are settled first from the caller's values, the total point count
 * and GetTableRowsAndColumns. The mount locations table is built before any row, so its row count
 * can place this table below it. Hole data is also stored in _FootingHoleDictionary, and when a
 * table is drawn its canvas is kept in MOT_Table_Canvas and _MLT_TableShown is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D
    {
        #region MAKE FOOTING OFFSET TABLE
        /// <summary>
        /// Columns is the requested column count and MaxRows the requested rows per column, where
        /// zero means one column long enough for every point. showInches picks plain-inch text over
        /// feet-inch text when metric units are off. A margin of all zeros falls back to the stored
        /// or computed position. With no footing points nothing is drawn, though the row and column
        /// text boxes are still updated.
        /// </summary>
        private void CreateMOT_Table(PanelControl2D designPanel, double dataFontSize, int Columns, int MaxRows, bool showInches, Thickness margin)
        {
            int MLT_Row_Count = 0;
            // Despite its name, MOT_Row_Count holds the column count for the whole method.
            int MOT_Row_Count = System.Convert.ToInt32(Columns);

            Point topLeft = new Point(0, 0);
            Component2D mainComponent = null;

            // Cleared before rebuilding, so only components handled in this pass have entries
            // afterwards.
            _FootingHoleDictionary.Clear();

            int totalMountCount = 0;
            foreach (KeyValuePair<Component2D, List<FootingPoint>> kvp in _FootingPointsDictionary)
            {
                // Counts the raw footing lists before Union can merge any equal entries, so the
                // table is sized from the full lists.
                totalMountCount += kvp.Value.Count();
            }

            // A MaxRows of zero means one column that fits everything: with 10 points it becomes
            // 10 and the rows box shows 10.
            if (MaxRows == 0)
            {
                MaxRows = totalMountCount;
                MOT_RowsTb.Text = totalMountCount.ToString();
            }


            int MRows = System.Convert.ToInt32(MaxRows);
            int totalHoles = totalMountCount;
            // Rows are raised to the minimum that fits every point in the requested columns, never
            // lowered. With 10 points, 3 columns and MaxRows 2, ceil(10/3) = 4 replaces 2; with
            // MaxRows 5 it stays 5.
            double newRows = System.Math.Ceiling(System.Convert.ToDouble(totalHoles) / MOT_Row_Count);
            if (newRows > (double)MRows)
            {
                MOT_RowsTb.Text = newRows.ToString();
                MaxRows = System.Convert.ToInt32(newRows);
                MRows = System.Convert.ToInt32(MaxRows);
            }


            // With more than one column or more than 60 rows, GetTableRowsAndColumns supplies both
            // counts and replaces those just computed; the text boxes are then synced to the final
            // values.
            if (MOT_Row_Count > 1 || MRows > 60) GetTableRowsAndColumns(out MOT_Row_Count, out MRows);

            MOT_ColumnsTb.Text = MOT_Row_Count.ToString();
            MOT_RowsTb.Text = MRows.ToString();

            if (totalMountCount > 0)
            {
                // The mount locations table is built first; its row count places this table below
                // it and is stored in MLT_Items_Count at the end.
                MLT_Row_Count = CreateMountLocationsTable(new XYD(), SitePlan2D, dataFontSize, TopViewSiteInformation.Instance.MLTMargin);

                // rowOddBg fills the title box; rowEvenBg fills the header cells and every hole
                // button.
                Brush rowOddBg = Brushes.LightGray;
                Brush rowEvenBg = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                Brush ftHeaderBg = ColorHelper.GetBrushFromHexString("#FF95EBEE");

                // All sizes scale from dataFontSize. At size 7, padding mtp is 1, rows are 14
                // high, the # column is 21 wide and each value column is 33.6 wide, or 40.6 in
                // metric units.
                double FT_FontSize = dataFontSize + .5;
                double mtp = dataFontSize / 7;
                double rowHeight = dataFontSize * 2;
                double ftWidth = dataFontSize * 3;
                double holeWidth = dataFontSize * 4.8;
                double XWidth = dataFontSize * 4.8;
                double YWidth = dataFontSize * 4.8;
                Thickness matchPadding = new Thickness(mtp);
                FontWeight rowFW = FontWeights.Normal;
                FontWeight headerFW = FontWeights.Bold;

                if (_MainWindow.MetricUnits)
                {
                    holeWidth = dataFontSize * 5.8;
                    XWidth = dataFontSize * 5.8;
                    YWidth = dataFontSize * 5.8;
                }
                // The title width spans one column of four cells, each cell after the first pulled
                // left by mtp so borders overlap: at size 7 this is 21 + 3 × 33.6 − 3 = 118.8.
                // holeWidth stands in for the DIAG cell's XWidth, and the two factors are equal.
                double headerWidth = ftWidth + holeWidth + XWidth + YWidth - mtp * 3;

                // mountPoints is shared by every component, so hole numbers keep counting up
                // across components and it ends up holding every hole.
                Dictionary<int, XYD> mountPoints = new Dictionary<int, XYD>();
                List<Point> duplicatePoints = new List<Point>();

                // The default position comes from the stored _MountOrdinateTableMargin.
                MOT_Margin = new Thickness(_MountOrdinateTableMargin.X, _MountOrdinateTableMargin.Y, 0, 0);
                // With no saved margin, the table is placed 40 right of TR and 20 down per
                // mount-location row; for example, 5 rows put it 100 below TR.Y. The stored
                // position is then read from the canvas currently in MOT_Table_Canvas, before that
                // field is replaced at the end.
                if (TopViewSiteInformation.Instance.MOTMargin == new Thickness(0))
                {
                    MLT_Items_Count = MLT_Row_Count;
                    int newHeight = MLT_Items_Count * 20;
                    MOT_Margin = new Thickness(TR.X + 40, TR.Y + newHeight, 0, 0);
                    _MountOrdinateTableMargin = new Point(MOT_Table_Canvas.Margin.Left, MOT_Table_Canvas.Margin.Top);
                }
                // A caller's non-zero margin wins over MOT_Margin; the tag marks this canvas as
                // the offset table.
                var table = new Canvas
                {
                    Margin = margin == new Thickness(0, 0, 0, 0) ? MOT_Margin : margin,
                    Tag = "MOT_TABLE"
                };

                // mLoadOrder is 1 only for the first component, which supplies the origin that
                // every offset is measured from.
                int mLoadOrder=0;
                foreach (KeyValuePair<Component2D, List<FootingPoint>> kvp in _FootingPointsDictionary)
                {
                    mLoadOrder++;

                    // Post footings are numbered first, then all other footing types, each group
                    // left to right by X. Union also drops any footing that compares equal to one
                    // already taken.
                    var vertPoints = kvp.Value.ToList().Where(vt => vt.FootingType == "PostFooting")
                        .OrderBy(vt => vt.Point.X);
                    var crossPoints = kvp.Value.ToList().Where(vt => vt.FootingType != "PostFooting")
                        .OrderBy(vt => vt.Point.X);
                    var items = vertPoints.Union(crossPoints).ToList();
                    var points = new List<Point>();
                    foreach (var item in items)
                    {
                        points.Add(item.Point);
                    }

                    var FilterDuplicates = true;
                    if (FilterDuplicates)
                    {
                        Dictionary<double, Point> dbv = new Dictionary<double, Point>();
                        foreach (Point pt1 in points)
                        {
                            if (!dbv.ContainsKey(pt1.X))
                            {
                                dbv.Add(pt1.X, pt1);
                                duplicatePoints.Add(pt1);
                            }
                            else
                            {
                                duplicatePoints.Add(pt1);
                                if (dbv[pt1.X].Y > pt1.Y) dbv[pt1.X] = pt1;
                            }
                        }
                    }

                    double minY = 10000, maxY = 0;
                    // Numbering resumes after the last key already in mountPoints, so the first
                    // component starts at 1 and each later one continues from there.
                    var lastKey = mountPoints.Keys.Count > 0 ? mountPoints.Keys.Last() : 0;

                    foreach (Point ptX in points)
                    {
                        if (ptX.Y <= minY) minY = ptX.Y;
                        if (ptX.Y >= maxY) maxY = ptX.Y;
                    }

                    if (points.Count >= 1)
                    {
                        for (int i = 0; i < points.Count; i++)
                        {
                            // On the first component the origin is its first point, the leftmost
                            // post footing when it has any. It is reassigned on every pass of this
                            // loop, but always to the same value.
                            if (mLoadOrder == 1)
                            {
                                topLeft = points[0];
                                mainComponent = kvp.Key;
                            }

                            // Both origin and hole are converted into SitePlan2D coordinates, so
                            // points from different components are measured in one space.
                            Point p1 = GetPointRelativeToSitePlan2D(topLeft, mainComponent);
                            Point p2 = GetPointRelativeToSitePlan2D(points[i],kvp.Key);
                            Point lp = points[i];


                            // Keys stay unique because each new number is one past the previous,
                            // so the Add below never meets a duplicate.
                            int holeNumber = lastKey + 1;
                            lastKey = holeNumber;

                            // The X distance measures only the horizontal leg, with Y held at
                            // p1.Y, and the Y distance only the vertical leg; both are scaled by
                            // _SketchScale, while the diagonal uses the two-point overload.
                            double xdist1 = GetDistance(p1.X, p1.Y, p2.X, p1.Y, _SketchScale);
                            double ydist1 = GetDistance(p1.X, p1.Y, p1.X, p2.Y, _SketchScale);
                            double diag1 = GetDistance(p1, p2);

                            // Each distance is formatted three ways, feet-inch, plain inches and
                            // metric, and all three are stored, so the display choice below needs
                            // no new measuring.
                            string xdist1Imp = GetArchMeasurementFromDistance(xdist1, _imperialDigits);
                            string ydist1Imp = GetArchMeasurementFromDistance(ydist1, _imperialDigits);
                            string diag1Imp = GetArchMeasurementFromDistance(diag1, _imperialDigits);

                            string xdist1InchText = GetInchesFromDistance(xdist1, _imperialDigits);
                            string ydist1InchText = GetInchesFromDistance(ydist1, _imperialDigits);
                            string diag1InchText = GetInchesFromDistance(diag1, _imperialDigits);

                            string xdist1MetText = GetMetricMeasurementFromDistance(xdist1, _metricDigits);
                            string ydist1MetText = GetMetricMeasurementFromDistance(ydist1, _metricDigits);
                            string diag1MetText = GetMetricMeasurementFromDistance(diag1, _metricDigits);

                            // A hole left of the origin gets a negative X and one below it
                            // (greater screen Y) a negative Y. For example, origin (100, 50) and
                            // hole (80, 70) make both negative. A zero feet-inch reading stays
                            // unsigned, and the inch texts are never signed.
                            if (p1.X > p2.X && xdist1Imp != $"0'-0\" ")
                            {
                                xdist1Imp = $"-{xdist1Imp}";
                                xdist1MetText = $"-{xdist1MetText}";
                            }
                            if (p1.Y < p2.Y && ydist1Imp != $"0'-0\" ")
                            {
                                ydist1Imp = $"-{ydist1Imp}";
                                ydist1MetText = $"-{ydist1MetText}";
                            }
                            // Point keeps the site-plan position and LocalPoint the component's
                            // own coordinates, which the tooltip shows later.
                            XYD xy1 = new XYD
                            {
                                HoleNumber = holeNumber,
                                X_Distance = xdist1,
                                Y_Distance = ydist1,
                                Diag_Distance = diag1,

                                X_DistanceText = xdist1Imp,
                                Y_DistanceText = ydist1Imp,
                                Diag_DistanceText = diag1Imp,

                                X_Inch_DistanceText = xdist1InchText,
                                Y_Inch_DistanceText = ydist1InchText,
                                Diag_Inch_DistanceText = diag1InchText,

                                X_M_DistanceText = xdist1MetText,
                                Y_M_DistanceText = ydist1MetText,
                                Diag_M_DistanceText = diag1MetText,

                                Point = p2,
                                LocalPoint = lp,
                                Structure2D = kvp.Key
                            };
                            mountPoints.Add(holeNumber, xy1);
                        }
                    }

                    // Every component is mapped to the same mountPoints object, so each entry ends
                    // up listing the holes of all components, not only its own.
                    if (_FootingHoleDictionary.ContainsKey(kvp.Key) == false)
                    {
                        _FootingHoleDictionary.Add(kvp.Key, mountPoints);
                    }
                    else
                    {
                        _FootingHoleDictionary[kvp.Key] = mountPoints;
                    }

                    // Each component adds its own title-plus-columns block to the canvas. Because
                    // mountPoints accumulates, each block draws from every hole numbered so far.
                    var table_SP = new StackPanel
                    {
                        Orientation = Orientation.Vertical
                    };
                    var row_SP = new StackPanel
                    {
                        Orientation = Orientation.Horizontal
                    };
                    var cols = new List<StackPanel>();

                    // If GetTableRowsAndColumns left zero rows, the row count falls back to the
                    // key of the last hole in mountPoints, which puts every hole in column one.
                    if (MRows == 0)
                    {
                        MRows = mountPoints.Last().Key;
                    }

                    // Column 1 takes holes 1 to MRows. Column n takes holes (n−1)·MRows+1 to
                    // n·MRows. For example, with MRows = 7, column 2 holds holes 8–14. Only eight
                    // columns are mapped; any column after the eighth gets no holes.
                    var col1Holes = GetColumnHoles(mountPoints, 1, MRows);
                    var col2Holes = GetColumnHoles(mountPoints, MRows + 1, MRows * 2);
                    var col3Holes = GetColumnHoles(mountPoints, (MRows * 2) + 1, MRows * 3);
                    var col4Holes = GetColumnHoles(mountPoints, (MRows * 3) + 1, MRows * 4);
                    var col5Holes = GetColumnHoles(mountPoints, (MRows * 4) + 1, MRows * 5);
                    var col6Holes = GetColumnHoles(mountPoints, (MRows * 5) + 1, MRows * 6);
                    var col7Holes = GetColumnHoles(mountPoints, (MRows * 6) + 1, MRows * 7);
                    var col8Holes = GetColumnHoles(mountPoints, (MRows * 7) + 1, MRows * 8);

                    int colCount = 1;
                    // Builds one vertical stack per column; colCount always equals c, so column c
                    // shows the c-th hole range.
                    for (int c = 1; c <= MOT_Row_Count; c++)
                    {
                        var FOT_Column_StackPanel = new StackPanel
                        {
                            Name = $"Column{c}",
                            Orientation = Orientation.Vertical
                        };

                        // Only the first column adds the title box; each later column widens it by
                        // headerWidth so it spans the whole row. At size 7, three columns give
                        // 356.4.
                        if (c == 1)
                        {
                            var FOT_Title_Label = new TextBox
                            {
                                Width = headerWidth,
                                Text = FOT_Title,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                IsHitTestVisible = false,
                                FontSize = FT_FontSize,
                                Height = rowHeight,
                                FontWeight = headerFW,
                                BorderThickness = matchPadding,
                                Background = rowOddBg
                            };

                            table_SP.Children.Add(FOT_Title_Label);
                        }
                        else
                        {
                            ((TextBox)table_SP.Children[0]).Width = ((TextBox)table_SP.Children[0]).Width + headerWidth;
                        }

                        // Header and data rows use a top margin of −mtp, so each row's border
                        // overlaps the one above.
                        var FOT_Header_StackPanel = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Height = rowHeight,
                            IsHitTestVisible = false,
                            Margin = new Thickness(0, -mtp, 0, 0)
                        };

                        // Header cells sit in a panel with hit testing off, so the mouse cannot
                        // reach them even though they are TextBoxes.
                        var holeLabel = new TextBox
                        {
                            Width = ftWidth,
                            Text = "#",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFW,
                            BorderThickness = matchPadding,
                            Background = rowEvenBg,
                            Margin = new Thickness(0, 0, 0, 0)
                        };

                        // Each cell after the first shifts left by mtp to share a border with its
                        // neighbor, which is why headerWidth subtracts 3 × mtp.
                        var XLabel = new TextBox
                        {
                            Width = XWidth,
                            Text = "X",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFW,
                            BorderThickness = matchPadding,
                            Background = rowEvenBg,
                            Margin = new Thickness(-mtp, 0, 0, 0)
                        };

                        var YLabel = new TextBox
                        {
                            Width = YWidth,
                            Text = "Y",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFW,
                            BorderThickness = matchPadding,
                            Background = rowEvenBg,
                            Margin = new Thickness(-mtp, 0, 0, 0)
                        };

                        var DiagLabel = new TextBox
                        {
                            Width = XWidth,
                            Text = "DIAG",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFW,
                            BorderThickness = matchPadding,
                            Background = rowEvenBg,
                            Margin = new Thickness(-mtp, 0, 0, 0)
                        };

                        FOT_Header_StackPanel.Children.Add(holeLabel);
                        FOT_Header_StackPanel.Children.Add(XLabel);
                        FOT_Header_StackPanel.Children.Add(YLabel);
                        FOT_Header_StackPanel.Children.Add(DiagLabel);

                        FOT_Column_StackPanel.Children.Add(FOT_Header_StackPanel);

                        var holesInColumn = new Dictionary<int, XYD>();
                        // Columns beyond the eighth keep the empty dictionary and show only a
                        // header.
                        switch (colCount)
                        {
                            case 1:
                                holesInColumn = col1Holes;
                                break;
                            case 2:
                                holesInColumn = col2Holes;
                                break;
                            case 3:
                                holesInColumn = col3Holes;
                                break;
                            case 4:
                                holesInColumn = col4Holes;
                                break;
                            case 5:
                                holesInColumn = col5Holes;
                                break;
                            case 6:
                                holesInColumn = col6Holes;
                                break;
                            case 7:
                                holesInColumn = col7Holes;
                                break;
                            case 8:
                                holesInColumn = col8Holes;
                                break;
                        }

                        var lastPointName = string.Empty;
                        var rowBg = rowEvenBg;
                        // Each hole becomes one row: a clickable number followed by read-only X, Y
                        // and DIAG text.
                        foreach (KeyValuePair<int, XYD> hx in holesInColumn)
                        {
                            var FOT_Row_StackPanel = new StackPanel
                            {
                                Orientation = Orientation.Horizontal,
                                Height = rowHeight,
                                Margin = new Thickness(0, -mtp, 0, 0)
                            };
                            if (hx.Value.Structure2D != null && hx.Value.Structure2D.Name != lastPointName)
                            {
                                lastPointName = hx.Value.Structure2D.Name;
                            }
                            // The tooltip shows the rounded X and Y, then the rounded local
                            // coordinates in brackets, then the structure name.
                            var xPos = Math.Round(hx.Value.LocalPoint.X, 0);
                            var yPos = Math.Round(hx.Value.LocalPoint.Y, 0);

                            var xDist = Math.Round(hx.Value.X, 0);
                            var yDist = Math.Round(hx.Value.Y, 0);
                            
                            // Tag carries the hole's XYD, and HOLE_Btn_Click is attached to every
                            // hole button.
                            var holeNum = new Button
                            {
                                Width = holeLabel.Width,
                                Content = hx.Key.ToString(),
                                HorizontalContentAlignment = holeLabel.HorizontalContentAlignment,
                                VerticalContentAlignment = holeLabel.VerticalContentAlignment,
                                FontSize = dataFontSize,
                                FontWeight = rowFW,
                                BorderThickness = matchPadding,
                                BorderBrush = Brushes.DarkGray,
                                Background = rowBg,
                                ToolTip = $"{xDist}, {yDist} [{xPos}, {yPos}] - {hx.Value.Structure2D.Name}",
                                Margin = new Thickness(0, 0, 0, 0),
                                Tag = hx.Value
                            };
                            holeNum.Click += HOLE_Btn_Click;

                            FOT_Row_StackPanel.Children.Add(holeNum);

                            // Metric units override the text afterwards; otherwise showInches
                            // picks plain inches over feet-and-inches. The same rule repeats for
                            // the Y and DIAG cells.
                            var xPos1 = new TextBox
                            {
                                Width = XLabel.Width,
                                Text = showInches ? hx.Value.X_Inch_DistanceText : hx.Value.X_DistanceText,
                                HorizontalContentAlignment = XLabel.HorizontalContentAlignment,
                                VerticalContentAlignment = XLabel.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = rowFW,
                                BorderThickness = matchPadding,
                                Margin = new Thickness(-mtp, 0, 0, 0)
                            };
                            if(_MainWindow.MetricUnits) xPos1.Text = hx.Value.X_M_DistanceText;
                            FOT_Row_StackPanel.Children.Add(xPos1);

                            var yPos1 = new TextBox
                            {
                                Width = YLabel.Width,
                                Text = showInches ? hx.Value.Y_Inch_DistanceText : hx.Value.Y_DistanceText,
                                HorizontalContentAlignment = YLabel.HorizontalContentAlignment,
                                VerticalContentAlignment = YLabel.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = rowFW,
                                BorderThickness = matchPadding,
                                Margin = new Thickness(-mtp, 0, 0, 0)
                            };
                            if (_MainWindow.MetricUnits) yPos1.Text = hx.Value.Y_M_DistanceText;
                            FOT_Row_StackPanel.Children.Add(yPos1);

                            var diagPos1 = new TextBox
                            {
                                Width = DiagLabel.Width,
                                Text = showInches ? hx.Value.Diag_Inch_DistanceText : hx.Value.Diag_DistanceText,
                                HorizontalContentAlignment = DiagLabel.HorizontalContentAlignment,
                                VerticalContentAlignment = DiagLabel.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = rowFW,
                                BorderThickness = matchPadding,
                                Margin = new Thickness(-mtp, 0, 0, 0)
                            };
                            if (_MainWindow.MetricUnits) diagPos1.Text = hx.Value.Diag_M_DistanceText;
                            FOT_Row_StackPanel.Children.Add(diagPos1);

                            FOT_Column_StackPanel.Children.Add(FOT_Row_StackPanel);
                        }

                        cols.Add(FOT_Column_StackPanel);
                        colCount++;
                    }

                    // Columns sit side by side in row_SP, which goes under the title in table_SP.
                    foreach (var stackPanel in cols)
                    {
                        row_SP.Children.Add(stackPanel);
                    }

                    table_SP.Children.Add(row_SP);
                    table.Children.Add(table_SP);
                }

                // The canvas joins the design panel and is kept in MOT_Table_Canvas, whose margin
                // a later call may read as the stored position.
                designPanel.Children.Add(table);
                MOT_Table_Canvas = table;
                MLT_Items_Count = MLT_Row_Count;
                // Only reached when there were footing points; with none, no table is added and
                // this flag keeps its previous value.
                _MLT_TableShown = true;
            }

        }

        #endregion
    }
}
