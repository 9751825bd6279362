/*
 * Event handlers for the elevation tab that edit dimension annotations drawn over the single
 * image. They split a dimension into two halves, nudge its dimension line with repeat buttons,
 * highlight it on hover, and let the user edit its raw line geometry in a prompt dialog. Each
 * handler gets the dimension's SketchCanvasItem from the sender's Tag. The Tag holds either the
 * item itself or a List<object> whose first element is the item and whose second element is a
 * direction string. The handlers change the item's Line shapes and text box in place. The split
 * handler also changes SingleImageGrid's children and the dimension list view.
 */
using System;
using System.Linq;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml.
    /// </summary>
    public partial class ElevationTab : System.Windows.Controls.TabItem, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Handles the Click event of the SplitDimBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void SplitDimBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only a Button whose Tag is a List<object> is handled; any other sender or tag leaves
            // everything unchanged. The list is read as [dimension canvas, "kind|side" string],
            // for example "HDIM|Top".
            if (sender is System.Windows.Controls.Button && (sender as System.Windows.Controls.Button).Tag != null && (sender as System.Windows.Controls.Button).Tag is System.Collections.Generic.List<object>)
            {
                System.Windows.Controls.Button splitDimBtn = sender as System.Windows.Controls.Button;

                Data_Structures.SketchCanvasItem dimCanvas = null;
                string specialDir = string.Empty;
                string direction = string.Empty;
                System.Collections.Generic.List<System.Object> xArgs = splitDimBtn.Tag as System.Collections.Generic.List<System.Object>;
                // If the first element is not a SketchCanvasItem, dimCanvas stays null and the
                // guard below ends the handler without changes.
                if (xArgs[0] is Data_Structures.SketchCanvasItem)
                {
                    dimCanvas = xArgs[0] as Data_Structures.SketchCanvasItem;
                }
                // Only a tag of exactly two elements supplies the side string. With one element or
                // more than two, specialDir stays empty and nothing is split.
                if (xArgs.Count == 2)
                {
                    specialDir = xArgs[1].ToString();
                }
                if (dimCanvas != null && specialDir != string.Empty)
                {
                    // The design tab currently chosen in DesignTabCb supplies the model whose
                    // dimensions set the scale used for the two new dimension lines.
                    PlayDesigner.Data_Structures.DesignTabDataSummaryExt dts = this.GetDesignTabData(DesignTabCb.SelectedItem.ToString());
                    DesignTab designTab = dts.DesignTab;

                    double xTotalModelWidth, xTotalModelHeight, xScaleFactor;
                    // GetModelDimensions fills the three out values. xScaleFactor is then divided
                    // by the rendered height of SingleImage to give the factor passed to
                    // DrawDimensionLine. For example, 1200 over an image 600 units high gives 2.
                    GetModelDimensions(designTab, out xTotalModelWidth, out xTotalModelHeight, out xScaleFactor);
                    double newScaleFactor = xScaleFactor / SingleImage.ActualHeight;

                    double modelsCorrection = Math.Abs(designTab.ViewPort3d.ExtentsModelsCorrection);


                    var XDims = new System.Collections.Generic.List<Data_Structures.SketchCanvasItem>();
                    var YDims = new System.Collections.Generic.List<Data_Structures.SketchCanvasItem>();

                    int hLeaderLine1CheckCount = 0;
                    int hLeaderLine2CheckCount = 0;
                    int vLeaderLine1CheckCount = 0;
                    int vLeaderLine2CheckCount = 0;

                    GetDimsOfType(out XDims, out YDims, out hLeaderLine1CheckCount, out hLeaderLine2CheckCount, out vLeaderLine1CheckCount, out vLeaderLine2CheckCount);

                    // The test is case-insensitive, so any tag string containing "HDIM" takes the
                    // horizontal path. Every other string is handled as a vertical dimension.
                    if (specialDir.ToUpper().Contains("HDIM"))
                    {
                        // The side is the text after the first '|', trimmed. For example, "HDIM|
                        // Top " gives "Top". The tag string must contain a '|' for this index to
                        // exist.
                        direction = specialDir.Split(new char[] { '|' })[1].Trim();
                        // A horizontal dimension is split only when it sits on the Top or Bottom
                        // side and each half (ScaledXYDistance / 2) is at least MinimumHDistance.
                        // Otherwise the click leaves the dimension as it is.
                        if ((direction.ToUpper() == "TOP" || direction.ToUpper() == "BOTTOM") && (dimCanvas.ScaledXYDistance / 2) >= this.MinimumHDistance)
                        {
                            // twoInterval is 0.0, so the second piece starts exactly where the
                            // first ends and the two pieces cover the original span with no gap.
                            double twoInterval = 0.0;

                            System.Windows.Point pt1 = new System.Windows.Point(dimCanvas.Pt1.X, dimCanvas.Pt1.Y);
                            // The split point is taken back from Pt2.X by half of
                            // ScaledXYDistance, not averaged from the two X values. For example,
                            // with Pt1.X 100, Pt2.X 300 and ScaledXYDistance 200, the first piece
                            // runs from 100 to 200 and the second from 200 to 300, both at Pt2's
                            // Y.
                            System.Windows.Point pt2 = new System.Windows.Point(dimCanvas.Pt2.X - (dimCanvas.ScaledXYDistance / 2), dimCanvas.Pt2.Y);
                            // Each piece reuses the original's units and leader length with the
                            // new scale factor. DrawDimensionLine returns a new canvas, which
                            // appears only once it is added to SingleImageGrid.
                            Data_Structures.SketchCanvasItem firstDimcanvas = this.DrawDimensionLine(pt1, pt2, newScaleFactor, direction, dimCanvas.DimUnits, null, null, dimCanvas.LeaderLength, 0, "TEMP");
                            this.SingleImageGrid.Children.Add(firstDimcanvas);

                            pt1 = new System.Windows.Point((dimCanvas.Pt2.X - (dimCanvas.ScaledXYDistance / 2)) + twoInterval, dimCanvas.Pt2.Y);
                            pt2 = new System.Windows.Point(dimCanvas.Pt2.X, dimCanvas.Pt2.Y);
                            Data_Structures.SketchCanvasItem secondDimcanvas = this.DrawDimensionLine(pt1, pt2, newScaleFactor, direction, dimCanvas.DimUnits, null, null, dimCanvas.LeaderLength, 0, "TEMP");
                            this.SingleImageGrid.Children.Add(secondDimcanvas);

                            // The original is removed from the grid and from the list view only
                            // after both pieces are in place. The old dimension is therefore
                            // replaced, not shown alongside its halves.
                            this.SingleImageGrid.Children.Remove(dimCanvas);
                            this.RemoveDimCanvasFromListView(dimCanvas);
                        }
                    }
                    else//Vertical
                    {
                        // The side uses the same '|' rule. It is compared case-insensitively
                        // against LEFT and RIGHT only, so any other side leaves the vertical
                        // dimension unsplit.
                        direction = specialDir.Split(new char[] { '|' })[1].Trim();
                        // Each half must be at least MinimumVDistance, the vertical counterpart of
                        // the horizontal minimum.
                        if (direction.ToUpper() == "LEFT" && (dimCanvas.ScaledXYDistance / 2) >= this.MinimumVDistance)
                        {
                            double twoInterval = 0.0;

                            System.Windows.Point pt1 = new System.Windows.Point(dimCanvas.Pt1.X, dimCanvas.Pt1.Y);
                            // For LEFT the split point lies half the distance below Pt2, since Y
                            // grows downward in WPF. For example, with Pt1.Y 400, Pt2.Y 200 and
                            // distance 200, the pieces run from 400 to 300 and from 300 to 200.
                            // Both pieces take their X from Pt2 except the first point.
                            System.Windows.Point pt2 = new System.Windows.Point(dimCanvas.Pt2.X, dimCanvas.Pt2.Y + (dimCanvas.ScaledXYDistance / 2));
                            Data_Structures.SketchCanvasItem firstDimcanvas = this.DrawDimensionLine(pt1, pt2, newScaleFactor, direction, dimCanvas.DimUnits, null, null, dimCanvas.LeaderLength, 0, "TEST");
                            this.SingleImageGrid.Children.Add(firstDimcanvas);

                            pt1 = new System.Windows.Point(dimCanvas.Pt2.X, (dimCanvas.Pt2.Y + (dimCanvas.ScaledXYDistance / 2)) + twoInterval);
                            pt2 = new System.Windows.Point(dimCanvas.Pt2.X, dimCanvas.Pt2.Y);
                            Data_Structures.SketchCanvasItem secondDimcanvas = this.DrawDimensionLine(pt1, pt2, newScaleFactor, direction, dimCanvas.DimUnits, null, null, dimCanvas.LeaderLength, 0, "TEST");
                            this.SingleImageGrid.Children.Add(secondDimcanvas);

                            this.SingleImageGrid.Children.Remove(dimCanvas);
                            this.RemoveDimCanvasFromListView(dimCanvas);
                        }
                        else if (direction.ToUpper() == "RIGHT" && (dimCanvas.ScaledXYDistance / 2) >= this.MinimumVDistance)
                        {
                            double twoInterval = 0.0;

                            System.Windows.Point pt1 = new System.Windows.Point(dimCanvas.Pt1.X, dimCanvas.Pt1.Y);
                            // For RIGHT the split point lies half the distance above Pt2 instead.
                            // For example, Pt1.Y 200, Pt2.Y 400 and distance 200 give 200 to 300
                            // and 300 to 400. The two vertical branches differ only in this sign.
                            System.Windows.Point pt2 = new System.Windows.Point(dimCanvas.Pt2.X, dimCanvas.Pt2.Y - (dimCanvas.ScaledXYDistance / 2));
                            Data_Structures.SketchCanvasItem firstDimcanvas = this.DrawDimensionLine(pt1, pt2, newScaleFactor, direction, dimCanvas.DimUnits, null, null, dimCanvas.LeaderLength, 0, "TEST");
                            this.SingleImageGrid.Children.Add(firstDimcanvas);

                            pt1 = new System.Windows.Point(dimCanvas.Pt2.X, (dimCanvas.Pt2.Y - (dimCanvas.ScaledXYDistance / 2)) + twoInterval);
                            pt2 = new System.Windows.Point(dimCanvas.Pt2.X, dimCanvas.Pt2.Y);
                            Data_Structures.SketchCanvasItem secondDimcanvas = this.DrawDimensionLine(pt1, pt2, newScaleFactor, direction, dimCanvas.DimUnits, null, null, dimCanvas.LeaderLength, 0, "TEST");
                            this.SingleImageGrid.Children.Add(secondDimcanvas);

                            this.SingleImageGrid.Children.Remove(dimCanvas);
                            this.RemoveDimCanvasFromListView(dimCanvas);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the DimLeaderMove control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DimLeaderMove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The Tag list is read as [dimension canvas, direction word]. A RepeatButton raises
            // Click repeatedly while held, so holding it moves the dimension line one increment
            // per repeat.
            if (sender is System.Windows.Controls.Primitives.RepeatButton && (sender as System.Windows.Controls.Primitives.RepeatButton).Tag is System.Collections.Generic.List<object>)
            {
                System.Windows.Controls.Primitives.RepeatButton repeatButton = sender as System.Windows.Controls.Primitives.RepeatButton;
                System.Collections.Generic.List<object> xArgs = repeatButton.Tag as System.Collections.Generic.List<object>;
                Data_Structures.SketchCanvasItem dimCanvas = xArgs[0] as Data_Structures.SketchCanvasItem;
                string xDir = xArgs[1].ToString();

                double incAmt = 0;
                // The step comes from the movement text box as typed, so "5" moves 5 units per
                // click. Text that does not parse leaves incAmt at 0, and the click then moves
                // nothing.
                double.TryParse(this.MovementIncTb.Text.Trim(), out incAmt);

                // The direction word is compared case-insensitively. Any word other than the four
                // cases reaches default and changes nothing.
                switch (xDir.ToUpper())
                {
                    case "LEFT":
                        // LEFT negates the step so that the same additions used for RIGHT move
                        // everything toward smaller X.
                        incAmt = incAmt * -1;
                        // The move is allowed only while LeaderLine1's outer end stays above 0.
                        // For example, X2 at 3 with a step of -5 would give -2, so the click is
                        // ignored. LeaderLine2 is not checked, but it moves by the same amount.
                        if ((dimCanvas.LeaderLine1.X2 + incAmt) > 0)
                        {
                            // Only the X2 ends of the two leaders move, so the leaders stretch or
                            // shrink while their X1 ends stay put. The dimension line, both
                            // strokes of each arrowhead and the text box all shift by the same
                            // step so the drawing stays aligned.
                            dimCanvas.LeaderLine1.X2 += incAmt;
                            dimCanvas.LeaderLine2.X2 += incAmt;

                            dimCanvas.DimLine.X1 += incAmt;
                            dimCanvas.DimLine.X2 += incAmt;

                            dimCanvas.ArrowLines1[0].X1 += incAmt;
                            dimCanvas.ArrowLines1[0].X2 += incAmt;

                            dimCanvas.ArrowLines1[1].X1 += incAmt;
                            dimCanvas.ArrowLines1[1].X2 += incAmt;

                            dimCanvas.ArrowLines2[0].X1 += incAmt;
                            dimCanvas.ArrowLines2[0].X2 += incAmt;

                            dimCanvas.ArrowLines2[1].X1 += incAmt;
                            dimCanvas.ArrowLines2[1].X2 += incAmt;

                            // LeaderLength becomes the gap between DimLine.X1 and Pt1.X less 10,
                            // rounded to a whole number. Max minus Min keeps it positive on either
                            // side. For example, DimLine.X1 150 and Pt1.X 100 give 40.
                            dimCanvas.LeaderLength = Math.Round(Math.Max(dimCanvas.DimLine.X1, dimCanvas.Pt1.X) - Math.Min(dimCanvas.DimLine.X1, dimCanvas.Pt1.X) - 10.0, 0);
                            // Only the left margin changes, so the text moves sideways by the same
                            // step as the lines.
                            dimCanvas.DimTextBox.Margin = new System.Windows.Thickness(dimCanvas.DimTextBox.Margin.Left + incAmt, dimCanvas.DimTextBox.Margin.Top, dimCanvas.DimTextBox.Margin.Right, dimCanvas.DimTextBox.Margin.Bottom);
                        }
                        break;

                    case "RIGHT":
                        // RIGHT keeps the step positive and allows the move only while
                        // LeaderLine1.X2 stays below SingleImageBorder's Width. For example, a
                        // width of 800, X2 at 798 and a step of 5 give 803, so the move is
                        // refused.
                        if ((dimCanvas.LeaderLine1.X2 + incAmt) < this.SingleImageBorder.Width)
                        {
                            dimCanvas.LeaderLine1.X2 += incAmt;
                            dimCanvas.LeaderLine2.X2 += incAmt;

                            dimCanvas.DimLine.X1 += incAmt;
                            dimCanvas.DimLine.X2 += incAmt;

                            dimCanvas.ArrowLines1[0].X1 += incAmt;
                            dimCanvas.ArrowLines1[0].X2 += incAmt;

                            dimCanvas.ArrowLines1[1].X1 += incAmt;
                            dimCanvas.ArrowLines1[1].X2 += incAmt;

                            dimCanvas.ArrowLines2[0].X1 += incAmt;
                            dimCanvas.ArrowLines2[0].X2 += incAmt;

                            dimCanvas.ArrowLines2[1].X1 += incAmt;
                            dimCanvas.ArrowLines2[1].X2 += incAmt;

                            // The horizontal LeaderLength formula is repeated here so that moves
                            // in either direction report the same value.
                            dimCanvas.LeaderLength = Math.Round(Math.Max(dimCanvas.DimLine.X1, dimCanvas.Pt1.X) - Math.Min(dimCanvas.DimLine.X1, dimCanvas.Pt1.X) - 10.0, 0);
                            dimCanvas.DimTextBox.Margin = new System.Windows.Thickness(dimCanvas.DimTextBox.Margin.Left + incAmt, dimCanvas.DimTextBox.Margin.Top, dimCanvas.DimTextBox.Margin.Right, dimCanvas.DimTextBox.Margin.Bottom);
                        }
                        break;

                    case "UP":
                        // UP negates the step so that Y values shrink and the line moves toward
                        // the top of the image.
                        incAmt = incAmt * -1;
                        // The upper bound mirrors LEFT: LeaderLine1.Y2 must stay above 0 after the
                        // move, or nothing changes.
                        if ((dimCanvas.LeaderLine1.Y2 + incAmt) > 0)
                        {
                            dimCanvas.LeaderLine1.Y2 += incAmt;
                            dimCanvas.LeaderLine2.Y2 += incAmt;

                            dimCanvas.DimLine.Y1 += incAmt;
                            dimCanvas.DimLine.Y2 += incAmt;

                            dimCanvas.ArrowLines1[0].Y1 += incAmt;
                            dimCanvas.ArrowLines1[0].Y2 += incAmt;

                            dimCanvas.ArrowLines1[1].Y1 += incAmt;
                            dimCanvas.ArrowLines1[1].Y2 += incAmt;

                            dimCanvas.ArrowLines2[0].Y1 += incAmt;
                            dimCanvas.ArrowLines2[0].Y2 += incAmt;

                            dimCanvas.ArrowLines2[1].Y1 += incAmt;
                            dimCanvas.ArrowLines2[1].Y2 += incAmt;

                            // The vertical LeaderLength is the plain Y gap with no 10 subtracted,
                            // unlike the horizontal cases. For example, DimLine.Y1 80 and Pt1.Y
                            // 120 give 40.
                            dimCanvas.LeaderLength = Math.Round(Math.Max(dimCanvas.DimLine.Y1, dimCanvas.Pt1.Y) - Math.Min(dimCanvas.DimLine.Y1, dimCanvas.Pt1.Y), 0);
                            // Only the top margin changes, so the text moves vertically with the
                            // lines.
                            dimCanvas.DimTextBox.Margin = new System.Windows.Thickness(dimCanvas.DimTextBox.Margin.Left, dimCanvas.DimTextBox.Margin.Top + incAmt, dimCanvas.DimTextBox.Margin.Right, dimCanvas.DimTextBox.Margin.Bottom);
                        }
                        break;

                    case "DOWN":
                        // DOWN allows the move only while LeaderLine1.Y2 stays below
                        // SingleImageBorder's Height.
                        if ((dimCanvas.LeaderLine1.Y2 + incAmt) < this.SingleImageBorder.Height)
                        {
                            dimCanvas.LeaderLine1.Y2 += incAmt;
                            dimCanvas.LeaderLine2.Y2 += incAmt;

                            dimCanvas.DimLine.Y1 += incAmt;
                            dimCanvas.DimLine.Y2 += incAmt;

                            dimCanvas.ArrowLines1[0].Y1 += incAmt;
                            dimCanvas.ArrowLines1[0].Y2 += incAmt;

                            dimCanvas.ArrowLines1[1].Y1 += incAmt;
                            dimCanvas.ArrowLines1[1].Y2 += incAmt;

                            dimCanvas.ArrowLines2[0].Y1 += incAmt;
                            dimCanvas.ArrowLines2[0].Y2 += incAmt;

                            dimCanvas.ArrowLines2[1].Y1 += incAmt;
                            dimCanvas.ArrowLines2[1].Y2 += incAmt;

                            dimCanvas.LeaderLength = Math.Round(Math.Max(dimCanvas.DimLine.Y1, dimCanvas.Pt1.Y) - Math.Min(dimCanvas.DimLine.Y1, dimCanvas.Pt1.Y), 0);
                            dimCanvas.DimTextBox.Margin = new System.Windows.Thickness(dimCanvas.DimTextBox.Margin.Left, dimCanvas.DimTextBox.Margin.Top + incAmt, dimCanvas.DimTextBox.Margin.Right, dimCanvas.DimTextBox.Margin.Bottom);
                        }
                        break;

                    default:
                        break;
                }
                repeatButton.Tag = xArgs;
            }
        }

        /// <summary>
        /// Handles the MouseEnter event of the DimMovePoint control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void DimMovePoint_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Count and type are checked before each element is read, so a short or mismatched tag
            // leaves the arrows unchanged instead of failing.
            if (sender is System.Windows.Controls.Primitives.RepeatButton && (sender as System.Windows.Controls.Primitives.RepeatButton).Tag != null && (sender as System.Windows.Controls.Primitives.RepeatButton).Tag is System.Collections.Generic.List<object>)
            {
                System.Windows.Controls.Primitives.RepeatButton repeatButton = sender as System.Windows.Controls.Primitives.RepeatButton;
                System.Collections.Generic.List<object> xArgs = repeatButton.Tag as System.Collections.Generic.List<object>;

                Data_Structures.SketchCanvasItem dimCanvas = null;
                string xDir = string.Empty;

                if (xArgs.Count > 0 && xArgs[0] is Data_Structures.SketchCanvasItem)
                {
                    dimCanvas = xArgs[0] as Data_Structures.SketchCanvasItem;
                }
                // The second element must be a string such as "Pt1|Top". It is compared below
                // exactly and case-sensitively, while the canvas Direction is upper-cased first.
                if (xArgs.Count > 1 && xArgs[1] is string)
                {
                    xDir = xArgs[1].ToString();
                }

                if (dimCanvas != null)
                {
                    // For a dimension whose Direction is LEFT or RIGHT, only the Top/Bottom tag
                    // strings match. A Pt1 string highlights ArrowLines1 and a Pt2 string
                    // highlights ArrowLines2.
                    if (dimCanvas.Direction.ToUpper() == "LEFT" || dimCanvas.Direction.ToUpper() == "RIGHT")//Change to Blue
                    {
                        System.Windows.Media.Brush arrowBrush = System.Windows.Media.Brushes.Blue;
                        // Any other end string, including one ending in Left or Right, highlights
                        // nothing for this kind of dimension.
                        if (xDir == "Pt1|Top" || xDir == "Pt1|Bottom")
                        {
                            //ArrowLines | Pt1
                            foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines1)
                            {
                                xLine.Stroke = arrowBrush;
                            }
                        }
                        else if (xDir == "Pt2|Top" || xDir == "Pt2|Bottom")
                        {
                            //ArrowLines | Pt2
                            foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines2)
                            {
                                xLine.Stroke = arrowBrush;
                            }
                        }
                    }
                    else if (dimCanvas.Direction.ToUpper() == "TOP" || dimCanvas.Direction.ToUpper() == "BOTTOM")
                    {
                        System.Windows.Media.Brush arrowBrush = System.Windows.Media.Brushes.Blue;
                        if (xDir == "Pt1|Left" || xDir == "Pt1|Right")
                        {
                            //ArrowLines | Pt1
                            foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines1)
                            {
                                xLine.Stroke = arrowBrush;
                            }
                        }
                        else if (xDir == "Pt2|Left" || xDir == "Pt2|Right")
                        {
                            //ArrowLines | Pt2
                            foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines2)
                            {
                                xLine.Stroke = arrowBrush;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the MouseLeave event of the DimMovePoint control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void DimMovePoint_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.RepeatButton && (sender as System.Windows.Controls.Primitives.RepeatButton).Tag != null && (sender as System.Windows.Controls.Primitives.RepeatButton).Tag is System.Collections.Generic.List<object>)
            {
                System.Windows.Controls.Primitives.RepeatButton repeatButton = sender as System.Windows.Controls.Primitives.RepeatButton;
                System.Collections.Generic.List<object> xArgs = repeatButton.Tag as System.Collections.Generic.List<object>;

                Data_Structures.SketchCanvasItem dimCanvas = null;
                string xDir = string.Empty;
                System.Collections.Generic.List<string> xDir1 = new System.Collections.Generic.List<string>();
                if (xArgs.Count > 0 && xArgs[0] is Data_Structures.SketchCanvasItem)
                {
                    dimCanvas = xArgs[0] as Data_Structures.SketchCanvasItem;
                }
                if (xArgs.Count > 1 && xArgs[1] is string)
                {
                    xDir = xArgs[1].ToString();
                }
                if (xDir != string.Empty && xDir.Contains("|"))
                {
                    xDir1 = xDir.Split(new char[] { '|' }).ToList();
                }

                // Both arrowheads are reset to DarkGray whichever end was highlighted, so this
                // undoes either case of the enter handler.
                if (dimCanvas != null)
                {
                    System.Windows.Media.Brush arrowBrush = System.Windows.Media.Brushes.DarkGray;
                    foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines1)
                    {
                        xLine.Stroke = arrowBrush;
                    }
                    foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines2)
                    {
                        xLine.Stroke = arrowBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the DimConfigBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DimConfigBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unlike the other dimension handlers, this button's Tag is the SketchCanvasItem
            // itself, not a list.
            if (sender is System.Windows.Controls.Button && (sender as System.Windows.Controls.Button).Tag is Data_Structures.SketchCanvasItem)
            {
                // Fields open read-only unless PDU's User_Name equals its DevUser. Whatever the
                // fields hold when the dialog closes is still read back the same way below.
                bool isReadOnly = Data_Structures.PDU.Instance.User_Name != Data_Structures.PDU.Instance.DevUser;
                Data_Structures.SketchCanvasItem dimCanvas = (sender as System.Windows.Controls.Button).Tag as Data_Structures.SketchCanvasItem;

                string xTitle = "Dimension Configuration";

                global::LibraryManager.Helpers.UserPromptWindow upw;
                // Each field shows one part of the dimension as text. Line fields use the order
                // X1,Y1,X2,Y2 and the margin uses Left,Top,Right,Bottom, matching how each is
                // parsed back after the dialog.
                var FieldTypes = new System.Collections.Generic.List<Data_Structures.FieldType>()
                {
                    new Data_Structures.FieldType()
                    {
                        // Each Name here is the key used later to read the value from upw.Fields.
                        // A field renamed in one place must be renamed in the other.
                        Name="LeaderLine1", Description="LeaderLine1 X1,Y1,X2,Y2",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.LeaderLine1.X1,dimCanvas.LeaderLine1.Y1,dimCanvas.LeaderLine1.X2,dimCanvas.LeaderLine1.Y2)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="LeaderLine2", Description="LeaderLine2 X1,Y1,X2,Y2",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.LeaderLine2.X1,dimCanvas.LeaderLine2.Y1,dimCanvas.LeaderLine2.X2,dimCanvas.LeaderLine2.Y2)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="LeaderLength", Description="Leader Length",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0}",dimCanvas.LeaderLength)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="DimLineXY", Description="DimLine X1,Y1,X2,Y2",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.DimLine.X1,dimCanvas.DimLine.Y1,dimCanvas.DimLine.X2,dimCanvas.DimLine.Y2)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="ArrowLine1", Description="ArrowLine1 X1,Y1,X2,Y2",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.ArrowLines1[0].X1,dimCanvas.ArrowLines1[0].Y1,dimCanvas.ArrowLines1[0].X2,dimCanvas.ArrowLines1[0].Y2)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="ArrowLine2", Description="ArrowLine2 X1,Y1,X2,Y2",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.ArrowLines1[1].X1,dimCanvas.ArrowLines1[1].Y1,dimCanvas.ArrowLines1[1].X2,dimCanvas.ArrowLines1[1].Y2)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="ArrowLine3", Description="ArrowLine3 X1,Y1,X2,Y2",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.ArrowLines2[0].X1,dimCanvas.ArrowLines2[0].Y1,dimCanvas.ArrowLines2[0].X2,dimCanvas.ArrowLines2[0].Y2)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="ArrowLine4", Description="ArrowLine4 X1,Y1,X2,Y2",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.ArrowLines2[1].X1,dimCanvas.ArrowLines2[1].Y1,dimCanvas.ArrowLines2[1].X2,dimCanvas.ArrowLines2[1].Y2)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="DimTextBoxText", Description="DimTextBox Text",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0}",dimCanvas.DimTextBox.Text)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="DimTextBoxMargin", Description="DimTextBox Margin",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0},{1},{2},{3}",dimCanvas.DimTextBox.Margin.Left, dimCanvas.DimTextBox.Margin.Top, dimCanvas.DimTextBox.Margin.Right, dimCanvas.DimTextBox.Margin.Bottom)
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="ScaleFactor", Description="Scale Factor",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0}",dimCanvas.ScaleFactor.ToString())
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="ScaleAmount", Description="Scale Amount",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0}",dimCanvas.ScaleAmount.ToString())
                    },
                    new Data_Structures.FieldType()
                    {
                        Name="DimTag", Description="Dim Tag",
                        FieldWidth = 400, ReadOnly=isReadOnly,
                        Value=string.Format("{0}",dimCanvas.Tag.ToString())
                    }
                };

                // ShowDialog blocks until the prompt window closes. The write-back below then runs
                // for every field.
                upw = new global::LibraryManager.Helpers.UserPromptWindow(xTitle, FieldTypes, true, false, 600, 520);
                upw.ShowDialog();
                // Each field is applied on its own, and an empty value leaves that part of the
                // dimension unchanged.
                if (upw.Fields["LeaderLine1"].Value != string.Empty)
                {
                    // The text is split on commas and each part is trimmed and parsed, with an
                    // unparsable number becoming 0. For example, "10, 20, x, 40" sets 10, 20, 0,
                    // 40. With fewer than four parts, indexing throws before any assignment, the
                    // empty catch absorbs it, and the line keeps its old coordinates. Parts beyond
                    // the fourth are ignored.
                    try
                    {
                        var valueSplit = upw.Fields["LeaderLine1"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);

                        dimCanvas.LeaderLine1.X1 = val1;
                        dimCanvas.LeaderLine1.Y1 = val2;
                        dimCanvas.LeaderLine1.X2 = val3;
                        dimCanvas.LeaderLine1.Y2 = val4;
                    }
                    catch { }
                }
                if (upw.Fields["LeaderLine2"].Value != string.Empty)
                {
                    try
                    {
                        var valueSplit = upw.Fields["LeaderLine2"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);

                        dimCanvas.LeaderLine2.X1 = val1;
                        dimCanvas.LeaderLine2.Y1 = val2;
                        dimCanvas.LeaderLine2.X2 = val3;
                        dimCanvas.LeaderLine2.Y2 = val4;
                    }
                    catch { }
                }
                // A single number is expected here. Text that does not parse sets LeaderLength to
                // 0.
                if (upw.Fields["LeaderLength"].Value != string.Empty)
                {
                    try
                    {
                        double val1 = 0;
                        double.TryParse(upw.Fields["LeaderLength"].Value.Trim(), out val1);
                        dimCanvas.LeaderLength = val1;
                    }
                    catch { }
                }
                if (upw.Fields["DimLineXY"].Value != string.Empty)
                {
                    try
                    {
                        var valueSplit = upw.Fields["DimLineXY"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);

                        dimCanvas.DimLine.X1 = val1;
                        dimCanvas.DimLine.Y1 = val2;
                        dimCanvas.DimLine.X2 = val3;
                        dimCanvas.DimLine.Y2 = val4;
                    }
                    catch { }
                }
                // ArrowLine1 and ArrowLine2 are the two strokes of ArrowLines1. ArrowLine3 and
                // ArrowLine4 are the two strokes of ArrowLines2.
                if (upw.Fields["ArrowLine1"].Value != string.Empty)
                {
                    try
                    {
                        var valueSplit = upw.Fields["ArrowLine1"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);

                        dimCanvas.ArrowLines1[0].X1 = val1;
                        dimCanvas.ArrowLines1[0].Y1 = val2;
                        dimCanvas.ArrowLines1[0].X2 = val3;
                        dimCanvas.ArrowLines1[0].Y2 = val4;
                    }
                    catch { }
                }
                if (upw.Fields["ArrowLine2"].Value != string.Empty)
                {
                    try
                    {
                        var valueSplit = upw.Fields["ArrowLine2"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);

                        dimCanvas.ArrowLines1[1].X1 = val1;
                        dimCanvas.ArrowLines1[1].Y1 = val2;
                        dimCanvas.ArrowLines1[1].X2 = val3;
                        dimCanvas.ArrowLines1[1].Y2 = val4;
                    }
                    catch { }
                }
                if (upw.Fields["ArrowLine3"].Value != string.Empty)
                {
                    try
                    {
                        var valueSplit = upw.Fields["ArrowLine3"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);

                        dimCanvas.ArrowLines2[0].X1 = val1;
                        dimCanvas.ArrowLines2[0].Y1 = val2;
                        dimCanvas.ArrowLines2[0].X2 = val3;
                        dimCanvas.ArrowLines2[0].Y2 = val4;
                    }
                    catch { }
                }
                if (upw.Fields["ArrowLine4"].Value != string.Empty)
                {
                    try
                    {
                        var valueSplit = upw.Fields["ArrowLine4"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);

                        dimCanvas.ArrowLines2[1].X1 = val1;
                        dimCanvas.ArrowLines2[1].Y1 = val2;
                        dimCanvas.ArrowLines2[1].X2 = val3;
                        dimCanvas.ArrowLines2[1].Y2 = val4;
                    }
                    catch { }
                }
                // The trimmed text replaces the displayed measurement as typed. It is not
                // recomputed from the line positions.
                if (upw.Fields["DimTextBoxText"].Value != string.Empty)
                {
                    try
                    {
                        dimCanvas.DimTextBox.Text = upw.Fields["DimTextBoxText"].Value.Trim();
                    }
                    catch { }
                }
                if (upw.Fields["DimTextBoxMargin"].Value != string.Empty)
                {
                    try
                    {
                        // Margin values follow the Thickness constructor order Left, Top, Right,
                        // Bottom. The same four-part rule applies: too few parts leave the margin
                        // as it was.
                        var valueSplit = upw.Fields["DimTextBoxMargin"].Value.Split(new char[] { ',' }).ToList();
                        double val1 = 0, val2 = 0, val3 = 0, val4 = 0;
                        double.TryParse(valueSplit[0].Trim(), out val1);
                        double.TryParse(valueSplit[1].Trim(), out val2);
                        double.TryParse(valueSplit[2].Trim(), out val3);
                        double.TryParse(valueSplit[3].Trim(), out val4);
                        dimCanvas.DimTextBox.Margin = new System.Windows.Thickness(val1, val2, val3, val4);
                    }
                    catch { }
                }
                // ScaleFactor and ScaleAmount are stored on the canvas as entered. Nothing in this
                // handler redraws the dimension from them.
                if (upw.Fields["ScaleFactor"].Value != string.Empty)
                {
                    try
                    {
                        double val1 = 0;
                        double.TryParse(upw.Fields["ScaleFactor"].Value.Trim(), out val1);
                        dimCanvas.ScaleFactor = val1;
                    }
                    catch { }
                }
                if (upw.Fields["ScaleAmount"].Value != string.Empty)
                {
                    try
                    {
                        double val1 = 0;
                        double.TryParse(upw.Fields["ScaleAmount"].Value.Trim(), out val1);
                        dimCanvas.ScaleAmount = val1;
                    }
                    catch { }
                }
                // The trimmed text replaces the canvas Tag, whatever type of object it held
                // before.
                if (upw.Fields["DimTag"].Value != string.Empty)
                {
                    try
                    {
                        string val1 = upw.Fields["DimTag"].Value.Trim();
                        dimCanvas.Tag = val1;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Handles the MouseLeave event of the Dimlvi control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void Dimlvi_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The row's Tag is the dimension canvas it lists. Hovering a row in the dimension list
            // highlights or restores that dimension on the image.
            if (sender is System.Windows.Controls.ListViewItem)
            {
                System.Windows.Controls.ListViewItem lvi = sender as System.Windows.Controls.ListViewItem;
                Data_Structures.SketchCanvasItem dimCanvas = lvi.Tag as Data_Structures.SketchCanvasItem;

                // Leaving sets fixed brushes: gray leaders, dark gray dimension line and arrows,
                // and a white text background. It does not restore whatever colours were in place
                // before, so the enter and leave handlers should be changed together.
                System.Windows.Media.Brush leaderBrush = System.Windows.Media.Brushes.Gray;
                System.Windows.Media.Brush arrowBrush = System.Windows.Media.Brushes.DarkGray;
                System.Windows.Media.Brush dimLineBrush = System.Windows.Media.Brushes.DarkGray;
                System.Windows.Media.Brush txtBrush = System.Windows.Media.Brushes.White;

                dimCanvas.DimLine.Stroke = dimLineBrush;
                foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines1)
                    xLine.Stroke = arrowBrush;
                foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines2)
                    xLine.Stroke = arrowBrush;
                dimCanvas.LeaderLine1.Stroke = leaderBrush;
                dimCanvas.LeaderLine2.Stroke = leaderBrush;
                dimCanvas.DimTextBox.Background = txtBrush;
            }
        }

        /// <summary>
        /// Handles the MouseEnter event of the Dimlvi control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void Dimlvi_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is System.Windows.Controls.ListViewItem)
            {
                System.Windows.Controls.ListViewItem lvi = sender as System.Windows.Controls.ListViewItem;
                Data_Structures.SketchCanvasItem dimCanvas = lvi.Tag as Data_Structures.SketchCanvasItem;

                // Entering paints every part, including the text box background, DeepSkyBlue so
                // the listed dimension stands out on the image.
                System.Windows.Media.Brush leaderBrush = System.Windows.Media.Brushes.DeepSkyBlue;
                System.Windows.Media.Brush arrowBrush = System.Windows.Media.Brushes.DeepSkyBlue;
                System.Windows.Media.Brush dimLineBrush = System.Windows.Media.Brushes.DeepSkyBlue;
                System.Windows.Media.Brush txtBrush = System.Windows.Media.Brushes.DeepSkyBlue;

                dimCanvas.DimLine.Stroke = dimLineBrush;
                foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines1)
                    xLine.Stroke = arrowBrush;
                foreach (System.Windows.Shapes.Line xLine in dimCanvas.ArrowLines2)
                    xLine.Stroke = arrowBrush;
                dimCanvas.LeaderLine1.Stroke = leaderBrush;
                dimCanvas.LeaderLine2.Stroke = leaderBrush;
                dimCanvas.DimTextBox.Background = txtBrush;
            }
        }

        /// <summary>
        /// Gets the arch measurement from points.
        /// </summary>
        /// <param name="Pt1">The pt1.</param>
        /// <param name="Pt2">The pt2.</param>
        /// <param name="scalefactor">The scalefactor.</param>
        /// <returns>System.String.</returns>
        private string GetArchMeasurementFromPoints(System.Windows.Point Pt1, System.Windows.Point Pt2, double scalefactor)
        {
            // The text is built in two steps. GetDistance measures the two points with the given
            // scale factor, and GetArchMeasurementFromXYDistance turns that distance into the
            // returned string.
            double xydistance = GetDistance(Pt1, Pt2, scalefactor);
            return GetArchMeasurementFromXYDistance(xydistance);
        }
    }
}
