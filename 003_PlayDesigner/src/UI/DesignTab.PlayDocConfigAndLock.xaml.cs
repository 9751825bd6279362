/*
 * Connects two numeric settings controls to the document's redraw settings and handles the design
 * lock button. Once RediscoverConfigForChildren has attached the handlers, a change in either
 * control writes the cage transparency (and, for the reset control, the font size) into
 * playDoc.Redraw and repaints every 3D part. The lock handler flips the scene plan lock, rewrites
 * the button's text and styling to match, and saves the document to the server.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Designer;

namespace PlayDesigner.UI
{
    public partial class DesignTab : System.Windows.Controls.TabItem
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Already on the UI")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Removing delegate")]
        private void RediscoverConfigForChildren()
        {
            // The value is read before the handlers are attached and written back after, so any
            // change notification raised by that write reaches NumRedrawConfig_ValueChanged;
            // CageTransp is also set directly so the transparency matches the control either way.
            decimal tempv = numRedrawConfig.Value;
            numRedrawConfig.OnValueChangedByCode += NumRedrawConfig_ValueChanged;
            numResetConfig.OnValueChanged += NumResetConfig_ValueChanged;
            numRedrawConfig.Value = tempv;
            design.playDoc.Redraw.CageTransp = (double)tempv;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Irritating and let user keep working")]
        private void HandleLockButtonClick(string removeSuffix, Button btn)
        {
            var user = design.playDoc.ProjectUser;
            // Without a project user the button shows X, and nothing in the plan is changed or
            // saved.
            if (user == null) { btn.Content = "X"; return; }

            design.playDoc.ScenePlan.ReviewLockDate = System.DateTime.Now.ToString(CultureInfo.CurrentCulture);
            design.playDoc.ScenePlan.OldId = user.Id;
            // Any value other than the exact text Yes, including null, becomes Yes, so an unset
            // lock state locks on the first click.
            design.playDoc.ScenePlan.IsLocked = design.playDoc.ScenePlan.IsLocked != "Yes" ? "Yes" : "No";
            if (design.playDoc != null) DesignTab.ValidateDesignerContractRequest(design.playDoc);
            design.playDoc.DesignDtabTabLocked = design.playDoc.ScenePlan.IsLocked == "Yes";
            var timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");

            // The suffix is removed only when the content ends with the suffix;
            // otherwise the suffix is appended.
            if (btn.Content is string content && content.EndsWith(removeSuffix, System.StringComparison.OrdinalIgnoreCase))
            {
                // Example with removeSuffix " *": content "Lock *" becomes "Lock" in plain black,
                // while "Lock" goes to the else branch and becomes "Lock *" in dark red. The
                // switch below sees the content after this step.
                btn.Content = content.Substring(0, content.Length - removeSuffix.Length);
                btn.Foreground = Brushes.Black;
                btn.FontWeight = FontWeights.Normal;
            }
            else
            {
                btn.Content = string.Concat(btn.Content, removeSuffix);
                btn.Foreground = Brushes.DarkRed;
                btn.FontWeight = FontWeights.DemiBold;
            }
            switch (btn.Content)
            {
                case "X": user.Id = design.playDoc.ScenePlan.OldId; btn.Foreground = Brushes.Red; btn.FontWeight = FontWeights.Bold; break;
                // Split(' ')[0] keeps the text before the first space of the stored lock time,
                // which is the date part for cultures that write the date first.
                case "Lock": btn.Content = string.Concat(PlayDesigner.PlaydoctorStrings.DesignLockedBy, user.FirstName, " ", user.LastName, " - ", design.playDoc.ScenePlan.ReviewLockDate.Split(' ')[0]); btn.Width = 330; break;
                case string lockedContent when lockedContent.Contains(PlayDesigner.PlaydoctorStrings.DesignLockedBy):
                    btn.Content = "Lock";
                    btn.Width = 50;
                    break;
            }
            // Styling follows the stored lock state, not the button text: a locked design dims the
            // button to 0.4 opacity with an orange-red border.
            btn.Opacity = design.playDoc.ScenePlan.IsLocked == "Yes" ? .4 : 1;
            btn.BorderBrush = design.playDoc.ScenePlan.IsLocked == "Yes" ? Brushes.OrangeRed : Brushes.LightGreen;
            // These three plan settings are copied from THISDOC into playDoc just before saving,
            // so the uploaded document carries them.
            design.playDoc.ScenePlan.Zones2015 = design.THISDOC.ScenePlan.Zones2015;
            design.playDoc.ScenePlan.RecyclePlastic = design.THISDOC.ScenePlan.RecyclePlastic;
            design.playDoc.ScenePlan.CompleteHandrail = design.THISDOC.ScenePlan.CompleteHandrail;

            // A failed save only shows a message; the lock state and button changes made above
            // stay in memory.
            try { design.playDoc.SaveToServer("Lock Design"); }
            catch { MessageBoxResult result = MessageBox.Show(PlayDesigner.PlaydoctorStrings.DesignLockError, PlayDesigner.PlaydoctorStrings.System, MessageBoxButton.OK); }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "The intended behavior is to be moved into the tab")]
        private void NumRedrawConfig_ValueChanged(object sender, OnValueChangedEventArgs e)
        {
            // The decimal control value is cast to double for CageTransp, and every 3D part is
            // then redrawn to show it.
            design.playDoc.Redraw.CageTransp = (double)numRedrawConfig.Value;
            design.RedrawAllParts3D();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "The intended behavior is to be moved into the tab")]
        private void NumResetConfig_ValueChanged(object sender, OnValueChangedEventArgs e)
        {
            // A reset writes the reset value and the font size into the redraw settings, mirrors
            // the reset value into numRedrawConfig, gives every part's shadow a fixed 0.3 opacity,
            // and redraws once at the end.
            design.playDoc.Redraw.CageTransp = (double)numResetConfig.Value;
            design.playDoc.Redraw.FontSize = (double)numFontSizeConfig.Value;
            numRedrawConfig.Value = numResetConfig.Value;
            foreach (var item in design.playDoc.ScenePlan.GetParts())
            {
                item.mShadow.Opacity = 0.3;
            }

            design.RedrawAllParts3D();
        }
    }
}
