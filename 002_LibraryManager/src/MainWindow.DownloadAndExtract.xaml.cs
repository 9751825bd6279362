/*
 * Installs, backs up and checks a local component library under the application data folder.
 * Updated component zips queued in UpdatedComponentCue are unpacked from a temp folder into one
 * subfolder per family, after the old .xaml, -3D.xaml and .jpg copies are removed. Library and
 * image archives placed in Temp\PlayDesigner are unzipped when a download finishes: the completed
 * handlers call ExtractLibrary or ExtractImages on the UI thread, and the progress handlers turn
 * byte counts into whole percentages for the progress bars. The backup step moves the LIBRARY
 * folder and copies three XML data files into SUPPORT\BACKUP, asking before it replaces an earlier
 * backup. The missing-file scan walks the components of one chosen family and records, per file
 * name, which expected suffixes are absent or empty.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;
using LibraryManager.Utilities;
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using System.Windows.Threading;
using System.Windows.Controls;

namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Unpacks each queued update into its family folder and adds a row for it to the status
        /// panel. The install button is greyed out at the start and is not re-enabled here. The
        /// purge button is enabled only after the loop has handled every queued name. A name whose
        /// zip is missing from the UPDATED temp folder is skipped with no row and no message.
        /// </summary>
        private void InstallUpdatedComponents()
        {
            string Source = "";
            // Ends in a backslash because family and file names are appended to it by plain string
            // concatenation below.
            string DestinationPath = $"{ApplicationDataLocalPath}\\PlayDesigner\\SUPPORT\\LIBRARY\\";

            string context = "";
            string familyName = "";

            // CreateDirectory also creates any missing parent folders, so this one call builds the
            // whole SUPPORT\LIBRARY chain on a first install.
            if (!Directory.Exists(DestinationPath))
                Directory.CreateDirectory(DestinationPath);

            InstallUpdatedBtn.IsEnabled = false;
            InstallUpdatedBtn.Foreground = Brushes.Gray;
            InstallUpdatedBtn.Opacity = 0.4;

            this.UpdatedStatus.Visibility = Visibility.Visible;
            this.CloseUpdatedStatus.Visibility = Visibility.Visible;
            // Clears rows from an earlier run so the panel lists only this run's components.
            this.UpdatedStatusStack.Children.Clear();

            foreach (var filename in UpdatedComponentCue)
            {
                // Queued entries are base names without an extension; the .zip suffix is added
                // below when the archive path is built.
                Source = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\LIBRARY\\UPDATED\\";

                // The returned family name becomes the target subfolder. For example, if it
                // returns Rails, the files land in ...\SUPPORT\LIBRARY\Rails\.
                familyName = GetFamilyFromFilename(filename);
                context = $"{DestinationPath}{familyName}\\";

                if (!Directory.Exists(context))
                    Directory.CreateDirectory(context);

                try
                {
                    var zippedFile = $"{Source}{filename}.zip";

                    string ZipFilename = $"{filename}.zip";

                    // Only names with a matching zip in the UPDATED folder get a status row and an
                    // extraction.
                    if (File.Exists(zippedFile))
                    {
                        // We have a match, we need to extract the file to the destination directory

                        var label = new Label()
                        {
                            Content = ZipFilename,
                            Width = 300,
                            FontSize = 11,
                            BorderThickness = new Thickness(0),
                            BorderBrush = Brushes.Gray,
                            Foreground = Brushes.Black,
                        };

                        // Second column of the row. The tooltip set below repeats the family name,
                        // which still shows the full text when it is wider than the 180-pixel
                        // label.
                        var columnLabel = new Label()
                        {
                            Content = GetFamilyFromFilename(filename),
                            Width = 180,
                            FontSize = 11,
                            Margin = new Thickness(5, 0, 0, 0),
                            BorderThickness = new Thickness(0),
                            BorderBrush = Brushes.Gray,
                            Foreground = Brushes.Black,
                        };
                        columnLabel.ToolTip = columnLabel.Content.ToString();

                        var stack = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                        };

                        stack.Children.Add(label);
                        stack.Children.Add(columnLabel);

                        UpdatedStatusStack.Children.Add(stack);
                        // Keeps the newest row in view as the list grows past the scroller's
                        // height.
                        UpdatedStatusScroller.ScrollToEnd();

                        // Invoke blocks until the delegate has run, so each component's old files
                        // are cleared and its zip is extracted before the loop moves to the next
                        // name. The three known file kinds are deleted first so that a copy from
                        // an earlier install does not remain beside the new files.
                        this.Dispatcher.Invoke(() =>
                        {
                            if (File.Exists($"{DestinationPath}{familyName}\\{filename}.xaml"))
                            {
                                Console.WriteLine($"Deleting {DestinationPath}{familyName}\\{filename}.xaml");
                                File.Delete($"{DestinationPath}{familyName}\\{filename}.xaml");
                            }

                            if (File.Exists($"{DestinationPath}{familyName}\\{filename}-3D.xaml"))
                            {
                                Console.WriteLine($"Deleting {DestinationPath}{familyName}\\{filename}-3D.xaml");
                                File.Delete($"{DestinationPath}{familyName}\\{filename}-3D.xaml");
                            }

                            if (File.Exists($"{DestinationPath}{familyName}\\{filename}.jpg"))
                            {
                                Console.WriteLine($"Deleting {DestinationPath}{familyName}\\{filename}.jpg");
                                File.Delete($"{DestinationPath}{familyName}\\{filename}.jpg");
                            }

                            // The extractor receives the user type, the UPDATED folder and the
                            // bare zip name separately. Its target is the family folder created
                            // above.
                            DotNetZip.ExtractFiles(UserInformation.UserType, Source, ZipFilename, $"{DestinationPath}{familyName}\\");

                        }, DispatcherPriority.SystemIdle);

                        // Forces a layout pass so the newly added row is measured and arranged
                        // before the next component is handled.
                        UpdateLayout();
                    }
                }
                catch (Exception Exw)
                {
                    // A failure for one component is swallowed so the rest of the queue still
                    // installs. Only a user whose type upper-cases to DEVELOPER sees the exception
                    // text.
                    if (UserInformation.UserType.ToUpper() == "DEVELOPER")
                        MessageBox.Show($"Error extracting component\n\n" + Exw.ToString());
                }
            }

            PurgeUpdatedBtn.IsEnabled = true;
            PurgeUpdatedBtn.Foreground = Brushes.Black;
            PurgeUpdatedBtn.Opacity = 1;
        }

        /// <summary>
        /// With PromptUser set to false, the call goes straight to DownloadTemplates. Setting it to
        /// true adds a Yes/No prompt, and a short 1000 Hz beep after a confirmed download.
        /// </summary>
        public void DownloadAndExtractTemplates()
        {
            bool PromptUser = false;

            if (PromptUser)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Download the latest template files?", "Download Templates", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    DownloadTemplates();
                    Console.Beep(1000, 40);
                }
            }
            else
            {
                DownloadTemplates();
            }
        }

        /// <summary>
        /// Follows the same pattern as DownloadAndExtractTemplates, with the same PromptUser
        /// switch, but for DownloadImages.
        /// </summary>
        public void DownloadAndExtractImages()
        {
            bool PromptUser = false;

            if (PromptUser)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Download the latest image files?", "Download Images", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    DownloadImages();
                    Console.Beep(1000, 40);
                }
            }
            else
            {
                DownloadImages();
            }
        }

        /// <summary>
        /// Moves the whole LIBRARY folder into SUPPORT\BACKUP and copies ComponentData.xml,
        /// ColorData.xml and FillerData.xml beside it. The library is moved, not copied, so after
        /// it reaches BACKUP, SUPPORT\LIBRARY no longer exists; the XML files stay where they are.
        /// There is no exception handling here, so an IO failure propagates to the caller and skips
        /// the remaining steps.
        /// </summary>
        private void BackupLibraryAndXML()
        {
            string sPath = ApplicationDataLocalPath + "\\PlayDesigner\\SUPPORT\\";
            string BackupPath = sPath + "BACKUP";
            string LibraryPath = sPath + "LIBRARY";
            string ComponentFile = "ComponentData.xml";
            string ColorFile = "ColorData.xml";
            string FillerFile = "FillerData.xml";

            if (!Directory.Exists(BackupPath))
                Directory.CreateDirectory(BackupPath);

            Console.WriteLine($"Moving LIBRARY to Backup folder...");

            if (Directory.Exists(LibraryPath))
            {
                // Overwrite BACKUP\LIBRARY

                if (Directory.Exists($"{BackupPath}\\LIBRARY\\"))
                {
                    // Prompt the user

                    MessageBoxResult result = System.Windows.MessageBox.Show($"A library backup already exists, delete?", "Delete Library Backup", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    // On Yes, the old backup is deleted first because Directory.Move throws when
                    // the destination already exists. On No, nothing is moved and the current
                    // LIBRARY stays in place.
                    if (result == MessageBoxResult.Yes)
                    {
                        // Delete original LIBRARY in BACKUP and move updated version in there as LIBRARY

                        Directory.Delete($"{BackupPath}\\LIBRARY\\", true);
                        Directory.Move(LibraryPath, $"{BackupPath}\\LIBRARY\\");
                    }
                }
                else
                {
                    // This is a first backup, so the folder is simply moved. Directory.Move cannot
                    // cross volumes, which holds here because both paths sit under sPath.
                    Directory.Move(LibraryPath, $"{BackupPath}\\LIBRARY\\");
                }
            }

            // The XML copies go to sPath + Backup. On a case-insensitive Windows file system, that
            // is the same BACKUP folder created above.
            if (File.Exists($"{sPath}{ComponentFile}"))
            {
                if (File.Exists($"{sPath}Backup\\{ComponentFile}"))
                {
                    // Answering No keeps the earlier backup copy of this file and moves on to the
                    // next one.
                    MessageBoxResult result = System.Windows.MessageBox.Show($"The file {ComponentFile} already exists, overwrite?", "Overwrite ComponentData", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        // The old copy is deleted first because File.Copy without an overwrite
                        // flag throws when the target file exists.
                        File.Delete($"{sPath}Backup\\{ComponentFile}");

                        Console.WriteLine($"Copying {ComponentFile} to {BackupPath}");

                        File.Copy($"{sPath}{ComponentFile}", $"{sPath}Backup\\{ComponentFile}");
                    }
                }
                else
                {
                    Console.WriteLine($"Copying {ComponentFile} to {BackupPath}");

                    File.Copy($"{sPath}{ComponentFile}", $"{sPath}Backup\\{ComponentFile}");
                }
            }

            // Applies the same prompt-or-copy steps as ComponentData.xml, here to ColorData.xml.
            if (File.Exists($"{sPath}{ColorFile}"))
            {
                if (File.Exists($"{sPath}Backup\\{ColorFile}"))
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show($"The file {ColorFile} already exists, overwrite?", "Overwrite ComponentData", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        File.Delete($"{sPath}Backup\\{ColorFile}");

                        Console.WriteLine($"Copying {ColorFile} to {BackupPath}");

                        File.Copy($"{sPath}{ColorFile}", $"{sPath}Backup\\{ColorFile}");
                    }
                }
                else
                {
                    Console.WriteLine($"Copying {ColorFile} to {BackupPath}");

                    File.Copy($"{sPath}{ColorFile}", $"{sPath}Backup\\{ColorFile}");
                }
            }

            // Applies the same prompt-or-copy steps to FillerData.xml, the last of the three data
            // files.
            if (File.Exists($"{sPath}{FillerFile}"))
            {
                if (File.Exists($"{sPath}Backup\\{FillerFile}"))
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show($"The file {FillerFile} already exists, overwrite?", "Overwrite ComponentData", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        File.Delete($"{sPath}Backup\\{FillerFile}");

                        Console.WriteLine($"Copying {FillerFile} to {BackupPath}");

                        File.Copy($"{sPath}{FillerFile}", $"{sPath}Backup\\{FillerFile}");
                    }
                }
                else
                {
                    Console.WriteLine($"Copying {FillerFile} to {BackupPath}");

                    File.Copy($"{sPath}{FillerFile}", $"{sPath}Backup\\{FillerFile}");
                }
            }
        }

        /// <summary>
        /// Removes any TEMPLATES.exe left in the temp folder. That delete sits outside the try, so
        /// a failure there reaches the caller rather than the message box.
        /// </summary>
        private void DownloadTemplates()
        {
            string Filename = "TEMPLATES.exe";

            string Destinationpath = $"{ApplicationDataLocalPath}\\PlayDesigner\\";
            string Tempath = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\";

            if (File.Exists($"{Tempath}{Filename}"))
            {
                File.Delete($"{Tempath}{Filename}");
            }

            try
            {
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error downloading templates - {ex.Message}");
            }
        }

        /// <summary>
        /// Removes any IMAGES.exe left in the temp folder. As in DownloadTemplates, the delete sits
        /// outside the try block.
        /// </summary>
        private void DownloadImages()
        {
            string Filename = "IMAGES.exe";

            string Destinationpath = $"{ApplicationDataLocalPath}\\PlayDesigner\\";
            string Tempath = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\";

            if (File.Exists($"{Tempath}{Filename}"))
            {
                File.Delete($"{Tempath}{Filename}");
            }

            try
            {
            }
            catch (Exception Ex)
            {
                System.Windows.MessageBox.Show($"Error downloading images - {Ex.Message}");
            }
        }

        /// <summary>
        /// Unzips LIBRARY.exe from Temp\PlayDesigner into the PlayDesigner folder and then ticks
        /// _LibCb; if the archive is absent, it silently does nothing. The notice box is modal, so
        /// extraction begins only after the user dismisses it. Extraction errors are caught by the
        /// inner handler, so _LibCb is still ticked after a failed unzip. The outer handler covers
        /// failures from UpdateLayout or from setting the check box.
        /// </summary>
        private void ExtractLibrary()
        {
            string Filename = "LIBRARY.exe";

            string Destinationpath = $"{ApplicationDataLocalPath}\\PlayDesigner\\";
            string Tempath = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\";

            if (File.Exists($"{Tempath}{Filename}"))
            {
                // Extract the file to the output directory

                try
                {
                    // For this to work we have to UpdateLayout() first, I'm not sure why.

                    this.UpdateLayout();

                    try
                    {
                        // Both user-type branches make the same unzip call; only the wording of
                        // the notice differs.
                        if (UserInformation.UserType.ToUpper() == "REP")
                        {
                            System.Windows.MessageBox.Show($"Attempting to extract -y {Tempath}{Filename} to the directory {Destinationpath}");
                            DotNetZip.UnZipFile($"{Tempath}{Filename}", Destinationpath);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show($"Attempting to extract {Tempath}{Filename} to the directory {Destinationpath}");
                            DotNetZip.UnZipFile($"{Tempath}{Filename}", Destinationpath);
                        }
                    }
                    catch (Exception Ex)
                    {
                        System.Windows.MessageBox.Show($"Error extracting PlayDesigner Library\n\n" + Ex.Message);
                    }

                    _LibCb.IsChecked = true  ;
                }
                catch (Exception Ex)
                {
                    System.Windows.MessageBox.Show("Error extracting library - " + Ex.Message);
                }
            }
        }

        /// <summary>
        /// Does the same as the parameterless ExtractLibrary, but for an archive path supplied by
        /// the caller. The destination is fixed to the PlayDesigner folder. A missing file does
        /// nothing, and _LibCb is ticked even if the inner unzip failed.
        /// </summary>
        public void ExtractLibrary(string LibrarySourceFilename)
        {
            string Destinationpath = $"{ApplicationDataLocalPath}\\PlayDesigner\\";

            if (File.Exists(LibrarySourceFilename))
            {
                // Extract the file to the output directory

                try
                {
                    // For this to work we have to UpdateLayout() first, I'm not sure why.

                    this.UpdateLayout();

                    try
                    {
                        if (UserInformation.UserType.ToUpper() == "REP")
                        {
                            System.Windows.MessageBox.Show($"Attempting to extract -y {LibrarySourceFilename} to the directory {Destinationpath}");
                            LibraryManager.Utilities.DotNetZip.UnZipFile(LibrarySourceFilename, Destinationpath);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show($"Attempting to extract {LibrarySourceFilename} to the directory {Destinationpath}");
                            LibraryManager.Utilities.DotNetZip.UnZipFile(LibrarySourceFilename, Destinationpath);
                        }
                    }
                    catch (Exception Ex)
                    {
                        System.Windows.MessageBox.Show($"Error extracting PlayDesigner Library\n\n" + Ex.Message);
                    }

                    _LibCb.IsChecked = true;
                }
                catch (Exception Ex)
                {
                    System.Windows.MessageBox.Show("Error extracting library - " + Ex.Message);
                }
            }
        }

        /// <summary>
        /// Unzips IMAGES.exe from the temp folder into SUPPORT\IMAGES and then ticks _ImgCb. The
        /// target folder is created first so it exists before extraction.
        /// Executable_DownloadFileCompleted calls this when the finished download is an image
        /// archive.
        /// </summary>
        private void ExtractImages()
        {
            string Filename = "IMAGES.exe";

            string Destinationpath = $"{ApplicationDataLocalPath}\\PlayDesigner\\SUPPORT\\IMAGES\\";
            string Tempath = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\";

            if (!Directory.Exists(Destinationpath))
            {
                Directory.CreateDirectory(Destinationpath);
            }

            if (File.Exists($"{Tempath}{Filename}"))
            {
                try
                {
                    this.UpdateLayout();

                    try
                    {
                        if (UserInformation.UserType.ToUpper() == "REP")
                        {
                            System.Windows.MessageBox.Show($"Attempting to extract -y {Tempath}{Filename} to the directory {Destinationpath}");
                            DotNetZip.UnZipFile($"{Tempath}{Filename}", Destinationpath);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show($"Attempting to extract {Tempath}{Filename} to the directory {Destinationpath}");
                            DotNetZip.UnZipFile($"{Tempath}{Filename}", Destinationpath);
                        }
                    }
                    catch (Exception Ex)
                    {
                        System.Windows.MessageBox.Show($"Error extracting PlayDesigner Images\n\n" + Ex.Message);
                    }

                    _ImgCb.IsChecked = true;
                }
                catch (Exception Ex)
                {
                    System.Windows.MessageBox.Show("Error extracting images - " + Ex.Message);
                }
            }
        }

        /// <summary>
        /// Extracts a caller-supplied archive into SUPPORT\IMAGES. Unlike the parameterless
        /// ExtractImages, it ticks _TemCb afterwards, and does so even when the inner unzip failed.
        /// </summary>
        public void ExtractImages(string imagesSourceFilename)
        {
            string Destinationpath = $"{ApplicationDataLocalPath}\\PlayDesigner\\SUPPORT\\IMAGES\\";

            if (!Directory.Exists(Destinationpath))
            {
                Directory.CreateDirectory(Destinationpath);
            }

            if (File.Exists(imagesSourceFilename))
            {
                try
                {
                    this.UpdateLayout();

                    try
                    {
                        if (UserInformation.UserType.ToUpper() == "REP")
                        {
                            MessageBox.Show($"Attempting to extract -y {imagesSourceFilename} to the directory {Destinationpath}");
                            DotNetZip.UnZipFile(imagesSourceFilename, Destinationpath);
                        }
                        else
                        {
                            MessageBox.Show($"Attempting to extract {imagesSourceFilename} to the directory {Destinationpath}");
                            DotNetZip.UnZipFile(imagesSourceFilename, Destinationpath);
                        }
                    }
                    catch (Exception Ex)
                    {
                        MessageBox.Show($"Error extracting PlayDesigner Images\n\n" + Ex.Message);
                    }

                    _TemCb.IsChecked = true;
                }
                catch (Exception Ex)
                {
                    System.Windows.MessageBox.Show("Error extracting images - " + Ex.Message);
                }
            }
        }

        /// <summary>
        /// Converts the event's byte counts into a whole percentage for InstallProgressBar and the
        /// console. For example, 512 of 2048 bytes gives 25.0 and a bar value of 25. Invoke blocks
        /// the thread that raised the event until the bar has been updated.
        /// </summary>
        private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Action Move = delegate
            {
                // Going through ToString and double.Parse yields the same value as a direct
                // conversion from long. TotalBytesToReceive must be positive: with 0 the ratio is
                // not a finite number, and int.Parse of its text throws inside the dispatched
                // delegate.
                double bytesIn = double.Parse(e.BytesReceived.ToString());
                double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                double percentage = bytesIn / totalBytes * 100;
                // Math.Truncate drops the fraction, so 99.9 percent shows as 99 until the last
                // bytes arrive.
                Console.WriteLine(int.Parse(Math.Truncate(percentage).ToString()).ToString() + " %");

                InstallProgressBar.Value = int.Parse(Math.Truncate(percentage).ToString());
            };

            // Use Dispatcher to run on UI thread.
            Dispatcher.Invoke(Move, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Uses the same percentage arithmetic as DownloadProgressChanged, but writes to the
        /// _InstallProgressBar pair. For example, 21 of 50 bytes sets the bar to 42 and the label
        /// to 42 %.
        /// </summary>
        private void Executable_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Action Move = delegate
            {
                double bytesIn = double.Parse(e.BytesReceived.ToString());
                double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                double percentage = bytesIn / totalBytes * 100;

                _InstallProgressBarLbl.Content = int.Parse(Math.Truncate(percentage).ToString()).ToString() + " %";
                _InstallProgressBar.Value = int.Parse(Math.Truncate(percentage).ToString());

            };

            // Use Dispatcher to run on UI thread.
            Dispatcher.Invoke(Move, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Runs when an executable download ends. Only an ExecutableType.Image download leads to
        /// extraction, through ExtractImages on the UI thread; other types just log the console
        /// line. The event's error and cancel state are not read, so whether anything is unpacked
        /// depends on ExtractImages finding IMAGES.exe.
        /// </summary>
        private void Executable_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Console.WriteLine("Download Complete.");

            Action Move = delegate
            {
                if (_ExeType == ExecutableType.Image)
                {
                    ExtractImages();
                }
            };

            Dispatcher.Invoke(Move, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Drives the same bar and label, with the same calculation as
        /// Executable_DownloadProgressChanged, for the library download.
        /// </summary>
        private void Library_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Action Move = delegate
            {
                double bytesIn = double.Parse(e.BytesReceived.ToString());
                double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                double percentage = bytesIn / totalBytes * 100;

                _InstallProgressBarLbl.Content = int.Parse(Math.Truncate(percentage).ToString()).ToString() + " %";
                _InstallProgressBar.Value = int.Parse(Math.Truncate(percentage).ToString());

            };

            // Use Dispatcher to run on UI thread.
            Dispatcher.Invoke(Move, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Hands off on the UI thread to the parameterless ExtractLibrary, which unzips LIBRARY.exe
        /// from the temp folder if it is there.
        /// </summary>
        private void Library_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Console.WriteLine("Download Complete.");

            Action Move = delegate
            {
                ExtractLibrary();
            };

            Dispatcher.Invoke(Move, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Scans the family picked in FamilyFilterCb and returns, keyed by component file name, the
        /// suffixes whose file is absent or zero bytes. missingfiles gets one line per missing
        /// file, while missingfilecount rises only for .dwg and .max misses. With no family
        /// selected, it returns an empty dictionary, an empty string and zero. Example: if ABC.jpg
        /// is empty and ABC_A3D.dwg is absent, the result maps ABC to [.jpg, _A3D.dwg],
        /// missingfiles lists both names, and the count is 1.
        /// </summary>
        private Dictionary<string, List<string>> GetMissingFilenamesDictionary(out string missingfiles, out int missingfilecount, bool eliminateFilesMissingFromVault)
        {
            missingfilecount = 0;
            missingfiles = string.Empty;
            Dictionary<string, List<string>> fileListings = new Dictionary<string, List<string>>();

            //  These attributes are related to updating dwg files.
            //  I'll be checking whether those files are present, 
            //  because older library versions didn't contain them.

            // The list of filenames that can't be found in the database.vault will be compared against the 
            // _FilesMissingFromVault to eliminate files that have already been checked from being rechecked.
            List<string> _FilesMissingFromVault = new List<string>();

            string familyname = string.Empty;

            // The DWG root is joined to family and file names by concatenation, so it needs a
            // trailing backslash. Trim removes only surrounding spaces.
            string path = DWGLibraryRootTb.Text.Trim();

            // Index 0 of each combo box means include; any other choice, or no choice at all,
            // skips that file type.
            bool includeDWG = UpdateDWGCb.SelectedIndex == 0 ? true : false;
            bool includeMAX = UpdateMAXCb.SelectedIndex == 0 ? true : false;

            if (FamilyFilterCb.SelectedIndex != -1)
            {
                // The selected item has to be a ComboBoxItem, and its text must match
                // Component.Family exactly for any component to be scanned.
                familyname = (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString();

                // Null entries and components marked Obsolete "Yes" are left out. The names are
                // sorted, and Distinct makes a file name shared by several components get checked
                // once.
                var components = ComponentDataDictionary.Instance.Values.Where(component => component != null && component.Family == familyname && component.Obsolete != "Yes")
                    .OrderBy(component => component.FileName).Select(component => component.FileName);

                var components2 = components.Distinct().ToList();

                foreach (var filename in components2)
                {
                    // Each component has its own folder named after its file. The .xaml and .jpg
                    // files are looked for under the library root, and the .dwg and .max files
                    // under the DWG root, e.g. Rails\ABC\ABC-3D.xaml.
                    var rootPath = $"{_LibraryPath}{familyname}\\{filename}\\";
                    var dwgPath = $"{path}{familyname}\\{filename}\\";

                    string[] filenameAdditions = { ".xaml", "-3D.xaml", ".jpg" };
                    string[] dwgFilenameAdditions = { "_A2D.dwg", "_A3D.dwg" };

                    // Components of these three families are skipped for the .xaml and .jpg
                    // checks, but are still checked for drawing and .max files.
                    List<string> filesMissingFromVault = new List<string>() { "Fillers", "Posts", "Post Caps" };

                    foreach (var addition in filenameAdditions)
                    {
                        var filenameWithAddition = $"{filename}{addition}";

                        // The file name is also used as the lookup key into
                        // ComponentDataDictionary. A file name that is not itself a key is skipped
                        // by every check.
                        if (ComponentDataDictionary.Instance.ContainsKey(filename) && !filesMissingFromVault.Contains(ComponentDataDictionary.Instance[filename].Family))
                        {
                            // Check that file exists, and make sure the file isn't 0 bytes in size

                            bool doesNotExist = !File.Exists(rootPath + filenameWithAddition);

                            if (!doesNotExist)
                            {
                                long length = new System.IO.FileInfo(rootPath + filenameWithAddition).Length;

                                // A zero-byte file counts as missing, exactly like an absent one.
                                if (length == 0) doesNotExist = true;
                            }

                            if (doesNotExist)
                            {
                                missingfiles += $"{filenameWithAddition}\n";
                            }

                            // Creates the entry on the first miss and appends later misses to it.
                            // A component with nothing missing gets no entry at all.
                            if (!fileListings.ContainsKey(filename) && doesNotExist)
                            {
                                var rN = new List<string>();
                                rN.Add(addition);
                                fileListings.Add(filename, rN);
                            }
                            else if (fileListings.ContainsKey(filename) && doesNotExist)
                            {
                                if (!fileListings[filename].Contains(addition))
                                    fileListings[filename].Add(addition);
                            }
                        }
                    }

                    // Drawing files are not checked for the Tools family. Every other family needs
                    // both _A2D.dwg and _A3D.dwg.
                    if (includeDWG && familyname != "Tools")
                    {
                        foreach (var addition in dwgFilenameAdditions)
                        {
                            var filenameWithAddition = $"{filename}{addition}";

                            if (ComponentDataDictionary.Instance.ContainsKey(filename))
                            {
                                // Check that file exists, and make sure the file isn't 0 bytes in size

                                bool doesNotExist = !File.Exists(dwgPath + filenameWithAddition);

                                if (!doesNotExist)
                                {
                                    long length = new System.IO.FileInfo(dwgPath + filenameWithAddition).Length;

                                    if (length == 0) doesNotExist = true;
                                }

                                if (doesNotExist)
                                {
                                    missingfiles += $"{filenameWithAddition}\n";
                                    missingfilecount += 1;
                                }

                                if (!fileListings.ContainsKey(filename) && doesNotExist)
                                {
                                    var rN = new List<string>();
                                    rN.Add(addition);
                                    fileListings.Add(filename, rN);
                                }
                                else if (fileListings.ContainsKey(filename) && doesNotExist)
                                {
                                    if (!fileListings[filename].Contains(addition))
                                        fileListings[filename].Add(addition);
                                }
                            }
                        }
                    }

                    // A single .max file is expected, in the same DWG folder as the drawings, and
                    // the Tools family is again excluded.
                    if (includeMAX && familyname != "Tools")
                    {
                        var maxAddition = $".max";
                        var filenameWithAddition = $"{filename}{maxAddition}";

                        if (ComponentDataDictionary.Instance.ContainsKey(filename))
                        {
                            // Check that file exists, and make sure the file isn't 0 bytes in size

                            bool doesNotExist = !File.Exists(dwgPath + filenameWithAddition);

                            if (!doesNotExist)
                            {
                                long length = new System.IO.FileInfo(dwgPath + filenameWithAddition).Length;

                                if (length == 0) doesNotExist = true;
                            }

                            if (doesNotExist)
                            {
                                missingfiles += $"{filenameWithAddition}\n";
                                missingfilecount += 1;
                            }

                            if (!fileListings.ContainsKey(filename) && doesNotExist)
                            {
                                var rN = new List<string>();
                                rN.Add(maxAddition);
                                fileListings.Add(filename, rN);
                            }
                            else if (fileListings.ContainsKey(filename) && doesNotExist)
                            {
                                if (!fileListings[filename].Contains(maxAddition))
                                    fileListings[filename].Add(maxAddition);
                            }
                        }
                    }
                }

                // Dictionary.Remove on an absent key simply returns false, so names in
                // _FilesMissingFromVault that were not flagged here cause no error.
                if (eliminateFilesMissingFromVault)
                {
                    if (fileListings.Count > 0)
                    {
                        if (_FilesMissingFromVault.Count > 0)
                        {
                            foreach (var file in _FilesMissingFromVault)
                                fileListings.Remove(file);
                        }

                        return fileListings;
                    }
                }

            }
            // Reached when no family was selected, giving an empty dictionary, or when the
            // elimination branch did not return early. Either way it is the same dictionary object
            // built above.
            return fileListings;
        }
    }
}
