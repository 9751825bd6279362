/*
 * Describes one display by its device name, full bounds, work area, DPI and primary-screen flag,
 * and derives Resolution from the bounds on each read.
 */
using System.Windows;

namespace PlayDesigner.Data_Structures
{
  public class DisplayHWClass
  {
    public string DeviceName
    {
      get
      {
        return this._DeviceName;
      }
      set
      {
        this._DeviceName = value;
      }
    }

    /// <summary>
    /// If Bounds is replaced with null, reading Resolution throws NullReferenceException because
    /// the getter reads Bounds.Width.
    /// </summary>
    public DispBounds Bounds
    {
      get
      {
        return this._Bounds;
      }
      set
      {
        this._Bounds = value;
      }
    }
    public DispBounds WorkArea
    {
      get
      {
        return this._WorkArea;
      }
      set
      {
        this._WorkArea = value;
      }
    }
    public double DPI
    {
      get
      {
        return this._DPI;
      }
      set
      {
        this._DPI = value;
      }
    }
    public Point Resolution
    {
      get
      {
        // The cached point is refreshed only when DPI, Width and Height are all positive, and DPI
        // only gates the update without scaling it; for example, DPI 96 with bounds 1920x1080
        // yields (1920,1080), and if Width is set to 0 afterwards the stale (1920,1080) is still
        // returned.
        if (DPI > 0 && this.Bounds.Width > 0 && this.Bounds.Height > 0)
        {
          this._Resolution = new Point(this.Bounds.Width, this.Bounds.Height);
        }

        return this._Resolution;
      }
    }
    public bool PrimaryScreen
    {
      get
      {
        return this._PrimaryScreen;
      }
      set
      {
        this._PrimaryScreen = value;
      }
    }

    private string _DeviceName = string.Empty;
    private DispBounds _Bounds = new DispBounds();
    private DispBounds _WorkArea = new DispBounds();
    private double _DPI = 0;
    /// <summary>
    /// Starts as (0,0) and stays there until a read finds DPI and both bounds dimensions positive.
    /// </summary>
    private Point _Resolution = new Point();
    private bool _PrimaryScreen = false;
  }
}
