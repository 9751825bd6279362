/*
 * Shows the component and mesh revision notes of one file as two lists of rows, and lets
 * developers and administrators edit them, add new ones and save them to XML. The constructor
 * takes the file's notes from the main window, fills revision gaps for those user types and builds
 * one row per note. Each row's Edit button toggles between editing and saving; blue buttons also
 * save the matching row in the other list. On closing, those users' edits are written back into
 * the main window's global notes, a tooltip summary is rebuilt and the notes are saved to every
 * support folder that exists.
 */
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using PlayDesignerData.XML;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace LibraryManager.UI
{
    public partial class RevisionNoteWindow : Window
    {
        #region Variables and Properties
        /// <summary>
        /// Owner window that holds the shared notes data (GlobalRevisionNotes, ColorChanges_Data),
        /// the user type that gates editing, the support paths and the XML save routine.
        /// </summary>
        MainWindow _MainWindow;
        /// <summary>
        /// Working copy of this file's component notes, filled by Populate_RevisionNotesStack from
        /// the global entry whose key equals the filename. Its ComponentNotesDictionary maps a
        /// filename to a revision-keyed dictionary of notes. On close it replaces that global
        /// entry.
        /// </summary>
        private ComponentChangesData Component = new ComponentChangesData();
        /// <summary>
        /// Mesh notes of this file keyed by revision string. It starts empty and stays empty when
        /// the main window has no mesh entry for the file; the save handlers write it back into
        /// ColorChanges_Data.
        /// </summary>
        private Dictionary<string, RevisionNote> _MeshNotesDictionary = new Dictionary<string, RevisionNote>();
        /// <summary>
        /// Filename the window was opened for. It is the lookup key into both the component and the
        /// mesh dictionaries and is shown in the title.
        /// </summary>
        private string _Filename = String.Empty;
        /// <summary>
        /// Highest component revision shown or added so far, kept as a number so new rows can be
        /// numbered one above it. Zero means no component note was loaded.
        /// </summary>
        private double _MaxComponentChangeRev = 0;
        /// <summary>
        /// Highest mesh revision shown or added so far. AddComponentChangeNoteBtn_Click aligns this
        /// with the component maximum so both new rows share one revision number.
        /// </summary>
        private double _MaxMeshChangeRev = 0;
        /// <summary>
        /// Backing field for the summary text rebuilt in UpdateGlobalRevisionNotes; it stays empty
        /// until the window closes for a user who may edit.
        /// </summary>
        private string _NewToolTip = string.Empty;
        /// <summary>
        /// Button passed in by the caller. It replaces this default instance in the constructor and
        /// is turned light green once the file has component notes.
        /// </summary>
        private System.Windows.Controls.Button _SenderBtn = new Button();
        /// <summary>
        /// Summary of the newest component note and the newest mesh note, built when the window
        /// closes for a developer or administrator.
        /// </summary>
        public string NewToolTip
        {
            get { return _NewToolTip; }
            set
            {
                _NewToolTip = value;
            }
        }
        /// <summary>
        /// The caller's button that opened this window; UpdateGlobalRevisionNotes recolours it.
        /// </summary>
        public Button SenderBtn
        {
            get { return _SenderBtn; }
            set
            {
                _SenderBtn = value;
            }
        }
        #endregion Variables and Properties

        #region Constructor
        /// <summary>
        /// The order of the steps matters: the mesh dictionary must be taken first, and the gaps
        /// must be filled before populating, so that the placeholder revisions appear as rows and
        /// count toward the maximum revisions.
        /// </summary>
        public RevisionNoteWindow(MainWindow mw, string filename, Button sender)
        {
            InitializeComponent();
            
            _MainWindow = mw;
            _SenderBtn = sender;
            _Filename = filename;
            // When the main window has no mesh entry for this file, the empty dictionary from the
            // field initializer is kept, so the mesh list shows no rows.
            if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(filename))
                _MeshNotesDictionary = _MainWindow.ColorChanges_Data.MeshChangesDictionary[filename].MeshNotesDictionary;

            // The user type is compared after ToUpper, so "developer" and "Developer" also
            // qualify. Other users see the data without the placeholder repair.
            if (_MainWindow.UserInformation.UserType.ToUpper() == "DEVELOPER"
                || _MainWindow.UserInformation.UserType.ToUpper() == "ADMINISTRATOR")
                FixMissingRevisionsinData();
            
            // Builds every row and sets both maximum-revision fields. The add buttons rely on
            // those maximums.
            Populate_RevisionNotesStack(filename);

            // Both add buttons are hidden by default and shown again only for the two editing user
            // types.
            AddComponentChangeNoteBtn.Visibility = Visibility.Collapsed;
            AddMeshChangeNoteBtn.Visibility = Visibility.Collapsed;
            if (_MainWindow.UserInformation.UserType.ToUpper() == "DEVELOPER"
                || _MainWindow.UserInformation.UserType.ToUpper() == "ADMINISTRATOR")
            {
                AddComponentChangeNoteBtn.Visibility = Visibility.Visible;
                AddMeshChangeNoteBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fills gaps in revision numbering with "(Unknown)" placeholder notes dated now. It covers
        /// every file in the global data, not just this one. Component notes are filled up to the
        /// larger of the component and mesh maximums. Mesh notes are filled below their own
        /// maximum, and then up to the file's combined maximum. Example: component revisions {2,5}
        /// and mesh {3} give a combined 5. The component gains 3 and 4, the mesh gains 2, then 4
        /// and 5.
        /// </summary>
        private void FixMissingRevisionsinData()
        {
            // Combined maximum revision per filename. It is recorded only for files that have a
            // component note list under their own name, and the mesh pass reads it.
            Dictionary<string, int> _FilenameRevisionCount = new Dictionary<string, int>();
            foreach (ComponentChangesData cd in _MainWindow.GlobalRevisionNotes.Values)
            {
                // Highest mesh revision of this file. It stays 0 when the file has no mesh entry.
                int meshmax = 0;
                if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(cd.FileName))
                {
                    foreach (KeyValuePair<string, RevisionNote> _Mesh in _MainWindow.ColorChanges_Data.MeshChangesDictionary[cd.FileName].MeshNotesDictionary)
                    {
                        // Revisions are stored as strings and parsed as whole numbers here, so the
                        // comparison is numeric and "10" counts above "9".
                        if (Convert.ToInt32(_Mesh.Value.Revision) > meshmax)
                        { meshmax = Convert.ToInt32(_Mesh.Value.Revision); }
                    }
                }

                // Only entries whose component dictionary has a list keyed by the entry's own
                // FileName are repaired or recorded.
                if (cd.ComponentNotesDictionary.ContainsKey(cd.FileName))
                {
                    int compmax = 0;
                    foreach (RevisionNote _Component in cd.ComponentNotesDictionary[cd.FileName].Values)
                    {
                        int _Rev = Convert.ToInt32(_Component.Revision);
                        if (_Rev > compmax)
                        { compmax = _Rev; }
                    }

                    // The component list is padded up to the mesh maximum too, so both lists reach
                    // the same top revision.
                    if (meshmax > compmax)
                    { compmax = meshmax; }
                    // Recorded before the zero check, so a file with no revisions at all still
                    // gets an entry of 0.
                    _FilenameRevisionCount.Add(cd.FileName, compmax);
                    if (compmax == 0) continue;
                    // Revision 1 is never filled in, and a maximum of 1 or 2 leaves nothing to
                    // fill, so gap filling starts only above 2.
                    if (_FilenameRevisionCount[cd.FileName] > 2)
                    {
                        // Walks from the top revision down to 2 and includes the top itself, which
                        // matters when that top came from the mesh list.
                        for (int i = _FilenameRevisionCount[cd.FileName]; i >= 2; i--)  // compmax to 2
                        {
                            string rev = i.ToString();
                            // Existing notes are never overwritten; only revisions missing as keys
                            // get a placeholder.
                            if (!cd.ComponentNotesDictionary[cd.FileName].ContainsKey(rev))
                            {
                                DateTime Fake = DateTime.Now;
                                // The date drops the last three characters of the current
                                // culture's default date-time text. Low priority and "(Unknown)"
                                // mark the note as filled in rather than entered.
                                RevisionNote noORno = new RevisionNote()
                                {
                                    Revision = rev,
                                    Date = Fake.ToString().Substring(0, Fake.ToString().Length - 3),
                                    Priority = "Low",
                                    Note = "(Unknown)",
                                };
                                cd.ComponentNotesDictionary[cd.FileName].Add(noORno.Revision, noORno);
                            }
                        }
                    }
                }
            }

            // FIX MESH ONLY DATA:
            foreach (KeyValuePair<string, MeshNotes> _Mesh in _MainWindow.ColorChanges_Data.MeshChangesDictionary)
            {
                // Highest revision in this mesh list, parsed as an integer like the component
                // pass.
                int meshmax = 0;
                foreach (KeyValuePair<string, RevisionNote> _MeshRevision in _Mesh.Value.MeshNotesDictionary)
                {
                    if (Convert.ToInt32(_MeshRevision.Value.Revision) > meshmax)
                    { meshmax = Convert.ToInt32(_MeshRevision.Value.Revision); }
                }
                // The top revision already exists here, so only meshmax - 1 down to 2 can be
                // missing. Example: a maximum of 5 checks 4, 3 and 2.
                if (meshmax > 2)
                {
                    for (int i = meshmax - 1; i >= 2; i--)  // meshmax - 1 to 2
                    {
                        string rev = i.ToString();
                        // Placeholders in mesh lists use the "Color" priority, which is the one
                        // that new mesh rows get.
                        if (!_Mesh.Value.MeshNotesDictionary.ContainsKey(rev))
                        {
                            DateTime Fake = DateTime.Now;
                            RevisionNote noORno = new RevisionNote()
                            {
                                Revision = rev,
                                Date = Fake.ToString().Substring(0, Fake.ToString().Length - 3),
                                Priority = "Color",
                                Note = "(Unknown)",
                            };
                            _Mesh.Value.MeshNotesDictionary.Add(noORno.Revision, noORno);
                        }
                    }
                }
                // Pads the mesh list up to the file's combined maximum when component revisions
                // reach higher than any mesh revision. Files without a recorded component maximum
                // are skipped.
                if (_FilenameRevisionCount.ContainsKey(_Mesh.Key) && _FilenameRevisionCount[_Mesh.Key] > meshmax)
                {
                    // Counts upward from 2 to the combined maximum and inclusive of it; keys added
                    // by the previous loop are skipped by the ContainsKey check.
                    for (int i = 2; i <= _FilenameRevisionCount[_Mesh.Key]; i++)  // 2 to compmax
                    {
                        string rev = i.ToString();
                        if (!_Mesh.Value.MeshNotesDictionary.ContainsKey(rev))
                        {
                            DateTime Fake = DateTime.Now;
                            RevisionNote noORno = new RevisionNote()
                            {
                                Revision = rev,
                                Date = Fake.ToString().Substring(0, Fake.ToString().Length - 3),
                                Priority = "Color",
                                Note = "(Unknown)",
                            };
                            _Mesh.Value.MeshNotesDictionary.Add(noORno.Revision, noORno);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row per note, first in the component list and then in the mesh list, and
        /// records the highest revision of each as it goes.
        /// </summary>
        private void Populate_RevisionNotesStack(string filename)
        {
            // Scans the global notes for an exact key match. Only the filename and the note
            // dictionary are taken over into the working copy; without a match the working copy
            // stays empty.
            foreach (KeyValuePair<string, ComponentChangesData> _rn in _MainWindow.GlobalRevisionNotes)
            {
                if (_rn.Key == filename)
                {
                    Component.FileName = _rn.Value.FileName;
                    Component.ComponentNotesDictionary = _rn.Value.ComponentNotesDictionary;
                    break;
                }
            }

            // No component rows are built when the dictionary has no list under this filename.
            if (Component.ComponentNotesDictionary.ContainsKey(filename))
            {
                // Rows appear in the order of the Revision strings compared as text, not as
                // numbers.
                IOrderedEnumerable<RevisionNote> sortedByRevision = Component.ComponentNotesDictionary[filename].Values.OrderBy(item => item.Revision);
                foreach (RevisionNote note in sortedByRevision)
                {
                    // The maximum is computed over all notes regardless of display order. The <=
                    // test also records a value equal to the current maximum.
                    if (_MaxComponentChangeRev <= Convert.ToDouble(note.Revision))
                        _MaxComponentChangeRev = Convert.ToDouble(note.Revision);
                    // Loaded rows start read-only, and their Edit buttons use the list-only
                    // handler.
                    CreateComponentChangeLineItem(note, false, false);
                }
            }

            // Mesh rows are ordered the same way, by Revision text.
            IOrderedEnumerable<RevisionNote> sortedMeshItems = _MeshNotesDictionary.Values.OrderBy(item => item.Revision);
            foreach (RevisionNote note in sortedMeshItems)
            {
                // Tracks the highest mesh revision, which is needed to number the next mesh row.
                if (_MaxMeshChangeRev <= Convert.ToDouble(note.Revision))
                    _MaxMeshChangeRev = Convert.ToDouble(note.Revision);
                CreateMeshChangeLineItem(note, false, false);
            }
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Adds one row to the component list. The row holds Revision, Date, Priority and Notes
        /// controls, plus an Edit button for the two editing user types. edit makes Date, Notes and
        /// Priority editable at once and labels the button "Save". syncSave chooses the handler
        /// that also saves the matching mesh row, shown as a light blue button.
        /// </summary>
        private void CreateComponentChangeLineItem(RevisionNote note, bool edit, bool syncSave)
        {
            // The horizontal panel's child order is relied on elsewhere: index 0 is the Revision
            // box and index 4 is the Edit button, which the cross-list lookups search for.
            StackPanel LineItem = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 3, 0, 0),
            };

            // The revision box is read-only even in edit mode, so a row's revision number cannot
            // be changed here; it is the key used to find the note on save.
            TextBox Revision = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Text = note.Revision,
                Width = Revision_Column.Width,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
            };
            LineItem.Children.Add(Revision);

            TextBox Date = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Text = note.Date,
                Width = Date_Column.Width,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
            };
            // Date stays read-only unless the row is created in edit mode or its Edit button is
            // pressed.
            if (edit) Date.IsReadOnly = false; 
            LineItem.Children.Add(Date);

            // Priority is shown disabled until the row is edited. Its width comes from the
            // matching header element, as for the other columns.
            ComboBox Priority = new ComboBox()
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                Width = Priority_Column.Width,
                BorderThickness = new Thickness(0, 0, 0, 0),
                IsEnabled = false,
            };
            // Items are added as High, Low, Color, and the switch below relies on these index
            // positions.
            Priority.Items.Add(new ComboBoxItem()
            {
                Content = "High"
            });
            Priority.Items.Add(new ComboBoxItem()
            {
                Content = "Low"
            });
            Priority.Items.Add(new ComboBoxItem()
            {
                Content = "Color"
            });
            // A priority outside the three names leaves nothing selected.
            switch (note.Priority)
            {
                case "High": Priority.SelectedIndex = 0; break;
                case "Low": Priority.SelectedIndex = 1; break;
                case "Color": Priority.SelectedIndex = 2; break;
            }
            if (edit)
            {
                Priority.IsEnabled = true;
            }
            LineItem.Children.Add(Priority);

            // Notes is 45 narrower than its column: 40 for the Edit button plus its left margin of
            // 5.
            TextBox Notes = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Text = note.Note,
                Width = Note_Column.Width - 45,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
            };
            if (edit) Notes.IsReadOnly = false;          
            LineItem.Children.Add(Notes);

            // Only developers and administrators get an Edit button, so other users' rows can't be
            // changed.
            if (_MainWindow.UserInformation.UserType.ToUpper() == "DEVELOPER"
                || _MainWindow.UserInformation.UserType.ToUpper() == "ADMINISTRATOR")
            {
                // The Tag list is ordered Revision, Date, Notes, Priority, which differs from the
                // on-screen order; every handler reads fields by these indexes.
                Button EditButton = new Button()
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = FontWeights.Normal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Content = "Edit",
                    Width = 40,
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(5, 3, 5, 3),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Tag = new List<Object> { Revision, Date, Notes, Priority },
                };
                // Rows added through the add button get the handler that also saves the matching
                // mesh row. After one save that handler swaps itself for the list-only one.
                if (syncSave)
                {
                    EditButton.Click += EditComponentNoteBtn_Click;
                    EditButton.Background = Brushes.LightBlue;
                }
                else
                {
                    EditButton.Click += EditComponentNoteOnlyBtn_Click;
                    EditButton.Background = Brushes.LightGreen;
                }
                // A row created in edit mode starts with "Save", so its first click saves instead
                // of entering edit mode.
                if (edit) EditButton.Content = "Save";
                LineItem.Children.Add(EditButton);
            }

            // Rows are appended, so newly added notes appear below the loaded ones whatever their
            // revision.
            ComponentChangesStack.Children.Add(LineItem);
        }

        /// <summary>
        /// Builds a mesh-list row with the same layout, child order and Tag order as the component
        /// rows. It differs only in the target list and in the handlers wired to the Edit button.
        /// </summary>
        private void CreateMeshChangeLineItem(RevisionNote note, bool edit, bool syncSave)
        {
            StackPanel LineItem = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 3, 0, 0),
            };

            TextBox Revision = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Text = note.Revision,
                Width = Revision_Column.Width,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
            };
            LineItem.Children.Add(Revision);

            TextBox Date = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Text = note.Date,
                Width = Date_Column.Width,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
            };
            if (edit) Date.IsReadOnly = false;        
            LineItem.Children.Add(Date);

            ComboBox Priority = new ComboBox()
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                Width = Priority_Column.Width,
                BorderThickness = new Thickness(0, 0, 0, 0),
                IsEnabled = false,
            };
            Priority.Items.Add(new ComboBoxItem()
            {
                Content = "High"
            });
            Priority.Items.Add(new ComboBoxItem()
            {
                Content = "Low"
            });
            Priority.Items.Add(new ComboBoxItem()
            {
                Content = "Color"
            });
            switch (note.Priority)
            {
                case "High": Priority.SelectedIndex = 0; break;
                case "Low": Priority.SelectedIndex = 1; break;
                case "Color": Priority.SelectedIndex = 2; break;
            }
            if (edit)
            {
                Priority.IsEnabled = true;
            }
            LineItem.Children.Add(Priority);

            TextBox Notes = new TextBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Text = note.Note,
                Width = Note_Column.Width - 45,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(5, 3, 5, 3),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Background = Brushes.Transparent,
                IsReadOnly = true,
            };
            if (edit) Notes.IsReadOnly = false;          
            LineItem.Children.Add(Notes);

            if (_MainWindow.UserInformation.UserType.ToUpper() == "DEVELOPER"
                || _MainWindow.UserInformation.UserType.ToUpper() == "ADMINISTRATOR")
            {
                Button EditButton = new Button()
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = FontWeights.Normal,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Content = "Edit",
                    Width = 40,
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(5, 3, 5, 3),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Tag = new List<Object> { Revision, Date, Notes, Priority },
                };
                // The light blue sync handler here saves the component row of the same revision
                // along with this one.
                if (syncSave)
                {
                    EditButton.Click += EditMeshNoteBtn_Click;
                    EditButton.Background = Brushes.LightBlue;
                }
                else
                {
                    EditButton.Click += EditMeshNoteOnlyBtn_Click;
                    EditButton.Background = Brushes.LightGreen;
                }
                if (edit) EditButton.Content = "Save";
                LineItem.Children.Add(EditButton);
            }

            // Rows go into the mesh list, where EditComponentNoteBtn_Click searches for the
            // matching revision.
            MeshChangesStack.Children.Add(LineItem);
        }
        #endregion Methods

        #region Event Handlers
        /// <summary>
        /// Handles the light blue Edit/Save button of a mesh row. The button label decides the
        /// step: "Edit" unlocks the fields, and "Save" locks them and stores the mesh note. It then
        /// swaps itself for the list-only handler and saves the component row with the same
        /// revision. That last part finds the row in the component list by its revision text.
        /// </summary>
        private void EditMeshNoteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button _sender = sender as Button;
                // The label text is the only edit-mode state, so changing the button captions
                // would break this toggle.
                if (_sender.Content.ToString() == "Edit")
                {
                    _sender.Content = "Save";
                    List<Object> AssociatedMeshFields = _sender.Tag as List<Object>;
                    (AssociatedMeshFields[1] as TextBox).IsReadOnly = false;
                    (AssociatedMeshFields[2] as TextBox).IsReadOnly = false;
                    (AssociatedMeshFields[3] as ComboBox).IsEnabled = true;
                }
                else if (_sender.Content.ToString() == "Save")
                {
                    // The fields are locked before their values are read, and the values remain
                    // readable while read-only.
                    List<Object> AssociatedMeshFields = _sender.Tag as List<Object>;
                    (AssociatedMeshFields[1] as TextBox).IsReadOnly = true;
                    (AssociatedMeshFields[2] as TextBox).IsReadOnly = true;
                    (AssociatedMeshFields[3] as ComboBox).IsEnabled = false;

                    // Checks whether any stored note already carries this row's revision, compared
                    // against each note's Revision value.
                    bool Add = true;
                    foreach (KeyValuePair<string, RevisionNote> _Note in _MeshNotesDictionary)
                    {
                        if (_Note.Value.Revision == (AssociatedMeshFields[0] as TextBox).Text)
                        {
                            Add = false;
                            break;
                        }
                    }

                    RevisionNote meshupdate = new RevisionNote();
                    // A new revision is inserted first, so the update step below always finds it
                    // by key.
                    if (Add) // Create New Note
                    {
                        meshupdate.Revision = (AssociatedMeshFields[0] as TextBox).Text;
                        meshupdate.Date = (AssociatedMeshFields[1] as TextBox).Text;
                        meshupdate.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                        meshupdate.Note = (AssociatedMeshFields[2] as TextBox).Text;
                        _MeshNotesDictionary.Add(meshupdate.Revision, meshupdate);
                    }
                    // After its first save the button turns light green and switches to the
                    // list-only handler. Later saves of this row no longer touch the component
                    // list.
                    _sender.Content = "Edit";
                    _sender.Background = Brushes.LightGreen;
                    _sender.Click -= EditMeshNoteBtn_Click;
                    _sender.Click += EditMeshNoteOnlyBtn_Click;

                    // Counts the notes enumerated before the matching one, giving the note's
                    // position as its Tag. Example: keys "2","3","4" and editing "3" give Tag 1.
                    int counter = 0;
                    // The lookup is by key, so this branch runs whenever a key equals the row's
                    // revision text. That includes a note inserted just above.
                    if (_MeshNotesDictionary.ContainsKey((AssociatedMeshFields[0] as TextBox).Text))  // Update Mesh List
                    {
                        foreach (KeyValuePair<string, RevisionNote> _Note in _MeshNotesDictionary)
                        {
                            if (_Note.Value.Revision == (AssociatedMeshFields[0] as TextBox).Text)
                            {
                                meshupdate.Revision = _Note.Value.Revision;
                                meshupdate.Date = (AssociatedMeshFields[1] as TextBox).Text;
                                meshupdate.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                                meshupdate.Note = (AssociatedMeshFields[2] as TextBox).Text;
                                meshupdate.Tag = counter;
                            }
                            else counter++;
                        }
                        // The stored note is replaced by a new object that carries the revision,
                        // the edited fields and the position Tag.
                        _MeshNotesDictionary[meshupdate.Revision] = meshupdate;

                        // Writes the dictionary back into the main window's mesh data, and creates
                        // the file's entry when it has none yet.
                        if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(_Filename))
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary[_Filename].MeshNotesDictionary = _MeshNotesDictionary;
                        else
                        {
                            MeshNotes MN = new MeshNotes()
                            {
                                FileName = _Filename,
                                MeshNotesDictionary = _MeshNotesDictionary,
                            };
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary.Add(_Filename, MN);
                        }

                        // A short beep and a console line confirm the save; nothing is shown in
                        // the window itself.
                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Mesh Note Updated: {0} {1} {2} {3}", meshupdate.Revision,
                            meshupdate.Date, meshupdate.Priority, meshupdate.Note));
                    }
                    else // Create New Mesh Note
                    {
                        // This branch runs only when no key equals the row's revision text. The
                        // note is numbered from the mesh maximum instead, using 2 when no mesh
                        // revision was seen.
                        if (_MaxMeshChangeRev == 0)
                            _MaxMeshChangeRev = 2;
                        meshupdate = new RevisionNote();
                        meshupdate.Revision = _MaxMeshChangeRev.ToString();
                        meshupdate.Date = (AssociatedMeshFields[1] as TextBox).Text;
                        meshupdate.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                        meshupdate.Note = (AssociatedMeshFields[2] as TextBox).Text;
                        meshupdate.Tag = 1;
                        _MeshNotesDictionary.Add(meshupdate.Revision, meshupdate);

                        if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(_Filename))
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary[_Filename].MeshNotesDictionary = _MeshNotesDictionary;
                        else
                        {
                            MeshNotes MN = new MeshNotes()
                            {
                                FileName = _Filename,
                                MeshNotesDictionary = _MeshNotesDictionary,
                            };
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary.Add(_Filename, MN);
                        }

                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Mesh Note Added: {0} {1} {2} {3}", meshupdate.Revision,
                            meshupdate.Date, meshupdate.Priority, meshupdate.Note));
                    }

                    // Finds the component row whose Revision box shows the same text as this mesh
                    // row and which has an Edit button at child index 4.
                    IEnumerable<Button> ss = from lineitem in ComponentChangesStack.Children.Cast<UIElement>()
                                             where lineitem is StackPanel && (lineitem as StackPanel).Children[0] is TextBox 
                                             && ((lineitem as StackPanel).Children[0] as TextBox).Text == (AssociatedMeshFields[0] as TextBox).Text
                                             && (lineitem as StackPanel).Children[4] is Button
                                             select (lineitem as StackPanel).Children[4] as Button;
                    // The first matching component row is used.
                    var EditButton = ss.First();

                    // The component row's fields, in the same Revision, Date, Notes, Priority
                    // order as every Tag list.
                    List<Object> AssociatedCompFields = EditButton.Tag as List<Object>;
                    // CompAdd starts true and ends false when this file has no component list at
                    // all. Without a list there is nothing to add a note to.
                    bool CompAdd = true;
                    if (Component.ComponentNotesDictionary.ContainsKey(_Filename))
                    {
                        foreach (RevisionNote _Note in Component.ComponentNotesDictionary[_Filename].Values)
                        {
                            if (_Note.Revision == (AssociatedCompFields[0] as TextBox).Text)
                            { CompAdd = false; break; }
                        }
                    }
                    else
                        CompAdd = false;

                    RevisionNote CompUpdate = new RevisionNote();
                    // A component note with this revision is added to the existing list before it
                    // is updated below.
                    if (CompAdd) // Create New Note
                    {
                        CompUpdate.Revision = (AssociatedCompFields[0] as TextBox).Text;
                        CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                        CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                        CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                        Component.ComponentNotesDictionary[_Filename].Add(CompUpdate.Revision, CompUpdate);
                    }
                    // The component row's button is switched to the list-only handler as well, so
                    // both rows end up light green.
                    EditButton.Content = "Edit";
                    EditButton.Background = Brushes.LightGreen;
                    EditButton.Click -= EditComponentNoteBtn_Click;
                    EditButton.Click += EditComponentNoteOnlyBtn_Click;
                    (AssociatedCompFields[1] as TextBox).IsReadOnly = true;
                    (AssociatedCompFields[2] as TextBox).IsReadOnly = true;
                    (AssociatedCompFields[3] as ComboBox).IsEnabled = false;

                    // Position counter used as the component note's Tag, following the same rule
                    // as in the mesh update.
                    int countr = 0;
                    if (Component.ComponentNotesDictionary.ContainsKey(_Filename))  // Update Component List
                    {
                        foreach (RevisionNote _Note in Component.ComponentNotesDictionary[_Filename].Values)
                        {
                            if (_Note.Revision == (AssociatedCompFields[0] as TextBox).Text)
                            {
                                CompUpdate.Revision = _Note.Revision;
                                CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                                CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                                CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                                CompUpdate.Tag = countr; // List Order
                            }
                            else countr++;
                        }
                        // Replaces the component note in the working copy; it reaches the global
                        // data only when the window closes.
                        Component.ComponentNotesDictionary[_Filename][CompUpdate.Revision] = CompUpdate;
                        
                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Component Note Updated: {0} {1} {2} {3}", CompUpdate.Revision,
                            CompUpdate.Date, CompUpdate.Priority, CompUpdate.Note));
                    }
                    else if (!Component.ComponentNotesDictionary.ContainsKey(_Filename)) // Create New Component Note
                    {
                        // When the file has no component list, a new list is created holding one
                        // note numbered from the component maximum, which defaults to 2. The
                        // working copy also takes the filename so UpdateGlobalRevisionNotes can
                        // publish it.
                        if (_MaxComponentChangeRev == 0) // List Order
                            _MaxComponentChangeRev = 2;
                        CompUpdate = new RevisionNote();
                        CompUpdate.Revision = _MaxComponentChangeRev.ToString();
                        CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                        CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                        CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                        CompUpdate.Tag = 1; // List Order
                        Component.ComponentNotesDictionary.Add(_Filename, new Dictionary<string, RevisionNote>() { { CompUpdate.Revision, CompUpdate } });
                        Component.FileName = _Filename;

                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Component Note Added: {0} {1} {2} {3}", CompUpdate.Revision,
                            CompUpdate.Date, CompUpdate.Priority, CompUpdate.Note));
                    }
                }
            }
        }
        /// <summary>
        /// Handles the light green Edit/Save button of a mesh row. It saves only this mesh note,
        /// and in edit mode it highlights the row in light sky blue.
        /// </summary>
        private void EditMeshNoteOnlyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button _sender = sender as Button;
                // Entering edit mode unlocks Date, Notes and Priority and tints the revision, date
                // and notes boxes.
                if (_sender.Content.ToString() == "Edit")
                {
                    _sender.Content = "Save";
                    List<Object> AssociatedMeshFields = _sender.Tag as List<Object>;
                    (AssociatedMeshFields[0] as TextBox).Background = Brushes.LightSkyBlue;
                    (AssociatedMeshFields[1] as TextBox).IsReadOnly = false;
                    (AssociatedMeshFields[1] as TextBox).Background = Brushes.LightSkyBlue;
                    (AssociatedMeshFields[2] as TextBox).IsReadOnly = false;
                    (AssociatedMeshFields[2] as TextBox).Background = Brushes.LightSkyBlue;
                    (AssociatedMeshFields[3] as ComboBox).IsEnabled = true;
                }
                else if (_sender.Content.ToString() == "Save")
                {
                    // Saving restores white backgrounds and locks the fields before storing the
                    // values.
                    List<Object> AssociatedMeshFields = _sender.Tag as List<Object>;
                    (AssociatedMeshFields[0] as TextBox).Background = Brushes.White;
                    (AssociatedMeshFields[1] as TextBox).IsReadOnly = true;
                    (AssociatedMeshFields[1] as TextBox).Background = Brushes.White;
                    (AssociatedMeshFields[2] as TextBox).IsReadOnly = true;
                    (AssociatedMeshFields[2] as TextBox).Background = Brushes.White;
                    (AssociatedMeshFields[3] as ComboBox).IsEnabled = false;

                    bool Add = true;
                    foreach (KeyValuePair<string, RevisionNote> _Note in _MeshNotesDictionary)
                    {
                        if (_Note.Value.Revision == (AssociatedMeshFields[0] as TextBox).Text)
                        {
                            Add = false;
                            break;
                        }
                    }

                    RevisionNote update = new RevisionNote();
                    if (Add)
                    {
                        update.Revision = (AssociatedMeshFields[0] as TextBox).Text;
                        update.Date = (AssociatedMeshFields[1] as TextBox).Text;
                        update.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                        update.Note = (AssociatedMeshFields[2] as TextBox).Text;
                        _MeshNotesDictionary.Add(update.Revision, update);
                    }
                    // The button keeps its handler and colour, so the row can be edited again any
                    // number of times.
                    _sender.Content = "Edit";

                    // Gives the note's enumeration position as its Tag, as in the sync handler.
                    int counter = 0;
                    if (_MeshNotesDictionary.ContainsKey((AssociatedMeshFields[0] as TextBox).Text))
                    {
                        foreach (KeyValuePair<string, RevisionNote> _Note in _MeshNotesDictionary)
                        {
                            if (_Note.Value.Revision == (AssociatedMeshFields[0] as TextBox).Text)
                            {
                                update.Revision = _Note.Value.Revision;
                                update.Date = (AssociatedMeshFields[1] as TextBox).Text;
                                update.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                                update.Note = (AssociatedMeshFields[2] as TextBox).Text;
                                update.Tag = counter;
                            }
                            else counter++;
                        }
                        _MeshNotesDictionary[update.Revision] = update;

                        // Pushes the mesh dictionary back to the main window after every save, so
                        // mesh edits reach ColorChanges_Data without waiting for the window to
                        // close.
                        if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(_Filename))
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary[_Filename].MeshNotesDictionary = _MeshNotesDictionary;
                        else
                        {
                            MeshNotes MN = new MeshNotes()
                            {
                                FileName = _Filename,
                                MeshNotesDictionary = _MeshNotesDictionary,
                            };
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary.Add(_Filename, MN);
                        }

                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Mesh Note Updated: {0} {1} {2} {3}", update.Revision,
                            update.Date, update.Priority, update.Note));
                    }
                    else
                    {
                        // Runs when no key equals the row's revision. The new note is numbered
                        // from the mesh maximum, using 2 when that maximum is zero.
                        if (_MaxMeshChangeRev == 0)
                            _MaxMeshChangeRev = 2;
                        update = new RevisionNote();
                        update.Revision = _MaxMeshChangeRev.ToString();
                        update.Date = (AssociatedMeshFields[1] as TextBox).Text;
                        update.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                        update.Note = (AssociatedMeshFields[2] as TextBox).Text;
                        update.Tag = 1;
                        _MeshNotesDictionary.Add(update.Revision, update);

                        if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(_Filename))
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary[_Filename].MeshNotesDictionary = _MeshNotesDictionary;
                        else
                        {
                            MeshNotes MN = new MeshNotes()
                            {
                                FileName = _Filename,
                                MeshNotesDictionary = _MeshNotesDictionary,
                            };
                            _MainWindow.ColorChanges_Data.MeshChangesDictionary.Add(_Filename, MN);
                        }

                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Mesh Note Added: {0} {1} {2} {3}", update.Revision,
                            update.Date, update.Priority, update.Note));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the light blue Edit/Save button of a component row. On "Save" it stores the
        /// component note and switches to the list-only handler. It then advances the mesh row with
        /// the same revision by one step. A mesh row still showing "Save", as one created by the
        /// add button does, gets saved too. A mesh row showing "Edit" is only unlocked for editing.
        /// </summary>
        private void EditComponentNoteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button _sender = sender as Button;
                if (_sender.Content.ToString() == "Edit")
                {
                    _sender.Content = "Save";
                    List<Object> AssociatedCompFields = _sender.Tag as List<Object>;
                    (AssociatedCompFields[1] as TextBox).IsReadOnly = false;
                    (AssociatedCompFields[2] as TextBox).IsReadOnly = false;
                    (AssociatedCompFields[3] as ComboBox).IsEnabled = true;
                }
                else if (_sender.Content.ToString() == "Save")
                {
                    // Unlike the mesh sync handler, the fields stay editable until after the add
                    // check; they are locked further down.
                    List<Object> AssociatedCompFields = _sender.Tag as List<Object>;
                    // CompAdd starts true and ends false when the row's revision already exists or
                    // the file has no component list.
                    bool CompAdd = true;
                    if (Component.ComponentNotesDictionary.ContainsKey(_Filename))
                    {
                        foreach (RevisionNote _Note in Component.ComponentNotesDictionary[_Filename].Values)
                        {
                            if (_Note.Revision == (AssociatedCompFields[0] as TextBox).Text)
                            { CompAdd = false; break; }
                        }
                    }
                    else
                        CompAdd = false;

                    RevisionNote CompUpdate = new RevisionNote();
                    // The new note is inserted under its revision key so the update loop below
                    // finds it.
                    if (CompAdd) // Create New Note
                    {
                        CompUpdate.Revision = (AssociatedCompFields[0] as TextBox).Text;
                        CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                        CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                        CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                        Component.ComponentNotesDictionary[_Filename].Add(CompUpdate.Revision, CompUpdate);
                    }
                    // The button changes to the list-only handler after this first save.
                    _sender.Content = "Edit";
                    _sender.Background = Brushes.LightGreen;
                    _sender.Click -= EditComponentNoteBtn_Click;
                    _sender.Click += EditComponentNoteOnlyBtn_Click;
                    (AssociatedCompFields[1] as TextBox).IsReadOnly = true;
                    (AssociatedCompFields[2] as TextBox).IsReadOnly = true;
                    (AssociatedCompFields[3] as ComboBox).IsEnabled = false;

                    // The counter gives the note's enumeration position as its Tag.
                    int counter = 0;
                    if (Component.ComponentNotesDictionary.ContainsKey(_Filename))
                    {
                        foreach (RevisionNote _Note in Component.ComponentNotesDictionary[_Filename].Values)
                        {
                            if (_Note.Revision == (AssociatedCompFields[0] as TextBox).Text)
                            {
                                CompUpdate.Revision = _Note.Revision;
                                CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                                CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                                CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                                CompUpdate.Tag = counter; // List Order
                            }
                            else counter++;
                        }
                        // Updates only the working copy, which UpdateGlobalRevisionNotes publishes
                        // when the window closes.
                        Component.ComponentNotesDictionary[_Filename][CompUpdate.Revision] = CompUpdate;
                        
                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Component Note Updated: {0} {1} {2} {3}", CompUpdate.Revision,
                            CompUpdate.Date, CompUpdate.Priority, CompUpdate.Note));
                    }
                    else if (!Component.ComponentNotesDictionary.ContainsKey(_Filename))
                    {
                        // Creates the file's first component list when none exists. The note is
                        // numbered from the component maximum, which defaults to 2.
                        if (_MaxComponentChangeRev == 0) // List Order
                            _MaxComponentChangeRev = 2;
                        CompUpdate = new RevisionNote();
                        CompUpdate.Revision = _MaxComponentChangeRev.ToString();
                        CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                        CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                        CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                        CompUpdate.Tag = 1; // List Order
                        Component.ComponentNotesDictionary.Add(_Filename, new Dictionary<string, RevisionNote>() { { CompUpdate.Revision, CompUpdate } });
                        Component.FileName = _Filename;

                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Component Note Added: {0} {1} {2} {3}", CompUpdate.Revision,
                            CompUpdate.Date, CompUpdate.Priority, CompUpdate.Note));
                    }

                    #region Update Mesh
                    // Finds mesh rows showing the same revision text that have an Edit button at
                    // child index 4.
                    IEnumerable<Button> ss = from lineitem in MeshChangesStack.Children.Cast<UIElement>()
                                             where lineitem is StackPanel && (lineitem as StackPanel).Children[0] is TextBox
                                             && ((lineitem as StackPanel).Children[0] as TextBox).Text == (AssociatedCompFields[0] as TextBox).Text
                                             && (lineitem as StackPanel).Children[4] is Button
                                             select (lineitem as StackPanel).Children[4] as Button;
                    // The first matching mesh row is the one advanced along with this component
                    // row.
                    if (ss.First() != null)
                    {
                        Button EditMeshButton = ss.First();

                        // A mesh row that is not in edit mode is only switched into it; nothing is
                        // saved to the mesh data on this path.
                        if (EditMeshButton.Content.ToString() == "Edit")
                        {
                            EditMeshButton.Content = "Save";
                            List<Object> AssociatedMeshFields = EditMeshButton.Tag as List<Object>;
                            (AssociatedMeshFields[1] as TextBox).IsReadOnly = false;
                            (AssociatedMeshFields[2] as TextBox).IsReadOnly = false;
                            (AssociatedMeshFields[3] as ComboBox).IsEnabled = true;
                        }
                        else if (EditMeshButton.Content.ToString() == "Save")
                        {
                            // A mesh row already in edit mode is locked and saved with the same
                            // add-then-update steps as EditMeshNoteBtn_Click.
                            List<Object> AssociatedMeshFields = EditMeshButton.Tag as List<Object>;
                            (AssociatedMeshFields[1] as TextBox).IsReadOnly = true;
                            (AssociatedMeshFields[2] as TextBox).IsReadOnly = true;
                            (AssociatedMeshFields[3] as ComboBox).IsEnabled = false;

                            bool Add = true;
                            foreach (KeyValuePair<string, RevisionNote> _Note in _MeshNotesDictionary)
                            {
                                if (_Note.Value.Revision == (AssociatedMeshFields[0] as TextBox).Text)
                                {
                                    Add = false;
                                    break;
                                }
                            }

                            RevisionNote meshupdate = new RevisionNote();
                            if (Add) // Create New Note
                            {
                                meshupdate.Revision = (AssociatedMeshFields[0] as TextBox).Text;
                                meshupdate.Date = (AssociatedMeshFields[1] as TextBox).Text;
                                meshupdate.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                                meshupdate.Note = (AssociatedMeshFields[2] as TextBox).Text;
                                _MeshNotesDictionary.Add(meshupdate.Revision, meshupdate);
                            }
                            // The mesh row's button also changes to its list-only handler, so both
                            // rows of the revision stop syncing.
                            EditMeshButton.Content = "Edit";
                            EditMeshButton.Background = Brushes.LightGreen;
                            EditMeshButton.Click -= EditMeshNoteBtn_Click;
                            EditMeshButton.Click += EditMeshNoteOnlyBtn_Click;

                            // Position counter for the mesh note's Tag.
                            int countr = 0;
                            if (_MeshNotesDictionary.ContainsKey((AssociatedMeshFields[0] as TextBox).Text))  // Update Mesh List
                            {
                                foreach (KeyValuePair<string, RevisionNote> _Note in _MeshNotesDictionary)
                                {
                                    if (_Note.Value.Revision == (AssociatedMeshFields[0] as TextBox).Text)
                                    {
                                        meshupdate.Revision = _Note.Value.Revision;
                                        meshupdate.Date = (AssociatedMeshFields[1] as TextBox).Text;
                                        meshupdate.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                                        meshupdate.Note = (AssociatedMeshFields[2] as TextBox).Text;
                                        meshupdate.Tag = countr;
                                    }
                                    else countr++;
                                }
                                _MeshNotesDictionary[meshupdate.Revision] = meshupdate;

                                // Mesh changes are written back to the main window immediately,
                                // and the entry is created if the file had none.
                                if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(_Filename))
                                    _MainWindow.ColorChanges_Data.MeshChangesDictionary[_Filename].MeshNotesDictionary = _MeshNotesDictionary;
                                else
                                {
                                    MeshNotes MN = new MeshNotes()
                                    {
                                        FileName = _Filename,
                                        MeshNotesDictionary = _MeshNotesDictionary,
                                    };
                                    _MainWindow.ColorChanges_Data.MeshChangesDictionary.Add(_Filename, MN);
                                }

                                Console.Beep(1000, 40);
                                Console.WriteLine(string.Format("Mesh Note Updated: {0} {1} {2} {3}", meshupdate.Revision,
                                    meshupdate.Date, meshupdate.Priority, meshupdate.Note));
                            }
                            else // Create New Mesh Note
                            {
                                // Used only when no mesh key equals the row's revision; it numbers
                                // the note from the mesh maximum or from 2.
                                if (_MaxMeshChangeRev == 0)
                                    _MaxMeshChangeRev = 2;
                                meshupdate = new RevisionNote();
                                meshupdate.Revision = _MaxMeshChangeRev.ToString();
                                meshupdate.Date = (AssociatedMeshFields[1] as TextBox).Text;
                                meshupdate.Priority = (AssociatedMeshFields[3] as ComboBox).SelectionBoxItem.ToString();
                                meshupdate.Note = (AssociatedMeshFields[2] as TextBox).Text;
                                meshupdate.Tag = 1;
                                _MeshNotesDictionary.Add(meshupdate.Revision, meshupdate);

                                if (_MainWindow.ColorChanges_Data.MeshChangesDictionary.ContainsKey(_Filename))
                                    _MainWindow.ColorChanges_Data.MeshChangesDictionary[_Filename].MeshNotesDictionary = _MeshNotesDictionary;
                                else
                                {
                                    MeshNotes MN = new MeshNotes()
                                    {
                                        FileName = _Filename,
                                        MeshNotesDictionary = _MeshNotesDictionary,
                                    };
                                    _MainWindow.ColorChanges_Data.MeshChangesDictionary.Add(_Filename, MN);
                                }

                                Console.Beep(1000, 40);
                                Console.WriteLine(string.Format("Mesh Note Added: {0} {1} {2} {3}", meshupdate.Revision,
                                    meshupdate.Date, meshupdate.Priority, meshupdate.Note));
                            }

                            // Mesh updated
                        }
                    }
                    #endregion Update Mesh
                }
            }
        }
        /// <summary>
        /// Handles the light green Edit/Save button of a component row. It saves only this
        /// component note, with light sky blue highlighting while editing. The changes stay in the
        /// working copy until the window closes.
        /// </summary>
        private void EditComponentNoteOnlyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button _sender = sender as Button;
                // Edit mode unlocks Date, Notes and Priority and tints the three text boxes.
                if (_sender.Content.ToString() == "Edit")
                {
                    _sender.Content = "Save";
                    List<Object> AssociatedCompFields = _sender.Tag as List<Object>;
                    (AssociatedCompFields[0] as TextBox).Background = Brushes.LightSkyBlue;
                    (AssociatedCompFields[1] as TextBox).IsReadOnly = false;
                    (AssociatedCompFields[1] as TextBox).Background = Brushes.LightSkyBlue;
                    (AssociatedCompFields[2] as TextBox).IsReadOnly = false;
                    (AssociatedCompFields[2] as TextBox).Background = Brushes.LightSkyBlue;
                    (AssociatedCompFields[3] as ComboBox).IsEnabled = true;
                }
                else if (_sender.Content.ToString() == "Save")
                {
                    // The fields stay editable until the add check below is done.
                    List<Object> AssociatedCompFields = _sender.Tag as List<Object>;
                    
                    // When the file has no component list, CompAdd is false and the branch further
                    // down creates the list.
                    bool CompAdd = true;
                    if (Component.ComponentNotesDictionary.ContainsKey(_Filename))
                    {
                        foreach (RevisionNote _Note in Component.ComponentNotesDictionary[_Filename].Values)
                        {
                            if (_Note.Revision == (AssociatedCompFields[0] as TextBox).Text)
                            { CompAdd = false; break; }
                        }
                    }
                    else
                        CompAdd = false;

                    RevisionNote CompUpdate = new RevisionNote();
                    if (CompAdd) // Create New Note
                    {
                        CompUpdate.Revision = (AssociatedCompFields[0] as TextBox).Text;
                        CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                        CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                        CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                        Component.ComponentNotesDictionary[_Filename].Add(CompUpdate.Revision, CompUpdate);
                    }
                    // Restores the read-only white row and keeps the handler, so the row can be
                    // edited again.
                    _sender.Content = "Edit";
                    (AssociatedCompFields[0] as TextBox).Background = Brushes.White;
                    (AssociatedCompFields[1] as TextBox).IsReadOnly = true;
                    (AssociatedCompFields[1] as TextBox).Background = Brushes.White;
                    (AssociatedCompFields[2] as TextBox).IsReadOnly = true;
                    (AssociatedCompFields[2] as TextBox).Background = Brushes.White;
                    (AssociatedCompFields[3] as ComboBox).IsEnabled = false;

                    // Position counter for the Tag of the updated note.
                    int counter = 0;
                    if (Component.ComponentNotesDictionary.ContainsKey(_Filename))
                    {
                        foreach (RevisionNote _Note in Component.ComponentNotesDictionary[_Filename].Values)
                        {
                            if (_Note.Revision == (AssociatedCompFields[0] as TextBox).Text)
                            {
                                CompUpdate.Revision = _Note.Revision;
                                CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                                CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                                CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                                CompUpdate.Tag = counter; // List Order
                            }
                            else counter++;
                        }
                        Component.ComponentNotesDictionary[_Filename][CompUpdate.Revision] = CompUpdate;

                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Component Note Updated: {0} {1} {2} {3}", CompUpdate.Revision,
                            CompUpdate.Date, CompUpdate.Priority, CompUpdate.Note));
                    }
                    else if (!Component.ComponentNotesDictionary.ContainsKey(_Filename))
                    {
                        // Creates the file's component list with one note numbered from the
                        // component maximum, or from 2 when it is zero.
                        if (_MaxComponentChangeRev == 0) // List Order
                            _MaxComponentChangeRev = 2;
                        CompUpdate = new RevisionNote();
                        CompUpdate.Revision = _MaxComponentChangeRev.ToString();
                        CompUpdate.Date = (AssociatedCompFields[1] as TextBox).Text;
                        CompUpdate.Priority = (AssociatedCompFields[3] as ComboBox).SelectionBoxItem.ToString();
                        CompUpdate.Note = (AssociatedCompFields[2] as TextBox).Text;
                        CompUpdate.Tag = 1; // List Order
                        Component.ComponentNotesDictionary.Add(_Filename, new Dictionary<string, RevisionNote>() { { CompUpdate.Revision, CompUpdate } });
                        Component.FileName = _Filename;

                        Console.Beep(1000, 40);
                        Console.WriteLine(string.Format("Component Note Added: {0} {1} {2} {3}", CompUpdate.Revision,
                            CompUpdate.Date, CompUpdate.Priority, CompUpdate.Note));
                    }

                }
            }
        }
        /// <summary>
        /// Adds a component row and a mesh row that share the next revision number, both in edit
        /// mode and both with sync buttons. Both maximums are first raised from 0 to 1, then set to
        /// the larger of the two, then each is incremented. Example: component 3 and mesh 5 become
        /// 5 and 5, so both rows get 6. With no notes at all both rows get 2.
        /// </summary>
        private void AddComponentChangeNoteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Raising zero to 1 makes the first added revision 2, matching the 2 that the save
            // handlers use for a file's first note.
            if (_MaxComponentChangeRev == 0) // List Order
                _MaxComponentChangeRev = 1;
            if (_MaxMeshChangeRev == 0) // List Order
                _MaxMeshChangeRev = 1;

            // Aligning the maximums keeps the two rows on one revision, and the sync handlers find
            // each other's row by that text.
            if (_MaxComponentChangeRev < _MaxMeshChangeRev)
            {
                _MaxComponentChangeRev = _MaxMeshChangeRev;
            }
            else
            {
                _MaxMeshChangeRev = _MaxComponentChangeRev;
            }
            
            // The maximum rises as soon as the rows are shown; pressing add twice before saving
            // numbers the second pair one higher.
            _MaxComponentChangeRev++;
            // One timestamp serves both rows, so they get the same date text; the last three
            // characters of the culture's date-time string are dropped.
            DateTime Fake = DateTime.Now;
            RevisionNote noORno = new RevisionNote()
            {
                Revision = _MaxComponentChangeRev.ToString(),
                Date = Fake.ToString().Substring(0, Fake.ToString().Length - 3),
                Priority = "Low",
                Note = "No Change"
            };
            // Starts in edit mode with a sync button, so saving it also saves the mesh row beside
            // it.
            CreateComponentChangeLineItem(noORno, true, true);

            // Incremented separately but from the same aligned value, so it equals the component
            // revision above.
            _MaxMeshChangeRev++;
            RevisionNote colorORno = new RevisionNote()
            {
                Revision = _MaxMeshChangeRev.ToString(),
                Date = Fake.ToString().Substring(0, Fake.ToString().Length - 3),
                Priority = "Color",
                Note = "No Change"
            };
            // The mesh row uses the "Color" priority and the same "No Change" note text.
            CreateMeshChangeLineItem(colorORno, true, true);
        }
        /// <summary>
        /// Any resize, including the first layout, resets the title to include the filename.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Title = string.Format("Revision Notes ({0})", _Filename);
        }

        /// <summary>
        /// Publishes the working component copy back to the main window, rebuilds the sender
        /// button's colour and tooltip summary, and, when save is true, writes the notes XML. The
        /// XML is written under the name RevisionNotes.xml to each of three support folders that
        /// exists.
        /// </summary>
        private void UpdateGlobalRevisionNotes(bool save)
        {
            string fn = string.Empty;
            // Looks for the global key equal to the working copy's filename; that filename is set
            // by Populate_RevisionNotesStack or by a save that created the first list.
            foreach (KeyValuePair<string, ComponentChangesData> _rn in _MainWindow.GlobalRevisionNotes)
            {
                if (_rn.Key == Component.FileName)
                {
                    fn = _rn.Key;
                    break;
                }
            }
            // Removing and re-adding stores this window's ComponentChangesData object under the
            // key in place of the old one.
            if (fn != string.Empty)
            {
                _MainWindow.GlobalRevisionNotes.Remove(fn);
                _MainWindow.GlobalRevisionNotes.Add(fn, Component);
            }
            else // This should never happen, this would be FirstNote
            {
                // A working copy with no filename is not published, which happens when the file
                // had no global entry and no component list was created.
                if (!string.IsNullOrEmpty(Component.FileName) && !_MainWindow.GlobalRevisionNotes.ContainsKey(Component.FileName))
                    _MainWindow.GlobalRevisionNotes.Add(Component.FileName, Component);
            }

            // The summary is built only when the file has a component list; otherwise the tooltip
            // and the button colour are left unchanged.
            if (!string.IsNullOrEmpty(Component.FileName) && Component.ComponentNotesDictionary.ContainsKey(Component.FileName))
            {
                // Light green on the opening button marks that the file has component notes.
                if (_SenderBtn.Background != Brushes.LightGreen)
                    _SenderBtn.Background = Brushes.LightGreen;

                string ComponentNoteString = string.Empty;
                // Last() takes the final note in text order of Revision, the same order the rows
                // are listed in.
                var sortedByRevision = Component.ComponentNotesDictionary[Component.FileName].Values.OrderBy(item => item.Revision);
                if (sortedByRevision.Count() > 0)
                {
                    ComponentNoteString = string.Format("Component Notes:\n");
                    ComponentNoteString += string.Format("Rev: {0} - {1}", sortedByRevision.Last().Revision, sortedByRevision.Last().Note);
                }
                // The mesh part is appended only when there are mesh notes, after a blank line.
                var sortedMeshByRevision = _MeshNotesDictionary.Values.OrderBy(item => item.Revision);
                if (sortedMeshByRevision.Count() > 0)
                {
                    ComponentNoteString += string.Format("\n\nMesh Notes:\n");
                    ComponentNoteString += string.Format("Rev: {0} - {1}", sortedMeshByRevision.Last().Revision, sortedMeshByRevision.Last().Note);
                }
                // Only stored in the property; this class does not apply it to any control.
                NewToolTip = ComponentNoteString;
            }

            // The three flags are all set to true here, so every existing folder gets a copy.
            if (save)
            {
                // Each flag gates one save target, in the order local application data, internal
                // support path, dev support path.
                bool BySupport = true;
                bool ByDesktop = true;
                bool ByDownload = true;

                // SERIALIZE Revision Notes Data to the local application data folder
                if (BySupport)
                {
                    // The user's local application data folder; nothing is written if it does not
                    // exist.
                    string SupportPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (Directory.Exists(SupportPath))
                    {
                        string RevisonXMLFilename = "RevisionNotes.xml";

                        // A backslash is inserted here, while the other two paths are concatenated
                        // directly and must already end with a separator.
                        string path = string.Format("{0}\\{1}", SupportPath, RevisonXMLFilename);
                        Console.WriteLine(string.Format("Attempting to save:\n{0}", path));
                        _MainWindow.SaveRevisionNotesXML(path);
                    }
                }
                // SERIALIZE Revision Notes Data to the internal support folder
                if (ByDesktop)
                {
                    // The main window's internal support folder; the file name is appended
                    // directly, so the path needs its trailing separator.
                    string SupportPath = _MainWindow.Internal_SupportPath;
                    if (Directory.Exists(SupportPath))
                    {
                        string RevisonXMLFilename = "RevisionNotes.xml";

                        string path = string.Format("{0}{1}", SupportPath, RevisonXMLFilename);
                        Console.WriteLine(string.Format("Attempting to save:\n{0}", path));
                        _MainWindow.SaveRevisionNotesXML(path);
                    }
                }
                // SERIALIZE Revision Notes Data to the dev support folder
                if (ByDownload)
                {
                    // The main window's dev support folder, handled the same way as the internal
                    // one.
                    string SupportPath = _MainWindow.Dev_SupportPath;
                    if (Directory.Exists(SupportPath))
                    {
                        string RevisonXMLFilename = "RevisionNotes.xml";

                        string path = string.Format("{0}{1}", SupportPath, RevisonXMLFilename);
                        Console.WriteLine(string.Format("Attempting to save:\n{0}", path));
                        _MainWindow.SaveRevisionNotesXML(path);
                    }
                }
            }
        }

        /// <summary>
        /// Closing is the point where component edits reach the global data and all notes are saved
        /// to disk.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only developers and administrators publish and save. For other users nothing is
            // written, and the tooltip stays empty.
            if (_MainWindow.UserInformation.UserType.ToUpper() == "DEVELOPER"
                || _MainWindow.UserInformation.UserType.ToUpper() == "ADMINISTRATOR")
            {
                UpdateGlobalRevisionNotes(true);
            }
        }
        #endregion Event Handlers
    }
}
