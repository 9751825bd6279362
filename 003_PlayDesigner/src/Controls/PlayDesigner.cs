/*
 * Defines the component event delegates, Win32 imports for monitor and icon lookup, and extension
 * methods that build post part file names from a placed Component2D. Each name method computes a
 * post height from the component's height data, picks an in-ground, surface-mount or
 * Revolution-canopy branch, then formats an "S-10..." name from zero-padded numbers. The two
 * GetPostFileName overloads overwrite the component's ActiveMount when its Family contains
 * "Posts", so calling them changes the component as well as returning a name. An empty string
 * comes back whenever no branch or system case matches.
 */
namespace PlayDesigner.UI
{
    /// <summary>
    /// The four event delegates share one shape: the sender and the Component2D the event is about.
    /// </summary>
    public delegate void ComponentAddedEventHandler(object sender, PlayDesigner.Data_Structures.Component2D component2D);

    public delegate void ComponentDeletedEventHandler(object sender, PlayDesigner.Data_Structures.Component2D component2D);

    public delegate void ComponentModifiedEventHandler(object sender, PlayDesigner.Data_Structures.Component2D component2D);

    public delegate void ComponentSelectedEventHandler(object sender, PlayDesigner.Data_Structures.Component2D component2D);

    internal static class NativeMethods
    {
        /// <summary>
        /// Flags for MonitorFromWindow that choose the monitor returned when the window intersects
        /// none: the primary monitor, or the nearest one.
        /// </summary>
        public const int MONITOR_DEFAULTTOPRIMARY = 0x00000001;

        public const int MONITOR_DEFAULTTONEAREST = 0x00000002;

        /// <summary>
        /// Returns the handle of the monitor that has the largest intersection with the window.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern System.IntPtr MonitorFromWindow(System.IntPtr handle, int flags);

        /// <summary>
        /// The handle of icon nIconIndex in an executable, DLL or icon file; a zero handle when the
        /// file has no icon at that index.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        public static extern System.IntPtr ExtractIcon(System.IntPtr hInst, string lpszExeFileName, int nIconIndex);
    }
}

namespace PlayDesigner.Data_Structures {
	using System.Collections.Generic;
	using PlayDesignerData;

	/// <summary>
	/// The post file names of QuavivanComponents that are worked out from a placed Component2D.
	/// QuavivanComponents lives in the shared library, which cannot see Component2D, so these
	/// are called on it as extension methods: QuavivanComponents.Instance.GetPostFileName(...).
	/// </summary>
	public static class QuavivanComponentsPosts {
		/// <summary>
		/// The post name is chosen by the effective mount. A component listed in
		/// InGroundPostRestricted is always treated as InGround, and otherwise dt_mountingType
		/// applies.
		/// </summary>
		public static string GetPostFileName(this QuavivanComponents quavivanComponents, Component2D DependentComponent, double height, string agerange, string systemType, ActiveMountEnum dt_mountingType) {
			List<string> RVRoofNames = new List<string> { "SHADE CANOPIES - REVOLUTION" };
			ActiveMountEnum mountingType = ActiveMountEnum.Both;
			if (!ComponentDataDictionary.Instance.InGroundPostRestricted.Contains(DependentComponent.FileName))
				mountingType = dt_mountingType;
			else
				mountingType = ActiveMountEnum.InGround;
			
			string returnString = string.Empty;
			// softSandOffset - 15 is used in every name, so the last numeric field is always
			// twelve times the height.
			double softSandOffset = height * 12 + 15;
			double postHeight = 0;
			// The 42 versus 41 offset depends only on the component's own SystemType. A component
			// of system "ALL" whose systemType argument is RV5 still gets the -41 offset here.
			if (DependentComponent.SystemType.ToUpper() == "RV5") {
				postHeight = (height * 12) - 42;
			} else
				postHeight = (height * 12) - 41;
			// This writes to the caller's component. It runs before the branch test, so the test
			// below reads the new ActiveMount.
			if (DependentComponent.Family.Contains("Posts")) {
				DependentComponent.ActiveMount = dt_mountingType;
			}
			
			// The in-ground branch runs for an effective mount of Both, or for InGround when the
			// component allows InGround or Both. Any other combination falls through to the
			// surface-mount test.
			if ((mountingType == ActiveMountEnum.InGround && (DependentComponent.ActiveMount == ActiveMountEnum.InGround || DependentComponent.ActiveMount == ActiveMountEnum.Both)) 
				|| (mountingType == ActiveMountEnum.Both)) {
				if (!RVRoofNames.Contains(DependentComponent.Family.ToUpper())) {
					
					string tempSystem = DependentComponent.SystemType.ToUpper();
					// In this branch the substituted systemType is not upper-cased, so it must
					// already be upper case to match a case label.
					if (DependentComponent.SystemType.ToUpper() == "ALL")
						tempSystem = systemType;
					switch (tempSystem) {
						case "R5":
						case "RH5": {
								// Example: height 8 with system R5 gives postHeight 96 - 41 = 55
								// and a last field of 96, so the name is "S-1008-R5-0-055-096".
								returnString = "S-10" + height.ToString("00") + "-R5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000");
								break;
							}
						case "R35":
						case "RH3": {
								returnString = "S-10" + height.ToString("00") + "-R35-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000");
								break;
							}
						case "RV5": {
								// The RV5 name uses twelve times the height instead of the
								// two-digit height. For height 8 with a component SystemType of
								// RV5, the name is "S-10096-RV5-0-054-096".
								returnString = "S-10" + ((height * 12)).ToString("000") + "-RV5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000");
								break;
							}
					}
				} else {
					// Revolution canopy names come only from DesignHeight. For example,
					// DesignHeight 60 gives "S-10102-RV5-0-060-102_NoCap".
					returnString = @"S-10" + (DependentComponent.DesignHeight + 42).ToString("000") + "-RV5-0-" + DependentComponent.DesignHeight.ToString("000") + "-" + (DependentComponent.DesignHeight + 42).ToString("000") + "_NoCap";
				}
				
			} else if (mountingType == ActiveMountEnum.SurfaceMount || DependentComponent.ActiveMount == ActiveMountEnum.SurfaceMount) {
				// Only the last field uses the reduced height, because postHeight was fixed
				// earlier. For example, height 8 with R5 gives "S-1005-R5-0-055-060-SM". A
				// Revolution canopy family gets no name in this branch.
				height = height - 3;
				softSandOffset = height * 12 + 15;
				if (!RVRoofNames.Contains(DependentComponent.Family.ToUpper())) {
					string tempSystem = DependentComponent.SystemType;
					if (tempSystem.ToUpper() == "ALL") {
						tempSystem = systemType;
					}
					switch (tempSystem.ToUpper()) {
						case "R5":
						case "RH5": {
								returnString = "S-10" + height.ToString("00") + "-R5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000") + "-SM";
								break;
							}
						case "R35":
						case "RH3": {
								returnString = "S-10" + height.ToString("00") + "-R35-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000") + "-SM";
								break;
							}
						case "RV5": {
								returnString = "S-10" + ((height * 12)).ToString("000") + "-RV5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000") + "-SM";
								break;
							}
					}
				}
			}
			// The result is empty when the system matches no case or when neither mount branch
			// applies.
			return returnString;
		}

		
		/// <summary>
		/// This overload skips the InGroundPostRestricted check. It chooses the branch from IG
		/// together with the component's ActiveMount instead of a passed mount mode.
		/// </summary>
		public static string GetPostFileName(this QuavivanComponents quavivanComponents, Component2D DependentComponent, double height, string agerange, string systemType, ActiveMountEnum dt_mountingType, string IG) {
			List<string> RVRoofNames = new List<string> { "SHADE CANOPIES - REVOLUTION" };
			string returnString = string.Empty;
			double softSandOffset = height * 12 + 15;
			double postHeight = 0;
			// Unlike the other overload, this one also applies the RV5 offset when the component's
			// system is "ALL" and systemType is "RV5".
			if (DependentComponent.SystemType.ToUpper() == "RV5" || ((DependentComponent.SystemType.ToUpper() == "ALL") && systemType == "RV5")) {
				postHeight = (height * 12) - 42;
			} else
				postHeight = (height * 12) - 41;
			if (DependentComponent.Family.Contains("Posts")) {
				DependentComponent.ActiveMount = dt_mountingType;
			}
			bool isInGround = false;
			// Only the exact, case-sensitive text "In_Ground" forces the in-ground branch. A null
			// IG leaves the choice to ActiveMount.
			if (IG != null && IG == "In_Ground") isInGround = true;
			if ((isInGround || DependentComponent.ActiveMount == ActiveMountEnum.InGround)
				|| (DependentComponent.ActiveMount == ActiveMountEnum.Both)) {
				if (!RVRoofNames.Contains(DependentComponent.Family.ToUpper())) {
					string tempSystem = DependentComponent.SystemType.ToUpper();
					if (DependentComponent.SystemType.ToUpper() == "ALL")
						tempSystem = systemType;
					switch (tempSystem) {
						case "R5":
						case "RH5": {
								returnString = "S-10" + height.ToString("00") + "-R5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000");
								break;
							}
						case "R35":
						case "RH3": {
								returnString = "S-10" + height.ToString("00") + "-R35-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000");
								break;
							}
						case "RV5": {
								returnString = "S-10" + ((height * 12)).ToString("000") + "-RV5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000");
								break;
							}
					}
				} else {
					returnString = @"S-10" + (DependentComponent.DesignHeight + 42).ToString("000") + "-RV5-0-" + DependentComponent.DesignHeight.ToString("000") + "-" + (DependentComponent.DesignHeight + 42).ToString("000") + "_NoCap";
				}
			} else if (DependentComponent.ActiveMount == ActiveMountEnum.SurfaceMount) {
				// The surface-mount branch is reached only when IG is not "In_Ground" and the
				// ActiveMount is SurfaceMount. As in the other overload, postHeight keeps the
				// unreduced height.
				height = height - 3;
				softSandOffset = height * 12 + 15;
				if (!RVRoofNames.Contains(DependentComponent.Family.ToUpper())) {
					// "ALL" is not replaced by systemType here, so a component of system "ALL"
					// gets an empty surface-mount name.
					switch (DependentComponent.SystemType.ToUpper()) {
						case "R5":
						case "RH5": {
								returnString = "S-10" + height.ToString("00") + "-R5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000") + "-SM";
								break;
							}
						case "R35":
						case "RH3": {
								returnString = "S-10" + height.ToString("00") + "-R35-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000") + "-SM";
								break;
							}
						case "RV5": {
								returnString = "S-10" + ((height * 12)).ToString("000") + "-RV5-0-" + (postHeight).ToString("000") + "-" + (softSandOffset - 15).ToString("000") + "-SM";
								break;
							}
					}
				}

				
			}
			return returnString;
		}


        /// <summary>
        /// Builds Revolution post names from the component's DesignHeight, its Family, and the
        /// offset stored for this post's PostID. The mountingtype text selects in-ground or
        /// surface-mount naming.
        /// </summary>
        public static string GetRVPostFileName(this QuavivanComponents quavivanComponents, Component2D DependentComponent, PostInformation post, string mountingtype) {
            bool dotrace = false;
            string returnString = string.Empty;

            double postHeight = 0;

            // A DesignHeight of zero uses a base of 90 plus this post's own HeightOffset, not an
            // offset looked up in RVPostLocations.
            if (DependentComponent.DesignHeight == 0) {
                postHeight = 90 + post.HeightOffset;
            } else {
                // Roof, canopy and topper families use DesignHeight directly, with no per-post
                // offset.
                if (DependentComponent.Family.ToUpper().Contains("ROOFS") ||
                    DependentComponent.Family.ToUpper().Contains("CANOPIES") ||
                    DependentComponent.Family.ToUpper().Contains("TOPPER")) {


                    postHeight = DependentComponent.DesignHeight;
                } else {
                    double heightOffset = 0;
                    // If several entries share the PostID, the last one wins. With no match, the
                    // offset stays 0.
                    foreach (PostInformation pInfo in DependentComponent.RVPostLocations) {
                        if (pInfo.PostID == post.PostID) {
                            heightOffset = (double)pInfo.HeightOffset;
                        }
                    }
                    // With Increment 15, a DesignHeight of 60 (a multiple of 6) gives 60 + 48 =
                    // 108. A DesignHeight of 63 gives 63 + 51 = 114, both before the offset is
                    // added.
                    if (DependentComponent.Increment == 15) {
                        if (DependentComponent.DesignHeight % 6 == 0) {
                            postHeight = DependentComponent.DesignHeight + 48 + heightOffset;

                        } else {
                            postHeight = DependentComponent.DesignHeight + 51 + heightOffset;
                        }
                    } else {
                        postHeight = DependentComponent.DesignHeight + 48 + heightOffset;
                    }
                }

            }


            // Only the naming is guarded. An exception here, such as a null mountingtype, is
            // swallowed and the empty string is returned, while errors in the height step above
            // still propagate.
            try {
                // The mount text is compared case-insensitively. Any value other than IN_GROUND or
                // SURFACE_MOUNT returns an empty name.
                if (mountingtype.ToUpper() == "IN_GROUND") {
                    // Toppers are not in this test, so they take the non-canopy format even though
                    // their height came straight from DesignHeight.
                    if (DependentComponent.Family.ToUpper().Contains("CANOPIES") ||
                        DependentComponent.Family.ToUpper().Contains("ROOFS")) {
                        if (!DependentComponent.PostCap) {
                            returnString = string.Format("S-10{0}-RV5-0-{1}-{0}_NoCap",
								(postHeight + 42).ToString("000"), postHeight.ToString("000"));
                            if (dotrace) System.Console.WriteLine("Revolution post filename: " + returnString);
                        } else {
                            returnString = string.Format("S-10{0}-RV5-0-{1}-{0}", 
								(postHeight + 42).ToString("000"), postHeight.ToString("000"));
                            if (dotrace) System.Console.WriteLine("Revolution post filename: " + returnString);
                        }
                    } else {
                        // Example: postHeight 108 gives "S-10108-RV5-0-066-108".
                        returnString = string.Format("S-10{0}-RV5-0-{1}-{0}", 
							postHeight.ToString("000"), (postHeight - 42).ToString("000"));
                        if (dotrace) System.Console.WriteLine("Revolution post filename: " + returnString);
                    }

                } else if (mountingtype.ToUpper() == "SURFACE_MOUNT") {
                    
                    // The canopy and roof names match the in-ground ones with "-SM" appended,
                    // including after "_NoCap".
                    if (DependentComponent.Family.ToUpper().Contains("CANOPIES") ||
                        DependentComponent.Family.ToUpper().Contains("ROOFS")) {
                        if (!DependentComponent.PostCap) {
                            returnString = string.Format("S-10{0}-RV5-0-{1}-{0}_NoCap-SM",
								(postHeight + 42).ToString("000"), postHeight.ToString("000"));
                            if (dotrace) System.Console.WriteLine("Revolution post filename: " + returnString);
                        } else {
                            returnString = string.Format("S-10{0}-RV5-0-{1}-{0}-SM",
								(postHeight + 42).ToString("000"), postHeight.ToString("000"));
                            if (dotrace) System.Console.WriteLine("Revolution post filename: " + returnString);
                        }
                    } else {
                        // Example: postHeight 108 gives "S-10072-RV5-0-066-072-SM". A postHeight
                        // under 42 formats as a negative number such as "-005".
                        returnString = string.Format("S-10{0}-RV5-0-{1}-{0}-SM",
							(postHeight - 36).ToString("000"), (postHeight - 42).ToString("000"));
                        if (dotrace) System.Console.WriteLine("Revolution (SM) post filename: " + returnString);
                    }
                }
            } catch { }
            return returnString;
        }
	}
}
