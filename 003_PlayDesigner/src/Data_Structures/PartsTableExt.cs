/*
 * Adds read-write values to the parts table row: parent and top-level strings, a lead time, a
 * surcharge, a list of detail rows and an untyped tag, each kept in its own field without checks.
 */
namespace PlayDesigner.Data_Structures
{
  public class PartsTableExt: SQLTables.PartsTable
  {
    /// <summary>
    /// Strings start empty rather than null, so they can be read before anything is assigned.
    /// </summary>
    private string _ParentPN = string.Empty;
    public string ParentPN
    {
      get { return _ParentPN; }
      set { _ParentPN = value; }
    }

    private string _TopLevelPN = string.Empty;
    public string TopLevelPN
    {
      get { return _TopLevelPN; }
      set { _TopLevelPN = value; }
    }

    private string _ParentID = string.Empty;
    public string ParentID
    {
      get { return _ParentID; }
      set { _ParentID = value; }
    }

    private string _LeadTime = string.Empty;
    public string LeadTime
    {
      get { return _LeadTime; }
      set { _LeadTime = value; }
    }

    private double _Surcharge = 0;
    public double Surcharge
    {
      get { return _Surcharge; }
      set { _Surcharge = value; }
    }

    /// <summary>
    /// Each instance starts with its own empty list; the setter replaces it with any list, null
    /// included.
    /// </summary>
    private System.Collections.Generic.List<PurchasesPartsDetailExt> _SubItemsExt = new System.Collections.Generic.List<PurchasesPartsDetailExt>();
    public System.Collections.Generic.List<PurchasesPartsDetailExt> SubItemsExt
    {
      get { return _SubItemsExt; }
      set { _SubItemsExt = value; }
    }

    /// <summary>
    /// Holds any object and stays null until set.
    /// </summary>
    private object _Tag = null;
    public object Tag
    {
      get { return _Tag; }
      set { _Tag = value; }
    }
  }
}
