/*
 * Runs a dialog that asks for the name under which a camera view is saved, and shows the view's
 * distance, angles, position and target, rounded for display. The caller passes its own view list
 * and the current view. OK or Return check the typed name against that list. A name held by a
 * read-only view is refused in place. A name held by a modifiable view asks whether to overwrite
 * it. The caller reads Result and NewViewName after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ViewNameWindow.xaml
    /// </summary>
    public partial class ViewNameWindow : Window
    {
        /// <summary>
        /// True only when the name was accepted. It stays false when the window is closed by
        /// Cancel, by a declined overwrite, or by any other means.
        /// </summary>
        public bool Result
        {
            get { return _result; }
            set { _result = value; }
        }

        public string NewViewName()
        {
            return tbViewName.Text;
        }

        private bool _result = false;
        /// <summary>
        /// Holds the caller's own collection, assigned in the constructor, so the Remove in
        /// OkayPressed changes the caller's list.
        /// </summary>
        private ObservableCollection<ViewInformation> _ViewList = new ObservableCollection<ViewInformation>();
        private ViewInformation _View = new ViewInformation();

        /// <summary>
        /// Maps names to views. When names repeat, the first view with that name in the list is the
        /// one kept (see the ContainsKey guard).
        /// </summary>
        private Dictionary<string, ViewInformation> ViewsDictionary = new Dictionary<string, ViewInformation>();

        public ViewNameWindow(ObservableCollection<ViewInformation> viewlist, ViewInformation view)
        {
            InitializeComponent();

            _ViewList = viewlist;
            _View = view;
            // Opens the dialog above other windows. Window_ContentRendered clears this after the
            // first render so the dialog does not stay pinned on top.
            Topmost = true;

            // Create dictionary to look up custom views
            foreach(var vi in _ViewList )
            {
                if(!ViewsDictionary.ContainsKey(vi.Name)) ViewsDictionary.Add(vi.Name, vi);
            }

            // Set names
            DistanceTb.Text = Math.Round(view.CameraDistance, 2).ToString();
            // Angles show two decimals, for example 12.3456 shows as 12.35.
            AngleTb.Text = Math.Round(view.CameraAngle, 2).ToString();
            RotationTb.Text = Math.Round(view.RotationAngle, 2).ToString();

            // Position and target show whole numbers. Math.Round by default rounds halves to even,
            // so 2.5 shows as 2.
            var p = Math.Round(view.CameraPosition.X, 0);
            var q = Math.Round(view.CameraPosition.Y, 0);
            var r = Math.Round(view.CameraPosition.Z, 0);
            PositionTb.Text = string.Format("X: {0}, Y: {1}, Z: {2}", p, q, r);

            var s = Math.Round(view.Target.X, 0);
            var t = Math.Round(view.Target.Y, 0);
            var u = Math.Round(view.Target.Z, 0);
            TargetTb.Text = string.Format("X: {0}, Y: {1}, Z: {2}", s, t, u);

            tbViewName.Focus();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Topmost = false;
        }

        private void OkayPressed()
        {
            bool isFound = false;
            ViewInformation matchingView = new ViewInformation();

            // A name held by a read-only view turns the text red and leaves the dialog open, with
            // no message.
            if (ViewsDictionary.ContainsKey(tbViewName.Text) && !ViewsDictionary[tbViewName.Text].CanModify)
            {
                tbViewName.Foreground = Brushes.Red;
                return;
            }

            // The comparison is exact and case-sensitive. The first modifiable view with the typed
            // name brings up the prompt. Answering No closes the dialog with Result false rather
            // than returning to editing.
            foreach (ViewInformation vi in _ViewList)
            {
                if (vi.Name.ToString() == tbViewName.Text && vi.CanModify)
                {
                    MessageBoxResult mbr = MessageBox.Show(
                        string.Format(
                            "The view {0} already exists. Overwrite it?", tbViewName.Text), 
                            "Overwrite View",
                            MessageBoxButton.YesNo, 
                            MessageBoxImage.Question);
                    
                    if (mbr == MessageBoxResult.Yes)
                    {
                        matchingView = vi;
                        isFound = true;
                        break;
                    }
                    else
                    {
                        _result = false;
                        Close();
                        return;
                    }
                }
            }

            // No modifiable view has this name, so it is new and accepted as is.
            if (!isFound)
            {
                _result = true;
                Close();
                return;
            }

            // At this point, matchingView exists in the ViewList. Remove it 
            // since we are going to make a new view out of the _View object.
            if (matchingView != new ViewInformation())
            {
                // Drops the old entry so that the caller can add the new view under the same name
                // without a duplicate.
                _ViewList.Remove(matchingView);
                _result = true;
                Close();
            }
            else
                MessageBox.Show(string.Format("{0} already exists. Please use a unique view name to continue.", tbViewName.Text));           
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            OkayPressed();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _result = false;
            this.Close();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return goes through the same checks as the OK button.
            if (e.Key == System.Windows.Input.Key.Return)
                OkayPressed();
        }
    }
}
