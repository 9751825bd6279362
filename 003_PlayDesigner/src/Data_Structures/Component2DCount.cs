/*
 * Pairs a Component2D with a part number, file name, count, quantity, quantity override, discount
 * and three money values held as doubles, and exposes each money value again as a read-only
 * string. Count starts at 1, while every other number starts at 0.
 */
namespace PlayDesigner.Data_Structures
{
    public class Component2DCount
    {
        private string _AXPartNumber = string.Empty;
        private string _Filename = string.Empty;
        /// <summary>
        /// Each instance builds its own Component2D with the parameterless constructor, so the
        /// property is non-null until replaced.
        /// </summary>
        private Component2D _Component2D = new Component2D();
        private int _Count = 1;
        private double _Qty = 0.0;
        /// <summary>
        /// QtyOverride is an int while Qty is a double, so an override can hold only whole numbers.
        /// </summary>
        private int _QtyOverride = 0;
        private double _Discount = 0.0;
        private double _SalesCostValue = 0.0;
        private double _SalesPriceValue = 0.0;
        private double _CostPriceValue = 0.0;

        public string AXPartNumber
        {
            get { return _AXPartNumber; }
            set { _AXPartNumber = value; }
        }
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public Component2D Component2D
        {
            get { return _Component2D; }
            set { _Component2D = value; }
        }
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }
        public double Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }
        public int QtyOverride
        {
            get { return _QtyOverride; }
            set { _QtyOverride = value; }
        }
        public double Discount
        {
            get { return _Discount; }
            set { _Discount = value; }
        }
        public double SalesCostValue
        {
            get { return _SalesCostValue; }
            set { _SalesCostValue = value; }
        }
        /// <summary>
        /// Formats through double.ToString() with the current culture, so 12.5 reads "12.5" under a
        /// culture using a dot and "12,5" under one using a comma; SalesPrice and CostPrice behave
        /// the same way.
        /// </summary>
        public string SalesCost { get { return SalesCostValue.ToString(); } }
        public double SalesPriceValue
        {
            get { return _SalesPriceValue; }
            set { _SalesPriceValue = value; }
        }
        public string SalesPrice { get { return SalesPriceValue.ToString(); } }
        public double CostPriceValue
        {
            get { return _CostPriceValue; }
            set { _CostPriceValue = value; }
        }
        public string CostPrice { get { return CostPriceValue.ToString(); } }
    }
}
