/*
 * Rebuilds the top-view site plan from the main window's design tabs. Each tab whose design panel
 * has children becomes one Component2D. That component wraps a canvas sized to the tab's merged
 * use zones, placed from the tab's saved insertion point, position and transform, and filled with
 * translated copies of the tab's components. While it builds each canvas, the method adds the
 * tab's event counts to the shared TopViewSiteInformation singleton and fills the
 * quavivanTBDictionary, TBDictionary and StructureDictionary maps. It also loads a 3D model for
 * every child component and recolours the model's meshes from the tab's colour schemes and
 * overrides. When all tabs are done, it reopens the saved output information if there is any, and
 * derives the site's overall length and width from the 3D viewport extents.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Management;

using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

using PlayDesigner;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

using PlayDesignerData.COLOR;

using Microsoft.Win32;
using System.Windows.Media.Animation;
using Renci.SshNet.Common;
using System.Xaml;
using Amazon.Runtime;
using Amazon.S3.Model;
using Renci.SshNet.Sftp;
using Renci.SshNet;
using System.IO.Packaging;
using System.Windows.Shell;
using System.Net.Http.Headers;
using static System.Resources.ResXFileRef;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    { 



        /// <summary>
        /// Takes no arguments and returns nothing; all results go into SitePlan2D,
        /// SitePlanViewport3D, the three dictionaries and TopViewSiteInformation.Instance. The
        /// event counters, dictionaries and TopViewSiteComponents list are only added to here,
        /// never reset, so anything that must start from zero has to be cleared before this runs.
        /// The method reads print-area settings from OutputKCDInformation while it processes each
        /// tab, and only calls Open on that information after the loop.
        /// </summary>
        private void Initialize3DComponents()
        {
            // Removes the site components from any earlier build. Each tab processed below adds
            // exactly one new Component2D back to this panel.
            SitePlan2D.Children.Clear();
            // This outer try covers the whole rebuild, so an uncaught exception in any tab ends
            // the rebuild at that point. It only writes the message to the console, and the tabs
            // already added stay on the plan.
            try
            {

                Rect componentBounds = new Rect();

                // This runs before any tab loads 3D models below, so the viewport starts without
                // the elements this call removes.
                ClearModelVisual3DElements();

                // Numbers the site canvases "DesignTab1", "DesignTab2" and so on. The counter only
                // advances for tabs whose clip bounds were computed, so with three tabs where the
                // second is skipped, the canvases are named DesignTab1 and DesignTab2.
                int designTabCount = 1;

                // Add Design Tabs to Plan
                IEnumerable<DesignTab> designTabs = from dt in _MainWindow.tabControl.Items.Cast<object>()
                                                    where dt is DesignTab
                                                    select dt as DesignTab;
                // The query filters the tab control's items down to DesignTab instances and keeps
                // the tab order. It runs lazily when this loop starts, and each item is cast back
                // from TabItem inside the loop.
                foreach (TabItem tabItem in designTabs)
                {
                    DesignTab designTab = tabItem as DesignTab;

                    
                    // A tab with an empty design panel contributes nothing: no event counts, no
                    // dictionary entries, no canvas, and no number from designTabCount.
                    if (designTab.DesignPanel.Children.Count == 0)
                        continue;

                    // Both lists start empty so the count checks below see zero when the tab has
                    // no top-view structure elements and AddRanges_PTB_TB is never called. When it
                    // is called, its out parameters replace both lists.
                    List<XElement> PTBXElementsFromDesignTab = new List<XElement>();
                    List<XElement> TBXElementsFromDesignTab = new List<XElement>();
                    // Any exception while collecting the elements is swallowed. Entries already
                    // added to the dictionaries stay, and the tab's processing carries on with the
                    // event counts.
                    try
                    {
                        
                        if (designTab.TopViewStructureTabElements != null && designTab.TopViewStructureTabElements.Count > 0)
                        {
                            // Fills both lists from the tab's top-view structure elements. Its
                            // results go into the two dictionaries below under the tab's structure
                            // number.
                            AddRanges_PTB_TB(designTab, out PTBXElementsFromDesignTab, out TBXElementsFromDesignTab);
                        }

                        
                        if (PTBXElementsFromDesignTab.Count > 0)
                        {
                            foreach (XElement element in PTBXElementsFromDesignTab)
                            {
                                // Elements are grouped by StructureNumber. Two tabs with the same
                                // structure number append into one shared list, and nothing is
                                // de-duplicated, so a second rebuild without clearing appends the
                                // same elements again.
                                if (!quavivanTBDictionary.ContainsKey(designTab.KCD_Data.StructureNumber))
                                {
                                    quavivanTBDictionary.Add(designTab.KCD_Data.StructureNumber, new List<XElement>() { element });
                                }
                                else
                                    quavivanTBDictionary[designTab.KCD_Data.StructureNumber].Add(element);
                            }
                        }
                        // Works the same way as the grouping above, but stores the second list's
                        // elements in TBDictionary.
                        if (TBXElementsFromDesignTab.Count > 0)
                        {
                            foreach (XElement xE in TBXElementsFromDesignTab)
                            {
                                if (!TBDictionary.ContainsKey(designTab.KCD_Data.StructureNumber))
                                {
                                    TBDictionary.Add(designTab.KCD_Data.StructureNumber, new List<XElement>() { xE });
                                }
                                else
                                    TBDictionary[designTab.KCD_Data.StructureNumber].Add(xE);
                            }
                        }
                    }
                    catch
                    {

                    }

                    #region Write KCD Values
                    // Collects only direct children whose Family is exactly "POSTS" in upper case.
                    // A family such as "POST CAPS" does not match here, unlike the Contains check
                    // used for colouring further down.
                    List<Component2D> used2DComponents = new List<Component2D>();

                    // Workaround for moving Posts to end of list with greatest Z-indexes.
                    foreach (UIElement child in designTab.DesignPanel.Children)
                    {
                        // The components are collected first and moved afterwards, because calling
                        // Remove and Add on Children while enumerating it would throw.
                        if (child is Component2D && (child as Component2D).Family.ToUpper() == "POSTS")
                        {
                            used2DComponents.Add(child as Component2D);
                        }
                    }
                    // Removing and then re-adding each post puts it at the end of Children, and
                    // the posts keep their relative order. Among elements with equal ZIndex, WPF
                    // draws later children on top, so posts end up over the other components.
                    foreach (Component2D component in used2DComponents)
                    {
                        designTab.DesignPanel.Children.Remove(component);
                        designTab.DesignPanel.Children.Add(component);
                    }

                    // Four separate counts come from the design panel's finders. Each count is
                    // combined below with the tab's stored KCD_Data.ADA_Counts adjustment for the
                    // same category.
                    int elevatedEvents = designTab.DesignPanel.FindAllEvents().Count();
                    int groundEvents = designTab.DesignPanel.FindGroundLevelEvents().Count();
                    int accessibleEvents = designTab.DesignPanel.FindAccessibleEvents().Count();
                    int rampAccessibleEvents = designTab.DesignPanel.FindRampAccessibleEvents().Count();

                    // The elevated count is the FindAllEvents count minus the ground count, plus
                    // OEC. For example, 10 events in total with 3 at ground level and an OEC of 2
                    // add 9 to ElevatedEventCount. Every counter uses +=, so totals build up
                    // across the tabs.
                    TopViewSiteInformation.Instance.ElevatedEventCount += (elevatedEvents - groundEvents) + designTab.KCD_Data.ADA_Counts.OEC;
                    TopViewSiteInformation.Instance.AccessibleEventCount += accessibleEvents + designTab.KCD_Data.ADA_Counts.OAC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount += rampAccessibleEvents + designTab.KCD_Data.ADA_Counts.ORC;
                    TopViewSiteInformation.Instance.GroundEventCount += groundEvents + designTab.KCD_Data.ADA_Counts.OGC;
                    // TypeEventCount takes only the stored OTC value; no panel finder feeds into
                    // it.
                    TopViewSiteInformation.Instance.TypeEventCount += designTab.KCD_Data.ADA_Counts.OTC;




                    #endregion



                    // These initial values are placeholders; CalculateMergedZones overwrites both
                    // through its out parameters.
                    List<UseZone> mergedZones = new List<UseZone>();
                    Path mergedZonePath = new Path();
                    // Produces the merged use zones and a single Path whose geometry bounds become
                    // the site canvas's size and position.
                    CalculateMergedZones(designTab, out mergedZones, out mergedZonePath);



                    Canvas SitePlanCanvas = new Canvas();


                    Point center = new Point(0, 0);
                    Rect clipBounds = new Rect();

                    // Becomes false when anything in the try below throws, for example a null Data
                    // on the path or invalid bounds. The whole canvas-building block is then
                    // skipped for this tab.
                    bool clipRectIsGood = true;

                    try
                    {
                        // The bounds are in the design panel's coordinates; they determine the
                        // canvas size, its left and top, and the centre used for translation.
                        clipBounds = mergedZonePath.Data.Bounds;

                        // if bounds are empty, then delete half - step adults and calculate bounds again
                        if (clipBounds == Rect.Empty)
                        {
                            // Looks for components whose Position prints as "NaN,NaN". The text
                            // form is compared because NaN never equals itself, so comparing the
                            // point directly would not find them.
                            List<Component2D> stepsAdultsWithNanPositions = new List<Component2D>();
                            foreach (var child in designTab.DesignPanel.Children)
                            {
                                if (child is Component2D)
                                {
                                    Component2D component2D = child as Component2D;
                                    if (component2D.Position.ToString() == "NaN,NaN")
                                    {
                                        stepsAdultsWithNanPositions.Add(component2D);
                                    }
                                }
                            }
                            // The deletions happen after the scan so that DesignPanel.Children is
                            // not changed while it is being enumerated.
                            foreach (var component in stepsAdultsWithNanPositions)
                                DesignTabFunctions.DeleteComponentByGUID(designTab, component.ID, true, true);

                            // Recomputes the merged zones without the removed components. If the
                            // bounds are still Rect.Empty, its negative-infinite Width and Height
                            // are rejected when the canvas size is assigned below, so the catch
                            // marks this tab as bad.
                            CalculateMergedZones(designTab, out mergedZones, out mergedZonePath);
                            clipBounds = mergedZonePath.Data.Bounds;
                        }

                        // The midpoint of the bounds in design-panel coordinates. For bounds at
                        // (100,200) with size 400×300 it is (300,350).
                        center = new Point(clipBounds.TopLeft.X + (clipBounds.Width / 2),
                                           clipBounds.TopLeft.Y + (clipBounds.Height / 2));

                        // The canvas matches the bounds' size. Its Tag string marks it as a site
                        // canvas, and its transparent background still lets it take mouse input,
                        // such as the context menu added later.
                        SitePlanCanvas = new Canvas()
                        {
                            Height = clipBounds.Height,
                            Width = clipBounds.Width,
                            Background = Brushes.Transparent,
                            Tag = "TOPVIEWSITECANVAS"
                        };

                    }
                    catch
                    {
                        clipRectIsGood = false;
                    }


                    if (clipRectIsGood)
                    {


                        // Stores the bounds' top-left corner as the canvas's attached Left and Top
                        // values.
                        SitePlanCanvas.SetValue(Canvas.LeftProperty, clipBounds.Left);
                        SitePlanCanvas.SetValue(Canvas.TopProperty, clipBounds.Top);


                        string sitePlanCanvasName = string.Format("DesignTab{0}", designTabCount);
                        designTabCount++;

                        // The wrapper component has the same size as the canvas and points back to
                        // its design tab. It is what gets added to SitePlan2D and registered as
                        // the structure's 2D part.
                        Component2D siteComponent2D = new Component2D()
                        {
                            DesignTab = designTab,
                            Name = sitePlanCanvasName,
                            Content = SitePlanCanvas,
                            Width = clipBounds.Width,
                            Height = clipBounds.Height,
                        };

                        // The canvas's own midpoint in local coordinates: for a 400×300 canvas it
                        // is (200,150). In the insertion-point branch below it is replaced by the
                        // insertion point.
                        Point SitePlanCanvasCenter = new Point(SitePlanCanvas.Width / 2, SitePlanCanvas.Height / 2);

                        // These stay 0 when there is no saved site element or reading fails before
                        // they are set. The comparison further down then sees equal values.
                        double InsPntX = 0;
                        double InsPntY = 0;
                        double CenterX = 0;
                        double CenterY = 0;

                        // Stays null unless the saved Transform text holds several values and does
                        // not start with "Identity". It is applied to the site component only at
                        // the very end of the tab's processing.
                        MatrixTransform rotation = null;

                        #region Insertion Point and Position Point

                        // A failure anywhere in this block, such as a missing element or
                        // attribute, or text Convert cannot parse, jumps to the catch. The catch
                        // falls back to the canvas centre and position (5000,5000), so settings
                        // further down in the block are never read.
                        try
                        {
                            // Without a saved site element, the else branch places the structure
                            // with default values.
                            if (designTab.TopViewSiteComponentElement != null)
                            {
                                double insertionPointX = Convert.ToDouble(designTab.TopViewSiteComponentElement.Element("InsertionPoint").Attribute("X").Value);
                                double insertionPointY = Convert.ToDouble(designTab.TopViewSiteComponentElement.Element("InsertionPoint").Attribute("Y").Value);

                                siteComponent2D.InsertionPoint = new Point(insertionPointX, insertionPointY);

                                // Comparisons use whole-unit values. An insertion point of
                                // (200.7,150.2) on a 400×300 canvas truncates to (200,150), which
                                // equals the truncated centre, so it counts as the same point.
                                InsPntX = Math.Truncate(siteComponent2D.InsertionPoint.X);
                                InsPntY = Math.Truncate(siteComponent2D.InsertionPoint.Y);

                                CenterX = Math.Truncate(SitePlanCanvasCenter.X);
                                CenterY = Math.Truncate(SitePlanCanvasCenter.Y);

                                // The null-conditional operator makes all three settings blocks
                                // below no-ops when there is no output information yet.
                                var site2dOutputDoc = TopViewSiteInformation.Instance.OutputKCDInformation;
                                var footerElement = site2dOutputDoc?.Element("FootingTableData");

                                if (footerElement != null)
                                {
                                    // A missing attribute becomes "0". Any value without a comma
                                    // leaves MOTMargin unchanged, and so does any comma-separated
                                    // value that does not have exactly four parts. A part that
                                    // does not parse becomes 0, so "1, 2,x,4" gives
                                    // Thickness(1,2,0,4).
                                    string MOTMarginAttrib = footerElement.Attribute("MOT_Margin") != null ? footerElement.Attribute("MOT_Margin").Value : "0";
                                    if (MOTMarginAttrib.Contains(","))
                                    {
                                        var motMargin = MOTMarginAttrib.Split(',').ToList();
                                        if (motMargin.Count == 4)
                                        {
                                            

                                            double.TryParse(motMargin[0].Trim(), out double left);
                                            double.TryParse(motMargin[1].Trim(), out double top);
                                            double.TryParse(motMargin[2].Trim(), out double right);
                                            double.TryParse(motMargin[3].Trim(), out double bottom);
                                            TopViewSiteInformation.Instance.MOTMargin = new Thickness(left, top, right, bottom);
                                        }
                                    }

                                    // Follows the same four-part rule as MOT_Margin, but writes to
                                    // MLTMargin. Both margins can be overwritten later by the MOT
                                    // print-area element.
                                    string MLTMarginAttrib = footerElement.Attribute("MLT_Margin") != null ? footerElement.Attribute("MLT_Margin").Value : "0";
                                    if (MLTMarginAttrib.Contains(","))
                                    {
                                        var MLTMargin = MLTMarginAttrib.Split(',').ToList();
                                        if (MLTMargin.Count == 4)
                                        {

                                            double.TryParse(MLTMargin[0].Trim(), out double left);
                                            double.TryParse(MLTMargin[1].Trim(), out double top);
                                            double.TryParse(MLTMargin[2].Trim(), out double right);
                                            double.TryParse(MLTMargin[3].Trim(), out double bottom);
                                            TopViewSiteInformation.Instance.MLTMargin = new Thickness(left, top, right, bottom);
                                        }
                                    }

                                    // A missing attribute leaves the singleton's current font size
                                    // in place.
                                    if (footerElement.Attribute("MOT_FontSize") != null)
                                    {
                                        // MOT_FontSize is parsed as a double here, so a
                                        // fractional value is accepted. The MOT
                                        // element further down parses the same attribute as a
                                        // double.
                                        double motFontSize = Convert.ToDouble(footerElement.Attribute("MOT_FontSize").Value);
                                        TopViewSiteInformation.Instance.MOTFontSize = motFontSize;
                                    }

                                    // Only the label font size has its own try. A bad value here
                                    // is logged and skipped, while a bad MOT_Columns, MOT_Rows or
                                    // FootingCount below ends the whole placement block through
                                    // the outer catch.
                                    try
                                    {
                                        if (footerElement.Attribute("MOT_LabelFontSize") != null)
                                        {
                                            double motLabelFontSize = Convert.ToDouble(footerElement.Attribute("MOT_LabelFontSize").Value);
                                            TopViewSiteInformation.Instance.MOTLabelFontSize = motLabelFontSize;
                                        }
                                    }
                                    catch(Exception F)
                                    {
                                        Console.WriteLine(F.Message);
                                    }

                                    // Convert.ToInt32 on text such as "2.5" throws a
                                    // FormatException, so the values for columns, rows and footing
                                    // count must be whole numbers.
                                    if (footerElement.Attribute("MOT_Columns") != null)
                                    {
                                        int motCols = Convert.ToInt32(footerElement.Attribute("MOT_Columns").Value);
                                        TopViewSiteInformation.Instance.MOTColumns = motCols;
                                    }

                                    if (footerElement.Attribute("MOT_Rows") != null)
                                    {
                                        int motRows = Convert.ToInt32(footerElement.Attribute("MOT_Rows").Value);
                                        TopViewSiteInformation.Instance.MOTRows = motRows;
                                    }

                                    if(footerElement.Attribute("FootingCount") != null)
                                    {
                                        int footingCount = Convert.ToInt32(footerElement.Attribute("FootingCount").Value);
                                        TopViewSiteInformation.Instance.FootingCount = footingCount;
                                    
                                    }
                                }
                                
                               

                                // In this element, PrintArea_Width, PrintArea_Height and all four
                                // PrintArea_Margin attributes are required. A missing one throws a
                                // NullReferenceException and ends the placement block.
                                var sitePlan2DPrintAreaElement = site2dOutputDoc?.Element("SitePlanPrintAreaInformation");
                                if (sitePlan2DPrintAreaElement != null)
                                {
                                    string gp_motWidth = sitePlan2DPrintAreaElement.Attribute("PrintArea_Width").Value;
                                    double MOT_width = Convert.ToDouble(gp_motWidth);
                                    // A width within MAXPrintAreaWidth takes the saved width,
                                    // height and margins. A larger width falls to the else branch,
                                    // which uses the maximum size and the default placement.
                                    if (MOT_width <= MAXPrintAreaWidth)
                                    {

                                        SelectionBorder.Width = Convert.ToDouble(gp_motWidth);

                                        string gp_motHeight = sitePlan2DPrintAreaElement.Attribute("PrintArea_Height").Value;
                                        SelectionBorder.Height = Convert.ToDouble(gp_motHeight);

                                        string gp_motRect_MarginLeft = sitePlan2DPrintAreaElement.Attribute("PrintArea_MarginLeft").Value;
                                        string gp_motRect_MarginTop = sitePlan2DPrintAreaElement.Attribute("PrintArea_MarginTop").Value;
                                        string gp_motRect_MarginRight = sitePlan2DPrintAreaElement.Attribute("PrintArea_MarginRight").Value;
                                        string gp_motRect_MarginBottom = sitePlan2DPrintAreaElement.Attribute("PrintArea_MarginBottom").Value;

                                        double motRect_MarginLeft = Convert.ToDouble(gp_motRect_MarginLeft);
                                        double motRect_MarginTop = Convert.ToDouble(gp_motRect_MarginTop);
                                        // Only the saved left and top margins are used; right and
                                        // bottom are always 0, though their attributes are still
                                        // read above.
                                        double motRect_MarginRight = 0;
                                        double motRect_MarginBottom = 0;

                                        // A positive left margin applies the saved left and top
                                        // margins. Otherwise, if the border has a size, both
                                        // offsets become 5000 minus half the width: a width of
                                        // 2000 gives Margin (4000,4000,0,0).
                                        if (motRect_MarginLeft > 0 && motRect_MarginLeft > 0)
                                            SelectionBorder.Margin = new Thickness(motRect_MarginLeft, motRect_MarginTop, motRect_MarginRight, motRect_MarginBottom);
                                        else
                                        {
                                            if (SelectionBorder.Width > 0 && SelectionBorder.Height > 0)
                                                SelectionBorder.Margin = new Thickness(5000 - (SelectionBorder.Width / 2),
                                                                                           5000 - (SelectionBorder.Width / 2),
                                                                                           0,
                                                                                           0);
                                        }
                                    }
                                    else
                                    {
                                        // Oversized areas are clamped. The height is
                                        // MAXPrintAreaWidth × 11 / 14.25, so a maximum of 1425
                                        // gives a height of 1100. The UpdateLayout calls run
                                        // measure and arrange now instead of at the next layout
                                        // pass.
                                        SelectionBorder.Width = MAXPrintAreaWidth;
                                        SelectionBorder.Height = MAXPrintAreaWidth * (11.0 / 14.25);
                                        SelectionBorder.Margin = new Thickness(5000 - (SelectionBorder.Width / 2),
                                                                                   5000 - (SelectionBorder.Width / 2),
                                                                                   0,
                                                                                   0);

                                        SelectionBorder.UpdateLayout();
                                        UpdateLayout();

                                    }
                                }

                                // Configures MOTSelectionBorder the same way as SelectionBorder
                                // above. Here only PrintArea_Width and PrintArea_Height are
                                // required, and each missing margin attribute defaults to "0".
                                var sitePlan2DMOTElement = site2dOutputDoc?.Element("SitePlanMOTPrintAreaInformation");
                                if (sitePlan2DMOTElement != null)
                                {
                                    string gp_motWidth = sitePlan2DMOTElement.Attribute("PrintArea_Width").Value;
                                    double MOT_width = Convert.ToDouble(gp_motWidth);
                                    if (MOT_width <= MAXPrintAreaWidth)
                                    {

                                        MOTSelectionBorder.Width = Convert.ToDouble(gp_motWidth);

                                        string gp_motHeight = sitePlan2DMOTElement.Attribute("PrintArea_Height").Value;
                                        MOTSelectionBorder.Height = Convert.ToDouble(gp_motHeight);

                                        string gp_motRect_MarginLeft = "0";
                                        if (sitePlan2DMOTElement.Attribute("PrintArea_MarginLeft") != null)
                                            gp_motRect_MarginLeft = sitePlan2DMOTElement.Attribute("PrintArea_MarginLeft").Value;
                                        string gp_motRect_MarginTop = "0";
                                        if (sitePlan2DMOTElement.Attribute("PrintArea_MarginTop") != null)
                                            gp_motRect_MarginTop = sitePlan2DMOTElement.Attribute("PrintArea_MarginTop").Value;
                                        string gp_motRect_MarginRight = "0";
                                        if (sitePlan2DMOTElement.Attribute("PrintArea_MarginRight") != null)
                                            gp_motRect_MarginRight = sitePlan2DMOTElement.Attribute("PrintArea_MarginRight").Value;
                                        string gp_motRect_MarginBottom = "0";
                                        if (sitePlan2DMOTElement.Attribute("PrintArea_MarginBottom") != null)
                                            gp_motRect_MarginBottom = sitePlan2DMOTElement.Attribute("PrintArea_MarginBottom").Value;


                                        // The same margin rule as above applies: left and top come
                                        // from the element when left is positive; otherwise the
                                        // border is centred on 5000 using half its width for both
                                        // offsets.
                                        double motRect_MarginLeft = Convert.ToDouble(gp_motRect_MarginLeft);
                                        double motRect_MarginTop = Convert.ToDouble(gp_motRect_MarginTop);
                                        double motRect_MarginRight = 0;
                                        double motRect_MarginBottom = 0;

                                        if (motRect_MarginLeft > 0 && motRect_MarginLeft > 0)
                                            MOTSelectionBorder.Margin = new Thickness(motRect_MarginLeft, motRect_MarginTop, motRect_MarginRight, motRect_MarginBottom);
                                        else
                                        {
                                            if (MOTSelectionBorder.Width > 0 && MOTSelectionBorder.Height > 0)
                                                MOTSelectionBorder.Margin = new Thickness(5000 - (MOTSelectionBorder.Width / 2),
                                                                                           5000 - (MOTSelectionBorder.Width / 2),
                                                                                           0,
                                                                                           0);
                                        }
                                    }
                                    else
                                    {
                                        MOTSelectionBorder.Width = MAXPrintAreaWidth;
                                        MOTSelectionBorder.Height = MAXPrintAreaWidth * (11.0 / 14.25);
                                        MOTSelectionBorder.Margin = new Thickness(5000 - (MOTSelectionBorder.Width / 2),
                                                                                   5000 - (MOTSelectionBorder.Width / 2),
                                                                                   0,
                                                                                   0);

                                        MOTSelectionBorder.UpdateLayout();
                                        UpdateLayout();

                                    }


                                    // The local defaults 7, 6.5, 1, 1 and 0 are not stored; the
                                    // singleton changes only when the attribute is present.
                                    // Because this runs after the FootingTableData block, values
                                    // here win whenever both elements have them.
                                    double motFontSize = 7;
                                    if (sitePlan2DMOTElement.Attribute("MOT_FontSize") != null)
                                    {
                                        motFontSize = Convert.ToDouble(sitePlan2DMOTElement.Attribute("MOT_FontSize").Value);
                                        TopViewSiteInformation.Instance.MOTFontSize = motFontSize;
                                    }

                                    double motLabelFontSize = 6.5;
                                    if (sitePlan2DMOTElement.Attribute("MOT_LabelFontSize") != null)
                                    {
                                        motLabelFontSize = Convert.ToDouble(sitePlan2DMOTElement.Attribute("MOT_LabelFontSize").Value);
                                        TopViewSiteInformation.Instance.MOTLabelFontSize = motLabelFontSize;
                                    }



                                    int motCols = 1;
                                    if (sitePlan2DMOTElement.Attribute("MOT_Columns") != null)
                                    {
                                        motCols = Convert.ToInt32(sitePlan2DMOTElement.Attribute("MOT_Columns").Value);
                                        TopViewSiteInformation.Instance.MOTColumns = motCols;
                                    }


                                    int motRows = 1;
                                    if (sitePlan2DMOTElement.Attribute("MOT_Rows") != null)
                                    {
                                        motRows = Convert.ToInt32(sitePlan2DMOTElement.Attribute("MOT_Rows").Value);
                                        TopViewSiteInformation.Instance.MOTRows = motRows;
                                    }



                                    int footingCount = 0;
                                    if (sitePlan2DMOTElement.Attribute("FootingCount") != null)
                                    {
                                        footingCount = Convert.ToInt32(sitePlan2DMOTElement.Attribute("FootingCount").Value);
                                        TopViewSiteInformation.Instance.FootingCount = footingCount;
                                    }



                                    // When this element exists, MOTMargin is always replaced, even
                                    // if FootingTableData set it above. Missing sides become 0, so
                                    // MOT_MarginLeft="3" alone gives Thickness(3,0,0,0).
                                    string gp_motgp_marginLeft = "0";
                                    if (sitePlan2DMOTElement.Attribute("MOT_MarginLeft") != null)
                                        gp_motgp_marginLeft = sitePlan2DMOTElement.Attribute("MOT_MarginLeft").Value;
                                    string gp_motgp_marginTop = "0";
                                    if (sitePlan2DMOTElement.Attribute("MOT_MarginTop") != null)
                                        gp_motgp_marginTop = sitePlan2DMOTElement.Attribute("MOT_MarginTop").Value;
                                    string gp_motgp_marginRight = "0";
                                    if (sitePlan2DMOTElement.Attribute("MOT_MarginRight") != null)
                                        gp_motgp_marginRight = sitePlan2DMOTElement.Attribute("MOT_MarginRight").Value;
                                    string gp_motgp_marginBottom = "0";
                                    if (sitePlan2DMOTElement.Attribute("MOT_MarginBottom") != null)
                                        gp_motgp_marginBottom = sitePlan2DMOTElement.Attribute("MOT_MarginBottom").Value;


                                    double gp_motgp_marginLeftValue = Convert.ToDouble(gp_motgp_marginLeft);
                                    double gp_motgp_marginTopValue = Convert.ToDouble(gp_motgp_marginTop);
                                    double gp_motgp_marginRightValue = Convert.ToDouble(gp_motgp_marginRight);
                                    double gp_motgp_marginBottomValue = Convert.ToDouble(gp_motgp_marginBottom);


                                    TopViewSiteInformation.Instance.MOTMargin = new Thickness(gp_motgp_marginLeftValue,
                                                                                                gp_motgp_marginTopValue,
                                                                                                gp_motgp_marginRightValue,
                                                                                                gp_motgp_marginBottomValue);

                                    // The MT_Margin attributes feed MLTMargin, which is likewise
                                    // always replaced when this element exists, with 0 for each
                                    // missing side.
                                    string gp_motgp_displacementLeft = "0";
                                    if (sitePlan2DMOTElement.Attribute("MT_MarginLeft") != null)
                                        gp_motgp_displacementLeft = sitePlan2DMOTElement.Attribute("MT_MarginLeft").Value;
                                    string gp_motgp_displacementTop = "0";
                                    if (sitePlan2DMOTElement.Attribute("MT_MarginTop") != null)
                                        gp_motgp_displacementTop = sitePlan2DMOTElement.Attribute("MT_MarginTop").Value;
                                    string gp_motgp_displacementRight = "0";
                                    if (sitePlan2DMOTElement.Attribute("MT_MarginRight") != null)
                                        gp_motgp_displacementRight = sitePlan2DMOTElement.Attribute("MT_MarginRight").Value;
                                    string gp_motgp_displacementBottom = "0";
                                    if (sitePlan2DMOTElement.Attribute("MT_MarginBottom") != null)
                                        gp_motgp_displacementBottom = sitePlan2DMOTElement.Attribute("MT_MarginBottom").Value;


                                    double motrhpdt_displacementLeftValue = Convert.ToDouble(gp_motgp_displacementLeft);
                                    double motrhpdt_displacementTopValue = Convert.ToDouble(gp_motgp_displacementTop);
                                    double motrhpdt_displacementRightValue = Convert.ToDouble(gp_motgp_displacementRight);
                                    double motrhpdt_displacementBottomValue = Convert.ToDouble(gp_motgp_displacementBottom);


                                    TopViewSiteInformation.Instance.MLTMargin = new Thickness(motrhpdt_displacementLeftValue,
                                                                                                motrhpdt_displacementTopValue,
                                                                                                motrhpdt_displacementRightValue,
                                                                                                motrhpdt_displacementBottomValue);
                                }



                                // PositionPoint with its X and Y attributes is required. Without
                                // it, the catch replaces the already-read insertion point with the
                                // canvas centre.
                                string X = designTab.TopViewSiteComponentElement.Element("PositionPoint").Attribute("X").Value;
                                double x = Convert.ToDouble(X);

                                string Y = designTab.TopViewSiteComponentElement.Element("PositionPoint").Attribute("Y").Value;
                                double y = Convert.ToDouble(Y);

                                siteComponent2D.Position = new Point(x, y);

                                List<double> transformCoordinates = new List<double>();

                                // The Transform text is split on commas. A single value, or one
                                // whose first part is "Identity", keeps rotation null and leaves
                                // Rotation unread.
                                string TransformAttributeValue = designTab.TopViewSiteComponentElement.Element("Transform").Value;

                                string[] ts = TransformAttributeValue.Split(',');

                                if (ts.Count() != 1 && ts[0] != "Identity")
                                {

                                    // Any ".." is replaced before parsing, so "0..5" is read as
                                    // 0.5. A part that still fails to parse ends the block in the
                                    // catch.
                                    foreach (string t in ts)
                                    {
                                        if (t.Contains(".."))
                                        {
                                            transformCoordinates.Add(Convert.ToDouble(t.Replace("..", ".")));
                                        }
                                        else
                                            transformCoordinates.Add(Convert.ToDouble(t));
                                    }

                                    // The first six values become the matrix.
                                    // "0.5,0.866,-0.866,0.5,10,20" gives M11=0.5, M12=0.866,
                                    // M21=-0.866, M22=0.5, OffsetX=10, OffsetY=20. Fewer than six
                                    // values throws an index exception, which the catch handles.
                                    if (transformCoordinates.Count() == 1)
                                        rotation = Transform.Identity as MatrixTransform;
                                    else
                                        rotation = new MatrixTransform(transformCoordinates[0], transformCoordinates[1], transformCoordinates[2], transformCoordinates[3], transformCoordinates[4], transformCoordinates[5]);

                                    // The Rotation element is read only for a non-identity
                                    // transform. If it is missing, rotation keeps the matrix
                                    // already set, and the matrix is still applied at the end.
                                    siteComponent2D.Rotation = Convert.ToDouble(designTab.TopViewSiteComponentElement.Element("Rotation").Value);
                                }
                            }
                            else
                            {
                                // Default placement: the insertion point is the canvas midpoint
                                // and the position is (5000,5000).
                                siteComponent2D.InsertionPoint = new Point(SitePlanCanvasCenter.X, SitePlanCanvasCenter.Y);
                                siteComponent2D.Position = new Point(5000, 5000);
                            }
                        }
                        catch (Exception I)
                        {
                            // The catch logs the message and inner exception, then sets the same
                            // default insertion point and position. Any rotation, margins or
                            // print-area settings assigned before the failure stay as they are.
                            Console.WriteLine(String.Format("Error Message:\n{0}\n\nInner Exception:\n{1}", I.Message, I.InnerException));
                            siteComponent2D.InsertionPoint = new Point(SitePlanCanvasCenter.X, SitePlanCanvasCenter.Y);
                            siteComponent2D.Position = new Point(5000, 5000);
                        }

                        #endregion

                        // Fixed settings for the site-level component: placeholder file name,
                        // visible text, the top-view-site flag and a transparent background.
                        siteComponent2D.FileName = "---";
                        siteComponent2D.Text_Visibility = Visibility.Visible;
                        siteComponent2D.IsTopViewSiteCanvas = true;
                        siteComponent2D.Background = Brushes.Transparent;

                        var siteComponent2DContent = new List<UIElement>();

                        // A difference from the canvas centre on either truncated coordinate
                        // takes the insertion-point branch. Without a saved insertion point all
                        // four values stay 0, so the centre-based translation is used.
                        bool containsDifferentInsertPoint = (InsPntX != CenterX || InsPntY != CenterY);

                        // On a 400×300 canvas, a saved insertion point of (250,150) differs from
                        // the centre (200,150), so this branch runs. A missing insertion point or
                        // a failed read gives the centre-based else branch.
                        if (containsDifferentInsertPoint)
                        {
                            // The translation is the insertion point minus the bounds centre. With
                            // the centre at (300,350) and the insertion point at (250,150) it is
                            // (-50,-200).
                            Vector vector = new Vector(siteComponent2D.InsertionPoint.X - center.X, siteComponent2D.InsertionPoint.Y - center.Y);

                            TranslateTransform translate = new TranslateTransform();
                            bool useTransform = true;
                            if (useTransform)
                            {
                                vector = new Vector(siteComponent2D.InsertionPoint.X - center.X, siteComponent2D.InsertionPoint.Y - center.Y);

                                translate = new TranslateTransform(vector.X, vector.Y);

                                // The green marker drawn further down uses SitePlanCanvasCenter,
                                // so in this branch it falls on the insertion point, where the red
                                // marker also goes.
                                SitePlanCanvasCenter = siteComponent2D.InsertionPoint;

                                string siteComponentInsertionPoint = string.Format("({0},{1})", InsPntX, InsPntY);
                                string sitePlanCanvasCenter = string.Format("({0},{1})", CenterX, CenterY);
                            }

                            string libraryPath;

                            // The user type and library settings are compared in upper case.
                            // ADMINISTRATOR with a non-LOCAL library uses LibraryPathIT. INTERNAL
                            // or SOLD with a non-LOCAL library uses LibraryPathInternal. Every
                            // other case, including any LOCAL library, uses LibraryPathReps.
                            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                libraryPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathIT;
                            else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                libraryPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathInternal;
                            else
                                libraryPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathReps;

                            // Gets the tab's components for output, moved by the same translation,
                            // as UIElements. They replace the empty list above and are filtered
                            // and sorted before they go onto the canvas.
                            siteComponent2DContent = PlayDesigner.Utilities.Output.Instance.GetOutputComponentsFromDesignTab(libraryPath, designTab, translate, false);

                            // The zone paths go onto the canvas before any component, and their
                            // geometry takes the same translation. With equal ZIndex, the
                            // components added later draw over the zones.
                            foreach (UseZone uz in mergedZones)
                            {
                                Path p = uz.Path;
                                p.Data.Transform = translate;
                                SitePlanCanvas.Children.Add(p);
                            }
                        }
                        else
                        {
                            // The canvas midpoint minus the bounds centre always equals minus the
                            // bounds' top-left corner. For bounds at (100,200) of size 400×300:
                            // (200,150) − (300,350) = (−100,−200), which moves design-panel
                            // coordinates into the canvas's local space.
                            Vector vector = new Vector(SitePlanCanvasCenter.X - center.X, SitePlanCanvasCenter.Y - center.Y);

                            TranslateTransform translate = new TranslateTransform(vector.X, vector.Y);

                            string libraryPath;

                            // The library path is chosen by the same user-type rules as in the
                            // insertion-point branch.
                            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                libraryPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathIT;
                            else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() != "LOCAL")
                                libraryPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathInternal;
                            else
                                libraryPath = _MainWindow.PlayDesignerConfigSettings.LibraryPathReps;


                            siteComponent2DContent = PlayDesigner.Utilities.Output.Instance.GetOutputComponentsFromDesignTab(libraryPath, designTab, translate, false);

                            foreach (UseZone uz in mergedZones)
                            {
                                Path p = uz.Path;
                                p.Data.Transform = translate;
                                SitePlanCanvas.Children.Add(p);
                            }
                        }

                        // Gets onset of the 3D components mapping to the 2D components that are children of Component passed to function
                        List<Component2D> componentsFromDesignTab = new List<Component2D>();
                        // These lists collect the structure's 2D children and their loaded 3D
                        // models for the Site3DStructure built at the end of the tab.
                        List<Component3D> component3DListFromFromTab = new List<Component3D>();

                        Dictionary<Guid, List<object>> processedComponentListLookUp = new Dictionary<Guid, List<object>>();
                        // Maps an element ID to a colour name. The first pass records each post
                        // with a non-empty PostOverrideColor; when the same PostID appears more
                        // than once, the first colour is kept.
                        Dictionary<Guid, string> overrideColorListLookUp = new Dictionary<Guid, string>();

                        foreach (UIElement child in siteComponent2DContent)
                        {
                            if (child is Component2D)
                            {
                                Component2D component2d = child as Component2D;

                                foreach (PostInformation PI in component2d.PostLocations)
                                {
                                    if (PI.PostOverrideColor != string.Empty && !overrideColorListLookUp.ContainsKey(PI.PostID))
                                    {
                                        overrideColorListLookUp.Add(PI.PostID, PI.PostOverrideColor);
                                    }
                                }
                            }
                        }

                        // Accessories inherit the override colour of any component whose own ID is
                        // in the map: if post P maps to "Red" and has accessory A, A maps to
                        // "Red". Additions made during this pass can carry on to components that
                        // come later in the list.
                        foreach (UIElement child in siteComponent2DContent)
                        {
                            if (child is Component2D)
                            {
                                Component2D component2d = child as Component2D;

                                if (overrideColorListLookUp.ContainsKey(component2d.ID))
                                {
                                    if (component2d.AccessoryLocations.Count > 0)
                                    {
                                        foreach (AccessoryInformation addInfo in component2d.AccessoryLocations)
                                        {
                                            if (!overrideColorListLookUp.ContainsKey(addInfo.AccessoryID))
                                            {
                                                overrideColorListLookUp.Add(addInfo.AccessoryID, overrideColorListLookUp[component2d.ID]);
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        // Collects each 3D model with at least one mesh whose name contains
                        // "LEXAN" in any case. Each model appears once, and all of them are moved
                        // to the end of the rendering order after the loop.
                        List<Component3D> posts = new List<Component3D>();


                        // The list is first sorted with UIElementTypeComparer. LINQ orderby is
                        // stable, so components with equal ZIndex keep that sorted order. Elements
                        // that are not Component2D are dropped by the where clause and never reach
                        // the canvas.
                        siteComponent2DContent.Sort(new UIElementTypeComparer());
                        IEnumerable<UIElement> childrenByZIndex = from child in siteComponent2DContent.Cast<UIElement>()
                                                                  where child is Component2D
                                                                  let component = child as Component2D
                                                                  orderby component.ZIndex
                                                                  select child;

                        foreach (UIElement child in childrenByZIndex)
                        {

                            // Children go onto the canvas in ZIndex order, after the zone paths,
                            // so their order within the panel matches that ordering.
                            SitePlanCanvas.Children.Add(child);
                            if (child is Component2D)
                            {
                                Component2D childComponent2D = child as Component2D;
                                // Only the site-level component shows its text; each child's text
                                // is hidden.
                                childComponent2D.Text_Visibility = Visibility.Collapsed;

                                // Shows one zone style, ASTM or CSA, depending on the project
                                // setting; the other visibility property is not changed.
                                if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                                    childComponent2D.Zone_CZ_ASTMVisibility = Visibility.Visible;
                                else
                                    childComponent2D.Zone_CZ_CSAVisibility = Visibility.Visible;

                                // Appends a rotation by the child's Rotation, in degrees, about
                                // its InsertionPoint to whatever RenderTransform the child already
                                // had, then replaces the transform with the combined matrix.
                                Matrix childComponenet2DMatrix = childComponent2D.RenderTransform.Value;
                                childComponenet2DMatrix.RotateAt(childComponent2D.Rotation, childComponent2D.InsertionPoint.X, childComponent2D.InsertionPoint.Y);
                                childComponent2D.RenderTransform = new MatrixTransform(childComponenet2DMatrix);

                                double rotateValue = childComponent2D.Rotation;
                                // The interim value is Rotation minus its remainder modulo 360:
                                // 450 becomes 360, 720 stays 720, and -30 becomes 0 because C#'s %
                                // keeps the sign of the dividend. The original value is restored
                                // after a synchronous layout pass.
                                childComponent2D.Rotation = childComponent2D.Rotation - (childComponent2D.Rotation % 360);
                                childComponent2D.UpdateLayout();
                                childComponent2D.Rotation = rotateValue;

                                // Builds the child's 3D placement from the tab's height modifier,
                                // the child component, and the site component's CanvasTopLeft.
                                var viewPortMatrix3D = Get3DMatrixForComponent(designTab.HeightModifier, childComponent2D, siteComponent2D.CanvasTopLeft);


                                Component3D modelVisual3D = null;

                                bool load3dModelForComponent = true;
                                if (load3dModelForComponent)
                                {
                                    // Builds the model path from the tab's LibraryPath, not the
                                    // user-type path chosen above. With family "Posts" and file
                                    // "P10" it is LibraryPath + "Posts\P10\P10-3D.xaml".
                                    string filePath = designTab.LibraryPath +
                                                      string.Format("{0}\\{1}\\{1}", childComponent2D.Family, childComponent2D.FileName) +
                                                      "-3D.xaml";


                                    // Loads the model under the child's ID with the computed
                                    // matrix. The result is a list of objects; items that are not
                                    // Component3D are skipped below.
                                    List<object> component3DList = SitePlanViewport3D.LoadSite3DComponent(childComponent2D.ID,
                                                                                                    filePath, viewPortMatrix3D);
                                    List<object> processedComponent3DList = new List<object>();

                                    foreach (object item in component3DList)
                                    {
                                        if (item is Component3D)
                                        {
                                            Component3D component3D = item as Component3D;
                                            foreach (KeyValuePair<MeshGeometry3D, string> meshInComponent3DEntry in component3D.Geometry)
                                            {
                                                string meshName = meshInComponent3DEntry.Value;

                                                if (meshName.ToUpper().Contains("LEXAN") && !posts.Contains(component3D))
                                                    posts.Add(component3D);

                                                // A mesh whose name gives no colour prefix is left
                                                // with its loaded colours.
                                                string COLOR_PREXIX = ColorManager.Instance.GetPrefixFromMeshName(meshInComponent3DEntry.Value.ToString());

                                                if (COLOR_PREXIX != null)
                                                {
                                                   
                                                    // The colour is resolved first from the tab's
                                                    // ColorScheme by prefix. If that is empty, it falls
                                                    // back to the first matching setting in the named
                                                    // BaseColorScheme, unless that name is empty or
                                                    // "None".
                                                    string colorToSet = designTab.KCD_Data.ColorScheme.GetColorFromPrefix(COLOR_PREXIX);

                                                    ColorScheme scheme = null;

                                                    if (colorToSet == string.Empty)
                                                    {
                                                        if (childComponent2D.DesignTab.KCD_Data.BaseColorScheme != string.Empty && childComponent2D.DesignTab.KCD_Data.BaseColorScheme != "None")
                                                        {
                                                            if (scheme == null)
                                                                scheme = ColorManager.Instance.ColorSchemeDictionary[childComponent2D.DesignTab.KCD_Data.BaseColorScheme];

                                                            if (scheme != null)
                                                            {
                                                                string tempColor = string.Empty;

                                                                // Only the first setting with a matching prefix is
                                                                // used. If none matches, colorToSet stays empty and
                                                                // this mesh is not recoloured.
                                                                foreach (ColorSetting colorSetting in scheme)
                                                                {
                                                                    if (colorSetting.Prefix == COLOR_PREXIX)
                                                                    {
                                                                        tempColor = colorSetting.ColorName;
                                                                        break;
                                                                    }
                                                                }

                                                                colorToSet = tempColor;
                                                            }
                                                        }
                                                    }

                                                    // Overrides apply only once a scheme colour was
                                                    // found. The component's own ColorOverrides for the
                                                    // prefix come next, and a post override colour has
                                                    // the final say, but only for families containing
                                                    // "POSTS" or "POST CAPS".
                                                    if (colorToSet != string.Empty)
                                                    {
                                                        if (COLOR_PREXIX != null && childComponent2D.ColorOverrides.ContainsKey(COLOR_PREXIX))
                                                        {
                                                            colorToSet = childComponent2D.ColorOverrides[COLOR_PREXIX];
                                                        }

                                                        if (overrideColorListLookUp.ContainsKey(childComponent2D.ID) && (childComponent2D.Family.ToUpper().Contains("POSTS") || childComponent2D.Family.ToUpper().Contains("POST CAPS")))
                                                        {
                                                            colorToSet = overrideColorListLookUp[childComponent2D.ID];
                                                        }

                                                        Color colorOfMesh = ColorManager.Instance.GetColorFromColorName(COLOR_PREXIX, colorToSet);

                                                        // Applies the chosen colour name to every mesh in
                                                        // the model that carries this prefix.
                                                        RecolorComponentUsingPrefix(component3D, COLOR_PREXIX, colorToSet);
                                                    }
                                                }
                                            }


                                        }
                                    }


                                    // Only the first item of the loaded list becomes the model
                                    // recorded for this child. If that item is not a Component3D,
                                    // the child is still listed as a 2D component but no 3D model
                                    // is recorded for it.
                                    modelVisual3D = component3DList[0] as Component3D;
                                    if (processedComponent3DList.Count > 0 && !processedComponentListLookUp.ContainsKey(childComponent2D.ID))
                                    {
                                        processedComponentListLookUp.Add(childComponent2D.ID, processedComponent3DList);
                                    }

                                }

                                componentsFromDesignTab.Add(childComponent2D);
                                if (modelVisual3D != null)
                                {
                                    component3DListFromFromTab.Add(modelVisual3D);
                                }
                            }



                        }



                        // Moves each collected model to the end of both the structure's 3D list
                        // and the viewport's Children, so these models are drawn after all the
                        // others from this tab.
                        if (posts.Count > 0)
                        {
                            foreach (Component3D component3D in posts)
                            {
                                component3DListFromFromTab.Remove(component3D);
                                component3DListFromFromTab.Add(component3D);

                                SitePlanViewport3D.Children.Remove(component3D);
                                SitePlanViewport3D.Children.Add(component3D);
                            }
                        }

                        // Add Context menu so Rotate and Remove options are avaialble.
                        Canvas sitePlan2DCanvas = siteComponent2D.Content as Canvas;

                        // The context menu is attached to the content canvas, so right-clicking
                        // anywhere on the structure's canvas opens it.
                        sitePlan2DCanvas.ContextMenu = CreateStructureContextMenu(siteComponent2D);
                        // As set, the markers drawn are a red cross at the insertion point, a
                        // green cross at SitePlanCanvasCenter, and blue corner ticks; the blocks
                        // keyed by showInsertionPoint and showPositionPoint do not run. Every
                        // marker is tagged "DevMarkings".
                        bool showTopLeft = true;
                        bool showBottomLeft = true;
                        bool showBottomRight = true;
                        bool showInsertionPoint = false;
                        bool showPositionPoint = false;

                        if (showInsertionPoint)
                        {
                            // Converts SitePlanCanvasCenter into the site component's coordinates
                            // before drawing a 12-unit red cross there.
                            Point insertPointPos = GetPointRelativeToSitePlan2D(SitePlanCanvasCenter, siteComponent2D);
                            Line horiz = new Line()
                            {
                                X1 = insertPointPos.X - 6,
                                Y1 = insertPointPos.Y,
                                X2 = insertPointPos.X + 6,
                                Y2 = insertPointPos.Y,
                                Stroke = Brushes.Red,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz);

                            Line verti = new Line()
                            {
                                X1 = insertPointPos.X,
                                Y1 = insertPointPos.Y - 6,
                                X2 = insertPointPos.X,
                                Y2 = insertPointPos.Y + 6,
                                Stroke = Brushes.Red,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti);
                        }
                        if (showPositionPoint)
                        {
                            // Converts the bounds centre, which is in design-panel coordinates,
                            // into the site component's space for a purple cross.
                            Point center2DPosition = GetPointRelativeToSitePlan2D(center, siteComponent2D);

                            Line horiz = new Line()
                            {
                                X1 = center2DPosition.X - 6,
                                Y1 = center2DPosition.Y,
                                X2 = center2DPosition.X + 6,
                                Y2 = center2DPosition.Y,
                                Stroke = Brushes.Purple,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz);

                            Line verti = new Line()
                            {
                                X1 = center2DPosition.X,
                                Y1 = center2DPosition.Y - 6,
                                X2 = center2DPosition.X,
                                Y2 = center2DPosition.Y + 6,
                                Stroke = Brushes.Purple,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti);
                        }


                        // Draws a red cross 12 units wide, ±6 on each axis, at the site
                        // component's InsertionPoint, using the canvas's local coordinates.
                        if (showTopLeft)
                        {
                            Line horiz = new Line()
                            {
                                X1 = siteComponent2D.InsertionPoint.X - 6,
                                Y1 = siteComponent2D.InsertionPoint.Y,
                                X2 = siteComponent2D.InsertionPoint.X + 6,
                                Y2 = siteComponent2D.InsertionPoint.Y,
                                Stroke = Brushes.Red,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz);

                            Line verti = new Line()
                            {
                                X1 = siteComponent2D.InsertionPoint.X,
                                Y1 = siteComponent2D.InsertionPoint.Y - 6,
                                X2 = siteComponent2D.InsertionPoint.X,
                                Y2 = siteComponent2D.InsertionPoint.Y + 6,
                                Stroke = Brushes.Red,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti);
                        }


                        // Draws a green cross at SitePlanCanvasCenter. That is the canvas
                        // midpoint, or the insertion point in the insertion-point branch, where it
                        // overlaps the red cross.
                        if (showBottomLeft)
                        {
                            Line horiz = new Line()
                            {
                                X1 = SitePlanCanvasCenter.X - 6,
                                Y1 = SitePlanCanvasCenter.Y,
                                X2 = SitePlanCanvasCenter.X + 6,
                                Y2 = SitePlanCanvasCenter.Y,
                                Stroke = Brushes.Green,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz);

                            Line verti = new Line()
                            {
                                X1 = SitePlanCanvasCenter.X,
                                Y1 = SitePlanCanvasCenter.Y - 6,
                                X2 = SitePlanCanvasCenter.X,
                                Y2 = SitePlanCanvasCenter.Y + 6,
                                Stroke = Brushes.Green,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti);
                        }
                        // Draws 12-unit blue L-shaped ticks at all four canvas corners. For a
                        // 400×300 canvas they sit at (0,0), (400,0), (0,300) and (400,300),
                        // pointing inward along each edge.
                        if (showBottomRight)
                        {
                            Line horiz = new Line()
                            {
                                X1 = 0,
                                Y1 = 0,
                                X2 = 12,
                                Y2 = 0,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz);

                            Line verti = new Line()
                            {
                                X1 = 0,
                                Y1 = 0,
                                X2 = 0,
                                Y2 = 12,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti);

                            Line horiz1 = new Line()
                            {
                                X1 = sitePlan2DCanvas.Width,
                                Y1 = 0,
                                X2 = sitePlan2DCanvas.Width - 12,
                                Y2 = 0,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz1);

                            Line verti1 = new Line()
                            {
                                X1 = sitePlan2DCanvas.Width,
                                Y1 = 0,
                                X2 = sitePlan2DCanvas.Width,
                                Y2 = 12,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti1);

                            Line horiz2 = new Line()
                            {
                                X1 = 0,
                                Y1 = sitePlan2DCanvas.Height,
                                X2 = 12,
                                Y2 = sitePlan2DCanvas.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz2);

                            Line verti2 = new Line()
                            {
                                X1 = 0,
                                Y1 = sitePlan2DCanvas.Height - 12,
                                X2 = 0,
                                Y2 = sitePlan2DCanvas.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti2);

                            Line horiz3 = new Line()
                            {
                                X1 = sitePlan2DCanvas.Width,
                                Y1 = sitePlan2DCanvas.Height,
                                X2 = sitePlan2DCanvas.Width - 12,
                                Y2 = sitePlan2DCanvas.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(horiz3);

                            Line verti3 = new Line()
                            {
                                X1 = sitePlan2DCanvas.Width,
                                Y1 = sitePlan2DCanvas.Height - 12,
                                X2 = sitePlan2DCanvas.Width,
                                Y2 = sitePlan2DCanvas.Height,
                                Stroke = Brushes.Blue,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Tag = "DevMarkings"
                            };
                            sitePlan2DCanvas.Children.Add(verti3);
                        }

                        sitePlan2DCanvas.Background = Brushes.Transparent;

                        // Runs after the canvas content and markers are complete, so the update
                        // sees the finished site component.
                        Update3DComponent(siteComponent2D);

                        // Pairs the site component with its design tab and appends it to the
                        // singleton's list; earlier entries are not replaced.
                        TopViewSiteComponent topViewSiteComponent = new TopViewSiteComponent()
                        {
                            Component = siteComponent2D,
                            AssociatedDesignTab = designTab
                        };

                        TopViewSiteInformation.Instance.TopViewSiteComponents.Add(topViewSiteComponent);
                        Point InsPointRelative = new Point(siteComponent2D.Width / 2, siteComponent2D.Height / 2);

                        // Add Canvas with the Structure Data Children to the SitePlan2D
                        SitePlan2D.Children.Add(siteComponent2D);




                        // Bundles the tab, its 2D children and their 3D models. The site
                        // component's SiteID and the structure's Structure2D link the two objects
                        // in both directions.
                        Site3DStructure site3DStructure = new Site3DStructure()
                        {
                            DesignTab = designTab,
                            Structure2DComponents = componentsFromDesignTab,
                            Structure3DComponents = component3DListFromFromTab
                        };

                        siteComponent2D.SiteID = site3DStructure.ID;
                        site3DStructure.Structure2D = siteComponent2D;


                        // The dictionary is keyed by the structure's ID text; an ID already
                        // present leaves the existing entry in place.
                        if (!StructureDictionary.ContainsKey(site3DStructure.ID.ToString()))
                        {
                            StructureDictionary.Add(site3DStructure.ID.ToString(), site3DStructure);
                        }

                        // Site information and text labels are created here only while
                        // OutputKCDInformation is null. Any exception from either call is
                        // swallowed so the remaining tabs still get processed.
                        if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.OutputKCDInformation == null)
                        {
                            try
                            {
                                if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.OutputKCDInformation == null && site3DStructure != null)
                                    CreateTopViewSiteInformation();
                                CreateTextLabelsForSite3DStructure(site3DStructure);
                            }
                            catch
                            {

                            }
                        }

                        // Fix Rotation Display Problem.
                        if (rotation != null)
                            siteComponent2D.RenderTransform = rotation;
                    }

                }

                // Runs after every tab, including when the information was created during the
                // loop. It opens the saved output information without the option the false
                // argument turns off, then shows the text.
                if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.OutputKCDInformation != null)
                {
                    Open(PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.OutputKCDInformation, false);
                    ShowText();
                }
                // The special markings are cleared both before and after the overall size is
                // computed.
                SitePlanViewport3D.ClearSpecialMarkings("ALL");

                var substructure = new Path();
                // The plan rectangle uses the viewport extents' X and Z axes for its position and
                // size. The union below contributes its bounds to the overall size.
                var geo = new RectangleGeometry(new Rect(this.SitePlanViewport3D.Extents.Location.X,
                                                        this.SitePlanViewport3D.Extents.Location.Z,
                                                        this.SitePlanViewport3D.Extents.Size.X,
                                                        this.SitePlanViewport3D.Extents.Size.Z));

                CombinedGeometry combined = new CombinedGeometry(GeometryCombineMode.Union, substructure.Data, geo);
                substructure.Data = combined;
                Rect aggBounds = substructure.Data.Bounds;

                // Both dimensions are the aggregate bounds divided by 12. Bounds 480 wide and 360
                // high give Width 40 and Length 30.
                PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.Length = aggBounds.Height / 12.0;
                PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.Width = aggBounds.Width / 12.0;

                PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.Scale = 1;

                // Logs the singleton's WidthCeiling and LengthCeiling, which it derives from the
                // width and length set just above.
                System.Console.WriteLine(string.Format("SitePlan UZ: {0}x{1}",
                                                PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.WidthCeiling,
                                                PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.LengthCeiling));


                SitePlanViewport3D.ClearSpecialMarkings("ALL");

            }
            catch (Exception J)
            {
                // Only the exception message is logged. Canvases and models added before the
                // failure stay on the plan and in the viewport.
                System.Console.WriteLine(J.Message);
            }
        }
    }
}
