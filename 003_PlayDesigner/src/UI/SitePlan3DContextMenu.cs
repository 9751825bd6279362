/*
 * Adds context-menu behaviour to the site-plan window: it starts a dimension from a right-clicked
 * line, builds menus for ellipses, arcs and text boxes, and shows a text box's size and font. Each
 * menu stores its target element in ContextMenu.Tag, and the handlers here get it back through
 * MenuItem.Parent and then Tag. The dimension handler turns the line's two endpoints into vertices
 * and writes them into the X1Y1_2D and X2Y2_2D fields. It then draws a dashed preview line tagged
 * "TEMP" on SitePlan2D and swaps the canvas mouse handlers so that the next left click goes to
 * SitePlan2D_MouseLeftButtonDown. Class-wide state touched here includes _SelectedItems,
 * _LineDimensionedMenuItem, CreateDimButtonPressed, TempPt1 and TempPt2.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : System.Windows.Window, INotifyPropertyChanged
    {
        #region LINE DIMENSIONING (WPF)

        /// <summary>
        /// Handles the line menu's dimension command. It does nothing unless the clicked MenuItem
        /// sits directly in a ContextMenu whose Tag is a Line and exactly one element, a Line, is
        /// selected. On success it returns with the window in a pending state: flags set, a preview
        /// line drawn, and the canvas waiting for a left click.
        /// </summary>
        private void DimensionLine_Click(object sender, RoutedEventArgs e)
        {
            // Any exception is written to the console and swallowed, so a failure partway through
            // can leave earlier steps applied, such as the flags set but the mouse handlers not
            // yet swapped.
            try
            {
                // The line to measure comes from the menu's Tag, set when the menu was built, not
                // from the selection; the selection check below only decides whether the command
                // runs.
                if ((sender is MenuItem) && ((sender as MenuItem).Parent is ContextMenu) && (((sender as MenuItem).Parent as ContextMenu).Tag is Line))
                {
                    // With zero selected elements, several selected elements, or a single element
                    // that is not a Line, the command does nothing.
                    if (_SelectedItems.Count == 1 && (((_SelectedItems as List<UIElement>).First() is Line)))
                    {
                        // This class-wide flag is set as soon as both guards pass, before any
                        // point is computed.
                        _LineDimensionedMenuItem = true;
                        Line l1 = ((sender as MenuItem).Parent as ContextMenu).Tag as Line;
                        // Vertices are kept in endpoint order, X1,Y1 then X2,Y2, and the loop
                        // below pairs neighbours in that order.
                        List<Vertex> vertices = new List<Vertex>();

                        //Starting and Ending X and Y Values
                        double MinX = 10000;
                        // The bounding box starts at Min 10000 and Max 0 and shrinks or grows with
                        // each endpoint; for a line from (50,300) to (200,120) it ends as MinX 50,
                        // MaxX 200, MinY 120, MaxY 300.
                        double MaxX = 0;
                        double MinY = 10000;
                        double MaxY = 0;
                        // i is the 1-based id given to each Vertex and goes up after each add, so
                        // the two endpoints get ids 1 and 2.
                        int i = 1;

                        //Starting Point X1 Y1
                        if (l1.X1 <= MinX) MinX = l1.X1;
                        if (l1.X1 > MaxX) MaxX = l1.X1;
                        if (l1.Y1 <= MinY) MinY = l1.Y1;
                        if (l1.Y1 > MaxY) MaxY = l1.Y1;
                        // Z is 0 because the line lies on the flat 2D plan.
                        vertices.Add(new Vertex(i, l1.X1, l1.Y1, 0));
                        i++;

                        //Ending Point X2 Y2
                        if (l1.X2 <= MinX) MinX = l1.X2;
                        if (l1.X2 > MaxX) MaxX = l1.X2;
                        if (l1.Y2 <= MinY) MinY = l1.Y2;
                        if (l1.Y2 > MaxY) MaxY = l1.Y2;
                        vertices.Add(new Vertex(i, l1.X2, l1.Y2, 0));
                        i++;

                        Direction direction = CheckDirection(vertices);

                        //Create Dimensioning on Given points.
                        //Note: It iterates through all the points and creates dimensioning on each set of two points (if it's a single line just a set of two points).
                        double Leaderlength;
                        // The leader length is read from LeaderLengthTb using the current culture;
                        // if the text is not a number, TryParse leaves Leaderlength at 0.
                        double.TryParse(LeaderLengthTb.Text.Trim(), out Leaderlength);
                        // For n vertices the loop runs n-1 times; with a single line, n is 2, so
                        // it runs once with j = 0, pairing vertex 0 with vertex 1. Each pass
                        // overwrites the same fields, adds another preview line and subscribes the
                        // click handler again.
                        for (int j = 0; j < vertices.Count - 1; j++)
                        {
                            double distance = 0;
                            Point SP_Pt1;
                            Point SP_Pt2;
                            string distArch;
                            // When a following vertex exists, the pair is vertex j and vertex j+1;
                            // the else branch instead pairs vertex j with vertex 0, closing the
                            // outline back to its start.
                            if ((j + 1) <= (vertices.Count - 1))
                            {
                                //Calculate the distance between the points
                                SP_Pt1 = new Point(vertices[j].X, vertices[j].Y);
                                SP_Pt2 = new Point(vertices[j + 1].X, vertices[j + 1].Y);
                                // The segment length comes from GetDistance, and
                                // ConvertToArchitecturalText(1) formats it as text; for example,
                                // endpoints (0,0) and (30,40) give a distance of 50.
                                distance = GetDistance(SP_Pt1, SP_Pt2);
                                distArch = distance.ConvertToArchitecturalText(1);

                                // The other drawing tools on the canvas are turned off before the
                                // dimension prompt is shown.
                                DisableDrawingCanvasTools();

                                // A class-wide flag marks that dimension creation is in progress.
                                CreateDimButtonPressed = true;

                                // InvariantCulture always writes '.' as the decimal point, so the
                                // comma stays free to separate X from Y; (12.5, 40) becomes
                                // "12.5,40" in every culture.
                                string Point1 = string.Format(CultureInfo.InvariantCulture, "{0},{1}", SP_Pt1.X, SP_Pt1.Y);
                                string Point2 = string.Format(CultureInfo.InvariantCulture, "{0},{1}", SP_Pt2.X, SP_Pt2.Y);
                                //Add variables to the fields
                                X1Y1_2D.Text = Point1;
                                X2Y2_2D.Text = Point2;

                                //Double Check that all points are correctly parsed.
                                if (Point1.Contains(",") && Point1.Length >= 3 &&
                                    Point2.Contains(",") && Point2.Length >= 3)
                                {
                                    // The strings are split back at the comma and parsed with the
                                    // same invariant culture, so the parsed values match the
                                    // endpoints; any part that fails to parse becomes 0.
                                    List<string> Pt1 = Point1.Split(',').ToList();
                                    List<string> Pt2 = Point2.Split(',').ToList();

                                    double dPt1X;
                                    double.TryParse(Pt1[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dPt1X);
                                    double dPt1Y;
                                    double.TryParse(Pt1[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dPt1Y);
                                    double dPt2X;
                                    double.TryParse(Pt2[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dPt2X);
                                    double dPt2Y;
                                    double.TryParse(Pt2[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dPt2Y);

                                    // The endpoints are stored in fields rather than locals, so
                                    // they are still available after this handler returns.
                                    TempPt1 = new Point(dPt1X, dPt1Y);
                                    TempPt2 = new Point(dPt2X, dPt2Y);

                                    // The preview is red, 4 px thick, at 60% opacity, with dashes
                                    // of 5 on and 5 off. Its Tag "TEMP" marks it apart from real
                                    // drawing elements, and it stays on the canvas when this
                                    // method ends.
                                    Line tempLine = new Line()
                                    {
                                        Stroke = Brushes.Red,
                                        StrokeDashArray = new DoubleCollection() { 5, 5 },
                                        StrokeThickness = 4,
                                        X1 = TempPt1.X,
                                        Y1 = TempPt1.Y,
                                        X2 = TempPt2.X,
                                        Y2 = TempPt2.Y,
                                        Tag = "TEMP",
                                        Opacity = 0.6,
                                    };
                                    SitePlan2D.Children.Add(tempLine);
                                    // The prompt button's text tells the user that the next step
                                    // is to click on the side where the dimension should go.
                                    CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                                    // Removing MouseDown and adding MouseLeftButtonDown sends the
                                    // next left click to SitePlan2D_MouseLeftButtonDown instead of
                                    // the general mouse-down handler. Removing a handler that is
                                    // not subscribed has no effect. Adding is not deduplicated, so
                                    // each pass adds one more subscription.
                                    SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                                    SitePlan2D.MouseLeftButtonDown += SitePlan2D_MouseLeftButtonDown;
                                }
                            }
                            else
                            {
                                // This is the closing pair, from the current vertex back to the
                                // first one.
                                Point SP_Pt3 = new Point(vertices[j].X, vertices[j].Y);
                                Point SP_Pt4 = new Point(vertices[0].X, vertices[0].Y);
                                distance = GetDistance(SP_Pt3, SP_Pt4);

                                distArch = distance.ConvertToArchitecturalText(1);

                                DisableDrawingCanvasTools();

                                CreateDimButtonPressed = true;

                                // These steps repeat the branch above, except that formatting and
                                // parsing here use the current culture instead of
                                // InvariantCulture.
                                string Point1 = string.Format("{0},{1}", SP_Pt3.X, SP_Pt3.Y);
                                string Point2 = string.Format("{0},{1}", SP_Pt4.X, SP_Pt4.Y);
                                //Add variables to the fields
                                X1Y1_2D.Text = Point1;
                                X2Y2_2D.Text = Point2;

                                //Double Check that all points are correctly parsed.
                                if (Point1.Contains(",") && Point1.Length >= 3 &&
                                    Point2.Contains(",") && Point2.Length >= 3)
                                {
                                    List<string> Pt1 = Point1.Split(',').ToList();
                                    List<string> Pt2 = Point2.Split(',').ToList();
                                    double dPt1X;
                                    // Each value that fails to parse is left at 0, as in the
                                    // branch above.
                                    double.TryParse(Pt1[0], out dPt1X);
                                    double dPt1Y;
                                    double.TryParse(Pt1[1], out dPt1Y);
                                    double dPt2X;
                                    double.TryParse(Pt2[0], out dPt2X);
                                    double dPt2Y;
                                    double.TryParse(Pt2[1], out dPt2Y);

                                    TempPt1 = new Point(dPt1X, dPt1Y);
                                    TempPt2 = new Point(dPt2X, dPt2Y);

                                    Line tempLine = new Line()
                                    {
                                        Stroke = Brushes.Red,
                                        StrokeDashArray = new DoubleCollection() { 5, 5 },
                                        StrokeThickness = 4,
                                        X1 = TempPt1.X,
                                        Y1 = TempPt1.Y,
                                        X2 = TempPt2.X,
                                        Y2 = TempPt2.Y,
                                        Tag = "TEMP",
                                        Opacity = 0.6,
                                    };
                                    SitePlan2D.Children.Add(tempLine);
                                    CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                                    // The same handler swap as above is done here in the opposite
                                    // order; the set of subscriptions ends up the same.
                                    SitePlan2D.MouseLeftButtonDown += SitePlan2D_MouseLeftButtonDown;
                                    SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion LINE DIMENSIONING (WPF)

        #region ARCS AND ELLIPSE CONTEXTMENU (WPF)

        #region CONTEXTMENUS

        /// <summary>
        /// Builds a new menu for an ellipse; the caller must attach it. Tag holds the ellipse, so
        /// handlers can reach it through Parent and then Tag, as the handlers shown in this class
        /// do. The items run in this order: information, reset margin, duplicate, offset, delete,
        /// send to front and send to back. Offset is the only ellipse-specific command, handled by
        /// OffsetEllipse_Click; the other items use handlers shared with the arc menu.
        /// </summary>
        private ContextMenu CreateEllipseContextMenu(Ellipse ell)
        {
            ContextMenu cm = new ContextMenu
            {
                Tag = ell,
            };

            MenuItem miInformation = new MenuItem()
            {
                Header = "Get Ellipse Information",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            // The information, margin, duplicate, delete and ordering items use the same handlers
            // as the arc menu, so those handlers must accept either shape type from Tag.
            miInformation.Click += GetInformation_Click;

            cm.Items.Add(miInformation);
            cm.Items.Add(new Separator());

            MenuItem ResetElementMargin = new MenuItem()
            {
                Header = "Reset Ellipse Margin",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            ResetElementMargin.Click += ResetElementMargin_Click;
            cm.Items.Add(ResetElementMargin);

            cm.Items.Add(new Separator());

            MenuItem DuplicateGraphic = new MenuItem()
            {
                Header = "Duplicate Ellipse",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            DuplicateGraphic.Click += DuplicateElement_Click;
            cm.Items.Add(DuplicateGraphic);
            cm.Items.Add(new Separator());

            MenuItem miOffset = new MenuItem()
            {
                Header = "Offset Ellipse",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            miOffset.Click += OffsetEllipse_Click;
            cm.Items.Add(miOffset);
            cm.Items.Add(new Separator());

            MenuItem removeItem = new MenuItem()
            {
                Header = "Delete Ellipse",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };
            removeItem.Click += DeleteElement_Click;
            // No separator follows Delete, so Delete, Send to Front and Send to Back form one
            // group at the bottom.
            cm.Items.Add(removeItem);


            MenuItem miSendToFront = new MenuItem()
            {
                Header = "Send to Front",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            miSendToFront.Click += SendToFront_Click;
            cm.Items.Add(miSendToFront);

            MenuItem miSendToBack = new MenuItem()
            {
                Header = "Send to Back",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            miSendToBack.Click += SendToBack_Click;
            cm.Items.Add(miSendToBack);

            return cm;
        }

        /// <summary>
        /// Builds a new menu for an arc drawn as a Path, with Tag set to that Path. It has the same
        /// shared handlers as the ellipse menu but no offset item, and Delete comes before
        /// Duplicate here.
        /// </summary>
        private ContextMenu CreateArcContextMenu(System.Windows.Shapes.Path arc)
        {
            ContextMenu cm = new ContextMenu
            {
                Tag = arc,
            };

            MenuItem miInformation = new MenuItem()
            {
                Header = "Get Arc Information",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            miInformation.Click += GetInformation_Click;

            cm.Items.Add(miInformation);
            cm.Items.Add(new Separator());


            MenuItem ResetElementMargin = new MenuItem()
            {
                Header = "Reset Arc Margin",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            ResetElementMargin.Click += ResetElementMargin_Click;
            cm.Items.Add(ResetElementMargin);

            cm.Items.Add(new Separator());

            MenuItem removeItem = new MenuItem()
            {
                Header = "Delete Arc",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };
            removeItem.Click += DeleteElement_Click;
            cm.Items.Add(removeItem);

            // In this menu the separator sits between Delete and Duplicate, unlike the ellipse
            // menu, where Duplicate comes first.
            cm.Items.Add(new Separator());

            MenuItem DuplicateGraphic = new MenuItem()
            {
                Header = "Duplicate Arc",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            DuplicateGraphic.Click += DuplicateElement_Click;
            cm.Items.Add(DuplicateGraphic);


            MenuItem miSendToFront = new MenuItem()
            {
                Header = "Send to Front",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            miSendToFront.Click += SendToFront_Click;
            cm.Items.Add(miSendToFront);

            MenuItem miSendToBack = new MenuItem()
            {
                Header = "Send to Back",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            miSendToBack.Click += SendToBack_Click;
            cm.Items.Add(miSendToBack);


            return cm;
        }

        #endregion

        #region TREXTBOX RELATED CONTEXTMENUS (WPF)

        /// <summary>
        /// Appends formatting items to the text box's context menu, creating the menu if it is
        /// null; existing items are kept. Calling this twice therefore adds a second full set and a
        /// second double-click handler. Several items are fixed when the menu is built: the font
        /// headers, the enabled state of the size buttons and the highlighted alignment icons. They
        /// only change when this method runs again.
        /// </summary>
        public void CreateTextBoxContextMenu(TextBox tb)
        {
            if (tb.ContextMenu == null)
                tb.ContextMenu = new ContextMenu();

            MenuItem removeItem = new MenuItem();
            removeItem.Header = "Delete TextBox";
            removeItem.Click += new RoutedEventHandler(deleteItem_Click);
            removeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // Each icon is a 20x20 Image wrapping a BitmapImage loaded from a relative path under
            // Images/ContextMenu.
            BitmapImage bmpImg = new BitmapImage(new Uri("../Images/ContextMenu/Text_Remove.png", UriKind.Relative));
            removeItem.Icon = new Image() { Source = (ImageSource)bmpImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(removeItem);


            MenuItem DuplicateTextBox = new MenuItem()
            {
                Header = "Copy TextBox",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            };

            // Copy uses a plain header with no icon, unlike its neighbouring items.
            DuplicateTextBox.Click += CopyTextBox_Click;
            tb.ContextMenu.Items.Add(DuplicateTextBox);


            MenuItem moveItem = new MenuItem();
            moveItem.Header = "Move TextBox";
            moveItem.Click += new RoutedEventHandler(moveItem_Click);
            moveItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpMoveImg = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_Move.png", UriKind.Relative));
            moveItem.Icon = new Image() { Source = (ImageSource)bmpMoveImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(moveItem);


            MenuItem resizeItem = new MenuItem();
            resizeItem.Header = "Resize TextBox";
            resizeItem.Click += new RoutedEventHandler(resizeItem_Click);
            resizeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpResizeImg = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_Resize.png", UriKind.Relative));
            resizeItem.Icon = new Image() { Source = (ImageSource)bmpResizeImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(resizeItem);


            MenuItem autoResizeItem = new MenuItem();
            autoResizeItem.Header = "Auto-Resize TextBox";
            autoResizeItem.Click += new RoutedEventHandler(tb_AutoResize);
            autoResizeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpAutoResizeImg = new BitmapImage(new Uri("../Images/ContextMenu/TextBox_AutoResize.png", UriKind.Relative));
            autoResizeItem.Icon = new Image() { Source = (ImageSource)bmpAutoResizeImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(autoResizeItem);
            tb.ContextMenu.Items.Add(new Separator());


            MenuItem FontFamilyItem = new MenuItem();
            // The font family and font size rows only display information: IsHitTestVisible is
            // false, so they cannot be clicked, and their text is the value at build time.
            FontFamilyItem.Header = "Font Family: " + tb.FontFamily.ToString();
            FontFamilyItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            FontFamilyItem.IsHitTestVisible = false;
            BitmapImage bmpFontImg = new BitmapImage(new Uri("../Images/ContextMenu/Font.png", UriKind.Relative));
            FontFamilyItem.Icon = new Image() { Source = (ImageSource)bmpFontImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(FontFamilyItem);

            MenuItem FontSizeItem = new MenuItem();
            FontSizeItem.Header = "Font Size: " + tb.FontSize.ToString();
            FontSizeItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            FontSizeItem.IsHitTestVisible = false;
            BitmapImage bmpFontSizeImg = new BitmapImage(new Uri("../Images/ContextMenu/FontSize.png", UriKind.Relative));
            FontSizeItem.Icon = new Image() { Source = (ImageSource)bmpFontSizeImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(FontSizeItem);

            MenuItem FontSizeModifyItem = new MenuItem();
            FontSizeModifyItem.Click += new RoutedEventHandler(textSizeModify_Click);
            FontSizeModifyItem.Header = "Modify Font Size";
            FontSizeModifyItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpFontSizeModifyImg = new BitmapImage(new Uri("../Images/ContextMenu/ModifyFont.png", UriKind.Relative));
            FontSizeModifyItem.Icon = new Image() { Source = (ImageSource)bmpFontSizeModifyImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(FontSizeModifyItem);

            MenuItem FontSizeIncreaseItem = new MenuItem();
            FontSizeIncreaseItem.Click += new RoutedEventHandler(textSizeIncreaseItem_Click);
            FontSizeIncreaseItem.Header = "Increase Text Size";
            FontSizeIncreaseItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpFontSizeIncreaseImg = new BitmapImage(new Uri("../Images/ContextMenu/FontSize_Increase.png", UriKind.Relative));
            FontSizeIncreaseItem.Icon = new Image() { Source = (ImageSource)bmpFontSizeIncreaseImg, Width = 20, Height = 20 };

            // The Increase item is greyed out only when FontSize exactly equals _MaxFontSize,
            // using exact double equality; any other value leaves it enabled.
            if (tb.FontSize == _MaxFontSize)
                FontSizeIncreaseItem.IsEnabled = false;
            else
                FontSizeIncreaseItem.IsEnabled = true;

            tb.ContextMenu.Items.Add(FontSizeIncreaseItem);



            MenuItem FontSizeDecreaseItem = new MenuItem();
            FontSizeDecreaseItem.Click += new RoutedEventHandler(textSizeDecreaseItem_Click);
            FontSizeDecreaseItem.Header = "Decrease Text Size";
            FontSizeDecreaseItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpFontSizeDecreaseImg = new BitmapImage(new Uri("../Images/ContextMenu/FontSize_Decrease.png", UriKind.Relative));
            FontSizeDecreaseItem.Icon = new Image() { Source = (ImageSource)bmpFontSizeDecreaseImg, Width = 20, Height = 20 };

            // Decrease follows the same rule against _MinFontSize.
            if (tb.FontSize == _MinFontSize)
                FontSizeDecreaseItem.IsEnabled = false;
            else
                FontSizeDecreaseItem.IsEnabled = true;

            tb.ContextMenu.Items.Add(FontSizeDecreaseItem);




            tb.ContextMenu.Items.Add(new Separator());

            MenuItem FontVerticalAlignTopItem = new MenuItem() { Header = "Font Vertical Align Top", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            FontVerticalAlignTopItem.Click += new RoutedEventHandler(fontAlignmentVTopItem_Click);
            BitmapImage bmpFontVerticalAlignTopIMG = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VTop.png", UriKind.Relative));
            // The "_Over" icon variant highlights the current vertical alignment. One of the three
            // items is highlighted for Top, Center or Bottom, and none is highlighted for Stretch.
            if (tb.VerticalContentAlignment == VerticalAlignment.Top)
                bmpFontVerticalAlignTopIMG = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VTop_Over.png", UriKind.Relative));

            FontVerticalAlignTopItem.Icon = new Image() { Source = (ImageSource)bmpFontVerticalAlignTopIMG, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(FontVerticalAlignTopItem);


            MenuItem FontVerticalAlignCenterItem = new MenuItem() { Header = "Font Vertical Align Center", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            FontVerticalAlignCenterItem.Click += new RoutedEventHandler(fontAlignmentVCenterItem_Click);
            BitmapImage bmpFontVerticalAlignCenterIMG = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VCenter.png", UriKind.Relative));

            if (tb.VerticalContentAlignment == VerticalAlignment.Center)
                bmpFontVerticalAlignCenterIMG = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VCenter_Over.png", UriKind.Relative));

            FontVerticalAlignCenterItem.Icon = new Image() { Source = (ImageSource)bmpFontVerticalAlignCenterIMG, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(FontVerticalAlignCenterItem);



            MenuItem FontVerticalAlignBottomItem = new MenuItem() { Header = "Font Vertical Align Bottom", HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            FontVerticalAlignBottomItem.Click += new RoutedEventHandler(fontAlignmentVBottomItem_Click);
            BitmapImage bmpFontVerticalAlignBottomIMG = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VBottom.png", UriKind.Relative));

            if (tb.VerticalContentAlignment == VerticalAlignment.Bottom)
                bmpFontVerticalAlignBottomIMG = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_VBottom_Over.png", UriKind.Relative));

            FontVerticalAlignBottomItem.Icon = new Image() { Source = (ImageSource)bmpFontVerticalAlignBottomIMG, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(FontVerticalAlignBottomItem);

            tb.ContextMenu.Items.Add(new Separator());



            MenuItem fontAlignmentLeftItem = new MenuItem();
            fontAlignmentLeftItem.Header = "Font Alignment Left";
            fontAlignmentLeftItem.Click += new RoutedEventHandler(fontAlignmentLeftItem_Click);
            fontAlignmentLeftItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpAlignLeftImg = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left.png", UriKind.Relative));
            // Horizontal alignment follows the same rule with TextAlignment; Justify highlights
            // none of the three.
            if (tb.TextAlignment == TextAlignment.Left)
                bmpAlignLeftImg = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Left_Over.png", UriKind.Relative));

            fontAlignmentLeftItem.Icon = new Image() { Source = (ImageSource)bmpAlignLeftImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentLeftItem);


            MenuItem fontAlignmentCenterItem = new MenuItem();
            fontAlignmentCenterItem.Header = "Font Alignment Center";
            fontAlignmentCenterItem.Click += new RoutedEventHandler(fontAlignmentCenterItem_Click);
            fontAlignmentCenterItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpAlignCenterImg = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center.png", UriKind.Relative));
            if (tb.TextAlignment == TextAlignment.Center)
                bmpAlignCenterImg = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Center_Over.png", UriKind.Relative));

            fontAlignmentCenterItem.Icon = new Image() { Source = (ImageSource)bmpAlignCenterImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentCenterItem);



            MenuItem fontAlignmentRightItem = new MenuItem();
            fontAlignmentRightItem.Header = "Font Alignment Right";
            fontAlignmentRightItem.Click += new RoutedEventHandler(fontAlignmentRightItem_Click);
            fontAlignmentRightItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            BitmapImage bmpAlignRightImg = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right.png", UriKind.Relative));

            if (tb.TextAlignment == TextAlignment.Right)
                bmpAlignRightImg = new BitmapImage(new Uri("../Images/ContextMenu/FontAlign_Right_Over.png", UriKind.Relative));

            fontAlignmentRightItem.Icon = new Image() { Source = (ImageSource)bmpAlignRightImg, Width = 20, Height = 20 };
            tb.ContextMenu.Items.Add(fontAlignmentRightItem);


            tb.ContextMenu.Items.Add(new Separator());
            // This item's background handler is SetBackground_Click.
            MenuItem miSetBackground = new MenuItem()
            {
                Header = "Set Background",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };

            miSetBackground.Click += SetBackground_Click;
            tb.ContextMenu.Items.Add(miSetBackground);


            tb.ContextMenu.Items.Add(new Separator());

            // The information item opens TextBoxInformation_Click, which finds the text box
            // through this menu's Tag.
            MenuItem miTextBoxInformation = new MenuItem()
            {
                Header = "TextBox Information",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Normal,
            };


            miTextBoxInformation.Click += TextBoxInformation_Click;
            tb.ContextMenu.Items.Add(miTextBoxInformation);


            // Tag is set last and always to tb; if the menu already existed, any Tag it had is
            // overwritten.
            tb.ContextMenu.Tag = tb;
            // The double-click handler is added on every call, alongside any handler added by
            // earlier calls.
            tb.MouseDoubleClick += Textbox_MouseDoubleClick;
        }

        /// <summary>
        /// Shows a text box's size and font in a modal ScrollerMsgBox. It gets the box from the
        /// parent menu's Tag, set by CreateTextBoxContextMenu. If the Tag is not a TextBox, nothing
        /// is shown.
        /// </summary>
        private void TextBoxInformation_Click(object sender, RoutedEventArgs e)
        {


            if ((sender) is MenuItem)
            {
                MenuItem DataMenuItem = (sender) as MenuItem;
                ContextMenu DataContextMenu = (DataMenuItem.Parent) as ContextMenu;
                if (DataContextMenu.Tag is TextBox)
                {
                    TextBox DataTb = DataContextMenu.Tag as TextBox;

                    // Width and Height are the explicit layout properties; for a box without a
                    // fixed size, WPF reports NaN for them rather than the rendered size.
                    string message = $"Size (WxH): {DataTb.Width}px x {DataTb.Height}px\n" +
                        $"FontFamily: {DataTb.FontFamily}\n" +
                        $"FontSize:   {DataTb.FontSize}";
                    string caption = "TextBox Information";
                    // Courier New is a monospaced font, so the labels padded with spaces line up
                    // in columns.
                    string font = "Courier New";
                    System.Windows.Media.Brush background = System.Windows.Media.Brushes.WhiteSmoke;
                    // The dialog is 150 by 85; multiplying by 1.0 leaves both values unchanged.
                    int width = (int)(150 * 1.0);
                    int height = (int)(85 * 1.0);
                    ScrollerMsgBox msgBox = new ScrollerMsgBox(caption, message, font, background, width, height);
                    // ShowDialog blocks until the user closes the box.
                    msgBox.ShowDialog();

                }
            }


        }

        #endregion TREXTBOX RELATED CONTEXTMENUS (WPF)

        #endregion

    }
}
