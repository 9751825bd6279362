namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Settings of the two irradiance estimators: Diffuse Interreflection (DiffuseEnabled to SecondaryEstimator) and
    /// Density Estimation (DensityEnabled to DensityAccuracy). FinalGatheringRays is written in both.
    /// Instance is the one shared copy that the settings window edits and the exporter reads; a new
    /// instance holds the defaults.
    /// </summary>
    public class KIrradianceEstimators
    {
        #region Instance

        /// <summary>
        /// The one instance is built when the type is first used. The settings window and the
        /// exporter both work on these same property objects.
        /// </summary>
        private static readonly KIrradianceEstimators _Instance = new KIrradianceEstimators();
        public static KIrradianceEstimators Instance
        {
            get
            {
                return _Instance;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// DiffuseEnabled and DensityEnabled both export as "Enabled", and Accuracy and
        /// DensityAccuracy both export as "Accuracy". A lookup by PropertyName alone cannot tell
        /// each pair apart, so the property itself decides which estimator a value belongs to.
        /// </summary>
        public KProperty DiffuseEnabled { get; set; } = new KProperty { PropertyName = "Enabled", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty MaxRecursionDepth { get; set; } = new KProperty { PropertyName = "Max Recursion Depth", PropertyType = "Integer", PropertyValue = "1" };
        public KProperty MaxRayTracingDepth { get; set; } = new KProperty { PropertyName = "Max Ray Tracing Depth", PropertyType = "Integer", PropertyValue = "5" };
        public KProperty FinalGatheringRays { get; set; } = new KProperty { PropertyName = "Final Gathering Rays", PropertyType = "Integer", PropertyValue = "900" };
        public KProperty LightSampling { get; set; } = new KProperty { PropertyName = "Light Sampling", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty AmbientLighting { get; set; } = new KProperty { PropertyName = "Ambient Lighting", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty Accuracy { get; set; } = new KProperty { PropertyName = "Accuracy", PropertyType = "Real", PropertyValue = "0.25" };
        public KProperty MinimumPixelReuse { get; set; } = new KProperty { PropertyName = "Minimum Pixel Reuse", PropertyType = "Real", PropertyValue = "3" };
        public KProperty MaximumPixelReuse { get; set; } = new KProperty { PropertyName = "Maximum Pixel Reuse", PropertyType = "Real", PropertyValue = "0" };
        public KProperty RadianceLimit { get; set; } = new KProperty { PropertyName = "Radiance Limit", PropertyType = "Real", PropertyValue = "0.3" };
        /// <summary>
        /// The default value names the Density Estimation group that starts at DensityEnabled
        /// below.
        /// </summary>
        public KProperty SecondaryEstimator { get; set; } = new KProperty { PropertyName = "Secondary Estimator", PropertyType = "String", PropertyValue = "Density Estimation" };
        public KProperty DensityEnabled { get; set; } = new KProperty { PropertyName = "Enabled", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty DirectLighting { get; set; } = new KProperty { PropertyName = "Direct Lighting", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty FinalGathering { get; set; } = new KProperty { PropertyName = "Final Gathering", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty MeshSubdivision { get; set; } = new KProperty { PropertyName = "Mesh Subdivision", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty MaxPhotonTracingDepth { get; set; } = new KProperty { PropertyName = "Max Photon Tracing Depth", PropertyType = "Integer", PropertyValue = "6" };
        public KProperty TerminatingBrightness { get; set; } = new KProperty { PropertyName = "Terminating Brightness", PropertyType = "Real", PropertyValue = "0.01" };
        /// <summary>
        /// The exported name "Samples per Light" comes from PropertyName, not from the property's
        /// own spelling.
        /// </summary>
        public KProperty SamplesperLight { get; set; } = new KProperty { PropertyName = "Samples per Light", PropertyType = "Integer", PropertyValue = "100000" };
        public KProperty SampleSky { get; set; } = new KProperty { PropertyName = "Sample Sky", PropertyType = "Boolean", PropertyValue = "0" };
        /// <summary>
        /// Diffuse Samples, Specular Samples, Dispersion Samples, Trace Reflections and Trace
        /// Refractions also appear in KGlobalSettings under the same names. Here they are separate
        /// objects with their own defaults, for example Diffuse Samples is 1 here against 64 there.
        /// </summary>
        public KProperty DiffuseSamples { get; set; } = new KProperty { PropertyName = "Diffuse Samples", PropertyType = "Integer", PropertyValue = "1" };
        public KProperty SpecularSamples { get; set; } = new KProperty { PropertyName = "Specular Samples", PropertyType = "Integer", PropertyValue = "0" };
        public KProperty DispersionSamples { get; set; } = new KProperty { PropertyName = "Dispersion Samples", PropertyType = "Integer", PropertyValue = "1" };
        public KProperty TraceReflections { get; set; } = new KProperty { PropertyName = "Trace Reflections", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty TraceRefractions { get; set; } = new KProperty { PropertyName = "Trace Refractions", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty ImportanceSampling { get; set; } = new KProperty { PropertyName = "Importance Sampling", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty RussianRoulette { get; set; } = new KProperty { PropertyName = "Russian Roulette", PropertyType = "Boolean", PropertyValue = "0" };
        public KProperty HardwareRendering { get; set; } = new KProperty { PropertyName = "Hardware Rendering", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty Caustics { get; set; } = new KProperty { PropertyName = "Caustics", PropertyType = "Boolean", PropertyValue = "1" };
        public KProperty CausticCount { get; set; } = new KProperty { PropertyName = "Caustic Count", PropertyType = "Integer", PropertyValue = "512" };
        public KProperty CropIntensityHR { get; set; } = new KProperty { PropertyName = "Crop Intensity (HR)", PropertyType = "Real", PropertyValue = "3" };
        public KProperty DensityAccuracy { get; set; } = new KProperty { PropertyName = "Accuracy", PropertyType = "Real", PropertyValue = "0.25" };

        #endregion
    }
}
