/*
 * Serializes a WPF 3D design into an indented XML scene file of nested Object and Parameter
 * elements. The file holds renderer kernel settings, then a scene with global settings, models
 * (mesh, material and frame transform), lights and a camera, then a closing set of Active
 * selections. The constructor opens the writer, writes either one ray tracer or a per-thread set
 * plus a threaded tracer depending on Threads, and leaves the Root element and a Scene object
 * open. Export(DesignTab) fills the scene by walking the viewport's visuals recursively, combining
 * transforms on the way down and sending each GeometryModel3D to the mesh, material and transform
 * writers and each non-ambient Light to ExportLight. Close must come last: it ends the Scene
 * object, writes the Active parameters and closes Root and the file. Every writer shares one
 * XmlWriter, so each WriteStartObject needs a matching WriteEndObject, and nameCount,
 * _LightsExported and _Viewport3D carry state from one call to the next.
 */
using PlayDesigner.Controls;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml;


namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Holds one open output file for its whole life: construct, call Export (or the
    /// ExportCollection/ExportCamera methods directly), then call Close exactly once to finish the
    /// document.
    /// </summary>
    public class KerkytheaExporter
    {


        #region Private variables
        /// <summary>
        /// The single writer every method appends to. Nesting in the output follows the order of
        /// start and end calls only, so an unmatched WriteStartObject or WriteEndObject shifts
        /// every later element to the wrong parent.
        /// </summary>
        private XmlWriter w;
        /// <summary>
        /// Backing field of SpecularSampling. ExportMaterial and ExportMaterialGroup read the field
        /// directly to choose between writing "1" and "0" for the Specular Sampling parameter, and
        /// between the Fresnel and Cosine parameter sets.
        /// </summary>
        private bool _SpecularSampling = false;
        /// <summary>
        /// Counter appended to default names by GetUniqueName. It is shared by lights, models and
        /// materials and is never reset, so unnamed objects get distinct names within one file, and
        /// the number a light receives depends on how many unnamed objects were named before it.
        /// </summary>
        private int nameCount = 0;

        /// <summary>
        /// Singleton settings objects whose PropertyName, PropertyType and PropertyValue triples
        /// the Init methods copy verbatim into the kernel header. Changing a singleton's values
        /// before constructing the exporter changes the header written.
        /// </summary>
        private KGlobalSettings KGRS = KGlobalSettings.Instance;
        private KIrradianceEstimators KIE = KIrradianceEstimators.Instance;
        private KDirectLightEstimators KDLE = KDirectLightEstimators.Instance;
        private KDefaultGlobalSettings KDGS = KDefaultGlobalSettings.Instance;
        private KOctreeEnvironment KOE = KOctreeEnvironment.Instance;
        /// <summary>
        /// Set to false by the constructor and to true by ExportModel3D after each light is handed
        /// to ExportLight. While false, the first Light object that ExportLight writes takes the
        /// user's Shadows and SoftShadows flags.
        /// </summary>
        private bool _LightsExported = true;
        private byte Rvalue = 210;
        private byte Gvalue = 210;
        private byte Bvalue = 210;

        #endregion

        #region Public Enumerations
        /// <summary>
        /// The numeric order of these members indexes the types array in ExportMaterialGroup:
        /// Diffusive (0) writes "Whitted Material" and Ashikhmin (1) writes "Ashikhmin Material".
        /// Reordering or inserting members changes or breaks that mapping.
        /// </summary>
        public enum MaterialTypes
        {
            Diffusive,
            Ashikhmin
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Written by Export as the scene's Background Color parameter. The constructor defaults it
        /// to white.
        /// </summary>
        public Color BackgroundColor { get; set; }
        /// <summary>
        /// When true, ExportMaterialGroup adds a light-grey Reflection texture to materials flagged
        /// as metal; materials not flagged as metal get no reflection texture from this flag.
        /// </summary>
        public bool Reflections { get; set; }
        public Color ReflectionColor { get; set; }
        /// <summary>
        /// Shadows and SoftShadows feed the Shadow and Soft Shadow parameters of the first exported
        /// light, of lights named Light1, and of every fallback light written by the catch block in
        /// ExportLight.
        /// </summary>
        public bool Shadows { get; set; }
        public bool SoftShadows { get; set; }
        public Color ShadowColor { get; set; }
        /// <summary>
        /// Picks both the Material object's type name and which trailing parameter set
        /// ExportMaterialGroup writes.
        /// </summary>
        public MaterialTypes MaterialType { get; set; }
        /// <summary>
        /// Width and Height become the camera's Resolution parameter, formatted as "WIDTHxHEIGHT"
        /// with invariant culture.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// One selects the single Standard Ray Tracer header, more than one selects the per-thread
        /// header, and the same test in Close picks the Active ray tracer. Zero or a negative value
        /// writes no header at all.
        /// </summary>
        public int Threads { get; set; }
        /// <summary>
        /// Used both in the Scene object's identifier "./Scenes/" + Name and as the Active scene
        /// value in Close, so the two always agree for one exporter instance.
        /// </summary>
        public string Name { get; set; }

        public bool SpecularSampling
        {
            get => _SpecularSampling; set => _SpecularSampling = value;
        }

        /// <summary>
        /// Starts as an empty Viewport3D and is replaced by Export with the design tab's viewport.
        /// ExportLight reads its camera and, through a Custom3DViewport cast, its center, extents
        /// and rotation, so lights are placed from whichever viewport is stored here when they are
        /// written.
        /// </summary>
        private Viewport3D _Viewport3D = new Viewport3D();
        #endregion

        #region Constructor
        /// <summary>
        /// Sets rendering defaults (white background, reflections and both shadow kinds on,
        /// diffusive materials, opaque black shadow colour), creates the file and writes the kernel
        /// header at once. The output file is open from here until Close.
        /// </summary>
        public KerkytheaExporter(string outputFileName, string sceneName, int width, int height, int cores, bool specularSampling)
        {
            // Cleared so that the first light written during the coming export gets the
            // user-selected shadow flags.
            _LightsExported = false;
            Name = sceneName;
            Threads = cores;
            SpecularSampling = specularSampling;
            BackgroundColor = Colors.White;
            ReflectionColor = Colors.Gray;
            Reflections = true;
            Shadows = true;
            SoftShadows = true;
            MaterialType = KerkytheaExporter.MaterialTypes.Diffusive;
            ShadowColor = Color.FromArgb((byte)255, (byte)0x00, (byte)0x00, (byte)0x00);

            Width = width;
            Height = height;

            var settings = new XmlWriterSettings();
            settings.Indent = true;

            // Any name containing ".jpg" has its last four characters replaced, whatever they are.
            // For example "scene.jpg" becomes "scene.xml", and "a.jpg.bak" becomes "a.jpg" +
            // ".xml". Names without ".jpg" are used unchanged.
            if (outputFileName.Contains(".jpg"))
                outputFileName = outputFileName.Substring(0, outputFileName.Length - 4) + ".xml";

            // XmlWriter.Create creates or overwrites the file and keeps it open; the Indent
            // setting only affects layout, not the element structure the renderer reads.
            w = XmlWriter.Create(outputFileName, settings);

            // The header choice here must match the Active ray tracer that Close writes, since
            // both test Threads the same way.
            if (Threads == 1)
                Init_SingleCore();
            else if (Threads > 1)
                Init_MultiCore();
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Writes the XML declaration, opens the Root element with Kernel attributes, then writes a
        /// fixed sequence of closed Object blocks: ray tracer, two irradiance estimators, direct
        /// light estimator, octree environment and global settings. It finishes by opening the
        /// Scene object and leaving it open so that models, lights and the camera become its
        /// children until Close ends it.
        /// </summary>
        private void Init_SingleCore()
        {
            w.WriteStartDocument();
            w.WriteStartElement("Root");

            w.WriteAttributeString("Label", "Kernel");
            w.WriteAttributeString("Name", "");
            w.WriteAttributeString("Type", "Kernel");

            // Fixed value that replaces whatever KGRS.SuperSampling holds; only that setting's
            // name and type are taken from the singleton.
            string superSampling = "2x2";

            // Identifier, label, name and type of this ray tracer must match the "Standard Ray
            // Tracer" value that Close writes as the Active ray tracer when Threads is 1.
            WriteStartObject("./Ray Tracers/Standard Ray Tracer", "Standard Ray Tracer", "Standard Ray Tracer", "Ray Tracer");

            WriteParameter(KGRS.Rasterization.PropertyName, KGRS.Rasterization.PropertyType, KGRS.Rasterization.PropertyValue);
            WriteParameter(KGRS.Antialiasing.PropertyName, KGRS.Antialiasing.PropertyType, KGRS.Antialiasing.PropertyValue);
            WriteParameter(KGRS.AntialiasingFilter.PropertyName, KGRS.AntialiasingFilter.PropertyType, KGRS.AntialiasingFilter.PropertyValue);
            WriteParameter(KGRS.AntialiasingThreshold.PropertyName, KGRS.AntialiasingThreshold.PropertyType, KGRS.AntialiasingThreshold.PropertyValue);
            WriteParameter(KGRS.TextureFiltering.PropertyName, KGRS.TextureFiltering.PropertyType, KGRS.TextureFiltering.PropertyValue);
            WriteParameter(KGRS.BrightnessThreshold.PropertyName, KGRS.BrightnessThreshold.PropertyType, KGRS.BrightnessThreshold.PropertyValue);
            WriteParameter(KGRS.MaxRayTracingDepth.PropertyName, KGRS.MaxRayTracingDepth.PropertyType, KGRS.MaxRayTracingDepth.PropertyValue);
            WriteParameter(KGRS.SuperSampling.PropertyName, KGRS.SuperSampling.PropertyType, superSampling);
            WriteParameter(KGRS.IrradianceScale.PropertyName, KGRS.IrradianceScale.PropertyType, KGRS.IrradianceScale.PropertyValue);
            WriteParameter(KGRS.DiffuseSamples.PropertyName, KGRS.DiffuseSamples.PropertyType, KGRS.DiffuseSamples.PropertyValue);
            WriteParameter(KGRS.SpecularSamples.PropertyName, KGRS.SpecularSamples.PropertyType, KGRS.SpecularSamples.PropertyValue);
            WriteParameter(KGRS.DispersionSamples.PropertyName, KGRS.DispersionSamples.PropertyType, KGRS.DispersionSamples.PropertyValue);
            WriteParameter(KGRS.TraceDiffusers.PropertyName, KGRS.TraceDiffusers.PropertyType, KGRS.TraceDiffusers.PropertyValue);
            WriteParameter(KGRS.TraceTranslucencies.PropertyName, KGRS.TraceTranslucencies.PropertyType, KGRS.TraceTranslucencies.PropertyValue);
            WriteParameter(KGRS.TraceFuzzyReflections.PropertyName, KGRS.TraceFuzzyReflections.PropertyType, KGRS.TraceFuzzyReflections.PropertyValue);
            WriteParameter(KGRS.TraceFuzzyRefractions.PropertyName, KGRS.TraceFuzzyRefractions.PropertyType, KGRS.TraceFuzzyRefractions.PropertyValue);
            WriteParameter(KGRS.TraceReflections.PropertyName, KGRS.TraceReflections.PropertyType, KGRS.TraceReflections.PropertyValue);
            WriteParameter(KGRS.TraceRefractions.PropertyName, KGRS.TraceRefractions.PropertyType, KGRS.TraceRefractions.PropertyValue);
            WriteParameter(KGRS.RandomGenerator.PropertyName, KGRS.RandomGenerator.PropertyType, KGRS.RandomGenerator.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Irradiance Estimators/Diffuse Interreflection", "Diffuse Interreflection", "Diffuse Interreflection", "Irradiance Estimator");

            WriteParameter(KIE.DiffuseEnabled.PropertyName, KIE.DiffuseEnabled.PropertyType, KIE.DiffuseEnabled.PropertyValue);
            WriteParameter(KIE.MaxRecursionDepth.PropertyName, KIE.MaxRecursionDepth.PropertyType, KIE.MaxRecursionDepth.PropertyValue);
            WriteParameter(KIE.MaxRayTracingDepth.PropertyName, KIE.MaxRayTracingDepth.PropertyType, KIE.MaxRayTracingDepth.PropertyValue);
            WriteParameter(KIE.FinalGatheringRays.PropertyName, KIE.FinalGatheringRays.PropertyType, KIE.FinalGatheringRays.PropertyValue);
            WriteParameter(KIE.LightSampling.PropertyName, KIE.LightSampling.PropertyType, KIE.LightSampling.PropertyValue);
            WriteParameter(KIE.AmbientLighting.PropertyName, KIE.AmbientLighting.PropertyType, KIE.AmbientLighting.PropertyValue);
            WriteParameter(KIE.Accuracy.PropertyName, KIE.Accuracy.PropertyType, KIE.Accuracy.PropertyValue);
            WriteParameter(KIE.MinimumPixelReuse.PropertyName, KIE.MinimumPixelReuse.PropertyType, KIE.MinimumPixelReuse.PropertyValue);
            WriteParameter(KIE.MaximumPixelReuse.PropertyName, KIE.MaximumPixelReuse.PropertyType, KIE.MaximumPixelReuse.PropertyValue);
            WriteParameter(KIE.RadianceLimit.PropertyName, KIE.RadianceLimit.PropertyType, KIE.RadianceLimit.PropertyValue);
            WriteParameter(KIE.SecondaryEstimator.PropertyName, KIE.SecondaryEstimator.PropertyType, KIE.SecondaryEstimator.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Irradiance Estimators/Density Estimation", "Density Estimation", "Density Estimation", "Irradiance Estimator");

            WriteParameter(KIE.DensityEnabled.PropertyName, KIE.DensityEnabled.PropertyType, KIE.DensityEnabled.PropertyValue);
            WriteParameter(KIE.DirectLighting.PropertyName, KIE.DirectLighting.PropertyType, KIE.DirectLighting.PropertyValue);
            WriteParameter(KIE.FinalGathering.PropertyName, KIE.FinalGathering.PropertyType, KIE.FinalGathering.PropertyValue);
            WriteParameter(KIE.MeshSubdivision.PropertyName, KIE.MeshSubdivision.PropertyType, KIE.MeshSubdivision.PropertyValue);
            WriteParameter(KIE.MaxPhotonTracingDepth.PropertyName, KIE.MaxPhotonTracingDepth.PropertyType, KIE.MaxPhotonTracingDepth.PropertyValue);
            WriteParameter(KIE.TerminatingBrightness.PropertyName, KIE.TerminatingBrightness.PropertyType, KIE.TerminatingBrightness.PropertyValue);
            WriteParameter(KIE.SamplesperLight.PropertyName, KIE.SamplesperLight.PropertyType, KIE.SamplesperLight.PropertyValue);
            WriteParameter(KIE.SampleSky.PropertyName, KIE.SampleSky.PropertyType, KIE.SampleSky.PropertyValue);
            WriteParameter(KIE.DiffuseSamples.PropertyName, KIE.DiffuseSamples.PropertyType, KIE.DiffuseSamples.PropertyValue);
            WriteParameter(KIE.SpecularSamples.PropertyName, KIE.SpecularSamples.PropertyType, KIE.SpecularSamples.PropertyValue);
            WriteParameter(KIE.DispersionSamples.PropertyName, KIE.DispersionSamples.PropertyType, KIE.DispersionSamples.PropertyValue);
            WriteParameter(KIE.TraceReflections.PropertyName, KIE.TraceReflections.PropertyType, KIE.TraceReflections.PropertyValue);
            WriteParameter(KIE.TraceRefractions.PropertyName, KIE.TraceRefractions.PropertyType, KIE.TraceRefractions.PropertyValue);
            WriteParameter(KIE.ImportanceSampling.PropertyName, KIE.ImportanceSampling.PropertyType, KIE.ImportanceSampling.PropertyValue);
            WriteParameter(KIE.RussianRoulette.PropertyName, KIE.RussianRoulette.PropertyType, KIE.RussianRoulette.PropertyValue);
            WriteParameter(KIE.HardwareRendering.PropertyName, KIE.HardwareRendering.PropertyType, KIE.HardwareRendering.PropertyValue);
            WriteParameter(KIE.Caustics.PropertyName, KIE.Caustics.PropertyType, KIE.Caustics.PropertyValue);
            WriteParameter(KIE.CausticCount.PropertyName, KIE.CausticCount.PropertyType, KIE.CausticCount.PropertyValue);
            // FinalGatheringRays is written again inside the Density Estimation object, so the
            // same parameter name and value appear in both irradiance estimator objects.
            WriteParameter(KIE.FinalGatheringRays.PropertyName, KIE.FinalGatheringRays.PropertyType, KIE.FinalGatheringRays.PropertyValue);
            WriteParameter(KIE.CropIntensityHR.PropertyName, KIE.CropIntensityHR.PropertyType, KIE.CropIntensityHR.PropertyValue);
            WriteParameter(KIE.DensityAccuracy.PropertyName, KIE.DensityAccuracy.PropertyType, KIE.DensityAccuracy.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Direct Light Estimators/Refraction Enhanced", "Refraction Enhanced", "Refraction Enhanced", "Direct Light Estimator");

            WriteParameter(KDLE.RefractionEnhancedEnabled.PropertyName, KDLE.RefractionEnhancedEnabled.PropertyType, KDLE.RefractionEnhancedEnabled.PropertyValue);
            WriteParameter(KDLE.PseudoCaustics.PropertyName, KDLE.PseudoCaustics.PropertyType, KDLE.PseudoCaustics.PropertyValue);
            WriteParameter(KDLE.Antialiasing.PropertyName, KDLE.Antialiasing.PropertyType, KDLE.Antialiasing.PropertyValue);
            WriteParameter(KDLE.OptimizedAreaLights.PropertyName, KDLE.OptimizedAreaLights.PropertyType, KDLE.OptimizedAreaLights.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Environments/Octree Environment", "Octree Environment", "Octree Environment", "Environment");

            // The single-core header writes a fixed cell limit of 20 here, whereas the multi-core
            // header takes name, type and value from KOE.MaxObjectsPerCell.
            WriteParameter("Max Objects per Cell", "Integer", "20");

            WriteEndObject();

            // This global settings object sits at Root level, outside the scene; Export later
            // writes a second "Default Global Settings" object inside the Scene object with the
            // ambient light and BackgroundColor.
            WriteStartObject("./Global Settings/Default Global Settings", "Default Global Settings", "", "Global Settings");

            WriteParameter(KDGS.AmbientLight.PropertyName, KDGS.AmbientLight.PropertyType, KDGS.AmbientLight.PropertyValue);
            WriteParameter(KDGS.BackgroundColor.PropertyName, KDGS.BackgroundColor.PropertyType, KDGS.BackgroundColor.PropertyValue);
            WriteParameter(KDGS.ComputeVolumeTransfer.PropertyName, KDGS.ComputeVolumeTransfer.PropertyType, KDGS.ComputeVolumeTransfer.PropertyValue);
            WriteParameter(KDGS.TransferRecursionDepth.PropertyName, KDGS.TransferRecursionDepth.PropertyType, KDGS.TransferRecursionDepth.PropertyValue);
            WriteParameter(KDGS.BackgroundType.PropertyName, KDGS.BackgroundType.PropertyType, KDGS.BackgroundType.PropertyValue);
            WriteParameter(KDGS.SkyIntensity.PropertyName, KDGS.SkyIntensity.PropertyType, KDGS.SkyIntensity.PropertyValue);
            WriteParameter(KDGS.SkyFrame.PropertyName, KDGS.SkyFrame.PropertyType, KDGS.SkyFrame.PropertyValue);
            WriteParameter(KDGS.BackgroundImage.PropertyName, KDGS.BackgroundImage.PropertyType, KDGS.BackgroundImage.PropertyValue);

            WriteEndObject();

            // Left open on purpose: Close's first WriteEndElement is what ends this Scene object.
            WriteStartObject("./Scenes/" + this.Name, "Default Scene", this.Name, "Scene");
        }

        /// <summary>
        /// Same header as Init_SingleCore except for the ray tracers: one Standard Ray Tracer
        /// object per thread, identified "./Ray Tracers/#i" and labelled "#i", then a Threaded Ray
        /// Tracer that refers to them by label. It also leaves the Scene object open for Close to
        /// end.
        /// </summary>
        private void Init_MultiCore()
        {
            w.WriteStartDocument();
            w.WriteStartElement("Root");

            w.WriteAttributeString("Label", "Kernel");
            w.WriteAttributeString("Name", "");
            w.WriteAttributeString("Type", "Kernel");

            string superSampling = "2x2";

            // For Threads = 3 this writes objects "./Ray Tracers/#0", "#1" and "#2", each with the
            // full KGRS parameter list and the fixed "2x2" super sampling.
            for (int i = 0; i < Threads; i++)
            {
                string microThreadIdentifier = string.Format("./Ray Tracers/#{0}", i);
                string microThreadLabel = string.Format("#{0}", i);

                WriteStartObject(microThreadIdentifier, "Standard Ray Tracer", microThreadLabel, "Ray Tracer");

                WriteParameter(KGRS.Rasterization.PropertyName, KGRS.Rasterization.PropertyType, KGRS.Rasterization.PropertyValue);
                WriteParameter(KGRS.Antialiasing.PropertyName, KGRS.Antialiasing.PropertyType, KGRS.Antialiasing.PropertyValue);
                WriteParameter(KGRS.AntialiasingFilter.PropertyName, KGRS.AntialiasingFilter.PropertyType, KGRS.AntialiasingFilter.PropertyValue);
                WriteParameter(KGRS.AntialiasingThreshold.PropertyName, KGRS.AntialiasingThreshold.PropertyType, KGRS.AntialiasingThreshold.PropertyValue);
                // SuperSampling is written after AntialiasingThreshold here but after
                // MaxRayTracingDepth in the single-core header; each value is keyed by name within
                // its object.
                WriteParameter(KGRS.SuperSampling.PropertyName, KGRS.SuperSampling.PropertyType, superSampling);
                WriteParameter(KGRS.TextureFiltering.PropertyName, KGRS.TextureFiltering.PropertyType, KGRS.TextureFiltering.PropertyValue);
                WriteParameter(KGRS.BrightnessThreshold.PropertyName, KGRS.BrightnessThreshold.PropertyType, KGRS.BrightnessThreshold.PropertyValue);
                WriteParameter(KGRS.MaxRayTracingDepth.PropertyName, KGRS.MaxRayTracingDepth.PropertyType, KGRS.MaxRayTracingDepth.PropertyValue);
                WriteParameter(KGRS.IrradianceScale.PropertyName, KGRS.IrradianceScale.PropertyType, KGRS.IrradianceScale.PropertyValue);
                WriteParameter(KGRS.DiffuseSamples.PropertyName, KGRS.DiffuseSamples.PropertyType, KGRS.DiffuseSamples.PropertyValue);
                WriteParameter(KGRS.SpecularSamples.PropertyName, KGRS.SpecularSamples.PropertyType, KGRS.SpecularSamples.PropertyValue);
                WriteParameter(KGRS.DispersionSamples.PropertyName, KGRS.DispersionSamples.PropertyType, KGRS.DispersionSamples.PropertyValue);
                WriteParameter(KGRS.TraceDiffusers.PropertyName, KGRS.TraceDiffusers.PropertyType, KGRS.TraceDiffusers.PropertyValue);
                WriteParameter(KGRS.TraceTranslucencies.PropertyName, KGRS.TraceTranslucencies.PropertyType, KGRS.TraceTranslucencies.PropertyValue);
                WriteParameter(KGRS.TraceFuzzyReflections.PropertyName, KGRS.TraceFuzzyReflections.PropertyType, KGRS.TraceFuzzyReflections.PropertyValue);
                WriteParameter(KGRS.TraceFuzzyRefractions.PropertyName, KGRS.TraceFuzzyRefractions.PropertyType, KGRS.TraceFuzzyRefractions.PropertyValue);
                WriteParameter(KGRS.TraceReflections.PropertyName, KGRS.TraceReflections.PropertyType, KGRS.TraceReflections.PropertyValue);
                WriteParameter(KGRS.TraceRefractions.PropertyName, KGRS.TraceRefractions.PropertyType, KGRS.TraceRefractions.PropertyValue);
                WriteParameter(KGRS.RandomGenerator.PropertyName, KGRS.RandomGenerator.PropertyType, KGRS.RandomGenerator.PropertyValue);

                WriteEndObject();
            }


            WriteStartObject("./Ray Tracers/Threaded Ray Tracer", "Threaded Ray Tracer", "Threaded Ray Tracer", "Ray Tracer");

            // Emits parameters "Thread #0" .. "Thread #(Threads-1)" whose values "#0", "#1", ...
            // equal the labels of the per-thread tracers written above, linking the threaded
            // tracer to them.
            for (int i = 0; i < Threads; i++)
            {
                string identifier = string.Format("Thread #{0}", i);
                string guid = string.Format("#{0}", i);
                WriteParameter(identifier, "String", guid);
            }

            // Fixed network parameters, written only for the threaded tracer; they do not depend
            // on any property of this class.
            WriteParameter("Network Mode", "String", "None");
            WriteParameter("Listening Port", "Integer", "6200");
            WriteParameter("Host", "String", "127.0.0.1");

            WriteEndObject();



            WriteStartObject("./Irradiance Estimators/Diffuse Interreflection", "Diffuse Interreflection", "Diffuse Interreflection", "Irradiance Estimator");

            WriteParameter(KIE.DiffuseEnabled.PropertyName, KIE.DiffuseEnabled.PropertyType, KIE.DiffuseEnabled.PropertyValue);
            WriteParameter(KIE.MaxRecursionDepth.PropertyName, KIE.MaxRecursionDepth.PropertyType, KIE.MaxRecursionDepth.PropertyValue);
            WriteParameter(KIE.MaxRayTracingDepth.PropertyName, KIE.MaxRayTracingDepth.PropertyType, KIE.MaxRayTracingDepth.PropertyValue);
            WriteParameter(KIE.FinalGatheringRays.PropertyName, KIE.FinalGatheringRays.PropertyType, KIE.FinalGatheringRays.PropertyValue);
            WriteParameter(KIE.LightSampling.PropertyName, KIE.LightSampling.PropertyType, KIE.LightSampling.PropertyValue);
            WriteParameter(KIE.AmbientLighting.PropertyName, KIE.AmbientLighting.PropertyType, KIE.AmbientLighting.PropertyValue);
            WriteParameter(KIE.Accuracy.PropertyName, KIE.Accuracy.PropertyType, KIE.Accuracy.PropertyValue);
            WriteParameter(KIE.MinimumPixelReuse.PropertyName, KIE.MinimumPixelReuse.PropertyType, KIE.MinimumPixelReuse.PropertyValue);
            WriteParameter(KIE.MaximumPixelReuse.PropertyName, KIE.MaximumPixelReuse.PropertyType, KIE.MaximumPixelReuse.PropertyValue);
            WriteParameter(KIE.RadianceLimit.PropertyName, KIE.RadianceLimit.PropertyType, KIE.RadianceLimit.PropertyValue);
            WriteParameter(KIE.SecondaryEstimator.PropertyName, KIE.SecondaryEstimator.PropertyType, KIE.SecondaryEstimator.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Irradiance Estimators/Density Estimation", "Density Estimation", "Density Estimation", "Irradiance Estimator");

            WriteParameter(KIE.DensityEnabled.PropertyName, KIE.DensityEnabled.PropertyType, KIE.DensityEnabled.PropertyValue);
            WriteParameter(KIE.DirectLighting.PropertyName, KIE.DirectLighting.PropertyType, KIE.DirectLighting.PropertyValue);
            WriteParameter(KIE.FinalGathering.PropertyName, KIE.FinalGathering.PropertyType, KIE.FinalGathering.PropertyValue);
            WriteParameter(KIE.MeshSubdivision.PropertyName, KIE.MeshSubdivision.PropertyType, KIE.MeshSubdivision.PropertyValue);
            WriteParameter(KIE.MaxPhotonTracingDepth.PropertyName, KIE.MaxPhotonTracingDepth.PropertyType, KIE.MaxPhotonTracingDepth.PropertyValue);
            WriteParameter(KIE.TerminatingBrightness.PropertyName, KIE.TerminatingBrightness.PropertyType, KIE.TerminatingBrightness.PropertyValue);
            WriteParameter(KIE.SamplesperLight.PropertyName, KIE.SamplesperLight.PropertyType, KIE.SamplesperLight.PropertyValue);
            WriteParameter(KIE.SampleSky.PropertyName, KIE.SampleSky.PropertyType, KIE.SampleSky.PropertyValue);
            WriteParameter(KIE.DiffuseSamples.PropertyName, KIE.DiffuseSamples.PropertyType, KIE.DiffuseSamples.PropertyValue);
            WriteParameter(KIE.SpecularSamples.PropertyName, KIE.SpecularSamples.PropertyType, KIE.SpecularSamples.PropertyValue);
            WriteParameter(KIE.DispersionSamples.PropertyName, KIE.DispersionSamples.PropertyType, KIE.DispersionSamples.PropertyValue);
            WriteParameter(KIE.TraceReflections.PropertyName, KIE.TraceReflections.PropertyType, KIE.TraceReflections.PropertyValue);
            WriteParameter(KIE.TraceRefractions.PropertyName, KIE.TraceRefractions.PropertyType, KIE.TraceRefractions.PropertyValue);
            WriteParameter(KIE.ImportanceSampling.PropertyName, KIE.ImportanceSampling.PropertyType, KIE.ImportanceSampling.PropertyValue);
            WriteParameter(KIE.RussianRoulette.PropertyName, KIE.RussianRoulette.PropertyType, KIE.RussianRoulette.PropertyValue);
            WriteParameter(KIE.HardwareRendering.PropertyName, KIE.HardwareRendering.PropertyType, KIE.HardwareRendering.PropertyValue);
            WriteParameter(KIE.Caustics.PropertyName, KIE.Caustics.PropertyType, KIE.Caustics.PropertyValue);
            WriteParameter(KIE.CausticCount.PropertyName, KIE.CausticCount.PropertyType, KIE.CausticCount.PropertyValue);
            WriteParameter(KIE.FinalGatheringRays.PropertyName, KIE.FinalGatheringRays.PropertyType, KIE.FinalGatheringRays.PropertyValue);
            WriteParameter(KIE.CropIntensityHR.PropertyName, KIE.CropIntensityHR.PropertyType, KIE.CropIntensityHR.PropertyValue);
            WriteParameter(KIE.DensityAccuracy.PropertyName, KIE.DensityAccuracy.PropertyType, KIE.DensityAccuracy.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Direct Light Estimators/Refraction Enhanced", "Refraction Enhanced", "Refraction Enhanced", "Direct Light Estimator");

            WriteParameter(KDLE.RefractionEnhancedEnabled.PropertyName, KDLE.RefractionEnhancedEnabled.PropertyType, KDLE.RefractionEnhancedEnabled.PropertyValue);
            WriteParameter(KDLE.PseudoCaustics.PropertyName, KDLE.PseudoCaustics.PropertyType, KDLE.PseudoCaustics.PropertyValue);
            WriteParameter(KDLE.Antialiasing.PropertyName, KDLE.Antialiasing.PropertyType, KDLE.Antialiasing.PropertyValue);
            WriteParameter(KDLE.OptimizedAreaLights.PropertyName, KDLE.OptimizedAreaLights.PropertyType, KDLE.OptimizedAreaLights.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Environments/Octree Environment", "Octree Environment", "Octree Environment", "Environment");

            // Unlike the single-core header, the cell limit comes from the KOE singleton, so both
            // name and value follow its settings.
            WriteParameter(KOE.MaxObjectsPerCell.PropertyName, KOE.MaxObjectsPerCell.PropertyType, KOE.MaxObjectsPerCell.PropertyValue);

            WriteEndObject();

            WriteStartObject("./Global Settings/Default Global Settings", "Default Global Settings", "", "Global Settings");

            WriteParameter(KDGS.AmbientLight.PropertyName, KDGS.AmbientLight.PropertyType, KDGS.AmbientLight.PropertyValue);
            WriteParameter(KDGS.BackgroundColor.PropertyName, KDGS.BackgroundColor.PropertyType, KDGS.BackgroundColor.PropertyValue);
            WriteParameter(KDGS.ComputeVolumeTransfer.PropertyName, KDGS.ComputeVolumeTransfer.PropertyType, KDGS.ComputeVolumeTransfer.PropertyValue);
            WriteParameter(KDGS.TransferRecursionDepth.PropertyName, KDGS.TransferRecursionDepth.PropertyType, KDGS.TransferRecursionDepth.PropertyValue);
            WriteParameter(KDGS.BackgroundType.PropertyName, KDGS.BackgroundType.PropertyType, KDGS.BackgroundType.PropertyValue);
            WriteParameter(KDGS.SkyIntensity.PropertyName, KDGS.SkyIntensity.PropertyType, KDGS.SkyIntensity.PropertyValue);
            WriteParameter(KDGS.SkyFrame.PropertyName, KDGS.SkyFrame.PropertyType, KDGS.SkyFrame.PropertyValue);
            WriteParameter(KDGS.BackgroundImage.PropertyName, KDGS.BackgroundImage.PropertyType, KDGS.BackgroundImage.PropertyValue);

            WriteEndObject();

            // Scene object opened last and kept open; everything Export writes becomes its
            // content.
            WriteStartObject("./Scenes/" + this.Name, "Default Scene", this.Name, "Scene");
        }

        /// <summary>
        /// Must be called once, after all exporting: ends the Scene object opened by the Init
        /// method, writes the Active selections as direct children of Root, then closes Root, the
        /// document and the file. The Active ray tracer is chosen by the same Threads test as the
        /// constructor. With Threads of zero or less the Init methods never opened Root or Scene,
        /// so the element structure the ends expect is missing.
        /// </summary>
        public void Close()
        {
            // Ends the Scene object; any object left unclosed by an export method would be ended
            // here instead, shifting the nesting.
            w.WriteEndElement();

            if (Threads == 1)
                WriteParameter("./Ray Tracers/Active", "String", "Standard Ray Tracer");
            else if (Threads > 1)
                WriteParameter("./Ray Tracers/Active", "String", "Threaded Ray Tracer");

            // These selections name objects written by the Init methods; the Null Filter is named
            // here but no filter object is written by this class.
            WriteParameter("./Irradiance Estimators/Active", "String", "Diffuse Interreflection");
            WriteParameter("./Direct Light Estimators/Active", "String", "Refraction Enhanced");
            WriteParameter("./Environments/Active", "String", "Octree Environment");
            WriteParameter("./Filters/Active", "String", "Null Filter");
            // Uses Name, matching the Name attribute of the Scene object opened in the header.
            WriteParameter("./Scenes/Active", "String", this.Name);

            w.WriteEndElement();
            w.WriteEndDocument();
            // Flushes and releases the file; the writer cannot be used afterwards, so no Export
            // call may follow Close.
            w.Close();
        }

        /// <summary>
        /// Writes one self-closed Parameter element with Name, Type and Value attributes. The value
        /// is turned into text with ToString, so a null value throws a NullReferenceException and
        /// numeric objects are formatted with the current culture.
        /// </summary>
        private void WriteParameter(string name, string type, object value)
        {
            w.WriteStartElement("Parameter");
            w.WriteAttributeString("Name", name);
            w.WriteAttributeString("Type", type);
            w.WriteAttributeString("Value", value.ToString());
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes an Object element with attributes and no children.
        /// </summary>
        protected void WriteObject(string identifier, string label, string name, string type)
        {
            WriteStartObject(identifier, label, name, type);
            WriteEndObject();
        }

        /// <summary>
        /// Opens an Object element and writes its four attributes; the element stays open, so later
        /// Parameter and Object writes become its children until a matching WriteEndObject.
        /// Attributes go first because XmlWriter only accepts attributes before any child content.
        /// </summary>
        protected void WriteStartObject(string identifier, string label, string name, string type)
        {
            w.WriteStartElement("Object");
            w.WriteAttributeString("Identifier", identifier);
            w.WriteAttributeString("Label", label);
            w.WriteAttributeString("Name", name);
            w.WriteAttributeString("Type", type);
        }
        /// <summary>
        /// Closes the innermost open element, whichever it is; correctness depends entirely on
        /// callers pairing it with WriteStartObject.
        /// </summary>
        protected void WriteEndObject()
        {
            w.WriteEndElement();
        }

        /// <summary>
        /// Builds a Matrix3D whose first three columns hold the normalized right, up and look
        /// vectors and whose fourth row is the origin translation. Right is direction × up; for
        /// direction (0,1,0) and up (0,0,1) it is (1,0,0). Up is only normalized, not made
        /// perpendicular to direction. If direction is parallel to up the cross product is zero and
        /// normalizing it yields NaN components.
        /// </summary>
        private Matrix3D CreateTransform(Point3D origin, Vector3D direction, Vector3D up)
        {
            Vector3D lookDirection = direction;
            Vector3D right = Vector3D.CrossProduct(direction, up);
            Vector3D trueUp = up;
            right.Normalize();
            trueUp.Normalize();
            lookDirection.Normalize();
            Matrix3D matrix = new Matrix3D(
                    right.X, trueUp.X, lookDirection.X, 0,
                    right.Y, trueUp.Y, lookDirection.Y, 0,
                    right.Z, trueUp.Z, lookDirection.Z, 0,
                    origin.X, origin.Y, origin.Z, 1);
            Point3D p1 = matrix.Transform(new Point3D(1, 0, 0));
            Point3D p2 = matrix.Transform(new Point3D(0, 1, 0));
            Point3D p3 = matrix.Transform(new Point3D(0, 0, 1));
            return matrix;
        }

        /// <summary>
        /// Returns a whole number between minimum and maximum: NextDouble is scaled into [minimum,
        /// maximum) and Math.Round, which rounds halves to even, can reach maximum. For example
        /// minimum 1000, maximum 1000000 and a draw of 0.5 give 500500.
        /// </summary>
        public static double GetRandomNumber(double minimum, double maximum)
        {
            Random random = new Random();
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum);
        }
        /// <summary>
        /// Depth-first search of the logical tree that checks a node's children before the node
        /// itself, so the first ambient light in child order at the deepest level wins. At each
        /// ModelVisual3D only the direct children of a Model3DGroup content are tested; nested
        /// groups and content that is itself an AmbientLight are not. Returns null when nothing
        /// matches.
        /// </summary>
        private AmbientLight FindAmbientLight(DependencyObject parent)
        {
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(parent))
            {
                AmbientLight a = FindAmbientLight(child);
                if (a != null) return a;
            }
            var mv3d = parent as ModelVisual3D;
            if (mv3d != null)
            {
                var group = mv3d.Content as Model3DGroup;
                if (group != null)
                {
                    foreach (var model in group.Children)
                    {
                        var a = model as AmbientLight;
                        if (a != null) return a;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the object's Name if it is non-empty, unchanged and without checking for
        /// duplicates. An empty name is replaced by defaultName plus the incremented shared
        /// counter, e.g. "Light1", then "GeometryModel3D2", then "Material3"; every such call
        /// advances the counter even if the result is not used.
        /// </summary>
        private string GetUniqueName(DependencyObject o, string defaultName)
        {
            string n = o.GetValue(FrameworkElement.NameProperty) as string;
            if (n == "")
            {
                nameCount++;
                n = defaultName + nameCount.ToString();
            }
            return n;
        }

        /// <summary>
        /// Reads the ColorProperty four times and rebuilds the colour. The locals named red and
        /// green hold the swapped channels, but they are swapped back in FromArgb, so the returned
        /// colour keeps the brush's A, R, G and B: R=0x10, G=0x20 gives red=0x20, green=0x10 and
        /// FromArgb(a, 0x10, 0x20, b).
        /// </summary>
        private Color ConvertBrushToColor(Brush br)
        {
            byte a = ((Color)br.GetValue(SolidColorBrush.ColorProperty)).A;
            byte red = ((Color)br.GetValue(SolidColorBrush.ColorProperty)).G;
            byte green = ((Color)br.GetValue(SolidColorBrush.ColorProperty)).R;
            byte blue = ((Color)br.GetValue(SolidColorBrush.ColorProperty)).B;

            Color color = Color.FromArgb(a, green, red, blue);

            return color;
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Writes one or more Light objects for a non-ambient light. The count, position offsets,
        /// multipliers, focus distances and radii come from comma-separated lists in the KLights
        /// singleton; the i-th Light object uses the i-th entry. Any exception, for example from an
        /// index past the end of a list, switches to the catch block, which writes one fallback
        /// light with fixed values and resets most of the stored lists to their defaults.
        /// </summary>
        public void ExportLight(Light l)
        {
            // Tracks whether a Light object is open so the catch block can end it before writing
            // its fallback light.
            bool lightOpen = false;
            try
            {
                // Ambient lights produce no Light object; Export writes the ambient colour into
                // the scene's global settings instead.
                if (l is AmbientLight) return;
                DirectionalLight directional = l as DirectionalLight;
                SpotLight spot = l as SpotLight;
                // True only for spot lights; it selects the "Spot Light" emittance and positions
                // the light from the viewport centre instead of the camera.
                bool ok = l is SpotLight;

                KLights kLights = KLights.Instance;
                int numberOfLights = 0;
                // A value that does not parse leaves numberOfLights at 0; the loop then writes
                // nothing and no exception occurs, so this light produces no object at all.
                Int32.TryParse(kLights.NumberOfLights.PropertyValue, out numberOfLights);

                // Each list gets a leading "0" so that the 1-based loop index i addresses the i-th
                // user entry: "5,10" becomes ["0","5","10"] and the second light reads "10".
                List<string> xVariance = new List<string>(kLights.LightXVariance.PropertyValue.Split(','));
                xVariance.Insert(0, "0");
                List<string> yVariance = new List<string>(kLights.LightYVariance.PropertyValue.Split(','));
                yVariance.Insert(0, "0");
                List<string> zVariance = new List<string>(kLights.LightZVariance.PropertyValue.Split(','));
                zVariance.Insert(0, "0");

                List<string> multipliers = new List<string>(kLights.Multipliers.PropertyValue.Split(','));
                multipliers.Insert(0, "0");

                List<string> focusDistances = new List<string>(kLights.FocusDistances.PropertyValue.Split(','));
                focusDistances.Insert(0, "0");
                List<string> radiuses = new List<string>(kLights.Radiuses.PropertyValue.Split(','));
                radiuses.Insert(0, "0");

                // Repeats the whole Light object numberOfLights times for this one light. An
                // unnamed light gets a new counter suffix each time (Light1, Light2, ...) while a
                // named light repeats the same identifier.
                for (int i = 1; i <= numberOfLights; i++)
                {
                    string identifier = GetUniqueName(l, "Light");
                    WriteStartObject("./Lights/" + identifier, "Default Light", identifier, "Light");
                    lightOpen = true;
                    string light_property = ok ? "Spot Light" : "Omni Light";
                    // The Emittance object holds the radiance texture and attenuation and is
                    // closed before the light-level parameters that follow.
                    WriteStartObject(light_property, light_property, "", "Emittance");
                    WriteStartObject("./Radiance/Constant Texture", "Constant Texture", "", "Texture");
                    WriteParameter("Color", "RGB", l.Color.ToKerkytheaString());
                    WriteEndObject();
                    WriteParameter("Attenuation", "String", "None");
                    WriteEndObject();
                    WriteParameter("Enabled", "Boolean", "1");

                    // Only the first Light object of the first light in an export, or any object
                    // named exactly "Light1", gets the user's Shadow and Soft Shadow flags; all
                    // others are written with both set to "0". "Light1" arises only when this
                    // light was unnamed and no other unnamed object was named earlier in the
                    // export.
                    if (i == 1 && !_LightsExported)
                    {
                        WriteParameter("Shadow", "Boolean", Shadows ? "1" : "0");
                        WriteParameter("Soft Shadow", "Boolean", SoftShadows ? "1" : "0");
                    }
                    else
                    {
                        if (identifier == "Light1")
                        {
                            WriteParameter("Shadow", "Boolean", Shadows ? "1" : "0");
                            WriteParameter("Soft Shadow", "Boolean", SoftShadows ? "1" : "0");
                        }
                        else
                        {
                            WriteParameter("Shadow", "Boolean", "0");
                            WriteParameter("Soft Shadow", "Boolean", "0");
                        }
                    }

                    Custom3DViewport _viewport = _Viewport3D as Custom3DViewport;

                    double x, y, z;
                    Matrix3D transfom3D;
                    // The up vector for every light transform is +Z.
                    Vector3D upDirection = new Vector3D(0, 0, 1);

                    // Spot lights sit 100 units above the viewport centre along Y and aim along
                    // the spot's Direction; the spot's own Position is used only by the fallback
                    // in the catch block.
                    if (ok)
                    {
                        x = (_Viewport3D as Custom3DViewport).Center.X;
                        y = (_Viewport3D as Custom3DViewport).Center.Y + 100;
                        z = (_Viewport3D as Custom3DViewport).Center.Z;
                        Point3D vlight = new Point3D(x, y, z);
                        transfom3D = CreateTransform(vlight, spot.Direction, upDirection);
                    }
                    else
                    {
                        // Non-spot lights take the camera position as their base. The offsets are
                        // parsed with the current culture and a value that fails to parse counts
                        // as 0.
                        PerspectiveCamera c = _Viewport3D.Camera as PerspectiveCamera;
                        Point3D point = c.Position;

                        double xV, yV, zV;
                        double.TryParse(xVariance[i], out xV);
                        double.TryParse(yVariance[i], out yV);
                        double.TryParse(zVariance[i], out zV);

                        Point3D vlight = new Point3D();

                        // The Light1 position depends on which band RotationAngle % 360 falls in.
                        // The % keeps the sign, so 405 gives 45 and selects the first band: X plus
                        // half the extents' X size, Y raised by 120, Z plus half the extents' Y
                        // size. Values outside the four bands, such as 0, exactly 90, or 200, use
                        // the last branch: centre plus offsets, with no 120 lift.
                        if (identifier == "Light1")
                        {
                            if (_viewport.RotationAngle % 360 >= .1 && _viewport.RotationAngle % 360 <= 89.9)
                            {
                                x = _viewport.Center.X + xV + _viewport.Extents.Size.X / 2.0;
                                // The Y variance list is added to Z and the Z variance list to Y,
                                // so the stored lists follow a different axis order from the
                                // viewport.
                                y = _viewport.Center.Y + 120 + zV;
                                z = _viewport.Center.Z + yV + _viewport.Extents.Size.Y / 2.0;
                            }
                            else if (_viewport.RotationAngle % 360 >= 90.1 && _viewport.RotationAngle % 360 <= 179.9)
                            {
                                x = _viewport.Center.X + xV - _viewport.Extents.Size.X / 2.0;
                                y = _viewport.Center.Y + 120 + zV;
                                z = _viewport.Center.Z + yV + _viewport.Extents.Size.Y / 2.0;
                            }

                            else if (_viewport.RotationAngle % 360 <= -.1 && _viewport.RotationAngle % 360 >= -89.9)
                            {
                                x = _viewport.Center.X + xV + _viewport.Extents.Size.X / 2.0;
                                y = _viewport.Center.Y + 120 + zV;
                                z = _viewport.Center.Z + yV - _viewport.Extents.Size.Y / 2.0;
                            }
                            else if (_viewport.RotationAngle % 360 <= -90.1 && _viewport.RotationAngle % 360 >= -179.9)
                            {
                                x = _viewport.Center.X + xV - _viewport.Extents.Size.X / 2.0;
                                y = _viewport.Center.Y + 120 + zV;
                                z = _viewport.Center.Z + yV - _viewport.Extents.Size.Y / 2.0;
                            }
                            else
                            {
                                x = _viewport.Center.X + xV;
                                y = _viewport.Center.Y + zV;
                                z = _viewport.Center.Z + yV;
                            }
                            vlight = new Point3D(x, y, z);
                            // Directional lights aim along their own Direction; any other non-spot
                            // light aims along the camera's look direction.
                            transfom3D = CreateTransform(vlight, directional != null ? directional.Direction : c.LookDirection, upDirection);
                        }
                        else
                        {
                            // Lights other than Light1 sit at the camera position plus their
                            // offsets, with the same Y/Z swap of the variance lists.
                            x = point.X + xV;
                            y = point.Y + zV;
                            z = point.Z + yV;
                            vlight = new Point3D(x, y, z);
                            transfom3D = CreateTransform(vlight, directional != null ? directional.Direction : c.LookDirection, upDirection);
                        }

                    }


                    // The light's frame uses the same twelve-value layout as model transforms,
                    // never mirrored.
                    ExportTransform(transfom3D, false);



                    // When a list has fewer entries than i, the first user entry (index 1) is used
                    // instead, so one multiplier can serve every light.
                    WriteParameter("Multiplier", "Real", multipliers.Count > i ? multipliers[i] : multipliers[1]);
                    WriteParameter("Focus Distance", "Real", focusDistances.Count > i ? focusDistances[i] : focusDistances[1]); ;
                    WriteParameter("Radius", "Real", radiuses.Count > i ? radiuses[i] : radiuses[1]);

                    WriteParameter("Shadow Color", "RGB", ShadowColor.ToKerkytheaString());

                    WriteEndObject();
                    // Cleared after the object is closed so a later exception does not close an
                    // extra element.
                    lightOpen = false;
                }
            }
            catch (Exception ex)
            {
                // Fallback path: ends a half-written Light object if one is open, writes one light
                // with fixed values, then resets stored list settings. Light objects completed
                // before the exception stay in the file.
                Debug.WriteLine(ex);
                if (lightOpen) WriteEndObject();
                if (l is AmbientLight) return;
                DirectionalLight directional = l as DirectionalLight;
                SpotLight spot = l as SpotLight;
                bool ok = l is SpotLight;
                // A second name is requested, which advances the shared counter again for an
                // unnamed light.
                var identifier = GetUniqueName(l, "Light");
                WriteStartObject("./Lights/" + identifier, "Default Light", identifier, "Light");
                string light_property = ok ? "Spot Light" : "Omni Light";
                WriteStartObject(light_property, light_property, "", "Emittance");
                WriteStartObject("./Radiance/Constant Texture", "Constant Texture", "", "Texture");
                WriteParameter("Color", "RGB", l.Color.ToKerkytheaString());
                WriteEndObject();
                WriteParameter("Attenuation", "String", "None");
                if (ok)
                {
                    // Only fallback spot lights get the fixed Fall Off and Hot Spot values; the
                    // normal path writes neither parameter.
                    WriteParameter("Fall Off", "Real", "90");
                    WriteParameter("Hot Spot", "Real", "40");
                }
                WriteEndObject();
                WriteParameter("Enabled", "Boolean", "1");
                WriteParameter("Shadow", "Boolean", Shadows ? "1" : "0");
                WriteParameter("Soft Shadow", "Boolean", SoftShadows ? "1" : "0");

                Matrix3D transfom3D;
                Vector3D upDirection = new Vector3D(0, 0, 1);
                if (ok)
                {
                    // Unlike the normal path, a fallback spot light is placed at the spot's own
                    // Position.
                    transfom3D = CreateTransform(spot.Position, spot.Direction, upDirection);
                }
                else
                {
                    // Fallback omni and directional lights sit exactly at the camera position,
                    // with no offsets.
                    PerspectiveCamera c = _Viewport3D.Camera as PerspectiveCamera;
                    Point3D point = c.Position;
                    double x, y, z;
                    x = point.X; y = point.Y; z = point.Z;
                    Point3D vlight = new Point3D(x, y, z);
                    transfom3D = CreateTransform(vlight, directional != null ? directional.Direction : c.LookDirection, upDirection);
                }
                ExportTransform(transfom3D, false);
                // Fixed values written instead of the KLights lists, since reading those lists may
                // be what failed.
                WriteParameter("Multiplier", "Real", "1.0");
                WriteParameter("Focus Distance", "Real", "4");
                WriteParameter("Radius", "Real", ".8");



                WriteParameter("Shadow Color", "RGB", ShadowColor.ToKerkytheaString());

                WriteEndObject();

                #region Reset values
                // Reset the stored light settings to their defaults
                KLights kLights = KLights.Instance;

                // Each reset value is taken from a newly constructed KLights, leaving the
                // singleton instance in place; the X and Y variance lists are not touched here.
                kLights.LightZVariance.PropertyValue = new KLights().LightZVariance.PropertyValue;
                kLights.Multipliers.PropertyValue = new KLights().Multipliers.PropertyValue;
                kLights.FocusDistances.PropertyValue = new KLights().FocusDistances.PropertyValue;
                kLights.Radiuses.PropertyValue = new KLights().Radiuses.PropertyValue;
                #endregion
            }
        }

        /// <summary>
        /// Writes a Pinhole Camera object named "Camera #1" with fixed focal length and film
        /// height, a resolution from Width and Height, and a frame from the camera's position, look
        /// and up directions. The camera must be a PerspectiveCamera; any other type leaves camera
        /// null and its Position cannot be read.
        /// </summary>
        public void ExportCamera(Camera c)
        {
            PerspectiveCamera camera = c as PerspectiveCamera;
            var identifier = "Camera #1";
            WriteStartObject("./Cameras/" + identifier, "Pinhole Camera", identifier, "Camera");

            double width = this.Width;
            double height = this.Height;
            double filmHeight = 10;
            double focalLength = 21.5;
            double s = 1;
            WriteParameter("Focal Length (mm)", "Real", String.Format(CultureInfo.InvariantCulture, "{0}", focalLength));
            WriteParameter("Film Height (mm)", "Real", String.Format(CultureInfo.InvariantCulture, "{0}", filmHeight));
            // Invariant culture keeps the text as digits and "x" in every locale; with s = 1,
            // Width 1920 and Height 1080 give "1920x1080".
            WriteParameter("Resolution", "String", String.Format(CultureInfo.InvariantCulture, "{0}x{1}", width * s, height * s));

            // The camera's own up direction is used here, while lights always use +Z.
            Matrix3D transfom3D = CreateTransform(camera.Position, camera.LookDirection, camera.UpDirection);
            ExportTransform(transfom3D, false);

            WriteParameter("Focus Distance", "Real", "1");
            WriteParameter("f-number", "String", "Pinhole");
            WriteParameter("Lens Samples", "Integer", "3");
            WriteParameter("Blades", "Integer", "6");
            WriteParameter("Diaphragm", "String", "Circular");
            WriteParameter("Projection", "String", "Planar");

            WriteEndObject();
        }

        /// <summary>
        /// Writes a Frame parameter in the same twelve-value layout as ExportTransform, but the Y
        /// translation slot carries yOffset instead of the matrix's OffsetY. yOffset starts as the
        /// component's YOffset; a file name containing "F-" (any case) with a zero offset uses
        /// 23.555. For a family containing "Post Caps" (case-sensitive) yOffset becomes YOffset
        /// plus the matrix's OffsetY, overriding the 23.555 case. Mirroring is not applied on this
        /// path.
        /// </summary>
        public void ExportPostTransform(Matrix3D m, DesignTab dt, Component2D comp2d, Component3D comp3d)
        {
            double yOffset = comp3d.YOffset;

            if (comp3d.FileName.ToUpper().Contains("F-") && yOffset == 0) yOffset = 23.555;

            if (comp2d.Family.Contains("Post Caps"))
                yOffset = (comp3d.YOffset + m.OffsetY);
            var value = string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000} {4:0.000000} {5:0.000000} {6:0.000000} {7:0.000000} {8:0.000000} {9:0.000000} {10:0.000000} {11:0.000000}",
                m.M11, m.M12, m.M31, m.OffsetX, m.M21, m.M22, m.M23, yOffset, m.M13, m.M32, m.M33, m.OffsetZ);
            WriteParameter("Frame", "Transform", value);
        }
        /// <summary>
        /// Writes twelve values in the order shown, as three groups of four, each group ending with
        /// OffsetX, OffsetY or OffsetZ. Six decimals and the invariant culture keep the separator a
        /// dot in every locale. Mirroring appears only as the negated first value.
        /// </summary>
        public void ExportTransform(Matrix3D m, bool mirrored)
        {
            if (!mirrored)
            {
                var value = string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000} {4:0.000000} {5:0.000000} {6:0.000000} {7:0.000000} {8:0.000000} {9:0.000000} {10:0.000000} {11:0.000000}",
                m.M11, m.M12, m.M31, m.OffsetX, m.M21, m.M22, m.M23, m.OffsetY, m.M13, m.M32, m.M33, m.OffsetZ);
                WriteParameter("Frame", "Transform", value);
            }
            else
            {
                var value = string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000} {4:0.000000} {5:0.000000} {6:0.000000} {7:0.000000} {8:0.000000} {9:0.000000} {10:0.000000} {11:0.000000}",
                -m.M11, m.M12, m.M31, m.OffsetX, m.M21, m.M22, m.M23, m.OffsetY, m.M13, m.M32, m.M33, m.OffsetZ);
                WriteParameter("Frame", "Transform", value);
            }
        }
        /// <summary>
        /// Writes exactly the same Frame text as ExportTransform(Matrix3D, bool) for the same
        /// matrix and flag.
        /// </summary>
        public void ExportTransform(Matrix3D m, Component3D comp3d, bool mirrored)
        {
            if (!mirrored)
            {
                var value = string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000} {4:0.000000} {5:0.000000} {6:0.000000} {7:0.000000} {8:0.000000} {9:0.000000} {10:0.000000} {11:0.000000}",
                m.M11, m.M12, m.M31, m.OffsetX, m.M21, m.M22, m.M23, m.OffsetY, m.M13, m.M32, m.M33, m.OffsetZ);

                WriteParameter("Frame", "Transform", value);
            }
            else
            {
                var value = string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000} {4:0.000000} {5:0.000000} {6:0.000000} {7:0.000000} {8:0.000000} {9:0.000000} {10:0.000000} {11:0.000000}",
                -m.M11, m.M12, m.M31, m.OffsetX, m.M21, m.M22, m.M23, m.OffsetY, m.M13, m.M32, m.M33, m.OffsetZ);
                WriteParameter("Frame", "Transform", value);
            }
        }

        /// <summary>
        /// Writes a Triangular Mesh Surface object with three list parameters, each carrying its
        /// entry count in the Value attribute and one child element per entry. The Smooth and AA
        /// Tolerance parameters are fixed.
        /// </summary>
        public void ExportMesh(MeshGeometry3D m, string name)
        {
            WriteStartObject("Triangular Mesh", "Triangular Mesh", "", "Surface");

            w.WriteStartElement("Parameter");
            w.WriteAttributeString("Name", "Vertex List");
            w.WriteAttributeString("Type", "Point3D List");
            // One P element per position, in order, so the face indices written below refer to
            // these entries by position.
            w.WriteAttributeString("Value", m.Positions.Count.ToString());
            foreach (Point3D p in m.Positions)
            {
                w.WriteStartElement("P");
                w.WriteAttributeString("xyz", p.ToKerkytheaString());
                w.WriteEndElement();
            }
            w.WriteEndElement();

            // Integer division drops trailing indices that do not form a full triangle: 7 indices
            // give 2 faces.
            var iCount = m.TriangleIndices.Count / 3;

            w.WriteStartElement("Parameter");
            w.WriteAttributeString("Name", "Normal List");
            w.WriteAttributeString("Type", "Point3D List");
            // The normal list has one entry per triangle index, not per vertex: each corner's
            // normal is looked up by its vertex index, so 7 indices give 7 normals even though
            // only 2 faces are written.
            w.WriteAttributeString("Value", m.TriangleIndices.Count.ToString());

            foreach (int i in m.TriangleIndices)
            {
                Vector3D p;
                // A mesh with no normals writes zero vectors; a mesh with fewer normals than its
                // largest index throws when that index is reached.
                if (m.Normals.Count > 0) p = m.Normals[i];
                else p = new Vector3D();
                w.WriteStartElement("P");
                w.WriteAttributeString("xyz", p.ToKerkytheaString());
                w.WriteEndElement();
            }

            w.WriteEndElement();


            w.WriteStartElement("Parameter");
            w.WriteAttributeString("Name", "Index List");
            w.WriteAttributeString("Type", "Triangle Index List");
            w.WriteAttributeString("Value", iCount.ToString());

            for (int i = 0; i < iCount; i++)
            {
                int x = m.TriangleIndices[i * 3];
                int y = m.TriangleIndices[i * 3 + 1];
                int z = m.TriangleIndices[i * 3 + 2];

                w.WriteStartElement("F");
                // Indices are written in the mesh's own winding order, three per F element.
                w.WriteAttributeString("ijk", string.Format("{0} {1} {2}", x, y, z));
                w.WriteEndElement();
            }

            w.WriteEndElement();

            WriteParameter("Smooth", "Boolean", "1");
            WriteParameter("AA Tolerance", "Real", "15");

            WriteEndObject();
        }

        /// <summary>
        /// Exports one component model: the Model object is identified by the mesh's name from the
        /// component's Geometry map, its material is flagged as metal when the colour item for the
        /// mesh's prefix uses "Powdercoat", and its frame goes through the post-specific writer for
        /// post and post-cap families. comp3d must be non-null by the time ID is read;
        /// ExportModel3D only calls this overload when it is.
        /// </summary>
        public void ExportGeometryModel3D(DesignTab dt, Component3D comp3d, GeometryModel3D g, Transform3D transform)
        {
            MainWindow mw = Utilities.FindParent<MainWindow>(dt.Parent);

            // Calling GetUniqueName advances the shared counter even though the Model object is
            // identified by meshName, which affects whether a later light is named Light1.
            var name = GetUniqueName(g, g.GetType().Name);

            string family = "Component";

            bool isMetal = false;
            string meshName = "Mesh";
            // A random prefix is kept only when comp3d is null; a component replaces it with the
            // prefix derived from its mesh name.
            string prefix = string.Format("Prefix_{0}", GetRandomNumber(1000.0, 1000000.0));

            MeshGeometry3D t = g.Geometry as MeshGeometry3D;

            if (comp3d != null)
            {
                family = System.IO.Path.GetFileName(comp3d.FileName);
                // Drops the last eight characters of the file name; a 12-character name keeps its
                // first 4, and a name shorter than 8 characters throws.
                family = family.Substring(0, family.Length - 8);

                // Meshes not registered in the component's Geometry map keep the default "Mesh",
                // so several models can share the identifier "./Models/Mesh".
                if (comp3d.Geometry.ContainsKey(t))
                    meshName = comp3d.Geometry[t];

                Debug.Assert(t != null, "Unknown geometry " + g);

                prefix = DesignTabFunctions.GetPrefixFromMeshName(mw, meshName);
                name = string.Format("{0}_{1}", family, GetRandomNumber(1000.0, 1000000.0));
            }

            WriteStartObject("./Models/" + meshName, "Default Model", meshName, "Model");
            ExportMesh(t, "Mesh");

            var colorItem = PlayDesignerData.COLOR.ColorManager.Instance.GetColorableItemByPrefix(prefix);

            // isMetal switches ExportMaterial and ExportMaterialGroup to their metal parameter
            // sets and enables the light-grey reflection texture when Reflections is on.
            if (colorItem != null && colorItem.Material == "Powdercoat")
                isMetal = true;

            if (g.Material != null)
                ExportMaterialGroup(comp3d, meshName, g.Material, isMetal);

            // Transform3DGroup's Value multiplies its children in the order added, giving the
            // accumulated parent transform times the geometry's own transform.
            Transform3DGroup xform = new Transform3DGroup();
            xform.Children.Add(transform);
            xform.Children.Add(g.Transform);

            var comp2d = DesignTabFunctions.GetComponent2DFromID(dt, comp3d.ID);

            if (comp2d != null)
            {
                // Family names are compared in upper case here, but ExportPostTransform's own
                // "Post Caps" test is case-sensitive.
                if (comp2d.Family.ToUpper().Contains("POSTS") || comp2d.Family.ToUpper().Contains("POST CAPS"))
                    ExportPostTransform(xform.Value, dt, comp2d, comp3d);
                else
                {
                    // Mirrored components negate the first value of the frame, as ExportTransform
                    // describes.
                    if (comp3d.Mirrored)
                        ExportTransform(xform.Value, comp3d, true);
                    else ExportTransform(xform.Value, comp3d, false);
                }
            }
            else
            {
                if (comp3d.Mirrored)
                    ExportTransform(xform.Value, comp3d, true);
                else
                    ExportTransform(xform.Value, comp3d, false);
            }
            WriteEndObject();
        }
        /// <summary>
        /// Exports a model that is not tied to a component. Its identifier comes from
        /// GetUniqueName, and an unnamed model, whose default name "GeometryModel3D&lt;n&gt;"
        /// contains "GeometryModel", gets a fixed grey diffuse material instead of its own; named
        /// models keep their material.
        /// </summary>
        public void ExportGeometryModel3D(GeometryModel3D g, Transform3D transform)
        {
            var name = GetUniqueName(g, g.GetType().Name);

            WriteStartObject("./Models/" + name, "Default Model", name, "Model");

            MeshGeometry3D t = g.Geometry as MeshGeometry3D;

            Debug.Assert(t != null, "Unknown geometry " + g);

            ExportMesh(t, "Mesh");

            if (g.Material != null)
            {
                if (name.Contains("GeometryModel"))
                {
                    DiffuseMaterial greyMaterial = new DiffuseMaterial() { AmbientColor = Colors.White, Color = Colors.White, Brush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD3D3D3") };

                    // Metal is always false on this path, so only the diffuse, non-metal parameter
                    // sets apply.
                    ExportMaterialGroup(null, "Mesh", greyMaterial, false);
                }
                else
                    ExportMaterialGroup(null, "Mesh", g.Material, false);
            }
            Transform3DGroup xform = new Transform3DGroup();
            xform.Children.Add(transform);
            xform.Children.Add(g.Transform);

            // Never mirrored on this path; the frame is the parent transform times the geometry's
            // own transform.
            ExportTransform(xform.Value, false);

            WriteEndObject();
        }


        /// <summary>
        /// Writes the mesh's texture coordinates as a Point2D List: the count in Value, then one P
        /// element with an xy attribute per coordinate, in mesh order.
        /// </summary>
        private void ExportMapChannel(MeshGeometry3D m)
        {
            w.WriteStartElement("Parameter");
            w.WriteAttributeString("Name", "MapChannel");
            w.WriteAttributeString("Type", "Point2D List");
            w.WriteAttributeString("Value", m.TextureCoordinates.Count.ToString());

            foreach (Point p in m.TextureCoordinates)
            {
                w.WriteStartElement("P");
                w.WriteAttributeString("xy", p.ToKerkytheaString());
                w.WriteEndElement();
            }

            w.WriteEndElement();
        }

        /// <summary>
        /// Writes texture objects and parameters into the Material object that ExportMaterialGroup
        /// has opened. A DiffuseMaterial is copied, two specific brush values are swapped for
        /// others on the copy, and exact text matches of its AmbientColor and Brush set flags. The
        /// first matching case among red model, blue, brushed, glass and default decides what is
        /// written. A SpecularMaterial then adds a specular texture unless it matches one of two
        /// brush and power pairs.
        /// </summary>
        private void ExportMaterial(Component3D comp3d, string meshname, Material m, bool IsMetal)
        {
            Color col = new Color();

            bool _hasBrushedMaterial = false;
            bool _RedModel = false;
            bool _IsGlass = false;
            bool _IsBlue = false;

            DiffuseMaterial colorbrush = m as DiffuseMaterial;
            DiffuseMaterial colorbrush2 = new DiffuseMaterial();
            if (colorbrush != null)
            {
                // The copy receives the substituted brushes so the flag tests below, which read
                // the original, are not affected by the substitution.
                colorbrush2.Color = colorbrush.Color;
                colorbrush2.Brush = colorbrush.Brush;
                colorbrush2.AmbientColor = colorbrush.AmbientColor;

                // ToString on a SolidColorBrush gives "#AARRGGBB", so these comparisons match only
                // solid brushes with exactly these colours.
                if (colorbrush.Brush.ToString() == Brushes.White.ToString())
                {
                    colorbrush2.Brush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD8D9D9");
                }
                else if(colorbrush.Brush.ToString() == "#FF113255")
                {
                    colorbrush2.Brush = GraphicsHelper.Converter.GetBrushFromHexString("#FF17385B");
                }

                if (colorbrush.AmbientColor.ToString() == "#FF000000" && colorbrush.Brush.ToString() == "#FFBABABA")
                {
                    _hasBrushedMaterial = true;
                }

                if (colorbrush.AmbientColor.ToString() == "#FF4C4C4C" && colorbrush.Brush.ToString() == "#FF666666")
                {
                    _RedModel = true;
                }

                if (colorbrush.AmbientColor.ToString() == "#FFF4F3F3" && colorbrush.Brush.ToString() == "#FFBBBBBB")
                {
                    _IsBlue = true;
                }

                // Any opacity below 1 marks the material as glass, but glass is only used when
                // none of the three pair-based cases matched.
                if (colorbrush.Brush.Opacity < 1) _IsGlass = true;

                // The red-model case requires brush 666666 with ambient 4C4C4C; the check on the
                // copy below also passes, since that brush is not one of the substituted values.
                if (_RedModel)
                {
                    SolidColorBrush e = colorbrush2.Brush as SolidColorBrush;

                    if (e != null)
                    {
                        if (e.Color == Color.FromRgb(0x66, 0x66, 0x66))
                        {
                            // The remaining specular and transmitted parameters of this case are
                            // written inside the Diffuse texture object, before it is closed.
                            WriteStartObject("./Diffuse/Constant Texture", "Constant Texture", "", "Texture");
                            e = colorbrush2.Brush as SolidColorBrush;
                            col = ConvertBrushToColor(colorbrush.Brush);
                            string value = e.Color.ToKerkytheaString();
                            WriteParameter("Color", "RGB", value);

                            if (col != new Color())
                            {
                                // Each channel of col rises by 100 only when the sum stays at or
                                // below 255, otherwise it is left as is: (200, 50, 0) becomes
                                // (200, 150, 100).
                                int offset = 100;
                                byte r = col.R;
                                byte g = col.G;
                                byte b = col.B;

                                if (!(Convert.ToInt32(col.R) + offset > 255))
                                    r = Convert.ToByte(Convert.ToInt32(col.R) + offset);
                                if (!(Convert.ToInt32(col.G) + offset > 255))
                                    g = Convert.ToByte(Convert.ToInt32(col.G) + offset);
                                if (!(Convert.ToInt32(col.B) + offset > 255))
                                    b = Convert.ToByte(Convert.ToInt32(col.B) + offset);

                                col = Color.FromRgb(r, g, b);
                            }

                            WriteParameter("Specular Attenuation", "String", "Cosine");
                            WriteParameter("Shininess", "Real", "128");

                            if (_SpecularSampling)
                                WriteParameter("Specular Sampling", "Boolean", "1");
                            else
                                WriteParameter("Specular Sampling", "Boolean", "0");

                            WriteParameter("Index of Refraction", "Real", "1");
                            WriteParameter("Transmitted Attenuation", "String", "Cosine");
                            WriteParameter("Transmitted Shininess", "Real", "128");
                            WriteParameter("Transmitted Sampling", "Boolean", "0");
                            WriteEndObject();
                        }
                    }

                }

                else if (_IsBlue)
                {
                    // The blue case writes a fixed specular texture and high shininess at material
                    // level, ignoring the brush's colour except that it must be a SolidColorBrush.
                    SolidColorBrush e = colorbrush.Brush as SolidColorBrush;
                    if (e != null)
                    {
                        WriteStartObject("./Specular/Constant Texture", "Constant Texture", "", "Texture");
                        WriteParameter("Color", "RGB", "0.960784 0.960784 0.960784");
                        WriteEndObject();

                        WriteParameter("Shininess", "Real", "1000");
                        WriteParameter("Transmitted Shininess", "Real", "128");
                        WriteParameter("Index of Refraction", "Real", "1");
                        WriteParameter("Specular Sampling", "Boolean", "1");
                        WriteParameter("Transmitted Sampling", "Boolean", "0");
                        WriteParameter("Specular Attenuation", "String", "Cosine");
                        WriteParameter("Transmitted Attenuation", "String", "Cosine");
                    }
                }

                else if (_hasBrushedMaterial)
                {
                    // The brushed case uses the same parameter names as the blue case with a
                    // dimmer fixed specular colour and lower shininess.
                    SolidColorBrush e = colorbrush.Brush as SolidColorBrush;
                    if (e != null)
                    {
                        WriteStartObject("./Specular/Constant Texture", "Constant Texture", "", "Texture");
                        WriteParameter("Color", "RGB", ".8 .8 .8");
                        WriteEndObject();
                        WriteParameter("Shininess", "Real", "30");
                        WriteParameter("Transmitted Shininess", "Real", "128");
                        WriteParameter("Index of Refraction", "Real", "1");
                        WriteParameter("Specular Sampling", "Boolean", "1");
                        WriteParameter("Transmitted Sampling", "Boolean", "0");
                        WriteParameter("Specular Attenuation", "String", "Cosine");
                        WriteParameter("Transmitted Attenuation", "String", "Cosine");
                    }
                }
                else if (_IsGlass)
                {
                    // Glass: one specific brush colour is swapped for another, then the brush
                    // colour (or the material's Color when the brush is not solid) tints the
                    // refraction texture, while the reflection texture is fixed white with Fresnel
                    // on.
                    SolidColorBrush e = colorbrush.Brush as SolidColorBrush;

                    if (e != null) if (e.Color == Color.FromRgb(0xC6, 0xF0, 0xFF))
                            e = new SolidColorBrush(Color.FromRgb(0xE8, 0xEC, 0xF2));

                    string identifier = e != null ? e.Color.ToKerkytheaString() : colorbrush.Color.ToKerkytheaString();

                    WriteStartObject("./Reflection/Constant Texture", "Constant Texture", "", "Texture");
                    WriteParameter("Color", "RGB", "1 1 1");
                    WriteParameter("Fresnel", "Boolean", "1");
                    WriteParameter("Index of Refraction", "Real", "1.809");
                    WriteEndObject();

                    WriteStartObject("./Refraction/Constant Texture", "Constant Texture", "", "Texture");
                    WriteParameter("Color", "RGB", identifier);
                    WriteParameter("Fresnel", "Boolean", "1");
                    WriteParameter("Dispersion", "Boolean", "0");
                    WriteParameter("Index of Refraction", "Real", "1.52");
                    WriteEndObject();
                }
                else
                {
                    // The default case reads the substituted copy. Brush 666666 with an ambient
                    // other than 4C4C4C reaches here and becomes a reflection texture rather than
                    // a diffuse one.
                    SolidColorBrush e = colorbrush2.Brush as SolidColorBrush;
                    if (e != null)
                    {
                        if (e.Color == System.Windows.Media.Color.FromRgb(0x66, 0x66, 0x66))
                        {
                            WriteStartObject("./Reflection/Constant Texture", "Constant Texture", "", "Texture");
                            col = Color.FromRgb(0xBE, 0xBE, 0xBE);
                            string value = e.Color.ToKerkytheaString();
                            WriteParameter("Color", "RGB", value);
                            WriteParameter("Fresnel", "Boolean", "1");
                            WriteParameter("Index of Refraction", "Real", "1.809");
                            WriteEndObject();
                        }
                        else
                        {
                            // The original brush is tested here, so this fixed-parameter diffuse
                            // case applies to 848484 regardless of ambient colour.
                            if (colorbrush.Brush.ToString() == "#FF848484")
                            {
                                e = colorbrush2.Brush as SolidColorBrush;

                                col = ConvertBrushToColor(colorbrush2.Brush);


                                string identifier = e.Color.ToKerkytheaString();
                                WriteStartObject("./Diffuse/Constant Texture", "Constant Texture", "", "Texture");
                                WriteParameter("Color", "RGB", identifier);

                                if (col != new Color())
                                {
                                    int offset = 100;
                                    byte r = col.R;
                                    byte g = col.G;
                                    byte b = col.B;

                                    if (!(Convert.ToInt32(col.R) + offset > 255))
                                        r = Convert.ToByte(Convert.ToInt32(col.R) + offset);
                                    if (!(Convert.ToInt32(col.G) + offset > 255))
                                        g = Convert.ToByte(Convert.ToInt32(col.G) + offset);
                                    if (!(Convert.ToInt32(col.B) + offset > 255))
                                        b = Convert.ToByte(Convert.ToInt32(col.B) + offset);

                                    col = Color.FromRgb(r, g, b);
                                }

                                WriteParameter("Specular Attenuation", "String", "Cosine");
                                WriteParameter("Shininess", "Real", "128");
                                WriteParameter("Specular Sampling", "Boolean", "0");
                                WriteParameter("Index of Refraction", "Real", "1");
                                WriteParameter("Transmitted Attenuation", "String", "Cosine");
                                WriteParameter("Transmitted Shininess", "Real", "128");
                                WriteParameter("Transmitted Sampling", "Boolean", "0");
                                WriteEndObject();
                            }
                            else
                            {
                                WriteStartObject("./Diffuse/Constant Texture", "Constant Texture", "", "Texture");

                                e = colorbrush2.Brush as SolidColorBrush;
                                col = ConvertBrushToColor(colorbrush2.Brush);

                                string result_color = e.Color.ToKerkytheaString();

                                bool isThinGrayPoweredCoat = false;

                                // The formatted colour is compared as text: one specific colour is
                                // replaced for non-metal parts, and another is written as "1 1 1"
                                // with near-zero shininess through isThinGrayPoweredCoat.
                                if(result_color == "1.000000 0.905882 0.000000" && !IsMetal)
                                {
                                    col = GraphicsHelper.Converter.GetColorFromHexString("#FFFFD000");
                                    result_color = col.ToKerkytheaString();
                                }


                                if (result_color != "0.827451 0.827451 0.827451")
                                    WriteParameter("Color", "RGB", result_color);
                                else
                                {
                                    WriteParameter("Color", "RGB", "1 1 1");
                                    isThinGrayPoweredCoat = true;
                                }

                                if (col != new Color())
                                {
                                    int offset = 100;
                                    byte r = col.R;
                                    byte g = col.G;
                                    byte b = col.B;

                                    if (!(Convert.ToInt32(col.R) + offset > 255))
                                        r = Convert.ToByte(Convert.ToInt32(col.R) + offset);
                                    if (!(Convert.ToInt32(col.G) + offset > 255))
                                        g = Convert.ToByte(Convert.ToInt32(col.G) + offset);
                                    if (!(Convert.ToInt32(col.B) + offset > 255))
                                        b = Convert.ToByte(Convert.ToInt32(col.B) + offset);

                                    col = Color.FromRgb(r, g, b);
                                }
                                // Specular sampling or a metal part selects the Fresnel parameter
                                // set with index of refraction 16; otherwise the Cosine set is
                                // used.
                                if (_SpecularSampling || IsMetal)
                                {
                                    WriteParameter("Specular Attenuation", "String", "Fresnel");
                                    WriteParameter("Shininess", "Real", "100");
                                    WriteParameter("Specular Sampling", "Boolean", "1");
                                    WriteParameter("Index of Refraction", "Real", "16");
                                    WriteParameter("Transmitted Attenuation", "String", "Cosine");
                                    WriteParameter("Transmitted Shininess", "Real", "100");
                                    WriteParameter("Transmitted Sampling", "Boolean", "0");
                                }
                                else
                                {
                                    if (!isThinGrayPoweredCoat)
                                    {
                                        WriteParameter("Specular Attenuation", "String", "Cosine");
                                        WriteParameter("Shininess", "Real", "128");
                                        WriteParameter("Specular Sampling", "Boolean", "0");
                                        WriteParameter("Index of Refraction", "Real", "1");
                                        WriteParameter("Transmitted Attenuation", "String", "Cosine");
                                        WriteParameter("Transmitted Shininess", "Real", "128");
                                        WriteParameter("Transmitted Sampling", "Boolean", "0");
                                    }
                                    else
                                    {
                                        WriteParameter("Specular Attenuation", "String", "Cosine");
                                        WriteParameter("Shininess", "Real", "1");
                                        WriteParameter("Specular Sampling", "Boolean", "0");
                                        WriteParameter("Index of Refraction", "Real", "1");
                                        WriteParameter("Transmitted Attenuation", "String", "Cosine");
                                        WriteParameter("Transmitted Shininess", "Real", "1");
                                        WriteParameter("Transmitted Sampling", "Boolean", "0");
                                    }
                                }
                                WriteEndObject();
                            }
                        }
                    }
                    else
                    {
                        WriteStartObject("./Diffuse/Constant Texture", "Constant Texture", "", "Texture");
                        e = colorbrush2.Brush as SolidColorBrush;

                        col = colorbrush.Color;

                        string result_color = colorbrush.Color.ToKerkytheaString();

                        WriteParameter("Color", "RGB", result_color);

                        if (col != new Color())
                        {
                            int offset = 100;
                            byte r = col.R;
                            byte g = col.G;
                            byte b = col.B;

                            if (!(Convert.ToInt32(col.R) + offset > 255))
                                r = Convert.ToByte(Convert.ToInt32(col.R) + offset);
                            if (!(Convert.ToInt32(col.G) + offset > 255))
                                g = Convert.ToByte(Convert.ToInt32(col.G) + offset);
                            if (!(Convert.ToInt32(col.B) + offset > 255))
                                b = Convert.ToByte(Convert.ToInt32(col.B) + offset);

                            col = Color.FromRgb(r, g, b);
                        }

                        // Same choice as the solid-brush path, except that this Fresnel set writes
                        // a transmitted shininess of 128 rather than 100.
                        if (_SpecularSampling || IsMetal)
                        {
                            WriteParameter("Specular Attenuation", "String", "Fresnel");
                            WriteParameter("Shininess", "Real", "100");
                            WriteParameter("Specular Sampling", "Boolean", "1");
                            WriteParameter("Index of Refraction", "Real", "16");
                            WriteParameter("Transmitted Attenuation", "String", "Cosine");
                            WriteParameter("Transmitted Shininess", "Real", "128");
                            WriteParameter("Transmitted Sampling", "Boolean", "0");
                        }
                        else
                        {
                            WriteParameter("Specular Attenuation", "String", "Cosine");
                            WriteParameter("Shininess", "Real", "128");
                            WriteParameter("Specular Sampling", "Boolean", "0");
                            WriteParameter("Index of Refraction", "Real", "1");
                            WriteParameter("Transmitted Attenuation", "String", "Cosine");
                            WriteParameter("Transmitted Shininess", "Real", "128");
                            WriteParameter("Transmitted Sampling", "Boolean", "0");
                        }

                        WriteEndObject();
                    }
                }
            }

            // Handles a SpecularMaterial passed directly or as a group child. The two flags start
            // false for it, since a material is either diffuse or specular, so only its own brush
            // and power decide whether the fixed specular texture is written.
            SpecularMaterial sm = m as SpecularMaterial;

            if (sm != null)
            {
                // SpecularPower is compared exactly, so 35.0 matches but 35.01 does not.
                if (sm.Brush.ToString() == "#FFE6E6E6" && sm.SpecularPower == 35)
                {
                    _hasBrushedMaterial = true;
                }

                if (sm.Brush.ToString() == "#FFA8A8A8" && sm.SpecularPower == 20)
                {
                    _IsBlue = true;
                }

                if (!_IsBlue && !_hasBrushedMaterial)
                {
                    WriteStartObject("./Specular/Constant Texture", "Constant Texture", "", "Texture");
                    byte r1 = System.Convert.ToByte(50);
                    byte g1 = System.Convert.ToByte(50);
                    byte b1 = System.Convert.ToByte(50);
                    Color g1color = Color.FromRgb(r1, g1, b1);
                    WriteParameter("Color", "RGB", g1color.ToKerkytheaString());
                    WriteParameter("Shininess", "Real", "4");
                    WriteParameter("Transmitted Shininess", "Real", "128");
                    WriteParameter("Index of Refraction", "Real", "1.42");
                    WriteParameter("Specular Sampling", "Boolean", "0");
                    WriteParameter("Transmitted Sampling", "Boolean", "0");
                    WriteParameter("Specular Attenuation", "String", "Fresnel");
                    WriteParameter("Transmitted Attenuation", "String", "Cosine");
                    WriteEndObject();
                }
            }
        }
        /// <summary>
        /// Opens one Material object, named by GetUniqueName and typed from MaterialType, and lets
        /// ExportMaterial fill it once per group child or once for a single material. Then it adds
        /// the generic trailing parameters unless a blue pair was seen, closes the Material, and
        /// appends a Bump Mapping object after it when an ag pair was seen. Several diffuse
        /// children produce several texture objects inside the same Material object.
        /// </summary>
        private void ExportMaterialGroup(Component3D comp3d, string meshname, System.Windows.Media.Media3D.Material material, bool IsMetal)
        {
            var identifier = GetUniqueName(material, "Material");

            object[] types = new object[] { "Whitted Material", "Ashikhmin Material" };
            // The enum's integer value indexes this array, so MaterialTypes must keep Diffusive at
            // 0 and Ashikhmin at 1.
            string type = (string)types[(int)MaterialType];

            WriteStartObject(identifier, type, identifier, "Material");

            MaterialGroup mg = material as MaterialGroup;

            bool ok = false, ag = false;

            if (mg != null)
            {
                foreach (var m in mg.Children)
                {
                    DiffuseMaterial m1 = m as DiffuseMaterial;
                    DiffuseMaterial m2 = new DiffuseMaterial();
                    if (m1 != null)
                    {
                        m2.Color = m1.Color;
                        m2.Brush = m1.Brush;
                        m2.AmbientColor = m1.AmbientColor;
                        // The substitution is repeated inside ExportMaterial on its own copy; the
                        // replacement colours match neither test, so applying it twice has no
                        // further effect.
                        if (m1.Brush.ToString() == Brushes.White.ToString())
                        {
                            m2.Brush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD8D9D9");
                        }
                        else if (m1.Brush.ToString() == "#FF113255")
                        {
                            m2.Brush = GraphicsHelper.Converter.GetBrushFromHexString("#FF17385B");
                        }

                        // The same ambient and brush pair as ExportMaterial's blue case; it
                        // suppresses the generic trailing parameters written after the loop.
                        if (m1.AmbientColor.ToString() == "#FFF4F3F3" && m1.Brush.ToString() == "#FFBBBBBB")
                        {
                            ok = true;
                        }
                       
                        // Either brush with ambient 4C4C4C requests the Perlin-noise bump mapping
                        // appended after the Material object.
                        if ((m1.AmbientColor.ToString() == "#FF4C4C4C" && m1.Brush.ToString() == "#FF848484") || 
                            m1.AmbientColor.ToString() == "#FF4C4C4C" && m1.Brush.ToString() == "#FF88663A")
                        {
                            ag = true;
                        }

                        ExportMaterial(comp3d, meshname, m2, IsMetal);
                    }
                    else
                        ExportMaterial(comp3d, meshname, m, IsMetal);
                }
            }
            else
            {
                DiffuseMaterial m1 = material as DiffuseMaterial;
                DiffuseMaterial m2 = new DiffuseMaterial();
                if (m1 != null)
                {
                    m2.Color = m1.Color;
                    m2.Brush = m1.Brush;
                    m2.AmbientColor = m1.AmbientColor;

                    if (m1.Brush.ToString() == Brushes.White.ToString())
                    {
                        m2.Brush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD8D9D9");
                    }
                    else if (m1.Brush.ToString() == "#FF113255")
                    {
                        m2.Brush = GraphicsHelper.Converter.GetBrushFromHexString("#FF17385B");
                    }

                    if (m1.AmbientColor.ToString() == "#FFF4F3F3" && m1.Brush.ToString() == "#FFBBBBBB")
                    {
                        ok = true;
                    }

                    if ((m1.AmbientColor.ToString() == "#FF4C4C4C" && m1.Brush.ToString() == "#FF848484") ||
                            m1.AmbientColor.ToString() == "#FF4C4C4C" && m1.Brush.ToString() == "#FF88663A")
                    {
                        ag = true;
                    }

                    ExportMaterial(comp3d, meshname, m2, IsMetal);
                }
                else
                    ExportMaterial(comp3d, meshname, material, IsMetal);
            }


            // The trailing parameters follow those ExportMaterial wrote, so a name such as
            // Specular Sampling can appear more than once in one Material object.
            if (!ok)
            {
                if (Reflections)
                {
                    // A light-grey reflection texture is added only when reflections are on and
                    // the part is flagged as metal.
                    if (IsMetal)
                    {
                        WriteStartObject("./Reflection/Constant Texture", "Constant Texture", "", "Texture");
                        WriteParameter("Color", "RGB", Colors.LightGray.ToKerkytheaString());
                        WriteEndObject();
                    }
                }
                WriteParameter("Specular Sampling", "Boolean", "0");

                // The Ashikhmin set writes rotation, Schlick attenuation and an empty N-K File;
                // the Diffusive set writes shininess and attenuation values that depend on whether
                // the part is metal.
                switch (MaterialType)
                {
                    case MaterialTypes.Ashikhmin:
                        WriteParameter("Rotation", "Real", "0");
                        WriteParameter("Attenuation", "String", "Schlick");
                        WriteParameter("Index of Refraction", "Real", "1");
                        WriteParameter("N-K File", "String", "");
                        break;
                    case MaterialTypes.Diffusive:
                      
                        if (IsMetal)
                        {
                            WriteParameter("Shininess", "Real", "128");
                            WriteParameter("Transmitted Shininess", "Real", "128");
                            WriteParameter("Index of Refraction", "Real", "1.2");

                            if (_SpecularSampling)
                                WriteParameter("Specular Sampling", "Boolean", "1");
                            else
                                WriteParameter("Specular Sampling", "Boolean", "0");

                            WriteParameter("Transmitted Sampling", "Boolean", "0");
                            WriteParameter("Specular Attenuation", "String", "None");
                            WriteParameter("Transmitted Attenuation", "String", "Cosine");
                        }
                        else
                        {
                            WriteParameter("Shininess", "Real", "60");
                            WriteParameter("Transmitted Shininess", "Real", "128");
                            WriteParameter("Index of Refraction", "Real", "1");

                            if (_SpecularSampling)
                                WriteParameter("Specular Sampling", "Boolean", "1");
                            else
                                WriteParameter("Specular Sampling", "Boolean", "0");

                            WriteParameter("Transmitted Sampling", "Boolean", "0");
                            WriteParameter("Specular Attenuation", "String", "Cosine");
                            WriteParameter("Transmitted Attenuation", "String", "Cosine");
                        }
                       
                        break;
                }
            }

            WriteEndObject();


            // The Bump Mapping object is written after the Material object is closed, so it
            // becomes a sibling of the Material inside the Model object.
            if (ag)
            {
                WriteStartObject("Bump Mapping", "Bump Mapping", "", "Intersection Modifier");

                WriteStartObject("./Texture/Perlin Noise Texture", "Perlin Noise Texture", "", "Texture");
                WriteParameter("Low Color", "RGB", "0 0 0");
                WriteParameter("High Color", "RGB", "1 1 1");
                WriteParameter("Offset X", "Real", "0");
                WriteParameter("Offset Y", "Real", "0");
                WriteParameter("Offset Z", "Real", "0");
                WriteParameter("Scale X", "Real", "1");
                WriteParameter("Scale Y", "Real", "1");
                WriteParameter("Scale Z", "Real", "1");
                WriteParameter("Local", "Boolean", "1");
                WriteParameter("Octaves", "Integer", "1");
                WriteParameter("Omega", "Real", "0.5");
                WriteParameter("Turbulence", "Boolean", "0");
                WriteEndObject();


                WriteParameter("Strength", "Real", "1");


                WriteEndObject();
            }
        }
        
        /// <summary>
        /// Only MeshGeometry3D is written; any other Geometry3D produces no output.
        /// </summary>
        private void ExportGeometry3D(Geometry3D g)
        {
            MeshGeometry3D mesh = g as MeshGeometry3D;
            if (mesh != null)
                ExportMesh(mesh, "Mesh");
        }

        /// <summary>
        /// Recursively exports a model tree for a component. A Model3DGroup passes the same
        /// transform to each child without folding in the group's own Transform. A GeometryModel3D
        /// goes to the component overload when both dt and comp3d are present, otherwise to the
        /// plain overload. A Light goes to ExportLight, after which _LightsExported is set.
        /// </summary>
        private void ExportModel3D(DesignTab dt, Component3D comp3d, Model3D m, Transform3D transform)
        {
            // Logs each visited model to the console.
            Console.WriteLine(m.ToString());

            Model3DGroup t1 = m as Model3DGroup;

            if (t1 != null)
            {
                foreach (var child in t1.Children)
                {
                    ExportModel3D(dt, comp3d, child, transform);
                }
            }
            else
            {
                GeometryModel3D geo = m as GeometryModel3D;

                if (geo != null)
                {
                    if (dt != null && comp3d != null)
                        ExportGeometryModel3D(dt, comp3d, geo, transform);
                    else
                        ExportGeometryModel3D(geo, transform);
                }

                Light l = m as Light;

                if (l != null)
                {
                    ExportLight(l);
                    // Set after the first light so that only the first light of the export
                    // receives the user shadow flags at i == 1.
                    _LightsExported = true;
                }
            }
        }

        /// <summary>
        /// Same traversal as the component overload, but every geometry goes to the plain
        /// ExportGeometryModel3D overload.
        /// </summary>
        private void ExportModel3D(Model3D m, Transform3D transform)
        {
            Console.WriteLine(m.ToString());

            Model3DGroup t1 = m as Model3DGroup;
            if (t1 != null)
            {
                foreach (var child in t1.Children)
                {
                    ExportModel3D(child, transform);
                }
            }
            else
            {
                GeometryModel3D geo = m as GeometryModel3D;
                if (geo != null)
                {
                    ExportGeometryModel3D(geo, transform);
                }
                Light l = m as Light;

                if (l != null)
                {
                    ExportLight(l);
                    _LightsExported = true;
                }
            }
        }
        /// <summary>
        /// Component3D visuals take the component path, which carries dt and comp3d down to their
        /// models. Other visuals take the plain path and lose the design tab information for
        /// everything beneath them.
        /// </summary>
        public void ExportCollection(DesignTab dt, Visual3DCollection c, Transform3D transform)
        {
            foreach (Visual3D v in c)
            {
                if (v is PlayDesigner.Data_Structures.Component3D)
                {
                    PlayDesigner.Data_Structures.Component3D comp3d = v as PlayDesigner.Data_Structures.Component3D;
                    ExportVisual(comp3d, dt, v, transform);
                }
                else
                {
                    ExportVisual(v, transform);
                }
            }
        }
        /// <summary>
        /// Both branches call the plain ExportVisual, so on this path components are exported
        /// without component-specific mesh names, materials or post transforms.
        /// </summary>
        public void ExportCollection(Visual3DCollection c, Transform3D transform)
        {
            foreach (Visual3D v in c)
            {
                if (v is PlayDesigner.Data_Structures.Component3D)
                {
                    PlayDesigner.Data_Structures.Component3D comp3d = v as PlayDesigner.Data_Structures.Component3D;
                    ExportVisual(v, transform);
                }
                else
                {
                    ExportVisual(v, transform);
                }
            }
        }

        /// <summary>
        /// For a ModelVisual3D, appends its Transform to the incoming one, exports its content,
        /// then recurses into its child visuals with the combined transform. A ModelUIElement3D
        /// contributes only its Model, with no child visuals. Any other Visual3D type is skipped.
        /// </summary>
        private void ExportVisual(Data_Structures.Component3D comp3d, DesignTab dt, Visual3D visual, Transform3D transform)
        {
            ModelVisual3D m = visual as ModelVisual3D;

            if (m != null)
            {
                Transform3DGroup xform = new Transform3DGroup();
                xform.Children.Add(transform);
                xform.Children.Add(m.Transform);
                ExportModel3D(dt, comp3d, m.Content, xform);
                // Children go back through ExportCollection(dt, ...), so a nested Component3D gets
                // its own comp3d while nested plain visuals take the plain path.
                ExportCollection(dt, m.Children, xform);
            }
            else
            {
                ModelUIElement3D m2 = visual as ModelUIElement3D;
                if (m2 != null)
                {
                    Transform3DGroup xform1 = new Transform3DGroup();
                    xform1.Children.Add(transform);
                    xform1.Children.Add(m2.Transform);

                    ExportModel3D(dt, comp3d, m2.Model, xform1);
                }
            }
        }
        /// <summary>
        /// Plain counterpart of the component ExportVisual, with the same transform composition and
        /// the same visual types handled.
        /// </summary>
        private void ExportVisual(Visual3D visual, Transform3D transform)
        {
            ModelVisual3D m = visual as ModelVisual3D;
            if (m != null)
            {
                Transform3DGroup xform = new Transform3DGroup();
                xform.Children.Add(transform);
                xform.Children.Add(m.Transform);
                ExportModel3D(m.Content, xform);
                ExportCollection(m.Children, xform);
            }
            else
            {
                ModelUIElement3D m2 = visual as ModelUIElement3D;
                if (m2 != null)
                {
                    Transform3DGroup xform1 = new Transform3DGroup();
                    xform1.Children.Add(transform);
                    xform1.Children.Add(m2.Transform);

                    ExportModel3D(m2.Model, xform1);
                }
            }
        }
        /// <summary>
        /// Fills the open Scene object: a global settings object built from the ambient light (if
        /// any), BackgroundColor and the KDGS values, then every visual in the design tab's
        /// viewport, then the camera. _Viewport3D is switched to this viewport before traversal
        /// because ExportLight reads its camera and geometry while lights are written.
        /// </summary>
        public void Export(DesignTab dt)
        {
            SiteViewport3D viewport = dt._quavivanViewport3D;

            AmbientLight light = FindAmbientLight(viewport);

            KDefaultGlobalSettings kDGS = KDefaultGlobalSettings.Instance;

            WriteStartObject("Default Global Settings", "Default Global Settings", "", "Global Settings");

            // Without an ambient light in the viewport the Ambient Light parameter is left out of
            // this object.
            if (light != null)
            {
                WriteParameter("Ambient Light", "RGB", light.Color.ToKerkytheaString());
            }
            WriteParameter("Background Color", "RGB", BackgroundColor.ToKerkytheaString());
            WriteParameter(kDGS.ComputeVolumeTransfer.PropertyName, kDGS.ComputeVolumeTransfer.PropertyType, kDGS.ComputeVolumeTransfer.PropertyValue);
            WriteParameter(kDGS.TransferRecursionDepth.PropertyName, kDGS.TransferRecursionDepth.PropertyType, kDGS.TransferRecursionDepth.PropertyValue);
            WriteParameter(kDGS.BackgroundType.PropertyName, kDGS.BackgroundType.PropertyType, kDGS.BackgroundType.PropertyValue);
            WriteParameter(kDGS.SkyIntensity.PropertyName, kDGS.SkyIntensity.PropertyType, kDGS.SkyIntensity.PropertyValue);
            WriteParameter(kDGS.SkyFrame.PropertyName, kDGS.SkyFrame.PropertyType, kDGS.SkyFrame.PropertyValue);
            WriteParameter(kDGS.SunDirection.PropertyName, kDGS.SunDirection.PropertyType, kDGS.SunDirection.PropertyValue);
            WriteParameter(kDGS.SkyTurbidity.PropertyName, kDGS.SkyTurbidity.PropertyType, kDGS.SkyTurbidity.PropertyValue);
            WriteParameter(kDGS.SkyLuminanceGamma.PropertyName, kDGS.SkyLuminanceGamma.PropertyType, kDGS.SkyLuminanceGamma.PropertyValue);
            WriteParameter(kDGS.SkyChromaticityGamma.PropertyName, kDGS.SkyChromaticityGamma.PropertyType, kDGS.SkyChromaticityGamma.PropertyValue);
            WriteParameter(kDGS.LinearLightflow.PropertyName, kDGS.LinearLightflow.PropertyType, kDGS.LinearLightflow.PropertyValue);
            WriteParameter(kDGS.IndexofRefraction.PropertyName, kDGS.IndexofRefraction.PropertyType, kDGS.IndexofRefraction.PropertyValue);
            WriteParameter(kDGS.ScatterDensity.PropertyName, kDGS.ScatterDensity.PropertyType, kDGS.ScatterDensity.PropertyValue);
            WriteParameter(kDGS.LocationLatitude.PropertyName, kDGS.LocationLatitude.PropertyType, kDGS.LocationLatitude.PropertyValue);
            WriteParameter(kDGS.LocationLongitude.PropertyName, kDGS.LocationLongitude.PropertyType, kDGS.LocationLongitude.PropertyValue);
            WriteParameter(kDGS.LocationTimezone.PropertyName, kDGS.LocationTimezone.PropertyType, kDGS.LocationTimezone.PropertyValue);
            WriteParameter(kDGS.LocationDate.PropertyName, kDGS.LocationDate.PropertyType, kDGS.LocationDate.PropertyValue);
            WriteParameter(kDGS.LocationTime.PropertyName, kDGS.LocationTime.PropertyType, kDGS.LocationTime.PropertyValue);
            WriteParameter(kDGS.BackgroundImage.PropertyName, kDGS.BackgroundImage.PropertyType, kDGS.BackgroundImage.PropertyValue);
            WriteParameter(kDGS.BackgroundImageProjection.PropertyName, kDGS.BackgroundImageProjection.PropertyType, kDGS.BackgroundImageProjection.PropertyValue);
            WriteParameter(kDGS.BackgroundImageOffsetX.PropertyName, kDGS.BackgroundImageOffsetX.PropertyType, kDGS.BackgroundImageOffsetX.PropertyValue);
            WriteParameter(kDGS.BackgroundImageOffsetY.PropertyName, kDGS.BackgroundImageOffsetY.PropertyType, kDGS.BackgroundImageOffsetY.PropertyValue);
            WriteParameter(kDGS.BackgroundImageScaleX.PropertyName, kDGS.BackgroundImageScaleX.PropertyType, kDGS.BackgroundImageScaleX.PropertyValue);
            WriteParameter(kDGS.BackgroundImageScaleY.PropertyName, kDGS.BackgroundImageScaleY.PropertyType, kDGS.BackgroundImageScaleY.PropertyValue);
            WriteParameter(kDGS.BackgroundImageRotation.PropertyName, kDGS.BackgroundImageRotation.PropertyType, kDGS.BackgroundImageRotation.PropertyValue);
            WriteParameter(kDGS.BackgroundImageSmooth.PropertyName, kDGS.BackgroundImageSmooth.PropertyType, kDGS.BackgroundImageSmooth.PropertyValue);
            WriteParameter(kDGS.BackgroundImageInverted.PropertyName, kDGS.BackgroundImageInverted.PropertyType, kDGS.BackgroundImageInverted.PropertyValue);
            WriteParameter(kDGS.BackgroundImageAlphaChannel.PropertyName, kDGS.BackgroundImageAlphaChannel.PropertyType, kDGS.BackgroundImageAlphaChannel.PropertyValue);

            WriteEndObject();

            // Traversal starts from the identity, so top-level visuals are placed by their own
            // transforms only.
            Transform3D transform = Transform3D.Identity;

            _Viewport3D = viewport;

            Custom3DViewport _viewport = viewport as Custom3DViewport;

            // Runs before traversal, so any change it makes to the viewport's children is part of
            // what gets exported.
            DesignTabFunctions.ClearAndCreateGroundPlane(dt, 1000);

            ExportCollection(dt, viewport.Children, transform);

            // The camera is written after all models and lights, as the last child of the Scene
            // object before Close ends it.
            ExportCamera(viewport.Camera);
        }
        #endregion
    }
}
