/*
 * Builds the mount ordinate table, which numbers every footing hole and lists its X, Y and
 * diagonal distance from a reference hole. It also tallies footing types by size. CreateMOT_Table
 * reads the reference XYD from the pressed button's Tag and settles the row and column counts. It
 * then reorders each structure's footing points so the reference structure and its reference
 * footing come first, and numbers holes consecutively across all structures. For each hole it
 * writes the distances as feet-inches, inch-only and metric text, stores the results in
 * _FootingHoleDictionary, and builds a canvas of StackPanels, header TextBoxes and clickable hole
 * buttons that it adds to the design panel and keeps in MOT_Table_Canvas. UpdateuniqueFootingTypes
 * groups _FootingPoints into uniqueFootingTypes by a type and size key, summing quantities onto
 * the first item stored for each key.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using PlayDesignerData;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Path = System.Windows.Shapes.Path;
using PdfSharp.Drawing;
using Renci.SshNet;
using static PlayDesigner.Data_Structures.UtilityHelpers;
using Button = System.Windows.Controls.Button;
using PlayDesigner.Data_Structures.LayoutSettings;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.UserControls;
using PlayDesigner.UI.UserControls.Results;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region MOT New Version
        /// <summary>
        /// Nothing happens unless sender.Tag holds an XYD. The Columns and MaxRows passed in are
        /// only starting values, and the final counts are written back to MOT_ColumnsTb and
        /// MOT_RowsTb. showInches chooses the inch-only texts over the feet-inches texts unless
        /// metric units are on, and the canvas margin is taken from
        /// TopViewSiteInformation.Instance.MOTMargin.
        /// </summary>
        private void CreateMOT_Table(Button sender, PanelControl2D designPanel, double dataFontSize, int Columns, int MaxRows, bool showInches, Thickness margin)
        {
            int Items_Count = 0;

            if (sender.Tag != null && sender.Tag is XYD)
            {
                var xyd = sender.Tag as XYD;

                int _Columns = Convert.ToInt32(Columns);
                var p = xyd != null ? xyd.LocalPoint : new Point(0, 0);
                Component2D currentStructure = null;

                // The hole dictionary is emptied first, so only structures handled in this call
                // get hole entries.
                _FootingHoleDictionary.Clear();

                // Items is the total number of footing points over every structure. It sets the
                // default row count and decides whether any table is built at all.
                int Items = 0;
                foreach(KeyValuePair<Component2D, List<FootingPoint>> structure in _FootingPointsDictionary)
                {
                    Items += structure.Value.Count();
                }
                // A MaxRows of zero means one column holding every hole, so the rows box is filled
                // with the total.
                if(MaxRows == 0)
                {
                    MaxRows = Items;
                    MOT_RowsTb.Text = Items.ToString();
                }
                int _MaxRows = Convert.ToInt32(MaxRows);
                int Max = Items;
                int totalUnits = Max;

                // Rows are raised until the requested columns can hold every item. For example, 25
                // items over 3 columns gives Math.Ceiling(8.33) = 9 rows, so a MaxRows of 5 is
                // raised to 9 and shown in the rows box.
                double perColumns = Math.Ceiling(Convert.ToDouble(totalUnits) / Columns);
                if (perColumns > _MaxRows)
                {
                    MOT_RowsTb.Text = perColumns.ToString();
                    MaxRows = Convert.ToInt32(perColumns);
                    _MaxRows = Convert.ToInt32(MaxRows);
                }

                // With more than one column or more than 60 rows, both counts are overwritten by
                // what GetTableRowsAndColumns returns through its out parameters, replacing
                // everything computed above.
                if (_Columns > 1 || _MaxRows > 60)
                    GetTableRowsAndColumns(out _Columns, out _MaxRows);

                MOT_ColumnsTb.Text = _Columns.ToString();
                MOT_RowsTb.Text = _MaxRows.ToString();

                // With no footing points the method stops here, leaving _FootingHoleDictionary
                // empty and adding no canvas.
                if (Items > 0)
                {


                    // The mount locations table is built from the sender's XYD, before xyd may be
                    // swapped for LastButtonPressed's below. Its returned item count later sets
                    // the default vertical offset of this table.
                    Items_Count = CreateMountLocationsTable(xyd, SitePlan2D, dataFontSize, TopViewSiteInformation.Instance.MLTMargin);

                    #region MNAR
                    // Every cell size scales from dataFontSize. With dataFontSize 7 and imperial
                    // units: border 1, row and title height 14, the # column 21, and each distance
                    // column 33.6 (40.6 in metric).
                    var mnarHeight = dataFontSize + 0.5;
                    var singleHeight = dataFontSize / 7;
                    var titleHeight = dataFontSize * 2;
                    var column1Width = dataFontSize * 3;
                    var column2Width = _MainWindow.MetricUnits ? dataFontSize * 5.8 : dataFontSize * 4.8;
                    var column3Width = _MainWindow.MetricUnits ? dataFontSize * 5.8 : dataFontSize * 4.8;
                    var column4Width = _MainWindow.MetricUnits ? dataFontSize * 5.8 : dataFontSize * 4.8;
                    // Each distance cell after the first sits at a left margin of minus one border
                    // width, so neighbouring borders overlap. Subtracting three border widths
                    // makes the title width match the row. With the numbers above: 21 + 3 × 33.6 −
                    // 3 = 118.8.
                    var totalWidth = column1Width + column2Width + column3Width + column4Width - (singleHeight * 3);
                    Brush grayColor = System.Windows.Media.Brushes.LightGray;
                    Brush darkGrayColor = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                    Brush aquaColor = ColorHelper.GetBrushFromHexString("#FF95EBEE"); //95EBEE

                    Thickness BorderThickness = new Thickness(singleHeight);
                    FontWeight Normal = FontWeights.Normal;
                    FontWeight Bold = FontWeights.Bold;
                    #endregion
                    #region MLT_OLD

                    // ZeroDistance starts at the first footing point of the first structure and is
                    // replaced by the local point of LastButtonPressed's XYD when there is one.
                    Point ZeroDistance = _FootingPointsDictionary.First().Value.First().Point;

                    Dictionary<int, XYD> footingPointXYD = new Dictionary<int, XYD>();

                    List<System.Windows.Point> removeDups = new List<Point>();
                    // When the last pressed button carries an XYD, that XYD replaces the sender's
                    // as the reference for all the reordering, filtering and distance work that
                    // follows. Its coordinates and structure name are written to the console.
                    if (LastButtonPressed != null)
                    {
                        if (LastButtonPressed.Tag != null && LastButtonPressed.Tag is XYD)
                        {
                            xyd = LastButtonPressed.Tag as XYD;
                            ZeroDistance = xyd.LocalPoint;
                            Console.WriteLine(string.Format("XYD Point[{0},{1}]", xyd.X, xyd.Y));
                            Console.WriteLine(string.Format("XYD Local Point[{0},{1}]", xyd.LocalPoint.X, xyd.LocalPoint.Y));
                            Console.WriteLine(string.Format("Structure: {0}", xyd.Structure2D.Name));
                            Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - - - - - -"));
                        }
                    }

                    #region CCW - NEW200
                    // dict1 takes the structure whose name matches the reference XYD's structure,
                    // and dict2 takes the rest. dict2's structures are then moved into dict1, so
                    // the reference structure is added first.
                    Dictionary<Component2D, List<FootingPoint>> dict1 = new Dictionary<Component2D, List<FootingPoint>>();
                    Dictionary<Component2D, List<FootingPoint>> dict2 = new Dictionary<Component2D, List<FootingPoint>>();

                    foreach (KeyValuePair<Component2D, List<FootingPoint>> structure in _FootingPointsDictionary)
                    {
                        // Structures are matched by Name, not by object, so two structures with
                        // the same name would both be treated as the reference structure.
                        if (xyd.Structure2D.Name == structure.Key.Name)
                        {
                            xyd.Footing_Point.Structure2D = xyd.Structure2D;
                            // The reference footing point heads this structure's list. A footing
                            // point whose world point rounds to the same whole-number X and Y as
                            // the reference XYD is not added. Instead, its file names, sizes,
                            // angle, type, ID and both points are copied onto the head entry;
                            // every other point is appended in its existing order.
                            List<FootingPoint> addStructure = new List<FootingPoint>() { xyd.Footing_Point };
                            foreach (FootingPoint fp in structure.Value)
                            {
                                // Rounding to whole units lets near-equal coordinates match. For
                                // example, X 120.4 and Y 88.6 match a world point of 119.6, 89.2,
                                // since both round to 120, 89. Math.Round with no mode rounds
                                // halves to even, so 120.5 becomes 120.
                                var xwd = Math.Round(xyd.X, 0);
                                var ywd = Math.Round(xyd.Y, 0);
                                var xfp = Math.Round(fp.WorldPoint.X, 0);
                                var yfp = Math.Round(fp.WorldPoint.Y, 0);
                                if (xfp == xwd && yfp == ywd)
                                {
                                    addStructure.First().Filename = fp.Filename;
                                    addStructure.First().FootingAngle = fp.FootingAngle;
                                    addStructure.First().FootingDepth = fp.FootingDepth;
                                    addStructure.First().FootingLength = fp.FootingLength;
                                    addStructure.First().FootingType = fp.FootingType;
                                    addStructure.First().FootingWidth = fp.FootingWidth;
                                    addStructure.First().ID = fp.ID;
                                    addStructure.First().Point = fp.Point;
                                    addStructure.First().PostFilename = fp.PostFilename;
                                    addStructure.First().WorldPoint = fp.WorldPoint;
                                }
                                else addStructure.Add(fp);
                            }
                            dict1.Add(structure.Key, addStructure);
                        }
                        else dict2.Add(structure.Key, structure.Value);
                    }
                    Dictionary<Component2D, List<FootingPoint>> _NewFootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
                    _NewFootingPointsDictionary = dict1;
                    var listStructures = new List<Component2D>();
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> dStruc in dict2)
                    {
                        listStructures.Add(dStruc.Key);
                    }
                    // The keys are copied to a list first, because removing from dict2 while
                    // enumerating it would throw.
                    foreach (var struc in listStructures)
                    {
                        var fpoints = dict2[struc];
                        dict2.Remove(struc);
                        dict1.Add(struc, fpoints);
                    }
                    #endregion

                    // MOT_Margin normally comes from the saved _MountOrdinateTableMargin point.
                    MOT_Margin = new Thickness(_MountOrdinateTableMargin.X, _MountOrdinateTableMargin.Y, 0, 0);
                    // When no table margin has been saved, MOT_Margin is placed 40 units right of
                    // TR and 20 units down per mount-location row; for example, 5 rows give TR.Y +
                    // 100. _MountOrdinateTableMargin is then read from the current
                    // MOT_Table_Canvas margin, before that canvas is replaced at the end.
                    if (TopViewSiteInformation.Instance.MOTMargin == new Thickness(0))
                    {
                        MLT_Items_Count = Items_Count;
                        int offsetY = MLT_Items_Count * 20;
                        MOT_Margin = new Thickness(TR.X + 40, TR.Y + offsetY, 0, 0);
                        _MountOrdinateTableMargin = new Point(MOT_Table_Canvas.Margin.Left, MOT_Table_Canvas.Margin.Top);
                    }

                    // The new canvas takes its margin from
                    // TopViewSiteInformation.Instance.MOTMargin and is tagged "MOT_TABLE".
                    Canvas motCanvas = new Canvas()
                    {
                        Margin = TopViewSiteInformation.Instance.MOTMargin,
                        Tag = "MOT_TABLE"
                    };

                    Dictionary<Component2D, List<FootingPoint>> _Final_FootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
                    _Final_FootingPointsDictionary = dict1;

                    // structureCount is 1 only for the first structure in dict1, and that
                    // structure decides the reference point for every distance below.
                    int structureCount = 0;
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> structure in _Final_FootingPointsDictionary)
                    {
                        structureCount++;
                        var fp = xyd != null ? xyd.Footing_Point : new FootingPoint();
                        // Footing points at the reference XYD's Point are filtered out of both
                        // lists. Posts and all other footing types are split and each sorted by
                        // Point.X.
                        var ofp2 = structure.Value.Where(vt => vt.FootingType == "PostFooting" && vt.Point != xyd.Point).ToList();
                        var ofp3 = structure.Value.Where(vt => vt.FootingType != "PostFooting" && vt.Point != xyd.Point).ToList();
                        var orderedFootingPost = ofp2.OrderBy(vt => vt.Point.X);
                        var orderedFooting = ofp3.OrderBy(vt => vt.Point.X);

                        List<FootingPoint> withoutXYD2 = orderedFootingPost.ToList();
                        List<FootingPoint> withoutXYD3 = orderedFooting.ToList();
                        // Posts come before the other footing types, and Union also drops any
                        // entry equal to one already taken.
                        List<FootingPoint> withoutXYD = withoutXYD2.Union(withoutXYD3).ToList();

                        // For the reference structure, the reference footing point is put back at
                        // the front so it is the first point measured. This relies on its
                        // Structure2D having been set in the matching loop above.
                        if (fp.Structure2D.Name == structure.Key.Name)
                            withoutXYD = new List<FootingPoint> { fp }.Union(withoutXYD2).Union(withoutXYD3).ToList();

                        // Only the Point values are carried forward; footing type, size and ID do
                        // not reach the hole entries.
                        List<Point> removeDups2Points = new List<Point>();
                        foreach (var pt in withoutXYD)
                        {
                            removeDups2Points.Add(pt.Point);
                        }

                        // removeDup is always true and ccw always false here. Every point is added
                        // to removeDups, which is declared outside the structure loop and so
                        // gathers points from all structures. x_Min keeps, for each distinct X,
                        // the point with the smallest Y.
                        bool removeDup = true;
                        bool ccw = false;
                        if (removeDup)
                        {
                            Dictionary<double, Point> x_Min = new Dictionary<double, Point>();
                            foreach (Point pt in removeDups2Points)
                            {
                                if (!x_Min.ContainsKey(pt.X))
                                {
                                    x_Min.Add(pt.X, pt);
                                    removeDups.Add(pt);
                                }
                                else
                                {
                                    removeDups.Add(pt);
                                    if (x_Min[pt.X].Y > pt.Y) x_Min[pt.X] = pt;
                                }
                            }
                            // Only with ccw set would the list be rebuilt: all collected points
                            // removed and one lowest-Y point per X added back, sorted by X. With
                            // ccw false, removeDups2Points keeps its order and any repeated
                            // points.
                            if (ccw)
                            {
                                foreach (var p1 in removeDups)
                                {
                                    removeDups2Points.Remove(p1);
                                }
                                foreach (var p2 in x_Min)
                                {
                                    removeDups2Points.Add(p2.Value);
                                }
                                var orderedlist = removeDups2Points.OrderBy(vt => vt.X).ToList();
                                removeDups2Points = orderedlist;
                            }
                        }
                        // minY and maxY gather the lowest and highest Y among this structure's
                        // points.
                        double minY = 10000;
                        double maxY = 0;
                        // footingPointXYD is shared across structures, so hole numbering continues
                        // from its last key. If the first structure gave holes 1 to 4, the second
                        // starts at 5.
                        int totalHoles = footingPointXYD.Keys.Count > 0 ? footingPointXYD.Keys.Last() : 0;
                        foreach (Point point in removeDups2Points)
                        {
                            if (point.Y <= minY) minY = point.Y;
                            if (point.Y >= maxY) maxY = point.Y;
                        }

                        if (removeDups2Points.Count >= 1)
                        {
                            for (int i = 0; i < removeDups2Points.Count; i++)
                            {
                                #region XYD 2
                                // The reference point p and its structure come from the first
                                // point of the first structure, which is the reference footing
                                // when that structure matched. Later structures keep measuring
                                // from that same point. Before this loop, p holds the sender XYD's
                                // local point.
                                if (structureCount == 1)
                                {
                                    p = removeDups2Points[0];
                                    currentStructure = structure.Key;
                                }
                                // Each point is converted to site plan coordinates through its own
                                // structure, so distances between different structures share one
                                // frame.
                                var p2 = GetPointRelativeToSitePlan2D(p, currentStructure);
                                var p1 = GetPointRelativeToSitePlan2D(removeDups2Points[i], structure.Key);
                                var p3 = removeDups2Points[i];
                                var hole = Convert.ToInt32(totalHoles + 1);
                                totalHoles = hole;
                                // The X distance runs along a horizontal line at the reference Y,
                                // and the Y distance along a vertical line at the reference X,
                                // both scaled by _SketchScale; the diagonal uses the two-point
                                // overload. Example: reference (100, 50) and hole (130, 80)
                                // measure X from (100, 50) to (130, 50) and Y from (100, 50) to
                                // (100, 80). The reference has the smaller Y, so the Y texts get a
                                // minus and the X texts do not.
                                var _xDistance = GetDistance(p2.X, p2.Y, p1.X, p2.Y, _SketchScale);
                                var _yDistance = GetDistance(p2.X, p2.Y, p2.X, p1.Y, _SketchScale);
                                var _diagDistance = GetDistance(p2, p1);

                                // Each distance gets three texts: feet-inches and inch-only with
                                // _imperialDigits, and metric with _metricDigits. The table later
                                // shows one of them.
                                var x_dist = GetArchMeasurementFromDistance(_xDistance, _imperialDigits);
                                var y_dist = GetArchMeasurementFromDistance(_yDistance, _imperialDigits);
                                var d_dist = GetArchMeasurementFromDistance(_diagDistance, _imperialDigits);

                                var x_distInch = GetInchesFromDistance(_xDistance, _imperialDigits);
                                var y_distInch = GetInchesFromDistance(_yDistance, _imperialDigits);
                                var d_distInch = GetInchesFromDistance(_diagDistance, _imperialDigits);

                                var x_distmeasurement = GetMetricMeasurementFromDistance(_xDistance, _metricDigits);
                                var y_distmeasurement = GetMetricMeasurementFromDistance(_yDistance, _metricDigits);
                                var d_distmeasurement = GetMetricMeasurementFromDistance(_diagDistance, _metricDigits);


                                // The X texts get a minus when the point is left of the reference
                                // point. The Y texts get a minus when the point has the larger Y
                                // than the reference point. Only a feet-inches text exactly equal to 0'-0"
                                // followed by a space escapes the sign. The inch-only texts are
                                // never signed.
                                if (p2.X > p1.X && x_dist != string.Format("0'-0\" "))
                                {
                                    x_dist = string.Format("-{0}", x_dist);
                                    x_distmeasurement = string.Format("-{0}", x_distmeasurement);
                                }
                                if (p2.Y < p1.Y && y_dist != string.Format("0'-0\" "))
                                {
                                    y_dist = string.Format("-{0}", y_dist);
                                    y_distmeasurement = string.Format("-{0}", y_distmeasurement);
                                }

                                // The entry keeps the raw distances and every text. Point is the
                                // hole in site plan coordinates, and LocalPoint is the hole in its
                                // structure's own coordinates.
                                var footPoint = new XYD()
                                {
                                    HoleNumber = hole,
                                    X_Distance = _xDistance,
                                    Y_Distance = _yDistance,
                                    Diag_Distance = _diagDistance,
                                    X_DistanceText = x_dist,
                                    Y_DistanceText = y_dist,
                                    Diag_DistanceText = d_dist,
                                    X_Inch_DistanceText = x_distInch,
                                    Y_Inch_DistanceText = y_distInch,
                                    Diag_Inch_DistanceText = d_distInch,
                                    X_M_DistanceText = x_distmeasurement,
                                    Y_M_DistanceText = y_distmeasurement,
                                    Diag_M_DistanceText = d_distmeasurement,
                                    Point = p1,
                                    LocalPoint = p3,
                                    Structure2D = structure.Key
                                };

                                // Hole numbers rise by one on every pass, so Add never meets a
                                // duplicate key.
                                footingPointXYD.Add(hole, footPoint);

                                #endregion
                            }
                        }

                        // Every structure key is pointed at the same footingPointXYD dictionary
                        // object. After the loop, each entry holds every hole of every structure.
                        if (!_FootingHoleDictionary.ContainsKey(structure.Key))
                            _FootingHoleDictionary.Add(structure.Key, footingPointXYD);
                        else
                            _FootingHoleDictionary[structure.Key] = footingPointXYD;

                        #region MNAR Header
                        // A full table, with title and columns, is built for each structure from
                        // the shared footingPointXYD. So each later table also lists the holes of
                        // every structure before it.
                        StackPanel stackMNAR = new StackPanel()
                        {
                            Orientation = System.Windows.Controls.Orientation.Vertical,
                        };
                        StackPanel stackMNARLine = new StackPanel()
                        {
                            Orientation = System.Windows.Controls.Orientation.Horizontal,
                        };

                        var stackList = new List<StackPanel>();

                        // Reached only with _MaxRows zero; a single block then holds holes 1 up to
                        // the last hole number.
                        if (_MaxRows == 0)
                        {
                            _MaxRows = footingPointXYD.Last().Key;
                        }
                        // Columns 2 to 8 are asked for hole ranges in blocks of _MaxRows. For
                        // example, with _MaxRows 10, column 2 asks for holes 11 to 20 and column 3
                        // for holes 21 to 30. Column 1 asks for holes 1 to _MaxRows.
                        // Holes past eight blocks fall in no column.
                        var column1 = GetColumnHoles(footingPointXYD, 1, _MaxRows);
                        var column2 = GetColumnHoles(footingPointXYD, _MaxRows + 1, _MaxRows * 2);
                        var column3 = GetColumnHoles(footingPointXYD, (_MaxRows * 2) + 1, _MaxRows * 3);
                        var column4 = GetColumnHoles(footingPointXYD, (_MaxRows * 3) + 1, _MaxRows * 4);
                        var column5 = GetColumnHoles(footingPointXYD, (_MaxRows * 4) + 1, _MaxRows * 5);
                        var column6 = GetColumnHoles(footingPointXYD, (_MaxRows * 5) + 1, _MaxRows * 6);
                        var column7 = GetColumnHoles(footingPointXYD, (_MaxRows * 6) + 1, _MaxRows * 7);
                        var column8 = GetColumnHoles(footingPointXYD, (_MaxRows * 7) + 1, _MaxRows * 8);
                        int Item = 1;
                        // Item follows i. One column stack is built per requested column. Column 1
                        // creates the title row and each later column widens it by totalWidth, so
                        // with 3 columns the title spans 3 × totalWidth.
                        for (int i = 1; i <= _Columns; i++)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Name = string.Format("Column{0}", i),
                                Orientation = System.Windows.Controls.Orientation.Vertical,
                            };
                            if (i != 1) stackPanel.Margin = new Thickness(0, 0, 0, 0);
                            if (i == 1)
                            {
                                TextBox MNAR_TitleRow = new TextBox()
                                {
                                    Width = totalWidth,
                                    Text = FOT_Title,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                    IsHitTestVisible = false,
                                    FontSize = mnarHeight,
                                    Height = titleHeight,
                                    FontWeight = System.Windows.FontWeights.Bold,
                                    BorderThickness = BorderThickness,
                                    Background = grayColor

                                };
                                stackMNAR.Children.Add(MNAR_TitleRow);
                            }
                            else
                            {
                                // Children[0] is the title row added by column 1, which always
                                // runs first.
                                var titleRow = stackMNAR.Children[0] as TextBox;
                                titleRow.Width = titleRow.Width + totalWidth;
                            }
                            // The header row moves up by one border width so its top border
                            // overlaps the title's bottom border. Each data row below does the
                            // same with the row above it.
                            StackPanel stackMNARCOLUMN = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal,
                                Height = titleHeight,
                                IsHitTestVisible = false,
                                Margin = new Thickness(0, -singleHeight, 0, 0)
                            };

                            TextBox MNAR_Num = new TextBox()
                            {
                                Width = column1Width,
                                Text = "#",
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                FontSize = dataFontSize,
                                FontWeight = System.Windows.FontWeights.Bold,
                                BorderThickness = BorderThickness,
                                Background = darkGrayColor,
                                Margin = new Thickness(0, 0, 0, 0)
                            };
                            stackMNARCOLUMN.Children.Add(MNAR_Num);

                            TextBox MNAR_X = new TextBox()
                            {
                                Width = column2Width,
                                Text = "X",
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                FontSize = dataFontSize,
                                FontWeight = System.Windows.FontWeights.Bold,
                                BorderThickness = BorderThickness,
                                Background = darkGrayColor,
                                Margin = new Thickness(-singleHeight, 0, 0, 0)
                            };
                            stackMNARCOLUMN.Children.Add(MNAR_X);

                            TextBox MNAR_Y = new TextBox()
                            {
                                Width = column3Width,
                                Text = "Y",
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                FontSize = dataFontSize,
                                FontWeight = System.Windows.FontWeights.Bold,
                                BorderThickness = BorderThickness,
                                Background = darkGrayColor,
                                Margin = new Thickness(-singleHeight, 0, 0, 0)
                            };
                            stackMNARCOLUMN.Children.Add(MNAR_Y);

                            TextBox MNAR_Diag = new TextBox()
                            {
                                Width = column4Width,
                                Text = "DIAG",
                                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                FontSize = dataFontSize,
                                FontWeight = System.Windows.FontWeights.Bold,
                                BorderThickness = BorderThickness,
                                Background = darkGrayColor,
                                Margin = new Thickness(-singleHeight, 0, 0, 0)
                            };
                            stackMNARCOLUMN.Children.Add(MNAR_Diag);
                            stackPanel.Children.Add(stackMNARCOLUMN);

                            #endregion
                            #region MNAR Data
                            // Columns past 8 match no case and keep an empty dictionary, so they
                            // show only a header.
                            var dict = new Dictionary<int, XYD>();
                            switch (Item)
                            {
                                case 1:
                                    dict = column1;
                                    break;
                                case 2:
                                    dict = column2;
                                    break;
                                case 3:
                                    dict = column3;
                                    break;
                                case 4:
                                    dict = column4;
                                    break;
                                case 5:
                                    dict = column5;
                                    break;
                                case 6:
                                    dict = column6;
                                    break;
                                case 7:
                                    dict = column7;
                                    break;
                                case 8:
                                    dict = column8;
                                    break;
                            }
                            var cur = string.Empty;
                            // clr stays darkGrayColor, so every hole button gets the same
                            // background.
                            var clr = darkGrayColor;
                            foreach (KeyValuePair<int, XYD> dt in dict)
                            {
                                StackPanel stackMNARCOLUMNLine = new StackPanel()
                                {
                                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                                    Height = titleHeight,
                                    Margin = new Thickness(0, -singleHeight, 0, 0)
                                };

                                if (dt.Value.Structure2D != null && dt.Value.Structure2D.Name != cur)
                                {
                                    cur = dt.Value.Structure2D.Name;
                                }

                                // The tooltip shows the XYD's X and Y, then its local point in
                                // brackets, each rounded to whole numbers, then the structure
                                // name.
                                var sX = Math.Round(dt.Value.LocalPoint.X, 0);
                                var sY = Math.Round(dt.Value.LocalPoint.Y, 0);
                                var cX = Math.Round(dt.Value.X, 0);
                                var cY = Math.Round(dt.Value.Y, 0);

                                // Each hole number is a button whose Tag carries the hole's XYD,
                                // the same type this method reads from sender.Tag and
                                // LastButtonPressed.Tag. Its width and alignment follow the #
                                // header cell.
                                Button HOLE_Btn = new Button()
                                {
                                    Width = MNAR_Num.Width,
                                    Content = dt.Key.ToString(),
                                    HorizontalContentAlignment = MNAR_Num.HorizontalContentAlignment,
                                    VerticalContentAlignment = MNAR_Num.VerticalContentAlignment,
                                    FontSize = dataFontSize,
                                    FontWeight = Normal,
                                    BorderThickness = BorderThickness,
                                    BorderBrush = System.Windows.Media.Brushes.DarkGray,
                                    Background = clr,
                                    ToolTip = string.Format("{0}, {1} [{2}, {3}] - {4}", cX, cY, sX, sY, dt.Value.Structure2D.Name),
                                    Margin = new Thickness(0, 0, 0, 0),
                                    Tag = dt.Value
                                };
                                HOLE_Btn.Click += new RoutedEventHandler(HOLE_Btn_Click);
                                stackMNARCOLUMNLine.Children.Add(HOLE_Btn);

                                // showInches chooses the inch-only text over the feet-inches text,
                                // and the metric check below then overrides either. The Y and
                                // diagonal cells follow the same rule.
                                TextBox MNAR_X_Data = new TextBox()
                                {
                                    Width = MNAR_X.Width,
                                    Text = showInches ? dt.Value.X_Inch_DistanceText : dt.Value.X_DistanceText,
                                    HorizontalContentAlignment = MNAR_X.HorizontalContentAlignment,
                                    VerticalContentAlignment = MNAR_X.VerticalContentAlignment,
                                    IsReadOnly = true,
                                    FontSize = dataFontSize,
                                    FontWeight = Normal,
                                    BorderThickness = BorderThickness,
                                    Margin = new Thickness(-singleHeight, 0, 0, 0)
                                };

                                // With metric units on, the metric text replaces whichever
                                // imperial text was chosen.
                                if (_MainWindow.MetricUnits)
                                    MNAR_X_Data.Text = dt.Value.X_M_DistanceText;

                                stackMNARCOLUMNLine.Children.Add(MNAR_X_Data);

                                TextBox MNAR_Y_Data = new TextBox()
                                {
                                    Width = MNAR_Y.Width,
                                    Text = showInches ? dt.Value.Y_Inch_DistanceText : dt.Value.Y_DistanceText,
                                    HorizontalContentAlignment = MNAR_Y.HorizontalContentAlignment,
                                    VerticalContentAlignment = MNAR_Y.VerticalContentAlignment,
                                    IsReadOnly = true,
                                    FontSize = dataFontSize,
                                    FontWeight = Normal,
                                    BorderThickness = BorderThickness,
                                    Margin = new Thickness(-singleHeight, 0, 0, 0)
                                };

                                if (_MainWindow.MetricUnits)
                                    MNAR_Y_Data.Text = dt.Value.Y_M_DistanceText;

                                stackMNARCOLUMNLine.Children.Add(MNAR_Y_Data);

                                TextBox MNAR_Diag_Data = new TextBox()
                                {
                                    Width = MNAR_Diag.Width,
                                    Text = showInches ? dt.Value.Diag_Inch_DistanceText : dt.Value.Diag_DistanceText,
                                    HorizontalContentAlignment = MNAR_Diag.HorizontalContentAlignment,
                                    VerticalContentAlignment = MNAR_Diag.VerticalContentAlignment,
                                    IsReadOnly = true,
                                    FontSize = dataFontSize,
                                    FontWeight = Normal,
                                    BorderThickness = BorderThickness,
                                    Margin = new Thickness(-singleHeight, 0, 0, 0)
                                };

                                if (_MainWindow.MetricUnits)
                                    MNAR_Diag_Data.Text = dt.Value.Diag_M_DistanceText;

                                stackMNARCOLUMNLine.Children.Add(MNAR_Diag_Data);
                                stackPanel.Children.Add(stackMNARCOLUMNLine);
                            }
                            stackList.Add(stackPanel);
                            Item++;
                        }
                        // The column stacks are placed side by side in one horizontal row under
                        // the title.
                        foreach (var stack in stackList)
                        {
                            stackMNARLine.Children.Add(stack);
                        }
                        stackMNAR.Children.Add(stackMNARLine);
                        #endregion
                        // Each structure's table goes onto the canvas with no Canvas position, so
                        // every structure's table sits at the canvas's top-left corner.
                        motCanvas.Children.Add(stackMNAR);
                    }
                    #endregion
                    // _MLT_TableShown is set, the canvas is added to the design panel and becomes
                    // MOT_Table_Canvas, and MLT_Items_Count takes the count returned by
                    // CreateMountLocationsTable.
                    _MLT_TableShown = true;

                    designPanel.Children.Add(motCanvas);
                    MOT_Table_Canvas = motCanvas;
                    MLT_Items_Count = Items_Count;
                }
            }
        }
        #endregion

        /// <summary>
        /// Groups _FootingPoints by footing type and size and totals the quantity per group in
        /// uniqueFootingTypes. Entries already in uniqueFootingTypes are added to, not reset, and
        /// the first item stored for each key is the object whose Qty grows.
        /// </summary>
        private void UpdateuniqueFootingTypes()
        {
            foreach (FootingPoint item in _FootingPoints)
            {
                var ftype = item.FootingType;
                // Sizes are joined as width x length x depth, giving keys such as
                // PostFooting|12x24x30.
                var key = string.Format("{0}x{1}x{2}", item.FootingWidth, item.FootingLength, item.FootingDepth);
                string uniqueFootingTypeKey = $"{ftype}|{key}";

                // A surface-mounted item is grouped under its SM_PartNumber instead of its footing
                // type when its SM_Qty is not "0" and its post file name contains "-SM" or equals
                // "N/A". Such items of one part and size then share a row.
                if (item.MountingType == ActiveMountEnum.Surface && item.SM_Qty != "0")
                    if (item.PostFilename.Contains("-SM") || item.PostFilename == "N/A")
                        uniqueFootingTypeKey = $"{item.SM_PartNumber}|{key}";

                // A new key starts at int.Parse(SM_Qty) for a surface item, else at 1. One listed
                // key keeps the item's own Qty instead. Later surface items add int.Parse(SM_Qty),
                // which throws on non-numeric text, while other items add their Qty.
                if (!uniqueFootingTypes.ContainsKey(uniqueFootingTypeKey))
                {
                    if (uniqueFootingTypeKey != "AE-1025|12x24x25")
                        item.Qty = item.MountingType == ActiveMountEnum.Surface ? int.Parse(item.SM_Qty) : 1;

                    // The item itself is stored, so the Qty set above and the later additions
                    // change that FootingPoint inside _FootingPoints.
                    uniqueFootingTypes.Add(uniqueFootingTypeKey, item);
                }
                else
                    uniqueFootingTypes[uniqueFootingTypeKey].Qty +=
                        item.MountingType == ActiveMountEnum.Surface ? int.Parse(item.SM_Qty) : item.Qty;
            }
        }
    }
}
