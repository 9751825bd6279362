using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Designer;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem
    {
        #region ColorByMaterial Methods

        private void PopulateColorPanel()
        {
            foreach (CustomColor cc in design.playDoc.Plan.ColorOverrides.Data)
            {
                design.design.AddFilterColor(cc, ActiveColorsPanel, design);
            }
        }
        #endregion
    }
}
