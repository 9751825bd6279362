/*
 * Wraps the window handle behind a WPF visual in a Windows Forms IWin32Window, so the visual can
 * be passed to Windows Forms APIs that take an owner window.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace PlayDesigner
{
    public static class WpfExtensions
    {
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Visual visual)
        {
            // The visual must be shown within an HwndSource. Otherwise source is null and reading
            // Handle throws.
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            var win = new OldWindow(source.Handle);

            return win;
        }

        private class OldWindow : System.Windows.Forms.IWin32Window
        {
            private readonly System.IntPtr _handle;

            public OldWindow(System.IntPtr handle)
            {
                _handle = handle;
            }

            /// <summary>
            /// As an explicit implementation, Handle is reachable only through the IWin32Window
            /// interface.
            /// </summary>
            System.IntPtr System.Windows.Forms.IWin32Window.Handle
            {
                get { return _handle; }
            }
        }
    }
}
