/*
 * Builds per-component color listings for one design tab in three forms: a WPF dialog of rows, a
 * plain-text listing, and a paginated PDF exported from the dialog. Generate_ColorReport walks the
 * Component2D children of the design panel and finds each one's Component3D meshes. It resolves
 * each mesh's prefix against the tab's color scheme and the component's overrides, and lays out
 * one horizontal StackPanel per component and one per mesh. Each Export PDF button in that dialog
 * passes its parent panel to CreateColorReportPDF. That method reads the rows back by child
 * position, packs them into pipe-delimited strings grouped 25 per page, has CreateColorReportPage
 * draw them, and then asks where to save, so the PDF depends on the exact child order and counts
 * Generate_ColorReport produces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using Environment = System.Environment;

namespace PlayDesigner.UI.Reports
{
    public class ColorReports
    {
        #region - Static -
        /// <summary>
        /// Logo file names joined to _ImageSourcePath when a PDF page is drawn;
        /// CreateColorReportPage picks one of the two by comparing the current user class.
        /// </summary>
        static string Logo_Rep = "QuavivanLogo240x76BW.png";
        static string Logo_Quavivan = "QuavivanLogo240x76CLR.png";
        /// <summary>
        /// Shared fonts are built once, when the type is first used, from the configured default
        /// report font; _BodyFont draws the PDF page footer.
        /// </summary>
        static XFont _BodyFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Regular);
        static XFont _BodyFontBold = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Bold);
        static XFont _TitleFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 18, XFontStyleEx.Bold);
        static XFont _HeadingFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 16, XFontStyleEx.Bold);
        /// <summary>
        /// Folder holding the logo images under the user's local application data; the path already
        /// ends with a backslash.
        /// </summary>
        static string _ImageSourcePath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "PlayDesigner" + "\\" + "SUPPORT" + "\\" + "IMAGES" + "\\";
        static string _PDFDestinationPath = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        /// <summary>
        /// PDF rule pens: gray under the column headings, light gray between rows.
        /// </summary>
        static XPen _BreakLineColor = XPens.Gray;
        static XPen _BreakLightLineColor = XPens.LightGray;
        /// <summary>
        /// Very light gray with partial alpha (160 of 255), wrapped in a solid brush for content
        /// backgrounds.
        /// </summary>
        static XColor XLightGray = new XColor { R = 234, G = 234, B = 234, A = 160 }; //very light gray
        static XBrush _ContentBackColor = new XSolidBrush(XLightGray);
        static XBrush _FieldBackColor = XBrushes.Transparent;

        #endregion

        #region - Generate Color Report -

        /// <summary>
        /// Shows the color report dialog for one design tab: a header row per component followed by
        /// a row per colored mesh, framed by two Export PDF buttons. Any exception is written to
        /// the console and no dialog appears.
        /// </summary>
        public static void Generate_ColorReport(DesignTab dt)
        {
            try
            {
                // Row height shared by every label and text box so all rows line up.
                double objheight = 26;
                int SelectedTab = dt.MainWindow.tabControl.SelectedIndex;

                // Outer panel for the whole report; the PDF export later reads its StackPanel
                // children back, so what is added here and in what order defines the PDF content.
                StackPanel ParentStack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 5) };

                // Top export button; because it is a Button and not a StackPanel, the PDF export
                // skips it when collecting rows.
                Button PrintColorReport = new Button() { Content = "Export PDF", Width = 90, Height = 26, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(5), Background = Brushes.LightGreen, BorderThickness = new Thickness(0) };
                PrintColorReport.Click += PrintColorReportBtn_Click;
                ParentStack.Children.Add(PrintColorReport);

                // Only Component2D children of the design panel are reported, in panel order.
                IEnumerable<UIElement> Component2Ds = dt.DesignPanel.Children.Cast<UIElement>().Where(elem => elem is Component2D);

                foreach (UIElement e in Component2Ds)
                {
                    // The 3D counterpart found by the component's ID supplies the mesh list; if
                    // the lookup returns null, the Geometry access below throws and the outer
                    // catch ends the whole report.
                    Component3D comp3d = DesignTabFunctions.GetComponent3DFromID(dt, ((Component2D)e).ID);

                    // Component header row with exactly four children (label, name box, label,
                    // file name box); the PDF export sees fewer than eight children and reads
                    // child 1, the component name, as a title line.
                    StackPanel sp_comp = new StackPanel() { Orientation = Orientation.Horizontal, Background = Brushes.LightBlue };

                    Label lbComp = new Label() { Content = string.Format("Component Name: "), Height = objheight, FontWeight = FontWeights.Bold, Foreground = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                    sp_comp.Children.Add(lbComp);

                    TextBox tbCommenp = new TextBox() {Text = ((Component2D) e).ComponentName, Height = objheight, FontWeight = FontWeights.Normal, Foreground = Brushes.Black, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true};
                    sp_comp.Children.Add(tbCommenp);

                    Label lbFile = new Label() { Content = string.Format("Filename: "), Height = objheight, FontWeight = FontWeights.Bold, Foreground = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                    sp_comp.Children.Add(lbFile);

                    TextBox tbfile = new TextBox() { Text = ((Component2D)e).FileName, Height = objheight, FontWeight = FontWeights.Normal, Foreground = Brushes.Black, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Left,HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true};
                    sp_comp.Children.Add(tbfile);

                    ParentStack.Children.Add(sp_comp);

                    // Per-component flag that stays true until the first Collar mesh gets a row;
                    // after that, later Collar meshes of the same component are skipped.
                    bool firstLoop = true;

                    // Geometry entries are cast to mesh/name pairs and sorted by name, so mesh
                    // rows appear alphabetically and the Collar row that is kept belongs to the
                    // alphabetically first Collar mesh.
                    var MeshList = comp3d.Geometry.Cast<KeyValuePair<MeshGeometry3D, string>>().OrderBy(geo => { var dc = geo; return dc.Value; });

                    foreach (var mesh in MeshList)
                    {
                        // Maps the mesh name to a color prefix; a null result means the mesh is
                        // not listed at all.
                        string prefix = DesignTabFunctions.GetPrefixFromMeshName(dt.MainWindow, mesh.Value.ToString());

                        if (prefix == null) continue;

                        // The scheme lookup ignores case, and if several settings share the prefix
                        // the first one wins. The query is lazy, so Count and each First call run
                        // the filter again.
                        IEnumerable<ColorSetting> lst = dt.KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == prefix.ToUpper());

                        if (lst.Count() > 0)
                        {
                            // Scheme color code for the prefix, plus the color dictionary of that
                            // setting's material.
                            string color = lst.First().ColorName;
                            var colorDict = ColorManager.Instance.GetColorDictionaryForMaterial(lst.First().Material);

                            // A code missing from the material dictionary is shown as Not Colored
                            // instead of a full name.
                            string fullColorName = colorDict.ContainsKey(color) ? colorDict[color].FullName : "Not Colored";

                            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };

                            // Fixed column widths in device-independent units keep the mesh rows
                            // aligned with each other.
                            int WidthLbl = 80;
                            int WidthLblSspace = 50;
                            int WidthLblColor = 50;
                            int WidthTbxMC = 200;
                            int WidthTbxPrefix = 150;
                            int WidthTbxColor = 150;

                            // Exact, case-sensitive match on Collar, unlike the scheme lookup
                            // above; only the first Collar mesh per component is listed.
                            if (prefix == "Collar" && firstLoop == false)
                            {
                                continue;
                            }

                            // Mesh row child order matters to CreateColorReportPDF: 0 to 5 are
                            // label/text pairs for mesh, prefix and color, then an override label
                            // and text box only when an override entry exists, then the scheme
                            // swatch and the override swatch. That gives 8 children without an
                            // override entry and 10 with one.
                            Label lbMesh = new Label() { Content = string.Format("MeshName: "), Height = objheight, Width = WidthLbl, FontWeight = FontWeights.Bold, Foreground = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                            sp.Children.Add(lbMesh);

                            TextBox tbMesh = new TextBox() {Text = mesh.Value.ToString(), Height = objheight, Width = WidthTbxMC , FontWeight = FontWeights.Normal, Foreground = Brushes.Black, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true};
                            sp.Children.Add(tbMesh);

                            Label lbPrefix = new Label() { Content = string.Format("Prefix: "), Height = objheight, Width = WidthLblSspace, FontWeight = FontWeights.Bold, Foreground = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                            sp.Children.Add(lbPrefix);

                            TextBox tb = new TextBox() { Text = prefix, Height = objheight, Width = WidthTbxPrefix, FontWeight = FontWeights.Normal, Foreground = Brushes.Black, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true };
                            sp.Children.Add(tb);

                            Label lbColor = new Label() { Content = string.Format("Color: "), Height = objheight, Width = WidthLblColor, FontWeight = FontWeights.Bold, Foreground = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                            sp.Children.Add(lbColor);

                            // Shows the code with its full name, for example "C1 (Blue)" when the
                            // dictionary maps C1 to Blue, or "C1 (Not Colored)" when it does not.
                            TextBox tb_color = new TextBox() {Text = string.Format("{0} ({1})", color, fullColorName), Height = objheight, Width = WidthTbxColor, FontWeight = FontWeights.Normal, Foreground = Brushes.Black, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true};
                            sp.Children.Add(tb_color);

                            // Override columns are added whenever the component has any entry for
                            // the prefix, even one equal to the scheme color, so such rows always
                            // have 10 children.
                            if (((Component2D)e).ColorOverrides.ContainsKey(prefix))
                            {
                                // Placeholder that remains when the scheme color is empty or the
                                // override equals it; in that case the override columns are hidden
                                // below.
                                string overRideColor = "---";
                                if (color != string.Empty && ((Component2D)e).ColorOverrides.ContainsKey(prefix) && color != ((Component2D)e).ColorOverrides[prefix])
                                {
                                    if (((Component2D) e).ColorOverrides.ContainsKey(prefix))
                                    {
                                        overRideColor = ((Component2D)e).ColorOverrides[prefix];
                                    }
                                }
                                string overRideName = overRideColor;

                                // The full name comes from the scheme setting's material
                                // dictionary; an override code not found there is shown as the
                                // bare code.
                                if (overRideColor != "---" && colorDict.ContainsKey(overRideColor)) overRideName = colorDict[overRideColor].FullName;

                                // Override label is twice the color label width (100), matching
                                // the offset used for the swatch margin below.
                                Label lbOverRideColor = new Label() { Content = string.Format("Override Color: "), Height = objheight, Width = WidthLblColor*2, FontWeight = FontWeights.Bold, Foreground = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                                sp.Children.Add(lbOverRideColor);

                                TextBox tbOverRideColor = new TextBox() {Text = string.Format("{0} ({1})", overRideColor, overRideName), Height = objheight, Width = WidthTbxColor+50, FontWeight = FontWeights.Normal, Foreground = Brushes.Black, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true};
                                // Hidden, not removed, so the row keeps its 10 children for the
                                // PDF reader and its columns keep their space.
                                if (overRideColor == "---")
                                {
                                    tbOverRideColor.Visibility = Visibility.Hidden;
                                    tbOverRideColor.Text = string.Empty;
                                    lbOverRideColor.Visibility = Visibility.Hidden;
                                }
                                sp.Children.Add(tbOverRideColor);
                            }

                            // Without override columns the swatch is pushed right by 50*2 + 150 +
                            // 53 = 303, the width of the override label (100) and text box (200)
                            // plus the usual 3 margin, so swatches form one column across both
                            // kinds of row.
                            Rectangle rct = new Rectangle
                            {
                                Margin = !((Component2D) e).ColorOverrides.ContainsKey(prefix) ? new Thickness((WidthLblColor*2) + (WidthTbxColor) + 53, 0, 0, 0): new Thickness(3,0, 0, 0),
                                Height = 20,
                                Width = 20,
                                HorizontalAlignment = HorizontalAlignment.Left
                            };

                            // The swatch color is resolved from the prefix and color code and the
                            // code becomes its tooltip; an empty code leaves a transparent swatch.
                            if (color != string.Empty)
                            {
                                var col = ColorManager.Instance.GetColorFromColorName(prefix, color);
                                rct.Fill = ColorHelper.Convert_Color_To_SolidColorBrush(col);
                                rct.ToolTip = color;
                            }
                            else rct.Fill = Brushes.Transparent;

                            sp.Children.Add(rct);

                            // Override swatch; its Fill stays null unless the override differs
                            // from a non-empty scheme color, and the PDF reader substitutes a
                            // transparent value for a null fill.
                            Rectangle rctOverride = new Rectangle
                            {
                                Margin = new Thickness(3, 0, 0, 0),
                                Height = 20,
                                Width = 20,
                                HorizontalAlignment = HorizontalAlignment.Left
                            };

                            // Same test that decides whether the override text is shown, so the
                            // override swatch and the override text agree.
                            if (color != string.Empty && ((Component2D)e).ColorOverrides.ContainsKey(prefix) && color != ((Component2D)e).ColorOverrides[prefix])
                            {
                                if (((Component2D)e).ColorOverrides.ContainsKey(prefix))
                                {
                                    string overRideColor = ((Component2D) e).ColorOverrides[prefix];
                                    var col1 = ColorManager.Instance.GetColorFromColorName(prefix, overRideColor);
                                    rctOverride.Fill = ColorHelper.Convert_Color_To_SolidColorBrush(col1);
                                    rctOverride.ToolTip = overRideColor;
                                }
                                else rctOverride.Fill = Brushes.Transparent;
                            }

                            // Added even when empty, so every mesh row ends with two rectangles,
                            // as the PDF reader expects.
                            sp.Children.Add(rctOverride);

                            //iterate after match is made

                            if (prefix == "Collar") firstLoop = false;

                            // The Collar flag is cleared just before this line and only after a
                            // Collar row is built, so a Collar mesh with no scheme match does not
                            // hide later Collar meshes.
                            ParentStack.Children.Add(sp);
                        }
                    }
                }

                // Bottom export button; both buttons share one handler that exports the whole
                // parent panel.
                Button PrintColorReport2 = new Button() { Content = "Export PDF", Width = 90, Height = 26, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(5), Background = Brushes.LightGreen, BorderThickness = new Thickness(0) };
                PrintColorReport2.Click += PrintColorReportBtn_Click;
                ParentStack.Children.Add(PrintColorReport2);

                // Dialog title combines a fixed label with the tab data's header name.
                string title = string.Format("Color List - {0}", dt.KCD_Data.HeaderName);

                // Hosts the panel in the scrolling message box at 650 by 500 with an OK button.
                ScrollerMsgBox sm = new ScrollerMsgBox(title, "Component Prefix/Colors", ParentStack, string.Empty, false, 650, 500, MessageBoxButton.OK);
                sm.Show();

            }
            catch (System.Exception er)
            {
                // Failures are only logged to the console; the user sees no dialog and no message.
                System.Console.WriteLine(er.Message);
            }
        }

        /// <summary>
        /// Both Export PDF buttons land here; the button's parent is the report's outer StackPanel,
        /// which is passed whole to the PDF builder with a fixed title.
        /// </summary>
        private static void PrintColorReportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = (Button)sender;
                if (b.Parent is StackPanel)
                {
                    StackPanel sp = (StackPanel)b.Parent;
                    CreateColorReportPDF("Color Report",sp);
                }

            }
        }

        #endregion

        /// <summary>
        /// Builds the same component, prefix and color information as plain text and shows it in a
        /// read-only text box. Unlike the dialog report, meshes come in the Geometry collection's
        /// own order, every Collar mesh is listed, and no swatches are drawn.
        /// </summary>
        public static void Generate_ColorListText(DesignTab dt)
        {
            try
            {
                int SelectedTab = dt.MainWindow.tabControl.SelectedIndex;

                IEnumerable<UIElement> Component2Ds = dt.DesignPanel.Children.Cast<UIElement>().Where(elem => elem is Component2D);

                // txtReport is the displayed, human-readable form; txtClipable is a tab-separated
                // variant built in parallel.
                string txtReport = string.Empty;
                string txtClipable = string.Empty;

                foreach (UIElement e in Component2Ds)
                {
                    Component2D compt = (Component2D) e;
                    Component3D comp3d = DesignTabFunctions.GetComponent3DFromID(dt, compt.ID);

                    #region - HeaderText -

                    // A dashed separator opens each component block, and another closes the whole
                    // report.
                    txtReport += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
                    txtReport += string.Format("Component Name: {0}\n", compt.ComponentName);
                    
                    txtClipable += string.Format("{0}\n", compt.ComponentName);

                    #endregion

                    // Geometry entries are read through Value as the mesh name, as in the dialog
                    // report.
                    foreach (var mesh in comp3d.Geometry)
                    {
                        string prefix = DesignTabFunctions.GetPrefixFromMeshName(dt.MainWindow, mesh.Value.ToString());

                        // Meshes with no prefix are left out of both text forms.
                        if (prefix == null) continue;

                        // Case-insensitive prefix match in which the first matching setting wins.
                        IEnumerable<ColorSetting> lst = dt.KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == prefix.ToUpper());

                        if (lst.Count() > 0)
                        {
                            string color = lst.First().ColorName;
                            
                            var colorDict = ColorManager.Instance.GetColorDictionaryForMaterial
                                                (lst.First().Material);

                            // A code missing from the material dictionary reads Not Colored.
                            string fullColorName = colorDict.ContainsKey(color) ? colorDict[color].FullName : "Not Colored";

                            // This report line has no newline yet; the override section below ends
                            // it. Example: "Mesh_A | Body | C1 (Blue)" followed by either "| C2
                            // (Green)*\n" or just "\n".
                            txtReport += string.Format("{0} | {1} | {2} ({3})", mesh.Value.ToString(), prefix,color, fullColorName);
                            
                            // Tab-separated form carrying mesh, prefix and color code, with a
                            // trailing space.
                            txtClipable += string.Format("{0}\t{1}\t{2} ", mesh.Value.ToString(), prefix, color);

                            #region - overridecolor -
                            // An override is written only when the scheme color is non-empty, the
                            // component has an override for the prefix, and the two differ; the
                            // star marks it.
                            if (color != string.Empty && compt.ColorOverrides.ContainsKey(prefix) && color != compt.ColorOverrides[prefix])
                            {
                                if (compt.ColorOverrides.ContainsKey(prefix))
                                {
                                    string overRideColor = compt.ColorOverrides.ContainsKey(prefix) ? compt.ColorOverrides[prefix] : string.Empty;
                                    // An override code not in the dictionary gets an empty full
                                    // name, which gives text such as "C2 ()".
                                    string overRideFullName = colorDict.ContainsKey(overRideColor) ? colorDict[overRideColor].FullName : string.Empty;
                                    overRideColor = string.Format("{0} ({1})", overRideColor, overRideFullName);

                                    txtReport += string.Format("| {0}*\n", overRideColor);
                                    txtClipable += string.Format("\t{0}*\n", overRideColor);
                                }
                                else
                                {
                                    txtReport += string.Format("\n");
                                    txtClipable += string.Format("\n");
                                }
                            }
                            else
                            {
                                // Without a differing override, the mesh's line simply ends here
                                // in both forms.
                                txtReport += string.Format("\n");
                                txtClipable += string.Format("\n");

                            }

                            #endregion
                        }
                    }

                    // Blank line between components in the tab-separated form.
                    txtClipable += string.Format("\n");
                }

                txtReport += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");

                 // Legend for the star that marks override entries.
                 txtReport = txtReport + string.Format("* Color Override");

                #region - output window -
                
                StackPanel ParentStack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 5) };

                // The whole report sits in one read-only text box, so its text can still be
                // selected and copied.
                TextBox tbOutput = new TextBox() { Text = txtReport, FontWeight = FontWeights.Normal, Foreground = Brushes.Black, Background = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, IsReadOnly = true };
                ParentStack.Children.Add(tbOutput);

                string title = string.Format("Color List - {0}", dt.KCD_Data.HeaderName);

                ScrollerMsgBox sm = new ScrollerMsgBox(title, "Component Prefix/Colors", ParentStack, string.Empty, false,650,500, MessageBoxButton.OK);
                sm.Show();

                #endregion
            }
            catch (System.Exception er)
            {
                // Errors are logged to the console only.
                System.Console.WriteLine(er.Message);
            }
        }

        #region - CreateColorReportPDF -
        /// <summary>
        /// Turns the report panel's rows into a PDF: each StackPanel child becomes one
        /// pipe-delimited line, lines are grouped 25 per page, pages are drawn, and the user picks
        /// where to save. Parsing relies on the child positions set by Generate_ColorReport.
        /// </summary>
        static void CreateColorReportPDF(string title, StackPanel VerticalStack)
        {
            try
            {
                // Create a new PDF document
                PdfDocument document = new PdfDocument();
                // Document title metadata is set to the passed report title.
                document.Info.Title = title;

                // Every row counts as one of the 25 lines on a page, whether it is a component
                // title or a mesh.
                int rowsperpage = 25;

                Dictionary<int, StackPanel> ComponentsPrefixesColors = new Dictionary<int, StackPanel>();
                // within the supplied STACKPANEL, every COMPONENT (as a StackPanel) is a UIElement with COMPONENT NAME, FILENAME, and all of the Prefix COLORS
                // We just need to query for those StackPanels
                IEnumerable<StackPanel> lst = VerticalStack.Children.Cast<UIElement>().Where(elem => elem is StackPanel).Select(elem => elem as StackPanel);

                int totalPages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(lst.Count()/rowsperpage)));
                int currentpagenum = 1;
                // counter is the 1-based slot the next row takes on the current page;
                // currentPageNum is passed to the page builder as its starting page number.
                Dictionary<int, List<string>> CompsCols = new Dictionary<int, List<string>>(); int counter = 1; int currentPageNum = 1;

                // Rows are handled in panel order, so the PDF keeps the dialog's order.
                foreach (StackPanel sp in lst)
                {
                    string compPrefColStr = string.Empty;

                    // Fewer than eight children marks a component header row (four children),
                    // whose child 1 holds the name; because this line has no pipe, the page
                    // builder later draws it as a title.
                    if (sp.Children.Count < 8)
                    {
                        compPrefColStr = ((TextBox)sp.Children[1]).Text;//component name

                    }
                    else if (sp.Children.Count == 8)
                    {
                        // Eight children means a mesh row without override columns, so the scheme
                        // swatch is child 6 and the override swatch child 7.
                        string Mesh = ((TextBox)sp.Children[3]).Text;
                        string Prefix = ((TextBox)sp.Children[5]).Text;
                        string Color = ((Rectangle)sp.Children[6]).Fill.ToString();
                        // ToString on a solid brush gives its #AARRGGBB color; a null override
                        // fill becomes #00FFFFFF so the hex parser always gets a value.
                        string OverrideColor = ((Rectangle)sp.Children[7]).Fill != null ? ((Rectangle)sp.Children[7]).Fill.ToString() : "#00FFFFFF";

                        // The name looked up from the override swatch's color fills the third
                        // field, which the page builder prints as the Color text.
                        var col = GraphicsHelper.Converter.GetColorFromHexString(OverrideColor);
                        string ColorName = ColorManager.Instance.GetColorNameFromColor(Mesh, col);

                        // Five pipe-separated fields; fields 4 and 5 are the swatch hex colors the
                        // page builder parses.
                        compPrefColStr = string.Format("{0}|{1}|{2}|{3}|{4}", Mesh, Prefix, ColorName, Color, OverrideColor);
                    }
                    else if (sp.Children.Count > 8)
                    {
                        // More than eight children means a row with override columns (10
                        // children), so the swatches sit at children 8 and 9.
                        string Mesh = ((TextBox)sp.Children[3]).Text;
                        string Prefix = ((TextBox)sp.Children[5]).Text;
                        string Color = ((TextBox)sp.Children[7]).Text;
                        string Color1 = ((Rectangle)sp.Children[8]).Fill.ToString();
                        // A null override fill again becomes #00FFFFFF.
                        string Color2 = ((Rectangle)sp.Children[9]).Fill != null ? ((Rectangle)sp.Children[9]).Fill.ToString() : "#00FFFFFF";

                        var col = GraphicsHelper.Converter.GetColorFromHexString(Color2);
                        string ColorName = ColorManager.Instance.GetColorNameFromColor(Mesh, col);

                        compPrefColStr = string.Format("{0}|{1}|{2}|{3}|{4}", Mesh, Prefix, Color, Color1, Color2);
                    }

                    //now we can Add to the CompsCols Dictionary
                    if (counter <= rowsperpage)
                    {
                        // Rows fill the current page until counter passes 25; both branches file
                        // the row and advance counter, creating the page's list on first use.
                        if (CompsCols.ContainsKey(currentpagenum))
                        {
                            CompsCols[currentpagenum].Add(string.Format("{0}", compPrefColStr));
                            counter++;
                        }
                        else
                        {
                            CompsCols.Add(currentpagenum, new List<string> { string.Format("{0}", compPrefColStr) });
                            counter++;
                        }
                    }
                    else
                    {
                        // Page is full, so the next page starts with this row in slot 1. Example:
                        // 60 rows give pages 1, 2 and 3 holding 25, 25 and 10; an empty panel
                        // gives no pages.
                        counter = 1;
                        currentpagenum++;

                        if (CompsCols.ContainsKey(currentpagenum))
                        {
                            CompsCols[currentpagenum].Add(string.Format("{0}", compPrefColStr));
                            counter++;
                        }
                        else
                        {
                            CompsCols.Add(currentpagenum, new List<string> { string.Format("{0}", compPrefColStr) });
                            counter++;
                        }

                    }
                }

                // The pages are added straight to document, so the returned list is not needed for
                // saving. A layout failure inside the page builder is logged and passed on, so the
                // dialog does not appear and no partial PDF is saved.
                List<PdfPage> ColorReportFile = CreateColorReportPage(document, title, CompsCols, currentPageNum);

                XFont _BodyFont2 = new XFont("Verdana", 10, XFontStyleEx.Regular);
                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Far;

                try
                {
                    // The suggested file name is the title plus .pdf, e.g. "Color Report.pdf";
                    // RestoreDirectory puts the process's current directory back after the dialog
                    // closes.
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog
                    {
                        Filter = "PDF Files |*.pdf",
                        RestoreDirectory = true,
                        FileName = string.Format("{0}.pdf", title)
                    };

                    // Nothing is written if the user cancels.
                    if (saveFileDialog1.ShowDialog() == true)
                    {
                        if (saveFileDialog1 != null && saveFileDialog1.FileName != null)
                        {
                            // Saves the document, then passes the saved path to Process.Start.
                            document.Save(saveFileDialog1.FileName);
                            Process.Start(saveFileDialog1.FileName);
                        }
                    }

                }
                catch
                {
                    // Any save or launch failure produces a single error box.
                    MessageBox.Show("Error writing PDF", "PDF Output Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                }


            }
            catch (System.Exception er)
            {
                // Failures in row parsing or page drawing end up here and are only logged.
                System.Console.WriteLine(er.Message);
            }

        }

        #endregion - CreateColorReportPDF-

        #region - Drawing Styles -

        /// <summary>
        /// Draws one PDF page for each entry of data, each with a logo, a title, column headings
        /// and up to 25 rows. Pages are added to document directly.
        /// </summary>
        private static List<PdfPage> CreateColorReportPage(PdfDocument document, string title, Dictionary<int, List<string>> data, int pagenum)
        {
            // Create a new page
            List<PdfPage> ColorReportFile = new List<PdfPage>();
            try
            {
                foreach (KeyValuePair<int, List<string>> pg in data)
                {
                    // Vertical cursor in points: the heading rule is drawn at 85 and rows start 10
                    // below it, at 95.
                    int currentYaxis = 85;
                    PdfPage page = document.AddPage();
                    // US Letter size in points, 8.5 by 11 inches at 72 points per inch.
                    page.Width = 612;  //612 X 792
                    page.Height = 792;
                    // Graphics surface and text formatter for this page; XTextFormatter lays text
                    // out within each given rectangle.
                    XGraphics XGph = XGraphics.FromPdfPage(page);
                    XTextFormatter XtF = new XTextFormatter(XGph);

                    #region HEADER

                    //Header Logo
                    string logo = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? Logo_Rep : Logo_Quavivan;
                    // Logo choice compares the user class without regard to case; if the image
                    // cannot be loaded, FromFile throws and the whole export stops.
                    string ImageSourceLocation = string.Format("{0}\\{1}", _ImageSourcePath, logo);
                    XImage mainLogo = XImage.FromFile(ImageSourceLocation);

                    // Logo drawn at 120 by 38 points in the top-left corner.
                    XGph.DrawImage(mainLogo, 40, 10, 120, 38);

                    XColor WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                    XColor BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                    //Report Title
                    XFont _TitleFont1 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 18, XFontStyleEx.Bold);
                    // Each text cell is first painted solid white, and its text is then drawn at
                    // the cell's top left.
                    XRect ReportTitleRect = new XRect(475, 10, 120, 26);
                    XGph.DrawRectangle(new XSolidBrush(WhiteColor), ReportTitleRect);
                    XtF.Alignment = XParagraphAlignment.Left;
                    XtF.DrawString("Color Report", _TitleFont1, new XSolidBrush(BlackColor), ReportTitleRect, XStringFormats.TopLeft);

                    //---------------------------------
                    WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                    BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                    XFont _HeadFont1 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 14, XFontStyleEx.Bold);
                    // Three column headings at y 65, starting at x 40, 250 and 415.
                    XRect CompPrefColorTabRect = new XRect(40, 65, 200, 26);
                    XGph.DrawRectangle(new XSolidBrush(WhiteColor), CompPrefColorTabRect);
                    XtF.Alignment = XParagraphAlignment.Left;
                    XtF.DrawString("Component / Prefix", _HeadFont1, new XSolidBrush(BlackColor), CompPrefColorTabRect, XStringFormats.TopLeft);

                    WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                    BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                    XFont _HeadFont2 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 14, XFontStyleEx.Bold);
                    XRect ColorTabRect = new XRect(250, 65, 120, 26);
                    XGph.DrawRectangle(new XSolidBrush(WhiteColor), ColorTabRect);
                    XtF.Alignment = XParagraphAlignment.Left;
                    XtF.DrawString("Color", _HeadFont2, new XSolidBrush(BlackColor), ColorTabRect, XStringFormats.TopLeft);

                    WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                    BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                    XFont _HeadFont3 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 14, XFontStyleEx.Bold);
                    XRect OverrideColorTabRect = new XRect(415, 65, 120, 26);
                    XGph.DrawRectangle(new XSolidBrush(WhiteColor), OverrideColorTabRect);
                    XtF.Alignment = XParagraphAlignment.Left;
                    XtF.DrawString("Override Color", _HeadFont3, new XSolidBrush(BlackColor), OverrideColorTabRect, XStringFormats.TopLeft);

                    // Gray rule from x 40 to 600 under the headings, then the cursor moves down to
                    // the first row.
                    XGph.DrawLine(_BreakLineColor, 40, currentYaxis, 600, currentYaxis);
                    currentYaxis += 10;
                    #endregion - Header -

                    #region Component Prefix Color Sections
                    // Lines for this page, in the order they were filed.
                    List<string> pageData = pg.Value;

                    foreach (var line in pageData)
                    {
                        // A line with no pipe is a component title: bold text in a 450-wide cell,
                        // a light rule 16 below its top, then the next row.
                        if (!line.Contains("|"))
                        {
                            WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                            BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XFont _BodyFont12 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Bold);
                            XRect ComponentRect = new XRect(40, currentYaxis, 450, 23);
                            XGph.DrawRectangle(new XSolidBrush(WhiteColor), ComponentRect);
                            XtF.Alignment = XParagraphAlignment.Left;
                            XtF.DrawString(line, _BodyFont12, new XSolidBrush(BlackColor), ComponentRect, XStringFormats.TopLeft);

                            XGph.DrawLine(_BreakLightLineColor, 40, currentYaxis+16, 600, currentYaxis+16);
                            // Every row, title or mesh, advances 27 points, so on a full page the
                            // 25th row spans 95 + 24*27 = 743 to 766, above the footer.
                            currentYaxis += 27;
                            continue;
                        }

                        // Mesh line fields are mesh, prefix, color text, scheme swatch hex and
                        // override swatch hex; a line with fewer than five fields would throw on
                        // indexing.
                        List<string> strList = line.Split('|').ToList();

                        string MeshName = strList[0].Trim();
                        // Empty prefix or color text prints as ---.
                        string Prefix = (strList[1].Trim() != string.Empty) ? strList[1].Trim() : "---";
                        string Color = (strList[2].Trim() != string.Empty) ? strList[2].Trim() : "---";

                        // The scheme swatch is parsed when the prefix is set, and the override
                        // swatch when the color text is set; otherwise each is transparent.
                        System.Windows.Media.Color srcColor = (Prefix != "---") ? GraphicsHelper.Converter.GetColorFromHexString(strList[3].Trim()) :
                                                             System.Windows.Media.Colors.Transparent;

                        System.Windows.Media.Color ovrdColor = (Color != "---") ? GraphicsHelper.Converter.GetColorFromHexString(strList[4].Trim()) :
                                                             System.Windows.Media.Colors.Transparent;

                        #region MeshName
                        WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XFont _BodyFont1 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Regular);
                        // Mesh name cell at x 40, 200 wide.
                        XRect MeshNameRect = new XRect(40, currentYaxis, 200, 23);
                        XGph.DrawRectangle(new XSolidBrush(WhiteColor), MeshNameRect);
                        XtF.Alignment = XParagraphAlignment.Left;
                        XtF.DrawString(MeshName, _BodyFont1, new XSolidBrush(BlackColor), MeshNameRect, XStringFormats.TopLeft);
                        #endregion

                        #region MAC Prefix
                        WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XFont _BodyFont2 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Regular);
                        // Prefix cell at x 250, 120 wide.
                        XRect PrefixRect = new XRect(250, currentYaxis, 120, 23);
                        XGph.DrawRectangle(new XSolidBrush(WhiteColor), PrefixRect);
                        XtF.Alignment = XParagraphAlignment.Left;
                        XtF.DrawString(Prefix, _BodyFont2, new XSolidBrush(BlackColor), PrefixRect, XStringFormats.TopLeft);
                        #endregion

                        #region Color
                        var XSRcColor = new XColor { A = srcColor.A, R = srcColor.R, G = srcColor.G, B = srcColor.B };

                        // Scheme swatch: a 23 by 18 box at x 375, raised 5 points to sit level
                        // with the text; a transparent color leaves the box invisible.
                        XRect BoxRect = new XRect(375, currentYaxis - 5, 23, 18);
                        XGph.DrawRectangle(new XSolidBrush(XSRcColor), BoxRect);

                        WhiteColor = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        BlackColor = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XFont _BodyFont3 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Regular);
                        // Color text cell at x 416, just right of the scheme swatch.
                        XRect ColorRect = new XRect(416, currentYaxis, 120, 18);
                        XGph.DrawRectangle(new XSolidBrush(WhiteColor), ColorRect);
                        XtF.Alignment = XParagraphAlignment.Left;
                        XtF.DrawString(Color, _BodyFont3, new XSolidBrush(BlackColor), ColorRect, XStringFormats.TopLeft);
                        #endregion

                        #region Override Color
                        var XOvrdColor = new XColor { A = ovrdColor.A, R = ovrdColor.R, G = ovrdColor.G, B = ovrdColor.B };

                        WhiteColor = new XColor { A = 255, R = 235, G = 235, B = 235 };
                        // Override swatch at x 542, the same size and offset as the scheme swatch.
                        XRect OvrdRect = new XRect(542, currentYaxis - 5, 23, 18);
                        XGph.DrawRectangle(new XSolidBrush(XOvrdColor), OvrdRect);

                        // Light rule 18 below the row top separates mesh rows.
                        XGph.DrawLine(_BreakLightLineColor, 40, currentYaxis + 18, 600, currentYaxis + 18);

                        currentYaxis += 27;
                        #endregion

                        #region Pagination

                        // Footer area is the page box shrunk by 10 points at top and bottom; with
                        // centered, far-aligned text, the footer sits centered 10 points above the
                        // bottom edge.
                        var box = page.MediaBox.ToXRect();
                        box.Inflate(0, -10);

                        var pageFont = new XFont("Verdana", 10, XFontStyleEx.Regular);
                        var pageFormat = new XStringFormat();
                        pageFormat.Alignment = XStringAlignment.Center;
                        pageFormat.LineAlignment = XLineAlignment.Far;

                        // Footer shows the title, this page's key and the page count, e.g. "Color
                        // Report - Page 2 of 3"; it is drawn after each row, at the same spot.
                        XGph.DrawString(string.Format("{0} - Page {1} of {2}", title, pg.Key, data.Count),
                            _BodyFont, XBrushes.Black, box, pageFormat);

                        pagenum++;

                        #endregion
                    }
                    #endregion
                }
            }
            catch (System.Exception er)
            {
                // Logged here with the page builder's message, then rethrown with a bare throw so
                // the original stack trace is kept.
                System.Console.WriteLine(er.Message);
                throw;
            }
            return ColorReportFile;
        }

        #endregion

    }
}
