/*
 * One freight range row, with a group name, Min and Max bounds and a quote string. ID starts at -1
 * and FreightQuote at "Manual", and nothing checks that Min is below Max.
 */
namespace PlayDesigner.Data_Structures
{
    public class FreightGroupData
    {
        int _ID = -1;

        string _FreightGroup = string.Empty;
        double _Min = 0.0;
        double _Max = 0.0;
        string _FreightQuote = "Manual";

        #region Boilerplate Properties -----------------------

        public int ID { get { return _ID; } set { _ID = value; } }

        public string FreightGroup { get { return _FreightGroup; } set { _FreightGroup = value; } }
        public double Min { get { return _Min; } set { _Min = value; } }
        public double Max { get { return _Max; } set { _Max = value; } }
        public string FreightQuote { get { return _FreightQuote; } set { _FreightQuote = value; } }

        #endregion



    }
}
