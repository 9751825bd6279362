/*
 * Shows a modal dialog in which the user picks the PDF documents to produce, the 3D views, the top
 * views and the cover-page top views to include, the paper sizes and the render quality. It can
 * also queue resets of the site plan, the top views and the footing plans. Choices reach the rest
 * of the program in two ways. Bound checkboxes and the Next handler write into the ProjectOutput
 * singleton, and read-only properties such as CreateOutput, CreateRenders and ClearTopView are
 * read by the caller after the dialog closes. The Checked and Unchecked handlers keep the option
 * panels and a standby image in step with the checkboxes. Next copies the list checks into
 * ProjectOutput, confirms any resets, and closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Annotations;
using System.Windows.Documents.Serialization;
using System.Windows.Threading;

using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using GraphicsHelper;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for PrintDocumentsWindow.xaml
    /// </summary>
    public partial class PrintDocumentsWindow : Window
    {
        /// <summary>
        /// Window passed to the constructor.
        /// </summary>
        private MainWindow _MainWindow;
        #region Properties
        /// <summary>
        /// Tag of the paper size chosen for all top views, or empty for no override. Set by
        /// ApplyTopViewPaperSizeOverrideBtn_Click and mirrored in PDU.Instance.
        /// </summary>
        string _TopViewPaperSizeOverride = string.Empty;
        public string TopViewPaperSizeOverride { get { return _TopViewPaperSizeOverride; } set { _TopViewPaperSizeOverride = value; } }

        /// <summary>
        /// Follows the Reset Top View checkbox, not the user's answer to the confirmation in
        /// btnNext_Click. ClearTopView tells whether the reset was actually confirmed.
        /// </summary>
        bool _ResetTopView = false;
        public bool ResetTopView { get { return _ResetTopView; } }

        /// <summary>
        /// Follows the Reset Site Plan checkbox. ClearSitePlan tells whether the reset was
        /// confirmed.
        /// </summary>
        bool _ResetSitePlan = false;
        public bool ResetSitePlan { get { return _ResetSitePlan; } }

        /// <summary>
        /// Follows the Reset Footing Plans checkbox. If the user answers No to the confirmation in
        /// btnNext_Click, this stays true even though nothing was cleared.
        /// </summary>
        bool _ResetFootingPlans = false;
        public bool ResetFootingPlans { get { return _ResetFootingPlans; } }

        /// <summary>
        /// Becomes true only when Next is pressed with at least one page option checked. Cancel and
        /// the renders-only path leave it false.
        /// </summary>
        bool _createOutput = false;
        public bool CreateOutput { get { return _createOutput; } }

        /// <summary>
        /// Set to true by btnNext_Click only after the user confirms the top view reset.
        /// </summary>
        bool _clearTopView = false;
        public bool ClearTopView
        {
            get { return _clearTopView; }
            set { _clearTopView = value; }
        }

        /// <summary>
        /// Set to true by btnNext_Click only after the user confirms the site plan reset.
        /// </summary>
        bool _clearSitePlan = false;
        public bool ClearSitePlan
        {
            get { return _clearSitePlan; }
            set { _clearSitePlan = value; }
        }

        /// <summary>
        /// Cleared in the renders-only branch of btnNext_Click.
        /// </summary>
        bool _createThumbnailsOnly = false;
        public bool CreateThumbs { get { return _createThumbnailsOnly; } }

        /// <summary>
        /// Set when Next is pressed with no page option checked but Generate Renders Only checked.
        /// CreateOutput stays false in that case, so the caller tells the two outcomes apart by
        /// this flag.
        /// </summary>
        bool _createRendersOnly = false;
        public bool CreateRenders { get { return _createRendersOnly; } }

        string _selectedView = string.Empty;
        public string SelectedView { get { return _selectedView; } }
        #endregion

        /// <summary>
        /// Starts each opening with no paper-size override and with every option panel hidden. It
        /// then loads the bound options and lists, and selects the paper size saved in
        /// PrintedViews3DInformation.
        /// </summary>
        public PrintDocumentsWindow(MainWindow mw)
        {
            InitializeComponent();

            _MainWindow = mw;

            // Cleared in both places so that an override from an earlier opening of the dialog
            // does not carry over.
            PDU.Instance.TopViewPaperSizeOverride = string.Empty;
            this.TopViewPaperSizeOverride = string.Empty;
            this.TopViewPaperSizeOverrideStack.Visibility = System.Windows.Visibility.Collapsed;

            // Hidden, unlike Collapsed, keeps the poster checkbox's layout space when the Dev flag
            // is off.
            if (!PDU.Instance.Dev)
            {
                cbPosterFrontBackOnWhite.Visibility = System.Windows.Visibility.Hidden;
            }
            else 
            {
                this.cbPosterFrontBackOnWhite.Foreground = Converter.GetBrushFromHexString("#FF3063AB");
            }
            
            this.Title = "Print Documents (PDF)";

            // These panels stay collapsed until their checkbox is checked. The standby image is
            // shown while none of them is needed.
            TitlePageBox.Visibility = System.Windows.Visibility.Collapsed;
            Views3DBox.Visibility = System.Windows.Visibility.Collapsed;
            TopViewSelectStack.Visibility = System.Windows.Visibility.Collapsed;
            CoverPageSelectStack.Visibility = System.Windows.Visibility.Collapsed;
            StandbyImage.Visibility = System.Windows.Visibility.Visible;
            cbPEMCoverPage.Visibility = Visibility.Collapsed;

            _createOutput = false;

            // The visibility defaults above are set before this call. Checked handlers raised when
            // bound boxes take their saved values can then show the matching panels again.
            PopulatePageElements();

            // The comparison is case-insensitive through ToUpper. The cover-page option stays
            // collapsed only for the REP and INTERNAL feature levels.
            if (PDU.Instance.UserFeatures.ToUpper() != "REP" && PDU.Instance.UserFeatures.ToUpper() != "INTERNAL")
            {
                cbPEMCoverPage.Visibility = Visibility.Visible;
            }

            // PaperSizeCb_SelectionChanged is not attached until Window_ContentRendered, so
            // setting SelectedIndex here does not write back to PaperSize. A PaperSize matching
            // none of these cases leaves the XAML's own selection.
            switch (PrintedViews3DInformation.Instance.PaperSize)
            {
                case "Letter":
                    {
                        PaperSizeCb.SelectedIndex = 0;
                        break;
                    }
                case "Legal":
                    {
                        PaperSizeCb.SelectedIndex = 1;
                        break;
                    }
                case "Ledger":
                    {
                        PaperSizeCb.SelectedIndex = 2;
                        break;
                    }
                case "Arch D":
                    {
                        PaperSizeCb.SelectedIndex = 3;
                        break;
                    }
            }
        }

        /// <summary>
        /// Handlers are attached only after the first render, so the constructor's paper-size
        /// selection and the slider's initial value do not raise them.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            PaperSizeCb.SelectionChanged += new SelectionChangedEventHandler(PaperSizeCb_SelectionChanged);
            
            // Render quality is reset to 1 on every opening, whatever value was used before.
            PrintedViews3DInformation.Instance.RenderQuality = 1;
            // The slider is set before its ValueChanged handler is attached, so the text box is
            // updated by hand on the next lines.
            this.RenderQualitySlider.Value = 1;
            this.RenderQualityTb.Text = String.Format("{0}", PrintedViews3DInformation.Instance.RenderQuality);
            RenderQualitySlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(RenderQualitySlider_ValueChanged);
        }

        /// <summary>
        /// Loads the standby image, starts the checkbox bindings to ProjectOutput, and builds the
        /// three view lists from ProjectOutput's master items and saved selections. It also hides
        /// each reset option whose output is not currently selected.
        /// </summary>
        private void PopulatePageElements()
        {
            Uri uriSource = new Uri("../../Images/PD_Documents.jpg", UriKind.Relative);
            StandbyImage.Source = new System.Windows.Media.Imaging.BitmapImage(uriSource);

            // The XAML bindings of the output checkboxes (all but Preview 3D Images and Generate
            // Renders Only) go through this provider, so setting ObjectInstance here starts TwoWay
            // binding to the ProjectOutput singleton. From then on, checking those boxes changes
            // ProjectOutput directly, before Next or Cancel is pressed.
            var projOutput = FindResource("ProjectOutput") as ObjectDataProvider;
            projOutput.ObjectInstance = ProjectOutput.Instance;

            // These builders read the Selected3DViews, SelectedTopViews and SelectedCoverTopViews
            // lists, so the checks they show match the last accepted choices.
            Build3DViewsTree();
            BuildTopViewsListView();
            BuildCoverPageTopViewsListView();

            // The footing reset stays visible if either the top view footing or the site plan
            // footing output is on. cbTopView_Checked can later make the top view reset visible
            // again.
            if (!ProjectOutput.Instance.TopViewStructure) this.cbResetTopview.Visibility = System.Windows.Visibility.Collapsed;
            if (!ProjectOutput.Instance.TopViewSite) this.cbResetSitePlan.Visibility = System.Windows.Visibility.Collapsed;
            if (!ProjectOutput.Instance.TopViewFooting && !ProjectOutput.Instance.SitePlanFooting) this.cbResetFootingPlans.Visibility = System.Windows.Visibility.Collapsed;

            // cbPEMCoverPage is bound to PlaygroundEquipmentManualCover, so a cover page saved with
            // the project is unchecked here for the feature levels that are not offered it.
            if (this.cbPEMCoverPage.IsChecked.GetValueOrDefault())
            {
                if (PDU.Instance.UserFeatures.ToUpper() == "REP" || PDU.Instance.UserFeatures.ToUpper() == "INTERNAL") this.cbPEMCoverPage.IsChecked = false;
            }
        }

        /// <summary>
        /// Checks every page option except Preview 3D Images. Generate Renders Only and the poster
        /// option are unchecked, because cbRenders_Checked treats rendering only as an alternative
        /// to the page options.
        /// </summary>
        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            this.cbGenerateRenders.IsChecked = false;
            this.cbTitlePage.IsChecked = true;
            this.cbClientLetter.IsChecked = true;
            this.cbDesignSummaryDocument.IsChecked = true;
            this.cbBOM.IsChecked = true;
            this.cbTopView.IsChecked = true;
            this.cbTopViewSite.IsChecked = true;
            this.cbTopViewSite3D.IsChecked = true;
            this.cb3DPrintedView.IsChecked = true;
            this.cbElevationRenders.IsChecked = true;
            this.cbPosterFrontBackOnWhite.IsChecked = false;
            this.cbTopViewFootings.IsChecked = true;
            this.cbSitePlanFootings.IsChecked = true;
            this.cbCustom3DView.IsChecked = true;

            // The cover page is checked only for the DEV, ADMIN and SOLD levels. Other levels keep
            // whatever state the box already had.
            if ((PDU.Instance.UserFeatures.ToUpper() == "DEV") ||
                (PDU.Instance.UserFeatures.ToUpper() == "ADMIN") ||
                (PDU.Instance.UserFeatures.ToUpper() == "SOLD"))
                this.cbPEMCoverPage.IsChecked = true;
        }

        /// <summary>
        /// Unchecks every page option and Preview 3D Images but leaves Generate Renders Only as it
        /// is. Each box's Unchecked handler collapses its panel and can clear the matching
        /// ProjectOutput selection list.
        /// </summary>
        private void btnUnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            this.cbTitlePage.IsChecked = false;
            this.cbClientLetter.IsChecked = false;
            this.cbDesignSummaryDocument.IsChecked = false;
            this.cbBOM.IsChecked = false;
            this.cbTopView.IsChecked = false;
            this.cbTopViewSite.IsChecked = false;
            this.cbTopViewSite3D.IsChecked = false;
            this.cb3DPrintedView.IsChecked = false;
            this.cbElevationRenders.IsChecked = false;
            this.cbPreview3DImages.IsChecked = false;
            this.cbPosterFrontBackOnWhite.IsChecked = false;
            this.cbCustom3DView.IsChecked = false;
            this.cbTopViewFootings.IsChecked = false;
            this.cbSitePlanFootings.IsChecked = false;
            this.cbPEMCoverPage.IsChecked = false;
        }

        /// <summary>
        /// The reset handlers only record the flag. The confirmation and the actual clearing wait
        /// for btnNext_Click.
        /// </summary>
        private void cbResetTopview_Checked(object sender, RoutedEventArgs e)
        {
            _ResetTopView = true;
        }

        private void cbResetTopview_Unchecked(object sender, RoutedEventArgs e)
        {
            _ResetTopView = false;
        }

        private void cbResetSitePlan_Checked(object sender, RoutedEventArgs e)
        {
            _ResetSitePlan = true;
        }

        private void cbResetSitePlan_Unchecked(object sender, RoutedEventArgs e)
        {
            _ResetSitePlan = false;
        }

        private void cbResetFootingPlans_Unchecked(object sender, RoutedEventArgs e)
        {
            _ResetFootingPlans = false;
        }

        private void cbResetFootingPlans_Checked(object sender, RoutedEventArgs e)
        {
            _ResetFootingPlans = true;
        }

        /// <summary>
        /// The title page box is shown and the standby image is hidden while the title page is
        /// selected.
        /// </summary>
        private void cbTitlePage_Checked(object sender, RoutedEventArgs e)
        {
            this.TitlePageBox.Visibility = System.Windows.Visibility.Visible;
            StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The standby image returns only when none of 3D printed view, cover page, top view and
        /// custom 3D view is checked.
        /// </summary>
        private void cbTitlePage_Unchecked(object sender, RoutedEventArgs e)
        {
            TitlePageBox.Visibility = System.Windows.Visibility.Collapsed;
            if ((cb3DPrintedView.IsChecked.GetValueOrDefault()) ||
                (cbPEMCoverPage.IsChecked.GetValueOrDefault()) ||
                (cbTopView.IsChecked.GetValueOrDefault()) ||
                (cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
            else StandbyImage.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Shows the top view reset even if PopulatePageElements collapsed it because
        /// TopViewStructure was off.
        /// </summary>
        private void cbTopView_Checked(object sender, RoutedEventArgs e)
        {
            this.cbResetTopview.Visibility = System.Windows.Visibility.Visible;
            TopViewSelectStack.Visibility = System.Windows.Visibility.Visible;
            StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The top view list is shared with the footing option. It is collapsed and
        /// SelectedTopViews cleared only if footings are unchecked too. An empty list is later
        /// shown by BuildTopViewsListView as every view checked.
        /// </summary>
        private void cbTopView_Unchecked(object sender, RoutedEventArgs e)
        {
            this.cbResetTopview.Visibility = System.Windows.Visibility.Collapsed;

            if (this.cbTopViewFootings.IsChecked == false)
            {
                this.TopViewSelectStack.Visibility = System.Windows.Visibility.Collapsed;
                ProjectOutput.Instance.SelectedTopViews.Clear();
            }

            // With footings, 3D printed view, cover page, title page and custom 3D view all
            // unchecked, the standby image is shown; any one of them checked keeps it hidden.
            if ((!this.cbTopViewFootings.IsChecked.GetValueOrDefault()) &&
                (!cb3DPrintedView.IsChecked.GetValueOrDefault()) &&
                (!cbPEMCoverPage.IsChecked.GetValueOrDefault()) &&
                (!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                (!cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
            else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The site plan reset option is shown only while the site plan output is chosen.
        /// </summary>
        private void cbTopViewSite_Checked(object sender, RoutedEventArgs e)
        {
            this.cbResetSitePlan.Visibility = System.Windows.Visibility.Visible;
        }

        private void cbTopViewSite_Unchecked(object sender, RoutedEventArgs e)
        {
            this.cbResetSitePlan.Visibility = System.Windows.Visibility.Collapsed;

            // Without a saved 3D site image, the site plan 3D output is dropped along with the
            // site plan.
            if(TopViewSiteInformation.Instance.SitePlanImage3D == null)
                cbTopViewSite3D.IsChecked = false;
        }

        /// <summary>
        /// The site plan footing handlers show and hide the same reset option as the site plan
        /// handlers.
        /// </summary>
        private void cbTopViewSiteFootings_Checked(object sender, RoutedEventArgs e)
        {
            this.cbResetSitePlan.Visibility = System.Windows.Visibility.Visible;
        }

        private void cbTopViewSiteFootings_Unchecked(object sender, RoutedEventArgs e)
        {
            this.cbResetSitePlan.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Reverts its own check when the site plan is unchecked and no 3D site image has been
        /// saved. Setting IsChecked inside Checked raises the Unchecked event, whose handler does
        /// nothing.
        /// </summary>
        private void cbTopViewSite3D_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbTopViewSite.IsChecked == false)
            {
                if (TopViewSiteInformation.Instance.SitePlanImage3D == null)
                    cbTopViewSite3D.IsChecked = false;
            }
             
        }

        private void cbTopViewSite3D_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The top view list appears for footings as well as for top views.
        /// </summary>
        private void cbTopViewFootings_Checked(object sender, RoutedEventArgs e)
        {
            this.TopViewSelectStack.Visibility = System.Windows.Visibility.Visible;
            StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Mirror of cbTopView_Unchecked. The list is collapsed and SelectedTopViews cleared only
        /// if the top view option is also unchecked.
        /// </summary>
        private void cbTopViewFootings_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.cbTopView.IsChecked == false)
            {
                this.TopViewSelectStack.Visibility = System.Windows.Visibility.Collapsed;
                ProjectOutput.Instance.SelectedTopViews.Clear();
            }

            if ((!this.cbTopView.IsChecked.GetValueOrDefault()) &&
                (!cb3DPrintedView.IsChecked.GetValueOrDefault()) &&
                (!cbPEMCoverPage.IsChecked.GetValueOrDefault()) &&
                (!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                (!cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
            else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The cover page option shows its own list of top views.
        /// </summary>
        private void cbPEMCoverPage_Checked(object sender, RoutedEventArgs e)
        {
            this.CoverPageSelectStack.Visibility = System.Windows.Visibility.Visible;
            StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Unchecks every cover-page top view and clears SelectedCoverTopViews. When the cover is
        /// checked again, those boxes stay unchecked until the list is rebuilt.
        /// </summary>
        private void cbPEMCoverPage_Unchecked(object sender, RoutedEventArgs e)
        {
            this.CoverPageSelectStack.Visibility = System.Windows.Visibility.Collapsed;

            foreach (var item in tvCoverPageTopViews.Items)
            {
                CheckBox cb = (item as ListViewItem).Content as CheckBox;
                if (cb != null)
                {
                    cb = (item as ListViewItem).Content as CheckBox;
                    cb.IsChecked = false;
                }
            }
            ProjectOutput.Instance.SelectedCoverTopViews.Clear();

            // The standby image is reconsidered only when the title page is also unchecked.
            // Otherwise the title page box keeps it hidden.
            if (cbTitlePage.IsChecked == false)
            {
                TitlePageBox.Visibility = System.Windows.Visibility.Collapsed;

                if ((!cb3DPrintedView.IsChecked.GetValueOrDefault()) &&
                    (!cbTopView.IsChecked.GetValueOrDefault()) &&
                    (!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                    (!cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
                else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Views3DBox is shared with the 3D printed view. When only custom views are wanted, the
        /// output options are hidden and the custom-views label is shown instead.
        /// </summary>
        private void cbCustomView_Checked(object sender, RoutedEventArgs e)
        {
            Views3DBox.Visibility = System.Windows.Visibility.Visible;
            StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
            PaperSize3DStack.Visibility = System.Windows.Visibility.Visible;
            if (cb3DPrintedView.IsChecked == false)
            {
                Output3DOptions.Visibility = System.Windows.Visibility.Collapsed;
                CustomViewsLbl.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// The 3D view box stays open while the 3D printed view still needs it.
        /// </summary>
        private void cbCustomView_Unchecked(object sender, RoutedEventArgs e)
        {
            if(cb3DPrintedView.IsChecked == false)
                Views3DBox.Visibility = System.Windows.Visibility.Collapsed;
            CustomViewsLbl.Visibility = System.Windows.Visibility.Collapsed;

            if ((!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                (!cbPEMCoverPage.IsChecked.GetValueOrDefault()) &&
                (!cbTopView.IsChecked.GetValueOrDefault()) &&
                (!cb3DPrintedView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
            else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The printed view shows the output options, so the custom-only label is hidden if custom
        /// views are also checked.
        /// </summary>
        private void cb3DPrintedView_Checked(object sender, RoutedEventArgs e)
        {
            Views3DBox.Visibility = System.Windows.Visibility.Visible;
            StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
            Output3DOptions.Visibility = System.Windows.Visibility.Visible;
            PaperSize3DStack.Visibility = System.Windows.Visibility.Visible;
            if (cbCustom3DView.IsChecked.GetValueOrDefault()) this.CustomViewsLbl.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Falls back to the custom-only layout when custom views are still checked, and otherwise
        /// hides all 3D panels.
        /// </summary>
        private void cb3DPrintedView_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cbCustom3DView.IsChecked.GetValueOrDefault())
            {
                Views3DBox.Visibility = System.Windows.Visibility.Visible;
                this.CustomViewsLbl.Visibility = System.Windows.Visibility.Visible;
                Output3DOptions.Visibility = System.Windows.Visibility.Collapsed;
                PaperSize3DStack.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Views3DBox.Visibility = System.Windows.Visibility.Collapsed;
                this.CustomViewsLbl.Visibility = System.Windows.Visibility.Collapsed;
                Output3DOptions.Visibility = System.Windows.Visibility.Collapsed;
                PaperSize3DStack.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Selected3DViews is emptied either way. btnNext_Click rebuilds it from the tree
            // checkboxes.
            ProjectOutput.Instance.Selected3DViews.Clear();

            if ((cbTitlePage.IsChecked.GetValueOrDefault()) ||
                (cbPEMCoverPage.IsChecked.GetValueOrDefault()) ||
                (cbTopView.IsChecked.GetValueOrDefault()) ||
                (cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
            else StandbyImage.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Generate Renders Only excludes every page option, so each is unchecked and then
        /// disabled. Each IsChecked change raises that box's Unchecked handler, which collapses
        /// panels and clears selection lists.
        /// </summary>
        private void cbRenders_Checked(object sender, RoutedEventArgs e)
        {

            cbTitlePage.IsChecked = false;
            cbPEMCoverPage.IsChecked = false;
            cbClientLetter.IsChecked = false;
            cbDesignSummaryDocument.IsChecked = false;
            cbBOM.IsChecked = false;
            cbTopView.IsChecked = false;
            cbTopViewSite.IsChecked = false;
            cbTopViewSite3D.IsChecked = false;
            cb3DPrintedView.IsChecked = false;
            cbElevationRenders.IsChecked = false;
            cbPreview3DImages.IsChecked = false;
            cbPosterFrontBackOnWhite.IsChecked = false;
            cbCustom3DView.IsChecked = false;
            cbTopViewFootings.IsChecked = false;
            cbSitePlanFootings.IsChecked = false;


            cbTitlePage.IsEnabled = false;
            cbPEMCoverPage.IsEnabled = false;
            cbClientLetter.IsEnabled = false;
            cbDesignSummaryDocument.IsEnabled = false;
            cbBOM.IsEnabled = false;
            cbTopView.IsEnabled = false;
            cbTopViewSite.IsEnabled = false;
            cbTopViewSite3D.IsEnabled = false;
            cb3DPrintedView.IsEnabled = false;
            cbElevationRenders.IsEnabled = false;
            cbPreview3DImages.IsEnabled = false;
            cbCustom3DView.IsEnabled = false;
            cbPosterFrontBackOnWhite.IsEnabled = false;
            cbTopViewFootings.IsEnabled = false;
            cbSitePlanFootings.IsEnabled = false;
        }

        /// <summary>
        /// Re-enables the page options but does not restore the checks cleared by
        /// cbRenders_Checked.
        /// </summary>
        private void cbRenders_UnChecked(object sender, RoutedEventArgs e)
        {
            cbTitlePage.IsEnabled = true;
            cbPEMCoverPage.IsEnabled = true;
            cbClientLetter.IsEnabled = true;
            cbDesignSummaryDocument.IsEnabled = true;
            cbBOM.IsEnabled = true;
            cbTopView.IsEnabled = true;
            cbTopViewSite.IsEnabled = true;
            cbTopViewSite3D.IsEnabled = true;
            cb3DPrintedView.IsEnabled = true;
            cbElevationRenders.IsEnabled = true;
            cbPreview3DImages.IsEnabled = true;
            cbPosterFrontBackOnWhite.IsEnabled = true;
            cbCustom3DView.IsEnabled = true;
            cbTopViewFootings.IsEnabled = true;
            cbSitePlanFootings.IsEnabled = true;
        }

        /// <summary>
        /// Both poster handlers run the same steps. They recompute the 3D panels and the standby
        /// image from the current state of the other boxes.
        /// </summary>
        private void cbPosterFrontBackOnWhite_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cb3DPrintedView.IsChecked == false)
            {
                Views3DBox.Visibility = System.Windows.Visibility.Collapsed;
                Output3DOptions.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Unlike most handlers, this test also requires Elevation Renders to be unchecked
            // before showing the standby image.
            if ((!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                (!cbPEMCoverPage.IsChecked.GetValueOrDefault()) &&
                (!cbElevationRenders.IsChecked.GetValueOrDefault()) &&
                (!cbTopView.IsChecked.GetValueOrDefault()) &&
                (!cb3DPrintedView.IsChecked.GetValueOrDefault()) &&
                (!cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
            else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void cbPosterFrontBackOnWhite_Checked(object sender, RoutedEventArgs e)
        {
            if (cb3DPrintedView.IsChecked == false)
            {
                Views3DBox.Visibility = System.Windows.Visibility.Collapsed;
                Output3DOptions.Visibility = System.Windows.Visibility.Collapsed;
            }
            if ((!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                (!cbPEMCoverPage.IsChecked.GetValueOrDefault()) &&
                (!cbElevationRenders.IsChecked.GetValueOrDefault()) &&
                (!cbTopView.IsChecked.GetValueOrDefault()) &&
                (!cb3DPrintedView.IsChecked.GetValueOrDefault()) &&
                (!cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
            else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The output options are hidden only when neither 3D view option still needs them.
        /// </summary>
        private void cbElevationRenders_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((cbCustom3DView.IsChecked == false) &&
                (cb3DPrintedView.IsChecked == false))
            {
                Output3DOptions.Visibility = System.Windows.Visibility.Collapsed;
            }
            if ((!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                (!cbPEMCoverPage.IsChecked.GetValueOrDefault()) &&
                (!cbTopView.IsChecked.GetValueOrDefault()) &&
                (!cb3DPrintedView.IsChecked.GetValueOrDefault()) &&
                (!cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
            else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void cbElevationRenders_Checked(object sender, RoutedEventArgs e)
        {
            if (cbElevationRenders.IsChecked == false)
            {
                Views3DBox.Visibility = System.Windows.Visibility.Collapsed;
                Output3DOptions.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Elevation Renders is not among the options tested here, so checking it alone leaves
            // the standby image visible.
            if ((!cbTitlePage.IsChecked.GetValueOrDefault()) &&
                (!cbPEMCoverPage.IsChecked.GetValueOrDefault()) &&
                (!cbTopView.IsChecked.GetValueOrDefault()) &&
                (!cb3DPrintedView.IsChecked.GetValueOrDefault()) &&
                (!cbCustom3DView.IsChecked.GetValueOrDefault())) StandbyImage.Visibility = System.Windows.Visibility.Visible;
            else StandbyImage.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Adds the shared TreeViewItems from MasterTreeViewItems to the tree, expanded, and sets
        /// each child checkbox from Selected3DViews. For example, key "Structure 1" with child "SW
        /// View" is checked when "Structure 1 - SW View" is in the list. The key here comes from
        /// the dictionary key, while btnNext_Click uses the item header, so the two must match
        /// after trimming.
        /// </summary>
        private void Build3DViewsTree()
        {
            this.tv3DViews.Items.Clear();

            foreach (KeyValuePair<string, TreeViewItem> item in ProjectOutput.Instance.MasterTreeViewItems)
            {
                item.Value.IsExpanded = true;
                this.tv3DViews.Items.Add(item.Value);

                // Every child of a master item must be a CheckBox, because the foreach casts each
                // one.
                foreach (CheckBox cb in item.Value.Items)
                {
                    string val = String.Format("{0} - {1}", item.Key.ToString().Trim(), cb.Content.ToString().Trim());
                    if (ProjectOutput.Instance.Selected3DViews.Contains(val)) cb.IsChecked = true;
                    else cb.IsChecked = false;
                }

                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Builds one checkbox per master item, labelled with the item header. If SelectedTopViews
        /// is empty, every box is checked. For example, with three structures and an empty list all
        /// three are checked, while a list holding only "A" checks just A.
        /// </summary>
        private void BuildTopViewsListView()
        {
            tvTopViews.Items.Clear();
            foreach (KeyValuePair<string, TreeViewItem> item in ProjectOutput.Instance.MasterTreeViewItems)
            {
                TreeViewItem tvi = item.Value;
                ListViewItem lvi = new ListViewItem() { Content = new CheckBox() { Content = tvi.Header, IsChecked = (ProjectOutput.Instance.SelectedTopViews.Count == 0 || ProjectOutput.Instance.SelectedTopViews.Contains(tvi.Header.ToString()))} };
                tvTopViews.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Same as BuildTopViewsListView but driven by SelectedCoverTopViews. An empty list again
        /// checks every box.
        /// </summary>
        private void BuildCoverPageTopViewsListView()
        {
            tvCoverPageTopViews.Items.Clear();
            foreach (KeyValuePair<string, TreeViewItem> item in ProjectOutput.Instance.MasterTreeViewItems)
            {
                TreeViewItem tvi = item.Value;
                ListViewItem lvi = new ListViewItem() { Content = new CheckBox() { Content = tvi.Header, IsChecked = (ProjectOutput.Instance.SelectedCoverTopViews.Count == 0 || ProjectOutput.Instance.SelectedCoverTopViews.Contains(tvi.Header.ToString())) } };
                tvCoverPageTopViews.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Applies a preset to the children tagged "Structure" in every master item. Index 0 keeps
        /// SW only, 1 keeps SW and NE, 2 keeps SW, SE, NW and NE, 3 keeps all and 4 keeps none.
        /// Names are compared case-insensitively. Any other index changes nothing.
        /// </summary>
        private void StructureSelectCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dict = ProjectOutput.Instance.MasterTreeViewItems;
            // These lists are not reset per master item. Boxes from earlier items are applied
            // again on later passes, and the Contains checks keep Selected3DViews free of
            // duplicates.
            List<CheckBox> cbUnChecked = new List<CheckBox>();
            List<CheckBox> cbChecked = new List<CheckBox>();

            foreach (KeyValuePair<string, TreeViewItem> item in dict)
            {
                if (item.Value.Items.Count > 0)
                {
                    foreach (var subItem in item.Value.Items)
                    {
                        if (subItem is CheckBox && (subItem as CheckBox).Tag != null && (subItem as CheckBox).Tag.ToString() == "Structure")
                        {
                            if (this.StructureSelectCb.SelectedIndex == 0)
                            {
                                if ((subItem as CheckBox).Content.ToString().ToUpper() == "SW VIEW")
                                    cbChecked.Add(subItem as CheckBox);
                                else
                                    cbUnChecked.Add(subItem as CheckBox);
                            }
                            else if (this.StructureSelectCb.SelectedIndex == 1)
                            {
                                if ((subItem as CheckBox).Content.ToString().ToUpper() == "SW VIEW" ||
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "NE VIEW")
                                    cbChecked.Add(subItem as CheckBox);
                                else
                                    cbUnChecked.Add(subItem as CheckBox);
                            }
                            else if (this.StructureSelectCb.SelectedIndex == 2)
                            {
                                if ((subItem as CheckBox).Content.ToString().ToUpper() == "SW VIEW" ||
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "SE VIEW" || 
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "NW VIEW" ||
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "NE VIEW")
                                    cbChecked.Add(subItem as CheckBox);
                                else
                                    cbUnChecked.Add(subItem as CheckBox);
                            }
                            else if (this.StructureSelectCb.SelectedIndex == 3)
                            {
                                cbChecked.Add(subItem as CheckBox);
                            }
                            else if (this.StructureSelectCb.SelectedIndex == 4)
                            {
                                cbUnChecked.Add(subItem as CheckBox);
                            }
                        }
                    }

                    foreach (CheckBox cb in cbUnChecked)
                    {
                        cb.IsChecked = false;
                        // Only boxes whose logical parent is a TreeViewItem can build the "header
                        // - content" key. Other boxes change their check without touching
                        // Selected3DViews.
                        if (cb.Parent is TreeViewItem)
                        {
                            string header = (cb.Parent as TreeViewItem).Header.ToString().Trim();
                            string content = cb.Content.ToString().Trim();
                            string value = String.Format("{0} - {1}", header, content);
                            if (ProjectOutput.Instance.Selected3DViews.Contains(value))
                                ProjectOutput.Instance.Selected3DViews.Remove(value);
                        }
                    }
                    foreach (CheckBox cb in cbChecked)
                    {
                        cb.IsChecked = true;
                        if (cb.Parent is TreeViewItem)
                        {
                            string header = (cb.Parent as TreeViewItem).Header.ToString().Trim();
                            string content = cb.Content.ToString().Trim();
                            string value = String.Format("{0} - {1}", header, content);
                            if (!ProjectOutput.Instance.Selected3DViews.Contains(value))
                                ProjectOutput.Instance.Selected3DViews.Add(value);
                        }
                    }
                    this.UpdateLayout();
                }
            }

            // The tree is refreshed from Selected3DViews. The two list views are rebuilt with the
            // user's current checks kept rather than reset to the saved selections.
            Build3DViewsTree();
            RebuildKeepingChecks(tvTopViews, BuildTopViewsListView);
            RebuildKeepingChecks(tvCoverPageTopViews, BuildCoverPageTopViewsListView);
        }

        /// <summary>
        /// Same presets as StructureSelectCb_SelectionChanged, applied to children with no Tag,
        /// which are the non-structure views.
        /// </summary>
        private void OtherSelectCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dict = ProjectOutput.Instance.MasterTreeViewItems;
            List<CheckBox> cbUnChecked = new List<CheckBox>();
            List<CheckBox> cbChecked = new List<CheckBox>();

            foreach (KeyValuePair<string, TreeViewItem> item in dict)
            {
                if (item.Value.Items.Count > 0)
                {
                    foreach (var subItem in item.Value.Items)
                    {
                        if (subItem is CheckBox && (subItem as CheckBox).Tag == null)
                        {
                            if (this.OtherSelectCb.SelectedIndex == 0)
                            {
                                if ((subItem as CheckBox).Content.ToString().ToUpper() == "SW VIEW")
                                    cbChecked.Add(subItem as CheckBox);
                                else
                                    cbUnChecked.Add(subItem as CheckBox);
                            }
                            else if (this.OtherSelectCb.SelectedIndex == 1)
                            {
                                if ((subItem as CheckBox).Content.ToString().ToUpper() == "SW VIEW" ||
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "NE VIEW")
                                    cbChecked.Add(subItem as CheckBox);
                                else
                                    cbUnChecked.Add(subItem as CheckBox);
                            }
                            else if (this.OtherSelectCb.SelectedIndex == 2)
                            {
                                if ((subItem as CheckBox).Content.ToString().ToUpper() == "SW VIEW" ||
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "SE VIEW" || 
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "NW VIEW" ||
                                    (subItem as CheckBox).Content.ToString().ToUpper() == "NE VIEW")
                                    cbChecked.Add(subItem as CheckBox);
                                else
                                    cbUnChecked.Add(subItem as CheckBox);
                            }
                            else if (this.OtherSelectCb.SelectedIndex == 3)
                            {
                                cbChecked.Add(subItem as CheckBox);
                            }
                            else if (this.OtherSelectCb.SelectedIndex == 4)
                            {
                                cbUnChecked.Add(subItem as CheckBox);
                            }
                        }
                    }

                    foreach (CheckBox cb in cbUnChecked)
                    {
                        cb.IsChecked = false;
                        if (cb.Parent is TreeViewItem)
                        {
                            string header = (cb.Parent as TreeViewItem).Header.ToString().Trim();
                            string content = cb.Content.ToString().Trim();
                            string value = String.Format("{0} - {1}", header, content);
                            if (ProjectOutput.Instance.Selected3DViews.Contains(value))
                                ProjectOutput.Instance.Selected3DViews.Remove(value);
                        }
                    }
                    foreach (CheckBox cb in cbChecked)
                    {
                        cb.IsChecked = true;
                        if (cb.Parent is TreeViewItem)
                        {
                            string header = (cb.Parent as TreeViewItem).Header.ToString().Trim();
                            string content = cb.Content.ToString().Trim();
                            string value = String.Format("{0} - {1}", header, content);
                            if (!ProjectOutput.Instance.Selected3DViews.Contains(value))
                                ProjectOutput.Instance.Selected3DViews.Add(value);
                        }
                    }
                }
            }

            Build3DViewsTree();
            RebuildKeepingChecks(tvTopViews, BuildTopViewsListView);
            RebuildKeepingChecks(tvCoverPageTopViews, BuildCoverPageTopViewsListView);
        }

        /// <summary>
        /// Records each list checkbox's state by its label, runs the rebuild, then puts the
        /// recorded states back. Labels new to the rebuilt list keep the rebuild's default. For
        /// example, "Tower" unchecked before a rebuild that checks everything is unchecked again
        /// afterwards. With duplicate labels, the last state recorded wins.
        /// </summary>
        private void RebuildKeepingChecks(ItemsControl list, Action rebuild)
        {
            Dictionary<string, bool?> states = new Dictionary<string, bool?>();
            foreach (var item in list.Items)
            {
                CheckBox cb = (item is ListViewItem) ? (item as ListViewItem).Content as CheckBox : null;
                if (cb != null && cb.Content != null) states[cb.Content.ToString()] = cb.IsChecked;
            }
            rebuild();
            foreach (var item in list.Items)
            {
                CheckBox cb = (item is ListViewItem) ? (item as ListViewItem).Content as CheckBox : null;
                bool? state;
                if (cb != null && cb.Content != null && states.TryGetValue(cb.Content.ToString(), out state)) cb.IsChecked = state;
            }
        }

        /// <summary>
        /// Acts only when the list has items and the top view or footing option is checked. Every
        /// item must be a ListViewItem, as BuildTopViewsListView creates them.
        /// </summary>
        private void SelectAllTopViewsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.tvTopViews != null && this.tvTopViews.Items.Count > 0 & ((cbTopView.IsChecked.GetValueOrDefault()) || (cbTopViewFootings.IsChecked.GetValueOrDefault())))
            {
                foreach (var item in tvTopViews.Items)
                {
                    CheckBox cb = (item as ListViewItem).Content as CheckBox;
                    if (cb != null)
                    {
                        cb = (item as ListViewItem).Content as CheckBox;
                        cb.IsChecked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Same guard as SelectAllTopViewsBtn_Click, but unchecks every box.
        /// </summary>
        private void UnSelectAllTopViewsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.tvTopViews != null && this.tvTopViews.Items.Count > 0 & ((cbTopView.IsChecked.GetValueOrDefault()) || (cbTopViewFootings.IsChecked.GetValueOrDefault())))
            {
                foreach (var item in tvTopViews.Items)
                {
                    CheckBox cb = (item as ListViewItem).Content as CheckBox;
                    if (cb != null)
                    {
                        cb = (item as ListViewItem).Content as CheckBox;
                        cb.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the cover-page list has items and the cover page option is checked.
        /// </summary>
        private void SelectAllCoverPageTopViewsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.tvCoverPageTopViews != null && this.tvCoverPageTopViews.Items.Count > 0 & (cbPEMCoverPage.IsChecked.GetValueOrDefault()))
            {
                foreach (var item in tvCoverPageTopViews.Items)
                {
                    CheckBox cb = (item as ListViewItem).Content as CheckBox;
                    if (cb != null)
                    {
                        cb = (item as ListViewItem).Content as CheckBox;
                        cb.IsChecked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Same guard as SelectAllCoverPageTopViewsBtn_Click, but unchecks every box.
        /// </summary>
        private void UnSelectAllCoverPageTopViewsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.tvCoverPageTopViews != null && this.tvCoverPageTopViews.Items.Count > 0 & (cbPEMCoverPage.IsChecked.GetValueOrDefault()))
            {
                foreach (var item in tvCoverPageTopViews.Items)
                {
                    CheckBox cb = (item as ListViewItem).Content as CheckBox;
                    if (cb != null)
                    {
                        cb = (item as ListViewItem).Content as CheckBox;
                        cb.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the override info line for the override chooser. Does nothing if the chooser is
        /// already open.
        /// </summary>
        private void SetPaperSizeForAllTopViewsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.TopViewPaperSizeOverrideStack.Visibility == System.Windows.Visibility.Collapsed)
            {
                this.TopViewPaperSizeInfoStack.Visibility = System.Windows.Visibility.Collapsed;
                this.TopViewPaperSizeOverrideStack.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Uses the selected item's display text for the prompt and its Tag as the stored value, so
        /// a selection must exist. Answering No changes nothing and leaves the chooser open. A
        /// non-empty tag "X" with text "Y" is shown as "X [Y]", and an empty tag hides the info
        /// line, which means no override.
        /// </summary>
        private void ApplyTopViewPaperSizeOverrideBtn_Click(object sender, RoutedEventArgs e)
        {
            string paperSizeOverride = (this.TopViewPaperSizeOverrideCb.Items[this.TopViewPaperSizeOverrideCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            MessageBoxResult result = MessageBox.Show(String.Format("Change the paper size for all Top View to {0}?", paperSizeOverride), "Change Papersize for All Top Views", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
            {
                string tag = (this.TopViewPaperSizeOverrideCb.Items[this.TopViewPaperSizeOverrideCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                this.TopViewPaperSizeOverride = (tag == null) ? string.Empty : tag;
                PDU.Instance.TopViewPaperSizeOverride = tag;
                this.TopViewPaperSizeOverrideStack.Visibility = System.Windows.Visibility.Collapsed;
                if (tag != null && tag != string.Empty)
                {
                    this.TopViewPaperSizeInfoStack.Visibility = System.Windows.Visibility.Visible;
                    this.TopViewPaperSizeTb2.Text = String.Format("{0} [{1}]", tag, paperSizeOverride);
                }
                else
                {
                    this.TopViewPaperSizeInfoStack.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The cast truncates, so a slider value of 2.7 is stored as 2. The tooltip and text box
        /// show the stored integer.
        /// </summary>
        private void RenderQualitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            PrintedViews3DInformation.Instance.RenderQuality = (int)e.NewValue;
            string quality = String.Format("{0}", PrintedViews3DInformation.Instance.RenderQuality);
            this.RenderQualitySlider.ToolTip = quality;
            this.RenderQualityTb.Text = quality;
        }

        /// <summary>
        /// Stores the item's Tag rather than its text. The constructor's switch expects the tags
        /// "Letter", "Legal", "Ledger" and "Arch D".
        /// </summary>
        private void PaperSizeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PrintedViews3DInformation.Instance.PaperSize = (PaperSizeCb.Items[PaperSizeCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
        }

        /// <summary>
        /// Output is created only if at least one page option is checked; Preview 3D Images does
        /// not count. Otherwise Generate Renders Only takes the renders-only path. With neither,
        /// the click does nothing and the dialog stays open.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (cbTitlePage.IsChecked.GetValueOrDefault() ||
                cbClientLetter.IsChecked.GetValueOrDefault() ||
                cbDesignSummaryDocument.IsChecked.GetValueOrDefault() ||
                cbBOM.IsChecked.GetValueOrDefault() ||
                cbTopView.IsChecked.GetValueOrDefault() ||
                cbTopViewSite.IsChecked.GetValueOrDefault() ||
                cbTopViewSite3D.IsChecked.GetValueOrDefault() ||
                cb3DPrintedView.IsChecked.GetValueOrDefault() ||
                cbElevationRenders.IsChecked.GetValueOrDefault() ||
                cbPosterFrontBackOnWhite.IsChecked.GetValueOrDefault() ||
                cbCustom3DView.IsChecked.GetValueOrDefault() ||
                cbTopViewFootings.IsChecked.GetValueOrDefault() ||
                cbSitePlanFootings.IsChecked.GetValueOrDefault() ||
                cbPEMCoverPage.IsChecked.GetValueOrDefault())
            {
                // The missing 3D site image only produces a warning. Output still goes ahead.
                if(cbTopViewSite3D.IsChecked.GetValueOrDefault())
                {
                    if (TopViewSiteInformation.Instance.SitePlanImage3D == null)
                    {
                        MessageBox.Show(String.Format("A Site Plan 3D image has not been saved. Please be sure\n" +
                            "to switch to Site Plan 3D mode and save the 3D image before\n" +
                            "creating your output."), "Site Plan 3D Image Not Saved", MessageBoxButton.OK);
                    }
                }

                // Selected3DViews is rebuilt from the tree in the "header - content" form that
                // Build3DViewsTree reads back. Every child of each tree item must be a CheckBox.
                ProjectOutput.Instance.Selected3DViews.Clear();
                foreach (var item in tv3DViews.Items)
                {
                    foreach (var subItem in (item as TreeViewItem).Items)
                    {
                        if ((subItem as CheckBox).IsChecked.GetValueOrDefault())
                        {
                            string val = String.Format("{0} - {1}",
                                (item as TreeViewItem).Header.ToString().Trim(),
                                (subItem as CheckBox).Content.ToString().Trim());
                            ProjectOutput.Instance.Selected3DViews.Add(val);
                        }
                    }
                }

                // Only checked labels are stored. If the user unchecks every top view, the list
                // ends up empty, which the next BuildTopViewsListView shows as all checked.
                ProjectOutput.Instance.SelectedTopViews.Clear();
                foreach (var item in tvTopViews.Items)
                {
                    CheckBox cb = (item as ListViewItem).Content as CheckBox;
                    if (cb != null && cb.IsChecked.GetValueOrDefault())
                    {
                        cb = (item as ListViewItem).Content as CheckBox;
                        string val = String.Format("{0}", cb.Content);
                        ProjectOutput.Instance.SelectedTopViews.Add(val);
                    }
                }

                // Same capture for the cover-page list into SelectedCoverTopViews, with the same
                // empty-means-all reading on the next build.
                ProjectOutput.Instance.SelectedCoverTopViews.Clear();
                foreach (var item in tvCoverPageTopViews.Items)
                {
                    CheckBox cb = (item as ListViewItem).Content as CheckBox;
                    if (cb != null && cb.IsChecked.GetValueOrDefault())
                    {
                        cb = (item as ListViewItem).Content as CheckBox;
                        string val = String.Format("{0}", cb.Content);
                        ProjectOutput.Instance.SelectedCoverTopViews.Add(val);
                    }
                }

                // Preview 3D Images is not bound, so its value reaches ProjectOutput only here.
                if (cbPreview3DImages.IsChecked.GetValueOrDefault()) ProjectOutput.Instance.PreviewView3D = true;
                else ProjectOutput.Instance.PreviewView3D = false;

                // Each queued reset is confirmed separately, in the order site plan, top views,
                // footing plans. Answering No keeps the data but leaves the matching Reset
                // property true.
                if (_ResetSitePlan)
                {
                    MessageBoxResult result = MessageBox.Show("Are you sure you want to reset the Site Plan?", "Reset Site Plan", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Counts, components and the KCD output information are all dropped, and
                        // ClearSitePlan tells the caller the reset happened.
                        TopViewSiteInformation.Instance.ClearCounts();
                        TopViewSiteInformation.Instance.TopViewSiteComponents.Clear();
                        TopViewSiteInformation.Instance.OutputKCDInformation = null;
                        ClearSitePlan = true;
                    }
                }

                if (_ResetTopView)
                {
                    MessageBoxResult result = MessageBox.Show("Are you sure you want to reset all Topviews?", "Reset Topviews", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (result == MessageBoxResult.Yes)
                    {
                        TopViewStructures.Instance.ClearXElements();
                        ClearTopView = true;
                    }
                }
                if (_ResetFootingPlans)
                {
                    MessageBoxResult result = MessageBox.Show("Are you sure you want to reset all Footing Plans?", "Reset Footing Plans", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (result == MessageBoxResult.Yes)
                    {
                        // No Clear flag is set for footing plans, so the caller cannot tell from
                        // this window whether this reset was confirmed.
                        TopViewFootingStructures.Instance.ClearXElements();
                    }
                }

                _createOutput = true;
                // Setting DialogResult on a window shown with ShowDialog ends the dialog and makes
                // ShowDialog return true.
                DialogResult = true;
                Close();
            }
            else if (cbGenerateRenders.IsChecked.GetValueOrDefault())
            {
                // CreateOutput stays false here, so the caller tells this outcome from the full
                // output by CreateRenders.
                _createRendersOnly = true;
                _createThumbnailsOnly = false;
                _createOutput = false;
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Leaves all flags as they were, but bound checkbox changes have already reached
        /// ProjectOutput before Cancel is pressed.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _createOutput = false;
            DialogResult = false;
            Close();
        }
    }
}
