namespace Security
{
    /// <summary>
    /// Decrypts the config and connection values that 001 and 002 keep encrypted. It is the same
    /// recipe as PlayDesigner.Utilities.Security, so it calls that code.
    /// </summary>
    public static class Crypto
    {
        public static string Decrypt(string text, string salt)
        {
            return PlayDesigner.Utilities.Security.Decrypt(text, salt);
        }
    }
}
