/*
 * Holds the database layer's shared connection settings, plus helpers that delete freight and
 * override-log rows, convert dates, run SQL script files and copy a table's column layout into a
 * new table. Static initializers derive a salt and decrypt four app settings with it, then build
 * the one connection string every method uses. Most methods open their own connection inside a
 * using block, log failures to the console and report them by a bool result, a null or empty
 * return, or nothing at all. RunSQLScript instead reuses the static sqlConnection field and
 * reports its outcome through message boxes. To copy a table, call GetTableSchema, pass its result
 * to GenerateCreateTableScript, then run the script.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using System.Windows;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        #region security changes

        /// <summary>
        /// Static initializers run in textual order, so sbase, sb1, sb2 and sb3 must stay above
        /// salt, and salt above the decrypt fields; moving salt lower would pass null to
        /// Security.Decrypt.
        /// </summary>
        private static string sbase = "SaltPartOne!SaltPartTwo!";
        private static string[] sb1 = sbase.Split('!');
        /// <summary>
        /// Drops the first character of the first '!'-separated part and puts 'k' in its place.
        /// </summary>
        private static string sb2 = "k" + sb1[0].Substring(1, sb1[0].Length - 1);
        /// <summary>
        /// Format swaps the argument order, so 'c' goes first and the second part, minus its first
        /// character, follows it.
        /// </summary>
        private static string sb3 = String.Format("{1}{0}", sb1[1].Substring(1, sb1[1].Length - 1), 'c');

        /// <summary>
        /// Joins the two rebuilt parts in the order sb2 then sb3; this value is the key passed to
        /// every Decrypt call below.
        /// </summary>
        private static string salt = string.Format("{1}{0}", sb3, sb2);


        //Database credentials hidden

        private static string _SRVDC = Security.Decrypt(System.Configuration.ConfigurationSettings.AppSettings["S"].ToString(), salt);
        /// <summary>
        /// If the "S", "D", "U" or "P" app setting is missing, the indexer returns null and
        /// ToString throws, which fails the type initializer and makes every member of this class
        /// unusable.
        /// </summary>
        private static string _DBDC = Security.Decrypt(System.Configuration.ConfigurationSettings.AppSettings["D"].ToString(), salt);
        private static string _UDC = Security.Decrypt(System.Configuration.ConfigurationSettings.AppSettings["U"].ToString(), salt);
        private static string _PDC = Security.Decrypt(System.Configuration.ConfigurationSettings.AppSettings["P"].ToString(), salt);
        #endregion

        /// <summary>
        /// Encrypt=True with TrustServerCertificate=False requires TLS and a certificate the client
        /// accepts, and Connection Timeout=30 limits each Open call to 30 seconds.
        /// </summary>
        private static string _SQL_Connection_String = string.Format("Server={0}; Database={1}; UID={2}; Pwd={3};Encrypt=True; TrustServerCertificate=False; Connection Timeout=30;", _SRVDC, _DBDC, _UDC, _PDC);

        /// <summary>
        /// Delay in milliseconds before DeleteRecordsByCostCode retries its ID lookup.
        /// </summary>
        private static int _repeatTime = 200;
        private static bool _debugBeep = true;

        /// <summary>
        /// Shared by RunSQLScript, which replaces and disposes it on each call.
        /// </summary>
        private static SqlConnection sqlConnection = new SqlConnection();
        private static bool ShowConsoleMessages = false;
        public static int Pricing_TimeStamp = 0;
        private static List<PlayDesignerData.SpecLookupData> _PlayDesignerSpecLinks = new List<PlayDesignerData.SpecLookupData>();
        private static Dictionary<string, PlayDesigner.Data_Structures.UserType> _PlayDesignerUsers = new Dictionary<string, PlayDesigner.Data_Structures.UserType>();

        //Quote Functions
        private UserType PlayDesignerUser = new UserType();
        
        //Quote Data Sources
        private static Dictionary<string, Dictionary<string, string>> QuoteDataSource = new Dictionary<string, Dictionary<string, string>>() {
            {"PDQuotes", new Dictionary<string, string>(){{ "Quotes", "PDQuotes" },
                                                            {"Details", "PDQuoteDetails"},
                                                            {"Components", "PDQuoteComponents"},
                                                            { "Shipping", "PDQuotesShipping" }}},
             {"PDRepQuotes", new Dictionary<string, string>(){{ "Quotes", "PDRepQuotes" },
                                                               {"Details", "PDRepQuoteDetails"},
                                                               {"Components", "PDRepQuoteComponents"},
                                                               { "Shipping", "PDRepQuotesShipping" }}},
             {"PDQuotes.Archive", new Dictionary<string, string>(){{ "Quotes", "PDQuotes.Archive" },
                                                                   {"Details", "PDQuoteDetails.Archive"},
                                                                   {"Components", "PDQuoteComponents.Archive"},
                                                                   { "Shipping", "PDQuotesShipping.Archive" }}},
             {"PDRepQuotes.Archive", new Dictionary<string, string>(){{ "Quotes", "PDRepQuotes.Archive" },
                                                                      {"Details", "PDRepQuoteDetails.Archive"},
                                                                      {"Components", "PDRepQuoteComponents.Archive"},
                                                                      { "Shipping", "PDRepQuotesShipping.Archive" }}},
             {"PDQuotes.PCD", new Dictionary<string, string>(){{ "Quotes", "PDQuotes.PCD" },
                                                               {"Details", "PDQuoteDetails.PCD"},
                                                               {"Components", "PDQuoteComponents.PCD"},
                                                               { "Shipping", "PDQuotesShipping.PCD" }}}
        };

        private static string _FGD_TableName = "FreightGroupData";

        //Freight Data Delete functions
        internal static bool DeleteFreightDatabyGroupName(string GroupName)
        {

            // Returns true when the delete runs, even if it matches no rows, and false after
            // logging any exception, such as a failed Open.
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    string SQLStatement = String.Empty;                    
                    string TableName = "FreightData";
                    SQLStatement = String.Format("DELETE FROM [dbo].[{0}] WHERE [Type] = @GroupName;", TableName);

                    using (SqlCommand command = new SqlCommand(SQLStatement, connection))
                    {
                        // A null group name is sent as an empty string, so it matches rows whose
                        // Type is empty.
                        command.Parameters.AddWithValue("@GroupName", GroupName ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("DeleteFreightDatabyGroupName Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Deletes each listed row by ID, one command per row on a single open connection. There is
        /// no transaction, so if a later delete throws, the earlier ones stay committed and the
        /// method still returns false. An empty list returns true without sending any statement; a
        /// null list throws inside the try and returns false.
        /// </summary>
        internal static bool DeleteFreightGroupData(List<FreightGroupData> freightGroupDataToDelete)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    string SQLStatement = String.Empty;
                    string TableName = FGD_TableName;
                    foreach (FreightGroupData fgd in freightGroupDataToDelete)
                    {
                        // The statement is the same on every pass; only the @ID value changes per
                        // row.
                        SQLStatement = String.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", TableName);

                        using (SqlCommand command = new SqlCommand(SQLStatement, connection))
                        {
                            // The ID is sent as a string, so SQL Server converts it for comparison
                            // against the ID column.
                            command.Parameters.AddWithValue("@ID", Convert.ToString((object)fgd.ID));
                            command.ExecuteNonQuery();
                        }
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("DeleteFreightGroupData Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Works the same way as DeleteFreightGroupData but targets FreightRepData: one delete per
        /// ID, no transaction, true on success and false after logging an exception.
        /// </summary>
        internal static bool DeleteFreightRepData(List<FreightRepData> freightRepDataToDelete)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    string SQLStatement = String.Empty;                    
                    string TableName = "FreightRepData";
                    foreach (FreightRepData frd in freightRepDataToDelete)
                    {
                        SQLStatement = String.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", TableName);

                        using (SqlCommand command = new SqlCommand(SQLStatement, connection))
                        {
                            command.Parameters.AddWithValue("@ID", Convert.ToString((object)frd.ID));
                            command.ExecuteNonQuery();
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("DeleteFreightRepData Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Removes every FreightGroupData row in the named freight group with a single statement,
        /// returning false only if an exception is thrown.
        /// </summary>
        internal static bool DeleteFreightGroupDataByGroup(string GroupName)
        {

            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    string SQLStatement = String.Empty;                    
                    string TableName = FGD_TableName;
                    SQLStatement = String.Format("DELETE FROM [dbo].[{0}] WHERE [FreightGroup] = @GroupName;", TableName);

                    using (SqlCommand command = new SqlCommand(SQLStatement, connection))
                    {
                        command.Parameters.AddWithValue("@GroupName", GroupName ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("DeleteFreightGroupDataByGroup Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Same as DeleteFreightGroupDataByGroup but clears the group's rows from FreightRepData.
        /// </summary>
        internal static bool DeleteFreightRepDataByGroup(string GroupName)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    string SQLStatement = String.Empty;                    
                    string TableName = "FreightRepData";
                    SQLStatement = String.Format("DELETE FROM [dbo].[{0}] WHERE [FreightGroup] = @GroupName;", TableName);

                    using (SqlCommand command = new SqlCommand(SQLStatement, connection))
                    {
                        command.Parameters.AddWithValue("@GroupName", GroupName ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("DeleteFreightRepDataByGroup Error:\n\n{0}", ex.Message));
                return false;
            }
        }

        //Quote Deletion for V7
        public static void DeleteRecordsByCostCode(string CostCode)
        {
            // Only an empty string skips the work; a null CostCode is not equal to String.Empty
            // and still proceeds.
            if(CostCode != String.Empty)
            {
                try
                {
                    using (SqlConnection con = new SqlConnection(_SQL_Connection_String))
                    {
                        con.Open();

                        /*Set SQL Statement*/
                        var SQLStatement1 = String.Empty;                        
                        var TableName = "PlayDesignerOverrideLog";
                        // Switches this connection to the Quavivan database, so the unqualified
                        // [dbo] table name in the deletes below resolves there.
                        SQLStatement1 = String.Format("USE [Quavivan]");
                        SqlCommand Command1 = new SqlCommand(SQLStatement1, con);
                        Command1.ExecuteNonQuery();

                        /******Delete Override Log ******/
                        List<string> IDs = GetIDofRecordsWithCostCode(CostCode);
                        // A null lookup result triggers one retry after _repeatTime milliseconds,
                        // beeping first when _debugBeep is set; if the retry is also null, an
                        // empty list is used and nothing is deleted.
                        if (IDs == null)
                        {
                            System.Threading.Thread.Sleep(_repeatTime);
                            if (_debugBeep) { System.Console.Beep(); }

                            IDs = GetIDofRecordsWithCostCode(CostCode) ?? new List<string>();
                        }

                        // Each ID is deleted with its own command and no transaction, so an
                        // exception partway leaves the earlier rows deleted; the catch only logs
                        // it, and the caller is not told.
                        foreach (string ID in IDs)
                        {
                            //Set SQL Statement
                            SQLStatement1 = String.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", TableName);
                            SqlCommand Command2 = new SqlCommand(SQLStatement1, con);
                            Command2.Parameters.AddWithValue("@ID", ID ?? string.Empty);
                            Command2.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(String.Format("DeleteRecordsByCostCode Error:\n\n{0}", ex.Message));
                }
            }
        }

        #region MyRegion
        //Data Conversion functions
        private static DateTime ConvertStringToDateTime(string dateTime)
        {
            // A default DateTime, equal to DateTime.MinValue, is returned when the string cannot
            // be parsed.
            DateTime dt = new DateTime();

            try
            {
                // Parsing uses the current culture, so a string such as "03/04/2020" gives a
                // different day and month under different regional settings.
                dt = Convert.ToDateTime(dateTime);
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("ConvertStringToDateTime Error:\n\n{0}", ex.Message));
            }

            return dt;
        }

        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // The epoch is marked as UTC so that ToLocalTime shifts it by the machine's offset;
            // for example, 86400 seconds gives 1970-01-02 00:00 UTC, then local time.
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);

            try
            {
                dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            }
            catch (Exception ex)
            {
                // On failure, for example a value too large for AddSeconds, the unshifted UTC
                // epoch is returned instead of a local time.
                Console.WriteLine(String.Format("UnixTimeStampToDateTime Error:\n\n{0}", ex.Message));
            }

            return dateTime;
        }
        #endregion

        //Ukraine Functions
        //Read SQL Script and run against database
        internal static void RunSQLScript(string SQLScriptFullPath)
        {
            try
            {
                // Replaces the shared static connection. The using block below disposes it after
                // the script runs, but only if OpenSQLConnection returns true.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using(sqlConnection)
                    {
                        string script = File.ReadAllText(SQLScriptFullPath);
                        // GO is a client batch separator, not T-SQL, so the script is split on
                        // lines that hold only GO, in any case and with optional surrounding
                        // whitespace. For example, "CREATE ...\nGO\nINSERT ..." becomes two
                        // batches.
                        IEnumerable<string> commandStrings = Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                        foreach (string commandString in commandStrings)
                        {
                            // Whitespace-only pieces, such as the text after a final GO, are
                            // skipped because an empty command cannot be executed.
                            if (commandString.Trim() != "")
                            {
                                new SqlCommand(commandString, sqlConnection).ExecuteNonQuery();
                            }
                        }
                        // Shown only after every batch has run. A failing batch throws a
                        // SqlException and stops the rest, though batches already run stay
                        // applied.
                        MessageBox.Show($"The Database updated successfully.");
                    }
                    
                }
            }
            catch (SqlException ex)
            {
                // Only SQL errors are caught here; a missing or unreadable script file propagates
                // to the caller after the finally block runs.
                MessageBox.Show($"Error running SQL Script.\n{ex.Message}", "SQL Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Logs the shared connection's final state: Closed after the using block has
                // disposed it, or Open when a caught SQL error ends the run inside the block.
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine($"SQL Connection Closed");
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine($"SQL Connection Open");

            }
        }

        //***For Quote Check Tool ***
        //Update a table
        public static void UpdateTableField(string tableName, string fieldName, string fieldValue, string WhereField, string WhereValue)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                {
                    connection.Open();

                    //Set SQL Statement
                    string sql = $"UPDATE [dbo].{QuoteIdentifier(tableName)} SET {QuoteIdentifier(fieldName)} = @fieldValue WHERE {QuoteIdentifier(WhereField)} = @whereValue;";

                    SqlCommand command = new SqlCommand(sql, connection);

                    using (command)
                    {
                        command.Parameters.AddWithValue("@fieldValue", fieldValue);
                        // A null where-value is sent as an empty string, so it updates rows whose
                        // key field is empty.
                        command.Parameters.AddWithValue("@whereValue", WhereValue ?? string.Empty);

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller cannot tell whether any row changed.
                Console.WriteLine(String.Format("UpdateTableField Error:\n\n{0}", ex.Message));
            }
        }
        //Wrap an identifier in brackets, doubling any closing bracket inside it
        private static string QuoteIdentifier(string name)
        {
            // For example, "a]b" becomes "[a]]b]" and null becomes "[]", so a name cannot close
            // the bracket early.
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
        //Get Table Schema
        public static DataTable GetTableSchema(string tableName)
        {
            SqlConnection con = new SqlConnection(_SQL_Connection_String);
            // OpenSQLConnection decides whether to continue; the schema query itself runs on a
            // second connection opened below.
            if (OpenSQLConnection(con))
            {
                try
                {
                    // An empty name throws here, is caught by the outer catch and makes the method
                    // return null.
                    if (string.IsNullOrEmpty(tableName))
                        throw new ArgumentException("Table name cannot be null or empty.", nameof(tableName));

                    DataTable schema = new DataTable();

                    try
                    {
                        using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                        {
                            connection.Open();
                            // The restriction array follows the Columns collection's order
                            // (catalog, schema, table, column), so only the table name filters the
                            // rows. Each row carries COLUMN_NAME, DATA_TYPE, IS_NULLABLE and the
                            // length, precision and scale fields that GenerateCreateTableScript
                            // reads.
                            schema = connection.GetSchema("Columns", new string[] { null, null, tableName, null });                            
                        }
                    }
                    catch (SqlException ex)
                    {
                        Console.WriteLine("SQL Error: " + ex.Message);
                        // The inner catches log the specific error and rethrow it, so the outer
                        // catch can log a general message and the method returns null.
                        throw;
                    }
                    catch (InvalidOperationException ex)
                    {
                        Console.WriteLine("Invalid Operation: " + ex.Message);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                        throw;
                    }

                    return schema;
                }
                catch
                {
                    Console.WriteLine(String.Format("Error in function GetTableSchema"));
                }
            }

            return null;

        }
        //Get a list of all tables in a database
        public static DataTable GetTableList()
        {
            // Starts as an empty table, so a failure returns an empty DataTable rather than null,
            // unlike GetTableSchema.
            DataTable schema = new DataTable();

            SqlConnection con = new SqlConnection(_SQL_Connection_String);
            if (OpenSQLConnection(con))
            {
                try
                {
                    try
                    {
                        using (SqlConnection connection = new SqlConnection(_SQL_Connection_String))
                        {
                            connection.Open();
                            // The Tables collection lists both base tables and views, with a
                            // TABLE_TYPE column that tells them apart.
                            schema = connection.GetSchema(@"Tables");                            
                        }
                    }
                    catch (SqlException ex)
                    {
                        Console.WriteLine("SQL Error: " + ex.Message);
                        throw;
                    }
                    catch (InvalidOperationException ex)
                    {
                        Console.WriteLine("Invalid Operation: " + ex.Message);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                        throw;
                    }
                }
                catch
                {
                    Console.WriteLine(String.Format("Error in function GetTableList"));
                }
            }

            return schema;            
        }
        //Method to Generate scrupt to create a table
        public static string GenerateCreateTableScript(DataTable schemaTable, string newTableName)
        {
            // Builds the statement by appending one line per schema row in row order, then a
            // primary key clause on [ID], so the source table must have a column named ID.
            string script = $"CREATE TABLE [dbo].{QuoteIdentifier(newTableName)}(\n";

            //Loop through column of new table
            foreach (DataRow columnRow in schemaTable.Rows)
            {
                string columnName = columnRow["COLUMN_NAME"].ToString();
                string dataType = columnRow["DATA_TYPE"].ToString();
                // Only the exact text "YES" marks a column nullable; every other value, including
                // an empty one, gives NOT NULL.
                bool isNullable = columnRow["IS_NULLABLE"].ToString() == "YES" ? true :
                                  columnRow["IS_NULLABLE"].ToString() != String.Empty ? false : false;

                // The type name is bracketed too, for example [nvarchar], which SQL Server accepts
                // for built-in type names.
                script += $"\t{QuoteIdentifier(columnName)} {QuoteIdentifier(dataType)}";

                // Include size, precision, and scale based on the data type
                switch (dataType)
                {
                    case "nvarchar":
                    case "varchar":
                    case "char":
                        string maxLength = columnRow["CHARACTER_MAXIMUM_LENGTH"].ToString();
                        // A length of -1 in the schema means max, so nvarchar with -1 becomes
                        // [nvarchar](max), and with 50 becomes [nvarchar](50).
                        script += maxLength == "-1" ? "(max)" : $"({maxLength})";
                        break;
                    case "decimal":
                        string precision = columnRow["NUMERIC_PRECISION"].ToString();
                        string scale = columnRow["NUMERIC_SCALE"].ToString();
                        // For example, precision 18 and scale 2 give "(18, 2)".
                        script += $"({precision}, {scale})";
                        break;
                    case "time":
                        string timePrecision = columnRow["DATETIME_PRECISION"].ToString();
                        if (!string.IsNullOrEmpty(timePrecision))
                        {
                            // The time precision is written only when the schema supplies one;
                            // otherwise the server default applies.
                            script += $"({timePrecision})";
                        }
                        break;
                    case "datetime":
                    case "smalldatetime":
                        // No additional properties needed for these data types
                        break;
                }                       

                // Types not named in the switch, such as int or bit, get no size suffix.
                script += $" {(isNullable ? "NULL" : "NOT NULL")},\n"; // Set NULLable based on column property
            }

            // Each column line ends in a newline, so this trim removes nothing and the last
            // column's comma remains to separate it from the CONSTRAINT clause.
            script = script.TrimEnd(',', ' ');

            // The key is named "PK_" plus the new table name, quoted, so it follows the new
            // table's name rather than the source table's.
            script += $"CONSTRAINT {QuoteIdentifier("PK_" + newTableName)} PRIMARY KEY CLUSTERED\n";
            script += $"(\n";
            script += $"\t[ID] ASC\n";
            script += $")WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON, OPTIMIZE_FOR_SEQUENTIAL_KEY = OFF) ON [PRIMARY]\n";
            script += $") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]\n";
            script += $"GO\n\n";

            return script;
        }
        //Method to create the new table
        public static void CreateTable(string createTableScript)
        {
            // The script runs as one command, and the using block disposes the connection only
            // when OpenSQLConnection returns true.
            SqlConnection conn = new SqlConnection(_SQL_Connection_String);
            if (OpenSQLConnection(conn))
            {
                try
                {
                    using (conn)
                    {
                        using (SqlCommand createConnection = new SqlCommand(createTableScript, conn))
                        {
                            createConnection.ExecuteNonQuery();
                        }                        
                    }
                }
                catch
                {
                    // Errors are only logged, so the caller is not told whether the table was
                    // created.
                    Console.WriteLine(String.Format("Error in function CreateTable"));
                }
            }
        }
        
    }
}
