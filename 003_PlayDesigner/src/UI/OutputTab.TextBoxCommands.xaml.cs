/*
 * Runs the batch commands picked from the output tab's text-box command combo box. Most commands
 * work on the QuavivanTextBox labels on OT_DesignPanel: they first clear the selection and purge
 * dev objects, then link each label to its Component2D by matching DependentComponent to
 * Component2D.ID across every canvas from GetAllOutputCanvas. Depending on the command, the linked
 * labels are resized, checked or restored against ComponentDataDictionary text, recolored, or
 * moved to a mate point, outside the component, or onto the component's outline center. Components
 * in the "Decks" and "Fillers" families usually take a different placement path from other
 * families. Separate commands toggle the zone overlays, clear leaders, and briefly highlight
 * leaders, using GetNextBrightColor to give each labelled leader its own color.
 */
using HelixToolkit.Wpf;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using Vector = System.Windows.Vector;
namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Acts only when OT_DesignPanel exists and the sender is a ComboBox. The command is chosen
        /// by the entry's text, so each case string must match the combo entry exactly. Unknown
        /// strings fall through to default and only reset the selection at the end.
        /// </summary>
        private void TextBoxCommandsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (OT_DesignPanel != null && sender is ComboBox txtCb)
            {
                // The entry text is read from the selected index instead of SelectedItem, so the
                // switch below compares plain strings.
                String selectedValue = Utilities.Utilities.GetSelectedValueFromIndex(txtCb, txtCb.SelectedIndex);
                switch (selectedValue)
                {
                    case "Add TextBox":
                        AddTextBox();
                        break;
                    case "Auto-Resize All TextBoxes":
                        {
                            // Answering No skips the whole resize pass, but the combo selection is
                            // still reset below.
                            MessageBoxResult result = MessageBox.Show("Auto-Resize all Component Text Labels?", "Auto-Resize All Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                // Clearing the selection and purging dev objects first is the same
                                // opening step most commands here use. "Remove Rectangles" calls
                                // that same purge on its own.
                                UnselectAllObjects();
                                PurgeAllDevObjects(OT_DesignPanel, true, true);
                                // The labels are gathered into a list first and changed in a
                                // second loop, so the resize and menu calls run outside the
                                // enumeration of the panel's Children.
                                List<QuavivanTextBox> ptbList = new List<QuavivanTextBox>();

                                foreach (UIElement uie in OT_DesignPanel.Children)
                                {
                                    if (uie is QuavivanTextBox ptb)
                                    {
                                        ptbList.Add(ptb);
                                    }
                                }
                                for (int i = 0; i < ptbList.Count; i++)
                                {
                                    QuavivanTextBox ptb_ref = ptbList[i];
                                    ResizeQuavivanTextBox(ptb_ref);
                                    // A fresh ContextMenu is assigned before
                                    // SetQuavivanContextMenu repopulates it, so entries are not
                                    // appended twice to the old menu.
                                    ptb_ref.ContextMenu = new ContextMenu();
                                    SetQuavivanContextMenu(ptb_ref);
                                }
                            }
                        }
                        break;
                    // Re-centres only labels whose linked component is in the "Decks" or "Fillers"
                    // family. Labels linked to any other family are left where they are.
                    case "Reset Deck Text":
                        {
                            UnselectAllObjects();
                            PurgeAllDevObjects(OT_DesignPanel, true, true);
                            foreach (UIElement uie in OT_DesignPanel.Children)
                            {
                                if (uie is QuavivanTextBox ptb)
                                {
                                    // Guid.Empty means the label has no linked component, so it is
                                    // skipped.
                                    if (ptb.DependentComponent != Guid.Empty)
                                    {
                                        // The canvases are fetched again for every linked label,
                                        // so the search costs labels × canvases × children.
                                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    List<string> CorrectMatingFamilyTypes = new List<string>() { "Decks", "Fillers" };
                                                    // The family test is exact and case-sensitive
                                                    // through List.Contains. If several children share
                                                    // the ID, PositionTextToMateCenter runs once for
                                                    // each of them.
                                                    if (obj is Component2D comp2d && (CorrectMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                                    {
                                                        PositionTextToMateCenter(comp2d, ptb);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Pairs each linked label with its non-deck, non-filler component, then turns
                    // the label red when its text differs from the expected TopViewText. Matching
                    // labels are not recolored, so red from an earlier run stays until "Reset Text
                    // Color" runs.
                    case "Verify TopViewText":
                        {
                            UnselectAllObjects();
                            PurgeAllDevObjects(OT_DesignPanel, true, true);
                            List<(QuavivanTextBox, Component2D)> ptbAndComp = new List<(QuavivanTextBox, Component2D)>();
                            foreach (UIElement uie in OT_DesignPanel.Children)
                            {
                                if (uie is QuavivanTextBox ptb)
                                {
                                    if (ptb.DependentComponent != Guid.Empty)
                                    {
                                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    List<string> WrongMatingFamilyTypes = new List<string>() { "Decks", "Fillers" };
                                                    if (obj is Component2D comp2d && !(WrongMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                                    {
                                                        ptbAndComp.Add((ptb, comp2d));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            for (int i = 0; i < ptbAndComp.Count; i++)
                            {
                                var ptbDat = ptbAndComp[i].Item1;
                                var compDat = ptbAndComp[i].Item2;
                                string actualText = "";
                                // The expected text comes from the component-data entry keyed by
                                // the component's FileName, not from the label itself.
                                string ptbText = ComponentDataDictionary.Instance[compDat.FileName].TopViewText;
                                // "Disc Climber" text is prefixed with the component's design
                                // height and an inch mark. For example, DesignHeight 48 gives `48"
                                // Disc Climber`. Every other value is used unchanged.
                                if (ptbText == "Disc Climber")
                                {
                                    actualText = $"{compDat.DesignHeight + "\""} {ptbText}";
                                }
                                else
                                    actualText = ptbText;
                                // Both sides are trimmed, so leading or trailing spaces don't
                                // count as a mismatch. The comparison is still case-sensitive.
                                if (ptbDat.Text.Trim() != actualText.Trim()) ptbDat.Foreground = Brushes.Red;
                            }
                        }
                        break;
                    // Uses the same pairing as "Verify TopViewText", so exactly the labels that
                    // verify can turn red are set back to black. Labels linked to decks or fillers
                    // keep their current color.
                    case "Reset Text Color":
                        {
                            UnselectAllObjects();
                            PurgeAllDevObjects(OT_DesignPanel, true, true);
                            List<(QuavivanTextBox, Component2D)> ptbAndComp = new List<(QuavivanTextBox, Component2D)>();
                            foreach (UIElement uie in OT_DesignPanel.Children)
                            {
                                if (uie is QuavivanTextBox ptb)
                                {
                                    if (ptb.DependentComponent != Guid.Empty)
                                    {
                                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    List<string> WrongMatingFamilyTypes = new List<string>() { "Decks", "Fillers" };
                                                    if (obj is Component2D comp2d && !(WrongMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                                    {
                                                        ptbAndComp.Add((ptb, comp2d));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            for (int i = 0; i < ptbAndComp.Count; i++)
                            {
                                var ptbDat = ptbAndComp[i].Item1;
                                var compDat = ptbAndComp[i].Item2;

                                ptbDat.Foreground = Brushes.Black;
                            }
                        }
                        break;
                    // Overwrites each linked non-deck, non-filler label with the expected
                    // TopViewText, built the same way as in the verify command. Any manual edits
                    // to those labels are lost.
                    case "Restore TopViewText":
                        {
                            UnselectAllObjects();
                            PurgeAllDevObjects(OT_DesignPanel, true, true);
                            List<(QuavivanTextBox, Component2D)> ptbAndComp = new List<(QuavivanTextBox, Component2D)>();
                            foreach (UIElement uie in OT_DesignPanel.Children)
                            {
                                if (uie is QuavivanTextBox ptb)
                                {
                                    if (ptb.DependentComponent != Guid.Empty)
                                    {
                                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    List<string> WrongMatingFamilyTypes = new List<string>() { "Decks", "Fillers" };
                                                    if (obj is Component2D comp2d && !(WrongMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                                    {
                                                        ptbAndComp.Add((ptb, comp2d));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            for (int i = 0; i < ptbAndComp.Count; i++)
                            {
                                var ptbDat = ptbAndComp[i].Item1;
                                var compDat = ptbAndComp[i].Item2;
                                string actualText = "";
                                string ptbText = ComponentDataDictionary.Instance[compDat.FileName].TopViewText;
                                if (ptbText == "Disc Climber")
                                {
                                    actualText = $"{compDat.DesignHeight + "\""} {ptbText}";
                                }
                                else
                                    actualText = ptbText;
                                ptbDat.Text = actualText;

                                // The resize happens after the new text is written so the box fits
                                // that text. The context menu is then rebuilt on a fresh
                                // ContextMenu, as in the auto-resize command.
                                ResizeQuavivanTextBox(ptbDat);
                                ptbDat.ContextMenu = new ContextMenu();
                                SetQuavivanContextMenu(ptbDat);
                            }
                        }
                        break;
                    // For each linked label, this first marks the roof with the largest X position
                    // as "RIGHT". It then places the label outside its component, or at the mate
                    // center for decks and fillers. The false argument is what separates this from
                    // the Dev variant.
                    case "Auto-Position Text":
                        {
                            UnselectAllObjects();
                            PurgeAllDevObjects(OT_DesignPanel, true, true);
                            foreach (UIElement uie in OT_DesignPanel.Children)
                            {
                                if (uie is QuavivanTextBox ptb)
                                {
                                    if (ptb.DependentComponent != Guid.Empty)
                                    {
                                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);

                                        //// Roof text will always go inside (to the right)
                                        //// So identify all roofs on layout, record their position to the zero point, and identify whichever roof is the furthest away
                                        //// from the zero point, then set its ExportDescription to "Right", rest the default ExportDescription
                                        Dictionary<double, Component2D> roofDict = new Dictionary<double, Component2D>();
                                        // The roof dictionary is rebuilt for every linked label,
                                        // so the roof marking repeats once per label. When no
                                        // label has a dependent component, no roof is marked.
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    // Roofs are found by a case-insensitive substring
                                                    // test on "ROOFS", unlike the exact family match
                                                    // used for decks and fillers.
                                                    if (obj is Component2D comp2d && comp2d.Family.ToUpper().Contains("ROOFS"))
                                                    {
                                                        // Roofs that share an X position keep only the first
                                                        // one found.
                                                        if (!roofDict.ContainsKey(comp2d.Position.X))
                                                            roofDict.Add(comp2d.Position.X, comp2d);
                                                    }
                                                }
                                            }
                                        }
                                        // Determine Right Roof from dictionary
                                        double maxPos = 0;
                                        // maxPos starts at 0, so only a roof with a positive X can
                                        // win. For example, roofs at X=120 and X=480 mark the one
                                        // at 480. If every roof has X ≤ 0, only a roof exactly at
                                        // 0 is marked.
                                        foreach (var kvp in roofDict)
                                        {
                                            if (kvp.Key > maxPos)
                                                maxPos = kvp.Key;
                                        }
                                        // Only the winning roof's ExportDescription is set here;
                                        // the other roofs keep whatever value they already had.
                                        if (roofDict.ContainsKey(maxPos))
                                            roofDict[maxPos].ExportDescription = "RIGHT";

                                        // Then do auto position stuff
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    List<string> correctMatingFamilyTypes = new List<string>() { "Decks", "Fillers" };
                                                    // Components outside "Decks" and "Fillers" get
                                                    // outside placement. The else-if branch below sends
                                                    // the same label to the mate center when its
                                                    // component is a deck or filler.
                                                    if (obj is Component2D comp2d && !(correctMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                                    {
                                                        PositionTextOutsideComponent(comp2d, ptb, false);
                                                    }
                                                    else if (obj is Component2D comp2d2 && (correctMatingFamilyTypes.Contains(comp2d2.Family)) && comp2d2.ID == ptb.DependentComponent)
                                                    {
                                                        PositionTextToMateCenter(comp2d2, ptb);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Same steps as "Auto-Position Text", except that true is passed to
                    // PositionTextOutsideComponent.
                    case "Auto-Position Text (Dev)":
                        {
                            UnselectAllObjects();
                            PurgeAllDevObjects(OT_DesignPanel, true, true);
                            foreach (UIElement uie in OT_DesignPanel.Children)
                            {
                                if (uie is QuavivanTextBox ptb)
                                {
                                    if (ptb.DependentComponent != Guid.Empty)
                                    {
                                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);

                                        //// Roof text will always go inside (to the right)
                                        //// So identify all roofs on layout, record their position to the zero point, and identify whichever roof is the furthest away
                                        //// from the zero point, then set its ExportDescription to "Right", rest the default ExportDescription
                                        Dictionary<double, Component2D> roofDict = new Dictionary<double, Component2D>();
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    if (obj is Component2D comp2d && comp2d.Family.ToUpper().Contains("ROOFS"))
                                                    {
                                                        if (!roofDict.ContainsKey(comp2d.Position.X))
                                                            roofDict.Add(comp2d.Position.X, comp2d);
                                                    }
                                                }
                                            }
                                        }
                                        // Determine Right Roof from dictionary
                                        double maxPos = 0;
                                        foreach (var kvp in roofDict)
                                        {
                                            if (kvp.Key > maxPos)
                                                maxPos = kvp.Key;
                                        }
                                        if (roofDict.ContainsKey(maxPos))
                                            roofDict[maxPos].ExportDescription = "RIGHT";

                                        // Then do auto position stuff
                                        foreach (Canvas c in outputPanelCanvas)
                                        {
                                            if (c.Children.Count > 0)
                                            {
                                                foreach (object obj in c.Children)
                                                {
                                                    List<string> correctMatingFamilyTypes = new List<string>() { "Decks", "Fillers" };
                                                    if (obj is Component2D comp2d && !(correctMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                                    {
                                                        // Passing true here is the only difference from the
                                                        // non-Dev command.
                                                        PositionTextOutsideComponent(comp2d, ptb, true);
                                                    }
                                                    else if (obj is Component2D comp2d2 && (correctMatingFamilyTypes.Contains(comp2d2.Family)) && comp2d2.ID == ptb.DependentComponent)
                                                    {
                                                        PositionTextToMateCenter(comp2d2, ptb);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "Reset Text to MatePoints":
                        // Delegates to the public batch method, which runs its own unselect and
                        // purge step.
                        PositionTextToMatePointLocations();
                        break;
                    case "Reset Text to Component":
                        // Delegates to the public method, which also draws the outline rectangles
                        // for each matched component.
                        PositionTextToComponentCenter();
                        break;
                    case "Toggle ASTM UseZone":
                        // The three overlay flags live on the tab. Each toggle flips one flag and
                        // passes all three to ShowZone, so the other overlays keep their current
                        // state.
                        _ShowingASTM = !_ShowingASTM;
                        ShowZone(_ShowingASTM, _ShowingCSA, _ShowGuide);
                        break;
                    case "Toggle CSA UseZone":
                        _ShowingCSA = !_ShowingCSA;
                        ShowZone(_ShowingASTM, _ShowingCSA, _ShowGuide);
                        break;
                    case "Toggle Guide Layer":
                        _ShowGuide = !_ShowGuide;
                        ShowZone(_ShowingASTM, _ShowingCSA, _ShowGuide);
                        break;
                    case "Clear All Leaders":
                        ClearAllLeaders();
                        break;
                    case "Identify Leaders":
                        IdentifyLeaders();
                        break;
                    case "Remove Rectangles":
                        // Only purges dev objects; unlike the other commands, it does not clear
                        // the selection first.
                        PurgeAllDevObjects(OT_DesignPanel, true, true);
                        break;
                    default:
                        break;
                }

                // The handler is detached while SelectedIndex is set to -1 so the reset does not
                // re-enter this method. It is then re-attached so the next pick fires again.
                // Clearing the selection lets the same command be chosen twice in a row.
                txtCb.SelectionChanged -= TextBoxCommandsCb_SelectionChanged;
                txtCb.SelectedIndex = -1;
                txtCb.SelectionChanged += TextBoxCommandsCb_SelectionChanged;
            }
        }
        /// <summary>
        /// Makes two passes over the panel. The first counts labels that carry a leader arrow. The
        /// second collects those labels and their arrow paths, then gives each label and its paths
        /// a matching colored glow. A modal message box holds the glow on screen until OK is
        /// pressed, after which all effects are set to null. Any exception ends the command quietly
        /// through the outer catch.
        /// </summary>
        private void IdentifyLeaders()
        {
            try
            {
                // check to see if any leaders exist
                int numLeaders = 0; // Increment when Leaders are found; if 0 at the end then don't run glow leaders
                foreach (UIElement u in OT_DesignPanel.Children)
                {
                    // if the element is a textbox...
                    if (u is QuavivanTextBox)
                    {
                        // ...cast to a quavivan textbox, then take the leader information
                        QuavivanTextBox temp = u as QuavivanTextBox; 
                        
                        // An exception while reading one label's leader resets the count to 0.
                        // Labels checked after it can still raise the count again.
                        try
                        {
                            // if the leader doesn't equal the generic, it could be a leader element. So, if it totally doesn't equal the generic then we've found a leader element
                            if(temp.Leader != new LeaderInformation() && temp.Leader != null && temp.Leader.Arrow != null)
                            {
                                numLeaders += 1;
                            }
                        }
                        catch
                        {
                            // An Arrow is not an arrow, so reset the number of found leaders
                            numLeaders = 0;
                        }
                    }
                }

                // if there are leaders identified
                if(numLeaders > 0)
                {
                    // a list to hold the leader paths
                    List<System.Windows.Shapes.Path> leaderPath = new List<System.Windows.Shapes.Path>();

                    // the quavivan textboxes that are being given leaders
                    List<QuavivanTextBox> PTBToGlow = new List<QuavivanTextBox>();
                    
                    // Set up colors to glow
                    System.Windows.Media.Color lightPink = System.Windows.Media.Colors.Pink; 

                    // This pass repeats the leader test from the count pass, this time keeping the
                    // paths and labels it finds.
                    foreach (UIElement u in OT_DesignPanel.Children)
                    {
                        if(u is QuavivanTextBox)
                        {
                            QuavivanTextBox temp = u as QuavivanTextBox; //same as above

                            // if a leader element
                            if (temp.Leader != new LeaderInformation() && temp.Leader != null && temp.Leader.Arrow != null)
                            {
                                // collect the paths that make up the arrow of the leader
                                foreach (System.Windows.Shapes.Path p in temp.Leader.Arrow)
                                {
                                    // Paths from every label go into one shared list; the loop
                                    // below picks out each label's own paths again.
                                    leaderPath.Add(p);
                                }

                                // remember the textbox so it glows as well
                                PTBToGlow.Add(temp);
                            }
                        }
                    }

                    // This block is for showing all the identified colors
                    if (PTBToGlow.Count > 0)
                    {
                        // The color is advanced before it is first used, so Pink itself is never
                        // applied. If Pink is not in BrightColors, the first label gets
                        // BrightColors[0], the second BrightColors[1], and so on.
                        for (int i = 0; i < PTBToGlow.Count; i++)
                        {
                            // new path color for each textbox
                            lightPink = GetNextBrightColor(lightPink);

                            // for each path that is attached to that textbox
                            foreach (var path in leaderPath.Where(p => PTBToGlow[i].Leader.Arrow.Contains(p)))
                            {
                                // ShadowDepth 0 centres the shadow on the element, which makes a
                                // halo rather than an offset shadow. BlurRadius 4 keeps the halo
                                // tight.
                                DropShadowEffect glowPath = new DropShadowEffect
                                {
                                    ShadowDepth = 0,
                                    Color = lightPink,
                                    BlurRadius = 4,
                                    Opacity = 1
                                };

                                path.Effect = glowPath;
                            }

                            // glow the textbox itself
                            DropShadowEffect glowText = new DropShadowEffect
                            {
                                ShadowDepth = 0,
                                Color = lightPink,
                                BlurRadius = 4,
                                Opacity = 1
                            };

                            // A label and its arrow paths share the same color, so each leader can
                            // be matched to its text.
                            PTBToGlow[i].Effect = glowText;
                        }

                        // MessageBox.Show is modal and blocks until OK is pressed, which keeps the
                        // glow visible until then.
                        MessageBox.Show("Press Ok to remove glow", "Identify Leaders", MessageBoxButton.OK);

                        // once the button is pressed we then know the user has seen what they need and we can turn off the effects, putting everything back to safe
                        // reset the leader's effects
                        foreach (System.Windows.Shapes.Path p in leaderPath)
                        {
                            // Setting Effect to null also removes any effect a path had before
                            // this command ran.
                            p.Effect = null;
                        }

                        // reset the textbox's effects
                        foreach (var t in PTBToGlow)
                        {
                            t.Effect = null;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Steps cyclically through BrightColors. Array.IndexOf compares colors by value. A color
        /// not in the array restarts at BrightColors[0], and the modulo wraps the last entry back
        /// to the first; with 5 colors, index 4 gives (4+1)%5 = 0.
        /// </summary>
        public static System.Windows.Media.Color GetNextBrightColor(System.Windows.Media.Color currentColor)
        {
            int currentIndex = Array.IndexOf(BrightColors, currentColor);
            if (currentIndex == -1)
            {
                // Fall back to the first bright color when the current color is not in the list
                return BrightColors[0];
            }

            int nextIndex = (currentIndex + 1) % BrightColors.Length;
            return BrightColors[nextIndex];
        }

        /// <summary>
        /// Centres every linked label on its component's mate point. Only "Fillers" is excluded, so
        /// decks and all other families are included, unlike "Reset Deck Text", which handles only
        /// decks and fillers.
        /// </summary>
        public void PositionTextToMatePointLocations()
        {
            UnselectAllObjects();
            PurgeAllDevObjects(OT_DesignPanel, true, true);
            foreach (UIElement uie in OT_DesignPanel.Children)
            {
                if (uie is QuavivanTextBox ptb)
                {
                    if (ptb.DependentComponent != Guid.Empty)
                    {
                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);
                        foreach (Canvas c in outputPanelCanvas)
                        {
                            if (c.Children.Count > 0)
                            {
                                foreach (object obj in c.Children)
                                {
                                    // This exclusion list differs from the ones the combo commands
                                    // use, which exclude both "Decks" and "Fillers".
                                    List<string> CorrectMatingFamilyTypes = new List<string>() { "Fillers" };
                                    if (obj is Component2D comp2d && !(CorrectMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                    {
                                        PositionTextToMateCenter(comp2d, ptb);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-label version of the batch method. It does not unselect or purge, and it returns
        /// after the first matching component. A label without a dependent component is left
        /// untouched.
        /// </summary>
        public void PositionTextToMatePointLocation(QuavivanTextBox ptb)
        {
            if (ptb.DependentComponent != Guid.Empty)
            {
                IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);
                foreach (Canvas c in outputPanelCanvas)
                {
                    if (c.Children.Count > 0)
                    {
                        foreach (object obj in c.Children)
                        {
                            List<string> CorrectMatingFamilyTypes = new List<string>() { "Fillers" };
                            if (obj is Component2D comp2d && !(CorrectMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                            {
                                PositionTextToMateCenter(comp2d, ptb);
                                // Returning here stops the search, so a duplicated ID moves the
                                // label only once.
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For every linked label whose component is neither a deck nor a filler, this measures the
        /// component's "OUTLINE" path and draws a turquoise rectangle around its bounds. When the
        /// component and label share the same PanelControl2D, it centres the label on the outline's
        /// middle. The crosshair is drawn only in dev mode.
        /// </summary>
        public void PositionTextToComponentCenter()
        {
            // DEV only
            bool isDev = PDU.Instance.Dev || PDU.Instance.User_Name == "Dev.User";
            UnselectAllObjects();
            PurgeAllDevObjects(OT_DesignPanel, true, true);
            foreach (UIElement uie in OT_DesignPanel.Children)
            {
                if (uie is QuavivanTextBox ptb)
                {
                    if (ptb.DependentComponent != Guid.Empty)
                    {
                        IEnumerable<Canvas> outputPanelCanvas = GetAllOutputCanvas(OT_DesignPanel);
                        foreach (Canvas c in outputPanelCanvas)
                        {
                            if (c.Children.Count > 0)
                            {
                                foreach (object obj in c.Children)
                                {
                                    List<string> CorrectMatingFamilyTypes = new List<string>() { "Fillers", "Decks" };
                                    if (obj is Component2D comp2d && !(CorrectMatingFamilyTypes.Contains(comp2d.Family)) && comp2d.ID == ptb.DependentComponent)
                                    {

                                        // outlinePath is measured only when it exists; a component
                                        // without an OUTLINE path is skipped by the check below.
                                        Path outlinePath = GetBoundingPathFromComponent2D(comp2d, "OUTLINE");
                                        Label comp2dLbl = GetLabelFromComponent2D(comp2d);
                                        // The null-conditional Measure and Arrange give the path a
                                        // layout pass at its own desired size before its bounds
                                        // are read, and do nothing when no outline was found.
                                        outlinePath?.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                        outlinePath?.Arrange(new Rect(outlinePath.DesiredSize));
                                        bool? giveRotation = false;

                                        foreach (string s in comp2d.MatesWith.Keys)
                                        {
                                            if (s.ToUpper().Contains("POSTS") || comp2d.Family.ToUpper().Contains("SITE FURNISHINGS"))
                                            {
                                                giveRotation = true;
                                            }
                                        }

                                        if (outlinePath != null)
                                        {
                                            // Get actual size (bounds)
                                            Rect realSize = VisualTreeHelper.GetDescendantBounds(outlinePath);
                                            double actW = realSize.Width;
                                            double actH = realSize.Height;

                                            // Get init data
                                            double left = realSize.Left;
                                            double top = realSize.Top;
                                            double bottom = realSize.Bottom;

                                            // First get location of object
                                            realSize.Offset(-left, -top);

                                            // Draw the bounds
                                            Brush color = Brushes.MediumTurquoise;
                                            // The rectangle has the outline's size and is placed
                                            // at the saved corner through the Canvas attached
                                            // properties.
                                            System.Windows.Shapes.Rectangle b = DrawRectangleInComp2D(actW, actH, color, comp2d);

                                            // Place the new rectangle:
                                            Canvas.SetLeft(b, left);
                                            Canvas.SetTop(b, top);

                                            // Now place the crosshair...
                                            Point realPos = new Point(left + actW / 2, top + actH / 2);
                                            if (isDev)
                                                DrawCrosshairInComp2D(realPos, 10, color, .5, comp2d);

                                            // The label moves only when the component's parent
                                            // canvas belongs to the same PanelControl2D as the
                                            // label. Otherwise only the rectangle is drawn.
                                            if (comp2d.Parent is Canvas can && can.Parent is PanelControl2D pC2 && ptb.Parent is PanelControl2D ppC2 && pC2 == ppC2)
                                            {
                                                if (outlinePath != null)
                                                {
                                                    // After the Offset these two values are both 0, so
                                                    // the log line shows the shifted rectangle's corner,
                                                    // not the original one.
                                                    double width = realSize.Left;
                                                    double height = realSize.Top;
                                                    Console.WriteLine($"Component: {comp2d}, Bounds: {realSize}, Width: {actW}, Height: {actH}\n" +
                                                        $"Left: {width}, Top: {height}");
                                                    bool? traverses = false;
                                                    // Traverses are matched by exact, case-insensitive
                                                    // equality on the family name.
                                                    if (comp2d.Family.ToUpper() == "TRAVERSES")
                                                        traverses = true;

                                                    if (traverses == true)
                                                    {
                                                        Canvas controlCanvas = null;
                                                        // A traverse whose Content is not a Canvas has that
                                                        // content replaced by a new Canvas, so the rectangle
                                                        // has somewhere to go.
                                                        if (comp2d.Content is Canvas testCanvas)
                                                        {
                                                            controlCanvas = testCanvas;
                                                        }
                                                        else
                                                        {
                                                            controlCanvas = new Canvas();
                                                            comp2d.Content = controlCanvas;
                                                        }
                                                        controlCanvas.Children.Add(b);
                                                    }

                                                    // Center alignment is applied before the move, so
                                                    // the text sits centred inside the box that the
                                                    // offset below centres.
                                                    UpdatePTBHorizAlignment(ptb, HorizontalAlignment.Center);
                                                    // GetRelativeMatePoint converts the component-space
                                                    // center into the panel's coordinates, where the
                                                    // label is positioned.
                                                    Point ptbNew = GetRelativeMatePoint(pC2, comp2d, realPos);

                                                    // Now, adjust for ptb size
                                                    ptbNew = new Point(ptbNew.X - ptb.ActualWidth / 2, ptbNew.Y - ptb.ActualHeight / 2);
                                                    // MoveTo receives the top-left corner. With a point
                                                    // at (300, 200) and a 80×20 label, the corner is
                                                    // (300−40, 200−10) = (260, 190), which puts the
                                                    // label's center on the point.
                                                    ptb.MoveTo(ptbNew.X, ptbNew.Y);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }
    }
}
