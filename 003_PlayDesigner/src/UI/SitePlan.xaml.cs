/*
 * Holds part of the SitePlan window's state: output and movement flags, four corner points, zoom
 * values and limits, table font, grid and margin settings, display flags, and collections of site
 * structures, components, canvas elements and footing data. Most members are plain get/set
 * pass-throughs to private backing fields, so a setter changes the field directly and raises no
 * PropertyChanged notification. One computed property checks the 2D canvas for sketch items. A few
 * private fields hold scratch points, drag start positions, edit controls and a static main window
 * reference.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using SQLTables;
using SystemCursors = System.Windows.Input.Cursors;
using SystemPolygon = System.Windows.Shapes.Polygon;
using HelixToolkit.Wpf;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using MathHelper;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Advanced;
using Renci.SshNet;
using Renci.SshNet.Common;
using PlayDesigner;
using PlayDesigner.Tools2D;
using PlayDesigner.Utilities;
using StringHelper;
using SystemColor = System.Windows.Media.Color;
using SystemVector = System.Windows.Vector;
using SystemMatrix = System.Windows.Media.Matrix;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Printing;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Xml.Linq;
using Path = System.IO.Path;
using Timer = System.Timers.Timer;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        public bool OutputMode { get => _OutputMode; set => _OutputMode = value; }
        public bool CanMoveStructure { get => _CanMoveStructure; set => _CanMoveStructure = value; }

        public bool IsOutputDocument { get => _IsOutputDocument; set => _IsOutputDocument = value; }

        /// <summary>
        /// Point is a value type, so a caller cannot change one coordinate through this property
        /// and must assign a whole new Point. The same holds for TR, BL and BR.
        /// </summary>
        public Point TL { get => _TL; set => _TL = value; }

        public Point TR { get => _TR; set => _TR = value; }

        public Point BL { get => _BL; set => _BL = value; }

        public Point BR { get => _BR; set => _BR = value; }

        /// <summary>
        /// Starts at 0 and has a public setter. CurrentZoomFactor, by contrast, can only be set
        /// inside this class.
        /// </summary>
        public double ZoomFactor { get; set; } = 0;
        public double CurrentZoomFactor { get; private set; } = 0;
        /// <summary>
        /// MaxZoomFactor and MinZoomFactor have no setters, so outside code can read the zoom
        /// limits but never change them.
        /// </summary>
        public double MaxZoomFactor { get => _maxZoomFactor; }
        public double MinZoomFactor { get => _minZoomFactor; }
        public bool ZoomToUnderlay { get => _ZoomToUnderlay; set => _ZoomToUnderlay = value; }

        public double MOT_FontSize { get => _MOT_FontSize; set => _MOT_FontSize = value; }
        public double MOT_LabelFontSize { get => _MOT_LabelFontSize; set => _MOT_LabelFontSize = value; }

        public int MOT_Columns { get => _MOT_Columns; set => _MOT_Columns = value; }

        public int MOT_Rows { get => _MOT_Rows; set => _MOT_Rows = value; }

        /// <summary>
        /// Thickness is a struct as well, so MOT_Margin and MLT_Margin must be replaced as a whole
        /// value.
        /// </summary>
        public Thickness MOT_Margin { get => _MOT_Margin; set => _MOT_Margin = value; }
        public Thickness MLT_Margin { get => _MLT_Margin; set => _MLT_Margin = value; }


        public bool CanOpen { get => _CanOpen; set => _CanOpen = value; }
        #region Booleans
        /// <summary>
        /// This readonly property can be used to make sure the dimensions are right before save.
        /// </summary>
        private bool DimensionsVisible
        {
            // The value is recomputed on every read by walking all children of SitePlan2D, so its
            // cost grows with the canvas size and it never goes stale.
            get
            {
                // Keeps only children that are SketchCanvasItem instances. An empty canvas, or one
                // holding only other element types, yields an empty sequence.
                IEnumerable<SketchCanvasItem> sketchTools = SitePlan2D.Children.Cast<object>()
                                                          .Where(sci => sci is SketchCanvasItem)
                                                          .Select(sci => sci as SketchCanvasItem);
                // Returns true as soon as one or more sketch items exist. For example, three
                // shapes and one SketchCanvasItem give a count of 1, so the result is true.
                return sketchTools.Count() > 0;
            }
        }

        public bool ShowingUseZone { get => _ShowingUseZone; set => _ShowingUseZone = value; }
        public bool ShowingDC3D { get => _ShowingDC3D; set => _ShowingDC3D = value; }
        public bool ShowingAllMarkings { get => _ShowingAllMarkings; set => _ShowingAllMarkings = value; }
        public bool ShowingUnderlay3D { get => _ShowingUnderlay3D; set => _ShowingUnderlay3D = value; }

        public bool LeftShiftButtonPressed { get; set; } = false;
        public bool CTRLButtonPressed { get; set; } = false;
        #endregion
        #region Strings

        public string Level { get => _Level; set => _Level = value; }

        #endregion
        #region Routing Canvases
        public Canvas MOT_Table_Canvas { get => _MOT_Table_Canvas; set => _MOT_Table_Canvas = value; }
        public Canvas MLT_Table_Canvas { get => _MLT_Table_Canvas; set => _MLT_Table_Canvas = value; }

        public int MLT_Items_Count { get => _MLT_Items_Count; set => _MLT_Items_Count = value; }

        /// <summary>
        /// The setter swaps the whole dictionary reference. Code that saved the previous dictionary
        /// keeps reading the old instance.
        /// </summary>
        public Dictionary<string, List<XElement>> quavivanTBDictionary { get => _quavivanTBDictionary; set => _quavivanTBDictionary = value; }
        public Dictionary<string, List<XElement>> TBDictionary { get => _TBDictionary; set => _TBDictionary = value; }

        public Dictionary<string, Site3DStructure> StructureDictionary { get => _StructureDictionary; set => _StructureDictionary = value; }
        public List<TopViewSiteComponent> TopViewSiteComponents { get => _topViewSiteComponents; set => _topViewSiteComponents = value; }

        public List<UIElement> DrawingCanvasElements { get => _DrawingCanvasElements; set => _DrawingCanvasElements = value; }
        public List<XElement> DrawingCanvasXElements { get => _DrawingCanvasXElements; set => _DrawingCanvasXElements = value; }

        /// <summary>
        /// The property name differs from its backing field _ActiveItemColorList. Assigning it
        /// replaces the list reference rather than copying entries.
        /// </summary>
        public List<string> ActiveComponentColorList { get => _ActiveItemColorList; set => _ActiveItemColorList = value; }
        public ADACountsType SP_ADA_Counts { get => _SP_ADA_Counts; set => _SP_ADA_Counts = value; }

        public StructureProperties StructProperties { get => _StructProperties; set => _StructProperties = value; }

        /// <summary>
        /// This is a Dictionary of all of the top view footings in the site olan.  Keyed by the structure the key holds as a reference to the footings
        /// associated with that structure.
        /// </summary>
        public Dictionary<Component2D, List<FootingPoint>> FootingPointsDictionary { get => _FootingPointsDictionary; set => _FootingPointsDictionary = value; }

        /// <summary>
        /// This is a Dictionary of all of the top view Holes in the site plan. Keyed by the structure the key holds as a reference to the list of holes
        /// assoiated with the structure.
        /// </summary>
        public Dictionary<Component2D, Dictionary<int, XYD>> FootingHoleDictionary { get => _FootingHoleDictionary; set => _FootingHoleDictionary = value; }
        #endregion
        #region view manager
        /// <summary>
        /// Get-only, so callers can add or remove views but cannot replace the collection. Bindings
        /// to it therefore keep tracking the same instance.
        /// </summary>
        public ObservableCollection<ViewInformation> ViewList { get => _viewList; }
        #endregion
        /// <summary>
        /// Both scratch points start at (0,0) until code assigns them.
        /// </summary>
        Point TempPt1 = new Point();
        Point TempPt2 = new Point();


        /// <summary>
        /// The mouse and component positions start at (0,0). Their values matter only after code
        /// records them when a drag begins.
        /// </summary>
        Point initialMousePosition;
        Point initialComponentPosition;

        // Global parameters
        private readonly PlayDesigner.Tools2D.Tool[] _tools;
        private const double _zoomFactor3D = 0.95;
        Border _textBorder;
        TextBox _tbMove;
        QuavivanTextBox _leaderTextBox;
        OutputType _outputTabType;
        StructureProperties _StructProperties;
        #region Main Window
        /// <summary>
        /// Static, so a single MainWindow reference is shared by every SitePlan instance, not
        /// stored per window.
        /// </summary>
        static MainWindow _MainWindow;
        #endregion
    }
}
