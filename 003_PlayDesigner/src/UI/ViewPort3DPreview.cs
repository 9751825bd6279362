using System;
using System.Collections.Generic;

using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;
using HelixToolkit.Wpf;
using System.Windows.Media.Imaging;
using System.Windows;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Class structure housing a preview viewport3D for the user to see all the different view presets stored in the PlayDesigner Configuration file.
    /// </summary>
    public class ViewPort3DPreview
    {

        #region To Member

        /// <summary>
        /// Holds locally the view name.
        /// </summary>
        private string _ViewName = string.Empty;

        /// <summary>
        /// Holds locally the image path and filename of a choosen custom image for the backdrop.
        /// </summary>
        private string _CustomImagePath = string.Empty;

        /// <summary>
        /// Defines which type of backdrop will be used when saving the image.
        /// </summary>
        private string _BackdropSetting = "White";

        /// <summary>
        /// Holds locally the backdrop file name.
        /// </summary>
        private string _BackdropFileName = string.Empty;

        /// <summary>
        /// Holds locally the backdrop image dimensions.
        /// </summary>
        private string _BackdropDims = string.Empty;

        /// <summary>
        /// Holds locally the backdrop image file size.
        /// </summary>
        private string _BackdropSize = string.Empty;

        /// <summary>
        /// Public BitmapImage for a Custom Image fill.
        /// </summary>
        public System.Windows.Media.ImageSource CustomImageSource { get; set; }

        /// <summary>
        /// Holds locally the desired render width to be used in max quality render mode.
        /// </summary>
        private int _renderWidth = 0;

        /// <summary>
        /// Holds locally the desired render height to be used in max quality render mode.
        /// </summary>
        private int _renderHeight = 0;

        /// <summary>
        /// Holds locally whether or not to make the render background transparent.
        /// </summary>
        private bool _transparent = true;

        /// <summary>
        /// Holds locally the filename to be given to the rendered image.
        /// </summary>
        private string _renderFilename = string.Empty;

        /// <summary>
        /// Holds locally the render quality setting.
        /// </summary>
        private int _quality = 0;

        /// <summary>
        /// Holds a locally the camera angle.
        /// </summary>
        private double _CameraAngle = 0;

        /// <summary>
        /// Holds a locally the camera allowable view distance.
        /// </summary>
        private double _CameraWidth = 500.0;

        /// <summary>
        /// Holds the camera view type.
        /// </summary>
        private Data_Structures.ViewInformation.CameraEnum _CameraType = Data_Structures.ViewInformation.CameraEnum.Perspective;
        /// <summary>
        /// Holds locally a value for the horizontal angle change unit.
        /// </summary>
        private double _AngleUnit = 10.0;
        /// <summary>
        /// Holds a locally the camera distance.
        /// </summary>
        private double _CameraDistance = 0.0;
        /// <summary>
        /// Holds locally a value for the distance change unit.
        /// </summary>
        private double _DistanceUnit = 50.0;
        /// <summary>
        /// Holds a locally the rotation of the camera.
        /// </summary>
        private double _CameraRotation = 0.0;
        /// <summary>
        /// Holds locally a value for the rotation change unit.
        /// </summary>
        private double _RotationUnit = 10.0;
        /// <summary>
        /// Holds a locally the camera zoom scale.
        /// </summary>
        private double _Scale = 1.0;

        /// <summary>
        /// Holds all the viewport preset settings for a camera and its target.
        /// </summary>
        private Data_Structures.ViewInformation _CameraData = new Data_Structures.ViewInformation();

        /// <summary>
        /// Holds locally the viewport.
        /// </summary>
        private SiteViewport3D _QuavivanViewport3D = new SiteViewport3D();

        /// <summary>
        /// Holds a list of all the view presets.
        /// </summary>
        private List<Data_Structures.ViewInformation> _ViewPresets = new List<Data_Structures.ViewInformation>();
        /// <summary>
        /// Main 2DImage object.
        /// </summary>
        private System.Windows.Controls.Image _image = new System.Windows.Controls.Image()
        {
            Margin = new Thickness(2, 2, 0, 0),
            Width = 854,
            Height = 480,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
        };
        #endregion

        #region Public Member
        /// <summary>
        /// Public property for a string view name.
        /// </summary>
        public string ViewName
        {
            get
            {
                return _ViewName;
            }
            set
            {
                _ViewName = value;
            }
        }
        /// <summary>
        /// Public property for a string for the image path and filename of a Custom Image.
        /// </summary>
        public string CustomImagePath
        {
            get
            {
                return _CustomImagePath;
            }
            set
            {
                _CustomImagePath = value;
            }
        }
        /// <summary>
        /// Public property for a string for the backdrop setting for Image/Render mode.
        /// </summary>
        public string BackdropSetting
        {
            get
            {
                return _BackdropSetting;
            }
            set
            {
                _BackdropSetting = value;
            }
        }
        /// <summary>
        /// Public property for a string for the backdrop filename.
        /// </summary>
        public string BackdropFileName
        {
            get
            {
                return this._BackdropFileName;
            }
            set
            {
                this._BackdropFileName = value;
            }
        }
        /// <summary>
        /// Public property for a string for the backdrop dimensions as text.
        /// </summary>
        public string BackdropDims
        {
            get
            {
                return this._BackdropDims;
            }
            set
            {
                this._BackdropDims = value;
            }
        }
        /// <summary>
        /// Public property for a string for the backdrop file size.
        /// </summary>
        public string BackdropSize
        {
            get
            {
                return this._BackdropSize;
            }
            set
            {
                this._BackdropSize = value;
            }
        }

        /// <summary>
        /// Public property for an int for the render width to be used when in quality render mode.
        /// </summary>
        public int RenderWidth
        {
            get
            {
                return _renderWidth;
            }
            set
            {
                // Zero is the default for both render width and render height.
                _renderWidth = value;
            }
        }

        /// <summary>
        /// Public property for an int for the render height to be used when in quality render mode.
        /// </summary>
        public int RenderHeight
        {
            get
            {
                return _renderHeight;
            }
            set
            {
                _renderHeight = value;
            }
        }

        /// <summary>
        /// Public property to set the background of the image to be transparent.
        /// </summary>
        public bool Transparent
        {
            get
            {
                return _transparent;
            }
            set
            {
                // A new preview is transparent by default.
                _transparent = value;
            }
        }

        /// <summary>
        /// Public property for a string containing the filename to be given to the quality rendered image.
        /// </summary>
        public string RenderFilename
        {
            get
            {
                return _renderFilename;
            }
            set
            {
                _renderFilename = value;
            }
        }

        /// <summary>
        /// Public property for an int containing the quality setting to be used for the rendered image.
        /// </summary>
        public int Quality
        {
            get
            {
                return _quality;
            }
            set
            {
                _quality = value;
            }
        }

        /// <summary>
        /// Public property for the camera angle.
        /// </summary>
        public double CameraAngle
        {
            get
            {
                // Reading rounds up to the next whole number, but the stored value stays
                // unrounded. For example, setting 12.3 reads back as 13, and -12.7 reads back as
                // -12.
                return Math.Ceiling(this._CameraAngle);
            }
            set
            {
                this._CameraAngle = value;
            }
        }
        /// <summary>
        /// Public Property for the Camera width 
        /// </summary>
        public double CameraWidth
        {
            get
            {
                return _CameraWidth;
            }

            set
            {
                // The value is stored as given, with no rounding, unlike the angle, distance,
                // rotation and scale properties.
                _CameraWidth = value;

            }
        }
        /// <summary>
        /// Public property for the camera View type.
        /// </summary>
        public Data_Structures.ViewInformation.CameraEnum CameraType
        {
            get
            {
                return _CameraType;
            }
            set
            {
                _CameraType = value;
            }
        }
        /// <summary>
        /// Public property for the angle change unit.
        /// </summary>
        public double AngleUnit
        {
            get
            {
                // The step size is also read rounded up, so 0.4 reads back as 1, and the default
                // of 10 reads back unchanged.
                return Math.Ceiling(_AngleUnit);
            }
            set
            {
                _AngleUnit = value;
            }
        }
        /// <summary>
        /// Public property for the camera distance.
        /// </summary>
        public double CameraDistance
        {
            get
            {
                // Distance reads back rounded up, for example 249.1 becomes 250. A caller
                // comparing a value it set against the read value can therefore see a difference.
                return Math.Ceiling(this._CameraDistance);
            }
            set
            {
                this._CameraDistance = value;
            }
        }
        /// <summary>
        /// Public property for the distance change unit.
        /// </summary>
        public double DistanceUnit
        {
            get
            {
                // The default of 50 reads back as 50. Fractional steps read as the next whole
                // number above.
                return Math.Ceiling(_DistanceUnit);
            }
            set
            {
                _DistanceUnit = value;
            }
        }
        /// <summary>
        /// Public property for the camera rotation.
        /// </summary>
        public double CameraRotation
        {
            get
            {
                // Rotation is rounded up on read like the angle.
                return Math.Ceiling(this._CameraRotation);
            }
            set
            {
                this._CameraRotation = value;
            }
        }
        /// <summary>
        /// Public property for the rotation change unit.
        /// </summary>
        public double RotationUnit
        {
            get
            {
                return Math.Ceiling(_RotationUnit);
            }
            set
            {
                _RotationUnit = value;
            }
        }
        /// <summary>
        /// Public property for the scale.
        /// </summary>
        public double Scale
        {
            get
            {
                // Because scale is rounded up on read, any fractional zoom reads as a whole
                // number. For example, 1.2 reads as 2, 0.5 reads as 1, and the default of 1.0
                // stays 1. Only whole scales survive a read-then-write round trip.
                return Math.Ceiling(this._Scale);
            }
            set
            {
                this._Scale = value;
            }
        }
        /// <summary>
        /// Public property for the ViewInformation object.
        /// </summary>
        public Data_Structures.ViewInformation CameraData
        {
            get
            {
                // Each read copies the viewport's current angle, distance, name and target into
                // the same ViewInformation instance before returning it. The returned object is
                // therefore always that one shared instance, refreshed on every read. With no
                // viewport assigned, it returns whatever values it held from the last read.
                if (this._QuavivanViewport3D != null)
                {
                    // The angle copied here comes from the viewport, not from the CameraAngle
                    // property of this class, so the two can differ.
                    this._CameraData.CameraAngle = this._QuavivanViewport3D.CameraAngle;
                    this._CameraData.CameraDistance = this._QuavivanViewport3D.CameraDistance;
                    // The preset's name is taken from the viewport's Name, not from ViewName.
                    this._CameraData.Name = this._QuavivanViewport3D.Name;
                    this._CameraData.Target = this._QuavivanViewport3D.Target;
                    
                }
                return this._CameraData;
            }
        }
        /// <summary>
        /// Public property of the QuavivanViewport3D.
        /// </summary>
        public SiteViewport3D QuavivanViewport3D
        {
            get
            {
                // The default is a viewport created with this object. Setting null makes
                // CameraData stop refreshing.
                return this._QuavivanViewport3D;
            }
            set
            {
                this._QuavivanViewport3D = value;
            }
        }
        /// <summary>
        /// Public property for the List of view presets.
        /// </summary>
        public List<Data_Structures.ViewInformation> ViewPresets
        {
            get
            {
                // This returns the list itself, so callers that add or remove presets change this
                // object's list directly.
                return this._ViewPresets;
            }
            set
            {
                // Assigning replaces the list reference. Anyone still holding the old list no
                // longer sees changes made through this property.
                this._ViewPresets = value;
            }
        }
        /// <summary>
        /// Public property for the Image.
        /// </summary>
        public System.Windows.Controls.Image PreviewImage
        {
            get
            {
                // The default image is 854 by 480 with a 2-unit top-left margin, aligned to the
                // top-left corner.
                return _image;
            }
            set
            {
                _image = value;

            }
        }
        /// <summary>
        /// Public DesignTab object.
        /// </summary>
        public DesignTab DesignTab { get; set; }
        #endregion

        /// <summary>
        /// Empty main class constructor.
        /// </summary>
        public ViewPort3DPreview()
        {

        }
    }
}
