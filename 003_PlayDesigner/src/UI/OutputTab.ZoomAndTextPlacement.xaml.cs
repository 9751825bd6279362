using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Text, label and zoom helpers of the output tab that the other pieces call.
    /// </summary>
    public partial class OutputTab : TabItem
    {
        #region Fields
        /// <summary>
        /// Border brushes of the text boxes while TurnOffTextBoxBorders has them hidden.
        /// </summary>
        private Dictionary<TextBox, Brush> _hiddenTextBoxBorders = new Dictionary<TextBox, Brush>();

        /// <summary>
        /// Tag of the bounds rectangles and crosshairs drawn to show where a label was placed.
        /// PurgeAllDevObjects removes what carries it.
        /// </summary>
        private const string DevObjectTag = "DEVOBJECT";
        #endregion

        #region Zoom

        /// <summary>
        /// Changes the zoom by factor, kept within the zoom limits; with scroll the centre of the
        /// view stays where it was.
        /// </summary>
        public void Zoom(double factor, bool scroll)
        {
            if (Scroller != null)
            {
                Point center = Scroller.TranslatePoint(new Point(Scroller.ViewportWidth / 2, Scroller.ViewportHeight / 2), OT_DesignPanel);
                Matrix m = ((FrameworkElement)Scroller.Content).LayoutTransform.Value;

                if (CurrentZoomFactor * factor > MaxZoomFactor)
                    factor = MaxZoomFactor / CurrentZoomFactor;
                if (CurrentZoomFactor * factor < MinZoomFactor)
                    factor = MinZoomFactor / CurrentZoomFactor;

                m.Scale(factor, factor);
                ((FrameworkElement)Scroller.Content).LayoutTransform = new MatrixTransform(m);
                CurrentZoomFactor *= factor;

                if (scroll) ScrollToPanelPositionCentered(center);
            }
        }

        /// <summary>
        /// Changes the zoom by factor about the point under the mouse.
        /// </summary>
        public void Zoom(double factor, MouseEventArgs e)
        {
            if (Scroller != null)
            {
                Point mousePosition = e.GetPosition(Scroller);
                Point pointShouldBeStationary = Scroller.TranslatePoint(mousePosition, OT_DesignPanel);
                Matrix m = ((FrameworkElement)Scroller.Content).LayoutTransform.Value;

                if (CurrentZoomFactor * factor > MaxZoomFactor)
                    factor = MaxZoomFactor / CurrentZoomFactor;
                if (CurrentZoomFactor * factor < MinZoomFactor)
                    factor = MinZoomFactor / CurrentZoomFactor;

                m.Scale(factor, factor);
                ((FrameworkElement)Scroller.Content).LayoutTransform = new MatrixTransform(m);
                CurrentZoomFactor *= factor;

                ScrollToPanelPositionCentered(pointShouldBeStationary, mousePosition);
            }
        }

        #endregion

        #region Text Boxes

        /// <summary>
        /// Sizes the box to its text. A label shown as a bubble keeps the bubble's size; only its
        /// bubble is re-centred.
        /// </summary>
        private void ResizeQuavivanTextBox(QuavivanTextBox ptb)
        {
            if (!ptb.DisplayBubble)
                ResizeTextBoxToText(ptb);
            ptb.Update();
        }

        private void ResizeTextBoxToText(TextBox tb)
        {
            Utilities.Utilities.ResizeTextBoxToText(tb, ActiveDisp.DPI);
        }

        /// <summary>
        /// The size the text needs in the given font, and the same as a line of text
        /// ("TEXT: 120 x 18 (font 10)") for the developer's menu header.
        /// </summary>
        private void resizetb(TextBox tb, string text, double fontSize, string fontFamily, string type, out System.Drawing.Size size, out string sizeString)
        {
            (double width, double height) = Utilities.Utilities.CalculateTextBoxSize(text, fontFamily, fontSize, 0, 0, ActiveDisp.DPI);
            size = new System.Drawing.Size((int)Math.Ceiling(width), (int)Math.Ceiling(height));
            sizeString = string.Format("{0}: {1} x {2} (font {3})", type, size.Width, size.Height, fontSize);
        }

        /// <summary>
        /// The size of the legend box for the legend text at the current font size.
        /// </summary>
        private Size CalculateLegendSize(string legendString)
        {
            (double width, double height) = Utilities.Utilities.CalculateTextBoxSize(legendString, SystemFonts.MessageFontFamily.Source, _currentFontSize, 0, 0, ActiveDisp.DPI);
            return new Size(width, height);
        }

        /// <summary>
        /// Hides every text box border for a snapshot; TurnOnTextBoxBorders gives each its brush
        /// back.
        /// </summary>
        private void TurnOffTextBoxBorders()
        {
            foreach (TextBox tb in OT_DesignPanel.Children.OfType<TextBox>())
            {
                if (!_hiddenTextBoxBorders.ContainsKey(tb))
                    _hiddenTextBoxBorders.Add(tb, tb.BorderBrush);
                tb.BorderBrush = Brushes.Transparent;
            }
        }

        private void TurnOnTextBoxBorders()
        {
            foreach (KeyValuePair<TextBox, Brush> border in _hiddenTextBoxBorders)
                border.Key.BorderBrush = border.Value;
            _hiddenTextBoxBorders.Clear();
        }

        /// <summary>
        /// Shows every label as a bubble or as a text box, as DisplayBubbles says.
        /// </summary>
        private void SwitchQuavivanTextBoxDisplay()
        {
            foreach (QuavivanTextBox ptb in OT_DesignPanel.Children.OfType<QuavivanTextBox>().ToList())
            {
                if (ptb.DisplayBubble != _displayBubbles)
                    ptb.DisplayBubble = _displayBubbles;
            }
        }

        private void UpdatePTBHorizAlignment(QuavivanTextBox ptb, HorizontalAlignment alignment)
        {
            ptb.HorizontalContentAlignment = alignment;
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    ptb.TextAlignment = TextAlignment.Left;
                    break;
                case HorizontalAlignment.Right:
                    ptb.TextAlignment = TextAlignment.Right;
                    break;
                case HorizontalAlignment.Center:
                    ptb.TextAlignment = TextAlignment.Center;
                    break;
                default:
                    ptb.TextAlignment = TextAlignment.Justify;
                    break;
            }
        }

        /// <summary>
        /// Places a free text box over the rectangle the user dragged out (_textBorder).
        /// </summary>
        private void StartText()
        {
            try
            {
                TextBox tb = new TextBox();
                tb.SetValue(Canvas.TopProperty, _textBorder.GetValue(Canvas.TopProperty));
                tb.SetValue(Canvas.LeftProperty, _textBorder.GetValue(Canvas.LeftProperty));
                tb.Height = _textBorder.Height;
                tb.Width = _textBorder.Width;
                tb.BorderThickness = new Thickness(0.5);
                tb.BorderBrush = new SolidColorBrush(Colors.SkyBlue);
                tb.TextWrapping = TextWrapping.Wrap;
                tb.Background = Brushes.Transparent;
                tb.SetValue(Panel.ZIndexProperty, 9999);
                tb.LostFocus += tb_LostFocus;
                tb.FontFamily = new FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                tb.FontSize = _currentFontSize;
                tb.AcceptsReturn = true;
                tb.AcceptsTab = true;

                if (tb.ContextMenu == null)
                    tb.ContextMenu = new ContextMenu();
                SetTextBoxContextMenu(tb);

                OT_DesignPanel.Children.Add(tb);
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;
                tb.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Gives _leaderTextBox a leader from the first to the second point the user picked and
        /// draws its arrow.
        /// </summary>
        private void StartLeader()
        {
            ProjectOutput.Instance.OutputStatus = string.Empty;
            try
            {
                LeaderInformation leader = new LeaderInformation();
                leader.BasePoint = _leaderFirstPoint;
                leader.ArrowPoint = _leaderSecondPoint;
                leader.LeaderThickness = _LeaderThickness;
                leader.ArrowThickness = _LeaderArrowThickness;
                leader.ArrowXOffset = _ArrowXOffset;
                leader.ArrowYOffset = _ArrowYOffset;
                _leaderTextBox.Leader = leader;
                foreach (Path path in leader.Arrow)
                {
                    path.SetValue(Panel.ZIndexProperty, 9002);
                    OT_DesignPanel.Children.Add(path);
                }
            }
            catch { }
        }

        #endregion

        #region Label Placement

        /// <summary>
        /// Centres the label on the middle of the component's mate points, or on the middle of its
        /// outline when it has none.
        /// </summary>
        private void PositionTextToMateCenter(Component2D comp2d, QuavivanTextBox ptb)
        {
            List<Point> points = comp2d.MatePoints
                .Select(mp => GetRelativeMatePoint(OT_DesignPanel, comp2d, mp.Point))
                .Where(p => !(p.X == -1 && p.Y == -1))
                .ToList();

            Point center;
            if (points.Count > 0)
            {
                center = new Point(points.Average(p => p.X), points.Average(p => p.Y));
            }
            else
            {
                Rect bounds = GetComponentPanelBounds(comp2d);
                if (bounds.IsEmpty)
                    return;
                center = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            }

            UpdatePTBHorizAlignment(ptb, HorizontalAlignment.Center);
            ptb.MoveTo(center.X - ptb.ActualWidth / 2, center.Y - ptb.ActualHeight / 2);
        }

        /// <summary>
        /// Places the label just outside the component's outline: to the right of it for the
        /// component marked "RIGHT" (the furthest roof), below it otherwise. showBounds also draws
        /// the outline bounds (Dev).
        /// </summary>
        private void PositionTextOutsideComponent(Component2D comp2d, QuavivanTextBox ptb, bool showBounds)
        {
            Rect bounds = GetComponentPanelBounds(comp2d);
            if (bounds.IsEmpty)
                return;

            double gap = 5;
            Point location;
            if (comp2d.ExportDescription == "RIGHT")
            {
                UpdatePTBHorizAlignment(ptb, HorizontalAlignment.Left);
                location = new Point(bounds.Right + gap, bounds.Top + bounds.Height / 2 - ptb.ActualHeight / 2);
            }
            else
            {
                UpdatePTBHorizAlignment(ptb, HorizontalAlignment.Center);
                location = new Point(bounds.Left + bounds.Width / 2 - ptb.ActualWidth / 2, bounds.Bottom + gap);
            }
            ptb.MoveTo(location.X, location.Y);

            if (showBounds)
            {
                Path outlinePath = GetBoundingPathFromComponent2D(comp2d, "OUTLINE");
                Rect localBounds = VisualTreeHelper.GetDescendantBounds(outlinePath);
                Rectangle b = DrawRectangleInComp2D(localBounds.Width, localBounds.Height, Brushes.MediumTurquoise, comp2d);
                Canvas.SetLeft(b, localBounds.Left);
                Canvas.SetTop(b, localBounds.Top);
                (comp2d.Content as Canvas)?.Children.Add(b);
            }
        }

        /// <summary>
        /// The menu's single-label centring: the label goes to the middle of its component's mate
        /// points, as in PositionTextToComponentCenter.
        /// </summary>
        public void PositionTextToComponentCenter(QuavivanTextBox ptb)
        {
            if (ptb.DependentComponent == Guid.Empty)
                return;
            foreach (Canvas c in GetAllOutputCanvas(OT_DesignPanel))
            {
                Component2D comp2d = c.Children.OfType<Component2D>().FirstOrDefault(comp => comp.ID == ptb.DependentComponent);
                if (comp2d != null)
                {
                    PositionTextToMateCenter(comp2d, ptb);
                    return;
                }
            }
        }

        /// <summary>
        /// The component's outline in panel coordinates; Rect.Empty when it has no outline.
        /// </summary>
        private Rect GetComponentPanelBounds(Component2D comp2d)
        {
            Path outlinePath = GetBoundingPathFromComponent2D(comp2d, "OUTLINE");
            if (outlinePath == null)
                return Rect.Empty;
            Rect local = VisualTreeHelper.GetDescendantBounds(outlinePath);
            if (local.IsEmpty)
                return Rect.Empty;

            Rect bounds = Rect.Empty;
            foreach (Point corner in new[] { local.TopLeft, local.TopRight, local.BottomLeft, local.BottomRight })
            {
                Point p = GetRelativeMatePoint(OT_DesignPanel, comp2d, corner);
                if (!(p.X == -1 && p.Y == -1))
                    bounds.Union(p);
            }
            return bounds;
        }

        /// <summary>
        /// A point of the component in panel coordinates, truncated to whole units. (-1,-1) when
        /// it cannot be translated, or when it lands exactly on the panel origin.
        /// </summary>
        private Point GetRelativeMatePoint(PanelControl2D panel, Component2D comp2d, Point point)
        {
            try
            {
                Point translated = comp2d.TranslatePoint(point, panel);
                Point truncated = new Point(Math.Truncate(translated.X), Math.Truncate(translated.Y));
                if (truncated == new Point())
                    return new Point(-1, -1);
                return truncated;
            }
            catch
            {
                return new Point(-1, -1);
            }
        }

        /// <summary>
        /// The first path of the component's drawing whose Tag is the given name (e.g.
        /// "OUTLINE"), or null.
        /// </summary>
        private Path GetBoundingPathFromComponent2D(Component2D comp2d, string tag)
        {
            return (comp2d.Content as Canvas)?.Children.OfType<Path>()
                .FirstOrDefault(path => path.Tag != null && path.Tag.ToString().ToUpper() == tag.ToUpper());
        }

        /// <summary>
        /// The first label in the component's drawing, or null.
        /// </summary>
        private Label GetLabelFromComponent2D(Component2D comp2d)
        {
            return (comp2d.Content as Canvas)?.Children.OfType<Label>().FirstOrDefault();
        }

        /// <summary>
        /// A bounds rectangle for the component's drawing; the caller places and adds it.
        /// </summary>
        private Rectangle DrawRectangleInComp2D(double width, double height, Brush color, Component2D comp2d)
        {
            return new Rectangle
            {
                Width = width,
                Height = height,
                Stroke = color,
                StrokeThickness = 0.5,
                Fill = Brushes.Transparent,
                IsHitTestVisible = false,
                Tag = DevObjectTag
            };
        }

        /// <summary>
        /// Draws a crosshair of the given size centred on the point into the component's drawing.
        /// </summary>
        private void DrawCrosshairInComp2D(Point center, double size, Brush color, double thickness, Component2D comp2d)
        {
            Canvas canvas = comp2d.Content as Canvas;
            if (canvas == null)
                return;
            canvas.Children.Add(new Line { X1 = center.X - size / 2, Y1 = center.Y, X2 = center.X + size / 2, Y2 = center.Y, Stroke = color, StrokeThickness = thickness, IsHitTestVisible = false, Tag = DevObjectTag });
            canvas.Children.Add(new Line { X1 = center.X, Y1 = center.Y - size / 2, X2 = center.X, Y2 = center.Y + size / 2, Stroke = color, StrokeThickness = thickness, IsHitTestVisible = false, Tag = DevObjectTag });
        }

        /// <summary>
        /// Removes the bounds rectangles and/or crosshairs drawn into the components of the
        /// panel's output canvases.
        /// </summary>
        private void PurgeAllDevObjects(PanelControl2D panel, bool rectangles, bool crosshairs)
        {
            foreach (Canvas c in GetAllOutputCanvas(panel))
            {
                foreach (Component2D comp2d in c.Children.OfType<Component2D>())
                {
                    Canvas canvas = comp2d.Content as Canvas;
                    if (canvas == null)
                        continue;
                    List<UIElement> devObjects = canvas.Children.OfType<Shape>()
                        .Where(s => s.Tag as string == DevObjectTag && ((rectangles && s is Rectangle) || (crosshairs && s is Line)))
                        .Cast<UIElement>().ToList();
                    foreach (UIElement devObject in devObjects)
                        canvas.Children.Remove(devObject);
                }
            }
        }

        #endregion

        #region Markings

        /// <summary>
        /// Removes the markings (tagged "TEMP") of every component on the sheet, as
        /// ShowAllMarkingsAsync draws them, through the output window's RemoveAllMarkings.
        /// </summary>
        public async Task RemoveAllMarkingsAsync()
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    List<Component2D> components = new List<Component2D>();
                    if (_oType == OutputType.TOPVIEW || _oType == OutputType.TOPVIEWFOOTINGS)
                        components.AddRange((OT_DesignPanel.Children[0] as Canvas).Children.OfType<Component2D>());
                    else if (_oType == OutputType.SITEPLANFOOTINGS)
                        foreach (object con in OT_DesignPanel.Children.OfType<Canvas>())
                            components.AddRange((con as Canvas).Children.OfType<Component2D>());

                    OutputWindow outputWindow = Window.GetWindow(this) as OutputWindow;
                    outputWindow?.RemoveAllMarkings(OT_DesignPanel, components);
                    _MarkingsShown = false;
                });
            });
        }

        /// <summary>
        /// Sets the background of the footing letters whose Tag is the letter, ignoring case.
        /// </summary>
        private void HighlightLabels(string letter, Brush color)
        {
            foreach (Canvas c in GetAllOutputCanvas(OT_DesignPanel))
            {
                foreach (Component2D c2D in c.Children.OfType<Component2D>())
                {
                    Canvas mainCanvas = c2D.Content as Canvas;
                    if (mainCanvas == null)
                        continue;
                    foreach (Canvas childCanvas in mainCanvas.Children.OfType<Canvas>())
                    {
                        if (childCanvas.Tag == null || childCanvas.Tag.ToString().ToUpper() != "FOOTING_LABELS")
                            continue;
                        foreach (TextBlock textblock in childCanvas.Children.OfType<TextBlock>())
                        {
                            if (textblock.Tag != null && textblock.Tag.ToString().ToUpper() == letter.ToUpper())
                                textblock.Background = color;
                        }
                    }
                }
            }
        }

        private void FootingLetter_Tb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is TextBox tb && tb.Tag != null)
                HighlightLabels(tb.Tag.ToString(), Brushes.SkyBlue);
        }

        #endregion

        #region Sheet

        /// <summary>
        /// A new paper size keeps the print area's width and gives it that paper's proportions.
        /// </summary>
        private void PaperSizeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PaperSizeCb.SelectedIndex == -1)
                return;
            double ratio;
            switch ((PaperSizeCb.Items[PaperSizeCb.SelectedIndex] as ComboBoxItem).Tag.ToString())
            {
                case "Letter":
                    ratio = 665.0 / 454.0;
                    break;
                case "Legal":
                    ratio = 865.0 / 454.0;
                    break;
                case "Ledger":
                    ratio = 1090.0 / 654.0;
                    break;
                case "Arch D":
                    ratio = 2450.0 / 1508.0;
                    break;
                default:
                    return;
            }
            SelectionBorder.Height = Math.Round(SelectionBorder.Width / ratio, 0);
        }

        /// <summary>
        /// The lowest and highest design height of the components picked in
        /// LevelDisplayComponents; -1 each when none is on the sheet.
        /// </summary>
        private void GetHeightBounds()
        {
            List<int> heights = GetAllOutputCanvas(OT_DesignPanel)
                .SelectMany(c => c.Children.OfType<Component2D>())
                .Where(comp => _levelDisplayComponents.Contains(comp.ID))
                .Select(comp => comp.DesignHeight)
                .ToList();
            _lowerLevel = heights.Count > 0 ? heights.Min() : -1;
            _upperLevel = heights.Count > 0 ? heights.Max() : -1;
        }

        private void SetToolTips()
        {
            btnZoomIn.ToolTip = "Zoom In";
            btnZoomOut.ToolTip = "Zoom Out";
            btnZoomToPrintArea.ToolTip = "Zoom to Print Area";
            btnZoomToUIElements.ToolTip = "Zoom to Drawing";
            btnPanUp.ToolTip = "Pan Up";
            btnPanDown.ToolTip = "Pan Down";
            btnPanLeft.ToolTip = "Pan Left";
            btnPanRight.ToolTip = "Pan Right";
            btnTogglePrintArea.ToolTip = "Show/Hide Print Area";
            btnAutoSizePrintArea.ToolTip = "Fit Print Area to Drawing";
        }

        #endregion
    }
}
