/*
 * Moves library files from an SFTP server using SSH.NET. DownloadWithProgressBar wraps
 * SFTPDownloadFileAsync, wiring a Progress<int> to a progress window's bar, and closes that window
 * when the download ends. ReadRemoteLibraryDirectory works separately: it prompts for a remote
 * path, connects with credentials from the config, and lists that directory in a scrolling message
 * box.
 */
using LibraryManager.Helpers;
using PlayDesignerData;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace LibraryManager.Utilities
{
    class SFTP
    {
        /// <summary>
        /// Downloads a file with a progress bar to show download Progress
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="filename"></param>
        /// <param name="sourcePath"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        private async Task<bool> DownloadWithProgressBar(SFTPCredentials credentials, string filename, string sourcePath, string destinationPath)
        {
            var progressWindow = new Helpers.ProgressWindow($"Downloading File...", 520, 120);
            progressWindow.Show();
            progressWindow.UpdateText($"Downloading files to {filename}");

            // Progress<int> captures the UI thread's context when created here, so reports made
            // from the download's worker thread are posted back to update the bar safely.
            var progress = new Progress<int>(value => progressWindow.ZipProgressBar.Value = value);

            // SFTPDownloadFileAsync turns every exception into false, so the window is closed on
            // failure as well.
            bool success = await SFTPDownloadFileAsync(credentials, filename, sourcePath, destinationPath, progress);

            progressWindow.Close();
            return success;
        }



        /// <summary>
        /// Downloads a file from the SFTP Server with specified progress updates
        /// </summary>
        /// <param name="creds"></param>
        /// <param name="filename"></param>
        /// <param name="SourcePath"></param>
        /// <param name="DestinationPath"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public async Task<bool> SFTPDownloadFileAsync(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath, IProgress<int> progress)
        {
            try
            {
                // The client is disposed when this block exits, including when an exception leaves
                // it.
                using (var client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    // Connecting and the blocking read loop run on a thread-pool thread so the
                    // calling UI thread stays responsive.
                    await Task.Run(() =>
                    {
                        client.Connect();

                        // The path is joined by plain concatenation, so SourcePath needs a
                        // trailing separator: "lib/" + "a.dwg" gives "lib/a.dwg", but "lib" gives
                        // "liba.dwg".
                        var remoteFile = client.OpenRead(SourcePath + filename);
                        // FileMode.Create overwrites any existing local file with the same name.
                        using (var localFile = new FileStream(Path.Combine(DestinationPath, filename), FileMode.Create))
                        {
                            byte[] buffer = new byte[(int)client.BufferSize];
                            int bytesRead;
                            long totalBytesRead = 0;
                            long totalFileSize = remoteFile.Length;

                            while ((bytesRead = remoteFile.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                localFile.Write(buffer, 0, bytesRead);
                                totalBytesRead += bytesRead;                                                               

                                // For example, 49152 of 196608 bytes gives 0.25 * 100 = 25. A
                                // zero-length file never enters the loop, so nothing is reported.
                                int percentage = (int)(((double)totalBytesRead / totalFileSize) * 100);                              
                                // A null progress is allowed; reporting is simply skipped.
                                progress?.Report(percentage);
                            }
                        }

                        client.Disconnect();
                    });

                    // This is reached only after the task finishes; an exception inside the task
                    // is rethrown by the await and caught below.
                    return true; // Download successful
                }
            }
            catch (Exception)
            {
                // Connection, missing-file and write errors all collapse to false with no detail.
                return false; // Download failed
            }
        }

        public static void ReadRemoteLibraryDirectory(PlayDesignerConfig _PlayDesignerConfigSettings)
        {
            // Create FieldType to ask user which Remote Path to enumerate directory contents for
            List<PlayDesigner.Data_Structures.FieldType> fieldTypes = new List<PlayDesigner.Data_Structures.FieldType>()
            {
                new PlayDesigner.Data_Structures.FieldType()
            {
                Name="RemotePath",
                Description="Remote Path",
                FieldWidth=400,
                Value="Access Components/S-1201-2R35_Stairs24R35"
            }
            };
            UserPromptWindow upw = new UserPromptWindow("Read Remote Library Directory", fieldTypes, false, true);
            upw.ShowDialog();
            // Cancelling or clearing the path skips the whole listing.
            if ((!upw.Cancel) && upw.Fields["RemotePath"].Value != string.Empty)
            {
                string remotePath = upw.Fields["RemotePath"].Value;

                string username = _PlayDesignerConfigSettings.LIBRARY_SFTP_Username;
                string password = _PlayDesignerConfigSettings.LIBRARY_SFTP_Password;
                // Only the host is decrypted, using the salt of a fresh config; the user name and
                // password are used as stored, and the port is fixed at 22.
                string host = Security.Crypto.Decrypt(_PlayDesignerConfigSettings.SFTP_Host, new PlayDesignerConfig().Salt);
                int port = 22;
       

                string dirContents = string.Empty;
                using (SftpClient sftp = new SftpClient(host, port, username, password))
                {
                    try
                    {
                        sftp.Connect();

                      

                        IEnumerable<SftpFile> files = sftp.ListDirectory(remotePath);
                        foreach (var file in files)
                        {
                            if (file.Name == "." || file.Name == "..")
                            {
                                // Skip "." and ".." entries
                                continue;
                            }
                            // Each entry goes through its ToString form, one per line.
                            dirContents += $"{file}\n";                          
                        }
                        // An empty directory, or one holding only "." and "..", shows no box at
                        // all.
                        if(dirContents != string.Empty)
                        {
                            // Show Contents of DirInfo in ScrollerMsgBox
                            var tempSMB = new ScrollerMsgBox(dirContents, "Remote Directory Contents", 600, 400, "Courier New", System.Windows.MessageBoxButton.OK);
                            tempSMB.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures go only to the console, so the user sees nothing.
                        Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        // The check is needed because Connect itself may have thrown.
                        if (sftp.IsConnected)
                        {
                            sftp.Disconnect();
                        }
                    }
                }
            }
        }
    }
}
