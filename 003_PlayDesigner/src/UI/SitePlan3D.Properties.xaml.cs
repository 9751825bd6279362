using AS3;
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using PlayDesigner.UI;
using PlayDesignerData;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using GraphicsHelper;
using MathHelper;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;
using WindowsDoubleType = System.Windows.Size;
using PlayDesigner.Data_Structures;
using Int64 = System.Int64;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using DataTable = System.Data.DataTable;

namespace PlayDesigner.UI
{
	public partial class SitePlan3D : Window, INotifyPropertyChanged
	{
		#region Properties

		/// <summary>
		/// Used for certain functionality (i.e. printing) to determine when actually generating a site plan for output
		/// </summary>
		public bool OutputMode { get { return _OutputMode; } set { _OutputMode = value; } }

		/// <summary>
		/// If user has the right to move structures on the loaded site
		/// </summary>
		public bool CanMoveStructure { get { return _CanMoveStructure; } set { _CanMoveStructure = value; } }

		/// <summary>
		/// Used for PDF output, adjusts drawing code if true.
		/// </summary>
		public bool IsOutputDocument { get { return _IsOutputDocument; } set { _IsOutputDocument = value; } }

		//Underlay Anchor Points
		public System.Windows.Point TL { get { return _TL; } set { _TL = value; } }
		/// <summary>
		/// System.Windows.Point is a struct, so these getters return copies and TR.X cannot be
		/// assigned through the property. Assign a whole new Point instead. Each corner is stored
		/// on its own, and setting one never adjusts the others, so nothing here keeps the four
		/// corners rectangular.
		/// </summary>
		public System.Windows.Point TR { get { return _TR; } set { _TR = value; } }
		public System.Windows.Point BL { get { return _BL; } set { _BL = value; } }
		public System.Windows.Point BR { get { return _BR; } set { _BR = value; } }

		/// <summary>
		/// The ratio of real to canvas distance
		/// </summary>
		public double ZoomFactor { get; set; } = 1.0;
		/// <summary>
		/// The value of the slider, must be a nonzero, positive integer
		/// </summary>
		public double CurrentZoomFactor { get; private set; } = 1.0;
		/// <summary>
		/// The largest value of the zoom slider, used to increase vector length while keeping uniform size
		/// </summary>
		public double MaxZoomFactor { get { return _maxZoomFactor; } }
		/// <summary>
		/// The minimum zoom value
		/// </summary>
		public double MinZoomFactor { get { return _minZoomFactor; } }

		/// <summary>
		/// Whether or not the view should reset to the extent of the underlay
		/// </summary>
		public bool ZoomToUnderlay { get { return _ZoomToUnderlay; } set { _ZoomToUnderlay = value; } }

		/// <summary>
		/// The size of most of the text in the March Out Table
		/// </summary>
		public double MOT_FontSize { get { return _MOT_FontSize; } set { _MOT_FontSize = value; } }

		/// <summary>
		/// The size of the text in the bottom label of March Out Table
		/// </summary>
		public double MOT_LabelFontSize { get { return _MOT_LabelFontSize; } set { _MOT_LabelFontSize = value; } }

		/// <summary>
		/// The number of columns in the March Out Table
		/// </summary>
		public int MOT_Columns { get { return _MOT_Columns; } set { _MOT_Columns = value; } }

		/// <summary>
		/// The Number of Rows for the March Out Table
		/// </summary>
		public int MOT_Rows { get { return _MOT_Rows; } set { _MOT_Rows = value; } }

		/// <summary>
		/// The margin between the entire March Out Table and the surrounding rectangle.
		/// </summary>
		public Thickness MOT_Margin { get { return _MOT_Margin; } set { _MOT_Margin = value; } }

		/// <summary>
		/// The margin between the entire Material List Table and the surrounding rectangle.
		/// </summary>
		public Thickness MLT_Margin { get { return _MLT_Margin; } set { _MLT_Margin = value; } }

		/// <summary>
		/// Whether or not new information can be placed in this view -- prevents accidental deletion of data by allowing the user to open the file while a 3D view is already present.
		/// </summary>
		public bool CanOpen { get { return _CanOpen; } set { _CanOpen = value; } }


        bool DimensionsVisible
        {
            get
            {
                // Evaluated again on every read and never cached, so it reflects the current
                // children of SitePlan2D.
                var dimensions = SitePlan2D.Children.Cast<object>()
                    .Where(sci => sci is SketchCanvasItem)
                    .Select(sci => sci as SketchCanvasItem);
                // True as soon as at least one child is a SketchCanvasItem. An empty canvas, or
                // one holding only other element types, gives false. The "is" filter means the
                // "as" cast never yields null here.
                return dimensions.Count() > 0;
            }
        }

		/// <summary>
		/// Whether or not the useZones are visible alongside the equipment
		/// </summary>
		public bool ShowingUseZone { get { return _ShowingUseZone; } set { _ShowingUseZone = value; } }

		/// <summary>
		/// Whether or not to display 3D structures
		/// </summary>
		public bool ShowingDC3D { get { return _ShowingDC3D; } set { _ShowingDC3D = value; } }

		/// <summary>
		/// Whether or not all structure markings should be shown
		/// </summary>
		public bool ShowingAllMarkings { get { return _ShowingAllMarkings; } set { _ShowingAllMarkings = value; } }

		/// <summary>
		/// Whether or not to show the underlay image floating
		/// </summary>
		public bool ShowingUnderlay3D { get { return _ShowUnderlay3D; } set { _ShowUnderlay3D = value; } }

		/// <summary>
		/// True if the left shift key is pressed, false otherwise.
		/// </summary>
		public bool LeftShiftButtonPressed { get; set; } = false;
		/// <summary>
		/// True if the ctrl key is pressed, false otherwise.
		/// </summary>
		public bool CTRLButtonPressed { get; set; } = false;

        /// <summary>
        /// Referenced in order to get level of resources when creating DataTable for Production Sheet
        /// </summary>
        public string Level { get { return _Level; } set { _Level = value; } }
		#endregion properties

		#region reset-able datasets
		/// <summary>
		/// The top-level layout given for the March Out Table
		/// </summary>
		public Canvas MOT_Table_Canvas { get { return _MOT_Table_Canvas; } set { _MOT_Table_Canvas = value; } }

		/// <summary>
		/// The top-level layout given for the Material List Table
		/// </summary>
		public Canvas MLT_Table_Canvas { get { return _MLT_Table_Canvas; } set { _MLT_Table_Canvas = value; } }

        /// <summary>
        /// This is a plain stored count. Nothing here recomputes it from MLT_Table_Canvas, so it
        /// only changes when it is assigned.
        /// </summary>
        public int MLT_Items_Count { get { return _MLT_Items_Count; } set { _MLT_Items_Count = value; } }

		/// <summary>
		/// A dictionary for site3d structures mapping name to List<<see cref="XElement">XElements</see>> for each structure level
		/// </summary>
		public Dictionary<string, List<XElement>> quavivanTBDictionary { get { return _quavivanTBDictionary; } set { _quavivanTBDictionary = value; } }

		/// <summary>
		/// A dictionary linking the name of the TB Equipment to the underlying list of elements
		/// </summary>
		public Dictionary<string, List<XElement>> TBDictionary { get { return _TBDictionary; } set { _TBDictionary = value; } }

		/// <summary>
		/// With the default comparer, string keys are matched ordinally and case-sensitively, so
		/// names differing only in case are separate entries. Looking up an absent name with the
		/// indexer throws KeyNotFoundException.
		/// </summary>
		public Dictionary<string, Site3DStructure> StructureDictionary { get { return _StructureDictionary; } set { _StructureDictionary = value; } }
		/// <summary>
		/// The setter swaps the whole list. Code that kept a reference to the previous list will
		/// not see the new one.
		/// </summary>
		public List<TopViewSiteComponent> TopViewSiteComponents { get { return _topViewSiteComponents; } set { _topViewSiteComponents = value; } }

		/// <summary>
		/// A list that stores all canvas items as they are loaded so that they can be referenced rather than reloaded when certain functionality
		/// is called.
		/// </summary>
        public List<UIElement> DrawingCanvasElements { get { return _DrawingCanvasElements; } set { _DrawingCanvasElements = value; } }
		/// <summary>
		/// A list that stores all canvas XElements as they are loaded so that they can be referenced rather than reloaded when certain functionality
		/// is called.
		/// </summary>
		public List<XElement> DrawingCanvasXElements { get { return _DrawingCanvasXElements; } set { _DrawingCanvasXElements = value; } }

		/// <summary>
		/// All the colors, based on equipment element, currently on the surface.
		/// </summary>
		public List<string> ActiveComponentColorList { get { return _ActiveItemColorList; } set { _ActiveItemColorList = value; } }

		/// <summary>
		/// Used by the table generator for printing
		/// </summary>
		public ADACountsType SP_ADA_Counts { get { return _SP_ADA_Counts; } set { _SP_ADA_Counts = value; } }

		public StructureProperties StructProperties { get { return _StructProperties; } set { _StructProperties = value; } }

		/// <summary>
		/// Keyed the same way as FootingHoleDictionary. The per-component list may hold repeated
		/// FootingPoint entries, because List does not reject duplicates.
		/// </summary>
		public Dictionary<Component2D, List<FootingPoint>> FootingPointsDictionary { get { return _FootingPointsDictionary; } set { _FootingPointsDictionary = value; } }

		/// <summary>
		/// Keys compare by Component2D's own equality, which is reference equality unless that type
		/// overrides it. Within one component each int key holds a single XYD: the indexer
		/// overwrites an existing entry and Add throws on a duplicate.
		/// </summary>
		public Dictionary<Component2D, Dictionary<int, XYD>> FootingHoleDictionary { get { return _FootingHoleDictionary; } set { _FootingHoleDictionary = value; } }

		/// <summary>
		/// There is no setter, so the collection instance cannot be replaced through this property.
		/// Callers add and remove views in place, and as an ObservableCollection it raises
		/// CollectionChanged for each change.
		/// </summary>
		public ObservableCollection<ViewInformation> ViewList { get { return _viewList; } }
		#endregion reset-able
	}
}
