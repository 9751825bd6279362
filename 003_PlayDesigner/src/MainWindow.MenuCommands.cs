/*
 * Handles the main window's menu and command events. These save or check in the open project, open
 * dialogs for vault access, settings, help, project properties and distributor settings, delete
 * selected components, create desktop shortcuts and start helper executables from the binaries
 * folder. The save and check-in handlers share the _SaveRevision flag, which each sets just before
 * calling CommandSave so that the call knows whether a revision is being recorded. Several
 * handlers treat a tab count above one as meaning a DesignTab exists, as the save warning states.
 * UpdateAttachments3 removes posts an unmated dependent had inherited. For a mated dependent it
 * loads and places one attachment per attachment point. It then copies attachment post locations
 * onto the dependent and spreads dependent color overrides to the linked attachments.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.UI.Settings;
using PlayDesigner.UI.Help;
using PlayDesigner.UI.Helpers;
using PlayDesignerData;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Drawing;
using Button = System.Windows.Controls.Button;
using Point = System.Windows.Point;
using File = System.IO.File;
using IWshRuntimeLibrary;
using System.Windows.Threading;
using MathHelper;
using PlayDesigner.Utilities;
using Microsoft.Win32;

namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region KCD Menu Events
        /// <summary>
        /// Saves without recording a revision. The tab count must be above one; the warning shows
        /// that a project with a single tab is treated as having no DesignTab.
        /// </summary>
        private void CommandSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (tabControl.Items.Count > 1)
            {
                // Cleared before CommandSave so that a plain save does not carry over a revision
                // flag left set by an earlier check-in.
                _SaveRevision = false;
                // The three arguments are the same as in the check-in path; only _SaveRevision
                // differs between the two calls.
                CommandSave(false, true, true);
            }
            else
                MessageBox.Show("You cannot save this project because it does not contain any DesignTabs. Please create at least one DesignTab before attempting to Save.", "Save", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Checks the project in by saving with the revision flag set. Nothing happens, and no
        /// message is shown, when the user lacks full PDM access, when there is at most one tab, or
        /// when PurchaseID is empty.
        /// </summary>
        private void MenuItemCheckInKCD_Click(object sender, RoutedEventArgs e)
        {
            if (PDU.Instance.Permissions.PDMAccess == (int)PermissionStatus.FULL_ACCESS)
                if (tabControl.Items.Count > 1 && ProjectProperties.Instance.PurchaseID != string.Empty)
                {
                    if (ProjectProperties.Instance.PurchaseID != string.Empty)
                        if (tabControl.Items.Count < 2)
                            MessageBox.Show("You cannot save this project because it does not contain any DesignTabs. Please create at least one DesignTab before attempting to Save.", "Save", MessageBoxButton.OK, MessageBoxImage.Warning);
                        else
                        {
                            // Set before CommandSave so this save is treated as a revision
                            // check-in; the plain save handler clears it again.
                            _SaveRevision = true;
                            CommandSave(false, true, true);
                        }
                    else
                        MessageBox.Show("This KCD file does not have a valid vault ID and therefore cannot be checked-in. ", "Check-In Error", MessageBoxButton.OK, MessageBoxImage.Error);

                }
        }

        /// <summary>
        /// Opens the PDM access dialog modally, passing this window, but only for users with full
        /// PDM access; other users get no message.
        /// </summary>
        private void MenuItemCheckOutKCD_Click(object sender, RoutedEventArgs e)
        {
            if (PDU.Instance.Permissions.PDMAccess == (int)PermissionStatus.FULL_ACCESS)
            {
                PlayDesigner.UI.PDM.PDMAccessWindow pdmAccess = new UI.PDM.PDMAccessWindow(this);
                pdmAccess.ShowDialog();
            }
        }
        #endregion

        #region Tab Events
        /// <summary>
        /// Enables commands that need a selected component only when the selected tab is a
        /// DesignTab that reports IsComponentSelected. SelectedIndex is used to index Items
        /// directly, so the tab control must have a selection when this runs.
        /// </summary>
        private void Command2DComponentsSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tabControl.Items[tabControl.SelectedIndex] is DesignTab)
            {
                DesignTab d = tabControl.Items[tabControl.SelectedIndex] as PlayDesigner.UI.DesignTab;
                if (d != null)
                {
                    e.CanExecute = d.IsComponentSelected;
                }
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;
        }

        #endregion

        #region Component Events
        /// <summary>
        /// Deletes the selected components of the current DesignTab, but only while its DesignLock
        /// is Unlocked. With three or more components selected the user must confirm first. Both
        /// paths uncheck the composite zone button and hide the zone before calling
        /// DeleteSelectedComponents with the same arguments.
        /// </summary>
        private void CommandDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DesignTab dtab = tabControl.Items[tabControl.SelectedIndex] as PlayDesigner.UI.DesignTab;

            // Used only to count the selection. For example, two selected components are deleted
            // at once, while three bring up the Yes/No prompt.
            List<Guid> ids = dtab?.DesignPanel.SelectedComponentGuids;

            if (dtab != null && dtab.DesignLock == PlayDesignerData.LockState.Unlocked)
            {
                // More than 2 components are selected
                if (ids.Count >= 3)
                {
                    MessageBoxResult result = MessageBox.Show($"Delete the selection?", "Delete Selection", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The toggle button and the panel are both reset so that the button state
                        // stays in step with what the panel shows.
                        dtab.btnShowCompositeZone.IsChecked = false;
                        dtab.DesignPanel.ShowCompositeZone(false);
                        DesignTabFunctions.DeleteSelectedComponents(dtab, true);
                    }
                }
                else
                {
                    dtab.btnShowCompositeZone.IsChecked = false;
                    dtab.DesignPanel.ShowCompositeZone(false);
                    DesignTabFunctions.DeleteSelectedComponents(dtab, true);
                }
            }

        }

        #endregion

        #region Help Menu Events
        /// <summary>
        /// Shows the program settings dialog, refreshes data if pricing changed, stores the
        /// username from the dialog and reloads the user record from the database. If the decrypted
        /// configuration username does not equal the record's name, the user is asked for
        /// credentials until AskUserToEnterGoodCredentials returns true.
        /// </summary>
        private void CommandProgramSettings_Click(object sender, RoutedEventArgs e)
        {
            ProgramSettingsWindow psw = new ProgramSettingsWindow(this);
            psw.ShowDialog();

            // RefreshPricing is read after ShowDialog returns, so the refresh runs only once the
            // dialog has closed.
            if (psw.RefreshPricing)
                RefreshPlayDesignerData();

            // Stored on PDU.Instance before the lookup below, which is handed that same instance.
            PDU.Instance.User_Name = psw.Username;

            bool isValidUser = false;

            PlayDesignerUserExt dbUserData = null;
            // The first lookup runs without delay; only the retries in the loop are preceded by
            // ThreadDelay.
            PlayDesignerUserExt userData = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, this);

            // The lookup is retried with a delay while the user chooses to try again. When the
            // user stops, the program closes, as at start, after offering to save an open project.
            while (userData == null)
            {
                Utilities.Utilities.ThreadDelay();
                userData = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, this);
                // Only a failed retry prompts the user. Any answer other than Yes leads into the
                // shutdown branch.
                if (userData == null && MessageBox.Show("The user record could not be retrieved. Try again?", "Program Settings", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    // The offer to save work is made only when there is more than one tab, the
                    // same test the save command uses for having a DesignTab.
                    if (tabControl.Items.Count > 1) SaveWorkAndKillApp(true);
                    // Set before KillApp is called; the break then leaves the loop if KillApp
                    // returns.
                    _CanClose = true;
                    KillApp("User data not available");
                    break;
                }
            }

            // This is always true after the loop above, which exits without a record only by
            // closing the program.
            if (userData != null)
            {
                dbUserData = userData;

                // The configuration username is decrypted with the configured salt and compared
                // with == to the name in the database record, so the match is exact and
                // case-sensitive.
                if (Utilities.Security.Decrypt(PlayDesignerConfigSettings.PD_Username, PlayDesignerConfigSettings.Salt) == dbUserData.User_Name)
                    isValidUser = true;

                // The only way out of this loop is AskUserToEnterGoodCredentials returning true.
                while (!isValidUser)
                {
                    isValidUser = AskUserToEnterGoodCredentials();
                }
            }
        }

        /// <summary>
        /// Shows the collected DesignLock messages; when the log is empty nothing appears.
        /// </summary>
        private void CommandMessages_Click(object sender, RoutedEventArgs e)
        {
            ShowOpenErrorMessages();
        }

        /// <summary>
        /// Opens the help window modally, passing this window to its constructor.
        /// </summary>
        private void CommandHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow help = new HelpWindow(this);
            help.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Flips _InternetStatusOverride each time the command runs, so two runs in a row restore
        /// its earlier value.
        /// </summary>
        private void I_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_InternetStatusOverride)
                _InternetStatusOverride = false;
            else
                _InternetStatusOverride = true;
        }

        /// <summary>
        /// Recreates a desktop shortcut chosen by the clicked menu item's header text. Each case
        /// first deletes an existing shortcut file of that name, because the Create...Shortcut
        /// methods skip creation and only beep when the file is already there.
        /// </summary>
        private void CreateIcon_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem m = sender as MenuItem;

                // Matching uses the exact header text, so a menu item whose header matches none of
                // the four case strings does nothing.
                string action = m.Header.ToString();

                switch (action)
                {
                    case "Create PlayDesigner Desktop Icon":

                        // A trailing backslash is added so the file name can be appended directly.
                        // The matching Create...Shortcut method builds the same path again.
                        string desktopPath1 = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

                        string iconPath1 = desktopPath1 + "PlayDesigner.lnk";

                        if (File.Exists(iconPath1))
                            File.Delete(iconPath1);

                        CreatePDShortcut();
                        break;
                    case "Create Purchase Manager Desktop Icon":

                        string desktopPath2 = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

                        string iconPath2 = desktopPath2 + "Purchase Manager.lnk";

                        if (File.Exists(iconPath2))
                            File.Delete(iconPath2);

                        CreatePMShortcut();
                        break;
                    case "Create Design Services Desktop Icon":

                        string desktopPath3 = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

                        string iconPath3 = desktopPath3 + "Design Services.lnk";

                        if (File.Exists(iconPath3))
                            File.Delete(iconPath3);

                        CreateDSShortcut();
                        break;
                    case "Create Kerkythea Desktop Icon":

                        string desktopPath4 = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

                        string iconPath4 = desktopPath4 + "Kerkythea.lnk";

                        if (File.Exists(iconPath4))
                            File.Delete(iconPath4);

                        CreateKTShortcut();
                        break;

                }
            }
        }


        /// <summary>
        /// Writes a Windows shell shortcut (.lnk) through the Windows Script Host COM object. It
        /// returns without creating anything when the target or description is empty, reporting
        /// this only to the console. Nothing is written to disk until Save is called at the end.
        /// </summary>
        public static void CreateIcon(string Description, string ShortcutPath, string TargetPath, string IconPath, string WorkingDirectory, string Arguments)
        {
            // Validate input parameters

            if (string.IsNullOrEmpty(TargetPath) || string.IsNullOrEmpty(Description))

            {

                Console.WriteLine("Target path or description is empty. Shortcut creation aborted.");

                return;

            }

            // Create a new Windows Script Host Shell COM object

            var shell = new WshShell();

            // The object returned by CreateShortcut is cast to IWshShortcut to reach its
            // TargetPath, IconLocation, Arguments and WorkingDirectory properties.
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(ShortcutPath);


            shortcut.TargetPath = TargetPath;

            shortcut.Description = Description;

            // Set the icon location for the shortcut

            if (!string.IsNullOrEmpty(IconPath) && (IconPath.ToUpper().EndsWith(".ICO") || IconPath.ToUpper().EndsWith(".EXE")))

            {

                // Set when the path ends in .ico or .exe. The test is done in upper case, so .Ico
                // or .exe also match, and the file need not exist for this branch.
                shortcut.IconLocation = IconPath;

            }

            if (!string.IsNullOrEmpty(IconPath) && System.IO.File.Exists(IconPath))
            {

                // Set again when the file exists, whatever its extension, so an existing file of
                // any type also becomes the icon source. When both tests pass, the same value is
                // simply assigned twice.
                shortcut.IconLocation = IconPath;

            }

            // Set the arguments for the shortcut

            if (!string.IsNullOrEmpty(Arguments))

            {

                // Arguments and working directory are set only when non-empty; otherwise the
                // shortcut keeps its defaults.
                shortcut.Arguments = Arguments;

            }

            // Set the working directory for the shortcut

            if (!string.IsNullOrEmpty(WorkingDirectory))

            {
                shortcut.WorkingDirectory = WorkingDirectory;

            }

            // Save the shortcut to disk

            shortcut.Save();

            Console.WriteLine("Shortcut created successfully.");

        }


        /// <summary>
        /// Takes the first icon in a file through the native ExtractIcon call and returns a copy
        /// sized size by size pixels. A zero handle is treated as failure and raises an exception.
        /// </summary>
        private static Icon ExtractIcon(string filePath, int size)
        {
            // Index 0 asks for the first icon in the file, and IntPtr.Zero is passed as the
            // instance handle.
            var hIcon = NativeMethods.ExtractIcon(IntPtr.Zero, filePath, 0);
            if (hIcon != IntPtr.Zero)
            {
                var icon = System.Drawing.Icon.FromHandle(hIcon);
                // The Icon(Icon, int, int) constructor produces a new Icon at the requested size
                // from the one wrapping the native handle.
                return new Icon(icon, size, size);
            }
            else
            {
                throw new Exception("Failed to extract icon from file.");
            }
        }


        /// <summary>
        /// Builds the main program's desktop shortcut, pointing at its executable in the binaries
        /// folder, which also serves as the icon source. BinariesPath is joined by plain
        /// concatenation, so it must end with a separator. If the shortcut file already exists,
        /// nothing is written and the console beeps.
        /// </summary>
        private void CreatePDShortcut()
        {

            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

            string iconPath = desktopPath + "PlayDesigner.lnk";

            string targetPath = PDU.Instance.BinariesPath + "QuavivanDesigner.exe";

            string arguments = string.Empty;

            string workingDirectory = string.Empty;

            string icoPath = targetPath;

            if (!File.Exists(iconPath))
            {
                CreateIcon("PlayDesigner", iconPath, targetPath, icoPath, arguments, workingDirectory);
            }
            else
                Console.Beep();
        }

        /// <summary>
        /// Follows the same pattern as CreatePDShortcut for the purchase manager executable.
        /// </summary>
        private void CreatePMShortcut()
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

            string iconPath = desktopPath + "Purchase Manager.lnk";

            string targetPath = PDU.Instance.BinariesPath + "PurchaseManager.exe";

            string arguments = string.Empty;

            string workingDirectory = string.Empty;

            string icoPath = targetPath;

            if (!File.Exists(iconPath))
            {
                CreateIcon("Purchase Manager", iconPath, targetPath, icoPath, arguments, workingDirectory);
            }
            else
                Console.Beep();
        }

        /// <summary>
        /// Points at the same executable as CreatePMShortcut but under another shortcut name. It is
        /// the only one of these methods whose workingDirectory local is non-empty.
        /// </summary>
        private void CreateDSShortcut()
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

            string iconPath = desktopPath + "Design Services.lnk";

            string targetPath = PDU.Instance.BinariesPath + "PurchaseManager.exe";

            string arguments = string.Empty;

            string workingDirectory = "**[PROPOSAL_REQUEST]";

            string icoPath = targetPath;

            if (!File.Exists(iconPath))
            {
                CreateIcon("Design Services", iconPath, targetPath, icoPath, arguments, workingDirectory);
            }
            else
                Console.Beep();
        }

        /// <summary>
        /// Follows the same pattern for another executable in the binaries folder, under its own
        /// shortcut name.
        /// </summary>
        private void CreateKTShortcut()
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

            string iconPath = desktopPath + "Kerkythea.lnk";

            string targetPath = PDU.Instance.BinariesPath + "Kerkythea.exe";

            string arguments = string.Empty;

            string workingDirectory = string.Empty;

            string icoPath = targetPath;

            if (!File.Exists(iconPath))
            {
                CreateIcon("Kerkythea", iconPath, targetPath, icoPath, arguments, workingDirectory);
            }
            else
                Console.Beep();
        }

        /// <summary>
        /// Starts a helper executable from the binaries folder if the file exists. When it is
        /// missing the click does nothing and shows no message, unlike
        /// RunSketchCanvasCommand_Click.
        /// </summary>
        private void TeamViewerCommand_Click(object sender, RoutedEventArgs e)
        {
            string targetPath = PDU.Instance.BinariesPath + "Quavivan_TV_QS.exe";



            if (File.Exists(targetPath))
                Utilities.Utilities.Run(targetPath, "", false);


        }

        /// <summary>
        /// Joins every logged message into one text, each under its DesignTab name followed by a
        /// colon and a newline, and shows it in a scrolling 400 by 300 dialog. Any exception is
        /// caught and only written to the console.
        /// </summary>
        public void ShowOpenErrorMessages()
        {
            try
            {
                if (ErrorMessageLog.Count > 0)
                {
                    string msg = string.Empty;
                    foreach (MessageClass mc in ErrorMessageLog)
                    {
                        msg += string.Format("{0}:\n", mc.DesignTabName);
                        msg += mc.Message;

                        // The blank-line separator is skipped for the last entry, so the text does
                        // not end with empty lines. For two entries A and B the result is
                        // "A-tab:\nA-msg\n\nB-tab:\nB-msg".
                        if (mc != ErrorMessageLog.Last())
                            msg += string.Format("\n\n");
                    }

                    ScrollerMsgBox msgBox = new ScrollerMsgBox("DesignLock Messages", msg, "", 400, 300, MessageBoxButton.OK);
                    msgBox.ShowDialog();
                }
            }
            catch
            {
                Console.WriteLine("Error in ShowOpenErrorMessages");
            }
        }
        /// <summary>
        /// Updates the attachments for a dependent component
        ///     1. Removes outstanding attachmnets that are no longer needed.
        ///     2. Adds new attachments as needed depending on the height
        /// </summary>
        /// <param name="dependent"></param>
        public async void UpdateAttachments3(Component2D dependent, DesignTab dt)
        {
            // The method is async void, so callers cannot await it. It returns to its caller at
            // the first await that has not yet finished, and the remaining steps run afterwards on
            // the captured context.
            PanelControl2D panelControl2D = dt.DesignPanel;
            // Starts as the dependent itself and is replaced by each placed attachment that has
            // post locations, so it ends as the last such attachment. Its file name later selects
            // the PostCapsRequired value.
            Component2D attachmentWithPosts = dependent;

            bool DependentMated = false;

            // Whether the dependent is mated steers the whole flow. Unmated dependents lose their
            // inherited posts, and only mated ones get attachments created.
            if (Utilities.Utilities.IsMated(dependent, dt))
                DependentMated = true;

            //remove existing attachments
            if (!DependentMated && dependent.InherittedPosts.Count > 0 && dependent.AttachmentType != "No Attachment")
            {
                // Inherited posts are deleted from the design by GUID and the list is cleared.
                // This happens only when the dependent is unmated, has inherited posts and has an
                // AttachmentType other than "No Attachment".
                foreach (PostInformation post in dependent.InherittedPosts)
                {
                    DesignTabFunctions.DeleteComponentByGUID(dt, post.PostID, false, false);
                }

                dependent.InherittedPosts.Clear();
            }

            //add new attachments
            foreach (AttachmentPoint ap in dependent.AttachmentPoints)
            {
                // Each attachment point gets a fresh ID and the dependent's height, layer and ID.
                // It also takes the tab's system type and attachment type, plus an angle computed
                // from its vector, before the attachment is loaded.
                if (DependentMated)
                {
                    ap.SystemType = dt.KCD_Data.SystemType;
                    ap.ID = Guid.NewGuid();
                    ap.Height = dependent.DesignHeight;
                    ap.DependentComponent = dependent.ID;

                    double VectorAngle = MathHelper.Trigonometry.VectorToAngle(ap.Vector);
                    ap.Angle = VectorAngle;

                    ap.Layer = dependent.Layer;
                    ap.Type = dt.GlobalAttachmentType;

                    // The point's own file name is kept if set; otherwise the dependent's stored
                    // name is used. If both are empty, a name is computed and stored on the
                    // dependent, so later points of the same dependent reuse it.
                    if (ap.Filename == string.Empty && dependent.AttachmentFilename != string.Empty)
                    {
                        ap.Filename = dependent.AttachmentFilename;
                        dependent.AttachmentFilename = ap.Filename;
                    }
                    else if (ap.Filename == string.Empty && dependent.AttachmentFilename == string.Empty)
                    {
                        ap.Filename = DesignTabFunctions.GetAttachmentFilename(dt, ap, dependent);
                        dependent.AttachmentFilename = ap.Filename;
                    }

                    // The chosen file name also becomes the tab's global attachment file name, so
                    // the last point processed sets the final value.
                    dt.GlobalAttachmentFilename = ap.Filename;


                    try
                    {
                        // The component family is loaded into the shared dictionary, and added to
                        // the library tree, only the first time a file name is seen. The Revision
                        // lookup below relies on this entry being present.
                        if (!ComponentDataDictionary.Instance.ContainsKey(ap.Filename))
                        {
                            var loadedFamily = ComponentDataDictionary.Instance.LoadComponentFamily(ap.Filename);
                            dt.PopulateLibraryTreeItem(loadedFamily);
                        }

                        // Awaited, so the rest of this point's work resumes after the load. A
                        // failure here or later in the block is swallowed by the empty catch, and
                        // the loop moves on to the next point.
                        Component2D attachment = await DesignTabFunctions.LoadOrDownloadAttachment(dt, ap.Filename);

                        // When the dependent has a color override, the new attachment's 3D
                        // counterpart is added to ComponentsWithColorOverrides if it is found and
                        // not already listed.
                        if (dt.GlobalAttachmentColorOverrides.ContainsKey(dependent.ID))
                        {
                            Component3D Newattachment3D = DesignTabFunctions.GetComponent3DFromID(dt, attachment.ID);

                            if (Newattachment3D != null && !dt.ComponentsWithColorOverrides.Contains(Newattachment3D))
                                dt.ComponentsWithColorOverrides.Add(Newattachment3D);
                        }

                        attachment.Layer = dependent.Layer;
                        attachment.IsAttachment = true;
                        attachment.AttachmentType = dependent.AttachmentType;
                        attachment.DesignHeight = ap.Height;
                        // ZIndex is derived as the height plus one; for example, a height of 36
                        // gives 37.
                        attachment.ZIndex = ap.Height + 1;
                        attachment.DependentComponents.Add(ap.DependentComponent);

                        attachment.Revision = ComponentDataDictionary.Instance[ap.Filename].Revision;

                        attachment.DesignTab = dt;

                        //Converts dependent's position relative from the attachments perspective
                        Point newLocation = dependent.TransformToAncestor(dt.DesignPanel).Transform(ap.Position);

                        // The point's position, given in the dependent's coordinates, has been
                        // mapped into DesignPanel coordinates by TransformToAncestor, so snapping
                        // works in panel space.
                        panelControl2D.SetComponentsPositionWithSnapping(attachment, newLocation);

                        // link dependent to attachment
                        ap.ID = attachment.ID;

                        // attachment should match dependent height for new attachment price model
                        attachment.DesignHeight = dependent.DesignHeight;
                        if (attachment != null && attachment.Position.X != double.NaN && attachment.Position.Y != double.NaN)
                        {
                            // The attachment is rotated by its SnapAngle and the angle is then
                            // reset to zero, so a later rotation starts from zero.
                            panelControl2D.RotateComponent(attachment, attachment.SnapAngle);

                            //reset the snapangle after we rotate it.
                            attachment.SnapAngle = 0;

                            //added to address a bug where the height on the attachment gets reset
                            attachment.DesignHeight = dependent.DesignHeight;
                            // The added event is raised only after height, rotation and position
                            // are final.
                            panelControl2D.InvokeComponentAdded(attachment);

                            //I don't need to process the posts when the dependent component is on my list
                            bool processPosts = true;
                            // Dependents whose file name is in CompsWithFixedPostLocations keep
                            // their own posts and take none from their attachments.
                            if (ComponentDataDictionary.Instance.CompsWithFixedPostLocations.Contains(dependent.FileName))
                                processPosts = false;

                            //Now process the post locations of the components
                            if (processPosts && attachment.PostLocations.Count > 0)
                            {
                                // Inherited posts are cleared for each attachment with posts, so
                                // after this loop only the last such attachment's posts remain
                                // inherited.
                                ap.HasPosts = true;
                                attachmentWithPosts = attachment;
                                dependent.InherittedPosts.Clear();

                                foreach (PostInformation post in attachment.PostLocations)
                                {
                                    if (!dependent.InherittedPosts.Contains(post))
                                    {
                                        //if the attachment adds posts to the dependent structure, only inherit if the dependent hasn't added posts
                                        dependent.InherittedPosts.Add(post);

                                        // Posts are copied into the dependent's own post locations
                                        // only when it has no posts of its own.
                                        if (!dependent.HasPosts)
                                        {
                                            //if the attachment adds posts to the dependent structure recalc positions before adding
                                            Point NewPosition = new Point(post.Position.X - attachment.InsertionPoint.X, post.Position.Y - attachment.InsertionPoint.Y);
                                            // The post is shifted from the attachment's insertion
                                            // point to the dependent's. For example, a post at
                                            // (110, 50) with attachment insertion (100, 40) and
                                            // dependent insertion (10, 20) gives offset (10, 10)
                                            // and new position (20, 30). The PostInformation
                                            // object itself is changed, so the attachment's list
                                            // sees the new position too.
                                            post.Position = new Point(dependent.InsertionPoint.X + NewPosition.X, dependent.InsertionPoint.Y + NewPosition.Y);
                                            dependent.PostLocations.Add(post);
                                        }
                                    }
                                }
                            }
                            // Ground color elements are refreshed after each attachment is placed.
                            DesignTabFunctions.UpdateGroundColorElements(dt);

                            // Height labels are shown again when the height toggle is on, so the
                            // new attachment's label appears.
                            if (dt.btnToggleHeight.IsChecked.GetValueOrDefault())
                                dt.ModifyToggleTextVisibility(Visibility.Visible);
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // now check attachment posts and decide if there are any posts that need to be added to the
            // dependent structure
            bool attachmentsHavePosts = false;
            // Second pass: the post lists of every attachment the dependent's points currently
            // link to are gathered, keyed by attachment.
            Dictionary<Component2D, List<PostInformation>> attachment_Posts = new Dictionary<Component2D, List<PostInformation>>();
            if (dependent.HasAttachments)
            {
                foreach (AttachmentPoint ap in dependent.AttachmentPoints)
                {
                    if (ap.HasPosts)
                        attachmentsHavePosts = true;

                    // ap.ID was set to the placed attachment's ID in the first loop, so this
                    // lookup finds attachments placed during this call as well as older ones.
                    Component2D attachment = DesignTabFunctions.GetComponent2DFromID(dt, ap.ID);

                    if (attachment != null)
                    {
                        attachment_Posts.Add(attachment, attachment.PostLocations);
                    }
                }

                // Attachment posts are copied onto the dependent only when some point has posts
                // and the dependent has neither inherited nor own posts. The same offset shift as
                // in the first loop is used.
                if (attachmentsHavePosts && dependent.InherittedPosts.Count == 0 && dependent.PostLocations.Count == 0)
                {
                    foreach (KeyValuePair<Component2D, List<PostInformation>> attachmentPostInfo in attachment_Posts)
                    {
                        foreach (PostInformation post in attachmentPostInfo.Value)
                        {
                            if (!dependent.PostLocations.Contains(post))
                            {
                                //if the attachment adds posts to the dependent structure recalc positions before adding
                                Point NewPosition = new Point(post.Position.X - attachmentPostInfo.Key.InsertionPoint.X, post.Position.Y - attachmentPostInfo.Key.InsertionPoint.Y);
                                post.Position = new Point(dependent.InsertionPoint.X + NewPosition.X, dependent.InsertionPoint.Y + NewPosition.Y);
                                dependent.PostLocations.Add(post);
                                dependent.InherittedPosts.Add(post);
                            }
                        }
                    }
                }
            }

            // If no posts are inherited yet, the attachment posts are added to the inherited list
            // without shifting. When the block above has added any posts, this step is skipped.
            if (attachmentsHavePosts && dependent.InherittedPosts.Count == 0)
            {
                foreach (KeyValuePair<Component2D, List<PostInformation>> attachmentPostInfo in attachment_Posts)
                {
                    if (attachmentPostInfo.Value.Count > 0)
                    {
                        foreach (PostInformation post in attachmentPostInfo.Value)
                            dependent.InherittedPosts.Add(post);
                    }
                }
            }

            if (DependentMated && dependent.PostLocations.Count > 0)
            {
                List<PostInformation> NewInherittedPosts = new List<PostInformation>();
                List<PostInformation> NewPostLocations = new List<PostInformation>();
                foreach (PostInformation post in dependent.PostLocations)
                {
                    if (post.PostID != new Guid())
                    {
                        NewInherittedPosts.Add(post);
                        NewPostLocations.Add(post);
                    }
                }
                // The rebuilt lists replace the originals only when there are more post locations
                // than inherited posts. The second test reads the counts again after the first
                // assignment may have changed them.
                if (dependent.PostLocations.Count > dependent.InherittedPosts.Count)
                    dependent.PostLocations = NewPostLocations;

                if (dependent.PostLocations.Count > dependent.InherittedPosts.Count)
                    dependent.InherittedPosts = NewInherittedPosts;

                // Posts are added to the panel using the PostCapsRequired value of
                // attachmentWithPosts, which is still the dependent itself when no attachment with
                // posts was placed during this call.
                dt.DesignPanel.AddPosts(dependent, ComponentDataDictionary.Instance[attachmentWithPosts.FileName].PostCapsRequired);
            }

            try
            {
                // For each dependent with a color override, its first prefix and color are passed
                // to every attachment linked from its points. The attachment's existing 2D
                // overrides are replaced and its 3D model recolored, and any error silently stops
                // the rest.
                if (dt.GlobalAttachmentColorOverrides.Count > 0)
                {
                    foreach (KeyValuePair<Guid, Dictionary<string, string>> item in dt.GlobalAttachmentColorOverrides)
                    {
                        Component2D denendent2D = DesignTabFunctions.GetComponent2DFromID(dt, item.Key);
                        Dictionary<string, string> colorsetting = item.Value;

                        // Only the first entry of each override dictionary is applied.
                        string prefix = colorsetting.First().Key;
                        string color = colorsetting.First().Value;


                        if (denendent2D.HasAttachments)
                        {
                            //find any attachments and color them that same color from the dependent color overrides
                            foreach (AttachmentPoint attachment in denendent2D.AttachmentPoints)
                            {
                                if (attachment.ID != new Guid())
                                {
                                    Component2D Attachment2D = DesignTabFunctions.GetComponent2DFromID(dt, attachment.ID);
                                    Attachment2D.ColorOverrides.Clear();
                                    Attachment2D.ColorOverrides.Add(prefix, color);

                                    Component3D attachment3D = DesignTabFunctions.GetComponent3DFromID(dt, attachment.ID);

                                    DesignTabFunctions.RecolorComponentByPrefix(dt, attachment3D, prefix, color);
                                }

                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Shows the user window with Show rather than ShowDialog, so the main window stays usable
        /// while it is open.
        /// </summary>
        public void GetUserInformation()
        {
            PlayDesignerUserWindow p = new UI.PlayDesignerUserWindow(PDU.Instance);
            p.Show();
        }

        private void GetUserDataCommand_Click(object sender, RoutedEventArgs e)
        {
            GetUserInformation();
        }

        /// <summary>
        /// The screenshot command is always enabled.
        /// </summary>
        private void ScreenShot_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ScreenShot_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Puts the current ClipboardCache on the clipboard as text; no screenshot is taken in
            // this handler.
            Clipboard.SetData(DataFormats.Text, ClipboardCache);
        }


        /// <summary>
        /// Starts the sketch program from the binaries folder, or shows a message when the
        /// executable is missing.
        /// </summary>
        private void RunSketchCanvasCommand_Click(object sender, RoutedEventArgs e)
        {
            string targetPath = PDU.Instance.BinariesPath + "SketchCanvas.exe";

            if (File.Exists(targetPath))
            {
                Utilities.Utilities.Run(targetPath, "", false);
            }
            else
            {
                MessageBox.Show("Cannot find the SketchCanvas application in your PlayDesigner folder. Please contact the Quavivan IT Department to resolve this issue.");
            }
        }

        /// <summary>
        /// Starts disabled and is enabled only when the selected tab is a DesignTab with a selected
        /// component. A non-DesignTab selection yields a null cast and a missing selection makes
        /// the index throw; both end in the empty catch with the command disabled.
        /// </summary>
        private void CommandStructureOrComponentSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            try
            {
                DesignTab d = tabControl.Items[tabControl.SelectedIndex] as PlayDesigner.UI.DesignTab;

                e.CanExecute = d.IsComponentSelected;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs only when the project properties dialog returns true. The title is then rebuilt,
        /// with the edited DesignTab name in brackets when one is set, and every DesignTab's
        /// use-zone overlays and budget status are refreshed.
        /// </summary>
        private void menuItemProjectProperties_Click(object sender, RoutedEventArgs e)
        {
            ProjectPropertiesWindow prjWindow = new ProjectPropertiesWindow(PDU.Instance.UserType, this);

            if (prjWindow.ShowDialog().GetValueOrDefault())
            {
                Title = $"{_PlayDesignerName} ({PlayDesignerConfigSettings.CompanyName}) - {ProjectProperties.Instance.ProjectName}";

                if (_EditDesignTab != string.Empty)
                    Title += $" [{_EditDesignTab}]";

                foreach (TabItem item in tabControl.Items)
                {
                    if (item is DesignTab)
                    {
                        DesignTab dt = item as DesignTab;

                        // With UseZone on, the overlay refreshed with true is visible only when
                        // ShowASTM was set, the one refreshed with false is hidden, and ShowCSA is
                        // cleared. With UseZone off, the false overlay is visible only when
                        // ShowCSA was set, the true one is hidden, and ShowASTM is cleared. All
                        // four branches show or hide the budget status from PriceExceedsBudget.
                        if (prjWindow.UseZone && dt.DesignPanel.ShowASTM)
                        {
                            dt.RefreshUseZone(Visibility.Visible, true);
                            dt.RefreshUseZone(Visibility.Hidden, false);
                            dt.DesignPanel.ShowCSA = false;

                            if (PriceExceedsBudget)
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Hidden;
                            }
                        }
                        else if (prjWindow.UseZone && !dt.DesignPanel.ShowASTM)
                        {
                            dt.RefreshUseZone(Visibility.Hidden, true);
                            dt.RefreshUseZone(Visibility.Hidden, false);
                            dt.DesignPanel.ShowCSA = false;
                            if (PriceExceedsBudget)
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Hidden;
                            }
                        }
                        else if (!prjWindow.UseZone && dt.DesignPanel.ShowCSA)
                        {
                            dt.RefreshUseZone(Visibility.Hidden, true);
                            dt.RefreshUseZone(Visibility.Visible, false);
                            dt.DesignPanel.ShowASTM = false;
                            if (PriceExceedsBudget)
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Hidden;
                            }
                        }
                        else if (!prjWindow.UseZone && !dt.DesignPanel.ShowCSA)
                        {
                            dt.RefreshUseZone(Visibility.Hidden, true);
                            dt.RefreshUseZone(Visibility.Hidden, false);
                            dt.DesignPanel.ShowASTM = false;
                            if (PriceExceedsBudget)
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                dt.statusExceededBudget.Visibility = Visibility.Hidden;
                            }
                        }

                        // The zone buttons follow the project's ASTMUseZone: exactly one of the
                        // ASTM and CSA buttons is visible and the other is collapsed.
                        if (ProjectProperties.Instance.ASTMUseZone)
                        {
                            dt.btnASTMZone.Visibility = Visibility.Visible;
                            dt.btnCSAZone.Visibility = Visibility.Collapsed;
                        }
                        else if (!ProjectProperties.Instance.ASTMUseZone)
                        {
                            dt.btnASTMZone.Visibility = Visibility.Collapsed;
                            dt.btnCSAZone.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens distributor settings modally, with an empty edit tab name and this window as
        /// owner.
        /// </summary>
        private void DistributorSettingsCmd_Click(object sender, RoutedEventArgs e)
        {
            string editDTName = string.Empty;
            DistributorSettings dsw = new DistributorSettings(this, editDTName);
            dsw.Owner = this;
            dsw.ShowDialog();
        }
    }
}
