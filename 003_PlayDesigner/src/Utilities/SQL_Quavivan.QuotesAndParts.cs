/*
 * Loads quote headers, quote line items, catalog items, and parts with their sub-parts from SQL
 * Server into in-memory lists and dictionaries. Each method builds a new connection in the
 * class-level sqlConnection field, runs one SELECT, and maps every row by column name into a data
 * object. A caught exception makes a method return null, while a connection that fails to open
 * yields an empty collection. Quote details fetch each line's components, and parts fetch their
 * sub-items first, both retrying with a sleep until the inner call returns non-null. Quote headers
 * get normalized dates and company names and can be cut down afterwards to an inclusive date
 * range.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using PlayDesigner.Data_Structures;
using SQLTables;

namespace PlayDesigner.Utilities
{
    public partial class SQL_Quavivan
    {
        /// <summary>
        /// Returns the line items of one quote, or of every quote when QuoteNumber is empty or
        /// "All", with each line's ComponentsList filled from compTableName; null means an
        /// exception was caught, for example a non-numeric Qty or price column.
        /// </summary>
        internal static List<OrderDetail> GetPDQuoteDetails(string tableName, string compTableName, string QuoteNumber)
        {
            // Stays empty, rather than null, when OpenSQLConnection reports failure, so the
            // component loop below then has nothing to do.
            var listOD = new List<OrderDetail>();
            try
            {
                // Overwrites the shared sqlConnection field, so any other method that runs at the
                // same time on this class replaces the same reference.
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        var queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                        // A null QuoteNumber passes both checks, so the filtered query runs and
                        // the parameter below supplies an empty string.
                        if (QuoteNumber != string.Empty && QuoteNumber != "All")
                            queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [QuoteNumber] = @QuoteNumber",
                                _DBDC, tableName);
                        using (var command = new SqlCommand(queryStr, sqlConnection))
                        {
                            // Added on both paths; when the unfiltered query is used, the SQL text
                            // never refers to @QuoteNumber.
                            command.Parameters.AddWithValue("@QuoteNumber", QuoteNumber ?? string.Empty);
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                    while (reader.Read())
                                    {
                                        var od = new OrderDetail
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            OrderID = reader["QuoteNumber"].ToString().Trim(),
                                            ProductNum = reader["PartNumber"].ToString().Trim(),
                                            Filename = reader["Filename"].ToString().Trim(),
                                            Qty = Convert.ToDouble(reader["Qty"].ToString().Trim()),
                                            BasePrice = Convert.ToDouble(reader["BasePrice"].ToString().Trim()),
                                            PriceOverride = Convert.ToDouble(reader["PriceOverrides"].ToString().Trim()),
                                            UnitPrice = Convert.ToDouble(reader["UnitPrice"].ToString().Trim()),
                                            UnitWeight = Convert.ToDouble(reader["UnitWeight"].ToString().Trim()),
                                            Discount = Convert.ToDouble(reader["Discount"].ToString().Trim()),
                                            Notes = reader["Notes"].ToString().Trim()
                                        };

                                        //A-0059 - updated so PD can rebuild the details pane 
                                        var sa = reader["SurchargeAmount"] != null ? reader["SurchargeAmount"].ToString().Trim() : "0";
                                        // A NULL column comes back as DBNull, whose string is
                                        // empty; TryParse then fails and leaves amount at 0, so a
                                        // missing surcharge reads as zero.
                                        double.TryParse(sa, out double amount);
                                        od.SurchargeAmount = amount;

                                        // Same rule as the amount: NULL or unparsable text gives a
                                        // SurchargePercent of 0.
                                        var sp = reader["SurchargePercent"] != null ? reader["SurchargePercent"].ToString().Trim() : "0";
                                        double.TryParse(sp, out double percent);
                                        od.SurchargePercent = percent;

                                        // A line with no filename falls back to its part number,
                                        // so "" plus "AB-12" gives a Filename of "AB-12"; when
                                        // both are empty the filename stays empty.
                                        if (od.Filename == string.Empty && od.ProductNum != string.Empty)
                                            od.Filename = od.ProductNum;
                                        var desc = reader["Description"].ToString().Trim();

                                        //set FactorPrice to OPTIONAL
                                        if (desc.Contains("[Optional]"))
                                        {
                                            // The marker is stripped from the shown text and
                                            // FactorPrice is cleared instead, so "Bench
                                            // [Optional]" becomes Description "Bench" with
                                            // FactorPrice false.
                                            desc = desc.Replace("[Optional]", "").Trim();
                                            od.FactorPrice = false;
                                        }
                                        od.Description = desc;

                                        // Rows are appended in reader order with no check for
                                        // duplicate IDs.
                                        listOD.Add(od);
                                    }
                            }
                        }
                    }
                }
                // Runs only after the reader and connection are disposed, because each
                // GetPDQuoteComponents call opens its own connection through the same shared
                // field.
                foreach (var od in listOD)
                {
                    od.ComponentsList = GetPDQuoteComponents(compTableName, od);
                    // Null from GetPDQuoteComponents is treated as a transient failure, so the
                    // loop sleeps _repeatTime and calls again, beeping first when _debugBeep is
                    // set, and leaves only once it gets a list.
                    while (od.ComponentsList == null)
                    {
                        System.Threading.Thread.Sleep(_repeatTime);
                        if (_debugBeep)
                        {
                            Console.Beep();
                        }
                        od.ComponentsList = GetPDQuoteComponents(compTableName, od);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPDQuoteDetails Error:\n\n{0}", ex.Message));
                // Any exception, including one from the component loop, discards the rows already
                // read and returns null instead of a partial list.
                return null;
            }
            return listOD;
        }

        /// <summary>
        /// Returns quote headers keyed by QuoteNumber, filtered by active state, by LIKE search
        /// criteria and, when date is "from|to", by an inclusive date range; returns an empty
        /// dictionary when both showActive and showInactive are false, and null on any exception.
        /// </summary>
        internal static Dictionary<string, PDQuotesType> GetPDQuotes(MainWindow mw, bool allreps, string tableName,
            List<SearchCriteria> searchCriteria, string date, bool showActive, bool showInactive)
        {
            var pdQuotes = new Dictionary<string, PDQuotesType>();
            var pdQuotes2 = new Dictionary<string, PDQuotesType>();


            var _logdata = new List<string>();

            try
            {
                // With neither flag set, no query runs and the method falls through to return the
                // empty pdQuotes2.
                if (showActive || showInactive)
                {
                    var FromDate = new DateTime();
                    var ToDate = new DateTime();
                    if (date != string.Empty)
                    {
                        // The date string must contain a '|' separator; with no separator dates[1]
                        // throws IndexOutOfRangeException, which the outer catch turns into a null
                        // result.
                        var dates = date.Split('|');
                        FromDate = ConvertStringToDateTime(dates[0]);
                        ToDate = ConvertStringToDateTime(dates[1]);
                        // Moves the upper bound to 23:59 of the end day so quotes dated that day
                        // still pass the <= test; "1/1/2020|1/31/2020" covers 1/1 00:00 through
                        // 1/31 23:59.
                        ToDate = ToDate.Date.AddHours(23).AddMinutes(59); //11:59 PM
                    }

                    sqlConnection = new SqlConnection(_SQL_Connection_String);
                    var stopWatch = new Stopwatch();
                    stopWatch.Start();


                    if (OpenSQLConnection(sqlConnection))
                    {
                        using (sqlConnection)
                        {
                            var parameters = new List<SqlParameter>();
                            // Starting query for active rows only; both flags set drops the Active
                            // filter, and inactive-only switches it to '0'.
                            var queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='1'", _DBDC,
                                tableName);
                            if (showActive && showInactive)
                                queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}]", _DBDC, tableName);
                            else if (!showActive && showInactive)
                                queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='0'", _DBDC,
                                    tableName);

                            // Any search criteria replace the active-state query with a bare
                            // SELECT; the Active condition is then added back in the block after
                            // the criteria are built.
                            if (searchCriteria != null && searchCriteria.Count > 0)
                            {
                                queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] ", _DBDC, tableName);
                                if (searchCriteria.Count == 1)
                                {
                                    // Without allreps, a search for the fixed company name matches
                                    // either that exact name or any name containing a second fixed
                                    // fragment, and in that case no parameter is added.
                                    if (searchCriteria[0].Name == "CompanyName" && !allreps)
                                    {
                                        if (searchCriteria[0].Value == "Quavivan Systems")
                                        {
                                            queryStr +=
                                                string.Format(
                                                    "WHERE ([CompanyName] ='Quavivan Systems' OR [CompanyName] like '%Belrerio%')");
                                        }
                                        else
                                        {
                                            queryStr +=
                                                string.Format("WHERE [{0}] Like '%' + @p0 + '%'", searchCriteria[0].Name);
                                            // The value is passed as a parameter, while the column
                                            // name is inserted directly into the SQL text inside
                                            // brackets.
                                            parameters.Add(new SqlParameter("@p0", (object)searchCriteria[0].Value ?? string.Empty));
                                        }
                                    }
                                    else
                                    {
                                        queryStr += string.Format("WHERE [{0}] Like '%' + @p0 + '%'", searchCriteria[0].Name);
                                        parameters.Add(new SqlParameter("@p0", (object)searchCriteria[0].Value ?? string.Empty));
                                    }
                                }
                                else if (searchCriteria.Count > 1)
                                {
                                    // Criteria are joined with AND, and each parameter is named
                                    // from its position in the list, so City "Oak" and State "TX"
                                    // give "[City] like '%' + @p0 + '%' AND [State] like '%' + @p1
                                    // + '%'".
                                    queryStr += string.Format("WHERE ");
                                    var i = 0;
                                    foreach (var sc in searchCriteria)
                                    {
                                        // Positions are counted for every criterion, so when a
                                        // fixed company clause adds no parameter, the numbering
                                        // still keeps its place, such as @p0 and then @p2.
                                        if (i >= 1)
                                            queryStr += string.Format(" AND ");
                                        if (sc.Name == "CompanyName" && !allreps)
                                        {
                                            if (sc.Value == "Quavivan Systems")
                                            {
                                                queryStr +=
                                                    string.Format(
                                                        "([CompanyName] ='Quavivan Systems' OR [CompanyName] like '%Belrerio%') ");
                                            }
                                            else
                                            {
                                                // Same LIKE clause as the general branch below, used
                                                // for company-name searches that don't match the
                                                // fixed name.
                                                queryStr += string.Format("[{0}] like '%' + @p{1} + '%'", sc.Name, i);
                                                parameters.Add(new SqlParameter("@p" + i, (object)sc.Value ?? string.Empty));
                                            }
                                        }
                                        else
                                        {
                                            queryStr += string.Format("[{0}] like '%' + @p{1} + '%'", sc.Name, i);
                                            parameters.Add(new SqlParameter("@p" + i, (object)sc.Value ?? string.Empty));
                                        }
                                        i++;
                                    }
                                }
                            }

                            // The Active condition is appended only when the query already has a
                            // WHERE with a comparison or LIKE and no [Active] term of its own, so
                            // a criterion named Active keeps its own test; with both flags set
                            // nothing is added.
                            if (queryStr.ToUpper().Contains("WHERE") && !queryStr.ToUpper().Contains("[ACTIVE]"))
                            {
                                if (queryStr.ToUpper().Contains("]='") || queryStr.ToUpper().Contains("] ='") ||
                                    queryStr.ToUpper().Contains("] = '") || queryStr.ToUpper().Contains("LIKE"))
                                {
                                    if (showActive && !showInactive)
                                        queryStr += string.Format(" AND [Active]='1'");
                                    if (!showActive && showInactive)
                                        queryStr += string.Format(" AND [Active]='0'");
                                }
                            }
                            else if (!queryStr.ToUpper().Contains("WHERE") && !queryStr.ToUpper().Contains("[ACTIVE]"))
                            {
                                // Reached when there were no criteria and the query has no WHERE;
                                // since the starting queries all mention [Active] except the
                                // both-flags one, this branch changes nothing for the flag
                                // combinations that reach it.
                                if (showActive && !showInactive)
                                    queryStr += string.Format(" WHERE [Active]='1'");
                                if (!showActive && showInactive)
                                    queryStr += string.Format(" WHERE [Active]='0'");
                            }

                            // parameters holds exactly the @pN values the text refers to; it stays
                            // empty for the unfiltered and fixed-company cases.
                            using (var command = new SqlCommand(queryStr, sqlConnection))
                            {
                                command.Parameters.AddRange(parameters.ToArray());
                                using (var reader = command.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        while (reader.Read())
                                        {
                                            // Money and total columns are kept as trimmed strings,
                                            // while ID must parse as an int and HasUnlockedItems
                                            // is true only for the text "1".
                                            var pdq = new PDQuotesType
                                            {
                                                ID = Convert.ToInt32(reader["ID"].ToString().Trim()),
                                                SourceTable = tableName,
                                                QuoteNumber = reader["QuoteNumber"].ToString().Trim(),
                                                QuoteType = reader["QuoteType"].ToString().Trim(),
                                                QuoteOrigin = reader["QuoteOrigin"].ToString().Trim(),
                                                HasUnlockedItems = reader["HasUnlockedItems"].ToString().Trim() == "1",
                                                CompanyName = reader["CompanyName"].ToString().Trim(),
                                                PDUsername = reader["PDUsername"].ToString().Trim(),
                                                SalesContactResponsible =
                                                    reader["SalesContactResponsible"].ToString().Trim(),
                                                Designer = reader["Designer"].ToString().Trim(),
                                                ProjectName = reader["ProjectName"].ToString().Trim(),
                                                ProjectNumber = reader["ProjectNumber"].ToString().Trim(),
                                                ProjectType = reader["ProjectType"].ToString().Trim(),
                                                City = reader["City"].ToString().Trim(),
                                                State = reader["State"].ToString().Trim(),
                                                Zip = reader["Zip"].ToString().Trim(),
                                                OrderRetail = reader["OrderRetail"].ToString().Trim(),
                                                OrderCost = reader["OrderCost"].ToString().Trim(),
                                                Freight = reader["Freight"].ToString().Trim(),
                                                TotalCost = reader["TotalCost"].ToString().Trim(),
                                                TotalRetail = reader["TotalRetail"].ToString().Trim(),

                                                // A-0059: updating to provide exports of surcharges used
                                                SurchargeStartDate = reader["SurchargeStartDate"] != null ? reader["SurchargeStartDate"].ToString().Trim() : string.Empty,
                                                SurchargeEndDate = reader["SurchargeEndDate"] != null ? reader["SurchargeEndDate"].ToString().Trim() : string.Empty,

                                                Notes = reader["Notes"].ToString().Trim(),
                                                Active = reader["Active"].ToString().Trim()
                                            };

                                            try
                                            {
                                                // Converts stored dates to month/day/year text so
                                                // ConvertStringToDateTime can compare them in the
                                                // date filter later.
                                                var Date = reader["QuoteDate"].ToString().Trim();
                                                var Month = new Dictionary<string, string>
                                                {
                                                    {"Jan", "1"},
                                                    {"Feb", "2"},
                                                    {"Mar", "3"},
                                                    {"Apr", "4"},
                                                    {"May", "5"},
                                                    {"Jun", "6"},
                                                    {"Jul", "7"},
                                                    {"Aug", "8"},
                                                    {"Sep", "9"},
                                                    {"Oct", "10"},
                                                    {"Nov", "11"},
                                                    {"Dec", "12"}
                                                };

                                                // Day-month-year text with a month abbreviation,
                                                // such as "15-May-2018", splits into "15", "May" and
                                                // "2018" and becomes "5/15/2018".
                                                if (Date.Contains("-") && (Date.Contains("Jan") || Date.Contains("Feb") ||
                                                                           Date.Contains("Mar") ||
                                                                           Date.Contains("Apr") ||
                                                                           Date.Contains("May") || Date.Contains("Jun") ||
                                                                           Date.Contains("Jul") ||
                                                                           Date.Contains("Aug") ||
                                                                           Date.Contains("Sep") ||
                                                                           Date.Contains("Oct") ||
                                                                           Date.Contains("Nov") || Date.Contains("Dec")))
                                                {
                                                    var oldstr = Date;
                                                    var items = Date.Split('-').ToList();
                                                    // The abbreviation must be exactly the middle part;
                                                    // "15-May-2018 10:00" keeps "2018 10:00" as its year
                                                    // part, and a string with only one dash throws and
                                                    // is caught below.
                                                    if (Month.ContainsKey(items[1]))
                                                    {
                                                        Date = string.Format("{0}/{1}/{2}", Month[items[1]], items[0],
                                                            items[2]);
                                                        _logdata.Add(string.Format("Q# {0}  {1} > {2}",
                                                            pdq.QuoteNumber, oldstr, Date));
                                                    }
                                                }
                                                else
                                                {
                                                    if (Date.Contains("/"))
                                                    {
                                                        var oldstr = Date;
                                                        // Only three-part slash dates are recognized, and a
                                                        // non-numeric part throws inside Convert.ToInt32,
                                                        // which the empty catch absorbs.
                                                        var items = Date.Split('/').ToList();
                                                        // YYYY/MM/DD
                                                        if (items[0].Length == 4 && Convert.ToInt32(items[1]) <= 12 &&
                                                            Convert.ToInt32(items[2]) >= 1 &&
                                                            Convert.ToInt32(items[2]) <= 31)
                                                        {
                                                            // Year first, so "2018/05/15" becomes "05/15/2018";
                                                            // leading zeros are kept.
                                                            Date = string.Format("{0}/{1}/{2}", items[1], items[2],
                                                                items[0]);
                                                            _logdata.Add(string.Format("Q# {0}  {1} > {2}",
                                                                pdq.QuoteNumber, oldstr, Date));
                                                        }
                                                        // DD/MM/YYYY
                                                        else if (Convert.ToInt32(items[0]) > 12 &&
                                                                 Convert.ToInt32(items[1]) >= 1 &&
                                                                 Convert.ToInt32(items[1]) <= 31 &&
                                                                 items[2].Length == 4)
                                                        {
                                                            // A first part above 12 can only be a day, so
                                                            // "25/12/2018" becomes "12/25/2018"; ambiguous text
                                                            // like "05/06/2018" matches neither case and is kept
                                                            // as it is.
                                                            Date = string.Format("{0}/{1}/{2}", items[1], items[0],
                                                                items[2]);
                                                            _logdata.Add(string.Format("Q# {0}  {1} > {2}",
                                                                pdq.QuoteNumber, oldstr, Date));
                                                        }
                                                    }
                                                }

                                                // Skipped when the conversion throws, so such a row
                                                // keeps whatever QuoteDate PDQuotesType starts with
                                                // and is still added to the results.
                                                pdq.QuoteDate = Date; // 5/15/2018
                                            }
                                            catch
                                            {
                                            }

                                            // Company names containing the fixed fragment are
                                            // shown under the fixed company name, matching the
                                            // combined search used above.
                                            if (pdq.CompanyName.Contains("Belrerio"))
                                                pdq.CompanyName = "Quavivan Systems";

                                            //A-0051 SurchargeAmount and SurchargePercent data types defined in PdQuote
                                            var sc = reader["SurchargeAmount"] != null ? reader["SurchargeAmount"].ToString().Trim() : "0";
                                            
                                            // NULL or unparsable surcharge text leaves d at 0, as
                                            // in GetPDQuoteDetails.
                                            double.TryParse(sc, out double d);
                                            pdq.SurchargeAmount = d;


                                            var sp = reader["SurchargePercent"] != null ? reader["SurchargePercent"].ToString().Trim() : "0"; 
                                            double.TryParse(sp, out double pc);
                                            pdq.SurchargePercent = pc;


                                            // When several rows share a QuoteNumber, the first one
                                            // read is kept and later ones are dropped.
                                            if (!pdQuotes.ContainsKey(pdq.QuoteNumber))
                                                pdQuotes.Add(pdq.QuoteNumber, pdq);

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The time logged covers opening, the query and row mapping, but not the date
                    // filtering below.
                    stopWatch.Stop();
                    var elapsedTime = Math.Round(stopWatch.Elapsed.TotalSeconds, 2);
                    Console.WriteLine("GetPDQuotes took " + elapsedTime.ToString() + " seconds");

                    // An empty date string skips range filtering, so the default FromDate and
                    // ToDate values are never used.
                    if (date != string.Empty)
                    {
                        //Filter pdQuotes by Date Range

                        pdQuotes2.Clear();
                        // Both ends are inclusive, and each quote's QuoteDate is parsed twice; a
                        // parse exception surfaces during the foreach below and is caught by the
                        // outer handler, which returns null.
                        var dateCHeck = pdQuotes
                            .Where(lineitem =>
                                ConvertStringToDateTime(lineitem.Value.QuoteDate) >= FromDate &&
                                ConvertStringToDateTime(lineitem.Value.QuoteDate) <= ToDate)
                            .Select(
                                lineitem => lineitem.Value);

                        // Keys in pdQuotes are already unique, so this check only guards against a
                        // repeat of the same QuoteNumber.
                        foreach (var pdq in dateCHeck)
                        {
                            //Check if pdq already exist in pdQuotes2
                            if (!pdQuotes2.ContainsKey(pdq.QuoteNumber))
                                pdQuotes2.Add(pdq.QuoteNumber, pdq);
                        }
                    }
                    else
                    {
                        //Copy pdQuotes data to pdQuotes2
                        pdQuotes2.Clear();
                        // No date range means every collected quote is copied over unchanged.
                        var dateCHeck = pdQuotes.Select(lineitem => lineitem.Value);

                        foreach (var pdq in dateCHeck)
                        {
                            //Check if pdq already exist in pdQuotes2
                            if (!pdQuotes2.ContainsKey(pdq.QuoteNumber))
                                pdQuotes2.Add(pdq.QuoteNumber, pdq);
                        }
                    }

                    // Returns a separate dictionary from pdQuotes that holds the same PDQuotesType
                    // instances.
                    return pdQuotes2;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPDQuotes Error:\n\n{0}", ex.Message));
                return null;
            }
            // Reached only when showActive and showInactive are both false, giving an empty
            // dictionary.
            return pdQuotes2;
        }

        /// <summary>
        /// Returns active catalog items grouped by Category, leaving out any part number that is
        /// already a key in pricingDictionary; filter "All" or empty loads every filter value, and
        /// null means an exception was caught.
        /// </summary>
        internal static Dictionary<string, List<ComponentData>> GetQuoteItemsFromDatabase(
            Dictionary<string, PlayDesignerPricingExt> pricingDictionary, string tableName, string filter,
            bool timeresults)
        {
            var catalogDict = new Dictionary<string, List<ComponentData>>();


            try
            {
                var stopWatch = new Stopwatch();
                if (timeresults)
                    stopWatch.Start();

                sqlConnection = new SqlConnection(_SQL_Connection_String);

                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Active is compared with the text 'Yes' here, unlike the '1' and '0' used
                        // for quote headers.
                        var queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='Yes' ORDER BY [Category]", _DBDC, tableName);
                        if (filter != string.Empty && filter != "All")
                            queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='Yes' AND [Filter] = @Filter ORDER BY [Category]", _DBDC, tableName);
                        using (var command = new SqlCommand(queryStr, sqlConnection))
                        {
                            // A null filter passes both checks above, so the filtered query runs
                            // and compares [Filter] with an empty string.
                            command.Parameters.AddWithValue("@Filter", filter ?? string.Empty);
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var rItem = new ComponentData
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Category = reader["Category"].ToString().Trim(),
                                            Partnumber = reader["PartNumber"].ToString().Trim(),
                                            Name = reader["Name"].ToString().Trim(),
                                            Manufacturer = reader["Manufacturer"].ToString().Trim(),
                                            Price = Convert.ToDouble(reader["Price"].ToString().Trim()),
                                            Discount = Convert.ToDouble(reader["Discount"].ToString().Trim()),
                                            Freight = Convert.ToDouble(reader["Freight"].ToString().Trim()),
                                            Filter = reader["Filter"].ToString().Trim()
                                        };
                                        // A NULL surcharge comes back as DBNull with an empty
                                        // string, so TryParse fails and Surcharge becomes 0.
                                        var surcharge = reader["Surcharge"] != null ? reader["Surcharge"].ToString() : string.Empty;
                                        double.TryParse(surcharge, out double d);
                                        rItem.Surcharge = d;

                                        // Parts with an entry in pricingDictionary are skipped, so
                                        // the catalog lists only items that have no pricing entry;
                                        // a null pricingDictionary throws and gives a null result.
                                        if (!pricingDictionary.ContainsKey(rItem.Partnumber))
                                        {
                                            // A category's list is created on its first item, and
                                            // items are added in the ORDER BY Category sequence
                                            // the database returns.
                                            if (!catalogDict.ContainsKey(rItem.Category))
                                                catalogDict.Add(rItem.Category, new List<ComponentData>());
                                            if (catalogDict.ContainsKey(rItem.Category))
                                                catalogDict[rItem.Category].Add(rItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (timeresults)
                {
                    stopWatch.Stop();
                    Utilities.WriteTimeToConsole(stopWatch, "GetQuoteItemsFromDatabase");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetQuoteItemsFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }
            return catalogDict;
        }

        /// <summary>
        /// Same query and row mapping as GetQuoteItemsFromDatabase, but the result is a flat
        /// dictionary keyed by part number; timeresults is accepted, but this method does no
        /// timing.
        /// </summary>
        internal static Dictionary<string, ComponentData> GetQuoteItemsByPartNumber(
            Dictionary<string, PlayDesignerPricingExt> pricingDictionary, string tableName, string filter,
            bool timeresults)
        {
            var catalogDict = new Dictionary<string, ComponentData>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Apart from the grouping, the query, filter and parameter rules are the
                        // same as in GetQuoteItemsFromDatabase.
                        var queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='Yes' ORDER BY [Category]", _DBDC, tableName);
                        if (filter != string.Empty && filter != "All")
                            queryStr = string.Format("SELECT * FROM [{0}].[dbo].[{1}] WHERE [Active]='Yes' AND [Filter] = @Filter ORDER BY [Category]", _DBDC, tableName);
                        using (var command = new SqlCommand(queryStr, sqlConnection))
                        {
                            command.Parameters.AddWithValue("@Filter", filter ?? string.Empty);
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var rItem = new ComponentData
                                        {
                                            ID = reader["ID"].ToString().Trim(),
                                            Category = reader["Category"].ToString().Trim(),
                                            Partnumber = reader["PartNumber"].ToString().Trim(),
                                            Name = reader["Name"].ToString().Trim(),
                                            Manufacturer = reader["Manufacturer"].ToString().Trim(),
                                            Price = Convert.ToDouble(reader["Price"].ToString().Trim()),
                                            Discount = Convert.ToDouble(reader["Discount"].ToString().Trim()),
                                            Freight = Convert.ToDouble(reader["Freight"].ToString().Trim()),
                                            Filter = reader["Filter"].ToString().Trim()
                                        };
                                        var surcharge = reader["Surcharge"] != null ? reader["Surcharge"].ToString() : string.Empty;
                                        double.TryParse(surcharge, out double d);
                                        rItem.Surcharge = d;

                                        // Parts with an entry in pricingDictionary are dropped,
                                        // and among rows that share a part number the first one
                                        // read wins.
                                        if (!pricingDictionary.ContainsKey(rItem.Partnumber))
                                        {
                                            if (!catalogDict.ContainsKey(rItem.Partnumber))
                                                catalogDict.Add(rItem.Partnumber, rItem);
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
                Console.WriteLine(string.Format("GetQuoteItemsByPartNumber Error:\n\n{0}", ex.Message));
                return null;
            }
            return catalogDict;
        }

        /// <summary>
        /// Returns every row of tableName keyed by PartNumber, each with its sub-item list
        /// attached; returns null on any exception, including a duplicate PartNumber.
        /// </summary>
        internal static Dictionary<string, PartsTable> GetPartsFromDatabase(string tableName)
        {
            // Sub-items are loaded first, on their own connection, so they are ready to attach
            // while the parts reader runs.
            var subItemsDict = GetPartsSubItemsFromDatabase("PartsSubItems");
            // GetPartsSubItemsFromDatabase returns null only after catching an exception, so this
            // loop sleeps _repeatTime, optionally beeps, and retries until that load succeeds.
            while (subItemsDict == null)
            {
                System.Threading.Thread.Sleep(_repeatTime);
                if (_debugBeep)
                {
                    Console.Beep();
                }
                subItemsDict = GetPartsSubItemsFromDatabase("PartsSubItems");
            }

            var partsDictionary = new Dictionary<string, PartsTable>();
            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // Only schema and table are named, so the query runs against the
                        // connection's default database, unlike the quote queries that use _DBDC.
                        using (var command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName),
                            sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var part = new PartsTable();

                                        part.ID = reader["ID"].ToString().Trim();
                                        part.PartNumber = reader["PartNumber"] != null
                                            ? reader["PartNumber"].ToString().Trim()
                                            : string.Empty;
                                        part.Name = reader["Name"] != null
                                            ? reader["Name"].ToString().Trim()
                                            : string.Empty;
                                        part.Description = reader["Description"] != null
                                            ? reader["Description"].ToString().Trim()
                                            : string.Empty;
                                        // Numeric columns are tested against DBNull, so NULL gives
                                        // 0, while a non-numeric value still throws and gives a
                                        // null result.
                                        part.Price = reader["Price"] != DBNull.Value
                                            ? Convert.ToDouble(reader["Price"].ToString().Trim())
                                            : 0;
                                        part.Weight = reader["Weight"] != DBNull.Value
                                            ? Convert.ToDouble(reader["Weight"].ToString().Trim())
                                            : 0;
                                        part.Discount = reader["Discount"] != DBNull.Value
                                            ? Convert.ToDouble(reader["Discount"].ToString().Trim())
                                            : 0;
                                        part.MaxQty = reader["MaxQty"] != DBNull.Value
                                            ? Convert.ToDouble(reader["MaxQty"].ToString().Trim())
                                            : 0;
                                        part.Qty = reader["Qty"] != DBNull.Value
                                            ? Convert.ToDouble(reader["Qty"].ToString().Trim())
                                            : 0;
                                        part.Material = reader["Material"] != null
                                            ? reader["Material"].ToString().Trim()
                                            : string.Empty;
                                        part.Category = reader["Category"] != null
                                            ? reader["Category"].ToString().Trim()
                                            : string.Empty;
                                        part.Selectable = reader["Selectable"] != null
                                            ? reader["Selectable"].ToString().Trim()
                                            : string.Empty;

                                        // Sub-items are matched by equal PartNumber and
                                        // Parent_PartNumber text after trimming; parts with no
                                        // children keep whatever SubItems PartsTable starts with.
                                        if (subItemsDict.ContainsKey(part.PartNumber))
                                            part.SubItems = subItemsDict[part.PartNumber];

                                        // Dictionary.Add throws on a repeated part number, and the
                                        // catch then returns null for the whole load.
                                        partsDictionary.Add(part.PartNumber, part);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPartsFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }

            // Reports the state of the connection this method created; once the using block has
            // disposed it, the state reads Closed.
            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine(string.Format("SQL Connection Closed"));
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine(string.Format("SQL Connection Open"));

            return partsDictionary;
        }

        /// <summary>
        /// Returns sub-parts grouped by Parent_PartNumber, or null on any exception;
        /// GetPartsFromDatabase relies on null as its retry signal.
        /// </summary>
        internal static Dictionary<string, List<PurchasesPartsDetail>> GetPartsSubItemsFromDatabase(string tableName)
        {
            var subItemsDict = new Dictionary<string, List<PurchasesPartsDetail>>();

            try
            {
                sqlConnection = new SqlConnection(_SQL_Connection_String);
                if (OpenSQLConnection(sqlConnection))
                {
                    using (sqlConnection)
                    {
                        // As with the parts table, only schema and table are named, so the default
                        // database of the connection is used.
                        using (var command = new SqlCommand(string.Format("SELECT * FROM [dbo].[{0}]", tableName),
                            sqlConnection))
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        var part = new PurchasesPartsDetail();

                                        part.ID = reader["ID"].ToString().Trim();
                                        // A NULL parent part number becomes an empty string, so
                                        // all such rows end up under the "" key.
                                        part.ParentPartNum = reader["Parent_PartNumber"] != null
                                            ? reader["Parent_PartNumber"].ToString().Trim()
                                            : string.Empty;
                                        part.PartNumber = reader["PartNumber"] != null
                                            ? reader["PartNumber"].ToString().Trim()
                                            : string.Empty;
                                        part.Name = reader["Name"] != null
                                            ? reader["Name"].ToString().Trim()
                                            : string.Empty;
                                        part.Description = reader["Description"] != null
                                            ? reader["Description"].ToString().Trim()
                                            : string.Empty;
                                        part.Material = reader["Material"] != null
                                            ? reader["Material"].ToString().Trim()
                                            : string.Empty;
                                        // Weight defaults to 0 on NULL; Convert.ToInt32 on the Qty
                                        // below rounds halves to even, so 2.5 becomes 2 and 3.5
                                        // becomes 4.
                                        part.Weight = reader["Weight"] != DBNull.Value
                                            ? Convert.ToDouble(reader["Weight"].ToString().Trim())
                                            : 0;
                                        // Qty is read as a number and rounded to an integer here.
                                        part.Qty = reader["Qty"] != DBNull.Value ? Convert.ToInt32(Convert.ToDouble(reader["Qty"].ToString().Trim())) : 0;
                                        // The Price column is stored as MSRP on the sub-item.
                                        part.MSRP = reader["Price"] != DBNull.Value
                                            ? Convert.ToDouble(reader["Price"].ToString().Trim())
                                            : 0;
                                        part.Discount = reader["Discount"] != DBNull.Value
                                            ? Convert.ToDouble(reader["Discount"].ToString().Trim())
                                            : 0;

                                        // The first child of a parent creates its list and later
                                        // children are appended in reader order.
                                        if (!subItemsDict.ContainsKey(part.ParentPartNum))
                                            subItemsDict.Add(part.ParentPartNum, new List<PurchasesPartsDetail>{part});
                                        else if (subItemsDict.ContainsKey(part.ParentPartNum))
                                            subItemsDict[part.ParentPartNum].Add(part);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("GetPartsSubItemsFromDatabase Error:\n\n{0}", ex.Message));
                return null;
            }

            if (sqlConnection.State == System.Data.ConnectionState.Closed)
                Console.WriteLine(string.Format("SQL Connection Closed"));
            else if (sqlConnection.State == System.Data.ConnectionState.Open)
                Console.WriteLine(string.Format("SQL Connection Open"));
            // The returned lists are the same instances that GetPartsFromDatabase assigns to
            // PartsTable.SubItems.
            return subItemsDict;
        }
    }
}
