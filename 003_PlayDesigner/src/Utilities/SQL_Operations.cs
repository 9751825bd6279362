/*
 * Reads and writes the application's SQL Server tables for bug reports and their attached files,
 * application version rows, purchases with their detail, install and delivery rows, and a purchase
 * vault with its revision log. It also fetches table schemas, turns them into create-table
 * scripts, and runs scripts. The connection string is built once, when the type is first used,
 * from four values decrypted with a salt that is derived from a literal. Most read methods open a
 * fresh connection, store it in one shared static field, map each row into a data object with
 * trimmed strings, and return null after any exception. Write methods open their own local
 * connections and report failure as returned text, a false result or a console line.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesigner;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data.SqlClient;
using System.Windows.Controls;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using SQLTables;
using System.Data;
using System.Linq;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Utilities
{
    public class SQL_Operations
    {
        #region Private vars
        /// <summary>
        /// This is the salt value for deobfuscating the connection string and keys.
        /// </summary>
        ///
        private static string sbase = "SaltPartOne!SaltPartTwo!";
        /// <summary>
        /// Splitting on '!' gives three pieces, and the last one is empty because the literal ends
        /// with '!'. Only the first two pieces are used below.
        /// </summary>
        private static string[] sb1 = sbase.Split('!');
        /// <summary>
        /// Keeps every character of the first piece except its first one and puts 'k' in front, so
        /// a piece such as "Abc" becomes "kbc". The next line does the same for the second piece
        /// with 'c'. Substring(1, Length - 1) throws if a piece is empty, and any exception during
        /// type initialization makes every member of this class unusable.
        /// </summary>
        private static string sb2 = "k" + sb1[0].Substring(1, (sb1[0].Length - 1));
        private static string sb3 = "c" + sb1[1].Substring(1, (sb1[1].Length - 1));
        /// <summary>
        /// Static fields initialize in textual order, so this line must stay above the
        /// Security.Decrypt calls that read salt. If it were moved below them, salt would still be
        /// null when they run.
        /// </summary>
        private static string salt = $"{sb2}{sb3}";
        //
        // The authotication values to the SQL Database.
        private static string _SRVDC = Security.Decrypt("JdinVCDDXr8lXfYyJ0TfyUPsP+AC1cImMGgR8smhY+k=", salt);
        /// <summary>
        /// Besides feeding the connection string, the database name is formatted into many queries,
        /// both as the catalog in [db].[dbo].[table] names and in USE statements. All four
        /// decrypted values are computed once, during type initialization, so assigning Salt later
        /// changes neither them nor the connection string.
        /// </summary>
        private static string _DBDC = Security.Decrypt("FUyI+WVoKqbyfjc7bNM9PhDSUE7PEeK6jMyGiMBfdr9hbCvhikfBw19DJ23tjrR5T4IlRHWxr9eyMcawiPm3eEhwitz9+89dKEHa3zDRN0G11PIG/rPojQ8Ufqvx2Uk4", salt);
        private static string _UDC = Security.Decrypt("8KyILEaJiM+0uyydA48PJGHPOXdo7ugW5Vu3Fn19hmBgjckWyu628Y79bAPdnP//", salt);
        private static string _PDC = Security.Decrypt("6isA2Xi1Z3u2DxmxA1vzVE/GCEjjG3cuvb1v1ZR5e52IeX2czoRN2ZHtsVxPIg==", salt);
        // The connection string
        private static string _SQL_Connection_String = string.Format("Server={0}; Database={1}; UID={2}; Pwd={3};Encrypt=True;TrustServerCertificate=False; Connection Timeout=30;", _SRVDC, _DBDC, _UDC, _PDC);
        //
        // Debugging nightmare!
        // If the SQL server get stuck in a loop, the current repeatTime value - sec - will run annoyingly forever!
        // So, if things go wrong put in breakpoints at Console.Writeline and clean them up.
        private static int _repeatTime = 200;
        /// <summary>
        /// This flag and _repeatTime above affect only the revision retry in
        /// GetPurchaseByCompanyName. That code passes _repeatTime to Thread.Sleep, which reads it
        /// as milliseconds, so 200 gives a 200 ms pause. It then beeps if this flag is set, and
        /// then makes exactly one more attempt.
        /// </summary>
        private static bool _debugBeep = true;
        // SQL Connection - one instance.
        private static SqlConnection sqlConnection = new SqlConnection();
        /// <summary>
        /// Read only by GetSQLServerTime, where it decides whether the connection state is written
        /// to the console after the query.
        /// </summary>
        private static bool ShowConsoleMessages = false;
        #endregion
        #region Public vars
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Reading returns the derived salt. Assigning replaces it, but the decrypted values and
        /// the connection string were already built from the earlier salt, so an assignment has no
        /// effect on database access.
        /// </summary>
        public static string Salt
        {
            get { return salt; }
            set { salt = value; }
        }
        /// <summary>
        /// Cache of every revision row, grouped by PurchaseID. GetPurchaseByCompanyName refills it
        /// when its LoadRevisions argument is true and attaches each purchase's list from it. Other
        /// code can read or replace it through this static property.
        /// </summary>
        public static Dictionary<string, List<Revisions>> PurchaseRevisions
        {
            get { return _PurchaseRevisions; }
            set { _PurchaseRevisions = value; }
        }
        /// <summary>
        /// Starts as an empty dictionary. It is replaced as a whole, never merged, each time
        /// revisions are reloaded.
        /// </summary>
        private static Dictionary<string, List<Revisions>> _PurchaseRevisions = new Dictionary<string, List<Revisions>>();
        #endregion
        #region SQL Connect and Disconnect
        /// <summary>
        /// Reports success as a bool so each caller can skip its query when the open fails, instead
        /// of handling a SqlException itself.
        /// </summary>
        private static bool OpenSQLConnection(SqlConnection connection)
        {
            try
            {
                connection.Open();
                return true;
            }
            catch (SqlException ex)
            {
                // These are SqlException.Number values. Numbers not listed here are not logged,
                // but every SqlException still returns false. Exceptions of other types, such as
                // the one thrown when opening a connection that is already open, are not caught
                // here and reach the caller's own try block.
                switch (ex.Number)
                {
                    case 0:
                        Console.WriteLine(string.Format("Error {0} - Cannot connect to Server: {1}.", ex.Number, _SRVDC));
                        break;
                    case 1042:
                        Console.WriteLine(string.Format("Error {0} - Cannot connect to Host.", ex.Number));
                        break;
                    case 1045:
                        Console.WriteLine(string.Format("Error {0} - Invalid Username or Password.", ex.Number));
                        break;
                }
                return false;
            }
        }
        /// <summary>
        /// Closes the connection it is given and shows any SqlException text in a message box. It
        /// returns false in that case so a caller can tell that the close failed.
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
        #endregion
        #region Table Data Retrieval Functions
        /// <summary>
        /// Get the bug reports for a user, or all bug reports when the user name is empty.
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, BugReportData> GetBugReportsForUser(string tablename, string UserName)
        {
            // Keyed by BRNumber. A method that cannot open the connection still returns this empty
            // dictionary, while an exception returns null, so callers can tell "no rows or no
            // connection" apart from "query failed".
            Dictionary<string, BugReportData> retval = new Dictionary<string, BugReportData> () ;
            try
            {
                // Replaces the shared static connection field. Every reading method that uses the
                // field overwrites it the same way and disposes it in its using block, so the
                // field only ever points at the most recent connection, which is closed once that
                // block ends.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                //
                // §- The Main if where all the other functions are executed from.
                if (OpenSQLConnection(sqlConnection))
                {
                    // A table name cannot be sent as a SQL parameter, so it is formatted into the
                    // query text inside brackets, while the user name stays a parameter.
                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Username]=@Username", _DBDC, tablename);
                    if (UserName == string.Empty) queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);
                    // §aa
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // The parameter is added even when the query built above has no
                            // @Username placeholder, and SQL Server ignores an extra parameter.
                            command.Parameters.AddWithValue("@Username", (object)UserName ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        BugReportData bugReportData = new BugReportData()
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            Application = reader["Application"].ToString().Trim(),
                                            BRNumber = reader["BRNumber"].ToString().Trim(),
                                            Username = reader["Username"].ToString().Trim(),
                                            Subject = reader["Subject"].ToString().Trim(),
                                            Feedback = reader["Feedback"].ToString().Trim(),
                                            OriginalFeedback = reader["OriginalFeedback"].ToString().Trim(),
                                            Reply = reader["Reply"].ToString().Trim(),
                                            ReplyUser = reader["ReplyUser"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            FileSize = Convert.ToDouble(reader["FileSize"].ToString().Trim()),

                                        };
                                        // A date that does not parse leaves MyDate at
                                        // DateTime.MinValue, so a bad Date or DateModified column
                                        // gives a minimum date instead of an error.
                                        DateTime.TryParse(reader["Date"].ToString().Trim(), out DateTime MyDate);
                                        bugReportData.Date = MyDate;
                                        DateTime.TryParse(reader["DateModified"].ToString().Trim(), out DateTime DateModified );
                                        bugReportData.ModifiedDate = DateModified;

                                        // When several rows share a BRNumber, only the first one
                                        // read is kept and the later ones are dropped without
                                        // notice.
                                        if (!retval.ContainsKey(bugReportData.BRNumber))
                                                retval.Add(bugReportData.BRNumber, bugReportData);

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error in function GetBugReportsForUser"));
                return null;
            }
            // After the using block has disposed the connection its state is Closed, so the Open
            // branch is reached only if the open failed in an unexpected way.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
            {
                Console.WriteLine(string.Format("GetBugReportsForUser > Connection Closed"));
            }
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                Console.WriteLine(string.Format("GetBugReportsForUser > Connection Open"));
            }
            return retval;
        }
        internal static BugReportFile GetBugReportFileForBRNUmber(string tablename, string BRNumber)
        {
            // Returned unchanged, with default fields, when no row matches or the connection
            // cannot be opened. Callers therefore receive a non-null object even when no file
            // exists.
            BugReportFile retval = new BugReportFile();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                //
                // §- The Main if where all the other functions are executed from.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Looks up the attachment row whose BRNumber matches. Rows in this table are
                    // written by CreateBugReportFileRecord.
                    string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [BRNumber]=@BRNumber", _DBDC, tablename);
                    // §aa
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@BRNumber", (object)BRNumber ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The ByteArray column holds text. DecodeToBytes turns it
                                        // back into bytes, and it is the inverse of the
                                        // EncodeToString call that CreateBugReportFileRecord uses
                                        // when storing the attachment.
                                        BugReportFile brd = new BugReportFile()
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            BRNumber = reader["BRNumber"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            FileSize = Convert.ToDouble(reader["FileSize"].ToString().Trim()),
                                            ByteArray = Utilities.DecodeToBytes(reader["ByteArray"].ToString().Trim())
                                        };
                                        // Each row overwrites retval, so when several rows share a
                                        // BRNumber the last row the reader returns is the one
                                        // kept.
                                        if ( brd != null ) retval = brd;

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error in function GetBugReportsForUser"));
                return null;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
            {
                Console.WriteLine(string.Format("GetBugReportsForUser > Connection Closed"));
            }
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                Console.WriteLine(string.Format("GetBugReportsForUser > Connection Open"));
            }
            return retval;
        }
        internal static PMVersion GetPMVersions(string tableName, string usertype)
        {
            // Holds every row of the table keyed by its User column, so that one read can answer
            // the lookup at the end.
            Dictionary<string, PMVersion> retval = new Dictionary<string, PMVersion>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PMVersion pmv = new PMVersion()
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            User = reader["User"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Application_Version = reader["Application_Version"].ToString().Trim(),
                                            Alpha = reader["Alpha"].ToString().Trim(),
                                            Application_Updated = reader["Application_Updated"].ToString().Trim(),
                                            Previous_Filename = reader["Previous_Filename"].ToString().Trim(),
                                            Application_Filename = reader["Application_Filename"].ToString().Trim(),
                                            Application_Update_Size = reader["Application_Update_Size"].ToString().Trim()
                                        };
                                        // If two rows have the same User value, the first one read
                                        // wins.
                                        if (!retval.ContainsKey(pmv.User))
                                        {
                                            retval.Add(pmv.User, pmv);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPMVersions Error:\n\n{0}", e.Message));
                return null;
            }
            // Returns the row whose User column equals usertype, or null when there is none. It
            // also returns null when the connection could not be opened, because the dictionary is
            // then empty. This line is outside the try block, so a null usertype makes ContainsKey
            // throw to the caller.
            return retval.ContainsKey(usertype)?retval[usertype]:null;
        }
        internal static PurchaseVault GetPurchaseVaultEntryByPurchaseID(string PurchaseID, string tablename)
        {
            // Stays as a blank PurchaseVault when nothing matches. Only an exception makes the
            // method return null.
            PurchaseVault ppd = new PurchaseVault();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is used as given, without brackets or a database prefix,
                        // so it resolves against the connection's default database and must be a
                        // valid identifier as written.
                        string queryString = string.Format("SELECT * FROM {0} WHERE PurchaseID = @PurchaseID", tablename);
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Each row replaces ppd, so only the last matching row
                                        // survives. PurchaseID comes from the argument, not from
                                        // the row. An empty Revision, UserDeletable or
                                        // UserModifiable column makes Convert.ToInt32 throw, and
                                        // the method then returns null.
                                        ppd = new PurchaseVault()
                                        {
                                            PurchaseID = PurchaseID,
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            Status = reader["Status"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),
                                            CheckInDate = reader["CheckInDate"].ToString().Trim(),
                                            CheckIn_User = reader["CheckIn_User"].ToString().Trim(),
                                            CheckIn_Notes = reader["CheckIn_Notes"].ToString().Trim(),
                                            CheckOutDate = reader["CheckOutDate"].ToString().Trim(),
                                            CheckOut_User = reader["CheckOut_User"].ToString().Trim(),
                                            CheckOut_Notes = reader["CheckOut_Notes"].ToString().Trim(),
                                            UserDeletable = Convert.ToInt32(reader["UserDeletable"].ToString().Trim()),
                                            UserModifiable = Convert.ToInt32(reader["UserModifiable"].ToString().Trim()),
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPurchaseVaultEntryByPurchaseID Error:\n\n{0}", e.Message));
                return null;
            }
            return ppd;
        }
        internal static List<Revisions> GetRevisionsByPurchaseID(string PurchaseID, string tablename)
        {
            // Holds every revision row for one purchase, in the order the reader returns them,
            // since the query has no ORDER BY.
            List<Revisions> ppd = new List<Revisions>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Bracketing the whole name makes a dotted name such as
                        // "PurchaseVault.Revisions" one table name rather than a schema plus a
                        // table.
                        string queryString = string.Format("SELECT * FROM [{0}] WHERE [PurchaseID] = @PurchaseID", tablename);
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        Revisions rev = new Revisions()
                                        {
                                            PurchaseID = PurchaseID,
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            RevBy = reader["RevBy"].ToString().Trim(),
                                            RevDate = reader["RevDate"].ToString().Trim(),
                                            RevNotes = reader["RevNotes"].ToString().Trim(),
                                        };
                                        ppd.Add(rev);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPurchaseRevisions Error:\n\n{0}", e.Message));
                return null;
            }
            return ppd;
        }
        internal static Dictionary<string, List<Revisions>> GetPurchaseRevisions(string tablename)
        {
            // Groups every row of the revisions table by PurchaseID. GetPurchaseByCompanyName
            // stores the result in PurchaseRevisions.
            Dictionary<string, List<Revisions>> retval = new Dictionary<string, List<Revisions>>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // With tablename "PurchaseVault.Revisions" this formats to
                        // [db].[dbo].[PurchaseVault.Revisions], so the dot is part of the table
                        // name and not a schema separator.
                        string queryString = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tablename);
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        Revisions rev = new Revisions()
                                        {
                                            PurchaseID = reader["PurchaseID"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Revision = Convert.ToInt32(reader["Revision"].ToString().Trim()),
                                            RevBy = reader["RevBy"].ToString().Trim(),
                                            RevDate = reader["RevDate"].ToString().Trim(),
                                            RevNotes = reader["RevNotes"].ToString().Trim(),
                                        };
                                        // Example: rows (A, rev 1), (A, rev 2), (B, rev 1) give {
                                        // A: [1, 2], B: [1] }. The order within each list follows
                                        // the reader, not the revision number.
                                        if ( !retval.ContainsKey(rev.PurchaseID ) )
                                        {
                                            retval.Add(rev.PurchaseID, new List<Revisions>() { rev });
                                        }
                                        else retval[rev.PurchaseID].Add(rev);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPurchaseRevisions Error:\n\n{0}", e.Message));
                return null;
            }
            return retval;
        }
        internal static Purchases GetPurchasesDataFromDatabase(string PurchaseID, string tablename)
        {
            // A single object is filled in place. If the PurchaseID matches more than one row,
            // later rows overwrite the fields of earlier ones, and with no match the object keeps
            // its defaults.
            Purchases purchases = new Purchases();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // As in GetPurchaseVaultEntryByPurchaseID, the table name is inserted
                        // without brackets or a database prefix.
                        string queryString = string.Format("SELECT * FROM {0} WHERE PurchaseID = @PurchaseID", tablename);
                        // §aa
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Only these columns are copied; other Purchases fields
                                        // stay at their defaults. Every value stays a trimmed
                                        // string, with no numeric conversion, so this loop cannot
                                        // fail on a badly formatted number.
                                        purchases.PDUserName = reader["PDUserName"].ToString().Trim();
                                        purchases.CompanyName = reader["CompanyName"].ToString().Trim();
                                        purchases.CompanyAbbrev = reader["CompanyAbbrev"].ToString().Trim();
                                        purchases.ContactName = reader["ContactName"].ToString().Trim();
                                        purchases.ContactPhone = reader["ContactPhone"].ToString().Trim();
                                        purchases.ContactFax = reader["ContactFax"].ToString().Trim();
                                        purchases.ContactCell = reader["ContactCell"].ToString().Trim();
                                        purchases.ContactEmail = reader["ContactEmail"].ToString().Trim();
                                        purchases.ProjectName = reader["ProjectName"].ToString().Trim();
                                        purchases.ProjectNumber = reader["ProjectNumber"].ToString().Trim();
                                        purchases.ProjectStandard = reader["ProjectStandard"].ToString().Trim();
                                        purchases.ProjectType = reader["ProjectType"].ToString().Trim();
                                        purchases.CustomerType = reader["CustomerType"].ToString().Trim();
                                        purchases.ProjectPONum = reader["ProjectPONum"].ToString().Trim();
                                        purchases.ProjectEstShipDate = reader["ProjectEstShipDate"].ToString().Trim();
                                        purchases.ProjectNotes = reader["ProjectNotes"].ToString().Trim();
                                        purchases.KCDFilename = reader["KCDFilename"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPurchasesDataFromDatabase Error:\n\n{0}", e.Message));
                return null;
            }
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
            {
                Console.WriteLine(string.Format("SQL Connection Closed"));
            }
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
            {
                Console.WriteLine(string.Format("SQL Connection Open"));
            }
            return purchases;
        }
        internal static List<PurchasesDetail> GetPurchasesDetailDataFromDatabase(string PurchaseID, string tablename)
        {
            // One entry per matching detail row. Quantities and costs are kept as the trimmed text
            // of their columns, so any parsing is left to the caller.
            List<PurchasesDetail> PurchasesDetailList = new List<PurchasesDetail>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string queryString = string.Format("SELECT * FROM {0} WHERE PurchaseID = @PurchaseID", tablename);
                        // §aa
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        PurchasesDetail purchasesDetail = new PurchasesDetail();
                                        purchasesDetail.ID = reader["ID"].ToString().Trim();
                                        purchasesDetail.PurchaseID = reader["PurchaseID"].ToString().Trim();
                                        purchasesDetail.PartNumber = reader["PartNumber"].ToString().Trim();
                                        purchasesDetail.Description = reader["Description"].ToString().Trim();
                                        purchasesDetail.Qty = reader["Qty"].ToString().Trim();
                                        purchasesDetail.MSRP = reader["MSRP"].ToString().Trim();
                                        purchasesDetail.Discount = reader["Discount"].ToString().Trim();
                                        purchasesDetail.DistributorCost = reader["DistributorCost"].ToString().Trim();
                                        purchasesDetail.TotalCost = reader["TotalCost"].ToString().Trim();
                                        PurchasesDetailList.Add(purchasesDetail);
                                    }
                                }
                            }
                        }
                    }
                }
                // This state check is inside the try block, unlike the one in
                // GetPurchasesDataFromDatabase, but it only writes to the console either way.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    Console.WriteLine(string.Format("SQL Connection Open"));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPurchasesDetailDataFromDatabase Error:\n\n{0}", e.Message));
                return null;
            }
            return PurchasesDetailList;
        }
        /// <summary>
        /// Get the index of the list type whose type matches the supplied value.
        /// </summary>
        /// <param name="listTypes">The list types to search.</param>
        /// <param name="projectType">The type to look for.</param>
        private static int GetListTypeSelectedIndexFromValue(List<ListType> listTypes, string projectType)
        {
            // Counts the position of the current item while the loop walks the list.
            int retVal = 0;
            try
            {
                foreach (ListType ltInst in listTypes)
                {
                    // The comparison ignores case. Example: types "A", "B", "C" and projectType
                    // "b" return 1. A null Type or projectType throws, and the catch below turns
                    // that into 0.
                    if (ltInst.Type.ToUpper() == projectType.ToUpper()) return retVal;
                    retVal += 1;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetListTypeSelectedIndexFromValue Error:\n\n{0}", e.Message));
            }
            // Reached when nothing matches or after an exception. Both cases return 0, the same
            // value as a match on the first item, so callers cannot tell them apart.
            return 0;
        }
        /// <summary>
        /// Get the purchase information by the company name.
        /// </summary>
        /// <returns></returns>
        internal static List<Purchases> GetPurchaseByCompanyName(string tablename, string revTableName, string CompanyName, string projectname, string poNumber, string desired_Status, DateTime FromDate, DateTime ToDate, bool LoadRevisions)
        {
            // All rows returned by the SQL query. retVal is either this same list or, when a date
            // range is given, a filtered copy of it.
            List<Purchases> purchases = new List<Purchases>();
            // Conditions that are joined with AND into the WHERE clause.
            List<string> firstWhere = new List<string>();
            List<Purchases> retVal = new List<Purchases>();
            try
            {
                // Let's load the Revisions dictinary to do a tad less SQL calls.
                if (LoadRevisions)
                {
                    // Loads every revision row in a single query so that each purchase below can
                    // take its list from the dictionary instead of running its own query.
                    PurchaseRevisions = GetPurchaseRevisions("PurchaseVault.Revisions");
                    // A null result means GetPurchaseRevisions hit an exception, so the code
                    // waits, optionally beeps, and tries once more.
                    if (PurchaseRevisions == null)
                    {
                        System.Threading.Thread.Sleep(_repeatTime);
                        if (_debugBeep)
                        {
                            Console.Beep();
                        }
                        // If the second attempt also fails, an empty dictionary is stored so that
                        // the ContainsKey lookup further down never runs on null.
                        PurchaseRevisions = GetPurchaseRevisions("PurchaseVault.Revisions") ?? new Dictionary<string, List<Revisions>>();
                    }
                }
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                //
                // §- The Main if where all the other functions are executed from.
                if (OpenSQLConnection(sqlConnection))
                {
                    // §aa
                    using (sqlConnection)
                    {
                        // 02/22/2024 > Adding the where part here since updates to the database might force new fields at any time!
                        firstWhere.Add(string.Format("[KCDFilename] != ''"));
                        if ( CompanyName != string.Empty ) firstWhere.Add("[CompanyName] = @CompanyName");
                        // Wrapping the parameter in '%' makes this a substring match. For example,
                        // "Tower" matches a ProjectName of "North Tower B". The PO number filter
                        // below works the same way.
                        if (projectname != string.Empty) firstWhere.Add("[ProjectName] LIKE '%' + @ProjectName + '%'");
                        if (desired_Status != string.Empty) firstWhere.Add("[Status] = @Status");
                        if (poNumber != string.Empty) firstWhere.Add("[ProjectPONum] LIKE '%' + @ProjectPONum + '%'");
                        // The USE statement switches to the configured database first, so the
                        // bracketed table name needs no database prefix.
                        string queryString = string.Format("USE {0};\nSELECT * FROM [{1}]", _DBDC, tablename);
                        //
                        if (firstWhere.Count == 1)
                        {
                            // The KCDFilename condition is always added first, so this branch
                            // covers the case where no optional filter was given.
                            queryString += " WHERE "+ firstWhere[0];
                        }
                        else if(firstWhere.Count > 1)
                        {
                            // The first item opens the WHERE clause and the rest follow with AND.
                            // Example: a company filter plus a status filter gives WHERE
                            // [KCDFilename] != '' AND [CompanyName] = @CompanyName AND [Status] =
                            // @Status.
                            foreach (var item in firstWhere)
                            {
                                if ( item == firstWhere.First() ) queryString += " WHERE " + item;
                                else queryString += " AND " + item;
                            }
                        }
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // All four parameters are always supplied, even when their condition
                            // was left out of the query text, because unused parameters are
                            // ignored by the server.
                            command.Parameters.AddWithValue("@CompanyName", (object)CompanyName ?? string.Empty);
                            command.Parameters.AddWithValue("@ProjectName", (object)projectname ?? string.Empty);
                            command.Parameters.AddWithValue("@Status", (object)desired_Status ?? string.Empty);
                            command.Parameters.AddWithValue("@ProjectPONum", (object)poNumber ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        Purchases purchasesToAdd = new Purchases();
                                        purchasesToAdd.ID = reader["ID"].ToString().Trim();
                                        purchasesToAdd.PDUserName = reader["PDUserName"].ToString().Trim();
                                        // PurchaseID here is the primary key into the MainPurchase Data table in the
                                        // master SVN database for saves. If you remove or lose this ID the product will
                                        // be uncontrolled and it wiil be your responsibility to fix the retults!
                                        purchasesToAdd.PurchaseID = reader["PurchaseID"].ToString().Trim();
                                        //
                                        purchasesToAdd.Date = reader["Date"].ToString().Trim();
                                        purchasesToAdd.CompanyName = reader["CompanyName"].ToString().Trim();
                                        purchasesToAdd.ContactName = reader["ContactName"].ToString().Trim().Trim();
                                        purchasesToAdd.ContactPhone = reader["ContactPhone"].ToString().Trim();
                                        purchasesToAdd.ContactFax = reader["ContactFax"].ToString().Trim();
                                        purchasesToAdd.ContactCell = reader["ContactCell"].ToString().Trim();
                                        purchasesToAdd.ContactEmail = reader["ContactEmail"].ToString().Trim();
                                        purchasesToAdd.ProjectName = reader["ProjectName"].ToString().Trim();
                                        purchasesToAdd.ProjectNumber = reader["ProjectNumber"].ToString().Trim();
                                        purchasesToAdd.ProjectStandard = reader["ProjectStandard"].ToString().Trim();
                                        purchasesToAdd.ProjectType = reader["ProjectType"].ToString().Trim();
                                        purchasesToAdd.CustomerType = reader["CustomerType"].ToString().Trim();
                                        purchasesToAdd.ProjectContract = reader["ProjectContract"].ToString().Trim();
                                        purchasesToAdd.ProjectPONum = reader["ProjectPONum"].ToString().Trim();
                                        purchasesToAdd.ProjectEstShipDate = reader["ProjectEstShipDate"].ToString().Trim();
                                        purchasesToAdd.ProjectNotes = reader["ProjectNotes"].ToString().Trim();
                                        purchasesToAdd.Status = reader["Status"].ToString().Trim();
                                        purchasesToAdd.KCDFilename = reader["KCDFilename"].ToString().Trim();
                                        purchasesToAdd.LockTotal = Convert.ToDouble(reader["LockTotal"].ToString().Trim());
                                        purchasesToAdd.DesignTabsTotal = Convert.ToDouble(reader["DesignTabsTotal"].ToString().Trim());
                                        purchasesToAdd.PartsTotal = Convert.ToDouble(reader["PartsTotal"].ToString().Trim());
                                        purchasesToAdd.FreightEstimate = Convert.ToDouble(reader["FreightEstimate"].ToString().Trim());
                                        purchasesToAdd.PurchaseTotal = Convert.ToDouble(reader["PurchaseTotal"].ToString().Trim());
                                        //
                                        // 20240131 Add Version Control. We need to split in Vault status vs Purchases status here.
                                        if ( LoadRevisions && PurchaseRevisions.ContainsKey(purchasesToAdd.PurchaseID))
                                            purchasesToAdd.RevisionsList = PurchaseRevisions[purchasesToAdd.PurchaseID];
                                        //
                                        purchases.Add(purchasesToAdd);
                                    }
                                }
                            }
                        }
                    }
                }
                //
                retVal = purchases;
                //
                // Limited to a temporal range
                if (FromDate != default(DateTime) && ToDate != default(DateTime))
                {
                    // The range is inclusive at both ends and applies only when both dates differ
                    // from default(DateTime). If only one bound is given, no date filter is
                    // applied. The filter runs in memory over the rows already read, and it
                    // compares each purchase's DateTime property.
                    var datafilter = purchases.Where(data => data.DateTime >= FromDate).Where(data => data.DateTime <= ToDate);
                    retVal = datafilter.ToList();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetPurchaseByCompanyName Error:\n\n{0}", e.Message));
                return null;
            }
            return retVal;
        }
        internal static PurchasesInstall GetInstallDataByPurchaseID(string PurchaseID)
        {
            // Left with its defaults when no row matches. If several rows match, each one
            // overwrites it, so the last row read wins.
            PurchasesInstall purchasesInstall = new PurchasesInstall();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                //
                // §- The Main if where all the other functions are executed from.
                if (OpenSQLConnection(sqlConnection))
                {
                    // §aa
                    using (sqlConnection)
                    {
                        // The table name is fixed and the database is chosen with USE, so this
                        // method takes no table argument.
                        string queryString = string.Format("USE {0};\nSELECT * FROM [PurchasesInstall] WHERE [PurchaseID] = @PurchaseID", _DBDC);
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Unlike the other readers, these values are not trimmed,
                                        // so any padding stored in the columns reaches the caller.
                                        purchasesInstall.PurchaseID = reader["PurchaseID"].ToString();
                                        purchasesInstall.Date = reader["Date"].ToString();
                                        purchasesInstall.InstallName = reader["InstallName"].ToString();
                                        purchasesInstall.InstallAddress1 = reader["InstallAddress1"].ToString();
                                        purchasesInstall.InstallAddress2 = reader["InstallAddress2"].ToString();
                                        purchasesInstall.InstallCity = reader["InstallCity"].ToString();
                                        purchasesInstall.InstallState = reader["InstallState"].ToString();
                                        purchasesInstall.InstallZip = reader["InstallZip"].ToString();
                                        purchasesInstall.InstallCountry = reader["InstallCountry"].ToString();
                                        purchasesInstall.InstallContactName = reader["InstallContactName"].ToString();
                                        purchasesInstall.InstallContactPhone = reader["InstallContactPhone"].ToString();
                                        purchasesInstall.InstallType = reader["InstallType"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    Console.WriteLine(string.Format("SQL Connection Open"));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetInstallDataByPurchaseID Error:\n\n{0}", e.Message));
                return null;
            }
            return purchasesInstall;
        }
        internal static PurchasesDelivery GetDeliveryDataByPurchaseID(MainWindow mw,string PurchaseID)
        {
            // Filled the same way as in GetInstallDataByPurchaseID: default values when no row
            // matches, and the last row wins when several do. Values are not trimmed.
            PurchasesDelivery purchasesDelivery = new PurchasesDelivery();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                //
                // §- The Main if where all the other functions are executed from.
                if (OpenSQLConnection(sqlConnection))
                {
                    // §aa
                    using (sqlConnection)
                    {
                        // Reads from the fixed PurchasesDelivery table in the configured database,
                        // selected by the USE statement.
                        string queryString = string.Format("USE {0};\nSELECT * FROM [PurchasesDelivery] WHERE [PurchaseID] = @PurchaseID", _DBDC);
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@PurchaseID", (object)PurchaseID ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        purchasesDelivery.PurchaseID = reader["PurchaseID"].ToString();
                                        purchasesDelivery.Date = reader["Date"].ToString();
                                        purchasesDelivery.DeliveryName = reader["DeliveryName"].ToString();
                                        purchasesDelivery.DeliveryAddress1 = reader["DeliveryAddress1"].ToString();
                                        purchasesDelivery.DeliveryAddress2 = reader["DeliveryAddress2"].ToString();
                                        purchasesDelivery.DeliveryCity = reader["DeliveryCity"].ToString();
                                        purchasesDelivery.DeliveryState = reader["DeliveryState"].ToString();
                                        purchasesDelivery.DeliveryZip = reader["DeliveryZip"].ToString();
                                        purchasesDelivery.DeliveryCountry = reader["DeliveryCountry"].ToString();
                                        purchasesDelivery.DeliveryContactName = reader["DeliveryContactName"].ToString();
                                        purchasesDelivery.DeliveryContactPhone = reader["DeliveryContactPhone"].ToString();
                                        purchasesDelivery.DeliveryNotes = reader["DeliveryNotes"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    Console.WriteLine(string.Format("SQL Connection Open"));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetDeliveryDataByPurchaseID Error:\n\n{0}", e.Message));
                return null;
            }
            return purchasesDelivery;
        }
        #endregion
        #region Table Data functions
        /// <summary>
        /// Returns an empty string on success and the exception message on failure. The caller has
        /// to check the text, because nothing is thrown.
        /// </summary>
        internal static string CreateBugReportRecord(string tableName, BugReportData brd, string reply, string replyUser)
        {
            try
            {
                // This local connection hides the shared static field, so the write does not
                // replace the connection that the reading methods use.
                using (SqlConnection sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();
                    string queryString = string.Empty;
                    queryString = string.Format("INSERT INTO [dbo].[{0}] ([Application], [BRNumber], [Username], [Date], [Subject], [Feedback], [OriginalFeedback], [Reply], [ReplyUser], [Filename], [FileSize]) " +
                                                "VALUES (@Application, @BRNumber, @Username, @Date, @Subject, @Feedback, @OriginalFeedback, @Reply, @ReplyUser, @Filename, @FileSize)", tableName);
                    // §aa
                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.AddWithValue("@Application", brd.Application);
                        command.Parameters.AddWithValue("@BRNumber", brd.BRNumber);
                        command.Parameters.AddWithValue("@Username", brd.Username);
                        // The date is sent as text from DateTime.ToString, so the stored format
                        // follows the current culture. GetBugReportsForUser parses it back with
                        // DateTime.TryParse.
                        command.Parameters.AddWithValue("@Date", brd.Date.ToString());
                        command.Parameters.AddWithValue("@Subject", brd.Subject);
                        command.Parameters.AddWithValue("@Feedback", brd.Feedback);
                        command.Parameters.AddWithValue("@OriginalFeedback", brd.OriginalFeedback);
                        command.Parameters.AddWithValue("@Reply", reply);
                        command.Parameters.AddWithValue("@ReplyUser", replyUser);
                        command.Parameters.AddWithValue("@Filename", brd.Filename);
                        command.Parameters.AddWithValue("@FileSize", brd.FileSize);

                        command.ExecuteNonQuery();
                    }
                }
                // An attachment row is written only when the report has a filename and an attached
                // file object. It is written after the report row, on a separate connection, to
                // the fixed table "BugReports.Files".
                if (brd.Filename != string.Empty && brd.AttachedFile != null )
                {
                    CreateBugReportFileRecord("BugReports.Files", brd);
                }
            }
            catch (Exception e)
            {
                return (string.Format("CreateBugReportRecord Error: {0}", e.Message));
            }
            return string.Empty;
        }
        /// <summary>
        /// Writes a report's attachment as one row with the file's bytes turned into text.
        /// GetBugReportFileForBRNUmber reads that row back by BRNumber.
        /// </summary>
        internal static string CreateBugReportFileRecord(string tableName, BugReportData br)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConnection.Open();
                    string queryString = string.Empty;
                    queryString = string.Format("INSERT INTO [dbo].[{0}] ([BRNumber], [Filename], [FileSize], [ByteArray]) " +
                                                    "VALUES (@BRNumber, @Filename, @FileSize, @ByteArray)", tableName);
                    // §aa
                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.AddWithValue("@BRNumber", br.BRNumber);
                        command.Parameters.AddWithValue("@Filename", br.Filename);
                        command.Parameters.AddWithValue("@FileSize", br.FileSize);
                        // A null byte array is stored as an empty string. A null AttachedFile
                        // throws here and comes back as the error text below.
                        command.Parameters.AddWithValue("@ByteArray", br.AttachedFile.ByteArray != null ? Utilities.EncodeToString(br.AttachedFile.ByteArray) : string.Empty);
                        command.ExecuteNonQuery();
                        // Ok, we can close the connection now.
                    }
                }
            }
            catch (Exception e)
            {
                return (string.Format("CreateBugReportFileRecord Error: {0}", e.Message));
            }
            return string.Empty;
        }
        /// <summary>
        /// Adds the first vault row for a purchase when the purchase starts out checked in at
        /// revision 0. It returns an empty string whether or not the insert works, and any error
        /// appears only on the console.
        /// </summary>
        public static string CreateInitialPurchaseVaultEntry(Purchases purchasetableRow)
        {
            try
            {
                //
                // **AA
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();
                    string queryString = string.Empty;
                    string tableName = "PurchaseVault";
                    //
                    // §- Purchases
                    queryString = string.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Filename], [Revision], [Status], [Notes], [CheckInDate], [CheckIn_User], [CheckIn_Notes], [CheckOutDate], [CheckOut_User], [CheckOut_Notes], [UserDeletable], [UserModifiable]) " +
                                                "VALUES (@PurchaseID, @Filename, @Revision, @Status, @Notes, @CheckInDate, @CheckIn_User, @CheckIn_Notes, @CheckOutDate, @CheckOut_User, @CheckOut_Notes, @UserDeletable, @UserModifiable)", tableName);
                    // The vault filename comes from the purchase's KCDFilename, and the check-in
                    // user comes from its ContactName. The check-in date is today's local date in
                    // the culture's short date format, stored as text.
                    PurchaseVault purchaseData = new PurchaseVault()
                    {
                        PurchaseID = purchasetableRow.PurchaseID,
                        Filename = purchasetableRow.KCDFilename,
                        Revision = 0,
                        Status = "Checked-In",
                        Notes = string.Empty,
                        CheckInDate = DateTime.Now.Date.ToShortDateString().ToString(),
                        CheckIn_User = purchasetableRow.ContactName,
                        CheckIn_Notes = string.Empty,
                        CheckOutDate = string.Empty,
                        CheckOut_User = string.Empty,
                        CheckOut_Notes = string.Empty,
                        UserDeletable = 0,  // FALSE
                        UserModifiable = 0, // FALSE
                    };
                    // §aa
                    using (SqlCommand command = new SqlCommand(queryString, connection))
                    {
                        command.Parameters.AddWithValue("@PurchaseID", purchaseData.PurchaseID);
                        command.Parameters.AddWithValue("@Filename", purchaseData.Filename);
                        command.Parameters.AddWithValue("@Revision", purchaseData.Revision);
                        command.Parameters.AddWithValue("@Status", purchaseData.Status);
                        command.Parameters.AddWithValue("@Notes", purchaseData.Notes);
                        command.Parameters.AddWithValue("@CheckInDate", purchaseData.CheckInDate);
                        command.Parameters.AddWithValue("@CheckIn_User", purchaseData.CheckIn_User);
                        command.Parameters.AddWithValue("@CheckIn_Notes", purchaseData.CheckIn_Notes);
                        command.Parameters.AddWithValue("@CheckOutDate", purchaseData.CheckOutDate);
                        command.Parameters.AddWithValue("@CheckOut_User", purchaseData.CheckOut_User);
                        command.Parameters.AddWithValue("@CheckOut_Notes", purchaseData.CheckOut_Notes);
                        command.Parameters.AddWithValue("@UserDeletable", purchaseData.UserDeletable);
                        command.Parameters.AddWithValue("@UserModifiable", purchaseData.UserModifiable);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("CreateInitialPurchaseVaultEntry Error:\n\n{0}", e.Message));
            }
            return string.Empty;
        }
        /// <summary>
        /// Appends one row to the revision log, and GetPurchaseRevisions and
        /// GetRevisionsByPurchaseID read it back. Returns an empty string on success and the error
        /// text otherwise.
        /// </summary>
        public static string CreateRevisionLogEntry(ProjectProperties ProjPropInst, string filename)
        {
            try
            {
                //
                // **AA
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();
                    string queryString = string.Empty;
                    // The dotted name is formatted inside one pair of brackets, so it names a
                    // single table in dbo, the same table the revision readers query.
                    string tableName = "PurchaseVault.Revisions";
                    queryString = string.Format("INSERT INTO [dbo].[{0}] ([PurchaseID], [Filename], [Revision], [RevBy], [RevDate], [RevNotes]) " +
                                                "VALUES (@PurchaseID, @Filename, @Revision, @RevBy, @RevDate, @RevNotes)", tableName);
                    // §aa
                    using (SqlCommand command = new SqlCommand(queryString, connection))
                    {
                        command.Parameters.AddWithValue("@PurchaseID", ProjPropInst.PurchaseID);
                        command.Parameters.AddWithValue("@Filename", filename);
                        command.Parameters.AddWithValue("@Revision", ProjPropInst.Rev);
                        command.Parameters.AddWithValue("@RevBy", ProjPropInst.RevBy);
                        command.Parameters.AddWithValue("@RevDate", ProjPropInst.RevDate);
                        command.Parameters.AddWithValue("@RevNotes", ProjPropInst.RevNotes);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                return (string.Format("Error Message: {0}", e.Message));
            }
            return string.Empty;
        }
        /// <summary>
        /// Writes each field with its own UPDATE on its own connection, so the changes are not
        /// atomic. UpdateTableField catches its own errors, so a failed field does not stop the
        /// fields after it. Filename, Notes, UserDeletable and UserModifiable are not written here.
        /// </summary>
        public static string UpdatePurchaseVault(PurchaseVault vaultData)
        {
            try
            {
                string tablename = "PurchaseVault";
                UpdateTableField(tablename, "Status", vaultData.Status, "PurchaseID", vaultData.PurchaseID);
                // Revision is sent as text. SQL Server converts it to the column's type when it
                // runs the UPDATE.
                UpdateTableField(tablename, "Revision", vaultData.Revision.ToString(), "PurchaseID", vaultData.PurchaseID);
                UpdateTableField(tablename, "CheckInDate", vaultData.CheckInDate, "PurchaseID", vaultData.PurchaseID);
                UpdateTableField(tablename, "CheckIn_User", vaultData.CheckIn_User, "PurchaseID", vaultData.PurchaseID);
                UpdateTableField(tablename, "CheckIn_Notes", vaultData.CheckIn_Notes, "PurchaseID", vaultData.PurchaseID);
                UpdateTableField(tablename, "CheckOutDate", vaultData.CheckOutDate, "PurchaseID", vaultData.PurchaseID);
                UpdateTableField(tablename, "CheckOut_User", vaultData.CheckOut_User, "PurchaseID", vaultData.PurchaseID);
                UpdateTableField(tablename, "CheckOut_Notes", vaultData.CheckOut_Notes, "PurchaseID", vaultData.PurchaseID);
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("UpdatePurchaseVault Error:\n\n{0}", e.Message));
            }
            return string.Empty;
        }
        public static bool DeleteFeedback(string tableName, string filetableName, BugReportData brd)
        {
            // A report without a BRNumber returns false without touching the database. A null
            // BRNumber passes this test, and the deletes below then match rows whose BRNumber is
            // empty.
            if (brd.BRNumber != string.Empty)
            {
                try
                {
                    { 
                        using (SqlConnection sqlConnection = new SqlConnection(_SQL_Connection_String))
                        {
                            sqlConnection.Open();
                            // We can't combine these queryString strings because they are in their own tables.
                            // For the main bug report file.
                            string queryString = string.Format("DELETE FROM [dbo].[{0}] WHERE [BRNumber] = @BRNumber;", tableName);
                            SqlCommand command = new SqlCommand(queryString, sqlConnection);
                            command.Parameters.AddWithValue("@BRNumber", (object)brd.BRNumber ?? string.Empty);
                            command.ExecuteNonQuery();
                            // For the file tables file.
                            queryString = string.Format("DELETE FROM [dbo].[{0}] WHERE [BRNumber] = @BRNumber;", filetableName);
                            command = new SqlCommand(queryString, sqlConnection);
                            command.Parameters.AddWithValue("@BRNumber", (object)brd.BRNumber ?? string.Empty);
                            command.ExecuteNonQuery();
                        }
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Handle any exceptions that could occur during the SQL operation
                    Console.WriteLine(string.Format("DeleteFeedback Error:\n\n{0}", e.Message));
                    return false;
                }
            }
            else return false;
        }
        #endregion
        #region Table Details Functions
        /// <summary>
        /// Returns the current server time.
        /// </summary>
        /// <returns>DateTime</returns>
        public static DateTime GetSQLServerTime()
        {
            // Stays at DateTime.MinValue when the connection cannot be opened, so callers get that
            // value rather than an exception.
            DateTime currentServerTime = new DateTime();
            try
            {
                // Create a connection to the database
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // Open the connection
                if (OpenSQLConnection(sqlConnection))
                {
                    // Use the connection
                    using (sqlConnection)
                    {
                        // Query to get the server time
                        string queryString = "SELECT SYSDATETIME()";
                        // Execute the query
                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            // SYSDATETIME returns the server's local date and time as datetime2,
                            // which ExecuteScalar returns as a DateTime, so the cast matches the
                            // type.
                            currentServerTime = (DateTime)command.ExecuteScalar();
                        }
                    }
                }
                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        Console.WriteLine(string.Format("SQL Connection Closed"));
                    }
                    else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(string.Format("SQL Connection Open"));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("GetSQLServerTime Error:\n\n{0}", e.Message));
                // After an exception a fixed date parsed from a literal is returned. It is not the
                // MinValue returned when the open fails, so the two failure cases give different
                // results. DateTime.Parse reads the literal using the current culture.
                return DateTime.Parse("9/11/2001");
            }
            return currentServerTime;
        }
        /// <summary>
        /// Sets one column on every row where WhereField equals WhereValue. For example,
        /// ("PurchaseVault", "Status", "Checked-Out", "PurchaseID", "42") updates all vault rows of
        /// purchase 42. Table and column names are formatted into the text, while both values are
        /// parameters. Errors only reach the console.
        /// </summary>
        public static void UpdateTableField(string tableName, string fieldName, string fieldValue, string WhereField, string WhereValue)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();
                    // Names cannot be SQL parameters, so they are placed inside brackets in the
                    // query text. A name that itself contains ']' would break the statement.
                    string queryString = String.Format("UPDATE [dbo].[{0}] SET [{1}] = @fieldValue WHERE [{2}] = @WhereValue;",
                                                                            tableName, fieldName, WhereField);
                    SqlCommand command = new SqlCommand(queryString, connection);
                    using (command)
                    {
                        command.Parameters.AddWithValue("@fieldValue", fieldValue);
                        command.Parameters.AddWithValue("@WhereValue", (object)WhereValue ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("UpdateTableField Error:\n\n{0}", e.Message));
            }
        }
        /// <summary>
        /// Running a SQL script is useful when updates or table isn placed are necessary.
        /// </summary>
        /// <param name="SQLScriptFullPath"></param>
        internal static void RunSQLScript(string SQLScriptFullPath)
        {
            // The outer try exists only so that its finally block can log the connection state on
            // every exit, including when the inner catch returns.
            try
            {
                try
                {
                    // Create a connection to the database
                    sqlConnection = new SqlConnection(_SQL_Connection_String);
                    // Open the connection
                    if (OpenSQLConnection(sqlConnection))
                    {
                        // Use the connection
                        using (sqlConnection)
                        {
                            // Read SQL script content from the file
                            string sqlScriptContent = File.ReadAllText(SQLScriptFullPath);

                            // Split the script into individual commands using the GO keyword as a delimiter
                            IEnumerable<string> sqlCommands = Regex.Split(sqlScriptContent, @"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

                            // Execute each SQL command separately
                            foreach (string commandText in sqlCommands)
                            {
                                // Skips the blank pieces that the split leaves around each GO
                                // line, such as the text after the last one.
                                if (commandText.Trim() != "")
                                {
                                    SqlCommand command = new SqlCommand(commandText, sqlConnection);
                                    command.ExecuteNonQuery();
                                }
                            }
                            // Reached only after every batch has run. A failing batch throws a
                            // SqlException, which stops the remaining batches, and earlier batches
                            // stay applied.
                            MessageBox.Show(string.Format("The Database updated successfully."));
                        }
                    }
                }
                catch (SqlException e)
                {
                    // Only SqlException is caught. File errors from ReadAllText, such as a missing
                    // script, pass through to the caller after the finally block logs the state.
                    MessageBox.Show(string.Format("Error running SQL Script.\n{0}", e.Message), "SQL Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            finally
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                {
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                }
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    Console.WriteLine(string.Format("SQL Connection Open"));
                }
            }
        }
        public static DataTable GetTableSchema(string tableName)
        {
            // This first connection only decides, by opening, whether the lookup is attempted. The
            // schema itself is read through the separate connection opened below.
            SqlConnection sqlConnection = new SqlConnection(_SQL_Connection_String);
            //
            // §- The Main if where all the other functions are executed from.
            if (OpenSQLConnection(sqlConnection))
            {
                try
                {
                    // Validate input
                    if (string.IsNullOrEmpty(tableName))
                        throw new ArgumentException("Table name cannot be null or empty.", nameof(tableName));
                    // As the connection is closed within the table here we need to stuff the schema into a new datatable - then pass that back.
                    DataTable retVal = new DataTable();
                    // Open a connection
                    try
                        {
                        using (SqlConnection sqlconnection = new SqlConnection(_SQL_Connection_String))
                        {
                            sqlconnection.Open();
                            // Get the table schema for the specified table
                            retVal = sqlconnection.GetSchema("Columns", new[] { null, null, tableName, null });
                        }
                    }
                    catch (SqlException ex)
                    {
                        // Handle SQL errors
                        Console.WriteLine("SQL Error: " + ex.Message);
                        // Each inner handler logs and rethrows. The bare catch below then logs
                        // again and lets the method fall through to return null, so callers never
                        // see these exceptions.
                        throw; // rethrow the exception to be caught by the caller
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Handle invalid operation errors (e.g., connection issues)
                        Console.WriteLine("Invalid Operation: " + ex.Message);
                        throw; // rethrow the exception to be caught by the caller
                    }
                    catch (Exception ex)
                    {
                        // Handle other unexpected errors
                        Console.WriteLine("Error: " + ex.Message);
                        throw; // rethrow the exception to be caught by the caller
                    }
                    return retVal;
                }
                catch
                {
                    Console.WriteLine(string.Format("Error in function GetTableSchema"));
                }
            }
            // Reached when the connection cannot be opened, when the table name is null or empty,
            // or after any error.
            return null;
        }
        public static DataTable GetTableList()
        {
            // Unlike GetTableSchema, this method returns this empty table rather than null when
            // the open or the lookup fails.
            DataTable retVal = new DataTable();
            SqlConnection sqlConnection = new SqlConnection(_SQL_Connection_String);
            //
            // §- The Main if where all the other functions are executed from.
            if (OpenSQLConnection(sqlConnection))
            {
                try
                {
                    try
                    {
                        using (SqlConnection sqlconnection = new SqlConnection(_SQL_Connection_String))
                        {
                            sqlconnection.Open();
                            // The "Tables" collection lists every table and view the connection
                            // can see, one row each, with no filter.
                            retVal = sqlconnection.GetSchema("Tables");
                        }
                    }
                    catch (SqlException ex)
                    {
                        // Handle SQL errors
                        Console.WriteLine("SQL Error: " + ex.Message);
                        throw; // rethrow the exception to be caught by the caller
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Handle invalid operation errors (e.g., connection issues)
                        Console.WriteLine("Invalid Operation: " + ex.Message);
                        throw; // rethrow the exception to be caught by the caller
                    }
                    catch (Exception ex)
                    {
                        // Handle other unexpected errors
                        Console.WriteLine("Error: " + ex.Message);
                        throw; // rethrow the exception to be caught by the caller
                    }
                }
                catch
                {
                    Console.WriteLine(string.Format("Error in function GetTableList"));
                }
            }
            return retVal;
        }
        /// <summary>
        /// Gets the create table scipt that will create a table with the 
        /// same schema of the source column or table in the referenced SQL database.
        /// </summary>
        /// <param name="schemaTable"></param>
        /// <param name="newTableName"></param>
        /// <returns></returns>
        public static string GenerateCreateTableScript(DataTable schemaTable, string newTableName)
        {
            // Expects rows shaped like the "Columns" schema from GetTableSchema. Every column
            // becomes one bracketed line, and the script always ends with a clustered primary key
            // on a column named ID, so the schema must contain an ID column.
            string createTableScript = "CREATE TABLE [dbo].[" + newTableName + "](\n";

            foreach (DataRow row in schemaTable.Rows)
            {
                // Extract schema information from the table
                string columnName = row["COLUMN_NAME"].ToString();
                string dataType = row["DATA_TYPE"].ToString();
                // Only the exact text "YES" counts as nullable. Any other value produces NOT NULL.
                bool isNullable = row["IS_NULLABLE"].ToString() == "YES";

                // Build the column definition
                string columnDefinition = "\t[" + columnName + "] [" + dataType + "]";

                switch (dataType)
                {
                    case "nvarchar":
                    case "varchar":
                    case "char":
                        string characterMaximumLength = row["CHARACTER_MAXIMUM_LENGTH"].ToString();
                        // A maximum length of -1 marks a max-size column. Example: nvarchar with
                        // -1 gives [nvarchar](max), and varchar with 50 gives [varchar](50).
                        columnDefinition += "(" + (characterMaximumLength == "-1" ? "max" : characterMaximumLength) + ")";
                        break;
                    case "decimal":
                        string numericPrecision = row["NUMERIC_PRECISION"].ToString();
                        string numericScale = row["NUMERIC_SCALE"].ToString();
                        // Example: precision 18 and scale 2 give [decimal](18, 2).
                        columnDefinition += "(" + numericPrecision + ", " + numericScale + ")";
                        break;
                    case "time":
                        string dateTimePrecision = row["DATETIME_PRECISION"].ToString();
                        // The time precision is added only when the schema supplies one. Otherwise
                        // the type is written without a size.
                        if (!string.IsNullOrEmpty(dateTimePrecision))
                        {
                            columnDefinition += "(" + dateTimePrecision + ")";
                        }
                        break;
                    case "datetime":
                        break;
                    case "smalldatetime":
                        break;
                    // Every other type, including the datetime cases above, is written with no
                    // size suffix.
                    default:
                        break;
                }

                // Add nullability constraint
                columnDefinition += " " + (isNullable ? "NULL" : "NOT NULL") + ",\n";

                createTableScript += columnDefinition;
            }

            // Each column line ends with ",\n", and TrimEnd stops at the final newline, so the
            // last column keeps its comma. That comma is what separates it from the CONSTRAINT
            // clause added next.
            createTableScript = createTableScript.TrimEnd(',', ' ');

            // Add the closing part of the script
            createTableScript += "CONSTRAINT [PK_" + newTableName + "] PRIMARY KEY CLUSTERED\n";
            createTableScript += "(\n";
            createTableScript += "\t[ID] ASC\n";
            createTableScript += ")WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON, OPTIMIZE_FOR_SEQUENTIAL_KEY = OFF) ON [PRIMARY]\n";
            createTableScript += ") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]\n";
            // The trailing GO line means the script is meant for RunSQLScript, which splits it off
            // before execution.
            createTableScript += "GO\n\n";

            return createTableScript;
        }
        /// <summary>
        /// Runs the whole script as one command on a local connection. Failures are only written to
        /// the console, and nothing is returned to show whether the table was created.
        /// </summary>
        public static void CreateTable(string createTableScript)
        {
            SqlConnection sqlConnection = new SqlConnection(_SQL_Connection_String);
            //
            // §- The Main if where all the other functions are executed from.
            if (OpenSQLConnection(sqlConnection))
            {
                try
                {
                    using (sqlConnection)
                    {
                        // Execute the SQL script to create the table
                        using (SqlCommand command = new SqlCommand(createTableScript, sqlConnection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch
                {
                    Console.WriteLine(string.Format("Error in function CreateTable"));
                }
            }
        }
        #endregion
    }
}
