/*
 * Connection details for an SFTP host: host name, port, user name and password, with every string
 * empty by default. Port starts at 22, the standard SSH port.
 */
namespace PlayDesigner.Data_Structures
{
    public class SFTPCredentials
    {
        string _Host = string.Empty;
        int _Port = 22;

        string _UserName = string.Empty;
        string _Password = string.Empty;

        #region Boilerplate Properties -------------------

        public string Host { get { return _Host; } set { _Host = value; } }
        public int Port { get { return _Port; } set { _Port = value; } }

        public string UserName { get { return _UserName; } set { _UserName = value; } }
        public string Password { get { return _Password; } set { _Password = value; } }

        #endregion        
    }
}
