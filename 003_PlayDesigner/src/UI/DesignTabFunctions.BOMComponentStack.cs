/*
 * Builds WPF rows that show XML-backed data and write edits back into that data. Each editable
 * TextBox holds its backing XElement or XAttribute in Tag, and the shared Textbox_TextChanged
 * handler copies the box's text into it on every change. CreateStructureItemRow lays out label and
 * text box pairs from a dictionary. CreateBOMComponentStack builds one collapsible, colour-banded
 * panel per BOM component. Each panel holds name, part number, quantity, package type, and then
 * either a colour id or configuration attributes, with colour swatches looked up in ColorManager.
 * Whether the editable boxes accept typing comes from the class's readonlyTb flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using System.Xml.Linq;
using System.Windows.Controls;

using PlayDesignerData.COLOR;
using COLOR = PlayDesignerData.COLOR;
using PlayDesigner.Utilities;
using System.Linq;
using PlayDesigner.Data_Structures;
using System.Drawing.Printing;
using System.Windows.Threading;
using MathHelper;
using StringHelper;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Appends one bold label (the dictionary key) and one text box (the XMLData Content) per
        /// pair, in the dictionary's enumeration order. An empty dictionary adds nothing. Each
        /// box's Tag is set to pair.Value.Object, so typing in it changes that XML node through
        /// Textbox_TextChanged.
        /// </summary>
        private static void CreateStructureItemRow(Dictionary<string, XMLData> RowDictionary, StackPanel RowStack, double lblWidth, double tbWidth)
        {
            foreach (KeyValuePair<string, XMLData> pair in RowDictionary)
            {
                //Create label for the row
                Label label = new Label
                {
                    Content = pair.Key,
                    FontWeight = FontWeights.Bold,
                    Width = lblWidth,
                    Height = 26,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                // Label and text box go straight into RowStack as siblings, with no per-pair
                // container, so RowStack's own orientation decides how pairs line up.
                RowStack.Children.Add(label);

                //Create textbox for the row
                TextBox textbox = new TextBox
                {
                    Text = pair.Value.Content,
                    Width = tbWidth,
                    Height = 26,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    IsReadOnly = readonlyTb,
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    Tag = pair.Value.Object
                };
                // The handler is attached after the initializer has set Text. Filling in the
                // starting value therefore does not trigger a write-back; only later changes do.
                textbox.TextChanged += Textbox_TextChanged;
                RowStack.Children.Add(textbox);
            }
        }
        /// <summary>
        /// Shared write-back for every editable box in this class. Each text change copies the
        /// whole current text into the object in Tag: XElement.Value replaces the element's content
        /// with that text, and XAttribute.Value replaces the attribute value.
        /// </summary>
        private static void Textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;

                // A null Tag, or a Tag of any other type, is ignored, so the edit stays only in
                // the box and reaches no XML.
                if (tb.Tag != null)
                {
                    // XElement and XAttribute are checked separately because they share no Value
                    // member through a common base type.
                    if (tb.Tag is XElement)
                    {
                        (tb.Tag as XElement).Value = tb.Text;
                    }
                    else if (tb.Tag is XAttribute)
                    {
                        (tb.Tag as XAttribute).Value = tb.Text;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the panel for one BOM component and appends it to RowStack inside an Expander.
        /// bomCount only picks the band colour: an odd count gives LightBlue and an even one gives
        /// the #FFC3EEFC brush. For example, 3 gives LightBlue and 4 gives the other brush, so
        /// passing consecutive counts alternates the bands.
        /// </summary>
        private static void CreateBOMComponentStack(AXBOMComponent bomitem, StackPanel RowStack, double lblWidth, double tbWidth, int bomCount)
        {
            //create a stackpanel for one bom component

            StackPanel stack = new StackPanel()
            {
                Background = (bomCount % 2 != 0) ? Brushes.LightBlue : ColorHelper.GetBrushFromHexString("#FFC3EEFC"),
                Margin = new Thickness(0)
            };

            // The package tag is decided before any rows are built. A component with no
            // configuration attributes is "[Configured]" when ColorID is non-empty and "[Product]"
            // when it is empty. Any attribute at all keeps "[PCM]", whatever ColorID holds; for
            // example, two attributes and ColorID "" still give "[PCM]". The comparisons are exact
            // tests against string.Empty.
            string packageType = "[PCM]";
            if (bomitem.ConfigurationAttributes.Count == 0 && bomitem.ColorID != string.Empty)
                packageType = "[Configured]";
            else if (bomitem.ConfigurationAttributes.Count == 0 && bomitem.ColorID == string.Empty)
                packageType = "[Product]";

            //create a Name row - if it has a name
            if (bomitem.Name != string.Empty)
            {
                // The name row is built only for a non-empty Name. Its box is always read-only and
                // has no Tag or handler, so the name cannot be edited here whatever readonlyTb
                // says. It has no Width, so it sizes to its text.
                StackPanel nameRow = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 3, 0, 3)
                };

                //create the label
                Label nameLabel = new Label
                {
                    Content = "Name:",
                    FontWeight = FontWeights.Bold,
                    Width = lblWidth,
                    Height = 26,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                // Label first, then value, giving the same label-then-value layout as every other
                // row in the panel.
                nameRow.Children.Add(nameLabel);

                //create the value tb
                TextBox nameTb = new TextBox
                {
                    Text = bomitem.Name,
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Bold,
                    IsReadOnly = true,
                    Background = Brushes.Transparent,
                    Height = 26,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    BorderThickness = new Thickness(0)
                };
                // The name box is bold, unlike the normal-weight editable boxes, so the name
                // stands out as a heading line.
                nameRow.Children.Add(nameTb);
                // When the name row is present it supplies the top spacing, so the part-number row
                // below it drops its own top margin. Without a name, that row takes a top margin
                // of 3 instead.
                stack.Children.Add(nameRow);
            }

            //create a PartNumber & Quantity row
            StackPanel pnqRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = (bomitem.Name != string.Empty) ? new Thickness(0, 0, 0, 3) : new Thickness(0, 3, 0, 3)
            };

            //create the label
            Label pnLabel = new Label
            {
                Content = "PartNumber:",
                FontWeight = FontWeights.Bold,
                Width = lblWidth,
                Height = 26,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left
            };
            // This row holds, in order: part-number label and box, quantity label and box, and the
            // read-only package-type box.
            pnqRow.Children.Add(pnLabel);

            //create the value tb
            TextBox pnTb = new TextBox
            {
                Text = bomitem.PartNumber,
                FontFamily = new FontFamily("Courier New"),
                Width = tbWidth,
                Height = 26,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                IsReadOnly = readonlyTb,
                Tag = bomitem.PartNumberObj
            };
            // Part-number edits go back into PartNumberObj. If that is null or not an XML node,
            // they are kept only in the box.
            pnTb.TextChanged += Textbox_TextChanged;
            pnqRow.Children.Add(pnTb);

            // The quantity label has a fixed width of 50 rather than lblWidth, so it sits tight
            // against its box in the middle of the row.
            Label qtyLabel = new Label
            {
                Content = "Qty:",
                FontWeight = FontWeights.Bold,
                Width = 50,
                Height = 26,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left
            };
            pnqRow.Children.Add(qtyLabel);

            //create the qty textbox

            TextBox qtyTb = new TextBox
            {
                Text = bomitem.Qty,
                FontFamily = new FontFamily("Courier New"),
                Width = tbWidth,
                Height = 26,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                IsReadOnly = readonlyTb,
                Tag = bomitem.QtyObj
            };
            // Quantity is handled as plain text: whatever is typed is written to QtyObj as is,
            // with no numeric check.
            qtyTb.TextChanged += Textbox_TextChanged;
            pnqRow.Children.Add(qtyTb);

            // Shows the packageType computed above. It is read-only, untagged and has no handler,
            // so it never feeds back into the data. It is also not recomputed if ColorID or the
            // attributes change later.
            TextBox ptTb = new TextBox
            {
                Text = packageType,
                FontFamily = new FontFamily("Courier New"),
                Width = tbWidth,
                Height = 26,
                Margin = new Thickness(5, 0, 0, 0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                BorderThickness = new Thickness(0)
            };
            // The package box is added last, so it always sits at the right-hand end of the
            // part-number row.
            pnqRow.Children.Add(ptTb);

            //add the partnumber row to the stack
            stack.Children.Add(pnqRow);

            //create a ColorID row - if it has a colorID
            if (bomitem.ColorID != string.Empty)
            {
                // The colour-id row appears only for a non-empty ColorID. Configuration attributes
                // sit in the else branch, so a component that has both shows only the colour-id
                // row and not its attributes.
                StackPanel ciRow = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 3)
                };

                //create the label
                Label ciLabel = new Label
                {
                    Content = "ColorID:",
                    FontWeight = FontWeights.Bold,
                    Width = lblWidth,
                    Height = 26,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                // The label uses lblWidth like the other rows, so colour-id values line up under
                // the part numbers.
                ciRow.Children.Add(ciLabel);

                //create the value tb
                TextBox ciTb = new TextBox
                {
                    Text = bomitem.ColorID,
                    FontFamily = new FontFamily("Courier New"),
                    Width = tbWidth,
                    Height = 26,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = FontWeights.Normal,
                    BorderThickness = new Thickness(0),
                    IsReadOnly = readonlyTb,
                    Tag = bomitem.ColorIDObj
                };
                // Colour-id edits are written to ColorIDObj. The swatch next to the box reflects
                // the ColorID at build time and is not updated by the edit.
                ciTb.TextChanged += Textbox_TextChanged;
                ciRow.Children.Add(ciTb);

                //create the color preview textbox
                if (COLOR.ColorManager.Instance.AXColorValueDictionary.ContainsKey(bomitem.ColorID) && !COLOR.ColorManager.Instance.AXColorValueDictionary[bomitem.ColorID].Contains(","))
                {
                    // A dictionary entry without a comma is one colour string, shown as a single
                    // 26-wide swatch. If ColorID is not a key, neither swatch branch runs and the
                    // row shows only the label and box.
                    TextBox ctb = new TextBox
                    {
                        Text = string.Empty,
                        Width = 26,
                        Height = 26,
                        Margin = new Thickness(5, 0, 0, 0),
                        Background = Brushes.Transparent,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        BorderThickness = new Thickness(0)
                    };
                    // The background is set after the initializer, so the looked-up brush replaces
                    // the Transparent placeholder.
                    ctb.Background = ColorHelper.GetBrushFromHexString(COLOR.ColorManager.Instance.AXColorValueDictionary[bomitem.ColorID]);
                    // The swatch is an empty, borderless text box used only for its background
                    // colour; it has no Tag or handler.
                    ciRow.Children.Add(ctb);
                }
                else if (COLOR.ColorManager.Instance.AXColorValueDictionary.ContainsKey(bomitem.ColorID) && COLOR.ColorManager.Instance.AXColorValueDictionary[bomitem.ColorID].Contains(","))
                {
                    // A comma in the entry means a two-colour value. It is drawn as two 13-wide
                    // halves side by side, the same 26-wide footprint as a single swatch. Only the
                    // left half gets the 5-unit gap.
                    TextBox ctb = new TextBox
                    {
                        Text = string.Empty,
                        Width = 13,
                        Height = 26,
                        Margin = new Thickness(5, 0, 0, 0),
                        Background = Brushes.Transparent,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        BorderThickness = new Thickness(0)
                    };
                    TextBox ctb2 = new TextBox
                    {
                        Text = string.Empty,
                        Width = 13,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        Background = Brushes.Transparent,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        BorderThickness = new Thickness(0)
                    };
                    // Splitting on commas and trimming turns "#FF0000, #0000FF" into "#FF0000" and
                    // "#0000FF". Only the first two parts are used, so anything after a second
                    // comma is ignored.
                    List<string> colorValues = COLOR.ColorManager.Instance.AXColorValueDictionary[bomitem.ColorID].Split(',').ToList();
                    string colorValue1 = colorValues[0].Trim();
                    string colorValue2 = colorValues[1].Trim();
                    ctb.Background = ColorHelper.GetBrushFromHexString(colorValue1);
                    ctb2.Background = ColorHelper.GetBrushFromHexString(colorValue2);
                    ciRow.Children.Add(ctb);
                    ciRow.Children.Add(ctb2);
                }
                // The colour-id row is added once, after any swatches, so the swatches appear to
                // the right of the editable box.
                stack.Children.Add(ciRow);
            }
            else if (bomitem.ConfigurationAttributes.Count > 0)
            {
                // A heading label with no fixed width, placed above the attribute rows and only
                // when at least one attribute exists.
                Label configList = new Label
                {
                    Content = "ConfigurationAttributes:",
                    FontWeight = FontWeights.Bold,
                    Height = 26,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                stack.Children.Add(configList);

                foreach (AXConfigurationAttribute configItem in bomitem.ConfigurationAttributes)
                {
                    // Every attribute row gets a top margin of 3, and only the last one also gets
                    // a bottom margin of 3 to separate the panel's end. Last() is evaluated again
                    // on each pass, and the check compares the current item with the last element
                    // using !=.
                    StackPanel configRow = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = (configItem != bomitem.ConfigurationAttributes.Last()) ? new Thickness(0, 3, 0, 0) : new Thickness(0, 3, 0, 3)
                    };

                    Label configNameLabel = new Label
                    {
                        Content = "Name:",
                        FontWeight = FontWeights.Bold,
                        Width = lblWidth,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Left
                    };
                    // Each attribute row holds, in order: name label, name box, value label, value
                    // box, then any swatch.
                    configRow.Children.Add(configNameLabel);

                    // Configuration name and value boxes follow readonlyTb like the other editable
                    // boxes.
                    TextBox configNameTb = new TextBox
                    {
                        Text = configItem.name,
                        FontFamily = new FontFamily("Courier New"),
                        Width = 400,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        BorderThickness = new Thickness(0),
                        IsReadOnly = readonlyTb,
                        Tag = configItem.nameObj
                    };
                    // Attribute-name edits are written into nameObj. The name box has a fixed
                    // width of 400 rather than tbWidth, so long attribute names stay readable.
                    configNameTb.TextChanged += Textbox_TextChanged;
                    configRow.Children.Add(configNameTb);

                    Label configValueLabel = new Label
                    {
                        Content = "Value:",
                        FontWeight = FontWeights.Bold,
                        Width = 50,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Left
                    };
                    // The value label has the same fixed 50 width as the quantity label above.
                    configRow.Children.Add(configValueLabel);

                    // Attribute-value edits go into valueObj. As with ColorID, the swatch that
                    // follows is chosen once, from the value at build time.
                    TextBox configValueTb = new TextBox
                    {
                        Text = configItem.value,
                        FontFamily = new FontFamily("Courier New"),
                        Width = tbWidth,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        BorderThickness = new Thickness(0),
                        IsReadOnly = readonlyTb,
                        Tag = configItem.valueObj
                    };
                    configValueTb.TextChanged += Textbox_TextChanged;
                    configRow.Children.Add(configValueTb);

                    // An attribute value is looked up as a colour id. Empty values are excluded
                    // first, so no lookup is made with an empty key, and values that are not keys
                    // get no swatch. One colour string gives a 26-wide swatch.
                    if (configItem.value != string.Empty && COLOR.ColorManager.Instance.AXColorValueDictionary.ContainsKey(configItem.value) && !COLOR.ColorManager.Instance.AXColorValueDictionary[configItem.value].Contains(","))
                    {
                        TextBox ctb = new TextBox
                        {
                            Text = string.Empty,
                            Width = 26,
                            Height = 26,
                            Margin = new Thickness(5, 0, 0, 0),
                            Background = Brushes.Transparent,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal,
                            BorderThickness = new Thickness(0)
                        };
                        // As in the colour-id row, the looked-up brush replaces the Transparent
                        // set in the initializer.
                        ctb.Background = ColorHelper.GetBrushFromHexString(COLOR.ColorManager.Instance.AXColorValueDictionary[configItem.value]);
                        configRow.Children.Add(ctb);
                    }
                    else if (configItem.value != string.Empty && COLOR.ColorManager.Instance.AXColorValueDictionary.ContainsKey(configItem.value) && COLOR.ColorManager.Instance.AXColorValueDictionary[configItem.value].Contains(","))
                    {
                        // A comma-separated entry is drawn as two 13-wide halves, the same layout
                        // as the two-colour ColorID swatch.
                        TextBox ctb = new TextBox
                        {
                            Text = string.Empty,
                            Width = 13,
                            Height = 26,
                            Margin = new Thickness(5, 0, 0, 0),
                            Background = Brushes.Transparent,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal,
                            BorderThickness = new Thickness(0)
                        };
                        TextBox ctb2 = new TextBox
                        {
                            Text = string.Empty,
                            Width = 13,
                            Height = 26,
                            Margin = new Thickness(0, 0, 0, 0),
                            Background = Brushes.Transparent,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal,
                            BorderThickness = new Thickness(0)
                        };
                        // The value is split and trimmed just like the ColorID case, and only the
                        // first two parts are shown.
                        List<string> colorValues = COLOR.ColorManager.Instance.AXColorValueDictionary[configItem.value].Split(',').ToList();
                        string colorValue1 = colorValues[0].Trim();
                        string colorValue2 = colorValues[1].Trim();
                        ctb.Background = ColorHelper.GetBrushFromHexString(colorValue1);
                        ctb2.Background = ColorHelper.GetBrushFromHexString(colorValue2);
                        configRow.Children.Add(ctb);
                        configRow.Children.Add(ctb2);
                    }
                    // Each attribute row is appended in the collection's order, directly under the
                    // heading label.
                    stack.Children.Add(configRow);
                }
            }

            //create the expander
            Expander exp = new Expander
            {
                IsExpanded = true,
                FontWeight = FontWeights.Bold,
                FontSize = 12
            };
            // The header shows "PartNumber - Name" when a name exists; for example, "1001" and
            // "Panel" give "1001 - Panel". Otherwise it shows the part number alone. It is read
            // once here and does not follow later edits to the part-number box.
            if (bomitem.Name != string.Empty)
            {
                exp.Header = string.Format("{0} - {1}", bomitem.PartNumber, bomitem.Name);
            }
            else
                exp.Header = bomitem.PartNumber;
            // The whole panel becomes the Expander's content. The Expander starts open, so every
            // component is visible until the user collapses it.
            exp.Content = stack;

            // Each call adds exactly one Expander to RowStack, so components appear in the order
            // the caller passes them.
            RowStack.Children.Add(exp);
        }
    }
}
