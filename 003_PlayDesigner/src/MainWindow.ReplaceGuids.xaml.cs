using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using SQLTables;
using System.Data;
using System.Windows.Controls.Primitives;
using Point = System.Windows.Point;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Works on a deep copy, so the caller's document is never changed. Returns the copy and,
        /// per structure number, a map from each old identifier to the new one that replaced it.
        /// </summary>
        public (XDocument,Dictionary<string, Dictionary<string, string>>) ReplaceGuidsInDesignTabs(XDocument originalXml)
        {
            // Create a copy of the original XML document to avoid modifying the input
            XDocument modifiedXml = new XDocument(originalXml);

            // Create a dictionary to store the replaced GUIDs
            Dictionary<string, Dictionary<string, string>> replacedGuids = new Dictionary<string, Dictionary<string, string>>();

            // Iterate through all DesignTab elements
            IEnumerable<XElement> designTabs = modifiedXml.Descendants("DesignTab");
            // Only text values change inside this loop, not the element structure, so the tabs can
            // be walked while they are edited.
            foreach (XElement designTab in designTabs)
            {
                // Get the StructureNumber from StructureProperties
                string structureNumber = designTab.Descendants("StructureProperties").FirstOrDefault()?.Attribute("StructureNumber")?.Value;

                // A tab with no StructureProperties carrying a StructureNumber gets no new
                // identifiers of its own. Its UIElements are still rewritten by the reference pass
                // below if they mention identifiers replaced in other tabs.
                if (structureNumber != null)
                {
                    // Create a unique dictionary for this DesignTab
                    Dictionary<string, string> currentReplacements = new Dictionary<string, string>();

                    // Find all GUID strings (standard 36-character UUID format)
                    IEnumerable<XText> guidStrings = designTab.DescendantNodes()
                        .OfType<XText>()
                        .Where(node => node.Value.Length == 36 &&
                                       Guid.TryParse(node.Value, out _) &&
                                       !currentReplacements.ContainsValue(node.Value));

                    // Replace GUIDs
                    foreach (XText guidNode in guidStrings)
                    {
                        // Store the original GUID
                        string oldGuid = guidNode.Value;

                        // Generate new GUID
                        string newGuid = Guid.NewGuid().ToString();

                        // Replace in all occurrences
                        designTab.DescendantNodes()
                            .OfType<XText>()
                            .Where(n => n.Value == oldGuid)
                            .ToList()
                            .ForEach(n => n.Value = newGuid);

                        // Store the replacement
                        currentReplacements[oldGuid] = newGuid;
                    }

                    // Add or update the replacements dictionary for this structure number
                    if (!replacedGuids.ContainsKey(structureNumber))
                    {
                        // Keys are structure numbers, not tabs. Two tabs with the same number end
                        // up sharing one map.
                        replacedGuids.Add(structureNumber, currentReplacements);
                    }
                    else
                    {
                        // Merge existing replacements
                        var existingReplacements = replacedGuids[structureNumber];
                        foreach (var kvp in currentReplacements)
                        {
                            // When tabs share a structure number, the first mapping recorded for
                            // an old identifier wins. Later tabs do not overwrite it.
                            if (!existingReplacements.ContainsKey(kvp.Key))
                            {
                                existingReplacements.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }

            // Update references across all DesignTab elements
            IEnumerable<XElement> allElements = modifiedXml.Descendants("UIElement");
            // This runs only after every tab has been collected, so a UIElement in one tab that
            // refers to an identifier from another tab is updated too.
            foreach (XElement element in allElements)
            {
                // Check attributes
                foreach (XAttribute attr in element.Attributes())
                {
                    string updatedValue = attr.Value;
                    // Every map is applied to every attribute. An identifier from any structure
                    // number is therefore replaced wherever it appears.
                    foreach (var structureReplacements in replacedGuids)
                    {
                        foreach (var replacement in structureReplacements.Value)
                        {
                            // Replace is an ordinal, case-sensitive substring match. Identifiers
                            // embedded in longer strings are updated as well: "a;b" becomes
                            // "a2;b2" when both a and b were replaced. An old identifier written
                            // in a different letter case than in its text node is not matched.
                            updatedValue = updatedValue.Replace(replacement.Key, replacement.Value);
                        }
                    }
                    attr.Value = updatedValue;
                }

                // Check element values
                foreach (XText elem in element.Elements().DescendantNodes().OfType<XText>().ToList())
                {
                    // Each text node below the child elements is updated in place, so nested
                    // markup is kept.
                    string updatedValue = elem.Value;
                    foreach (var structureReplacements in replacedGuids)
                    {
                        foreach (var replacement in structureReplacements.Value)
                        {
                            updatedValue = updatedValue.Replace(replacement.Key, replacement.Value);
                        }
                    }
                    elem.Value = updatedValue;
                }
            }

            return (modifiedXml,replacedGuids);
        }

        /// <summary>
        /// Single-tab version of ReplaceGuidsInDesignTabs. Works on a deep copy of designtab and
        /// returns a map with at most one structure-number key.
        /// </summary>
        public (XElement, Dictionary<string, Dictionary<string, string>> ) ReplaceGuidsInDesignTab(XElement designtab)
        {
            // Create a copy of the original XML element to avoid modifying the input
            XElement modifiedXml = new XElement(designtab);

            // Create a dictionary to store the replaced GUIDs
            Dictionary<string, Dictionary<string, string>> replacedGuids = new Dictionary<string, Dictionary<string, string>>();

                // Get the StructureNumber from StructureProperties
                string structureNumber = modifiedXml.Descendants("StructureProperties").FirstOrDefault()?.Attribute("StructureNumber")?.Value;

                // Without a StructureNumber the copy is returned with its identifiers unchanged
                // and with an empty map.
                if (structureNumber != null)
                {
                    // Create a unique dictionary for this DesignTab
                    Dictionary<string, string> currentReplacements = new Dictionary<string, string>();

                    // Find all GUID strings (standard 36-character UUID format)
                    IEnumerable<XText> guidStrings = modifiedXml.DescendantNodes()
                        .OfType<XText>()
                        .Where(node => node.Value.Length == 36 &&
                                       Guid.TryParse(node.Value, out _) &&
                                       !currentReplacements.ContainsValue(node.Value));

                    // Replace GUIDs
                    foreach (XText guidNode in guidStrings)
                    {
                        // Store the original GUID
                        string oldGuid = guidNode.Value;

                        // Generate new GUID
                        string newGuid = Guid.NewGuid().ToString();


                    // Replace in all occurrences
                    modifiedXml.DescendantNodes()
                            .OfType<XText>()
                            .Where(n => n.Value == oldGuid)
                            .ToList()
                            .ForEach(n => n.Value = newGuid);

                        // Store the replacement
                        currentReplacements[oldGuid] = newGuid;
                    }

                    // Add or update the replacements dictionary for this structure number
                    if (!replacedGuids.ContainsKey(structureNumber))
                    {
                        // The map was created empty above, so this is always the first entry for
                        // the structure number.
                        replacedGuids.Add(structureNumber, currentReplacements);
                    }
                    else
                    {
                        // Merge existing replacements
                        var existingReplacements = replacedGuids[structureNumber];
                        foreach (var kvp in currentReplacements)
                        {
                            if (!existingReplacements.ContainsKey(kvp.Key))
                            {
                                existingReplacements.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            

            // Update references across the DesignTab element
            IEnumerable<XElement> allElements = modifiedXml.Descendants("UIElement");
            // Runs after all identifiers in the tab have been replaced, so references inside
            // UIElement attributes and values pick up the new values.
            foreach (XElement element in allElements)
            {
                // Check attributes
                foreach (XAttribute attr in element.Attributes())
                {
                    string updatedValue = attr.Value;
                    foreach (var structureReplacements in replacedGuids)
                    {
                        foreach (var replacement in structureReplacements.Value)
                        {
                            // Ordinal, case-sensitive substring match, as in
                            // ReplaceGuidsInDesignTabs. Identifiers inside longer strings are
                            // replaced too.
                            updatedValue = updatedValue.Replace(replacement.Key, replacement.Value);
                        }
                    }
                    attr.Value = updatedValue;
                }

                // Check element values
                foreach (XText elem in element.Elements().DescendantNodes().OfType<XText>().ToList())
                {
                    // Each text node below the child elements is updated in place, so nested
                    // markup is kept.
                    string updatedValue = elem.Value;
                    foreach (var structureReplacements in replacedGuids)
                    {
                        foreach (var replacement in structureReplacements.Value)
                        {
                            updatedValue = updatedValue.Replace(replacement.Key, replacement.Value);
                        }
                    }
                    elem.Value = updatedValue;
                }
            }

            return (modifiedXml, replacedGuids);
        }
    }
}
