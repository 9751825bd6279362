/*
 * Keeps component records keyed by file name in one lazily created shared dictionary, filled from
 * two sources. The first is an XML file whose Component elements carry FileName, Family and
 * Version attributes. The second is a database query that joins active component rows with their
 * active families. The XML reader adds entries without checking for existing keys, so a repeated
 * file name throws. The database merge skips keys already present, so for a given file name
 * whichever source runs first wins. PopulateFamilyNames reads the filled dictionary and returns a
 * sorted list with one entry per family.
 */
using SQLAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Security.Policy;
using System.Windows.Controls;

namespace LibraryManager.DataStructures
{
    /// <summary>
    /// One component row, with all three values kept as the text that was read and the version not
    /// parsed.
    /// </summary>
    public class ComponentData
    {
        public string Filename { get; set; }
        public string Family { get; set; }
        public string Version { get; set; }

        public ComponentData() { }
    }

    public class ComponentDataDictionary
    {
        /// <summary>
        /// Keyed by file name, and both readers below take the key and the record's Filename from
        /// the same string, so the two match.
        /// </summary>
        public Dictionary<string, ComponentData> Dictionary { get; set; }

        #region Singleton Initialization

        private static ComponentDataDictionary instance;

        /// <summary>
        /// Private, so the Instance property is the way to get the dictionary.
        /// </summary>
        private ComponentDataDictionary()
        {
            Dictionary = new Dictionary<string, ComponentData>();
        }

        #endregion


        #region Public Methods

        public List<string> PopulateFamilyNames()
        {
            // Distinct compares family names case-sensitively, and Sort orders them by the current
            // culture. For example, families B, A, B give the list A, B.
            var families = Dictionary.Select(x => x.Value.Family);
            var uniqueFamilyList = families.Distinct().ToList();
            uniqueFamilyList.Sort();
            return uniqueFamilyList;
        }

        #endregion



        /// <summary>
        /// Read in each component from XML file
        /// </summary>
        /// <param name="xmlFilePath"></param>
        public void ReadComponentDataXML(string xmlFilePath)
        {
            // Load throws if the file is missing or is not well-formed XML, and nothing has been
            // added at that point.
            XDocument doc = XDocument.Load(xmlFilePath);

            // Element returns null when the root is not named CADData, and the Descendants call
            // below then throws a NullReferenceException.
            XElement libraryElement = doc.Element("CADData");

            // Descendants finds Component elements at any depth below CADData, not only its direct
            // children.
            foreach (XElement component in libraryElement.Descendants("Component"))
            {
                // If a Component has no FileName, Family or Version attribute, that attribute is
                // null and reading its Value throws.
                XAttribute fileNameAttr = component.Attribute("FileName");
                string filename = fileNameAttr.Value;
                string userType = LibraryManager.Utilities.Utilities.RetrieveUserType();


                XAttribute family = component.Attribute("Family");
                XAttribute version = component.Attribute("Version");

                // Add throws ArgumentException for a file name already present, whether it came
                // earlier in this file or from an earlier load, and rows added before it stay in
                // the dictionary.
                Dictionary.Add(filename,
                    new ComponentData
                    {
                        Filename = filename,
                        Family = family.Value,
                        Version = version.Value
                    }
                );
            }
        }

        public void UpdateComponentData()
        {
            // Each result row is read by position below: column 0 is the file name, 1 the family
            // and 2 the version.
            SQLResults results = SQL.GetData("ComponentsData",
                "SELECT ComponentsData.*, ComponentsFamily.Family FROM ComponentsFamily, ComponentsData " +
                "WHERE ComponentsFamily.Active = TRUE AND ComponentsData.Active = TRUE AND " +
                "ComponentsFamily.Filename = ComponentsData.Filename",
                new List<string> { "Filename", "Family", "Version" });

            // If the connection fails, the dictionary stays as it was and no error is shown.
            if (results.successfulConnection == false) return;

            foreach (string[] resultLine in results.connectionResults)
            {
                // Existing keys are skipped, so entries loaded from XML are not overwritten and
                // repeated rows add nothing.
                if (Dictionary.ContainsKey(resultLine[0])) continue;

                Dictionary.Add(resultLine[0],
                    new ComponentData
                    {
                        Filename = resultLine[0],
                        Family = resultLine[1],
                        Version = resultLine[2],
                    });
            }
        }

        // Singleton Instance
        public static ComponentDataDictionary Instance
        {
            get
            {
                // Created on the first read and returned on every read after that, so all callers
                // share one dictionary.
                if (instance != null) return instance;
                instance = new ComponentDataDictionary();
                return instance;
            }
        }
    }
}
