namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The scene's default global settings: ambient light, background, sky, sun and location.
    /// Instance is the one shared copy that the settings window edits and the exporter reads; a new
    /// instance holds the defaults.
    /// </summary>
    public class KDefaultGlobalSettings
    {
        #region Instance

        /// <summary>
        /// Built once during type initialization, so every caller gets the same object. The
        /// readonly keyword fixes only the reference: every property has a public setter and each
        /// KProperty can be changed, so an edit made through Instance is seen by all readers.
        /// </summary>
        private static readonly KDefaultGlobalSettings _Instance = new KDefaultGlobalSettings();
        public static KDefaultGlobalSettings Instance
        {
            get
            {
                return _Instance;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Initializers run per instance, so a new object gets its own KProperty objects and never
        /// shares them with Instance. Every value is a string, and PropertyType says how to read
        /// it. RGB holds three space-separated components: black here, and white on the 0–255 scale
        /// in BackgroundColor.
        /// </summary>
        public KProperty AmbientLight { get; set; } = new KProperty { PropertyName = "Ambient Light", PropertyType = "RGB", PropertyValue = "0 0 0" };
        public KProperty BackgroundColor { get; set; } = new KProperty { PropertyName = "Background Color", PropertyType = "RGB", PropertyValue = "255 255 255" };
        /// <summary>
        /// Boolean entries are stored as "0" or "1", not true or false.
        /// </summary>
        public KProperty ComputeVolumeTransfer { get; set; } = new KProperty { PropertyName = "Compute Volume Transfer", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty TransferRecursionDepth { get; set; } = new KProperty { PropertyName = "Transfer Recursion Depth", PropertyType = "Integer", PropertyValue = "1" };
        public KProperty BackgroundType { get; set; } = new KProperty { PropertyName = "Background Type", PropertyType = "String", PropertyValue = "Sky Color" };
        public KProperty SkyIntensity { get; set; } = new KProperty { PropertyName = "Sky Intensity", PropertyType = "Real", PropertyValue = "1" };
        /// <summary>
        /// Twelve numbers. Read as three rows of four, they give the identity rotation with zero
        /// offset.
        /// </summary>
        public KProperty SkyFrame { get; set; } = new KProperty { PropertyName = "Sky Frame", PropertyType = "Transform", PropertyValue = "1 0 0 0 0 1 0 0 0 0 1 0" };
        public KProperty BackgroundImage { get; set; } = new KProperty { PropertyName = "Background Image", PropertyType = "String", PropertyValue = "[No Bitmap]" };
        /// <summary>
        /// The sun points straight down the negative Z axis.
        /// </summary>
        public KProperty SunDirection { get; set; } = new KProperty { PropertyName = "Sun Direction", PropertyType = "Point3D", PropertyValue = "0 0 -1" };
        public KProperty SkyTurbidity { get; set; } = new KProperty { PropertyName = "Sky Turbidity", PropertyType = "Real", PropertyValue = "2" };
        public KProperty SkyLuminanceGamma { get; set; } = new KProperty { PropertyName = "Sky Luminance Gamma", PropertyType = "Real", PropertyValue = "1" };
        public KProperty SkyChromaticityGamma { get; set; } = new KProperty { PropertyName = "Sky Chromaticity Gamma", PropertyType = "Real", PropertyValue = "1" };
        public KProperty LinearLightflow { get; set; } = new KProperty { PropertyName = "Linear Lightflow", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty IndexofRefraction { get; set; } = new KProperty { PropertyName = "Index of Refraction", PropertyType = "Real", PropertyValue = "1" };
        public KProperty ScatterDensity { get; set; } = new KProperty { PropertyName = "Scatter Density", PropertyType = "Real", PropertyValue = "0" };
        /// <summary>
        /// The Location entries use a path-style name instead of a spaced label like the other
        /// entries.
        /// </summary>
        public KProperty LocationLatitude { get; set; } = new KProperty { PropertyName = "./Location/Latitude", PropertyType = "Real", PropertyValue = "0" };
        public KProperty LocationLongitude { get; set; } = new KProperty { PropertyName = "./Location/Longitude", PropertyType = "Real", PropertyValue = "0" };
        public KProperty LocationTimezone { get; set; } = new KProperty { PropertyName = "./Location/Timezone", PropertyType = "Integer", PropertyValue = "0" };
        /// <summary>
        /// The date and time are plain strings in month/day and hour:minute form, with no year or
        /// seconds.
        /// </summary>
        public KProperty LocationDate { get; set; } = new KProperty { PropertyName = "./Location/Date", PropertyType = "String", PropertyValue = "1/1" };
        public KProperty LocationTime { get; set; } = new KProperty { PropertyName = "./Location/Time", PropertyType = "String", PropertyValue = "12:00" };
        public KProperty BackgroundImageProjection { get; set; } = new KProperty { PropertyName = "Background Image Projection", PropertyType = "String", PropertyValue = "UV" };
        public KProperty BackgroundImageOffsetX { get; set; } = new KProperty { PropertyName = "Background Image Offset X", PropertyType = "Real", PropertyValue = "0" };
        public KProperty BackgroundImageOffsetY { get; set; } = new KProperty { PropertyName = "Background Image Offset Y", PropertyType = "Real", PropertyValue = "0" };
        public KProperty BackgroundImageScaleX { get; set; } = new KProperty { PropertyName = "Background Image Scale X", PropertyType = "Real", PropertyValue = "1" };
        public KProperty BackgroundImageScaleY { get; set; } = new KProperty { PropertyName = "Background Image Scale Y", PropertyType = "Real", PropertyValue = "1" };
        public KProperty BackgroundImageRotation { get; set; } = new KProperty { PropertyName = "Background Image Rotation", PropertyType = "Real", PropertyValue = "0" };
        public KProperty BackgroundImageSmooth { get; set; } = new KProperty { PropertyName = "Background Image Smooth", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty BackgroundImageInverted { get; set; } = new KProperty { PropertyName = "Background Image Inverted", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty BackgroundImageAlphaChannel { get; set; } = new KProperty { PropertyName = "Background Image Alpha Channel", PropertyType = "Boolean", PropertyValue = "0" };

        #endregion
    }
}
