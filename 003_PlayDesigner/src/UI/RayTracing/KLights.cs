namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// How many lights the export writes per source light and where: the variances, multipliers, focus
    /// distances and radiuses are comma-separated lists, one entry per light (light 1 first). The defaults are the
    /// values the exporter falls back to for a light it cannot place (multiplier 1.0, focus distance 4, radius .8).
    /// Instance is the one shared copy that the settings window edits and the exporter reads; a new
    /// instance holds the defaults.
    /// </summary>
    public class KLights
    {
        #region Instance

        private static readonly KLights _Instance = new KLights();
        public static KLights Instance
        {
            get
            {
                return _Instance;
            }
        }

        #endregion

        #region Properties

        public KProperty NumberOfLights { get; set; } = new KProperty { PropertyName = "Number of Lights", PropertyType = "Integer", PropertyValue = "1" };
        public KProperty LightXVariance { get; set; } = new KProperty { PropertyName = "Light X Variance", PropertyType = "String", PropertyValue = "0" };
        public KProperty LightYVariance { get; set; } = new KProperty { PropertyName = "Light Y Variance", PropertyType = "String", PropertyValue = "0" };
        public KProperty LightZVariance { get; set; } = new KProperty { PropertyName = "Light Z Variance", PropertyType = "String", PropertyValue = "0" };
        public KProperty Multipliers { get; set; } = new KProperty { PropertyName = "Multiplier", PropertyType = "String", PropertyValue = "1.0" };
        public KProperty FocusDistances { get; set; } = new KProperty { PropertyName = "Focus Distance", PropertyType = "String", PropertyValue = "4" };
        public KProperty Radiuses { get; set; } = new KProperty { PropertyName = "Radius", PropertyType = "String", PropertyValue = ".8" };

        #endregion
    }
}
