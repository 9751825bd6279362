/*
 * Fits the print area of an output tab to the drawing and drives zooming, tab renaming, key state
 * and panning on that tab. AutoResizePrintArea measures the drawn content with GetImageBounds,
 * resizes SelectionBorder around it at the print area's own aspect ratio, shifts it by margin
 * toward the content and then calls ZoomTo, which runs the two-argument Zoom and then the
 * viewport-fitting ZoomWindow. Zoom and ZoomWindow share CurrentZoomFactor with the ScrollViewer
 * offsets, so every scroll offset is computed after the new factor is set. The tab header swaps a
 * TextBlock and an editing TextBox at child index 0, and key handlers keep the shift flag and the
 * temporary guide lines in the shared fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Speech.Synthesis;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System.Timers;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.IO;
using PlayDesigner.UI;
using PlayDesigner.Utilities.SpeechFunctions;
using PlayDesigner.Data_Structures;


namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputTab.xaml
    /// </summary>
    public partial class OutputTab : TabItem
    {
        #region Auto Resize Print Area

        /// <summary>
        /// Changes only the size and margin of SelectionBorder, keeping its current width-to-height
        /// ratio. When GetImageBounds returns Rect.Empty, nothing changes and no zoom happens.
        /// </summary>
        public void AutoResizePrintArea()
        {
            bool speechOn = false;
            bool displayBoundingBox = false;

            // Read before any resizing so that every branch below keeps the same proportions the
            // border had on entry.
            double printArea_AspectRatio = SelectionBorder.Width / SelectionBorder.Height;

            double xAdj = 0;
            double yAdj = 0;


            // The content bounds drive both the new size and the placement of the border.
            Rect imageBounds = this.GetImageBounds(false, 50, 50);
            
            if (imageBounds != Rect.Empty)
            {
                // The bounds are widened by one unit on each axis so the outline covers the last
                // pixel column and row of the content.
                Rect roundedImageBounds = new Rect(imageBounds.TopLeft.X, imageBounds.TopLeft.Y, imageBounds.Width + 1, imageBounds.Height + 1);

                #region Display Bounding Polygon

                // Builds a translucent red outline around the widened bounds, tagged TEMP and
                // excluded from hit testing.
                Polygon boundingPolygon = new Polygon();
                boundingPolygon.Stroke = Brushes.Red;
                boundingPolygon.Opacity = 0.4;
                boundingPolygon.StrokeThickness = 1;
                boundingPolygon.StrokeStartLineCap = this.CurrentPenLineCap;
                boundingPolygon.StrokeEndLineCap = this.CurrentPenLineCap;
                boundingPolygon.Fill = Brushes.Transparent;

                PointCollection pc = new PointCollection();

                Point p1 = new Point(imageBounds.TopLeft.X, imageBounds.TopLeft.Y);
                Point p2 = new Point(imageBounds.TopLeft.X + imageBounds.Width + 1, imageBounds.TopLeft.Y);
                Point p3 = new Point(imageBounds.TopLeft.X + imageBounds.Width + 1, imageBounds.TopLeft.Y + imageBounds.Height + 1);
                Point p4 = new Point(imageBounds.TopLeft.X, imageBounds.TopLeft.Y + imageBounds.Height + 1);

                boundingPolygon.Points = new PointCollection() { p1, p2, p3, p4, p1 };
                boundingPolygon.IsHitTestVisible = false;
                boundingPolygon.Tag = "TEMP";

                #endregion

                // Padding added to whichever side sets the border size, so the content is not
                // flush with the edge of the print area.
                double buffer = 20;

                // Each branch picks the side that sets the size and derives the other side from
                // the aspect ratio. For a print area of 400 by 300 (ratio 1.333) and square bounds
                // of 100, the height becomes 120 and the width 160.
                if (roundedImageBounds.Width == roundedImageBounds.Height && printArea_AspectRatio >= 1)
                {
                    if (speechOn) Speech.Say("Width equals height", 1);

                    SelectionBorder.Height = roundedImageBounds.Height + buffer;
                    SelectionBorder.Width = SelectionBorder.Height * printArea_AspectRatio;
                }
                else if (roundedImageBounds.Width < roundedImageBounds.Height && printArea_AspectRatio >= roundedImageBounds.Width / roundedImageBounds.Height)
                {
                    // Reached for tall content whose ratio the print area's ratio meets or
                    // exceeds. For bounds of 100 by 200 (ratio 0.5) at ratio 1.333, the height
                    // becomes 220 and the width about 293.
                    if (speechOn) Speech.Say("Taller than Wide", 1);

                    SelectionBorder.Height = roundedImageBounds.Height + buffer;
                    SelectionBorder.Width = SelectionBorder.Height * printArea_AspectRatio;
                }
                else
                {
                    if (speechOn) Speech.Say("Wider than Tall", 1);

                    // The remaining cases are wide content, square content with a print ratio
                    // below 1, and tall content whose ratio is higher than the print area's.
                    double imageAspectRatio = roundedImageBounds.Width / roundedImageBounds.Height;

                    if (printArea_AspectRatio == imageAspectRatio)
                    {
                        if (speechOn) Speech.Say("Equal Aspect Ratio", 1);

                        SelectionBorder.Width = roundedImageBounds.Width + buffer;
                        SelectionBorder.Height = SelectionBorder.Width / printArea_AspectRatio;
                    }
                    else if (printArea_AspectRatio > imageAspectRatio)
                    {
                        if (speechOn) Speech.Say("Print Area aspect ratio greater than boundary aspect ratio", 1);

                        // A print area wider in ratio than the content is sized by height, so the
                        // content's width still fits inside.
                        SelectionBorder.Height = roundedImageBounds.Height + buffer;
                        SelectionBorder.Width = SelectionBorder.Height * printArea_AspectRatio;
                    }
                    else if (printArea_AspectRatio < imageAspectRatio)
                    {
                        if (speechOn) Speech.Say("Print Area aspect ratio less than boundary aspect ratio", 1);

                        // A print area narrower in ratio than the content is sized by width. For
                        // bounds of 200 by 100 (ratio 2) at ratio 1.333, the width becomes 220 and
                        // the height 165.
                        SelectionBorder.Width = roundedImageBounds.Width + buffer;
                        SelectionBorder.Height = SelectionBorder.Width / printArea_AspectRatio;
                    }
                }

                // The centre is rounded to whole units, so small fractional offsets do not produce
                // a shift.
                var bbxCenter = new Point(Math.Round(roundedImageBounds.TopLeft.X + roundedImageBounds.Width / 2, 0), Math.Round(roundedImageBounds.TopLeft.Y + roundedImageBounds.Height / 2, 0));

                // The margin is assigned only when the centre differs from 5000 on an axis.
                // Otherwise the border keeps whatever margin it already has.
                if (bbxCenter.X != 5000 || bbxCenter.Y != 5000)
                {

                    double xShiftFromCenter = 0;
                    // Both branches give bbxCenter minus 5000, so the shift points toward the
                    // drawing, e.g. a centre X of 4800 gives -200 and one of 5300 gives 300.
                    if (bbxCenter.X < 5000) xShiftFromCenter = bbxCenter.X - 5000;
                    if (bbxCenter.X > 5000) xShiftFromCenter = bbxCenter.X - 5000;

                    double yShiftFromCenter = 0;
                    if (bbxCenter.Y < 5000) yShiftFromCenter = bbxCenter.Y - 5000;
                    if (bbxCenter.Y > 5000) yShiftFromCenter = bbxCenter.Y - 5000;


                    // Site plans round the border size to whole units and apply twice the
                    // horizontal shift. The vertical shift is applied once in both cases.
                    if (_oType == OutputType.SITEPLAN)
                    {
                        xAdj = 0;
                        yAdj = 0;

                        SelectionBorder.Width = Math.Round(SelectionBorder.Width, 0);
                        SelectionBorder.Height = Math.Round(SelectionBorder.Height, 0);

                        SelectionBorder.Margin = new Thickness((xShiftFromCenter * 2) + xAdj, yShiftFromCenter + yAdj, 0, 0);
                    }
                    else
                    {
                        SelectionBorder.Margin = new Thickness(xShiftFromCenter, yShiftFromCenter, 0, 0);
                    }
                }

                // Any earlier TEMP rectangle is removed before one is drawn, so at most one debug
                // rectangle from here stays on the design panel.
                if (displayBoundingBox)
                {
                    List<UIElement> rectsToRemove = new List<UIElement>();
                    foreach (var shape in OT_DesignPanel.Children)
                    {
                        // This test reads Tag without a null check, unlike the removal loop below.
                        if ((shape is Rectangle) && (shape as Rectangle).Tag.ToString() == "TEMP") rectsToRemove.Add(shape as Rectangle);
                    }
                    foreach (var rect in rectsToRemove) OT_DesignPanel.Children.Remove(rect);

                    Rectangle r = new Rectangle();
                    r.Height = roundedImageBounds.Height;
                    r.Width = roundedImageBounds.Width;
                    r.Stroke = System.Windows.Media.Brushes.DeepSkyBlue;
                    r.StrokeThickness = 1;
                    r.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    r.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    r.Margin = new System.Windows.Thickness(roundedImageBounds.TopLeft.X, roundedImageBounds.TopLeft.Y, 0, 0);
                    r.Tag = "TEMP";
                    OT_DesignPanel.Children.Add(r);
                }
                else
                {
                    // Clears TEMP rectangles left on the design panel, including those that ZoomTo
                    // adds.
                    List<UIElement> toRemove = new List<UIElement>();
                    foreach (var shape in OT_DesignPanel.Children)
                    {
                        if (shape is Rectangle && (shape as Rectangle).Tag != null && (shape as Rectangle).Tag.ToString() == "TEMP") toRemove.Add(shape as Rectangle);
                    }
                    foreach (var rect in toRemove) OT_DesignPanel.Children.Remove(rect);
                }

                // Brings the resized print area into view, using the margin just set.
                this.ZoomTo(ZoomType.PRINTAREA);
            }
        }

        #endregion

        #region Zoom

        /// <summary>
        /// EXTENTS fits the drawn content and falls back to the print area when there is no
        /// content. PRINTAREA always fits the print area. Any exception is swallowed, so a failed
        /// zoom leaves the view as it was at the point of failure.
        /// </summary>
        public void ZoomTo(ZoomType zoomType)
        {
            try
            {
                bool displayBoundingBox = false;

                if (zoomType == ZoomType.EXTENTS)
                {
                    // Runs the two-argument Zoom before bounds are measured, so the fit that
                    // follows starts from that zoom state.
                    this.Zoom(0.0001, false);

                    Rect imageBounds = this.GetImageBounds(false, 50, 50);

                    // With content present, the fitted window is exactly the content bounds,
                    // without padding.
                    if (imageBounds != Rect.Empty)
                    {
                        this.ZoomWindow(imageBounds.TopLeft, imageBounds.BottomRight);

                        if (displayBoundingBox)
                        {
                            Rectangle r = new Rectangle();
                            r.Height = imageBounds.Height;
                            r.Width = imageBounds.Width;
                            r.Stroke = System.Windows.Media.Brushes.DeepSkyBlue;
                            r.StrokeThickness = 1;
                            r.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            r.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            r.Margin = new System.Windows.Thickness(imageBounds.TopLeft.X, imageBounds.TopLeft.Y, 0, 0);
                            r.Tag = "TEMP";
                            OT_DesignPanel.Children.Add(r);
                        }
                    }
                    else
                    {
                        this.Zoom(0.0001, false);

                        // Places the border in PaperSpace coordinates by centring it and adding
                        // half its margin. A paper width of 10000, a border width of 400 and a
                        // left margin of 200 give 5000 - 200 + 100 = 4900.
                        double selectionX = Math.Round((this.PaperSpace.Width / 2 - SelectionBorder.Width / 2 + SelectionBorder.Margin.Left / 2), 0);
                        double selectionY = Math.Round((this.PaperSpace.Height / 2 - SelectionBorder.Height / 2 + SelectionBorder.Margin.Top / 2), 0);

                        Rect r = new Rect(selectionX, selectionY, SelectionBorder.Width, SelectionBorder.Height);

                        // The window is padded by 12 before the top-left corner and 25 past the
                        // bottom-right corner, so the border outline stays visible.
                        var localTl = new Point(r.TopLeft.X - 12, r.TopLeft.Y - 12);
                        var localBr = new Point(r.BottomRight.X + 25, r.BottomRight.Y + 25);

                        this.ZoomWindow(localTl, localBr);

                        if (displayBoundingBox)
                        {
                            Rectangle r2 = new Rectangle();
                            r2.Height = r.Height;
                            r2.Width = r.Width;
                            r2.Stroke = System.Windows.Media.Brushes.DeepSkyBlue;
                            r2.StrokeThickness = 1;
                            r2.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            r2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            r2.Margin = new System.Windows.Thickness(r.TopLeft.X, r.TopLeft.Y, 0, 0);
                            r2.Tag = "TEMP";
                            OT_DesignPanel.Children.Add(r2);
                        }
                    }
                }
                else if (zoomType == ZoomType.PRINTAREA)
                {
                    this.Zoom(0.0001, false);

                    // Uses the same placement formula and padding as the EXTENTS fallback above.
                    double selectionX = Math.Round((this.PaperSpace.Width / 2 - SelectionBorder.Width / 2 + SelectionBorder.Margin.Left / 2), 0);
                    double selectionY = Math.Round((this.PaperSpace.Height / 2 - SelectionBorder.Height / 2 + SelectionBorder.Margin.Top / 2), 0);

                    Rect r = new Rect(selectionX, selectionY, SelectionBorder.Width, SelectionBorder.Height);

                    var localTl = new Point(r.TopLeft.X - 12, r.TopLeft.Y - 12);
                    var localBr = new Point(r.BottomRight.X + 25, r.BottomRight.Y + 25);

                    this.ZoomWindow(localTl, localBr);

                    if (displayBoundingBox)
                    {
                        Rectangle r2 = new Rectangle();
                        r2.Height = r.Height;
                        r2.Width = r.Width;
                        r2.Stroke = System.Windows.Media.Brushes.DeepSkyBlue;
                        r2.StrokeThickness = 1;
                        r2.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        r2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        r2.Margin = new System.Windows.Thickness(r.TopLeft.X, r.TopLeft.Y, 0, 0);
                        r2.Tag = "TEMP";
                        OT_DesignPanel.Children.Add(r2);
                    }
                }
            }
            catch
            {
            }
        }

        public void ZoomExtentsCenter()
        {
            this.ZoomTo(ZoomType.EXTENTS);
        }

        /// <summary>
        /// Does nothing while Scroller is null. The requested factor is clamped so
        /// CurrentZoomFactor stays within MinZoomFactor and MaxZoomFactor.
        /// </summary>
        public void Zoom(double factor)
        {
            if (!(Scroller is null))
            {
                // The viewport centre is captured in design-panel coordinates before scaling, so
                // the same point can be scrolled back into view afterwards.
                Point center = this.Scroller.TranslatePoint(new Point(this.Scroller.ViewportWidth / 2, this.Scroller.ViewportHeight / 2), this.OT_DesignPanel);
                Matrix m = (this.Scroller.Content as FrameworkElement).LayoutTransform.Value;
                // With a current factor of 2, a maximum of 4 and a request of 3, the factor
                // becomes 4 / 2 = 2, so the result lands on 4.
                if (this.CurrentZoomFactor * factor > this.MaxZoomFactor)
                {
                    factor = this.MaxZoomFactor / this.CurrentZoomFactor;
                }
                if (this.CurrentZoomFactor * factor < this.MinZoomFactor)
                {
                    factor = this.MinZoomFactor / this.CurrentZoomFactor;
                }
                // Scales the existing layout matrix instead of replacing it, so the zoom compounds
                // with earlier zooms.
                m.Scale(factor, factor);
                (this.Scroller.Content as FrameworkElement).LayoutTransform = new MatrixTransform(m);
                this.CurrentZoomFactor *= factor;

                // Scrolls to the panel point captured before scaling.
                ScrollToPanelPositionCentered(center);
            }
        }

        // Zooms to a particular rectangle
        public void ZoomWindow(Point upperLeft, Point lowerRight)
        {
            // Skips the fit when either corner renders as "NaN,NaN". Exceptions in the fit are
            // swallowed.
            if (upperLeft.ToString() != "NaN,NaN" && lowerRight.ToString() != "NaN,NaN")
            {
                try
                {
                    // The size is in unscaled panel units, which is why the loops below multiply
                    // it by the running zoom.
                    double w = lowerRight.X - upperLeft.X;
                    double h = lowerRight.Y - upperLeft.Y;

                    double wFactor = 1;
                    double hFactor = 1;

                    // Each loop multiplies by ZoomFactor while one more step would still fit the
                    // viewport. With ZoomFactor 2, a current zoom of 1, a width of 100 and a
                    // viewport of 500, the widths 200 and 400 fit and 800 does not, so wFactor is
                    // 4.
                    for (double i = this.CurrentZoomFactor; w * i * ZoomFactor < this.Scroller.ViewportWidth; i *= ZoomFactor) wFactor *= ZoomFactor;
                    for (double i = this.CurrentZoomFactor; h * i * ZoomFactor < this.Scroller.ViewportHeight; i *= ZoomFactor) hFactor *= ZoomFactor;

                    // The smaller factor keeps both dimensions inside the viewport. A factor of 1
                    // leaves the zoom unchanged, and this method never zooms out.
                    this.Zoom(Math.Min(wFactor, hFactor));

                    // Offsets are computed after Zoom has updated CurrentZoomFactor, putting the
                    // window's centre at the viewport centre.
                    this.Scroller.ScrollToHorizontalOffset((upperLeft.X + w / 2) * this.CurrentZoomFactor - this.Scroller.ViewportWidth / 2);
                    this.Scroller.ScrollToVerticalOffset((upperLeft.Y + h / 2) * this.CurrentZoomFactor - this.Scroller.ViewportHeight / 2);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Computes the same fitting factor as the overload above, but passes the scroll flag to
        /// the two-argument Zoom instead of centring the window here.
        /// </summary>
        public void ZoomWindow(Point upperLeft, Point lowerRight, bool scroll)
        {
            if (upperLeft.ToString() != "NaN,NaN" && lowerRight.ToString() != "NaN,NaN")
            {
                try
                {
                    double w = lowerRight.X - upperLeft.X;
                    double h = lowerRight.Y - upperLeft.Y;

                    double wFactor = 1;
                    double hFactor = 1;

                    for (double i = this.CurrentZoomFactor; w * i * ZoomFactor < this.Scroller.ViewportWidth; i *= ZoomFactor) wFactor *= ZoomFactor;
                    for (double i = this.CurrentZoomFactor; h * i * ZoomFactor < this.Scroller.ViewportHeight; i *= ZoomFactor) hFactor *= ZoomFactor;

                    this.Zoom(Math.Min(wFactor, hFactor), scroll);
                }
                catch
                {
                }
            }
        }

        #endregion

        #region Tab Header

        /// <summary>
        /// Expects child 0 of the header StackPanel to be a TextBlock. That holds except while a
        /// rename TextBox is in place.
        /// </summary>
        public string GetHeaderText()
        {
            var tabitemHeader = (this.Header as StackPanel);

            return (tabitemHeader.Children[0] as TextBlock).Text;
        }

        /// <summary>
        /// Starts an in-place rename by swapping the header TextBlock for a TextBox. The old name
        /// is kept in Tag so an empty entry can restore it.
        /// </summary>
        private void headerTextBlock_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (sender is TextBlock)
                {
                    var menuItem = sender as TextBlock;

                    TextBox newtb = new TextBox();
                    newtb.ContextMenu = null;
                    newtb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    newtb.KeyDown += new KeyEventHandler(headerTextBox_KeyDown);
                    newtb.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(headerTextBox_LostKeyboardFocus);
                    // Tag carries the name as it was before editing. Both commit handlers fall
                    // back to it when the text is empty.
                    newtb.Tag = menuItem.Text;
                    newtb.Text = menuItem.Text;
                    newtb.SelectAll();

                    (this.Header as StackPanel).Children.RemoveAt(0);
                    (this.Header as StackPanel).Children.Insert(0, newtb);

                    // Layout is updated before Focus so the newly inserted TextBox can take
                    // keyboard focus.
                    this.UpdateLayout();

                    newtb.Focus();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Focus loss commits the edit in the same way as Tab or Return.
        /// </summary>
        private void headerTextBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    var menuItem = sender as TextBox;

                    // An empty entry restores the name stored in Tag, so the header never ends up
                    // blank.
                    if (menuItem.Text == "")
                    {
                        this.UpdateOutputTabHeader(menuItem.Tag.ToString());
                    }
                    else
                    {
                        this.UpdateOutputTabHeader(menuItem.Text);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the commit keys and the minus keys while the header TextBox is being edited.
        /// </summary>
        private void headerTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    var menuItem = sender as TextBox;

                    switch (e.Key)
                    {
                        // Tab and Return commit the edit and put a fresh TextBlock back in place.
                        case System.Windows.Input.Key.Tab:
                        case System.Windows.Input.Key.Return:
                            if (menuItem.Text == "")
                            {
                                this.UpdateOutputTabHeader(menuItem.Tag.ToString());
                            }
                            else
                            {
                                this.UpdateOutputTabHeader(menuItem.Text);
                            }
                            break;

                        // Both minus keys append a hyphen at the end of the text, wherever the
                        // caret was, and then move the caret to the end.
                        case System.Windows.Input.Key.Subtract:
                        case System.Windows.Input.Key.OemMinus:
                            menuItem.Text += "-";

                            menuItem.CaretIndex = menuItem.Text.Length;
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces child 0 of the header with a new TextBlock and rewires its right-click handler,
        /// so the tab can be renamed again.
        /// </summary>
        private void UpdateOutputTabHeader(string headerText)
        {
            var outputTabItem = this;

            TextBlock newtb = new TextBlock();
            newtb.Text = headerText;
            newtb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newtb.MouseRightButtonDown += new MouseButtonEventHandler(headerTextBlock_MouseRightButtonDown);

            (outputTabItem.Header as StackPanel).Children.RemoveAt(0);
            (outputTabItem.Header as StackPanel).Children.Insert(0, newtb);
        }

        #endregion

        /// <summary>
        /// Escape cancels the current tool action and clears the guide lines. Left Shift raises the
        /// flag that TabItem_KeyUp clears.
        /// </summary>
        private void OutputTab_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case Key.Escape:

                        // Resets the tools and the text-move and measure state before the guide
                        // lines are removed.
                        this.ResetTools();
                        _textMoveActive = false;
                        MeasureBox.Text = "";

                        try
                        {
                            // A guide line is removed only if its Tag still shows its role. The
                            // inner catch keeps a failed removal from skipping the middle-button
                            // reset below.
                            if (_Hline.Tag != null && _Hline.Tag.ToString() == "H") this.PaperSpace.Children.Remove(_Hline);
                            if (_Vline.Tag != null && _Vline.Tag.ToString() == "V") this.PaperSpace.Children.Remove(_Vline);
                            if (_MHline.Tag != null && _MHline.Tag.ToString() == "H") this.PaperSpace.Children.Remove(_MHline);
                            if (_MVline.Tag != null && _MVline.Tag.ToString() == "V") this.PaperSpace.Children.Remove(_MVline);
                        }
                        catch
                        {
                        }

                        _MiddleButtonDown = false;
                        break;

                    // Only the left Shift key is tracked, and it is held as a flag until the
                    // matching key-up.
                    case Key.LeftShift:
                        _LeftShiftDown = true;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the left Shift flag set in OutputTab_KeyDown. Other keys are ignored.
        /// </summary>
        private void TabItem_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case Key.LeftShift:
                        _LeftShiftDown = false;
                        break;

                    default:
                        break;
                }
            }
            catch
            {
            }
        }

        #region Panning

        /// <summary>
        /// Walks only the given collection, not nested children. Hit testing follows isenabled, and
        /// the foreground ends up black whichever flags are passed.
        /// </summary>
        private void ToggleTextBoxEnable(bool isenabled, UIElementCollection collection, bool makeTransparent)
        {
            foreach (UIElement element in collection)
            {
                // The cast to TextBox assumes QuavivanTextBox derives from TextBox; otherwise the
                // cast returns null and the property access throws.
                if (element is TextBox || element is QuavivanTextBox)
                {
                    (element as TextBox).IsHitTestVisible = isenabled;

                    // The foreground assignments below also run whatever isenabled is.
                    if (!isenabled)
                    {
                        (element as TextBox).Foreground = Brushes.Black;
                    }

                    if (makeTransparent)
                    {
                        (element as TextBox).Foreground = Brushes.Black;
                    }
                    else
                    {
                        (element as TextBox).Foreground = Brushes.Black;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the pointer position and zoom to the telemetry line, each rounded. The '|'
        /// separators are what the parameterless overload splits on.
        /// </summary>
        private void UpdateTelemetry(Point currentPoint)
        {
            Telemetry.Text = string.Format("X: {0} Y: {1}  | Z/F: {2} | Print Area: W: {3} x H: {4} / Margin: {5}", Math.Round(currentPoint.X, 0), Math.Round(currentPoint.Y, 0), Math.Round(this.CurrentZoomFactor, 3), PrintArea_Width, PrintArea_Height, this.PrintArea_Margin.ToString());
        }

        /// <summary>
        /// Refreshes the zoom and print-area parts while keeping the existing position readout.
        /// </summary>
        private void UpdateTelemetry()
        {
            // Everything before the first '|' is kept as it stands. If the text has no '|', the
            // whole text is kept and the other fields are appended.
            var telemetryItems = Telemetry.Text.Split('|');
            
            var currentAngleReadout = telemetryItems[0];

            Telemetry.Text = string.Format("{0}| Z/F: {1} | Print Area: W: {2} x H: {3} / Margin: {4}", currentAngleReadout, Math.Round(this.CurrentZoomFactor, 3), PrintArea_Width, PrintArea_Height, this.PrintArea_Margin.ToString());
        }

        #region Pan Viewport

        /// <summary>
        /// Auto-scrolls toward the mouse while panning, by one tenth of its distance from the
        /// viewport centre on each call. The speedFactor and deadZone starting values affect only
        /// the crosshair sizes, not the scroll step.
        /// </summary>
        private void Pan_Viewport(MouseEventArgs e)
        {
            // Removes any guide lines left from an earlier call, so repeated calls during a drag
            // do not pile them up.
            if (_Hline.Tag != null) this.PaperSpace.Children.Remove(_Hline);
            if (_Vline.Tag != null) this.PaperSpace.Children.Remove(_Vline);
            if (_MHline.Tag != null) this.PaperSpace.Children.Remove(_MHline);
            if (_MVline.Tag != null) this.PaperSpace.Children.Remove(_MVline);
            if (_VectorLine.Tag != null) this.PaperSpace.Children.Remove(_VectorLine);

            // The viewport centre and the mouse are both taken in PaperSpace coordinates, so their
            // difference is a panel distance.
            Point center = this.Scroller.TranslatePoint(new Point(this.Scroller.ViewportWidth / 2, this.Scroller.ViewportHeight / 2), this.PaperSpace);
            Point mouse = e.GetPosition(this.PaperSpace);

            double speedFactorX = 20;
            double speedFactorY = 20;

            double deadZone = 100;

            bool displayCrosshairs = false;
            bool displayMousecrosshairs = true;

            // When enabled, draws a green and red cross 100 units wide at the centre, a light-grey
            // cross 20 units wide at the mouse, and a line between them. All are stored in fields
            // so the next call or Escape can remove them.
            if (displayCrosshairs)
            {
                Point h1 = new Point(center.X - deadZone / 2, center.Y);
                Point h2 = new Point(center.X + deadZone / 2, center.Y);
                Point v1 = new Point(center.X, center.Y - deadZone / 2);
                Point v2 = new Point(center.X, center.Y + deadZone / 2);

                LineGeometry hl = new LineGeometry();
                hl.StartPoint = h1;
                hl.EndPoint = h2;

                LineGeometry vl = new LineGeometry();
                vl.StartPoint = v1;
                vl.EndPoint = v2;

                System.Windows.Shapes.Path p = new System.Windows.Shapes.Path();
                p.Stroke = System.Windows.Media.Brushes.Green;
                p.StrokeThickness = 2;
                p.Opacity = 0.8;
                p.Data = hl;
                p.Tag = "H";

                System.Windows.Shapes.Path p2 = new System.Windows.Shapes.Path();
                p2.Stroke = System.Windows.Media.Brushes.Red;
                p2.StrokeThickness = 2;
                p2.Opacity = 0.8;
                p2.Data = vl;
                p2.Tag = "V";

                _Hline = p;
                _Vline = p2;

                this.PaperSpace.Children.Add(p);
                this.PaperSpace.Children.Add(p2);

                // The mouse cross arms reach deadZone / 10 = 10 units each way.
                Point h1m = new Point(mouse.X - deadZone / 10, mouse.Y);
                Point h2m = new Point(mouse.X + deadZone / 10, mouse.Y);
                Point v1m = new Point(mouse.X, mouse.Y - deadZone / 10);
                Point v2m = new Point(mouse.X, mouse.Y + deadZone / 10);

                LineGeometry hlM = new LineGeometry();
                hlM.StartPoint = h1m;
                hlM.EndPoint = h2m;

                LineGeometry vlM = new LineGeometry();
                vlM.StartPoint = v1m;
                vlM.EndPoint = v2m;

                System.Windows.Shapes.Path pm = new System.Windows.Shapes.Path();
                pm.Stroke = System.Windows.Media.Brushes.LightGray;
                pm.Opacity = 0.9;
                pm.StrokeThickness = 2;
                pm.Data = hlM;
                pm.Tag = "H";

                System.Windows.Shapes.Path pm2 = new System.Windows.Shapes.Path();
                pm2.Stroke = System.Windows.Media.Brushes.LightGray;
                pm2.Opacity = 0.9;
                pm2.StrokeThickness = 2;
                pm2.Data = vlM;
                pm2.Tag = "V";

                _MHline = pm;
                _MVline = pm2;

                this.PaperSpace.Children.Add(pm);
                this.PaperSpace.Children.Add(pm2);

                // The vector line joins the viewport centre to the mouse. Its tag "X" is not
                // matched by the Escape handler.
                Point pc = new Point(center.X, center.Y);
                Point mc = new Point(mouse.X, mouse.Y);

                LineGeometry alm = new LineGeometry();
                alm.StartPoint = pc;
                alm.EndPoint = mc;

                System.Windows.Shapes.Path am = new System.Windows.Shapes.Path();
                am.Stroke = System.Windows.Media.Brushes.SkyBlue;
                am.StrokeThickness = 1;
                p2.Opacity = 0.8;
                am.Data = alm;
                am.Tag = "X";

                _VectorLine = am;

                this.PaperSpace.Children.Add(am);
            }

            // With the mouse 150 units left of centre, the horizontal offset grows by 15. With the
            // mouse right of centre, it shrinks by the same proportion.
            if (center.X > mouse.X && center.X > mouse.X - deadZone)
            {
                speedFactorX = (center.X - mouse.X) * 0.1;
                Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset + speedFactorX);
            }
            else if (center.X < mouse.X && center.X < mouse.X + deadZone)
            {
                speedFactorX = (mouse.X - center.X) * 0.1;
                Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset - speedFactorX);
            }


            // The vertical axis follows the same rule: the offset grows when the mouse is above
            // centre and shrinks when it is below.
            if (center.Y > mouse.Y && center.Y > mouse.Y - deadZone)
            {
                speedFactorY = (center.Y - mouse.Y) * 0.1;
                Scroller.ScrollToVerticalOffset(Scroller.VerticalOffset + speedFactorY);
            }
            else if (center.Y < mouse.Y && center.Y < mouse.Y + deadZone)
            {
                speedFactorY = (mouse.Y - center.Y) * 0.1;
                Scroller.ScrollToVerticalOffset(Scroller.VerticalOffset - speedFactorY);
            }

            // The values computed in this block are local to it and change no state.
            if (displayMousecrosshairs)
            {
                var fX = Math.Round(center.X * this.CurrentZoomFactor, 0);
                var fY = Math.Round(center.Y * this.CurrentZoomFactor, 0);

                var mX = Math.Round((e.GetPosition(this.PaperSpace)).X, 0);
                var mY = Math.Round((e.GetPosition(this.PaperSpace)).Y, 0);

                var sX = Math.Round(this.Scroller.HorizontalOffset, 0);
                var sY = Math.Round(this.Scroller.VerticalOffset, 0);
            }
        }

       
        #endregion


        #endregion
    }
}
