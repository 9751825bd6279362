/*
 * Builds a context window for one placed 2D component and fills it from that component's data, its
 * matching 3D component and the design tab it sits on. Panels, buttons and the window size are
 * shown, hidden or resized by the component's family name, the view mode, the user type and lookup
 * sets in ComponentDataDictionary. Text for colors, post IDs, mate points and mates is built here
 * as strings, and some of it is passed to PopulateDevStack. A try block places the window near the
 * mouse and fills the header fields. The lead time and mesh color rows after it are filled even
 * when that block fails partway.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using PlayDesigner.Data_Structures;
using StringHelper;
using System.Security.Cryptography;
using PlayDesignerData;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
    public partial class RightClickMenu : Window
    {
        /// <summary>
        /// The component shown is component2D, and dt supplies the main window, the view mode and
        /// the design panel. showUpdateBtn is only stored in _ShowUpdate here.
        /// </summary>
        public RightClickMenu(DesignTab dt, Component2D component2D, bool showUpdateBtn, MouseButtonEventArgs e)
        {
            // Must run first so that the named XAML elements set below exist.
            this.InitializeComponent();
            _MainWindow = dt.MainWindow;
            _DesignTab = dt;
            _component2D = component2D;

            _ShowUpdate = showUpdateBtn;

            Topmost = true;
            _Viewport3DMode = !dt.Mode2D;
            // TransformToDevice maps device-independent units to device pixels. M11 is the
            // horizontal scale, so at 125% display scaling dpiX is 1.25 and DPI becomes 125.
            // PresentationSource.FromVisual returns null for a visual that is not connected to a
            // presentation source, so the main window must already be shown.
            System.Windows.Media.Matrix m = PresentationSource.FromVisual((System.Windows.Media.Visual)_MainWindow).CompositionTarget.TransformToDevice;
            double dpiX = m.M11;
            double dpiY = m.M22;
            // Stored as a percentage. Later, if no display data is found, the mouse position is
            // divided by DPI / 100, for example by 1.5 when DPI is 150.
            DPI = dpiX * 100;
            // This is the starting height. Families in _ExclusionList lower it to 307 or 267
            // further down, and the placement math reads Height after that.
            Height = 422;

            // 4-1-21
            if (component2D.DesignTab == null)
                component2D.DesignTab = dt;

            PopulateData();

            // The PIP box group is visible only when the file name is in one of the two sets. Each
            // check box is shown only for the set that holds the name. When the name is in both
            // sets, neither inner branch runs, and both check boxes keep the state they had
            // before.
            if (ComponentDataDictionary.Instance.NEPIPBOX4.Contains(component2D.FileName) || ComponentDataDictionary.Instance.NEPIPBOX6.Contains(component2D.FileName))
            {
                PIPBoxStack.Visibility = Visibility.Visible;
                if (ComponentDataDictionary.Instance.NEPIPBOX4.Contains(component2D.FileName) && !ComponentDataDictionary.Instance.NEPIPBOX6.Contains(component2D.FileName))
                {
                    PIPBOX4.Visibility = Visibility.Visible;
                    PIPBOX6.Visibility = Visibility.Collapsed;
                    PIPBOX6.IsChecked = false;

                    // Copies the component's NEPIPBOX4 flag into the check box so that the box
                    // opens in its current state.
                    if (component2D.NEPIPBOX4)
                        PIPBOX4.IsChecked = true;
                    else
                        PIPBOX4.IsChecked = false;
                }
                else if (!ComponentDataDictionary.Instance.NEPIPBOX4.Contains(component2D.FileName) && ComponentDataDictionary.Instance.NEPIPBOX6.Contains(component2D.FileName))
                {
                    PIPBOX4.Visibility = Visibility.Collapsed;
                    PIPBOX6.Visibility = Visibility.Visible;
                    PIPBOX4.IsChecked = false;
                    // Same mirroring as above, for the NEPIPBOX6 flag.
                    if (component2D.NEPIPBOX6)
                        PIPBOX6.IsChecked = true;
                    else
                        PIPBOX6.IsChecked = false;
                }
                
            }
            else
            {
                PIPBoxStack.Visibility = Visibility.Collapsed;
            }

            // Family names are compared upper-cased, so any casing of the excluded names matches.
            // For these families, and in 2D mode, the pan buttons keep their 3D handlers and the
            // window keeps only the first column.
            if (_Viewport3DMode &&
                                  _component2D.Family.ToUpper() != "POSTS" && // posts uses their own panning mechanism , nov 2023 revert to panning for stock posts 
                                  _component2D.Family.ToUpper() != "POST CAPS" &&
                                  _component2D.Family.ToUpper() != "POSTS - REVOLUTION" &&
                                  _component2D.Family.ToUpper() != "FILLERS")
            {
                    Move3DStack.Visibility = Visibility.Visible;
                    // Widens the window so that both Column1 and Column3 are visible beside the
                    // move controls.
                    Width = Column1_Width + 3 + Column3_Width + 25;

                    // The 3D handler is removed before the 2D handler is added, so each click runs
                    // only the 2D pan. Removing a handler that is not attached does nothing.
                    btnPanUp.Click -= Button_PanUp3DClick;
                    btnPanUp.Click += Button_PanUp2DClick;

                    btnPanDown.Click -= Button_PanDown3DClick;
                    btnPanDown.Click += Button_PanDown2DClick;

                    btnPanLeft.Click -= Button_PanLeft3DClick;
                    btnPanLeft.Click += Button_PanLeft2DClick;

                    btnPanRight.Click -= Button_PanRight3DClick;
                    btnPanRight.Click += Button_PanRight2DClick;
            }
            else
            {
                // Only the first column is shown, so the window is sized to it.
                Width = Column1_Width + 25;
            }

            SystemType.Content = _component2D.SystemType;
            CategoryValue.Content = _component2D.Category;
            // Panel.GetZIndex returns 0 when no z-index was ever set on the element. The value is
            // kept in _CurrentZIndex and shown in the text box.
            _CurrentZIndex = Panel.GetZIndex(_component2D);
            CurrentZIndexTb.Text = _CurrentZIndex.ToString();

            // Moved here from Designtab.cs LockComponent_handler function
            _component3D = DesignTabFunctions.GetComponent3DFromID(_DesignTab, _component2D.ID);
            // The tuple is split into the three lists kept on the window. _PrefixList must be
            // filled here, because the highlight-posts check that follows reads it.
            var (meshList, pList, apList) = DesignTabFunctions.GetMeshPrefixesForComponent3D(_component3D);
            _MeshList = meshList; _PrefixList = pList; _PrefixAndMeshList = apList;

            // The highlight-posts button appears only to the dev user or a QUAVIVAN user class,
            // and only when the part has a "Posts_" prefix.
            if ((PDU.Instance.User_Name == PDU.Instance.DevUser || PDU.Instance.UserClass.ToUpper() == "QUAVIVAN") && _PrefixList.Contains("Posts_"))
            {
                HighlightPostsBtn.Visibility = Visibility.Visible;
            }
            else
                HighlightPostsBtn.Visibility = Visibility.Collapsed;

            // Both calls run before PopulateDevStack, which receives OverrideColorString and
            // ColorString further down.
            PopulateOverrideColorString();
            PopulateColorString();

            // Post ID's
            string post_header = Environment.NewLine + Environment.NewLine + "Post IDs: " + Environment.NewLine;
            // postStringAdd collects one line per post. For example, a post with height offset 6
            // that is found on the tab gives "<id>, H/O: 6 [<FileName>] ---" when it has no
            // override color. It stays empty when the component has no posts.
            string postStringAdd = string.Empty;

            // Regular posts and RV posts both feed the same strings. RV lines carry the "RV5: "
            // prefix and have no color column.
            if (component2D.PostLocations.Count > 0 || component2D.RVPostLocations.Count > 0) {
                foreach (PostInformation pi in component2D.PostLocations)
                {
                    var c2d = DesignTabFunctions.GetComponent2DFromID(dt, pi.PostID);

                    // add 23-6-16, attempt to clean corrupted data (result of mode switch)
                    if (c2d != null)
                    {
                        // This writes to the data, not just the display. When the linked post has
                        // exactly one color override and this PostInformation has an empty
                        // override color, that override value is copied into
                        // PostInformation.PostOverrideColor. Simply opening the menu can therefore
                        // change the component's post data.
                        if (c2d.ColorOverrides.Count == 1 && pi.PostOverrideColor == string.Empty) pi.PostOverrideColor = c2d.ColorOverrides.First().Value;
                    }
                    // When the post ID is not found on this tab, the file name part is left empty
                    // instead of showing brackets.
                    string componentFn = c2d != null ? string.Format("[{0}]", c2d.FileName) : string.Empty;

                    post_header += string.Format("{0}\n", pi.PostID.ToString());
                    postStringAdd += string.Format("{0}, H/O: {1} {2} {3}\n", pi.PostID.ToString(), pi.HeightOffset.ToString(), componentFn, (pi.PostOverrideColor != string.Empty) ? pi.PostOverrideColor : "---");
                }

                foreach (PostInformation pi in component2D.RVPostLocations)
                {
                    var c2d = DesignTabFunctions.GetComponent2DFromID(dt, pi.PostID);

                    string componentFn = c2d != null ? string.Format("[{0}]", c2d.FileName) : string.Empty;

                    post_header += string.Format("RV5: {0}\n", pi.PostID.ToString());
                    postStringAdd += string.Format("RV5: {0}, H/O: {1} {2}\n", pi.PostID.ToString(), pi.HeightOffset.ToString(), componentFn);
                    
                }
            }
            else
                post_header = string.Empty;

            // Inherited Post ID's
            string inherited_header = Environment.NewLine + Environment.NewLine + "Post IDs: " + Environment.NewLine;
            // Inherited posts use the same line format as regular posts, without the color column.
            string inheritedPostString = string.Empty;
            if (component2D.InherittedPosts.Count > 0)
            {
                foreach (PostInformation pi in component2D.InherittedPosts)
                {
                    Component2D c2d = DesignTabFunctions.GetComponent2DFromID(dt, pi.PostID);
                    string componentFn = c2d != null ? string.Format("[{0}]", c2d.FileName) : string.Empty;
                    inherited_header += string.Format("{0}\n", pi.PostID.ToString());
                    inheritedPostString += string.Format("{0}, H/O: {1} {2}\n", pi.PostID.ToString(), pi.HeightOffset.ToString(), componentFn);
                } 
            }
            else
                inherited_header = string.Empty;

            // With no mate points the scroller is collapsed. DECKS list two lines per point, Top
            // and Bottom, each with its filler ID. Other families list one line per point.
            if (_component2D.MatePoints.Count == 0)
                SCROLLER_MATEPOINTS.Visibility = Visibility.Collapsed;
            else
            {
                if (_component2D.Family.ToUpper() == "DECKS")
                {
                    string tpList = "Mate Points: " + Environment.NewLine;
                    if (_component2D.MatePoints.Count > 0)
                    {
                        // List of MatePoints - Selected Component
                        int i = 1;
                        foreach (MatePoint mp in _component2D.MatePoints)
                        {
                            // Point coordinates are rounded to whole units and vector parts to two
                            // decimals. A vector of (0.7071, -0.7071) becomes "0.71, -0.71", and
                            // that exact string is what GetDirectionForVector receives.
                            string matePointX = Math.Round(mp.Point.X, 0).ToString();
                            string matePointY = Math.Round(mp.Point.Y, 0).ToString();
                            string matePointOrigin = string.Format("({0}, {1})", matePointX, matePointY);
                            // A filler ID equal to Guid.Empty is shown as "---".
                            string topFillerID = mp.TopFillerID != Guid.Empty ? mp.TopFillerID.ToString() : "---";
                            string bottomFillerID = mp.BottomFillerID != Guid.Empty ? mp.BottomFillerID.ToString() : "---";
                            string matePointVector = string.Format("{0}, {1}", Math.Round(mp.Vector.X, 2), Math.Round(mp.Vector.Y, 2));
                            string direction = GetDirectionForVector(matePointVector);

                            // The running index i starts at 1 and appears in brackets only on the
                            // Top line. The Bottom line repeats the height, the type and the
                            // origin without the vector.
                            tpList += string.Format("Top:\t{0}\t{1} {2} {3}\t[{4}] {5} {6}\n", topFillerID, mp.Height, mp.MateType, matePointOrigin, i, matePointVector, direction);
                            tpList += string.Format("Bottom:\t{0}\t{1} {2} {3}\n", bottomFillerID.ToString(), mp.Height, mp.MateType, matePointOrigin);
                            i++;
                        }
                        DevMatePoints.Text = tpList;
                    }
                }
                else
                {
                    string mpList = string.Empty;
                    if (_component2D.MatePoints.Count > 0)
                    {
                        // List of MatePoints - Selected Component
                        int i = 1;
                        foreach (MatePoint mp in _component2D.MatePoints)
                        {
                            string matePointX = Math.Round(mp.Point.X, 0).ToString();
                            string matePointY = Math.Round(mp.Point.Y, 0).ToString();
                            string matePointOrigin = string.Format("({0}, {1})", matePointX, matePointY);
                            string matePointVector = string.Format("{0}, {1}", Math.Round(mp.Vector.X, 2), Math.Round(mp.Vector.Y, 2));
                            string direction = GetDirectionForVector(matePointVector);
                            
                            // Same rounding and 1-based bracketed index as the DECKS branch, but
                            // in a single line per point.
                            mpList += string.Format("Height: {0}, Mate Type: {1}, X,Y: {2},\t\t[{3}] Vector: {4} {5}\n", mp.Height, mp.MateType, matePointOrigin, i, matePointVector, direction);
                            i++;
                        }
                        DevMatePoints.Text = mpList;
                    }
                }
            }

            // Keys are joined with a comma and two spaces. The separator is added only while i is
            // below Count, so keys A, B, C give "A,  B,  C" with nothing after the last key.
            if (_component2D.MatesWith.Count > 0)
            {
                string mList = string.Empty;
                int i = 0;
                foreach (var kvp in _component2D.MatesWith)
                {
                    i++;
                    mList += string.Format("{0}", kvp.Key);
                    if (i < _component2D.MatesWith.Count) mList += string.Format(",  ");
                }
                DevMatesWithTb.Text = mList.Trim();
            }
            else
                SCROLLER_MATESWITH.Visibility = Visibility.Collapsed;

            // Receives the color strings and the post and inherited-post lines built above. Those
            // must be complete before this call.
            PopulateDevStack(component2D, OverrideColorString, ColorString, postStringAdd, inheritedPostString);

            ShowPricingForEveryone(component2D);

            // The component's rotation is kept here as a whole-number angle.
            ComponentRotationAngle = Convert.ToInt32(component2D.Rotation);

            InitializeComponentLock(component2D);

            // The alignment values such as {1, 12} right-align each yes/no value in a fixed-width
            // field, so the columns line up in the tooltip. All seven age keys must be present in
            // AgeAppropriateFor.
            AgeAppropriateData.ToolTip = string.Format("Allowed For:\n──────────────────\n6-23 Months: {0, 5}\n2-5 Years: {1, 12}\n5-12 Years: {2, 10}\n2-12 Years: {3, 10}\n9-14 Years: {4, 10}\n13+ Years: {5, 10}\n14+ Years: {6, 10}",
                _component2D.AgeSettings.AgeAppropriateFor["Age6_23"],
                _component2D.AgeSettings.AgeAppropriateFor["Age2_5"],
                _component2D.AgeSettings.AgeAppropriateFor["Age5_12"],
                _component2D.AgeSettings.AgeAppropriateFor["Age2_12"],
                _component2D.AgeSettings.AgeAppropriateFor["Age9_14"],
                _component2D.AgeSettings.AgeAppropriateFor["Age13plus"],
                _component2D.AgeSettings.AgeAppropriateFor["Age14plus"]);

            // The image root depends on the user type, compared upper-cased. ADMINISTRATOR uses
            // the IT path, INTERNAL or SOLD uses the internal path, and every other type keeps the
            // reps path.
            string pathPNG = _MainWindow.PlayDesignerConfigSettings.LibraryPathReps;
            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR")
            {
                pathPNG = _MainWindow.PlayDesignerConfigSettings.LibraryPathIT;
            }
            else if (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD")
            {
                pathPNG = _MainWindow.PlayDesignerConfigSettings.LibraryPathInternal;
            }

            // For families not in _ExclusionList, the image is looked up at root +
            // "<Family>\<FileName>\<FileName>.jpg". For example, family Slides and file S1 give
            // "...Slides\S1\S1.jpg". The root is joined without a separator, so it must end with
            // one. ButtonGrid becomes visible only when that file exists.
            if (!_ExclusionList.Contains(component2D.Family.ToUpper()))
            {
                if (File.Exists(pathPNG + string.Format(@"{0}\{1}\{1}.jpg", component2D.Family, component2D.FileName)))
                {
                    ComponentImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(pathPNG + string.Format(@"{0}\{1}\{1}.jpg", component2D.Family, component2D.FileName), UriKind.Absolute));
                    ButtonGrid.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Excluded families hide the header, the post ID list, the image buttons and the
                // z-index controls, and the window height is reduced below.
                HeaderStack.Visibility = Visibility.Collapsed;
                SCROLLER_POST_IDS.Visibility = Visibility.Collapsed;
                ButtonGrid.Visibility = Visibility.Collapsed;
                ZIndexStack.Visibility = Visibility.Collapsed;
                if (_component2D.Family.ToUpper() == "POSTS - REVOLUTION" || _component2D.Family.ToUpper() == "POSTS - REVOLUTION - NO CAP")
                {
                    // Revolution posts show the rotation buttons. They also turn on
                    // GUIDE_Visibility for every Component2D on the design panel, not only for
                    // this one.
                    RotationButtonStack.Visibility = Visibility.Visible;
                    FootingMeshMPStack.Margin = new Thickness(5, 50, 0, 0);

                    if (_component2D.AllowedAttachments.Count != 0)
                        AttachmentsExpander.Visibility = Visibility.Visible;
                    else
                        AttachmentsExpander.Visibility = Visibility.Collapsed;

                    if (_Viewport3DMode)
                        this.Height = 307;
                    else
                        this.Height = 307;

                    // The loop walks every child of the design panel. Non-component children are
                    // skipped.
                    foreach (UIElement ui in _DesignTab.DesignPanel.Children)
                    {
                        if (ui is Component2D && ui is Component2D)
                        {
                            (ui as Component2D).GUIDE_Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    if (_component2D.AllowedAttachments.Count != 0)
                        AttachmentsExpander.Visibility = Visibility.Visible;
                    else
                        AttachmentsExpander.Visibility = Visibility.Collapsed;

                    // Hidden, unlike Collapsed, keeps the stack's layout space, so the controls
                    // below stay where the margin puts them.
                    RotationButtonStack.Visibility = Visibility.Hidden;
                    FootingMeshMPStack.Margin = new Thickness(5, 50, 0, 0);
                    this.Height = 267;
                }

                InfoButton2.Visibility = Visibility.Visible;
                // The attachments button is 135 wide, or 142 when the family name contains
                // "Posts". That check is case-sensitive.
                SetAttachmentsBtn.Width = 135;

                if (component2D.Family.Contains("Posts"))
                {
                    SetAttachmentsBtn.Width = 142;
                }
                // The part number box shrinks by the info button's width plus its left margin, so
                // the row keeps its total width once InfoButton2 is shown. For a 20-wide button
                // with a 4 margin, it shrinks by 24.
                PartNumberTB.Width -= InfoButton2.Width + InfoButton2.Margin.Left;
            }

            // For roofs and canopies, the preset height buttons, the custom distance box and its
            // submit button are disabled, so the height cannot be changed from this menu.
            if (component2D.Family.ToUpper().Contains("ROOFS") || component2D.Family.ToUpper().Contains("CANOPIES"))
            {
                btnModifyCompHeight06.IsEnabled = false;
                btnModifyCompHeight18.IsEnabled = false;
                btnModifyCompHeight30.IsEnabled = false;
                btnModifyCompHeight42.IsEnabled = false;
                UserDistance.IsEnabled = false;
                btnSubmit.IsEnabled = false;
            }
            
            // An exception anywhere in this block is written to the trace output. Every step after
            // the failing one is skipped, which leaves the window placement and the fields below
            // unfilled.
            try
            {
                if (true)
                {
                    // With display data for the monitor under the mouse, the mouse position is
                    // divided by that display's DPI value. A value of 1.5 turns a mouse X of 1920
                    // into a Left of 1280.
                    DisplayHWClass dh_class = dt.GetDisplayData(dt);
                    if (dh_class != null)
                    {
                        var screen = GetMousePosition();
                        var realwindowlocation = new Point(screen.X / dh_class.DPI, screen.Y / dh_class.DPI);

                        // On a secondary display, the window is shifted relative to the display at
                        // (0, 0). If that display is larger in both dimensions, the window moves
                        // right by its width and up by its height. If this display's DPI is not
                        // above that display's DPI, it moves right by half its width less 20 and
                        // up by a fifth of its height. For a 400 by 267 window, that is +180 and
                        // -53.4.
                        if (!dh_class.PrimaryScreen)
                        {
                            var defaultResolution = dt.GetDisplayData(dt, new Point(0, 0));

                            if (defaultResolution != null && defaultResolution.Resolution.X > dh_class.Resolution.X && defaultResolution.Resolution.Y > dh_class.Resolution.Y)
                            {
                                realwindowlocation.X = realwindowlocation.X + Width;
                                realwindowlocation.Y = realwindowlocation.Y - Height;
                            }

                            if (dh_class.DPI <= defaultResolution.DPI)
                            {
                                realwindowlocation.X = realwindowlocation.X + (Width / 2) - 20;
                                realwindowlocation.Y = realwindowlocation.Y - (Height / 5);
                            }
                        }
                        this.Left = realwindowlocation.X;
                        this.Top = realwindowlocation.Y;
                    }
                    else
                    {
                        var screen = GetMousePosition();
                        // This fallback uses the main window scale read in the constructor. At DPI
                        // 125, a mouse X of 1000 gives a Left of 800.
                        var realwindowlocation = new Point(screen.X / (DPI / 100), screen.Y / (DPI / 100));

                        this.Left = realwindowlocation.X;
                        this.Top = realwindowlocation.Y;
                    }
                }

                this.Title = SelectedComponentName;
                // The text box shows a shortened name. The full file name and the part number are
                // kept in the copy buttons' tooltips.
                FilenameTB.Text = component2D.FileName.ShortenString(37);

                CopyFilename.ToolTip = component2D.FileName;
                CopyPN.ToolTip = component2D.PartNumber;

                PartNumberTB.Text = component2D.PartNumber;
                FamilyNameBtn.Content = " " + component2D.Family;

                // Builds _MatesWith as the mate keys separated by new lines, with none after the
                // last key. The text is appended to the field's existing value.
                int i = 1;
                int j = component2D.MatesWith.Keys.Count;
                int max_length = 12;
                foreach (string item in component2D.MatesWith.Keys)
                {
                    if (item.Length > max_length) max_length = item.Length;
                    _MatesWith += item;
                    if (i < j) _MatesWith += Environment.NewLine;
                    i++;
                }

                FamilyNameBtn.HorizontalContentAlignment = HorizontalAlignment.Left;

                DesignHeightTB.Text = component2D.DesignHeight.ToString() + "\"";
                DesignHeightInt = component2D.DesignHeight;

                // The handler is detached while the items and the selection are set, so filling
                // the combo box does not trigger LayerCb_SelectionChanged. It is attached again
                // once SelectedIndex is in place.
                LayerCb.SelectionChanged -= LayerCb_SelectionChanged;
                LayerCb.ItemsSource = LayerManager.Instance.Layers;
                int j2 = 0;

                // Each layer item is turned into an int through its string form and compared with
                // the component's layer. j2 stops at the first match. When no layer matches, j2
                // ends equal to the item count.
                foreach (var item in LayerCb.Items)
                {
                    int layer = Convert.ToInt32(item.ToString());
                    if (layer == component2D.Layer)
                    {
                        break;
                    }

                    j2++;
                }

                LayerCb.SelectedIndex = j2;
                LayerCb.SelectionChanged += LayerCb_SelectionChanged;

                // The weight is rounded to two decimals and shown with a " lbs." suffix.
                WeightTB.Text = Math.Round(component2D.Weight, 2).ToString() + " lbs.";

                // max2_length is the longest mesh name, with a floor of 12, and it sets the DLine
                // width in the tooltip header. A longest name of 20 gives DLine(22). Names all
                // shorter than 12 give DLine(14).
                int max2_length = 12;
                foreach (string item in _MeshList)
                {
                    if (item.Length > max2_length) max2_length = item.Length;
                }

                int k = 0;
                int l = _MeshList.Count;

                MeshesBtn.ToolTip = string.Format("Meshes:\n{0}\n", PlayDesigner.Utilities.Utilities.DLine(max2_length + 2));

                
                // Mesh names are joined with new lines, with none after the last name, and then
                // appended under the header in the tooltip.
                foreach (string item in _MeshList)
                {
                    k++;
                    if (k < l) _Meshes += string.Format("{0}\n", item);
                    else _Meshes += string.Format("{0}", item);
                }
                MeshesBtn.ToolTip += _Meshes;


                // POSTS, and any family containing ROOFS or CANOPIES, always show an increment of
                // 12 instead of the component's own Increment.
                if (component2D.Family.ToUpper() == "POSTS" || component2D.Family.ToUpper().Contains("ROOFS") || component2D.Family.ToUpper().Contains("CANOPIES"))
                    IncrementTB.Text = "12";
                else
                    IncrementTB.Text = component2D.Increment.ToString();

                // Both buttons start disabled. A dictionary entry with event type OPTIONAL enables
                // only the event button. OPTIONALG enables both buttons and switches the shown
                // ground type to the trimmed GroundTypeGetter value.
                SetGroundTypeVisibility();
                EventTypeBtn.IsEnabled = false;
                GroundTypeBtn.IsEnabled = false;

                string eventType = _component2D.EventType.ToString().ToUpper();
                string groundType = _component2D.GroundType.ToString().TrimStart();

                if (ComponentDataDictionary.Instance.ContainsKey(_component2D.FileName) && (ComponentDataDictionary.Instance[_component2D.FileName].EventType.ToUpper() == "OPTIONAL" || ComponentDataDictionary.Instance[_component2D.FileName].EventType.ToUpper() == "OPTIONALG"))
                {
                    EventTypeBtn.IsEnabled = true;

                    if (ComponentDataDictionary.Instance[_component2D.FileName].EventType.ToUpper() == "OPTIONALG")
                    {
                        GroundTypeBtn.IsEnabled = true;
                        groundType = _component2D.GroundTypeGetter.Trim();
                    }
                }

                // The event button's content is set only for ELEVATED or GROUND. Other event types
                // leave the content as it was. GROUND also puts a non-empty GroundTypeGetter into
                // the tooltip.
                if (eventType == "ELEVATED")
                {
                    EventTypeBtn.Content = component2D.EventType;
                }
                else if (eventType == "GROUND")
                {
                    EventTypeBtn.Content = component2D.EventType;

                    if (component2D.GroundTypeGetter != null && component2D.GroundTypeGetter != string.Empty)
                        EventTypeBtn.ToolTip = component2D.GroundTypeGetter;
                }

                // eventType could be Elevated, GROUND or Optional
                if (groundType != string.Empty) GroundTypeBtn.Content = " " + groundType.ShortenString(37);

                // Runs last in the try block, so it is skipped when any earlier step throws.
                GetMatePointsInfo();
            }
            catch (Exception ex)
            {
                // The exception is written to the trace output and swallowed, so construction goes
                // on to the lead time and mesh color sections.
                System.Diagnostics.Trace.TraceError("RightClickMenu: {0}", ex);
            }

            // The mounting-type button carries the component ID in its Tag only for families
            // containing "Posts". This Contains check is case-sensitive. Other families get an
            // empty string.
            if (component2D.Family.Contains("Posts")) ConvertPostMountingTypeBtn.Tag = component2D.ID; else ConvertPostMountingTypeBtn.Tag = string.Empty;



            // Lead Time Stuff ///////////////////////////////////////////////////////////////////
            LeadTimes lt = DesignTabFunctions.GetLeadTimeForPart(component2D);

            // The lead time fields are filled outside the try block, so they appear even when the
            // header setup failed.
            LeadTimeTb.Text = lt.LeadTime;
            LeadTimeCategoryTb.Text = lt.Category;

            // Only the exact, case-sensitive family name "Fillers" matches. Its vector button is
            // dimmed to 0.3 opacity, and turning off hit testing stops clicks while the button
            // stays enabled.
            List<string> FillersList = new List<string> { "Fillers" };
            if (FillersList.Contains(_component2D.Family))
            {
                ModifyVectorsBtn.Opacity = 0.3;
                ModifyVectorsBtn.IsHitTestVisible = false;
            }

            // The reset-rotation button uses the same dimming and click blocking for "Fillers".
            List<string> FillersList2 = new List<string> { "Fillers" };
            if (FillersList2.Contains(_component2D.Family))
            {
                BtnResetRotation.Opacity = 0.3;
                BtnResetRotation.IsHitTestVisible = false;
            }

            // -------------------------------- Mesh and Color Data ---------------------------
            if (dt != null)
            {
                // The 3D component is looked up again here for the mesh color rows.
                Component3D c3d = DesignTabFunctions.GetComponent3DFromID(dt, _component2D.ID);

                // Post and post cap families list the colors of their 3D component. Other families
                // collapse the mesh color expander. When the list is empty, the stack keeps
                // whatever children it already had.
                if (c3d != null && _component2D.Family.ToUpper().Contains("POSTS") || _component2D.Family.ToUpper() == "POST CAPS")
                {
                    List<AdvPrefixColorData> pcList = DesignTabFunctions.GetPrefixColorListForComponent(c3d);
                    if (pcList.Count > 0)
                    {
                        // Existing children are cleared so that only the rows built below are
                        // shown.
                        MeshColorStack.Children.Clear();
                        foreach (AdvPrefixColorData pc in pcList)
                        {
                            // Each row reads Mesh [name], then B with the brush name and its hex,
                            // then C with the color, then A with the ambient value. Values sit in
                            // read-only, borderless text boxes so that they can be selected and
                            // copied.
                            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 0) };

                            Label l1 = new Label() { Content = "Mesh", FontWeight = FontWeights.DemiBold, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), FontSize = 10 };
                            sp.Children.Add(l1);
                            TextBox tb1 = new TextBox() { Text = string.Format("[{0}]", pc.MeshName), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), BorderThickness = new Thickness(0), Background = System.Windows.Media.Brushes.Transparent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = 10 };
                            sp.Children.Add(tb1);

                            Label l2 = new Label() { Content = "B", FontWeight = FontWeights.DemiBold, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), FontSize = 10 };
                            sp.Children.Add(l2);
                            string brush = "---";
                            // The brush name is looked up only when both the prefix and the brush
                            // hex are present. The hex string is parsed to a color, and
                            // ColorManager maps it to a name for that prefix. Otherwise "---" is
                            // shown.
                            if (pc.Prefix != string.Empty && pc.BrushValue != string.Empty) brush = PlayDesignerData.COLOR.ColorManager.Instance.GetColorNameFromColor(pc.Prefix, GraphicsHelper.Converter.GetColorFromHexString(pc.BrushValue));
                            string brushH = "---";
                            if (pc.BrushValue != string.Empty) brushH = pc.BrushValue;
                            TextBox tb2 = new TextBox() { Text = string.Format("{0} ({1})", brush, brushH), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), BorderThickness = new Thickness(0), Background = System.Windows.Media.Brushes.Transparent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = 10 };
                            sp.Children.Add(tb2);

                            Label l3 = new Label() { Content = "C", FontWeight = FontWeights.DemiBold, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), FontSize = 10 };
                            sp.Children.Add(l3);
                            string color = "---";
                            if (pc.ColorValue != string.Empty) color = pc.ColorValue;
                            TextBox tb3 = new TextBox() { Text = string.Format("{0}", color), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), BorderThickness = new Thickness(0), Background = System.Windows.Media.Brushes.Transparent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = 10 };
                            sp.Children.Add(tb3);

                            Label l4 = new Label() { Content = "A", FontWeight = FontWeights.DemiBold, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), FontSize = 10 };
                            sp.Children.Add(l4);
                            string ambient = "---";
                            if (pc.AmbientValue != string.Empty) ambient = pc.AmbientValue;
                            TextBox tb4 = new TextBox() { Text = string.Format("{0}", ambient), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultPromptFont), BorderThickness = new Thickness(0), Background = System.Windows.Media.Brushes.Transparent, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true, FontSize = 10 };
                            sp.Children.Add(tb4);

                            // Every row after the first gets a -7 top margin, which pulls the rows
                            // closer together.
                            if (MeshColorStack.Children.Count >= 1)
                                sp.Margin = new Thickness(0, -7, 0, 0);

                            MeshColorStack.Children.Add(sp);
                        }
                    }
                }
                else
                {
                    MeshColorsExp.Visibility = Visibility.Collapsed;
                }
            }

        }
    }
}
