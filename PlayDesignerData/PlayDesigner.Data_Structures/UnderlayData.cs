/*
 * Holds the settings of one underlay image: its name, file details, opacity, scale, placement and
 * loaded image objects. Most members are pass-through properties. The name is stored and returned
 * without spaces, and the X and Y offsets are parsed on each read from a comma-separated transform
 * string, falling back to 5000 when that string cannot supply them.
 */
using System;
using System.Linq;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// One underlay entry; every member can be set independently.
    /// </summary>
    public class UnderlayData
    {
        #region Data Members

        string _UnderlayName = string.Empty;
        public string UnderlayName
        {
            // Spaces are removed on both set and get, so "Site Plan A" is stored and read as
            // "SitePlanA". Only the space character is removed, and assigning null throws from
            // Replace.
            get { return _UnderlayName.Replace(@" ", @""); }
            set { _UnderlayName = value.Replace(@" ", @""); }
        }

        int _UnderlaySortOrder = 0;
        public int UnderlaySortOrder
        {
            get { return _UnderlaySortOrder; }
            set { _UnderlaySortOrder = value; }
        }

        string _UnderlayFileSize = string.Empty;
        public string UnderlayFileSize
        {
            get { return _UnderlayFileSize; }
            set { _UnderlayFileSize = value; }
        }

        string _UnderlayFilename = string.Empty;
        public string UnderlayFilename
        {
            get { return _UnderlayFilename; }
            set { _UnderlayFilename = value; }
        }

        string _UnderlayImagePath = string.Empty;
        public string UnderlayImagePath
        {
            get { return _UnderlayImagePath; }
            set { _UnderlayImagePath = value; }
        }

        /// <summary>
        /// Starts fully opaque.
        /// </summary>
        double _UnderlayOpacity = 1.00;
        public double UnderlayOpacity
        {
            get { return _UnderlayOpacity; }
            set { _UnderlayOpacity = value; }
        }

        double _UnderlayScaleFactor = 0.00; //When rendering, setting this value will calculate the scaling factor needed to make the defined width match.
        public double UnderlayScaleFactor
        {
            get { return _UnderlayScaleFactor; }
            set { _UnderlayScaleFactor = value; }
        }

        /// <summary>
        /// Six comma-separated numbers. The offset getters below read the fifth and sixth, and this
        /// default puts both offsets at 5000.
        /// </summary>
        string _UnderlayTransformValue = "1,0,0,1,5000,5000";
        public string UnderlayTransformValue
        {
            get { return _UnderlayTransformValue; }
            set { _UnderlayTransformValue = value; }
        }

        public double UnderlayOffsetX
        {
            get
            {
                string[] transformParts = _UnderlayTransformValue.Split(new char[] { ',' });
                double rtnOffsetX = 5000;
                try
                {
                    if (_UnderlayTransformValue != string.Empty && (transformParts.Count() >= 5)) rtnOffsetX = Convert.ToDouble(transformParts[4]);
                }
                catch { }
                return rtnOffsetX;
            }
        }

        public double UnderlayOffsetY
        {
            get
            {
                // Same approach as UnderlayOffsetX, but it needs six parts and reads the sixth.
                // "1,0,0,1,120.5,80" gives 80, and "1,0,0,1,120.5" gives 5000.
                string[] transformParts = _UnderlayTransformValue.Split(new char[] { ',' });
                double rtnOffsetY = 5000;
                try
                {
                    if (_UnderlayTransformValue != string.Empty && ( transformParts.Count() >= 6)) rtnOffsetY = Convert.ToDouble(transformParts[5]);
                }
                catch { }
                return rtnOffsetY;
            }
        }


        /// <summary>
        /// These auto-properties start at their type defaults: (0, 0), 0, an empty Thickness and
        /// null references.
        /// </summary>
        public System.Windows.Point UnderlayAxis { get; set; }
        public double UnderlayRotation { get; set; }
        public double UnderlayWidth { get; set; }
        public double UnderlayHeight { get; set; }
        public System.Windows.Thickness UnderlayMargin { get; set; }

        /// <summary>
        /// Holds the image control, a string value and the bitmap for the underlay; all are null
        /// until assigned.
        /// </summary>
        public System.Windows.Controls.Image UnderlayImage { get; set; }
        public string UnderlayImageValue { get; set; }
        public System.Windows.Media.Imaging.BitmapImage UnderlayRasterImage { get; set; }

        #endregion //Data Members
    }
}
