/*
 * Converts PathGeometry elements whose shape is given as a compact Figures string into the
 * expanded element form, reading one XAML file and writing the result to another.
 * ConvertAllXamlFilesInDirectory passes each .xaml file in a folder to ConvertXamlPaths.
 * ConvertXamlPaths walks every Path in the WPF presentation namespace and hands each non-empty
 * Figures string to ConvertFiguresToPathFigure. That parser builds a replacement PathGeometry, or
 * returns null, in which case the original element stays untouched. Progress and each skip reason
 * are written to the console.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Rewrites PathGeometry elements that use the compact Figures attribute into explicit
    /// PathFigure, LineSegment and ArcSegment elements. Only the M, L, A and Z commands are
    /// recognised, and everything is emitted as one PathFigure.
    /// </summary>
    public class XamlPathConverter
    {
        /// <summary>
        /// Loads the whole document, rewrites qualifying geometries in memory and saves once at the
        /// end. A load error or any exception before Save therefore leaves the output file
        /// unwritten; the catch only logs the message and does not rethrow.
        /// </summary>
        public static void ConvertXamlPaths(string inputFilePath, string outputFilePath)
        {
            try
            {
                // Load the XAML file
                XDocument xamlDoc = XDocument.Load(inputFilePath);
                // Element names are matched with this namespace, so Path elements written in any
                // other namespace are not found.
                XNamespace ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

                // Find all Path elements
                var pathElements = xamlDoc.Descendants(ns + "Path").ToList();
                // The ToList snapshot keeps the later Remove and Add calls from disturbing a lazy
                // Descendants enumeration. pathIndex is a 1-based counter used only in log
                // messages.
                int pathIndex = 0;

                foreach (var pathElement in pathElements)
                {
                    pathIndex++;
                    // Only the property-element form Path.Data containing PathGeometry is handled.
                    // A Path whose Data is an attribute string has no Path.Data child and is
                    // skipped.
                    var pathData = pathElement.Element(ns + "Path.Data");
                    if (pathData == null)
                    {
                        Console.WriteLine($"Path {pathIndex}: Skipped - No Path.Data element.");
                        continue;
                    }

                    var pathGeometry = pathData.Element(ns + "PathGeometry");
                    if (pathGeometry == null)
                    {
                        Console.WriteLine($"Path {pathIndex}: Skipped - No PathGeometry element.");
                        continue;
                    }

                    // Check for Figures attribute
                    var figuresAttr = pathGeometry.Attribute("Figures");
                    if (figuresAttr == null)
                    {
                        Console.WriteLine($"Path {pathIndex}: Skipped - Already in LineSegment format.");
                        continue;
                    }

                    // Trimming first means a whitespace-only Figures value is reported as empty
                    // rather than sent to the parser.
                    string figures = figuresAttr.Value.Trim();
                    if (string.IsNullOrEmpty(figures))
                    {
                        Console.WriteLine($"Path {pathIndex}: Skipped - Empty Figures string.");
                        continue;
                    }

                    // Parse the Figures string using regex
                    var pathFigure = ConvertFiguresToPathFigure(ns, figures, pathIndex);
                    // A null result means the parser has already logged why, and the source
                    // geometry is left in place.
                    if (pathFigure == null)
                    {
                        Console.WriteLine($"Path {pathIndex}: Skipped - Failed to parse Figures string: '{figures}'");
                        continue;
                    }

                    // Replace the PathGeometry with the converted one
                    pathFigure.Add(pathGeometry.Attributes().Where(a => a.Name != "Figures"));
                    pathFigure.Add(pathGeometry.Elements());
                    pathGeometry.Remove();
                    pathData.Add(pathFigure);
                    Console.WriteLine($"Path {pathIndex}: Converted successfully.");
                }

                // Save the modified XAML file
                xamlDoc.Save(outputFilePath);
                Console.WriteLine($"Successfully converted {inputFilePath} to {outputFilePath}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error converting {inputFilePath}: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds a PathGeometry &gt; PathGeometry.Figures &gt; PathFigure &gt; PathFigure.Segments
        /// tree from the Figures string. A malformed L or A is logged and dropped while parsing
        /// continues. The result is null if nothing matches, the first command is unusable, no
        /// segment survives, or an exception occurs.
        /// </summary>
        private static XElement ConvertFiguresToPathFigure(XNamespace ns, string figures, int pathIndex)
        {
            try
            {
                // Regex to split into commands (M, L, A, Z)
                var commandMatches = System.Text.RegularExpressions.Regex.Matches(
                    figures,
                    @"([MLAZ])([^MLAZ]*)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase
                );

                // The pattern cuts the string at each M, L, A or Z. With IgnoreCase, lowercase
                // letters match too and are read like uppercase ones. Any other text stays in the
                // preceding command's argument group. Example: "M 0,0 L 10,0 Z" gives (M, " 0,0
                // "), (L, " 10,0 ") and (Z, "").
                if (commandMatches.Count == 0)
                {
                    Console.WriteLine($"Path {pathIndex}: No valid commands found in Figures string: '{figures}'");
                    return null;
                }

                // Create PathGeometry
                var pathGeometry = new XElement(ns + "PathGeometry");
                var pathGeometryFigures = new XElement(ns + "PathGeometry.Figures");
                pathGeometry.Add(pathGeometryFigures);

                // Create PathFigure for the sub-path
                var pathFigure = new XElement(ns + "PathFigure");
                pathGeometryFigures.Add(pathFigure);

                // Parse the first command (must be M for StartPoint)
                var firstCommand = commandMatches[0];
                if (!firstCommand.Groups[1].Value.Equals("M", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine($"Path {pathIndex}: Invalid Figures string - Must start with 'M'. Found: '{firstCommand.Groups[1].Value}'");
                    return null;
                }

                // Coordinates split on commas only, so the start must be written as x,y; "0 0"
                // yields one token and fails. StartPoint is re-emitted from the parsed doubles.
                var startCoords = firstCommand.Groups[2].Value.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (startCoords.Length != 2 || !double.TryParse(startCoords[0].Trim(), out double startX) ||
                    !double.TryParse(startCoords[1].Trim(), out double startY))
                {
                    Console.WriteLine($"Path {pathIndex}: Invalid StartPoint in Figures string: '{firstCommand.Groups[2].Value}'");
                    return null;
                }

                pathFigure.SetAttributeValue("StartPoint", $"{startX},{startY}");

                // Add PathFigure.Segments
                var segments = new XElement(ns + "PathFigure.Segments");
                pathFigure.Add(segments);

                // Process subsequent commands (L or A) as separate segments
                for (int i = 1; i < commandMatches.Count; i++)
                {
                    var match = commandMatches[i];
                    string command = match.Groups[1].Value.ToUpper();
                    string coords = match.Groups[2].Value.Trim();

                    if (command == "L")
                    {
                        // Handle LineSegment
                        var coordsSplit = coords.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only one x,y pair is allowed per L. "L 10,20 30,40" splits into "10",
                        // "20 30" and "40", so it is dropped while the figure continues.
                        if (coordsSplit.Length != 2 || !double.TryParse(coordsSplit[0].Trim(), out double x) ||
                            !double.TryParse(coordsSplit[1].Trim(), out double y))
                        {
                            Console.WriteLine($"Path {pathIndex}: Invalid LineSegment coordinates: '{coords}'");
                            continue;
                        }

                        var lineSegment = new XElement(ns + "LineSegment");
                        lineSegment.SetAttributeValue("Point", $"{x},{y}");
                        lineSegment.SetAttributeValue("IsStroked", "True");
                        segments.Add(lineSegment);
                    }
                    else if (command == "A")
                    {
                        // Handle ArcSegment
                        var elements = coords.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Splits on spaces and commas and needs exactly seven numbers: width,
                        // height, rotation, large-arc flag, sweep flag, end x and end y. Example:
                        // "A 5,5 0 0 1 10,0" gives Size 5,5, RotationAngle 0, IsLargeArc False,
                        // SweepDirection Clockwise and Point 10,0. Both flags must parse as
                        // integers.
                        if (elements.Length != 7 ||
                            !double.TryParse(elements[0].Trim(), out double width) ||
                            !double.TryParse(elements[1].Trim(), out double height) ||
                            !double.TryParse(elements[2].Trim(), out double rotation) ||
                            !int.TryParse(elements[3].Trim(), out int isLargeArc) ||
                            !int.TryParse(elements[4].Trim(), out int sweepDirection) ||
                            !double.TryParse(elements[5].Trim(), out double endX) ||
                            !double.TryParse(elements[6].Trim(), out double endY))
                        {
                            Console.WriteLine($"Path {pathIndex}: Invalid ArcSegment parameters: '{coords}'");
                            continue;
                        }

                        var arcSegment = new XElement(ns + "ArcSegment");
                        arcSegment.SetAttributeValue("Point", $"{endX},{endY}");
                        arcSegment.SetAttributeValue("Size", $"{width},{height}");
                        arcSegment.SetAttributeValue("RotationAngle", rotation.ToString());
                        // Only 1 counts as set; any other integer, such as 2, maps to False or
                        // Counterclockwise.
                        arcSegment.SetAttributeValue("IsLargeArc", isLargeArc == 1 ? "True" : "False");
                        arcSegment.SetAttributeValue("SweepDirection", sweepDirection == 1 ? "Clockwise" : "Counterclockwise");
                        arcSegment.SetAttributeValue("IsStroked", "True");
                        segments.Add(arcSegment);
                    }
                    else if (command == "Z")
                    {
                        // Z adds no segment, so a string of only M and Z ends with no segments and
                        // returns null.
                        pathFigure.SetAttributeValue("IsClosed", "True");
                    }
                    else
                    {
                        // A repeated M lands here and is skipped, so the segments after it join
                        // the same figure.
                        Console.WriteLine($"Path {pathIndex}: Unsupported command '{command}' in Figures string: '{figures}'");
                        continue;
                    }
                }

                if (!segments.HasElements)
                {
                    Console.WriteLine($"Path {pathIndex}: No valid segments generated from Figures string: '{figures}'");
                    return null;
                }

                return pathGeometry;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Path {pathIndex}: Error parsing Figures string '{figures}': {ex.Message}");
                return null;
            }
        }

        // Call ConvertAllXamlFilesInDirectory directly to convert files
        public static void ConvertAllXamlFilesInDirectory(string inputDirectory, string outputDirectory)
        {
            // Only files directly inside inputDirectory matching *.xaml are processed, without
            // searching subfolders. Outputs keep their file names, so using one folder for both
            // overwrites each input. A failure in one file is logged by ConvertXamlPaths and does
            // not stop the rest.
            if (!System.IO.Directory.Exists(inputDirectory))
            {
                Console.WriteLine($"Input directory does not exist: {inputDirectory}");
                return;
            }

            if (!System.IO.Directory.Exists(outputDirectory))
            {
                System.IO.Directory.CreateDirectory(outputDirectory);
            }

            string[] xamlFiles = System.IO.Directory.GetFiles(inputDirectory, "*.xaml");
            foreach (string inputFile in xamlFiles)
            {
                string fileName = System.IO.Path.GetFileName(inputFile);
                string outputFile = System.IO.Path.Combine(outputDirectory, fileName);
                ConvertXamlPaths(inputFile, outputFile);
            }
        }
    }
}
