/*
 * Pairs a deck position description with a Component2D; both are plain get/set properties, with
 * the description starting as an empty string and the component as null.
 */
using System;
using System.Windows;

namespace PlayDesigner.Data_Structures
{
  public class DeckDetailType
  {
    private Guid ID { get; set; }
    public string DeckPositionDesc
    {
      get
      {
        return this._DeckPositionDesc;
      }
      set
      {
        this._DeckPositionDesc = value;
      }
    }
    public Component2D Component2D
    {
      get
      {
        return this._Component2D;
      }
      set
      {
        this._Component2D = value;
      }
    }

    private string _DeckPositionDesc = "";
    private Component2D _Component2D = null;
  }
}
