using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Shows the priced bill of materials, one tab per design tab. Prices, totals and the
    /// override line appear only where the tab's data asks for pricing; points only for
    /// structures.
    /// </summary>
    public class BOMWindow : Window
    {
        #region Fields
        private MainWindow _MainWindow;
        #endregion

        #region Constructors

        /// <summary>
        /// One tab is built for each entry in bomDataInformation, in list order. An empty list
        /// gives a window with an empty tab control. containsErrorPrice only decides whether the
        /// footnote is added.
        /// </summary>
        public BOMWindow(string title, MainWindow mw, List<BOMData> bomDataInformation, bool containsErrorPrice)
        {
            _MainWindow = mw;
            Title = title;
            // The owner must be set for CenterOwner to place the window over the main window.
            Owner = mw;
            Width = 900;
            Height = 700;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            TabControl tabControl = new TabControl();
            foreach (BOMData bomData in bomDataInformation)
            {
                // The columns are declared by hand, so each Binding path must match a property on
                // the BOMPartsList items. A misspelt path shows an empty column rather than an
                // error.
                DataGrid grid = new DataGrid
                {
                    AutoGenerateColumns = false,
                    IsReadOnly = true,
                    ItemsSource = bomData.BOMPartsList
                };
                grid.Columns.Add(new DataGridTextColumn { Header = "Item", Binding = new Binding("Item") });
                grid.Columns.Add(new DataGridTextColumn { Header = "Description", Binding = new Binding("Description"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
                grid.Columns.Add(new DataGridTextColumn { Header = "Qty", Binding = new Binding("Count") });
                if (bomData.displayPricing)
                {
                    grid.Columns.Add(new DataGridTextColumn { Header = "Price", Binding = new Binding("Price") { StringFormat = "C" } });
                    grid.Columns.Add(new DataGridTextColumn { Header = "Discount", Binding = new Binding("Discount") });
                }
                if (bomData.CalcPoints)
                    grid.Columns.Add(new DataGridTextColumn { Header = "Points", Binding = new Binding("Points") });

                DockPanel panel = new DockPanel();
                if (bomData.displayPricing)
                {
                    string total = string.Format("Total: {0:C}", bomData.TotalPrice);
                    // The override and lock amounts are appended only when they are above zero.
                    if (bomData.PriceOverrides > 0)
                        total += string.Format("   Price Override: {0:C}", bomData.PriceOverrides);
                    if (bomData.LockPrice > 0)
                        total += string.Format("   Locked Price: {0:C} ({1})", bomData.LockPrice, bomData.LockDate);
                    TextBlock totalText = new TextBlock { Text = total, Margin = new Thickness(5), FontWeight = FontWeights.Bold };
                    // A DockPanel lets its last child fill the remaining space. The total is
                    // therefore docked to the bottom and added before the grid. Reversing the
                    // order would give the total the remaining space instead.
                    DockPanel.SetDock(totalText, Dock.Bottom);
                    panel.Children.Add(totalText);
                }
                panel.Children.Add(grid);

                tabControl.Items.Add(new TabItem { Header = string.Format("{0} ({1} {2})", bomData.StructureNumber, bomData.SystemType, bomData.ProductType), Content = panel });
            }

            DockPanel content = new DockPanel();
            if (containsErrorPrice)
            {
                // A part priced 99999 has no price in the pricing table.
                TextBlock footnote = new TextBlock { Text = "* One or more parts have no price in the pricing table (shown as 99999).", Margin = new Thickness(5) };
                // The footnote follows the same rule. It is added before the tab control, so the
                // tabs fill the rest of the window.
                DockPanel.SetDock(footnote, Dock.Bottom);
                content.Children.Add(footnote);
            }
            content.Children.Add(tabControl);
            Content = content;
        }

        #endregion
    }
}
