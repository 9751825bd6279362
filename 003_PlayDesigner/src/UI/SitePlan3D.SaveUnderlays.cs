/*
 * Rebuilds the given underlay dictionary from the images now on the site plan's underlay canvas,
 * keyed by image name. Each record merges the metadata stored in the image's Tag with the image's
 * live source, opacity and render transform.
 */
#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Collections.Generic;

using PlayDesigner.Data_Structures;
#endregion

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        private void SaveUnderlays(SitePlan3D siteplan, System.Collections.Generic.Dictionary<string, UnderlayData> underlaydictionary)
        {
            // The dictionary is rebuilt from scratch, so entries for images no longer on the
            // canvas are dropped.
            underlaydictionary.Clear();

            foreach (var item in siteplan.UnderlayCanvas.Children)
            {
                if (item is Image image)
                {
                    if (image == null || image.Source == null)
                        continue;

                    // When the Tag holds no UnderlayData, this empty record is the source, so the
                    // copied metadata fields keep their default values.
                    UnderlayData editObject = new UnderlayData();

                    if (image.Tag is UnderlayData)
                    {
                        editObject = image.Tag as UnderlayData;
                    }


                    UnderlayData newUnderlay = new UnderlayData();
                    newUnderlay.UnderlayName = image.Name;

                    newUnderlay.UnderlayFilename = editObject.UnderlayFilename;
                    newUnderlay.UnderlayFileSize = editObject.UnderlayFileSize;

                    newUnderlay.UnderlayImagePath = editObject.UnderlayImagePath;

                    // The cast gives null when the source is any ImageSource other than a
                    // BitmapImage.
                    BitmapImage local_underlayimage = image.Source as BitmapImage;
                    newUnderlay.UnderlayRasterImage = local_underlayimage;

                    newUnderlay.UnderlayWidth = editObject.UnderlayWidth;
                    newUnderlay.UnderlayHeight = editObject.UnderlayHeight;
                    newUnderlay.UnderlayMargin = editObject.UnderlayMargin;
                    newUnderlay.UnderlayScaleFactor = editObject.UnderlayScaleFactor;
                    newUnderlay.UnderlayImageValue = editObject.UnderlayImageValue;
                    newUnderlay.UnderlayName = image.Name;
                    newUnderlay.UnderlaySortOrder = editObject.UnderlaySortOrder;
                    newUnderlay.UnderlayImage = image;
                    newUnderlay.UnderlayAxis = editObject.UnderlayAxis;

                    // The remainder keeps the sign of the rotation, so 450 becomes 90 and -90
                    // stays -90.
                    newUnderlay.UnderlayRotation = editObject.UnderlayRotation % 360d;
                    newUnderlay.UnderlayOpacity = image.Opacity;
                    // Stores the text form of the transform's current matrix.
                    newUnderlay.UnderlayTransformValue = image.RenderTransform.Value.ToString( );

                    // When two images share a name, only the first one found is kept, and records
                    // whose image value equals String.Empty are never stored.
                    if (!underlaydictionary.ContainsKey(image.Name) && newUnderlay.UnderlayImageValue != String.Empty)
                        underlaydictionary.Add(image.Name, newUnderlay);
                }
            }
        }
    }//...class
}//...namespace
