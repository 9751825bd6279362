using System.IO;

namespace PlayDesigner.Properties
{
    /// <summary>
    /// Files built into the program that the code reads as bytes.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The zoom-window tool's cursor (a .cur file).
        /// </summary>
        internal static byte[] Rectangle
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("PlayDesigner.Properties.Rectangle.cur"))
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }
    }
}
