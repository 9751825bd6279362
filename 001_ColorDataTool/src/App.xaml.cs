using System.Windows;

namespace ColorDataTool {

    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application {

        /// <summary>
        /// Does nothing beyond the implicit call to the base Application constructor.
        /// </summary>
        public App() {
        }
    }
}
