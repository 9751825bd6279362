/*
 * Manages the leader-arrow settings of the site plan window and applies them to the leaders drawn
 * on the SitePlan2D canvas. Four sizes are held in fields: arrow length (_ArrowYOffset), arrow
 * width (_ArrowXOffset), arrow thickness and leader line thickness. They change in one of two
 * ways: through text boxes that ModifyLeader validates on Enter or focus loss, or through ±0.10
 * step buttons that also reshape the preview lines ArrowheadLine1, ArrowheadLine2 and ArrowLine.
 * Bulk buttons, after a Yes/No confirmation, either strip every leader from the canvas's
 * QuavivanTextBox children or rebuild each one with the current field values. A separate helper
 * unions the selected use zones with the viewport's ground-plane extents into one Path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the use zones of the chosen standard and a single Path whose geometry is the
        /// union of the viewport extents rectangle and every zone outline.
        /// </summary>
        private void CalculateMergedZones(DesignTab dt, out List<UseZone> allZones, out Path mergedZone)
        {
            // Both out values are assigned before the try block. If anything inside throws, the
            // caller still gets an empty list and an empty Path, or whatever was built up to the
            // failure, instead of unassigned outputs.
            allZones = new List<UseZone>();
            mergedZone = new Path();
            try
            {
                // The ProjectProperties flag picks which standard's zones are fetched: ASTM when
                // it is set, CSA otherwise. The two false arguments are passed unchanged in both
                // branches.
                if (ProjectProperties.Instance.ASTMUseZone) allZones = dt.DesignPanel.GetSelectUseZones("ASTM", false, false); 
                else allZones = dt.DesignPanel.GetSelectUseZones("CSA", false, false);
                // The 3D extents are flattened onto the X–Z plane and Y is dropped. For example,
                // extents located at (-10, 0, -5) with size (20, 4, 30) give a 2D rect at (-10,
                // -5) that is 20 wide and 30 tall.
                RectangleGeometry bounds = new RectangleGeometry(new Rect(dt._quavivanViewport3D.Extents.Location.X, dt._quavivanViewport3D.Extents.Location.Z, dt._quavivanViewport3D.Extents.Size.X, dt._quavivanViewport3D.Extents.Size.Z));

                // Unioning the fresh Path's geometry with the bounds seeds mergedZone, so every
                // zone added later is merged into at least the viewport rectangle.
                CombinedGeometry cb7 = new CombinedGeometry(GeometryCombineMode.Union, mergedZone.Data, bounds);
                mergedZone.Data = cb7;

                foreach (UseZone useZone in allZones)
                {
                    Rect bounds2 = useZone.Path.Data.Bounds;
                    // Each pass wraps the previous result in a new CombinedGeometry instead of
                    // flattening it. Three zones therefore produce a chain four unions deep, and
                    // the depth grows by one with every zone.
                    CombinedGeometry cb8 = new CombinedGeometry(GeometryCombineMode.Union, mergedZone.Data, useZone.Path.Data);
                    mergedZone.Data = cb8;
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }

        #region SitePlan Modification
        #region Private Methods
        /// <summary>
        /// Re-reads all four leader text boxes whenever any one of them is committed. Each value is
        /// accepted only if it parses and lies inside its inclusive min/max range; otherwise the
        /// box is rewritten from the field's current value. The preview lines are not touched here.
        /// </summary>
        private void ModifyLeader()
        {
            // Validate and trim the input to 2 decimal places
            try
            {
                if (Convert.ToDouble(LeaderArrowLength.Text) >= _Min_LeaderArrowLength && 
                    Convert.ToDouble(LeaderArrowLength.Text) <= _Max_LeaderArrowLength)
                {
                    // The stored value is rounded to two decimals, but the text box keeps what was
                    // typed. Entering 1.237 stores 1.24 while the box still shows 1.237.
                    _ArrowYOffset = Math.Round(Convert.ToDouble(LeaderArrowLength.Text), 2);
                }
                else
                {
                    // An out-of-range entry is discarded, and the box reverts to the last accepted
                    // value so the display matches the field.
                    LeaderArrowLength.Text = _ArrowYOffset.ToString();
                }
            }
            catch
            {
                // Parse or overflow failures revert the box the same way, so the field never takes
                // an invalid value.
                LeaderArrowLength.Text = _ArrowYOffset.ToString();
            }
            // Width follows the same parse, check, round and revert pattern, stored in
            // _ArrowXOffset with its own limits.
            try
            {
                if (Convert.ToDouble(LeaderArrowWidth.Text) >= _Min_LeaderArrowWidth && 
                    Convert.ToDouble(LeaderArrowWidth.Text) <= _Max_LeaderArrowWidth)
                {
                    _ArrowXOffset = Math.Round(Convert.ToDouble(LeaderArrowWidth.Text), 2);
                }
                else
                {
                    LeaderArrowWidth.Text = _ArrowXOffset.ToString();
                }
            }
            catch
            {
                LeaderArrowWidth.Text = _ArrowXOffset.ToString();
            }
            // Arrow stroke thickness uses the same pattern against the
            // _Min_/_Max_LeaderArrowThickness bounds.
            try
            {
                if (Convert.ToDouble(LeaderArrowThickness.Text) >= _Min_LeaderArrowThickness && 
                    Convert.ToDouble(LeaderArrowThickness.Text) <= _Max_LeaderArrowThickness)
                {
                    _LeaderArrowThickness = Math.Round(Convert.ToDouble(LeaderArrowThickness.Text), 2);
                }
                else
                {
                    LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
                }
            }
            catch
            {
                LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
            }
            // Leader line thickness is the last of the four checks and is independent of the
            // others. A bad value here does not undo values accepted above.
            try
            {
                if (Convert.ToDouble(LeaderThickness.Text) >= _Min_LeaderThickness && 
                    Convert.ToDouble(LeaderThickness.Text) <= _Max_LeaderThickness)
                {
                    _LeaderThickness = Math.Round(Convert.ToDouble(LeaderThickness.Text), 2);
                }
                else
                {
                    LeaderThickness.Text = _LeaderThickness.ToString();
                }
            }
            catch
            {
                LeaderThickness.Text = _LeaderThickness.ToString();
            }
        }
        #endregion
        #region Window Events
        /// <summary>
        /// Commits only on Enter; other keys pass through untouched. The tooltip is set after
        /// ModifyLeader so it shows the accepted value or the reverted text.
        /// </summary>
        private void LeaderArrowLength_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    ModifyLeader();
                    LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Leaving the box commits the value just as Enter does, so an edit is never left
        /// unvalidated when focus moves elsewhere.
        /// </summary>
        private void LeaderArrowLength_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifyLeader();
                LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Enter in the width box runs the same full four-box validation, then refreshes only the
        /// width tooltip.
        /// </summary>
        private void LeaderArrowWidth_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    ModifyLeader();
                    LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Focus loss on the width box validates all four boxes but updates only the width tooltip.
        /// </summary>
        private void LeaderArrowWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifyLeader();
                LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Enter in the arrow thickness box commits all pending edits and refreshes its own
        /// tooltip.
        /// </summary>
        private void LeaderArrowThickness_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    ModifyLeader();
                    LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Focus loss on the arrow thickness box commits all four values the same way.
        /// </summary>
        private void LeaderArrowThickness_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifyLeader();
                LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Enter in the leader thickness box commits all pending edits and refreshes its own
        /// tooltip.
        /// </summary>
        private void LeaderThickness_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    ModifyLeader();
                    LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Focus loss on the leader thickness box commits all four values the same way.
        /// </summary>
        private void LeaderThickness_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifyLeader();
                LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Removes every leader's arrow paths from the canvas and gives each affected text box an
        /// empty LeaderInformation, but only after the user confirms.
        /// </summary>
        private void btnClearAllLeaders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The count is only used as a gate for showing the confirmation, so no prompt
                // appears when no text box has a leader.
                int Count = 0;
                foreach (UIElement element in SitePlan2D.Children)
                {
                    if (element is QuavivanTextBox)
                    {
                        QuavivanTextBox ptb = element as QuavivanTextBox;
                        try
                        {
                            // The leader must be non-null and have an Arrow collection before it
                            // counts.
                            if (ptb.Leader != new LeaderInformation() && ptb.Leader != null && ptb.Leader.Arrow != null) Count++;
                        }
                        catch
                        {
                            // An exception while inspecting one box zeroes the tally so far. Later
                            // boxes can still raise it above zero.
                            Count = 0;
                        }
                    }
                }
                if (Count > 0)
                {
                    // Create a super top level to the messagebox shows the message above all other windows
                    System.Windows.Window SuperTopLevel = new System.Windows.Window()
                    {
                        Width = 0,
                        Height = 0,
                        WindowStyle = WindowStyle.None,
                        ShowInTaskbar = false,
                        Topmost = true,
                        Visibility = System.Windows.Visibility.Hidden
                    };
                    SuperTopLevel.Show();
                    MessageBoxResult Result = System.Windows.MessageBox.Show(SuperTopLevel, "Are you sure you want to clear all leader arrows?", "Clear all Leader Arrows", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    // The helper owner window is closed straight after the answer, so it never
                    // outlives the dialog.
                    SuperTopLevel.Close();
                    if (Result == MessageBoxResult.Yes)
                    {
                        // Paths are gathered first and removed afterward because removing from
                        // SitePlan2D.Children while the foreach enumerates it would throw.
                        List<Path> ToBeRemoved = new List<Path>();
                        foreach (UIElement element in SitePlan2D.Children)
                        {
                            if (element is QuavivanTextBox)
                            {
                                QuavivanTextBox ptb = element as QuavivanTextBox;
                                if (ptb.Leader != new LeaderInformation() && ptb.Leader != null && ptb.Leader.Arrow != null)
                                {
                                    foreach (Path path in ptb.Leader.Arrow)
                                    {
                                        {
                                            ToBeRemoved.Add(path);
                                        }
                                    }
                                    // The leader is replaced with a fresh object rather than
                                    // cleared in place, so the text box no longer refers to the
                                    // removed paths.
                                    ptb.Leader = new LeaderInformation();
                                }
                            }
                        }
                        foreach (Path path in ToBeRemoved)
                        {
                            SitePlan2D.Children.Remove(path);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Restores all four sizes to their defaults and rewrites each text box and tooltip from
        /// the restored field, so display and state match again.
        /// </summary>
        private void btnResetLeaders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _ArrowYOffset = _Default_ArrowYOffset;
                LeaderArrowLength.Text = _ArrowYOffset.ToString();
                LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
                _ArrowXOffset = _Default_ArrowXOffset;
                LeaderArrowWidth.Text = _ArrowXOffset.ToString();
                LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
                _LeaderArrowThickness = _Default_LeaderArrowThickness;
                LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
                LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
                _LeaderThickness = _Default_LeaderThickness;
                LeaderThickness.Text = _LeaderThickness.ToString();
                LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
                // The preview arrow is returned to fixed coordinates. The arrowhead ends sit at
                // (3, 12) and (-3, 12), mirror images about x = 0, which the width buttons
                // preserve by moving X2 in opposite directions. These numbers are set directly and
                // are not derived from the default fields.
                ArrowheadLine1.X2 = 3.0;
                ArrowheadLine1.Y2 = 12.0;
                ArrowheadLine2.X2 = -3.0;
                ArrowheadLine2.Y2 = 12.0;
                ArrowheadLine1.StrokeThickness = 1.0;
                ArrowheadLine2.StrokeThickness = 1.0;
                ArrowLine.StrokeThickness = 0.7;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Re-applies the current four sizes to every existing leader, then swaps each leader's old
        /// arrow paths on the canvas for those of a rebuilt LeaderInformation.
        /// </summary>
        private void btnSetLeaders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Count = 0;
                foreach (UIElement element in SitePlan2D.Children)
                {
                    if (element is QuavivanTextBox)
                    {
                        QuavivanTextBox ptb = element as QuavivanTextBox;
                        try
                        {
                            if (ptb.Leader != new LeaderInformation() && ptb.Leader != null && ptb.Leader.Arrow != null) Count++;
                        }
                        catch
                        {
                            Count = 0;
                        }
                    }
                }
                if (Count > 0)
                {
                    // Create a super top level to the messagebox shows the message above all other windows
                    System.Windows.Window SuperTopLevel = new System.Windows.Window()
                    {
                        Width = 0,
                        Height = 0,
                        WindowStyle = WindowStyle.None,
                        ShowInTaskbar = false,
                        Topmost = true,
                        Visibility = System.Windows.Visibility.Hidden
                    };
                    SuperTopLevel.Show();
                    MessageBoxResult Result = System.Windows.MessageBox.Show(SuperTopLevel, "Are you sure you want to set all leader arrows?", "Set Leader Arrows to current Size", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    SuperTopLevel.Close();
                    if (Result == MessageBoxResult.Yes)
                    {
                        List<Path> ToBeRemoved = new List<Path>();
                        List<LeaderInformation> ToBeAdd = new List<LeaderInformation>();
                        foreach (UIElement element in SitePlan2D.Children)
                        {
                            if (element is QuavivanTextBox)
                            {
                                QuavivanTextBox ptb = element as QuavivanTextBox;
                                // The null check comes before any member access here, so a box
                                // without a leader is skipped rather than throwing.
                                if (ptb.Leader != null && ptb.Leader != new LeaderInformation() && ptb.Leader.Arrow != null)
                                {
                                    // The sizes are written into the old leader first, so the copy
                                    // below picks up the current settings together with the old
                                    // base and arrow points.
                                    ptb.Leader.ArrowYOffset = _ArrowYOffset;
                                    ptb.Leader.ArrowXOffset = _ArrowXOffset;
                                    ptb.Leader.ArrowThickness = _LeaderArrowThickness;
                                    ptb.Leader.LeaderThickness = _LeaderThickness;
                                    foreach (Path path in ptb.Leader.Arrow)
                                    {
                                        ToBeRemoved.Add(path);
                                    }
                                    // A new LeaderInformation carries the same two anchor points
                                    // and the four updated sizes. Its Arrow paths are the ones put
                                    // on the canvas, while the old object's paths are queued for
                                    // removal.
                                    LeaderInformation li = new LeaderInformation();
                                    li.BasePoint = ptb.Leader.BasePoint;
                                    li.ArrowPoint = ptb.Leader.ArrowPoint;
                                    li.LeaderThickness = ptb.Leader.LeaderThickness;
                                    li.ArrowThickness = ptb.Leader.ArrowThickness;
                                    li.ArrowXOffset = ptb.Leader.ArrowXOffset;
                                    li.ArrowYOffset = ptb.Leader.ArrowYOffset;
                                    ptb.Leader = li;
                                    ToBeAdd.Add(li);
                                }
                            }
                        }
                        // Removal and addition both wait until enumeration of Children has
                        // finished. The old paths go first, so at no point are both old and new
                        // arrows on the canvas together.
                        foreach (Path path in ToBeRemoved)
                        {
                            SitePlan2D.Children.Remove(path);
                        }
                        foreach (LeaderInformation li in ToBeAdd)
                        {
                            foreach (Path path in li.Arrow)
                            {
                                // Every new arrow path gets the same fixed z-index before it joins
                                // the canvas, which sets its stacking against other children.
                                path.SetValue(System.Windows.Controls.Panel.ZIndexProperty, 9002);
                                SitePlan2D.Children.Add(path);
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
        /// <summary>
        /// Steps arrow length by 0.10 and lengthens both preview arrowhead lines by the same amount
        /// along Y.
        /// </summary>
        private void btnIncreaseLeaderArrowLength_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The step is taken only if the result stays within the maximum; the value is not
                // clamped. With a maximum of 5 and a current value of 4.95, 5.05 fails the check
                // and the length stays at 4.95.
                if (_ArrowYOffset + 0.10 <= _Max_LeaderArrowLength)
                {
                    _ArrowYOffset += 0.10;
                    ArrowheadLine1.Y2 += 0.10;
                    ArrowheadLine2.Y2 += 0.10;
                }
                // The box is rewritten even when no step happened, which replaces any typed but
                // uncommitted text with the field value.
                LeaderArrowLength.Text = _ArrowYOffset.ToString();
                LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// The minimum is also checked before stepping, so a value within 0.10 of the minimum stays
        /// where it is.
        /// </summary>
        private void btnDecreaseLeaderArrowLength_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_ArrowYOffset - 0.10 >= _Min_LeaderArrowLength)
                {
                    _ArrowYOffset -= 0.10;
                    ArrowheadLine1.Y2 -= 0.10;
                    ArrowheadLine2.Y2 -= 0.10;
                }
                LeaderArrowLength.Text = _ArrowYOffset.ToString();
                LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Widening moves ArrowheadLine1.X2 outward by 0.10 and ArrowheadLine2.X2 the other way,
        /// keeping the two arrowhead lines symmetric about x = 0.
        /// </summary>
        private void btnIncreaseLeaderArrowWidth_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_ArrowXOffset + 0.10 <= _Max_LeaderArrowWidth)
                {
                    _ArrowXOffset += 0.10;
                    ArrowheadLine1.X2 += 0.10;
                    ArrowheadLine2.X2 -= 0.10;
                }
                LeaderArrowWidth.Text = _ArrowXOffset.ToString();
                LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Narrowing reverses both X2 moves, so from the reset position (±3) one step gives ±2.9.
        /// </summary>
        private void btnDecreaseLeaderArrowWidth_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_ArrowXOffset - 0.10 >= _Min_LeaderArrowWidth)
                {
                    _ArrowXOffset -= 0.10;
                    ArrowheadLine1.X2 -= 0.10;
                    ArrowheadLine2.X2 += 0.10;
                }
                LeaderArrowWidth.Text = _ArrowXOffset.ToString();
                LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Arrow thickness changes the stroke of both arrowhead lines together, so they always
        /// match.
        /// </summary>
        private void btnIncreaseLeaderArrowThickness_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_LeaderArrowThickness + 0.10 <= _Max_LeaderArrowThickness)
                {
                    _LeaderArrowThickness += 0.10;
                    ArrowheadLine1.StrokeThickness += 0.10;
                    ArrowheadLine2.StrokeThickness += 0.10;
                }
                LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
                LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Decrease is refused when it would go below the minimum, and the stroke is left unchanged
        /// in that case.
        /// </summary>
        private void btnDecreaseLeaderArrowThickness_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_LeaderArrowThickness - 0.10 >= _Min_LeaderArrowThickness)
                {
                    _LeaderArrowThickness -= 0.10;
                    ArrowheadLine1.StrokeThickness -= 0.10;
                    ArrowheadLine2.StrokeThickness -= 0.10;
                }
                LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
                LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Leader thickness affects only ArrowLine's stroke; the arrowhead strokes are governed by
        /// the arrow thickness buttons.
        /// </summary>
        private void btnIncreaseLeaderThickness_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_LeaderThickness + 0.10 <= _Max_LeaderThickness)
                {
                    _LeaderThickness += 0.10;
                    ArrowLine.StrokeThickness += 0.10;
                }
                LeaderThickness.Text = _LeaderThickness.ToString();
                LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Decrease mirrors the increase: the field and ArrowLine's stroke move together, and the
        /// box is refreshed afterward.
        /// </summary>
        private void btnDecreaseLeaderThickness_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_LeaderThickness - 0.10 >= _Min_LeaderThickness)
                {
                    _LeaderThickness -= 0.10;
                    ArrowLine.StrokeThickness -= 0.10;
                }
                LeaderThickness.Text = _LeaderThickness.ToString();
                LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
