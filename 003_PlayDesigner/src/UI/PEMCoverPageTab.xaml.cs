/*
 * Edits the cover page fields for project output: project name, distributor, purchase ID, SO and
 * PO numbers, and order date. The constructor reads the values from the ProjectProperties and
 * ProjectOutput singletons. For purchase ID and SO number, it fills an empty output value from the
 * project properties. It then copies every value into its text box. After that, each TextChanged
 * handler writes edits straight back to the singletons. The _Enabled flag stops those handlers
 * from acting until loading has finished.
 */
using MathHelper;
using PlayDesigner.Data_Structures;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlayDesigner.UI
{
    public partial class PEMCoverPageTab : TabItem
    {
        private MainWindow _MainWindow = null;

        public string ProjectName { get; set; }
        public string CompanyName { get; set; }
        public string ProjectNumber { get; set; }
        public string OrderDate { get; set; }
        public string PurchaseID { get; set; }
        public string PONum { get; set; }
        public string SONum { get; set; }

        /// <summary>
        /// This stays false while the constructor fills the text boxes. Setting Text raises
        /// TextChanged, and without the flag the loading step would write back partly loaded
        /// values.
        /// </summary>
        private bool _Enabled = false;

        public PEMCoverPageTab(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            //Set the Project Name
            ProjectName = ProjectProperties.Instance.ProjectName;

            //Set the Project Number
            ProjectNumber = ProjectProperties.Instance.ProjectNumber;

            //Set the Company Name
            CompanyName = ProjectProperties.Instance.DealerInformation_CompanyName;

            //Set the Purchase ID
            if (ProjectOutput.Instance.PurchaseID == string.Empty &&
                ProjectProperties.Instance.PurchaseID != string.Empty)
            {
                // The output purchase ID is seeded from the project properties only when the
                // output value is empty and the property value is not. Otherwise the output value
                // is kept as it is, even when it is empty.
                ProjectOutput.Instance.PurchaseID = ProjectProperties.Instance.PurchaseID;
                PurchaseID = ProjectOutput.Instance.PurchaseID;
            }
            else
            {
                PurchaseID = ProjectOutput.Instance.PurchaseID;
            }

            //Set the SO Number
            if (ProjectOutput.Instance.SONumber == string.Empty &&
                ProjectProperties.Instance.SalesOriginId != string.Empty)
            {
                // The SO number follows the same seeding rule, taking its value from
                // SalesOriginId.
                ProjectOutput.Instance.SONumber = ProjectProperties.Instance.SalesOriginId;
                SONum = ProjectOutput.Instance.SONumber;
            }
            else
            {
                SONum = ProjectOutput.Instance.SONumber;
            }

            //Set the PO Number
            PONum = ProjectOutput.Instance.PONumber;

            //Set the Order Date
            OrderDate = ProjectOutput.Instance.OrderDate;

            // Resource failures are swallowed, as in the sibling output tabs.
            Header = "Manual Cover Page";
            try
            {
                ObjectDataProvider odp = (ObjectDataProvider)FindResource("DataStructures");
                odp.ObjectInstance = SearchInformation.Instance;
            }
            catch
            {
            }
            // Each assignment here raises TextChanged, which is ignored because _Enabled is still
            // false.
            tbProjectName.Text = ProjectName;
            tbDistributor.Text = CompanyName;
            tbPurchaseID.Text = PurchaseID;
            tbSONum.Text = SONum;
            tbPONum.Text = PONum;
            tbOrderDate.Text = OrderDate;
            _Enabled = true;
        }

        /// <summary>
        /// An empty project name is never stored, so clearing the box leaves the stored name
        /// unchanged. The other fields are stored even when empty.
        /// </summary>
        private void tbProjectName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_Enabled == true)
            {
                ProjectName = tbProjectName.Text;
                if (ProjectName != string.Empty)
                    ProjectProperties.Instance.ProjectName = ProjectName;
            }
        }

        private void tbOrderDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_Enabled == true)
            {
                OrderDate = tbOrderDate.Text;
                // The order date is stored as the raw text typed, with no parsing or validation.
                ProjectOutput.Instance.OrderDate = OrderDate;
            }
        }

        private void tbPONum_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_Enabled == true)
            {
                PONum = tbPONum.Text;
                ProjectOutput.Instance.PONumber = PONum;
            }
        }

        private void tbSONum_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_Enabled == true)
            {
                SONum = tbSONum.Text;
                ProjectOutput.Instance.SONumber = SONum;
            }
        }

        private void tbPurchaseID_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_Enabled == true)
            {
                PurchaseID = tbPurchaseID.Text;
                ProjectOutput.Instance.PurchaseID = PurchaseID;
            }
        }
    }
}
