/*
 * Renders the 2D design panel into a PDF page using PdfSharp. GenerateSitePlanPdfAsync builds a
 * one-page landscape document, hands its XGraphics to the RenderDesignTabToGraphics overload that
 * takes a 3D site viewport, then saves the file and logs each outcome. Both
 * RenderDesignTabToGraphics overloads follow the same path: pick a source rectangle in canvas
 * units from the selection border, the scroll offsets or the bounding box of visible children;
 * convert it to points; derive a scale and translation that place it in the target viewport; and
 * pass everything to RenderAllChildrenAsync. The overloads differ in how the fallback rectangle is
 * built, whether the scale fits or fills, and how the translation centers the content. Each render
 * call writes the canvas size into instance fields before any drawing, so those fields hold the
 * last canvas rendered by that instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Utilities;
using System.Windows.Media.TextFormatting;

namespace PlayDesigner.Data_Structures
{
    public partial class PdfSiteExporter
    {
        /// <summary>
        /// 96 WPF device-independent units per inch against 72 PDF points per inch; their ratio is
        /// 0.75, so 96 WPF units span 72 points.
        /// </summary>
        private const double WpfDpi = 96.0;
        private const double PointsPerInch = 72.0;
        /// <summary>
        /// Canvas size in WPF units, overwritten by every RenderDesignTabToGraphics call from the
        /// view canvas's ActualWidth and ActualHeight.
        /// </summary>
        private double _canvasWidth;
        private double _canvasHeight;
        /// <summary>
        /// Created empty by the constructor; the field is readonly, so the same set instance stays
        /// with the exporter for its lifetime while its contents may change.
        /// </summary>
        private readonly HashSet<string> _tagsToExclude;
        private double _pageWidth = 0.0;
        private double _pageHeight = 0.0;
        /// <summary>
        /// Reassigned on every render call to whatever AppendUniqueItems returns for the current
        /// list and that call's tag list.
        /// </summary>
        private List<string> _tagNames = new List<string>();
        /// <summary>
        /// The 0.75 pen and font multipliers equal 72 / 96, the same ratio as PointsPerInch over
        /// WpfDpi.
        /// </summary>
        private double _penLineWeightModifier = 0.75;
        private double TextBoxWidthAdjustmentFactor = 0.95;
        private double _FontSizeModifier = 0.75;
        private double _FontSizeAdjustment = 1.200;
        private XBrush PdfTextBoxBackground = PdfSharp.Drawing.XBrushes.Transparent;

        /// <summary>
        /// Only the exclusion set is created here; every other field takes its declared
        /// initializer.
        /// </summary>
        public PdfSiteExporter()
        {
            _tagsToExclude = new HashSet<string>();
        }

        /// <summary>
        /// Builds a single landscape Letter page, renders the design tab into it through a fresh
        /// exporter, and saves it as outputsite1.pdf with a matching log file in an OUTPUT folder
        /// on the desktop. Render and save failures are logged and then rethrown, so callers see
        /// the original exception; the document is disposed by its using block either way.
        /// </summary>
        public async Task GenerateSitePlanPdfAsync(UI.PanelControl2D viewCanvas, Canvas drawingCanvas, Border selectionBorder, UI.SiteViewport3D siteplan3D)
        {

            #region Test

            // The paths are fixed rather than chosen by the caller; the log name is the PDF base
            // name followed by Log.txt.
            string destinationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "OUTPUT");
            string filename1 = "outputsite1";
            string outputFilePath = Path.Combine(destinationPath, filename1 + ".pdf");
            string exportLogPath = Path.Combine(destinationPath, filename1 + "Log.txt");

            // The viewport is inset 1 point from the top-left, and 1 + 790 = 791 of 792 points
            // wide and 1 + 610 = 611 of 612 high leaves a 1-point margin on the other two sides as
            // well.
            int x = 1;
            int y = 1;
            int w = 790;
            int h = 610;

            // 72 points per inch gives 11 x 8.5 inches, and because the width is larger than the
            // height the page is landscape.
            int letterPaperSizeWidth = 792;
            int letterPaperSizeHeight = 612;

            // Ensure the directory exists
            string directory = Path.GetDirectoryName(outputFilePath);
            // This has to happen before CreateLogManagerAsync, because the log file path sits
            // inside this directory.
            if (!Directory.Exists(directory))
            {
                // The directory is created on a worker thread and awaited, so the calling thread
                // is not blocked by the file-system call.
                await Task.Run(() => Directory.CreateDirectory(directory));
            }

            // Initialize LogManager
            LogManager logManager = await LogManager.CreateLogManagerAsync(exportLogPath, true);

            // The document is disposed at the end of this block after Save, and also when a render
            // or save exception is rethrown.
            using (var document = new PdfDocument())
            {
                document.Info.Title = "PlayDesigner Site Plan Test";
                // AddPage returns the new page, so its size can be set before XGraphics is created
                // for it.
                PdfPage newPdfPage = document.AddPage();
                newPdfPage.Width = letterPaperSizeWidth;
                newPdfPage.Height = letterPaperSizeHeight;

                // The graphics object draws into this page, and the save below runs only after
                // this block has disposed it.
                using (var gfx = XGraphics.FromPdfPage(newPdfPage))
                {
                    // Improve quality of rendering
                    gfx.SmoothingMode = XSmoothingMode.HighQuality;

                    // Create new instance of PdfSiteExporter only once
                    var exporter = new PdfSiteExporter();

                    // The call binds to the overload that takes siteplan3d, because that named
                    // argument exists only there. It runs on the local exporter, so that object's
                    // fields, not this one's, receive the canvas size and tag list.
                    try
                    {
                        // Call the render method with required parameters
                        await exporter.RenderDesignTabToGraphics(
                            gfx: gfx,
                            viewCanvas: viewCanvas,                // InputCanvas
                            siteplan3d: siteplan3D,                // SiteViewport3D
                            DrawingCanvas: drawingCanvas,          // DrawingCanvas
                            selectionBorder: selectionBorder,      // SelectionBorder
                            logManager: logManager,                // LogManager
                            viewportX: x,                          // Starting X position
                            viewportY: y,                          // Starting Y position
                            viewportWidth: w,                      // Width to render content
                            viewportHeight: h                      // Height to render content
                        );

                        await logManager.LogAsync("Successfully rendered design tab to PDF.", LogLevel.Info);
                    }
                    catch (Exception ex)
                    {
                        await logManager.LogAsync($"Error rendering design tab: {ex.Message}", LogLevel.Error);
                        // A bare throw keeps the original stack trace and skips the save block
                        // below.
                        throw;
                    }
                }

                // Save the PDF if pages exist
                if (document.PageCount > 0)
                {
                    try
                    {
                        // Compression is switched on just before saving, so the page content
                        // streams are written compressed.
                        document.Options.CompressContentStreams = true;
                        document.Save(outputFilePath);
                        await logManager.LogAsync($"PDF saved successfully to {outputFilePath}", LogLevel.Info);                        
                        // This is reached only after Save and the success log have both completed;
                        // the saved path is passed to Utilities.Run with an empty second argument.
                        Utilities.Utilities.Run(outputFilePath, string.Empty, false);
                    }
                    catch (IOException ioEx) when (ioEx.HResult == -2147024864) // ERROR_SHARING_VIOLATION
                    {
                        // The when filter lets only that one HResult into this handler; any other
                        // IOException goes to the general handler below, and both log and then
                        // rethrow.
                        await logManager.LogAsync($"File access error: The file {outputFilePath} is locked by another process. Please close any programs using it and try again.", LogLevel.Error);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        await logManager.LogAsync($"Error saving PDF: {ex.Message}", LogLevel.Error);
                        throw;
                    }
                }                
            }
            #endregion
        }

        /// <summary>
        /// Fits the chosen canvas region inside the given viewport without cropping: the scale is
        /// the smaller of the width and height ratios, and the scaled region is centered in the
        /// rectangle that starts at viewportX and viewportY. Unlike the overload with a 3D
        /// viewport, the fallback region keeps the selection border's size and is recentered on the
        /// visible content, and no outline is drawn. Throws ArgumentException when viewCanvas is
        /// null, and DrawingCanvas must be non-null because its Children are read at the end.
        /// </summary>
        public async Task RenderDesignTabToGraphics(
        XGraphics gfx,
        UI.PanelControl2D viewCanvas,
        System.Windows.Controls.Canvas DrawingCanvas,
        Border selectionBorder,
        LogManager logManager,
        double viewportX,
        double viewportY,
        double viewportWidth,
        double viewportHeight,
        int matePointIndex = 0,
        int? layer = null)
        {
            // Set this to true to trace each placement step to the console; every
            // Console.WriteLine below is guarded by it.
            bool debug = false;

            // Validate inputs
            if (viewCanvas == null)
            {
                throw new ArgumentException("ViewCanvas must not be null.");
            }

            _canvasWidth = viewCanvas.ActualWidth;
            _canvasHeight = viewCanvas.ActualHeight;

            // Default to ViewCanvas bounds if SelectionBorder is not visible or has zero size
            Rect selectionBounds;
            // A missing or hidden border, or one whose Width or Height is NaN (as WPF reports when
            // no explicit size is set), makes the whole canvas the selection.
            if (selectionBorder == null || selectionBorder.Visibility != Visibility.Visible ||
                double.IsNaN(selectionBorder.Width) || double.IsNaN(selectionBorder.Height))
            {
                selectionBounds = new Rect(0, 0, viewCanvas.ActualWidth, viewCanvas.ActualHeight);
                if (debug) Console.WriteLine("SelectionBorder is invalid; using full canvas bounds.");
            }
            else
            {
                // Use Margin.Left and Margin.Top as the coordinates, consistent with the logging
                double borderX = selectionBorder.Margin.Left;
                // Position comes from Margin only; Canvas.Left and Canvas.Top on the border play
                // no part here.
                double borderY = selectionBorder.Margin.Top;
                selectionBounds = new Rect(
                    borderX,
                    borderY,
                    selectionBorder.Width,
                    selectionBorder.Height);
            }

            if (debug) Console.WriteLine($"Original SelectionBorder Bounds (WPF units, from Margin): " +
                        $"X={selectionBounds.X}, Y={selectionBounds.Y}, Width={selectionBounds.Width}, Height={selectionBounds.Height}");

            // Attempt to find ScrollViewer dynamically
            ScrollViewer scroller = FindVisualChild<ScrollViewer>(viewCanvas, "Scroller");
            // Both offsets stay 0 when no ScrollViewer named Scroller is found under viewCanvas,
            // and that also turns off the scroll adjustment below.
            double offsetX = 0, offsetY = 0;
            if (scroller != null)
            {
                offsetX = scroller.HorizontalOffset;
                offsetY = scroller.VerticalOffset;
                if (debug) Console.WriteLine($"ScrollViewer Offsets: HorizontalOffset={offsetX}, VerticalOffset={offsetY}");
            }
            else
            {
                if (debug) Console.WriteLine("WARNING: ScrollViewer 'Scroller' not found in visual tree. Falling back to dynamic positioning.");
            }


            // Apply ScrollViewer offset to SelectionBorder coordinates (if ScrollViewer is found)            
            bool useScrollViewerAdjustment = scroller != null && (offsetX != 0 || offsetY != 0);
            // The scroll path runs only when a scroller exists and is actually scrolled; at offset
            // (0, 0) the code goes straight to the bounding-box branch.
            Rect adjustedSelectionBounds;
            // Adding the offsets turns the border's on-screen position into canvas content
            // coordinates: a border at (100, 50) with offsets (300, 200) covers content starting
            // at (400, 250).
            if (useScrollViewerAdjustment)
            {
                adjustedSelectionBounds = new Rect(
                    selectionBounds.X + offsetX,
                    selectionBounds.Y + offsetY,
                    selectionBounds.Width,
                    selectionBounds.Height);

                if (debug) Console.WriteLine($"Adjusted SelectionBorder Bounds (using ScrollViewer offsets): " +
                           $"X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}");
                // Check if any elements intersect with the ScrollViewer-adjusted SelectionBorder bounds
                bool anyElementIntersects = false;
                // This is only a quick test: the loop stops at the first visible child that
                // overlaps the shifted selection, and that one hit is enough to keep the
                // scroll-adjusted bounds.
                foreach (UIElement child in viewCanvas.Children)
                {
                    Rect elementBounds = GetElementBounds(child, viewCanvas);

                    // Skip hidden elements
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    // Children that are not FrameworkElement are never skipped for visibility, so
                    // they always take part in the overlap test.
                    if (frameworkElement != null && frameworkElement.Visibility != Visibility.Visible)
                    {
                        continue;
                    }

                    if (elementBounds.IntersectsWith(adjustedSelectionBounds))
                    {
                        anyElementIntersects = true;
                        break;
                    }
                }

                // If no elements intersect with the ScrollViewer-adjusted bounds, compute the bounding box of all visible elements
                if (!anyElementIntersects)
                {
                    if (debug) Console.WriteLine("No elements intersect with ScrollViewer-adjusted SelectionBorder. Falling back to dynamic positioning based on element bounds.");

                    // The minima start at MaxValue and the maxima at MinValue, so the first
                    // visible child sets all four values.
                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxX = double.MinValue;
                    double maxY = double.MinValue;
                    int elementCount = 0;

                    // This second pass visits every child instead of stopping early, building one
                    // box around all the visible ones.
                    foreach (UIElement child in viewCanvas.Children)
                    {
                        Rect elementBounds = GetElementBounds(child, viewCanvas);

                        // Skip hidden elements for bounding box computation
                        FrameworkElement frameworkElement = child as FrameworkElement;
                        if (frameworkElement != null && frameworkElement.Visibility != Visibility.Visible)
                        {
                            continue;
                        }

                        minX = Math.Min(minX, elementBounds.X);
                        minY = Math.Min(minY, elementBounds.Y);
                        maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                        maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                        elementCount++;
                    }

                    // If there are no visible elements, default to the center of the OT_DesignPanel mate point
                    if (elementCount == 0)
                    {
                        // With no visible children the box is fixed at 4500 to 5500 on both axes,
                        // a 1000 x 1000 box whose center is (5000, 5000).
                        minX = 4500;
                        maxX = 5500;
                        minY = 4500;
                        maxY = 5500;
                        if (debug) Console.WriteLine("No visible elements found; defaulting to center of OT_DesignPanel (4500, 4500, 1000, 1000).");
                    }
                    else
                    {
                        if (debug) Console.WriteLine($"Computed Element Bounding Box: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}");
                    }

                    // Compute the dimensions and center of the element bounding box
                    double elementsWidth = maxX - minX;
                    double elementsHeight = maxY - minY;
                    // The new selection is placed from the box center alone and keeps the border's
                    // size: a 400 x 300 selection around a center of (5000, 5000) starts at (4800,
                    // 4850).
                    double centerX = (minX + maxX) / 2;
                    double centerY = (minY + maxY) / 2;

                    // Backtrack to position SelectionBorder coordinates within visible elements
                    adjustedSelectionBounds = new Rect(
                        centerX - (selectionBounds.Width / 2),
                        centerY - (selectionBounds.Height / 2),
                        selectionBounds.Width,
                        selectionBounds.Height);

                    if (debug) Console.WriteLine($"Adjusted SelectionBorder Bounds (using element bounds after ScrollViewer failure): " +
                               $"X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}");
                }
            }
            else
            {
                // This branch runs when there is no scroller or it sits at (0, 0). The border's
                // position is then replaced entirely: only its size is kept, and it is recentered
                // on the visible content exactly as in the no-intersection case above.
                if (debug) Console.WriteLine("ScrollViewer adjustment not applicable. Using dynamic positioning based on element bounds.");

                // Compute the bounding box of all visible elements
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                int elementCount = 0;

                foreach (UIElement child in viewCanvas.Children)
                {
                    Rect elementBounds = GetElementBounds(child, viewCanvas);

                    // Skip hidden elements for bounding box computation
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Visibility != Visibility.Visible)
                    {
                        continue;
                    }

                    minX = Math.Min(minX, elementBounds.X);
                    minY = Math.Min(minY, elementBounds.Y);
                    maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                    maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                    elementCount++;
                }

                // If there are no visible elements, default to the center of the OT_DesignPanel mate point
                if (elementCount == 0)
                {
                    minX = 4500;
                    maxX = 5500;
                    minY = 4500;
                    maxY = 5500;
                    if (debug) Console.WriteLine("No visible elements found; defaulting to center of OT_DesignPanel (4500, 4500, 1000, 1000).");
                }
                else
                {
                    if (debug) Console.WriteLine($"Computed Element Bounding Box: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}");
                }

                // Compute the dimensions and center of the element bounding box
                double elementsWidth = maxX - minX;
                double elementsHeight = maxY - minY;
                double centerX = (minX + maxX) / 2;
                double centerY = (minY + maxY) / 2;

                // Backtrack to position SelectionBorder coordinates within visible elements
                adjustedSelectionBounds = new Rect(
                    centerX - (selectionBounds.Width / 2),
                    centerY - (selectionBounds.Height / 2),
                    selectionBounds.Width,
                    selectionBounds.Height);

                if (debug) Console.WriteLine($"Adjusted SelectionBorder Bounds (using element bounds): " +
                           $"X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}");
            }

            // Use BoundsTracker instead of ComputeBounds
            BoundsTracker boundsTracker = new BoundsTracker();
            var tempTags = new List<string>();
            // The list is replaced, not updated in place, by the result of merging tempTags into
            // it.
            _tagNames = AppendUniqueItems(_tagNames, tempTags);

            // Compute content bounds with scroll offset applied
            Rect bounds = boundsTracker.GetBounds();
            // When BoundsTracker reports empty or zero-size bounds, the content bounds become the
            // selection size in points anchored at (0, 0). These bounds go to
            // RenderAllChildrenAsync, while the scale below is derived from the selection alone.
            if (bounds.IsEmpty || bounds.Width == 0 || bounds.Height == 0)
            {
                if (debug) Console.WriteLine("BoundsTracker is empty; falling back to SelectionBorder size in PDF points.");
                bounds = new Rect(
                    0,
                    0,
                    ConvertToPoints(adjustedSelectionBounds.Width),
                    ConvertToPoints(adjustedSelectionBounds.Height));
            }

            if (debug) Console.WriteLine($"Computed Bounds (in points): " +
                       $"X={bounds.X}, Y={bounds.Y}, Width={bounds.Width}, Height={bounds.Height}");

            // Calculate the scaling factor to fit the selection within the viewport, considering aspect ratio
            double selectionWidthInPoints = ConvertToPoints(adjustedSelectionBounds.Width);
            double selectionHeightInPoints = ConvertToPoints(adjustedSelectionBounds.Height);
            // For example, a 1000 x 500 point selection in the 790 x 610 viewport gives scaleX
            // 0.79 and scaleY 1.22.
            double scaleX = viewportWidth / selectionWidthInPoints;
            double scaleY = viewportHeight / selectionHeightInPoints;
            // The smaller ratio keeps both sides inside the viewport; in the example, 0.79 makes
            // the content 790 x 395.
            double scale = Math.Min(scaleX, scaleY) * 1.0;

            // Both ratios come from dividing by the selection size, so a zero width and height
            // give infinite or NaN results; such values, and any scale that is not positive, fall
            // back to 1.0.
            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale <= 0)
            {
                scale = 1.0; // Fallback to unscaled if invalid
                if (debug) Console.WriteLine("Scale is invalid; defaulting to 1.0.");
            }
            // Center the scaled content in the viewport
            double scaledWidth = selectionWidthInPoints * scale;
            double scaledHeight = selectionHeightInPoints * scale;
            // Continuing the example, (790 - 790) / 2 = 0 points left and right and (610 - 395) /
            // 2 = 107.5 points above and below.
            double offsetRenderX = (viewportWidth - scaledWidth) / 2; // Center horizontally
            double offsetRenderY = (viewportHeight - scaledHeight) / 2; // Center vertically
            // Calculate translation to render selection area at (viewportX, viewportY) with centering
            double translateX = viewportX + offsetRenderX - (ConvertToPoints(adjustedSelectionBounds.X) * scale);
            // Subtracting the scaled selection origin puts its top-left corner at the viewport
            // origin plus the centering offset. With viewportX 1, offsetRenderX 0 and a selection
            // starting at 200 points, translateX = 1 + 0 - 200 * 0.79 = -157.
            double translateY = viewportY + offsetRenderY - (ConvertToPoints(adjustedSelectionBounds.Y) * scale);

            // All of the placement math above reaches the renderer only through the scale, the
            // translation, the content bounds and the selection in canvas units passed here.
            if (debug) Console.WriteLine($"Scale: {scale}, TranslateX: {translateX}, TranslateY: {translateY}");

            // Render all children
            await RenderAllChildrenAsync(
                viewCanvas.Children,
                DrawingCanvas.Children,
                gfx,
                matePointIndex,
                layer,
                bounds,
                scale,
                translateX,
                translateY, adjustedSelectionBounds, viewCanvas, DrawingCanvas, logManager);
        }

        /// <summary>
        /// Fills the viewport instead of fitting it: the larger width or height ratio is used, so
        /// one side of the selection can overflow the page unless the scale falls below 0.5. The
        /// source region is the scroll-adjusted border when something overlaps it, and otherwise
        /// the exact bounding box of the visible children. The translation centers that region on
        /// the viewport center and then shifts it by fixed amounts, and an outline of the border
        /// size is drawn at the page's top-left. The viewportX and viewportY arguments are
        /// overwritten with 0, and siteplan3d must be non-null because its Extents are read.
        /// </summary>
        public async Task RenderDesignTabToGraphics(PdfSharp.Drawing.XGraphics gfx,
              UI.PanelControl2D viewCanvas, UI.SiteViewport3D siteplan3d,
              Canvas DrawingCanvas,
              System.Windows.Controls.Border selectionBorder,
              LogManager logManager,
              double viewportX,
              double viewportY,
              double viewportWidth,
              double viewportHeight,
              int matePointIndex = 0,
              int? layer = null)
        {
            // Debug output is on in this overload, so every call writes its placement trace to the
            // console.
            bool debug = true;

            // Validate inputs
            if (viewCanvas == null)
            {
                throw new ArgumentException("ViewCanvas must not be null.");
            }

            _canvasWidth = viewCanvas.ActualWidth;
            _canvasHeight = viewCanvas.ActualHeight;

            // Default to ViewCanvas bounds if SelectionBorder is not visible or has zero size
            Rect selectionBounds;
            // The selection rules match the other overload: a missing, hidden or NaN-sized border
            // selects the full canvas.
            if (selectionBorder == null || selectionBorder.Visibility != Visibility.Visible ||
                double.IsNaN(selectionBorder.Width) || double.IsNaN(selectionBorder.Height))
            {
                selectionBounds = new Rect(0, 0, viewCanvas.ActualWidth, viewCanvas.ActualHeight);
                if (debug) Console.WriteLine("SelectionBorder is invalid; using full canvas bounds.");
            }
            else
            {
                double borderX = selectionBorder.Margin.Left;
                double borderY = selectionBorder.Margin.Top;
                selectionBounds = new Rect(borderX, borderY, selectionBorder.Width, selectionBorder.Height);
            }

            if (debug) Console.WriteLine($"Original SelectionBorder Bounds (WPF units, from Margin): " +
                        $"X={selectionBounds.X}, Y={selectionBounds.Y}, Width={selectionBounds.Width}, Height={selectionBounds.Height}");

            // Find ScrollViewer dynamically to get current offsets
            ScrollViewer scroller = FindVisualChild<ScrollViewer>(viewCanvas, "Scroller");
            double offsetX = 0, offsetY = 0;
            if (scroller != null)
            {
                offsetX = scroller.HorizontalOffset;
                offsetY = scroller.VerticalOffset;
                if (debug) Console.WriteLine($"ScrollViewer Offsets: HorizontalOffset={offsetX}, VerticalOffset={offsetY}");
            }
            else
            {
                if (debug) Console.WriteLine("WARNING: ScrollViewer 'Scroller' not found in visual tree. Falling back to dynamic positioning.");
            }

            // Apply ScrollViewer offset to SelectionBorder coordinates if ScrollViewer is found
            bool useScrollViewerAdjustment = scroller != null && (offsetX != 0 || offsetY != 0);
            // Unlike the other overload, the fallbacks here replace the whole rectangle, both
            // position and size, with the visible content's bounding box.
            Rect adjustedSelectionBounds;
            if (useScrollViewerAdjustment)
            {
                adjustedSelectionBounds = new Rect(
                    selectionBounds.X + offsetX,
                    selectionBounds.Y + offsetY,
                    selectionBounds.Width,
                    selectionBounds.Height);

                if (debug) Console.WriteLine($"Adjusted SelectionBorder Bounds (using ScrollViewer offsets): " +
                           $"X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}");
                // Check if any elements intersect with the ScrollViewer-adjusted SelectionBorder bounds
                bool anyElementIntersects = false;
                foreach (UIElement child in viewCanvas.Children)
                {
                    Rect elementBounds = GetElementBounds(child, viewCanvas);
                    // The pattern match skips only hidden FrameworkElement children; any other
                    // UIElement is still tested for overlap.
                    if (child is FrameworkElement frameworkElement && frameworkElement.Visibility != Visibility.Visible)
                    {
                        continue;
                    }
                    if (elementBounds.IntersectsWith(adjustedSelectionBounds))
                    {
                        anyElementIntersects = true;
                        break;
                    }
                }

                // If no elements intersect, compute the bounding box of all visible elements
                if (!anyElementIntersects)
                {
                    if (debug) Console.WriteLine("No elements intersect with ScrollViewer-adjusted SelectionBorder. Falling back to dynamic positioning based on element bounds.");

                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxX = double.MinValue;
                    double maxY = double.MinValue;
                    int elementCount = 0;

                    foreach (UIElement child in viewCanvas.Children)
                    {
                        Rect elementBounds = GetElementBounds(child, viewCanvas);
                        // Here the test is reversed: only children that are FrameworkElement and
                        // Visible enter the box, so a plain UIElement never widens it even though
                        // the overlap test above considers it.
                        if (child is FrameworkElement frameworkElement && frameworkElement.Visibility == Visibility.Visible)
                        {
                            minX = Math.Min(minX, elementBounds.X);
                            minY = Math.Min(minY, elementBounds.Y);
                            maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                            maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                            elementCount++;
                        }
                    }

                    // If no visible elements, default to a reasonable center (e.g., OT_DesignPanel)
                    if (elementCount == 0 || minX == double.MaxValue || maxX == double.MinValue || minY == double.MaxValue || maxY == double.MinValue)
                    {
                        // The extra MaxValue and MinValue checks also catch the case where no
                        // child passed the filter. A fixed 600 x 700 region at (4600, 4900) is
                        // then used, and its center is (4900, 5250).
                        adjustedSelectionBounds = new Rect(4600, 4900, 600, 700);
                        if (debug) Console.WriteLine("No valid visible elements found; defaulting to (4600, 4900, 600, 700).");
                    }
                    else
                    {
                        // Use the bounding box of all visible elements
                        adjustedSelectionBounds = new Rect(minX, minY, maxX - minX, maxY - minY);
                        if (debug) Console.WriteLine($"Computed Visible Element Bounds: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}");
                    }
                }
            }
            else
            {
                // (Fallback logic identical to above for non-scrollable scenarios)
                if (debug) Console.WriteLine("ScrollViewer adjustment not applicable. Using dynamic positioning based on element bounds.");
                // This is the same box computation as the no-intersection branch above, used when
                // no scroller exists or it is not scrolled.
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                int elementCount = 0;

                foreach (UIElement child in viewCanvas.Children)
                {
                    Rect elementBounds = GetElementBounds(child, viewCanvas);
                    if (child is FrameworkElement frameworkElement && frameworkElement.Visibility == Visibility.Visible)
                    {
                        minX = Math.Min(minX, elementBounds.X);
                        minY = Math.Min(minY, elementBounds.Y);
                        maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                        maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                        elementCount++;
                    }
                }

                if (elementCount == 0 || minX == double.MaxValue || maxX == double.MinValue || minY == double.MaxValue || maxY == double.MinValue)
                {
                    adjustedSelectionBounds = new Rect(4600, 4900, 600, 700);
                    if (debug) Console.WriteLine("No valid visible elements found; defaulting to (4600, 4900, 600, 700).");
                }
                else
                {
                    // The region covers exactly the visible content, so elements spread over 2000
                    // x 1000 canvas units give a selection of that size and a correspondingly
                    // smaller scale below.
                    adjustedSelectionBounds = new Rect(minX, minY, maxX - minX, maxY - minY);
                    if (debug) Console.WriteLine($"Computed Visible Element Bounds: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}");
                }
            }

            if (debug) Console.WriteLine($"Final Adjusted SelectionBounds: X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}");

            // Use BoundsTracker to compute content bounds
            BoundsTracker boundsTracker = new BoundsTracker();
            var tempTags = new List<string>();
            _tagNames = AppendUniqueItems(_tagNames, tempTags);

            Rect bounds = boundsTracker.GetBounds();
            // Empty or zero-size tracker bounds become the selection size in points at (0, 0), as
            // in the other overload.
            if (bounds.IsEmpty || bounds.Width == 0 || bounds.Height == 0)
            {
                if (debug) Console.WriteLine("BoundsTracker is empty; falling back to SelectionBorder size in PDF points.");
                bounds = new Rect(0, 0, ConvertToPoints(adjustedSelectionBounds.Width), ConvertToPoints(adjustedSelectionBounds.Height));
            }

            if (debug) Console.WriteLine($"Computed Bounds (in points): X={bounds.X}, Y={bounds.Y}, Width={bounds.Width}, Height={bounds.Height}");

            // Set viewport size to a fixed page size if it appears to be invalid
            viewportX = 0;
            viewportY = 0;
            // By this point viewportX and viewportY are both 0, whatever the caller passed, so the
            // viewport always starts at the page origin; only the width and height are validated.
            if (double.IsNaN(viewportWidth) || double.IsNaN(viewportHeight) || viewportWidth <= 0 || viewportHeight <= 0)
            {
                // These defaults are 612 x 792, a portrait Letter page, and apply only when the
                // given size is NaN or not positive.
                viewportWidth = 612; // Default to Letter width
                viewportHeight = 792; // Default to Letter height
                if (debug) Console.WriteLine($"Viewport defaults applied: Width={viewportWidth}, Height={viewportHeight}");
            }

            // Calculate the scaling factor for the selection within the viewport
            double selectionWidthInPoints = ConvertToPoints(adjustedSelectionBounds.Width);
            double selectionHeightInPoints = ConvertToPoints(adjustedSelectionBounds.Height);

            if (debug) Console.WriteLine($"Selection in Points: Width={selectionWidthInPoints}, Height={selectionHeightInPoints}");

            // For example, a 1000 x 500 point selection in 790 x 610 gives scaleX 0.79 and scaleY
            // 1.22.
            double scaleX = viewportWidth / selectionWidthInPoints;
            double scaleY = viewportHeight / selectionHeightInPoints;
            // In the example, 1.22 makes the content 1220 x 610, so the height fills the viewport
            // and the width extends past both sides.
            double scale = Math.Max(scaleX, scaleY); // Use the larger scale so the selection fills the viewport

            // NaN compares false against 0.5, so NaN and infinite scales take the second arm of
            // the conditional inside, which applies Math.Max(1.0, ...) to the smaller ratio.
            if (scale < 0.5 || double.IsNaN(scale) || double.IsInfinity(scale)) // Below 0.5 the selection is fitted whole
            {
                // Below 0.5 the smaller ratio is used so the whole selection fits. Example: a 4000 x
                // 2000 point selection in 790 x 610 gives 0.1975 and 0.305, so the scale becomes
                // 0.1975. Other invalid scales fall back to at least 1.0.
                scale = scale < 0.5 ? Math.Min(scaleX, scaleY) : Math.Max(1.0, Math.Min(scaleX, scaleY));
                if (debug) Console.WriteLine($"Scale adjusted to minimum: {scale}");
            }

            // Center the scaled content in the viewport
            double scaledWidth = selectionWidthInPoints * scale;
            double scaledHeight = selectionHeightInPoints * scale;

            // Calculate translation to center the selection bounds within the viewport
            double contentCenterX = ConvertToPoints(adjustedSelectionBounds.X + adjustedSelectionBounds.Width / 2);
            // The center is found in canvas units and then converted, so the selection's midpoint
            // is what gets mapped to the viewport's midpoint.
            double contentCenterY = ConvertToPoints(adjustedSelectionBounds.Y + adjustedSelectionBounds.Height / 2);
            // With viewportX and viewportY at 0, this is simply half the viewport size, for
            // example (395, 305) for 790 x 610.
            double viewportCenterX = viewportX + viewportWidth / 2;
            double viewportCenterY = viewportY + viewportHeight / 2;
            // For example, a content center at 3600 points with scale 1.22 and a viewport center
            // of 395 gives translateX = 395 - 3600 * 1.22 = -3997.
            double translateX = viewportCenterX - (contentCenterX * scale);
            double translateY = viewportCenterY - (contentCenterY * scale);

            // Builds a 2D rectangle from the 3D viewport's Extents, taking X and Z as the
            // horizontal plane and dropping Y; a null siteplan3d fails at this line.
            System.Windows.Media.RectangleGeometry SPRG = new System.Windows.Media.RectangleGeometry(new Rect(siteplan3d.Extents.Location.X, siteplan3d.Extents.Location.Z, siteplan3d.Extents.Size.X, siteplan3d.Extents.Size.Z));

            if (debug) Console.WriteLine($"Scale: {scale}, TranslateX: {translateX}, TranslateY: {translateY}");
            // These fixed shifts come after the debug trace, so the printed translation does not
            // include them. In the page's top-down XGraphics coordinates they move content 100
            // points right and 180 points up.
            translateX = translateX + 100;
            translateY = translateY - 180;
            // Draw the selection bounds rectangle
            bool DrawSelectionBounds = true;
            // DrawSelectionBounds is a local that is always true, so the outline is drawn whenever
            // the border exists and has an explicit Width and Height, whether or not it is
            // visible.
            if (DrawSelectionBounds && selectionBorder != null &&
                !double.IsNaN(selectionBorder.Width) && !double.IsNaN(selectionBorder.Height))
            {
                // The pen width follows the scale, so at scale 1.22 the outline is 1.22 points
                // thick.
                XPen BluePen = new XPen(XColors.DeepSkyBlue, scale);
                double sbw = ConvertToPoints(selectionBorder.Width) * scale;
                double sbh = ConvertToPoints(selectionBorder.Height) * scale;
                // The outline is placed at (1, 1) on the page rather than through translateX and
                // translateY, so it shows the border's scaled size, not its position over the
                // content. For example, a border of 400 x 300 points at scale 1.22 draws 488 x
                // 366.
                gfx.DrawRectangle(BluePen, 1, 1, sbw, sbh);
            }

            // Render all children within the selection bounds
            await RenderAllChildrenAsync(
                viewCanvas.Children,
                DrawingCanvas.Children,
                gfx,
                matePointIndex,
                layer,
                bounds,
                scale,
                translateX,
                translateY,
                adjustedSelectionBounds,
                viewCanvas,
                DrawingCanvas,
                logManager);
        }
    }
}
