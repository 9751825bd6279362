/*
 * Holds fixed data shared by every OutputTab: a private three-value choice of leader style,
 * heading texts for the mount locations and ordinate tables and for a quantity column, and a
 * palette of bright colors. These members carry no behavior and depend on no instance state, so
 * any OutputTab code can read them at any time.
 */
using Microsoft.Win32;
using PlayDesigner.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using SQLTables;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using StringHelper;
using System.Drawing;
using System.Windows.Ink;
using GraphicsHelper;
using System.Windows.Forms;
using HelixToolkit.Wpf;
using Microsoft.Win32.SafeHandles;
using MathHelper;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Being a private nested type, only OutputTab code can name these values; their underlying
        /// integers run 0, 1, 2 in the order declared.
        /// </summary>
        private enum leaderType { SingleLine, DoubleLine, Cancel }
        /// <summary>
        /// These three headings are static but not readonly, so assigning any one of them changes
        /// the text for every OutputTab instance at once.
        /// </summary>
        private static string FT_Title = "MOUNT LOCATIONS TABLE";
        private static string FOT_Title = "MOUNT ORDINATE TABLE";
        private static string Qty_Header = "LOCATIONS";
        /// <summary>
        /// Color is spelled with the System.Windows.Media prefix because System.Drawing, also
        /// imported, has its own Color type. The array holds forty-one entries. Magenta and
        /// Fuchsia, and Cyan and Aqua, share RGB values, so different indexes can yield the same
        /// color. Readonly stops reassigning the field but not replacing elements.
        /// </summary>
        private static readonly System.Windows.Media.Color[] BrightColors = {
            System.Windows.Media.Colors.Pink,
            System.Windows.Media.Colors.Yellow,
            System.Windows.Media.Colors.Red,
            System.Windows.Media.Colors.Blue,
            System.Windows.Media.Colors.Lime,
            System.Windows.Media.Colors.Cyan,
            System.Windows.Media.Colors.Magenta,
            System.Windows.Media.Colors.Orange,
            System.Windows.Media.Colors.Fuchsia,
            System.Windows.Media.Colors.SpringGreen,
            System.Windows.Media.Colors.Gold,
            System.Windows.Media.Colors.Crimson,
            System.Windows.Media.Colors.Violet,
            System.Windows.Media.Colors.Turquoise,
            System.Windows.Media.Colors.HotPink,
            System.Windows.Media.Colors.LawnGreen,
            System.Windows.Media.Colors.Aqua,
            System.Windows.Media.Colors.OrangeRed,
            System.Windows.Media.Colors.MediumSpringGreen,
            System.Windows.Media.Colors.DeepPink,
            System.Windows.Media.Colors.DodgerBlue,
            System.Windows.Media.Colors.Chartreuse,
            System.Windows.Media.Colors.Coral,
            System.Windows.Media.Colors.MediumTurquoise,
            System.Windows.Media.Colors.YellowGreen,
            System.Windows.Media.Colors.Purple,
            System.Windows.Media.Colors.Tomato,
            System.Windows.Media.Colors.Aquamarine,
            System.Windows.Media.Colors.MediumVioletRed,
            System.Windows.Media.Colors.LimeGreen,
            System.Windows.Media.Colors.DeepSkyBlue,
            System.Windows.Media.Colors.Salmon,
            System.Windows.Media.Colors.SkyBlue,
            System.Windows.Media.Colors.PaleVioletRed,
            System.Windows.Media.Colors.GreenYellow,
            System.Windows.Media.Colors.IndianRed,
            System.Windows.Media.Colors.MediumPurple,
            System.Windows.Media.Colors.LightCoral,
            System.Windows.Media.Colors.CadetBlue,
            System.Windows.Media.Colors.DarkTurquoise,
            System.Windows.Media.Colors.Orchid
        };
    }
}
