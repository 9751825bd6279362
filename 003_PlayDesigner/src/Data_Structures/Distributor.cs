/*
 * Holds one distributor record: identifying and account fields, address and contact details,
 * pricing and discount adjustments, terms, territory and notes. Each value is a plain property
 * over a backing field with no validation, and a new instance takes the defaults set in the fields
 * below.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
  public class Distributor
  {
    public string Key { get { return this._Key; } set { this._Key = value; } }
		public string RepAbbrev { get { return this._RepAbbrev; } set { this._RepAbbrev = value; } }
		public string CompanyName { get { return this._CompanyName; } set { this._CompanyName = value; } }
		public string AccountNumber { get { return this._AccountNumber; } set { this._AccountNumber = value; } }
    public bool Inactive { get { return this._Inactive; } set { this._Inactive = value; } }
		public double PriceAdjustment { get { return this._PriceAdjustment; } set { this._PriceAdjustment = value; } }
		/// <summary>
		/// The setter swaps in the whole list, so an assigned null is returned as is, while a new
		/// instance starts with an empty list rather than null.
		/// </summary>
		public List<string> ContactIDs { get { return this._ContactIDs; } set {this._ContactIDs = value; } }
    public string Address1 { get { return this._Address1; } set { this._Address1 = value; } }
    public string Address2 { get { return this._Address2; } set { this._Address2 = value; } }
    public string City { get { return this._City; } set { this._City = value; } }
    public string State { get { return this._State; } set { this._State = value; } }
    public string PostalCode { get { return this._PostalCode; } set { this._PostalCode = value; } }
		public string Terms { get { return this._Terms; } set { this._Terms = value; } }
		public string PrimaryContact { get { return this._PrimaryContact; } set { this._PrimaryContact = value; } }
    public string PhoneNumber { get { return this._PhoneNumber; } set { this._PhoneNumber = value; } }
    public string TollFreeNumber { get { return this._TollFreeNumber; } set { this._TollFreeNumber = value; } }
    public string FaxNumber { get { return this._FaxNumber; } set { this._FaxNumber = value; } }
    public string Email { get { return this._Email; } set { this._Email = value; } }
		public double DiscountAdjustment { get { return this._DiscountAdjustment; } set { this._DiscountAdjustment = value; } }
		public double SFDiscountAdjustment { get { return this._SFDiscountAdjustment; } set { this._SFDiscountAdjustment = value; } }
    public string Territoriy { get { return this._Territoriy; } set { this._Territoriy = value; } }
    public bool TerritoriyExclusive { get { return this._TerritoriyExclusive; } set { this._TerritoriyExclusive = value; } }
    public string TerritoriyNotes { get { return this._TerritoriyNotes; } set { this._TerritoriyNotes = value; } }
    public string Notes { get { return this._Notes; } set { this._Notes = value; } }

    /// <summary>
    /// Key starts empty, and nothing in this class enforces a non-empty or unique value.
    /// </summary>
    private string _Key = string.Empty;
    private string _RepAbbrev = string.Empty;
    private string _CompanyName = string.Empty;
    private string _AccountNumber = string.Empty;
    /// <summary>
    /// A new Distributor counts as inactive until a caller sets this to false.
    /// </summary>
    private bool _Inactive = true;
    /// <summary>
    /// PriceAdjustment, DiscountAdjustment and SFDiscountAdjustment all start at 1 rather than 0,
    /// unlike the zero numeric defaults in the other data classes here.
    /// </summary>
    private double _PriceAdjustment = 1;
    private List<string> _ContactIDs = new List<string>();
    private string _Address1 = string.Empty;
    private string _Address2 = string.Empty;
    private string _City = string.Empty;
    private string _State = string.Empty;
    private string _PostalCode = string.Empty;
    /// <summary>
    /// Every new instance carries this terms text until it is overwritten.
    /// </summary>
    private string _Terms = "50% down, Net 30";
    private string _PrimaryContact = string.Empty;
    /// <summary>
    /// The phone, toll-free and fax numbers start as a '#' placeholder pattern instead of empty
    /// text, so a check for an empty string does not detect a number that was never entered.
    /// </summary>
    private string _PhoneNumber = "(###) ###-####";
    private string _TollFreeNumber = "(###) ###-####";
    private string _FaxNumber = "(###) ###-####";
    private string _Email = string.Empty;
    private double _DiscountAdjustment = 1;
    private double _SFDiscountAdjustment = 1;
    private string _Territoriy = string.Empty;
    /// <summary>
    /// Exclusivity defaults to false even though the territory text starts empty.
    /// </summary>
    private bool _TerritoriyExclusive = false;
    private string _TerritoriyNotes = string.Empty;
    private string _Notes = string.Empty;
  }
}
