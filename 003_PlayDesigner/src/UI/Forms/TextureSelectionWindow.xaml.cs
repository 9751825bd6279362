/*
 * Shows a palette of ground textures and records which one the user picks. On construction it
 * hides the two template buttons and picks a server image folder from the user type. It then adds
 * a button for each "Ground" material whose colour is exactly RGB(0,0,1) and whose image file
 * exists, plus a final "Remove Texture" button. Hovering swaps the button style and shows its
 * name. A click stores the name in TextureName, or an empty string for removal, and closes the
 * window, so the caller reads TextureName after the window closes.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for TextureSelectionWindow.xaml
    /// </summary>
    public partial class TextureSelectionWindow : Window
    {
        #region -- Fields --

        private MainWindow _MainWindow;
        /// <summary>
        /// Stays String.Empty if the window is closed without a texture click, which matches what
        /// the remove button sets.
        /// </summary>
        private string _TextureName = String.Empty;

        #endregion -- Fields --

        #region -- Constructors --

        public TextureSelectionWindow(MainWindow mw)
        {
            InitializeComponent();
            this._MainWindow = mw;
            // Keeps the palette above other windows while it is open.
            Topmost = true;

            PopulateTextureWP();
        }

        #endregion -- Constructors --

        #region -- Properties --

        /// <summary>
        /// Gets or sets the texture name (file name) selected.
        /// </summary>
        public string TextureName { get => _TextureName; set => _TextureName = value; }

        #endregion -- Properties --

        #region -- Methods --

        private void PopulateTextureWP()
        {
            // The two template buttons are never shown. Template1 gives the size, margin, border
            // and normal style, and Template2 gives the hover style.
            this.TextureButtonTemplate1.Visibility = Visibility.Collapsed;
            this.TextureButtonTemplate2.Visibility = Visibility.Collapsed;

            var pr = new PathRecord
            {
                RepPath = PDU.Instance.Rep_ServerPath,
                InternalPath = PDU.Instance.Internal_ServerPath,
                DevPath = PDU.Instance.Dev_ServerPath
            };

            foreach (KeyValuePair<string, MaterialColor> kvp in ColorManager.Instance.MaterialColorDictionary["Ground"])
            {
                string materialName = kvp.Key;
                // Only materials whose colour equals exactly RGB(0,0,1) get a button; every other
                // ground material is skipped.
                if (kvp.Value.Value == System.Windows.Media.Color.FromRgb((byte)(0), (byte)(0), (byte)(1)))
                {
                    // The rep server path is the default, kept for any user type other than the
                    // ones tested below.
                    var path = pr.RepPath;
                    var pathExt = string.Format(@"IMAGES\{1}", "PlayDesigner", ColorManager.Instance.GetGroundTexture(kvp.Key));
                    var fullPath = path + pathExt;

                    // ToUpper makes the match case-insensitive. ADMINISTRATOR reads from the dev
                    // path, and INTERNAL or SOLD read from the internal path, each followed by
                    // IMAGES\ and the texture file name.
                    if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR")
                    {
                        path = pr.DevPath;
                        pathExt = @"IMAGES\" + ColorManager.Instance.GetGroundTexture(kvp.Key);
                        fullPath = path + pathExt;
                    }
                    else if (PDU.Instance.UserType.ToUpper() == "INTERNAL" ||
                             PDU.Instance.UserType.ToUpper() == "SOLD")
                    {
                        path = pr.InternalPath;
                        pathExt = @"IMAGES\" + ColorManager.Instance.GetGroundTexture(kvp.Key);
                        fullPath = path + pathExt;
                    }

                    // A material whose image file is missing at the chosen path gets no button and
                    // raises no error.
                    if (File.Exists(fullPath))
                    {
                        var imgBrush = new BitmapImage(new Uri(fullPath, UriKind.Absolute));
                        Brush brushTexture = new ImageBrush(imgBrush);

                        // The button copies its look from Template1 and carries the material name
                        // in Tag, which the hover and click handlers read.
                        var button = new Button
                        {
                            Margin = TextureButtonTemplate1.Margin,
                            Width = TextureButtonTemplate1.Width,
                            Height = TextureButtonTemplate1.Height,
                            Background = brushTexture,
                            BorderThickness = TextureButtonTemplate1.BorderThickness,
                            Style = TextureButtonTemplate1.Style,
                            Tag = materialName
                        };

                        button.MouseEnter += TextureButton_MouseEnter;
                        button.MouseLeave += TextureButton_MouseLeave;
                        button.Click += TextureButton_Click;

                        this.TextureWP.Children.Add(button);
                    }
                }
            }

            // The remove button is always added, last, with a plain grey background, so the
            // palette has at least this one button.
            var buttonRemove = new Button
            {
                Margin = TextureButtonTemplate1.Margin,
                Width = TextureButtonTemplate1.Width,
                Height = TextureButtonTemplate1.Height,
                Background = Brushes.LightGray,
                BorderThickness = TextureButtonTemplate1.BorderThickness,
                Style = TextureButtonTemplate1.Style,
                Tag = "Remove Texture"
            };

            buttonRemove.MouseEnter += TextureButton_MouseEnter;
            buttonRemove.MouseLeave += TextureButton_MouseLeave;
            buttonRemove.Click += TextureButton_Click;

            this.TextureWP.Children.Add(buttonRemove);
        }

        #endregion -- Methods --

        #region -- Events --

        /// <summary>
        /// Resets the name display to "---" and restores the normal template style.
        /// </summary>
        private void TextureButton_MouseLeave(object sender, MouseEventArgs e)
        {
            this.SelectedTextureTb.Text = "---";
            if (sender is Button)
            {
                var b = sender as Button;
                b.Style = TextureButtonTemplate1.Style;
            }
        }
        /// <summary>
        /// Applies the hover style and shows the button's Tag, either the material name or "Remove
        /// Texture".
        /// </summary>
        private void TextureButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Button)
            {
                var b = sender as Button;
                b.Style = TextureButtonTemplate2.Style;
                this.SelectedTextureTb.Text = b.Tag.ToString();
            }
        }

        private void TextureButton_Click(object sender, RoutedEventArgs e)
        {
            // Buttons without a Tag are ignored, and the window stays open.
            if (sender is Button && (sender as Button).Tag != null)
            {
                var b = sender as Button;
                // The "Remove Texture" tag maps to an empty TextureName; any other tag is stored
                // as given.
                if (b.Tag.ToString() == "Remove Texture")
                    TextureName = String.Empty;
                else
                    TextureName = b.Tag.ToString();

                this.Close();
            }
        }

        #endregion -- Events --
    }
} // EOF: PlayDesigner.UI.Forms
