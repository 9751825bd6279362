using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Data_Structures;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The custom data of a placed custom item: its entry of the custom data file (file, name,
    /// number of sides, open) is copied onto the part's CustomPanelData at once, with one side
    /// record per side, so the part carries it even when the window closes without input. An
    /// open item's engineering approval number and side texts can then be edited; Save writes
    /// them to the part. Component is the part.
    /// </summary>
    public partial class CustomDataWindow : Window
    {
        #region Global Variables

        private List<TextBox> _SideTextBoxes = new List<TextBox>();
        private List<TextBox> _SideNoteBoxes = new List<TextBox>();

        #endregion

        #region Properties

        public Component2D Component { get; set; }

        #endregion

        #region Functions

        public CustomDataWindow(Component2D component, Dictionary<string, CustomComponentData> customItems)
        {
            InitializeComponent();
            Component = component;

            CustomComponentData panelData = Component.CustomPanelData;
            if (customItems.ContainsKey(Component.FileName))
            {
                CustomComponentData item = customItems[Component.FileName];
                panelData.Filename = item.Filename;
                panelData.Name = item.Name;
                panelData.Sides = item.Sides;
                panelData.Open = item.Open;
            }
            while (panelData.CustomDataList.Count < panelData.Sides)
                panelData.CustomDataList.Add(new CustomData());

            NameTb.Text = panelData.Name;
            EngApprovNumTb.Text = panelData.EngApprovNum;
            EngApprovNumTb.IsEnabled = panelData.Open;

            for (int side = 0; side < panelData.CustomDataList.Count; side++)
            {
                CustomData data = panelData.CustomDataList[side];
                StackPanel row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
                row.Children.Add(new TextBlock() { Text = string.Format("Side {0}", side + 1), Width = 60, VerticalAlignment = VerticalAlignment.Center });
                TextBox textTb = new TextBox() { Text = data.CustomText, Width = 250, IsEnabled = panelData.Open, ToolTip = "Custom Text" };
                TextBox notesTb = new TextBox() { Text = data.Notes, Width = 160, Margin = new Thickness(10, 0, 0, 0), IsEnabled = panelData.Open, ToolTip = "Notes" };
                row.Children.Add(textTb);
                row.Children.Add(notesTb);
                SidesStack.Children.Add(row);
                _SideTextBoxes.Add(textTb);
                _SideNoteBoxes.Add(notesTb);
            }
            SaveBtn.IsEnabled = panelData.Open;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            CustomComponentData panelData = Component.CustomPanelData;
            panelData.EngApprovNum = EngApprovNumTb.Text.Trim();
            for (int side = 0; side < _SideTextBoxes.Count; side++)
            {
                panelData.CustomDataList[side].CustomText = _SideTextBoxes[side].Text;
                panelData.CustomDataList[side].Notes = _SideNoteBoxes[side].Text;
            }
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
