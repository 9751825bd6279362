using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;

namespace PlayDesigner.UI 
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region "Events"

        private void DimensionLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu's Tag carries the clicked line; menus built for other shapes carry a
                // different element, so the handler ignores them.
                if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
                {
                    // Dimensioning only starts when exactly one item is selected and it is a line.
                    // With nothing, several items or a non-line selected, the click does nothing.
                    if ((_SelectedItems.Count == 1) && _SelectedItems.First() is Line) //The selected item is a line
                    {
                        _LineDimensionedMenuItem = true; //Set dimensioned menu item to true
                        // The line to dimension comes from the menu's Tag, not from the selection.
                        // The selection check above only gates the action.
                        Line line = ((sender as MenuItem).Parent as ContextMenu).Tag as Line; //Get the target line to add dimensions
                        //Find the coordinates of the bounding box containing the line being dimensioned
                        List<Vertex> vertex = new List<Vertex>();
                        // The min and max start at 10000 and 0, so a coordinate above 10000 or
                        // below 0 never replaces its starting value. These bounds are also not
                        // read again later in this method.
                        double minX = 10000, maxX = 0, minY = 10000, maxY = 0;
                        // Vertex numbers are 1-based: the first end point is 1 and the second is
                        // 2.
                        int vertexNum = 1;
                        if (line.X1 <= minX) minX = line.X1;
                        if (line.X1 > maxX) maxX = line.X1;
                        if (line.Y1 <= minY) minY = line.Y1;
                        if (line.Y1 > maxY) maxY = line.Y1;
                        // The first end point goes in with 0 as its last argument, since the line
                        // is two-dimensional.
                        vertex.Add(new Vertex(vertexNum, line.X1, line.Y1, 0));
                        vertexNum++;
                        if (line.X2 <= minX) minX = line.X2;
                        if (line.X2 > maxX) maxX = line.X2;
                        if (line.Y2 <= minY) minY = line.Y2;
                        if (line.Y2 > maxY) maxY = line.Y2;
                        vertex.Add(new Vertex(vertexNum, line.X2, line.Y2, 0));
                        vertexNum++;
                        //Determine the direction for the dimensioning
                        Direction dimDir = CheckDirection(vertex); //Horizontal dimension or vertical dimension
                        //Get the leader length
                        double leaderLen;
                        // TryParse leaves leaderLen at 0 when the box is empty or not a number.
                        // This method does not read leaderLen again.
                        double.TryParse(LeaderLengthTb.Text.Trim(), out leaderLen);

                        // With exactly two vertices this loop runs once (count = 0), so only the
                        // segment from vertex 1 to vertex 2 is prompted. The closing branch below
                        // would only run with more vertices, and even then the condition on the
                        // next line makes it unreachable.
                        for (int count = 0; count < vertex.Count - 1; count++) //Go through all the combinations of vertices
                        {
                            double len = 0;
                            // count runs only to vertex.Count - 2, so count + 1 is always a valid
                            // index and this test is always true inside the loop.
                            if(count + 1 <= vertex.Count - 1)
                            {
                                Point tempPoint1 = new Point(vertex[count].X, vertex[count].Y); //Get the coordinates for the vertex
                                Point tempPoint2 = new Point(vertex[count + 1].X, vertex[count + 1].Y); //Get the coordinates for the vertex
                                //First do vertices 1 and 2
                                len = GetDistance(tempPoint1, tempPoint2); //Get the distance for the selected items
                                // The text is not used further in this method; it only shows the
                                // architectural form the length would take.
                                string text = StringHelper.Numbers.ConvertToArchitecturalText(len, 1); //Get the converted intermediate dimension length
                                // Drawing tools are turned off first so the next canvas click is
                                // read as the dimension direction, not as the start of a new
                                // shape.
                                DisableDrawingCanvasTools(); //Ensure no drawing tools are selected
                                //Set up the parameters to dimension with the X1, Y1 2D point prompt and the X2, Y2 to dimension to
                                //from right click menu
                                CreateDimButtonPressed = true;
                                // The points are written as "X,Y" using the invariant number
                                // format, so the decimal mark is always a period and the split
                                // below finds exactly two parts.
                                string x1y1 = string.Format(CultureInfo.InvariantCulture, "{0},{1}", tempPoint1.X, tempPoint1.Y);
                                string x2y2 = string.Format(CultureInfo.InvariantCulture, "{0},{1}", tempPoint2.X, tempPoint2.Y);
                                // The 2D prompt boxes are filled as if the user had typed the
                                // points, so the rest of the dimension flow reads the same state
                                // either way.
                                X1Y1_2D.Text = x1y1;
                                X2Y2_2D.Text = x2y2;

                                //Get the TempPt1 and TempPt2 from the two strings above
                                if (x1y1.Contains(",") && x1y1.Length >= 3 && x2y2.Contains(",") && x2y2.Length >= 3)
                                {
                                    //Get the parts of the x1y1 (X1) and x2y2 (X2)
                                    List<string> splitx1y1 = x1y1.Split(new char[] { ',' }).ToList();
                                    List<string> splitx2y2 = x2y2.Split(new char[] { ',' }).ToList();
                                    //Parse them into double for X1 and Y1 point
                                    double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                                    // Each TryParse leaves its coordinate at 0 if the part cannot
                                    // be parsed.
                                    double.TryParse(splitx1y1[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x1);
                                    double.TryParse(splitx1y1[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y1);
                                    //Parse them into double for X2 and Y2 point
                                    double.TryParse(splitx2y2[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x2);
                                    double.TryParse(splitx2y2[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y2);

                                    //Create the TempPt1 (X1 and Y1) and TempPt2 (X2 and Y2) when dimension selected
                                    TempPt1 = new Point(x1, y1);
                                    // TempPt1 and TempPt2 hold the end points the later mouse
                                    // click uses to place the dimension.
                                    TempPt2 = new Point(x2, y2);

                                    // This variable is declared but not used here.
                                    SketchCanvasItem dimensionType = null;

                                    //Add visual feedback to indicate where the dimension area is adding
                                    Line potendtialDim = new Line
                                    {
                                        Stroke = Brushes.Red,
                                        StrokeDashArray = new DoubleCollection(new List<double>() { 5, 5 }),
                                        StrokeThickness = 4,
                                        X1 = TempPt1.X,
                                        Y1 = TempPt1.Y,
                                        X2 = TempPt2.X,
                                        Y2 = TempPt2.Y,
                                        Tag = "TEMP", //So we can remove when finished
                                        Opacity = .6
                                    };
                                    // The dashed red preview is tagged "TEMP" so it can be found
                                    // and removed once the dimension is placed.
                                    SitePlan2D.Children.Add(potendtialDim);

                                    // The button text tells the user the next canvas click sets
                                    // which side the dimension is drawn on.
                                    CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                                    //After X1Y1 and X2Y2 are entered, let the user define direction of the dimension and lock the final dimension into place
                                    SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                                    // The general MouseDown handler is removed before the
                                    // left-button handler is added, so one click does not reach
                                    // both. Clicking again while a prompt is pending adds the
                                    // left-button handler again, and that handler then runs once
                                    // for each time it was added.
                                    SitePlan2D.MouseLeftButtonDown += SitePlan2D_MouseLeftButtonDown;
                                }//End if x1y1 and x2y2 is good
                            }
                            else //At last segment, need to calculate from last point to first here
                            {
                                // In this closing branch the segment goes from the last vertex
                                // back to vertex 0, so a closed shape would get its final side.
                                Point tempPoint1 = new Point(vertex[count].X, vertex[count].Y); //Get the coordinates for the vertex
                                Point tempPoint2 = new Point(vertex[0].X, vertex[0].Y); //Get the coordinates for the vertex
                                len = GetDistance(tempPoint1, tempPoint2); //Get the distance for the selected items
                                // As in the first branch, the formatted text is computed but not
                                // used.
                                string text = StringHelper.Numbers.ConvertToArchitecturalText(len, 1); //Get the converted intermediate dimension length
                                DisableDrawingCanvasTools(); //Ensure no drawing tools are selected
                                //Set up the parameters to dimension with the X1, Y1 2D point prompt and the X2, Y2 to dimension to
                                //from right click menu
                                CreateDimButtonPressed = true;
                                // Unlike the branch above, this one uses the current culture: a
                                // comma decimal mark gives extra parts in the split below.
                                string x1y1 = string.Format("{0},{1}", tempPoint1.X, tempPoint1.Y);
                                string x2y2 = string.Format("{0},{1}", tempPoint2.X, tempPoint2.Y);
                                X1Y1_2D.Text = x1y1;
                                X2Y2_2D.Text = x2y2;

                                //Get the TempPt1 and TempPt2 from the two strings above
                                if (x1y1.Contains(",") && x1y1.Length >= 3 && x2y2.Contains(",") && x2y2.Length >= 3)
                                {
                                    //Get the parts of the x1y1 (X1) and x2y2 (X2)
                                    List<string> splitx1y1 = x1y1.Split(new char[] { ',' }).ToList();
                                    List<string> splitx2y2 = x2y2.Split(new char[] { ',' }).ToList();
                                    //Parse them into double for X1 and Y1 point
                                    double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                                    // Unparsable parts leave the coordinates at 0.
                                    double.TryParse(splitx1y1[0], out x1);
                                    double.TryParse(splitx1y1[1], out y1);
                                    //Parse them into double for X2 and Y2 point
                                    double.TryParse(splitx2y2[0], out x2);
                                    double.TryParse(splitx2y2[1], out y2);

                                    //Create the TempPt1 (X1 and Y1) and TempPt2 (X2 and Y2) when dimension selected
                                    TempPt1 = new Point(x1, y1);
                                    TempPt2 = new Point(x2, y2);

                                    // Declared but unused, as in the first branch.
                                    SketchCanvasItem dimensionType = null;

                                    //Add visual feedback to indicate where the dimension area is adding
                                    Line potendtialDim = new Line
                                    {
                                        Stroke = Brushes.Red,
                                        StrokeDashArray = new DoubleCollection(new List<double>() { 5, 5 }),
                                        StrokeThickness = 4,
                                        X1 = TempPt1.X,
                                        Y1 = TempPt1.Y,
                                        X2 = TempPt2.X,
                                        Y2 = TempPt2.Y,
                                        Tag = "TEMP", //So we can remove when finished
                                        Opacity = .6
                                    };
                                    // This preview line is also tagged "TEMP" for later removal.
                                    SitePlan2D.Children.Add(potendtialDim);

                                    CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                                    //After X1Y1 and X2Y2 are entered, let the user define direction of the dimension and lock the final dimension into place
                                    SitePlan2D.MouseLeftButtonDown += SitePlan2D_MouseLeftButtonDown;
                                    // Here the left-button handler is added before the general
                                    // MouseDown handler is removed. The order is the reverse of
                                    // the first branch, but the handlers end up in the same state.
                                    SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                                }//End if x1y1 and x2y2 is good

                            }
                        }//End First for Vertices loop
                    }//End Size check
                }//End Sender 
            }
            catch (Exception ex)
            {
                // Any failure is only written to the console, so the click fails silently for the
                // user.
                Console.WriteLine(ex.Message);
            }
        }

        #endregion


        #region "Function to create each of the elements context menus"

        /// <summary>
        /// Create the context menu for an ellipse
        /// </summary>
        /// <param name="ell"></param>
        /// <returns></returns>
        private ContextMenu CreateEllipseContextMenu(Ellipse ell) 
        {
            // The ellipse is stored in the menu's Tag so the shared click handlers can find which
            // element the menu belongs to.
            ContextMenu tempCM = new ContextMenu() { Tag = ell };

            //Get Ellipse Information
            MenuItem getInfoItem = new MenuItem() { Header = "Get Ellipse Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            // The information, margin, duplicate, delete and layering handlers are shared by
            // several shape menus. Each one finds its element through the ContextMenu's Tag.
            getInfoItem.Click += GetInformation_Click;
            tempCM.Items.Add(getInfoItem);
            //Separator
            tempCM.Items.Add(new Separator());

            //Reset margin canvas item
            MenuItem resetMarginItem = new MenuItem() { Header = "Reset Ellipse Margin", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            resetMarginItem.Click += ResetElementMargin_Click;
            tempCM.Items.Add(resetMarginItem);
            //Separator
            tempCM.Items.Add(new Separator());

            //Duplicate Ellipse
            MenuItem duplicateEll = new MenuItem() { Header = "Duplicate Ellipse", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            duplicateEll.Click += DuplicateElement_Click;
            tempCM.Items.Add(duplicateEll);
            //Separator
            tempCM.Items.Add(new Separator());

            //Offset Ellipse
            MenuItem offsetEll = new MenuItem() { Header = "Offset Ellipse", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            // Offset uses an ellipse-only handler, unlike the shared handlers above.
            offsetEll.Click += OffsetEllipse_Click;
            tempCM.Items.Add(offsetEll);
            
            //Separator
            tempCM.Items.Add(new Separator());

            //Delete Ellipse
            MenuItem deleteEll = new MenuItem() { Header = "Delete Ellipse", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            deleteEll.Click += DeleteElement_Click;
            // No separator follows Delete, so Delete and the layering items form one group.
            tempCM.Items.Add(deleteEll);

            //Send to Front Ellipse
            MenuItem bringToFront = new MenuItem() { Header = "Send to Front", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            bringToFront.Click += SendToFront_Click;
            tempCM.Items.Add(bringToFront);
            //Send to Back Ellipse
            MenuItem bringToBack = new MenuItem() { Header = "Send to Back", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            bringToBack.Click += SendToBack_Click;
            tempCM.Items.Add(bringToBack);

            return tempCM;
        }


        /// <summary>
        /// Create the context menu for an arc
        /// </summary>
        /// <param name="arc"></param>
        /// <returns></returns>
        private ContextMenu CreateArcContextMenu(Path arc)
        {
            // The arc, a Path, travels in the Tag just as the ellipse does above.
            ContextMenu tempCM = new ContextMenu() { Tag = arc };

            //Get Arc Information
            MenuItem getInfoItem = new MenuItem() { Header = "Get Arc Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            getInfoItem.Click += GetInformation_Click;
            tempCM.Items.Add(getInfoItem);
            //Separator
            tempCM.Items.Add(new Separator());

            //Reset margin canvas item
            MenuItem resetMarginItem = new MenuItem() { Header = "Reset Arc Margin", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            resetMarginItem.Click += ResetElementMargin_Click;
            tempCM.Items.Add(resetMarginItem);
            //Separator
            tempCM.Items.Add(new Separator());

            //Delete Arc
            MenuItem deleteItem = new MenuItem() { Header = "Delete Arc", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            // In this menu Delete comes before Duplicate, the reverse of the ellipse menu's order.
            deleteItem.Click += DeleteElement_Click;
            tempCM.Items.Add(deleteItem);

            //Separator
            tempCM.Items.Add(new Separator());

            //Duplicate Item
            MenuItem duplicateItem = new MenuItem() { Header = "Duplicate Arc", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            duplicateItem.Click += DuplicateElement_Click;
            tempCM.Items.Add(duplicateItem);

            //Send to Front Arc
            MenuItem bringToFront = new MenuItem() { Header = "Send to Front", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            bringToFront.Click += SendToFront_Click;
            tempCM.Items.Add(bringToFront);
            //Send to Back Arc
            MenuItem bringToBack = new MenuItem() { Header = "Send to Back", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            bringToBack.Click += SendToBack_Click;
            tempCM.Items.Add(bringToBack);

            return tempCM;
        }

        #region "Textbox context menu"

        /// <summary>
        /// Create context menu for textbox
        /// </summary>
        /// <param name="tb"></param>
        public void CreateTextBoxContextMenu(TextBox tb)
        {
            // This brush is created but never used in this method.
            SolidColorBrush separatorBrush = new SolidColorBrush(Color.FromArgb(255, 151, 151, 151));
            // An existing menu is reused and new items are appended to it. Calling this again on
            // the same textbox adds a second copy of every item.
            if (tb.ContextMenu == null)
                tb.ContextMenu = new ContextMenu();

            //Delete Textbox
            MenuItem deleteTextbox = new MenuItem();
            deleteTextbox.Header = "Delete TextBox";
            deleteTextbox.Click += deleteItem_Click;
            deleteTextbox.HorizontalAlignment = HorizontalAlignment.Left;
            // Icon paths are relative to the window's location in the project, so moving this file
            // or the images breaks them.
            var deleteTextboxImage = new BitmapImage(new Uri("../Images/ContextMenu/Text_Remove.png", UriKind.Relative));
            deleteTextbox.Icon = new Image() { Source = deleteTextboxImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(deleteTextbox);

            //Copy Textbox
            MenuItem copyTextBox = new MenuItem() { Header = "Copy TextBox", HorizontalAlignment = HorizontalAlignment.Left };
            copyTextBox.Click += CopyTextBox_Click;
            tb.ContextMenu.Items.Add(copyTextBox);

            //Move Textbox
            MenuItem moveTextbox = new MenuItem();
            moveTextbox.Header = "Move TextBox";
            moveTextbox.Click += moveItem_Click;
            moveTextbox.HorizontalAlignment = HorizontalAlignment.Left;
            var moveTextboxImage = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_Move.png", UriKind.Relative));
            moveTextbox.Icon = new Image() { Source = moveTextboxImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(moveTextbox);

            //Resize Textbox
            MenuItem resizeTextbox = new MenuItem();
            resizeTextbox.Header = "Resize TextBox";
            resizeTextbox.Click += resizeItem_Click;
            resizeTextbox.HorizontalAlignment = HorizontalAlignment.Left;
            var resizeTextboxImage = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_Resize.png", UriKind.Relative));
            resizeTextbox.Icon = new Image() { Source = resizeTextboxImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(resizeTextbox);

            //Autosize Textbox
            MenuItem autoSizeTextbox = new MenuItem();
            autoSizeTextbox.Header = "Auto-Resize TextBox";
            autoSizeTextbox.Click += tb_AutoResize;
            autoSizeTextbox.HorizontalAlignment = HorizontalAlignment.Left;
            var autoSizeTextboxImage = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_AutoResize.png", UriKind.Relative));
            autoSizeTextbox.Icon = new Image() { Source = autoSizeTextboxImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(autoSizeTextbox);

            //Separator
            tb.ContextMenu.Items.Add(new Separator());

            //Font Family
            MenuItem tbFontFamily = new MenuItem();
            tbFontFamily.Header = "Font Family: " + tb.FontFamily.ToString();
            tbFontFamily.HorizontalAlignment = HorizontalAlignment.Left;
            // Font family and size are shown only as labels: they cannot be hit, so clicking them
            // does nothing.
            tbFontFamily.IsHitTestVisible = false;
            var fontFamilyImage = new BitmapImage(new Uri("../Images/ContextMenu/Font.png", UriKind.Relative));
            tbFontFamily.Icon = new Image() { Source = fontFamilyImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(tbFontFamily);

            //Font Size
            MenuItem tbFontSize = new MenuItem();
            // The header shows the size at the time the menu is built. It does not follow later
            // size changes unless the menu is built again.
            tbFontSize.Header = "Font Size: " + tb.FontSize.ToString();
            tbFontSize.HorizontalAlignment = HorizontalAlignment.Left;
            tbFontSize.IsHitTestVisible = false;
            var fontSizeImage = new BitmapImage(new Uri("../Images/ContextMenu/FontSize.png", UriKind.Relative));
            tbFontSize.Icon = new Image() { Source = fontSizeImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(tbFontSize);

            //Set Font Size Item
            MenuItem textSizeModify = new MenuItem();
            textSizeModify.Header = "Modify Font Size";
            textSizeModify.Click += textSizeModify_Click;
            textSizeModify.HorizontalAlignment = HorizontalAlignment.Left;
            var textSizeModifyImage = new BitmapImage(new Uri("../Images/ContextMenu/ModifyFont.png", UriKind.Relative));
            textSizeModify.Icon = new Image() { Source = textSizeModifyImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(textSizeModify);

            //Increase font item
            MenuItem textSizeIncrease = new MenuItem();
            textSizeIncrease.Header = "Increase Text Size";
            textSizeIncrease.Click += textSizeIncreaseItem_Click;
            textSizeIncrease.HorizontalAlignment = HorizontalAlignment.Left;
            var textSizeIncreaseImage = new BitmapImage(new Uri("../Images/ContextMenu/FontSize_Increase.png", UriKind.Relative));
            textSizeIncrease.Icon = new Image() { Source = textSizeIncreaseImage, Width = 20, Height = 20 };
            // Increase is disabled only when the size exactly equals _MaxFontSize, so a size above
            // the maximum still leaves it enabled.
            if (tb.FontSize == _MaxFontSize)
                textSizeIncrease.IsEnabled = false;
            else
                textSizeIncrease.IsEnabled = true;
            tb.ContextMenu.Items.Add(textSizeIncrease);

            //Decrease Font Item
            MenuItem textSizeDecrease = new MenuItem();
            textSizeDecrease.Header = "Decrease Text Size";
            textSizeDecrease.Click += textSizeDecreaseItem_Click;
            textSizeDecrease.HorizontalAlignment = HorizontalAlignment.Left;
            var textSizeDecreaseImage = new BitmapImage(new Uri("../Images/ContextMenu/FontSize_Decrease.png", UriKind.Relative));
            textSizeDecrease.Icon = new Image() { Source = textSizeDecreaseImage, Width = 20, Height = 20 };
            // Decrease is disabled only when the size exactly equals _MinFontSize.
            if (tb.FontSize == _MinFontSize)
                textSizeDecrease.IsEnabled = false;
            else
                textSizeDecrease.IsEnabled = true;
            tb.ContextMenu.Items.Add(textSizeDecrease);

            //Separator
            tb.ContextMenu.Items.Add(new Separator());

            //Vertical Alignment Top
            MenuItem fontAlignVTop = new MenuItem() { Header = "Font Align Vertical Top", HorizontalAlignment = HorizontalAlignment.Left };
            fontAlignVTop.Click += fontAlignmentVTopItem_Click;
            var fontAlignVTopImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VTop.png", UriKind.Relative));
            // The "_Over" icon marks the alignment that is currently in effect. At most one of the
            // three vertical items gets it.
            if (tb.VerticalContentAlignment == VerticalAlignment.Top)
                fontAlignVTopImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VTop_Over.png", UriKind.Relative)); //Only update if necessary
            fontAlignVTop.Icon = new Image() { Source = fontAlignVTopImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignVTop);

            //Vertical Alignment Center
            MenuItem fontAlignVCenter = new MenuItem() { Header = "Font Align Vertical Center", HorizontalAlignment = HorizontalAlignment.Left };
            fontAlignVCenter.Click += fontAlignmentVCenterItem_Click;
            var fontAlignVCenterImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VCenter.png", UriKind.Relative));
            if (tb.VerticalContentAlignment == VerticalAlignment.Center)
                fontAlignVCenterImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VCenter_Over.png", UriKind.Relative));
            fontAlignVCenter.Icon = new Image() { Source = fontAlignVCenterImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignVCenter);

            //Vertical Alignment Bottom
            MenuItem fontAlignVBottom = new MenuItem() { Header = "Font Align Vertical Bottom", HorizontalAlignment = HorizontalAlignment.Left };
            fontAlignVBottom.Click += fontAlignmentVBottomItem_Click;
            var fontAlignVBottomImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VBottom.png", UriKind.Relative));
            if (tb.VerticalContentAlignment == VerticalAlignment.Bottom)
                fontAlignVBottomImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VBottom_Over.png", UriKind.Relative));
            fontAlignVBottom.Icon = new Image() { Source = fontAlignVBottomImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignVBottom);

            //Separator
            tb.ContextMenu.Items.Add(new Separator());

            //Horizontal Alignment Left
            MenuItem fontAlignHLeft = new MenuItem();
            fontAlignHLeft.Header = "Font Align Horizontal Left";
            fontAlignHLeft.Click += fontAlignmentLeftItem_Click;
            fontAlignHLeft.HorizontalAlignment = HorizontalAlignment.Left;
            var fontAlignLeftImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left.png", UriKind.Relative));
            // The same marking is used for horizontal text alignment.
            if (tb.TextAlignment == TextAlignment.Left)
                fontAlignLeftImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left_Over.png", UriKind.Relative));
            fontAlignHLeft.Icon = new Image() { Source = fontAlignLeftImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignHLeft);

            //Horizontal Alignment Center
            MenuItem fontAlignHCenter = new MenuItem();
            fontAlignHCenter.Header = "Font Align Horizontal Center";
            fontAlignHCenter.Click += fontAlignmentCenterItem_Click;
            fontAlignHCenter.HorizontalAlignment = HorizontalAlignment.Left;
            var fontAlignCenterImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center.png", UriKind.Relative));
            if (tb.TextAlignment == TextAlignment.Center)
                fontAlignCenterImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center_Over.png", UriKind.Relative));
            fontAlignHCenter.Icon = new Image() { Source = fontAlignCenterImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignHCenter);

            //Horizontal Alignment Right
            MenuItem fontAlignHRight = new MenuItem();
            fontAlignHRight.Header = "Font Align Horizontal Right";
            fontAlignHRight.Click += fontAlignmentRightItem_Click;
            fontAlignHRight.HorizontalAlignment = HorizontalAlignment.Left;
            var fontAlignRightImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right.png", UriKind.Relative));
            if (tb.TextAlignment == TextAlignment.Right)
                fontAlignRightImage = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right_Over.png", UriKind.Relative));
            fontAlignHRight.Icon = new Image() { Source = fontAlignRightImage, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignHRight);

            //Separator
            tb.ContextMenu.Items.Add(new Separator());

            //Add set background for the particular textbox
            MenuItem setBackground = new MenuItem() { Header = "Set Background", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            setBackground.Click += SetBackground_Click;
            tb.ContextMenu.Items.Add(setBackground);

            //Separator 
            tb.ContextMenu.Items.Add(new Separator());

            //Textbox Information
            MenuItem textBoxInfo = new MenuItem() { Header = "TextBox Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            textBoxInfo.Click += TextBoxInformation_Click;
            tb.ContextMenu.Items.Add(textBoxInfo);

            // The Tag links the textbox to its menu, so handlers such as TextBoxInformation_Click
            // can get it back from the menu.
            tb.ContextMenu.Tag = tb; //Tie textbox to context menu for future reference
            // Every rebuild of the menu calls this method again, so any earlier double-click
            // subscription is removed first and the textbox keeps exactly one.
            tb.MouseDoubleClick -= Textbox_MouseDoubleClick;
            tb.MouseDoubleClick += Textbox_MouseDoubleClick;
        }

        /// <summary>
        /// Display information for the textbox in a messsage box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxInformation_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem mi = sender as MenuItem;
                // Parent is a ContextMenu only for items placed directly in a menu. Any other
                // parent gives null here, and reading Tag on it throws.
                ContextMenu cMenu = mi.Parent as ContextMenu;

                if (cMenu.Tag is TextBox)
                {
                    TextBox tb = cMenu.Tag as TextBox;

                    // Width and Height are the set values. They are NaN when the box is
                    // auto-sized.
                    string msg = string.Format("Size (WxH): {0}px x {1}px\nFontFamily: {2}\nFontSize:   {3}", tb.Width, tb.Height, tb.FontFamily, tb.FontSize);
                    // The message box shows the text in Courier New so the labels line up in
                    // columns.
                    ScrollerMsgBox msgBox = new ScrollerMsgBox("TextBox Information", msg, "Courier New", Brushes.WhiteSmoke, 150, 85);
                    msgBox.ShowDialog();
                }
            }
        }

        #endregion

        #endregion
    }
}
