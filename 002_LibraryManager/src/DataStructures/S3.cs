using System.Configuration;

namespace LibraryManager.DataStructures
{
    /// <summary>
    /// Where the S3 vault is and the keys to reach it. All of them are settings of the installed
    /// program (appSettings): the keys held encrypted like the other logins (S3_AccessKey,
    /// S3_SecretKey), the bucket and the service address in plain text (S3_BucketName,
    /// S3_ServiceURL). A key that is not set reads as empty.
    /// </summary>
    public static class S3
    {
        public static string accessKey { get { return Setting("S3_AccessKey"); } }
        public static string secretKey { get { return Setting("S3_SecretKey"); } }
        public static string bucketName { get { return Setting("S3_BucketName"); } }
        public static string serviceURL { get { return Setting("S3_ServiceURL"); } }

        private static string Setting(string key)
        {
            return ConfigurationSettings.AppSettings[key] ?? string.Empty;
        }
    }
}
