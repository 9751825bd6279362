/*
 * Defines two flat records of customer account columns. The large one carries every column as a
 * string, and the small one carries only four of them. Neither type has logic: each property reads
 * or writes one private backing field, each field starts as an empty string, and setters store
 * whatever they are given, null included. Even flag-like or numeric columns such as Blocked,
 * InclTax or CreditRating are kept as text, so any parsing, trimming or validation has to happen
 * in the caller. Nothing here links the two types, so a caller that needs both fills each one
 * separately.
 */
using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Utilities;
using PlayDesigner.UI;

namespace PlayDesigner.Data_Structures {
	/// <summary>
	/// One customer row: 79 string backing fields, each defaulted to "". An unfilled column
	/// therefore reads as "" and never as null, unless a setter was handed null.
	/// </summary>
	public class AXCustomer {
		/// <summary>
		/// Kept as a string like every other column; nothing in this class assigns, increments or
		/// parses it.
		/// </summary>
		private string _LineNumber = string.Empty;
		private string _AccountNum = string.Empty;
		private string _Name = string.Empty;
		/// <summary>
		/// Address is stored independently of Street, City, State, County and ZipCode, so setting
		/// one never updates or splits into the others.
		/// </summary>
		private string _Address = string.Empty;
		private string _TeleFax = string.Empty;
		private string _InvoiceAccount = string.Empty;
		private string _CustGroup = string.Empty;
		private string _LineDisc = string.Empty;
		private string _PaymTermId = string.Empty;
		private string _Currency = string.Empty;
		private string _SalesGroup = string.Empty;
		/// <summary>
		/// Blocked, OneTimeCustomer and the other flag-like columns are strings, so callers decide
		/// which text counts as set. The empty default is neither true nor false.
		/// </summary>
		private string _Blocked = string.Empty;
		private string _OneTimeCustomer = string.Empty;
		private string _VendAccount = string.Empty;
		private string _PriceGroup = string.Empty;
		private string _MultiLineDisc = string.Empty;
		private string _EndDisc = string.Empty;
		private string _VATNum = string.Empty;
		private string _ClearingPeriod = string.Empty;
		private string _InventLocation = string.Empty;
		private string _DlvTerm = string.Empty;
		private string _DlvMode = string.Empty;
		private string _MarkupGroup = string.Empty;
		private string _CountryRegionId = string.Empty;
		private string _ZipCode = string.Empty;
		private string _State = string.Empty;
		private string _County = string.Empty;
		private string _URL = string.Empty;
		private string _Email = string.Empty;
		private string _PhoneLocal = string.Empty;
		private string _FreightZone = string.Empty;
		private string _CreditRating = string.Empty;
		private string _TaxGroup = string.Empty;
		private string _StatisticsGroup = string.Empty;
		private string _PaymMode = string.Empty;
		private string _CommissionGroup = string.Empty;
		private string _BankAccount = string.Empty;
		private string _ContactPersonId = string.Empty;
		private string _InvoiceAddress = string.Empty;
		private string _OurAccountNum = string.Empty;
		private string _SalesPoolId = string.Empty;
		private string _InclTax = string.Empty;
		private string _CustItemGroupId = string.Empty;
		private string _PaymDayId = string.Empty;
		private string _LineOfBusinessId = string.Empty;
		private string _DestinationCodeId = string.Empty;
		private string _TaxLicenseNum = string.Empty;
		private string _PaymSpec = string.Empty;
		private string _City = string.Empty;
		private string _Street = string.Empty;
		private string _InterCompanyAllowIndirectCreation = string.Empty;
		private string _PackMaterialFeeLicenseNum = string.Empty;
		private string _TaxBorderNumber_FI = string.Empty;
		private string _EinvoiceEANNum = string.Empty;
		private string _FiscalCode = string.Empty;
		private string _DlvReason = string.Empty;
		private string _ForecastDMPInclude = string.Empty;
		private string _GiroTypeCollectionletter = string.Empty;
		private string _SalesCalenderId = string.Empty;
		private string _CustClassificationId = string.Empty;
		private string _InterCompanyDirectDelivery = string.Empty;
		private string _EnterpriseNumber = string.Empty;
		private string _ShipCarrierAccount = string.Empty;
		private string _GiroTypeProjInvoice = string.Empty;
		private string _InventSiteId = string.Empty;
		private string _OrderEntryDeadlineGroupId = string.Empty;
		private string _ShipCarrierId = string.Empty;
		private string _ShipCarrierFuelSurcharge = string.Empty;
		private string _ShipCarrierBlindShipment = string.Empty;
		private string _Memo = string.Empty;
		private string _SalesDistrictId = string.Empty;
		private string _SegmentId = string.Empty;
		private string _SubsegmentId = string.Empty;
		private string _IdentificationNumber = string.Empty;
		private string _PartyCountry = string.Empty;
		private string _PartyState = string.Empty;
		private string _OrgId = string.Empty;
		private string _PaymIdType = string.Empty;
		private string _ReferenceSite = string.Empty;

		/// <summary>
		/// Every property below follows this shape. The getter returns its backing field, and the
		/// setter overwrites it with no check and no change event.
		/// </summary>
		public string LineNumber {
			get {
				return _LineNumber;
			}
			set {
				_LineNumber = value;
			}
		}
		/// <summary>
		/// AXCustTerms has its own AccountNum. The two are not tied, so changing one leaves the
		/// other as it was.
		/// </summary>
		public string AccountNum {
			get {
				return _AccountNum;
			}
			set {
				_AccountNum = value;
			}
		}
		public string Name {
			get {
				return _Name;
			}
			set {
				_Name = value;
			}
		}
		public string Address {
			get {
				return _Address;
			}
			set {
				_Address = value;
			}
		}
		public string TeleFax {
			get {
				return _TeleFax;
			}
			set {
				_TeleFax = value;
			}
		}
		/// <summary>
		/// Plain text with no check against AccountNum, so it may equal it, differ from it, or be
		/// empty beside it.
		/// </summary>
		public string InvoiceAccount {
			get {
				return _InvoiceAccount;
			}
			set {
				_InvoiceAccount = value;
			}
		}
		/// <summary>
		/// Also present on AXCustTerms as an independent copy.
		/// </summary>
		public string CustGroup {
			get {
				return _CustGroup;
			}
			set {
				_CustGroup = value;
			}
		}
		/// <summary>
		/// LineDisc, MultiLineDisc and EndDisc are kept as text; no arithmetic or range check is
		/// done on them here.
		/// </summary>
		public string LineDisc {
			get {
				return _LineDisc;
			}
			set {
				_LineDisc = value;
			}
		}
		/// <summary>
		/// Shares its name with AXCustTerms.PaymTermId, but the two values are stored apart and
		/// never synchronised.
		/// </summary>
		public string PaymTermId {
			get {
				return _PaymTermId;
			}
			set {
				_PaymTermId = value;
			}
		}
		/// <summary>
		/// Stored exactly as given; case and length are not normalised, so "usd" and "USD" stay
		/// distinct strings.
		/// </summary>
		public string Currency {
			get {
				return _Currency;
			}
			set {
				_Currency = value;
			}
		}
		public string SalesGroup {
			get {
				return _SalesGroup;
			}
			set {
				_SalesGroup = value;
			}
		}
		/// <summary>
		/// An empty Blocked value is passed through as "", the same as a never-assigned one; the
		/// class cannot tell them apart.
		/// </summary>
		public string Blocked {
			get {
				return _Blocked;
			}
			set {
				_Blocked = value;
			}
		}
		public string OneTimeCustomer {
			get {
				return _OneTimeCustomer;
			}
			set {
				_OneTimeCustomer = value;
			}
		}
		public string VendAccount {
			get {
				return _VendAccount;
			}
			set {
				_VendAccount = value;
			}
		}
		public string PriceGroup {
			get {
				return _PriceGroup;
			}
			set {
				_PriceGroup = value;
			}
		}
		public string MultiLineDisc {
			get {
				return _MultiLineDisc;
			}
			set {
				_MultiLineDisc = value;
			}
		}
		public string EndDisc {
			get {
				return _EndDisc;
			}
			set {
				_EndDisc = value;
			}
		}
		/// <summary>
		/// Tax identifiers such as VATNum, TaxLicenseNum and FiscalCode are opaque strings with no
		/// format check.
		/// </summary>
		public string VATNum {
			get {
				return _VATNum;
			}
			set {
				_VATNum = value;
			}
		}
		public string ClearingPeriod {
			get {
				return _ClearingPeriod;
			}
			set {
				_ClearingPeriod = value;
			}
		}
		public string InventLocation {
			get {
				return _InventLocation;
			}
			set {
				_InventLocation = value;
			}
		}
		public string DlvTerm {
			get {
				return _DlvTerm;
			}
			set {
				_DlvTerm = value;
			}
		}
		public string DlvMode {
			get {
				return _DlvMode;
			}
			set {
				_DlvMode = value;
			}
		}
		public string MarkupGroup {
			get {
				return _MarkupGroup;
			}
			set {
				_MarkupGroup = value;
			}
		}
		/// <summary>
		/// Separate from PartyCountry further down. The class keeps both and does not reconcile
		/// them.
		/// </summary>
		public string CountryRegionId {
			get {
				return _CountryRegionId;
			}
			set {
				_CountryRegionId = value;
			}
		}
		public string ZipCode {
			get {
				return _ZipCode;
			}
			set {
				_ZipCode = value;
			}
		}
		/// <summary>
		/// State and PartyState are two independent fields; writing one leaves the other unchanged.
		/// </summary>
		public string State {
			get {
				return _State;
			}
			set {
				_State = value;
			}
		}
		public string County {
			get {
				return _County;
			}
			set {
				_County = value;
			}
		}
		/// <summary>
		/// URL and Email are stored unvalidated, so malformed text is accepted as is.
		/// </summary>
		public string URL {
			get {
				return _URL;
			}
			set {
				_URL = value;
			}
		}
		public string Email {
			get {
				return _Email;
			}
			set {
				_Email = value;
			}
		}
		public string PhoneLocal {
			get {
				return _PhoneLocal;
			}
			set {
				_PhoneLocal = value;
			}
		}
		public string FreightZone {
			get {
				return _FreightZone;
			}
			set {
				_FreightZone = value;
			}
		}
		/// <summary>
		/// A rating kept as text; nothing here compares or ranks values, so "10" would sort before
		/// "9" if ordered as strings.
		/// </summary>
		public string CreditRating {
			get {
				return _CreditRating;
			}
			set {
				_CreditRating = value;
			}
		}
		public string TaxGroup {
			get {
				return _TaxGroup;
			}
			set {
				_TaxGroup = value;
			}
		}
		public string StatisticsGroup {
			get {
				return _StatisticsGroup;
			}
			set {
				_StatisticsGroup = value;
			}
		}
		public string PaymMode {
			get {
				return _PaymMode;
			}
			set {
				_PaymMode = value;
			}
		}
		public string CommissionGroup {
			get {
				return _CommissionGroup;
			}
			set {
				_CommissionGroup = value;
			}
		}
		/// <summary>
		/// Held in memory as a plain string like the rest; no masking or formatting is applied.
		/// </summary>
		public string BankAccount {
			get {
				return _BankAccount;
			}
			set {
				_BankAccount = value;
			}
		}
		public string ContactPersonId {
			get {
				return _ContactPersonId;
			}
			set {
				_ContactPersonId = value;
			}
		}
		public string InvoiceAddress {
			get {
				return _InvoiceAddress;
			}
			set {
				_InvoiceAddress = value;
			}
		}
		/// <summary>
		/// Also carried by AXCustTerms; assigning here does not reach that copy.
		/// </summary>
		public string OurAccountNum {
			get {
				return _OurAccountNum;
			}
			set {
				_OurAccountNum = value;
			}
		}
		public string SalesPoolId {
			get {
				return _SalesPoolId;
			}
			set {
				_SalesPoolId = value;
			}
		}
		/// <summary>
		/// Flag-like text again; "" is the default and is not interpreted.
		/// </summary>
		public string InclTax {
			get {
				return _InclTax;
			}
			set {
				_InclTax = value;
			}
		}
		public string CustItemGroupId {
			get {
				return _CustItemGroupId;
			}
			set {
				_CustItemGroupId = value;
			}
		}
		public string PaymDayId {
			get {
				return _PaymDayId;
			}
			set {
				_PaymDayId = value;
			}
		}
		public string LineOfBusinessId {
			get {
				return _LineOfBusinessId;
			}
			set {
				_LineOfBusinessId = value;
			}
		}
		public string DestinationCodeId {
			get {
				return _DestinationCodeId;
			}
			set {
				_DestinationCodeId = value;
			}
		}
		public string TaxLicenseNum {
			get {
				return _TaxLicenseNum;
			}
			set {
				_TaxLicenseNum = value;
			}
		}
		public string PaymSpec {
			get {
				return _PaymSpec;
			}
			set {
				_PaymSpec = value;
			}
		}
		/// <summary>
		/// City and Street are separate from the single Address field above and are not derived
		/// from it.
		/// </summary>
		public string City {
			get {
				return _City;
			}
			set {
				_City = value;
			}
		}
		public string Street {
			get {
				return _Street;
			}
			set {
				_Street = value;
			}
		}
		public string InterCompanyAllowIndirectCreation {
			get {
				return _InterCompanyAllowIndirectCreation;
			}
			set {
				_InterCompanyAllowIndirectCreation = value;
			}
		}
		public string PackMaterialFeeLicenseNum {
			get {
				return _PackMaterialFeeLicenseNum;
			}
			set {
				_PackMaterialFeeLicenseNum = value;
			}
		}
		public string TaxBorderNumber_FI {
			get {
				return _TaxBorderNumber_FI;
			}
			set {
				_TaxBorderNumber_FI = value;
			}
		}
		public string EinvoiceEANNum {
			get {
				return _EinvoiceEANNum;
			}
			set {
				_EinvoiceEANNum = value;
			}
		}
		public string FiscalCode {
			get {
				return _FiscalCode;
			}
			set {
				_FiscalCode = value;
			}
		}
		public string DlvReason {
			get {
				return _DlvReason;
			}
			set {
				_DlvReason = value;
			}
		}
		public string ForecastDMPInclude {
			get {
				return _ForecastDMPInclude;
			}
			set {
				_ForecastDMPInclude = value;
			}
		}
		public string GiroTypeCollectionletter {
			get {
				return _GiroTypeCollectionletter;
			}
			set {
				_GiroTypeCollectionletter = value;
			}
		}
		public string SalesCalenderId {
			get {
				return _SalesCalenderId;
			}
			set {
				_SalesCalenderId = value;
			}
		}
		public string CustClassificationId {
			get {
				return _CustClassificationId;
			}
			set {
				_CustClassificationId = value;
			}
		}
		public string InterCompanyDirectDelivery {
			get {
				return _InterCompanyDirectDelivery;
			}
			set {
				_InterCompanyDirectDelivery = value;
			}
		}
		public string EnterpriseNumber {
			get {
				return _EnterpriseNumber;
			}
			set {
				_EnterpriseNumber = value;
			}
		}
		public string ShipCarrierAccount {
			get {
				return _ShipCarrierAccount;
			}
			set {
				_ShipCarrierAccount = value;
			}
		}
		public string GiroTypeProjInvoice {
			get {
				return _GiroTypeProjInvoice;
			}
			set {
				_GiroTypeProjInvoice = value;
			}
		}
		/// <summary>
		/// InventSiteId, InventLocation and ReferenceSite are three unrelated strings here; none is
		/// computed from another.
		/// </summary>
		public string InventSiteId {
			get {
				return _InventSiteId;
			}
			set {
				_InventSiteId = value;
			}
		}
		public string OrderEntryDeadlineGroupId {
			get {
				return _OrderEntryDeadlineGroupId;
			}
			set {
				_OrderEntryDeadlineGroupId = value;
			}
		}
		public string ShipCarrierId {
			get {
				return _ShipCarrierId;
			}
			set {
				_ShipCarrierId = value;
			}
		}
		public string ShipCarrierFuelSurcharge {
			get {
				return _ShipCarrierFuelSurcharge;
			}
			set {
				_ShipCarrierFuelSurcharge = value;
			}
		}
		public string ShipCarrierBlindShipment {
			get {
				return _ShipCarrierBlindShipment;
			}
			set {
				_ShipCarrierBlindShipment = value;
			}
		}
		/// <summary>
		/// Free-text column; any length or content, including line breaks, is stored unchanged.
		/// </summary>
		public string Memo {
			get {
				return _Memo;
			}
			set {
				_Memo = value;
			}
		}
		public string SalesDistrictId {
			get {
				return _SalesDistrictId;
			}
			set {
				_SalesDistrictId = value;
			}
		}
		public string SegmentId {
			get {
				return _SegmentId;
			}
			set {
				_SegmentId = value;
			}
		}
		public string SubsegmentId {
			get {
				return _SubsegmentId;
			}
			set {
				_SubsegmentId = value;
			}
		}
		public string IdentificationNumber {
			get {
				return _IdentificationNumber;
			}
			set {
				_IdentificationNumber = value;
			}
		}
		/// <summary>
		/// Party-level country and state sit beside CountryRegionId and State without any link
		/// between them.
		/// </summary>
		public string PartyCountry {
			get {
				return _PartyCountry;
			}
			set {
				_PartyCountry = value;
			}
		}
		public string PartyState {
			get {
				return _PartyState;
			}
			set {
				_PartyState = value;
			}
		}
		public string OrgId {
			get {
				return _OrgId;
			}
			set {
				_OrgId = value;
			}
		}
		public string PaymIdType {
			get {
				return _PaymIdType;
			}
			set {
				_PaymIdType = value;
			}
		}
		/// <summary>
		/// Last column; like all the others it defaults to "" and takes any string.
		/// </summary>
		public string ReferenceSite {
			get {
				return _ReferenceSite;
			}
			set {
				_ReferenceSite = value;
			}
		}
	}

	/// <summary>
	/// A four-field record with the same empty defaults and pass-through setters. It does not
	/// derive from AXCustomer, so an AXCustomer cannot be used where this type is expected.
	/// </summary>
	public class AXCustTerms {
		private string _OurAccountNum = string.Empty;
		private string _AccountNum = string.Empty;
		private string _PaymTermId = string.Empty;
		private string _CustGroup = string.Empty;

		public string OurAccountNum {
			get {
				return _OurAccountNum;
			}
			set {
				_OurAccountNum = value;
			}
		}
		public string AccountNum {
			get {
				return _AccountNum;
			}
			set {
				_AccountNum = value;
			}
		}
		/// <summary>
		/// Independent of AXCustomer.PaymTermId even when both describe the same account.
		/// </summary>
		public string PaymTermId {
			get {
				return _PaymTermId;
			}
			set {
				_PaymTermId = value;
			}
		}
		/// <summary>
		/// Stored as given, with no lookup against AXCustomer.CustGroup.
		/// </summary>
		public string CustGroup {
			get {
				return _CustGroup;
			}
			set {
				_CustGroup = value;
			}
		}
	}
}
