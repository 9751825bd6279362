/*
 * Builds and edits dimension annotations on the SitePlan2D canvas. CreateDimBtn_Click parses two
 * typed points, draws a red dashed preview line tagged TEMP and routes the next left click to
 * SitePlan2D_MouseLeftButtonDown. CreateDimension takes two points, calls DrawDimensionLine, adds
 * the result to the canvas and clears the preview with RemoveTempLines. DrawDimensionLine puts
 * leader lines, arrowheads from DrawDimensionArrow and a measurement label from
 * CreateTextBoxOnLine into one SketchCanvasItem. The label's context menu stores that item in its
 * Tag, and the info, leader-update and delete handlers read it back from there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Threading.Tasks;

using PlayDesignerData;

using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;

using GraphicsHelper;
using System.Windows.Threading;
using UserPromptWindow = LibraryManager.Helpers.UserPromptWindow;

namespace PlayDesigner.UI
{
    public partial class SitePlan : System.Windows.Window, INotifyPropertyChanged
    {
        #region Draw Dimension Line
        /// <summary>
        /// Builds a complete dimension item for the segment Pt1 to Pt2. The dimension line is that
        /// segment shifted sideways by LeaderLength. Each leader line runs from an endpoint out
        /// past the dimension line by _LeaderOffsetDistance. Arrowheads sit at both ends of the
        /// dimension line and the formatted measurement is centred on it. The item's own Tag is
        /// always "AUTODIM"; the tag argument is applied only to the dimension and leader lines.
        /// The item is returned without being added to any canvas.
        /// </summary>
        SketchCanvasItem DrawDimensionLine(Point Pt1, Point Pt2, double scalefactor, PlayDesignerData.DimUnitType DimUnits, System.Windows.Shapes.Line Leader1, System.Windows.Shapes.Line Leader2, double LeaderLength, double scaleamount, string tag, object linkedObject = null)
        {
            SketchCanvasItem dim = new SketchCanvasItem { Pt1 = Pt1, Pt2 = Pt2, LeaderLength = LeaderLength, DimUnits = DimUnits, ContentType = "Dimension", Tag = "AUTODIM" };

            // Leader lines passed in by the caller are kept as they are, so the styling and
            // positioning block below skips them.
            if (Leader1 != null)
                dim.LeaderLine1 = Leader1;
            if (Leader2 != null)
                dim.LeaderLine2 = Leader2;

            Brush Leader1Clr = System.Windows.Media.Brushes.Gray;
            Brush Leader2Clr = System.Windows.Media.Brushes.Gray;
            Brush LineClr = Brushes.DarkGray;
            Brush ArrowClr = Brushes.DarkGray;

            Line dimLine = new Line();
            Line leaderLine1 = dim.LeaderLine1 == null ? new Line() : dim.LeaderLine1;
            Line leaderLine2 = dim.LeaderLine2 == null ? new Line() : dim.LeaderLine2;
            Line arrowLine1 = new Line();
            Line arrowLine2 = new Line();
            Line tickLine1 = new Line();
            Line tickLine2 = new Line();

            TextBlock txt = new TextBlock();

            //How large is dim line in pixels?
            dim.ScaledXYDistance = GetDistance(Pt1, Pt2, 1);
            int ArrowLength = 10;
            double ArrowThickness = 2;

            // The label uses this distance after scalefactor is applied, while ScaledXYDistance
            // above keeps the unscaled value for positioning.
            double scaledMeasurement = GetDistance(Pt1, Pt2, scalefactor);
            dim.DistanceXY = scaledMeasurement;
            string ArchMeasure = GetArchMeasurementFromXYDistance(dim.DistanceXY);
            string MetricMeasure = GetMetricMeasurementFromXYDistance(dim.DistanceXY, decimalplaces);
            double TextLeaderLength = 9; //making this this to better align with typical engineering standards

            System.Drawing.SizeF Measurement = new System.Drawing.SizeF();
            // Measurement is left as an empty size for any unit other than Arch or Metric.
            if (DimUnits == PlayDesignerData.DimUnitType.Arch)
                Measurement = GetStringLengthInPixels(ArchMeasure, PlayDesignerUserExt.DefaultOutputFont, DimFontSize);
            else if (DimUnits == PlayDesignerData.DimUnitType.Metric)
                Measurement = GetStringLengthInPixels(MetricMeasure, PlayDesignerUserExt.DefaultOutputFont, DimFontSize);

            double dimangle = Angle(Pt1, Pt2) % 360; //this angle rotates in the wrong direction

            // The dimension line is drawn in the arrow colour so that the line and its arrowheads
            // match.
            dimLine.Stroke = ArrowClr;
            dimLine.StrokeThickness = 1;
            dimLine.StrokeStartLineCap = CurrentPenLineCap;
            dimLine.StrokeEndLineCap = CurrentPenLineCap;

            var PointA = Pt1;
            var PointB = Pt2;
            var xA = PointA.X;
            var yA = PointA.Y;

            var xB = PointB.X;
            var yB = PointB.Y;

            //Calc angle in degrees
            var dX = xB - xA;
            var dY = yB - yA;
            double dAngleRad = Math.Atan2(dY, dX);
            double dAngleDeg = dAngleRad * 180 / Math.PI;


            double rotation = dAngleDeg + 90;
            if (rotation >= 360)
            {
                rotation -= 360;
            }


            // The dimension line is the measured segment pushed LeaderLength along its
            // perpendicular. The leader ends are pushed a further _LeaderOffsetDistance, so each
            // leader overshoots the dimension line. Example: Pt1 (0,0), Pt2 (100,0), LeaderLength
            // 20 gives a dimension line at y 20 and leader ends at y 20 plus the offset.
            var (pt1a, pt1b) = GenerateParallelLine(Pt1, Pt2, LeaderLength);
            var (pt2a, pt2b) = GenerateParallelLine(Pt1, Pt2, LeaderLength + _LeaderOffsetDistance);

            dimLine.X1 = pt1a.X;
            dimLine.Y1 = pt1a.Y;
            dimLine.X2 = pt1b.X;
            dimLine.Y2 = pt1b.Y;
            dimLine.IsHitTestVisible = false;
            dimLine.Tag = tag;
            dim.DimLine = dimLine;

            bool addlines1 = true;
            bool addlines2 = true;


            // The leaders run from Pt1 to pt2a and from Pt2 to pt2b, so each starts at a measured
            // point and crosses the dimension line.
            var (P1, P2, P3, P4) = (Pt1, pt2a, Pt2, pt2b);


            #region Leader Lines
            // Both lines are hidden from hit tests, so mouse clicks pass through to the canvas and
            // only the label receives the right-click menu.
            if (dim.LeaderLine1 == null && addlines1)
            {
                leaderLine1.Stroke = Leader1Clr;
                leaderLine1.StrokeThickness = 1;
                leaderLine1.StrokeStartLineCap = CurrentPenLineCap;
                leaderLine1.StrokeEndLineCap = CurrentPenLineCap;
                leaderLine1.IsHitTestVisible = false;
                leaderLine1.Tag = tag;

                leaderLine1.X1 = P1.X;
                leaderLine1.Y1 = P1.Y;
                leaderLine1.X2 = P2.X;
                leaderLine1.Y2 = P2.Y;

                dim.LeaderLine1 = leaderLine1;
            }

            if (dim.LeaderLine2 == null && addlines2)
            {
                leaderLine2.Stroke = Leader2Clr;
                leaderLine2.StrokeThickness = 1;
                leaderLine2.StrokeStartLineCap = CurrentPenLineCap;
                leaderLine2.StrokeEndLineCap = CurrentPenLineCap;
                leaderLine2.IsHitTestVisible = false;
                leaderLine2.Tag = tag;

                leaderLine2.X1 = P3.X;
                leaderLine2.Y1 = P3.Y;
                leaderLine2.X2 = P4.X;
                leaderLine2.Y2 = P4.Y;

                dim.LeaderLine2 = leaderLine2;
            }
            #endregion Leader Lines

            bool DimVisible = true;

            double arrowAng = dimangle + 10; // the angle the arrow pokes out from the line
            double arrowX = dimangle + 60; // this is the angle of the two lines to eachother (draws the "x" so need to narrow the angle down) 360 is that lines are straight

            #region Arrowheads
            if (DimVisible)
            {
                // The arrowheads are added to Children here, before any other line, so they take
                // the first four child slots.
                DrawDimensionArrow(dim, pt1a, pt1b, ArrowLength, LineClr, ArrowThickness);
            }

            #endregion Arrowheads

            bool renderdims = false;

            if (renderdims)
            {
                TextBox dimTb = new TextBox();

                dimTb.IsHitTestVisible = false;

                TextLeaderLength = DimFontSize;

                double x = Math.Round(Math.Round(Measurement.Width, 0) / 3, 0);

                dimTb.Margin = new Thickness(Pt1.X + dim.ScaledXYDistance / 2 - x, dimLine.Y1 - TextLeaderLength, 0, 0);

                if (DimUnits == DimUnitType.Arch)
                    dimTb.Text = ArchMeasure;

                else if (DimUnits == DimUnitType.Metric)
                    dimTb.Text = MetricMeasure;

                dimTb.FontSize = DimFontSize;
                dimTb.Background = Brushes.White;
                dimTb.BorderThickness = new Thickness(0);
                dimTb.BorderBrush = Brushes.Transparent;
                dimTb.Padding = new Thickness(5);
                dimTb.IsHitTestVisible = false;


                dim.DimTextBox = dimTb;
            }

            // The order of these Add calls, together with the arrowheads already added, fixes each
            // child's index. DeleteDim_Click reads the label at a fixed index, so reordering these
            // calls breaks it.
            dim.Children.Add(leaderLine1);
            dim.Children.Add(leaderLine2);


            // These four lines get no coordinates, but they still take child slots that the
            // label's index depends on.
            dim.Children.Add(arrowLine1);
            dim.Children.Add(arrowLine2);
            dim.Children.Add(tickLine1);
            dim.Children.Add(tickLine2);

            dim.Children.Add(dimLine);

            // Any unit other than Metric falls back to the architectural string.
            string meastoplace = ArchMeasure;
            if (DimUnits == DimUnitType.Metric)
                meastoplace = MetricMeasure;

            // Added last, the label is the twelfth child counting the children added in this
            // method: four arrowhead lines, two leaders, four coordinate-less lines, the dimension
            // line, then this text box.
            CreateTextBoxOnLine(
                dim,
                meastoplace,
                PlayDesignerUserExt.DefaultOutputFont,
                Brushes.Black,                           //text color is black
                pt1a,                                      //pass through the dim line's starting point
                pt1b,                                      //pass through the dim line's ending point
                false                                   //true to align the text vertically with the line
            );


            dim.LinkedObject = linkedObject;

            return dim;

        }
        #endregion

        #region CreateTextBoxOnLine
        // Function to create a new TextBox on a line between point1 and point2
        public void CreateTextBoxOnLine(SketchCanvasItem DimCanvas, string DimText, string fontFamily, Brush fontColor, Point point1, Point point2, bool alignWithLine)
        {
            // Centres a read-only label at the midpoint of point1 and point2 and attaches the
            // dimension's right-click menu to it. Example: points (0,20) and (100,20) give a
            // midpoint of (50,20). A box 40 wide and 26 high is then placed with its top-left
            // corner at (30,7).
            Point midpoint = new Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);

            // Calculate the width of the TextBox based on the length of the input text string
            (double newWidth, double newHeight) = CalculateTextBoxWidth(DimText, fontFamily, DimFontSize);


            // The measured text size is padded by 5 in width and 10 in height. The white
            // background blanks out the dimension line behind the text so the number stays
            // readable.
            TextBox addTb = new TextBox()
            {
                Text = DimText,
                Width = newWidth + 5,
                Height = newHeight + 10,
                Background = Brushes.White,
                Foreground = fontColor,
                FontFamily = new FontFamily(fontFamily),
                FontSize = DimFontSize,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true
            };

            //Right click context menu
            ContextMenu contextmenu = new ContextMenu();
            // Each handler below finds its dimension by following MenuItem.Parent to this menu and
            // reading this Tag. The menu items must stay direct children of this ContextMenu for
            // that lookup to work.
            contextmenu.Tag = DimCanvas;

            MenuItem dimInfoMi = new MenuItem() { Header = "Dimension Information", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            dimInfoMi.Click += this.DimInfo_Click;
            contextmenu.Items.Add(dimInfoMi);

            MenuItem updateLeaderLengthMi = new MenuItem() { Header = "Update Leader Distance", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            updateLeaderLengthMi.Click += this.UpdateLeaderDist_Click;
            contextmenu.Items.Add(updateLeaderLengthMi);

            contextmenu.Items.Add(new Separator());

            MenuItem deleteDim = new MenuItem() { Header = "Delete Dimension", HorizontalAlignment = HorizontalAlignment.Left, FontWeight = FontWeights.Normal };
            deleteDim.Click += this.DeleteDim_Click;
            contextmenu.Items.Add(deleteDim);

            addTb.ContextMenu = contextmenu;


            DimCanvas.Children.Add(addTb);

            // The angle is measured in screen coordinates, where Y grows downward. The rotation
            // centre is half the box size because RenderTransform rotates about a point relative
            // to the box itself. DrawDimensionLine passes false, so its labels stay horizontal.
            if (alignWithLine)
            {
                // Calculate the angle between point1 and point2
                double angleBetweenPoints = Math.Atan2(point2.Y - point1.Y, point2.X - point1.X) * (180 / Math.PI);

                // Rotate the TextBox to align the text with the angle between point1 and point2
                addTb.RenderTransform = new RotateTransform(angleBetweenPoints, addTb.Width / 2, addTb.Height / 2);
            }

            // Canvas.SetLeft and SetTop use the explicit Width and Height set above, so the box
            // centre lands on the midpoint.
            Canvas.SetLeft(addTb, midpoint.X - addTb.Width / 2);
            Canvas.SetTop(addTb, midpoint.Y - addTb.Height / 2);
        }

        /// <summary>
        /// Shows the label text, the two measured points, both leader line end coordinates and the
        /// leader length in a scrolling message box. All coordinates are rounded to three decimals.
        /// </summary>
        private void DimInfo_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                if ((sender as MenuItem).Parent is ContextMenu)
                {
                    if (((sender as MenuItem).Parent as ContextMenu).Tag is SketchCanvasItem)
                    {
                        SketchCanvasItem dim = ((sender as MenuItem).Parent as ContextMenu).Tag as SketchCanvasItem;

                        // The first TextBox child is the label that CreateTextBoxOnLine added.
                        IEnumerable<TextBox> textboxes = dim.Children.Cast<UIElement>()
                                                                         .Where(child => child is TextBox)
                                                                         .Select(child => child as TextBox);

                        TextBox firstTextBox = textboxes.First();

                        string Pt1 = $"X({Math.Round(dim.Pt1.X, 3)}), Y({Math.Round(dim.Pt1.Y, 3)})";
                        string Pt2 = $"X({Math.Round(dim.Pt2.X, 3)}), Y({Math.Round(dim.Pt2.Y, 3)})";

                        string Leader1 = $"X1({Math.Round(dim.LeaderLine1.X1, 3)}), Y1({Math.Round(dim.LeaderLine1.Y1, 3)}), X2({Math.Round(dim.LeaderLine1.X2, 3)}), Y2({Math.Round(dim.LeaderLine1.Y2, 3)})";
                        string Leader2 = $"X1({Math.Round(dim.LeaderLine2.X1, 3)}), Y1({Math.Round(dim.LeaderLine2.Y1, 3)}), X2({Math.Round(dim.LeaderLine2.X2, 3)}), Y2({Math.Round(dim.LeaderLine2.Y2, 3)})";

                        string msg = $"Dimension Text:\t{firstTextBox.Text.Trim()}\n" +
                                     $"\nPt1:\t\t{Pt1}" +
                                     $"\nPt2:\t\t{Pt2}" +
                                     $"\n\nLeader1:\t\t{Leader1}" +
                                     $"\nLeader2:\t\t{Leader2}" +
                                     $"\nLeaderLength:\t{dim.LeaderLength}";

                        ScrollerMsgBox msgWin = new ScrollerMsgBox($"Dimension Information", msg, "Calibri", Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);

                        msgWin.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a new leader length, then swaps the dimension for a freshly drawn one at that
        /// length. A blank entry does nothing. Text that does not parse becomes 0, so zero,
        /// negative and non-numeric input all reach the warning at the end. The replacement is
        /// built by DrawDimensionLine, so it gets its own label and context menu.
        /// </summary>
        private void UpdateLeaderDist_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                if ((sender as MenuItem).Parent is ContextMenu)
                {
                    if (((sender as MenuItem).Parent as ContextMenu).Tag is SketchCanvasItem)
                    {
                        SketchCanvasItem dim = ((sender as MenuItem).Parent as ContextMenu).Tag as SketchCanvasItem;

                        //Create Dialog
                        List<FieldType> fieldTypes = new List<FieldType>()
                        {
                            new FieldType
                                {
                                    Name = "CLL",
                                    Description = "Current Leader Length",
                                    FieldWidth = 100,
                                    Value = $"{dim.LeaderLength}",
                                    ReadOnly = true
                                },
                            new FieldType
                                {
                                    Name = "NLL",
                                    Description = "New Leader Length",
                                    FieldWidth = 100,
                                    Value = $"{""}",
                                    ReadOnly = false
                                }
                        };

                        UserPromptWindow renameWin = new UserPromptWindow("Update Leader Length", fieldTypes, false, false);

                        renameWin.ShowDialog();

                        // The Fields dictionary is keyed by the Name values given above.
                        if (renameWin.Fields["NLL"].Value != string.Empty)
                        {
                            double newLeaderLength;
                            double.TryParse(renameWin.Fields["NLL"].Value.Trim(), out newLeaderLength);

                            if (newLeaderLength > 0)
                            {
                                // The old item is taken off the canvas first. Its points, leader
                                // lines and length are still read below to shape the replacement.
                                SitePlan2D.Children.Remove(dim);

                                // This works out to new minus old. Example: old 20 and new 35 give
                                // 15, while old 35 and new 20 give -15.
                                double leaderLengthDiff = Math.Max(dim.LeaderLength, newLeaderLength) - Math.Min(dim.LeaderLength, newLeaderLength);

                                if (dim.LeaderLength > newLeaderLength)
                                    leaderLengthDiff *= -1;

                                // Exact equality of the Y values is what counts as horizontal, so
                                // a line that is slightly off axis is treated as not horizontal.
                                bool FirstLineHorz = false;
                                if (dim.DimLine.Y1 == dim.DimLine.Y2)
                                    FirstLineHorz = true;

                                // The new item is redrawn from the stored Pt1 and Pt2 with scale
                                // 1. Any leader lines supplied earlier are dropped, so
                                // DrawDimensionLine creates fresh ones.
                                SketchCanvasItem updatedDim = DrawDimensionLine(dim.Pt1, dim.Pt2, 1D, dim.DimUnits, null, null, newLeaderLength, 1D, "AUTODIM", null);

                                var lineOneDist = GetDistance(new Point(dim.LeaderLine1.X1, dim.LeaderLine1.Y1), new Point(dim.LeaderLine1.X2, dim.LeaderLine1.Y2));
                                var lineTwoDist = GetDistance(new Point(dim.LeaderLine2.X1, dim.LeaderLine2.Y1), new Point(dim.LeaderLine2.X2, dim.LeaderLine2.Y2));
                                // DrawDimensionLine makes both leaders the same length. Unequal
                                // leaders show the old item's leaders were changed after drawing,
                                // and the block below then keeps their shape.
                                bool LeaderLinesNotEqual = lineOneDist != lineTwoDist;

                                if (lineOneDist == lineTwoDist)
                                {
                                    // Only axis-aligned dimension lines match one of these four
                                    // cases. The case moves the start of both new leaders by
                                    // _LeaderOffsetDistance, with the direction chosen by which
                                    // way the line runs. A diagonal line matches none of them and
                                    // keeps DrawDimensionLine's leaders.
                                    if (updatedDim.DimLine.X1 == updatedDim.DimLine.X2 && updatedDim.DimLine.Y1 > updatedDim.DimLine.Y2)  // y down
                                    {
                                        updatedDim.LeaderLine1.X1 += _LeaderOffsetDistance;
                                        updatedDim.LeaderLine2.X1 += _LeaderOffsetDistance;
                                    }
                                    else if (updatedDim.DimLine.X1 == updatedDim.DimLine.X2 && updatedDim.DimLine.Y1 < updatedDim.DimLine.Y2) // y up
                                    {
                                        updatedDim.LeaderLine1.X1 -= _LeaderOffsetDistance;
                                        updatedDim.LeaderLine2.X1 -= _LeaderOffsetDistance;
                                    }
                                    else if (updatedDim.DimLine.X1 > updatedDim.DimLine.X2 && updatedDim.DimLine.Y1 == updatedDim.DimLine.Y2) // x left
                                    {
                                        updatedDim.LeaderLine1.Y1 -= _LeaderOffsetDistance;
                                        updatedDim.LeaderLine2.Y1 -= _LeaderOffsetDistance;
                                    }
                                    else if (updatedDim.DimLine.X1 < updatedDim.DimLine.X2 && updatedDim.DimLine.Y1 == updatedDim.DimLine.Y2) // x right
                                    {
                                        updatedDim.LeaderLine1.Y1 += _LeaderOffsetDistance;
                                        updatedDim.LeaderLine2.Y1 += _LeaderOffsetDistance;
                                    }
                                }

                                // The old leader coordinates are copied and only the free end
                                // moves, by the signed difference, in the direction the leader
                                // already pointed. Example: Y1 100, Y2 130 and a difference of 15
                                // give a new Y2 of 145. Y1 100, Y2 70 give a new Y2 of 55.
                                if (FirstLineHorz && LeaderLinesNotEqual)
                                {
                                    updatedDim.LeaderLine1.X1 = dim.LeaderLine1.X1;
                                    updatedDim.LeaderLine1.Y1 = dim.LeaderLine1.Y1;
                                    updatedDim.LeaderLine1.X2 = dim.LeaderLine1.X2;
                                    updatedDim.LeaderLine1.Y2 = dim.LeaderLine1.Y1 > dim.LeaderLine1.Y2 ? dim.LeaderLine1.Y2 - leaderLengthDiff : dim.LeaderLine1.Y2 + leaderLengthDiff;

                                    updatedDim.LeaderLine2.X1 = dim.LeaderLine2.X1;
                                    updatedDim.LeaderLine2.Y1 = dim.LeaderLine2.Y1;
                                    updatedDim.LeaderLine2.X2 = dim.LeaderLine2.X2;
                                    updatedDim.LeaderLine2.Y2 = dim.LeaderLine2.Y1 > dim.LeaderLine2.Y2 ? dim.LeaderLine2.Y2 - leaderLengthDiff : dim.LeaderLine2.Y2 + leaderLengthDiff;
                                }
                                else if (!FirstLineHorz && LeaderLinesNotEqual)
                                {
                                    // When the dimension line was not horizontal, X2 is shifted
                                    // instead, which lengthens leaders that run across the screen.
                                    updatedDim.LeaderLine1.X1 = dim.LeaderLine1.X1;
                                    updatedDim.LeaderLine1.Y1 = dim.LeaderLine1.Y1;
                                    updatedDim.LeaderLine1.X2 = dim.LeaderLine1.X1 > dim.LeaderLine1.X2 ? dim.LeaderLine1.X2 - leaderLengthDiff : dim.LeaderLine1.X2 + leaderLengthDiff;
                                    updatedDim.LeaderLine1.Y2 = dim.LeaderLine1.Y2;

                                    updatedDim.LeaderLine2.X1 = dim.LeaderLine2.X1;
                                    updatedDim.LeaderLine2.Y1 = dim.LeaderLine2.Y1;
                                    updatedDim.LeaderLine2.X2 = dim.LeaderLine2.X1 > dim.LeaderLine2.X2 ? dim.LeaderLine2.X2 - leaderLengthDiff : dim.LeaderLine2.X2 + leaderLengthDiff;
                                    updatedDim.LeaderLine2.Y2 = dim.LeaderLine2.Y2;
                                }

                                SitePlan2D.Children.Add(updatedDim);
                            }
                            else
                            {
                                MessageBox.Show("Negative leader length value is invalid. Leader line update cancelled.", "Invalid Leader Length");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, quoting the label text, and removes the dimension item from
        /// SitePlan2D on Yes.
        /// </summary>
        private void DeleteDim_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                if ((sender as MenuItem).Parent is ContextMenu)
                {
                    if (((sender as MenuItem).Parent as ContextMenu).Tag is SketchCanvasItem)
                    {
                        SketchCanvasItem dim = ((sender as MenuItem).Parent as ContextMenu).Tag as SketchCanvasItem;

                        // A hidden, zero-size Topmost window is shown as the message box owner so
                        // the prompt opens above other windows. It is closed as soon as the answer
                        // is returned.
                        Window alwaysOnTop = new Window()
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        alwaysOnTop.Show();
                        // Index 11 is the label under the child order DrawDimensionLine builds. An
                        // item with a different child layout would not have its label there.
                        MessageBoxResult delete = MessageBox.Show(alwaysOnTop, $"Delete Dimension [{(dim.Children[11] as TextBox).Text.Trim()}]?", "Delete Dimension", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        alwaysOnTop.Close();

                        if (delete == MessageBoxResult.Yes)
                        {
                            SitePlan2D.Children.Remove(dim);
                        }
                    }
                }
            }
        }

        // Function to calculate the width of the TextBox based on the length of the text
        public (double, double) CalculateTextBoxWidth(string text, string fontFamily, double fontSize)
        {
            // The temporary TextBlock is never shown. Measuring it against infinite space gives
            // its natural single-line size, and both width and height are returned.
            TextBlock tempTb = new TextBlock()
            {
                Text = text,
                FontFamily = new FontFamily(fontFamily),
                FontSize = fontSize
            };

            tempTb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            double textWidth = tempTb.DesiredSize.Width;
            double textHeight = tempTb.DesiredSize.Height;

            return (textWidth, textHeight);
        }
        #endregion

        #region Drawing Arrowheads
        // Function to draw a dimension arrow
        public void DrawDimensionArrow(SketchCanvasItem DimCanvas, Point pt1, Point pt2, double arrowSize, Brush arrowColor, double arrowThickness)
        {
            // Draw the arrowhead at the end of the second dimension line
            (Line line1, Line line2) = DrawArrowhead(DimCanvas, pt1, pt2, arrowSize, arrowColor, arrowThickness);

            // The arrowhead at pt2 goes into ArrowLines1 and the one at pt1 into ArrowLines2, so
            // each list holds the two strokes of one end.
            DimCanvas.ArrowLines1.Add(line1);
            DimCanvas.ArrowLines1.Add(line2);

            // Draw the arrowhead at the start of the second dimension line
            (Line line3, Line line4) = DrawArrowhead(DimCanvas, pt2, pt1, arrowSize, arrowColor, arrowThickness);

            DimCanvas.ArrowLines2.Add(line3);
            DimCanvas.ArrowLines2.Add(line4);
        }

        // Draws an arrowhead at the given point with the specified size and color
        private static (Line line1, Line line2) DrawArrowhead(SketchCanvasItem DimCanvas, Point fromPoint, Point toPoint, double arrowSize, Brush arrowColor, double arrowThickness)
        {
            // Calculate the angle between the two points
            double angle = Math.Atan2(toPoint.Y - fromPoint.Y, toPoint.X - fromPoint.X);

            // Calculate the half-length of the arrowhead
            double halfLength = Math.PI / 8;

            // Calculate the length of each arrowhead line segment
            double lineLength = arrowSize;

            // Calculate the coordinates of the two points that make up the arrowhead
            Point point1 = new Point(toPoint.X - lineLength * Math.Cos(angle - halfLength), toPoint.Y - lineLength * Math.Sin(angle - halfLength));
            // The two strokes leave the tip at toPoint and angle back toward fromPoint, each π/8
            // (22.5 degrees) off the line, arrowSize long. Example: from (0,0) to (100,0) with
            // size 10 gives stroke ends near (90.76, 3.83) and (90.76, -3.83).
            Point point2 = new Point(toPoint.X - lineLength * Math.Cos(angle + halfLength), toPoint.Y - lineLength * Math.Sin(angle + halfLength));

            // Draw the arrowhead
            Line line1 = new Line()
            {
                X1 = toPoint.X,
                Y1 = toPoint.Y,
                X2 = point1.X,
                Y2 = point1.Y,
                Stroke = arrowColor,
                StrokeThickness = arrowThickness,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };

            Line line2 = new Line()
            {
                X1 = toPoint.X,
                Y1 = toPoint.Y,
                X2 = point2.X,
                Y2 = point2.Y,
                Stroke = arrowColor,
                StrokeThickness = arrowThickness,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };

            // The strokes are added to the item's children here as well as being returned, so
            // callers only need to record them.
            DimCanvas.Children.Add(line1);
            DimCanvas.Children.Add(line2);

            return (line1, line2);
        }
        #endregion

        #region Rotate Point
        // Function to rotate a point around a specified origin
        public static Point RotatePointFromOrigin(Point point, Point origin, double angleDegrees)
        {
            // Convert degrees to radians
            double angleRadians = angleDegrees * Math.PI / 180.0;

            // Perform the rotation
            double rotatedX = origin.X + (point.X - origin.X) * Math.Cos(angleRadians) - (point.Y - origin.Y) * Math.Sin(angleRadians);
            // This is the standard 2D rotation about origin. Because WPF's Y axis points down, a
            // positive angle turns the point clockwise on screen. Example: (10,0) about (0,0) by
            // 90 gives (0,10), directly below the origin.
            double rotatedY = origin.Y + (point.X - origin.X) * Math.Sin(angleRadians) + (point.Y - origin.Y) * Math.Cos(angleRadians);

            return new Point(rotatedX, rotatedY);
        }
        #endregion

        #region Parallel Line
        // Function to calculate a point at the given distance from the end of the original line, back along its direction
        public static Point CalculateParallelPoint(Point originalPt1, Point originalPt2, double distance)
        {
            // Calculate the coordinates of the original line
            double x1 = originalPt1.X;
            // Despite the name, the result lies on the original line: a point distance back from
            // originalPt2 toward originalPt1. Example: (0,0) to (100,0) with distance 30 gives
            // (70,0). A negative distance lands beyond originalPt2.
            double y1 = originalPt1.Y;

            double x2 = originalPt2.X;
            double y2 = originalPt2.Y;

            // Calculate the direction of the original line
            double dirX = x2 - x1;
            double dirY = y2 - y1;

            // Calculate the angle of the original line
            double lineAngle = Math.Atan2(dirY, dirX);

            // Calculate the reversed angle (rotated by 180 degrees)
            double perpendicularAngle = lineAngle + Math.PI;

            // Calculate the new point
            double newX = x2 + distance * Math.Cos(perpendicularAngle);
            double newY = y2 + distance * Math.Sin(perpendicularAngle);

            return new Point(newX, newY);
        }

        // Function to generate a line parallel to an arbitrary line between two points
        public static (Point pt1a, Point pt1b) GenerateParallelLine(Point originalPt1, Point originalPt2, double distance)
        {
            // Calculate the coordinates of the original line
            double x1 = originalPt1.X;
            // Both endpoints are moved by the same vector, distance long and at right angles to
            // the line. Example: (0,0) to (100,0) with distance 20 gives (0,20) and (100,20),
            // which is below the line on screen. A negative distance moves it to the other side.
            double y1 = originalPt1.Y;

            double x2 = originalPt2.X;
            double y2 = originalPt2.Y;

            // Calculate the direction of the original line
            double dirX = x2 - x1;
            double dirY = y2 - y1;

            // Calculate the angle of the original line
            double lineAngle = Math.Atan2(dirY, dirX);

            // Calculate the angle of the parallel line (rotated by 90 degrees for perpendicular direction)
            double parallelAngle = lineAngle + (Math.PI / 2);

            // Calculate the offset for the parallel line
            double newX1 = distance * Math.Cos(parallelAngle);
            double newY1 = distance * Math.Sin(parallelAngle);

            Point newPoint1 = new Point(x1 + newX1, y1 + newY1);
            Point newPoint2 = new Point(x2 + newX1, y2 + newY1);

            return (newPoint1, newPoint2);
        }
        #endregion

        #region Angle
        public static double Angle(Point start, Point end)
        {
            // The Y difference is negated so the result reads counterclockwise as seen on screen,
            // in degrees from -180 to 180. Example: start (0,0) and end (0,-10), a point above on
            // screen, give 90.
            return (Math.Atan2(start.Y - end.Y, end.X - start.X) * 180.0 / Math.PI);
        }
        #endregion

        #region Rotate Point
        private static Point RotatePoint(Point origin, Point pointToRotate, double rotationAngleDegrees)
        {
            // Convert the rotation angle from degrees to radians
            double rotationAngleRadians = rotationAngleDegrees * (Math.PI / 180.0);

            // Apply the rotation transformation to the point
            double rotatedX = Math.Cos(rotationAngleRadians) * (pointToRotate.X - origin.X) - Math.Sin(rotationAngleRadians) * (pointToRotate.Y - origin.Y);
            // This is the same rotation as RotatePointFromOrigin, but it takes the origin as the
            // first argument.
            double rotatedY = Math.Sin(rotationAngleRadians) * (pointToRotate.X - origin.X) + Math.Cos(rotationAngleRadians) * (pointToRotate.Y - origin.Y);

            // Translate the rotated point back by adding the origin coordinates
            Point rotatedPoint = new Point(rotatedX + origin.X, rotatedY + origin.Y);

            return rotatedPoint;
        }
        #endregion
        
        /// <summary>
        /// The two points go through the TempPt1 and TempPt2 fields, and those fields are reset
        /// afterward. The leader length is read from LeaderLengthTb; text that does not parse gives
        /// 0. In that case the dimension line sits on the measured segment and the leaders are only
        /// the offset long.
        /// </summary>
        SketchCanvasItem CreateDimension(Point pt1, Point pt2)
        {
            SketchCanvasItem dim = null;

            TempPt1 = pt1;
            TempPt2 = pt2;

            double leaderLength = 0;
            double.TryParse(LeaderLengthTb.Text.Trim(), out leaderLength);

            bool UltimaDim = true;

            if (UltimaDim)
            {
                dim = DrawDimensionLine(TempPt1, TempPt2, 1, DimUnits, null, null, leaderLength, 1, "AUTODIM", null);
            }
            else
            {
                dim = DrawDimensionLine(TempPt2, TempPt1, 1, DimUnits, null, null, leaderLength, 1, "AUTODIM", null);
            }


            // On success the preview state is cleared: the temporary points, the prompt text and
            // any TEMP lines.
            if (dim != null)
            {
                SitePlan2D.Children.Add(dim);

                TempPt1 = new Point();
                TempPt2 = new Point();

                UtilityMsgTb.Text = string.Empty;

                RemoveTempLines();
            }
            return dim;
        }

        private void CreateDimBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {
                var button = sender as Button;

                string pt1 = X1Y1_2D.Text.Trim();
                string pt2 = X2Y2_2D.Text.Trim();

                // Each entry must contain a comma and be at least three characters, as in "10,20".
                // Parts after the second comma are ignored. A part that fails to parse becomes 0,
                // so "a,5" gives the point (0,5).
                if ((pt1.Contains(",") && pt1.Length >= 3) && (pt2.Contains(",") && pt2.Length >= 3))
                {
                    List<string> stringPt1 = pt1.Split(new char[] { ',' }).ToList();
                    List<string> stringPt2 = pt2.Split(new char[] { ',' }).ToList();

                    double newPt1X, newPt1Y, newPt2X, newPt2Y;

                    double.TryParse(stringPt1[0], out newPt1X);
                    double.TryParse(stringPt1[1], out newPt1Y);

                    double.TryParse(stringPt2[0], out newPt2X);
                    double.TryParse(stringPt2[1], out newPt2Y);

                    TempPt1 = new Point(newPt1X, newPt1Y);
                    TempPt2 = new Point(newPt2X, newPt2Y);

                    // The TEMP tag is what RemoveTempLines looks for when it clears this preview
                    // later.
                    Line dimLine = new Line
                    {
                        Stroke = Brushes.Red,
                        StrokeDashArray = new DoubleCollection() { 5.0, 5.0},
                        StrokeThickness = 4,
                        X1 = TempPt1.X,
                        Y1 = TempPt1.Y,
                        X2 = TempPt2.X,
                        Y2 = TempPt2.Y,
                        Tag = "TEMP",
                        Opacity = 0.6
                    };

                    SitePlan2D.Children.Add(dimLine);

                    UtilityMsgTb.Text = "Click a point to indicate the direction of the dimension";

                    // Left clicks are routed to SitePlan2D_MouseLeftButtonDown, and the general
                    // MouseDown handler is detached while the direction is being chosen.
                    SitePlan2D.MouseLeftButtonDown += SitePlan2D_MouseLeftButtonDown;

                    SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                }
            }
        }

        private void RemoveTempLines()
        {
            //Remove old lines
            if (SitePlan2D != null)
            {
                // The matches are collected first and removed in a second loop, because removing
                // from Children while enumerating it throws. The tag test ignores case, and only
                // Line children are removed.
                var lines = new List<Line>();

                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Line && (child as Line).Tag != null && ((child as Line).Tag.ToString().ToUpper() == "TEMP"))
                    {
                        lines.Add(child as Line);
                    }
                }

                foreach (var l in lines)
                {
                    SitePlan2D.Children.Remove(l);
                }
            }
            
        }

        private bool IsPointAboveLine(Point pt1, Point pt2, Point clickPoint)
        {
            var lineSlope = pt2 - pt1;
            var pointVector = clickPoint - pt1;

            // The sign of the 2D cross product shows which side of the line the click is on; a
            // click on the line gives 0 and returns false. Example: a line from (0,0) to (10,0)
            // and a click at (5,5), below on screen, give 50, so the result is true.
            var crossProduct = lineSlope.X * pointVector.Y - lineSlope.Y * pointVector.X;

            return crossProduct > 0;
        }

        private bool IsPointLeftOfLine(Point pt1, Point pt2, Point clickPoint)
        {
            var lineSlope = pt2 - pt1;
            var pointVector = clickPoint - pt1;

            // This uses the same cross-product test. Example: a line from (0,0) to (0,10), running
            // down the screen, and a click at (-5,5) on its left give 50, so the result is true.
            var crossProduct = lineSlope.X * pointVector.Y - lineSlope.Y * pointVector.X;

            return crossProduct > 0;
        }
    }
}
