/*
 * Static loaders that read SQL Server tables into in-memory collections: announcement layout rows,
 * customer payment terms, surcharge and price-increase settings, design-manager names, quote
 * notes, part pricing and quote reminders. Each method assigns a fresh connection built from
 * _SQL_Connection_String to the shared static sqlConnection field and opens it through
 * OpenSQLConnection. When that call succeeds, the method runs one SELECT, converts each row into a
 * data object, and closes the connection by disposing it at the end of a using block. Most
 * dictionary loaders keep the first row read for a key and ignore later duplicates. Any exception
 * is written to the console and makes the method return null. When OpenSQLConnection returns
 * false, most methods return their still-empty collection, so callers have to treat null and empty
 * as different outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Windows;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        /// <summary>
        /// Reads every row of the given table and groups the rows by their Key column, so each key
        /// maps to a list of its rows in the order the reader returned them. The table name is
        /// placed inside brackets after [dbo]. Returns null if any row fails to convert or the
        /// query throws, and an empty dictionary when OpenSQLConnection reports false.
        /// </summary>
        public static Dictionary<string, List<PlayDesignerData.PD_Announcement_Subdata>> Get_PD_Announcement_Subdata(string tableName)
        {
            // The dictionary exists before the connection is tried, so a connection that does not
            // open returns it empty rather than null.
            Dictionary<string, List<PlayDesignerData.PD_Announcement_Subdata>> announcements = new Dictionary<string, List<PlayDesignerData.PD_Announcement_Subdata>>();

            try
            {
                // The connection goes into the shared static field rather than a local, because
                // the state logging after the try block reads it from there. Each call replaces
                // whatever connection an earlier call left in that field.
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposing at the end of this block closes the connection, so the status
                    // check further down normally sees Closed.
                    using (sqlConnection)
                    {
                        // SELECT * returns every column and the loop reads only the named ones.
                        // Extra columns are ignored, but every named column must exist or the
                        // indexer throws.
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                        {
                            // execute the command and read the results
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // One instance is created before the loop and used only for
                                    // its string-to-value converters (line type, margin, font
                                    // weight, font family). Its own data is never filled.
                                    PlayDesignerData.PD_Announcement announcement = new PlayDesignerData.PD_Announcement();

                                    while (reader.Read())
                                    {
                                        PlayDesignerData.PD_Announcement_Subdata subData = new PlayDesignerData.PD_Announcement_Subdata();

                                        // A NULL column comes back as DBNull, whose ToString gives
                                        // an empty string, so the string fields never hold null.
                                        subData.ID = reader["ID"].ToString().Trim();
                                        subData.Key = reader["Key"].ToString().Trim();
                                        // Convert.ToInt32 runs on the trimmed text, so " 3 " gives
                                        // 3. An empty or non-numeric value throws FormatException
                                        // and the whole load returns null. Width, Height and
                                        // FontSize follow the same rule.
                                        subData.SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim());
                                        subData.LineType = announcement.GetLineTypeFromString(reader["LineType"].ToString().Trim());
                                        subData.RowNumber = reader["RowNumber"].ToString().Trim();
                                        subData.Content = reader["Content"].ToString().Trim();
                                        subData.Width = Convert.ToInt32(reader["Width"].ToString().Trim());
                                        subData.Height = Convert.ToInt32(reader["Height"].ToString().Trim());
                                        subData.Margin = announcement.GetThicknessFromString(reader["Margin"].ToString().Trim());
                                        subData.FontSize = Convert.ToInt32(reader["FontSize"].ToString().Trim());
                                        subData.FontWeight = announcement.GetFontWeightFromString(reader["FontWeight"].ToString().Trim());
                                        // Font color is converted from a hex string by the
                                        // GraphicsHelper converter rather than by the announcement
                                        // helpers.
                                        subData.FontColor = GraphicsHelper.Converter.GetBrushFromHexString(reader["FontColor"].ToString().Trim());
                                        subData.FontFamily = announcement.GetFontFamilyFromString(reader["FontFamily"].ToString().Trim());

                                        // The first row for a key creates the list, and later rows
                                        // with the same key are appended. For example, rows keyed
                                        // A, B, A give A two entries and B one. SortOrder is
                                        // stored on each entry but is not used to order the lists
                                        // here.
                                        if (!announcements.ContainsKey(subData.Key))
                                            announcements.Add(subData.Key, new List<PlayDesignerData.PD_Announcement_Subdata> { subData });
                                        else
                                        {
                                            announcements[subData.Key].Add(subData);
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
                // Any failure (connection, query, missing column or bad number) discards the
                // partial dictionary. Only this console text shows which step failed.
                Console.WriteLine(string.Format("Get_PD_Announcement_Subdata Error:\n\n{0}", ex.Message));
                return null;
            }

            // Only this loader gates its connection-state message on ShowConsoleMessages. The
            // other loaders in this file that report state print it unconditionally.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("SQL Connection Open"));
            }

            // A non-null result can still be empty when the table has no rows or OpenSQLConnection
            // returned false.
            return announcements;
        }

        /// <summary>
        /// Loads customer account rows into a dictionary keyed by AccountNum, using the table name
        /// inside brackets after [dbo]. Returns null on any exception and an empty dictionary when
        /// the connection does not open.
        /// </summary>
        public static Dictionary<string, PlayDesigner.Data_Structures.AXCustomer> GetAXCustomerTerms(string tableName)
        {
            // Customer payment terms
            Dictionary<string, PlayDesigner.Data_Structures.AXCustomer> terms = new Dictionary<string, PlayDesigner.Data_Structures.AXCustomer>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // All four fields are stored as trimmed strings with no
                                        // conversion, so a NULL column becomes an empty string and
                                        // no row can fail on format.
                                        PlayDesigner.Data_Structures.AXCustomer acct = new PlayDesigner.Data_Structures.AXCustomer()
                                        {
                                            OurAccountNum = reader["OurAccountNum"].ToString().Trim(),
                                            AccountNum = reader["AccountNum"].ToString().Trim(),
                                            PaymTermId = reader["PaymTermId"].ToString().Trim(),
                                            CustGroup = reader["CustGroup"].ToString().Trim(),
                                        };
                                        // When two rows share an AccountNum, the first one read is
                                        // kept and the rest are ignored. An empty AccountNum is
                                        // still accepted as a key, so several rows with a NULL
                                        // account number collapse into one entry.
                                        if (!terms.ContainsKey(acct.AccountNum))
                                            terms.Add(acct.AccountNum, acct);
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetAXCustomerTerms Error:\n\n{0}", ex.Message));
                return null;
            }

            // This runs after the using block has disposed the connection, so it normally prints
            // the closed message. If OpenSQLConnection returned false, it reports whatever state
            // that call left.
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetAXCustomerTerms > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetAXCustomerTerms > Connection Open"));

            return terms;
        }

        /// <summary>
        /// Loads every row whose User column contains the text Surcharge anywhere, since the LIKE
        /// pattern has % on both sides. Both Surcharge and SurchargeSteel would match. The results
        /// go into a dictionary keyed by that User value.
        /// </summary>
        public static Dictionary<string, PlayDesigner.Data_Structures.FieldType> GetSurchargeInformation(string tableName)
        {
            // Surcharge information
            Dictionary<string, PlayDesigner.Data_Structures.FieldType> terms = new Dictionary<string, PlayDesigner.Data_Structures.FieldType>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] like '%Surcharge%'", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // The User column becomes the name and dictionary key,
                                        // Description becomes the description, and the value is
                                        // read from the Application_Version column.
                                        PlayDesigner.Data_Structures.FieldType surcharge = new PlayDesigner.Data_Structures.FieldType()
                                        {
                                            Name = reader["User"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Value = reader["Application_Version"].ToString().Trim()
                                        };
                                        // Duplicate User values keep only the first row read.
                                        if (!terms.ContainsKey(surcharge.Name))
                                            terms.Add(surcharge.Name, surcharge);
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetSurchargeInformation Error:\n\n{0}", ex.Message));
                return null;
            }

            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetSurchargeInformation > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetSurchargeInformation > Connection Open"));

            return terms;
        }

        /// <summary>
        /// Returns the comma-separated names stored in the Description column of the row whose User
        /// is exactly DesignMgr. Returns an empty list when no row matches or the connection does
        /// not open, and null on an exception.
        /// </summary>
        public static List<string> GetDesignMgrs(string tableName)
        {
            // Design managers
            List<string> mgrs = new List<string>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [User]='DesignMgr'", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // The list is replaced for each matching row, so when
                                        // several rows match, only the last one read determines
                                        // the result.
                                        string users = reader["Description"].ToString().Trim();
                                        // Split keeps spaces and empty entries, so a Description
                                        // of "A, B," gives "A", " B" and "". An empty Description
                                        // gives a list with one empty string rather than an empty
                                        // list.
                                        List<string> designmgrs = users.Split(',').ToList<string>();
                                        mgrs = designmgrs;
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetDesignMgrs Error:\n\n{0}", ex.Message));
                return null;
            }

            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetDesignMgrs > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetDesignMgrs > Connection Open"));

            return mgrs;
        }

        /// <summary>
        /// Works the same way as the surcharge loader but matches User values containing
        /// PriceIncrease. Name comes from User, description from Description and value from
        /// Application_Version, and the first row per name is kept.
        /// </summary>
        public static Dictionary<string, PlayDesigner.Data_Structures.FieldType> GetPriceIncreaseInformation(string tableName)
        {
            // PriceIncrease information
            Dictionary<string, PlayDesigner.Data_Structures.FieldType> terms = new Dictionary<string, PlayDesigner.Data_Structures.FieldType>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}] WHERE [User] like '%PriceIncrease%'", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        PlayDesigner.Data_Structures.FieldType PriceIncrease = new PlayDesigner.Data_Structures.FieldType()
                                        {
                                            Name = reader["User"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),
                                            Value = reader["Application_Version"].ToString().Trim()
                                        };
                                        // When two rows share a User value, the first one read
                                        // stays in the dictionary.
                                        if (!terms.ContainsKey(PriceIncrease.Name))
                                            terms.Add(PriceIncrease.Name, PriceIncrease);
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPriceIncreaseInformation Error:\n\n{0}", ex.Message));
                return null;
            }

            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetPriceIncreaseInformation > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetPriceIncreaseInformation > Connection Open"));

            return terms;
        }


        /// <summary>
        /// Loads quote notes keyed by their integer ID. The table name is inserted without brackets
        /// or a schema prefix, so it must be passed as it should appear in the FROM clause. Returns
        /// null on an exception.
        /// </summary>
        internal static Dictionary<int, PlayDesigner.Data_Structures.QuoteNote> GetQuoteNotes(string tablename, bool getInactive)
        {
            Dictionary<int, PlayDesigner.Data_Structures.QuoteNote> notes = new Dictionary<int, PlayDesigner.Data_Structures.QuoteNote>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    string cmdText = string.Format("SELECT * FROM {0}", tablename);
                    // With getInactive true, the query keeps only rows whose Active column equals
                    // '1'. With false, it returns every row regardless of Active.
                    if (getInactive)
                        cmdText = string.Format("SELECT * FROM {0} WHERE [Active] = '1'", tablename);

                    using (sqlConnection)
                    {
                        // Getting Data
                        using (SqlCommand command = new SqlCommand (cmdText, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // ID and SortOrder must parse as integers, so "7" gives 7,
                                        // but an empty or non-numeric value throws and the whole
                                        // call returns null. Active is true only when the trimmed
                                        // text is exactly "1".
                                        PlayDesigner.Data_Structures.QuoteNote note = new PlayDesigner.Data_Structures.QuoteNote()
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim()),
                                            Note = reader["Note"].ToString().Trim(),
                                            Active = (reader["Active"].ToString().Trim() == "1"),
                                        };
                                        // When two rows share an ID, the first row read is kept.
                                        if (!notes.ContainsKey(note.ID))
                                            notes.Add(note.ID, note);
                                    }
                            }
                        }
                    }   
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetQuoteNotes Error:\n\n{0}", ex.Message));
                return null;
            }
            // Unlike most loaders here, this one writes no connection-state message.
            return notes;
        }


        /// <summary>
        /// Fetches one quote note by ID, applying the same getInactive filter as GetQuoteNotes.
        /// Returns null when the note is not found, when the query fails, and when the connection
        /// does not open, so callers cannot tell these cases apart.
        /// </summary>
        internal static PlayDesigner.Data_Structures.QuoteNote GetQuoteNoteByID (string tablename, bool getInactive, int id)
        {
            Dictionary<int, PlayDesigner.Data_Structures.QuoteNote> notes = new Dictionary<int, PlayDesigner.Data_Structures.QuoteNote>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    // The id is an int, so its formatted text holds only digits and an optional
                    // minus sign. For id 42 the condition reads [ID] = '42'.
                    string cmdText = string.Format("SELECT * FROM {0} WHERE [ID] = '{1}'", tablename, id);
                    if (getInactive)
                        cmdText = string.Format("SELECT * FROM {0} WHERE [Active] = '1' AND [ID]='{1}'", tablename, id);

                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(cmdText, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        PlayDesigner.Data_Structures.QuoteNote note = new PlayDesigner.Data_Structures.QuoteNote()
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SortOrder = Convert.ToInt32(reader["SortOrder"].ToString().Trim()),
                                            Note = reader["Note"].ToString().Trim(),
                                            Active = (reader["Active"].ToString().Trim() == "1"),
                                        };
                                        // Rows are collected into a dictionary keyed by ID, so
                                        // several rows with the same ID still count as one entry.
                                        if (!notes.ContainsKey(note.ID))
                                            notes.Add(note.ID, note);
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetQuoteNoteByID Error:\n\n{0}", ex.Message));
                return null;
            }
            // Because the query filters on a single ID, the dictionary holds at most one entry. An
            // empty dictionary gives null, the same result as a failure.
            if (notes.Count == 1)
                return notes.Values.First();
            else
                return null;
        }


        /// <summary>
        /// Loads part pricing keyed by Part_Number. With BasicData true, each entry is a short
        /// record: ID, part number, lead time, freight override, price and discount. Otherwise it
        /// is a full record that adds name, category, discount type, manufacturer, engineering
        /// time, timestamp, surcharge, child capacity, fall-height and elevation text, legacy price
        /// and weight. Rows with an empty part number are skipped, and the first row per part
        /// number wins.
        /// </summary>
        public static Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt> GetPlayDesignerPricingExt(string tableName, bool BasicData)
        {
            // Current PlayDesigner Prices ($$$$$$$$$$$$$$$$
            Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt> quavivanprices = new Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // A NULL Part_Number comes back as DBNull, whose ToString
                                        // is empty. Such rows, and rows holding only spaces, are
                                        // therefore skipped by the next check.
                                        string part_number = (reader["Part_Number"] != null) ? reader["Part_Number"].ToString().Trim() : string.Empty;
                                        
                                        if(part_number != string.Empty)
                                        {
                                            // basic data is enough to determine pricing
                                            // We can't resave the product to DB if we have basic data
                                            if (BasicData)
                                            {
                                                // ID goes through Convert.ToInt32 on the raw column
                                                // value. A NULL ID throws InvalidCastException,
                                                // which makes the whole call return null.
                                                PlayDesigner.Data_Structures.PlayDesignerPricingExt quavivanprice = new PlayDesigner.Data_Structures.PlayDesignerPricingExt()
                                                {
                                                    ID = Convert.ToInt32(reader["ID"]),
                                                    Part_Number = part_number,
                                                    LeadTime = (reader["LeadTime"] != null) ? reader["LeadTime"].ToString().Trim() : "Quavivan",
                                                    FreightOverride = (reader["FreightOverride"] != null) ? reader["FreightOverride"].ToString().Trim() : string.Empty,
                                                };
                                                // The 999999 fallback applies when the column is
                                                // NULL. Text that does not parse gives 0 through
                                                // TryParse. For example, "12.50" becomes 12.5, and
                                                // "" becomes 0.
                                                if (!(reader["Price"] is DBNull))
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Price"].ToString().Trim(), out value);
                                                    quavivanprice.Price = value;
                                                }
                                                else
                                                    quavivanprice.Price = 999999;
                                                // A NULL Discount reaches TryParse as an empty
                                                // string and ends as 0. A value of "12.5" gives
                                                // 12.5.
                                                if (reader["Discount"] != null)
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Discount"].ToString().Trim(), out value);
                                                    quavivanprice.Discount = value;
                                                }
                                                else
                                                    quavivanprice.Discount = 0;

                                                // Only the first row read for each part number
                                                // enters the dictionary.
                                                if (!quavivanprices.ContainsKey(quavivanprice.Part_Number))
                                                    quavivanprices.Add(quavivanprice.Part_Number, quavivanprice);
                                            }
                                            else
                                            {
                                                // Besides the prices, the full record keeps the raw
                                                // strings for engineering time, timestamp,
                                                // surcharge, child capacity and the height columns.
                                                // None of these are parsed here.
                                                PlayDesigner.Data_Structures.PlayDesignerPricingExt quavivanprice = new PlayDesigner.Data_Structures.PlayDesignerPricingExt()
                                                {
                                                    ID = Convert.ToInt32(reader["ID"]),
                                                    Part_Number = part_number,
                                                    Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty,
                                                    ItemCategory = reader["ItemCategory"] != null ? reader["ItemCategory"].ToString().Trim() : string.Empty,
                                                    DiscountType = reader["DiscountType"] != null ? reader["DiscountType"].ToString().Trim() : string.Empty,
                                                    Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty,
                                                    LeadTime = reader["LeadTime"] != null ? reader["LeadTime"].ToString().Trim() : "Quavivan",
                                                    FreightOverride = reader["FreightOverride"] != null ? reader["FreightOverride"].ToString().Trim() : string.Empty,
                                                    AddEngTime = reader["AddEngTime"] != null ? reader["AddEngTime"].ToString().Trim() : string.Empty,
                                                    TimeStamp = reader["TimeStamp"] != null ? reader["TimeStamp"].ToString().Trim() : string.Empty,
                                                    Surcharge = reader["Surcharge"] != null ? reader["Surcharge"].ToString().Trim() : string.Empty,
                                                    ChildCap = reader["ChildCap"] != null ? reader["ChildCap"].ToString().Trim() : string.Empty,
                                                    FallHeight = reader["FallHeight"] != null ? reader["FallHeight"].ToString().Trim() : string.Empty,
                                                    FallHeightAdj = reader["FallHeightAdj"] != null ? reader["FallHeightAdj"].ToString().Trim() : string.Empty,
                                                    ElevHeight = reader["ElevHeight"] != null ? reader["ElevHeight"].ToString().Trim() : string.Empty,
                                                };
                                                // The price rule matches the basic branch: a NULL
                                                // price gives 999999 and text that does not parse
                                                // gives 0.
                                                if (!(reader["Price"] is DBNull))
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Price"].ToString().Trim(), out value);
                                                    quavivanprice.Price = value;
                                                }
                                                else
                                                    quavivanprice.Price = 999999;
                                                // LegacyPrice, Weight and Discount are parsed the
                                                // same way. A NULL or non-numeric value gives 0,
                                                // while "250" gives 250.
                                                if (reader["LegacyPrice"] != null)
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["LegacyPrice"].ToString().Trim(), out value);
                                                    quavivanprice.LegacyPrice = value;
                                                }
                                                else
                                                    quavivanprice.LegacyPrice = 0;
                                                if (reader["Weight"] != null)
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Weight"].ToString().Trim(), out value);
                                                    quavivanprice.Weight = value;
                                                }
                                                else
                                                    quavivanprice.Weight = 0;
                                                if (reader["Discount"] != null)
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Discount"].ToString().Trim(), out value);
                                                    quavivanprice.Discount = value;
                                                }
                                                else
                                                    quavivanprice.Discount = 0;
                                                // Surcharge stays a trimmed string, so a NULL column
                                                // ends up as an empty string.
                                                if (reader["Surcharge"] != null)
                                                {
                                                    quavivanprice.Surcharge = reader["Surcharge"].ToString().Trim();
                                                }
                                                else
                                                    quavivanprice.Surcharge = "0";

                                                // A later row with an already loaded part number is
                                                // dropped.
                                                if (!quavivanprices.ContainsKey(quavivanprice.Part_Number))
                                                    quavivanprices.Add(quavivanprice.Part_Number, quavivanprice);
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
                Console.WriteLine(string.Format("GetPlayDesignerPricingExt Error:\n\n{0}", ex.Message));
                return null;
            }

            // Reports the state of the shared connection after the using block has disposed it.
            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetPlayDesignerPricing > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetPlayDesignerPricing > Connection Open"));

            return quavivanprices;
        }


        /// <summary>
        /// Loads only ID, part number, name, child capacity, fall height, fall height adjustment
        /// and elevation height, keyed by Part_Number. Prices are not read. Rows with an empty part
        /// number are skipped, and the first row per part number is kept.
        /// </summary>
        public static Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt> GetChildCapFallHeight(string tableName)
        {
            // Current PlayDesigner Prices ($$$$$$$$$$$$$$$$
            Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt> quavivandata = new Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        string part_number = (reader["Part_Number"] != null) ? reader["Part_Number"].ToString().Trim() : string.Empty;

                                        if (part_number != string.Empty)
                                        {
                                            // Every value except ID stays a trimmed string, so a
                                            // NULL becomes empty. Only a NULL or non-integer ID
                                            // makes the call return null.
                                            PlayDesigner.Data_Structures.PlayDesignerPricingExt pricingExt = new PlayDesigner.Data_Structures.PlayDesignerPricingExt()
                                            {
                                                ID = Convert.ToInt32(reader["ID"]),
                                                Part_Number = part_number,
                                                Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty,
                                                ChildCap = reader["ChildCap"] != null ? reader["ChildCap"].ToString().Trim() : string.Empty,
                                                FallHeight = reader["FallHeight"] != null ? reader["FallHeight"].ToString().Trim() : string.Empty,
                                                FallHeightAdj = reader["FallHeightAdj"] != null ? reader["FallHeightAdj"].ToString().Trim() : string.Empty,
                                                ElevHeight = reader["ElevHeight"] != null ? reader["ElevHeight"].ToString().Trim() : string.Empty
                                            };
                                            if (!quavivandata.ContainsKey(pricingExt.Part_Number))
                                                quavivandata.Add(pricingExt.Part_Number, pricingExt);

                                        }
                                    }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetChildCapFallHeight Error:\n\n{0}", ex.Message));
                return null;
            }

            if (sqlConnection.State == ConnectionState.Closed)
                Console.WriteLine(string.Format("GetChildCapFallHeight > Connection Closed"));
            else if (sqlConnection.State == ConnectionState.Open)
                Console.WriteLine(string.Format("GetChildCapFallHeight > Connection Open"));

            return quavivandata;
        }


        /// <summary>
        /// Works like GetPlayDesignerPricingExt but with a smaller full record that omits lead
        /// time, engineering time, timestamp, legacy price and the height columns. After the load
        /// it may append two fixed entries. Null is returned on any exception, including one raised
        /// while printing the state message, because that check sits inside the try here.
        /// </summary>
        public static Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt> GetPlayDesignerPricing(string tableName, bool BasicData)
        {
            // Current PlayDesigner Prices ($$$$$$$$$$$$$$$$
            Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt> quavivanprices = new Dictionary<string, PlayDesigner.Data_Structures.PlayDesignerPricingExt>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        using (SqlCommand command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName), sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        string part_number = (reader["Part_Number"] != null) ? reader["Part_Number"].ToString().Trim() : string.Empty;
                                        
                                        if(part_number != string.Empty)
                                        {
                                            // basic data is enough to determine pricing
                                            // We can't resave the product to DB if we have basic data
                                            if (BasicData)
                                            {
                                                PlayDesigner.Data_Structures.PlayDesignerPricingExt quavivanprice = new PlayDesigner.Data_Structures.PlayDesignerPricingExt()
                                                {
                                                    ID = Convert.ToInt32(reader["ID"]),
                                                    Part_Number = part_number,
                                                    LeadTime = (reader["LeadTime"] != null) ? reader["LeadTime"].ToString().Trim() : "Quavivan",
                                                    FreightOverride = (reader["FreightOverride"] != null) ? reader["FreightOverride"].ToString().Trim() : string.Empty,
                                                };
                                                // As in the extended loader, a NULL price becomes
                                                // 999999 and unparsable text such as "abc" becomes
                                                // 0.
                                                if (!(reader["Price"] is DBNull))
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Price"].ToString().Trim(), out value);
                                                    quavivanprice.Price = value;
                                                }
                                                else
                                                    quavivanprice.Price = 999999;
                                                if (reader["Discount"] != null)
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Discount"].ToString().Trim(), out value);
                                                    quavivanprice.Discount = value;
                                                }
                                                else
                                                    quavivanprice.Discount = 0;

                                                if (!quavivanprices.ContainsKey(quavivanprice.Part_Number))
                                                    quavivanprices.Add(quavivanprice.Part_Number, quavivanprice);
                                            }
                                            else
                                            {
                                                // LeadTime, AddEngTime, TimeStamp and LegacyPrice
                                                // are not assigned in this branch. Only the basic
                                                // branch applies the lead-time fallback text.
                                                PlayDesigner.Data_Structures.PlayDesignerPricingExt quavivanprice = new PlayDesigner.Data_Structures.PlayDesignerPricingExt()
                                                {
                                                    ID = Convert.ToInt32(reader["ID"]),
                                                    Part_Number = part_number,
                                                    Name = reader["Name"] != null ? reader["Name"].ToString().Trim() : string.Empty,
                                                    ItemCategory = reader["ItemCategory"] != null ? reader["ItemCategory"].ToString().Trim() : string.Empty,
                                                    DiscountType = reader["DiscountType"] != null ? reader["DiscountType"].ToString().Trim() : string.Empty,
                                                    Manufacturer = reader["Manufacturer"] != null ? reader["Manufacturer"].ToString().Trim() : string.Empty,
                                                    FreightOverride = reader["FreightOverride"] != null ? reader["FreightOverride"].ToString().Trim() : string.Empty,
                                                    Surcharge = reader["Surcharge"] != null ? reader["Surcharge"].ToString().Trim() : string.Empty,
                                                };
                                                if (!(reader["Price"] is DBNull))
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Price"].ToString().Trim(), out value);
                                                    quavivanprice.Price = value;
                                                }
                                                else
                                                    quavivanprice.Price = 999999;
                                                if (reader["Weight"] != null)
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Weight"].ToString().Trim(), out value);
                                                    quavivanprice.Weight = value;
                                                }
                                                else
                                                    quavivanprice.Weight = 0;
                                                if (reader["Discount"] != null)
                                                {
                                                    double value = 0;
                                                    double.TryParse(reader["Discount"].ToString().Trim(), out value);
                                                    quavivanprice.Discount = value;
                                                }
                                                else
                                                    quavivanprice.Discount = 0;
                                                if (reader["Surcharge"] != null)
                                                {
                                                    quavivanprice.Surcharge = reader["Surcharge"].ToString().Trim();
                                                }
                                                else
                                                    quavivanprice.Surcharge = "0";

                                                if (!quavivanprices.ContainsKey(quavivanprice.Part_Number))
                                                    quavivanprices.Add(quavivanprice.Part_Number, quavivanprice);
                                            }
                                        }
                                    }
                            }
                        }
                    }

                }
                // Because this check is inside the try, the state message prints only when nothing
                // before it threw.
                if (sqlConnection.State == ConnectionState.Closed)
                    Console.WriteLine(string.Format("GetPlayDesignerPricing > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open)
                    Console.WriteLine(string.Format("GetPlayDesignerPricing > Connection Open"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPlayDesignerPricing Error:\n\n{0}", ex.Message));
                return null;
            }
            // The two fixed parts are added only when the PDU CustomPrices flag is set and the
            // table supplied at least one row. A load that failed returns null, and an empty load
            // returns without them.
            if(PlayDesigner.Data_Structures.PDU.Instance.CustomPrices && quavivanprices.Count > 0)
            {
                // Both fixed entries are rebuilt on every call with literal IDs 999998 and 999999
                // and their own price and discount values.
                PlayDesigner.Data_Structures.PlayDesignerPricingExt temp0 = new PlayDesigner.Data_Structures.PlayDesignerPricingExt()
                {
                    ID = 999998,
                    Part_Number = "A2-5505-LS", Name = "Mound Bridge LS", ItemCategory = "TerrainFX", DiscountType = "Structure", Manufacturer = "TerrainFX", FreightOverride = "M", Surcharge = "0", AddEngTime = string.Empty, LeadTime = "Quavivan", TimeStamp = string.Empty, Price = 49292, Weight = 0, Discount = 20.95
                };
                // A row from the table with the same part number takes precedence, and the fixed
                // entry is not added.
                if (!quavivanprices.ContainsKey(temp0.Part_Number))
                    quavivanprices.Add(temp0.Part_Number, temp0);
                PlayDesigner.Data_Structures.PlayDesignerPricingExt temp1= new PlayDesigner.Data_Structures.PlayDesignerPricingExt()
                {
                    ID = 999999,
                    Part_Number = "A2-5505-LS-NT", Name = "Mound Bridge LS (No Turf)", ItemCategory = "TerrainFX", DiscountType = "Structure", Manufacturer = "TerrainFX", FreightOverride = "M", Surcharge = "0", AddEngTime = string.Empty, LeadTime = "Quavivan", TimeStamp = string.Empty, Price = 39695, Weight = 0, Discount = 20.95
                };
                if (!quavivanprices.ContainsKey(temp1.Part_Number))
                    quavivanprices.Add(temp1.Part_Number, temp1);
            }

            return quavivanprices;
        }


        /// <summary>
        /// Loads active reminders for one representative abbreviation plus those marked ALL. The
        /// table is a fixed three-part name rather than a caller-supplied one. Every matching row
        /// is kept in the list in reader order, with no de-duplication.
        /// </summary>
        internal static List<PlayDesigner.Data_Structures.QuoteReminderType> GetQuoteReminderForDistributor(string RepAbbrev)
        {
            List<PlayDesigner.Data_Structures.QuoteReminderType> reminders = new List<PlayDesigner.Data_Structures.QuoteReminderType>();

            try
            {
                // Connectiing to Database
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string cmdText = "SELECT * FROM [Quavivan].[dbo].[QuoteReminders] WHERE ([RepAbbrev] = @RepAbbrev OR [RepAbbrev] = 'ALL') AND [Active] = '1'";
                        using (SqlCommand command = new SqlCommand(cmdText, sqlConnection))
                        {
                            // Unlike the other queries, the abbreviation is sent as a parameter
                            // instead of being formatted into the text. A null abbreviation is
                            // sent as an empty string, so it matches rows whose RepAbbrev is empty
                            // as well as the ALL rows.
                            command.Parameters.AddWithValue("@RepAbbrev", RepAbbrev ?? string.Empty);
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        // Every field, including Date and MessageBoxImage, stays a
                                        // trimmed string. A NULL column gives an empty string, so
                                        // no row can fail on format.
                                        PlayDesigner.Data_Structures.QuoteReminderType reminder = new PlayDesigner.Data_Structures.QuoteReminderType()
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Date = reader["Date"].ToString().Trim(),
                                            CompanyName = reader["CompanyName"].ToString().Trim(),
                                            RepAbbrev = reader["RepAbbrev"].ToString().Trim(),
                                            Title = reader["Title"].ToString().Trim(),
                                            Reminder = reader["Reminder"].ToString().Trim(),
                                            Notes = reader["Notes"].ToString().Trim(),
                                            MessageBoxImage = reader["MessageBoxImage"].ToString().Trim()
                                        };
                                        reminders.Add(reminder);
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetQuoteReminderForDistributor Error:\n\n{0}", ex.Message));
                // Returns null on any failure. An empty list means no active reminders matched or
                // the connection did not open.
                return null;
            }

            return reminders;
        }

    }
}
