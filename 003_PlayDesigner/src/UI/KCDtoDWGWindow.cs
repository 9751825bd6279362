using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The window behind File > Convert KCD to DWG. Nothing in the code shows how a KCD is turned
    /// into a drawing file (no converter, no program, no library is named), so the window only
    /// tells the user that the conversion is not available.
    /// </summary>
    public class KCDtoDWGWindow : Window
    {
        #region Constructor
        public KCDtoDWGWindow(MainWindow mw)
        {
            Owner = mw;
            Title = "Convert KCD to DWG";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new TextBlock()
            {
                Text = "KCD to DWG conversion is not available in this version.",
                Margin = new Thickness(20)
            };
        }
        #endregion
    }
}
