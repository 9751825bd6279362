using System;
using System.Windows;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    public partial class QuotesWindow : Window
    {
        #region Logos
        // QuotesRepWindow draws its quotes with the same two logos.
        internal static string LogoFilename_Reps = "QuavivanLogo240x76BW.png";
        internal static string LogoFilename_Quavivan = "QuavivanLogo240x76CLR.png";
        #endregion

        #region Window Layout
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowSizeChanged();
        }

        /// <summary>
        /// The quotes list takes the height the search, header, details and count rows leave, so
        /// after the details row opens or closes the layout is measured again at once.
        /// </summary>
        private void WindowSizeChanged()
        {
            if (!_open) return;
            QuotesMainStack.InvalidateMeasure();
            UpdateLayout();
        }

        /// <summary>
        /// Centers the window on the work area of the primary screen.
        /// </summary>
        private void CenterWindow()
        {
            Rect workArea = SystemParameters.WorkArea;
            Left = workArea.Left + (workArea.Width - ActualWidth) / 2;
            Top = workArea.Top + (workArea.Height - ActualHeight) / 2;
        }
        #endregion

        #region PDF
        /// <summary>
        /// Writes the price quotation of a stored design quote to the PDF file the user picks. The
        /// order is built by a QuotesRepWindow, as PDFBtn_Click does for the other sources.
        /// </summary>
        public void CreatePDF(PDQuotesType quote)
        {
            try
            {
                Order order = new QuotesRepWindow(_MainWindow, null, false).GetQuoteOrder(quote, out string filename);
                if (order == null) return;
                CurrentOrder = order;
                CreateQuoteDocument(CurrentOrder, filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Create PDF", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
