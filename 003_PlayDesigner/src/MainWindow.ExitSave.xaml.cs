/*
 * Handles leaving the main window and controls saving: the exit command asks whether to save an
 * open project, saves through the save command, removes the design tabs and closes. The save
 * command is available only while a project is open. Two checks look for blank required project
 * properties and for repeated structure numbers or header names among the open design tabs. Every
 * exit path that calls Close first sets _CanClose to true, and each save-availability check sets
 * it back to false.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Linq;
using PlayDesigner.UI; 
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using SQLTables;
using System.Printing;
using StringHelper;
using System.Windows.Controls;
using Path = System.IO.Path;


namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private void CommandExit_Executed(object sender, RoutedEventArgs e)
        {
            if (IsProjectOpen)
            {
                MessageBoxResult dialogResult = MessageBox.Show("Would you like to save the current project before closing?", "Exit PlayDesigner", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    CommandSave_Executed(null, null);
                    // Walks from the last tab down to index 0 so removing a tab does not shift
                    // indices still to be visited; tabs that are not design tabs stay.
                    for (int i = tabControl.Items.Count - 1; i >= 0; i--)
                    {
                        if (tabControl.Items[i] is DesignTab)
                        {
                            tabControl.Items.RemoveAt(i);
                        }
                    }
                    Title = _PlayDesignerName + " (" + PlayDesignerConfigSettings.CompanyName + ")";
                    IsProjectOpen = false;
                    _CanClose = true;
                    this.Close();
                }
                if (dialogResult == MessageBoxResult.No)
                {
                    _CanClose = true;
                    this.Close();
                }
                // Cancel returns without touching _CanClose or closing, so the window and open
                // project stay as they were.
                if (dialogResult == MessageBoxResult.Cancel)
                {
                    return;
                }
            }
            else
            {
                _CanClose = true;
                this.Close();
            }
        }

        /// <summary>
        /// Also sets the Save menu item directly: enabled and black with a project open, disabled
        /// and gray otherwise.
        /// </summary>
        private void CommandSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {           
            e.CanExecute = IsProjectOpen;
            _CanClose = false;
            if (IsProjectOpen)
            {
                menuItemSave.Foreground = Brushes.Black;
                menuItemSave.IsEnabled = true;
            }
            else
            {
                menuItemSave.Foreground = Brushes.Gray;
                menuItemSave.IsEnabled = false;
            }
        }

        public string SaveKCD(bool killApp, bool uploadKCD)
        {
            // Passes both flags unchanged to CommandSave with true as the third argument and
            // returns its string.
            return CommandSave(killApp, uploadKCD, true);
        }

        private bool RequiredFieldsInComplete()
        {
            // Returns true as soon as any of the seven properties equals the empty string; a value
            // of only spaces counts as filled.
            if (ProjectProperties.Instance.ProjectName == string.Empty ||
            ProjectProperties.Instance.ProjectNumber == string.Empty ||
            ProjectProperties.Instance.SalesResponsibleFirstName == string.Empty ||
            ProjectProperties.Instance.SalesResponsibleLastName == string.Empty ||
            ProjectProperties.Instance.ProjectType == string.Empty ||
            ProjectProperties.Instance.InstallCity == string.Empty ||
            ProjectProperties.Instance.InstallZip == string.Empty)
                return true;
            else return false;
        }

        private bool DesignTabNamesUnique()
        {
            bool returnValue = true;
            List<string> stIDs = new List<string>();
            List<string> headers = new List<string>();
            List<string> stIDdupes = new List<string>();
            List<string> headerdupes = new List<string>();
            // Structure numbers and header names are tracked separately: a first sighting goes
            // into the seen list and each repeat into the duplicates list, so three tabs sharing a
            // header give two duplicate entries.
            foreach (TabItem obj in tabControl.Items)
            {
                DesignTab tab = obj as DesignTab;
                if (tab != null)
                {
                    if (!stIDs.Contains(tab.KCD_Data.StructureNumber)) stIDs.Add(tab.KCD_Data.StructureNumber);
                    else stIDdupes.Add(tab.KCD_Data.StructureNumber);
                    if (!headers.Contains(tab.KCD_Data.HeaderName)) headers.Add(tab.KCD_Data.HeaderName);
                    else headerdupes.Add(tab.KCD_Data.HeaderName);
                }
            }
            // The result is false only when both duplicate lists are empty.
            if (stIDdupes.Count == 0 && headerdupes.Count == 0) returnValue = false;
            return returnValue;
        }
    }
}
