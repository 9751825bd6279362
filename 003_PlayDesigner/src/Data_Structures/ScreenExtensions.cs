/*
 * Gathers several separate helpers and data holders for the designer. ScreenExtensions adds a
 * GetDpi call to a Windows Forms Screen: it maps the screen to a monitor handle through User32,
 * then reads that monitor's DPI through Shcore. Site3DStructure, SketchCanvasItem, SwingSubData
 * and SwingComponent2D are property bags, where each property passes straight through to a field
 * that keeps whatever was last assigned, starting from the defaults shown. Matrix3DExtensions
 * converts the 3x3 part of a WPF Matrix3D into a Quaternion. The types share no state and need no
 * particular call order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Extension methods for Screen, backed by two native calls that are declared here.
    /// </summary>
    public static class ScreenExtensions
    {
        /// <summary>
        /// Returns the handle of the monitor that contains the given point, with dwFlags deciding
        /// what to return when no monitor contains it.
        /// </summary>
        [DllImport("User32.dll")]
            private static extern IntPtr MonitorFromPoint([In]System.Drawing.Point pt, [In]uint dwFlags);

            /// <summary>
            /// Writes the horizontal and vertical DPI of the given monitor into the out parameters,
            /// for the kind of DPI chosen by dpiType.
            /// </summary>
            [DllImport("Shcore.dll")]
            private static extern IntPtr GetDpiForMonitor([In]IntPtr hmonitor, [In]DpiType dpiType, out uint dpiX, out uint dpiY);

            /// <summary>
            /// Picks a point one pixel inside the top-left corner of the screen's bounds and turns
            /// it into a monitor handle. It then asks for that monitor's DPI. For example, a screen
            /// whose bounds start at (1920, 0) is looked up at (1921, 1).
            /// </summary>
            public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
            {
                var pnt = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
                // Falling back to the nearest monitor means a handle comes back even when the
                // point lies on no monitor.
                var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
                GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
            }
    }

    /// <summary>
    /// Groups everything that makes up one placed structure: a main 2D component, an outline path,
    /// lists of 2D and 3D components, 3D bounds and text labels.
    /// </summary>
    public class Site3DStructure
    {
        /// <summary>
        /// Guid.NewGuid gives each new instance its own ID; the setter can replace it with a stored
        /// one.
        /// </summary>
        Guid _ID = Guid.NewGuid();
        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public PlayDesigner.UI.DesignTab DesignTab { get; set; }

        /// <summary>
        /// Starts as a new, non-null Component2D, unlike StructureUZ, which starts as null.
        /// </summary>
        Component2D _Structure2D = new Component2D();
        public Component2D Structure2D
        {
            get { return _Structure2D; }
            set { _Structure2D = value; }
        }

        /// <summary>
        /// Stays null until a path is assigned, so readers must check for null.
        /// </summary>
        System.Windows.Shapes.Path _StructureUZ = null;
        public System.Windows.Shapes.Path StructureUZ
        {
            get { return _StructureUZ; }
            set { _StructureUZ = value; }
        }

        List<PlayDesigner.Data_Structures.Component2D> _Structure2DComponents = new List<PlayDesigner.Data_Structures.Component2D>();
        public List<PlayDesigner.Data_Structures.Component2D> Structure2DComponents
        {
            get { return _Structure2DComponents; }
            set { _Structure2DComponents = value; }
        }

        List<PlayDesigner.Data_Structures.Component3D> _Structure3DComponents = new List<PlayDesigner.Data_Structures.Component3D>();
        public List<PlayDesigner.Data_Structures.Component3D> Structure3DComponents 
        {
            get { return _Structure3DComponents; }
            set { _Structure3DComponents = value; }
        }
        
        /// <summary>
        /// Starts as Rect3D.Empty, so Bounds.IsEmpty is true until real bounds are assigned.
        /// </summary>
        System.Windows.Media.Media3D.Rect3D _Bounds = System.Windows.Media.Media3D.Rect3D.Empty;
        public System.Windows.Media.Media3D.Rect3D Bounds
        {
            get { return _Bounds; }
            set { _Bounds = value; }
        }

        List<PlayDesigner.Utilities.QuavivanTextBox> _TextLabelsList = new List<PlayDesigner.Utilities.QuavivanTextBox>();
        public List<PlayDesigner.Utilities.QuavivanTextBox> TextLabelsList
        {
            get { return _TextLabelsList; }
            set { _TextLabelsList = value; }
        }
    }

    /// <summary>
    /// A WPF Canvas that also carries what the sketch needs to know about the item it holds:
    /// content type, the wrapped object, arrow lines, dimension parts and 3D ground-plane lines.
    /// </summary>
    public class SketchCanvasItem : System.Windows.Controls.Canvas
    {
        #region Data Members
        /// <summary>
        /// new Guid() gives Guid.Empty rather than a generated value, so every item starts with the
        /// same ID until one is assigned.
        /// </summary>
        Guid _ID = new Guid();
        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        string _ContentType = "Canvas"; //In case of an object (canvas) this will be the content type of the object.  "IMAGE", "Canvas", etc.
        public string ContentType
        {
            get { return _ContentType; }
            set { _ContentType = value; }
        }

        /// <summary>
        /// ObjectType returns this stored object itself, not its type. It starts as a plain object,
        /// not null.
        /// </summary>
        object _Object = new object(); //In case of an object (canvas) this will be the actual object.  For example a QuavivanArrow.
        public object ObjectType
        {
            get { return _Object; }
            set { _Object = value; }
        }

        /// <summary>
        /// A plain field: setting it does not set the Panel.ZIndex attached property on the canvas.
        /// </summary>
        int _zindex = 0;
        public int ZIndex
        {
            get { return _zindex; }
            set { _zindex = value; }
        }

        double _Rotation = 0;
        public double Rotation
        {
            get { return _Rotation; }
            set { _Rotation = value; }
        }

        double _DistanceXY = 0;
        public double DistanceXY
        {
            get { return _DistanceXY; }
            set { _DistanceXY = value; }
        }

        /// <summary>
        /// Backing field for ScaledXYDistance; its default is 0.
        /// </summary>
        double _ScaledXYDistanceY = 0;
        public double ScaledXYDistance
        {
            get { return _ScaledXYDistanceY; }
            set { _ScaledXYDistanceY = value; }
        }

        string _Direction = string.Empty;
        public string Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

        /// <summary>
        /// ArrowLines1 and ArrowLines2 each start as an empty, non-null list.
        /// </summary>
        List<System.Windows.Shapes.Line> _ArrowLines1 = new List<System.Windows.Shapes.Line>();
        public List<System.Windows.Shapes.Line> ArrowLines1
        {
            get { return _ArrowLines1; }
            set { _ArrowLines1 = value; }
        }

        List<System.Windows.Shapes.Line> _ArrowLines2 = new List<System.Windows.Shapes.Line>();
        public List<System.Windows.Shapes.Line> ArrowLines2
        {
            get { return _ArrowLines2; }
            set { _ArrowLines2 = value; }
        }

        /// <summary>
        /// Pt1 and Pt2 default to (0, 0) until assigned.
        /// </summary>
        public System.Windows.Point Pt1 { get; set; }
        public System.Windows.Point Pt2 { get; set; }

        System.Windows.Size _SingleImageSize = new System.Windows.Size(0,0);
        
        public System.Windows.Size SingleImageSize
        {
            get { return _SingleImageSize; }
            set { _SingleImageSize = value; }
        }

        double _ScaleAmount = 0;
        public double ScaleAmount { get { return _ScaleAmount; } set { _ScaleAmount= value; } }

        /// <summary>
        /// Leader lines start with a length of 25 unless it is changed.
        /// </summary>
        double _LeaderLength = 25;
        public double LeaderLength
        {
            get { return _LeaderLength; }
            set { _LeaderLength = value; }
        }

        #region Dimensions
        /// <summary>
        /// DimLine and both leader lines are null until assigned, while DimTextBox below is created
        /// with each item.
        /// </summary>
        public System.Windows.Shapes.Line DimLine { get; set; }
        public System.Windows.Shapes.Line LeaderLine1 { get; set; }
        public System.Windows.Shapes.Line LeaderLine2 { get; set; }

        /// <summary>
        /// Each item creates its own TextBox, because a WPF element can have only one parent at a
        /// time.
        /// </summary>
        System.Windows.Controls.TextBox _DimTextBox = new System.Windows.Controls.TextBox();
        public System.Windows.Controls.TextBox DimTextBox
        {
            get { return _DimTextBox; }
            set { _DimTextBox = value; }
        }

        double _ScaleFactor = 0;
        public double ScaleFactor
        {
            get { return _ScaleFactor; }
            set { _ScaleFactor = value; }
        }

        int _DecimalPlaces = 0;
        public int DecimalPlaces
        {
            get { return _DecimalPlaces; }
            set { _DecimalPlaces = value; }
        }

        /// <summary>
        /// Dimensions default to inches until DimUnits is set.
        /// </summary>
        PlayDesignerData.DimUnitType _DimUnits = PlayDesignerData.DimUnitType.Inch;
        public PlayDesignerData.DimUnitType DimUnits
        {
            get { return _DimUnits; }
            set { _DimUnits = value; }
        }

        double _DimFontSize = 0;
        public double DimFontSize
        {
            get { return _DimFontSize; }
            set { _DimFontSize = value; }
        }

        #endregion //Dimensions
        #endregion

        #region 3D
        /// <summary>
        /// Both ground-plane lines are null until assigned.
        /// </summary>
        public System.Windows.Shapes.Line GroundPlaneLineWhite { get;set;  }
        public System.Windows.Shapes.Line GroundPlaneLine { get; set; }

        /// <summary>
        /// Holds any linked object; it starts as null.
        /// </summary>
        object _LinkedObject = null;
        public object LinkedObject
        {
            get { return _LinkedObject; }
            set { _LinkedObject = value; }
        }
        
        #endregion //3D
    }

    /// <summary>
    /// Describes one swing part by string keys for file, bay, two seats and orientation, each
    /// starting empty. It also holds a relative point and an original position and angle, which
    /// start at (0, 0) and 0.
    /// </summary>
    public class SwingSubData
    {
        #region Data Members
        string _Filename = string.Empty;
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }

        string _Bay = string.Empty;
        public string Bay
        {
            get { return _Bay; }
            set { _Bay = value; }
        }

        string _Seat1 = string.Empty;
        public string Seat1
        {
            get { return _Seat1; }
            set { _Seat1 = value; }
        }

        string _Seat2 = string.Empty;
        public string Seat2
        {
            get { return _Seat2; }
            set { _Seat2 = value; }
        }

        string _Orientation = string.Empty;
        public string Orientation
        {
            get { return _Orientation; }
            set { _Orientation = value; }
        }

        public System.Windows.Point RelPoint { get; set; }

        System.Windows.Point _OriginalPosition = new System.Windows.Point(0,0);
        public System.Windows.Point OriginalPosition
        {
            get { return _OriginalPosition; }
            set { _OriginalPosition = value; }
        }

        double _OriginalAngle = 0;
        public double OriginalAngle
        {
            get { return _OriginalAngle; }
            set { _OriginalAngle = value; }
        }

        #endregion
    }

    /// <summary>
    /// Holds the swing's bay and seat as Component2D references, both null until assigned, plus a
    /// file name and a relative point.
    /// </summary>
    public class SwingComponent2D
    {
        string _Filename = string.Empty;
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }

        Component2D _Bay = null;
        public Component2D Bay
        {
            get { return _Bay; }
            set { _Bay = value; }
        }

        Component2D _Seat = null;
        public Component2D Seat
        {
            get { return _Seat; }
            set { _Seat = value; }
        }

        public System.Windows.Point RelPoint { get; set; }
    }

    internal static class Matrix3DExtensions
    {
        //
        // Summary:
        //     Returns equivalent Quaternion of Matrix3D
        //
        // Parameters:
        //   matrix:
        //     This matrix
        public static System.Windows.Media.Media3D.Quaternion ToQuaternion(this System.Windows.Media.Media3D.Matrix3D matrix)
        {
            // Reads only the upper-left 3x3 entries, so translation is ignored. The result is a
            // unit quaternion only when that block is a pure rotation. Each branch divides by S,
            // which is four times the quaternion component it solves directly. The branch is
            // chosen so that this component is large, which keeps S away from zero.
            double qa, qb, qc, qd;
            double trace = matrix.M11 + matrix.M22 + matrix.M33;
            // Positive trace: the scalar part is largest. For the identity matrix, trace = 3 and S
            // = sqrt(4) * 2 = 4, so qa = 1 and the other parts are 0.
            if (trace > 0)
            {
                double S = Math.Sqrt(trace + 1.0) * 2; // S=4*qa 
                qa = 0.25 * S;
                qb = (matrix.M23 - matrix.M32) / S;
                qc = (matrix.M31 - matrix.M13) / S;
                qd = (matrix.M12 - matrix.M21) / S;
            }
            else if ((matrix.M11 > matrix.M22) && (matrix.M11 > matrix.M33))
            {
                // M11 is the largest diagonal entry. For a 180-degree turn about X (M11 = 1, M22 =
                // M33 = -1), S = sqrt(4) * 2 = 4, so qb = 1 and the other parts are 0.
                double S = Math.Sqrt(1.0 + matrix.M11 - matrix.M22 - matrix.M33) * 2; // S=4*qb 
                qa = (matrix.M23 - matrix.M32) / S;
                qb = 0.25 * S;
                qc = (matrix.M12 + matrix.M21) / S;
                qd = (matrix.M13 + matrix.M31) / S;
            }
            else if (matrix.M22 > matrix.M33)
            {
                // M22 is the largest diagonal entry, so the Y part (qc) is solved directly.
                double S = Math.Sqrt(1.0 + matrix.M22 - matrix.M11 - matrix.M33) * 2; // S = 4*c
                qa = (matrix.M31 - matrix.M13) / S;
                qb = (matrix.M12 + matrix.M21) / S;
                qc = 0.25 * S;
                qd = (matrix.M23 + matrix.M32) / S;
            }
            else
            {
                // M33 is the largest or tied, so the Z part (qd) is solved directly.
                double S = Math.Sqrt(1.0 + matrix.M33 - matrix.M11 - matrix.M22) * 2; // S = 4*d
                qa = (matrix.M12 - matrix.M21) / S;
                qb = (matrix.M13 + matrix.M31) / S;
                qc = (matrix.M23 + matrix.M32) / S;
                qd = 0.25 * S;

            }
            // The Quaternion constructor takes (x, y, z, w), so the scalar part qa goes last.
            return new System.Windows.Media.Media3D.Quaternion(qb, qc, qd, qa);
        }
    }
}
