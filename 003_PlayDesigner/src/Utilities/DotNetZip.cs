/*
 * Builds and unpacks zip archives through the Ionic.Zip library for two kinds of caller. The
 * static ZipFiles and UnZipFile methods hook library progress events and write whole-number
 * percentages into two shared static dictionaries, keyed by the archive's bare file name, so other
 * code can poll them while a save or extraction runs. The ExtractFiles overloads and the instance
 * helpers report results through return values, console output or WPF message boxes, and they
 * catch their own exceptions. CreateZipFromFolder and CreateZipFromFile check the destination
 * first, ask before replacing an existing archive, and then hand the work to CompressFolder or
 * CompressFile.
 */
using System;
using System.IO;
using Ionic.Zip;
using PlayDesigner.Data_Structures;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace PlayDesigner.Utilities
{
    public class DotNetZip
    {
        #region Fields
        /// <summary>
        /// Static, so one table is shared by every caller. Each entry maps an archive's file name,
        /// without its directory, to the last save percent reported, from 0 to 100. No code in this
        /// class removes entries, so zipping the same name again reuses its slot.
        /// </summary>
        static Dictionary<string, double> _ZipProgressDictionary = new Dictionary<string, double>();
        /// <summary>
        /// The extraction counterpart of the save table. Only UnZip_ExtractProgress fills it, and
        /// it adds a key at 0 on the first event of an extraction, not before the extraction
        /// starts.
        /// </summary>
        static Dictionary<string, double> _ExtractProgressDictionary = new Dictionary<string, double>();
        #endregion

        #region Properties
        /// <summary>
        /// The setter replaces the whole table. The handlers read this property on every event, so
        /// a new table is used from the next event on.
        /// </summary>
        public static Dictionary<string, double> ZipProgressDictionary
        {
            get
            {
                return _ZipProgressDictionary;
            }
            set
            {
                _ZipProgressDictionary = value;
            }
        }

        public static Dictionary<string, double> ExtractProgressDictionary
        {
            get
            {
                return _ExtractProgressDictionary;
            }
            set
            {
                _ExtractProgressDictionary = value;
            }
        }
        #endregion

        #region Methods
        private void DotNetZipExamples()
        {
        }
        #endregion

        /// <summary>
        /// Zips every path in fullpathList into filename and tracks progress under its bare file name. An
        /// empty list still saves an archive with no entries.
        /// </summary>
        public static void ZipFiles(List<string> fullpathList, string filename)
        {
            using (ZipFile zip = new ZipFile())
            {
                // Keys drop the directory, so "C:\out\a.zip" and "D:\b\a.zip" share the key
                // "a.zip". Resetting the key to 0 stops a poller from seeing 100 left over from an
                // earlier save under the same name.
                var onlyfilename = Path.GetFileName(filename);
                if (!ZipProgressDictionary.ContainsKey(onlyfilename))
                    ZipProgressDictionary.Add(onlyfilename, 0);
                else
                {
                    ZipProgressDictionary[onlyfilename] = 0;
                }

                // The handler must be attached before Save, because the library raises the
                // progress events during Save.
                zip.SaveProgress += Zip_SaveProgress;

                foreach (var item in fullpathList)
                {
                    zip.AddFile(item);
                }

                // The handler reads the archive's Name to find the key seeded above.
                zip.Save(filename);
            }
        }

        private static void Zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            if (sender is ZipFile)
            {
                var ProgressZip = sender as ZipFile;

                // Progress is keyed by the bare file name, the same key ZipFiles seeds.
                var onlyfilename = Path.GetFileName(ProgressZip.Name);

                // Adds the key if it is missing, so the updates below always find an entry to
                // write.
                if (!ZipProgressDictionary.ContainsKey(onlyfilename))
                    ZipProgressDictionary.Add(onlyfilename, 0);

                if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead)
                {
                    // Integer division truncates the result. For example, 2,999 of 10,000 bytes
                    // gives 299,900 / 10,000 = 29. The counts belong to the entry being written,
                    // so with several files the value climbs and then starts again for each one.
                    double percent = (int)((e.BytesTransferred * 100) / e.TotalBytesToTransfer);

                    if (ZipProgressDictionary.ContainsKey(onlyfilename))
                        ZipProgressDictionary[onlyfilename] = percent;
                }
                else if (e.EventType == ZipProgressEventType.Saving_Completed)
                {
                    // The completion event forces 100, even when the last per-entry value stayed
                    // lower.
                    if (ZipProgressDictionary.ContainsKey(onlyfilename))
                        ZipProgressDictionary[onlyfilename] = 100;
                }
            }

        }

        public static void UnZipFile(string fullpath, string destinationpath)
        {
            // Read opens an existing archive. The using block closes it even if extraction throws.
            using (ZipFile zip = ZipFile.Read(fullpath))
            {
                zip.ExtractProgress += UnZip_ExtractProgress;
                // DoNotOverwrite leaves files already at the destination untouched and skips the
                // matching entries.
                zip.ExtractAll(destinationpath, ExtractExistingFileAction.DoNotOverwrite);
            }
        }

        private static void UnZip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (sender is ZipFile)
            {
                var ProgressZip = sender as ZipFile;

                // Unlike ZipFiles, this path never resets the key before starting. A repeated
                // extraction of the same name therefore shows the previous 100 until its first
                // bytes event arrives.
                var OnlyFileName = Path.GetFileName(ProgressZip.Name);

                if (!ExtractProgressDictionary.ContainsKey(OnlyFileName))
                    ExtractProgressDictionary.Add(OnlyFileName, 0);

                if (e.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
                {
                    // Same truncating per-entry percentage as the save handler. For example, 512
                    // of 2,048 bytes gives 25.
                    double percent = (int)((e.BytesTransferred * 100) / e.TotalBytesToTransfer);

                    if (ExtractProgressDictionary.ContainsKey(OnlyFileName))
                        ExtractProgressDictionary[OnlyFileName] = percent;

                }
                else if (e.EventType == ZipProgressEventType.Extracting_AfterExtractAll)
                {
                    // Raised once ExtractAll has finished every entry, so the table reads 100 only
                    // at the very end.
                    if (ExtractProgressDictionary.ContainsKey(OnlyFileName))
                        ExtractProgressDictionary[OnlyFileName] = 100;
                }
            }

        }

        #region DotNetZip extractFiles, compressFolder, compressFile, getFilenamesFromZip, getFileCountFromZip, createZipFromFolder, createZipFromFile
        //Extracts a Zip file to the chosen destination
        public static void ExtractFiles(UserEnum user, string SourcePath, string SourceFilename, string DestinationPath)
        {
            try
            {
        // (1)  Get file name without the *.zip extension
                string JustName = SourceFilename.Split('.').First();

                // The path is built by plain concatenation, so SourcePath must end with a
                // separator, as in "C:\data\" + "play.zip".
                using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename))
                {
                    zip.ExtractAll(DestinationPath);
                }
            }
            catch (Exception exc)
            {
                // Only developers see the failure. For any other user the method returns silently,
                // with nothing extracted.
                if (user == UserEnum.Developer)
                    MessageBox.Show("Exception: " + exc);
            }
        }

        //Extracts a Zip file to the chosen destination and returns "Success" or the error message
        public static string ExtractFiles(string SourcePath, string SourceFilename, string DestinationPath)
        {
            // There are three possible results. A missing archive leaves this string empty, a
            // failure returns the exception message, and a completed extraction returns "Success".
            string Result = string.Empty;
            try
            {
                if (File.Exists(SourcePath + SourceFilename))
                {
                    try
                    {
                        using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename))
                        {
                            zip.ExtractAll(DestinationPath);
                        }
                    }
                    catch (Exception exc)
                    {
                        // The error goes to standard error for diagnosis, and the caller still
                        // gets the message text as the result.
                        Console.Error.WriteLine(exc);
                        Result = exc.Message;
                        return Result;
                    }

                    Result = "Success";
                }

                return Result;
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine(exc);
                Result = exc.Message;
                return Result;
            }
        }

        //Deletes the given folders in the destination, then extracts a Zip file there and returns "Success" or the error message
        public static string ExtractFiles(string SourcePath, string SourceFilename, string DestinationPath, List<string> folders)
        {
            string Result = string.Empty;
            try
            {
                if (File.Exists(SourcePath + SourceFilename))
                {
                    try
                    {
                        // Each listed folder is appended to DestinationPath and deleted
                        // recursively before extraction, so files not in the archive do not
                        // survive in those folders. Deletion runs before the archive is opened, so
                        // a failed read still leaves these folders deleted.
                        foreach (var folder in folders)
                        {
                            if (Directory.Exists(DestinationPath + folder))
                            {
                                Directory.Delete(DestinationPath + folder, true);
                            }
                        }

                        // Extraction only starts after every listed deletion succeeds. Any
                        // deletion error jumps to the catch below.
                        using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename))
                        {
                            zip.ExtractAll(DestinationPath);
                        }
                    }
                    catch (Exception exc)
                    {
                        Console.Error.WriteLine(exc);
                        Result = exc.Message;
                        return Result;
                    }

                    Result = "Success";
                }

                return Result;
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine(exc);
                Result = exc.Message;
                return Result;
            }
        }

        //Gets the contents of the Zip file
        public List<string> GetFilenamesFromZip(UserEnum user, string SourcePath, string SourceFilename)
        {
            List<string> FileNames = new List<string>();
            try
            {
                using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename))
                {
                    // ToList builds a copy of the names before the using block disposes the
                    // archive, so the list stays valid afterwards.
                    return zip.EntryFileNames.ToList<string>();
                }
            }
            catch (Exception exc)
            {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + exc);
            }

            // Failure returns an empty list, which a caller cannot tell apart from an archive with
            // no entries.
            return FileNames;
        }

        //Gets the count of the files inside the Zip file
        public int GetFileCountFromZip(UserEnum user, string SourcePath, string SourceFilename)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(SourcePath + SourceFilename))
                {
                    // The count is shown in a modal box before it is returned, so the caller waits
                    // until the user closes it.
                    MessageBox.Show(string.Format("There are {0} files in the zip file {1}", zip.Count, SourceFilename));
                    return zip.Count;
                }
            }
            catch (Exception exc)
            {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + exc);
            }

            // Failure returns 0, the same as for an empty archive.
            return 0;
        }

        //Create a Zip file from the folder
        public bool CompressFolder(UserEnum user, string SourceFolderPath, string DestinationPath, string DestinationFilename)
        {
            try
            {
                using (ZipFile zipFile = new ZipFile())
                {
                    // The library's per-entry status messages are written to standard output while
                    // saving.
                    zipFile.StatusMessageTextWriter = Console.Out;
                    zipFile.AddDirectory(SourceFolderPath); //The complete folder will be included in the zip file

                    // True is returned only after Save completes. Any exception from adding or
                    // saving turns into false below.
                    zipFile.Save(DestinationPath + DestinationFilename); ;
                    return true;
                }
            }
            catch (Exception exc)
            {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("exception: " + exc);
            }

            return false;
        }

        //Create a Zip file from a single file
        public bool CompressFile(UserEnum user, string SourcePath, string SourceFileName, string DestinationPath, string DestinationFn)
        {
            try
            {
                using (ZipFile zipFile = new ZipFile())
                {
                    zipFile.StatusMessageTextWriter = Console.Out;

                    // The full source path is passed to AddFile. SourcePath must end with a
                    // separator for the concatenation to form a valid path.
                    ZipEntry zippedFile = zipFile.AddFile(SourcePath + SourceFileName);

                    // The destination is also joined by plain concatenation, so DestinationPath
                    // needs a trailing separator.
                    zipFile.Save(DestinationPath + DestinationFn);
                    return true;
                }
            }
            catch (Exception exc)
            {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("exception: " + exc);
            }

            return false;
        }

        public void CreateZipFromFolder(UserEnum user, string SourceFolder, string DestinationPath, string DestinationFilename)
        {
            try
            {
                //First check to see if the folder exists
                if (Directory.Exists(SourceFolder))
                {
                    //Second check to see if the zip file doesn't already exists and this would create a file, and not try to overwrite it
                    if (!File.Exists(DestinationPath + DestinationFilename))
                    {
                        // CompressFolder reports failure as false rather than throwing, so the
                        // outer catch mainly guards the file checks and message boxes.
                        bool IsZipCreated = CompressFolder(user, SourceFolder, DestinationPath, DestinationFilename);

                        if (IsZipCreated)
                            MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFilename, SourceFolder));
                        else
                            MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFilename, SourceFolder));
                    }
                    else
                    {
                        //Third check to see if the zip file already exists and asks the user if he wants to overwrite it
                        MessageBoxResult result = MessageBox.Show(string.Format("{0} already exists.\nWould you like to overwrite the file?", DestinationFilename)
                            , "Overwrite Zip File", MessageBoxButton.YesNo
                            , MessageBoxImage.Question
                            );

                        if (result == MessageBoxResult.Yes)
                        {
                            try
                            {
                                // A failed delete is ignored. CompressFolder's own result then
                                // decides which message the user sees.
                                File.Delete(DestinationPath + DestinationFilename);
                            }
                            catch
                            {

                            }

                            bool IsZipCreated = CompressFolder(user, SourceFolder, DestinationPath, DestinationFilename);

                            if (IsZipCreated)
                                MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFilename, SourceFolder));
                            else
                                MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFilename, SourceFolder));

                        }
                    }
                }
                else
                {
                    // A missing source folder is reported only on the console, not in a message
                    // box.
                    Console.WriteLine("The folder does not exist\n");
                }
            }
            catch (Exception exc)
            {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + exc);
            }
        }

        /// <summary>
        /// Follows the same check, ask and compress flow as CreateZipFromFolder, but for one file.
        /// The source file is not checked up front, so any error raised while compressing reaches
        /// the user as the "could not be created" message.
        /// </summary>
        public void CreateZipFromFile(UserEnum user, string SourcePath, string SourceFn, string DestinationPath, string DestinationFn)
        {
            try
            {
                //Check to see if the zip file doesn't already exists and this would create a file, and not try to overwrite it
                if (!File.Exists(DestinationPath + DestinationFn))
                {
                    //Create zip file
                    //Since there isn't a zipped file that will need to be overwritten, this will create it.
                    bool IsZipCreated = CompressFile(user, SourcePath, SourceFn, DestinationPath, DestinationFn);

                    //Status Message
                    if (IsZipCreated)
                        MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFn, DestinationPath));
                    else
                        MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFn, DestinationPath));
                }
                else
                {
                    //Otherwise the zip file already exists, so ask the user if he wants to overwrite it
                    MessageBoxResult result = MessageBox.Show(string.Format("{0} already exists.\nWould you like to overwrite the file?", DestinationFn)
                        , "Overwrite Zip File", MessageBoxButton.YesNo
                        , MessageBoxImage.Question
                        );

                    // Answering No keeps the existing archive and shows no further message.
                    if (result == MessageBoxResult.Yes)
                    {
                        try
                        {
                            File.Delete(DestinationPath + DestinationFn);
                        }
                        catch
                        {

                        }

                        bool IsZipCreated = CompressFile(user, SourcePath, SourceFn, DestinationPath, DestinationFn);

                        if (IsZipCreated)
                            MessageBox.Show(string.Format("{0} was created in the folder {1}", DestinationFn, DestinationPath));
                        else
                            MessageBox.Show(string.Format("{0} could not be created in the folder {1}", DestinationFn, DestinationPath));
                    }
                }
            }
            catch (Exception exc)
            {
                if (user == UserEnum.Developer)
                    Console.Error.WriteLine("Exception: " + exc);
            }
        }
        #endregion DotNetZip  SaveAs As Zip with Password 
    }
}
