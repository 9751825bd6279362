/*
 * Builds a WPF tab that lays out a printable output sheet (site plan, top view or footing top
 * view) from a design tab's data. The constructor sets toolbar visibility by user role, loads the
 * tool set, copies site-plan shapes into the drawing canvas and, for top-view and footing types,
 * loads or creates the per-header OutputTabSettings entry that fixes paper size, print-area size,
 * margins, table positions and font size. The settings dictionary is the caller's own object, so
 * entries added or changed here are visible to the caller. When the tab loads, it sets the unit
 * buttons, glow effect, canvas size and counts text, and footing sheets then run an ordered async
 * sequence that redraws markings and auto-labels footings. Context-menu handlers edit text boxes
 * and their leaders on the design panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.Tools2D;
using PlayDesigner.Utilities;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        #region Construction/Destruction/Loading

        public OutputTab(MainWindow mw, string headerText, string topviewNum, OutputType oType, double scale, DesignTab dt, Dictionary<string, OutputTabSettings> outputsettingsList, ADACountsType ADA_Counts, string Level)
        {
            // InitializeComponent must run first because every later step reads or writes named
            // XAML elements such as SelectionBorder, PaperSizeCb and the toolbars.
            InitializeComponent();
            _MainWindow = mw;
            // The measurement toggle shows inches unless the shared FOTFeet setting is on, and its
            // template is chosen to match that starting state.
            _ShowInches = !PDU.Instance.FOTFeet;
            if (_ShowInches)
                btnToggleInches.Template = this.FindResource("InchesOrFeetTemplate") as ControlTemplate;
            else
                btnToggleInches.Template = this.FindResource("FeetOrInchesTemplate") as ControlTemplate;
            // With a null design tab, _DesignTab and ActiveDisp keep their prior values; otherwise
            // post counts are recalculated before the display data is read, so the display
            // reflects current counts.
            if (dt != null)
            {
                _DesignTab = dt;
                DesignTabFunctions.ReCalcPostSMCounts(dt);
                ActiveDisp = dt.GetDisplayData(dt);
            }
            SoldBar.Visibility = Visibility.Collapsed;
            // Developers and one fixed user name get both the sold toolbar and the developer
            // command box; other users see the sold toolbar only when their feature string is
            // "SOLD" in any letter case.
            var user = PDU.Instance.Dev || PDU.Instance.User_Name == "Sample.User";
            if (user || PDU.Instance.UserFeatures.ToUpper() == "SOLD")
                SoldBar.Visibility = Visibility.Visible;
            if (user)
            {
                TextBoxCommandsDevCb.Visibility = Visibility.Visible;
                TextBoxCommandsCb.Visibility = Visibility.Collapsed;
            }
            else
            {
                TextBoxCommandsDevCb.Visibility = Visibility.Collapsed;
                TextBoxCommandsCb.Visibility = Visibility.Visible;
            }
            // Support and library paths depend on the user type and must be resolved before any
            // tool needs them.
            GetPathsFromCredentials();
            // The caller's dictionary is stored by reference, so settings added below are also
            // added to the caller's collection.
            _OutputSettings = outputsettingsList;
            _ADA_Counts = ADA_Counts;
            // A "SITEPLAN" level is not stored, leaving _Level at its current value.
            if (Level != "SITEPLAN")
                _Level = Level;

            // The print area starts at the stored print-area field sizes rounded to whole units;
            // top-view and footing types overwrite this below.
            SelectionBorder.Width = Math.Round(_PrintAreaWidth, 0);
            SelectionBorder.Height = Math.Round(_PrintAreaHeight, 0);

            SetLeaderArrows();

            _topviewNum = topviewNum;
            _headertext = headerText;

            try
            {
                // Index 0, the pointer tool, is the default tool, and ResetTools returns to the
                // same entry, so its position in this array matters.
                _tools = new Tool[]
                {
                    new ToolPointerOT(),
                    new ToolPan(),
                    new ToolZoomWindow(),
                    new ToolMoveStructure(),
                    new ToolRotateStructure()
                };

                OT_DesignPanel.CurrentTool = _tools[0];

                // Visibility for the output type is applied before _oType is stored, so
                // SetOutputTabVisibility works only from its argument.
                SetOutputTabVisibility(oType);

                _oType = oType;

                // Zoom starts at 1.0 and is bounded between 0.091 and 3.522.
                CurrentZoomFactor = 1.0;
                _minZoomFactor = 0.091;
                _maxZoomFactor = 3.522;

                SetToolTips();

                // The header is a horizontal StackPanel holding one TextBlock, which
                // UpdateOutputTabHeader then fills with the header text.
                StackPanel sp = new StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
                sp.Children.Add(new System.Windows.Controls.TextBlock());
                Header = sp;
                UpdateOutputTabHeader(headerText);
                EnglishMetricScale = scale;
                _CanMeasure = true;

                // Site plans use a 12-point font, hide the move-text controls and copy every
                // supported shape from the shared site drawing into this tab's own canvas.
                if (_oType == OutputType.SITEPLAN)
                {
                    _defaultFontSize = 12;
                    _currentFontSize = 12;
                    CurrentFontSizeTxt.Text = _currentFontSize.ToString();
                    MoveTextStack.Visibility = Visibility.Collapsed; 
                    Seperator0.Margin = new System.Windows.Thickness(5, 2, 0, 2);

                    // Each shape is rebuilt as a new black, 1-pixel, round-capped element with the
                    // source margin and geometry. A WPF element can have only one parent, so the
                    // source objects cannot be added here directly. Elements of other types are
                    // skipped.
                    if (TopViewSiteInformation.Instance.DrawingCanvasElements.Count > 0)
                    {
                        foreach (UIElement element in TopViewSiteInformation.Instance.DrawingCanvasElements)
                        {
                            if (element is Polygon)
                            {
                                Polygon p = element as Polygon;
                                Polygon poly = new Polygon()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = System.Windows.Media.Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new System.Windows.Thickness(p.Margin.Left, p.Margin.Top, p.Margin.Right, p.Margin.Bottom),
                                };
                                // The point collection is cloned so that later edits to the copy
                                // do not change the source polygon.
                                poly.Points = p.Points.Clone();
                                DrawingCanvas.Children.Add(poly);
                            }
                            else if (element is System.Windows.Shapes.Line)
                            {
                                System.Windows.Shapes.Line l = element as System.Windows.Shapes.Line;
                                System.Windows.Shapes.Line line = new System.Windows.Shapes.Line()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Margin = new System.Windows.Thickness(l.Margin.Left, l.Margin.Top, l.Margin.Right, l.Margin.Bottom),
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    X1 = l.X1,
                                    Y1 = l.Y1,
                                    X2 = l.X2,
                                    Y2 = l.Y2,
                                    Tag = l.Tag
                                };

                                DrawingCanvas.Children.Add(line);
                            }
                            else if (element is Ellipse)
                            {
                                Ellipse c = element as Ellipse;
                                Ellipse ellipse = new Ellipse()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Margin = new System.Windows.Thickness(c.Margin.Left, c.Margin.Top, c.Margin.Right, c.Margin.Bottom),
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Width = c.Width,
                                    Height = c.Height,
                                    Tag = c.Tag
                                };

                                DrawingCanvas.Children.Add(ellipse);
                            }
                            else if (element is Path)
                            {
                                // The arc is rebuilt as a PathGeometry holding one figure and one
                                // ArcSegment, starting at the source's first figure start point.
                                Path a = element as Path;
                                string arcInnerOrOuter = "ARC";
                                List<object> list = new List<object>();
                                ArcSegment newArcSeg = null;
                                // Arc paths can carry a List<object> tag of a string and an
                                // ArcSegment. Any other tag keeps the default "ARC" and a default
                                // segment that ends at the parsed end point.
                                if (a.Tag is List<object>)
                                {
                                    list = a.Tag as List<object>;
                                    // The tag list is assumed to hold at least two items: the
                                    // string at index 0 and the segment at index 1. A shorter list
                                    // throws, and the catch below then reports the error and skips
                                    // the rest of setup.
                                    arcInnerOrOuter = list[0] as string;
                                    newArcSeg = list[1] as ArcSegment;
                                }

                                Path arc = new Path()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = System.Windows.Media.Brushes.Transparent,
                                    Margin = new System.Windows.Thickness(a.Margin.Left, a.Margin.Top, a.Margin.Right, a.Margin.Bottom),
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Tag = a.Tag
                                };
                                var figure = new PathFigure();
                                PathFigureCollection tpFigures = ((PathGeometry)a.Data).Figures;
                                figure.StartPoint = tpFigures.First().StartPoint;
                                // The end point comes from the first figure's string form split on
                                // commas, taking the last two fields. For a string ending in
                                // "...,120,45" the point becomes (120, 45). A field that fails to
                                // parse yields 0, because TryParse sets its out value to 0 on
                                // failure.
                                List<string> stringList = tpFigures.First().ToString().Split(',').ToList();
                                double x;
                                double y = double.TryParse(stringList[stringList.Count - 2], out x) ? x : 0;
                                double X;
                                double Y = double.TryParse(stringList[stringList.Count - 1], out X) ? X : 0;
                                Point endPt = new Point(x, X);
                                ArcSegment segment = new ArcSegment() { Point = endPt };
                                // A saved ArcSegment in the tag replaces the default one. The same
                                // segment instance is then shared by the original path and the
                                // copy.
                                if (newArcSeg != null)
                                {
                                    segment = newArcSeg;
                                }
                                PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
                                pathSegmentCollection.Add(segment);
                                figure.Segments = pathSegmentCollection;
                                PathFigureCollection pathFigureCollection = new PathFigureCollection();
                                pathFigureCollection.Add(figure);
                                PathGeometry pg = new PathGeometry();
                                pg.Figures = pathFigureCollection;

                                arc.Data = pg;

                                DrawingCanvas.Children.Add(arc);
                            }
                        }
                    }
                    // When any underlay is loaded, the underlay bar shows the move, hide and three
                    // opacity options, but not the show option.
                    if (PDU.Instance.UnderlayDictionary.Count > 0)
                    {
                        UnderlayBar.Visibility = Visibility.Visible;
                        ShowUnderlayCbi.Visibility = Visibility.Collapsed;
                        MoveUnderlayCbi.Visibility = Visibility.Visible;
                        HideUnderlayCbi.Visibility = Visibility.Visible;
                        OpacityUnderlayCbi100.Visibility = Visibility.Visible;
                        OpacityUnderlayCbi70.Visibility = Visibility.Visible;
                        OpacityUnderlayCbi50.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UnderlayBar.Visibility = Visibility.Collapsed;
                    }
                }
                else if (_oType == OutputType.SITEPLANFOOTINGS)
                {
                    _currentFontSize = 12;
                    CurrentFontSizeTxt.Text = _currentFontSize.ToString();
                    UnderlayBar.Visibility = Visibility.Collapsed;
                    // With no children on the design panel, the footing table controls are dimmed
                    // to 30% opacity and disabled.
                    if (OT_DesignPanel.Children.Count == 0) 
                    {
                        FOTTableControls.Opacity = .3; 
                        FOTTableControls.IsEnabled = false;
                    }
                }

                // 1.5 is the fallback width-to-height ratio used when no saved paper size or
                // top-view size sets one.
                double ratio = 1.5;
                // default(OutputType) is the enum's zero value, so that type goes through this
                // settings path together with the three named types.
                if (_oType == default(OutputType) || _oType == OutputType.TOPVIEW || _oType == OutputType.TOPVIEWFOOTINGS || _oType == OutputType.SITEPLANFOOTINGS)
                {
                    // This recalculation runs on _DesignTab whether or not a design tab was passed
                    // in.
                    DesignTabFunctions.ReCalcPostSMCounts(_DesignTab);
                    string tempHeader = _headertext;
                    // The settings key is the header text, except for top views and footing top
                    // views, which use a type prefix plus the top-view number, such as "TopView2"
                    // or "TopViewFooting2".
                    if (_oType == OutputType.TOPVIEW)
                    {
                        tempHeader = "TopView" + topviewNum;
                        SelectionBorder.Width = 973;
                        SelectionBorder.Height = 664;
                        // For a top view the ratio is 973/664, about 1.47; for a footing top view
                        // it is 998/604, about 1.65.
                        ratio = SelectionBorder.Width / SelectionBorder.Height;
                    }
                    if (_oType == OutputType.TOPVIEWFOOTINGS)
                    {
                        tempHeader = "TopViewFooting" + topviewNum;
                        SelectionBorder.Width = 998;
                        SelectionBorder.Height = 604;
                        ratio = SelectionBorder.Width / SelectionBorder.Height;
                        _ModifiedHeader = tempHeader;
                    }
                    // A missing entry is created from the current paper-size item's Tag, the
                    // rounded print-area size, its margin and the current font size. This happens
                    // before the lookup below, so the lookup always finds an entry for tempHeader.
                    // If PaperSizeCb has no selection, the index is -1, the access throws, and the
                    // catch below reports the error.
                    if (_OutputSettings.Count == 0 || !_OutputSettings.ContainsKey(tempHeader))
                    {
                        var tempSettings = new OutputTabSettings();
                        tempSettings.Header = tempHeader;
                        tempSettings.PaperSize2D = (PaperSizeCb.Items[PaperSizeCb.SelectedIndex] as System.Windows.Controls.ComboBoxItem).Tag.ToString();
                        tempSettings.PrintArea_Width = Math.Round(SelectionBorder.Width, 0);
                        tempSettings.PrintArea_Height = Math.Round(SelectionBorder.Height, 0);
                        tempSettings.PrintArea_Margin = SelectionBorder.Margin;
                        tempSettings.FontSize = _currentFontSize;
                        _OutputSettings.Add(tempSettings.Header, tempSettings);
                    }//create new output settings if not already loaded

                    if (_OutputSettings.ContainsKey(tempHeader))
                    {//set output tab from saved output settings
                        // Saved sizes are applied only when both width and height are nonzero.
                        // Otherwise the border keeps its size and the selection handler is not
                        // subscribed in this constructor.
                        if (_OutputSettings[tempHeader].PrintArea_Width != 0 && _OutputSettings[tempHeader].PrintArea_Height != 0)
                        {
                            SelectionBorder.Width = Math.Round(_OutputSettings[tempHeader].PrintArea_Width, 0);

                            if (_OutputSettings[tempHeader].PaperSize2D != string.Empty)
                            {//set paper size from saved output settings
                                // A non-empty global override replaces the saved paper size, and
                                // the override is written into the shared settings entry.
                                if (PDU.Instance.TopViewPaperSizeOverride != string.Empty)
                                    _OutputSettings[tempHeader].PaperSize2D = PDU.Instance.TopViewPaperSizeOverride;
                                // Each known paper name selects its combo index and sets the
                                // width-to-height ratio, for example Letter 665/454 ≈ 1.465 and
                                // Ledger 1090/654 ≈ 1.667. An unknown name leaves both the index
                                // and the ratio unchanged.
                                switch (_OutputSettings[tempHeader].PaperSize2D)
                                {
                                    case "Letter":
                                        PaperSizeCb.SelectedIndex = 0;
                                        double numerator = 665;
                                        double denominator = 454;
                                        ratio = numerator / denominator;
                                        break;
                                    case "Legal":
                                        PaperSizeCb.SelectedIndex = 1;
                                        double numerator2 = 865;
                                        double denominator2 = 454;
                                        ratio = numerator2 / denominator2;
                                        break;
                                    case "Ledger":
                                        PaperSizeCb.SelectedIndex = 2;
                                        double numerator3 = 1090;
                                        double denominator3 = 654;
                                        ratio = numerator3 / denominator3;
                                        break;
                                    case "Arch D":
                                        PaperSizeCb.SelectedIndex = 3;
                                        double numerator4 = 2450;
                                        double denominator4 = 1508;
                                        ratio = numerator4 / denominator4;
                                        break;
                                }
                                // The handler is subscribed after SelectedIndex is set above, so
                                // those programmatic changes do not run it.
                                PaperSizeCb.SelectionChanged += PaperSizeCb_SelectionChanged; //must be added before indexboard change event is called and only added once
                            }
                            else
                                PaperSizeCb.SelectionChanged += PaperSizeCb_SelectionChanged; //must be added before indexboard change event is called and only added once
                            // If the saved width-to-height ratio differs from the paper ratio at
                            // two decimals, the height is recomputed from the saved width. For
                            // example, saved 1000×700 on Letter gives 1.43 against 1.46, so the
                            // height becomes round(1000 / 1.4648) = 683. Otherwise the saved
                            // height is kept.
                            if (Math.Round(_OutputSettings[tempHeader].PrintArea_Width / _OutputSettings[tempHeader].PrintArea_Height, 2) != Math.Round(ratio, 2))
                            {
                                SelectionBorder.Height = Math.Round(_OutputSettings[tempHeader].PrintArea_Width / ratio, 0);
                            }
                            else
                            {
                                SelectionBorder.Height = Math.Round(_OutputSettings[tempHeader].PrintArea_Height, 0);
                            }
                        }
                        // A default (all-zero) margin counts as unset and leaves the border margin
                        // unchanged.
                        if (_OutputSettings.ContainsKey(tempHeader) && _OutputSettings[tempHeader].PrintArea_Margin != default(Thickness))
                            SelectionBorder.Margin = _OutputSettings[tempHeader].PrintArea_Margin;
                    }

                    // Only the Left and Top values of the saved table margins are kept, as points.
                    if (_OutputSettings.ContainsKey(tempHeader) && _OutputSettings[tempHeader].MOT_Margin != default(Thickness))
                    {
                        double left = _OutputSettings[tempHeader].MOT_Margin.Left;
                        double top = _OutputSettings[tempHeader].MOT_Margin.Top;
                        if (_OutputSettings[tempHeader].MOT_Margin != default(Thickness))
                            _MountOrdinateTableMargin = new Point(left, top);
                    }

                    if (_OutputSettings.ContainsKey(tempHeader) && _OutputSettings[tempHeader].FT_Margin != default(Thickness))
                    {
                        double left = _OutputSettings[tempHeader].FT_Margin.Left;
                        double top = _OutputSettings[tempHeader].FT_Margin.Top;
                        if (_OutputSettings[tempHeader].FT_Margin != default(Thickness))
                            _MountDetailTableMargin = new Point(left, top);
                    }


                    // Both table canvases are positioned only when the MOT margin is set. The FT
                    // margin is then applied even if it is all zeros. The saved column and row
                    // counts fill the table text boxes.
                    if (_OutputSettings.ContainsKey(tempHeader) && _OutputSettings[tempHeader].MOT_Margin != default(Thickness))
                    {
                        Canvas fot = Get_FOT_TableCanvas(OT_DesignPanel);
                        Canvas ft = GetFootingDetailTableCanvas(OT_DesignPanel);
                        fot.Margin = _OutputSettings[tempHeader].MOT_Margin;
                        ft.Margin = _OutputSettings[tempHeader].FT_Margin;
                        MOT_ColumnsTb.Text = _OutputSettings[tempHeader].FOT_Columns.ToString();
                        MOT_RowsTb.Text = _OutputSettings[tempHeader].FOT_Rows.ToString();
                    }

                    // A saved font size of 0 counts as unset, so the current size is kept.
                    if (_OutputSettings.ContainsKey(tempHeader) && _OutputSettings[tempHeader].FontSize != 0)
                    {
                        _currentFontSize = _OutputSettings[tempHeader].FontSize;
                    }
                    CurrentFontSizeTxt.Text = _currentFontSize.ToString();
                    SetPrintArea.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // Any exception in setup is shown as a message box, and every later step in the
                // try block is skipped, so the tab can open partly configured.
                MessageBox.Show(ex.Message);
            }
        }
        #region Event Handlers

        /// <summary>
        /// Runs when the tab loads. It sets the units button, glow highlight and canvas size,
        /// clears selection, fills the counts text and refreshes deck heights, and for footing
        /// sheets it then generates markings and labels.
        /// </summary>
        private async void TabItem_Loaded(object sender, RoutedEventArgs e)
        {
            string unitsSetting = string.Empty;

            // The units button offers the opposite system: in English units its Tag and template
            // switch to metric, and in metric they switch to English.
            if (!_MainWindow.MetricUnits)
            {
                unitsSetting = "english";
                btnSetUnits.Tag = "Metric";
                btnSetUnits.Template = this.FindResource("UseMetricUnitsTemplate") as ControlTemplate;
            }
            else
            {
                unitsSetting = "metric";
                btnSetUnits.Tag = "English";
                btnSetUnits.Template = this.FindResource("UseEnglishUnitsTemplate") as ControlTemplate;
            }

            // The glow is a zero-depth, fully opaque light-blue shadow with a 10-pixel blur, so it
            // draws evenly around an element.
            _GlowEffect.ShadowDepth = 0;
            _GlowEffect.Color = new System.Windows.Media.Color { A = 255, R = 119, G = 237, B = 254 };
            _GlowEffect.BlurRadius = 10;
            _GlowEffect.Opacity = 1.0;

            // The paper space, panel border and design panel all get the same fixed 10000×10000
            // size, so their coordinates line up.
            _ViewCanvasWidth = 10000;
            _ViewCanvasHeight = 10000;
            PaperSpace.Width = _ViewCanvasWidth;
            PaperSpace.Height = _ViewCanvasHeight;
            OT_DesignPanel_Border.Width = _ViewCanvasWidth;
            OT_DesignPanel_Border.Height = _ViewCanvasHeight;
            OT_DesignPanel.Width = _ViewCanvasWidth;
            OT_DesignPanel.Height = _ViewCanvasHeight;
            if (_headertext.Contains("Site Plan"))
            {

            }
            await UnselectAllObjectsAsync();

            // Each pair shows the sum of a base count and its O-prefixed count, followed after a
            // slash by the matching R-prefixed count. EC has no slash value.
            ADA_Counts_Box.Text = string.Format("EC: {0}  AC: {1}/{2}  RC: {3}/{4}  GC: {5}/{6}  TC: {7}/{8}",
                _ADA_Counts.EC + _ADA_Counts.OEC, _ADA_Counts.AC + _ADA_Counts.OAC, _ADA_Counts.RAC, _ADA_Counts.RC + _ADA_Counts.ORC, _ADA_Counts.RRC,
                _ADA_Counts.GC + _ADA_Counts.OGC, _ADA_Counts.RGC, _ADA_Counts.TC + _ADA_Counts.OTC, _ADA_Counts.RTC
            );

            await UpdateDeckHeightsAsync();

            // Footing sheets hide the text, bubble and post-height controls and their separators
            // before generating their own labels.
            if (_oType == OutputType.TOPVIEWFOOTINGS)
            {
                MoveTextStack.Visibility = Visibility.Collapsed;
                BubblesPostHeightStack.Visibility = Visibility.Collapsed;
                TextControlsStack.Visibility = Visibility.Collapsed;
                Seperator0.Visibility = Visibility.Collapsed;
                Seperator1.Visibility = Visibility.Collapsed;
                // The constructor creates the settings entry for _ModifiedHeader for footing
                // sheets. If it threw before that point, the table font size keeps its default.
                if (_OutputSettings.ContainsKey(_ModifiedHeader))
                    _MountOrdinateTableFontSize = _OutputSettings[_ModifiedHeader].FOT_FontSize;
                // The flag is always true, so the steps below always run for footing sheets.
                // Markings are cleared before they are redrawn, so labels from an earlier load are
                // not duplicated.
                bool autoGenerate = true;
                if (autoGenerate)
                {
                    ToggleMarkingsGeoBtn.IsChecked = true; //set GEO on 
                    await HideGeometryAsync(false);
                    await RemoveAllMarkingsAsync(); //remove all previous labeling
                    await ShowAllMarkingsAsync(); //show markings- set 2d interior values and markings
                    await AutoLabelFootingsAsync(); //auto label footings
                    ZoomTo(PlayDesignerData.ZoomType.Area); //zoom to structure area after autoLabelFootings
                }
            }
        }
        #endregion


        private void UpdateUnderlayData()
        {
        }

        /// <summary>
        /// Chooses the support and library server paths by user type, ignoring letter case. Types
        /// other than the listed ones leave both paths unchanged.
        /// </summary>
        private void GetPathsFromCredentials()
        {
            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR")
            {
                _SupportPath = PDU.Instance.Dev_ServerPath;
                _LibraryPath = PDU.Instance.Dev_LibraryServerPath;
            }
            else if (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD")
            {
                _SupportPath = PDU.Instance.Internal_ServerPath;
                _LibraryPath = PDU.Instance.Internal_LibraryServerPath;
            }
            else if (PDU.Instance.UserType.ToUpper() == "REP")
            {
                _SupportPath = PDU.Instance.Rep_ServerPath;
                _LibraryPath = PDU.Instance.Rep_LibraryServerPath;
            }
        }
        /// <summary>
        /// The leader toolbar starts hidden, disabled and dimmed, and its text fields are filled
        /// with the default arrow length, width and thicknesses.
        /// </summary>
        private void SetLeaderArrows()
        {
            LeaderButtonBar.Opacity = 0.4;
            LeaderButtonBar.IsEnabled = false;
            LeaderButtonBar.Visibility = Visibility.Collapsed;
            LeaderArrowLength.Text = _Default_ArrowYOffset.ToString();
            LeaderArrowWidth.Text = _Default_ArrowXOffset.ToString();
            LeaderArrowThickness.Text = _Default_LeaderArrowThickness.ToString();
            LeaderThickness.Text = _Default_LeaderThickness.ToString();
        }
        /// <summary>
        /// Returns to the pointer tool and its cursor, and clears any measurement in progress by
        /// resetting the first-point flag and removing the start point, line and end point from the
        /// paper space.
        /// </summary>
        private void ResetTools()
        {
            OT_DesignPanel.CurrentTool = _tools[0];
            OT_DesignPanel.CurrentTool.SetCursor(OT_DesignPanel);
            Pt1Pressed = false;
            PaperSpace.Children.Remove(StartingPoint);
            PaperSpace.Children.Remove(MeasurementLine);
            PaperSpace.Children.Remove(EndingPoint);
        }
        private void UnselectAllObjects()
        {
            UnselectAllObjects(OT_DesignPanel);
        }

        /// <summary>
        /// Clears the Effect of each panel child and of each child inside a child Canvas, which
        /// removes the glow highlight. Elements nested deeper are not cleared, and a null panel
        /// does nothing.
        /// </summary>
        internal static void UnselectAllObjects(PanelControl2D OT_DesignPanel)
        {
            if (OT_DesignPanel != null)
            {
                foreach (UIElement element in OT_DesignPanel.Children)
                {
                    element.Effect = null;
                    if (element is Canvas)
                    {
                        Canvas c = element as Canvas;
                        foreach (UIElement ele in c.Children)
                        {
                            ele.Effect = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The work is dispatched back to the UI thread from a worker task, so the effects are
        /// still changed on the UI thread while the caller awaits completion. It clears the same
        /// levels as the static version.
        /// </summary>
        private async Task UnselectAllObjectsAsync()
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (OT_DesignPanel != null)
                    {
                        foreach (UIElement element in OT_DesignPanel.Children)
                        {
                            element.Effect = null;
                            if (element is Canvas)
                            {
                                Canvas c = element as Canvas;
                                foreach (UIElement ele in c.Children)
                                {
                                    ele.Effect = null;
                                }
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// An empty text box is removed from the panel when it loses focus. When the text-box
        /// toggle is off, its border becomes transparent. Any exception, such as a sender that is
        /// not a TextBox, is swallowed.
        /// </summary>
        private void tb_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text == String.Empty)
                    OT_DesignPanel.Children.Remove(sender as TextBox);
                if (btnToggleTextBoxes.IsChecked == false)
                    (sender as TextBox).BorderBrush = System.Windows.Media.Brushes.Transparent;
            }
            catch
            {

            }
        }
        /// <summary>
        /// The target label is found through the menu item's context menu. Its existing arrow paths
        /// are removed, other text boxes are disabled, and the leader placement flag is set so the
        /// next drag draws a new leader for _leaderTextBox.
        /// </summary>
        private void setLeaderItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MenuItem mItem = sender as MenuItem;
                ContextMenu cMenu = mItem.Parent as ContextMenu;
                _leaderTextBox = cMenu.PlacementTarget as QuavivanTextBox;
                if (_leaderTextBox.Leader != null && _leaderTextBox.Leader.Arrow != null)
                {
                    foreach (Path path in _leaderTextBox.Leader.Arrow)
                    {
                        OT_DesignPanel.Children.Remove(path);
                    }
                }
                ToggleTextBoxEnable(false, OT_DesignPanel.Children, true);
                ProjectOutput.Instance.OutputStatus = "Click and drag to place a leader. The arrow will point away from where you originally click.";
                _addLeaderActive = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Removes the label's arrow paths from the panel and replaces its leader with a new, empty
        /// LeaderInformation. Errors are swallowed.
        /// </summary>
        private void deleteLeaderItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MenuItem mItem = sender as MenuItem;
                ContextMenu cMenu = mItem.Parent as ContextMenu;
                QuavivanTextBox tb = cMenu.PlacementTarget as QuavivanTextBox;
                if (tb.Leader != null && tb.Leader.Arrow != null)
                {
                    foreach (Path path in tb.Leader.Arrow)
                    {
                        OT_DesignPanel.Children.Remove(path);
                    }
                }
                tb.Leader = new LeaderInformation();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles an item that sits either in a submenu (item, parent item, context menu) or
        /// directly in the context menu. QuavivanTextBox is tested before TextBox so each gets its
        /// own menu builder. After the alignment changes, the box gets a fresh ContextMenu filled
        /// by that builder.
        /// </summary>
        private void fontAlignItem(object sender, System.Windows.TextAlignment textAlignment)
        {
            try
            {
                MenuItem mItem = sender as MenuItem;
                MenuItem parentItem = mItem.Parent as MenuItem;
                ContextMenu cMenu;
                if (parentItem != null && (cMenu = parentItem.Parent as ContextMenu) != null)
                {
                    if (cMenu.PlacementTarget is QuavivanTextBox)
                    {
                        QuavivanTextBox tb = (cMenu.PlacementTarget as QuavivanTextBox);
                        tb.TextAlignment = textAlignment;
                        tb.ContextMenu = new ContextMenu();
                        SetQuavivanContextMenu(tb);
                    }
                    else if (cMenu.PlacementTarget is TextBox)
                    {
                        TextBox tb = (cMenu.PlacementTarget as TextBox);
                        tb.TextAlignment = textAlignment;
                        tb.ContextMenu = new ContextMenu();
                        SetTextBoxContextMenu(tb);
                    }
                }
                else if ((cMenu = mItem.Parent as ContextMenu) != null)
                {
                    if (cMenu.PlacementTarget is QuavivanTextBox)
                    {
                        QuavivanTextBox tb = (cMenu.PlacementTarget as QuavivanTextBox);
                        tb.TextAlignment = textAlignment;
                        tb.ContextMenu = new ContextMenu();
                        SetQuavivanContextMenu(tb);
                    }
                    else if (cMenu.PlacementTarget is TextBox)
                    {
                        TextBox tb = (cMenu.PlacementTarget as TextBox);
                        tb.TextAlignment = textAlignment;
                        tb.ContextMenu = new ContextMenu();
                        SetTextBoxContextMenu(tb);
                    }
                }
            }
            catch
            {
            }
        }
        private void fontAlignmentLeftItem_Click(object sender, RoutedEventArgs e)
        {
            fontAlignItem(sender, System.Windows.TextAlignment.Left);
        }
        private void fontAlignmentRightItem_Click(object sender, RoutedEventArgs e)
        {
            fontAlignItem(sender, System.Windows.TextAlignment.Right);
        }
        private void fontAlignmentCenterItem_Click(object sender, RoutedEventArgs e)
        {
            fontAlignItem(sender, System.Windows.TextAlignment.Center);
        }
        /// <summary>
        /// Removes the text box that opened the context menu from the design panel, swallowing any
        /// error.
        /// </summary>
        private void deleteItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MenuItem mItem = sender as MenuItem;
                ContextMenu cMenu = mItem.Parent as ContextMenu;
                OT_DesignPanel.Children.Remove(cMenu.PlacementTarget as TextBox);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Runs only after the user confirms with Yes; No leaves every text box in place.
        /// </summary>
        private void Reset_PTB_ToOrigin_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Are you sure you want to reset all textbox locations?", "Reset All Textbox Locations", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // Only QuavivanTextBox labels are moved back to their origin. Plain text boxes
                // stay where they are.
                foreach (UIElement ele in OT_DesignPanel.Children)
                {
                    if (ele is QuavivanTextBox)
                    {
                        QuavivanTextBox tb = ele as QuavivanTextBox;
                        tb.MoveToOrigin();
                    }
                }
            }
        }
        #endregion
    }
}
