/*
 * Only loads its XAML-defined content through InitializeComponent and adds no state or event
 * handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ExclamationPoint.xaml
    /// </summary>
    public partial class ExclamationPoint : UserControl
    {
        public ExclamationPoint()
        {
            InitializeComponent();
        }
    }
}
