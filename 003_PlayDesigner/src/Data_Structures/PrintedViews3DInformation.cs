/*
 * Keeps one shared set of print settings for 3D views: the list of views to print, a paper size
 * name that starts as "Letter", and an integer render quality that starts at 1. The private
 * constructor means all callers use Instance. The setters store values without checking them.
 */
namespace PlayDesigner.Data_Structures
{
    using System.Collections.Generic;

    public class PrintedViews3DInformation {
		//SINGLETON
		private static readonly PrintedViews3DInformation _Instance = new PrintedViews3DInformation();
		public static PrintedViews3DInformation Instance { get { return _Instance; } }

		List<PrintedView3DInformation> _views = new List<PrintedView3DInformation>();
		public List<PrintedView3DInformation> Views {
			get { return _views; }
			set { _views = value; }
		}

		string _paperSize = "Letter";
		public string PaperSize {
			get {
				return _paperSize;
			}
			set {
				_paperSize = value;
			}
		}

		int _RenderQuality = 1;
		public int RenderQuality {
			get { return _RenderQuality; }
			set {
				_RenderQuality = value;
			}
		}


		private PrintedViews3DInformation() { 
			
		}
    }
}
