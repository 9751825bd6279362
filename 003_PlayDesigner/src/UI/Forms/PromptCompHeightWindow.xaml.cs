/*
 * Dialog for changing the design height of components selected on a design tab's canvas; the
 * caller reads its choice from public properties after it closes. One path uses buttons whose Tag
 * holds a number, with a sign toggle, or a typed value, and stores a signed value divided by 6 in
 * Result. The other path builds an editable row for each component in SelectedComponentsList. On
 * Apply it fills ComponentsToModify and NewCompHeights as parallel arrays and sets Custom. While
 * the dialog is open it toggles glow effects on canvas components: selected ones lose their glow
 * on opening and when the pointer leaves the grid, and get it back on grid entry and on the button
 * closes; hovering a row highlights its component.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PlayDesigner.Data_Structures;
using StringHelper;

namespace PlayDesigner.UI.Forms
{
    public partial class PromptCompHeightWindow : Window
    {
        /// <summary>
        /// Value picked by the step buttons or the typed height: 0 by default and after Cancel.
        /// </summary>
        public int Result { get { return _result; } set { _result = value; } }
        private int _result = 0;
        /// <summary>
        /// Set true only in ApplyBtn_Click, after NewCompHeights has been filled.
        /// </summary>
        public bool Custom { get; set; }
        public Component2D[] ComponentsToModify { get; set; }
        public int[] NewCompHeights { get; set; }
        /// <summary>
        /// Only read in this class, never assigned; it must be set before
        /// ShowComponentHeights_Click or ApplyBtn_Click runs, or their loop and ToArray call hit a
        /// null list.
        /// </summary>
        public List<Component2D> SelectedComponentsList { get; set; }

        /// <summary>
        /// Tab whose DesignPanel children are searched for Component2D items whenever glow effects
        /// change.
        /// </summary>
        private DesignTab _CurrentDesignTab;

        public PromptCompHeightWindow(DesignTab dt)     
        {
            InitializeComponent();
            _CurrentDesignTab = dt;
            NewHeightStack.Visibility = Visibility.Hidden;
            Custom = false;

            // A single selection shows its name and current height in the title, and the
            // ShowComponents control is hidden.
            if (dt.DesignPanel.SelectedComponent2DList.Count == 1)
            {
                this.Title = string.Format("Modify {0} Height ({1}\")", dt.DesignPanel.SelectedComponent2DList[0].ComponentName, dt.DesignPanel.SelectedComponent2DList[0].DesignHeight);
                ModifyHeight.Header = "Modify Component Height";
                ShowComponents.Visibility = Visibility.Hidden;
            }

            else
            {
                this.Title = string.Format("Modify Component Heights");
            }
            RemoveGlow();
        }

        private void ShowComponentHeights_Click(object sender, RoutedEventArgs e)
        {
            // Clearing all three columns first keeps repeated clicks from appending a second set
            // of rows.
            this.CompName.Children.Clear();
            this.CompHeight.Children.Clear();
            this.NewCompHeight.Children.Clear();
            int rowCounter = 0;
            // Each component adds one textbox to each column in list order; ApplyBtn_Click relies
            // on that order to pair NewCompHeight boxes with SelectedComponentsList by index.
            foreach (Component2D comp in SelectedComponentsList)
            {
                TextBox compNameTB = new TextBox();
                compNameTB.FontSize = 11;
                compNameTB.Width = 195;
                compNameTB.Height = 22;
                compNameTB.Margin = new Thickness(0, rowCounter, 0, 0);
                compNameTB.BorderBrush = new SolidColorBrush(Colors.LightGray);
                compNameTB.BorderThickness = new Thickness(1);
                compNameTB.HorizontalAlignment = HorizontalAlignment.Left;
                compNameTB.HorizontalContentAlignment = HorizontalAlignment.Left;
                compNameTB.VerticalAlignment = VerticalAlignment.Top;
                compNameTB.VerticalContentAlignment = VerticalAlignment.Center;
                compNameTB.FontWeight = FontWeights.Normal;
                compNameTB.Focusable = false;
                // The name and current-height boxes are display only: they are not focusable and
                // ignore the mouse.
                compNameTB.IsHitTestVisible = false;
                compNameTB.Text = Data_Structures.ComponentDataDictionary.Instance[comp.FileName].Name;
                compNameTB.Tag = "N";
                this.CompName.Children.Add(compNameTB);

                TextBox compHeightTB = new TextBox();
                compHeightTB.FontSize = 11;
                compHeightTB.Width = 50;
                compHeightTB.Height = 22;
                compHeightTB.Margin = new Thickness(0, rowCounter, 0, 0);
                compHeightTB.BorderBrush = new SolidColorBrush(Colors.LightGray);
                compHeightTB.BorderThickness = new Thickness(1);
                compHeightTB.HorizontalAlignment = HorizontalAlignment.Center;
                compHeightTB.HorizontalContentAlignment = HorizontalAlignment.Center;
                compHeightTB.VerticalAlignment = VerticalAlignment.Top;
                compHeightTB.VerticalContentAlignment = VerticalAlignment.Center;
                compHeightTB.FontWeight = FontWeights.Normal;
                compHeightTB.Focusable = false;
                compHeightTB.IsHitTestVisible = false;
                compHeightTB.Text = comp.DesignHeight.ToString();
                compHeightTB.Tag = "H";
                this.CompHeight.Children.Add(compHeightTB);

                TextBox newCompHeightTB = new TextBox();
                newCompHeightTB.FontSize = 11;
                newCompHeightTB.Width = 70;
                newCompHeightTB.Height = 22;
                newCompHeightTB.Margin = new Thickness(0, rowCounter, 0, 0);
                newCompHeightTB.BorderBrush = new SolidColorBrush(Colors.LightGray);
                newCompHeightTB.BorderThickness = new Thickness(1);
                newCompHeightTB.HorizontalAlignment = HorizontalAlignment.Center;
                newCompHeightTB.HorizontalContentAlignment = HorizontalAlignment.Center;
                newCompHeightTB.VerticalAlignment = VerticalAlignment.Top;
                newCompHeightTB.VerticalContentAlignment = VerticalAlignment.Center;
                newCompHeightTB.FontWeight = FontWeights.Normal;
                newCompHeightTB.Text = comp.DesignHeight.ToString();
                newCompHeightTB.Focusable = true;
                newCompHeightTB.IsHitTestVisible = true;
                // The tag packs the original height and the component ID: height 30 and ID 7 give
                // "NH+30+7", which splits on '+' into "NH", "30", "7". Index 1 is read by
                // ClearBtn_Click and index 2 by the hover handlers.
                newCompHeightTB.Tag = "NH+" + comp.DesignHeight.ToString() + "+" + comp.ID;
                newCompHeightTB.MouseEnter += tB_NewHeight_MouseEnter;
                newCompHeightTB.MouseLeave += tB_NewHeight_MouseLeave;
                this.NewCompHeight.Children.Add(newCompHeightTB);

                // Each row's top margin grows by 21, one less than the 22 box height.
                rowCounter += 21;
            }

            this.Focus();
        }

        private void tB_NewHeight_MouseEnter(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb.Tag.ToString().Contains("NH+")) // if the mouse is over the New Height textbox
                {
                    string[] split = tb.Tag.ToString().Split('+');
                    foreach (UIElement ele in _CurrentDesignTab.DesignPanel.Children)
                    {
                        if (ele is Component2D) // finds the component on the canvas
                        {
                            Component2D comp = ele as Component2D;
                            // Matches by comparing ID text from the tag; every component on the
                            // canvas with that ID gets the sub-component glow.
                            if (comp.ID.ToString() == split[2])
                            {
                                comp.Effect = this.TryFindResource("SelectedSubComponentGlowEffect") as DropShadowEffect;
                            }
                        }
                    }
                }
            }
        }

        private void tB_NewHeight_MouseLeave(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb.Tag.ToString().Contains("NH+"))
                {
                    string[] split = tb.Tag.ToString().Split('+');
                    foreach (UIElement ele in _CurrentDesignTab.DesignPanel.Children)
                    {
                        if (ele is Component2D) // finds the component on the canvas
                        {
                            Component2D comp = ele as Component2D;
                            // Setting null removes any effect from the matched component,
                            // including a selection glow.
                            if (comp.ID.ToString() == split[2])
                                comp.Effect = null;
                        }
                    }
                }
            }
        }

        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            // Every child is a TextBox added by ShowComponentHeights_Click, so the cast holds;
            // each box gets back the original height stored in its tag.
            foreach (TextBox tb in NewCompHeight.Children)
            {
                if (tb.Tag.ToString().Contains("NH+"))
                {
                    string[] split = tb.Tag.ToString().Split('+');
                    tb.Text = split[1];
                }

            }
        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Heights are written by index into an array as long as the list; if the rows were
            // never shown, the loop does not run and every height stays 0.
            ComponentsToModify = SelectedComponentsList.ToArray();
            NewCompHeights = new int[SelectedComponentsList.Count];
            int rowCounter = 0;
            foreach (TextBox newCompHeightTB in NewCompHeight.Children)
            {
                try
                {
                    NewCompHeights[rowCounter] = Convert.ToInt32(newCompHeightTB.Text); //possible error

                    // Typed heights are clamped into 6..156: "200" becomes 156 and "3" becomes 6.
                    if (NewCompHeights[rowCounter] > 156)
                        NewCompHeights[rowCounter] = 156;

                    if (NewCompHeights[rowCounter] < 6)
                        NewCompHeights[rowCounter] = 6;
                }
                catch
                {
                    // Text that fails to parse, such as "abc" or an empty box, falls back to the
                    // minimum of 6.
                    NewCompHeights[rowCounter] = 6;
                }

                rowCounter++;
            }
            Custom = true;

            CloseWithStyle(sender, e);
        }

        private void btnNum_Click(object sender, RoutedEventArgs e)
        {
            // Any exception, such as a non-numeric tag, is swallowed; the window then stays open
            // and Result is unchanged.
            try
            {
                Button b = sender as Button;

                // A button tagged "PosNeg" only flips the sign shown on PosNeg and keeps the
                // window open; any other button's tag is read as a number.
                if (b.Tag.ToString() == "PosNeg")
                {
                    if (PosNeg.Content.ToString() == "+")
                        PosNeg.Content = "-";
                    else
                        PosNeg.Content = "+";
                }
                else
                {
                    double dist = int.Parse(b.Tag.ToString());

                    if (PosNeg.Content.ToString() == "+")
                    {
                        // The tag is divided by 6 with integer division and signed by PosNeg: tag
                        // "18" with "-" gives -3, and tag "10" with "+" gives 1 because the
                        // remainder is dropped.
                        _result = (Convert.ToInt32(Math.Round(dist))); 
                        _result /= 6;  
                    }
                    if (PosNeg.Content.ToString() == "-")
                    {
                        _result = (Convert.ToInt32(Math.Round(dist))) * -1;
                        _result /= 6;
                    }

                    Close();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Puts the selection glow back on every selected component on the canvas; RemoveGlow
        /// strips it again.
        /// </summary>
        private void RestoreGlow()
        {
            foreach (UIElement ele in _CurrentDesignTab.DesignPanel.Children)
            {
                if (ele is Component2D)
                {
                    Component2D comp = ele as Component2D;
                    if (comp.IsSelected)
                        comp.Effect = this.TryFindResource("Selected2DComponentGlowEffect") as DropShadowEffect;
                }
            }
        }
        private void RemoveGlow()
        {
            foreach (UIElement ele in _CurrentDesignTab.DesignPanel.Children)
            {
                if (ele is Component2D)
                {
                    Component2D comp = ele as Component2D;
                    if (comp.IsSelected)
                        comp.Effect = null;
                }
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            bool flagSubmit = false;
            try
            {
                int userheight = 0;
                // Empty or disallowed text does nothing and leaves the window open. A value that
                // int.Parse rejects, such as one outside Int32 range, lands in the catch, which
                // clears the box and asks again.
                if (UserDistance.Text != "" && Strings.IsTextAllowed(UserDistance.Text))
                {
                    // Zero leaves userheight at 0; otherwise, for example, 25 gives 25 / 6 = 4,
                    // dropping the remainder as the step buttons do.
                    if (int.Parse(UserDistance.Text) > 0 || int.Parse(UserDistance.Text) < 0)
                        userheight = int.Parse(UserDistance.Text);

                    _result = userheight / 6;

                    flagSubmit = true;
                }
            }
            catch
            {
                UserDistance.Text = "";
                MessageBox.Show("Invalid height specified. Please try again.", "Invalid Height");
                UserDistance.Focus();
            }

            // The window closes only after a successful parse.
            if (flagSubmit)
                CloseWithStyle(sender, e);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _result = 0;
            CloseWithStyle(sender, e);
        }

        /// <summary>
        /// ApplyBtn_Click, btnSubmit_Click and btnCancel_Click close through here, so selected
        /// components leave the dialog with their glow restored.
        /// </summary>
        private void CloseWithStyle(object sender, RoutedEventArgs e)
        {
            RestoreGlow();

            Close();

        }

        /// <summary>
        /// The selection glow shows while the pointer is over the grid, and leaving the grid
        /// removes it.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            RestoreGlow();
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            RemoveGlow();
        }

        private void btnNum_MouseEnter(object sender, MouseEventArgs e)
        {
            // The preview appears only for a single selection, the same case that shows its height
            // in the title.
            if (_CurrentDesignTab.DesignPanel.SelectedComponent2DList.Count == 1) 
            {
                Component2D compToModify = _CurrentDesignTab.DesignPanel.SelectedComponent2DList[0];
                // The limits come from per-age-range tables indexed by the tab's
                // KCD_Data.AgeRange.
                int hMax = compToModify.MaxDesignHeight[_CurrentDesignTab.KCD_Data.AgeRange];
                int hMin = compToModify.MinDesignHeight[_CurrentDesignTab.KCD_Data.AgeRange];

                Button b = sender as Button;
                int newHeight = 0;
                // Plus adds the tag to the current height and clamps only at the maximum; minus
                // subtracts it and clamps only at the minimum. For example, height 30, tag 12 and
                // max 36 give 42, shown as 36.
                if (PosNeg.Content.ToString() == "+") 
                {
                    newHeight = Convert.ToInt32(b.Tag) + compToModify.DesignHeight; //possible error
                    if (newHeight > hMax)
                    {
                        newHeight = hMax;
                    }

                }
                else 
                {
                    newHeight = compToModify.DesignHeight - Convert.ToInt32(b.Tag); //possible error
                    if (newHeight < hMin)
                    {
                        newHeight = hMin;
                    }
                }

                // The label shows the resulting height in inches, while a click stores the tag
                // divided by 6 in Result.
                NewHeightLbl.Content = newHeight.ToString() + string.Format("\"");
                NewHeightStack.Visibility = Visibility.Visible;
            }

        }

        private void btnNum_MouseLeave(object sender, MouseEventArgs e)
        {
            NewHeightStack.Visibility = Visibility.Hidden;
        }
    }
}
