/*
 * Holds one distributor company's profile as a flat set of settable properties. It covers identity
 * and account fields, a main address plus separate mail-to and freight-to address sets, territory
 * and county text, notes, map image names, three pricing adjustments and a dictionary of contacts.
 * Every string field starts as string.Empty, so reading an untouched profile gives empty text
 * rather than null. Flag-like values such as HideOnRepMap, Display_FreightTo, Company_Foreign and
 * Active are strings, so callers compare text rather than booleans. The class does no validation,
 * parsing or syncing between fields; each setter stores exactly what it is given.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class DistributorCompany
    {
        /// <summary>
        /// The ID is a string here, unlike the int IDs that default to -1 in the other records, so
        /// an unassigned company has an empty ID.
        /// </summary>
        private string _ID = string.Empty;
        public string ID { get => _ID; set => _ID = value; }
        private string _AccountNum = string.Empty;
        public string AccountNum { get => _AccountNum; set => _AccountNum = value; }

        private string _Company_Name = string.Empty;
        public string Company_Name { get => _Company_Name; set => _Company_Name = value; }

        private string _Company_Name_Abbrev = string.Empty;
        public string Company_Name_Abbrev { get => _Company_Name_Abbrev; set => _Company_Name_Abbrev = value; }

        /// <summary>
        /// First street line of the main address. The second line is a separate property, and
        /// nothing in this class joins the two.
        /// </summary>
        private string _Company_Address = string.Empty;
        public string Company_Address { get => _Company_Address; set => _Company_Address = value; }

        private string _Company_Address_Line2 = string.Empty;
        public string Company_Address_Line2 { get => _Company_Address_Line2; set => _Company_Address_Line2 = value; }

        private string _Company_City = string.Empty;
        public string Company_City { get => _Company_City; set => _Company_City = value; }

        private string _Company_State = string.Empty;
        public string Company_State { get => _Company_State; set => _Company_State = value; }

        private string _Company_Zip = string.Empty;
        public string Company_Zip { get => _Company_Zip; set => _Company_Zip = value; }

        private string _Company_Country = string.Empty;
        public string Company_Country { get => _Company_Country; set => _Company_Country = value; }

        /// <summary>
        /// Territory values are each stored as a single string; any list structure inside them is
        /// left to callers.
        /// </summary>
        private string _Company_Territories = string.Empty;
        public string Company_Territories { get => _Company_Territories; set => _Company_Territories = value; }

        private string _Company_Territories_Exclusive = string.Empty;
        public string Company_Territories_Exclusive { get => _Company_Territories_Exclusive; set => _Company_Territories_Exclusive = value; }

        private string _Company_Territories_Notes = string.Empty;
        public string Company_Territories_Notes { get => _Company_Territories_Notes; set => _Company_Territories_Notes = value; }

        private string _Company_Notes = string.Empty;
        public string Company_Notes { get => _Company_Notes; set => _Company_Notes = value; }

        /// <summary>
        /// Mail-to address set, independent of the main address: it is not filled from
        /// Company_Address when empty. Its second line is declared further down as
        /// Company_MailTo_Address_Line2.
        /// </summary>
        private string _Company_MailTo_Address = string.Empty;
        public string Company_MailTo_Address { get => _Company_MailTo_Address; set => _Company_MailTo_Address = value; }

        private string _Company_MailTo_City = string.Empty;
        public string Company_MailTo_City { get => _Company_MailTo_City; set => _Company_MailTo_City = value; }

        private string _Company_MailTo_State = string.Empty;
        public string Company_MailTo_State { get => _Company_MailTo_State; set => _Company_MailTo_State = value; }

        private string _Company_MailTo_Zip = string.Empty;
        public string Company_MailTo_Zip { get => _Company_MailTo_Zip; set => _Company_MailTo_Zip = value; }

        private string _Company_MailTo_Country = string.Empty;
        public string Company_MailTo_Country { get => _Company_MailTo_Country; set => _Company_MailTo_Country = value; }

        private string _Company_TollFree = string.Empty;
        public string Company_TollFree { get => _Company_TollFree; set => _Company_TollFree = value; }

        private string _Company_Phone = string.Empty;
        public string Company_Phone { get => _Company_Phone; set => _Company_Phone = value; }

        private string _Company_Fax = string.Empty;
        public string Company_Fax { get => _Company_Fax; set => _Company_Fax = value; }

        private string _Company_Email = string.Empty;
        public string Company_Email { get => _Company_Email; set => _Company_Email = value; }

        private string _Company_Website = string.Empty;
        public string Company_Website { get => _Company_Website; set => _Company_Website = value; }

        private string _Company_Logo_Filename = string.Empty;
        public string Company_Logo_Filename { get => _Company_Logo_Filename; set => _Company_Logo_Filename = value; }

        private string _Company_User_Name = string.Empty;
        public string Company_User_Name { get => _Company_User_Name; set => _Company_User_Name = value; }

        private string _Company_Foreign = string.Empty;
        public string Company_Foreign { get => _Company_Foreign; set => _Company_Foreign = value; }

        private string _Company_Main_Contact = string.Empty;
        public string Company_Main_Contact { get => _Company_Main_Contact; set => _Company_Main_Contact = value; }

        private string _Company_Contact_Preference = string.Empty;
        public string Company_Contact_Preference { get => _Company_Contact_Preference; set => _Company_Contact_Preference = value; }

        private string _Company_Lines_Carried = string.Empty;
        public string Company_Lines_Carried { get => _Company_Lines_Carried; set => _Company_Lines_Carried = value; }

        private string _Company_Lines_Previously_Carried = string.Empty;
        public string Company_Lines_Previously_Carried { get => _Company_Lines_Previously_Carried; set => _Company_Lines_Previously_Carried = value; }

        private string _Company_Services = string.Empty;
        public string Company_Services { get => _Company_Services; set => _Company_Services = value; }

        private string _Company_Strategies = string.Empty;
        public string Company_Strategies { get => _Company_Strategies; set => _Company_Strategies = value; }

        private string _Company_Strengths = string.Empty;
        public string Company_Strengths { get => _Company_Strengths; set => _Company_Strengths = value; }

        /// <summary>
        /// Exclusive and non-exclusive counties are two separate strings, and nothing here stops
        /// the same county from appearing in both.
        /// </summary>
        private string _Company_Counties_Exclusive = string.Empty;
        public string Company_Counties_Exclusive { get => _Company_Counties_Exclusive; set => _Company_Counties_Exclusive = value; }

        private string _Company_Counties_NonExclusive = string.Empty;
        public string Company_Counties_NonExclusive { get => _Company_Counties_NonExclusive; set => _Company_Counties_NonExclusive = value; }

        /// <summary>
        /// Stored as text like the other flags. The class doesn't tie it to whether the freight-to
        /// fields below are filled.
        /// </summary>
        private string _Display_FreightTo = string.Empty;
        public string Display_FreightTo { get => _Display_FreightTo; set => _Display_FreightTo = value; }

        /// <summary>
        /// Freight-to address set, also independent of the main and mail-to addresses. Its name,
        /// phone, location and second-line fields are declared further down.
        /// </summary>
        private string _Company_FreightTo_Address = string.Empty;
        public string Company_FreightTo_Address { get => _Company_FreightTo_Address; set => _Company_FreightTo_Address = value; }

        private string _Company_FreightTo_City = string.Empty;
        public string Company_FreightTo_City { get => _Company_FreightTo_City; set => _Company_FreightTo_City = value; }

        private string _Company_FreightTo_State = string.Empty;
        public string Company_FreightTo_State { get => _Company_FreightTo_State; set => _Company_FreightTo_State = value; }

        private string _Company_FreightTo_Zip = string.Empty;
        public string Company_FreightTo_Zip { get => _Company_FreightTo_Zip; set => _Company_FreightTo_Zip = value; }

        private string _Company_FreightTo_Country = string.Empty;
        public string Company_FreightTo_Country { get => _Company_FreightTo_Country; set => _Company_FreightTo_Country = value; }

        /// <summary>
        /// Stored as strings only; this class loads no image.
        /// </summary>
        private string _territory_map_image = string.Empty;
        public string territory_map_image { get => _territory_map_image; set => _territory_map_image = value; }

        private string _territory_map_thumb = string.Empty;
        public string territory_map_thumb { get => _territory_map_thumb; set => _territory_map_thumb = value; }

        private string _DesignerContactID = string.Empty;
        public string DesignerContactID { get => _DesignerContactID; set => _DesignerContactID = value; }

        private string _HideOnRepMap = string.Empty;
        public string HideOnRepMap { get => _HideOnRepMap; set => _HideOnRepMap = value; }

        /// <summary>
        /// Second line of the mail-to address, declared apart from the rest of that set.
        /// </summary>
        private string _Company_MailTo_Address_Line2 = string.Empty;
        public string Company_MailTo_Address_Line2 { get => _Company_MailTo_Address_Line2; set => _Company_MailTo_Address_Line2 = value; }

        /// <summary>
        /// Remaining freight-to fields, completing the set that begins with
        /// Company_FreightTo_Address.
        /// </summary>
        private string _Company_FreightTo_First_Name = string.Empty;
        public string Company_FreightTo_First_Name { get => _Company_FreightTo_First_Name; set => _Company_FreightTo_First_Name = value; }

        private string _Company_FreightTo_Last_Name = string.Empty;
        public string Company_FreightTo_Last_Name { get => _Company_FreightTo_Last_Name; set => _Company_FreightTo_Last_Name = value; }

        private string _Company_FreightTo_Phone = string.Empty;
        public string Company_FreightTo_Phone { get => _Company_FreightTo_Phone; set => _Company_FreightTo_Phone = value; }

        private string _Company_FreightTo_Location_Name = string.Empty;
        public string Company_FreightTo_Location_Name { get => _Company_FreightTo_Location_Name; set => _Company_FreightTo_Location_Name = value; }

        private string _Company_FreightTo_Address2 = string.Empty;
        public string Company_FreightTo_Address2 { get => _Company_FreightTo_Address2; set => _Company_FreightTo_Address2 = value; }

        /// <summary>
        /// Starts as an empty dictionary, so callers can add contacts without a null check. The
        /// setter stores the caller's dictionary instance itself, so later changes made through
        /// either reference are seen by both. Keys are strings: Add throws on a duplicate key,
        /// while the indexer overwrites the existing entry.
        /// </summary>
        private Dictionary<string, DistributorContact> _Contacts = new Dictionary<string, DistributorContact>();
        public Dictionary<string, DistributorContact> Contacts { get => _Contacts; set => _Contacts = value; }

        /// <summary>
        /// All three adjustments default to 1.0. This class only stores them and applies none of
        /// them.
        /// </summary>
        private double _PriceAdjustment = 1.0;
        public double PriceAdjustment { get => _PriceAdjustment; set => _PriceAdjustment = value; }

        private double _DiscountAdjustment = 1.0;
        public double DiscountAdjustment { get => _DiscountAdjustment; set => _DiscountAdjustment = value; }

        private double _SFDiscountAdjustment = 1.0;
        public double SFDiscountAdjustment { get => _SFDiscountAdjustment; set => _SFDiscountAdjustment = value; }

        /// <summary>
        /// Defaults to the string "0" rather than empty, unlike the other text fields, so a new
        /// company starts with a non-empty Active value.
        /// </summary>
        private string _Active = "0";
        public string Active { get => _Active; set => _Active = value; }

    }
}
