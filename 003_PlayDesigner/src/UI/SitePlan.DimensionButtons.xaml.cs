/*
 * Handles part of the site plan window's toolbar. It has helpers that find or remove an XML
 * element by local name, a reset that turns off every drawing-canvas tool, click handlers that arm
 * a dimension mode and prompt for the first point, a stepper for the MOT label font size, and
 * lookups of the underlay image chosen in the combo box. Each dimension handler first calls
 * DisableDrawingCanvasTools, which clears all three dimension flags, and then sets the flags for
 * its own mode. The underlay manager edits TempUnderlayDictionary in a dialog and, unless
 * cancelled, either clears the canvas or adopts that dictionary and rebuilds the canvas and combo
 * box from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using TrackBar = System.Windows.Controls.Slider;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace PlayDesigner.UI {
	public partial class SitePlan : Window, INotifyPropertyChanged {
		#region Methods

		/// <summary>
		/// Looks only at direct children and removes the first one whose local name matches,
		/// ignoring any namespace, so later duplicates stay in place. Exceptions are written to the
		/// console and swallowed.
		/// </summary>
		public static void RemoveElementByName(XElement container, string elementName) {
			try {
				var elementToRemove = container.Elements().FirstOrDefault(e => e.Name.LocalName == elementName);
				if (elementToRemove != null) {
					elementToRemove.Remove();
				}
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Unlike RemoveElementByName, this searches descendants at any depth. It returns the first
		/// match in document order, or null when nothing matches or an exception is caught.
		/// </summary>
		public static XElement FindElementByName(XElement container, string elementName) {
			XElement foundElement = null;
			try {
				foundElement = container.Descendants().FirstOrDefault(e => e.Name.LocalName == elementName);
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
			}
			return foundElement;
		}

		/// <summary>
		/// Does nothing when DrawingCanvas is null. Otherwise it removes temporary lines and
		/// elements tagged "TEMP", unchecks every tool button, and stops the canvas taking hit
		/// tests. It also clears the status and coordinate texts, resets both temp points to (0,0)
		/// and clears all three dimension flags.
		/// </summary>
		private void DisableDrawingCanvasTools() {
			if (DrawingCanvas != null) {
				RemoveTempLines();
				RemoveTempElements("TEMP");
				TextToolBtn.IsChecked = false;
				RectangleToolBtn.IsChecked = false;
				EllipseToolBtn.IsChecked = false;
				PolygonToolBtn.IsChecked = false;
				LineToolBtn.IsChecked = false;
				ArcToolBtn.IsChecked = false;
				Arc3ToolBtn.IsChecked = false;
				MeasureToolBtn.IsChecked = false;
				SelectionToolBtn.IsChecked = false;
				MoveToolBtn.IsChecked = false;
				DrawingCanvas.IsHitTestVisible = false;
				DrawingCanvasBtn.IsChecked = false;
				ActiveToolTb.Text = string.Empty;
				ActiveToolInstructionsTb.Text = string.Empty;
				X1Y1_2D.Text = string.Empty;
				X2Y2_2D.Text = string.Empty;
				XY_2D.Text = string.Empty;
				TempPt1 = new Point();
				TempPt2 = new Point();

				CreateDimButtonPressed = false;
				CreateAlignedHDimButtonPressed = false;
				CreateAlignedVDimButtonPressed = false;
			}
		}

		private void CreateDimensionBtn_Click(object sender, RoutedEventArgs e) {
			DisableDrawingCanvasTools();
			if (sender is Button) {
				Button btn = sender as Button;
				X1Y1_2D.Text = string.Empty;
				X2Y2_2D.Text = string.Empty;

				// Only the plain dimension flag ends up set here, because the reset above has
				// already cleared the two aligned flags.
				CreateDimButtonPressed = true;
				CreateDimensionPromptsBtn.Content = @"Select Pt1";
			}
		}

		private void CreateAlignedHDimBtn_Click(object sender, RoutedEventArgs e) {
			DisableDrawingCanvasTools();
			if (sender is Button) {
				Button btn = sender as Button;
				X1Y1_2D.Text = string.Empty;
				X2Y2_2D.Text = string.Empty;

				CreateAlignedHDimButtonPressed = true;
				CreateAlignedVDimButtonPressed = false;
				CreateDimensionPromptsBtn.Content = @"Select Pt1";
			}
		}

		private void CreateAlignedVDimBtn_Click(object sender, RoutedEventArgs e) {
			DisableDrawingCanvasTools();
			if (sender is Button) {
				Button btn = sender as Button;
				X1Y1_2D.Text = string.Empty;
				X2Y2_2D.Text = string.Empty;

				CreateAlignedHDimButtonPressed = false;
				CreateAlignedVDimButtonPressed = true;
				CreateDimensionPromptsBtn.Content = @"Select Pt1";
			}
		}

		/// <summary>
		/// Setting both aligned flags marks a combined mode that differs from the horizontal-only
		/// and vertical-only handlers above.
		/// </summary>
		private void CreateAlignedVertHorizDimBtn_Click(object sender, RoutedEventArgs e) {
			DisableDrawingCanvasTools();
			if (sender is Button) {
				Button btn = sender as Button;
				X1Y1_2D.Text = string.Empty;
				X2Y2_2D.Text = string.Empty;

				CreateAlignedHDimButtonPressed = true;
				CreateAlignedVDimButtonPressed = true;
				CreateDimensionPromptsBtn.Content = "Select Pt1";
			}
		}

		private void MOT_LabelFontSize_Click(object sender, RoutedEventArgs e) {
			double FontSize;
			// TryParse leaves FontSize at 0 when the text box does not hold a number.
			double.TryParse(MOTLabelFontSizeTb.Text.Trim(), out FontSize);
			if (sender is RepeatButton && (sender as RepeatButton).Tag != null) {
				var btn = sender as RepeatButton;
				var tag = btn.Tag.ToString();
				// Sizes move in 0.5 steps and stay between 6.5 and 11. For example, + on 10.5
				// gives 11, but a further + is ignored because 11.5 > 11. Each accepted step
				// stores the size in the shared site information, updates the text box and
				// rebuilds the footing tables on SitePlan2D.
				if (tag == "+" && FontSize + 0.5 <= 11) {
					FontSize += 0.5;
					Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize = FontSize;
					MOTLabelFontSizeTb.Text = FontSize.ToString();
					RemoveReplaceFootingTables(SitePlan2D);
				} else if (tag == "-" && FontSize - 0.5 >= 6.5) {
					FontSize -= 0.5;
					Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize = FontSize;
					MOTLabelFontSizeTb.Text = FontSize.ToString();
					RemoveReplaceFootingTables(SitePlan2D);
				}
			}
		}

		/// <summary>
		/// When newunderlay is true, or nothing is selected, this returns a fresh image named
		/// "UnderlayImage". That image is unstretched, ignores hit tests and has an identity
		/// MatrixTransform. Otherwise it returns the canvas image whose Name equals the selected
		/// item's text. If several images match, the last one wins, and the result is null when
		/// none matches.
		/// </summary>
		private System.Windows.Controls.Image SelectedUnderlayImage(bool newunderlay) {
			System.Windows.Controls.Image img = null;

			if (newunderlay) {
				// Create a new Image instance
				var newImage = new Image {
					Name = "UnderlayImage",
					Stretch = System.Windows.Media.Stretch.None,
					IsHitTestVisible = false,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center
				};

				// Set the RenderTransform to an identity MatrixTransform
				newImage.RenderTransform = new MatrixTransform(); // Identity matrix
				return newImage;
			} else {
				if (UnderlaySelectionCb.SelectedIndex != -1) {
					foreach (var v in UnderlayCanvas.Children) {
						if (v is Image && (v as Image).Name == UnderlaySelectionCb.SelectionBoxItem.ToString())
							img = (v as Image);
					}
				} else {
					// Create a new Image instance
					var newImage = new Image {
						Name = "UnderlayImage",
						Stretch = System.Windows.Media.Stretch.None,
						IsHitTestVisible = false,
						HorizontalAlignment = HorizontalAlignment.Center,
						VerticalAlignment = VerticalAlignment.Center
					};

					// Set the RenderTransform to an identity MatrixTransform
					newImage.RenderTransform = new MatrixTransform(); // Identity matrix
					return newImage;
				}
				return img;
			}
		}

		/// <summary>
		/// Starts from an identity transform and replaces it with the RenderTransform of the last
		/// image whose name matches the selection. The result is null if that RenderTransform is
		/// not a MatrixTransform.
		/// </summary>
		private System.Windows.Media.MatrixTransform SelectedUnderlayImageTransform() {
			var mt = new System.Windows.Media.MatrixTransform();

			if (UnderlaySelectionCb.SelectedIndex != -1) {
				foreach (var v in UnderlayCanvas.Children) {
					if (v is Image && (v as Image).Name == UnderlaySelectionCb.SelectionBoxItem.ToString()) {
						mt = (v as Image).RenderTransform as MatrixTransform;
					}
				}
			}
			return mt;
		}

		private void ManageUnderlaysBtn_Click(object sender, RoutedEventArgs e) {
			// Saves the current underlays into TempUnderlayDictionary first, so the dialog starts
			// from the current set.
			SaveUnderlays(this, TempUnderlayDictionary);
			ManageUnderlays mu = new ManageUnderlays(TempUnderlayDictionary);
			mu.ShowDialog();
			if (!mu.Cancel) {
					// An emptied dictionary removes every underlay from the canvas and from the
					// stored dictionary.
					if (TempUnderlayDictionary.Count == 0) {
						UnderlayCanvas.Children.Clear();
						_UnderlayDictionary.Clear();
						UpdateUnderlayComboBox(TempUnderlayDictionary);
					} else {
						// Adopts the edited dictionary, then draws its underlays, refreshes the
						// combo box and sorts the canvas images to match it.
						_UnderlayDictionary = TempUnderlayDictionary;
						ProcessUnderlays(TempUnderlayDictionary);
						UpdateUnderlayComboBox(TempUnderlayDictionary);
						SortImagesInCanvas(UnderlayCanvas, TempUnderlayDictionary);
					}
			}
		}


	#endregion
	#region Centering

	#endregion

	}
}
