/*
 * Builds and maintains the footing markings on the 2D site plan: the ordinate table (MOT) and
 * detail table (MLT), their footing labels, dimension visibility, and the dimming and restoring of
 * structure geometry. Click handlers change layout values such as font size, column count or
 * margin offsets, then rebuild or reposition the tables and call UpdateFootingTableData.
 * HideGeometry stores each path's original brushes in its Tag as "stroke|fill" strings, and
 * ShowGeometry reads them back, so the two must be used as a pair. Footing data comes from the
 * shared _FootingPointsDictionary, which groups footing points by their Component2D.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
	/// <summary>
	/// Interaction logic for SitePlan.xaml
	/// </summary>
	public partial class SitePlan : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Finds the footing under the last pressed button and relabels footings around it. The old
		/// label canvases are removed first. The work is then marshalled onto the UI thread by
		/// Dispatcher.Invoke, so the Task.Run wrapper only moves the wait off the caller. Nothing
		/// is labelled when there are no footing points, no pressed button, or no XYD tag.
		/// </summary>
		private async Task LabelFootingsAsync(XYD origin)
		{
			await RemoveFootingLabelsCanvasAsync();

			await Task.Run(() =>
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					// Stays null unless LastButtonPressed carries an XYD tag, and a null value
					// skips all labelling below.
					XYD XYD_Point = null;

					if (_FootingPoints.Count > 0)
					{
						if (LastButtonPressed != null)
						{
							if (LastButtonPressed.Tag != null && LastButtonPressed.Tag is XYD)
							{
								XYD_Point = (LastButtonPressed.Tag as XYD);

								Console.WriteLine(string.Format("XYD Point[{0},{1}]", XYD_Point.X, XYD_Point.Y));
								Console.WriteLine(string.Format("XYD Local Point[{0},{1}]", XYD_Point.LocalPoint.X, XYD_Point.LocalPoint.Y));
								Console.WriteLine(string.Format("Structure: {0}", XYD_Point.Structure2D.Name));
								Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - - - - - -"));
							}
						}
					}

					if (XYD_Point != null)
					{
						var FoundStructure = false;
						Dictionary<Component2D, List<FootingPoint>> dictSelectedFootingPoints = new Dictionary<Component2D, List<FootingPoint>>();
						Dictionary<Component2D, List<FootingPoint>> dictRemainingPoints = new Dictionary<Component2D, List<FootingPoint>>();

						// Splits the dictionary by structure name. The entry whose key name
						// matches the selected point's structure goes into
						// dictSelectedFootingPoints, and every other entry is copied unchanged
						// into dictRemainingPoints. If two keys share that name, both land in the
						// selected dictionary.
						foreach (var item in _FootingPointsDictionary)
						{
							if (XYD_Point.Structure2D.Name == item.Key.Name)
							{
								XYD_Point.Footing_Point.Structure2D = XYD_Point.Structure2D;

								// The selected point's own FootingPoint is placed first, so the
								// list always starts with it, and the other footings of the
								// structure follow in dictionary order.
								var ListOfFootingPoints = new List<FootingPoint>()
							{
								 XYD_Point.Footing_Point
							};
								foreach (var point in item.Value)
								{
									// Both positions are rounded to whole units before they are
									// compared. For example, a selected point at (120.4, 35.6) and
									// a footing at (119.6, 36.2) both become (120, 36) and match.
									// Math.Round uses banker's rounding by default, so 120.5
									// rounds to 120.
									var SQXYorigin = Math.Round(XYD_Point.X, 0);
									var SQYYorigin = Math.Round(XYD_Point.Y, 0);
									var SQXY = Math.Round(point.WorldPoint.X, 0);
									var SQYY = Math.Round(point.WorldPoint.Y, 0);


									if (SQXY == SQXYorigin && SQYY == SQYYorigin)
									{
										// On a match, the stored footing's data is copied onto the
										// selected FootingPoint object instead of adding a second
										// entry, so the matched footing appears once, at the head
										// of the list.
										ListOfFootingPoints.First().Filename = point.Filename;
										ListOfFootingPoints.First().FootingAngle = point.FootingAngle;
										ListOfFootingPoints.First().FootingDepth = point.FootingDepth;
										ListOfFootingPoints.First().FootingLength = point.FootingLength;
										ListOfFootingPoints.First().FootingType = point.FootingType;
										ListOfFootingPoints.First().FootingWidth = point.FootingWidth;
										ListOfFootingPoints.First().ID = point.ID;
										ListOfFootingPoints.First().Point = point.Point;
										ListOfFootingPoints.First().PostFilename = point.PostFilename;
										ListOfFootingPoints.First().WorldPoint = point.WorldPoint;

										FoundStructure = true;
									}
									else
									{
										// Any footing whose rounded position differs is appended
										// after the selected one.
										ListOfFootingPoints.Add(point);
									}
								}

								dictSelectedFootingPoints.Add(item.Key, ListOfFootingPoints);
							}
							else
							{
								dictRemainingPoints.Add(item.Key, item.Value);
							}
						}

						// Labels are drawn only when a position match was found, and only when
						// exactly one structure entry was selected.
						if (FoundStructure)
						{
							if (dictSelectedFootingPoints.Count == 1 && dictRemainingPoints.Count >= 0)
							{
								LabelAllFootings(dictSelectedFootingPoints, dictRemainingPoints);
							}
						}
					}
				});
			});
		}

		#region Methods

		/// <summary>
		/// Turning markings on dims the geometry and shows the markings and snap controls. Turning
		/// them off restores the geometry and clears all three footing dictionaries, so they must
		/// be rebuilt before any labels or tables are created again.
		/// </summary>
		private void ToggleMarkingsGeoBtn_Click(object sender, RoutedEventArgs e)
		{
			if (sender is ToggleButton)
			{
				if ((sender as ToggleButton).Name.ToString() == "ToggleMarkingsGeoBtn")
				{
					// ShowGeometry runs before HideGeometry, so the brushes that HideGeometry
					// saves into each Tag are the restored ones and not a previously hidden state.
					if (ToggleMarkingsGeoBtn != null && ToggleMarkingsGeoBtn.IsChecked == true)
					{
						ShowGeometry();
						HideGeometry(false);
						ShowAllMarkings();
						FootingSnapSwitch.IsChecked = false;
						FootingSnapStack.Visibility = Visibility.Visible;
						_MarkingsShown = true;
					}
					else
					{
						ShowGeometry();
						RemoveAllMarkings();
						FootingSnapStack.Visibility = Visibility.Hidden;
						FootingSnapSwitch.IsChecked = false;
						_MarkingsShown = false;
						// Clearing here makes a later LabelFootingsAsync find no footing points
						// until the markings are shown again.
						_FootingPoints.Clear();
						_FootingPointsDictionary.Clear();
						_FootingHoleDictionary.Clear();
					}
				}
			}
		}
		/// <summary>
		/// Nudges the ordinate table by the amount typed in MovAmtTb. When Lock_MOT_MLT is checked,
		/// the detail table moves by the same amount. The new top-left positions are stored in the
		/// margin fields, and the table data is then refreshed.
		/// </summary>
		private void Move_MOT_Table_Click(object sender, RoutedEventArgs e)
		{
			if (sender is RepeatButton)
			{
				var button = (sender as RepeatButton);
				var tableContainer = Get_MOT_TableCanvas(SitePlan2D);
				// margin_top receives Margin.Left and margin_left receives Margin.Top. Each is
				// written back to the same side, so Up and Down change Top, and Left and Right
				// change Left.
				var margin_top = tableContainer.Margin.Left;
				var margin_left = tableContainer.Margin.Top;
				var margin_right = tableContainer.Margin.Right;
				var margin_bottom = tableContainer.Margin.Bottom;
				double amt;
				// If the text does not parse, TryParse leaves amt at 0 and the margins stay
				// unchanged. For example, Top 50 with an amount of 10 and "Up" gives Top 40.
				Double.TryParse(MovAmtTb.Text.Trim(), out amt);

				// A button Tag other than Up, Down, Left or Right matches no case and leaves the
				// margins as they are.
				if (Lock_MOT_MLT.IsChecked == false)
				{
					switch (button.Tag.ToString())
					{
						case "Up":
							tableContainer.Margin = new Thickness(margin_top, margin_left - amt, margin_right, margin_bottom);
							break;

						case "Down":
							tableContainer.Margin = new Thickness(margin_top, margin_left + amt, margin_right, margin_bottom);
							break;

						case "Left":
							tableContainer.Margin = new Thickness(margin_top - amt, margin_left, margin_right, margin_bottom);
							break;

						case "Right":
							tableContainer.Margin = new Thickness(margin_top + amt, margin_left, margin_right, margin_bottom);
							break;
					}

					UpdateFootingTableData(SitePlan2D);
				}
				else
				{
					// In locked mode, the detail table reads its own current margins and is
					// shifted by the same offset as the ordinate table, so the two keep their
					// relative position.
					var detailContainer = Get_MLT_TableCanvas(SitePlan2D);
					var margin_top_1 = detailContainer.Margin.Left;
					var margin_left_1 = detailContainer.Margin.Top;
					var margin_right_1 = detailContainer.Margin.Right;
					var margin_bottom_1 = detailContainer.Margin.Bottom;
					var Multiplier = amt;

					switch (button.Tag.ToString())
					{
						case "Up":
							tableContainer.Margin = new Thickness(margin_top, margin_left - amt, margin_right, margin_bottom);
							detailContainer.Margin = new Thickness(margin_top_1, margin_left_1 - Multiplier, margin_right_1, margin_bottom_1);
							break;

						case "Down":
							tableContainer.Margin = new Thickness(margin_top, margin_left + amt, margin_right, margin_bottom);
							detailContainer.Margin = new Thickness(margin_top_1, margin_left_1 + Multiplier, margin_right_1, margin_bottom_1);
							break;

						case "Left":
							tableContainer.Margin = new Thickness(margin_top - amt, margin_left, margin_right, margin_bottom);
							detailContainer.Margin = new Thickness(margin_top_1 - Multiplier, margin_left_1, margin_right_1, margin_bottom_1);
							break;

						case "Right":
							tableContainer.Margin = new Thickness(margin_top + amt, margin_left, margin_right, margin_bottom);
							detailContainer.Margin = new Thickness(margin_top_1 + Multiplier, margin_left_1, margin_right_1, margin_bottom_1);
							break;
					}

					_FootingDetailTableMargin = new Point(detailContainer.Margin.Left, detailContainer.Margin.Top);
				}

				// Only the left and top offsets are kept; the right and bottom margins are not
				// stored.
				_FootingOrdinateTableMargin = new Point(tableContainer.Margin.Left, tableContainer.Margin.Top);
				UpdateFootingTableData(SitePlan2D);
			}
		}

		/// <summary>
		/// Fully rebuilds the ordinate table. The old tables, the footing-type list and the label
		/// canvases are removed, the rows and columns are recomputed, and the table is recreated.
		/// The CreateMOT_Table overload is chosen by whether a button is selected, and only the
		/// overload without a selected button receives _ShowXYto0.
		/// </summary>
		public void RemoveReplaceFootingTables(PanelControl2D SitePlan2D)
		{
			RemoveMOT_Table(SitePlan2D);
			RemoveMountsTable(SitePlan2D);
			uniqueFootingTypes.Clear();
			RemoveFootingLabelsCanvas();

			int columns, rows;
			GetTableRowsAndColumns(out columns, out rows);

			MOT_Columns = columns;
			MOT_Rows = rows;

			if (SelectedButton == null)
				CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin, _ShowXYto0);
			else
				CreateMOT_Table(SelectedButton, SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
		}
		/// <summary>
		/// Async void variant used when the column count changes. Callers cannot await it, so code
		/// after the call in the caller runs as soon as the first await yields, before the table is
		/// recreated.
		/// </summary>
		private async void RemoveReplaceFootingTables(int MOT_MaxColumns, int CalcRows, int TotalRows)
		{
			await RemoveMOT_TableAsync(SitePlan2D);
			await RemoveMountsTableAsync(SitePlan2D);
			uniqueFootingTypes.Clear();
			await RemoveFootingLabelsCanvasAsync();

			int columns = 0, rows = 0;
			// A single column whose computed rows equal the footing total is kept exactly as
			// requested. For example, 7 footings in 1 column give ceil(7/1) = 7 rows. Any other
			// layout falls back to GetTableRowsAndColumns.
			if (MOT_MaxColumns == 1 && (CalcRows == TotalRows))
			{
				MOT_Columns = 1;
				MOT_Rows = Convert.ToInt32(CalcRows);
				columns = 1;
				rows = MOT_Rows;
			}
			else
			{
				GetTableRowsAndColumns(out columns, out rows);
				MOT_Columns = columns;
				MOT_Rows = rows;
			}

			if (SelectedButton == null)
				CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin, _ShowXYto0);
			else
				CreateMOT_Table(SelectedButton, SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
		}

		/// <summary>
		/// Steps the table font size by one within the range 3 to 11. Each change is saved to
		/// TopViewSiteInformation, shown in MOTFontSizeTb, and followed by a full table rebuild.
		/// Clicks that would leave the range are ignored.
		/// </summary>
		private void btn_MOT_TableFontSize_Click(object sender, RoutedEventArgs e)
		{
			if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
			{
				var clickedButton = sender as RepeatButton;
				var tag = clickedButton.Tag.ToString();

				if (tag == "+")
				{
					if ((MOT_FontSize + 1) <= 11)
					{
						MOT_FontSize += 1;
						TopViewSiteInformation.Instance.MOTFontSize = MOT_FontSize;
						MOTFontSizeTb.Text = MOT_FontSize.ToString();
						RemoveReplaceFootingTables(SitePlan2D);
					}
				}
				else if (tag == "-")
				{
					if ((MOT_FontSize - 1) >= 3)
					{
						MOT_FontSize -= 1;
						TopViewSiteInformation.Instance.MOTFontSize = MOT_FontSize;
						MOTFontSizeTb.Text = MOT_FontSize.ToString();
						RemoveReplaceFootingTables(SitePlan2D);
					}
				}
			}
		}
		/// <summary>
		/// Moves only the detail table by the MovAmtTb amount, with the same margin handling as
		/// Move_MOT_Table_Click. An unparsable amount becomes 0 and causes no movement.
		/// </summary>
		private void MoveMLT_Click(object sender, RoutedEventArgs e)
		{
			if (sender is RepeatButton)
			{
				var button = (sender as RepeatButton);
				var tableContainer = Get_MLT_TableCanvas(SitePlan2D);

				var margin_top = tableContainer.Margin.Left;
				var margin_left = tableContainer.Margin.Top;
				var margin_right = tableContainer.Margin.Right;
				var margin_bottom = tableContainer.Margin.Bottom;
				double Multiplier;
				Double.TryParse(MovAmtTb.Text.Trim(), out Multiplier);


				switch (button.Tag.ToString())
				{
					case "Up":
						tableContainer.Margin = new Thickness(margin_top, margin_left - Multiplier, margin_right, margin_bottom);
						break;

					case "Down":
						tableContainer.Margin = new Thickness(margin_top, margin_left + Multiplier, margin_right, margin_bottom);
						break;

					case "Left":
						tableContainer.Margin = new Thickness(margin_top - Multiplier, margin_left, margin_right, margin_bottom);
						break;

					case "Right":
						tableContainer.Margin = new Thickness(margin_top + Multiplier, margin_left, margin_right, margin_bottom);
						break;
				}

				// MLT_Margin keeps only the left and top offsets, with right and bottom set to
				// zero.
				_FootingDetailTableMargin = new Point(tableContainer.Margin.Left, tableContainer.Margin.Top);
				MLT_Margin = new Thickness(tableContainer.Margin.Left, tableContainer.Margin.Top, 0, 0);

				UpdateFootingTableData(SitePlan2D);
			}
		}

		/// <summary>
		/// Changes the column count within the range 1 to MaxFOT_Columns. It derives the row count
		/// from the total number of footings across all structures and then rebuilds the tables.
		/// </summary>
		private void MOT_ColumnsChange_Click(object sender, RoutedEventArgs e)
		{
			if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
			{
				var operation = (sender as RepeatButton).Tag.ToString();
				double cols_dbl;
				// An unparsable column text gives 0. "+" then moves it to 1, while "-" is refused
				// because -1 is below 1.
				Double.TryParse(MOT_ColumnsTb.Text.Trim(), out cols_dbl);
				bool performChange = true;

				switch (operation)
				{
					case "+":
						if ((cols_dbl + 1) <= MaxFOT_Columns)
						{
							cols_dbl += 1;
							MOT_ColumnsTb.Text = cols_dbl.ToString();
						}
						else
						{
							performChange = false;
						}
						break;

					case "-":
						if ((cols_dbl - 1) >= 1)
						{
							cols_dbl -= 1;
							MOT_ColumnsTb.Text = cols_dbl.ToString();
						}
						else
						{
							performChange = false;
						}
						break;
				}

				if (performChange)
				{
					int x = 0;
					foreach (var item in _FootingPointsDictionary)
						x += item.Value.Count();

					var TotalFootings = x;
					// The row count is rounded up so every footing fits. For example, 10 footings
					// in 3 columns give ceil(3.33) = 4 rows.
					var Calc_Rows = Convert.ToInt32(Math.Ceiling(TotalFootings / cols_dbl));
					MOT_RowsTb.Text = Calc_Rows.ToString();

					RemoveReplaceFootingTables(Convert.ToInt32(cols_dbl), Calc_Rows, TotalFootings);
					UpdateFootingTableData(SitePlan2D);
				}
			}
		}

		/// <summary>
		/// Removes every canvas tagged "FOOTING_LABELS" found directly inside the content Canvas of
		/// each top-level Component2D. Any exception during the scan is swallowed, and the method
		/// returns silently.
		/// </summary>
		private void RemoveFootingLabelsCanvas()
		{
			try
			{
				for (int i = 0; i < SitePlan2D.Children.Count; i++)
				{
					var item = SitePlan2D.Children[i];
					if (item is Component2D && (item as Component2D).Content is System.Windows.Controls.Canvas)
					{
						var parent = (item as Component2D).Content as System.Windows.Controls.Canvas;
						for (int j = 0; j < parent.Children.Count; j++)
						{
							var child = parent.Children[j];
							if (child is System.Windows.Controls.Canvas && (child as System.Windows.Controls.Canvas).Tag != null && (child as System.Windows.Controls.Canvas).Tag.ToString() == "FOOTING_LABELS")
								parent.Children.Remove((child as System.Windows.Controls.Canvas));
						}
					}
				}
			}
			catch
			{

			}
		}
		/// <summary>
		/// Same removal as RemoveFootingLabelsCanvas, run through Dispatcher.Invoke so the element
		/// tree is changed on the UI thread while the caller awaits.
		/// </summary>
		private async Task RemoveFootingLabelsCanvasAsync()
		{
			await Task.Run(() =>
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					try
					{
						for (int i = 0; i < SitePlan2D.Children.Count; i++)
						{
							var item = SitePlan2D.Children[i];
							if (item is Component2D && (item as Component2D).Content is System.Windows.Controls.Canvas)
							{
								var parent = (item as Component2D).Content as System.Windows.Controls.Canvas;
								for (int j = 0; j < parent.Children.Count; j++)
								{
									var child = parent.Children[j];
									if (child is System.Windows.Controls.Canvas && (child as System.Windows.Controls.Canvas).Tag != null && (child as System.Windows.Controls.Canvas).Tag.ToString() == "FOOTING_LABELS")
										parent.Children.Remove((child as System.Windows.Controls.Canvas));
								}
							}
						}
					}
					catch
					{

					}
				});
			});
		}

		/// <summary>
		/// Shows the footing row (height 40) and hides the site-control row. It creates the
		/// ordinate table when the detail table is not shown and removes the ordinate table when
		/// the detail table is shown. If markings are not yet visible, the geometry is first
		/// restored, dimmed and marked up, and _MarkingsShown is set.
		/// </summary>
		private async void AutoLabelFootings()
		{
			if (_MarkingsShown == true)
			{
				RowFootings.Height = new GridLength(40);
				Row2DSiteControls.Height = new GridLength(0);
				if (_MLT_TableShown == false)
				{
					int columns, rows;
					GetTableRowsAndColumns(out columns, out rows);

					MOT_Columns = columns;
					MOT_Rows = rows;

					CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin, _ShowXYto0);
				}
				else
				{
					await RemoveMOT_TableAsync(SitePlan2D);
				}
			}
			else
			{
				await ShowGeometryAsync();
				HideGeometry(false);
				ShowAllMarkings();
				_MarkingsShown = true;
				RowFootings.Height = new GridLength(40);
				Row2DSiteControls.Height = new GridLength(0);
				if (_MLT_TableShown == false)
				{
					// Saved column and row counts are used only when both are non-zero; otherwise
					// the layout is computed by GetTableRowsAndColumns.
					if (TopViewSiteInformation.Instance.MOTColumns != 0 && TopViewSiteInformation.Instance.MOTRows != 0)
					{
						MOT_ColumnsTb.Text = TopViewSiteInformation.Instance.MOTColumns.ToString();
						MOT_RowsTb.Text = TopViewSiteInformation.Instance.MOTRows.ToString();

						var columns = TopViewSiteInformation.Instance.MOTColumns;
						var rows = TopViewSiteInformation.Instance.MOTRows;

						CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin, _ShowXYto0);
					}
					else
					{
						int columns, rows;
						GetTableRowsAndColumns(out columns, out rows);
						MOT_Columns = columns;
						MOT_Rows = rows;

						CreateMOT_Table(SitePlan2D, MOT_FontSize, columns, rows, _ShowInches, TopViewSiteInformation.Instance.MOTMargin, _ShowXYto0);
					}
				}
				else
				{
					RemoveMOT_Table(SitePlan2D);
				}
			}
		}
		/// <summary>
		/// Collects the non-Component2D children that are SketchCanvasItem objects with ContentType
		/// "Dimension" and makes them Visible or Collapsed.
		/// </summary>
		private void ToggleDimensions(bool show)
		{
			var all_dimensions = new List<object>();

			foreach (var item in SitePlan2D.Children)
			{
				if (item is Component2D)
				{

				}
				else
				{
					if (item is SketchCanvasItem && (item as SketchCanvasItem).ContentType == "Dimension")
						all_dimensions.Add(item);
				}
			}

			if (show == true)
			{
				foreach (var item in all_dimensions)
				{
					if (item is UIElement)
					{
						var dim = item as UIElement;
						dim.Visibility = Visibility.Visible;
						// _ShowDims is set only inside the loops, so when the plan has no
						// dimension items the flag keeps its old value and the next toggle asks
						// for the same state.
						_ShowDims = true;
					}
				}
			}
			else
			{
				foreach (var item in all_dimensions)
				{
					if (item is UIElement)
					{
						var dim = item as UIElement;
						dim.Visibility = Visibility.Collapsed;
						_ShowDims = false;
					}
				}
			}
		}
		#endregion Methods

		/// <summary>
		/// Flips dimension visibility according to the current _ShowDims flag.
		/// </summary>
		private void ToggleDimensionsBtn_Click(object sender, RoutedEventArgs e)
		{
			ToggleDimensions(!_ShowDims);
		}

		#region Methods

		/// <summary>
		/// Dims or hides the Path elements found one level deep, inside Component2D children of
		/// each top-level component's content Canvas. Before each path is changed, its original
		/// brushes are recorded in its Tag as "stroke|fill", with "null" for a missing brush, so
		/// ShowGeometry can restore them. The recorded Tag replaces any Tag the path had before.
		/// </summary>
		public void HideGeometry(bool HideCompletely)
		{
			var components = new List<Component2D>();
			var AllRemainingItems = new List<object>();

			//find all the components such as Structures and Hardgoods
			foreach (var item in SitePlan2D.Children)
			{
				if (item is Component2D)
				{
					var Component = item as Component2D;
					components.Add(Component);
				}
				else
					AllRemainingItems.Add(item);
			}

			//Hide all the component item paths except for FOOTING_LABELS
			foreach (var component in components)
			{
				if (component.Content is System.Windows.Controls.Canvas)
				{
					var OuterMostCanvas = component.Content as System.Windows.Controls.Canvas;
					foreach (var item in OuterMostCanvas.Children)
					{
						if (item is Component2D)
						{
							var currComponent = item as Component2D;
							var currComponent_Canvas = currComponent.Content is System.Windows.Controls.Canvas ? (currComponent.Content as System.Windows.Controls.Canvas) : null;

							if (currComponent_Canvas != null)
							{
								var childItems = from p in currComponent_Canvas.Children.Cast<UIElement>()
												 where p is Path
												 select p as Path;

								// Without HideCompletely, paths stay visible at 20% opacity and
								// their brushes are untouched.
								var opacity = 0.2;
								foreach (var pItem in childItems)
								{
									if (pItem is Path)
									{
										var pathItem = pItem as Path;
										// The three branches cover stroke only, stroke and fill,
										// and fill only; a path with neither brush is left
										// untouched. With HideCompletely, a stroke-only path gets
										// a transparent stroke, and any path with a fill gets a
										// transparent fill while its stroke is kept.
										if (pathItem.Stroke != null && pathItem.Fill == null)
										{
											pathItem.Tag = string.Format("{0}|{1}", pathItem.Stroke.ToString(), "null");
											if (HideCompletely)
												pathItem.Stroke = Brushes.Transparent;
											else
												pathItem.Opacity = opacity;
										}
										else if (pathItem.Stroke != null && pathItem.Fill != null)
										{
											pathItem.Tag = string.Format("{0}|{1}", pathItem.Stroke.ToString(), pathItem.Fill.ToString());
											if (HideCompletely)
												pathItem.Fill = Brushes.Transparent;
											else
												pathItem.Opacity = opacity;
										}
										else if (pathItem.Stroke == null && pathItem.Fill != null)
										{
											pathItem.Tag = string.Format("{0}|{1}", "null", pathItem.Fill.ToString());
											if (HideCompletely)
												pathItem.Fill = Brushes.Transparent;
											else
												pathItem.Opacity = opacity;
										}
									}
								}
							}
						}
					}
				}
			}
			// Non-component children that are Visible become Hidden, which ShowGeometry restores.
			foreach (var item in AllRemainingItems)
			{
				if (item is UIElement)
				{
					var currItem = item as UIElement;
					if (currItem.Visibility == Visibility.Visible)
						currItem.Visibility = Visibility.Hidden;
				}
			}
		}
		/// <summary>
		/// Reverses HideGeometry. It parses the "stroke|fill" strings stored in each path's Tag
		/// back into brushes with ColorHelper, resets opacity to 1, and makes Hidden non-component
		/// children Visible again.
		/// </summary>
		public void ShowGeometry()
		{
			var components = new List<Component2D>();
			var AllRemainingItems = new List<object>();

			//find all the components such as Structures and Hardgoods
			foreach (var item in SitePlan2D.Children)
			{
				if (item is Component2D)
				{
					var Component = item as Component2D;
					components.Add(Component);
				}
				else
					AllRemainingItems.Add(item);
			}

			//Restore all the component item paths except for FOOTING_LABELS
			foreach (var component in components)
			{
				if (component.Content is System.Windows.Controls.Canvas)
				{
					var OuterMostCanvas = component.Content as System.Windows.Controls.Canvas;
					foreach (var item in OuterMostCanvas.Children)
					{
						if (item is Component2D)
						{
							var currComponent = item as Component2D;
							var currComponent_Canvas = currComponent.Content is System.Windows.Controls.Canvas ? (currComponent.Content as System.Windows.Controls.Canvas) : null;

							if (currComponent_Canvas != null)
							{
								var childItems = from p in currComponent_Canvas.Children.Cast<UIElement>()
												 where p is Path
												 select p as Path;

								foreach (var pItem in childItems)
								{
									if (pItem is Path)
									{
										var pathItem = pItem as Path;

										Brush Stroke = null;
										Brush Fill = null;
										// Paths with no Tag, or with one of the listed zone,
										// outline or guide tags, are skipped. Only paths whose Tag
										// was written by HideGeometry reach the parsing below.
										if (!(pathItem != null &&
												pathItem.Tag != null &&
												pathItem.Tag.ToString() != "UseZone" &&
												pathItem.Tag.ToString() != "UZ_CSA" &&
												pathItem.Tag.ToString() != "UZ_ASTM" &&
												pathItem.Tag.ToString() != "OUTLINE" &&
												pathItem.Tag.ToString() != "GUIDE" &&
												pathItem.Tag.ToString() != "SLZ_CSA" &&
												pathItem.Tag.ToString() != "SLZ_ASTM" &&
												pathItem.Tag.ToString() != "CZ_CSA" &&
												pathItem.Tag.ToString() != "CZ_ASTM" &&
												pathItem.Tag.ToString() != "SWZ_CSA" &&
												pathItem.Tag.ToString() != "SWZ_ASTM"))
											continue;

										// A "null" part leaves the local brush null. For example,
										// "#FF000000|null" restores only the stroke.
										if (pathItem.Tag != null)
										{
											var split = pathItem.Tag.ToString().Split(new char[] { '|' });

											if (split[0] != "null")
												Stroke = ColorHelper.GetBrushFromHexString(split[0]);

											if (split[1] != "null")
												Fill = ColorHelper.GetBrushFromHexString(split[1]);
										}

										// The branch is chosen by the path's current brushes,
										// which HideGeometry never sets to null. So a path's saved
										// brushes are restored in the same branch shape in which
										// they were recorded.
										if (pathItem.Stroke != null && pathItem.Fill == null)
										{
											pathItem.Stroke = Stroke;
											pathItem.Opacity = 1;
										}
										else if (pathItem.Stroke != null && pathItem.Fill != null)
										{
											pathItem.Stroke = Stroke;
											pathItem.Fill = Fill;
											pathItem.Opacity = 1;
										}
										else if (pathItem.Stroke == null && pathItem.Fill != null)
										{
											pathItem.Fill = Fill;
											pathItem.Opacity = 1;
										}
									}
								}
							}
						}
					}
				}
			}
			// Only Hidden items are made Visible. Items that are Collapsed, such as dimensions
			// hidden by ToggleDimensions, stay as they are.
			foreach (var item in AllRemainingItems)
			{
				if (item is UIElement)
				{
					var currItem = item as UIElement;
					if (currItem.Visibility == Visibility.Hidden)
						currItem.Visibility = Visibility.Visible;
				}
			}
		}

		#endregion Methods

	}
}
