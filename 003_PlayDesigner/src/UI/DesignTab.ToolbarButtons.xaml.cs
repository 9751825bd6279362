/*
 * Handles the design tab's toolbar buttons. Each click handler reads its toggle button's state or
 * the current selection and passes the work to DesignTab members or to static DesignTabFunctions
 * helpers. Many handlers then refresh markings and post-height markers, but only when the main
 * window has those displays switched on. The opacity toggle flips OpacitySetting and recolours the
 * meshes of every Component3D in the viewport. The pricing and access toggles are static, so they
 * act on whichever DesignTab is passed in. The underlay handler loads an image, scales it and
 * places it relative to the zoom extents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : System.Windows.Controls.TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Flips OpacitySetting first and then recolours every 3D component in dt's viewport. Each
        /// component's branch depends on whether _OpacitySetting is now the full 1.0. Going
        /// translucent greys out colourable parts; returning to full opacity rebuilds their colours
        /// from the colour scheme and any per-component overrides.
        /// </summary>
        public void ToggleOpacity(DesignTab dt)
        {
            // This is an exact comparison. Only a value of exactly 1.0 goes to 0.4; any other
            // value, including 0.4, goes back to 1.0.
            if (OpacitySetting == 1.0)
                OpacitySetting = 0.4;
            else
                OpacitySetting = 1.0;

            foreach (var childElement in dt._quavivanViewport3D.Children)
            {
                // Viewport children that are not Component3D are skipped.
                Component3D component = childElement as Component3D;
                if (component != null)
                {
                    // Translucent branch: a mesh whose name prefix is a known colourable item is
                    // painted gray at the reduced opacity. Every other mesh goes to the
                    // ColorSelectGroup overload that takes no colour, with the same opacity.
                    if (!(_OpacitySetting == 1.0))
                    {
                        foreach (KeyValuePair<MeshGeometry3D, string> data in component.Geometry)
                        {
                            string prefix = DesignTabFunctions.GetPrefixFromMeshName(this.MainWindow, data.Value);
                            if (prefix != null && ColorManager.Instance.ColorableItemDictionary.ContainsKey(prefix))
                                DesignTabFunctions.ColorSelectGroup(component, component.Content as Model3DGroup, data.Value, System.Windows.Media.Colors.Gray, _OpacitySetting);
                            else
                                DesignTabFunctions.ColorSelectGroup(component, component.Content as Model3DGroup, data.Value, _OpacitySetting);
                        }
                    }
                    else
                    {
                        // Full-opacity branch: the matching 2D component, looked up by the 3D
                        // component's ID, supplies the ColorOverrides used below.
                        Component2D comp2d = DesignTabFunctions.GetComponent2DFromID(this, component.ID);

                        foreach (KeyValuePair<MeshGeometry3D, string> data in component.Geometry)
                        {
                            string prefix = DesignTabFunctions.GetPrefixFromMeshName(this.MainWindow, data.Value);
                            if (prefix != null && ColorManager.Instance.ColorableItemDictionary.ContainsKey(prefix))
                            {
                                ColorableItem item = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                                String DispText = item.Name;
                                // A default Color has all four channels zero. A prefix with no
                                // matching scheme entry and no override is therefore coloured with
                                // that value.
                                System.Windows.Media.Color ItemColor = new System.Windows.Media.Color();
                                // Because of the break, the first scheme entry whose Prefix
                                // matches wins, even if later entries share the prefix.
                                foreach (ColorSetting colorSetting in dt.KCD_Data.ColorScheme)
                                {
                                    if (((ColorableItem)colorSetting).Prefix == prefix)
                                    {
                                        System.Windows.Media.Color result = ColorManager.Instance.GetColorFromColorName(((ColorableItem)colorSetting).Prefix, colorSetting.ColorName);
                                        ItemColor = result;
                                        break;
                                    }
                                }
                                // A per-component override replaces the scheme colour. For
                                // example, if the scheme gives one colour name and ColorOverrides
                                // gives another for the same prefix, the override's colour is
                                // used.
                                if (comp2d.ColorOverrides.ContainsKey(prefix))
                                {
                                    System.Windows.Media.Color color2 = ColorManager.Instance.GetColorFromColorName(prefix, comp2d.ColorOverrides[prefix]);
                                    ItemColor = color2;
                                }
                                DesignTabFunctions.ColorSelectGroup(component, component.Content as Model3DGroup, data.Value, ItemColor, _OpacitySetting);
                            }
                            else
                                DesignTabFunctions.ColorSelectGroup(component, component.Content as Model3DGroup, data.Value, _OpacitySetting);
                        }
                    }
                }
            }
            // The colour panel and override panel are rebuilt only after returning to full
            // opacity, so the gray translucent state leaves them untouched.
            if (OpacitySetting == 1.0)
            {
                dt.PopulateColorsPanel(dt.KCDOpen, true, true);
                DesignTabFunctions.FilterColorOverridePanel(dt);
            }
        }

        private void BtnToggleOpacity_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ToggleOpacity(this);
        }

        private void ToggleLibraryBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Toggle_Library();
        }

        private void BtnToggleHeight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null IsChecked becomes false through GetValueOrDefault. Anything but checked
            // therefore gives Hidden, which keeps layout space, rather than Collapsed.
            var v = Visibility.Hidden;
            if (btnToggleHeight.IsChecked.GetValueOrDefault())
                v = Visibility.Visible;
            ModifyToggleTextVisibility(v);
        }

        private void BtnShowErrors_Click(object sender, RoutedEventArgs e)
        {
            // Only explicit true or false act. A null IsChecked from a three-state button changes
            // nothing.
            System.Windows.Controls.Primitives.ToggleButton toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

            if (toggleButton.IsChecked == true)
            {
                // Orphan detection runs before ShowErrors is set. Obsolete events are then
                // selected and revised events deselected. Unchecking clears only the flag and does
                // not undo these selections.
                DesignTabFunctions.DetectOrphanedFlillers(this);
                DesignPanel.ShowErrors = true;
                DesignPanel.SelectObsoleteEvents(true);
                DesignPanel.SelectRevisedEvents(false);
            }
            else if (toggleButton.IsChecked == false)
                DesignPanel.ShowErrors = false;
        }

        /// <summary>
        /// The ADA counts are calculated or cleared before the panel flag is set, so the panel
        /// never shows access while the counts are missing.
        /// </summary>
        public static void ToggleAccessRules(DesignTab dt, bool Active)
        {
            if (Active)
            {
                DesignTabFunctions.CalculateADAcounts(dt);
                dt.DesignPanel.ShowAccess = true;
            }
            else
            {
                DesignTabFunctions.ClearADAcounts(dt);
                dt.DesignPanel.ShowAccess = false;
            }
        }

        private void BtnShowAccess_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

            if (toggleButton.IsChecked == true)
                ToggleAccessRules(this, true);
            else if (toggleButton.IsChecked == false)
            {
                ToggleAccessRules(this, false);
            }
        }

        public static void TogglePricing(DesignTab dt, bool Active)
        {
            // Three cases. Active with an authorized hardware ID enables the controls and computes
            // the price. Inactive with an authorized ID dims the refresh button and hides the
            // price. With HardwareID equal to "Unauthorized", the stack and status text are
            // disabled whatever Active is.
            if (Active && PDU.Instance.HardwareID != "Unauthorized")
            {
                dt.PDPricingHStack.IsEnabled = true;
                dt.btnRefreshPricing.IsEnabled = true;
                dt.btnRefreshPricing.Opacity = 1.0;
                dt.PDPricingHStack.IsEnabled = true;
                dt.statusPrice.IsEnabled = true;
                dt.PDPricingHStack.Opacity = 1.0;
                dt.statusPrice.Opacity = 1.0;
                PDU.Instance.ShowPricing = true;
                dt.DesignPanel.ShowPricing = true;
                dt._Price = DesignTabFunctions.CalculatePricing(dt, true);
                // The shown total is the computed price plus the sum of every pricing override.
                // For example, a price of 1000 with overrides of 50 and -20 shows 1030 in the
                // current culture's currency format. It is blue because 30 > 0; a zero or negative
                // total stays black.
                var totalOverride = 0.0;
                foreach (var po in dt.PricingOverrides)
                {
                    totalOverride += po.Override;
                }
                dt.statusPrice.Text = (dt._Price + totalOverride).ToString("C");
                if (totalOverride > 0) dt.statusPrice.Foreground = System.Windows.Media.Brushes.Blue; else dt.statusPrice.Foreground = System.Windows.Media.Brushes.Black;

             }
            else if (!Active && PDU.Instance.HardwareID != "Unauthorized")
            {
                dt.PDPricingHStack.IsEnabled = true;
                dt.btnRefreshPricing.IsEnabled = false;
                dt.btnRefreshPricing.Opacity = .5;
                dt.statusPrice.IsEnabled = true;
                // The last price is written to the text before _Price is reset to 0. Opacity 0
                // keeps the value from being seen.
                dt.statusPrice.Text = dt._Price.ToString("C");
                dt.statusPrice.Opacity = 0;
                dt._Price = 0;
                PDU.Instance.ShowPricing = false;
                dt.DesignPanel.ShowPricing = false;
            }
            else
            {
                dt.PDPricingHStack.IsEnabled = false;
                dt.statusPrice.IsEnabled = false;
            }
        }
        private void BtnShowPricing_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the configuration turns pricing off, the click does nothing, even though the
            // toggle button's checked state has already changed.
            if (DesignTabFunctions.GetShowPricingFromPlayDesignerConfig())
            {
                System.Windows.Controls.Primitives.ToggleButton toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

                if (toggleButton.IsChecked == true && PDU.Instance.HardwareID != "Unauthorized")
                {
                    TogglePricing(this, true);
                    // The part and theme-part library trees follow the same on/off state as the
                    // design panel.
                    ToggleTreeViewPricing(trvLibraryParts, true);
                    ToggleTreeViewPricing(trvLibraryThemeParts, true);
                }
                else if (toggleButton.IsChecked == false && PDU.Instance.HardwareID != "Unauthorized")
                {
                    TogglePricing(this, false);
                    ToggleTreeViewPricing(trvLibraryParts, false);
                    ToggleTreeViewPricing(trvLibraryThemeParts, false);
                }
                else
                {
                    PDPricingHStack.IsEnabled = false;
                    statusPrice.IsEnabled = false;
                }
            }
        }

        private void BtnShowFillers_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

            // When checked, the panel flag is set before RefreshFillers runs. When unchecked, the
            // flag is cleared and every filler is removed from the tab.
            if (toggleButton.IsChecked == true)
            {
                DesignPanel.ShowFillers = true;
                RefreshFillers();
            }
            else if (toggleButton.IsChecked == false)
            {
                DesignPanel.ShowFillers = false;
                DesignTabFunctions.RemoveAllFillers(this);
            }
        }

        private void BtnModifyCompHeight_Click(object sender, RoutedEventArgs e)
        {
            ModifyComponentHeight();
        }

        private void BtnRaiseComponent_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when something is selected. It raises each selected component by one
            // increment; the lower handler passes -1 instead. The markings and post markers are
            // redrawn afterwards because they depend on component heights.
            if (DesignPanel.SelectedComponent2DList.Count > 0)
            {
                AdjustSelectedComponentsHeightByIncrement(1);
                if (this.MainWindow.ShowSpecialMarkings)
                {
                    DesignTabFunctions.RefreshAllMarkings(this);
                }

                if (this.MainWindow.ShowPostMarkers)
                {
                    DesignTabFunctions.RefreshAllPostHeightMarkers(this);
                }
            }
        }

        private void BtnLowerComponent_Click(object sender, RoutedEventArgs e)
        {
            if (DesignPanel.SelectedComponent2DList.Count > 0)
            {
                AdjustSelectedComponentsHeightByIncrement(-1);
                if (this.MainWindow.ShowSpecialMarkings)
                {
                    DesignTabFunctions.RefreshAllMarkings(this);
                }

                if (this.MainWindow.ShowPostMarkers)
                {
                    DesignTabFunctions.RefreshAllPostHeightMarkers(this);
                }
            }
        }

        private void BtnRotationDegrees_Click(object sender, RoutedEventArgs e)
        {
            int leftLocation = 0;
            int topLocation = 0;

            // The dialog's left and top positions are 120 and 520 only when the main window is
            // maximized; otherwise 0 and 0 are passed.
            if (this.MainWindow.WindowState == WindowState.Maximized)
            {
                leftLocation = 120;
                topLocation = 520;
            }

            
            // The dialog is seeded with the system type and the current degrees. The
            // RotationDegrees text must therefore parse as an integer.
            var rotationWin = new RotationDegreesWindow(leftLocation, topLocation, KCD_Data.SystemType, Convert.ToInt32(RotationDegrees.Text));

            rotationWin.ShowDialog();

            // The dialog result is copied into the tab field, the main window and the text box, so
            // all three stay equal. This happens however the dialog was closed.
            _rotationDegrees = rotationWin.Result;
            this.MainWindow.rotationDegrees = rotationWin.Result;
            RotationDegrees.Text = rotationWin.Result.ToString();

            if (this.MainWindow.ShowSpecialMarkings)
            {
                DesignTabFunctions.RefreshAllMarkings(this);
            }

            if (this.MainWindow.ShowPostMarkers)
            {
                DesignTabFunctions.RefreshAllPostHeightMarkers(this);
            }
        }

        private void BtnCutPosts_Click(object sender, RoutedEventArgs e)
        {
            // Post heights are cut first, so the refreshed markers reflect the new heights.
            DesignTabFunctions.CutPostHeight(this);
            if (this.MainWindow.ShowSpecialMarkings)
            {
                DesignTabFunctions.RefreshAllMarkings(this);
            }

            if (this.MainWindow.ShowPostMarkers)
            {
                DesignTabFunctions.RefreshAllPostHeightMarkers(this);
            }
        }

        private void BtnModifyPostSize_Click(object sender, RoutedEventArgs e)
        {
            PromptForPostHeight();
        }

        private void BtnIncreasePostSize_Click(object sender, RoutedEventArgs e)
        {
            DesignTabFunctions.IncreasePostSize(this);
            // The ground plane is rebuilt with GroundPlaneOffset and recoloured only while
            // ViewPortPopup is true, after the post size has changed.
            if (ViewPortPopup)
            {
                DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
                DesignTabFunctions.UpdateGroundColorElements(this);
            }
        }

        private void BtnDecreasePostSize_Click(object sender, RoutedEventArgs e)
        {
            DesignTabFunctions.DecreasePostSize(this);
            if (ViewPortPopup)
            {
                DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
                DesignTabFunctions.UpdateGroundColorElements(this);
            }
        }

        private void BtnTopViewSite_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The site plan opens only when EditDesignTab is the empty string; otherwise the
            // explanatory message is shown instead.
            if (_MainWindow.EditDesignTab == string.Empty)
            {
                try
                {
                   

                    var sp = new StructureProperties { ModelNumber = "Site Plan" };
                    sp.ShowPrintArea = false;
                    _MainWindow.WaitBorder.Visibility = Visibility.Visible;
                    // Dispatcher.Invoke at ContextIdle priority blocks until higher-priority work
                    // has run. This lets the wait border render before the SitePlan window is
                    // built. The border is hidden inside the callback before the dialog, again
                    // afterwards, and in the catch.
                    this.Dispatcher.Invoke(() =>
                    {
                        var p = new SitePlan(_MainWindow, sp, _LibraryPath);
                        _MainWindow.WaitBorder.Visibility = Visibility.Hidden;
                        if (p.CanOpen)
                        {
                            p.ShowDialog();
                        }
                    }, DispatcherPriority.ContextIdle);
                    _MainWindow.WaitBorder.Visibility = Visibility.Hidden;
                }
                catch (Exception ex)
                {
                    _MainWindow.WaitBorder.Visibility = Visibility.Hidden;
                    // Exceptions are only written to the console, so a failure leaves the user
                    // with no dialog and no message.
                    Console.WriteLine(ex.Message);                   
                }
            }
            else
                System.Windows.MessageBox.Show($"You cannot open the site plan because you are editing a select DesignTab. When you save this KCD file, it will save the changes to this specific designtab as well as preserve the other designtabs in the KCD. Please save this KCD and click File > Open to open the full KCD file.", "Site Plan - Preliminary", MessageBoxButton.OK, MessageBoxImage.None);
        }

        private void BtnLayerFilter_Checked(object sender, RoutedEventArgs e)
        {
            var control = sender as System.Windows.Controls.Primitives.ToggleButton;
            // A sender that is not a ToggleButton, or one that is not checked, shows all
            // components again. A checked button hides everything outside the current layer.
            if (control != null && control.IsChecked == true)
            {
                var layer = LayerManager.Instance.CurrentLayer;
                HideComponentsNotInLayer(layer);
            }
            else
            {
                UnHideAllComponents();
            }
        }

        private void BtnLayerManager_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DesignTabFunctions.CallLayerManager(this);
        }

        private void Btn_ZoomExtents_Click(object sender, RoutedEventArgs e)
        {
            ZoomExtents(true);
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Lines are removed before the save prompt, so they are gone even if the prompt
            // returns false and the tab stays open.
            RemoveLinesFromDesignPanel();
            if (this.MainWindow.SaveProjectPrompt())
            {

                var parent = Utilities.Utilities.FindParent<TabControl>(this);
                // This tab's obsolete and revised event counts are taken out of the main window's
                // running totals. This happens before the parent check, so the totals change even
                // when no TabControl is found.
                this.MainWindow.obsoleteCount -= DesignPanel.FindObsoleteEvents().Count();
                this.MainWindow.revisedCount -= DesignPanel.FindRevisedEvents().Count();
                if (parent != null)
                {
                    // The header must be a StackPanel whose first child is a TextBlock. Its text
                    // is the key removed from DesignTabHeaderList.
                    var header = ((((this.Header as StackPanel).Children[0] as TextBlock).Text));
                    this.MainWindow.DesignTabHeaderList.Remove(header);
                    parent.Items.Remove(this);
                }
            }
        }

        private void Btn_AddUnderlay_Click(object sender, RoutedEventArgs e)
        {
            // Underlays can be added only while the design is unlocked. The file dialog's return
            // value is ignored; cancelling leaves FileName empty, which the check below catches.
            if (DesignLock == LockState.Unlocked) {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Image Files|*.bmp;*.jpg;*.png",
                    RestoreDirectory = true
                };
                dialog.ShowDialog();
                if (dialog.FileName != "")
                {
                    FileInfo fi = new FileInfo(dialog.FileName);
                    // The limit is 5,000,000 bytes and is reported in decimal megabytes. For
                    // example, a 7,340,032-byte file is shown as "7.34MB".
                    if (fi.Length > 5000000)
                    {
                        System.Windows.MessageBox.Show(String.Format("File Size: {0:0.##}MB\nThe Underlay file size is too large. Please reduce the resolution of the file and try again.", fi.Length / 1000000.0));
                        return;
                    }
                    else
                    {
                        UnderlayWindow uw = new UnderlayWindow(dialog.FileName, false, PDU.Instance.UnderlayDictionary);
                        // A false or null dialog result (a cancel) ends the handler without adding
                        // an image.
                        if (!uw.ShowDialog().GetValueOrDefault())
                        {
                            return;
                        }

                        try
                        {
                            if (Double.IsNaN(uw.UnderlayScaleFactor))
                            {
                                System.Windows.MessageBox.Show("The points you selected are too close to scale the underlay image. Please try again.");
                                return;
                            }

                            // The image is read from the file the UnderlayWindow returns and
                            // re-encoded as JPEG in memory. The BitmapImage gets its own
                            // MemoryStream over a copy of those bytes. That stream sits outside
                            // the using blocks, so it outlives the disposed file and bitmap
                            // streams.
                            using (FileStream fs = System.IO.File.OpenRead(uw.UnderlayFilename))
                            using (System.Drawing.Bitmap img = new System.Drawing.Bitmap(fs))
                            using (var memory = new MemoryStream())
                            {
                                img.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);

                                BitmapImage bitmap = new BitmapImage();
                                bitmap.BeginInit();
                                bitmap.StreamSource = new MemoryStream(memory.ToArray());
                                bitmap.EndInit();

                                // Names are numbered from the current child count. An empty grid
                                // gives "UnderlayImage1".
                                int uic = UnderlayGrid.Children.Count + 1;
                                string uis = uic > 0 ? uic.ToString() : String.Empty;
                                UnderlayScaleFactor = uw.UnderlayScaleFactor;
                                // Stretch.None keeps the bitmap's own size. The uniform
                                // ScaleTransform then applies the factor chosen in the
                                // UnderlayWindow, at 60% opacity.
                                Image MyImage = new Image
                                {
                                    Name = "UnderlayImage" + uis,
                                    Stretch = Stretch.None,
                                    Source = bitmap,
                                    Opacity = 0.6,
                                    LayoutTransform = new ScaleTransform(UnderlayScaleFactor, UnderlayScaleFactor),
                                };

                                btnAddUnderlay.Visibility = Visibility.Hidden;
                                btnDeleteUnderlay.Visibility = Visibility.Visible;
                                MoveUnderlayStack.Visibility = Visibility.Visible;

                                string ZE = ZoomExtents(false);

                                double XMin = 0;
                                double YMin = 0;
                                double XMax = 0;
                                double YMax = 0;

                                if (ZE.Contains("|"))
                                {
                                    List<string> XYs = ZE.Split('|').ToList();
                                    if (XYs.Count == 4)
                                    {
                                        XMin = Convert.ToDouble(XYs[0].Trim());
                                        YMin = Convert.ToDouble(XYs[1].Trim());
                                        XMax = Convert.ToDouble(XYs[2].Trim());
                                        YMax = Convert.ToDouble(XYs[3].Trim());
                                    }
                                }

                                Point RectPt1 = new Point(XMin, YMin);
                                Point RectPt2 = new Point(XMax, YMin);
                                Point RectPt3 = new Point(XMin, YMax);

                                // The corners share a Y or an X value. The distances are therefore
                                // just the extents' width and height.
                                double adjUw = GetDistance(RectPt1, RectPt2);
                                double adjUh = GetDistance(RectPt1, RectPt3);

                                // The offset is the extents' centre minus the fixed point (5000,
                                // 5000). For example, extents 4800|4700|5600|5100 give a centre of
                                // (5200, 4900) and offsets of (200, -100).
                                Point ref1 = new Point(5000.0, 5000.0);
                                Point ref2 = new Point(XMin + adjUw / 2.0, YMin + adjUh / 2.0);

                                var x = CalculateOffsets(ref1, ref2);

                                var offsetX = x.Item1; 
                                var offsetY = x.Item2;

                                // All-zero bounds mean no extents were parsed, so the centre is
                                // (0, 0) and both offsets are -5000. The margin then adds half the
                                // scaled bitmap size. For example, a width of 1000 at factor 2
                                // gives -5000 + 1000 = -4000.
                                if ((XMin == 0) && (YMin == 0) && (XMax == 0) && (YMax == 0))
                                {
                                    MyImage.Margin = new Thickness(offsetX + bitmap.Width * UnderlayScaleFactor / 2, offsetY + bitmap.Height * UnderlayScaleFactor / 2, 0, 0);
                                }
                                else
                                    MyImage.Margin = new Thickness(offsetX * 2, offsetY * 2, 0, 0);

                                RenderOptions.SetBitmapScalingMode(MyImage, BitmapScalingMode.HighQuality);
                                UnderlayGrid.Children.Add(MyImage);
                                MyImage.BringIntoView();

                                
                            }
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The result is end minus start on each axis, with no absolute value, so the signs give
        /// the direction from startPoint to endPoint.
        /// </summary>
        public static System.ValueTuple<double, double> CalculateOffsets(Point startPoint, Point endPoint)
        {
            double offsetX = endPoint.X - startPoint.X;
            double offsetY = endPoint.Y - startPoint.Y;
            return (offsetX, offsetY);
        }

        /// <summary>
        /// Euclidean distance. For example, (0,0) to (3,4) gives 5.
        /// </summary>
        private double GetDistance(Point Pt1, Point Pt2)
        {
            return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y));
        }

        private void Btn_RemoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            // Restores the add button and hides the delete button and move controls. It then
            // removes every underlay image at once; UnderlayScaleFactor keeps its last value.
            btnAddUnderlay.Visibility = Visibility.Visible;
            btnDeleteUnderlay.Visibility = Visibility.Hidden;
            MoveUnderlayStack.Visibility = Visibility.Hidden;
            UnderlayGrid.Children.Clear();
        }

        private void BtnRotateCompLeft_Click(object sender, RoutedEventArgs e)
        {
            // The current selection list is passed as-is, even when it is empty.
            CommandRotateLeft(DesignPanel.SelectedComponent2DList);
        }

        private void BtnRotateCompRight_Click(object sender, RoutedEventArgs e)
        {
            CommandRotateRight(DesignPanel.SelectedComponent2DList);
        }

        /// <summary>
        /// Euclid's algorithm on doubles using the remainder operator. Negative inputs are made
        /// positive first. For example, (12, 18) becomes (12, 6), then (0, 6), and returns 6. Two
        /// zeros skip the loop and return 0. Non-integers also work, for example (1.5, 0.5) gives
        /// 0.5.
        /// </summary>
        private double GCD(double first , double second)
        {

            double result = 1;
            if (first < 0)
                first = Math.Abs(first);
            if (second < 0)
                second = Math.Abs(second);
            while (first != 0 && second != 0)
            {
                if (first > second)
                    first %= second;
                else
                    second %= first;
            }
            result = second == 0 ? first: first == 0 ? second: 1;
            return result;

        }

        /// <summary>
        /// Each value is divided by their common divisor and rounded. For example, 1920 and 1080
        /// share 120, giving "16:9". The initial "0:0" is always overwritten. Two zero inputs give
        /// a zero divisor, so both parts become NaN.
        /// </summary>
        public string GetRatio(double x, double y)
        {
            string retRatio = "0:0";


            var gcd = GCD(x, y);

            retRatio = $"{Math.Round(x / gcd, 0)}:{Math.Round(y / gcd, 0)}";

            return retRatio;
        }

        /// <summary>
        /// Math.Round without a MidpointRounding argument rounds halves to even. For example,
        /// RD(0.125, 2) gives 0.12.
        /// </summary>
        double RD(double num, int places)
        {
            return Math.Round(num, places);
        }
    }
}
