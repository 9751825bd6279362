using System;
using System.Collections.Generic;
using System.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;

namespace PlayDesigner
{
    public partial class MainWindow
    {
        /// <summary>
        /// Loads the pricing table, using altTable instead of the user's default table when it is
        /// not empty. Retries until the lookup returns non-null, or closes the application when
        /// the user stops retrying, after offering to save an open project. On an exception it
        /// shows the error, then saves work and shuts the application down.
        /// </summary>
        private List<PlayDesignerPricingExt> GetPricingTable(string altTable)
        {
            try
            {
                string pricingTableName = PDU.Instance.PlayDesignerPricingTable;
                //set the alt pricing table if available
                if (altTable != String.Empty) pricingTableName = altTable;
                System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
                s.Start();
                PlayDesignerPricingDictionary = SQL_Quavivan.GetPlayDesignerPricing(pricingTableName, false);
                // A null result is treated as not ready yet, so the loop waits and retries until the
                // user chooses to close.
                while (PlayDesignerPricingDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    PlayDesignerPricingDictionary = SQL_Quavivan.GetPlayDesignerPricing(pricingTableName, false);
                    if (PlayDesignerPricingDictionary == null && System.Windows.MessageBox.Show("PlayDesigner could not load the pricing data.\nTry again?", "Data Not Available", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.No)
                    {
                        if (tabControl.Items.Count > 1) SaveWorkAndKillApp(true);
                        _CanClose = true;
                        KillApp("Pricing data not available");
                        break;
                    }
                }
                s.Stop();
                PlayDesigner.Utilities.Utilities.WriteTimeToConsole(s, "GetPricingTable");
                return PlayDesignerPricingDictionary.Values.ToList();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("There was an error getting the pricing table.  The program will not continue.\r\n{0}", ex.InnerException), "Get Pricing",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                SaveWorkAndKillApp(false);
                return null;
            }
        }

        public bool GetUserPricingInformation()
        {
            try
            {
                // User data is fetched only when there is no usable current user (null, equal to a
                // fresh record, or missing a hardware ID). Otherwise the method returns false
                // without loading anything.
                if (PDU.Instance == null || PDU.Instance == new SQLTables.PlayDesignerUser() || PDU.Instance.HardwareID == string.Empty)
                {
                    PlayDesignerUserExt userData = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, this);

                    // Null is retried until the user chooses to close, as with the pricing table.
                    // The program never goes on without the user record.
                    while (userData == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        userData = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, this);
                        if (userData == null && System.Windows.MessageBox.Show("PlayDesigner could not load the user data.\nTry again?", "Data Not Available", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.No)
                        {
                            if (tabControl.Items.Count > 1) SaveWorkAndKillApp(true);
                            _CanClose = true;
                            KillApp("User data not available");
                            break;
                        }
                    }

                    if (userData != null)
                    {
                        PDU.Clone(userData);
                        GetKCDToDWGSettings();
                        // The authorized ID is taken from the user record after cloning, so it
                        // matches the data just loaded.
                        _authorizedID = PDU.Instance.HardwareID;
                        _requireKCDSubmit = false;
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Fills the component search dictionary from the support folder, then reapplies the system
        /// type filter so the tree view shows the new data. Failures leave the library unchanged
        /// and are not reported.
        /// </summary>
        private void PopulateLibraryTreeView()
        {
            try
            {
                string filepath = _SupportPath + PDU.Instance.XMLFilenames["ComponentData"];
                SearchDataDictionary.Instance.PopulateDictionary(filepath);

                SearchSystemType_SelectionChanged(null, null);
            }
            catch { }
        }
    }
}
