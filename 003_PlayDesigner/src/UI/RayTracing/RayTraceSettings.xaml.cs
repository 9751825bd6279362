/*
 * A settings window for ray-trace rendering whose text boxes show and edit string values held in
 * six shared singleton settings objects, plus menu commands that export the current design. The
 * constructor fills the boxes through UpdateTextBoxes. The preset buttons write fixed strings
 * straight into the singletons and then refill the boxes. Save copies the trimmed box text back
 * into the same singletons, sets Update and closes. The export methods ask for a path with a
 * Windows Forms save dialog and write the design tab's viewport with a HelixToolkit exporter, or
 * hand the path to RayTracer.Instance. The OBJ export then rewrites the text of the written .obj
 * and .mtl files.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

using HelixToolkit.Wpf;

namespace PlayDesigner.UI.RayTracing
{
    public partial class RayTraceSettings : Window
    {
        #region Global Variables

        /// <summary>
        /// Owning window and design tab, passed in by the constructor. Every export reads its file
        /// name from _DesignTab.KCD_Data and renders _DesignTab._quavivanViewport3D.
        /// </summary>
        private MainWindow _MainWindow;
        private DesignTab _DesignTab;
        
        /// <summary>
        /// Each of these fields starts as the shared Instance, so presets and Save change settings
        /// that outlive this window. UpdateTextBoxes reads whatever objects the fields point at.
        /// Revert relies on that: it points the fields briefly at fresh objects and then restores
        /// them.
        /// </summary>
        private KGlobalSettings KGRS = KGlobalSettings.Instance;
        private KIrradianceEstimators KIE = KIrradianceEstimators.Instance;
        private KDirectLightEstimators KDLE = KDirectLightEstimators.Instance;
        private KOctreeEnvironment KOE = KOctreeEnvironment.Instance;
        private KDefaultGlobalSettings KDGS = KDefaultGlobalSettings.Instance;
        private KLights KL = KLights.Instance;
        #endregion

        #region Properties

        /// <summary>
        /// Stays false unless Save runs. Save sets it just before closing, so the code that opened
        /// the window can tell a saved close from a cancelled one. It does not reflect preset
        /// clicks, which also change the shared settings.
        /// </summary>
        public bool Update { get; set; } = false;

        #endregion

        #region Functions

        /// <summary>
        /// The six settings fields are already set by their initializers before this runs, so
        /// UpdateTextBoxes at the end reads the current shared values.
        /// </summary>
        public RayTraceSettings(MainWindow mw, DesignTab dt)
        {
            InitializeComponent();
            _MainWindow = mw;
            _DesignTab = dt;
            // The preset, revert and save buttons become clickable and fully opaque only when the
            // current user name equals DevUser. For any other user these two properties keep the
            // values the window's markup gave them.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                StandardQualityPresetBtn.IsHitTestVisible = true;
                StandardQualityPresetBtn.Opacity = 1;
                MediumQualityPresetBtn.IsHitTestVisible = true;
                MediumQualityPresetBtn.Opacity = 1;
                HighQualityPresetBtn.IsHitTestVisible = true;
                HighQualityPresetBtn.Opacity = 1;
                RevertSettingsBtn.IsHitTestVisible = true;
                RevertSettingsBtn.Opacity = 1;
                SaveBtn.IsHitTestVisible = true;
                SaveBtn.Opacity = 1;

            }
            // Fills every box from the shared settings, so the window opens showing the values
            // currently in use rather than empty text.
            UpdateTextBoxes();
        }

        /// <summary>
        /// Copies each PropertyValue string into its box verbatim, with no parsing or formatting.
        /// It reads through the fields, not through the Instance properties, so it shows whichever
        /// objects the fields point at when it is called. It must be called after any code that
        /// changes the settings, or the boxes keep stale text that a later Save would write back.
        /// </summary>
        private void UpdateTextBoxes() 
        {
            RasterizationTb.Text = KGRS.Rasterization.PropertyValue;
            AntialiasingTb.Text = KGRS.Antialiasing.PropertyValue;
            AntialiasingFilterTb.Text = KGRS.AntialiasingFilter.PropertyValue;
            AntialiasingThresholdTb.Text = KGRS.AntialiasingThreshold.PropertyValue;
            TextureFilteringTb.Text = KGRS.TextureFiltering.PropertyValue;
            BrightnessThresholdTb.Text = KGRS.BrightnessThreshold.PropertyValue;
            MaxRayTracingDepthTb.Text = KGRS.MaxRayTracingDepth.PropertyValue;
            GlobalDiffuseSamplesTb.Text = KGRS.DiffuseSamples.PropertyValue;
            GlobalDispersionSamplesTb.Text = KGRS.DispersionSamples.PropertyValue;
            GlobalSpecularSamplesTb.Text = KGRS.SpecularSamples.PropertyValue;
            GlobalTraceDiffusersTb.Text = KGRS.TraceDiffusers.PropertyValue;
            GlobalTraceTranslucenciesTb.Text = KGRS.TraceTranslucencies.PropertyValue;
            GlobalTraceFuzzyReflectionsTb.Text = KGRS.TraceFuzzyReflections.PropertyValue;
            GlobalTraceFuzzyRefractionsTb.Text = KGRS.TraceFuzzyRefractions.PropertyValue;
            GlobalTraceReflectionsTb.Text = KGRS.TraceReflections.PropertyValue;
            GlobalTraceRefractionsTb.Text = KGRS.TraceRefractions.PropertyValue;

            IrEst_Diff_EnabledTb.Text = KIE.DiffuseEnabled.PropertyValue;
            IrEst_Diff_MaxRecursionDepthTb.Text = KIE.MaxRecursionDepth.PropertyValue;
            IrEst_Diff_MaxRayTracingDepthTb.Text = KIE.MaxRayTracingDepth.PropertyValue;
            IrEst_Diff_FinalGatheringRaysTb.Text = KIE.FinalGatheringRays.PropertyValue;
            IrEst_Diff_LightSamplingTb.Text = KIE.LightSampling.PropertyValue;
            IrEst_Diff_AmbientLightingTb.Text = KIE.AmbientLighting.PropertyValue;
            IrEst_Diff_AccuracyTb.Text = KIE.Accuracy.PropertyValue;
            IrEst_Diff_MinimumPixelReuseTb.Text = KIE.MinimumPixelReuse.PropertyValue;
            IrEst_Diff_MaximumPixelReuseTb.Text = KIE.MaximumPixelReuse.PropertyValue;
            IrEst_Diff_RadianceLimitTb.Text = KIE.RadianceLimit.PropertyValue;

            // The density-estimation boxes mostly map to their own KIE properties. DiffuseSamples,
            // SpecularSamples and DispersionSamples here are KIE's, not the global ones shown
            // above with the same names.
            IrEst_Den_EnabledTb.Text = KIE.DensityEnabled.PropertyValue;
            IrEst_Den_DirectLightingTb.Text = KIE.DirectLighting.PropertyValue;
            IrEst_Den_FinalGatheringTb.Text = KIE.FinalGathering.PropertyValue;
            IrEst_Den_MeshSubdivisionTb.Text = KIE.MeshSubdivision.PropertyValue;
            IrEst_Den_MaxPhotonTracingDepthTb.Text = KIE.MaxPhotonTracingDepth.PropertyValue;
            IrEst_Den_TerminatingBrightnessTb.Text = KIE.TerminatingBrightness.PropertyValue;
            IrEst_Den_SamplesPerLightTb.Text = KIE.SamplesperLight.PropertyValue;
            IrEst_Den_SampleSkyTb.Text = KIE.SampleSky.PropertyValue;
            IrEst_Den_DiffuseSamplesTb.Text = KIE.DiffuseSamples.PropertyValue;
            IrEst_Den_SpecularSamplesTb.Text = KIE.SpecularSamples.PropertyValue;
            IrEst_Den_DispersionSamplesTb.Text = KIE.DispersionSamples.PropertyValue;
            IrEst_Den_TraceReflectionsTb.Text = KIE.TraceReflections.PropertyValue;
            IrEst_Den_TraceRefractionsTb.Text = KIE.TraceRefractions.PropertyValue;
            IrEst_Den_ImportanceSamplingTb.Text = KIE.ImportanceSampling.PropertyValue;
            IrEst_Den_HardwareRenderingTb.Text = KIE.HardwareRendering.PropertyValue;
            IrEst_Den_CausticsTb.Text = KIE.Caustics.PropertyValue;
            IrEst_Den_FinalGatheringRaysTb.Text = KIE.FinalGatheringRays.PropertyValue;
            IrEst_Den_CropIntensity_HRTb.Text = KIE.CropIntensityHR.PropertyValue;
            IrEst_Den_AccuracyTb.Text = KIE.DensityAccuracy.PropertyValue;
            IrEst_Den_CausticCountTb.Text = KIE.CausticCount.PropertyValue;

            RE_EnabledTb.Text = KDLE.RefractionEnhancedEnabled.PropertyValue;
            RE_PseudoCausticsTb.Text = KDLE.PseudoCaustics.PropertyValue;
            RE_AntialiasingTb.Text = KDLE.Antialiasing.PropertyValue;
            RE_OptimizedAreaLightsTb.Text = KDLE.OptimizedAreaLights.PropertyValue;

            MaxObjectsPerCellTb.Text = KOE.MaxObjectsPerCell.PropertyValue;

            // Only seven of the KDGS values get a box. BackgroundImage has none, so it can be
            // changed only by a preset.
            AmbientLightTb.Text = KDGS.AmbientLight.PropertyValue;
            BackgroundColorTb.Text = KDGS.BackgroundColor.PropertyValue;
            ComputeVolTransferTb.Text = KDGS.ComputeVolumeTransfer.PropertyValue;
            TransferRecursionDepthTb.Text = KDGS.TransferRecursionDepth.PropertyValue;
            BackgroundTypeTb.Text = KDGS.BackgroundType.PropertyValue;
            SkyIntensityTb.Text = KDGS.SkyIntensity.PropertyValue;
            SkyFrameTb.Text = KDGS.SkyFrame.PropertyValue;

            // The lighting values are shown as the raw strings the shared lights object holds.
            LightsTb.Text = KL.NumberOfLights.PropertyValue;
            LightXVTb.Text = KL.LightXVariance.PropertyValue;
            LightYVTb.Text = KL.LightYVariance.PropertyValue;
            LightZVTb.Text = KL.LightZVariance.PropertyValue;
            MultipliersTb.Text = KL.Multipliers.PropertyValue;
            FocusDistancesTb.Text = KL.FocusDistances.PropertyValue;
            RadiusesTb.Text = KL.Radiuses.PropertyValue;
        }

        #endregion

        #region MenuItem Functions

        /// <summary>
        /// Asks for confirmation, then fills the boxes from new instances, which hold the defaults,
        /// and points the fields back at the singleton instances. Any text typed since the last
        /// preset or save is discarded, and Save writes the defaults into the singletons.
        /// </summary>
        private void RevertSettingsBtn_Click(object sender, RoutedEventArgs e) 
        {
            // Any answer other than Yes leaves the fields, the boxes and the shared settings
            // untouched.
            MessageBoxResult result = MessageBox.Show(
                String.Format("Are you sure you wish to reset all Render settings to the default settings?"),
                "Reset Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The order matters. The boxes must be filled while the fields point at these
                // throwaway objects, and the fields must be restored before Save or a preset can
                // run. Otherwise later writes would land in objects the rest of the program never
                // reads.
                KGRS = new KGlobalSettings();
                KIE = new KIrradianceEstimators();
                KDLE = new KDirectLightEstimators();
                KOE = new KOctreeEnvironment();
                KDGS = new KDefaultGlobalSettings();
                KL = new KLights();
                UpdateTextBoxes();
                // After this, the shared objects still hold their old values. Only the box text
                // has changed, so the defaults take effect only if Save is pressed.
                KGRS = KGlobalSettings.Instance;
                KIE = KIrradianceEstimators.Instance;
                KDLE = KDirectLightEstimators.Instance;
                KOE = KOctreeEnvironment.Instance;
                KDGS = KDefaultGlobalSettings.Instance;
                KL = KLights.Instance;
            }
        }

        /// <summary>
        /// Writes each box's text, trimmed at both ends, into the shared settings with no
        /// validation. For example, " 8 " becomes "8", and an empty box stores an empty string.
        /// IrradianceScale, RandomGenerator, SecondaryEstimator, RussianRoulette and
        /// BackgroundImage have no box, so they keep whatever the last preset or other code left in
        /// them.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            KGRS.Rasterization.PropertyValue = RasterizationTb.Text.Trim();
            KGRS.Antialiasing.PropertyValue = AntialiasingTb.Text.Trim();
            KGRS.AntialiasingFilter.PropertyValue = AntialiasingFilterTb.Text.Trim();
            KGRS.AntialiasingThreshold.PropertyValue = AntialiasingThresholdTb.Text.Trim();
            KGRS.TextureFiltering.PropertyValue = TextureFilteringTb.Text.Trim();
            KGRS.BrightnessThreshold.PropertyValue = BrightnessThresholdTb.Text.Trim();
            KGRS.MaxRayTracingDepth.PropertyValue = MaxRayTracingDepthTb.Text.Trim();
            KGRS.DiffuseSamples.PropertyValue = GlobalDiffuseSamplesTb.Text.Trim();
            KGRS.DispersionSamples.PropertyValue = GlobalDispersionSamplesTb.Text.Trim();
            KGRS.SpecularSamples.PropertyValue = GlobalSpecularSamplesTb.Text.Trim();
            KGRS.TraceDiffusers.PropertyValue = GlobalTraceDiffusersTb.Text.Trim();
            KGRS.TraceTranslucencies.PropertyValue = GlobalTraceTranslucenciesTb.Text.Trim();
            KGRS.TraceFuzzyReflections.PropertyValue = GlobalTraceFuzzyReflectionsTb.Text.Trim();
            KGRS.TraceFuzzyRefractions.PropertyValue = GlobalTraceFuzzyRefractionsTb.Text.Trim();
            KGRS.TraceReflections.PropertyValue = GlobalTraceReflectionsTb.Text.Trim();
            KGRS.TraceRefractions.PropertyValue = GlobalTraceRefractionsTb.Text.Trim();

            KIE.DiffuseEnabled.PropertyValue = IrEst_Diff_EnabledTb.Text.Trim();
            KIE.MaxRecursionDepth.PropertyValue = IrEst_Diff_MaxRecursionDepthTb.Text.Trim();
            KIE.MaxRayTracingDepth.PropertyValue = IrEst_Diff_MaxRayTracingDepthTb.Text.Trim();
            KIE.FinalGatheringRays.PropertyValue = IrEst_Diff_FinalGatheringRaysTb.Text.Trim();
            KIE.LightSampling.PropertyValue = IrEst_Diff_LightSamplingTb.Text.Trim();
            KIE.AmbientLighting.PropertyValue = IrEst_Diff_AmbientLightingTb.Text.Trim();
            KIE.Accuracy.PropertyValue = IrEst_Diff_AccuracyTb.Text.Trim();
            KIE.MinimumPixelReuse.PropertyValue = IrEst_Diff_MinimumPixelReuseTb.Text.Trim();
            KIE.MaximumPixelReuse.PropertyValue = IrEst_Diff_MaximumPixelReuseTb.Text.Trim();
            KIE.RadianceLimit.PropertyValue = IrEst_Diff_RadianceLimitTb.Text.Trim();

            KIE.DensityEnabled.PropertyValue = IrEst_Den_EnabledTb.Text.Trim();
            KIE.DirectLighting.PropertyValue = IrEst_Den_DirectLightingTb.Text.Trim();
            KIE.FinalGathering.PropertyValue = IrEst_Den_FinalGatheringTb.Text.Trim();
            KIE.MeshSubdivision.PropertyValue = IrEst_Den_MeshSubdivisionTb.Text.Trim();
            KIE.MaxPhotonTracingDepth.PropertyValue = IrEst_Den_MaxPhotonTracingDepthTb.Text.Trim();
            KIE.TerminatingBrightness.PropertyValue = IrEst_Den_TerminatingBrightnessTb.Text.Trim();
            KIE.SamplesperLight.PropertyValue = IrEst_Den_SamplesPerLightTb.Text.Trim();
            KIE.SampleSky.PropertyValue = IrEst_Den_SampleSkyTb.Text.Trim();
            KIE.DiffuseSamples.PropertyValue = IrEst_Den_DiffuseSamplesTb.Text.Trim();
            KIE.SpecularSamples.PropertyValue = IrEst_Den_SpecularSamplesTb.Text.Trim();
            KIE.DispersionSamples.PropertyValue = IrEst_Den_DispersionSamplesTb.Text.Trim();
            KIE.TraceReflections.PropertyValue = IrEst_Den_TraceReflectionsTb.Text.Trim();
            KIE.TraceRefractions.PropertyValue = IrEst_Den_TraceRefractionsTb.Text.Trim();
            KIE.ImportanceSampling.PropertyValue = IrEst_Den_ImportanceSamplingTb.Text.Trim();
            KIE.HardwareRendering.PropertyValue = IrEst_Den_HardwareRenderingTb.Text.Trim();
            KIE.Caustics.PropertyValue = IrEst_Den_CausticsTb.Text.Trim();
            // CausticCount is written here before FinalGatheringRays, CropIntensityHR and
            // DensityAccuracy. The order has no effect, because these are distinct properties.
            KIE.CausticCount.PropertyValue = IrEst_Den_CausticCountTb.Text.Trim();
            KIE.FinalGatheringRays.PropertyValue = IrEst_Den_FinalGatheringRaysTb.Text.Trim();
            KIE.CropIntensityHR.PropertyValue = IrEst_Den_CropIntensity_HRTb.Text.Trim();
            KIE.DensityAccuracy.PropertyValue = IrEst_Den_AccuracyTb.Text.Trim();

            KDLE.RefractionEnhancedEnabled.PropertyValue = RE_EnabledTb.Text.Trim();
            KDLE.PseudoCaustics.PropertyValue = RE_PseudoCausticsTb.Text.Trim();
            KDLE.Antialiasing.PropertyValue = RE_AntialiasingTb.Text.Trim();
            KDLE.OptimizedAreaLights.PropertyValue = RE_OptimizedAreaLightsTb.Text.Trim();

            KOE.MaxObjectsPerCell.PropertyValue = MaxObjectsPerCellTb.Text.Trim();

            KDGS.AmbientLight.PropertyValue = AmbientLightTb.Text.Trim();
            KDGS.BackgroundColor.PropertyValue = BackgroundColorTb.Text.Trim();
            KDGS.BackgroundType.PropertyValue = BackgroundTypeTb.Text.Trim();
            KDGS.ComputeVolumeTransfer.PropertyValue = ComputeVolTransferTb.Text.Trim();
            KDGS.TransferRecursionDepth.PropertyValue = TransferRecursionDepthTb.Text.Trim();
            KDGS.SkyIntensity.PropertyValue = SkyIntensityTb.Text.Trim();
            KDGS.SkyFrame.PropertyValue = SkyFrameTb.Text.Trim();

            KL.NumberOfLights.PropertyValue = LightsTb.Text.Trim();
            KL.LightXVariance.PropertyValue = LightXVTb.Text.Trim();
            KL.LightYVariance.PropertyValue = LightYVTb.Text.Trim();
            KL.LightZVariance.PropertyValue = LightZVTb.Text.Trim();
            KL.Multipliers.PropertyValue = MultipliersTb.Text.Trim();
            KL.FocusDistances.PropertyValue = FocusDistancesTb.Text.Trim();
            KL.Radiuses.PropertyValue = RadiusesTb.Text.Trim();

            // Set before Close, so any code that reacts to the window closing already sees true.
            Update = true;
            this.Close();
        }

        /// <summary>
        /// Writes straight into the shared settings, so the values are in effect at once, even if
        /// the window is then closed without Save. Update stays false in that case. The boxes are
        /// refreshed at the end so a following Save writes these values back unchanged.
        /// </summary>
        private void StandardQualityPresetBtn_Click(object sender, RoutedEventArgs e) 
        {
            KGRS.Rasterization.PropertyValue = "Auto";
            KGRS.Antialiasing.PropertyValue = "Production AA";
            KGRS.AntialiasingFilter.PropertyValue = "Mitchell-Netravali";
            KGRS.AntialiasingThreshold.PropertyValue = "0.3";
            KGRS.TextureFiltering.PropertyValue = "1";
            KGRS.BrightnessThreshold.PropertyValue = "0.0005";
            KGRS.MaxRayTracingDepth.PropertyValue = "8";
            // IrradianceScale has no box, so presets are the only place in this window that set
            // it.
            KGRS.IrradianceScale.PropertyValue = "1 1 1";
            KGRS.DiffuseSamples.PropertyValue = "64";
            KGRS.DispersionSamples.PropertyValue = "1";
            KGRS.SpecularSamples.PropertyValue = "16";
            KGRS.TraceDiffusers.PropertyValue = "1";
            KGRS.TraceTranslucencies.PropertyValue = "1";
            KGRS.TraceFuzzyReflections.PropertyValue = "1";
            KGRS.TraceFuzzyRefractions.PropertyValue = "1";
            KGRS.TraceReflections.PropertyValue = "0";
            KGRS.TraceRefractions.PropertyValue = "1";
            // RandomGenerator likewise has no box, and Save never touches it.
            KGRS.RandomGenerator.PropertyValue = "Pure";

            KIE.DiffuseEnabled.PropertyValue = "1";
            KIE.MaxRecursionDepth.PropertyValue = "1";
            KIE.MaxRayTracingDepth.PropertyValue = "5";
            KIE.FinalGatheringRays.PropertyValue = "400";
            KIE.LightSampling.PropertyValue = "1";
            KIE.AmbientLighting.PropertyValue = "0";
            KIE.Accuracy.PropertyValue = "0.25";
            KIE.MinimumPixelReuse.PropertyValue = "3";
            KIE.MaximumPixelReuse.PropertyValue = "0";
            KIE.RadianceLimit.PropertyValue = "0.3";
            // SecondaryEstimator has no box and is set only by the presets.
            KIE.SecondaryEstimator.PropertyValue = "Density Estimation";
            
            KIE.DensityEnabled.PropertyValue = "1";
            KIE.DirectLighting.PropertyValue = "1";
            KIE.FinalGathering.PropertyValue = "0";
            KIE.MeshSubdivision.PropertyValue = "1";
            KIE.MaxPhotonTracingDepth.PropertyValue = "6";
            KIE.TerminatingBrightness.PropertyValue = "0.01";
            KIE.SamplesperLight.PropertyValue = "100000";
            KIE.SampleSky.PropertyValue = "0";
            KIE.DiffuseSamples.PropertyValue = "1";
            KIE.SpecularSamples.PropertyValue = "0";
            KIE.DispersionSamples.PropertyValue = "1";
            KIE.TraceReflections.PropertyValue = "1";
            KIE.TraceRefractions.PropertyValue = "1";
            KIE.ImportanceSampling.PropertyValue = "1";
            // RussianRoulette has no box, so Save leaves it as set here.
            KIE.RussianRoulette.PropertyValue = "0";
            KIE.HardwareRendering.PropertyValue = "1";
            KIE.Caustics.PropertyValue = "1";
            KIE.CausticCount.PropertyValue = "512";
            KIE.FinalGatheringRays.PropertyValue = "900";
            KIE.CropIntensityHR.PropertyValue = "3";
            KIE.DensityAccuracy.PropertyValue = "0.25";

            KDLE.RefractionEnhancedEnabled.PropertyValue = "1";
            KDLE.PseudoCaustics.PropertyValue = "0";
            KDLE.Antialiasing.PropertyValue = "Low";
            KDLE.OptimizedAreaLights.PropertyValue = "1";

            KOE.MaxObjectsPerCell.PropertyValue = "20";

            KDGS.AmbientLight.PropertyValue = "0 0 0";
            KDGS.BackgroundColor.PropertyValue = "255 255 255";
            KDGS.BackgroundType.PropertyValue = "Sky Color";
            // BackgroundImage is the one KDGS value that the boxes do not show.
            KDGS.BackgroundImage.PropertyValue = "[No Bitmap]";
            KDGS.ComputeVolumeTransfer.PropertyValue = "0";
            KDGS.TransferRecursionDepth.PropertyValue = "1";
            // Stored and copied as one space-separated string. Nothing in this window parses it.
            KDGS.SkyFrame.PropertyValue = "1 0 0 0 0 1 0 0 0 0 1 0";
            KDGS.SkyIntensity.PropertyValue = "1";

            // Each line builds a fresh KLights only to read one of its starting values, so seven
            // objects are created. The lighting therefore follows whatever KLights' constructor
            // sets, not fixed strings in this method.
            KL.NumberOfLights.PropertyValue = new KLights().NumberOfLights.PropertyValue;
            KL.LightXVariance.PropertyValue = new KLights().LightXVariance.PropertyValue;
            KL.LightYVariance.PropertyValue = new KLights().LightYVariance.PropertyValue;
            KL.LightZVariance.PropertyValue = new KLights().LightZVariance.PropertyValue;
            KL.Multipliers.PropertyValue = new KLights().Multipliers.PropertyValue;
            KL.FocusDistances.PropertyValue = new KLights().FocusDistances.PropertyValue;
            KL.Radiuses.PropertyValue = new KLights().Radiuses.PropertyValue;

            // Without this refresh the boxes would still hold the previous text, and a following
            // Save would write it back over the preset.
            UpdateTextBoxes();
        }

        /// <summary>
        /// Assigns the same set of properties, in the same order, as the Standard preset. Adding or
        /// removing a setting means editing all three preset methods and the two box methods.
        /// </summary>
        private void MediumQualityPresetBtn_Click(object sender, RoutedEventArgs e) 
        {
            KGRS.Rasterization.PropertyValue = "Auto";
            KGRS.Antialiasing.PropertyValue = "Production AA";
            KGRS.AntialiasingFilter.PropertyValue = "Mitchell-Netravali";
            KGRS.AntialiasingThreshold.PropertyValue = "0.3";
            KGRS.TextureFiltering.PropertyValue = "1";
            KGRS.BrightnessThreshold.PropertyValue = "0.0005";
            KGRS.MaxRayTracingDepth.PropertyValue = "8";
            KGRS.IrradianceScale.PropertyValue = "1 1 1";
            KGRS.DiffuseSamples.PropertyValue = "64";
            KGRS.DispersionSamples.PropertyValue = "1";
            KGRS.SpecularSamples.PropertyValue = "16";
            KGRS.TraceDiffusers.PropertyValue = "1";
            KGRS.TraceTranslucencies.PropertyValue = "1";
            KGRS.TraceFuzzyReflections.PropertyValue = "1";
            KGRS.TraceFuzzyRefractions.PropertyValue = "1";
            KGRS.TraceReflections.PropertyValue = "0";
            KGRS.TraceRefractions.PropertyValue = "1";
            KGRS.RandomGenerator.PropertyValue = "Pure";

            KIE.DiffuseEnabled.PropertyValue = "1";
            KIE.MaxRecursionDepth.PropertyValue = "1";
            KIE.MaxRayTracingDepth.PropertyValue = "5";
            KIE.FinalGatheringRays.PropertyValue = "400";
            KIE.LightSampling.PropertyValue = "1";
            KIE.AmbientLighting.PropertyValue = "0";
            KIE.Accuracy.PropertyValue = "0.25";
            KIE.MinimumPixelReuse.PropertyValue = "3";
            KIE.MaximumPixelReuse.PropertyValue = "0";
            KIE.RadianceLimit.PropertyValue = "0.3";
            // As in the Standard preset, this value has no box, so it survives a Save unchanged.
            KIE.SecondaryEstimator.PropertyValue = "Density Estimation";

            KIE.DensityEnabled.PropertyValue = "1";
            KIE.DirectLighting.PropertyValue = "1";
            KIE.FinalGathering.PropertyValue = "0";
            KIE.MeshSubdivision.PropertyValue = "1";
            KIE.MaxPhotonTracingDepth.PropertyValue = "6";
            KIE.TerminatingBrightness.PropertyValue = "0.01";
            KIE.SamplesperLight.PropertyValue = "100000";
            KIE.SampleSky.PropertyValue = "0";
            KIE.DiffuseSamples.PropertyValue = "1";
            KIE.SpecularSamples.PropertyValue = "0";
            KIE.DispersionSamples.PropertyValue = "1";
            KIE.TraceReflections.PropertyValue = "1";
            KIE.TraceRefractions.PropertyValue = "1";
            KIE.ImportanceSampling.PropertyValue = "1";
            KIE.RussianRoulette.PropertyValue = "0";
            KIE.HardwareRendering.PropertyValue = "1";
            KIE.Caustics.PropertyValue = "1";
            KIE.CausticCount.PropertyValue = "512";
            KIE.FinalGatheringRays.PropertyValue = "900";
            KIE.CropIntensityHR.PropertyValue = "3";
            KIE.DensityAccuracy.PropertyValue = "0.25";

            KDLE.RefractionEnhancedEnabled.PropertyValue = "1";
            KDLE.PseudoCaustics.PropertyValue = "0";
            KDLE.Antialiasing.PropertyValue = "Low";
            KDLE.OptimizedAreaLights.PropertyValue = "1";

            KOE.MaxObjectsPerCell.PropertyValue = "20";

            KDGS.AmbientLight.PropertyValue = "0 0 0";
            KDGS.BackgroundColor.PropertyValue = "255 255 255";
            KDGS.BackgroundType.PropertyValue = "Sky Color";
            KDGS.BackgroundImage.PropertyValue = "[No Bitmap]";
            KDGS.ComputeVolumeTransfer.PropertyValue = "0";
            KDGS.TransferRecursionDepth.PropertyValue = "1";
            KDGS.SkyFrame.PropertyValue = "1 0 0 0 0 1 0 0 0 0 1 0";
            KDGS.SkyIntensity.PropertyValue = "1";

            // The lights are reset from a fresh KLights here too, rather than set to fixed
            // strings.
            KL.NumberOfLights.PropertyValue = new KLights().NumberOfLights.PropertyValue;
            KL.LightXVariance.PropertyValue = new KLights().LightXVariance.PropertyValue;
            KL.LightYVariance.PropertyValue = new KLights().LightYVariance.PropertyValue;
            KL.LightZVariance.PropertyValue = new KLights().LightZVariance.PropertyValue;
            KL.Multipliers.PropertyValue = new KLights().Multipliers.PropertyValue;
            KL.FocusDistances.PropertyValue = new KLights().FocusDistances.PropertyValue;
            KL.Radiuses.PropertyValue = new KLights().Radiuses.PropertyValue;

            // The refresh keeps the boxes in step with the shared settings, so Save does not undo
            // the preset.
            UpdateTextBoxes();
        }

        /// <summary>
        /// Follows the same property list and order as the other two presets and writes the shared
        /// settings immediately.
        /// </summary>
        private void HighQualityPresetBtn_Click(object sender, RoutedEventArgs e)
        {
            KGRS.Rasterization.PropertyValue = "Auto";
            KGRS.Antialiasing.PropertyValue = "Production AA";
            KGRS.AntialiasingFilter.PropertyValue = "Mitchell-Netravali";
            KGRS.AntialiasingThreshold.PropertyValue = "0.3";
            KGRS.TextureFiltering.PropertyValue = "1";
            KGRS.BrightnessThreshold.PropertyValue = "0.0005";
            KGRS.MaxRayTracingDepth.PropertyValue = "8";
            KGRS.IrradianceScale.PropertyValue = "1 1 1";
            KGRS.DiffuseSamples.PropertyValue = "64";
            KGRS.DispersionSamples.PropertyValue = "1";
            KGRS.SpecularSamples.PropertyValue = "16";
            KGRS.TraceDiffusers.PropertyValue = "1";
            KGRS.TraceTranslucencies.PropertyValue = "1";
            KGRS.TraceFuzzyReflections.PropertyValue = "1";
            KGRS.TraceFuzzyRefractions.PropertyValue = "1";
            KGRS.TraceReflections.PropertyValue = "0";
            KGRS.TraceRefractions.PropertyValue = "1";
            KGRS.RandomGenerator.PropertyValue = "Pure";

            KIE.DiffuseEnabled.PropertyValue = "1";
            KIE.MaxRecursionDepth.PropertyValue = "1";
            KIE.MaxRayTracingDepth.PropertyValue = "5";
            KIE.FinalGatheringRays.PropertyValue = "400";
            KIE.LightSampling.PropertyValue = "1";
            KIE.AmbientLighting.PropertyValue = "0";
            KIE.Accuracy.PropertyValue = "0.25";
            KIE.MinimumPixelReuse.PropertyValue = "3";
            KIE.MaximumPixelReuse.PropertyValue = "0";
            KIE.RadianceLimit.PropertyValue = "0.3";
            KIE.SecondaryEstimator.PropertyValue = "Density Estimation";

            KIE.DensityEnabled.PropertyValue = "1";
            KIE.DirectLighting.PropertyValue = "1";
            KIE.FinalGathering.PropertyValue = "0";
            KIE.MeshSubdivision.PropertyValue = "1";
            KIE.MaxPhotonTracingDepth.PropertyValue = "6";
            KIE.TerminatingBrightness.PropertyValue = "0.01";
            KIE.SamplesperLight.PropertyValue = "100000";
            KIE.SampleSky.PropertyValue = "0";
            KIE.DiffuseSamples.PropertyValue = "1";
            KIE.SpecularSamples.PropertyValue = "0";
            KIE.DispersionSamples.PropertyValue = "1";
            KIE.TraceReflections.PropertyValue = "1";
            KIE.TraceRefractions.PropertyValue = "1";
            KIE.ImportanceSampling.PropertyValue = "1";
            KIE.RussianRoulette.PropertyValue = "0";
            KIE.HardwareRendering.PropertyValue = "1";
            KIE.Caustics.PropertyValue = "1";
            KIE.CausticCount.PropertyValue = "512";
            // The later of the two FinalGatheringRays assignments in this method, so it decides
            // the stored value.
            KIE.FinalGatheringRays.PropertyValue = "900";
            KIE.CropIntensityHR.PropertyValue = "3";
            KIE.DensityAccuracy.PropertyValue = "0.25";

            KDLE.RefractionEnhancedEnabled.PropertyValue = "1";
            KDLE.PseudoCaustics.PropertyValue = "0";
            KDLE.Antialiasing.PropertyValue = "Low";
            KDLE.OptimizedAreaLights.PropertyValue = "1";

            KOE.MaxObjectsPerCell.PropertyValue = "20";

            KDGS.AmbientLight.PropertyValue = "0 0 0";
            KDGS.BackgroundColor.PropertyValue = "255 255 255";
            KDGS.BackgroundType.PropertyValue = "Sky Color";
            KDGS.BackgroundImage.PropertyValue = "[No Bitmap]";
            KDGS.ComputeVolumeTransfer.PropertyValue = "0";
            KDGS.TransferRecursionDepth.PropertyValue = "1";
            KDGS.SkyFrame.PropertyValue = "1 0 0 0 0 1 0 0 0 0 1 0";
            KDGS.SkyIntensity.PropertyValue = "1";

            // Lighting again comes from a freshly constructed KLights, one object per property.
            KL.NumberOfLights.PropertyValue = new KLights().NumberOfLights.PropertyValue;
            KL.LightXVariance.PropertyValue = new KLights().LightXVariance.PropertyValue;
            KL.LightYVariance.PropertyValue = new KLights().LightYVariance.PropertyValue;
            KL.LightZVariance.PropertyValue = new KLights().LightZVariance.PropertyValue;
            KL.Multipliers.PropertyValue = new KLights().Multipliers.PropertyValue;
            KL.FocusDistances.PropertyValue = new KLights().FocusDistances.PropertyValue;
            KL.Radiuses.PropertyValue = new KLights().Radiuses.PropertyValue;

            // Keeps the boxes matching what was just written, so a Save afterwards stores the
            // preset.
            UpdateTextBoxes();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Writes the viewport as an .obj file with a sibling .mtl file of the same name. It then
        /// rewrites the material-library line in the .obj and the specular colour lines in the
        /// .mtl, and passes the .obj path to Utilities.Run. There is no try block, so an exception
        /// from the dialog, the files or the exporter propagates to ExportToOBJ_Click.
        /// </summary>
        private void ExportToOBJ()
        {
            string dir = string.Empty;
            string file_name = string.Empty;
            // With an empty StructureNumber, the ProductType is used as is and no extension is
            // added here. Otherwise spaces and the listed symbols are removed, "-" becomes "_",
            // and ".obj" is appended. For example, "AB-12 #3" becomes "AB-12#3", then "AB_12#3",
            // then "AB_123.obj".
            if (_DesignTab.KCD_Data.StructureNumber == string.Empty) { file_name = _DesignTab.KCD_Data.ProductType; } else { file_name = string.Format("{0}.obj", _DesignTab.KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*", "").Replace("[", "").Replace("]", "").Replace("+", "").Replace(":", "")); }

            System.Windows.Forms.SaveFileDialog openFileDialog1 = new System.Windows.Forms.SaveFileDialog()
            {
                Title = "Save As",
                Filter = "obj files (*.obj)|*.obj|All files (*.*)|*.*",
                FileName = file_name,
                FilterIndex = 0
            };

            // Only OK continues. Cancelling the dialog writes no file and runs nothing.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                dir = openFileDialog1.FileName;
                // The .mtl path sits next to the chosen file. For example, C:\out\AB_123.obj gives
                // C:\out\AB_123.mtl.
                string mtl = Path.ChangeExtension(dir, ".mtl");

                // The exporter is given the full .mtl path, which is why the mtllib line is
                // patched below.
                ObjExporter objExporter = new ObjExporter() { MaterialsFile = mtl };
                // The using block disposes the stream, closing the .obj file, before the code
                // below reads and deletes it.
                using (var stream = File.Create(dir))
                    objExporter.Export(_DesignTab._quavivanViewport3D, stream);

                // This flag is fixed to true, so the patch block always runs.
                bool replaceMaterialsFilesParam = true;
                if (replaceMaterialsFilesParam == true)
                {
                    System.IO.FileInfo dir_info = new System.IO.FileInfo(dir);
                    string read_file_text = string.Format("{0}", File.ReadAllText(dir));
                    // The text searched for is "mtllib ./" followed by the full .mtl path. If the
                    // file does not contain it exactly, the .obj is left as exported.
                    string def_mat_var = string.Format("mtllib ./{0}", mtl);
                    // Takes the file name up to its first dot. For example, C:\out\AB_123.obj
                    // gives "mtllib AB_123.mtl", a path relative to the .obj's folder.
                    string rep_mat_var = string.Format("mtllib {0}.mtl", dir_info.Name.Split('.')[0].Trim());
                    bool containsMaterialFilesVar = read_file_text.Contains(def_mat_var);
                    if (containsMaterialFilesVar == true)
                    {
                        string text = read_file_text;
                        text = text.Replace(def_mat_var, rep_mat_var);
                        StringBuilder stringBuilder = new StringBuilder();
                        // The file is deleted and then written again, so the patched text replaces
                        // the old content entirely.
                        if (File.Exists(dir))
                        {
                            // If file found, delete it    
                            File.Delete(dir);
                        }

                        // Create a file to write to   
                        if (!File.Exists(dir))
                        {
                            // The append flag has no effect here, because the file was just
                            // deleted and the writer creates it fresh with only the patched text.
                            using (StreamWriter sw = new StreamWriter(dir, true))
                                sw.Write(text);
                        }
                    }
                }

                // This flag is also fixed to true, so the colour patch always runs after the
                // mtllib patch.
                bool replaceColorsParam = true;
                if (replaceColorsParam == true)
                {
                    System.IO.FileInfo mtl_info = new System.IO.FileInfo(mtl);
                    // If the exporter wrote no .mtl file at this path, ReadAllText throws. With no
                    // try block, the method then ends before Utilities.Run.
                    string read_mtl_text = string.Format("{0}", File.ReadAllText(mtl));
                    // Every exact occurrence of this specular colour line is replaced with zero
                    // specular colour. Lines with any other Ks value are left alone.
                    string def_color_var = string.Format("Ks 0.6980 0.6980 0.6980");
                    string rep_color_var = string.Format("Ks 0 0 0");
                    bool containsColorVar = read_mtl_text.Contains(def_color_var);
                    if (containsColorVar == true)
                    {
                        string text = read_mtl_text;
                        text = text.Replace(def_color_var, rep_color_var);
                        StringBuilder stringBuilder = new StringBuilder();
                        // The same delete-then-write step as for the .obj: the .mtl ends up
                        // holding only the patched text.
                        if (File.Exists(mtl))
                        {
                            // If file found, delete it    
                            File.Delete(mtl);
                        }

                        // Create a file to write to   
                        if (!File.Exists(mtl))
                        {
                            using (StreamWriter sw = new StreamWriter(mtl, true))
                                sw.Write(text);
                        }
                    }
                }
                // Runs only after both files have been patched and closed, and receives the .obj
                // path with an empty second argument.
                PlayDesigner.Utilities.Utilities.Run(dir, "", false);
            }
        }

        /// <summary>
        /// Builds a file name from the design data with an .xml extension, asks for a save path,
        /// and passes the design tab, that path and the fixed string "Scene1" to
        /// RayTracer.Instance. Any exception inside the try is caught, and the method returns with
        /// no message.
        /// </summary>
        private void ExportToKerkythea()
        {
            try
            {
                string dir = string.Empty;
                string file_name = string.Empty;
                // The same name cleanup as the OBJ export, with ".xml" appended, or the bare
                // ProductType when StructureNumber is empty.
                if (_DesignTab.KCD_Data.StructureNumber == string.Empty) { file_name = _DesignTab.KCD_Data.ProductType; } else { file_name = string.Format("{0}.xml", _DesignTab.KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*", "").Replace("[", "").Replace("]", "").Replace("+", "").Replace(":", "")); }

                System.Windows.Forms.SaveFileDialog openFileDialog1 = new System.Windows.Forms.SaveFileDialog()
                {
                    Title = "Save As",
                    Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*",
                    FileName = file_name,
                    FilterIndex = 0
                };

                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    dir = openFileDialog1.FileName;

                    // The whole design tab is passed, not just its viewport, so this export reads
                    // more than the other exporters do.
                    RayTracer.Instance.ExportToKerkyThea(_DesignTab, dir, "Scene1");
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Writes the viewport as XAML with HelixToolkit's XamlExporter. The path comes straight
        /// from the dialog, and any exception inside the try is caught and ends the method quietly.
        /// </summary>
        private void ExportToXaml()
        {
            try
            {
                string dir = string.Empty;
                string file_name = string.Empty;
                // The same name cleanup as the other exports, ending in ".xaml".
                if (_DesignTab.KCD_Data.StructureNumber == string.Empty) { file_name = _DesignTab.KCD_Data.ProductType; } else { file_name = string.Format("{0}.xaml", _DesignTab.KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*", "").Replace("[", "").Replace("]", "").Replace("+", "").Replace(":", "")); }

                System.Windows.Forms.SaveFileDialog openFileDialog1 = new System.Windows.Forms.SaveFileDialog()
                {
                    Title = "Save As",
                    Filter = "XAML files (*.xaml)|*.xaml|All files (*.*)|*.*",
                    FileName = file_name,
                    FilterIndex = 0
                };

                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var exporter = new HelixToolkit.Wpf.XamlExporter();
                    // File.Create truncates an existing file at the chosen path. Disposing the
                    // stream closes the file once Export returns.
                    using (var stream = File.Create(openFileDialog1.FileName))
                        exporter.Export(_DesignTab._quavivanViewport3D, stream);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Writes the viewport as X3D with the same dialog, naming and exception handling as the
        /// XAML export.
        /// </summary>
        private void ExportToX3D()
        {
            try
            {
                string dir = string.Empty;
                string file_name = string.Empty;
                // The same cleanup rule, ending in ".x3d".
                if (_DesignTab.KCD_Data.StructureNumber == string.Empty) { file_name = _DesignTab.KCD_Data.ProductType; } else { file_name = string.Format("{0}.x3d", _DesignTab.KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*", "").Replace("[", "").Replace("]", "").Replace("+", "").Replace(":", "")); }

                System.Windows.Forms.SaveFileDialog openFileDialog1 = new System.Windows.Forms.SaveFileDialog()
                {
                    Title = "Save As",
                    Filter = "X3D files (*.x3d)|*.x3d|All files (*.*)|*.*",
                    FileName = file_name,
                    FilterIndex = 0
                };

                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    dir = openFileDialog1.FileName;

                    var exporter = new X3DExporter();
                    using (var stream = File.Create(dir))
                        exporter.Export(_DesignTab._quavivanViewport3D, stream);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Writes the viewport with ColladaExporter. There is no try block, so failures propagate
        /// to ExportToColladaCmd_Click.
        /// </summary>
        private void ExportToCollada()
        {
            string dir = string.Empty;
            string file_name = string.Empty;
            // The default name ends in ".xml", the same extension the RayTracer export uses, so
            // the two exports can suggest the same file name.
            if (_DesignTab.KCD_Data.StructureNumber == string.Empty) { file_name = _DesignTab.KCD_Data.ProductType; } else { file_name = string.Format("{0}.xml", _DesignTab.KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*", "").Replace("[", "").Replace("]", "").Replace("+", "").Replace(":", "")); }

            System.Windows.Forms.SaveFileDialog openFileDialog1 = new System.Windows.Forms.SaveFileDialog()
            {
                Title = "Save As",
                Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*",
                FileName = file_name,
                FilterIndex = 0
            };

            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                dir = openFileDialog1.FileName;

                // Runs only after the user confirms a path. The stream is closed when the using
                // block ends.
                var exporter = new ColladaExporter();
                using (var stream = File.Create(dir))
                    exporter.Export(_DesignTab._quavivanViewport3D, stream);
            }
        }

        /// <summary>
        /// Renders the viewport to a PNG file and then passes its path to Utilities.Run. Any
        /// exception inside the try, including one from Run, is caught and ends the method without
        /// a message.
        /// </summary>
        private void ExportToPNG()
        {
            try
            {
                string dir = string.Empty;
                string file_name = string.Empty;
                // The same cleanup rule, ending in ".png".
                if (_DesignTab.KCD_Data.StructureNumber == string.Empty) { file_name = _DesignTab.KCD_Data.ProductType; } else { file_name = string.Format("{0}.png", _DesignTab.KCD_Data.StructureNumber.Replace(" ", "").Replace("-", "_").Replace("#", "").Replace("(", "").Replace(")", "").Replace("$", "").Replace("!", "").Replace("@", "").Replace("~", "").Replace("%", "").Replace("^", "").Replace("&", "").Replace("*", "").Replace("[", "").Replace("]", "").Replace("+", "").Replace(":", "")); }

                System.Windows.Forms.SaveFileDialog openFileDialog1 = new System.Windows.Forms.SaveFileDialog()
                {
                    Title = "Save As",
                    Filter = "PNG files (*.png)|*.png|All files (*.*)|*.*",
                    FileName = file_name,
                    FilterIndex = 0
                };

                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    dir = openFileDialog1.FileName;

                    var exporter = new BitmapExporter();
                    // Format, background and oversampling must be set before Export is called. The
                    // background is transparent rather than the viewport's own.
                    exporter.Format = BitmapExporter.OutputFormat.Png;
                    exporter.Background = System.Windows.Media.Brushes.Transparent;
                    exporter.OversamplingMultiplier = 3;
                    using (var stream = File.Create(dir))
                        exporter.Export(_DesignTab._quavivanViewport3D, stream);

                    // Called only after the stream is disposed, so the PNG is closed and complete
                    // when it is handed on.
                    PlayDesigner.Utilities.Utilities.Run(dir, "", false);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// The click handlers only forward to the export methods. Errors that those methods do not
        /// catch reach these handlers.
        /// </summary>
        private void ExportToOBJ_Click(object sender, RoutedEventArgs e)
        {
            ExportToOBJ();
        }

        private void ExportToPNG_Click(object sender, RoutedEventArgs e)
        {
            ExportToPNG();
        }

        private void ExportToColladaCmd_Click(object sender, RoutedEventArgs e)
        {
            ExportToCollada();
        }

        /// <summary>
        /// This menu command runs the RayTracer scene export, not the Collada export, even though
        /// both default to an .xml name.
        /// </summary>
        private void ExportToXML_Click(object sender, RoutedEventArgs e)
        {
            ExportToKerkythea();
        }

        #endregion
    }
}
