/*
 * Draws numbered footing labels onto the output design panel, and dims, hides or restores the
 * component geometry drawn there. Both LabelFootings overloads order the footing points from
 * _FootingPointsList with post footings first and each group sorted left to right by X. Each
 * builds one tagged Canvas of TextBlocks that hold a sequence number plus a letter matched through
 * uniqueFootingTypes, and post footings with a height get a second, rounded number.
 * RemoveFootingLabelsCanvas finds those canvases by their tag and takes them off OT_DesignPanel.
 * HideGeometry and HideGeometryAsync save each path's stroke and fill as text in its Tag before
 * changing them, and ShowGeometry reads that Tag back, so a hide must come before the matching
 * show.
 */
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PlayDesigner.Data_Structures;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Drawing.Printing;
using PlayDesigner.Utilities;
using System.Drawing.Drawing2D;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Shapes;
using HtmlAgilityPack;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        #region Methods

        /// <summary>
        /// This method will find all of the footing points, order them from the left of the X to the right with the post footings first, and label the footings with a number beside them
        /// </summary>
        private void LabelFootings()
        {
            // The "FOOTING_LABELS" tag is what RemoveFootingLabelsCanvas matches on, so every
            // label canvas must carry it to be removable later.
            Canvas FootingHashMarkCanvas = new Canvas() { Margin = new Thickness(0, 0, 0, 0), Tag = "FOOTING_LABELS" };
            // FootingType is compared upper-cased, so "PostFooting" and "POSTFOOTING" both land
            // here; this query and the next split the points into two complementary groups, each
            // ordered by X ascending.
            List<FootingPoint> leftFootingsList = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() == "POSTFOOTING").OrderBy(vt => vt.Point.X).ToList();
            List<FootingPoint> bottomFootingsList = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() != "POSTFOOTING").OrderBy(vt => vt.Point.X).ToList();


            // Union yields the post-footing group first and then the rest, each in X order, and
            // drops any element equal to one already yielded; a footing's position here becomes
            // its label number.
            var orderedFootPoints = leftFootingsList.Union(bottomFootingsList).ToList();

            for (int i = 0; i < orderedFootPoints.Count; i++)
            {
                var index = i;
                var fp = orderedFootPoints[i];
                // Deferred query of known footing kinds whose type (case-insensitive), width,
                // length, depth and mount type all equal this footing's; it is re-run by each
                // ToList, Count and First call below.
                var uniqueFootingType = uniqueFootingTypes.Values.Cast<FootingPoint>().Where(pt => pt.FootingType.ToUpper() == fp.FootingType.ToUpper() && pt.FootingWidth == fp.FootingWidth && pt.FootingLength == fp.FootingLength && pt.FootingDepth == fp.FootingDepth && pt.MountingType == fp.MountingType);

                // The default text is just the 1-based position, offset 1.5 right and 1.5 down
                // from the footing point so the number sits beside the marker rather than on it.
                TextBlock legendLetter = new TextBlock()
                {
                    Text = string.Format("{0}", (index + 1).ToString()),
                    FontSize = 6.5,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                    Margin = new Thickness(fp.Point.X + 1.5, fp.Point.Y + 1.5, 0, 0)
                };

                if (true)
                {
                    // Fixed EFO footings have their label pushed further right, to X + 3 instead
                    // of X + 1.5.
                    if (fp.FootingType.ToUpper() == "EFO" && fp.MountingType == ActiveMountEnum.Fixed)
                        legendLetter.Margin = new Thickness(fp.Point.X + 3, fp.Point.Y + 1.5, 0, 0);
                }

                // With exactly one matching kind, its Letter is appended; for example the fifth
                // footing (index 4) with letter "B" reads "5B".
                if (uniqueFootingType.ToList().Count == 1)
                {
                    legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), uniqueFootingType.First().Letter);
                }
                else if (uniqueFootingType.Count() > 0)
                {
                    // Several kinds share the same type and dimensions, so this loop narrows them
                    // by part number and file names; the continue cases let a later entry
                    // overwrite the text, while each break ends the search at the entry it
                    // accepts.
                    foreach (var c in uniqueFootingType.ToList())
                    {
                        // A footing whose part number is not "None" takes the letter of an entry
                        // with the same part number.
                        if (fp.SM_PartNumber != "None" && fp.SM_PartNumber == c.SM_PartNumber)
                        {
                            legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                            continue;
                        }
                        // A post file name containing "-RV5-" pairs with any entry whose part
                        // number contains "-RV".
                        if (fp.PostFilename.Contains("-RV5-") && c.SM_PartNumber.Contains("-RV"))
                        {
                            legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                            continue;
                        }
                        // For non-slide components, looked up by Filename in
                        // ComponentDataDictionary, "-RV5-" posts take an "-RV" entry, and other
                        // posts take a non-"-RV" entry with the same part number.
                        if (fp.FootingType.ToUpper() == c.FootingType.ToUpper() && ComponentDataDictionary.Instance.ContainsKey(fp.Filename) && !ComponentDataDictionary.Instance[fp.Filename].Family.ToUpper().Contains("SLIDE"))
                        {
                            if (fp.PostFilename.Contains("-RV5-") && c.SM_PartNumber.Contains("-RV"))
                            {
                                legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                                break;
                            }
                            else if (!fp.PostFilename.Contains("-RV5-") && !c.SM_PartNumber.Contains("-RV"))
                            {
                                if (fp.SM_PartNumber == c.SM_PartNumber)
                                {
                                    legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                                    break;
                                }
                            }
                        }
                        else if (fp.FootingType.ToUpper() == c.FootingType.ToUpper() && ComponentDataDictionary.Instance.ContainsKey(fp.Filename) && ComponentDataDictionary.Instance[fp.Filename].Family.ToUpper().Contains("SLIDE"))
                        {
                            // For slide components, only entries whose part number contains "FS"
                            // and equals the footing's part number qualify.
                            if (c.SM_PartNumber.Contains("FS"))
                            {
                                if (fp.SM_PartNumber == c.SM_PartNumber)
                                {
                                    legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When no kind matched, only surface-mounted footings get a suffix: the
                    // FDTableDictionary value for the upper-cased type, or else the upper-cased
                    // type itself. Other mount types keep the bare number.
                    if (orderedFootPoints[i].MountingType == ActiveMountEnum.Surface)
                    {
                        var footingType = FDTableDictionary.ContainsKey(orderedFootPoints[i].FootingType.ToUpper()) ? FDTableDictionary[orderedFootPoints[i].FootingType.ToUpper()] : orderedFootPoints[i].FootingType.ToUpper();

                        legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), footingType);
                    }
                }
                FootingHashMarkCanvas.Children.Add(legendLetter);

                var postHeightText = string.Empty;
                // Post footings with a positive PostHeight get a second label above the point.
                if (fp.FootingType.ToUpper() == "POSTFOOTING" && fp.PostHeight > 0)
                {
                    // Math.Round rounds half to even here; for example PostHeight 31 gives (31 +
                    // 41) / 12 = 6, and 13 gives 54 / 12 = 4.5, which rounds to 4.
                    var frnch = Math.Round((Convert.ToDouble(fp.PostHeight) + 41) / 12, 0);


                    // File names containing "-RV" instead use PostHeight + 42 with no division, so
                    // 31 gives 73.
                    if (fp.Filename.Contains("-RV"))
                        frnch = Math.Round(Convert.ToDouble(fp.PostHeight) + 42, 0);

                    postHeightText = frnch.ToString();
                    // The height label is placed 3 left of and 10.5 above the point, on the
                    // opposite side from the sequence label.
                    TextBlock numberLabel = new TextBlock()
                    {
                        Text = postHeightText,
                        FontSize = 6.5,
                        FontWeight = FontWeights.Normal,
                        FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                        Margin = new Thickness(fp.Point.X - 3, fp.Point.Y - 10.5, 0, 0)
                    };
                    TextBlock numberLabel2 = numberLabel;
                    FootingHashMarkCanvas.Children.Add(numberLabel2);
                }
            }
            // One canvas holds all the labels and is added to OT_DesignPanel on every call, so
            // RemoveFootingLabelsCanvas has to run before relabelling or the copies stack.
            OT_DesignPanel.Children.Add(FootingHashMarkCanvas);
        }

        /// <summary>
        /// Labels footings the same way as the parameterless overload, except that the footing
        /// whose Point equals origin.Point is numbered 1 and excluded from both sorted groups.
        /// </summary>
        private void LabelFootings(XYD origin)
        {
            Canvas FootingHashMarkCanvas = new Canvas() { Margin = new Thickness(0, 0, 0, 0), Tag = "FOOTING_LABELS" };
            List<FootingPoint> leftFootingsList = new List<FootingPoint>();
            List<FootingPoint> bottomFootingsList = new List<FootingPoint>();

            FootingPoint fpBasedOnOrigin = new FootingPoint();//V4.2.1.9 we're placing the original footing point into a variable

            // The search stops at the first footing found at the origin; any others at that same
            // point are also filtered out of both groups below.
            foreach (FootingPoint fp in _FootingPointsList)
            {
                if (fp.Point == origin.Point)
                {
                    fpBasedOnOrigin = fp;
                    break;
                }
            }



            leftFootingsList = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() == "POSTFOOTING" && vt.Point != origin.Point).OrderBy(vt => vt.Point.X).ToList();
            bottomFootingsList = _FootingPointsList.Where(vt => vt.FootingType.ToUpper() != "POSTFOOTING" && vt.Point != origin.Point).OrderBy(vt => vt.Point.X).ToList();

            // This writes origin.Point into origin's own Footing_Point, changing the caller's
            // object.
            origin.Footing_Point.Point = origin.Point;
            List<FootingPoint> orderedFootPoints = new List<FootingPoint>();
            orderedFootPoints.Add(fpBasedOnOrigin);
            // The list holds the origin footing first, then posts and the rest by X; Union drops
            // duplicates, so the origin footing is not listed a second time.
            orderedFootPoints = orderedFootPoints.Union(leftFootingsList).Union(bottomFootingsList).ToList();

            for (int i = 0; i < orderedFootPoints.Count; i++)
            {
                var index = i;
                var fp = orderedFootPoints[i];
                // Unlike the other overload, this query checks fp.FootingType for null before
                // comparing.
                var uniqueFootingType = uniqueFootingTypes.Values.Cast<FootingPoint>().Where(pt => fp.FootingType != null && pt.FootingType.ToUpper() == fp.FootingType.ToUpper() && pt.FootingWidth == fp.FootingWidth && pt.FootingLength == fp.FootingLength && pt.FootingDepth == fp.FootingDepth && pt.MountingType == fp.MountingType);

                TextBlock legendLetter = new TextBlock()
                {
                    Text = string.Format("{0}", (index + 1).ToString()),
                    FontSize = 6.5,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                    Margin = new Thickness(fp.Point.X + 1.5, fp.Point.Y + 1.5, 0, 0)
                };

                if (true)
                {
                    if (fp.FootingType.ToUpper() == "EFO" && fp.MountingType == ActiveMountEnum.Fixed)
                        legendLetter.Margin = new Thickness(fp.Point.X + 3, fp.Point.Y + 1.5, 0, 0);
                }

                if (uniqueFootingType.ToList().Count == 1)
                {
                    legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), uniqueFootingType.First().Letter);
                }
                else if (uniqueFootingType.Count() > 0)
                {
                    foreach (var c in uniqueFootingType.ToList())
                    {
                        if (fp.SM_PartNumber != "None" && fp.SM_PartNumber == c.SM_PartNumber)
                        {
                            legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                            continue;
                        }
                        if (fp.PostFilename.Contains("-RV5-") && c.SM_PartNumber.Contains("-RV"))
                        {
                            legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                            continue;
                        }
                        if (fp.FootingType.ToUpper() == c.FootingType.ToUpper() && ComponentDataDictionary.Instance.ContainsKey(fp.Filename) && !ComponentDataDictionary.Instance[fp.Filename].Family.ToUpper().Contains("SLIDE"))
                        {
                            if (fp.PostFilename.Contains("-RV5-") && c.SM_PartNumber.Contains("-RV"))
                            {
                                legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                                break;
                            }
                            else if (!fp.PostFilename.Contains("-RV5-") && !c.SM_PartNumber.Contains("-RV"))
                            {
                                if (fp.SM_PartNumber == c.SM_PartNumber)
                                {
                                    legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                                    break;
                                }
                            }
                        }
                        else if (fp.FootingType.ToUpper() == c.FootingType.ToUpper() && ComponentDataDictionary.Instance.ContainsKey(fp.Filename) && ComponentDataDictionary.Instance[fp.Filename].Family.ToUpper().Contains("SLIDE"))
                        {
                            // Here a matching-type slide entry whose part number contains "FS"
                            // and equals the footing's part number sets the letter, and the loop
                            // stops.
                            if (c.SM_PartNumber.Contains("FS"))
                            {
                                if (fp.SM_PartNumber == c.SM_PartNumber)
                                {
                                    legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), c.Letter);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (orderedFootPoints[i].MountingType == ActiveMountEnum.Surface)
                    {
                        // Unlike the parameterless overload, the FDTableDictionary key and the
                        // fallback use FootingType as is, without upper-casing.
                        var footingType = FDTableDictionary.ContainsKey(orderedFootPoints[i].FootingType) ? FDTableDictionary[orderedFootPoints[i].FootingType] : orderedFootPoints[i].FootingType;
                        legendLetter.Text = string.Format("{0}{1}", (index + 1).ToString(), footingType);
                    }
                }
                FootingHashMarkCanvas.Children.Add(legendLetter);

                var postHeightText = string.Empty;
                if (fp.FootingType.ToUpper() == "POSTFOOTING" && fp.PostHeight > 0)
                {
                    var frnch = Math.Round((Convert.ToDouble(fp.PostHeight) + 41) / 12, 0);


                    if (fp.Filename.Contains("-RV"))
                        frnch = Math.Round(Convert.ToDouble(fp.PostHeight) + 42, 0);


                    postHeightText = frnch.ToString();
                    // Uses the same height rounding as above; only the vertical offset differs, 10
                    // instead of 10.5 above the point.
                    TextBlock numberLabel = new TextBlock()
                    {
                        Text = postHeightText,
                        FontSize = 6.5,
                        FontWeight = FontWeights.Normal,
                        FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                        Margin = new Thickness(fp.Point.X - 3, fp.Point.Y - 10, 0, 0)
                    };
                    TextBlock numberLabel2 = numberLabel;
                    FootingHashMarkCanvas.Children.Add(numberLabel2);
                }
            }
            OT_DesignPanel.Children.Add(FootingHashMarkCanvas);
        }

        /// <summary>
        /// Matching canvases are collected first and removed afterwards, because removing from
        /// Children while enumerating it would throw.
        /// </summary>
        private void RemoveFootingLabelsCanvas()
        {
            try
            {
                List<Canvas> canvasFootLabels = new List<Canvas>();

                foreach (UIElement child in OT_DesignPanel.Children)
                {
                    // Only Canvas children whose Tag text is exactly "FOOTING_LABELS" match, and
                    // the null check skips untagged canvases. Any exception in this method is
                    // caught and ignored.
                    if (child is Canvas && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString() == "FOOTING_LABELS")
                        canvasFootLabels.Add(child as Canvas);
                }

                foreach (Canvas c2D in canvasFootLabels)
                {
                    OT_DesignPanel.Children.Remove(c2D);
                }
            }
            catch { }
        }

        /// <summary>
        /// This method will hide the geometry in the site diagrams
        /// </summary>
        public void HideGeometry(bool HideCompletely)
        {
            // OT_DesignPanel's first child must be a Canvas holding the Component2D items; the
            // panel's other direct children that are not canvases are collected so they can be
            // hidden at the end.
            List<Component2D> allChildren = new List<Component2D>();

            List<UIElement> listRemoveShadow = new List<UIElement>();
            foreach (UIElement uli in OT_DesignPanel.Children)
            {
                if (!(uli is Canvas))
                {
                    listRemoveShadow.Add(uli);
                }
            }

            foreach (UIElement child in (OT_DesignPanel.Children[0] as Canvas).Children)
            {
                if (child is Component2D)
                {
                    Component2D child2D = child as Component2D;
                    allChildren.Add(child2D);
                }
            }

            foreach (Component2D child2D in allChildren)
            {
                if (child2D.Content is Canvas)
                {
                    var mainCanvas = child2D.Content as Canvas;

                    // Only Path elements that sit directly in each component's content canvas are
                    // affected; nested elements are not visited.
                    var paths = mainCanvas.Children.Cast<UIElement>().Where(child => child is Path).Select(child => child as Path);

                    foreach (Path p in paths)
                    {
                        // Each branch writes the current brushes into Tag as "stroke|fill", with
                        // "null" for an absent brush, before changing anything, and ShowGeometry
                        // parses this back. Paths with neither brush are left untouched.
                        if (p.Stroke != null && p.Fill == null)
                        {
                            // A second hide before ShowGeometry would overwrite this Tag with the
                            // already transparent brush, and ShowGeometry would then restore that
                            // transparent brush.
                            p.Tag = string.Format("{0}|{1}", p.Stroke.ToString(), "null");
                            // HideCompletely makes the brush transparent; otherwise only the
                            // opacity drops to 0.2 and the brushes stay.
                            if (HideCompletely)
                                p.Stroke = Brushes.Transparent;
                            else
                                p.Opacity = 0.2;
                        }
                        else if (p.Stroke != null && p.Fill != null)
                        {
                            p.Tag = string.Format("{0}|{1}", p.Stroke.ToString(), p.Fill.ToString());
                            // When both brushes are set, a complete hide makes only the fill
                            // transparent and the stroke keeps its colour.
                            if (HideCompletely)
                                p.Fill = Brushes.Transparent;
                            else
                                p.Opacity = 0.2;
                        }
                        else if (p.Stroke == null && p.Fill != null)
                        {
                            p.Tag = string.Format("{0}|{1}", "null", p.Fill.ToString());
                            if (HideCompletely)
                                p.Fill = Brushes.Transparent;
                            else
                                p.Opacity = 0.2;
                        }
                    }
                }
            }

            // Only elements that are currently Visible are set to Hidden, which keeps their layout
            // space; collapsed ones are left alone.
            foreach (UIElement uie in listRemoveShadow)
            {
                if (uie.Visibility == Visibility.Visible)
                    uie.Visibility = Visibility.Hidden;
            }
        }

        public async Task HideGeometryAsync(bool HideCompletely)
        {
            await Task.Run(() =>
            {
                // Task.Run only lets the caller await. Dispatcher.Invoke runs the whole body on
                // the UI thread, which owns these WPF elements, and the body repeats HideGeometry
                // step for step.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    {
                        List<Component2D> allChildren = new List<Component2D>();

                        List<UIElement> listRemoveShadow = new List<UIElement>();
                        foreach (UIElement uli in OT_DesignPanel.Children)
                        {
                            if (!(uli is Canvas))
                            {
                                listRemoveShadow.Add(uli);
                            }
                        }

                        foreach (UIElement child in (OT_DesignPanel.Children[0] as Canvas).Children)
                        {
                            if (child is Component2D)
                            {
                                Component2D child2D = child as Component2D;
                                allChildren.Add(child2D);
                            }
                        }

                        foreach (Component2D child2D in allChildren)
                        {
                            if (child2D.Content is Canvas)
                            {
                                var mainCanvas = child2D.Content as Canvas;

                                var paths = mainCanvas.Children.Cast<UIElement>().Where(child => child is Path).Select(child => child as Path);

                                foreach (Path p in paths)
                                {
                                    if (p.Stroke != null && p.Fill == null)
                                    {
                                        p.Tag = string.Format("{0}|{1}", p.Stroke.ToString(), "null");
                                        if (HideCompletely)
                                            p.Stroke = Brushes.Transparent;
                                        else
                                            p.Opacity = 0.2;
                                    }
                                    else if (p.Stroke != null && p.Fill != null)
                                    {
                                        p.Tag = string.Format("{0}|{1}", p.Stroke.ToString(), p.Fill.ToString());
                                        if (HideCompletely)
                                            p.Fill = Brushes.Transparent;
                                        else
                                            p.Opacity = 0.2;
                                    }
                                    else if (p.Stroke == null && p.Fill != null)
                                    {
                                        p.Tag = string.Format("{0}|{1}", "null", p.Fill.ToString());
                                        if (HideCompletely)
                                            p.Fill = Brushes.Transparent;
                                        else
                                            p.Opacity = 0.2;
                                    }
                                }
                            }
                        }

                        foreach (UIElement uie in listRemoveShadow)
                        {
                            if (uie.Visibility == Visibility.Visible)
                                uie.Visibility = Visibility.Hidden;
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Show Geometry again
        /// </summary>
        public void ShowGeometry()
        {
            // Restores what HideGeometry changed, using the brushes saved in each path's Tag.
            List<Component2D> allChildren = new List<Component2D>();

            List<UIElement> listRemoveShadow = new List<UIElement>();
            foreach (UIElement uli in OT_DesignPanel.Children)
            {
                if (!(uli is Canvas))
                {
                    listRemoveShadow.Add(uli);
                }
            }

            foreach (UIElement child in (OT_DesignPanel.Children[0] as Canvas).Children)
            {
                if (child is Component2D)
                {
                    Component2D child2D = child as Component2D;
                    allChildren.Add(child2D);
                }
            }

            foreach (Component2D child2D in allChildren)
            {
                if (child2D.Content is Canvas)
                {
                    var mainCanvas = child2D.Content as Canvas;

                    var paths = mainCanvas.Children.Cast<UIElement>().Where(child => child is Path).Select(child => child as Path);

                    foreach (Path p in paths)
                    {
                        Brush stroke = null;
                        Brush fill = null;
                        // Without a Tag, stroke and fill stay null, so the branches below set the
                        // path's current brushes to null.
                        if (p.Tag != null)
                        {
                            // Tag is split on '|' into stroke and fill text, and "null" keeps that
                            // brush null; for example a Tag of "null|X" gives no stroke and a fill
                            // that ColorHelper parses from X.
                            var pv = p.Tag.ToString().Split('|');

                            if (pv[0] != "null") stroke = ColorHelper.GetBrushFromHexString(pv[0]);

                            if (pv[1] != "null") fill = ColorHelper.GetBrushFromHexString(pv[1]);
                        }

                        // The branch depends on the current brushes. After a complete hide they
                        // are Transparent rather than null, so the same branch runs as during
                        // hiding.
                        if (p.Stroke != null && p.Fill == null)
                        {
                            p.Stroke = stroke;
                            // Every branch sets Opacity back to 1, undoing the 0.2 dim.
                            p.Opacity = 1;
                        }
                        else if (p.Stroke != null && p.Fill != null)
                        {
                            p.Stroke = stroke;

                            p.Fill = fill;
                            p.Opacity = 1;

                        }
                        else if (p.Stroke == null && p.Fill != null)
                        {
                            p.Fill = fill;
                            p.Opacity = 1;
                        }
                    }
                }
            }

            // Only Hidden elements become Visible again; collapsed ones stay as they are.
            foreach (UIElement uie in listRemoveShadow)
            {
                if (uie.Visibility == Visibility.Hidden)
                    uie.Visibility = Visibility.Visible;
            }
        }

        #endregion Methods

    }
}
