using System.IO;
using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    /// <summary>
    /// One poster of the Poster Front/Back output: its title and structure, and the front, back
    /// and top view images printed on it. A saved poster view fills the fields; a new tab starts
    /// blank. Edits are written straight into the poster view.
    /// </summary>
    public class PosterTab : TabItem
    {
        #region Fields
        private MainWindow _MainWindow;
        #endregion

        #region Constructors

        public PosterTab(MainWindow mw, string headerName)
            : this(mw, new PrintedView3DInformation(), headerName)
        {
        }

        public PosterTab(MainWindow mw, PrintedView3DInformation data, string headerName)
        {
            _MainWindow = mw;
            Header = headerName;

            StackPanel panel = new StackPanel { Margin = new Thickness(5) };
            panel.Children.Add(CreateTextRow("Title", data.Title, text => data.Title = text));
            panel.Children.Add(CreateTextRow("Structure Number", data.StructureNumber, text => data.StructureNumber = text));
            panel.Children.Add(CreateImageRow("Front Image", data.FrontImageFilename, file => data.FrontImageFilename = file));
            panel.Children.Add(CreateImageRow("Back Image", data.BackImageFilename, file => data.BackImageFilename = file));
            panel.Children.Add(CreateImageRow("Top View Image", data.TopViewImageFilename, file => data.TopViewImageFilename = file));
            Content = panel;
        }

        #endregion

        #region Methods

        private DockPanel CreateTextRow(string label, string value, System.Action<string> store)
        {
            DockPanel row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
            TextBlock labelTb = new TextBlock { Text = label, Width = 120 };
            TextBox valueTb = new TextBox { Text = value };
            valueTb.TextChanged += (s, e) => store(valueTb.Text);
            row.Children.Add(labelTb);
            row.Children.Add(valueTb);
            return row;
        }

        /// <summary>
        /// A picked file that does not exist leaves the stored file name as it was.
        /// </summary>
        private DockPanel CreateImageRow(string label, string value, System.Action<string> store)
        {
            DockPanel row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
            TextBlock labelTb = new TextBlock { Text = label, Width = 120 };
            TextBox fileTb = new TextBox { Text = value, IsReadOnly = true };
            Button browseBtn = new Button { Content = "Browse", Width = 60 };
            browseBtn.Click += (s, e) =>
            {
                string filename = _MainWindow.GetCustom3DImagesForPrinting();
                if (File.Exists(filename))
                {
                    fileTb.Text = filename;
                    store(filename);
                }
            };
            DockPanel.SetDock(labelTb, Dock.Left);
            DockPanel.SetDock(browseBtn, Dock.Right);
            row.Children.Add(labelTb);
            row.Children.Add(browseBtn);
            row.Children.Add(fileTb);
            return row;
        }

        #endregion
    }
}
