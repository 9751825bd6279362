namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Settings of the standard ray tracer (the "./Ray Tracers" object of the scene header).
    /// Instance is the one shared copy that the settings window edits and the exporter reads; a new
    /// instance holds the defaults.
    /// </summary>
    public class KGlobalSettings
    {
        #region Instance

        /// <summary>
        /// The one instance is built when the type is first used. Every caller shares these
        /// property objects, so an edit made in the settings window is what the exporter later
        /// reads.
        /// </summary>
        private static readonly KGlobalSettings _Instance = new KGlobalSettings();
        public static KGlobalSettings Instance
        {
            get
            {
                return _Instance;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each property holds its exported name, a type tag (String, Real, Integer, Boolean or
        /// RGB) and its value as text. Booleans are written as "1" or "0", and RGB as three
        /// space-separated numbers, as the defaults here show.
        /// </summary>
        public KProperty Rasterization { get; set; } = new KProperty { PropertyName = "Rasterization", PropertyType = "String", PropertyValue = "Auto" };
        public KProperty Antialiasing { get; set; } = new KProperty { PropertyName = "Antialiasing", PropertyType = "String", PropertyValue = "Production AA" };
        public KProperty AntialiasingFilter { get; set; } = new KProperty { PropertyName = "Antialiasing Filter", PropertyType = "String", PropertyValue = "Mitchell-Netravali" };
        public KProperty AntialiasingThreshold { get; set; } = new KProperty { PropertyName = "Antialiasing Threshold", PropertyType = "Real", PropertyValue = "0.3" };
        public KProperty TextureFiltering { get; set; } = new KProperty { PropertyName = "Texture Filtering", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty BrightnessThreshold { get; set; } = new KProperty { PropertyName = "Brightness Threshold", PropertyType = "Real", PropertyValue = "0.0005" };
        /// <summary>
        /// This is a separate object from KIrradianceEstimators.MaxRayTracingDepth and has its own
        /// default of 8 against 5. The two share the exported name but are never the same value.
        /// </summary>
        public KProperty MaxRayTracingDepth { get; set; } = new KProperty { PropertyName = "Max Ray Tracing Depth", PropertyType = "Integer", PropertyValue = "8" };
        public KProperty SuperSampling { get; set; } = new KProperty { PropertyName = "Super Sampling", PropertyType = "String", PropertyValue = "2x2" };
        public KProperty IrradianceScale { get; set; } = new KProperty { PropertyName = "Irradiance Scale", PropertyType = "RGB", PropertyValue = "1 1 1" };
        public KProperty DiffuseSamples { get; set; } = new KProperty { PropertyName = "Diffuse Samples", PropertyType = "Integer", PropertyValue = "64" };
        public KProperty SpecularSamples { get; set; } = new KProperty { PropertyName = "Specular Samples", PropertyType = "Integer", PropertyValue = "16" };
        public KProperty DispersionSamples { get; set; } = new KProperty { PropertyName = "Dispersion Samples", PropertyType = "Integer", PropertyValue = "1" };
        public KProperty TraceDiffusers { get; set; } = new KProperty { PropertyName = "Trace Diffusers", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty TraceTranslucencies { get; set; } = new KProperty { PropertyName = "Trace Translucencies", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty TraceFuzzyReflections { get; set; } = new KProperty { PropertyName = "Trace Fuzzy Reflections", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty TraceFuzzyRefractions { get; set; } = new KProperty { PropertyName = "Trace Fuzzy Refractions", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty TraceReflections { get; set; } = new KProperty { PropertyName = "Trace Reflections", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty TraceRefractions { get; set; } = new KProperty { PropertyName = "Trace Refractions", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty RandomGenerator { get; set; } = new KProperty { PropertyName = "Random Generator", PropertyType = "String", PropertyValue = "Pure" };

        #endregion
    }
}
