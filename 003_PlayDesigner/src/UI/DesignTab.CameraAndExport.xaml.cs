/*
 * Handles a design tab's library filtering, menu and toolbar clicks, ray tracer export and render
 * settings, OBJ export, the pricing refresh, and switching the 3D viewport between perspective and
 * orthographic cameras. LibraryFilterTest runs a chain of checks on a library item and rejects it
 * at the first one that fails: price cap, search text, mounting type, deck height, then
 * organization and standard. The override menu and the pricing refresh run the same cleanup steps
 * on a structure, skipping each step whose key is already in FunctionCalls, and then run
 * ExecuteFunctionCalls. The camera switches swap the view list between _SavedPerspViews and
 * _SavedOrthoViews, so each mode keeps its own views across switches, and btnCameraMode.Tag
 * records which mode is active.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Printing;
using System.Printing.Interop;
using System.Windows.Interop;

using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media.TextFormatting;
using System.IO.MemoryMappedFiles;
using Newtonsoft.Json;
using HelixToolkit.Wpf;

using Microsoft.Win32;

using Amazon.S3;


using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesigner.UI.RayTracing;
using PlayDesigner.UI.Automation;

using System.Diagnostics;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : System.Windows.Controls.TabItem, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Splits the search text on spaces, commas, periods, colons, tabs and hyphens, and
        /// requires every resulting word to occur in the description, ignoring case. For example,
        /// "slide 8" matches "8 FT SLIDE" because both "SLIDE" and "8" occur in it.
        /// </summary>
        private bool LibraryFilterContains(string text, string description)
        {
            char[] delimiters = new char[] { ' ', ',', '.', ':', '\t', '-' };
            string[] texts = text.ToUpper().Split(delimiters);
            foreach(string s in texts)
            {
                // Contains is a substring test, so "SLIDE" also matches "SLIDES". An empty token
                // produced by two delimiters in a row always matches, so doubled spaces never
                // reject a component.
                if (!description.ToUpper().Contains(s))
                    return false;
            }
            // Reached when every token was found, which includes an empty search text, because
            // splitting it yields one empty token.
            return true;
        }

        /// <summary>
        /// Passes when the organization combo shows "Any". Otherwise the component's CompOrg must
        /// contain the chosen text, and only then is the standard combo checked the same way
        /// against CompStd. The standard choice is therefore ignored while the organization is
        /// "Any".
        /// </summary>
        private bool TestCompOrg(ComponentData componentData)
        {
            if (cbCompOrg.Text != "Any")
            {
                if (!componentData.CompOrg.Contains(cbCompOrg.Text))
                    return false;

                if (cbCompStd.Text != "Any")
                {
                    if (!componentData.CompStd.Contains(cbCompStd.Text))
                        return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Decides whether a library tree item passes the filter. Only items whose Tag is a
        /// ComponentData can pass; any other item, such as a category node, returns false. Each
        /// failing check returns false at once, so the later checks only run for components that
        /// passed the earlier ones.
        /// </summary>
        private bool LibraryFilterTest(TreeViewItem tvi)
        {
            ComponentData componentData = tvi.Tag as ComponentData;

            if (componentData != null)
            {
                // Price Filter Logic
                if (PriceFilterTb.Text != string.Empty && PriceFilterTb.Text != "0")
                {
                    // TryParse leaves priceFilter at 0 for text that is not a number, and that
                    // sends control to the else branch, which clears the box.
                    double priceFilter = 0;
                    double.TryParse(PriceFilterTb.Text, out priceFilter);
                    // Only a positive cap filters anything; zero, negative or unparsable entries
                    // clear the textbox instead. Example: with a cap of 500, a part priced 650 is
                    // rejected and one priced exactly 500 passes.
                    if (priceFilter > 0)
                    {
                        double price = DesignTabFunctions.GetPriceForPart(componentData.Partnumber);
                        if (price > priceFilter)
                            return false;
                    }
                    else PriceFilterTb.Text = string.Empty;
                }

                // A component matches when all search words occur in its description, when the
                // whole search text is a substring of its part number, or when the text equals its
                // file name exactly, all ignoring case. An empty search box matches every
                // component through the first two tests.
                if (LibraryFilterContains(tbLibraryFilterText.Text, componentData.Description) ||
                    componentData.Partnumber.ToUpper().Contains(tbLibraryFilterText.Text.ToUpper()) ||
                    componentData.FileName.ToUpper() == tbLibraryFilterText.Text.ToUpper())
                {
                    // The button text selects the mounting filter. "S/M" accepts any mounting type
                    // except IN_GROUND, and "I/G" accepts only IN_GROUND. Components whose
                    // mounting type is ANY or NONE pass whatever the button shows.
                    if (SM_or_IG_Btn.Content.ToString().ToUpper() == "ANY" ||
                        (SM_or_IG_Btn.Content.ToString().ToUpper() == "S/M" && componentData.MountingType.ToUpper() != "IN_GROUND") ||
                        (SM_or_IG_Btn.Content.ToString().ToUpper() == "I/G" && componentData.MountingType.ToUpper() == "IN_GROUND") ||
                        componentData.MountingType.ToUpper() == "ANY" || componentData.MountingType.ToUpper() == "NONE")
                    {
                        // The deck height is checked only when one is picked. The allowed range is
                        // the component's minimum and maximum design height for the design's
                        // current age range, and a missing entry counts as 0. For example, with
                        // min 24 and max 72, a pick of 80 rejects the component; with no max
                        // entry, any positive height rejects it.
                        if (cbLibraryDeckHeight.Text != "")
                        {
                            int height = Convert.ToInt32(cbLibraryDeckHeight.SelectedItem);
                            int allowedMax = componentData.AgeSettings.MaxDesignHeight.ContainsKey(KCD_Data.AgeRange)
                                ? componentData.AgeSettings.MaxDesignHeight[KCD_Data.AgeRange]
                                : 0;
                            int allowedMin = componentData.AgeSettings.MinDesignHeight.ContainsKey(KCD_Data.AgeRange)
                                ? componentData.AgeSettings.MinDesignHeight[KCD_Data.AgeRange]
                                : 0;

                            if (allowedMax < height || allowedMin > height)
                            {
                                return false;
                            }
                        }

                        // The organization and standard test is the last one, and its result
                        // decides the item.
                        return TestCompOrg(componentData);
                    }
                }
            }

            // Reached by items that are not components and by components that fail the text or
            // mounting test.
            return false;
        }

        /// <summary>
        /// Opens the ADA window modally; nothing is read back from it afterwards.
        /// </summary>
        private void MenuADAChart_Click(object sender, RoutedEventArgs e)
        {
            ADAWindow adaWin = new ADAWindow();
            adaWin.ShowDialog();
        }

        /// <summary>
        /// Before the overrides window opens, brings every DesignTab in the main tab control up to
        /// date. Each tab has its orphan post caps, posts and attachments cleaned up. Surface-mount
        /// tabs get their post counts recalculated. Each tab then has its structure refreshed, its
        /// attachments updated and its color counts recomputed, and finally its queued function
        /// calls run. Only then does the overrides window open.
        /// </summary>
        private void MenuItemOverride_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab tab = item as DesignTab;

                    // Run Cleanup first if Clean functions aren't enabled
                    if (!CleanFunctionsEnabled)
                    {
                        // With clean functions off, these three cleanups run directly, whatever
                        // FunctionCalls holds. The post cap call takes the arguments (false, true,
                        // true).
                        DesignTabFunctions.CleanupOrphanPostCaps(tab, false, true, true);
                        DesignTabFunctions.DeleteOrphanedPosts(tab, false);
                        DesignTabFunctions.DeleteOrphanedAttachments(tab, false);
                    }
                    else
                    {
                        // With clean functions on, each step is skipped when FunctionCalls already
                        // holds a key with that exact text, arguments included. A step already
                        // recorded there is therefore not also run here, and any change to the
                        // call's arguments must be matched in the key string.
                        if (!tab.FunctionCalls.Keys.ToList().Contains("CleanupOrphanPostCaps(true, false, true)"))
                            DesignTabFunctions.CleanupOrphanPostCaps(tab, true, false, true);

                        if (!tab.FunctionCalls.Keys.ToList().Contains("DeleteOrphanedPosts(false)"))
                            DesignTabFunctions.DeleteOrphanedPosts(tab, false);

                        if (!tab.FunctionCalls.Keys.ToList().Contains("DeleteOrphanedAttachments(false)"))
                            DesignTabFunctions.DeleteOrphanedAttachments(tab, false);
                    }

                    // Recalc the Post counts 
                    if (tab.KCD_Data.MountingType == "Surface_Mount")
                        DesignTabFunctions.ReCalcPostSMCounts(tab);

                    // Refresh Structure
                    if (!tab.FunctionCalls.Keys.ToList().Contains("RefreshStructure(false, true)"))
                        DesignTabFunctions.RefreshStructure(tab, false, true);

                    // Update Components with Attachments
                    tab.UpdateAllComponentsWithAttachments(tab, false);

                    // Update the color counts
                    if (!tab.FunctionCalls.Keys.ToList().Contains("UpdateColorCounts"))
                        DesignTabFunctions.UpdateColorCounts(tab);

                    // Execute Function calls
                    tab.ExecuteFunctionCalls(tab, 0);
                }
            }

            // The window is modal, so the auto-calc flag and the structure refresh below run only
            // after the user closes it, and they see any changes made in it.
            OverridesWindow overridesWindow = new OverridesWindow(MainWindow);
            overridesWindow.ShowDialog();

            // Update whether auto-calc is on or not
            MainWindow.AutoCalcSitePlanCounts = overridesWindow.AutoCalcSitePlanCounts;

            // Clean up the structure
            DesignTabFunctions.RefreshStructure(this, false, true);
        }

        private void MenuItemPlatforms_Click(object sender, RoutedEventArgs e)
        {
            DesignPanel.SelectPlatforms("All");
        }

        /// <summary>
        /// Chooses whether the dropdown opens below or above the combo box. popupTop is the combo's
        /// distance below the window's top edge, found by subtracting the two screen positions. The
        /// popup goes below only when there is too little room above for its desired height and
        /// enough room below the combo; in every other case it opens above.
        /// </summary>
        private void PlatformsCb_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            // The popup is found under the template part name PART_Popup, the name the standard
            // ComboBox template gives its dropdown.
            Popup popup = (Popup)combo.Template.FindName("PART_Popup", combo);
            Window window = Window.GetWindow(combo);
            double popupTop = combo.PointToScreen(new System.Windows.Point(0, 0)).Y - window.PointToScreen(new System.Windows.Point(0, 0)).Y;
            //if below is not possible, then reverse it and show above
            if ((popupTop < popup.Child.DesiredSize.Height) && (window.ActualHeight - popupTop - combo.ActualHeight) > popup.Child.DesiredSize.Height)
            {
                // Example: with a window 900 high, a combo at 100 that is 30 high, and a popup 300
                // high, 100 < 300 and 900 - 100 - 30 = 770 > 300, so the popup opens below.
                popup.Placement = PlacementMode.Bottom;
            }
            else
            {
                popup.Placement = PlacementMode.Top;
            }
        }

        /// <summary>
        /// Exports the scene for the ray tracer only when the main window is maximized and no
        /// viewport is popped out; otherwise a message asks for that. When _OpacitySetting equals
        /// exactly 0.4, ToggleOpacity runs before the save dialog opens.
        /// </summary>
        private void ExportToRayTracerBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!ViewPortPopup && MainWindow.WindowState == WindowState.Maximized)
            {
                if (_OpacitySetting == 0.4)
                    ToggleOpacity(this);

                System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog
                {
                    Title = "Save Render XML As...",
                    Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*",
                    FileName = "Render.xml",
                    FilterIndex = 0
                };

                string SelectedFile = string.Empty;
                if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SelectedFile = saveDialog.FileName;
                    // The chosen path is passed with the scene name "Scene1". Cancelling the
                    // dialog exports nothing, but any opacity toggle made above stays in effect.
                    RayTracer.Instance.ExportToKerkyThea(this, SelectedFile, "Scene1");
                }
            }
            else
                MessageBox.Show("Please maximize PlayDesigner and ensure that no 3D Viewports are popped out to enable this feature.");
        }

        /// <summary>
        /// Has the same precondition as the export (maximized window, no popped-out viewport), then
        /// renders the viewport through the shared RayTracer instance without asking for a file.
        /// </summary>
        private void RenderToRayTracerBtn_Click(object sender, RoutedEventArgs e)
        {

            if (!ViewPortPopup && MainWindow.WindowState == WindowState.Maximized)
            {
                RayTracer.Instance.RenderViewport(this);
            }
            else
                MessageBox.Show("Please maximize PlayDesigner and ensure that no 3D Viewports are popped out to enable this feature.");

        }

        /// <summary>
        /// Raises the render size multiplier by 0.1, up to 3.0, and recomputes the pixel size from
        /// it. Example: going from 1.0 to 1.1 gives 1617 × 1.1 = 1778.7 and 902 × 1.1 = 992.2,
        /// which round to 1779 by 992. At 3.0 the size is 4851 by 2706.
        /// </summary>
        private void BtnIncreaseRes_Click(object sender, RoutedEventArgs e)
        {
            if (renderMultiplier + 0.1 <= 3.0)
            {
                renderMultiplier = renderMultiplier + 0.1;
                // Width and height are always derived from the multiplier, not from the previous
                // size, so repeated steps keep the 1617 to 902 proportion apart from rounding.
                renderWidth = Math.Round(1617 * renderMultiplier, 0);
                renderHeight = Math.Round(902 * renderMultiplier, 0);

                WidthResTb.Text = renderWidth.ToString();
                HeightResTb.Text = renderHeight.ToString();
            }
        }

        /// <summary>
        /// Lowers the multiplier by 0.1, never below 1.0, so the smallest render size is 1617 by
        /// 902.
        /// </summary>
        private void BtnDecreaseRes_Click(object sender, RoutedEventArgs e)
        {
            if (renderMultiplier - 0.1 >= 1.0)
            {
                renderMultiplier = renderMultiplier - 0.1;
                renderWidth = Math.Round(1617 * renderMultiplier, 0);
                renderHeight = Math.Round(902 * renderMultiplier, 0);

                WidthResTb.Text = renderWidth.ToString();
                HeightResTb.Text = renderHeight.ToString();
            }
        }

        /// <summary>
        /// Flips the button label between "S (On)" and "S (Off)"; any other label is left as it is.
        /// Only the label text changes in this handler.
        /// </summary>
        private void ToggleSpecularBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                if (btn.Content.ToString() == "S (On)")
                {
                    btn.Content = "S (Off)";
                }
                else if (btn.Content.ToString() == "S (Off)")
                {
                    btn.Content = "S (On)";
                }
            }
        }

        /// <summary>
        /// Raises SelectedCores by one, up to _MaxCores, and shows the new count in CoresTb.
        /// </summary>
        private void BtnIncreaseCore_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedCores + 1 <= _MaxCores)
            {
                SelectedCores = SelectedCores + 1;
                CoresTb.Text = string.Format("{0}", SelectedCores);
            }
        }

        /// <summary>
        /// Lowers SelectedCores by one, so at least one core always stays selected.
        /// </summary>
        private void BtnDecreaseCore_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedCores - 1 >= 1)
            {
                SelectedCores = SelectedCores - 1;
                CoresTb.Text = string.Format("{0}", SelectedCores);
            }
        }

        /// <summary>
        /// Opens the ray tracer settings through the shared RayTracer instance, passing the main
        /// window and this tab.
        /// </summary>
        private void RenderSettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            RayTracer.Instance.RayTracerSettings(_MainWindow, this);
        }

        /// <summary>
        /// Raised through NotifyPropertyChanged so that bindings on this tab's properties update,
        /// as INotifyPropertyChanged requires.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        private void BtnPopulateColorPanel_Click(object sender, RoutedEventArgs e)
        {
            // Repopulates the colors panel, passing the current Loading value as the first
            // argument.
            PopulateColorsPanel(Loading, true, true);
        }

        /// <summary>
        /// Toggles CleanFunctionsEnabled and then runs the orphan post cap, post and attachment
        /// cleanups immediately, whichever way the flag went. The post cap cleanup here uses the
        /// arguments (true, true, false), a different set from the other calls in this file.
        /// </summary>
        private void CleanupBtn_Click(object sender, RoutedEventArgs e)
        {
            CleanFunctionsEnabled = !CleanFunctionsEnabled;

            DesignTabFunctions.CleanupOrphanPostCaps(this, true, true, false);

            DesignTabFunctions.DeleteOrphanedPosts(this, false);
            DesignTabFunctions.DeleteOrphanedAttachments(this, false);

            // The colors panel is rebuilt and its override filter reapplied only in 2D mode, and
            // only when the flag has just been turned on.
            if (Mode2D && CleanFunctionsEnabled)
            {
                PopulateColorsPanel(KCDOpen, true, true);
                DesignTabFunctions.FilterColorOverridePanel(this);
            }
        }

        /// <summary>
        /// Moves the viewport's directional light in the direction named by the button's Tag, so
        /// every button wired to this handler must carry such a Tag. Because the sender is a
        /// RepeatButton, this runs repeatedly while the button is held down.
        /// </summary>
        private void DirectionalLightMoveBtn_Click(object sender, RoutedEventArgs e)
        {
            RepeatButton btn = sender as RepeatButton;
            if (btn != null)
            {
                string orientation = btn.Tag.ToString();
                _quavivanViewport3D.MoveDirectionalLight(orientation);
            }
        }

        private void SelectionBtn_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the panel is empty or missing, or when the design is locked.
            if (DesignPanel != null && DesignPanel.Children.Count > 0 && DesignLock != LockState.Locked)
            {
                // The wait border is shown first. The window is then built in a callback invoked
                // at ContextIdle priority, which lets queued higher-priority work such as
                // rendering run first, so the border can be drawn before the window is
                // constructed.
                MainWindow.WaitBorder.Visibility = Visibility.Visible;
                System.Threading.Thread.Sleep(15);

                Dispatcher.Invoke(new Action(() =>
                {
                    CompSelectionWindow compSelectionWindow = new CompSelectionWindow(this);
                    // The border is hidden as soon as construction finishes, and the dialog opens
                    // only when the new window reports CanOpen.
                    MainWindow.WaitBorder.Visibility = System.Windows.Visibility.Collapsed;
                    if (compSelectionWindow.CanOpen)
                        compSelectionWindow.ShowDialog();
                }), DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// Writes the 3D viewport to an OBJ file, with a materials file of the same name and a .mtl
        /// extension beside it. The default name is the structure number with spaces and a set of
        /// symbols removed and hyphens turned into underscores. For example, "PS-12 (A)" becomes
        /// "PS_12A.obj". Cancelling the dialog returns before anything is written.
        /// </summary>
        private void ExportToOBJ1()
        {
            string SelectedFile = string.Empty;
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog
            {
                Title = "Save As",
                Filter = "obj files (*.obj)|*.obj|All files (*.*)|*.*",
                FileName = $"{KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*","").Replace("[","").Replace("]", "").Replace("+","").Replace(":","")}.obj",
                FilterIndex = 0
            };

            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SelectedFile = saveDialog.FileName;
            }
            else
                return;

            ObjExporter objExporter = new ObjExporter
            {
                MaterialsFile = System.IO.Path.ChangeExtension(SelectedFile, ".mtl"),
            };

            // File.Create replaces any file already at the chosen path.
            using (var stream = File.Create(SelectedFile))
            {
                objExporter.Export(_quavivanViewport3D, stream);
            }
        }

        /// <summary>
        /// Exports like ExportToOBJ1, then edits both written files and opens the OBJ. When the
        /// structure number is empty, the product type becomes the default name without an added
        /// .obj extension; otherwise the default is the cleaned structure number plus .obj.
        /// Cancelling the dialog writes and opens nothing.
        /// </summary>
        private void ExportToOBJ()
        {
            string SelectedFile = string.Empty;
            string DefaultFilename = string.Empty;

            // Default file name
            if(KCD_Data.StructureNumber == string.Empty)
            {
                DefaultFilename = KCD_Data.ProductType;
            }
            else
            {
                DefaultFilename = $"{KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*", "").Replace("[", "").Replace("]", "").Replace("+", "").Replace(":", "")}.obj";
            }

            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog
            {
                Title = "Save As",
                Filter = "obj files (*.obj)|*.obj|All files (*.*)|*.*",
                FileName = DefaultFilename,
                FilterIndex = 0
            };

            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SelectedFile = saveDialog.FileName;
                // The materials path is fixed before exporting so that the same path can be
                // searched for in the OBJ text afterwards.
                string mtlFile = System.IO.Path.ChangeExtension(SelectedFile, ".mtl");

                ObjExporter objExporter = new ObjExporter
                {
                    MaterialsFile = mtlFile,
                };

                using (var stream = File.Create(SelectedFile))
                {
                    objExporter.Export(_quavivanViewport3D, stream);
                }

                // When the OBJ text contains "mtllib ./" followed by the full materials path, that
                // text is replaced with "mtllib" plus the OBJ's base name and .mtl. Example:
                // saving as Deck.obj in some folder turns "mtllib ./" plus the folder path and
                // Deck.mtl into "mtllib Deck.mtl". If the text is not found, the file stays as
                // exported.
                if (true)
                {
                    FileInfo fi = new FileInfo(SelectedFile);
                    string ReadAllText = $"{File.ReadAllText(SelectedFile)}";
                    string toBeReplaced = $"mtllib ./{ mtlFile}";
                    string replace = $"mtllib {System.IO.Path.GetFileNameWithoutExtension(fi.Name).Trim()}.mtl";
                    if (ReadAllText.Contains(toBeReplaced))
                    {
                        string textToSave = ReadAllText;
                        textToSave = textToSave.Replace(toBeReplaced, replace);
                        var text = new System.Text.StringBuilder();
                        // The file is deleted first, so the appending writer starts a new file
                        // that holds only the edited text.
                        if (File.Exists(SelectedFile))
                        {
                            File.Delete(SelectedFile);
                        }
                        if (!File.Exists(SelectedFile))
                        {
                            using (StreamWriter w = new StreamWriter(SelectedFile, true))
                            {
                                w.Write(textToSave);
                            }
                        }
                    }
                }

                // In the materials file, every specular line "Ks 0.6980 0.6980 0.6980" is replaced
                // with "Ks 0 0 0", which sets that specular color to black wherever it appeared.
                // Other Ks values are left alone.
                if (true)
                {
                    FileInfo fi = new FileInfo(mtlFile);
                    string ReadAllText = $"{File.ReadAllText(mtlFile)}";
                    string toBeReplaced = string.Format("Ks 0.6980 0.6980 0.6980");
                    string replace = string.Format("Ks 0 0 0");
                    if (ReadAllText.Contains(toBeReplaced))
                    {
                        string textToSave = ReadAllText;
                        textToSave = textToSave.Replace(toBeReplaced, replace);
                        var text = new System.Text.StringBuilder();
                        // The file is deleted and rewritten in the same way as the OBJ above.
                        if (File.Exists(mtlFile))
                        {
                            File.Delete(mtlFile);
                        }
                        if (!File.Exists(mtlFile))
                        {
                            using (StreamWriter w = new StreamWriter(mtlFile, true))
                            {
                                w.Write(textToSave);
                            }
                        }
                    }
                }

                // Open the OBJ
                Utilities.Utilities.Run(SelectedFile, "", false);
            }
        }
        
        /// <summary>
        /// Runs the cleanup and refresh sequence of the override menu for this tab only, skipping
        /// each step whose key is already in FunctionCalls. Here the color counts are updated
        /// before the structure refresh, the reverse of the menu's order. The queued calls then
        /// run, and the viewport's collar counts are copied last.
        /// </summary>
        private void BtnRefreshPricing_Click(object sender, RoutedEventArgs e)
        {
            BOMData BOMData = new BOMData();
            BOMData.DesignTab = this;

            // displayPricing is set only when PDU.Instance.Pricing is exactly "1".
            if (PDU.Instance.Pricing == "1")
                BOMData.displayPricing = true;

            if (!FunctionCalls.Keys.ToList().Contains("CleanupOrphanPostCaps(true, false, true)"))
                DesignTabFunctions.CleanupOrphanPostCaps(this, true, false, true);

            if (!FunctionCalls.Keys.ToList().Contains("DeleteOrphanedPosts(false)"))
                DesignTabFunctions.DeleteOrphanedPosts(this, false);

            if (!FunctionCalls.Keys.ToList().Contains("DeleteOrphanedAttachments(false)"))
                DesignTabFunctions.DeleteOrphanedAttachments(this, false);

            // Post counts are recalculated only when the mounting type is exactly "Surface_Mount".
            if (KCD_Data.MountingType == "Surface_Mount")
                DesignTabFunctions.ReCalcPostSMCounts(this);

            if (!FunctionCalls.Keys.ToList().Contains("UpdateColorCounts"))
                DesignTabFunctions.UpdateColorCounts(this);

            // Refresh Structure
            if (!FunctionCalls.Keys.ToList().Contains("RefreshStructure(false, true)"))
                DesignTabFunctions.RefreshStructure(this, false, true);
            // Attachments are updated on every refresh, with no FunctionCalls check.
            UpdateAllComponentsWithAttachments(this, false);

            // The queued calls run only after all the direct steps above.
            ExecuteFunctionCalls(this, 0);

            // Make sure the KCD Count is correct
            KCD_Data.CollarCount = _quavivanViewport3D.CollarCount;
            // The collar counts are read from the viewport after all the steps above have run, and
            // they overwrite whatever KCD_Data held.
            KCD_Data.CollarCountR35 = _quavivanViewport3D.CollarCountR35;
        }

        /// <summary>
        /// Puts dt's viewport into orthographic mode and swaps its view list for the orthographic
        /// set. The button style and Tag change on this tab while the camera and views change on
        /// dt, so callers in this file pass the same tab for both. The camera is reset and set from
        /// a fixed view string, its width is set to 500, and it is zoomed to extents twice.
        /// </summary>
        public void SwitchDesignTabToOrthoCam(DesignTab dt)
        {
            btnCameraMode.Style = (Style)this.FindResource("CameraOTypePolyBtn");
            btnCameraMode.Tag = "Orthographic";

            dt.ViewPort3d.SetBaseCameraOrtho();
            dt.ViewPort3d.CameraType = ViewInformation.CameraEnum.Orthographic;

            dt.ViewPort3d.ResetCamera(false); //resets camera focus point

            // Only the distance and the two angles of the parsed view are applied to the camera;
            // the rest of the string is not used here.
            ViewInformation viewInfo = ViewInformation.Parse("SW View;0,0,0;1000;20;125");
            dt.ViewPort3d.CameraDistance = viewInfo.CameraDistance;
            dt.ViewPort3d.CameraAngle = viewInfo.CameraAngle;
            dt.ViewPort3d.RotationAngle = viewInfo.RotationAngle;
            dt.ViewPort3d.CameraWidth = 500; //flip back and forth for some reason it reverts to 1000 unless we do this
            dt.ZoomToExtents3D(dt, false, 500);
            dt.ZoomToExtents3D(dt, false, 500); //for some reason it doesnt zoom to ext the first time

            dt.ViewPort3d.UpdateLights();

            //Save off existing design tab perspective camera views
            _SavedPerspViews.Clear();
            foreach (ViewInformation perspview in dt.ViewList)
            {
                _SavedPerspViews.Add(perspview);
            }
            // The perspective views are saved before the list is cleared, so that switching back
            // can restore them. Saved orthographic views are reused only when at least eight
            // exist, the number of defaults added below; with fewer, the defaults are loaded
            // instead.
            dt.ViewList.Clear();

            //Grab available ortho cam views, if nothing exists, load up defaults
            if (_SavedOrthoViews.Count >= 8)
            {
                foreach (ViewInformation orthoview in _SavedOrthoViews)
                {
                    dt.ViewList.Add(orthoview);
                }
            }
            else
            {
                //first time orthocam user, add default ortho camera views
                ViewInformation view;

                // The defaults are the four corner views from the configuration, followed by
                // front, back, left and right elevations, all marked as not modifiable. Only the
                // elevations are explicitly set to orthographic; the corner views keep the camera
                // type Parse gives them.
                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SWView);
                view.CanModify = false;
                dt.ViewList.Add(view);
                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SEView);
                view.CanModify = false;
                dt.ViewList.Add(view);

                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NEView);
                view.CanModify = false;
                dt.ViewList.Add(view);
                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NWView);
                view.CanModify = false;
                dt.ViewList.Add(view);

                string viewParse = "Front Elevation;0,0,0;1000;0;90";
                view = ViewInformation.Parse(viewParse);
                view.CanModify = false;
                view.CameraType = ViewInformation.CameraEnum.Orthographic;
                dt.ViewList.Add(view);

                string viewParse2 = "Back Elevation;0,0,0;1000;0;270";
                view = ViewInformation.Parse(viewParse2);
                view.CanModify = false;
                view.CameraType = ViewInformation.CameraEnum.Orthographic;
                dt.ViewList.Add(view);

                string viewParse3 = "Left Elevation;0,0,0;1000;0;180";
                view = ViewInformation.Parse(viewParse3);
                view.CanModify = false;
                view.CameraType = ViewInformation.CameraEnum.Orthographic;
                dt.ViewList.Add(view);

                string viewParse4 = "Right Elevation;0,0,0;1000;0;0";
                view = ViewInformation.Parse(viewParse4);
                view.CanModify = false;
                view.CameraType = ViewInformation.CameraEnum.Orthographic;
                // The right elevation also has its camera angle set to 0 after parsing.
                view.CameraAngle = 0;
                dt.ViewList.Add(view);
            }

            // Rebinds the views combo box to dt's list after the swap.
            dt.cmbViews.ItemsSource = dt.ViewList;
        }
        /// <summary>
        /// Acts only when this tab's button Tag reads "Perspective", and always switches this tab;
        /// callers in this file pass null for dt.
        /// </summary>
        public void SwitchOrtho3DCamera(DesignTab dt)
        {
            if (btnCameraMode.Tag.ToString() == "Perspective")
            {
                SwitchDesignTabToOrthoCam(this);
            }
        }
        /// <summary>
        /// Asks for confirmation, and only when a project is open and the camera is in perspective
        /// mode.
        /// </summary>
        public void SwitchOrtho3DCamera_Click(object sender, RoutedEventArgs e)
        {
            if (_MainWindow.IsProjectOpen)
            {
                if (btnCameraMode.Tag.ToString() == "Perspective")
                {
                    MessageBoxResult result = MessageBox.Show($"Switch to the Orthographic Camera?", "Orthographic Camera", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        SwitchOrtho3DCamera(null);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the orthographic switch. Zoom to extents runs twice with 0 instead of 500, and
        /// no camera width is set. Current views go to _SavedOrthoViews, and saved perspective
        /// views come back when at least four exist. Otherwise the four configured corner views are
        /// used, all marked as not modifiable.
        /// </summary>
        public void SwitchDesignTabToPerspectiveCam(DesignTab dt)
        {
            btnCameraMode.Style = (Style)this.FindResource("CameraPTypePolyBtn");
            btnCameraMode.Tag = "Perspective";

            dt.ViewPort3d.SetBaseCameraPersp();
            dt.ViewPort3d.CameraType = ViewInformation.CameraEnum.Perspective;

            dt.ViewPort3d.ResetCamera(false); //resets camera focus point
            ViewInformation viewInfo = ViewInformation.Parse("SW View;0,0,0;1000;20;125");
            dt.ViewPort3d.CameraDistance = viewInfo.CameraDistance;
            dt.ViewPort3d.CameraAngle = viewInfo.CameraAngle;
            dt.ViewPort3d.RotationAngle = viewInfo.RotationAngle;

            dt.ZoomToExtents3D(dt, false, 0);
            dt.ZoomToExtents3D(dt, false, 0);

            dt.ViewPort3d.UpdateLights();

            //Save off existing design tab ortho camera views
            _SavedOrthoViews.Clear();
            foreach (ViewInformation orthoview in dt.ViewList)
            {
                _SavedOrthoViews.Add(orthoview);
            }
            dt.ViewList.Clear();

            //Grab available perspective cam views, if nothing exists, load up defaults
            if (_SavedPerspViews.Count >= 4)
            {
                foreach (ViewInformation perspview in _SavedPerspViews)
                {
                    dt.ViewList.Add(perspview);
                }
            }
            else
            {
                //first time perspective cam user, add default perspective camera views
                ViewInformation view;

                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SWView);
                view.CanModify = false;
                dt.ViewList.Add(view);
                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SEView);
                view.CanModify = false;
                dt.ViewList.Add(view);

                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NEView);
                view.CanModify = false;
                dt.ViewList.Add(view);
                view = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NWView);
                view.CanModify = false;
                dt.ViewList.Add(view);
            }

            dt.cmbViews.ItemsSource = dt.ViewList;
        }
        /// <summary>
        /// Acts only when this tab's button Tag reads "Orthographic", and always switches this tab;
        /// callers pass null for dt.
        /// </summary>
        public void SwitchPersp3DCamera(DesignTab dt)
        {
            if (btnCameraMode.Tag.ToString() == "Orthographic")
            {
                SwitchDesignTabToPerspectiveCam(this);
            }
        }
        /// <summary>
        /// Asks for confirmation, and only when a project is open and the camera is orthographic.
        /// </summary>
        private void SwitchPersp3DCamera_Click(object sender, RoutedEventArgs e)
        {
            if (_MainWindow.IsProjectOpen)
            {
                if (btnCameraMode.Tag.ToString() == "Orthographic")
                {
                    MessageBoxResult result = MessageBox.Show($"Switch to the Perspective Camera?", "Perspective Camera", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        SwitchPersp3DCamera(null);
                    }
                }
            }
        }

        /// <summary>
        /// Offers to switch to the other mode based on the button's Tag. Declining leaves the
        /// camera as it is, and nothing happens when no project is open.
        /// </summary>
        private void btnCameraMode_Click(object sender, RoutedEventArgs e)
        {
            if (_MainWindow.IsProjectOpen)
            {
                if (btnCameraMode.Tag.ToString() == "Perspective")
                {
                    MessageBoxResult result = MessageBox.Show($"Switch to the Orthographic Camera?", "Orthographic Camera", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        SwitchOrtho3DCamera(null);
                    }
                }
                else
                {
                    MessageBoxResult result = MessageBox.Show($"Switch to the Perspective Camera?", "Perspective Camera", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        SwitchPersp3DCamera(null);
                    }
                }
            }
        }

        private void ExportOBJBtn_Click(object sender, RoutedEventArgs e)
        {
            ExportToOBJ();
        }

        /// <summary>
        /// Returns the Content text of the selected entry when that entry is a ComboBoxItem. It
        /// returns an empty string when the combo is null, when nothing is selected, or when the
        /// selected entry is some other type.
        /// </summary>
        private string GetComboBoxItemValue(ComboBox cb)
        {
            string TheValue = string.Empty;

            if (cb != null && cb.SelectedIndex != -1)
            {
                int SelectedIndex = cb.SelectedIndex;
                int RunningIndex = 0;
                foreach (var obj in cb.Items)
                {
                    ComboBoxItem item = obj as ComboBoxItem;
                    if (item != null)
                    {
                        if (RunningIndex == SelectedIndex)
                        {
                            TheValue = item.Content.ToString();
                            break;
                        }
                    }
                    // RunningIndex advances for every item, ComboBoxItem or not, so it stays
                    // aligned with SelectedIndex.
                    RunningIndex++;
                }
            }

            return TheValue;
        }

        /// <summary>
        /// Treats the combo box as an action menu: the chosen entry runs a selection on the design
        /// panel, and then the selection is cleared so the same entry can be picked again. Entries
        /// not listed in the switch do nothing, but the combo is still reset.
        /// </summary>
        private void SelectCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb != null)
            {
                if (cb != null)
                {
                    string SelectCbValue = GetComboBoxItemValue(cb);

                    switch (SelectCbValue)
                    {
                        case "Select All Accessible Platforms":
                            DesignPanel.SelectPlatforms("Accessible");
                            break;
                        case "Select Transfer Accessible Platforms":
                            DesignPanel.SelectPlatforms("Transfer");
                            break;
                        case "Select Ramp Accessible Platforms":
                            DesignPanel.SelectPlatforms("Ramps");
                            break;
                        case "Select All Platforms":
                            DesignPanel.SelectPlatforms("All");
                            break;
                        case "Select Non-Platforms":
                            DesignPanel.SelectAllButPlatforms();
                            break;
                        case "Select Roofs":
                            DesignPanel.SelectRoofs();
                            break;
                        // Select All first clears the current selection, then marks every
                        // Component2D child as selected; children of other types are skipped.
                        case "Select All":
                            DesignPanel.ClearSelected();
                            foreach (var child in DesignPanel.Children)
                            {
                                Component2D comp2d = child as Component2D;
                                if (comp2d != null)
                                    comp2d.IsSelected = true;
                            }
                            break;
                    }

                    // The handler is detached while SelectedIndex is set to -1, because that
                    // change would otherwise raise this event again with nothing selected.
                    cb.SelectionChanged -= SelectCb_SelectionChanged;
                    cb.SelectedIndex = -1;
                    cb.SelectionChanged += SelectCb_SelectionChanged;
                    e.Handled = true;
                }

            }
        }

        /// <summary>
        /// Flips _DisplayImages and shows or hides the images in both library trees; the layout is
        /// updated immediately only when the images are hidden.
        /// </summary>
        private void ToggleImagesTB_Click(object sender, RoutedEventArgs e)
        {
            _DisplayImages = !_DisplayImages;
            if (_DisplayImages)
            {
                ToggleTreeViewImages(trvLibraryParts, true);
                ToggleTreeViewImages(trvLibraryThemeParts, true);
            }
            else
            {
                ToggleTreeViewImages(trvLibraryParts, false);
                trvLibraryParts.UpdateLayout();
                ToggleTreeViewImages(trvLibraryThemeParts, false);
                trvLibraryThemeParts.UpdateLayout();
            }
        }

        private async void StartAIBtn_Click(object sender, RoutedEventArgs e)
        {
            // CheckApiStatusAsync is not awaited, so the status text below is read as soon as that
            // call hands control back to this handler.
            CheckApiStatusAsync();
            if (ApiStatusText.Text == "API Stopped")
            {
                bool startBatch = false;
                if (startBatch)
                {
                    httpClient = new HttpClient
                    {
                        Timeout = TimeSpan.FromSeconds(60)
                    };
                    responseCache = new Dictionary<(string Crop, string Disease), string>();

                    // Start the API
                    string filename = "StartAPI.bat";
                    string BatchPath = @"D:\PCAI\" + filename;
                    if (File.Exists(BatchPath))
                    {
                        Run(BatchPath);
                        await Task.Delay(30000); // Wait 30 seconds for it to start
                        CheckApiStatusAsync();   // Recheck
                    }
                    else
                    {
                        MessageBox.Show(BatchPath + " not found!");
                    }
                }
            }
        }

        /// <summary>
        /// Starts the given file as a process and returns true. A Win32Exception, such as the one
        /// raised for a missing file, is caught and turned into false, while any other exception
        /// propagates to the caller.
        /// </summary>
        private static bool Run(string fileName)
        {
            ProcessStartInfo info = new ProcessStartInfo();

            info.FileName = fileName;

            try
            {
                Process.Start(info);

                return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }

            return false;
        }
    }
}
