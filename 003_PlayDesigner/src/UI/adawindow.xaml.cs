/*
 * Code-behind for a WPF window whose constructor only loads its XAML content; the static Windows
 * Forms timer is created once and shared by every instance.
 */
using HtmlAgilityPack;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PlayDesigner.Data_Structures;


namespace PlayDesigner.UI
{
    public partial class ADAWindow : Window
    {
        static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();

        public ADAWindow()
        {
            InitializeComponent();
        }
    }
}
