/*
 * Static helpers and constants for the site plan window: table titles, named sheet sizes, tuple
 * comparisons, line-connectivity tests and depth-first walks. The connectivity tests compare lines
 * given as four-double tuples. The walks collect every index reachable from a start index in a map
 * from line index to neighbour indices.
 */
using HelixToolkit.Wpf;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {

        public enum Direction { Clockwise, Counterclockwise, Collinear }

        private static string MLT_Title = "MOUNT LOCATIONS TABLE";
        private static string MOT_Title = "MOUNT ORDINATE TABLE";
        private static string Qty_Header = "LOCATIONS";

        /// <summary>
        /// Named sheet sizes as Point pairs; the MOT_ set holds separate values for the ordinate
        /// table layout.
        /// </summary>
        private static Point LetterSize = new Point(650, 505);
        private static Point LegalSize = new Point(875, 493);
        private static Point LedgerSize = new Point(1090, 683);
        private static Point ArchDSize = new Point(2465, 1562);
        private static Point MOT_LetterSize = new Point(782, 493);
        private static Point MOT_LegalSize = new Point(1040, 506);
        private static Point MOT_LedgerSize = new Point(1230, 683);
        private static Point MOT_ArchDSize = new Point(2580, 1566);

        /// <summary>
        /// True when point1's first item is greater than point2's; equal items give false.
        /// </summary>
        internal static bool CompareY((double, double) point1, (double, double) point2)
        {
            return point1.Item1 > point2.Item1;
        }

        internal static bool CompareX((double, double) point1, (double, double) point2)
        {
            return point1.Item1 > point2.Item1;
        }

        /// <summary>
        /// Treats two lines as connected when line1's Item1 or Item3 exactly equals line2's Item1
        /// or Item3; Item2 and Item4 are not compared. Example: (0, 0, 5, 0) and (5, 2, 9, 2) match
        /// on 5.
        /// </summary>
        internal static bool AreLinesConnected((double, double, double, double) line1, (double, double, double, double) line2)
        {
            return ((line1.Item1 == line2.Item1 || line1.Item1 == line2.Item3 || line1.Item3 == line2.Item1) || line1.Item3 == line2.Item3);
        }

        /// <summary>
        /// Recursive walk that adds node, then visits each neighbour not yet in connectedComponent.
        /// Every neighbour index must be a key of lineGraph, and recursion depth grows with the
        /// component's size.
        /// </summary>
        static void DepthFirstSearch(int node, List<int> connectedComponent, ref Dictionary<int, List<int>> lineGraph)
        {
            connectedComponent.Add(node);
            foreach (int neighbour in lineGraph[node])
            {
                if (!connectedComponent.Contains(neighbour))
                {
                    DepthFirstSearch(neighbour, connectedComponent, ref lineGraph);
                }
            }
        }

        /// <summary>
        /// Same test as AreLinesConnected.
        /// </summary>
        internal static bool AreLinesConnected2((double,double,double,double) line1, (double,double,double,double) line2)
        {
            return ((line1.Item1 == line2.Item1 || line1.Item1 == line2.Item3 || line1.Item3 == line2.Item1) || line1.Item3 == line2.Item3);
        }

        internal static bool AreLinesConnected3((double, double, double, double) line1, (double, double, double, double) line2)
        {
            return ((line1.Item1 == line2.Item1 || line1.Item1 == line2.Item3 || line1.Item3 == line2.Item1) || line1.Item3 == line2.Item3);
        }

        /// <summary>
        /// Same walk as DepthFirstSearch.
        /// </summary>
        static void DepthFirstSearch2(int node, List<int> connectedComponent, ref Dictionary<int, List<int>> lineGraph)
        {
            connectedComponent.Add(node);
            foreach (int neighbour in lineGraph[node])
            {
                if (!connectedComponent.Contains(neighbour))
                {
                    DepthFirstSearch2(neighbour, connectedComponent, ref lineGraph);
                }
            }
        }

        /// <summary>
        /// Per-axis closeness of two tuple points, the square test of IsCloseToPoint with
        /// SortLinesInXYOrder's default tolerance.
        /// </summary>
        private static bool CloseEnough((double x, double y) point1, (double x, double y) point2, double tolerance = 0.1)
        {
            // Bounds are inclusive: (1.0, 2.0) and (1.05, 1.95) differ by 0.05 on each axis and
            // pass, while (1.0, 2.0) and (1.0, 2.5) fail on y.
            return System.Math.Abs(point1.x - point2.x) <= tolerance && System.Math.Abs(point1.y - point2.y) <= tolerance;
        }

        /// <summary>
        /// Holds a map of the same shape DepthFirstSearch walks.
        /// </summary>
        private struct LineGraphData
        {
            public Dictionary<int, List<int>> lineGraph;
        }
        private struct LineGraphData2
        {
            public Dictionary<int, List<int>> lineGraph;
        }
    }
}
