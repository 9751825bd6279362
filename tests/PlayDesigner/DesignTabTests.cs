/*
 * The tests call the QuavivanComponents and FillerManager singletons directly. The filler tests
 * load two filler groups into the shared FillerGroupsDictionary and clear it in finally, since
 * loading again into a still-filled dictionary would fail on Dictionary.Add's duplicate key; the
 * post test needs no groups.
 */
using System.Collections.Generic;
using PlayDesigner.Data_Structures;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The post and filler rules the design tab places parts by: the post a cut post is swapped
    /// for (DesignTabFunctions.PostHeightMarkers), the filler put between two decks of different heights
    /// (PanelControl2D.FillersAndSelection) and the fillers offered by the switch-filler list (UpdateSwitchFiller).
    /// </summary>
    public class DesignTabPostAndFillerTests
    {
        private static FillerType Filler(string group, string fileName, int height, bool longFiller, string systemType)
        {
            return new FillerType { GroupName = group, FileName = fileName, Height = height, Long = longFiller, SystemType = systemType };
        }

        /// <summary>
        /// The filler groups as FillerManager.ReadListFromXML keys them: by group name, then file name.
        /// </summary>
        private static void LoadFillerGroups()
        {
            // Group "12" holds a short R5, a short R35 and a long Any filler, enough to tell
            // system, length and Any matches apart; group "6" holds one R5 filler.
            Dictionary<string, FillerType> twelve = new Dictionary<string, FillerType>();
            foreach (FillerType f in new[] { Filler("12", "F12-R5", 12, false, "R5"), Filler("12", "F12-R35", 12, false, "R35"), Filler("12", "F12-ANY-L", 12, true, "Any") })
                twelve.Add(f.FileName, f);
            FillerManager.Instance.FillerGroupsDictionary.Add("12", twelve);
            FillerManager.Instance.FillerGroupsDictionary.Add("6", new Dictionary<string, FillerType> { { "F6-R5", Filler("6", "F6-R5", 6, false, "R5") } });
        }

        [Fact]
        public void CutPost_IsNamedForTheSystemHeightAndMount()
        {
            QuavivanComponents components = QuavivanComponents.Instance;

            Assert.Equal("S-1008-R5-0-055-096", components.GetPostFileName("R5", 8, "In_Ground"));
            // RH3 yields an R35 post, and the upper-case mount text is matched just like
            // In_Ground.
            Assert.Equal("S-1010-R35-0-079-120", components.GetPostFileName("RH3", 10, "IN_GROUND"));
            Assert.Equal("S-10096-RV5-0-054-096", components.GetPostFileName("RV5", 8, "In_Ground"));
            Assert.Equal("S-1005-R5-0-055-060-SM", components.GetPostFileName("R5", 8, "Surface_Mount"));
            // A mount other than in-ground or surface mount gives an empty name rather than
            // throwing.
            Assert.Equal(string.Empty, components.GetPostFileName("R5", 8, "Footing"));
        }

        [Fact]
        public void FillerBetweenDecks_MatchesTheSystem_OrAnAnyFillerOfThatHeightAndLength()
        {
            LoadFillerGroups();
            try
            {
                QuavivanComponents components = QuavivanComponents.Instance;

                // RH5 is served by the R5 filler; RV5 has no filler of its own, so only the long
                // Any filler fits, and a short request finds nothing.
                Assert.Equal("F12-R5", components.GetFillerFileName("RH5", 12, false));
                Assert.Equal("F12-ANY-L", components.GetFillerFileName("RV5", 12, true));
                Assert.Equal(string.Empty, components.GetFillerFileName("RV5", 12, false));
                // No group of height 18 exists, so the name is empty, and an unknown file name
                // gives height 0.
                Assert.Equal(string.Empty, components.GetFillerFileName("R5", 18, false));
                Assert.Equal(12, components.GetFillerHeight("F12-R35"));
                Assert.Equal(0, components.GetFillerHeight("F18-R5"));
            }
            finally
            {
                FillerManager.Instance.FillerGroupsDictionary.Clear();
            }
        }

        [Fact]
        public void SwitchFiller_OffersTheGroupsFillersForTheSystem_AndSixInchFillersAreTheSixGroup()
        {
            LoadFillerGroups();
            try
            {
                // The swap list for F12-R5 on R5 leaves out the component itself and the other
                // system's filler but keeps the Any filler; an unknown file gives an empty list.
                List<string> swaps = FillerManager.Instance.GetSwapsForComponent("F12-R5", "R5");

                Assert.Contains("F12-ANY-L", swaps);
                Assert.DoesNotContain("F12-R35", swaps);
                Assert.DoesNotContain("F12-R5", swaps);
                Assert.Empty(FillerManager.Instance.GetSwapsForComponent("F18-R5", "R5"));
                Assert.Equal(new[] { "F6-R5" }, FillerManager.Instance.GetSwapGroupByHeight(6));
            }
            finally
            {
                FillerManager.Instance.FillerGroupsDictionary.Clear();
            }
        }
    }
}
