/*
 * Loads the window's lookup tables from support XML files under _SupportPath: part-number prefix
 * and suffix mappings, roto tube and twister sections, a replacement log with swing substitutions,
 * colour data and revision notes. It also loads quote items from a database. Each loader reads one
 * file with LINQ to XML and fills dictionaries held by the window or by shared classes, which
 * other code reads later. Most loaders catch parse errors and report them in a message box or on
 * the console, leaving the affected tables partly filled or unchanged. What happens on a missing
 * file differs from loader to loader.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PlayDesignerData.ROTO;
using PlayDesignerData.XML;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using static PlayDesigner.Data_Structures.PlayDesignerPricingExt;

namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
		public void GetAXDataFromXML()
		{
			List<string> duplicates = new List<string>();
			// A missing file throws here, before the try block, so the caller sees it; any failure
			// while parsing below is shown to the user, and the collections stay as far as they got.
			string startupPath = _SupportPath + Data_Structures.PDU.Instance.XMLFilenames["AXData"];
			if (!File.Exists(startupPath))
				throw new ArgumentException(startupPath + " does not exist!");

			try
			{
				XDocument xdoc = XDocument.Load(startupPath);

				// Each of the four sync settings is optional; an absent element leaves the
				// existing static value in place.
				if (xdoc.Element("AXData").Element("ItemsPath") != null)
					Data_Structures.PlayDesignerUserExt.ZalviRiaItemsSyncPath = xdoc.Element("AXData").Element("ItemsPath").Value;
				if (xdoc.Element("AXData").Element("CustPath") != null)
					Data_Structures.PlayDesignerUserExt.ZalviRiaCustSyncPath = xdoc.Element("AXData").Element("CustPath").Value;
				if (xdoc.Element("AXData").Element("ItemsFilename") != null)
					Data_Structures.PlayDesignerUserExt.ItemCSV = xdoc.Element("AXData").Element("ItemsFilename").Value;
				if (xdoc.Element("AXData").Element("CustFilename") != null)
					Data_Structures.PlayDesignerUserExt.CustCSV = xdoc.Element("AXData").Element("CustFilename").Value;

				LongPrefixes.Clear();
				// Only Prefix entries whose Active attribute reads yes in any letter case are
				// taken, ordered by their Prefix text. An entry lacking Active, Prefix or
				// AXPrefix, or a repeated Prefix, throws and ends the whole load in the catch, so
				// the tables that follow are not rebuilt.
				IEnumerable<XElement> ePrefixes = xdoc.Root.Element("LongPrefixes").Descendants("Prefix").OrderBy(prefix => prefix.Attribute("Prefix").Value)
															.Where(prefix => prefix.Attribute("Active").Value.ToUpper() == "YES");
				foreach (XElement prefix in ePrefixes)
				{
					string key = prefix.Attribute("Prefix").Value;
					string axprefix = prefix.Attribute("AXPrefix").Value;

					LongPrefixes.Add(key, axprefix);
				}

				PartSpecificPrefixChanges.Clear();
				// The part table is built in a local dictionary and only assigned once every part
				// has been read, so a failure inside this section leaves PartSpecificPrefixChanges
				// empty from the Clear rather than half filled.
				IEnumerable<XElement> ePartCorrections = xdoc.Root.Element("PartSpecificPrefixChanges").Descendants("Part").OrderBy(pc => pc.Attribute("PartNumber").Value)
															.Where(pc => pc.Attribute("Active").Value.ToUpper() == "YES");
				Dictionary<string, Data_Structures.AXPartPrefixCorrection> test = new Dictionary<string, Data_Structures.AXPartPrefixCorrection>();
				foreach (XElement part in ePartCorrections)
				{
					string key = part.Attribute("PartNumber").Value;
					// A repeated active PartNumber makes this Add throw and abandons the load.
					test.Add(key, new Data_Structures.AXPartPrefixCorrection());
					IEnumerable<XElement> eTranslations = part.Element("Corrections").Descendants().Select(correction => correction);

					List<string> pd_prefixes = new List<string>();
					// Each Corrections child is paired with the Prefixes children whose Key
					// matches it ignoring case. Example: Corrections <C Key="a">X</C> and Prefixes
					// <P Key="A">P1</P><P Key="a">P2</P> give PD_Prefixes [P1, P2] and
					// translations P1→X, P2→X. If a second correction also matches P1, P1 is
					// listed again but keeps its first translation.
					foreach (XElement translation in eTranslations)
					{
						string prefix_axkey = translation.Attribute("Key").Value;

						IEnumerable<XElement> ePDPrefixes = part.Element("Prefixes").Descendants().Select(prefix => prefix);
						foreach (XElement ePDPrefix in ePDPrefixes)
						{
							if (ePDPrefix.Attribute("Key").Value.ToString().ToUpper() != prefix_axkey.ToUpper())
								continue;

							pd_prefixes.Add(ePDPrefix.Value);
							if (!test[key].TranslationDictionary.ContainsKey(ePDPrefix.Value))
								test[key].TranslationDictionary.Add(ePDPrefix.Value, translation.Value);

						}

					}
					test[key].PD_Prefixes = pd_prefixes;

				}
				PartSpecificPrefixChanges = test;


				SuffixDictionary.Clear();
				// Each child of Posts names a group by its element name, and the text of every
				// element beneath it becomes a member of that group. FilenameSuffixDictionary maps
				// each member back to its group; a value already mapped keeps its first group. A
				// second group with the same name is skipped entirely.
				var eSuffixes = xdoc.Root.Element("Posts").Elements().Select(suffix => suffix);

				foreach (var prefix in eSuffixes)
				{
					if (!SuffixDictionary.ContainsKey(prefix.Name.LocalName))
					{
						string key = prefix.Name.LocalName;
						SuffixDictionary.Add(key, new List<string>());
						foreach (var desc in prefix.Descendants())
						{
							SuffixDictionary[key].Add(desc.Value);
							if (!FilenameSuffixDictionary.ContainsKey(desc.Value))
								FilenameSuffixDictionary.Add(desc.Value, key);
						}
					}
				}

				SubComponentCorrections.Clear();
				// The section is optional; without it SubComponentCorrections stays empty after
				// the Clear.
				if (xdoc.Root.Element("SubComponentCorrections") != null)
				{
					var eACS = xdoc.Root.Element("SubComponentCorrections").Elements().Select(item => item);
					foreach (var entry in eACS)
					{
						// Entries with a missing or empty PartNumber are skipped, and a repeated
						// part number keeps its first entry.
						if ((entry.Attribute("PartNumber") != null) && (entry.Attribute("PartNumber").Value != string.Empty))
						{
							string part = entry.Attribute("PartNumber").Value;
							if (!SubComponentCorrections.ContainsKey(part))
							{
								IEnumerable<XElement> corrections = entry.Elements().Select(item => item);

								string newpn = string.Empty;
								// NewPN and NewItemType are used only when exactly one such child
								// exists; none or several leave an empty string. Every Prefix
								// child goes into the prefix list, which is empty when there are
								// none.
								var newpnitem = corrections.Where(item => (item != null) && (item.Name == "NewPN")).Select(item => item.Value);
								if (newpnitem.Count() == 1)
									newpn = newpnitem.First();


								string itemtype = string.Empty;
								var itemtypeitem = corrections.Where(item => (item != null) && (item.Name == "NewItemType")).Select(item => item.Value);
								if (itemtypeitem.Count() == 1)
									itemtype = itemtypeitem.First();


								var prefixes = corrections.Where(item => (item != null) && (item.Name == "Prefix")).Select(item => item.Value);
								List<string> prefixlist = new List<string>();
								if (prefixes.Count() > 0)
									prefixlist = prefixes.ToList();
								Data_Structures.AXSubCompCorrection axscorrect = new Data_Structures.AXSubCompCorrection() { NewPartNumber = newpn, NewItemType = itemtype, PrefixList = prefixlist };
								if (!SubComponentCorrections.ContainsKey(part))
									SubComponentCorrections.Add(part, axscorrect);
								else
									duplicates.Add(part);

							}
						}
					}
				}


			}
			catch (Exception e)
			{
				// Only the exception message is shown; the caller sees no exception and continues
				// with whatever was loaded.
				MessageBox.Show(string.Format("Error reading AXData XML file\n\n{0}", e.Message));
			}
		}

		/// <summary>
		/// Reads the optional tube and twister sections of the roto file; a missing file leaves
		/// every roto table unchanged.
		/// </summary>
		public void GetRotoDataFromXML()
		{
			string querymsg = string.Empty;
			string startupPath = _SupportPath + Data_Structures.PDU.Instance.XMLFilenames["RotoData"];
			if (File.Exists(startupPath))
			{
				try
				{
					XDocument xdoc = XDocument.Load(startupPath);
					if (xdoc.Root.Element("TubeSectionData") != null)
					{
						IEnumerable<XElement> eRotoTubeData = xdoc.Root.Element("TubeSectionData").Descendants("Component").Select(cd => cd);
						Dictionary<string, Dictionary<string, TubeDataClass>> testtubedictionary = new Dictionary<string, Dictionary<string, TubeDataClass>>();
						foreach (XElement rtubedata in eRotoTubeData)
						{

							string filename = rtubedata.Element("Filename").Value.ToString();

							Dictionary<string, TubeDataClass> component = new Dictionary<string, TubeDataClass>();
							IEnumerable<XElement> eTubes = rtubedata.Descendants("TubeSection").Select(td => td);
							// Sections are numbered from 1 in document order, and the number
							// serves both as Tag and, as a string, as the key; a component with
							// three TubeSection elements gets keys "1", "2", "3".
							int j = 1;
							foreach (XElement etube in eTubes)
							{

								TubeDataClass tube = new TubeDataClass()
								{
									Filename = filename,
									Name = etube.Attribute("Name").Value,
									TrimDrill = etube.Attribute("TrimDrill").Value,
									Prefix = etube.Attribute("Prefix").Value,
									Tag = j
								};
								component.Add(j.ToString(), tube);

								j++;
							}
							// A repeated Filename throws here, jumping to the catch before
							// RotoTubeDictionary is replaced and before the twister section is
							// read.
							testtubedictionary.Add(filename, component);
						}
						RotoData.RotoTubeDictionary = testtubedictionary;


						// Flattens the tube data to filename → (Prefix → TrimDrill). When several
						// sections of one file share a prefix, the first section's TrimDrill wins,
						// and prefixes already in RotoTubePrefixDictionary keep their existing
						// value.
						foreach (var kvp in RotoData.RotoTubeDictionary)
						{
							foreach (var tubedata in kvp.Value.Values)
							{
								if (!RotoTubePrefixDictionary.ContainsKey(kvp.Key))
									RotoTubePrefixDictionary.Add(kvp.Key, new Dictionary<string, string>() { { tubedata.Prefix, tubedata.TrimDrill } });
								else
								{
									if (!RotoTubePrefixDictionary[kvp.Key].ContainsKey(tubedata.Prefix))
										RotoTubePrefixDictionary[kvp.Key].Add(tubedata.Prefix, tubedata.TrimDrill);
								}
							}
						}
					}

					if (xdoc.Root.Element("TwisterSectionData") != null)
					{
						IEnumerable<XElement> eRotoTwisterData = xdoc.Root.Element("TwisterSectionData").Descendants("Component").Select(cd => cd);
					Dictionary<string, Dictionary<string, TwisterDataClass>> testtwisterdictionary = new Dictionary<string, Dictionary<string, TwisterDataClass>>();
						foreach (XElement rtwisterdata in eRotoTwisterData)
						{

							string filename = rtwisterdata.Element("Filename").Value.ToString();

							Dictionary<string, TwisterDataClass> component = new Dictionary<string, TwisterDataClass>();
							IEnumerable<XElement> eSections = rtwisterdata.Descendants("TwisterSection").Select(td => td);
							int j = 1;
							foreach (XElement esection in eSections)
							{
							

								TwisterDataClass TwisterSection = new TwisterDataClass()
								{
									Filename = filename,
									Name = esection.Attribute("Name").Value,
									Prefix = esection.Attribute("Prefix").Value,
									Tag = j
								};
								component.Add(j.ToString(), TwisterSection);

								j++;
							}
							
							// Unlike tubes, a repeated twister Filename keeps the first component
							// and is only recorded in querymsg.
							if (!testtwisterdictionary.ContainsKey(filename))
								testtwisterdictionary.Add(filename, component);
							else
								querymsg += string.Format("Duplicate key: {0}\n", filename);

						}
						RotoData.RotoTwisterDictionary = testtwisterdictionary;

					}
				}
				catch (Exception e)
				{
					// Errors go only to the console; a tube table already replaced stays replaced.
					System.Console.WriteLine(e.Message);
				}
			}
		}

		/// <summary>
		/// The file is loaded before the try, so a file that is not well-formed XML throws to the
		/// caller, while a missing required attribute is caught and logged, leaving both tables
		/// with the entries read so far.
		/// </summary>
		public void GetReplacementLogFromXML()
		{
			string querymsg = string.Empty;
			string startupPath = _SupportPath + "ReplacementLog.xml";


			if (File.Exists(startupPath))
			{
				XDocument xdoc = XDocument.Load(startupPath);
				try
				{
					ReplacementLogXML.Clear();
					SwingSubXML.Clear();

					IEnumerable<XElement> eComponents = xdoc.Root.Element("Components").Descendants("Component").Select(elem => elem);
					foreach (XElement elem in eComponents)
					{



						ReplacementLogData replacement_data = new ReplacementLogData()
						{
							Name = elem.Attribute("Name").Value.ToString(),
							PartNumber = elem.Attribute("PartNumber").Value.ToString(),
							Family = elem.Attribute("Family").Value.ToString(),
							FileName = elem.Attribute("FileName").Value.ToString(),
							NewFileName = elem.Attribute("NewFileName").Value.ToString()

						};

						// Entries are keyed by FileName; the first one wins and later duplicates
						// are only noted in querymsg.
						if (!ReplacementLogXML.ContainsKey(replacement_data.FileName))
							ReplacementLogXML.Add(replacement_data.FileName, replacement_data);
						else
							querymsg += string.Format("Duplicate key: {0}\n", replacement_data.FileName);

					}


					IEnumerable<XElement> eSwingSubs = xdoc.Root.Element("SwingSubs").Descendants("swingsub").Select(elem => elem);
					foreach (XElement elem in eSwingSubs)
					{


						Data_Structures.SwingSubData swingsub_data = new Data_Structures.SwingSubData()
						{
							Filename = elem.Attribute("Filename").Value.ToString(),
							Bay = elem.Attribute("Bay").Value.ToString(),
							Seat1 = elem.Attribute("Seat1").Value.ToString(),
							Seat2 = elem.Attribute("Seat2").Value.ToString(),
							Orientation = elem.Attribute("Orientation") != null ? elem.Attribute("Orientation").Value.ToString() : string.Empty
						};

						if (!SwingSubXML.ContainsKey(swingsub_data.Filename))
							SwingSubXML.Add(swingsub_data.Filename, swingsub_data);
						else
							querymsg += string.Format("Duplicate SwingSub key: {0}\n", swingsub_data.Filename);

					}

				}
				catch
				{
					Console.WriteLine("Error reading ReplacementLog xml file");
				}
			}
			else
			{
				// With no replacement log file, both tables are emptied rather than left holding
				// earlier data.
				ReplacementLogXML.Clear();
				SwingSubXML.Clear();
			}



		}

		/// <summary>
		/// Colour data is required: any failure shows the path and the inner exception, which
		/// prints blank when there is none, then calls SaveWorkAndKillApp(false).
		/// </summary>
		public void GetColorDataFromXML()
		{
			try
			{
				ColorManager.Instance.ReadListFromXML(_SupportPath + "ColorData.xml");
			}
			catch(Exception exc)
			{
				MessageBox.Show(string.Format("There was an error reading the ColorData.xml file.  PlayDesigner will not continue.\r\n{0}\r\n{1}", (_SupportPath + "ColorData.xml"), exc.InnerException), "File Access", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				SaveWorkAndKillApp(false);
			}
		}

		public void GetCustomColorSchemesFromXML(string filename)
		{
			try
			{
			}
			catch
			{


			}
		}



		/// <summary>
		/// As with the replacement log, a file that fails to parse as XML throws to the caller,
		/// while errors in its content are caught and shown in a message box.
		/// </summary>
		private void GetRevisionNotesFromXML()
		{
			string startupPath = _SupportPath + Data_Structures.PDU.Instance.XMLFilenames["RevisionNotes"];
			if (File.Exists(startupPath))
			{
				XDocument xdoc = XDocument.Load(startupPath);
				try
				{
					IEnumerable<XElement> component_changes = xdoc.Root.Element("ComponentChanges").Descendants("Component").Select(cc => cc);
					Dictionary<string, PlayDesignerData.XML.ComponentChangesData> componentdictionary = new Dictionary<string, PlayDesignerData.XML.ComponentChangesData>();
					foreach (XElement cc in component_changes)
					{

						// Each component is added even when it has no notes. Its notes dictionary
						// holds one entry keyed by its own FileName, whose value maps Revision →
						// note. A repeated Revision within a component or a repeated FileName
						// throws and abandons the whole load.
						ComponentChangesData ccdata = new ComponentChangesData() { FileName = cc.Attribute("FileName").Value.ToString() };

						IEnumerable<XElement> cc_notes = cc.Descendants("Note").Select(note => note);
						if (cc_notes.Count() > 0)
						{
							Dictionary<string, PlayDesignerData.XML.RevisionNote> rns = new Dictionary<string, PlayDesignerData.XML.RevisionNote>();
							foreach (XElement note in cc_notes)
							{
								// Notes without Priority are skipped with a console line; a note
								// missing Revision or Date throws instead.
								if (note.Attribute("Priority") == null)
								{
									System.Console.WriteLine("Missing Priority for Component> " + ccdata.FileName);
									continue;
								}
								PlayDesignerData.XML.RevisionNote rn = new RevisionNote() { Revision = note.Attribute("Revision").Value.ToString(), Date = note.Attribute("Date").Value.ToString(), Priority = note.Attribute("Priority").Value.ToString(), Note = note.Value };
								rns.Add(rn.Revision, rn);
							}
							ccdata.ComponentNotesDictionary.Add(ccdata.FileName, rns);
						}
						componentdictionary.Add(ccdata.FileName, ccdata);
					}



					ColorChangesData colorchangedict = new ColorChangesData();
					IEnumerable<XElement> prefix_changes = xdoc.Root.Element("ColorChanges").Element("PrefixChanges").Elements("Prefix").Select(cc => cc);
					foreach (XElement pc in prefix_changes)
					{
						// The prefix comes from the element's first attribute, whatever its name.
						// Prefix notes are keyed by Date and carry no Revision, so two notes with
						// the same date throw.
						PrefixNotes pdata = new PrefixNotes() { Prefix = pc.FirstAttribute.Value };
						IEnumerable<XElement> pc_notes = pc.Descendants("Note").Select(note => note);
						if (pc_notes.Count() > 0)
						{
							Dictionary<string, PlayDesignerData.XML.RevisionNote> pns = new Dictionary<string, PlayDesignerData.XML.RevisionNote>();
							foreach (XElement note in pc_notes)
							{
								if (note.Attribute("Priority") == null)
								{
									System.Console.WriteLine("Missing Priority for Prefix> " + pdata.Prefix);
									continue;
								}
								PlayDesignerData.XML.RevisionNote pn = new RevisionNote() { Date = note.Attribute("Date").Value.ToString(), Priority = note.Attribute("Priority").Value.ToString(), Note = note.Value };
								pns.Add(pn.Date, pn);
							}
							pdata.PrefixNotesDictionary.Add(pdata.Prefix, pns);
						}
						colorchangedict.PrefixChangesDictionary.Add(pdata.Prefix, pdata);
					}

					IEnumerable<XElement> mesh_changes = xdoc.Root.Element("ColorChanges").Element("MeshChanges").Elements("Component").Select(cc => cc);
					foreach (XElement mc in mesh_changes)
					{
						// Mesh notes follow the component pattern: keyed by Revision, nested under
						// the mesh's own FileName.
						MeshNotes mdata = new MeshNotes() { FileName = mc.Attribute("FileName").Value };
						IEnumerable<XElement> m_notes = mc.Descendants("Note").Select(note => note);
						if (m_notes.Count() > 0)
						{
							Dictionary<string, PlayDesignerData.XML.RevisionNote> mns = new Dictionary<string, PlayDesignerData.XML.RevisionNote>();
							foreach (XElement note in m_notes)
							{
								if (note.Attribute("Priority") == null)
								{
									System.Console.WriteLine("Missing Priority for Mesh Component> " + mdata.FileName);
									continue;
								}
								PlayDesignerData.XML.RevisionNote mn = new RevisionNote() { Revision = note.Attribute("Revision").Value.ToString(), Date = note.Attribute("Date").Value.ToString(), Priority = note.Attribute("Priority").Value.ToString(), Note = note.Value };
								mns.Add(mn.Revision, mn);
							}
							mdata.MeshNotesDictionary.Add(mdata.FileName, mns);
						}
						colorchangedict.MeshChangesDictionary.Add(mdata.FileName, mdata);
					}

					// The result is assigned only after all three sections parse, so a failure
					// keeps the previous _RevisionNotesXML; the message then shows the full
					// exception text.
					_RevisionNotesXML = new RevisionNotesData() { ComponentChanges = componentdictionary, ColorChanges = colorchangedict, Version = LocalVersions.RevisionNotes };
				}
				catch (Exception e)
				{
					MessageBox.Show(string.Format("Error reading RevisionNotes XML file\n\n{0}", e.ToString()));
				}
			}
			else
			{
				// With no file, an empty RevisionNotesData is created so later readers do not meet
				// null.
				_RevisionNotesXML = new RevisionNotesData();
			}

		}

		/// <summary>
		/// The quote query needs the pricing table, so it is loaded first when empty; a null result
		/// from the query means the fetch failed.
		/// </summary>
		public void GetQuoteItemsData(bool timeresults)
		{
			QuoteItemsDictionary.Clear();

			if (PlayDesignerPricingDictionary.Count() == 0)
				GetPricingTable(AltTableName);

			QuoteItemsDictionary = Utilities.SQL_Quavivan.GetQuoteItemsFromDatabase(PlayDesignerPricingDictionary, "QuoteItems", "All", timeresults);

			//Keep trying until we get the data from the table, or the user stops; then no quote items are held
			while (QuoteItemsDictionary == null)
			{
				PlayDesigner.Utilities.Utilities.ThreadDelay();
				QuoteItemsDictionary = Utilities.SQL_Quavivan.GetQuoteItemsFromDatabase(PlayDesignerPricingDictionary, "QuoteItems", "All", timeresults);
				// After the first failure the code waits and retries once without asking; the
				// prompt appears only when that retry also fails. Answering No installs an empty
				// dictionary, so the method never leaves QuoteItemsDictionary null.
				if (QuoteItemsDictionary == null && MessageBox.Show("PlayDesigner could not load the quote items.\nTry again?", "Data Not Available", MessageBoxButton.YesNo) == MessageBoxResult.No)
				{
					QuoteItemsDictionary = new Dictionary<string, List<Data_Structures.ComponentData>>();
					break;
				}
			}
		}

		/// <summary>
		/// The About window is modal and owned by this window, so the label refresh runs only after
		/// it closes, using _LastUpdatedDate as it stands then.
		/// </summary>
		private void MenuItem_About_Click(object sender, RoutedEventArgs e)
		{
			AboutWindow newwin = new AboutWindow(this) { Owner = (Window)this };
			newwin.ShowDialog();
			lblLastUpdate.Content = string.Format("Last Update: {0}", _LastUpdatedDate);
		}
	}
}
