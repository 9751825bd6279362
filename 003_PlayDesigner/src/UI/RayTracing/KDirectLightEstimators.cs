namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Settings of the Refraction Enhanced direct light estimator.
    /// Instance is the one shared copy that the settings window edits and the exporter reads; a new
    /// instance holds the defaults.
    /// </summary>
    public class KDirectLightEstimators
    {
        #region Instance

        private static readonly KDirectLightEstimators _Instance = new KDirectLightEstimators();
        public static KDirectLightEstimators Instance
        {
            get
            {
                return _Instance;
            }
        }

        #endregion

        #region Properties

        public KProperty RefractionEnhancedEnabled { get; set; } = new KProperty { PropertyName = "Enabled", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty PseudoCaustics { get; set; } = new KProperty { PropertyName = "PseudoCaustics", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty Antialiasing { get; set; } = new KProperty { PropertyName = "Antialiasing", PropertyType = "String", PropertyValue = "Low" };
        public KProperty OptimizedAreaLights { get; set; } = new KProperty { PropertyName = "Optimized Area Lights", PropertyType = "Boolean", PropertyValue = "1" };

        #endregion
    }
}
