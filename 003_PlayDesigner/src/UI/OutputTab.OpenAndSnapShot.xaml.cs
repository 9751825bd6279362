/*
 * Builds and captures the output tab's canvas: text-box context-menu actions, unit switching,
 * use-zone bounds, reloading saved elements from XML, and rendering the canvas to bitmaps. Each
 * context-menu handler finds its text box through the menu's PlacementTarget, changes it, then
 * rebuilds that box's menu. Open and the two Read methods parse each element's ControlDescription
 * attribute as XAML and restore extra state from sibling XML nodes. CanvasSnapShot and SnapShot
 * hide text-box borders, render with a VisualBrush into a RenderTargetBitmap, and turn the borders
 * back on. Most public methods catch and discard every exception.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;
using System.Xml;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputTab.xaml
    /// </summary>
    public partial class OutputTab : TabItem
    {
        #region features

        /// <summary>
        /// Finds the clicked box through the MenuItem's parent ContextMenu and its PlacementTarget,
        /// then calls MoveToOrigin on it. If the item is not directly under a ContextMenu, or the
        /// target is not a QuavivanTextBox, a null reference is thrown and swallowed, so nothing
        /// happens.
        /// </summary>
        private void moveToOriginItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var me = sender as MenuItem;
                var contextMenu = me.Parent as ContextMenu;
                var tb = contextMenu.PlacementTarget as QuavivanTextBox;
                tb.MoveToOrigin();
            }
            catch { }
        }

        /// <summary>
        /// Does not move anything itself. It stores the menu's target box in _tbMove and sets
        /// _textMoveActive, so both fields are shared state with whatever code reads them.
        /// </summary>
        private void moveItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var me = sender as MenuItem;
                var contextMenu = me.Parent as ContextMenu;
                _tbMove = contextMenu.PlacementTarget as TextBox;
                _textMoveActive = true;
            }
            catch { }
        }

        /// <summary>
        /// Double-clicking arms the same move state as the Move menu item. If the sender is not a
        /// TextBox, _tbMove becomes null while _textMoveActive is still true.
        /// </summary>
        private void Textbox_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _textMoveActive = true;
                _tbMove = sender as TextBox;
            }
            catch { }
        }

        /// <summary>
        /// Stores the target box in _tbMove and sets _textResizeActive. Like the move handler, it
        /// only arms state and does no resizing here.
        /// </summary>
        private void resizeItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var me = sender as MenuItem;
                var contextMenu = me.Parent as ContextMenu;
                _tbMove = contextMenu.PlacementTarget as TextBox;
                _textResizeActive = true;
            }
            catch { }
        }

        /// <summary>
        /// Auto-fits the target box. QuavivanTextBox is tested before plain TextBox so that it gets
        /// its own resize and menu builder.
        /// </summary>
        private void tb_AutoResize(object sender, RoutedEventArgs e)
        {
            try
            {
                var me = sender as MenuItem;
                var contextMenu = me.Parent as ContextMenu;
                if (contextMenu.PlacementTarget is QuavivanTextBox)
                {
                    QuavivanTextBox tb1 = contextMenu.PlacementTarget as QuavivanTextBox;
                    ResizeQuavivanTextBox(tb1);
                    tb1.ContextMenu = new ContextMenu();
                    SetQuavivanContextMenu(tb1);
                }
                else if (contextMenu.PlacementTarget is TextBox)
                {
                    TextBox tb = contextMenu.PlacementTarget as TextBox;
                    // Any non-null Tag sends the box to the fixed-size table. A box loaded with
                    // TBDATA always has a Tag, for example the layer "0", so it takes this path.
                    // Such a tag matches no case and only the font-12 doubling applies.
                    if (tb.Tag != null)
                    {
                        SizeTaggedTextBox(tb);
                    }
                    else
                    {

                        // Untagged boxes are sized to their text, then given a new empty
                        // ContextMenu that SetTextBoxContextMenu fills.
                        ResizeTextBoxToText(tb);
                        tb.ContextMenu = new ContextMenu();
                        SetTextBoxContextMenu(tb);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The fixed size of a note text box, by its tag (as SoldNotesCb places them), doubled at
        /// font 12.
        /// </summary>
        internal static void SizeTaggedTextBox(TextBox tb)
        {
            // Tag must not be null, because ToString would throw. Matching is case-insensitive
            // through ToUpper. A tag that matches no case leaves Width and Height as they were
            // before the scaling below.
            switch (tb.Tag.ToString().ToUpper())
            {
                case "!GENERAL":
                    tb.Width = 105;
                    tb.Height = 230;
                    break;
                case "!BRATEDOR":
                    tb.Width = 135;
                    tb.Height = 99;
                    break;
                case "!NOT":
                    tb.Width = 133;
                    tb.Height = 67;
                    break;
                case "!BERM":
                    tb.Width = 126;
                    tb.Height = 64;
                    break;
                case "!SIGNATURE":
                    tb.Width = 190;
                    tb.Height = 19;
                    break;
                case "!SURFACING":
                    tb.Width = 150;
                    tb.Height = 19;
                    break;
            }
            // The multiplier is 2 only at exactly font 12 and is otherwise 1, so other sizes above
            // 6 keep the table values. For example, "!BERM" at font 12 gives 252 by 128. At font 6
            // or below the block is skipped.
            if (tb.FontSize > 6)
            {
                double multiplier = 1;
                if (tb.FontSize == 12) multiplier = 2;
                tb.Width = (tb.Width * multiplier);
                tb.Height = (tb.Height * multiplier);
            }
        }

        /// <summary>
        /// Grows the font by one point, but only while the result stays at or below _MaxFontSize.
        /// At the limit the size is unchanged, yet the box is still refit and its menu rebuilt.
        /// </summary>
        private void textSizeIncreaseItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var me = sender as MenuItem;
                var contextMenu = me.Parent as ContextMenu;
                if (contextMenu.PlacementTarget is QuavivanTextBox)
                {
                    QuavivanTextBox tb = contextMenu.PlacementTarget as QuavivanTextBox;
                    if (tb.FontSize + 1 <= _MaxFontSize) tb.FontSize += 1;
                    // An empty box is not refit, so it keeps its current width and height at the
                    // new font size.
                    if (tb.Text != "")
                    {
                        ResizeQuavivanTextBox(tb);
                    }
                    // The menu is always replaced with a fresh one and repopulated, even when no
                    // resize took place.
                    tb.ContextMenu = new ContextMenu();
                    SetQuavivanContextMenu(tb);
                }
                else if (contextMenu.PlacementTarget is TextBox)
                {
                    TextBox tb = contextMenu.PlacementTarget as TextBox;
                    if (tb.FontSize + 1 <= _MaxFontSize) tb.FontSize += 1;
                    if (tb.Text != "")
                    {
                        ResizeTextBoxToText(tb);
                    }
                    tb.ContextMenu = new ContextMenu();
                    SetTextBoxContextMenu(tb);
                }
            }
            catch { }
        }

        /// <summary>
        /// Mirror of the increase handler: the font shrinks by one only while the result stays at
        /// or above _MinFontSize, with the same refit and menu rebuild.
        /// </summary>
        private void textSizeDecreaseItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var me = sender as MenuItem;
                var contextMenu = me.Parent as ContextMenu;
                if (contextMenu.PlacementTarget is QuavivanTextBox)
                {
                    QuavivanTextBox tb = contextMenu.PlacementTarget as QuavivanTextBox;
                    if (tb.FontSize - 1 >= _MinFontSize) tb.FontSize -= 1;
                    if (tb.Text != "")
                    {
                        ResizeQuavivanTextBox(tb);
                    }
                    tb.ContextMenu = new ContextMenu();
                    SetQuavivanContextMenu(tb);
                }
                else if (contextMenu.PlacementTarget is TextBox)
                {
                    TextBox tb = contextMenu.PlacementTarget as TextBox;
                    if (tb.FontSize - 1 >= _MinFontSize) tb.FontSize -= 1;
                    if (tb.Text != "")
                    {
                        ResizeTextBoxToText(tb);
                    }
                    tb.ContextMenu = new ContextMenu();
                    SetTextBoxContextMenu(tb);
                }
            }
            catch { }
        }

        #endregion features

        private void TabItem_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Syncs the units button with DimensionInformation.Instance.MetricUnits. The button gets
        /// the tag and template of the other unit system from the one currently selected.
        /// </summary>
        public void SetUnits()
        {
            try
            {
                // Only site plans carry a dimension canvas. For them, GetDimensions refreshes the
                // shared dimension data, and the old canvas is removed from the panel and
                // replaced.
                if (_outputTabType == OutputType.SITEPLAN)
                {
                    this.GetDimensions();
                    // The old canvas's LayoutTransform is saved before removal, so the replacement
                    // canvas keeps the same zoom or scale.
                    var tempLayoutTransform = this._DimCanvas.LayoutTransform;
                    this.OT_DesignPanel.Children.Remove(this._DimCanvas);

                    if (!DimensionInformation.Instance.MetricUnits)
                    {
                        btnSetUnits.Tag = "Metric";
                        btnSetUnits.Template = this.FindResource("UseMetricUnitsTemplate") as ControlTemplate;
                        this._DimCanvas = DimensionInformation.Instance.DimensionCanvas;
                        this._DimCanvas.LayoutTransform = tempLayoutTransform;
                        // The translation is reset to zero, so the new canvas does not inherit any
                        // offset in its RenderTransform.
                        this._DimCanvas.RenderTransform = new TranslateTransform(0, 0);
                        this.OT_DesignPanel.Children.Add(this._DimCanvas);
                    }
                    else
                    {
                        this.GetDimensions();
                        btnSetUnits.Tag = "English";
                        btnSetUnits.Template = this.FindResource("UseEnglishUnitsTemplate") as ControlTemplate;
                        this._DimCanvas = DimensionInformation.Instance.DimensionCanvas;
                        this._DimCanvas.LayoutTransform = tempLayoutTransform;
                        this._DimCanvas.RenderTransform = new TranslateTransform(0, 0);
                        this.OT_DesignPanel.Children.Add(this._DimCanvas);
                    }
                }
                else
                {
                    if (!DimensionInformation.Instance.MetricUnits)
                    {
                        btnSetUnits.Tag = "Metric";
                        btnSetUnits.Template = this.FindResource("UseMetricUnitsTemplate") as ControlTemplate;
                    }
                    else
                    {
                        btnSetUnits.Tag = "English";
                        btnSetUnits.Template = this.FindResource("UseEnglishUnitsTemplate") as ControlTemplate;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same steps as SetUnits. Task.Run immediately marshals all of the work back with
        /// Dispatcher.Invoke, so every element change happens on the UI thread. The returned task
        /// completes once that work has finished.
        /// </summary>
        public async Task SetUnitsAsync()
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (_outputTabType == OutputType.SITEPLAN)
                        {
                            this.GetDimensions();
                            var tempLayoutTransform = this._DimCanvas.LayoutTransform;
                            this.OT_DesignPanel.Children.Remove(this._DimCanvas);

                            if (!DimensionInformation.Instance.MetricUnits)
                            {
                                btnSetUnits.Tag = "Metric";
                                btnSetUnits.Template = this.FindResource("UseMetricUnitsTemplate") as ControlTemplate;
                                this._DimCanvas = DimensionInformation.Instance.DimensionCanvas;
                                this._DimCanvas.LayoutTransform = tempLayoutTransform;
                                this._DimCanvas.RenderTransform = new TranslateTransform(0, 0);
                                this.OT_DesignPanel.Children.Add(this._DimCanvas);
                            }
                            else
                            {
                                this.GetDimensions();
                                btnSetUnits.Tag = "English";
                                btnSetUnits.Template = this.FindResource("UseEnglishUnitsTemplate") as ControlTemplate;
                                this._DimCanvas = DimensionInformation.Instance.DimensionCanvas;
                                this._DimCanvas.LayoutTransform = tempLayoutTransform;
                                this._DimCanvas.RenderTransform = new TranslateTransform(0, 0);
                                this.OT_DesignPanel.Children.Add(this._DimCanvas);
                            }
                        }
                        else
                        {
                            if (!DimensionInformation.Instance.MetricUnits)
                            {
                                btnSetUnits.Tag = "Metric";
                                btnSetUnits.Template = this.FindResource("UseMetricUnitsTemplate") as ControlTemplate;
                            }
                            else
                            {
                                btnSetUnits.Tag = "English";
                                btnSetUnits.Template = this.FindResource("UseEnglishUnitsTemplate") as ControlTemplate;
                            }
                        }
                    }
                    catch { }
                }));
            });
        }

        /// <summary>
        /// Returns the smallest rectangle that encloses the bounds of every selected use zone.
        /// </summary>
        public Rect ComputeCompositeUseZone(bool displayUseZones)
        {
            Rect useZone = Rect.Empty;
            try
            {
                List<UseZone> SelectUseZones = new List<UseZone>();
                // The ASTM flag in ProjectProperties chooses which standard's zones are collected.
                // Otherwise the CSA zones are used.
                if (ProjectProperties.Instance.ASTMUseZone)
                    SelectUseZones = this.OT_DesignPanel.GetSelectUseZones("ASTM", false, false);
                else
                    SelectUseZones = this.OT_DesignPanel.GetSelectUseZones("CSA", false, false);

                double tlx = 0;
                double tly = 0;
                double brx = 0;
                double bry = 0;
                // The extremes are seeded from the first zone so that the min and max comparisons
                // start from real values. With no zones, the result is Rect(0,0,0,0), not
                // Rect.Empty. Rect.Empty is returned only when an exception occurs.
                if (SelectUseZones.Count > 0)
                {
                    tlx = SelectUseZones[0].Path.Data.Bounds.TopLeft.X;
                    tly = SelectUseZones[0].Path.Data.Bounds.TopLeft.Y;
                    brx = SelectUseZones[0].Path.Data.Bounds.BottomRight.X;
                    bry = SelectUseZones[0].Path.Data.Bounds.BottomRight.Y;
                }

                // Example: zones (0,0)-(10,5) and (4,-2)-(12,3) give tlx 0, tly -2, brx 12 and bry
                // 5, which makes Rect(0,-2,12,7).
                foreach (UseZone uz in SelectUseZones)
                {
                    if (tlx > uz.Path.Data.Bounds.TopLeft.X)
                        tlx = uz.Path.Data.Bounds.TopLeft.X;
                    if (tly > uz.Path.Data.Bounds.TopLeft.Y)
                        tly = uz.Path.Data.Bounds.TopLeft.Y;
                    if (brx < uz.Path.Data.Bounds.BottomRight.X)
                        brx = uz.Path.Data.Bounds.BottomRight.X;
                    if (bry < uz.Path.Data.Bounds.BottomRight.Y)
                        bry = uz.Path.Data.Bounds.BottomRight.Y;

                    // When display is requested, each zone path is also added to the panel with
                    // ZIndex -1, so it draws behind elements at the default index of 0.
                    if (displayUseZones)
                    {
                        Panel.SetZIndex(uz.Path, -1);
                        this.OT_DesignPanel.Children.Add(uz.Path);
                    }
                }

                useZone = new Rect(tlx, tly, brx - tlx, bry - tly);

            }
            catch (Exception) { }
            return useZone;
        }

        /// <summary>
        /// Loads every element, including QuavivanTextBoxes. Exceptions are discarded here as well
        /// as inside the overload.
        /// </summary>
        public void Open(XElement designTabElement)
        {
            try
            {
                this.Open(designTabElement, false);
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds a QuavivanTextBox from a saved UIElement node. It returns null if the node has
        /// another name, if it parses to a different type, or if any step throws.
        /// </summary>
        public QuavivanTextBox ReadQuavivanTextbox(XElement quavivanTBElement, string bubbleText)
        {
            try
            {
                QuavivanTextBox tbPC = null;
                if (quavivanTBElement.Name == "UIElement")
                {
                    // ControlDescription holds serialized XAML. XamlReader creates a new control
                    // instance from it.
                    System.IO.StringReader stringReader = new System.IO.StringReader(quavivanTBElement.Attribute("ControlDescription").Value.ToString());
                    XmlReader xmlReader = XmlReader.Create(stringReader);
                    UIElement element = (UIElement)XamlReader.Load(xmlReader);

                    if (element is QuavivanTextBox)
                    {

                        tbPC = element as QuavivanTextBox;


                        var tbOriginalBasePoint = quavivanTBElement.Element("OriginalBasePoint");
                        if (tbOriginalBasePoint != null)
                        {
                            tbPC.OriginalBasePoint = new Point(Convert.ToDouble(tbOriginalBasePoint.Attribute("X").Value), Convert.ToDouble(tbOriginalBasePoint.Attribute("Y").Value));
                        }
                        // DependentComponent and TextBoxSize are required. If either node is
                        // missing, a null reference is thrown and the method returns null.
                        var tbDependentComponent = quavivanTBElement.Element("DependentComponent");
                        tbPC.DependentComponent = new Guid(tbDependentComponent.Value);

                        var tbSize = quavivanTBElement.Element("TextBoxSize");
                        tbPC.TextBoxSize = new Rect(Convert.ToDouble(tbSize.Attribute("Left").Value), Convert.ToDouble(tbSize.Attribute("Top").Value), Convert.ToDouble(tbSize.Attribute("Width").Value), Convert.ToDouble(tbSize.Attribute("Height").Value));

                        var tbLeaderPoints = quavivanTBElement.Element("LeaderPoints");
                        if (tbLeaderPoints != null)
                        {
                            tbPC.Leader.BasePoint = new Point(Convert.ToDouble(tbLeaderPoints.Attribute("BasePointX").Value), Convert.ToDouble(tbLeaderPoints.Attribute("BasePointY").Value));
                            tbPC.Leader.ArrowPoint = new Point(Convert.ToDouble(tbLeaderPoints.Attribute("ArrowPointX").Value), Convert.ToDouble(tbLeaderPoints.Attribute("ArrowPointY").Value));
                        }


                        tbPC.BubbleText = bubbleText;
                        // The deserialized menu is dropped and rebuilt by SetQuavivanContextMenu.
                        tbPC.ContextMenu = null;
                        tbPC.IsReadOnly = false;
                        SetQuavivanContextMenu(tbPC);

                        tbPC.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        tbPC.BorderVisible = false;
                    }
                }
                // This is null when the node is not named UIElement or its XAML is not a
                // QuavivanTextBox.
                return tbPC;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Rebuilds a plain TextBox from a UIElement node. It returns null on a name or type
        /// mismatch or on any exception.
        /// </summary>
        public TextBox ReadTextbox(XElement textBoxElement)
        {
            try
            {
                TextBox tb = null;
                if (textBoxElement.Name == "UIElement")
                {
                    System.IO.StringReader stringReader = new System.IO.StringReader(textBoxElement.Attribute("ControlDescription").Value.ToString());
                    XmlReader xmlReader = XmlReader.Create(stringReader);
                    UIElement element = (UIElement)XamlReader.Load(xmlReader);

                    if (element is TextBox)
                    {

                        tb = element as TextBox;
                        // With TBDATA present, Tag becomes its Layer value, or "0" when Layer is
                        // missing. Without TBDATA, Tag keeps whatever the XAML supplied.
                        var tbData = textBoxElement.Element("TBDATA");
                        if (tbData != null)
                        {

                            if (tbData.Attribute("Layer") != null)
                            {
                                tb.Tag = (tbData.Attribute("Layer").Value);
                            }
                            else tb.Tag = "0";

                        }

                        tb.ContextMenu = null;
                        SetTextBoxContextMenu(tb);
                        tb.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    }
                }
                return tb;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the value of the first element whose name equals descendant, or "" if none
        /// matches or the list is empty.
        /// </summary>
        private string GetXElementValue(string descendant, List<XElement> XElementList)
        {
            foreach (var element in XElementList)
            {
                if (element.Name == descendant)
                    return element.Value;
            }

            return "";
        }

        /// <summary>
        /// Adds each saved UIElement to OT_DesignPanel. When skipQuavivanTextboxes is true,
        /// QuavivanTextBoxes are left out.
        /// </summary>
        public void Open(XElement designTabElement, bool skipQuavivanTextboxes)
        {
            try
            {
                // Descendants also yields nested data nodes such as TBDATA or OriginalBasePoint.
                // The name check below ignores them.
                List<XElement> tabItem = designTabElement.Elements("UIElements").Descendants().ToList();
                // This method gets called by other methods but only AFTER the UIElements have been
                // read. This is a quick fix to make certain files open properly.
                if (tabItem.Count() == 0)
                {
                    tabItem.Add(designTabElement);
                }
                foreach (XElement el in tabItem)
                {
                    if (el.Name == "UIElement")
                    {
                        System.IO.StringReader stringReader = new System.IO.StringReader(el.Attribute("ControlDescription").Value.ToString());
                        XmlReader xmlReader = XmlReader.Create(stringReader);
                        UIElement element = (UIElement)XamlReader.Load(xmlReader);

                        // The skip is checked only after the XAML has been parsed, so even skipped
                        // QuavivanTextBoxes are deserialized once.
                        if (element is QuavivanTextBox)
                        {
                            if (skipQuavivanTextboxes)
                            {
                                continue;
                            }
                            // ReadQuavivanTextbox parses the XAML again and restores the extra
                            // state, using "0" as the bubble text. If it returns null, the bare
                            // parsed element is added instead.
                            element = ReadQuavivanTextbox(el, "0") ?? element;
                        }
                        else if (element is TextBox)
                        {
                            TextBox newText1 = element as TextBox;
                            // Same Tag rule as ReadTextbox: the Layer value, else "0" when TBDATA
                            // exists, else the XAML's Tag.
                            var tbData = el.Element("TBDATA");
                            if (tbData != null)
                            {
                                if (tbData.Attribute("Layer") != null)
                                {
                                    newText1.Tag = (tbData.Attribute("Layer").Value);
                                }
                                else newText1.Tag = "0";
                            }

                            newText1.ContextMenu = null;
                            SetTextBoxContextMenu(newText1);
                        }
                        (element as TextBox).BorderBrush = System.Windows.Media.Brushes.Transparent;
                        // _addedElementIndex ends up holding the panel index of the last element
                        // added.
                        _addedElementIndex = OT_DesignPanel.Children.Add(element);
                    }
                }
                // This forces all UIElements to physically reposition on the canvas
                // IMPORTANT: Removing this when opening archived project files 'will' result in
                // misplaced elements, mainly textboxes.
                this.UpdateLayout();
            }
            catch { }
        }

        /// <summary>
        /// Renders the area of SelectionBorder to a bitmap at a resolution set by the configured 2D
        /// multiplier. If anything throws, the method returns null or an unrendered bitmap.
        /// </summary>
        public RenderTargetBitmap CanvasSnapShot(bool WhiteBackground, string papersize)
        {
            // Output UI elements that are already in view will be clear, to ensure 
            // clarity, hide their borders.

            TurnOffTextBoxBorders();
            this.UpdateLayout();
            bool upscale = false;

            RenderTargetBitmap output = null;
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingVisual backGround = new DrawingVisual();

            try
            {
                // Get the Width of the selection border as it will always represent the 
                // extents of the UI
                double Width = SelectionBorder.Width;
                // Get the Height of the selection border as it will always represent the 
                // extents of the UI
                double Height = SelectionBorder.Height;

                // The codes 11, 22, 33 and 44 map to multipliers 1 through 4. For 55 the value is
                // left unchanged here and becomes 5 through the clamp below. Any other value is
                // clamped into the range 1 to 5.
                int AdjustedMult = _MainWindow.PlayDesignerConfigSettings.Output2DMultiplier;
                switch (AdjustedMult)
                {
                    case 11:
                        upscale = true;
                        AdjustedMult = 1;
                        break;
                    case 22:
                        upscale = true;
                        AdjustedMult = 2;
                        break;
                    case 33:
                        upscale = true;
                        AdjustedMult = 3;
                        break;
                    case 44:
                        upscale = true;
                        AdjustedMult = 4;
                        break;
                    case 55:
                        upscale = true;
                        break;
                }
                if (AdjustedMult > 5)
                {
                    AdjustedMult = 5;
                }

                if (AdjustedMult < 1)
                    AdjustedMult = 1;

                // Set output resolution
                int dpi = 96; // used as x and y parameters just below
                // Pixels and DPI are scaled together, so content sized in device-independent units
                // fills the larger bitmap. For example, an 800 by 600 border at multiplier 3 gives
                // 2400 by 1800 pixels at 288 dpi.
                int dpiX = dpi * AdjustedMult; // png resolution X
                int dpiY = dpi * AdjustedMult; // png resolution Y

                double w = Width * AdjustedMult;
                double h = Height * AdjustedMult;

                // Writing the resolution out to the console
                Console.WriteLine(string.Format("Output Resolution: {0} x {1} ({2} x {3}) Multiplier: {4}", Width, Height, w, h, AdjustedMult));

                // Create a render bitmap according to output color depth
                output = new RenderTargetBitmap((int)w, (int)h, dpiX, dpiY, PixelFormats.Pbgra32);

                // The graphical objects that will be rendered to create the output
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                    // Object to store the background image
                    VisualBrush bgVisBrush = new VisualBrush(this.OT_DesignPanel);
                    bgVisBrush.ViewboxUnits = BrushMappingMode.Absolute;
                    // The viewbox origin is taken from the centred offset of SelectionBorder
                    // within PaperSpace plus half its margin. For example, paper width 1100,
                    // border width 800 and left margin 40 give round(550 - 400 + 20), which is
                    // 170.
                    double viewBoxWidth = Math.Round((PaperSpace.Width / 2) - (SelectionBorder.Width / 2) + (SelectionBorder.Margin.Left / 2), 0);
                    double viewBoxHeight = Math.Round((PaperSpace.Height / 2) - (SelectionBorder.Height / 2) + (SelectionBorder.Margin.Top / 2), 0);
                    bgVisBrush.Viewbox = new Rect(
                        // Position the top left of the viewbox over the PaperSpace border approxiamtely
                        viewBoxWidth,
                        viewBoxHeight,
                        Width,
                        Height
                    );

                    // The brush's view of the panel is stretched onto a rectangle at the origin
                    // with the same width and height, so it maps one to one before DPI scaling.
                    Rect bgRect = new Rect(
                        new Point(),
                        new System.Windows.Size(Width, Height)
                    );

                    dc.DrawRectangle(bgVisBrush, null, bgRect);
                }

                // The white rectangle is rendered into the bitmap before the canvas drawing, so
                // the drawing lies on top of it. Without it, uncovered pixels stay transparent in
                // the Pbgra32 bitmap.
                if (WhiteBackground)
                {
                    Rect drawingSurface = new Rect(
                        new Point(),
                        new System.Windows.Size(Width, Height)
                    );

                    using (DrawingContext dc = backGround.RenderOpen())
                    {
                        dc.DrawRectangle(System.Windows.Media.Brushes.White, null, drawingSurface);
                    }

                    output.Render(backGround);
                }

                // Render the output
                output.Render(drawingVisual);

                // Borders are restored only on the normal path. An exception skips this step.
                TurnOnTextBoxBorders();
                this.UpdateLayout();
            }
            catch { }

            return output;
        }

        /// <summary>
        /// Returns just the final folder names, not full paths, of the immediate subdirectories of
        /// desktoppath. Directory.GetDirectories throws if the path does not exist.
        /// </summary>
        private List<string> GetFolderNamesForPath(string desktoppath)
        {
            List<string> folders = Directory.GetDirectories(desktoppath).ToList();

            List<string> sidebarfolders = new List<string>();

            foreach (string s in folders)
            {
                DirectoryInfo info = new DirectoryInfo(s);
                string name = info.Name;
                sidebarfolders.Add(name);
            }

            return sidebarfolders;

        }

        public RenderTargetBitmap SnapShot(bool includeUseZones)
        {
            // Output UI elements that are already in view will be clear, to ensure 
            // clarity, hide their borders.
            TurnOffTextBoxBorders();
            this.UpdateLayout();

            // Pads the image bounds by 100 on each side. Bounds (200,300,1000,500) become
            // (100,200,1200,700).
            int mistake = 100;

            Rect imageBounds = GetImageBounds(includeUseZones, 50, 50);
            Rect visialBoundaries = new Rect(imageBounds.TopLeft.X - mistake, imageBounds.TopLeft.Y - mistake, imageBounds.Width + (mistake * 2), imageBounds.Height + (mistake * 2));

            string rootXamlText = string.Empty;

            StringReader stringReaderRoot = new StringReader(rootXamlText);
            XmlReader xmlReaderRoot = XmlReader.Create(stringReaderRoot);
            StackPanel stackpanelRoot = (StackPanel)XamlReader.Load(xmlReaderRoot);
            // The parsed StackPanel is placed at the left edge of the padded area, 50 units above
            // its bottom edge (mistake / 2 uses integer division).
            stackpanelRoot.SetValue(Canvas.TopProperty, visialBoundaries.BottomRight.Y - (mistake / 2));
            stackpanelRoot.SetValue(Canvas.LeftProperty, visialBoundaries.TopLeft.X);
            OT_DesignPanel.Children.Add(stackpanelRoot);

            // Bounds are recomputed after the StackPanel is added, so the padded area and the zoom
            // take it into account.
            imageBounds = GetImageBounds(includeUseZones, 50, 50);
            visialBoundaries = new Rect(imageBounds.TopLeft.X - mistake, imageBounds.TopLeft.Y - mistake, imageBounds.Width + (mistake * 2), imageBounds.Height + (mistake * 2));
            // ZoomWindow fits the padded area into the scroller viewport, which is what the brush
            // below captures.
            ZoomWindow(visialBoundaries.TopLeft, visialBoundaries.BottomRight);

            int dpi = 2;

            // A factor of 2 doubles both the pixel size and the DPI (192), so the capture matches
            // the viewport's layout at twice the pixel density.
            RenderTargetBitmap output = new RenderTargetBitmap(
                (int)Scroller.ViewportWidth * dpi,
                (int)Scroller.ViewportHeight * dpi,
                dpi * 96, // used as x and y parameters just below
                dpi * 96,
                PixelFormats.Pbgra32
                );

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Scrollbars are hidden and the layout is refreshed before the brush is created,
                // then both are restored inside the same drawing block.
                Scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                Scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                Scroller.UpdateLayout();
                VisualBrush vb = new VisualBrush(Scroller);
                dc.DrawRectangle(vb, null, new Rect(new Point(), new System.Windows.Size(Scroller.ViewportWidth, Scroller.ViewportHeight)));
                Scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                Scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                Scroller.UpdateLayout();
            }
            output.Render(dv);

            TurnOnTextBoxBorders();
            this.UpdateLayout();

            return output;
        }

        #region NewWorkingAreaHIGH

        /// <summary>
        /// Creates a centred, transparent, wrapping QuavivanTextBox sized to fit tbName at the
        /// default output font and size. Its menu is populated but the box is not added to any
        /// panel.
        /// </summary>
        public QuavivanTextBox CreateQuavivanTextBox(string tbName, Point textPosition, string bubbleText, Guid dependentComp, bool deck)
        {
            QuavivanTextBox tb = new QuavivanTextBox();

            tb.FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont);
            tb.FontSize = _defaultFontSize;

            var textBoxSize = Utilities.Utilities.CalculateTextBoxSize(tbName, tb.FontFamily.ToString(), tb.FontSize, 0, 0, ActiveDisp.DPI);
            // Labels of four characters or fewer lose FontSize / 1.6 of height. At font 8, for
            // example, that is 5 units less.
            if (tbName.Length <= 4)
                textBoxSize.Item2 -= tb.FontSize / 1.6;

            tb.Height = textBoxSize.Item2;
            tb.Width = textBoxSize.Item1;

            // Centres the box on textPosition. A 40 by 20 box at (100,100) gets its top-left
            // corner at (80,90), which is also stored as OriginalBasePoint.
            Point location = new Point(textPosition.X - (textBoxSize.Item1 / 2), textPosition.Y - (textBoxSize.Item2 / 2));

            tb.OriginalBasePoint = location;
            tb.SetValue(Canvas.LeftProperty, location.X);
            tb.SetValue(Canvas.TopProperty, location.Y);
            tb.BorderThickness = new Thickness(0.5);
            tb.BorderBrush = System.Windows.Media.Brushes.Transparent;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.TextAlignment = TextAlignment.Center;
            tb.Background = System.Windows.Media.Brushes.Transparent;
            tb.TextAlignment = System.Windows.TextAlignment.Center;
            // A ZIndex of 9999 keeps the label above the other canvas children that use lower
            // indices.
            tb.SetValue(Panel.ZIndexProperty, 9999);
            tb.StandardText = tbName;
            tb.StandardTextBackup = tbName;
            tb.DependentComponent = dependentComp;
            tb.BubbleText = bubbleText;
            tb.IsReadOnly = false;
            tb.Deck = deck;
            tb.DisplayBubble = false;

            // The menu is created only if none exists, and SetQuavivanContextMenu then fills it.
            if (tb.ContextMenu == null)
                tb.ContextMenu = new ContextMenu();

            SetQuavivanContextMenu(tb);

            return tb;
        }

        /// <summary>
        /// Creates or updates the single text box tagged "LEGEND" on the output panel.
        /// </summary>
        public void CreateLegend(string legendString)
        {
            // Reuses the existing legend box when GetLegendTextBox finds one. A new box is created
            // only when it returns null.
            TextBox tb = GetLegendTextBox();
            if (tb == null)
            {
                Point textPosition;
                textPosition = new Point();

                Canvas BackgroundCanvas = GetOutputCanvas(this.OT_DesignPanel);
                Rect boundaries = new Rect(0, 0, BackgroundCanvas.Width, BackgroundCanvas.Height);

                tb = new TextBox();

                var size = CalculateLegendSize(legendString);

                tb.Height = size.Height;
                tb.Width = size.Width;

                // A new legend starts at canvas position (5000,5000) with a zero border and the
                // current font size.
                textPosition.Y = 5000;

                textPosition.X = 5000;

                tb.SetValue(Canvas.LeftProperty, textPosition.X);
                tb.SetValue(Canvas.TopProperty, textPosition.Y);
                tb.BorderThickness = new Thickness(0);
                tb.FontSize = _currentFontSize;
                tb.TextWrapping = TextWrapping.Wrap;
                tb.TextAlignment = TextAlignment.Left;
                tb.Background = System.Windows.Media.Brushes.Transparent;
                tb.SetValue(Panel.ZIndexProperty, 9999);
                // The "LEGEND" tag marks this box as the legend box.
                tb.Tag = "LEGEND";

                this.OT_DesignPanel.Children.Add(tb);
            }

            // The size is recomputed on every call, so an existing legend box is refit to the new
            // text before that text is assigned.
            var recalculateSize = CalculateLegendSize(legendString);
            tb.Height = recalculateSize.Height;
            tb.Width = recalculateSize.Width;

            tb.Text = legendString;

            // Hidden, rather than Collapsed, keeps the legend's layout space when bubbles are
            // switched off.
            if (_displayBubbles)
                tb.Visibility = Visibility.Visible;
            else
                tb.Visibility = Visibility.Hidden;


            // The legend gets its own menu through SetLegendTextBoxContextMenu, replacing any
            // previous one.
            tb.ContextMenu = null;
            SetLegendTextBoxContextMenu(tb);
        }
        #endregion NewWorkingAreaHIGH
    }
}
