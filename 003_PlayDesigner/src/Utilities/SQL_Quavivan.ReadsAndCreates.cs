/*
 * Reads rows from SQL Server tables into application objects and inserts rows built from
 * application objects. Each read method assigns a new connection to the class-wide sqlConnection
 * field, opens it through OpenSQLConnection, disposes it in a using block, and then reads its
 * State for console messages, so after a read the field holds that read's connection. The create
 * methods instead open a local connection per call, and each row is committed as its own
 * statement. Table names are written into the SQL text with string.Format, while values travel as
 * parameters. Errors are mostly caught: reads return null, and creates return false, an error
 * string, or only log. GetSQLServerTime lets exceptions escape, and CreateKCDToDWGLogEntry calls
 * it first to stamp its row.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows;
using System.Xml.Serialization;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        #region Reads from SQL

        /// <summary>
        /// Builds a dictionary of distributor companies from every row of the named table, keyed by
        /// trimmed Company_Name. It returns an empty dictionary when OpenSQLConnection reports
        /// false or the table has no rows, and null when anything throws. Callers must therefore
        /// treat null as an error and empty as nothing read.
        /// </summary>
        public static Dictionary<string, DistributorCompany> GetDistributorCompanies(string tableName)
        {
            Dictionary<string, DistributorCompany> companiesDict = new Dictionary<string, DistributorCompany>();
            try
            {
                // Replaces the shared static connection, and the same field is read after the try
                // block to report its state.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                // When this returns false, no query runs and the empty dictionary created above is
                // returned.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposing at the end of the block closes the connection, so the state check
                    // below reports Closed unless OpenSQLConnection returned false.
                    using (sqlConnection)
                    {
                        // Identifiers cannot be sent as parameters, so the table name is placed
                        // directly in the SQL text, bracketed and qualified with the dbo schema.
                        string query = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            using (SqlDataReader dr = command.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        DistributorCompany comp = new DistributorCompany()
                                        {
                                            ID = (dr["ID"]).ToString().Trim(),
                                            AccountNum = (dr["AccountNum"]).ToString().Trim(),
                                            Company_Name = (dr["Company_Name"]).ToString().Trim(),
                                            Company_Name_Abbrev = (dr["Company_Name_Abbrev"]).ToString().Trim(),
                                            Company_Address = (dr["Company_Address"]).ToString().Trim(),
                                            Company_Address_Line2 = (dr["Company_Address_Line2"]).ToString().Trim(),
                                            Company_City = (dr["Company_City"]).ToString().Trim(),
                                            Company_State = (dr["Company_State"]).ToString().Trim(),
                                            Company_Zip = (dr["Company_Zip"]).ToString().Trim(),
                                            Company_Country = (dr["Company_Country"]).ToString().Trim(),
                                            Company_Territories = (dr["Company_Territories"]).ToString().Trim(),
                                            Company_Territories_Exclusive = (dr["Company_Territories_Exclusive"]).ToString().Trim(),
                                            Company_Territories_Notes = (dr["Company_Territories_Notes"]).ToString().Trim(),
                                            Company_Notes = (dr["Company_Notes"]).ToString().Trim(),
                                            Company_MailTo_Address = (dr["Company_MailTo_Address"]).ToString().Trim(),
                                            Company_MailTo_City = (dr["Company_MailTo_City"]).ToString().Trim(),
                                            Company_MailTo_State = (dr["Company_MailTo_State"]).ToString().Trim(),
                                            Company_MailTo_Zip = (dr["Company_MailTo_Zip"]).ToString().Trim(),
                                            Company_MailTo_Country = (dr["Company_MailTo_Country"]).ToString().Trim(),
                                            Company_TollFree = (dr["Company_TollFree"]).ToString().Trim(),
                                            Company_Phone = (dr["Company_Phone"]).ToString().Trim(),
                                            Company_Fax = (dr["Company_Fax"]).ToString().Trim(),
                                            Company_Email = (dr["Company_Email"]).ToString().Trim(),
                                            Company_Website = (dr["Company_Website"]).ToString().Trim(),
                                            Company_Logo_Filename = (dr["Company_Logo_Filename"]).ToString().Trim(),
                                            Company_User_Name = (dr["Company_User_Name"]).ToString().Trim(),
                                            Company_Foreign = (dr["Company_Foreign"]).ToString().Trim(),
                                            Company_Main_Contact = (dr["Company_Main_Contact"]).ToString().Trim(),
                                            Company_Counties_Exclusive = (dr["Company_Counties_Exclusive"]).ToString().Trim(),
                                            Company_Counties_NonExclusive = (dr["Company_Counties_NonExclusive"]).ToString().Trim(),
                                            PriceAdjustment = Convert.ToDouble((dr["PriceAdjustment"]).ToString().Trim()),
                                            Active = (dr["Active"]).ToString().Trim(),
                                        };

                                        // Company names act as unique keys. When two rows share a
                                        // trimmed name, the first row read is kept and later ones
                                        // are dropped silently; with no ORDER BY, the server
                                        // decides which row comes first.
                                        if (!companiesDict.ContainsKey(comp.Company_Name))
                                            companiesDict.Add(comp.Company_Name, comp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is written; the partial dictionary is discarded.
                Console.WriteLine("GetDistributorCompanies Error:\n\n{0}", e.Message);
                // Returning from inside the catch skips the connection-state report below.
                return null;
            }

            // ShowConsoleMessages gates only this diagnostic output and has no effect on the
            // returned data.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed");
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open");
            }

            return companiesDict;
        }

        /// <summary>
        /// Looks up the contact whose ID equals the given value in the named table. If no row
        /// matches, the placeholder created below is returned. If several rows match, each
        /// overwrites the previous one and the last row read wins. Any exception gives null.
        /// </summary>
        public static DistributorContact GetDistributorContactByID(string tableName, string ID)
        {
            // Placeholder with first name and email set to "", so callers reading those two fields
            // get an empty string rather than null when nothing matches.
            DistributorContact contact = new DistributorContact() { Contact_First_Name = "", Contact_Email = "" };

            try
            {
                // Same shared-field pattern as GetDistributorCompanies: the field is reused after
                // the try for the state report.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID] = @ID", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // A null ID is sent as "", which matches only rows whose ID equals the
                            // empty string. AddWithValue infers the SQL type from the .NET string
                            // value.
                            command.Parameters.AddWithValue("@ID", ID ?? string.Empty);

                            using (SqlDataReader dr = command.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        // NULL columns arrive as DBNull, become "" through
                                        // ToString, and every value is trimmed.
                                        DistributorContact distContact = new DistributorContact()
                                        {
                                            ID = (dr["ID"]).ToString().Trim(),
                                            Contact_First_Name = (dr["Contact_First_Name"]) != null ? (dr["Contact_First_Name"]).ToString().Trim() : string.Empty,
                                            Contact_Last_Name = (dr["Contact_Last_Name"]) != null ? (dr["Contact_Last_Name"]).ToString().Trim() : string.Empty,
                                            Company_Name = (dr["Company_Name"]) != null ? (dr["Company_Name"]).ToString().Trim() : string.Empty,
                                            Company_ID = (dr["Company_ID"]) != null ? (dr["Company_ID"]).ToString().Trim() : string.Empty,
                                            Contact_Address = (dr["Contact_Address"]) != null ? (dr["Contact_Address"]).ToString().Trim() : string.Empty,
                                            Contact_City = (dr["Contact_City"]) != null ? (dr["Contact_City"]).ToString().Trim() : string.Empty,
                                            Contact_State = (dr["Contact_State"]) != null ? (dr["Contact_State"]).ToString().Trim() : string.Empty,
                                            Contact_Zip = (dr["Contact_Zip"]) != null ? (dr["Contact_Zip"]).ToString().Trim() : string.Empty,
                                            Contact_Country = (dr["Contact_Country"]) != null ? (dr["Contact_Country"]).ToString().Trim() : string.Empty,
                                            Territory = (dr["Territory"]) != null ? (dr["Territory"]).ToString().Trim() : string.Empty,
                                            Contact_Notes = (dr["Contact_Notes"]) != null ? (dr["Contact_Notes"]).ToString().Trim() : string.Empty,
                                            Contact_MailTo_Address = (dr["Contact_MailTo_Address"]) != null ? (dr["Contact_MailTo_Address"]).ToString().Trim() : string.Empty,
                                            Contact_MailTo_City = (dr["Contact_MailTo_City"]) != null ? (dr["Contact_MailTo_City"]).ToString().Trim() : string.Empty,
                                            Contact_MailTo_State = (dr["Contact_MailTo_State"]) != null ? (dr["Contact_MailTo_State"]).ToString().Trim() : string.Empty,
                                            Contact_MailTo_Zip = (dr["Contact_MailTo_Zip"]) != null ? (dr["Contact_MailTo_Zip"]).ToString().Trim() : string.Empty,
                                            Contact_MailTo_Country = (dr["Contact_MailTo_Country"]) != null ? (dr["Contact_MailTo_Country"]).ToString().Trim() : string.Empty,
                                            Contact_Phone = (dr["Contact_Phone"]) != null ? (dr["Contact_Phone"]).ToString().Trim() : string.Empty,
                                            Contact_Fax = (dr["Contact_Fax"]) != null ? (dr["Contact_Fax"]).ToString().Trim() : string.Empty,
                                            Contact_Cell = (dr["Contact_Cell"]) != null ? (dr["Contact_Cell"]).ToString().Trim() : string.Empty,
                                            Contact_Email = (dr["Contact_Email"]) != null ? (dr["Contact_Email"]).ToString().Trim() : string.Empty,
                                            Contact_Position = (dr["Contact_Position"]) != null ? (dr["Contact_Position"]).ToString().Trim() : string.Empty,
                                            Department = (dr["Department"]) != null ? (dr["Department"]).ToString().Trim() : string.Empty,
                                            AuthCode = (dr["AuthCode"]) != null ? (dr["AuthCode"]).ToString().Trim() : string.Empty,
                                            Active = (dr["Active"]) != null ? (dr["Active"]).ToString().Trim() : string.Empty
                                        };

                                        // Assigned on every row, so with duplicate IDs the result
                                        // holds the last row the reader returned.
                                        contact = distContact;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("GetDistributorContactByID Error:\n\n{0}", e.Message);
                return null;
            }

            // Unlike the other read methods, this report prints whether or not ShowConsoleMessages
            // is set.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine("GetDistributorContactByID > Connection Closed");
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine("GetDistributorContactByID > Connection Open");

            return contact;
        }

        /// <summary>
        /// Lists the ID of every PlayDesignerOverrideLog row whose CostCode equals the given code;
        /// these are the rows CreatePricingOverrideLogEntry writes. It returns an empty list when
        /// nothing matches or OpenSQLConnection returns false, and null when the outer try catches
        /// an exception.
        /// </summary>
        public static List<string> GetIDofRecordsWithCostCode(string costCode)
        {
            List<string> list = new List<string>();
            try
            {
                // The table is fixed here, while the other reads take the table name as an
                // argument.
                string tableName = "PlayDesignerOverrideLog";

                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // ORDER BY [ID] makes the list follow the server's ordering of the ID
                        // column, not the string order of the trimmed text added to the list.
                        string query = string.Format("SELECT * FROM [dbo].[{0}] WHERE [CostCode] = @CostCode ORDER BY [ID]", tableName);

                        using (SqlCommand command = new SqlCommand(query, sqlConnection))
                        {
                            // A null cost code is searched as "".
                            command.Parameters.AddWithValue("@CostCode", costCode ?? string.Empty);

                            using (SqlDataReader dr = command.ExecuteReader())
                            {
                                if (dr != null)
                                {
                                    while (dr.Read())
                                    {
                                        // The per-row try means a row whose ID cannot be read is
                                        // logged and skipped, and the remaining rows are still
                                        // collected.
                                        try
                                        {
                                            string id = (dr["ID"]).ToString().Trim();
                                            list.Add(id);
                                        }
                                        catch (Exception e)
                                        {
                                            Console.WriteLine("{0}", e.Message);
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
                Console.WriteLine("GetIDofRecordsWithCostCode Error:\n\n{0}", e.Message);
                return null;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed");
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open");
            }

            return list;
        }

        /// <summary>
        /// Asks the server for its current time, so the value comes from the server's clock rather
        /// than the local machine's. There is no try/catch, so connection and query errors
        /// propagate to the caller. When OpenSQLConnection returns false, the default DateTime is
        /// returned.
        /// </summary>
        public static DateTime GetSQLServerTime()
        {
            // Default DateTime, equal to DateTime.MinValue, which stays in place unless the query
            // runs.
            DateTime value = new DateTime();

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    // string.Format with no arguments returns the text unchanged.
                    string sql = string.Format("SELECT SYSDATETIME()");

                    using (SqlCommand command = new SqlCommand(sql, sqlConnection))
                    {
                        // SYSDATETIME returns a datetime2 value in the server's local time, which
                        // the provider maps to DateTime, so the cast succeeds.
                        value = (DateTime)command.ExecuteScalar();
                    }
                }
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine("SQL Connection Closed");
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine("SQL Connection Open");
            }

            return value;
        }

        #endregion

        #region CreateEntries

        /// <summary>
        /// Appends a KCDToDWGLog row recording a file's name, source directory and size with the
        /// current user and company abbreviation from PDU.Instance. The time comes from
        /// GetSQLServerTime, called before the try, so a failure there escapes to the caller,
        /// whereas insert failures are only written to the console.
        /// </summary>
        internal static void CreateKCDToDWGLogEntry(string filename, string sourcepath, string filesize)
        {
            DateTime date = GetSQLServerTime();
            // Stored as text produced under the current culture, so the saved format depends on
            // the client machine's settings. If the server could not be reached through
            // OpenSQLConnection, this is the text of DateTime.MinValue.
            string dateString = date.ToString();

            try
            {
                // Uses a local connection rather than the shared field; Open throws on failure,
                // and the catch turns that into a console message.
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();

                    string query = string.Empty;
                    string tableName = "KCDToDWGLog";

                    query = string.Format("INSERT INTO [dbo].[{0}] ([Date], [UserName], [CompanyAbbrev], [FileName], [SourceDirectory], [FileSize]) " +
                        "VALUES (@Date, @UserName, @CompanyAbbrev, @FileName, @SourceDirectory, @FileSize)", tableName);

                    using (SqlCommand cmd = new SqlCommand(query, sqlConn))
                    {
                        cmd.Parameters.AddWithValue("@Date", dateString);
                        // Values are taken from PDU.Instance at call time. A null value would
                        // leave the parameter unsupplied, so ExecuteNonQuery would throw and only
                        // the console message would result.
                        cmd.Parameters.AddWithValue("@UserName", PDU.Instance.User_Name);
                        cmd.Parameters.AddWithValue("@CompanyAbbrev", PDU.Instance.Company_Abbrev);
                        cmd.Parameters.AddWithValue("@FileName", filename);
                        cmd.Parameters.AddWithValue("@SourceDirectory", sourcepath);
                        cmd.Parameters.AddWithValue("@FileSize", filesize);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateKCDToDWGLogEntry Error:\n\n{0}", e.Message);
            }
        }

        /// <summary>
        /// Inserts one EngineeringApprovalData row and reports the outcome as a string: "" on
        /// success, otherwise the exception message and inner exception. The per-side settings of
        /// the first two CustomDataList entries are packed into single columns.
        /// </summary>
        public static string CreateEngApprovalDataEntry(EngApprovalData data)
        {
            string output = "";
            try
            {
                // Open throws rather than returning false, so connection failures also end up in
                // the returned error text.
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();

                    string query = string.Empty;
                    string tableName = "EngineeringApprovalData";

                    query = string.Format("INSERT INTO [dbo].[{0}] ([ProjectName], [Distributor], [Date], [PanelSides], [Filename], [DesignNum], [ApprovalNum], [TextData], [GraphicsData], [FontSize], [FontFamily], [Justification], [Template], [Notes]) " +
                        "VALUES (@ProjectName, @Distributor, @Date, @PanelSides, @Filename, @DesignNum, @ApprovalNum, @TextData, @GraphicsData, @FontSize, @FontFamily, @Justification, @Template, @Notes)", tableName);

                    using (SqlCommand cmd = new SqlCommand(query, sqlConn))
                    {
                        cmd.Parameters.AddWithValue("@ProjectName", data.ProjectName);
                        cmd.Parameters.AddWithValue("@Distributor", data.Distributor);
                        cmd.Parameters.AddWithValue("@Date", data.Date);
                        cmd.Parameters.AddWithValue("@PanelSides", data.PanelSides);
                        cmd.Parameters.AddWithValue("@Filename", data.Filename);
                        cmd.Parameters.AddWithValue("@DesignNum", data.DesignNum);
                        cmd.Parameters.AddWithValue("@ApprovalNum", data.ApprovalNum);

                        // Packing example: side 1 text "A" and side 2 text "B" give "S1_A|S2_B",
                        // and a null value formats as empty, giving "S1_|S2_B". The list needs at
                        // least two entries; with fewer, the index throws and the caught message
                        // becomes the return value. Entries past the second are not stored.
                        string textdata = string.Format("{0}{1}{2}{3}", "S1_", data.CustomDataList[0].CustomText, "|S2_", data.CustomDataList[1].CustomText);
                        cmd.Parameters.AddWithValue("@TextData", textdata);

                        string graphicsdata = string.Format("{0}{1}{2}{3}", "S1_", data.CustomDataList[0].CustomGraphicFilename, "|S2_", data.CustomDataList[1].CustomGraphicFilename);
                        cmd.Parameters.AddWithValue("@GraphicsData", graphicsdata);

                        // Non-string values are turned into text by string.Format under the
                        // current culture before being packed.
                        string fontsizedata = string.Format("{0}{1}{2}{3}", "S1_", data.CustomDataList[0].FontSize, "|S2_", data.CustomDataList[1].FontSize);
                        cmd.Parameters.AddWithValue("@FontSize", fontsizedata);

                        string fontfamilydata = string.Format("{0}{1}{2}{3}", "S1_", data.CustomDataList[0].FontFamily, "|S2_", data.CustomDataList[1].FontFamily);
                        cmd.Parameters.AddWithValue("@FontFamily", fontfamilydata);

                        string justificationdata = string.Format("{0}{1}{2}{3}", "S1_", data.CustomDataList[0].Justification, "|S2_", data.CustomDataList[1].Justification);
                        cmd.Parameters.AddWithValue("@Justification", justificationdata);

                        string templatedata = string.Format("{0}{1}{2}{3}", "S1_", data.CustomDataList[0].Template, "|S2_", data.CustomDataList[1].Template);
                        cmd.Parameters.AddWithValue("@Template", templatedata);

                        string notesdata = string.Format("{0}{1}{2}{3}", "S1_", data.CustomDataList[0].Notes, "|S2_", data.CustomDataList[1].Notes);
                        cmd.Parameters.AddWithValue("@Notes", notesdata);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // InnerException is formatted through its ToString, which includes type, message
                // and stack trace. When there is no inner exception, nothing follows "Inner
                // Exception: ".
                output = string.Format("Error: {0}\nInner Exception: {1}", e.Message, e.InnerException);
            }
            return output;
        }

        /// <summary>
        /// Writes one PlayDesignerOverrideLog row per PricingOverride; all rows share the hardware
        /// ID, cleaned project name, file name, design tab and cost code given for the call.
        /// </summary>
        public static void CreatePricingOverrideLogEntry(string hardwareID, string projectName, string filename, string designTabName, List<PricingOverride> DesignTabPOData)
        {
            try
            {
                // The first entry's cost code is stamped on every row, even if later entries carry
                // another. An empty list makes this index throw before any connection opens, so
                // nothing is written and only a console message appears.
                string costcode = DesignTabPOData[0].CostCode;

                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    // One connection serves every insert in the loop and is disposed when the loop
                    // ends or an exception leaves the block.
                    sqlConn.Open();

                    string tableName = "PlayDesignerOverrideLog";

                    foreach (PricingOverride entry in DesignTabPOData)
                    {
                        // Local client time, taken per row and stored as culture-formatted text,
                        // whereas CreateKCDToDWGLogEntry uses server time.
                        string timestamp= DateTime.Now.ToString();
                        // Characters invalid in file names, plus the single quote, are passed to
                        // Strings.CleanCharacters along with the project name to produce the
                        // stored name.
                        System.Collections.Generic.List<char> illegalCharList = System.IO.Path.GetInvalidFileNameChars().ToList();
                        illegalCharList.Add('\'');
                        string cleanProjectName = Strings.CleanCharacters(projectName, illegalCharList);
                        string sql = string.Format("INSERT INTO [dbo].[{0}] ([TimeStamp], [ProjectName], [HardwareID], [KCDFilename], [DesignTab], [Description], [Override], [CostCode], [CostPercent]) " +
                            "VALUES (@TimeStamp, @ProjectName, @HardwareID, @KCDFilename, @DesignTab, @Description, @Override, @CostCode, @CostPercent)", tableName);

                        SqlCommand cmd = new SqlCommand(sql, sqlConn);
                        cmd.Parameters.AddWithValue("@TimeStamp", timestamp);
                        cmd.Parameters.AddWithValue("@ProjectName", cleanProjectName ?? string.Empty);
                        cmd.Parameters.AddWithValue("@HardwareID", hardwareID ?? string.Empty);
                        cmd.Parameters.AddWithValue("@KCDFilename", filename ?? string.Empty);
                        cmd.Parameters.AddWithValue("@DesignTab", designTabName ?? string.Empty);
                        // string.Format("{0}", x) turns null into "" and other values into their
                        // ToString text, so these three parameters are never null.
                        cmd.Parameters.AddWithValue("@Description", string.Format("{0}", entry.Description));
                        cmd.Parameters.AddWithValue("@Override", string.Format("{0}", entry.Override));
                        cmd.Parameters.AddWithValue("@CostCode", costcode ?? string.Empty);
                        cmd.Parameters.AddWithValue("@CostPercent", string.Format("{0}", entry.CostPercent));
                        // Each row commits on its own with no transaction, so an exception midway
                        // leaves earlier rows in the table and skips the rest.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("SQL Error:\n{0}", e.Message);
            }
        }

        /// <summary>
        /// Inserts one announcement row into announcementTable, then one row per subdata item into
        /// SubDataTable, on two separate connections. It returns true only if every insert
        /// succeeded. On any exception it logs and returns false, but rows inserted before the
        /// failure stay because no transaction wraps them. An empty subdata list inserts just the
        /// announcement.
        /// </summary>
        internal static bool CreateAnnouncementAndSubAnnouncements(string announcementTable, string SubDataTable, PD_Announcement announcement, List<PD_Announcement_Subdata> subdata)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();
                    string query = string.Format("INSERT INTO [dbo].[{0}] ([SortOrder], [Date], [Header], [Type], [Users], [FontSize], [FontWeight], [FontColor], [FontFamily]) " +
                        "VALUES (@SortOrder, @Date, @Header, @Type, @Users, @FontSize, @FontWeight, @FontColor, @FontFamily)", announcementTable);

                    using (SqlCommand cmd = new SqlCommand(query, sqlConn))
                    {
                        // Every value goes through ToString, so a null property throws
                        // NullReferenceException here and the method returns false before any row
                        // is inserted.
                        cmd.Parameters.AddWithValue("@SortOrder", (announcement.SortOrder).ToString());
                        cmd.Parameters.AddWithValue("@Date", (announcement.Date).ToString());
                        cmd.Parameters.AddWithValue("@Header", (announcement.Header).ToString());
                        cmd.Parameters.AddWithValue("@Type", (announcement.Type).ToString());
                        cmd.Parameters.AddWithValue("@Users", (announcement.Users).ToString());
                        cmd.Parameters.AddWithValue("@FontSize", (announcement.FontSize).ToString());
                        cmd.Parameters.AddWithValue("@FontWeight", (announcement.FontWeight).ToString());
                        cmd.Parameters.AddWithValue("@FontColor", (announcement.FontColor).ToString());
                        cmd.Parameters.AddWithValue("@FontFamily", (announcement.FontFamily).ToString());

                        cmd.ExecuteNonQuery();
                    }
                }
                // This second connection opens after the first is disposed, and by this point the
                // announcement row is already committed.
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();
                    foreach (PD_Announcement_Subdata asub in subdata)
                    {
                        // The same text is rebuilt for every item because only the table name,
                        // which does not change, is formatted in.
                        string squery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [SortOrder], [LineType], [RowNumber], [Content], [Margin], [Width], [Height], [FontSize], [FontWeight], [FontColor], [FontFamily]) " +
                            "VALUES (@Key, @SortOrder, @LineType, @RowNumber, @Content, @Margin, @Width, @Height, @FontSize, @FontWeight, @FontColor, @FontFamily)", SubDataTable);

                        using (SqlCommand cmd = new SqlCommand(squery, sqlConn))
                        {
                            // Key is passed without ToString, so AddWithValue infers the SQL type
                            // from Key's own type.
                            cmd.Parameters.AddWithValue("@Key", (asub.Key));
                            cmd.Parameters.AddWithValue("@SortOrder", (asub.SortOrder).ToString());
                            cmd.Parameters.AddWithValue("@LineType", (asub.LineType).ToString());
                            cmd.Parameters.AddWithValue("@RowNumber", (asub.RowNumber).ToString());
                            // Content is converted with ToString here, while CreateSubAnnouncement
                            // passes it as is.
                            cmd.Parameters.AddWithValue("@Content", (asub.Content).ToString());
                            cmd.Parameters.AddWithValue("@Margin", (asub.Margin).ToString());
                            cmd.Parameters.AddWithValue("@Width", (asub.Width).ToString());
                            cmd.Parameters.AddWithValue("@Height", (asub.Height).ToString());
                            cmd.Parameters.AddWithValue("@FontSize", (asub.FontSize).ToString());
                            cmd.Parameters.AddWithValue("@FontWeight", (asub.FontWeight).ToString());
                            cmd.Parameters.AddWithValue("@FontColor", (asub.FontColor).ToString());
                            cmd.Parameters.AddWithValue("@FontFamily", (asub.FontFamily).ToString());

                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateAnnouncementAndSubAnnouncements Error:\n\n{0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserts only the announcement row, with the same columns as
        /// CreateAnnouncementAndSubAnnouncements. It returns true on success and false after
        /// logging any exception.
        /// </summary>
        internal static bool CreateAnnouncement(string announcementTable, PD_Announcement announcement)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();
                    string query = string.Format("INSERT INTO [dbo].[{0}] ([SortOrder], [Date], [Header], [Type], [Users], [FontSize], [FontWeight], [FontColor], [FontFamily]) " +
                        "VALUES (@SortOrder, @Date, @Header, @Type, @Users, @FontSize, @FontWeight, @FontColor, @FontFamily)", announcementTable);

                    using (SqlCommand cmd = new SqlCommand(query, sqlConn))
                    {
                        cmd.Parameters.AddWithValue("@SortOrder", (announcement.SortOrder).ToString());
                        cmd.Parameters.AddWithValue("@Date", announcement.Date.ToString());
                        // Header is passed as is rather than through ToString. A null Header
                        // therefore reaches ExecuteNonQuery as an unsupplied parameter and fails
                        // there, and the method returns false.
                        cmd.Parameters.AddWithValue("@Header", announcement.Header);
                        cmd.Parameters.AddWithValue("@Type", (announcement.Type).ToString());
                        cmd.Parameters.AddWithValue("@Users", announcement.Users.ToString());
                        cmd.Parameters.AddWithValue("@FontSize", (announcement.FontSize).ToString());
                        cmd.Parameters.AddWithValue("@FontWeight", (announcement.FontWeight).ToString());
                        cmd.Parameters.AddWithValue("@FontColor", (announcement.FontColor).ToString());
                        cmd.Parameters.AddWithValue("@FontFamily", (announcement.FontFamily).ToString());

                        cmd.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateAnnouncement Error:\n\n{0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserts a single subdata row with the same column set as the loop in
        /// CreateAnnouncementAndSubAnnouncements, returning true on success and false after logging
        /// an exception.
        /// </summary>
        internal static bool CreateSubAnnouncement(string SubDataTable, PD_Announcement_Subdata asub)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();
                    string squery = string.Format("INSERT INTO [dbo].[{0}] ([Key], [SortOrder], [LineType], [RowNumber], [Content], [Margin], [Width], [Height], [FontSize], [FontWeight], [FontColor], [FontFamily]) " +
                        "VALUES (@Key, @SortOrder, @LineType, @RowNumber, @Content, @Margin, @Width, @Height, @FontSize, @FontWeight, @FontColor, @FontFamily)", SubDataTable);

                    using (SqlCommand cmd = new SqlCommand(squery, sqlConn))
                    {
                        cmd.Parameters.AddWithValue("@Key", (asub.Key));
                        cmd.Parameters.AddWithValue("@SortOrder", (asub.SortOrder).ToString());
                        cmd.Parameters.AddWithValue("@LineType", (asub.LineType).ToString());
                        cmd.Parameters.AddWithValue("@RowNumber", (asub.RowNumber).ToString());
                        // Content is passed without ToString, so its own type decides the
                        // parameter's SQL type.
                        cmd.Parameters.AddWithValue("@Content", (asub.Content));
                        cmd.Parameters.AddWithValue("@Margin", (asub.Margin).ToString());
                        cmd.Parameters.AddWithValue("@Width", (asub.Width).ToString());
                        cmd.Parameters.AddWithValue("@Height", (asub.Height).ToString());
                        cmd.Parameters.AddWithValue("@FontSize", (asub.FontSize).ToString());
                        cmd.Parameters.AddWithValue("@FontWeight", (asub.FontWeight).ToString());
                        cmd.Parameters.AddWithValue("@FontColor", (asub.FontColor).ToString());
                        cmd.Parameters.AddWithValue("@FontFamily", (asub.FontFamily).ToString());

                        cmd.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateSubAnnouncement Error:\n\n{0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserts one component into the caller-named quote items table, always marked Active =
        /// "Yes". It returns false after logging any exception, including a NullReferenceException
        /// from a null property.
        /// </summary>
        internal static bool CreateQuoteItem(ComponentData compdata, string tableName)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();
                    string query = string.Empty;
                    query = string.Format("INSERT INTO [dbo].[{0}] ([Category], [Partnumber], [Name], [Manufacturer], [LeadTime], [Price], [Discount], [Freight], [Filter], [Surcharge], [Active]) " +
                        "VALUES (@Category, @Partnumber, @Name, @Manufacturer, @LeadTime, @Price, @Discount, @Freight, @Filter, @Surcharge, @Active)", tableName);

                    using (SqlCommand cmd = new SqlCommand(query, sqlConn))
                    {
                        cmd.Parameters.AddWithValue("@Category", (compdata.Category).ToString());
                        cmd.Parameters.AddWithValue("@Partnumber", (compdata.Partnumber).ToString());
                        cmd.Parameters.AddWithValue("@Name", (compdata.Name).ToString());
                        cmd.Parameters.AddWithValue("@Manufacturer", (compdata.Manufacturer).ToString());
                        // An empty lead time is stored as "---": LeadTime "" gives "---", while "2
                        // weeks" is stored unchanged. A null LeadTime throws and the method
                        // returns false.
                        cmd.Parameters.AddWithValue("@LeadTime", (compdata.LeadTime.ToString() == string.Empty ? "---" : compdata.LeadTime.ToString()));
                        // Numeric values are stored as their ToString text, formatted under the
                        // current culture.
                        cmd.Parameters.AddWithValue("@Price", (compdata.Price).ToString());
                        cmd.Parameters.AddWithValue("@Discount", (compdata.Discount).ToString());
                        cmd.Parameters.AddWithValue("@Freight", (compdata.Freight).ToString());
                        cmd.Parameters.AddWithValue("@Filter", (compdata.Filter).ToString());
                        cmd.Parameters.AddWithValue("@Surcharge", (compdata.Surcharge).ToString());
                        cmd.Parameters.AddWithValue("@Active", "Yes");

                        cmd.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateQuoteItem Error:\n\n{0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserts one shipping-address row tied to the given quote number. Shipping fields map to
        /// differently named columns, for example ShipName to LocationName and ShipPostalCode to
        /// Zip.
        /// </summary>
        internal static bool CreatePDQuotesShipping(Shipping ShipData, string QuoteNumber, string tableName)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();
                    string query = string.Empty;
                    // There is no [dbo] prefix here, so SQL Server resolves the table in the
                    // default schema of the connecting login.
                    query = string.Format("INSERT INTO [{0}] ([QuoteNumber], [LocationName], [AddressLine1], [AddressLine2], [City], [State], [Zip], [Country]) " +
                        "VALUES (@QuoteNumber, @LocationName, @AddressLine1, @AddressLine2, @City, @State, @Zip, @Country)", tableName);

                    using (SqlCommand cmd = new SqlCommand(query, sqlConn))
                    {
                        // The quote number comes from the caller, not from ShipData, so the same
                        // address object can be filed under any quote.
                        cmd.Parameters.AddWithValue("@QuoteNumber", QuoteNumber);
                        cmd.Parameters.AddWithValue("@LocationName", ShipData.ShipName);
                        cmd.Parameters.AddWithValue("@AddressLine1", ShipData.ShipAddress1);
                        cmd.Parameters.AddWithValue("@AddressLine2", ShipData.ShipAddress2);
                        cmd.Parameters.AddWithValue("@City", ShipData.ShipCity);
                        cmd.Parameters.AddWithValue("@State", ShipData.ShipState);
                        cmd.Parameters.AddWithValue("@Zip", ShipData.ShipPostalCode);
                        cmd.Parameters.AddWithValue("@Country", ShipData.ShipCountry);

                        cmd.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("CreatePDQuotesShipping Error:\n\n{0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserts one row linking a quote to a product and its components: OrderID is stored as
        /// QuoteNumber, ProductNum as PartNumber, and ComponentsListString as Components.
        /// </summary>
        internal static bool CreatePDQuoteComponents(OrderDetail orderDetail, string tableName)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(_SQL_Connection_String))
                {
                    sqlConn.Open();
                    string query = string.Empty;
                    // Like CreatePDQuotesShipping, the table name has no schema prefix and
                    // resolves against the login's default schema.
                    query = string.Format("INSERT INTO [{0}] ([QuoteNumber], [PartNumber], [Components]) " +
                        "VALUES (@QuoteNumber, @PartNumber, @Components)", tableName);

                    using (SqlCommand cmd = new SqlCommand(query, sqlConn))
                    {
                        cmd.Parameters.AddWithValue("@QuoteNumber", orderDetail.OrderID);
                        cmd.Parameters.AddWithValue("@PartNumber", orderDetail.ProductNum);
                        cmd.Parameters.AddWithValue("@Components", orderDetail.ComponentsListString);

                        cmd.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("CreatePDQuoteComponents Error:\n\n{0}", e.Message);
                return false;
            }
        }

        #endregion
    }
}
