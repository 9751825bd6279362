using System.Runtime.CompilerServices;
using System.Windows;

namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Empty on purpose: StartupUri in App.xaml opens the main window.
        /// </summary>
        public App()
        {

        }
    }
}
