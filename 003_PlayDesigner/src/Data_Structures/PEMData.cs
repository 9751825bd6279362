/*
 * Groups what belongs to one design tab: its name, the DesignTab object, a WPF RenderTargetBitmap
 * of the structure and a System.Drawing image, each starting empty or null until set.
 */
using System;
using System.Windows.Media.Imaging;
using PlayDesigner.UI;
using Image = System.Drawing.Image;

namespace PlayDesigner.Data_Structures
{
    public class PEMData
    {
        private string _DesignTabName = String.Empty;
        private DesignTab _DT = null;
        private RenderTargetBitmap _StructureImage = null;
        private Image _DrawingImage = null;

        public string DesignTabName { get { return _DesignTabName; } set { _DesignTabName = value; } }
        public DesignTab DT { get { return _DT; } set { _DT = value; } }
        public RenderTargetBitmap StructureImage { get { return _StructureImage; } set { _StructureImage = value; } }
        public Image DrawingImage { get { return _DrawingImage; } set { _DrawingImage = value; } }
    }
}
