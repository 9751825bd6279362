/*
 * Shared static helpers for the site plan window: fixed table titles and size pairs, comparisons
 * on the first item of coordinate tuples, tests for whether two four-item line tuples share an
 * endpoint value, and depth-first walks that gather every node reachable from a start node in an
 * adjacency dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region Private Vars
        private static string FT_Title = "MOUNT LOCATIONS TABLE";
        private static string FOT_Title = "MOUNT ORDINATE TABLE";
        private static string Qty_Header = "LOCATIONS";
        /// <summary>
        /// Each size is a Point pair; the MOT_ set below keeps its own pair for each of the same
        /// four size names.
        /// </summary>
        private static Point LetterSize = new Point(650, 505);
        private static Point LegalSize = new Point(875, 493);
        private static Point LedgerSize = new Point(1090, 683);
        private static Point ArchDSize = new Point(2465, 1562);
        private static Point MOT_LetterSize = new Point(782, 493);
        private static Point MOT_LegalSize = new Point(1040, 506);
        private static Point MOT_LedgerSize = new Point(1230, 683);
        private static Point MOT_ArchDSize = new Point(2580, 1566);
        #endregion

        #region Private Funcs

        #region Algorithms
        /// <summary>
        /// Compares only Item1 with a strict greater-than, so equal first items give false: (3,0)
        /// against (3,9) is not right of it.
        /// </summary>
        internal static bool IsRightOf((double, double) point1, (double, double) point2)
        {
            return point1.Item1 > point2.Item1;
        }
        internal static bool IsRightOfPoint((double, double) point1, (double, double) point2)
        {
            return point1.Item1 > point2.Item1;
        }
        public enum Direction
        {
            Clockwise,
            Counterclockwise,
            Collinear
        }

        /// <summary>
        /// Tests all four pairings of Item1 and Item3 across the two lines with exact double
        /// equality; Item2 and Item4 play no part, so (1,5,2,6) and (2,0,7,0) share an endpoint
        /// because 2 equals 2.
        /// </summary>
        internal static bool SharesEndpoint((double, double, double, double) line1, (double, double, double, double) line2)
        {
            return (line1.Item1 == line2.Item1 || line1.Item1 == line2.Item3 ||
                        line1.Item3 == line2.Item1) ||
                       line1.Item3 == line2.Item3;
        }

        /// <summary>
        /// Appends to the caller's list rather than returning a new one; the node and every
        /// neighbour must be keys in lineGraph, or the lookup throws KeyNotFoundException.
        /// </summary>
        private static void CollectConnected(int node, List<int> connectedComponent, Dictionary<int, List<int>> lineGraph)
        {
            connectedComponent.Add(node);
            foreach (int neighbor in lineGraph[node])
            {
                // Checking the list before recursing stops cycles from looping forever, but each
                // check is a linear scan of the component so far.
                if (!connectedComponent.Contains(neighbor))
                {
                    CollectConnected(neighbor, connectedComponent, lineGraph);
                }
            }
        }

        internal static bool SharesEndpointLine((double, double, double, double) line1, (double, double, double, double) line2)
        {
            return ((line1.Item1 == line2.Item1 || line1.Item1 == line2.Item3 ||
                        line1.Item3 == line2.Item1) ||
                       line1.Item3 == line2.Item3);
        }

        internal static bool SharesEndpointSegment((double, double, double, double) line1, (double, double, double, double) line2)
        {
            return ((line1.Item1 == line2.Item1 || line1.Item1 == line2.Item3 ||
                        line1.Item3 == line2.Item1) ||
                       line1.Item3 == line2.Item3);
        }

        /// <summary>
        /// Works the same way as CollectConnected, recursing once per newly reached node, so a long
        /// chain of nodes means a deep call stack.
        /// </summary>
        private static void CollectConnectedLines(int node, List<int> connectedComponent, Dictionary<int, List<int>> lineGraph)
        {
            connectedComponent.Add(node);
            foreach (int neighbor in lineGraph[node])
            {
                if (!connectedComponent.Contains(neighbor))
                {
                    CollectConnectedLines(neighbor, connectedComponent, lineGraph);
                }
            }
        }
        #endregion
        #endregion
    }
}
