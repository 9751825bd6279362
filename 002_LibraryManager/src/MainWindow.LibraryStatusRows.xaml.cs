/*
 * Builds one display row for a library file and appends it to the LibraryStatusStack panel of
 * MainWindow. The item's Value is split on '|' to get the file name and family. GetLibraryFile
 * supplies the LibraryFiles record whose flags fill the revision and file-type columns. Missing
 * file types are first marked by text color; then a chain of whole-row styles (duplicate,
 * replaced, old revision, warning, obsolete, local error) is applied in a fixed order, so later
 * matches override earlier ones, including the row label's Tag. The method returns "Invalid" when
 * the item is filtered out and no row is built, otherwise "Yes" or "No" for whether the record has
 * attachments.
 */
using Microsoft.Win32;
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using PlayDesignerData.XML;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LibraryManager
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds the row for one item. count is shown as the row number, foreground and fontweight
        /// style the compatibility column, and LibraryPath prefixes the first link path. item.Value
        /// must hold at least three '|'-separated fields, because indexes 0 and 2 are read without
        /// a length check; fewer fields throw IndexOutOfRangeException.
        /// </summary>
        private string AddToLibraryStatusStack(string usertype, int count, Brush foreground, FontWeight fontweight, KeyValuePair<string, string> item, string LibraryPath)
        {
            int rank = count;
            bool isERRORlocalComponent = false;
            // Trimmed text of the library root box, used as the path prefix for the second link
            // button ("D") of this row.
            string NEWProductLibraryPath = DWGLibraryRootTb.Text.Trim();

            Brush BackgroundbrushTransparent = Brushes.Transparent;

            // Brush has no value equality, so only the shared Brushes.Red instance flags the row
            // as a local error; any other red brush would not. The flag later disables the link,
            // fix and notes buttons and forces the red row style.
            if (foreground == Brushes.Red)
                isERRORlocalComponent = true;

            // Default text brush for the cells. It becomes blue when the record has attachments
            // and is reused by the duplicate and replacement styles and by the "Yes" compatibility
            // label, so those rows keep the attachment hint.
            Brush ForegroundBrushBlack = Brushes.Black;

            // Every column except the file name and family, and every style check, reads from this
            // record.
            LibraryFiles LF = GetLibraryFile(item);

            // When ShowAllLineItems is false, rows whose component-data revision is exactly the
            // string "0", or that are marked obsolete, are dropped. When it is true, obsolete rows
            // are built and later get the black style.
            if (!ShowAllLineItems)
            {
                // Skip obsolete or unsused files
                if (LF.COMPDATA_REV == "0"  || LF.OBSOLETE)
                {
                    // Returned before any control is created, so nothing is added to
                    // LibraryStatusStack for this item.
                    return "Invalid";
                }
            }

            // Attachment files turn the default text blue; the row styles below replace this on
            // the cells they cover.
            if (LF.HAS_ATTACHMENTS)
                ForegroundBrushBlack = Brushes.Blue;

            // The row-number label ignores mouse hits. Its Tag starts as "RowNum" and is replaced
            // by the name of the last matching row style further down; for example, a duplicate
            // that is also obsolete ends as "Obsolete".
            Label rowCountLabel = new Label()
            {
                Content = rank,
                Width = 37,
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent,
                IsHitTestVisible = false,
                Tag = "RowNum",
            };

            // Remove all of the child strings from the value and add to Textbox
            string[] valueArray = item.Value.Split('|');
            // Field 0 is the file name. It is the key for the revision-note and mesh-note lookups
            // and for the replacement-log match, and it becomes the notes button Tag.
            string libraryfilenameTb = valueArray[0];

            // Read-only, so the name can be selected but not edited. The "FILENAME" Tag marks this
            // cell among the row's children.
            TextBox libraryNameTb = new TextBox()
            {
                Text = libraryfilenameTb,
                Width = FilenameWidth,
                FontSize = 11,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent,
                IsReadOnly = true,
                Tag = "FILENAME"
            };

            // REV and COMPDATA_REV are shown side by side. When they differ, ignoring case, the
            // row gets the teal old-revision style below.
            TextBox RevNumTb = new TextBox()
            {
                Text = LF.REV,
                Width = RevWidth,
                FontSize = 11,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent,
                IsReadOnly = true
            };


            TextBox RevInfoTb = new TextBox()
            {
                Text = LF.COMPDATA_REV,
                Width = CompRevWidth,
                FontSize = 11,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent,
                IsReadOnly = true
            };

            // The family shown comes from field 2 of the item value. The coloring checks below use
            // LF.FAMILY instead.
            TextBox FamilyTb = new TextBox()
            {
                Text = valueArray[2],
                Width = FamilyWidth,
                FontSize = 11,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent,
                IsReadOnly = true
            };

            // The file-type columns show each flag's ToString text. The checks below upper-case
            // that text and compare it with "FALSE" to color missing types.
            Label XAMLLabel2D = new Label()
            {
                Content = LF.XAML2D.ToString(),
                Width = Xaml2DWidth,
                FontSize = 11,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent
            };

            Label XAMLLabel3D = new Label()
            {
                Content = LF.XAML3D.ToString(),
                Width = Xaml3DWidth,
                FontSize = 11,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent
            };

            Label JPGLabel = new Label()
            {
                Content = LF.JPG.ToString(),
                Width = JPGWidth,
                FontSize = 11,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent
            };

            Label ACAD2DLabel = new Label()
            {
                Content = LF.ACAD2D.ToString(),
                Width = ACAD2DWidth,
                FontSize = 11,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent
            };


            Label ACAD3DLabel = new Label()
            {
                Content = LF.ACAD3D.ToString(),
                Width = ACAD3DWidth,
                FontSize = 11,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent
            };

            Label MAXLabel = new Label()
            {
                Content = LF.MAX.ToString(),
                Width = MAXWidth,
                FontSize = 11,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = ForegroundBrushBlack,
                Background = BackgroundbrushTransparent
            };

            // A missing 2D or 3D XAML file is marked firebrick and bold regardless of family.
            if (LF.XAML2D.ToString().ToUpper() == "FALSE")
            {
                XAMLLabel2D.Foreground = Brushes.Firebrick;
                XAMLLabel2D.FontWeight = FontWeights.Bold;
            }
            if (LF.XAML3D.ToString().ToUpper() == "FALSE")
            {
                XAMLLabel3D.Foreground = Brushes.Firebrick;
                XAMLLabel3D.FontWeight = FontWeights.Bold;
            }
            // A missing JPG outside the POSTS, POST CAPS and FILLERS families, compared
            // case-insensitively, marks the name, family and JPG cells. For example, family
            // "Posts" with JPG false skips this branch and only gets the gray label below.
            if (LF.JPG.ToString().ToUpper() == "FALSE" && LF.FAMILY.ToString().ToUpper() != "POSTS" && LF.FAMILY.ToString().ToUpper() != "POST CAPS" && LF.FAMILY.ToString().ToUpper() != "FILLERS")
            {
                libraryNameTb.Foreground = Brushes.Firebrick;
                libraryNameTb.FontWeight = FontWeights.Bold;
                FamilyTb.Foreground = Brushes.Firebrick;
                FamilyTb.FontWeight = FontWeights.Bold;
                JPGLabel.Foreground = Brushes.Firebrick;
                JPGLabel.FontWeight = FontWeights.Bold;
                // Reassigning the parameters changes the compatibility label built later, which
                // takes its color and weight from them. isERRORlocalComponent was already captured
                // and firebrick is not Brushes.Red, so this does not make the row a local error.
                foreground = Brushes.Firebrick;
                fontweight = FontWeights.Bold;
            }
            else
            {
                // For those three families a missing JPG is shown gray and bold instead of
                // firebrick.
                if (LF.JPG.ToString().ToUpper() == "FALSE" && (LF.FAMILY.ToString().ToUpper() == "POSTS" || LF.FAMILY.ToString().ToUpper() == "POST CAPS" || LF.FAMILY.ToString().ToUpper() == "FILLERS"))
                {
                    JPGLabel.Foreground = Brushes.Gray;
                    JPGLabel.FontWeight = FontWeights.Bold;
                }
            }

            // Unlike the JPG check, this family test is case-sensitive: only exactly "Tools" gets
            // gray, so "TOOLS" stays firebrick. The same rule applies to the ACAD 3D and MAX
            // labels below.
            if (LF.ACAD2D.ToString().ToUpper() == "FALSE")
            {
                if (LF.FAMILY != "Tools") ACAD2DLabel.Foreground = Brushes.Firebrick; else ACAD2DLabel.Foreground = Brushes.Gray;
                ACAD2DLabel.FontWeight = FontWeights.Bold;
            }
            if (LF.ACAD3D.ToString().ToUpper() == "FALSE")
            {
                if (LF.FAMILY != "Tools") ACAD3DLabel.Foreground = Brushes.Firebrick; else ACAD3DLabel.Foreground = Brushes.Gray;
                ACAD3DLabel.FontWeight = FontWeights.Bold;
            }
            if (LF.MAX.ToString().ToUpper() == "FALSE")
            {
                if (LF.FAMILY != "Tools") MAXLabel.Foreground = Brushes.Firebrick; else MAXLabel.Foreground = Brushes.Gray;
                MAXLabel.FontWeight = FontWeights.Bold;
            }


            // link and button in the statusbar
            string[] linevalues2 = item.Value.Split('|');

            // Link paths are built by plain concatenation of prefix, family field, a backslash and
            // the file name, so the prefix needs its own trailing separator. For example, prefix
            // "Lib\" with value "A.dwg|x|Posts" gives "Lib\Posts\A.dwg". The path is both the
            // tooltip and the Tag.
            Button LinkButton = new Button
            {
                Content = ">",
                Height = 22,
                Padding = new Thickness(5, 0, 5, 0),
                FontSize = 14,
                Margin = new Thickness(5, 0, 0, 0),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0),
                Background = Brushes.LightGray,
                Foreground = ForegroundBrushBlack,
                Style = Resources["MyStyle"] as Style,
                ToolTip = LibraryPath + linevalues2[2] + "\\" + linevalues2[0],
                Tag = LibraryPath + linevalues2[2] + "\\" + linevalues2[0]
            };

            // Both link buttons share LinkButton_Click and differ only in the path carried in
            // their Tag.
            LinkButton.Click += LinkButton_Click;

            // link and button in the statusbar
            Button NewLibraryLinkButton = new Button
            {
                Content = "D",
                Height = 22,
                Padding = new Thickness(5, 0, 5, 0),
                FontSize = 13,
                Margin = new Thickness(5, 0, 0, 0),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0),
                Background = Brushes.LightGray,
                Foreground = ForegroundBrushBlack,
                Style = Resources["MyStyle"] as Style,
                ToolTip = NEWProductLibraryPath + linevalues2[2] + "\\" + linevalues2[0],
                Tag = NEWProductLibraryPath + linevalues2[2] + "\\" + linevalues2[0]
            };

            NewLibraryLinkButton.Click += LinkButton_Click;

            // Carries the same path as the first link button but has no tooltip and is handled by
            // FixedButton_Click. It starts dark gray and only turns white on red in the
            // local-error style, where it is also disabled.
            Button FixErrorButton = new Button
            {
                Content = "¢",
                Height = 22,
                Padding = new Thickness(5, 0, 5, 0),
                FontFamily = new FontFamily("Wingdings 2"),
                FontSize = 14,
                Margin = new Thickness(5, 0, 0, 0),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0),
                Background = Brushes.LightGray,
                Foreground = Brushes.DarkGray,
                Style = Resources["MyStyle"] as Style,
                Tag = LibraryPath + linevalues2[2] + "\\" + linevalues2[0]
            };

            FixErrorButton.Click += FixedButton_Click;

            // Has no Tag here. It receives the LibraryFiles record and references to the row's
            // controls just before it is added to the row.
            Button ChangeButton = new Button
            {
                Content = "\uE792",
                Height = 22,
                Padding = new Thickness(5, 0, 5, 0),
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontSize = 14,
                Margin = new Thickness(5, 0, 0, 0),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0),
                Background = Brushes.SkyBlue,
                Foreground = ForegroundBrushBlack,
                ToolTip = "Update Component Revision Number"
            };

            ChangeButton.Click += X2DButton_Click;

            // Tagged with the bare file name rather than a path. Its light-green background is
            // replaced by light gray when the file has no notes.
            Button NotesButton = new Button
            {
                Content = "1",
                Height = 22,
                Padding = new Thickness(5, 0, 5, 0),
                FontFamily = new FontFamily("Wingdings 2"),
                FontSize = 14,
                Margin = new Thickness(5, 0, 5, 0),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0),
                Background = Brushes.LightGreen,
                Foreground = Brushes.DarkGray,
                Tag = libraryfilenameTb

            };

            NotesButton.Click += NotesButton_Click;

            // Populate revision notes
            string revisionTT = string.Format("Component Notes:\n", new object[] { });

            // Get max revision note
            RevisionNote MaxRevisionNote = new RevisionNote()
            {
                Revision = "0"
            };

            // Get max mesh note
            RevisionNote MeshRevisionNote = new RevisionNote()
            {
                Revision = "0"
            };

            // The tooltip is built only when the file has component notes, mesh notes or both. A
            // file found only in the mesh dictionary gets "Component Notes:" followed directly by
            // the mesh section.
            if (GlobalRevisionNotes.ContainsKey(libraryfilenameTb) || _ColorChangesData.MeshChangesDictionary.ContainsKey(libraryfilenameTb))
            {

                if (GlobalRevisionNotes.ContainsKey(libraryfilenameTb))
                {
                    // Component notes are nested two levels deep. Every inner note is visited, and
                    // the one with the highest integer revision is kept.
                    foreach (var mtlname in GlobalRevisionNotes[libraryfilenameTb].ComponentNotesDictionary.Values)
                    {
                        foreach (var note in mtlname.Values)
                        {
                            // Revisions are parsed with Convert.ToInt32, so a non-numeric revision
                            // throws FormatException. The strict comparison keeps the first note
                            // seen on a tie. If no note exceeds revision 0, the "0" placeholder
                            // stays and its Note is shown. Example: revisions 2, 5 and 3 give
                            // "Rev: 5".
                            if (Convert.ToInt32(MaxRevisionNote.Revision) < Convert.ToInt32(note.Revision))
                                MaxRevisionNote = note;
                        }
                    }

                    // Only the single highest-revision component note appears in the tooltip, not
                    // the full history.
                    revisionTT = revisionTT + string.Format(@"Rev: {0} - {1}", new object[] { MaxRevisionNote.Revision, MaxRevisionNote.Note });
                }

                if (_ColorChangesData.MeshChangesDictionary.ContainsKey(libraryfilenameTb))
                {
                    // Two line breaks separate the mesh section from the component line, or from
                    // the heading when there are no component notes.
                    revisionTT = revisionTT + string.Format("\n\nMesh Notes:\n", new object[] { });

                    foreach (var meshNote in _ColorChangesData.MeshChangesDictionary[libraryfilenameTb].MeshNotesDictionary)
                    {
                        // Same maximum search over the mesh notes, written with >. The first
                        // highest integer revision wins, and values of 0 or below leave the "0"
                        // placeholder.
                        if (Convert.ToInt32(meshNote.Value.Revision) > Convert.ToInt32(MeshRevisionNote.Revision))
                            MeshRevisionNote = meshNote.Value;
                    }

                    revisionTT = revisionTT + string.Format(@"Rev: {0} - {1}", new object[] { MeshRevisionNote.Revision, MeshRevisionNote.Note });
                }

                // Set only inside this branch, so a file without notes has no tooltip on the
                // button.
                NotesButton.ToolTip = revisionTT;
            }

            else
            {
                NotesButton.Background = Brushes.LightGray;
            }

            // Compat string is either blank or found on line item
            Label compdatalbl = new Label()
            {
                Content = "",
                Width = CompatWidth,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                FontSize = 11,
                FontWeight = fontweight,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Gray,
                Foreground = foreground
            };

            // Check for ERROR
            bool isReplacement = false;
            // Each flag selects one of the whole-row styles below. isReplacement selects the
            // firebrick style, which sets the Tag "Error".
            bool isRev = false;
            bool isDuplicate = false;
            bool isReplaced = false;


            // Check Support Locations for replaced items
            if (_LocalComponents.ContainsKey(item.Key))
            {
                // A key found among the local components shows "Yes" with the record's count, e.g.
                // "Yes (4)". It overrides the passed foreground and weight with normal black, or
                // blue, text.
                compdatalbl.Content = string.Format("Yes ({0})", LF.COUNT);
                compdatalbl.FontWeight = FontWeights.Normal;
                compdatalbl.Background = Brushes.Transparent;
                compdatalbl.Foreground = ForegroundBrushBlack;
            }
            else
            {
                // Does this come from the replacement log?  If so, this is Replacement
                bool isReplacementfound = false;
                // Linear scan of the replacement log, comparing each entry's FileName with the
                // row's file name exactly (case-sensitive) and stopping at the first match.
                foreach (var logEntry in GlobalReplacementLogXML)
                {
                    if (logEntry.Value.FileName == libraryfilenameTb)
                    {
                        isReplacementfound = true;
                        break;
                    }
                }

                // A file absent from the log sets isReplacement, which selects the firebrick row.
                // A file found in the log sets isReplaced, which selects the CustomBlue row.
                if (isReplacementfound == false) isReplacement = true;
                else isReplaced = true;

                // For example, COUNT 3 gives "No (3)". The label keeps the foreground and weight
                // that were passed in or set by the JPG check.
                compdatalbl.Content = string.Format("No ({0})", LF.COUNT);
            }


            // Warn if many drawings are found without thumbnails
            if (LF.COUNT > 20 && !LF.THUMBS && _supportpathlocation != "Vault") { isReplacement = true; }

            // Show warning for duplicate items
            if ((libraryNameTb.Text.ToUpper().Contains("(DUPLICATE)"))) isDuplicate = true;

            // String Compare Rev values
            if (LF.COMPDATA_REV.ToUpper() != LF.REV.ToUpper()) isRev = true;


            // Duplicate coloring
            Brush Duplicatecolor = Brushes.LightBlue;
            // Styles are applied in this order: duplicate, replaced, old revision, warning,
            // obsolete, local error. Each block overwrites the colors and Tag set by earlier ones,
            // so the last matching style is what shows; a duplicate whose revisions differ ends
            // teal with Tag "OldRev". None of the blocks touch the ACAD, MAX or "D" link controls.
            if (isDuplicate)
            {
                // The duplicate style sets no font weight, so bold text from the missing-file
                // checks stays visible on these cells.
                rowCountLabel.Tag = "Duplicate";
                rowCountLabel.Foreground = ForegroundBrushBlack;
                rowCountLabel.Background = Duplicatecolor;

                libraryNameTb.Foreground = ForegroundBrushBlack;
                libraryNameTb.Background = Duplicatecolor;

                RevNumTb.Foreground = ForegroundBrushBlack;
                RevNumTb.Background = Duplicatecolor;

                RevInfoTb.Foreground = ForegroundBrushBlack;
                RevInfoTb.Background = Duplicatecolor;

                FamilyTb.Foreground = ForegroundBrushBlack;
                FamilyTb.Background = Duplicatecolor;

                XAMLLabel2D.Foreground = ForegroundBrushBlack;
                XAMLLabel2D.Background = Duplicatecolor;

                XAMLLabel3D.Foreground = ForegroundBrushBlack;
                XAMLLabel3D.Background = Duplicatecolor;

                JPGLabel.Foreground = ForegroundBrushBlack;
                JPGLabel.Background = Duplicatecolor;

                compdatalbl.Foreground = ForegroundBrushBlack;
                compdatalbl.Background = Duplicatecolor;

                LinkButton.Foreground = ForegroundBrushBlack;
                LinkButton.Background = Duplicatecolor;
                // The link button grows from height 22 to 26 in each of the six row styles.
                LinkButton.Height = 26;

            }


            // Replacement coloring
            Brush Replacementcolor = CustomBlue;
            // Keeps the black-or-blue text like the duplicate style but uses CustomBlue. Because
            // it comes later, it fully covers a duplicate row.
            if (isReplaced)
            {
                rowCountLabel.Tag = "Replacement";
                rowCountLabel.Foreground = ForegroundBrushBlack;
                rowCountLabel.Background = Replacementcolor;

                libraryNameTb.Foreground = ForegroundBrushBlack;
                libraryNameTb.Background = Replacementcolor;

                RevNumTb.Foreground = ForegroundBrushBlack;
                RevNumTb.Background = Replacementcolor;

                RevInfoTb.Foreground = ForegroundBrushBlack;
                RevInfoTb.Background = Replacementcolor;

                FamilyTb.Foreground = ForegroundBrushBlack;
                FamilyTb.Background = Replacementcolor;

                XAMLLabel2D.Foreground = ForegroundBrushBlack;
                XAMLLabel2D.Background = Replacementcolor;

                XAMLLabel3D.Foreground = ForegroundBrushBlack;
                XAMLLabel3D.Background = Replacementcolor;

                JPGLabel.Foreground = ForegroundBrushBlack;
                JPGLabel.Background = Replacementcolor;

                compdatalbl.Foreground = ForegroundBrushBlack;
                compdatalbl.Background = Replacementcolor;

                LinkButton.Foreground = ForegroundBrushBlack;
                LinkButton.Background = Replacementcolor;
                LinkButton.Height = 26;
            }

            // warning check
            Brush oldrevcolor = Brushes.Teal;
            // From this style on, text is white and bold, while the link button's weight is reset
            // to normal.
            if (isRev)
            {
                rowCountLabel.Tag = "OldRev";
                rowCountLabel.Foreground = Brushes.White;
                rowCountLabel.Background = oldrevcolor;
                rowCountLabel.FontWeight = FontWeights.Bold;

                libraryNameTb.Foreground = Brushes.White;
                libraryNameTb.Background = oldrevcolor;
                libraryNameTb.FontWeight = FontWeights.Bold;

                RevNumTb.Foreground = Brushes.White;
                RevNumTb.Background = oldrevcolor;
                RevNumTb.FontWeight = FontWeights.Bold;

                RevInfoTb.Foreground = Brushes.White;
                RevInfoTb.Background = oldrevcolor;
                RevInfoTb.FontWeight = FontWeights.Bold;

                FamilyTb.Foreground = Brushes.White;
                FamilyTb.Background = oldrevcolor;
                FamilyTb.FontWeight = FontWeights.Bold;

                XAMLLabel2D.Foreground = Brushes.White;
                XAMLLabel2D.Background = oldrevcolor;
                XAMLLabel2D.FontWeight = FontWeights.Bold;

                XAMLLabel3D.Foreground = Brushes.White;
                XAMLLabel3D.Background = oldrevcolor;
                XAMLLabel3D.FontWeight = FontWeights.Bold;

                JPGLabel.Foreground = Brushes.White;
                JPGLabel.Background = oldrevcolor;
                JPGLabel.FontWeight = FontWeights.Bold;

                compdatalbl.FontWeight = FontWeights.Bold;
                compdatalbl.Background = oldrevcolor;
                compdatalbl.Foreground = Brushes.White;

                LinkButton.Foreground = Brushes.White;
                LinkButton.Background = oldrevcolor;
                LinkButton.FontWeight = FontWeights.Normal;
                LinkButton.Height = 26;
            }

            // warning check
            Brush warningcolor = Brushes.Firebrick;
            // Skipped for local-error rows, which get the red style below. Both styles set the Tag
            // to "Error", so the Tag alone cannot tell them apart.
            if (isReplacement && isERRORlocalComponent == false)
            {
                rowCountLabel.Tag = "Error";
                rowCountLabel.Foreground = Brushes.White;
                rowCountLabel.Background = warningcolor;
                rowCountLabel.FontWeight = FontWeights.Bold;

                libraryNameTb.Foreground = Brushes.White;
                libraryNameTb.Background = warningcolor;
                libraryNameTb.FontWeight = FontWeights.Bold;

                RevNumTb.Foreground = Brushes.White;
                RevNumTb.Background = warningcolor;
                RevNumTb.FontWeight = FontWeights.Bold;

                RevInfoTb.Foreground = Brushes.White;
                RevInfoTb.Background = warningcolor;
                RevInfoTb.FontWeight = FontWeights.Bold;

                FamilyTb.Foreground = Brushes.White;
                FamilyTb.Background = warningcolor;
                FamilyTb.FontWeight = FontWeights.Bold;

                XAMLLabel2D.Foreground = Brushes.White;
                XAMLLabel2D.Background = warningcolor;
                XAMLLabel2D.FontWeight = FontWeights.Bold;

                XAMLLabel3D.Foreground = Brushes.White;
                XAMLLabel3D.Background = warningcolor;
                XAMLLabel3D.FontWeight = FontWeights.Bold;

                JPGLabel.Foreground = Brushes.White;
                JPGLabel.Background = warningcolor;
                JPGLabel.FontWeight = FontWeights.Bold;

                compdatalbl.FontWeight = FontWeights.Bold;
                compdatalbl.Background = warningcolor;
                compdatalbl.Foreground = Brushes.White;

                LinkButton.Foreground = Brushes.White;
                LinkButton.Background = warningcolor;
                LinkButton.FontWeight = FontWeights.Normal;
                LinkButton.Height = 26;

            }


            // Obsolete coloring
            Brush ObsoliteColor = Brushes.Black;
            // Obsolete rows only reach this point when ShowAllLineItems is true; otherwise the
            // method returned early.
            if (LF.OBSOLETE)
            {
                rowCountLabel.Tag = "Obsolete";
                rowCountLabel.Foreground = Brushes.White;
                rowCountLabel.Background = ObsoliteColor;
                rowCountLabel.FontWeight = FontWeights.Bold;

                libraryNameTb.Foreground = Brushes.White;
                libraryNameTb.Background = ObsoliteColor;
                libraryNameTb.FontWeight = FontWeights.Bold;

                RevNumTb.Foreground = Brushes.White;
                RevNumTb.Background = ObsoliteColor;
                RevNumTb.FontWeight = FontWeights.Bold;

                RevInfoTb.Foreground = Brushes.White;
                RevInfoTb.Background = ObsoliteColor;
                RevInfoTb.FontWeight = FontWeights.Bold;

                FamilyTb.Foreground = Brushes.White;
                FamilyTb.Background = ObsoliteColor;
                FamilyTb.FontWeight = FontWeights.Bold;

                XAMLLabel2D.Foreground = Brushes.White;
                XAMLLabel2D.Background = ObsoliteColor;
                XAMLLabel2D.FontWeight = FontWeights.Bold;

                XAMLLabel3D.Foreground = Brushes.White;
                XAMLLabel3D.Background = ObsoliteColor;
                XAMLLabel3D.FontWeight = FontWeights.Bold;

                JPGLabel.Foreground = Brushes.White;
                JPGLabel.Background = ObsoliteColor;
                JPGLabel.FontWeight = FontWeights.Bold;

                compdatalbl.FontWeight = FontWeights.Bold;
                compdatalbl.Background = ObsoliteColor;
                compdatalbl.Foreground = Brushes.White;

                LinkButton.Foreground = Brushes.White;
                LinkButton.Background = ObsoliteColor;
                LinkButton.FontWeight = FontWeights.Normal;
                LinkButton.Height = 26;
            }


            // Error coloring
            Brush Errorcolor = Brushes.Red;
            // Last in the chain, so a local error overrides every other style. It also disables
            // the link, fix and notes buttons, while the "D" link and change buttons stay enabled.
            if (isERRORlocalComponent)
            {
                LinkButton.IsEnabled = false;
                FixErrorButton.IsEnabled = false;
                NotesButton.IsEnabled = false;

                rowCountLabel.Tag = "Error";
                rowCountLabel.Foreground = Brushes.White;
                rowCountLabel.Background = Errorcolor;
                rowCountLabel.FontWeight = FontWeights.Bold;

                libraryNameTb.Foreground = Brushes.White;
                libraryNameTb.Background = Errorcolor;
                libraryNameTb.FontWeight = FontWeights.Bold;

                RevNumTb.Foreground = Brushes.White;
                RevNumTb.Background = Errorcolor;
                RevNumTb.FontWeight = FontWeights.Bold;

                RevInfoTb.Foreground = Brushes.White;
                RevInfoTb.Background = Errorcolor;
                RevInfoTb.FontWeight = FontWeights.Bold;

                FamilyTb.Foreground = Brushes.White;
                FamilyTb.Background = Errorcolor;
                FamilyTb.FontWeight = FontWeights.Bold;

                XAMLLabel2D.Foreground = Brushes.White;
                XAMLLabel2D.Background = Errorcolor;
                XAMLLabel2D.FontWeight = FontWeights.Bold;

                XAMLLabel3D.Foreground = Brushes.White;
                XAMLLabel3D.Background = Errorcolor;
                XAMLLabel3D.FontWeight = FontWeights.Bold;

                JPGLabel.Foreground = Brushes.White;
                JPGLabel.Background = Errorcolor;
                JPGLabel.FontWeight = FontWeights.Bold;

                compdatalbl.FontWeight = FontWeights.Bold;
                compdatalbl.Background = Errorcolor;
                compdatalbl.Foreground = Brushes.White;

                LinkButton.Foreground = Brushes.White;
                LinkButton.Background = Errorcolor;
                LinkButton.FontWeight = FontWeights.Normal;
                LinkButton.Height = 26;

                // ERROR link button
                FixErrorButton.Foreground = Brushes.White;
                FixErrorButton.Background = Errorcolor;

                // NOTES button
                NotesButton.Foreground = Brushes.White;
                NotesButton.Background = Errorcolor;
            }


            // Add to status bar...
            StackPanel returnStack = new StackPanel()
            {
                Margin = new Thickness(0, 3, 0, 0),
                Orientation = Orientation.Horizontal
            };

            {
                // Children are added in display order: the twelve data cells first, then the
                // buttons.
                returnStack.Children.Add(rowCountLabel);
                returnStack.Children.Add(libraryNameTb);
                returnStack.Children.Add(RevNumTb);
                returnStack.Children.Add(RevInfoTb);
                returnStack.Children.Add(FamilyTb);
                returnStack.Children.Add(XAMLLabel2D);
                returnStack.Children.Add(XAMLLabel3D);
                returnStack.Children.Add(JPGLabel);
                returnStack.Children.Add(ACAD2DLabel);
                returnStack.Children.Add(ACAD3DLabel);
                returnStack.Children.Add(MAXLabel);
                returnStack.Children.Add(compdatalbl);

                // admins can fix and link so that they can troubleshoot
                if (usertype.ToUpper() == "REP" && !DevMode)
                {
                    // For users whose type is "REP" in any letter case, outside DevMode, these
                    // three buttons are collapsed but still added, so every row has the same
                    // children. Both link buttons stay visible.
                    FixErrorButton.Visibility = Visibility.Collapsed;
                    ChangeButton.Visibility = Visibility.Collapsed;
                    NotesButton.Visibility = Visibility.Collapsed;
                }

                // The first link button is added in every case, including disabled local-error
                // rows.
                returnStack.Children.Add(LinkButton);


                returnStack.Children.Add(NewLibraryLinkButton);
                returnStack.Children.Add(FixErrorButton);

                // Single item button data
                ChangeButton.Tag = new List<object>
                {
                    LF,
                    new Dictionary<string,object>()
                    {
                        {"rowNumber", rowCountLabel},
                        {"libfilename", libraryNameTb},
                        {"RevTb", RevNumTb},
                        {"CompRevTb", RevInfoTb},
                        {"family", FamilyTb},
                        {"xaml2dlbl", XAMLLabel2D},
                        {"xaml3dlbl", XAMLLabel3D},
                        {"jpglbl", JPGLabel},
                        {"compdatalbl", compdatalbl},
                        {"LinkButton", LinkButton},
                    }
                };

                // ChangeButton's Tag, set just above, gives its click handler the record plus ten
                // named controls of this row. The ACAD and MAX labels and the second link button
                // are not among them.
                returnStack.Children.Add(ChangeButton);
                returnStack.Children.Add(NotesButton);
            }
            ;


            // The row is appended to the end of LibraryStatusStack, so row order follows call
            // order. Nothing here clears earlier rows.
            LibraryStatusStack.Children.Add(returnStack);


            // The return value reflects only the attachment flag, not any row style.
            if (LF.HAS_ATTACHMENTS)
                return "Yes";

            return "No";
        }
    }
}
