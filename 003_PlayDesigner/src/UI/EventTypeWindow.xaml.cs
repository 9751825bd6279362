using System.Windows;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Asks how an optional part counts for the ADA event counts. The mode limits the choices:
    /// "Any" offers Elevated or Ground, "GroundOnly" only Ground, "All" also Neutral. A ground
    /// event carries a ground type, which starts as the part's current ground type or, without
    /// one, its component name. EventType and GroundType hold the choice; until OK they hold the
    /// preselected choice, so closing the window keeps it.
    /// </summary>
    public partial class EventTypeWindow : Window
    {
        #region Properties

        public string EventType { get; set; } = string.Empty;
        public string GroundType { get; set; } = string.Empty;

        #endregion

        #region Functions

        public EventTypeWindow(string mode, string componentName, string groundType)
        {
            InitializeComponent();
            ComponentNameTb.Text = componentName;
            GroundTypeTb.Text = groundType != string.Empty ? groundType : componentName;

            ElevatedRb.Visibility = mode == "GroundOnly" ? Visibility.Collapsed : Visibility.Visible;
            NeutralRb.Visibility = mode == "All" ? Visibility.Visible : Visibility.Collapsed;

            if (mode == "GroundOnly" || groundType != string.Empty)
                GroundRb.IsChecked = true;
            else
                ElevatedRb.IsChecked = true;
            UpdateChoice();
        }

        /// <summary>
        /// Takes the checked event type and, for a ground event, the typed ground type.
        /// </summary>
        private void UpdateChoice()
        {
            if (GroundRb.IsChecked == true)
            {
                EventType = "Ground";
                GroundType = GroundTypeTb.Text.Trim();
            }
            else
            {
                EventType = ElevatedRb.IsChecked == true ? "Elevated" : "Neutral";
                GroundType = string.Empty;
            }
        }

        private void EventTypeRb_Checked(object sender, RoutedEventArgs e)
        {
            GroundTypeStack.IsEnabled = GroundRb.IsChecked == true;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateChoice();
            Close();
        }

        #endregion
    }
}
