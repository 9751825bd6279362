/*
 * Drag-and-drop from the color DataGrid, plus color filtering for the palette when a library list
 * item is released. A left press over the grid records _startPoint, and a later move past the
 * system drag distance starts a drag whose payload is the PlaygroundColor under the current cell.
 * Pressing a list item sets isDrag, which stops grid drags, and releasing it rebuilds the canvas
 * color list for the item's part under the plan's compliance standard. _startPoint and
 * draggingGrid are also used by the tree and row-header drag handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Collections.Generic;
using PlayDesigner.Designer;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem
    {
        #region Draw From List Methods
        private void UpdateDataGrid_Components()
        {
        }

        private void DataGrid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // GetPosition(null) gives the point relative to the window root, the same frame the
            // move handler compares against.
            _startPoint = e.GetPosition(null);

            // The outer Invoke runs synchronously on the UI thread. The inner empty call at
            // ContextIdle priority makes the dispatcher run its queued work of higher priority
            // before this handler returns.
            Dispatcher.Invoke(delegate
            {
                this.Dispatcher.Invoke(delegate { }, DispatcherPriority.ContextIdle);
            });
        }

        /// <summary>
        /// When the mouse is moved after left-down over a DataGrid item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void DataGrid_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // draggingGrid alternates while the button stays down: a move that passes this test
            // sets it (unless isDrag is set), and the next move fails the test and clears it in
            // the else branch.
            if (e.LeftButton == MouseButtonState.Pressed && draggingGrid == false)
            {
                if (!isDrag)
                    draggingGrid = true;

                Vector diff = _startPoint - e.GetPosition(null);

                // No drag starts once isDrag is true, which a list item press sets. Otherwise, a
                // movement beyond either the horizontal or the vertical system minimum drag
                // distance starts the drag.
                if (!isDrag && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    DataGrid dg = sender as DataGrid;
                    PlaygroundColor fill;

                    DataGridObject row = dg.SelectedItem as DataGridObject;
                    if (row != null)
                    {
                        // The column header text of the current cell chooses the payload: Name
                        // looks the color up by the button's text, while each of the other five
                        // headers takes the matching color property of the row.
                        String s = dg.CurrentCell.Column.Header as String;

                        if (s.Equals("Name"))
                        {
                            Button btn = dg.CurrentCell.Column.GetCellContent(row) as Button;

                            if (design.playDoc == null || design.playDoc.Colors == null)
                            {
                                return;
                            }

                            // Only the first color whose Colorname equals the button text is used.
                            fill = design.playDoc.Colors.Where(c => c.Colorname == btn.Content.ToString()).FirstOrDefault();

                            DataObject dragData = new DataObject();

                            dragData.SetData(PlaygroundHelpers.COLOR_TREE_DRAG_FORMAT, fill);
                            // DoDragDrop blocks until the drop ends, allows only the Move effect,
                            // and carries the color under COLOR_TREE_DRAG_FORMAT for drop targets
                            // that read that format.
                            DragDrop.DoDragDrop(sender as DataGrid, dragData, DragDropEffects.Move);
                        }
                        else if (s.Equals("Purchasable"))
                        {
                            if (row.PurchasableColor != null)
                            {
                                DataObject dragData = new DataObject();

                                dragData.SetData(PlaygroundHelpers.COLOR_TREE_DRAG_FORMAT, row.PurchasableColor);
                                DragDrop.DoDragDrop(sender as DataGrid, dragData, DragDropEffects.Move);
                            }
                            else
                                return;
                        }
                        else if (s.Equals("Engraved"))
                        {
                            if (row.EngravedColor != null)
                            {
                                DataObject dragData = new DataObject();

                                dragData.SetData(PlaygroundHelpers.COLOR_TREE_DRAG_FORMAT, row.EngravedColor);
                                DragDrop.DoDragDrop(sender as DataGrid, dragData, DragDropEffects.Move);
                            }
                            else
                                return;
                        }
                        else if (s.Equals("Embossed"))
                        {
                            if (row.EmbossedColor != null)
                            {
                                DataObject dragData = new DataObject();

                                dragData.SetData(PlaygroundHelpers.COLOR_TREE_DRAG_FORMAT, row.EmbossedColor);
                                DragDrop.DoDragDrop(sender as DataGrid, dragData, DragDropEffects.Move);
                            }
                            else
                                return;
                        }
                        else if (s.Equals("Default"))
                        {
                            if (row.DefaultColor != null)
                            {
                                DataObject dragData = new DataObject();

                                dragData.SetData(PlaygroundHelpers.COLOR_TREE_DRAG_FORMAT, row.DefaultColor);
                                DragDrop.DoDragDrop(sender as DataGrid, dragData, DragDropEffects.Move);
                            }
                            else
                                return;
                        }
                        else if (s.Equals("Extra"))
                        {
                            if (row.ExtraColor != null)
                            {
                                DataObject dragData = new DataObject();

                                dragData.SetData(PlaygroundHelpers.COLOR_TREE_DRAG_FORMAT, row.ExtraColor);
                                DragDrop.DoDragDrop(sender as DataGrid, dragData, DragDropEffects.Move);
                            }
                            else
                                return;
                        }

                        // Marking the event handled after a drag keeps the grid from treating the
                        // same move as its own selection drag; an empty color cell returns earlier
                        // and leaves the event unhandled.
                        e.Handled = true;
                    }
                }
            }
            else
            {
                draggingGrid = false;
            }
        }

        // Its not ideal that I wrote this twice, but this mouse click/release works like this:
        // (Mouse Left Button) Down >> Grid Preview Down >> List Up >> Grid Preview Up >> (Mouse Left Button) Up
        // Grid >> List >> Global Mouse
        // ^ This is the cascading order

        private void ListBoxItem_MouseUp(object sender, RoutedEventArgs e)
        {
            var item = sender as ListBoxItem;
            var binder = item.DataContext as Designer.DataGridObject;
            // IsChecked is set back to true here after ListBoxItem_PreviewMouseDown cleared it on
            // the press.
            UIViewModel.IsChecked = true;

            foreach (Designer.PlaygroundColor pc in LibraryImageDragListBox.Items)
            {
                // The is pattern tests for exact, case-sensitive equality; if several entries
                // match, the last one's part number stays in the text box.
                if (pc.Colorname is "Select All*")
                {
                    SelectedComponentPNTb.Text = pc.Part.tbPartNumber.Text;
                }
            }

            // Every palette thumb loses its highlight border first, and ItemsSource is cleared, so
            // when neither compliance case below applies the canvas shows no colors.
            foreach (Thumb t in canvasColors.Children)
            {
                t.BorderThickness = new Thickness(0);
                t.BorderBrush = Brushes.Transparent;
            }
            designCanvas.ItemsSource = null;

            // special case when looking at a covered deck component
            if (design.playDoc.Plan.ComplianceStandard == ScenePlan.ComplianceStandard.IBC_ACC_METAL1 && CheckIfMetalDeck(binder.Part))
            {
                // ToList snapshots the color data now, while the Where filter stays deferred and
                // runs when the canvas enumerates it. For metal plans with a metal deck part, only
                // colors accepted by IsMetalDeck for the provided state are listed.
                designCanvas.ItemsSource = design.playDoc.Colors.Data.ToList().Where(c => PlaygroundColor.IsMetalDeck(c, design.playDoc.ProvidedState));

                foreach (Thumb t in canvasColors.Children)
                {
                    // Thumbs with a background luminance under 60 get white text and border, and
                    // the others get black, so labels stay readable on dark swatches.
                    switch (PlaygroundHelpers.UILuminance(t.Background as SolidColorBrush) < 60)
                    {
                        case true:
                            t.Foreground = Brushes.White;
                            t.BorderBrush = Brushes.White;
                            break;

                        case false:
                            t.Foreground = Brushes.Black;
                            t.BorderBrush = Brushes.Black;
                            break;
                    }
                }
            }

            if (design.playDoc.Plan.ComplianceStandard == ScenePlan.ComplianceStandard.IBC_ACC_PVC1
                && (CheckIfProvidedColorRelatesToSpecial(binder.Part) || CheckIfAttachmentsAreOnThePart(binder.Part)))
            {
                // For PVC plans, when the part's provided color relates to a special or
                // attachments are on the part, only cedar colors are listed.
                designCanvas.ItemsSource = design.playDoc.Colors.Data.ToList().Where(c => c.IsCedar());

                foreach (Thumb t in canvasColors.Children)
                {
                    switch (PlaygroundHelpers.UILuminance(t.Background as SolidColorBrush) < 60)
                    {
                        case true:
                            t.Foreground = Brushes.White;
                            t.BorderBrush = Brushes.White;
                            break;

                        case false:
                            t.Foreground = Brushes.Black;
                            t.BorderBrush = Brushes.Black;
                            break;
                    }
                }
            }

            if (design.playDoc.Plan.ComplianceStandard == ScenePlan.ComplianceStandard.IBC_ACC_PVC1
                && (CheckIfProvidedColorRelatesToSpecial(binder.Part) || CheckIfAttachmentsAreOnThePart(binder.Part)))
            {
                designCanvas.ItemsSource = design.playDoc.Colors.Data.ToList().Where(c => c.IsCedar());

                foreach (Thumb t in canvasColors.Children)
                {
                    switch (PlaygroundHelpers.UILuminance(t.Background as SolidColorBrush) < 60)
                    {
                        case true:
                            t.Foreground = System.Windows.Media.Brushes.White;
                            t.BorderBrush = System.Windows.Media.Brushes.White;
                            break;

                        case false:
                            t.Foreground = System.Windows.Media.Brushes.Black;
                            t.BorderBrush = System.Windows.Media.Brushes.Black;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Set by a list item press and checked by the grid move handler, where a true value blocks
        /// grid drags.
        /// </summary>
        private Boolean isDrag = false;
        private void ListBoxItem_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // A press on a list item clears the view model's check, marks a list drag and resets
            // the grid flag, so the grid move handler starts no drag while this holds.
            UIViewModel.IsChecked = false;
            isDrag = true;
            draggingGrid = false;
        }
        #endregion
    }
}
