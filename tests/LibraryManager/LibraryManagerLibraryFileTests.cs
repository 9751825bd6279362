using Xunit;

namespace Tests
{
    /// <summary>
    /// The file sizes the S3 listings (AWS.ListViewS3DirectoryContents) and Get DWG Library Info
    /// show (LibraryManager.Utilities.Utilities.GetFormattedFileSizeFromDouble).
    /// </summary>
    public class LibraryManagerLibraryFileTests
    {
        [Fact]
        public void FileSizesStepUpPer1024()
        {
            Assert.Equal("500bytes", LibraryManager.Utilities.Utilities.GetFormattedFileSizeFromDouble(500, 2));
            Assert.Equal("1.5KB", LibraryManager.Utilities.Utilities.GetFormattedFileSizeFromDouble(1536, 2));
            Assert.Equal("3GB", LibraryManager.Utilities.Utilities.GetFormattedFileSizeFromDouble(3.0 * 1024 * 1024 * 1024, 2));
        }
    }
}
