/*
 * Holds the text, font settings and images for one printed 3D view sheet, as a plain bag of
 * get/set properties with no logic apart from Date. Callers fill an instance in and whatever lays
 * out the sheet reads it back. Nothing here checks, copies or converts the values. Images come in
 * three forms: WPF RenderTargetBitmap renders, System.Drawing images, and stream-plus-file-name
 * pairs for the front, back, left, right and top views.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;
using Drawing = System.Drawing;

namespace PlayDesigner.Data_Structures
{
    public class PrintedView3DInformation
    {
        /// <summary>
        /// Text fields start as empty strings rather than null, so a fresh instance hands readers
        /// empty text unless a caller assigns null.
        /// </summary>
        private string _projectNumber = string.Empty;
        private string _projectName = string.Empty;
        private string _repName = string.Empty;
        private string _date = string.Empty;
        private string _drawnBy = string.Empty;
        private string _structureNumber = string.Empty;
        private string _address = string.Empty;
        private string _title = string.Empty;
        private string _header = string.Empty;
        private string _systemType = string.Empty;
        private string _productType = string.Empty;
        private string _ageRange = string.Empty;
        private string _designTab = string.Empty;

        /// <summary>
        /// FontBackColor is kept as a string and is not parsed or checked here.
        /// </summary>
        private string _fontBackColor = string.Empty;
        /// <summary>
        /// Both font numbers start at 0 and are never checked here, so a caller that leaves them
        /// unset passes 0 on to whatever lays out the text.
        /// </summary>
        private int _fontHeight = 0;
        private int _fontSize = 0;

        /// <summary>
        /// Rendered WPF bitmaps stay null until a caller assigns them, so readers must allow for a
        /// missing part or top-view image.
        /// </summary>
        private RenderTargetBitmap _partImage = null;
        private RenderTargetBitmap _TopViewImage = null;

        /// <summary>
        /// GDI+ images are held by reference only; this class never disposes them, so their
        /// lifetime stays with the code that created them.
        /// </summary>
        private Drawing.Image _DrawingImage = null;
        private Drawing.Image _FrontDrawingImage = null;
        private Drawing.Image _BackDrawingImage = null;
        
        /// <summary>
        /// Each view keeps a stream and a file name side by side, but nothing ties the two
        /// together: setting one leaves the other unchanged. Nothing here opens, rewinds or closes
        /// these streams.
        /// </summary>
        private Stream _ImageStream = null;
        private string _ImageFilename = String.Empty;

        private Stream _FrontImageStream = null;
        private string _FrontImageFilename = String.Empty;

        private Stream _BackImageStream = null;
        private string _BackImageFilename = String.Empty;

        private Stream _LeftImageStream = null;
        private string _LeftImageFilename = String.Empty;

        private Stream _RightImageStream = null;
        private string _RightImageFilename = String.Empty;

        private Stream _TopViewImageStream = null;
        private string _TopViewImageFilename = String.Empty;


        public string ProjectNumber
        {
            get { return _projectNumber; }
            set { _projectNumber = value; }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set { _projectName = value; }
        }

        public string RepName
        {
            get { return _repName; }
            set { _repName = value; }
        }

        /// <summary>
        /// Read-only and computed on each read as "DATE: " plus today's date in the current
        /// culture's short date pattern. The same sheet read on two different days therefore shows
        /// two different dates, and the format follows the machine's regional settings.
        /// </summary>
        public string Date
        {
            get 
            {
                return String.Format("DATE: {0}", DateTime.Now.ToString("d"));
            }
        }

        public string DrawnBy
        {
            get { return _drawnBy; }
            set { _drawnBy = value; }
        }

        public string StructureNumber
        {
            get { return _structureNumber; }
            set { _structureNumber = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public string SystemType
        {
            get { return _systemType; }
            set { _systemType = value; }
        }

        public string ProductType
        {
            get { return _productType; }
            set { _productType = value; }
        }

        public string AgeRange
        {
            get { return _ageRange; }
            set { _ageRange = value; }
        }

        public string DesignTab
        {
            get { return _designTab; }
            set { _designTab = value; }
        }

        public string FontBackColor
        {
            get { return _fontBackColor; }
            set { _fontBackColor = value; }
        }

        public int FontHeight
        {
            get { return _fontHeight; }
            set { _fontHeight = value; }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }


        /// <summary>
        /// Null means no rendered part image has been supplied yet.
        /// </summary>
        public RenderTargetBitmap PartImage 
        {
            get { return _partImage; }
            set { _partImage = value; }
        }

        public RenderTargetBitmap TopViewImage
        {
            get { return _TopViewImage; }
            set { _TopViewImage = value; }
        }

        public Drawing.Image DrawingImage
        {
            get { return _DrawingImage; }
            set { _DrawingImage = value; }
        }

        public Drawing.Image FrontDrawingImage
        {
            get { return _FrontDrawingImage; }
            set { _FrontDrawingImage = value; }
        }

        public Drawing.Image BackDrawingImage
        {
            get { return _BackDrawingImage; }
            set { _BackDrawingImage = value; }
        }

        /// <summary>
        /// The getter returns the same Stream object that was stored. Reading it moves its
        /// position, so a second reader may have to rewind it before use.
        /// </summary>
        public Stream ImageStream
        {
            get { return _ImageStream; }
            set { _ImageStream = value; }
        }

        public string ImageFilename
        {
            get { return _ImageFilename; }
            set { _ImageFilename = value; }
        }

        public Stream FrontImageStream
        {
            get { return _FrontImageStream; }
            set { _FrontImageStream = value; }
        }

        public string FrontImageFilename
        {
            get { return _FrontImageFilename; }
            set { _FrontImageFilename = value; }
        }

        public Stream BackImageStream
        {
            get { return _BackImageStream; }
            set { _BackImageStream = value; }
        }

        public string BackImageFilename
        {
            get { return _BackImageFilename; }
            set { _BackImageFilename = value; }
        }

        public Stream LeftImageStream
        {
            get { return _LeftImageStream; }
            set { _LeftImageStream = value; }
        }

        public string LeftImageFilename
        {
            get { return _LeftImageFilename; }
            set { _LeftImageFilename = value; }
        }

        public Stream RightImageStream
        {
            get { return _RightImageStream; }
            set { _RightImageStream = value; }
        }

        public string RightImageFilename
        {
            get { return _RightImageFilename; }
            set { _RightImageFilename = value; }
        }

        public Stream TopViewImageStream
        {
            get { return _TopViewImageStream; }
            set { _TopViewImageStream = value; }
        }

        public string TopViewImageFilename
        {
            get { return _TopViewImageFilename; }
            set { _TopViewImageFilename = value; }
        }
    }
}
