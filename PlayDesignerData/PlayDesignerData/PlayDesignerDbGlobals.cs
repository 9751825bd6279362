using System.Configuration;

namespace PlayDesignerData
{
    /// <summary>
    /// The database and user name of the web database, held encrypted. They are settings of the
    /// installed program (appSettings keys of the same names), not part of the code. A key that
    /// is not set reads as empty.
    /// </summary>
    public static class PlayDesignerDbGlobals
    {
        public static string vpn_mysql_db { get { return ConfigurationSettings.AppSettings["vpn_mysql_db"] ?? string.Empty; } }
        public static string vpn_mysql_user { get { return ConfigurationSettings.AppSettings["vpn_mysql_user"] ?? string.Empty; } }
    }
}
