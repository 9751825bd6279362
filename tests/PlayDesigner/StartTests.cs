using System;
using System.IO;
using PlayDesigner.Data_Structures;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The designer's start where it runs without WPF: the registration check's look-ups of
    /// SQL_Quavivan, and the rules it reads at start from the support folder (MateTypeRules.xml
    /// into the ComponentDataDictionary). The look-ups run in an application domain of their own that reads
    /// the program's own settings file (PlayDesigner.exe.config, no server set), as the installed
    /// program does.
    /// </summary>
    public class PlayDesignerStartTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlayDesignerStartTests_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public PlayDesignerStartTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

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
            SQLTables.PlayDesignerPermissions permissions = PlayDesigner.Utilities.SQL_Quavivan.GetPlayDesignerPermissions("PlayDesignerUsers.Permissions", user);
            AppDomain.CurrentDomain.SetData("result", permissions == null ? "null" : permissions.User_Name + "|" + permissions.PDMAccess);
        }

        [Fact]
        public void PermissionLookUp_WithoutAServer_GivesNoPDMAccess()
        {
            // The check's permission row: with no server the user keeps no rights, so the PDM
            // check-in and check-out stay hidden and refused.
            Assert.Equal("---|0", RunWithProgramSettings<string>(ReadPermissionsOfARegisteredUser));
        }

        private static void ScriptATableWithAMaxLengthColumn()
        {
            System.Data.DataTable schema = new System.Data.DataTable();
            foreach (string column in new[] { "COLUMN_NAME", "DATA_TYPE", "IS_NULLABLE", "CHARACTER_MAXIMUM_LENGTH" })
                schema.Columns.Add(column);
            schema.Rows.Add("Notes", "nvarchar", "YES", "-1");
            schema.Rows.Add("Code", "varchar", "NO", "20");
            AppDomain.CurrentDomain.SetData("result", PlayDesigner.Utilities.SQL_Quavivan.GenerateCreateTableScript(schema, "Copy"));
        }

        [Fact]
        public void CreateTableScript_WritesAMaxLengthColumnAsMax()
        {
            // The schema reports a max-length column as -1, which is no valid length.
            string script = RunWithProgramSettings<string>(ScriptATableWithAMaxLengthColumn);
            Assert.Contains("[Notes] [nvarchar](max) NULL", script);
            Assert.Contains("[Code] [varchar](20) NOT NULL", script);
        }

        [Fact]
        public void ReadMateTypeRulesFromXML_ReadsSeatAndPipBoxLists()
        {
            File.WriteAllText(Path.Combine(_folder, "MateTypeRules.xml"),
                "<Rules><MateTypeRules><Mate /></MateTypeRules>" +
                "<TriDeckExceptions /><HalfDeckExceptions /><TriDeckExclusions /><HalfDeckExclusions />" +
                "<ValidSeatFilenames><Component>SEAT-BELT</Component><Component>SEAT-BUCKET</Component></ValidSeatFilenames>" +
                "<InvalidFullBucketSeats><Component>SEAT-BELT</Component></InvalidFullBucketSeats>" +
                "<InvalidBeltSeats><Component>SEAT-BUCKET</Component></InvalidBeltSeats>" +
                "<NEPIPBOX4><Component>PANEL-4</Component></NEPIPBOX4>" +
                "<NEPIPBOX6><Component>PANEL-6</Component></NEPIPBOX6></Rules>");

            // The start hands the reader the support folder, as MainWindow.XmlVersions does with _SupportPath.
            ComponentDataDictionary dictionary = ComponentDataDictionary.Instance;
            dictionary.ReadMateTypeRulesFromXML(_folder);

            Assert.Equal(new[] { "SEAT-BELT", "SEAT-BUCKET" }, dictionary.ValidSeatFilenames);
            Assert.Equal(new[] { "SEAT-BELT" }, dictionary.InvalidFullBucketSeats);
            Assert.Equal(new[] { "SEAT-BUCKET" }, dictionary.InvalidBeltSeats);
            Assert.Equal(new[] { "PANEL-4" }, dictionary.NEPIPBOX4);
            Assert.Equal(new[] { "PANEL-6" }, dictionary.NEPIPBOX6);
        }
    }
}
