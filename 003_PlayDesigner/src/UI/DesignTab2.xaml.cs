using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PlayDesigner.MathHelp;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Renci.SshNet;
using Ionic.Zip;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;
using HelixToolkit.Wpf;
using PlayDesigner.TextProcessor;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem
    {
        private void MoveIncrement_Click(object sender, RoutedEventArgs e)
        {
            MoveIncrementMethod();
        }

        private void LayerManagerMethod()
        {
            var _jsonRemoteService = new Designer.RemoteService(PlayDesigner.MainWindow.ApplicationSettings.RemoteServiceAPI);
            var idle = new Designer.LayerManagement.IdleLayer();
            var worker = new Designer.LayerManagement.WorkerLayer(_jsonRemoteService);
            var lm = new Designer.LayerManagement.LayerManagerForm(design, this, worker, idle);

            // The Help button is shown only when the design contains at least one Underlay part.
            var rectangles = design.design.GetParts().Where(p => p.mainName is "Underlay");
            bool hasRectangles = rectangles.Count() > 0;

            lm.btnHelp.Visibility = hasRectangles ? Visibility.Visible : Visibility.Collapsed;
            lm.btnInspect.Visibility = Visibility.Visible;
            lm.btnSuggestChanges.Visibility = Visibility.Collapsed;


            lm.Show();
        }

        /// <summary>
        /// Determines whether to privately run the FADE dll or retrieve the execution from a remote server
        /// </summary>
        /// <param name="show">Determines whether to import the local FADE dll or make a remote api call</param>
        public System.Threading.Tasks.Task StartAIRequest(bool show)
        {
            return StartAIRequest(show, false); // Confirms non-quick FADE
        }

        /// <summary>
        /// Determines whether to privately run the FADE dll or retrieve the execution from a remote server
        /// </summary>
        /// <param name="show">Determines whether to import the local FADE dll or make a remote api call</param>
        /// <param name="quickFADE">whether or not to quick FADE and continue to place components on the user's current plane</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Tech Debt")]
        public async System.Threading.Tasks.Task StartAIRequest(bool show = false, bool quickFADE = false)
        {
            LoadingIndicator.IsIndeterminate = true;
            LoadingIndicator.Visibility = Visibility.Visible;

            if (show)
            {
                // An empty or hidden budget means a budget of 0; text that is not a number throws
                // a FormatException here.
                design.playDoc.TotalBudget = (this.BudgetFilterStack.Visibility == Visibility.Visible && BudgetFilterTb.Text != "") ? Convert.ToDouble(this.BudgetFilterTb.Text) : 0.0;
                design.design.RemoveAllComponents3D();

                List<ContentDesignerWorker.Source> sources = new();

                // StartAI runs on a pool thread, so anything touching the UI must go through
                // Dispatcher.Invoke as the calls below do.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    // this requires access as the functions will not run on the UI thread
                    Dispatcher.Invoke((Action)(() => { PlayDesignerUserControl.control.TimerStart(); }));

                    string retString = "";
                    retString = StartAI();

                    // These need to await on UI thread
                    Dispatcher.Invoke((Action)(() => { ContentDesignerCheckErrors(); RedrawAll(); UpdatePanel(); PlayDesignerUserControl.control.TimerStop(); }));
                });
            }
            else
            {
                PlaygroundHelpers.LogGeneralMessage("ContentDesigner", "Starting AI on UI");
                var config = PlayDesigner.MainWindow.ApplicationSettings.FADEConnection;
                contentDesigner = new ContentDesignerUI(config.FADEClientId, config.FADEClientSecret, config.FADEVendorId, config.FADEVendorSecret);

                this.contentDesigner.UpdateKnowledge(defaultLibrary.partTypeDict);
                design.design.RemoveAllComponents3D();
                design.playDoc.TotalBudget = (this.BudgetFilterStack.Visibility == Visibility.Visible && BudgetFilterTb.Text != "") ? Convert.ToDouble(this.BudgetFilterTb.Text) : 0.0;

                if (design.playDoc.AIEngine.EngineOn)
                {
                    var totalBudget = (this.BudgetFilterStack.Visibility == Visibility.Visible && this.BudgetFilterTb.Text != "") ? Convert.ToDouble(this.BudgetFilterTb.Text) : 0.0;

                    // The AI call runs off the UI thread, and the await resumes on the UI thread
                    // so DrawLine can touch controls.
                    var lines = await Task.Run(() => contentDesigner.InvokePlayAI(totalBudget, quickFADE));

                    DrawLine(lines, quickFADE);
                }
                else
                {
                    PlaygroundHelpers.LogGeneralMessage("ContentDesigner", "Did not invoke due to the AI being off.");
                }

                this.ContentDesignerCheckErrors();
                this.RedrawAll();
                this.UpdatePanel();
            }

            LoadingIndicator.Visibility = Visibility.Hidden;
            LoadingIndicator.IsIndeterminate = false;

            this.RedrawCursor();
        }
    }
}
