using System.Configuration;

namespace LibraryManager.DataStructures
{
    /// <summary>
    /// The keys that reach the S3 buckets: settings of the installed program (appSettings), held
    /// encrypted like the other logins (S3_AccessKey, S3_SecretKey). A key that is not set reads
    /// as empty. The buckets themselves are named where they are used.
    /// </summary>
    public static class S3
    {
        public static string accessKey { get { return Setting("S3_AccessKey"); } }
        public static string secretKey { get { return Setting("S3_SecretKey"); } }

        private static string Setting(string key)
        {
            return ConfigurationSettings.AppSettings[key] ?? string.Empty;
        }
    }
}
