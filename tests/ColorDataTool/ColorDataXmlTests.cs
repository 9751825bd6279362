/*
 * Writes small ColorData XML documents to a temporary folder, loads their root elements and passes
 * them to ColorableItem.ReadList, ColorScheme.ReadSchemes and ColorPairSetting.ReadList. The
 * prefix list from ReadPrefixes is read first and handed to ReadSchemes. Each scheme setting is
 * expected to take its material, group and prefix by matching its name against that list. Each
 * test gets its own folder, made in the constructor and removed with its contents in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using PlayDesignerData.COLOR;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ColorData.xml and CustomColorSchemes.xml in the layout ColorDataTool copies and writes,
    /// read the way ColorManager.ReadListFromXML / ReadCustomListFromXML read them.
    /// </summary>
    public class ColorDataXmlTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the folder unique. xUnit builds a new instance for each
        /// test, so tests never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ColorDataXmlTests_" + Guid.NewGuid().ToString("N"));

        public ColorDataXmlTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The text goes through a real file, so the readers get a root element parsed by
        /// XDocument.Load, just as for a file on disk.
        /// </summary>
        private XElement Load(string name, string text)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, text);
            return XDocument.Load(path).Root;
        }

        // The MaterialPrefixes section as "Copy XML" on the prefixes tab writes it: a notes
        // comment holding an example Prefix element, then group header comments.
        private const string Prefixes =
            "\t<!--\n\t<Prefix Name=\"Posts\" Material=\"Powdercoat\" Group=\"Powdercoat1\" DefaultColor=\"Brown\">Posts_</Prefix>\n\t-->\n" +
            "<MaterialPrefixes>\n" +
            "\n\t<!-- ////// Powdercoat1 ////// -->\n\n" +
            "\t<Prefix Name=\"Posts\" Material=\"Powdercoat\" Group=\"Powdercoat1\" DefaultColor=\"Brown\">Posts_</Prefix>\n" +
            "\t<Prefix Name=\"Slide Bed\" Material=\"LDPE\" Group=\"LDPEColor1\" DefaultColor=\"Blue\">SlideBed_</Prefix>\n" +
            "</MaterialPrefixes>";

        /// <summary>
        /// The same two prefixes, Posts and Slide Bed, also serve as the known setting names for
        /// the scheme tests below.
        /// </summary>
        private List<ColorableItem> ReadPrefixes()
        {
            List<ColorableItem> items = new List<ColorableItem>();
            ColorableItem.ReadList(Load("ColorData.xml", "<ColorData>" + Prefixes + "</ColorData>"), items);
            return items;
        }

        [Fact]
        public void MaterialPrefixes_ReadsEachPrefixButNotTheNotesExample()
        {
            List<ColorableItem> items = ReadPrefixes();

            // Two items, not three: the example Prefix sits inside an XML comment, so it is not an
            // element and the reader never sees it.
            Assert.Equal(2, items.Count);
            Assert.Equal("Slide Bed", items[1].Name);
            Assert.Equal("LDPE", items[1].Material);
            Assert.Equal("LDPEColor1", items[1].Group);
            Assert.Equal("Blue", items[1].DefaultColor);
            Assert.Equal("SlideBed_", items[1].Prefix);
            // Each item read is expected to get its own ID.
            Assert.NotEqual(items[0].ID, items[1].ID);
        }

        [Fact]
        public void CustomColorSchemes_AsWritten_ReadBackWithMaterialsFromThePrefixes()
        {
            // The document btnCreateCustomColorSchemes_Click writes.
            string custom = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ColorData>\n\t<!-- Custom Color Schemes Count: 2 -->\n\t<ColorSchemes>\n" +
                "\t<Scheme Name=\"Park Blue\" Default=\"False\">\n\t\t<ColorSetting Name=\"Posts\" Color=\"Blue\" />\n\t\t<ColorSetting Name=\"Slide Bed\" Color=\"Yellow\" />\n\t</Scheme>\n\n" +
                "\t<Scheme Name=\"School\" Default=\"True\">\n\t\t<ColorSetting Name=\"Posts\" Color=\"Green\" />\n\t</Scheme>\n\n" +
                "\t</ColorSchemes>\n</ColorData>";
            Dictionary<string, ColorScheme> schemes = new Dictionary<string, ColorScheme>();

            // The custom document gives only Name and Color for each setting, so Material, Group
            // and Prefix must come from the prefix list passed here.
            ColorScheme.ReadSchemes(Load("CustomColorSchemes.xml", custom), ReadPrefixes(), schemes);

            // Both schemes are expected, compared in the order they appear in the document.
            Assert.Equal(new[] { "Park Blue", "School" }, schemes.Keys);
            Assert.Equal("True", schemes["School"].Default);
            // Index 1 is the second setting of "Park Blue", "Slide Bed". It matches the second
            // prefix, so it takes LDPE, LDPEColor1 and SlideBed_.
            ColorSetting slide = schemes["Park Blue"][1];
            Assert.Equal("Slide Bed", slide.Name);
            Assert.Equal("Yellow", slide.ColorName);
            Assert.Equal("LDPE", slide.Material);
            Assert.Equal("LDPEColor1", slide.Group);
            Assert.Equal("SlideBed_", slide.Prefix);
        }

        [Fact]
        public void ColorSchemes_UnknownSettingAndRepeatedSchemeAreLeftOut()
        {
            // "Roof" matches no prefix read by ReadPrefixes, and the second "Standard" repeats a
            // scheme name already read.
            string data = "<ColorData><ColorSchemes>" +
                "<Scheme Name=\"Standard\" Default=\"True\"><ColorSetting Name=\"Posts\" Color=\"Brown\" /><ColorSetting Name=\"Roof\" Color=\"Red\" /></Scheme>" +
                "<Scheme Name=\"Standard\" Default=\"False\"><ColorSetting Name=\"Posts\" Color=\"Green\" /></Scheme>" +
                "</ColorSchemes></ColorData>";
            Dictionary<string, ColorScheme> schemes = new Dictionary<string, ColorScheme>();

            ColorScheme.ReadSchemes(Load("Schemes.xml", data), ReadPrefixes(), schemes);

            // One scheme with one setting is expected. The unknown "Roof" setting is left out and
            // the repeated scheme is skipped, so the first scheme's "Brown" and "True" remain
            // instead of "Green" and "False".
            ColorScheme standard = Assert.Single(schemes.Values);
            ColorSetting posts = Assert.Single(standard);
            Assert.Equal("Brown", posts.ColorName);
            Assert.Equal("True", standard.Default);
        }

        [Fact]
        public void ColorPairs_AsCopied_ReadWithTheirFaceCoreList()
        {
            // The section BtnSavColorPairs_Click copies.
            string pairs = "<ColorData><!-- ColorPairs Count: 1 -->\n<ColorPairs>\n" +
                "\t<Pair Name=\"HDPE Panels\"\n\t\tFaceName=\"Panel Face\" FaceMaterial=\"HDPEFace\" FacePrefix=\"PanelF_\"\n\t\tCoreName=\"Panel Core\" CoreMaterial=\"HDPECore\" CorePrefix=\"PanelC_\">\n" +
                "\t\t\t<ColorPair Face=\"Blue\" Core=\"White\"/>\n\t\t\t<ColorPair Face=\"Green\" Core=\"Black\"/>\n\t</Pair>\n\n</ColorPairs></ColorData>";
            List<ColorPairSetting> list = new List<ColorPairSetting>();

            ColorPairSetting.ReadList(Load("Pairs.xml", pairs), list);

            ColorPairSetting pair = Assert.Single(list);
            Assert.Equal("HDPECore", pair.CoreMaterial);
            Assert.Equal("PanelF_", pair.FacePrefix);
            // Both ColorPair children are expected in FaceCoreList in document order, so index 1
            // is Green with Black.
            Assert.Equal(2, pair.FaceCoreList.Count);
            Assert.Equal("Green", pair.FaceCoreList[1].Face);
            Assert.Equal("Black", pair.FaceCoreList[1].Core);
        }
    }
}
