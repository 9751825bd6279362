/*
 * Handles the output tab's leader-arrow, text-border, deck-height and post-marker commands by
 * walking the children of OT_DesignPanel and the Canvas content of Component2D posts. The leader
 * commands first count QuavivanTextBox leaders, then ask for confirmation. They collect the arrow
 * Paths and change the panel only after enumeration has finished. The fields _ArrowYOffset,
 * _ArrowXOffset, _LeaderArrowThickness and _LeaderThickness, which the reset handler restores to
 * their defaults, are the values the set handler stamps onto every leader. Post markers are small
 * Canvas groups tagged POSTMARKER inside a post's content, found again later by that tag, and the
 * footing getters turn FootingPoint data into display text.
 */
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputTab.xaml
    /// </summary>
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Restores the four leader settings to their defaults and mirrors each value into its
        /// input box and tooltip. This only changes the stored settings; leaders already drawn keep
        /// their size until the set handler applies them.
        /// </summary>
        private void btnResetLeaders_Click(object sender, RoutedEventArgs e)
        {
            _ArrowYOffset = _Default_ArrowYOffset;
            LeaderArrowLength.Text = _ArrowYOffset.ToString();
            LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;

            _ArrowXOffset = _Default_ArrowXOffset;
            LeaderArrowWidth.Text = _ArrowXOffset.ToString();
            LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;

            _LeaderArrowThickness = _Default_LeaderArrowThickness;
            LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
            LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;

            _LeaderThickness = _Default_LeaderThickness;
            LeaderThickness.Text = _LeaderThickness.ToString();
            LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
        }

        /// <summary>
        /// Applies the current leader settings to every text box that has a leader with arrows,
        /// replacing its old arrow Paths on the design panel.
        /// </summary>
        private void btnSetLeaders_Click(object sender, RoutedEventArgs e)
        {
            // The counting pass only decides whether to show the confirmation prompt. With zero
            // leaders found, the handler does nothing at all.
            int LeaderCount = 0;

            foreach (UIElement element in OT_DesignPanel.Children)
            {
                if (element is QuavivanTextBox)
                {
                    QuavivanTextBox ptb = element as QuavivanTextBox;

                    try
                    {
                        if (ptb.Leader != new LeaderInformation()) if (ptb.Leader != null) if (ptb.Leader.Arrow != null) LeaderCount++;
                    }
                    catch
                    {
                        // An exception while checking any box resets the count to zero. Only boxes
                        // checked after that failure can bring it back above zero and allow the
                        // prompt.
                        LeaderCount = 0;
                    }
                }
            }

            if (LeaderCount > 0)
            {
                MessageBoxResult mbResult = MessageBox.Show($"Are you sure you want to set all leader arrows?", $"Set Leader Arrows to current Size", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbResult == MessageBoxResult.Yes)
                {
                    // Paths to remove and leaders to draw are gathered first and applied
                    // afterwards, because changing OT_DesignPanel.Children inside the foreach over
                    // it would throw.
                    List<Path> RemovePaths = new List<Path>();
                    List<LeaderInformation> AddLeaderInformation = new List<LeaderInformation>();
                    foreach (UIElement element in OT_DesignPanel.Children)
                    {
                        if (element is QuavivanTextBox)
                        {
                            QuavivanTextBox ptb = element as QuavivanTextBox;

                            if (ptb.Leader != null && ptb.Leader != new LeaderInformation() && ptb.Leader.Arrow != null)
                            {
                                // The settings are written onto the old leader first, so the copy
                                // below carries the new sizes along with the unchanged BasePoint
                                // and ArrowPoint.
                                ptb.Leader.ArrowYOffset = _ArrowYOffset;
                                ptb.Leader.ArrowXOffset = _ArrowXOffset;
                                ptb.Leader.ArrowThickness = _LeaderArrowThickness;
                                ptb.Leader.LeaderThickness = _LeaderThickness;

                                //Remove Old Arrows From Design Panel
                                foreach (Path path in ptb.Leader.Arrow)
                                {
                                    RemovePaths.Add(path);
                                }

                                //Update Arrow information to new
                                LeaderInformation newleader = new LeaderInformation();
                                newleader.BasePoint = ptb.Leader.BasePoint;
                                newleader.ArrowPoint = ptb.Leader.ArrowPoint;
                                newleader.LeaderThickness = ptb.Leader.LeaderThickness;
                                newleader.ArrowThickness = ptb.Leader.ArrowThickness;
                                newleader.ArrowXOffset = ptb.Leader.ArrowXOffset;
                                newleader.ArrowYOffset = ptb.Leader.ArrowYOffset;
                                // The box is given a fresh LeaderInformation rather than keeping
                                // the edited one. Its Arrow collection is what gets added to the
                                // panel further down.
                                ptb.Leader = newleader;
                                AddLeaderInformation.Add(newleader);
                            }
                        }
                    }

                    //Remove old arrows
                    foreach (Path path in RemovePaths)
                    {
                        OT_DesignPanel.Children.Remove(path);
                    }

                    //Add new Arrows
                    foreach (LeaderInformation leader in AddLeaderInformation)
                    {
                        foreach (Path path in leader.Arrow)
                        {
                            // Z-index 9002 lifts the new arrow Paths above panel elements that use
                            // the default z-index of 0.
                            path.SetValue(Canvas.ZIndexProperty, 9002);
                            OT_DesignPanel.Children.Add(path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every leader arrow from the panel and resets each affected box's Leader to a new
        /// empty LeaderInformation, after confirmation. Any exception from the whole operation is
        /// swallowed, so a failure part-way can leave some arrows removed and others not.
        /// </summary>
        private void ClearAllLeaders()
        {
            try
            {
                int LeaderCount = 0;

                foreach (UIElement element in OT_DesignPanel.Children)
                {
                    if (element is QuavivanTextBox)
                    {
                        QuavivanTextBox ptb = element as QuavivanTextBox;

                        try
                        {
                            if (ptb.Leader != new LeaderInformation()) if (ptb.Leader != null) if (ptb.Leader.Arrow != null) LeaderCount++;
                        }
                        catch
                        {
                            LeaderCount = 0;
                        }
                    }
                }

                if (LeaderCount > 0)
                {
                    MessageBoxResult mbResult = MessageBox.Show($"Are you sure you want to clear all leader arrows?", $"Clear all Leader Arrows", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (mbResult == MessageBoxResult.Yes)
                    {
                        // Paths are collected and removed only after the loop over Children ends,
                        // since removing during enumeration would throw.
                        List<Path> RemovePaths = new List<Path>();
                        foreach (UIElement element in OT_DesignPanel.Children)
                        {
                            if (element is QuavivanTextBox)
                            {
                                QuavivanTextBox ptb = element as QuavivanTextBox;
                                if (ptb.Leader != new LeaderInformation()) if (ptb.Leader != null) if (ptb.Leader.Arrow != null)
                                        {
                                            foreach (Path path in ptb.Leader.Arrow)
                                            {
                                                RemovePaths.Add(path);
                                            }

                                            // The box keeps a non-null Leader, an empty instance,
                                            // rather than null.
                                            ptb.Leader = new LeaderInformation();
                                        }
                            }
                        }
                        foreach (Path path in RemovePaths)
                        {
                            OT_DesignPanel.Children.Remove(path);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        private void btnClearAllLeaders_Click(object sender, RoutedEventArgs e)
        {
            ClearAllLeaders();
        }

        /// <summary>
        /// Plays a 1400 Hz beep for 39 ms, then toggles the leader lock. Unlocking always leaves
        /// the button bar visible, enabled and fully opaque. When the bar was collapsed it also
        /// re-checks the hide/show button, so the button matches the bar. Locking collapses,
        /// disables and dims the bar and unchecks that button.
        /// </summary>
        private void btnFontLeaderLock_Click(object sender, RoutedEventArgs e)
        {
            Console.Beep(1400, 39);
            if (_FontLeaderLockActive == true && LeaderButtonBar.Visibility == Visibility.Visible)
            {
                _FontLeaderLockActive = false;
                LeaderButtonBar.Opacity = 1;
                LeaderButtonBar.IsEnabled = true;
                LeaderButtonBar.Visibility = Visibility.Visible;
            }
            else if(_FontLeaderLockActive == true && LeaderButtonBar.Visibility == Visibility.Collapsed)
            {
                _FontLeaderLockActive = false;
                btnHideShowLeaderButtons.IsChecked = true;
                LeaderButtonBar.Opacity = 1;
                LeaderButtonBar.IsEnabled = true;
                LeaderButtonBar.Visibility = Visibility.Visible;
            }
            else if (_FontLeaderLockActive == false)
            {
                //Lock and hide the leader buttons
                _FontLeaderLockActive = true;
                btnHideShowLeaderButtons.IsChecked = false;
                LeaderButtonBar.Opacity = 0.3;
                LeaderButtonBar.IsEnabled = false;
                LeaderButtonBar.Visibility = Visibility.Collapsed;
            }
        }

        private void btnHideShowLeaderButtons_Click(object sender, RoutedEventArgs e)
        {
            // Only Visibility is flipped here, so the bar's enabled state and opacity set by the
            // lock stay as they are.
            if (LeaderButtonBar.Visibility == Visibility.Collapsed) LeaderButtonBar.Visibility = Visibility.Visible;
            else LeaderButtonBar.Visibility = Visibility.Collapsed;
        }

        private void btnToggleTextBoxes_Click(object sender, RoutedEventArgs e)
        {
            ToggleTextBorders();
            e.Handled = true;
        }

        /// <summary>
        /// Flips the border of every text box on the panel independently, so boxes already in
        /// different states stay out of step after each toggle.
        /// </summary>
        private void ToggleTextBorders()
        {
            foreach (UIElement ui in OT_DesignPanel.Children)
            {
                // QuavivanTextBox is tested before the plain TextBox branch. Any element of that
                // type is therefore tracked by its BorderVisible flag instead of by comparing
                // brushes.
                if (ui is QuavivanTextBox)
                {
                    QuavivanTextBox ptb = ui as QuavivanTextBox;
                    if (ptb.BorderVisible == false)
                    {
                        ptb.BorderBrush = Brushes.SkyBlue;
                        ptb.BorderVisible = true;
                    }
                    else
                    {
                        ptb.BorderBrush = Brushes.Transparent;
                        ptb.BorderVisible = false;
                    }
                }
                else if (ui is TextBox)
                {
                    TextBox tb = ui as TextBox;
                    // Plain text boxes have no flag, so their state is read from the brush itself.
                    // Any brush other than Brushes.Transparent counts as visible and becomes
                    // Transparent.
                    if (tb.BorderBrush == Brushes.Transparent)
                    {
                        tb.BorderBrush = Brushes.SkyBlue;
                    } 
                    else
                    {
                        tb.BorderBrush = Brushes.Transparent;
                    }
                }
            }
        }


        /// <summary>
        /// Plays a 1000 Hz beep for 40 ms and flips the _DimToolActive flag.
        /// </summary>
        private void btnToggleDimTool_Click(object sender, RoutedEventArgs e)
        {
            Console.Beep(1000, 40);
            if (_DimToolActive == true) _DimToolActive = false;
            else _DimToolActive = true;
        }

        /// <summary>
        /// Asks the main window for the current components keyed by Guid and rewrites each deck box
        /// as its component's DesignHeight followed by an inch mark. For example, a height of 36
        /// gives 36". A DependentComponent missing from the dictionary throws KeyNotFoundException.
        /// The catch below then silently stops the remaining boxes from being updated.
        /// </summary>
        private void UpdateDeckHeights()
        {
            try
            {
                Dictionary<Guid, Component2D> compdir = _MainWindow.RefreshDeckHeightLabelsForTopView(this);
                foreach (UIElement element in OT_DesignPanel.Children)
                {
                    if (element is QuavivanTextBox)
                    {
                        QuavivanTextBox PTB = element as QuavivanTextBox;
                        if (PTB.Deck) PTB.Text = string.Format("{0}\"", compdir[PTB.DependentComponent].DesignHeight.ToString());
                    }
                }
            }
            catch
            {

            }
        }

        private async Task UpdateDeckHeightsAsync()
        {
            // The background task immediately marshals the whole body back through
            // Dispatcher.Invoke. The panel is therefore read and written on the UI thread, and the
            // awaiting caller resumes only after that work finishes.
            await Task.Run(() =>
            {
                // Ensure that the UI updates happen on the UI thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        Dictionary<Guid, Component2D> compdir = _MainWindow.RefreshDeckHeightLabelsForTopView(this);
                        foreach (UIElement element in OT_DesignPanel.Children)
                        {
                            if (element is QuavivanTextBox)
                            {
                                QuavivanTextBox PTB = element as QuavivanTextBox;
                                if (PTB.Deck) PTB.Text = string.Format("{0}\"", compdir[PTB.DependentComponent].DesignHeight.ToString());
                            }
                        }
                    }
                    catch
                    {

                    }
                });
            });
        }

        /// <summary>
        /// Refreshes deck heights, hides every TextBox tagged LEGEND, runs each non-deck box
        /// through the DisplayBubble setter, and then repositions the text. Any exception ends the
        /// sequence silently.
        /// </summary>
        private void btnResetOriginalText_Click(object sender, RoutedEventArgs e)
        {
            //Update Each Deck Height
            try
            {
                UpdateDeckHeights();

                // Non-deck boxes are gathered first and handled after the loop over the panel
                // ends.
                List<QuavivanTextBox> tempProcessedBoxes = new List<QuavivanTextBox>();

                foreach (UIElement element in OT_DesignPanel.Children)
                {
                    if (element is QuavivanTextBox)
                    {
                        QuavivanTextBox PTB = element as QuavivanTextBox;
                        if (!PTB.Deck) tempProcessedBoxes.Add(PTB);
                    }
                    else if (element is TextBox)
                    {
                        TextBox tb = element as TextBox;
                        if(tb.Tag != null && tb.Tag.ToString() == "LEGEND")
                        {
                            tb.Visibility = Visibility.Hidden;
                        }
                    }
                }
                foreach (QuavivanTextBox PTB in tempProcessedBoxes)
                {
                    // Setting true then false runs the DisplayBubble setter through both states
                    // and leaves the bubble off for each collected box.
                    PTB.DisplayBubble = true;
                    PTB.DisplayBubble = false;
                }

                PositionTextToMatePointLocations();
            }
            catch
            {

            }
        }

        #region Post Height Marker Functions
        /// <summary>
        /// Adds a numbered white circle marker at a post's InsertionPoint inside the post's own
        /// Content canvas. The marker is drawn only for a family of POSTS or POST INSERTABLE, or
        /// for one containing POSTS - REVOLUTION. A null post adds nothing.
        /// </summary>
        public void CreatePostHeightMarker(Component2D post)
        {
            if (post != null)
            {
                //Determine Where We Need To place Post Marker
                if (post.Family.ToUpper() == "POSTS" || post.Family.ToUpper() == "POST INSERTABLE")
                {
                    Point Point = new Point(post.InsertionPoint.X, post.InsertionPoint.Y);

                    // The ellipse is offset by half its size, -6, so its centre sits on the marker
                    // canvas origin. The 45 by 26 label is offset by -23 and -13, which puts its
                    // centre at about (-0.5, 0), so the text is centred in the circle.
                    int ellipseDiameter = 12;
                    int ellipseDiameterHeight = 12;

                    int ellipseDrawOffSetX = -ellipseDiameter / 2;
                    int ellipseDrawOffSetY = -ellipseDiameterHeight / 2;

                    Ellipse ellipse = new Ellipse { Width = ellipseDiameter, Height = ellipseDiameterHeight, Stroke = Brushes.Black, Fill = Brushes.White, Margin = new Thickness(ellipseDrawOffSetX, ellipseDrawOffSetY, 0, 0) };
                    Label ellipselbl = new Label { FontSize = 6, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 26, Width = 45, Margin = new Thickness(ellipseDrawOffSetX - 17, ellipseDrawOffSetY - 7, 0, 0) };

                    try
                    {
                        string FileName = post.FileName;
                        // The label shows the second dash-separated part of FileName minus 1000.
                        // For example, a second part of 1036 gives 36.
                        string DisplaayName = (Convert.ToInt32(FileName.Split('-')[1]) - 1000).ToString();
                        var titleParts = FileName.Split('-').ToList();

                        // When the third part contains F, the sixth part is shown instead, parsed
                        // as an integer, so 007 becomes 7. Too few parts or a non-numeric part
                        // throws, and the catch leaves the label empty.
                        if (titleParts[2].Contains("F"))
                        {
                            DisplaayName = Convert.ToInt32(titleParts[5]).ToString();
                        }

                        ellipselbl.Content = DisplaayName;
                    }
                    catch { }

                    Canvas compCanvas = post.Content as Canvas;
                    compCanvas.Opacity = 1;
                    Canvas tempCanvas = new Canvas();
                    // The POSTMARKER tag is what RemovePostHeightMarkings later uses to find and
                    // remove this group.
                    tempCanvas.Tag = "POSTMARKER";
                    tempCanvas.Children.Add(ellipse);
                    tempCanvas.Children.Add(ellipselbl);
                    Canvas.SetZIndex(tempCanvas, 999999999);
                    tempCanvas.Opacity = 1;
                    tempCanvas.Margin = new Thickness(Point.X, Point.Y, 0, 0);
                    compCanvas.Children.Add(tempCanvas);
                }

                // Contains also matches POSTS - REVOLUTION - NO CAP. This branch cannot overlap
                // the one above, which needs an exact POSTS or POST INSERTABLE.
                if (post != null && post.Family.ToUpper().Contains("POSTS - REVOLUTION"))
                {
                    Point Point = new Point(post.InsertionPoint.X, post.InsertionPoint.Y);

                    int ellipseDiameter = 12;
                    int ellipseDiameterHeight = 12;

                    int ellipseDrawOffSetX = -ellipseDiameter / 2;
                    int ellipseDrawOffSetY = -ellipseDiameterHeight / 2;

                    Ellipse ellipse = new Ellipse { Width = ellipseDiameter, Height = ellipseDiameterHeight, Stroke = Brushes.Black, Fill = Brushes.White, Margin = new Thickness(ellipseDrawOffSetX, ellipseDrawOffSetY, 0, 0) };
                    Label ellipselbl = new Label { FontSize = 5, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 26, Width = 45, Margin = new Thickness(ellipseDrawOffSetX - 17, ellipseDrawOffSetY - 7, 0, 0) };

                    try
                    {
                        string FileName = post.FileName;
                        // Same idea as above, but 10000 is subtracted and there is no F-based
                        // alternative. For example, a second part of 10036 gives 36.
                        string DisplaayName = (Convert.ToInt32(FileName.Split('-')[1]) - 10000).ToString();
                        ellipselbl.Content = DisplaayName;
                    }
                    catch { }

                    Canvas compCanvas = post.Content as Canvas;
                    compCanvas.Opacity = 1;
                    Canvas tempCanvas = new Canvas();
                    tempCanvas.Tag = "POSTMARKER";
                    tempCanvas.Children.Add(ellipse);
                    tempCanvas.Children.Add(ellipselbl);
                    Canvas.SetZIndex(tempCanvas, 999999999);
                    tempCanvas.Opacity = 1;
                    tempCanvas.Margin = new Thickness(Point.X, Point.Y, 0, 0);

                    double angle = 0;
                    //determine angle
                    angle = Math.Atan2(post.RenderTransform.Value.M21, post.RenderTransform.Value.M11);
                    angle = angle * (180.0 / Math.PI);
                    // Both centre terms come to 0 (12 / 2 - 6), so the rotation pivots on the
                    // marker canvas origin, where the circle is centred.
                    tempCanvas.RenderTransform = new RotateTransform(angle, ellipseDiameter / 2 - 6, ellipseDiameterHeight / 2 - 6);
                    tempCanvas.Opacity = 1;
                    compCanvas.Children.Add(tempCanvas);
                }
            }
        }

        /// <summary>
        /// Draws markers for every component whose FileName is not the literal --- and whose family
        /// is one of the four post families. CreatePostHeightMarker itself then picks the drawing
        /// style.
        /// </summary>
        public void CreatePostHeightMarkers(List<Component2D> component2Ds)
        {
            var filteredComponents = component2Ds.Cast<Component2D>().Where(child => child.FileName.ToUpper() != "---" && (child.Family.ToUpper() == "POSTS" || child.Family.ToUpper() == "POST INSERTABLE" || child.Family.ToUpper() == "POSTS - REVOLUTION" || child.Family.ToUpper() == "POSTS - REVOLUTION - NO CAP")).Select(child => child);
            foreach (Component2D component2D in filteredComponents)
            {
                CreatePostHeightMarker(component2D);
            }
        }

        /// <summary>
        /// Removes post markers in two places: direct children of this component's Content canvas
        /// that carry the POSTMARKER tag, compared case-insensitively across the listed element
        /// types, and every POSTMARKER canvas placed directly on OT_DesignPanel. That second sweep
        /// is not limited to this component, so each call clears all such canvases on the panel.
        /// </summary>
        public void RemovePostHeightMarkings(Component2D component2D)
        {
            //Remove Markers From Children
            Canvas canvas = component2D.Content as Canvas;
            List<UIElement> PostMarkerElements = new List<UIElement>();
            List<UIElement> destroyCanvases = new List<UIElement>();
            if (canvas != null)
            {
                foreach (UIElement element in canvas.Children)
                {
                    if ((element is Ellipse && (element as Ellipse).Tag != null && (element as Ellipse).Tag.ToString().ToUpper() == "POSTMARKER") ||
                       (element is Line && (element as Line).Tag != null && (element as Line).Tag.ToString().ToUpper() == "POSTMARKER") ||
                       (element is Polygon && (element as Polygon).Tag != null && (element as Polygon).Tag.ToString().ToUpper() == "POSTMARKER") ||
                       (element is RoundedCornersPolygon && (element as RoundedCornersPolygon).Tag != null && (element as RoundedCornersPolygon).Tag.ToString().ToUpper() == "POSTMARKER") ||
                       (element is Canvas && (element as Canvas).Tag != null && (element as Canvas).Tag.ToString().ToUpper() == "POSTMARKER") ||
                       (element is Label && (element as Label).Tag != null && (element as Label).Tag.ToString().ToUpper() == "POSTMARKER") ||
                       (element is Path && (element as Path).Tag != null && (element as Path).Tag.ToString().ToUpper() == "POSTMARKER") ||
                       (element is TextBlock && (element as TextBlock).Tag != null && (element as TextBlock).Tag.ToString().ToUpper() == "POSTMARKER"))
                    {
                        // Matches are only collected here and removed after the loop, because
                        // removing from canvas.Children while enumerating it would throw.
                        PostMarkerElements.Add(element);
                    }
                }

                foreach (UIElement element in PostMarkerElements)
                {
                    canvas.Children.Remove(element);
                }
            }

            //Remove PostMarkers from Post itself
            foreach (UIElement element in OT_DesignPanel.Children)
            {
                if (element is Canvas && (element as Canvas).Tag != null && (element as Canvas).Tag.ToString().ToUpper() == "POSTMARKER")
                {
                    destroyCanvases.Add(element);
                }
            }

            foreach (UIElement element in PostMarkerElements)
            {
                canvas.Children.Remove(element);
            }

            foreach (UIElement element in destroyCanvases)
            {
                OT_DesignPanel.Children.Remove(element);
            }
        }

        /// <summary>
        /// Clears markers for each listed component in turn. The panel-level sweep inside each call
        /// repeats for every component.
        /// </summary>
        public void RemoveAllPostHeightMarkers(List<Component2D> component2Ds)
        {
            foreach (Component2D component2D in component2Ds)
            {
                RemovePostHeightMarkings(component2D);
            }
        }
        #endregion

        #region Footing Getters
        /// <summary>
        /// Builds one text block describing all footing points of a component, returning an empty
        /// string when the list is empty. EVENTFOOTING and EVENTFOOTING24 are shortened to EF12 and
        /// EF24. Post families get only the type and size, while other families add angle, optional
        /// support length and a surface-mount line.
        /// </summary>
        string GetAllFootingInformation(Component2D component2D)
        {
            string footingsOutput = string.Empty;
            List<FootingPoint> footingpoints = component2D.FootingPoints;
            foreach (FootingPoint fp in footingpoints)
            {
                string footingText = fp.FootingType.ToUpper();
                if (footingText.ToUpper() == "EVENTFOOTING") footingText = "EF12";
                if (footingText.ToUpper() == "EVENTFOOTING24") footingText = "EF24";
                string SM_Qty_Text = "0";
                // The quantity shown is raised from 0 to 1 when a surface-mount part number other
                // than None is set. For example, part ABC with Qty 0 prints Qty: 1, and with Qty 2
                // prints Qty: 2.
                if (fp.SM_PartNumber != "None" && fp.SM_Qty == "0") SM_Qty_Text = "1";
                else SM_Qty_Text = fp.SM_Qty;

                if (component2D.Family.ToUpper() == "POSTS" || component2D.Family.ToUpper() == "POST INSERTABLE" || component2D.Family.ToUpper() == "POSTS - REVOLUTION" || component2D.Family.ToUpper() == "POSTS - REVOLUTION - NO CAP")
                {
                    // Post entries get no separator, so several post footings are concatenated
                    // onto one line with nothing between them.
                    footingsOutput += $"{footingText}, Footing Size (W: {fp.FootingWidth}\" x L: {fp.FootingLength}\" x D: {fp.FootingDepth}\")";
                }
                else
                {
                    footingsOutput += $"{footingText}, Footing Size (W: {fp.FootingWidth}\" x L: {fp.FootingLength}\" x D: {fp.FootingDepth}\"), Footing Angle: {fp.FootingAngle}";
                    // Support length is printed only when it is not the string 0. Either way the
                    // line ends with a newline before the surface-mount details.
                    if (fp.SupportLength != "0") footingsOutput += $", Support Length: {fp.SupportLength}\"\n";
                    else footingsOutput += $"\n";
                    footingsOutput += $"SurfaceMount Part Number: {fp.SM_PartNumber}\nDescription: {fp.SM_Description}  Qty: {SM_Qty_Text}";
                    // A blank line separates entries, except after the entry that equals the
                    // list's last element.
                    if(fp != footingpoints.Last()) footingsOutput += $"\n\n";
                }
            }
            return footingsOutput;
        }

        /// <summary>
        /// Formats a single footing point with the same rules as GetAllFootingInformation, but
        /// takes the family as a string and adds no trailing separator.
        /// </summary>
        string GetFootingInformation(FootingPoint fp, string Family)
        {
            string footingsOutput = string.Empty;
            string footingText = fp.FootingType.ToUpper();
            if (footingText.ToUpper() == "EVENTFOOTING") footingText = "EF12";
            if (footingText.ToUpper() == "EVENTFOOTING24") footingText = "EF24";
            string SM_Qty_Text = "0";
            if (fp.SM_PartNumber != "None" && fp.SM_Qty == "0") SM_Qty_Text = "1";
            else SM_Qty_Text = fp.SM_Qty;

            // POST INSERTABLE is not in this list, unlike in GetAllFootingInformation, so that
            // family gets the full format with angle and surface-mount details here.
            if (Family.ToUpper() == "POSTS" || Family.ToUpper() == "POSTS - REVOLUTION" || Family.ToUpper() == "POSTS - REVOLUTION - NO CAP")
            {
                footingsOutput += $"{footingText}, Footing Size (W: {fp.FootingWidth}\" x L: {fp.FootingLength}\" x D: {fp.FootingDepth}\")";
            }
            else
            {
                footingsOutput += $"{footingText}, Footing Size (W: {fp.FootingWidth}\" x L: {fp.FootingLength}\" x D: {fp.FootingDepth}\"), Footing Angle: {fp.FootingAngle}";
                if (fp.SupportLength != "0") footingsOutput += $", Support Length: {fp.SupportLength}\"\n";
                else footingsOutput += $"\n";
                footingsOutput += $"SurfaceMount Part Number: {fp.SM_PartNumber}\nDescription: {fp.SM_Description}  Qty: {SM_Qty_Text}";
            }
            return footingsOutput;
        }
        #endregion
    }
}
