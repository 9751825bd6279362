/*
 * Asks whether a component should get a set of PIP boxes and records the answer in its NEPIPBOX4
 * and NEPIPBOX6 flags. The constructor classifies the component's file name as "4", "6" or "0"
 * using lists in ComponentDataDictionary.Instance. The text boxes show the matching part number,
 * name and price. The Yes and No buttons write the flags and close the window.
 */
using PlayDesigner.Data_Structures;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for PIPBoxesWindow.xaml
    /// </summary>
    public partial class PIPBoxesWindow : Window
    {
        private Component2D _Comp2D;

        public Component2D Comp2D { get => _Comp2D; set => _Comp2D = value; }
        public string PIPBox { get => _PIPBox; set => _PIPBox = value; }

        private string _PIPBox = "0";

        /// <summary>
        /// comp2d must not be null, since its FileName is read at once. A name found in both lists
        /// counts as "4" because that list is checked first.
        /// </summary>
        public PIPBoxesWindow(Component2D comp2d)
        {
            InitializeComponent();
            _Comp2D = comp2d;
            if(ComponentDataDictionary.Instance.NEPIPBOX4.Contains(_Comp2D.FileName))
            {
                _PIPBox = "4";
            }
            else if(ComponentDataDictionary.Instance.NEPIPBOX6.Contains(_Comp2D.FileName))
            {
                _PIPBox = "6";
            }
            else _PIPBox = "0";

            PopulatePIPBOXTextBoxes();
        }

        private void PopulatePIPBOXTextBoxes()
        {
            // Only "4" and "6" fill the text boxes, with the price formatted by
            // ConvertToCurrencyText. For "0" the text boxes are left unchanged.
            if (_PIPBox == "4")
            {
                PIPBOX_PartNumberTb.Text = "[NE-PIP-BOX-4]";
                PIPBOX_NameTb.Text = "Set of 4 PIP Boxes";
                double price = DesignTabFunctions.GetPriceForPart("NE-PIP-Box4");
                PIPBOX_PriceTb.Text = StringHelper.Numbers.ConvertToCurrencyText(price);
            }
            else if (_PIPBox == "6")
            {
                PIPBOX_PartNumberTb.Text = "[NE-PIP-BOX-6]";
                PIPBOX_NameTb.Text = "Set of 6 PIP Boxes";
                double price = DesignTabFunctions.GetPriceForPart("NE-PIP-Box6");

                PIPBOX_PriceTb.Text = StringHelper.Numbers.ConvertToCurrencyText(price);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sets the flag that matches _PIPBox and clears the other; for "0" both are cleared.
            // At most one flag is ever true afterwards.
            if (_PIPBox == "4")
            {
                _Comp2D.NEPIPBOX4 = true;
                _Comp2D.NEPIPBOX6 = false;
            }
            else if (_PIPBox == "6")
            {
                _Comp2D.NEPIPBOX4 = false;
                _Comp2D.NEPIPBOX6 = true;
            }
            else
            {
                _Comp2D.NEPIPBOX4 = false;
                _Comp2D.NEPIPBOX6 = false;
            }
            this.Close();
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            // Every branch clears both flags, so No removes any PIP box setting from the component
            // whatever its classification.
            if (_PIPBox == "4")
            {
                _Comp2D.NEPIPBOX4 = false;
                _Comp2D.NEPIPBOX6 = false;
            }
            else if (_PIPBox == "6")
            {
                _Comp2D.NEPIPBOX4 = false;
                _Comp2D.NEPIPBOX6 = false;
            }
            else
            {
                _Comp2D.NEPIPBOX4 = false;
                _Comp2D.NEPIPBOX6 = false;
            }
            this.Close();
        }
    }
}
