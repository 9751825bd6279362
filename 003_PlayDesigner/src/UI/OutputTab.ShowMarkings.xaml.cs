/*
 * Restores hidden geometry, toggles footing tables and dimensions, locks the table stack, selects
 * all text boxes and regenerates markings for components in the output tab's design panel. Each
 * async method runs its body through Task.Run, which hands all of it straight back to the UI
 * thread with Dispatcher.Invoke, so the pool thread only waits and the caller resumes once the UI
 * work is done. Components are read from OT_DesignPanel.Children[0] taken as a Canvas, or from
 * every Canvas child for site plan footings. ShowAllMarkings sets _MarkingsShown, and that flag
 * gates the labelling and old-school dimension toggles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

using H = HelixToolkit.Wpf;
using System.Security.Policy;
using PdfSharp;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using Amazon.S3.Model;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        public async Task ShowGeometryAsync()
        {
            // Dispatcher.Invoke blocks the pool thread until the UI thread has run the delegate,
            // so awaiting this method means the restoration has finished.
            await Task.Run(() =>  
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    //first gather all hidden geometry from the design panel and re-visible it
                    List<Component2D> _components = new List<Component2D>();
                    List<UIElement> panelsToShow = new List<UIElement>();

                    // Canvases are excluded here, so only non-canvas overlays are gathered for
                    // re-showing at the end.
                    foreach (UIElement uie in OT_DesignPanel.Children)
                    {
                        if (!(uie is Canvas))
                        {
                            panelsToShow.Add(uie);
                        }
                    }

                    // Only the first child, cast to Canvas, is searched for components, so
                    // components in other canvases keep their current brushes.
                    foreach (UIElement uie in (OT_DesignPanel.Children[0] as Canvas).Children)
                    {
                        if (uie is Component2D)
                        {
                            var c2d = uie as Component2D;
                            _components.Add(c2d);
                        }
                    }

                    foreach (Component2D curComp in _components)
                    {
                        if (curComp.Content is Canvas)
                        {
                            var c = curComp.Content as Canvas;

                            // Only Path elements directly inside the component's Canvas content
                            // are restored; deeper nested paths are not visited.
                            var paths = from child in
                                        c.Children.Cast<UIElement>()
                                        where child is System.Windows.Shapes.Path
                                        select (child as System.Windows.Shapes.Path);

                            //change the opacity
                            foreach (System.Windows.Shapes.Path curPath in paths.ToArray())
                            {
                                Brush strokeBrush = null;
                                Brush fillBrush = null;

                                // if we stored stroke and fill demension info in tags of this geometry, then we can retrive it here to set it back
                                if (curPath.Tag != null)
                                {
                                    // The tag holds the stroke and fill as two '|'-separated
                                    // parts, each a hex colour string or the literal "null"; for
                                    // example a tag of "#FF000000|null" yields a stroke brush and
                                    // leaves fillBrush null.
                                    var tagStrings = curPath.Tag.ToString().Split('|');
                                    if (tagStrings[0] != "null") strokeBrush = ColorHelper.GetBrushFromHexString(tagStrings[0]);
                                    if (tagStrings[1] != "null") fillBrush = ColorHelper.GetBrushFromHexString(tagStrings[1]);
                                }

                                // Only the brushes the path currently has are replaced, and a path
                                // with neither stroke nor fill keeps its brushes and opacity.
                                if (curPath.Stroke != null && curPath.Fill == null)
                                {
                                    curPath.Stroke = strokeBrush;
                                    curPath.Opacity = 1.0;
                                }
                                else if (curPath.Stroke != null && curPath.Fill != null)
                                {
                                    curPath.Stroke = strokeBrush;
                                    curPath.Fill = fillBrush;
                                    curPath.Opacity = 1.0;
                                }
                                else if (curPath.Stroke == null && curPath.Fill != null)
                                {
                                    curPath.Fill = fillBrush;
                                    curPath.Opacity = 1.0;
                                }
                            }
                        }
                    }

                    //finally re-visible all the originally hidden canvases
                    foreach (UIElement c in panelsToShow)
                    {
                        // Only Hidden elements are made visible; Collapsed ones stay collapsed.
                        if (c.Visibility == Visibility.Hidden) c.Visibility = Visibility.Visible;
                    }
                });
            });
        }

        /// <summary>
        /// Async twin of AutoLabelFootings with the same toggle, run on the UI thread.
        /// </summary>
        private async Task AutoLabelFootingsAsync()
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Does nothing until markings have been shown; after that it creates the mount
                    // ordinate table from the font size, the column and row text boxes and the
                    // inches flag, or removes the table when it is already shown.
                    if(_MarkingsShown)
                    {
                        if (!_MOT_TableShown)
                        {
                            CreateMOT_Table(OT_DesignPanel, _MountOrdinateTableFontSize, MOT_ColumnsTb.Text, MOT_RowsTb.Text, _ShowInches);
                        }
                        else
                        {
                            RemoveFOT_Table(OT_DesignPanel);
                        }
                    }
                });
            });
           
        }

        private void AutoLabelFootings()
        {
            if (_MarkingsShown)
            {
                if (!_MOT_TableShown)
                {
                    CreateMOT_Table(OT_DesignPanel, _MountOrdinateTableFontSize, MOT_ColumnsTb.Text, MOT_RowsTb.Text, _ShowInches);
                }
                else
                {
                    RemoveFOT_Table(OT_DesignPanel);
                }
            }
        }


        /// <summary>
        /// Uses _MOT_Shown, not _MOT_TableShown, so its toggle state is separate from the table
        /// labelling toggle.
        /// </summary>
        private void AutoDimOldSchool()
        {
            //old school auto dimensioning of footings - prototype

            if (_MarkingsShown)
            {
                if (!_MOT_Shown)
                {
                    // Dimensions are generated only in the "Horizontal" direction.
                    DimensionFootings("Horizontal");
                }
                else
                {
                    Remove_FOT_Table_Canvas(OT_DesignPanel);
                }
            }
        }

        /// <summary>
        /// The button runs the synchronous table toggle, not the async or old-school variant.
        /// </summary>
        private void AutoDimBtn_Click(object sender, RoutedEventArgs e)
        {
            AutoLabelFootings();
        }

        private void Lock_FOT_FDT_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state matches neither
            // branch and leaves the stack and buttons as they were.
            if (Lock_FOT_FDT.IsChecked == true)
            {
                // When locked, the table stack is dimmed to 0.3 and stops taking mouse input, and
                // both align buttons are disabled and dimmed.
                FT_Stack.Opacity = 0.3;
                FT_Stack.IsHitTestVisible = false;

                AlignTablesVerticallyBtn.IsEnabled = false;
                AlignTablesVerticallyBtn.Opacity = 0.3;

                AlignTablesHorizontallyBtn.IsEnabled = false;
                AlignTablesHorizontallyBtn.Opacity = 0.3;
            }
            else if (Lock_FOT_FDT.IsChecked == false)
            {
                FT_Stack.Opacity = 1.0;
                FT_Stack.IsHitTestVisible = true;

                AlignTablesVerticallyBtn.IsEnabled = true;
                AlignTablesVerticallyBtn.Opacity = 1.0;

                AlignTablesHorizontallyBtn.IsEnabled = true;
                AlignTablesHorizontallyBtn.Opacity = 1.0;
            }
        }

        /// <summary>
        /// Replaces the selection with every QuavivanTextBox that is a direct child of the design
        /// panel; text boxes nested inside canvases are not picked up.
        /// </summary>
        private void SelectAllText()
        {
            _SelectedItems.Clear();
            UnselectAllObjects();

            foreach (UIElement uie in OT_DesignPanel.Children)
            {

                if (uie is QuavivanTextBox)
                {
                    _SelectedItems.Add((QuavivanTextBox)(uie as QuavivanTextBox));
                }
            }
        }

        /// <summary>
        /// Clears the four footing point collections first so that CreateMarkings rebuilds them
        /// from scratch instead of adding to stale data. Output types other than the three handled
        /// below only set the flag and clear the collections.
        /// </summary>
        public void ShowAllMarkings()
        {
            _MarkingsShown = true;
            //first get all the posts
            List<Component2D> _components = new List<Component2D>();

            // clear the current footing points we have stored
            _FootingPointsList.Clear();
            _FootingPoints.Clear();
            uniqueFootingTypes.Clear();
            _FootingPointsDictionary.Clear();

            if (_oType == OutputType.TOPVIEW || _oType == OutputType.TOPVIEWFOOTINGS)
            {
                //TOP VIEWS OR FOOTINGS
                foreach (UIElement uie in (OT_DesignPanel.Children[0] as Canvas).Children)
                {
                    if (uie is Component2D)
                    {
                        var c2d = uie as Component2D;
                        _components.Add(c2d);
                    }
                }

                foreach (Component2D curComp in _components)
                {
                    // The family match is case-insensitive through ToUpper: any family containing
                    // "POSTS" or exactly "POST INSERTABLE" is raised to Z-index 20000 so posts
                    // draw above other components. For example "Aluminum Posts" matches, while
                    // "Post" alone does not.
                    if (curComp.Family.ToUpper().Contains("POSTS") || curComp.Family.ToUpper() == "POST INSERTABLE") Panel.SetZIndex(curComp, 20000);
                    // Markings are created for every component, posts or not, always with false as
                    // the second argument.
                    CreateMarkings(curComp, false);
                }
            }
            else if (_oType == OutputType.SITEPLANFOOTINGS)
            {
                //USE THE FRONT LABEL CODE HOWEVER THIS TIME HAVE A LABEL IN THE BACK AND FRONT
                foreach (object con in OT_DesignPanel.Children)
                {
                    // Unlike the top view branch, every Canvas child of the panel is scanned here,
                    // so components on several layers all get markings.
                    if (!(con is Canvas)) continue;
                    foreach (var uie in (con as Canvas).Children)
                    {
                        if (uie is Component2D)
                        {
                            var c2d = uie as Component2D;
                            _components.Add(c2d);
                        }
                    }
                }

                foreach (Component2D curComp in _components)
                {
                    if (curComp.Family.ToUpper().Contains("POSTS") || curComp.Family.ToUpper() == "POST INSERTABLE") Panel.SetZIndex(curComp, 20000);
                    CreateMarkings(curComp, false);
                }
            }
        }

        /// <summary>
        /// Async twin of ShowAllMarkings with the same body, run on the UI thread through
        /// Dispatcher.Invoke.
        /// </summary>
        public async Task ShowAllMarkingsAsync()
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _MarkingsShown = true;
                    //first get all the posts
                    List<Component2D> _components = new List<Component2D>();

                    // clear the current footing points we have stored
                    _FootingPointsList.Clear();
                    _FootingPoints.Clear();
                    uniqueFootingTypes.Clear();
                    _FootingPointsDictionary.Clear();

                    if (_oType == OutputType.TOPVIEW || _oType == OutputType.TOPVIEWFOOTINGS)
                    {
                        //TOP VIEWS OR FOOTINGS
                        foreach (UIElement uie in (OT_DesignPanel.Children[0] as Canvas).Children)
                        {
                            if (uie is Component2D)
                            {
                                var c2d = uie as Component2D;
                                _components.Add(c2d);
                            }
                        }

                        foreach (Component2D curComp in _components)
                        {
                            // Same post test as the synchronous version: the Z-index must be set
                            // before CreateMarkings, in the same pass over each component.
                            if (curComp.Family.ToUpper().Contains("POSTS") || curComp.Family.ToUpper() == "POST INSERTABLE") Panel.SetZIndex(curComp, 20000);
                            CreateMarkings(curComp, false);
                        }
                    }
                    else if (_oType == OutputType.SITEPLANFOOTINGS)
                    {
                        //USE THE FRONT LABEL CODE HOWEVER THIS TIME HAVE A LABEL IN THE BACK AND FRONT
                        foreach (object con in OT_DesignPanel.Children)
                        {
                            // Non-canvas children such as overlays are skipped because only
                            // canvases hold the components.
                            if (!(con is Canvas)) continue;
                            foreach (var uie in (con as Canvas).Children)
                            {
                                if (uie is Component2D)
                                {
                                    var c2d = uie as Component2D;
                                    _components.Add(c2d);
                                }
                            }
                        }

                        foreach (Component2D curComp in _components)
                        {
                            if (curComp.Family.ToUpper().Contains("POSTS") || curComp.Family.ToUpper() == "POST INSERTABLE") Panel.SetZIndex(curComp, 20000);
                            CreateMarkings(curComp, false);
                        }
                    }
                });
            });
        }

    }
}
