/*
 * Computes freight charges for an order price by finding a distributor's freight group and then
 * that group's price-band quote. The six-argument constructor loads three tables, joins group rows
 * and distributor records onto each FreightData entry by key, and stores the quote string in
 * Result. CalculateMoundsFreight does the same against separate Mounds tables, which it loads on
 * first use, and returns a number. Both lookups set the shared Group, Amount, AccountNum or Abbrev
 * properties as side effects, so read those right after the call that set them.
 */
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace PlayDesigner.Data_Structures
{
	public class FreightQuote
	{
		private MainWindow  _MainWindow;
		public string ErrorMessage { get; set; }
		public string Result { get { return _Result;} set { _Result = value; } }
		public string Amount { get { return _Amount; } set { _Amount = value; } }
		public string PlusFreight { get { return _PlusFreight; } set { _PlusFreight = value; } }
		public string Group { get { return _Group; } set { _Group = value; } }
        public double RetailTotal { get { return _RetailTotal; } set { _RetailTotal = value; } }
        public string AccountNum { get { return _AccountNum; } set { _AccountNum = value; } }
        public string Abbrev { get { return _Abbrev; } set { _Abbrev = value;} }
		/// <summary>
		/// Built with the parameterless constructor, so its tables start empty;
		/// CalculateMoundsFreight loads its own tables when it is called on this instance.
		/// </summary>
		public static FreightQuote Instance { get { return _Instance; } }
		private Dictionary<string, FreightData> _FreightData = new Dictionary<string, FreightData>();
		private Dictionary<string, List<FreightGroupData>> _FreightGroupData = new Dictionary< string, List<FreightGroupData>>();
		private Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepData = new Dictionary< string, Dictionary<string, FreightRepData>>();
		private Dictionary<string, FreightData> _FreightDataMounds = new Dictionary<string, FreightData>();
		private Dictionary<string, List<FreightGroupData>> _FreightGroupDataMounds = new Dictionary< string, List<FreightGroupData>>();
		private Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepDataMounds = new Dictionary<string, Dictionary<string, FreightRepData>>();

		private string _Result = string.Empty;
		private string _Amount = string.Empty;
		private string _PlusFreight = string.Empty;
		private string _Group = string.Empty;
		private double _RetailTotal = 0;
		private string _AccountNum = string.Empty;
		private string _Abbrev = string.Empty;
		private static readonly FreightQuote _Instance = new FreightQuote();

		public FreightQuote()
		{
		}
		/// <summary>
		/// The tables must be loaded before calculating, because CalculateFreight reads
		/// _FreightRepData and _FreightData.
		/// </summary>
		public FreightQuote(MainWindow mw, double price, double fixedFreight, string DistAbbrev, string DistAccountNum, string DistTerritory)
		{
			_MainWindow = mw;
			RetailTotal = price;
			GetFreightDataFromDatabase();
			Result = CalculateFreight(price, fixedFreight, DistAbbrev, DistAccountNum, DistTerritory);
		}

		private void		ThreadDelay()
		{
			System.Threading.Thread.Sleep(PDU.Instance.RepeatTime); if(PDU.Instance.DebugBeep) Console.Beep();
		}
		
		private void		GetFreightDataFromDatabase()
		{
			_FreightData = SQL_Quavivan.GetFreightData("FreightData");
			// Each load is retried after a delay until the query returns non-null, so this blocks
			// the calling thread for as long as the query keeps returning null.
			while (_FreightData == null) { ThreadDelay(); _FreightData = SQL_Quavivan.GetFreightData("FreightData"); }
			_FreightGroupData = SQL_Quavivan.GetFreightGroupData(PDU.Instance.FGD_TableName);
			while (_FreightGroupData == null) { ThreadDelay(); _FreightGroupData = SQL_Quavivan.GetFreightGroupData(PDU.Instance.FGD_TableName); }
			_FreightRepData = SQL_Quavivan.GetFreightRepData("FreightRepData");
			while (_FreightRepData == null) { ThreadDelay(); _FreightRepData = SQL_Quavivan.GetFreightRepData("FreightRepData"); }
			// Joins by group key: price-band rows and distributor records go onto the FreightData
			// entry with the same key, and keys with no such entry are dropped.
			foreach (KeyValuePair<string, List<FreightGroupData>> kvp in _FreightGroupData) { if (_FreightData.ContainsKey(kvp.Key)) _FreightData[kvp.Key].Rows = kvp.Value; }
			foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepData) { if (_FreightData.ContainsKey(kvp.Key)) _FreightData[kvp.Key].Distributors = kvp.Value; }
		}
		private void		GetFreightDataMoundsFromDatabase()
		{
			// Same load-and-join as GetFreightDataFromDatabase, but against the Mounds tables and
			// using the shared Utilities delay.
			_FreightDataMounds = SQL_Quavivan.GetFreightData("FreightData.Mounds");
			while (_FreightDataMounds == null) { Utilities.Utilities.ThreadDelay(); _FreightDataMounds = SQL_Quavivan.GetFreightData("FreightData.Mounds"); }
			_FreightGroupDataMounds = SQL_Quavivan.GetFreightGroupData("FreightGroupData.Mounds");
			while (_FreightGroupDataMounds == null) { Utilities.Utilities.ThreadDelay(); _FreightGroupDataMounds = SQL_Quavivan.GetFreightGroupData("FreightGroupData.Mounds"); }
			_FreightRepDataMounds = SQL_Quavivan.GetFreightRepData("FreightRepData.Mounds");
			while (_FreightRepDataMounds == null) { Utilities.Utilities.ThreadDelay(); _FreightRepDataMounds = SQL_Quavivan.GetFreightRepData("FreightRepData.Mounds"); }
			foreach (KeyValuePair<string, List<FreightGroupData>> kvp in _FreightGroupDataMounds) { if (_FreightDataMounds.ContainsKey(kvp.Key)) _FreightDataMounds[kvp.Key].Rows = kvp.Value; }
			foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepDataMounds) { if (_FreightDataMounds.ContainsKey(kvp.Key)) _FreightDataMounds[kvp.Key].Distributors = kvp.Value; }
		}
		private string		CalculateFreight(double price, double fixedFreight, string DistAbbrev, string DistAccountNum, string DistTerritory)
		{
			string shipping = string.Empty;
			string group = string.Empty;
			// The abbreviation takes priority, and the account number is used only when no
			// abbreviation is given; with both empty the group stays empty and an empty string is
			// returned.
			if(DistAbbrev != string.Empty)
				group = GetGroupFromAbbrev(DistAbbrev,DistTerritory,_FreightRepData);
			else if(DistAbbrev == string.Empty && DistAccountNum != string.Empty)
				group = GetGroupFromAccountNum(DistAccountNum,DistTerritory,_FreightRepData);

			if (price > 0 && group != string.Empty)
			{
				if (_FreightData.ContainsKey(group))
				{
					string fq = "Manual";
					// Rows are checked in stored order, and the first band whose inclusive
					// Min..Max holds the price and whose quote isn't MANUAL in any case wins;
					// otherwise fq stays Manual.
					foreach (FreightGroupData fgd in _FreightData[group].Rows)
					{
						if (price >= fgd.Min && price <= fgd.Max && fgd.FreightQuote.ToUpper() != "MANUAL") { fq = fgd.FreightQuote; break; }
					}
					// A quote is read three ways: Manual gives Call with Amount ---, a string
					// containing $ is used as-is, and one containing a dot is a rate on the price.
					// A quote matching none of these leaves the result empty.
					if (fq == "Manual") { shipping = string.Format("Call"); Group = group; Amount = "---"; }
					if (fq.Contains("$")) { shipping = fq; Group = group; Amount = fq; }
					else if (fq.Contains("."))
					{
						double amount = (price * Convert.ToDouble(fq));
						// Adds 50 to the rate amount, rounds to a multiple of 100, then adds fixed
						// freight: price 1000 at rate 0.13 gives about 130, (130+50)/100 = 1.8
						// rounds to 2, so 200 plus fixedFreight.
						double ship = (Math.Round((amount + 50.00) / 100, 0) * 100) + fixedFreight;
						Group = group;
						Amount = amount.ToString();
						shipping = ship.ToString();
					}
				}
			}
			return shipping;
		}
		public double		CalculateMoundsFreight(double price, double addAmount, string DistAbbrev, string DistAccountNum, string state)
		{
			// Loads the Mounds tables lazily when any of the three is empty, so the first call
			// pays for the database reads.
			if (_FreightRepDataMounds.Count == 0 || _FreightDataMounds.Count == 0 || _FreightGroupDataMounds.Count == 0)
			{
				GetFreightDataMoundsFromDatabase(); 
			}
			// A result of -1 means no quote: no group found, a non-positive price, no group data,
			// a Manual band, or state HI.
			double shipping = -1;
			string group = string.Empty;
			if(DistAbbrev != string.Empty)
				group = GetGroupFromAbbrev(DistAbbrev,state,_FreightRepDataMounds);
			else if(DistAbbrev == string.Empty && DistAccountNum != string.Empty)
				group = GetGroupFromAccountNum(DistAccountNum,state,_FreightRepDataMounds);
			// HI is rejected only after the group lookup, so AccountNum or Abbrev may already have
			// been updated.
			if(state == "HI")
				return -1;
			if (price > 0 && group != string.Empty)
			{
				if (_FreightDataMounds.ContainsKey(group))
				{
					string fq = "Manual";
					foreach (FreightGroupData fgd in _FreightDataMounds[group].Rows)
					{
						if (price >= fgd.Min && price <= fgd.Max && fgd.FreightQuote.ToUpper() != "MANUAL") { fq = fgd.FreightQuote; break; }
					}
					if (fq == "Manual") { Group = group; Amount = "---"; }
					// A dollar quote is parsed into a number; a rate quote is rounded as in
					// CalculateFreight but without fixed freight, so an amount of 130 becomes 200.
					if (fq.Contains("$")) { shipping = StringHelper.Numbers.GetDoubleFromCurrency(fq); Group = group; Amount = fq; }
					else if (fq.Contains("."))
					{
						double amount = (price * Convert.ToDouble(fq));
						double ship = (Math.Round((amount + 50.00) / 100, 0) * 100);
						Group = group;
						Amount = amount.ToString();
						shipping = ship;
					}
				}
			}
			// addAmount is added only to a found quote, so -1 stays -1.
			if(addAmount != 0 && shipping != -1)
			{
				return shipping + addAmount;
			}
			else
				return shipping;
		}
		/// <summary>
		/// Scans every group and its distributors in dictionary order and returns the first group
		/// key whose record matches the abbreviation case-insensitively. When a state is given, the
		/// record must either list that state in its territories or list none. Stores the matched
		/// AccountNum, and returns an empty string when nothing matches.
		/// </summary>
		private string		GetGroupFromAbbrev(string abbrev, string state, Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepData)
		{
			string group = string.Empty;
			
			foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepData)
			{
				foreach (KeyValuePair<string,FreightRepData> ap in kvp.Value)
				{
					if(state != string.Empty)
					{
						if (ap.Value.Abbrev.ToUpper() == abbrev.ToUpper() && ap.Value.TerritoryList.Count > 0 && ap.Value.TerritoryList.Contains(state.ToUpper()))
						{
							AccountNum = ap.Value.AccountNum;
							return kvp.Key;
						}
						else if(ap.Value.Abbrev.ToUpper() == abbrev.ToUpper() && ap.Value.TerritoryList.Count == 0)
						{
							AccountNum = ap.Value.AccountNum;
							return kvp.Key;
						}
					}
					else
					{
						if(ap.Value.Abbrev.ToUpper() == abbrev.ToUpper())
						{
							AccountNum = ap.Value.AccountNum;
							return kvp.Key;
						}
					}
				}
			}
			return group;
		}
		/// <summary>
		/// Works like GetGroupFromAbbrev but matches on account number, trimming the search value
		/// in some comparisons. It stores the record's Abbrev, except for a territory-less match
		/// with a state given, which stores AccountNum.
		/// </summary>
		private string		GetGroupFromAccountNum(string accountnum, string state, Dictionary<string, Dictionary<string, FreightRepData>> _FreightRepData)
		{
			string group = string.Empty;
			foreach (KeyValuePair<string, Dictionary<string, FreightRepData>> kvp in _FreightRepData)
			{
				foreach (KeyValuePair<string,FreightRepData> ap in kvp.Value)
				{
					if(state != string.Empty)
					{
						if(ap.Value.AccountNum.ToUpper() == accountnum.ToUpper() && ap.Value.TerritoryList.Count > 0)
						{
							if(ap.Value.TerritoryList.Contains(state.ToUpper().Trim()))
							{
								Abbrev = ap.Value.Abbrev;
								return kvp.Key;
							}
						}
						else if(ap.Value.AccountNum.ToUpper() == accountnum.ToUpper().Trim() && ap.Value.TerritoryList.Count == 0)
						{
							AccountNum = ap.Value.AccountNum;
							return kvp.Key;
						}
					}
					else
					{
						if (ap.Value.AccountNum.ToUpper() == accountnum.ToUpper().Trim())
						{
							Abbrev = ap.Value.Abbrev;
							return kvp.Key;
						}
					}
				}
			}
			return group;
		}
	}
}
