/*
 * Wraps SSH.NET SFTP calls: checking that a remote file exists, downloading one into a local
 * folder, and uploading one in the background. Each call opens its own SftpClient from the given
 * host, port and credentials, connects, does one operation and disposes the client, so no
 * connection is shared between calls. Remote and local paths are built by concatenating folder and
 * file name, so folders need a trailing separator. Failures come back as a false result, a beep or
 * a message box, not as exceptions.
 */
using Microsoft.Win32;
using Renci.SshNet;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Windows;
using static Security.Crypto;

namespace LibraryManager.Utilities
{
    public class SFTPTransfer
    {
        #region Library files

        private static string sbase = "SaltPartOne!SaltPartTwo!";
        private static string[] sb1 = sbase.Split('!');
        private static string sb2 = 'k' + sb1[0].Substring(1, sb1[0].Length - 1);
        private static string sb3 = 'c' + sb1[1].Substring(1, sb1[1].Length - 1);
        private static string salt = sb2 + sb3;

        public static bool SFTPExists1(string host, int port, string username, string password, string filename, string SourcePath)
        {          
            try
            {
                using (SftpClient sftpClient = new SftpClient(host, port, username, password))
                {                        
                    sftpClient.Connect();

                    // A connection or any other exception also returns false, so false does not
                    // tell a missing file from an unreachable server.
                    if (!sftpClient.Exists(SourcePath + filename))
                        return false;
                }
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        public static bool SFTPDownloadFile(string host, int port, string username, string password, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                GC.Collect();

                if (!Directory.Exists(DestinationPath))
                    Directory.CreateDirectory(DestinationPath);

                // FileMode.Create truncates an existing local file, and the stream opens before
                // connecting, so even a failed connect leaves a file behind for the catch to
                // remove.
                using (Stream fileStream = new FileStream(DestinationPath + filename, FileMode.Create))
                {
                    using (SftpClient sftpClient = new SftpClient(host, port, username, password))
                    {
                        //Connect to Server
                        sftpClient.Connect();

                        sftpClient.DownloadFile(SourcePath + filename, fileStream);                      
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Removes the partial or empty file so a failed download leaves no file at that
                // path.
                if (File.Exists(DestinationPath + filename))
                    File.Delete(DestinationPath + filename);

                System.Console.Beep(900, 39);
                return false;
            }
        }

        public static void SFTPUploadFile(string host, int port, string username, string password, string filename, string SourcePath, string DestinationPath)
        {

            try
            {
                string uploadPath = DestinationPath + filename;

                // The transfer runs on its own thread, so the method returns before the upload
                // finishes and the caller gets no result; errors inside are reported there.
                Thread UploadThread = new Thread(() =>
                {
                    try
                    {
                        using (Stream fileStream = new FileStream(SourcePath + filename, FileMode.Open))
                        {
                            using (SftpClient sftpClient = new SftpClient(host, port, username, password))
                            {
                                //Connect to Server
                                sftpClient.Connect();

                                sftpClient.UploadFile(fileStream, uploadPath);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                });

                UploadThread.Start();                
            }
            catch (Exception e)
            {
                // Reached only if building or starting the thread fails; transfer errors are
                // caught inside the thread.
                MessageBox.Show(e.Message);
            }
        }

        #endregion
    }
}
