/*
 * Runs read-only queries against a SQL Server database and turns each result set into the
 * application's own objects: log entries, agreement text, pricing overrides, list types, approval
 * data, version data, file records and announcements. Every public query follows the same pattern.
 * It puts a new connection from the shared connection string into the static sqlConnection field,
 * opens it through OpenSQLConnection, reads each row with a SqlDataReader, and lets the using
 * block close it. Because that field is shared and replaced on every call, its state is only
 * meaningful right after the call that set it. A failed open yields an empty collection, null or
 * false, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using System.IO;
using System.Windows;
using System.Data.SqlClient;
using System.Windows.Controls;
using System.Windows.Threading;
using PlayDesigner.Data_Structures;
using GraphicsHelper;
using PlayDesignerData;
using System.Windows.Media;
using System.Speech.Recognition;
using System.Linq;
using SQLTables;
using Microsoft.Win32;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        /// <summary>
        /// Static wrapper over the shared salt value; KCDToDWGActive passes it to Security.Decrypt,
        /// so it must be set before that method runs.
        /// </summary>
        public static string Salt
        {
            get { return salt; }
            set { salt = value; }
        }
        public string ErrorMessage { get; set; } // Last Error Message

        /// <summary>
        /// Read-only accessor that hands out the shared dictionary itself, not a copy, so entries a
        /// caller adds or removes are seen by every other caller.
        /// </summary>
        public static Dictionary<string, UserType> PlayDesignerUsers
        {
            get
            {
                return _PlayDesignerUsers;
            }
        }

        /// <summary>
        /// Opens the given connection and reports success as a bool instead of throwing, so each
        /// query method can branch on one if. Only SqlException is caught here; any other exception
        /// type from Open still reaches the caller.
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
                // Only the three listed error numbers print a console message; any other
                // SqlException number falls through the switch silently, but the method still
                // returns false.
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
                // Callers treat false as "skip the query" and return their empty or null result,
                // so a connection failure never reaches the user as an exception from this path.
                return false;
            }
        }
        /// <summary>
        /// Closes a connection and shows the SQL error in a message box instead of throwing; it
        /// returns false in that case so the caller can tell the close did not happen.
        /// </summary>
        private static bool CloseSQLConnection(SqlConnection connection)
        {
            try
            {
                Console.WriteLine("SQL Connection Closing");
                connection.Close();
                return true;
            }
            catch (SqlException sqlEx)
            {
                MessageBox.Show(sqlEx.Message);
                return false;
            }
        }

        /// <summary>
        /// Static wrapper over the shared table-name value.
        /// </summary>
        public static string FGD_TableName
        {
            get { return _FGD_TableName; }
            set { _FGD_TableName = value; }
        }

        /// <summary>
        /// KCD To DWG Functions
        /// </summary>
        #region KCD To DWG Logging Functions

        /// <summary>
        /// Gets the list of recently loaded/updated KCD files that
        /// will need DWG Drawings generated for for a customer
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="RepAbbrev"></param>
        /// <returns></returns>
        public static Dictionary<string, List<KCDDWGLog>> GetKCDToDWGLogEntries(string tableName, string RepAbbrev)
        {
            // Rows are grouped by company abbreviation: each key maps to the list of log entries
            // for that company, in reader order.
            Dictionary<string, List<KCDDWGLog>> outList = new Dictionary<string, List<KCDDWGLog>>();

            // Replaces the shared static connection; any earlier connection held by this field is
            // no longer reachable through it.
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                // Disposing here closes the connection once all rows are read, so the state checks
                // that follow in similar methods report Closed.
                using (sqlConnection)
                {
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);
                    // An empty RepAbbrev selects every row; any other value, including null,
                    // switches to the filtered query with a parameter, so the abbreviation is
                    // never pasted into the SQL text.
                    if (RepAbbrev != string.Empty) queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [CompanyAbbrev] = @CompanyAbbrev", tableName);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        // A null RepAbbrev reaches this line because null differs from
                        // string.Empty; it is sent as an empty string, so the query then matches
                        // only rows whose CompanyAbbrev is blank.
                        if (RepAbbrev != string.Empty) command.Parameters.AddWithValue("@CompanyAbbrev", RepAbbrev ?? string.Empty);

                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    KCDDWGLog temp = new KCDDWGLog();

                                    // A DBNull column is not null, so it becomes an empty string
                                    // here. TryParse then fails and leaves 0, which the next step
                                    // maps to -1. A stored ID of 0 is also reported as -1.
                                    string idStr = sqlReader["ID"] != null ? sqlReader["ID"].ToString().Trim() : "-1";
                                    int id;
                                    int.TryParse(idStr, out id);
                                    temp.ID = id != 0 ? id : -1;

                                    // The remaining columns follow the same rule: the trimmed text
                                    // of the value, or empty when the column holds DBNull, because
                                    // DBNull.ToString() returns an empty string.
                                    string date = sqlReader["Date"] != null ? sqlReader["Date"].ToString().Trim() : string.Empty;
                                    temp.Date = date;

                                    string userName = sqlReader["UserName"] != null ? sqlReader["UserName"].ToString().Trim() : string.Empty;
                                    temp.UserName = userName;

                                    string compAbbrev = sqlReader["CompanyAbbrev"] != null ? sqlReader["CompanyAbbrev"].ToString().Trim() : string.Empty;
                                    temp.CompanyAbbrev = compAbbrev;

                                    string fileName = sqlReader["FileName"] != null ? sqlReader["FileName"].ToString().Trim() : string.Empty;
                                    temp.FileName = fileName;

                                    string sourceDir = sqlReader["SourceDirectory"] != null ? sqlReader["SourceDirectory"].ToString().Trim() : string.Empty;
                                    temp.SourceDirectory = sourceDir;

                                    string fileSize = sqlReader["FileSize"] != null ? sqlReader["FileSize"].ToString().Trim() : string.Empty;
                                    temp.FileSize = fileSize;

                                    // First entry for a company creates its list; later rows for
                                    // the same abbreviation append to it. Rows with a blank
                                    // CompanyAbbrev are grouped under the empty-string key.
                                    if (!outList.ContainsKey(temp.CompanyAbbrev))
                                    {
                                        outList.Add(temp.CompanyAbbrev, new List<KCDDWGLog>() { temp });
                                    }
                                    else
                                    {
                                        outList[temp.CompanyAbbrev].Add(temp);
                                    }

                                }
                            }
                        }
                    }
                }
            }

            // When the connection cannot be opened the dictionary comes back empty, not null, so
            // callers can iterate without a null check.
            return outList;
        }
        #endregion
        #region Quavivan Legal Functions

        /// <summary>
        /// Gets the list of strings that make up the
        /// legal agreement for installing PlayDesigner
        /// </summary>
        /// <returns></returns>
        public static List<string> Get_PD_EULA()
        {
            // Each database row becomes one string in the list, in the order the reader returns
            // rows.
            List<string> eulaList = new List<string>();
            string tableName = "PlayDesigner_EULA";

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    // A DBNull Text column becomes an empty string, so the row
                                    // still adds an entry and its line breaks still apply.
                                    string text = sqlReader["Text"]?.ToString() ?? "";
                                    int linebreaks = 0;
                                    // Convert.ToInt32 throws on an empty or non-numeric LineBreaks
                                    // value; the empty catch keeps the count at 0, so such a row
                                    // adds its text with no breaks.
                                    try
                                    {
                                        linebreaks = Convert.ToInt32(sqlReader["LineBreaks"]?.ToString() ?? "");
                                    }
                                    catch
                                    {

                                    }
                                    // Appends LineBreaks newlines after the text. For example,
                                    // Text "Terms" with LineBreaks 2 gives "Terms" followed by two
                                    // Environment.NewLine sequences. Zero or negative counts add
                                    // nothing.
                                    if (linebreaks > 0)
                                    {
                                        for (int i = 0; i < linebreaks; i++)
                                        {
                                            text += Environment.NewLine;
                                        }
                                    }
                                    eulaList.Add(text);
                                }
                            }
                        }
                    }
                }


            }
            // After the using block disposes the connection this normally reports Closed; it also
            // reports Closed when the open failed, since the connection was never opened.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed", string.Empty);
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open", string.Empty);
            }
            return eulaList;

        }

        /// <summary>
        /// Gets the list of Pricing Overrides that have been logged in the database
        /// </summary>
        /// <returns></returns>
        public static List<PricingOverride> GetPricingOverrideLog()
        {
            // Returns every logged override in ID order; an unreachable database yields an empty
            // list.
            List<PricingOverride> list = new List<PricingOverride>();
            string tableName = "PlayDesignerOverrideLog";

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    // ORDER BY [ID] fixes the row order, so the list is in the table's ID order.
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}] ORDER BY [ID]", tableName);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    PricingOverride item = new PricingOverride();
                                    // Each text field is trimmed and copied only when the column
                                    // value is not null; DBNull columns become empty strings.
                                    if (sqlReader["ID"] != null) item.ID = sqlReader["ID"].ToString().Trim();
                                    if (sqlReader["TimeStamp"] != null) item.TimeStamp = sqlReader["TimeStamp"].ToString().Trim();
                                    if (sqlReader["ProjectName"] != null) item.ProjectName = sqlReader["ProjectName"].ToString().Trim();
                                    if (sqlReader["HardwareID"] != null) item.HardwareID = sqlReader["HardwareID"].ToString().Trim();
                                    if (sqlReader["KCDFilename"] != null) item.KCDFilename = sqlReader["KCDFilename"].ToString().Trim();
                                    if (sqlReader["DesignTab"] != null) item.DesignTab = sqlReader["DesignTab"].ToString().Trim();
                                    if (sqlReader["Description"] != null) item.Description = sqlReader["Description"].ToString().Trim();
                                    if (sqlReader["Override"] != null) item.Override = Convert.ToDouble(sqlReader["Override"].ToString().Trim());
                                    // CostPercent and CostCode are set only when their trimmed
                                    // text is non-empty; otherwise the item keeps whatever default
                                    // PricingOverride gives those properties.
                                    if (sqlReader["CostPercent"] != null)
                                        if (sqlReader["CostPercent"].ToString().Trim() != string.Empty)
                                            item.CostPercent = Convert.ToDouble(sqlReader["CostPercent"].ToString().Trim());
                                    if (sqlReader["CostCode"] != null)
                                        if (sqlReader["CostCode"].ToString().Trim() != string.Empty)
                                            item.CostCode = sqlReader["CostCode"].ToString().Trim();
                                    list.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed", string.Empty);
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open", string.Empty);
            }
            return list;

        }

        #endregion

        #region Ancillary Data Functions


        /// <summary>
        /// Converts the string to an alignment value.
        /// </summary>
        /// <param name="alignment"></param>
        /// <returns></returns>
        private static HorizontalAlignment GetHorizAlignFromString(string alignment)
        {
            // Matching is exact and case-sensitive: "left" or "CENTER" fall to the default.
            switch (alignment)
            {
                case "Left":
                    return HorizontalAlignment.Left;
                case "Center":
                    return HorizontalAlignment.Center;
                case "Right":
                    return HorizontalAlignment.Right;
                // Any unrecognised or empty value, including a blank justification in the approval
                // data, is treated as Left.
                default:
                    return HorizontalAlignment.Left;
            }

        }
        /// <summary>
        /// Retrieves the list of Type objects that are present in
        /// the SQL table. These object hold all the information about the Type
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static List<ListType> GetListTypeFromDatabase(string tableName)
        {
            // Returns only rows marked active, or null when the connection cannot be opened;
            // callers must handle null here, unlike the dictionary-returning methods.
            List<ListType> typeList = new List<ListType>();

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    // Table name is inserted into the SQL text directly, so it must be a plain
                    // name that can sit inside the square brackets.
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active] = '1'", tableName);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    ListType item = new ListType();
                                    // ID is read without a null check, and Active and the two user
                                    // flags are converted with Convert.ToInt32. A DBNull in those
                                    // columns becomes an empty string and makes the conversion
                                    // throw.
                                    item.ID = sqlReader["ID"].ToString().Trim();
                                    item.Type = sqlReader["Type"] != null ? sqlReader["Type"].ToString().Trim() : string.Empty;
                                    item.Active = sqlReader["Active"] != null ? Convert.ToInt32(sqlReader["Active"].ToString().Trim()) : 0;
                                    item.UserDeletable = sqlReader["UserDeletable"] != null ? Convert.ToInt32(sqlReader["UserDeletable"].ToString().Trim()) : 0;
                                    item.UserModifiable = sqlReader["UserModifiable"] != null ? Convert.ToInt32(sqlReader["UserModifiable"].ToString().Trim()) : 0;
                                    typeList.Add(item);
                                }
                                // Returning from inside the using blocks disposes the reader,
                                // command and connection first. Because of this early return, the
                                // console-message block below runs only when the open failed.
                                return typeList;
                            }
                        }
                    }
                }
            }

            // Reached only after a failed open, so this block normally reports Closed.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed", string.Empty);
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open", string.Empty);
            }
            // Null signals that nothing could be read, which is distinct from an empty list
            // returned when the table has no active rows.
            return null;
        }
        /// <summary>
        /// Same mapping as GetListTypeFromDatabase, but without the Active filter, so inactive rows
        /// are included with Active set to 0.
        /// </summary>
        public static List<ListType> GetAllListTypesFromDatabase(string tableName)
        {
            // The name "SurfacingDepthLF" is redirected to the "SurfacingDepth" table, so both
            // names return the same rows.
            if (tableName == "SurfacingDepthLF")
                tableName = "SurfacingDepth";
            List<ListType> typeList = new List<ListType>();

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    ListType item = new ListType();
                                    item.ID = sqlReader["ID"].ToString().Trim();
                                    item.Type = sqlReader["Type"] != null ? sqlReader["Type"].ToString().Trim() : string.Empty;
                                    item.Active = sqlReader["Active"] != null ? Convert.ToInt32(sqlReader["Active"].ToString().Trim()) : 0;
                                    item.UserDeletable = sqlReader["UserDeletable"] != null ? Convert.ToInt32(sqlReader["UserDeletable"].ToString().Trim()) : 0;
                                    item.UserModifiable = sqlReader["UserModifiable"] != null ? Convert.ToInt32(sqlReader["UserModifiable"].ToString().Trim()) : 0;
                                    typeList.Add(item);
                                }
                                // Early return disposes the connection before the list is handed
                                // back; null below means the open failed.
                                return typeList;
                            }
                        }
                    }
                }
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed", string.Empty);
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open", string.Empty);
            }
            return null;
        }

        /// <summary>
        /// Pulls all the Engineering Approval Data from the SQL table and creates
        /// Dictionary Entries for all approvals.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, EngApprovalData> GetEngApprovalData()
        {
            // Result is keyed by DesignNum. Each value carries two CustomData entries built from
            // paired fields in the row.
            Dictionary<string, EngApprovalData> approvalData = new Dictionary<string, EngApprovalData>();
            string tableName = "EngineeringApprovalData";

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}] ORDER BY [ID]", tableName);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    EngApprovalData tempData = new EngApprovalData();
                                    // These columns are read without trimming checks for DBNull; a
                                    // DBNull value simply becomes an empty string.
                                    tempData.ID = sqlReader["ID"].ToString();
                                    tempData.ProjectName = sqlReader["ProjectName"].ToString().Trim();
                                    tempData.Distributor = sqlReader["Distributor"].ToString().Trim();
                                    tempData.Date = sqlReader["Date"].ToString().Trim();
                                    tempData.PanelSides = sqlReader["PanelSides"].ToString().Trim();
                                    tempData.Filename = sqlReader["Filename"].ToString().Trim();
                                    tempData.DesignNum = sqlReader["DesignNum"].ToString().Trim();
                                    tempData.ApprovalNum = sqlReader["ApprovalNum"].ToString().Trim();
                                    tempData.EngNotes = sqlReader["EngNotes"].ToString().Trim();
                                    // Texts
                                    string textData = sqlReader["TextData"].ToString().Trim();
                                    // Each of the seven paired columns holds two entries separated
                                    // by '|', and each entry starts with a three-character prefix
                                    // that is dropped. For example, "abcFirst|abcSecond" gives
                                    // "First" and "Second". A column must contain at least one '|'
                                    // and each part at least three characters, or indexing or
                                    // Substring throws. Any parts after the second are ignored.
                                    string[] texts = textData.Split('|');
                                    string text1 = texts[0];
                                    string text2 = texts[1];
                                    string customText1 = text1.Substring(3, text1.Length - 3);
                                    string customText2 = text2.Substring(3, text2.Length - 3);
                                    // Graphics
                                    string graphData = sqlReader["GraphicsData"].ToString().Trim();
                                    string[] graphs = graphData.Split('|');
                                    string graphic1 = graphs[0];
                                    string graphic2 = graphs[1];
                                    string gText1 = graphic1.Substring(3, graphic1.Length - 3);
                                    string gText2 = graphic2.Substring(3, graphic2.Length - 3);
                                    // Justification
                                    string justData = sqlReader["Justification"].ToString().Trim();
                                    string[] justs = justData.Split('|');
                                    string just1 = justs[0];
                                    string just2 = justs[1];
                                    // The stripped justification text goes through
                                    // GetHorizAlignFromString, so a value other than Left, Center
                                    // or Right becomes Left.
                                    HorizontalAlignment customJustification1 = GetHorizAlignFromString(just1.Substring(3, just1.Length - 3));
                                    HorizontalAlignment customJustification2 = GetHorizAlignFromString(just2.Substring(3, just2.Length - 3));
                                    // Font Sizes
                                    string fontSize = sqlReader["FontSize"].ToString().Trim();
                                    string[] fonts = fontSize.Split('|');
                                    string fontSize1 = fonts[0];
                                    string fontSize2 = fonts[1];
                                    double customFontSize1 = Convert.ToDouble(fontSize1.Substring(3, fontSize1.Length - 3));
                                    double customFontSize2 = Convert.ToDouble(fontSize2.Substring(3, fontSize2.Length - 3));
                                    // Font Families
                                    string fontFamily = sqlReader["FontFamily"].ToString().Trim();
                                    string[] families = fontFamily.Split('|');
                                    string fontFam1 = families[0];
                                    string fontFam2 = families[1];
                                    string customFF1 = fontFam1.Substring(3, fontFam1.Length - 3);
                                    string customFF2 = fontFam2.Substring(3, fontFam2.Length - 3);
                                    // Template
                                    string templateData = sqlReader["Template"].ToString().Trim();
                                    string[] templates = templateData.Split('|');
                                    string templ1 = templates[0];
                                    string templ2 = templates[1];
                                    string customTemplate1 = templ1.Substring(3, templ1.Length - 3);
                                    string customTemplate2 = templ2.Substring(3, templ2.Length - 3);
                                    // Notes
                                    string notesData = sqlReader["Notes"].ToString().Trim();
                                    string[] notes = notesData.Split('|');
                                    string notes1 = notes[0];
                                    string notes2 = notes[1];
                                    string customNotes1 = notes1.Substring(3, notes1.Length - 3);
                                    string customNotes2 = notes2.Substring(3, notes2.Length - 3);

                                    // Index 0 of the list always comes from the first part of each
                                    // column and index 1 from the second, so the two entries stay
                                    // aligned across all seven columns.
                                    List<CustomData> custData = new List<CustomData>();

                                    CustomData cust1 = new CustomData()
                                    {
                                        CustomText = customText1,
                                        CustomGraphicFilename = gText1,
                                        Justification = customJustification1,
                                        FontSize = customFontSize1,
                                        FontFamily = customFF1,
                                        Template = customTemplate1,
                                        Notes = customNotes1,
                                    };
                                    custData.Add(cust1);

                                    CustomData cust2 = new CustomData()
                                    {
                                        CustomText = customText2,
                                        CustomGraphicFilename = gText2,
                                        Justification = customJustification2,
                                        FontSize = customFontSize2,
                                        FontFamily = customFF2,
                                        Template = customTemplate2,
                                        Notes = customNotes2,
                                    };
                                    custData.Add(cust2);

                                    tempData.CustomDataList = custData;
                                    // Dictionary.Add throws on a repeated key, so DesignNum must
                                    // be unique across the table; a duplicate stops the read with
                                    // an exception out of this method.
                                    approvalData.Add(tempData.DesignNum, tempData);
                                }
                            }
                        }
                    }
                }


            }
            // Normally reports Closed, since the using block has already disposed the connection.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed", string.Empty);
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open", string.Empty);
            }
            // An unreachable database returns an empty dictionary, not null.
            return approvalData;
        }

        #endregion

        /// <summary>
        /// Returns if the setting in the SQL database that tells us if the
        /// machine running this is running SiteSafe KCD 3.0 or KCD > DWG application.
        /// </summary>
        /// <returns></returns>
        public static bool KCDToDWGActive()
        {
            // Returns true only when the stored Application_Filename for the fixed user value is
            // exactly "KCD>DWG" after trimming; a missing row or a failed connection gives false.
            string option = string.Empty;
            // Table name is produced by Security.Decrypt with the static Salt, so Salt has to be
            // assigned before this method is called.
            string tableName = Security.Decrypt("PLKHQ+0hOgvaV3nuNRlooqfm90wn5/xC9+Huma6z+Zg=", Salt);
            string user = "PCRepair";

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    // Both values are formatted straight into the SQL text; they come from
                    // constants and the decrypted name here, not from a caller.
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] = '{1}'", tableName, user);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                // When several rows match, each overwrites option, so the last row
                                // the reader returns decides the result.
                                while (sqlReader.Read())
                                {
                                    option = sqlReader["Application_Filename"].ToString().Trim();
                                }
                            }
                        }
                    }
                }
            }
            return (option == "KCD>DWG");
        }


        /// <summary>
        /// Reads a table in which the User column names a role or setting and fills the matching
        /// group of properties on a single VersionType. A failed connection returns null instead of
        /// an empty object.
        /// </summary>
        public static VersionType GetPlayDesignerApplicationData(string tableName)
        {
            VersionType vt = new VersionType();
            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    // The whole table is read, and each row is routed by its User value, so row
                    // order matters only when two rows share a User value; the later one wins.
                    string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                    using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = command.ExecuteReader())
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    // User is trimmed before matching, but the case labels still
                                    // need an exact, case-sensitive match.
                                    string user = sqlReader["User"].ToString().Trim();
                                    switch (user)
                                    {
                                        // Rep values are trimmed, while most values in the
                                        // Internal, IT, Launcher and Library groups are stored
                                        // exactly as read, including any surrounding spaces.
                                        case "Rep":
                                            vt.Application_Version = sqlReader["Application_Version"].ToString().Trim();
                                            // The Rep version fills both the general and the
                                            // Rep-specific version property, so both always hold
                                            // the same value.
                                            vt.Rep_Application_Version = vt.Application_Version;
                                            vt.Application_Alpha = sqlReader["Alpha"].ToString().Trim();
                                            vt.Rep_Application_Filename = sqlReader["Application_Filename"].ToString().Trim();
                                            vt.Rep_Application_FileSize = sqlReader["Application_Update_Size"].ToString().Trim();
                                            string appDate = sqlReader["Application_Updated"].ToString().Trim();
                                            vt.Rep_Application_Date = appDate;
                                            // The same update date is stored under both the Rep
                                            // and the general date property.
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
                                        // Internal and IT rows fill parallel sets of properties
                                        // with the same column-to-field mapping as Rep, each with
                                        // its own suffix.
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
                                        // Launcher, Library and LibraryUpdate rows use only the
                                        // four common application columns.
                                        case "Launcher":
                                            vt.Launcher_Version = sqlReader["Application_Version"].ToString();
                                            vt.Launcher_Filename = sqlReader["Application_Filename"].ToString();
                                            vt.Launcher_Date = sqlReader["Application_Updated"].ToString();
                                            vt.Launcher_FileSize = sqlReader["Application_Update_Size"].ToString();
                                            break;
                                        // The Points row stores its version text and packs two
                                        // multipliers into Application_Updated.
                                        case "Points":
                                            vt.Points = sqlReader["Application_Version"]?.ToString() ?? "";
                                            string[] sa = (sqlReader["Application_Updated"]?.ToString() ?? "").Split('-');
                                            vt.Freestanding_Multiplier = Convert.ToDouble(sa[0].Substring(2, sa[0].Length - 2));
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
                                        // The four path rows carry their value in the Description
                                        // column, not in the application columns.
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
                                        // Rows with any other User value are ignored.
                                        default:
                                            break;
                                    }
                                }
                            }


                        }
                    }
                }

            }
            else return null;
            // Normally reports Closed, since the using block has already disposed the connection.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed", string.Empty);
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open", string.Empty);
            }
            return vt;
        }

        /// <summary>
        /// Returns a Dictionary of FileInfo properties. The dictionary key 
        /// represents the label keys for use inside the app. The Filename property 
        /// of the FileInfo instance should be used to pull in the filenames.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static Dictionary<string, BasicFileInfo> GetPlayDesignerBinaries(string tableName)
        {
            // Despite the summary, the dictionary is keyed by each row's Filename.
            Dictionary<string, BasicFileInfo> outputD = new Dictionary<string, BasicFileInfo>();

            // Any exception while connecting or reading, including a failed numeric conversion, is
            // caught below and turns the whole result into null.
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader sqlReader = command.ExecuteReader())
                            {
                                if (sqlReader != null)
                                {
                                    while (sqlReader.Read())
                                    {
                                        // FileSize must parse as an int, and Active is true only
                                        // when the trimmed text is exactly "1"; "true" or "2" give
                                        // false.
                                        BasicFileInfo tempInfo = new BasicFileInfo()
                                        {
                                            ID = sqlReader["ID"].ToString().Trim(),
                                            Filename = sqlReader["Filename"].ToString().Trim(),
                                            FileSize = Convert.ToInt32(sqlReader["FileSize"].ToString().Trim()),
                                            Active = (sqlReader["Active"].ToString().Trim() == "1" ? true : false),
                                        };
                                        // When filenames repeat, the first row read is kept and
                                        // later duplicates are skipped.
                                        if (!outputD.ContainsKey(tempInfo.Filename))
                                            outputD.Add(tempInfo.Filename, tempInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex)
            {
                // Prints the exception message; the partly filled dictionary is discarded in
                // favour of null.
                Console.WriteLine(string.Format("GetPlayDesignerBinaries Error:\n\n{0}", ex.Message));
                return null;
            }

            // These state messages print on every successful call, whether or not
            // ShowConsoleMessages is set.
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine("GetPlayDesignerBinaries > Connection Closed", string.Empty);
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine("GetPlayDesignerBinaries > Connection Open", string.Empty);

            return outputD;
        }

        /// <summary>
        /// Gets the PlayDesigner Announcements from the SQL Database.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static Dictionary<string, PD_Announcement> Get_PD_Announcements(string tableName)
        {
            // Announcements are keyed by their ID text. Any exception while reading returns null,
            // and a failed open returns an empty dictionary.
            Dictionary<string, PD_Announcement> output = new Dictionary<string, PD_Announcement>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string queryString = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                        using (SqlCommand command = new SqlCommand(queryString, sqlConnection))
                        {
                            using (SqlDataReader sqlReader = command.ExecuteReader())
                            {
                                if (sqlReader != null)
                                {
                                    while (sqlReader.Read())
                                    {
                                        // SortOrder and FontSize must be integers; a non-numeric
                                        // value throws, which the catch below turns into a null
                                        // result.
                                        PD_Announcement temp = new PD_Announcement();
                                        temp.ID = sqlReader["ID"].ToString().Trim();
                                        temp.SortOrder = Convert.ToInt32(sqlReader["SortOrder"].ToString().Trim());
                                        temp.Date = sqlReader["Date"].ToString().Trim();
                                        temp.Header = sqlReader["Header"].ToString().Trim();
                                        temp.Type = sqlReader["Type"].ToString().Trim();
                                        temp.Users = sqlReader["Users"].ToString().Trim();
                                        temp.FontSize = Convert.ToInt32(sqlReader["FontSize"].ToString().Trim());
                                        // Font weight, colour and family are produced by
                                        // conversion helpers from the stored strings, so the row's
                                        // text must be in the forms those helpers accept.
                                        temp.FontWeight = temp.GetFontWeightFromString(sqlReader["FontWeight"].ToString().Trim());
                                        temp.FontColor = Converter.GetBrushFromHexString(sqlReader["FontColor"].ToString().Trim());
                                        temp.FontFamily = temp.GetFontFamilyFromString(sqlReader["FontFamily"].ToString().Trim());
                                        // A repeated ID keeps the first announcement read and
                                        // skips later ones.
                                        if (!output.ContainsKey(temp.ID))
                                            output.Add(temp.ID, temp);

                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex)
            {
                // Reports the failure on the console and returns null, discarding any
                // announcements already read.
                Console.WriteLine(string.Format("Get_PD_Announcements Error:\n\n{0}", ex.Message));
                return null;
            }
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed", string.Empty);
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open", string.Empty);
            }
            // Entries are not ordered by SortOrder here; callers that need that order must sort
            // using the SortOrder value on each announcement.
            return output;
        }
    }
}
