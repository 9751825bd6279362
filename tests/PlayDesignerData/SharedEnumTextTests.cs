using System;
using PlayDesignerData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The enums with several spellings for one state write the text their readers compare: the
    /// design files store DimUnits and ActiveMount with ToString().
    /// </summary>
    public class SharedEnumTextTests
    {
        [Fact]
        public void DimensionUnitsWriteTheTextsTheSitePlanReaderKnows()
        {
            // SitePlan/SitePlan3D read "English" or "Metric" back; anything else falls to English.
            Assert.Equal("Metric", DimUnitType.ME.ToString());
            Assert.Equal("Metric", DimUnitType.Meters.ToString());
            Assert.Equal("English", DimUnitType.Arch.ToString());
        }

        [Fact]
        public void MountTextsReadBackAndMatchTheMountingTypeTexts()
        {
            Assert.Equal("SURFACE_MOUNT", ActiveMountEnum.SM.ToString().ToUpper());
            Assert.Equal("IN_GROUND", ActiveMountEnum.HDG.ToString().ToUpper());
            // PostInformation reads the saved text back with Enum.Parse.
            Assert.Equal(ActiveMountEnum.SurfaceMount, (ActiveMountEnum)Enum.Parse(typeof(ActiveMountEnum), ActiveMountEnum.T_Mount.ToString()));
        }
    }
}
