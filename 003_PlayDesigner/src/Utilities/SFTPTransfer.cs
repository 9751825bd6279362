/*
 * Copies single files between local disk and an SFTP server with SSH.NET, and checks for or
 * creates remote paths. Every method builds its own SftpClient from the given SFTPCredentials,
 * connects, does one operation and disposes the client, so no connection or state is shared
 * between calls. Errors are shown in a MessageBox and become a false result instead of being
 * thrown. Several methods join directory and file name by plain concatenation, so those directory
 * arguments must end with a separator; the progress variants use Path.Combine. The thread-based
 * uploads return before the transfer ends and give the caller no outcome.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Documents;
using Renci.SshNet;
using Ionic.Crc;
using System.IO;
using System.Threading.Tasks;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    public class SFTPTransfer
    {
        #region Security Change

        /// <summary>
        /// Static fields initialise in the order written, so sbase must stay before sb1, and sb1
        /// before sb2 and sb3; reordered, a later initialiser would read null and the type would
        /// fail to load.
        /// </summary>
        private static string sbase = "SaltPartOne!SaltPartTwo!";
        /// <summary>
        /// Splitting on '!' gives the two parts between the separators plus an empty trailing part,
        /// which nothing reads.
        /// </summary>
        private static string[] sb1 = sbase.Split('!');
        /// <summary>
        /// sb2 and sb3 each drop the first character of one part and put a single letter in front
        /// of the rest; sb3 gets the letter first through the format's argument order.
        /// </summary>
        private static string sb2 = "k" + sb1[0].Substring(1, sb1[0].Length - 1);
        private static string sb3 = String.Format("{1}{0}", sb1[1].Substring(1, sb1[1].Length - 1), 'c');

        /// <summary>
        /// Argument {1} is written first, so salt is sb2 followed by sb3.
        /// </summary>
        private static string salt = string.Format("{1}{0}", sb3, sb2);
        #endregion

        /********** SFTP Transfer functions **********/
        //Download a file from SFTP server
        //Has has progress reporting dialog
        public static async Task<bool> SFTPDownloadFileAsync(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath, IProgress<int> progress)
        {
            try
            {
                // The client is disposed when this block ends, which also closes the connection if
                // an exception skips Disconnect below.
                using (var client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    // Connect and the whole copy loop run on a pool thread, keeping the caller's
                    // thread free; an exception thrown there is rethrown at this await and reaches
                    // the catch below.
                    await Task.Run(() =>
                    {
                        client.Connect();
                        var remoteFile = client.OpenRead(SourcePath + filename);

                        // progress is the lock object, so it must not be null: locking on null
                        // throws, and the method then shows the error and returns false.
                        lock (progress)
                        {
                            // The local path is joined with Path.Combine and FileMode.Create
                            // replaces any file already there, while the remote path above is
                            // plain concatenation.
                            using (var fileStream = new FileStream(Path.Combine(DestinationPath, filename), FileMode.Create))
                            {
                                var buffer = new byte[client.BufferSize];
                                int bytesRead;
                                long totalRead = 0;
                                // An empty remote file never enters the loop, so a zero totalSize
                                // is never divided by.
                                long totalSize = remoteFile.Length;

                                while ((bytesRead = remoteFile.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fileStream.Write(buffer, 0, bytesRead);
                                    totalRead += bytesRead;

                                    // Example: 3,000,000 of 12,000,000 bytes read gives 25; the
                                    // cast truncates, so 100 is reached only when the last block
                                    // arrives.
                                    var progressPercentage = (int)((double)totalRead / totalSize * 100);
                                    progress?.Report(progressPercentage);
                                }

                            }
                        }

                        client.Disconnect();
                    });

                    // True is returned only after the pool-thread work finished without an
                    // exception.
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        //Download a file from SFTP server
        public static bool SFTPDownloadFile(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {

            try
            {
                System.GC.Collect();

                // Only the local folder is created. DestinationPath + filename needs
                // DestinationPath to end with a separator, and SourcePath + filename needs the
                // same on the remote side.
                if (!System.IO.Directory.Exists(DestinationPath)) System.IO.Directory.CreateDirectory(DestinationPath);

                // The local file is opened, and emptied if it exists, before connecting, so a
                // failed connect or download leaves an empty or partial file behind.
                using (FileStream fileStream = new FileStream(DestinationPath + filename, FileMode.Create))
                {
                    using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        client.Connect();
                        client.DownloadFile(SourcePath + filename, fileStream);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // An exception with an empty message shows nothing but the method still returns
                // false.
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
                return false;
            }
        }

        //Download a file as a new file name from SFTP server        
        public static bool SFTPDownloadFileAs(SFTPCredentials creds, string Sourcefilename, string Destfilename, string SourcePath, string DestinationPath)
        {

            try
            {
                System.GC.Collect();

                if (!System.IO.Directory.Exists(DestinationPath)) System.IO.Directory.CreateDirectory(DestinationPath);

                // Works as SFTPDownloadFile, except that Sourcefilename is read from SourcePath
                // and saved locally as Destfilename.
                using (FileStream fileStream = new FileStream(DestinationPath + Destfilename, FileMode.Create))
                {
                    using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        client.Connect();
                        client.DownloadFile(SourcePath + Sourcefilename, fileStream);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
                return false;
            }
        }

        //Upload a file to SFTP server       
        public static void SFTPUploadFile(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                System.GC.Collect();

                var _filename = filename;
                var _SourcePath = SourcePath;
                // The upload path is built on the calling thread; the local file is opened only
                // inside the worker thread, so a missing source file is reported from there.
                var uploadPath = DestinationPath + _filename; 

                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(_SourcePath + _filename, FileMode.Open))
                        {
                            using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                            {
                                client.Connect();
                                // true lets the upload replace an existing remote file.
                                client.UploadFile(fileStream, uploadPath, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
                    }
                });

                // Start returns at once: the method ends before the upload does, and the caller
                // learns nothing of its success.
                thread.Start();                
            }
            catch (Exception ex)
            {
                // Only errors raised before the thread starts reach this catch.
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
            }
        }
        //Upload a file to the SFTP server with a progress bar
        public static async Task<bool> SFTPUploadFileAsync1(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath, IProgress<int> progress)
        {
            try
            {
                if (!File.Exists(Path.Combine(SourcePath, filename)))
                {
                    MessageBox.Show("Source file does not exist.");
                    return false;
                }

                // The file is first copied whole into memory, so the reported progress follows the
                // local read, not the network transfer, and the file's full size is held in RAM.
                progress?.Report(0);
                using (FileStream stream = new FileStream(Path.Combine(SourcePath, filename), FileMode.Open, FileAccess.Read))
                {
                    long fileSize = stream.Length;
                    byte[] buffer = new byte[8192];
                    long totalBytesRead = 0;
                    int lastReportedProgress = 0;

                    using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        client.Connect();

                        using (MemoryStream uploadStream = new MemoryStream())
                        {
                            // Asynchronously copy the file content to the upload stream
                            int bytesRead;
                            while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await uploadStream.WriteAsync(buffer, 0, bytesRead);
                                totalBytesRead += bytesRead;
                                // Example: 8,192 bytes read of a 16,384-byte file gives 50. A
                                // zero-byte file never enters the loop, so fileSize is never a
                                // zero divisor here.
                                int progressPercentage = (int)((totalBytesRead * 100) / fileSize);

                                // Small blocks often give the same integer percent; only a change
                                // is reported.
                                if (progressPercentage != lastReportedProgress)
                                {
                                    progress?.Report(progressPercentage);
                                    lastReportedProgress = progressPercentage;
                                }
                            }

                            // Set the upload stream position to the beginning
                            uploadStream.Position = 0;

                            // Set the upload stream length to the total bytes read
                            uploadStream.SetLength(totalBytesRead);

                            // Upload the file using the upload stream
                            client.UploadFile(uploadStream, Path.Combine(DestinationPath, filename), null);
                        }
                    }
                }

                // 100 is sent after UploadFile returns, whatever the read loop reported last.
                progress?.Report(100);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Streams the file straight from disk to the server on a pool thread, with no in-memory
        /// copy; progress is reported only before and after the transfer, not during it.
        /// </summary>
        public static async Task<bool> SFTPUploadFileAsync(SFTPCredentials creds, string filename, string sourcePath, string destinationPath, IProgress<int> progress)
        {
            try
            {
                string fullPath = Path.Combine(sourcePath, filename);
                if (!File.Exists(fullPath))
                {
                    MessageBox.Show("Source file does not exist.");
                    return false;
                }

                progress?.Report(0);
                // The stream is opened for asynchronous I/O with an 8192-byte buffer and lets
                // other readers open the file meanwhile.
                using (FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 8192, useAsync: true))
                {
                    long fileSize = fileStream.Length;
                    byte[] buffer = new byte[8192];
                    long totalBytesRead = 0;
                    int lastReportedProgress = 0;

                    using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                    {
                        // Connect runs on the caller's thread; only the upload itself moves to the
                        // pool.
                        client.Connect();

                        // uploadStream is the same FileStream object under a second name.
                        using (FileStream uploadStream = fileStream)
                        {
                            // Upload the file
                            await Task.Run(() =>
                            {
                                // Nothing is reported while UploadFile runs, so the caller sees 0
                                // until it returns.
                                client.UploadFile(uploadStream, Path.Combine(destinationPath, filename), null);
                            });

                            // totalBytesRead is set to the file size, so the percentage below
                            // comes out as 100 for any non-empty file.
                            totalBytesRead = fileSize;
                            int progressPercentage = (int)((totalBytesRead * 100) / fileSize);

                            if (progressPercentage != lastReportedProgress)
                            {
                                progress?.Report(progressPercentage);
                                lastReportedProgress = progressPercentage;
                            }
                        }
                        client.Disconnect();
                    }
                }

                progress?.Report(100);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        //Upload a file to the Vault folder of SFTP Server
        public static void UploadKCDToVault(SFTPCredentials creds, string filename, string SourcePath, string DestinationPath)
        {
            try
            {
                System.GC.Collect();

                var _filename = filename;
                var _SourcePath = SourcePath;
                var uploadPath = DestinationPath + _filename;

                // Works as SFTPUploadFile: the worker thread opens SourcePath + filename, uploads
                // it to DestinationPath + filename with overwrite on, and shows its own errors.
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(_SourcePath + _filename, FileMode.Open))
                        {
                            using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                            {
                                client.Connect();
                                client.UploadFile(fileStream, uploadPath, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
                    }
                });

                thread.Start();
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
            }
        }

        //Upload a file to the SFTP server and give new filename for the upload        
        public static void UploadKCDToVaultAs(SFTPCredentials creds, string filename, string newFilename, string SourcePath, string DestinationPath)
        {
            try
            {
                // The local file is checked on the calling thread, so a missing file gets a titled
                // error box at once and no thread is started.
                if(System.IO.File.Exists(SourcePath + filename))
                {
                    System.GC.Collect();

                    // The remote name is newFilename, while the local file is still read under
                    // filename.
                    var _filename = newFilename;
                    var uploadPath = DestinationPath + _filename;                    

                    var thread = new System.Threading.Thread(() =>
                    {
                        try
                        {
                            using (FileStream fileStream = new FileStream(SourcePath + filename, FileMode.Open))
                            {
                                using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                                {
                                    client.Connect();
                                    client.UploadFile(fileStream, uploadPath, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
                        }
                    });

                    thread.Start();                    
                }
                else
                    MessageBox.Show($"Cannot upload file. The file {SourcePath + filename} does not exist.", "Upload Failed", MessageBoxButton.OK, MessageBoxImage.Error);                
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
            }
        }

        //Check if a file exists on the SFTP Server
        public static bool ExistsSFTPFile(SFTPCredentials creds, string filename, string SourcePath)
        {
            bool result = false;

            try
            {
                System.GC.Collect();

                var filepath = SourcePath + filename;

                using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    client.Connect();

                    // A failure to connect also ends with false, so false does not tell a missing
                    // file from an unreachable server.
                    if (client.Exists(filepath))
                        result = true;
                    else
                        result = false;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
            }

            return result;
        }
               
        /// <summary>
        /// Same check as ExistsSFTPFile, on a path used as given without joining; errors also give
        /// false.
        /// </summary>
        public static bool ExistsSFTPDirectory(SFTPCredentials creds, string directoryPath) {
            bool result = false;

            try
            {
                System.GC.Collect();
                
                using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    client.Connect();

                    if (client.Exists(directoryPath))
                        result = true;
                    else
                        result = false;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// True when the path already existed or was just created; false only when an exception was
        /// caught.
        /// </summary>
        public static bool CreateSFTPDirectory(SFTPCredentials creds, string directoryPath)
        {
            bool result = false;
            try
            {
                System.GC.Collect();

                using (SftpClient client = new SftpClient(creds.Host, creds.Port, creds.UserName, creds.Password))
                {
                    client.Connect();

                    // The directory is made only when Exists finds nothing at the path.
                    if (!client.Exists(directoryPath))
                        client.CreateDirectory(directoryPath);

                    result = true;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty) MessageBox.Show(ex.Message);
            }

            return result;
        }
    }
}
