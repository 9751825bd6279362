/*
 * A dialog window that exposes a settable integer Result; its constructor only loads the window's
 * XAML-defined content.
 */
using PlayDesigner.Data_Structures;
using System.Windows;

namespace PlayDesigner.UI
{
    public partial class MoveIncrementWindow : Window
    {
        public int Result { get; set; }

        public MoveIncrementWindow(string SystemType)
        {
            InitializeComponent();
        }
    } //End Window Class
} // End namespace
