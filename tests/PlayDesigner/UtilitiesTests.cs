/*
 * ZipFiles and ExtractFiles are run as a round trip in a temporary folder that Dispose deletes.
 * The source is deleted before extraction, so the file found can only come from the archive;
 * ExtractFiles reports "Success" when it unpacks and an empty string when the archive is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PlayDesigner.Utilities jobs that run without WPF: the support-file zips.
    /// </summary>
    public class PlayDesignerUtilitiesTests : IDisposable
    {
        /// <summary>
        /// No trailing separator here, so the ExtractFiles calls append one to the folder they
        /// pass.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlayDesignerUtilitiesTests_" + Guid.NewGuid().ToString("N"));

        public PlayDesignerUtilitiesTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ZipFiles_ThenExtractFiles_GivesTheFileBack()
        {
            string source = Path.Combine(_folder, "ColorData.xml");
            File.WriteAllText(source, "<ColorData Version=\"1.2.3.4\" />");
            string zipName = Path.Combine(_folder, "Support.zip");

            PlayDesigner.Utilities.DotNetZip.ZipFiles(new List<string>() { source }, zipName);
            File.Delete(source);
            string outFolder = Path.Combine(_folder, "out");
            string result = PlayDesigner.Utilities.DotNetZip.ExtractFiles(_folder + Path.DirectorySeparatorChar, "Support.zip", outFolder);

            Assert.Equal("Success", result);
            // Searched in all subfolders so the entry's path inside outFolder doesn't matter;
            // Single demands exactly one copy.
            string extracted = Directory.GetFiles(outFolder, "ColorData.xml", SearchOption.AllDirectories).Single();
            Assert.Equal("<ColorData Version=\"1.2.3.4\" />", File.ReadAllText(extracted));
            Assert.Equal(string.Empty, PlayDesigner.Utilities.DotNetZip.ExtractFiles(_folder + Path.DirectorySeparatorChar, "Missing.zip", outFolder));
        }
    }
}
