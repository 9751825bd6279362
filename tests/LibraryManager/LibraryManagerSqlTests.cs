using System.Collections.Generic;
using SQLAccess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start path's SQL reads (version row, user list, GetData) when the program has no
    /// server settings: no read may throw, and none may hand back data it did not get. The
    /// program then does not start: MainWindow's constructor reads the support paths of the
    /// missing version row and throws before the registration check is reached.
    /// </summary>
    public class LibraryManagerSqlTests
    {
        [Fact]
        public void WithoutServerSettingsTheReadsReportNoConnection()
        {
            SQLResults results = SQL.GetData("Prefix", "SELECT * FROM Prefix", new List<string> { "Prefix" });
            Assert.False(results.successfulConnection);
            Assert.Empty(results.connectionResults);

            Assert.Null(SQL.GetPlayDesignerApplicationData("PlayDesignerApplication"));
            Assert.Null(SQL.GetPlayDesignerUserDictionaryData("PlayDesignerUsers", "User_Name"));
        }
    }
}
