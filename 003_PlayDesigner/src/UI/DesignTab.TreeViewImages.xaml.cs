/*
 * Builds, shows and hides the thumbnails and price labels in the design tab's component tree.
 * CreateHeader makes each item's header a vertical panel whose first child is a row holding the
 * name text and a price pill. CreateImagesInTreeView adds a thumbnail as the second child, so the
 * show and hide methods treat a child count of two as meaning an image is present. The ShowItem
 * methods either remove that second child or call CreateImagesInTreeView without forcing. They
 * work on one item or on every direct child of an untagged group item, and the later two run on
 * the item's dispatcher thread.
 */
using GraphicsHelper;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using SQLTables;
using Newtonsoft.Json.Bson;
using System.Windows.Media.Imaging;
using Single = System.Single;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The main design UI tab.  There is one tab per playlist loaded.
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        #region Designer Control Methods

        /// <summary>
        /// Same show or hide logic as ShowItemImage, but it runs on the calling thread, so it must
        /// be called from the thread that owns the item.
        /// </summary>
        private void ShowItemImage1(TreeViewItem item, bool showImage)
        {
            if (item == null) return;

            if (item.Header is StackPanel header)
            {
                // Check the tag against objects to be shown
                if (item.Tag is ComponentData data)
                {
                    // show or create images
                    if (!showImage)
                    {
                        // Only the second header child can be the thumbnail, so a header with just
                        // its text row is left as it is.
                        if (header.Children.Count == 2 && header.Children[1] is Image img) header.Children.Remove(img);
                    }
                    else CreateImagesInTreeView(item.Tag as ComponentData, header, false);
                }
            }
        }
        private void ShowItemImage(TreeViewItem item, bool showImage)
        {
            if (item == null) return;

            // run the action in the right thread
            item.Dispatcher.Invoke(() =>
            {
                if (item.Header is StackPanel header)
                {
                    // Check the tag against objects to be shown
                    if (item.Tag is ComponentData data)
                    {
                        // show or create images
                        if (!showImage)
                        {
                            if (header.Children.Count == 2 && header.Children[1] is Image img) header.Children.Remove(img);
                        }
                        else CreateImagesInTreeView(item.Tag as ComponentData, header, false);
                    }
                }
            });
        }
        /// <summary>
        /// Applies only to group items with no Tag, and reaches just their direct TreeViewItem
        /// children; grandchildren and items that carry data are not touched.
        /// </summary>
        private void ShowItemImages(TreeViewItem item, bool showImage)
        {
            if (item == null) return;

            // run the action in the right thread
            item.Dispatcher.Invoke(() =>
            {
                // Check item tag for data.  If not, then it's a brand header item
                if (item.Tag == null)
                {
                    if (!showImage)
                    {
                        foreach (object o in item.Items)
                        {
                            if (o is TreeViewItem childItem && childItem.Header is StackPanel header)
                            {
                                if (header.Children.Count == 2 && header.Children[1] is Image img) header.Children.Remove(img);
                            }
                        }
                    }
                    else
                    {
                        // Creation is not forced, so children that already show a thumbnail keep
                        // it instead of getting a second one.
                        foreach (object o in item.Items)
                        {
                            if (o is TreeViewItem childItem && childItem.Header is StackPanel header)
                                CreateImagesInTreeView(childItem.Tag as ComponentData, header, false);
                        }
                    }                
                }
            }
            );
        }


        #endregion

        #region TreeView Methods
        /// <summary>
        /// Formats with the current culture's currency pattern: in a US culture 25 becomes "$25"
        /// and 24.5 becomes "$24.50", because a zero remainder drops the decimals.
        /// </summary>
        public static string ConvertToCurrencyText(double amount)
        {
            return amount % 1 == 0
                ? string.Format("{0:C0}", amount)  // No decimal places for whole numbers
                : string.Format("{0:C}", amount);	// Standard two decimal places for non-whole numbers
        }

        /// <summary>
        /// Create a TreeView header for a component with an optional image.
        /// </summary>
        private StackPanel CreateHeader(ComponentData componentData, double price, Boolean AddImage)
        {
            string textStr = componentData.Name;

            StackPanel stkHeader = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(1, 1, 1, 1)
            };

            StackPanel stkText = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0,0,0,0),
            };

            // A read-only, hit-test-invisible TextBox keeps clicks and focus on the tree item
            // while still wrapping long names within the fixed width.
            TextBox txt = new TextBox
            {
                Text = textStr,
                TextWrapping = TextWrapping.Wrap,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                IsTabStop = false,
                IsHitTestVisible = false,
                Padding = new Thickness(0, 1, 0, 1),
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = textStr.Length < 38 ? 11 : 10.5,
                Width = 213
            };

            stkText.Children.Add(txt);


            if (true) {

                // The pill is always created but is collapsed unless pricing is switched on and
                // the price is neither 0 nor 99999, so the row layout stays the same either way.
                Visibility priceVisbility = _ShowPricing && price != 0 && price != 99999 ?
                            Visibility.Visible : Visibility.Collapsed;

            Border pricePill = new Border
            {
                Background = Converter.GetBrushFromHexString("#FFEBEBEB"),
                CornerRadius = new CornerRadius(4),
                Width = 38,
                Visibility = priceVisbility
                
            };

            Label priceLabel = new Label
            {
                Content = ConvertToCurrencyText(price),
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(2),
                FontSize = 9,
                Foreground = Brushes.Black,
                Background = Brushes.Transparent,                
            };

            pricePill.Child = priceLabel;

            stkText.Children.Add(pricePill);
            }

            // The text row must be child 0, because the image logic expects any thumbnail at index
            // 1.
            stkHeader.Children.Add(stkText);             

            if (AddImage)
            {
                CreateImagesInTreeView(componentData, stkHeader, false);
            }

            return stkHeader;
        }

        /// <summary>
        /// With forceUpdate, an existing thumbnail is removed and the file is read again; without
        /// it, a header that already has two children is left unchanged.
        /// </summary>
        private void CreateImagesInTreeView(ComponentData componentData, StackPanel HeaderItem, Boolean forceUpdate)
        {
            try
            {
                if (forceUpdate && HeaderItem.Children.Count == 2)
                {
                    if (HeaderItem.Children[1] is Image oldImg) HeaderItem.Children.Remove(oldImg);
                } else if (!forceUpdate && HeaderItem.Children.Count == 2)
                {
                    return;
                }

                // Build the file path & name of the image
                string fileName = Path.Combine(_LibraryPath, componentData.Family, 
                    componentData.FileName , componentData.FileName + ".jpg");

                Image img = new Image
                {
                    Width = 96,
                    Stretch = Stretch.Uniform,
                    Margin = new Thickness(0, 0, 0, 3)

                };

                // Check for file existance and that it's not 0 length
                if (File.Exists(fileName))
                {
                    FileInfo info = new FileInfo(fileName);
                    // A missing or zero-length file adds nothing, so the header keeps only its
                    // text row and later calls will try the load again.
                    if (info.Length > 0)
                    {
                        // Load the image
                        BitmapImage bmImage = new BitmapImage();
                        bmImage.BeginInit();
                        bmImage.UriSource = new Uri(fileName, UriKind.Absolute);
                        // OnLoad reads the whole file during EndInit and then releases it, so the
                        // jpg is not held open by the tree.
                        bmImage.CacheOption = BitmapCacheOption.OnLoad; // allows deletion during runtime
                        bmImage.EndInit();
                        // Freezing makes the bitmap read-only, so it can be used from threads
                        // other than the one that created it.
                        if (bmImage.CanFreeze) bmImage.Freeze();   // optional, for thread safety/performance

                        img.Source = bmImage;

                        RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);

                        img.HorizontalAlignment = HorizontalAlignment.Left;

                        HeaderItem.Children.Add(img);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output; if forceUpdate had already removed
                // the old image, the header is left with no thumbnail.
                Debug.WriteLine("Image load failed: " + ex.Message);
            }
        }        
        #endregion
    }
}
