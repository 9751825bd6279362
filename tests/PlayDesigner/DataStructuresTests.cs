/*
 * xUnit tests for the designer's data classes, several of which are process-wide singletons or
 * static tables. PostInformation is checked by saving it to an XElement and loading that into a
 * fresh object, including under a decimal-comma culture and with a bad value partway through. The
 * other tests cover the install address that copies the delivery address, repeated pricing lists,
 * layer checks, a fresh export log that filters debug lines, and loading one component family from
 * swapped-in XML. Tests that touch shared instances put them back in finally blocks so later tests
 * start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A post location is written to and read back from the .kcd as a PostInformation element.
    /// </summary>
    public class PlayDesignerData_StructuresPostInformationTests
    {
        [Fact]
        public void Save_ThenLoad_GivesThePostBack()
        {
            // Every saved field gets a distinct non-default value, so any field that Save drops or
            // Load skips makes its assert fail.
            PostInformation post = new PostInformation
            {
                Filename = "Post-R5-96",
                Position = new Point(12, 48),
                PostID = Guid.NewGuid(),
                HeightOffset = 6,
                PostOverrideColor = "Blue",
                ActiveMount = ActiveMountEnum.InGround
            };

            PostInformation loaded = new PostInformation();
            // Save's XElement goes straight into Load on a new object, with no file in between.
            loaded.Load(post.Save());

            Assert.Equal("Post-R5-96", loaded.Filename);
            Assert.Equal(new Point(12, 48), loaded.Position);
            Assert.Equal(post.PostID, loaded.PostID);
            Assert.Equal(6, loaded.HeightOffset);
            Assert.Equal("Blue", loaded.PostOverrideColor);
            Assert.Equal(ActiveMountEnum.InGround, loaded.ActiveMount);
            Assert.True(loaded.HasPost);
        }

        [Fact]
        public void Load_StopsAtTheFirstBadValue()
        {
            // The old ID is kept so the test can show that PostID was never read.
            Guid oldID = Guid.NewGuid();
            PostInformation post = new PostInformation { Filename = "Old", PostID = oldID };
            // Element order matters here: Filename comes before the bad Position and PostID after
            // it, so Filename changes and PostID keeps its old value.
            XElement element = new XElement("PostInformation",
                new XElement("Filename", "New"),
                new XElement("Position", "not a point"),
                new XElement("PostID", Guid.NewGuid()));

            // The test passes only if Load returns normally on the unparsable Position.
            post.Load(element);

            Assert.Equal("New", post.Filename);
            Assert.Equal(oldID, post.PostID);
        }

        [Fact]
        public void Save_ThenLoad_UnderADecimalCommaCulture_GivesThePostBack()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, and the fractional values 12.5 and
            // 48.25 must come back unchanged.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                PostInformation post = new PostInformation { Position = new Point(12.5, 48.25), HeightOffset = 6 };

                PostInformation loaded = new PostInformation();
                loaded.Load(post.Save());

                Assert.Equal(new Point(12.5, 48.25), loaded.Position);
                Assert.Equal(6, loaded.HeightOffset);
            }
            finally
            {
                // The caller's culture is put back even when an assert fails, so later tests on
                // this thread keep their own formatting.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }

    /// <summary>
    /// The install address the Installation Address window's "Same as Shipping" box fills.
    /// </summary>
    public class PlayDesignerData_StructuresProjectPropertiesTests
    {
        [Fact]
        public void InstallSameAsShipping_CopiesTheDeliveryAddressIntoTheInstallAddress()
        {
            // The properties object is a single shared instance, so ClearProperties runs in
            // finally to leave it empty for other tests.
            ProjectProperties p = ProjectProperties.Instance;
            try
            {
                p.DeliveryLocationName = "North Park";
                p.DeliveryStreetAddress = "12 Elm St";
                p.DeliveryCity = "Dayton";
                p.DeliveryState = "OH";
                p.DeliveryZip = "45402";
                p.DeliveryCountry = "USA";
                p.DeliveryContact = "J. Smith";
                p.DeliveryContactPhone = "937-555-0100";

                // Setting the flag to true fills all eight install fields, the contact and phone
                // included, from the delivery values set above.
                p.InstallSameAsShipping = true;

                Assert.Equal(new[] { "North Park", "12 Elm St", "Dayton", "OH", "45402", "USA", "J. Smith", "937-555-0100" },
                    new[] { p.InstallLocationName, p.InstallStreetAddress, p.InstallCity, p.InstallState, p.InstallZip, p.InstallCountry, p.InstallContact, p.InstallContactPhone });
            }
            finally
            {
                p.ClearProperties();
            }
        }

        [Fact]
        public void InstallSameAsShipping_Unchecked_KeepsTheInstallAddress()
        {
            ProjectProperties p = ProjectProperties.Instance;
            try
            {
                p.DeliveryCity = "Dayton";
                p.InstallCity = "Xenia";

                // Setting false must not overwrite an install value the user entered: InstallCity
                // stays "Xenia" even though DeliveryCity differs.
                p.InstallSameAsShipping = false;

                Assert.Equal("Xenia", p.InstallCity);
            }
            finally
            {
                p.ClearProperties();
            }
        }
    }

    /// <summary>
    /// The pricing table RefreshSQLPricing loads into the prices, discounts and lead times.
    /// </summary>
    public class PlayDesignerData_StructuresComponentPricingTests
    {
        [Fact]
        public void AddList_Again_ReplacesDiscountsAndLeadTimes()
        {
            // ComponentPricing is static, and both lists use the same part number, A1050.
            ComponentPricing.AddList(new List<PlayDesignerPricingExt> { new PlayDesignerPricingExt { Part_Number = "A1050", Price = 900, Discount = 0.1, LeadTime = "4 weeks" } });
            // The second list must replace the entry rather than throw on the repeated key: price
            // 900 becomes 950, the discount 0.1 becomes 0.2 and the lead time becomes "6 weeks".
            ComponentPricing.AddList(new List<PlayDesignerPricingExt> { new PlayDesignerPricingExt { Part_Number = "A1050", Price = 950, Discount = 0.2, LeadTime = "6 weeks" } });

            Assert.Equal(950, ComponentPricing.ComponentPrices["A1050"]);
            Assert.Equal(0.2, ComponentPricing.ComponentDiscounts["A1050"]);
            Assert.Equal("6 weeks", ComponentPricing.ComponentLeadTimes["A1050"].LeadTime);
        }
    }

    /// <summary>
    /// The layer manager's list of drawing layers and the current layer.
    /// </summary>
    public class PlayDesignerData_StructuresLayerManagerTests
    {
        [Fact]
        public void Layers_RejectRepeatsAndUnknownLayers()
        {
            LayerManager layers = LayerManager.Instance;
            layers.Initialize();
            layers.AddLayer(2);

            // Adding layer 2 twice and selecting layer 5, which was never added, both throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => layers.AddLayer(2));
            Assert.Throws<ArgumentException>(() => layers.SetCurrentLayer(5));

            // The text form of the current layer is its number as a string, so layer 2 gives "2".
            layers.SetCurrentLayer(2);
            Assert.Equal(2, layers.CurrentLayer);
            Assert.Equal("2", layers.CurrentLayerText);
        }
    }

    /// <summary>
    /// The log the site plan PDF export writes.
    /// </summary>
    public class PlayDesignerData_StructuresLogManagerTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder name from a GUID in "N" format (32 hex digits, no
        /// hyphens); Dispose deletes it with everything inside.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlayDesignerData_StructuresLogManagerTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void CreateLogManagerAsync_StartsAFreshLog_AndLeavesOutDebugWhenOff()
        {
            string logPath = Path.Combine(_folder, "export.log");
            Directory.CreateDirectory(_folder);
            // This earlier text must be gone afterwards, which proves that creating the log
            // replaces the file instead of appending to it.
            File.WriteAllText(logPath, "from an earlier run");

            // The async calls are blocked on with Result and Wait, so the file is complete before
            // it is read.
            LogManager log = LogManager.CreateLogManagerAsync(logPath).Result;
            // Debug logging is switched off after the log is created, and the filter still
            // applies: the Info line is written and the Debug line is dropped.
            log.IsDebugEnabled = false;
            log.LogAsync("page 1 written", LogLevel.Info).Wait();
            log.LogAsync("bounds 0,0", LogLevel.Debug).Wait();

            string text = File.ReadAllText(logPath);
            Assert.DoesNotContain("from an earlier run", text);
            Assert.StartsWith("=== Log Start ===", text);
            Assert.Contains("[Info] page 1 written", text);
            Assert.DoesNotContain("bounds 0,0", text);
        }
    }

    /// <summary>
    /// A family loaded on demand (LoadComponentFamily) brings in the components the preload would.
    /// </summary>
    public class PlayDesignerData_StructuresComponentDataDictionaryTests
    {
        [Fact]
        public void ReadFamilyFromXML_LoadsAComponentWithNoObsoleteElement()
        {
            // The dictionary's XML source is swapped for a one-component document, and the saved
            // original is restored in finally.
            ComponentDataDictionary dictionary = ComponentDataDictionary.Instance;
            XDocument saved = dictionary.ComponentDataXML;
            dictionary.ComponentDataXML = XDocument.Parse(
                "<CADData><Components><Component Name=\"Bench\" FileName=\"Z2-Bench\" PartNumber=\"Z2-B\">" +
                "<Family>Z2-Benches</Family><Description>Bench</Description><TopViewText>Bench</TopViewText>" +
                "<ZoneStandard>Standard</ZoneStandard><MountingType>In_Ground</MountingType><SystemType>R5</SystemType>" +
                "<Revision>1</Revision><AgeAppropriate /></Component></Components></CADData>");
            try
            {
                // The family is chosen by the Family element's text, and the component is stored
                // under its FileName attribute, "Z2-Bench", not its Name or PartNumber.
                dictionary.ReadFamilyFromXML("Z2-Benches");
                Assert.True(dictionary.ContainsKey("Z2-Bench"));
            }
            finally
            {
                // Removing the added key undoes what ReadFamilyFromXML put into the shared
                // dictionary.
                dictionary.Remove("Z2-Bench");
                dictionary.ComponentDataXML = saved;
            }
        }
    }
}
