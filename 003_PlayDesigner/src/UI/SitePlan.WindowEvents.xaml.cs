/*
 * Handles saving and the window events of the site plan window. Saving depends on OutputMode. In
 * preliminary mode it goes through SaveSitePlan2D3D_Preliminary. In output mode this window goes
 * to SaveSitePlan2D3D_Output as either the site plan or the footings plan, chosen by
 * _FootingsMode. The public overload first clears selections, TEMP and FINAL canvas elements and
 * drawing tools on each window it is given, then saves. Closing asks the user to confirm when
 * _ConfirmSave is set, and F4 starts a PDF export in Dev mode.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        private void SaveSitePlan2D3D(bool save3d)
        {
            if (!OutputMode)
            {
                SaveSitePlan2D3D_Preliminary(save3d);
                // _SitePlanSaved is set only on this preliminary path, and only if the save
                // returned without throwing.
                _SitePlanSaved = true;
            }
            else
            {
                if(_FootingsMode)
                {
                    // In footings mode this window fills the second argument, so the first is null
                    // and only the footings window is passed on.
                    SaveSitePlan2D3D_Output(null, this);
                }
                else
                {
                    SaveSitePlan2D3D_Output(this, null);
                }
            }
        }
        /// <summary>
        /// Called from MainWindow to Save all Information to the 'SitePlanFootingsDocument' and optionally the 'SitePlanOutputDocument'
        /// </summary>
        /// <param name="siteplan">SitePlan Object (can be null) if null it will just read the SitePlanFootingsDocument</param>
        /// <param name="sitefootingplan">SitePlanFootings Object out of MainWindow</param>
        public void SaveSitePlan2D3D(SitePlan siteplan, SitePlan sitefootingplan)
        {
            // Each cleanup block runs only for a non-null argument; for example (null, this)
            // cleans just the footings window.
            if (siteplan != null)
            {
                UnselectAllObjects(siteplan.SitePlan2D);
                UnSelectAllDrawingCanvasItems(siteplan.DrawingCanvas);
                // This cleanup runs before the save call below, so the save sees canvases with
                // nothing selected and no elements tagged TEMP or FINAL.
                RemoveTempElements("TEMP", siteplan.DrawingCanvas);
                RemoveTempElements("FINAL", siteplan.DrawingCanvas);
                DisabledDrawingCanvasTools(siteplan);
            }

            if (sitefootingplan != null)
            {
                UnselectAllObjects(sitefootingplan.SitePlan2D);
                UnSelectAllDrawingCanvasItems(sitefootingplan.DrawingCanvas);
                RemoveTempElements("TEMP", sitefootingplan.DrawingCanvas);
                RemoveTempElements("FINAL", sitefootingplan.DrawingCanvas);
                DisabledDrawingCanvasTools(sitefootingplan);
            }

            // This preliminary path always passes true and, unlike the private overload, does not
            // set _SitePlanSaved.
            if (OutputMode == false)
                SaveSitePlan2D3D_Preliminary(true);
            else
            {
                SaveSitePlan2D3D_Output(siteplan, sitefootingplan);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: a width of 1024.6 and a height of 768.4 give the title "SitePlan (1025 x
            // 768)".
            Title = String.Format("SitePlan ({0} x {1})", Math.Round(Width, 0), Math.Round(Height, 0));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(_ConfirmSave == true)
            {
                try
                {
                    var result = MessageBox.Show("Save changes?", "Site Plan", MessageBoxButton.YesNoCancel);

                    switch (result)
                    {
                        case MessageBoxResult.Yes:

                            // The window's underlay dictionary is stored on the shared PDU
                            // instance before saving.
                            PDU.Instance.UnderlayDictionary = _UnderlayDictionary;

                            try
                            {
                                SaveSitePlan2D3D(true);

                                // The config file is written only when the MOT_XY_to_0 setting
                                // differs from the window's current value.
                                if (_MainWindow.PlayDesignerConfigSettings.MOT_XY_to_0 != _ShowXYto0)
                                {
                                    _MainWindow.PlayDesignerConfigSettings.MOT_XY_to_0 = _ShowXYto0;
                                    _MainWindow.SavePlayDesignerConfig();
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Saving failed: " + ex.Message, "Site Plan", MessageBoxButton.OK, MessageBoxImage.Error);
                                // A failed save cancels the close, so the window stays open with
                                // its unsaved work.
                                e.Cancel = true;
                                return;
                            }

                            DialogResult = true;
                            break;
                        case MessageBoxResult.No:
                            DialogResult = false;
                            break;
                        case MessageBoxResult.Cancel:
                            e.Cancel = true;
                            return;
                    }
                }
                catch { }
            }
            else
            {
                // WPF throws when DialogResult is set on a window not shown as a dialog; the empty
                // catch swallows that.
                try
                {
                    DialogResult = false;
                }
                catch { }
            }
        }

        private async void OutputSitePlanWindow_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    // The export is awaited in an async void handler, so any exception it throws
                    // ends in the empty catch below.
                    case Key.F4:
                        // Start the export process
                        if (PDU.Instance.Dev == true)
                        {
                            PdfSiteExporter pdfSiteExporter = new PdfSiteExporter();
                            await pdfSiteExporter.GenerateSitePlanPdfAsync(SitePlan2D, DrawingCanvas, SelectionBorder, SitePlanViewport3D);
                        }
                        break;
                }
            }
            catch { }
        }

        private void OutputSitePlanWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Marking every key-up as handled stops it from bubbling further.
            e.Handled = true;
        }

        private bool HasNestedComponent(Component2D component)
        {
            // Only direct children of Canvas content are checked; any other content returns false.
            if (component.Content is Canvas canvas)
            {
                // Check if any of the children of the content is another Component2D
                return canvas.Children.OfType<Component2D>().Any();
            }

            return false;
        }
    }
}
