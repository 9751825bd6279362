/*
 * Wraps the SSH.NET SftpClient for a WPF app. It downloads a remote file with percentage progress,
 * prompts for a remote path and shows that directory's listing in a scrollable dialog, and tests
 * whether a remote path or directory exists. Every method builds its own client from the
 * credentials' host, port, user name and password, connects, does one operation and disconnects,
 * so no connection is shared between calls. Failures never propagate: the download and existence
 * checks return false, and the listings write the message to the console.
 */
using System;
using PlayDesigner.Data_Structures;
using System.Threading.Tasks;
using PlayDesigner.UI.Helpers;
using UserPromptWindow = LibraryManager.Helpers.UserPromptWindow;
using System.Windows;
using System.Collections.Generic;
using Renci.SshNet;
using Renci.SshNet.Common;
using System.IO;

namespace PlayDesigner.Utilities
{
    class SFTP
    {

        /// <summary>
        /// Opens a progress window, runs the async download with a progress sink that moves the
        /// window's bar, then closes the window and passes the download's result through.
        /// </summary>
        private async Task<bool> DownloadWithProgressBar( SFTPCredentials credentials, string filename, string sourcePath, string destinationPath)
        {
            ProgressWindow progressWindow = new ProgressWindow($"Downloading File...", 520, 120);
            progressWindow.Show();
            progressWindow.UpdateText($"Downloading files to {filename}");
            // Progress<int> captures the synchronization context when it is created, so bar
            // updates run on the UI thread even though Report is called from the Task.Run worker
            // thread.
            var progress = new Progress<int>(value => progressWindow.ZipProgressBar.Value = value);
            var success = await SFTPDownloadFileAsync(credentials, filename, sourcePath, destinationPath, progress);
            // Reached on failure as well as success, because the download method returns false
            // instead of throwing.
            progressWindow.Close();
            return success; 
        }



        /// <summary>
        /// The blocking SSH.NET calls run on a thread-pool thread through Task.Run, so the caller's
        /// thread stays free. The method returns true once the whole remote stream has been copied
        /// and false on any exception, such as a connect or authentication error, a missing remote
        /// file or a failed local write.
        /// </summary>
        public async Task<bool> SFTPDownloadFileAsync(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath, IProgress<int> progress)
        {
            try
            {   
                using (var client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    await Task.Run(() =>
                    {
                        client.Connect();

                        // The remote path is built by plain concatenation, so SourcePath needs a
                        // trailing separator: "/data/" + "a.txt" gives "/data/a.txt", but "/data"
                        // gives "/dataa.txt".
                        var remoteFile = client.OpenRead(SourcePath + filename);

                        // FileMode.Create replaces any existing local file with the same name.
                        using (var localFile = new FileStream(Path.Combine(DestinationPath, filename), FileMode.Create))
                        {
                            var buffer = new byte[client.BufferSize];
                            int bytesRead;
                            long totalBytesRead = 0;
                            long totalFileSize = remoteFile.Length;

                            while ((bytesRead = remoteFile.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                localFile.Write(buffer, 0, bytesRead);
                                totalBytesRead += bytesRead;
                                // Worked example: 32768 of 131072 bytes is 0.25 * 100 = 25. The
                                // cast truncates, so 99.9 reports as 99. An empty remote file
                                // never enters the loop, so no division happens and no progress is
                                // reported.
                                int progressPercentage = (int)(((double)totalBytesRead / totalFileSize) * 100);
                                progress?.Report(progressPercentage);
                            }
                        }

                        // Reached only if the copy finishes; if an exception is thrown, the using
                        // block disposes the client instead.
                        client.Disconnect();
                    });

                    return true;
                }
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// The dialog appears only when directoryPath is empty. Otherwise the given path goes
        /// straight into the field without showing the window, and the listing proceeds unless the
        /// window's Cancel flag is set.
        /// </summary>
        public static void ReadRemoteDirectory(SFTPCredentials credentials, string directoryPath, int width, int height)
        {
            const bool CANCEL = true;
            var fields = new List<FieldType>()
            {
                new FieldType()
                {
                    Name = "RemotePath",
                    Description = "Remote Path",
                    FieldWidth = 400,
                    Value = ""
                }

            };

            UserPromptWindow fieldWindow = new UserPromptWindow("Read Remote Directory", fields, !CANCEL,true);
            if (directoryPath == string.Empty) fieldWindow.ShowDialog();
            else
            {
                fieldWindow.Fields["RemotePath"].Value = directoryPath;
            }

            // Listing goes ahead only when the prompt was not cancelled and the path is non-empty.
            if (!fieldWindow.Cancel && fieldWindow.Fields["RemotePath"].Value != string.Empty)
            {
                string remoteDirectory = fieldWindow.Fields["RemotePath"].Value;
                string username = credentials.UserName;
                string password = credentials.Password;
                string host = credentials.Host;
                int port = credentials.Port;
                string directoryContents = string.Empty;



                using (var client = new SftpClient(host, port, username, password))
                {
                    try
                    {
                        client.Connect();

                        var files = client.ListDirectory(remoteDirectory);

                        foreach (var file in files)
                        {
                            if (file.Name == "." || file.Name == "..")
                            {
                                // Skip ".." and "." entries
                                continue;
                            }

                            // Each entry's string form goes on its own line of the text shown to
                            // the user.
                            directoryContents += $"{file}\n";
                        }
                        // An empty directory, or one holding only "." and "..", shows no dialog at
                        // all.
                        if (directoryContents != string.Empty)
                        {
                            // Strips label text from the entries' string forms. The second
                            // replacement matches only that exact text, so it affects only entries
                            // whose user and group IDs are both 0.
                            directoryContents = directoryContents.Replace("Name ", "");
                            directoryContents = directoryContents.Replace("User ID 0, Group ID 0, ", "");
                            ScrollerMsgBox scrollerMsgBox = new ScrollerMsgBox(directoryContents, "Remote Directory Contents", width, height, "Courier New", MessageBoxButton.OK);
                            scrollerMsgBox.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Connection, authentication and listing errors are only written to the
                        // console; the user sees no dialog.
                        Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        // Disconnects only if Connect succeeded, so the finally block doesn't act
                        // on a client that never connected.
                        if (client.IsConnected)
                        {
                            client.Disconnect();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Unlike the other overload, this one always shows the prompt, prefilled with
        /// directoryPath, and strips the label text only when filterText is true.
        /// </summary>
        public static void ReadRemoteDirectory(SFTPCredentials credentials, string directoryPath, bool filterText, int width, int height)
        {
            const bool CANCEL = true;
            var fields = new List<FieldType>()
            {
                new FieldType()
                {
                    Name = "RemotePath",
                    Description = "Remote Path",
                    FieldWidth = 400,
                    Value = directoryPath
                }

            };

            UserPromptWindow fieldWindow = new UserPromptWindow("Read Remote Directory", fields, !CANCEL, true);
            fieldWindow.ShowDialog();

            if (!fieldWindow.Cancel && fieldWindow.Fields["RemotePath"].Value != string.Empty)
            {
                string remoteDirectory = fieldWindow.Fields["RemotePath"].Value;
                string username = credentials.UserName;
                string password = credentials.Password;
                string host = credentials.Host;
                int port = credentials.Port;
                string directoryContents = string.Empty;



                using (var client = new SftpClient(host, port, username, password))
                {
                    try
                    {
                        client.Connect();

                        var files = client.ListDirectory(remoteDirectory);

                        foreach (var file in files)
                        {
                            if (file.Name == "." || file.Name == "..")
                            {
                                // Skip ".." and "." entries
                                continue;
                            }

                            directoryContents += $"{file}\n";
                        }
                        if (directoryContents != string.Empty)
                        {
                            if (filterText)
                            {
                                directoryContents = directoryContents.Replace("Name ", "");
                                directoryContents = directoryContents.Replace("User ID 0, Group ID 0, ", "");
                            }
                            ScrollerMsgBox scrollerMsgBox = new ScrollerMsgBox(directoryContents, "Remote Directory Contents", width, height, "Courier New", MessageBoxButton.OK);
                            scrollerMsgBox.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        if (client.IsConnected)
                        {
                            client.Disconnect();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the client's Exists result for the given path. Any failure, including connection
        /// or authentication errors, also returns false, so false does not prove the path is
        /// absent.
        /// </summary>
        public static bool SFTPFileExists(SFTPCredentials credentials, string filename)
        {
            try
            {
                using (var client = new SftpClient(credentials.Host, credentials.Port, credentials.UserName, credentials.Password))
                {
                    client.Connect();
                    bool fileExists = client.Exists(filename);
                    client.Disconnect();
                    return fileExists;
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions (e.g., network issues, authentication failures)
                Console.WriteLine("An error occurred: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Tests for a directory by trying to change into it: success means it exists.
        /// </summary>
        public static bool SFTPDirectoryExists(SFTPCredentials credentials, string directoryPath)
        {
            try
            {
                using (var client = new SftpClient(credentials.Host, credentials.Port, credentials.UserName, credentials.Password))
                {
                    client.Connect();

                    bool directoryExists = false;
                    try
                    {
                        client.ChangeDirectory(directoryPath); // Try changing to the directory
                        directoryExists = true;
                    }
                    catch (SftpPathNotFoundException)
                    {
                        directoryExists = false; // Directory doesn't exist
                    }

                    client.Disconnect();
                    return directoryExists;
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions (e.g., network issues, authentication failures)
                Console.WriteLine("An error occurred: " + ex.Message);
                return false;
            }
        }
    }
}
