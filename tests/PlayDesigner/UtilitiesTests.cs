using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PlayDesigner.Utilities jobs that run without WPF: the support-file zips, opening an
    /// encrypted design file in memory, and the rules the windows read post heights, age ranges,
    /// row ranges and JPEG sizes with.
    /// </summary>
    public class PlayDesignerUtilitiesTests : IDisposable
    {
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
            string extracted = Directory.GetFiles(outFolder, "ColorData.xml", SearchOption.AllDirectories).Single();
            Assert.Equal("<ColorData Version=\"1.2.3.4\" />", File.ReadAllText(extracted));
            Assert.Equal(string.Empty, PlayDesigner.Utilities.DotNetZip.ExtractFiles(_folder + Path.DirectorySeparatorChar, "Missing.zip", outFolder));
        }

        [Fact]
        public void DecryptKCDToMemory_ReadsLinesEncryptedWithTheKey_AndGivesNullForAnotherKey()
        {
            string kcd = Path.Combine(_folder, "Design.kcd");
            string[] xml = { "<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<KCD>", "<DesignTab Header=\"S1\" />", "</KCD>" };
            File.WriteAllLines(kcd, xml.Select(l => PlayDesigner.Utilities.Security.Encrypt(l, "a key for tests")));

            XDocument doc = PlayDesigner.Utilities.AES.DecryptKCDToMemory(kcd, "a key for tests");

            Assert.Equal("S1", doc.Root.Element("DesignTab").Attribute("Header").Value);
            Assert.Null(PlayDesigner.Utilities.AES.DecryptKCDToMemory(kcd, "another key here"));
        }

        [Fact]
        public void PostHeight_AgeRange_AndRowRange_Rules()
        {
            Assert.Equal(48, PlayDesigner.Utilities.Utilities.GetPostHeightfromFilename("P-1-S-G-48-A", false));
            Assert.Equal(90, PlayDesigner.Utilities.Utilities.GetAbsPostHeightfromFile("P-1-S-G-48-A", "rv5"));
            Assert.Equal("5-12", PlayDesigner.Utilities.Utilities.ConvertAgeRange("age5_12"));
            Assert.Equal(string.Empty, PlayDesigner.Utilities.Utilities.ConvertAgeRange("Age3_4"));
            Assert.True(PlayDesigner.Utilities.Utilities.IsBetween(60, 41, 60));
            Assert.False(PlayDesigner.Utilities.Utilities.IsBetween(60.5, 41, 60));
        }

        [Fact]
        public void RequiredAdaCounts_FollowTheElevatedCount_AndTheRampException()
        {
            Assert.Equal(3, PlayDesigner.Utilities.Utilities.GetReqAccessibleEvents(5));
            Assert.Equal(0, PlayDesigner.Utilities.Utilities.GetReqRampAccessibleEvents(19));
            Assert.Equal(5, PlayDesigner.Utilities.Utilities.GetReqRampAccessibleEvents(20));
            Assert.Equal(2, PlayDesigner.Utilities.Utilities.GetReqGroundEvents(7, 3, 3));
            Assert.Equal(0, PlayDesigner.Utilities.Utilities.GetReqGroundEvents(7, 4, 3));
            Assert.Equal(4, PlayDesigner.Utilities.Utilities.GetReqGroundTypes(20, 0, 0));
        }

        [Fact]
        public void GetJpegDimension_ReadsTheFrameHeader()
        {
            string jpeg = Path.Combine(_folder, "View.jpg");
            File.WriteAllBytes(jpeg, new byte[]
            {
                0xFF, 0xD8,                                     // start of image
                0xFF, 0xE0, 0x00, 0x04, 0x00, 0x00,             // APP0 with 2 bytes of data
                0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x01, 0xE0, 0x02, 0x80, 0x01, 0x01, 0x11, 0x00, // SOF0 480 x 640
                0xFF, 0xD9
            });

            PlayDesigner.Utilities.Utilities.GetJpegDimension(jpeg, out int width, out int height);

            Assert.Equal(640, width);
            Assert.Equal(480, height);
        }
    }
}
