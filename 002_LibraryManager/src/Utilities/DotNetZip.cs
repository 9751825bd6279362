using Ionic.Zip;

using PlayDesigner.Data_Structures;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace LibraryManager.Utilities {
    /// <summary>
    /// Zip utilities built on DotNetZip
    /// </summary>
    public class DotNetZip {
        private static Dictionary<string, double> _ZipProgressDictionary = new Dictionary<string, double>();
        public static Dictionary<string, double> ZipProgressDictionary { get { return _ZipProgressDictionary; } set { _ZipProgressDictionary = value; } }
        private static Dictionary<string, double> _ExtractProgressDictionary = new Dictionary<string, double>();
        public static Dictionary<string, double> ExtractProgressDictionary { get { return _ExtractProgressDictionary; } set { _ExtractProgressDictionary = value; } }
        private void DotNetZipExamples() {
        }
        public static void ZipFiles(List<String> fullpathList, String filename) {
            using (ZipFile zip = new ZipFile()) {
                // check for the existence of the filename, and add it if it isn't there
                // update the filename to 0
                // this needs to be done here to ensure later calls to the dictionary can check if the key value pair exists
                if (!ZipProgressDictionary.ContainsKey(filename))
                    ZipProgressDictionary.Add(filename, 0.0);
                else {
                    // The entry is reset to 0 so a bar bound to an earlier run of the same archive
                    // starts over instead of showing 100.
                    ZipProgressDictionary[filename] = 0.0;
                }

                // attach event handler, used in conjunction with the static void Zip_SaveProgress method in this class
                zip.SaveProgress += Zip_SaveProgress;

                // add the files to the zip object
                foreach (String fullpath in fullpathList) {
                    // Each file is added under its own folder path inside the archive.
                    zip.AddFile(fullpath);
                }

                // save the file
                zip.Save(filename);
            }
        } // sender is ZipFile, use as to convert to ZipFile to work with
        /// <summary>
        /// Event collection sends sender object, which is type ZipFile.  Use the argument e for save progress event collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Zip_SaveProgress(object sender, SaveProgressEventArgs e) {
            // convert sender object to ZipFile using "as" keyword
            if (sender is ZipFile) {
                ZipFile zip = sender as ZipFile;
                // The progress key here is the archive's file name without its folder. ZipFiles
                // seeds the dictionary with the exact string it was given, so a caller passing a
                // full path ends up with two keys. This line adds the second one if it is missing.
                String filename = Path.GetFileName(zip.Name);
                // check to make sure the filename is in the progress dictionary, if not add it
                if (!ZipProgressDictionary.ContainsKey(filename))
                    ZipProgressDictionary.Add(filename, 0.0);

                // check to see if the event is an entry bytes read event while saving
                if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead) {
                    // calculate save progress percent
                    double SavePercent = (int)(e.BytesTransferred * 100 / e.TotalBytesToTransfer);
                    // set the percent in the key value pair to the file for the progress bar control
                    if (ZipProgressDictionary.ContainsKey(filename))
                        ZipProgressDictionary[filename] = SavePercent;
                }
                // check to see if the event is a save completed event
                else if (e.EventType == ZipProgressEventType.Saving_Completed) {
                    // set the percent in the key value pair to the file for the progress bar control
                    if (ZipProgressDictionary.ContainsKey(filename))
                        ZipProgressDictionary[filename] = 100;
                }
            }
        }
        public static void UnZipFile(String fullpath, String destinationpath) {
            using (ZipFile zip = ZipFile.Read(fullpath)) {
                // Validation has to run before the handler is attached and before ExtractAll, so a
                // rejected archive reports no progress and writes nothing.
                EnsureEntriesWithinFolder(zip, destinationpath);
                // attach event handler
                zip.ExtractProgress += UnZip_ExtractProgress;
                // Existing files in the destination are replaced without asking.
                zip.ExtractAll(destinationpath, ExtractExistingFileAction.OverwriteSilently);

            }
        }

        private static void EnsureEntriesWithinFolder(ZipFile zip, string destinationpath) {
            // A null or empty destination resolves against the current working directory, which
            // matches where ExtractAll would write.
            string root = Path.GetFullPath(string.IsNullOrEmpty(destinationpath) ? "." : destinationpath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            // Every entry is checked before anything is extracted, so a single entry resolving
            // outside the destination (for example "..\x.txt") stops the whole extraction before
            // any file is written.
            foreach (ZipEntry entry in zip) {
                string target = Path.GetFullPath(Path.Combine(root, entry.FileName));
                // The separator appended to root keeps a sibling folder from passing the prefix
                // test. For example, with root "C:\out\", an entry resolving to "C:\output\a.txt"
                // is rejected, but it would pass against "C:\out". The comparison ignores case.
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    throw new IOException(string.Format("The entry {0} lies outside the destination folder", entry.FileName));
            }
        }

        // sender is ZipFile, use as to convert to ZipFile to work with
        /// <summary>
        /// Event collection sends sender object, which is type ZipFile.  Use the argument e for extract progress event collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UnZip_ExtractProgress(object sender, ExtractProgressEventArgs e) {
            // convert sender object to ZipFile using "as" keyword
            if (sender is ZipFile) {
                ZipFile zip = sender as ZipFile;
                string filename = Path.GetFileName(zip.Name);
                // check to make sure the filename is in the progress dictionary, if not add it
                if (!ExtractProgressDictionary.ContainsKey(filename))
                    ExtractProgressDictionary.Add(filename, 0.0);

                // check to see if the event is an entry bytes written event while extracting
                if (e.EventType == ZipProgressEventType.Extracting_EntryBytesWritten) {
                    // calculate extract progress percent
                    double SavePercent = (int)(e.BytesTransferred * 100 / e.TotalBytesToTransfer);
                    // set the percent in the key value pair to the file for the progress bar control
                    if (ExtractProgressDictionary.ContainsKey(filename))
                        ExtractProgressDictionary[filename] = SavePercent;
                }
                // check to see if the event is an extract all finished event
                else if (e.EventType == ZipProgressEventType.Extracting_AfterExtractAll) {
                    // set the percent in the key value pair to the file for the progress bar control
                    if (ExtractProgressDictionary.ContainsKey(filename))
                        ExtractProgressDictionary[filename] = 100;
                }
            }
        }

        public static void ExtractFiles(string usertype, string SourcePath, string SourceFilename, string DestinationPath) {
            try {
                string zipfile = SourceFilename.Split('.').First();
                // The path is plain concatenation, so SourcePath must end with a separator, as in
                // "C:\lib\" + "a.zip".
                using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename)) {
                    EnsureEntriesWithinFolder(zip, DestinationPath);
                    // This call uses the library's default action for existing files, unlike
                    // UnZipFile, which overwrites silently.
                    zip.ExtractAll(DestinationPath);
                }
            } catch (Exception e) {
                // Only a user type equal to "DEVELOPER", in any letter case, sees the message box.
                // For any other user type the exception goes on to the caller.
                if (usertype.ToUpper() == "DEVELOPER")
                    MessageBox.Show("Exception: " + e);
                else
                    throw;
            }
        }
        /// <summary>
        /// Returns true only when Save finishes. Any exception returns false, and details are
        /// written to the error stream only for developers.
        /// </summary>
        public bool CompressFolder(UserEnum user, string SourceFolderPath, string DestinationPath, string DestinationFilename) {
            try {
                // no console output necessary as long as the file creation finishes
                using (ZipFile zip = new ZipFile()) {
                    // Using console.out to output status messages from the compress methods
                    zip.StatusMessageTextWriter = Console.Out;
                    // The folder contents are added at the archive root.
                    zip.AddDirectory(SourceFolderPath);
                    // DestinationPath must end with a separator, because the file name is appended
                    // directly.
                    zip.Save(DestinationPath + DestinationFilename);
                }


                return true;
            }
            catch (Exception ex) {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("exception: " + ex);
                return false;
            }
        }
        /// <summary>
        /// Returns true only when Save finishes. Any exception returns false.
        /// </summary>
        public bool CompressFile(UserEnum user, string SourcePath, string SourceFileName, string DestinationPath, string DestinationFn) {
            try {
                // no console output necessary as long as the file creation finishes
                using (ZipFile zip = new ZipFile()) {
                    // Using console.out to output status messages from the compress methods
                    zip.StatusMessageTextWriter = Console.Out;
                    // SourcePath must end with a separator, because the file name is appended
                    // directly.
                    ZipEntry e = zip.AddFile(SourcePath + SourceFileName);
                    zip.Save(DestinationPath + DestinationFn);
                }


                return true;
            }
            catch (Exception ex) {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("exception: " + ex);
                return false;
            }
        }
        /// <summary>
        /// An unreadable archive gives an empty list, the same result as an archive with no
        /// entries.
        /// </summary>
        public List<string> GetFilenamesFromZip(UserEnum user, string SourcePath, string SourceFilename) {
            // empty list returned when the zip file can't be read
            List<string> Filenames = new List<string>();
            try {
                using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename)) {
                    // The returned list is built inside the using block so it remains valid after
                    // the archive is disposed.
                    return zip.EntryFileNames.ToList();
                }
            }
            catch (Exception ex) {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + ex);
            }
            return Filenames;
        }
        public int GetFileCountFromZip(UserEnum user, string SourcePath, string SourceFilename) {
            try {
                using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename)) {
                    // The dialog blocks until dismissed, so this method must run on the UI thread.
                    MessageBox.Show(string.Format("There are {0} files in the zip file {1}", zip.Count, SourceFilename));
                    return zip.Count;
                }
            }
            catch (Exception ex) {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + ex);
            }
            // A read failure returns 0, which cannot be told apart from an empty archive.
            return 0;
        }
        public void CreateZipFromFolder(UserEnum user, string SourceFolder, string DestinationPath, string DestinationFilename) {
            try {
                // Local Folder that will be Archived
                if (Directory.Exists(SourceFolder)) {
                    if (!File.Exists(DestinationPath + DestinationFilename)) {
                        bool success = CompressFolder(user, SourceFolder, DestinationPath, DestinationFilename);
                        if (success) {
                            MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFilename, SourceFolder));
                        } else {
                            MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFilename, SourceFolder));
                        }
                    }
                    else {
                        // Nothing happens when the user answers No. No dialog reports the skip.
                        MessageBoxResult response = MessageBox.Show(string.Format("{0} already exists.\nWould you like to overwrite the file?", DestinationFilename), "Overwrite Zip File", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        // user selected overwrite existing file
                        if (response == MessageBoxResult.Yes) {
                            try {
                                // A failed delete is ignored, so the compress step below still
                                // runs and reports its own success or failure.
                                File.Delete(DestinationPath + DestinationFilename);
                            }
                            catch {
                                // nothing at this time, expected error is the document is open in a program
                            }
                            // create the zip file
                            bool success = CompressFolder(user, SourceFolder, DestinationPath, DestinationFilename);
                            // check the result
                            if (success) {
                                MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFilename, SourceFolder));
                            } else {
                                MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFilename, SourceFolder));
                            }
                        }
                    }
                } else {
                    // A missing source folder is reported only on the console, with no dialog.
                    Console.WriteLine("The folder does not exist\n");
                    return;
                }
            }
            catch (Exception ex) {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + ex);
            }
        }
        /// <summary>
        /// Any exception outside CompressFile is swallowed and reported only to developers on the
        /// error stream.
        /// </summary>
        public void CreateZipFromFile(UserEnum user, string SourcePath, string SourceFn, string DestinationPath, string DestinationFn) {
            try {
                // The existence check and the later delete both use the same concatenated path, so
                // DestinationPath must end with a separator.
                if (!File.Exists(DestinationPath + DestinationFn)) {
                    bool success = CompressFile(user, SourcePath, SourceFn, DestinationPath, DestinationFn);
                    if (success)
                        MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFn, DestinationPath));
                    else
                        MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFn, DestinationPath));
                } else {
                    MessageBoxResult response = MessageBox.Show(string.Format("{0} already exists.\nWould you like to overwrite the file?", DestinationFn), "Overwrite Zip File", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // user selected overwrite existing file
                    if (response == MessageBoxResult.Yes) {
                        try {
                            // A failed delete is ignored here as well, and CompressFile's result
                            // decides which message is shown.
                            File.Delete(DestinationPath + DestinationFn);
                        } catch {
                            // nothing at this time, expected error is the document is open in a program
                        }
                        // create the zip file
                        bool success = CompressFile(user, SourcePath, SourceFn, DestinationPath, DestinationFn);
                        if (success)
                            MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFn, DestinationPath));
                        else
                            MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFn, DestinationPath));
                    }
                }
            } catch (Exception ex) {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + ex);
            }
        }
    }
}
