namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The one shared set of SQL credentials. Salt is the key the freight rows are encrypted
    /// with; it starts empty and is whatever the program sets it to.
    /// </summary>
    public class SQLCredentials
    {
        private static readonly SQLCredentials _Instance = new SQLCredentials();

        private SQLCredentials()
        {
        }

        public static SQLCredentials Instance
        {
            get { return _Instance; }
        }

        public string Salt { get; set; } = string.Empty;
    }
}
