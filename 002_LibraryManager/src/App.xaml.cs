using System.Runtime.CompilerServices;
using System.Windows;

namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {

        }

        /// <summary>
        /// MainWindow builds its view in code (MainWindow.Layout), so there is no XAML page for a
        /// StartupUri to name: the window is opened here.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
        }
    }
}
