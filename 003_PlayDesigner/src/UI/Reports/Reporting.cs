/*
 * Builds a plain-text table of the design's posts and shows it in a scrolling message window. The
 * system type code on the design tab picks which post finder methods on the design panel fill two
 * lists: standard posts and RV posts. Each post becomes one row, giving its part numbers, a suffix
 * built from the file names of the items that depend on it, its ID, its name and a comma-separated
 * list of those dependents. A header row goes on top, and the window opens only when at least one
 * row was produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayDesigner.UI.Reports
{
    /// <summary>
    /// Holds static report builders that read the given design tab and have no state of their own.
    /// </summary>
    public class Reporting
    {

        /// <summary>
        /// Generate Report of all posts in the structure.
        /// </summary>
        public static void Generate_PostReport(DesignTab dt)
        {
            // Width values passed to GenerateFieldValue for the seven columns. The header and
            // every row use the same values, so a change here affects both.
            double ColumnOne = 5;
            double ColumnTwo = 25;
            double ColumnThree = 25;
            double ColumnFour = 7;
            double ColumnFive = 40;
            double ColumnSix = 45;
            double ColumnSeven = 70;
            MainWindow mw = dt.MainWindow;


            List<PlayDesigner.Data_Structures.Component2D> listOfPosts = new List<Data_Structures.Component2D>();
            List<PlayDesigner.Data_Structures.Component2D> listOfPostsRV = new List<Data_Structures.Component2D>();

            // The type code is upper-cased, so "rh5" matches like "RH5". RH5 and RH3 fill both
            // lists. R5 and R35 fill only the standard list, and RV5 fills only the RV list. Any
            // other code leaves both lists empty, so no report is shown.
            if (dt.KCD_Data.SystemType.ToUpper() == "R5" || dt.KCD_Data.SystemType.ToUpper() == "RH5")
            {
                listOfPosts = dt.DesignPanel.FindAllPostsR5().ToList();

                if (dt.KCD_Data.SystemType.ToUpper() == "RH5")
                    listOfPostsRV = dt.DesignPanel.FindAllPostsRV5().ToList();
            }
            else if (dt.KCD_Data.SystemType.ToUpper() == "R35" || dt.KCD_Data.SystemType.ToUpper() == "RH3")
            {
                listOfPosts = dt.DesignPanel.FindAllPostsR35().ToList();

                if (dt.KCD_Data.SystemType.ToUpper() == "RH3")
                    listOfPostsRV = dt.DesignPanel.FindAllPostsRV5().ToList();
            }
            else if (dt.KCD_Data.SystemType.ToUpper() == "RV5")
            {
                listOfPostsRV = dt.DesignPanel.FindAllPostsRV5().ToList();
            }

            

            string line = string.Empty;
            // The counter is shared by both loops, so numbering runs on across them: three
            // standard posts and two RV posts give rows 1 to 5.
            int counter = 1;
            foreach (var p in listOfPosts)
            {
                var p2D = p;
                var p3D = DesignTabFunctions.GetComponent3DFromID(dt, p2D.ID);
                List<PlayDesigner.Data_Structures.Component2D> dependentItems = DesignTabFunctions.GetDependentItemsForPostID(dt, p2D.ID);

              

                //Create Dependent String
                string dependentString = string.Empty;
                // Joins the dependents' names with ", " and adds no separator after the last one.
                // For example, dependents A, B and C give "A, B, C".
                foreach (var d in dependentItems)
                {
                    dependentString += d.ComponentName;

                    if (d != dependentItems.Last())
                        dependentString += ", ";
                }

                //Create Suffix
                string suffix = "---";
                // The suffix starts as "---" and becomes "SM" when the post's file name contains
                // "-SM". While it is still "---", the first dependent whose file name is in the
                // main window's suffix dictionary replaces it; after that, each match is appended.
                // For example, an "-SM" post with dependents mapped to "B" and "C" gets "SMBC".
                if (p2D.FileName.Contains("-SM"))
                    suffix = "SM";
                foreach (var d in dependentItems)
                {
                    if (suffix == "---")
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(d.FileName))
                            suffix = mw.FilenameSuffixDictionary[d.FileName];
                        else
                        {
                            // A dependent with no dictionary entry still adds "F" when the post is
                            // in the "Posts" family and its file name contains "F". This can
                            // repeat once per unmatched dependent.
                            if (p2D.Family == "Posts" && (p2D.FileName.Contains("F")))
                                suffix = "F";
                        }
                    }
                    else
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(d.FileName))
                            suffix += mw.FilenameSuffixDictionary[d.FileName];
                        else
                        {
                            if (p2D.Family == "Posts" && (p2D.FileName.Contains("F")))
                                suffix += "F";
                        }
                    }
                }

                // Aluminum posts get "A" appended, or "A" replaces "---" when no other suffix was
                // found.
                if (dt.KCD_Data.PostMaterial != string.Empty && dt.KCD_Data.PostMaterial == "Aluminum")
                {
                    if (suffix != "---")
                        suffix += "A";
                    else
                        suffix = "A";
                }

                // Each cell is built by GenerateFieldValue from its text and its width. The cells
                // are joined with no separator, and each row ends with "\n".
                string col1 = DesignTabFunctions.GenerateFieldValue(counter.ToString(), ColumnOne);
                string col2 = DesignTabFunctions.GenerateFieldValue(p2D.PartNumber, ColumnTwo);
                string col3 = DesignTabFunctions.GenerateFieldValue(DesignTabFunctions.GetAXPartNumber(dt, p2D), ColumnThree);
                string col4 = DesignTabFunctions.GenerateFieldValue(suffix, ColumnFour);
                string col5 = DesignTabFunctions.GenerateFieldValue(p2D.ID.ToString(), ColumnFive);
                string col6 = DesignTabFunctions.GenerateFieldValue(p2D.ComponentName, ColumnSix);
                string col7 = DesignTabFunctions.GenerateFieldValue(dependentString, ColumnSeven);

                line += $"{col1}{col2}{col3}{col4}{col5}{col6}{col7}\n";

                counter++;
            }

            // RV posts use the same row layout as standard posts. Their suffix takes only "SM" and
            // dictionary values, with no "F" fallback and no aluminum "A".
            foreach (var p in listOfPostsRV)
            {
                var p2D = p;
                var p3D = DesignTabFunctions.GetComponent3DFromID(dt, p2D.ID);
                List<PlayDesigner.Data_Structures.Component2D> dependentItems = DesignTabFunctions.GetDependentItemsForPostID(dt, p2D.ID);



                //Create Dependent String
                string dependentString = string.Empty;
                foreach (var d in dependentItems)
                {
                    dependentString += d.ComponentName;

                    if (d != dependentItems.Last())
                        dependentString += ", ";
                }

                //Create Suffix
                string suffix = "---";
                if (p2D.FileName.Contains("-SM"))
                    suffix = "SM";
                foreach (var d in dependentItems)
                {
                    if (suffix == "---")
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(d.FileName))
                            suffix = mw.FilenameSuffixDictionary[d.FileName];
                    }
                    else
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(d.FileName))
                            suffix += mw.FilenameSuffixDictionary[d.FileName];
                    }
                }

                string col1 = DesignTabFunctions.GenerateFieldValue(counter.ToString(), ColumnOne);
                string col2 = DesignTabFunctions.GenerateFieldValue(p2D.PartNumber, ColumnTwo);
                string col3 = DesignTabFunctions.GenerateFieldValue(DesignTabFunctions.GetAXPartNumber(dt, p2D), ColumnThree);
                string col4 = DesignTabFunctions.GenerateFieldValue(suffix, ColumnFour);
                string col5 = DesignTabFunctions.GenerateFieldValue(p2D.ID.ToString(), ColumnFive);
                string col6 = DesignTabFunctions.GenerateFieldValue(p2D.ComponentName, ColumnSix);
                string col7 = DesignTabFunctions.GenerateFieldValue(dependentString, ColumnSeven);

                line += $"{col1}{col2}{col3}{col4}{col5}{col6}{col7}\n";

                counter++;
            }

            // An empty row string means neither list had posts, so no window opens.
            if (line != string.Empty)
            {
                string col1 = DesignTabFunctions.GenerateFieldValue("#", ColumnOne);
                string col2 = DesignTabFunctions.GenerateFieldValue("Part #", ColumnTwo);
                string col3 = DesignTabFunctions.GenerateFieldValue("AX Part #", ColumnThree);
                string col4 = DesignTabFunctions.GenerateFieldValue("Suffix", ColumnFour);
                string col5 = DesignTabFunctions.GenerateFieldValue("GUID", ColumnFive);
                string col6 = DesignTabFunctions.GenerateFieldValue("Component Name", ColumnSix);
                string col7 = DesignTabFunctions.GenerateFieldValue("Dependent(s)", ColumnSeven);

                // The report is the header row, a newline, the data rows, then one extra newline.
                string theReport = $"{col1}{col2}{col3}{col4}{col5}{col6}{col7}" + $"\n{line}\n";

                // Courier New is a fixed-width font, so characters line up column by column in the
                // window.
                UI.Helpers.ScrollerMsgBox reportWindow = new UI.Helpers.ScrollerMsgBox("Posts Report", theReport, "Courier New", PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFEBEBEB"), 1400, 500, false);
                reportWindow.Show();
            }

        }
    }
}
