/*
 * Checks the components on a 2D design canvas for unmet mating rules and places warning markers on
 * the canvas. It also finds snap targets between mate points and adds posts to a component.
 * EvaluateMatingRules groups every mate point by its rounded canvas coordinate. It then asks
 * EvaluateComponentMatePoint about each component at each point; a false result comes with a
 * "[CAUTION]" message that becomes the marker's tooltip and tag. EvaluateAttachments adds blue
 * markers for mated components that have no attachment. FindNearestMatePoints and
 * CheckIfMatePossible walk the same mate-type rules from
 * ComponentDataDictionary.Instance.MateTypeRules, matching a rule's Name and MatesWith attributes
 * against the two mate types.
 */
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.XML;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Canvas = System.Windows.Controls.Canvas;
using Line = System.Windows.Shapes.Line;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for PanelControl2D.xaml
    /// </summary>
    public partial class PanelControl2D : Canvas
    {
        /// <summary>
        /// Makes one pass over the components to fill two maps, then evaluates every collected
        /// point, not only shared ones. A point touched by only one component has no partner to
        /// test against, so that component fails unless it mates with posts. A marker is added only
        /// when at least one component at the point fails.
        /// </summary>
        private void EvaluateMatingRules()
        {
            Dictionary<Point, List<Component2D>> pointsWithOverlap = new Dictionary<Point, List<Component2D>>();
            Dictionary<Guid, Dictionary<Point, double>> PointHeightsByID = new Dictionary<Guid, Dictionary<Point, double>>();
            // Families are compared in upper case, so this exclusion ignores the case of the
            // stored family name.
            List<string> ExceptionList = new List<string>() { "POSTS", "POST CAPS", "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP" };
            var components = from child in Children.Cast<UIElement>() where child is Component2D && !ExceptionList.Contains((child as Component2D).Family.ToUpper()) select child as Component2D;
            List<Component2D> designComponents = components.ToList();
            foreach (Component2D component2D in designComponents)
            {
                foreach (MatePoint matePoint in component2D.MatePoints)
                {
                    // Converts the mate point into this canvas's coordinates and rounds it to
                    // whole units, so points from different components that land close together
                    // share one dictionary key. For example, 100.4 and 99.6 both become 100.
                    // Math.Round rounds halves to even by default, so 100.5 becomes 100 and 101.5
                    // becomes 102.
                    Point matePointInScreenCoords = component2D.TranslatePoint(matePoint.Point, this);
                    matePointInScreenCoords.X = Math.Round(matePointInScreenCoords.X, 0);
                    matePointInScreenCoords.Y = Math.Round(matePointInScreenCoords.Y, 0);
                    if (!pointsWithOverlap.ContainsKey(matePointInScreenCoords))
                    {
                        pointsWithOverlap.Add(matePointInScreenCoords, new List<Component2D>(new List<Component2D>() { component2D}));
                    }
                    else
                    {
                        pointsWithOverlap[matePointInScreenCoords].Add(component2D);
                    }
                    // Heights are stored per component ID and per rounded point. If two mate
                    // points of the same component round to the same spot, the first height is
                    // kept.
                    if (!PointHeightsByID.ContainsKey(component2D.ID))
                        PointHeightsByID.Add(component2D.ID, new Dictionary<Point, double>() { { matePointInScreenCoords, matePoint.Height } });
                    else
                    {
                        if (!PointHeightsByID[component2D.ID].ContainsKey(matePointInScreenCoords))
                            PointHeightsByID[component2D.ID].Add(matePointInScreenCoords, matePoint.Height);
                    }
                }
            }
            foreach (var point in pointsWithOverlap)
            {
                ExclamationPoint ep = new ExclamationPoint();
                // The 5-unit offset places the marker around the point, and the large Z index
                // draws it above the components.
                Canvas.SetTop(ep, point.Key.Y - 5);
                Canvas.SetLeft(ep, point.Key.X - 5);
                Panel.SetZIndex(ep, 5000);
                // Starting both values as empty strings lets the loop append messages, and lets
                // the length check below tell whether any failure was recorded.
                ep.ToolTip = string.Empty;
                ep.Tag = string.Empty;
                foreach (Component2D component in point.Value)
                {
                    // Besides the families already filtered out, this skips any family containing
                    // REVOLUTION and any RAMPS component whose design height is zero.
                    if (ExceptionList.Contains(component.Family.ToUpper()) || component.Family.ToUpper().Contains("REVOLUTION") || (component.Family.ToUpper() == "RAMPS" && component.DesignHeight == 0))
                        continue;
                    string strErrorMessage = string.Empty;
                    if (!EvaluateComponentMatePoint(component, point.Key, point.Value, PointHeightsByID, ref strErrorMessage))
                    {
                        // Every failure message starts with "[CAUTION] " (ten characters), so
                        // removing them leaves the tooltip text starting at "|name|".
                        string tooltip = strErrorMessage.Remove(0, 10);
                        ep.ToolTip = ep.ToolTip?.ToString() + CleanToolTip(tooltip);
                        // The tag keeps the full messages, prefix included, one after another for
                        // every failing component at this point.
                        ep.Tag = ep.Tag?.ToString() + strErrorMessage;
                        // Every message built by EvaluateComponentMatePoint begins with
                        // "[CAUTION]", so any failure at this point turns the backdrop orange.
                        if (ep.Tag.ToString().Contains("[CAUTION]"))
                            ep.ErrorBackdrop.Fill = Brushes.Orange;
                    }
                }
                if (ep.Tag.ToString().Length > 0)
                    Children.Add(ep);
            }
        }

        /// <summary>
        /// Runs the same grouping and per-component checks as EvaluateMatingRules, but adds no
        /// markers to the canvas.
        /// </summary>
        public void EvaluateMatesPoints()
        {
            Dictionary<Point, List<Component2D>> pointsWithOverlap = new Dictionary<Point, List<Component2D>>();
            Dictionary<Guid, Dictionary<Point, double>> PointHeightsByID = new Dictionary<Guid, Dictionary<Point, double>>();
            List<string> ExceptionList = new List<string>() { "POSTS", "POST CAPS", "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP" };
            var components = from child in Children.Cast<UIElement>() where child is Component2D && !ExceptionList.Contains((child as Component2D).Family.ToUpper()) select child as Component2D;
            List<Component2D> designComponents = components.ToList();
            foreach (Component2D component2D in designComponents)
            {
                foreach (MatePoint matePoint in component2D.MatePoints)
                {
                    // Uses the same coordinate conversion and whole-unit rounding as
                    // EvaluateMatingRules, so both methods group the points identically.
                    Point matePointInScreenCoords = component2D.TranslatePoint(matePoint.Point, this);
                    matePointInScreenCoords.X = Math.Round(matePointInScreenCoords.X, 0);
                    matePointInScreenCoords.Y = Math.Round(matePointInScreenCoords.Y, 0);
                    if (!pointsWithOverlap.ContainsKey(matePointInScreenCoords))
                    {
                        pointsWithOverlap.Add(matePointInScreenCoords, new List<Component2D>(new List<Component2D>() { component2D }));
                    }
                    else
                    {
                        pointsWithOverlap[matePointInScreenCoords].Add(component2D);
                    }
                    if (!PointHeightsByID.ContainsKey(component2D.ID))
                        PointHeightsByID.Add(component2D.ID, new Dictionary<Point, double>() { { matePointInScreenCoords, matePoint.Height } });
                    else
                    {
                        if (!PointHeightsByID[component2D.ID].ContainsKey(matePointInScreenCoords))
                            PointHeightsByID[component2D.ID].Add(matePointInScreenCoords, matePoint.Height);
                    }
                }
            }
            foreach (var point in pointsWithOverlap)
            {
                foreach (Component2D component in point.Value)
                {
                    if (ExceptionList.Contains(component.Family.ToUpper()) || component.Family.ToUpper().Contains("REVOLUTION") || (component.Family.ToUpper() == "RAMPS" && component.DesignHeight == 0))
                        continue;
                    string strErrorMessage = string.Empty;
                    if (!EvaluateComponentMatePoint(component, point.Key, point.Value, PointHeightsByID, ref strErrorMessage))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Looks at components on the parent tab's design panel that accept attachments, meaning
        /// they have a non-empty AllowedAttachments list or an attachment filename. Mated ones that
        /// no attachment component lists as a dependent get a marker. The components are read from
        /// ParentTab.DesignPanel, while the markers are added to this canvas's Children.
        /// </summary>
        private void EvaluateAttachments()
        {
            try
            {
                if (ParentTab != null)
                {
                    var attachableComponents = from comp2d in ParentTab.DesignPanel.Children.Cast<UIElement>() where comp2d is Component2D && ((comp2d as Component2D).AllowedAttachments.Count > 0 || (comp2d as Component2D).AttachmentFilename != string.Empty) select comp2d as Component2D;
                    var attachments = from comp2d in ParentTab.DesignPanel.Children.Cast<UIElement>() where comp2d is Component2D && (comp2d as Component2D).IsAttachment select comp2d as Component2D;
                    List<Component2D> availableAttachablesToAdd = new List<Component2D>();
                    foreach (Component2D item in attachableComponents)
                    {
                        // Unmated components are never flagged, however their attachments stand.
                        if (!Utilities.Utilities.IsMated(item, ParentTab))
                        {
                            continue;
                        }
                        // When the panel holds no attachment components at all, every mated
                        // attachable component is flagged without searching.
                        if (attachments.Count() > 0)
                        {
                            // Finds the attachment components whose DependentComponents list
                            // contains this component's ID. If there are none, the component
                            // counts as missing its attachment.
                            var thisAttachmentCanvas = from comp2d in ParentTab.DesignPanel.Children.Cast<UIElement>() where comp2d is Component2D && (comp2d as Component2D).IsAttachment && (comp2d as Component2D).DependentComponents.Count > 0 && (comp2d as Component2D).DependentComponents.Contains(item.ID) select comp2d as Component2D;

                            if (thisAttachmentCanvas.Count() == 0)
                            {
                                availableAttachablesToAdd.Add(item);
                            }
                        }
                        else
                            availableAttachablesToAdd.Add(item);
                    }
                    for (int i = 0; i <= availableAttachablesToAdd.Count - 1; i++)
                    {
                        ExclamationPoint ep = new ExclamationPoint();
                        // Places the marker at the component's Position, offset by 5 units the
                        // same way as the mating markers.
                        Canvas.SetTop(ep, availableAttachablesToAdd[i].Position.Y - 5);
                        Canvas.SetLeft(ep, availableAttachablesToAdd[i].Position.X - 5);
                        Panel.SetZIndex(ep, 5000);
                        ep.ToolTip = $"Attachment Expected";
                        ep.Tag = $"[CAUTION] |{availableAttachablesToAdd[i].ComponentName}| expected attachment not found.";
                        // The blue backdrop sets missing-attachment markers apart from the orange
                        // mating cautions.
                        ep.ErrorBackdrop.Fill = Brushes.DeepSkyBlue;
                        if (ep.Tag.ToString().Length > 0)
                            Children.Add(ep);
                    }
                }
            } catch (Exception ex)
            {
                // Any exception is written to the console and swallowed, so markers added before
                // the failure stay on the canvas.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the component at this point finds a partner that satisfies one of its
        /// MatesWith rules. Otherwise it fills strErrorMessage with a "[CAUTION]" text that names
        /// the expected partners and heights, and returns false. The components list holds
        /// everything grouped at the same rounded point.
        /// </summary>
        public bool EvaluateComponentMatePoint(Component2D component2D, Point matePoint, List<Component2D> components, Dictionary<Guid, Dictionary<Point, double>> PointHeightsByID, ref string strErrorMessage)
        {
            // Only the exact keys "Posts" and "POSTS" are checked. A component with either key
            // passes at every point without any partner being examined.
            if (component2D.MatesWith.ContainsKey("Posts") || component2D.MatesWith.ContainsKey("POSTS"))
            {
                return true;
            }
            Dictionary<string, Point> VariableMatePointsFound = new Dictionary<string, Point>();
            Dictionary<string, Point> VariableMatePointsFoundWithinRange = new Dictionary<string, Point>();

            // Holds the point returned by TestVariableMatePointHeights. A variable rule passes
            // only when this point is not the origin and the within-range dictionary comes back
            // empty.
            Point AWK = new Point();
            foreach (Component2D component2d in components)
            {
                // Skipping the component itself means a point it occupies alone can never produce
                // a match.
                if (component2d.ID == component2D.ID)
                    continue;

                // MatesWith is keyed by partner family, so only components whose family appears as
                // a key are tested.
                if (component2D.MatesWith.ContainsKey(component2d.Family))
                {
                    switch (component2D.MatesWith[component2d.Family].Type)
                    {
                        case MatingRuleType.Variable:
                            {
                                // Both out dictionaries are replaced on each variable-rule
                                // partner. After the loop they hold the results of the last
                                // partner tested, and the message below uses them.
                                AWK = TestVariableMatePointHeights(component2D, component2d, out VariableMatePointsFound, out VariableMatePointsFoundWithinRange);
                                if ((AWK != new Point(0, 0) && VariableMatePointsFoundWithinRange.Count == 0))
                                {
                                    return true;
                                }
                                break;
                            }
                        case MatingRuleType.Explicit:
                            {
                                // An explicit rule needs the rule value to equal the partner's
                                // design height exactly. For example, a value of 36 passes a
                                // partner at 36 and fails one at 35.
                                if (component2D.MatesWith[component2d.Family].Value == component2d.DesignHeight)
                                    return true;
                                break;
                            }
                    }
                }
            }
            // The dictionary keys hold a height in the segment after the first '|', and that
            // segment is parsed as an integer. The height is 0 when nothing was found. A
            // within-range entry, when present, takes precedence over the plain one.
            int heightOfFoundMate = VariableMatePointsFound.Count > 0 ? Convert.ToInt32(VariableMatePointsFound.First().Key.Split('|')[1].Trim()) : 0;
            if (VariableMatePointsFoundWithinRange.Count > 0)
                heightOfFoundMate = VariableMatePointsFoundWithinRange.Count > 0 ? Convert.ToInt32(VariableMatePointsFoundWithinRange.First().Key.Split('|')[1].Trim()) : 0;
            // The message is wrapped in square brackets as "[CAUTION] |name| expected to mate with
            // [...]". Callers strip the first ten characters to build the tooltip and keep the
            // full text as the tag.
            strErrorMessage = string.Format("[CAUTION] |{0}| expected to mate with [", component2D.ComponentName);
            // With more than ten rules, one generic phrase is used: the component's own design
            // height plus the found height. For example, design height 30 and found height 6 give
            // 36".
            if (component2D.MatesWith.Count > 10)
            {
                strErrorMessage += string.Format("a component at the height of {0}\"", component2D.DesignHeight + heightOfFoundMate);
            }
            else if (component2D.MatesWith.Count > 1 && !(component2D.MatesWith.Count > 10))
            {
                // With two to ten rules, one clause is added per rule, each followed by ", " so
                // the final trim can remove the trailing separator.
                foreach (var item in component2D.MatesWith)
                {
                    switch (item.Value.Type)
                    {
                        case MatingRuleType.Variable:
                            {
                                // A variable rule with value 0 prints a single height. Otherwise
                                // the text shows a low bound, never below 6, and a high bound in
                                // parentheses. For example, design 30, found 0 and value 4 give
                                // 26" (34). Design 4, found 0 and value 4 give 6" (8).
                                if(item.Value.Value == 0)
                                    strErrorMessage += string.Format("{0} at the height of {1}\", ", item.Key, (component2D.DesignHeight + heightOfFoundMate));
                                else
                                    strErrorMessage += string.Format("{0} at the height of {1}\" ({2}), ", item.Key, Math.Max(6, component2D.DesignHeight + heightOfFoundMate - item.Value.Value), (component2D.DesignHeight + heightOfFoundMate + item.Value.Value));
                                break;
                            }
                        case MatingRuleType.Explicit:
                            {
                                // An explicit clause prints the rule value plus the found height,
                                // not the component's own design height.
                                strErrorMessage += string.Format("{0} at the height of {1}\", ", item.Key, (item.Value.Value + heightOfFoundMate));
                                break;
                            }
                    }
                }
            }
            else if (component2D.MatesWith.Count == 1)
            {
                // With exactly one rule, the text names that rule's family at the component's
                // design height plus the found height.
                strErrorMessage += string.Format("{0} at the height of {1}\"", component2D.MatesWith.First().Key, (component2D.DesignHeight + heightOfFoundMate));
            }
            // Removes the trailing ", " and closes the bracket. When MatesWith is empty, none of
            // the branches above run, and the text ends in "[]".
            strErrorMessage = strErrorMessage.TrimEnd(' ', ',') + "]";
            return false;

        }

        /// <summary>
        /// For each mate point of the moving component, rotates that point around the given
        /// insertion position. It then compares the result with every eligible component's mate
        /// points in canvas coordinates. It keeps the closest pair within 8 units whose mate types
        /// pass the rules. When nothing qualifies, the method returns false, matingComponent is a
        /// new empty Component2D, both indexes are 0, and nearest is (0,0).
        /// </summary>
        private bool FindNearestMatePoints(Component2D component2D, Point insertionPointPosition, out int matePointIndex1, out Component2D matingComponent, out int matePointIndex2, out Point nearest)
        {
            // This flag is set to true here and never changed, so the allowed-families step always
            // runs during the rule walk.
            bool EnteringDesignPanel = true;
            string strMateType = null;
            string strMateWithType = null;
            Point nearestFound = new Point();
            double distance = Double.MaxValue;
            matingComponent = new Component2D();
            matePointIndex1 = 0;
            matePointIndex2 = 0;
            // Top-view site canvases and components with no MatesWith entries skip the search
            // entirely and return false.
            if (!component2D.IsTopViewSiteCanvas && component2D.MatesWith.Count > 0)
            {
                for (int i = 0; i < component2D.MatePoints.Count; i++)
                {
                    // Matrix.Transform on a Vector ignores the matrix offset, so only the angle of
                    // RotateAt affects the result. For example, an offset of (10,0) with a
                    // rotation of 90 becomes (0,-10) and is then added to the insertion position.
                    Vector p1 = component2D.MatePoints[i].Point - component2D.InsertionPoint;
                    // A mate point with no type is treated as "DEFAULT", which must then match a
                    // rule name or MatesWith entry to snap.
                    if (component2D.MatePoints[i].MateType != null)
                        strMateType = component2D.MatePoints[i].MateType;
                    else
                        strMateType = "DEFAULT";
                    Matrix rotationMatrix = Matrix.Identity;
                    rotationMatrix.RotateAt(-component2D.Rotation, insertionPointPosition.X, insertionPointPosition.Y);
                    Vector rp1 = rotationMatrix.Transform(p1);
                    Point mp1 = insertionPointPosition + rp1;
                    Point nearestCandidate = mp1;
                    foreach (UIElement element in Children)
                    {
                        if (element is Component2D component2d)
                        {
                            if (component2d.ID == component2D.ID)
                            {
                                continue;
                            }
                            // Holding Shift leaves out components whose family IsRoofOrShade
                            // accepts.
                            if (Keyboard.Modifiers == ModifierKeys.Shift && IsRoofOrShade(component2d.Family))
                            {
                                continue;
                            }
                            if (!Component2D.ComponentsCanMate(component2D, component2d))
                            {
                                continue;
                            }
                            // When the layer filter button is checked, only components on the same
                            // layer as the moving one are candidates.
                            if (ParentTab.btnLayerFilter.IsChecked.GetValueOrDefault() && component2D.Layer != component2d.Layer)
                            {
                                continue;
                            }
                            for (int j = 0; j < component2d.MatePoints.Count; j++)
                            {
                                Point cpp = component2d.MatePoints[j].Point;
                                // The candidate mate point is converted to this canvas's
                                // coordinates without rounding, unlike the grouping done in
                                // EvaluateMatingRules.
                                Point tcpp = component2d.TranslatePoint(cpp, this);
                                Vector v1 = tcpp - nearestCandidate;
                                // The distance is shared across all mate points of the moving
                                // component, so the result is the single nearest accepted pair
                                // overall. On a tie, the pair found first is kept because the
                                // comparison is strict.
                                if (v1.Length <= 8 && v1.Length < distance)  // is snapping near enough????
                                {
                                    if (component2d.MatePoints[j].MateType != null)
                                        strMateWithType = component2d.MatePoints[j].MateType;
                                    else
                                        strMateWithType = "DEFAULT";
                                    bool MatePossible = false;
                                    // A rule matches when the candidate point's type equals the
                                    // rule's Name and the moving point's type equals its MatesWith
                                    // value, ignoring case. A comma-separated MatesWith value is
                                    // tested entry by entry in the else branch.
                                    foreach (var element2 in ComponentDataDictionary.Instance.MateTypeRules)
                                    {
                                        if (!(element2.Attribute("MatesWith").Value.Contains(",")))
                                        {
                                            bool allowedFamily = false;
                                            List<string> allowedFamilies = new List<string>();
                                            if (EnteringDesignPanel)
                                            {
                                                // An empty AllowedFamilies value lets any family
                                                // through. Otherwise the value is split on commas
                                                // into a list.
                                                string strAllowedFamilies = (element2.Attribute("AllowedFamilies")).Value.ToString() != null ? (element2.Attribute("AllowedFamilies")).Value.ToString() : "";
                                                if (strAllowedFamilies != "")
                                                    allowedFamilies = strAllowedFamilies.Split(',').ToList();
                                                else
                                                    allowedFamily = true;
                                            }
                                            else
                                                allowedFamily = true;
                                            if (strMateWithType.ToUpper() == element2.Attribute("Name").Value.ToUpper() && strMateType.ToUpper() == element2.Attribute("MatesWith").Value.ToUpper())
                                            {
                                                if (EnteringDesignPanel)
                                                {
                                                    if (allowedFamilies.Count > 0)
                                                    {
                                                        foreach (string family in allowedFamilies)
                                                        {
                                                            // The upper-cased family is compared with each list
                                                            // entry exactly as written. An entry therefore only
                                                            // matches if it is upper case and has no spaces
                                                            // around the commas.
                                                            if (component2D.Family.ToUpper() == family)
                                                            {
                                                                allowedFamily = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        allowedFamily = true;
                                                    }
                                                }
                                                else
                                                    allowedFamily = true;
                                                // The first matching rule whose family check passes
                                                // sets MatePossible and ends the rule walk.
                                                if (MatePossible == false && allowedFamily == true)
                                                {
                                                    MatePossible = true;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            bool allowedFamily = false;
                                            // Each comma-separated entry is tested against the
                                            // moving point's type. The allowed-families list is
                                            // read again for every entry, with the same result
                                            // each time.
                                            List<string> MatesWithList = (element2.Attribute("MatesWith").Value.ToString().Split(',')).ToList();
                                            List<string> allowedFamilies = new List<string>();
                                            foreach (string item in MatesWithList)
                                            {
                                                if (EnteringDesignPanel)
                                                {
                                                    string strAllowedFamilies = (element2.Attribute("AllowedFamilies")).Value.ToString() != null ? (element2.Attribute("AllowedFamilies")).Value.ToString() : "";
                                                    if (strAllowedFamilies != "")
                                                        allowedFamilies = strAllowedFamilies.Split(',').ToList();
                                                    else
                                                        allowedFamily = true;
                                                }
                                                else
                                                    allowedFamily = true;
                                                if (strMateWithType.ToUpper() == element2.Attribute("Name").Value.ToUpper() && strMateType.ToUpper() == item.ToUpper())
                                                {
                                                    if (EnteringDesignPanel)
                                                    {
                                                        if (allowedFamilies.Count > 0)
                                                        {
                                                            foreach (string family in allowedFamilies)
                                                            {
                                                                if (component2D.Family.ToUpper() == family)
                                                                {
                                                                    allowedFamily = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            allowedFamily = true;
                                                        }
                                                    }
                                                    else
                                                        allowedFamily = true;
                                                    if (MatePossible == false && allowedFamily == true)
                                                    {
                                                        MatePossible = true;
                                                        // This break only leaves the entry loop. The outer
                                                        // rule loop goes on, but MatePossible stays true.
                                                        break;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                    if (strMateType.ToUpper() == null && strMateWithType.ToUpper() == null)
                                        MatePossible = true;
                                    // An accepted candidate becomes the new best pair, and its
                                    // distance tightens the bound for all later candidates.
                                    if (MatePossible)
                                    {
                                        matingComponent = component2d;
                                        nearestFound = tcpp;
                                        distance = v1.Length;
                                        matePointIndex1 = i;
                                        matePointIndex2 = j;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            nearest = nearestFound;
            // The distance only drops below MaxValue when a candidate is accepted, so the method
            // returns true exactly when a pair was recorded.
            if (distance < Double.MaxValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the same mate-type rules as the snap search, using the given flag in place of the
        /// allowed-families step. It returns MatePossible as updated by the matching rules.
        /// </summary>
        public bool CheckIfMatePossible(Component2D component2D, bool UseAllowedFamiliesRule, string componentToTestMateType, string component_2dMateType, bool MatePossible)
        {
            bool matePointFound = false;
            // Follows the same rule walk as FindNearestMatePoints, with componentToTestMateType
            // matched against the rule's Name and component_2dMateType matched against its
            // MatesWith entries.
            foreach (var element2 in ComponentDataDictionary.Instance.MateTypeRules)
            {
                if (!(element2.Attribute("MatesWith").Value.Contains(",")))
                {
                    bool allowedFamily = false;
                    List<string> allowedFamilies = new List<string>();
                    // UseAllowedFamiliesRule takes the place of the fixed flag used in the snap
                    // search. When it is false, every family passes.
                    if (UseAllowedFamiliesRule)
                    {
                        string strAllowedFamilies = (element2.Attribute("AllowedFamilies")).Value.ToString() != null ? (element2.Attribute("AllowedFamilies")).Value.ToString() : "";
                        if (strAllowedFamilies != "")
                            allowedFamilies = strAllowedFamilies.Split(',').ToList();
                        else
                            allowedFamily = true;
                    }
                    else
                        allowedFamily = true;
                    // Mate types are compared in upper case, so "default" and "DEFAULT" match the
                    // same rule.
                    if (componentToTestMateType.ToUpper() == element2.Attribute("Name").Value.ToUpper() && component_2dMateType.ToUpper() == element2.Attribute("MatesWith").Value.ToUpper())
                    {
                        if (UseAllowedFamiliesRule)
                        {
                            if (allowedFamilies.Count > 0)
                            {
                                foreach (string family in allowedFamilies)
                                {
                                    if (component2D.Family.ToUpper() == family)
                                    {
                                        allowedFamily = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                allowedFamily = true;
                            }
                        }
                        else
                            allowedFamily = true;
                        // Rules can only turn MatePossible from false to true. A caller that
                        // passes true always gets true back, whatever the rules say.
                        if (MatePossible == false && allowedFamily == true)
                        {
                            MatePossible = true;
                            break;
                        }
                    }
                }
                else
                {
                    bool allowedFamily = false;
                    List<string> MatesWithList = (element2.Attribute("MatesWith").Value.ToString().Split(',')).ToList();
                    List<string> allowedFamilies = new List<string>();
                    foreach (string item in MatesWithList)
                    {
                        if (UseAllowedFamiliesRule)
                        {
                            string strAllowedFamilies = (element2.Attribute("AllowedFamilies")).Value.ToString() != null ? (element2.Attribute("AllowedFamilies")).Value.ToString() : "";
                            if (strAllowedFamilies != "")
                                allowedFamilies = strAllowedFamilies.Split(',').ToList();
                            else
                                allowedFamily = true;
                        }
                        else
                            allowedFamily = true;
                        if (componentToTestMateType.ToUpper() == element2.Attribute("Name").Value.ToUpper() && component_2dMateType.ToUpper() == item.ToUpper())
                        {
                            if (UseAllowedFamiliesRule)
                            {
                                if (allowedFamilies.Count > 0)
                                {
                                    foreach (string family in allowedFamilies)
                                    {
                                        if (component2D.Family.ToUpper() == family)
                                        {
                                            allowedFamily = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    allowedFamily = true;
                                }
                            }
                            else
                                allowedFamily = true;
                            if (MatePossible == false && allowedFamily == true)
                            {
                                MatePossible = true;
                                // This break only leaves the entry loop, and the remaining rules
                                // are still walked with MatePossible already set to true.
                                break;
                            }
                        }
                    }

                }
            }
            return MatePossible;
        }

        /// <summary>
        /// Adds one post for each entry in PostLocations and one RV post for each entry in
        /// RVPostLocations. This differs from AddPosts only in the fourth argument passed to
        /// AddPost, which is false here.
        /// </summary>
        public void AddInitialPosts(Component2D component2D, bool AddCaps)
        {
            foreach (PostInformation postLocation in component2D.PostLocations)
            {
                AddPost(component2D, postLocation, AddCaps, false);
            }
            foreach (PostInformation postLocation in component2D.RVPostLocations)
            {
                AddRVPost(component2D, postLocation, false);
            }
            // DisplayErrors is called once, after both loops have added every post.
            Errors.Instance.DisplayErrors();
        }

        /// <summary>
        /// Matches AddInitialPosts except that AddPost gets true as its fourth argument. The RV
        /// posts still get false.
        /// </summary>
        public void AddPosts(Component2D component2D, bool AddCaps)
        {
            foreach (PostInformation postLocation in component2D.PostLocations)
            {
                AddPost(component2D, postLocation, AddCaps, true);
            }
            foreach (PostInformation postLocation in component2D.RVPostLocations)
            {
                AddRVPost(component2D, postLocation, false);
            }
            Errors.Instance.DisplayErrors();
        }
    }
}
