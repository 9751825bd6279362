/*
 * Builds ColorScheme and ColorPairList objects in memory, with no files, and checks two things:
 * how a scheme recolours and looks up parts by prefix, and how a pair list narrows face colours
 * and finds core materials by face prefix.
 */
using PlayDesignerData.COLOR;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scheme and colour pair rules PlayDesigner colours parts by, over the data ColorManager
    /// reads.
    /// </summary>
    public class ColorDataSchemeRulesTests
    {
        [Fact]
        public void UpdateScheme_SetsEveryMatchingPrefix_AndAddsAMissingOne()
        {
            ColorScheme scheme = new ColorScheme() { Name = "Standard" };
            scheme.Add(new ColorSetting() { Name = "Posts", Prefix = "Posts_", ColorName = "Brown" });
            // Both settings share the prefix "Posts_", so the first assertion expects one
            // UpdateScheme call to recolour every setting with that prefix, not only the first
            // match.
            scheme.Add(new ColorSetting() { Name = "Post Caps", Prefix = "Posts_", ColorName = "Brown" });

            scheme.UpdateScheme("Posts_", "Green");
            // No setting has "Roof_", so this call is expected to append a third setting. That is
            // why the colour list ends "Green", "Green", "Red".
            scheme.UpdateScheme("Roof_", "Red");

            Assert.Equal(new[] { "Green", "Green", "Red" }, scheme.ConvertAll(cs => cs.ColorName));
            Assert.Equal("Red", scheme.GetColorFromPrefix("Roof_"));
            // A prefix that is in no setting is expected to give an empty string, not null.
            Assert.Equal(string.Empty, scheme.GetColorFromPrefix("Deck_"));
        }

        [Fact]
        public void ColorPairs_LimitFaceColoursToThePairsOfTheirFacePrefix()
        {
            ColorPairList pairs = new ColorPairList();
            ColorPairSetting panels = new ColorPairSetting() { Name = "Panels", FacePrefix = "PanelF_", CoreMaterial = "HDPECore" };
            panels.FaceCoreList.Add(new PairColors() { Face = "Blue", Core = "White" });
            pairs.Add(panels);

            Assert.True(pairs.HasColorPairFacePrefix("PanelF_"));
            Assert.False(pairs.HasColorPairFacePrefix("Posts_"));
            // Only face colours listed in a pair under "PanelF_" pass this filter: "Blue" is
            // listed there and "Red" is not.
            Assert.True(pairs.FilteredFaceColorList("PanelF_", "Blue"));
            Assert.False(pairs.FilteredFaceColorList("PanelF_", "Red"));
            Assert.Equal("HDPECore", pairs.LookupCoreMaterialFromFacePrefix("PanelF_"));
            // A face prefix with no pair gives an empty core material, the same as an unknown
            // prefix in a scheme.
            Assert.Equal(string.Empty, pairs.LookupCoreMaterialFromFacePrefix("Posts_"));
        }
    }
}
