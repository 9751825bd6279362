/*
 * Asks the user to choose one of two departments. Each button stores its department label in
 * Department and closes the window, and the caller reads Department afterwards. If the window is
 * closed any other way, Department stays empty unless the caller set it.
 */
using System.Windows;

namespace LibraryManager.UI
{
    public partial class PickComponentData : Window
    {
        #region PublicProperties

        public string Department
        {
            get
            {
                return _Department;
            }
            set
            {
                _Department = value;
            }
        }
        #endregion

        #region PrivateFields

        /// <summary>
        /// An empty string is what the caller sees when no button was pressed.
        /// </summary>
        private string _Department = string.Empty;
        #endregion                

        #region Constructors

        public PickComponentData()
        {
            this.InitializeComponent();
            
        }

        #endregion


        #region Events

        private void DesignComponentDataBtn_Click(object sender, RoutedEventArgs e)
        {
            _Department = "Design";
            this.Close();
        }

        private void ITComponentDataBtn_Click(object sender, RoutedEventArgs e)
        {
            _Department = "IT";
            this.Close();
        }

        #endregion
    }
}
