using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using PlayDesigner.Interfaces;
using PlayDesignerData;
using PlayDesignerData.XML;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// A component placed in a design's 2D panel. Content is the component's drawing from the
    /// library (a Canvas whose paths are tagged OUTLINE, USEZONE, GUIDE and the zone tags such
    /// as CZ_ASTM); the rest is what the library says about the component and where and how it
    /// is placed. Position is the insertion point in the panel's coordinates, InsertionPoint the
    /// same point in the component's own drawing, so the element's top left corner on the panel
    /// is Position - InsertionPoint.
    /// </summary>
    public partial class Component2D : ContentControl, IXmlSerializable
    {
        /// <summary>
        /// These map to the drawing's tag prefixes CZ_, SLZ_ and SWZ_ in ZoneOutline.
        /// </summary>
        public enum Zone
        {
            CLEARANCEZONE,
            SLIDEZONE,
            SWINGZONE
        }

        private Point _position;
        private Point _insertionPoint;
        private Visibility _guideVisibility = Visibility.Visible;
        private Visibility _textVisibility = Visibility.Visible;
        private Visibility _toggleTextVisibility = Visibility.Visible;
        private Dictionary<string, Visibility> _zoneVisibility = new Dictionary<string, Visibility>();

        #region Identity (from the library)
        /// <summary>
        /// Each new instance gets its own ID, and Load replaces it with the saved one.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();
        public string FileName { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public string ComponentName { get; set; } = string.Empty;
        public string Family { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        public string MountingType { get; set; } = string.Empty;
        public string EventType { get; set; } = string.Empty;
        public string GroundType { get; set; } = string.Empty;
        public string AttachmentType { get; set; } = string.Empty;
        public string AttachmentFilename { get; set; } = string.Empty;
        public string Obsolete { get; set; } = string.Empty;
        public string ComplianceOrg { get; set; } = string.Empty;
        public string ComplianceStd { get; set; } = string.Empty;

        /// <summary>
        /// Null until set, so a caller can fall back to the library's revision.
        /// </summary>
        public string Revision { get; set; }

        public int Increment { get; set; }
        public double Weight { get; set; }
        public double ChildCapacity { get; set; }

        /// <summary>
        /// ADA counts of the event: EC elevated, GC ground, GT the ground types. -1 when the
        /// library gives no count: the event then counts by its EventType.
        /// </summary>
        public int EC { get; set; } = -1;
        public int GC { get; set; } = -1;
        public List<string> GT { get; set; } = new List<string>();

        public bool PostCap { get; set; }
        public bool Insertable { get; set; }
        public bool AlwaysInsertAtGroundLevel { get; set; }
        public bool IsUserDeletable { get; set; } = true;

        /// <summary>
        /// Keyed by the family of the other component.
        /// </summary>
        public Dictionary<string, MatingRule> MatesWith { get; set; } = new Dictionary<string, MatingRule>();

        public List<string> AllowedAttachments { get; set; } = new List<string>();

        /// <summary>
        /// Keyed by age range.
        /// </summary>
        public Dictionary<string, int> MinDesignHeight { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> MaxDesignHeight { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> PrefDesignHeight { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// The age ranges the component is appropriate for ("Yes"/"No" by age range).
        /// </summary>
        public AgeAppropriateData AgeSettings { get; set; } = new AgeAppropriateData();

        public CustomComponentData CustomPanelData { get; set; } = new CustomComponentData();

        /// <summary>
        /// The ground type, for display.
        /// </summary>
        public string GroundTypeGetter
        {
            get { return GroundType; }
        }
        #endregion

        #region Placement
        /// <summary>
        /// The insertion point in the panel's coordinates; setting it moves the element on its
        /// canvas.
        /// </summary>
        public Point Position
        {
            get { return _position; }
            set
            {
                _position = value;
                UpdateCanvasLocation();
            }
        }

        public Point InsertionPoint
        {
            get { return _insertionPoint; }
            set
            {
                _insertionPoint = value;
                UpdateCanvasLocation();
            }
        }

        /// <summary>
        /// The element's top left corner on its canvas.
        /// </summary>
        public Point CanvasTopLeft
        {
            // This is NaN until Position or InsertionPoint has been set.
            get { return new Point(Canvas.GetLeft(this), Canvas.GetTop(this)); }
        }

        /// <summary>
        /// The middle of the element's box on its canvas.
        /// </summary>
        public Point CenterPoint
        {
            // This is NaN until Position or InsertionPoint has been set, because
            // Canvas.GetLeft/GetTop are NaN when unset. ActualWidth and ActualHeight are 0 before
            // layout. For example, left 80, top 40, size 60×20 gives (110,50).
            get { return new Point(Canvas.GetLeft(this) + ActualWidth / 2, Canvas.GetTop(this) + ActualHeight / 2); }
        }

        public double Rotation { get; set; }
        public double SnapAngle { get; set; }
        public int DesignHeight { get; set; }
        public int ZIndex { get; set; }
        public int Layer { get; set; }
        public ActiveMountEnum ActiveMount { get; set; }
        public Point MostRecentMate { get; set; }
        public Guid SiteID { get; set; }

        public bool Locked { get; set; }
        public bool IsSelected { get; set; }
        public bool IsSelectedForColoring { get; set; }
        public bool IsAttachment { get; set; }
        public bool IsTopViewSiteCanvas { get; set; }
        public bool IsObsolete { get; set; }
        public bool IsRevised { get; set; }

        public bool NEPIPBOX4 { get; set; }
        public bool NEPIPBOX6 { get; set; }

        public string Flag { get; set; } = string.Empty;
        public Brush FlagColor { get; set; }
        #endregion

        #region Quantities and export
        public int Qty { get; set; }
        public int QtyOverride { get; set; }
        public double PriceOverride { get; set; }

        /// <summary>
        /// Null on a placed component; set on the stand-in a sub-part is exported through.
        /// </summary>
        public string ExportPartNumber { get; set; }
        public string ExportDescription { get; set; } = string.Empty;
        public string ExportPrefix { get; set; } = string.Empty;
        public string ExportColorOverride { get; set; } = string.Empty;
        public Dictionary<string, string> ExportColorOverrides { get; set; } = new Dictionary<string, string>();
        #endregion

        #region Related components
        /// <summary>
        /// Colour name by mesh prefix.
        /// </summary>
        public Dictionary<string, string> ColorOverrides { get; set; } = new Dictionary<string, string>();

        public List<PostInformation> PostLocations { get; set; } = new List<PostInformation>();
        public List<PostInformation> RVPostLocations { get; set; } = new List<PostInformation>();
        public List<PostInformation> InherittedPosts { get; set; } = new List<PostInformation>();
        public List<Guid> PostsToEliminate { get; set; } = new List<Guid>();

        public List<MatePoint> MatePoints { get; set; } = new List<MatePoint>();
        public List<AttachmentPoint> AttachmentPoints { get; set; } = new List<AttachmentPoint>();
        public List<FootingPoint> FootingPoints { get; set; } = new List<FootingPoint>();
        public List<AccessoryInformation> AccessoryLocations { get; set; } = new List<AccessoryInformation>();
        public List<Guid> DependentComponents { get; set; } = new List<Guid>();

        /// <summary>
        /// The IDs of the posts that stand in this component's post locations.
        /// </summary>
        public IEnumerable<Guid> Posts
        {
            // This is evaluated lazily, so it reflects PostLocations at the time it is enumerated.
            get { return PostLocations.Where(p => p.HasPost).Select(p => p.PostID); }
        }

        public IEnumerable<Guid> RVPosts
        {
            get { return RVPostLocations.Where(p => p.HasPost).Select(p => p.PostID); }
        }

        public bool HasPosts
        {
            get { return PostLocations.Any(p => p.HasPost); }
        }

        public bool HasAttachments
        {
            get { return AttachmentPoints.Count > 0; }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// The path tagged OUTLINE in the drawing; an empty path when there is none.
        /// </summary>
        public Path Outline
        {
            // When the drawing has no outline, a fresh Path is returned on every call. Changes to
            // it do not reach the drawing.
            get { return TaggedPaths("OUTLINE").FirstOrDefault() ?? new Path(); }
        }

        public Path ComponentOutline
        {
            get { return Outline; }
        }

        /// <summary>
        /// The drawing's path of the zone (its ASTM or CSA version, whichever is shown); an empty
        /// path when the drawing has none.
        /// </summary>
        public Path ZoneOutline(Zone zone)
        {
            string prefix;
            switch (zone)
            {
                case Zone.CLEARANCEZONE: prefix = "CZ_"; break;
                case Zone.SLIDEZONE: prefix = "SLZ_"; break;
                // SWINGZONE and any value not listed above map to SWZ_.
                default: prefix = "SWZ_"; break;
            }
            List<Path> paths = DrawingElements().OfType<Path>()
                .Where(p => p.Tag != null && p.Tag.ToString().ToUpper().StartsWith(prefix)).ToList();
            // The tag is matched by prefix, so "CZ_" finds both CZ_ASTM and CZ_CSA. The visible
            // one wins; if CZ_ASTM is hidden and CZ_CSA shown, CZ_CSA is returned. If none is
            // visible, the first is returned. A new Path that is not in the drawing stands in when
            // there are none.
            return paths.FirstOrDefault(p => p.Visibility == Visibility.Visible) ?? paths.FirstOrDefault() ?? new Path();
        }

        public Visibility GUIDE_Visibility
        {
            get { return _guideVisibility; }
            set { _guideVisibility = value; SetTaggedVisibility("GUIDE", value); }
        }

        public Visibility Zone_CZ_ASTMVisibility { get { return ZoneVisibility("CZ_ASTM"); } set { SetZoneVisibility("CZ_ASTM", value); } }
        public Visibility Zone_CZ_CSAVisibility { get { return ZoneVisibility("CZ_CSA"); } set { SetZoneVisibility("CZ_CSA", value); } }
        public Visibility Zone_UZ_ASTMVisibility { get { return ZoneVisibility("UZ_ASTM"); } set { SetZoneVisibility("UZ_ASTM", value); } }
        public Visibility Zone_UZ_CSAVisibility { get { return ZoneVisibility("UZ_CSA"); } set { SetZoneVisibility("UZ_CSA", value); } }
        public Visibility Zone_SLZ_ASTMVisibility { get { return ZoneVisibility("SLZ_ASTM"); } set { SetZoneVisibility("SLZ_ASTM", value); } }
        public Visibility Zone_SLZ_CSAVisibility { get { return ZoneVisibility("SLZ_CSA"); } set { SetZoneVisibility("SLZ_CSA", value); } }
        public Visibility Zone_SWZ_ASTMVisibility { get { return ZoneVisibility("SWZ_ASTM"); } set { SetZoneVisibility("SWZ_ASTM", value); } }
        public Visibility Zone_SWZ_CSAVisibility { get { return ZoneVisibility("SWZ_CSA"); } set { SetZoneVisibility("SWZ_CSA", value); } }

        /// <summary>
        /// The text of the drawing.
        /// </summary>
        public Visibility Text_Visibility
        {
            get { return _textVisibility; }
            // Text_Visibility and Toggle_Text_Visibility drive the same TextBlocks. Whichever was
            // set last decides what is shown, while each property keeps its own stored value.
            set { _textVisibility = value; SetTextVisibility(value); }
        }

        /// <summary>
        /// The text as the design tab's show-text toggle sets it.
        /// </summary>
        public Visibility Toggle_Text_Visibility
        {
            get { return _toggleTextVisibility; }
            set { _toggleTextVisibility = value; SetTextVisibility(value); }
        }

        /// <summary>
        /// The background of the component's drawing; null when the content is no canvas.
        /// </summary>
        public Brush CanvasBackground
        {
            get { return (Content as Canvas)?.Background; }
            set
            {
                if (Content is Canvas)
                    (Content as Canvas).Background = value;
            }
        }
        #endregion

        #region Colour overrides
        /// <summary>
        /// Sets the colour of the meshes with the prefix, replacing an earlier override.
        /// </summary>
        public void UpdateColorOverride(string prefix, string colorName)
        {
            ColorOverrides[prefix] = colorName;
        }

        public bool HasOverrideForPrefix(string prefix)
        {
            return ColorOverrides.ContainsKey(prefix);
        }
        #endregion

        /// <summary>
        /// True when the library lets the moving component mate to the other one's family.
        /// </summary>
        public static bool ComponentsCanMate(Component2D moving, Component2D other)
        {
            // The check runs one way only, against the other component's family.
            // ComponentsCanMate(a, b) can differ from ComponentsCanMate(b, a).
            return moving.MatesWith.ContainsKey(other.Family);
        }

        #region Save / Load
        /// <summary>
        /// The component as a Component2D element of the .kcd.
        /// </summary>
        public XElement Save()
        {
            XElement element = new XElement("Component2D",
                new XElement("ID", ID),
                new XElement("FileName", FileName),
                new XElement("PartNumber", PartNumber),
                new XElement("Revision", Revision ?? string.Empty),
                new XElement("DesignHeight", DesignHeight),
                new XElement("Position", Position.ToString(CultureInfo.InvariantCulture)),
                new XElement("InsertionPoint", InsertionPoint.ToString(CultureInfo.InvariantCulture)),
                new XElement("Rotation", Rotation),
                new XElement("RenderTransform", RenderTransform.Value.ToString(CultureInfo.InvariantCulture)),
                new XElement("SnapAngle", SnapAngle),
                new XElement("ZIndex", ZIndex),
                new XElement("Layer", Layer),
                new XElement("ActiveMount", ActiveMount.ToString()),
                new XElement("QtyOverride", QtyOverride),
                new XElement("EventType", EventType),
                new XElement("GroundType", GroundType),
                new XElement("AttachmentType", AttachmentType),
                new XElement("AttachmentFilename", AttachmentFilename),
                new XElement("IsAttachment", IsAttachment),
                new XElement("Locked", Locked),
                new XElement("Flag", Flag),
                new XElement("NEPIPBOX", NEPIPBOX4 ? "4" : NEPIPBOX6 ? "6" : "0"));

            if (FlagColor != null)
                element.Add(new XElement("FlagColor", FlagColor.ToString()));

            element.Add(new XElement("DependentComponents", DependentComponents.Select(id => new XElement("ID", id))));
            element.Add(new XElement("PostLocations", PostLocations.Select(p => p.Save())));
            element.Add(new XElement("RVPostLocations", RVPostLocations.Select(p => p.Save())));
            // Only the accessory's ID is saved. Load rebuilds each AccessoryInformation with
            // nothing but that ID.
            element.Add(new XElement("AccessoryLocations", AccessoryLocations.Select(a => new XElement("AccessoryID", a.AccessoryID))));

            // A mate point is written once for each filler it holds.
            XElement matePoints = new XElement("MatePoints");
            // A mate point with no filler is not written at all. One with both fillers is written
            // twice with the same ID, once per Description.
            foreach (MatePoint mp in MatePoints)
            {
                // Guid.Empty means the slot holds no filler.
                if (mp.TopFillerID != Guid.Empty)
                    matePoints.Add(new XElement("MatePoint", new XAttribute("ID", mp.ID), new XAttribute("Description", "TopFiller"), mp.TopFillerID));
                if (mp.BottomFillerID != Guid.Empty)
                    matePoints.Add(new XElement("MatePoint", new XAttribute("ID", mp.ID), new XAttribute("Description", "BottomFiller"), mp.BottomFillerID));
            }
            element.Add(matePoints);

            element.Add(new XElement("ColorOverrides", ColorOverrides.Select(kvp =>
                new XElement("ColorSetting", new XAttribute("Prefix", kvp.Key), new XAttribute("Color", kvp.Value)))));

            return element;
        }

        /// <summary>
        /// Takes the placement saved in a Component2D element over the component loaded from the
        /// library. Missing elements leave the current values untouched; mate point fillers are
        /// read by the design tab itself.
        /// </summary>
        public void Load(XElement element)
        {
            if (element.Element("ID") != null)
                ID = new Guid(element.Element("ID").Value);

            if (element.Element("FileName") != null)
                FileName = element.Element("FileName").Value;

            if (element.Element("PartNumber") != null)
                PartNumber = element.Element("PartNumber").Value;

            // Save writes a null Revision as an empty element, so an empty value is skipped. That
            // leaves Revision null and lets callers fall back to the library's revision.
            if (element.Element("Revision") != null && element.Element("Revision").Value != string.Empty)
                Revision = element.Element("Revision").Value;

            if (element.Element("DesignHeight") != null)
                DesignHeight = Convert.ToInt32(element.Element("DesignHeight").Value);

            // Both setters recompute the canvas location from the latest pair. The final placement
            // is correct only once both values have been read.
            if (element.Element("InsertionPoint") != null)
                InsertionPoint = Point.Parse(element.Element("InsertionPoint").Value);

            if (element.Element("Position") != null)
                Position = Point.Parse(element.Element("Position").Value);

            if (element.Element("Rotation") != null)
                Rotation = (double)element.Element("Rotation");

            if (element.Element("RenderTransform") != null)
                RenderTransform = new MatrixTransform(Matrix.Parse(element.Element("RenderTransform").Value));

            if (element.Element("SnapAngle") != null)
                SnapAngle = (double)element.Element("SnapAngle");

            if (element.Element("ZIndex") != null)
                ZIndex = Convert.ToInt32(element.Element("ZIndex").Value);

            if (element.Element("Layer") != null)
                Layer = Convert.ToInt32(element.Element("Layer").Value);

            if (element.Element("ActiveMount") != null)
                ActiveMount = (ActiveMountEnum)Enum.Parse(typeof(ActiveMountEnum), element.Element("ActiveMount").Value);

            if (element.Element("QtyOverride") != null)
                QtyOverride = Convert.ToInt32(element.Element("QtyOverride").Value);

            if (element.Element("EventType") != null)
                EventType = element.Element("EventType").Value;

            if (element.Element("GroundType") != null)
                GroundType = element.Element("GroundType").Value;

            if (element.Element("AttachmentType") != null)
                AttachmentType = element.Element("AttachmentType").Value;

            if (element.Element("AttachmentFilename") != null)
                AttachmentFilename = element.Element("AttachmentFilename").Value;

            if (element.Element("IsAttachment") != null)
                IsAttachment = Convert.ToBoolean(element.Element("IsAttachment").Value);

            if (element.Element("Locked") != null)
                Locked = Convert.ToBoolean(element.Element("Locked").Value);

            if (element.Element("Flag") != null)
                Flag = element.Element("Flag").Value;

            // FlagColor is written with Brush.ToString and read back through BrushConverter. It is
            // left out when null, so loading then keeps the current colour.
            if (element.Element("FlagColor") != null)
                FlagColor = (Brush)new BrushConverter().ConvertFromString(element.Element("FlagColor").Value);

            if (element.Element("NEPIPBOX") != null)
            {
                NEPIPBOX4 = element.Element("NEPIPBOX").Value == "4";
                NEPIPBOX6 = element.Element("NEPIPBOX").Value == "6";
            }

            // These lists are replaced wholesale by what was saved, not merged with the library's.
            if (element.Element("DependentComponents") != null)
                DependentComponents = element.Element("DependentComponents").Elements().Select(e => new Guid(e.Value)).ToList();

            if (element.Element("PostLocations") != null)
                PostLocations = LoadPosts(element.Element("PostLocations"));

            if (element.Element("RVPostLocations") != null)
                RVPostLocations = LoadPosts(element.Element("RVPostLocations"));

            if (element.Element("AccessoryLocations") != null)
                AccessoryLocations = element.Element("AccessoryLocations").Elements()
                    .Select(e => new AccessoryInformation { AccessoryID = new Guid(e.Value) }).ToList();

            // Unlike the lists above, colour overrides are merged. An override already present
            // keeps its colour, and for a prefix repeated in the file the first entry wins.
            if (element.Element("ColorOverrides") != null)
            {
                foreach (XElement cs in element.Element("ColorOverrides").Elements("ColorSetting"))
                {
                    if (!ColorOverrides.ContainsKey(cs.Attribute("Prefix").Value))
                        ColorOverrides.Add(cs.Attribute("Prefix").Value, cs.Attribute("Color").Value);
                }
            }
        }

        private static List<PostInformation> LoadPosts(XElement posts)
        {
            List<PostInformation> list = new List<PostInformation>();
            foreach (XElement p in posts.Elements("PostInformation"))
            {
                PostInformation post = new PostInformation();
                post.Load(p);
                list.Add(post);
            }
            return list;
        }
        #endregion

        #region Helpers
        private void UpdateCanvasLocation()
        {
            // The left/top is the insertion point's panel position less its offset in the drawing.
            // Position (100,50) with InsertionPoint (20,10) places the top left corner at (80,40).
            Canvas.SetLeft(this, _position.X - _insertionPoint.X);
            Canvas.SetTop(this, _position.Y - _insertionPoint.Y);
        }

        private IEnumerable<UIElement> DrawingElements()
        {
            Canvas drawing = Content as Canvas;
            // When Content is not a Canvas, every tag and visibility helper does nothing and the
            // outline lookups return empty paths.
            if (drawing == null)
                return Enumerable.Empty<UIElement>();
            return drawing.Children.Cast<UIElement>();
        }

        private IEnumerable<Path> TaggedPaths(string tag)
        {
            // Tags are upper-cased before an exact comparison, so the tag argument must be given
            // in upper case. "outline" in the drawing matches "OUTLINE".
            return DrawingElements().OfType<Path>().Where(p => p.Tag != null && p.Tag.ToString().ToUpper() == tag);
        }

        private void SetTaggedVisibility(string tag, Visibility visibility)
        {
            // The match is exact, so hiding CZ_ASTM leaves CZ_CSA alone. Only direct children of
            // the drawing canvas are touched.
            foreach (FrameworkElement fe in DrawingElements().OfType<FrameworkElement>()
                .Where(e => e.Tag != null && e.Tag.ToString().ToUpper() == tag))
            {
                fe.Visibility = visibility;
            }
        }

        private Visibility ZoneVisibility(string tag)
        {
            // A zone never set reports Visible. The getter returns the last value set, not the
            // paths' actual visibility.
            return _zoneVisibility.ContainsKey(tag) ? _zoneVisibility[tag] : Visibility.Visible;
        }

        private void SetZoneVisibility(string tag, Visibility visibility)
        {
            _zoneVisibility[tag] = visibility;
            SetTaggedVisibility(tag, visibility);
        }

        private void SetTextVisibility(Visibility visibility)
        {
            // Only TextBlocks that are direct children of the drawing canvas are affected.
            foreach (TextBlock tb in DrawingElements().OfType<TextBlock>())
                tb.Visibility = visibility;
        }
        #endregion
    }
}
