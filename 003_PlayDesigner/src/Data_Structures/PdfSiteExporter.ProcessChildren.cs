/*
 * Works out the extent of a selection for PDF export and then draws it, in two passes over a
 * canvas's child elements. ProcessChildrenForBounds walks the children in collection order and
 * grows a BoundsTracker from components and text boxes. It does no drawing. RenderChildrenAsync
 * visits the children sorted by Z index, draws them into the XGraphics, and recurses into panels
 * with a translation that builds up level by level. Both passes skip the same children: those
 * whose bounds miss the selection, hidden ones, design tabs, and string-tagged components that
 * have an excluded tag or the wrong layer. Both read _tagsToExclude, and only the render pass
 * writes _tagNames.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Linq;
using System.Printing;
using System.Windows.Automation.Peers;
using HelixToolkit.Wpf;

using PlayDesigner.Utilities;
using UserControl = System.Windows.Controls.UserControl;
using PlayDesigner.Interfaces;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using GraphicsHelper;

using SD = System.Drawing;
using SW = System.Windows;
using SWC = System.Windows.Controls;
using SWD = System.Windows.Documents;
using SWI = System.Windows.Interop;
using SWM = System.Windows.Media;
using SWS = System.Windows.Shapes;

using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using static Amazon.S3.Util.S3EventNotification;
using CompType = System.Windows.Controls.UserControl;

namespace PlayDesigner.Data_Structures
{
	/// <summary>
	/// PdfSiteExporter - Exports QuaviVan Designs as PDF
	/// </summary>
	public partial class PdfSiteExporter
	{
		#region Process Children Methods

		/// <summary>
		/// ProcessChildrenForBounds - Processes children to calculate bounds.
		/// </summary>
		private void ProcessChildrenForBounds(
			PdfSharp.Drawing.XGraphics gfx,
			System.Windows.Controls.UIElementCollection children,
			BoundsTracker boundsTracker,
			List<string> tempTags,
			int matePointIndex,
			int? layer,
			Rect selectionBounds,
			PanelControl2D viewCanvas)
		{
			// Set to true once any child's bounds meet the selection. It is read only by the debug
			// warning at the end.
			bool allElementsIntersect = false;
			// A local that is always false, so every Console line in this method is switched off
			// unless it is edited here.
			bool enableDebugLogging = false;

			foreach (UIElement child in children)
			{
				// The bounds are taken relative to viewCanvas and compared with selectionBounds. A
				// child that misses the selection is dropped before any other test. WPF's
				// IntersectsWith returns false when either rect is Empty.
				Rect elementBounds = GetElementBounds(child, viewCanvas);
				string elementType = child.GetType().Name;
				bool intersects = elementBounds.IntersectsWith(selectionBounds);
				if (enableDebugLogging) Console.WriteLine($"Processing Element ({elementType}): Bounds X={elementBounds.X}, Y={elementBounds.Y}, Width={elementBounds.Width}, Height={elementBounds.Height}, Intersects={intersects}");
				if (!elementBounds.IntersectsWith(selectionBounds))
				{
					continue;
				}
				allElementsIntersect = true;

				// Both Hidden and Collapsed elements are skipped. A child that is not a
				// FrameworkElement gets no visibility check.
				if (child is FrameworkElement frameworkElement)
				{
					bool isVisible = frameworkElement.Visibility == Visibility.Visible;
					if (enableDebugLogging) Console.WriteLine($" - Visibility: {isVisible}");
					if (!isVisible)
					{
						continue;
					}
				}

				if (child is Component2D component)
				{
					// Design tab components are left out of the bounds entirely.
					if (IsDesignTabComponent2D(component))
					{
						if (enableDebugLogging) Console.WriteLine($"ProcessChildrenForBounds Found DesignTab: Tag=" + (component.Name != null ? component.Name : "null"));
						continue;
					}
					if (enableDebugLogging) Console.WriteLine($"Found Component2D: Tag={(component.Tag != null ? component.Tag.ToString() : "null")}, Layer={component.Layer}, Visibility={component.Visibility}");
					string tag = null; // Locally declared for filtering
					// The tag and layer filters apply only when Tag is a string. A component with
					// a null or non-string Tag is measured on any layer. For example, with layer
					// 2, an untagged component on layer 3 still counts.
					if (component.Tag is string)
					{
						tag = component.Tag as string;
						bool tagExcluded = _tagsToExclude.Contains(tag);
						// A null layer means no layer filter.
						bool layerMismatch = layer.HasValue && component.Layer != layer.Value;
						if (enableDebugLogging) Console.WriteLine($" - TagExcluded: {tagExcluded}, LayerMismatch: {layerMismatch}");
						if (tagExcluded)
						{
							if (enableDebugLogging) Console.WriteLine($" - Filtered out due to tag: {tag}");
							continue;
						}
						if (layerMismatch)
						{
							if (enableDebugLogging) Console.WriteLine($" - Filtered out due to layer: Component Layer={component.Layer}, Required Layer={layer.Value}");
							continue;
						}
					}
					if (enableDebugLogging) Console.WriteLine($" - Processing Component2D for bounds");
					// The rotation is SnapAngle minus Rotation, about the origin. For example,
					// SnapAngle 90 and Rotation 30 give 60.
					double finalRotation = component.SnapAngle - component.Rotation;
					var rotationCenter = new Point(0, 0);
					// Measures only. It passes null graphics with the tracker, scale 1.0 and zero
					// offsets. The returned tags are appended to tempTags as they are, so
					// duplicates are kept.
					List<string> componentTags = ProcessComponentForGfx(component, null, null, matePointIndex, boundsTracker, true, false, 0, 0, 1.0, 0, 0, finalRotation, rotationCenter);
					tempTags.AddRange(componentTags);
					if (enableDebugLogging) Console.WriteLine($" - Component Tags: {string.Join(", ", componentTags)}");
				}
				else if (child is System.Windows.Controls.TextBox textBox)
				{
					string textContent = textBox.Text;
					bool hasText = !string.IsNullOrEmpty(textContent);
					if (enableDebugLogging) Console.WriteLine($" - TextBox Text: '{textContent}', HasText: {hasText}");
					if (!hasText)
					{
						continue;
					}
					// Canvas.GetLeft and GetTop return NaN when unset, which is treated as 0 here.
					double left = Canvas.GetLeft(textBox);
					double top = Canvas.GetTop(textBox);
					if (double.IsNaN(left)) left = 0;
					if (double.IsNaN(top)) top = 0;
					double fontSize = textBox.FontSize;
					// Only the family name and size are used, and the style is always Regular, so
					// the measured size ignores weight or italics.
					var font = new PdfSharp.Drawing.XFont(textBox.FontFamily.Source, fontSize, PdfSharp.Drawing.XFontStyleEx.Regular);
					double pdfX = ConvertToPoints(left);
					double pdfY = ConvertToPoints(top);
					if (enableDebugLogging) Console.WriteLine($" - TextBox Position (points): X={pdfX}, Y={pdfY}");
					// Both corners are recorded: the top-left, then the top-left plus the measured
					// text size in points. The tracker therefore spans the whole text box.
					boundsTracker.UpdateBounds(pdfX, pdfY);
					var textSize = gfx.MeasureString(textContent, font);
					boundsTracker.UpdateBounds(pdfX + textSize.Width, pdfY + textSize.Height);
					if (enableDebugLogging) Console.WriteLine($" - TextBox Size (points): Width={textSize.Width}, Height={textSize.Height}");
				}
				else if (child.GetType().Name == "QuavivanTextBox")
				{
					// Matched by type name. Text, FontSize and FontFamily are then read by
					// reflection instead of through typed properties.
					FrameworkElement quavivanTextBox = child as FrameworkElement;
					if (quavivanTextBox != null)
					{
						string textContent = quavivanTextBox.GetType().GetProperty("Text")?.GetValue(quavivanTextBox)?.ToString();
						bool hasText = !string.IsNullOrEmpty(textContent);
						if (enableDebugLogging) Console.WriteLine($" - QuavivanTextBox Text: '{textContent}', HasText: {hasText}");
						if (!hasText)
						{
							continue;
						}
						double left = Canvas.GetLeft(quavivanTextBox);
						double top = Canvas.GetTop(quavivanTextBox);
						if (double.IsNaN(left)) left = 0;
						if (double.IsNaN(top)) top = 0;
						// FontSize falls back to 12 when the property is missing or null. A
						// non-double value would fail the cast.
						double fontSize = (double?)quavivanTextBox.GetType().GetProperty("FontSize")?.GetValue(quavivanTextBox) ?? 12;
						// A missing or null FontFamily falls back to
						// PlayDesignerUserExt.DefaultOutputFont.
						string fontFamily = quavivanTextBox.GetType().GetProperty("FontFamily")?.GetValue(quavivanTextBox)?.ToString() ?? PlayDesignerUserExt.DefaultOutputFont;
						var font = new PdfSharp.Drawing.XFont(fontFamily, fontSize, PdfSharp.Drawing.XFontStyleEx.Regular);
						double pdfX = ConvertToPoints(left);
						double pdfY = ConvertToPoints(top);
						if (enableDebugLogging) Console.WriteLine($" - QuavivanTextBox Position (points): X={pdfX}, Y={pdfY}");
						boundsTracker.UpdateBounds(pdfX, pdfY);
						var textSize = gfx.MeasureString(textContent, font);
						boundsTracker.UpdateBounds(pdfX + textSize.Width, pdfY + textSize.Height);
						if (enableDebugLogging) Console.WriteLine($" - QuavivanTextBox Size (points): Width={textSize.Width}, Height={textSize.Height}");
					}
				}
			}

			// The no-intersection warning appears only when debug logging is on.
			if (!allElementsIntersect)
			{
				if (enableDebugLogging) Console.WriteLine("WARNING: No elements intersect with SelectionBorder. Check SelectionBorder position and element positions.");
			}
		}

		/// <summary>
		/// RenderChildrenAsync - Renders child elements sequentially in Z-order.
		/// </summary>
		private async Task RenderChildrenAsync(
			System.Windows.Controls.UIElementCollection children,
			PdfSharp.Drawing.XGraphics gfx,
			int matePointIndex,
			int? layer,
			Rect bounds,
			double scale,
			double translateX,
			double translateY,
			Rect selectionBounds,
			PanelControl2D viewCanvas,
			LogManager logManager = null)
		{
			// An eight-character id taken from a new GUID. It marks this call's log lines so
			// recursive calls, which share the logger, can be told apart.
			string callId = Guid.NewGuid().ToString("N").Substring(0, 8);
			try
			{
				// Only a call made without a logger creates one, at
				// OutputDirectory/OutputFileName. Recursive calls pass theirs down, so one render
				// chain writes to one log.
				if (logManager == null)
				{
					string logPath = System.IO.Path.Combine(OutputDirectory, OutputFileName);
					logManager = await LogManager.CreateLogManagerAsync(logPath, true);
					await logManager.LogAsync("LogManager initialized. Path: " + logPath + ", CallID: " + callId, LogLevel.Info);
				}
				await logManager.LogAsync($"IsDebugEnabled: {logManager.IsDebugEnabled}, CallID: {callId}", LogLevel.Info);
				// The sort key is Component2D.ZIndex for components and Panel.GetZIndex for
				// everything else. Lower values are drawn first and end up underneath. OrderBy is
				// stable, so equal values keep collection order. For example, Z values 0, 5, 0 are
				// drawn as first, third, second.
				var sortedComponents = children
					.Cast<UIElement>()
					.Select(element => new KeyValuePair<UIElement, int>(
						element,
						(element as Component2D)?.ZIndex ?? Panel.GetZIndex(element)))
					.OrderBy(item => item.Value) // Ascending: lowest ZIndex rendered first, get at bottom
					.Select(item => item.Key)
					.ToList();

				// Want to log total objects in the design.
				List<string>? objectCounterList = new List<string>();
				// A failure while counting is logged, and rendering goes on with the empty list.
				try
				{
					objectCounterList = await CountObjectTypesAsync(sortedComponents);
				}
				catch (Exception)
				{
					await logManager.LogAsync("objectCounterList error, CallID: " + callId, LogLevel.Error);
				}
				await logManager.LogAsync($"Rendering {sortedComponents.Count} elements, sorted by ZIndex.", LogLevel.Info);

				if (objectCounterList.Count > 0)
				{
					foreach (var item in objectCounterList)
						await logManager.LogAsync(item ?? "", LogLevel.Info);
				}

				foreach (UIElement child in sortedComponents)
				{
					Rect elementBounds = GetElementBounds(child, viewCanvas);
					string elementType = child.GetType().Name;
					bool intersects = elementBounds.IntersectsWith(selectionBounds);
					await logManager.LogAsync(
						$"Rendering Element ({elementType}): Bounds X={elementBounds.X}, Y={elementBounds.Y}, Width={elementBounds.Width}, Height={elementBounds.Height}, Intersects={intersects}, ZIndex={(child as Component2D)?.ZIndex ?? Panel.GetZIndex(child)}, CallID: {callId}",
						LogLevel.Debug);

					// Same filters as the bounds pass, in the same order: the selection test, then
					// visibility, then design tab, then tag and layer.
					if (!elementBounds.IntersectsWith(selectionBounds))
					{
						continue;
					}

					if (child is FrameworkElement frameworkElement)
					{
						bool isVisible = frameworkElement.Visibility == Visibility.Visible;
						await logManager.LogAsync($"Visibility: {isVisible}, CallID: {callId}", LogLevel.Debug);
						if (!isVisible)
						{
							continue;
						}
					}


					if (child is Component2D component)
					{
						if (IsDesignTabComponent2D(component))
						{
							await logManager.LogAsync($"Found DesignTab Component2D: Name={(component.Name != null ? component.Name : "null")}, CallID: {callId}", LogLevel.Debug);
							continue;
						}
						await logManager.LogAsync(
							$"Found Component2D: Tag={(component.Tag != null ? component.Tag.ToString() : "null")}, Layer={component.Layer}, ZIndex={component.ZIndex}, Visibility={component.Visibility}, CallID: {callId}",
							LogLevel.Debug);

						string tag = null;
						if (component.Tag is string)
						{
							tag = component.Tag as string;
							bool tagExcluded = _tagsToExclude.Contains(tag);
							bool layerMismatch = layer.HasValue && component.Layer != layer.Value;
							await logManager.LogAsync($"TagExcluded: {tagExcluded}, LayerMismatch: {layerMismatch}, CallID: {callId}", LogLevel.Debug);
							// Same rule as the bounds pass: only a string Tag is checked against
							// the exclusions and the layer.
							if (tagExcluded || layerMismatch)
							{
								continue;
							}
						}

						await logManager.LogAsync($"Rendering Component2D, CallID: {callId}", LogLevel.Info);
						// Draws for real this time. It passes gfx with no tracker, plus the
						// caller's scale and translation, with zero rotation about the default
						// point.
						List<string> componentTags = await ProcessComponentForGfxAsync(
							component,
							gfx,
							null,
							matePointIndex,
							null,
							false,
							false,
							0, 0,
							scale,       // Pass scale
							translateX,  // Pass translateX
							translateY,  // Pass translateY
							0.0, default(Point),
							logManager
						);
						// Adds only tags not already present, across this call and every recursive
						// call.
						_tagNames = AppendUniqueItems(_tagNames, componentTags); //accumulates tags
						await logManager.LogAsync($"Component Tags: {string.Join(", ", componentTags)}, CallID: {callId}", LogLevel.Debug);
					}
					else if (child is PlayDesigner.Utilities.QuavivanTextBox quavivanTextBox && gfx != null)
					{
						await logManager.LogAsync($"Found QuavivanTextBox, delegating to RenderQuavivanTextBox, CallID: {callId}", LogLevel.Debug);
						RenderQuavivanTextBox(quavivanTextBox, gfx, scale, translateX, translateY, 0, new Point(0, 0), logManager);
					}
					else if (child is TextBox textBox && gfx != null)
					{
						// Both branches call RenderTextBox the same way. The parent only changes
						// the log message.
						DependencyObject parent = textBox.Parent;
						if (parent is SketchCanvasItem sketchCanvasItem)
						{
							await logManager.LogAsync($"Found SketchCanvasItem (TextBox) > RenderTextBox, CallID: {callId}", LogLevel.Debug);
							RenderTextBox(textBox, gfx, scale, translateX, translateY, 0, new Point(0, 0), logManager);
						}
						else
						{
							await logManager.LogAsync($"Found TextBox > RenderTextBox, CallID: {callId}", LogLevel.Debug);
							RenderTextBox(textBox, gfx, scale, translateX, translateY, 0, new Point(0, 0), logManager);
						}
					}
					else if (child is Panel panel && panel.Children.Count > 0)
					{
						// A SketchCanvasItem panel is drawn only when its Tag, uppercased, is
						// AUTODIM. Any other SketchCanvasItem draws nothing here.
						if (child is SketchCanvasItem sketchCanvasItem)
						{
							// Check for Dimension tag
							if (sketchCanvasItem.Tag != null && sketchCanvasItem.Tag.ToString().ToUpper() == "AUTODIM")
							{
								if (sketchCanvasItem.Children.Count > 0)
								{
									// Sort children by Z-index
									var sortedChildren = sketchCanvasItem.Children
										.Cast<UIElement>()
										.OrderBy(ski_child => Panel.GetZIndex(ski_child))
										.ToList();

									// Be explicit, assume textbox is present, act accordingly.
									string dimText = string.Empty; // avoid variable might not be initialized type error!
									// The list is known to be non-empty at this point. The first
									// child's text, if it is a TextBox, is used only in the log
									// line.
									UIElement first_el = sortedChildren.First();
									TextBox dimTxt = first_el as TextBox;
									if (dimTxt != null && dimTxt.Text != string.Empty)
									{
										dimText = dimTxt.Text;
									}
									await logManager.LogAsync($"Found SketchCanvasItem (Dimension) {dimText}, CallID: {callId}", LogLevel.Debug);

									Rect panelBounds = GetElementBounds(panel, viewCanvas);
									double panelTranslateX = translateX;
									double panelTranslateY = translateY;
									// The offset builds up from each level. The canvas's Left and
									// Top are converted to points, scaled, and added to the parent
									// translation. For example, translateX 10, Left converting to
									// 20 points, and scale 0.5 give 20. If either Left or Top is
									// NaN, no offset is added.
									if (panel is Canvas canvas)
									{
										double canvasLeft = Canvas.GetLeft(canvas);
										double canvasTop = Canvas.GetTop(canvas);
										if (!double.IsNaN(canvasLeft) && !double.IsNaN(canvasTop))
										{
											panelTranslateX += ConvertToPoints(canvasLeft) * scale;
											panelTranslateY += ConvertToPoints(canvasTop) * scale;
										}
									}
									// Recursion keeps the same selectionBounds and viewCanvas, so
									// nested children are filtered again against the whole view.
									await RenderChildrenAsync(panel.Children, gfx, matePointIndex, layer, bounds, scale, panelTranslateX, panelTranslateY, selectionBounds, viewCanvas, logManager);
								}
							}
						}
						else
						{
							await logManager.LogAsync($"Found Panel with {panel.Children.Count} children, rendering recursively, CallID: {callId}", LogLevel.Debug);
							Rect panelBounds = GetElementBounds(panel, viewCanvas);
							double panelTranslateX = translateX;
							double panelTranslateY = translateY;
							if (panel is Canvas canvas)
							{
								double canvasLeft = Canvas.GetLeft(canvas);
								double canvasTop = Canvas.GetTop(canvas);
								if (!double.IsNaN(canvasLeft) && !double.IsNaN(canvasTop))
								{
									panelTranslateX += ConvertToPoints(canvasLeft) * scale;
									panelTranslateY += ConvertToPoints(canvasTop) * scale;
								}
							}
							// A general panel recurses the same way as an AUTODIM item, without
							// the tag check.
							await RenderChildrenAsync(panel.Children, gfx, matePointIndex, layer, bounds, scale, panelTranslateX, panelTranslateY, selectionBounds, viewCanvas, logManager);
						}
					}
					else if (child is Line line && gfx != null)
					{
						// Both branches call RenderLine the same way. The parent only changes the
						// log message.
						DependencyObject parent = line.Parent;
						if (parent is SketchCanvasItem sketchCanvasItem)
						{
							await logManager.LogAsync($"Found SketchCanvasItem (Line), CallID: {callId}", LogLevel.Debug);
							RenderLine(line, gfx, scale, translateX, translateY, 0, new Point(0, 0), logManager);
						}
						else
						{
							await logManager.LogAsync($"Found Line, CallID: {callId}", LogLevel.Debug);
							RenderLine(line, gfx, scale, translateX, translateY, 0, new Point(0, 0), logManager);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The error is logged with this call's id and rethrown. A failure deep in the
				// recursion is therefore logged once at each level it passes through.
				if (logManager != null)
				{
					await logManager.LogAsync($"Error in RenderChildrenAsync: {ex.Message}, CallID: {callId}", LogLevel.Error);
				}
				throw;
			}
		}

		#endregion
	}
}
