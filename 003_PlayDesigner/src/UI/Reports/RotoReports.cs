using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PlayDesigner.Data_Structures;
using PlayDesignerData.ROTO;

namespace PlayDesigner.UI.Reports
{
    /// <summary>
    /// Builds text reports of the roto (rotomolded) components of the current design tab.
    /// </summary>
    public class RotoReports
    {
        /// <summary>
        /// Generate Report of all RotoTube (RT) components in the design tab's 2D panel: one row per
        /// component whose file is listed in RotoData.RotoTubeDictionary, with its tube sections.
        /// </summary>
        public static void Generate_RotoTubeReport(DesignTab dt)
        {
            // The column widths are passed to GenerateFieldValue for both the header and every
            // row, so the headings stay aligned with the data.
            double ColumnOne = 5;
            double ColumnTwo = 25;
            double ColumnThree = 45;
            double ColumnFour = 10;
            double ColumnFive = 70;

            // Get list of all RT Components
            List<Component2D> listOfTubes = dt.DesignPanel.Children.OfType<Component2D>().Where(c2d => RotoData.RotoTubeDictionary.ContainsKey(c2d.FileName)).ToList();

            string line = string.Empty;
            int counter = 1;
            foreach (Component2D c2D in listOfTubes)
            {
                List<TubeDataClass> sections = RotoData.RotoTubeDictionary[c2D.FileName].Values.OrderBy(t => t.Tag).ToList();

                // Each section is listed by name with its trim/drill note, in section order.
                string sectionString = string.Join(", ", sections.Select(t => t.TrimDrill != string.Empty ? string.Format("{0} ({1})", t.Name, t.TrimDrill) : t.Name));

                string col1 = DesignTabFunctions.GenerateFieldValue(counter.ToString(), ColumnOne);
                string col2 = DesignTabFunctions.GenerateFieldValue(c2D.PartNumber, ColumnTwo);
                string col3 = DesignTabFunctions.GenerateFieldValue(c2D.ComponentName, ColumnThree);
                string col4 = DesignTabFunctions.GenerateFieldValue(sections.Count.ToString(), ColumnFour);
                string col5 = DesignTabFunctions.GenerateFieldValue(sectionString, ColumnFive);

                line += $"{col1}{col2}{col3}{col4}{col5}\n";

                counter++;
            }

            // With no RT components nothing is shown, as the post report does.
            if (line != string.Empty)
            {
                string col1 = DesignTabFunctions.GenerateFieldValue("#", ColumnOne);
                string col2 = DesignTabFunctions.GenerateFieldValue("Part #", ColumnTwo);
                string col3 = DesignTabFunctions.GenerateFieldValue("Component Name", ColumnThree);
                string col4 = DesignTabFunctions.GenerateFieldValue("Sections", ColumnFour);
                string col5 = DesignTabFunctions.GenerateFieldValue("Tube Section(s)", ColumnFive);

                string theReport = $"{col1}{col2}{col3}{col4}{col5}" + $"\n{line}\n";

                // Courier New is monospaced, which keeps the padded columns lined up.
                UI.Helpers.ScrollerMsgBox reportWindow = new UI.Helpers.ScrollerMsgBox("RotoTube Report", theReport, "Courier New", PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFEBEBEB"), 1400, 500, false);
                reportWindow.Show();
            }
        }

        /// <summary>
        /// Generate Report of all roto twister components in the design tab's 2D panel: one row per
        /// section of each component whose file is listed in RotoData.RotoTwisterDictionary, with
        /// the section's part number as the Roto Twister tab of the right-click menu shows it.
        /// </summary>
        public static void Generate_RotoTwisterReport(DesignTab dt)
        {
            double ColumnOne = 5;
            double ColumnTwo = 45;
            double ColumnThree = 10;
            double ColumnFour = 25;
            double ColumnFive = 45;
            double ColumnSix = 30;

            List<Component2D> listOfTwisters = dt.DesignPanel.Children.OfType<Component2D>().Where(c2d => RotoData.RotoTwisterDictionary.ContainsKey(c2d.FileName)).ToList();

            string line = string.Empty;
            int counter = 1;
            foreach (Component2D c2D in listOfTwisters)
            {
                foreach (TwisterDataClass section in RotoData.RotoTwisterDictionary[c2D.FileName].Values.OrderBy(t => t.Tag))
                {
                    // Unknown section names show "---"; an old part number is shown as the number
                    // that replaced it.
                    string partNumber = RotoData.TwisterPNFromName.ContainsKey(section.Name) ? RotoData.TwisterPNFromName[section.Name] : "---";
                    if (RotoData.NewTwisterPNFromOldPN.ContainsKey(partNumber))
                        partNumber = RotoData.NewTwisterPNFromOldPN[partNumber];

                    string col1 = DesignTabFunctions.GenerateFieldValue(counter.ToString(), ColumnOne);
                    string col2 = DesignTabFunctions.GenerateFieldValue(c2D.ComponentName, ColumnTwo);
                    string col3 = DesignTabFunctions.GenerateFieldValue(section.Tag.ToString(), ColumnThree);
                    string col4 = DesignTabFunctions.GenerateFieldValue(partNumber, ColumnFour);
                    string col5 = DesignTabFunctions.GenerateFieldValue(section.Name, ColumnFive);
                    string col6 = DesignTabFunctions.GenerateFieldValue(section.Prefix, ColumnSix);

                    line += $"{col1}{col2}{col3}{col4}{col5}{col6}\n";
                }

                counter++;
            }

            if (line != string.Empty)
            {
                string col1 = DesignTabFunctions.GenerateFieldValue("#", ColumnOne);
                string col2 = DesignTabFunctions.GenerateFieldValue("Component Name", ColumnTwo);
                string col3 = DesignTabFunctions.GenerateFieldValue("Section", ColumnThree);
                string col4 = DesignTabFunctions.GenerateFieldValue("Part #", ColumnFour);
                string col5 = DesignTabFunctions.GenerateFieldValue("Section Name", ColumnFive);
                string col6 = DesignTabFunctions.GenerateFieldValue("Prefix", ColumnSix);

                string theReport = $"{col1}{col2}{col3}{col4}{col5}{col6}" + $"\n{line}\n";

                UI.Helpers.ScrollerMsgBox reportWindow = new UI.Helpers.ScrollerMsgBox("Roto Twister Report", theReport, "Courier New", PlayDesigner.Utilities.ColorHelper.GetBrushFromHexString("#FFEBEBEB"), 1400, 500, false);
                reportWindow.Show();
            }
        }
    }
}
