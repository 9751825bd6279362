using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace PlayDesigner
{
    /// <summary>
    /// Registers a program as the opener of a file extension for the current user
    /// (HKEY_CURRENT_USER\Software\Classes), so a double-click on such a file starts it with the
    /// file's path as its argument.
    /// </summary>
    public static class FileAssociations
    {
        private const int SHCNE_ASSOCCHANGED = 0x8000000;
        private const int SHCNF_FLUSH = 0x1000;

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, int uFlags, System.IntPtr dwItem1, System.IntPtr dwItem2);

        /// <summary>
        /// Points the extension at progId and progId's open command at the program; Explorer is
        /// told only when a value changed.
        /// </summary>
        public static void EnsureAssociationsSet(string applicationPath, string extension, string progId, string fileTypeDescription)
        {
            bool changed = SetKeyDefaultValue($@"Software\Classes\{extension}", progId);
            changed |= SetKeyDefaultValue($@"Software\Classes\{progId}", fileTypeDescription);
            changed |= SetKeyDefaultValue($@"Software\Classes\{progId}\shell\open\command", $"\"{applicationPath}\" \"%1\"");

            if (changed)
                SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_FLUSH, System.IntPtr.Zero, System.IntPtr.Zero);
        }

        private static bool SetKeyDefaultValue(string keyPath, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                if (key.GetValue(null) as string == value)
                    return false;
                key.SetValue(null, value);
                return true;
            }
        }
    }
}
