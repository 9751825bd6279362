/*
 * Runs the site plan's text-label commands and a few helpers for underlay images and component
 * bounds. A combo-box handler maps each chosen command string to code that walks the text boxes
 * placed directly on SitePlan2D. For each text box whose DependentComponent is set, it finds the
 * Component2D with that ID among the canvases GetAllOutputCanvas returns, then re-texts, recolors,
 * resizes or repositions the label, treating the Decks and Fillers families apart from every other
 * family. The fields _ShowingASTM, _ShowingCSA and _ShowGuide hold toggle state that ShowZone
 * pushes to nested components. ProcessCanvasBounds and ProcessComponentBounds recurse through
 * canvases to widen one min/max box passed by reference, while the underlay helpers order, list
 * and center underlay images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using HelixToolkit.Wpf;
using PdfSharp.Fonts;
using PlayDesigner.Data_Structures;
using PlayDesigner.Tools2D;
using PlayDesigner.Utilities;
using SQLTables;
using System.Xaml;
using Newtonsoft.Json;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Orders only the images whose Name is a key in the dictionary; any other child keeps its
        /// ZIndex and opacity. After sorting by UnderlaySortOrder, the list position becomes the
        /// ZIndex, so sort orders 5, 2 and 9 give ZIndex values 1, 0 and 2: the gaps are closed up
        /// and the highest sort order is drawn on top. Equal sort orders end in no fixed relative
        /// order, because List.Sort is not a stable sort.
        /// </summary>
        public void SortImagesInCanvas(Canvas underlayCanvas, Dictionary<string, UnderlayData> underlaydictionary)
        {
            // Get the list of images in the underlayCanvas
            var imageElements = underlayCanvas.Children.OfType<System.Windows.Controls.Image>().Where(img => img.Name != null && underlaydictionary.ContainsKey(img.Name)).ToList();

            // Create a list of tuples containing the image and its corresponding UnderlaySortOrder
            var imageSortOrderList = imageElements.Select(img => new { Image = img, SortOrder = underlaydictionary[img.Name].UnderlaySortOrder }).ToList();

            // Sort the list based on UnderlaySortOrder
            imageSortOrderList.Sort((a, b) => a.SortOrder.CompareTo(b.SortOrder));

            // Assign ZIndex to each image based on the sorted list
            for (int i = 0; i < imageSortOrderList.Count; i++)
            {
                if (underlaydictionary.ContainsKey(imageSortOrderList[i].Image.Name))
                {

                    Panel.SetZIndex(imageSortOrderList[i].Image, i);
                    // Opacity is copied from the dictionary entry on every call, so a changed
                    // UnderlayOpacity only shows once the sort runs again.
                    imageSortOrderList[i].Image.Opacity = (double)underlaydictionary[imageSortOrderList[i].Image.Name].UnderlayOpacity;

                    // UpdateLayout forces a synchronous layout pass for each image as it is
                    // changed, rather than waiting for the next dispatcher layout pass.
                    imageSortOrderList[i].Image.UpdateLayout();
                }
            }
        }
        /// <summary>
        /// Rebuilds the underlay combo box from the dictionary keys and does nothing if
        /// UnderlaySelectionCb has not been created yet.
        /// </summary>
        private void UpdateUnderlayComboBox(Dictionary<string, UnderlayData> underlaydictionary)
        {
            if (UnderlaySelectionCb != null)
            {
                // The handler is detached so that Items.Clear does not fire it. It is reattached
                // before SelectedIndex is set, so selecting the first entry raises it once against
                // the rebuilt list.
                UnderlaySelectionCb.SelectionChanged -= UnderlaySelectionCb_SelectionChanged;
                UnderlaySelectionCb.Items.Clear();

                // Only values exactly equal to string.Empty are dropped. A null UnderlayImageValue
                // is not equal to string.Empty, so it passes this filter.
                var filteredUnderlays = underlaydictionary.Where(ul => ul.Value.UnderlayImageValue != string.Empty);
                foreach (var ul in filteredUnderlays)
                {
                    // Each item's Content is the plain dictionary key string, in the dictionary's
                    // enumeration order.
                    var comboBoxItem = new ComboBoxItem { Content = ul.Key };
                    UnderlaySelectionCb.Items.Add(comboBoxItem);
                }

                UnderlaySelectionCb.SelectionChanged += UnderlaySelectionCb_SelectionChanged;
                UnderlaySelectionCb.SelectedIndex = 0;
            }
        }




        /// <summary>
        /// Centers a box of UnderlayWidth by UnderlayHeight, taken from the UnderlayData, inside
        /// the given canvas size; the Image's own Width and Height play no part. Example: a 1000 by
        /// 800 canvas and a 400 by 300 underlay give offsets (1000/2 − 200, 800/2 − 150) = (300,
        /// 250). Any earlier RenderTransform, including scale or rotation, is replaced.
        /// </summary>
        public void CenterImageOnCanvas(Image image, UnderlayData NewUnderlayImageData, double canvasWidth, double canvasHeight)
        {
            // Ensure the image is not null
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image), "Image cannot be null.");
            }

            // Calculate the center of the canvas
            double centerX = canvasWidth / 2;
            double centerY = canvasHeight / 2;

            // Calculate the image dimensions
            double imageWidth = NewUnderlayImageData.UnderlayWidth;
            double imageHeight = NewUnderlayImageData.UnderlayHeight;

            // Calculate the top-left position to center the image
            double topLeftX = centerX - (imageWidth / 2);
            // An underlay larger than the canvas yields negative offsets, placing its top-left
            // corner beyond the canvas's top-left edge.
            double topLeftY = centerY - (imageHeight / 2);


            // Set the new transformation matrix (translation)
            MatrixTransform matrixTransform = new MatrixTransform();
            // Matrix(1, 0, 0, 1, x, y) is the identity with OffsetX and OffsetY set, so the image
            // is translated only and keeps its size and orientation.
            matrixTransform.Matrix = new Matrix(1, 0, 0, 1, topLeftX, topLeftY);

            image.RenderTransform = matrixTransform;
        }

        #region "Text Commands"

        /// <summary>
        /// Sets the three visibility properties on each Component2D found directly in the Content
        /// canvas of each top-level Component2D on SitePlan2D. Top-level components and deeper
        /// levels are not changed. The flags are also written back to the fields, but only when a
        /// nested child is visited, so with no nested components the fields keep their earlier
        /// values. The toggle commands flip the fields themselves before calling.
        /// </summary>
        private void ShowZone(bool ShowASTM, bool ShowCSA, bool ShowGuide)
        {
            foreach (UIElement element in SitePlan2D.Children)
            {
                Component2D component = element as Component2D;
                if (component != null)
                {
                    foreach (object item in (component.Content as Canvas).Children)
                    {
                        Component2D child = item as Component2D;
                        if (child != null)
                        {
                            if (ShowASTM)
                            {
                                _ShowingASTM = true;
                                child.Zone_UZ_ASTMVisibility = Visibility.Visible;
                            }
                            else
                            {
                                _ShowingASTM = false;
                                child.Zone_UZ_ASTMVisibility = Visibility.Collapsed;
                            }

                            if (ShowCSA)
                            {
                                _ShowingCSA = true;
                                child.Zone_UZ_CSAVisibility = Visibility.Visible;
                            }
                            else
                            {
                                _ShowingCSA = false;
                                child.Zone_UZ_CSAVisibility = Visibility.Collapsed;
                            }

                            if (ShowGuide)
                            {
                                _ShowGuide = true;
                                child.GUIDE_Visibility = Visibility.Visible;
                            }
                            else
                            {
                                _ShowGuide = false;
                                child.GUIDE_Visibility = Visibility.Collapsed;
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the command named by the chosen item, then clears the selection so the combo box
        /// acts as a menu and the same command can be chosen again. Nothing runs until SitePlan2D
        /// exists.
        /// </summary>
        private void TextBoxCommandsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SitePlan2D != null && sender is ComboBox cb)
            {
                // GetSelectedValueFromIndex turns the index into the string the switch matches. A
                // string matching no case skips straight to the selection reset.
                var cbSelection = Utilities.Utilities.GetSelectedValueFromIndex(cb, cb.SelectedIndex);

                switch (cbSelection)
                {
                    case "Add TextBox":
                        try
                        {
                            // Only sets the status text, _addText and the pointer cursor; no text
                            // box is created in this handler. Any exception in these steps is
                            // swallowed by the empty catch, so a failure leaves the command doing
                            // nothing visible.
                            ProjectOutput.Instance.OutputStatus = "Click and drag to place a text box. Best practice: Top left (click) to bottom right (click).";
                            _addText = true;
                            var tx = new ToolPointer();
                            tx.SetCursor(SitePlan2D);
                        }
                        catch { }
                        break;
                    case "Text All Structures":
                        // TextAllStructures(true, true) is called whichever way the
                        // OutputKCDInformation test goes.
                        if (TopViewSiteInformation.Instance.OutputKCDInformation == null)
                        {
                            TextAllStructures(true, true);
                        }
                        else
                        {
                            TextAllStructures(true, true);
                        }

                        // AutoPositionText runs twice in a row, and the second pass works on the
                        // state the first pass left behind.
                        AutoPositionText();
                        AutoPositionText();
                        break;
                    case "Delete All Text Labels":
                        DeleteAllQuavivanTextLabels();
                        break;
                    case "Delete All TextBoxes":
                        DeleteAllTextLabels();
                        break;
                    case "Auto-Resize All TextBoxes":
                        // The message box is owned by a hidden, zero-size, Topmost window that
                        // exists only while the question is open and is closed as soon as it is
                        // answered.
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };
                        win.Show();
                        MessageBoxResult result = System.Windows.MessageBox.Show(win, "Auto-Resize all Component Text Labels?", "Auto-Resize All Text Labels", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        win.Close();
                        if (result == MessageBoxResult.Yes)
                        {
                            PurgeAllDevObjects(SitePlan2D, true, true);
                            // Collecting the text boxes first means the loop below works on a
                            // fixed set even if the calls inside it change SitePlan2D.Children.
                            var textBoxes = new List<QuavivanTextBox>();
                            foreach (UIElement element in SitePlan2D.Children)
                            {
                                var textBox = element as QuavivanTextBox;
                                if (textBox != null)
                                {
                                    textBoxes.Add(textBox);
                                }
                            }

                            for (int i = 0; i <= textBoxes.Count - 1; i++)
                            {
                                var textBox = textBoxes[i];
                                ResizeQuavivanTextBox(textBox);
                                // Each resized box gets a fresh, empty ContextMenu before
                                // CreateQuavivanContextMenu runs on it.
                                textBox.ContextMenu = new ContextMenu();
                                CreateQuavivanContextMenu(textBox);
                            }
                        }
                        break;
                    // Only labels tied to Decks or Fillers components are moved, through
                    // PositionTextToMateCenter; labels of other families stay where they are.
                    case "Reset Deck Text":
                        PurgeAllDevObjects(SitePlan2D, true, true);

                        foreach (UIElement element in SitePlan2D.Children)
                        {

                            //Find PlannedText with a DependentComponent value..
                            var textBox = element as QuavivanTextBox;
                            if (textBox != null)
                            {
                                if (textBox.DependentComponent != Guid.Empty)
                                {
                                    // GetAllOutputCanvas is called again for every dependent text
                                    // box, so the work grows with the number of text boxes times
                                    // the number of output canvases.
                                    var canvasList = GetAllOutputCanvas(SitePlan2D);
                                    foreach (Canvas c in canvasList)
                                    {
                                        if (c.Children.Count > 0)
                                        {
                                            // The test inside does not use item, so
                                            // PositionTextToMateCenter runs once per child of a
                                            // matching canvas. A matching canvas with no children
                                            // is passed over by the Count check.
                                            foreach (var item in c.Children)
                                            {
                                                var checkIDStringsList = new List<string> { "Decks", "Fillers" };
                                                var cp = c.Parent as Component2D;
                                                // A label belongs to a component when the
                                                // component's ID equals the label's
                                                // DependentComponent and its Family is exactly
                                                // "Decks" or "Fillers"; the Contains check is
                                                // case-sensitive.
                                                if (cp != null && checkIDStringsList.Contains(cp.Family) && cp.ID == textBox.DependentComponent)
                                                {
                                                    //it's comp.. and the ID matches..
                                                    PositionTextToMateCenter(cp, textBox);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        break;
                    // Colors red each dependent label whose trimmed text differs from the text
                    // expected from its component's TopViewText. Labels tied to Decks or Fillers
                    // are not checked, and labels that match keep their current color.
                    case "Verify TopViewText":
                        PurgeAllDevObjects(SitePlan2D, true, true);
                        var comparisonList = new List<(QuavivanTextBox textBox, Component2D component)>();
                        foreach (UIElement element in SitePlan2D.Children)
                        {

                            //Find PlannedText with a DependentComponent value..
                            var textBox = element as QuavivanTextBox;
                            if (textBox != null)
                            {
                                if (textBox.DependentComponent != Guid.Empty)
                                {
                                    var canvasList = GetAllOutputCanvas(SitePlan2D);
                                    foreach (Canvas c in canvasList)
                                    {
                                        //Truncate "Decks" and "Fillers" away
                                        var component = c.Parent as Component2D;
                                        if (component != null)
                                        {
                                            var checkIDStringsList = new List<string> { "Decks", "Fillers" };
                                            if (!checkIDStringsList.Contains(component.Family) && component.ID == textBox.DependentComponent)
                                            {
                                                comparisonList.Add((textBox, component));
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        var newText = string.Empty;
                        for (int i = 0; i <= comparisonList.Count - 1; i++)
                        {
                            var textBox = comparisonList[i].textBox;
                            var component = comparisonList[i].component;

                            newText = string.Empty;
                            // The expected text comes from the ComponentDataDictionary entry keyed
                            // by the component's FileName.
                            var plannedText = ComponentDataDictionary.Instance[component.FileName].TopViewText;
                            // Only the exact TopViewText "Disc Climber" gets the design height and
                            // an inch mark in front of it: a DesignHeight of 48 gives 48" Disc
                            // Climber. Any other TopViewText is used unchanged.
                            if (plannedText == "Disc Climber")
                            {
                                newText = string.Format("{0} {1}", component.DesignHeight + "\"", plannedText); ;
                            }
                            else newText = plannedText;

                            // Both sides are trimmed, but the comparison is case-sensitive, so a
                            // difference in letter case alone also turns the label red.
                            if (textBox.Text.Trim() != newText.Trim()) textBox.Foreground = Brushes.Red;
                        }

                        break;
                    // Sets each dependent label of a component outside Decks and Fillers back to
                    // black, undoing the red from Verify TopViewText. Labels with no matching
                    // component keep their color.
                    case "Reset Text Color":
                        PurgeAllDevObjects(SitePlan2D, true, true);
                        //Comparison list
                        var resetColorList = new List<(QuavivanTextBox textBox, Component2D component)>();

                        foreach (UIElement element in SitePlan2D.Children)
                        {

                            //Assemble a list of text labels for the SitePlan that match the TopViewTexts of the site components
                            var textBox = element as QuavivanTextBox;
                            if (textBox != null)
                            {
                                if (textBox.DependentComponent != Guid.Empty)
                                {
                                    var canvasList = GetAllOutputCanvas(SitePlan2D);
                                    foreach (Canvas c in canvasList)
                                    {
                                        //Truncate "Decks" and "Fillers" away
                                        var component = c.Parent as Component2D;
                                        if (component != null)
                                        {
                                            var checkIDStringsList = new List<string> { "Decks", "Fillers" };
                                            if (!checkIDStringsList.Contains(component.Family) && component.ID == textBox.DependentComponent)
                                            {
                                                resetColorList.Add((textBox, component));
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        

                        for (int i = 0; i <= resetColorList.Count - 1; i++)
                        {
                            var textBox = resetColorList[i].textBox;
                            var component = resetColorList[i].component;

                            textBox.Foreground = Brushes.Black;
                        }

                        break;
                    // Overwrites each dependent label of a component outside Decks and Fillers
                    // with its expected text, using the same Disc Climber rule as Verify
                    // TopViewText, then resizes it and rebuilds its context menu. Foreground is
                    // not changed, so a label marked red stays red until Reset Text Color runs.
                    case "Restore TopViewText":
                        PurgeAllDevObjects(SitePlan2D, true, true);
                        var restoreList = new List<(QuavivanTextBox textBox, Component2D component)>();
                        //Go through all Canvases..
                        foreach (UIElement element in SitePlan2D.Children)
                        {

                            //Assemble a list of text labels for the SitePlan that match the TopViewTexts of the site components
                            var textBox = element as QuavivanTextBox;
                            if (textBox != null)
                            {
                                if (textBox.DependentComponent != Guid.Empty)
                                {
                                    var canvasList = GetAllOutputCanvas(SitePlan2D);

                                    var excludeStringsList = new List<string> { "Decks", "Fillers" };
                                    foreach (Canvas c in canvasList)
                                    {

                                        //Ignore "Decks" and "Fillers" family components
                                        var component = c.Parent as Component2D;
                                        if (component != null)
                                        {
                                            if (textBox.DependentComponent == component.ID && !excludeStringsList.Contains(component.Family))
                                            {
                                                restoreList.Add((textBox, component));
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        for (int i = 0; i <= restoreList.Count - 1; i++)
                        {
                            var textBox = restoreList[i].textBox;
                            var component = restoreList[i].component;
                            // newText is the variable declared in the Verify TopViewText section;
                            // the sections of a C# switch share one scope, so it is reused here.
                            newText = string.Empty;
                            var plannedText = ComponentDataDictionary.Instance[component.FileName].TopViewText;
                            if (plannedText == "Disc Climber")
                            {
                                newText = string.Format("{0} {1}", component.DesignHeight + "\"", plannedText); ;
                            }
                            else newText = plannedText;

                            textBox.Text = newText;
                            ResizeQuavivanTextBox(textBox);
                            textBox.ContextMenu = new ContextMenu();
                            CreateQuavivanContextMenu(textBox);
                        }

                        break;
                    case "Auto-Position Text":
                        AutoPositionText();
                        break;
                    case "Auto-Position Text (Dev)":
                        AutoPositionTextDev();
                        break;
                    case "Reset Text to MatePoints":
                        PositionTextToMatePointLocations();
                        break;
                    case "Reset Text to Component":
                        PositionTextToComponentCenter();
                        break;
                    // Each toggle flips one field and then passes all three to ShowZone, so the
                    // other two layers keep their state.
                    case "Toggle ASTM UseZone":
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
                        //LeaderLine Erase
                        btnClearAllLeaders_Click(null, null); 
                        break;
                    case "Remove Rectangles":
                        //Purge all dev objects...
                        PurgeAllDevObjects(SitePlan2D, true, true);
                        break;
                }

                // Detaching the handler keeps SelectedIndex = -1 from re-entering this method.
                // Clearing the selection lets the same command be chosen again, which would raise
                // no SelectionChanged otherwise.
                cb.SelectionChanged -= TextBoxCommandsCb_SelectionChanged;
                cb.SelectedIndex = -1;
                cb.SelectionChanged += TextBoxCommandsCb_SelectionChanged;
            }

        }

        /// <summary>
        /// Positions each dependent label next to its component: outside it through
        /// PositionTextOutsideComponent with false for most families, or at the mate center for
        /// Decks and Fillers. Before that, the roof with the largest X is tagged RIGHT. The roof
        /// search is repeated for every dependent text box.
        /// </summary>
        private void AutoPositionText()
        {
            PurgeAllDevObjects(SitePlan2D, true, true);
            foreach (UIElement element in SitePlan2D.Children)
            {

                //Find PlannedText with a DependentComponent value..
                var textBox = element as QuavivanTextBox;
                if (textBox != null)
                {
                    if (textBox.DependentComponent != Guid.Empty)
                    {
                        var canvasList = GetAllOutputCanvas(SitePlan2D);

                        // Roofs are found by a case-insensitive "ROOFS" match on Family and keyed
                        // by Position.X, so of two roofs with the same X only the first one found
                        // is kept.
                        var Roofs = new Dictionary<double, Component2D>();
                        foreach (Canvas c in canvasList)
                        {
                            var component = c.Parent as Component2D;
                            if (component != null)
                            {
                                if (component.Family.ToUpper().Contains("ROOFS"))
                                {
                                    if (!Roofs.ContainsKey(component.Position.X))
                                        Roofs.Add(component.Position.X, component);
                                }
                            }
                        }


                        // maxkeyvalue starts at 0, so only a roof with X above 0 can replace it.
                        // With roofs at X = -5 and 0 the roof at 0 is tagged; with a single roof
                        // at X = -5 none is tagged.
                        var maxkeyvalue = 0d;
                        foreach (KeyValuePair<double, Component2D> pair in Roofs)
                        {
                            if (pair.Key > maxkeyvalue)
                                maxkeyvalue = pair.Key;
                        }
                        // This only sets RIGHT; no code here resets ExportDescription on the other
                        // roofs.
                        if (Roofs.ContainsKey(maxkeyvalue)) Roofs[maxkeyvalue].ExportDescription = "RIGHT";


                        foreach (Canvas c in canvasList)
                        {
                            //Truncate "Decks" and "Fillers" away
                            var component = c.Parent as Component2D;
                            if (component != null)
                            {
                                var checkIDStringsList = new List<string> { "Decks", "Fillers" };
                                // A component outside Decks and Fillers gets its label placed
                                // outside it; a Decks or Fillers component gets its label centered
                                // on its mate point.
                                if (!checkIDStringsList.Contains(component.Family) && component.ID == textBox.DependentComponent)
                                {
                                    //it's comp.. and the ID matches..
                                    PositionTextOutsideComponent(component, textBox, false);
                                }
                                else if (checkIDStringsList.Contains(component.Family) && component.ID == textBox.DependentComponent)
                                {
                                    //it's comp.. and the ID matches..
                                    PositionTextToMateCenter(component, textBox);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Runs the same steps as AutoPositionText, except that PositionTextOutsideComponent
        /// receives true as its third argument.
        /// </summary>
        private void AutoPositionTextDev()
        {
            PurgeAllDevObjects(SitePlan2D, true, true);
            foreach (UIElement element in SitePlan2D.Children)
            {

                //Find PlannedText with a DependentComponent value..
                var textBox = element as QuavivanTextBox;
                if (textBox != null)
                {
                    if (textBox.DependentComponent != Guid.Empty)
                    {
                        var canvasList = GetAllOutputCanvas(SitePlan2D);

                        var Roofs = new Dictionary<double, Component2D>();
                        foreach (Canvas c in canvasList)
                        {
                            var component = c.Parent as Component2D;
                            if (component != null)
                            {
                                if (component.Family.ToUpper().Contains("ROOFS"))
                                {
                                    if (!Roofs.ContainsKey(component.Position.X))
                                        Roofs.Add(component.Position.X, component);
                                }
                            }
                        }


                        var maxkeyvalue = 0d;
                        foreach (KeyValuePair<double, Component2D> pair in Roofs)
                        {
                            if (pair.Key > maxkeyvalue)
                                maxkeyvalue = pair.Key;
                        }
                        if (Roofs.ContainsKey(maxkeyvalue)) Roofs[maxkeyvalue].ExportDescription = "RIGHT";


                        foreach (Canvas c in canvasList)
                        {
                            //Truncate "Decks" and "Fillers" away
                            var component = c.Parent as Component2D;
                            if (component != null)
                            {
                                var checkIDStringsList = new List<string> { "Decks", "Fillers" };
                                if (!checkIDStringsList.Contains(component.Family) && component.ID == textBox.DependentComponent)
                                {
                                    //it's comp.. and the ID matches..
                                    PositionTextOutsideComponent(component, textBox, true);
                                }
                                else if (checkIDStringsList.Contains(component.Family) && component.ID == textBox.DependentComponent)
                                {
                                    //it's comp.. and the ID matches..
                                    PositionTextToMateCenter(component, textBox);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Processes a canvas, including the bounds of any child canvases recursively, while considering elements inside "Component2D" canvases and tracking positional changes of the containers.
        /// </summary>
        /// <param name="canvas">The canvas to process.</param>
        /// <param name="designPanel">The design panel containing all components.</param>
        /// <param name="minX">Minimum X value to expand.</param>
        /// <param name="minY">Minimum Y value to expand.</param>
        /// <param name="maxX">Maximum X value to expand.</param>
        /// <param name="maxY">Maximum Y value to expand.</param>
        /// <param name="elementsFound">Flag to indicate if any elements are found.</param>
        /// <param name="parentLeft">The X offset from the parent (for nested canvases).</param>
        /// <param name="parentTop">The Y offset from the parent (for nested canvases).</param>
        private void ProcessCanvasBounds(Canvas canvas, PanelControl2D designPanel, ref double minX, ref double minY, ref double maxX, ref double maxY, ref bool elementsFound, double parentLeft = 0, double parentTop = 0)
        {
            // Component2D children are measured by ProcessComponentBounds with the offset built up
            // so far. Child canvases add their own Canvas.Left and Canvas.Top to that offset and
            // are processed recursively. Any other kind of element is ignored.
            foreach (UIElement element in canvas.Children)
            {
                if (element is Component2D component)
                {
                    ProcessComponentBounds(component, designPanel, ref minX, ref minY, ref maxX, ref maxY, ref elementsFound, parentLeft, parentTop);
                }
                else if (element is Canvas childCanvas)
                {
                    // Get the offset position of the current canvas relative to its parent
                    double currentLeft = parentLeft + GetCanvasPosition(childCanvas, Canvas.LeftProperty);
                    double currentTop = parentTop + GetCanvasPosition(childCanvas, Canvas.TopProperty);
                    // Canvas.Left and Canvas.Top default to NaN, which GetCanvasPosition returns
                    // as it is, so a NaN sum is replaced with 0 here.
                    if (double.IsNaN(currentLeft)) currentLeft = 0;
                    if (double.IsNaN(currentTop)) currentTop = 0;
                    // Recursively process this child canvas
                    ProcessCanvasBounds(childCanvas, designPanel, ref minX, ref minY, ref maxX, ref maxY, ref elementsFound, currentLeft, currentTop);
                }
            }
        }

        /// <summary>
        /// Processes a component and its content canvas, including recursive processing of nested canvases, considering parent's offset.
        /// </summary>
        /// <param name="component">The component to process.</param>
        /// <param name="designPanel">The design panel to which derived classes of UserControl2D are added.</param>
        /// <param name="minX">Minimum X value to expand.</param>
        /// <param name="minY">Minimum Y value to expand.</param>
        /// <param name="maxX">Maximum X value to expand.</param>
        /// <param name="maxY">Maximum Y value to expand.</param>
        /// <param name="elementsFound">Flag to indicate if any elements are found.</param>
        /// <param name="parentLeft">The X offset from the parent (for nested contexts).</param>
        /// <param name="parentTop">The Y offset from the parent (for nested contexts).</param>
        private void ProcessComponentBounds(Component2D component, PanelControl2D designPanel, ref double minX, ref double minY, ref double maxX, ref double maxY, ref bool elementsFound, double parentLeft = 0, double parentTop = 0)
        {
            // Reconstruct bounding path from the component
            var boundingPath = GetBoundingPathFromComponent2D(component, "OUTLINE");

            // The bounds come from the OUTLINE path that GetBoundingPathFromComponent2D builds. A
            // null path leaves the box and elementsFound unchanged.
            if (boundingPath != null)
            {
                // Ensure the path has dimensions set for accurate bounds calculation
                boundingPath.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                boundingPath.Arrange(new Rect(boundingPath.DesiredSize));

                // Calculate and print the bounds of the bounding path
                var descendantBounds = VisualTreeHelper.GetDescendantBounds(boundingPath);

                // Outlines that are empty or have no area are logged and skipped, so an outline
                // that is a single straight horizontal or vertical line never widens the box.
                if (descendantBounds.IsEmpty || descendantBounds.Width <= 0 || descendantBounds.Height <= 0)
                {
                    Console.WriteLine($"Invalid bounds for component: {component}, Bounds: {descendantBounds}");
                    return;
                }

                double width = descendantBounds.Width;
                double height = descendantBounds.Height;
                double left = descendantBounds.Left;
                double top = descendantBounds.Top;

                Console.WriteLine($"Component: {component}, Bounds: {descendantBounds}, Width: {width}, Height: {height}, Left: {left}, Top: {top}");

                bool showRects = false;
                if (showRects)
                {
                    double bottom = descendantBounds.Bottom;
                    // Offset descendantBounds to start at (0, 0)
                    descendantBounds.Offset(-left, -top);

                    Brush brushColor = Brushes.MediumTurquoise;

                    // Draw the bounding rectangle in Component2D
                    var rectangleInComponent2D = DrawRectangleInComp2D(width, height, brushColor, component);

                    Canvas.SetLeft(rectangleInComponent2D, left);
                    Canvas.SetTop(rectangleInComponent2D, top);
                    // Ensure the component.Content is a Canvas or handle it appropriately
                    Canvas targetCanvasInComponent2D = null;

                    if (component.Content is Canvas canvasContent)
                    {
                        targetCanvasInComponent2D = canvasContent;
                    }
                    else
                    {
                        Console.WriteLine($"Component {component} content is not a Canvas, attempting to create or find a suitable container");
                        targetCanvasInComponent2D = new Canvas();
                        component.Content = targetCanvasInComponent2D;
                    }

                    targetCanvasInComponent2D.Children.Add(rectangleInComponent2D);


                }

                {
                    // Define the corners of the rectangle
                    var points = new List<Point>
                    {
                        new Point(left, top),
                        new Point(left + width, top),
                        new Point(left, top + height),
                        new Point(left + width, top + height)
                    };



                    // Convert each point to the coordinate system of canvas (Panel)2D
                    var transformedPoints = new List<Point>();
                    // Each of the four local corners is mapped into designPanel coordinates by
                    // GetRelativeMatePoint. A result of (-1, -1) is treated as failure and
                    // dropped, so a corner that really maps to (-1, -1) is dropped as well.
                    foreach (var point in points)
                    {
                        var adjustedPoint = point;

                        var transformedPoint = GetRelativeMatePoint(designPanel, component, adjustedPoint);
                        if (transformedPoint.X == -1 && transformedPoint.Y == -1)
                        {
                            Console.WriteLine($"Failed to transform point for component: {component}, LocalPoint: {point}");
                            continue;
                        }
                        transformedPoints.Add(transformedPoint);
                        Console.WriteLine($"Transformed Point - X: {transformedPoint.X}, Y: {transformedPoint.Y}");
                    }

                    // If all four corners fail, the component adds nothing to the box and
                    // elementsFound keeps its earlier value.
                    if (transformedPoints.Count == 0)
                    {
                        Console.WriteLine($"No valid canvas points for component: {component}");
                        return;
                    }

                    // Calculate the min and max X and Y of the transformed points
                    double left1 = transformedPoints.Min(p => SanitizeCoordinate(p.X, 0, 10000));
                    double top1 = transformedPoints.Min(p => SanitizeCoordinate(p.Y, 0, 10000));
                    double right1 = transformedPoints.Max(p => SanitizeCoordinate(p.X, 0, 10000));
                    double bottom1 = transformedPoints.Max(p => SanitizeCoordinate(p.Y, 0, 10000));

                    Console.WriteLine($"Component Bounds (Transformed) - Left: {left1}, Top: {top1}\n" +
                                      $"Width: {right1 - left1}, Height: {bottom1 - top1}");

                    // Update the overall bounding box
                    minX = Math.Min(minX, left1);
                    minY = Math.Min(minY, top1);
                    maxX = Math.Max(maxX, right1);
                    maxY = Math.Max(maxY, bottom1);
                    elementsFound = true;

                }
            }



        }

        /// <summary>
        /// Returns the attached property value whenever it is a double, including NaN; a value of
        /// any other type gives 0.
        /// </summary>
        private double GetCanvasPosition(UIElement element, DependencyProperty property)
        {
            var value = element.GetValue(property);
            return value is double position ? position : 0.0;  // Ensure to return 0.0 if not set.
        }

        /// <summary>
        /// NaN and infinity map to min rather than to the nearer bound, and other values are
        /// clamped into [min, max]. With limits 0 and 10000, positive infinity gives 0, 12000 gives
        /// 10000 and -5 gives 0.
        /// </summary>
        private double SanitizeCoordinate(double value, double min, double max)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                Console.WriteLine($"Sanitizing invalid value {value} to default {min}");
                return min;
            }
            return Math.Max(min, Math.Min(max, value));
        }
        #endregion
    }
}
