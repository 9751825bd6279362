using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Singleton that holds the site plan of the open project: its images and paper sizes, the
    /// mount-overview (MOT) and mount-locations (MLT) table settings, sketches and dimensions,
    /// the saved 3D views, the origin and the site's event counts.
    /// </summary>
    public partial class TopViewSiteInformation
    {
        private static readonly TopViewSiteInformation _Instance = new TopViewSiteInformation();

        private TopViewSiteInformation()
        {
        }

        public static TopViewSiteInformation Instance
        {
            get { return _Instance; }
        }

        #region Output
        public string Header { get; set; } = string.Empty;
        public string PaperSize2D { get; set; } = "Letter";
        public string PaperSize3D { get; set; } = "Letter";
        public string PaperSizeFootings { get; set; } = "Letter";

        public RenderTargetBitmap SitePlanImage2D { get; set; }
        public RenderTargetBitmap SitePlanImage3D { get; set; }
        public RenderTargetBitmap SitePlanFootingImage { get; set; }

        /// <summary>
        /// The site plan output tab as saved in the .kcd; null until the site plan has been made.
        /// </summary>
        public XElement OutputKCDInformation { get; set; }
        #endregion

        #region Tables
        /// <summary>
        /// A margin of 0 means the table has not been placed yet.
        /// </summary>
        public Thickness MOTMargin { get; set; } = new Thickness(0);
        public Thickness MLTMargin { get; set; } = new Thickness(0);
        public double MOTFontSize { get; set; }
        public double MOTLabelFontSize { get; set; }
        public int MOTColumns { get; set; }
        public int MOTRows { get; set; }
        #endregion

        #region Site
        /// <summary>
        /// Width and Length of the site in feet.
        /// </summary>
        public double Width { get; set; }
        public double Length { get; set; }

        public double WidthCeiling
        {
            get { return System.Math.Ceiling(Width); }
        }

        public double LengthCeiling
        {
            get { return System.Math.Ceiling(Length); }
        }

        public int Scale { get; set; }

        public List<TopViewSiteComponent> TopViewSiteComponents { get; set; } = new List<TopViewSiteComponent>();

        public List<UIElement> DrawingCanvasElements { get; set; } = new List<UIElement>();
        public List<XElement> DrawingCanvasXElements { get; set; } = new List<XElement>();

        public XElement DimensionsXML { get; set; }

        public bool ShowSitePlan3DDrawingCanvas { get; set; }
        public bool ShowSitePlan3DUZ { get; set; }
        public bool ShowSitePlan3DUnderlay { get; set; }
        #endregion

        #region Views
        public ViewInformation ViewInformation3D { get; set; }
        public List<ViewInformation> SitePlan3DViews { get; set; } = new List<ViewInformation>();
        public XElement SitePlan3DViewsXML { get; set; }
        public Dictionary<string, ViewInformation> SitePlan3DViewsDictionary { get; set; } = new Dictionary<string, ViewInformation>();
        #endregion

        #region Origin
        public Point UserOriginPoint { get; set; }
        public Point UserOriginPointXY { get; set; }
        public FootingPoint UserOriginFootingPoint { get; set; }
        public string OriginStructureName { get; set; } = string.Empty;
        #endregion

        #region Counts
        public int FootingCount { get; set; }
        public int ElevatedEventCount { get; set; }
        public int AccessibleEventCount { get; set; }
        public int RampAccessibleEventCount { get; set; }
        public int GroundEventCount { get; set; }
        public int TypeEventCount { get; set; }

        /// <summary>
        /// Sets the footing and event counts back to 0.
        /// </summary>
        public void ClearCounts()
        {
            FootingCount = 0;
            ElevatedEventCount = 0;
            AccessibleEventCount = 0;
            RampAccessibleEventCount = 0;
            GroundEventCount = 0;
            TypeEventCount = 0;
        }
        #endregion

        /// <summary>
        /// Forgets the site plan of the closed project: images, tables, sketches, views, origin and
        /// size. The counts, dimensions, site components and OutputKCDInformation are cleared by
        /// their own calls.
        /// </summary>
        public void ClearData()
        {
            Header = string.Empty;
            SitePlanImage2D = null;
            SitePlanImage3D = null;
            SitePlanFootingImage = null;

            MOTMargin = new Thickness(0);
            MLTMargin = new Thickness(0);

            Width = 0;
            Length = 0;
            Scale = 0;

            DrawingCanvasElements = new List<UIElement>();
            DrawingCanvasXElements = new List<XElement>();

            ViewInformation3D = null;
            SitePlan3DViews = new List<ViewInformation>();
            SitePlan3DViewsXML = null;
            SitePlan3DViewsDictionary = new Dictionary<string, ViewInformation>();

            UserOriginPoint = new Point();
            UserOriginPointXY = new Point();
            UserOriginFootingPoint = null;
            OriginStructureName = string.Empty;
        }
    }
}
