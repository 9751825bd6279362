/*
 * Places components on the design canvas and sets them up once placed. MateComponent picks a
 * library part for a mate point, loads it, positions it and hands it to Canvas_Drop. Canvas_Drop
 * applies any pending snap rotation, mounting type and design height, then updates posts,
 * attachments, pricing and queued colour work. RotateComponent and RotateSpecificComponent turn a
 * component and its attachments. The remaining helpers list colourable mesh prefixes, render a
 * cropped bitmap of the design panel, and fold one pricing line's freight override code into
 * running totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MathHelper;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;
using PlayDesigner.Utilities;
using PdfSharp.Pdf;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Collections.Concurrent;
using PlayDesignerData.COLOR;
using static PlayDesigner.Utilities.Utilities;
using PlayDesignerData;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using HtmlAgilityPack;
using Renci.SshNet;
using System.Windows.Media.TextFormatting;



namespace PlayDesigner.UI
{
	public partial class DesignTabFunctions
	{

		/// <summary>
		/// Returns the used-filename list and the remaining mate budget as a tuple so the caller
		/// can feed both into its next call. Roof and canopy candidates come only from the height-0
		/// bucket, "PANELS - ELEVATED" pools every height, and other families use only the
		/// desiredHeight bucket. Apart from roofs and canopies, candidates already in usedFilenames
		/// are skipped. When ASTMUseZone is on, only parts whose standard contains "ASTM" or "Any"
		/// remain. A placement happens only while MateCount is non-zero.
		/// </summary>
		public static async Task<(List<string>, int)> MateComponent(MatePoint mate, int desiredHeight, string family, DesignTab dt, Component2D component2D, Dictionary<string, Dictionary<int, List<ComponentData>>> ComponentsDataDictionary, List<string> usedFilenames, int MateCount)
		{
			PanelControl2D DesignPanel = dt.DesignPanel;
			if (ComponentsDataDictionary.ContainsKey(family))
			{
				Dictionary<int, List<ComponentData>> CompDictionary = ComponentsDataDictionary[family];

				List<ComponentData> complist = new List<ComponentData>();
				// Roof and canopy candidates skip the used-filename and ASTM filters and are not
				// shuffled, so the first entry listed at height 0 is always the one placed.
				if (family.ToUpper().Contains("ROOFS") || family.ToUpper().Contains("CANOPIES"))
				{
					
					foreach (ComponentData comp in CompDictionary[0])//all canopies are heightless
					{
						complist.Add(comp);
					}
				}
				else if(family.ToUpper() != "PANELS - ELEVATED")
				{
					if (CompDictionary.ContainsKey(desiredHeight))
					{
						List<ComponentData> tempcomplist = new List<ComponentData>();
						foreach (ComponentData comp in CompDictionary[desiredHeight])
						{


							if (usedFilenames.Contains(comp.FileName))
							{                                
								continue;
							}
							else
							{
								if (!comp.CompStd.Contains("ASTM") && !comp.CompStd.Contains("Any") && ProjectProperties.Instance.ASTMUseZone) continue;

								tempcomplist.Add(comp);                                
							}
						}						
						// A list of zero or one item needs no shuffle, so Randomize is only called
						// for two or more candidates.
						if(tempcomplist.Count > 1)
							complist = Randomize(tempcomplist);
						else complist = tempcomplist;

					}
				}
				else
				{
					List<ComponentData> tempcomplist = new List<ComponentData>();
					foreach (KeyValuePair<int, List<ComponentData>> kvp in CompDictionary)
					{
						foreach (ComponentData comp in kvp.Value)
						{


							if (usedFilenames.Contains(comp.FileName))
							{
								continue;
							}
							else
							{
								if (!comp.CompStd.Contains("ASTM") && !comp.CompStd.Contains("Any") && ProjectProperties.Instance.ASTMUseZone) continue;

								tempcomplist.Add(comp);
							}
						}
					}
					// Elevated panels are shuffled across all heights, so any height may be
					// chosen.
					complist = Randomize(tempcomplist);
				}
				if (complist.Count > 0)
				{
					// Only the first candidate after shuffling is tried. If it fails to load,
					// nothing is placed and the tuple comes back unchanged.
					ComponentData comp = complist.First();
					// A TranslatedPoint at the origin is treated as unset. The mate point is then
					// converted from the parent component's coordinates into DesignPanel
					// coordinates.
					Point relativePoint = (mate.TranslatedPoint == new Point(0, 0)) ? component2D.TranslatePoint(mate.Point, DesignPanel) : mate.TranslatedPoint;

					string filename = comp.FileName;
					// Loading the family into the shared dictionary and refreshing the library
					// tree must come first, because the Revision lookup further down indexes the
					// dictionary by this filename.
					if (!ComponentDataDictionary.Instance.ContainsKey(filename))
					{
						string loadedFamily = ComponentDataDictionary.Instance.LoadComponentFamily(filename);
						dt.PopulateLibraryTreeItem(loadedFamily);
					}
					Component2D newComp = await LoadOrDownloadAttachment(dt, filename);
					if (newComp != null && !usedFilenames.Contains(newComp.FileName) && MateCount != 0)
					{
						// Roofs and canopies consume no mate budget and are not recorded as used,
						// so they can be placed again on later calls.
						if (!comp.Family.Contains("Roofs") && !comp.Family.Contains("Canopies"))
						{
							// Each placed non-roof part lowers the budget by one. For example, a
							// budget of 2 allows two placements, and the third call with 0 places
							// nothing.
							MateCount--;
							usedFilenames.Add(filename);
						}
						else
						{
							//adjust 5 foot roof component2D positions up 22
							switch (dt.KCD_Data.SystemType)
							{
								case "R5":
									relativePoint.Y += 22;
									break;
								case "R35":
									relativePoint.Y += 21;
									break;
							}

						}
						newComp.Layer = component2D.Layer;
						newComp.IsAttachment = false;
						newComp.DesignHeight = component2D.DesignHeight;
						// One above the parent's height keeps the new part drawn over the
						// component it mates to.
						newComp.ZIndex = component2D.DesignHeight + 1;
						newComp.Revision = ComponentDataDictionary.Instance[filename].Revision;
						newComp.DesignTab = dt;								
						#region Mounting Type

						// An "ANY" part takes the design tab's mounting type. Any value other than
						// the two listed leaves ActiveMount unchanged.
						if (newComp.MountingType.ToUpper() == "ANY")
						{
							switch (dt.KCD_Data.MountingType.ToUpper())
							{
								case "IN_GROUND":
									newComp.ActiveMount = ActiveMountEnum.InGround;
									break;
								case "SURFACE_MOUNT":
									newComp.ActiveMount = ActiveMountEnum.SurfaceMount;
									break;
							}
						}
						#endregion Mounting Type
						DesignPanel.SetComponentsPositionWithSnapping(newComp, relativePoint);
                        
						// The part must be in the panel's children before Canvas_Drop runs, since
						// that method rotates, raises events and builds posts against the panel.
						DesignPanel.Children.Add(newComp);
						Canvas_Drop(dt, newComp);
					}
				}

			}
			return (usedFilenames, MateCount);
		}
		/// <summary>
		/// Shuffles by repeatedly taking a random index out of the input and appending it to the
		/// result. The input list is emptied in the process, so callers must not need it
		/// afterwards. The type parameter is generic, so any element type works.
		/// </summary>
		public static List<ComponentData> Randomize<ComponentData>(List<ComponentData> list)
		{
			List<ComponentData> randomizedList = new List<ComponentData>();
			Random rnd = new Random();
			while (list.Count > 0)
			{
				int index = rnd.Next(0, list.Count); //pick a random item from the master list
				randomizedList.Add(list[index]); //place it at the end of the randomized list
				list.RemoveAt(index);
			}
			return randomizedList;
		}
		#region ComponentDrag
		/// <summary>
		/// Runs every step that follows putting a component on the panel: rotation, mounting,
		/// height, mated-deck matching, posts, attachments and the queued colour and post-cap work.
		/// A NaN position stops it after the height settings, before anything else changes. Any
		/// exception is swallowed, so a failure partway leaves the earlier steps applied.
		/// </summary>
		public static void Canvas_Drop(DesignTab dt, Component2D component2D)
		{
			try
			{
				if (component2D != null)
				{
					component2D.DesignTab = dt;

					bool isCanopy = (component2D.Family.ToUpper().Contains("CANOPIES"));
					bool isRoof = (component2D.Family.ToUpper().Contains("ROOFS"));
					bool isTopper = (component2D.Family.ToUpper().Contains("TOPPER"));

					#region Height Settings
					//Get MaxDesignHeight, etc. from settings stored in attachment, NOT from associated component in library. These DictionaryBindings are only restored after undo/redo. 99% of all other places this is used is from the library. There could be issues there too.
					int MaxDesignHeight = 0;
					// Limits come from the library entry for the current age range. A missing
					// range, a missing library entry or a "TOOL-" family leaves all three at 0.
					int MinDesignHeight = 0, PrefDesignHeight = 0;
					if (ComponentDataDictionary.Instance.ContainsKey(component2D.FileName))
					{
						ComponentData cd = ComponentDataDictionary.Instance[component2D.FileName];
						if (cd != null)
						{
							if (cd.AgeSettings != null)
							{
								if (!cd.Family.ToUpper().Contains("TOOL-"))
								{
									MaxDesignHeight = cd.AgeSettings.MaxDesignHeight.ContainsKey(dt.KCD_Data.AgeRange) ? cd.AgeSettings.MaxDesignHeight[dt.KCD_Data.AgeRange] : 0;
									MinDesignHeight = cd.AgeSettings.MinDesignHeight.ContainsKey(dt.KCD_Data.AgeRange) ? cd.AgeSettings.MinDesignHeight[dt.KCD_Data.AgeRange] : 0;
									PrefDesignHeight = cd.AgeSettings.PrefDesignHeight.ContainsKey(dt.KCD_Data.AgeRange) ? cd.AgeSettings.PrefDesignHeight[dt.KCD_Data.AgeRange] : 0;
								}
							}
						}
					}


					//For now we will set this to try for a 5 at 12 requirement for landings (MinDesignHeight should be 60)
					int minHeightToUse = MinDesignHeight;
					// Used to turn the deck height from the prompt into a design height. For
					// example, MinDesignHeight 48 gives 36.
					int heightToDeduct = MinDesignHeight - 12;

					#endregion Height Settings
					if (component2D != null && !double.IsNaN(component2D.Position.X) && !double.IsNaN(component2D.Position.Y))
					{
						// Any snap angle collected while dragging is applied once here and then
						// cleared, so a later drop does not rotate the part a second time.
						RotateComponent(dt, component2D, component2D.SnapAngle);
						component2D.SnapAngle = 0;

						#region Mounting
						if (component2D.MountingType.ToUpper() == "ANY" && dt != null)
						{
							switch (dt.KCD_Data.MountingType.ToUpper())
							{
								case "IN_GROUND":
									component2D.ActiveMount = ActiveMountEnum.InGround;
									break;
								case "SURFACE_MOUNT":
									component2D.ActiveMount = ActiveMountEnum.SurfaceMount;
									break;
							}
						}
						else
						{
							switch (component2D.MountingType.ToUpper())
							{

								case "IN_GROUND":
									component2D.ActiveMount = ActiveMountEnum.InGround;
									break;
								case "SURFACE_MOUNT":
									component2D.ActiveMount = ActiveMountEnum.SurfaceMount;
									break;
							}

						}

						#endregion Mounting
						int RoofHeightOverride = 0;
						// The larger of the session override and the configured override wins and
						// is multiplied by 12. For example, config 2 and session 3 give 36.
						if (dt.MainWindow.RoofHeightOverride > 0 || dt.MainWindow.PlayDesignerConfigSettings.RoofHeightOverride > 0)
						{
							//get the greater of the 2 values, either constant override checkbox and numeric or one time change latest update always wins.
							int tempheight = dt.MainWindow.PlayDesignerConfigSettings.RoofHeightOverride;
							if (dt.MainWindow.RoofHeightOverride > tempheight) tempheight = dt.MainWindow.RoofHeightOverride;
							RoofHeightOverride = tempheight * 12;
						}

						if (isRoof && component2D.SystemType.ToUpper() != "RV5")
						{
							PromptForDeckHeight ptfdh = new PromptForDeckHeight(dt, isRoof, component2D);
							// For roofs, the dialog is shown only when it reports that it can
							// open. Its result and ground-level flag are still read either way.
							if (ptfdh.CanOpen) ptfdh.ShowDialog();

							if (ptfdh.GroundLevel)
							{
								component2D.DesignHeight = minHeightToUse;
								component2D.ZIndex = component2D.DesignHeight;
								component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
							}
							else
							{
								// The second check below can overwrite this one. For example, with
								// Min 48, Max 96, Result 36 and no override, 72 ≤ 96 first sets
								// 96. Then 72 ≥ 48 sets 72 + 12 = 84.
								if (ptfdh.Result + RoofHeightOverride + heightToDeduct <= MaxDesignHeight)
								{
									component2D.DesignHeight = MaxDesignHeight;
									component2D.ZIndex = component2D.DesignHeight;
									component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
								}
								// A zero result keeps whatever the first check set, whether that
								// is MaxDesignHeight or the earlier height.
								if (ptfdh.Result != 0 && ptfdh.Result + heightToDeduct + RoofHeightOverride >= minHeightToUse)
								{
									if (ptfdh.Result + heightToDeduct + RoofHeightOverride <= MaxDesignHeight)
									{
										component2D.DesignHeight = ptfdh.Result + heightToDeduct + RoofHeightOverride + 12;
										component2D.ZIndex = component2D.DesignHeight;
										component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
									}
								}
							}
						}
						else if (isRoof && component2D.SystemType.ToUpper() == "RV5")
						{   //automatically set height to prefheight (RV5 only)
							component2D.DesignHeight = PrefDesignHeight;
							component2D.ZIndex = component2D.DesignHeight;
							component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
						}
						else if (isCanopy && component2D.SystemType.ToUpper() != "RV5")
						{
							string[] ExceptionList = new string[] { "" };

							PromptForDeckHeight ptfdh = new PromptForDeckHeight(dt, isCanopy, component2D);
							ptfdh.ShowDialog();
							if (ptfdh.GroundLevel)
							{
								component2D.DesignHeight = minHeightToUse;
								component2D.ZIndex = component2D.DesignHeight;
								component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
							}
							else
							{
								// Canopies follow the roof rules, with extra branches for a sum
								// above the maximum or below the minimum that drop the override
								// term.
								if (ptfdh.Result + RoofHeightOverride + heightToDeduct <= MaxDesignHeight)
								{
									component2D.DesignHeight = MaxDesignHeight;
									component2D.ZIndex = component2D.DesignHeight;
									component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
								}
								if (ptfdh.Result != 0 && ptfdh.Result + heightToDeduct + RoofHeightOverride >= minHeightToUse)
								{
									if (ptfdh.Result + heightToDeduct + RoofHeightOverride <= MaxDesignHeight)
									{
										if (ExceptionList.Contains(component2D.FileName))
										{
											component2D.DesignHeight = ptfdh.Result + heightToDeduct + RoofHeightOverride;
											component2D.ZIndex = component2D.DesignHeight;
											component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
										}
										else
										{


											component2D.DesignHeight = ptfdh.Result + heightToDeduct + RoofHeightOverride + 12;
											component2D.ZIndex = component2D.DesignHeight;
											component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
										}
									}
									else
									{
										if (ExceptionList.Contains(component2D.FileName))
										{
											component2D.DesignHeight = ptfdh.Result + heightToDeduct;
											component2D.ZIndex = component2D.DesignHeight;
											component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
										}
										else
										{
											// When the sum with the override exceeds
											// MaxDesignHeight, the override is left out. For
											// example, Result 60 and deduct 36 give 96 + 12 = 108.
											component2D.DesignHeight = ptfdh.Result + heightToDeduct + 12;
											component2D.ZIndex = component2D.DesignHeight;
											component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
										}
									}
								}
								else
								{
									// This branch is reached when the result is 0 or the sum with
									// the override falls below the minimum. It retries without the
									// override.
									if (ptfdh.Result + heightToDeduct <= MaxDesignHeight)
									{
										if (ExceptionList.Contains(component2D.FileName))
										{
											component2D.DesignHeight = ptfdh.Result + heightToDeduct;
											component2D.ZIndex = component2D.DesignHeight;
											component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
										}
										else
										{
											component2D.DesignHeight = ptfdh.Result + heightToDeduct + 12;
											component2D.ZIndex = component2D.DesignHeight;
											component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
										}


									}
								}
							}
						}
						else if (isCanopy && component2D.SystemType.ToUpper() == "RV5")
						{
							//automatically set height to prefheight (RV5 only)
							component2D.DesignHeight = PrefDesignHeight;
							component2D.ZIndex = component2D.DesignHeight;
							component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
						}
						else if (isTopper && component2D.SystemType.ToUpper() != "RV5")
						{
							// Toppers add 12 above the computed deck height, or 24 for files in
							// the panel's topper exception list. Toppers never apply the roof
							// override.
							int HeightDifference = 12;
							if (dt.DesignPanel.TopperExceptionList.Contains(component2D.FileName))
							{
								HeightDifference = 24;
							}

							PromptForDeckHeight ptfdh = new PromptForDeckHeight(dt, isTopper, component2D);
							ptfdh.ShowDialog();
							if (ptfdh.GroundLevel)
							{
								component2D.DesignHeight = minHeightToUse;
								component2D.ZIndex = component2D.DesignHeight;
								component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
							}
							else
							{
								if (ptfdh.Result + heightToDeduct <= MaxDesignHeight)
								{
									component2D.DesignHeight = MaxDesignHeight;
									component2D.ZIndex = component2D.DesignHeight;
									component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
								}
								if (ptfdh.Result != 0 && ptfdh.Result + heightToDeduct >= minHeightToUse)
								{
									if (ptfdh.Result + heightToDeduct <= MaxDesignHeight)
									{
										// For example, Result 48, deduct 36 and the default
										// difference give 84 + 12 = 96.
										component2D.DesignHeight = ptfdh.Result + heightToDeduct + HeightDifference;
										component2D.ZIndex = component2D.DesignHeight;
										component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
									}
								}
							}
						}
						else if (isTopper && component2D.SystemType.ToUpper() == "RV5")
						{
							//automatically set height to prefheight (RV5 only)
							component2D.DesignHeight = PrefDesignHeight;
							component2D.ZIndex = component2D.DesignHeight;
							component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
						}
						//ADJUST HEIGHT OF COMPONENTS TO MATCH ROOF
						if (PlayDesigner.Utilities.Utilities.GetMatedDeck(component2D, dt, true) != null)
						{
							// Only ordinary components follow the mated deck. They take its height
							// only when that height is non-zero and inside their own min/max for
							// the current age range.
							if (!isRoof && !isCanopy && !isTopper)
							{
								Component2D tempComp = PlayDesigner.Utilities.Utilities.GetMatedDeck(component2D, dt, true);
								//The assumption is it always attaches to the height of the roof.							
								if (tempComp.DesignHeight != 0 && component2D.MinDesignHeight.ContainsKey(dt.KCD_Data.AgeRange) && component2D.MinDesignHeight[dt.KCD_Data.AgeRange] <= tempComp.DesignHeight &&
									component2D.MaxDesignHeight.ContainsKey(dt.KCD_Data.AgeRange) && component2D.MaxDesignHeight[dt.KCD_Data.AgeRange] >= tempComp.DesignHeight)
								{

									int maxMatePointHeight = 0;
									// Inclined parts are drawn above the deck by their highest
									// mate point. For example, a deck at 72 with mate points of 0
									// and 24 gives ZIndex 96.
									if (dt.DesignPanel.IsInclined(component2D))
									{
										foreach (MatePoint mp in component2D.MatePoints)
										{
											if (mp.Height > maxMatePointHeight) maxMatePointHeight = mp.Height;
										}
									}
									component2D.DesignHeight = tempComp.DesignHeight;
									component2D.ZIndex = tempComp.DesignHeight + maxMatePointHeight;
									component2D.SetValue(Panel.ZIndexProperty, tempComp.DesignHeight + maxMatePointHeight);
								}
							}
						}

						// Raised only after the height is final, so listeners see the settled
						// DesignHeight and ZIndex.
						dt.DesignPanel.InvokeComponentAdded(component2D);

						UpdateGroundColorElements(dt);

					}
					else
					{
						return;
					}

					component2D.AttachmentType = dt.GlobalAttachmentType;

					// Attachments are updated only for the "STRUCTURE" product type and only when
					// the component has attachments.
					if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE" && component2D.HasAttachments) dt.DesignPanel.UpdateAttachments2(dt, component2D);
					if (component2D.PostLocations.Count > 0 || component2D.RVPostLocations.Count > 0)
					{
						// This indexes the library dictionary directly, so the component's file
						// must already be loaded there.
						dt.DesignPanel.AddInitialPosts(component2D, ComponentDataDictionary.Instance[component2D.FileName].PostCapsRequired);
					}

					dt.DesignPanel.ClearSelected();
					component2D.IsSelected = false;
					// Clearing this flag marks the 3D colouring as out of date after the drop.
					dt.Colored3D = false;
					if (component2D.PostLocations.Count > 0 || component2D.RVPostLocations.Count > 0) dt.DesignPanel.UpdatePostHeights(dt.DesignPanel, component2D, String.Empty);
					Action postCapsAction = new Action(() => { CleanupOrphanPostCaps(dt, true, false, false); });
					// Post-cap cleanup and colour counts go through the tab's queue with the
					// window's FCLimit, not running inline during the drop.
					dt.QueFunction("CleanupOrphanPostCaps(true, false, false)", postCapsAction, dt.MainWindow.FCLimit);
                    #region Pricing
                    if (PDU.Instance.ShowPricing)
						RefreshPricing(dt.MainWindow, false);

					#endregion Pricing
					Action colorCountsAction = new Action(() =>
					{
						UpdateColorCounts(dt);
						dt.ColorWarning(dt, false, false);
					});

					dt.QueFunction("UpdateColorCounts(ParentTab)", colorCountsAction, dt.MainWindow.FCLimit);
					if (dt.MainWindow != null)
					{
						if (dt.MainWindow.ShowSpecialMarkings)
						{
							CreateMarkings(dt, component2D, false);
						}
					}
				}
			}
			catch { }
		}
		/// <summary>
		/// The component and every attachment found by ID orbit around the component's Position by
		/// the given angle, and each is then turned in place. IDs that resolve to null are skipped.
		/// </summary>
		public static void RotateComponent(DesignTab dt, Component2D comp2D, double degrees)
		{
			Point center = new Point();
			center = comp2D.Position;
			List<Component2D> compList = new List<Component2D> { comp2D };
			foreach (AttachmentPoint ap in comp2D.AttachmentPoints)
			{
				compList.Add(GetComponent2DFromID(dt, ap.ID));
			}
			foreach (Component2D c2d in compList)
			{
				if (c2d == null) continue;
				Point p = Trigonometry.Orbit(c2d.Position, center, degrees);
				c2d.Position = p;
				RotateSpecificComponent(dt, c2d, degrees);
				if (c2d.PostLocations.Count > 0 || c2d.RVPostLocations.Count > 0)
				{
					dt.DesignPanel.UpdatePosts(c2d, true, String.Empty);
					// Post heights are refreshed for the component being rotated, even while
					// processing one of its attachments.
					dt.DesignPanel.UpdatePostHeights(dt.DesignPanel, comp2D, String.Empty);
				}
			}
		}
		/// <summary>
		/// The rotation is multiplied into the existing transform matrix about InsertionPoint, so
		/// repeated calls add up. Rotation is lowered by the angle modulo 360. For example, 450
		/// subtracts 90, and -90 adds 90.
		/// </summary>
		public static void RotateSpecificComponent(DesignTab dt, Component2D component2D, double degrees)
		{
			Matrix m = component2D.RenderTransform.Value;
			m.RotateAt(degrees, component2D.InsertionPoint.X, component2D.InsertionPoint.Y);
			component2D.RenderTransform = new MatrixTransform(m);
			component2D.Rotation -= (degrees % 360);
			component2D.UpdateLayout();
			// Layout is updated before the modified event so listeners read the new rendered
			// bounds.
			dt.DesignPanel.InvokeComponentModified(component2D);
		}
		/// <summary>
		/// Returns two parallel lists, one entry per mesh that ColorManager can map to a prefix.
		/// Meshes with no prefix are left out. A display entry reads like "mesh (prefix)".
		/// </summary>
		public static (List<string> meshPrefixes, List<string> meshDisplays) GetPrefixesForComponent3D(List<string> meshList)
		{
			#region meshes and prefixes
			List<string> prefixes = new List<string>();
			List<string> displays = new List<string>();

			foreach (string meshString in meshList)
			{
				if (ColorManager.Instance.GetPrefixFromMeshName(meshString) == null) continue;
				string prefix = ColorManager.Instance.GetPrefixFromMeshName(meshString);
				prefixes.Add(String.Format("{0}", prefix));
				displays.Add(String.Format("{0} ({1})", meshString, prefix));
			}
			#endregion meshes and prefixes
			return (prefixes, displays);
		}
		/// <summary>
		/// The mesh name list still holds meshes without a prefix, so its indexes line up with the
		/// other two lists only when every mesh has one.
		/// </summary>
		public static (List<string> meshNames, List<string> meshPrefixes, List<string> meshDisplays) GetMeshPrefixesForComponent3D(Component3D comp3d)
		{
			List<string> meshList = GetMeshListForComponent(comp3d);
			var prefixes = GetPrefixesForComponent3D(meshList);
			List<string> meshPrefixes = prefixes.meshPrefixes;
			List<string> meshDisplays = prefixes.meshDisplays;
			return (meshList, meshPrefixes, meshDisplays);
		}
		/// <summary>
		/// Pairs each prefixed mesh with the colour the tab resolves for that prefix on this
		/// component. Meshes without a prefix produce no item, and duplicate prefixes produce
		/// duplicate items.
		/// </summary>
		public static List<ColorableItem> GetMeshPrefixesForComponent3D(DesignTab dt, Component2D comp2D, Component3D comp3d)
		{
			#region meshes and prefixes
			List<ColorableItem> cis = new List<ColorableItem>();

			List<string> meshList = GetMeshListForComponent(comp3d);			
			foreach (string meshString in meshList)
			{
				if (ColorManager.Instance.GetPrefixFromMeshName(meshString) == null) continue;
				string prefix = ColorManager.Instance.GetPrefixFromMeshName(meshString);
				string truecolor = GetTrueColorForDTPrefix(dt, comp2D, prefix);
				cis.Add(new ColorableItem { Prefix = prefix,  ColorValue = truecolor});
			}

			#endregion meshes and prefixes
			return cis;
		}
		#endregion ComponentDrag
		#region Snapshot
		/// <summary>
		/// Forces the height toggle on, so height labels always appear, and switches the tab to 2D
		/// before capturing. The toggle is left on afterwards.
		/// </summary>
		public static RenderTargetBitmap CanvasSnapShot(DesignTab dt, bool WhiteBackground, string papersize, string limits)
		{
			dt.btnToggleHeight.IsChecked = true;
			Visibility labelVis = Visibility.Collapsed;
			if ((bool)dt.btnToggleHeight.IsChecked) labelVis = Visibility.Visible;
			dt.ModifyToggleTextVisibility(labelVis);

			RenderTargetBitmap bitmap = null;

			DrawingVisual dv = new DrawingVisual();
			DrawingVisual dv2 = new DrawingVisual();
			try
			{
				#region Crop
				double left = 0, top = 0, right = 0, bottom = 0;
				double width = 0, height = 0;
				// limits must be "left|top|right|bottom" in panel units, parsed with the current
				// culture. Anything without exactly four parts leaves all edges at 0.
				if (limits.Contains("|"))
				{
					List<string> limitsList = limits.Split('|').ToList();
					if (limitsList.Count == 4)
					{
						left = Convert.ToDouble(limitsList[0].Trim());
						top = Convert.ToDouble(limitsList[1].Trim());
						right = Convert.ToDouble(limitsList[2].Trim());
						bottom = Convert.ToDouble(limitsList[3].Trim());
					}
				}
				width = right - left;
				height = bottom - top;
				int dpi = 96;
				// Output is four pixels per panel unit. For example, "10|20|110|70" gives a 100 by
				// 50 region and a 400 by 200 bitmap at 96 dpi.
				int pxscale = 4;
				#endregion Crop
				// A zero or negative width or height makes this constructor throw, and the catch
				// then returns null.
				bitmap = new RenderTargetBitmap((int)(width * pxscale), (int)(height * pxscale), dpi, dpi, PixelFormats.Pbgra32);
				using (DrawingContext dc = dv.RenderOpen())
				{
					dt.Toggle2D3D(dt, true, false, true); //toggle to 2D before snapsots etc; //only applies to snaphosts
					VisualBrush vb = new VisualBrush(dt.DesignPanel);
					vb.ViewboxUnits = BrushMappingMode.Absolute;

					// The absolute viewbox crops the panel to the limits, and the rectangle
					// stretches that crop to the scaled bitmap size.
					vb.Viewbox = new Rect(left, top, width, height);
					Rect rect = new Rect(new Point(), new Size(width * pxscale, height * pxscale));
					dc.DrawRectangle(vb, null, rect);
				}
				if (WhiteBackground)
				{
					Rect background = new Rect(new Point(), new Size(width * pxscale, height * pxscale));
					using (DrawingContext dc = dv2.RenderOpen())
					{
						dc.DrawRectangle(Brushes.White, null, background);
					}
					// White goes in first so the panel drawing layers over it. Otherwise unpainted
					// pixels stay transparent in the Pbgra32 bitmap.
					bitmap.Render(dv2);
				}
				bitmap.Render(dv);
			}
			catch { }//here bitmap = null            
			return bitmap;
		}
        #endregion Snapshot
        #region public static (double, double, double, string) FactorCustomFreight(PlayDesignerPricingExt pdp, Component2D comp2d, string DistAbbrev, string DistAccountNum, string state, double freightOverrideTotal, double moundsTotal, string factoredItems, double priceToSubtractFromTotal)
        /// <summary>
        /// Applies one pricing line's FreightOverride code and returns the updated totals, since
        /// the totals arrive as value parameters. "M" moves the price into moundsTotal and marks it
        /// for subtraction. "+x" adds x and "-x" subtracts x, leaving the price counted. Any other
        /// value except "0" adds that freight and marks the price for subtraction. Every matching
        /// line is appended to factoredItems.
        /// </summary>
        public static (double, double, double, string) 
			FactorCustomFreight1(PlayDesignerPricingExt pdp, Component2D comp2d, string DistAbbrev, string DistAccountNum, string state, 
			double freightOverrideTotal, double moundsTotal, string factoredItems, double priceToSubtractFromTotal)
		{
			#region Freight Surcharge/Override
			if (!pdp.FreightOverride.Contains("M"))
			{
				if (pdp.FreightOverride.Contains("+"))
				{
					double fob = 0.0;
					// Text that does not parse leaves fob at 0, so only the item is listed and the
					// totals are unchanged.
					double.TryParse(pdp.FreightOverride.Replace("+", ""), out fob);
					freightOverrideTotal += fob;
					factoredItems += String.Format("[{0}] {1}\n", comp2d.PartNumber, pdp.Name);

				}
				else if (pdp.FreightOverride.Contains("-"))
				{
					double fob = 0.0;
					double.TryParse(pdp.FreightOverride.Replace("-", ""), out fob);
					freightOverrideTotal -= fob;
					factoredItems += String.Format("[{0}] {1}\n", comp2d.PartNumber, pdp.Name);

				}
				else if (pdp.FreightOverride != "0")
				{
					double fob = 0.0;
					double.TryParse(pdp.FreightOverride, out fob);
					freightOverrideTotal += fob;
					priceToSubtractFromTotal += pdp.Price;
					factoredItems += String.Format("[{0}] {1}\n", comp2d.PartNumber, pdp.Name);
				}
			}

			// A code with both "M" and a sign is handled only here, since the signed branches
			// above require no "M".
			if (pdp.FreightOverride.Contains("M"))
			{
				moundsTotal += pdp.Price;
				priceToSubtractFromTotal += pdp.Price;
				factoredItems += String.Format("[{0}] {1}\n", comp2d.PartNumber, pdp.Name);
			}

			#endregion Freight Surcharge/Override			
			return (freightOverrideTotal, moundsTotal, priceToSubtractFromTotal, factoredItems);
		}
		/// <summary>
		/// Follows the same rules as FactorCustomFreight1 but takes the part number as a string, so
		/// it can be called without a Component2D.
		/// </summary>
		public static (double, double, double, string) FactorCustomFreight2(PlayDesignerPricingExt pdp, string PartNumber, string DistAbbrev, string DistAccountNum, string state,
	double freightOverrideTotal, double moundsTotal, string factoredItems, double priceToSubtractFromTotal)
		{
			#region Freight Surcharge/Override
			if (!pdp.FreightOverride.Contains("M"))
			{
				if (pdp.FreightOverride.Contains("+"))
				{
					double fob = 0.0;
					double.TryParse(pdp.FreightOverride.Replace("+", ""), out fob);
					freightOverrideTotal += fob;
					factoredItems += String.Format("[{0}] {1}\n", PartNumber, pdp.Name);

				}
				else if (pdp.FreightOverride.Contains("-"))
				{
					double fob = 0.0;
					double.TryParse(pdp.FreightOverride.Replace("-", ""), out fob);
					freightOverrideTotal -= fob;
					factoredItems += String.Format("[{0}] {1}\n", PartNumber, pdp.Name);

				}
				else if (pdp.FreightOverride != "0")
				{
					double fob = 0.0;
					double.TryParse(pdp.FreightOverride, out fob);
					freightOverrideTotal += fob;
					priceToSubtractFromTotal += pdp.Price;
					factoredItems += String.Format("[{0}] {1}\n", PartNumber, pdp.Name);
				}
			}

			if (pdp.FreightOverride.Contains("M"))
			{
				moundsTotal += pdp.Price;
				priceToSubtractFromTotal += pdp.Price;
				factoredItems += String.Format("[{0}] {1}\n", PartNumber, pdp.Name);
			}

			#endregion Freight Surcharge/Override			
			return (freightOverrideTotal, moundsTotal, priceToSubtractFromTotal, factoredItems);
		}
		#endregion public static (double, double, double, string) FactorCustomFreight(PlayDesignerPricingExt pdp, Component2D comp2d, string DistAbbrev, string DistAccountNum, string state, double freightOverrideTotal, double moundsTotal, string factoredItems, double priceToSubtractFromTotal)
}
}
