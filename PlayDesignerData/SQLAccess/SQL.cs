/*
 * Reads shared data from SQL Server through one connection string, which is decrypted once from
 * appSettings with a salt assembled from sbase. Every read calls OpenSQLConnection first, so
 * missing settings or an unreachable server make the read return null or an unsuccessful
 * SQLResults before any query runs. GetData returns chosen columns as string rows, and
 * GetServerDate builds on it. The user and version readers map named columns onto PlayDesignerUser
 * and VersionType objects. Only GetData and the connection step catch errors, so a query or
 * conversion that fails inside the user or version reads reaches the caller.
 */
using PlayDesigner.Data_Structures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using static Security.Crypto;

namespace SQLAccess
{
    /// <summary>
    /// SQL Server reads shared by the programs. The server, database, user and password are held
    /// encrypted in the program's appSettings (S, D, U, P), as PlayDesigner keeps them. A setting
    /// that is missing or does not decrypt means no connection: the reads then return null or an
    /// unsuccessful result instead of throwing.
    /// </summary>
    public class SQL
    {
        #region security changes

        /// <summary>
        /// The salt is put together from the two '!'-separated parts of this text; the trailing '!'
        /// yields a third, empty element that is never used. Changing this text changes the salt,
        /// and every stored S, D, U and P setting would then stop decrypting.
        /// </summary>
        private static string sbase = "SaltPartOne!SaltPartTwo!";
        private static string[] sb1 = sbase.Split('!');
        /// <summary>
        /// Keeps the first part minus its first character, with a fixed letter put in front.
        /// </summary>
        private static string sb2 = "k" + sb1[0].Substring(1, sb1[0].Length - 1);
        /// <summary>
        /// In the format string {1} comes first, so the fixed letter leads and the second part,
        /// minus its first character, follows.
        /// </summary>
        private static string sb3 = String.Format("{1}{0}", sb1[1].Substring(1, sb1[1].Length - 1), 'c');

        /// <summary>
        /// The first piece is put before the second, again through the {1}{0} order of the
        /// arguments.
        /// </summary>
        private static string salt = string.Format("{1}{0}", sb3, sb2);

        #endregion

        /// <summary>
        /// Null means not built yet and an empty string means built without usable settings, so the
        /// two must stay distinct.
        /// </summary>
        private static string _SQL_Connection_String = null;

        /// <summary>
        /// Only the version read checks this, after its connection is closed.
        /// </summary>
        private static bool ShowConsoleMessages = false;

        /// <summary>
        /// Built from the settings at the first read. An empty string means the settings are not
        /// there.
        /// </summary>
        private static string SQL_Connection_String
        {
            get
            {
                // The string is built once per process, and a failed build is cached as empty too,
                // so settings fixed while the program runs are not seen until restart.
                if (_SQL_Connection_String == null)
                {
                    try
                    {
                        // All four settings share one salt. Any exception thrown while decrypting
                        // them lands in the catch below.
                        string srv = Decrypt(ConfigurationSettings.AppSettings["S"], salt);
                        string db = Decrypt(ConfigurationSettings.AppSettings["D"], salt);
                        string uid = Decrypt(ConfigurationSettings.AppSettings["U"], salt);
                        string pwd = Decrypt(ConfigurationSettings.AppSettings["P"], salt);
                        // Only the server value decides whether there is a connection; an empty
                        // database, user or password still yields a string, and the server rejects
                        // it when connecting.
                        _SQL_Connection_String = srv == string.Empty ? string.Empty : $"Server={srv}; Database={db}; UID={uid}; Pwd={pwd};Encrypt=True; TrustServerCertificate=False; Connection Timeout=30;";
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"SQL settings missing: {ex.Message}");
                        // Caching the empty string stops the failing decryption from being retried
                        // on every read.
                        _SQL_Connection_String = string.Empty;
                    }
                }
                return _SQL_Connection_String;
            }
        }

        /// <summary>
        /// Opens a connection to the configured server, or returns null when there are no settings
        /// or the server cannot be reached.
        /// </summary>
        private static SqlConnection OpenSQLConnection()
        {
            // Reading the property here may trigger the one-time build of the connection string.
            if (SQL_Connection_String == string.Empty) return null;
            SqlConnection connection = new SqlConnection(SQL_Connection_String);
            try
            {
                // The connection is handed to the caller open; each reader disposes it through its
                // own using block.
                connection.Open();
                return connection;
            }
            catch (SqlException ex)
            {
                Console.WriteLine($"Error {ex.Number} - Cannot connect to Server.");
                // On failure the connection is disposed here, because the caller gets null and has
                // nothing to dispose.
                connection.Dispose();
                return null;
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine($"Cannot connect to Server: {ex.Message}");
                connection.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Runs a query and keeps, for every row, the values of the named columns in that order.
        /// The table name is only carried for the console message. A column that the query does
        /// not return fails the whole read.
        /// </summary>
        public static SQLResults GetData(string tableName, string query, List<string> columns)
        {
            SQLResults results = new SQLResults();
            // A null connection leaves the result at its defaults, and callers such as
            // GetServerDate test successfulConnection before using any rows.
            SqlConnection sqlConnection = OpenSQLConnection();
            if (sqlConnection == null) return results;

            try
            {
                // Disposing the connection here closes it on both the normal path and the
                // exception path.
                using (sqlConnection)
                using (SqlCommand command = new SqlCommand(query, sqlConnection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row array has one slot per requested column in the caller's order.
                        // For example, columns {"ServerDate"} gives one-element rows, so [0][0] is
                        // the first row's only value.
                        string[] row = new string[columns.Count];
                        for (int i = 0; i < columns.Count; i++)
                        {
                            // A column the query did not return throws here, and the catch below
                            // turns that into an unsuccessful result. A NULL value reads as
                            // DBNull, whose ToString gives an empty string.
                            row[i] = reader[columns[i]].ToString().Trim();
                        }
                        // Rows keep the order in which the server returns them.
                        results.connectionResults.Add(row);
                    }
                }
                // This is set only after every row has been read, so a partial read never reports
                // success.
                results.successfulConnection = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetData Error ({tableName}):\n\n{ex.Message}");
                // Rows gathered before the failure are dropped, so an unsuccessful result always
                // holds no rows.
                results.connectionResults.Clear();
                results.successfulConnection = false;
            }
            return results;
        }

        /// <summary>
        /// Reads every user of the table, keyed by the value of keyColumn. A row whose Cypher does
        /// not decrypt to its User_Name is not a registered user and is left out. When two rows
        /// share a key, the first one read is kept. Returns null when the server cannot be reached.
        /// </summary>
        public static Dictionary<string, PlayDesignerUser> GetPlayDesignerUserDictionaryData(string tableName, string keyColumn)
        {
            Dictionary<string, PlayDesignerUser> users = new Dictionary<string, PlayDesignerUser>();
            SqlConnection sqlConnection = OpenSQLConnection();
            // Null, unlike an empty dictionary, tells the caller that no connection was made.
            if (sqlConnection == null) return null;

            using (sqlConnection)
            {
                // Any ']' in the name is doubled so that the name stays inside the bracketed
                // identifier.
                string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName?.Replace("]", "]]"));
                using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PlayDesignerUser user = new PlayDesignerUser();
                        // An ID that is not a whole number throws, and the exception leaves this
                        // method uncaught.
                        user.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                        user.Company_Name = reader["Company_Name"].ToString().Trim();
                        user.AccountNum = reader["AccountNum"].ToString().Trim();
                        user.Contact_ID = reader["Contact_ID"].ToString().Trim();
                        user.Company_Abbrev = reader["Company_Abbrev"].ToString().Trim();
                        user.SerialNumber = reader["SerialNumber"].ToString().Trim();
                        user.User_Name = reader["User_Name"].ToString().Trim();
                        user.Email = reader["Email"].ToString().Trim();
                        user.Cypher = reader["Cypher"].ToString().Trim();

                        // Cypher must decrypt, with the fixed key "Developer", to the already
                        // trimmed User_Name; otherwise the row is skipped before its remaining
                        // columns are read.
                        if (Decrypt(user.Cypher, "Developer") != user.User_Name) continue;

                        user.Department = reader["Department"].ToString().Trim();
                        user.HardwareID = reader["HardwareID"].ToString().Trim();
                        user.CPU_ID = reader["CPU_ID"].ToString().Trim();
                        user.CPU_Name = reader["CPU_Name"].ToString().Trim();
                        user.CPU_Family = reader["CPU_Family"].ToString().Trim();
                        user.CPU_Cores = reader["CPU_Cores"].ToString().Trim();
                        user.CPU_Score = reader["CPU_Score"].ToString().Trim();
                        user.HDD_Serial = reader["HDD_Serial"].ToString().Trim();
                        user.HDD_Name = reader["HDD_Name"].ToString().Trim();
                        user.HDD_Space = reader["HDD_Space"].ToString().Trim();
                        user.HDD_ID = reader["HDD_ID"].ToString().Trim();
                        user.BIOS_SM = reader["BIOS_SM"].ToString().Trim();
                        user.BIOS_Serial = reader["BIOS_Serial"].ToString().Trim();
                        user.BIOS_Caption = reader["BIOS_Caption"].ToString().Trim();
                        user.BIOS_Maker = reader["BIOS_Maker"].ToString().Trim();
                        user.BIOS_ID = reader["BIOS_ID"].ToString().Trim();
                        user.SystemMemory = reader["SystemMemory"].ToString().Trim();
                        user.UserClass = reader["UserClass"].ToString().Trim();
                        user.UserLibrary = reader["UserLibrary"].ToString().Trim();
                        user.UserFeatures = reader["UserFeatures"].ToString().Trim();
                        user.UserType = reader["UserType"].ToString().Trim();
                        // TrueUserType keeps the type as read, separate from UserType.
                        user.TrueUserType = user.UserType;
                        user.RegNumber = reader["RegNumber"].ToString().Trim();
                        user.PriceAdjustment = reader["PriceAdjustment"].ToString().Trim();
                        user.Pricing = reader["Pricing"].ToString().Trim();
                        user.Active = reader["Active"].ToString().Trim();
                        user.AX = reader["AX"].ToString().Trim();
                        user.PM = reader["PM"].ToString().Trim();
                        user.Version = reader["Version"].ToString().Trim();
                        user.TimeStamp = reader["TimeStamp"].ToString().Trim();
                        user.ActivityTimeStamp = reader["ActivityTimeStamp"].ToString().Trim();

                        // The key column must be present in the table; it is read after the user
                        // fields, so a missing column throws here rather than being skipped.
                        string key = reader[keyColumn].ToString().Trim();
                        // With a duplicate key, a row read later is dropped, so the row order of
                        // the table decides which user is kept.
                        if (!users.ContainsKey(key)) users.Add(key, user);
                    }
                }
            }
            return users;
        }

        /// <summary>
        /// The version row set. This is the same read as PlayDesigner's
        /// SQL_Quavivan.GetPlayDesignerApplicationData: one row per User value (Rep, Internal,
        /// IT, Launcher, Points, Library, LibraryUpdate and the XML and update paths). Returns null
        /// when the connection cannot be opened.
        /// </summary>
        public static VersionType GetPlayDesignerApplicationData(string tableName)
        {
            VersionType vt = new VersionType();
            SqlConnection sqlConnection = OpenSQLConnection();
            // Null tells the caller that no connection was made; a reachable server with no
            // matching rows instead yields a VersionType left at its defaults.
            if (sqlConnection == null) return null;

            using (sqlConnection)
            {
                // The table name goes straight into the bracketed identifier.
                string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                {
                    using (SqlDataReader sqlReader = command.ExecuteReader())
                    {
                        while (sqlReader.Read())
                        {
                            string user = sqlReader["User"].ToString().Trim();
                            // Rows are matched by their exact trimmed User text; any other value
                            // falls to default and is ignored. When two rows share a User value,
                            // the later row overwrites the fields of the earlier one.
                            switch (user)
                            {
                                case "Rep":
                                    vt.Application_Version = sqlReader["Application_Version"].ToString().Trim();
                                    // The Rep row fills both the general fields and the
                                    // Rep-specific ones, so Application_Version and
                                    // Rep_Application_Version always match after a read.
                                    vt.Rep_Application_Version = vt.Application_Version;
                                    vt.Application_Alpha = sqlReader["Alpha"].ToString().Trim();
                                    vt.Rep_Application_Filename = sqlReader["Application_Filename"].ToString().Trim();
                                    vt.Rep_Application_FileSize = sqlReader["Application_Update_Size"].ToString().Trim();
                                    // The same date text feeds Rep_Application_Date and
                                    // Application_Updated.
                                    string appDate = sqlReader["Application_Updated"].ToString().Trim();
                                    vt.Rep_Application_Date = appDate;
                                    vt.Application_Updated = appDate;
                                    vt.MateTypeRulesVersion = sqlReader["MateTypeRules"].ToString().Trim();
                                    vt.ComponentDataVersion = sqlReader["ComponentData"].ToString().Trim();
                                    vt.FreightDataVersion = sqlReader["FreightData"].ToString().Trim();
                                    vt.FillerDataVersion = sqlReader["FillerData"].ToString().Trim();
                                    vt.ColorDataVersion = sqlReader["ColorData"].ToString().Trim();
                                    vt.ReplacementLogVersion = sqlReader["ReplacementLog"].ToString().Trim();
                                    vt.RevisionNotesVersion = sqlReader["RevisionNotes"].ToString().Trim();
                                    vt.CustomDataVersion = sqlReader["CustomData"].ToString();
                                    vt.RotoDataVersion = sqlReader["RotoData"].ToString();
                                    vt.AXDataVersion = sqlReader["AXData"].ToString();
                                    break;
                                case "Internal":
                                    vt.Internal_Application_Version = sqlReader["Application_Version"].ToString();
                                    vt.Internal_Alpha = sqlReader["Alpha"].ToString().Trim();
                                    vt.Internal_Application_Filename = sqlReader["Application_Filename"].ToString();
                                    vt.Internal_Application_FileSize = sqlReader["Application_Update_Size"].ToString();
                                    vt.Internal_Application_Date = sqlReader["Application_Updated"].ToString();
                                    vt.MateTypeRulesInternalVersion = sqlReader["MateTypeRules"].ToString();
                                    vt.ComponentDataInternalVersion = sqlReader["ComponentData"].ToString();
                                    vt.FreightDataInternalVersion = sqlReader["FreightData"].ToString().Trim();
                                    vt.FillerDataInternalVersion = sqlReader["FillerData"].ToString();
                                    vt.ColorDataInternalVersion = sqlReader["ColorData"].ToString();
                                    vt.ReplacementLogInternalVersion = sqlReader["ReplacementLog"].ToString();
                                    vt.CustomDataInternalVersion = sqlReader["CustomData"].ToString();
                                    vt.RotoDataInternalVersion = sqlReader["RotoData"].ToString();
                                    vt.AXDataInternalVersion = sqlReader["AXData"].ToString();
                                    break;
                                case "IT":
                                    vt.IT_Application_Version = sqlReader["Application_Version"].ToString();
                                    vt.IT_Alpha = sqlReader["Alpha"].ToString().Trim();
                                    vt.IT_Application_Filename = sqlReader["Application_Filename"].ToString();
                                    vt.IT_Application_FileSize = sqlReader["Application_Update_Size"].ToString();
                                    vt.IT_Application_Date = sqlReader["Application_Updated"].ToString();
                                    vt.MateTypeRulesITVersion = sqlReader["MateTypeRules"].ToString();
                                    vt.ComponentDataITVersion = sqlReader["ComponentData"].ToString();
                                    vt.FreightDataITVersion = sqlReader["FreightData"].ToString().Trim();
                                    vt.FillerDataITVersion = sqlReader["FillerData"].ToString();
                                    vt.ColorDataITVersion = sqlReader["ColorData"].ToString();
                                    vt.ReplacementLogITVersion = sqlReader["ReplacementLog"].ToString();
                                    vt.CustomDataITVersion = sqlReader["CustomData"].ToString();
                                    vt.RotoDataITVersion = sqlReader["RotoData"].ToString();
                                    vt.AXDataITVersion = sqlReader["AXData"].ToString();
                                    break;
                                case "Launcher":
                                    vt.Launcher_Version = sqlReader["Application_Version"].ToString();
                                    vt.Launcher_Filename = sqlReader["Application_Filename"].ToString();
                                    vt.Launcher_Date = sqlReader["Application_Updated"].ToString();
                                    vt.Launcher_FileSize = sqlReader["Application_Update_Size"].ToString();
                                    break;
                                case "Points":
                                    vt.Points = sqlReader["Application_Version"]?.ToString() ?? "";
                                    // "FS1.25-SF0.9" gives 1.25 and 0.9.
                                    string[] sa = (sqlReader["Application_Updated"]?.ToString() ?? "").Split('-');
                                    vt.Freestanding_Multiplier = Convert.ToDouble(sa[0].Substring(2, sa[0].Length - 2));
                                    // The second part is handled the same way: "SF0.9" gives
                                    // Substring(2, 3), which is "0.9".
                                    vt.SiteFurnishings_Multiplier = Convert.ToDouble(sa[1].Substring(2, sa[1].Length - 2));
                                    break;
                                case "Library":
                                    vt.Library_Version = sqlReader["Application_Version"].ToString();
                                    vt.Library_Filename = sqlReader["Application_Filename"].ToString();
                                    vt.Library_Date = sqlReader["Application_Updated"].ToString();
                                    vt.Library_Update_Size = sqlReader["Application_Update_Size"].ToString();
                                    break;
                                case "LibraryUpdate":
                                    vt.LibraryUpdate_Version = sqlReader["Application_Version"].ToString();
                                    vt.LibraryUpdate_Filename = sqlReader["Application_Filename"].ToString();
                                    vt.LibraryUpdate_Date = sqlReader["Application_Updated"].ToString();
                                    vt.LibraryUpdate_Update_Size = sqlReader["Application_Update_Size"].ToString();
                                    break;
                                // The path rows carry their value in Description, not in the
                                // version columns.
                                case "XML_Path_Internal":
                                    vt.Internal_XML_Path = sqlReader["Description"].ToString();
                                    break;
                                case "XML_Path_IT":
                                    vt.IT_XML_Path = sqlReader["Description"].ToString();
                                    break;
                                case "Update_Path_Internal":
                                    vt.Update_Path_Internal = sqlReader["Description"].ToString();
                                    break;
                                case "Update_Path_IT":
                                    vt.Update_Path_IT = sqlReader["Description"].ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            // The message reports the close done by the using blocks above.
            if (ShowConsoleMessages)
                Console.WriteLine("SQL Connection Closed");

            return vt;
        }

        /// <summary>
        /// The server's current date and time as text, or null when the server cannot be reached.
        /// </summary>
        public static string GetServerDate()
        {
            // The table name here is only a label for GetData's error message. Any failure
            // surfaces as successfulConnection being false, so this method never throws on a
            // failed read.
            SQLResults results = GetData("GETDATE", "SELECT GETDATE() AS [ServerDate]", new List<string> { "ServerDate" });
            if (!results.successfulConnection || results.connectionResults.Count == 0) return null;
            // The single value is the server's date converted to text by ToString, so its format
            // follows the client's current culture.
            return results.connectionResults[0][0];
        }
    }
}
