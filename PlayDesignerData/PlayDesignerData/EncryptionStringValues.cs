using System.Configuration;

namespace PlayDesignerData
{
    /// <summary>
    /// The fallback SFTP logins, used when PlayDesigner.config holds none. They are held encrypted
    /// like the config's own values and are settings of the installed program (appSettings keys
    /// of the same names), not part of the code. A key that is not set reads as empty.
    /// </summary>
    public static class EncryptionStringValues
    {
        public static string UPDATE_SFTP_Username { get { return Setting("UPDATE_SFTP_Username"); } }
        public static string UPDATE_SFTP_Password { get { return Setting("UPDATE_SFTP_Password"); } }
        public static string XML_SFTP_Username { get { return Setting("XML_SFTP_Username"); } }
        public static string XML_SFTP_Password { get { return Setting("XML_SFTP_Password"); } }
        public static string LIBRARY_SFTP_Username { get { return Setting("LIBRARY_SFTP_Username"); } }
        public static string LIBRARY_SFTP_Password { get { return Setting("LIBRARY_SFTP_Password"); } }
        public static string SPECS_SFTP_Username { get { return Setting("SPECS_SFTP_Username"); } }
        public static string SPECS_SFTP_Password { get { return Setting("SPECS_SFTP_Password"); } }
        public static string IMAGES_SFTP_Username { get { return Setting("IMAGES_SFTP_Username"); } }
        public static string IMAGES_SFTP_Password { get { return Setting("IMAGES_SFTP_Password"); } }

        private static string Setting(string key)
        {
            return ConfigurationSettings.AppSettings[key] ?? string.Empty;
        }
    }
}
