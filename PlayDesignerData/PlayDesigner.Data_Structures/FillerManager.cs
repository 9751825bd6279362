/*
 * Loads filler component definitions from an XML file into a shared catalog and answers which
 * fillers can swap for one another. ReadListFromXML reads the Fill6InchGaps flag and each
 * SwappableGroup, stores every filler under its group name keyed by file name, and also files it
 * in lists keyed by system type and by height. The lookup methods then read the group dictionary
 * by a group name, by a height turned into a group name, or by finding the group that contains a
 * given file. All state lives on the single Instance, so one load is visible to every caller.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.Linq;
using System.IO;

namespace PlayDesigner.Data_Structures
{
    public class FillerManager
    {
        private FillerManager() { }

        public Dictionary<string, Dictionary<string, FillerType>> FillerGroupsDictionary
        {
            get
            {
                return _FillerGroupsDictionary;
            }
        }


        public Dictionary<string, List<FillerType>> FillersBySystemTypeDictionary
        {
            get
            {
                return _FillersBySystemTypeDictionary;
            }
            set
            {
                _FillersBySystemTypeDictionary = value;
            }
        }

        public Dictionary<int, List<FillerType>> FillersByHeightDictionary
        {
            get
            {
                return _FillersByHeightDictionary;
            }
            set
            {
                _FillersByHeightDictionary = value;
            }
        }
        /// <summary>
        /// Holds the last document loaded by ReadListFromXML, kept after parsing finishes.
        /// </summary>
        public XDocument FillerDataXML
        {
            get;set;
        }
        /// <summary>
        /// Set from the Fill6InchGaps element when a file has one; otherwise it keeps its earlier
        /// value, which starts as false.
        /// </summary>
        public bool Use6InchFillers
        {
            get
            {
                return _User6InchFillers;
            }
            set
            {
                _User6InchFillers = value;           
            }
        }
        public static FillerManager Instance
        {
            get
            {
                return _Instance;
            }
        }

        public void ReadListFromXML(System.Windows.Window mw, string fileName)
        {
          // A missing file is reported with ArgumentException before the try block, so it is not
          // wrapped like the parse errors below.
          if(!File.Exists(fileName))
            {
                throw new ArgumentException(fileName + " does not exist!");
            }

            try
            {
                // Only the group dictionary is cleared here. The system-type and height lists keep
                // entries from earlier loads, and the file-name checks below stop an
                // already-listed filler from being added again.
                _FillerGroupsDictionary.Clear();
                this.FillerDataXML = XDocument.Load(fileName);

                //get the option to use 6 inch fillers
                try
                {
                    if (this.FillerDataXML.Root.Element("Fill6InchGaps") != null)
                        this.Use6InchFillers = Convert.ToBoolean(this.FillerDataXML.Root.Element("Fill6InchGaps").Value);
                }
                catch (Exception)
                {
                    //we might have an old xml file, that doesnt have the fill6inch gaps section
                }



                foreach (XElement groupElement in this.FillerDataXML.Root.Descendants("SwappableGroup"))
                {
                    string groupName = (string)groupElement.Attribute("Name");

                 
                    Dictionary<string, FillerType> internalDictionary = new Dictionary<string, FillerType>();
                    // Descendants yields every nested element of the group at any depth. Each one
                    // must carry FileName, Height, Long and SystemType attributes, or the missing
                    // attribute raises an exception that ends the whole load.
                    foreach (XElement fillerElement in groupElement.Descendants())
                    {
                        string fileNameEle = fillerElement.Attribute("FileName").Value;
                        int height = Convert.ToInt32(fillerElement.Attribute("Height").Value);
                        bool longFiller = Convert.ToBoolean(fillerElement.Attribute("Long").Value);
                        string systemtype = fillerElement.Attribute("SystemType").Value;

                        // Create the fillertype and add it to the dictionary
                        FillerType currType = new FillerType() { GroupName = groupName, FileName = fileNameEle, Height = height, Long = longFiller, SystemType = systemtype };
                        // A file name repeated within one group makes Add throw, and the outer
                        // catch wraps that exception.
                        internalDictionary.Add(currType.FileName, currType);

                        // Add the fillertype to the filtered dictiorionaries
                        // Dictionary by Systemtypes
                        if (!FillersBySystemTypeDictionary.ContainsKey(systemtype))
                            FillersBySystemTypeDictionary.Add(systemtype, new List<FillerType>() { currType }); // Create I not already exist
                        else
                        {
                            // Every list under this key already shares this system type, so the
                            // Where keeps the whole list and the check comes down to file name
                            // alone.
                            var colFileNames = FillersBySystemTypeDictionary[systemtype].Where(fillert => fillert.SystemType == systemtype).Select(fillert => fillert.FileName);
                            var lstFileNames = colFileNames.ToList();

                            if (!lstFileNames.Contains(currType.FileName))
                                FillersBySystemTypeDictionary[systemtype].Add(currType);
                        }

                        // Add the fillertype to the filtered dictiorionaries
                        // Dictionary by Systemheight
                        if (!FillersByHeightDictionary.ContainsKey(height))
                            FillersByHeightDictionary.Add(height, new List<FillerType>() { currType }); // Create I not already exist
                        else
                         {
                            // In a height list the Where does narrow the search. A file already
                            // listed at this height under a different system type is added again,
                            // while a repeat with the same system type is skipped.
                            var colFileNames = FillersByHeightDictionary[height].Where(fillert => fillert.SystemType == systemtype).Select(fillert => fillert.FileName);
                            var lstFileNames = colFileNames.ToList();
                        
                            if (!lstFileNames.Contains(currType.FileName))
                                FillersByHeightDictionary[height].Add(currType);
                        }
                            
                    }

                    // A second group with the same Name makes Add throw, and groups read before
                    // the failure stay in the dictionary.
                    this.FillerGroupsDictionary.Add(groupName, internalDictionary);
                }
            }
            catch (Exception e)
            {
                // Every parse or duplicate failure surfaces as one Exception naming the file, with
                // the original error kept as InnerException.
                throw new Exception("Error reading from " + fileName, e);
            }
        }

        public List<string> GetSwapGroupByHeight(int height)
        {
            // The height is turned into its decimal text, so 12 looks up the group named "12". The
            // result is that group's file names, or an empty list when there is no such group.
            if(FillerGroupsDictionary.ContainsKey(height.ToString()))
            {
                Dictionary<string, FillerType>.KeyCollection keyCol = FillerGroupsDictionary[height.ToString()].Keys;
                List<string> returnList = new List<string>();
                foreach(string key in keyCol)
                {
                    returnList.Add(key);
                }
                return returnList;
            }
            else
                return new List<string>();
        }

        public List<string> GetSwapGroupByName(string name)
        {
            // Works like GetSwapGroupByHeight, but the group name is given directly.
            if (FillerGroupsDictionary.ContainsKey(name))
            {
                Dictionary<string, FillerType>.KeyCollection keyCol = FillerGroupsDictionary[name].Keys;
                List<string> returnList = new List<string>();
                foreach (string key in keyCol)
                {
                    returnList.Add(key);
                }
                return returnList;
            }
            else
                return new List<string>();
        }

        /// <summary>
        /// Searches groups in dictionary order and stops at the first one that contains fileName.
        /// It returns that group's other fillers whose SystemType is "Any" or equals kcdType. For A
        /// in group {A, B with "Any", C with X} and kcdType Y, the result is just B; a file in no
        /// group gives an empty list.
        /// </summary>
        public List<string> GetSwapsForComponent(string fileName, string kcdType)
        {
            List<string> swaps = new List<string>();
            swaps = new List<string>();

            // The swapable groups
            foreach (KeyValuePair<string, Dictionary<string, FillerType>> currGroup in FillerGroupsDictionary)
            {
                if (currGroup.Value.ContainsKey(fileName))
                {
                    foreach (FillerType ftype in currGroup.Value.Values)
                    {
                        if (!ftype.FileName.Equals(fileName) && (ftype.SystemType == "Any" || ftype.SystemType == kcdType)) // Check that the system type is also matching
                        {
                            swaps.Add(ftype.FileName);
                        }
                    }
                    return swaps;
                }
            }

            return swaps;

        }

        private static readonly FillerManager _Instance = new FillerManager();

        private Dictionary<string, Dictionary<string, FillerType>> _FillerGroupsDictionary = new Dictionary<string, Dictionary<string, FillerType>>();
        private Dictionary<string, List<FillerType>> _FillersBySystemTypeDictionary = new Dictionary<string, List<FillerType>>();
        private Dictionary<int, List<FillerType>> _FillersByHeightDictionary = new Dictionary<int, List<FillerType>>();
        private bool _User6InchFillers = false;
    }
}
