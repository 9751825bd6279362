/*
 * Runs a dialog for managing saved camera views: it splits the incoming ViewInformation collection
 * into fixed views and user views by name, and builds one row of controls per user view. Each row
 * has a read-only name box plus edit, info and remove buttons whose Tags carry the data their
 * click handlers need. Editing changes the shared ViewInformation objects in place, removing drops
 * a view from the user dictionary, and the info button shows a prebuilt text summary. On OK the
 * collection is rebuilt from the two dictionaries, fixed views first, and callers read the result
 * through ViewList after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ViewManager.xaml
    /// </summary>
    public partial class ViewManager : Window
    {
        /// <summary>
        /// Returns whatever collection the window currently holds: the one passed to the
        /// constructor until OK is pressed, then the new collection that buttonOK_Click builds.
        /// </summary>
        public ObservableCollection<ViewInformation> ViewList
        {
            get { return _viewInformationCollection; }
            set { _viewInformationCollection = value; }
        }

        /// <summary>
        /// User views keyed by the name they had when the window opened. Edits change the view's
        /// Name property but not this key, so the key stays the lookup for the row's edit and
        /// remove buttons.
        /// </summary>
        private Dictionary<string, ViewInformation> _UserViewsDictionary = new Dictionary<string, ViewInformation>();
        /// <summary>
        /// Fixed views keyed by name. They never get a row, so the dialog cannot edit or remove
        /// them, and buttonOK_Click puts them back into the result unchanged.
        /// </summary>
        private Dictionary<string, ViewInformation> _FixedViewsDictionary = new Dictionary<string, ViewInformation>();
        /// <summary>
        /// Maps a view name to the multi-line summary shown by InfoButton_Click. It holds both the
        /// incoming views and, when they are built, the four elevation views, which exist only here
        /// and are never added to the output collection.
        /// </summary>
        private Dictionary<string, string> _ViewInfoDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Holds the caller's collection until buttonOK_Click replaces the reference with a freshly
        /// built one.
        /// </summary>
        private ObservableCollection<ViewInformation> _viewInformationCollection;

        /// <summary>
        /// Builds the dialog with the four elevation summaries always available. It sorts the views
        /// into the dictionaries, adds the elevation info texts, and then adds one row per user
        /// view to ViewManagerStackPanel.
        /// </summary>
        public ViewManager(ObservableCollection<ViewInformation> viewInformationCollection)
        {
            InitializeComponent();
            // The window starts 28 units shorter than its XAML height. ViewName_KeyDown takes
            // another 28 off when it hides InstructionTb.
            Height = Height - 28;

            Topmost = true;
            InstructionTb.Visibility = Visibility.Hidden;
            NewStack.Visibility = Visibility.Hidden;

            _viewInformationCollection = viewInformationCollection;

            // Counts views that went into the fixed dictionary, and the row counter starts from
            // this count.
            int FixedViewsCount = 0;
            foreach (ViewInformation vi in _viewInformationCollection)
            {
                // Position and target are rounded to whole numbers, while distance, angles and
                // width are rounded to two decimals. For example, a target of (12.6, 0.4, -3.5)
                // shows as "X: 13, Y: 0, Z: -4", because Math.Round rounds halves to even.
                string siTarget = string.Format("X: {0}, Y: {1}, Z: {2}", Math.Round(vi.Target.X, 0), Math.Round(vi.Target.Y, 0), Math.Round(vi.Target.Z, 0));
                string siCameraPosition = string.Format("X: {0}, Y: {1}, Z: {2}", Math.Round(vi.CameraPosition.X, 0), Math.Round(vi.CameraPosition.Y, 0), Math.Round(vi.CameraPosition.Z, 0));
                string strInfo = string.Format("Camera Distance: {0}\nCamera Angle: {1}\nCamera Rotation: {2}\nCamera Position: {3}\nCamera Target: {4}\nCamera Width: {5}\nCamera Type: {6}", Math.Round(vi.CameraDistance, 2), Math.Round(vi.CameraAngle, 2), Math.Round(vi.RotationAngle, 2), siCameraPosition, siTarget, Math.Round(vi.CameraWidth, 2), vi.CameraType.ToString());

                // When names repeat, the first view with a given name supplies the info text, and
                // later duplicates are skipped so that Add does not throw.
                if (!_ViewInfoDictionary.ContainsKey(vi.Name))
                    _ViewInfoDictionary.Add(vi.Name, strInfo);

                // A fixed view whose name is already in the fixed dictionary falls through to the
                // else branch. So with two fixed views named "Top", the first one is treated as
                // fixed and the second one becomes a user view with its own row.
                if (vi.IsFixedView && !_FixedViewsDictionary.ContainsKey(vi.Name))
                {
                    FixedViewsCount++;
                    _FixedViewsDictionary.Add(vi.Name, vi);
                }
                else
                {
                    if (!_UserViewsDictionary.ContainsKey(vi.Name))
                        _UserViewsDictionary.Add(vi.Name, vi);
                }
            }


            // Each elevation view is parsed from a semicolon-separated string, then marked as not
            // modifiable and orthographic. These views feed only the info popups that the FRONT,
            // BACK, LEFT and RIGHT tags reach.
            string strFrontElevation = "Front Elevation;0,0,0;1000;0;90";
            ViewInformation viFrontElevation = ViewInformation.Parse(strFrontElevation);
            viFrontElevation.CanModify = false;
            viFrontElevation.CameraType = ViewInformation.CameraEnum.Orthographic;

            string strBackElevation = "Back Elevation;0,0,0;1000;0;270";
            ViewInformation viBackElevation = ViewInformation.Parse(strBackElevation);
            viBackElevation.CanModify = false;
            viBackElevation.CameraType = ViewInformation.CameraEnum.Orthographic;

            string strLeftElevation = "Left Elevation;0,0,0;1000;0;180";
            ViewInformation viLeftElevation = ViewInformation.Parse(strLeftElevation);
            viLeftElevation.CanModify = false;
            viLeftElevation.CameraType = ViewInformation.CameraEnum.Orthographic;

            string strRightElevation = "Right Elevation;0,0,0;1000;0;0";
            ViewInformation viRightElevation = ViewInformation.Parse(strRightElevation);
            viRightElevation.CanModify = false;
            viRightElevation.CameraType = ViewInformation.CameraEnum.Orthographic;
            // The right elevation alone has CameraAngle forced to 0 after parsing, overriding
            // whatever Parse produced.
            viRightElevation.CameraAngle = 0;

            List<ViewInformation> ElevationViews = new List<ViewInformation>()
            { viFrontElevation, viBackElevation, viLeftElevation, viRightElevation };

            foreach (ViewInformation vi in ElevationViews)
            {
                // The elevation summaries leave out the position and target lines that user-view
                // summaries include.
                string strInfo = string.Format("Camera Distance: {0}\nCamera Angle: {1}\nCamera Rotation: {2}\nCamera Width: {3}\nCamera Type: {4}", Math.Round(vi.CameraDistance, 2), Math.Round(vi.CameraAngle, 2), Math.Round(vi.RotationAngle, 2), Math.Round(vi.CameraWidth, 2), vi.CameraType.ToString());

                if (!_ViewInfoDictionary.ContainsKey(vi.Name))
                    _ViewInfoDictionary.Add(vi.Name, strInfo);
            }

            // Starting one below the fixed count makes the first user row index equal
            // FixedViewsCount. With 2 fixed views, the rows are numbered 2, 3, and so on, and they
            // are named StackPanelRow2, TextBoxRow2, and so on.
            int counter = FixedViewsCount - 1;
            foreach (ViewInformation viewInfo in _UserViewsDictionary.Values)
            {
                counter++;

                // The row index goes into both the panel's Name and its Tag, and the same counter
                // value is also put on the remove button.
                DockPanel viewPanel = new DockPanel()
                {
                    Name = string.Format("StackPanelRow{0}", counter),
                    Margin = new Thickness(0, 0, 0, 5),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Background = Brushes.White,
                    Tag = counter
                };

                // Style, read-only state and hit-testing are copied from the hidden NewStackName
                // template box, so each row's name box starts out in whatever state that template
                // is in.
                TextBox tb = new TextBox()
                {
                    Name = string.Format("TextBoxRow{0}", counter),
                    Width = NewStackName.Width,
                    Text = viewInfo.Name,
                    BorderThickness = NewStackName.BorderThickness,
                    Background = NewStackName.Background,
                    BorderBrush = NewStackName.BorderBrush,
                    Margin = NewStackName.Margin,
                    HorizontalContentAlignment = NewStackName.HorizontalContentAlignment,
                    IsHitTestVisible = NewStackName.IsHitTestVisible,
                    IsReadOnly = NewStackName.IsReadOnly
                };

                // The Tag pairs the row's text box with the name the view had when the row was
                // built. EditButton_Click uses both items, and RemoveButton_Click uses the name as
                // the dictionary key.
                Button editBtn = new Button()
                {
                    Tag = new List<object>() { tb, viewInfo.Name },
                    Content = "\uE104",
                    Width = EditBtn.Width,
                    Height = EditBtn.Height,
                    Style = EditBtn.Style,
                    Margin = EditBtn.Margin,
                    FontSize = EditBtn.FontSize,
                    FontFamily = EditBtn.FontFamily,
                    FontWeight = EditBtn.FontWeight,
                    Foreground = EditBtn.Foreground,
                    BorderBrush = EditBtn.BorderBrush,
                    BorderThickness = EditBtn.BorderThickness,
                    VerticalAlignment = EditBtn.VerticalAlignment,
                    HorizontalAlignment = EditBtn.HorizontalAlignment,
                    HorizontalContentAlignment = EditBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = EditBtn.VerticalContentAlignment
                };
                editBtn.Click += EditButton_Click;

                // The info button's Tag is the view name that InfoButton_Click looks up in
                // _ViewInfoDictionary. Edits made through the edit button do not change this Tag.
                Button infoBtn = new Button()
                {
                    Tag = viewInfo.Name,
                    Content = "i",
                    Width = InfoBtn.Width,
                    Height = InfoBtn.Height,
                    Style = InfoBtn.Style,
                    Margin = InfoBtn.Margin,
                    FontSize = InfoBtn.FontSize,
                    FontFamily = InfoBtn.FontFamily,
                    FontWeight = InfoBtn.FontWeight,
                    Foreground = InfoBtn.Foreground,
                    BorderBrush = InfoBtn.BorderBrush,
                    BorderThickness = InfoBtn.BorderThickness,
                    VerticalAlignment = InfoBtn.VerticalAlignment,
                    HorizontalAlignment = InfoBtn.HorizontalAlignment,
                    HorizontalContentAlignment = InfoBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = InfoBtn.VerticalContentAlignment
                };
                infoBtn.Click += InfoButton_Click;

                // Tagged with the row index. RemoveButton_Click instead finds the view by the name
                // held in the edit button's Tag, which stays the key after an edit.
                Button removeBtn = new Button()
                {
                    Content = "X",
                    Tag = counter,
                    Width = RemoveBtn.Width,
                    Height = RemoveBtn.Height,
                    Style = RemoveBtn.Style,
                    Margin = RemoveBtn.Margin,
                    FontSize = RemoveBtn.FontSize,
                    FontFamily = RemoveBtn.FontFamily,
                    FontWeight = RemoveBtn.FontWeight,
                    Foreground = RemoveBtn.Foreground,
                    BorderBrush = RemoveBtn.BorderBrush,
                    BorderThickness = RemoveBtn.BorderThickness,
                    VerticalAlignment = RemoveBtn.VerticalAlignment,
                    HorizontalAlignment = RemoveBtn.HorizontalAlignment,
                    HorizontalContentAlignment = RemoveBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = RemoveBtn.VerticalContentAlignment
                };
                removeBtn.Click += RemoveButton_Click;

                // The child order (text box, edit, info, remove) matters: RemoveButton_Click reads
                // Children[0] as the text box and Children[1] as the edit button.
                viewPanel.Children.Add(tb);
                viewPanel.Children.Add(editBtn);
                viewPanel.Children.Add(infoBtn);
                viewPanel.Children.Add(removeBtn);

                // Rows are added in the order the user dictionary enumerates its values, and
                // buttonOK_Click uses that same order when it rebuilds the collection.
                ViewManagerStackPanel.Children.Add(viewPanel);
            }
        }

        /// <summary>
        /// Builds the same dialog as the other constructor, but lets the caller hide the
        /// elevation-view section. In that case the window is set to a fixed height of 300, and no
        /// elevation info texts are created.
        /// </summary>
        public ViewManager(ObservableCollection<ViewInformation> viewInformationCollection, bool ShowElevationViews)
        {
            InitializeComponent();
            Height = Height - 28;

            Topmost = true;
            InstructionTb.Visibility = Visibility.Hidden;

            // ElevationViews here is the XAML element, not the local list of the same name
            // declared further down inside the ShowElevationViews block.
            if (!ShowElevationViews)
            {
                ElevationViews.Visibility = Visibility.Hidden;
                // The fixed height of 300 overrides the earlier 28-unit reduction instead of
                // adding to it.
                Height = 300;
            }
            else
            {
                ElevationViews.Visibility = Visibility.Visible;
            }

            NewStack.Visibility = Visibility.Hidden;

            _viewInformationCollection = viewInformationCollection;

            int FixedViewsCount = 0;
            foreach (ViewInformation vi in _viewInformationCollection)
            {
                string siTarget = string.Format("X: {0}, Y: {1}, Z: {2}", Math.Round(vi.Target.X, 0), Math.Round(vi.Target.Y, 0), Math.Round(vi.Target.Z, 0));
                string siCameraPosition = string.Format("X: {0}, Y: {1}, Z: {2}", Math.Round(vi.CameraPosition.X, 0), Math.Round(vi.CameraPosition.Y, 0), Math.Round(vi.CameraPosition.Z, 0));
                string strInfo = string.Format("Camera Distance: {0}\nCamera Angle: {1}\nCamera Rotation: {2}\nCamera Position: {3}\nCamera Target: {4}\nCamera Width: {5}\nCamera Type: {6}", Math.Round(vi.CameraDistance, 2), Math.Round(vi.CameraAngle, 2), Math.Round(vi.RotationAngle, 2), siCameraPosition, siTarget, Math.Round(vi.CameraWidth, 2), vi.CameraType.ToString());

                if (!_ViewInfoDictionary.ContainsKey(vi.Name))
                    _ViewInfoDictionary.Add(vi.Name, strInfo);

                if (vi.IsFixedView && !_FixedViewsDictionary.ContainsKey(vi.Name))
                {
                    FixedViewsCount++;
                    _FixedViewsDictionary.Add(vi.Name, vi);
                }
                else
                {
                    if (!_UserViewsDictionary.ContainsKey(vi.Name))
                        _UserViewsDictionary.Add(vi.Name, vi);
                }
            }

            // Without this block, _ViewInfoDictionary has no elevation entries, so
            // InfoButton_Click shows nothing for the FRONT, BACK, LEFT and RIGHT tags.
            if (ShowElevationViews)
            {

                string strFrontElevation = "Front Elevation;0,0,0;1000;0;90";
                ViewInformation viFrontElevation = ViewInformation.Parse(strFrontElevation);
                viFrontElevation.CanModify = false;
                viFrontElevation.CameraType = ViewInformation.CameraEnum.Orthographic;

                string strBackElevation = "Back Elevation;0,0,0;1000;0;270";
                ViewInformation viBackElevation = ViewInformation.Parse(strBackElevation);
                viBackElevation.CanModify = false;
                viBackElevation.CameraType = ViewInformation.CameraEnum.Orthographic;

                string strLeftElevation = "Left Elevation;0,0,0;1000;0;180";
                ViewInformation viLeftElevation = ViewInformation.Parse(strLeftElevation);
                viLeftElevation.CanModify = false;
                viLeftElevation.CameraType = ViewInformation.CameraEnum.Orthographic;

                string strRightElevation = "Right Elevation;0,0,0;1000;0;0";
                ViewInformation viRightElevation = ViewInformation.Parse(strRightElevation);
                viRightElevation.CanModify = false;
                viRightElevation.CameraType = ViewInformation.CameraEnum.Orthographic;
                viRightElevation.CameraAngle = 0;

                List<ViewInformation> ElevationViews = new List<ViewInformation>()
                { viFrontElevation, viBackElevation, viLeftElevation, viRightElevation };

                foreach (ViewInformation vi in ElevationViews)
                {
                    string strInfo = string.Format("Camera Distance: {0}\nCamera Angle: {1}\nCamera Rotation: {2}\nCamera Width: {3}\nCamera Type: {4}", Math.Round(vi.CameraDistance, 2), Math.Round(vi.CameraAngle, 2), Math.Round(vi.RotationAngle, 2), Math.Round(vi.CameraWidth, 2), vi.CameraType.ToString());

                    if (!_ViewInfoDictionary.ContainsKey(vi.Name))
                        _ViewInfoDictionary.Add(vi.Name, strInfo);
                }

            }

            // The row numbering is the same as in the first constructor: the first user row index
            // equals the number of fixed views.
            int counter = FixedViewsCount - 1;
            foreach (ViewInformation viewInfo in _UserViewsDictionary.Values)
            {
                counter++;

                DockPanel viewPanel = new DockPanel()
                {
                    Name = string.Format("StackPanelRow{0}", counter),
                    Margin = new Thickness(0, 0, 0, 5),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Background = Brushes.White,
                    Tag = counter
                };

                TextBox tb = new TextBox()
                {
                    Name = string.Format("TextBoxRow{0}", counter),
                    Width = NewStackName.Width,
                    Text = viewInfo.Name,
                    BorderThickness = NewStackName.BorderThickness,
                    Background = NewStackName.Background,
                    BorderBrush = NewStackName.BorderBrush,
                    Margin = NewStackName.Margin,
                    HorizontalContentAlignment = NewStackName.HorizontalContentAlignment,
                    IsHitTestVisible = NewStackName.IsHitTestVisible,
                    IsReadOnly = NewStackName.IsReadOnly
                };

                Button editBtn = new Button()
                {
                    Tag = new List<object>() { tb, viewInfo.Name },
                    Content = "\uE104",
                    Width = EditBtn.Width,
                    Height = EditBtn.Height,
                    Style = EditBtn.Style,
                    Margin = EditBtn.Margin,
                    FontSize = EditBtn.FontSize,
                    FontFamily = EditBtn.FontFamily,
                    FontWeight = EditBtn.FontWeight,
                    Foreground = EditBtn.Foreground,
                    BorderBrush = EditBtn.BorderBrush,
                    BorderThickness = EditBtn.BorderThickness,
                    VerticalAlignment = EditBtn.VerticalAlignment,
                    HorizontalAlignment = EditBtn.HorizontalAlignment,
                    HorizontalContentAlignment = EditBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = EditBtn.VerticalContentAlignment
                };
                editBtn.Click += EditButton_Click;

                Button infoBtn = new Button()
                {
                    Tag = viewInfo.Name,
                    Content = "i",
                    Width = InfoBtn.Width,
                    Height = InfoBtn.Height,
                    Style = InfoBtn.Style,
                    Margin = InfoBtn.Margin,
                    FontSize = InfoBtn.FontSize,
                    FontFamily = InfoBtn.FontFamily,
                    FontWeight = InfoBtn.FontWeight,
                    Foreground = InfoBtn.Foreground,
                    BorderBrush = InfoBtn.BorderBrush,
                    BorderThickness = InfoBtn.BorderThickness,
                    VerticalAlignment = InfoBtn.VerticalAlignment,
                    HorizontalAlignment = InfoBtn.HorizontalAlignment,
                    HorizontalContentAlignment = InfoBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = InfoBtn.VerticalContentAlignment
                };
                infoBtn.Click += InfoButton_Click;

                Button removeBtn = new Button()
                {
                    Content = "X",
                    Tag = counter,
                    Width = RemoveBtn.Width,
                    Height = RemoveBtn.Height,
                    Style = RemoveBtn.Style,
                    Margin = RemoveBtn.Margin,
                    FontSize = RemoveBtn.FontSize,
                    FontFamily = RemoveBtn.FontFamily,
                    FontWeight = RemoveBtn.FontWeight,
                    Foreground = RemoveBtn.Foreground,
                    BorderBrush = RemoveBtn.BorderBrush,
                    BorderThickness = RemoveBtn.BorderThickness,
                    VerticalAlignment = RemoveBtn.VerticalAlignment,
                    HorizontalAlignment = RemoveBtn.HorizontalAlignment,
                    HorizontalContentAlignment = RemoveBtn.HorizontalContentAlignment,
                    VerticalContentAlignment = RemoveBtn.VerticalContentAlignment
                };
                removeBtn.Click += RemoveButton_Click;

                viewPanel.Children.Add(tb);
                viewPanel.Children.Add(editBtn);
                viewPanel.Children.Add(infoBtn);
                viewPanel.Children.Add(removeBtn);

                ViewManagerStackPanel.Children.Add(viewPanel);
            }
        }




        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Commits a rename when Return is pressed in a name box. It reads the previous name from
        /// the box's Tag, rejects the new name if any user view already has it, and otherwise moves
        /// both the view and its info text to the new key. In both cases it then locks the box
        /// again and hides the instruction text.
        /// </summary>
        private void ViewName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox tb = sender as TextBox;
                DockPanel dp = tb.Parent as DockPanel;

                // The Tag must hold the name the box had before editing, and that name must be a
                // key in _UserViewsDictionary, because the rename branch indexes the dictionary
                // with it.
                string SavedViewName = tb.Tag.ToString();
                bool Dupe = false;
                // The duplicate check compares against each view's current Name property, not
                // against the dictionary keys, so names changed through the edit dialog are taken
                // into account.
                foreach (ViewInformation viewInfo in _UserViewsDictionary.Values)
                {
                    if (viewInfo.Name.ToString() == tb.Text)
                    {
                        Dupe = true;
                        break;
                    }
                    else
                        continue;
                }
                // On a duplicate, the box is reset to the saved name, so nothing in either
                // dictionary changes.
                if (Dupe == true)
                {
                    tb.Text = SavedViewName;
                    tb.Tag = SavedViewName;
                }
                else
                {
                    ViewInformation oldView = _UserViewsDictionary[SavedViewName];
                    // The renamed view is rebuilt with the old settings, camera position included.
                    ViewInformation UpdatedView = new ViewInformation(tb.Text, false, oldView.Target, oldView.CameraPosition, oldView.CameraDistance, oldView.CameraAngle, oldView.RotationAngle, oldView.CameraWidth, oldView.CameraType, oldView.CanModify);

                    // The view is removed before the new key is added. If the text is unchanged,
                    // Dupe is already true because the view matches its own name, so this branch
                    // is not reached in that case.
                    _UserViewsDictionary.Remove(SavedViewName);
                    _UserViewsDictionary.Add(tb.Text, UpdatedView);

                    // The info text moves to the new name unchanged. If the new name already has
                    // an entry, for example an elevation name, the old text is dropped and the
                    // existing entry is kept.
                    string viewInfo = _ViewInfoDictionary[SavedViewName];
                    _ViewInfoDictionary.Remove(SavedViewName);

                    if (!_ViewInfoDictionary.ContainsKey(tb.Text))
                        _ViewInfoDictionary.Add(tb.Text, viewInfo);

                    // Storing the new name in the Tag means the next rename starts from it.
                    tb.Tag = tb.Text;

                    Button infoBtn = dp.Children[1] as Button;
                    infoBtn.Tag = tb.Text;
                }
                // These lines run after both branches and put the box back into its read-only
                // state. Moving focus to InstructionTb before hiding it takes keyboard focus away
                // from the name box.
                tb.IsHitTestVisible = false;
                tb.IsReadOnly = true;
                tb.Background = Brushes.White;
                e.Handled = true;
                InstructionTb.Focus();
                InstructionTb.Visibility = Visibility.Hidden;
                // This reverses the extra height that was presumably added while InstructionTb was
                // shown, which is the same 28-unit step the constructors take off.
                Height = Height - 28;
            }
        }

        /// <summary>
        /// Shows the stored summary for the view named in the button's Tag. Tags without a matching
        /// entry in _ViewInfoDictionary, and buttons with no Tag, do nothing.
        /// </summary>
        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            if (btn.Tag != null)
            {
                string viewName = btn.Tag.ToString();
                // The short tags FRONT, BACK, LEFT and RIGHT map to the names the elevation
                // entries were stored under, and any other tag is used as it stands.
                switch (viewName)
                {
                    case "FRONT":
                        viewName = "Front Elevation";
                        break;
                    case "BACK":
                        viewName = "Back Elevation";
                        break;
                    case "LEFT":
                        viewName = "Left Elevation";
                        break;
                    case "RIGHT":
                        viewName = "Right Elevation";
                        break;
                }

                if (_ViewInfoDictionary.ContainsKey(viewName))
                {
                    MessageBox.Show(_ViewInfoDictionary[viewName], viewName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Opens a prompt that is pre-filled with the view's rounded values and, on OK, writes the
        /// parsed results straight into the ViewInformation object. That object is shared with the
        /// caller's collection, so the change is visible even if the window is later cancelled.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            List<object> objs = (sender as Button).Tag as List<object>;
            TextBox tb = objs[0] as TextBox;
            string sviewname = objs[1] as string;
            string viewinfo = _ViewInfoDictionary[sviewname];

            // Only user views can be edited; a name that is not a key in the user dictionary is
            // ignored here.
            if (_UserViewsDictionary.ContainsKey(sviewname))
            {
                ViewInformation vInfo = _UserViewsDictionary[sviewname];

                // Numeric fields are shown rounded to whole numbers, so saving without touching
                // them still rounds the stored values. For example, a distance of 1234.56 comes
                // back as 1235.
                var fields = new List<FieldType>()
                {
                    new FieldType()
                    {
                        Name = "ViewName",
                        Description = "View Name",
                        FieldWidth = 200,
                        Value = vInfo.Name
                    },
                    new FieldType()
                    {
                        Name = "CameraDistance",
                        Description = "Camera Distance",
                        FieldWidth = 200,
                        Value = Math.Round(vInfo.CameraDistance, 0).ToString()
                    },
                    new FieldType()
                    {
                        Name = "CameraAngle",
                        Description = "Camera Angle",
                        FieldWidth = 200,
                        Value = Math.Round(vInfo.CameraAngle, 0).ToString()
                    },
                    new FieldType()
                    {
                        Name = "CameraRotation",
                        Description = "Camera Rotation",
                        FieldWidth = 200,
                        Value = Math.Round(vInfo.RotationAngle, 0).ToString()
                    },
                    new FieldType()
                    {
                        Name = "CameraPosition",
                        Description = "Camera Position",
                        FieldWidth = 200,
                        Value = string.Format("{0},{1},{2}", Math.Round(vInfo.CameraPosition.X, 0), Math.Round(vInfo.CameraPosition.Y, 0), Math.Round(vInfo.CameraPosition.Z, 0))
                    },
                    new FieldType()
                    {
                        Name = "CameraTarget",
                        Description = "Camera Target",
                        FieldWidth = 200,
                        Value = string.Format("{0},{1},{2}", Math.Round(vInfo.Target.X, 0), Math.Round(vInfo.Target.Y, 0), Math.Round(vInfo.Target.Z, 0))
                    },
                    new FieldType()
                    {
                        Name = "CameraWidth",
                        Description = "Camera Width",
                        FieldWidth = 200,
                        Value = Math.Round(vInfo.CameraWidth, 0).ToString()
                    },
                    new FieldType()
                    {
                        Name = "CameraType",
                        Description = "Camera Type (Persepective or Orthographic)",
                        FieldWidth = 200,
                        Value = vInfo.CameraType.ToString()
                    }
                };

                // The fields are read back only when the prompt is closed with OK.
                LibraryManager.Helpers.UserPromptWindow updateFieldsWindow = new LibraryManager.Helpers.UserPromptWindow("Edit View", fields, false, false, 350.00, 350.00);
                // ShowDialog blocks until the prompt closes, so the fields below are read after
                // the user has finished.
                updateFieldsWindow.ShowDialog();
                if (!updateFieldsWindow.OkayPressed) return;

                ///++ update info and textbox fields
                _UserViewsDictionary[sviewname].Name = updateFieldsWindow.Fields["ViewName"].Value;
                tb.Text = updateFieldsWindow.Fields["ViewName"].Value;

                double cdist;
                // A failed TryParse sets its out value to 0, so text that is not a number stores 0
                // rather than keeping the old value. The same holds for the angle, rotation and
                // width fields below.
                Double.TryParse(updateFieldsWindow.Fields["CameraDistance"].Value, out cdist);
                _UserViewsDictionary[sviewname].CameraDistance = cdist;

                double cangle;
                Double.TryParse(updateFieldsWindow.Fields["CameraAngle"].Value, out cangle);
                _UserViewsDictionary[sviewname].CameraAngle = cangle;

                double crotate;
                Double.TryParse(updateFieldsWindow.Fields["CameraRotation"].Value, out crotate);
                _UserViewsDictionary[sviewname].RotationAngle = crotate;

                // A position is applied only when the text splits into exactly three parts.
                // "10,20,30" becomes (10, 20, 30), "10,20" leaves the position unchanged, and
                // "10,a,30" becomes (10, 0, 30).
                List<string> campos = updateFieldsWindow.Fields["CameraPosition"].Value.Split(',').ToList();
                if (campos.Count == 3)
                {
                    double x;
                    Double.TryParse(campos[0], out x);

                    double y;
                    Double.TryParse(campos[1], out y);

                    double z;
                    Double.TryParse(campos[2], out z);

                    Point3D pos = new Point3D(x, y, z);
                    _UserViewsDictionary[sviewname].CameraPosition = pos;
                }

                // The target follows the same three-part rule as the position, so an entry with
                // the wrong number of parts leaves the target unchanged.
                List<string> target = updateFieldsWindow.Fields["CameraTarget"].Value.Split(',').ToList();
                if (target.Count == 3)
                {
                    double x;
                    Double.TryParse(target[0], out x);

                    double y;
                    Double.TryParse(target[1], out y);

                    double z;
                    Double.TryParse(target[2], out z);

                    Point3D t = new Point3D(x, y, z);
                    _UserViewsDictionary[sviewname].Target = t;
                }

                double cwidth;
                Double.TryParse(updateFieldsWindow.Fields["CameraWidth"].Value, out cwidth);
                _UserViewsDictionary[sviewname].CameraWidth = cwidth;

                // The comparison ignores case, so "orthographic" and "Orthographic" both select
                // Orthographic, and any other text, including a misspelling, selects Perspective.
                _UserViewsDictionary[sviewname].CameraType = updateFieldsWindow.Fields["CameraType"].Value.ToUpper() == "ORTHOGRAPHIC" ? ViewInformation.CameraEnum.Orthographic : ViewInformation.CameraEnum.Perspective;
                // Saving through this dialog always leaves the view modifiable, whatever CanModify
                // was before.
                _UserViewsDictionary[sviewname].CanModify = true;
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes both the row and the user view whose key is the
        /// name the row was built with, even after the name was edited.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The row is found through the button's parent panel, which relies on the child order
            // that was fixed when the row was built.
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Parent is DockPanel)
                {
                    DockPanel dp = btn.Parent as DockPanel;
                    TextBox tb = dp.Children[0] as TextBox;
                    string viewName = tb.Text;

                    // The confirmation shows the name currently in the text box, which may differ
                    // from the dictionary key after an edit.
                    MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you want to remove {0}?", viewName), "Remove View", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        // UpdateLayout forces the stack panel to remeasure right away, so the row
                        // disappears before the beeps play.
                        ViewManagerStackPanel.Children.Remove(dp);
                        ViewManagerStackPanel.UpdateLayout();

                        // The panel's children can still be read after the panel is removed from
                        // the stack panel, because only the panel itself was detached.
                        _UserViewsDictionary.Remove(((dp.Children[1] as Button).Tag as List<object>)[1] as string);

                        // Three short tones at 1000, 900 and 1200 Hz, each lasting 40 ms, confirm
                        // the removal.
                        Console.Beep(1000, 40);
                        Console.Beep(900, 40);
                        Console.Beep(1200, 40);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new collection containing every fixed view followed by the remaining user
        /// views, then closes. The caller's original collection object is not changed; the new one
        /// is reached through ViewList.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            List<DockPanel> viewPanels = new List<DockPanel>();
            foreach (object obj in ViewManagerStackPanel.Children)
            {
                if (obj is DockPanel)
                {
                    viewPanels.Add(obj as DockPanel);
                }
            }

            // Because this assigns a new collection, the caller has to read ViewList to see
            // removals. Edits already changed the shared objects in place.
            _viewInformationCollection = new ObservableCollection<ViewInformation>();
            foreach (ViewInformation viewInformation in _FixedViewsDictionary.Values)
            {
                _viewInformationCollection.Add(viewInformation);
            }
            // A view removed with the remove button is no longer in this dictionary, so it is left
            // out here. Views renamed on Return appear under their new name.
            foreach (ViewInformation viewInformation in _UserViewsDictionary.Values)
            {
                _viewInformationCollection.Add(viewInformation);
            }
            Close();
        }

        /// <summary>
        /// Closes without rebuilding the collection, so ViewList still returns the instance that
        /// was passed in. Changes already written by EditButton_Click remain on those objects.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
