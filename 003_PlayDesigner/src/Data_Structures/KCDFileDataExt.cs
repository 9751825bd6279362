/*
 * Extends the base file record with a collar count, a colour-scheme name and seven double-valued
 * measurements. Everything defaults to 0 except BaseColorScheme.
 */
namespace PlayDesigner.Data_Structures
{
    public class KCDFileDataExt : PlayDesignerData.KCDFileData
    {
        private int _CollarCountR35 = 0;
        public int CollarCountR35 { get { return _CollarCountR35; } set { _CollarCountR35 = value; } }

        /// <summary>
        /// Defaults to the text "None" rather than empty, so an unset scheme still reads as a
        /// value.
        /// </summary>
        private string _BaseColorScheme = "None";
        public string BaseColorScheme { get { return _BaseColorScheme; } set { _BaseColorScheme = value; } }


        private double _W = 0;
        public double W { get { return _W; } set { _W = value; } }

        private double _L = 0;
        public double L { get { return _L; } set { _L = value; } }

        private double _H = 0;
        public double H { get { return _H; } set { _H = value; } }

        private double _VW = 0;
        public double VW { get { return _VW; } set { _VW = value; } }

        private double _VH = 0;
        public double VH { get { return _VH; } set { _VH = value; } }

        private double _ChildCap = 0;
        /// <summary>
        /// Exposed as CC and MFH while the backing fields are _ChildCap and _MaxFallHeight, so code
        /// that binds by property name must use the short names.
        /// </summary>
        public double CC   { get { return _ChildCap; } set { _ChildCap = value; } }

        private double _MaxFallHeight = 0;
        public double MFH { get { return _MaxFallHeight; } set { _MaxFallHeight = value; } }
    }
}
