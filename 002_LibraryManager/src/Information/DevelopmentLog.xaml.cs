/*
 * Shows release notes in a read-only text box and reads the selected text aloud through a speech
 * synthesizer. The constructor joins the WhatsNew entries into one string, adds the box and
 * selects WHATSNEW. The Play, Pause and Stop handlers share the synthesizer field and the Paused
 * flag. Stopping disposes the synthesizer and creates a new one, so anything that speaks must read
 * the field after a stop.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LibraryManager.Utilities;

namespace LibraryManager.Information
{
    /// <summary>
    /// Interaction logic for DevelopmentLog.xaml
    /// </summary>
    public partial class DevelopmentLog : Window
    {
        #region Private Variables
        /// <summary>
        /// StopVoice replaces this with a new instance, so it must be read again after any stop.
        /// </summary>
        private System.Speech.Synthesis.SpeechSynthesizer _Voice;

        /// <summary>
        /// Picks which text Play speaks; values other than ABOUT and WHATSNEW make Play do nothing.
        /// </summary>
        private string _InformationSelection = string.Empty;

        /// <summary>
        /// True from a Pause click until the next Play or stop; it makes Play resume instead of
        /// restarting.
        /// </summary>
        private bool Paused = false;

         string _About = string.Format("Quavivan Operations is suite of management applications designed to allow " +
            "internal staff to manage PlayDesigner and PlayDesigner-based software. Assigned users can manage everything from " +
            "PlayDesigner pricing to incoming purchase requests. A complete functionality list as well as tutorials and " +
            "documentation will be provided closer to release. ");

        WhatsNew whatsnew = new WhatsNew();
        string _WhatsNew = string.Empty;
        #endregion
        /// <summary>
        /// Instantiates Development Log
        /// </summary>
        public DevelopmentLog()
        {
            InitializeComponent();

            GetWhatsNew();         

            // Built in code and filled with the joined notes; read-only so the log can be read but
            // not edited.
            TextBox InformationContent = new TextBox()
            {
                Name = "InformationContent",
                Text = _WhatsNew,
                Width = 715,
                Margin = new Thickness(3),
                Padding = new Thickness(3),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Top,
                BorderThickness = new Thickness(0),
                FontSize = 12,
                TextWrapping = TextWrapping.WrapWithOverflow,
                IsReadOnly = true

            };

            //Add default data to Information ContentStack
            InformationContentStack.Children.Add(InformationContent);

            // Must match a case label in PlayBtn_Click exactly, or Play speaks nothing.
            _InformationSelection = "WHATSNEW";

            _Voice = new System.Speech.Synthesis.SpeechSynthesizer();
        }

        private void GetWhatsNew()
        {
            // Reset first so a second call does not append the entries twice.
            _WhatsNew = string.Empty;

            // Entries are joined with no separator; each entry brings its own trailing line
            // breaks.
            foreach (string str in whatsnew.WhatsNewLog)
            {
                _WhatsNew += str;
            }
        }
        #region Events
        /// <summary>
        /// Also re-enables the button. Play passes (1, true, true), which first runs StopVoice.
        /// StopVoice calls back with (0.4, false, false) to dim and disable the button. The outer
        /// call then sets opacity 1 and hit testing on, leaving it gray but clickable. StopVoice's
        /// call must pass stop as false, or the two methods would recurse forever.
        /// </summary>
        private void SetPauseButtonToGray(double opacity, bool hitTestVisible, bool stop)
        {
            if (stop)
                StopVoice();

            //Set the Pause button color to "off" color
            PauseBtn.Background = Brushes.LightGray;
            PauseBtn.Opacity = opacity;
            PauseBtn.IsHitTestVisible = hitTestVisible;
        }

        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                //If we are pausing, just resume what was paused.
                if (Paused)
                {
                    // Cleared here, so the next Play restarts the text unless Pause is clicked
                    // again.
                    Paused = false;
                    PauseBtn.Background = Brushes.LightGray;
                    _Voice.Resume();
                }
                else
                {
                    if (sender is Button)
                    {
                        //Check for what is selected.
                        if (_InformationSelection != string.Empty)
                        {
                            switch (_InformationSelection)
                            {
                                case "ABOUT":
                                    // Stops earlier speech and replaces _Voice first, so
                                    // Speech.Read below gets the new synthesizer.
                                    SetPauseButtonToGray(1, true, true);

                                    Speech.Read(_About, _Voice, 1);
                                    break;

                                case "WHATSNEW":
                                    SetPauseButtonToGray(1, true, true);

                                    Speech.Read(_WhatsNew, _Voice, 1);
                                    break;                            

                            }//End Switch                   

                        }
                    }
                }
            }
            catch
            {
            }
        }//End Method

        /// <summary>
        /// This method stops the speech synthesizer, and re-initializes it to clear it.
        /// </summary>
        private void StopVoice()
        {

            try
            {
                // Queued speech is cancelled before Dispose. A fresh instance is then created so
                // later Play and Pause calls have a synthesizer to use.
                _Voice.SpeakAsyncCancelAll();
                _Voice.Dispose();

                _Voice = new System.Speech.Synthesis.SpeechSynthesizer();

                Paused = false;

                SetPauseButtonToGray(0.4, false, false);

            }
            catch
            {
            }
        }//End Method

        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
                StopVoice();
        }

        private void PauseBtn_Click(object sender, RoutedEventArgs e)
        {
            _Voice.Pause();
            Paused = true;
            // Orange marks the paused state; Play sets it back to gray when resuming.
            PauseBtn.Background = Brushes.Orange;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Information_Click(object sender, RoutedEventArgs e)
        {

        }

        private void SubmitBugReportBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
