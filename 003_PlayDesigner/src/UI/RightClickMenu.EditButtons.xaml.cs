/*
 * Handles the buttons, text boxes and combo boxes of a component's right-click window. Each
 * handler acts on the single component held in _component2D and, through _DesignTab, on the design
 * around it. Height changes are counted in steps of six inches: an inch amount that is typed or
 * picked from a button is divided by six, passed to RCAdjustSelectedComponentsHeightByIncrement,
 * and followed by a structure refresh. Z-order edits share the _CurrentZIndex field with the two
 * Z-index text boxes, and every path that changes it also writes it to the panel. Attachment
 * choices are filtered from the category dictionary by allowed category, system type and theme,
 * then copied onto the component's attachment points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PlayDesigner.UI.Forms;
using System.IO;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using System.Windows.Threading;
using System.ComponentModel;
using PdfSharp;
using System.Windows.Controls.Primitives;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for RightClickMenu.xaml
    /// </summary>
    public partial class RightClickMenu : Window
    {
        /// <summary>
        /// Builds a three-column read-only table (prefix, color name, override) with one row per
        /// distinct prefix in _PrefixList. It also builds a tab-separated copy of the same rows and
        /// shows both in a ScrollerMsgBox.
        /// </summary>
        private void PrefixesBtn_Click(object sender, RoutedEventArgs e)
        {
            int count = 0;
            int width1 = 200;
            int width2 = 100;
            int width3 = 100;
            // total is the distinct prefix count. It is used below so that a newline goes between
            // copy rows but not after the last one: with 3 prefixes, rows 1 and 2 get a newline
            // and row 3 does not.
            int total = _PrefixList.Distinct().Count();

            // The copy text starts with its own tab-separated header line, in the same column
            // order as the rows appended in the loop.
            string copyList = string.Format("Color Prefix\tColor\tOverride\n");

            //Write Header
            StackPanel header = new StackPanel();
            // Column headers sit in their own horizontal panel, which is passed to ScrollerMsgBox
            // separately from the rows. They use the same widths as the row columns so the two
            // line up.
            StackPanel hColumns = new StackPanel();
            hColumns.Orientation = Orientation.Horizontal;
            TextBox Col1Header = new TextBox()
            {
                Text = "Prefix",
                Width = width1,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Bold,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                IsReadOnly = true
            };
            hColumns.Children.Add(Col1Header);
            TextBox Col2Header = new TextBox()
            {
                Text = "Color",
                Width = width2,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Bold,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                IsReadOnly = true
            };
            hColumns.Children.Add(Col2Header);

            TextBox Col3Header = new TextBox()
            {
                Text = "Override",
                Width = width3,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Bold,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                IsReadOnly = true
            };
            hColumns.Children.Add(Col3Header);
            header.Children.Add(hColumns);

            StackPanel frontSp = new StackPanel();
            // Duplicates in _PrefixList are collapsed so each prefix gets one row, in first-seen
            // order.
            foreach (var prefix in _PrefixList.Distinct())
            {
                var colorable = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                string desc = colorable.Name;
                // If the design's ColorScheme has no entry for this prefix, colorRBG stays a
                // default Color and the name is looked up for that value.
                Color colorRBG = new Color();
                // Only the first scheme entry with a matching prefix is used; the break stops
                // later entries with the same prefix from replacing it.
                foreach (var csetting in _DesignTab.KCD_Data.ColorScheme)
                {
                    if (csetting.Prefix == prefix)
                    {
                        Color color = ColorManager.Instance.GetColorFromColorName(csetting.Prefix, csetting.ColorName);
                        colorRBG = color;
                        break;
                    }
                }
                string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, colorRBG);

                count += 1;
                string _override = string.Empty;

                // A prefix without an entry in the component's ColorOverrides shows an empty
                // override cell and an empty third copy column.
                if (_component2D.ColorOverrides.ContainsKey(prefix)) _override = _component2D.ColorOverrides[prefix];

                copyList += string.Format("{0}\t{1}\t{2}", prefix, colorName, _override);
                if (count < total) copyList += string.Format("\n");

                //Write each prefix's info on each line
                StackPanel line = new StackPanel() { Orientation = Orientation.Horizontal };
                TextBox prefixTb = new TextBox()
                {
                    Text = prefix,
                    Width = width1,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    IsReadOnly = true
                };
                line.Children.Add(prefixTb);
                TextBox colorToolTip = new TextBox()
                {
                    Text = colorName,
                    Width = width2,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    IsReadOnly = true
                };
                line.Children.Add(colorToolTip);
                TextBox overrideTb = new TextBox()
                {
                    Text = _override,
                    Width = width3,
                    Foreground = Brushes.Black,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    IsReadOnly = true
                };
                line.Children.Add(overrideTb);
                frontSp.Children.Add(line);
            }
            var prefixPage = new Helpers.ScrollerMsgBox("Color Prefixes", header, frontSp, copyList, 500, MessageBoxButton.OK, true);
            // Show is non-modal, so the table window can stay open while this window is still in
            // use.
            prefixPage.Show();
        }

        /// <summary>
        /// Sizes the mates window at 35 units per entry in MatesWith, capped at 600. For example,
        /// 10 mates give 350, while 20 mates would give 700 and so stay at 600.
        /// </summary>
        private void MatesWithBtn_Click(object sender, RoutedEventArgs e)
        {
            int matesCount = _component2D.MatesWith.Keys.Count;
            int matesH = 600;
            if (matesCount * 35 < 600)
                matesH = matesCount * 35;

            Helpers.ScrollerMsgBox matesSMB = new Helpers.ScrollerMsgBox("Family Mates", _MatesWith, "", 360, matesH, MessageBoxButton.OK);
            matesSMB.ShowDialog();
        }

        private void FootingsBtn_Click(object sender, RoutedEventArgs e)
        {
            // A component without footing points opens no window.
            if (_component2D.FootingPoints.Count > 0)
            {
                int footingsCount = 0;
                string footings = GetFootingInformation(out footingsCount);
                // The height is 45 per footing point counted by GetFootingInformation, so 4 points
                // give 180, including points that added no text.
                Helpers.ScrollerMsgBox footingsSMB = new Helpers.ScrollerMsgBox("Footing Information", footings, "", 510, footingsCount * 45, MessageBoxButton.OK);
                footingsSMB.ShowDialog();
            }
        }

        /// <summary>
        /// Builds one text block per footing point, with the point rounded to whole units, and
        /// returns the total number of footing points through count.
        /// </summary>
        private string GetFootingInformation(out int count)
        {
            string Footings = string.Empty;
            List<FootingPoint> footings = _component2D.FootingPoints;
            foreach (FootingPoint f in footings)
            {
                string type = f.FootingType;
                // Two footing type names are shortened for display; other types are shown
                // unchanged.
                if (type == "EventFooting") type = "EF12";
                if (type == "EventFooting24") type = "EF24";

                string qty = "0";
                // A surface-mount point that has a part number but a quantity of "0" is shown with
                // quantity 1; otherwise the stored quantity is shown as it is.
                if (f.SM_PartNumber != "None" && f.SM_Qty == "0")
                    qty = "1";
                else
                    qty = f.SM_Qty;
                // The component's ActiveMount, not the point, picks the layout. In-ground lists
                // size, angle and an optional support length; any other mount lists part number,
                // description and quantity.
                if (_component2D.ActiveMount == ActiveMountEnum.InGround)
                {
                    Footings += string.Format("In-Ground ({0}), Footing Size (W x L x D): {1}\" x {2}\" x {3}\", Angle: {4}", type, f.FootingWidth, f.FootingLength, f.FootingDepth, f.FootingAngle);
                    // A support length of "0" leaves the support length out of the line.
                    if (f.SupportLength != "0")
                    {
                        Footings += string.Format(", Support Length: {0}\"\nPoint [{1}, {2}]\n\n", f.SupportLength, Math.Round(f.Point.X, 0), Math.Round(f.Point.Y, 0));
                    }
                    else
                    {
                        Footings += string.Format("\nPoint [{0}, {1}]\n\n", Math.Round(f.Point.X, 0), Math.Round(f.Point.Y, 0));
                    }
                }
                else
                {
                    // Surface-mount points whose part number is "None" add no text at all.
                    if (f.SM_PartNumber != "None")
                    {
                        Footings += string.Format("Surface-Mount ({0}), {1}, Qty: {2}\nPoint [{3}, {4}]\n\n", f.SM_PartNumber, f.SM_Description, qty, Math.Round(f.Point.X, 0), Math.Round(f.Point.Y, 0));
                    }
                }
            }
            // count is taken from the full list, so it includes points that added no text.
            count = footings.Count();
            return Footings;
        }

        /// <summary>
        /// Opens EventTypeWindow with a choice set picked from the catalogue entry's EventType,
        /// compared in upper case: "OPTIONAL" gives "Any", "OPTIONALG" gives "GroundOnly", and
        /// anything else gives "All". This window then closes.
        /// </summary>
        private void ChangeEventType_Click(object sender, RoutedEventArgs e)
        {
            if (ComponentDataDictionary.Instance[_component2D.FileName].EventType.ToUpper() == "OPTIONAL")
            {
                EventTypeWindow ew = new EventTypeWindow("Any", _component2D.ComponentName, _component2D.GroundType);
                ew.ShowDialog();
                // In this branch the chosen values go into this window's _EventType and
                // _GroundType fields, not onto the component.
                _EventType = ew.EventType;
                _GroundType = ew.GroundType;
            }
            else if (ComponentDataDictionary.Instance[_component2D.FileName].EventType.ToUpper() == "OPTIONALG")
            {
                EventTypeWindow ew = new EventTypeWindow("GroundOnly", _component2D.ComponentName, _component2D.GroundType);
                ew.ShowDialog();
                // In this branch the choice is written straight onto the component.
                _component2D.EventType = ew.EventType;
                _component2D.GroundType = ew.GroundType;
            }
            else
            {
                EventTypeWindow ew = new EventTypeWindow("All", _component2D.ComponentName, _component2D.GroundType);
                ew.ShowDialog();
                _EventType = ew.EventType;
                _GroundType = ew.GroundType;
            }
            Close();
        }

        private void btnModifyCompHeight_Click(object sender, RoutedEventArgs e)
        {
            // ModifyCompHeight returns a step count, and each step is six inches. A return of 2
            // adds 12 to DesignHeightInt and a return of -3 subtracts 18; the text box shows the
            // new value followed by an inch mark.
            int Adjustment = _DesignTab.ModifyCompHeight();
            if (Adjustment > 0)
            {
                DesignHeightTB.Text = (DesignHeightInt + Adjustment * 6).ToString() + "\"";
                DesignHeightInt += Adjustment * 6;
            }
            else
            {
                // Negating first and then subtracting gives the same result as adding the negative
                // value. A return of 0 also lands here and changes nothing.
                Adjustment *= -1;
                DesignHeightTB.Text = (DesignHeightInt - Adjustment * 6).ToString() + "\"";
                DesignHeightInt -= Adjustment * 6;
            }
        }

        private void btnRotateComp_Click(object sender, RoutedEventArgs e)
        {
            RepeatButton rb = sender as RepeatButton;
            // The rotation amount comes from the button's Tag, which must convert to an integer
            // number of degrees. Because this is a RepeatButton, it keeps firing while held down.
            int degrees = Convert.ToInt32(rb.Tag);

            DesignTabFunctions.RotateComponent(_DesignTab, _component2D, degrees);
        }

        /// <summary>
        /// Enter in a bound text box pushes the typed text to its binding source before the submit
        /// handler runs, so the submit sees the new value. Text boxes without a binding do nothing,
        /// and any exception is swallowed.
        /// </summary>
        private void TextBox_KeyEnterUpdate(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    TextBox tBox = (TextBox)sender;
                    DependencyProperty prop = TextBox.TextProperty;

                    BindingExpression binding = BindingOperations.GetBindingExpression(tBox, prop);
                    if (binding != null)
                    { binding.UpdateSource(); btnSubmit_Click(sender, e); }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Number buttons carry an inch amount in their Tag. The button tagged "PosNeg" instead
        /// flips the sign that the other buttons use.
        /// </summary>
        private void btnNum_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            int clickableHeight = 0;

            int PosNeg = 1;

            try
            {
                if (btn.Tag.ToString() != "PosNeg")
                {
                    if (!Plus)
                        PosNeg = -1;

                    // Integer division turns inches into six-inch steps. Tag "18" gives 3 steps,
                    // or -3 when Plus is false, and any Tag below 6 gives 0 steps.
                    clickableHeight = (Convert.ToInt32(btn.Tag.ToString())) / 6 * PosNeg;

                    _DesignTab.RCAdjustSelectedComponentsHeightByIncrement(clickableHeight);

                    DesignTabFunctions.RefreshStructure(_DesignTab, false, true);

                    // The window closes after a height change, but not after a sign toggle.
                    Close();
                }
                else
                {
                    // The button text shows the sign now in use, and Plus is kept in step with it:
                    // pressing "+" shows "-" and sets Plus to false.
                    if (btn.Content.ToString() == "+")
                    {
                        btnPosNegToggle.Content = "-";
                        Plus = false;
                    }
                    else if (btn.Content.ToString() == "-")
                    {
                        btnPosNegToggle.Content = "+";
                        Plus = true;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies a typed inch distance as six-inch steps to the selected components. This happens
        /// only when the component is unlocked and the box is not empty; otherwise the window stays
        /// open.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (!_component2D.Locked)
            {
                if (UserDistance.Text != string.Empty)
                {
                    try
                    {
                        int _Distance = int.Parse(UserDistance.Text);
                        // Any nonzero distance smaller than one step is raised to a full step, so
                        // 4 becomes 6 and -2 becomes -6, while 0 stays 0.
                        if ((_Distance != 0) && (_Distance < 6) && (_Distance > 0))
                            _Distance = 6;

                        if ((_Distance != 0) && (_Distance < 0) && (_Distance > -6))
                            _Distance = -6;

                        // Integer division truncates toward zero: 13 gives 2 steps (12 inches) and
                        // -13 gives -2.
                        Result = _Distance / 6;
                        _DesignTab.RCAdjustSelectedComponentsHeightByIncrement(Result);
                        DesignTabFunctions.RefreshStructure(_DesignTab, false, true);
                    }
                    catch
                    {
                    }

                    // The window closes even when the text could not be parsed, because the catch
                    // above swallows the parse failure.
                    Close();
                }
            }
        }

        #region CopyNameEvents

        private void CopyFilename_Click(object sender, RoutedEventArgs e)
        {
            // Copies the button's tooltip, not its visible text, to the clipboard.
            Clipboard.SetData(DataFormats.Text, (Object)CopyFilename.ToolTip);
        }

        private void CopyPN_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetData(DataFormats.Text, (Object)PartNumberTB.Text);
        }

        #endregion

        private void ThumbnailButton_Click()
        {
            // The viewer is positioned from this window's Left and Top and is shown modally.
            ComponentRasterViewer crv = new ComponentRasterViewer(_MainWindow, _component2D, Left, Top);
            crv.ShowDialog();
        }

        private void ComponentImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ThumbnailButton_Click();
        }

        #region MissingFileEvents

        private void AgeAppropriateData_Click(object sender, RoutedEventArgs e)
        {
            // Shows the button's tooltip text in a message box.
            MessageBox.Show(AgeAppropriateData.ToolTip.ToString());
        }

        #endregion

        #region ZIndexEvents

        /// <summary>
        /// Adds or subtracts the amount in ZIndexIncrementTb from _CurrentZIndex, applies the
        /// result to the component's panel z-order and shows it. The tracked field is the base, not
        /// the panel's current value.
        /// </summary>
        private void ModifyZIndex(bool positive)
        {
            try
            {
                int _ZIndex = Panel.GetZIndex(_component2D);
                int increment;
                // Text that does not parse gives an increment of 0, and the box is rewritten as
                // "0". With "5" and positive true, a z-index of 10 becomes 15.
                int.TryParse(ZIndexIncrementTb.Text, out increment);
                ZIndexIncrementTb.Text = increment.ToString();

                if (positive)
                    _CurrentZIndex += increment;
                else
                    _CurrentZIndex -= increment;

                Panel.SetZIndex(_component2D, _CurrentZIndex);
                // Setting this text also fires CurrentZIndexTb_TextChanged, which parses it again
                // and applies the same value a second time.
                CurrentZIndexTb.Text = _CurrentZIndex.ToString();
            }
            catch
            {
            }
        }

        private void IncreaseZIndexButton_Click(object sender, RoutedEventArgs e)
        {
            ModifyZIndex(true);
        }

        private void DecreaseZIndexButton_Click(object sender, RoutedEventArgs e)
        {
            ModifyZIndex(false);
        }

        /// <summary>
        /// An empty box changes nothing. Text that does not parse makes TryParse set _CurrentZIndex
        /// to 0, and that 0 is applied.
        /// </summary>
        private void ZIndexSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CurrentZIndexTb.Text != string.Empty)
                {
                    int.TryParse(CurrentZIndexTb.Text, out _CurrentZIndex);
                    Panel.SetZIndex(_component2D, _CurrentZIndex);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each parseable edit is applied at once, so the submit button only reapplies the same
        /// value. Partial text such as "-" fails to parse and sets the z-index to 0.
        /// </summary>
        private void CurrentZIndexTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (CurrentZIndexTb.Text != string.Empty)
                {
                    int.TryParse(CurrentZIndexTb.Text, out _CurrentZIndex);
                    Panel.SetZIndex(_component2D, _CurrentZIndex);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region AttachmentButtonEvents

        private void SelectedAttachedBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Flips the lock flag, then has InitializeComponentLock show the new lock state. In 2D
        /// mode, UnboxModel is also called on the 3D component with the same ID.
        /// </summary>
        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            _component2D.Locked = !_component2D.Locked;
            InitializeComponentLock(_component2D);

            if (_DesignTab.Mode2D)
            {
                _DesignTab._quavivanViewport3D.UnboxModel(DesignTabFunctions.GetComponent3DFromID(_DesignTab, _component2D.ID));
            }
        }

        private void MoveIncrement_Click(object sender, RoutedEventArgs e)
        {
            _DesignTab.NumPad5_Custom();
        }

        private void DesignHeightButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(CalculateHeights(), "Design Heights", MessageBoxButton.OK);
        }

        /// <summary>
        /// Resets the z-order to the component's DesignHeight, keeping the text box, the
        /// _CurrentZIndex field and the panel in step.
        /// </summary>
        private void btnResetZIndex_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_component2D.DesignHeight.ToString() != string.Empty)
                {
                    // This text change also fires CurrentZIndexTb_TextChanged, which applies the
                    // parsed value before the two lines below run.
                    CurrentZIndexTb.Text = _component2D.DesignHeight.ToString();
                    _CurrentZIndex = _component2D.DesignHeight;
                    Panel.SetZIndex(_component2D, _CurrentZIndex);
                }

            }
            catch
            { }

        }

        #endregion

        #region Toggle Active Mount

        /// <summary>
        /// Brings an angle into the 0 to 360 range: -90 gives -90 + 360 = 270, and 450 gives 90.
        /// </summary>
        private double AngleChk(double angle)
        {
            return (angle % 360) + (angle < 0 ? 360 : 0);
        }

        /// <summary>
        /// For a component with exactly two mate points and a rotation of 0, moves the insertion
        /// point from whichever mate point it sits on to the other one. Any other case leaves it
        /// unchanged.
        /// </summary>
        private void ToggleInsertionPointBtn_Click(object sender, RoutedEventArgs e)
        {
            var angle = AngleChk(_component2D.Rotation);
            // Coordinates are rounded to five decimals before the comparison, so tiny
            // floating-point differences do not stop a match.
            var InsPtX = Math.Round(_component2D.InsertionPoint.X, 5);
            var InsPtY = Math.Round(_component2D.InsertionPoint.Y, 5);
            var InsPt = new Point(InsPtX, InsPtY);
            if (_component2D.MatePoints.Count == 2)
            {
                var MpX = Math.Round(_component2D.MatePoints[0].Point.X, 5);
                var MpY = Math.Round(_component2D.MatePoints[0].Point.Y, 5);
                var mp1 = new Point(MpX, MpY);

                var pX1 = Math.Round(_component2D.MatePoints[1].Point.X, 5);
                var pY1 = Math.Round(_component2D.MatePoints[1].Point.Y, 5);
                var mp2 = new Point(pX1, pY1);
                // The comparisons use the rounded points, but the assignment uses the mate point's
                // unrounded value.
                if (InsPt == mp1 && angle == 0)
                    _component2D.InsertionPoint = _component2D.MatePoints[1].Point;
                else if (InsPt == mp2 && angle == 0)
                    _component2D.InsertionPoint = _component2D.MatePoints[0].Point;
            }
        }

        /// <summary>
        /// Maps a mount to a position number: Both is 0, InGround is 1, SurfaceMount is 2, and any
        /// other value is 0.
        /// </summary>
        private int GetActiveMountPosition(ActiveMountEnum activeMount)
        {
            switch (activeMount)
            {
                case ActiveMountEnum.Both:
                    return 0;
                case ActiveMountEnum.InGround:
                    return 1;
                case ActiveMountEnum.SurfaceMount:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Posts, and components whose mounting type is "ANY", toggle between surface mount and
        /// in-ground. Other components are set to their declared mounting type. Each change also
        /// updates the design's surface-mount dictionary and the button text.
        /// </summary>
        private void ToggleActiveMountBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_component2D.Family.ToUpper().Contains("POSTS") || _component2D.MountingType.ToUpper() == "ANY")
            {
                // Only SurfaceMount switches to InGround; both InGround and Both switch to
                // SurfaceMount.
                if (_component2D.ActiveMount == ActiveMountEnum.SurfaceMount)
                {
                    _component2D.ActiveMount = ActiveMountEnum.InGround;
                    DesignTabFunctions.RemoveFromSurfaceMountDictionary(_DesignTab, _component2D);
                    ToggleActiveMountBtn.Content = "I/G";
                }
                else
                {
                    _component2D.ActiveMount = ActiveMountEnum.SurfaceMount;
                    DesignTabFunctions.AddToSurfaceMountDictionary(_DesignTab, _component2D);
                    ToggleActiveMountBtn.Content = "S/M";
                }
            }
            else
            {
                // Mounting types other than "SURFACE_MOUNT" and "IN_GROUND" leave the mount
                // unchanged.
                if (_component2D.MountingType.ToUpper() == "SURFACE_MOUNT")
                {
                    _component2D.ActiveMount = ActiveMountEnum.SurfaceMount;
                    DesignTabFunctions.AddToSurfaceMountDictionary(_DesignTab, _component2D);
                    ToggleActiveMountBtn.Content = "S/M";
                }
                else if (_component2D.MountingType.ToUpper() == "IN_GROUND")
                {
                    _component2D.ActiveMount = ActiveMountEnum.InGround;
                    DesignTabFunctions.RemoveFromSurfaceMountDictionary(_DesignTab, _component2D);
                    ToggleActiveMountBtn.Content = "I/G";
                }
            }
        }
        #endregion

        private void SetAttachmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            AttachmentWindow aw = new AttachmentWindow(_component2D, _DesignTab);
            aw.ShowDialog();
        }

        /// <summary>
        /// Counts the attachments that the selection handler below would list for a given
        /// attachment type. The combo box only serves as a counter and is never shown, and any
        /// exception makes the count 0.
        /// </summary>
        private int GetFileCountForAttachmentType(string attachmentType)
        {
            try
            {
                ComboBox _attachmentCb = new ComboBox();
                var entriesWithCatContainingKey = from cat in ComponentDataDictionary.Instance.CategoryDictionary
                                                  where _component2D.AllowedAttachments.Contains(cat.Key)
                                                  select cat;
                foreach (var pair in entriesWithCatContainingKey)
                {
                    List<string> fileList = pair.Value;
                    foreach (string file in fileList)
                    {
                        bool correctSystem = false;
                        // A design system of "RH5" also accepts files marked "R5", and "RH3" also
                        // accepts "R35". Every system accepts an exact match or "All".
                        if (this._DesignTab.KCD_Data.SystemType == "RH5" && ComponentDataDictionary.Instance[file].SystemType == "R5")
                        {
                            correctSystem = true;
                        }
                        else if (this._DesignTab.KCD_Data.SystemType == "RH3" && ComponentDataDictionary.Instance[file].SystemType == "R35")
                        {
                            correctSystem = true;
                        }

                        if (ComponentDataDictionary.Instance.ContainsKey(file) && (ComponentDataDictionary.Instance[file].SystemType == this._DesignTab.KCD_Data.SystemType ||
                            ComponentDataDictionary.Instance[file].SystemType == "All"))
                        {
                            correctSystem = true;
                        }

                        if (correctSystem && _component2D.AllowedAttachments.Contains(pair.Key))
                        {
                            ComboBoxItem item = new ComboBoxItem
                            {
                                Content = ComponentDataDictionary.Instance[file].Name,
                                Tag = ComponentDataDictionary.Instance[file].FileName
                            };

                            bool stdCheck = false;
                            // An item passes the theme filter in three cases: its theme is "Any"
                            // or "Custom", its theme equals the requested type, or the requested
                            // type is "Standard" or "None" and the theme is either of those two.
                            if (attachmentType == "Standard" && ComponentDataDictionary.Instance[file].Theme == "None" ||
                                attachmentType == "Standard" && ComponentDataDictionary.Instance[file].Theme == "Standard" ||
                                attachmentType == "None" && ComponentDataDictionary.Instance[file].Theme == "None" ||
                                attachmentType == "None" && ComponentDataDictionary.Instance[file].Theme == "Standard")
                                stdCheck = true;
                            if (stdCheck == true && (ComponentDataDictionary.Instance[file].Theme != "None" && ComponentDataDictionary.Instance[file].Theme != "Standard"))
                            {
                                continue;
                            }
                            if (stdCheck == false && ComponentDataDictionary.Instance[file].Theme != "Any" && ComponentDataDictionary.Instance[file].Theme != "Custom" && ComponentDataDictionary.Instance[file].Theme != attachmentType)
                            {
                                continue;
                            }

                           _attachmentCb.Items.Add(item);
                        }
                    }
                }
                return _attachmentCb.Items.Count;
            }
            catch
            {
                return 0;
            }      
        }

        /// <summary>
        /// Refills AttachmentCb with the files allowed for the type chosen in AttachmentTypeCb. It
        /// reselects the component's stored attachment file if that file is listed, and copies the
        /// choice onto every attachment point.
        /// </summary>
        private void AttachmentTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can fire while the window is still being built, before AttachmentCb
            // exists.
            if (AttachmentCb != null)
            {
                try
                {
                    AttachmentCb.Items.Clear();

                    if (AttachmentTypeCb.SelectedIndex >= 0)
                        _component2D.AttachmentType = (AttachmentTypeCb.Items[AttachmentTypeCb.SelectedIndex] as ComboBoxItem).Content.ToString().Trim();

                    // "No Attachment" clears the stored filename and disables the attachments
                    // button; the list, cleared above, stays empty.
                    if (_component2D.AttachmentType == "No Attachment")
                    {
                        _component2D.AttachmentFilename = string.Empty;
                        SetAttachmentsBtn.IsEnabled = false;
                        SetAttachmentsBtn.Opacity = 0.4;
                        SetAttachmentsBtn.Content = string.Format("No Attachments");
                    }
                    else
                    {
                        var entriesWithCatContainingKey = from cat in ComponentDataDictionary.Instance.CategoryDictionary
                                                          where _component2D.AllowedAttachments.Contains(cat.Key)
                                                          select cat;

                        int z = 0;
                        foreach (var pair in entriesWithCatContainingKey)
                        {
                            List<string> fileList = pair.Value;

                            foreach (string file in fileList)
                            {
                                // A file that is named in a category but absent from the component
                                // dictionary is reported in its own error box and skipped. Several
                                // missing files give several boxes.
                                if (!ComponentDataDictionary.Instance.ContainsKey(file))
                                {
                                    MessageBox.Show(string.Format("Unable to find the file {0} in the Component Data Dictionary.", file), "File Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
                                    continue;
                                }

                                bool correctSystem = false;
                                // These are the same system and theme rules as in
                                // GetFileCountForAttachmentType.
                                if (this._DesignTab.KCD_Data.SystemType == "RH5" && ComponentDataDictionary.Instance[file].SystemType == "R5")
                                {
                                    correctSystem = true;
                                }
                                else if (this._DesignTab.KCD_Data.SystemType == "RH3" && ComponentDataDictionary.Instance[file].SystemType == "R35")
                                {
                                    correctSystem = true;
                                }

                                if (ComponentDataDictionary.Instance.ContainsKey(file) && (ComponentDataDictionary.Instance[file].SystemType == this._DesignTab.KCD_Data.SystemType ||
                                    ComponentDataDictionary.Instance[file].SystemType == "All"))
                                {
                                    correctSystem = true;
                                }

                                if (correctSystem && _component2D.AllowedAttachments.Contains(pair.Key))
                                {
                                    ComboBoxItem item = new ComboBoxItem
                                    {
                                        Content = ComponentDataDictionary.Instance[file].Name,
                                        Tag = ComponentDataDictionary.Instance[file].FileName
                                    };

                                    bool stdCheck = false;
                                    if (_component2D.AttachmentType == "Standard" && ComponentDataDictionary.Instance[file].Theme == "None" || 
                                        _component2D.AttachmentType == "Standard" && ComponentDataDictionary.Instance[file].Theme == "Standard" ||
                                        _component2D.AttachmentType == "None" && ComponentDataDictionary.Instance[file].Theme == "None" ||
                                        _component2D.AttachmentType == "None" && ComponentDataDictionary.Instance[file].Theme == "Standard")
                                        stdCheck = true;
                                    if (stdCheck == true && (ComponentDataDictionary.Instance[file].Theme != "None" && ComponentDataDictionary.Instance[file].Theme != "Standard"))
                                    {
                                        continue;
                                    }
                                    if(stdCheck == false && ComponentDataDictionary.Instance[file].Theme != "Any" && ComponentDataDictionary.Instance[file].Theme != "Custom" && ComponentDataDictionary.Instance[file].Theme != _component2D.AttachmentType)
                                    {
                                        continue;
                                    }

                                    // z counts the items added so far, so it is this item's index
                                    // when it is the stored file. If the stored file is the third
                                    // item added, SelectedIndex becomes 2.
                                    if (_component2D.AttachmentFilename == file)
                                    {
                                        item.IsSelected = true;
                                    }

                                    AttachmentCb.Items.Add(item);
                                    if (item.IsSelected)
                                        AttachmentCb.SelectedIndex = z;

                                    z++;
                                }
                            }

                            // This runs after each category. While no item is selected, the
                            // component keeps the filename it already had.
                            if (AttachmentCb.SelectedIndex >= 0 && AttachmentTypeCb.Items.Count > 0)
                            {
                                // ComboBoxItem.ToString returns the type name, a colon and the
                                // content, so splitting at the colon gives the content:
                                // "...ComboBoxItem: Standard" yields "Standard".
                                _component2D.AttachmentType = AttachmentTypeCb.Items[AttachmentTypeCb.SelectedIndex].ToString().Split(':')[1].TrimStart();

                                _component2D.AttachmentFilename = (AttachmentCb.Items[AttachmentCb.SelectedIndex] as ComboBoxItem).Tag.ToString();

                                // ModifiedComponent2D refers to the same component, so the loop
                                // below writes the type and file to the component's own attachment
                                // points.
                                ModifiedComponent2D = _component2D;

                                foreach (AttachmentPoint ap in ModifiedComponent2D.AttachmentPoints)
                                {
                                    ap.Type = _component2D.AttachmentType;
                                    ap.Filename = _component2D.AttachmentFilename;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void RebuildMissingPosts_Click(object sender, RoutedEventArgs e)
        {
            // Only sets UpdatePosts: nothing is rebuilt here, and the window stays open.
            UpdatePosts = true;
        }
    }
}
