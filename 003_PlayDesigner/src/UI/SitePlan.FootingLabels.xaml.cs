/*
 * Numbers the footing points of each component on the site plan and draws those numbers as text on
 * a child canvas of the component, along with type letters and post-height figures. LabelFootings
 * finds the footing the user last pressed. It puts that footing's component first, with the
 * pressed point at the head of its list, and hands the split into first and other components to
 * LabelAllFootings. LabelAllFootingsAsync orders each component's points, post footings before the
 * rest and each group by X. It passes a running number through ProcessVertexList so numbering
 * continues from one component to the next. When a component is rotated, RotateTextBlocks turns
 * each label with it.
 */
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using System.Drawing;
using System.Drawing.Imaging;
using PlayDesignerData;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Microsoft.Win32;
using Renci.SshNet;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Text.RegularExpressions;
using Ionic.Zip;
using System.Windows.Controls.Primitives;
using System.Data;
using System.Speech.Synthesis;
using System.Windows.Media.Effects;
using GraphicsHelper;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using Application = System.Windows.Application;
using System.Windows.Media.TextFormatting;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Work is queued with Task.Run, but every step runs inside Dispatcher.Invoke on the UI
        /// thread because it creates and changes WPF elements. The awaiting caller resumes once the
        /// labels are built. Passing two null dictionaries labels every entry of
        /// _FootingPointsDictionary.
        /// </summary>
        private async Task LabelAllFootingsAsync(Dictionary<Component2D, List<FootingPoint>> FirstFootingsDictionary, Dictionary<Component2D, List<FootingPoint>> OtherFootingsDictionary)
        {
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Proceeds when both dictionaries are null, or when FirstFootingsDictionary
                    // holds exactly one component. A Count is never below zero, so the
                    // OtherFootingsDictionary test always passes.
                    if (!(FirstFootingsDictionary != null || OtherFootingsDictionary != null) || (FirstFootingsDictionary.Count == 1 && !(OtherFootingsDictionary.Count < 0)))
                    {
                        // Running footing number shared across all components. Each
                        // ProcessVertexList call returns the highest number it used, so the next
                        // component continues after it.
                        int lastNum = 0;

                        if (FirstFootingsDictionary == null && OtherFootingsDictionary == null)
                        {
                            foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in _FootingPointsDictionary)
                            {
                                List<FootingPoint> upstandEnds = new List<FootingPoint>();
                                List<FootingPoint> otherFootings = new List<FootingPoint>();
                                List<FootingPoint> verticesList = new List<FootingPoint>();

                                // Post footings come first, and each group is sorted left to right
                                // by X. Union then joins the two groups and drops any point that
                                // appears in both.
                                var upstandEnds1 = ftp.Value.Where(vt => vt.FootingType == "PostFooting").OrderBy(vt => vt.Point.X);
                                var otherFootings1 = ftp.Value.Where(vt => vt.FootingType != "PostFooting").OrderBy(vt => vt.Point.X);

                                upstandEnds = upstandEnds1.ToList();
                                otherFootings = otherFootings1.ToList();

                                verticesList = upstandEnds.Union(otherFootings).ToList();

                                lastNum = ProcessVertexList(verticesList, ftp, lastNum, true);
                            }
                        }
                        else
                        {
                            foreach (var ftp in FirstFootingsDictionary)
                            {
                                List<FootingPoint> upstandEnds = new List<FootingPoint>();
                                List<FootingPoint> otherFootings = new List<FootingPoint>();
                                List<FootingPoint> verticesList = new List<FootingPoint>();

                                // Get the last selected point
                                XYD lastSelectedPoint = null;

                                if (LastButtonPressed != null && LastButtonPressed.Tag != null && LastButtonPressed.Tag is XYD)
                                {
                                    lastSelectedPoint = LastButtonPressed.Tag as XYD;
                                }

                                // The list's first point stays at the head of the numbering, so it
                                // gets this component's lowest number; for lists built by
                                // LabelFootings that is the pressed footing. The remaining points
                                // are split and sorted as in the other branches.
                                var upstandEnds1 = ftp.Value.Where(vt => vt.FootingType == "PostFooting" && vt != ftp.Value.First()).OrderBy(vt => vt.Point.X);
                                var otherFootings1 = ftp.Value.Where(vt => vt.FootingType != "PostFooting" && vt != ftp.Value.First()).OrderBy(vt => vt.Point.X);

                                // Concatenate with the specific vertex

                                List<FootingPoint> specificVertex = new List<FootingPoint> { ftp.Value.First() };

                                upstandEnds = upstandEnds1.ToList();
                                otherFootings = otherFootings1.ToList();

                                verticesList = specificVertex.Union(upstandEnds).Union(otherFootings).ToList();

                                // ClearFLC true removes this component's previous labels canvas
                                // before the new one is added.
                                lastNum = ProcessVertexList(verticesList, ftp, lastNum, true);
                            }

                            // Continue with the other iteration
                            foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in OtherFootingsDictionary)
                            {
                                List<FootingPoint> upstandEnds = new List<FootingPoint>();
                                List<FootingPoint> otherFootings = new List<FootingPoint>();
                                List<FootingPoint> verticesList = new List<FootingPoint>();

                                var upstandEnds1 = ftp.Value.Where(vt => vt.FootingType == "PostFooting").OrderBy(vt => vt.Point.X);
                                var otherFootings1 = ftp.Value.Where(vt => vt.FootingType != "PostFooting").OrderBy(vt => vt.Point.X);

                                upstandEnds = upstandEnds1.ToList();
                                otherFootings = otherFootings1.ToList();

                                verticesList = upstandEnds.Union(otherFootings).ToList();

                                // ClearFLC is false here, so an existing labels canvas on these
                                // components is not removed before the new one is added.
                                lastNum = ProcessVertexList(verticesList, ftp, lastNum, false);
                            }

                        }
                    }                      
                });
            });
        }

        /// <summary>
        /// Builds one labels canvas for a component and returns the highest footing number used.
        /// ftp.Value must be non-empty and its first point's Structure2D must hold a Canvas, since
        /// both are read without checks.
        /// </summary>
        private int ProcessVertexList(List<FootingPoint> vertexListing, KeyValuePair<Component2D, List<FootingPoint>> ftp, int lastNum, bool ClearFLC)
        {
            // All points of one entry are taken to share this Structure2D; the labels canvas is
            // added to its content canvas.
            var FootingCanvas = ftp.Value.First().Structure2D.Content as Canvas;


            if (ClearFLC)
            {
                // Only the first child tagged FOOTING_LABELS is removed. The break is needed
                // because removing from Children while the foreach is still enumerating it would
                // throw on the next step.
                foreach (var child in FootingCanvas.Children)
                {
                    if (child is Canvas && (child as Canvas).Tag != null && (child as Canvas).Tag.ToString() == "FOOTING_LABELS")
                    {
                        var oldFLC = child as Canvas;
                        FootingCanvas.Children.Remove(oldFLC);
                        break;
                    }
                }
            }

            var FootingLabelsCanvas = new Canvas()
            {
                Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                Tag = "FOOTING_LABELS"
            };

            for (var i = 0; i < vertexListing.Count; i++)
            {
                var fp = vertexListing[i];

                // Candidate lettered types are the entries of uniqueFootingTypes whose type
                // matches ignoring case and whose width, length and depth equal this point's.
                var ftpts = uniqueFootingTypes.Values.Cast<FootingPoint>().Where(pt => pt.FootingType.ToUpper() == fp.FootingType.ToUpper() && pt.FootingWidth == fp.FootingWidth && pt.FootingLength == fp.FootingLength && pt.FootingDepth == fp.FootingDepth);

                // Numbers continue from lastNum. With lastNum 3 from an earlier component, i = 0
                // gives fnum 1, which is not above 3, so it becomes 4 and lastNum becomes 4; i = 1
                // then gives 5. On the first component, with lastNum 0, the numbers are simply 1,
                // 2, 3.
                var fnum = i + 1;

                if (lastNum < fnum)
                    lastNum = fnum;
                else if (fnum <= lastNum)
                {
                    fnum = (lastNum + 1);
                    lastNum = fnum;
                }

                double MOTLabelFontSize;
                // A blank, non-numeric or non-positive font size falls back to the system font
                // size.
                double.TryParse(MOTLabelFontSizeTb.Text.Trim(), out MOTLabelFontSize);
                if (!(MOTLabelFontSize > 0)) MOTLabelFontSize = System.Windows.SystemFonts.MessageFontSize;

                var tb1 = new TextBlock()
                {
                    Text = String.Format("{0}", fnum.ToString()),
                    FontSize = MOTLabelFontSize,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont)
                };

                // The label sits 1.5 units right of and below the footing point; EFO footings on a
                // B_Beam_Footing mount are pushed 3.0 units right instead.
                tb1.Margin = new Thickness(fp.Point.X + 1.5, fp.Point.Y + 1.5, 0, 0);
                var tb = tb1;

                if (fp.FootingType == "EFO" && fp.MountingType == ActiveMountEnum.B_Beam_Footing)
                {
                    tb.Margin = new Thickness(fp.Point.X + 3.0, fp.Point.Y + 1.5, 0, 0);
                }


                // With one matching type, its letter is appended and stored in Tag; for example,
                // number 4 with letter B gives "4B".
                if (ftpts.ToList().Count == 1)
                {
                    tb.Text = String.Format("{0}{1}", fnum.ToString(), ftpts.First().Letter);
                    tb.Tag = ftpts.First().Letter;
                }
                else
                {
                    if (ftpts.Count() > 0)
                    {
                        // With several matches, the first two tests have no break, so a later
                        // candidate that passes them overwrites an earlier one. The family-based
                        // tests stop at their first hit. If no test passes, the text stays the
                        // bare number.
                        foreach (FootingPoint ftpt in ftpts.ToList())
                        {
                            // A part number of "None" never counts as a match.
                            if (fp.SM_PartNumber != "None" && fp.SM_PartNumber == ftpt.SM_PartNumber)
                            {
                                tb.Text = String.Format("{0}{1}", fnum.ToString(), ftpt.Letter);
                                tb.Tag = ftpt.Letter;
                            }
                            else if (fp.PostFilename.Contains("-RV5-") && ftpt.SM_PartNumber.Contains("-RV"))
                            {
                                tb.Text = String.Format("{0}{1}", fnum.ToString(), ftpt.Letter);
                                tb.Tag = ftpt.Letter;
                            }
                            else
                            {
                                // For non-slide families, RV5 posts pair with RV part numbers;
                                // otherwise both sides must be non-RV with equal part numbers.
                                // fp.Filename must be present in ComponentDataDictionary for
                                // either family test to pass.
                                if (fp.FootingType == ftpt.FootingType && ComponentDataDictionary.Instance.ContainsKey(fp.Filename) && !ComponentDataDictionary.Instance[fp.Filename].Family.ToUpper().Contains("SLIDE"))
                                {
                                    if (fp.PostFilename.Contains("-RV5-") && ftpt.SM_PartNumber.Contains("-RV"))
                                    {
                                        tb.Text = String.Format("{0}{1}", fnum.ToString(), ftpt.Letter);
                                        tb.Tag = ftpt.Letter;
                                        break;
                                    }
                                    else if (!fp.PostFilename.Contains("-RV5-") && !ftpt.SM_PartNumber.Contains("-RV"))
                                    {
                                        if (fp.SM_PartNumber == ftpt.SM_PartNumber)
                                        {
                                            tb.Text = String.Format("{0}{1}", fnum.ToString(), ftpt.Letter);
                                            tb.Tag = ftpt.Letter;
                                            break;
                                        }
                                    }
                                }
                                else if (fp.FootingType == ftpt.FootingType && ComponentDataDictionary.Instance.ContainsKey(fp.Filename) && ComponentDataDictionary.Instance[fp.Filename].Family.ToUpper().Contains("SLIDE"))
                                {
                                    if (ftpt.SM_PartNumber.Contains("FS"))
                                    {
                                        if (fp.SM_PartNumber == ftpt.SM_PartNumber)
                                        {
                                            tb.Text = String.Format("{0}{1}", fnum.ToString(), ftpt.Letter);
                                            tb.Tag = ftpt.Letter;
                                            break;
                                        }

                                    }

                                }
                            }
                        }

                    }
                    else
                    {
                        // With no matching type at all, only Inground_Net points get a suffix. It
                        // is the code from FDTableDictionary for the footing type, or the type
                        // name itself when that has no entry.
                        if (vertexListing[i].MountingType == ActiveMountEnum.Inground_Net)
                        {
                                string FPCode = FDTableDictionary.ContainsKey((vertexListing[i]).FootingType) ? FDTableDictionary[(vertexListing[i]).FootingType] : (vertexListing[i]).FootingType;
                                tb.Text = String.Format("{0}{1}", fnum.ToString(), FPCode);
                        }
                    }
                }

                // The OriginPoint entry gets no number label, yet it still used up a number and
                // can still get a post-height label below.
                if (fp.Filename != "OriginPoint")
                    FootingLabelsCanvas.Children.Add(tb);

                var label = string.Empty;

                if (fp.FootingType == "PostFooting" && fp.PostHeight > 0)
                {
                    // The post height figure is (PostHeight + 41) / 12 rounded; for example,
                    // PostHeight 55 gives 96 / 12 = 8. Math.Round with no mode rounds halves to
                    // even, so PostHeight 37 gives 6.5 and shows 6.
                    var rc = System.Math.Round((Convert.ToDouble(fp.PostHeight) + 41) / 12.0, 0);

                    // Filenames containing -RV show PostHeight + 42 without the division, so 55
                    // shows 97.
                    if (fp.Filename.Contains("-RV"))
                        rc = System.Math.Round(Convert.ToDouble(fp.PostHeight) + 42, 0);

                    label = rc.ToString();

                    var tb1e = new TextBlock()
                    {
                        Text = label,
                        FontSize = 6.5,
                        FontWeight = FontWeights.Normal,
                        FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont)
                    };

                    // The height label sits 3 units left of and 10.5 units above the footing
                    // point. RotateTextBlocks uses the same 3.0 and 10.5 offsets for numeric
                    // labels.
                    tb1e.Margin = new Thickness(fp.Point.X - 3.0, fp.Point.Y - 10.5, 0, 0);
                    var tbr = tb1e;
                    FootingLabelsCanvas.Children.Add(tbr);
                }

            }

            
            FootingCanvas.Children.Add(FootingLabelsCanvas);

            bool showMOTLabelText = true;

            // Labels are turned only when the content canvas's parent is a Component2D with a
            // nonzero Rotation.
            if (showMOTLabelText && FootingCanvas.Parent is Component2D && ((FootingCanvas.Parent as Component2D).Rotation != 0))
            {
                Component2D canvasComponent = FootingCanvas.Parent as Component2D;
                RotateTextBlocks(FootingLabelsCanvas, canvasComponent);
            }

            // Highest number handed out; the caller feeds it back as lastNum for the next
            // component.
            return (lastNum);
        }

        /// <summary>
        /// Returns the first direct child Canvas whose Tag text is ORIGIN, or null when there is
        /// none. The null-conditional lets untagged children be skipped.
        /// </summary>
        public Canvas FindOriginCanvas(UIElementCollection elements)
        {
            foreach (UIElement element in elements)
            {
                Canvas canvasElement = element as Canvas;

                // Check for null or non-Canvas elements
                if (canvasElement != null && canvasElement.Tag?.ToString() == "ORIGIN")
                {
                    return canvasElement; // Exit loop when condition is met
                }
            }
            return null;
        }

        /// <summary>
        /// Gives each TextBlock on the labels canvas a RotateTransform of the component's Rotation
        /// in degrees. Non-TextBlock children are left alone, and nothing happens unless the
        /// component's content is a Canvas.
        /// </summary>
        private void RotateTextBlocks(Canvas FootingLabelsCanvas, Component2D comp2d)
        {
            double angle = comp2d.Rotation;

            if (comp2d.Content is Canvas)
            {
                foreach (UIElement child in FootingLabelsCanvas.Children)
                {
                    if (child is TextBlock textBlock)
                    {
                        // Create a rotation transform that rotates the element around the transform origin
                        RotateTransform rotateTransform = new RotateTransform(angle);

                        // Apply the rotation transform to the TextBlock
                        textBlock.RenderTransform = rotateTransform;

                        // Check if the text contains only numbers

                        if (ContainsOnlyNumbers(textBlock.Text))
                        {
                            // Adjust the transform origin once the size is known
                            textBlock.SizeChanged += (sender, e) =>
                                UpdateTextBlockTransformOrigin(textBlock, angle, offsetX: 3.0, offsetY: 10.5);
                        }
                        else
                        {
                            // Text with letters turns about its centre.
                            textBlock.RenderTransformOrigin = new Point(0.5, 0.5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RenderTransformOrigin is relative to the element's size, so pixel offsets are divided by
        /// the actual size. Width 12 and height 9 with offsets 3.0 and 10.5 give an origin of
        /// (0.75, about 1.67), which lies below the text block.
        /// </summary>
        private void UpdateTextBlockTransformOrigin(TextBlock textBlock, double angle, double offsetX, double offsetY)
        {
            // Calculate the transform origin from the offsets
            double originX = 0.5 + offsetX / textBlock.ActualWidth;
            double originY = 0.5 + offsetY / textBlock.ActualHeight;

            // Set the transform origin of the TextBlock
            textBlock.RenderTransformOrigin = new Point(originX, originY);

            // Reapply the rotation transform
            textBlock.RenderTransform = new RotateTransform(angle);
        }
        /// <summary>
        /// True when input has at least one ASCII letter and at least one digit, in any order. The
        /// lookaheads check both without fixing where they appear.
        /// </summary>
        private static bool ContainsLettersAndNumbers(string input)
        {
            return Regex.IsMatch(input, @"^(?=.*[a-zA-Z])(?=.*\d).+$");
        }

        /// <summary>
        /// True only for a non-empty run of ASCII letters; empty input gives false.
        /// </summary>
        private static bool ContainsOnlyLetters(string input)
        {
            return Regex.IsMatch(input, @"^[a-zA-Z]+$");
        }

        /// <summary>
        /// True for one or more digits and nothing else. .NET \d also accepts digits from other
        /// scripts, while empty text or text with a sign or decimal point gives false.
        /// </summary>
        private static bool ContainsOnlyNumbers(string input)
        {
            return Regex.IsMatch(input, @"^\d+$");
        }
        /// <summary>
        /// Labels are drawn only from a pressed footing. The old labels canvas is removed first,
        /// and if no pressed button carries an XYD tag, or nothing matches, no new labels are drawn
        /// here.
        /// </summary>
        private void LabelFootings(XYD origin)
        {
            RemoveFootingLabelsCanvas();

            XYD lastSelectedPoint = null;

            if (_FootingPoints.Count > 0)
            {
                if (LastButtonPressed != null)
                {
                    if (LastButtonPressed.Tag != null && LastButtonPressed.Tag is XYD)
                    {
                        lastSelectedPoint = LastButtonPressed.Tag as XYD;

                        // Writes the pressed point's world and local coordinates and its structure
                        // name to the console.
                        Console.WriteLine(String.Format("XYD Point[{0},{1}]", lastSelectedPoint.X, lastSelectedPoint.Y));
                        Console.WriteLine(String.Format("XYD Local Point[{0},{1}]", lastSelectedPoint.LocalPoint.X, lastSelectedPoint.LocalPoint.Y));
                        Console.WriteLine(String.Format("Structure: {0}", lastSelectedPoint.Structure2D.Name));
                        Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - - - - - -"));
                    }
                }
            }

            if (lastSelectedPoint != null)
            {
                bool itemMatch = false;

                var FirstFootingsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
                var OtherFootingsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
            
                foreach (KeyValuePair<Component2D, List<FootingPoint>> ftp in _FootingPointsDictionary)
                {
                    // Only the first component whose name equals the pressed point's structure
                    // goes into FirstFootingsDictionary. The Count check keeps later components
                    // with the same name in OtherFootingsDictionary.
                    if (FirstFootingsDictionary.Count == 0 && lastSelectedPoint.Structure2D.Name == ftp.Key.Name)
                    {
                        // The pressed point's FootingPoint heads the new list, and its Structure2D
                        // is set so ProcessVertexList can reach the component's canvas through it.
                        lastSelectedPoint.Footing_Point.Structure2D = lastSelectedPoint.Structure2D;

                        List<FootingPoint> reordered_vertexListing = new List<FootingPoint>
                            {
                                lastSelectedPoint.Footing_Point
                            };

                        foreach (FootingPoint vtp in ftp.Value)
                        {
                            // Points are compared by world coordinates rounded to whole units,
                            // with halves rounding to even. For example, a press at (120.4, 80.6)
                            // and a footing at (119.6, 81.2) both round to (120, 81) and match.
                            var WorldX = System.Math.Round(lastSelectedPoint.X, 0);
                            var WorldY = System.Math.Round(lastSelectedPoint.Y, 0);

                            var FPX = System.Math.Round(vtp.WorldPoint.X, 0);
                            var FPY = System.Math.Round(vtp.WorldPoint.Y, 0);

                            if (FPX == WorldX && FPY == WorldY)
                            {
                                // The matched footing is not added itself; only the listed fields
                                // are copied onto the head point. Fields such as MountingType,
                                // SM_PartNumber and PostHeight keep the head point's own values,
                                // and if several points match, the last one's values stay.
                                reordered_vertexListing.First().Filename = vtp.Filename;
                                reordered_vertexListing.First().FootingAngle = vtp.FootingAngle;
                                reordered_vertexListing.First().FootingDepth = vtp.FootingDepth;
                                reordered_vertexListing.First().FootingLength = vtp.FootingLength;
                                reordered_vertexListing.First().FootingType = vtp.FootingType;
                                reordered_vertexListing.First().FootingWidth = vtp.FootingWidth;
                                reordered_vertexListing.First().ID = vtp.ID;
                                reordered_vertexListing.First().Point = vtp.Point;
                                reordered_vertexListing.First().PostFilename = vtp.PostFilename;
                                reordered_vertexListing.First().WorldPoint = vtp.WorldPoint;
                                itemMatch = true;
                            } 
                            else
                            {
                                reordered_vertexListing.Add(vtp);
                            }
                        }
                        FirstFootingsDictionary.Add(ftp.Key, reordered_vertexListing);

                    }
                    else
                    {
                        // Every other component keeps its original, unreordered list.
                        OtherFootingsDictionary.Add(ftp.Key, ftp.Value);
                    }
                }

                // Labels are redrawn only when the pressed point matched a footing of its
                // component; the Count < 0 test never holds.
                if (itemMatch && FirstFootingsDictionary.Count == 1 && !(OtherFootingsDictionary.Count < 0))
                {
                    LabelAllFootings(FirstFootingsDictionary, OtherFootingsDictionary);
                }
            }
        }
    }
}
