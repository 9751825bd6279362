using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI.Settings
{
    /// <summary>
    /// Shows and edits a design tab's structure properties (name, model number, age range, product,
    /// system, mounting, post material, base colour scheme). The caller reads the choices back
    /// after ShowDialog() returns true and applies them to the tab's KCD data.
    /// </summary>
    public partial class DesignPropertiesWindow : Window
    {
        #region Fields
        private StructureProperties _StructProperties;
        private DesignTab _DesignTab;
        private string _NewSystemType = string.Empty;
        private string _MountingType = string.Empty;
        private string _PostMaterial = string.Empty;
        private string _BaseColorScheme = string.Empty;
        private bool _AgeRangeCanChange = false;
        private bool _ProductTypeCanChange = false;
        #endregion

        #region Properties
        public StructureProperties StructProperties { get { return _StructProperties; } set { _StructProperties = value; } }
        /// <summary>
        /// The system type picked in the dialog, or String.Empty when it was left as it was.
        /// </summary>
        public string NewSystemType { get { return _NewSystemType; } set { _NewSystemType = value; } }
        public string MountingType { get { return _MountingType; } set { _MountingType = value; } }
        public string PostMaterial { get { return _PostMaterial; } set { _PostMaterial = value; } }
        /// <summary>
        /// Key of ColorManager.ColorSchemeDictionary chosen as the design's base colour scheme.
        /// </summary>
        public string BaseColorScheme { get { return _BaseColorScheme; } set { _BaseColorScheme = value; } }
        /// <summary>
        /// True when another age range was picked, so the caller applies it.
        /// </summary>
        public bool AgeRangeCanChange { get { return _AgeRangeCanChange; } set { _AgeRangeCanChange = value; } }
        /// <summary>
        /// True when another product type was picked, so the caller applies it.
        /// </summary>
        public bool ProductTypeCanChange { get { return _ProductTypeCanChange; } set { _ProductTypeCanChange = value; } }
        #endregion

        public DesignPropertiesWindow(MainWindow mw, DesignTab dt, StructureProperties structProperties, bool showPlatformSelection)
        {
            InitializeComponent();
            Owner = mw;
            _DesignTab = dt;
            _StructProperties = structProperties;
            _MountingType = structProperties.MountingType;
            _PostMaterial = structProperties.PostMaterial;
            _BaseColorScheme = dt.KCD_Data.BaseColorScheme;

            tbHeaderName.Text = structProperties.HeaderName;
            tbModelNumber.Text = structProperties.ModelNumber;

            foreach (string ageRange in Enum.GetNames(typeof(eAgeRange)))
                cbAgeRange.Items.Add(ageRange);
            if (!cbAgeRange.Items.Contains(structProperties.AgeRange))
                cbAgeRange.Items.Add(structProperties.AgeRange);
            cbAgeRange.SelectedItem = structProperties.AgeRange;

            FillCombo(cbProductType, structProperties.ProductType);
            FillCombo(cbSystemType, structProperties.SystemType);
            FillCombo(cbMountingType, structProperties.MountingType);
            FillCombo(cbPostMaterial, structProperties.PostMaterial);

            foreach (string scheme in ColorManager.Instance.ColorSchemeDictionary.Keys)
                cbColorScheme.Items.Add(scheme);
            if (!cbColorScheme.Items.Contains(_BaseColorScheme))
                cbColorScheme.Items.Add(_BaseColorScheme);
            cbColorScheme.SelectedItem = _BaseColorScheme;

            // The system (platform) type is offered only when the caller asks for it.
            SystemTypeStack.Visibility = showPlatformSelection ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void FillCombo(ComboBox cb, string current)
        {
            cb.Items.Add(current);
            cb.Text = current;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string ageRange = cbAgeRange.SelectedItem as string ?? _StructProperties.AgeRange;
            _AgeRangeCanChange = ageRange != _StructProperties.AgeRange;
            _ProductTypeCanChange = cbProductType.Text != _StructProperties.ProductType;
            _NewSystemType = cbSystemType.Text != _StructProperties.SystemType ? cbSystemType.Text : string.Empty;

            _StructProperties.HeaderName = tbHeaderName.Text;
            _StructProperties.ModelNumber = tbModelNumber.Text;
            _StructProperties.AgeRange = ageRange;
            _StructProperties.ProductType = cbProductType.Text;
            _MountingType = cbMountingType.Text;
            _PostMaterial = cbPostMaterial.Text;
            _BaseColorScheme = cbColorScheme.SelectedItem as string ?? _BaseColorScheme;

            DialogResult = true;
        }
    }
}
