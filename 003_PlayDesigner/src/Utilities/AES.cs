using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Opens the encrypted design files (.kcd) in memory. Each line of
    /// such a file is one ciphertext of the Security AES recipe; the decrypted lines rejoined with
    /// newlines are the XML text. The file on disk is never rewritten.
    /// </summary>
    public static class AES
    {
        #region Methods
        /// <summary>
        /// The decrypted design file, or null when it does not decrypt to XML with this key.
        /// </summary>
        public static XDocument DecryptKCDToMemory(string fileName, string key)
        {
            return DecryptToMemory(fileName, key);
        }

        private static XDocument DecryptToMemory(string fileName, string key)
        {
            List<string> lines = File.ReadAllLines(fileName).Where(l => l.Trim() != string.Empty).ToList();

            string data = string.Empty;
            foreach (string line in lines)
            {
                string dec = Security.Decrypt(line.Trim(), key);
                if (dec == string.Empty) return null;
                data += string.Format("{0}\n", dec);
            }
            if (data == string.Empty) return null;

            try
            {
                return XDocument.Parse(data);
            }
            catch (XmlException)
            {
                return null;
            }
        }
        #endregion
    }
}
