/*
 * Builds catalogue file names for posts and fillers from a system type, a height and a mounting or
 * length choice, and looks up filler heights. There are two independent instances, Instance and
 * Remote, each with its own post dictionaries. The filler methods read
 * FillerManager.Instance.FillerGroupsDictionary, which holds groups keyed by height text, so those
 * groups must be loaded before lookups return anything. The lookups return an empty string or 0
 * when nothing matches.
 */
namespace PlayDesigner.Data_Structures {
	using System.Collections.Generic;
	using System.Linq;
	using PlayDesignerData;
	using PlayDesigner.Data_Structures;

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
		/// SystemType must not be null, because it is upper-cased before the try block. A null
		/// MountingType, or an unknown mounting or system type, gives an empty string.
		/// </summary>
		public string GetPostFileName(string SystemType, double height, string MountingType) {
			List<string> RVRoofNames = new List<string> { "Shade Canopies - Revolution" };
			string returnString = string.Empty;
			// softSandOffset - 15 always equals height × 12. For R5 at height 8 the post height is
			// 96 - 41 = 55, which gives "S-1008-R5-0-055-096".
			double softSandOffset = height * 12 + 15;
			double postHeight = 0;
			if (SystemType.ToUpper() == "RV5") {
				// RV5 subtracts 42 where the other types subtract 41. Its name also puts height ×
				// 12 in place of the two-digit height: at height 8 this gives
				// "S-10096-RV5-0-054-096".
				postHeight = (height * 12) - 42;
			}
			else
				postHeight = (height * 12) - 41;
			try {
				if (MountingType.ToUpper() == "IN_GROUND") {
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
					// postHeight was already worked out from the original height and is not
					// recomputed. For R5 at height 8 the result is "S-1005-R5-0-055-060-SM".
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
		/// The height is looked up as its decimal text, for example 4 as "4". RH5 and RH3 are
		/// mapped to R5 and R35, and any other type passes through unchanged. A filler matches when
		/// its SystemType equals the mapped type, whatever its length, or when it is "Any" with the
		/// same height and the same long flag. The first match wins, and any exception gives an
		/// empty string.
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
		/// "R35" does not end with "R5", so the order of the two checks does not matter. For
		/// example, "X-R35" returns "R35".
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
		/// Scans every group and returns the Height of the first filler whose FileName matches
		/// exactly. An empty name, or a name with no match, gives 0.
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
