using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The designer's start where it runs without WPF: the registration check's look-ups of
    /// GALMELIN_Quavivan. They run in an application domain of their own that reads the program's
    /// own settings file (PlayDesigner.exe.config, no server set), as the installed program does.
    /// </summary>
    public class PlayDesignerStartTests
    {
        private static T RunWithProgramSettings<T>(CrossAppDomainDelegate job)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomainSetup setup = new AppDomainSetup
            {
                ApplicationBase = folder,
                ConfigurationFile = Path.Combine(folder, "PlayDesigner.exe.config")
            };
            AppDomain domain = AppDomain.CreateDomain("PlayDesigner", null, setup);
            try
            {
                domain.DoCallBack(job);
                return (T)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadPermissionsOfARegisteredUser()
        {
            SQLTables.PlayDesignerUser user = new SQLTables.PlayDesignerUser { User_Name = "A.User" };
            SQLTables.PlayDesignerPermissions permissions = PlayDesigner.Utilities.GALMELIN_Quavivan.GetPlayDesignerPermissions("PlayDesignerUsers.Permissions", user);
            AppDomain.CurrentDomain.SetData("result", permissions == null ? "null" : permissions.User_Name + "|" + permissions.PDMAccess);
        }

        [Fact]
        public void PermissionLookUp_WithoutAServer_GivesNoPDMAccess()
        {
            // The check's permission row: with no server the user keeps no rights, so the PDM
            // check-in and check-out stay hidden and refused.
            Assert.Equal("---|0", RunWithProgramSettings<string>(ReadPermissionsOfARegisteredUser));
        }
    }
}
