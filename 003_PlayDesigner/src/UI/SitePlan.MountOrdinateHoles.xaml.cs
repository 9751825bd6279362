/*
 * Builds the mount ordinate table on the site plan: a grid that numbers every footing hole and
 * lists its X, Y and diagonal distance from an origin footing. It also tallies footings by type
 * and size. CreateMOT_Table reads _FootingPointsDictionary and settles the row and column counts.
 * It calls CreateMountLocationsTable first, because that call's item count can push this table
 * down. It then puts the selected structure's footings first, measures each hole in site-plan
 * coordinates, stores the holes in _FootingHoleDictionary and adds a Canvas tagged "MOT_TABLE" to
 * the design panel. UpdateuniqueFootingTypes separately groups _FootingPoints into
 * uniqueFootingTypes and sums their quantities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the whole table from the XYD held in the button's Tag. Columns and MaxRows are
        /// starting values only: they can be replaced and are written back to MOT_ColumnsTb and
        /// MOT_RowsTb. showInches picks the inch-only text over the feet-and-inches text, and
        /// metric units override both. The method returns nothing. Its results are the canvas added
        /// to designPanel, MOT_Table_Canvas, _FootingHoleDictionary and MLT_Items_Count.
        /// </summary>
        private void CreateMOT_Table(Button sender, PanelControl2D designPanel, double dataFontSize, int Columns, int MaxRows, bool showInches, Thickness margin)
        {
            // Holds the mount locations table's item count. It stays 0 when there are no footings,
            // and that 0 is written to MLT_Items_Count at the end.
            int count = 0;

            // When the Tag is null or not an XYD, nothing is built and MLT_Items_Count keeps its
            // old value.
            if (sender.Tag != null)
            {
                if (sender.Tag is XYD)
                {
                    XYD Xyd = sender.Tag as XYD;
                    int columns = Convert.ToInt32(Columns);

                    // This origin is only a default. Inside the structure loop it is replaced by
                    // the first footing of the first structure.
                    Point localPoint = Xyd != null ? Xyd.LocalPoint : new Point(0, 0);

                    Component2D component2D = null;

                    // The hole map is emptied before each rebuild, so holes from an earlier table
                    // never carry over into this one.
                    this._FootingHoleDictionary.Clear();

                    //Get max row count from overall dictionary...
                    int totalFootingCount = 0;
                    // Sums the footings of every structure. For example, structures with 6 and 9
                    // footings give 15, and that total drives the row count.
                    foreach (var entry in this._FootingPointsDictionary)
                    {
                        totalFootingCount += entry.Value.Count();
                    }

                    // A MaxRows of 0 means no limit: every footing goes into one column, and the
                    // rows text box shows that count.
                    if (MaxRows == 0)
                    {
                        MaxRows = totalFootingCount;
                        this.MOT_RowsTb.Text = totalFootingCount.ToString();
                    }

                    int rows = Convert.ToInt32(MaxRows);

                    var itemCount = totalFootingCount;
                    // This is the fewest rows that fit every footing into the given columns. With
                    // 23 footings and 3 columns it is ceil(7.67) = 8. If MaxRows was 5, the rows
                    // are then raised to 8.
                    var newRowCount = Math.Ceiling(Convert.ToDouble(itemCount) / (double)Columns);

                    if (newRowCount > rows)
                    {
                        this.MOT_RowsTb.Text = newRowCount.ToString();
                        MaxRows = Convert.ToInt32(newRowCount);
                        rows = Convert.ToInt32(MaxRows);
                    }

                    // With more than one column, or more than 60 rows, both values are replaced by
                    // the out values of GetTableRowsAndColumns before they are shown.
                    if (columns > 1 || rows > 60) //auto configure Columns and Max rows - avoid Footings Col Alignment issue
                    {
                        this.GetTableRowsAndColumns(out columns, out rows);
                    }

                    this.MOT_ColumnsTb.Text = columns.ToString();
                    this.MOT_RowsTb.Text = rows.ToString();

                    if (totalFootingCount > 0)
                    {
                        // The mount locations table is built first. Its returned item count is
                        // later used to push this table down when no margin has been saved.
                        count = this.CreateMountLocationsTable(Xyd, this.SitePlan2D, dataFontSize, TopViewSiteInformation.Instance.MLTMargin);

                        // Every size is scaled from the font size. At 10pt a cell is 20 high, the
                        // # column is 30 wide and each distance column is 48 wide, or 58 in
                        // metric, which leaves room for longer metric text.
                        var headerFontSize = dataFontSize + 0.5;
                        var margins = dataFontSize / 7;

                        var cellHeight = dataFontSize * 2;
                        var itemWidth = dataFontSize * 3;
                        var xWidth = dataFontSize * 4.8;
                        var yWidth = dataFontSize * 4.8;
                        var digWidth = dataFontSize * 4.8;

                        if (_MainWindow.MetricUnits)
                        {
                            xWidth = dataFontSize * 5.8;
                            yWidth = dataFontSize * 5.8;
                            digWidth = dataFontSize * 5.8;
                        }

                        // Each cell after the first shifts left by margins, so their borders
                        // overlap. The title therefore loses three margins of width. At 10pt
                        // imperial that is 30 + 48*3 - 3*(10/7), about 169.7.
                        var titleBoxWidth = itemWidth + xWidth + yWidth + digWidth - (margins * 3);

                        Brush backColor = Brushes.LightGray;
                        Brush titleColor = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                        Brush special = ColorHelper.GetBrushFromHexString("#FF95EBEE");

                        Thickness cellMargin = new Thickness(margins);

                        FontWeight headerText = FontWeights.Normal;
                        FontWeight footerText = FontWeights.Bold;

                        Point point = new Point();

                        // This one dictionary is shared by every structure in the loop below. Hole
                        // numbers keep running across structures, and each structure's entry in
                        // _FootingHoleDictionary points at the same growing dictionary.
                        Dictionary<int, XYD> Footing_Hole_Dictionary = new Dictionary<int, XYD>();

                        if (this._FootingPointsDictionary.Count > 0)
                        {
                            point = this._FootingPointsDictionary.First().Value.First().Point;
                        }

                        List<Point> points = new List<Point>();

                        // When a button was pressed last and its Tag is an XYD, that XYD replaces
                        // the sender's. Everything after this point works from that selection.
                        if (LastButtonPressed != null)
                        {
                            if (LastButtonPressed.Tag != null)
                            {
                                if (LastButtonPressed.Tag is XYD)
                                {
                                    Xyd = LastButtonPressed.Tag as XYD;

                                    point = Xyd.LocalPoint;

                                    Console.WriteLine(String.Format("XYD Point[{0},{1}]", Xyd.X, Xyd.Y));
                                    Console.WriteLine(String.Format("XYD Local Point[{0},{1}]", Xyd.LocalPoint.X, Xyd.LocalPoint.Y));
                                    Console.WriteLine(String.Format("Structure: {0}", Xyd.Structure2D.Name));
                                    Console.WriteLine(String.Format("- - - - - - - - - - - - - - - - - - - - - - -"));
                                }
                            }
                        }

                        Dictionary<Component2D, List<FootingPoint>> selectedFootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
                        Dictionary<Component2D, List<FootingPoint>> otherFootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();

                        // Splits the footings into the structure whose name matches the selected
                        // XYD and all the others. The selected structure's list starts with the
                        // selected footing.
                        foreach (var kvp in this._FootingPointsDictionary)
                        {
                            if (Xyd.Structure2D.Name == kvp.Key.Name)
                            {
                                Xyd.Footing_Point.Structure2D = Xyd.Structure2D;
                                List<FootingPoint> _fps = new List<FootingPoint>() { Xyd.Footing_Point };

                                foreach (var fp in kvp.Value)
                                {
                                    // Positions are rounded to whole units before they are
                                    // compared. A selected X of 120.4 and a footing world X of
                                    // 119.6 both round to 120, so they count as the same footing.
                                    double _x = Math.Round(Xyd.X, 0);
                                    double _y = Math.Round(Xyd.Y, 0);

                                    double fp_x = Math.Round(fp.WorldPoint.X, 0);
                                    double fp_y = Math.Round(fp.WorldPoint.Y, 0);

                                    // A matching footing is not added a second time. Its data is
                                    // copied onto the selected footing at the head of the list, so
                                    // that entry carries the stored type, sizes, ID and points.
                                    if (fp_x == _x && fp_y == _y)
                                    {
                                        _fps.First().Filename = fp.Filename;
                                        _fps.First().FootingAngle = fp.FootingAngle;
                                        _fps.First().FootingDepth = fp.FootingDepth;
                                        _fps.First().FootingLength = fp.FootingLength;
                                        _fps.First().FootingType = fp.FootingType;
                                        _fps.First().FootingWidth = fp.FootingWidth;
                                        _fps.First().ID = fp.ID;
                                        _fps.First().Point = fp.Point;
                                        _fps.First().PostFilename = fp.PostFilename;
                                        _fps.First().WorldPoint = fp.WorldPoint;
                                    }
                                    else
                                    {
                                        _fps.Add(fp);
                                    }
                                }

                                selectedFootingPointsDictionary.Add(kvp.Key, _fps);
                            }
                            else
                            {
                                otherFootingPointsDictionary.Add(kvp.Key, kvp.Value);
                            }
                        }

                        // The sorted map starts as the selected-structure map itself, not a copy.
                        // The selected structure is added first, and every other structure is
                        // appended after it.
                        Dictionary<Component2D, List<FootingPoint>> sortedFootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
                        sortedFootingPointsDictionary = selectedFootingPointsDictionary;

                        // The keys are collected into a separate list first. Entries are removed
                        // from otherFootingPointsDictionary while moving them, and doing that
                        // during a direct enumeration of the same dictionary would throw.
                        List<Component2D> structure2Ds = new List<Component2D>();

                        foreach (var kvp in otherFootingPointsDictionary)
                        {
                            structure2Ds.Add(kvp.Key);
                        }

                        foreach (var struct2D in structure2Ds)
                        {
                            List<FootingPoint> fps = otherFootingPointsDictionary[struct2D];
                            otherFootingPointsDictionary.Remove(struct2D);
                            sortedFootingPointsDictionary.Add(struct2D, fps);
                        }

                        this.MOT_Margin = new Thickness(this._MountOrdinateTableMargin.X, this._MountOrdinateTableMargin.Y, 0, 0);

                        // When no margin has been saved, the table is placed 40 to the right of TR
                        // and 20 pixels lower per mount-location row. For example, 5 rows move it
                        // down 100.
                        if (TopViewSiteInformation.Instance.MOTMargin == new Thickness(0))
                        {
                            this.MLT_Items_Count = count;
                            int pixelMargin = this.MLT_Items_Count * 20;

                            this.MOT_Margin = new Thickness(this.TR.X + 40, this.TR.Y + pixelMargin, 0, 0);
                            // Reads the margin of the canvas that MOT_Table_Canvas holds at this
                            // moment. That is the one from the previous build, because the new
                            // canvas is stored only at the end.
                            this._MountOrdinateTableMargin = new Point(MOT_Table_Canvas.Margin.Left, MOT_Table_Canvas.Margin.Top);
                        }

                        Canvas MOT_Canvas = new Canvas()
                        {
                            Margin = TopViewSiteInformation.Instance.MOTMargin,
                            Tag = "MOT_TABLE",
                        };

                        // count2 counts the structures visited. Only the first structure, which is
                        // the selected one, sets the origin that every hole in every structure is
                        // measured from.
                        int count2 = 0;
                        foreach (var structuresFootPoints in sortedFootingPointsDictionary)
                        {
                            count2++;

                            FootingPoint fp = Xyd != null ? Xyd.Footing_Point : new FootingPoint();

                            // Post footings come first and other footing types second, each sorted
                            // by local X. The selected footing's own point is left out of both
                            // lists, so it is not listed twice.
                            var fp1 = structuresFootPoints.Value.ToList().Where(vt => vt.FootingType == "PostFooting" && vt.Point != Xyd.Point).OrderBy(vt => vt.Point.X);
                            var fp2 = structuresFootPoints.Value.ToList().Where(vt => vt.FootingType != "PostFooting" && vt.Point != Xyd.Point).OrderBy(vt => vt.Point.X);

                            var fp1List = fp1.ToList();
                            var fp2List = fp2.ToList();

                            var join1 = fp1List.Union(fp2List).ToList();

                            // For the selected structure, the selected footing is put at the head
                            // of the list. It becomes hole 1 and the origin that all distances are
                            // measured from.
                            if (fp.Structure2D.Name == structuresFootPoints.Key.Name)
                                join1 = new List<FootingPoint>() { fp }.Union(fp1List).Union(fp2List).ToList();

                            List<Point> footingPoints = new List<Point>();

                            foreach (var footingPoint in join1)
                            {
                                footingPoints.Add(footingPoint.Point);
                            }

                            bool scrubPointsToOnlyInclude_X_Intercepts = true;

                            if (scrubPointsToOnlyInclude_X_Intercepts)
                            {
                                Dictionary<double, Point> xIntercepts = new Dictionary<double, Point>();

                                foreach (var fpPoint in footingPoints)
                                {
                                    if (!xIntercepts.ContainsKey(fpPoint.X))
                                    {
                                        xIntercepts.Add(fpPoint.X, fpPoint);
                                        points.Add(fpPoint);
                                    }
                                    else
                                    {
                                        points.Add(fpPoint);

                                        if (xIntercepts[fpPoint.X].Y > fpPoint.Y)
                                            xIntercepts[fpPoint.X] = fpPoint;
                                    }
                                }
                            }

                            double _minYDistance = 10000;
                            double _maxYDistance = 0;

                            // Numbering continues from the last key already added. If the first
                            // structure produced holes 1 to 7, the next structure starts at 8.
                            int holeCount = Footing_Hole_Dictionary.Keys.Count > 0 ? Footing_Hole_Dictionary.Keys.Last() : 0;

                            foreach (var p in footingPoints)
                            {
                                if (p.Y <= _minYDistance)
                                    _minYDistance = p.Y;

                                if (p.Y >= _maxYDistance)
                                    _maxYDistance = p.Y;
                            }

                            // A structure with no footings adds no holes, but it still gets a
                            // table with headers below.
                            if (footingPoints.Count >= 1)
                            {
                                for (int i = 0; i < footingPoints.Count; i++)
                                {
                                    if (count2 == 1)
                                    {
                                        // On the first structure the origin is reset to its first
                                        // footing on every pass. That value does not change within
                                        // the structure, so the origin is fixed by the first
                                        // point.
                                        localPoint = footingPoints[0];

                                        component2D = structuresFootPoints.Key;
                                    }

                                    // Both points are converted into site-plan coordinates through
                                    // their own structures. Holes on different structures can then
                                    // be measured against the one origin.
                                    Point p1 = this.GetPointRelativeToSitePlan2D(localPoint, component2D);
                                    Point p2 = this.GetPointRelativeToSitePlan2D(footingPoints[i], structuresFootPoints.Key);

                                    Point p3 = footingPoints[i];

                                    int holeNumber = Convert.ToInt32(holeCount + 1);
                                    holeCount = holeNumber;

                                    // X and Y are measured along the axes by holding the other
                                    // coordinate at the origin's value. With origin (100,200) and
                                    // hole (160,120), X spans (100,200) to (160,200) and Y spans
                                    // (100,200) to (100,120). Both are scaled by _SketchScale.
                                    double xDistance = GetDistance(p1.X, p1.Y, p2.X, p1.Y, this._SketchScale);
                                    double yDistance = GetDistance(p1.X, p1.Y, p1.X, p2.Y, this._SketchScale);
                                    double diagDistance = GetDistance(p1, p2);

                                    string xDist = this.GetArchMeasurementFromDistance(xDistance, this._imperialDigits, true);
                                    string yDist = this.GetArchMeasurementFromDistance(yDistance, this._imperialDigits, true);
                                    string diagDist = this.GetArchMeasurementFromDistance(diagDistance, this._imperialDigits, true);

                                    string xDistInch = this.GetInchesFromDistance(xDistance, this._imperialDigits, true);
                                    string yDistInch = this.GetInchesFromDistance(yDistance, this._imperialDigits, true);
                                    string diagDistInch = this.GetInchesFromDistance(diagDistance, this._imperialDigits, true);

                                    string xDistMetric = this.GetMetricMeasurementFromDistance(xDistance, this._metricDigits, true);
                                    string yDistMetric = this.GetMetricMeasurementFromDistance(yDistance, this._metricDigits, true);
                                    string diagDistMetric = this.GetMetricMeasurementFromDistance(diagDistance, this._metricDigits, true);

                                    // The formatters return unsigned text, so the sign is added
                                    // here. A hole left of the origin gets a minus sign on its X.
                                    // The comparison uses the converted origin p1 against the
                                    // converted p2, so both values are in the same frame.
                                    if (p1.X > p2.X && xDist != string.Format("0'-0\" ")) //closer than local zero
                                    {
                                        xDist = string.Format("-{0}", xDist);
                                        xDistMetric = string.Format("-{0}", xDistMetric);
                                    }

                                    // In WPF screen coordinates Y grows downward. A hole drawn
                                    // below the origin therefore has the larger Y and gets a minus
                                    // sign on its Y text.
                                    if (p1.Y < p2.Y && yDist != string.Format("0'-0\" ")) //closer than local zero
                                    {
                                        yDist = string.Format("-{0}", yDist);
                                        yDistMetric = string.Format("-{0}", yDistMetric);
                                    }

                                    // Each hole keeps the raw distances, the feet-and-inches, inch
                                    // and metric text, its site-plan position in Point, its
                                    // structure-local position in LocalPoint, and its structure.
                                    XYD curHole = new XYD()
                                    {
                                        HoleNumber = holeNumber,

                                        X_Distance = xDistance,
                                        Y_Distance = yDistance,
                                        Diag_Distance = diagDistance,

                                        X_DistanceText = xDist,
                                        Y_DistanceText = yDist,
                                        Diag_DistanceText = diagDist,

                                        X_Inch_DistanceText = xDistInch,
                                        Y_Inch_DistanceText = yDistInch,
                                        Diag_Inch_DistanceText = diagDistInch,

                                        X_M_DistanceText = xDistMetric,
                                        Y_M_DistanceText = yDistMetric,
                                        Diag_M_DistanceText = diagDistMetric,

                                        Point = p2,
                                        LocalPoint = p3,

                                        Structure2D = structuresFootPoints.Key,
                                    };

                                    Footing_Hole_Dictionary.Add(holeNumber, curHole);
                                }

                            }

                            // Adds or replaces the entry for this structure, so a structure that
                            // shows up twice never makes the add throw.
                            if (!this._FootingHoleDictionary.ContainsKey(structuresFootPoints.Key))
                                this._FootingHoleDictionary.Add(structuresFootPoints.Key, Footing_Hole_Dictionary);
                            else this._FootingHoleDictionary[structuresFootPoints.Key] = Footing_Hole_Dictionary;

                            StackPanel table = new StackPanel()
                            {
                                Orientation = Orientation.Vertical
                            };

                            StackPanel columns_SP = new StackPanel()
                            {
                                Orientation = Orientation.Horizontal,
                            };

                            List<StackPanel> columnPanels = new List<StackPanel>();

                            // A rows value of 0 would make every slice empty. It falls back to the
                            // highest hole number, which puts all holes in the first column.
                            if (rows == 0)
                            {
                                rows = Footing_Hole_Dictionary.Last().Key;
                            }

                            // Every column is sliced using rows, so the column boundaries come
                            // from one size. Holes past rows*8 fall in
                            // none of the slices, which matches the eight-column limit in the
                            // switch below.
                            var col1 = this.GetColumnHoles(Footing_Hole_Dictionary, 1, rows);
                            // For example, with rows = 10 the slices request holes 1–10, 11–20 and
                            // so on up to 71–80.
                            var col2 = this.GetColumnHoles(Footing_Hole_Dictionary, rows + 1, rows * 2);
                            var col3 = this.GetColumnHoles(Footing_Hole_Dictionary, rows * 2 + 1, rows * 3);
                            var col4 = this.GetColumnHoles(Footing_Hole_Dictionary, rows * 3 + 1, rows * 4);
                            var col5 = this.GetColumnHoles(Footing_Hole_Dictionary, rows * 4 + 1, rows * 5);
                            var col6 = this.GetColumnHoles(Footing_Hole_Dictionary, rows * 5 + 1, rows * 6);
                            var col7 = this.GetColumnHoles(Footing_Hole_Dictionary, rows * 6 + 1, rows * 7);
                            var col8 = this.GetColumnHoles(Footing_Hole_Dictionary, rows * 7 + 1, rows * 8);

                            int columnIndex = 1;

                            // One column panel is built per requested column, and columnIndex
                            // follows i. Past the eighth column, col stays empty, so those columns
                            // show only their header row.
                            for (int i = 1; i <= columns; i++)
                            {
                                StackPanel column = new StackPanel()
                                {
                                    Name = string.Format("Column{0}", i),
                                    Orientation = Orientation.Vertical
                                };

                                if (i != 1)
                                    column.Margin = new Thickness(0, 0, 0, 0);

                                // The first column creates the table title. Each later column
                                // widens that same title by one column's width, so with 3 columns
                                // the title spans 3 × titleBoxWidth.
                                if (i == 1)
                                {
                                    TextBox titleBox = new TextBox()
                                    {
                                        Width = titleBoxWidth,
                                        Text = MOT_Title,
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        HorizontalContentAlignment = HorizontalAlignment.Center,
                                        VerticalContentAlignment = VerticalAlignment.Center,
                                        IsHitTestVisible = false,
                                        FontSize = headerFontSize,
                                        Height = cellHeight,
                                        FontWeight = footerText,
                                        BorderThickness = cellMargin,
                                        Background = backColor,
                                    };

                                    table.Children.Add(titleBox);
                                }
                                else
                                {
                                    var titleBox = (table.Children[0] as TextBox);
                                    titleBox.Width += titleBoxWidth;
                                }

                                // The negative top margin pulls each row up by one border
                                // thickness, so the borders of stacked rows overlap instead of
                                // doubling.
                                StackPanel key = new StackPanel()
                                {
                                    Orientation = Orientation.Horizontal,

                                    Height = cellHeight,
                                    IsHitTestVisible = false,

                                    Margin = new Thickness(0, (-margins), 0, 0),
                                };

                                TextBox numberBox = new TextBox()
                                {
                                    Width = itemWidth,
                                    Text = "#",

                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,

                                    FontSize = dataFontSize,
                                    FontWeight = footerText,

                                    BorderThickness = cellMargin,

                                    Background = titleColor,

                                    Margin = new Thickness(0, 0, 0, 0)
                                };

                                key.Children.Add(numberBox);

                                // The negative left margin overlaps this cell's border with its
                                // left neighbour's. This is why the title width subtracts three
                                // margins.
                                TextBox xBox = new TextBox()
                                {
                                    Width = xWidth,
                                    Text = "X",

                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,

                                    FontSize = dataFontSize,
                                    FontWeight = footerText,

                                    BorderThickness = cellMargin,

                                    Background = titleColor,

                                    Margin = new Thickness(-margins, 0, 0, 0)
                                };

                                key.Children.Add(xBox);

                                TextBox yBox = new TextBox()
                                {
                                    Width = yWidth,
                                    Text = "Y",

                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,

                                    FontSize = dataFontSize,
                                    FontWeight = footerText,

                                    BorderThickness = cellMargin,

                                    Background = titleColor,

                                    Margin = new Thickness(-margins, 0, 0, 0)
                                };

                                key.Children.Add(yBox);

                                TextBox digBox = new TextBox()
                                {
                                    Width = digWidth,
                                    Text = "DIAG",
                                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontSize = dataFontSize,
                                    FontWeight = footerText,
                                    BorderThickness = cellMargin,
                                    Background = titleColor,
                                    Margin = new Thickness(-margins, 0, 0, 0)
                                };

                                key.Children.Add(digBox);

                                column.Children.Add(key);

                                Dictionary<int, XYD> col = new Dictionary<int, XYD>();

                                switch (columnIndex)
                                {
                                    //note: NEVER MORE THAN 8 COLUMNS
                                    case 1:
                                        col = col1;
                                        break;
                                    case 2:
                                        col = col2;
                                        break;
                                    case 3:
                                        col = col3;
                                        break;
                                    case 4:
                                        col = col4;
                                        break;
                                    case 5:
                                        col = col5;
                                        break;
                                    case 6:
                                        col = col6;
                                        break;
                                    case 7:
                                        col = col7;
                                        break;
                                    case 8:
                                        col = col8;
                                        break;
                                }

                                string lastName = string.Empty;
                                // Every hole button uses the same header background.
                                var hbackColor = titleColor;

                                foreach (var pp in col)
                                {
                                    StackPanel row = new StackPanel()
                                    {
                                        Orientation = Orientation.Horizontal,

                                        Height = cellHeight,

                                        Margin = new Thickness(0, (-margins), 0, 0)
                                    };

                                    if (pp.Value.Structure2D != null)
                                    {
                                        if (pp.Value.Structure2D.Name != lastName)
                                        {
                                            lastName = pp.Value.Structure2D.Name;
                                        }
                                    }

                                    // The tooltip shows the XYD's own X and Y rounded, then its
                                    // local point rounded in brackets, then the structure number.
                                    double x = Math.Round(pp.Value.LocalPoint.X, 0);
                                    double y = Math.Round(pp.Value.LocalPoint.Y, 0);

                                    double _x = Math.Round(pp.Value.X, 0);
                                    double _y = Math.Round(pp.Value.Y, 0);

                                    // The button carries its XYD in Tag, so HOLE_Btn_Click can
                                    // tell which hole was clicked.
                                    Button hole = new Button()
                                    {
                                        Width = numberBox.Width,
                                        Content = pp.Key.ToString(),

                                        HorizontalContentAlignment = numberBox.HorizontalContentAlignment,
                                        VerticalContentAlignment = numberBox.VerticalContentAlignment,

                                        FontSize = dataFontSize,
                                        FontWeight = headerText,

                                        BorderThickness = cellMargin,
                                        BorderBrush = Brushes.DarkGray,
                                        Background = hbackColor,

                                        ToolTip = string.Format("{0}, {1} [{2}, {3}] - {4}", _x, _y, x, y, pp.Value.Structure2D.DesignTab.KCD_Data.StructureNumber),

                                        Margin = new Thickness(0, 0, 0, 0),

                                        Tag = pp.Value,

                                    };

                                    hole.Click += this.HOLE_Btn_Click;

                                    row.Children.Add(hole);

                                    // showInches chooses between the inch-only text and the
                                    // feet-and-inches text. In metric mode the text is replaced
                                    // right after with the metric value. The same rule applies to
                                    // the Y and diagonal cells.
                                    TextBox holeX = new TextBox()
                                    {
                                        Width = xBox.Width,
                                        Text = showInches ? pp.Value.X_Inch_DistanceText : pp.Value.X_DistanceText,

                                        HorizontalContentAlignment = xBox.HorizontalContentAlignment,
                                        VerticalContentAlignment = xBox.VerticalContentAlignment,

                                        IsReadOnly = true,


                                        FontSize = dataFontSize,
                                        FontWeight = headerText,

                                        BorderThickness = cellMargin,

                                        Margin = new Thickness(-margins, 0, 0, 0)
                                    };

                                    if (_MainWindow.MetricUnits)
                                        holeX.Text = pp.Value.X_M_DistanceText;

                                    row.Children.Add(holeX);

                                    TextBox holeY = new TextBox()
                                    {
                                        Width = yBox.Width,
                                        Text = showInches ? pp.Value.Y_Inch_DistanceText : pp.Value.Y_DistanceText,

                                        HorizontalContentAlignment = yBox.HorizontalContentAlignment,
                                        VerticalContentAlignment = yBox.VerticalContentAlignment,

                                        IsReadOnly = true,

                                        FontSize = dataFontSize,
                                        FontWeight = headerText,

                                        BorderThickness = cellMargin,

                                        Margin = new Thickness(-margins, 0, 0, 0),
                                    };

                                    if (_MainWindow.MetricUnits)
                                        holeY.Text = pp.Value.Y_M_DistanceText;

                                    row.Children.Add(holeY);

                                    TextBox holeDig = new TextBox()
                                    {
                                        Width = digBox.Width,
                                        Text = showInches ? pp.Value.Diag_Inch_DistanceText : pp.Value.Diag_DistanceText,

                                        HorizontalContentAlignment = digBox.HorizontalContentAlignment,
                                        VerticalContentAlignment = digBox.VerticalContentAlignment,

                                        IsReadOnly = true,

                                        FontSize = dataFontSize,
                                        FontWeight = headerText,

                                        BorderThickness = cellMargin,

                                        Margin = new Thickness(-margins, 0, 0, 0),
                                    };

                                    if (_MainWindow.MetricUnits)
                                        holeDig.Text = pp.Value.Diag_M_DistanceText;

                                    row.Children.Add(holeDig);

                                    column.Children.Add(row);
                                }

                                columnPanels.Add(column);
                                columnIndex++;
                            }

                            foreach (StackPanel col in columnPanels)
                            {
                                columns_SP.Children.Add(col);
                            }

                            // Each structure's table is added as one more child of the same
                            // canvas.
                            table.Children.Add(columns_SP);
                            MOT_Canvas.Children.Add(table);
                        }

                        // The new canvas is stored so the next build can read its margin.
                        this._MLT_TableShown = true;
                        designPanel.Children.Add(MOT_Canvas);
                        this.MOT_Table_Canvas = MOT_Canvas;
                    }

                    // Set even when there are no footings, in which case it becomes 0.
                    this.MLT_Items_Count = count;
                }
            }
        }

        /// <summary>
        /// Groups _FootingPoints by footing type plus width x length x depth, and sums their
        /// quantities into uniqueFootingTypes. Existing entries are added to, not replaced. Running
        /// this twice over the same footings without emptying the dictionary doubles the totals.
        /// </summary>
        private void UpdateuniqueFootingTypes()
        {
            foreach (var fp in this._FootingPoints)
            {
                string key = fp.FootingType;
                // For example, type PostFooting with sizes 12, 12 and 36 gives the key
                // "PostFooting|12x12x36".
                string value = String.Format("{0}x{1}x{2}", fp.FootingWidth, fp.FootingLength, fp.FootingDepth);

                string totalKey = key + "|" + value;

                // A surface-mounted footing with a nonzero SM quantity is grouped by its SM part
                // number instead of its type. This applies only when its post file name contains
                // "-SM" or is "N/A". The size part of the key stays the same.
                if (fp.MountingType == ActiveMountEnum.SM && fp.SM_Qty != "0")
                {
                    if (fp.PostFilename.Contains("-SM") || fp.PostFilename == "N/A")
                        totalKey = fp.SM_PartNumber + "|" + value;
                }

                // Two non-SM footings with the same key and Qty 1 give a total of 2. Two SM
                // footings with SM_Qty "4" give 4 and then 8. int.Parse throws a FormatException
                // when SM_Qty is not an integer string.
                if (!this.uniqueFootingTypes.ContainsKey(totalKey))
                {
                    // The first footing of a key has its quantity reset to its SM quantity when
                    // surface-mounted, otherwise to 1, before counting starts. The one key excluded
                    // here keeps whatever Qty it came with, and this changes the stored
                    // FootingPoint itself.
                    if (totalKey != "AE-1025|12x24x25") //fixes DUPLICATE QTY ERROR - AE-1025 is not supposed to have qty>1
                        fp.Qty = fp.MountingType == ActiveMountEnum.SM ? (int.Parse(fp.SM_Qty)) : 1;

                    this.uniqueFootingTypes.Add(totalKey, fp);
                }
                else
                    this.uniqueFootingTypes[totalKey].Qty += fp.MountingType == ActiveMountEnum.SM ? (int.Parse(fp.SM_Qty)) : fp.Qty;
            }
        }
    }
}
