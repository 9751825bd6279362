/*
 * Switches the rail options area between the standard rail dropdowns (handrail, yam, post spacing,
 * custom posts) and the cap dropdowns (material, profile, height), each a cb/tb pair of controls.
 * CapJYRules and RevertRailOptions swap the whole set, while the other methods show or hide one
 * group without touching the other. Collapsed removes the controls from layout, so the panel
 * closes up around the hidden group.
 */
using System.Windows;

namespace PlayDesigner.UI
{
    public partial class DesignTab : System.Windows.Controls.TabItem
    {
        private void CapJYRules()
        {
            cbHandrail.Visibility = Visibility.Collapsed;
            tbHandrail.Visibility = Visibility.Collapsed;
            cbYam.Visibility = Visibility.Collapsed;
            tbYam.Visibility = Visibility.Collapsed;
            cbPostSpacing.Visibility = Visibility.Collapsed;
            tbPostSpacing.Visibility = Visibility.Collapsed;
            cbCustomPosts.Visibility = Visibility.Collapsed;
            tbCustomPosts.Visibility = Visibility.Collapsed;

            // The cap controls are made visible after the rail controls are removed and before
            // they receive their values.
            cbMaterial.Visibility = Visibility.Visible;
            tbCapMaterial.Visibility = Visibility.Visible;
            cbProfile.Visibility = Visibility.Visible;
            tbColoumnProfile.Visibility = Visibility.Visible;
            cmbHeight.Visibility = Visibility.Visible;
            tbHeightProperties.Visibility = Visibility.Visible;

            // The cap boxes are filled from CapProperties entries 0, 1 and 2, in that order
            // material, profile and height; the cast to string lets a null entry through as null.
            cbMaterial.Text = (string)design.database.CapProperties[0];
            cbProfile.Text = (string)design.database.CapProperties[1];
            cmbHeight.Text = (string)design.database.CapProperties[2];
        }

        private void RevertRailOptions()
        {
            cbHandrail.Visibility = Visibility.Visible;
            tbHandrail.Visibility = Visibility.Visible;
            cbYam.Visibility = Visibility.Visible;
            tbYam.Visibility = Visibility.Visible;
            cbPostSpacing.Visibility = Visibility.Visible;
            tbPostSpacing.Visibility = Visibility.Visible;
            cbCustomPosts.Visibility = Visibility.Visible;
            tbCustomPosts.Visibility = Visibility.Visible;

            cbMaterial.Visibility = Visibility.Collapsed;
            tbCapMaterial.Visibility = Visibility.Collapsed;
            cbProfile.Visibility = Visibility.Collapsed;
            tbColoumnProfile.Visibility = Visibility.Collapsed;
            cmbHeight.Visibility = Visibility.Collapsed;
            tbHeightProperties.Visibility = Visibility.Collapsed;

            // Entries 0 through 6 of database.CapProperties are cleared, seven in all, before the
            // rail dropdown query runs again, so the array must hold at least seven entries.
            for (int i = 0; i < 7; i++)
            {
                database.CapProperties[i] = null;
            }

            this.database.Update(RouletteLibrary.QueryType.RailDropDowns);
        }

        private void CapJYHandRailRules()
        {
            // Only the handrail pair is hidden; yam stays visible and is set to the Profile125
            // text.
            cbHandrail.Visibility = Visibility.Collapsed;
            tbHandrail.Visibility = Visibility.Collapsed;
            cbYam.Text = PlaygroundHelpers.Profile125;
        }

        private void CapJYPOFRailRules()
        {
            // All four rail pairs are hidden, and the cap group is left as it is.
            cbHandrail.Visibility = Visibility.Collapsed;
            tbHandrail.Visibility = Visibility.Collapsed;

            cbYam.Visibility = Visibility.Collapsed;
            tbYam.Visibility = Visibility.Collapsed;

            cbPostSpacing.Visibility = Visibility.Collapsed;
            tbPostSpacing.Visibility = Visibility.Collapsed;

            cbCustomPosts.Visibility = Visibility.Collapsed;
            tbCustomPosts.Visibility = Visibility.Collapsed;
        }

        private void RevertJYPOFRailRules()
        {
            // Shows the four rail pairs again without touching the cap group or CapProperties.
            cbHandrail.Visibility = Visibility.Visible;
            tbHandrail.Visibility = Visibility.Visible;

            cbYam.Visibility = Visibility.Visible;
            tbYam.Visibility = Visibility.Visible;

            cbPostSpacing.Visibility = Visibility.Visible;
            tbPostSpacing.Visibility = Visibility.Visible;

            cbCustomPosts.Visibility = Visibility.Visible;
            tbCustomPosts.Visibility = Visibility.Visible;
        }

        private void RevertCapJYRules()
        {
            // Hides only the cap trio; the rail pairs keep their visibility.
            cbMaterial.Visibility = Visibility.Collapsed;
            tbCapMaterial.Visibility = Visibility.Collapsed;
            cbProfile.Visibility = Visibility.Collapsed;
            tbColoumnProfile.Visibility = Visibility.Collapsed;
            cmbHeight.Visibility = Visibility.Collapsed;
            tbHeightProperties.Visibility = Visibility.Collapsed;
        }

        private void InitializeRailOptionDropDowns()
        {
            // Same result as the rail half of RevertRailOptions, without clearing cap values or
            // requerying.
            cbHandrail.Visibility = Visibility.Visible;
            tbHandrail.Visibility = Visibility.Visible;
            cbYam.Visibility = Visibility.Visible;
            tbYam.Visibility = Visibility.Visible;
            cbPostSpacing.Visibility = Visibility.Visible;
            tbPostSpacing.Visibility = Visibility.Visible;
            cbCustomPosts.Visibility = Visibility.Visible;
            tbCustomPosts.Visibility = Visibility.Visible;
        }

        private void HideRailOptionDropDowns()
        {
            // Same as the rail half of CapJYPOFRailRules.
            cbHandrail.Visibility = Visibility.Collapsed;
            tbHandrail.Visibility = Visibility.Collapsed;
            cbYam.Visibility = Visibility.Collapsed;
            tbYam.Visibility = Visibility.Collapsed;
            cbPostSpacing.Visibility = Visibility.Collapsed;
            tbPostSpacing.Visibility = Visibility.Collapsed;
            cbCustomPosts.Visibility = Visibility.Collapsed;
            tbCustomPosts.Visibility = Visibility.Collapsed;
        }
    }
}
