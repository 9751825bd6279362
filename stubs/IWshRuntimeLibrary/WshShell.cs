// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary) (see IWshRuntimeLibrary.csproj).
namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The Windows Script Host shell, for making shortcuts.
    /// </summary>
    public class WshShell
    {
        /// <summary>
        /// A shortcut to be saved at the path (a .lnk file). Nothing is written until Save.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new IWshShortcut(pathLink);
        }
    }
}
