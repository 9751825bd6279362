// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary) (see IWshRuntimeLibrary.csproj).
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A shell shortcut: what it starts, with which arguments and in which folder, its description
    /// and icon. Save writes it through the system's WScript.Shell COM object, so it works where
    /// Windows Script Host is installed and throws PlatformNotSupportedException elsewhere.
    /// </summary>
    public class IWshShortcut
    {
        public IWshShortcut(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public string TargetPath { get; set; } = string.Empty;
        public string Arguments { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string IconLocation { get; set; } = string.Empty;
        public string WorkingDirectory { get; set; } = string.Empty;

        public void Save()
        {
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType == null)
                throw new PlatformNotSupportedException("Windows Script Host (WScript.Shell) is not available to save the shortcut.");

            object shell = Activator.CreateInstance(shellType);
            object link = shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { FullName });
            Type linkType = link.GetType();
            linkType.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { TargetPath });
            linkType.InvokeMember("Arguments", BindingFlags.SetProperty, null, link, new object[] { Arguments });
            linkType.InvokeMember("Description", BindingFlags.SetProperty, null, link, new object[] { Description });
            if (!string.IsNullOrEmpty(IconLocation))
                linkType.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object[] { IconLocation });
            if (!string.IsNullOrEmpty(WorkingDirectory))
                linkType.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object[] { WorkingDirectory });
            linkType.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
        }
    }
}
