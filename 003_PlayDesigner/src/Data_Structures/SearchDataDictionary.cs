/*
 * Builds a lookup of component records, keyed by file name, from the component XML document owned
 * by ComponentDataDictionary.Instance. PopulateDictionary checks that the given file exists and
 * calls ReadListFromXML, which loads the omit, category and theme lists, clears the dictionary and
 * adds components of omitted families. It then collects the remaining family names and adds every
 * component in those families through AddComponentData. AddComponentData turns one Component
 * element into a ComponentData and stores it under its FileName, with the first entry winning.
 * ReadListFromXML must run before AddComponentData or PopulateFamilyNames, because both read the
 * omit list that it sets.
 */
using PlayDesignerData;
using PlayDesignerData.XML;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Process-wide singleton that is itself the dictionary, keyed by each component's FileName
    /// attribute.
    /// </summary>
    public class SearchDataDictionary : Dictionary<string, ComponentData>
    {
        /// <summary>
        /// Created by the static initializer, so the constructor, and its read of
        /// ComponentDataDictionary.Instance, runs the first time this type is used.
        /// </summary>
        private static readonly SearchDataDictionary _Instance = new SearchDataDictionary();

        /// <summary>
        /// Overwritten by every ReadListFromXML call, so a value set from outside lasts only until
        /// the next load.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> ValidCategories
        {
            get { return _ValidCategories; }
            set { _ValidCategories = value; }
        }

        /// <summary>
        /// Filled from the document's ValidThemes list; nothing else in this class reads it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> ValidThemes
        {
            get { return _ValidThemes; }
            set { _ValidThemes = value; }
        }

        /// <summary>
        /// Holds the same XDocument reference as ComponentDataDictionary at construction time; this
        /// class never loads or reassigns it afterwards.
        /// </summary>
        private SearchDataDictionary()
        {
            ComponentDataXML = ComponentDataDictionary.Instance.ComponentDataXML;
        }

        public static SearchDataDictionary Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// The file name is only checked for existence; all component data comes from the XDocument
        /// taken in the constructor.
        /// </summary>
        public void PopulateDictionary(string fileName)
        {
            // Always false, so the console trace lines below never print.
            bool Debug = false;
            Clear();
            if (Debug) Console.WriteLine("-------------------------------------------------------");
            if (Debug) Console.WriteLine("Populating Component Data: Starting");

            //set filename
            _fileName = fileName;

            //does file exist?
            if (!File.Exists(_fileName))
            {
                // Thrown before any state other than the cleared dictionary and _fileName is
                // touched.
                throw new ArgumentException("Component Data file does not exist!");
            }

            //populate dictionary
            ReadListFromXML(fileName);

            // Clears the list object in place, so a list handed out earlier by PopulateFamilyNames
            // is emptied too.
            _familyNames.Clear();
            // Family names from all components, minus omitted families and any whose upper-cased
            // name contains THEME, sorted and deduplicated; e.g. families Slides, Decks, Theme
            // Panels with Decks omitted gives just Slides.
            _familyNames = ComponentDataXML.Root.Element("Components").Descendants("Component").OrderBy(comp => comp.Element("Family").Value)
                .Where(comp => !_omitFamilies.Contains(comp.Element("Family").Value) && !(comp.Element("Family").Value.ToString().ToUpper().Contains("THEME"))) //sort the elements so they're alphabetized
                .Select(comp => comp.Element("Family").Value).Distinct().ToList();

            int CompTotal = 0;
            foreach (string familyName in _familyNames)
            {
                // Each family re-queries the whole document, so a family's components are added in
                // document order within alphabetical family order.
                var comps = ComponentDataXML.Root.Element("Components").Descendants("Component").Where(comp => comp.Element("Family").Value == familyName);
                CompTotal += comps.Count();
                foreach (var comp in comps)
                {
                    // No try here, unlike ReadListFromXML, so one component missing a required
                    // element stops the whole population with an exception.
                    AddComponentData(comp);
                }
            }
            if (Debug) Console.WriteLine("Populating Component Data: Complete (" + CompTotal + ")");
            if (Debug) Console.WriteLine("-------------------------------------------------------");
        }

        /// <summary>
        /// Returns the component's Name when it reaches the add step, or an empty string if adding
        /// throws; a duplicate FileName is logged and skipped, yet Name is still returned.
        /// </summary>
        private string AddComponentData(XElement component)
        {
            ComponentData thisData = new ComponentData();
            // Name, FileName and PartNumber attributes and the Family element are read without
            // null checks, so a missing one throws NullReferenceException.
            thisData.Name = component.Attribute("Name").Value;
            thisData.FileName = component.Attribute("FileName").Value;
            thisData.Partnumber = component.Attribute("PartNumber").Value;
            thisData.Family = component.Element("Family").Value;
            try
            {
                // Category stays None unless the element exists and its text is in
                // _ValidCategories; if that list was never loaded, the catch also yields None.
                thisData.Category = "None";
                if (component.Element("Category") != null)
                {
                    string testValue = component.Element("Category").Value;
                    if (_ValidCategories.Contains(testValue)) thisData.Category = testValue;
                }
            }
            catch (Exception ex) { thisData.Category = "None"; }
            thisData.Description = component.Element("Description").Value;
            // GroundType is optional and becomes an empty string when absent.
            thisData.GroundType = (component.Elements("GroundType").Any()) ? component.Element("GroundType").Value : string.Empty;

            //age appropriate
            foreach (XElement ageGroup in component.Element("AgeAppropriate").Descendants())
            {
                // Each recognised Ages value records its Appropriate text and its three heights,
                // read with Convert.ToInt32, so non-numeric heights throw; an Ages value outside
                // these seven is ignored.
                if (ageGroup.Attribute("Ages").Value == "Age6_23")
                {
                    thisData.AgeSettings.AgeAppropriateFor["Age6_23"] = ageGroup.Attribute("Appropriate").Value;
                    thisData.AgeSettings.MinDesignHeight.Add("Age6_23", Convert.ToInt32(ageGroup.Attribute("MinDesignHeight").Value));
                    thisData.AgeSettings.MaxDesignHeight.Add("Age6_23", Convert.ToInt32(ageGroup.Attribute("MaxDesignHeight").Value));
                    thisData.AgeSettings.PrefDesignHeight.Add("Age6_23", Convert.ToInt32(ageGroup.Attribute("PrefDesignHeight").Value));
                }
                else if (ageGroup.Attribute("Ages").Value == "Age2_5")
                {
                    thisData.AgeSettings.AgeAppropriateFor["Age2_5"] = ageGroup.Attribute("Appropriate").Value;
                    thisData.AgeSettings.MinDesignHeight.Add("Age2_5", Convert.ToInt32(ageGroup.Attribute("MinDesignHeight").Value));
                    thisData.AgeSettings.MaxDesignHeight.Add("Age2_5", Convert.ToInt32(ageGroup.Attribute("MaxDesignHeight").Value));
                    thisData.AgeSettings.PrefDesignHeight.Add("Age2_5", Convert.ToInt32(ageGroup.Attribute("PrefDesignHeight").Value));
                }
                else if (ageGroup.Attribute("Ages").Value == "Age5_12")
                {
                    thisData.AgeSettings.AgeAppropriateFor["Age5_12"] = ageGroup.Attribute("Appropriate").Value;
                    thisData.AgeSettings.MinDesignHeight.Add("Age5_12", Convert.ToInt32(ageGroup.Attribute("MinDesignHeight").Value));
                    thisData.AgeSettings.MaxDesignHeight.Add("Age5_12", Convert.ToInt32(ageGroup.Attribute("MaxDesignHeight").Value));
                    thisData.AgeSettings.PrefDesignHeight.Add("Age5_12", Convert.ToInt32(ageGroup.Attribute("PrefDesignHeight").Value));
                }
                else if (ageGroup.Attribute("Ages").Value == "Age2_12")
                {
                    thisData.AgeSettings.AgeAppropriateFor["Age2_12"] = ageGroup.Attribute("Appropriate").Value;
                    // For Age2_12 a repeated entry keeps the first heights, while
                    // AgeAppropriateFor takes the last Appropriate value.
                    if (!thisData.AgeSettings.MinDesignHeight.ContainsKey("Age2_12"))
                    {
                        thisData.AgeSettings.MinDesignHeight.Add("Age2_12", Convert.ToInt32(ageGroup.Attribute("MinDesignHeight").Value));
                        thisData.AgeSettings.MaxDesignHeight.Add("Age2_12", Convert.ToInt32(ageGroup.Attribute("MaxDesignHeight").Value));
                        thisData.AgeSettings.PrefDesignHeight.Add("Age2_12", Convert.ToInt32(ageGroup.Attribute("PrefDesignHeight").Value));
                    }
                }
                else if (ageGroup.Attribute("Ages").Value == "Age9_14")
                {
                    thisData.AgeSettings.AgeAppropriateFor["Age9_14"] = ageGroup.Attribute("Appropriate").Value;
                    thisData.AgeSettings.MinDesignHeight.Add("Age9_14", Convert.ToInt32(ageGroup.Attribute("MinDesignHeight").Value));
                    thisData.AgeSettings.MaxDesignHeight.Add("Age9_14", Convert.ToInt32(ageGroup.Attribute("MaxDesignHeight").Value));
                    thisData.AgeSettings.PrefDesignHeight.Add("Age9_14", Convert.ToInt32(ageGroup.Attribute("PrefDesignHeight").Value));
                }
                else if (ageGroup.Attribute("Ages").Value == "Age13plus")
                {
                    thisData.AgeSettings.AgeAppropriateFor["Age13plus"] = ageGroup.Attribute("Appropriate").Value;
                    thisData.AgeSettings.MinDesignHeight.Add("Age13plus", Convert.ToInt32(ageGroup.Attribute("MinDesignHeight").Value));
                    thisData.AgeSettings.MaxDesignHeight.Add("Age13plus", Convert.ToInt32(ageGroup.Attribute("MaxDesignHeight").Value));
                    thisData.AgeSettings.PrefDesignHeight.Add("Age13plus", Convert.ToInt32(ageGroup.Attribute("PrefDesignHeight").Value));
                }
                else if (ageGroup.Attribute("Ages").Value == "Age14plus")
                {
                    thisData.AgeSettings.AgeAppropriateFor["Age14plus"] = ageGroup.Attribute("Appropriate").Value;
                    thisData.AgeSettings.MinDesignHeight.Add("Age14plus", Convert.ToInt32(ageGroup.Attribute("MinDesignHeight").Value));
                    thisData.AgeSettings.MaxDesignHeight.Add("Age14plus", Convert.ToInt32(ageGroup.Attribute("MaxDesignHeight").Value));
                    thisData.AgeSettings.PrefDesignHeight.Add("Age14plus", Convert.ToInt32(ageGroup.Attribute("PrefDesignHeight").Value));
                }
            }
            // The attribute wins when present; otherwise a Name containing [OBSOLETE] in any case,
            // e.g. "Slide [obsolete]", gives Yes.
            if (component.Attribute("Obsolete") != null)
                thisData.Obsolete = component.Attribute("Obsolete").Value;
            else if (component.Attribute("Obsolete") == null)
                thisData.Obsolete = component.Attribute("Name").Value.ToUpper().Contains("[OBSOLETE]") ? "Yes" : "No";
            if (component.Element("Size") != null) thisData.Size = component.Element("Size").Value;
            if (component.Element("Weight") != null) thisData.Weight = Convert.ToDouble(component.Element("Weight").Value);
            if (component.Element("ChildCapacity") != null) thisData.ChildCapacity = Convert.ToDouble(component.Element("ChildCapacity").Value);
            // SystemType is set only when exactly one of PostSize and SystemType exists; with both
            // or neither it keeps the default from ComponentData.
            if (component.Element("PostSize") != null && component.Element("SystemType") == null)
                thisData.SystemType = component.Element("PostSize").Value;
            else if (component.Element("PostSize") == null && component.Element("SystemType") != null)
                thisData.SystemType = component.Element("SystemType").Value;
            string postCapReq = "error";
            // A missing PostCap element makes .Value throw, and the catch turns that into True.
            try
            {
                postCapReq = (component.Element("PostCap").Value != null) 
                    ? component.Element("PostCap").Value
                    : "True";
            }
            catch { postCapReq = "True"; }
            // Matching is exact and case-sensitive, so text such as true or no leaves
            // PostCapsRequired at its default.
            if (postCapReq == "True")
            {
                thisData.PostCapsRequired = true;
            }
            else if (postCapReq == "False")
            {
                thisData.PostCapsRequired = false;
            }

            
            //comp org
            string compOrgString = (string)component.Element("CompOrg") ?? string.Empty;
            // The string cast yields null for a missing element, so both missing and empty CompOrg
            // become Uncertified; CompStd below falls back to None the same way.
            if (compOrgString != string.Empty)
            {
                thisData.CompOrg = component.Element("CompOrg").Value;
            }
            else thisData.CompOrg = "Uncertified";

            //comp std
            string compStdString = (string)component.Element("CompStd") ?? string.Empty;
            if (compStdString != string.Empty)
            {
                thisData.CompStd = component.Element("CompStd").Value;
            }
            else thisData.CompStd = "None";

            // ZoneStandard and MountingType are required; a missing one throws.
            thisData.ZoneStandard = component.Element("ZoneStandard").Value;
            thisData.MountingType = component.Element("MountingType").Value;

            if (component.Element("MatesWith") != null)
            {
                foreach (XElement mateElem in component.Element("MatesWith").Descendants())
                {
                    // Each mate element's text is the key; AllowableZOffset takes precedence over
                    // FixedZ, and with neither the rule keeps its default type and value.
                    MatingRule thisMateRule = new MatingRule();
                    if (mateElem.Attribute("AllowableZOffset") != null)
                    {
                        thisMateRule.Type = MatingRuleType.AllowableZOffset;
                        thisMateRule.Value = Convert.ToDouble(mateElem.Attribute("AllowableZOffset").Value);
                    }
                    else if (mateElem.Attribute("FixedZ") != null)
                    {
                        thisMateRule.Type = MatingRuleType.FixedZ;
                        thisMateRule.Value = Convert.ToDouble(mateElem.Attribute("FixedZ").Value);
                    }
                    thisData.MatesWith.Add(mateElem.Value, thisMateRule);
                }
            }

            if (component.Element("RequiredPostHeight") != null)
            {
                if (component.Element("RequiredPostHeight").Elements().Count() == 0)
                    thisData.RequiredPostHeight = Convert.ToDouble(component.Element("RequiredPostHeight").Value);
                else
                {
                    if (component.Element("RequiredPostHeight").Attribute("Height") != null)
                    {
                        string reqPostHeightString = component.Element("RequiredPostHeight").Attribute("Height").Value;
                        double parsedDouble;
                        // A failed parse leaves parsedDouble at 0, so an unreadable Height becomes
                        // 0.
                        double.TryParse(reqPostHeightString, out parsedDouble);
                        thisData.RequiredPostHeight = parsedDouble;
                    }
                }
            }
            else
            {
                thisData.RequiredPostHeight = 0.0;
            }
            // Components of omitted families are still stored, only flagged so tree views can hide
            // them.
            if (_omitFamilies.Contains(thisData.Family)) thisData.OmitFromTreeView = true;
            else thisData.OmitFromTreeView = false;
            
            try
            {
                // ContainsKey keeps the first component per FileName; later duplicates go only to
                // the console.
                if (!ContainsKey(thisData.FileName)) Add(thisData.FileName, thisData);
                else Console.WriteLine(string.Format("Duplicate Key Detected: {0}", thisData.FileName));
                return thisData.Name;
            }
            catch
            {
                // Reached only if Add throws; the user sees a dialog and the method returns an
                // empty string.
                MessageBox.Show("Duplicate Key Detected: " + thisData.FileName, "Component Data Error");
            }
            return string.Empty;
        }


        /// <summary>
        /// Despite its name it reads from the shared XDocument, not from the file; fileName is only
        /// checked for existence.
        /// </summary>
        public void ReadListFromXML(string fileName)
        {
            // An empty argument reuses the previous _fileName, which must then name an existing
            // file.
            if (fileName != string.Empty) _fileName = fileName;

            // Does the file exist?
            if (!File.Exists(_fileName))
            {
                throw new ArgumentException(_fileName + " does not exist!");
            }

            try
            {
                // Clears the three post lists on QuavivanComponents.Instance; nothing in this
                // class refills them.
                QuavivanComponents.Instance.R35Posts.Clear();
                QuavivanComponents.Instance.R5Posts.Clear();
                QuavivanComponents.Instance.RVPosts.Clear();
                // A deferred query over the document, re-run on each Contains call; a missing
                // FamiliesToOmitFromLibraryTree element gives an empty list.
                _omitFamilies = ComponentDataXML.Root.Element("FamiliesToOmitFromLibraryTree")?.Elements("Family").Select(elem => elem.Value) ?? Enumerable.Empty<string>();
                // ValidCategories and ValidThemes are required; a missing one throws inside the
                // try and is rethrown wrapped with the file name.
                _ValidCategories = ComponentDataXML.Root.Element("ValidCategories").Elements("Category").Select(elem => elem.Value);
                _ValidThemes = ComponentDataXML.Root.Element("ValidThemes").Elements("Theme").Select(elem => elem.Value);
                //populate data dictionary
                Clear();

                // Only components whose family is in the omit list are added here;
                // PopulateDictionary adds the other families afterwards.
                foreach (XElement component in ComponentDataXML.Root.Element("Components").Descendants("Component"))
                {
                    // Any failure for one component is swallowed, so a malformed component is
                    // silently skipped.
                    try
                    {
                        if (_omitFamilies.Contains(component.Element("Family").Value))
                        {
                            AddComponentData(component);
                        }
                    }
                    catch { }
                }
            }

            catch (Exception ex) { throw new Exception("Error reading from " + fileName, ex); }

        }


        /// <summary>
        /// Unlike PopulateDictionary it keeps THEME families and needs _fileName and _omitFamilies
        /// from an earlier load.
        /// </summary>
        public List<string> PopulateFamilyNames()
        {
            if (!File.Exists(_fileName))
            {
                throw new ArgumentException("Component Data file does not exist!");
            }

            // The returned list is the field itself, so the next call empties the list a caller is
            // still holding.
            _familyNames.Clear();
            _familyNames = ComponentDataXML.Root.Element("Components").Descendants("Component").OrderBy(comp => comp.Element("Family").Value)
                .Where(comp => !_omitFamilies.Contains(comp.Element("Family").Value)) //sort the elements so they're alphabetized
                .Select(comp => comp.Element("Family").Value).Distinct().ToList();

            return _familyNames;

        }


        /// <summary>
        /// Empty until PopulateDictionary or ReadListFromXML stores a name.
        /// </summary>
        private string _fileName = string.Empty;
        /// <summary>
        /// Rebuilt by PopulateDictionary and PopulateFamilyNames, each time as a new list after
        /// clearing the old one.
        /// </summary>
        private List<string> _familyNames = new List<string>();
        /// <summary>
        /// Null until ReadListFromXML runs; calling Contains on it before then throws.
        /// </summary>
        private IEnumerable<string> _omitFamilies;
        private IEnumerable<string> _ValidCategories;
        private IEnumerable<string> _ValidThemes;
        private IEnumerable<string> _componentsWithoutPostCaps;
        /// <summary>
        /// Root must contain a Components element of Component descendants, plus ValidCategories
        /// and ValidThemes.
        /// </summary>
        private XDocument ComponentDataXML;
    }
}
