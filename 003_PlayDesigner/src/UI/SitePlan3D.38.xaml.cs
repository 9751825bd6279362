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
	public partial class SitePlan3D : Window, INotifyPropertyChanged {
		#region Methods
		private void SaveSitePlan2D3D(bool save3d) {
			// In draft mode the plan is marked saved after the draft save; in final mode the
			// current window is passed as the footing plan or the site plan according to
			// _FootingsMode, and the other argument is null.
			if (!OutputMode) {
				SaveSitePlan2D3D_Preliminary(save3d);
				_SitePlanSaved = true;
			} else {
				if (_FootingsMode) {
					SaveSitePlan2D3D_Output(null, this);
				} else {
					SaveSitePlan2D3D_Output(this, null);
				}
			}
		}

		public void SaveSitePlan2D3D(SitePlan3D siteplan, SitePlan3D sitefootingplan) {
			// Each plan present has its selections, temporary and "FINAL" drawing elements and
			// drawing tools cleared before saving, so those overlays are not written into the
			// saved plan.
			if (siteplan != null) {
				UnselectAllObjects(siteplan.SitePlan2D);
				UnSelectAllDrawingCanvasItems(siteplan.DrawingCanvas);
				RemoveTempElements("TEMP", siteplan.DrawingCanvas);
				RemoveTempElements("FINAL", siteplan.DrawingCanvas);
				DisabledDrawingCanvasTools(siteplan);
			}
			if (sitefootingplan != null) {
				UnselectAllObjects(sitefootingplan.SitePlan2D);
				UnSelectAllDrawingCanvasItems(sitefootingplan.DrawingCanvas);
				RemoveTempElements("TEMP", sitefootingplan.DrawingCanvas);
				RemoveTempElements("FINAL", sitefootingplan.DrawingCanvas);
				DisabledDrawingCanvasTools(sitefootingplan);
			}
			if (!OutputMode)
				SaveSitePlan2D3D_Preliminary(true);
			else
				SaveSitePlan2D3D_Output(siteplan, sitefootingplan);
		}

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

		public static XElement FindElementByName(XElement container, string elementName) {
			XElement foundElement = null;
			try {
				foundElement = container.Descendants().FirstOrDefault(e => e.Name.LocalName == elementName);
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
			}
			return foundElement;
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
			this.Title = string.Format("SitePlan 3D ({0} x {1})", Math.Round(this.Width), Math.Round(this.Height));
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			if (_ConfirmSave) {
				var result = System.Windows.MessageBox.Show("Save changes?", "Site Plan", MessageBoxButton.YesNoCancel);
				switch (result) {
					case MessageBoxResult.Yes:
						// The underlay dictionary is copied to the shared instance before the save
						// so the saved plan carries the current underlays.
						Data_Structures.PDU.Instance.UnderlayDictionary = _UnderlayDictionary;
						SaveSitePlan2D3D(true);
						DialogResult = true;
						break;
					case MessageBoxResult.No:
						DialogResult = false;
						break;
					case MessageBoxResult.Cancel:
						// Cancelling the close keeps the window open with its unsaved changes.
						e.Cancel = true;
						break;
				}
			} else {
				try {
					// Setting DialogResult throws when the window was not shown as a dialog; that
					// case is ignored so the close still goes ahead.
					DialogResult = false;
				} catch { }
			}
		}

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

				// Clearing these flags ends any dimension command in progress; the dimension
				// buttons set their own flag again after calling this.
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

		private void CreateAlignedVertHorizDimBtn_Click(object sender, RoutedEventArgs e) {
			DisableDrawingCanvasTools();
			if (sender is Button) {
				Button btn = sender as Button;
				X1Y1_2D.Text = string.Empty;
				X2Y2_2D.Text = string.Empty;

				CreateAlignedHDimButtonPressed = true;
				// Setting both aligned flags together selects the mode that takes either a
				// vertical or a horizontal dimension.
				CreateAlignedVDimButtonPressed = true;
				CreateDimensionPromptsBtn.Content = "Select Pt1";
			}
		}

		private void MOT_LabelFontSize_Click(object sender, RoutedEventArgs e) {
			double FontSize;
			double.TryParse(MOTLabelFontSizeTb.Text.Trim(), out FontSize);
			if (sender is RepeatButton && (sender as RepeatButton).Tag != null) {
				var btn = sender as RepeatButton;
				var tag = btn.Tag.ToString();
				// The size steps by 0.5 and stays within 6.5 to 11; a press that would go past
				// either bound does nothing. Text that does not parse leaves the size at 0, which
				// only the "+" button cannot move from, since 0.5 is allowed up but the result
				// still is stored.
				if (tag == "+" && FontSize + 0.5 <= 11) {
					FontSize += 0.5;
					Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize = FontSize;
					MOTLabelFontSizeTb.Text = FontSize.ToString();
					// The footing tables are rebuilt so the new label size shows at once.
					RemoveReplaceFootingTables(SitePlan2D);
				} else if (tag == "-" && FontSize - 0.5 >= 6.5) {
					FontSize -= 0.5;
					Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize = FontSize;
					MOTLabelFontSizeTb.Text = FontSize.ToString();
					RemoveReplaceFootingTables(SitePlan2D);
				}
			}
		}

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
					// When several images share the selected name, the last one in the canvas
					// order wins.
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

		private System.Windows.Media.MatrixTransform SelectedUnderlayImageTransform() {
			var mt = new System.Windows.Media.MatrixTransform();

			if (UnderlaySelectionCb.SelectedIndex != -1) {
				foreach (var v in UnderlayCanvas.Children) {
					if (v is Image && (v as Image).Name == UnderlaySelectionCb.SelectionBoxItem.ToString()) {
						// Returns the image's own transform object, so changes to the returned
						// matrix move that image directly; if the image's RenderTransform is not a
						// MatrixTransform the result is null.
						mt = (v as Image).RenderTransform as MatrixTransform;
					}
				}
			}
			return mt;
		}

		private void ManageUnderlaysBtn_Click(object sender, RoutedEventArgs e) {
			// The current underlay state is written into the temporary dictionary first so the
			// dialog edits start from what is on screen.
			SaveUnderlays(this, TempUnderlayDictionary);
			ManageUnderlays mu = new ManageUnderlays(TempUnderlayDictionary);
			mu.ShowDialog();
			// Nothing is applied when the dialog is cancelled, so the canvas and live dictionary
			// stay as they were.
			if (!mu.Cancel) {
					// An empty result clears both the canvas and the live dictionary; otherwise
					// the live dictionary is replaced by the temporary one, so both names then
					// refer to the same dictionary.
					if (TempUnderlayDictionary.Count == 0) {
						UnderlayCanvas.Children.Clear();
						_UnderlayDictionary.Clear();
						UpdateUnderlayComboBox(TempUnderlayDictionary);
					} else {
						_UnderlayDictionary = TempUnderlayDictionary;
						ProcessUnderlays(TempUnderlayDictionary);
						UpdateUnderlayComboBox(TempUnderlayDictionary);
						SortImagesInCanvas(UnderlayCanvas, TempUnderlayDictionary);
					}
			}
		}

		public void SortImagesInCanvas(System.Windows.Controls.Canvas underlayCanvas, Dictionary<string, Data_Structures.UnderlayData> underlaydictionary) {
			// Builds (image, sort order) pairs only for images whose Name is a key in the
			// dictionary; canvas images without a matching entry keep their current z-index and
			// opacity.
			List<q<Image, int>> sortable = underlayCanvas.Children
				.OfType<Image>()
				.Where(img => img.Name != null && underlaydictionary.ContainsKey(img.Name))
				.Select(img => new q<Image, int>(img, underlaydictionary[img.Name].UnderlaySortOrder))
				.ToList();

			// Ascending order, so the lowest UnderlaySortOrder gets z-index 0 and is drawn at the
			// back; later entries stack on top.
			sortable.Sort((a, b) => a.SortOrder.CompareTo(b.SortOrder));

			for (int i = 0; i < sortable.Count; i++) {
				if (underlaydictionary.ContainsKey(sortable[i].Image.Name)) {
					// Z-index is the position in the sorted list, not the stored sort order, so
					// gaps or duplicate sort orders still give distinct consecutive layers 0, 1, 2
					// and so on.
					Panel.SetZIndex(sortable[i].Image, i);
					sortable[i].Image.Opacity = underlaydictionary[sortable[i].Image.Name].UnderlayOpacity;
					sortable[i].Image.UpdateLayout();
				}
			}
		}

		private void UpdateUnderlayComboBox(Dictionary<string, Data_Structures.UnderlayData> underlaydictionary) {
			if (UnderlaySelectionCb != null) {
				// The handler is detached while the items are rebuilt so that clearing and
				// refilling the list does not fire a selection change for each step; it is
				// reattached before index 0 is selected, so that final selection does raise it.
				UnderlaySelectionCb.SelectionChanged -= UnderlaySelectionCb_SelectionChanged;
				UnderlaySelectionCb.Items.Clear();
				// Underlays whose image value is an empty string get no entry in the combo box,
				// though they stay in the dictionary.
				var list = underlaydictionary.Where(ul => ul.Value.UnderlayImageValue != string.Empty);
				foreach (var underlay in list) {
					var cbi = new System.Windows.Controls.ComboBoxItem { Content = underlay.Key };
					UnderlaySelectionCb.Items.Add(cbi);
				}
				UnderlaySelectionCb.SelectionChanged += UnderlaySelectionCb_SelectionChanged;
				// With no items, setting index 0 leaves the selection at -1, which later makes the
				// underlay lookups fall back to a new image or an identity transform.
				UnderlaySelectionCb.SelectedIndex = 0;
			}
		}


	#endregion
	#region Centering

		/// <summary>
		/// Center the underlay image on the canvas. This is primarily used for user-clicked centering, not
		/// initial image placement
		/// </summary>
		public void CenterImageOnCanvas(System.Windows.Controls.Image image, double canvasWidth, double canvasHeight) {
			if (image == null)
				throw new ArgumentNullException(nameof(image), "Image cannot be null.");

			// Calculate the center of the canvas
			double canvasCenterX = canvasWidth / 2;
			double canvasCenterY = canvasHeight / 2;

			// Calculate the position to place the image such that its center aligns with the canvas center
			double imageWidth = image.ActualWidth;
			double imageHeight = image.ActualHeight;
			// Example: a 1000 x 800 canvas and a 200 x 100 image give an offset of (400, 350). The
			// size is ActualWidth/ActualHeight, which stays 0 before the first layout pass, so the
			// image's top-left corner would then land on the centre.
			double offsetX = canvasCenterX - (imageWidth / 2);
			double offsetY = canvasCenterY - (imageHeight / 2);

			// Set the image's RenderTransform matrix directly
			var matrixTransform = new MatrixTransform();
			// The whole matrix is replaced, so any scale or earlier offset on the image is reset
			// to a plain translation.
			matrixTransform.Matrix = new Matrix(1, 0, 0, 1, offsetX, offsetY);
			image.RenderTransform = matrixTransform;
		}

	#endregion

	}
}
