/*
 * Gathers colour and part-number information for components placed on a design tab, and reloads
 * the application's data sources. GetDesignPanelColors and the two prefix helpers walk each 2D
 * component's matching 3D component, derive a prefix from each mesh name, and look that prefix up
 * in the tab's colour scheme; the prefix helpers let the component's own colour overrides replace
 * the scheme colour. GetGroupPartNumber and GetAXPartNumber build part numbers from file names,
 * system types and the suffixes of dependent items. RefreshData calls the main window's reload
 * methods in a fixed order while driving its wait indicator and progress text. Values shared
 * across callers sit in static properties of this partial class.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;


namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Backing field for TimeTest; being static, one value is shared by every caller in the
        /// process.
        /// </summary>
        private static bool _TimeTest;

        public string ErrorMessage { get; set; }

        public static bool TimeTest
        {
            get { return _TimeTest; }
            set { _TimeTest = value; }
        }

        /// <summary>
        /// Static, so every caller sees the same dictionary; the setter replaces the whole
        /// reference rather than merging entries into it.
        /// </summary>
        public static Dictionary<string, AXItems> AXItemsDictionary
        {
            get => _AXItemsDictionary;
            set { _AXItemsDictionary = value; }
        }
        /// <summary>
        /// Shared the same way as AXItemsDictionary; assigning replaces the dictionary as a whole.
        /// </summary>
        public static Dictionary<string, AXCustomer> AXCustomersDictionary
        {
            get => _AXCustomersDictionary;
            set { _AXCustomersDictionary = value; }
        }

        /// <summary>
        /// For each 2D component on the design panel that has a matching 3D component, builds a map
        /// from colour prefix to a ColorSetting holding the scheme's colour name and the material's
        /// full colour name. Outer keys are the component ID as a string. Components whose meshes
        /// yield no usable prefix or full colour name are left out, so an empty panel gives an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<string, Dictionary<string, ColorSetting>> GetDesignPanelColors(DesignTab dt)
        {
            Dictionary<string, Dictionary<string, ColorSetting>> ColorDictionary = new Dictionary<string, Dictionary<string, ColorSetting>>();

            if (dt.DesignPanel.Children.Count > 0)
            {
                // Only Component2D children pass this filter, so the cast inside the loop always
                // yields a component.
                IEnumerable<UIElement> collection =
                    from UIElement elem in dt.DesignPanel.Children
                    where elem is Component2D
                    select elem;

                foreach (UIElement uiElem in collection)
                {
                    Component2D comp2D = uiElem as Component2D;

                    // If no 3D component is found for this ID, this returns null and the
                    // component is skipped.
                    Component3D comp3D = GetComponent3DFromID(dt, comp2D.ID);
                    if (comp3D == null)
                        continue;

                    // Meshes are visited in order of their names; for each prefix, only the first
                    // mesh by name is recorded, because the ContainsKey check below ignores later
                    // meshes with the same prefix.
                    var colors =
                         from KeyValuePair<MeshGeometry3D, string> geo in comp3D.Geometry
                         orderby geo.Value
                         select geo;

                    foreach (KeyValuePair<MeshGeometry3D, string> keyVal in colors)
                    {
                        string prefix = ColorManager.Instance.GetPrefixFromMeshName(keyVal.Value.ToString());

                        if (prefix == null)
                            continue;

                        // Prefix matching ignores case. When several scheme entries share a
                        // prefix, only the first is used.
                        IEnumerable<ColorSetting> query =
                            from ColorSetting cs in dt.KCD_Data.ColorScheme
                            where cs.Prefix.ToUpper() == prefix.ToUpper()
                            select cs;

                        if (!(query.Count() > 0))
                            continue;

                        string color_name = query.First().ColorName;
                        // The colour name is resolved through the colour dictionary for the scheme
                        // entry's material. If the name is not in that dictionary, the full name
                        // stays empty and no setting is recorded for this prefix.
                        Dictionary<string, MaterialColor> matcols = ColorManager.Instance.GetColorDictionaryForMaterial(query.First().Material);
                        string color_fullname = string.Empty;

                        if (matcols.ContainsKey(color_name))
                            color_fullname = matcols[color_name].FullName;

                        if (color_fullname != string.Empty)
                        {
                            // Prefix here is the one derived from the mesh name, so its case may
                            // differ from the scheme entry it matched.
                            ColorSetting setting = new ColorSetting() { Prefix = prefix, ColorName = color_name, Name = color_fullname };

                            // The first prefix seen for a component wins; a repeat leaves the
                            // earlier setting in place.
                            if (!ColorDictionary.ContainsKey(comp2D.ID.ToString()))
                                ColorDictionary.Add(comp2D.ID.ToString(), new Dictionary<string, ColorSetting> { { prefix, setting } });
                            else
                            {
                                if (!ColorDictionary[comp2D.ID.ToString()].ContainsKey(prefix))
                                    ColorDictionary[comp2D.ID.ToString()].Add(prefix, setting);
                            }
                        }
                    }
                }
            }

            return ColorDictionary;
        }

        /// <summary>
        /// Reloads all data sources in a fixed order, or only pricing when RefreshPricingOnly is
        /// set. Any exception is written to the console, shown to the user and swallowed, and the
        /// wait indicator is hidden.
        /// </summary>
        public static void RefreshData(MainWindow mw, bool RefreshPricingOnly, bool ShowProgress)
        {
            // This is to prevent adding multiple sets in Component Library
            if (!RefreshPricingOnly)
                ComponentDataDictionary.Instance.ComponentGroupDictionary.Clear();

            // White brush used for every progress line. The group dictionary is cleared before the
            // try block, so a full refresh empties it even when a later reload step throws.
            SolidColorBrush Default = Brushes.White;

            try
            {
                /*Setup timed tests*/
                Stopwatch timeTest = new Stopwatch();

                // Progress text and the wait overlay are shown only when ShowProgress is set, but
                // both paths reset and hide the indicator when they finish.
                if (ShowProgress)
                {
                    mw.WaitVisibility = Visibility.Visible;
                    mw.WaitIndicator.Visibility = Visibility.Visible;
                    mw.ResetWaitIndicator("Refreshing Data Files...");
                }

                if (RefreshPricingOnly)
                {
                    timeTest.Start();

                    double mainWindowHeight = mw.Height;
                    int BarHeight = 885;

                    // Bar height follows the window size. When maximized, it is the primary
                    // monitor height minus 41 and then minus 139, so a 1080-pixel monitor gives
                    // 1039 - 139 = 900. Otherwise it is the window height minus 156, so a
                    // 1000-pixel window gives 844. The starting value of 885 is always
                    // overwritten.
                    if (mw.WindowState == WindowState.Maximized)
                    {
                        double monitorHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;
                        mainWindowHeight = monitorHeight - 41;//taskbar height
                        BarHeight = Convert.ToInt32(mainWindowHeight) - 139;
                    }
                    else
                        BarHeight = Convert.ToInt32(mainWindowHeight) - 156;

                    int idx = mw.tabControl.SelectedIndex;
                    // The indicator is placed on the currently selected tab index.
                    mw.SetWaitIndicator(288, BarHeight, new Thickness(6, 88, 0, 30), VerticalAlignment.Top, Default, idx);


                    if (ShowProgress)
                        mw.WriteToMainWindow("|CLR|", Default);

                    // In pricing-only mode, the SQL pricing refresh runs only when pricing display
                    // is enabled; the full refresh below calls it without this check.
                    if (PDU.Instance.ShowPricing)
                    {
                        if (ShowProgress)
                            mw.WriteToMainWindow("Refreshing Component Pricing...", Default);

                        mw.RefreshSQLPricing();
                    }
                    else
                    {
                        if (ShowProgress)
                            mw.WriteToMainWindow("Component Pricing Disabled.", Default);
                    }

                    timeTest.Stop();

                    if (ShowProgress)
                    {
                        mw.WriteToMainWindow(" ", Default);
                        // Elapsed time is rounded to two decimals, so 3.456 s is reported as "3.46
                        // seconds".
                        string test = Math.Round(timeTest.Elapsed.TotalSeconds, 2).ToString() + " seconds";
                        mw.WriteToMainWindow(string.Format("Refresh Completed in {0}", test), Default);
                    }
                    mw.ResetWaitIndicator("");
                    mw.WaitIndicator.Visibility = Visibility.Hidden;
                    // Returning here means none of the full-refresh steps below run.
                    return;
                }


                timeTest.Start();

                // Same bar height calculation as the pricing-only path.
                double mainWindowHeight2 = mw.Height;
                int BarHeight2 = 885;

                if (mw.WindowState == WindowState.Maximized)
                {
                    double monitorHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;
                    mainWindowHeight2 = monitorHeight - 41;//taskbar height
                    BarHeight2 = Convert.ToInt32(mainWindowHeight2) - 139;
                }
                else
                    BarHeight2 = Convert.ToInt32(mainWindowHeight2) - 156;

                mw.SetWaitIndicator(288, BarHeight2, new Thickness(6, 88, 0, 30), VerticalAlignment.Top, Default, mw.tabControl.SelectedIndex);


                if (ShowProgress)
                {
                    mw.WriteToMainWindow("|CLR|", Default);
                    mw.WriteToMainWindow("Refreshing Component Library...", Default);
                }

                // Reload steps run in this order. An exception at any step skips every later step
                // and jumps to the catch block, and reloads that already finished stay in place.
                mw.RefreshComponentLibrary();

                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing Component Pricing...", Default);
                }

                mw.RefreshSQLPricing();

                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing MateType Rules...", Default);
                }

                // Mate type rules are read from the support path held by the main window.
                ComponentDataDictionary.Instance.ReadMateTypeRulesFromXML(mw.SupportPath);


                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing Replacement Log...", Default);
                }

                mw.GetReplacementLogFromXML();

                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing RotoData...", Default);
                }

                mw.GetRotoDataFromXML();

                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing AXData...", Default);
                }

                mw.GetAXDataFromXML();


                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing Color Data...", Default);
                }

                mw.GetColorDataFromXML();


                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing Custom Color Schemes...", Default);
                }

                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing Structure Information...", Default);
                }

                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    mw.WriteToMainWindow("Refreshing ADA Counts...", Default);
                }

                timeTest.Stop();

                if (ShowProgress)
                {
                    mw.WriteToMainWindow("", Default);
                    string test = Math.Round(timeTest.Elapsed.TotalSeconds, 2).ToString() + " seconds";
                    mw.WriteToMainWindow(string.Format("Refresh Completed in {0}", test), Default);
                }

                mw.ResetWaitIndicator("");
                mw.WaitIndicator.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; the caller continues normally once the message
                // box is dismissed.
                Console.WriteLine(ex.Message);
                mw.ResetWaitIndicator("");
                mw.WaitIndicator.Visibility = Visibility.Hidden;
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        ///   Use the FileName to determine what the Group Part Number should be;
        ///	  ie A 12' "Base 27"" has a Part Number of "S-2700-01" that, when combined with a "Rock" results
        ///	  in a new Group Part Number of "S-2700-BR"
        /// </summary>
        /// <param name="partnum"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static String GetGroupPartNumber(string partnum, string filename)
        {
            // Stays empty unless partnum begins with an exact "S" segment, so other part numbers
            // produce an empty string.
            String group_partnum = String.Empty;

            // Branches are tried in order and the first match wins: GEO with _H_ or _V_, deluxe
            // grip, handholds, hardware, hand rails, base rock, portal, and finally no suffix. GEO
            // and the bracketed markers are matched ignoring case, but _H_ and _V_ must appear
            // exactly as written.
            if ((filename.ToUpper().Contains("GEO")) && (filename.Contains("_H_") || filename.Contains("_V_")))
            {
                if (filename.Contains("_H_"))
                {
                    // The first-character test ignores case, but the segment check needs exactly
                    // "S", so "s-2700-01" yields an empty result. partnum must be non-empty and
                    // contain a dash, since the first two segments are read.
                    if (partnum.Substring(0, 1).ToUpper() == "S")
                    {
                        List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                        // Only the first two segments are kept and the marker suffix replaces the
                        // rest, so "S-2700-01" with an _H_ GEO file becomes "S-2700-H".
                        if (partnum_array[0] == "S")
                            group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-H";
                    }
                }
                else if (filename.Contains("_V_"))
                {
                    if (partnum.Substring(0, 1).ToUpper() == "S")
                    {
                        List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                        if (partnum_array[0] == "S")
                            group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-V";
                    }
                }
            }
            else if (filename.ToUpper().Contains("GRIP") && filename.ToUpper().Contains("DELUXE"))
            {
                // GRIP and DELUXE must both appear in the file name, in any case and in either
                // order.
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                    if (partnum_array[0] == "S")
                        group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-DLX";
                }
            }
            else if (filename.ToUpper().Contains("(W/ HANDHOLDS)"))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                    if (partnum_array[0] == "S")
                        group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-HH";
                }
            }
            else if (filename.ToUpper().Contains("(W/ HW)"))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                    if (partnum_array[0] == "S")
                        group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-HW";
                }
            }
            else if (filename.ToUpper().Contains("(W/ HAND RAILS)"))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                    if (partnum_array[0] == "S")
                        group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-HR";
                }
            }
            else if (filename.ToUpper().Contains("(BASE ROCK)"))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                    if (partnum_array[0] == "S")
                        group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-BR";
                }
            }
            else if (filename.ToUpper().Contains("(W/ PORTAL)"))
            {
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                    // For example, "S-1234-05" with "(W/ PORTAL)" in the file name gives
                    // "S-1234-P".
                    if (partnum_array[0] == "S")
                        group_partnum = partnum_array[0] + "-" + partnum_array[1] + "-P";
                }
            }
            else
            {
                // When no marker matches, the group number is just the first two segments, so
                // "S-2700-01" becomes "S-2700".
                if (partnum.Substring(0, 1).ToUpper() == "S")
                {
                    List<string> partnum_array = ((IEnumerable<string>)partnum.Split('-')).ToList();

                    if (partnum_array[0] == "S")
                        group_partnum = partnum_array[0] + "-" + partnum_array[1];
                }
            }

            return group_partnum;
        }


        /// <summary>
        /// Builds a display string listing each distinct prefix on the component with its colour in
        /// mesh-name order, e.g. "Prefix: A, Color: Red;Prefix: B, Color: Blue;". A component
        /// override for a prefix replaces the scheme colour. Prefixes with no scheme entry are left
        /// out, and a component with no matching 3D component gives an empty string.
        /// </summary>
        private static string GetPrefixValuesForComponent2D(DesignTab dt, Component2D component2D)
        {
            string returnstr = string.Empty;

            PlayDesigner.Data_Structures.Component3D comp3D = GetComponent3DFromID(dt, component2D.ID);
            if (comp3D != null)
            {
                var collection = from KeyValuePair<MeshGeometry3D, string> keyValuePair in comp3D.Geometry orderby keyValuePair.Value select keyValuePair;

                if (collection != null && collection.Count() > 0)
                {
                    Dictionary<string, string> processed_prefix = new Dictionary<string, string>();

                    foreach (KeyValuePair<MeshGeometry3D, string> keyVal in collection)
                    {
                        string color_override = string.Empty;

                        // IF IT IS A FINISH CHECK TO SEE IF THERE IS A CUSTOM COLOR FOR THIS
                        // COMPONENT. IF THERE IS, THEN USE IT INSTED OF THE system color.

                        string prefix = GetPrefixFromMeshName(dt.MainWindow, keyVal.Value.ToString());

                        // The prefix comes from GetPrefixFromMeshName with the tab's main window,
                        // whereas GetDesignPanelColors uses ColorManager. Meshes with no prefix
                        // are skipped.
                        if (prefix == null)
                            continue;

                        // The override lookup uses the prefix exactly as derived, so key case must
                        // match; the scheme lookup below ignores case.
                        if (component2D.ColorOverrides.Count > 0)
                            if (component2D.ColorOverrides.ContainsKey(prefix))
                                color_override = component2D.ColorOverrides[prefix];

                        IEnumerable<ColorSetting> query =
                         from ColorSetting cs in dt.KCD_Data.ColorScheme
                         where cs.Prefix.ToUpper() == prefix.ToUpper()
                         select cs;

                        // A prefix that has an override but no scheme entry is still skipped,
                        // because the override is applied only after a scheme match is found.
                        if (!(query.Count() > 0))
                            continue;

                        string color_name = query.First().ColorName;

                        if (color_override != string.Empty)
                        {
                            color_name = color_override;
                        }

                        string showcolor_name = string.Format("Prefix: {0}, Color: {1};", prefix, color_name);

                        // processed_prefix keeps the first colour recorded for each prefix, so
                        // later meshes with the same prefix add nothing to the string.
                        if (!processed_prefix.ContainsKey(prefix))
                        {
                            processed_prefix.Add(prefix, color_name);
                            returnstr = returnstr + showcolor_name;
                        }
                    }
                }
            }

            return returnstr;
        }

        /// <summary>
        /// Performs the same lookup as GetPrefixValuesForComponent2D but returns (prefix, colour
        /// name) pairs, and uses the 3D component passed in instead of finding it by ID. A null 3D
        /// component gives an empty list.
        /// </summary>
        private static List<(string, string)> GetPrefixDataForComponent2D(DesignTab dt, Component2D component2D, Component3D component3D)
        {
            var colorSchemeElements = new List<(string, string)>();

            if (component3D != null)
            {
                var collection = from KeyValuePair<MeshGeometry3D, string> keyValuePair in component3D.Geometry orderby keyValuePair.Value select keyValuePair;

                if (collection != null && collection.Count() > 0)
                {
                    Dictionary<string, string> processed_prefix = new Dictionary<string, string>();

                    foreach (KeyValuePair<MeshGeometry3D, string> keyVal in collection)
                    {
                        string color_override = string.Empty;

                        // IF IT IS A FINISH CHECK TO SEE IF THERE IS A CUSTOM COLOR FOR THIS
                        // COMPONENT. IF THERE IS, THEN USE IT INSTED OF THE system color.

                        string prefix = GetPrefixFromMeshName(dt.MainWindow, keyVal.Value.ToString());

                        if (prefix == null)
                            continue;

                        if (component2D.ColorOverrides.Count > 0)
                            if (component2D.ColorOverrides.ContainsKey(prefix))
                                color_override = component2D.ColorOverrides[prefix];

                        IEnumerable<ColorSetting> query =
                         from ColorSetting cs in dt.KCD_Data.ColorScheme
                         where cs.Prefix.ToUpper() == prefix.ToUpper()
                         select cs;

                        // Prefixes missing from the scheme are dropped even when the component has
                        // an override for them.
                        if (!(query.Count() > 0))
                            continue;

                        string color_name = query.First().ColorName;

                        if (color_override != string.Empty)
                        {
                            color_name = color_override;
                        }

                        // Only the first occurrence of each prefix is added, so the list has no
                        // repeated prefixes.
                        if (!processed_prefix.ContainsKey(prefix))
                        {
                            processed_prefix.Add(prefix, color_name);
                            colorSchemeElements.Add((prefix, color_name));
                        }
                    }
                }
            }

            return colorSchemeElements;
        }

        /// <summary>
        /// Builds the AX part number for a post from "S-10", a height field, a dash, the system
        /// type, and a suffix gathered from the post and its dependent items. For non-T-size posts,
        /// an "A" is added when the tab's post material is Aluminum.
        /// </summary>
        public static string GetAXPartNumber(DesignTab dt, Component2D post2D)
        {
            string returnstr = string.Empty;
            // RV5, RH5 and RH3 posts take the second branch, which reads the height differently
            // and pads it to three digits.
            List<string> T_Size_Posts = new List<string>() { "RV5", "RH5", "RH3" };

            if (!T_Size_Posts.Contains(post2D.SystemType))
            {
                string fc_part_num = "S-10";
                // The filename height plus 41 is divided by 12, so a filename height of 91 gives
                // 132 / 12 = 11. Posts whose file name contains "-SM" then lose 3, giving 8.
                var height = (Utilities.Utilities.GetPostHeightfromFilename(post2D.FileName, false) + 41) / 12;
                if (post2D.FileName.Contains("-SM")) height = height - 3;
                var flangePostHeight = 0;

                // The "F" test is case-sensitive and matches anywhere in the file name. For such
                // posts, the sixth dash-separated segment is parsed as an integer and later
                // replaces the computed height, so the name needs at least six segments.
                if (post2D.FileName.Contains("F"))
                {
                    List<string> post_name_array = ((IEnumerable<string>)post2D.FileName.Split('-')).ToList();
                    flangePostHeight = Convert.ToInt32(post_name_array[5]);
                }

                // Pads to two digits: 8 becomes "08" and 11 stays "11".
                string string_height = (height < 10) ? string.Format("0{0}", height) : height.ToString();
                string post_type = post2D.SystemType;
                MainWindow w = dt.MainWindow;
                // "---" marks that no suffix has been chosen yet; it is cleared to empty at the
                // end if nothing replaces it. Posts whose file name contains "-SM" start with "SM"
                // instead, so their dependent suffixes are appended after it.
                string post_suffix = "---";
                if (post2D.FileName.Contains("-SM")) post_suffix = "SM";

                var collection =
                     from Component2D comp2D in GetDependentItemsForPostID(dt, post2D.ID)
                     select comp2D;

                foreach (Component2D comp in collection)
                {
                    // While no suffix is set, the first dependent item found in
                    // FilenameSuffixDictionary supplies it, and one specific file name forces "OS"
                    // instead. Flange posts get "F" only from an item that is not in the
                    // dictionary.
                    if ((post_suffix == string.Empty || post_suffix == "---"))
                    {
                        if (w.FilenameSuffixDictionary.ContainsKey(comp.FileName))
                        {
                            post_suffix = w.FilenameSuffixDictionary[comp.FileName];

                            if (comp.FileName == "S-18030-4R5_Orbital_Shade_4-Post_R5")
                                post_suffix = "OS";
                        }
                        else if (((post2D.Family == "Posts") && (post2D.FileName.Contains("F"))))
                        {
                            post_suffix = "F";
                        }
                    }
                    else
                    {
                        // Once a suffix exists, each further dictionary suffix is appended unless
                        // it is already contained. The test is a substring check, so a suffix that
                        // already occurs inside the running text, such as "S" after "SM", is not
                        // added.
                        if (w.FilenameSuffixDictionary.ContainsKey(comp.FileName))
                        {
                            if (!post_suffix.Contains(w.FilenameSuffixDictionary[comp.FileName]))
                                post_suffix = post_suffix + w.FilenameSuffixDictionary[comp.FileName];
                        }
                        else if (((post2D.Family == "Posts") && (post2D.FileName.Contains("F"))))
                        {
                            // Like the dictionary branch, "F" is appended only if it is not
                            // already in the running suffix.
                            if (!post_suffix.Contains("F"))
                                post_suffix = post_suffix + "F";
                        }
                    }

                }

                // Any material other than Aluminum leaves this field empty.
                string material = dt.KCD_Data.PostMaterial == "Aluminum" ? "A" : "";
                if (post_suffix == "---")
                    post_suffix = string.Empty;

                if (post2D.FileName.Contains("F"))
                {
                    // Flange height is padded to three digits, so 42 becomes "042" and 7 becomes
                    // "007".
                    string_height = (flangePostHeight < 10) ? string.Format("00{0}", flangePostHeight) : (flangePostHeight < 100) ? string.Format("0{0}", flangePostHeight) : flangePostHeight.ToString();
                }

                // For example, height "08", suffix "SM" and Aluminum give "S-1008-", then the
                // system type, then "SMA".
                returnstr = fc_part_num + string_height + "-" + post_type + post_suffix + material;
            }
            else
            {
                string fc_part_num = "S-10";
                // Here the height comes from the filename with the flag set to true and is used as
                // is, without the +41 and /12 conversion.
                var height = Utilities.Utilities.GetPostHeightfromFilename(post2D.FileName, true);
                // Heights under 100 get one leading zero, so 96 becomes "096".
                string string_height = (height < 100) ? string.Format("0{0}", height) : height.ToString();
                string post_type = post2D.SystemType;
                MainWindow w = dt.MainWindow;
                string post_suffix = "---";
                if (post2D.FileName.Contains("-SM")) post_suffix = "SM";

                var collection =
                     from Component2D comp2D in GetDependentItemsForPostID(dt, post2D.ID)
                     select comp2D;

                foreach (Component2D comp in collection)
                {
                    // Unlike the other branch, appended suffixes are not checked for repeats,
                    // there is no flange or "OS" handling, and no material letter is added.
                    if ((post_suffix == string.Empty || post_suffix == "---") && w.FilenameSuffixDictionary.ContainsKey(comp.FileName))
                        post_suffix = w.FilenameSuffixDictionary[comp.FileName];
                    else
                    {
                        if (w.FilenameSuffixDictionary.ContainsKey(comp.FileName))
                            post_suffix = post_suffix + w.FilenameSuffixDictionary[comp.FileName];
                    }
                }
                if (post_suffix == "---")
                    post_suffix = string.Empty;
                returnstr = fc_part_num + string_height + "-" + post_type + post_suffix;
            }

            return returnstr;
        }

        /// <summary>
        /// Finds the first scheme entry whose prefix equals the trimmed prefix exactly, with case
        /// counted. It turns that entry's colour name into a Color through ColorManager, then
        /// converts the Color back into a colour name for the prefix.
        /// </summary>
        private static String GetColorNameForDTPrefix(DesignTab dt, Component2D comp2D, String pfx)
        {
            String color_name = String.Empty;

            String prefix = pfx.Trim();
            ColorableItem csi = ColorManager.Instance.GetColorableItemByPrefix(prefix);

            // If no scheme entry matches, this default-constructed Color is what gets converted
            // back into a name.
            Color color = new Color();
            foreach (ColorSetting cs in dt.KCD_Data.ColorScheme)
            {
                if (cs.Prefix == prefix)
                {
                    Color clr = ColorManager.Instance.GetColorFromColorName(cs.Prefix, cs.ColorName);
                    color = clr;
                    break;
                }
            }

            var ColorNameOverride = GetColorOverridesForComponent2DPrefix(comp2D, pfx);

            color_name = ColorManager.Instance.GetColorNameFromColor(prefix, color);

            return color_name.Trim();
        }
        /// <summary>
        /// Returns the component's override colour name for the prefix when there is one, and
        /// otherwise the scheme colour from GetColorNameForDTPrefix. An empty override string
        /// counts as no override.
        /// </summary>
        private static String GetTrueColorForDTPrefix(DesignTab dt, Component2D comp2D, String pfx)
        {
            String prefix = pfx.Trim();

            //Look for ad-hoc color changes. If there is a ColorName override for the part,
            //then use it instead of the color from the color scheme.

            var ColorNameOverride = GetColorOverridesForComponent2DPrefix(comp2D, prefix);

            if (ColorNameOverride == string.Empty)
                ColorNameOverride = GetColorNameForDTPrefix(dt, comp2D, prefix);

            return ColorNameOverride;
        }
    }
}
