/*
 * Reads user, permission, status, CPU benchmark, colour, sub-component, sub-assembly and
 * distributor rows from SQL Server into typed objects and dictionaries for the rest of the
 * application. Every method follows one pattern: it assigns a new connection to the shared static
 * sqlConnection field, opens it through OpenSQLConnection, and runs its query inside using blocks
 * that dispose the reader, command and connection. It then maps each row into an object, and on an
 * exception it logs the message and returns null, false or a default. Table names are formatted
 * into the query text, while row-filter values are bound as parameters.
 * GetPlayDesignerSubAssemblies needs the dictionary returned by GetPlayDesignerSubComponents, so
 * sub-components must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        /// <summary>
        /// Loads one user's permission flags by matching User_Name in the given table. Every row
        /// read overwrites the same pdp object, so with several matches the row with the highest ID
        /// (last under ORDER BY [ID]) wins. With no rows the result keeps User_Name "---" and
        /// whatever values a new object starts with. Returns null if anything throws, such as a
        /// non-numeric ID or User_ID.
        /// </summary>
        public static SQLTables.PlayDesignerPermissions GetPlayDesignerPermissions(string tableName, SQLTables.PlayDesignerUser pduser)
        {
            SQLTables.PlayDesignerPermissions pdp = new SQLTables.PlayDesignerPermissions();
            // The "---" placeholder is replaced only when a row is read, which lets callers tell
            // an empty result from a found user.
            pdp.User_Name = "---";
            try
            {
                // sqlConnection is a static field of the partial class, shared by every method
                // here. It is reassigned on each call and disposed by the using block below, so
                // each query gets a fresh connection.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Identifiers such as a table name cannot be SQL parameters, so tableName
                        // is formatted into the text, while the user name is bound as @User_Name.
                        string sql_cmd_string = String.Format("SELECT * FROM [dbo].[{0}] WHERE [User_Name] = @User_Name ORDER BY [ID]", tableName);

                        using (SqlCommand SQLCMD1 = new SqlCommand(sql_cmd_string, sqlConnection))
                        {
                            // A null User_Name is bound as an empty string, which only matches
                            // rows whose User_Name is empty.
                            SQLCMD1.Parameters.AddWithValue("@User_Name", (object)pduser.User_Name ?? string.Empty);
                            using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                            {
                                if (SQLRDR1 != null)
                                {
                                    while (SQLRDR1.Read())
                                    {
                                        // Convert.ToInt32 throws on empty or non-numeric text, and
                                        // a NULL column becomes "" through ToString. Either case
                                        // sends control to the catch and a null result.
                                        pdp.ID = Convert.ToInt32(SQLRDR1["ID"].ToString());
                                        pdp.User_ID = Convert.ToInt32(SQLRDR1["User_ID"].ToString());
                                        pdp.User_Name = SQLRDR1["User_Name"].ToString();
                                        int PurchaseManager;
                                        // The flag columns use TryParse instead, which leaves 0 on
                                        // failure. A NULL column (""), text like "yes" or an
                                        // out-of-range value like "99999999999" all read as 0,
                                        // while " 1 " trims to "1" and reads as 1. A column name
                                        // missing from the result set still throws from the
                                        // indexer.
                                        Int32.TryParse(SQLRDR1["PurchaseManager"].ToString().Trim(), out PurchaseManager);
                                        pdp.PurchaseManager = PurchaseManager;
                                        int ManagePurchaseRequests;
                                        Int32.TryParse(SQLRDR1["ManagePurchaseRequests"].ToString().Trim(), out ManagePurchaseRequests);
                                        pdp.ManagePurchaseRequests = ManagePurchaseRequests;
                                        int ProcessPurchaseRequests;
                                        Int32.TryParse(SQLRDR1["ProcessPurchaseRequests"].ToString().Trim(), out ProcessPurchaseRequests);
                                        pdp.ProcessPurchaseRequests = ProcessPurchaseRequests;
                                        int ManagePlayDesignerPricing;
                                        Int32.TryParse(SQLRDR1["ManagePlayDesignerPricing"].ToString().Trim(), out ManagePlayDesignerPricing);
                                        pdp.ManagePlayDesignerPricing = ManagePlayDesignerPricing;
                                        int ManageFreight;
                                        Int32.TryParse(SQLRDR1["ManageFreight"].ToString().Trim(), out ManageFreight);
                                        pdp.ManageFreight = ManageFreight;
                                        int QuoteFreight;
                                        Int32.TryParse(SQLRDR1["QuoteFreight"].ToString().Trim(), out QuoteFreight);
                                        pdp.QuoteFreight = QuoteFreight;
                                        int ManageSubAssemblies;
                                        Int32.TryParse(SQLRDR1["ManageSubAssemblies"].ToString().Trim(), out ManageSubAssemblies);
                                        pdp.ManageSubAssemblies = ManageSubAssemblies;
                                        int ManageSubComponents;
                                        Int32.TryParse(SQLRDR1["ManageSubComponents"].ToString().Trim(), out ManageSubComponents);
                                        pdp.ManageSubComponents = ManageSubComponents;
                                        int ManageQuoteItems;
                                        Int32.TryParse(SQLRDR1["ManageQuoteItems"].ToString().Trim(), out ManageQuoteItems);
                                        pdp.ManageQuoteItems = ManageQuoteItems;
                                        int ManagePurchaseParts;
                                        Int32.TryParse(SQLRDR1["ManagePurchaseParts"].ToString().Trim(), out ManagePurchaseParts);
                                        pdp.ManagePurchaseParts = ManagePurchaseParts;
                                        int ManageSpecLinks;
                                        Int32.TryParse(SQLRDR1["ManageSpecLinks"].ToString().Trim(), out ManageSpecLinks);
                                        pdp.ManageSpecLinks = ManageSpecLinks;

                                        int PlayViewer;
                                        Int32.TryParse(SQLRDR1["PlayViewer"].ToString().Trim(), out PlayViewer);
                                        pdp.PlayViewer = PlayViewer;
                                        int PlayViewerUsers;
                                        Int32.TryParse(SQLRDR1["PlayViewerUsers"].ToString().Trim(), out PlayViewerUsers);
                                        pdp.PlayViewerUsers = PlayViewerUsers;
                                        int PlayViewerQuoteRequests;
                                        Int32.TryParse(SQLRDR1["PlayViewerQuoteRequests"].ToString().Trim(), out PlayViewerQuoteRequests);
                                        pdp.PlayViewerQuoteRequests = PlayViewerQuoteRequests;


                                        int ManageDistributorData;
                                        Int32.TryParse(SQLRDR1["ManageDistributorData"].ToString().Trim(), out ManageDistributorData);
                                        pdp.ManageDistributorData = ManageDistributorData;
                                        int LeadTimes;
                                        Int32.TryParse(SQLRDR1["LeadTimes"].ToString().Trim(), out LeadTimes);
                                        pdp.LeadTimes = LeadTimes;
                                        int DesignServices;
                                        Int32.TryParse(SQLRDR1["DesignServices"].ToString().Trim(), out DesignServices);
                                        pdp.DesignServices = DesignServices;

                                        int ManagePermissions;
                                        Int32.TryParse(SQLRDR1["ManagePermissions"].ToString().Trim(), out ManagePermissions);
                                        pdp.ManagePermissions = ManagePermissions;
                                        int EditTables;
                                        Int32.TryParse(SQLRDR1["EditTables"].ToString().Trim(), out EditTables);
                                        pdp.EditTables = EditTables;
                                        int Announcements;
                                        Int32.TryParse(SQLRDR1["Announcements"].ToString().Trim(), out Announcements);
                                        pdp.Announcements = Announcements;
                                        int PDMAccess;
                                        Int32.TryParse(SQLRDR1["PDMAccess"].ToString().Trim(), out PDMAccess);
                                        pdp.PDMAccess = PDMAccess;

                                        int ManagePlayDesignerVersionData;
                                        Int32.TryParse(SQLRDR1["ManagePlayDesignerVersionData"].ToString().Trim(), out ManagePlayDesignerVersionData);
                                        pdp.ManagePlayDesignerVersionData = ManagePlayDesignerVersionData;
                                        int ManagePlayDesignerUsers;
                                        Int32.TryParse(SQLRDR1["ManagePlayDesignerUsers"].ToString().Trim(), out ManagePlayDesignerUsers);
                                        pdp.ManagePlayDesignerUsers = ManagePlayDesignerUsers;

                                        int ManagePromoCodes;
                                        Int32.TryParse(SQLRDR1["ManagePromoCodes"].ToString().Trim(), out ManagePromoCodes);
                                        pdp.ManagePromoCodes = ManagePromoCodes;
                                        int ManageQuoteReminders;
                                        Int32.TryParse(SQLRDR1["ManageQuoteReminders"].ToString().Trim(), out ManageQuoteReminders);
                                        pdp.ManageQuoteReminders = ManageQuoteReminders;
                                        int ManagePurchasing;
                                        Int32.TryParse(SQLRDR1["ManagePurchasing"].ToString().Trim(), out ManagePurchasing);
                                        pdp.ManagePurchasing = ManagePurchasing;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the query or the conversions is logged and turned into null,
                // so callers must handle null separately from the "---" no-match result.
                Console.WriteLine(String.Format("GetPlayDesignerPermissions Error:\n\n{0}", ex.Message));
                return null;
            }

            // This runs after the using block, so when the open succeeded the connection has been
            // disposed and reports Closed. The message only appears when ShowConsoleMessages is
            // set.
            if (ShowConsoleMessages == true)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("SQL Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("SQL Connection Open"));
            }

            return pdp;
        }

        /// <summary>
        /// Looks up the user record for this machine by matching three hardware identifiers,
        /// validates each row's Cypher, and returns one PlayDesignerUserExt or null. Accepted rows
        /// are collected in UserInfo. A single accepted row is returned directly; several are
        /// narrowed by disk name or dealer abbreviation; zero rows, no qualifying row or an
        /// exception yields null. As a side effect it writes TrueUserType into the main window.
        /// </summary>
        public static Data_Structures.PlayDesignerUserExt GetPlayDesignerUserData(string tableName, SQLTables.PlayDesignerUser hardwareinfo, MainWindow mw)
        {
            // UserInfo holds only rows whose Cypher check passed, and pdu is replaced by a new
            // object for each row read.
            List<Data_Structures.PlayDesignerUserExt> UserInfo = new List<Data_Structures.PlayDesignerUserExt>();
            Data_Structures.PlayDesignerUserExt pdu = new Data_Structures.PlayDesignerUserExt();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    // The connection is disposed at the end of this block, before the candidate
                    // selection below runs on the in-memory list.
                    using (sqlConnection)
                    {
                        // All three hardware values must match exactly. The table name is
                        // formatted in and the values are bound as parameters.
                        string cmd = string.Format(
                        "SELECT * FROM [dbo].[{0}] " +
                        "WHERE [HardwareID] =@HardwareID " +
                        "AND [HDD_Serial] =@HDD_Serial " +
                        "AND [HDD_Name] =@HDD_Name",
                        tableName
                        );

                        using (SqlCommand SQLCMD1 = new SqlCommand(cmd, sqlConnection))
                        {
                            // Null hardware values are bound as empty strings, so they only match
                            // rows that store empty values.
                            SQLCMD1.Parameters.AddWithValue("@HardwareID", (object)hardwareinfo.HardwareID ?? string.Empty);
                            SQLCMD1.Parameters.AddWithValue("@HDD_Serial", (object)hardwareinfo.HDD_Serial ?? string.Empty);
                            SQLCMD1.Parameters.AddWithValue("@HDD_Name", (object)hardwareinfo.HDD_Name ?? string.Empty);
                            using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                            {
                                if (SQLRDR1 != null)
                                {
                                    while (SQLRDR1.Read())
                                    {
                                        pdu = new Data_Structures.PlayDesignerUserExt();
                                        // An empty or non-numeric ID throws and aborts the whole
                                        // lookup through the catch with null.
                                        pdu.ID = Convert.ToInt32(SQLRDR1["ID"].ToString().Trim());
                                        pdu.Company_Name = SQLRDR1["Company_Name"].ToString().Trim();
                                        pdu.AccountNum = SQLRDR1["AccountNum"].ToString().Trim();
                                        pdu.Company_Abbrev = SQLRDR1["Company_Abbrev"].ToString().Trim();
                                        pdu.SerialNumber = SQLRDR1["SerialNumber"].ToString().Trim();
                                        pdu.User_Name = SQLRDR1["User_Name"].ToString().Trim();
                                        pdu.Contact_ID = SQLRDR1["Contact_ID"].ToString().Trim();
                                        pdu.Cypher = SQLRDR1["Cypher"].ToString().Trim();

                                        // The Cypher must decrypt under this fixed key to exactly
                                        // the row's trimmed User_Name. On a mismatch a message box
                                        // is shown, and the rest of the row is neither read nor
                                        // added to UserInfo, so it never becomes a candidate.
                                        if (Security.Decrypt(pdu.Cypher, "Developer") != pdu.User_Name)
                                        {
                                            System.Windows.MessageBox.Show("Invalid Cypher, PlayDesigner will close.");
                                        }
                                        else
                                        {
                                            // Only rows that pass the Cypher check get their
                                            // remaining columns mapped.
                                            pdu.Department = SQLRDR1["Department"].ToString().Trim();
                                            pdu.HardwareID = SQLRDR1["HardwareID"].ToString().Trim();
                                            if (SQLRDR1["CPU_ID"] != null)
                                                pdu.CPU_ID = SQLRDR1["CPU_ID"].ToString().Trim();
                                            if (SQLRDR1["CPU_Name"] != null)
                                                pdu.CPU_Name = SQLRDR1["CPU_Name"].ToString().Trim();
                                            if (SQLRDR1["CPU_Family"] != null)
                                                pdu.CPU_Family = SQLRDR1["CPU_Family"].ToString().Trim();
                                            if (SQLRDR1["CPU_Cores"] != null)
                                                pdu.CPU_Cores = SQLRDR1["CPU_Cores"].ToString().Trim();
                                            if (SQLRDR1["CPU_Score"] != null)
                                                pdu.CPU_Score = SQLRDR1["CPU_Score"].ToString().Trim();
                                            if (SQLRDR1["HDD_Serial"] != null)
                                                pdu.HDD_Serial = SQLRDR1["HDD_Serial"].ToString().Trim();
                                            if (SQLRDR1["HDD_Name"] != null)
                                                pdu.HDD_Name = SQLRDR1["HDD_Name"].ToString().Trim();
                                            if (SQLRDR1["HDD_Space"] != null)
                                                pdu.HDD_Space = SQLRDR1["HDD_Space"].ToString().Trim();
                                            if (SQLRDR1["HDD_ID"] != null)
                                                pdu.HDD_ID = SQLRDR1["HDD_ID"].ToString().Trim();
                                            if (SQLRDR1["BIOS_SM"] != null)
                                                pdu.BIOS_SM = SQLRDR1["BIOS_SM"].ToString().Trim();
                                            if (SQLRDR1["BIOS_Serial"] != null)
                                                pdu.BIOS_Serial = SQLRDR1["BIOS_Serial"].ToString().Trim();
                                            if (SQLRDR1["BIOS_Caption"] != null)
                                                pdu.BIOS_Caption = SQLRDR1["BIOS_Caption"].ToString().Trim();
                                            if (SQLRDR1["BIOS_Maker"] != null)
                                                pdu.BIOS_Maker = SQLRDR1["BIOS_Maker"].ToString().Trim();
                                            if (SQLRDR1["BIOS_ID"] != null)
                                                pdu.BIOS_ID = SQLRDR1["BIOS_ID"].ToString().Trim();
                                            if (SQLRDR1["SystemMemory"] != null)
                                                pdu.SystemMemory = SQLRDR1["SystemMemory"].ToString().Trim();

                                            pdu.UserLibrary = SQLRDR1["UserLibrary"].ToString().Trim();
                                            pdu.UserFeatures = SQLRDR1["UserFeatures"].ToString().Trim();
                                            pdu.UserClass = SQLRDR1["UserClass"].ToString().Trim();
                                            // This value is replaced a few lines below by either
                                            // the override or TrueUserType, so the UserType column
                                            // read here never reaches the caller.
                                            pdu.UserType = SQLRDR1["UserType"] != null ? SQLRDR1["UserType"].ToString().Trim() : "Rep";


                                            pdu.TrueUserType = SQLRDR1["TrueUserType"] != null ? SQLRDR1["TrueUserType"].ToString().Trim() : "Rep";
                                            // The main window's TrueUserType is updated for every
                                            // accepted row. After the loop it holds the last
                                            // accepted row's value, unless the multi-row branch
                                            // below resets it.
                                            mw.TrueUserType = pdu.TrueUserType;

                                            // Compared case-insensitively: developers always take
                                            // the configured UserTypeOverride, administrators take
                                            // it only when it is non-empty, and everyone else gets
                                            // TrueUserType. Example: "Administrator" with an empty
                                            // override stays "Administrator", with override "Rep"
                                            // becomes "Rep", and "Developer" with an empty
                                            // override gets an empty UserType.
                                            if(pdu.TrueUserType.ToUpper() =="DEVELOPER" || 
                                                (pdu.TrueUserType.ToUpper() == "ADMINISTRATOR" && mw.PlayDesignerConfigSettings.UserTypeOverride != string.Empty))
                                            {
                                                pdu.UserType = mw.PlayDesignerConfigSettings.UserTypeOverride;
                                            }
                                            else
                                                pdu.UserType = pdu.TrueUserType;

                                            if (SQLRDR1["RegNumber"] != null)
                                                pdu.RegNumber = SQLRDR1["RegNumber"].ToString().Trim();
                                            if (SQLRDR1["Version"] != null)
                                                pdu.Version = SQLRDR1["Version"].ToString().Trim();
                                            if (SQLRDR1["TimeStamp"] != null)
                                                pdu.TimeStamp = SQLRDR1["TimeStamp"].ToString().Trim();
                                            if (SQLRDR1["ActivityTimeStamp"] != null)
                                                pdu.ActivityTimeStamp = SQLRDR1["ActivityTimeStamp"].ToString().Trim();
                                            if (SQLRDR1["PriceAdjustment"] != null)
                                                pdu.PriceAdjustment = SQLRDR1["PriceAdjustment"].ToString().Trim();
                                            else
                                                pdu.PriceAdjustment = "1";
                                            if (SQLRDR1["Pricing"] != null)
                                                pdu.Pricing = SQLRDR1["Pricing"].ToString().Trim();
                                            else
                                                pdu.Pricing = "0";
                                            if (SQLRDR1["Active"] != null)
                                                pdu.Active = SQLRDR1["Active"].ToString().Trim();
                                            else
                                                pdu.Active = "0";
                                            if (SQLRDR1["AX"] != null)
                                                pdu.AX = SQLRDR1["AX"].ToString().Trim();
                                            else
                                                pdu.AX = "0";
                                            if (SQLRDR1["PM"] != null)
                                                pdu.PM = SQLRDR1["PM"].ToString().Trim();
                                            else
                                                pdu.PM = "0";

                                            // KCDDWG becomes true only for the exact trimmed text
                                            // "1"; "0", "", "true" or "2" all give false.
                                            if (SQLRDR1["KCDDWG"] != null)
                                                pdu.KCDDWG = (SQLRDR1["KCDDWG"].ToString().Trim() == "1" ? true : false);
                                            else
                                                pdu.KCDDWG = false;
                                            // Only rows that passed the Cypher check reach this
                                            // Add.
                                            UserInfo.Add(pdu);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // With exactly one accepted row, that object is returned as is.
                    if (UserInfo.Count == 1)
                    {
                        return pdu;
                    }
                    else //multiple records found
                    {
                        // Zero accepted rows also land here: the loop does nothing and the method
                        // falls through to return null. With several rows, they are scanned in
                        // reader order and the first that qualifies is returned.
                        foreach (Data_Structures.PlayDesignerUserExt pd in UserInfo)
                        {
                            string hdname = hardwareinfo.HDD_Name;
                            // A row with a specific disk name wins when its upper-cased HDD_Name
                            // equals the caller's HDD_Name as given, so the caller's value must
                            // already be upper case to match. A generic "HDD" row never takes this
                            // branch.
                            if (pd.HDD_Name.ToUpper() != "HDD" && pd.HDD_Name.ToUpper() == hdname) //have a named record that's different from the others, use it!
                            {
                                // Only this branch realigns mw.TrueUserType with the returned row.
                                // The generic-"HDD" branch leaves the value set by the last
                                // accepted row.
                                mw.TrueUserType = pd.TrueUserType;
                                return pd;
                            }
                            else if(pd.HDD_Name.ToUpper() == "HDD")
                            {
                                // A generic "HDD" row is returned only when its company
                                // abbreviation matches, case-insensitively, the RepAbbrev held by
                                // the DealerInformation singleton.
                                if(pd.Company_Abbrev.ToUpper() == Data_Structures.DealerInformation.Instance.RepAbbrev.ToUpper())
                                    return pd;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including ones raised by Security.Decrypt or a bad ID, return null.
                Console.WriteLine(String.Format("GetPlayDesignerUserData Error:\n\n{0}", ex.Message));
                return null;
            }
            if (ShowConsoleMessages == true)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("SQL Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("SQL Connection Open"));
            }
            // Reached when no accepted row qualified or the connection did not open; null is the
            // only not-found signal.
            return null;
        }

        /// <summary>
        /// Returns true when any row of a table whose name is decrypted at run time holds a code
        /// value that decrypts to an expected code. Table name, column names and the expected value
        /// are all kept encrypted and decrypted with the shared salt. The result also adjusts
        /// Security.ByteKey. Errors are logged and yield false.
        /// </summary>
        internal static bool GetPlayDesignerStatus()
        {
            bool playDesignerStatus = false;
            try
            {
                // salt_index keeps the decrypted ID of the most recent row read, not necessarily
                // the row that matched.
                int salt_index = 0;
                System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();

                // The table name is stored only in encrypted form and is decrypted with salt
                // before the query is built.
                string sql_SECRETKEYS_string = Security.Decrypt("Yb4NoKoIMCyg9vAwb8ZXBI==", salt);
                /* OPEN CONNECTION */
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // SELECT * reads every row; no filtering happens in SQL, and all matching
                        // is done in the loop.
                        string cmd = string.Format("SELECT * FROM [dbo].[{0}]", sql_SECRETKEYS_string);
                        using (SqlCommand SQLCMD1 = new SqlCommand(cmd, sqlConnection))
                        using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                        {
                            if (SQLRDR1 != null)
                            {
                                // The stopwatch times only the row loop, starting once the reader
                                // exists.
                                sw1.Start();
                                while (SQLRDR1.Read())
                                {
                                    // Column names and the expected code are decrypted with salt,
                                    // and the code's own key comes from another decrypted value.
                                    // These calls repeat for each row and give the same results
                                    // each time.
                                    string sql_ID_string = Security.Decrypt("ufvPB4rMehQxgt0W18oYtA==", salt);
                                    string sql_CODE_string = Security.Decrypt("SYeFL0zDS34=", salt);
                                    string rep_code = Security.Decrypt("DRz66ObUedI=", sql_CODE_string);
                                    string sql_CODEVALUE_string = Security.Decrypt("bU4OCAqLi4c=", salt);
                                    
                                    // Each row's ID cell is itself encrypted: it is decrypted and
                                    // parsed as an int. A non-numeric result throws and ends the
                                    // check with false.
                                    salt_index = Convert.ToInt32(Security.Decrypt(SQLRDR1[sql_ID_string].ToString().Trim(), salt));
                                    string dbvalue = SQLRDR1[sql_CODEVALUE_string].ToString().Trim();
                                    
                                    // playDesignerStatus only ever changes from false to true, so
                                    // one matching row among many is enough.
                                    if (Security.Decrypt(dbvalue, sql_CODE_string) == rep_code)
                                        playDesignerStatus = true;
                                }
                                sw1.Stop();
                                // On success ByteKey is set to the last row's decrypted ID; on
                                // failure it is incremented by one, so each failed check shifts
                                // ByteKey by a step.
                                if (playDesignerStatus) Security.ByteKey = salt_index;
                                else Security.ByteKey++;
                                // Writes the loop's elapsed time with the label "CallBack"; this
                                // only runs when a reader was obtained.
                                Utilities.WriteTimeToConsole(sw1, "CallBack");
                            }
                        }
                    }
                }
                // Unlike the other methods, this logging sits inside the try, so an exception
                // skips it.
                if (ShowConsoleMessages == true)
                {
                    if (sqlConnection.State == System.Data.ConnectionState.Closed)
                        Console.WriteLine(String.Format("SQL Connection Closed"));
                    else if (sqlConnection.State == System.Data.ConnectionState.Open)
                        Console.WriteLine(String.Format("SQL Connection Open"));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("GetPlayDesignerStatus Error:\n\n{0}", ex.Message));
            }
            return playDesignerStatus;
        }

        
        /// <summary>
        /// Returns the benchmark score for a CPU whose stored name contains CPU_Name, or "Unknown"
        /// when nothing matches or the query fails.
        /// </summary>
        public static string GetCPUScoreForCPUName(string CPU_Name)
        {
            string score = "Unknown";
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The wildcards are concatenated on the server around the bound parameter,
                        // so "i7-8700" matches any stored name containing that text. The % or _
                        // characters inside CPU_Name still act as LIKE wildcards. The database
                        // name is fixed in this query's text.
                        string CPU_NameSL = "SELECT [CPU_Name],[CPU_Score] FROM [Quavivan].[dbo].[CPUBenchmarks] where[CPU_Name] LIKE '%' + @CPU_Name + '%'";
                        using (SqlCommand SQLCMD1 = new SqlCommand(CPU_NameSL, sqlConnection))
                        {
                            // A null name becomes empty, which makes the pattern '%%' and matches
                            // every row.
                            SQLCMD1.Parameters.AddWithValue("@CPU_Name", (object)CPU_Name ?? string.Empty);
                            using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                            {
                                if (SQLRDR1 != null)
                                {
                                    while (SQLRDR1.Read())
                                    {
                                        // Each matching row overwrites score, so with several
                                        // matches the last one read wins. No ORDER BY is given, so
                                        // the server decides which row that is.
                                        score = SQLRDR1["CPU_Score"].ToString().Trim();
                                    }
                                }
                            }
                        }
                    }
                }
                // This state message is printed whether or not ShowConsoleMessages is set.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("SQL Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("SQL Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("GetCPUScoreForCPUName Error:\n\n{0}", ex.Message));
            }
            return score;
        }
        /// <summary>
        /// Loads the colour table into a dictionary keyed by a name built from the colour columns,
        /// keeping the first row for each key. Returns null on any exception.
        /// </summary>
        public static Dictionary<string, Data_Structures.ColorsType> GetColorsData(string tableName)
        {
            Dictionary<string, Data_Structures.ColorsType> Colors = new Dictionary<string, Data_Structures.ColorsType>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string cmd = string.Format("SELECT * FROM [Quavivan].[dbo].[{0}]", tableName);
                        using (SqlCommand SQLCMD1 = new SqlCommand(cmd, sqlConnection))
                        using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                        {
                            if (SQLRDR1 != null)
                            {
                                while (SQLRDR1.Read())
                                {
                                    Data_Structures.ColorsType cgdt = new Data_Structures.ColorsType();
                                    // A blank or non-numeric ID throws, and the whole method
                                    // returns null, discarding colours already read.
                                    cgdt.ID = Convert.ToInt32(SQLRDR1["ID"].ToString().Trim());
                                    cgdt.Marketing_Color = SQLRDR1["Marketing_Color"].ToString().Trim();
                                    cgdt.Color1 = SQLRDR1["Color1"].ToString().Trim();
                                    cgdt.Color2 = SQLRDR1["Color2"].ToString().Trim();
                                    cgdt.Color_Value = SQLRDR1["Color_Value"].ToString().Trim();
                                    string ClrName = string.Empty;
                                    // Key rules: both colours set gives "Color1|Color2" (e.g.
                                    // "Red|Blue"), only Color1 gives "Red", and neither colour but
                                    // a marketing name gives that name. A row with only Color2, or
                                    // with all three empty, keeps the empty key.
                                    if (cgdt.Color1 != string.Empty && cgdt.Color2 != string.Empty)
                                        ClrName = string.Format("{0}|{1}", cgdt.Color1, cgdt.Color2);
                                    else if (cgdt.Color1 != string.Empty && cgdt.Color2 == string.Empty)
                                        ClrName = string.Format("{0}", cgdt.Color1);
                                    else if (cgdt.Color1 == string.Empty && cgdt.Color2 == string.Empty && cgdt.Marketing_Color != string.Empty)
                                        ClrName = string.Format("{0}", cgdt.Marketing_Color);
                                    // Duplicate keys are skipped silently, so the first row read
                                    // for a name is kept and at most one row ends up under the
                                    // empty key.
                                    if (!Colors.ContainsKey(ClrName))
                                    {
                                        Colors.Add(ClrName, cgdt);
                                    }
                                }
                            }
                        }
                    }
                }
                // Logged unconditionally, as in GetCPUScoreForCPUName.
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("SQL Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("SQL Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("GetColorsData Error:\n\n{0}", ex.Message));
                return null;
            }
            return Colors;
        }
        /// <summary>
        /// Loads active sub-components keyed by AX_PartNumber, for lookups such as those in
        /// GetPlayDesignerSubAssemblies. Rows are read in ID order and the first row for each AX
        /// part number is kept. Any conversion failure returns null for the whole table.
        /// </summary>
        public static Dictionary<string, Data_Structures.PlayDesignerSubComponents> GetPlayDesignerSubComponents(string tableName)
        {
            Dictionary<string, Data_Structures.PlayDesignerSubComponents> SubComponentsDictionary = new Dictionary<string, Data_Structures.PlayDesignerSubComponents>();

            try
            {
                /* OPEN CONNECTION */
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Only rows whose Active column compares equal to '1' are read.
                        string cmd = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]", tableName);
                        using (SqlCommand SQLCMD1 = new SqlCommand(cmd, sqlConnection))
                        using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                        {
                            if (SQLRDR1 != null)
                            {
                                while (SQLRDR1.Read())
                                {
                                    Data_Structures.PlayDesignerSubComponents s = new Data_Structures.PlayDesignerSubComponents();
                                    s.ID = Convert.ToInt32(SQLRDR1["ID"].ToString().Trim());
                                    // These text columns are stored untrimmed, so the dictionary
                                    // key built from AX_PartNumber keeps any padding, and lookups
                                    // must use the exact stored text.
                                    s.PartNumber = SQLRDR1["PartNumber"].ToString();
                                    s.PD_PartNumber = SQLRDR1["PD_PartNumber"].ToString();
                                    s.AX_PartNumber = SQLRDR1["AX_PartNumber"].ToString();
                                    s.Description = SQLRDR1["Description"].ToString();
                                    s.SystemType = SQLRDR1["SystemType"].ToString();
                                    s.PrefixList = SQLRDR1["PrefixList"].ToString();
                                    s.Category = SQLRDR1["Category"].ToString();
                                    s.Price = Convert.ToDouble(SQLRDR1["Price"].ToString()); ;
                                    s.LegacyPrice = Convert.ToDouble(SQLRDR1["LegacyPrice"].ToString()); ;
                                    s.Active = Convert.ToInt32(SQLRDR1["Active"].ToString().Trim());
                                    //Load PlayDesignerSubComponents Table into Dictionary
                                    if(!SubComponentsDictionary.ContainsKey(s.AX_PartNumber))
                                        SubComponentsDictionary.Add(s.AX_PartNumber, s);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("GetPlayDesignerSubComponents Error:\n\n{0}", ex.Message));
                return null;
            }
            if (ShowConsoleMessages == true)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("SQL Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("SQL Connection Open"));
            }
            return SubComponentsDictionary;
        }

        /// <summary>
        /// Builds active sub-assemblies keyed by AX_SubAssemblyPN from a table in which each row
        /// links one sub-assembly to one sub-component with a quantity. Descriptions and prefixes
        /// come from the sub-component dictionary passed in. Repeated links for the same pair add
        /// their quantities. Returns null on any exception.
        /// </summary>
        public static Dictionary<string, Data_Structures.PlayDesignerSubAssemblies> GetPlayDesignerSubAssemblies(
            Dictionary<string, Data_Structures.PlayDesignerSubComponents> PD_SubComponentsDictionary, string tableName)
        {
            Dictionary<string, Data_Structures.PlayDesignerSubAssemblies> PD_SubAssembliesDictionary = 
                new Dictionary<string, Data_Structures.PlayDesignerSubAssemblies>();


            try
            {
                /* OPEN CONNECTION */
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string cmd = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID] ", tableName);
                        using (SqlCommand SQLCMD1 = new SqlCommand(cmd, sqlConnection))
                        using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                        {
                            if (SQLRDR1 != null)
                            {
                                while (SQLRDR1.Read())
                                {
                                    //If Subassembly NOT in the dictionary add it - then add SubComponent as well
                                    Data_Structures.PlayDesignerSubAssemblies sa = new Data_Structures.PlayDesignerSubAssemblies();
                                    // A fresh sa is built for every row. If it is the first row
                                    // for its AX_SubAssemblyPN, this object becomes the dictionary
                                    // entry; otherwise only its sub-component is merged into the
                                    // existing entry.
                                    sa.SubAssemblyPN = SQLRDR1["SubAssemblyPN"].ToString().Trim();
                                    sa.AX_SubAssemblyPN = SQLRDR1["AX_SubAssemblyPN"].ToString().Trim();
                                    // SubAssemblyName is kept untrimmed, unlike the part numbers.
                                    sa.SubAssemblyName = SQLRDR1["SubAssemblyName"] != null ? SQLRDR1["SubAssemblyName"].ToString() : SQLRDR1["SubAssemblyPN"].ToString();
                                    sa.SubComponentPN = SQLRDR1["SubComponentPN"].ToString().Trim();
                                    sa.PD_SubComponentPN = SQLRDR1["PD_SubComponentPN"].ToString().Trim();
                                    sa.AX_SubComponentPN = SQLRDR1["AX_SubComponentPN"].ToString().Trim();
                                    sa.Active = Convert.ToInt32(SQLRDR1["Active"].ToString().Trim());

                                    // sa was just created for this row, so this check and Add
                                    // start its own list with this row's sub-component.
                                    if (!sa.SubComponent_PN_List.Contains(sa.AX_SubComponentPN))
                                    {
                                        sa.SubComponent_PN_List.Add(sa.AX_SubComponentPN);
                                        // A blank quantity defaults to 1; any other text must
                                        // parse as a double or the method returns null. Example:
                                        // "2.5" gives 2.5 and "" gives 1.
                                        double Qty = SQLRDR1["SubComponentQty"].ToString() != string.Empty ? Convert.ToDouble(SQLRDR1["SubComponentQty"].ToString()) : 1;
                                        // A sub-component missing from the dictionary gets
                                        // description "---" and an empty prefix list, but is still
                                        // added.
                                        string Description = PD_SubComponentsDictionary.ContainsKey(sa.AX_SubComponentPN) ?
                                            PD_SubComponentsDictionary[sa.AX_SubComponentPN].Description : "---";
                                        string Prefix = PD_SubComponentsDictionary.ContainsKey(sa.AX_SubComponentPN) ?
                                            PD_SubComponentsDictionary[sa.AX_SubComponentPN].PrefixList : string.Empty;
                                        Data_Structures.PlayDesignerSubComponents s = new Data_Structures.PlayDesignerSubComponents()
                                        {
                                            ID = sa.ID,
                                            PartNumber = sa.SubComponentPN,
                                            AX_PartNumber = sa.AX_SubComponentPN,
                                            Description = Description,
                                            PrefixList = Prefix,
                                            Qty = Qty
                                        };
                                        sa.SubComponentList.Add(s);

                                        // The first row seen for a sub-assembly stores sa, which
                                        // already carries this row's sub-component.
                                        if (!PD_SubAssembliesDictionary.ContainsKey(sa.AX_SubAssemblyPN))
                                            PD_SubAssembliesDictionary.Add(sa.AX_SubAssemblyPN, sa);
                                        else if (PD_SubAssembliesDictionary.ContainsKey(sa.AX_SubAssemblyPN))
                                        {
                                            // Later rows either add a new sub-component to the
                                            // existing entry or, if that AX part number is already
                                            // listed, add to its quantity. Example: rows (A, X,
                                            // 2), (A, Y, blank), (A, X, 3) leave A with X at 5 and
                                            // Y at 1.
                                            if (!PD_SubAssembliesDictionary[sa.AX_SubAssemblyPN].SubComponent_PN_List.Contains(sa.AX_SubComponentPN))
                                            {
                                                PD_SubAssembliesDictionary[sa.AX_SubAssemblyPN].SubComponent_PN_List.Add(sa.AX_SubComponentPN);
                                                
                                                PD_SubAssembliesDictionary[sa.AX_SubAssemblyPN].SubComponentList.Add(s);
                                            }
                                            else
                                            {
                                                Data_Structures.PlayDesignerSubComponents scm = new Data_Structures.PlayDesignerSubComponents();
                                                // Finds the existing entry for this AX part number;
                                                // the scm placeholder stays in use only if none is
                                                // found.
                                                foreach (Data_Structures.PlayDesignerSubComponents jj in PD_SubAssembliesDictionary[sa.AX_SubAssemblyPN].SubComponentList)
                                                {
                                                    if (jj.AX_PartNumber == sa.AX_SubComponentPN)
                                                    {
                                                        scm = jj;
                                                        break;
                                                    }
                                                }
                                                // The quantity is merged only when the found entry
                                                // has a non-empty PartNumber. An entry whose
                                                // SubComponentPN column was empty keeps its first
                                                // quantity.
                                                if (scm.PartNumber != string.Empty)
                                                {
                                                    scm.Qty += s.Qty;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("GetPlayDesignerSubAssemblies Error:\n\n{0}", ex.Message));
                return null;
            }
            if (ShowConsoleMessages == true)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("SQL Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("SQL Connection Open"));
            }
            return PD_SubAssembliesDictionary;
        }

        /// <summary>
        /// Loads active distributor companies keyed by Company_Name, then loads active contacts and
        /// attaches each to its company by exact name match. Both queries run one after the other
        /// on one connection, and contacts are attached after that connection is disposed. Returns
        /// null on any exception.
        /// </summary>
        public static Dictionary<string, Data_Structures.DistributorCompany> GetDistributorInformation(string DistributorCompanyTable, string DistributorContactTable)
        {
            Dictionary<string, Data_Structures.DistributorCompany> DistributorDictionary = new Dictionary<string, Data_Structures.DistributorCompany>();
            List<Data_Structures.DistributorContact> DistributorContacts = new List<Data_Structures.DistributorContact>();
            try
            {
                /* OPEN CONNECTION */
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string cmd = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]", DistributorCompanyTable);
                        using (SqlCommand SQLCMD1 = new SqlCommand(cmd, sqlConnection))
                        using (SqlDataReader SQLRDR1 = SQLCMD1.ExecuteReader())
                        {
                            if (SQLRDR1 != null)
                            {
                                while (SQLRDR1.Read())
                                {
                                    Data_Structures.DistributorCompany d = new Data_Structures.DistributorCompany();
                                    d.ID = SQLRDR1["ID"].ToString().Trim();
                                    d.Company_Name = SQLRDR1["Company_Name"].ToString().Trim();
                                    d.Company_Name_Abbrev = SQLRDR1["Company_Name_Abbrev"].ToString().Trim();
                                    d.Company_Logo_Filename = SQLRDR1["Company_Logo_Filename"].ToString().Trim();
                                    // Adjustment factors default to 1 when the column is NULL, and
                                    // a non-NULL value must parse as a double.
                                    d.DiscountAdjustment = SQLRDR1["DiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(SQLRDR1["DiscountAdjustment"].ToString().Trim()) : 1;
                                    d.SFDiscountAdjustment = SQLRDR1["SFDiscountAdjustment"] != DBNull.Value ? Convert.ToDouble(SQLRDR1["SFDiscountAdjustment"].ToString().Trim()) : 1;

                                    // Companies are keyed by trimmed Company_Name. A second active
                                    // row with the same name is logged and dropped, so the lowest
                                    // ID wins.
                                    if (!DistributorDictionary.ContainsKey(d.Company_Name))
                                        DistributorDictionary.Add(d.Company_Name, d);
                                    else
                                        Console.WriteLine(string.Format("Duplicate record detected ({0})", d.Company_Name));
                                }
                            }
                        }
                        // The first reader has been disposed by its using block before this
                        // command runs, since a connection normally allows only one open reader at
                        // a time.
                        string cmd2 = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]", DistributorContactTable);
                        using (SqlCommand SQLCMD2 = new SqlCommand(cmd2, sqlConnection))
                        using (SqlDataReader SQLRDR2 = SQLCMD2.ExecuteReader())
                        {
                            if (SQLRDR2 != null)
                            {
                                while (SQLRDR2.Read())
                                {
                                    Data_Structures.DistributorContact c = new Data_Structures.DistributorContact();
                                    c.ID = SQLRDR2["ID"].ToString().Trim();
                                    c.Company_Name = SQLRDR2["Company_Name"].ToString().Trim();
                                    c.Contact_Address = SQLRDR2["Contact_Address"].ToString().Trim();
                                    c.Contact_City = SQLRDR2["Contact_City"].ToString().Trim();
                                    c.Contact_State = SQLRDR2["Contact_State"].ToString().Trim();
                                    c.Contact_Zip = SQLRDR2["Contact_Zip"].ToString().Trim();
                                    c.Contact_Country = SQLRDR2["Contact_Country"].ToString().Trim();
                                    c.Contact_First_Name = SQLRDR2["Contact_First_Name"].ToString().Trim();
                                    c.Contact_Last_Name = SQLRDR2["Contact_Last_Name"].ToString().Trim();
                                    c.Contact_Phone = SQLRDR2["Contact_Phone"].ToString().Trim();
                                    c.Contact_Cell = SQLRDR2["Contact_Cell"].ToString().Trim();
                                    c.Contact_Fax = SQLRDR2["Contact_Fax"].ToString().Trim();
                                    c.Contact_Email = SQLRDR2["Contact_Email"].ToString().Trim();

                                    // Contacts are only collected here; they are matched to
                                    // companies after both queries finish.
                                    DistributorContacts.Add(c);
                                }
                            }
                        }
                    }
                    // A contact whose Company_Name does not exactly equal a loaded company's key,
                    // including one belonging to an inactive company, is dropped. Within a
                    // company, contacts are keyed by "First Last" (first "A", last "B" gives "A
                    // B"), and a later contact with the same full name is ignored. Both names
                    // blank gives the key " ".
                    foreach (Data_Structures.DistributorContact dc in DistributorContacts)
                    {
                        if (DistributorDictionary.ContainsKey(dc.Company_Name))
                        {
                            string ContactName = string.Format("{0} {1}", dc.Contact_First_Name, dc.Contact_Last_Name);
                            if (!DistributorDictionary[dc.Company_Name].Contacts.ContainsKey(ContactName))
                                DistributorDictionary[dc.Company_Name].Contacts.Add(ContactName, dc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("GetDistributorInformation Error:\n\n{0}", ex.Message));
                return null;
            }
            if (ShowConsoleMessages == true)
            {
                if (sqlConnection.State == System.Data.ConnectionState.Closed)
                    Console.WriteLine(String.Format("SQL Connection Closed"));
                else if (sqlConnection.State == System.Data.ConnectionState.Open)
                    Console.WriteLine(String.Format("SQL Connection Open"));
            }
            return DistributorDictionary;
        }
    }
}
