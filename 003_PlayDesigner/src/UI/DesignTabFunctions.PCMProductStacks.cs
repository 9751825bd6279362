/*
 * Builds the WPF panels that show one bill-of-materials entry each (a PCM item, a predefined
 * variant or a product) and appends each panel to a row StackPanel supplied by the caller. Each
 * method uses its count argument to alternate between two background shades. It then adds an
 * optional bold name row and a horizontal row holding part number, quantity and a fixed bracketed
 * tag. Every text box is wired to the same Textbox_TextChanged handler and carries the item's
 * matching ...Obj member in its Tag. Editable boxes take their read-only state from the shared
 * readonlyTb field. Color values are looked up in ColorManager.Instance.AXColorValueDictionary: an
 * entry without a comma draws one square swatch, and an entry with a comma draws two half-width
 * swatches.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using static System.Net.Mime.MediaTypeNames;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {

        /// <summary>
        /// Adds one PCM block to RowStack: an optional name row, a part-number/qty/tag row, then a
        /// heading and one row per configuration attribute, with color swatches where the attribute
        /// value is a known color key. The parity of pcmCount picks the shade. For example, 3 % 2
        /// is 1, so it uses LightGreen, while 4 % 2 is 0, so it uses the hex brush. A negative odd
        /// count gives -1, which is also non-zero and so also picks LightGreen.
        /// </summary>
        private static void CreatePCMComponentStack(AXPCMItem pcmitem, StackPanel RowStack, double lblWidth, double tbWidth, int pcmCount)
        {
            StackPanel PCMComponentStack = new StackPanel()
            {
                Background = pcmCount % 2 != 0 ? Brushes.LightGreen : PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFAEFFAE"),
                Margin = new Thickness(0),
            };

            // The text for the read-only third column of the part-number row, which marks this
            // block's kind.
            string pcmLabel = "[PCM]";

            // Only the exact empty string skips the name row. A null Name is not equal to
            // string.Empty, so it still produces a row.
            if (pcmitem.Name != string.Empty)
            {
                StackPanel pcmStackName = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 3) };

                Label pcmLblName = new Label() { Content = "Name:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
                pcmStackName.Children.Add(pcmLblName);
                // The name box is always read-only, whatever readonlyTb says, and has no Width, so
                // it sizes to its text. It still gets the shared handler and its Tag like the
                // editable boxes.
                TextBox pcmName = new TextBox() { Text = pcmitem.Name, FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Bold, IsReadOnly = true, Background = Brushes.Transparent, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), Tag = pcmitem.NameObj };
                pcmName.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
                pcmStackName.Children.Add(pcmName);

                PCMComponentStack.Children.Add(pcmStackName);
            }

            // When the name row exists, its 3-unit bottom margin already separates the two rows,
            // so this row drops its top margin. Without a name row it takes a top margin of 3 so
            // the block does not touch the panel above.
            StackPanel pcmStackPartNumber = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = pcmitem.Name != string.Empty ? new Thickness(0, 0, 0, 3) : new Thickness(0, 3, 0, 3) };

            Label lblPCMPartNumber = new Label() { Content = "PartNumber:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            pcmStackPartNumber.Children.Add(lblPCMPartNumber);
            // readonlyTb is a field of the class, not a parameter, so every box built here follows
            // whatever value it holds at the moment this method runs.
            TextBox PCMComponentPartNumber = new TextBox() { Text = pcmitem.PartNumber, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pcmitem.PartNumberObj };
            PCMComponentPartNumber.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
            pcmStackPartNumber.Children.Add(PCMComponentPartNumber);

            // The Qty label uses a fixed width of 50 rather than lblWidth, so it keeps its size
            // when lblWidth changes.
            Label lblPCMQty = new Label() { Content = "Qty:", FontWeight = FontWeights.Bold, Width = 50, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            pcmStackPartNumber.Children.Add(lblPCMQty);
            // Unlike the part-number box, the quantity text is centered inside its box.
            TextBox PCMComponentQty = new TextBox() { Text = pcmitem.Qty, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pcmitem.QtyObj };
            PCMComponentQty.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
            pcmStackPartNumber.Children.Add(PCMComponentQty);

            // The tag is shown in a borderless, transparent, read-only TextBox rather than a
            // Label. It has no handler and no Tag, so it is not tied to any item field.
            TextBox lblBOMLevel = new TextBox() { Text = pcmLabel, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(5, 0, 0, 0), Background = Brushes.Transparent, IsReadOnly = true, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };
            pcmStackPartNumber.Children.Add(lblBOMLevel);

            PCMComponentStack.Children.Add(pcmStackPartNumber);

            // The heading is added only when at least one attribute exists, so an item without
            // attributes shows no empty heading.
            if(pcmitem.ConfigurationAttributes.Count > 0)
            {
                Label lblRowCACOnfigurationAttributes = new Label() { Content = "ConfigurationAttributes:", FontWeight = FontWeights.Bold, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
                PCMComponentStack.Children.Add(lblRowCACOnfigurationAttributes);
            }

            foreach (AXConfigurationAttribute pcmca in pcmitem.ConfigurationAttributes)
            {
                
                // Only the row for the element returned by Last() gets a bottom margin of 3, which
                // closes off the block; all other rows get top spacing only. Last() runs again on
                // every pass. Any earlier element that compares equal to the last one also
                // receives the bottom margin.
                StackPanel pcmConfigurationAttributeStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = pcmca != pcmitem.ConfigurationAttributes.Last() ? new Thickness(0, 3, 0, 0) : new Thickness(0, 3, 0, 3) };

                Label lblPCMCAName = new Label() { Content = "Name:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
                pcmConfigurationAttributeStack.Children.Add(lblPCMCAName);
                // The attribute name box has a fixed width of 400 instead of tbWidth, so long
                // names line up the Value column across rows.
                TextBox PCMCAName = new TextBox() { Text = pcmca.name, FontFamily = new FontFamily("Courier New"), Width = 400, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pcmca.nameObj };
                PCMCAName.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
                pcmConfigurationAttributeStack.Children.Add(PCMCAName);

                Label lblPCMCAValue = new Label() { Content = "Value:", FontWeight = FontWeights.Bold, Width = 50, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
                pcmConfigurationAttributeStack.Children.Add(lblPCMCAValue);
                TextBox PCMCAValue = new TextBox() { Text = pcmca.value, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pcmca.valueObj };
                PCMCAValue.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
                pcmConfigurationAttributeStack.Children.Add(PCMCAValue);

                // An empty value skips the color lookup entirely, so the row ends after the value
                // box.
                if(pcmca.value != string.Empty)
                {
                    // The single-swatch case: the value is a dictionary key and its entry holds no
                    // comma, so the whole entry is passed to GetBrushFromHexString as one color.
                    if(ColorManager.Instance.AXColorValueDictionary.ContainsKey(pcmca.value) && !ColorManager.Instance.AXColorValueDictionary[pcmca.value].Contains(","))
                    {
                        // Width 26 matches the 26 height, so the swatch is square. It shows no
                        // text, and only its background carries meaning. The 5-unit left margin
                        // sets it apart from the value box.
                        TextBox PCMCAColor = new TextBox() { Text = string.Empty, Width = 26, Height = 26, Margin = new Thickness(5, 0, 0, 0), Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };
                        PCMCAColor.Background = PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString(ColorManager.Instance.AXColorValueDictionary[pcmca.value]);
                        pcmConfigurationAttributeStack.Children.Add(PCMCAColor);
                    }
                    else if (ColorManager.Instance.AXColorValueDictionary.ContainsKey(pcmca.value) && ColorManager.Instance.AXColorValueDictionary[pcmca.value].Contains(","))
                    {
                        // The two-color case draws two 13-wide boxes. The second has no left
                        // margin, so together they fill the same 26-wide square as a single
                        // swatch.
                        TextBox PCMCAColor1 = new TextBox() { Text = string.Empty, Width = 13, Height = 26, Margin = new Thickness(5, 0, 0, 0), Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };
                        TextBox PCMCAColor2 = new TextBox() { Text = string.Empty, Width = 13, Height = 26, Margin = new Thickness(0, 0, 0, 0), Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };

                        // An entry such as "#FF112233, #FF445566" splits into "#FF112233" and "
                        // #FF445566". Trim removes the leading space before each part becomes a
                        // brush.
                        List<string> hexValues = ColorManager.Instance.AXColorValueDictionary[pcmca.value].Split(',').ToList();

                        // This branch requires a comma, so the split always yields at least two
                        // parts and index 1 exists. Any parts after the second are ignored.
                        string c1 = hexValues[0].Trim();
                        string c2 = hexValues[1].Trim();

                        PCMCAColor1.Background = PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString(c1);
                        PCMCAColor2.Background = PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString(c2);

                        pcmConfigurationAttributeStack.Children.Add(PCMCAColor1);
                        pcmConfigurationAttributeStack.Children.Add(PCMCAColor2);
                    }
                }
                // The attribute row is added whether or not a swatch was attached, so unknown
                // values still show their name and value.
                PCMComponentStack.Children.Add(pcmConfigurationAttributeStack);
            }

            // The block is added to RowStack only after it is fully built. Blocks therefore appear
            // in the order in which the caller invokes these methods.
            RowStack.Children.Add(PCMComponentStack);
        }

        /// <summary>
        /// Adds one predefined-variant block to RowStack with the same name and part-number layout
        /// as the PCM block. In place of configuration attributes it shows an optional ColorID row
        /// with swatches. The parity of pdvCount chooses between the two hex brushes, for example 5
        /// picks the first and 6 the second.
        /// </summary>
        private static void CreatePreDefinedVariantStack(AXPreDefinedVariantItem pdvitem, StackPanel RowStack, double lblWidth, double tbWidth, int pdvCount)
        {
            StackPanel PreDefinedVariantStack = new StackPanel()
            {
                Background = pdvCount % 2 != 0 ? PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFE4DAD0") : PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFFAF0E6"),
                Margin = new Thickness(0),
            };

            // The tag shown in the third column of this block's part-number row.
            string pdvLabel = "[Configured]";

            if (pdvitem.Name != string.Empty)
            {
                // The name row uses the same margins and read-only bold name box as the PCM block,
                // so both kinds line up when stacked together.
                StackPanel pcmStackName = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 3) };

                Label pdvLblName = new Label() { Content = "Name:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
                pcmStackName.Children.Add(pdvLblName);
                TextBox pdvName = new TextBox() { Text = pdvitem.Name, FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Bold, IsReadOnly = true, Background = Brushes.Transparent, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), Tag = pdvitem.NameObj };
                pdvName.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
                pcmStackName.Children.Add(pdvName);

                PreDefinedVariantStack.Children.Add(pcmStackName);
            }

            // The top margin is 0 when the name row above already supplies 3 units of spacing, and
            // 3 otherwise, as in the PCM block.
            StackPanel pdvStackPartNumber = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = pdvitem.Name != string.Empty ? new Thickness(0, 0, 0, 3) : new Thickness(0, 3, 0, 3) };

            Label lblPDVPartNumber = new Label() { Content = "PartNumber:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            pdvStackPartNumber.Children.Add(lblPDVPartNumber);
            // The part-number and quantity boxes follow readonlyTb and store the variant's
            // PartNumberObj and QtyObj in their Tags for the shared handler.
            TextBox PDVComponentPartNumber = new TextBox() { Text = pdvitem.PartNumber, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pdvitem.PartNumberObj };
            PDVComponentPartNumber.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
            pdvStackPartNumber.Children.Add(PDVComponentPartNumber);

            Label lblPDVQty = new Label() { Content = "Qty:", FontWeight = FontWeights.Bold, Width = 50, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            pdvStackPartNumber.Children.Add(lblPDVQty);
            TextBox PDVComponentQty = new TextBox() { Text = pdvitem.Qty, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pdvitem.QtyObj };
            PDVComponentQty.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
            pdvStackPartNumber.Children.Add(PDVComponentQty);

            // The same read-only, handler-free tag box as in the PCM block, holding
            // "[Configured]".
            TextBox lblBOMLevel = new TextBox() { Text = pdvLabel, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(5, 0, 0, 0), Background = Brushes.Transparent, IsReadOnly = true, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };
            pdvStackPartNumber.Children.Add(lblBOMLevel);

            PreDefinedVariantStack.Children.Add(pdvStackPartNumber);

            // The ColorID row is built only for a non-empty ColorID, so the lookups below never
            // run on the empty string.
            if(pdvitem.ColorID != string.Empty)
            {
                // The part-number row already ends with a 3-unit bottom margin, so this row has no
                // top margin and adds its own 3 below.
                StackPanel pdvStackColorID = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3) };

                Label lblPDVColorID = new Label() { Content = "ColorID:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
                pdvStackColorID.Children.Add(lblPDVColorID);
                // The ColorID value is editable under readonlyTb like the other fields. Its
                // swatches are built once here and are not rebuilt by this method when the text
                // changes.
                TextBox PDVColorID = new TextBox() { Text = pdvitem.ColorID, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pdvitem.ColorIDObj };
                PDVColorID.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
                pdvStackColorID.Children.Add(PDVColorID);

                // A ColorID that is a key whose entry holds no comma is drawn as one 26-wide
                // square swatch, using the same rule as the attribute values.
                if (ColorManager.Instance.AXColorValueDictionary.ContainsKey(pdvitem.ColorID) && !ColorManager.Instance.AXColorValueDictionary[pdvitem.ColorID].Contains(","))
                {
                    TextBox PCMCAColor = new TextBox() { Text = string.Empty, Width = 26, Height = 26, Margin = new Thickness(5, 0, 0, 0), Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0) };
                    PCMCAColor.Background = PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString(ColorManager.Instance.AXColorValueDictionary[pdvitem.ColorID]);
                    pdvStackColorID.Children.Add(PCMCAColor);
                }
                else if (ColorManager.Instance.AXColorValueDictionary.ContainsKey(pdvitem.ColorID) && ColorManager.Instance.AXColorValueDictionary[pdvitem.ColorID].Contains(","))
                {
                    // Two 13-wide halves with no gap between them make up one square, in the same
                    // way as the two-color attribute swatch.
                    TextBox PCMCAColor1 = new TextBox() { Text = string.Empty, Width = 13, Height = 26, Margin = new Thickness(5, 0, 0, 0), Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };
                    TextBox PCMCAColor2 = new TextBox() { Text = string.Empty, Width = 13, Height = 26, Margin = new Thickness(0, 0, 0, 0), Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };

                    // As with attributes, only the first two comma-separated parts are used, each
                    // trimmed of surrounding spaces before conversion.
                    List<string> hexValues = ColorManager.Instance.AXColorValueDictionary[pdvitem.ColorID].Split(',').ToList();

                    string c1 = hexValues[0].Trim();
                    string c2 = hexValues[1].Trim();

                    PCMCAColor1.Background = PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString(c1);
                    PCMCAColor2.Background = PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString(c2);

                    pdvStackColorID.Children.Add(PCMCAColor1);
                    pdvStackColorID.Children.Add(PCMCAColor2);
                }
                // The ColorID row is added even when the ID is not a dictionary key; in that case
                // it simply has no swatch.
                PreDefinedVariantStack.Children.Add(pdvStackColorID);
            }

            // The variant block is added to the caller's row only after all of its optional rows
            // are in place.
            RowStack.Children.Add(PreDefinedVariantStack);

        }

        /// <summary>
        /// Adds one product block to RowStack with only the name and part-number rows, and no
        /// attribute or color rows. The parity of bomCount chooses LightGray for odd counts, such
        /// as 1 or 3, and the hex brush for even counts, including 0.
        /// </summary>
        private static void CreateProductStack(AXProductItem pitem, StackPanel RowStack, double lblWidth, double tbWidth, int bomCount)
        {
            StackPanel ProductStack = new StackPanel()
            {
                Background = bomCount % 2 != 0 ? Brushes.LightGray : PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFEBEBEB"),
                Margin = new Thickness(0),
            };

            // Despite the variable name, this holds the product tag shown in the third column.
            string pcmLabel = "[Product]";

            if (pitem.Name != string.Empty)
            {
                // The name row uses the same margins, widths and read-only name box as the other
                // two kinds, so mixed blocks align.
                StackPanel pcmStackName = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 3) };

                Label pcmLblName = new Label() { Content = "Name:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
                pcmStackName.Children.Add(pcmLblName);
                TextBox pcmName = new TextBox() { Text = pitem.Name, FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Bold, IsReadOnly = true, Background = Brushes.Transparent, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), Tag = pitem.NameObj };
                pcmName.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
                pcmStackName.Children.Add(pcmName);

                ProductStack.Children.Add(pcmStackName);
            }

            // Same spacing rule as the other kinds: no top margin when the name row precedes this
            // row, and 3 when it does not.
            StackPanel pStackPartNumber = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = pitem.Name != string.Empty ? new Thickness(0, 0, 0, 3) : new Thickness(0, 3, 0, 3) };

            Label lblPPartNumber = new Label() { Content = "PartNumber:", FontWeight = FontWeights.Bold, Width = lblWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            pStackPartNumber.Children.Add(lblPPartNumber);
            // The part number is editable under readonlyTb, with the product's PartNumberObj in
            // its Tag for the shared handler.
            TextBox PComponentPartNumber = new TextBox() { Text = pitem.PartNumber, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pitem.PartNumberObj };
            PComponentPartNumber.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
            pStackPartNumber.Children.Add(PComponentPartNumber);

            Label lblPQty = new Label() { Content = "Qty:", FontWeight = FontWeights.Bold, Width = 50, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Left };
            pStackPartNumber.Children.Add(lblPQty);
            // The quantity box is centered and editable under readonlyTb, like the quantity boxes
            // of the other two kinds.
            TextBox PComponentQty = new TextBox() { Text = pitem.Qty, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(0, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, IsReadOnly = readonlyTb, Tag = pitem.QtyObj };
            PComponentQty.TextChanged += new TextChangedEventHandler(Textbox_TextChanged);
            pStackPartNumber.Children.Add(PComponentQty);

            // The read-only tag box holding "[Product]", with no handler and no Tag.
            TextBox lblBOMLevel = new TextBox() { Text = pcmLabel, FontFamily = new FontFamily("Courier New"), Width = tbWidth, Height = 26, Margin = new Thickness(5, 0, 0, 0), Background = Brushes.Transparent, IsReadOnly = true, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal, BorderThickness = new Thickness(0) };
            pStackPartNumber.Children.Add(lblBOMLevel);

            ProductStack.Children.Add(pStackPartNumber);

            // The product block ends with the part-number row and is added to RowStack directly
            // after it.
            RowStack.Children.Add(ProductStack);
        }
    }
}
