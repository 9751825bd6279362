/*
 * Extends DesignTabData with three settable values, CollarCountR35, PlaygroundAdventure and
 * PlaygroundAdvPrice, each a plain backing-field property that starts at zero or false.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;

namespace PlayDesigner.Data_Structures
{
  public class DesignTabDataExt : DesignTabData
  {
    public int CollarCountR35
    {
      get
      {
        return this._CollarCountR35;
      }
      set
      {
        this._CollarCountR35 = value;
      }
    }
    public bool PlaygroundAdventure
    {
      get
      {
        return this._PlaygroundAdventure;
      }
      set
      {
        this._PlaygroundAdventure = value;
      }
    }
    public double PlaygroundAdvPrice
    {
      get
      {
        return this._PlaygroundAdvPrice;
      }
      set
      {
        this._PlaygroundAdvPrice = value;
      }
    }

    private int _CollarCountR35 = 0;
    private bool _PlaygroundAdventure = false;
    /// <summary>
    /// The price is stored apart from the PlaygroundAdventure flag, and nothing here links them, so
    /// it keeps whatever value was set even while the flag is false.
    /// </summary>
    private double _PlaygroundAdvPrice = 0;
  }
}
