using System;
using System.IO;
using PlayDesignerData.UTILITIES;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The values the library audit and the XML download read out of file names and support
    /// XML files (PlayDesignerData.UTILITIES.GET), and the file sizes Get DWG Library Info and
    /// the S3 listings show.
    /// </summary>
    public class LibraryManagerLibraryFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LibraryManagerLibraryFileTests_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public LibraryManagerLibraryFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PostHeightIsTheFifthNamePartAndRevolutionPostsAdd42()
        {
            Assert.Equal(55, GET.GetPostHeightfromFilename("S-1008-R5-0-055-096", false));
            Assert.Equal(96, GET.GetPostHeightfromFilename("S-10138-RV5-0-054-138", true));
        }

        [Fact]
        public void XMLVersionComesFromTheLibraryElementOrTheRoot()
        {
            File.WriteAllText(_folder + "ComponentData.xml", "<CADData><Library Version=\"3.1.7\" /></CADData>");
            File.WriteAllText(_folder + "ColorData.xml", "<ColorData Version=\"1.0.4\"><Colors /></ColorData>");
            File.WriteAllText(_folder + "Broken.xml", "<ColorData");

            Assert.Equal("3.1.7", GET.GetXMLVersion(_folder + "ComponentData.xml"));
            Assert.Equal("1.0.4", GET.GetXMLVersion(_folder + "ColorData.xml"));
            Assert.Equal("ERROR", GET.GetXMLVersion(_folder + "Broken.xml"));
            Assert.Equal("ERROR", GET.GetXMLVersion(_folder + "Missing.xml"));
        }

        [Fact]
        public void FileSizesStepUpPer1024()
        {
            Assert.Equal("500bytes", LibraryManager.Utilities.Utilities.GetFormattedFileSizeFromDouble(500, 2));
            Assert.Equal("1.5KB", LibraryManager.Utilities.Utilities.GetFormattedFileSizeFromDouble(1536, 2));
            Assert.Equal("3GB", LibraryManager.Utilities.Utilities.GetFormattedFileSizeFromDouble(3.0 * 1024 * 1024 * 1024, 2));
        }
    }
}
