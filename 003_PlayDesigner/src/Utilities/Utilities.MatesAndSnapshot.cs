using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// The helpers that name the designer's windows (MainWindow, DesignTab, PanelControl2D): mate
    /// checks on a design tab, the site plan snapshot, and text shortening for labels.
    /// </summary>
    public static partial class Utilities
    {
        #region Mates
        /// <summary>
        /// True when another component on the tab's design panel shares a mate point with this one.
        /// The points are compared as GetCommonMatePoint does (rounded, floored or ceilinged to
        /// whole units), without the height test.
        /// </summary>
        public static bool IsMated(Component2D component, DesignTab dt)
        {
            foreach (Component2D other in dt.DesignPanel.Children.OfType<Component2D>())
            {
                if (other == component) continue;
                if (dt.DesignPanel.GetCommonMatePoint(component, other, dt.DesignPanel, false) != null) return true;
            }
            return false;
        }

        /// <summary>
        /// True when the component is mated to a deck (see GetMatedDeck).
        /// </summary>
        public static bool IsDeckMated(Component2D component, DesignTab dt, bool ignoreHeight)
        {
            return GetMatedDeck(component, dt, ignoreHeight) != null;
        }

        /// <summary>
        /// The first deck (family "Decks", or a "Roofs" family, which the drop code treats as
        /// decks) on the tab's design panel that shares a mate point with the component; null when
        /// there is none. With ignoreHeight only the positions are compared, so a part dropped at
        /// a deck's mate point is found before it takes the deck's height; without it the
        /// component's height plus its mate point height must equal the deck's height.
        /// </summary>
        public static Component2D GetMatedDeck(Component2D component, DesignTab dt, bool ignoreHeight)
        {
            foreach (Component2D deck in dt.DesignPanel.Children.OfType<Component2D>())
            {
                if (deck == component) continue;
                string family = deck.Family.ToUpper();
                if (family != "DECKS" && !family.Contains("ROOFS")) continue;
                if (dt.DesignPanel.GetCommonMatePoint(component, deck, dt.DesignPanel, !ignoreHeight) != null) return deck;
            }
            return null;
        }
        #endregion

        #region Snapshot
        /// <summary>
        /// The site plan inside the selection border: the underlay, the plan and the drawing
        /// canvas layered in that order, optionally on white. The resolution follows the 2D output
        /// multiplier of the settings as the output tab's snapshot does (1 to 5; 11, 22, 33, 44 and
        /// 55 mark an upscale and give 1, 2, 3, 4 and 5). The underlay may be null. paperSize and
        /// upscale are taken as the other snapshots take them: nothing reads them. Null when
        /// rendering fails.
        /// </summary>
        public static RenderTargetBitmap CanvasSnapShot(MainWindow mw, PanelControl2D sitePlan, Canvas underlay, Canvas drawing, Border selection, bool WhiteBackground, string paperSize, bool upscale = false)
        {
            RenderTargetBitmap output = null;
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingVisual backGround = new DrawingVisual();

            try
            {
                double width = selection.Width;
                double height = selection.Height;

                int adjustedMult = mw.PlayDesignerConfigSettings.Output2DMultiplier;
                if (adjustedMult > 10) adjustedMult = adjustedMult / 11;
                if (adjustedMult > 5) adjustedMult = 5;
                if (adjustedMult < 1) adjustedMult = 1;

                int dpi = 96 * adjustedMult;
                output = new RenderTargetBitmap((int)(width * adjustedMult), (int)(height * adjustedMult), dpi, dpi, PixelFormats.Pbgra32);

                Rect viewBox = new Rect(selection.Margin.Left, selection.Margin.Top, width, height);
                Rect drawingSurface = new Rect(new Point(), new Size(width, height));
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                    foreach (Visual layer in new Visual[] { underlay, sitePlan, drawing })
                    {
                        if (layer == null) continue;
                        VisualBrush layerBrush = new VisualBrush(layer);
                        layerBrush.ViewboxUnits = BrushMappingMode.Absolute;
                        layerBrush.Viewbox = viewBox;
                        dc.DrawRectangle(layerBrush, null, drawingSurface);
                    }
                }

                // The white fill is rendered first so that the plan draws over it.
                if (WhiteBackground)
                {
                    using (DrawingContext dc = backGround.RenderOpen())
                    {
                        dc.DrawRectangle(Brushes.White, null, drawingSurface);
                    }
                    output.Render(backGround);
                }
                output.Render(drawingVisual);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CanvasSnapShot\n{0}", ex.Message));
                output = null;
            }
            return output;
        }
        #endregion

        #region Strings
        /// <summary>
        /// The text cut to at most maxLength characters, the last three of them "..." when it was
        /// cut. Example: "ABCDEFGHIJ".ShortenString(8) gives "ABCDE...".
        /// </summary>
        public static string ShortenString(this string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength) return text;
            if (maxLength <= 3) return text.Substring(0, maxLength);
            return text.Substring(0, maxLength - 3) + "...";
        }
        #endregion
    }
}
