using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Speech.Synthesis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace PlayDesigner.UI
{
	/// <summary>
	/// Interaction logic for PanelControl2D.xaml
	/// </summary>
	public partial class PanelControl2D : Canvas
	{
		/// <summary>
		/// This Method will add a standard post if a component has a post location where there is no post currently.
		/// </summary>
		/// <param name="DependentComponent">The component which has a post requirement.</param>
		/// <param name="postInformation">Information about the post location.</param>
		/// <param name="AddCaps">Whether a post cap may be added.</param>
		/// <param name="factorHeightOffset">Whether the post location's height offset is added to the post height.</param>
		public void AddPost(Component2D DependentComponent, PostInformation postInformation, bool AddCaps, bool factorHeightOffset)
		{
			// Posts are placed in the tab's canvas, so nothing happens for a panel that has no
			// ParentTab.
			if(ParentTab != null)
			{
				//Now find its location
				Point postLocation;
				int scale = 0;
				int baseHeight = 0;
				if(DependentComponent.SystemType.ToUpper() == "RV5")
				{
					//If this is a RV5 all three lists should be the same and equal to the REV posts. At least for now.
					if(!DependentComponent.RVPostLocations.Contains(postInformation) || postInformation.HasPost)
					{
						return;
					}
				}
				else if(DependentComponent.SystemType.ToUpper() == "RH5" || DependentComponent.SystemType.ToUpper() == "RH3")
				{
					// For these types a location from either list is accepted, and HasPost is not
					// checked here.
					if(!DependentComponent.RVPostLocations.Contains(postInformation) && !DependentComponent.PostLocations.Contains(postInformation))
					{
						return;
					}
				}
				else
				{
					//Not all post locations are created equal. For lower clearance components for example
					//they can have a post id from a previous component system so lets check to see that
					//that post id is current.
					bool postLocationValid = true;
					try
					{
						// An empty PostID or an ID that no longer resolves to a component in the
						// tab marks the location as not really having a post.
						if(postInformation.PostID != Guid.Empty)
						{
							Component2D existingPost = postInformation.PostID != Guid.Empty ? DesignTabFunctions.GetComponent2DFromID(ParentTab, postInformation.PostID) : null;
							if(existingPost == null)
							{
								postLocationValid = false;
							}
						}
						else
						{
							postLocationValid = false;
						}
					}
					catch(Exception ex)
					{
						// A failed lookup is treated the same as a missing post, so a new post is
						// added rather than the call aborting.
						postLocationValid = false;
					}
					// && binds tighter than ||, so this returns when the location is not listed,
					// or when it already has a post whose ID still resolves. A location that is
					// flagged HasPost but holds a stale or empty PostID falls through and gets a
					// new post.
					if(!DependentComponent.PostLocations.Contains(postInformation) || postInformation.HasPost && postLocationValid)
					{
						return;
					}
				}
				//Translate the post location and 
				postLocation = DependentComponent.TransformToAncestor(this).Transform(postInformation.Position);


				//if we are a roof, we need shorter posts.
				if(DependentComponent.SystemType.ToUpper() == "RV5")
				{
					// Design height is rounded up to whole feet, which is the scale passed to the
					// post file name lookup. Example: a 50 height gives ceil(4.17) = 5, so RV5
					// gets 9, or 5 for a roof or shade.
					baseHeight = (int)Math.Ceiling(DependentComponent.DesignHeight / 12.0);
					scale = (baseHeight + 4);
					if(IsRoofOrShade(DependentComponent.Family))
					{
						scale -= 4;
					}
				}
				else
				{
					// Non-RV5 posts use 7 over the rounded height. Example: 50 gives 5 + 7 = 12,
					// or 8 for a roof or shade.
					baseHeight = (int)Math.Ceiling(DependentComponent.DesignHeight / 12.0);
					scale = (baseHeight + 7);
					if(IsRoofOrShade(DependentComponent.Family))
					{
						scale -= 4;
					}
					else
					{
						if(factorHeightOffset)
						{
							if(DependentComponent.SystemType.ToUpper() == "RV5")
							{
								foreach(PostInformation postI in DependentComponent.RVPostLocations)
								{
									if(postI.PostID == postInformation.PostID)
									{
										scale += postI.HeightOffset;
									}
								}
							}
							else
							{
								// Every listed location sharing this PostID adds its HeightOffset,
								// so duplicate entries add their offsets more than once.
								foreach(PostInformation postI in DependentComponent.PostLocations)
								{
									if(postI.PostID == postInformation.PostID)
									{
										scale += postI.HeightOffset;
									}
								}
							}
						}
					}
				}

				//Get the post file name based on the dependent component.
				string postFileName = QuavivanComponents.Instance.GetPostFileName(DependentComponent, scale, ParentTab.KCD_Data.AgeRange, ParentTab.KCD_Data.SystemType, ParentTab.KCD_Data.ActiveMount);

				//add any custom post here
				if(DependentComponent.SystemType == "RV5" && !ComponentDataDictionary.Instance.ContainsKey(postFileName))
				{
					// The family is registered and shown in the library tree before loading, so
					// the post's file name can be found in ComponentDataDictionary below.
					string presentationID = ComponentDataDictionary.Instance.LoadComponentFamily(postFileName);
					ParentTab.PopulateLibraryTreeItem(presentationID);
				}
				//Load the post
				Component2D post;
				post = PlayDesigner.Utilities.Utilities.LoadComponent2D(postFileName, ParentTab.LibraryPath);
				if(post == null)
				{
					Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", postFileName));

					return;
				}
				//Set this posts position.

				post.Position = postLocation;
				// This high Z index keeps posts drawn above the components they support.
				post.SetValue(Canvas.ZIndexProperty, 1000);

				if(DependentComponent.ColorOverrides.ContainsKey("Posts_"))
				{
					string overRideColor = DependentComponent.ColorOverrides["Posts_"];

					post.ColorOverrides.Add("Posts_", overRideColor);
				}
				// A colour override on the component wins. The per-location colour is only used
				// when no "Posts_" override was copied above.
				if(postInformation.PostOverrideColor != string.Empty && !post.ColorOverrides.ContainsKey("Posts_"))
				{
					if(true)
					{
						post.ColorOverrides.Add("Posts_", postInformation.PostOverrideColor);
					}
				}

				//Set this components layer.  Important for 3D so this gets put on the right deck.



				post.Layer = DependentComponent.Layer;
				// post.FileName must be a key in ComponentDataDictionary, or the indexer fails
				// here.
				post.Revision = ComponentDataDictionary.Instance[post.FileName].Revision;
				// The mount type is taken from the "-SM" marker in the post's file name, not from
				// the component.
				if(post.FileName.Contains("-SM"))
				{
					post.ActiveMount = ActiveMountEnum.Surface_Mount;
				}
				else
				{
					post.ActiveMount = ActiveMountEnum.In_Ground;
				}
				//Find posts on that location.
				List<Component2D> posts = FindStandardPostsAtPoint(postLocation);

				//if we did not find a post we will add the one we made and add the dependant
				//component id to the posts dependat component.
				if(posts.Count == 0)
				{
					// PostID must be set before UpdatePostHeight, which is given this same
					// PostInformation.
					postInformation.PostID = post.ID;
					//add the id of the dependant component to the post's "DependentComponents"
					post.DependentComponents.Add(DependentComponent.ID);
					post.Layer = DependentComponent.Layer;
					// Caps are handled and the post is added to the design only when
					// UpdatePostHeight returns false.
					bool UpdatedHeight = UpdatePostHeight(postInformation, post.SystemType, string.Empty);
					if(!UpdatedHeight)
					{
						if(ComponentDataDictionary.Instance[DependentComponent.FileName].PostCapsRequired
							& AddCaps)
						{
							AddDefaultPostCap(post, "DOME");
						}
						else
						{
							RemovePostCapsFromComponent(DependentComponent);
						}
						InvokeComponentAdded(post);
					}
				}
				else
				{
					//add the id of the new post to the post info structure dependant component.
					postInformation.PostID = posts[0].ID;
					//add the id of the dependant component to the position on the existing post's "DependentComponents"
					posts[0].DependentComponents.Add(DependentComponent.ID);

					bool UpdatedHeight = UpdatePostHeight(postInformation, posts[0].SystemType, string.Empty);
					if(!UpdatedHeight)
					{
						if(ComponentDataDictionary.Instance[DependentComponent.FileName].PostCapsRequired
							& AddCaps)
						{
							AddDefaultPostCap(posts[0], "DOME");
						}
						else
						{
							RemovePostCapsFromComponent(DependentComponent);
						}
					}
				}
			}
		}

		/// <summary>
		/// This Method will add a RV post if a component has a RV post location where there is no post currently.
		/// </summary>
		/// <param name="DependentComponent">The component which has a post requirement.</param>
		/// <param name="RVpostInformation">Information about the post location.</param>
		/// <param name="Refresh">Whether an existing post location is being refreshed.</param>
		public void AddRVPost(Component2D DependentComponent, PostInformation RVpostInformation, bool Refresh)
		{
			if(ParentTab != null)
			{
				//If it is in a Revelation product quit. These do not have posts.
				//Now find its location
				#region Verify and Set Posts
				if(DependentComponent.SystemType.ToUpper() == "R5" || DependentComponent.SystemType.ToUpper() == "R35")
				{
					return;
				}

				if(DependentComponent.SystemType.ToUpper() == "RV5")
				{
					// On a refresh, a location that already has a post is processed again so that
					// its post can be re-linked and re-sized.
					if(Refresh)
					{
						if(!DependentComponent.RVPostLocations.Contains(RVpostInformation))
						{
							return;
						}
					}
					else
					{
						if(!DependentComponent.RVPostLocations.Contains(RVpostInformation) || RVpostInformation.HasPost)
						{
							return;
						}
					}
				}
				else if(DependentComponent.SystemType.ToUpper() == "RH5" || DependentComponent.SystemType.ToUpper() == "RH3")
				{
					// RH5 and RH3 only check that some post location exists. They do not check
					// that this particular location is listed.
					if(DependentComponent.RVPostLocations.Count == 0 && DependentComponent.PostLocations.Count == 0)
					{
						return;
					}
				}
				#endregion
				//Translate the post location and 
				Point postLocation = DependentComponent.TransformToAncestor(this).Transform(RVpostInformation.Position);



				string mType = "In_Ground";

				// "ANY" follows the component's active mount, "NONE" falls back to the tab-wide
				// mounting type, and any other value is used as given.
				if(DependentComponent.MountingType.ToUpper() == "ANY")
				{

					if(DependentComponent.ActiveMount == ActiveMountEnum.In_Ground)
					{
						mType = "In_Ground";
					}
					else if(DependentComponent.ActiveMount == ActiveMountEnum.Surface_Mount)
					{
						mType = "Surface_Mount";
					}
				}
				else if(DependentComponent.MountingType.ToUpper() == "NONE")
				{
					mType = ParentTab.KCD_Data.MountingType;
				}
				else mType = DependentComponent.MountingType;

				//Get the post file name based on the dependent component.
				string postFileName = QuavivanComponents.Instance.GetRVPostFileName(DependentComponent, RVpostInformation, mType);

				//probably a part from a  different library
				if(!ComponentDataDictionary.Instance.ContainsKey(postFileName))
				{
					// The post may belong to a family that is not loaded yet. It is registered
					// before LoadComponent2D and the Revision lookup.
					string presentationID = ComponentDataDictionary.Instance.LoadComponentFamily(postFileName);
					ParentTab.PopulateLibraryTreeItem(presentationID);
				}

				//Load the post
				Component2D post;
				post = PlayDesigner.Utilities.Utilities.LoadComponent2D(postFileName, ParentTab.LibraryPath);
				if(post == null)
				{
					Errors.Instance.AddError(String.Format("Revolution component {0} failed to load.  Please update your PlayDesigner Library.", postFileName));
					return;
				}
				//Set this posts position.

				post.Position = postLocation;
				post.SetValue(Canvas.ZIndexProperty, 1000);
				//Set this components layer.  Important for 3D so this gets put on the right deck.
				post.Layer = DependentComponent.Layer;
				post.Revision = ComponentDataDictionary.Instance[post.FileName].Revision;
				post.DesignTab = ParentTab;
				if(post.FileName.Contains("-SM"))
				{
					post.ActiveMount = ActiveMountEnum.Surface_Mount;
				}
				else
				{
					post.ActiveMount = ActiveMountEnum.In_Ground;
				}
				//Find posts on that location.
				List<Component2D> posts = FindRVPostsAtPoint(postLocation);
				//if we did not find a post we will add the one we made and add the dependant
				//component id to the posts dependat component.
				if(posts.Count == 0)
				{
					RVpostInformation.PostID = post.ID;
					//add the id of the dependant component to the post's "DependentComponents"
					post.DependentComponents.Add(DependentComponent.ID);
					post.Layer = DependentComponent.Layer;
					// A newly created post is sized as RV5. A shared post is sized with its own
					// system type.
					UpdatePostHeight(RVpostInformation, "RV5", string.Empty);
					InvokeComponentAdded(post);
				}
				else
				{
					//add the id of the new post to the post info structure dependant component.
					RVpostInformation.PostID = posts[0].ID;
					//add the id of the dependant component to the position on the existing post's "DependentComponents"
					posts[0].DependentComponents.Add(DependentComponent.ID);

					UpdatePostHeight(RVpostInformation, posts[0].SystemType, string.Empty);
				}
			}
		}

		/// <summary>
		/// Adds the requested post cap to a clearance post if one is needed.
		/// </summary>
		/// <param name="post"></param>
		/// <param name="capType"></param>
		private Component2D AddDefaultPostCap(Component2D post, string capType)
		{
			// RV5 posts never get a cap from this method, and the result is null.
			if(post.SystemType != "RV5")
			{
				string capName = string.Empty;

				//If post cap in use remove it.
				if(post.AccessoryLocations.Count > 0)
				{
					//Remove and delete existing post cap
					Component2D comp = DesignTabFunctions.GetComponent2DFromID(ParentTab, post.AccessoryLocations[0].AccessoryID);
					// Only the first accessory slot is treated as the cap. If its ID no longer
					// resolves, the method returns null and leaves the slot as it is.
					if(comp != null)
					{
						post.AccessoryLocations.RemoveAt(0);
						DesignTabFunctions.DeleteComponentByGUID(ParentTab, comp.ID, false, false);
					}
					else
					{
						return null;
					}
				}
				// The cap name depends on the tab's system type, not the post's. R5 and RH5 share
				// the R5 caps, and R35 and RH3 share the R35 caps.
				if(ParentTab.KCD_Data.SystemType.ToUpper() == "R5" || ParentTab.KCD_Data.SystemType.ToUpper() == "RH5")
				{
					if(capType.ToUpper() == "DOME") capName = "DomeCap-R5";
					if(capType.ToUpper() == "FLAT") capName = "FlatCap-R5";
				}
				if(ParentTab.KCD_Data.SystemType.ToUpper() == "R35" || ParentTab.KCD_Data.SystemType.ToUpper() == "RH3")
				{
					if(capType.ToUpper() == "DOME") capName = "DomeCap-R35";
					if(capType.ToUpper() == "FLAT") capName = "FlatCap-R35";
				}

				try
				{
					//Load the cap and position it
					Component2D newCap = PlayDesigner.Utilities.Utilities.LoadComponent2D(capName, ParentTab.LibraryPath);
					newCap.Position = post.Position;
					newCap.Layer = post.Layer;
					// The cap sits at the full post height that is read from the post's file name.
					newCap.DesignHeight = PlayDesigner.Utilities.Utilities.GetPostHeightfromFilename(post.FileName, false);
					newCap.Revision = ComponentDataDictionary.Instance[newCap.FileName].Revision;
					newCap.DesignTab = ParentTab;
					if(post.ColorOverrides.Count > 0 && !newCap.ColorOverrides.ContainsKey("Posts_"))
					{
						// The cap takes the post's colour overrides only when the cap has no
						// "Posts_" override of its own.
						newCap.ColorOverrides = post.ColorOverrides;
					}
					DesignTabFunctions.AddComponent(ParentTab, newCap);

					//Add the cap id to the post
					AccessoryInformation ai = new AccessoryInformation();
					ai.AccessoryID = newCap.ID;
					// The cap is linked to the post through AccessoryLocations, so a later call
					// can find and replace it.
					post.AccessoryLocations.Add(ai);
					return newCap;
				}
				catch
				{
					Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", capName));
					return null;

				}
			}
			else return null;
		}

		/// <summary>
		/// Adds the requested post cap to a clearance post if one is needed.
		/// </summary>
		/// <param name="post"></param>
		/// <param name="capType"></param>
		private void AddCutPostCap(Component2D post, string capType)
		{
			string capName = string.Empty;
			//If post cap in use remove it.
			if(post.AccessoryLocations.Count > 0)
			{
				//Remove and delete existing post cap
				Component2D comp = DesignTabFunctions.GetComponent2DFromID(ParentTab, post.AccessoryLocations[0].AccessoryID);
				post.AccessoryLocations.RemoveAt(0);
				if(comp != null) DesignTabFunctions.DeleteComponentByGUID(ParentTab, comp.ID, false, false);
			}
			if(ParentTab.KCD_Data.SystemType.ToUpper() == "R5" || ParentTab.KCD_Data.SystemType.ToUpper() == "RH5")
			{
				if(capType.ToUpper() == "DOME") capName = "DomeCap-R5";
				if(capType.ToUpper() == "FLAT") capName = "FlatCap-R5";
			}
			if(ParentTab.KCD_Data.SystemType.ToUpper() == "R35" || ParentTab.KCD_Data.SystemType.ToUpper() == "RH3")
			{
				if(capType.ToUpper() == "DOME") capName = "DomeCap-R35";
				if(capType.ToUpper() == "FLAT") capName = "FlatCap-R35";
			}

			try
			{
				//Load the cap and position it
				Component2D newCap = PlayDesigner.Utilities.Utilities.LoadComponent2D(capName, ParentTab.LibraryPath);
				newCap.Position = post.Position;
				newCap.Layer = post.Layer;
				// A cut cap sits 2 below the height in the post's file name, unlike the default
				// cap, which sits at that height.
				newCap.DesignHeight = PlayDesigner.Utilities.Utilities.GetPostHeightfromFilename(post.FileName, false) - 2;
				newCap.Revision = ComponentDataDictionary.Instance[newCap.FileName].Revision;
				if(post.ColorOverrides.ContainsKey("Posts_")) newCap.ColorOverrides = post.ColorOverrides;
				newCap.DesignTab = ParentTab;

				DesignTabFunctions.AddComponent(ParentTab, newCap);

				//Add the cap id to the post
				AccessoryInformation ai = new AccessoryInformation();
				ai.AccessoryID = newCap.ID;
				post.AccessoryLocations.Add(ai);
			}
			catch
			{
				Errors.Instance.AddError(String.Format("Component {0} failed to load.  Please update your PlayDesigner Library.", capName));

			}
		}

		/// <summary>
		/// Tests a series of mating points on two components to see if they can actually mate and if their height difference
		/// is below the threshold of this mating.
		/// </summary>
		/// <param name="comp1">The component being tested</param>
		/// <param name="comp2">The component that is being tested relative to</param>
		/// <param name="MatedPointList">The mate points whose height difference is within the mating threshold.</param>
		/// <param name="HighPointList">The mate points whose height difference exceeds the mating threshold.</param>
		/// <returns>The first mated point, or (0, 0) if none was found.</returns>
		private Point TestVariableMatePointHeights(Component2D comp1, Component2D comp2, out Dictionary<string, Point> MatedPointList, out Dictionary<string, Point> HighPointList)
		{

			Dictionary<string, Point> matePointList = new Dictionary<string, Point>();
			Dictionary<string, Point> higherPointList = new Dictionary<string, Point>();

			//Check all of the points to find the lowest point.
			foreach(MatePoint comp1PointF in comp1.MatePoints)
			{
				foreach(MatePoint comp2PointF in comp2.MatePoints)
				{

					// Both points are mapped into this panel and rounded to 5 decimals, so float
					// noise does not split matches. Points within 0.5 on both X and Y count as the
					// same spot.
					Point comp1p = comp1.TranslatePoint(comp1PointF.Point, this);
					comp1p.X = Math.Round(comp1p.X, 5);
					comp1p.Y = Math.Round(comp1p.Y, 5);
					Point comp2p = comp2.TranslatePoint(comp2PointF.Point, this);
					comp2p.X = Math.Round(comp2p.X, 5);
					comp2p.Y = Math.Round(comp2p.Y, 5);
					double threshold = 0.5;
					if(AreNumbersClose(comp1p.X, comp2p.X, threshold) && AreNumbersClose(comp1p.Y, comp2p.Y, threshold))
					{
						// The absolute difference of the total heights is compared against the
						// allowed mating step for comp2's family. Example: 48 + 0 against 52 + 0
						// gives 4, which mates if MatesWith allows 6 or more.
						double higherPoint = Math.Abs((comp1.DesignHeight + comp1PointF.Height) - (comp2.DesignHeight + comp2PointF.Height));
						// MatesWith must contain comp2.Family, or the indexer throws.
						if(comp1.MatesWith[comp2.Family].Value >= higherPoint)
						{
							// The key joins the point and the height difference. Add throws if the
							// same point and difference occur twice.
							matePointList.Add(comp1p + "|" + higherPoint, comp1p);
						}
						else if(comp1.MatesWith[comp2.Family].Value < higherPoint)
						{
							higherPointList.Add(comp1p + "|" + higherPoint, comp1p);
						}
					}
					// This check runs inside the inner loop, so the method returns as soon as one
					// mated point exists. High points after that are not collected.
					if(matePointList.Count > 0)
					{
						//gather up the points
						{
							MatedPointList = matePointList;
							HighPointList = higherPointList;
							return matePointList.First().Value;
						}
					}
				}
			}
			MatedPointList = matePointList;
			HighPointList = higherPointList;
			return new Point(0, 0);
		}


		private List<string> TestComponentIntersection(Component2D comp1, Component2D comp2)
		{
			List<string> zoneIntersections = new List<string>();
			bool clearanceFire = true;
			// Pairs involving a roof or canopy, or two Revolution components, produce no zone
			// warnings.
			if((comp1.Family.ToUpper().Contains("ROOFS") ||
				comp1.Family.ToUpper().Contains("CANOPIES")) ||
				(comp2.Family.ToUpper().Contains("ROOFS") ||
				comp2.Family.ToUpper().Contains("CANOPIES")) ||
				(comp1.Family.ToUpper().Contains("REVOLUTION") &&
				comp2.Family.ToUpper().Contains("REVOLUTION"))
				)
			{
				clearanceFire = false;
			}
			if(clearanceFire)
			{

				Path comp1Outline = comp1.ComponentOutline;
				Path comp1ClearanceZone = comp1.ZoneOutline(Component2D.Zone.CLEARANCEZONE);
				Path comp1SlideZone = comp1.ZoneOutline(Component2D.Zone.SLIDEZONE);
				Path comp1SwingZone = comp1.ZoneOutline(Component2D.Zone.SWINGZONE);


				// comp2Outline holds comp2's clearance zone, not its body outline, which matches
				// the "Clearance Zone" wording of the messages.
				Path comp2Outline = comp2.ZoneOutline(Component2D.Zone.CLEARANCEZONE);
				Path comp2SlideZone = comp2.ZoneOutline(Component2D.Zone.SLIDEZONE);
				Path comp2SwingZone = comp2.ZoneOutline(Component2D.Zone.SWINGZONE);


				Path pathClearance = new Path();
				try
				{

					pathClearance.Data = new RectangleGeometry(new Rect(comp1Outline.Data.Bounds.TopLeft, comp1Outline.Data.Bounds.BottomRight));
				}
				catch { }


				Path pathSlide = new Path();
				try
				{
					if(comp2Outline != null)
					{
						pathSlide.Data = new RectangleGeometry(new Rect(comp2Outline.Data.Bounds.TopLeft, comp2Outline.Data.Bounds.BottomRight));
					}
				}
				catch { }



				try
				{
					if(TestPathIntersection(comp1Outline, comp2Outline))
					{
						zoneIntersections.Add(string.Format("[CAUTION] The |{0}| is intersecting the Clearance Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}
					if(TestPathIntersection(comp1Outline, comp2SlideZone))
					{
						zoneIntersections.Add(string.Format("[WARNING] The |{0}| is intersecting the Slide Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}
					if(TestPathIntersection(comp1Outline, comp2SwingZone))
					{
						if(!comp1.Family.ToUpper().Contains("SWING"))
						{
							zoneIntersections.Add(string.Format("[WARNING] The |{0}| is intersecting the Swing Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
						}
					}
					// If comp1's body already hits one of comp2's zones, only those warnings are
					// returned and the zone-to-zone checks are skipped.
					if(zoneIntersections.Count > 0) return zoneIntersections;

					if(TestPathIntersection(comp1ClearanceZone, comp2Outline))
					{
						zoneIntersections.Add(string.Format("[CAUTION] The Clearance Zone of the |{0}| is intersecting the Clearance Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}
					if(TestPathIntersection(comp1ClearanceZone, comp2SlideZone))
					{
						zoneIntersections.Add(string.Format("[CAUTION] The Clearance Zone of the |{0}| is intersecting the Slide Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}
					if(TestPathIntersection(comp1ClearanceZone, comp2SwingZone))
					{
						zoneIntersections.Add(string.Format("[CAUTION] The Clearance Zone of the |{0}| is intersecting Swing Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}

					if(TestPathIntersection(comp1SlideZone, comp2Outline))
					{
						zoneIntersections.Add(string.Format("[CAUTION] The Slide Zone of the |{0}| is intersecting the Clearance Zone of the {1}.", comp1.ComponentName, comp2.ComponentName));
					}
					if(TestPathIntersection(comp1SlideZone, comp2SlideZone))
					{
						// The signed rotation difference must exceed 5 degrees. Overlapping slide
						// zones with nearly the same rotation, or with comp2 rotated further,
						// raise no warning.
						if(comp1.Rotation - comp2.Rotation > 5)
						{
							zoneIntersections.Add(string.Format("[WARNING] The Slide Zone of the |{0}| is intersecting the Slide Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
						}
					}
					if(TestPathIntersection(comp1SlideZone, comp2SwingZone))
					{
						zoneIntersections.Add(string.Format("[WARNING] The Slide Zone of the |{0}| is intersecting Swing Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}

					if(TestPathIntersection(comp1SwingZone, comp2Outline))
					{
						zoneIntersections.Add(string.Format("[CAUTION] The Swing Zone of the |{0}| is intersecting the Clearance Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}
					if(TestPathIntersection(comp1SwingZone, comp2SlideZone))
					{
						zoneIntersections.Add(string.Format("[WARNING] The Swing Zone of the |{0}| is intersecting the Slide Zone of the |{1}|.", comp1.ComponentName, comp2.ComponentName));
					}
				}
				catch { }
			}
			return zoneIntersections;
		}

		private bool TestPathIntersection(Path pathOne, Path pathTwo)
		{
			if(pathOne == null || pathTwo == null) return false;
			if(pathOne.Data == null || pathTwo.Data == null) return false;
			// The cheap bounding-box test runs first, and the exact geometry test runs only when
			// the boxes overlap.
			Rect a = new Rect(pathOne.Data.Bounds.TopLeft, pathOne.Data.Bounds.BottomRight);
			Rect b = new Rect(pathTwo.Data.Bounds.TopLeft, pathTwo.Data.Bounds.BottomRight);
			if(Rect.Intersect(a, b) != Rect.Empty)
			{

				try
				{
					// Outlining with a 1-unit stroke turns the shapes into fillable areas, so
					// shapes that only share an edge still count as intersecting.
					PathGeometry gOne = pathOne.Data.GetOutlinedPathGeometry(1, ToleranceType.Absolute);
					PathGeometry gTwo = pathTwo.Data.GetOutlinedPathGeometry(1, ToleranceType.Absolute);


					// Any result above Empty, meaning intersecting, containing or fully inside,
					// counts as overlap.
					return gOne.FillContainsWithDetail(gTwo).CompareTo(IntersectionDetail.Empty) > 0;
				}
				catch { }
				// If the exact test throws, overlapping bounding boxes are reported as an
				// intersection.
				return true;
			}
			return false;
		}
	}
}
