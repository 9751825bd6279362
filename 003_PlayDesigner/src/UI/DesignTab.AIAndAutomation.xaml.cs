/*
 * Drives an assistant panel, a knowledge text box and the automatic placement of play equipment on
 * deck designs. A status probe with retries sets a label, and a query is sent only while that
 * label reads running; the text goes to the local service as JSON and the reply is shown. The
 * knowledge box is loaded from and saved to one fixed file, and the save asks before it
 * overwrites. Automation gathers the open mate points on the decks and shows the AutomationGUI
 * dialog. It turns the dialog's choices into a category-keyed dictionary of component data for the
 * drop methods, which place items through DesignTabFunctions.MateComponent and rebuild the ground
 * plane in 3D mode. A mate point button opens a selection window beside its point and removes
 * itself once a choice is made.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Xml.XPath;
using HelixToolkit.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Automation;
using PlayDesigner.UI.Forms;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// api testing
        /// </summary>
        private async void CheckApiStatusAsync()
        {
            // Waits for the whole retry cycle in IsApiRunningAsync. When the service is down, the
            // label changes only after one 5000 ms pause between the two attempts. Request
            // failures are caught there and come back as false, so this await only ever sees a
            // result.
            var isRunning = await IsApiRunningAsync();

            // Update UI on main thread
            this.Dispatcher.Invoke(() =>
            {
                // SubmitQueryBtn_Click compares against this exact text, so changing the wording
                // here stops queries from being sent.
                ApiStatusText.Text = isRunning ? "API Running" : "API Stopped";
                ApiStatusText.Foreground = isRunning ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
            });
        }

        /// <summary>
        /// api testing
        /// </summary>
        /// <returns></returns>
        private async Task<bool> IsApiRunningAsync()
        {
            // With 2 attempts and a 5000 ms pause, a down service is reported like this: attempt 1
            // fails, the loop waits 5 s, attempt 2 fails and returns false. There is no pause
            // after the last attempt.
            int maxRetries = 2;       // Adjust based on your needs
            int delayBetweenRetries = 5000; // Delay between retries (in ms)
            // Gates the modal debug popups; while false, failures are silent and only the retry
            // and the result remain.
            bool ShowMessages = false;
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    // A new request message is built on every attempt because HttpClient will not
                    // send the same HttpRequestMessage twice. This call uses the shared httpClient
                    // field, unlike the query call, which creates its own client.
                    var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost:5000/status");
                    // ResponseHeadersRead lets the await finish as soon as the headers arrive;
                    // only the status code is checked and the body is never read.
                    var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

                    // A non-success status code is handled the same way as a network failure: it
                    // is retried, and on the last attempt it returns false.
                    if (!response.IsSuccessStatusCode)
                    {
                        if(ShowMessages)
                            MessageBox.Show($"Attempt {attempt}: Status check returned {response.StatusCode}", "Debug");

                        // Retry if the status isn't successful
                        if (attempt == maxRetries) return false;
                        await Task.Delay(delayBetweenRetries);
                        continue;
                    }

                    // Any success status counts as running, whatever the body says.
                    return true; // API is running

                }
                catch (HttpRequestException ex)
                {
                    if(ShowMessages)
                        MessageBox.Show($"Attempt {attempt} failed: {ex.Message}", "Debug");

                    // Retry on failure
                    if (attempt == maxRetries) return false;
                    await Task.Delay(delayBetweenRetries);
                }
                catch (Exception ex)
                {
                    // Catches everything else, such as a timeout surfacing as a cancellation, and
                    // treats it like a failed request: retry, or return false on the last attempt.
                    if (ShowMessages)
                        MessageBox.Show($"Unexpected error in attempt {attempt}: {ex.Message}", "Debug");

                    if (attempt == maxRetries) return false;
                    await Task.Delay(delayBetweenRetries);
                }
            }

            // Reached only when maxRetries is below 1. Otherwise each attempt either returns true
            // or, on the last attempt, returns false inside the loop.
            return false; // All attempts failed
        }

        /// <summary>
        /// api testing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SubmitQueryBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sending depends on the label that CheckApiStatusAsync writes, so nothing is sent
            // until a status check has reported the service running.
            if (ApiStatusText.Text == "API Running")
            {
                string query = QueryBox.Text;
                // A blank or whitespace-only query returns before the loading indicator is shown,
                // so the indicator never gets stuck visible.
                if (string.IsNullOrWhiteSpace(query)) return;

                // Shown before the await and hidden in the finally block, so it clears on success
                // and on any exception.
                LoadingIndicator.Visibility = Visibility.Visible;
                try
                {
                    // The query call turns its own failures into returned strings starting with
                    // "Error:" or "Exception:". Those land in ResponseBox like a normal answer and
                    // also clear QueryBox; the catch below only handles exceptions that escape it.
                    string response = await SendQueryToMistral(query);
                    Debug.WriteLine("Raw Response:\n" + response);

                    // Format with timestamp
                    string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    string historyEntry = $"[{timestamp}] Query: {query}\nResponse: {response}\n---------------------------------------\n";

                    // Update UI with latest response
                    ResponseBox.Text = response;
                    // Clear query box for new input
                    QueryBox.Text = string.Empty;
                }
                catch (Exception ex)
                {
                    string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    string errorEntry = $"[{timestamp}] Query: {query}\nError: {ex.Message}\n---------------------------------------\n";
                    // On this path QueryBox keeps its text, so the user can resubmit the same
                    // query.
                    ResponseBox.Text = "Error: " + ex.Message;
                }
                finally
                {
                    // Hidden, not Collapsed, so the indicator keeps its layout space and the panel
                    // does not shift when it toggles.
                    LoadingIndicator.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// read text file and return contents as a string
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string readTextFile(string filePath)
        {
            // Builds the text line by line with "\n" after each line. CRLF endings become LF and a
            // trailing newline is always added: a file holding "a\r\nb" gives "a\nb\n", and an
            // empty file gives an empty string.
            string txt = string.Empty;
            // ReadAllLines throws if the file is missing; PopulateKnowBox and
            // ReadKnowledgeBtn_Click check for the file first.
            string[] lines = System.IO.File.ReadAllLines(filePath);
            foreach (string line in lines)
                txt += line + "\n";

            return txt;
        }

        /// <summary>
        /// loads the knowledge file (hard-coded directory right now!)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadKnowledgeBtn_Click(object sender, RoutedEventArgs e)
        {
            // A missing file leaves KnowBox unchanged, as in PopulateKnowBox.
            string filePath = @"d:\pcai\knowledge.txt";
            if (System.IO.File.Exists(filePath))
            {
                KnowBox.Text = readTextFile(filePath);
            }
        }

        /// <summary>
        /// save contents of knowledge box to file (hard-coded directory right now!)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveKnowledgeButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the default overwrite=true, so when the file exists the user is asked Yes/No
            // before the knowledge box contents replace it.
            string filepath = @"d:\pcai\knowledge.txt";
            SaveStringToFile(filepath, KnowBox.Text);
        }

        /// <summary>
        /// populate knowledge box with contents of file (hard-coded directory right now!)
        /// </summary>
        private void PopulateKnowBox()
        {
            // Same load as ReadKnowledgeBtn_Click; this method is also what the refresh button
            // calls.
            string filePath = @"d:\pcai\knowledge.txt";
            if(System.IO.File.Exists(filePath))
            {
                KnowBox.Text = readTextFile(filePath);
            }
        }

        /// <summary>
        /// refresh knowledge base
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshKnowledgeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Replaces any unsaved edits in KnowBox with the file contents whenever the file
            // exists.
            PopulateKnowBox();
        }

        /// <summary>
        /// save string to file
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="str"></param>
        /// <param name="overwrite"></param>
        public static void SaveStringToFile(string filepath, string str, bool overwrite = true)
        {
            // Three outcomes. If the file exists and overwrite is true, the user is asked, and No
            // returns without writing. If the file exists and overwrite is false, nothing is
            // written. If the file does not exist, it is created and written.
            if (System.IO.File.Exists(filepath))
            {
                if (overwrite)
                {
                    MessageBoxResult dr = MessageBox.Show("File " + filepath + " already exists. Overwrite?", "Confirm Overwrite", MessageBoxButton.YesNo);
                    if (dr == MessageBoxResult.No)
                    {
                        Console.WriteLine("Canceling overwrite.");
                        return;
                    }
                }
                else
                {
                    Console.WriteLine("Overwrite aborted.");
                    return;
                }
            }

            // write new string to file
            System.IO.File.WriteAllText(filepath, str);
            System.Console.WriteLine("String saved to file " + filepath);
        }

        /// <summary>
        /// api testing
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private async Task<string> SendQueryToMistral(string query)
        {
            try
            {
                // Each query creates its own HttpClient and disposes it when the using block ends.
                using (HttpClient client = new HttpClient())
                {
                    // Json.NET serializes the anonymous object to a body of the form {"query":
                    // "..."}.
                    var requestBody = new { query = query };
                    var content = new StringContent(JsonConvert.SerializeObject(requestBody), System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync("http://localhost:5000/ask", content);

                    // A failed status is not thrown. The response body is read as error text and
                    // returned as a string, which the click handler shows verbatim.
                    if (!response.IsSuccessStatusCode)
                    {
                        string error = await response.Content.ReadAsStringAsync();
                        Debug.WriteLine($"HTTP Error: {response.StatusCode} - {error}");
                        return $"Error: {response.StatusCode} - {error}";
                    }

                    string jsonResponse = await response.Content.ReadAsStringAsync();

                    // Expects a JSON object with a "response" member. Text that is not JSON makes
                    // DeserializeObject throw, and the catch returns "Exception: " plus the
                    // message.
                    dynamic responseObj = JsonConvert.DeserializeObject<dynamic>(jsonResponse);
                    string mistralResponse = responseObj.response;

                    return mistralResponse;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception in SendQueryToMistral: " + ex.Message);
                return "Exception: " + ex.Message;
            }
        }

        /// <summary>
        /// fill the query box with a test query
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestAIBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only fills the box; the user still has to press submit, which also needs the running
            // status.
            QueryBox.Text = "Write a C# function that sorts a list of strings";
        }

        /// <summary>
        /// run the command typed into the command box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RunCommandBtn_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text passes this check. It matches no command but is still cleared
            // below.
            if(CommandBox.Text != string.Empty)
            {
                // Matching ignores case and surrounding spaces, so " auto " runs automation. Any
                // other text does nothing except clear the box.
                switch (CommandBox.Text.Trim().ToUpper())
                {
                    case "AUTO":
                        // Reuses the command button's sender and args, so this runs the same flow
                        // as pressing the automation button.
                        AutomationBtn_Click(sender, e);
                        break;
                    default:
                        break;
                }
                CommandBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Initiate Automation process.  Ask for inputs, drop components.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutomationBtn_Click(object sender, RoutedEventArgs e)
        {
            // store Dictionary of Dictionaries of component data (deck details at int size)
            Dictionary<string, Dictionary<int, List<ComponentData>>> ComponentsDataDictionary = new Dictionary<string, Dictionary<int, List<ComponentData>>>();

            // Nothing happens when the panel has no decks. The dictionary maps a category name
            // such as "Climbers" to the component data the dialog selected for it.
            var decks = DesignPanel.FindAllDecksOnly();
            // this is a square deck design.  Automate other components to connect to mate points
            if (decks.Count() > 0)
            {
                // The first deck is the reference for everything below: the shared-mate test, the
                // coordinate space for translated mate points, and the component handed to the
                // drop methods.
                Component2D component2D = decks.First();
                var matePoints = 0;
                foreach (var component in decks)
                {
                    matePoints += component.MatePoints.Count;
                }

                Dictionary<Guid, Component2D> DecksParsed = new Dictionary<Guid, Component2D>();

                // see if the deck is touching other decks
                var componentsWithSharedMates = DesignPanel.GetComponentsThatShareMatesWith(new ComponentType(component2D), true);

                // Stays empty in the single-deck branch, which passes the deck's own mate points
                // instead; the shared branch rebuilds it from the deck evaluation.
                List<MatePoint> UnMatedPoints = new List<MatePoint>();

                // no other decks are shared
                if (componentsWithSharedMates.Count == 0)
                {
                    // run thru automatic drop popup
                    foreach (var item in component2D.MatePoints)
                        item.Parent = component2D;

                    // Every mate point of this deck was given the deck as Parent just above.
                    // AutomateComponentDrops relies on that when it reads mate.Parent.DesignHeight
                    // for each point. Because no neighbour covers any of them, all of the deck's
                    // mate points are offered.
                    var automationGUI = new AutomationGUI(this, component2D.MatePoints);
                    // ShowDialog is modal, so the switches and text boxes read below hold the
                    // user's final choices.
                    automationGUI.ShowDialog();
                    // Roof selections are recorded whether or not CanAutomate is true, because
                    // roofs are dropped either way.
                    if (automationGUI.RoofsPlasticSwitch.IsChecked == true)
                    {
                        // Roof categories are added even when CanAutomate is false, because the
                        // roof-only path below still needs them.
                        if(!ComponentsDataDictionary.ContainsKey("Roofs - Plastic"))
                            ComponentsDataDictionary.Add("Roofs - Plastic", automationGUI.SelectedRoofsPlastic);
                    }
                    if (automationGUI.RoofsMetalSwitch.IsChecked == true)
                    {
                        if (!ComponentsDataDictionary.ContainsKey("Roofs - Metal"))
                            ComponentsDataDictionary.Add("Roofs - Metal", automationGUI.SelectedRoofsMetal);
                    }
                    // All non-roof categories, and the full drop pass, depend on the dialog
                    // reporting that automation can go ahead.
                    if (automationGUI.CanAutomate)
                    {
                        if (automationGUI.TransferStationSwitch.IsChecked == true)
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Access Components"))
                                ComponentsDataDictionary.Add("Access Components", automationGUI.TransferStationDictionary);
                        }
                        // The quantity fields are compared as text. A blank box or "00" still adds
                        // the category here, but the drop pass parses those values to 0, so
                        // nothing of that kind is placed. For example, "" is not "0", so Climbers
                        // is added, but TryParse gives 0 climbers.
                        if (automationGUI.ClimbersEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Climbers"))
                                ComponentsDataDictionary.Add("Climbers", automationGUI.SelectedClimbers);
                        }
                        if (automationGUI.SlidesPlasticEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Slides - Plastic"))
                                ComponentsDataDictionary.Add("Slides - Plastic", automationGUI.SelectedSlidesPlastic);
                        }
                        if (automationGUI.SlidesMetalEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Slides - Metal"))
                                ComponentsDataDictionary.Add("Slides - Metal", automationGUI.SelectedSlidesMetal);
                        }
                        if (automationGUI.PanelsElevatedEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Panels - Elevated"))
                                ComponentsDataDictionary.Add("Panels - Elevated", automationGUI.SelectedPanelsElevated);
                        }

                        // Passes every mate point of the single deck as a drop target.
                        AutomateComponentDrops(component2D, this, component2D.MatePoints, ComponentsDataDictionary, automationGUI);
                    }
                    // AutomateComponentDrops places the roofs itself, so roofs run here only when
                    // it does not.
                    else if (automationGUI.RoofsPlasticSwitch.IsChecked == true || automationGUI.RoofsMetalSwitch.IsChecked == true)
                    {
                        AutomateRoofDrops(component2D, this, ComponentsDataDictionary, automationGUI);
                    }
                }
                else // component2D shares mates.  List and iterate thru all mate points.
                {
                    Dictionary<Guid, DeckDetailType> MatesExcludeCount = new Dictionary<Guid, DeckDetailType>(); // no pun intended
                    // Maps each rounded location, in reference-deck coordinates, to every
                    // component that has a mate point there; a list longer than one means
                    // components meet at that point.
                    Dictionary<System.Windows.Point, List<Component2D>> Mates = new Dictionary<System.Windows.Point, List<Component2D>>();
                    // Holds the first mate point seen at each location; its Vector is later copied
                    // onto unmated points found there.
                    Dictionary<System.Windows.Point, MatePoint> MatesObjs = new Dictionary<System.Windows.Point, MatePoint>();
                    // Per component ID, the height of its mate point at each rounded location,
                    // which the deck evaluation receives.
                    Dictionary<Guid, Dictionary<System.Windows.Point, double>> MatesDict = new Dictionary<Guid, Dictionary<System.Windows.Point, double>>();

                    // Family names are upper-cased before comparison, so these exclusions ignore
                    // case.
                    List<string> ExceptionList = new List<string>() { "POSTS", "POST CAPS", "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP" };

                    // Deferred query over the panel's children; only Component2D elements outside
                    // the exception list are kept.
                    var children = this.DesignPanel.Children.OfType<UIElement>()
                            .Where(child => child is Component2D && !ExceptionList.Contains((child as Component2D).Family.ToUpper()))
                            .Select(child => child as Component2D);

                    // Materializes the query once so the loops below do not re-filter the panel's
                    // children.
                    var cmpnts = children.ToList();

                    foreach (var component in cmpnts)
                    {
                        foreach (var matepoint in component.MatePoints)
                        {
                            // get mate point on deck coordinates
                            var cmpntMatePointCoords = component.TranslatePoint(matepoint.Point, component2D);
                            // Rounding to whole units lets the same physical point, reached from
                            // two components, give equal dictionary keys. For example, 99.7 and
                            // 100.2 both become 100. Math.Round rounds halves to even, so 100.5
                            // becomes 100 and 101.5 becomes 102.
                            cmpntMatePointCoords.X = Math.Round(cmpntMatePointCoords.X, 0);
                            cmpntMatePointCoords.Y = Math.Round(cmpntMatePointCoords.Y, 0);
                            
                            // ref mate points to translated mate points
                            MatePoint newMatePoint = matepoint;
                            // newMatePoint is the same object as the component's own mate point,
                            // so this stores the translated location on the component's mate point
                            // itself.
                            newMatePoint.TranslatedPoint = cmpntMatePointCoords;

                            // associate mate points with component2D
                            if (!Mates.ContainsKey(cmpntMatePointCoords))
                            {
                                // The first component seen at a location starts its list and
                                // supplies the MatePoint kept in MatesObjs.
                                Mates.Add(cmpntMatePointCoords, new List<Component2D>() { component});
                                if (!MatesObjs.ContainsKey(cmpntMatePointCoords))
                                {
                                    MatesObjs.Add(cmpntMatePointCoords, newMatePoint);
                                }
                            }
                            else
                            {
                                Mates[cmpntMatePointCoords].Add(component);
                            }

                            // associate component 2D with mate point heights
                            if (!MatesDict.ContainsKey(component.ID)) 
                                MatesDict.Add(component.ID, new Dictionary<System.Windows.Point, double>() { { cmpntMatePointCoords, matepoint.Height } });
                            else
                            {
                                // If one component has two mate points that round to the same
                                // location, the first height is kept.
                                if(!MatesDict[component.ID].ContainsKey(cmpntMatePointCoords))
                                    MatesDict[component.ID].Add(cmpntMatePointCoords, matepoint.Height);
                            }
                        }
                    }

                    // ignore special components, i.e. decks, posts, post caps, and "revolution-only components"
                    // ignore items with 0 height (Ramps)

                    UnMatedPoints = new List<MatePoint>();
                    // Visits every component at every location; only decks can produce unmated
                    // points.
                    foreach (var pair in Mates)
                    {
                        foreach (var c in pair.Value)
                        {
                            // Besides the exception list, any family containing "REVOLUTION" is
                            // skipped.
                            if (ExceptionList.Contains(c.Family.ToUpper()) || c.Family.ToUpper().Contains("REVOLUTION"))
                                continue;

                            // Ramps with zero design height sit on the ground and are left out of
                            // the evaluation.
                            if (c.Family.ToUpper() == "RAMPS" && c.DesignHeight == 0) // ignore zero-height ramps
                                continue;

                            // Only decks are evaluated, so every unmated point belongs to a deck.
                            if (c.Family.ToUpper() == "DECKS")
                            {
                                string qs = string.Empty;
                                // EvaluateComponentMatePoint judges this location from all the
                                // components sharing it and their heights; false marks the point
                                // as open on this deck. The ref string is not read afterwards.
                                var result = DesignPanel.EvaluateComponentMatePoint(c, pair.Key, pair.Value, MatesDict, ref qs);
                                if(result == false)
                                {
                                    // The new point carries the location in reference-deck
                                    // coordinates and this deck as Parent, so its height comes
                                    // from this deck. A location that two decks both leave open
                                    // yields one entry per deck.
                                    MatePoint unmatemp = new MatePoint() { Point = pair.Key, Parent = c };
                                    // Copies the facing vector of the first mate point recorded at
                                    // this location; the drop pass uses it to find the
                                    // south-facing point.
                                    if (MatesObjs.ContainsKey(unmatemp.Point))
                                        unmatemp.Vector = MatesObjs[unmatemp.Point].Vector;
                                    UnMatedPoints.Add(unmatemp);
                                }
                            }
                        }
                    }
                   
                    // run thru automatic drop popup
                    var automationGUI = new AutomationGUI(this, UnMatedPoints);
                    // Same modal dialog as in the single-deck branch, but offered only the open
                    // points found above.
                    automationGUI.ShowDialog();
                    // Choices are turned into dictionary entries by the same rules as the
                    // single-deck branch.
                    if (automationGUI.RoofsPlasticSwitch.IsChecked == true)
                    {
                        if (!ComponentsDataDictionary.ContainsKey("Roofs - Plastic"))
                            ComponentsDataDictionary.Add("Roofs - Plastic", automationGUI.SelectedRoofsPlastic);
                    }
                    if (automationGUI.RoofsMetalSwitch.IsChecked == true)
                    {
                        if (!ComponentsDataDictionary.ContainsKey("Roofs - Metal"))
                            ComponentsDataDictionary.Add("Roofs - Metal", automationGUI.SelectedRoofsMetal);
                    }
                    if (automationGUI.CanAutomate)
                    {
                        if (automationGUI.TransferStationSwitch.IsChecked == true)
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Access Components"))
                                ComponentsDataDictionary.Add("Access Components", automationGUI.TransferStationDictionary);
                        }
                        if (automationGUI.ClimbersEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Climbers"))
                                ComponentsDataDictionary.Add("Climbers", automationGUI.SelectedClimbers);
                        }
                        if (automationGUI.SlidesPlasticEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Slides - Plastic"))
                                ComponentsDataDictionary.Add("Slides - Plastic", automationGUI.SelectedSlidesPlastic);
                        }
                        if (automationGUI.SlidesMetalEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Slides - Metal"))
                                ComponentsDataDictionary.Add("Slides - Metal", automationGUI.SelectedSlidesMetal);
                        }
                        if (automationGUI.PanelsElevatedEVTb.Text != "0")
                        {
                            if (!ComponentsDataDictionary.ContainsKey("Panels - Elevated"))
                                ComponentsDataDictionary.Add("Panels - Elevated", automationGUI.SelectedPanelsElevated);
                        }

                        // Only the open deck points are passed, so equipment goes where no other
                        // component already connects.
                        AutomateComponentDrops(component2D, this, UnMatedPoints, ComponentsDataDictionary, automationGUI);
                    }
                    else if (automationGUI.RoofsPlasticSwitch.IsChecked == true || automationGUI.RoofsMetalSwitch.IsChecked == true)
                    {
                        AutomateRoofDrops(component2D, this, ComponentsDataDictionary, automationGUI);
                    }
                }
            }
        }

        // AUTOMATION STUFF
        /// <summary>
        /// drop components onto square deck design
        /// </summary>
        /// <param name="component2D"></param>
        /// <param name="dt"></param>
        /// <param name="UnMatedPoints"></param>
        /// <param name="ComponentsDataDictionary"></param>
        /// <param name="agui"></param>
        private async void AutomateComponentDrops(Component2D component2D, DesignTab dt, 
            List<MatePoint> UnMatedPoints, Dictionary<string, Dictionary<int, List<ComponentData>>> ComponentsDataDictionary, AutomationGUI agui)
        {
            // This local shadows the DesignPanel field, while the roof pass below reads
            // this.DesignPanel. The callers shown pass this as dt, so both refer to the same
            // panel. Being async void, the method returns to its caller at the first await and the
            // drops finish afterwards.
            PanelControl2D DesignPanel = dt.DesignPanel;
            List<string> UsedFilenames = new List<string>();
            // The mate count and the used-filename list are passed through every MateComponent
            // call, and each call returns their updated values.
            int mateCount = UnMatedPoints.Count;
            int pos = 0;
            DesignPanel.ClearSelected();

            // get quantities
            int climberQty = 0;
            // A failed TryParse sets the out value to 0, so blank or non-numeric text means none
            // of that item is placed.
            int.TryParse(agui.ClimbersEVTb.Text, out climberQty);
            int slidesPlasticQty = 0;
            int.TryParse(agui.SlidesPlasticEVTb.Text, out slidesPlasticQty);
            int slidesMetalQty = 0;
            int.TryParse(agui.SlidesMetalEVTb.Text, out slidesMetalQty);
            int panelsQty = 0;
            int.TryParse(agui.PanelsElevatedEVTb.Text, out panelsQty);

            // Roof values are on/off flags of 1 or 0 that only decide which roof kind is dropped.
            int roofsPlasticQty = 0;
            int roofsMetalQty = 0;
            int shadeCanopiesQty = 0;
            if (agui.RoofsPlasticSwitch.IsChecked == true)
            {
                roofsPlasticQty = 1;
            }
            if (agui.RoofsMetalSwitch.IsChecked == true)
            {
                roofsMetalQty = 1;
            }
            if (agui.CanopiesSwitch.IsChecked == true)
            {
                shadeCanopiesQty = 1;
            }

            // handle extra equipment

            int climberCount = 0;
            int slidesPlasticCount = 0;
            int slidesMetalCount = 0;
            int panelsCount = 0;

            // find a transfer station mounting point
            bool transferapplied = false;
            // Always true, so the search for a transfer station point always runs.
            bool transferSouth = true;

            MatePoint transferMP = null;

            // flag to find south-facing mate point
            if (transferSouth)
            {
                // Looks for the first point whose vector rounds to (0, 1). In WPF, positive Y
                // points down the screen. For example, a vector of (0.0004, 0.9998) rounds to (0,
                // 1) and is chosen.
                foreach (var mate in UnMatedPoints)
                {
                    // round mate vector for comparison 
                    var x = Math.Round(mate.Vector.X, 2);
                    var y = Math.Round(mate.Vector.Y, 2);

                    if (x == 0 && y == 1)
                    {
                        transferMP = mate;
                        break;
                    }
                }

                // handle transfer station mate
                // mount access structures first
                if (transferMP != null && agui.TransferStationSwitch.IsChecked == true)
                {
                    // The access structure is placed at the height of the deck that owns the
                    // chosen point.
                    int desiredHeight = transferMP.Parent.DesignHeight;

                    if (agui.TransferStationSwitch.IsChecked == true && transferapplied == false)
                    {
                        // transferapplied limits this to a single access structure per run.
                        transferapplied = true;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(transferMP, desiredHeight, "Access Components", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                    }
                }
            }

            // now mount other equipment
            foreach (var mate in UnMatedPoints)
            {
                // The point used for the transfer station is skipped so it does not receive a
                // second item.
                if (transferMP != null && agui.TransferStationSwitch.IsChecked == true)
                    if (mate.ID == transferMP.ID)
                        continue;


                // Each item is placed at the design height of the deck that owns its mate point.
                int desiredHeight = mate.Parent.DesignHeight;

                // Each mate point gets at most one item, in priority order: climbers until their
                // count is used, then plastic slides, then metal slides, then panels. With 5 open
                // points, 2 climbers, 1 plastic slide and 3 panels, points 1–2 get climbers, point
                // 3 the slide and points 4–5 panels; the third panel is never placed.
                if (climberQty > 0 && climberCount < climberQty)
                {
                    if (climberCount < climberQty)
                    {
                        climberCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Climbers", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        continue;
                    }
                }
                if (slidesPlasticQty > 0 && slidesPlasticCount < slidesPlasticQty)
                {
                    if (slidesPlasticCount < slidesPlasticQty)
                    {
                        slidesPlasticCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Slides - Plastic", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        continue;
                    }
                }
                if (slidesMetalQty > 0 && slidesMetalCount < slidesMetalQty)
                {
                    if (slidesMetalCount < slidesMetalQty)
                    {
                        slidesMetalCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Slides - Metal", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        continue;
                    }
                }
                if (panelsQty > 0 && panelsCount < panelsQty)
                {
                    if (panelsCount < panelsQty)
                    {
                        panelsCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Panels - Elevated", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        continue;
                    }
                }
            }

            // handle roofs
            var decks = this.DesignPanel.FindAllDecksOnly("Square").ToList();

            // mount roofs to each square deck
            foreach (var deck in decks)
            {
                // A roof is dropped only when exactly one roof kind is chosen; with both switches
                // on, neither branch runs. The roof mates to the deck's second mate point at
                // height 0.
                if (roofsPlasticQty != 0 && roofsMetalQty == 0)
                {
                    (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Plastic", dt, deck, ComponentsDataDictionary, UsedFilenames, mateCount);
                }
                else if (roofsPlasticQty == 0 && roofsMetalQty != 0)
                {
                    (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Metal", dt, deck, ComponentsDataDictionary, UsedFilenames, mateCount);
                }
            }

            // clear ground plane, then add it
            if (!Mode2D)
            {
                // In 3D mode the colours panel is refreshed and the ground plane is rebuilt after
                // the new components have been added.
                PopulateColorsPanel(false, true, true);
                DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
            }
        }

        /// <summary>
        /// drop roofs onto square-only decks (no access structures in play)
        /// </summary>
        /// <param name="component2D"></param>
        /// <param name="dt"></param>
        /// <param name="ComponentsDataDictionary"></param>
        /// <param name="agui"></param>
        private async void AutomateRoofDrops(Component2D component2D, DesignTab dt, 
            Dictionary<string, Dictionary<int, List<ComponentData>>> ComponentsDataDictionary, AutomationGUI agui)
        {
            // Runs only the roof part of AutomateComponentDrops, for when the dialog does not
            // allow full automation.
            PanelControl2D DesignPanel = dt.DesignPanel;
            List<string> UsedFilenames = new List<string>();
            int pos = 0;
            DesignPanel.ClearSelected();

            int roofsPlasticQty = 0;
            int roofsMetalQty = 0;
            if (agui.RoofsPlasticSwitch.IsChecked == true)
            {
                roofsPlasticQty = 1;
            }
            if (agui.RoofsMetalSwitch.IsChecked == true)
            {
                roofsMetalQty = 1;
            }

            // mount roofs to each square deck
            var decks = this.DesignPanel.FindAllDecksOnly("Square").ToList();
            // Same rule as the full pass: one roof per square deck, and only when exactly one roof
            // kind is chosen. A fixed mate count of 1 is passed and the returned count is
            // discarded.
            foreach (var deck in decks)
            {
                if (roofsPlasticQty != 0 && roofsMetalQty == 0)
                {
                    (UsedFilenames, _) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Plastic", dt, deck, ComponentsDataDictionary, UsedFilenames, 1);
                }
                else if (roofsPlasticQty == 0 && roofsMetalQty != 0)
                {
                    (UsedFilenames, _) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Metal", dt, deck, ComponentsDataDictionary, UsedFilenames, 1);
                }
            }

            // clear ground plane, then add it
            if (!Mode2D)
            {
                // Same 3D refresh as at the end of AutomateComponentDrops.
                PopulateColorsPanel(false, true, true);
                DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
            }
        }

        /// <summary>
        /// mate point logic handling compatible mate point selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MatePointButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag must be a two-item list of the owning Component2D and the
            // MatePoint; any other Tag leaves the click doing nothing.
            var button = sender as Button;
            var tag = button.Tag as List<object>;

            if (tag != null && tag.Count == 2)
            {
                Component2D component2D = tag[0] as Component2D;
                MatePoint matePoint = tag[1] as MatePoint;
                
                // now get target MatePoint and move new popup to next to it
                double deckX = Canvas.GetLeft(component2D);
                double deckY = Canvas.GetTop(component2D);
                // Canvas.GetLeft and GetTop return NaN when no position has been set; such a deck
                // is treated as sitting at the canvas origin.
                deckX = double.IsNaN(deckX) ? 0 : deckX;
                deckY = double.IsNaN(deckY) ? 0 : deckY;
                // Adds the deck's canvas offset to the local mate point. For example, a deck at
                // Left 200, Top 150 with a mate point at (48, 0) gives (248, 150).
                System.Windows.Point matepoint = new System.Windows.Point(matePoint.Point.X + deckX, matePoint.Point.Y + deckY);
                var mateCandidates = new MatePointSelectionWindow(component2D, matePoint, matepoint);

                // position next to the mate point
                System.Windows.Point offsetPoint = new System.Windows.Point(matepoint.X + 5, matepoint.Y);
                // The point is shifted 5 units right and then converted from InteractionLayer
                // coordinates to screen coordinates, so the window opens beside the marker.
                System.Windows.Point screenPosition = this.InteractionLayer.PointToScreen(offsetPoint);

                mateCandidates.Left = screenPosition.X + 10;
                // The window goes 10 more units to the right and is centred vertically on the
                // point using its own Height.
                mateCandidates.Top = screenPosition.Y - (mateCandidates.Height / 2);


                // make sure the window fits within screen bounds
                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;

                // Clamps the window onto the primary screen. For example, with a screen width of
                // 1920, a window width of 300 and Left at 1800, Left becomes min(1800, 1620) =
                // 1620, and a negative Left becomes 0.
                mateCandidates.Left = Math.Max(0, Math.Min(mateCandidates.Left, screenWidth - mateCandidates.Width));
                mateCandidates.Top = Math.Max(0, Math.Min(mateCandidates.Top, screenHeight - mateCandidates.Height));

                mateCandidates.ShowDialog();

                // A cancelled selection keeps the button so the user can try again. Confirming
                // removes it, and removing the last button hides the interaction layer and turns
                // off the mate markers.
                if (mateCandidates.Cancel == false)
                {
                    this.InteractionLayer.Children.Remove(button); // Remove the clicked button
                    if (this.InteractionLayer.Children.Count == 0)
                    {
                        DesignTabFunctions.ToggleInteractionLayer(this, false);
                        _MainWindow.ShowMateMarkers = false;
                    }
                }
            }
        }
    }
}
