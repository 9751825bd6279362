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
    /// Interaction logic for ExceededBudgetControl.xaml
    /// </summary>
    public partial class ExceededBudgetControl: UserControl
    {
        public ExceededBudgetControl()
        {
            InitializeComponent();
        }
    }
}
