/*
 * Loads freight, distributor-contact, designer, user and status reference data from SQL Server
 * tables into in-memory dictionaries and lists. Each loader takes the same path: it replaces the
 * shared static sqlConnection with a new connection built from _SQL_Connection_String, opens it
 * through OpenSQLConnection, runs a SELECT, maps each row's trimmed column text onto a data
 * object, and then keys, groups or appends that object. The using block disposes the shared
 * connection, so code that reads sqlConnection.State afterwards sees whichever connection the
 * latest loader assigned. Most loaders print an exception's message to the console and return
 * null, but two return partial results instead and one lets exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Data;
using System.Data.SqlClient;
using System.Management;
using System.Linq;
using System.Speech.Synthesis;
using Ionic.Zip;
using Microsoft.Win32;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector = System.Windows.Vector;

using SQLTables;
using StringHelper;
using PlayDesigner.Data_Structures;
using Newtonsoft.Json.Serialization;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        #region - Public 
        #region _Freight
        /// <summary>
        /// Builds a lookup keyed by the trimmed Type column, stored on each FreightData as
        /// GroupName. Returns an empty dictionary when the table has no rows or the connection does
        /// not open, and null when any query or conversion step throws.
        /// </summary>
        internal static Dictionary<string, FreightData> GetFreightData(string tableName)
        {
            // Created before the try block, so a connection that fails to open still yields this
            // empty dictionary rather than null.
            Dictionary<string, FreightData> _FreightData = new Dictionary<string, FreightData>();
            try
            {
                // Assigns the class-wide static field rather than a local, so every loader in this
                // class overwrites the connection that the previous call left behind.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    // Wrapping the already-opened field in using disposes it when the block ends,
                    // which closes the connection even when a row conversion throws part-way
                    // through the read.
                    using (sqlConnection)
                    {
                        // The query names the table with a three-part [database].[dbo].[table]
                        // identifier taken from _DBDC. The sales and user loaders further down use
                        // only [dbo].[table], which resolves against the connection's default
                        // database.
                        string strSQL =
                                string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand _sqlCommand = new SqlCommand(strSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        FreightData freight = new FreightData();

                                        // Each numeric column is read as text and then converted.
                                        // A DBNull becomes an empty string through ToString, and
                                        // Convert.ToInt32 throws on that, which sends the whole
                                        // call to the catch block and a null result.
                                        freight.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        freight.GroupName = reader["Type"].ToString().Trim();
                                        freight.Active = Convert.ToInt32(reader["Active"].ToString().Trim());
                                        freight.UserDeletable = Convert.ToInt32(reader["UserDeletable"].ToString().Trim());
                                        freight.UserModifiable = Convert.ToInt32(reader["UserModifiable"].ToString().Trim());
                                        
                                        #region _add data to Dictionary

                                        // When two rows share a Type, only the first one read is
                                        // kept. For example, rows (ID 1, "LTL") and (ID 7, "LTL")
                                        // leave a single "LTL" entry that holds ID 1.
                                        if (!_FreightData.ContainsKey(freight.GroupName))
                                            _FreightData.Add(freight.GroupName, freight);

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. Any rows already added are discarded because null is
                // returned in place of the dictionary.
                Console.WriteLine(string.Format("GetFreightData Error:\n\n{0}", ex.Message));
                return null;
            }

            return _FreightData;
        }

        /// <summary>
        /// Groups every row by its FreightGroup column, so no row is dropped the way duplicate keys
        /// are dropped in GetFreightData. Each list keeps the order in which the reader returned
        /// the rows.
        /// </summary>
        internal static Dictionary<string, List<FreightGroupData>> GetFreightGroupData(string tableName)
        {
            Dictionary<string, List<FreightGroupData>> _FreightGroupData = new Dictionary<string, List<FreightGroupData>>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string strSQL =
                                string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand _sqlCommand = new SqlCommand(strSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        FreightGroupData freight = new FreightGroupData();

                                        freight.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        freight.FreightGroup = reader["FreightGroup"].ToString().Trim();
                                        freight.Min = Convert.ToDouble(reader["Min"].ToString().Trim());
                                        freight.Max = Convert.ToDouble(reader["Max"].ToString().Trim());
                                        freight.FreightQuote = reader["FreightQuote"].ToString().Trim();

                                        #region _add data to Dictionary of List

                                        // The first row seen for a group creates a one-item list
                                        // and later rows append to it. For example, rows in groups
                                        // A, B, A produce "A" → [row1, row3] and "B" → [row2].
                                        if (!_FreightGroupData.ContainsKey(freight.FreightGroup))
                                        {
                                            _FreightGroupData.Add(freight.FreightGroup, new List<FreightGroupData> { freight });
                                        }
                                        else
                                        {
                                            _FreightGroupData[freight.FreightGroup].Add(freight);
                                        }                                            

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightGroupData Error:\n\n{0}", ex.Message));
                return null;
            }

            return _FreightGroupData;
        }

        /// <summary>
        /// Builds a two-level lookup: the outer key is FreightGroup and the inner key is Abbrev,
        /// giving each FreightRepData under its group.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, FreightRepData>> GetFreightRepData(string tableName)
        {
            Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepData = new Dictionary<string, Dictionary<string, FreightRepData>>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string strSQL =
                                string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand _sqlCommand = new SqlCommand(strSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        FreightRepData freight = new FreightRepData();

                                        freight.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        freight.FreightGroup = reader["FreightGroup"].ToString().Trim();
                                        freight.Abbrev = reader["Abbrev"].ToString().Trim();
                                        freight.AccountNum = reader["AccountNum"].ToString().Trim();
                                        freight.Territories = reader["Territories"].ToString().Trim();


                                        #region _add data to Dictionary of Dictionary

                                        // A new group starts with an inner dictionary that already
                                        // holds this row under its Abbrev.
                                        if (!_FreightRepData.ContainsKey(freight.FreightGroup))
                                        {
                                            _FreightRepData.Add(freight.FreightGroup, new Dictionary<string, FreightRepData>() { { freight.Abbrev, freight } });
                                        }
                                        else
                                        {
                                            // Inside an existing group, a repeated Abbrev is
                                            // ignored, so the first row read wins. The same Abbrev
                                            // under different groups is stored once per group.
                                            if (!_FreightRepData[freight.FreightGroup].ContainsKey(freight.Abbrev))
                                                _FreightRepData[freight.FreightGroup].Add(freight.Abbrev, freight);
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightRepData Error:\n\n{0}", ex.Message));
                return null;
            }

            return _FreightRepData;
        }

        #region - Lists

        /// <summary>
        /// Same column mapping as GetFreightData, but every row is appended, so duplicate Type
        /// values are all kept in reader order.
        /// </summary>
        internal static List<FreightData> GetFreightData_List(string tableName)
        {
            List<FreightData> _FreightData = new List<FreightData>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string strSQL =
                                string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand _sqlCommand = new SqlCommand(strSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        FreightData freight = new FreightData();

                                        freight.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        freight.GroupName = reader["Type"].ToString().Trim();
                                        freight.Active = Convert.ToInt32(reader["Active"].ToString().Trim());
                                        freight.UserDeletable = Convert.ToInt32(reader["UserDeletable"].ToString().Trim());
                                        freight.UserModifiable = Convert.ToInt32(reader["UserModifiable"].ToString().Trim());

                                        #region _add data to List

                                        // Appending without a key check means the list length
                                        // equals the number of rows read.
                                        _FreightData.Add(freight);

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightData_List Error:\n\n{0}", ex.Message));
                return null;
            }

            return _FreightData;
        }

        /// <summary>
        /// List form of GetFreightGroupData: rows are kept flat and in reader order instead of
        /// being grouped by FreightGroup.
        /// </summary>
        internal static List<FreightGroupData> GetFreightGroupData_List(string tableName)
        {
            List<FreightGroupData> _FreightGroupData = new List<FreightGroupData>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string strSQL =
                                string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand _sqlCommand = new SqlCommand(strSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        FreightGroupData freight = new FreightGroupData();

                                        freight.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        freight.FreightGroup = reader["FreightGroup"].ToString().Trim();
                                        freight.Min = Convert.ToDouble(reader["Min"].ToString().Trim());
                                        freight.Max = Convert.ToDouble(reader["Max"].ToString().Trim());
                                        freight.FreightQuote = reader["FreightQuote"].ToString().Trim();

                                        #region _add data to List

                                        _FreightGroupData.Add(freight);

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetFreightGroupData_List Error:\n\n{0}", ex.Message));
                return null;
            }

            return _FreightGroupData;
        }

        /// <summary>
        /// List form of GetFreightRepData: every row is kept, including rows that repeat the same
        /// FreightGroup and Abbrev pair.
        /// </summary>
        internal static List<FreightRepData> GetFreightRepData_List(string tableName)
        {
            List<FreightRepData> _FreightRepData = new List<FreightRepData>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string strSQL =
                                string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand _sqlCommand = new SqlCommand(strSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        FreightRepData freight = new FreightRepData();

                                        freight.ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        freight.FreightGroup = reader["FreightGroup"].ToString().Trim();
                                        freight.Abbrev = reader["Abbrev"].ToString().Trim();
                                        freight.AccountNum = reader["AccountNum"].ToString().Trim();
                                        freight.Territories = reader["Territories"].ToString().Trim();

                                        #region _add data to List

                                        _FreightRepData.Add(freight);

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other freight loaders, this catch does not return null. Execution
                // falls through to the return below with whatever rows were added before the
                // exception.
                Console.WriteLine(string.Format("GetFreightRepData_List Error:\n\n{0}", ex.Message));
            }

            // Because of that fall-through, a caller can receive a partial or empty list and
            // cannot tell it apart from a short table.
            return _FreightRepData;
        }

        #endregion
        #endregion

        #region - Sales

        /// <summary>
        /// Groups every contact row under its trimmed Company_Name. Rows with an empty company name
        /// are collected under the empty-string key. On an exception the rows gathered so far are
        /// still returned, because the catch does not return.
        /// </summary>
        public static Dictionary<string, List<DistributorContact>> GetDistributorContacts(string tableName)
        {
            Dictionary<string, List<DistributorContact>> _DistContacts = new Dictionary<string, List<DistributorContact>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is placed into the bracketed identifier through
                        // string.Format, since SQL parameters can only carry values, not table
                        // names.
                        using (SqlCommand _sqlCommand = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DistributorContact distContact = new DistributorContact
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Contact_First_Name = reader["Contact_First_Name"].ToString().Trim(),
                                            Contact_Last_Name = reader["Contact_Last_Name"].ToString().Trim(),
                                            Company_Name = reader["Company_Name"].ToString().Trim(),
                                            Company_ID = reader["Company_ID"].ToString().Trim(),
                                            Contact_Address = reader["Contact_Address"].ToString().Trim(),
                                            Contact_City = reader["Contact_City"].ToString().Trim(),
                                            Contact_State = reader["Contact_State"].ToString().Trim(),
                                            Contact_Zip = reader["Contact_Zip"].ToString().Trim(),
                                            Contact_Country = reader["Contact_Country"].ToString().Trim(),
                                            Territory = reader["Territory"].ToString().Trim(),
                                            Contact_Notes = reader["Contact_Notes"].ToString().Trim(),
                                            Contact_MailTo_Address = reader["Contact_MailTo_Address"].ToString().Trim(),
                                            Contact_MailTo_City = reader["Contact_MailTo_City"].ToString().Trim(),
                                            Contact_MailTo_State = reader["Contact_MailTo_State"].ToString().Trim(),
                                            Contact_MailTo_Zip = reader["Contact_MailTo_Zip"].ToString().Trim(),
                                            Contact_Phone = reader["Contact_Phone"].ToString().Trim(),
                                            Contact_Fax = reader["Contact_Fax"].ToString().Trim(),                                           
                                            Contact_Cell = reader["Contact_Cell"].ToString().Trim(),
                                            Contact_Email = reader["Contact_Email"].ToString().Trim(),
                                            Contact_Position = reader["Contact_Position"].ToString().Trim(),                                                             
                                            Department = reader["Department"].ToString().Trim(),
                                            AuthCode = reader["AuthCode"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim()
                                        };

                                        #region _add data to Dictionary of List

                                        // The first contact for a company creates that company's
                                        // list and later contacts append to it in reader order.
                                        // Two companies whose names differ only in case get
                                        // separate keys, because the dictionary uses default
                                        // ordinal string comparison.
                                        if (!_DistContacts.ContainsKey(distContact.Company_Name))
                                            _DistContacts.Add(distContact.Company_Name, new List<DistributorContact>() { distContact });

                                        else                                        
                                            _DistContacts[distContact.Company_Name].Add(distContact);                                        

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, control continues to the status block and the return, so the
                // caller receives the partially filled dictionary.
                Console.WriteLine(string.Format("GetDistributorContacts Error:\n\n{0}", ex.Message));
            }

            // Reads the shared field after the using block has disposed it. On the normal path the
            // state is therefore Closed, so "Closed" is the message printed.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            return _DistContacts;
        }

        /// <summary>
        /// Looks up a contact by the Contact_Username column. If several rows match, each one
        /// overwrites the last, so the final row read is returned. If no row matches, the result is
        /// the freshly constructed empty DistributorContact, not null.
        /// </summary>
        public static DistributorContact GetDistributorContact(string tableName, string username)
        {
            DistributorContact _DistContact = new DistributorContact();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand _sqlCommand = 
                            new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [Contact_Username] = @username", tableName), sqlConnection))
                        {
                            // The username goes through a parameter, and a null username is sent
                            // as an empty string, so a null argument matches only rows whose
                            // Contact_Username equals the empty string.
                            _sqlCommand.Parameters.AddWithValue("@username", username ?? string.Empty);

                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DistributorContact distContact = new DistributorContact
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Contact_First_Name = reader["Contact_First_Name"].ToString().Trim(),
                                            Contact_Last_Name = reader["Contact_Last_Name"].ToString().Trim(),
                                            Company_Name = reader["Company_Name"].ToString().Trim(),
                                            Company_ID = reader["Company_ID"].ToString().Trim(),
                                            Contact_Address = reader["Contact_Address"].ToString().Trim(),
                                            Contact_City = reader["Contact_City"].ToString().Trim(),
                                            Contact_State = reader["Contact_State"].ToString().Trim(),
                                            Contact_Zip = reader["Contact_Zip"].ToString().Trim(),
                                            Contact_Country = reader["Contact_Country"].ToString().Trim(),
                                            Territory = reader["Territory"].ToString().Trim(),
                                            Contact_Notes = reader["Contact_Notes"].ToString().Trim(),
                                            Contact_MailTo_Address = reader["Contact_MailTo_Address"].ToString().Trim(),
                                            Contact_MailTo_City = reader["Contact_MailTo_City"].ToString().Trim(),
                                            Contact_MailTo_State = reader["Contact_MailTo_State"].ToString().Trim(),
                                            Contact_MailTo_Zip = reader["Contact_MailTo_Zip"].ToString().Trim(),
                                            Contact_Phone = reader["Contact_Phone"].ToString().Trim(),
                                            Contact_Fax = reader["Contact_Fax"].ToString().Trim(),
                                            Contact_Cell = reader["Contact_Cell"].ToString().Trim(),
                                            Contact_Email = reader["Contact_Email"].ToString().Trim(),
                                            Contact_Position = reader["Contact_Position"].ToString().Trim(),
                                            Department = reader["Department"].ToString().Trim(),
                                            AuthCode = reader["AuthCode"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim()
                                        };

                                        // Plain assignment with no break, so the loop continues to
                                        // the end of the result set and the last matching row
                                        // wins.
                                        _DistContact = distContact;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDistributorContact Error:\n\n{0}", ex.Message));
                // Only an exception yields null here. A missing user returns an empty object, as
                // described above.
                return null;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            // Callers distinguish "not found" from "found" by inspecting fields such as ID, which
            // stay at their default values when no row was read.
            return _DistContact;
        }

        /// <summary>
        /// Loads the extension table into a dictionary keyed by the Contact_ID text. Each entry
        /// carries only ID, ContactID, Sales and Admin, and the ID property holds Contact_ID rather
        /// than the table's own ID column.
        /// </summary>
        public static Dictionary<string, DistributorContact> GetDistributorContactsExt(string tableName)
        {
            Dictionary<string, DistributorContact> _DistContactsExt = new Dictionary<string, DistributorContact>();

            // The connection and query text are built before the try block. The connection
            // constructor therefore runs outside the exception handler, unlike in the loaders
            // above.
            sqlConnection = new SqlConnection(_SQL_Connection_String);
            string _strSQL = string.Format("SELECT * FROM [dbo].[{0}]", tableName);

            try
            {
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand _sqlCommand = new SqlCommand(_strSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The same trimmed text feeds both the string key and the
                                        // integer ContactID, so a non-numeric Contact_ID makes
                                        // Convert.ToInt32 throw and the whole call returns null.
                                        string _id = reader["Contact_ID"].ToString().Trim();
                                        // The reader["Sales"] != null test does not guard against
                                        // DBNull, which is a non-null object. A DBNull becomes ""
                                        // and Convert.ToInt32 throws on it. Only the value 1 maps
                                        // to true: "1" gives true, while "0" or "2" give false.
                                        bool _sales = (reader["Sales"] != null && Convert.ToInt32(reader["Sales"].ToString().Trim()) == 1 ? true : false);
                                        bool _admin = (reader["Admin"] != null && Convert.ToInt32(reader["Admin"].ToString().Trim()) == 1 ? true : false);
                                        DistributorContact distContactExt = new DistributorContact
                                        {
                                            ID = _id,
                                            ContactID = Convert.ToInt32(_id),
                                            Sales = _sales,
                                            Admin = _admin
                                        };

                                        // A repeated Contact_ID keeps the first row read and
                                        // ignores the later ones.
                                        if (!_DistContactsExt.ContainsKey(_id))
                                        {
                                            _DistContactsExt.Add(_id, distContactExt);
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
                Console.WriteLine(string.Format("GetDistributorContactsExt Error:\n\n{0}", ex.Message));
                return null;
            }

            return _DistContactsExt;
        }

        /// <summary>
        /// Fetches a single extension row by Contact_ID from a fixed table. It returns null both
        /// when no row matches and when an exception occurs, and the last row wins if several
        /// match.
        /// </summary>
        public static DistributorContact GetDistributorContactExt(string ContactID)
        {
            DistributorContact _DistContactExt = null;

            sqlConnection = new SqlConnection(_SQL_Connection_String);
            // The fixed table name contains a dot, but the square brackets keep it as a single
            // identifier inside dbo, so it is not read as a schema separator.
            string _strSQL = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Contact_ID] = @contactID", "DistributorContacts.Ext");

            try
            {
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand _sqlCommand = new SqlCommand(_strSQL, sqlConnection))
                        {
                            // The ID is passed as a string parameter, and a null argument becomes
                            // an empty string, which the server compares against the Contact_ID
                            // column.
                            _sqlCommand.Parameters.AddWithValue("@contactID", ContactID ?? string.Empty);

                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        DistributorContact distContactExt = new DistributorContact
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            ContactID = Convert.ToInt32(reader["Contact_ID"].ToString().Trim()),
                                            Sales = (reader["Sales"] != null && Convert.ToInt32(reader["Sales"].ToString().Trim()) == 1 ? true : false),
                                            Admin = (reader["Admin"] != null && Convert.ToInt32(reader["Admin"].ToString().Trim()) == 1 ? true : false)
                                        };

                                        // Here the ID property comes from the row's own ID column,
                                        // while GetDistributorContactsExt fills ID from
                                        // Contact_ID.
                                        _DistContactExt = distContactExt;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDistributorContactExt Error:\n\n{0}", ex.Message));
                return null;
            }

            // Remains null when the reader returned no rows, because the variable starts as null.
            return _DistContactExt;
        }
        
        /// <summary>
        /// Returns the zero-based position of the first ListType whose Type equals projectType,
        /// ignoring case. For example, types ["Park", "School"] with "school" give 1. When nothing
        /// matches, the result is 0, the same as a match on the first item.
        /// </summary>
        private static int GetListTypeSelectedIndexFromValue(List<ListType> listTypes, string projectType)
        {
            int _selectIndex = 0;

            try
            {
                foreach (ListType type in listTypes)
                {
                    // Both sides are upper-cased before comparing. A null projectType or a null
                    // Type throws on ToUpper, the catch logs it, and the method falls through to
                    // return 0.
                    if (type.Type.ToUpper() == projectType.ToUpper())
                        return _selectIndex;

                    _selectIndex++;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetListTypeSelectedIndexFromValue Error:\n\n{0}", ex.Message));
            }

            // Also reached after a caught exception, so any failure maps to index 0 rather than
            // signalling an error.
            return 0;
        }

        /// <summary>
        /// Returns every designer row in reader order as a list. All rows are kept, whatever their
        /// Active value, because no filtering happens here. The method returns null on any
        /// exception.
        /// </summary>
        public static List<QuavivanDesigner> GetQuavivanDesigners(string tableName)
        {
            List<QuavivanDesigner> _quavivanDesigners = new List<QuavivanDesigner>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand _sqlCommand = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        QuavivanDesigner designer = new QuavivanDesigner
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            FirstName = reader["FirstName"].ToString().Trim(),
                                            LastName = reader["LastName"].ToString().Trim(),
                                            Initials = reader["Initials"].ToString().Trim(),
                                            Active = reader["Active"].ToString().Trim()
                                        };
                                        
                                        // No duplicate check is made, so the list holds exactly
                                        // one entry per row read.
                                        _quavivanDesigners.Add(designer);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetQuavivanDesigners Error:\n\n{0}", ex.Message));
                return null;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            return _quavivanDesigners;
        }
        #endregion

        #region - PlayDesigner Versions

        /// <summary>
        /// Fetches the user row whose ID matches and whose Active column equals '1'. There is no
        /// try/catch, so connection, query and conversion errors propagate to the caller. When the
        /// connection opens, the method returns from inside the reader block: a user with no
        /// matching row comes back as a default PlayDesignerUser, not null.
        /// </summary>
        public static PlayDesignerUser GetPlayDesignerUserByID(string tableName, string ID)
        {
            PlayDesignerUser playDesigner = new PlayDesignerUser();

            sqlConnection = new SqlConnection(_SQL_Connection_String);

            // If OpenSQLConnection reports failure, the reader block is skipped and control
            // reaches the status messages and the final null return.
            if (OpenSQLConnection(sqlConnection))
            {
                using (sqlConnection)
                {
                    using (SqlCommand _sqlCommand = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [ID] = @id AND [Active] = '1'", tableName), sqlConnection))
                    {
                        _sqlCommand.Parameters.AddWithValue("@id", ID ?? string.Empty);

                        using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // ID is the one field converted to an integer. A non-numeric
                                    // value throws and, with no catch in this method, the
                                    // exception reaches the caller.
                                    playDesigner.ID = System.Convert.ToInt32(reader["ID"].ToString().Trim());
                                    // The != null checks are true even for DBNull, because the
                                    // indexer returns a DBNull object. A DBNull column therefore
                                    // becomes an empty string through ToString, and the fallback
                                    // text after the colon is used only when the indexer itself
                                    // yields null.
                                    playDesigner.Company_Name = reader["Company_Name"] != null ? reader["Company_Name"].ToString().Trim() : string.Empty;
                                    playDesigner.AccountNum = reader["AccountNum"] != null ? reader["AccountNum"].ToString().Trim() : string.Empty;
                                    playDesigner.Company_Abbrev = reader["Company_Abbrev"] != null ? reader["Company_Abbrev"].ToString().Trim() : string.Empty;
                                    playDesigner.SerialNumber = reader["SerialNumber"] != null ? reader["SerialNumber"].ToString().Trim() : string.Empty;
                                    playDesigner.User_Name = reader["User_Name"] != null ? reader["User_Name"].ToString().Trim() : string.Empty;
                                    playDesigner.Email = reader["Email"] != null ? reader["Email"].ToString().Trim() : string.Empty;
                                    playDesigner.Cypher = reader["Cypher"].ToString().Trim();
                                    playDesigner.Department = reader["Department"] != null ? reader["Department"].ToString().Trim() : "---";
                                    playDesigner.HardwareID = reader["HardwareID"] != null ? reader["HardwareID"].ToString().Trim() : "---";
                                    playDesigner.CPU_ID = reader["CPU_ID"] != null ? reader["CPU_ID"].ToString().Trim() : "---";
                                    playDesigner.CPU_Name = reader["CPU_Name"] != null ? reader["CPU_Name"].ToString().Trim() : "---";
                                    playDesigner.CPU_Family = reader["CPU_Family"] != null ? reader["CPU_Family"].ToString().Trim() : "---";
                                    playDesigner.CPU_Cores = reader["CPU_Cores"] != null ? reader["CPU_Cores"].ToString().Trim() : "---";
                                    playDesigner.CPU_Score = reader["CPU_Score"] != null ? reader["CPU_Score"].ToString().Trim() : "---";
                                    playDesigner.HDD_Serial = reader["HDD_Serial"] != null ? reader["HDD_Serial"].ToString().Trim() : "---";
                                    playDesigner.HDD_Name = reader["HDD_Name"] != null ? reader["HDD_Name"].ToString().Trim() : "---";
                                    playDesigner.HDD_Space = reader["HDD_Space"] != null ? reader["HDD_Space"].ToString().Trim() : "---";
                                    playDesigner.HDD_ID = reader["HDD_ID"] != null ? reader["HDD_ID"].ToString().Trim() : "---";
                                    playDesigner.BIOS_SM = reader["BIOS_SM"] != null ? reader["BIOS_SM"].ToString().Trim() : "---";
                                    playDesigner.BIOS_Serial = reader["BIOS_Serial"] != null ? reader["BIOS_Serial"].ToString().Trim() : "---";
                                    playDesigner.BIOS_Caption = reader["BIOS_Caption"] != null ? reader["BIOS_Caption"].ToString().Trim() : "---";
                                    playDesigner.BIOS_Maker = reader["BIOS_Maker"] != null ? reader["BIOS_Maker"].ToString().Trim() : "---";
                                    playDesigner.BIOS_ID = reader["BIOS_ID"] != null ? reader["BIOS_ID"].ToString().Trim() : "---";
                                    playDesigner.SystemMemory = reader["SystemMemory"] != null ? reader["SystemMemory"].ToString().Trim() : "---";
                                    playDesigner.UserLibrary = reader["UserLibrary"] != null ? reader["UserLibrary"].ToString().Trim() : "Local";
                                    playDesigner.UserFeatures = reader["UserFeatures"] != null ? reader["UserFeatures"].ToString().Trim() : "Rep";
                                    playDesigner.UserClass = reader["UserClass"] != null ? reader["UserClass"].ToString().Trim() : "Distributor";
                                    playDesigner.UserType = reader["UserType"] != null ? reader["UserType"].ToString().Trim() : "Rep";
                                    // A UserType of "developer" in any case is rewritten to
                                    // "Administrator" for every User_Name except one specific
                                    // name. That name comparison is case-sensitive.
                                    if (playDesigner.UserType.ToUpper() == "DEVELOPER" && playDesigner.User_Name != "DevUser01")
                                        playDesigner.UserType = "Administrator";
                                    playDesigner.RegNumber = reader["RegNumber"] != null ? reader["RegNumber"].ToString().Trim() : "---";
                                    // PriceAdjustment, Pricing, AX, PM and Active keep their
                                    // values as text. The fallbacks "1" and "0" apply only on the
                                    // null branch described above.
                                    playDesigner.PriceAdjustment = reader["PriceAdjustment"] != null ? reader["PriceAdjustment"].ToString().Trim() : "1";
                                    playDesigner.Pricing = reader["Pricing"] != null ? reader["Pricing"].ToString().Trim() : "0";
                                    playDesigner.AX = reader["AX"] != null ? reader["AX"].ToString().Trim() : "0";
                                    playDesigner.PM = reader["PM"] != null ? reader["PM"].ToString().Trim() : "0";
                                    playDesigner.Active = reader["Active"] != null ? reader["Active"].ToString().Trim() : "0";
                                    playDesigner.Version = reader["Version"] != null ? reader["Version"].ToString().Trim() : "---";
                                    playDesigner.TimeStamp = reader["TimeStamp"] != null ? reader["TimeStamp"].ToString().Trim() : "---";
                                    playDesigner.ActivityTimeStamp = reader["ActivityTimeStamp"] != null ? reader["ActivityTimeStamp"].ToString().Trim() : "---";
                                }

                                // Returned as soon as the reader has been read. With several
                                // matching rows, the later rows overwrite the earlier fields, so
                                // the final row's values are returned.
                                return playDesigner;
                            }
                        }
                    }
                }
            }

            // On the paths shown, this block runs only when the connection did not open, since a
            // successful open returns earlier.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            return null;
        }

        
        #endregion

        #region - PlayDesigner Use

        /// <summary>
        /// Loads status definitions from StatusType into a list, skipping rows with an empty
        /// RepStatus. It returns null on any exception, including a non-numeric Active,
        /// UserDeletable or UserModifiable value, which Convert.ToInt16 rejects.
        /// </summary>
        internal static List<StatusType> GetStatusTypesFromDatabase()
        {
            List<StatusType> statusTypeList = new List<StatusType>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The table name is unqualified, so it resolves against the connection's
                        // default database and the login's default schema.
                        using (SqlCommand _sqlCommand = new SqlCommand(string.Format("SELECT * FROM StatusType "), sqlConnection))
                        {
                            using (SqlDataReader reader = _sqlCommand.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        StatusType serviceType = new StatusType
                                        {
                                            RepStatus = reader["RepStatus"] != null ? reader["RepStatus"].ToString().Trim() : string.Empty,
                                            InternalStatus = reader["InternalStatus"] != null ? reader["InternalStatus"].ToString().Trim() : string.Empty,
                                            StatusNotes = reader["StatusNotes"] != null ? reader["StatusNotes"].ToString().Trim() : string.Empty,
                                            Foreground = reader["Foreground"] != null ? reader["Foreground"].ToString().Trim() : string.Empty,
                                            Background = reader["Background"] != null ? reader["Background"].ToString().Trim() : string.Empty,
                                            Active = System.Convert.ToInt16(reader["Active"].ToString().Trim()),
                                            UserDeletable = System.Convert.ToInt16(reader["UserDeletable"].ToString().Trim()),
                                            UserModifiable = System.Convert.ToInt16(reader["UserModifiable"].ToString().Trim())
                                        };

                                        // Rows whose trimmed RepStatus is empty, including DBNull
                                        // ones, are skipped. Duplicate removal goes through
                                        // List.Contains, so whether two rows count as the same
                                        // depends on how StatusType defines Equals.
                                        if (serviceType.RepStatus != string.Empty && !statusTypeList.Contains(serviceType))
                                            statusTypeList.Add(serviceType);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetStatusTypesFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }

            // Unlike the other loaders, this state message is printed on every successful call
            // regardless of ShowConsoleMessages. After the using block the disposed connection
            // reports Closed.
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("SQL Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("SQL Connection Open"));

            return statusTypeList;
        }
        #endregion

        #endregion
    }
}
