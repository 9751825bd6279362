using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.UI;


namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        protected override void OnStartup(StartupEventArgs e)
        {
            // PDFsharp 6 loads the Windows fonts only when asked to.
            PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            if (e.Args.Length > 0)
            {
                // The path of a file given on the command line is written to a fixed file under
                // local application data for the designer to pick up.
                string appDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                string imhotepDir = "PlayDesigner";
                string tmpFile = $"{appDataDir}\\{imhotepDir}\\{imhotepDir}.filename";
                if (File.Exists(tmpFile))
                    File.Delete(tmpFile);

                // The file was deleted just above, so append mode starts from an empty file; the
                // folder must already exist.
                using (StreamWriter wf = new StreamWriter(tmpFile, true))
                {
                    if (e.Args.Count() > 1)
                    {
                        string fileNameWithSpaces = string.Empty;
                        foreach (string str in e.Args)
                        {
                            fileNameWithSpaces += str;
                            // Compares by value, so an argument equal to the last one gets no
                            // space after it.
                            if (str != e.Args.Last())
                                fileNameWithSpaces += " ";
                        }
                        wf.Write(fileNameWithSpaces);
                    }
                    else
                        wf.Write(e.Args[0]);
                }
            }
        }
    }
    public class DpiDecorator : Decorator
    {
        public DpiDecorator()
        {

            // Set to true to scale content by the inverse of the device DPI so it keeps physical
            // pixel size.
            bool ADJUST_DPI = false;
            if (ADJUST_DPI)
            {
                this.Loaded += (s, e) => {
                    var dpi = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                    var trans = new ScaleTransform(1 / dpi.M11, 1 / dpi.M22);
                    if (trans.CanFreeze) trans.Freeze();
                    this.LayoutTransform = trans;
                };
            }
        }
    }

}
