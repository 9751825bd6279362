/*
 * Pairs a WPF Polygon, null until set, with an arbitrary ExtTag object, and checks or copies
 * neither.
 */
using System.Windows.Shapes;


namespace PlayDesigner.Data_Structures
{
    class PolygonExt
    {
        Polygon _Poly = null;

        #region Boilerplate Properties -------------------------

        public Polygon Poly
        {
            get { return _Poly; }
            set { _Poly = value; }
        }

        public object ExtTag { get; set; }

        #endregion


    }
}
