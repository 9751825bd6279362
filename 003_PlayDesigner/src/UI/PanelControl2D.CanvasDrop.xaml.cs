/*
 * Handles a Component2D dropped onto the 2D design canvas, then checks it against the design.
 * Canvas_Drop reads the component from the drag data and looks up its age-range height limits in
 * ComponentDataDictionary. It applies the pending snap rotation and the mounting type, then sets
 * DesignHeight and ZIndex; roofs, canopies and toppers outside RV5 systems get their height from a
 * PromptForDeckHeight dialog. It then raises the component-added event, processes attachments and
 * initial posts, selects the component and runs swing-seat placement checks. A failed check only
 * sets giveAlertSound, so the component still goes through post heights, cleanup, pricing and
 * color updates before it is deleted by its ID near the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Windows.Media.Media3D;

using DataObject = System.Windows.DataObject;
using Cursors = System.Windows.Input.Cursors;
using PlayDesignerData;
using System.Xml.Linq;
using System.Data.Common;
using PlayDesigner.UI.Forms;

namespace PlayDesigner.UI
{
	/// <summary>
	/// Interaction logic for PanelControl2D.xaml
	/// </summary>
	public partial class PanelControl2D : Canvas
	{

		#region Events
		/// <summary>
		/// Rejections set giveAlertSound instead of returning, so a rejected component still passes
		/// through the whole post-drop update and is then removed with DeleteComponentByGUID.
		/// </summary>
		private void Canvas_Drop(object sender, DragEventArgs e)
		{
			// Set by the post-count check and by the swing-seat checks; when true, the dropped
			// component is deleted after the pricing, color and marking updates have run.
			bool giveAlertSound = false;

			// A drop whose data holds no Component2D makes the Family access below throw, and the
			// catch shows that as a message box.
			try
			{
				//Component Drop
				Component2D comp2d = e.Data.GetData(typeof(Component2D)) as Component2D;
				// vars for determining if object is foundation, deck or topper that has a height parameter
				bool isCar = (comp2d.Family.ToUpper().Contains("CANOPIES"));
				// These flags come from upper-cased substring tests on Family: CANOPIES sets
				// isCar, ROOFS sets isDeck and TOPPER sets isTopper, and each flag selects one
				// height branch below.
				bool isDeck = (comp2d.Family.ToUpper().Contains("ROOFS"));
				bool isTopper = (comp2d.Family.ToUpper().Contains("TOPPER"));
				bool isPostInstable = (comp2d.Family.ToUpper().Contains("POST INSERTABLE"));
				// All three heights stay 0 when the file name is unknown, the entry has no
				// AgeSettings, its family contains TOOL-, or the design's age range has no key in
				// the matching table.
				int maxHeight = 0;
				int minHeight = 0;
				int prefHeight = 0;

				if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ContainsKey(comp2d.FileName))
				{
					// The is-pattern also fails for a null entry, which leaves the heights at 0.
					if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[comp2d.FileName] is ComponentData tempCompDt && tempCompDt.AgeSettings != null)
					{
						if (!tempCompDt.Family.ToUpper().Contains("TOOL-")) {
							maxHeight = tempCompDt.AgeSettings.MaxDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange)
										? tempCompDt.AgeSettings.MaxDesignHeight[ParentTab.KCD_Data.AgeRange] : 0;
							minHeight = tempCompDt.AgeSettings.MinDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange)
										? tempCompDt.AgeSettings.MinDesignHeight[ParentTab.KCD_Data.AgeRange] : 0;
							prefHeight = tempCompDt.AgeSettings.PrefDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange)
										? tempCompDt.AgeSettings.PrefDesignHeight[ParentTab.KCD_Data.AgeRange] : 0;
						}
					}

					// check for post to be dropped while there is only one post location
					if(comp2d != null && comp2d.Family.ToUpper()== "POST INSERTABLE")
					{
						// The post's first mate point is translated into DesignPanel coordinates
						// so it can be compared with standard posts already on the panel.
						Point ctrPoint = comp2d.TranslatePoint(comp2d.MatePoints.First().Point, ParentTab.DesignPanel);

						// With a search radius of 1.0, two or more standard posts at that point
						// flag the drop for removal and play a 600 Hz beep lasting 39 ms.
						List<Component2D> posts = FindStandardPostsAtPoint(ctrPoint, 1.0);
						if (posts.Count > 1)
						{
							giveAlertSound = true;
							Console.Beep(600, 39);
						}
					}
				}

				// evaluate minheight
				int minHeightTillPost = minHeight - 12;

				if (comp2d != null && comp2d.Position.X != Double.NaN && comp2d.Position.Y != Double.NaN)
				{
					// The snap angle gathered during the drag is applied once and then reset to 0.
					RotateComponent(comp2d, comp2d.SnapAngle);
					comp2d.SnapAngle = 0;

					// A component whose mounting type is ANY takes the design's mounting type; any
					// other value is used as it stands. A value other than IN_GROUND or
					// SURFACE_MOUNT leaves ActiveMount unchanged.
					if (comp2d.MountingType.ToUpper() == "ANY" && ParentTab != null)
					{
						switch (ParentTab.KCD_Data.MountingType.ToUpper())
						{
							case "IN_GROUND":
								comp2d.ActiveMount = ActiveMountEnum.IN_GROUND;
								break;
							case "SURFACE_MOUNT":
								comp2d.ActiveMount = ActiveMountEnum.SURFACE_MOUNT;
								break;
						}
					}
					else
					{
						switch (comp2d.MountingType.ToUpper())
						{
							case "IN_GROUND":
								comp2d.ActiveMount = ActiveMountEnum.IN_GROUND;
								break;
							case "SURFACE_MOUNT":
								comp2d.ActiveMount = ActiveMountEnum.SURFACE_MOUNT;
								break;
						}
					}
					// overriding post heights
					int roofHeightOverride = 0;
					// The larger of the window's and the config's RoofHeightOverride is used,
					// multiplied by 12: window 5 and config 3 give 60. When both are 0 or less the
					// override stays 0. Only the roof and canopy branches add it; toppers do not.
					if (ParentTab.MainWindow.RoofHeightOverride > 0 || ParentTab.MainWindow.PlayDesignerConfigSettings.RoofHeightOverride > 0)
					{
						int plyConf = ParentTab.MainWindow.PlayDesignerConfigSettings.RoofHeightOverride;
						if (ParentTab.MainWindow.RoofHeightOverride > plyConf)
							plyConf = ParentTab.MainWindow.RoofHeightOverride;

						roofHeightOverride = plyConf * 12;
					}

					// minHeightTillPost is minHeight less 12, so minHeight 48 gives 36. Trace for
					// a roof with maxHeight 120, override 0 and Result 60: the sum 96 is within
					// 120, so DesignHeight first becomes 120; 96 also passes the 48 minimum, so
					// the height becomes 96 + 12 = 108. A sum above maxHeight leaves DesignHeight
					// untouched, and Result 0 ends at maxHeight.
					if (isDeck && comp2d.SystemType.ToUpper() != "RV5")
					{
						// decks
						PromptForDeckHeight w = new PromptForDeckHeight(ParentTab, isDeck, comp2d);
						// When CanOpen is false no dialog is shown, and GroundLevel and Result are
						// read as the dialog object left them.
						if (w.CanOpen) w.ShowDialog();

						// Ground level puts the component at minHeight, with no override and no
						// offset.
						if (w.GroundLevel)
						{
							// ZIndex is kept equal to DesignHeight, both on the component and as
							// the Panel attached property, so higher pieces draw above lower ones
							// on the canvas.
							comp2d.DesignHeight = minHeight;
							comp2d.ZIndex = comp2d.DesignHeight;
							comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
						}
						else
						{
							// add designer roof height override
							if (w.Result + roofHeightOverride + minHeightTillPost <= maxHeight)
							{
								comp2d.DesignHeight = maxHeight;
								comp2d.ZIndex = comp2d.DesignHeight;
								comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
							}
							if (w.Result != 0)
							{
								if (w.Result + roofHeightOverride + minHeightTillPost >= minHeight)
								{
									// "w.Result" is the upper height of the Deck, so the bottom height must still be in range
									if (w.Result + roofHeightOverride + minHeightTillPost <= maxHeight)
									{
										comp2d.DesignHeight = w.Result + roofHeightOverride + minHeightTillPost + 12;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
								}
							}
						}

						// Post color overrides tied to the roof are cleared here; a second pass
						// over its posts runs near the end of the drop unless the file is in
						// RoofsWithPostHoles.
						bool usePostColor = true;
						if (usePostColor)
							DesignTabFunctions.ClearPostColorOverride( _parentTab, comp2d);
					}
					else if (isDeck && comp2d.SystemType.ToUpper() == "RV5")
					{
						// RV5 systems skip the dialog and use the preferred height for the age
						// range, which is 0 when none is set.
						comp2d.DesignHeight = prefHeight;
						comp2d.ZIndex = comp2d.DesignHeight;
						comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
					}
					else if (isCar && comp2d.SystemType.ToUpper() != "RV5")
					{
						string[] deckFilter = { "" };
						// Canopies follow the roof rules, with two differences: a sum that passes
						// minHeight but exceeds maxHeight is retried without the roof override,
						// and file names in deckFilter leave out the +12.
						PromptForDeckHeight w = new PromptForDeckHeight(ParentTab, isCar, comp2d);
						w.ShowDialog();

						if (w.GroundLevel)
						{
							comp2d.DesignHeight = minHeight;
							comp2d.ZIndex = comp2d.DesignHeight;
							comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
						}
						else
						{
							// add designer roof height override
							if (w.Result + roofHeightOverride + minHeightTillPost <= maxHeight)
							{
								comp2d.DesignHeight = maxHeight;
								comp2d.ZIndex = comp2d.DesignHeight;
								comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
							}
							// Example with minHeight 48, maxHeight 120 and override 60: Result 60
							// gives 156, which is above 120, so the override is dropped and 60 +
							// 36 + 12 = 108 is used.
							if (w.Result != 0 && w.Result + roofHeightOverride + minHeightTillPost >= minHeight)
							{
								if (w.Result + roofHeightOverride + minHeightTillPost <= maxHeight)
								{
									if (deckFilter.Contains(comp2d.FileName))
									{
										comp2d.DesignHeight = w.Result + roofHeightOverride + minHeightTillPost;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
									else
									{
										comp2d.DesignHeight = w.Result + roofHeightOverride + minHeightTillPost + 12;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
								}
								else
								{
									if (deckFilter.Contains(comp2d.FileName))
									{
										comp2d.DesignHeight = w.Result + minHeightTillPost;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
									else
									{
										comp2d.DesignHeight = w.Result + minHeightTillPost + 12;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
								}
							}
							else
							{
								// Reached when Result is 0 or the sum is below minHeight. With
								// Result 0 and minHeight 48, the height becomes 0 + 36 + 12 = 48,
								// replacing the maxHeight set just above.
								if (w.Result + minHeightTillPost <= maxHeight)
								{
									if (deckFilter.Contains(comp2d.FileName))
									{
										comp2d.DesignHeight = w.Result + minHeightTillPost;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
									else
									{
										comp2d.DesignHeight = w.Result + minHeightTillPost + 12;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
								}
							}
						}
					}
					else if (isCar && comp2d.SystemType.ToUpper() == "RV5")
					{
						comp2d.DesignHeight = prefHeight;
						comp2d.ZIndex = comp2d.DesignHeight;
						comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
					}
					else if (isTopper && comp2d.SystemType.ToUpper() != "RV5")
					{
						// toppers
						int topperHeightOffset = 12;
						// File names in TopperExceptionList raise the topper's added offset from
						// 12 to 24.
						if (TopperExceptionList.Contains(comp2d.FileName))
						{
							topperHeightOffset = 24;
						}

						// Toppers use the same dialog but never add the roof override. With
						// minHeight 48, maxHeight 120 and Result 60, the height is 60 + 36 + 12 =
						// 108, or 120 for a file in the exception list.
						PromptForDeckHeight w = new PromptForDeckHeight(ParentTab, isTopper, comp2d);
						w.ShowDialog();

						if (w.GroundLevel)
						{
							comp2d.DesignHeight = minHeight;
							comp2d.ZIndex = comp2d.DesignHeight;
							comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
						}
						else
						{
							if (w.Result + minHeightTillPost <= maxHeight)
							{
								comp2d.DesignHeight = maxHeight;
								comp2d.ZIndex = comp2d.DesignHeight;
								comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
							}
							if (w.Result != 0)
							{
								if (w.Result + minHeightTillPost >= minHeight)
								{
									if (w.Result + minHeightTillPost <= maxHeight)
									{
										comp2d.DesignHeight = w.Result + minHeightTillPost + topperHeightOffset;
										comp2d.ZIndex = comp2d.DesignHeight;
										comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
									}
								}
							}
						}
					}
					else if (isTopper && comp2d.SystemType.ToUpper() == "RV5")
					{
						comp2d.DesignHeight = prefHeight;
						comp2d.ZIndex = comp2d.DesignHeight;
						comp2d.SetValue(Panel.ZIndexProperty, comp2d.DesignHeight);
					}

					// A component that is not a roof, canopy or topper and sits on a mated deck
					// takes the deck's height. This happens only when the deck height is nonzero
					// and lies within the component's own min and max for the design's age range.
					if (PlayDesigner.Utilities.Utilities.GetMatedDeck(comp2d, ParentTab, true) != null)
					{
						if (!isDeck && !isCar && !isTopper)
						{
							Component2D deck = PlayDesigner.Utilities.Utilities.GetMatedDeck(comp2d, ParentTab, true); // This doesn't work for Foundation Elements.
							if (deck.DesignHeight != 0 && comp2d.MinDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) &&
								comp2d.MinDesignHeight[ParentTab.KCD_Data.AgeRange] <= deck.DesignHeight && comp2d.MaxDesignHeight.ContainsKey(ParentTab.KCD_Data.AgeRange) && comp2d.MaxDesignHeight[ParentTab.KCD_Data.AgeRange] >= deck.DesignHeight)  // Advance Precheck
							{
								int highestPoint = 0;
								// Inclined components have their ZIndex lifted by their tallest
								// mate point Height: a deck at 72 with mate heights 0 and 24 gives
								// DesignHeight 72 and ZIndex 96. Other components keep
								// highestPoint at 0.
								if (IsInclined(comp2d))
								{
									foreach (MatePoint point in comp2d.MatePoints)
									{
										if (point.Height > highestPoint)
											highestPoint = point.Height;
									}
								}
								comp2d.DesignHeight = deck.DesignHeight;
								comp2d.ZIndex = deck.DesignHeight + highestPoint;
								comp2d.SetValue(Panel.ZIndexProperty, deck.DesignHeight + highestPoint);
							}
						}
					}

					// Raised after height and mount are final, and before attachments and posts
					// are processed.
					InvokeComponentAdded(comp2d);

					// smooth the viewport loading
					if(ParentTab.ViewPortPopup)
					{
						// The whole model is recolored and the ground plane rebuilt only while the
						// 3D viewport popup is open; ground color elements are updated either way.
						DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
						DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
					}
					DesignTabFunctions.UpdateGroundColorElements(ParentTab);
				}
				else
					return;				

				// process all the attachments
				comp2d.AttachmentType = ParentTab.GlobalAttachmentType;
				// AttachmentType is set from the tab before UpdateAttachments2 runs, and
				// attachments are processed only for the STRUCTURE product type.
				if (ParentTab.KCD_Data.ProductType.ToUpper() == "STRUCTURE" && comp2d.HasAttachments) UpdateAttachments2(ParentTab, comp2d);

				// initial post placement
				if (comp2d.PostLocations.Count > 0  || comp2d.RVPostLocations.Count > 0)
				{
					// The indexer runs without a ContainsKey check. An unknown FileName throws
					// here, and the catch below shows the error, so the rest of the drop is
					// skipped.
					AddInitialPosts(comp2d, PlayDesigner.Data_Structures.ComponentDataDictionary.Instance[comp2d.FileName].PostCapsRequired);
				}

				// set this component selected
				ClearSelected();
				
				// ClearSelected leaves the new component as the only candidate for selection.
				// Components in swing families are not selected; they go through the seat checks
				// instead.
				if (!PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.SwingFamilyNames.Contains(comp2d.Family.ToUpper()))
				{ 
					comp2d.IsSelected = true;
				}
				else
				{
					// does seat have valid seats present?
					if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ValidSeatFilenames.Contains(comp2d.FileName))
					{
						// initialize
						List<Component2D> compSeats = new List<Component2D>();

						// dependents
						List<Component2D> dependents = DesignTabFunctions.GetDependentsForComponent2D(ParentTab, comp2d);
						// dependents drives the mate-point comparison below, while only the
						// SWINGS-family members of comp2Ds are sorted into the seat lists.
						List<Component2D> comp2Ds = DesignTabFunctions.GetSwingForSeatComponent2D(ParentTab, comp2d);

						// only continue if the object has dependents
						if (dependents.Count > 0)
						{
							// Holds the dependents' mate points that do not sit at the seat's
							// first mate point.
							List<MatePoint> isLosingAMountOfPointexWhoHasntWaftedAMountOfWhippingArmCars = new List<MatePoint>();


							foreach (Component2D dp in dependents)
							{
								foreach (MatePoint mp in dp.MatePoints)
								{
									// Male, Female, SWB1 and SWB2 mate points are skipped, so only
									// other mate types are compared.
									if (mp.MateType == "Male" || mp.MateType == "Female" || mp.MateType == "SWB1" || mp.MateType == "SWB2")
									{
										continue;
									}

									Point comp2dMpTranslate = comp2d.TranslatePoint(comp2d.MatePoints.First().Point, ParentTab.DesignPanel);
									Point dpMpTranslate = dp.TranslatePoint(mp.Point, ParentTab.DesignPanel);
									// only continue if the mate point translate don't match the swing/attachment to deck/post mate point translate
									double comp2dMpLeft = Math.Round(comp2dMpTranslate.X, 2);
									double comp2dMpTop = Math.Round(comp2dMpTranslate.Y, 2);
									double dpMpLeft = Math.Round(dpMpTranslate.X, 2);
									double dpMpTop = Math.Round(dpMpTranslate.Y, 2);

									// Positions are compared after rounding to two decimals, so
									// 10.004 and 10.001 both become 10.0 and count as the same
									// spot. A point elsewhere is given its rounded panel position
									// and the seat as Parent, and is kept.
									if (comp2dMpLeft != dpMpLeft || comp2dMpTop != dpMpTop)
									{
										mp.TranslatedPoint = new Point(dpMpLeft, dpMpTop);
										mp.Parent = comp2d;
										isLosingAMountOfPointexWhoHasntWaftedAMountOfWhippingArmCars.Add(mp);

									}
								}
							}

							// With no such point, the seat is left as placed.
							if (isLosingAMountOfPointexWhoHasntWaftedAMountOfWhippingArmCars.Count > 0)
							{
								// convert
								IEnumerable<Component2D> tempService = comp2Ds.Cast<UIElement>()
                .Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) && (sc as Component2D).FileName.ToUpper().Contains("FULL_BUCKET"))
                .Select(sc => (sc as Component2D));
								// Five lists split the SWINGS-family entries of comp2Ds: valid
								// seats whose file name has FULL_BUCKET, valid seats in
								// InvalidFullBucketSeats, valid seats in InvalidBeltSeats, valid
								// seats whose file name has BELT, and entries that are not valid
								// seats. One swing can appear in several lists.
								List<Component2D> validBasketSeats = tempService.ToList();

								IEnumerable<Component2D> tempService2 = comp2Ds.Cast<UIElement>()
                .Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.InvalidFullBucketSeats.Contains((sc as Component2D).FileName))
                .Select(sc => (sc as Component2D));
								List<Component2D> invalidBasketSeats = tempService2.ToList();

								IEnumerable<Component2D> tempService3 = comp2Ds.Cast<UIElement>()
                .Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.InvalidBeltSeats.Contains((sc as Component2D).FileName))
                .Select(sc => (sc as Component2D));
								List<Component2D> invalidBeltSeats = tempService3.ToList();

								IEnumerable<Component2D> tempService4 = comp2Ds.Cast<UIElement>()
                .Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName) && (sc as Component2D).FileName.ToUpper().Contains("BELT"))
                .Select(sc => (sc as Component2D));
								List<Component2D> validBeltSeats = tempService4.ToList();
								
								IEnumerable<Component2D> tempService5 = comp2Ds.Cast<UIElement>()
                .Where(sc => sc is Component2D && (sc as Component2D).Family.ToUpper().Contains("SWINGS") && !PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ValidSeatFilenames.Contains((sc as Component2D).FileName))
                .Select(sc => sc as Component2D);
								List<Component2D> invalidSwings = tempService5.ToList();

								// not valid if mate point translated -> is direct place
								// like bucket to infant seat
								if (isLosingAMountOfPointexWhoHasntWaftedAMountOfWhippingArmCars.Count == 1)
								{
									// With exactly one differing point, the drop is flagged when a
									// seat listed in InvalidBeltSeats and a BELT seat are both
									// present.
									if (invalidBeltSeats.Count() > 0)
									{
										if (validBeltSeats.Count() > 0)
										{
											giveAlertSound = true;
										}
									}

									// The drop is also flagged when an InvalidFullBucketSeats seat
									// is present and any FULL_BUCKET seat has FULL BUCKET in its
									// ComponentName.
									if (invalidBasketSeats.Count() > 0)
									{
										bool canVerify = false;
										foreach (Component2D removeFromRv in validBasketSeats)
										{
											if (removeFromRv.ComponentName.ToUpper().Contains("FULL BUCKET"))
											{
												canVerify = true;
												break;
											}
												
										}
										if (canVerify)
											giveAlertSound = true;
									}
								}
								else if (isLosingAMountOfPointexWhoHasntWaftedAMountOfWhippingArmCars.Count > 1)
								{
									// With several differing points, the check runs only when
									// exactly one SWINGS entry is not a valid seat; that entry's
									// mate points become the candidate positions.
									if (invalidSwings.Count() == 1)
									{
										Component2D pickedDefault = invalidSwings.First();
										// Mate points are sorted by X and deduplicated by local X.
										// The dictionary is keyed by the rounded panel X, so only
										// the first point mapping to a given rounded panel X is
										// kept.
										var sortedp = pickedDefault.MatePoints.OrderBy(mp => mp.Point.X).Select(mp => mp);
										Dictionary<double, MatePoint> mpDict = new Dictionary<double, MatePoint>();
										foreach (MatePoint mp in sortedp.ToList())
										{
											if (!mpDict.ContainsKey(mp.Point.X))
											{
												// Each kept point records its rounded panel position
												// and the dropped seat as Parent, as the dependent
												// points did above.
												Point seatMpTranslate = comp2d.TranslatePoint(comp2d.MatePoints.First().Point, ParentTab.DesignPanel);
												Point pickedDefaultMpTranslate = pickedDefault.TranslatePoint(mp.Point, ParentTab.DesignPanel);

												double seatMpLeft = Math.Round(seatMpTranslate.X, 2);
												double seatMpTop = Math.Round(seatMpTranslate.Y, 2);
												double pickedDefaultMpLeft = Math.Round(pickedDefaultMpTranslate.X, 2);
												double pickedDefaultMpTop = Math.Round(pickedDefaultMpTranslate.Y, 2);

												mp.TranslatedPoint = new Point(pickedDefaultMpLeft, pickedDefaultMpTop);
												mp.Parent = comp2d;
												if (!mpDict.ContainsKey(pickedDefaultMpLeft))
													mpDict.Add(pickedDefaultMpLeft, mp);
											}
										}

										// find closest request since we are dealing with dictionary
										double targetX = Math.Round(comp2d.Position.X, 2);

										List<double> idC = new List<double>();
										foreach (double idd in mpDict.Keys.ToList())
										{
											// The point exactly at the seat's own X is excluded,
											// so the nearest other point is chosen. An empty idC
											// leaves no point to check.
											if (idd == targetX) continue;
											idC.Add(idd);
										}

										// Aggregate keeps the key nearest targetX and, on a tie,
										// the later key. With targetX 100 and keys 80, 100 and
										// 130, 100 is excluded and 80 (distance 20) beats 130
										// (distance 30). With no other key, closest falls back to
										// targetX and nothing is checked.
										double closest = idC.Count > 0 ? idC.Aggregate((x, y) => Math.Abs(x - targetX) < Math.Abs(y - targetX) ? x : y) : targetX;
										if (idC.Count > 0 && mpDict.ContainsKey(closest))
										{
											MatePoint targetMatePoint_o = mpDict[closest];

											// validF gathers BELT seats whose rounded X equals the
											// chosen point's translated X.
											List<Component2D> validF = new List<Component2D>();
											if (validBeltSeats.Count() > 0)
											{
												foreach (Component2D c in validBeltSeats)
												{
													if (Math.Round(c.Position.X, 2) == targetMatePoint_o.TranslatedPoint.X)
														validF.Add(c);
												}
											}

											List<Component2D> invalidF = new List<Component2D>();
											if (validBasketSeats.Count() > 0)
											{
												foreach (Component2D c in validBasketSeats)
												{
													if (Math.Round(c.Position.X, 2) == targetMatePoint_o.TranslatedPoint.X)
														invalidF.Add(c);
												}
											}

											// check if this point is already taken
											if (comp2d.FileName.ToUpper().Contains("FULL_BUCKET"))
											{
												// A FULL_BUCKET seat is flagged when a BELT seat
												// already sits at that X.
												if (validF.Count() > 0)
												{
													// not valid because point is taken
													giveAlertSound = true;
												}
											}
										}
									}
								}
							}
						}
					}
				}

				if (comp2d != null)
				{
					// Everything from here runs for every drop that got this far, flagged ones
					// included, before the deletion below.
					_LastSuccessfullyDroppedComponent = comp2d;
					ParentTab.Colored3D = false;
					_isDropping = false;

					// cap height
					if (comp2d.Family.ToUpper() == "POST INSERTABLE")
                    {
						// A post insert has its cap updated before post heights are recalculated.
						UpdatePostCap(comp2d);
					}

					// reset and calculate where the posts go
					if (comp2d.PostLocations.Count > 0 || comp2d.RVPostLocations.Count > 0)
					{
						// Components with standard or RV post locations have their post heights
						// recalculated after the initial posts added above.
						UpdatePostHeights(this, comp2d, "");
					}

					if (comp2d.Family.ToUpper()== "POST INSERTABLE")
					{
						Action doCleanup = () =>
						{
							DesignTabFunctions.CleanupOrphanPostCaps(ParentTab, true, false, false);
						};
						// The orphan post cap cleanup and the color count update are queued on the
						// tab under a name with the window's FCLimit instead of running
						// immediately.
						ParentTab.QueFunction("CleanupOrphanPostCaps(true, false, false)", doCleanup, ParentTab.MainWindow.FCLimit);
					}
					
					// Pricing is refreshed only while PDU has ShowPricing on.
					if (PDU.Instance.ShowPricing) DesignTabFunctions.RefreshPricing(ParentTab.MainWindow, false);

					Action updateColors = () =>
					{
						DesignTabFunctions.UpdateColorCounts(ParentTab);
						ParentTab.ColorWarning(ParentTab, false, false);
					};
					ParentTab.QueFunction("UpdateColorCounts(ParentTab)", updateColors, ParentTab.MainWindow.FCLimit);

					// add markings
					if (_MainWindow != null)
					{
						if (_MainWindow.ShowSpecialMarkings)
						{
							// Special markings are created only when the main window exists and
							// has ShowSpecialMarkings on.
							DesignTabFunctions.CreateMarkings(ParentTab, comp2d, false);
						}
					}

					// remove invalid drops
					if (giveAlertSound)
						DesignTabFunctions.DeleteComponentByGUID(ParentTab, comp2d.ID, true, true);

					// recolor the viewport
					if (ParentTab.ViewPortPopup)
					{
						// The viewport is recolored again here, after any deletion, so the 3D view
						// matches the final state.
						DesignTabFunctions.RecolorAllUsingScheme(ParentTab, ParentTab.KCD_Data.ColorScheme);
						DesignTabFunctions.ClearAndCreateGroundPlane(ParentTab, ParentTab.GroundPlaneOffset);
					}

					// clear the post color overrides for roofs and canopies
					if ((isDeck && comp2d.SystemType.ToUpper() != "RV5") || (isCar && comp2d.SystemType.ToUpper() != "RV5"))
					{
						// Roofs and canopies outside RV5 whose file is not in RoofsWithPostHoles
						// have color overrides cleared on all their posts and on the posts'
						// dependents.
						if (!PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.RoofsWithPostHoles.Contains(comp2d.FileName))
						{
							var postIds = new List<Guid>();
							var postDependents = DesignTabFunctions.GetAllDependentsForPosts(_parentTab, comp2d, out postIds);
							DesignTabFunctions.ClearPostColorOverride(_parentTab, postIds, postDependents);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The flag is cleared on failure too. Any exception from the drop steps, including
				// the dictionary lookup for posts, is shown only as its message.
				_isDropping = false;
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Sets the first mate point's type to the design's system type unless that type is
		/// DEFAULT, the design is RV5 or ParentTab is null. RH3 is written as R35, RH5 as R5 and
		/// other system types as they are. The loop repeats this once per mate point, and the same
		/// component is returned.
		/// </summary>
		private Component2D CheckMateTypes(Component2D comp2d)
		{
			if(ParentTab != null && ParentTab.KCD_Data.SystemType != "RV5")
			{
				for (int i = 0; i <= comp2d.MatePoints.Count - 1; i++)
				{
					if (comp2d.MatePoints[0].MateType.ToUpper() != "DEFAULT")
					{
						string sysType = ParentTab.KCD_Data.SystemType;

						if (ParentTab.KCD_Data.SystemType == "RH3")
							sysType = "R35";
						else if (ParentTab.KCD_Data.SystemType == "RH5")
							sysType = "R5";
						
						comp2d.MatePoints[0].MateType = sysType;
					}
				}
			}

			return comp2d;
		}
		#endregion
	}
}
