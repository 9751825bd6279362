using System.Linq;
using PlayDesigner.Data_Structures;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The component selection window offers, for a deck height the automation asked for, the
    /// components of the family whose preferred design height for the design's age range is that
    /// height (an Age5_12 design falls back to the Age2_5 height).
    /// </summary>
    public class CompsByFamilyHeightSystemTests
    {
        private static ComponentData Climber(string fileName, string systemType, string obsolete, string ageRange, int prefHeight)
        {
            ComponentData data = new ComponentData
            {
                FileName = fileName,
                Family = "Climbers",
                SystemType = systemType,
                Obsolete = obsolete
            };
            data.AgeSettings.PrefDesignHeight.Add(ageRange, prefHeight);
            return data;
        }

        [Fact]
        public void KeepsTheFamilysComponentsPreferredAtTheHeightForTheSystem()
        {
            ComponentDataDictionary dictionary = ComponentDataDictionary.Instance;
            ComponentData[] climbers =
            {
                Climber("Z1-Climber48", "R5", "No", "Age5_12", 48),
                Climber("Z1-Climber48Toddler", "R5", "No", "Age2_5", 48),
                Climber("Z1-ClimberAll48", "ALL", "No", "Age5_12", 48),
                Climber("Z1-Climber60", "R5", "No", "Age5_12", 60),
                Climber("Z1-ClimberR35", "R35", "No", "Age5_12", 48),
                Climber("Z1-ClimberObsolete", "R5", "Yes", "Age5_12", 48)
            };
            foreach (ComponentData c in climbers)
                dictionary[c.FileName] = c;
            try
            {
                var found = dictionary.GetCompsByFamilyHeightSystem(new[] { "CLIMBERS" }.ToList(), 48, "R5", "Age5_12")
                    .Select(c => c.FileName).Where(f => f.StartsWith("Z1-")).OrderBy(f => f).ToList();
                Assert.Equal(new[] { "Z1-Climber48", "Z1-Climber48Toddler", "Z1-ClimberAll48" }, found);

                // The Age2_5 fallback is for Age5_12 designs only.
                var foundAge2_12 = dictionary.GetCompsByFamilyHeightSystem(new[] { "CLIMBERS" }.ToList(), 48, "R5", "Age2_12")
                    .Where(c => c.FileName.StartsWith("Z1-")).ToList();
                Assert.Empty(foundAge2_12);
            }
            finally
            {
                foreach (ComponentData c in climbers)
                    dictionary.Remove(c.FileName);
            }
        }
    }
}
