/*
 * Draws and clears footing markings and the footing detail table on the site plan's DesignPanel.
 * ShowAllMarkings and CreateAllMarkings walk the panel's Component2D items and pass each one to
 * CreateMarkings, along with a canvas top-left, an insertion point and a rotation. Before marking,
 * the ShowAllMarkings overloads clear the shared collections _FootingPointsList, _FootingPoints,
 * uniqueFootingTypes and _FootingPointsDictionary. CreateFootingDetail_Table later groups
 * _FootingPoints by type and size into lettered rows, writes each letter back onto its group's
 * FootingPoint, fills FDTableDictionary and then calls LabelFootings. Removal works through Tag
 * values: elements tagged "TEMP" are markings, and canvases tagged "FOTTABLE" or
 * "FOOTINGDETAILTABLE" hold the two tables.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesigner.UI;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        #region Public Methods
        public void ShowAllMarkings()
        {
            ShowCompositeZone(true);

            // AutoLabelFootings only acts while this flag is true, and the parameterless
            // RemoveAllMarkings sets it back to false.
            _MarkingsShown = true;
            // Each pass starts from empty collections; uniqueFootingTypes in particular must be
            // empty before CreateFootingDetail_Table runs, or its quantities carry over from
            // earlier passes.
            _FootingPointsList.Clear();
            _FootingPoints.Clear();
            uniqueFootingTypes.Clear();
            _FootingPointsDictionary.Clear();

            foreach (Object obj in DesignPanel.Children)
            {
                // A fresh map is built for each top-level item, so keys only need to be unique
                // among one parent's children. Add throws if the same child ID appears twice under
                // one parent.
                Dictionary<string, Component2D> ID_to_Component = new Dictionary<string, Component2D>();

                if (obj is Component2D)
                {
                    Component2D component2D = obj as Component2D;
                    // The parent's content is expected to be a Canvas here; the nested Component2D
                    // children found in it are the ones that get marked.
                    Canvas componentContent = component2D.Content as Canvas;
                    Point canvasTopLeft = component2D.CanvasTopLeft;

                    foreach (UIElement child in componentContent.Children)
                    {
                        if (child is Component2D)
                        {
                            Component2D component2DChild = child as Component2D;
                            // Children with no footing points produce no markings and are left out
                            // of the map.
                            if (component2DChild.FootingPoints.Count == 0)
                                continue;

                            string footingIDstr = component2DChild.ID.ToString();
                            // The key joins the child ID to the parent's top-left point, which
                            // formats in the invariant culture as "x,y". For example, a top-left
                            // of (10.5, 20) gives "<id>|10.5,20".
                            string footingIDstrPlusCanvasTopLeft = string.Format(CultureInfo.InvariantCulture, "{0}|{1}", footingIDstr, canvasTopLeft);

                            ID_to_Component.Add(footingIDstrPlusCanvasTopLeft, component2DChild);
                        }
                    }

                    foreach (KeyValuePair<string, Component2D> pair in ID_to_Component)
                    {
                        // Components whose family contains "POSTS" or equals "POST INSERTABLE" get
                        // a high Z-index, so they draw above the other children of the same
                        // canvas.
                        if (pair.Value.Family.ToUpper().Contains("POSTS") || pair.Value.Family.ToUpper() == "POST INSERTABLE")
                            Panel.SetZIndex(pair.Value, 20000);

                        // The point is read back out of the key: the part after '|' is split on
                        // ',' and parsed with the same invariant culture used to write it, so
                        // "10.5,20" becomes (10.5, 20).
                        string pointStr = pair.Key.ToString().Split('|')[1];
                        string[] pointStrSplit = pointStr.Split(',');
                        Point canvasTopLeftChild = new Point(Convert.ToDouble(pointStrSplit[0], CultureInfo.InvariantCulture), Convert.ToDouble(pointStrSplit[1], CultureInfo.InvariantCulture));

                        // The child is marked using its parent's insertion point and rotation
                        // rather than its own, and always with FootingsOnly set to true.
                        CreateMarkings(pair.Value, canvasTopLeftChild, component2D.InsertionPoint, component2D.Rotation, true);
                    }
                }
            }
        }

        /// <summary>
        /// Takes prebuilt (top-left, component) pairs and uses each component's own insertion point
        /// and rotation. Unlike the parameterless overload, it neither sets _MarkingsShown nor
        /// calls ShowCompositeZone.
        /// </summary>
        public void ShowAllMarkings(List<KeyValuePair<Point, Component2D>> component2DList)
        {
            _FootingPointsList.Clear();
            _FootingPoints.Clear();
            uniqueFootingTypes.Clear();
            _FootingPointsDictionary.Clear();

            foreach (KeyValuePair<Point, Component2D> pair in component2DList)
            {
                CreateMarkings(pair.Value, pair.Key, pair.Value.InsertionPoint, pair.Value.Rotation, true);
            }
        }

        /// <summary>
        /// Marks only the top-level Component2D items on the panel, including those without footing
        /// points, and leaves the shared footing collections uncleared. FootingsOnly is passed
        /// straight through to CreateMarkings.
        /// </summary>
        public void CreateAllMarkings(bool FootingsOnly)
        {
            Dictionary<string, Component2D> ID_to_Component = new Dictionary<string, Component2D>();

            foreach (UIElement child in DesignPanel.Children)
            {
                if (child is Component2D)
                {
                    Component2D component2D = child as Component2D;
                    Point canvasTopLeft = component2D.CanvasTopLeft;

                    string footingIDstr = component2D.ID.ToString();
                    string footingIDstrPlusCanvasTopLeft = string.Format(CultureInfo.InvariantCulture, "{0}|{1}", footingIDstr, canvasTopLeft);

                    // Add throws if two top-level components share both an ID and a top-left
                    // point.
                    ID_to_Component.Add(footingIDstrPlusCanvasTopLeft, component2D);
                }
            }

            foreach (KeyValuePair<string, Component2D> pair in ID_to_Component)
            {
                if (pair.Value.Family.ToUpper().Contains("POSTS") || pair.Value.Family.ToUpper() == "POST INSERTABLE")
                    Panel.SetZIndex(pair.Value, 20000);

                // Parses the point back out of the "id|x,y" key in the same way as
                // ShowAllMarkings.
                string pointStr = pair.Key.ToString().Split('|')[1];
                string[] pointStrSplit = pointStr.Split(',');
                Point canvasTopLeftChild = new Point(Convert.ToDouble(pointStrSplit[0], CultureInfo.InvariantCulture), Convert.ToDouble(pointStrSplit[1], CultureInfo.InvariantCulture));

                CreateMarkings(pair.Value, canvasTopLeftChild, pair.Value.InsertionPoint, pair.Value.Rotation, FootingsOnly);
            }
        }

        /// <summary>
        /// Deletes marking elements, identified by a Tag of "TEMP" in any letter case, from the
        /// component's own canvas, then deletes "TEMP" canvases from the DesignPanel itself.
        /// Matches are collected first and removed afterwards, because removing children while
        /// enumerating the collection would throw.
        /// </summary>
        public void RemoveMarkings(Component2D component2D)
        {
            Canvas content = component2D.Content as Canvas;
            List<UIElement> childrenToRemove = new List<UIElement>();
            List<UIElement> childrenToRemove2 = new List<UIElement>();

            if (content != null)
            {
                foreach (UIElement child in content.Children)
                {
                    if (child is Ellipse && (child as Ellipse).Tag != null && (child as Ellipse).Tag.ToString().ToUpper() == "TEMP"
                        || child is Line && (child as Line).Tag != null && (child as Line).Tag.ToString().ToUpper() == "TEMP"
                        || child is Polygon && (child as Polygon).Tag != null && (child as Polygon).Tag.ToString().ToUpper() == "TEMP"
                        || child is RoundedCornersPolygon && (child as RoundedCornersPolygon).Tag != null && (child as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP"
                        || child is Canvas && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString().ToUpper() == "TEMP"
                        || child is Label && (child as Label).Tag != null && (child as Label).Tag.ToString().ToUpper() == "TEMP"
                        || child is Path && (child as Path).Tag != null && (child as Path).Tag.ToString().ToUpper() == "TEMP"
                        || child is TextBlock && (child as TextBlock).Tag != null && (child as TextBlock).Tag.ToString().ToUpper() == "TEMP")
                    {
                        childrenToRemove.Add(child);
                    }
                }

                foreach (UIElement child in childrenToRemove)
                {
                    content.Children.Remove(child);
                }
            }

            // These panel-level "TEMP" canvases are removed on every call, whichever component is
            // passed in, so in a loop over many components the first call clears them all.
            foreach (UIElement child in DesignPanel.Children)
            {
                if (child is System.Windows.Controls.Canvas && (child as System.Windows.Controls.Canvas).Tag != null && (child as System.Windows.Controls.Canvas).Tag.ToString().ToUpper() == "TEMP")
                {
                    childrenToRemove2.Add(child);
                }
            }

            // When content is null, childrenToRemove is still empty, so this loop never
            // dereferences content.
            foreach (UIElement child in childrenToRemove)
            {
                content.Children.Remove(child);
            }

            foreach (UIElement child in childrenToRemove2)
            {
                DesignPanel.Children.Remove(child);
            }
        }

        /// <summary>
        /// Removes markings for each listed component, then restores full opacity on every element
        /// inside the post-family components.
        /// </summary>
        public void RemoveAllMarkings(List<KeyValuePair<Point, Component2D>> component2DList)
        {
            foreach (KeyValuePair<Point, Component2D> pair in component2DList)
            {
                RemoveMarkings(pair.Value);

                if (pair.Value.Family.ToUpper().Contains("POSTS") || pair.Value.Family.ToUpper() == "POST INSERTABLE")
                {
                    Canvas canvasChild = pair.Value.Content as Canvas;
                    foreach (UIElement element in canvasChild.Children)
                    {
                        element.Opacity = 1;
                    }
                }
            }

            // The insertion point lines are stripped from the content canvas of every top-level
            // component, not just the listed ones, before the shared list is emptied.
            if (_ShowInsertionPoints)
            {
                foreach (Object obj in DesignPanel.Children)
                {
                    if (obj is Component2D)
                    {
                        Component2D component2D = obj as Component2D;
                        Canvas componentContent = component2D.Content as Canvas;

                        if (componentContent != null)
                        {
                            foreach (Line child in InsertionPointLines)
                            {
                                componentContent.Children.Remove(child);
                            }
                        }
                    }
                }
                InsertionPointLines.Clear();
            }
        }

        /// <summary>
        /// Clears the flag and removes both tables and the labels canvas, then strips the markings
        /// from the nested components.
        /// </summary>
        public void RemoveAllMarkings()
        {
            _MarkingsShown = false;
            RemoveFootingDetailTable(DesignPanel);
            Remove_FOT_Table_Canvas(DesignPanel);
            RemoveFootingLabelsCanvas();


            // Nested components are gathered first because RemoveMarkings also removes "TEMP"
            // canvases from DesignPanel.Children, which would break an enumeration still running
            // over that collection.
            List<Component2D> componentsToChange = new List<Component2D>();

            foreach (Object obj in DesignPanel.Children)
            {
                if (obj is Component2D)
                {
                    Canvas componentContent = (obj as Component2D).Content as Canvas;

                    foreach (UIElement child in componentContent.Children)
                    {
                        if (child is Component2D)
                        {
                            componentsToChange.Add(child as Component2D);
                        }
                    }
                }
            }

            foreach (Component2D component2D in componentsToChange)
            {
                RemoveMarkings(component2D);

                // Posts are matched here by "contains POSTS" or "POST INSERTABLE", and every
                // element of a match is reset to opacity 1.
                if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                {
                    Canvas canvasChild = component2D.Content as Canvas;
                    foreach (UIElement element in canvasChild.Children)
                    {
                        element.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the footing ordinate table, but only while markings are shown. The table is
        /// created from the font size and the current FOT_Columns and FOT_Rows text when
        /// _FOT_TableShown is false, and removed otherwise.
        /// </summary>
        private void AutoLabelFootings()
        {
            if (_MarkingsShown)
            {
                if (!_FOT_TableShown)
                {
                    CreateFOT_Table(DesignPanel, _FootingOrdinateTableFontSize, FOT_Columns.Text, FOT_Rows.Text);
                }
                else
                {
                    RemoveFOT_Table(DesignPanel);
                }
            }
        }

        #endregion



        #region Get and Remove Component2D

        /// <summary>
        /// Searches only the top-level DesignPanel children. DefaultIfEmpty turns a query with no
        /// match into a single null, so First returns null instead of throwing. If several
        /// components share the ID, the first one wins.
        /// </summary>
        public Component2D GetComponent2DFromID(Guid id)
        {
            if (this.DesignPanel.Children.Count > 0)
            {
                IEnumerable<PlayDesigner.Data_Structures.Component2D> component = this.DesignPanel.Children.Cast<UIElement>().Where(comp => comp is PlayDesigner.Data_Structures.Component2D
                                                                               && (comp as PlayDesigner.Data_Structures.Component2D).ID == id).Select(comp => comp as PlayDesigner.Data_Structures.Component2D);
                component = component.DefaultIfEmpty();
                if (component.First() != null)
                {
                    return component.First();
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Does the same search over a caller-supplied list, returning null when the list is empty
        /// or holds no component with that ID.
        /// </summary>
        public Component2D GetComponent2DFromID(Guid id, List<Component2D> component2DList)
        {
            if (component2DList.Count > 0)
            {
                IEnumerable<Component2D> component = component2DList.Cast<Component2D>().Where(comp => comp.ID == id).Select(comp => comp);
                component = component.DefaultIfEmpty();
                if (component.First() != null)
                {
                    return component.First();
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Builds one text block describing every footing point of a component. "EventFooting" and
        /// "EventFooting24" are shown as EF12 and EF24. Here, post handling applies only to the
        /// four exact family names listed below.
        /// </summary>
        private string GetAllFootingInformation(Component2D component2D)
        {
            string footingInformation = string.Empty;
            List<PlayDesigner.Data_Structures.FootingPoint> footingPoints = component2D.FootingPoints;
            foreach (PlayDesigner.Data_Structures.FootingPoint item in footingPoints)
            {
                string footingType = item.FootingType;
                if (footingType == "EventFooting")
                    footingType = "EF12";
                if (footingType == "EventFooting24")
                    footingType = "EF24";
                string qty = "0";
                // A surface mount part with a quantity of "0" is reported as quantity "1". With
                // SM_PartNumber "None", the stored SM_Qty is shown unchanged.
                if (item.SM_PartNumber != "None" && item.SM_Qty == "0")
                    qty = "1";
                else
                    qty = item.SM_Qty;
                if (component2D.Family.ToUpper() == "POSTS" || component2D.Family.ToUpper() == "POST INSERTABLE" || component2D.Family.ToUpper() == "POSTS - REVOLUTION" || component2D.Family.ToUpper() == "POSTS - REVOLUTION - NO CAP")
                {
                    // Post entries show only the type and size, with no newline between them, so
                    // several post footings run together on one line.
                    footingInformation += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\")", footingType,
                                                item.FootingWidth, item.FootingLength, item.FootingDepth);
                }
                else
                {
                    // Other entries look like "EF12, Footing Size (W: 12" x L: 12" x D: 24"),
                    // Footing Angle: 0". A support length is added when it is not "0", followed by
                    // the surface mount line.
                    footingInformation += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\"), Footing Angle: {4}", footingType,
                                                item.FootingWidth, item.FootingLength, item.FootingDepth, item.FootingAngle);
                    if (item.SupportLength != "0")
                    {
                        footingInformation += string.Format(", Support Length: {0}\"\n", item.SupportLength);
                    }
                    else
                    {
                        footingInformation += string.Format("\n");
                    }
                    footingInformation += string.Format("SurfaceMount Part Number: {0}\nDescription: {1}  Qty: {2}", item.SM_PartNumber,
                                                item.SM_Description, qty);
                    // A blank line separates entries; the last point in the list gets none.
                    if (item != footingPoints.Last())
                        footingInformation += string.Format("\n\n");
                }

            }

            return footingInformation;
        }

        /// <summary>
        /// Describes a single footing point using the same mapping and quantity rule as
        /// GetAllFootingInformation. Posts are matched more broadly here: any family containing
        /// "POSTS", or "POST INSERTABLE".
        /// </summary>
        private string GetFootingInformation(FootingPoint fp, string Family)
        {
            string footingInformation = string.Empty;


            string footingType = fp.FootingType;
            if (footingType == "EventFooting")
                footingType = "EF12";
            if (footingType == "EventFooting24")
                footingType = "EF24";
            string qty = "0";
            if (fp.SM_PartNumber != "None" && fp.SM_Qty == "0")
                qty = "1";
            else
                qty = fp.SM_Qty;
            if (Family.ToUpper().Contains("POSTS") || Family.ToUpper() == "POST INSERTABLE")
            {
                footingInformation += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\")", footingType,
                                            fp.FootingWidth, fp.FootingLength, fp.FootingDepth);
            }
            else
            {
                footingInformation += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\"), Footing Angle: {4}", footingType,
                                            fp.FootingWidth, fp.FootingLength, fp.FootingDepth, fp.FootingAngle);
                if (fp.SupportLength != "0")
                {
                    footingInformation += string.Format(", Support Length: {0}\"\n", fp.SupportLength);
                }
                else
                {
                    footingInformation += string.Format("\n");
                }
                footingInformation += string.Format("SurfaceMount Part Number: {0}\nDescription: {1}  Qty: {2}", fp.SM_PartNumber,
                                            fp.SM_Description, qty);
            }
            
            return footingInformation;
        }

        /// <summary>
        /// Returns the panel's canvas tagged exactly "FOTTABLE", or a new detached Canvas when
        /// there is none, so callers never receive null.
        /// </summary>
        private Canvas Get_FOT_TableCanvas(PanelControl2D designPanel)
        {
            Canvas canvasMain = new Canvas();
            foreach (Object obj in designPanel.Children)
            {
                if (obj is Canvas)
                {
                    if ((obj as Canvas).Tag != null && (obj as Canvas).Tag.ToString() == "FOTTABLE")
                        return obj as Canvas;
                }
            }

            return canvasMain;
        }

        /// <summary>
        /// Clearing _FOT_TableShown makes the next AutoLabelFootings call create the table again.
        /// </summary>
        private void RemoveFOT_Table(PanelControl2D designPanel)
        {
            Canvas canvasMain = Get_FOT_TableCanvas(designPanel);
            designPanel.Children.Remove(canvasMain);
            _FOT_TableShown = false;
        }
        #endregion

        #region Footing Detail Table
        /// <summary>
        /// Returns the canvas tagged exactly "FOOTINGDETAILTABLE", or a new detached Canvas when
        /// there is none, so callers never receive null.
        /// </summary>
        private Canvas GetFootingDetailTableCanvas(PanelControl2D designPanel)
        {
            Canvas canvasMain = new Canvas();
            foreach (Object obj in designPanel.Children)
            {
                if (obj is Canvas)
                {
                    if ((obj as Canvas).Tag != null && (obj as Canvas).Tag.ToString() == "FOOTINGDETAILTABLE")
                        return obj as Canvas;
                }
            }

            return canvasMain;
        }

        /// <summary>
        /// Builds the footing detail table from _FootingPoints, with one row for each distinct type
        /// and size, and adds it to the panel. With no footing points it only clears
        /// FDTableDictionary, adds nothing and skips LabelFootings.
        /// </summary>
        private void CreateFootingDetail_Table(PanelControl2D designPanel, double dataFontSize)
        {
            FDTableDictionary.Clear();
            if (_FootingPoints.Count > 0)
            {
                // Row letters are A–Z followed by AA–ZZ: 26 + 676 = 702 labels. More distinct
                // groups than that would index past the end of the list and throw.
                List<string> columnAlphabet = new List<string>();
                for (char letter = 'A'; letter <= 'Z'; letter++)
                    columnAlphabet.Add(letter.ToString());
                for (char first = 'A'; first <= 'Z'; first++)
                    for (char second = 'A'; second <= 'Z'; second++)
                        columnAlphabet.Add($"{first}{second}");

                foreach (PlayDesigner.Data_Structures.FootingPoint item in _FootingPoints)
                {
                    string footingalpha = item.FootingType;
                    string footingDimensions = string.Format("{0}x{1}x{2}", item.FootingWidth, item.FootingLength, item.FootingDepth);
                    // The group key is the type plus the dimensions, such as "EF12|12x12x24". The
                    // first point seen with a key becomes the group's entry, with Qty 1; each
                    // later match adds 1 to that entry's Qty.
                    string key = footingalpha + "|" + footingDimensions;
                    if (!uniqueFootingTypes.ContainsKey(key))
                    {
                        item.Qty = 1;
                        uniqueFootingTypes.Add(key, item);
                    }
                    else
                    {
                        FootingPoint dictValue = uniqueFootingTypes[key];
                        dictValue.Qty = dictValue.Qty + 1;
                    }
                }

                // Every size scales with the font. For a font size of 10: the title font is 10.5,
                // the border is about 1.43, the rows are 20 high and the columns are 30, 90, 120
                // and 50 wide.
                double labelFontSize = dataFontSize + 0.5;
                double border = dataFontSize / 7;
                double heightOrdinate = dataFontSize * 2;
                double col1 = dataFontSize * 3;
                double col2 = dataFontSize * 9;
                double col3 = dataFontSize * 12;
                double col4 = dataFontSize * 5;
                // Each of the three cells after the first overlaps its left neighbour by one
                // border, so a row is three borders narrower than the column sum. For a font size
                // of 10, that is 290 − 4.29 ≈ 285.71, and the title is given this same width.
                double sumWidths = col1 + col2 + col3 + col4 - (border * 3);
                System.Windows.Media.Brush backgroundColor1 = System.Windows.Media.Brushes.LightGray;
                System.Windows.Media.Brush backgroundColor2 = ColorHelper.GetBrushFromHexString("#FFEBEBEB");
                System.Windows.Thickness borderThickness = new System.Windows.Thickness(border);
                System.Windows.FontWeight normalText = System.Windows.FontWeights.Normal;
                System.Windows.FontWeight boldText = System.Windows.FontWeights.Bold;

                Canvas canvasMain = new Canvas() { Margin = new System.Windows.Thickness(_FootingDetailTableMargin.X, _FootingDetailTableMargin.Y, 0, 0),
                                                   Tag = "FOOTINGDETAILTABLE" };
                StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Vertical };

                // The title cannot be hit-tested, so it takes no clicks or focus; the header and
                // data cells are read-only instead.
                TextBox tableTitle = new TextBox { Width = sumWidths, Text = FT_Title, 
                                                   HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, 
                    IsHitTestVisible = false, FontSize = labelFontSize, Height = heightOrdinate, FontWeight = boldText, BorderThickness = borderThickness, 
                    Background = backgroundColor1};
                stackPanel.Children.Add(tableTitle);

                // The negative top margin overlaps this row's top border with the bottom border of
                // the row above, so each shared edge draws once.
                StackPanel ordinates = new StackPanel() { Orientation = Orientation.Horizontal, Height = heightOrdinate, Margin = new System.Windows.Thickness(0, -border, 0, 0) };
                TextBox tableOrdinateCol1 = new TextBox { Width = col1, Text = "#", HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center,
                                                         IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldText, BorderThickness = borderThickness, Background = backgroundColor2,
                                                        Margin = new System.Windows.Thickness(0, 0, 0, 0)};
                ordinates.Children.Add(tableOrdinateCol1);

                TextBox tableOrdinateCol2 = new TextBox { Width = col2, Text = "TYPE", HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center,
                                                          IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldText, BorderThickness = borderThickness, Background = backgroundColor2,
                                                         Margin = new System.Windows.Thickness(-border, 0, 0, 0) };
                ordinates.Children.Add(tableOrdinateCol2);

                TextBox tableOrdinateCol3 = new TextBox { Width = col3, Text = "SIZE/DEPTH", HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, 
                                                          IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldText, BorderThickness = borderThickness, Background = backgroundColor2,
                                                        Margin = new System.Windows.Thickness(-border, 0, 0, 0)};
                ordinates.Children.Add(tableOrdinateCol3);

                TextBox tableOrdinateCol4 = new TextBox { Width = col4, Text = Qty_Header, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, 
                                                          IsReadOnly = true, FontSize = dataFontSize, FontWeight = boldText, BorderThickness = borderThickness, Background = backgroundColor2,
                                                        Margin = new System.Windows.Thickness(-border, 0, 0, 0)};
                ordinates.Children.Add(tableOrdinateCol4);

                stackPanel.Children.Add(ordinates);

                // j indexes the letters A to Z, then AA to ZZ.
                int j = 0;
                foreach (KeyValuePair<string, FootingPoint> item in uniqueFootingTypes)
                {
                    StackPanel data = new StackPanel() { Orientation = Orientation.Horizontal, Height = heightOrdinate, Margin = new System.Windows.Thickness(0, -border, 0, 0) };
                    // The tooltip shows the part number and stored SM_Qty of the group's first
                    // footing point.
                    TextBox tableDataCol1 = new TextBox { Width = col1, Text = columnAlphabet[j], HorizontalContentAlignment = tableOrdinateCol1.HorizontalContentAlignment, 
                                                         VerticalContentAlignment = tableOrdinateCol1.VerticalContentAlignment,
                        IsReadOnly = true, FontSize = dataFontSize, FontWeight = normalText, BorderThickness = borderThickness, Margin = new System.Windows.Thickness(0, 0, 0, 0),
                                                         ToolTip = string.Format("P/N: {0} Qty: {1}", item.Value.SM_PartNumber, item.Value.SM_Qty)};
                    // The letter is written onto the group's entry, which is the first
                    // FootingPoint in _FootingPoints with that key.
                    item.Value.Letter = columnAlphabet[j];
                    
                    data.Children.Add(tableDataCol1);
                    TextBox tableDataCol2 = new TextBox { Width = col2, Text = item.Value.FootingType, HorizontalContentAlignment = tableOrdinateCol2.HorizontalContentAlignment, 
                                                         VerticalContentAlignment = tableOrdinateCol2.VerticalContentAlignment,
                        IsReadOnly = true, FontSize = dataFontSize, FontWeight = normalText, BorderThickness = borderThickness, Margin = new System.Windows.Thickness(-border, 0, 0, 0)};
                    data.Children.Add(tableDataCol2);
                    // Only the first letter for each footing type is kept. If EF12 appears in two
                    // sizes, lettered A and B, FDTableDictionary["EF12"] is "A".
                    if (!FDTableDictionary.ContainsKey(tableDataCol2.Text))
                        FDTableDictionary.Add(tableDataCol2.Text, tableDataCol1.Text);

                    TextBox tableDataCol3 = new TextBox { Width = col3, Text = string.Format("W:{0}\" x L:{1}\" x D:{2}\"", item.Value.FootingWidth, item.Value.FootingLength, item.Value.FootingDepth),
                                                         HorizontalContentAlignment = tableOrdinateCol3.HorizontalContentAlignment, 
                                                         VerticalContentAlignment = tableOrdinateCol3.VerticalContentAlignment,
                        IsReadOnly = true, FontSize = dataFontSize, FontWeight = normalText, BorderThickness = borderThickness, Margin = new System.Windows.Thickness(-border, 0, 0, 0)};
                    data.Children.Add(tableDataCol3);

                    TextBox tableDataCol4 = new TextBox { Width = col4, Text = item.Value.Qty.ToString(), HorizontalContentAlignment = tableOrdinateCol4.HorizontalContentAlignment, 
                                                         VerticalContentAlignment = tableOrdinateCol4.VerticalContentAlignment,
                        IsReadOnly = true, FontSize = dataFontSize, FontWeight = normalText, BorderThickness = borderThickness, Margin = new System.Windows.Thickness(-border, 0, 0, 0)};
                    data.Children.Add(tableDataCol4);

                    stackPanel.Children.Add(data);

                    j++;
                }

                canvasMain.Children.Add(stackPanel);
                designPanel.Children.Add(canvasMain);

                // Labelling runs only after the table exists and the letters have been assigned.
                LabelFootings();
            }
        }

        /// <summary>
        /// Also clears _FOT_TableShown, so the next AutoLabelFootings call will create the FOT
        /// table.
        /// </summary>
        private void RemoveFootingDetailTable(PanelControl2D designPanel)
        {
            Canvas canvasMain = GetFootingDetailTableCanvas(designPanel);
            designPanel.Children.Remove(canvasMain);
            _FOT_TableShown = false;
        }
        #endregion
    }
}
