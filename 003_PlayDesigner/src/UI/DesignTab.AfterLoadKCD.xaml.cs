/*
 * Rebuilds one design tab from its saved XML element in a single top-to-bottom pass, and most
 * sections sit in their own try, so a malformed section is logged and the load carries on.
 * Settings read early, above all the structure number and system type, are what the encrypted lock
 * tokens are checked against, and the tab's final header name tags every price override. Each
 * saved component is resolved through the main window's replacement log and the shared component
 * dictionary, and is refreshed or downloaded into the local library when the user type allows it.
 * The saved XML is then rewritten to match the library copy, and only after that is the component
 * loaded and added. Lists gathered in that loop, of missing, broken and re-mounted components,
 * drive the dialogs, the post rebuild and the final lock decision, and IsPlainComponentName
 * screens saved file names before any of them is joined into a library path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using GraphicsHelper;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Loads one saved design tab element into this tab. It restores structure settings, the
        /// design lock, price overrides, colours, the underlay image, components, swing seats,
        /// views and print layouts. When Merging is true, the lock only needs to match the
        /// structure number and system type. Otherwise it must also match the current project name
        /// and number. Any exception escapes to the outer catch, which shows it, clears _Loading
        /// and returns false, so the caller can close the half-loaded tab.
        /// </summary>
        public async Task<bool> AfterLoadKCD(XElement designTabElement, bool Merging)
        {
            // The sections without a local catch all end here on error: the merge lock branch, the
            // colour prefix loop, the underlay and the final dispatcher work. The return value
            // then tells the caller whether the tab finished loading.
            try
            {
                // The camera is put back to the base perspective setup before anything loads, so
                // the first saved view applied at the end starts from a known camera; ResetCamera
                // gets false as its only argument.
                this.ViewPort3d.SetBaseCameraPersp();
                this.ViewPort3d.CameraType = ViewInformation.CameraEnum.Perspective;
                this.ViewPort3d.ResetCamera(false);
                // The camera button keeps its mode in Tag. When it still says Orthographic, it is
                // switched to the perspective style and tag so the button agrees with the camera
                // just set. Tag.ToString() needs a non-null Tag.
                if (btnCameraMode.Tag.ToString() == "Orthographic")
                {
                    btnCameraMode.Style = this.FindResource("CameraPTypePolyBtn") as Style;
                    btnCameraMode.Tag = "Perspective";
                }
                // SwingList is keyed by a point on the design panel, so two seats that resolve to
                // the same point are queued only once.
                Dictionary<Point, SwingComponent2D> SwingList = new Dictionary<Point, SwingComponent2D>();
                // PostsCount and revPostsCount count added components whose Family is exactly
                // Posts or Posts - Revolution. They only feed the rebuild time estimate shown when
                // mounting types change.
                int PostsCount = 0;
                int revPostsCount = 0;
                // DEBUG gates only the Console.WriteLine tracing in this method; MainWindow.Debug
                // separately gates the messages written to the output pane.
                bool DEBUG = false;
                bool _Update = false;
                // lockdate and LockedPrice take the decrypted lock date and the lock price as
                // currency text before the tokens are checked, so unlock messages can quote them
                // even for a lock that fails its checks.
                string lockdate = string.Empty;
                string LockedPrice = string.Empty;
                // obsoleteCount counts obsolete components in this tab only;
                // MainWindow.obsoleteCount is incremented alongside it for each one.
                int obsoleteCount = 0;
                // The tab starts locked, and ProcessDesignLock applies that state. The checks near
                // the end switch it off when a lock part fails to verify, when obsolete components
                // are present, or when mounting types change. A lock that passes every check keeps
                // this initial On state.
                this.DesignLock = LockState.On;
                DesignTabFunctions.ProcessDesignLock(this);
                // These flags become true only when a decrypted part matches this tab's structure
                // number and system type, and outside merging also the current project name and
                // number; any other outcome leaves them false.
                bool haveUnlockDate = false;
                bool haveLockPrice = false;
                // _Loading stays set for the whole load. It is cleared after the orphaned post and
                // attachment cleanup near the end, or in the outer catch when the load fails.
                this._Loading = true;

                // PostsToEliminate gathers post IDs from every component that lists any, and keeps
                // growing across the whole component loop rather than being reset per component.
                List<Guid> PostsToEliminate = new List<Guid>();
                // missingComponentList holds file names that could not be loaded or fetched, each
                // once because every add is guarded by Contains. After the loop it goes to the
                // clipboard and to a dialog.
                List<string> missingComponentList = new List<string>();
                // These two lists collect components whose saved mount disagreed with the library
                // mounting type and was changed. A non-empty list triggers the post rebuild check
                // and clears the design lock.
                List<Component2D> SurfaceMountComponents = new List<Component2D>();
                List<Component2D> InGroundComponents = new List<Component2D>();

                // ComponentRevisionInformation maps a file name to a line with both revisions. It
                // is filled only for components kept out because a newer revision could not be
                // fetched; Add would throw on a repeat key, which the missing-list guard in front
                // of each Add prevents.
                Dictionary<string, string> ComponentRevisionInformation = new Dictionary<string, string>();
                // _FilenameWaitIndicator holds the file name of the component being processed and
                // follows a rename, so the lookups, logging and missing-list entries later in the
                // iteration use the current name.
                string _FilenameWaitIndicator = string.Empty;
                string _PartNumber = string.Empty;
                // _InsertionPoint takes the insertion point of the library component just loaded
                // and feeds the render transform recalculation in the nudging step.
                Point _InsertionPoint = new Point();

                // Hit testing on the tab control is turned off so the user cannot click between
                // tabs while this load runs, including while downloads are awaited.
                this.MainWindow.tabControl.IsHitTestVisible = false;

                SolidColorBrush myColor = Brushes.White;
                double main_Height = this.MainWindow.Height;
                // boxheight sizes the wait indicator to the window. When maximized it comes from
                // the primary monitor: a 1080 pixel monitor gives main_Height 1039 and boxheight
                // 900. Otherwise a window 1000 pixels high gives 1000 - 156 = 844. Both branches
                // replace the 885 start value.
                int boxheight = 885;

                if (this.MainWindow.WindowState == WindowState.Maximized)
                {
                    var screenHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;
                    main_Height = screenHeight - 41;
                    boxheight = Convert.ToInt32(main_Height) - 139;
                }
                else
                {
                    boxheight = Convert.ToInt32(main_Height) - 156;
                }

                // When CSI is set, the wait indicator also receives the current design tab count.
                // Both calls share the 288 width, the margins, the top alignment and the white
                // brush.
                if (CSI)
                {
                    this.MainWindow.SetWaitIndicator(288, boxheight, new Thickness(6, 88, 0, 30), VerticalAlignment.Top, myColor, this.MainWindow.DesignTabCount);
                }
                else
                {
                    this.MainWindow.SetWaitIndicator(288, boxheight, new Thickness(6, 88, 0, 30), VerticalAlignment.Top, myColor);
                }

                // With more than one tab open, the |CLR| text is written to the main window output
                // before this tab writes its own reading lines.
                if (this.MainWindow.tabControl.Items.Count > 1)
                {
                    this._MainWindow.WriteToMainWindow($"|CLR|", Brushes.Transparent);
                }

                // The stopwatch covers everything up to the berm colour match, and its time is
                // stored in LoadTime.
                Stopwatch timer = new Stopwatch();
                timer.Start();

                string _TestInput = String.Empty;
                // _CheckForModelUpdate stays true throughout. Model, structure, system and product
                // readings, component names and each download step are therefore written to the
                // output pane on every load, without needing debug mode.
                bool _CheckForModelUpdate = true;
                string designTabName = "DesignTab";

                try
                {
                    // The header comes from the element's first attribute, whatever that attribute
                    // is called. With no attributes FirstAttribute is null, the read throws, the
                    // catch logs it, and the name stays DesignTab.
                    designTabName = designTabElement.FirstAttribute.Value;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Header names are kept unique across tabs through MainWindow.DesignTabHeaderList;
                // a name not yet in the list is registered and used unchanged, both for the tab
                // header and for KCD_Data.
                if (!this.MainWindow.DesignTabHeaderList.Contains(designTabName))
                {
                    this.MainWindow.DesignTabHeaderList.Add(designTabName);

                    this.UpdateDesignTabHeader(designTabName);
                    this.KCD_Data.HeaderName = designTabName;
                }
                else
                {
                    // A name already in use gets the current time of day in whole seconds
                    // appended. For example, loading a second DesignTab at 13:00:00 gives
                    // DesignTab_46800, and that suffixed name is what the price overrides below
                    // are tagged with.
                    designTabName += "_" + Math.Round(DateTime.Now.TimeOfDay.TotalSeconds, 0);
                    this.MainWindow.DesignTabHeaderList.Add(designTabName);

                    this.UpdateDesignTabHeader(designTabName);
                    this.KCD_Data.HeaderName = designTabName;
                }

                try
                {
                    // The thumbnail section is optional. Its ViewName attribute sets
                    // DesignTabViewName, and the first attribute of its first ByteArray descendant
                    // is base64 decoded into _byteArray. A ThumbnailImage with no ByteArray, or
                    // with invalid base64, throws inside this try and is only logged.
                    var BarraySection = designTabElement.Elements("ThumbnailImage");
                    if (BarraySection != null && BarraySection.Count() > 0)
                    {
                        foreach (var BarrayAttr in BarraySection.First().Attributes())
                        {
                            if (BarrayAttr.Name.LocalName == "ViewName")
                            {
                                this.DesignTabViewName = BarrayAttr.Value;
                            }
                        }

                        var BarrayContents = BarraySection.Descendants("ByteArray").Attributes().Select(barray => barray);
                        _byteArray = Convert.FromBase64String(BarrayContents.First().Value);
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Only the first StructureProperties element is read. If there is none, sp.First()
                // throws and the catch logs it; the non-structure defaults at the end of the block
                // are then skipped as well, and KCD_Data keeps whatever values it held.
                var sp = designTabElement.Elements("StructureProperties");

                try
                {
                    Brush BrushColor = Brushes.Transparent;

                    // Attributes are applied in document order, and the catch sits outside the
                    // loop. A conversion that throws therefore ends the reading of the rest of the
                    // element: a TypeCount of x stops every attribute that follows it.
                    foreach (var spa in sp.First().Attributes())
                    {
                        switch (spa.Name.LocalName)
                        {
                            case "AgeRange":

                                this.KCD_Data.AgeRange = spa.Value;

                                if (this.MainWindow.Debug)
                                    this._MainWindow.WriteToMainWindow("Reading Age Range> " + this.KCD_Data.AgeRange, BrushColor);

                                break;
                            // ModelNumber and StructureNumber both write StructureNumber, so when
                            // an element holds both, whichever comes later in the element wins.
                            case "ModelNumber":
                                this.KCD_Data.StructureNumber = spa.Value;

                                if (_CheckForModelUpdate)
                                    this._MainWindow.WriteToMainWindow("Reading Model Number> " + this.KCD_Data.StructureNumber, BrushColor);

                                break;
                            case "StructureNumber":
                                this.KCD_Data.StructureNumber = spa.Value;

                                if (_CheckForModelUpdate)
                                {
                                    this._MainWindow.WriteToMainWindow("Reading Structure Number> " + this.KCD_Data.StructureNumber, BrushColor);
                                }

                                break;
                            // Whatever the file holds, Price is set to 0 and DiscountPercent to 0,
                            // so no saved price or discount carries into the tab.
                            case "Price":
                                this.KCD_Data.Price = 0;
                                break;
                            case "DiscountPercent":
                                this._DiscountPercent = 0;
                                break;
                            // System type names are shortened, ignoring case: Round5 becomes R5
                            // and ROUND305 becomes R35, and any other value is kept as written.
                            // The design lock parts are compared against this shortened value.
                            case "SystemType":
                                this.KCD_Data.SystemType = spa.Value;

                                if (this.KCD_Data.SystemType.ToUpper() == "ROUND5")
                                    this.KCD_Data.SystemType = "R5";

                                if (this.KCD_Data.SystemType.ToUpper() == "ROUND305")
                                    this.KCD_Data.SystemType = "R35";

                                if (_CheckForModelUpdate)
                                    this._MainWindow.WriteToMainWindow("Reading System Type> " + this.KCD_Data.SystemType, BrushColor);

                                break;
                            case "ProductType":
                                this.KCD_Data.ProductType = spa.Value;
                                if (_CheckForModelUpdate)
                                    this._MainWindow.WriteToMainWindow("Reading Product Type> " + this.KCD_Data.ProductType, BrushColor);

                                break;
                            // The four exact spellings are accepted, with one trailing underscore
                            // removed, so In_Ground_ becomes In_Ground. Any other value is mapped
                            // by its first letter, ignoring case: surface gives Surface_Mount,
                            // while ig or any other first letter gives In_Ground. An empty value
                            // makes Substring(0, 1) throw, which ends the attribute loop through
                            // the block's catch.
                            case "MountingType":
                                if (spa.Value.ToString() == "In_Ground" || spa.Value.ToString() == "In_Ground_" || spa.Value.ToString() == "Surface_Mount" || spa.Value.ToString() == "Surface_Mount_")
                                {
                                    if (DEBUG) Console.WriteLine("Reading Mounting Type> " + this.KCD_Data.MountingType);
                                    if (this.MainWindow.Debug)
                                        this._MainWindow.WriteToMainWindow("Reading Mounting Type> " + this.KCD_Data.MountingType, BrushColor);

                                    if (spa.Value.ToString().Substring(spa.Value.ToString().Length - 1) == "_")
                                        this.KCD_Data.MountingType = spa.Value.ToString().Substring(0, spa.Value.ToString().Length - 1);
                                    else
                                        this.KCD_Data.MountingType = spa.Value.ToString();
                                }
                                else
                                {
                                    if (spa.Value.ToString().Substring(0, 1).ToUpper() == "I")
                                    {
                                        this.KCD_Data.MountingType = "In_Ground";
                                    }
                                    else if (spa.Value.ToString().Substring(0, 1).ToUpper() == "S")
                                    {
                                        this.KCD_Data.MountingType = "Surface_Mount";
                                    }
                                    else
                                    {
                                        this.KCD_Data.MountingType = "In_Ground";
                                    }
                                }

                                break;
                            case "SurfacingType":
                                if (DEBUG) Console.WriteLine("Reading Surfacing Type> " + spa.Value.ToString());
                                if (this.MainWindow.Debug)
                                    this._MainWindow.WriteToMainWindow("Reading Surfacing Type> " + spa.Value.ToString(), BrushColor);

                                this.KCD_Data.SurfacingType = spa.Value.ToString();

                                break;
                            case "SurfacingDepth":
                                if (DEBUG) Console.WriteLine("Reading Surfacing Depth> " + spa.Value.ToString());
                                if (this.MainWindow.Debug)
                                    this._MainWindow.WriteToMainWindow("Reading Surfacing Depth> " + spa.Value.ToString(), BrushColor);

                                // When parsing fails, TryParse sets newSurfacingDepth to 0, so
                                // text such as deep stores a surfacing depth of 0.
                                double newSurfacingDepth = 3.0;
                                double.TryParse(spa.Value.ToString(), out newSurfacingDepth);
                                this.KCD_Data.SurfacingDepth = newSurfacingDepth;

                                break;
                            case "SurfacingDepthLF":
                                if (DEBUG) Console.WriteLine("Reading Loose Fill Surfacing Depth> " + spa.Value.ToString());
                                if (this.MainWindow.Debug)
                                    this._MainWindow.WriteToMainWindow("Reading Loose Fill Surfacing Depth> " + spa.Value.ToString(), BrushColor);

                                // The loose fill depth is parsed the same way, so text that is not
                                // a number also stores 0.
                                double newSurfacingDepthLF;
                                double.TryParse(spa.Value.ToString(), out newSurfacingDepthLF);
                                this.KCD_Data.SurfacingDepthLF = newSurfacingDepthLF;
                                
                                break;
                            // The use zone sizes and every count below go through Convert, which
                            // throws on text that is not a number and reads decimals with the
                            // current culture's separator; a throw ends the attribute loop as
                            // described above.
                            case "UseZoneLength":
                                this.KCD_Data.UseZoneLength = System.Convert.ToDouble(spa.Value);
                                break;
                            case "UseZoneWidth":
                                this.KCD_Data.UseZoneWidth = System.Convert.ToDouble(spa.Value);
                                break;
                            // The long names fill EC, AC, RC, GC and TC of ADA_Counts, while the
                            // short attribute names EC, AC, RC, GC and TC fill the O-prefixed
                            // fields, so both sets are stored side by side.
                            case "ElevatedCount":
                                this.KCD_Data.ADA_Counts.EC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "AccessibleCount":
                                this.KCD_Data.ADA_Counts.AC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "RampAccessibleCount":
                                this.KCD_Data.ADA_Counts.RC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "GroundCount":
                                this.KCD_Data.ADA_Counts.GC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "TypeCount":
                                this.KCD_Data.ADA_Counts.TC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "EC":
                                this.KCD_Data.ADA_Counts.OEC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "AC":
                                this.KCD_Data.ADA_Counts.OAC = System.Convert.ToInt32(spa.Value);


                                break;
                            case "RC":
                                this.KCD_Data.ADA_Counts.ORC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "GC":
                                this.KCD_Data.ADA_Counts.OGC = System.Convert.ToInt32(spa.Value);

                                break;
                            case "TC":
                                this.KCD_Data.ADA_Counts.OTC = System.Convert.ToInt32(spa.Value);

                                break;
                            // AutoSetFillers sets the design panel's filler display and the
                            // toolbar toggle together so they agree. Convert.ToBoolean accepts
                            // True or false in any letter case; any other text throws and ends the
                            // attribute loop.
                            case "AutoSetFillers":
                                string autoSet = spa.Value.ToString() ?? "true";
                                if (Convert.ToBoolean(autoSet))
                                {
                                    this.DesignPanel.ShowFillers = true;
                                    this.btnShowFillers.IsChecked = true;
                                }
                                else
                                {
                                    this.DesignPanel.ShowFillers = false;
                                    this.btnShowFillers.IsChecked = false;
                                }

                                break;
                            // Collar, hardware and EHW counts are stored exactly as read, with
                            // EHW_Override kept in its own field beside EHW_Count.
                            case "CollarCount":
                                this.KCD_Data.CollarCount = System.Convert.ToInt32(spa.Value);
                                break;
                            case "CollarCountR35":
                                this.KCD_Data.CollarCountR35 = System.Convert.ToInt32(spa.Value);
                                break;
                            case "DTD_HW2_Count":
                                this.KCD_Data.DTD_HW2_Count = System.Convert.ToInt32(spa.Value);
                                break;
                            case "DTD_HW3_Count":
                                this.KCD_Data.DTD_HW3_Count = System.Convert.ToInt32(spa.Value);
                                break;
                            case "EHW":
                                this.KCD_Data.EHW_Count = System.Convert.ToInt32(spa.Value);
                                break;
                            case "EHW_Override":
                                this.KCD_Data.EHW_Count_Override = System.Convert.ToInt32(spa.Value);
                                break;
                            case "PostMaterial":
                                this.KCD_Data.PostMaterial = spa.Value.ToString();
                                break;
                        }
                    }

                    // After every attribute is read, a product type other than Structure (compared
                    // without case) forces system type None, steel posts and in-ground mounting,
                    // replacing what the file said. If ProductType is null, ToUpper throws and the
                    // catch logs it, skipping these defaults.
                    if (this.KCD_Data.ProductType.ToUpper() != "STRUCTURE")
                    {
                        this.KCD_Data.SystemType = "None";
                        this.KCD_Data.PostMaterial = "Steel";
                        this.KCD_Data.MountingType = "In_Ground";
                    }

                    BrushColor = null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // A design tab element without a DesignLock element reads no lock, in merge mode
                // as in an open.
                var dl = designTabElement.Elements("DesignLock");

                // When merging, the lock element must have exactly two attributes, read by
                // position: the first holds the price token and the second the date token,
                // whatever their names. Nothing in this branch is caught locally, so a token that
                // does not decrypt or split as expected fails the whole load through the outer
                // catch.
                if (Merging)
                {
                    if (dl.Count() != 0 && dl.First().Attributes().ToList().Count() == 2)
                    {
                        var atts = dl.First().Attributes().ToList();

                        // Both values must be non-empty. Otherwise neither is read, both flags
                        // stay false, and the lock checks at the end turn the lock off.
                        if (atts[0].Value != string.Empty && atts[1].Value != string.Empty)
                        {
                            string dueAttr = atts[0].Value;
                            // Tokens decrypt with the first 11 characters of the configured salt,
                            // and Substring throws if the salt is shorter. The result is split on
                            // ~ into parts read by position: 0 is the price or date, 1 the
                            // structure number, 2 the system type.
                            var dplock = Utilities.Security.Decrypt(dueAttr, this.MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                            var dplockS = dplock.Split('~');
                            var lockPrice = dplockS[0].ToString();
                            LockedPrice = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(lockPrice));
                            // The price is accepted only when parts 1 and 2 equal the structure
                            // number and system type read from StructureProperties, so those
                            // properties must be loaded first. A price saved for S100 and checked
                            // against a tab now holding S200 leaves haveLockPrice false and
                            // LockPrice unchanged.
                            if (lockPrice != string.Empty && dplockS[1].ToString() == this.KCD_Data.StructureNumber && dplockS[2].ToString() == this.KCD_Data.SystemType)
                            {
                                this.LockPrice = Convert.ToDouble(lockPrice);

                                if (DEBUG) Console.WriteLine("Reading Lock Price> " + this.LockPrice.ToString());
                                if (this.MainWindow.Debug)
                                    this.MainWindow.WriteToMainWindow("Reading Lock Price> " + this.LockPrice.ToString(), Brushes.Transparent);

                                haveLockPrice = true;
                            }

                            // The date token goes through the same decrypt, split and match steps;
                            // lockdate keeps the decrypted date even when the match fails.
                            string dutAttr = atts[1].Value;
                            var dtlock = Utilities.Security.Decrypt(dutAttr, this.MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                            var dtlockS = dtlock.Split('~');
                            var lockDate = dtlockS[0].ToString();
                            lockdate = lockDate;
                            if (lockDate != string.Empty && dtlockS[1].ToString() == this.KCD_Data.StructureNumber && dtlockS[2].ToString() == this.KCD_Data.SystemType)
                            {
                                this.LockDate = lockDate;

                                if (DEBUG) Console.WriteLine("Reading Lock Date> " + this.LockDate);
                                if (this.MainWindow.Debug)
                                    this._MainWindow.WriteToMainWindow("Reading Lock Date> " + this.LockDate, Brushes.Transparent);

                                haveUnlockDate = true;
                            }

                            dueAttr = null;
                            dplock = null;
                            dplockS = null;
                            lockPrice = null;
                            dutAttr = null;
                            dtlock = null;
                            dtlockS = null;
                            lockDate = null;
                        }

                        atts = null;
                    }
                }
                else
                {
                    // Outside merging, attributes are matched by name, LockValue and LockDate, in
                    // any order, and each token needs five parts, with parts 3 and 4 compared
                    // against the current project's name and number. An exception, such as
                    // indexing a part the token lacks, is only logged and ends the attribute loop,
                    // so a LockDate after a failing LockValue is not read.
                    try
                    {
                        if (dl.Count() != 0)
                        {
                            foreach (var dla in dl.First().Attributes())
                            {
                                switch (dla.Name.LocalName)
                                {
                                    case "LockValue":
                                        // An empty LockValue is skipped, which leaves
                                        // haveLockPrice false.
                                        if (dla.Value != string.Empty)
                                        {
                                            string dueAttr = dla.Value;
                                            var dplock = Utilities.Security.Decrypt(dueAttr, this.MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                                            var dplockS = dplock.Split('~');
                                            var lockPrice = dplockS[0].ToString();
                                            LockedPrice = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(lockPrice));
                                            // A lock saved under project Park A, number 17, stops
                                            // matching once the project properties say Park B, so
                                            // haveLockPrice becomes false even though the
                                            // structure itself is unchanged.
                                            if (lockPrice != string.Empty && dplockS[1].ToString() == this.KCD_Data.StructureNumber && dplockS[2].ToString() == this.KCD_Data.SystemType && dplockS[3].ToString() == ProjectProperties.Instance.ProjectName && dplockS[4].ToString() == ProjectProperties.Instance.ProjectNumber)
                                            {
                                                this.LockPrice = Convert.ToDouble(lockPrice);

                                                if (DEBUG) Console.WriteLine("Reading Lock Price> " + this.LockPrice.ToString());
                                                if (this.MainWindow.Debug)
                                                    this._MainWindow.WriteToMainWindow("Reading Lock Price> " + this.LockPrice.ToString(), Brushes.Transparent);

                                                haveLockPrice = true;
                                            }
                                            else
                                            {
                                                if (_Update)
                                                {
                                                    MessageBox.Show($"DesignLock Error. The DesignLock price value is invalid.\nLock Price: {dplockS[0].ToString()}\nStructure #: {dplockS[1].ToString()}\nSystem Type: {dplockS[2].ToString()}\nProject Name: {dplockS[3].ToString()}\nProject #: {dplockS[4].ToString()}");
                                                }
                                                // haveLockPrice is cleared explicitly, so a
                                                // mismatched price counts as unverified in the lock
                                                // checks at the end.
                                                haveLockPrice = false;
                                            }

                                            dueAttr = null;
                                            dplock = null;
                                            dplockS = null;
                                            lockPrice = null;
                                        }

                                        break;
                                    case "LockDate":
                                        if (dla.Value != string.Empty)
                                        {
                                            string dutAttr = dla.Value;
                                            var dtlock = Utilities.Security.Decrypt(dutAttr, this.MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                                            var dtlockS = dtlock.Split('~');
                                            var lockDate = dtlockS[0].ToString();
                                            lockdate = lockDate;
                                            // The date must match the same five parts as the
                                            // price; lockdate has already been set, so the unlock
                                            // messages can still quote it when this check fails.
                                            if (lockDate != string.Empty && dtlockS[1].ToString() == this.KCD_Data.StructureNumber && dtlockS[2].ToString() == this.KCD_Data.SystemType && dtlockS[3].ToString() == ProjectProperties.Instance.ProjectName && dtlockS[4].ToString() == ProjectProperties.Instance.ProjectNumber)
                                            {
                                                this.LockDate = lockDate;

                                                if (DEBUG) Console.WriteLine("Reading Lock Date> " + this.LockDate);
                                                if (this.MainWindow.Debug)
                                                    this._MainWindow.WriteToMainWindow("Reading Lock Date> " + this.LockDate, Brushes.Transparent);

                                                haveUnlockDate = true;
                                            }
                                            else
                                            {
                                                if (_Update)
                                                {
                                                    MessageBox.Show($"DesignLock Error. The DesignLock date value is invalid.\nLock Date: {dtlockS[0].ToString()}\nStructure #: {dtlockS[1].ToString()}\nSystem Type: {dtlockS[2].ToString()}\nProject Name: {dtlockS[3].ToString()}\nProject #: {dtlockS[4].ToString()}");
                                                }
                                                haveUnlockDate = false;
                                            }

                                            dutAttr = null;
                                            dtlock = null;
                                            dtlockS = null;
                                            lockDate = null;
                                        }

                                        break;
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                }

                // Pricing Overrides
                try
                {

                    // Price overrides come in two saved layouts, told apart by the first
                    // PriceOverrides element: a Total attribute marks the per-field layout, and a
                    // Data attribute the packed one. Every value passes through Security.Decrypt
                    // with the same literal key. An exception in either layout is only logged, and
                    // overrides already added are kept.
                    var po = designTabElement.Elements("PriceOverrides");
                    if (po.Count() != 0 && po.First().Attribute("Total") != null)
                    {
                        XAttribute esAttr = po.First().Attribute("Total");
                        var sel = 0.0;
                        var reCo = "0";
                        if (po.First().Attribute("CostPercent") != null)
                            reCo = Utilities.Security.Decrypt(po.First().Attribute("CostPercent").Value, "YOUR_PRICE_DATA_KEY");

                        sel = System.Convert.ToDouble(reCo);

                        var reCo2 = string.Empty;
                        if (po.First().Attribute("CostCode") != null)
                            reCo2 = Utilities.Security.Decrypt(po.First().Attribute("CostCode").Value, "YOUR_PRICE_DATA_KEY");

                        // Elements on the sequence po yields the LineItem children of every
                        // PriceOverrides element, not only those of the first.
                        foreach (var p in po.Elements("LineItem"))
                        {
                            // Each line item becomes one PricingOverride tagged with this tab's
                            // final header name, including any time suffix added above.
                            PlayDesignerData.PricingOverride pO = new PlayDesignerData.PricingOverride();
                            pO.DesignTab = designTabName;

                            var desc = string.Empty;
                            if (p.Attribute("Description") != null)
                                desc = Utilities.Security.Decrypt(p.Attribute("Description").Value, "YOUR_PRICE_DATA_KEY");

                            pO.Description = desc;

                            // A missing Override or Percent defaults to 0, and TryParse also gives
                            // 0 for decrypted text that is not a number.
                            var ovvr = "0";
                            if (p.Attribute("Override") != null)
                                ovvr = Utilities.Security.Decrypt(p.Attribute("Override").Value, "YOUR_PRICE_DATA_KEY");

                            double newPriceVal = 0.0;
                            double.TryParse(ovvr, out newPriceVal);
                            pO.Override = newPriceVal;


                            var pct = string.Empty;
                            if (p.Attribute("Percent") != null)
                                pct = Utilities.Security.Decrypt(p.Attribute("Percent").Value, "YOUR_PRICE_DATA_KEY");

                            double newPricePer = 0.0;
                            double.TryParse(pct, out newPricePer);
                            pO.Percent = newPricePer;

                            // Cost percent and cost code go only onto the first line item, and
                            // only when the cost percent is not 0. The test compares by reference,
                            // and Elements returns the same XElement objects each time, so it
                            // matches exactly one item. With CostPercent 12 and three items, item
                            // one gets 12 and the code, and items two and three keep the
                            // PricingOverride defaults.
                            if (sel != 0 && p == po.Elements("LineItem").First())
                            {
                                pO.CostPercent = sel;
                                pO.CostCode = reCo2;
                            }

                            this.PricingOverrides.Add(pO);
                        }

                        esAttr = null;
                        reCo = null;
                        reCo2 = null;
                    }
                    else if (po.Count() != 0 && po.First().Attribute("Data") != null)
                    {

                        var selCost = 0.0;

                        var reCo = "0";

                        var percent = 0.0;

                        var reCoPercent = "0";

                        string selCode = string.Empty;

                        // In the packed layout, Data decrypts to five fields separated by |, and
                        // fields 2, 3 and 4 are each decrypted again, with 3 giving the cost
                        // percent and 4 the cost code. Fields 0 and 1 are not read, and any other
                        // field count leaves the percent at 0 and the code empty.
                        string newStr = Utilities.Security.Decrypt(po.First().Attribute("Data").Value, "YOUR_PRICE_DATA_KEY");
                        if (newStr != string.Empty)
                        {
                            List<string> newList = newStr.Split('|').ToList();
                            if (newList.Count == 5)
                            {
                                var leftStr = newList[0];
                                var middleStr = newList[1];
                                var rightStr1 = newList[2];
                                var rightStr2 = newList[3];
                                var rightStr3 = newList[4];

                                reCo = Utilities.Security.Decrypt(rightStr1, "YOUR_PRICE_DATA_KEY");

                                double newPriceVal = 0.0;
                                double.TryParse(reCo, out newPriceVal);

                                selCost = newPriceVal;

                                reCoPercent = Utilities.Security.Decrypt(rightStr2, "YOUR_PRICE_DATA_KEY");

                                double newPriceValPercent = 0.0;
                                double.TryParse(reCoPercent, out newPriceValPercent);

                                percent = newPriceValPercent;

                                selCode = Utilities.Security.Decrypt(rightStr3, "YOUR_PRICE_DATA_KEY");

                            }
                        }

                        // Line items use the same packing: Data decrypts to five fields, and
                        // fields 2, 3 and 4 decrypt to description, override and percent. An item
                        // whose data does not split into exactly five fields is skipped. An item
                        // with no Data, or with data that decrypts to empty text, is still added
                        // with defaults. Unlike the first layout, every item gets the cost percent
                        // and code.
                        foreach (var p in po.Elements("LineItem"))
                        {
                            PlayDesignerData.PricingOverride pO = new PlayDesignerData.PricingOverride();
                            pO.DesignTab = designTabName;

                            var pozdata = string.Empty;
                            if (p.Attribute("Data") != null)
                                pozdata = Utilities.Security.Decrypt(p.Attribute("Data").Value, "YOUR_PRICE_DATA_KEY");

                            if (pozdata != string.Empty)
                            {
                                List<string> newList = pozdata.Split('|').ToList();
                                if (newList.Count != 5)
                                    continue;

                                var leftStr = newList[0];
                                var middleStr = newList[1];
                                var rightStr1 = newList[2];
                                var rightStr2 = newList[3];
                                var rightStr3 = newList[4];

                                pO.Description = Utilities.Security.Decrypt(rightStr1, "YOUR_PRICE_DATA_KEY");

                                var pricValo = Utilities.Security.Decrypt(rightStr2, "YOUR_PRICE_DATA_KEY");

                                double newPriceVal = 0.0;
                                double.TryParse(pricValo, out newPriceVal);

                                pO.Override = newPriceVal;


                                var pricPer = Utilities.Security.Decrypt(rightStr3, "YOUR_PRICE_DATA_KEY");

                                double newPricePer = 0.0;
                                double.TryParse(pricPer, out newPricePer);

                                pO.Percent = newPricePer;
                                pO.CostPercent = percent;
                                pO.CostCode = selCode;
                            }
                            this.PricingOverrides.Add(pO);
                        }

                        selCost = 0.0;
                        reCo = "0";
                        percent = 0.0;
                        reCoPercent = "0";
                        selCode = string.Empty;
                        newStr = null;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                //COLOR RELATED ELEMENTS
                string baseColorScheme = "None";

                // The base scheme name stays None when there is no ColorScheme element or it has
                // no BaseColorScheme; a name not found in ColorManager's dictionary leaves the
                // tab's existing scheme object in place.
                if (designTabElement.Element("ColorScheme") != null)
                {
                    if (designTabElement.Element("ColorScheme").Attribute("BaseColorScheme") != null)
                        baseColorScheme = designTabElement.Element("ColorScheme").Attribute("BaseColorScheme").Value;
                }

                this.KCD_Data.BaseColorScheme = baseColorScheme;

                // csPrefixes is a deferred query over every descendant of every ColorScheme
                // element, and each of those is expected to carry Prefix and Color attributes.
                var csPrefixes = from element in designTabElement.Elements("ColorScheme").Descendants()
                                 select element;

                this.KCD_Data.ColorScheme.Name = "KCD";

                // For a known base scheme, the tab's scheme is replaced by the result of Clone()
                // on the named scheme, and the saved prefix colours below are applied over it.
                if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(this.KCD_Data.BaseColorScheme))
                    this.KCD_Data.ColorScheme = ColorManager.Instance.ColorSchemeDictionary[this.KCD_Data.BaseColorScheme].Clone() as
                        ColorScheme;

                // prefixList records each prefix the file sets, so that prefixes of the default
                // scheme the file never mentions can be found afterwards.
                List<string> prefixList = new List<string>();

                // A descendant without Prefix or Color throws a NullReferenceException; this loop
                // has no local catch, so that fails the whole load.
                foreach (var c in csPrefixes)
                {
                    ColorSetting cs = new ColorSetting();

                    string prefix = c.Attribute("Prefix").Value;
                    if (!prefixList.Contains(prefix)) prefixList.Add(prefix);

                    if (DEBUG) Console.WriteLine("Reading Prefix> " + prefix + ", ");
                    string color = c.Attribute("Color").Value;
                    // The spelling Burgandy is mapped to Burgundy, and underscores become spaces,
                    // so Forest_Green is passed to UpdateScheme as Forest Green.
                    if (color == "Burgandy") color = "Burgundy";
                    if (DEBUG) Console.WriteLine("Color Name> " + color);

                    if (color.Contains("_"))
                    {
                        string tempStr = color.Replace("_", " ");
                        color = tempStr;
                    }

                    this.KCD_Data.ColorScheme.UpdateScheme(prefix, color);
                }

                try
                {
                    // Each prefix of the default scheme that the file did not set, other than
                    // GroundColor_, is recorded in _MissingPrefixes by setting name and then
                    // passed to UpdateScheme with an empty colour name. _MissingPrefixes is a
                    // field, so entries it already held are applied too. Adding a second setting
                    // under a name already stored throws, and the bare catch only prints a line.
                    var defaultColorName = ColorManager.Instance.DefaultColorScheme.Name;

                    if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(defaultColorName))
                    {
                        var temp = string.Empty;

                        foreach (ColorableItem c in (List<ColorSetting>)ColorManager.Instance.ColorSchemeDictionary[defaultColorName])
                        {

                            if (!prefixList.Contains(c.Prefix))
                            {
                                if (!this._MissingPrefixes.Values.Contains(c.Prefix) && c.Prefix != "GroundColor_")
                                {
                                    this._MissingPrefixes.Add(c.Name, c.Prefix);
                                    temp += string.Format("{0}\n", c.Prefix);
                                }

                            }
                        }

                        if (this._MissingPrefixes.Count > 0)
                        {
                            foreach (var p in this._MissingPrefixes.Values)
                            {
                                ColorSetting cs = new ColorSetting();

                                string newStr = string.Empty;

                                this.KCD_Data.ColorScheme.UpdateScheme(p, newStr);
                            }
                        }

                        temp = null;
                    }

                    defaultColorName = null;
                }
                catch
                {
                    System.Console.WriteLine("Error updating prefixes in KCD Color Scheme");
                }

                // The ground colour is first set to the light gray pair, so a file without a
                // GroundColor element still has a defined colour and name.
                var groundColor = designTabElement.Element("GroundColor");
                // default 1st;
                this._groundColor = GraphicsHelper.Converter.GetColorFromHexString("#FFD3D3D3");
                this._groundColorName = "Light Gray";

                if (groundColor != null)
                {
                    // With a GroundColor element, ColorManager maps its text to the colour used,
                    // and the same text becomes the colour name.
                    this._groundColor = ColorManager.Instance.GetGroundColor(groundColor.Value);
                    this._groundColorName = groundColor.Value;
                }

                if (this.MainWindow.Debug) this._MainWindow.WriteToMainWindow("Ground Color> " + this._groundColor.ToString(), Brushes.Transparent);

                if (DEBUG) Console.WriteLine("Ground Color> " + this._groundColor.ToString());

                #region UnderlayImage

                if (this.MainWindow.Debug) this._MainWindow.WriteToMainWindow("Loading Underlay Image...", Brushes.Transparent);

                // The underlay is optional. GraphicsHelper turns the ImageStream text into bytes.
                // ScaleFactor is required: without it Element returns null, .Value throws and the
                // load fails. Both numbers use Double.Parse with the current culture. Opacity is
                // optional; when it is absent, the image uses whatever _underlayOpacity already
                // held.
                if (designTabElement.Element("UnderlayImage") != null)
                {
                    var bytes = GraphicsHelper.Imaging.ConvertStringToImage(designTabElement.Element("UnderlayImage").Element("ImageStream").Value);

                    _underlayScaleFactor = Double.Parse(designTabElement.Element("UnderlayImage").Element("ScaleFactor").Value);

                    if (designTabElement.Element("UnderlayImage").Element("Opacity") != null)
                        _underlayOpacity = Double.Parse(designTabElement.Element("UnderlayImage").Element("Opacity").Value);

                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.StreamSource = new MemoryStream(bytes.ToArray());
                    bmp.EndInit();

                    Image img = new Image();
                    img.Source = bmp;
                    img.Opacity = _underlayOpacity;
                    // The scale goes in LayoutTransform, so UnderlayGrid lays the image out at its
                    // scaled size: a ScaleFactor of 0.5 gives an image half the bitmap's width and
                    // height.
                    img.LayoutTransform = new ScaleTransform(_underlayScaleFactor, _underlayScaleFactor);
                    // The image is added to UnderlayGrid without clearing its existing children.
                    this.UnderlayGrid.Children.Add(img);
                    bytes = null;
                    bmp = null;
                    img = null;
                }
                #endregion

                // The replacement log has to be loaded before the component loop, because
                // WasRenamed and the replacement file names both come from
                // MainWindow.ReplacementLogXML.
                this.MainWindow.GetReplacementLogFromXML();

                var c2d = from element in designTabElement.Elements("Component2D")
                          select element;

                string[] componentsToProcess = { "POSTS", "POST CAPS", "FILLERS" };

                List<Component2D> components = new List<Component2D>();

                var c2DSortedElements = c2d;

                // brokenComponents collects components whose loaded position is NaN,NaN; they are
                // never added to the panel and are reported together after the loop.
                List<Component2D> brokenComponents = new List<Component2D>();

                // Each saved Component2D element goes through the same steps. The file name is
                // resolved through the replacement log, a current library copy is made available
                // locally, and the element's insertion point, transform and post positions are
                // rewritten to match it. Then Load runs, mounting and height are reconciled, and
                // attachments, colours and eliminated posts are hooked up. An exception anywhere
                // in an iteration lists the file name as missing.
                foreach (var c2delem in c2DSortedElements)
                {
                    double previousRotation = 0.0;
                    string newStandardAttachment = string.Empty;

                    try
                    {
                        _FilenameWaitIndicator = c2delem.Element("FileName").Value;

                        // File names containing any character from Path.GetInvalidFileNameChars,
                        // or equal to . or .., are listed as missing and skipped before they are
                        // used in a library path or download folder. For example, ..\Slides\S1 is
                        // rejected for its backslash, while S1-Slide passes.
                        if (!IsPlainComponentName(_FilenameWaitIndicator))
                        {
                            if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                missingComponentList.Add(_FilenameWaitIndicator);

                            continue;
                        }

                        // A name in the replacement log counts as renamed. WasSwung is true only
                        // for names that are not renamed and appear in SwingSubXML, so a name
                        // found in both logs is handled as renamed.
                        bool WasRenamed = this.MainWindow.ReplacementLogXML.ContainsKey(_FilenameWaitIndicator);
                        bool WasSwung = !WasRenamed && this._MainWindow.SwingSubXML.ContainsKey(_FilenameWaitIndicator);

                        string TestPath = string.Empty;

                        // For a renamed component, the family lookup uses the replacement's new
                        // file name. LoadComponentFamily returns the family text held in TestPath;
                        // empty or ERROR sends the file name to the missing list in the else at
                        // the end of this if.
                        if (WasRenamed)
                        {
                            var fname = c2delem.Element("FileName").Value;
                            TestPath = ComponentDataDictionary.Instance.LoadComponentFamily(this.MainWindow.ReplacementLogXML[fname].NewFileName);
                        }
                        else
                            TestPath = ComponentDataDictionary.Instance.LoadComponentFamily(c2delem.Element("FileName").Value);

                        if (TestPath != string.Empty && TestPath != "ERROR")
                        {
                            this.PopulateLibraryTreeItem(TestPath);

                            if (_CheckForModelUpdate)
                            {
                                // Names containing Filler or Cap are not echoed to the output
                                // pane.
                                if (!_FilenameWaitIndicator.Contains("Filler") && !_FilenameWaitIndicator.Contains("Cap"))
                                    this._MainWindow.WriteToMainWindow(_FilenameWaitIndicator, Brushes.Transparent);
                            }

                            // Each branch below replaces this instance with the library component
                            // it loads.
                            Component2D component2D = new Component2D();

                            // A renamed component that is not in SwingSubXML is loaded under its
                            // new name without a revision check. The new part number and file name
                            // are written back into the saved element, so the element that Load
                            // reads later carries them.
                            if (WasRenamed && !this._MainWindow.SwingSubXML.ContainsKey(_FilenameWaitIndicator))
                            {
                                string newFilename = this.MainWindow.ReplacementLogXML[_FilenameWaitIndicator].NewFileName;

                                component2D = Utilities.Utilities.LoadComponent2D(newFilename, this._LibraryPath);
                                _PartNumber = component2D.PartNumber;
                                c2delem.Element("PartNumber").Value = _PartNumber;
                                _FilenameWaitIndicator = newFilename;
                                c2delem.Element("FileName").Value = newFilename;
                                _InsertionPoint = component2D.InsertionPoint;
                            }
                            else
                            {
                                // familyFound is empty when the dictionary has no entry for the
                                // name, which makes localPath LIBRARY\\name\ directly under the
                                // support path. Every existence check in this branch, including
                                // those after a download, uses localPath.
                                var familyFound = ComponentDataDictionary.Instance.ContainsKey(_FilenameWaitIndicator) ? ComponentDataDictionary.Instance[_FilenameWaitIndicator].Family : string.Empty;

                                string localPath = this._SupportPath + "LIBRARY\\" + familyFound + "\\" + _FilenameWaitIndicator + "\\";

                                // A local copy counts only when both the 2D and the 3D xaml files
                                // exist.
                                if (File.Exists(localPath + _FilenameWaitIndicator + ".xaml")
                                    && File.Exists(localPath + _FilenameWaitIndicator + "-3D.xaml"))
                                { //if local component is found then assign it

                                    component2D = Utilities.Utilities.LoadComponent2D(_FilenameWaitIndicator, this._LibraryPath);

                                    if (component2D != null)
                                    {
                                        _InsertionPoint = component2D.InsertionPoint;

                                        // Revisions are compared as integers: local 3 against
                                        // dictionary 5 marks the local copy as older. A revision
                                        // that is not a plain integer, such as 3(a), makes
                                        // Convert.ToInt32 throw, and the catch at the end of the
                                        // iteration lists the component as missing.
                                        int localRev = Convert.ToInt32(component2D.Revision);
                                        int remoteRev = Convert.ToInt32(ComponentDataDictionary.Instance[component2D.FileName].Revision);

                                        // A negative revision on either side skips the comparison,
                                        // and the local copy is used as loaded.
                                        if (localRev >= 0 && remoteRev >= 0)
                                        {
                                            if (localRev < remoteRev)
                                            {
                                                try
                                                {
                                                    // Only REP users whose library is LOCAL refresh an
                                                    // older component. For everyone else the component
                                                    // is listed as missing, both revisions are recorded,
                                                    // and it is not loaded at all.
                                                    if (PDU.Instance.UserType.ToUpper() == "REP" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                                                    {
                                                        try
                                                        {
                                                            // A failure deleting the jpg is ignored. A failure
                                                            // deleting either xaml file goes to the catch below,
                                                            // which lists the component as missing.
                                                            File.Delete(localPath + _FilenameWaitIndicator + ".jpg");
                                                        }
                                                        catch { }

                                                        File.Delete(localPath + _FilenameWaitIndicator + ".xaml");
                                                        File.Delete(localPath + _FilenameWaitIndicator + "-3D.xaml");

                                                        // Remote folders use forward slashes, /Family/Name/,
                                                        // while local folders use backslashes under
                                                        // _LibraryPath; the library, family and component
                                                        // folders are created one after another when absent.
                                                        var componentRemoteFolder = "/" + familyFound + "/" + _FilenameWaitIndicator + "/";
                                                        var libraryPath = this._LibraryPath;
                                                        var componentLocalFolder = libraryPath + familyFound + "\\" + _FilenameWaitIndicator + "\\";
                                                        var localXaml = componentLocalFolder + _FilenameWaitIndicator + ".xaml";
                                                        var remoteXaml = _FilenameWaitIndicator + ".xaml";
                                                        var remote3DXaml = _FilenameWaitIndicator + "-3D.xaml";
                                                        var jpg = _FilenameWaitIndicator + ".jpg";

                                                        if (!Directory.Exists(libraryPath)) Directory.CreateDirectory(libraryPath);
                                                        if (!Directory.Exists(libraryPath + familyFound)) Directory.CreateDirectory(libraryPath + familyFound);
                                                        if (!Directory.Exists(libraryPath + familyFound + "\\" + _FilenameWaitIndicator)) Directory.CreateDirectory(libraryPath + familyFound + "\\" + _FilenameWaitIndicator);

                                                        if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}.xaml", Brushes.Transparent);

                                                        // The downloads are awaited one at a time: the 2D
                                                        // xaml, then the 3D xaml, then the jpg. Families
                                                        // whose name contains POSTS, in any letter case, get
                                                        // no jpg. Control returns to the dispatcher during
                                                        // each await while the rest of the load waits.
                                                        await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remoteXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                                        if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}-3D.xaml", Brushes.Transparent);

                                                        await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remote3DXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                                        if (!familyFound.ToUpper().Contains("POSTS"))
                                                        {
                                                            if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}.jpg", Brushes.Transparent);

                                                            await DesignTabFunctions.DownloadLibraryComponent(MainWindow, jpg, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);
                                                        }

                                                        // The refreshed component is used only if both xaml
                                                        // files now exist at localPath; otherwise it is
                                                        // listed as missing and the iteration ends here.
                                                        if (File.Exists(localPath + _FilenameWaitIndicator + ".xaml")
                                                            && File.Exists(localPath + _FilenameWaitIndicator + "-3D.xaml"))
                                                        {
                                                            component2D = Utilities.Utilities.LoadComponent2D(_FilenameWaitIndicator, this._LibraryPath);
                                                            _InsertionPoint = component2D.InsertionPoint;
                                                        }
                                                        else
                                                        {
                                                            if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                                            {
                                                                missingComponentList.Add(_FilenameWaitIndicator);
                                                                Console.WriteLine($"Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                                            }

                                                            continue;
                                                        }

                                                        componentRemoteFolder = null;
                                                        libraryPath = null;
                                                        componentLocalFolder = null;
                                                        localXaml = null;
                                                        remoteXaml = null;
                                                        remote3DXaml = null;
                                                        jpg = null;
                                                    }
                                                    else
                                                    {
                                                        if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                                        {
                                                            missingComponentList.Add(_FilenameWaitIndicator);
                                                            ComponentRevisionInformation.Add(_FilenameWaitIndicator, string.Format("{0}\n   ComponentData Rev: {1}, KCD Saved Rev: {2}", _FilenameWaitIndicator, component2D.Revision, ComponentDataDictionary.Instance[_FilenameWaitIndicator].Revision));
                                                            Console.WriteLine($"Missing File - Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                                            Console.WriteLine($"   ComponentData Revision: {component2D.Revision}, KCD Revision: {ComponentDataDictionary.Instance[_FilenameWaitIndicator].Revision}");
                                                        }

                                                        continue;
                                                    }
                                                }
                                                catch
                                                {
                                                    if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                                    {
                                                        missingComponentList.Add(_FilenameWaitIndicator);
                                                        ComponentRevisionInformation.Add(_FilenameWaitIndicator, string.Format("{0}\n   ComponentData Rev: {1}, KCD Saved Rev: {2}", _FilenameWaitIndicator, component2D.Revision, ComponentDataDictionary.Instance[_FilenameWaitIndicator].Revision));
                                                        Console.WriteLine($"(Catch) Missing File - Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                                        Console.WriteLine($"   ComponentData Revision: {component2D.Revision}, KCD Revision: {ComponentDataDictionary.Instance[_FilenameWaitIndicator].Revision}");
                                                    }

                                                    continue;
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (PDU.Instance.UserType.ToUpper() == "REP" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                                            {
                                                var componentRemoteFolder = "/" + familyFound + "/" + _FilenameWaitIndicator + "/";
                                                var libraryPath = this._LibraryPath;
                                                var componentLocalFolder = libraryPath + familyFound + "\\" + _FilenameWaitIndicator + "\\";
                                                var remoteXaml = _FilenameWaitIndicator + ".xaml";
                                                var remote3DXaml = _FilenameWaitIndicator + "-3D.xaml";
                                                var jpg = _FilenameWaitIndicator + ".jpg";

                                                if (!Directory.Exists(libraryPath)) Directory.CreateDirectory(libraryPath);
                                                if (!Directory.Exists(libraryPath + familyFound)) Directory.CreateDirectory(libraryPath + familyFound);
                                                if (!Directory.Exists(libraryPath + familyFound + "\\" + _FilenameWaitIndicator)) Directory.CreateDirectory(libraryPath + familyFound + "\\" + _FilenameWaitIndicator);

                                                if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}.xaml", Brushes.Transparent);

                                                await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remoteXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                                if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}-3D.xaml", Brushes.Transparent);

                                                await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remote3DXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                                if (!familyFound.ToUpper().Contains("POSTS"))
                                                {
                                                    if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}.jpg", Brushes.Transparent);

                                                    await DesignTabFunctions.DownloadLibraryComponent(MainWindow, jpg, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);
                                                }

                                                if (File.Exists(localPath + _FilenameWaitIndicator + ".xaml")
                                                    && File.Exists(localPath + _FilenameWaitIndicator + "-3D.xaml"))
                                                {
                                                    component2D = Utilities.Utilities.LoadComponent2D(_FilenameWaitIndicator, this._LibraryPath);
                                                    _InsertionPoint = component2D.InsertionPoint;
                                                }
                                                else
                                                {
                                                    if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                                    {
                                                        missingComponentList.Add(_FilenameWaitIndicator);
                                                        Console.WriteLine($"Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                                    }

                                                    continue;
                                                }

                                                componentRemoteFolder = null;
                                                libraryPath = null;
                                                componentLocalFolder = null;
                                                remoteXaml = null;
                                                remote3DXaml = null;
                                                jpg = null;
                                            }
                                            else
                                            {
                                                if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                                {
                                                    missingComponentList.Add(_FilenameWaitIndicator);
                                                    Console.WriteLine($"Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                                }

                                                continue;
                                            }
                                        }
                                        catch
                                        {
                                            if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                            {
                                                missingComponentList.Add(_FilenameWaitIndicator);
                                                Console.WriteLine($"Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                            }

                                            continue;
                                        }
                                    }
                                }
                                else
                                { //otherwise download it to the local library
                                    try
                                    {
                                        if (PDU.Instance.UserType.ToUpper() == "REP" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                                        {
                                            var componentRemoteFolder = "/" + familyFound + "/" + _FilenameWaitIndicator + "/";
                                            var libraryPath = this._LibraryPath;
                                            var componentLocalFolder = libraryPath + familyFound + "\\" + _FilenameWaitIndicator + "\\";
                                            var remoteXaml = _FilenameWaitIndicator + ".xaml";
                                            var remote3DXaml = _FilenameWaitIndicator + "-3D.xaml";
                                            var jpg = _FilenameWaitIndicator + ".jpg";

                                            if (!Directory.Exists(libraryPath)) Directory.CreateDirectory(libraryPath);
                                            if (!Directory.Exists(libraryPath + familyFound)) Directory.CreateDirectory(libraryPath + familyFound);
                                            if (!Directory.Exists(libraryPath + familyFound + "\\" + _FilenameWaitIndicator)) Directory.CreateDirectory(libraryPath + familyFound + "\\" + _FilenameWaitIndicator);

                                            if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}.xaml", Brushes.Transparent);

                                            await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remoteXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}-3D.xaml", Brushes.Transparent);

                                            await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remote3DXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            if (!familyFound.ToUpper().Contains("POSTS"))
                                            {
                                                if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {_FilenameWaitIndicator}.jpg", Brushes.Transparent);

                                                await DesignTabFunctions.DownloadLibraryComponent(MainWindow, jpg, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);
                                            }

                                            if (File.Exists(localPath + _FilenameWaitIndicator + ".xaml")
                                                && File.Exists(localPath + _FilenameWaitIndicator + "-3D.xaml"))
                                            {
                                                component2D = Utilities.Utilities.LoadComponent2D(_FilenameWaitIndicator, this._LibraryPath);
                                                _InsertionPoint = component2D.InsertionPoint;
                                            }
                                            else
                                            {
                                                if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                                {
                                                    missingComponentList.Add(_FilenameWaitIndicator);
                                                    Console.WriteLine($"Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                                }

                                                continue;
                                            }

                                            componentRemoteFolder = null;
                                            libraryPath = null;
                                            componentLocalFolder = null;
                                            remoteXaml = null;
                                            remote3DXaml = null;
                                            jpg = null;
                                        }
                                        else
                                        {
                                            if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                            {
                                                missingComponentList.Add(_FilenameWaitIndicator);
                                                Console.WriteLine($"Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                            }

                                            continue;
                                        }
                                    }
                                    catch
                                    {
                                        if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                        {
                                            missingComponentList.Add(_FilenameWaitIndicator);
                                            Console.WriteLine($"Family Name: {familyFound}, Filename: {_FilenameWaitIndicator}");
                                        }

                                        continue;
                                    }
                                }

                                familyFound = null;
                                localPath = null;
                            }

                            // The obsolete test uses the FileName of the component actually
                            // loaded, and each hit increments both the tab's count and the main
                            // window's count.
                            if (this.IsComponentObsoleteFromFilename(component2D.FileName)) { this.MainWindow.obsoleteCount++; obsoleteCount++; }

                            if (component2D == null) continue;

                            // curAttachmentPoints keeps the library component's attachment point
                            // list from before Load, for the rebuild check in the attachment step.
                            List<AttachmentPoint> curAttachmentPoints = component2D.AttachmentPoints;
                            bool yDisplacement = true;

                            // An element saved without an InsertionPoint gets one at 0,0, and
                            // yDisplacement is cleared, so its post positions stay as saved while
                            // the insertion point itself is still replaced below.
                            if (c2delem.Element("InsertionPoint") == null)
                            {
                                var newXElement = new XElement("InsertionPoint");
                                newXElement.Value = "0,0";
                                c2delem.Add(newXElement);
                                yDisplacement = false;
                            }

                            #region Nudging
                            // The saved insertion point is read as two comma-separated numbers and
                            // the rotation as a number, both with Convert and the current culture;
                            // a missing Rotation element throws, and the component is listed as
                            // missing.
                            string[] IP = c2delem.Element("InsertionPoint").Value.ToString().Split(',');
                            var tryRotate = Convert.ToDouble(c2delem.Element("Rotation").Value);
                            Point oldIP = new Point(Convert.ToDouble(IP[0]), Convert.ToDouble(IP[1]));

                            // The displacement is the library insertion point minus the saved one.
                            // For example, library 12,8 and saved 10,5 give 2,3, so a saved post
                            // at 100,40 moves to 102,43.
                            var XDisplacement = component2D.InsertionPoint.X - oldIP.X;
                            var YDisplacement = component2D.InsertionPoint.Y - oldIP.Y;

                            // The nudging is NOT going to be optional, it's always enabled
                            bool nudgeIP = true;

                            if (nudgeIP)
                            {

                                // The render transform is recomputed from _InsertionPoint and the
                                // saved rotation, and the element's insertion point is overwritten
                                // with the library value. Load therefore reads geometry that
                                // matches the current library model.
                                c2delem.Element("RenderTransform").Value = MathHelper.Trigonometry.CalculateTransform(_InsertionPoint, tryRotate);
                                c2delem.Element("InsertionPoint").Value = String.Format("{0},{1}", component2D.InsertionPoint.X, component2D.InsertionPoint.Y);

                                // Post positions move only when the library component has post
                                // locations and the element had its own insertion point. Each
                                // PostInformation Position is shifted by the displacement and
                                // written back with Point.ToString.
                                if (component2D.PostLocations.Count > 0 && yDisplacement)
                                {
                                    //Change the Post Locations with the new nudge 

                                    var prstInfo = from comp in c2delem.Element("PostLocations").Descendants(XName.Get("PostInformation"))
                                                   select comp;

                                    foreach (var shitPost in prstInfo)
                                    {
                                        // Each position is read as two comma-separated numbers; a
                                        // value without a comma throws, and the component is
                                        // listed as missing.
                                        var strPoint = shitPost.Element("Position").Value.ToString().Split(',');
                                        Point crapPost = new Point(Convert.ToDouble(strPoint[0]), Convert.ToDouble(strPoint[1]));
                                        Point goldenPost = new Point(crapPost.X + XDisplacement, crapPost.Y + YDisplacement);
                                        shitPost.Element("Position").Value = goldenPost.ToString();
                                    }
                                }
                            }
                            else// IP doesn't match
                            {
                                if (component2D.InsertionPoint != oldIP)
                                {
                                    c2delem.Element("RenderTransform").Value = MathHelper.Trigonometry.CalculateTransform(_InsertionPoint, tryRotate);
                                    c2delem.Element("InsertionPoint").Value = String.Format("{0},{1}", component2D.InsertionPoint.X, component2D.InsertionPoint.Y);

                                    if (component2D.PostLocations.Count > 0 && yDisplacement)
                                    {
                                        //Change the Post Locations with the new nudge 

                                        var prstInfo = from comp in c2delem.Element("PostLocations").Descendants(XName.Get("PostInformation"))
                                                       select comp;

                                        foreach (var shitPost in prstInfo)
                                        {
                                            var strPoint = shitPost.Element("Position").Value.ToString().Split(',');
                                            Point crapPost = new Point(Convert.ToDouble(strPoint[0]), Convert.ToDouble(strPoint[1]));
                                            Point goldenPost = new Point(crapPost.X + XDisplacement, crapPost.Y + YDisplacement);
                                            shitPost.Element("Position").Value = goldenPost.ToString();
                                        }
                                    }
                                }
                            }

                            #endregion

                            SwingSubData swingSubInstance = null;

                            if (WasSwung && this._MainWindow.SwingSubXML.ContainsKey(_FilenameWaitIndicator))
                                swingSubInstance = this._MainWindow.SwingSubXML[_FilenameWaitIndicator];

                            // assign the dynamic assemblies here:
                            bool AssignDynamicAssemblies = false;

                            if (AssignDynamicAssemblies && WasSwung && swingSubInstance != null && swingSubInstance.Bay != string.Empty && swingSubInstance.Orientation.ToUpper() != "L")
                            {
                                string swingFilename = this.MainWindow.SwingSubXML[_FilenameWaitIndicator].Bay;

                                component2D = Utilities.Utilities.LoadComponent2D(swingFilename, this._LibraryPath);
                                _FilenameWaitIndicator = swingFilename;
                                _PartNumber = component2D.PartNumber;
                                c2delem.Element("PartNumber").Value = _PartNumber;
                                c2delem.Element("FileName").Value = swingFilename;
                                _InsertionPoint = component2D.InsertionPoint;
                            }
                            else
                            {
                                swingSubInstance = null;
                            }

                            // Load receives the element after all the rewrites above, so it sees
                            // the replacement file name, part number, insertion point, transform
                            // and shifted post positions.
                            component2D.Load(c2delem);

                            // A component whose position prints as NaN,NaN is not added: two short
                            // beeps sound and it is kept for the warning after the loop.
                            if (component2D.Position.ToString() == "NaN,NaN")
                            {
                                Console.Beep(600, 40);
                                Console.Beep(400, 40);
                                brokenComponents.Add(component2D);
                                continue;
                            }

                            // The dictionary's mounting type for the file wins over the saved
                            // mount. When it says IN_GROUND or SURFACE_MOUNT and the loaded mount
                            // differs, the mount is switched and the component recorded; NONE sets
                            // NoMesh without recording. A slide saved surface-mounted whose entry
                            // now says IN_GROUND is switched and listed, which clears the lock and
                            // may rebuild posts.
                            if (ComponentDataDictionary.Instance[_FilenameWaitIndicator].MountingType.ToUpper() == "IN_GROUND"
                                && component2D.ActiveMount != ActiveMountEnum.InGround)
                            {
                                component2D.ActiveMount = ActiveMountEnum.InGround;
                                InGroundComponents.Add(component2D);
                            }
                            else if (ComponentDataDictionary.Instance[_FilenameWaitIndicator].MountingType.ToUpper() == "SURFACE_MOUNT"
                                && component2D.ActiveMount != ActiveMountEnum.SurfaceMount)
                            {
                                component2D.ActiveMount = ActiveMountEnum.SurfaceMount;
                                SurfaceMountComponents.Add(component2D);
                            }
                            else if (ComponentDataDictionary.Instance[_FilenameWaitIndicator].MountingType.ToUpper() == "NONE")
                            {
                                component2D.ActiveMount = ActiveMountEnum.NoMesh;
                            }

                            // Posts, post caps and fillers keep their saved height. Everything
                            // else is clamped into the minimum and maximum for the tab's age
                            // range, and each bound applies only when the library defines it for
                            // that range. With a minimum of 24 and a maximum of 72, a saved 18
                            // becomes 24 and a saved 80 becomes 72.
                            var excludedFamilies = new List<string>()
                            {
                                "POSTS",
                                "POST CAPS",
                                "FILLERS"
                            };

                            if (!excludedFamilies.Contains(component2D.Family.ToUpper()))
                            {
                                if (component2D.MinDesignHeight.ContainsKey(KCD_Data.AgeRange))
                                    if (component2D.DesignHeight < component2D.MinDesignHeight[KCD_Data.AgeRange])
                                    {
                                        component2D.DesignHeight = component2D.MinDesignHeight[KCD_Data.AgeRange];
                                    }

                                if (component2D.MaxDesignHeight.ContainsKey(KCD_Data.AgeRange))
                                    if (component2D.DesignHeight > component2D.MaxDesignHeight[KCD_Data.AgeRange])
                                    {
                                        component2D.DesignHeight = component2D.MaxDesignHeight[KCD_Data.AgeRange];
                                    }

                            }

                            bool nudgingEnabled = true;

                            if (nudgingEnabled)
                            {
                                #region Decks/Bridge-Deck MatePoints Update

                                // A deck's saved MatePoints can have TopFiller and BottomFiller
                                // entries under the same ID. Both are merged into one MatePoint
                                // per ID and handed to the library mate point of that ID. A
                                // library mate point only takes a filler ID when its own is empty.
                                if (component2D.MatePoints.Count > 0 && component2D.Family.ToUpper() == "DECKS")
                                {
                                    // Only MatePoint elements that have attributes are read. Each
                                    // needs ID and Description, and for filler entries the element
                                    // text must be a Guid; a value that does not parse throws, and
                                    // the whole component is listed as missing.
                                    var mtps = from mpt in c2delem.Element("MatePoints").Descendants(XName.Get("MatePoint"))
                                               select mpt;

                                    Dictionary<Guid, MatePoint> mtElements = new Dictionary<Guid, MatePoint>();

                                    foreach (var m in mtps)
                                    {
                                        if (m.Attributes().Count() > 0)
                                        {
                                            var id = new Guid(m.Attribute("ID").Value);

                                            if (!mtElements.ContainsKey(id))
                                            {
                                                MatePoint mp = new MatePoint();
                                                mp.ID = id;

                                                // A Description other than TopFiller or BottomFiller
                                                // still creates an entry for its ID, with neither
                                                // filler set.
                                                if (m.Attribute("Description").Value == "TopFiller") mp.TopFillerID = new Guid(m.Value);
                                                else if (m.Attribute("Description").Value == "BottomFiller") mp.BottomFillerID = new Guid(m.Value);

                                                mtElements.Add(id, mp);
                                            }
                                            else
                                            {
                                                if (m.Attribute("Description").Value == "TopFiller") mtElements[id].TopFillerID = new Guid(m.Value);
                                                else if (m.Attribute("Description").Value == "BottomFiller") mtElements[id].BottomFillerID = new Guid(m.Value);
                                            }
                                        }
                                    }

                                    foreach (var mp in mtElements.Values)
                                    {
                                        // FirstOrDefault gives null for an ID that the library
                                        // component does not have, and that saved entry is then
                                        // ignored.
                                        var libraryMp = component2D.MatePoints.FirstOrDefault(p => p.ID == mp.ID);
                                        if (libraryMp == null) continue;
                                        if (libraryMp.TopFillerID == new Guid() &&
                                            mp.TopFillerID != new Guid()) libraryMp.TopFillerID = mp.TopFillerID;
                                        if (libraryMp.BottomFillerID == new Guid() &&
                                            mp.BottomFillerID != new Guid()) libraryMp.BottomFillerID = mp.BottomFillerID;
                                    }

                                    mtps = null;
                                    mtElements = null;
                                }

                                #endregion

                            }

                            // Attachment handling runs when the dictionary entry lists allowed
                            // attachments, the attachment file name is not null, and the
                            // attachment type is not No Attachment. A file name missing from the
                            // dictionary makes the indexer throw, and the host is listed as
                            // missing.
                            if (ComponentDataDictionary.Instance[component2D.FileName].AllowedAttachments.Count > 0 && component2D.AttachmentFilename != null & component2D.AttachmentType != "No Attachment")
                            {
                                string curString = string.Empty;
                                string curFamily = string.Empty;
                                Component2D attachment = new Component2D();

                                // A named attachment is loaded from the library. If that returns
                                // null and the attachment's family is known and its name passes
                                // IsPlainComponentName, its files are downloaded into the library
                                // folder and the load is tried again. The family tree item is
                                // populated only when LoadComponentFamily returns a usable family.
                                if (component2D.AttachmentFilename != null && component2D.AttachmentFilename != string.Empty)
                                {
                                    curFamily = ComponentDataDictionary.Instance.LoadComponentFamily(component2D.AttachmentFilename);

                                    if (curFamily != string.Empty && curFamily != "ERROR")
                                    {
                                        this.PopulateLibraryTreeItem(curFamily);
                                    }


                                    curString = component2D.AttachmentFilename;
                                    attachment = Utilities.Utilities.LoadComponent2D(curString, this._LibraryPath);

                                    if (attachment == null)
                                    {

                                        string curFolder = ComponentDataDictionary.Instance.ContainsKey(curString) ? ComponentDataDictionary.Instance[curString].Family : "Unknown";
                                        if (curFolder != "Unknown" && IsPlainComponentName(curString))
                                        {
                                            var componentRemoteFolder = "/" + curFolder + "/" + curString + "/";
                                            var libraryPath = this._LibraryPath;
                                            var componentLocalFolder = libraryPath + curFolder + "\\" + curString + "\\";
                                            var localXaml = componentLocalFolder + curString + ".xaml";
                                            var remoteXaml = curString + ".xaml";
                                            var remote3DXaml = curString + "-3D.xaml";
                                            var jpg = curString + ".jpg";

                                            if (!Directory.Exists(libraryPath)) Directory.CreateDirectory(libraryPath);
                                            if (!Directory.Exists(libraryPath + curFolder)) Directory.CreateDirectory(libraryPath + curFolder);
                                            if (!Directory.Exists(libraryPath + curFolder + "\\" + curString)) Directory.CreateDirectory(libraryPath + curFolder + "\\" + curString);

                                            if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {curString}.xaml", Brushes.Transparent);

                                            await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remoteXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remote3DXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            if (!curFolder.ToUpper().Contains("POSTS"))
                                                await DesignTabFunctions.DownloadLibraryComponent(MainWindow, jpg, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            attachment = Utilities.Utilities.LoadComponent2D(curString, this._LibraryPath);

                                            componentRemoteFolder = null;
                                            libraryPath = null;
                                            componentLocalFolder = null;
                                            localXaml = null;
                                            remoteXaml = null;
                                            remote3DXaml = null;
                                            jpg = null;

                                        }

                                        curFolder = null;
                                    }

                                    // A loaded attachment is marked as an attachment, takes the
                                    // host's layer, and its ID is added to the host's
                                    // DependentComponents; the attachment itself is not added to
                                    // the panel in this step.
                                    if (attachment != null)
                                    {
                                        attachment.IsAttachment = true;
                                        attachment.Layer = component2D.Layer;

                                        component2D.DependentComponents.Add(attachment.ID);
                                    }
                                }
                                else
                                {
                                    // An empty attachment file name means a standard attachment.
                                    // The Barriers family data is read,
                                    // GetStandardAttachmentFromAllowedAtachments picks the file
                                    // name, that file's own family data is read, and the
                                    // attachment is loaded, or downloaded and loaded, the same way
                                    // as a named one.
                                    ComponentDataDictionary.Instance.ReadFamilyFromXML("Barriers");

                                    curString = DesignTabFunctions.GetStandardAttachmentFromAllowedAtachments(this, component2D);
                                    var standardFamily = ComponentDataDictionary.Instance[curString].Family;

                                    ComponentDataDictionary.Instance.ReadFamilyFromXML(standardFamily);

                                    attachment = Utilities.Utilities.LoadComponent2D(curString, this._LibraryPath);

                                    if (attachment == null)
                                    {
                                        string curFolder = ComponentDataDictionary.Instance.ContainsKey(curString) ? ComponentDataDictionary.Instance[curString].Family : "Unknown";
                                        if (curFolder != "Unknown")
                                        {
                                            var componentRemoteFolder = "/" + curFolder + "/" + curString + "/";
                                            var libraryPath = this._LibraryPath;
                                            var componentLocalFolder = libraryPath + curFolder + "\\" + curString + "\\";
                                            var remoteXaml = curString + ".xaml";
                                            var remote3DXaml = curString + "-3D.xaml";
                                            var jpg = curString + ".jpg";

                                            if (!Directory.Exists(libraryPath)) Directory.CreateDirectory(libraryPath);
                                            if (!Directory.Exists(libraryPath + curFolder)) Directory.CreateDirectory(libraryPath + curFolder);
                                            if (!Directory.Exists(libraryPath + curFolder + "\\" + curString)) Directory.CreateDirectory(libraryPath + curFolder + "\\" + curString);

                                            if (_CheckForModelUpdate) this._MainWindow.WriteToMainWindow($"Downloading> {curString}.xaml", Brushes.Transparent);

                                            await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remoteXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            await DesignTabFunctions.DownloadLibraryComponent(MainWindow, remote3DXaml, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            if (!curFolder.ToUpper().Contains("POSTS"))
                                                await DesignTabFunctions.DownloadLibraryComponent(MainWindow, jpg, componentRemoteFolder, componentLocalFolder, PlayDesignerUserExt.ServerType);

                                            attachment = Utilities.Utilities.LoadComponent2D(curString, this._LibraryPath);

                                            componentRemoteFolder = null;
                                            libraryPath = null;
                                            componentLocalFolder = null;
                                            remoteXaml = null;
                                            remote3DXaml = null;
                                            jpg = null;
                                        }

                                        curFolder = null;
                                    }

                                    if (attachment != null)
                                    {
                                        attachment.IsAttachment = true;
                                        attachment.Layer = component2D.Layer;

                                        component2D.DependentComponents.Add(attachment.ID);
                                    }

                                    standardFamily = null;
                                }

                                // Attachment points are rebuilt from curAttachmentPoints, the
                                // library list captured before Load, in the case where the loaded
                                // list is shorter than that one. For example, a library with four
                                // points and a file that saved two gets all four rebuilt.
                                if (!(attachment == new Component2D() || component2D.AttachmentPoints != null) || component2D.AttachmentPoints.Count < curAttachmentPoints.Count)
                                {
                                    component2D.AttachmentPoints = new List<AttachmentPoint>();

                                    foreach (var curAtpt in curAttachmentPoints)
                                    {
                                        AttachmentPoint newAPt = new AttachmentPoint();
                                        // Each rebuilt point takes its vector and position from
                                        // the library point. The rest comes from the attachment
                                        // and host: the attachment's ID, the host's design height
                                        // and layer, type Standard, angle -180, and the file name
                                        // in curString.
                                        newAPt.ID = attachment.ID;
                                        newAPt.Height = component2D.DesignHeight;
                                        newAPt.Type = "Standard";
                                        newAPt.SystemType = this.KCD_Data.SystemType;
                                        newAPt.Layer = component2D.Layer;
                                        newAPt.Angle = -180.0;
                                        newAPt.Vector = curAtpt.Vector;
                                        newAPt.Position = curAtpt.Position;
                                        newAPt.DependentComponent = component2D.ID;
                                        newAPt.Filename = curString;

                                        component2D.AttachmentPoints.Add(newAPt);
                                        newAPt = null;
                                    }
                                }

                                curString = null;
                                curFamily = null;
                                attachment = null;
                            }

                            // Components saved as attachments are not added to the panel in this
                            // pass. Their colour overrides are handed on to each ID in
                            // DependentComponents through GlobalAttachmentColorOverrides, and an
                            // ID that already has an entry keeps it.
                            if (component2D.IsAttachment)
                            {
                                #region Transfer ColorOverrides to its attachments.

                                if (component2D.ColorOverrides.Count > 0)
                                {
                                    foreach (var dComp in component2D.DependentComponents)
                                    {
                                        var hostFile = component2D.ID;

                                        if (!this.GlobalAttachmentColorOverrides.ContainsKey(dComp))
                                            this.GlobalAttachmentColorOverrides.Add(dComp, component2D.ColorOverrides);


                                        // The 3D component found for this attachment's own ID,
                                        // when there is one, is added to
                                        // ComponentsWithColorOverrides.
                                        var attachComponent = DesignTabFunctions.GetComponent3DFromID(this, component2D.ID);

                                        if (attachComponent != null)
                                            this.ComponentsWithColorOverrides.Add(attachComponent);
                                    }

                                }
                                #endregion


                            }
                            else
                            {
                                // A missing revision becomes 1, and a revision containing an
                                // opening parenthesis, such as 4(1), is counted in
                                // MainWindow.revisedCount.
                                component2D.Revision = component2D.Revision ?? "1";

                                if (component2D.Revision.Contains('('))
                                {
                                    this.MainWindow.revisedCount++;
                                }

                                if (this.MainWindow.Debug)
                                    this._MainWindow.WriteToMainWindow("Adding Component2D> " + component2D.Name, Brushes.Transparent);

                                // AddComponent runs before the attachment update, the 3D update
                                // and the colour override steps below, and those steps reach the
                                // component by object or by ID.
                                DesignTabFunctions.AddComponent(this, component2D, component2D.Layer);

                                // These family tests are exact and case-sensitive, unlike the
                                // ToUpper tests around them, so only Posts and Posts - Revolution
                                // are counted.
                                if (component2D.Family == "Posts")
                                    PostsCount++;

                                if (component2D.Family == "Posts - Revolution")
                                    revPostsCount++;

                                // A host that has attachments gets them updated through
                                // UpdateAttachments2 straight after it is added.
                                if (component2D.HasAttachments) this.DesignPanel.UpdateAttachments2(this, component2D);

                                if (DEBUG) Console.WriteLine("Updating ActiveColors/Meshes");

                                DesignTabFunctions.UpdateSpecific3DComponent(this, component2D.ID);

                                // Posts get ZIndex 1000. Other components keep a saved non-zero
                                // ZIndex; with ZIndex 0 they use their design height instead, so a
                                // deck at height 48 draws above one at 36. Height 0 with ZIndex 0
                                // gives 0.
                                if (component2D.Family.ToUpper() == "POSTS")
                                {
                                    if (DEBUG) Console.WriteLine("Setting ZIndex Property");
                                    component2D.SetValue(Panel.ZIndexProperty, 1000);
                                }
                                else
                                {
                                    if (component2D.ZIndex == 0 && component2D.DesignHeight != 0)
                                        component2D.SetValue(Panel.ZIndexProperty, component2D.DesignHeight);
                                    else
                                        component2D.SetValue(Panel.ZIndexProperty, component2D.ZIndex);
                                }

                                if (component2D != null)
                                {
                                    // Saved colour overrides are merged into the component's
                                    // ColorOverrides, where a prefix that is already present keeps
                                    // its existing colour, and each saved setting is passed to
                                    // RecolorComponentByPrefix. A setting that throws, such as one
                                    // without a Prefix, is skipped silently and the next one is
                                    // tried.
                                    if (c2delem.Element("ColorOverrides") != null)
                                    {
                                        // When c3d is null, the override is still stored on the 2D
                                        // component but not added to ComponentsWithColorOverrides.
                                        var c3d = DesignTabFunctions.GetComponent3DFromID(this, component2D.ID);

                                        var scs = c2delem.Element("ColorOverrides").Elements("ColorSetting");

                                        foreach (var cs in scs)
                                        {
                                            try
                                            {
                                                var scsPrefix = cs.Attribute("Prefix").Value;
                                                if (this.MainWindow.Debug)
                                                    this._MainWindow.WriteToMainWindow("Reading Prefix> " + scsPrefix + ", ", Brushes.Transparent);

                                                if (DEBUG) Console.WriteLine("Reading Prefix> " + scsPrefix + ", ");

                                                var scsColor = cs.Attribute("Color").Value;
                                                if (this.MainWindow.Debug)
                                                    this._MainWindow.WriteToMainWindow("Color Name> " + scsColor, Brushes.Transparent);

                                                if (DEBUG) Console.WriteLine("Color Name> " + scsColor);

                                                if (!component2D.ColorOverrides.ContainsKey(scsPrefix))
                                                    component2D.ColorOverrides.Add(scsPrefix, scsColor);

                                                if (c3d != null)
                                                    this.ComponentsWithColorOverrides.Add(c3d);

                                                if (this.MainWindow.Debug)
                                                    this._MainWindow.WriteToMainWindow("Recoloring Components Using Prefix", Brushes.Transparent);

                                                if (DEBUG) Console.WriteLine("Recoloring Components Using Prefix");

                                                DesignTabFunctions.RecolorComponentByPrefix(this, c3d, scsPrefix, scsColor);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }

                                // This component's post IDs are appended to the method-wide list,
                                // and every Component2D on the panel drops this component's ID
                                // from its DependentComponents. DeleteRiskySlidePanels then
                                // receives the component and the whole accumulated list;
                                // Dispatcher.Invoke waits for it at ContextIdle priority before
                                // the loop continues.
                                if (component2D.PostsToEliminate.Count > 0)
                                {
                                    foreach (var p in component2D.PostsToEliminate)
                                        PostsToEliminate.Add(p);

                                    foreach (var post in PostsToEliminate)
                                    {
                                        var possiblePosts = from c in this.DesignPanel.Children.Cast<UIElement>().Where(p => p is Component2D).Select(p => p as Component2D)
                                                            select c;

                                        foreach (var pos in possiblePosts)
                                        {
                                            if (pos.DependentComponents.Contains(component2D.ID))
                                                pos.DependentComponents.Remove(component2D.ID);
                                        }
                                    }

                                    this.Dispatcher.Invoke(() => this.DeleteRiskySlidePanels(component2D, PostsToEliminate), DispatcherPriority.ContextIdle);
                                }

                                // KCDOpen is set as soon as any component has been added to the
                                // tab.
                                this.KCDOpen = true;

                                if (swingSubInstance != null)
                                {
                                    string pSwing = swingSubInstance.Orientation;

                                    if (pSwing.ToUpper() == "L") DesignTabFunctions.RotateComponent(this, component2D, 180);

                                    DesignTabFunctions.Update3DComponent(this, component2D);
                                }

                                bool generateSeats = true;

                                if (generateSeats && swingSubInstance != null && swingSubInstance.Seat1 != string.Empty)
                                {
                                    var seat1 = swingSubInstance.Seat1;

                                    var seat1Family = ComponentDataDictionary.Instance.ContainsKey(seat1) ? ComponentDataDictionary.Instance[seat1].Family : string.Empty;

                                    if (seat1Family != string.Empty)
                                    {
                                        var paC = this._SupportPath + "LIBRARY\\" + seat1Family + "\\" + seat1 + "\\";

                                        if (!File.Exists(paC + seat1 + ".xaml") || !File.Exists(paC + seat1 + "-3D.xaml"))
                                        {
                                            var seat1Component = Utilities.Utilities.LoadComponent2D(seat1, this._LibraryPath);

                                            if (seat1Component == null)
                                            {
                                                var returnValue = await DownloadModel(MainWindow, seat1Component, paC, seat1, seat1Family, _CheckForModelUpdate,
                                                          missingComponentList, ComponentRevisionInformation);

                                                var addedPoint = returnValue.Item1;

                                                missingComponentList = returnValue.Item2;
                                                ComponentRevisionInformation = returnValue.Item3;
                                            }

                                            seat1Component = null;
                                        }
                                        else if (File.Exists(paC + seat1 + ".xaml") && File.Exists(paC + seat1 + "-3D.xaml"))
                                        {
                                            var seat1Component = Utilities.Utilities.LoadComponent2D(seat1, this._LibraryPath);

                                            if (seat1Component != null)
                                            {
                                                int localRev = Convert.ToInt32(seat1Component.Revision);
                                                int remoteRev = Convert.ToInt32(ComponentDataDictionary.Instance[seat1Component.FileName].Revision);

                                                if (localRev >= 0 && remoteRev >= 0)
                                                {
                                                    if (localRev < remoteRev)
                                                    {
                                                        try
                                                        {
                                                            if (PDU.Instance.UserType.ToUpper() == "REP" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                                                            {
                                                                var returnValue = await DownloadModel(MainWindow, seat1Component, paC, seat1, seat1Family, _CheckForModelUpdate,
                                                              missingComponentList, ComponentRevisionInformation);

                                                                var addedPoint = returnValue.Item1;

                                                                missingComponentList = returnValue.Item2;
                                                                ComponentRevisionInformation = returnValue.Item3;

                                                            }
                                                            else
                                                            {
                                                                if (!missingComponentList.Contains(seat1))
                                                                {
                                                                    missingComponentList.Add(seat1);
                                                                    ComponentRevisionInformation.Add(seat1, string.Format("{0}\n   ComponentData Rev: {1}, KCD Saved Rev: {2}", seat1, seat1Component.Revision, ComponentDataDictionary.Instance[seat1].Revision));
                                                                    Console.WriteLine($"Missing File - Family Name: {seat1Family}, Filename: {seat1}");
                                                                    Console.WriteLine($"   ComponentData Revision: {seat1Component.Revision}, KCD Revision: {ComponentDataDictionary.Instance[seat1].Revision}");
                                                                }

                                                                continue;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                            if (!missingComponentList.Contains(seat1))
                                                            {
                                                                missingComponentList.Add(seat1);
                                                                ComponentRevisionInformation.Add(seat1, string.Format("{0}\n   ComponentData Rev: {1}, KCD Saved Rev: {2}", seat1, seat1Component.Revision, ComponentDataDictionary.Instance[seat1].Revision));
                                                                Console.WriteLine($"(Catch) Missing File - Family Name: {seat1Family}, Filename: {seat1}");
                                                                Console.WriteLine($"   ComponentData Revision: {seat1Component.Revision}, KCD Revision: {ComponentDataDictionary.Instance[seat1].Revision}");
                                                            }

                                                            continue;
                                                        }
                                                    }
                                                }

                                                if (ComponentDataDictionary.Instance.ContainsKey(seat1))
                                                {
                                                    var tar = new List<MatePoint>();

                                                    foreach (var t in component2D.MatePoints)
                                                    {
                                                        if (t.MateType.ToUpper() == "FEMALE" || t.MateType.ToUpper() == "MALE" ||
                                                            t.MateType.ToUpper() == "SWB1" || t.MateType.ToUpper() == "SWB2") continue;
                                                        tar.Add(t);
                                                    }

                                                    Point mP = component2D.TranslatePoint(tar.First().Point, this.DesignPanel);

                                                    seat1Component.Layer = component2D.Layer;
                                                    seat1Component.IsAttachment = false;
                                                    seat1Component.DesignHeight = component2D.DesignHeight;
                                                    seat1Component.ZIndex = component2D.DesignHeight + 1;
                                                    seat1Component.Revision = ComponentDataDictionary.Instance[seat1].Revision;
                                                    seat1Component.DesignTab = this;

                                                    if (seat1Component.MountingType.ToUpper() == "ANY")
                                                    {
                                                        var seatGroundColor = this.KCD_Data.MountingType.ToUpper();

                                                        switch (seatGroundColor)
                                                        {
                                                            case "IN_GROUND":
                                                                seat1Component.ActiveMount = ActiveMountEnum.InGround;
                                                                break;
                                                            case "SURFACE_MOUNT":
                                                                seat1Component.ActiveMount = ActiveMountEnum.SurfaceMount;
                                                                break;
                                                        }
                                                    }

                                                    if (!SwingList.ContainsKey(mP))
                                                    {
                                                        SwingList.Add(mP, new SwingComponent2D()
                                                        {
                                                            Bay = component2D,
                                                            Seat = seat1Component,
                                                            RelPoint = mP
                                                        });
                                                    }

                                                    tar = null;
                                                }

                                            }

                                            seat1Component = null;
                                        }

                                        seat1 = null;
                                        seat1Family = null;
                                    }
                                }

                                if (generateSeats && swingSubInstance != null && swingSubInstance.Seat2 != string.Empty)
                                {
                                    var seat2 = swingSubInstance.Seat2;
                                    var seatFamily = ComponentDataDictionary.Instance.ContainsKey(seat2) ? ComponentDataDictionary.Instance[seat2].Family : string.Empty;

                                    if (seatFamily != string.Empty)
                                    {
                                        var paC = this._SupportPath + "LIBRARY\\" + seatFamily + "\\" + seat2 + "\\";

                                        if (!File.Exists(paC + seat2 + ".xaml") || !File.Exists(paC + seat2 + "-3D.xaml"))
                                        {
                                            var seat2Component = Utilities.Utilities.LoadComponent2D(seat2, this._LibraryPath);

                                            if (seat2Component == null)
                                            {
                                                var returnValue = await DownloadModel(MainWindow, seat2Component, paC, seat2, seatFamily, _CheckForModelUpdate,
                                                          missingComponentList, ComponentRevisionInformation);

                                                missingComponentList = returnValue.Item2;
                                                ComponentRevisionInformation = returnValue.Item3;
                                            }

                                            seat2Component = null;
                                        }
                                        else if (File.Exists(paC + seat2 + ".xaml") && File.Exists(paC + seat2 + "-3D.xaml"))
                                        {
                                            var seat2Component = Utilities.Utilities.LoadComponent2D(seat2, this._LibraryPath);

                                            if (seat2Component != null)
                                            {
                                                int localRev = Convert.ToInt32(seat2Component.Revision);
                                                int remoteRev = Convert.ToInt32(ComponentDataDictionary.Instance[seat2Component.FileName].Revision);

                                                if (localRev >= 0 && remoteRev >= 0)
                                                {
                                                    if (localRev < remoteRev)
                                                    {
                                                        try
                                                        {
                                                            if (PDU.Instance.UserType.ToUpper() == "REP" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                                                            {
                                                                var returnValue = await DownloadModel(MainWindow, seat2Component, paC, seat2, seatFamily, _CheckForModelUpdate,
                                                              missingComponentList, ComponentRevisionInformation);

                                                                missingComponentList = returnValue.Item2;
                                                                ComponentRevisionInformation = returnValue.Item3;

                                                            }
                                                            else
                                                            {
                                                                if (!missingComponentList.Contains(seat2))
                                                                {
                                                                    missingComponentList.Add(seat2);
                                                                    ComponentRevisionInformation.Add(seat2, string.Format("{0}\n   ComponentData Rev: {1}, KCD Saved Rev: {2}", seat2, seat2Component.Revision, ComponentDataDictionary.Instance[seat2].Revision));
                                                                    Console.WriteLine($"Missing File - Family Name: {seatFamily}, Filename: {seat2}");
                                                                    Console.WriteLine($"   ComponentData Revision: {seat2Component.Revision}, KCD Revision: {ComponentDataDictionary.Instance[seat2].Revision}");
                                                                }

                                                                continue;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                            if (!missingComponentList.Contains(seat2))
                                                            {
                                                                missingComponentList.Add(seat2);
                                                                ComponentRevisionInformation.Add(seat2, string.Format("{0}\n   ComponentData Rev: {1}, KCD Saved Rev: {2}", seat2, seat2Component.Revision, ComponentDataDictionary.Instance[seat2].Revision));
                                                                Console.WriteLine($"(Catch) Missing File - Family Name: {seatFamily}, Filename: {seat2}");
                                                                Console.WriteLine($"   ComponentData Revision: {seat2Component.Revision}, KCD Revision: {ComponentDataDictionary.Instance[seat2].Revision}");
                                                            }

                                                            continue;
                                                        }
                                                    }
                                                }

                                                if (ComponentDataDictionary.Instance.ContainsKey(seat2))
                                                {
                                                    var tar = new List<MatePoint>();

                                                    foreach (var t in component2D.MatePoints)
                                                    {
                                                        if (t.MateType.ToUpper() == "FEMALE" || t.MateType.ToUpper() == "MALE" ||
                                                            t.MateType.ToUpper() == "SWB1" || t.MateType.ToUpper() == "SWB2") continue;
                                                        tar.Add(t);
                                                    }

                                                    Point mP = component2D.TranslatePoint(tar.Last().Point, this.DesignPanel);

                                                    seat2Component.Layer = component2D.Layer;
                                                    seat2Component.IsAttachment = false;
                                                    seat2Component.DesignHeight = component2D.DesignHeight;
                                                    seat2Component.ZIndex = component2D.DesignHeight + 1;
                                                    seat2Component.Revision = ComponentDataDictionary.Instance[seat2].Revision;
                                                    seat2Component.DesignTab = this;

                                                    if (seat2Component.MountingType.ToUpper() == "ANY")
                                                    {
                                                        var seatGroundColor = this.KCD_Data.MountingType.ToUpper();

                                                        switch (seatGroundColor)
                                                        {
                                                            case "IN_GROUND":
                                                                seat2Component.ActiveMount = ActiveMountEnum.InGround;
                                                                break;
                                                            case "SURFACE_MOUNT":
                                                                seat2Component.ActiveMount = ActiveMountEnum.SurfaceMount;
                                                                break;
                                                        }
                                                    }

                                                    if (!SwingList.ContainsKey(mP))
                                                    {
                                                        SwingList.Add(mP, new SwingComponent2D()
                                                        {
                                                            Bay = component2D,
                                                            Seat = seat2Component,
                                                            RelPoint = mP
                                                        });
                                                    }

                                                    tar = null;
                                                }

                                            }

                                            seat2Component = null;

                                        }

                                        seat2 = null;
                                        seatFamily = null;
                                    }

                                }

                            }
                        }
                        else
                        {
                            // When the family lookup gives empty or ERROR, the file name is listed
                            // as missing without any download attempt.
                            if (!missingComponentList.Contains(_FilenameWaitIndicator))
                                missingComponentList.Add(_FilenameWaitIndicator);
                        }

                        TestPath = null;
                    }
                    catch
                    {
                        // Any exception in the iteration, whether from parsing, loading or a
                        // dictionary lookup, lists the current _FilenameWaitIndicator, which after
                        // a rename is the replacement name.
                        if (!missingComponentList.Contains(_FilenameWaitIndicator))
                            missingComponentList.Add(_FilenameWaitIndicator);
                    }
                }

                // Each broken component is named by the part number and name from the dictionary,
                // or Unknown when its file is not there, always with the position NaN,NaN, for
                // example (P1) Deck - Position [NaN,NaN].
                if (brokenComponents.Count > 0)
                {
                    string NaN = string.Format("The following components were not loaded\ndue to invalid positional data*\n\n");

                    foreach (var comp in brokenComponents)
                    {
                        string n = "Unknown";

                        if (ComponentDataDictionary.Instance.ContainsKey(comp.FileName))
                            n = string.Format("({0}) {1}", ComponentDataDictionary.Instance[comp.FileName].Partnumber, ComponentDataDictionary.Instance[comp.FileName].Name);

                        NaN += string.Format("{0} - Position [{1}]\n", n, "NaN,NaN");

                        n = null;
                    }

                    NaN += string.Format("\n*Invalid positional data is caused by improperly\ndragged-in components which are usually positioned\nat the very top-left of the designtab.");

                    MessageBox.Show(NaN, "Removed Components", MessageBoxButton.OK, MessageBoxImage.Warning);

                    NaN = null;
                }

                if (SwingList.Count > 0)
                {
                    foreach (var kvp in SwingList)
                    {
                        var sC = kvp.Value;
                        var bay = sC.Bay;
                        var seat = sC.Seat;
                        var relP = sC.RelPoint;

                        this.DesignPanel.SetComponentsPositionWithSnapping(seat, relP);

                        this.DesignPanel.Children.Add(seat);
                        DesignTabFunctions.Canvas_Drop(this, seat);
                    }
                }

                // View Info
                if (designTabElement.Element("TopViewFooting") != null && designTabElement.Descendants("AlternateView").Count() != 0)
                {
                    var views = from element in designTabElement.Descendants("AlternateView")
                                select element;

                    int countViews = 0;
                    foreach (var v in views)
                    {
                        ViewInformation newVi = new ViewInformation();
                        newVi.Load(v);

                        bool inList = false;

                        foreach (var lv in _viewList)
                        {
                            if (newVi.Name == lv.Name)
                            {
                                inList = true;
                                break;
                            }
                        }

                        if (inList)
                        {
                            countViews++;
                            newVi.Name = newVi.Name + countViews.ToString();
                        }

                        this._viewList.Add(newVi);
                    }
                }
                else
                {
                    if (DEBUG) Console.WriteLine("No alternate views in KCD");
                }

                //Printed Views
                if (designTabElement.Element("RenderViews") != null)
                {
                    var rViews = from element in designTabElement.Element("RenderViews").Descendants()
                                 select element;

                    foreach (XElement rv in rViews)
                    {
                        if (rv.Name == "PaperSize" && rv.Value != string.Empty)
                        {
                            PrintedViews3DInformation.Instance.PaperSize = rv.Value;
                        }

                        if (rv.Name == "RenderQuality" && rv.Value != string.Empty)
                        {
                            try
                            {
                                PrintedViews3DInformation.Instance.RenderQuality = Convert.ToInt32(rv.Value);
                            }
                            catch
                            {
                                PrintedViews3DInformation.Instance.RenderQuality = 1;
                            }
                        }
                    }
                }

                try
                {
                    // Each OutputInformation under TopViewStructure becomes an OutputTabSettings
                    // stored under TopView_N, with N counting from 1 in document order whatever
                    // Header the file holds. A Header attribute only marks the tab as renamed, and
                    // both paths produce the same name, so the third element always becomes
                    // TopView_3.
                    if (designTabElement.Element("TopViewStructure") != null)
                    {
                        var tvs = from element in designTabElement.Element("TopViewStructure").Descendants("OutputInformation")
                                  select element;

                        // The margins are declared outside the loop, so an element that omits a
                        // margin inherits that margin from the previous element. PrintArea_Margin
                        // is rebuilt after each attribute as Thickness(left, top, right, bottom)
                        // and ends with the last values read.
                        double topMargin = 0, leftMargin = 0, rightMargin = 0, bottomMargin = 0;
                        string[] acceptableElements = { "PrintArea_Width", "PrintArea_Height", "PrintArea_MarginLeft", "PrintArea_MarginTop", "PrintArea_MarginRight", "PrintArea_MarginBottom" };
                        var count = 1;

                        foreach (var t in tvs)
                        {
                            // tvs holds only elements named OutputInformation, so this test passes
                            // for each of them.
                            if (t.Name == "OutputInformation")
                            {
                                OutputTabSettings newOTS = new OutputTabSettings();
                                bool renamedTab = false;

                                if (t.Element("TopviewPrintAreaInformation") != null)
                                {
                                    foreach (var tva in t.Element("TopviewPrintAreaInformation").Attributes())
                                    {
                                        string attributeName = tva.Name.ToString();

                                        switch (attributeName)
                                        {
                                            case "Header":
                                                try
                                                {
                                                    newOTS.Header = "TopView_" + count.ToString();
                                                    renamedTab = true;
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PaperSize":
                                                try
                                                {
                                                    newOTS.PaperSize2D = tva.Value;
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_Width":
                                                try
                                                {
                                                    newOTS.PrintArea_Width = Convert.ToDouble(tva.Value);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_Height":
                                                try
                                                {
                                                    newOTS.PrintArea_Height = Convert.ToDouble(tva.Value);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginLeft":
                                                try
                                                {
                                                    leftMargin = Convert.ToDouble(tva.Value);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginTop":
                                                try
                                                {
                                                    topMargin = Convert.ToDouble(tva.Value);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginRight":
                                                try
                                                {
                                                    rightMargin = Convert.ToDouble(tva.Value);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginBottom":
                                                try
                                                {
                                                    bottomMargin = Convert.ToDouble(tva.Value);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                        }

                                        attributeName = null;
                                        newOTS.PrintArea_Margin = new Thickness(leftMargin, topMargin, rightMargin, bottomMargin);
                                    }
                                }

                                string searchHeader = "TopView_" + count.ToString();

                                if (!renamedTab)
                                {
                                    newOTS.Header = searchHeader;
                                }
                                this.OutputSettingsList.Add(newOTS.Header, newOTS);
                                count++;
                                newOTS = null;
                                searchHeader = null;
                            }
                        }

                        // tvs is a deferred query, so this second pass walks the same elements
                        // again. Their name, OutputInformation, is not in acceptableElements, so
                        // every element is kept in TopViewStructureTabElements after its control
                        // descriptions are rewritten.
                        foreach (var t in tvs)
                        {
                            if (this.TopViewStructureTabElements == null)
                                this.TopViewStructureTabElements = new List<XElement>();

                            if (!acceptableElements.Contains(t.Name.ToString()))
                            {
                                foreach (var ui in t.Descendants("UIElements").Descendants("UIElement"))
                                {
                                    // Each UIElement needs a ControlDescription attribute; without
                                    // it First throws, and the catch below abandons the rest of
                                    // this section.
                                    var desc = ui.Attributes("ControlDescription").First().Value;
                                    // Control descriptions that use the "QuavivanDesigner" prefix
                                    // are renamed to "PlayDesigner" so that they resolve in this
                                    // program.
                                    var newDesc = desc.Replace("QuavivanDesigner", "PlayDesigner");
                                    ui.Attributes("ControlDescription").First().Value = newDesc;
                                }
                                this.TopViewStructureTabElements.Add(t);
                            }
                        }

                        // TopViewSite is read only inside this block, so a file without
                        // TopViewStructure leaves TopViewSiteComponentElement unchanged.
                        if (designTabElement.Element("TopViewSite") != null)
                            this.TopViewSiteComponentElement = designTabElement.Element("TopViewSite").Element("TopViewSiteComponent");

                        tvs = null;
                        acceptableElements = null;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                try
                {
                    // Footing layouts follow the same scheme under TopViewFooting_N and also read
                    // FOT_Columns, FOT_Rows and FOT_FontSize as integers. The FOT margins go into
                    // MOT_Margin and the FT margins into FT_Margin. Most conversion failures here
                    // are swallowed without logging, and any other exception in the section is
                    // dropped by the empty catch at its end.
                    if (designTabElement.Element("TopViewFooting") != null)
                    {
                        var tvf = from element in designTabElement.Element("TopViewFooting").Descendants("OutputInformation")
                                  select element;

                        // All twelve margins carry over from one element to the next, in the same
                        // way as the structure margins above.
                        double topMargin = 0, leftMargin = 0, rightMargin = 0, bottomMargin = 0,
                            motTop = 0, motLeft = 0, motRight = 0, motBottom = 0,
                            fttTop = 0, fttLeft = 0, fttRigh = 0, fttBottom = 0;
                        string[] acceptableElements =
                            {
                            "PrintArea_Width",
                            "PrintArea_Height",
                            "PrintArea_MarginLeft",
                            "PrintArea_MarginTop",
                            "PrintArea_MarginRight",
                            "PrintArea_MarginBottom",
                            "FOT_FontSize",
                            "FOT_Columns",
                            "FOT_Rows",
                            "FOT_MarginLeft",
                            "FOT_MarginTop",
                            "FOT_MarginRight",
                            "FOT_MarginBottom",
                            "FT_MarginLeft",
                            "FT_MarginTop",
                            "FT_MarginRight",
                            "FT_MarginBottom"
                        };
                        var count = 1;

                        foreach (var t in tvf)
                        {
                            if (t.Name == "OutputInformation")
                            {
                                OutputTabSettings newOTS = new OutputTabSettings();
                                bool renamedTab = false;

                                if (t.Element("TopViewFootingSettings") != null)
                                {
                                    foreach (var tvfa in t.Element("TopViewFootingSettings").Attributes())
                                    {
                                        string attribName = tvfa.Name.ToString();
                                        string attribValue = tvfa.Value;

                                        switch (attribName)
                                        {
                                            case "Header":
                                                try
                                                {
                                                    newOTS.Header = "TopViewFooting_" + count.ToString();
                                                    renamedTab = true;
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PaperSize":
                                                try
                                                {
                                                    newOTS.PaperSize2D = attribValue;
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_Width":
                                                try
                                                {
                                                    newOTS.PrintArea_Width = Convert.ToDouble(attribValue);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_Height":
                                                try
                                                {
                                                    newOTS.PrintArea_Height = Convert.ToDouble(attribValue);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginLeft":
                                                try
                                                {
                                                    leftMargin = Convert.ToDouble(attribValue);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginTop":
                                                try
                                                {
                                                    topMargin = Convert.ToDouble(attribValue);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginRight":
                                                try
                                                {
                                                    rightMargin = Convert.ToDouble(attribValue);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex.Message);
                                                }
                                                break;
                                            case "PrintArea_MarginBottom":
                                                try
                                                {
                                                    bottomMargin = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FOT_Columns":
                                                try
                                                {
                                                    newOTS.FOT_Columns = Convert.ToInt32(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FOT_Rows":
                                                try
                                                {
                                                    newOTS.FOT_Rows = Convert.ToInt32(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FOT_FontSize":
                                                try
                                                {
                                                    newOTS.FOT_FontSize = Convert.ToInt32(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FOT_MarginLeft":
                                                try
                                                {
                                                    motLeft = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FOT_MarginTop":
                                                try
                                                {
                                                    motTop = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FOT_MarginRight":
                                                try
                                                {
                                                    motRight = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FOT_MarginBottom":
                                                try
                                                {
                                                    motBottom = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FT_MarginLeft":
                                                try
                                                {
                                                    fttLeft = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FT_MarginTop":
                                                try
                                                {
                                                    fttTop = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FT_MarginRight":
                                                try
                                                {
                                                    fttRigh = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                            case "FT_MarginBottom":
                                                try
                                                {
                                                    fttBottom = Convert.ToDouble(attribValue);
                                                }
                                                catch
                                                {
                                                }
                                                break;
                                        }

                                        attribName = null;
                                        attribValue = null;
                                        newOTS.PrintArea_Margin = new Thickness(leftMargin, topMargin, rightMargin, bottomMargin);
                                        newOTS.MOT_Margin = new Thickness(motLeft, motTop, motRight, motBottom);
                                        newOTS.FT_Margin = new Thickness(fttLeft, fttTop, fttRigh, fttBottom);
                                    }
                                }

                                string searchHeader = "TopViewFooting_" + count.ToString();

                                if (!renamedTab)
                                {
                                    newOTS.Header = searchHeader;
                                }
                                this.OutputSettingsList.Add(newOTS.Header, newOTS);
                                count++;
                                newOTS = null;
                                searchHeader = null;
                            }
                        }

                        foreach (var t in tvf)
                        {
                            if (this.TopViewFootingElements == null)
                                this.TopViewFootingElements = new List<XElement>();

                            if (!acceptableElements.Contains(t.Name.ToString()))
                            {
                                foreach (var ui in t.Descendants("UIElements").Descendants("UIElement"))
                                {
                                    var desc = ui.Attributes("ControlDescription").First().Value;
                                    var newDesc = desc.Replace("QuavivanDesigner", "PlayDesigner");
                                    ui.Attributes("ControlDescription").First().Value = newDesc;
                                }
                                this.TopViewFootingElements.Add(t);
                            }
                        }

                        tvf = null;
                        acceptableElements = null;
                    }
                }
                catch
                {
                }

                // The system type badge is shown for any value but None; non-structure products
                // were forced to None earlier, so they show no badge.
                if (this.KCD_Data.SystemType != "None")
                {
                    this.SystemTypeTb.Text = this.KCD_Data.SystemType;
                    this.SystemTypeDispStack.Visibility = Visibility.Visible;
                }

                // The berm is matched to the ground colour set earlier, once every component is on
                // the panel.
                DesignTabFunctions.MatchBermToGroundColor(this);

                timer.Stop();
                // LoadTime is in seconds rounded to two places. The console line switches to
                // minutes above 60, so 90 seconds prints as 1.5 minutes.
                this.LoadTime = Math.Round(timer.Elapsed.TotalSeconds, 2);



                Console.WriteLine($"DesignTab Loaded in {((this.LoadTime <= 60) ? this.LoadTime : this.LoadTime / 60)} {((this.LoadTime > 60) ? "minutes" : "seconds")}");

                // Orphan cleanup runs while _Loading is still set and after every component and
                // attachment link exists; both calls get false as their second argument.
                DesignTabFunctions.DeleteOrphanedPosts(this, false);
                DesignTabFunctions.DeleteOrphanedAttachments(this, false);

                this._Loading = false;

                // The missing names go to the clipboard one per line. The dialog lists them with
                // the user type, the library path and any revision lines, and warns that saving
                // would drop the missing components.
                if (missingComponentList.Count > 0)
                {
                    string _MissingComponentList = string.Empty;
                    string _ComponentRevisionInformation = string.Empty;

                    foreach (var p in missingComponentList)
                    {
                        _MissingComponentList += string.Format("{0}\n", p);

                        if (ComponentRevisionInformation.ContainsKey(p))
                            _ComponentRevisionInformation += string.Format("{0}\n", ComponentRevisionInformation[p]);
                    }

                    Clipboard.SetData(DataFormats.Text, _MissingComponentList);

                    string Revisions = string.Empty;

                    if (_ComponentRevisionInformation != string.Empty)
                    {
                        Revisions = string.Format("Component Revision Issues:\n{0}\n", _ComponentRevisionInformation);
                    }

                    string msgString = string.Format("Warning, this KCD file requires components that are not currently in your library or not accessible at this time. You should not attempt to save this file or the missing components will be removed from the KCD. Please report this issue to the Quavivan Design Department.\n\nUserType: {0}\nLibrary Path: {1}\n\nThe following items have been placed into your clipboard:\n{2}\n{3}", PDU.Instance.UserType, this._LibraryPath, _MissingComponentList, Revisions);

                    ScrollerMsgBox scBox = new ScrollerMsgBox("Library Error", msgString, "", 510, 320, MessageBoxButton.OK);
                    // ShowDialog blocks until the user closes the box, so the mounting and lock
                    // steps below wait for it.
                    scBox.ShowDialog();

                    _MissingComponentList = null;
                    _ComponentRevisionInformation = null;
                    Revisions = null;
                    msgString = null;
                    scBox = null;
                }

                // Each re-mounted component is listed under In-Ground or Surface-Mount, with a
                // blank gap between the two groups when both are present.
                if (InGroundComponents.Count > 0 || SurfaceMountComponents.Count > 0)
                {
                    string nonOriginalComponents = string.Empty;

                    foreach (var ingrnd in InGroundComponents)
                    {
                        nonOriginalComponents += string.Format("{0} > In-Ground\n", ingrnd.ComponentName);
                    }

                    if (InGroundComponents.Count > 0 && SurfaceMountComponents.Count > 0)
                        nonOriginalComponents += string.Format("\n\n");

                    foreach (var sfcm in SurfaceMountComponents)
                    {
                        nonOriginalComponents += string.Format("{0} > Surface-Mount\n", sfcm.ComponentName);
                    }

                    List<Component2D> postsToCheck = new List<Component2D>();
                    List<Component2D> rvPostsToCheck = new List<Component2D>();

                    // Posts are rebuilt only if at least one re-mounted component has post
                    // locations or Revolution post locations.
                    foreach (var comp in InGroundComponents.Union(SurfaceMountComponents))
                    {
                        if (comp.PostLocations.Count > 0) postsToCheck.Add(comp);
                        if (comp.RVPostLocations.Count > 0) rvPostsToCheck.Add(comp);
                    }

                    // The estimate is 0.15 minutes per counted post, so 20 posts and 4 Revolution
                    // posts give 3.6 minutes. With both counts at 0 no message shows, but
                    // RebuildAllPosts still runs.
                    if (postsToCheck.Count > 0 || rvPostsToCheck.Count > 0)
                    {
                        if (PostsCount > 0 && revPostsCount > 0) MessageBox.Show($"PlayDesigner must re-build all posts for this structure.\nThis structure contains {PostsCount} posts and {revPostsCount} Revolution Posts.\nPost Rebuild will take approximately {(PostsCount + revPostsCount) * .15} minutes.", "Post Re-Build", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        else if (PostsCount > 0 && revPostsCount == 0) MessageBox.Show($"PlayDesigner must re-build all posts for this structure.\nThis structure contains {PostsCount} posts.\nPost Rebuild will take approximately {PostsCount * .15} minutes.", "Post Re-Build", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        else if (PostsCount == 0 && revPostsCount > 0) MessageBox.Show($"PlayDesigner must re-build all posts for this structure.\nThis structure contains {revPostsCount} Revolution posts. \nPost Rebuild will take approximately {revPostsCount * .15} minutes.", "Post Re-Build", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                        this.RebuildAllPosts(this, false);
                    }

                    // The lock price is formatted before the reset below, so the warning can quote
                    // the old lock. The warning and its clipboard copy appear only for ProductType
                    // exactly Structure, but the lock is cleared for every product type.
                    var curLockPrice = StringHelper.Numbers.ConvertToCurrencyText(this.LockPrice);
                   
                    if (this.KCD_Data.ProductType == "Structure")
                    {
                        string msgString = string.Format("Warning, this KCD file contained components with modified mounting types.\n\n(A copy of this warning has been placed in your clipboard)\n\n{0}\nDue to these changes, the DesignLock on this structure is no longer valid. The previous Lock Date was {1}, Lock Price: {2}", nonOriginalComponents, this.LockDate, curLockPrice);
                        
                        Clipboard.SetData(DataFormats.Text, msgString);

                        MessageBox.Show(msgString, "Modified Mounting Types", MessageBoxButton.OK, MessageBoxImage.Hand);

                        msgString = null;
                    }

                    // Any mounting change drops the lock whatever the token checks found, and the
                    // general lock checks below are skipped whenever either list is non-empty.
                    this.DesignLock = LockState.Off;
                    this.LockDate = "";
                    this.LockPrice = 0.0;
                    this.UpdateLayout();

                    nonOriginalComponents = null;
                    postsToCheck = null;
                    rvPostsToCheck = null;
                    curLockPrice = null;
                }

                // With no mounting changes, if either lock part verified and the tab holds
                // obsolete components, a message is queued and the tab unlocks. Otherwise, if
                // either part failed, it unlocks, with a message only when LockDate is set and
                // LockPrice is not 0. Only when both parts verified and nothing is obsolete does
                // the lock from the start of the load stay on.
                if (SurfaceMountComponents.Count == 0 && InGroundComponents.Count == 0)
                {
                    var nowDate = DateTime.Now;

                    if ((haveUnlockDate || haveLockPrice) && obsoleteCount > 0)
                    {//Unlocking for obsolete count

                        // Lock messages are queued in MainWindow.ErrorMessageLog under this tab's
                        // header name rather than shown here.
                        this.MainWindow.ErrorMessageLog.Add(new MessageClass
                        {
                            Message = $"This DesignTab contains obsolete components and will unlock.\n\nOriginal Lock Date: {lockdate}",
                            DesignTabName = this.KCD_Data.HeaderName
                        });

                        this.DesignLock = LockState.Off;
                    }
                    else if (!haveUnlockDate || !haveLockPrice)
                    {
                        if (this.LockDate != string.Empty && this.LockPrice != 0)
                        {
                            this.MainWindow.ErrorMessageLog.Add(new MessageClass
                            {
                                Message = $"The DesignLock on this DesignTab contains erros or is invalid.\nThe DesignLock has been unlocked.",
                                DesignTabName = this.KCD_Data.HeaderName
                            });
                        }

                        this.DesignLock = LockState.Off;
                    }
                }

                bool applyUnlock = false;

                if (applyUnlock && SurfaceMountComponents.Count == 0 && InGroundComponents.Count == 0)
                {
                    var startLockDateTime = DateTime.Now;
                    bool date30DaysPrior = false;
                    string date30DaysPriorLockTime = "180";

                    if (lockdate != string.Empty)
                    {
                        try
                        {
                            startLockDateTime = Convert.ToDateTime(lockdate);
                        }
                        catch { }

                        date30DaysPrior = startLockDateTime.AddDays(Convert.ToInt32(date30DaysPriorLockTime)) >= DateTime.Now;

                        if (startLockDateTime.Year != DateTime.Now.Year) date30DaysPrior = false;

                        this._Price = DesignTabFunctions.CalculatePricing(this, true);
                    }

                    double priceOverrideValue = 0;
                    foreach (var p in this.PricingOverrides) priceOverrideValue += p.Override;

                    if (haveUnlockDate && haveLockPrice)
                    {
                        if (date30DaysPrior)
                        {
                            if (_Update)
                            {
                                var lockAttr = dl.First().Attribute("LockValue");
                                var lockValue = lockAttr.Value;
                                var decryptedLock = Utilities.Security.Decrypt(lockValue, this.MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                                var lockParts = decryptedLock.Split('~');
                                var lockedPriceValue = lockParts[0];
                                string projectName = "[None]";
                                string projectNumber = "[None]";

                                if (lockParts[3].ToString() == string.Empty) lockParts[3] = "[None]";
                                if (lockParts[4].ToString() == string.Empty) lockParts[4] = "[None]";
                                if (ProjectProperties.Instance.ProjectName != string.Empty) projectName = ProjectProperties.Instance.ProjectName;
                                if (ProjectProperties.Instance.ProjectNumber != string.Empty) projectNumber = ProjectProperties.Instance.ProjectNumber;

                                MessageBox.Show($"DesignLock Values:\nLock Price: {lockParts[0].ToString()}\nStructure #: {lockParts[1].ToString()} ({this.KCD_Data.StructureNumber})\nSystem Type: {lockParts[2].ToString()} ({this.KCD_Data.SystemType})\nProject Name: {lockParts[3].ToString()} ({projectName})\nProject #: {lockParts[4].ToString()} ({projectNumber})");

                                lockAttr = dl.First().Attribute("LockDate");
                                lockValue = lockAttr.Value;
                                decryptedLock = Utilities.Security.Decrypt(lockValue, this.MainWindow.PlayDesignerConfigSettings.Salt.Substring(0, 11));
                                lockParts = decryptedLock.Split('~');
                                var lockedDateValue = lockParts[0];

                                if (lockParts[3].ToString() == string.Empty) lockParts[3] = "[None]";
                                if (lockParts[4].ToString() == string.Empty) lockParts[4] = "[None]";
                                if (ProjectProperties.Instance.ProjectName != string.Empty) projectName = ProjectProperties.Instance.ProjectName;
                                if (ProjectProperties.Instance.ProjectNumber != string.Empty) projectNumber = ProjectProperties.Instance.ProjectNumber;

                                MessageBox.Show($"DesignLock Values:\nLock Date: {lockParts[0].ToString()}\nStructure #: {lockParts[1].ToString()} ({this.KCD_Data.StructureNumber})\nSystem Type: {lockParts[2].ToString()} ({this.KCD_Data.SystemType})\nProject Name: {lockParts[3].ToString()} ({projectName})\nProject #: {lockParts[4].ToString()} ({projectNumber})");

                                lockAttr = null;
                                lockValue = null;
                                decryptedLock = null;
                                lockParts = null;
                                lockedPriceValue = null;
                                projectName = null;
                                projectNumber = null;
                                lockedDateValue = null;
                            }

                            this.DesignLock = LockState.On;
                        }
                        else
                        {
                            if (date30DaysPrior && this.LockPrice != this._Price + priceOverrideValue)
                            {
                                if (obsoleteCount == 0)
                                {
                                    this.MainWindow.ErrorMessageLog.Add(new MessageClass
                                    {
                                        Message = $"The {date30DaysPriorLockTime}-day DesignLock on this DesignTab has expired. The DesignTab will now unlock.\n\nOriginal Lock Date: {lockdate}\nLock Price: {LockedPrice}",
                                        DesignTabName = this.KCD_Data.HeaderName
                                    });
                                }
                                else if (obsoleteCount > 0)
                                {
                                    this.MainWindow.ErrorMessageLog.Add(new MessageClass
                                    {
                                        Message = $"This DesignTab contains obsolete components and its {date30DaysPriorLockTime}-day DesignLock has expired. The DesignTab will now unlock.\n\nOriginal Lock Date: {lockdate}\nLock Price: {LockedPrice}",
                                        DesignTabName = this.KCD_Data.HeaderName
                                    });
                                }

                                this.DesignLock = LockState.Off;
                            }
                            else if (!date30DaysPrior && this.LockPrice >= this._Price + priceOverrideValue && obsoleteCount == 0)
                            {
                                this.MainWindow.ErrorMessageLog.Add(new MessageClass
                                {
                                    Message = $"The {date30DaysPriorLockTime}-day DesignLock on this DesignTab has expired. The DesignTab will now unlock..\n\nOriginal Lock Date: {lockdate}\nLock Price: {LockedPrice}",
                                    DesignTabName = this.KCD_Data.HeaderName
                                });

                                this.LockDate = "";
                                this.LockPrice = 0.0;
                                this.DesignLock = LockState.Off;

                                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                            }
                            else if (!date30DaysPrior && this.LockPrice >= this._Price + priceOverrideValue && obsoleteCount > 0)
                            {
                                this.MainWindow.ErrorMessageLog.Add(new MessageClass
                                {
                                    Message = $"The {date30DaysPriorLockTime}-day DesignLock on this DesignTab has expired. The DesignTab will now unlock..\n\nOriginal Lock Date: {lockdate}\nLock Price: {LockedPrice}",
                                    DesignTabName = this.KCD_Data.HeaderName
                                });

                                this.LockDate = "";
                                this.LockPrice = 0.0;
                                this.DesignLock = LockState.Off;
                                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                            }
                            else if (!date30DaysPrior && this.LockPrice != this._Price + priceOverrideValue && obsoleteCount > 0)
                            {
                                this.MainWindow.ErrorMessageLog.Add(new MessageClass
                                {
                                    Message = $"The {date30DaysPriorLockTime}-day DesignLock on this DesignTab has expired, the locked price does not match the current price, and the DesignTab contains obsolete components. The DesignTab will now unlock.\n\nOriginal Lock Date: {lockdate}\nLock Price: {LockedPrice}\nObsolete Count: {obsoleteCount}",
                                    DesignTabName = this.KCD_Data.HeaderName

                                });

                                this.LockDate = "";
                                this.LockPrice = 0.0;
                                this.DesignLock = LockState.Off;
                                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                            }
                            else if (!date30DaysPrior && this.LockPrice < this._Price + priceOverrideValue && obsoleteCount == 0)
                            {
                                this.MainWindow.ErrorMessageLog.Add(new MessageClass
                                {
                                    Message = $"The {date30DaysPriorLockTime}-day DesignLock on this DesignTab has expired, the locked price is less than the current price. The DesignTab will now unlock.\n\nOriginal Lock Date: {lockdate}\nLock Price: {LockedPrice}\nObsolete Count: {obsoleteCount}",
                                    DesignTabName = this.KCD_Data.HeaderName

                                });

                                this.LockDate = "";
                                this.LockPrice = 0.0;
                                this.DesignLock = LockState.Off;
                                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                            }
                        }
                    }
                    else if (!haveUnlockDate || !haveLockPrice)
                    {
                        if (this.LockDate != string.Empty && this.LockPrice != 0)
                        {
                            this.MainWindow.ErrorMessageLog.Add(new MessageClass
                            {
                                Message = $"The DesignLock on this DesignTab contains erros or is invalid.\nThe DesignLock has been unlocked.",
                                DesignTabName = this.KCD_Data.HeaderName
                            });
                        }

                        this.DesignLock = LockState.Off;
                    }

                    date30DaysPriorLockTime = null;
                }

                // Recolouring and camera setup go through Dispatcher.Invoke at ContextIdle, and
                // the method waits for them. If ViewList is empty, ViewList[0] throws, and the
                // load fails through the outer catch.
                this.Dispatcher.Invoke(() =>
                {
                    DesignTabFunctions.RecolorAllUsingScheme(this, this.KCD_Data.ColorScheme);

                    this.Colored3D = true;
                    var vi = this.ViewList[0];

                    // The perspective camera set at the start now takes its position, target,
                    // distance, angle and rotation from the first view.
                    this._quavivanViewport3D.CameraPosition = vi.CameraPosition;
                    this._quavivanViewport3D.Target = vi.Target;
                    this._quavivanViewport3D.CameraDistance = vi.CameraDistance;
                    this._quavivanViewport3D.CameraAngle = vi.CameraAngle;
                    this._quavivanViewport3D.RotationAngle = vi.RotationAngle;
                }, DispatcherPriority.ContextIdle);

                // ColorWarning runs last, after the scheme colours have been applied, with both
                // flags set to true.
                this.ColorWarning(this, true, true);
            }
            catch (Exception ex)   
            {
                // The message box names the exception, and _Loading is reset here because the
                // normal reset near the end was never reached.
                Console.WriteLine(ex.Message);
                this._Loading = false;
                MessageBox.Show(string.Format("PlayDesigner is unable to load this DesignTab due to errors in the file.\n\n{0}", ex.Message), "KCD Open Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // true is returned once every section has run, even when some sections only logged
            // errors or components were reported missing.
            return true;
        }

        /// <summary>
        /// True only for a non-empty name that contains no character from
        /// Path.GetInvalidFileNameChars and is not . or ..; on Windows that set includes both
        /// slashes, so the name cannot add folder levels when joined into a path. Deck-4ft passes,
        /// while ..\Deck fails on its backslash, Deck? fails on the question mark, and an empty
        /// string fails.
        /// </summary>
        private static bool IsPlainComponentName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "."
                && name != "..";
        }
    }
}
