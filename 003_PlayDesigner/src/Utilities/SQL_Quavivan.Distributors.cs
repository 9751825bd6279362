/*
 * Reads distributor, spec-link and saved-quote rows from SQL Server tables into in-memory objects
 * for the rest of the SQL_Quavivan class. Each database method follows one path: it assigns a new
 * connection to the shared static sqlConnection field and opens it through OpenSQLConnection. It
 * then runs a SELECT, maps each row from a SqlDataReader into a data object, and leaves the using
 * block, which disposes and closes the connection. When the outer try catches an exception, the
 * message goes to the console and the method returns null, except the two discount lookups, which
 * return 1.0. GetPlayDesignerSpecLinks stores its list in _PlayDesignerSpecLinks, which
 * GetSpecLinksForPartNumber reads, so it has to run first; quote tables are qualified with the
 * database name in _DBDC.
 */
using System;
using PlayDesigner.Data_Structures;
using System.Data.SqlClient;
using System.Data;
using PlayDesignerData;
using System.Collections.Generic;
using System.Linq;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        #region CustomerContactInformation

        /// <summary>
        /// Builds active distributor companies keyed by Company_Name, each carrying its active
        /// contacts keyed by full name. Both tables are named by the caller and are read over one
        /// connection, companies first and contacts second. The contacts are matched to companies
        /// only after both readers are done. It returns an empty dictionary when the connection
        /// does not open, and null when any query or column read throws.
        /// </summary>
        public static Dictionary<string, DistributorCompany> GetDistributorQuoteInformation(string DistributorCompanyTableName, string DistributorContactTableName)
        {
            // Result keyed by the trimmed Company_Name; the default string comparer makes the
            // match case-sensitive, so "Acme" and "ACME" are separate companies.
            Dictionary<string, DistributorCompany> dictDistributorCompanies = new Dictionary<string, DistributorCompany>();

            // Contacts are buffered here rather than attached while reading, because the company
            // dictionary must be complete before any contact can be matched to it.
            List<DistributorContact> DistributorContacts = new List<DistributorContact>();

            try
            {
                // sqlConnection is a static field shared by every method in this file, so each
                // call replaces the connection the previous call left behind.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                    
                // When OpenSQLConnection returns false, both queries and the contact matching are
                // skipped and the empty dictionary is returned, not null.
                if (OpenSQLConnection(sqlConnection))
                {
                    // Disposing the connection here closes it, so the console state check further
                    // down normally reports Closed.
                    using (sqlConnection)
                    {
                        // The table name is inserted into the statement text and only rows whose
                        // Active column equals '1' are read, ordered by ID so that the lowest ID
                        // wins a name clash below.
                        string sqlCOMMAND = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]",
                            DistributorCompanyTableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // A database NULL comes back as DBNull, whose ToString is
                                        // an empty string, so an empty column becomes "" here; a
                                        // column missing from the table throws and ends the whole
                                        // method with null.
                                        DistributorCompany DistributorCompany = new DistributorCompany
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Company_Name = reader["Company_Name"].ToString().Trim(),
                                            Company_Name_Abbrev = reader["Company_Name_Abbrev"].ToString().Trim(),
                                            Company_Address = reader["Company_Address"].ToString().Trim(),
                                            Company_Address_Line2 = reader["Company_Address_Line2"].ToString().Trim(),
                                            Company_City = reader["Company_City"].ToString().Trim(),
                                            Company_State = reader["Company_State"].ToString().Trim(),
                                            Company_Zip = reader["Company_Zip"].ToString().Trim(),
                                            Company_Phone = reader["Company_Phone"].ToString().Trim(),
                                            Company_TollFree = reader["Company_TollFree"].ToString().Trim(),                                            
                                            Company_Fax = reader["Company_Fax"].ToString().Trim(),
                                            Company_Email = reader["Company_Email"].ToString().Trim(),
                                        };

                                        // The first company read for a name is kept; later rows
                                        // with the same trimmed name are reported on the console
                                        // and dropped, with their contacts then attached to the
                                        // kept row.
                                        if (!dictDistributorCompanies.ContainsKey(DistributorCompany.Company_Name))
                                            dictDistributorCompanies.Add(DistributorCompany.Company_Name, DistributorCompany);
                                        else
                                            Console.WriteLine(string.Format("Duplicate record detected ({0})",DistributorCompany.Company_Name)); 
                                    }
                                }
                            }
                        }

                        // The second query reuses the same open connection; it only runs after the
                        // first reader is disposed, because a connection can serve one open reader
                        // at a time unless multiple active result sets are enabled.
                        string sqlCOMMAND2 = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]",
                            DistributorContactTableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND2, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // Company_Name on the contact is the link to its company
                                        // and must equal the company's trimmed Company_Name
                                        // exactly, case included, for the contact to be attached.
                                        DistributorContact DistributorContact = new DistributorContact
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Company_Name = reader["Company_Name"].ToString().Trim(),                                            
                                            Contact_Address = reader["Contact_Address"].ToString().Trim(),
                                            Contact_City = reader["Contact_City"].ToString().Trim(),
                                            Contact_State = reader["Contact_State"].ToString().Trim(),
                                            Contact_Zip = reader["Contact_Zip"].ToString().Trim(),
                                            Contact_Country = reader["Contact_Country"].ToString().Trim(),
                                            Contact_First_Name = reader["Contact_First_Name"].ToString().Trim(),
                                            Contact_Last_Name= reader["Contact_Last_Name"].ToString().Trim(),
                                            Contact_Phone= reader["Contact_Phone"].ToString().Trim(),
                                            Contact_Cell = reader["Contact_Cell"].ToString().Trim(),
                                            Contact_Fax = reader["Contact_Fax"].ToString().Trim(),
                                            Contact_Email = reader["Contact_Email"].ToString().Trim(),
                                        };

                                        // Every active contact row is kept at this stage,
                                        // including ones whose company is missing or inactive;
                                        // those are dropped in the matching loop.
                                        DistributorContacts.Add(DistributorContact);
                                    }
                                }
                            }
                        }
                    }

                    // This matching runs after the connection block has ended and touches only
                    // in-memory data.
                    foreach (DistributorContact dcTemp in DistributorContacts)
                    {
                        // Contacts whose company is absent from the dictionary, for example
                        // because that company is inactive, are silently left out of the result.
                        if (dictDistributorCompanies.ContainsKey(dcTemp.Company_Name))
                        {
                            // The contact key is first and last name joined by one space, e.g.
                            // "Ann" and "Lee" give "Ann Lee"; an empty last name gives "Ann " with
                            // a trailing space, so it differs from a key of "Ann".
                            string Contact_Name = string.Format("{0} {1}", dcTemp.Contact_First_Name, dcTemp.Contact_Last_Name);

                            // A second contact with the same full name at the same company is
                            // ignored without a message, so the lowest ID among them is kept.
                            if (!dictDistributorCompanies[dcTemp.Company_Name].Contacts.ContainsKey(Contact_Name))
                                dictDistributorCompanies[dcTemp.Company_Name].Contacts.Add(Contact_Name, dcTemp);
                        }
                    }
                }
                
                // Runs inside the try, so it is skipped when an exception occurs; it reports
                // whatever state the shared connection has after the using block.
                if (ShowConsoleMessages)
                {
                    if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("SQL Connection Closed"));
                    else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("SQL Connection Open"));
                }

            }
            catch (Exception ex)
            {
                // Any failure, from opening the connection to a missing column, lands here and the
                // caller receives null rather than a partial dictionary.
                Console.WriteLine(string.Format("GetDistributorQuoteInformation Error:\n\n{0}", ex.Message));
                return null;
            }

            // Reached with an empty dictionary when the connection could not be opened or no
            // active rows exist.
            return dictDistributorCompanies;
        }

        #endregion CustomerContactInformation

        #region Distributors

        /// <summary>
        /// Reads all active rows of the fixed DistributorCompanies table into Distributor objects,
        /// keyed by company name or by ID depending on key. Unlike the method above, a row that
        /// fails to convert or to be added is logged and skipped instead of aborting the load.
        /// </summary>
        public static Dictionary<string, Distributor> GetDistributorDataFromDatabase(string key)
        {
            // Stays empty when key is neither "COMPANY NAME" nor "ID" in any letter case, because
            // rows are then built but never added.
            Dictionary<string, Distributor> dictDistributors = new Dictionary<string, Distributor>();
            
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                // This method always reads the DistributorCompanies table, unlike
                // GetDistributorQuoteInformation, which takes its table names as arguments.
                string DistributorsTableName = "DistributorCompanies";
                
                // If the connection does not open, the method skips the query and still reaches
                // the console check and returns the empty dictionary.
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // No ORDER BY is given, so the order rows arrive in, and therefore which
                        // of two duplicate keys gets the log message, depends on the server.
                        string sqlCOMMAND =
                            string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1'", DistributorsTableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // The per-row try lets one bad row be skipped while the
                                        // reader continues with the next row.
                                        try
                                        {
                                            Distributor distRow = new Distributor
                                            {
                                                Key = reader["ID"].ToString().Trim(),

                                                CompanyName = (reader["Company_Name"] != null)
                                                    ? reader["Company_Name"].ToString().Trim()
                                                    : string.Empty,

                                                RepAbbrev = (reader["Company_Name_Abbrev"] != null)
                                                    ? reader["Company_Name_Abbrev"].ToString().Trim()
                                                    : string.Empty,

                                                Address1 = (reader["Company_Address"] != null)
                                                    ? reader["Company_Address"].ToString().Trim()
                                                    : string.Empty,

                                                Address2 = (reader["Company_Address_Line2"] != null)
                                                    ? reader["Company_Address_Line2"].ToString().Trim()
                                                    : string.Empty,

                                                City = (reader["Company_City"] != null)
                                                    ? reader["Company_City"].ToString().Trim()
                                                    : string.Empty,

                                                State = (reader["Company_State"] != null)
                                                    ? reader["Company_State"].ToString().Trim()
                                                    : string.Empty,

                                                PostalCode = (reader["Company_Zip"] != null)
                                                    ? reader["Company_Zip"].ToString().Trim()
                                                    : string.Empty,

                                                PhoneNumber = (reader["Company_Phone"] != null)
                                                    ? reader["Company_Phone"].ToString().Trim()
                                                    : string.Empty,

                                                TollFreeNumber = (reader["Company_TollFree"] != null)
                                                        ? reader["Company_TollFree"].ToString().Trim()
                                                        : string.Empty,

                                                FaxNumber = (reader["Company_Fax"] != null)
                                                    ? reader["Company_Fax"].ToString().Trim()
                                                    : string.Empty,

                                                Email = (reader["Company_Email"] != null)
                                                    ? reader["Company_Email"].ToString().Trim()
                                                    : string.Empty,

                                                PriceAdjustment = (reader["PriceAdjustment"] != DBNull.Value)
                                                    ? Convert.ToDouble(reader["PriceAdjustment"].ToString().Trim())
                                                    : 1.0d,

                                                DiscountAdjustment = (reader["DiscountAdjustment"] != DBNull.Value)
                                                    ? Convert.ToDouble(reader["DiscountAdjustment"].ToString().Trim())
                                                    : 1.0d,

                                                SFDiscountAdjustment = (reader["SFDiscountAdjustment"] != DBNull.Value)
                                                    ? Convert.ToDouble(reader["SFDiscountAdjustment"].ToString().Trim())
                                                    : 1.0d,

                                                PrimaryContact = (reader["Company_Main_Contact"] != null)
                                                    ? reader["Company_Main_Contact"].ToString().Trim()
                                                    : string.Empty,

                                                Territoriy = (reader["Company_Territories"] != null)
                                                    ? reader["Company_Territories"].ToString().Trim()
                                                    : string.Empty,

                                                TerritoriyExclusive = ((reader["Company_Territories_Exclusive"] != null)
                                                ? (reader["Company_Territories_Exclusive"].ToString().Trim().ToUpper() == "TRUE" ? 1 : 0)
                                                    : 0) != 0,

                                                TerritoriyNotes = (reader["Company_Territories_Notes"] != null)
                                                    ? reader["Company_Territories_Notes"].ToString().Trim()
                                                    : string.Empty,

                                                Notes = (reader["Company_Notes"] != null)
                                                    ? reader["Company_Notes"].ToString()
                                                    : string.Empty,

                                                Inactive = ((reader["Active"] != null) ? (reader["Active"].ToString() == "0" ? 1 : 0) : 1) != 0
                                            };

                                            // The key is compared after ToUpper, so "Company Name"
                                            // and "id" also match; a null key throws inside the
                                            // per-row try, so every row is logged and skipped and
                                            // an empty dictionary is returned.
                                            if(key.ToUpper() == "COMPANY NAME")
                                                dictDistributors.Add(distRow.CompanyName.Trim(), distRow);
                                            else if (key.ToUpper() == "ID")
                                                dictDistributors.Add(distRow.Key, distRow);
                                        }
                                        catch
                                        {
                                            // Reached both for conversion errors and for
                                            // Dictionary.Add throwing on a duplicate key, so a
                                            // second company with the same name or ID is dropped
                                            // here with the same generic message.
                                            Console.WriteLine("Error Reading From DistributorCompanies");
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
                // Only failures outside the per-row try reach here, such as the query itself
                // failing; the caller then gets null.
                Console.WriteLine(string.Format("GetDistributorDataFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }

            // Runs after the try, so it is reached only on success or when the connection did not
            // open.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributorDataFromDatabase > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributorDataFromDatabase > Connection Open"));
            }

            // May hold fewer rows than the table's active count when rows were skipped by the
            // per-row catch.
            return dictDistributors;
        }

        /// <summary>
        /// Looks up one active distributor by exact company name through a parameterized query and
        /// maps it with the same column rules as GetDistributorDataFromDatabase.
        /// </summary>
        public static Distributor GetDistributor(string companyname)
        {
            // Starts as an empty Distributor so that a name with no active match, or a connection
            // that fails to open, returns this object instead of null.
            Distributor distRow = new Distributor();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                string DistributorsTableName = "DistributorCompanies";

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string sqlCOMMAND =
                            string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' AND [Company_Name] = @CompanyName", DistributorsTableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            // A null company name is sent as an empty string, which matches only
                            // rows whose Company_Name is empty.
                            command.Parameters.AddWithValue("@CompanyName", companyname ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // If more than one active row has the name, the last one read
                                    // wins. A row that fails to convert is logged and null is
                                    // returned. With no match the method returns
                                    // an empty Distributor rather than null.
                                    while (reader.Read())
                                    {
                                        try
                                        {
                                            // Same field mapping as in
                                            // GetDistributorDataFromDatabase: DBNull adjustments
                                            // default to 1.0, TerritoriyExclusive needs the text
                                            // "TRUE" in any case, and Company_Notes is the one
                                            // text column left untrimmed.
                                            distRow = new Distributor
                                            {
                                                Key = reader["ID"].ToString().Trim(),

                                                CompanyName = (reader["Company_Name"] != null)
                                                    ? reader["Company_Name"].ToString().Trim()
                                                    : string.Empty,

                                                RepAbbrev = (reader["Company_Name_Abbrev"] != null)
                                                    ? reader["Company_Name_Abbrev"].ToString().Trim()
                                                    : string.Empty,

                                                Address1 = (reader["Company_Address"] != null)
                                                    ? reader["Company_Address"].ToString().Trim()
                                                    : string.Empty,

                                                Address2 = (reader["Company_Address_Line2"] != null)
                                                    ? reader["Company_Address_Line2"].ToString().Trim()
                                                    : string.Empty,

                                                City = (reader["Company_City"] != null)
                                                    ? reader["Company_City"].ToString().Trim()
                                                    : string.Empty,

                                                State = (reader["Company_State"] != null)
                                                    ? reader["Company_State"].ToString().Trim()
                                                    : string.Empty,

                                                PostalCode = (reader["Company_Zip"] != null)
                                                    ? reader["Company_Zip"].ToString().Trim()
                                                    : string.Empty,

                                                PhoneNumber = (reader["Company_Phone"] != null)
                                                    ? reader["Company_Phone"].ToString().Trim()
                                                    : string.Empty,

                                                TollFreeNumber = (reader["Company_TollFree"] != null)
                                                        ? reader["Company_TollFree"].ToString().Trim()
                                                        : string.Empty,

                                                FaxNumber = (reader["Company_Fax"] != null)
                                                    ? reader["Company_Fax"].ToString().Trim()
                                                    : string.Empty,

                                                Email = (reader["Company_Email"] != null)
                                                    ? reader["Company_Email"].ToString().Trim()
                                                    : string.Empty,

                                                PriceAdjustment = (reader["PriceAdjustment"] != DBNull.Value)
                                                    ? Convert.ToDouble(reader["PriceAdjustment"].ToString().Trim())
                                                    : 1.0d,

                                                DiscountAdjustment = (reader["DiscountAdjustment"] != DBNull.Value)
                                                    ? Convert.ToDouble(reader["DiscountAdjustment"].ToString().Trim())
                                                    : 1.0d,

                                                SFDiscountAdjustment = (reader["SFDiscountAdjustment"] != DBNull.Value)
                                                    ? Convert.ToDouble(reader["SFDiscountAdjustment"].ToString().Trim())
                                                    : 1.0d,

                                                PrimaryContact = (reader["Company_Main_Contact"] != null)
                                                    ? reader["Company_Main_Contact"].ToString().Trim()
                                                    : string.Empty,

                                                Territoriy = (reader["Company_Territories"] != null)
                                                    ? reader["Company_Territories"].ToString().Trim()
                                                    : string.Empty,

                                                TerritoriyExclusive = ((reader["Company_Territories_Exclusive"] != null)
                                                ? (reader["Company_Territories_Exclusive"].ToString().Trim().ToUpper() == "TRUE" ? 1 : 0)
                                                    : 0) != 0,

                                                TerritoriyNotes = (reader["Company_Territories_Notes"] != null)
                                                    ? reader["Company_Territories_Notes"].ToString().Trim()
                                                    : string.Empty,

                                                Notes = (reader["Company_Notes"] != null)
                                                    ? reader["Company_Notes"].ToString()
                                                    : string.Empty,

                                                Inactive = ((reader["Active"] != null) ? (reader["Active"].ToString() == "0" ? 1 : 0) : 1) != 0
                                            };
                                        }
                                        catch (Exception ex)
                                        {
                                            // A conversion failure on any matching row ends the
                                            // method at once with null, even if an earlier row had
                                            // already been read successfully.
                                            Console.WriteLine(string.Format("GetDistributor Error:\n\n{0}", ex.Message));
                                            return null;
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
                // Failures outside the row mapping, such as the query itself failing, also give
                // null, so callers must handle both null and an empty Distributor.
                Console.WriteLine(string.Format("GetDistributor Error:\n\n{0}", ex.Message));
                return null;
            }

            // Reached only on success or when the connection did not open; with the using block
            // finished the shared connection normally reports Closed.
            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDistributor > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDistributor > Connection Open"));
            }

            // Holds the last matching row read, or the empty Distributor created at the start when
            // nothing matched.
            return distRow;
        }

        /// <summary>
        /// Returns the DiscountAdjustment value of the active distributor with the given name,
        /// treating every missing or unreadable value as 1.0.
        /// </summary>
        public static double GetDiscountAdjustment(string companyname)
        {
            // 1.0 is what the caller receives when no row matches, the connection does not open,
            // or the stored value is DBNull.
            double distDiscount = 1.0;

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                string DistributorsTableName = "DistributorCompanies";

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string sqlCOMMAND =
                            string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' AND [Company_Name] = @CompanyName", DistributorsTableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            // A null company name is sent as an empty string rather than as a SQL
                            // NULL parameter.
                            command.Parameters.AddWithValue("@CompanyName", companyname ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // With several active rows of the same name, each readable row
                                    // overwrites distDiscount, so the last one read decides the
                                    // result.
                                    while (reader.Read())
                                    {
                                        try
                                        {
                                            double DiscountAdjustment = (reader["DiscountAdjustment"] != DBNull.Value)
                                                ? Convert.ToDouble(reader["DiscountAdjustment"].ToString().Trim())
                                                : 1.0d;

                                            // Only assigned when conversion succeeded; the empty
                                            // catch below leaves the previous value, initially
                                            // 1.0, in place for a row that cannot be converted.
                                            distDiscount = DiscountAdjustment;
                                        }
                                        catch
                                        {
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
                // A failure outside the per-row try, such as the query failing, also gives 1.0, so
                // the caller cannot tell an error from a stored 1.0.
                Console.WriteLine(string.Format("GetDiscountAdjustment Error:\n\n{0}", ex.Message));
                return 1.0;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetDiscountAdjustment > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetDiscountAdjustment > Connection Open"));
            }

            return distDiscount;
        }

        /// <summary>
        /// Returns the SFDiscountAdjustment value of the active distributor with the given name,
        /// with the same fallbacks to 1.0 as GetDiscountAdjustment.
        /// </summary>
        public static double GetSFDiscountAdjustment(string companyname)
        {
            double distDiscount = 1.0;
            
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                string DistributorsTableName = "DistributorCompanies";

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string sqlCOMMAND =
                            string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' AND [Company_Name] = @CompanyName", DistributorsTableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@CompanyName", companyname ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        try
                                        {
                                            // DBNull gives 1.0; text such as "0.9" is converted
                                            // with the current culture, and a value that cannot be
                                            // converted throws into the empty catch below.
                                            double SFDiscountAdjustment = (reader["SFDiscountAdjustment"] != DBNull.Value)
                                                ? Convert.ToDouble(reader["SFDiscountAdjustment"].ToString().Trim())
                                                : 1.0d;

                                            // A row whose value cannot be converted leaves
                                            // distDiscount unchanged, and with several matching
                                            // rows the last readable one wins.
                                            distDiscount = SFDiscountAdjustment;
                                        }
                                        catch
                                        {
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
                // Returns 1.0 on errors instead of null, matching the method's non-nullable double
                // result.
                Console.WriteLine(string.Format("GetSFDiscountAdjustment Error:\n\n{0}", ex.Message));
                return 1.0;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("GetSFDiscountAdjustment > Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("GetSFDiscountAdjustment > Connection Open"));
            }

            return distDiscount;
        }
        #endregion Distributors

        #region PlayDesigner SpecLinks

        /// <summary>
        /// Loads all active spec-link rows of the named table, ordered by ID, and also caches the
        /// list in _PlayDesignerSpecLinks for GetSpecLinksForPartNumber.
        /// </summary>
        public static List<SpecLookupData> GetPlayDesignerSpecLinks(string tableName)
        {
            List<SpecLookupData> lstSpecLinks = new List<SpecLookupData>();
            
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Only rows with Active equal to '1' are loaded, and the table name is
                        // inserted into the statement text.
                        string sqlCOMMAND = string.Format("SELECT * FROM [dbo].[{0}] WHERE [Active]='1' ORDER BY [ID]", tableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // ID goes through Convert.ToInt32, so a row whose ID text
                                        // is not an integer throws, the method returns null, and
                                        // the cached list keeps its previous value.
                                        SpecLookupData lsdTemp = new SpecLookupData
                                        {
                                            ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                            SpecAssemblyNum = reader["SpecAssemblyNum"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim()
                                        };

                                        // SpecID is parsed leniently: empty or non-numeric text
                                        // leaves tmpInt at 0 instead of throwing, e.g. "" gives
                                        // SpecID 0.
                                        int tmpInt = 0;
                                        int.TryParse(reader["SpecID"].ToString().Trim(), out tmpInt);
                                        lsdTemp.SpecID = tmpInt;
                                        
                                        lstSpecLinks.Add(lsdTemp);
                                    }
                                }
                            }
                        }
                    }

                    // The cache is replaced only after every row has been read and only when the
                    // connection opened, so a failed load never leaves a partial list in
                    // _PlayDesignerSpecLinks.
                    _PlayDesignerSpecLinks = lstSpecLinks;
                }

            }
            catch (Exception ex)
            {
                // On error the caller gets null while _PlayDesignerSpecLinks still holds whatever
                // an earlier successful call stored.
                Console.WriteLine(string.Format("GetPlayDesignerSpecLinks Error:\n\n{0}", ex.Message));
                return null;
            }

            if (ShowConsoleMessages)
            {
                if (sqlConnection.State == ConnectionState.Closed) Console.WriteLine(string.Format("SQL Connection Closed"));
                else if (sqlConnection.State == ConnectionState.Open) Console.WriteLine(string.Format("SQL Connection Open"));
            }

            return lstSpecLinks;
        }

        /// <summary>
        /// Returns the PDF file names for one part number, built from the spec-link rows cached in
        /// _PlayDesignerSpecLinks by GetPlayDesignerSpecLinks.
        /// </summary>
        public static List<string> GetSpecLinksForPartNumber(string PartNumber, List<SpecLookupData> PlayDesignerSpecLinks)
        {
            List<string> lstSpecNumbers = new List<string>();


            try
            {
                // Part numbers must match exactly, case included, and each match yields
                // SpecAssemblyNum plus ".pdf", e.g. "A100" gives "A100.pdf"; duplicates are kept.
                IEnumerable<string> linqSpecData =
                  from row in _PlayDesignerSpecLinks.Cast<SpecLookupData>()

                  where row.PartNumber == PartNumber

                  orderby row.PartNumber

                  select string.Format("{0}.pdf", row.SpecAssemblyNum);

                // The query is deferred, so it runs here inside the try; a null
                // _PlayDesignerSpecLinks makes Cast throw ArgumentNullException, which is caught
                // and turned into a null result.
                lstSpecNumbers = linqSpecData.ToList();

            }
            catch (Exception ex)
            {
                // The null return here also covers the case where the spec links were never
                // loaded.
                Console.WriteLine(string.Format("GetSpecLinksForPartNumber Error:\n\n{0}", ex.Message));
                return null;
            }

            return lstSpecNumbers;
        }
        #endregion PlayDesigner SpecLinks

        #region PDQuotes

        /// <summary>
        /// Loads every shipping row of a saved-quote table in the database named by _DBDC, keyed by
        /// quote number, with one Shipping entry per quote.
        /// </summary>
        internal static Dictionary<string, Shipping> GetPDQuotesShipping(string tableName)
        {
            Dictionary<string, Shipping> lstShipping = new Dictionary<string, Shipping>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // The database name from _DBDC and the table name are both inserted into
                        // the statement text; no Active filter applies to quote tables.
                        string sqlCOMMAND = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // OrderID is filled from the QuoteNumber column, and a
                                        // database NULL in any column becomes "" through DBNull's
                                        // ToString.
                                        Shipping lsdTemp = new Shipping
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            OrderID = reader["QuoteNumber"].ToString().Trim(),

                                            ShipName = reader["LocationName"].ToString().Trim(),
                                            ShipAddress1 = reader["AddressLine1"].ToString().Trim(),
                                            ShipAddress2 = reader["AddressLine2"].ToString().Trim(),
                                            ShipCity = reader["City"].ToString().Trim(),
                                            ShipState = reader["State"].ToString().Trim(),
                                            ShipPostalCode = reader["Zip"].ToString().Trim(),
                                            ShipCountry = reader["Country"].ToString().Trim()
                                        };

                                        // When a quote has several shipping rows, only the first
                                        // one read is kept and the others are dropped without a
                                        // message.
                                        if (!lstShipping.ContainsKey(lsdTemp.OrderID)) lstShipping.Add(lsdTemp.OrderID, lsdTemp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPDQuotesShipping Error:\n\n{0}", ex.Message));
                return null;
            }

            return lstShipping;
        }

        /// <summary>
        /// Reads the shipping row for one quote number, or an empty Shipping when the connection
        /// does not open or no row matches.
        /// </summary>
        internal static Shipping GetPDQuotesShipping(string tableName, string QuoteNumber)
        {
            // Pre-created so that a quote with no shipping row yields an empty Shipping object
            // rather than null.
            Shipping lsdTemp = new Shipping();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        string sqlCOMMAND = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber", _DBDC, tableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            // A null quote number is sent as an empty string, so it matches only
                            // rows with an empty QuoteNumber.
                            command.Parameters.AddWithValue("@QuoteNumber", QuoteNumber ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // If a quote has several shipping rows, each one replaces
                                        // the last, so this overload keeps the last row read while
                                        // the dictionary overload keeps the first.
                                        lsdTemp = new Shipping
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            OrderID = reader["QuoteNumber"].ToString().Trim(),

                                            ShipName = reader["LocationName"].ToString().Trim(),
                                            ShipAddress1 = reader["AddressLine1"].ToString().Trim(),
                                            ShipAddress2 = reader["AddressLine2"].ToString().Trim(),
                                            ShipCity = reader["City"].ToString().Trim(),
                                            ShipState = reader["State"].ToString().Trim(),
                                            ShipPostalCode = reader["Zip"].ToString().Trim(),
                                            ShipCountry = reader["Country"].ToString().Trim()
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPDQuotesShipping Error:\n\n{0}", ex.Message));
                // Failures give null, so callers must check for both null and an empty Shipping.
                return null;
            }

            // Has the last matching row, or the empty Shipping created at the start.
            return lsdTemp;
        }

        /// <summary>
        /// Returns the component list saved for one part on one quote, taken from the tab-separated
        /// Components column of the row matching orderDetail's OrderID and ProductNum.
        /// </summary>
        internal static List<string> GetPDQuoteComponents(string tableName, OrderDetail orderDetail)
        {
            List<string> lstComponents = new List<string>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Both the quote number and the part number must match, and both are
                        // passed as parameters.
                        string sqlCOMMAND = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber AND [PartNumber] = @PartNumber",
                            _DBDC, tableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            // A null orderDetail throws here, which the catch turns into a null
                            // result; null OrderID or ProductNum values are sent as empty strings.
                            command.Parameters.AddWithValue("@QuoteNumber", orderDetail.OrderID ?? string.Empty);
                            command.Parameters.AddWithValue("@PartNumber", orderDetail.ProductNum ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Each matching row replaces lstComponents, so with several
                                    // rows for the same quote and part only the last one read is
                                    // returned.
                                    while (reader.Read())
                                    {
                                        // ID must be an integer; text that is not makes
                                        // Convert.ToInt32 throw and the whole method returns null.
                                        int ID = Convert.ToInt32(reader["ID"].ToString().Trim());
                                        string QuoteNumber = reader["QuoteNumber"].ToString().Trim();
                                        // Trimming removes leading and trailing tabs as well as
                                        // spaces before the split, so "\tA\tB\t" becomes "A\tB".
                                        string Components = reader["Components"].ToString().Trim();

                                        // cTAB is the tab character, the separator between
                                        // component entries.
                                        Char cTAB = string.Format("{0}", "\t").ToCharArray()[0];
                                        // Split keeps empty entries, so "A\t\tB" gives "A", "",
                                        // "B", and an empty Components value gives a list with one
                                        // empty string rather than an empty list.
                                        lstComponents = Components.Split(cTAB).ToList();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPDQuoteComponents Error:\n\n{0}", ex.Message));
                return null;
            }

            return lstComponents;
        }

        /// <summary>
        /// Returns one OrderComponents entry per row saved for a quote, with Components left as the
        /// raw trimmed tab-separated text instead of split.
        /// </summary>
        internal static List<OrderComponents> GetPDQuoteComponentsByQuoteNumber(string tableName, string QuoteNumber)
        {
            List<OrderComponents> lstOrderComponents = new List<OrderComponents>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Matches on QuoteNumber alone, so every part of the quote is returned, in
                        // the order the server returns them.
                        string sqlCOMMAND = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber",
                            _DBDC, tableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@QuoteNumber", QuoteNumber ?? string.Empty);

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        // A database NULL in any of these columns becomes ""
                                        // through DBNull's ToString rather than causing an error.
                                        OrderComponents lookupItem = new OrderComponents
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            QuoteNumber = reader["QuoteNumber"].ToString().Trim(),
                                            PartNumber = reader["PartNumber"].ToString().Trim(),
                                            Components = reader["Components"].ToString().Trim()
                                        };

                                        // Rows are not deduplicated, so two rows for the same part
                                        // both appear in the list.
                                        lstOrderComponents.Add(lookupItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPDQuoteComponentsByQuoteNumber Error:\n\n{0}", ex.Message));
                return null;
            }

            return lstOrderComponents;
        }

        

        /// <summary>
        /// Loads saved quote line items keyed by their row ID; each item holds its quote number in OrderID.
        /// </summary>
        internal static Dictionary<string, OrderDetail> GetPDQuoteDetails(string tableName)
        {
            // Stays empty when the connection does not open; any row that fails to convert
            // discards the whole load, because the catch returns null.
            Dictionary<string, OrderDetail> lstOrderDetails = new Dictionary<string, OrderDetail>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Reads the whole table without filtering by quote or Active, so every
                        // saved line item of every quote is loaded.
                        string sqlCOMMAND = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);

                        using (SqlCommand command = new SqlCommand(sqlCOMMAND, sqlConnection))
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        OrderDetail lookupItem = new OrderDetail
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            OrderID = reader["QuoteNumber"].ToString().Trim(),
                                            ProductNum = reader["PartNumber"].ToString().Trim(),

                                            Filename = reader["Filename"].ToString().Trim(),
                                            Description = reader["Description"].ToString().Trim(),

                                            Qty = Convert.ToDouble(reader["Qty"].ToString().Trim()),
                                            NonPDItem = true,

                                            BasePrice = Convert.ToDouble(reader["BasePrice"].ToString().Trim()),
                                            PriceOverride = Convert.ToDouble(reader["PriceOverrides"].ToString().Trim()),
                                            UnitPrice = Convert.ToDouble(reader["UnitPrice"].ToString().Trim()),
                                            UnitWeight = Convert.ToDouble(reader["UnitWeight"].ToString().Trim()),

                                            Discount = Convert.ToDouble(reader["Discount"].ToString().Trim()),

                                            Notes = reader["Notes"].ToString().Trim()
                                        };

                                        // Unlike the fields above, the surcharge amount is parsed
                                        // leniently: NULL or non-numeric text leaves 0.0, e.g. ""
                                        // gives 0 and "12.5" gives 12.5 under a culture with a
                                        // period decimal separator.
                                        string strTemp = (reader["SurchargeAmount"] != null) ? reader["SurchargeAmount"].ToString().Trim() : "0";
                                        double dTemp = 0.0;
                                        double.TryParse(strTemp, out dTemp);
                                        lookupItem.SurchargeAmount = dTemp;

                                        // The surcharge percent uses the same lenient parse, so an
                                        // unreadable value becomes 0.0 instead of aborting the
                                        // load.
                                        string strTemp2 = (reader["SurchargePercent"] != null) ? reader["SurchargePercent"].ToString().Trim() : "0";
                                        double dTemp2 = 0.0;
                                        double.TryParse(strTemp2, out dTemp2);
                                        lookupItem.SurchargePercent = dTemp2;

                                        // An item with no stored file name falls back to its part
                                        // number, e.g. Filename "" and ProductNum "X100" give
                                        // Filename "X100"; when both are empty the name stays
                                        // empty.
                                        if (lookupItem.Filename == string.Empty && lookupItem.ProductNum != string.Empty) lookupItem.Filename = lookupItem.ProductNum;

                                        // The dictionary is keyed by row ID, so every line item of
                                        // a quote is kept.
                                        if (!lstOrderDetails.ContainsKey(lookupItem.ID)) lstOrderDetails.Add(lookupItem.ID, lookupItem);
                                    }          
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // One bad row anywhere in the table discards every row already read, and the
                // caller gets null.
                Console.WriteLine(string.Format("GetPDQuoteDetails Error:\n\n{0}", ex.Message));
                return null;
            }

            return lstOrderDetails;
        }

        #endregion PDQuotes
    }
}
