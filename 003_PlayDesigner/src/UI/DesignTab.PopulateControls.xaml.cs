/*
 * Fills the design tab's library tree and its filter and colour-scheme controls from shared data.
 * PopulateLibraryThemeTreeItem reads ComponentDataDictionary.Instance, filters components by user
 * settings in PDU.Instance, project settings in KCD_Data and ProjectProperties.Instance, and zone
 * standard, then adds coloured child items under a family node already stored in
 * _ThemeTreeViewItems. The combo box methods read the top-level items of trvLibraryParts and
 * trvLibraryThemeParts, the lists held by _MainWindow, or a database list, so those sources must
 * be filled before the methods run. PopulateSchemePanel builds one row of colour swatches and
 * buttons per colour scheme through the dispatcher.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Adds the visible components of one family as children of that family's node in
        /// _ThemeTreeViewItems, then bolds the family's header in trvLibraryThemeParts. Calling it
        /// again for the same family adds no item whose name is already under the node, because of
        /// the duplicate check below.
        /// </summary>
        private void PopulateLibraryThemeTreeItem(string familyName)
        {
            // Fixed to true here, so each item gets the price header from CreateHeader and is
            // coloured through the TextBox inside that header.
            bool bDevelopmentMode = true;

            // The four queries sort by name within the family and differ only in their flag:
            // development items, pending-top items, non-obsolete items and obsolete items.
            var playComponentListMatch =
                      ComponentDataDictionary.Instance
                          .Where(kvp => kvp.Value.Family.ToString() == familyName
                                        && kvp.Value.Development.ToUpper() == "YES"
                                        )
                          .OrderBy(kvp => kvp.Value.Family)
                          .ThenBy(kvp => kvp.Value.Name)
                          .Select(kvp => kvp.Value);

            var playComponentListMatchPending =
              ComponentDataDictionary.Instance
                  .Where(kvp => kvp.Value.Family.ToString() == familyName
                                && kvp.Value.PendingTop.ToUpper() == "YES"
                                )
                  .OrderBy(kvp => kvp.Value.Family)
                  .ThenBy(kvp => kvp.Value.Name)
                  .Select(kvp => kvp.Value);

            var playComponentList =
                ComponentDataDictionary.Instance
                    .Where(kvp => kvp.Value.Family.ToString() == familyName
                                  && kvp.Value.Obsolete.ToUpper() == "NO"
                                  )
                    .OrderBy(kvp => kvp.Value.Family)
                    .ThenBy(kvp => kvp.Value.Name)
                    .Select(kvp => kvp.Value);

            var playComponentListObs =
                ComponentDataDictionary.Instance
                    .Where(kvp => kvp.Value.Family.ToString() == familyName
                                  && kvp.Value.Obsolete.ToUpper() == "YES"
                                  )
                    .OrderBy(kvp => kvp.Value.Family)
                    .ThenBy(kvp => kvp.Value.Name)
                    .Select(kvp => kvp.Value);

            List<ComponentData> itemsWithNoPrice = new List<ComponentData>();


            // Union keeps the first occurrence of each component, so the tree lists development
            // items first, then pending-top items, then the rest by name, and obsolete items last.
            // A component whose Obsolete flag is neither YES nor NO, and that is not development
            // or pending-top, is in none of the lists and never shown.
            IEnumerable<ComponentData> pCmpList = playComponentListMatch.Union(playComponentListMatchPending).Union(playComponentList).Union(playComponentListObs);

            // Part system codes accepted when the project system is RH5 or RH3. Other project
            // systems need an exact match, applied at the system-type check below.
            string[] R5Codes = new string[] { "R5", "RH5", "RV5" };
            string[] R35Codes = new string[] { "R35", "RH3", "RV5" };

            foreach (ComponentData pComp in pCmpList.Distinct())
            {
                TreeViewItem parentSection;

                // Tools-family components and components whose file name contains BERM are exempt
                // from the missing-price check.
                if (pComp.Family.ToUpper() != "TOOLS" && !pComp.FileName.ToUpper().Contains("BERM"))
                {
                    // For internal, sold and rep user types with pricing shown, a component whose
                    // price lookup returns 99999 is collected in itemsWithNoPrice and left out of
                    // the tree.
                    if (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD" || PDU.Instance.UserType.ToUpper() == "REP")
                    {
                        //Find components without prices
                        if (DesignTabFunctions.GetPriceForPart(pComp.Partnumber) == 99999d &&
                           PDU.Instance.ShowPricing)
                        {
                            itemsWithNoPrice.Add(pComp);
                            continue;
                        }
                    }
                }


                // The checks from here to the zone-standard tests each skip the component when it
                // fails. Obsolete parts stay visible only to the dev user or to users whose
                // features are SOLD.
                if (pComp.OmitFromTreeView)
                    continue;
                if (pComp.Obsolete.ToUpper() == "YES" && PDU.Instance.DevUser != PDU.Instance.User_Name && PDU.Instance.UserFeatures.ToUpper() != "SOLD")
                    continue;
                // Only the check that matches the project's age range applies. For example, with
                // range AGE2_5, a part whose Age2_5 entry is NO is skipped even if it suits other
                // ranges.
                if (KCD_Data.AgeRange.ToUpper() == "AGE6_23" && pComp.AgeSettings.AgeAppropriateFor["Age6_23"].ToUpper() == "NO")
                    continue;
                if (KCD_Data.AgeRange.ToUpper() == "AGE2_5" && pComp.AgeSettings.AgeAppropriateFor["Age2_5"].ToUpper() == "NO")
                    continue;
                if (KCD_Data.AgeRange.ToUpper() == "AGE2_12" && pComp.AgeSettings.AgeAppropriateFor["Age2_12"].ToUpper() == "NO")
                    continue;
                if (KCD_Data.AgeRange.ToUpper() == "AGE5_12" && pComp.AgeSettings.AgeAppropriateFor["Age5_12"].ToUpper() == "NO")
                    continue;
                if (KCD_Data.AgeRange.ToUpper() == "AGE9_14" && pComp.AgeSettings.AgeAppropriateFor["Age9_14"].ToUpper() == "NO")
                    continue;
                if (KCD_Data.AgeRange.ToUpper() == "AGE13PLUS" && pComp.AgeSettings.AgeAppropriateFor["Age13plus"].ToUpper() == "NO")
                    continue;
                if (KCD_Data.AgeRange.ToUpper() == "AGE14PLUS" && pComp.AgeSettings.AgeAppropriateFor["Age14plus"].ToUpper() == "NO")
                    continue;

                // Parts marked ALL suit every system. For example, an RH5 project keeps R5, RH5
                // and RV5 parts but skips an R35 part. A project system that is not RH5 or RH3
                // keeps only parts with the same code, compared case-insensitively.
                if (pComp.SystemType.ToUpper() != "ALL")
                {
                    if (KCD_Data.SystemType.ToUpper() != "RH5" && KCD_Data.SystemType.ToUpper() != "RH3" && pComp.SystemType.ToUpper() != KCD_Data.SystemType.ToUpper())
                        continue;

                    if (KCD_Data.SystemType.ToUpper() == "RH5" && !R5Codes.Contains(pComp.SystemType.ToUpper()))
                        continue;

                    if (KCD_Data.SystemType.ToUpper() == "RH3" && !R35Codes.Contains(pComp.SystemType.ToUpper()))
                        continue;
                }

                // Parts with mounting type NA are never listed.
                if (pComp.MountingType.ToUpper() == "NA")
                    continue;

                // ASTM-zone parts are shown only when the project uses the ASTM zone, and CSA-zone
                // parts only when it does not. Parts with any other zone standard pass both
                // checks.
                if (pComp.ZoneStandard.ToUpper() == "ASTM" && !ProjectProperties.Instance.ASTMUseZone)
                    continue;

                if (pComp.ZoneStandard.ToUpper() == "CSA" && ProjectProperties.Instance.ASTMUseZone)
                    continue;

                // If the family has no stored parent node, the whole method returns at the first
                // component that gets this far. Later components are not added and the family
                // header is not bolded.
                if (_ThemeTreeViewItems.ContainsKey(pComp.Family))
                    parentSection = _ThemeTreeViewItems[pComp.Family];
                else
                    return;

                // Name comparison ignores case and surrounding spaces. Rich headers are read
                // through their nested StackPanel to the TextBox, and plain headers through their
                // string form.
                bool duplicate = false;
                foreach (object parentSectionItem in parentSection.Items)
                {
                    if (parentSectionItem is TreeViewItem)
                    {
                        if ((((parentSectionItem as TreeViewItem).Header as StackPanel)?.Children[0] as StackPanel)?.Children[0] is TextBox textBox && textBox.Text.Trim().ToUpper() == pComp.Name.ToUpper())
                        {
                            duplicate = true;
                            break;
                        }
                        else if ((parentSectionItem as TreeViewItem).Header.ToString().ToUpper() == pComp.Name.ToUpper())
                        {
                            duplicate = true;
                            break;
                        }
                    }
                }

                if (duplicate)
                    continue;

                // FindResource throws if the style key is not found in the resource lookup chain.
                Style tviStyle = (Style)FindResource("ReducedIndentTreeViewItemStyle");

                TreeViewItem tviV = new TreeViewItem
                {
                    Header = pComp.Name,
                    Tag = pComp,
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Background = Brushes.Transparent,
                    Style = tviStyle,
                };

                if (bDevelopmentMode)
                {
                    double cost = DesignTabFunctions.GetPriceForPart(pComp.Partnumber);
                    // Replaces the plain name header with the header built by CreateHeader, which
                    // includes the cost. The colouring step below depends on this header being a
                    // StackPanel whose first child is a StackPanel whose first child is a TextBox.
                    tviV.Header = CreateHeader(pComp, cost, false);
                }

                tviV.MouseLeftButtonDown += TVI_Family_MouseDown;

                Brush pendingAttachmentsBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FF1E9E1E");
                Brush developmentAttachmentsBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FF0056FF");
                Brush developmentBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FF0051D1");

                // Later tests override earlier ones, so the text colour priority is development,
                // then pending, then obsolete, then discontinued, then has-attachments. For
                // example, a discontinued part with attachments that is also pending gets
                // pendingAttachmentsBrush. Tagged file names get a yellow background whatever the
                // text colour.
                if (bDevelopmentMode == true)
                {
                    TextBox boxHeader = ((tviV.Header as StackPanel).Children[0] as StackPanel).Children[0] as TextBox;
                    if (pComp.AllowedAttachments.Count > 0)
                    {
                        boxHeader.Foreground = Brushes.Blue;
                    }
                    if (pComp.Discontinue == true)
                    {
                        boxHeader.Foreground = Brushes.Red;
                    }
                    if (pComp.Obsolete.ToUpper() == "YES")
                    {
                        boxHeader.Foreground = Brushes.Gray;
                    }
                    if (pComp.Pending.ToUpper() == "YES" || pComp.PendingTop.ToUpper() == "YES")
                    {
                        if (pComp.AllowedAttachments.Count > 0)
                            boxHeader.Foreground = pendingAttachmentsBrush;
                        else
                            boxHeader.Foreground = Brushes.Green;
                    }
                    if (pComp.Development.ToUpper() == "YES")
                    {
                        if (pComp.AllowedAttachments.Count > 0)
                            boxHeader.Foreground = developmentAttachmentsBrush;
                        else
                            boxHeader.Foreground = developmentBrush;
                    }

                    if (MainWindow.TaggedItems.Contains(pComp.FileName ?? ""))
                        boxHeader.Background = Brushes.Yellow;
                }
                else
                {
                    if (pComp.AllowedAttachments.Count > 0)
                    {
                        tviV.Foreground = Brushes.Blue;
                    }
                    if (pComp.Discontinue == true)
                    {
                        tviV.Foreground = Brushes.Red;
                    }
                    if (pComp.Obsolete.ToUpper() == "YES")
                    {
                        tviV.Foreground = Brushes.Gray;
                    }
                    if (pComp.Pending.ToUpper() == "YES" || pComp.PendingTop.ToUpper() == "YES")
                    {
                        if (pComp.AllowedAttachments.Count > 0)
                            tviV.Foreground = pendingAttachmentsBrush;
                        else
                            tviV.Foreground = Brushes.Green;
                    }
                    if (pComp.Development.ToUpper() == "YES")
                    {
                        if (pComp.AllowedAttachments.Count > 0)
                            tviV.Foreground = developmentAttachmentsBrush;
                        else
                            tviV.Foreground = developmentBrush;
                    }
                    if (MainWindow.TaggedItems.Contains(pComp.FileName ?? ""))
                        tviV.Background = Brushes.Yellow;
                }

                // Visibility below uses UserFeatures, while the price check above uses UserType.
                bool developmentUser = ((PDU.Instance.UserFeatures.ToUpper() == "DEV") || (PDU.Instance.UserFeatures.ToUpper() == "ADMIN")) ? true : false;
                bool notRep = (PDU.Instance.UserFeatures.ToUpper() != "REP") ? true : false;

                // Pending and pending-top are treated alike for visibility.
                bool isPending = pComp.Pending.ToUpper() == "YES" || pComp.PendingTop.ToUpper() == "YES";
                bool isDevel = pComp.Development.ToUpper() == "YES";

                //Addition of pendingtop
                if ((!isPending && !isDevel))
                    parentSection.Items.Add(tviV);
                else if (isPending && notRep && !isDevel)
                    parentSection.Items.Add(tviV);
                else if (isDevel && developmentUser)
                    parentSection.Items.Add(tviV);

            }

            TreeViewItem selectedParent = null;

            // Cast throws InvalidCastException if any top-level item of the theme tree is not a
            // TreeViewItem. Headers are matched by their exact string form.
            foreach (var c in trvLibraryThemeParts.Items.Cast<TreeViewItem>().Where(c => c.Header.ToString() == familyName))
            {
                c.FontWeight = FontWeights.DemiBold;
                selectedParent = c;
            }

            if (selectedParent == null)
                return;
        }

        /// <summary>
        /// Adds a blank first entry, which is a string, followed by 27 integer heights from 0 to
        /// 156 in steps of 6.
        /// </summary>
        private void PopulateLibraryDeckHeightCombobox()
        {
            cbLibraryDeckHeight.Items.Add("");
            //0", 6", 12", ..., 156"
            for (int height = 0; height <= 156; height += 6)
                cbLibraryDeckHeight.Items.Add(height);
        }
        /// <summary>
        /// Must run after trvLibraryParts has its top-level category nodes. Adds All followed by
        /// each category header and selects All.
        /// </summary>
        private void PopulateCategoryCombobox()
        {
            cbLibraryCategory.Items.Add("All");
            foreach (TreeViewItem parent in trvLibraryParts.Items)
            {
                cbLibraryCategory.Items.Add(parent.Header.ToString());
            }

            cbLibraryCategory.SelectedItem = cbLibraryCategory.Items[0];
        }
        /// <summary>
        /// Same as the category combo, but reads the theme tree's top-level nodes. Selects All.
        /// </summary>
        private void PopulateCategoryThemeCombobox()
        {
            cbLibraryThemeCategory.Items.Add("All");
            foreach (TreeViewItem parent in trvLibraryThemeParts.Items)
            {
                cbLibraryThemeCategory.Items.Add(parent.Header.ToString());
            }

            cbLibraryThemeCategory.SelectedItem = cbLibraryThemeCategory.Items[0];
        }
        /// <summary>
        /// Uses the main window's list when it has entries and the three fixed names otherwise. Any
        /// is always first and selected.
        /// </summary>
        private void PopulateCompOrgCombobox() //compliance organization
        {
            cbCompOrg.Items.Add("Any");

            if (_MainWindow.CompOrgList.Count > 0)
            {
                foreach (ListType _listType in _MainWindow.CompOrgList)
                    cbCompOrg.Items.Add(_listType.Type);
            }
            else
            {
                cbCompOrg.Items.Add("IPEMA");
                cbCompOrg.Items.Add("TUV");
                cbCompOrg.Items.Add("Uncertified");
            }

            cbCompOrg.SelectedItem = cbCompOrg.Items[0];
        }
        /// <summary>
        /// The database list is queried every time, but the ASTM and CSA strings it adjusts are
        /// used only when the main window's standard list is empty.
        /// </summary>
        private void PopulateCompStdCombobox()
        {
            cbCompStd.Items.Add("Any");

            string asmtString = "ASTM F1487-21";
            string cancsaString = "CAN/CSA-Z614-20";

            List<ListType> ProjectStandardListTypes = SQL_Quavivan.GetAllListTypesFromDatabase("ProjectStandard");

            // The last database type containing ASTM, or containing CSA, wins. A CSA type gets the
            // CAN/ prefix, so the type CSA-Z614-20 becomes CAN/CSA-Z614-20.
            foreach (ListType listType in ProjectStandardListTypes)
            {
                if (listType.Type.Contains("ASTM"))
                    asmtString = listType.Type;
                if (listType.Type.Contains("CSA"))
                    cancsaString = "CAN/" + listType.Type;
            }


            if (_MainWindow.CompStdList.Count > 0)
            {
                foreach (ListType _listType in _MainWindow.CompStdList)
                    cbCompStd.Items.Add(_listType.Type);
            }
            else
            {
                cbCompStd.Items.Add(asmtString);
                cbCompStd.Items.Add("ASTM F3101-15");
                cbCompStd.Items.Add(cancsaString);
                cbCompStd.Items.Add("EN-1176");
                cbCompStd.Items.Add("DIN 79000:2012");
                cbCompStd.Items.Add("None");
            }

            cbCompStd.SelectedItem = cbCompStd.Items[0];
        }

        /// <summary>
        /// Maps the project's RH5 and RH3 systems to the R5 and R35 codes that post caps are listed
        /// under, and passes any other value through unchanged. Unlike the tree filters, the switch
        /// is case-sensitive.
        /// </summary>
        private void PopulatePostCapComboBox()
        {
            string system = KCD_Data.SystemType;
            switch (KCD_Data.SystemType)
            {
                case "RH5":
                    system = "R5";
                    break;
                case "RH3":
                    system = "R35";
                    break;
            }

            // Clearing first keeps repeated calls from stacking duplicate descriptions.
            cmbPostCaps.Items.Clear();

            foreach (ComponentData post in ComponentDataDictionary.Instance.GetAllPostCaps(system))
                cmbPostCaps.Items.Add(post.Description);
        }

        /// <summary>
        /// Gets or sets the list object stored in _UserSelectedColorExpanders directly, without
        /// copying it.
        /// </summary>
        public List<Expander> UserSelectedColorExpanders
        {
            get
            {
                return _UserSelectedColorExpanders;
            }
            set
            {
                _UserSelectedColorExpanders = value;
            }
        }

        /// <summary>
        /// Adds one horizontal row per colour scheme to SchemePanel: swatches for the material
        /// groups, a scheme button and an apply-to-all button. The width argument sets the scheme
        /// button's width. Any exception is written to the console, and rows built so far stay in
        /// the panel.
        /// </summary>
        private void PopulateSchemePanel(double width)
        {
            try
            {
                var schemeList = ColorManager.Instance.GetSchemeList();

                // An empty or missing scheme list triggers a reload of colour data from XML before
                // a second read.
                if (schemeList == null || schemeList.Count == 0)
                {
                    MainWindow.GetColorDataFromXML();
                    schemeList = ColorManager.Instance.GetSchemeList();
                }

                if (schemeList.Count > 0)
                {
                    foreach (string scheme in schemeList)
                    {

                        // Each row is built on the dispatcher at ContextIdle priority, and Invoke
                        // waits for that row before moving to the next scheme, so rows keep the
                        // scheme list's order.
                        Dispatcher.Invoke(() =>
                        {
                            Button btnScheme = new Button()
                            {
                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                Width = width,
                                Content = scheme
                            };

                            Brush bText = Brushes.Black;
                            Brush bBackground = Brushes.WhiteSmoke;
                            // Schemes in the custom colour dictionary get a light blue button
                            // background, so user-defined schemes stand apart from built-in ones.
                            if (ColorManager.Instance.CustomColorDictionary.ContainsKey(scheme))
                            {
                                bBackground = Utilities.ColorHelper.GetBrushFromHexString("#FFDEF1FF");
                            }

                            StackPanel schemePannel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal
                            };

                            double width1 = 10, height1 = 10;

                            // The scheme name is used as the key into ColorSchemeDictionary and
                            // must be present there. Each brush is looked up by a material name
                            // prefix.
                            SolidColorBrush PostsBrush = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Posts_");
                            SolidColorBrush PlaytuffBrush = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("PlayTuff_");
                            SolidColorBrush MetalBrush = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Wall_Metal_");
                            SolidColorBrush TubeBrush = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Crawl_Tube_LDPE_");
                            SolidColorBrush CollarBrush = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Collar");
                            SolidColorBrush HDPESolid = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Wall_HDPE_Solid_");
                            SolidColorBrush LDPESlide = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Slide_LDPE_");
                            SolidColorBrush LDPERoof = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Roof_LDPE_");
                            SolidColorBrush ClimberBrush = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Climber_Metal_");

                            // Dictionary order sets the swatch order left to right, with Posts
                            // first. HDPESolid is not a listed entry; it only replaces the metal
                            // wall swatch.
                            Dictionary<string, SolidColorBrush> brushes = new Dictionary<string, SolidColorBrush>
                        {
                            { "Posts", PostsBrush },
                            { "PlayTuff", PlaytuffBrush },
                            { "Wall - Metal", MetalBrush },
                            { "Crawl Tubes", TubeBrush },
                            { "Collars", CollarBrush },
                            { "Plastic Slides", LDPESlide },
                            { "Plastic Roofs", LDPERoof },
                            { "Climbers - Metal", ClimberBrush },
                        };




                            foreach (KeyValuePair<string, SolidColorBrush> kvp in brushes)
                            {

                                // Only the first swatch, Posts, gets a 5-unit left margin to
                                // separate the row from the panel edge. The rest get 3.
                                Rectangle rect = kvp.Key == "Posts" ? new Rectangle()
                                {
                                    Width = width1,
                                    Height = height1,
                                    ToolTip = kvp.Key,
                                    Margin = new Thickness(5, 0, 0, 0),
                                    Fill = kvp.Value
                                }
                                : new Rectangle()
                                {
                                    Width = width1,
                                    Height = height1,
                                    ToolTip = kvp.Key,
                                    Margin = new Thickness(3, 0, 0, 0),
                                    Fill = kvp.Value
                                };

                                // Only when the system type is exactly R35 does the metal wall
                                // swatch show the solid HDPE wall colour and its tooltip.
                                if (kvp.Key == "Wall - Metal" && KCD_Data.SystemType == "R35")
                                {
                                    rect.Fill = HDPESolid;
                                    rect.ToolTip = "Wall - HDPE Solid";
                                }

                                schemePannel.Children.Add(rect);

                            }

                            btnScheme.Foreground = bText;
                            btnScheme.Background = bBackground;
                            btnScheme.Margin = new Thickness(5, 0, 0, 3);
                            btnScheme.BorderThickness = new Thickness(0);
                            // The scheme name is the button's Content, which
                            // BtnSchemeChanged_Click can read from the sender.
                            btnScheme.Click += BtnSchemeChanged_Click;

                            schemePannel.Children.Add(btnScheme);

                            // Width and style are copied from GrayBtnTemplate1, and the Tag
                            // carries the scheme name so the global handler knows which scheme to
                            // apply. The glyph comes from the Segoe MDL2 Assets font.
                            Button btnApplyAll = new Button()
                            {
                                Width = GrayBtnTemplate1.Width,
                                Tag = btnScheme.Content,
                                Content = "\uE628",
                                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                Margin = new Thickness(5, 0, 0, 3),
                                BorderThickness = new Thickness(0),
                                Style = GrayBtnTemplate1.Style,
                                ToolTip = "Apply scheme to all design tabs"
                            };

                            btnApplyAll.Click += BtnGlobalSchemeChanged_Click;
                            schemePannel.Children.Add(btnApplyAll);


                            // Rows are appended after any children SchemePanel already has.
                            SchemePanel.Children.Add(schemePannel);
                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the stack trace and any rows not yet built are lost.
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
