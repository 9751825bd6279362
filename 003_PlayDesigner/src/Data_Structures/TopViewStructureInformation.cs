/*
 * Holds everything needed to lay out and print one top view output: scale, header, paper size,
 * rendered images, the panels the view is drawn on, and a numbered legend of components. An
 * instance is built by one of three constructors and then filled in through its properties.
 * AddBubbleLegendValue gives each distinct component text a number, and GetLegend turns those
 * numbers back into printable text. CopyWithNewViewCanvas makes a copy that shares images and the
 * design tab, swaps in new panels, and gets its own label list, image dictionary and legend, so
 * adding or removing entries in one does not reach the other.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PlayDesigner.UI;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// This is the structural information that is used to create the Top View output.
    /// </summary>
    public class TopViewStructureInformation
    {
        /// <summary>
        /// The design tab this output was made from; CopyWithNewViewCanvas shares the same instance
        /// rather than copying it.
        /// </summary>
        private UI.DesignTab _associatedDesignTab = null;
        private Guid _outputTabID;
        /// <summary>
        /// Stays zero until a constructor or the Scale setter gives it a value; the parameterless
        /// constructor leaves it at zero.
        /// </summary>
        private double _scale = 0;
        private string _header = string.Empty;
        /// <summary>
        /// Letter is kept only by the parameterless constructor; the other two overwrite it with
        /// whatever the caller passes, including null.
        /// </summary>
        private string _papersize = "Letter";
        private RenderTargetBitmap _structureImage = null;
        private List<UIElement> _ptbs = new List<UIElement>();
        /// <summary>
        /// Both panels start as fresh, empty controls, so a new instance holds no null panel unless
        /// a setter assigns one.
        /// </summary>
        private UI.PanelControl2D _TopViewCanvas = new UI.PanelControl2D();
        private UI.PanelControl2D _TopViewFootingCanvas = new UI.PanelControl2D();
        private Border _SelectionBorder = new Border();
        private RenderTargetBitmap _scaleImage = null;
        private Dictionary<string, System.Drawing.Image> _elevationImages = new Dictionary<string, System.Drawing.Image>();
        /// <summary>
        /// Next number handed out by AddBubbleLegendValue; it starts at 1 and only grows, so
        /// numbers run 1, 2, 3 in order of first appearance.
        /// </summary>
        private int _bubbleKey = 1;
        /// <summary>
        /// Maps each legend number to its component text; AddBubbleLegendValue keeps the texts
        /// distinct.
        /// </summary>
        private Dictionary<int, string> _bubbleLegend = new Dictionary<int, string>();
        public DesignTab AssociatedDesignTab
        {
            get { return _associatedDesignTab; }
            set { _associatedDesignTab = value; }
        }

        public Guid OutputTabID
        {
            get { return _outputTabID; }
            set { _outputTabID = value; }
        }

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public string PaperSize
        {
            get { return _papersize; }
            set { _papersize = value; }
        }

        /// <summary>
        /// So we can print directly.
        /// </summary>
        public RenderTargetBitmap StructureImage
        {
            get { return _structureImage; }
            set { _structureImage = value; }
        }

        /// <summary>
        /// Keep track of the labels that we have for when we move results.
        /// </summary>
        public List<UIElement> TextBoxList
        {
            get { return _ptbs; }
            set { _ptbs = value; }
        }

        public UI.PanelControl2D TopViewCanvas
        {
            get { return _TopViewCanvas; }
            set { _TopViewCanvas = value; }
        }

        public UI.PanelControl2D TopViewFootingCanvas
        {
            get { return _TopViewFootingCanvas; }
            set { _TopViewFootingCanvas = value; }
        }

        public Border SelectionBorder
        {
            get { return _SelectionBorder; }
            set { _SelectionBorder = value; }
        }

        public RenderTargetBitmap ScaleImage
        {
            get { return _scaleImage; }
            set { _scaleImage = value; }
        }

        public Dictionary<string, System.Drawing.Image> ElevationImages
        {
            get { return _elevationImages; }
            set { _elevationImages = value; }
        }


        /// <summary>
        /// Returns the legend number for a component text, adding the text under the next free
        /// number the first time it is seen. For example, adding "Post", then "Beam", then "Post"
        /// again returns 1, 2 and then 1, leaving _bubbleKey at 3. Lookup by text scans every
        /// entry, so the cost grows with the size of the legend.
        /// </summary>
        public int AddBubbleLegendValue(string bubbleValue)
        {
            if (_bubbleLegend.ContainsValue(bubbleValue))
            {
                foreach (var bl in _bubbleLegend)
                {
                    if (bl.Value == bubbleValue) return bl.Key;
                }
        
                return -1;
            }
            else
            {
                // Adds under the current counter before incrementing it; the loop that follows
                // then finds the entry just added and returns its key.
                _bubbleLegend.Add(_bubbleKey, bubbleValue);
                _bubbleKey++;

                foreach (var bl in _bubbleLegend)
                {
                    if (bl.Value == bubbleValue)
                        return bl.Key;
                }

                return -1;
            }
        }

        /// <summary>
        /// Builds the printable legend as a heading line followed by one "(number) text" line per
        /// entry, each ending in CRLF. With entries 1 Post and 2 Beam, the result is "Component
        /// Index:", "(1) Post" and "(2) Beam" on three lines; an empty legend gives the heading
        /// alone.
        /// </summary>
        public string GetLegend()
        {
            string legend = string.Format("Component Index:\r\n");
            foreach (KeyValuePair<int, string> kvp in _bubbleLegend)
            {
                 legend += string.Format("({0}) {1}\r\n", kvp.Key.ToString(), kvp.Value.ToString());
            }

            return legend;
        }

        /// <summary>
        /// Used when the output is a single rendered structure image; ElevationImages keeps its
        /// empty default dictionary.
        /// </summary>
        public TopViewStructureInformation(double scale, string header, string papersize, RenderTargetBitmap structureImage,
            RenderTargetBitmap scaleImage)
        {
            _scale = scale;

            _header = header;
            _papersize = papersize;
            _structureImage = structureImage;
            _scaleImage = scaleImage;
        }

        /// <summary>
        /// Used when the output is a set of named elevation images, and StructureImage stays null.
        /// Passing a null dictionary leaves ElevationImages null.
        /// </summary>
        public TopViewStructureInformation(double scale, string header, string papersize,
            Dictionary<string, System.Drawing.Image> elevationImages,
            RenderTargetBitmap scaleImage)
        {
            _scale = scale;
            _header = header;
            _papersize = papersize;
            _elevationImages = elevationImages;
            _scaleImage = scaleImage;
        }

        /// <summary>
        /// Leaves every field at its default so callers can fill the properties afterwards, as
        /// CopyWithNewViewCanvas does.
        /// </summary>
        public TopViewStructureInformation()
        {
        }

        /// <summary>
        /// Use this to get a new set that will be good across with the Canvas Set.
        /// 
        /// Clone does not work because we are changing the rendered canvases to the new ones.
        /// </summary>
        /// <returns></returns>
        public TopViewStructureInformation CopyWithNewViewCanvas(PanelControl2D newTopViewCanvas,
            PanelControl2D newTopViewFootingCanvas)
        {
            // The images, the selection border and the design tab are copied by reference, so both
            // objects share them.
            TopViewStructureInformation myInformation =
                new TopViewStructureInformation()
                {
                    AssociatedDesignTab = this.AssociatedDesignTab,
                    OutputTabID = this.OutputTabID,
                    Scale = this.Scale,
                    Header = this.Header,
                    PaperSize = this.PaperSize,
                    StructureImage = this.StructureImage,
                    SelectionBorder = this.SelectionBorder,
                    ScaleImage = this.ScaleImage,
                };

            // A null or empty replacement panel is ignored, and the copy keeps its own fresh empty
            // panel rather than the original's.
            if (newTopViewCanvas != null && newTopViewCanvas.Children.Count > 0)
                myInformation.TopViewCanvas = newTopViewCanvas;

            if (newTopViewFootingCanvas != null && newTopViewFootingCanvas.Children.Count > 0)
                myInformation.TopViewFootingCanvas = newTopViewFootingCanvas;

            // The list is new, but the UIElements in it are the same instances, so moving a label
            // through one object moves it for both.
            if (this.TextBoxList != null)
            {
                myInformation.TextBoxList =
                    new List<UIElement>(this.TextBoxList);
            }

            // A new dictionary holding the same Image objects, so disposing an image through one
            // object affects the other. A null source leaves the copy with its empty default
            // dictionary.
            if (this.ElevationImages != null)
            {
                myInformation.ElevationImages = new Dictionary<string, System.Drawing.Image>();
                foreach (var image in this.ElevationImages)
                {
                    myInformation.ElevationImages.Add(image.Key, image.Value);
                }
            }

            // Copying the counter along with the legend keeps numbering continuous. If the source
            // has handed out 1 and 2, the copy's next new text gets 3; without this, the copy
            // would restart at 1 and Add would throw on the existing key.
            myInformation._bubbleKey = this._bubbleKey;
            if (this._bubbleLegend != null)
            {
                myInformation._bubbleLegend = new Dictionary<int, string>(this._bubbleLegend);
            }

            return myInformation;

        }
    }
}
