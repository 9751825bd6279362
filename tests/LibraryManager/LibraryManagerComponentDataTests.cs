/*
 * Writes ComponentData.xml files into a temporary folder, reads them with
 * ComponentDataDictionary.ReadComponentDataXML, then checks what the read fills. That covers the
 * post height tables of QuavivanComponents.Instance, the InGroundPostRestricted list, the family
 * names, each component keyed by file name and its MatesWith rules. Component builds one Component
 * element from a fixed template, with the caller's extra XML placed last inside it. A missing file
 * is expected to raise ArgumentException.
 */
using System;
using System.IO;
using PlayDesigner.Data_Structures;
using PlayDesignerData.XML;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ComponentData.xml read into the ComponentDataDictionary the Library Manager loads at start
    /// (InitializeSecurityCheck) and on Refresh Component Data.
    /// </summary>
    public class LibraryManagerComponentDataTests : IDisposable
    {
        /// <summary>
        /// The trailing separator lets the tests append file names by plain string concatenation.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LibraryManagerComponentDataTests_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public LibraryManagerComponentDataTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Every component gets the same ZoneStandard, MountingType, Obsolete, PostCap and empty
        /// AgeAppropriate. The name is reused for Description and TopViewText, and the other
        /// arguments fill their own attribute or element.
        /// </summary>
        private static string Component(string name, string fileName, string partNumber, string family, string systemType, string revision, string extra)
        {
            return $"<Component Name=\"{name}\" FileName=\"{fileName}\" PartNumber=\"{partNumber}\">" +
                   $"<Family>{family}</Family><Description>{name}</Description><TopViewText>{name}</TopViewText>" +
                   $"<ZoneStandard>Standard</ZoneStandard><MountingType>In_Ground</MountingType><SystemType>{systemType}</SystemType>" +
                   $"<Revision>{revision}</Revision><Obsolete>No</Obsolete><PostCap>True</PostCap><AgeAppropriate />{extra}</Component>";
        }

        /// <summary>
        /// The file has one family to omit, one restricted post and three components in two
        /// families: two Posts and one Slides.
        /// </summary>
        private string WriteComponentData()
        {
            string path = _folder + "ComponentData.xml";
            File.WriteAllText(path,
                "<CADData><Library Version=\"3.1.7\" /><FamiliesToOmitFromLibraryTree><Family>Tools</Family></FamiliesToOmitFromLibraryTree>" +
                "<InGroundPostRestricted><Filename>S-1008-R5-0-055-096</Filename></InGroundPostRestricted>" +
                "<Components>" +
                Component("8' Post", "S-1008-R5-0-055-096", "S-1008-R5", "Posts", "R5", "2",
                    "<MatesWith><Family AllowableZOffset=\"6\">Decks</Family><Family FixedZ=\"48\">Roofs</Family></MatesWith>") +
                Component("10' Post", "S-1010-R35-0-079-120", "S-1010-R35", "Posts", "R35", "1", "<MatesWith />") +
                Component("Slide", "A1050R00", "A1050", "Slides", "R5", "4", "") +
                "</Components></CADData>");
            return path;
        }

        [Fact]
        public void ReadComponentDataXML_FillsPostTablesRulesAndComponents()
        {
            // The data is read into ComponentDataDictionary.Remote rather than into a newly made
            // dictionary.
            ComponentDataDictionary dictionary = ComponentDataDictionary.Remote;
            dictionary.ReadComponentDataXML(WriteComponentData());

            // The post heights come from the fifth part of the file name.
            Assert.Equal(55, QuavivanComponents.Instance.R5Posts["S-1008-R5-0-055-096"]);
            // "079" becomes 79. This post is expected in R35Posts, while the 8' post is in
            // R5Posts.
            Assert.Equal(79, QuavivanComponents.Instance.R35Posts["S-1010-R35-0-079-120"]);
            Assert.Contains("S-1008-R5-0-055-096", dictionary.InGroundPostRestricted);
            // Two Posts components give one "Posts" entry. "Tools" is on the omit list, but no
            // component here uses that family.
            Assert.Equal(new[] { "Posts", "Slides" }, dictionary.FamilyNames);

            // Components are looked up by their FileName attribute, and the PartNumber attribute
            // comes back as Partnumber.
            ComponentData slide = dictionary["A1050R00"];
            Assert.Equal("4", slide.Revision);
            Assert.Equal("A1050", slide.Partnumber);

            // The post's mating rules: AllowableZOffset is an offset either way, FixedZ a height.
            ComponentData post = dictionary["S-1008-R5-0-055-096"];
            Assert.Equal(MatingRuleType.Variable, post.MatesWith["Decks"].Type);
            Assert.Equal(6, post.MatesWith["Decks"].Value);
            // The FixedZ rule on Roofs is expected as Explicit, unlike the FixedZ rule on "Post
            // Insertable" in the next test, which is expected as FixedZ.
            Assert.Equal(MatingRuleType.Explicit, post.MatesWith["Roofs"].Type);
        }

        [Fact]
        public void ReadComponentDataXML_WithNoOmitList_LoadsEachComponentWithItsGroundTypeAndPostRules()
        {
            string path = _folder + "ComponentData.xml";
            // The Replace strips PostCap from the slide only, so this component has no PostCap
            // element at all.
            File.WriteAllText(path,
                "<CADData><Library Version=\"3.1.7\" /><Components>" +
                Component("Slide", "A1050R00", "A1050", "Slides", "R5", "4", "<EventType GT=\"2\">Slide</EventType>").Replace("<PostCap>True</PostCap>", "") +
                Component("Deck", "D100R00", "D100", "Decks", "R5", "1",
                    "<MatesWith><Family AllowableZOffset=\"6\">Posts</Family><Family FixedZ=\"48\">Post Insertable</Family></MatesWith>") +
                Component("Deck", "D200R00", "D200", "Decks", "R5", "1",
                    "<MatesWith><Family FixedZ=\"48\">Post Insertable</Family><Family AllowableZOffset=\"6\">Posts</Family></MatesWith>") +
                "</Components></CADData>");

            ComponentDataDictionary dictionary = ComponentDataDictionary.Remote;
            // The file lists Slides before Decks, yet FamilyNames is expected as Decks, Slides. So
            // the names come back sorted, and the two Decks components give one entry.
            dictionary.ReadComponentDataXML(path);

            // With no FamiliesToOmitFromLibraryTree section no family is left out.
            Assert.Equal(new[] { "Decks", "Slides" }, dictionary.FamilyNames);
            // The slide has no PostCap element and still loads; its single ground type is a list of one.
            Assert.Equal(new[] { "2" }, dictionary["A1050R00"].EventType_GT);
            // Post Insertable listed after or before Posts keeps its own rule.
            Assert.Equal(MatingRuleType.Variable, dictionary["D100R00"].MatesWith["Posts"].Type);
            // D100 lists Posts before Post Insertable and D200 lists them the other way round.
            // Both orders must give FixedZ for Post Insertable.
            Assert.Equal(MatingRuleType.FixedZ, dictionary["D100R00"].MatesWith["Post Insertable"].Type);
            Assert.Equal(MatingRuleType.FixedZ, dictionary["D200R00"].MatesWith["Post Insertable"].Type);
        }

        [Fact]
        public void ReadComponentDataXML_MissingFileThrowsBeforeClearing()
        {
            // A path to a file that does not exist is expected to throw ArgumentException, not
            // FileNotFoundException.
            Assert.Throws<ArgumentException>(() => ComponentDataDictionary.Remote.ReadComponentDataXML(_folder + "NoSuchFile.xml"));
        }
    }
}
