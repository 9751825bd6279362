/*
 * Static helpers that read and write application and user records in a SQL Server database. A
 * single connection string is built once when the type initializes, from values decrypted with a
 * salt that is assembled from a split string. Each read method puts a new SqlConnection into the
 * shared static field, opens it through OpenSQLConnection, runs one query and disposes the
 * connection with a using block. The two user lookups match a machine by six hardware fields and,
 * when that is ambiguous, pick the record whose HDD_Name equals the C volume name.
 * UpdatePlayDesignerAppData writes version and file values to fixed rows 1 to 5 of a table the
 * caller names, on its own connection.
 */
using Ionic.Zip;
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Windows;
using static Security.Crypto;

namespace LibraryManager.Utilities
{
    public class SQL
    {
        private UserType PlayDesignerUser = new UserType();
        /// <summary>
        /// Splitting on '!' gives three parts, the last one empty because the string ends with '!';
        /// only the first two are used.
        /// </summary>
        private static string sbase = "SaltPartOne!SaltPartTwo!";
        private static string[] sb1 = sbase.Split('!');
        /// <summary>
        /// Adding a char to a string gives a string, so this keeps the first part but swaps its
        /// first character for 'k'; the next line does the same to the second part with 'c'.
        /// </summary>
        private static string sb2 = 'k' + sb1[0].Substring(1, sb1[0].Length - 1);
        private static string sb3 = 'c' + sb1[1].Substring(1, sb1[1].Length - 1);
        /// <summary>
        /// The salt is the two edited parts joined in order; changing either part changes every
        /// value decrypted below.
        /// </summary>
        private static string _salt = sb2 + sb3;
        /// <summary>
        /// Static field initializers run in declaration order, so _salt already holds its value
        /// when these Decrypt calls read it through the salt property; declaring them above the
        /// salt fields would pass null.
        /// </summary>
        private static string _SRVDC = Decrypt("TtQz1esASYzQgPFveENqkA==", salt);
        private static string _DBDC = Decrypt("ljf/tpSpVIgn8QEOb13FLw==", salt);
        private static string _UDC = Decrypt("wVwWawoI4DWY2fSscL4vAw==", salt);
        private static string _PDC = Decrypt("R1DxrJAldnk=", salt);
        /// <summary>
        /// Built once when the type initializes, so assigning a new value to salt later does not
        /// change this string. Encrypt=True with TrustServerCertificate=False makes SqlClient
        /// require an encrypted connection and validate the server certificate.
        /// </summary>
        private static string _SQL_Connection_String = $"Server={_SRVDC}; Database={_DBDC}; UID={_UDC}; Pwd={_PDC};Encrypt=True;TrustServerCertificate=False;";

        /// <summary>
        /// Shared by the read methods: each one replaces it with a fresh connection and disposes
        /// it, so a later state check looks at the current call's connection.
        /// </summary>
        private static SqlConnection sqlConnection = new SqlConnection();

        /// <summary>
        /// Gates the connection-state printout in GetDWGLibraryZipFilename and the hardware-based
        /// GetPlayDesignerUserData; GetCPUScoreForCPUName prints its state whatever this is set to.
        /// </summary>
        private static bool ShowConsoleMessages = false;

        public static int Pricing_TimeStamp = 0;

        #region Library files

        /// <summary>
        /// One static dictionary shared by all callers; the property below returns the same
        /// instance, so callers can add and remove entries even though there is no setter.
        /// </summary>
        private static Dictionary<string, UserType> _PlayDesignerUsers = new Dictionary<string, UserType>();

        /// <summary>
        /// Setting this only affects later reads of salt, not the connection string that was
        /// already built.
        /// </summary>
        public static string salt { get => _salt; set => _salt = value; }

        public static Dictionary<string, UserType> PlayDesignerUsers { get => _PlayDesignerUsers; }

        // Handling SQL connection
        private static bool OpenSQLConnection(SqlConnection connection)
        {
            // Returns false only for a SqlException; any other exception thrown by Open reaches
            // the caller, which then never enters its query block.
            try
            {
                connection.Open();
                return true;
            }
            catch (SqlException ex)
            {
                // Only these three error numbers are written to the console; any other
                // SqlException number still returns false, but prints nothing.
                switch (ex.Number)
                {
                    case 0: // Cannot connect to server
                        Console.WriteLine($"Error {ex.Number} - Cannot connect to Server: {_SRVDC}.");
                        break;
                    case 1042: // Cannot connect to Host
                        Console.WriteLine($"Error {ex.Number} - Cannot connect to Host.");
                        break;
                    case 1045: // Invalid username and/or password
                        Console.WriteLine($"Error {ex.Number} - Invalid Username or Password.");
                        break;
                }
                return false;
            }

        }

        /// <summary>
        /// Writes a line to the console before closing; a SqlException raised while closing is
        /// shown in a message box and turned into false.
        /// </summary>
        private static bool CloseSQLConnection(SqlConnection connection)
        {
            try
            {
                Console.WriteLine("SQL Connection Closing");

                connection.Close();
                return true;
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Picks the value of the [User] column from dwglib, without regard to case, so "2d" and
        /// "2D" give the same key. The default "2D3D" and an empty string share one key. Any other
        /// value leaves user empty, and the query then looks for rows whose [User] is empty.
        /// </summary>
        public static string GetDWGLibraryZipFilename(string dwglib = "2D3D")
        {
            string ret = string.Empty;

            string user = string.Empty;
            string myquery = string.Empty;

            string ProcName = "PlayDesignerApplication";

            switch (dwglib.ToUpper())
            {
                case "2D3D":
                case "":
                    user = "DWGLibraryFilename";
                    break;
                case "2D":
                    user = "DWG2DLibraryFilename";
                    break;
                case "3D":
                    user = "DWG3DLibraryFilename";
                    break;
            }

            // Replaces the shared connection; if it fails to open, nothing is queried and the
            // empty string is returned.
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                // Disposing at the end of the block also closes the connection, so after a
                // successful query the state check below reports Closed.
                using (sqlConnection)
                {
                    // The table and key are fixed strings chosen by the switch above, so dwglib
                    // itself never reaches the SQL text.
                    myquery = $@"SELECT * FROM [dbo].[{ProcName}] WHERE [User] = '{user}'";

                    using (SqlCommand mycommand = new SqlCommand(myquery, sqlConnection))
                    {
                        using (SqlDataReader reader = mycommand.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                // Every row overwrites ret, so with several matching rows the last
                                // one read wins; with none, ret stays empty.
                                while (reader.Read())
                                {
                                    ret = reader["Previous_Filename"].ToString().Trim();
                                }
                            }
                        }
                    }
                }
            }

            if (ShowConsoleMessages)
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine($"SQL Connection Closed");
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine($"SQL Connection Open");

            return ret;
        }

        /// <summary>
        /// Resolves a user from an in-memory dictionary rather than the database. A unique hardware
        /// match is returned as it is, without touching mw.TrueUserType. Otherwise the first match
        /// whose HDD_Name fits the C volume is returned and copied into mw.TrueUserType. If no
        /// match qualifies, the method returns null.
        /// </summary>
        public static PlayDesignerUserExt GetPlayDesignerUserData(PlayDesignerUserExt hardwareinfo, Dictionary<string, PlayDesignerUserExt> PlayDesignerUsers, MainWindow mw)
        {
            PlayDesignerUserExt ret;

            // All six hardware fields must match exactly, case included. OrderBy is a stable sort,
            // so ties on HardwareID keep the dictionary's enumeration order.
            var match = PlayDesignerUsers
                            .Where(user => user.Value.HardwareID == hardwareinfo.HardwareID &&
                                            user.Value.HDD_Serial == hardwareinfo.HDD_Serial &&
                                            user.Value.HDD_Name == hardwareinfo.HDD_Name &&
                                            user.Value.BIOS_SM == hardwareinfo.BIOS_SM &&
                                            user.Value.BIOS_Caption == hardwareinfo.BIOS_Caption &&
                                            user.Value.BIOS_Maker == hardwareinfo.BIOS_Maker
                                    )
                                    .OrderBy(user => user.Value.HardwareID)
                                    .Select(user => user.Value);

            // Count() runs the query, and First() runs it again. Zero matches also take the else
            // branch, where the loop has nothing to check and ret ends up null.
            if (match.Count() == 1)
            {
                ret = match.First();
            }
            else
            {
                List<PlayDesignerUserExt> myusers = match.ToList();

                foreach (var user in myusers)
                {
                    // A stored HDD_Name of "HDD", in any case, is never accepted as a tie-breaker.
                    // Otherwise the name must equal the C volume name, ignoring case.
                    if (user.HDD_Name.ToUpper() != "HDD" && user.HDD_Name.ToUpper() == Security.Hardware.getVolumeName("C").ToUpper())
                    {
                        mw.TrueUserType = user.TrueUserType;
                        ret = user;
                        return ret;
                    }
                }
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Queries the database for rows matching the six hardware fields, drops rows that fail the
        /// Cypher check, and fills one object per accepted row. One accepted row returns directly.
        /// With several, the C volume name breaks the tie. Null is returned when the connection
        /// fails, when no row is accepted, or when no row wins the tie-break.
        /// </summary>
        public static PlayDesignerUser GetPlayDesignerUserData(PlayDesignerUser hardwareinfo, MainWindow mw)
        {
            List<PlayDesignerUser> ret = new List<PlayDesignerUser>();

            PlayDesignerUser user = new PlayDesignerUser();

            string myquery = string.Empty;

            string mytable = "PlayDesignerUsers";

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    // Every hardware value goes in as a parameter, so its text is never pasted
                    // into the SQL.
                    myquery = $"SELECT * FROM [dbo].[{mytable}] " +
                                                 "WHERE [HardwareID] = @HardwareID " +
                                                 "AND [HDD_Serial] = @HDD_Serial " +
                                                 "AND [HDD_Name] = @HDD_Name " +
                                                 "AND [BIOS_SM] = @BIOS_SM " +
                                                 "AND [BIOS_Caption] = @BIOS_Caption " +
                                                 "AND [BIOS_Maker] = @BIOS_Maker";


                    using (SqlCommand mycommand = new SqlCommand(myquery, sqlConnection))
                    {
                        // Null properties are sent as empty strings, so a missing field only
                        // matches rows whose column is an empty string, never a NULL column.
                        mycommand.Parameters.AddWithValue("@HardwareID", hardwareinfo.HardwareID ?? string.Empty);
                        mycommand.Parameters.AddWithValue("@HDD_Serial", hardwareinfo.HDD_Serial ?? string.Empty);
                        mycommand.Parameters.AddWithValue("@HDD_Name", hardwareinfo.HDD_Name ?? string.Empty);
                        mycommand.Parameters.AddWithValue("@BIOS_SM", hardwareinfo.BIOS_SM ?? string.Empty);
                        mycommand.Parameters.AddWithValue("@BIOS_Caption", hardwareinfo.BIOS_Caption ?? string.Empty);
                        mycommand.Parameters.AddWithValue("@BIOS_Maker", hardwareinfo.BIOS_Maker ?? string.Empty);

                        using (SqlDataReader reader = mycommand.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // A new object for each row, so the objects stored in ret are
                                    // never shared.
                                    user = new PlayDesignerUser();
                                    user.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                    user.Company_Name = reader["Company_Name"].ToString().Trim();
                                    user.Company_Abbrev = reader["Company_Abbrev"].ToString().Trim();
                                    user.SerialNumber = reader["SerialNumber"].ToString().Trim();
                                    user.User_Name = reader["User_Name"].ToString().Trim();
                                    user.Cypher = reader["Cypher"].ToString().Trim();

                                    // A row counts only if its Cypher, decrypted with the fixed
                                    // key "Developer", equals its own User_Name; rows that fail
                                    // skip the rest of the loop and are never added to ret.
                                    var dc = Decrypt(user.Cypher, "Developer");

                                    if (dc != user.User_Name) continue;

                                    user.Department = reader["Department"].ToString().Trim();

                                    user.HardwareID = reader["HardwareID"].ToString().Trim();

                                    // These checks compare against null, but for a database NULL
                                    // the indexer returns DBNull.Value, whose ToString gives an
                                    // empty string, so such fields end up empty.
                                    if (reader["CPU_ID"] != null) user.CPU_ID = reader["CPU_ID"].ToString().Trim();
                                    if (reader["CPU_Name"] != null) user.CPU_Name = reader["CPU_Name"].ToString().Trim();
                                    if (reader["CPU_Family"] != null) user.CPU_Family = reader["CPU_Family"].ToString().Trim();
                                    if (reader["CPU_Cores"] != null) user.CPU_Cores = reader["CPU_Cores"].ToString().Trim();
                                    if (reader["CPU_Score"] != null) user.CPU_Score = reader["CPU_Score"].ToString().Trim();
                                    if (reader["HDD_Serial"] != null) user.HDD_Serial = reader["HDD_Serial"].ToString().Trim();
                                    if (reader["HDD_Name"] != null) user.HDD_Name = reader["HDD_Name"].ToString().Trim();
                                    if (reader["HDD_Space"] != null) user.HDD_Space = reader["HDD_Space"].ToString().Trim();
                                    if (reader["HDD_ID"] != null) user.HDD_ID = reader["HDD_ID"].ToString().Trim();
                                    if (reader["BIOS_SM"] != null) user.BIOS_SM = reader["BIOS_SM"].ToString().Trim();
                                    if (reader["BIOS_Serial"] != null) user.BIOS_Serial = reader["BIOS_Serial"].ToString().Trim();
                                    if (reader["BIOS_Caption"] != null) user.BIOS_Caption = reader["BIOS_Caption"].ToString().Trim();
                                    if (reader["BIOS_Maker"] != null) user.BIOS_Maker = reader["BIOS_Maker"].ToString().Trim();
                                    if (reader["BIOS_ID"] != null) user.BIOS_ID = reader["BIOS_ID"].ToString().Trim();
                                    if (reader["SystemMemory"] != null) user.SystemMemory = reader["SystemMemory"].ToString().Trim();

                                    user.UserClass = reader["UserClass"].ToString().Trim();

                                    // Starts every user as "Rep"; the branch below replaces this
                                    // from the row's UserType column.
                                    user.UserType = "Rep";
                                    user.TrueUserType = reader["UserType"] != null ? reader["UserType"].ToString().Trim() : "Rep";

                                    mw.TrueUserType = user.TrueUserType;
                                    // && binds tighter than ||, so a "DEVELOPER" user always
                                    // enters this branch, while an "ADMINISTRATOR" user enters it
                                    // only when the configured override is not empty. Anyone else
                                    // gets their own stored type as UserType.
                                    if (user.TrueUserType.ToUpper() == "DEVELOPER" || user.TrueUserType.ToUpper() == "ADMINISTRATOR" && mw.PlayDesignerConfigSettings.UserTypeOverride != string.Empty)
                                    {
                                        // A non-empty override on the window is copied into the
                                        // config settings before it is used.
                                        if (mw.UserTypeOverride != string.Empty) 
                                        { 
                                            mw.PlayDesignerConfigSettings.UserTypeOverride = mw.UserTypeOverride; 
                                        }                                        
                                        user.UserType = mw.PlayDesignerConfigSettings.UserTypeOverride;

                                        // The branch ends with UserType set to "Developer" only
                                        // for a developer whose window user name is "DevUser1";
                                        // every other user in the branch gets "Administrator".
                                        if (user.TrueUserType.ToUpper() == "DEVELOPER" && mw.UserInformation.User_Name == "DevUser1")
                                            user.UserType = "Developer";
                                        else
                                            user.UserType = "Administrator";
                                    }
                                    else
                                        user.UserType = user.TrueUserType;

                                    if (reader["RegNumber"] != null) user.RegNumber = reader["RegNumber"].ToString().Trim();

                                    if (reader["Version"] != null) user.Version = reader["Version"].ToString().Trim();

                                    if (reader["TimeStamp"] != null) user.TimeStamp = reader["TimeStamp"].ToString().Trim();

                                    if (reader["ActivityTimeStamp"] != null) user.ActivityTimeStamp = reader["ActivityTimeStamp"].ToString().Trim();


                                    // Only this column is compared with DBNull.Value, so a NULL
                                    // PriceAdjustment becomes "1" instead of an empty string.
                                    if (reader["PriceAdjustment"] != DBNull.Value) user.PriceAdjustment = reader["PriceAdjustment"].ToString().Trim();
                                    else user.PriceAdjustment = "1";

                                    if (reader["Pricing"] != null) user.Pricing = reader["Pricing"].ToString().Trim();
                                    else user.Pricing = "0";

                                    if (reader["Active"] != null) user.Active = reader["Active"].ToString().Trim();
                                    else user.Active = "0";

                                    if (reader["AX"] != null) user.AX = reader["AX"].ToString().Trim();
                                    else user.AX = "0";

                                    // Only rows that passed the Cypher check get here, so
                                    // ret.Count counts accepted rows only.
                                    ret.Add(user);
                                }
                            }
                        }
                    }
                }

                // Exactly one accepted row returns user, the object built last in the loop.
                if (ret.Count == 1)
                {
                    return user;
                }
                else
                {
                    // With zero or several accepted rows, the first row whose HDD_Name fits the C
                    // volume wins, using the same rule as the dictionary overload. That row's
                    // TrueUserType is also written to mw.
                    foreach(var myret in ret)
                    {
                        if(myret.HDD_Name.ToUpper() != "HDD" && myret.HDD_Name.ToUpper() == Security.Hardware.getVolumeName("C").ToUpper())
                        {
                            mw.TrueUserType = myret.TrueUserType;
                            return myret;
                        }
                    }
                }
            }

            if (ShowConsoleMessages)
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine($"SQL Connection Closed");
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine($"SQL Connection Open");

            // Reached when the connection failed, when no row was accepted, or when no accepted
            // row matched the volume name.
            return null; // Unable to return a single user based on HardwareID
        }

        /// <summary>
        /// Returns "Unknown" when the connection fails or no benchmark row matches; otherwise it
        /// returns the score of the last matching row read.
        /// </summary>
        internal static string GetCPUScoreForCPUName(string CPU_Name)
        {
            string ret = "Unknown";

            string myquery = string.Empty;

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    // The three-part table name fixes the database, whatever Database the
                    // connection string names. The parameter sits between '%' wildcards, so any
                    // benchmark name containing CPU_Name matches. For example, an empty CPU_Name
                    // matches every row.
                    myquery = "SELECT [CPU_Name],[CPU_Score] FROM [Quavivan].[dbo].[CPUBenchmarks] where[CPU_Name] LIKE '%' + @CPU_Name + '%'";

                    using (SqlCommand mycommand = new SqlCommand(myquery, sqlConnection))
                    {
                        mycommand.Parameters.AddWithValue("@CPU_Name", CPU_Name ?? string.Empty);

                        using (SqlDataReader reader = mycommand.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // Each row overwrites ret, and the query has no ORDER BY, so
                                    // the server's row order decides which score is returned when
                                    // several rows match.
                                    ret = reader["CPU_Score"].ToString().Trim();
                                }
                            }
                        }
                    }
                }
            }
            // Unlike the other read methods, this printout does not depend on ShowConsoleMessages.
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine($"SQL Connection Closed");
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine($"SQL Connection Open");

            return ret;
        }

        /// <summary>
        /// Writes version, date, file name and size values to fixed rows of tableName: ID 1 for
        /// Rep, 2 for Internal, 3 for IT, 4 for the launcher, and 5 for points and multipliers. It
        /// returns an empty string on success, and the exception message, prefixed with "Error
        /// Message: ", on any failure.
        /// </summary>
        public static string UpdatePlayDesignerAppData(VersionType playdesignerAppData, string tableName)
        {
            bool doupdate = true;

            // Doubling ']' keeps the name inside its bracketed identifier. A null tableName stays
            // null, and the interpolated SQL then contains "[dbo].[]".
            tableName = tableName?.Replace("]", "]]");

            // Each tuple pairs a statement with the text sent as @value, so every value reaches
            // the server as a string, whatever type the property has.
            List<(string Sql, string Value)> RepSqlCommands = new List<(string Sql, string Value)>
            {
                ($"UPDATE [dbo].[{tableName}] SET [Application_Version] = @value WHERE [ID] = '1';", $"{playdesignerAppData.Rep_Application_Version}"),
                ($"UPDATE [dbo].[{tableName}] SET [Alpha] = @value WHERE [ID] = '1';", $"{playdesignerAppData.Application_Alpha}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Updated] = @value WHERE [ID] = '1';", $"{playdesignerAppData.Rep_Application_Date}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Filename] = @value WHERE [ID] = '1';", $"{playdesignerAppData.Rep_Application_Filename}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Update_Size] = @value WHERE [ID] = '1';", $"{playdesignerAppData.Rep_Application_FileSize}"),

                ($"UPDATE [dbo].[{tableName}] SET [ComponentData] = @value WHERE [ID] = '1';", $"{playdesignerAppData.ComponentDataVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [FillerData] = @value WHERE [ID] = '1';", $"{playdesignerAppData.FillerDataVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [ColorData] = @value WHERE [ID] = '1';", $"{playdesignerAppData.ColorDataVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [MateTypeRules] = @value WHERE [ID] = '1';", $"{playdesignerAppData.MateTypeRulesVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [ReplacementLog] = @value WHERE [ID] = '1';", $"{playdesignerAppData.ReplacementLogVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [RevisionNotes] = @value WHERE [ID] = '1';", $"{playdesignerAppData.RevisionNotesVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [RotoData] = @value WHERE [ID] = '1';", $"{playdesignerAppData.RotoDataVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [AXData] = @value WHERE [ID] = '1';", $"{playdesignerAppData.AXDataVersion}")

            };

            // The Internal and IT rows take the same RevisionNotesVersion as the Rep row, not a
            // value of their own.
            List<(string Sql, string Value)> InternalSqlCommands = new List<(string Sql, string Value)>
            {
                ($"UPDATE [dbo].[{tableName}] SET [Application_Version] = @value WHERE [ID] = '2';", $"{playdesignerAppData.Internal_Application_Version}"),
                ($"UPDATE [dbo].[{tableName}] SET [Alpha] = @value WHERE [ID] = '2';", $"{playdesignerAppData.Internal_Alpha}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Updated] = @value WHERE [ID] = '2';", $"{playdesignerAppData.Internal_Application_Date}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Filename] = @value WHERE [ID] = '2';", $"{playdesignerAppData.Internal_Application_Filename}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Update_Size] = @value WHERE [ID] = '2';", $"{playdesignerAppData.Internal_Application_FileSize}"),
 
                ($"UPDATE [dbo].[{tableName}] SET [ComponentData] = @value WHERE [ID] = '2';", $"{playdesignerAppData.ComponentDataInternalVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [FillerData] = @value WHERE [ID] = '2';", $"{playdesignerAppData.FillerDataInternalVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [ColorData] = @value WHERE [ID] = '2';", $"{playdesignerAppData.ColorDataInternalVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [MateTypeRules] = @value WHERE [ID] = '2';", $"{playdesignerAppData.MateTypeRulesInternalVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [ReplacementLog] = @value WHERE [ID] = '2';", $"{playdesignerAppData.ReplacementLogInternalVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [RevisionNotes] = @value WHERE [ID] = '2';", $"{playdesignerAppData.RevisionNotesVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [RotoData] = @value WHERE [ID] = '2';", $"{playdesignerAppData.RotoDataInternalVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [AXData] = @value WHERE [ID] = '2';", $"{playdesignerAppData.AXDataInternalVersion}")

            };

            // Only the IT row also sets FreightData and CustomData.
            List<(string Sql, string Value)> ITSqlCommands = new List<(string Sql, string Value)>
            {
                ($"UPDATE [dbo].[{tableName}] SET [Application_Version] = @value WHERE [ID] = '3';", $"{playdesignerAppData.IT_Application_Version}"),
                ($"UPDATE [dbo].[{tableName}] SET [Alpha] = @value WHERE [ID] = '3';", $"{playdesignerAppData.IT_Alpha}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Updated] = @value WHERE [ID] = '3';", $"{playdesignerAppData.IT_Application_Date}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Filename] = @value WHERE [ID] = '3';", $"{playdesignerAppData.IT_Application_Filename}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Update_Size] = @value WHERE [ID] = '3';", $"{playdesignerAppData.IT_Application_FileSize}"),

                ($"UPDATE [dbo].[{tableName}] SET [ComponentData] = @value WHERE [ID] = '3';", $"{playdesignerAppData.ComponentDataITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [FreightData] = @value WHERE [ID] = '3';", $"{playdesignerAppData.FreightDataITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [FillerData] = @value WHERE [ID] = '3';", $"{playdesignerAppData.FillerDataITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [ColorData] = @value WHERE [ID] = '3';", $"{playdesignerAppData.ColorDataITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [MateTypeRules] = @value WHERE [ID] = '3';", $"{playdesignerAppData.MateTypeRulesITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [ReplacementLog] = @value WHERE [ID] = '3';", $"{playdesignerAppData.ReplacementLogITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [RevisionNotes] = @value WHERE [ID] = '3';", $"{playdesignerAppData.RevisionNotesVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [CustomData] = @value WHERE [ID] = '3';", $"{playdesignerAppData.CustomDataITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [RotoData] = @value WHERE [ID] = '3';", $"{playdesignerAppData.RotoDataITVersion}"),
                ($"UPDATE [dbo].[{tableName}] SET [AXData] = @value WHERE [ID] = '3';", $"{playdesignerAppData.AXDataITVersion}")

            };

            // The launcher row has no Alpha column update and none of the data-version columns.
            List<(string Sql, string Value)> LauncherSqlCommands = new List<(string Sql, string Value)>
            {
                ($"UPDATE [dbo].[{tableName}] SET [Application_Version] = @value WHERE [ID] = '4';", $"{playdesignerAppData.Launcher_Version}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Updated] = @value WHERE [ID] = '4';", $"{playdesignerAppData.Launcher_Date}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Filename] = @value WHERE [ID] = '4';", $"{playdesignerAppData.Launcher_Filename}"),
                ($"UPDATE [dbo].[{tableName}] SET [Application_Update_Size] = @value WHERE [ID] = '4';", $"{playdesignerAppData.Launcher_FileSize}")

            };

            (string Sql, string Value) PointsSqlCommands = ($"UPDATE [dbo].[{tableName}] SET [Application_Version] = @value WHERE [ID] = '5';", $"{playdesignerAppData.Points}");

            // ToString follows the current culture, so under a comma decimal separator the "."
            // test fails and no padding is added.
            string fs = playdesignerAppData.Freestanding_Multiplier.ToString();
            // Adds one '0' when the text is not five characters long and has a dot. For example,
            // 0.85 becomes "0.850" and 1.5 becomes "1.50", while 1 has no dot and stays "1".
            if (fs.Length != 5 && fs.Contains(".")) fs = $"{fs}0";
            string sf = playdesignerAppData.SiteFurnishings_Multiplier.ToString();
            if (sf.Length != 5 && sf.Contains(".")) sf = $"{sf}0";

            // For example, multipliers of 0.85 and 1.5 produce "FS0.850-SF1.50", which is written
            // to row 5's Application_Updated column.
            string multipliers = $"FS{fs}-SF{sf}";

            (string Sql, string Value) MultipliersSqlCommand = ($"UPDATE [dbo].[{tableName}] SET [Application_Updated] = @value WHERE [ID] = '5';", multipliers);

            if (doupdate)
            {
                try
                {
                    // One connection serves every statement, and the using block closes it even
                    // when a statement throws.
                    using (SqlConnection con = new SqlConnection(_SQL_Connection_String))
                    {
                            
                        con.Open();

                        // Statements run one at a time with no transaction, so an exception part
                        // way through leaves the rows already updated as they are.
                        foreach (var sql in RepSqlCommands)
                        {
                            using (SqlCommand command = new SqlCommand(sql.Sql, con))
                            {
                                command.Parameters.AddWithValue("@value", sql.Value);
                                command.ExecuteNonQuery();
                            }
                        }
                        foreach (var sql in InternalSqlCommands)
                        {
                            using (SqlCommand command = new SqlCommand(sql.Sql, con))
                            {
                                command.Parameters.AddWithValue("@value", sql.Value);
                                command.ExecuteNonQuery();
                            }
                        }
                        foreach (var sql in ITSqlCommands)
                        {
                            using (SqlCommand command = new SqlCommand(sql.Sql, con))
                            {
                                command.Parameters.AddWithValue("@value", sql.Value);
                                command.ExecuteNonQuery();
                            }
                        }
                        foreach (var sql in LauncherSqlCommands)
                        {
                            using (SqlCommand command = new SqlCommand(sql.Sql, con))
                            {
                                command.Parameters.AddWithValue("@value", sql.Value);
                                command.ExecuteNonQuery();
                            }
                        }

                        // Row 5 gets two updates on different columns: points go to
                        // Application_Version and the multiplier string goes to
                        // Application_Updated.
                        using (SqlCommand command = new SqlCommand(PointsSqlCommands.Sql, con))
                        {
                            command.Parameters.AddWithValue("@value", PointsSqlCommands.Value);
                            command.ExecuteNonQuery();
                        }
                        using (SqlCommand command = new SqlCommand(MultipliersSqlCommand.Sql, con))
                        {
                            command.Parameters.AddWithValue("@value", MultipliersSqlCommand.Value);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are returned as text rather than thrown, so callers must check for a
                    // non-empty result.
                    return $"Error Message: {e.Message}";
                }
            }
            // An empty string means every statement ran; it does not show how many rows each
            // UPDATE changed.
            return string.Empty;
        }

        #endregion

    }
}
