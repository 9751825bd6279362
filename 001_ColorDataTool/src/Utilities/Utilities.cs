/*
 * Static WPF helpers convert between hex strings, colors and brushes, and start a file as a
 * process, either normally or with the "runas" verb. Parse failures fall back to fixed brushes
 * instead of throwing, and a Win32Exception from a launch becomes a false return.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ColorDataTool.Utilities {
    class Utilities {

        /// <summary>
        /// Any conversion exception is swallowed, so an unparsable string yields black.
        /// </summary>
        public static Brush GetBrushFromHexString(String hexString) {
            try {
                var bc = new BrushConverter();
                return (Brush)bc.ConvertFromString(hexString);
            }
            catch {}
            return Brushes.Black;
        }

        public static string GetHexValueFromBrush(Brush color) {
            // Substring(3) drops the "#" and the two alpha digits of "#AARRGGBB", e.g. "#FF1A2B3C"
            // becomes "#1A2B3C".
            string clr = color.ToString().Substring(3);
            return "#" + clr;
        }

        public static string GetHexValueFromColor(Color color) {
            string clr = color.ToString().Substring(3);
            return "#" + clr;
        }

        public static Brush GetBrushFromColorName(string colorName) {
            // Only seven-character strings with "#", like "#1A2B3C", are parsed; color names and
            // alpha forms return white.
            if (colorName.Contains("#")) {
                if (colorName.Length == 7) {
                    return GetBrushFromHexString(colorName);
                }
            }
            return Brushes.White;
        }

        public static bool RunElevated(String fileName) {

            ProcessStartInfo proc = new ProcessStartInfo();
            // "runas" requests elevation; a declined prompt raises Win32Exception, reported as
            // false.
            proc.Verb = "runas";
            proc.FileName = fileName;

            try {
                Console.WriteLine("Running Elevated: " + fileName);
                Process.Start(proc);
            }
            catch (Win32Exception) {
                return false;
            }

            return true;
        }
        public static bool Run(String fileName) {
            ProcessStartInfo proc = new ProcessStartInfo {
                FileName = fileName
            };
            try {
                Process.Start(proc);
            }
            catch (Win32Exception) {
                return false;
            }
            return true;

        }
    }
}
