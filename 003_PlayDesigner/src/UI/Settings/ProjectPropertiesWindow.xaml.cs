/*
 * Edits the shared project record ProjectProperties.Instance in a WPF dialog. Most fields reach it
 * through XAML bindings on the DataStructures provider. Project type, safety standard, the save
 * option and the advanced playground flag are copied over only when OK is clicked. Both
 * constructors call RunCommonTasks, which builds the controls, fills the sales-taker list from the
 * designer table and the sales-rep list from distributor contacts cached on the MainWindow, and
 * shows or hides panels by user role and purchase state. The selection handlers write chosen names
 * to the record at once, and Cancel only closes with a false result, undoing nothing already
 * written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using PlayDesigner.Utilities;
using System.Runtime.CompilerServices;
using SQLTables;
using System.ComponentModel;
using PlayDesigner.Data_Structures;

#nullable enable
namespace PlayDesigner.UI.Settings
{
    #region PROJECT PROPERTIES WINDOW

    /// <summary>
    /// Specifies the properties for a play system project.
    /// </summary>
    public partial class ProjectPropertiesWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Contains error information if a user input a wrong value within a field.
        /// </summary>
        #region ERROR INFORMATION STRING PROPERTY

        public string ErrorMessage { get; set; }

        #endregion

        /// <summary>
        /// Returns whether the window is valid, based on the project name
        /// the user entered.
        /// </summary>
        #region VALIDATION PROPERTY

        public bool IsValid
        {
            // True as soon as the project name box holds at least one character; IsValidUpdate
            // raises PropertyChanged for this name so bindings read it again after each edit.
            get
            {
                if (tbProjectName.Text.Length == 0)
                    return false;
                else
                    return true;
            }
        }

        #endregion

        /// <summary>
        /// Specifies the ASTM safety standard is used.
        /// </summary>
        #region USE ZONE PROPERTY

        private bool _UseZone;
        /// <summary>
        /// Plain stored flag: btnOk_Click sets it from the radio buttons, and it keeps its old
        /// value if neither button is checked.
        /// </summary>
        public bool UseZone
        {
            get { return _UseZone; }
            set { _UseZone = value; }
        }

        #endregion

        /// <summary>
        /// Constructors for when this window is called in specific ways.
        /// </summary>
        #region Constructors
        private MainWindow _MainWindow;
        /// <summary>
        /// Per-field validity flags handed in by the order-review constructor; it is also passed on
        /// to every delivery-address dialog opened here, and stays empty when the first constructor
        /// is used.
        /// </summary>
        List<bool> _ValidationList = new List<bool>();
        /// <summary>
        /// Role name compared case-insensitively in RunCommonTasks to decide whether the order date
        /// shows; the order-review constructor leaves it at "Rep".
        /// </summary>
        string _User = "Rep";
        /// <summary>
        /// Maps a trimmed project-type name to its position in ProjectTypeCb, so a stored type can
        /// be turned back into a selected index.
        /// </summary>
        Dictionary<string, int> ProjectTypeDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Field initializers run before the constructor body, so this database query happens on
        /// every construction, before the controls exist; a null result becomes an empty list.
        /// </summary>
        List<ListType> ProjectTypeList = SQL_Quavivan.GetListTypeFromDatabase("ProjectType") ?? new List<ListType>();
        List<QuavivanDesigner> _QuavivanDesigners = new List<QuavivanDesigner>();
        List<DistributorContact> _SalesReps = new List<DistributorContact>();
        int _CurrentSeed = 0;
        string _CurrentHex = string.Empty;
        string _SeedNumber = string.Empty;
        string _HexNumber = string.Empty;
        /// <summary>
        /// Revision letter appended to every generated project number.
        /// </summary>
        string _CurrentRev = "A";

        /// <summary>
        /// For when this window is used for the default project properties.
        /// This is carried through to the mainwindow 
        /// creation widow where all seems of the program is created.
        /// </summary>
        public ProjectPropertiesWindow(string user, MainWindow mw)
        {
            _User = user;
            _MainWindow = mw;

            if (OrderDateStack != null)
            {
                OrderDateStack.Visibility = Visibility.Hidden;
            }
            // Must come before any control is touched, because it runs InitializeComponent, which
            // creates the named controls.
            RunCommonTasks();
            
            Uri Uri1 = new Uri("../Images/ContextMenu/DotDotDot.png", UriKind.Relative);
            BitmapImage myImg1 = new BitmapImage(Uri1);

            // Add a context menu to the Project Number Textbox.
            ContextMenu CM1 = new ContextMenu { FontWeight = FontWeights.Normal };
            // A right-click menu on the project number box offers a single item that fills in a
            // generated number through PnMenu_Click.
            MenuItem PnMI = new MenuItem
            {
                Header = String.Format("Generate Number"),
                Icon = new Image()
                {
                    Source = myImg1,
                    Width = 20,
                    Height = 20,
                    Stretch = Stretch.UniformToFill
                },
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Bold,
            };

            PnMI.Click += PnMenu_Click;
            CM1.Items.Add(PnMI);
            tbProjectNumber.ContextMenu = CM1;
            // Position counter for ProjectTypeCb. It is not advanced for a skipped "Not
            // Specified", because the combo loop below skips that entry too. It is advanced for a
            // duplicate name, because the combo loop adds duplicates. For types Not Specified,
            // Park, School seen by a non-Quavivan Rep, Park gets 0 and School gets 1; for anyone
            // else they get 0, 1 and 2.
            int index = 0;
            foreach (ListType LT in ProjectTypeList)
            {
                if (!ProjectTypeDictionary.ContainsKey(LT.Type.Trim()))
                {
                    if ((PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") && (user == "Rep"))
                        if (LT.Type == "Not Specified")
                        {
                            continue;
                        }

                    ProjectTypeDictionary.Add(LT.Type.Trim(), index);
                }
                index++;
            }
            // Fills the combo in the same order and with the same skip rule as the dictionary
            // above, so a dictionary value is the item's index; the item text stays untrimmed.
            ProjectTypeCb.Items.Clear();
            foreach (ListType LT in ProjectTypeList)
            {
                // Non-Quavivan users opened as "Rep" never see "Not Specified".
                if ((PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") && (user == "Rep"))
                    if (LT.Type == "Not Specified")
                    {
                        continue;
                    }

                ComboBoxItem cbi = new ComboBoxItem { Content = LT.Type };
                ProjectTypeCb.Items.Add(cbi);
            }

            // Preselects the type already stored on the project; if it is not in the list, nothing
            // is selected and btnOk_Click leaves the stored type unchanged.
            if (ProjectTypeDictionary.ContainsKey(ProjectProperties.Instance.ProjectType.Trim()))
                ProjectTypeCb.SelectedIndex = ProjectTypeDictionary[ProjectProperties.Instance.ProjectType.Trim()];

            // The radio button captions come from the standards table: any entry containing "ASTM"
            // or "CSA" becomes the caption, and a later match overwrites an earlier one.
            List<ListType> ProjectStandardList =
                SQL_Quavivan.GetAllListTypesFromDatabase("ProjectStandard") ?? new List<ListType>();
            foreach (ListType L in ProjectStandardList)
            {
                if (L.Type.Contains("ASTM"))
                    rbASTM.Content = L.Type;
                if (L.Type.Contains("CSA"))
                    rbCSA.Content = L.Type;
            }

            if (PDU.Instance.AgentsOfDiscovery == true)
                PlaygroundAdvSwitch.IsChecked = true;
            else
                PlaygroundAdvSwitch.IsChecked = false;
        }

        private void PnMenu_Click(object sender, RoutedEventArgs e)
        {
            // The seed falls in 100000..999999, whose hex form is 0x186A0..0xF423F, so it always
            // has five hex digits. For example, 500000 becomes "7A120" and the box shows "7A120A".
            _CurrentSeed = Convert.ToInt32(GetRandomNumber(100000, 999999));
            _SeedNumber = _CurrentSeed.ToString();

            _CurrentHex = _CurrentSeed.ToString("X");
            _HexNumber = _CurrentHex.ToString();

            tbProjectNumber.Text = _CurrentHex.ToString() + _CurrentRev;
        }

        /// <summary>
        /// Scales NextDouble, which lies in [0,1), onto the span and rounds to a whole number, so
        /// both ends can come out. A new Random is built on each call.
        /// </summary>
        public static double GetRandomNumber(double minimum, double maximum)
        {     
            Random random = new Random();
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum,0);
        }

        /// <summary>
        /// For when this window is used from the order review window
        /// when a user is correcting the mandotory fields.
        /// </summary>
        public ProjectPropertiesWindow(List<bool> validationList)
        {
            _ValidationList = validationList;
            // Takes the first open MainWindow; First throws if none is open, so this constructor
            // needs the main window to exist.
            _MainWindow = Application.Current.Windows.OfType<MainWindow>().First();
            RunCommonTasks();
            ColorValidationFields(_ValidationList);

            // Any flags at all open the delivery-address dialog modally from the constructor, so
            // it appears before this window is shown.
            if(_ValidationList.Count > 0)
            {
                Forms.DeliveryAddressWindow da = new Forms.DeliveryAddressWindow(_ValidationList);
                da.ShowDialog();                
            }
        }

        /// <summary>
        /// Static, so every instance of this window shares one settings object for the save
        /// checkbox.
        /// </summary>
        private static PlayDesignerData.GlobalPlayDesignerConfigSettings _Global = new PlayDesignerData.GlobalPlayDesignerConfigSettings();

        /// <summary>
        /// Delay in milliseconds before the single retry of the designer query in RunCommonTasks.
        /// </summary>
        private static int _repeatTime = 200;
        private static bool _debugBeep = true;
        /// <summary>
        /// Runs all common tasks when window is initialized
        /// regardless of how it is called.
        /// </summary>
        private void RunCommonTasks()
        {
            InitializeComponent();
            tbProjectName.Focus();

            // Points the XAML data provider at the singleton, so bound fields read and write
            // ProjectProperties.Instance directly.
            ObjectDataProvider dsObjProv = this.FindResource("DataStructures") as ObjectDataProvider;
            dsObjProv.ObjectInstance = ProjectProperties.Instance;

            // The two buttons are set as opposites of one stored flag; the Checked and Unchecked
            // handlers write any later change straight back to ProjectProperties.Instance.
            rbASTM.IsChecked = ProjectProperties.Instance.ASTMUseZone;
            rbCSA.IsChecked = ! ProjectProperties.Instance.ASTMUseZone;

            cbSave.IsChecked = _Global.PlayDesignerConfigSettings.SystemSave;

            /// Get User Information
            _QuavivanDesigners = SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners");
            // A null result is retried once after 200 ms, with a beep while _debugBeep is set; if
            // it is still null, the designer list is empty.
            if (_QuavivanDesigners == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    System.Console.Beep();
                }
                _QuavivanDesigners =
                    SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners") ?? new List<QuavivanDesigner>();
            }

            SalesTakerCb.Items.Clear();
            foreach (QuavivanDesigner e in _QuavivanDesigners)
            {
                string fname = Utilities.Utilities.CapitalizeWords(e.FirstName);
                string lname = Utilities.Utilities.CapitalizeWords(e.LastName);
                string name = string.Format("{0} {1}", fname, lname);
                // The designer object rides in Tag, so SalesTakerCb_SelectionChanged can read the
                // raw names back from the selection.
                SalesTakerCb.Items.Add(new ComboBoxItem { Content = name, Tag = e });
            }

            // The dealer's company name is the key into DistributorContacts. One name is replaced
            // before the lookup, which also makes bUserIsNotQuavivanRep false for that dealer.
            string repOfCompany = DealerInformation.Instance.CompanyName;
            if (repOfCompany == "Belrerio Craft, Inc.")
                repOfCompany = "Quavivan Systems";


            // Contacts are cached on the main window and fetched only while that cache is empty,
            // so later openings reuse the loaded set.
            if (_MainWindow.DistributorContacts.Count == 0)
            {
                _MainWindow.DistributorContacts = SQL_Quavivan.GetDistributorContacts("DistributorContacts");

                if (_MainWindow.DistributorContacts == null)
                {
                    Utilities.Utilities.ThreadDelay();

                    _MainWindow.DistributorContacts = SQL_Quavivan.GetDistributorContacts("DistributorContacts") ?? new Dictionary<string, List<DistributorContact>>();
                }

                // The extension table supplies the Sales and Admin flags, matched to each contact
                // by ID. Contacts with no matching ID keep the flags they already have.
                Dictionary<string, DistributorContact> DCExtension = SQL_Quavivan.GetDistributorContactsExt("DistributorContacts.Ext");
                if (DCExtension == null)
                {
                    Utilities.Utilities.ThreadDelay();

                    DCExtension = SQL_Quavivan.GetDistributorContactsExt("DistributorContacts.Ext") ?? new Dictionary<string, DistributorContact>();
                }
                foreach (KeyValuePair<string, List<DistributorContact>> item in _MainWindow.DistributorContacts)
                {
                    for (int i = 0; i < item.Value.Count(); i++)
                    {
                        var dc = item.Value[i];
                        if (DCExtension.ContainsKey(dc.ID))
                        {
                            dc.Sales = DCExtension[dc.ID].Sales;
                            dc.Admin = DCExtension[dc.ID].Admin;
                        }
                    }
                }
            }

            if (_MainWindow.DistributorContacts.ContainsKey(repOfCompany))
            {
                _SalesReps = _MainWindow.DistributorContacts[repOfCompany];

                if (_SalesReps != null)
                {
                    // Reps are listed in order of last name.
                    IOrderedEnumerable<DistributorContact> orderedContacts =
                        _SalesReps.Cast<DistributorContact>()
                         .OrderBy(contact => contact.Contact_Last_Name);

                    // True for any company whose name lacks "Quavivan"; those companies list only
                    // contacts flagged Sales, while a Quavivan company lists every contact.
                    bool bUserIsNotQuavivanRep = !repOfCompany.Contains("Quavivan");

                    SalesRepCb.Items.Clear();
                    foreach (DistributorContact dc in orderedContacts)
                    {
                        /// We only want to show sales people who are reps associated 
                        /// with specific distributors - quavivan alone can have both
                        if (bUserIsNotQuavivanRep)
                        {
                            if (dc.Sales)
                            {
                                string fname = Utilities.Utilities.CapitalizeWords(dc.Contact_First_Name);
                                string lname = Utilities.Utilities.CapitalizeWords(dc.Contact_Last_Name);
                                SalesRepCb.Items.Add(new ComboBoxItem
                                {
                                    Content = String.Format("{0} {1}", fname, lname),
                                    Tag = dc
                                });
                            }
                        }
                        else
                        {
                            string fname = Utilities.Utilities.CapitalizeWords(dc.Contact_First_Name);
                            string lname = Utilities.Utilities.CapitalizeWords(dc.Contact_Last_Name);
                            SalesRepCb.Items.Add(new ComboBoxItem
                            {
                                Content = String.Format("{0} {1}", fname, lname),
                                Tag = dc
                            });
                        }
                    }
                }
                else
                {
                    // With no contact list, the dropdown is hidden and the rep name boxes are made
                    // editable so the names can be typed in by hand.
                    SalesRepDropDownStack.Visibility = Visibility.Hidden;

                    SalesRepFirstNameTb.IsHitTestVisible = true;
                    SalesRepFirstNameTb.IsReadOnly = false;
                    SalesRepLastNameTb.IsHitTestVisible = true;
                    SalesRepLastNameTb.IsReadOnly = false;
                }
            }
            else
            {
                // Same fallback when the company has no entry in the contact cache.
                SalesRepDropDownStack.Visibility = Visibility.Hidden;

                SalesRepFirstNameTb.IsHitTestVisible = true;
                SalesRepFirstNameTb.IsReadOnly = false;
                SalesRepLastNameTb.IsHitTestVisible = true;
                SalesRepLastNameTb.IsReadOnly = false;
            }
            tbProjectName.Focus();
            // Only the Developer, Administrator and Sold roles see the order date, whatever their
            // letter case.
            if (((_User.ToUpper() == "DEVELOPER") || (_User.ToUpper() == "ADMINISTRATOR")) || (_User.ToUpper() == "SOLD"))
            {
                OrderDateStack.Visibility = Visibility.Visible;
            }
            else
            {
                OrderDateStack.Visibility = Visibility.Hidden;
            }


            if (ProjectNameStack != null)
            {
                // Notes start collapsed, and NotesBtn_Click toggles them. The notes box is taller,
                // 426 against 217, when there is no purchase ID, because the purchase panel then
                // stays hidden.
                ProjectNotesStack.Visibility = Visibility.Collapsed;
                PurchaseDataStack.Visibility = Visibility.Collapsed;

                if (ProjectProperties.Instance.PurchaseID == string.Empty)
                {
                    tbProjectNotes.Height = 426;
                    PurchaseDataStack.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tbProjectNotes.Height = 217;
                    PurchaseDataStack.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion end: Constructors.

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; IsValidUpdate is its only caller
        /// here.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// If a user input and havent entered all the data, the fields will be colored red.
        /// </summary>
        /// <param name="validationList"></param>
        #region COLORVALIDATIONFIELDS

        private void ColorValidationFields(List<bool> validationList)
        {
        }

        #endregion end: COLORVALIDATIONFIELDS

        #region TEXT CHANGED EVENT HANDLER

        /// <summary>
        /// Gives the box a normal gray border of width 1 once it holds two or more characters; with
        /// zero or one character, such as "A", it shows a red border of width 2.
        /// </summary>
        private void Field_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                var textBox = sender as TextBox;
                /// Return brush color back to normal when user
                /// enters values.
                if (textBox.Text.Length > 1)
                {
                    textBox.BorderThickness = new Thickness(1);
                    textBox.BorderBrush = PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFABADB3");
                }
                else if (textBox.Text.Length <= 1)
                {
                    textBox.BorderThickness = new Thickness(2);
                    textBox.BorderBrush = new SolidColorBrush(Colors.Red);
                }
            }
        }

        #endregion end: TEXT CHANGED EVENT HANDLER

        private void IsValidUpdate(object sender, TextChangedEventArgs e)
        {
            NotifyPropertyChanged("IsValid");
        }



        private void btnInstallationAddress_Click(object sender, RoutedEventArgs e)
        {
            InstallationAddressWindow iaw = new InstallationAddressWindow();
            iaw.ShowDialog();
        }

        /// <summary>
        /// Together with rbASTM_Unchecked, keeps the stored ASTM flag in step with the ASTM button;
        /// choosing CSA unchecks ASTM and clears the flag.
        /// </summary>
        private void rbASTM_Checked(object sender, RoutedEventArgs e)
        {
            ProjectProperties.Instance.ASTMUseZone = true;
        }

        private void rbASTM_Unchecked(object sender, RoutedEventArgs e)
        {
            ProjectProperties.Instance.ASTMUseZone = false;
        }

        /// <summary>
        /// Passes on the same validation flags that the order-review constructor received; they are
        /// empty when the first constructor was used.
        /// </summary>
        private void DeliveryAddressBtn_Click(object sender, RoutedEventArgs e)
        {
            Forms.DeliveryAddressWindow da = new Forms.DeliveryAddressWindow(_ValidationList);
            da.ShowDialog();
        }

        private void NotesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectNotesStack.Visibility == Visibility.Collapsed)
            {
                NotesBtn.Content = "Notes < <";
                ProjectNotesStack.Visibility = Visibility.Visible;
            }
            else
            {
                NotesBtn.Content = "Notes > >";
                ProjectNotesStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the controls that have no binding into their stores before closing.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            if (rbASTM.IsChecked == true)
                _UseZone = true;
            else if (rbCSA.IsChecked == true)
                _UseZone = false;

            // Saves the save-option checkbox into the shared settings object, then persists the
            // application settings; an unset checkbox counts as false.
            _Global.PlayDesignerConfigSettings.SystemSave = Convert.ToBoolean(cbSave.IsChecked);
            PlayDesigner.Properties.Settings.Default.Save();

            // Stores the selected item's text as the project type, untrimmed; with nothing
            // selected, the old type is kept.
            if (ProjectTypeCb.SelectedIndex != -1)
                ProjectProperties.Instance.ProjectType = ((ComboBoxItem)ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex]).Content.ToString();

            if (PlaygroundAdvSwitch.IsChecked == true)
                PDU.Instance.AgentsOfDiscovery = true;
            else
                PDU.Instance.AgentsOfDiscovery = false;

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only reports false; values already written through bindings or the selection
            // handlers stay on the project.
            DialogResult = false;
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void SalesTakerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check skips events raised while the named field is not yet assigned during
            // InitializeComponent.
            if (sender is ComboBox && SalesTakerCb != null)
            {
                ComboBox cb = (ComboBox)sender;
                string s = ((ComboBoxItem)cb.Items[cb.SelectedIndex]).Content.ToString();

                ComboBoxItem selectedItem = (ComboBoxItem)cb.Items[cb.SelectedIndex];
                QuavivanDesigner PD = selectedItem.Tag as QuavivanDesigner;
                if (PD != null)
                {
                    // Capitalizes the designer's names before showing them and storing them as the
                    // project's sales taker.
                    string fname = Utilities.Utilities.CapitalizeWords(PD.FirstName);
                    string lname = Utilities.Utilities.CapitalizeWords(PD.LastName);
                    SalesTakerFirstNameTb.Text = fname;
                    SalesTakerLastNameTb.Text = lname;

                    ProjectProperties.Instance.SalesTakerFirstName = fname;
                    ProjectProperties.Instance.SalesTakerLastName = lname;
                }
            }
        }

        /// <summary>
        /// Mirrors SalesTakerCb_SelectionChanged for distributor contacts: the chosen rep's
        /// capitalized names go to the text boxes and become the project's sales-responsible names.
        /// </summary>
        private void SalesRepCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && SalesRepCb != null)
            {
                ComboBox cb = (ComboBox)sender;
                string s = ((ComboBoxItem)cb.Items[cb.SelectedIndex]).Content.ToString();

                ComboBoxItem selectedItem = (ComboBoxItem)cb.Items[cb.SelectedIndex];
                DistributorContact dc = selectedItem.Tag as DistributorContact;

                if (dc != null)
                {
                    string fname = Utilities.Utilities.CapitalizeWords(dc.Contact_First_Name);
                    string lname = Utilities.Utilities.CapitalizeWords(dc.Contact_Last_Name);
                    SalesRepFirstNameTb.Text = fname;
                    SalesRepLastNameTb.Text = lname;

                    ProjectProperties.Instance.SalesResponsibleFirstName = fname;
                    ProjectProperties.Instance.SalesResponsibleLastName = lname;
                }
            }
        }
    }

    #endregion end: PROJECT PROPERTIES WINDOW
}
