/*
 * Loads freight groups, their price-range rows and their assigned distributors from the database
 * into one in-memory dictionary keyed by group name, shows them, lets privileged roles edit them,
 * and prices an order total against them. GetFreightDataFromDatabase fills _FreightData by
 * attaching each group's rows and distributor dictionary, and the two combo boxes, the row stack
 * and the distributor stack are all rebuilt from that dictionary. Edits, additions and removals
 * change only the in-memory data and three pending-delete lists until SaveChangesToDatabase
 * compares them with a fresh database read and issues creates, updates and deletes, after which
 * RefreshData reloads. Two calculators pick the first matching non-manual row for an order total,
 * one from the selected group and one from a group found by distributor abbreviation or account
 * number plus an optional territory. The last helpers encrypt and decrypt XML files line by line
 * with a key carried on the file's final line.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using GraphicsHelper;
using StringHelper;
using PlayDesigner.UI.Helpers;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for FreightQuoteWindow.xaml
    /// </summary>
    public partial class FreightQuoteWindow : Window
    {
        public string ErrorMessage { get; set; }

        MainWindow _MainWindow;

        /// <summary>
        /// Milliseconds to sleep before retrying a database read that returned null; every read in
        /// this window loops until it gets a non-null result, blocking the UI thread meanwhile.
        /// </summary>
        private static int _repeatTime = 200;

        /// <summary>
        /// When true, each retry of a null database read beeps once, so repeated failures are
        /// audible while the window waits.
        /// </summary>
        private static bool _debugBeep = true;

        private static string _AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Working copy of all freight groups, keyed by group name; every view, edit and
        /// calculation reads this, and its Rows and Distributors are attached from the two tables
        /// below during loading.
        /// </summary>
        Dictionary<string, FreightData> _FreightData = new Dictionary<string, FreightData>();

        /// <summary>
        /// Price-range rows as loaded, keyed by group name; GetFreightDataFromDatabase copies each
        /// list onto the matching group's Rows.
        /// </summary>
        Dictionary<string, List<FreightGroupData>> _FreightGroupData = new Dictionary<string, List<FreightGroupData>>();

        /// <summary>
        /// Distributor records as loaded, keyed by group name and then by an inner string key;
        /// attached to each group as Distributors and scanned directly by GetGroupFromAbbrev and
        /// GetGroupFromAccountNum.
        /// </summary>
        Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepData = new Dictionary<string, Dictionary<string, FreightRepData>>();

        /// <summary>
        /// Filled on demand by GetAccountNumFromAbbrev together with DistributorCompanies, on the
        /// first call made while the company cache is empty.
        /// </summary>
        Dictionary<string, List<DistributorContact>> DistributorContacts = new Dictionary<string, List<DistributorContact>>();

        /// <summary>
        /// Company records used to map a distributor abbreviation to an account number; an empty
        /// dictionary is what triggers GetAccountNumFromAbbrev to load it.
        /// </summary>
        Dictionary<string, DistributorCompany> DistributorCompanies = new Dictionary<string, DistributorCompany>();

        /// <summary>
        /// Groups the user removed; SaveChangesToDatabase deletes each one by name, together with
        /// its rows and distributors, and clears this list only when the delete calls report
        /// success.
        /// </summary>
        List<FreightData> _FreightDataToDelete = new List<FreightData>();
        /// <summary>
        /// Rows of removed groups, queued alongside the group itself by DeleteGroupBtn_Click.
        /// </summary>
        List<FreightGroupData> _FreightGroupDataToDelete = new List<FreightGroupData>();
        /// <summary>
        /// Distributors removed from a group, or belonging to a removed group, that already exist
        /// in the database; sent in one batch delete and cleared only when that call succeeds.
        /// </summary>
        List<FreightRepData> _FreightRepDataToDelete = new List<FreightRepData>();

        /// <summary>
        /// Role string that decides which controls the constructor hides; "REP" (compared in upper
        /// case elsewhere) also suppresses result tooltips and the GroupCb-to-FreightGroupCb sync,
        /// while the constructor switch matches exact case.
        /// </summary>
        private string _Credentials = "Administrator";
        /// <summary>
        /// One-based group number used only in the Rep role to preselect a group: "1" becomes combo
        /// index 0.
        /// </summary>
        private string _RepGroup = "1";


        /// <summary>
        /// Applies the role layout first, then loads data and fills both combo boxes, and finally
        /// selects the first group in each so the window opens on a populated group.
        /// </summary>
        public FreightQuoteWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            // Only the four listed roles change the layout; any other value leaves every control
            // visible and the edit panel collapsed.
            switch (_Credentials)
            {
                case "Rep":
                    ViewEditGroupsExp.Visibility = Visibility.Collapsed;
                    EditBtn.Visibility = Visibility.Collapsed;
                    AddFreightGroupBtn.Visibility = Visibility.Collapsed;
                    SaveChangesBtn.Visibility = Visibility.Collapsed;
                    FreightGroupCb.Width = FreightGroupCb.Width + 90;

                    // Convert.ToInt32 throws on a non-numeric value; a value of "1" gives index 0,
                    // and GroupCb is given the same index and then hidden because the rep never
                    // switches groups.
                    FreightGroupCb.SelectedIndex = Convert.ToInt32(_RepGroup) - 1;
                    GroupCb.SelectedIndex = FreightGroupCb.SelectedIndex;
                    GroupCb.Visibility = Visibility.Collapsed;

                    // With GroupCb collapsed the price and result boxes are widened by fixed
                    // amounts; the amounts are layout values only.
                    PriceTb.Width = PriceTb.Width + 42;
                    ResultTb.Width = ResultTb.Width + 43;

                    break;
                case "Internal":

                    // Internal users can view and calculate but lose the edit, add-group and save
                    // buttons.
                    EditBtn.Visibility = Visibility.Collapsed;
                    AddFreightGroupBtn.Visibility = Visibility.Collapsed;
                    SaveChangesBtn.Visibility = Visibility.Collapsed;
                    FreightGroupCb.Width = FreightGroupCb.Width + 90;

                    break;
                case "Administrator":
                case "Developer":

                    // Administrator and Developer share the full layout, with the edit panel
                    // opened.
                    ViewEditGroupsExp.IsExpanded = true;

                    break;
            }

            // Loading must come before PopulateComboBoxes, which builds its items from the keys of
            // _FreightData.
            GetFreightDataFromDatabase();
            PopulateComboBoxes();

            FreightGroupCb.SelectedIndex = 0;
            GroupCb.SelectedIndex = 0;
        }

        /// <summary>
        /// Both combo boxes receive the same keys in the same dictionary order, so an index means
        /// the same group in each; GroupCb_SelectionChanged, AddFreightGroupBtn_Click and
        /// SimCalculateFreight all copy an index from one to the other and rely on this.
        /// </summary>
        private void PopulateComboBoxes()
        {
            FreightGroupCb.Items.Clear();
            GroupCb.Items.Clear();

            foreach (var item in _FreightData)
            {
                FreightGroupCb.Items.Add(new ComboBoxItem { Content = item.Key });
                GroupCb.Items.Add(new ComboBoxItem { Content = item.Key });
            }
        }

        /// <summary>
        /// Switches the row area to edit mode: hides edit, add and delete, shows Save and Cancel,
        /// then rebuilds the stack with editable rows for the selected group.
        /// FreightGroupCb_SelectionChanged also calls it with EditBtn as sender to stay in edit
        /// mode after a group change.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                EditBtn.Visibility = Visibility.Collapsed;
                AddFreightGroupBtn.Visibility = Visibility.Collapsed;

                DeleteGroupBtn.Visibility = Visibility.Collapsed;

                SaveBtn.Visibility = Visibility.Visible;
                CancelBtn.Visibility = Visibility.Visible;

                int cbIndex = FreightGroupCb.SelectedIndex;

                // With no selection or no stack yet, the buttons stay in their edit-mode state but
                // the rows are left as they were.
                if (cbIndex == -1 || FreightRowDataStack == null) return;

                FreightRowDataStack.Children.Clear();
                // The header becomes child 0 of the stack, which SaveBtn_Click skips when reading
                // rows back.
                CreateFreightGroupHeader(FreightRowDataStack);

                // Row numbering starts at 1 because the header occupies position 0; the number
                // only sets the alternating background.
                int i = 1;

                // Guards the index against the dictionary size before reading the combo item,
                // since both collections are expected to hold the same groups in the same order.
                if (cbIndex < _FreightData.Count)
                {
                    string key = (FreightGroupCb.Items[cbIndex] as ComboBoxItem).Content.ToString();
                    if (_FreightData.ContainsKey(key))
                    {
                        foreach (FreightGroupData row in _FreightData[key].Rows)
                        {
                            FreightRowDataStack.Children.Add(CreateEditLineStack(i, row));
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the edited rows back out of FreightRowDataStack, replaces the selected group's
        /// rows with them, returns to read-only view, optionally copies the ranges to every group,
        /// and optionally saves to the database and reloads.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            EditBtn.Visibility = Visibility.Visible;
            AddFreightGroupBtn.Visibility = Visibility.Visible;

            DeleteGroupBtn.Visibility = Visibility.Visible;

            SaveBtn.Visibility = Visibility.Collapsed;
            CancelBtn.Visibility = Visibility.Collapsed;

            // Assumes a group is selected; SelectedIndex of -1 would fail on the item lookup.
            string GroupName = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();

            int i = 0;
            List<FreightGroupData> freightGroupDataList = new List<FreightGroupData>();

            foreach (UIElement child in FreightRowDataStack.Children)
            {
                // Child 0 is the header built by CreateFreightGroupHeader, so only children after
                // it are treated as data rows.
                if (i == 0)
                {
                    i++;
                }
                else if (child is StackPanel)
                {

                    // Each data row is a StackPanel built by CreateEditLineStack whose children
                    // are, in order, the Min, Max and FreightQuote text boxes, and whose Tag holds
                    // the row ID.
                    var stackPane = child as StackPanel;

                    double Min = 0;
                    // TryParse sets its output to 0 on failure, so text that does not parse as a
                    // number is saved as a minimum of 0.
                    double.TryParse((stackPane.Children[0] as TextBox).Text, out Min);

                    double Max = 0;
                    // Same rule for the maximum: unparseable text becomes 0.
                    double.TryParse((stackPane.Children[1] as TextBox).Text, out Max);

                    // The ID comes back from the panel Tag, which lets SaveChangesToDatabase match
                    // the row with its database record and detect changes.
                    FreightGroupData fgd = new FreightGroupData
                    {
                        ID = Convert.ToInt32((stackPane).Tag.ToString()),
                        FreightGroup = GroupName,
                        Min = Min,
                        Max = Max,
                        FreightQuote = (stackPane.Children[2] as TextBox).Text
                    };
                    freightGroupDataList.Add(fgd);
                }
            }

            // Replaces the group's row list with newly built objects rather than updating the old
            // ones, then redraws the read-only view from the new list.
            _FreightData[GroupName].Rows = freightGroupDataList;
            UpdateFreightGroupStack(FreightGroupCb, FreightGroupCb.SelectedIndex);

            // Yes copies the edited ranges by position: the third edited row's Min and Max go to
            // the third row of every group, including this one, while each group's quote values
            // are kept.
            MessageBoxResult mbResult = MessageBox.Show(string.Format("Apply any range changes to the other groups?"), "Save Ranges to all groups", MessageBoxButton.YesNo);
            if (mbResult == MessageBoxResult.Yes)
            {
                foreach (string key in _FreightData.Keys)
                {
                    int counter = 0;
                    foreach (FreightGroupData FGD in _FreightData[key].Rows)
                    {
                        FGD.Min = freightGroupDataList[counter].Min;
                        FGD.Max = freightGroupDataList[counter].Max;

                        counter++;
                    }
                }
            }

            // Yes writes all pending in-memory changes, including deletes queued earlier, and
            // reloads from the database; No keeps the edits in memory only until Save Changes is
            // used.
            MessageBoxResult mboxresult = MessageBox.Show(string.Format("Save the changes?"), "Save Changes", MessageBoxButton.YesNo);
            if (mboxresult == MessageBoxResult.Yes)
            {
                SaveChangesToDatabase();
                RefreshData();
            }
        }

        /// <summary>
        /// Names the new group after the last key in dictionary order by taking its first run of
        /// digits and adding one: "Group 7" gives 7 + 1 = 8 and "Group 8". A last key without
        /// digits gives 0 and the method does nothing.
        /// </summary>
        private void AddFreightGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<string> AllKeys = from g in _FreightData.Keys select g;
            string lastKey = AllKeys.Last();
            string group = Regex.Match(lastKey, @"\d+").Value;

            double counter = group != string.Empty ? Convert.ToDouble(group) + 1 : 0;

            if (counter != 0)
            {

                string KeyPlusOne = string.Format("Group {0}", counter);

                MessageBoxResult mboxresult = MessageBox.Show(string.Format("Add [{0}] after [{1}]?", KeyPlusOne, lastKey), "Add new Freight Group", MessageBoxButton.YesNo);
                if (mboxresult == MessageBoxResult.Yes)
                {
                    FreightData NewFD = new FreightData { GroupName = KeyPlusOne, Active = 1, UserDeletable = 1, UserModifiable = 1 };
                    List<FreightGroupData> FGDList = new List<FreightGroupData>();

                    // The new group copies the ranges of the first group's rows with every quote
                    // set to "Manual", so it prices nothing until quotes are entered.
                    foreach (FreightGroupData row in _FreightData.Values.First().Rows)
                    {
                        FreightGroupData NewFGD = new FreightGroupData { FreightGroup = KeyPlusOne, Min = row.Min, Max = row.Max, FreightQuote = "Manual" };

                        FGDList.Add(NewFGD);
                    }

                    NewFD.Rows = FGDList;
                    // The group exists only in memory until SaveChangesToDatabase finds its name
                    // missing from the database and creates it.
                    _FreightData.Add(KeyPlusOne, NewFD);

                    FreightGroupCb.Items.Add(new ComboBoxItem { Content = KeyPlusOne });
                    GroupCb.Items.Add(new ComboBoxItem { Content = KeyPlusOne });
                    // Items.Add appends, so the new group is the last item in both combo boxes and
                    // its index is Count - 1.
                    FreightGroupCb.SelectedIndex = _FreightData.Count - 1;
                    GroupCb.SelectedIndex = FreightGroupCb.SelectedIndex;

                    UpdateFreightGroupStack(FreightGroupCb, GroupCb.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Asks for a distributor abbreviation and its territories, then adds the distributor to
        /// the selected group in memory and redraws the distributor list.
        /// </summary>
        private void AddDistBtn_Click(object sender, RoutedEventArgs e)
        {
            string freightGroup = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();

            string NewDistTxt = string.Format("Enter the 3-letter abbreviation for the distributor.\n" +
                "Territories must be separated by a comma with no spaces.");

            string NewDistTitle = string.Format("Add Distributor to {0}", freightGroup);

            // The two field labels map to FieldDictionary entries 0 and 1 in the same order; the
            // second list supplies one number per field.
            var DialogBox = new ScrollerMsgBox(NewDistTitle, NewDistTxt, "Lucinda Console", System.Windows.Media.Brushes.Transparent, 400, 300, 70, 120, new List<string>() { "Abbrev", "Territories" }, new List<int>() { 3, 255 });
            DialogBox.ShowDialog();

            string newDistAbbrev = string.Empty;
            // An empty abbreviation adds nothing, so closing the dialog without typing one leaves
            // the group unchanged.
            if (DialogBox.FieldDictionary[0] != string.Empty)
            {
                newDistAbbrev = DialogBox.FieldDictionary[0];

                // New = true marks a distributor created in this session, so DeleteBtn_Click
                // removes it from memory without queuing a database delete.
                FreightRepData newdist = new FreightRepData
                {
                    New = true,
                    Abbrev = newDistAbbrev,
                    AccountNum = GetAccountNumFromAbbrev(newDistAbbrev),
                    Territories = DialogBox.FieldDictionary[1],
                    FreightGroup = freightGroup
                };

                if (_FreightData.ContainsKey(freightGroup))
                {
                    // Abbreviations are unique within a group's Distributors dictionary; a
                    // duplicate only beeps.
                    if (!_FreightData[freightGroup].Distributors.ContainsKey(newdist.Abbrev))
                    {
                        _FreightData[freightGroup].Distributors.Add(newdist.Abbrev, newdist);
                        UpdateDistributorsStack(freightGroup);
                    }
                    else
                        Console.Beep();
                }
            }

        }

        /// <summary>
        /// Returns the account number of the company whose abbreviation matches, comparing trimmed
        /// and upper-cased text so " abc" matches "ABC", or an empty string with a short high beep
        /// when nothing matches.
        /// </summary>
        private string GetAccountNumFromAbbrev(string newDistAbbrev)
        {
            // Contacts and companies are loaded only while the company cache is empty, and each
            // read is retried every _repeatTime ms until it returns non-null.
            if (DistributorCompanies.Count == 0)
            {
                DistributorContacts = SQL_Quavivan.GetDistributorContacts("DistributorContacts");
                while (DistributorContacts == null)
                {
                    System.Threading.Thread.Sleep(_repeatTime);
                    if (_debugBeep)
                    {
                        Console.Beep();
                    }
                    DistributorContacts = SQL_Quavivan.GetDistributorContacts("DistributorContacts");
                }
                DistributorCompanies = SQL_Quavivan.GetDistributorCompanies("DistributorCompanies");
                while (DistributorCompanies == null)
                {
                    System.Threading.Thread.Sleep(_repeatTime);
                    if (_debugBeep)
                    {
                        Console.Beep();
                    }
                    DistributorCompanies = SQL_Quavivan.GetDistributorCompanies("DistributorCompanies");
                }

            }
            // Returns the first match in dictionary order, so if two companies share an
            // abbreviation the earlier one wins.
            foreach (KeyValuePair<string, DistributorCompany> kvp in DistributorCompanies)
            {
                if (kvp.Value.Company_Name_Abbrev.ToUpper().Trim() == newDistAbbrev.ToUpper().Trim()) return kvp.Value.AccountNum;
            }
            Console.Beep(1400, 40);

            return string.Empty;
        }

        /// <summary>
        /// Leaving edit mode redraws the read-only rows from _FreightData, which typing in the edit
        /// boxes never changes, so all unsaved edits on screen are discarded; answering No stays in
        /// edit mode.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mboxresult = MessageBox.Show(string.Format("Cancel?"), "Cancel Changes", MessageBoxButton.YesNo);
            if (mboxresult == MessageBoxResult.Yes)
            {
                EditBtn.Visibility = Visibility.Visible;
                AddFreightGroupBtn.Visibility = Visibility.Visible;

                DeleteGroupBtn.Visibility = Visibility.Visible;

                SaveBtn.Visibility = Visibility.Collapsed;
                CancelBtn.Visibility = Visibility.Collapsed;

                UpdateFreightGroupStack(FreightGroupCb, FreightGroupCb.SelectedIndex);
            }
        }

        /// <summary>
        /// Reloads all three tables, selects the first group in both combo boxes and redraws its
        /// rows and distributors; the combo items themselves are left as they were.
        /// </summary>
        private void RefreshData()
        {
            GetFreightDataFromDatabase();

            FreightGroupCb.SelectedIndex = 0;
            GroupCb.SelectedIndex = 0;

            UpdateFreightGroupStack(FreightGroupCb, 0);

        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {

            RefreshData();

        }

        /// <summary>
        /// Redraws the rows and distributors for the newly selected group. The stack can still be
        /// null if the event fires while the window is being built, hence the guard.
        /// </summary>
        private void FreightGroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                var cb = sender as ComboBox;
                int cbIndex = cb.SelectedIndex;

                if (cbIndex == -1 || FreightRowDataStack == null) return;

                UpdateFreightGroupStack(cb, cbIndex);
                // When Save is visible the user is in edit mode, so the new group is shown with
                // editable rows too; text typed into the previous group's rows is dropped at that
                // point.
                if (SaveBtn != null && SaveBtn.Visibility == Visibility.Visible) EditBtn_Click(EditBtn, e);
            }

        }

        /// <summary>
        /// Reads the group, row and distributor tables, each retried every _repeatTime ms until
        /// non-null, then attaches rows and distributors to the groups by group-name key.
        /// </summary>
        private void GetFreightDataFromDatabase()
        {
            _FreightData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightData("FreightData");
            while (_FreightData == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    Console.Beep();
                }
                _FreightData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightData("FreightData");
            }
            // The row table name comes from PDU.Instance rather than a literal.
            _FreightGroupData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightGroupData(PlayDesigner.Data_Structures.PDU.Instance.FGD_TableName);
            while (_FreightGroupData == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    Console.Beep();
                }
                _FreightGroupData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightGroupData(PlayDesigner.Data_Structures.PDU.Instance.FGD_TableName);
            }
            _FreightRepData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightRepData("FreightRepData");
            while (_FreightRepData == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    Console.Beep();
                }
                _FreightRepData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightRepData("FreightRepData");
            }

            // Row lists whose key matches no group are ignored, and a group with no row list keeps
            // whatever Rows it was loaded with.
            foreach (KeyValuePair<string, List<FreightGroupData>> kvp in _FreightGroupData)
            {
                if (_FreightData.ContainsKey(kvp.Key)) _FreightData[kvp.Key].Rows = kvp.Value;
            }

            // Distributor dictionaries are attached by the same group-name rule.
            foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepData)
            {
                if (_FreightData.ContainsKey(kvp.Key)) _FreightData[kvp.Key].Distributors = kvp.Value;
            }

        }

        /// <summary>
        /// Builds the column header row as child 0 of the given stack, using non-hit-testable text
        /// boxes so it cannot be focused or edited; its widths of 80, 80 and 110 match the columns
        /// of CreateLineStack.
        /// </summary>
        private void CreateFreightGroupHeader(StackPanel FreightRowDataStack)
        {
            StackPanel HeaderStack = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0), Background = Converter.GetBrushFromHexString("#FF444444") };

            var MinTb = new TextBox()
            {
                Text = "Min",
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsHitTestVisible = false
            };

            HeaderStack.Children.Add(MinTb);

            var MaxTb = new TextBox()
            {
                Text = "Max",
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsHitTestVisible = false
            };

            HeaderStack.Children.Add(MaxTb);

            var FreightQuoteTb = new TextBox()
            {
                Text = "Freight Quote*",
                Width = 110,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsHitTestVisible = false
            };

            HeaderStack.Children.Add(FreightQuoteTb);

            FreightRowDataStack.Children.Add(HeaderStack);
        }

        /// <summary>
        /// Clears the row stack, adds the header, then adds one read-only row per FreightGroupData
        /// of the group at index in cb, and refreshes the distributor list for that group.
        /// </summary>
        private void UpdateFreightGroupStack(ComboBox cb, int index)
        {
            FreightRowDataStack.Children.Clear();
            CreateFreightGroupHeader(FreightRowDataStack);

            int i = 1;

            if (index < _FreightData.Count)
            {
                string key = (cb.Items[index] as ComboBoxItem).Content.ToString();
                // If the key is missing from _FreightData, only the header is shown and the
                // distributor list keeps its previous content.
                if (_FreightData.ContainsKey(key))
                {
                    foreach (FreightGroupData row in _FreightData[key].Rows)
                    {
                        FreightRowDataStack.Children.Add(CreateLineStack(i, row));
                        i++;
                    }

                    UpdateDistributorsStack(key);
                }
            }
        }

        /// <summary>
        /// Rebuilds the distributor list for a group: one line per distributor with a read-only
        /// abbreviation box, an edit button and a delete button. Both buttons carry a Tag of
        /// [FreightRepData, group name], which their click handlers unpack by position.
        /// </summary>
        private void UpdateDistributorsStack(string key)
        {
            DistributorsStack.Children.Clear();

            foreach (var dist in _FreightData[key].Distributors)
            {
                StackPanel DistStack = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };

                var TerrTb = new TextBox()
                {
                    Text = dist.Value.Abbrev,
                    Width = 45,
                    Height = 22,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.WhiteSmoke,
                    FontWeight = FontWeights.Normal,
                    IsReadOnly = true,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };

                // The territories appear only as a tooltip on the abbreviation, and only when they
                // are not empty.
                if (dist.Value.Territories != string.Empty) TerrTb.ToolTip = dist.Value.Territories;

                DistStack.Children.Add(TerrTb);

                Button EditDistBtn = new Button()
                {
                    Content = "\xE104",
                    FontSize = 10,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Converter.GetBrushFromHexString("#FFEBEBEB"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(15, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<object>() { dist.Value, key }
                };

                EditDistBtn.Click += EditDistBtn_Click;

                DistStack.Children.Add(EditDistBtn);

                Button DeleteDistBtn = new Button()
                {
                    Content = "\xE106",
                    FontSize = 10,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Converter.GetBrushFromHexString("#FFEBEBEB"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<object>() { dist.Value, key }
                };

                DeleteDistBtn.Click += DeleteBtn_Click;

                DistStack.Children.Add(DeleteDistBtn);

                // The first line gets a larger top margin (4 instead of 2) so it sits apart from
                // the area above.
                if(DistributorsStack.Children.Count == 0) DistStack.Margin = new Thickness(0, 4, 0, 2);

                DistributorsStack.Children.Add(DistStack);
            }

        }

        /// <summary>
        /// Opens a one-field dialog pre-filled with the distributor's current territories and
        /// writes the dialog's first field back onto the in-memory distributor; the change reaches
        /// the database only when changes are saved.
        /// </summary>
        private void EditDistBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button clickedButton = (Button)sender;

                List<object> FreightRepDataFreightGroup = clickedButton.Tag as List<object>;
                FreightRepData deleteFreightRepData = FreightRepDataFreightGroup[0] as FreightRepData;
                string freightGroup = FreightRepDataFreightGroup[1] as string;

                string txtNotes = string.Format("Territories must be separated by a comma with no spaces.");

                string txtTitle = string.Format("Edit Distributor in {0}", freightGroup);

                // The single field is described as the label "Territories" and the current value
                // joined by a bar.
                var DialogBox = new ScrollerMsgBox(txtTitle, txtNotes, "Lucinda Console", System.Windows.Media.Brushes.Transparent, 400, 300, 70, 120, new List<string>() { string.Format("Territories|{0}", deleteFreightRepData.Territories) }, new List<int>() { 255 });
                DialogBox.ShowDialog();

                if (_FreightData.ContainsKey(freightGroup))
                {
                    // The distributor is found again by abbreviation within the group; if it has
                    // been removed in the meantime the handler only beeps.
                    if (_FreightData[freightGroup].Distributors.ContainsKey(deleteFreightRepData.Abbrev))
                    {
                        _FreightData[freightGroup].Distributors[deleteFreightRepData.Abbrev].Territories = DialogBox.FieldDictionary[0];
                        UpdateDistributorsStack(freightGroup);
                    }
                    else
                        Console.Beep();
                }

            }

        }

        /// <summary>
        /// After confirmation removes the distributor from its group in memory and redraws the
        /// list; only distributors loaded from the database are queued for deletion.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var clickedButton = sender as Button;

                List<object> FreightRepDataFreightGroup = clickedButton.Tag as List<object>;
                FreightRepData deleteFreightRepData = FreightRepDataFreightGroup[0] as FreightRepData;
                string freightGroup = FreightRepDataFreightGroup[1] as string;

                MessageBoxResult mboxresult = MessageBox.Show(string.Format("Remove {0} from {1}?",
                    deleteFreightRepData.Abbrev, freightGroup), "Remove Distributor", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mboxresult == MessageBoxResult.Yes)
                {
                    if (_FreightData.ContainsKey(freightGroup))
                    {
                        // A distributor added in this session (New) has no database record, so
                        // removing it from memory is enough.
                        if (!deleteFreightRepData.New) _FreightRepDataToDelete.Add(deleteFreightRepData);
                        _FreightData[freightGroup].Distributors.Remove(deleteFreightRepData.Abbrev);
                        UpdateDistributorsStack(freightGroup);
                    }

                }

            }
        }

        /// <summary>
        /// Deletes the selected group from memory and queues the group, its distributors and its
        /// rows for deletion on the next save; groups with UserDeletable other than 1 are refused
        /// with a message.
        /// </summary>
        private void DeleteGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            string GroupName = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();

            if (_FreightData.ContainsKey(GroupName))
            {
                if (_FreightData[GroupName].UserDeletable == 1)
                {
                    MessageBoxResult mboxresult = MessageBox.Show(string.Format("This operation will delete the Freight Group and all data\nassociated with it when the user saves the changes.\nDelete {0}?", GroupName), "Delete Freight Group", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (mboxresult == MessageBoxResult.Yes)
                    {
                        // The group and everything attached to it are queued before it is removed
                        // from _FreightData, because afterwards they can no longer be reached by
                        // name.
                        _FreightDataToDelete.Add(_FreightData[GroupName]);
                        
                        foreach(FreightRepData _Data in _FreightData[GroupName].Distributors.Values)
                            _FreightRepDataToDelete.Add(_Data);
                        
                        foreach (FreightGroupData _Data in _FreightData[GroupName].Rows)
                            _FreightGroupDataToDelete.Add(_Data);

                        _FreightData.Remove(GroupName);

                        // The combo boxes are rebuilt from the remaining keys, so their indexes
                        // stay aligned with the dictionary, and the first group is then shown.
                        PopulateComboBoxes();
                        FreightGroupCb.SelectedIndex = 0;
                        GroupCb.SelectedIndex = 0;
                        GroupName = (FreightGroupCb.Items[FreightGroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                        UpdateFreightGroupStack(FreightGroupCb, GroupCb.SelectedIndex);
                    }
                }
                else MessageBox.Show(string.Format("Cannot delete {0} because this Freight Group is not user-deleteable", GroupName));
            }
        }

        /// <summary>
        /// Builds one read-only row: Min and Max as currency text and the quote as text or a
        /// percentage, coloured by quote type, on a background that alternates with the row number
        /// (odd #777777, even #909090).
        /// </summary>
        private StackPanel CreateLineStack(int index, FreightGroupData row)
        {
            StackPanel LineStack = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0), Background = index % 2 == 0 ? Converter.GetBrushFromHexString("#FF909090") : Converter.GetBrushFromHexString("#FF777777") };

            // Only an exact value of 0 formats as "$0" and keeps that plain text; every other
            // value goes through the currency formatter.
            string Text = string.Format("${0}", row.Min);

            if (Text != "$0")
            {
                Text = StringHelper.Numbers.ConvertToCurrencyText(row.Min);
                // Drops the last three characters of the formatted text, so a result such as
                // "$1,500.00" would show as "$1,500".
                Text = Text.Substring(0, Text.Length - 3);
            }

            TextBox MinTb = new TextBox()
            {
                Text = Text,
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = true
            };

            LineStack.Children.Add(MinTb);

            Text = string.Format("${0}", row.Max);

            if (Text != "$0")
            {
                Text = StringHelper.Numbers.ConvertToCurrencyText(row.Max);
                Text = Text.Substring(0, Text.Length - 3);
            }

            TextBox MaxTb = new TextBox()
            {
                Text = Text,
                Width = 80,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = true
            };

            LineStack.Children.Add(MaxTb);

            string quoteText = row.FreightQuote;

            if (row.FreightQuote.Contains(".") && !row.FreightQuote.Contains("$"))
            {
                quoteText = StringHelper.Numbers.ConvertToPercentText(Convert.ToDouble(row.FreightQuote), 3);
            }

            var FreightQuoteTb = new TextBox()
            {
                Text = quoteText,
                Width = 110,
                Height = 26,
                Background = Brushes.Transparent,
                Foreground = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = true
            };

            // "Manual" quotes show in salmon and dollar quotes in light green, matching how
            // CalculateFreight treats "Manual" as "Call" and "$" as a flat rate.
            if (quoteText.ToUpper() == "MANUAL") FreightQuoteTb.Foreground = Brushes.Salmon;
            else if (quoteText.ToUpper().Contains("$")) FreightQuoteTb.Foreground = Brushes.LightGreen;

            LineStack.Children.Add(FreightQuoteTb);

            return LineStack;
        }

        /// <summary>
        /// Builds one editable row holding the raw values, unformatted, so SaveBtn_Click can parse
        /// them back; the child order Min, Max, FreightQuote and the row ID in Tag are what
        /// SaveBtn_Click depends on.
        /// </summary>
        private StackPanel CreateEditLineStack(int index, FreightGroupData row)
        {
            StackPanel LineStack = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 1), Background = index % 2 == 0 ? Converter.GetBrushFromHexString("#FF909090") : Converter.GetBrushFromHexString("#FF777777") };

            TextBox MinTb = new TextBox()
            {
                Text = row.Min.ToString(),
                Width = 80,
                Height = 25,
                Margin = new Thickness(0, 0, 0, 0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = false
            };

            LineStack.Children.Add(MinTb);

            TextBox MaxTb = new TextBox()
            {
                Text = row.Max.ToString(),
                Width = 79,
                Height = 25,
                Margin = new Thickness(1, 0, 0, 0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = false
            };

            LineStack.Children.Add(MaxTb);

            var FreightQuoteTb = new TextBox()
            {
                Text = row.FreightQuote,
                Width = 119,
                Height = 25,
                Margin = new Thickness(1, 0, 0, 0),
                Padding = new Thickness(0,0,10,0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                FontWeight = FontWeights.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
                IsReadOnly = false
            };

            LineStack.Children.Add(FreightQuoteTb);

            // The row ID travels on the panel so the edited values can be matched with their
            // database record when saved.
            LineStack.Tag = row.ID;


            return LineStack;
        }

        /// <summary>
        /// Prices the amount in PriceTb against the group selected in GroupCb. The first row whose
        /// inclusive Min..Max range contains the total and whose quote is not "Manual" sets the
        /// rate; the rate's text shape then decides between "Call", a flat dollar amount or a
        /// percentage of the total.
        /// </summary>
        private void CalculateFreight()
        {
            double OrderTotal = 0;
            // Unparseable text gives 0, which falls into the clearing branch below.
            double.TryParse(PriceTb.Text, out OrderTotal);

            if (OrderTotal > 0 && GroupCb.SelectedIndex > -1)
            {
                string Region = (GroupCb.Items[GroupCb.SelectedIndex] as ComboBoxItem).Content.ToString();

                if (_FreightData.ContainsKey(Region))
                {
                    string rate = "Manual";
                    foreach (FreightGroupData row in _FreightData[Region].Rows)
                    {
                        // Both bounds are inclusive, so a total equal to one row's Max and the
                        // next row's Min takes the earlier row.
                        if (OrderTotal >= row.Min && OrderTotal <= row.Max)
                        {
                            if (row.FreightQuote.ToUpper() != "MANUAL")
                            {
                                rate = row.FreightQuote;
                                break;
                            }
                        }
                    }

                    // No usable row leaves the initial "Manual", shown as a red "Call" with the
                    // group name as tooltip.
                    if (rate == "Manual")
                    {
                        ResultTb.Text = string.Format("Call");
                        ResultTb.ToolTip = string.Format("{0}", Region);
                        ResultTb.Foreground = Brushes.Red;
                    }

                    // A quote containing "$" is a flat rate shown as written; because the
                    // percentage branch requires no "$", a value such as "$150.00" is treated only
                    // as flat.
                    if (rate.Contains("$"))
                    {
                        ResultTb.Text = rate;
                        ResultTb.Foreground = Brushes.Black;
                        if (_Credentials.ToUpper() != "REP")
                        {
                            ResultTb.ToolTip = string.Format("Flat Rate: {0} {1}",
                                    rate, Region);
                        }

                    }

                    // A quote with "." and no "$" is a fraction of the order total; a quote with
                    // neither character that is not "Manual" matches no branch and leaves the
                    // result box unchanged.
                    if (rate.Contains(".") && !rate.Contains("$"))
                    {
                        double FreightTotal = OrderTotal * Convert.ToDouble(rate);
                        // Adds 50 before rounding to whole hundreds: a total of 12,000 at 0.035
                        // gives 420, then (420 + 50) / 100 = 4.7, rounded to 5, giving 500.
                        double roundup = Math.Round(((FreightTotal + 50) / 100), 0) * 100;

                        ResultTb.Text = StringHelper.Numbers.FormatCurrency(roundup);

                        ResultTb.Foreground = Brushes.Black;

                        // Rep users see only the amount, while other roles get a tooltip showing
                        // the rate, the unrounded freight and the group.
                        if (_Credentials.ToUpper() != "REP")
                        {
                            ResultTb.ToolTip = string.Format("{0} of {1} = {2} (Rounded up to the nearest $100 = {3}) {4}",
                                StringHelper.Numbers.ConvertToPercentText(Convert.ToDouble(rate), 2), OrderTotal,
                                StringHelper.Numbers.FormatCurrency(FreightTotal), ResultTb.Text, Region);
                        }

                    }
                }
                else return;
            }
            else
            {
                // A zero or unparseable total clears both boxes; a negative total or a missing
                // group selection leaves them as they were.
                if (OrderTotal == 0)
                {
                    PriceTb.Text = string.Empty;
                    ResultTb.Text = string.Empty;
                }
            }


        }

        private void CalcBtn_Click(object sender, RoutedEventArgs e)
        {
            CalculateFreight();
        }

        /// <summary>
        /// Finds the group that lists a distributor with this abbreviation, compared
        /// case-insensitively, and writes its account number into SimAccountNumTb as a side effect;
        /// returns an empty string when nothing matches.
        /// </summary>
        private string GetGroupFromAbbrev(string abbrev, string state)
        {

            string txt = string.Empty;

            foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> group in _FreightRepData)
            {
                foreach (KeyValuePair<string, FreightRepData> kvp in group.Value)
                {
                    // With a territory given, a distributor matches if its TerritoryList contains
                    // the territory in upper case, or if its list is empty, in which case the
                    // territory box is cleared; the first match in enumeration order wins,
                    // whichever rule it meets.
                    if (state != string.Empty)
                    {
                        if (kvp.Value.Abbrev.ToUpper() == abbrev.ToUpper() && kvp.Value.TerritoryList.Count > 0 && kvp.Value.TerritoryList.Contains(state.ToUpper()))
                        {
                            SimAccountNumTb.Text = kvp.Value.AccountNum;
                            return group.Key;
                        }
                        else if (kvp.Value.Abbrev.ToUpper() == abbrev.ToUpper() && kvp.Value.TerritoryList.Count == 0)
                        {
                            SimAccountNumTb.Text = kvp.Value.AccountNum;
                            SimTerritoryTb.Text = string.Empty;
                            return group.Key;
                        }
                    }
                    else
                    {
                        // Without a territory the first distributor with the abbreviation decides
                        // the group, whatever its territories.
                        if (kvp.Value.Abbrev.ToUpper() == abbrev.ToUpper())
                        {
                            SimAccountNumTb.Text = kvp.Value.AccountNum;
                            return group.Key;
                        }
                    }
                }
            }

            return txt;
        }

        /// <summary>
        /// Mirrors GetGroupFromAbbrev with the account number as the key: the same territory rules
        /// apply, and the matching abbreviation is written into SimAbbrevTb.
        /// </summary>
        private string GetGroupFromAccountNum(string accountnum, string state)
        {

            string txt = string.Empty;

            foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> group in _FreightRepData)
            {
                foreach (KeyValuePair<string, FreightRepData> kvp in group.Value)
                {
                    if (state != string.Empty)
                    {
                        if (kvp.Value.AccountNum.ToUpper() == accountnum.ToUpper() && kvp.Value.TerritoryList.Count > 0 && kvp.Value.TerritoryList.Contains(state.ToUpper()))
                        {
                            SimAbbrevTb.Text = kvp.Value.Abbrev;
                            return group.Key;
                        }
                        else if (kvp.Value.AccountNum.ToUpper() == accountnum.ToUpper() && kvp.Value.TerritoryList.Count == 0)
                        {
                            SimAbbrevTb.Text = kvp.Value.Abbrev;
                            SimTerritoryTb.Text = string.Empty;
                            return group.Key;
                        }
                    }
                    else
                    {
                        if (kvp.Value.AccountNum.ToUpper() == accountnum.ToUpper())
                        {
                            SimAbbrevTb.Text = kvp.Value.Abbrev;
                            return group.Key;
                        }
                    }
                }
            }

            return txt;
        }

        /// <summary>
        /// Prices the amount in SimPriceTb for a group found from the distributor fields rather
        /// than from a combo box, using the same row selection and rate rules as CalculateFreight,
        /// then selects that group in both combo boxes so the table shows the rows that were used.
        /// </summary>
        private void SimCalculateFreight()
        {
            double OrderTotal = 0;
            double.TryParse(SimPriceTb.Text, out OrderTotal);

            string selectedValue = string.Empty;

            // The abbreviation takes precedence; the account number is used only when the
            // abbreviation box is empty, and both lookups also fill the other box.
            if (SimAbbrevTb.Text != string.Empty) selectedValue = GetGroupFromAbbrev(SimAbbrevTb.Text, SimTerritoryTb.Text);
            else if (SimAbbrevTb.Text == string.Empty && SimAccountNumTb.Text != string.Empty) selectedValue = GetGroupFromAccountNum(SimAccountNumTb.Text, SimTerritoryTb.Text);

            // A failed lookup returns an empty group name, which skips pricing and only clears the
            // boxes when the total is 0.
            if (OrderTotal > 0 && selectedValue != string.Empty)
            {
                if (_FreightData.ContainsKey(selectedValue))
                {
                    string rate = "Manual";
                    foreach (FreightGroupData row in _FreightData[selectedValue].Rows)
                    {
                        if (OrderTotal >= row.Min && OrderTotal <= row.Max)
                        {
                            if (row.FreightQuote.ToUpper() != "MANUAL")
                            {
                                rate = row.FreightQuote;
                                break;
                            }
                        }
                    }

                    if (rate == "Manual")
                    {
                        SimResultTb.Text = string.Format("Call");
                        SimResultTb.ToolTip = string.Format("{0}", selectedValue);
                        SimResultTb.Foreground = Brushes.Red;
                    }

                    if (rate.Contains("$"))
                    {
                        SimResultTb.Text = rate;
                        SimResultTb.Foreground = Brushes.Black;
                        if (_Credentials.ToUpper() != "REP")
                        {
                            SimResultTb.ToolTip = string.Format("Flat Rate: {0} {1}",
                                    rate, selectedValue);
                        }

                    }

                    if (rate.Contains(".") && !rate.Contains("$"))
                    {
                        double FreightTotal = OrderTotal * Convert.ToDouble(rate);
                        // Same rounding as CalculateFreight: freight of 420 becomes (420 + 50) /
                        // 100 = 4.7, rounded to 5, giving 500.
                        double roundup = Math.Round(((FreightTotal + 50) / 100), 0) * 100;

                        SimResultTb.Text = StringHelper.Numbers.FormatCurrency(roundup);

                        SimResultTb.Foreground = Brushes.Black;

                        if (_Credentials.ToUpper() != "REP")
                        {
                            SimResultTb.ToolTip = string.Format("{0} of {1} = {2} (Rounded up to the nearest $100 = {3}) {4}",
                                StringHelper.Numbers.ConvertToPercentText(Convert.ToDouble(rate), 2), OrderTotal,
                                StringHelper.Numbers.FormatCurrency(FreightTotal), SimResultTb.Text, selectedValue);
                        }

                    }

                    int counter = 0;
                    // Finds the group's position by case-insensitive name and sets the same index
                    // in both combo boxes, relying on their shared item order.
                    foreach (var group in FreightGroupCb.Items)
                    {
                        if ((group as ComboBoxItem).Content.ToString().ToUpper() == selectedValue.ToUpper())
                        {
                            FreightGroupCb.SelectedIndex = counter;
                            GroupCb.SelectedIndex = counter;

                            break;
                        }
                        counter++;
                    }
                }
                else return;
            }
            else
            {
                if (OrderTotal == 0)
                {
                    SimPriceTb.Text = string.Empty;
                    SimResultTb.Text = string.Empty;
                }
            }


        }

        private void SimCalcBtn_Click(object sender, RoutedEventArgs e)
        {
            SimCalculateFreight();
        }

        /// <summary>
        /// Keeps FreightGroupCb on the group chosen in GroupCb and recalculates when a result is
        /// already showing; in the Rep role GroupCb is hidden and this does nothing.
        /// </summary>
        private void GroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_Credentials.ToUpper() != "REP")
            {
                FreightGroupCb.SelectedIndex = GroupCb.SelectedIndex;

                if (ResultTb.Text != string.Empty)
                {
                    CalculateFreight();
                }
            }
        }

        /// <summary>
        /// Reads a file whose last line is an encrypted line key and whose other lines are XML
        /// lines encrypted with that key, decrypts each line and parses the joined text. A missing
        /// or empty path leaves the text empty, which XDocument.Parse rejects with an exception.
        /// </summary>
        private XDocument DecryptXML(string FilePath)
        {
            string XText = string.Empty;

            if (FilePath != null && FilePath != string.Empty && System.IO.File.Exists(FilePath))
            {
                FileInfo DataFile = new FileInfo(FilePath);
                string XFileName = DataFile.Name;

                List<string> DecryptedXMLList = new List<string>();
                List<string> EncryptedXML = new List<string>();

                EncryptedXML = System.IO.File.ReadAllLines(FilePath).ToList<string>();

                // The final line is the encrypted line key that WriteXML appends.
                string KeyText = EncryptedXML.Last();
                // The key for that final line is itself decrypted from a fixed value using the
                // salt from SQLCredentials.
                string KeyTextKey = Utilities.Security.Decrypt("ENCRYPTED_KEY_PLACEHOLDER", PlayDesigner.Data_Structures.SQLCredentials.Instance.Salt);
                string keyText = Utilities.Security.Decrypt(KeyText, KeyTextKey);

                if (Utilities.Security.Decrypt(KeyText, KeyTextKey) == keyText)
                {
                    // The key line is removed before the loop so only XML lines are decrypted with
                    // the line key.
                    EncryptedXML.Remove(KeyText);
                    foreach (string row in EncryptedXML)
                    {
                        string decryptedRow = Utilities.Security.Decrypt(row, keyText);
                        DecryptedXMLList.Add(decryptedRow);
                        // Lines are rejoined with "\n" to rebuild the XML text for parsing.
                        XText += string.Format("{0}\n", decryptedRow);
                    }
                }
            }

            return XDocument.Parse(XText);
        }

        /// <summary>
        /// Splits the serialized document on any line ending, encrypts each line with the salt from
        /// SQLCredentials as the key, and joins them with "\n"; WriteXML adds the key line that
        /// lets DecryptXML find that key again.
        /// </summary>
        private string EncryptXDocument(XDocument xdocument)
        {
            string XText = string.Empty;

            List<string> DecryptedXMLList = new List<string>();
            List<string> EncryptedXML = new List<string>();

            // Splitting on \r\n, \r or \n lets each XML line be encrypted on its own, whatever
            // line endings ToString produced.
            DecryptedXMLList = Regex.Split(xdocument.ToString(), "\r\n|\r|\n").ToList<string>();

            foreach (string row in DecryptedXMLList)
            {
                string EncryptedRow = Utilities.Security.Encrypt(row, SQLCredentials.Instance.Salt);
                EncryptedXML.Add(EncryptedRow);
                XText += string.Format("{0}\n", EncryptedRow);
            }

            return XText;
        }

        /// <summary>
        /// Appends encrypted text and then the key line to the file; empty text writes nothing. The
        /// appended line is the salt encrypted under the key-line key, which DecryptXML decrypts to
        /// recover the key used by EncryptXDocument.
        /// </summary>
        private void WriteXML(string text, string FilePath)
        {
            if (text.Length == 0) return;

            string KeyTextKey = Utilities.Security.Decrypt("ENCRYPTED_KEY_PLACEHOLDER", SQLCredentials.Instance.Salt);
            string rowEncrypted0 = Utilities.Security.Encrypt(SQLCredentials.Instance.Salt, KeyTextKey);
            // The text from EncryptXDocument ends with "\n", so the key lands alone on the final
            // line, where DecryptXML looks for it.
            text += string.Format("{0}", rowEncrypted0);

            // The second StreamWriter argument opens the file in append mode, so existing content
            // is kept and the new block is added after it.
            using (StreamWriter outputFile = new StreamWriter(FilePath, true))
            {
                outputFile.Write(text);
            }

        }

        /// <summary>
        /// Saves all pending in-memory changes and reloads, the same final step SaveBtn_Click
        /// offers.
        /// </summary>
        private void SaveChangesBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mbResult = MessageBox.Show(string.Format("Save the changes?"), "Save Changes", MessageBoxButton.YesNo);
            if (mbResult == MessageBoxResult.Yes)
            {
                SaveChangesToDatabase();
                RefreshData();
            }
        }

        /// <summary>
        /// Compares the in-memory groups with a fresh database read and writes the difference:
        /// creates for new groups and new distributors, updates for changed rows and distributors,
        /// then queued deletes. Each database read is retried every _repeatTime ms until it returns
        /// non-null.
        /// </summary>
        private void SaveChangesToDatabase()
        {
            Dictionary<string, FreightData> DB_FreightData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightData("FreightData");
            while (DB_FreightData == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    Console.Beep();
                }
                DB_FreightData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightData("FreightData");
            }
            List<FreightGroupData> DB_FreightGroupData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightGroupData_List(PlayDesigner.Data_Structures.PDU.Instance.FGD_TableName);
            while (DB_FreightGroupData == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    Console.Beep();
                }
                DB_FreightGroupData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightGroupData_List(PlayDesigner.Data_Structures.PDU.Instance.FGD_TableName);
            }

            // The database rows are indexed by ID keeping the first record for each ID;
            // FGD_Dictionary collects the in-memory rows whose values differ.
            Dictionary<int, FreightGroupData> DB_FGD_Dictionary = new Dictionary<int, FreightGroupData>();
            Dictionary<int, FreightGroupData> FGD_Dictionary = new Dictionary<int, FreightGroupData>();

            foreach (FreightGroupData data in DB_FreightGroupData)
            {
                if (!DB_FGD_Dictionary.ContainsKey(data.ID))
                    DB_FGD_Dictionary.Add(data.ID, data);
            }
            
            List<FreightRepData> DB_FreightRepData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightRepData_List("FreightRepData");
            while (DB_FreightRepData == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    Console.Beep();
                }
                DB_FreightRepData = PlayDesigner.Utilities.SQL_Quavivan.GetFreightRepData_List("FreightRepData");
            }

            // The same ID index and change collection are set up for distributors.
            Dictionary<int, FreightRepData> DB_FRD_Dictionary = new Dictionary<int, FreightRepData>();
            Dictionary<int, FreightRepData> FRD_Dictionary = new Dictionary<int, FreightRepData>();

            foreach (FreightRepData data in DB_FreightRepData)
            {
                if (!DB_FRD_Dictionary.ContainsKey(data.ID))
                    DB_FRD_Dictionary.Add(data.ID, data);
            }

            Dictionary<string, FreightData> FD_AddToDatabase = new Dictionary<string, FreightData>();

            foreach (KeyValuePair<string, FreightData> kvp in _FreightData)
            {
                // Groups are matched by name: any in-memory group whose name is absent from the
                // database counts as new, with its rows and distributors.
                if (!DB_FreightData.ContainsKey(kvp.Key))
                {
                    FD_AddToDatabase.Add(kvp.Key, kvp.Value);
                }
            }

            Dictionary<string, List<FreightGroupData>> FGD_AddToDatabase = new Dictionary<string, List<FreightGroupData>>();
            Dictionary<string, List<FreightRepData>> FRD_AddToDatabase = new Dictionary<string, List<FreightRepData>>();

            foreach (KeyValuePair<string, FreightData> kvp in _FreightData)
            {
                foreach (FreightGroupData _Data in kvp.Value.Rows)
                {
                    if (DB_FGD_Dictionary.ContainsKey(_Data.ID))
                    {
                        // A row counts as changed when its group, Min, Max or quote differs from
                        // the database record with the same ID; rows whose ID is not in the
                        // database are not collected here.
                        if (((DB_FGD_Dictionary[_Data.ID].FreightGroup != kvp.Key) || (DB_FGD_Dictionary[_Data.ID].Min != _Data.Min) || (DB_FGD_Dictionary[_Data.ID].Max != _Data.Max) || (DB_FGD_Dictionary[_Data.ID].FreightQuote != _Data.FreightQuote)) &&
                            !FGD_Dictionary.ContainsKey(_Data.ID))
                        {
                            FGD_Dictionary.Add(_Data.ID, _Data);
                        }
                    }
                }
                foreach (KeyValuePair<string, FreightRepData> _Data in kvp.Value.Distributors)
                {
                    if (DB_FRD_Dictionary.ContainsKey(_Data.Value.ID))
                    {
                        // A distributor counts as changed when its group, abbreviation, account
                        // number or territories differ from the database record with the same ID.
                        if (((DB_FRD_Dictionary[_Data.Value.ID].FreightGroup != _Data.Value.FreightGroup) || (DB_FRD_Dictionary[_Data.Value.ID].Abbrev != _Data.Value.Abbrev) || (DB_FRD_Dictionary[_Data.Value.ID].AccountNum != _Data.Value.AccountNum) || (DB_FRD_Dictionary[_Data.Value.ID].Territories != _Data.Value.Territories)) &&
                            !FRD_Dictionary.ContainsKey(_Data.Value.ID))
                        {
                            FRD_Dictionary.Add(_Data.Value.ID, _Data.Value);
                        }
                    }
                    else if (_Data.Value.ID == -1 && DB_FreightData.ContainsKey(kvp.Key))
                    {
                        // New distributors (ID -1) are queued only for groups that already exist
                        // in the database; for a new group they are created with the group itself,
                        // so they are not created twice.
                        if (!FRD_AddToDatabase.ContainsKey(kvp.Key)) FRD_AddToDatabase.Add(kvp.Key, new List<FreightRepData>());
                        FRD_AddToDatabase[kvp.Key].Add(_Data.Value);
                    }
                }
            }

            if (FD_AddToDatabase.Count != 0)
            {
                foreach (FreightData _Data in FD_AddToDatabase.Values)
                {
                    // A group found missing by name is created with all its rows and distributors
                    // only when its ID is -1; otherwise it is sent as an update.
                    if (_Data.ID == -1)
                    {
                        PlayDesigner.Utilities.SQL_Quavivan.CreateFreightData(_Data);

                        foreach (FreightGroupData _rData in _Data.Rows)
                        {
                            PlayDesigner.Utilities.SQL_Quavivan.CreateFreightGroupData(_rData);
                        }
                        foreach (FreightRepData _rData in _Data.Distributors.Values)
                        {
                            PlayDesigner.Utilities.SQL_Quavivan.CreateFreightRepData(_rData);
                        }
                    }
                    else PlayDesigner.Utilities.SQL_Quavivan.UpdateFreightData(_Data);
                }
            }

            if (FGD_Dictionary.Count != 0)
            {
                foreach (FreightGroupData _Data in FGD_Dictionary.Values)
                {
                    if (_Data.ID == -1) PlayDesigner.Utilities.SQL_Quavivan.CreateFreightGroupData(_Data);
                    else PlayDesigner.Utilities.SQL_Quavivan.UpdateFreightGroupData(_Data);
                }
                // Different beep pitches signal which kind of write ran: 1400 for rows, 1200 for
                // distributors and 1000 for group deletes.
                Console.Beep(1400, 40);
            }

            if (FRD_Dictionary.Count != 0)
            {
                foreach (FreightRepData _Data in FRD_Dictionary.Values)
                    {
                        if (_Data.ID == -1) PlayDesigner.Utilities.SQL_Quavivan.CreateFreightRepData(_Data); 
                        else PlayDesigner.Utilities.SQL_Quavivan.UpdateFreightRepData(_Data);
                    }
                Console.Beep(1200, 40);
            }

            // Distributors added to existing groups are created last, after the updates.
            foreach (List<FreightRepData> list in FRD_AddToDatabase.Values)
            {
                foreach (FreightRepData _Data in list) PlayDesigner.Utilities.SQL_Quavivan.CreateFreightRepData(_Data);
            }

            if (_FreightRepDataToDelete.Count > 0)
            {
                bool success = PlayDesigner.Utilities.SQL_Quavivan.DeleteFreightRepData(_FreightRepDataToDelete);
                // The pending distributor deletes are kept after a failed call and sent again on
                // the next save.
                if (success) _FreightRepDataToDelete.Clear();

            }

            if (_FreightDataToDelete.Count > 0)
            {
                bool success = false;
                bool success2 = false;

                foreach(FreightData _Data in _FreightDataToDelete)
                {
                    // A removed group is deleted by name from all three tables: the group record,
                    // its rows and its distributors.
                    PlayDesigner.Utilities.SQL_Quavivan.DeleteFreightDatabyGroupName(_Data.GroupName); 
                    success = PlayDesigner.Utilities.SQL_Quavivan.DeleteFreightGroupDataByGroup(_Data.GroupName);
                    success2 = PlayDesigner.Utilities.SQL_Quavivan.DeleteFreightRepDataByGroup(_Data.GroupName);
                }
                // The group queue is cleared only when both flags are true; on failure the groups
                // are sent again on the next save.
                if (success & success2) _FreightDataToDelete.Clear();
                Console.Beep(1000, 40);

            }

        }

        /// <summary>
        /// Ends the application by terminating the current process at once through Process.Kill.
        /// </summary>
        public static void KillApp()
        {
            Process.GetCurrentProcess().Kill();

            GC.Collect();

            Application.Current.Shutdown();
        }
    }
}
