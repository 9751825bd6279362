/*
 * Rebuilds a name-keyed dictionary of underlay records from the images currently on a site plan's
 * underlay canvas. Each image's metadata comes from the UnderlayData in its Tag, while its name,
 * bitmap, opacity and transform are read from the live image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Copy Backgrounds

       private void SaveUnderlays(SitePlan siteplan, Dictionary<string, UnderlayData> underlaydictionary)
       {

           // The caller's dictionary is emptied first, so it ends up holding only images present
           // now and no stale entries.
           underlaydictionary.Clear();

           //Store Underlay Data
           foreach (Object item in siteplan.UnderlayCanvas.Children)
           {
               var img = item as Image;

               if (img == null) continue;


               // Images with no source yield no record.
               if (img == null || img.Source == null)
               {
                   continue;
               }

               UnderlayData templaygrounddata = new UnderlayData();
               // Without UnderlayData in the Tag, metadata is copied from a fresh default
               // instance.
               if (img.Tag is UnderlayData)
                   templaygrounddata = img.Tag as UnderlayData;

               var playgrounddata = new UnderlayData();
               playgrounddata.UnderlayName = img.Name;
               playgrounddata.UnderlayFilename = templaygrounddata.UnderlayFilename;
               playgrounddata.UnderlayFileSize = templaygrounddata.UnderlayFileSize;
               playgrounddata.UnderlayImagePath = templaygrounddata.UnderlayImagePath;
               // The `as` cast leaves the raster image null when the source is not a BitmapImage.
               var bi = img.Source as BitmapImage;
               playgrounddata.UnderlayRasterImage = bi;
               playgrounddata.UnderlayWidth = templaygrounddata.UnderlayWidth;
               playgrounddata.UnderlayHeight = templaygrounddata.UnderlayHeight;
               playgrounddata.UnderlayScaleFactor = templaygrounddata.UnderlayScaleFactor;
               playgrounddata.UnderlayImageValue = templaygrounddata.UnderlayImageValue;
               playgrounddata.UnderlayName = img.Name;
               playgrounddata.UnderlaySortOrder = templaygrounddata.UnderlaySortOrder;
               playgrounddata.UnderlayImage = img;
               playgrounddata.UnderlayAxis = templaygrounddata.UnderlayAxis;

               // Rotation is reduced to one turn; 450 becomes 90, and -30 stays -30 because the C#
               // remainder keeps the sign.
               playgrounddata.UnderlayRotation = templaygrounddata.UnderlayRotation % 360;
               playgrounddata.UnderlayOpacity = img.Opacity;
               playgrounddata.UnderlayTransformValue = img.RenderTransform.Value.ToString();
               // When names repeat, the first image wins. Records whose image value is exactly
               // empty are left out.
               if (!underlaydictionary.ContainsKey(img.Name) && playgrounddata.UnderlayImageValue != string.Empty)
                   underlaydictionary.Add(img.Name, playgrounddata);
           }

       }

    #endregion
    }
}
