using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using StringHelpers;
using System.Printing;
using HelixToolkit.Wpf;
using KnowledgeBase.Components;
using KnowledgeBase.Management;
using PlayDesigner.UI.Designer;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D
    {
        /// <summary>
        /// This Function gets the structures in 2D space and the components placed inside each of them.
        /// </summary>
        private Dictionary<PlayDesigner.Data_Structures.Component2D, List<PlayDesigner.Data_Structures.Component2D>> GetComponent2DFromStructures()
        {
            Dictionary<PlayDesigner.Data_Structures.Component2D, List<PlayDesigner.Data_Structures.Component2D>> retval = new Dictionary<PlayDesigner.Data_Structures.Component2D, List<PlayDesigner.Data_Structures.Component2D>>();

            foreach (UIElement child in SitePlan2D.Children)
            {
                // Only structures whose content is a non-empty Canvas are scanned. A structure
                // that holds only components with an empty or "---" FileName never becomes a key,
                // so callers get no entry rather than an empty list.
                if (child is Data_Structures.Component2D &&
                    (child as Data_Structures.Component2D).Content is Canvas &&
                    ((child as Data_Structures.Component2D).Content as Canvas).Children.Count > 0)
                {
                    Data_Structures.Component2D componentParent = (child as Data_Structures.Component2D);
                    Canvas tempCanvas3D = componentParent.Content as Canvas;
                    foreach (object thingy in tempCanvas3D.Children)
                    {
                        if (thingy is Data_Structures.Component2D)
                        {
                            Data_Structures.Component2D component2D = (thingy as Data_Structures.Component2D);

                            //if the component is not an empty string or placeholder, then 
                            if (component2D.FileName != string.Empty && component2D.FileName != "---")
                            {
                                //if the component is not already in our collection, add the component to the master list
                                if (!retval.ContainsKey(componentParent))
                                    retval.Add(componentParent, new List<PlayDesigner.Data_Structures.Component2D>(new PlayDesigner.Data_Structures.Component2D[] { component2D }));
                                else //else if the list contains the component, add it to the collection of components for that one 2D component - this matters when multiple have the same 2D
                                {
                                    // Each list keeps the child order of the structure's canvas.
                                    retval[componentParent].Add(component2D);
                                }
                            }
                        }
                    }
                }
            }
   

            return retval;
        }

        /// <summary>
        /// Get the current mouse position with rotate and other transformations included
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="Structure2D"></param>
        /// <returns></returns>
        private Point GetPointRelativeToSitePlan2D(Point pt, Data_Structures.Component2D Structure2D)
        {
            // TranslatePoint applies the structure's render and layout transforms, so a point
            // clicked inside a rotated structure lands in SitePlan2D coordinates.
            Point p = Structure2D.TranslatePoint(pt, SitePlan2D);
            // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            return new Point(Math.Round(p.X,0), Math.Round(p.Y,0));
        }

        private void Update2DTelemetry(double X, double Y)
        {
            // Tag keeps the unrounded coordinate while Content shows the rounded one. Code that
            // reads Tag gets the full precision.
            XPos.Tag = X;
            XPos.Content = Math.Round(X,0);
            YPos.Tag = Y;
            YPos.Content = Math.Round(Y,0);
            ZoomAmt.Content = Math.Round(CurrentZoomFactor,3);
        }


        public void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                //if the site plan is showing, do a zoom calc. Otherwise defer the mousewheel event to the 
                // the SitePlanViewport3D class, which will do the appropriate calculation for zoom.
                if (SitePlan2DScroller.Visibility == Visibility.Visible)
                {
                    // Integer division turns any nonzero Delta into exactly 1 or -1, so only the
                    // wheel direction matters and never the notch size. A Delta of 0 throws
                    // DivideByZeroException, which ends in the empty catch and leaves the zoom
                    // unchanged.
                    double zoomScale = (e.Delta / Math.Abs(e.Delta)) == 1 ? ZoomFactor : 1 / ZoomFactor;
                    Zoom(zoomScale, e);
                }
                else if (SitePlan3DHostingGrid.Visibility == Visibility.Visible)
                {
                    // Holding left shift turns the wheel into camera rotation of 5 degrees per
                    // event in place of zoom. How far the wheel turned does not change the angle.
                    if (LeftShiftButtonPressed)
                    {
                        if (e.Delta > 0)
                        {
                           SitePlanViewport3D.RotateCameraByDegrees(5);
                        }
                        else
                        {
                            SitePlanViewport3D.RotateCameraByDegrees(-5);
                        }
                    }
                    else
                    {
                        // Both directions scale by the factor or its reciprocal, so a notch
                        // forward followed by a notch back returns CameraDistance to where it
                        // started.
                        double zoomScale = 1;
                        if ((e.Delta / Math.Abs(e.Delta)) == 1)
                        {
                            zoomScale = _zoomFactor3D;

                            //if we are in an orthographic camera, tweak the zoom on the camera width as well
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
                                SitePlanViewport3D.CameraWidth -= 10;
                        }
                        else
                        {
                            zoomScale = 1 / _zoomFactor3D;

                            //if we are in an orthographic camera, tweak the zoom on the camera width as well
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
                                SitePlanViewport3D.CameraWidth += 10;
                        }
                        // The distance scales by a factor, not a fixed step. With a factor of 0.9,
                        // one notch forward takes 100 to 90 and one notch back takes 90 to 100.
                        // For an orthographic camera the width also moves by 10 per notch, in the
                        // opposite direction to the wheel.
                        SitePlanViewport3D.CameraDistance *= zoomScale;
                    }
                }
            }
            catch { }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void SitePlanViewport3D_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double zoomScale = 1;
            // Same direction test as in Window_MouseWheel, but with no try block here. A zero
            // Delta throws out of this handler.
            if ((e.Delta / Math.Abs(e.Delta)) == 1)
            {
                zoomScale = _zoomFactor3D;

                //if we are in an orthographic camera, tweak the zoom on the camera width as well
                if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
                    SitePlanViewport3D.CameraWidth -= 10;
            }
            else
            {
                zoomScale = 1 / _zoomFactor3D;

                //if we are in an orthographic camera, tweak the zoom on the camera width as well
                if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
                    SitePlanViewport3D.CameraWidth += 10;
            }
            SitePlanViewport3D.CameraDistance *= zoomScale;
        }

        private void PassthroughLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //if we're in 3D, let the 3D viewport have all the mousedown's
            if ((ModeSwitch2D.IsChecked == false &&
                ModeSwitch3D.IsChecked == false))
            {
                SitePlanViewport3D.MouseDown(e);
            }
            else //let us see if we need to apply a leader on the 2d structure selected
            {
                foreach (object o in SitePlan2D.Children)
                {
                    if (o is Data_Structures.Component2D)
                    {
                        Data_Structures.Component2D tempData_Structure = (o as Data_Structures.Component2D);
                        // Only the first structure under the mouse is toggled, because both
                        // branches break out of the loop.
                        if( tempData_Structure.Content is Canvas &&
                           (tempData_Structure.Content as Canvas).IsMouseOver &&
                           (tempData_Structure.Content as Canvas).Children.Count > 0) //specific to 2D site plan structures with more than 1 child (a polyline)
                        {
                            Canvas tempCanvas = tempData_Structure.Content as Canvas;

                            /* If the structure is not selected, then apply a glow effect on the structure. Whether it is transparent, opaque, etc does not matter
                             * because we have alleviated the drawing order problem where the glow effect is underneath a transparent object.
                             */ 
                            if (tempCanvas.Effect == null)
                            {
                                tempCanvas.Effect = _GlowEffect;
                                tempCanvas.Background = Brushes.Transparent;
                                break;
                            }
                            else
                            {
                                tempCanvas.Effect = null;
                                tempCanvas.Background = Brushes.Transparent;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // This runs for every non-structure child reached before a hit, so it may
                        // run several times in one click, or for every such child when no
                        // structure is under the mouse.
                        UnSelectAllDrawingCanvasItems();
                    }
                     
                }
            }
        }

        /// <summary>
        /// This toggles whether textboxes or quavivantextboxes (leaders) can accept data.
        /// </summary>
        /// <param name="isenabled"></param>
        /// <param name="collection"></param>
        private void ToggleTextBoxEnable(bool isenabled, System.Windows.Controls.UIElementCollection collection, bool makeTransparent)
        {
            foreach (UIElement child in collection)
            {
                if (child is TextBox || child is QuavivanTextBox)
                {
                    (child as TextBox).IsHitTestVisible = isenabled;
                    // IsHitTestVisible set to false stops the box from taking mouse input but
                    // leaves its text drawn.
                    if (!isenabled) //put this in to prevent the refresh from making the rendering transparent.
                    {
                        (child as TextBox).Foreground = Brushes.Black;
                    }

                    if (makeTransparent)
                    {
                        (child as TextBox).Foreground = Brushes.Black;
                    }
                    else
                    {
                        (child as TextBox).Foreground = Brushes.Black;
                    }
                }
            }
        }

        #region TEXT

        /// <summary>
        /// Start the text box
        /// </summary>
        private void StartText()
        {
            try
            {
                TextBox tempTextBox = new TextBox();
                // Position and size come from _textBorder, so that border must already be placed
                // on a Canvas before this runs.
                tempTextBox.SetValue(Canvas.TopProperty, _textBorder.GetValue(Canvas.TopProperty));
                tempTextBox.SetValue(Canvas.LeftProperty, _textBorder.GetValue(Canvas.LeftProperty));
                tempTextBox.Height = _textBorder.Height;
                tempTextBox.Width = _textBorder.Width;
                tempTextBox.BorderThickness = new Thickness(0.5);
                tempTextBox.BorderBrush = new SolidColorBrush(Colors.SkyBlue);

                tempTextBox.TextWrapping = TextWrapping.Wrap;
                tempTextBox.Background = Brushes.Transparent;
                // A ZIndex of 9999 keeps the box above leader paths at 9002, so typed text is not
                // covered by arrows.
                tempTextBox.SetValue(Panel.ZIndexProperty, 9999);
                tempTextBox.LostFocus += new RoutedEventHandler(tb_LostFocus);
                tempTextBox.FontFamily = new FontFamily("Arial");
                tempTextBox.FontSize = _currentFontSize;
                tempTextBox.AcceptsReturn = true;
                tempTextBox.AcceptsTab = true;

                //build the textbox context menu
                if (tempTextBox.ContextMenu == null)
                    tempTextBox.ContextMenu = new ContextMenu();
                CreateTextBoxContextMenu(tempTextBox);
                SitePlan2D.Children.Add(tempTextBox);

                // The click points go back to the origin, so the next text box starts from a fresh
                // pair of points.
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);

                ProjectOutput.Instance.OutputStatus = String.Empty;

                // Focus comes after the box is added to SitePlan2D, since an element outside the
                // visual tree cannot take keyboard focus.
                tempTextBox.Focus();
            }
            catch { }
        }

        #endregion

        #region LEADER

        /// <summary>
        /// This creates the leader item and puts it on the site plan 2d.
        /// </summary>
        private void StartLeader()
        {
            // The status is cleared before the try, so it is empty even when building the leader
            // fails.
            ProjectOutput.Instance.OutputStatus = String.Empty;
            try
            {
                LeaderInformation li = new LeaderInformation();
                li.BasePoint = _leaderFirstPoint;
                li.ArrowPoint = _leaderSecondPoint;
                li.LeaderThickness = _LeaderThickness;
                li.ArrowThickness = _LeaderArrowThickness;
                li.ArrowXOffset = _ArrowXOffset;
                li.ArrowYOffset = _ArrowYOffset;

                // The leader is attached to the text box before its paths are drawn. If drawing
                // throws, the box still holds the leader.
                _leaderTextBox.Leader = li;

                //now that the click points have been defined, draw the leaders on the 2d.
                foreach (Path path in li.Arrow)
                {
                    // 9002 places the arrow paths above ordinary plan content but below text boxes
                    // at 9999.
                    path.SetValue(Canvas.ZIndexProperty, 9002);
                    SitePlan2D.Children.Add(path);
                }

            }
            catch { }
        }

        #endregion

        private void MainGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


    }
}
