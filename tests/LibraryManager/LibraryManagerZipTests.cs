/*
 * Each test gets its own temporary folder, made by the constructor and deleted with its contents
 * by Dispose, as xUnit builds a new instance per test. One test zips a family folder and unpacks
 * it again; the other expects an archive with a parent-relative entry to be refused whole.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using LibraryManager.Utilities;
using PlayDesigner.Data_Structures;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The family zips of Create Family Zip (DotNetZip.CompressFolder) and the archives that
    /// Download And Extract Library and Install DWG Library unpack (DotNetZip.UnZipFile). Install
    /// New / Updated unpack their packages with DotNetZip.ExtractFiles, which is not run here.
    /// </summary>
    public class LibraryManagerZipTests : IDisposable
    {
        /// <summary>
        /// The trailing separator lets the paths below be joined by plain concatenation; the GUID
        /// keeps parallel runs apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LibraryManagerZipTests_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public LibraryManagerZipTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FamilyFolderZipsAndExtractsWhole()
        {
            string family = _folder + "Slides" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(family + "A1050R00");
            File.WriteAllText(family + "A1050R00" + Path.DirectorySeparatorChar + "A1050R00.xaml", "<Canvas />");
            File.WriteAllText(family + "A1050R00" + Path.DirectorySeparatorChar + "A1050R00.jpg", "jpg");

            DotNetZip zip = new DotNetZip();
            Assert.True(zip.CompressFolder(UserEnum.Developer, family, _folder, "Slides.zip"));
            // Folder entries end in "/" and are dropped; ordinal sorting fixes the order as .jpg
            // before .xaml, whatever order the archive holds them in.
            Assert.Equal(new[] { "A1050R00/A1050R00.jpg", "A1050R00/A1050R00.xaml" },
                         zip.GetFilenamesFromZip(UserEnum.Developer, _folder, "Slides.zip").Where(n => !n.EndsWith("/")).OrderBy(n => n, StringComparer.Ordinal));

            string target = _folder + "LIBRARY" + Path.DirectorySeparatorChar + "Slides" + Path.DirectorySeparatorChar;
            // The target is not created first, so UnZipFile must make it and its A1050R00
            // subfolder for the read below to pass.
            DotNetZip.UnZipFile(_folder + "Slides.zip", target);
            Assert.Equal("<Canvas />", File.ReadAllText(target + "A1050R00" + Path.DirectorySeparatorChar + "A1050R00.xaml"));
        }

        [Fact]
        public void ArchiveWithEntryOutsideTheTargetIsRefusedBeforeWriting()
        {
            using (ZipFile bad = new ZipFile())
            {
                bad.AddEntry("inside.txt", "in");
                // From target this entry resolves to _folder itself, which is where the next
                // assertion looks.
                bad.AddEntry("../outside.txt", "out");
                bad.Save(_folder + "bad.zip");
            }

            string target = _folder + "target" + Path.DirectorySeparatorChar;
            Assert.Throws<IOException>(() => DotNetZip.UnZipFile(_folder + "bad.zip", target));
            Assert.False(File.Exists(_folder + "outside.txt"));
            // inside.txt is added first yet is absent too, so the archive is refused before any
            // entry is written.
            Assert.False(File.Exists(target + "inside.txt"));
        }
    }
}
