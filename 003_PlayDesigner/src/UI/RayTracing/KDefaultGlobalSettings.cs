namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The scene's default global settings: ambient light, background and sky.
    /// Instance is the one shared copy that the settings window edits and the exporter reads; a new
    /// instance holds the defaults.
    /// </summary>
    public class KDefaultGlobalSettings
    {
        #region Instance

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

        public KProperty AmbientLight { get; set; } = new KProperty { PropertyName = "Ambient Light", PropertyType = "RGB", PropertyValue = "0 0 0" };
        public KProperty BackgroundColor { get; set; } = new KProperty { PropertyName = "Background Color", PropertyType = "RGB", PropertyValue = "255 255 255" };
        public KProperty ComputeVolumeTransfer { get; set; } = new KProperty { PropertyName = "Compute Volume Transfer", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty TransferRecursionDepth { get; set; } = new KProperty { PropertyName = "Transfer Recursion Depth", PropertyType = "Integer", PropertyValue = "1" };
        public KProperty BackgroundType { get; set; } = new KProperty { PropertyName = "Background Type", PropertyType = "String", PropertyValue = "Sky Color" };
        public KProperty SkyIntensity { get; set; } = new KProperty { PropertyName = "Sky Intensity", PropertyType = "Real", PropertyValue = "1" };
        public KProperty SkyFrame { get; set; } = new KProperty { PropertyName = "Sky Frame", PropertyType = "Transform", PropertyValue = "1 0 0 0 0 1 0 0 0 0 1 0" };
        public KProperty BackgroundImage { get; set; } = new KProperty { PropertyName = "Background Image", PropertyType = "String", PropertyValue = "[No Bitmap]" };

        #endregion
    }
}
