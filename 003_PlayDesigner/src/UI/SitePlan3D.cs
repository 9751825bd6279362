/*
 * Rebuilds the site plan from the main window's design tabs, skipping empty ones. It first clears
 * the 2D site canvas and every non-light 3D visual. For each tab it files range elements into two
 * dictionaries keyed by structure number, adds event counts to the TopViewSiteInformation
 * singleton, and computes the tab's merged zone bounds. It then wraps the tab's output components
 * in a transparent Canvas hosted by a Component2D, whose insertion point, position, transform and
 * print-area settings come from a saved TopViewSiteComponentElement when one exists, and from
 * fixed centred defaults otherwise. Each placed component also gets a recoloured 3D model in the
 * viewport, and the results are registered before the overall site size is measured from the
 * viewport extents.
 */
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Reads and writes instance fields and the TopViewSiteInformation singleton, so
        /// _MainWindow, SitePlanViewport3D and both selection borders must already exist. The range
        /// dictionaries, event counts and TopViewSiteComponents are only added to here, so a second
        /// call without resetting them elsewhere counts each tab twice. An exception that no inner
        /// block catches ends the whole rebuild in the outer catch and leaves what was built so far
        /// in place.
        /// </summary>
        private void Initialize3DComponents()
        {
            // this is the nuclear option....
            SitePlan2D.Children.Clear();
            try
            {
                Rect OverallPrintSize = new Rect();

                // Visuals are gathered first and removed in a second loop, because removing from
                // SitePlanViewport3D.Children while enumerating it would invalidate the
                // enumerator.
                List<ModelVisual3D> RemoveVisuals = new List<ModelVisual3D>();
                foreach (Visual3D Visual in SitePlanViewport3D.Children)
                {
                    // A ModelVisual3D whose content is an AmbientLight or DirectionalLight is kept
                    // so the scene stays lit after the rebuild; all other ModelVisual3D children
                    // are queued for removal. Children of other Visual3D types are neither queued
                    // nor removed.
                    if (Visual is ModelVisual3D && (((ModelVisual3D)Visual).Content is AmbientLight || ((ModelVisual3D)Visual).Content is DirectionalLight))
                    { }
                    else
                    {
                        if (Visual is ModelVisual3D)
                            RemoveVisuals.Add(Visual as ModelVisual3D);
                    }
                }

                foreach (ModelVisual3D Visual in RemoveVisuals)
                {
                    SitePlanViewport3D.Children.Remove(Visual);
                }

                // Numbers only the structures that actually get placed. Tabs skipped for being
                // blank, or for failing the bounds step below, don't consume a number, so names
                // stay consecutive: DesignTab1, DesignTab2 and so on.
                int Counter = 1;
                // Only DesignTab items of the main window's tab control are visited, in tab order;
                // other item types are filtered out before the cast.
                var tabItems = _MainWindow.tabControl.Items
                    .Cast<object>()
                    .Where(dt => dt is DesignTab)
                    .Select(dt => dt as DesignTab);

                foreach (var dt in tabItems)
                {
                    DesignTab designTab = dt as DesignTab;

                    // skip blank tabs
                    if (designTab.DesignPanel.Children.Count == 0)
                        continue;

                    // Both lists start empty, so the Count checks below are safe even when
                    // AddRanges_PTB_TB is not called because the tab has no
                    // TopViewStructureTabElements.
                    List<XElement> quavivanRangesPTB = new List<XElement>();
                    List<XElement> rangesPTB = new List<XElement>();
                    try
                    {
                        if (designTab.TopViewStructureTabElements != null && designTab.TopViewStructureTabElements.Count > 0)
                        {
                            // Fills the two out lists with this tab's range elements. The quavivan
                            // ones and the plain ones are routed to separate dictionaries below.
                            AddRanges_PTB_TB(designTab, out quavivanRangesPTB, out rangesPTB);
                        }

                        if (quavivanRangesPTB.Count > 0)
                        {
                            foreach (XElement Range in quavivanRangesPTB)
                            {
                                // Ranges are grouped under the tab's StructureNumber: the first
                                // range creates the list and later ones append. Two tabs sharing a
                                // StructureNumber therefore pile into one list, and nothing here
                                // clears earlier entries. A failure anywhere in this block is
                                // swallowed by the empty catch, and ranges already added stay.
                                if (!quavivanTBDictionary.ContainsKey(designTab.KCD_Data.StructureNumber))
                                {
                                    quavivanTBDictionary.Add(designTab.KCD_Data.StructureNumber, new List<XElement>() { Range });
                                }
                                else
                                    quavivanTBDictionary[designTab.KCD_Data.StructureNumber].Add(Range);
                            }
                        }

                        if (rangesPTB.Count > 0)
                        {
                            foreach (XElement Range in rangesPTB)
                            {
                                // Same grouping as above, for the plain ranges in TBDictionary.
                                if (!TBDictionary.ContainsKey(designTab.KCD_Data.StructureNumber))
                                {
                                    TBDictionary.Add(designTab.KCD_Data.StructureNumber, new List<XElement>() { Range });
                                }
                                else
                                    TBDictionary[designTab.KCD_Data.StructureNumber].Add(Range);
                            }
                        }
                    }
                    catch { }

                    // move posts so they are rendered last
                    List<Component2D> FooterList = new List<Component2D>();
                    // Posts are collected first and moved in a second loop, because the panel's
                    // Children can't change while being enumerated. Only Component2D children
                    // whose Family equals POSTS, ignoring case, qualify.
                    foreach (object child in designTab.DesignPanel.Children)
                    {
                        if (child is Component2D && (child as Component2D).Family.ToUpper() == "POSTS")
                        {
                            FooterList.Add(child as Component2D);
                        }
                    }
                    foreach (Component2D Component in FooterList)
                    {
                        // Removing and re-adding puts each post at the end of the tab's own
                        // DesignPanel children, keeping their relative order. The reorder is made
                        // on the design tab itself and persists after this method.
                        designTab.DesignPanel.Children.Remove(Component);
                        designTab.DesignPanel.Children.Add(Component);
                    }

                    // Each Find result is counted once per tab. The ground count is subtracted
                    // from the FindAllEvents total when the elevated count is accumulated below.
                    int ElevatedEvents = designTab.DesignPanel.FindAllEvents().Count();
                    int GroundEvents = designTab.DesignPanel.FindGroundLevelEvents().Count();
                    int AccessibleEvents = designTab.DesignPanel.FindAccessibleEvents().Count();
                    int RampAccessibleEvents = designTab.DesignPanel.FindRampAccessibleEvents().Count();

                    // Counts accumulate over all tabs. Example: 10 events from FindAllEvents, 4 at
                    // ground level and an OEC of 2 add 10 - 4 + 2 = 8 to ElevatedEventCount, while
                    // GroundEventCount gains 4 plus OGC. TypeEventCount takes only OTC, with
                    // nothing counted from the panel.
                    TopViewSiteInformation.Instance.ElevatedEventCount += (ElevatedEvents - GroundEvents) + designTab.KCD_Data.ADA_Counts.OEC;
                    TopViewSiteInformation.Instance.AccessibleEventCount += (AccessibleEvents) + designTab.KCD_Data.ADA_Counts.OAC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount += (RampAccessibleEvents) + designTab.KCD_Data.ADA_Counts.ORC;
                    TopViewSiteInformation.Instance.GroundEventCount += (GroundEvents) + designTab.KCD_Data.ADA_Counts.OGC;
                    TopViewSiteInformation.Instance.TypeEventCount += (designTab.KCD_Data.ADA_Counts.OTC);

                    // Calculate the zones for this design tab
                    List<UseZone> ZoneList = new List<UseZone>();
                    Path ZonePath = new Path();
                    // Produces both the zone list and one Path whose geometry bounds define the
                    // structure's footprint. Both are replaced if those bounds come back empty.
                    CalculateMergedZones(designTab, out ZoneList, out ZonePath);

                    Canvas Canvas = new Canvas();
                    Point CalculatedInsertionPoint = new Point(0, 0);

                    Rect R = new Rect();

                    // Cleared only by the catch below. When false, the rest of this tab is skipped
                    // and Counter is not advanced.
                    bool doesItContinue = true;
                    try
                    {
                        // A Path without Data throws here, and the catch turns that into a skipped
                        // tab.
                        R = ZonePath.Data.Bounds;

                        // Empty bounds trigger one repair pass: components whose Position prints
                        // as NaN,NaN are deleted from the tab, then the zones are recalculated
                        // once. If the bounds are still empty, the Canvas below rejects
                        // Rect.Empty's negative-infinite Height, the catch fires and the tab is
                        // skipped.
                        if (R == System.Windows.Rect.Empty)
                        {
                            // delete any crappy components
                            List<Component2D> componentsToDelete = new List<Component2D>();
                            foreach (object uie in designTab.DesignPanel.Children)
                            {
                                if (uie is Component2D)
                                {
                                    Component2D c = uie as Component2D;
                                    if (c.Position.ToString() == "NaN,NaN")
                                    {
                                        componentsToDelete.Add(c);
                                    }
                                }
                            }

                            // Deletion happens after the scan because DeleteComponentByGUID
                            // changes the same DesignPanel children that were being enumerated
                            // above.
                            foreach (Component2D c in componentsToDelete)
                                DesignTabFunctions.DeleteComponentByGUID(designTab, c.ID, true, true);

                            CalculateMergedZones(designTab, out ZoneList, out ZonePath);
                            R = ZonePath.Data.Bounds;
                        }

                        // Centre of the zone bounds in site coordinates. Example: R at (100, 200)
                        // with size 400 × 300 gives (300, 350).
                        CalculatedInsertionPoint = new Point(R.TopLeft.X + R.Width / 2, R.TopLeft.Y + R.Height / 2);

                        // The canvas takes the size of the zone bounds, and its Tag lets other
                        // code pick it out by that string.
                        Canvas = new Canvas
                        {
                            Height = R.Height,
                            Width = R.Width,
                            Background = Brushes.Transparent,
                            Tag = "TOPVIEWSITECANVAS"
                        };
                    }
                    catch
                    {
                        doesItContinue = false;
                    }

                    if (doesItContinue)
                    {
                        // Here Canvas names the local variable for SetValue, while
                        // Canvas.LeftProperty and Canvas.TopProperty resolve to the type's static
                        // fields. The canvas is therefore placed at the bounds' top-left, for
                        // example (100, 200).
                        Canvas.SetValue(Canvas.LeftProperty, R.Left);
                        Canvas.SetValue(Canvas.TopProperty, R.Top);

                        string TabName = string.Format("DesignTab{0}", Counter);
                        Counter++;

                        // Wraps the zone canvas at the same size. Everything later drawn on c2
                        // lands in this same Canvas instance.
                        Component2D topViewStructure = new Component2D()
                        {
                            DesignTab = designTab,
                            Name = TabName,
                            Content = Canvas,
                            Width = R.Width,
                            Height = R.Height,
                        };

                        // Centre in the canvas's own coordinates, not the site's: a 400 × 300
                        // canvas gives (200, 150) wherever R sits.
                        Point centerOfSitePlan2DCanvas = new Point(Canvas.Width / 2, Canvas.Height / 2);
                        // These four stay 0 unless a saved element is read, and they decide which
                        // branch runs after the try.
                        double InsertionPointX = 0;
                        double InsertionPointY = 0;
                        double testX = 0;
                        double testY = 0;
                        // Stays null unless a saved transform with more than one value, not
                        // starting with Identity, is parsed. Only then is it applied at the end of
                        // the tab.
                        MatrixTransform LoadMatrix = null;
                        try
                        {
                            // if the TopViewStructureTabElements has a child element named "TopViewSiteComponentElement", load that.
                            if (designTab.TopViewSiteComponentElement != null)
                            {
                                // load information from original file
                                Double _x = Convert.ToDouble(designTab.TopViewSiteComponentElement.Element("InsertionPoint").Attribute("X").Value);
                                Double _y = Convert.ToDouble(designTab.TopViewSiteComponentElement.Element("InsertionPoint").Attribute("Y").Value);
                                topViewStructure.InsertionPoint = new Point(_x, _y);

                                // using the approximation, because of weirdness with doubles....
                                {
                                    // Comparing truncated values ignores fractional drift. A saved
                                    // 200.9 and a computed 200.1 both become 200 and count as
                                    // equal, while 201.0 against 200.9 differs.
                                    InsertionPointX = Math.Truncate(topViewStructure.InsertionPoint.X);
                                    InsertionPointY = Math.Truncate(topViewStructure.InsertionPoint.Y);
                                    testX = Math.Truncate(centerOfSitePlan2DCanvas.X);
                                    testY = Math.Truncate(centerOfSitePlan2DCanvas.Y);
                                }

                                // The output information may not exist yet. Every element lookup
                                // below therefore goes through ?., and each block runs only when
                                // its element is found.
                                XElement outputKCDInformation = TopViewSiteInformation.Instance.OutputKCDInformation;                                
                                XElement footingTableData = outputKCDInformation?.Element("FootingTableData");
                                if (footingTableData != null)
                                {
                                    // MOT_Margin and MLT_Margin are read as four comma-separated
                                    // numbers passed in order to the Thickness constructor. A
                                    // missing attribute defaults to "0", which has no comma, so
                                    // the margin is left unchanged; a count other than four is
                                    // ignored as well. An entry that fails to parse becomes 0,
                                    // because TryParse sets its out value to 0 on failure.
                                    string MOTMargins = footingTableData.Attribute("MOT_Margin") != null ? footingTableData.Attribute("MOT_Margin").Value : "0";
                                    if (MOTMargins.Contains(","))
                                    {
                                        List<string> values = MOTMargins.Split(',').ToList();
                                        if (values.Count == 4)
                                        {
                                            double dblTop = 0; double.TryParse(values[0].Trim(), out dblTop);
                                            double dblLeft = 0; double.TryParse(values[1].Trim(), out dblLeft);
                                            double dblBottom = 0; double.TryParse(values[2].Trim(), out dblBottom);
                                            double dblRight = 0; double.TryParse(values[3].Trim(), out dblRight);
                                            TopViewSiteInformation.Instance.MOTMargin = new System.Windows.Thickness(dblTop, dblLeft, dblBottom, dblRight);
                                        }
                                    }

                                    string MLTMargins = footingTableData.Attribute("MLT_Margin") != null ? footingTableData.Attribute("MLT_Margin").Value : "0";
                                    if (MLTMargins.Contains(","))
                                    {
                                        List<string> values = MLTMargins.Split(',').ToList();
                                        if (values.Count == 4)
                                        {
                                            double dblTop = 0; double.TryParse(values[0].Trim(), out dblTop);
                                            double dblLeft = 0; double.TryParse(values[1].Trim(), out dblLeft);
                                            double dblBottom = 0; double.TryParse(values[2].Trim(), out dblBottom);
                                            double dblRight = 0; double.TryParse(values[3].Trim(), out dblRight);
                                            TopViewSiteInformation.Instance.MLTMargin = new System.Windows.Thickness(dblTop, dblLeft, dblBottom, dblRight);
                                        }
                                    }
                                    // Convert.ToInt32 throws on a non-integer value, which
                                    // abandons the rest of the saved load and drops to the catch
                                    // that centres the structure. Only MOT_LabelFontSize has its
                                    // own try, so a bad value there is just logged.
                                    if (footingTableData.Attribute("MOT_FontSize") != null)
                                    {
                                        int motFontSize = Convert.ToInt32(footingTableData.Attribute("MOT_FontSize").Value);
                                        TopViewSiteInformation.Instance.MOTFontSize = motFontSize;
                                    }
                                    try
                                    {
                                        if (footingTableData.Attribute("MOT_LabelFontSize") != null)
                                        {
                                            double motFontSize = Convert.ToDouble(footingTableData.Attribute("MOT_LabelFontSize").Value);
                                            TopViewSiteInformation.Instance.MOTLabelFontSize = motFontSize;
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        Console.WriteLine(exc.Message);
                                    }
                                    if (footingTableData.Attribute("MOT_Columns") != null)
                                    {
                                        int motColumns = Convert.ToInt32(footingTableData.Attribute("MOT_Columns").Value);
                                        TopViewSiteInformation.Instance.MOTColumns = motColumns;
                                    }
                                    if (footingTableData.Attribute("MOT_Rows") != null)
                                    {
                                        int motRows = Convert.ToInt32(footingTableData.Attribute("MOT_Rows").Value);
                                        TopViewSiteInformation.Instance.MOTRows = motRows;
                                    }
                                    if (footingTableData.Attribute("FootingCount") != null)
                                    {
                                        int footingCount = Convert.ToInt32(footingTableData.Attribute("FootingCount").Value);
                                        TopViewSiteInformation.Instance.FootingCount = footingCount;
                                    }
                                }

                                // Restores the main print-area border. Unlike the MOT block below,
                                // every PrintArea attribute here must exist, because .Value on a
                                // missing one throws into the catch.
                                var printInformation = outputKCDInformation?.Element("SitePlanPrintAreaInformation");
                                if (printInformation != null)
                                {
                                    string width = printInformation.Attribute("PrintArea_Width").Value;
                                    double _Width = Convert.ToDouble(width);
                                    // A saved width at or under MAXPrintAreaWidth is used as
                                    // stored; anything wider is replaced by the maximum in the
                                    // else branch.
                                    if (_Width <= MAXPrintAreaWidth)
                                    {
                                        SelectionBorder.Width = Convert.ToDouble(width);

                                        string height = printInformation.Attribute("PrintArea_Height").Value;
                                        SelectionBorder.Height = Convert.ToDouble(height);

                                        string marginLeft = printInformation.Attribute("PrintArea_MarginLeft").Value;
                                        string marginTop = printInformation.Attribute("PrintArea_MarginTop").Value;
                                        string marginRight = printInformation.Attribute("PrintArea_MarginRight").Value;
                                        string marginBottom = printInformation.Attribute("PrintArea_MarginBottom").Value;

                                        double Left = Convert.ToDouble(marginLeft);
                                        double Top = Convert.ToDouble(marginTop);
                                        double Right = 0;
                                        double Bottom = 0;

                                        // The stored left margin alone decides the placement.
                                        // Above 0, the stored left and top are used and right and
                                        // bottom are fixed at 0. Otherwise a border with a
                                        // positive size gets both left and top set to 5000 minus
                                        // half its width.
                                        if (Left > 0 && Left > 0)
                                            SelectionBorder.Margin = new Thickness(Left, Top, Right, Bottom);
                                        else
                                        {
                                            if (SelectionBorder.Width > 0 && SelectionBorder.Height > 0)
                                                SelectionBorder.Margin = new Thickness(5000 - (SelectionBorder.Width / 2), 5000 - (SelectionBorder.Width / 2), 0, 0);
                                        }
                                    }
                                    else
                                    {
                                        // An oversized area falls back to the maximum width, with
                                        // the height in the 8.5 to 11 ratio. For example, a
                                        // maximum of 1100 gives a height of 850 and a margin of
                                        // 5000 - 550 = 4450 on both left and top. The layout calls
                                        // make the new size take effect at once.
                                        SelectionBorder.Width = MAXPrintAreaWidth;
                                        SelectionBorder.Height = MAXPrintAreaWidth * (8.5 / 11); // 8.5 / 11
                                        SelectionBorder.Margin = new Thickness(5000 - (SelectionBorder.Width / 2), 5000 - (SelectionBorder.Width / 2), 0, 0);

                                        SelectionBorder.UpdateLayout();
                                        this.UpdateLayout();
                                    }
                                }
                                // Restores the MOT print-area border with the same width rule as
                                // above, but here every margin attribute is optional and defaults
                                // to "0".
                                var motPrintInformation = outputKCDInformation?.Element("SitePlanMOTPrintAreaInformation");
                                if (motPrintInformation != null)
                                {
                                    string width = motPrintInformation.Attribute("PrintArea_Width").Value;
                                    double _Width = Convert.ToDouble(width);
                                    if (_Width <= MAXPrintAreaWidth)
                                    {
                                        MOTSelectionBorder.Width = Convert.ToDouble(width);

                                        string height = motPrintInformation.Attribute("PrintArea_Height").Value;
                                        MOTSelectionBorder.Height = Convert.ToDouble(height);

                                        string marginLeft = "0";
                                        if (motPrintInformation.Attribute("PrintArea_MarginLeft") != null)
                                            marginLeft = motPrintInformation.Attribute("PrintArea_MarginLeft").Value;

                                        string marginTop = "0";
                                        if (motPrintInformation.Attribute("PrintArea_MarginTop") != null)
                                            marginTop = motPrintInformation.Attribute("PrintArea_MarginTop").Value;

                                        string marginRight = "0";
                                        if (motPrintInformation.Attribute("PrintArea_MarginRight") != null)
                                            marginRight = motPrintInformation.Attribute("PrintArea_MarginRight").Value;

                                        string marginBottom = "0";
                                        if (motPrintInformation.Attribute("PrintArea_MarginBottom") != null)
                                            marginBottom = motPrintInformation.Attribute("PrintArea_MarginBottom").Value;

                                        double Left = Convert.ToDouble(marginLeft);
                                        double Top = Convert.ToDouble(marginTop);
                                        double Right = 0;
                                        double Bottom = 0;

                                        // As above, only the left margin decides between the
                                        // stored margins and a placement of 5000 minus half the
                                        // width.
                                        if (Left > 0 && Left > 0)
                                            MOTSelectionBorder.Margin = new Thickness(Left, Top, Right, Bottom);
                                        else
                                        {
                                            if (MOTSelectionBorder.Width > 0 && MOTSelectionBorder.Height > 0)
                                                MOTSelectionBorder.Margin = new Thickness(5000 - (MOTSelectionBorder.Width / 2), 5000 - (MOTSelectionBorder.Width / 2), 0, 0);
                                        }
                                    }
                                    else
                                    {
                                        MOTSelectionBorder.Width = MAXPrintAreaWidth;
                                        MOTSelectionBorder.Height = MAXPrintAreaWidth * (8.5 / 11); // 8.5 / 11
                                        MOTSelectionBorder.Margin = new Thickness(5000 - (MOTSelectionBorder.Width / 2), 5000 - (MOTSelectionBorder.Width / 2), 0, 0);

                                        MOTSelectionBorder.UpdateLayout();
                                        this.UpdateLayout();
                                    }
                                    // Values found here overwrite those just taken from
                                    // FootingTableData, because this block runs second. The local
                                    // defaults 7, 6.5, 1, 1 and 0 stay local; the singleton is
                                    // written only when the attribute exists.
                                    double MOTFontSize = 7;
                                    if (motPrintInformation.Attribute("MOT_FontSize") != null)
                                    {
                                        MOTFontSize = Convert.ToDouble(motPrintInformation.Attribute("MOT_FontSize").Value);
                                        TopViewSiteInformation.Instance.MOTFontSize = MOTFontSize;
                                    }

                                    double MOTLabelFontSize = 6.5;
                                    if (motPrintInformation.Attribute("MOT_LabelFontSize") != null)
                                    {
                                        MOTLabelFontSize = Convert.ToDouble(motPrintInformation.Attribute("MOT_LabelFontSize").Value);
                                        TopViewSiteInformation.Instance.MOTLabelFontSize = MOTLabelFontSize;
                                    }

                                    int Columns = 1;
                                    if (motPrintInformation.Attribute("MOT_Columns") != null)
                                    {
                                        Columns = Convert.ToInt32(motPrintInformation.Attribute("MOT_Columns").Value);
                                        TopViewSiteInformation.Instance.MOTColumns = Columns;
                                    }

                                    int Rows = 1;
                                    if (motPrintInformation.Attribute("MOT_Rows") != null)
                                    {
                                        Rows = Convert.ToInt32(motPrintInformation.Attribute("MOT_Rows").Value);
                                        TopViewSiteInformation.Instance.MOTRows = Rows;
                                    }

                                    int FootingCount = 0;
                                    if (motPrintInformation.Attribute("FootingCount") != null)
                                    {
                                        FootingCount = Convert.ToInt32(motPrintInformation.Attribute("FootingCount").Value);
                                        TopViewSiteInformation.Instance.FootingCount = FootingCount;
                                    }

                                    // The four MOT_Margin attributes default to "0", so whenever
                                    // this element exists MOTMargin is replaced, overriding any
                                    // MOT_Margin from FootingTableData. The four values go to the
                                    // Thickness constructor in the order shown.
                                    string MOTLeft = "0";
                                    if (motPrintInformation.Attribute("MOT_MarginLeft") != null)
                                        MOTLeft = motPrintInformation.Attribute("MOT_MarginLeft").Value;

                                    string MOTTop = "0";
                                    if (motPrintInformation.Attribute("MOT_MarginTop") != null)
                                        MOTTop = motPrintInformation.Attribute("MOT_MarginTop").Value;

                                    string MOTRight = "0";
                                    if (motPrintInformation.Attribute("MOT_MarginRight") != null)
                                        MOTRight = motPrintInformation.Attribute("MOT_MarginRight").Value;

                                    string MOTBottom = "0";
                                    if (motPrintInformation.Attribute("MOT_MarginBottom") != null)
                                        MOTBottom = motPrintInformation.Attribute("MOT_MarginBottom").Value;

                                    double MOTMarginTop = Convert.ToDouble(MOTLeft);
                                    double MOTmarginLeft = Convert.ToDouble(MOTTop);
                                    double MOTmarginRight = Convert.ToDouble(MOTRight);
                                    double MOTmarginBottom = Convert.ToDouble(MOTBottom);
                                    TopViewSiteInformation.Instance.MOTMargin = new System.Windows.Thickness(MOTMarginTop, MOTmarginLeft, MOTmarginRight, MOTmarginBottom);

                                    // The MT_ margin attributes feed MLTMargin the same way, with
                                    // each missing side again defaulting to 0.
                                    string MLTLeft = "0";
                                    if (motPrintInformation.Attribute("MT_MarginLeft") != null)
                                        MLTLeft = motPrintInformation.Attribute("MT_MarginLeft").Value;

                                    string MLTTop = "0";
                                    if (motPrintInformation.Attribute("MT_MarginTop") != null)
                                        MLTTop = motPrintInformation.Attribute("MT_MarginTop").Value;

                                    string MLTRight = "0";
                                    if (motPrintInformation.Attribute("MT_MarginRight") != null)
                                        MLTRight = motPrintInformation.Attribute("MT_MarginRight").Value;

                                    string MLTBottom = "0";
                                    if (motPrintInformation.Attribute("MT_MarginBottom") != null)
                                        MLTBottom = motPrintInformation.Attribute("MT_MarginBottom").Value;

                                    double MarginTop = Convert.ToDouble(MLTLeft);
                                    double MLTmarginLeft = Convert.ToDouble(MLTTop);
                                    double MLTmarginRight = Convert.ToDouble(MLTRight);
                                    double MLTmarginBottom = Convert.ToDouble(MLTBottom);
                                    TopViewSiteInformation.Instance.MLTMargin = new System.Windows.Thickness(MarginTop, MLTmarginLeft, MLTmarginRight, MLTmarginBottom);
                                }

                                // PositionPoint and its X and Y are required. If one is missing,
                                // the exception lands in the catch, which resets position and
                                // insertion point to the unsaved defaults.
                                String _positionX = designTab.TopViewSiteComponentElement.Element("PositionPoint").Attribute("X").Value;
                                double X = Convert.ToDouble(_positionX);
                                String _positionY = designTab.TopViewSiteComponentElement.Element("PositionPoint").Attribute("Y").Value;
                                double Y = Convert.ToDouble(_positionY);
                                topViewStructure.Position = new Point(X, Y);

                                // The Transform text is a comma list. A single value, or a list
                                // whose first entry is Identity, skips parsing, so LoadMatrix
                                // stays null and Rotation is not read.
                                List<double> MatrixValues = new List<double>();
                                string transform = designTab.TopViewSiteComponentElement.Element("Transform").Value;
                                String[] transformValues = transform.Split(',');

                                if (transformValues.Count() != 1 && transformValues[0] != "Identity")
                                {
                                    foreach (string s in transformValues)
                                    {
                                        // A value containing ".." is read with it collapsed to one
                                        // dot, so "1..25" becomes 1.25.
                                        if (s.Contains(".."))
                                        {
                                            MatrixValues.Add(Convert.ToDouble(s.Replace("..", ".")));
                                        }
                                        else
                                            MatrixValues.Add(Convert.ToDouble(s));
                                    }

                                    // With six or more values, the first six fill M11, M12, M21,
                                    // M22, OffsetX and OffsetY in that order. Fewer than six makes
                                    // the indexer throw, which sends control to the catch.
                                    if (MatrixValues.Count() == 1)
                                        LoadMatrix = Transform.Identity as MatrixTransform;
                                    else
                                        LoadMatrix = new MatrixTransform(MatrixValues[0],    // M11
                                                                    MatrixValues[1],    // M12
                                                                    MatrixValues[2],    // M21
                                                                    MatrixValues[3],    // M22
                                                                    MatrixValues[4],    // OffsetX
                                                                    MatrixValues[5]);   // OffsetY

                                    // Rotation is read only together with a parsed transform.
                                    topViewStructure.Rotation = Convert.ToDouble(designTab.TopViewSiteComponentElement.Element("Rotation").Value);
                                }
                            }
                            else
                            {
                                // Without saved data, the insertion point is the canvas centre and
                                // Position is the fixed point (5000, 5000).
                                topViewStructure.InsertionPoint = new Point(centerOfSitePlan2DCanvas.X, centerOfSitePlan2DCanvas.Y);
                                topViewStructure.Position = new Point(5000, 5000);
                            }
                        }
                        catch (Exception exc)
                        {
                            // Values assigned before the failure keep what they were given, such
                            // as the truncated coordinates, print-area sizes and singleton
                            // settings. Only InsertionPoint and Position are reset to the unsaved
                            // defaults.
                            Console.WriteLine(string.Format("Error Message:\n{0}\n\nInner Exception:\n{1}", exc.Message, exc.InnerException));
                            topViewStructure.InsertionPoint = new Point(centerOfSitePlan2DCanvas.X, centerOfSitePlan2DCanvas.Y);
                            topViewStructure.Position = new Point(5000, 5000);
                        }
                        // Every structure gets these same display settings. IsTopViewSiteCanvas
                        // marks it as a site-level wrapper rather than a design component.
                        topViewStructure.FileName = "---";
                        topViewStructure.Text_Visibility = System.Windows.Visibility.Visible;
                        topViewStructure.IsTopViewSiteCanvas = true;
                        topViewStructure.Background = Brushes.Transparent;

                        List<UIElement> CanvasChildren = new List<UIElement>();
                        // Either truncated coordinate differing takes this branch. Without a saved
                        // TopViewSiteComponentElement all four values stay 0, so the else branch
                        // is taken.
                        if (InsertionPointX != testX || InsertionPointY != testY)
                        {
                            // if there are differences in the . locations, then we need to fix the measurement lines....
                            // measurements should appear 6'6" +- 3" of the insertion point....

                            // this is the difference between the centroid and the user perceived launch spot
                            Vector offset = new Vector(topViewStructure.InsertionPoint.X - CalculatedInsertionPoint.X, topViewStructure.InsertionPoint.Y - CalculatedInsertionPoint.Y);
                            TranslateTransform translateTransform = new TranslateTransform();

                            // while I'm here, let's create the translate transform to make the line launch from where it's supposed to.
                            bool useNewLaunchPoint = true;
                            if (useNewLaunchPoint)
                            {
                                // The translate moves zone paths and output components so they
                                // launch from the saved insertion point. Example: insertion
                                // (210.7, 150.2) with calculated centre (300, 350) gives an offset
                                // of (-89.3, -199.8).
                                offset = new Vector(topViewStructure.InsertionPoint.X - CalculatedInsertionPoint.X, topViewStructure.InsertionPoint.Y - CalculatedInsertionPoint.Y);
                                translateTransform = new TranslateTransform(offset.X, offset.Y);
                                // From here on the centre follows the insertion point, so the
                                // green cross drawn below sits on top of the red one.
                                centerOfSitePlan2DCanvas = topViewStructure.InsertionPoint;

                                // Writes the mismatching truncated pairs to debug output only;
                                // nothing else reads these strings.
                                string s1 = string.Format("({0},{1})", InsertionPointX, InsertionPointY);
                                string s2 = string.Format("({0},{1})", testX, testY);
                                Debug.WriteLine(string.Format("THE INSERTIONPOINTS ARE DIFFERENT: THE FIX: {0} != {1}", s1, s2));
                            }

                            string refPath;
                            // The library root depends on the user. ADMINISTRATOR uses
                            // LibraryPathIT, and INTERNAL or SOLD use LibraryPathInternal. Any
                            // other type, or any user whose library is LOCAL, uses
                            // LibraryPathReps. ToUpper makes every comparison case-insensitive.
                            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                refPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathIT;
                            else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                refPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathInternal;
                            else
                                refPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathReps;

                            // check to see if it's unique, or part of a range.
                            CanvasChildren = Output.Instance.GetOutputComponentsFromDesignTab(refPath, designTab, translateTransform, false);

                            // here we are iterating over the ptbComponents already calculated and transforming them for printing in differing locations....
                            foreach (UseZone UZ in ZoneList)
                            {
                                // Each zone path's geometry gets the same translate as the output
                                // components, replacing any transform its Data had. It is added to
                                // the canvas before the components, so it sits beneath them.
                                Path P = UZ.Path;
                                P.Data.Transform = translateTransform;
                                Canvas.Children.Add(P);
                            }
                        }
                        else
                        {
                            // The offset is the canvas centre minus the bounds centre, which
                            // always equals minus the bounds' top-left. With R at (100, 200) and
                            // size 400 × 300: (200 - 300, 150 - 350) = (-100, -200). This moves
                            // site-coordinate geometry into the canvas's local coordinates.
                            Vector offset = new Vector(centerOfSitePlan2DCanvas.X - CalculatedInsertionPoint.X, centerOfSitePlan2DCanvas.Y - CalculatedInsertionPoint.Y);
                            TranslateTransform translateTransform = new TranslateTransform(offset.X, offset.Y);

                            string refPath;
                            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                refPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathIT;
                            else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                refPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathInternal;
                            else
                                refPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathReps;

                            // Same library choice and call as the other branch; only the translate
                            // differs.
                            CanvasChildren = Output.Instance.GetOutputComponentsFromDesignTab(refPath, designTab, translateTransform, false);
                            foreach (UseZone UZ in ZoneList)
                            {
                                // As in the other branch, zones are added before the components.
                                Path P = UZ.Path;
                                P.Data.Transform = translateTransform;
                                Canvas.Children.Add(P);
                            }
                        }

                        List<Component2D> comp2DList = new List<Component2D>();
                        List<Component3D> comp3DList = new List<Component3D>();
                        Dictionary<Guid, List<object>> post3DPlayMat = new Dictionary<Guid, List<object>>();

                        // Maps an element ID to a colour override. In the first pass, each post
                        // location with a non-empty PostOverrideColor adds its PostID; when two
                        // locations share a PostID, the first one seen wins.
                        Dictionary<Guid, string> postFittingOverrideColor = new Dictionary<Guid, string>();
                        foreach (UIElement uie in CanvasChildren)
                        {
                            if (uie is Component2D)
                            {
                                Component2D c = uie as Component2D;
                                foreach (PostInformation pi in c.PostLocations)
                                {
                                    if (pi.PostOverrideColor != string.Empty && !postFittingOverrideColor.ContainsKey(pi.PostID))
                                    {
                                        postFittingOverrideColor.Add(pi.PostID, pi.PostOverrideColor);
                                    }
                                }
                            }
                        }

                        // The second pass needs the first to be complete. A component whose own ID
                        // received an override passes it to each of its accessory IDs that is not
                        // already mapped. Example: post P with override Red carrying accessory A
                        // maps A to Red too.
                        foreach (UIElement uie in CanvasChildren)
                        {
                            if (uie is Component2D)
                            {
                                Component2D c = uie as Component2D;
                                if (postFittingOverrideColor.ContainsKey(c.ID) && c.AccessoryLocations.Count > 0)
                                {
                                    foreach (AccessoryInformation ai in c.AccessoryLocations)
                                    {
                                        if (!postFittingOverrideColor.ContainsKey(ai.AccessoryID))
                                        {
                                            postFittingOverrideColor.Add(ai.AccessoryID, postFittingOverrideColor[c.ID]);
                                        }
                                    }
                                }
                            }
                        }

                        // Collects each 3D view that has any mesh whose name contains LEXAN, at
                        // most once per view. These views are moved last after all components are
                        // placed.
                        List<Component3D> comp3DLexanList = new List<Component3D>();

                        // let's get the order back right and then render....
                        CanvasChildren.Sort(new UIElementTypeComparer());
                        // Only Component2D elements pass the filter, so other UI elements in
                        // CanvasChildren are never added to the canvas. OrderBy is stable, so
                        // components with equal ZIndex keep the order UIElementTypeComparer gave
                        // them. The query runs lazily as the loop enumerates it.
                        var sortedItems = CanvasChildren
                                          .Where(child => child is Component2D)
                                          .Select(child => new { child, component = child as Component2D })
                                          .OrderBy(a => a.component.ZIndex)
                                          .Select(a => a.child);

                        foreach (UIElement UIE in sortedItems)
                        {
                            Canvas.Children.Add(UIE);
                            if (UIE is Component2D)
                            {
                                Component2D c = UIE as Component2D;
                                // In the site view, component labels are hidden and one zone
                                // overlay is shown: ASTM when ProjectProperties selects ASTM use
                                // zones, CSA otherwise.
                                c.Text_Visibility = Visibility.Collapsed;
                                if (ProjectProperties.Instance.ASTMUseZone)
                                    c.Zone_CZ_ASTMVisibility = Visibility.Visible;
                                else
                                    c.Zone_CZ_CSAVisibility = Visibility.Visible;

                                // The rotation is folded into the render transform about the
                                // component's insertion point, composed after whatever
                                // RenderTransform already held. Example: Rotation 90 at (50, 50)
                                // turns the existing transform a quarter turn around that point.
                                Matrix M = c.RenderTransform.Value;
                                M.RotateAt(c.Rotation, c.InsertionPoint.X, c.InsertionPoint.Y);
                                c.RenderTransform = new MatrixTransform(M);

                                // For one layout pass, Rotation is set to its whole-turn part and
                                // then restored. 450 becomes 450 - 90 = 360, and 90 becomes 0.
                                var angle = c.Rotation;
                                c.Rotation -= c.Rotation % 360;
                                c.UpdateLayout();
                                c.Rotation = angle;

                                // The 3D placement matrix is built from the tab's HeightModifier,
                                // the component and the structure's CanvasTopLeft.
                                Matrix3D _3DMatrix = Get3DMatrixForComponent(designTab.HeightModifier, c, topViewStructure.CanvasTopLeft);
                                Component3D ASTM_Zones = null;

                                bool goesTo3D = true;
                                if (goesTo3D)
                                {
                                    // here we have a component, good time to render some 3D geo?
                                    string FH_FilePath = designTab.LibraryPath + string.Format(@"{0}\{1}\{1}", c.Family, c.FileName) + "-3D.xaml";
                                    // Returns the objects loaded for this component's ID; only the
                                    // Component3D entries are examined for recolouring below.
                                    List<object> ViewObjects = SitePlanViewport3D.LoadSite3DComponent(c.ID, FH_FilePath, _3DMatrix);

                                    List<object> list = new List<object>();
                                    foreach (object ViewObject in ViewObjects)
                                    {
                                        if (ViewObject is Component3D)
                                        {
                                            Component3D view = ViewObject as Component3D;
                                            foreach (KeyValuePair<MeshGeometry3D, string> kvp in view.Geometry)
                                            {
                                                string sss = kvp.Value;
                                                // Mesh names are matched here case-insensitively.
                                                if (sss.ToUpper().Contains("LEXAN"))
                                                {
                                                    if (!comp3DLexanList.Contains(view))
                                                        comp3DLexanList.Add(view);
                                                }

                                                // A mesh without a recognised prefix keeps its
                                                // loaded colours.
                                                string colorPrefix = ColorManager.Instance.GetPrefixFromMeshName(kvp.Value.ToString());
                                                if (colorPrefix != null)
                                                {
                                                    // The colour is resolved from the design's scheme
                                                    // first. If that gives nothing and a BaseColorScheme
                                                    // other than empty or None is set, the first base
                                                    // setting with the same prefix supplies the name.
                                                    // The overrides below apply only once one of these
                                                    // has produced a name.
                                                    string recolor = designTab.KCD_Data.ColorScheme.GetColorFromPrefix(colorPrefix);
                                                    ColorScheme baseColors = null;
                                                    // no scheme from design, let's look at the base color scheme?
                                                    if (recolor == string.Empty)
                                                    {
                                                        if (c.DesignTab.KCD_Data.BaseColorScheme != string.Empty && c.DesignTab.KCD_Data.BaseColorScheme != "None")
                                                        {
                                                            if (baseColors == null)
                                                                baseColors = ColorManager.Instance.ColorSchemeDictionary[c.DesignTab.KCD_Data.BaseColorScheme];

                                                            // try to resolve it against the base scheme
                                                            if (baseColors != null)
                                                            {
                                                                string colorName = string.Empty;
                                                                // Stays empty if no setting in the base scheme
                                                                // matches, in which case the mesh keeps its loaded
                                                                // colours.
                                                                foreach (ColorSetting cs in baseColors)
                                                                {
                                                                    if (cs.Prefix == colorPrefix)
                                                                    {
                                                                        colorName = cs.ColorName;
                                                                        break;
                                                                    }
                                                                }

                                                                recolor = colorName;
                                                            }
                                                        }
                                                    }

                                                    if (recolor != string.Empty)
                                                    {
                                                        // The component's own ColorOverrides for this prefix
                                                        // replace the scheme colour. A post override from
                                                        // the map above replaces both, but only for families
                                                        // containing POSTS or POST CAPS.
                                                        if (colorPrefix != null && c.ColorOverrides.ContainsKey(colorPrefix))
                                                        {
                                                            recolor = c.ColorOverrides[colorPrefix];
                                                        }

                                                        if (postFittingOverrideColor.ContainsKey(c.ID) && (c.Family.ToUpper().Contains("POSTS") || c.Family.ToUpper().Contains("POST CAPS")))
                                                        {
                                                            recolor = postFittingOverrideColor[c.ID];
                                                        }

                                                        Color color = ColorManager.Instance.GetColorFromColorName(colorPrefix, recolor);
                                                        // Applies the resolved name to the view's meshes of
                                                        // this prefix.
                                                        RecolorComponentUsingPrefix(view, colorPrefix, recolor);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The first loaded object is kept as the zone model only if it
                                    // is a Component3D. An empty result leaves it null.
                                    ASTM_Zones = ViewObjects.Count > 0 ? ViewObjects[0] as Component3D : null;

                                    if (list.Count > 0 && !post3DPlayMat.ContainsKey(c.ID))
                                    {
                                        post3DPlayMat.Add(c.ID, list);
                                    }
                                }

                                // Every placed component is recorded, whether or not it has a 3D
                                // model.
                                comp2DList.Add(c);

                                if (ASTM_Zones != null)
                                {
                                    comp3DList.Add(ASTM_Zones);
                                }
                            }
                        }

                        // here we iterate the 3D components with Lexan and move them to the end so they render last
                        if (comp3DLexanList.Count > 0)
                        {
                            foreach (Component3D comp3D in comp3DLexanList)
                            {
                                comp3DList.Remove(comp3D);
                                comp3DList.Add(comp3D);

                                SitePlanViewport3D.Children.Remove(comp3D);
                                SitePlanViewport3D.Children.Add(comp3D);
                            }
                        }

                        // c2 is the same Canvas assigned as Content above, so the context menu and
                        // the markings land on the zone canvas.
                        Canvas c2 = topViewStructure.Content as Canvas;
                        c2.ContextMenu = CreateStructureContextMenu(topViewStructure);

                        // All three marking flags are fixed to true, and every marking is tagged
                        // DevMarkings so it can be found by that tag.
                        bool renderPrintAreaBoundary = true;
                        bool renderCenterDevIcon = true;
                        bool renderInsertionPointDevIcon = true;

                        // Red cross made of two 12-unit lines centred on the insertion point. For
                        // (210, 150), the lines run from (204, 150) to (216, 150) and from (210,
                        // 144) to (210, 156).
                        if (renderInsertionPointDevIcon)
                        {
                            Line line1 = new Line()
                            {
                                X1 = topViewStructure.InsertionPoint.X - 6,
                                Y1 = topViewStructure.InsertionPoint.Y,
                                X2 = topViewStructure.InsertionPoint.X + 6,
                                Y2 = topViewStructure.InsertionPoint.Y,
                                Stroke = Brushes.Red,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line1);

                            Line line2 = new Line()
                            {
                                X1 = topViewStructure.InsertionPoint.X,
                                Y1 = topViewStructure.InsertionPoint.Y - 6,
                                X2 = topViewStructure.InsertionPoint.X,
                                Y2 = topViewStructure.InsertionPoint.Y + 6,
                                Stroke = Brushes.Red,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line2);
                        }

                        // Green cross of the same size on the canvas centre, which the mismatch
                        // branch replaced with the insertion point.
                        if (renderCenterDevIcon)
                        {
                            Line line1 = new Line()
                            {
                                X1 = centerOfSitePlan2DCanvas.X - 6,
                                Y1 = centerOfSitePlan2DCanvas.Y,
                                X2 = centerOfSitePlan2DCanvas.X + 6,
                                Y2 = centerOfSitePlan2DCanvas.Y,
                                Stroke = Brushes.Green,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line1);

                            Line line2 = new Line()
                            {
                                X1 = centerOfSitePlan2DCanvas.X,
                                Y1 = centerOfSitePlan2DCanvas.Y - 6,
                                X2 = centerOfSitePlan2DCanvas.X,
                                Y2 = centerOfSitePlan2DCanvas.Y + 6,
                                Stroke = Brushes.Green,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line2);
                        }

                        // Blue 12-unit ticks, one horizontal and one vertical, at each of the four
                        // canvas corners, outlining the canvas bounds. On a 400-wide canvas, the
                        // top-right horizontal tick runs from x 400 back to 388.
                        if (renderPrintAreaBoundary)
                        {
                            Line line1 = new Line()
                            {
                                X1 = 0,
                                Y1 = 0,
                                X2 = 12,
                                Y2 = 0,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line1);

                            Line line2 = new Line()
                            {
                                X1 = 0,
                                Y1 = 0,
                                X2 = 0,
                                Y2 = 12,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",

                            };
                            c2.Children.Add(line2);

                            Line line3 = new Line()
                            {
                                X1 = c2.Width,
                                Y1 = 0,
                                X2 = c2.Width - 12,
                                Y2 = 0,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line3);

                            Line line4 = new Line()
                            {
                                X1 = c2.Width,
                                Y1 = 0,
                                X2 = c2.Width,
                                Y2 = 12,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line4);

                            Line line5 = new Line()
                            {
                                X1 = 0,
                                Y1 = c2.Height,
                                X2 = 12,
                                Y2 = c2.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line5);

                            Line line6 = new Line()
                            {
                                X1 = 0,
                                Y1 = c2.Height - 12,
                                X2 = 0,
                                Y2 = c2.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",

                            };
                            c2.Children.Add(line6);

                            Line line7 = new Line()
                            {
                                X1 = c2.Width,
                                Y1 = c2.Height,
                                X2 = c2.Width - 12,
                                Y2 = c2.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line7);

                            Line line8 = new Line()
                            {
                                X1 = c2.Width,
                                Y1 = c2.Height - 12,
                                X2 = c2.Width,
                                Y2 = c2.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings",
                            };
                            c2.Children.Add(line8);
                        }

                        // The background is reset to transparent after the additions, then
                        // Update3DComponent receives the finished structure.
                        c2.Background = Brushes.Transparent;
                        Update3DComponent(topViewStructure);

                        TopViewSiteComponent topViewSiteComponent = new TopViewSiteComponent
                        {
                            Component = topViewStructure,
                            AssociatedDesignTab = designTab
                        };

                        // The structure and its source tab are appended as a pair; this list is
                        // not cleared here.
                        TopViewSiteInformation.Instance.TopViewSiteComponents.Add(topViewSiteComponent);

                        Point mp = new Point(topViewStructure.Width / 2, topViewStructure.Height / 2);

                        // Adds the structure to the 2D site canvas that was cleared at the start.
                        SitePlan2D.Children.Add(topViewStructure);

                        Site3DStructure _Site3DStructure = new Site3DStructure
                        {
                            DesignTab = designTab,
                            Structure2DComponents = comp2DList,
                            Structure3DComponents = comp3DList
                        };

                        // Links the structure and the site record both ways through the site's ID.
                        // StructureDictionary is keyed by that ID as a string, and an existing
                        // entry with the same key is kept rather than replaced.
                        topViewStructure.SiteID = _Site3DStructure.ID;
                        _Site3DStructure.Structure2D = topViewStructure;

                        if (!StructureDictionary.ContainsKey(_Site3DStructure.ID.ToString()))
                        {
                            StructureDictionary.Add(_Site3DStructure.ID.ToString(), _Site3DStructure);
                        }

                        // Runs only while no output information exists yet:
                        // CreateTopViewSiteInformation runs, then text labels are created for this
                        // structure. Failures here are swallowed, so the tab still counts as
                        // placed.
                        if (TopViewSiteInformation.Instance.OutputKCDInformation == null)
                        {
                            try
                            {
                                if (TopViewSiteInformation.Instance.OutputKCDInformation == null && _Site3DStructure != null)
                                    CreateTopViewSiteInformation();

                                CreateTextLabelsForSite3DStructure(_Site3DStructure);
                            }
                            catch { }
                        }

                        // Applied last, so the saved matrix replaces any RenderTransform the
                        // structure had; without a parsed transform, the existing one stays.
                        if (LoadMatrix != null)
                            topViewStructure.RenderTransform = LoadMatrix;
                    }
                }

                // Let's load the footing alpha text blocks....
                if (TopViewSiteInformation.Instance.OutputKCDInformation != null)
                {
                    // open the kcd 
                    Open(TopViewSiteInformation.Instance.OutputKCDInformation, false);
                    ShowText();
                }

                // Special markings are cleared both before and after the measurement.
                SitePlanViewport3D.ClearSpecialMarkings("ALL");
                // measure the overall extents of the 3D site....
                Path jPath = new Path();
                // Takes the X and Z location and size of the viewport extents as a plan rectangle,
                // leaving Y out. jPath.Data starts unset, so the union's bounds are those of this
                // rectangle.
                RectangleGeometry jRectangle = new RectangleGeometry(new Rect(SitePlanViewport3D.Extents.Location.X, SitePlanViewport3D.Extents.Location.Z, SitePlanViewport3D.Extents.Size.X, SitePlanViewport3D.Extents.Size.Z));
                CombinedGeometry jcombinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, jPath.Data, jRectangle);
                jPath.Data = jcombinedGeometry;

                Rect rrr = jPath.Data.Bounds;
                // Each extent is divided by 12.0: an X size of 480 and a Z size of 360 give Width
                // 40 and Length 30. Scale is reset to 1.
                TopViewSiteInformation.Instance.Length = rrr.Height / 12.0;
                TopViewSiteInformation.Instance.Width = rrr.Width / 12.0;
                TopViewSiteInformation.Instance.Scale = 1;

                // Logs the ceiling values of the site width and length.
                Console.WriteLine(string.Format("SitePlan UZ: {0}x{1}", TopViewSiteInformation.Instance.WidthCeiling, TopViewSiteInformation.Instance.LengthCeiling));

                SitePlanViewport3D.ClearSpecialMarkings("ALL");
            }
            catch (Exception exce)
            {
                // Only the message is logged. The rebuild stops at the failing step, and earlier
                // work is kept.
                Console.WriteLine(exce.Message);
            }
        }
    }
}
