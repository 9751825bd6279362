/*
 * Builds and manages 2D dimension annotations on SitePlan2D. Each dimension is one
 * SketchCanvasItem holding a mid line offset from two measured points, a leader line from each
 * point running past it, an arrowhead at each mid line end, and a read-only label showing the
 * formatted distance. CreateDimBtn_Click parses the typed points, draws a red dashed TEMP preview
 * and routes the next left click to another handler. CreateDimension then calls DrawDimensionLine
 * with the leader length from LeaderLengthTb, adds the item and clears the preview. The label's
 * context menu stores the item in its Tag, so the click handlers recover it to show its data,
 * redraw it with a new leader length or delete it. Static geometry helpers compute offset lines,
 * arrowhead barbs, rotations and which side of a line a point lies on.
 */
using GraphicsHelper;

using HelixToolkit.Wpf;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using System.ComponentModel;
using System.Dynamic;

using System.Windows;
using System.Windows.Media ;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;

using PlayDesigner.ClassLibrary;
using PlayDesigner.UI.Helpers;
using PlayDesigner.UI.Modals;
using PlayDesigner.Models;

using StringHelp = StringHelper.RandomStringHelper;
using StringHelper;
using MathHelper;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PdfSharp.Pdf.Advanced;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region UI Rendering Methods 
        
        /// <summary>
        /// Builds one dimension from the measured points Pt1 and Pt2: a mid line offset
        /// LeaderLength to one side, a leader from each point reaching _LeaderOffsetDistance past
        /// the mid line, arrowheads at both mid line ends and a distance label. The item's own Tag
        /// is always "AUTODIM"; the tag argument goes only to the mid line and to newly styled
        /// leaders. scaleamount is not read here. The caller adds the returned item to a canvas.
        /// </summary>
        private Data_Structures.SketchCanvasItem DrawDimensionLine(Point Pt1, Point Pt2, double scalefactor, DimUnitType DimUnits, Line Leader1, Line Leader2, double LeaderLength, double scaleamount, string tag, object linkedObject)
        {
            // Pt1, Pt2, LeaderLength and DimUnits are stored so UpdateLeaderDist_Click can later
            // redraw the dimension from the same input.
            Data_Structures.SketchCanvasItem sci    =  new Data_Structures.SketchCanvasItem() {Pt1=Pt1, Pt2 = Pt2, LeaderLength = LeaderLength, ContentType= "Dimension", Tag = "AUTODIM", DimUnits = DimUnits };
            // Supplied leader lines are kept as they are; the blocks below style and position a
            // leader only when none was supplied.
            if (Leader1 != null)        sci.LeaderLine1 = Leader1;
            if (Leader2 != null)        sci.LeaderLine2 = Leader2;
           
            #region Local Variables 
           
            Brush       brushColor1 = System.Windows.Media.Brushes.Gray,
                        brushColor2 = System.Windows.Media.Brushes.Gray, 
                        brushColor4 = System.Windows.Media.Brushes.DarkGray;

            // When a leader was supplied, EndLine1 or EndLine2 is that same Line object, so it is
            // added to the children without being restyled or moved.
            Line        MidLine             = new Line(),
                        EndLine1            = sci.LeaderLine1 == null ? new Line() : sci.LeaderLine1,
                        EndLine2            = sci.LeaderLine2 == null ? new Line() : sci.LeaderLine2,
                        LeftArrowLine       = new Line(),
                        RightArrowLine      = new Line(),
                        ArrowLine3          = new Line(),
                        ArrowLine4          = new Line();  
            #endregion        
            #region calculate angle magnitude of line on drawing       

            // Unscaled length (factor 1) of the measured span, kept alongside the scaled
            // DistanceXY below.
            sci.ScaledXYDistance    = GetDistance(Pt1, Pt2, 1);     
            #endregion

            #region Calculate measurement text lengths and line positioning data
            
            // Arrowhead barbs are 10 long and stroked 2 thick, heavier than the 1-thick mid and
            // leader lines.
            double          arrowSize       = 10,
                            arrowThickness  = 2;

            // DistanceXY uses scalefactor and feeds both label strings; only one of them is shown,
            // chosen by DimUnits further down.
            sci.DistanceXY          = GetDistance(Pt1, Pt2, scalefactor);
            string          tempfoot        = GetArchMeasurementFromXYDistance(sci.DistanceXY),
                            tempmetric      = GetMetricMeasurementFromXYDistance(sci.DistanceXY, decimalplaces);

            #endregion
          
            #region Dimension Line Rendering
            // DRAW THE PRIMARY MID LINE               

            MidLine.Stroke              = brushColor4;
            MidLine.StrokeThickness     = 1;
            MidLine.StrokeStartLineCap  = CurrentPenLineCap;
            MidLine.StrokeEndLineCap    = CurrentPenLineCap;          

            (Point newPt1, Point newPt2)                = GenerateParallelLine(Pt1, Pt2, LeaderLength );
            (Point EndPt1, Point EndPt2)                = GenerateParallelLine(Pt1, Pt2, LeaderLength + _LeaderOffsetDistance);

            // The mid line sits LeaderLength from the measured line, and the leaders end
            // _LeaderOffsetDistance further out, so they overshoot it. Example: Pt1 (0,0), Pt2
            // (100,0), LeaderLength 20 and offset 5 give a mid line from (0,20) to (100,20) and
            // leaders from each point to y 25.
            MidLine.X1                                  = newPt1.X;
            MidLine.Y1                                  = newPt1.Y;
            MidLine.X2                                  = newPt2.X;
            MidLine.Y2                                  = newPt2.Y;
            // The lines take no mouse clicks; the label text box keeps default hit testing and
            // carries the context menu.
            MidLine.IsHitTestVisible                    = false;
            MidLine.Tag                                 = tag;

            sci.DimLine                                 = MidLine;

            // Both flags are constant true here, so leader lines are styled whenever none was
            // supplied.
            bool _label_Both_Leader_Lines               = true,
                 _label_Second_Leader_Line              = true;

            Point       endLineStart1                   = Pt1,
                        endLineEnd1                     = EndPt1,
                        endLineStart2                   = Pt2,
                        endLineEnd2                     = EndPt2;

            if (sci.LeaderLine1 == null && _label_Both_Leader_Lines)
            {
                EndLine1.Stroke                         = brushColor1;
                EndLine1.StrokeThickness                = 1;
                EndLine1.StrokeStartLineCap             = CurrentPenLineCap;
                EndLine1.StrokeEndLineCap               = CurrentPenLineCap;
                EndLine1.IsHitTestVisible               = false;
                EndLine1.Tag                            = tag;

                EndLine1.X1                             = endLineStart1.X;
                EndLine1.Y1                             = endLineStart1.Y;
                EndLine1.X2                             = endLineEnd1.X;
                EndLine1.Y2                             = endLineEnd1.Y;

                sci.LeaderLine1                         = EndLine1;
            }

            if (sci.LeaderLine2 == null && _label_Second_Leader_Line)
            {
                EndLine2.Stroke                         = brushColor2;
                EndLine2.StrokeThickness                = 1;
                EndLine2.StrokeStartLineCap             = CurrentPenLineCap;
                EndLine2.StrokeEndLineCap               = CurrentPenLineCap;
                EndLine2.IsHitTestVisible               = false;
                EndLine2.Tag                            = tag;

                EndLine2.X1                             = endLineStart2.X;
                EndLine2.Y1                             = endLineStart2.Y;
                EndLine2.X2                             = endLineEnd2.X;
                EndLine2.Y2                             = endLineEnd2.Y;

                sci.LeaderLine2                         = EndLine2;
            }            
            #endregion
            #region This section of the code draws the dimension arrows

            bool _drawArrows        = true;

            if (_drawArrows)
            {
                // Arrowheads sit on the mid line ends newPt1 and newPt2, not on the measured
                // points; DrawArrowhead adds its four lines to sci.Children before the lines
                // below.
                DrawDimensionArrow(sci, newPt1, newPt2, arrowSize, brushColor4, arrowThickness);
            }
            #endregion

            #region Render all drawn lines to GUI 

            // Child order matters: with the four arrowhead lines first, EndLine1 lands at index 4,
            // MidLine at 10 and the label at 11 when the item starts empty, and DeleteDim_Click
            // reads Children[11] as the label. LeftArrowLine through ArrowLine4 have no
            // coordinates but still take indices 6 to 9.
            sci.Children.Add(EndLine1);
            sci.Children.Add(EndLine2);
            sci.Children.Add(LeftArrowLine);
            sci.Children.Add(RightArrowLine);
            sci.Children.Add(ArrowLine3);
            sci.Children.Add(ArrowLine4);
            sci.Children.Add(MidLine);
            // Feet-and-inches text is the default; only DimUnitType.Metric switches to the metric
            // string.
            string DimText = tempfoot;
            if (DimUnits == DimUnitType.Metric)
            {
                DimText = tempmetric;
            }

            // The label is centered on the mid line's midpoint and left unrotated, since
            // alignWithLine is false.
            CreateTextBoxOnLine(sci, DimText, "Arial", Brushes.Black, newPt1, newPt2, false);


            // LinkedObject may be null; UpdateLeaderDist_Click redraws with null, so a redrawn
            // dimension carries no linked object.
            sci.LinkedObject    = linkedObject;
            return sci;
            #endregion
        }

        /// <summary>
        /// Adds a read-only, borderless, white-backed text box holding DimText to DimCanvas, sized
        /// from the measured text and centered on the midpoint of point1 to point2, and gives it
        /// the dimension's context menu. With alignWithLine it also rotates the box about its own
        /// center to the line's angle.
        /// </summary>
        public void CreateTextBoxOnLine(PlayDesigner.Data_Structures.SketchCanvasItem DimCanvas, string DimText, string fontFamily, Brush fontColor, Point point1, Point point2, bool alignWithLine)
        {
            // Calculate the midpoint of the line
            Point midPoint = new Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);

            // Create TextBox
            (double Width, double Height) tbBounds  = CalculateTextBoxWidth(DimText, fontFamily, DimFontSize);

            double tbWidth = tbBounds.Width,
                tbHeight    = tbBounds.Height;

            System.Windows.Controls.TextBox textBox = new System.Windows.Controls.TextBox
            {
                Text                    = DimText,
                Width                   = tbWidth + 5,       // Width will accommodate the text content
                Height                  = tbHeight+10,         // Height can be adjusted as needed
                Background              = Brushes.White,
                Foreground              = fontColor,
                FontFamily              = new System.Windows.Media.FontFamily(fontFamily), // Font family for the text
                FontSize                = DimFontSize,
                BorderThickness         = new Thickness(0),  // No border for the TextBox
                HorizontalAlignment     = HorizontalAlignment.Center, // Align text to center horizontally
                VerticalAlignment       = VerticalAlignment.Center,   // Align text to center vertically
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly              = true // Make it read-only if you don't want it editable
            };

            // The menu's Tag holds the dimension item. Each handler below climbs from the clicked
            // MenuItem to this ContextMenu through Parent and reads the Tag, so the handlers can
            // act only while this Tag is set.
            System.Windows.Controls.ContextMenu contextMenu                     = new ContextMenu() { Tag = DimCanvas };
            System.Windows.Controls.MenuItem dimensionInfoMenuItem              = new System.Windows.Controls.MenuItem()
                                                                                { Header = "Dimension Information", HorizontalAlignment = HorizontalAlignment.Left, 
                                                                                  FontWeight = FontWeights.Normal};
                                                                                dimensionInfoMenuItem.Click += DimInfo_Click;
            contextMenu.Items.Add(dimensionInfoMenuItem);

            System.Windows.Controls.MenuItem leaderDistMenuItem                = new System.Windows.Controls.MenuItem()
                                                                                { Header = "Update Leader Distance", HorizontalAlignment = HorizontalAlignment.Left, 
                                                                                  FontWeight = FontWeights.Normal};
                                                                                leaderDistMenuItem.Click += UpdateLeaderDist_Click;
            contextMenu.Items.Add(leaderDistMenuItem);

            contextMenu.Items.Add(new System.Windows.Controls.Separator()); // Separator between menu items

            System.Windows.Controls.MenuItem deleteDimMenuItem                  = new System.Windows.Controls.MenuItem()
                                                                                { Header = "Delete Dimension", HorizontalAlignment = HorizontalAlignment.Left, 
                                                                                  FontWeight = FontWeights.Normal};
                                                                                deleteDimMenuItem.Click += DeleteDim_Click;
            contextMenu.Items.Add(deleteDimMenuItem);

            // The menu is attached to the label alone; the dimension's lines are not hit-testable,
            // so right-clicking the label is the way to reach these actions.
            textBox.ContextMenu = contextMenu;
            DimCanvas.Children.Add(textBox);

            // Optionally align the TextBox with the line direction
            if (alignWithLine)
            {
                // Atan2 works on screen coordinates where y grows downward, so a positive angle
                // turns clockwise on screen, the same direction RotateTransform uses. Example:
                // (0,0) to (10,10) gives 45 degrees and tilts the box down-right.
                double lineAngle        = Math.Atan2(point2.Y - point1.Y, point2.X - point1.X); // Calculate the angle of the line
                textBox.RenderTransform = new RotateTransform(lineAngle * (180 / Math.PI),       // Convert radians to degrees
                                                              textBox.Width / 2,                 // Rotate around the center of the TextBox
                                                              textBox.Height / 2);
            }

            // Calculate the TextBox's position to center it over the exact midpoint
            Canvas.SetLeft(textBox,     midPoint.X - textBox.Width / 2);
            // The box's top-left corner is offset by half its size from the midpoint. Example:
            // midpoint (50,20) with width 45 and height 26 gives Left 27.5 and Top 7.
            Canvas.SetTop(textBox,      midPoint.Y - textBox.Height / 2);            
        }

        /// <summary>
        /// Shows a modal window with the label text, both measured points, both leader line end
        /// coordinates and the leader length of the dimension whose label menu was clicked;
        /// coordinates are rounded to three decimals.
        /// </summary>
        private void DimInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The checks confirm the sender is a MenuItem inside a ContextMenu tagged with a
            // SketchCanvasItem; any other sender is ignored.
            if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is ContextMenu && 
               ((sender as System.Windows.Controls.MenuItem).Parent as ContextMenu).Tag is Data_Structures.SketchCanvasItem)
            {                
                Data_Structures.SketchCanvasItem SCI = ((sender as System.Windows.Controls.MenuItem).Parent as ContextMenu).Tag as Data_Structures.SketchCanvasItem;

                var FilteredElements                        = SCI.Children.Cast<UIElement>().Where(child => child is TextBox);
                var TextBoxes                               = FilteredElements.Select(child => child as TextBox);
                // First throws if the item holds no TextBox; items from DrawDimensionLine always
                // get the label that CreateTextBoxOnLine adds.
                var DimText                                 = TextBoxes.First();
                string pt1                                  = string.Format("X({0}), Y({1})", Math.Round(SCI.Pt1.X, 3), Math.Round(SCI.Pt1.Y, 3));
                string pt2                                  = string.Format("X({0}), Y({1})", Math.Round(SCI.Pt2.X, 3), Math.Round(SCI.Pt2.Y, 3));
                // Both leader lines are read directly; DrawDimensionLine always sets them, either
                // from its arguments or as newly built lines.
                string Leader1                              = string.Format("X1({0}), Y1({1}), X2({2}), Y2({3})", Math.Round(SCI.LeaderLine1.X1, 3), Math.Round(SCI.LeaderLine1.Y1, 3), Math.Round(SCI.LeaderLine1.X2, 3), Math.Round(SCI.LeaderLine1.Y2, 3));
                string Leader2                              = string.Format("X1({0}), Y1({1}), X2({2}), Y2({3})", Math.Round(SCI.LeaderLine2.X1, 3), Math.Round(SCI.LeaderLine2.Y1, 3), Math.Round(SCI.LeaderLine2.X2, 3), Math.Round(SCI.LeaderLine2.Y2, 3));
                double leaderLength                         = SCI.LeaderLength;

                string SCIInformation                       = string.Format("Dimension Text:\t{0}\n\nPt1:\t\t{1}\nPt2:\t\t{2}\n\nLeader1:\t\t{3}\nLeader2:\t\t{4}\nLeaderLength:\t{5}",
                                                                             DimText.Text.Trim(), pt1, pt2, Leader1, Leader2, leaderLength);

                ScrollerMsgBox smb                          = new ScrollerMsgBox(string.Format("Dimension Information"), SCIInformation, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);
                smb.ShowDialog();
            }
        }

        /// <summary>
        /// Replaces a dimension with one redrawn at a leader length entered in a prompt. The old
        /// item is removed and a new one is built by DrawDimensionLine from the stored points and
        /// units. Depending on the old leader lines, the new leaders may be adjusted before the
        /// item is added.
        /// </summary>
        private void UpdateLeaderDist_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is ContextMenu &&
                ((sender as System.Windows.Controls.MenuItem).Parent as ContextMenu).Tag is Data_Structures.SketchCanvasItem)
            {
                Data_Structures.SketchCanvasItem SCI    = ((sender as System.Windows.Controls.MenuItem).Parent as ContextMenu).Tag as Data_Structures.SketchCanvasItem;

                // CLL shows the current length read-only; NLL starts empty, so closing the prompt
                // without typing leaves the dimension unchanged.
                var TempFields = new List<FieldType>() { new FieldType() { Name = "CLL", Description = "Current Leader Length", FieldWidth = 100, Value = string.Format("{0}", SCI.LeaderLength), ReadOnly = true },
                                                          new FieldType() { Name = "NLL", Description = "New Leader Length", FieldWidth = 100, Value = string.Format("{0}", ""), ReadOnly = false } };

                var TempPrompt = new UserPromptWindow("Update Leader Length", TempFields, false, false);
                    TempPrompt.ShowDialog();

                if (TempPrompt.Fields["NLL"].Value != string.Empty)
                {
                    double newLeaderLength;
                    // Text that does not parse leaves newLeaderLength at 0, and the check below
                    // rejects it the same way as a negative entry.
                    _ = double.TryParse(TempPrompt.Fields["NLL"].Value.Trim(), out newLeaderLength);

                    if (newLeaderLength > 0)
                    {
                        // The old item leaves the canvas first, but the SCI object is still read
                        // below for its leader lines.
                        SitePlan2D.Children.Remove(SCI);

                        // Diff is the signed change, new minus old. Example: 20 to 35 gives 15,
                        // and 35 to 20 gives -15.
                        double Diff = Math.Max(SCI.LeaderLength, newLeaderLength) - Math.Min(SCI.LeaderLength, newLeaderLength);
                        if (SCI.LeaderLength > newLeaderLength)
                            Diff *= -1;

                        // Horizontal is taken from the old mid line having equal Y ends.
                        bool Horizontal = false;
                        if (SCI.DimLine.Y1 == SCI.DimLine.Y2)
                            Horizontal = true;

                        // The redraw uses scale factor 1 whatever the original used, builds fresh
                        // leaders and passes no linked object.
                        Data_Structures.SketchCanvasItem newDimension = DrawDimensionLine(SCI.Pt1, SCI.Pt2, 1, SCI.DimUnits, null, null, newLeaderLength, 1, "AUTODIM", null);

                        // Despite the names, these are the lengths of the old item's first and
                        // second leader lines. They differ when the old leaders were unequal,
                        // which selects copying the old leaders further down.
                        var origLineLength  = GetDistance(new Point (SCI.LeaderLine1.X1, SCI.LeaderLine1.Y1), new Point(SCI.LeaderLine1.X2, SCI.LeaderLine1.Y2));
                        var newLineLength   = GetDistance(new Point(SCI.LeaderLine2.X1, SCI.LeaderLine2.Y1), new Point(SCI.LeaderLine2.X2, SCI.LeaderLine2.Y2));
                        bool verticalOffset = origLineLength != newLineLength;

                        // With equal old leaders, each new leader's start point moves by
                        // _LeaderOffsetDistance across the mid line, the direction chosen by which
                        // way the mid line runs. Example: a vertical mid line with Y1 above Y2 in
                        // value moves both starts right. A sloped mid line matches no case and
                        // keeps the leaders as drawn.
                        if (origLineLength == newLineLength)
                        {
                            // The leader lines are probably vertical Example: 10' between 2 walls
                                                if (newDimension.DimLine.X1 == newDimension.DimLine.X2 && newDimension.DimLine.Y1 > newDimension.DimLine.Y2)
                                                {
                                                    newDimension.LeaderLine1.X1 += _LeaderOffsetDistance;
                                                    newDimension.LeaderLine2.X1 += _LeaderOffsetDistance;
                                                }
                            else if (newDimension.DimLine.X1 == newDimension.DimLine.X2 && newDimension.DimLine.Y1 < newDimension.DimLine.Y2)
                                                {
                                                    newDimension.LeaderLine1.X1 -= _LeaderOffsetDistance;
                                                    newDimension.LeaderLine2.X1 -= _LeaderOffsetDistance;
                                                }
                            else if (newDimension.DimLine.X1 > newDimension.DimLine.X2 && newDimension.DimLine.Y1 == newDimension.DimLine.Y2)
                                                {
                                                    newDimension.LeaderLine1.Y1 -= _LeaderOffsetDistance;
                                                    newDimension.LeaderLine2.Y1 -= _LeaderOffsetDistance;
                                                }
                            else if (newDimension.DimLine.X1 < newDimension.DimLine.X2 && newDimension.DimLine.Y1 == newDimension.DimLine.Y2)
                                                {
                                                    newDimension.LeaderLine1.Y1 += _LeaderOffsetDistance;
                                                    newDimension.LeaderLine2.Y1 += _LeaderOffsetDistance;
                                                }
                        }

                        // With unequal old leaders, the new leaders copy the old ones and move
                        // only the far end by Diff, away from the start. For a horizontal mid line
                        // the Y end moves: a leader from y 50 to y 30 with Diff 15 now ends at y
                        // 15.
                        if (Horizontal && verticalOffset)
                        {
                            newDimension.LeaderLine1.X1 = SCI.LeaderLine1.X1;
                            newDimension.LeaderLine1.Y1 = SCI.LeaderLine1.Y1;
                            newDimension.LeaderLine1.X2 = SCI.LeaderLine1.X2;
                            newDimension.LeaderLine1.Y2 = SCI.LeaderLine1.Y1 > SCI.LeaderLine1.Y2 ? SCI.LeaderLine1.Y2 - Diff : SCI.LeaderLine1.Y2 + Diff;
                                                     
                            newDimension.LeaderLine2.X1 = SCI.LeaderLine2.X1;
                            newDimension.LeaderLine2.Y1 = SCI.LeaderLine2.Y1;
                            newDimension.LeaderLine2.X2 = SCI.LeaderLine2.X2;
                            newDimension.LeaderLine2.Y2 = SCI.LeaderLine2.Y1 > SCI.LeaderLine2.Y2 ? SCI.LeaderLine2.Y2 - Diff : SCI.LeaderLine2.Y2 + Diff;
                        }
                        else if (!Horizontal && verticalOffset)
                        {
                            // For any non-horizontal mid line the X end moves instead, with the
                            // old leader's X1 and X2 picking the direction.
                            newDimension.LeaderLine1.X1 = SCI.LeaderLine1.X1;
                            newDimension.LeaderLine1.Y1 = SCI.LeaderLine1.Y1;
                            newDimension.LeaderLine1.X2 = SCI.LeaderLine1.X1 > SCI.LeaderLine1.X2 ? SCI.LeaderLine1.X2 - Diff : SCI.LeaderLine1.X2 + Diff;
                            newDimension.LeaderLine1.Y2 = SCI.LeaderLine1.Y2;

                            newDimension.LeaderLine2.X1 = SCI.LeaderLine2.X1;
                            newDimension.LeaderLine2.Y1 = SCI.LeaderLine2.Y1;
                            newDimension.LeaderLine2.X2 = SCI.LeaderLine2.X1 > SCI.LeaderLine2.X2 ? SCI.LeaderLine2.X2 - Diff : SCI.LeaderLine2.X2 + Diff;
                            newDimension.LeaderLine2.Y2 = SCI.LeaderLine2.Y2;
                        }

                        // The mid line, arrows and label keep the positions DrawDimensionLine gave
                        // them; only the leader lines may have been changed above.
                        SitePlan2D.Children.Add(newDimension);
                    }
                    else
                    {
                       // Zero and unparsable entries also reach this message, since any value not
                       // above zero lands here.
                       MessageBox.Show("Negative leader length value is invalid. Leader line update cancelled.", "Invalid Leader Length");
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, showing the label text, then removes the dimension item from
        /// SitePlan2D on Yes.
        /// </summary>
        private void DeleteDim_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem && (sender as System.Windows.Controls.MenuItem).Parent is ContextMenu && ((sender as System.Windows.Controls.MenuItem).Parent as ContextMenu).Tag is Data_Structures.SketchCanvasItem)
            {
                Data_Structures.SketchCanvasItem sci41 = ((sender as System.Windows.Controls.MenuItem).Parent as ContextMenu).Tag as Data_Structures.SketchCanvasItem;

                // Children[11] is the label only under the child order DrawDimensionLine builds.
                MessageBoxResult mbr = MessageBox.Show(string.Format("Delete Dimension [{0}]?", (sci41.Children[11] as TextBox).Text.Trim()), "Delete Dimension", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (mbr == MessageBoxResult.Yes)
                {
                    SitePlan2D.Children.Remove(sci41);
                }                
            }
        }
        /// <summary>
        /// Returns both the width and the height the text needs at the given font and size. It
        /// measures a detached TextBlock against unlimited space, so no wrapping or clipping
        /// shrinks the result.
        /// </summary>
        public (double Width, double Height) CalculateTextBoxWidth(string text, string fontFamily, double fontSize)
        {
            // Create a TextBlock to measure the text width
            TextBlock textBlock = new TextBlock
            {
                Text = text,
                FontFamily = new System.Windows.Media.FontFamily(fontFamily),
                FontSize = fontSize
            };

            // Measure the text block to get its actual size
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return (textBlock.DesiredSize.Width, textBlock.DesiredSize.Height);
        }

        /// <summary>
        /// Draws an arrowhead at each end of the segment. The first call points at pt2 and records
        /// its lines in ArrowLines1; the second points at pt1 and records them in ArrowLines2. Both
        /// calls also add their lines to DimCanvas.Children.
        /// </summary>
        public void DrawDimensionArrow(PlayDesigner.Data_Structures.SketchCanvasItem DimCanvas, Point pt1, Point pt2, double arrowSize, Brush arrowColor, double arrowThickness)
        {
            // Draw arrowheads
            (Line line1, Line line2) = DrawArrowhead(DimCanvas, pt1, pt2, arrowSize, arrowColor, arrowThickness);
            DimCanvas.ArrowLines1.Add(line1);
            DimCanvas.ArrowLines1.Add(line2);
            (Line line3, Line line4) = DrawArrowhead(DimCanvas, pt2, pt1, arrowSize, arrowColor, arrowThickness);
            DimCanvas.ArrowLines2.Add(line3);
            DimCanvas.ArrowLines2.Add(line4);
        }

        /// <summary>
        /// Builds two barbs from toPoint back toward fromPoint, each arrowSize long and turned 22.5
        /// degrees to either side of the line. Example: (0,0) to (100,0) with size 10 gives barb
        /// ends near (90.76, 3.83) and (90.76, -3.83). If the points coincide, Atan2 returns 0 and
        /// the barbs point as if the line ran along +x.
        /// </summary>
        private static (Line line1, Line line2) DrawArrowhead(PlayDesigner.Data_Structures.SketchCanvasItem DimCanvas, Point fromPoint, Point toPoint, double arrowSize, Brush arrowColor, double arrowThickness)
        {
            double arrowAngle = Math.Atan2(toPoint.Y - fromPoint.Y, toPoint.X - fromPoint.X);

            // Calculate arrowhead points
            double arrowheadAngle = Math.PI / 8; // 22.5 degrees
            double arrowLength = arrowSize;

            Point arrowheadLeft = new Point(
                toPoint.X - arrowLength * Math.Cos(arrowAngle - arrowheadAngle),
                toPoint.Y - arrowLength * Math.Sin(arrowAngle - arrowheadAngle)
            );

            Point arrowheadRight = new Point(
                toPoint.X - arrowLength * Math.Cos(arrowAngle + arrowheadAngle),
                toPoint.Y - arrowLength * Math.Sin(arrowAngle + arrowheadAngle)
            );

            // Draw arrowhead lines
            Line line1 = new Line
            {
                X1 = toPoint.X,
                Y1 = toPoint.Y,
                X2 = arrowheadLeft.X,
                Y2 = arrowheadLeft.Y,
                Stroke = arrowColor,
                StrokeThickness = arrowThickness,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };

            Line line2 = new Line
            {
                X1 = toPoint.X,
                Y1 = toPoint.Y,
                X2 = arrowheadRight.X,
                Y2 = arrowheadRight.Y,
                Stroke = arrowColor,
                StrokeThickness = arrowThickness,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };

            // The barbs are added to the canvas here as well as returned, so callers only need to
            // record them.
            DimCanvas.Children.Add(line1);
            DimCanvas.Children.Add(line2);
            return (line1, line2);
        }

        /// <summary>
        /// Rotates point about origin by angleDegrees with the standard rotation matrix. In WPF
        /// coordinates, where y grows downward, a positive angle turns clockwise on screen.
        /// Example: (10,0) about (0,0) by 90 gives (0,10).
        /// </summary>
        public static Point RotatePointFromOrigin(Point point, Point origin, double angleDegrees)
        {
            // Convert angle from degrees to radians
            double angleRadians = angleDegrees * (Math.PI / 180.0);

            // Apply the rotation transformation
            double RotateX      = origin.X + (point.X - origin.X) * Math.Cos(angleRadians) - (point.Y - origin.Y) * Math.Sin(angleRadians);
            double RotateY      = origin.Y + (point.X - origin.X) * Math.Sin(angleRadians) + (point.Y - origin.Y) * Math.Cos(angleRadians);

            // Return the calculated rotated point
            return new Point(RotateX, RotateY);
        }

        /// <summary>
        /// Despite the name, returns a point on the line itself, distance from originalPt2 back
        /// toward originalPt1. Example: (0,0), (100,0) and 30 give (70,0), and a negative distance
        /// lands beyond originalPt2. Coincident points give angle 0, so the step goes toward -x.
        /// </summary>
        public static Point CalculateParallelPoint(Point originalPt1, Point originalPt2, double distance)
        {
            // Calculate the angle of the original line
            double x1 = originalPt1.X;
            double y1 = originalPt1.Y;
            double x2 = originalPt2.X;
            double y2 = originalPt2.Y;

            double dx = x2 - x1;
            double dy = y2 - y1;
            double angle = Math.Atan2(dy, dx);

            // Calculate the opposite direction of the original line
            double parallelAngle = angle + Math.PI; // 180 degrees

            // Calculate the coordinates of the new point
            double newX = x2 + distance * Math.Cos(parallelAngle);
            double newY = y2 + distance * Math.Sin(parallelAngle);

            return new Point(newX, newY);
        }

        /// <summary>
        /// Shifts both points by distance along the direction 90 degrees counterclockwise from pt1
        /// to pt2 in math terms, giving a parallel segment of the same length. Because WPF y grows
        /// downward, a left-to-right line moves down on screen: (0,0) and (100,0) with 20 give
        /// (0,20) and (100,20), up to rounding in X. A negative distance shifts to the other side,
        /// and coincident points shift along +y.
        /// </summary>
        public static (Point newPt1, Point newPt2) GenerateParallelLine(Point originalPt1, Point originalPt2, double distance)
        {
            // Calculate the direction vector of the original line
            double x1 = originalPt1.X;
            double y1 = originalPt1.Y;
            double x2 = originalPt2.X;
            double y2 = originalPt2.Y;

            double dx = x2 - x1;
            double dy = y2 - y1;

            // Calculate the angle of the original line
            double angle = Math.Atan2(dy, dx);

            // Calculate the angle for the parallel line (90 degrees counterclockwise from original line)
            double parallelAngle = angle + (Math.PI / 2); // 90 degrees

            // Calculate the coordinates of the points on the parallel line
            double offsetX      = distance * Math.Cos(parallelAngle);
            double offsetY      = distance * Math.Sin(parallelAngle);

            // Calculate the coordinates of the original line points with the offset
            Point offsetPt1     = new Point(x1 + offsetX, y1 + offsetY);

            // Calculate the coordinates of the second point on the parallel line
            Point offsetPt2     = new Point(x2 + offsetX, y2 + offsetY);

            return (offsetPt1, offsetPt2);
        }

        /// <summary>
        /// Returns the direction from start to end in degrees, counterclockwise with y treated as
        /// growing upward, between -180 and 180. Example: (0,0) to (10,-10) gives 45, which is up
        /// and to the right on screen.
        /// </summary>
        public static double Angle(Point start, Point end)
        {
            return Math.Atan2(start.Y - end.Y, end.X - start.X) * 180 / Math.PI;
        }

        /// <summary>
        /// Uses the same rotation as RotatePointFromOrigin but takes origin first; positive angles
        /// turn clockwise on screen in WPF coordinates.
        /// </summary>
        private static Point RotatePoint(Point origin, Point pointToRotate, double rotationAngleDegrees)
        {
            // Convert angle from degrees to radians
            double angleRadians = rotationAngleDegrees * (Math.PI / 180.0);

            // Perform rotation
            double rotatedX = Math.Cos(angleRadians) * (pointToRotate.X - origin.X) - Math.Sin(angleRadians) * (pointToRotate.Y - origin.Y);
            double rotatedY = Math.Sin(angleRadians) * (pointToRotate.X - origin.X) + Math.Cos(angleRadians) * (pointToRotate.Y - origin.Y);  
            
            Point rotatedPoint = new Point(rotatedX + origin.X, rotatedY + origin.Y);
            return rotatedPoint;
        }

        #endregion

        #region Dimension Lines -> Place in GUI
        /// <summary>
        /// Builds a dimension between pt1 and pt2 with the leader length typed in LeaderLengthTb
        /// and the window's current DimUnits, then adds it to SitePlan2D. Afterwards it resets
        /// TempPt1 and TempPt2, clears the status message and removes the TEMP preview lines.
        /// </summary>
        private Data_Structures.SketchCanvasItem CreateDimension(Point pt1, Point pt2)
        {
            Data_Structures.SketchCanvasItem sci1   = null;

            TempPt1 = pt1;
            TempPt2 = pt2;

            double length;
            // An empty or unparsable entry leaves length 0, so the mid line lies on the measured
            // line and the leaders are only _LeaderOffsetDistance long.
            _ = double.TryParse(LeaderLengthTb.Text.Trim(), out length);

            sci1   = DrawDimensionLine(TempPt1, TempPt2, 1, DimUnits, null, null, length, 1, "AUTODIM", null);

            if (sci1 != null)
            {
                SitePlan2D.Children.Add(sci1);

                TempPt1 = new Point();
                TempPt2 = new Point();

                UtilityMsgTb.Text = string.Empty;
                RemoveTempLines();
            }

            return sci1;
        }
        #endregion
        #region Events 
        /// <summary>
        /// Reads two "x,y" entries into TempPt1 and TempPt2, draws a red dashed preview line tagged
        /// TEMP between them and prompts for a direction click. It then switches SitePlan2D from
        /// its MouseDown handler to SitePlan2D_MouseLeftButtonDown.
        /// </summary>
        private void CreateDimBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                string p1text = X1Y1_2D.Text.Trim(), p2text = X2Y2_2D.Text.Trim();

                // Each entry needs a comma and at least three characters, such as "1,2"; otherwise
                // the click does nothing.
                if (p1text.Contains(",") && p1text.Length >= 3 && p2text.Contains(",") && p2text.Length >= 3)
                {
                    List<string> p1array = p1text.Split(',').ToList(), p2array = p2text.Split(',').ToList();

                    // Parse results are not checked: a part that does not parse becomes 0, and
                    // text after a second comma is dropped. Example: "12.5,abc" gives (12.5, 0).
                    double x1; double.TryParse(p1array[0], out x1);
                    double y1; double.TryParse(p1array[1], out y1);
                    double x2; double.TryParse(p2array[0], out x2);
                    double y2; double.TryParse(p2array[1], out y2);

                    TempPt1 = new Point(x1, y1);
                    TempPt2 = new Point(x2, y2);


                    // The TEMP tag is what RemoveTempLines matches to clear this preview once the
                    // dimension is created.
                    Line tempLeaderLine = new Line()
                    {
                        Stroke = System.Windows.Media.Brushes.Red,
                        StrokeDashArray = new DoubleCollection(new double[] { 5, 5 }),
                        StrokeThickness = 4,
                        X1 = TempPt1.X,
                        Y1 = TempPt1.Y,
                        X2 = TempPt2.X,
                        Y2 = TempPt2.Y,
                        Tag = "TEMP",
                        Opacity = .6,
                    };

                    SitePlan2D.Children.Add(tempLeaderLine);
                    UtilityMsgTb.Text = "Click a point to indicate the direction of the dimension";

                    // Adding the left-button handler and removing the general MouseDown handler
                    // sends the next click to the direction step instead of normal canvas
                    // handling.
                    SitePlan2D.MouseLeftButtonDown          += SitePlan2D_MouseLeftButtonDown;
                    SitePlan2D.MouseDown                    -= SitePlan2D_MouseDown;
                }
            }
        }
         
        /// <summary>
        /// Removes every Line child of SitePlan2D whose Tag text is "TEMP" in any letter case;
        /// other lines and non-line children stay.
        /// </summary>
        private void RemoveTempLines()
        {
            if (SitePlan2D != null)
            {
                // Matches are collected first and removed afterwards, because removing from
                // Children while enumerating it would invalidate the enumeration.
                List<Line> LinesToRemove = new List<Line>();
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Line && (child as Line).Tag != null && (child as Line).Tag.ToString().ToUpper () == "TEMP" )
                    {
                        LinesToRemove.Add(child as Line);
                    }
                }

                foreach (var cc in LinesToRemove)
                {
                    SitePlan2D.Children.Remove(cc);
                }
            }
        }

        /// <summary>
        /// Returns true when the 2D cross product of pt1-to-pt2 and pt1-to-clickPoint is positive.
        /// Example: pt1 (0,0), pt2 (100,0) and click (50,10) give 100*10 - 0*50 = 1000, so true,
        /// and in WPF coordinates y 10 lies below that line on screen. A point on the line or its
        /// extension gives 0 and false.
        /// </summary>
        private bool IsPointAboveLine(Point pt1, Point pt2, Point clickPoint)
        {
            Vector lineDirection = pt2 - pt1;
            Vector pointDirection = clickPoint - pt1;

            double crossProduct = lineDirection.X * pointDirection.Y - lineDirection.Y * pointDirection.X;

            return crossProduct > 0; // Returns true if the point is above the line
        }

        /// <summary>
        /// Performs the same cross-product test as IsPointAboveLine, so both return the same result
        /// for the same arguments; points on the line give false.
        /// </summary>
        private bool IsPointLeftOfLine(Point pt1, Point pt2, Point clickPoint)
        {
            Vector LineDirection    = pt2 - pt1;
            Vector PointDirection   = clickPoint - pt1;

            double CrossProduct     = LineDirection.X * PointDirection.Y - LineDirection.Y * PointDirection.X;

            return CrossProduct > 0;
        }

        #endregion
    }
}
