/*
 * Writes quote, freight, user, pricing-log and announcement data to SQL Server through insert,
 * field-by-field update, soft-delete and hard-delete helpers. Each helper that talks to the
 * database directly opens its own SqlConnection from _SQL_Connection_String. The others route
 * every change through UpdateTableField, one column per call. Table names are spliced into the SQL
 * text with string.Format, while row values travel as named parameters. A quote spans four tables,
 * which QuoteDataSource resolves from one key through the entries "Quotes", "Details",
 * "Components" and "Shipping". Errors are caught, printed to the console and reported as false or
 * "Failure" instead of being rethrown.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;

namespace PlayDesigner.Utilities
{
  public partial class SQL_Quavivan
  {
    /// <summary>
    /// Inserts one quote line item into tableName and returns true only if the insert ran without
    /// an exception. Before inserting, it writes a derived BasePrice back onto the passed
    /// orderDetail, so the caller's object is changed even when the insert later fails.
    /// CreatePDQuotes calls it once per line item after setting OrderID, which is stored as the
    /// row's QuoteNumber.
    /// </summary>
    internal static bool CreatePDQuoteDetails(PlayDesigner.Data_Structures.OrderDetail orderDetail, string tableName)
    {
      bool flag;
  
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          string str2 = string.Format("INSERT INTO [{0}] ([QuoteNumber], [PartNumber], [Filename], [Description], [Qty], [BasePrice], [PriceOverrides], [UnitPrice], [UnitWeight], [Discount], [SurchargePercent], [SurchargeAmount], [Notes], [Components]) VALUES (@QuoteNumber, @PartNumber, @Filename, @Description, @Qty, @BasePrice, @PriceOverrides, @UnitPrice, @UnitWeight, @Discount, @SurchargePercent, @SurchargeAmount, @Notes, @Components)", (object) tableName);
          using (SqlCommand sqlCommand = new SqlCommand(str2, sqlConnection))
          {
            // BasePrice is the unit price minus any override. For example, UnitPrice 100 with
            // PriceOverride 15 gives BasePrice 85. With no override (exactly 0.0), BasePrice
            // equals UnitPrice, so the stored base and unit prices match.
            if (orderDetail.PriceOverride == 0.0)
              orderDetail.BasePrice = orderDetail.UnitPrice;
            else
            {
              orderDetail.BasePrice = orderDetail.UnitPrice - orderDetail.PriceOverride;
            }
  
            sqlCommand.Parameters.AddWithValue("@QuoteNumber", (object) orderDetail.OrderID);
            sqlCommand.Parameters.AddWithValue("@PartNumber", (object) orderDetail.ProductNum);
            // The Filename column keeps the item's own filename only when ComponentDataDictionary
            // knows it. Otherwise the product number is stored in its place, so an unknown
            // filename never reaches the table.
            if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ContainsKey(orderDetail.Filename))
              sqlCommand.Parameters.AddWithValue("@Filename", (object) orderDetail.Filename);
            else
              sqlCommand.Parameters.AddWithValue("@Filename", (object) orderDetail.ProductNum);
            // Items with FactorPrice false are marked in their stored description. A description
            // "Bench" becomes "Bench [Optional]", while priced-in items keep the text unchanged.
            sqlCommand.Parameters.AddWithValue("@Description", (object) (orderDetail.FactorPrice ? orderDetail.ProductDesc : string.Format("{0} [Optional]", (object) orderDetail.ProductDesc)));
            sqlCommand.Parameters.AddWithValue("@Qty", (object) orderDetail.Qty);
            sqlCommand.Parameters.AddWithValue("@BasePrice", (object) orderDetail.BasePrice);
            sqlCommand.Parameters.AddWithValue("@PriceOverrides", (object) orderDetail.PriceOverride);
            sqlCommand.Parameters.AddWithValue("@UnitPrice", (object) orderDetail.UnitPrice);
            sqlCommand.Parameters.AddWithValue("@UnitWeight", (object) orderDetail.UnitWeight);
            sqlCommand.Parameters.AddWithValue("@Discount", (object) orderDetail.Discount);
            sqlCommand.Parameters.AddWithValue("@SurchargePercent", (object) orderDetail.SurchargePercent);
            sqlCommand.Parameters.AddWithValue("@SurchargeAmount", (object) orderDetail.SurchargeAmount);
            sqlCommand.Parameters.AddWithValue("@Notes", (object) orderDetail.Notes);
            sqlCommand.Parameters.AddWithValue("@Components", (object) orderDetail.Components);
            sqlCommand.ExecuteNonQuery();
          }
        }
        // Reached only after ExecuteNonQuery returns, so true means the row insert completed
        // without throwing.
        flag = true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("CreatePDQuoteDetails Error:\n\n{0}", (object) ex.Message));
        flag = false;
      }
      return flag;
    }
  
    /// <summary>
    /// Saves a whole quote: the header row in tableName, then one detail and one component insert
    /// per line item, then the shipping row. tableName does double duty as the header table and as
    /// the QuoteDataSource key for the child tables. The child helpers report their own failures
    /// through bool results that are not read here. The returned flag therefore means only that the
    /// header insert and these calls finished without an exception reaching this catch.
    /// </summary>
    internal static bool CreatePDQuotes(string username, PlayDesigner.Data_Structures.PDQuotesType quotedata, string tableName)
    {
      bool flag;
  
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          // Column and parameter order differ from the AddWithValue calls below, which is fine
          // because SqlCommand binds parameters by name, not by position.
          string format1 = "INSERT INTO [dbo].[{0}] ([PDUsername], [QuoteNumber], [QuoteDate], [QuoteType], [QuoteOrigin], [HasUnlockedItems], [CompanyName], [SalesContactResponsible], [Designer], [ProjectName], [ProjectNumber], [ProjectType], [City], [State], [Zip], [Notes], [SurchargePercent], [SurchargeAmount], [SurchargeStartDate], [SurchargeEndDate], [OrderRetail], [OrderCost], [Freight], [TotalCost], [TotalRetail], [Active]) VALUES (@PDUsername, @QuoteNumber, @QuoteDate, @QuoteType, @QuoteOrigin, @HasUnlockedItems, @CompanyName, @SalesContactResponsible, @Designer, @ProjectName, @ProjectNumber, @ProjectType, @City, @State, @Zip, @Notes, @SurchargePercent, @SurchargeAmount, @SurchargeStartDate, @SurchargeEndDate,@OrderRetail, @OrderCost, @Freight, @TotalCost, @TotalRetail, @Active)";
          string cmdText = string.Format(format1, (object) tableName);
          using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
          {
            sqlCommand.Parameters.AddWithValue("@PDUsername", (object) username);
            sqlCommand.Parameters.AddWithValue("@QuoteNumber", (object) quotedata.QuoteNumber);
            sqlCommand.Parameters.AddWithValue("@QuoteDate", (object) quotedata.QuoteDate);
            sqlCommand.Parameters.AddWithValue("@QuoteType", (object) quotedata.QuoteType);
            sqlCommand.Parameters.AddWithValue("@QuoteOrigin", (object) quotedata.QuoteOrigin);
            // The boolean is stored as the string "1" or "0" rather than as a .NET bool.
            sqlCommand.Parameters.AddWithValue("@HasUnlockedItems", quotedata.HasUnlockedItems ? (object) "1" : (object) "0");
            sqlCommand.Parameters.AddWithValue("@CompanyName", (object) quotedata.CompanyName);
            sqlCommand.Parameters.AddWithValue("@SalesContactResponsible", (object) quotedata.SalesContactResponsible);
            sqlCommand.Parameters.AddWithValue("@Designer", (object) quotedata.Designer);
            sqlCommand.Parameters.AddWithValue("@ProjectName", (object) quotedata.ProjectName);
            sqlCommand.Parameters.AddWithValue("@ProjectNumber", (object) quotedata.ProjectNumber);
            sqlCommand.Parameters.AddWithValue("@ProjectType", (object) quotedata.ProjectType);
            sqlCommand.Parameters.AddWithValue("@City", (object) quotedata.City);
            sqlCommand.Parameters.AddWithValue("@State", (object) quotedata.State);
            sqlCommand.Parameters.AddWithValue("@Zip", (object) quotedata.Zip);
            sqlCommand.Parameters.AddWithValue("@OrderRetail", (object) quotedata.OrderRetail);
            sqlCommand.Parameters.AddWithValue("@OrderCost", (object) quotedata.OrderCost);
            sqlCommand.Parameters.AddWithValue("@Freight", (object) quotedata.Freight);
            sqlCommand.Parameters.AddWithValue("@TotalCost", (object) quotedata.TotalCost);
            sqlCommand.Parameters.AddWithValue("@TotalRetail", (object) quotedata.TotalRetail);
            sqlCommand.Parameters.AddWithValue("@SurchargePercent", (object) quotedata.SurchargePercent);
            sqlCommand.Parameters.AddWithValue("@SurchargeAmount", (object) quotedata.SurchargeAmount);
            sqlCommand.Parameters.AddWithValue("@SurchargeStartDate", (object) quotedata.SurchargeStartDate);
            sqlCommand.Parameters.AddWithValue("@SurchargeEndDate", (object) quotedata.SurchargeEndDate);
            sqlCommand.Parameters.AddWithValue("@Notes", (object) quotedata.Notes);
            // Every newly created quote starts active. TrashPDQuotes and RestorePDQuotes later
            // flip this column between "0" and "1".
            sqlCommand.Parameters.AddWithValue("@Active", (object) "1");
            sqlCommand.ExecuteNonQuery();
          }
        }
        // The children are written only after the header insert succeeded, because an exception
        // there jumps to the catch and skips this loop.
        foreach (PlayDesigner.Data_Structures.OrderDetail lineItem in quotedata.LineItems)
        {
          // Stamps each line item with the quote number so CreatePDQuoteDetails writes it into the
          // detail row's QuoteNumber column, linking the row to this header.
          lineItem.OrderID = quotedata.QuoteNumber;
          SQL_Quavivan.CreatePDQuoteDetails(lineItem, SQL_Quavivan.QuoteDataSource[tableName]["Details"]);
          SQL_Quavivan.CreatePDQuoteComponents(lineItem, SQL_Quavivan.QuoteDataSource[tableName]["Components"]);
        }
        // Shipping is saved once per quote, keyed by the same QuoteNumber, after all line items.
        SQL_Quavivan.CreatePDQuotesShipping(quotedata.ShippingData, quotedata.QuoteNumber, SQL_Quavivan.QuoteDataSource[tableName]["Shipping"]);
        flag = true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("CreatePDQuotes Error:\n\n{0}", (object) ex.Message));
        flag = false;
      }
      return flag;
    }
     
    /// <summary>
    /// Inserts one freight type row into the fixed FreightData table. Each value is converted with
    /// ToString first, so every parameter is sent as a string. The object's GroupName lands in the
    /// Type column, the same mapping UpdateFreightData uses.
    /// </summary>
    internal static bool CreateFreightData(FreightData freightData)
    {
      bool flag;
  
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          string str2 = "FreightData";
          string str3 = string.Format("INSERT INTO [dbo].[{0}] ([Type], [Active], [UserDeletable], [UserModifiable]) VALUES (@Type, @Active, @UserDeletable, @UserModifiable)", (object) str2);
          using (SqlCommand sqlCommand = new SqlCommand(str3, sqlConnection))
          {
            sqlCommand.Parameters.AddWithValue("@Type", (object) freightData.GroupName.ToString());
            sqlCommand.Parameters.AddWithValue("@Active", (object) freightData.Active.ToString());
            sqlCommand.Parameters.AddWithValue("@UserDeletable", (object) freightData.UserDeletable.ToString());
            sqlCommand.Parameters.AddWithValue("@UserModifiable", (object) freightData.UserModifiable.ToString());
            sqlCommand.ExecuteNonQuery();
          }
        }
        flag = true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("CreateFreightData Error:\n\n{0}", (object) ex.Message));
        flag = false;
      }
      return flag;
    }
  
    /// <summary>
    /// Inserts one freight group row into the table named by FGD_TableName. Min, Max and
    /// FreightQuote are sent as their ToString text. UpdateFreightGroupData edits these same
    /// columns by ID.
    /// </summary>
    internal static bool CreateFreightGroupData(FreightGroupData freightGroupData)
    {
      bool flag;
  
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          string fgdTableName = SQL_Quavivan.FGD_TableName;
          string str2 = string.Format("INSERT INTO [dbo].[{0}] ([FreightGroup], [Min], [Max], [FreightQuote]) VALUES (@FreightGroup, @Min, @Max, @FreightQuote)", (object) fgdTableName);
          using (SqlCommand sqlCommand = new SqlCommand(str2, sqlConnection))
          {
            sqlCommand.Parameters.AddWithValue("@FreightGroup", (object) freightGroupData.FreightGroup.ToString());
            sqlCommand.Parameters.AddWithValue("@Min", (object) freightGroupData.Min.ToString());
            sqlCommand.Parameters.AddWithValue("@Max", (object) freightGroupData.Max.ToString());
            sqlCommand.Parameters.AddWithValue("@FreightQuote", (object) freightGroupData.FreightQuote.ToString());
            sqlCommand.ExecuteNonQuery();
          }
        }
        flag = true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("CreateFreightGroupData Error:\n\n{0}", (object) ex.Message));
        flag = false;
      }
      return flag;
    }
  
    /// <summary>
    /// Inserts one freight representative row into the fixed FreightRepData table, sending every
    /// field as its ToString text. UpdateFreightRepData later edits the same four columns by ID.
    /// </summary>
    internal static bool CreateFreightRepData(FreightRepData freightRepData)
    {
      bool flag;
  
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          string str2 = "FreightRepData";
          string str3 = string.Format("INSERT INTO [dbo].[{0}] ([FreightGroup], [Abbrev], [AccountNum], [Territories]) VALUES (@FreightGroup, @Abbrev, @AccountNum, @Territories)", (object) str2);
          using (SqlCommand sqlCommand = new SqlCommand(str3, sqlConnection))
          {
            sqlCommand.Parameters.AddWithValue("@FreightGroup", (object) freightRepData.FreightGroup.ToString());
            sqlCommand.Parameters.AddWithValue("@Abbrev", (object) freightRepData.Abbrev.ToString());
            sqlCommand.Parameters.AddWithValue("@AccountNum", (object) freightRepData.AccountNum.ToString());
            sqlCommand.Parameters.AddWithValue("@Territories", (object) freightRepData.Territories.ToString());
            sqlCommand.ExecuteNonQuery();
          }
        }
        flag = true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("CreateFreightRepData Error:\n\n{0}", (object) ex.Message));
        flag = false;
      }
      return flag;
    }
    /// <summary>
    /// Fills in log rows already created for a set of pricing overrides. It matches them by the
    /// first override's cost code and pairs them by position: override 0 goes to the first returned
    /// ID, override 1 to the second, and so on. OverrideData must hold at least one entry, because
    /// index 0 is read before the try block.
    /// </summary>
    public static void UpdatePricingOverrideLogEntry(
      string projectName,
      string hardwareID,
      string filename,
      string designTabName,
      List<PlayDesignerData.PricingOverride> OverrideData)
    {
      // If 3 overrides come in but only 2 records carry the cost code, the count check below
      // returns without writing anything. This keeps the positional pairing from running past the
      // end of createdRecordIDs.
      List<string> createdRecordIDs = SQL_Quavivan.GetIDofRecordsWithCostCode(OverrideData[0].CostCode);
      // Taken once, so every row updated in this call gets the same culture-formatted timestamp.
      string str = DateTime.Now.ToString();
      if (OverrideData.Count != createdRecordIDs.Count)
        return;
      try
      {
        int index = 0;
        // The first entry's cost code is written to every row, matching the code used to find the
        // records.
        string costCode = OverrideData[0].CostCode;
        foreach (PlayDesignerData.PricingOverride pricingOverride in OverrideData)
        {
          // Each field is a separate UpdateTableField call keyed on [ID]. An exception partway
          // through leaves the fields and rows already written in place, and the catch only prints
          // the message.
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "TimeStamp", str, "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "ProjectName", projectName, "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "HardwareID", hardwareID, "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "KCDFilename", filename, "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "DesignTab", designTabName, "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "Description", pricingOverride.Description, "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "Override", pricingOverride.Override.ToString(), "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "CostCode", costCode, "[ID]", createdRecordIDs[index]);
          SQL_Quavivan.UpdateTableField("pricingoverridelog", "CostPercent", pricingOverride.CostPercent.ToString(), "[ID]", createdRecordIDs[index]);
          ++index;
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("Error Message: {0}", (object) ex.Message));
      }
    }
    /// <summary>
    /// Refreshes a user's stored hardware details and installed program versions. Changes are made
    /// only when the stored record in PlayDesignerUsers exists with a non-empty Cypher and the same
    /// ID. The record is always read from PlayDesignerUsers, while writes go to tableName. Returns
    /// "Failure" only when an exception occurs. A user that fails the match check still gets
    /// "Success", with nothing written.
    /// </summary>
    public static string UpdatePlayDesignerUser(
      MainWindow mw,
      SQLTables.PlayDesignerUser user,
      string tableName)
    {
      try
      {
        SQLTables.PlayDesignerUser playDesignerUser = SQL_Quavivan.GetPlayDesignerUserByID("PlayDesignerUsers", user.ID.ToString());
        if (playDesignerUser.Cypher != string.Empty && playDesignerUser.ID == user.ID)
        {
          // Both sides are trimmed before comparing, so values that differ only in surrounding
          // whitespace cause no write. When a write happens, it stores the trimmed new value.
          if (playDesignerUser.CPU_Name.Trim() != user.CPU_Name.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "CPU_Name", user.CPU_Name.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.CPU_Family.Trim() != user.CPU_Family.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "CPU_Family", user.CPU_Family.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.CPU_Cores.Trim() != user.CPU_Cores.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "CPU_Cores", user.CPU_Cores.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.CPU_Score.Trim() != user.CPU_Score.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "CPU_Score", user.CPU_Score.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.HDD_Space.Trim() != user.HDD_Space.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "HDD_Space", user.HDD_Space.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.BIOS_SM.Trim() != user.BIOS_SM.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "BIOS_SM", user.BIOS_SM.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.BIOS_Serial.Trim() != user.BIOS_Serial.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "BIOS_Serial", user.BIOS_Serial.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.BIOS_Caption.Trim() != user.BIOS_Caption.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "BIOS_Caption", user.BIOS_Caption.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.BIOS_Maker.Trim() != user.BIOS_Maker.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "BIOS_Maker", user.BIOS_Maker.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.BIOS_ID.Trim() != user.BIOS_ID.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "BIOS_ID", user.BIOS_ID.Trim(), "ID", user.ID.ToString());
          if (playDesignerUser.SystemMemory.Trim() != user.SystemMemory.Trim())
            SQL_Quavivan.UpdateTableField(tableName, "SystemMemory", user.SystemMemory.Trim(), "ID", user.ID.ToString());
          // BinariesPath is concatenated directly with the file name, so it must already end with
          // a directory separator for the file to be found.
          string DesignerPath = Data_Structures.PDU.Instance.BinariesPath + "PlayDesigner.exe";
          if (File.Exists(DesignerPath))
          {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(DesignerPath);
            string str1 = string.Format("{0}", (object) versionInfo.Comments.Substring(0, 9));
            string str2 = string.Format("{0}", (object) versionInfo.Comments.Substring(9, 1));
            string str3 = str1 + " " + str2;
            SQL_Quavivan.UpdateTableField(tableName, "Version", str3, "ID", user.ID.ToString());
          }
          string PurchaseMangerPath = Data_Structures.PDU.Instance.BinariesPath + "PurchaseManager.exe";
          if (File.Exists(PurchaseMangerPath))
          {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(PurchaseMangerPath);
            // Unlike the PlayDesigner.exe version, the whole Comments string is stored unchanged.
            string str4 = string.Format("{0}", (object) versionInfo.Comments);
            string str5 = str4;
            SQL_Quavivan.UpdateTableField(tableName, "PMVersion", str5, "ID", user.ID.ToString());
          }
          string QuavivanDesignerPath = Data_Structures.PDU.Instance.BinariesPath + "QuavivanDesigner.exe";
          if (File.Exists(QuavivanDesignerPath))
          {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(QuavivanDesignerPath);
            string str6 = string.Format("{0}", (object) versionInfo.Comments);
            string str7 = str6;
            SQL_Quavivan.UpdateTableField(tableName, "PLVersion", str7, "ID", user.ID.ToString());
          }
          // Written on every matched call, even when no hardware field or version changed.
          SQL_Quavivan.UpdateTableField(tableName, "ActivityTimeStamp", user.ActivityTimeStamp.Trim(), "ID", user.ID.ToString());
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("UpdatePlayDesignerUser Error:\n\n{0}", (object) ex.Message));
        return string.Format("Failure");
      }
      return string.Format("Success");
    }
    /// <summary>
    /// Renames a quote across its four tables. tablename is the QuoteDataSource key, not a table
    /// name itself. All child rows are read first, while they still carry the old number, so their
    /// IDs can be used to update them after the header changes.
    /// </summary>
    internal static bool UpdateQuoteNumber(
      string username,
      string QuoteNumber,
      string NewQuoteNumber,
      string tablename)
    {
      try
      {
        string quotestable = SQL_Quavivan.QuoteDataSource[tablename]["Quotes"];
        string detailstable = SQL_Quavivan.QuoteDataSource[tablename]["Details"];
        string componentstable = SQL_Quavivan.QuoteDataSource[tablename]["Components"];
        string shippingtable = SQL_Quavivan.QuoteDataSource[tablename]["Shipping"];
        List<PlayDesigner.Data_Structures.OrderDetail> details;
        // Retries the read until it returns non-null, sleeping _repeatTime between attempts and
        // beeping when _debugBeep is set. There is no attempt limit, so the method blocks here
        // until the read succeeds.
        for (details = SQL_Quavivan.GetPDQuoteDetails(detailstable, componentstable, QuoteNumber);
          details == null;
          details = SQL_Quavivan.GetPDQuoteDetails(detailstable, componentstable, QuoteNumber))
        {
          Thread.Sleep(SQL_Quavivan._repeatTime);
          if (SQL_Quavivan._debugBeep)
            Console.Beep();
        }
        PlayDesigner.Data_Structures.Shipping shipping;
        for (shipping = SQL_Quavivan.GetPDQuotesShipping(shippingtable, QuoteNumber); shipping == null; shipping = SQL_Quavivan.GetPDQuotesShipping(shippingtable, QuoteNumber))
        {
          Thread.Sleep(SQL_Quavivan._repeatTime);
          if (SQL_Quavivan._debugBeep)
            Console.Beep();
        }
        List<PlayDesigner.Data_Structures.OrderComponents> components;
        for (components = SQL_Quavivan.GetPDQuoteComponentsByQuoteNumber(componentstable, QuoteNumber); components == null; components = SQL_Quavivan.GetPDQuoteComponentsByQuoteNumber(componentstable, QuoteNumber))
        {
          Thread.Sleep(SQL_Quavivan._repeatTime);
          if (SQL_Quavivan._debugBeep)
            Console.Beep();
        }
        // The header is renamed first. The ModifiedBy update on the next line must follow it
        // because it selects the row by NewQuoteNumber.
        SQL_Quavivan.UpdateTableField(quotestable, "QuoteNumber", NewQuoteNumber, "QuoteNumber", QuoteNumber);
        SQL_Quavivan.UpdateTableField(quotestable, "ModifiedBy", username, "QuoteNumber", NewQuoteNumber);
        // Child rows are updated by their own IDs gathered above rather than by QuoteNumber, one
        // UpdateTableField call per row.
        SQL_Quavivan.UpdateTableField(shippingtable, "QuoteNumber", NewQuoteNumber, "ID", shipping.ID);
        foreach (PlayDesigner.Data_Structures.OrderDetail orderDetail in details)
          SQL_Quavivan.UpdateTableField(detailstable, "QuoteNumber", NewQuoteNumber, "ID", orderDetail.ID);
        foreach (PlayDesigner.Data_Structures.OrderComponents orderComponents in components)
          SQL_Quavivan.UpdateTableField(componentstable, "QuoteNumber", NewQuoteNumber, "ID", orderComponents.ID);
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("UpdateQuoteNumber Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Soft-deletes a quote by setting Active to "0" and recording who did it. Here tablename is
    /// the header table itself, and the detail, component and shipping rows are left untouched.
    /// DeletePDQuotes is the variant that removes rows.
    /// </summary>
    internal static bool TrashPDQuotes(string username, string QuoteNumber, string tablename)
    {
      try
      {
        SQL_Quavivan.UpdateTableField(tablename, "Active", "0", "QuoteNumber", QuoteNumber);
        SQL_Quavivan.UpdateTableField(tablename, "ModifiedBy", username, "QuoteNumber", QuoteNumber);
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("TrashPDQuotes Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Undoes TrashPDQuotes by setting Active back to "1" on the header rows matching QuoteNumber
    /// and recording the user.
    /// </summary>
    internal static bool RestorePDQuotes(string username, string QuoteNumber, string tablename)
    {
      try
      {
        SQL_Quavivan.UpdateTableField(tablename, "Active", "1", "QuoteNumber", QuoteNumber);
        SQL_Quavivan.UpdateTableField(tablename, "ModifiedBy", username, "QuoteNumber", QuoteNumber);
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("RestorePDQuotes Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Overwrites nine columns of the catalogue row whose ID matches compdata.ID, one
    /// UpdateTableField call per column. Numeric fields are sent as ToString text. A failure
    /// partway leaves the earlier columns already changed, and the method returns false.
    /// </summary>
    internal static bool UpdateQuoteItem(PlayDesigner.Data_Structures.ComponentData compdata, string tableName)
    {
      try
      {
        string str = compdata.ID.ToString();
        SQL_Quavivan.UpdateTableField(tableName, "Category", compdata.Category, "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Partnumber", compdata.Partnumber, "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Name", compdata.Name, "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Manufacturer", compdata.Manufacturer, "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Price", compdata.Price.ToString(), "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Discount", compdata.Discount.ToString(), "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Freight", compdata.Freight.ToString(), "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Filter", compdata.Filter, "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Active", compdata.Active, "ID", str);
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("UpdateQuoteItem Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Updates the four columns of one FreightRepData row selected by ID, in the same column set
    /// that CreateFreightRepData inserts.
    /// </summary>
    internal static bool UpdateFreightRepData(FreightRepData freightRepData)
    {
      try
      {
        string str1 = "FreightRepData";
        string str2 = freightRepData.ID.ToString();
        SQL_Quavivan.UpdateTableField(str1, "FreightGroup", freightRepData.FreightGroup, "ID", str2);
        SQL_Quavivan.UpdateTableField(str1, "Abbrev", freightRepData.Abbrev, "ID", str2);
        SQL_Quavivan.UpdateTableField(str1, "AccountNum", freightRepData.AccountNum, "ID", str2);
        SQL_Quavivan.UpdateTableField(str1, "Territories", freightRepData.Territories, "ID", str2);
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("UpdateFreightRepData Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Updates one row of the FGD_TableName table by ID. Min and Max are converted with ToString,
    /// while FreightGroup and FreightQuote are passed as they are.
    /// </summary>
    internal static bool UpdateFreightGroupData(FreightGroupData freightGroupData)
    {
      try
      {
        string fgdTableName = SQL_Quavivan.FGD_TableName;
        string str = freightGroupData.ID.ToString();
        SQL_Quavivan.UpdateTableField(fgdTableName, "FreightGroup", freightGroupData.FreightGroup, "ID", str);
        SQL_Quavivan.UpdateTableField(fgdTableName, "Min", freightGroupData.Min.ToString(), "ID", str);
        SQL_Quavivan.UpdateTableField(fgdTableName, "Max", freightGroupData.Max.ToString(), "ID", str);
        SQL_Quavivan.UpdateTableField(fgdTableName, "FreightQuote", freightGroupData.FreightQuote, "ID", str);
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("UpdateFreightGroupData Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Updates one FreightData row by ID, writing GroupName into the Type column as
    /// CreateFreightData does.
    /// </summary>
    internal static bool UpdateFreightData(FreightData freightData)
    {
      try
      {
        string tableName = "FreightData";
        string str = freightData.ID.ToString();
        SQL_Quavivan.UpdateTableField(tableName, "Type", freightData.GroupName, "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "Active", freightData.Active.ToString(), "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "UserDeletable", freightData.UserDeletable.ToString(), "ID", str);
        SQL_Quavivan.UpdateTableField(tableName, "UserModifiable", freightData.UserModifiable.ToString(), "ID", str);
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("UpdateFreightData Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Deletes one EngineeringApprovalData row by ID. Nothing is returned, and errors are only
    /// printed.
    /// </summary>
    public static void DeleteEngApprovaldata(string ID)
    {
      // Only an exact empty string stops here. A null ID passes this check and is then sent as an
      // empty string by the ?? below.
      if (!(ID != string.Empty))
        return;
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          string str2 = "EngineeringApprovalData";
          string str3 = string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", (object) str2);
          using (SqlCommand sqlCommand = new SqlCommand(str3, sqlConnection))
          {
            sqlCommand.Parameters.AddWithValue("@ID", (object) (ID ?? string.Empty));
            sqlCommand.ExecuteNonQuery();
          }
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("Error Message: {0}", (object) ex.Message));
      }
    }
  
    /// <summary>
    /// Deletes an announcement and its sub-entries on one connection. It first removes the main row
    /// by ID, then every row in the sub-table whose Key equals that ID. If the first delete throws,
    /// the second is skipped and false is returned.
    /// </summary>
    internal static bool DeleteAnnouncement(
      string _AnnouncementsTable,
      string _AnnouncementsSubTable,
      PD_Announcement announcement)
    {
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          foreach (string cmdText in new List<string>()
          {
            string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", (object) _AnnouncementsTable),
            string.Format("DELETE FROM [dbo].[{0}] WHERE [Key] = @ID;", (object) _AnnouncementsSubTable)
          })
          {
            using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
            {
              // The ID is formatted as a string, so it reaches the server as text and relies on
              // SQL Server converting it for the comparison.
              sqlCommand.Parameters.AddWithValue("@ID", (object) string.Format("{0}", (object) announcement.ID));
              sqlCommand.ExecuteNonQuery();
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("DeleteAnnouncement Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  
    /// <summary>
    /// Deletes a single sub-entry by its own ID, using the same one-command loop and
    /// string-formatted ID as DeleteAnnouncement.
    /// </summary>
    internal static bool DeleteSubAnnouncement(string _AnnouncementsSubTable, PD_Announcement_Subdata asub)
    {
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          foreach (string cmdText in new List<string>()
          {
            string.Format("DELETE FROM [dbo].[{0}] WHERE [ID] = @ID;", (object) _AnnouncementsSubTable)
          })
          {
            using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
            {
              sqlCommand.Parameters.AddWithValue("@ID", (object) string.Format("{0}", (object) asub.ID));
              sqlCommand.ExecuteNonQuery();
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("DeleteSubAnnouncement Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
    /// <summary>
    /// Deletes a quote and its child rows outright. It runs one DELETE per table in the order
    /// Quotes, Details, Components, Shipping, all over one connection and all matched on
    /// QuoteNumber. tablename is the QuoteDataSource key. An exception stops the loop, so the
    /// tables after the failing one keep their rows.
    /// </summary>
    internal static bool DeletePDQuotes(string QuoteNumber, string tablename)
    {
      try
      {
        using (SqlConnection sqlConnection = new SqlConnection(SQL_Quavivan._SQL_Connection_String))
        {
          sqlConnection.Open();
          foreach (string cmdText in new List<string>()
          {
            string.Format("DELETE FROM [dbo].[{0}] WHERE [QuoteNumber] = @QuoteNumber;", (object) SQL_Quavivan.QuoteDataSource[tablename]["Quotes"]),
            string.Format("DELETE FROM [dbo].[{0}] WHERE [QuoteNumber] = @QuoteNumber;", (object) SQL_Quavivan.QuoteDataSource[tablename]["Details"]),
            string.Format("DELETE FROM [dbo].[{0}] WHERE [QuoteNumber] = @QuoteNumber;", (object) SQL_Quavivan.QuoteDataSource[tablename]["Components"]),
            string.Format("DELETE FROM [dbo].[{0}] WHERE [QuoteNumber] = @QuoteNumber;", (object) SQL_Quavivan.QuoteDataSource[tablename]["Shipping"])
          })
          {
            using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
            {
              // A null QuoteNumber is sent as an empty string, so it matches only rows whose
              // QuoteNumber is empty.
              sqlCommand.Parameters.AddWithValue("@QuoteNumber", (object) (QuoteNumber ?? string.Empty));
              sqlCommand.ExecuteNonQuery();
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        Console.WriteLine(string.Format("DeletePDQuotes Error:\n\n{0}", (object) ex.Message));
        return false;
      }
    }
  }
}
