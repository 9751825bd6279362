/*
 * Holds a rectangle as X, Y, Width and Height doubles, all starting at zero; DisplayHWClass keeps
 * one for a screen's bounds and one for its work area.
 */
namespace PlayDesigner.Data_Structures
{
  public class DispBounds
  {
    public double X
    {
      get
      {
        return this._X;
      }
      set
      {
        this._X = value;
      }
    }
    public double Y
    {
      get
      {
        return this._Y;
      }
      set
      {
        this._Y = value;
      }
    }
    /// <summary>
    /// Nothing keeps Width or Height non-negative, and DisplayHWClass.Resolution treats a value of
    /// zero or less as unknown.
    /// </summary>
    public double Width
    {
      get
      {
        return this._Width;
      }
      set
      {
        this._Width = value;
      }
    }
    public double Height
    {
      get
      {
        return this._Height;
      }
      set
      {
        this._Height = value;
      }
    }

    private double _X = 0;
    private double _Y = 0;
    private double _Width = 0;
    private double _Height = 0;
  }
}
