/*
 * Handles the point-move repeat buttons of a sketched dimension on the elevation tab, nudging one
 * end by the step typed in MovementIncTb. Each button's Tag carries the SketchCanvasItem and a
 * "point|direction" string; the direction gives the step's sign, and that signed step is added to
 * every coordinate belonging to the chosen end so its leader line, arrow lines and dimension line
 * stay attached. Without Left Shift, the end point moves within the displayed image's pixel
 * bounds, the measured length is recomputed into the dimension's text box, and RefreshDimensions
 * is called. With Left Shift held, only the start of that end's leader line slides, against a
 * one-sided limit 5 pixels past the point. The measurement text depends on the tab's DimUnits,
 * DimFontSize and decimalplaces settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using Point = System.Windows.Point;
using SizeF = System.Drawing.SizeF;
using TextBox = System.Windows.Controls.TextBox;
namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml
    /// </summary>
    public partial class ElevationTab : TabItem
    {
        /// <summary>
        /// Because the sender is a RepeatButton, WPF raises Click repeatedly while the button is
        /// held, so each call moves by one step and long presses accumulate. The method returns no
        /// value; every effect is a change to the SketchCanvasItem's geometry, its text box and
        /// MovementIncTb.
        /// </summary>
        private void DimMovePointBtn_Click(object sender, RoutedEventArgs e)
        {
            // The two branches read the same tag but change different things: the normal branch
            // moves the measured point, while the Left Shift branch adjusts only the length of the
            // leader line at that point.
            if (!LeftShiftButtonPressed)
            {
                // Clicks from any other control, or from a RepeatButton whose Tag is not a
                // List<object>, are ignored.
                if (sender is RepeatButton && (sender as RepeatButton).Tag != null && (sender as RepeatButton).Tag is List<object>)
                {
                    RepeatButton rbtn = sender as RepeatButton;
                    List<object> rbtntag = rbtn.Tag as List<object>;
                    SketchCanvasItem sketchedline = null;
                    string Pts = string.Empty;
                    List<string> Ptslist = new List<string>();
                    // Tag slot 0 must hold the dimension being edited; if it is missing or of
                    // another type, sketchedline stays null and nothing happens.
                    if (rbtntag.Count > 0 && rbtntag[0] is SketchCanvasItem)sketchedline = rbtntag[0] as SketchCanvasItem;
                    // Tag slot 1 holds the point-and-direction text, for example "Pt1|LEFT".
                    if (rbtntag.Count > 1 && rbtntag[1] is string) Pts = rbtntag[1].ToString();
                    // The list is filled only when the text contains a '|' separator; without one,
                    // Ptslist stays empty.
                    if (Pts != string.Empty && Pts.Contains("|"))
                    {
                        Ptslist = Pts.Split('|').ToList();
                    }
                    if (sketchedline != null)
                    {

                        // The design tab is looked up by the text of the combo box's selected
                        // entry, so a design tab must be selected before these buttons are used.
                        DesignTabDataSummaryExt DTdata = GetDesignTabData(DesignTabCb.SelectedItem.ToString());
                        DesignTab DT = DTdata.DesignTab;
                        // The absolute value is taken so that a negative correction still reduces
                        // the lowest allowed Y for BOTTOM moves further down.
                        double modelcorrection = Math.Abs(DT.ViewPort3d.ExtentsModelsCorrection);
                        
                       TextBox tb = sketchedline.DimTextBox;
                        double modelslength = 0;
                        double modelswidth=0;
                        double modelsheight = 0;
                        // Only modelsheight is used in this branch; the length and width outputs
                        // are required by the method signature.
                        GetModelDimensions(DT, out modelslength,out modelswidth,out modelsheight);
                        // Model height per pixel of the displayed image height. For example, a
                        // model height of 120 shown across 400 pixels gives 0.3, which the
                        // distance and scaling steps below depend on.
                        double pixelstoinches = modelsheight / SingleImage.ActualHeight;
                        string PointIndex = string.Empty;
                        double movementstep = 0;
                        // A failed parse leaves movementstep at 0, which is then replaced by 1,
                        // and the cleaned value is written back. For example, "abc" or "0" becomes
                        // "1" in the box, while " 2.5 " becomes "2.5".
                        double.TryParse(MovementIncTb.Text.Trim(), out movementstep);
                        if (movementstep == 0) movementstep = 1;
                        MovementIncTb.Text = movementstep.ToString();
                        // The direction is the text after the first '|', trimmed and upper-cased,
                        // so "Pt2| top" yields "TOP". This line requires the tag text to contain a
                        // '|'.
                        string movewithinparameters = Ptslist[1].Trim().ToUpper();
                        double movementvalue = movementstep;
                        // With exactly two parts, LEFT and TOP negate the step for both points, so
                        // they decrease the X or Y coordinate and RIGHT and BOTTOM increase it. A
                        // step of 2 with "Pt1|TOP" gives -2. With any other number of parts,
                        // PointIndex stays empty and no case below matches.
                        if (Ptslist.Count == 2)
                        {
                            PointIndex = Ptslist[0].Trim();
                            bool largertoleft = sketchedline.DimLine.X1 > sketchedline.LeaderLine1.X1;
                            if (PointIndex == "Pt1" && (movewithinparameters == "LEFT" || movewithinparameters == "TOP")) movementvalue *= -1;
                            else if (PointIndex == "Pt2" && (movewithinparameters == "LEFT" || movewithinparameters == "TOP")) movementvalue *= -1;
                        }
                        // The image is centered inside SingleImageBorder, so the free space on
                        // each side is half the width difference. For example, a border 800 wide
                        // around an image 600 wide gives margins of 100, and X may range from 100
                        // to 700.
                        if (movewithinparameters == "LEFT" || movewithinparameters == "RIGHT")
                        {
                            double bmarginleft = (SingleImageBorder.Width - SingleImage.ActualWidth) / 2;
                            double minLeftPixel = bmarginleft;
                            double maxRightPixel = SingleImageBorder.Width - bmarginleft;
                            // Only the exact texts "Pt1" and "Pt2" are matched; any other index
                            // skips the move, but RefreshDimensions still runs.
                            switch (PointIndex)
                            {
                                case "Pt1":
                                    // Pt1 moves right only if its new X stays at or left of the
                                    // image's right edge; otherwise the click changes nothing.
                                    if (movewithinparameters == "RIGHT" && sketchedline.Pt1.X + movementvalue <= maxRightPixel)
                                    {
                                        // Moving Pt1 by a positive step reduces DistanceXY by that
                                        // step, the reverse of the Pt2 cases below.
                                        sketchedline.DistanceXY -= movementvalue;
                                        // The leader line, both arrow strokes and the dimension
                                        // line's first end all shift by the same amount, keeping
                                        // Pt1's end of the drawing rigid.
                                        sketchedline.LeaderLine1.X1 += movementvalue;
                                        sketchedline.LeaderLine1.X2 += movementvalue;
                                        sketchedline.ArrowLines1[0].X1 += movementvalue;
                                        sketchedline.ArrowLines1[0].X2 += movementvalue;
                                        sketchedline.ArrowLines1[1].X1 += movementvalue;
                                        sketchedline.ArrowLines1[1].X2 += movementvalue;
                                        sketchedline.DimLine.X1 += movementvalue;

                                        // Pt1 is replaced with a new Point, changing only its X.
                                        sketchedline.Pt1 = new Point(sketchedline.Pt1.X + movementvalue, sketchedline.Pt1.Y);
                                        // Both points are passed with Y set to 0, so only the
                                        // horizontal separation between Pt1 and Pt2 is measured.
                                        double pixeldist = GetDistance(new Point(sketchedline.Pt1.X, 0), new Point(sketchedline.Pt2.X, 0), pixelstoinches);
                                        // The stored scaled distance divides by the
                                        // model-per-pixel ratio. With pixeldist 30 and a ratio of
                                        // 0.3, it becomes 100.
                                        sketchedline.ScaledXYDistance = pixeldist / pixelstoinches;
                                        // Both imperial and metric texts are built; DimUnits then
                                        // decides which one is measured and shown.
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist,decimalplaces);
                                        SizeF textsize = new SizeF(0,0);
                                        // The width of the chosen text, in Arial at DimFontSize,
                                        // is measured into textsize.
                                        if (DimUnits == DimUnitType.Imperial)
                                        {
                                            textsize = GetStringLengthInPixels(archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric)
                                        {
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;                                        
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        // When one end moves by s, the midpoint between the ends
                                        // moves by s/2, so shifting the label's left margin by
                                        // half the step keeps it centered. A step of -4 moves it 2
                                        // pixels left.
                                        tb.Margin = new Thickness(tb.Margin.Left + movementvalue/2, tb.Margin.Top , tb.Margin.Right, tb.Margin.Bottom);                                      
                                        // Only the text for the active unit system is shown; with
                                        // any other DimUnits value, the label keeps its old text.
                                        if (DimUnits == DimUnitType.Imperial) tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                    }
                                    else if (movewithinparameters == "LEFT" && sketchedline.Pt1.X + movementvalue >= minLeftPixel)
                                    {
                                        // This mirrors the RIGHT case with a negative step,
                                        // guarded by the image's left edge. With a step of -1,
                                        // DistanceXY grows by 1 and every Pt1 X coordinate drops
                                        // by 1.
                                        sketchedline.DistanceXY -= movementvalue;
                                        sketchedline.LeaderLine1.X1 += movementvalue;
                                        sketchedline.LeaderLine1.X2 += movementvalue;
                                        sketchedline.ArrowLines1[0].X1 += movementvalue;
                                        sketchedline.ArrowLines1[0].X2 += movementvalue;
                                        sketchedline.ArrowLines1[1].X1 += movementvalue;
                                        sketchedline.ArrowLines1[1].X2 += movementvalue;
                                        sketchedline.DimLine.X1 += movementvalue;

                                        sketchedline.Pt1 = new Point(sketchedline.Pt1.X + movementvalue, sketchedline.Pt1.Y);
                                        // As in the RIGHT case, the Y values are zeroed, so only
                                        // the horizontal gap counts.
                                        double pixeldist = GetDistance(new Point(sketchedline.Pt1.X, 0), new Point(sketchedline.Pt2.X, 0), pixelstoinches);
                                        sketchedline.ScaledXYDistance = pixeldist/ pixelstoinches;
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist,decimalplaces);
                                        SizeF textsize = new SizeF(0,0);
                                        if (DimUnits == DimUnitType.Imperial) 
                                        {                                            
                                            textsize = GetStringLengthInPixels (archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric)
                                        {                                            
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;                                       
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        // The negative step moves the label's margin left by half
                                        // of it, again following the midpoint.
                                        tb.Margin = new Thickness(tb.Margin.Left + movementvalue / 2, tb.Margin.Top, tb.Margin.Right, tb.Margin.Bottom);
                                        if (DimUnits == DimUnitType.Imperial) tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                    }
                                    break;
                                case "Pt2":
                                    // Pt2 moves right only if its new X stays within
                                    // maxRightPixel.
                                    if (movewithinparameters == "RIGHT" && sketchedline.Pt2.X + movementvalue <= maxRightPixel)
                                    {
                                        // DistanceXY is increased here, the opposite of the Pt1
                                        // cases.
                                        sketchedline.DistanceXY += movementvalue;
                                        // LeaderLine2, ArrowLines2 and the dimension line's second
                                        // end move together, leaving Pt1's side unchanged.
                                        sketchedline.LeaderLine2.X1 += movementvalue;
                                        sketchedline.LeaderLine2.X2 += movementvalue;
                                        sketchedline.ArrowLines2[0].X1 += movementvalue;
                                        sketchedline.ArrowLines2[0].X2 += movementvalue;
                                        sketchedline.ArrowLines2[1].X1 += movementvalue;
                                        sketchedline.ArrowLines2[1].X2 += movementvalue;
                                        sketchedline.DimLine.X2 += movementvalue;
                                        sketchedline.Pt2 = new Point(sketchedline.Pt2.X + movementvalue, sketchedline.Pt2.Y);
                                        // The distance is recomputed from the updated Pt2 and the
                                        // unchanged Pt1, using X only.
                                        double pixeldist = GetDistance(new Point(sketchedline.Pt1.X, 0), new Point(sketchedline.Pt2.X, 0), pixelstoinches);
                                        sketchedline.ScaledXYDistance = pixeldist / pixelstoinches;
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist,decimalplaces);
                                        SizeF textsize = new SizeF(0,0);
                                        if (DimUnits == DimUnitType.Imperial) 
                                        {                                            
                                            textsize = GetStringLengthInPixels(archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric) 
                                        {                                            
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;                                        
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        // The label again moves by half the step, since only one
                                        // end moved.
                                        tb.Margin = new Thickness(tb.Margin.Left + movementvalue/2, tb.Margin.Top , tb.Margin.Right, tb.Margin.Bottom);                                  
                                        if (DimUnits == DimUnitType.Imperial)tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                    }
                                    else if (movewithinparameters == "LEFT" && sketchedline.Pt2.X + movementvalue >= minLeftPixel)
                                    {
                                        // As in the Pt2 RIGHT case, DistanceXY is
                                        // increased here. With a negative step, this moves it the
                                        // opposite way from the RIGHT case.
                                        sketchedline.DistanceXY += movementvalue;
                                        // With the negated step, every Pt2-side X coordinate
                                        // decreases, provided the new Pt2.X is at least the
                                        // image's left edge.
                                        sketchedline.LeaderLine2.X1 += movementvalue;
                                        sketchedline.LeaderLine2.X2 += movementvalue;
                                        sketchedline.ArrowLines2[0].X1 += movementvalue;
                                        sketchedline.ArrowLines2[0].X2 += movementvalue;
                                        sketchedline.ArrowLines2[1].X1 += movementvalue;
                                        sketchedline.ArrowLines2[1].X2 += movementvalue;
                                        sketchedline.DimLine.X2 += movementvalue;
                                        sketchedline.Pt2 = new Point(sketchedline.Pt2.X + movementvalue, sketchedline.Pt2.Y);
                                        // The distance uses the new Pt2.X and ignores Y.
                                        double pixeldist = GetDistance(new Point(sketchedline.Pt1.X, 0), new Point(sketchedline.Pt2.X, 0), pixelstoinches);
                                        sketchedline.ScaledXYDistance = pixeldist / pixelstoinches;
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist,decimalplaces);
                                        SizeF textsize = new SizeF(0,0);
                                        if (DimUnits == DimUnitType.Imperial) 
                                        {                                            
                                            textsize = GetStringLengthInPixels(archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric)
                                        {                                            
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;                                        
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        tb.Margin = new Thickness(tb.Margin.Left + movementvalue/2, tb.Margin.Top , tb.Margin.Right, tb.Margin.Bottom);
                                        if (DimUnits == DimUnitType.Imperial) tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                    }
                                    break;
                            }
                        }
                        // This is a separate if rather than an else, but the direction text cannot
                        // match both groups, so only one axis is handled per click.
                        if (movewithinparameters == "TOP" || movewithinparameters == "BOTTOM")
                        {
                            // bmargintop is the space between the border and the vertically
                            // centered image. minTopPixel is the largest Y allowed when moving
                            // down: the image's bottom edge, raised by the model correction
                            // converted to pixels. minBottomPixel is the smallest Y allowed when
                            // moving up. For example, border 600, image 500, correction 10 and
                            // ratio 0.5 give a margin of 50, a limit of 600 - 50 - 20 = 530, and a
                            // top limit of 50.
                            double bmargintop = (SingleImageBorder.Height - SingleImage.ActualHeight) / 2;
                            double minTopPixel = SingleImageBorder.Height - bmargintop - modelcorrection / pixelstoinches;
                            double minBottomPixel = bmargintop;
                            bool largertotop = sketchedline.DimLine.X1 > sketchedline.LeaderLine1.X1;
                            switch (PointIndex) 
                            {
                                case "Pt1":
                                    // BOTTOM has a positive step, so Pt1's new Y must not pass the
                                    // lower limit computed above.
                                    if (movewithinparameters == "BOTTOM" && sketchedline.Pt1.Y + movementvalue <= minTopPixel)
                                    {
                                        // Unlike the horizontal cases, DistanceXY is not adjusted
                                        // by the step here; it is overwritten at the end of this
                                        // block.
                                        sketchedline.LeaderLine1.Y1 += movementvalue;
                                        sketchedline.LeaderLine1.Y2 += movementvalue;
                                        sketchedline.ArrowLines1[0].Y1 += movementvalue;
                                        sketchedline.ArrowLines1[0].Y2 += movementvalue;
                                        sketchedline.ArrowLines1[1].Y1 += movementvalue;
                                        sketchedline.ArrowLines1[1].Y2 += movementvalue;
                                        sketchedline.DimLine.Y1 += movementvalue;

                                        // Only Y changes; Pt1.X stays as it was.
                                        sketchedline.Pt1 = new Point(sketchedline.Pt1.X, sketchedline.Pt1.Y + movementvalue);
                                        // The Y coordinates are placed in the X slot with Y set to
                                        // 0, so only the vertical gap between the two points is
                                        // measured.
                                        double pixeldist = GetDistance(new Point(sketchedline.Pt1.Y, 0), new Point(sketchedline.Pt2.Y, 0), pixelstoinches);
                                        sketchedline.ScaledXYDistance = pixeldist / pixelstoinches;
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist, decimalplaces);
                                        SizeF textsize = new SizeF(0, 0);
                                        if (DimUnits == DimUnitType.Imperial)
                                        {
                                            textsize = GetStringLengthInPixels(archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric)
                                        {
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        // For vertical moves, the label's top margin shifts by
                                        // half the step to follow the midpoint.
                                        tb.Margin = new Thickness(tb.Margin.Left , tb.Margin.Top + movementvalue/2, tb.Margin.Right, tb.Margin.Bottom);                                       
                                        if (DimUnits == DimUnitType.Imperial) tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                        // Here DistanceXY takes the recomputed pixel distance
                                        // directly, so it stays consistent with the measurement
                                        // even if earlier changes drifted.
                                        sketchedline.DistanceXY = pixeldist;
                                    }
                                    else if (movewithinparameters == "TOP" && sketchedline.Pt1.Y + movementvalue >= minBottomPixel)
                                    {
                                        // TOP has a negated step, so Pt1 moves up as long as its
                                        // new Y is not above the image's top margin.
                                        sketchedline.LeaderLine1.Y1 += movementvalue;
                                        sketchedline.LeaderLine1.Y2 += movementvalue;
                                        sketchedline.ArrowLines1[0].Y1 += movementvalue;
                                        sketchedline.ArrowLines1[0].Y2 += movementvalue;
                                        sketchedline.ArrowLines1[1].Y1 += movementvalue;
                                        sketchedline.ArrowLines1[1].Y2 += movementvalue;
                                        sketchedline.DimLine.Y1 += movementvalue;

                                        sketchedline.Pt1 = new Point(sketchedline.Pt1.X, sketchedline.Pt1.Y + movementvalue);
                                        // As for BOTTOM, only the vertical separation is measured.
                                        double pixeldist = GetDistance(new Point(sketchedline.Pt1.Y, 0), new Point(sketchedline.Pt2.Y, 0), pixelstoinches);
                                        sketchedline.ScaledXYDistance = pixeldist / pixelstoinches;
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist, decimalplaces);
                                        SizeF textsize = new SizeF(0, 0);
                                        if (DimUnits == DimUnitType.Imperial)
                                        {
                                            textsize = GetStringLengthInPixels(archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric)
                                        {
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        tb.Margin = new Thickness(tb.Margin.Left , tb.Margin.Top + movementvalue/2, tb.Margin.Right, tb.Margin.Bottom);
                                        if (DimUnits == DimUnitType.Imperial) tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                        // DistanceXY is replaced with the freshly measured
                                        // distance, as in the BOTTOM case.
                                        sketchedline.DistanceXY = pixeldist;
                                    }
                                    break;
                                case "Pt2":
                                    // Pt2 moves down only while its new Y stays at or above the
                                    // corrected lower limit.
                                    if (movewithinparameters == "BOTTOM" && sketchedline.Pt2.Y + movementvalue <= minTopPixel)
                                    {
                                        sketchedline.LeaderLine2.Y1 += movementvalue;
                                        sketchedline.LeaderLine2.Y2 += movementvalue;
                                        sketchedline.ArrowLines2[0].Y1 += movementvalue;
                                        sketchedline.ArrowLines2[0].Y2 += movementvalue;
                                        sketchedline.ArrowLines2[1].Y1 += movementvalue;
                                        sketchedline.ArrowLines2[1].Y2 += movementvalue;
                                        // The dimension line's second end moves with Pt2's leader
                                        // and arrows.
                                        sketchedline.DimLine.Y2 += movementvalue;
                                        sketchedline.Pt2 = new Point(sketchedline.Pt2.X, sketchedline.Pt2.Y + movementvalue);
                                        // Here the Y values are passed as Y with X set to 0, which
                                        // also leaves only the vertical separation.
                                        double pixeldist = GetDistance(new Point(0, sketchedline.Pt1.Y), new Point(0, sketchedline.Pt2.Y), pixelstoinches);
                                        sketchedline.ScaledXYDistance = pixeldist / pixelstoinches;
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist,decimalplaces);
                                        SizeF textsize = new SizeF(0, 0);
                                        if (DimUnits == DimUnitType.Imperial)
                                        {
                                            textsize = GetStringLengthInPixels(archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric)
                                        {
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        // The label follows the midpoint by half the step.
                                        tb.Margin = new Thickness(tb.Margin.Left , tb.Margin.Top +movementvalue/2, tb.Margin.Right, tb.Margin.Bottom);
                                        if (DimUnits == DimUnitType.Imperial) tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                        // The stored distance is set to the new measurement, as in
                                        // the Pt1 cases.
                                        sketchedline.DistanceXY = pixeldist;
                                    }
                                    else if (movewithinparameters == "TOP" && sketchedline.Pt2.Y + movementvalue >= minBottomPixel)
                                    {
                                        // With the negated step, each Pt2-side Y coordinate
                                        // decreases, provided Pt2's new Y stays at or below the
                                        // image's top margin.
                                        sketchedline.LeaderLine2.Y1 += movementvalue;
                                        sketchedline.LeaderLine2.Y2 += movementvalue;
                                        sketchedline.ArrowLines2[0].Y1 += movementvalue;
                                        sketchedline.ArrowLines2[0].Y2 += movementvalue;
                                        sketchedline.ArrowLines2[1].Y1 += movementvalue;
                                        sketchedline.ArrowLines2[1].Y2 += movementvalue;
                                        sketchedline.DimLine.Y2 += movementvalue;
                                        sketchedline.Pt2 = new Point(sketchedline.Pt2.X, sketchedline.Pt2.Y + movementvalue);
                                        // The vertical gap is measured from the new Pt2.Y.
                                        double pixeldist = GetDistance(new Point(0, sketchedline.Pt1.Y), new Point(0, sketchedline.Pt2.Y), pixelstoinches);
                                        sketchedline.ScaledXYDistance = pixeldist / pixelstoinches;
                                        string archmeasurement = GetArchMeasurementFromXYDistance(pixeldist);
                                        string metricmeasurement = GetMetricMeasurementFromXYDistance(pixeldist, decimalplaces);
                                        SizeF textsize = new SizeF(0, 0);
                                        if (DimUnits == DimUnitType.Imperial)
                                        {
                                            textsize = GetStringLengthInPixels(archmeasurement, "Arial", DimFontSize);
                                        }
                                        else if (DimUnits == DimUnitType.Metric)
                                        {
                                            textsize = GetStringLengthInPixels(metricmeasurement, "Arial", DimFontSize);
                                        }
                                        double radius = DimFontSize - 3;
                                        double textunits = Math.Round(Math.Round((double)textsize.Width, 0) / 3, 0);
                                        double ver = -radius + sketchedline.LeaderLength;
                                        tb.Margin = new Thickness(tb.Margin.Left , tb.Margin.Top +movementvalue/2, tb.Margin.Right, tb.Margin.Bottom);
                                        if (DimUnits == DimUnitType.Imperial) tb.Text = archmeasurement;
                                        else if (DimUnits == DimUnitType.Metric) tb.Text = metricmeasurement;
                                        // As in the other vertical cases, DistanceXY is replaced,
                                        // not incremented.
                                        sketchedline.DistanceXY = pixeldist;
                                    }
                                    break;
                            }
                        }
                        // This runs for every non-shift click that reaches this point, including
                        // ones where the bounds check blocked the move.
                        RefreshDimensions();
                    }
                }
            }
            else
            {
                // The Left Shift branch reads the tag in the same way and has the same
                // preconditions on the point-and-direction text.
                if (sender is RepeatButton && (sender as RepeatButton).Tag != null && (sender as RepeatButton).Tag is List<object>)
                {
                    RepeatButton rbtn = sender as RepeatButton;
                    List<object> rbtntag = rbtn.Tag as List<object>;
                    SketchCanvasItem sketchedline = null;
                    string Pts = string.Empty;
                    List<string> Ptslist = new List<string>();
                    if (rbtntag.Count > 0 && rbtntag[0] is SketchCanvasItem) sketchedline = rbtntag[0] as SketchCanvasItem;
                    if (rbtntag.Count > 1 && rbtntag[1] is string) Pts = rbtntag[1].ToString();
                    if (Pts != string.Empty && Pts.Contains("|"))
                    {
                        Ptslist = Pts.Split('|').ToList();
                    }
                    if (sketchedline != null)
                    {

                        // The design tab, model correction, model size and text box are looked up
                        // here as in the other branch, but the leader adjustments below use only
                        // the canvas item's own coordinates.
                        DesignTabDataSummaryExt DTdata = GetDesignTabData(DesignTabCb.SelectedItem.ToString());
                        DesignTab DT = DTdata.DesignTab;
                        double modelcorrection = Math.Abs(DT.ViewPort3d.ExtentsModelsCorrection);

                        TextBox tb = sketchedline.DimTextBox;
                        double modelslength = 0;
                        double modelswidth = 0;
                        double modelsheight = 0;
                        GetModelDimensions(DT, out modelslength, out modelswidth, out modelsheight);
                        string PointIndex = string.Empty;
                        double movementstep = 0;
                        double.TryParse(MovementIncTb.Text.Trim(), out movementstep);
                        if (movementstep == 0) movementstep = 1;
                        // The step is cleaned and written back exactly as in the non-shift branch,
                        // with 0 or unparseable input becoming 1.
                        MovementIncTb.Text = movementstep.ToString();
                        // The text after '|' again supplies the direction, so the tag text needs a
                        // separator here too.
                        string movewithinparameters = Ptslist[1].Trim().ToUpper();
                        double movementvalue = movementstep;
                        // LEFT and TOP negate the step for both points, as in the other branch.
                        if (Ptslist.Count == 2)
                        {
                            PointIndex = Ptslist[0].Trim();
                            bool largertoleft = sketchedline.DimLine.X1 > sketchedline.LeaderLine1.X1;
                            if (PointIndex == "Pt1" && (movewithinparameters == "LEFT" || movewithinparameters == "TOP")) movementvalue *= -1;
                            else if (PointIndex == "Pt2" && (movewithinparameters == "LEFT" || movewithinparameters == "TOP")) movementvalue *= -1;
                        }
                        // With Shift, LEFT and RIGHT move the leader line's start vertically,
                        // shortening or lengthening the leader rather than moving the point.
                        // Nothing else in the dimension changes, and RefreshDimensions is not
                        // called in this branch.
                        if (movewithinparameters == "LEFT" || movewithinparameters == "RIGHT")
                        {
                            switch (PointIndex)
                            {
                                case "Pt1":
                                    // For a "Top" dimension, Y1 may not rise more than 5 pixels
                                    // above Pt1, but it can move down without limit. With a step
                                    // of 1, Pt1.Y 200 and Y1 197, two LEFT clicks give 196 and
                                    // 195, and a third is refused because 194 < 195. For "Bottom",
                                    // the limit is 5 pixels below Pt1 instead.
                                    if (sketchedline.Direction == "Top" && sketchedline.LeaderLine1.Y1 + movementvalue >= sketchedline.Pt1.Y - 5) sketchedline.LeaderLine1.Y1 += movementvalue;
                                    else if (sketchedline.Direction == "Bottom" && sketchedline.LeaderLine1.Y1 + movementvalue <= sketchedline.Pt1.Y + 5) sketchedline.LeaderLine1.Y1 += movementvalue;
                                    break;
                                case "Pt2":
                                    // LeaderLine2's limit is also measured from Pt1.Y, not Pt2.Y.
                                    // Directions other than "Top" and "Bottom" leave the leader
                                    // unchanged.
                                    if (sketchedline.Direction == "Top" && sketchedline.LeaderLine2.Y1 + movementvalue >= sketchedline.Pt1.Y - 5) sketchedline.LeaderLine2.Y1 += movementvalue;
                                    else if (sketchedline.Direction == "Bottom" && sketchedline.LeaderLine2.Y1 + movementvalue <= sketchedline.Pt1.Y + 5) sketchedline.LeaderLine2.Y1 += movementvalue;
                                    break;
                            }
                        }
                        else if (movewithinparameters == "TOP" || movewithinparameters == "BOTTOM")
                        {
                            // With Shift, TOP and BOTTOM move a horizontal leader's start along X,
                            // using the same one-sided 5-pixel limit.
                            switch (PointIndex)
                            {
                                case "Pt1":
                                    // For a "Left" dimension, X1 may not move more than 5 pixels
                                    // left of Pt1; for "Right", not more than 5 pixels right of
                                    // it. Movement in the opposite direction is not limited.
                                    if (sketchedline.Direction == "Left" && sketchedline.LeaderLine1.X1 + movementvalue >= sketchedline.Pt1.X - 5) sketchedline.LeaderLine1.X1 += movementvalue;
                                    else if (sketchedline.Direction == "Right" && sketchedline.LeaderLine1.X1 + movementvalue <= sketchedline.Pt1.X + 5) sketchedline.LeaderLine1.X1 += movementvalue;
                                    break;
                                case "Pt2":
                                    // Pt2's leader is limited by Pt2.X, so each end's leader is
                                    // checked against its own point on this axis.
                                    if (sketchedline.Direction == "Left" && sketchedline.LeaderLine2.X1 + movementvalue >= sketchedline.Pt2.X - 5) sketchedline.LeaderLine2.X1 += movementvalue;
                                    else if (sketchedline.Direction == "Right" && sketchedline.LeaderLine2.X1 + movementvalue <= sketchedline.Pt2.X + 5) sketchedline.LeaderLine2.X1 += movementvalue;
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
