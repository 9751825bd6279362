using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PlayDesignerData
{
    /// <summary>
    /// The config settings for classes that have no main window to ask: each instance reads
    /// %LOCALAPPDATA%\PlayDesigner\PlayDesigner.config when it is made.
    /// </summary>
    public class GlobalPlayDesignerConfigSettings
    {
        private PlayDesignerConfig _PlayDesignerConfigSettings = LoadPlayDesignerConfig();

        public PlayDesignerConfig PlayDesignerConfigSettings { get => _PlayDesignerConfigSettings; set => _PlayDesignerConfigSettings = value; }

        /// <summary>
        /// Reads the values these callers use (server IP, logo path, system save) from the config file.
        /// A missing file or element leaves the default.
        /// </summary>
        public static PlayDesignerConfig LoadPlayDesignerConfig()
        {
            PlayDesignerConfig config = new PlayDesignerConfig();
            string settingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayDesigner", "PlayDesigner.config");
            if (!File.Exists(settingsFilePath))
                return config;
            XElement settings = XDocument.Load(settingsFilePath).Root.Element("Settings");
            if (settings == null)
                return config;
            XElement serverIP = settings.Descendants("WebAddresses").Descendants("QuavivanServerIP").FirstOrDefault();
            if (serverIP != null) config.QuavivanServerIP = serverIP.Value;
            XElement logo = settings.Descendants("DistributorInfo").Descendants("LogoImagePath").FirstOrDefault();
            if (logo != null) config.LogoImagePath = logo.Value;
            XElement systemSave = settings.Descendants("Misc").Descendants("SystemSave").FirstOrDefault();
            if (systemSave != null) config.SystemSave = Convert.ToBoolean(systemSave.Value);
            return config;
        }
    }
}
