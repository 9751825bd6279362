using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using PdfSharp.Fonts;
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
            // PDFsharp 6's core build reads fonts only through a font resolver. Its Windows font
            // lookup, turned on here, knows only Arial, Arial Black, Times New Roman, Courier New,
            // Verdana, Lucida Console and Symbol; PdfFontResolver reads the TrueType file the Windows
            // font list names for a face and falls back on that lookup for any other face.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            GlobalFontSettings.FontResolver = new PdfFontResolver();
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
    /// <summary>
    /// Resolves the fonts the PDF pages name, as PDFsharp 1.5 did through the installed fonts: a
    /// face the Windows font list names ("Arial Rounded MT Bold (TrueType)") is read from the
    /// Windows fonts folder; any other takes the nearest of PDFsharp's built-in Windows families:
    /// the one that starts with the family's first word (Arial Rounded MT Bold → Arial), else Arial.
    /// </summary>
    public class PdfFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string faceName = familyName + (isBold ? " Bold" : "") + (isItalic ? " Italic" : "");
            if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts", faceName + " (TrueType)", null) is string file)
                return new FontResolverInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), file));
            return PlatformFontResolver.ResolveTypeface(familyName.Split(' ')[0], isBold, isItalic)
                ?? PlatformFontResolver.ResolveTypeface("Arial", isBold, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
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
