/*
 * Fills one family node of the parts library tree with a child item for each suitable component in
 * the shared component dictionary. Candidates from that family are gathered by development,
 * pending and obsolete status. Each one is then dropped if it is already listed, unpriced,
 * omitted, obsolete for this user, wrong for the project's age range, system type or zone
 * standard, or has mounting type NA. Survivors get a header from CreateHeader, a colour keyed to
 * their status and the family mouse handler, and are added if the user's features allow their
 * status. The matching top-level node of trvLibraryParts is then bolded and returned.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GraphicsHelper;

using SQLTables;
using PDU = PlayDesigner.Data_Structures.PDU;
using CDD = PlayDesigner.Data_Structures.ComponentDataDictionary;

using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls.Primitives;
namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Returns the top-level node whose header text equals familyName, or null in three cases:
        /// the family has no entry in _masterTreeViewItems, a component's family has none, or no
        /// top-level node matches. Calling it again for the same family adds only components not
        /// yet listed, because each candidate is first checked against the node's existing
        /// children.
        /// </summary>
        public TreeViewItem PopulateLibraryTreeItem(string familyName)
        {

            // Always true here, so every item gets a StackPanel header; the colouring step casts
            // the header to StackPanel and depends on this.
            bool useHeaderStackPanel = true;

            // Receives components skipped for having no price; it is not read again within this
            // method.
            List<Data_Structures.ComponentData> zeroPriceList = new List<Data_Structures.ComponentData>();
            TreeViewItem fitem;
            // Without a family node there is nowhere to add children, so the method stops before
            // querying.
            if (_masterTreeViewItems.ContainsKey(familyName))
            {
                fitem = _masterTreeViewItems[familyName];

            }
            else
            {
                return null;
            }

            // Four status queries follow, each limited to familyName and sorted by family then
            // name: development parts, top-pending parts, active parts and obsolete parts.
            var fi = from kvp in Data_Structures.ComponentDataDictionary.Instance
                     orderby kvp.Value.Family, kvp.Value.Name
                     where ((kvp.Value.Family.ToString() == familyName) && (kvp.Value.Development.ToUpper() == "YES"))
                     select kvp.Value;

            var fj = from kvp in Data_Structures.ComponentDataDictionary.Instance
                     orderby kvp.Value.Family, kvp.Value.Name
                     where ((kvp.Value.Family.ToString() == familyName) && (kvp.Value.PendingTop.ToUpper() == "YES"))
                     select kvp.Value;

            var fk = from kvp in Data_Structures.ComponentDataDictionary.Instance
                     orderby kvp.Value.Family, kvp.Value.Name
                     where ((kvp.Value.Family.ToString() == familyName) && (kvp.Value.Obsolete.ToUpper() == "NO"))
                     select kvp.Value;

            var fl = from kvp in Data_Structures.ComponentDataDictionary.Instance
                     orderby kvp.Value.Family, kvp.Value.Name
                     where ((kvp.Value.Family.ToString() == familyName) && (kvp.Value.Obsolete.ToUpper() == "YES"))
                     select kvp.Value;

            // Union keeps the first occurrence of each component. Development parts therefore
            // lead, then top-pending, then active, then obsolete, and a part matching several
            // queries sits at its earliest position.
            var flist = fi.Union(fj).Union(fk).Union(fl);

            // Accepted component system types when the project system type is RH5 or RH3
            // respectively.
            string[] r5 = { "R5", "RH5", "RV5" };
            string[] r3 = { "R35", "RH3", "RV5" };

            List<Data_Structures.ComponentData> uniquefamilylist = new List<Data_Structures.ComponentData>();

            // For decks the active query is rebuilt so the listed deck files come first, in the
            // order of their keys from -10000 up to -9987, and every other deck follows with key
            // -1. The second orderby re-sorts the whole sequence; because the sort is stable, the
            // unlisted decks keep the family and name order. Decks already taken by the
            // development or pending queries keep their earlier place.
            if (familyName.ToUpper() == "DECKS")
            {
                //  List in same order as Excel spreadsheet.

                fk = from kvp in Data_Structures.ComponentDataDictionary.Instance
                     orderby kvp.Value.Family, kvp.Value.Name
                     orderby (kvp.Value.FileName == "S-1101-R5_DeckSquare-R5") ? -10000 :
                             (kvp.Value.FileName == "S-1101-R35_DeckSquare-R35") ? -9999 :
                             (kvp.Value.FileName == "S-1102-R5_DeckTri-R5") ? -9998 :
                             (kvp.Value.FileName == "S-1102-R35_DeckTri-R35") ? -9997 :
                             (kvp.Value.FileName == "S-1105-R5_DeckHalf-R5") ? -9996 :
                             (kvp.Value.FileName == "S-1105-R35_DeckHalf-R35") ? -9995 :
                             (kvp.Value.FileName == "S-1106-R5_DeckHalfHex4-R5") ? -9994 :
                             (kvp.Value.FileName == "S-1106-R35_DeckHalfHex4-R35") ? -9993 :
                             (kvp.Value.FileName == "S-1103-R5_DeckHalfHex5-R5") ? -9992 :
                             (kvp.Value.FileName == "S-1103-R35_DeckHalfHex5-R35") ? -9991 :
                             (kvp.Value.FileName == "S-1104-R5-90_LongDeck90") ? -9990 :
                             (kvp.Value.FileName == "S-1104-R5-90_LongDeck90_Rev2") ? -9989 :
                             (kvp.Value.FileName == "S-1107-R5_CurvedDeck-R5") ? -9988 :
                             (kvp.Value.FileName == "S-1107-R35_CurvedDeck-R35") ? -9987 : -1
                     where ((kvp.Value.Family.ToString() == familyName) && (kvp.Value.Obsolete.ToUpper() == "NO"))
                     select kvp.Value;

                flist = fi.Union(fj).Union(fk).Union(fl);

            }

            // ToList runs the combined query once, so the loop works on a fixed snapshot of the
            // candidates.
            uniquefamilylist = flist.Distinct().ToList();

            foreach (Data_Structures.ComponentData cd in uniquefamilylist)
            {

                bool familyItemExistsAlready = false;

                // Names are compared ignoring case, so a component already under the node is not
                // added twice.
                foreach (var existingItem in fitem.Items)
                {

                    if (existingItem is TreeViewItem tviItem)
                    {

                        if (tviItem.Header is StackPanel hdr)
                        {
                            // CreateHeader headers hold an inner StackPanel whose first child is
                            // the name TextBox; the type patterns make a header of any other shape
                            // count as no match.
                            bool test = (hdr.Children[0] is StackPanel containerPanel &&
                                         containerPanel.Children[0] is TextBox nameBox &&
                                         nameBox.Text.Trim().ToUpper() == cd.Name.ToUpper());

                            if (test)
                            {
                                familyItemExistsAlready = true;
                                break;
                            }


                        }

                        // Covers items whose header is still the plain name string; a StackPanel
                        // header's ToString gives its type name, so it does not match here.
                        if (tviItem.Header.ToString().ToUpper() == cd.Name.ToUpper())
                        {
                            familyItemExistsAlready = true; break;
                        }

                    }
                }

                if (familyItemExistsAlready)
                {
                    continue;
                }

                // Price screening applies only to non-tool parts whose file name lacks BERM, and
                // only for INTERNAL, SOLD and REP user types. When pricing is shown and
                // GetPriceForPart returns 99999.00, the part goes to zeroPriceList and is left out
                // of the tree.
                if ((cd.Family.ToUpper() != "TOOLS") && (cd.FileName.ToUpper().Contains("BERM") == false) && ((Data_Structures.PDU.Instance.UserType.ToUpper() == "INTERNAL") || (Data_Structures.PDU.Instance.UserType.ToUpper() == "SOLD") || (Data_Structures.PDU.Instance.UserType.ToUpper() == "REP")))
                {

                    double priceTest = DesignTabFunctions.GetPriceForPart(cd.Partnumber);
                    if ((priceTest == 99999.00) && Data_Structures.PDU.Instance.ShowPricing)
                    {
                        zeroPriceList.Add(cd);
                        continue;
                    }
                }

                if (cd.OmitFromTreeView) { continue; }

                // Obsolete parts are shown only to the user whose name equals DevUser, or to users
                // whose features are SOLD.
                if ((cd.Obsolete.ToUpper() == "YES") && (Data_Structures.PDU.Instance.DevUser != Data_Structures.PDU.Instance.User_Name) && (Data_Structures.PDU.Instance.UserFeatures.ToUpper() != "SOLD"))
                {
                    continue;
                }

                List<string> excludedFamilies = new List<string>() { "FILLERS", "POST CAPS", "POSTS", "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP", "FREENOTES HARMONY PARK - IG", "FREENOTES HARMONY PARK - SM" };


                // Age filtering is skipped for site furnishing projects and for the listed
                // families; otherwise a part is dropped when its flag for the project's age range
                // is NO. For example, with AgeRange AGE2_5 a part whose Age2_5 entry is no is
                // hidden, while a range matching none of the seven checks keeps every part.
                if ((KCD_Data.ProductType.ToUpper() != "SITE_FURNISHINGS") && !excludedFamilies.Contains(cd.Family.ToUpper()))
                {
                    if ((KCD_Data.AgeRange.ToUpper() == "AGE6_23") && (cd.AgeSettings.AgeAppropriateFor["Age6_23"].ToUpper() == "NO"))
                    {
                        continue;
                    }

                    if ((KCD_Data.AgeRange.ToUpper() == "AGE2_5") && (cd.AgeSettings.AgeAppropriateFor["Age2_5"].ToUpper() == "NO"))
                    {
                        continue;
                    }

                    if ((KCD_Data.AgeRange.ToUpper() == "AGE2_12") && (cd.AgeSettings.AgeAppropriateFor["Age2_12"].ToUpper() == "NO"))
                    {
                        continue;
                    }

                    if ((KCD_Data.AgeRange.ToUpper() == "AGE5_12") && (cd.AgeSettings.AgeAppropriateFor["Age5_12"].ToUpper() == "NO"))
                    {
                        continue;
                    }

                    if ((KCD_Data.AgeRange.ToUpper() == "AGE9_14") && (cd.AgeSettings.AgeAppropriateFor["Age9_14"].ToUpper() == "NO"))
                    {
                        continue;
                    }

                    if ((KCD_Data.AgeRange.ToUpper() == "AGE13PLUS") && (cd.AgeSettings.AgeAppropriateFor["Age13plus"].ToUpper() == "NO"))
                    {
                        continue;
                    }

                    if ((KCD_Data.AgeRange.ToUpper() == "AGE14PLUS") && (cd.AgeSettings.AgeAppropriateFor["Age14plus"].ToUpper() == "NO"))
                    {
                        continue;
                    }
                }

                // Hide system component accoring to Standard
                if (cd.SystemType.ToUpper() != "ALL")
                {

                    // A part whose system type is not ALL must match the project's type exactly,
                    // except in RH5 and RH3 projects, which accept any type in r5 or r3. For
                    // example, an RH5 project shows R5 and RV5 parts but hides R35 parts.
                    if ((KCD_Data.SystemType.ToUpper() != "RH5") && (KCD_Data.SystemType.ToUpper() != "RH3") && (cd.SystemType.ToUpper() != KCD_Data.SystemType.ToUpper()))
                    {
                        continue;
                    }

                    if ((KCD_Data.SystemType.ToUpper() == "RH5") && (!r5.Contains(cd.SystemType.ToUpper())))
                    {
                        continue;
                    }

                    if ((KCD_Data.SystemType.ToUpper() == "RH3") && (!r3.Contains(cd.SystemType.ToUpper())))
                    {
                        continue;
                    }

                }


                // Hide items if attachment Mounting Type is NA
                if (cd.MountingType.ToUpper() == "NA") { continue; }


                // ASTM zone parts appear only when the project uses ASTM zones, and CSA zone parts
                // only when it does not; other standards pass.
                if (cd.ZoneStandard.ToUpper() == "ASTM" && !Data_Structures.ProjectProperties.Instance.ASTMUseZone) continue;
                if (cd.ZoneStandard.ToUpper() == "CSA" && Data_Structures.ProjectProperties.Instance.ASTMUseZone) continue;


                // The item goes under the node of the component's own family; a missing entry ends
                // the method with null, leaving earlier additions in place.
                if (_masterTreeViewItems.ContainsKey(cd.Family))
                {
                    fitem = _masterTreeViewItems[cd.Family];

                }
                else
                {
                    return null;
                }

                // FindResource searches resources upward from this tab and throws if the style key
                // is not found.
                var reducedReducedTreeViewItemStyle = FindResource("ReducedIndentTreeViewItemStyle") as Style;

                // Tag carries the component so handlers can reach it from the item; the plain name
                // header is replaced just below.
                TreeViewItem item = new TreeViewItem
                {
                    Header = cd.Name,
                    Tag = cd,
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Background = Brushes.Transparent,
                    Style = reducedReducedTreeViewItemStyle
                };


                if (useHeaderStackPanel)
                {
                    double priceVal = DesignTabFunctions.GetPriceForPart(cd.Partnumber);
                    item.Header = CreateHeader(cd, priceVal, false);

                }


                item.MouseLeftButtonDown += this.TVI_Family_MouseDown;

                var RH5greencolor = Converter.GetBrushFromHexString("#FF808080");
                var Rh3greencolor = Converter.GetBrushFromHexString("#FF1E9E1E");

                var RH5Bluecolor = Converter.GetBrushFromHexString("#FF0056FF");
                var Rh3Bluecolor = Converter.GetBrushFromHexString("#FF0051D1");

                // Colour rules run in order and the last matching one wins: attachments blue,
                // discontinued red, obsolete RH5greencolor, pending Rh3greencolor or green,
                // development RH5Bluecolor or Rh3Bluecolor. Within the pending and development
                // pairs, the choice depends on whether the part allows attachments. A discontinued
                // development part with attachments therefore ends up RH5Bluecolor.
                if (useHeaderStackPanel)
                {
                    // These casts assume the same CreateHeader layout the duplicate check relies
                    // on.
                    StackPanel stackpanel = (item.Header as StackPanel).Children[0] as StackPanel;
                    TextBox txtblock = stackpanel.Children[0] as TextBox;
                    if (cd.AllowedAttachments.Count > 0)
                    {
                        txtblock.Foreground = Brushes.Blue;
                    }


                    if (cd.Discontinue)
                    {
                        txtblock.Foreground = Brushes.Red;
                    }


                    if (cd.Obsolete.ToUpper() == "YES")
                    {
                        txtblock.Foreground = RH5greencolor;
                    }

                    if ((cd.Pending.ToUpper() == "YES") || (cd.PendingTop.ToUpper() == "YES"))
                    {
                        if (cd.AllowedAttachments.Count > 0)
                        {
                            txtblock.Foreground = Rh3greencolor;
                        }
                        else
                        {
                            txtblock.Foreground = Brushes.Green;
                        }

                    }

                    if (cd.Development.ToUpper() == "YES")
                    {
                        if (cd.AllowedAttachments.Count > 0)
                        {
                            txtblock.Foreground = RH5Bluecolor;
                        }
                        else
                        {
                            txtblock.Foreground = Rh3Bluecolor;
                        }
                    }


                    // Parts whose file name is in MainWindow.TaggedItems get a yellow name
                    // background; a null file name is looked up as an empty string.
                    if (MainWindow.TaggedItems.Contains(cd.FileName ?? "")) txtblock.Background = Brushes.Yellow;

                }


                bool isServiceUser = Data_Structures.PDU.Instance.UserFeatures.ToUpper() == "DEV" || Data_Structures.PDU.Instance.UserFeatures.ToUpper() == "ADMIN";
                bool isNotSalesRep = Data_Structures.PDU.Instance.UserFeatures.ToUpper() != "REP";

                bool isPendingTest = cd.Pending.ToUpper() == "YES" || cd.PendingTop.ToUpper() == "YES";
                bool isDevelopmentTest = cd.Development.ToUpper() == "YES";


                // Released parts are always added, and pending parts only for users whose features
                // are not REP. Development parts, pending or not, are added only for DEV or ADMIN
                // users. An item that fails its branch is built but never added.
                if (!isPendingTest && !isDevelopmentTest)
                {
                    fitem.Items.Add(item);
                }
                else if (isPendingTest & isNotSalesRep && !isDevelopmentTest)
                {
                    fitem.Items.Add(item);
                }
                else if (isDevelopmentTest & isServiceUser)
                {
                    fitem.Items.Add(item);

                }
            }

            TreeViewItem parentItem = null;

            // Searching the parent node in the tree view.
            foreach (TreeViewItem parent in trvLibraryParts.Items)
            {
                // Every matching top-level node is bolded, and if several match, the last one is
                // returned.
                if (parent.Header.ToString() == familyName)
                {
                    parent.FontWeight = FontWeights.DemiBold;
                    parentItem = parent;
                }

            }

            // Null when no top-level node has the family's name.
            if (parentItem == null) return null;
            return parentItem;
        }
    }
}
