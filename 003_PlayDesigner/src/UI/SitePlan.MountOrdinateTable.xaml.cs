/*
 * Builds the mount ordinate table for the site plan. CreateMOT_Table counts footing holes, settles
 * how many rows and columns to use, and numbers every footing point across all components from one
 * reference point. It then lays the results out as a canvas of header and data cells and adds it
 * to the design panel. Each hole's X, Y and diagonal offsets are stored in an XYD, which is kept
 * in _FootingHoleDictionary and attached to the hole's row button. The shared _ShowXYto0 flag
 * decides whether offsets run from the reference to the hole or back; OrdinateSettingBtn_Click
 * flips it, rebuilds the button content in the layout UpdateOrdinateSettingBtn also uses, and
 * calls RemoveReplaceFootingTables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Printing;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using HtmlAgilityPack;
using Ionic.Zip;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using SQLTables;
using Component2D = PlayDesigner.Data_Structures.Component2D;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the item count reported by CreateMountLocationsTable, or 0 when there are no
        /// holes to list, in which case nothing is added to designPanel. dataFontSize drives every
        /// cell size, Columns and MaxRows are the requested layout (MaxRows 0 means one row per
        /// hole), and an all-zero margin means the computed MOT_Margin is used instead.
        /// </summary>
        private int CreateMOT_Table(PanelControl2D designPanel, double dataFontSize, int Columns, int MaxRows, 
            bool showInches, Thickness margin, bool ShowXto0)
        {
            // Stays 0 unless the table is built, so callers get 0 back when there are no holes.
            int MLT_Items_Count = 0;
            int reqCols = Convert.ToInt32(Columns);
            // TL is the reference point every ordinate is measured from; it is set from the first
            // component's first footing point, and acompo records that component so the point can
            // be mapped into site-plan coordinates.
            Point TL = new Point(0, 0);
            Component2D acompo = null;
            // Cleared first so the component-to-holes map only reflects this build.
            _FootingHoleDictionary.Clear();

            //Check UserOrigin condition to see if MLT table needs to be displayed
            int totalCompHoles = 0;
            // A user origin of exactly (0,0) is treated as unset; a set origin counts as one extra
            // hole since it can be listed among the first component's footing points below.
            if (_UserOriginPoint != new Point(0, 0)) totalCompHoles = 1;
            foreach (var compfp in _FootingPointsDictionary)
            {
                totalCompHoles += compfp.Value.Count();
            }
            
            //Set Default Rows and Columns
            if (MaxRows == 0)
            {
                // MaxRows of 0 means a single column holding every hole, and the row box is
                // updated to show that count.
                MaxRows = totalCompHoles;
                MOT_RowsTb.Text = totalCompHoles.ToString();
            }
            int reqRows = Convert.ToInt32(MaxRows);
            int totalHoles = totalCompHoles;
            // Rows needed to fit all holes in the requested columns, rounded up: 25 holes in 2
            // columns need ceil(12.5) = 13 rows.
            double requiredRows = System.Math.Ceiling(Convert.ToDouble(totalHoles) / reqCols);

            // The requested row count is only ever raised to what the columns need: with MaxRows
            // 10 and 13 needed, the table uses 13 rows and the row box shows 13.
            if (requiredRows > reqRows)
            {
                MOT_RowsTb.Text = requiredRows.ToString();
                MaxRows = Convert.ToInt32(requiredRows);
                reqRows = Convert.ToInt32(MaxRows);
            }

            //Apply new total to UI
            if (reqCols > 1 || reqRows > 60)
            {
                //Determine Columns to Display
                GetTableRowsAndColumns(out reqCols, out reqRows);
            }
            // With more than one column or over 60 rows, GetTableRowsAndColumns has just replaced
            // both counts, so the boxes are written here to show the values actually used.
            MOT_ColumnsTb.Text = reqCols.ToString();
            MOT_RowsTb.Text = reqRows.ToString();


            #region SETUP
            // The table is built only when a real footing hole exists: with no user origin any
            // hole counts, but a set origin is already in the count, so more than one is needed.
            // The mount locations table is built first because its item count sets how far down
            // this table sits by default.
            if(_UserOriginPoint == new Point(0,0) && totalCompHoles > 0 ||
                _UserOriginPoint != new Point(0, 0) && totalCompHoles > 1)
            {
                //Check for MLTable
                MLT_Items_Count = CreateMountLocationsTable(
                    new XYD(), SitePlan2D, dataFontSize, TopViewSiteInformation.Instance.MLTMargin);


                Brush defaultheaderbrush = Brushes.LightGray;
                Brush borderbrush = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                Brush headerbrush = ColorHelper.GetBrushFromHexString("#FF95EBEE"); //Cyan

                double headerFontSize = dataFontSize;
                // All cell sizes scale with dataFontSize; at size 10 the cell margin is about
                // 1.43, rows are 20 high, the # column is 30 wide and each distance column 48
                // wide.
                double cellMargin = dataFontSize / 7;
                double rowHeight = dataFontSize * 2;
                double idColWidth = dataFontSize * 3;
                double xColWidth = dataFontSize * 4.8;
                double yColWidth = dataFontSize * 4.8;
                double diagColWidth = dataFontSize * 4.8;

                // Cells get a border of one cell margin and are shifted left or up by the same
                // amount, so neighbouring borders overlap instead of doubling; the title width
                // computed below is therefore the four column widths less three margins, e.g. 30 +
                // 3 × 48 − 4.29 ≈ 169.71 at size 10.
                Thickness cellThickness = new Thickness(cellMargin);
                FontWeight normalCellFontWeight = FontWeights.Normal;
                FontWeight headerFontWeight = FontWeights.Bold;

                // Metric text needs wider distance columns: at font size 10 each becomes 58
                // instead of 48.
                if (_MainWindow.MetricUnits)
                {
                    xColWidth = dataFontSize * 5.8; 
                    yColWidth = dataFontSize * 5.8; 
                    diagColWidth = dataFontSize * 5.8; 
                }

                //Set Dynamically according to Header TB Width
                double hd_1_1Row1Width = idColWidth + xColWidth + yColWidth + diagColWidth - cellMargin * 3;


                #endregion

                //Create Multiple Columns based upon HEIGHT

                // Key = Hole#; Value = XYD
                Dictionary<int, XYD> colHoles = new Dictionary<int, XYD>();

                List<Point> LocalPoints = new List<Point>();

                // Default position comes from the stored table margin; when TopViewSiteInformation
                // holds no MOT margin, the table goes 40 to the right of TR and 20 lower per mount
                // locations item, so 3 items push it down by 60.
                MOT_Margin = new Thickness(_MountOrdinateTableMargin.X, _MountOrdinateTableMargin.Y, 0, 0);

                if (TopViewSiteInformation.Instance.MOTMargin == new Thickness(0))
                {
                    this.MLT_Items_Count = MLT_Items_Count;
                    var margintotal = MLT_Items_Count * 20;
                    MOT_Margin = new Thickness(TR.X + 40, TR.Y + margintotal, 0, 0);
                    // Records the margin of the canvas currently held in MOT_Table_Canvas, before
                    // that field is replaced by the new canvas at the end of this method.
                    _MountOrdinateTableMargin = new Point(MOT_Table_Canvas.Margin.Left, MOT_Table_Canvas.Margin.Top);
                }

                // The tag lets the table canvas be picked out among the design panel's children;
                // an all-zero margin argument falls back to MOT_Margin.
                Canvas tableCanvas = new Canvas()
                {
                    Margin = margin == new Thickness(0, 0, 0, 0) ? MOT_Margin : margin,
                    Tag = "MOT_TABLE"
                };

                int compCounter = 0;
                // Each component's footing points become consecutively numbered holes; the hole
                // dictionary and the on-screen panels are built inside this loop.
                foreach (var kv in _FootingPointsDictionary)
                {
                    compCounter++;

                    // Post footings come first and the others after, each group sorted by X, so
                    // hole numbers run left to right within a group.
                    var postFootingOnly = kv.Value.ToList().Where(vt => vt.FootingType == "PostFooting").OrderBy(vt => vt.Point.X);
                    var notPostFootingOnly = kv.Value.ToList().Where(vt => vt.FootingType != "PostFooting").OrderBy(vt => vt.Point.X);
                    var searchFootingPoints = postFootingOnly.ToList();

                    // With a user origin set, only the first Component2D child of SitePlan2D is
                    // checked; if this component has the same name, the origin footing point goes
                    // to the front of the list, making it this component's first hole and, for the
                    // first component, the reference point.
                    if (_UserOriginPoint != new Point(0, 0))
                    {
                        Component2D Component = null;
                        foreach (var child in SitePlan2D.Children)
                        {
                            var compo = child as Component2D;
                            if (compo != null)
                            {
                                Component = compo;
                                break;
                            }

                        }

                        if (Component != null && Component.Name == kv.Key.Name)
                        {
                            if(UserOriginFootingPoint != null && _UserOriginPoint != new Point(0, 0))
                                searchFootingPoints.Insert(0, UserOriginFootingPoint);
                        }

                    }

                    // Union appends the non-post footings and also drops any item equal to one
                    // already in the list, by the footing type's own equality.
                    searchFootingPoints = searchFootingPoints.Union(notPostFootingOnly.ToList()).ToList();

                    List<Point> compFootPoints = new List<Point>();
                    foreach (var cfp in searchFootingPoints)
                    {
                        compFootPoints.Add(cfp.Point);
                    }

                    var removeDuplicates = true;
                    var highestYValue = false;
                    if (removeDuplicates)
                    {
                        Dictionary<double, Point> uniqueXValues = new Dictionary<double, Point>();
                        foreach (var p in compFootPoints)
                        {
                            if (!uniqueXValues.ContainsKey(p.X))
                            {
                                uniqueXValues.Add(p.X, p);
                                LocalPoints.Add(p);
                            }
                            else
                            {
                                LocalPoints.Add(p);
                                if (uniqueXValues[p.X].Y > p.Y)
                                    uniqueXValues[p.X] = p;
                            }
                        }

                        if(highestYValue)
                        {
                            foreach (var p in LocalPoints)
                            {
                                compFootPoints.Remove(p);
                            }

                            foreach (var data in uniqueXValues)
                            {
                                compFootPoints.Add(data.Value);
                            }

                            var ordPoints = compFootPoints.OrderBy(vt => vt.X);
                            compFootPoints = ordPoints.ToList(); 
                        }
                    }

                    double componentFirstX = 10000;
                    double componentLastX = 0;
                    // Numbering continues from the last hole added, because colHoles is shared
                    // across the loop: if the first component produced holes 1 to 6, the next one
                    // starts at 7.
                    var holeCounter = (colHoles.Keys.Count > 0) ? colHoles.Keys.Last() : 0;

                    foreach (var p in compFootPoints)
                    {
                        if (p.Y <= componentFirstX)
                            componentFirstX = p.Y;

                        if (p.Y >= componentLastX)
                            componentLastX = p.Y;
                    }

                    if (compFootPoints.Count >= 1)
                    {
                        for (int fp = 0; fp < compFootPoints.Count; fp++)
                        {
                            // TL is fixed from the first component's first point; later components
                            // keep measuring from it.
                            if (compCounter == 1)
                            {
                                TL = compFootPoints[0];
                                acompo = kv.Key;
                            }

                            // Both points are mapped into site-plan coordinates, each with its own
                            // component, so holes on different components share one frame.
                            Point TL_SP = GetPointRelativeToSitePlan2D(TL, acompo);
                            Point XYPOS_SP = GetPointRelativeToSitePlan2D(compFootPoints[fp], kv.Key); // Location of Hole in Site Plan
                            Point XYPOS = compFootPoints[fp];

                            var holenum = Convert.ToInt32(holeCounter + 1);
                            holeCounter = holenum;

                            double x = 0;
                            double y = 0;
                            // Offsets are scaled by _SketchScale and their sign depends on
                            // _ShowXYto0: with TL at (100, 50), a hole at (160, 130) and scale 2,
                            // the default gives x = 120 and y = 160, while _ShowXYto0 gives −120
                            // and −160.
                            if (_ShowXYto0)
                            {
                                x = (TL_SP.X - XYPOS_SP.X) * _SketchScale;
                                y = (TL_SP.Y - XYPOS_SP.Y) * _SketchScale;
                            }
                            else
                            {
                                x = (XYPOS_SP.X - TL_SP.X) * _SketchScale;
                                y = (XYPOS_SP.Y - TL_SP.Y) * _SketchScale;
                            }

                            Brush bkgroundbrush = headerbrush;
                            // The diagonal is the straight-line distance between the reference and
                            // the hole in site-plan coordinates.
                            double diag = GetDistance(TL_SP, XYPOS_SP);

                            // Each distance is formatted three ways, as feet and inches, inches
                            // and metric, and all are stored so the cells below can pick one
                            // without recomputing.
                            var feetDistX = GetArchMeasurementFromDistance(x, _imperialDigits);
                            var feetDistY = GetArchMeasurementFromDistance(y, _imperialDigits);
                            var feetDistDiag = GetArchMeasurementFromDistance(diag, _imperialDigits, false);

                            var inDistX = GetInchesFromDistance(x, _imperialDigits);
                            var inDistY = GetInchesFromDistance(y, _imperialDigits);
                            var inDistDiag = GetInchesFromDistance(diag, _imperialDigits, false);

                            var mtDistX = GetMetricMeasurementFromDistance(x, _metricDigits);
                            var mtDistY = GetMetricMeasurementFromDistance(y, _metricDigits);
                            var mtDistDiag = GetMetricMeasurementFromDistance(diag, _metricDigits, false);
                            
                            // Point holds the site-plan position and LocalPoint the
                            // component-local one; the hole tooltip shows both.
                            XYD xyd = new XYD()
                            {
                                HoleNumber = holenum,
                                X_Distance = x,
                                Y_Distance = y,
                                Diag_Distance = diag,
                                X_DistanceText = feetDistX,
                                Y_DistanceText = feetDistY,
                                Diag_DistanceText = feetDistDiag,
                                X_Inch_DistanceText = inDistX,
                                Y_Inch_DistanceText = inDistY,
                                Diag_Inch_DistanceText = inDistDiag,
                                X_M_DistanceText = mtDistX,
                                Y_M_DistanceText = mtDistY,
                                Diag_M_DistanceText = mtDistDiag,
                                Point = XYPOS_SP,
                                LocalPoint = compFootPoints[fp],
                                Structure2D = kv.Key
                            };
                            // Add throws on a repeated key, which the rising holeCounter avoids.
                            colHoles.Add(holenum, xyd);
                        }
                    }

                    // Every component is mapped to the same colHoles dictionary, which by the end
                    // of the loop holds the holes of all components.
                    if(!_FootingHoleDictionary.ContainsKey(kv.Key))
                        _FootingHoleDictionary.Add(kv.Key, colHoles);
                    else
                        _FootingHoleDictionary[kv.Key] = colHoles;

                    // columnsRowsPanel stacks the title grid above tablesPanel, which lays the
                    // column panels side by side.
                    StackPanel columnsRowsPanel = new StackPanel() { Orientation = Orientation.Vertical };
                    StackPanel tablesPanel = new StackPanel() {Orientation = Orientation.Horizontal};
                    List<StackPanel> columnPanels = new List<StackPanel>();

                    //Set Default Rows and Columns
                    if (reqRows == 0) //Default
                    {
                        // A zero row count falls back to the last hole number, putting every hole
                        // in one column.
                        reqRows = colHoles.Last().Key;
                    }

                    //Split Dictionary into Columns and Rows
                    Dictionary<int, XYD> Column_1 = GetColumnHoles(colHoles, 1, reqRows);
                    // Hole numbers are cut into blocks of reqRows: with 13 rows, column 1 asks for
                    // holes 1 to 13, column 2 for 14 to 26, and so on up to eight columns.
                    Dictionary<int, XYD> Column_2 = GetColumnHoles(colHoles, reqRows + 1, reqRows * 2);
                    Dictionary<int, XYD> Column_3 = GetColumnHoles(colHoles, reqRows * 2 + 1, reqRows * 3);
                    Dictionary<int, XYD> Column_4 = GetColumnHoles(colHoles, reqRows * 3 + 1, reqRows * 4);
                    Dictionary<int, XYD> Column_5 = GetColumnHoles(colHoles, reqRows * 4 + 1, reqRows * 5);
                    Dictionary<int, XYD> Column_6 = GetColumnHoles(colHoles, reqRows * 5 + 1, reqRows * 6);
                    Dictionary<int, XYD> Column_7 = GetColumnHoles(colHoles, reqRows * 6 + 1, reqRows * 7);
                    Dictionary<int, XYD> Column_8 = GetColumnHoles(colHoles, reqRows * 7 + 1, reqRows * 8);


                    var columnStartCounter = 1;

                    for (int c = 1; c <= reqCols; c++) //COLUMN
                    {
                        StackPanel columnPanel = new StackPanel()
                            {Name = string.Format("Column{0}", c), Orientation = Orientation.Vertical};

                        #region COLUMN TABLE HEADER 1.1
                        // Only the first column creates the title grid and setting button; each
                        // later column widens that grid and its title box by one column width so
                        // the title spans the whole table.
                        if (c == 1)
                        {
                            Grid gridPanel = new Grid()
                            {
                                Width = hd_1_1Row1Width,
                                Height = rowHeight
                            };
                            TextBox hd_1_1Row1 = new TextBox()
                            {
                                Width = hd_1_1Row1Width,
                                Text = MOT_Title,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Left,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                IsHitTestVisible = false,
                                FontSize = headerFontSize,
                                Height = rowHeight,
                                FontWeight = headerFontWeight,
                                BorderThickness = cellThickness,
                                Background = defaultheaderbrush
                            };

                            gridPanel.Children.Add(hd_1_1Row1);

                            // The setting button sits at the right end of the title grid, on top
                            // of the title box, since both share the grid's single cell.
                            Button ordinateSetting = new Button
                            {
                                Content = "",
                                Width = 25,
                                Height = 11,
                                Margin = new Thickness(0, 0, 1, 0),
                                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                FontSize = 5,
                                BorderThickness = new Thickness(0),
                                HorizontalAlignment = HorizontalAlignment.Right,
                                HorizontalContentAlignment = HorizontalAlignment.Center
                            };
                            // The button content is set from the current _ShowXYto0 value;
                            // clicking it flips the flag.
                            UpdateOrdinateSettingBtn(ordinateSetting);
                            ordinateSetting.Click += OrdinateSettingBtn_Click;
                            gridPanel.Children.Add(ordinateSetting);

                            columnsRowsPanel.Children.Add(gridPanel);
                        }
                        else
                        {
                            ((columnsRowsPanel.Children[0] as Grid).Width) += hd_1_1Row1Width;

                            // Children[0] is the title grid added by column 1 and its first child
                            // is the title box, so this relies on column 1 being built first.
                            var child = (columnsRowsPanel.Children[0] as Grid).Children[0] as TextBox;
                            if(child != null)
                            {
                                child.Width += hd_1_1Row1Width;
                            }
                        }
                        

                        #endregion

                        #region COLUMN TABLE HEADER 1.2

                        // The header row is pulled up by one cell margin to overlap the title's
                        // bottom border.
                        StackPanel ROW_1_2_Panel = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Height = rowHeight,
                            IsHitTestVisible = false,
                            Margin = new Thickness(0, -cellMargin, 0, 0)
                        };

                        // The # cell starts the row, so it has no negative margin; the X, Y and
                        // DIAG cells each shift left by one cell margin.
                        TextBox hd_1_2Row1_ID = new TextBox()
                        {
                            Width = idColWidth,
                            Text = "#",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFontWeight,
                            BorderThickness = cellThickness,
                            Background = borderbrush,
                            Margin = new Thickness(0,0,0,0)
                        };

                        ROW_1_2_Panel.Children.Add(hd_1_2Row1_ID);

                        TextBox hd_1_2Row1_X = new TextBox()
                        {
                            Width = xColWidth,
                            Text = "X",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFontWeight,
                            BorderThickness = cellThickness,
                            Background = borderbrush,
                            Margin = new Thickness(-cellMargin, 0, 0, 0)
                        };

                        ROW_1_2_Panel.Children.Add(hd_1_2Row1_X);

                        TextBox hd_1_2Row1_Y = new TextBox()
                        {
                            Width = yColWidth,
                            Text = "Y",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFontWeight,
                            BorderThickness = cellThickness,
                            Background = borderbrush,
                            Margin = new Thickness(-cellMargin, 0, 0, 0)
                        };

                        ROW_1_2_Panel.Children.Add(hd_1_2Row1_Y);

                        TextBox hd_1_2Row1_DIAG = new TextBox()
                        {
                            Width = diagColWidth,
                            Text = "DIAG",
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            FontSize = dataFontSize,
                            FontWeight = headerFontWeight,
                            BorderThickness = cellThickness,
                            Background = borderbrush,
                            Margin = new Thickness(-cellMargin, 0, 0, 0)
                        };

                        ROW_1_2_Panel.Children.Add(hd_1_2Row1_DIAG);

                        columnPanel.Children.Add(ROW_1_2_Panel);

                        #endregion

                        // Columns beyond the eighth match no case and keep this empty dictionary,
                        // so they show only their header row.
                        Dictionary<int, XYD> currentColumn = new Dictionary<int, XYD>();

                        // columnStartCounter rises with c, so column c takes the c-th block of
                        // holes.
                        switch (columnStartCounter)
                        {
                            case 1: currentColumn = Column_1; break;
                            case 2: currentColumn = Column_2; break;
                            case 3: currentColumn = Column_3; break;
                            case 4: currentColumn = Column_4; break;
                            case 5: currentColumn = Column_5; break;
                            case 6: currentColumn = Column_6; break;
                            case 7: currentColumn = Column_7; break;
                            case 8: currentColumn = Column_8; break;
                        }

                        string previousStructureType = string.Empty;
                        Brush rowBrush = borderbrush;
                        // Each hole becomes one row: a numbered button followed by read-only X, Y
                        // and DIAG boxes, each overlapping its neighbour's border by one cell
                        // margin.
                        foreach (var hole in currentColumn)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = Orientation.Horizontal, Height = rowHeight,
                                Margin = new Thickness(0, -cellMargin, 0, 0)
                            };

                            // Check Change in Structure
                            if (hole.Value.Structure2D != null && hole.Value.Structure2D.Name != previousStructureType)
                            {
                                previousStructureType = hole.Value.Structure2D.Name;
                            }

                            // Positions are rounded to whole units only for the tooltip text.
                            double aLocalX = Math.Round(hole.Value.LocalPoint.X, 0);
                            double aLocalY = Math.Round(hole.Value.LocalPoint.Y, 0);

                            double aX = Math.Round(hole.Value.X, 0);
                            double aY = Math.Round(hole.Value.Y, 0);

                            // The tooltip reads the structure number through
                            // Structure2D.DesignTab.KCD_Data, so each hole needs its component in
                            // Structure2D, which the loop above always sets.
                            Button button = new Button()
                            {
                                Width = hd_1_2Row1_ID.Width,
                                Content = hole.Key.ToString(),
                                HorizontalContentAlignment = hd_1_2Row1_ID.HorizontalContentAlignment,
                                VerticalContentAlignment = hd_1_2Row1_ID.VerticalContentAlignment,
                                IsHitTestVisible = true,
                                FontSize = dataFontSize,
                                FontWeight = normalCellFontWeight,
                                BorderThickness = cellThickness,
                                BorderBrush = System.Windows.Media.Brushes.DarkGray,
                                Background = rowBrush,
                                ToolTip = String.Format("{0}, {1} [{2}, {3}] - {4}", aX, aY, aLocalX, aLocalY, hole.Value.Structure2D.DesignTab.KCD_Data.StructureNumber),
                                Margin = new Thickness(0, 0, 0, 0)
                            };
                            // The XYD rides on the button's Tag, making it reachable from the
                            // sender in HOLE_Btn_Click.
                            button.Tag = hole.Value;


                            button.Click += HOLE_Btn_Click;
                            


                            stackPanel.Children.Add(button);

                            // showInches picks the inch text over feet and inches; metric units,
                            // checked next, override either choice.
                            TextBox txtBxX = new TextBox()
                            {
                                Width = xColWidth,
                                Text = (showInches) ? hole.Value.X_Inch_DistanceText : hole.Value.X_DistanceText,
                                HorizontalContentAlignment = hd_1_2Row1_X.HorizontalContentAlignment,
                                VerticalContentAlignment = hd_1_2Row1_X.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = normalCellFontWeight,
                                BorderThickness = cellThickness,
                                Margin = new Thickness(-cellMargin, 0, 0, 0)
                            };
                            if (_MainWindow.MetricUnits)
                                txtBxX.Text = hole.Value.X_M_DistanceText;

                            stackPanel.Children.Add(txtBxX);

                            TextBox txtBxY = new TextBox()
                            {
                                Width = yColWidth,
                                Text = (showInches) ? hole.Value.Y_Inch_DistanceText : hole.Value.Y_DistanceText,
                                HorizontalContentAlignment = hd_1_2Row1_Y.HorizontalContentAlignment,
                                VerticalContentAlignment = hd_1_2Row1_Y.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = normalCellFontWeight,
                                BorderThickness = cellThickness,
                                Margin = new Thickness(-cellMargin, 0, 0, 0)
                            };

                            if (_MainWindow.MetricUnits)
                                txtBxY.Text = hole.Value.Y_M_DistanceText;

                            stackPanel.Children.Add(txtBxY);

                            TextBox txtBxDiag = new TextBox()
                            {
                                Width = diagColWidth,
                                Text = (showInches) ? hole.Value.Diag_Inch_DistanceText : hole.Value.Diag_DistanceText,
                                HorizontalContentAlignment = hd_1_2Row1_DIAG.HorizontalContentAlignment,
                                VerticalContentAlignment = hd_1_2Row1_DIAG.VerticalContentAlignment,
                                IsReadOnly = true,
                                FontSize = dataFontSize,
                                FontWeight = normalCellFontWeight,
                                BorderThickness = cellThickness,
                                Margin = new Thickness(-cellMargin, 0, 0, 0)
                            };

                            if (_MainWindow.MetricUnits)
                                txtBxDiag.Text = hole.Value.Diag_M_DistanceText;

                            stackPanel.Children.Add(txtBxDiag);

                            columnPanel.Children.Add(stackPanel);
                        }

                        columnPanels.Add(columnPanel);
                        columnStartCounter++;
                    }

                    // Column panels go into tablesPanel in build order, so column 1 is leftmost.
                    foreach (var columnPanel in columnPanels)
                    {
                        tablesPanel.Children.Add(columnPanel);
                    }

                    columnsRowsPanel.Children.Add(tablesPanel);

                    // Each component's pass adds its own title and column panel to the canvas.
                    tableCanvas.Children.Add(columnsRowsPanel);
                }

                // The new canvas is added to designPanel, kept in MOT_Table_Canvas and
                // _MLT_TableShown is set; none of this happens when the hole check at the top
                // fails.
                designPanel.Children.Add(tableCanvas);
                MOT_Table_Canvas = tableCanvas;
                this.MLT_Items_Count = MLT_Items_Count;
                _MLT_TableShown = true;
            }

            return MLT_Items_Count;
        }

        /// <summary>
        /// Subtracts the child canvas's Left and Top from the point: a child at Left 50, Top 20
        /// maps (120, 70) to (70, 50). Unset Canvas.Left or Top reads back as NaN and is treated as
        /// 0, leaving that axis unchanged.
        /// </summary>
        public Point TransformPointToChildCanvas(Point originPoint, Canvas parentCanvas, Canvas childCanvas)
        {
            // Get the position of the child canvas
            double childCanvasX = Canvas.GetLeft(childCanvas);
            double childCanvasY = Canvas.GetTop(childCanvas);

            // Check if the child canvas position is NaN (not a number)
            if (double.IsNaN(childCanvasX))
            {
                childCanvasX = 0; // Set to 0 if it's not set (default value)
            }
            if (double.IsNaN(childCanvasY))
            {
                childCanvasY = 0; // Set to 0 if it's not set (default value)
            }

            // Calculate the relative position of the origin point within the child canvas
            double relativeX = originPoint.X - childCanvasX;
            double relativeY = originPoint.Y - childCanvasY;

            // Create a new Point representing the relative position
            return new Point(relativeX, relativeY);
        }

        /// <summary>
        /// Flips _ShowXYto0, rebuilds the button content and tooltip to show the new direction,
        /// then calls RemoveReplaceFootingTables on SitePlan2D; CreateMOT_Table reads the flag when
        /// computing x and y, so a table built after this uses the new sign.
        /// </summary>
        private void OrdinateSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                // The flag is shared with CreateMOT_Table and UpdateOrdinateSettingBtn, so it is
                // toggled before either content branch is chosen.
                _ShowXYto0 = !_ShowXYto0;

                // When true, "XY" comes first and the two glyphs follow; the other branch reverses
                // that order, so the order on the button shows which way the ordinates run.
                if (_ShowXYto0)
                {
                    StackPanel stackPanel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal
                    };

                    TextBlock statusTextBlock = new TextBlock
                    {
                        Text = "XY",
                        FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultPromptFont),
                        Padding = new Thickness(0),
                        Margin = new Thickness(0)
                    };
                    stackPanel.Children.Add(statusTextBlock);

                    TextBlock yrain5TextBlock = new TextBlock
                    {
                        Text = "\ue0ad",
                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                        Padding = new Thickness(0),
                        Margin = new Thickness(1, 0, 1, 0)
                    };
                    stackPanel.Children.Add(yrain5TextBlock);

                    TextBlock uea3aTextBlock = new TextBlock
                    {
                        Text = "\uea3a",
                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                        Padding = new Thickness(0),
                        Margin = new Thickness(0)
                    };
                    stackPanel.Children.Add(uea3aTextBlock);

                    button.Content = stackPanel;
                    button.ToolTip = "Ordinates for X and Y represent the\ndistance from the ordinate point to 0,0";
                }
                else
                {
                    StackPanel stackPanel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal
                    };

                    TextBlock uea3aTextBlock = new TextBlock
                    {
                        Text = "\uea3a",
                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                        Padding = new Thickness(0),
                        Margin = new Thickness(0)
                    };
                    stackPanel.Children.Add(uea3aTextBlock);

                    TextBlock yrain5TextBlock = new TextBlock
                    {
                        Text = "\ue0ad",
                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                        Padding = new Thickness(0),
                        Margin = new Thickness(1, 0, 1, 0)
                    };
                    stackPanel.Children.Add(yrain5TextBlock);

                    TextBlock statusTextBlock = new TextBlock
                    {
                        Text = "XY",
                        FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultPromptFont),
                        Padding = new Thickness(0),
                        Margin = new Thickness(0)
                    };
                    stackPanel.Children.Add(statusTextBlock);

                    button.Content = stackPanel;
                    button.ToolTip = "Ordinates for X and Y represent the\ndistance from 0,0 to the ordinate point";
                }

                // Runs after the flag and button change, so any table rebuilt from here measures
                // in the new direction.
                RemoveReplaceFootingTables(SitePlan2D);
            }
        }

        /// <summary>
        /// Gives a newly created setting button the same content layout the click handler builds
        /// for the current _ShowXYto0 value, without a tooltip, so a rebuilt table starts with the
        /// button matching the flag.
        /// </summary>
        private void UpdateOrdinateSettingBtn(Button btn)
        {
            // Same order rule as the click handler: "XY" first when _ShowXYto0 is true, last
            // otherwise.
            if (_ShowXYto0)
            {
                StackPanel stackPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };

                TextBlock statusTextBlock = new TextBlock
                {
                    Text = "XY",
                    FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultPromptFont),
                    Padding = new Thickness(0),
                    Margin = new Thickness(0)
                };
                stackPanel.Children.Add(statusTextBlock);

                TextBlock yrain5TextBlock = new TextBlock
                {
                    Text = "\ue0ad",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Padding = new Thickness(0),
                    Margin = new Thickness(1, 0, 1, 0)
                };
                stackPanel.Children.Add(yrain5TextBlock);

                TextBlock uea3aTextBlock = new TextBlock
                {
                    Text = "\uea3a",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Padding = new Thickness(0),
                    Margin = new Thickness(0)
                };
                stackPanel.Children.Add(uea3aTextBlock);

                btn.Content = stackPanel;
            }
            else
            {
                StackPanel stackPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };

                TextBlock uea3aTextBlock = new TextBlock
                {
                    Text = "\uea3a",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Padding = new Thickness(0),
                    Margin = new Thickness(0)
                };
                stackPanel.Children.Add(uea3aTextBlock);

                TextBlock yrain5TextBlock = new TextBlock
                {
                    Text = "\ue0ad",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    Padding = new Thickness(0),
                    Margin = new Thickness(1, 0, 1, 0)
                };
                stackPanel.Children.Add(yrain5TextBlock);

                TextBlock statusTextBlock = new TextBlock
                {
                    Text = "XY",
                    FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultPromptFont),
                    Padding = new Thickness(0),
                    Margin = new Thickness(0)
                };
                stackPanel.Children.Add(statusTextBlock);

                btn.Content = stackPanel;
            }
        }
    }
}
