using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// This is the class for the Visual Layer 2D Panel control within the Designer Window.
    /// </summary>
    public partial class PanelControl2D : Canvas
    {
        #region Public

        /// <summary>
        /// This method was created to handle component height increments for swings and composites. In order to enforce
        /// minimum design heights, we need to set a new min design height to pass to the VerifyHeight function for clamping
        /// the resulting value within a valid min / max range.  This only needs to be done once though, so we should set
        /// the variable here.
        /// </summary>
        /// <param name="component2D"></param>
        /// <param name="increment"></param>
        public void AdjustComponentHeightByInches(Component2D component2D, int increment)
        {
            // A family containing "TOOL-" skips the age-range lookup, so both bounds stay 0 and
            // the only height it accepts is exactly 0. For other families, a missing age-range key
            // also gives a bound of 0. For example, with no max entry every positive height is
            // rejected.
            try
            {
                int MaxHt = 0;
                int MinHt = 0;

                if (!ComponentDataDictionary.Instance[component2D.FileName].Family.ToUpper().Contains("TOOL-"))
                {
                    MaxHt = ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MaxDesignHeight.ContainsKey(this.ParentTab.KCD_Data.AgeRange) ?
                    ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MaxDesignHeight[this.ParentTab.KCD_Data.AgeRange] : 0;
                    MinHt = ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MinDesignHeight.ContainsKey(this.ParentTab.KCD_Data.AgeRange) ?
                    ComponentDataDictionary.Instance[component2D.FileName].AgeSettings.MinDesignHeight[this.ParentTab.KCD_Data.AgeRange] : 0;
                }

                // The increment is in inches here, not steps. A part at 48 with increment 6 is
                // tested as 54.
                int newHeight = component2D.DesignHeight + increment;

                // The move is all or nothing. A height outside [MinHt, MaxHt] leaves the part, its
                // mounts and its posts unchanged, and raises no error display or modified event.
                if ((newHeight >= MinHt) && (newHeight <= MaxHt))
                {
                    component2D.DesignHeight = newHeight;
                    // The Z-order follows the design height, so a higher part always draws above a
                    // lower one on the canvas.
                    Panel.SetZIndex(component2D, newHeight);
                    // Bug 236 - If component is elevated above ground, then remove from Surface Mount Dictionary
                    if (component2D.FootingPoints.Count > 0 && component2D.DesignHeight % 12 != 0)
                    {
                        // Only parts with footing points take part in mount switching. A height
                        // that is not a whole multiple of 12 forces post mounting. For example, 18
                        // goes to POST, while 24 falls through to the surface-mount check.
                        DesignTabFunctions.RemoveFromSurfaceMountDictionary(this.ParentTab, component2D);
                        component2D.ActiveMount = ActiveMountEnum.POST;
                    }
                    // If component is surface mountable & at height of ground, add it to Surface Mount Dictionary
                    else if (component2D.FootingPoints.Count > 0 && (this.ParentTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT"))
                    {
                        // The check on the current mount keeps a part already on FOOT from being
                        // added to the surface-mount dictionary a second time as it moves between
                        // multiples of 12.
                        if (component2D.ActiveMount != ActiveMountEnum.FOOT)
                        {
                            DesignTabFunctions.AddToSurfaceMountDictionary(this.ParentTab, component2D);
                            component2D.ActiveMount = ActiveMountEnum.FOOT;
                        }
                    }

                    foreach (PostInformation pi in component2D.PostLocations)
                    {
                        if (pi.HasPost)
                        {
                            // Posts follow the new height only after DesignHeight has been
                            // written, because the post update reads the part's current height.
                            UpdatePostHeight(pi, component2D.SystemType, string.Empty);
                        }
                    }

                    foreach (PostInformation rvPi in component2D.RVPostLocations)
                    {
                        if (rvPi.HasPost)
                        {
                            // RV post locations are always updated with the "RV5" system type,
                            // whatever the part's own SystemType is.
                            UpdatePostHeight(rvPi, "RV5", string.Empty);
                        }
                    }

                    // Errors are redisplayed only after the heights, mounts and posts are all
                    // settled, so the display sees the final state.
                    Errors.Instance.DisplayErrors();
                    InvokeComponentModified(component2D);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method adjusts the height of the selected 2D components by a given increment while honoring
        /// the components' minimum and maximum allowable heights.
        /// </summary>
        /// <param name="increment"></param>
        public void AdjustSelectedComponentsHeightByIncrement(int increment)
        {
            // This raises or lowers each selected part, plus any attached part sitting at the
            // matching height, then refreshes errors once for the whole batch. Only the sign and
            // size of increment matter for 6- and 12-inch parts. Other parts move by exactly one
            // Increment step in the direction of the sign.
            foreach (Component2D component2D in this.SelectedComponent2DList)
            {
                var IsRoofOrCanopy = this.IsRoofOrShade(component2D.Family);

                // This is the change in inches, not a height. For example, Increment 6 with
                // increment 2 gives 12.
                double newHeight = component2D.Increment * increment;

                // The 108-inch ceiling applies only when raising, and only to decks on surface
                // mount with aluminum posts or the R35 system. Lowering is never blocked here.
                if (((this.ParentTab.KCD_Data.MountingType.ToUpper() == "SURFACE_MOUNT") &&
                    (component2D.Family.ToUpper() == "DECKS") &&
                    ((this.ParentTab.KCD_Data.PostMaterial.ToUpper() == "ALUMINUM") || (this.ParentTab.KCD_Data.SystemType.ToUpper() == "R35"))) && increment > 0 && ((component2D.DesignHeight + newHeight) > 108))
                { continue; }

                // if increment is 6 or 12
                if (component2D.Increment == 6 || component2D.Increment == 12)
                {
                    // Roofs and shades, and any part stepping in 12s, are handed one extra step
                    // outside RV5. For example, increment 1 becomes 2 and increment -1 becomes -2.
                    // RV5 parts keep the given step.
                    if (IsRoofOrCanopy || component2D.Increment == 12)
                    {
                        if (increment < 0)
                        {
                            if (component2D.SystemType.ToUpper() != "RV5")
                                AdjustComponentHeightByIncrement(component2D, increment - 1);
                            else
                                AdjustComponentHeightByIncrement(component2D, increment);
                        }
                        else
                        {
                            if (component2D.SystemType.ToUpper() != "RV5")
                                AdjustComponentHeightByIncrement(component2D, increment + 1);
                            else
                                AdjustComponentHeightByIncrement(component2D, increment);
                        }
                    }
                    else
                    {
                        // Parts on 6-inch steps move first and then drag their attachments along.
                        // Roofs and 12-step parts never move their attachments here.
                        AdjustComponentHeightByIncrement(component2D, increment);
                        // get attachments, there will be zero for most 
                        if (component2D.HasAttachments)
                        {
                            foreach (AttachmentPoint ap in component2D.AttachmentPoints)
                            {
                                var c2d = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, ap.ID);
                                // An attachment ID that no longer resolves to a part on this tab
                                // is skipped.
                                if (c2d == null) { continue; }
                                // This test runs after the parent has moved. It matches an
                                // attached part that sat one step below the parent's new height,
                                // which is the parent's old height. For example, the parent goes
                                // from 48 to 54 with Increment 6, and an attachment at 48 gives 48
                                // + 6 = 54, so it follows. If the parent was clamped and did not
                                // move, an attachment level with it does not match.
                                if ((c2d.DesignHeight + (increment * component2D.Increment)) == component2D.DesignHeight)
                                    AdjustComponentHeightByIncrement(c2d, increment);
                            }
                        }
                    }
                }
                else
                {
                    if (increment < 0)
                    {
                        // The inches path ignores the size of increment and moves by a single
                        // Increment in the direction of its sign.
                        AdjustComponentHeightByInches(component2D, (component2D.Increment * -1));
                        if (component2D.HasAttachments)
                        {
                            foreach (AttachmentPoint ap in component2D.AttachmentPoints)
                            {
                                var c2d = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, ap.ID);
                                if (c2d == null) { continue; }
                                if ((c2d.DesignHeight + (increment * component2D.Increment)) == component2D.DesignHeight)
                                    AdjustComponentHeightByInches(c2d, (component2D.Increment * -1));
                            }
                        }
                    }
                    else
                    {
                        // This also moves by one Increment only. Attachments use increment times
                        // Increment in their match test, so they line up with this move only when
                        // increment is 1.
                        AdjustComponentHeightByInches(component2D, component2D.Increment);
                        // get attachments, there will be zero for most 
                        if (component2D.HasAttachments)
                        {
                            foreach (AttachmentPoint ap in component2D.AttachmentPoints)
                            {
                                var c2d = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, ap.ID);
                                if (c2d == null) { continue; }
                                // This matches an attachment that was level with the parent before
                                // the parent was raised, in the same way as the 6-inch path.
                                if ((c2d.DesignHeight + (increment * component2D.Increment)) == component2D.DesignHeight)
                                    AdjustComponentHeightByInches(c2d, component2D.Increment);
                            }
                        }
                    }
                }
            }
            // A single error refresh covers every part changed in the loop.
            UpdateErrors();
        }

        /// <summary>
        /// NewCompHeights is read in step with ComponentsToModify through curIdx, so it must hold
        /// at least one entry per component in the same order. Every component advances curIdx,
        /// including roofs, even though a roof's entry is never read.
        /// </summary>
        public void AdjustHeightForSelectedComponentList(Component2D[] ComponentsToModify, int[] NewCompHeights)
        {
            int curIdx = 0;
            // Roofs and shades reuse the step worked out for the most recent non-roof before them.
            // A roof that comes first sees 0 and so gets +1.
            int increment = 0;

            foreach (Component2D component2D in ComponentsToModify)
            {
                var IsRoofOrCanopy = this.IsRoofOrShade(component2D.Family);
                if (IsRoofOrCanopy)
                {
                    // A roof is given the last step pushed one further away from zero, in the same
                    // way as the selection path. For example, a previous step of -2 becomes -3.
                    if (increment < 0)
                    {
                        AdjustComponentHeightByIncrement(component2D, increment - 1);
                        curIdx += 1;
                    }
                    else
                    {
                        AdjustComponentHeightByIncrement(component2D, increment + 1);
                        curIdx += 1;
                    }
                }
                else
                {
                    // The target height is turned into 6-inch steps with integer division, which
                    // truncates toward zero. For example, a target of 50 from 36 gives 14 / 6 = 2
                    // steps, so the part reaches 48, not 50.
                    increment = (NewCompHeights[curIdx] - component2D.DesignHeight) / 6;
                    AdjustComponentHeightByIncrement(component2D, increment);
                    curIdx += 1;
                }
            }
            UpdateErrors();
        }

        /// <summary>
        /// This method adjusts the height of each selected 2D component by the given increment.
        /// </summary>
        /// <param name="increment"></param>
        public void RightClickAdjustComponentsHeight(int increment)
        {
            // Each part moves by the raw step. Unlike the selection path, there is no extra step
            // for roofs, no deck ceiling and no attachment following.
            foreach (Component2D component2D in this.SelectedComponent2DList)
            {
                AdjustComponentHeightByIncrement(component2D, increment);
            }

            UpdateErrors();
        }

        /// <summary>
        /// Given a postID, return all the components that are associate with it
        /// </summary>
        /// <param name="postID"></param>
        public List<Component2D> FindAssociatedPostComponents(Guid postID)
        {
            List<Component2D> newCompList = new List<Component2D>();
            // The post must be found on this tab, because its DependentComponents is read straight
            // away.
            Component2D comp2D = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, postID);

            foreach (Guid compGuid in comp2D.DependentComponents)
            {
                // Each dependent ID is added as whatever the lookup returns, in the order of
                // DependentComponents.
                Component2D newComp = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, compGuid);
                newCompList.Add(newComp);
            }
            return newCompList;
        }

        /// <summary>
        /// This function rotates multiple, selected components
        /// </summary>
        /// <param name="degrees"></param>
        public void RotateSelectedComponents(double degrees, List<Component2D> SelectedComponent2DList)
        {
            // This rotates every selected part, plus its attachments, as one rigid group about the
            // first selected part's position. Each part is also turned about its own insertion
            // point by the same angle, so the whole layout keeps its shape.
            OutputWindow OutputWindow;

            Point RefPoint = new Point();

            if (SelectedComponent2DList.Count > 0)
            {
                // The pivot is taken from the first item in the list. Reordering the selection
                // changes where the group ends up, but not the angle each part turns by.
                RefPoint = SelectedComponent2DList.First().Position;
                List<Component2D> modifiedComponent2DLists = new List<Component2D>();

                foreach (Component2D component2D in SelectedComponent2DList)
                {
                    List<Component2D> componentsThatSharePosts = DesignTabFunctions.GetComponentsThatSharePosts(this._parentTab, component2D);
                    // A part with fixed post locations that shares posts with another part is left
                    // out entirely. Its attachments are left out too, unless another selected part
                    // also lists them.
                    if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(component2D.FileName) && componentsThatSharePosts.Count > 1)
                    {
                        // Do not allow rotation or movement of a modesty panel that has been anchored to posts with a FIXED CI Number
                        continue;
                    }
                    else if (component2D.AttachmentPoints.Count == 0)
                    {
                        // No attachment points
                        modifiedComponent2DLists.Add(component2D);
                    }
                    else
                    {
                        // we have attachment points
                        modifiedComponent2DLists.Add(component2D);
                        foreach (AttachmentPoint ap in component2D.AttachmentPoints)
                        {
                            var c2d = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, ap.ID);
                            if (c2d == null) { continue; }
                            // Attachments are gathered per selected part. A part that is both
                            // selected and attached, or attached to two selected parts, is reduced
                            // to one entry before anything is moved.
                            modifiedComponent2DLists.Add(c2d);
                        }
                    }
                }
                modifiedComponent2DLists = modifiedComponent2DLists.Distinct().ToList();
                // Move the position of Single Special Case i.e. POSTS
                // This will handle when posts are selected/rotated on their own by themselves
                foreach (Component2D c in modifiedComponent2DLists)
                {
                    if (c == null) { continue; }

                    // The part is orbited about the group pivot before it is turned in place. Both
                    // use the same degrees, so the order of these two steps does not change the
                    // result.
                    Point newPosition = MathHelper.Trigonometry.Orbit(c.Position, RefPoint, degrees);
                    c.Position = newPosition;
                    this.RotateComponent(c, degrees);
                    // Posts are rebuilt and re-heighted only for parts that carry post locations,
                    // and only after the part has its new position and rotation.
                    if ((c.PostLocations.Count > 0) || (c.RVPostLocations.Count > 0))
                    {
                        this.UpdatePosts(c, _CanExecute, string.Empty);
                        this.UpdatePostHeights(this, c, string.Empty);
                    }
                }

                // This will update the DisplayAngle textbox for a single selected component, if in the view.
                if (modifiedComponent2DLists.Count == 1)
                {
                    // Rotation can be negative here, and % keeps the sign in C#. For example, -15
                    // % 360 shows -15, not 345.
                    double newAngle = modifiedComponent2DLists[0].Rotation % 360;
                    PanelControl2D p = modifiedComponent2DLists[0].Parent as PanelControl2D;
                    // The angle box is updated only when the panel sits in this exact chain of
                    // parents inside an OutputWindow. In any other layout, every step yields null
                    // and nothing is shown.
                    Grid g = p.Parent as Grid;

                    if (g != null)
                    {
                        ScrollViewer s = g.Parent as ScrollViewer;
                        if (s != null)
                        {
                            Grid sp = s.Parent as Grid;
                            if (sp != null)
                            {
                                Grid spg = sp.Parent as Grid;
                                if (spg != null)
                                {
                                    Border b = spg.Parent as Border;
                                    if (b != null)
                                    {
                                        OutputSitePlanTab ospTab = b.Parent as OutputSitePlanTab;
                                        if (ospTab != null)
                                        {
                                            TabControl tabControl = ospTab.Parent as TabControl;
                                            if (tabControl != null)
                                            {
                                                Grid tabControlParent = tabControl.Parent as Grid;
                                                if (tabControlParent != null)
                                                {
                                                    Border border = tabControlParent.Parent as Border;
                                                    if (border != null)
                                                    {
                                                        Grid g2 = border.Parent as Grid;
                                                        if (g2 != null)
                                                        {
                                                            OutputWindow = g2.Parent as OutputWindow;

                                                            if (OutputWindow != null)
                                                            {
                                                                OutputWindow.RotationAngleTb.Text = newAngle.ToString();
                                                                OutputWindow.RotationAngleStack.Visibility = Visibility.Visible;
                                                            };
                                                        };
                                                    };
                                                };
                                            }
                                        }
                                    }
                                };
                            };
                        };
                    };
                };
            }
        }

        /// <summary>
        /// This function rotates a single 2D component and its attached components by a specified number of degrees.
        /// </summary>
        /// <param name="degrees"></param>
        public void RotateComponent2D(Component2D component, double degrees)
        {
            Point RefPoint = new Point();

            // The part's own position is the pivot, so the part itself only turns in place while
            // its attachments swing around it.
            RefPoint = component.Position;

            List<Component2D> modifiedComponent2DLists = new List<Component2D>();
            modifiedComponent2DLists.Add(component);
            foreach (AttachmentPoint ap in component.AttachmentPoints)
            {
                // An attachment ID that no longer resolves to a part on this tab is skipped.
                var attached = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, ap.ID);
                if (attached != null)
                    modifiedComponent2DLists.Add(attached);
            }

            // Move the position of Single Special Case i.e. POSTS
            // This will handle when posts are selected/rotated on their own by themselves
            foreach (Component2D c2d in modifiedComponent2DLists)
            {
                Point newPosition = MathHelper.Trigonometry.Orbit(c2d.Position, RefPoint, degrees);
                c2d.Position = newPosition;
                this.RotateComponent(c2d, degrees);
                if ((c2d.PostLocations.Count > 0) || (c2d.RVPostLocations.Count > 0))
                {
                    this.UpdatePosts(c2d, _CanExecute, string.Empty);
                    this.UpdatePostHeights(this, c2d, string.Empty);
                }
            }
        }

        /// <summary>
        /// This function rotates a single 2D component by a specified number of degrees.
        /// </summary>
        /// <param name="component2D"></param>
        public void RotateComponent(Component2D component2D, double degrees)
        {
            // The turn is applied on top of the existing render transform, so repeated calls add
            // up. A turn of 15 then another of 15 shows 30.
            Matrix transform = component2D.RenderTransform.Value;
            // The insertion point is taken as the turn center, so that point stays fixed on screen
            // while the rest of the part swings around it.
            transform.RotateAt(degrees, component2D.InsertionPoint.X, component2D.InsertionPoint.Y);

            component2D.RenderTransform = new MatrixTransform(transform);

            // Rotation runs opposite to the screen turn. For example, a call with +15 takes
            // Rotation from 0 to -15. Only the step is reduced modulo 360, so a step of 370
            // subtracts 10, but the running total is never wrapped.
            component2D.Rotation -= degrees % 360;  // modulus this to keep our rotation between 0 and 360 for easier handling and so the snap angle function works properly
            component2D.UpdateLayout();
            // The modified event fires after layout so that listeners see the turned geometry.
            InvokeComponentModified(component2D);
        }

        /// <summary>
        /// This function resets the rotation of the selected Components.
        /// </summary>
        public void ResetSelectedItemRotations()
        {
            // Unlike the rotate methods, resetting moves nothing. Positions stay where they are
            // and only the turn of each part and its attachments is cleared.
            OutputWindow OutputWindow;

            Point RefPoint = new Point();

            if (SelectedComponent2DList.Count > 0)
            {
                RefPoint = SelectedComponent2DList.First().Position;
                List<Component2D> modifiedComponent2DLists = new List<Component2D>();

                foreach (Component2D component2D in SelectedComponent2DList)
                {
                    modifiedComponent2DLists.Add(component2D);
                    foreach (AttachmentPoint ap in component2D.AttachmentPoints)
                    {
                        var c2d = DesignTabFunctions.GetComponent2DFromID(this.ParentTab, ap.ID);
                        if (c2d == null) { continue; }
                        modifiedComponent2DLists.Add(c2d);
                    }
                }
                foreach (Component2D component2D in modifiedComponent2DLists)
                {
                    Matrix transform = component2D.RenderTransform.Value;
                    // Replacing the transform with an identity matrix drops everything in it, not
                    // just the rotation, so the part returns to its unturned render state.
                    transform = new Matrix();
                    component2D.RenderTransform = new MatrixTransform(transform);
                    // Rotation is cleared together with the transform, so later snap-angle
                    // calculations start from 0 again.
                    component2D.Rotation = 0;
                    component2D.UpdateLayout();
                    this.InvokeComponentModified(component2D);

                    // This will update the DisplayAngle textbox for a single selected component, if in the view.
                    PanelControl2D p = component2D.Parent as PanelControl2D;
                    // Unlike RotateSelectedComponents, this writes "0" to the angle box once for
                    // every affected part, and for any number of selected parts.
                    Grid g = p.Parent as Grid;

                    if (g != null)
                    {
                        ScrollViewer s = g.Parent as ScrollViewer;
                        if (s != null)
                        {
                            Grid sp = s.Parent as Grid;
                            if (sp != null)
                            {
                                Grid spg = sp.Parent as Grid;
                                if (spg != null)
                                {
                                    Border b = spg.Parent as Border;
                                    if (b != null)
                                    {
                                        OutputSitePlanTab ospTab = b.Parent as OutputSitePlanTab;
                                        if (ospTab != null)
                                        {
                                            TabControl tabControl = ospTab.Parent as TabControl;
                                            if (tabControl != null)
                                            {
                                                Grid tabControlParent = tabControl.Parent as Grid;
                                                if (tabControlParent != null)
                                                {
                                                    Border border = tabControlParent.Parent as Border;
                                                    if (border != null)
                                                    {
                                                        Grid g2 = border.Parent as Grid;
                                                        if (g2 != null)
                                                        {
                                                            OutputWindow = g2.Parent as OutputWindow;

                                                            if (OutputWindow != null)
                                                            {
                                                                OutputWindow.RotationAngleTb.Text = "0";
                                                                OutputWindow.RotationAngleStack.Visibility = Visibility.Visible;
                                                            };
                                                        };
                                                    };
                                                };
                                            }
                                        }
                                    }
                                };
                            };
                        };
                    };
                };
            }
        }

        /// <summary>
        /// Used during a drag & drop operation, this will handle the following scenarios:
        /// 1. Checking to see if a component is being rotated via keyboard press, or being
        /// flipped vertically - If so, then rotate
        /// 2.Apply a new Z-Index based on the height of the mate component. Mostly used on canopies, shading,
        /// and clip-on style components that either do not rest on the ground, or clip on to a autengaging mate point like a Shade Canopy clip.
        /// 3. If no mouse move snap match can be found, just set the compnent's position to follow the mouse.
        /// </summary>
        /// <param name="component2D"></param>
        /// <param name="MousePointPosition"></param>
        public void SetComponentPositionWithSnapping(Component2D component2D, Point MousePointPosition)
        {
            // Determine if a comma or period key modifier has been applied during dragging.
            // If so, do an adjustment of 15 degrees.
            bool _commaKey = Keyboard.IsKeyDown(Key.OemComma);

            // The keys are read on every call, which happens on every drag move. Holding one down
            // keeps turning the part once per mouse move, by 15 degrees, or by 30 for RV5.
            bool _periodKey = Keyboard.IsKeyDown(Key.OemPeriod);

            if (_commaKey)
            {
                if (component2D.SystemType.ToUpper() != "RV5")
                    RotateComponent(component2D, -15);
                else
                    RotateComponent(component2D, -30);
            }
            if (_periodKey)
            {
                if (component2D.SystemType.ToUpper() != "RV5")
                    RotateComponent(component2D, 15);
                else
                    RotateComponent(component2D, 30);
            }

            // Determine if a divide key modifier has been applied during dragging.
            // If so, do a 180 degree rotation.
            bool _DivideKey = false;
            bool _q2Key = false;
            // Both the keypad divide key and the "/" key flip the part by 180 degrees, once per
            // move while held.
            _DivideKey = Keyboard.IsKeyDown(Key.Divide);
            _q2Key = Keyboard.IsKeyDown(Key.Oem2);// this is the "/" key on the bottom row, let's allow this to rotate 180 degrees tooo

            if (_DivideKey | _q2Key)
            {
                RotateComponent(component2D, 180);
            }

            // This handles making sure that when using the drag-drop function from the Setup window that
            // we appropriately populate the associated parent tab!

            if (component2D.DesignTab == null)
            {
                // A part dragged in from the Setup window has no design tab yet. It gets this
                // panel's tab before any snapping code reads tab data.
                component2D.DesignTab = _parentTab;
            }

            // Instantiate local objects for use in component positioning and snapping
            Point newPoint = new Point(0, 0);
            int sourceMatePointIdx;
            int targetMatePointIdx;
            Component2D mateComponent;
            Vector f = new Vector(0, 0);

            if (component2D.Tag != null)
            {
                // Tag must be null or a Vector. It holds the grab offset that is added to the
                // mouse point, so the part keeps its place relative to the cursor.
                f = (Vector)component2D.Tag;
            }

            // This is the "Big" mate-locating function. Compare the sourceComponent's (the one being dragged,
            // actually the one being held under the mouse) each of its mate points to each of the target components
            // (those items already placed into the canvas) mate points and see which one comes up with the smallest
            // delta and what the final snap position would be.
            if (FindNearestMatePoints(component2D, MousePointPosition + f, out sourceMatePointIdx, out mateComponent, out targetMatePointIdx, out newPoint))
            {
                // This is true when any mate key names posts, or whenever the part is site
                // furnishings and has at least one mate entry. An empty MatesWith always leaves it
                // false.
                bool IsPostComponent = false;

                // Assume false for each mate point as they are evaluated to see if they are
                // a post component on the target.  Ideally there would only be one do not mate with post
                // component in the mate list. Multiple ones will just cause confusion if the intersected points
                // are approximately the same.
                foreach (string mc in component2D.MatesWith.Keys)
                {
                    if (mc.ToUpper().Contains("POSTS") || component2D.Family.ToUpper().Contains("SITE FURNISHINGS"))
                    {
                        IsPostComponent = true;
                    }
                }

                // Big If statement that deals with making sure that tables can snap on top of legs and bin anchors
                // can sit on a ballpark. Everything else can mate to everything still at the moment.
                if ((!IsPostComponent) || ((component2D.Family.ToUpper().Contains("SITE FURNISHINGS")) && (!component2D.Family.ToUpper().Contains("GROUND"))))
                {
                    // A part snapped onto a roof or canopy keeps its own height. On any other
                    // part, it takes the mate's height clamped to its own age-range limits. For
                    // example, a mate at 60 with a max of 48 gives 48.
                    if (!mateComponent.Family.ToUpper().Contains("ROOFS") && !mateComponent.Family.ToUpper().Contains("CANOPIES"))
                    {
                        // Determine new component height based the snapped mate component
                        int newHeight = mateComponent.DesignHeight;

                        if (component2D.MaxDesignHeight.ContainsKey(this.ParentTab.KCD_Data.AgeRange))
                            if (mateComponent.DesignHeight > component2D.MaxDesignHeight[this.ParentTab.KCD_Data.AgeRange])
                                newHeight = component2D.MaxDesignHeight[this.ParentTab.KCD_Data.AgeRange];

                        if (component2D.MinDesignHeight.ContainsKey(this.ParentTab.KCD_Data.AgeRange))
                            if (mateComponent.DesignHeight < component2D.MinDesignHeight[this.ParentTab.KCD_Data.AgeRange])
                                newHeight = component2D.MinDesignHeight[this.ParentTab.KCD_Data.AgeRange];

                        // Set Z Index directly to component Design height to handle events where its bound
                        // in control to have a movement listener relative to position click change.
                        component2D.ZIndex = newHeight;
                        // The Z-index is written both to the ZIndex property and to the panel's
                        // attached value, so the drawing order and the stored value agree while
                        // dragging.
                        component2D.SetValue(Panel.ZIndexProperty, component2D.ZIndex);

                        // Set the design height back to the 2D component, to avoid snapping back to the wrong position.
                        component2D.DesignHeight = newHeight;
                    }

                    if (!mateComponent.Family.ToUpper().Contains("ROOFS") && !mateComponent.Family.ToUpper().Contains("CANOPIES") && component2D.Family.ToUpper().Contains("CLIMBERS"))
                    {
                        // A climber may be swapped for another part that fits the deck height.
                        // From this point on, component2D refers to whatever part is returned, and
                        // the snap angle and position are computed on that part.
                        component2D = SubstituteComponentByDeckHeight(mateComponent, component2D, false);
                    }

                    // get the snap angle in degrees between the two mate point vectors
                    component2D.SnapAngle = (180 - Vector.AngleBetween(mateComponent.MatePoints[targetMatePointIdx].Vector, component2D.MatePoints[sourceMatePointIdx].Vector)) - mateComponent.Rotation + component2D.Rotation;

                    // Now we just need to move the component to the snap point, offsetting it for the angle
                    var px = newPoint.X;
                    var py = newPoint.Y;

                    // account for the offset between the insertion point and the mate point
                    var v = component2D.InsertionPoint - component2D.MatePoints[sourceMatePointIdx].Point;

                    // This turns by the snap angle relative to the part's current Rotation. When
                    // the two are equal, the offset is applied unturned.
                    var r = new RotateTransform(component2D.SnapAngle - component2D.Rotation);

                    var o = r.Value.Transform(v);

                    px += o.X;
                    py += o.Y;

                    component2D.Position = new Point(px, py);

                    if (!IsPostComponent)
                        component2D.MostRecentMate = component2D.Position;
                }
                else
                {
                    // In the post branch, Revolution, Contour and ground parts reuse the SnapAngle
                    // they already had rather than computing a new one. Other post-mating parts
                    // put their insertion point directly on the snap point, with no offset.
                    if ((component2D.Family.ToUpper().Contains("REVOLUTION") || component2D.Family.ToUpper().Contains("CONTOUR")) || component2D.Family.ToUpper().Contains("GROUND"))
                    {
                        // mating with posts
                        var v = component2D.InsertionPoint - component2D.MatePoints[sourceMatePointIdx].Point;

                        var r = new RotateTransform(component2D.SnapAngle - component2D.Rotation);

                        var o = r.Value.Transform(v);

                        var px = newPoint.X;
                        var py = newPoint.Y;

                        px += o.X;
                        py += o.Y;

                        component2D.Position = new Point(px, py);
                    }
                    else
                    {
                        var px = newPoint.X;
                        var py = newPoint.Y;

                        component2D.Position = new Point(px, py);
                    }
                }
            }
            else
            {
                // mouse over something unmatchable
                if (component2D.SnapAngle != 0)  // only do once per drag
                {
                    // reset the angle back to 0, for Ground Plane Mate items
                    component2D.SnapAngle = 0;
                }
                // Bug 395: Moved adding feature into here to avoid a tiny shift in position when dropping item with no mouse movement
                component2D.Position = new Point(MousePointPosition.X, MousePointPosition.Y) + f;
                // Outside a snap, the part goes back to its stored ZIndex. Any height-based
                // Z-order from an earlier snap in the same drag is kept only if ZIndex was written
                // at that time.
                component2D.SetValue(Panel.ZIndexProperty, component2D.ZIndex);
            }

            // Bug 617 - Drag & Dropping causing viewport Refresh bug
            if (this.ParentTab.ViewPortPopup)
            {
                // While the viewport popup is open, recoloring and rebuilding the ground plane
                // happen on every drag move.
                DesignTabFunctions.RecolorAllUsingScheme(this.ParentTab, this.ParentTab.KCD_Data.ColorScheme);
                DesignTabFunctions.ClearAndCreateGroundPlane(this.ParentTab, this.ParentTab.GroundPlaneOffset);
            }
        }

        /// <summary>
        /// Used during a drag & drop operation, this will handle the following scenarios:
        /// 1. Checking to see if a component is being rotated via keyboard press, or being
        /// flipped vertically - If so, then rotate
        /// 2.Apply a new Z-Index based on the height of the mate component. Mostly used on canopies, shading,
        /// and clip-on style components that either do not rest on the ground, or clip on to a autengaging mate point like a Shade Canopy clip.
        /// 3. If no mouse move snap match can be found, just set the compnent's position to follow the mouse.
        /// </summary>
        /// <param name="component2D"></param>
        /// <param name="MousePointPosition"></param>
        public void SetComponentsPositionWithSnapping(Component2D component2D, Point MousePointPosition)
        {
            // Determine if a comma or period key modifier has been applied during dragging.
            // If so, do an adjustment of 15 degrees.
            bool _commaKey = Keyboard.IsKeyDown(Key.OemComma);

            // This repeats the single-part snapping logic step for step: the same key turns, grab
            // offset, height clamp, climber swap and placement rules.
            bool _periodKey = Keyboard.IsKeyDown(Key.OemPeriod);

            if (_commaKey)
            {
                if (component2D.SystemType.ToUpper() != "RV5")
                    RotateComponent(component2D, -15);
                else
                    RotateComponent(component2D, -30);
            }
            if (_periodKey)
            {
                if (component2D.SystemType.ToUpper() != "RV5")
                    RotateComponent(component2D, 15);
                else
                    RotateComponent(component2D, 30);
            }

            // Determine if a divide key modifier has been applied during dragging.
            // If so, do a 180 degree rotation.
            bool _DivideKey = false;
            bool _q2Key = false;
            _DivideKey = Keyboard.IsKeyDown(Key.Divide);
            _q2Key = Keyboard.IsKeyDown(Key.Oem2);// this is the "/" key on the bottom row, let's allow this to rotate 180 degrees tooo

            if (_DivideKey | _q2Key)
            {
                RotateComponent(component2D, 180);
            }

            // This handles making sure that when using the drag-drop function from the Setup window that
            // we appropriately populate the associated parent tab!

            if (component2D.DesignTab == null)
            {
                component2D.DesignTab = _parentTab;
            }

            // Instantiate local objects for use in component positioning and snapping
            Point newPoint = new Point(0, 0);
            int sourceMatePointIdx;
            int targetMatePointIdx;
            Component2D mateComponent;
            Vector f = new Vector(0, 0);

            if (component2D.Tag != null)
            {
                // Tag must be null or a Vector. It holds the grab offset that keeps the part in
                // the same place relative to the cursor.
                f = (Vector)component2D.Tag;
            }

            // This is the "Big" mate-locating function. Compare the sourceComponent's (the one being dragged,
            // actually the one being held under the mouse) each of its mate points to each of the target components
            // (those items already placed into the canvas) mate points and see which one comes up with the smallest
            // delta and what the final snap position would be.
            if (FindNearestMatePoints(component2D, MousePointPosition + f, out sourceMatePointIdx, out mateComponent, out targetMatePointIdx, out newPoint))
            {
                // This is true when any mate key names posts, or when a site-furnishings part has
                // any mate entry at all.
                bool IsPostComponent = false;

                // Assume false for each mate point as they are evaluated to see if they are
                // a post component on the target.  Ideally there would only be one do not mate with post
                // component in the mate list. Multiple ones will just cause confusion if the intersected points
                // are approximately the same.
                foreach (string mc in component2D.MatesWith.Keys)
                {
                    if (mc.ToUpper().Contains("POSTS") || component2D.Family.ToUpper().Contains("SITE FURNISHINGS"))
                    {
                        IsPostComponent = true;
                    }
                }

                // Big If statement that deals with making sure that tables can snap on top of legs and bin anchors
                // can sit on a ballpark. Everything else can mate to everything still at the moment.
                if ((!IsPostComponent) || ((component2D.Family.ToUpper().Contains("SITE FURNISHINGS")) && (!component2D.Family.ToUpper().Contains("GROUND"))))
                {
                    // Only a mate that is not a roof or canopy passes its height on. The height is
                    // clamped to this part's age-range limits.
                    if (!mateComponent.Family.ToUpper().Contains("ROOFS") && !mateComponent.Family.ToUpper().Contains("CANOPIES"))
                    {
                        // Determine new component height based the snapped mate component
                        int newHeight = mateComponent.DesignHeight;

                        if (component2D.MaxDesignHeight.ContainsKey(this.ParentTab.KCD_Data.AgeRange))
                            if (mateComponent.DesignHeight > component2D.MaxDesignHeight[this.ParentTab.KCD_Data.AgeRange])
                                newHeight = component2D.MaxDesignHeight[this.ParentTab.KCD_Data.AgeRange];

                        if (component2D.MinDesignHeight.ContainsKey(this.ParentTab.KCD_Data.AgeRange))
                            if (mateComponent.DesignHeight < component2D.MinDesignHeight[this.ParentTab.KCD_Data.AgeRange])
                                newHeight = component2D.MinDesignHeight[this.ParentTab.KCD_Data.AgeRange];

                        // Set Z Index directly to component Design height to handle events where its bound
                        // in control to have a movement listener relative to position click change.
                        component2D.ZIndex = newHeight;
                        component2D.SetValue(Panel.ZIndexProperty, component2D.ZIndex);

                        // Set the design height back to the 2D component, to avoid snapping back to the wrong position.
                        component2D.DesignHeight = newHeight;
                    }

                    if (!mateComponent.Family.ToUpper().Contains("ROOFS") && !mateComponent.Family.ToUpper().Contains("CANOPIES") && component2D.Family.ToUpper().Contains("CLIMBERS"))
                    {
                        // The returned part replaces component2D for the rest of this call.
                        component2D = SubstituteComponentByDeckHeight(mateComponent, component2D, false);
                    }

                    // get the snap angle in degrees between the two mate point vectors
                    component2D.SnapAngle = (180 - Vector.AngleBetween(mateComponent.MatePoints[targetMatePointIdx].Vector, component2D.MatePoints[sourceMatePointIdx].Vector)) - mateComponent.Rotation + component2D.Rotation;

                    // Now we just need to move the component to the snap point, offsetting it for the angle
                    var px = newPoint.X;
                    var py = newPoint.Y;

                    // account for the offset between the insertion point and the mate point
                    var v = component2D.InsertionPoint - component2D.MatePoints[sourceMatePointIdx].Point;

                    var r = new RotateTransform(component2D.SnapAngle - component2D.Rotation);

                    var o = r.Value.Transform(v);

                    px += o.X;
                    py += o.Y;

                    component2D.Position = new Point(px, py);

                    if (!IsPostComponent)
                        component2D.MostRecentMate = component2D.Position;
                }
                else
                {
                    // These families keep their earlier SnapAngle when they mate with posts. All
                    // other post-mating parts are placed at the snap point without an offset.
                    if ((component2D.Family.ToUpper().Contains("REVOLUTION") || component2D.Family.ToUpper().Contains("CONTOUR")) || component2D.Family.ToUpper().Contains("GROUND"))
                    {
                        // mating with posts
                        var v = component2D.InsertionPoint - component2D.MatePoints[sourceMatePointIdx].Point;

                        var r = new RotateTransform(component2D.SnapAngle - component2D.Rotation);

                        var o = r.Value.Transform(v);

                        var px = newPoint.X;
                        var py = newPoint.Y;

                        px += o.X;
                        py += o.Y;

                        component2D.Position = new Point(px, py);
                    }
                    else
                    {
                        var px = newPoint.X;
                        var py = newPoint.Y;

                        component2D.Position = new Point(px, py);
                    }
                }
            }
            else
            {
                // mouse over something unmatchable
                if (component2D.SnapAngle != 0)  // only do once per drag
                {
                    // reset the angle back to 0, for Ground Plane Mate items
                    component2D.SnapAngle = 0;
                }
                // Bug 395: Moved adding feature into here to avoid a tiny shift in position when dropping item with no mouse movement
                component2D.Position = new Point(MousePointPosition.X, MousePointPosition.Y) + f;
                // With no snap found, the part follows the mouse plus the grab offset and falls
                // back to its stored ZIndex.
                component2D.SetValue(Panel.ZIndexProperty, component2D.ZIndex);
            }

            // Bug 617 - Drag & Dropping causing viewport Refresh bug
            if (this.ParentTab.ViewPortPopup)
            {
                // The recolor and ground-plane rebuild run on every move while the viewport popup
                // is open.
                DesignTabFunctions.RecolorAllUsingScheme(this.ParentTab, this.ParentTab.KCD_Data.ColorScheme);
                DesignTabFunctions.ClearAndCreateGroundPlane(this.ParentTab, this.ParentTab.GroundPlaneOffset);
            }
        }
        #endregion
    }
}
