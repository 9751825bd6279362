namespace PlayDesigner.Data_Structures {
	using System.Collections.Generic;
	using System.Linq;
	using PlayDesignerData;
	using PlayDesigner.Data_Structures;

	/// <summary>
	/// Builds post and filler file names. The private constructor means only the two shared
	/// instances, Instance and Remote, ever exist, and each has its own post dictionaries.
	/// </summary>
	public class QuavivanComponents {

		private static readonly QuavivanComponents _Instance = new QuavivanComponents();
		public static QuavivanComponents Instance { get { return _Instance; } }

		private static readonly QuavivanComponents _Remote = new QuavivanComponents();
		public static QuavivanComponents Remote { get { return _Remote; } }



		Dictionary<string, int> _r5Posts = new Dictionary<string, int>();
		public Dictionary<string, int> R5Posts {
			get { return this._r5Posts; }
			set { this._r5Posts = value; }
		}

		Dictionary<string, int> _r35Posts = new Dictionary<string, int>();
		public Dictionary<string, int> R35Posts {
			get { return this._r35Posts; }
			set { this._r35Posts = value; }
		}

		Dictionary<string, int> _rvPosts = new Dictionary<string, int>();
		public Dictionary<string, int> RVPosts { 
			get { return _rvPosts; }
			set { _rvPosts = value; }
		} 



		private QuavivanComponents() {
			
		}

		/// <summary>
		/// Height is in feet. The name is "S-10", then the height, the system, the post height and
		/// the height in inches. For R5 at 8 ft in ground: "S-1008-R5-0-055-096". An unmatched
		/// system or mounting type returns an empty string. A null SystemType throws here because
		/// it is read before the try.
		/// </summary>
		public string GetPostFileName(string SystemType, double height, string MountingType) {
			List<string> RVRoofNames = new List<string> { "Shade Canopies - Revolution" };
			string returnString = string.Empty;
			// Only softSandOffset - 15 is ever used, so the last segment is always height * 12.
			double softSandOffset = height * 12 + 15;
			double postHeight = 0;
			// RV5 posts subtract 42 and all others subtract 41. For 8 ft that gives 54 for RV5 and
			// 55 for the rest.
			if (SystemType.ToUpper() == "RV5") {
				postHeight = (height * 12) - 42;
			}
			else
				postHeight = (height * 12) - 41;
			try {
				if (MountingType.ToUpper() == "IN_GROUND") {
					// RH5 shares the R5 name and RH3 shares the R35 name. RV5 writes the height in
					// inches, for example "S-10096-RV5-0-054-096" at 8 ft.
					switch (SystemType.ToUpper()) {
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
				}
				else if (MountingType.ToUpper() == "SURFACE_MOUNT") {
					// Surface mount takes 3 ft off the first and last segments only. postHeight
					// was already worked out from the original height. For R5 at 8 ft:
					// "S-1005-R5-0-055-060-SM".
					height = height - 3;
					softSandOffset = height * 12 + 15;
					switch (SystemType.ToUpper()) {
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
			catch {
			}
			return returnString;
		}



		
		/// <summary>
		/// Components listed in InGroundPostRestricted are always named as in-ground, whatever
		/// dt_mountingType says.
		/// </summary>
		public string GetPostFileName(Component2D DependentComponent, double height, string agerange, string systemType, ActiveMountEnum dt_mountingType) {
			List<string> RVRoofNames = new List<string> { "SHADE CANOPIES - REVOLUTION" };
			ActiveMountEnum mountingType = ActiveMountEnum.Both;
			if (!ComponentDataDictionary.Instance.InGroundPostRestricted.Contains(DependentComponent.FileName))
				mountingType = dt_mountingType;
			else
				mountingType = ActiveMountEnum.InGround;
			
			string returnString = string.Empty;
			double softSandOffset = height * 12 + 15;
			double postHeight = 0;
			// Only the component's own SystemType picks the 42 offset. An "ALL" component that
			// resolves to RV5 below still uses 41.
			if (DependentComponent.SystemType.ToUpper() == "RV5") {
				postHeight = (height * 12) - 42;
			} else
				postHeight = (height * 12) - 41;
			// This overwrites ActiveMount on the caller's component, and it happens before the
			// mount test below reads it.
			if (DependentComponent.Family.Contains("Posts")) {
				DependentComponent.ActiveMount = dt_mountingType;
			}
			
			// In-ground naming applies when the resolved mount is Both, or InGround on a component
			// that is InGround or Both. Otherwise the surface-mount branch runs, and if that fails
			// too the result is an empty string.
			if ((mountingType == ActiveMountEnum.InGround && (DependentComponent.ActiveMount == ActiveMountEnum.InGround || DependentComponent.ActiveMount == ActiveMountEnum.Both)) 
				|| (mountingType == ActiveMountEnum.Both)) {
				// Family is upper-cased before the lookup, so RVRoofNames entries must be upper
				// case.
				if (!RVRoofNames.Contains(DependentComponent.Family.ToUpper())) {
					
					string tempSystem = DependentComponent.SystemType.ToUpper();
					// "ALL" falls back to the caller's systemType. That value is not upper-cased
					// here, so it must already be upper case to match a case.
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
					// Revolution canopies ignore height and use DesignHeight in inches.
					// DesignHeight 90 gives "S-10132-RV5-0-090-132_NoCap".
					returnString = @"S-10" + (DependentComponent.DesignHeight + 42).ToString("000") + "-RV5-0-" + DependentComponent.DesignHeight.ToString("000") + "-" + (DependentComponent.DesignHeight + 42).ToString("000") + "_NoCap";
				}
				
			} else if (mountingType == ActiveMountEnum.SurfaceMount || DependentComponent.ActiveMount == ActiveMountEnum.SurfaceMount) {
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
			return returnString;
		}

		
		/// <summary>
		/// The IG argument forces in-ground naming only on an exact, case-sensitive "In_Ground".
		/// This overload skips the InGroundPostRestricted check.
		/// </summary>
		public string GetPostFileName(Component2D DependentComponent, double height, string agerange, string systemType, ActiveMountEnum dt_mountingType, string IG) {
			List<string> RVRoofNames = new List<string> { "SHADE CANOPIES - REVOLUTION" };
			string returnString = string.Empty;
			double softSandOffset = height * 12 + 15;
			double postHeight = 0;
			// Here an "ALL" component resolved to RV5 also takes the 42 offset, but only when
			// systemType is exactly "RV5".
			if (DependentComponent.SystemType.ToUpper() == "RV5" || ((DependentComponent.SystemType.ToUpper() == "ALL") && systemType == "RV5")) {
				postHeight = (height * 12) - 42;
			} else
				postHeight = (height * 12) - 41;
			if (DependentComponent.Family.Contains("Posts")) {
				DependentComponent.ActiveMount = dt_mountingType;
			}
			bool isInGround = false;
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
				height = height - 3;
				softSandOffset = height * 12 + 15;
				if (!RVRoofNames.Contains(DependentComponent.Family.ToUpper())) {
					// This switch reads the component's own SystemType, so an "ALL" component gets
					// an empty string when surface mounted.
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
        /// Heights here are in inches. DesignHeight 0 gives 90 plus the post's own HeightOffset.
        /// Roofs, canopies and toppers use DesignHeight directly.
        /// </summary>
        public string GetRVPostFileName(Component2D DependentComponent, PostInformation post, string mountingtype) {
            // Set this to true to write each built name to the console.
            bool dotrace = false;
            string returnString = string.Empty;

            double postHeight = 0;

            if (DependentComponent.DesignHeight == 0) {
                postHeight = 90 + post.HeightOffset;
            } else {
                if (DependentComponent.Family.ToUpper().Contains("ROOFS") ||
                    DependentComponent.Family.ToUpper().Contains("CANOPIES") ||
                    DependentComponent.Family.ToUpper().Contains("TOPPER")) {


                    postHeight = DependentComponent.DesignHeight;
                } else {
                    double heightOffset = 0;
                    // If several entries share the PostID, the last match wins. With no match the
                    // offset is 0.
                    foreach (PostInformation pInfo in DependentComponent.RVPostLocations) {
                        if (pInfo.PostID == post.PostID) {
                            heightOffset = (double)pInfo.HeightOffset;
                        }
                    }
                    // With Increment 15, a DesignHeight that is not a multiple of 6 gets 51
                    // instead of 48. For example, 60 gives 108 and 75 gives 126.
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


            try {
                if (mountingtype.ToUpper() == "IN_GROUND") {
                    // Toppers used DesignHeight above, but they fall into the non-roof format
                    // here. A roof at 90 gives "S-10132-RV5-0-090-132", plus "_NoCap" when PostCap
                    // is false.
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
                        // The first and last segments are postHeight and the middle is postHeight
                        // - 42. For 138: "S-10138-RV5-0-096-138".
                        returnString = string.Format("S-10{0}-RV5-0-{1}-{0}", 
							postHeight.ToString("000"), (postHeight - 42).ToString("000"));
                        if (dotrace) System.Console.WriteLine("Revolution post filename: " + returnString);
                    }

                } else if (mountingtype.ToUpper() == "SURFACE_MOUNT") {
                    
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
                        // The first and last segments are postHeight - 36 and the middle is
                        // postHeight - 42. For 138: "S-10102-RV5-0-096-102-SM".
                        returnString = string.Format("S-10{0}-RV5-0-{1}-{0}-SM",
							(postHeight - 36).ToString("000"), (postHeight - 42).ToString("000"));
                        if (dotrace) System.Console.WriteLine("Revolution (SM) post filename: " + returnString);
                    }
                }
            } catch { }
            return returnString;
        }


		/// <summary>
		/// The height, as a string, is the group key, and a missing key returns an empty string.
		/// RH5 and RH3 map to R5 and R35. Any other value is compared exactly as given.
		/// </summary>
		public string GetFillerFileName(string systemType, int height, bool longLength) {
			string returnString = string.Empty;
			string index;
			IEnumerable<FillerType> tempFiller;
			try {
				index = height.ToString();


				if (FillerManager.Instance.FillerGroupsDictionary.ContainsKey(index)) {
					switch (systemType.ToUpper()) {
						case "R5":
						case "RH5": {
								systemType = "R5"; 
								break;
							}
						case "R35":
						case "RH3": {
								systemType = "R35"; 
								break;
							}
						case "RV5": {
								break;
							}
					}
					
					// A filler matching the system is accepted without checking height or length.
					// "Any" fillers need an exact height and length match. The first match in
					// dictionary order is returned.
					tempFiller = from k in FillerManager.Instance.FillerGroupsDictionary[index].Values
								 where k.SystemType == systemType || (k.SystemType == "Any" && k.Height == height && k.Long == longLength)
								 select k;
					if (tempFiller.Count() > 0)
						returnString = tempFiller.First().FileName;
				}
			}
			catch {
			}
			return returnString;
		}

		/// <summary>
		/// This is a case-sensitive suffix test. "R35" does not end with "R5", so the two never
		/// collide.
		/// </summary>
		public string GetSystemTypeFromFillerName(string filler) {
			if(filler == null)
				return string.Empty;
			else if (filler.EndsWith("R5"))
				return "R5";
			else if (filler.EndsWith("R35"))
				return "R35";
			else
				return string.Empty;
		}

		/// <summary>
		/// Searches every group and returns the first filler whose FileName matches. Returns 0 when
		/// there is no match or the name is empty.
		/// </summary>
		public double GetFillerHeight(string fileName) {
			double returnHeight = 0.0;
			if(fileName == string.Empty)
				return 0;
			
			Dictionary<string, FillerType> temp = new Dictionary<string,FillerType>();
			foreach(Dictionary<string, FillerType> tDict in FillerManager.Instance.FillerGroupsDictionary.Values)
			{
				foreach(KeyValuePair<string, FillerType> kvp in tDict)
				{
					if(kvp.Value.FileName == fileName)
						return kvp.Value.Height;
				}
			}
			return returnHeight;
		}
	}
}
