/*
 * Reads two pipe-delimited AX export files, one of items and one of customers, into the shared
 * AXItemsDictionary and AXCustomersDictionary, and loads 2D components for a design tab. Each
 * reader copies the source file from the support path to a per-user temporary file under local
 * application data and parses that copy, skipping the header line. It then copies the temporary
 * file into an AX subfolder under its original name and deletes the temporary file. Problems are
 * reported in message boxes, and a reader returns false only when the source is missing or an
 * exception escapes. The component loader loads a component's XAML from the library, or, for some
 * user types when online and allowed by the settings, loads it and checks it for an update.
 */
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Returns true when the source file exists, even if the temporary copy cannot be found
        /// afterwards; returns false when the source is missing or anything in the read throws.
        /// Items are added to AXItemsDictionary, which this method never clears, so entries from
        /// earlier calls remain and the first row seen for an ItemId wins.
        /// </summary>
        public static async Task<bool> ReadDataIntoAXItemsDictionaryAsync(string AXFN, string supportpath, string username)
        {
            // A row with fewer fields than the highest column index used throws here, which ends
            // the loop, shows the read error and returns false; rows added before it stay in the
            // dictionary and the temporary copy is not removed.
            try
            {
                // Counts physical lines read, including the header, so after the increment it is
                // the 1-based line number of the current row.
                int lineNumber = 0;
                // supportpath is joined by plain concatenation, so it needs its own trailing
                // separator.
                string fpath = supportpath + AXFN;
                if (File.Exists(fpath))
                {
                    string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string appname = "PlayDesigner";
                    string supportdir = string.Format("\\{0}\\SUPPORT\\", appname);
                    if (!Directory.Exists(appData + supportdir))
                        Directory.CreateDirectory(appData + supportdir);
                    // The temporary name drops the last four characters of AXFN and appends the
                    // user name; for example AXFN "ITEMS.csv" and user "user1" give
                    // "SUPPORT\ITEMS_user1.csv".
                    string name = string.Format("\\{0}\\SUPPORT\\{1}", appname, string.Format("{0}_{1}.csv", AXFN.Substring(0, AXFN.Length - 4), username));
                    string destinationPath1 = appData + name;
                    string AXdir = string.Format("\\{0}\\SUPPORT\\AX", appname);
                    if (!Directory.Exists(appData + AXdir))
                        Directory.CreateDirectory(appData + AXdir);
                    // The second target keeps AXFN unchanged inside the AX subfolder, so it is the
                    // lasting copy that the next run replaces.
                    string destinationPath2 = appData + string.Format("\\{0}\\SUPPORT\\AX\\{1}", appname, AXFN);

                    // File.Copy without the overwrite flag throws when the target exists, so any
                    // leftover temporary file from an earlier run is removed first.
                    if (File.Exists(destinationPath1))
                        File.Delete(destinationPath1);
                    // The copy runs on a thread-pool thread, so a slow share does not block the
                    // caller while the bytes move.
                    await Task.Run(() => File.Copy(fpath, destinationPath1));

                    if (File.Exists(destinationPath1))
                    {
                        using (TextReader tr = File.OpenText(destinationPath1))
                        {
                            // Reads one line at a time, so memory use depends on the longest line,
                            // not on the size of the file.
                            string strLine = string.Empty; while ((strLine = await tr.ReadLineAsync()) != null)
                            {
                                // The post-increment compares the old value, so only the first
                                // line, the header, is skipped; the first data row then carries
                                // LineNumber "2".
                                if (lineNumber++ == 0) continue;
                                // All double quotes are removed before splitting, so quoted fields
                                // lose their quotes and a pipe inside quotes still splits the
                                // field.
                                strLine = strLine.Replace("\"", "");
                                // Field positions come from AXITEMCOLUMNENUM, so the enum order
                                // must match the column order of the export.
                                var dataSplitter = strLine.Split('|').ToList();
                                // ItemId	ItemName	SalesPrice	CostPrice	DateFileGenerated	ProductDimensionGroup	ConfigurationTechnology
                                AXItems axi = new AXItems()
                                {
                                    LineNumber = lineNumber.ToString(),
                                    ItemId = dataSplitter[(int)AXITEMCOLUMNENUM.ITEMID],
                                    ItemName = dataSplitter[(int)AXITEMCOLUMNENUM.ITEMNAME],
                                    SalesPrice = dataSplitter[(int)AXITEMCOLUMNENUM.SALESPRICE],
                                    CostPrice = dataSplitter[(int)AXITEMCOLUMNENUM.COSTPRICE],
                                    DateFileGenerated = dataSplitter[(int)AXITEMCOLUMNENUM.DATFILEGENERATED],
                                    ProductDimensionGroup = dataSplitter[(int)AXITEMCOLUMNENUM.PRODUCTDIMENSIONGROUP],
                                    ConfigurationTechnology = dataSplitter[(int)AXITEMCOLUMNENUM.CONFIGURATIONTECHNOLOGY]
                                };
                                // Duplicate ItemIds are skipped rather than overwriting, so the
                                // first occurrence in the file is kept.
                                if (!AXItemsDictionary.ContainsKey(axi.ItemId))
                                    AXItemsDictionary.Add(axi.ItemId, axi);
                            }
                        }
                        // Failures while moving the temporary file are only written to the
                        // console; the parsed data is kept and the method still returns true.
                        try
                        {
                            // Both halves of the condition require the temporary file to exist, so
                            // the copy runs whenever that file is still there, whether or not an
                            // older AX copy exists.
                            if ((File.Exists(destinationPath1) && File.Exists(destinationPath2)) || (File.Exists(destinationPath1) && !File.Exists(destinationPath2)))
                            {
                                // The older AX copy is deleted first because File.Copy would
                                // otherwise throw on an existing target.
                                if (File.Exists(destinationPath2))
                                    File.Delete(destinationPath2);
                                await Task.Run(() => File.Copy(destinationPath1, destinationPath2));
                            }

                            // The per-user temporary file is removed after it is copied into the
                            // AX folder.
                            if (File.Exists(destinationPath1))
                                File.Delete(destinationPath1);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        // Reports the folder the temporary copy was expected in, not the source
                        // folder.
                        var path = new FileInfo(destinationPath1).DirectoryName.ToString();
                        // The message box runs through the dispatcher of whichever thread is
                        // current when this line executes.
                        await Dispatcher.CurrentDispatcher.InvokeAsync(() => MessageBox.Show(string.Format("Cannot find the file {0} in the path:\n{1}", AXFN, path), "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error));
                    }
                    return true;
                }
                else
                {
                    // Only the missing-source path returns false without an exception; no
                    // dictionary entries are added in this case.
                    await Dispatcher.CurrentDispatcher.InvokeAsync(() => MessageBox.Show(string.Format("Cannot find or access the path:{0}", fpath), "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error));
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches any failure from the directory work, the copies or the parsing, and
                // shows the message with its inner exception before returning false.
                await Dispatcher.CurrentDispatcher.InvokeAsync(() => MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}",
        ex.Message, ex.InnerException), "CSV Read Error", MessageBoxButton.OK, MessageBoxImage.Error));
                return false;

            }
        }
        /// <summary>
        /// Follows the same copy, parse and move sequence as the item reader, but keys on
        /// AccountNum, checks the field count of each row and adjusts Name and City before adding
        /// the row to AXCustomersDictionary.
        /// </summary>
        public static async Task<bool> ReadDataIntoAXCustomersDictionaryAsync(string AXFN, string supportpath, string username)
        {
            try
            {
                // After the increment this holds the 1-based line number of the current row,
                // including the header.
                int lineNumber = 0;
                string fpath = supportpath + AXFN;
                if (File.Exists(fpath))
                {
                    string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    // These folders are created under the PlayDesigner folder in local application
                    // data, where the copy targets below sit.
                    if(!Directory.Exists(appData + "\\PlayDesigner\\SUPPORT")) 
                        Directory.CreateDirectory(appData + "\\PlayDesigner\\SUPPORT");
                    // Both folders must exist before the copies below, because File.Copy does not
                    // create missing directories.
                    if (!Directory.Exists(appData + "\\PlayDesigner\\SUPPORT\\AX"))
                        Directory.CreateDirectory(appData + "\\PlayDesigner\\SUPPORT\\AX");
                    string appname = "PlayDesigner";
                    
                    // The same naming rule as the item reader applies: with AXFN "CUST.csv" and
                    // user "user1" the temporary file is "SUPPORT\CUST_user1.csv".
                    string name = string.Format("\\{0}\\SUPPORT\\{1}", appname, string.Format("{0}_{1}.csv", AXFN.Substring(0, AXFN.Length - 4), username));
                    string destinationPath1 = appData + name;
                    string destinationPath2 = appData + string.Format("\\{0}\\SUPPORT\\AX\\{1}", appname, AXFN);

                    // Deleted first because File.Copy without overwrite throws when the target
                    // already exists.
                    if (File.Exists(destinationPath1))
                        File.Delete(destinationPath1);
                    // The copy is moved to a thread-pool thread so that the calling thread is not
                    // held up by file I/O.
                    await Task.Run(() => File.Copy(fpath, destinationPath1));

                    if (File.Exists(destinationPath1))
                    {
                        using (TextReader tr = File.OpenText(destinationPath1))
                        {
                            string strLine = string.Empty; while ((strLine = await tr.ReadLineAsync()) != null)
                            {
                                lineNumber++; 
                                if (lineNumber == 1)
                                    continue;
                                // Quotes are stripped from the whole line before splitting, so
                                // values arrive unquoted and an embedded pipe still starts a new
                                // field.
                                strLine = strLine.Replace("\"", "");
                                // Column positions come from AXCUSTOMERCOLUMNENUM and must match
                                // the column order of the export.
                                var dataSplitter = strLine.Split('|').ToList();
                                //AccountNum	Name	Address	TeleFax	InvoiceAccount	CustGroup	LineDisc	PaymTermId	Currency	SalesGroup	Blocked	
                                //OneTimeCustomer	VendAccount	PriceGroup	MultiLineDisc	EndDisc	VATNum	ClearingPeriod	InventLocation	DlvTerm	
                                //DlvMode	MarkupGroup	CountryRegionId	ZipCode	State	County	URL	Email	PhoneLocal	FreightZone	CreditRating	TaxGroup	
                                //StatisticsGroup	PaymMode	CommissionGroup	BankAccount	ContactPersonId	InvoiceAddress	OurAccountNum	SalesPoolId	InclTax	
                                //CustItemGroupId	PaymDayId	LineOfBusinessId	DestinationCodeId	TaxLicenseNum	PaymSpec	City	Street	InterCompanyAllowIndirectCreation	
                                //PackMaterialFeeLicenseNum	TaxBorderNumber_FI	EinvoiceEANNum	FiscalCode	DlvReason	ForecastDMPInclude	GiroTypeCollectionletter	SalesCalenderId	
                                //CustClassificationId	InterCompanyDirectDelivery	EnterpriseNumber	ShipCarrierAccount	GiroTypeProjInvoice	InventSiteId	
                                //OrderEntryDeadlineGroupId	ShipCarrierId	ShipCarrierFuelSurcharge	ShipCarrierBlindShipment	Memo	SalesDistrictId	SegmentId	SubsegmentId	
                                //IdentificationNumber	PartyCountry	PartyState	OrgId	PaymIdType	ReferenceSite

                                if (dataSplitter.Count != 78)
                                    Console.WriteLine(string.Format("Parsing error: AccountNum: {0} (Columns: {1})",
                                        dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ACCOUNTNUM], dataSplitter.Count()));
                                // Rows with more than 78 fields are logged above but still parsed,
                                // with the extra fields ignored; rows with fewer are logged and
                                // skipped so that the indexing below stays in range.
                                if (dataSplitter.Count < 78)
                                    continue;

                                // Every field is kept as a string exactly as split, with no
                                // trimming or type conversion.
                                AXCustomer axc = new AXCustomer()
                                {
                                    LineNumber = lineNumber.ToString(),
                                    AccountNum = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ACCOUNTNUM],
                                    Name = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.NAME],
                                    Address = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ADDRESS],
                                    TeleFax = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.TELEFAX],
                                    InvoiceAccount = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.INVOICEACCOUNT],
                                    CustGroup = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CUSTGROUP],
                                    LineDisc = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.LINEDISC],
                                    PaymTermId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PAYMTERMID],
                                    Currency = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CURRENCY],
                                    SalesGroup = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SALESGROUP],
                                    Blocked = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.BLOCKED],
                                    OneTimeCustomer = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ONETIMECUSTOMER],
                                    VendAccount = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.VENDACCOUNT],
                                    PriceGroup = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PRICEGROUP],
                                    MultiLineDisc = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.MULTILINEDISC],
                                    EndDisc = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ENDDISC],
                                    VATNum = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.VATNUM],
                                    ClearingPeriod = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CLEARINGPERIOD],
                                    InventLocation = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.INVENTLOCATION],
                                    DlvTerm = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.DLVTERM],
                                    DlvMode = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.DLVMODE],
                                    MarkupGroup = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.MARKUPGROUP],
                                    CountryRegionId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.COUNTRYREGIONID],
                                    ZipCode = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ZIPCODE],
                                    State = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.STATE],
                                    County = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.COUNTY],
                                    URL = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.URL],
                                    Email = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.EMAIL],
                                    PhoneLocal = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PHONELOCAL],
                                    FreightZone = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.FREIGHTZONE],
                                    CreditRating = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CREDITRATING],
                                    TaxGroup = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.TAXGROUP],
                                    StatisticsGroup = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.STATISTICSGROUP],
                                    PaymMode = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PAYMMODE],
                                    CommissionGroup = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.COMMISSIONGROUP],
                                    BankAccount = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.BANKACCOUNT],
                                    ContactPersonId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CONTACTPERSONID],
                                    InvoiceAddress = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.INVOICEADDRESS],
                                    OurAccountNum = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.OURACCOUNTNUM],
                                    SalesPoolId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SALESPOOLID],
                                    InclTax = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.INCLTAX],
                                    CustItemGroupId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CUSTITEMGROUPID],
                                    PaymDayId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PAYMDAYID],
                                    LineOfBusinessId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.LINEOFBUSINESSID],
                                    DestinationCodeId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.DESTINATIONCODEID],
                                    TaxLicenseNum = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.TAXLICENSENUM],
                                    PaymSpec = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PAYMSPEC],
                                    City = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CITY],
                                    Street = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.STREET],
                                    InterCompanyAllowIndirectCreation = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.INTERCOMPANYALLOWINDIRECTCREATION],
                                    PackMaterialFeeLicenseNum = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PACKMATERIALFEELICENSENUM],
                                    TaxBorderNumber_FI = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.TAXBORDERNUMBER_FI],
                                    EinvoiceEANNum = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.EINVOICEEANNUM],
                                    FiscalCode = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.FISCALCODE],
                                    DlvReason = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.DLVREASON],
                                    ForecastDMPInclude = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.FORECASTDMPINCLUDE],
                                    GiroTypeCollectionletter = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.GIROTYPECOLLECTIONLETTER],
                                    SalesCalenderId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SALESCALENDERID],
                                    CustClassificationId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.CUSTCLASSIFICATIONID],
                                    InterCompanyDirectDelivery = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.INTERCOMPANYDIRECTDELIVERY],
                                    EnterpriseNumber = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ENTERPRISENUMBER],
                                    ShipCarrierAccount = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SHIPCARRIERACCOUNT],
                                    GiroTypeProjInvoice = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.GIROTYPEPROJINVOICE],
                                    InventSiteId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.INVENTSITEID],
                                    OrderEntryDeadlineGroupId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ORDERENTRYDEADLINEGROUPID],
                                    ShipCarrierId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SHIPCARRIERID],
                                    ShipCarrierFuelSurcharge = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SHIPCARRIERFUELSURCHARGE],
                                    ShipCarrierBlindShipment = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SHIPCARRIERBLINDSHIPMENT],
                                    Memo = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.MEMO],
                                    SalesDistrictId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SALESDISTRICTID],
                                    SegmentId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SEGMENTID],
                                    SubsegmentId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.SUBSEGMENTID],
                                    IdentificationNumber = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.IDENTIFICATIONNUMBER],
                                    PartyCountry = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PARTYCOUNTRY],
                                    PartyState = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PARTYSTATE],
                                    OrgId = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.ORGID],
                                    PaymIdType = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.PAYMIDTYPE],
                                    ReferenceSite = dataSplitter[(int)AXCUSTOMERCOLUMNENUM.REFERENCESITE]
                                };
                                // Each occurrence of the replacement character in Name is changed
                                // to "E" before the record is stored.
                                string tempName = axc.Name;
                                if (axc.Name.Contains("�"))
                                {
                                    tempName = axc.Name.Replace("�", "E");
                                    axc.Name = tempName;
                                }
                                // City gets the same replacement, so lookups and display use the
                                // adjusted text.
                                string tempCity = axc.City;
                                if (axc.City.Contains("�"))
                                {
                                    tempCity = axc.City.Replace("�", "E");
                                    axc.City = tempCity;
                                }
                                // A record is stored only when its AccountNum is new and its Name
                                // is not empty; a later row with the same AccountNum is ignored,
                                // so the first one wins.
                                if (!AXCustomersDictionary.ContainsKey(axc.AccountNum) && axc.Name != string.Empty)
                                    AXCustomersDictionary.Add(axc.AccountNum, axc);
                            }
                        }
                        // As in the item reader, errors while moving the temporary file are
                        // written to the console and do not change the true result.
                        try
                        {
                            // Whichever half of the condition is met, the temporary file must
                            // exist, so the copy into the AX folder runs whenever that file is
                            // present.
                            if ((File.Exists(destinationPath1) && File.Exists(destinationPath2)) || (File.Exists(destinationPath1) && !File.Exists(destinationPath2)))
                            {
                                // The AX copy is replaced rather than added to, because File.Copy
                                // would fail on an existing file.
                                if (File.Exists(destinationPath2))
                                    File.Delete(destinationPath2);
                                await Task.Run(() => File.Copy(destinationPath1, destinationPath2));
                            }

                            // The per-user temporary file is always removed at the end if it is
                            // still present.
                            if (File.Exists(destinationPath1))
                                File.Delete(destinationPath1);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        // The folder shown is that of the expected temporary file under local
                        // application data.
                        var path = new FileInfo(destinationPath1).DirectoryName.ToString();
                        await Dispatcher.CurrentDispatcher.InvokeAsync(() => MessageBox.Show(string.Format("Cannot find the file {0} in the path:\n{1}", AXFN, path), "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error));
                    }
                    // Reaching this line means the source existed, so true is returned even when
                    // the temporary copy was missing and an error message was shown.
                    return true;
                }
                else
                {
                    // Returns false without touching AXCustomersDictionary.
                    await Dispatcher.CurrentDispatcher.InvokeAsync(() => MessageBox.Show(string.Format("Cannot find or access the path:{0}", fpath), "CSV File Error", MessageBoxButton.OK, MessageBoxImage.Error));
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the directory work, the copies or the parsing ends the read,
                // shows the message with its inner exception and returns false.
                await Dispatcher.CurrentDispatcher.InvokeAsync(() => MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}",
        ex.Message, ex.InnerException), "CSV Read Error", MessageBoxButton.OK, MessageBoxImage.Error));
                return false;

            }
        }

        /// <summary>
        /// Returns null for an empty filename, or when the XAML file is missing or empty and the
        /// user or connection conditions below are not met; otherwise returns whatever
        /// LoadComponent2D produces.
        /// </summary>
        public static async Task<PlayDesigner.Data_Structures.Component2D> LoadOrDownloadAttachment(DesignTab dt, string filename)
        {
            MainWindow mw = dt.MainWindow;
            Component2D result = null;
            if (filename != string.Empty)
            {
                // The component's family is read from ComponentDataDictionary, which sets the
                // subfolder that the XAML lives in.
                string AttachmentFamily = ComponentDataDictionary.Instance[filename].Family;
                // The file sits in a folder named after the component; for example LibraryPath
                // "C:\Lib\", family "Hinges" and filename "H100" give
                // "C:\Lib\Hinges\H100\H100.xaml".
                string filepath = string.Format("{0}{1}\\{2}\\{2}.xaml", dt.LibraryPath, AttachmentFamily, filename);
                FileInfo fi = null;
                if (File.Exists(filepath))
                {
                    fi = new FileInfo(filepath);
                }
                // A file that exists and has a non-zero length is loaded directly, with no update
                // check.
                if (fi != null && fi.Length > 0)
                    result = PlayDesigner.Utilities.Utilities.LoadComponent2D(filename, dt.LibraryPath);
                else
                {
                    // The user type comparisons are upper-cased, so they ignore case.
                    bool IsRep = PDU.Instance.UserType.ToUpper() == "REP";
                    // IsDev requires both an administrator or matching dev user and a user type
                    // override set to "REP".
                    bool IsDev = (dt.MainWindow.TrueUserType.ToUpper() == "ADMINISTRATOR" ||
                        PDU.Instance.User_Name == PDU.Instance.DevUser) &&
                        dt.MainWindow.PlayDesignerConfigSettings.UserTypeOverride.ToUpper() == "REP";
                    // IsRemote needs both the user class and a library value of "LOCAL" to match.
                    bool IsRemote = PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL";
                    bool InternetConnected = dt.MainWindow.InternetConnected;
                    bool CanUpdateLibraryTree = dt.MainWindow.PlayDesignerConfigSettings.UpdateLibraryTree;
                    // The non-short-circuit | has no side effects here because all three flags are
                    // already computed; the update path also needs both an internet connection and
                    // the UpdateLibraryTree setting.
                    if ((IsRep | IsRemote | IsDev) && InternetConnected && CanUpdateLibraryTree)
                    {
                        // The component is loaded once before the check so that
                        // CheckUpdateComponent receives the current object, even though the local
                        // file was missing or empty.
                        result = PlayDesigner.Utilities.Utilities.LoadComponent2D(filename, dt.LibraryPath);

                        // When CheckUpdateComponent returns true, the component is loaded a second
                        // time from the same library path and that second result is returned.
                        bool NewLoad = await CheckUpdateComponent(dt, result, AttachmentFamily, filename);
                        if (NewLoad)
                            result = PlayDesigner.Utilities.Utilities.LoadComponent2D(filename, dt.LibraryPath);
                    }
                }
            }
            // The result is null when no branch above assigned it.
            return result!= null ? result : null;
        }
    }
}
