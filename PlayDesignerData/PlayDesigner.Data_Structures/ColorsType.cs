/*
 * Holds one colour entry with an int ID and four strings: Marketing_Color, Color1, Color2 and
 * Color_Value. ID starts at 0 and the strings start empty; Color_Value is kept as text and not
 * parsed.
 */
namespace PlayDesigner.Data_Structures
{
    public class ColorsType
    {
        public int ID { get; set; }
        private string _Marketing_Color = string.Empty;
        private string _Color1 = string.Empty;
        private string _Color2 = string.Empty;
        private string _Color_Value = string.Empty;

        public string Marketing_Color
        {
            get { return _Marketing_Color; }
            set { _Marketing_Color = value; }
        }
        public string Color1
        {
            get { return _Color1; }
            set { _Color1 = value; }
        }
        public string Color2
        {
            get { return _Color2; }
            set { _Color2 = value; }
        }
        public string Color_Value
        {
            get { return _Color_Value; }
            set { _Color_Value = value; }
        }
    }
}
