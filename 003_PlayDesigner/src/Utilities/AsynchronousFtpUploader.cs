using System;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Sends a saved KCD to the submission server. No FTP server, folder or account is named
    /// anywhere in the code or the settings (those name only the SFTP servers), so each send fails
    /// with an exception that says so; the callers show or log it as a file that was not sent.
    /// </summary>
    public static class AsynchronousFtpUploader
    {
        #region Methods
        /// <summary>
        /// Sends the file to the given folder of the submission server for this user type.
        /// </summary>
        public static void SendFile(string filename, string location, string userType)
        {
            throw new InvalidOperationException(string.Format("No FTP server is configured; {0} was not sent to {1}.", filename, location));
        }

        /// <summary>
        /// Submits the saved KCD with its submission data to the given folder ("Submit").
        /// </summary>
        public static void SubmitKCD(string filename, SubmitDataType submitData, string location, MainWindow mw)
        {
            SendFile(filename, location, PlayDesigner.Data_Structures.PDU.Instance.UserType);
        }
        #endregion
    }
}
