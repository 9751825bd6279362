/*
 * Builds a WPF overlay that annotates a shape with a vertical and a horizontal dimension, each
 * drawn as two extension lines, a dimension line, two V-shaped arrowheads and a white text label.
 * Callers set the measured endpoints, PathBounds, DistFromTopPoint and MetricUnits on the shared
 * Instance, then read DimensionCanvas. That read runs CheckDimensions, then GeneratePoints, which
 * derives the offset line and text points into private fields. Only after that does it build Path
 * shapes from the geometry properties and Label controls from the text properties. The string and
 * position properties read those same derived fields, so they reflect the most recent
 * GeneratePoints call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using StringHelper;
using System.Security.Cryptography;
using System.Printing;
using PlayDesigner.Utilities;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Holds one shared set of inputs and derived points; values set through Instance stay in force
    /// for every later caller until they are overwritten.
    /// </summary>
    public class DimensionInformation
    {
        /// <summary>
        /// Private, so the static _Instance created at type initialization is the only object of
        /// this class.
        /// </summary>
        private DimensionInformation()
        {
            //CLOSED Class
        }

        public static DimensionInformation Instance
        {
            get
            {
                return _Instance;
            }
        }

        #region variables
        private double _appliedScale = 1.0;
        /// <summary>
        /// Only Left and Top are read: the vertical dimension is pushed out to the left of Left and
        /// the horizontal one up from Top.
        /// </summary>
        private System.Windows.Rect _pathBounds = new Rect();
        /// <summary>
        /// Input endpoints of the vertical measurement; their Y difference is both the labelled
        /// height and the canvas height, and a point within 0.01 of the origin counts as unset.
        /// </summary>
        private System.Windows.Point _vertDimTopPoint = new Point(0,0);
        private System.Windows.Point _vertDimBottomPoint = new Point(0,0);
        /// <summary>
        /// Fields from here to _vdDimTextPoint are outputs of GeneratePoints and stay at the origin
        /// until it has run.
        /// </summary>
        private System.Windows.Point _vdDimTopPoint = new Point(0, 0);
        private System.Windows.Point _vdDimBottomPoint = new Point(0, 0);
        private System.Windows.Point _vdDimTopLineEndPoint = new Point(0, 0);
        private System.Windows.Point _vdDimBottomLineEndPoint = new Point(0, 0);
        private System.Windows.Point _vdDimTextPoint = new Point(0, 0);
        /// <summary>
        /// Only compared with zero, in CheckDimensions; a zero value stops the canvas from being
        /// built.
        /// </summary>
        private int _distFromTopPoint = 0;
        private string _vDimTextContent = string.Empty;
        /// <summary>
        /// Input endpoints of the horizontal measurement; their X difference is the labelled width
        /// and the canvas width.
        /// </summary>
        private System.Windows.Point _horizDimLeftPoint = new Point(0,0);
        private System.Windows.Point _horizDimRightPoint = new Point(0,0);
        /// <summary>
        /// Outputs of GeneratePoints for the horizontal dimension, mirroring the vertical ones
        /// above.
        /// </summary>
        private System.Windows.Point _hdDimLeftPoint = new Point(0, 0);
        private System.Windows.Point _hdDimRightPoint = new Point(0, 0);
        private System.Windows.Point _hdDimLeftLineEndPoint = new Point(0, 0);
        private System.Windows.Point _hdDimRightLineEndPoint = new Point(0, 0);
        private System.Windows.Point _hdDimTextPoint = new Point(0, 0);
        private string _hDimTextContent = string.Empty;
        /// <summary>
        /// Chooses between the architectural and the metric text converter for both labels.
        /// </summary>
        private bool _metricUnits = false;
        private System.Windows.Controls.Canvas _dimensionCanvas = null;
        /// <summary>
        /// Used both for the labels and for measuring their text, so the centring arithmetic
        /// matches what is drawn.
        /// </summary>
        private double _FontSize = 10.0;
        /// <summary>
        /// Distance by which the dimension line sits inside the far end of each extension line, so
        /// the extension lines overshoot it by this much; the HDimText top positions also test for
        /// exactly 10.
        /// </summary>
        private double dimBackOff = 10;
        /// <summary>
        /// When true, the three long lines of each dimension get red, green and blue strokes, every
        /// line gets a coordinate tooltip, and the labels turn translucent light blue.
        /// </summary>
        private bool _Debug = false;
        private bool _FOTFeet = true;
        /// <summary>
        /// Arrowhead shape: each barb ends SNum units to the side of the tip and LNum units back
        /// along the line. With 2 and 9, a barb is about 9.2 long.
        /// </summary>
        public int SNum = 2;
        public int LNum = 9;     
        #endregion

    #region properties
        public double AppliedScale
        {
            get { return _appliedScale; }
            set { _appliedScale = value; }
        }       
        public System.Windows.Rect PathBounds 
        {
            get { return _pathBounds; }
            set { _pathBounds = value; }
        }

        /// <summary>
        /// Each read builds a fresh Canvas with arrow thickness 1.5, line thickness 1.0 and
        /// DimGray, and stores it in place of the previous one. Two reads therefore give two
        /// distinct canvases. Returns null when CheckDimensions rejects the inputs.
        /// </summary>
        public System.Windows.Controls.Canvas DimensionCanvas
        {
            get 
            {   
                if (GenerateCanvas(1.5, 1.0, System.Windows.Media.Brushes.DimGray))
                    return _dimensionCanvas; 
                else
                    return null; 
            }
        }

        public System.Windows.Point VertDimBottomPoint
        {
            get { return _vertDimBottomPoint; }
            set { _vertDimBottomPoint = value; }
        }
        public System.Windows.Point VertDimTopPoint
        {
            get { return _vertDimTopPoint; }
            set { _vertDimTopPoint = value; }
        }
        public int DistFromTopPoint
        {
            get { return _distFromTopPoint; }
            set { _distFromTopPoint = value; }
        }
        /// <summary>
        /// Path-markup form ("move to", then "line to") of the top extension line, from the
        /// measured top point out to its far end; the Geometry twin below gives the same segment as
        /// an object.
        /// </summary>
        public string VDimTopHorizLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _vertDimTopPoint.X, _vertDimTopPoint.Y, 
                _vdDimTopLineEndPoint.X, _vdDimTopLineEndPoint.Y); }
        }
        public System.Windows.Media.LineGeometry VDimTopHorizLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_vertDimTopPoint, _vdDimTopLineEndPoint); }
        }
        public string VDimBottomHorizLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _vertDimBottomPoint.X, _vertDimBottomPoint.Y, 
                _vdDimBottomLineEndPoint.X, _vdDimBottomLineEndPoint.Y); }
        }
        public System.Windows.Media.LineGeometry VDimBottomHorizLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_vertDimBottomPoint, _vdDimBottomLineEndPoint); }
        }
        /// <summary>
        /// Dimension line, drawn from the bottom arrow tip up to the top arrow tip.
        /// </summary>
        public string VDimVerticalLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _vdDimBottomPoint.X, _vdDimBottomPoint.Y, 
                _vdDimTopPoint.X, _vdDimTopPoint.Y); }
        }
        public System.Windows.Media.LineGeometry VDimVerticalLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_vdDimBottomPoint, _vdDimTopPoint); }
        }

        public System.Windows.Point HorizDimLeftPoint
        {
            get { return _horizDimLeftPoint; }
            set { _horizDimLeftPoint = value; }
        }
        public System.Windows.Point HorizDimRightPoint 
        {
            get { return _horizDimRightPoint; }
            set { _horizDimRightPoint = value; }
        }

        /// <summary>
        /// Left extension line, running upward from the measured left point to its end above
        /// PathBounds.Top.
        /// </summary>
        public string HDimLeftVertLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _horizDimLeftPoint.X, _horizDimLeftPoint.Y, 
                _hdDimLeftLineEndPoint.X, _hdDimLeftLineEndPoint.Y); }
        }
        public System.Windows.Media.LineGeometry HDimLeftVertLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_horizDimLeftPoint, _hdDimLeftLineEndPoint); }
        }

        public string HDimRightVertLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _horizDimRightPoint.X, _horizDimRightPoint.Y,
                _hdDimRightLineEndPoint.X, _hdDimRightLineEndPoint.Y); }
        }
        public System.Windows.Media.LineGeometry HDimRightVertLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_horizDimRightPoint, _hdDimRightLineEndPoint); }
        }
        public string HDimHorizontalLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _hdDimLeftPoint.X, _hdDimLeftPoint.Y, 
                _hdDimRightPoint.X, _hdDimRightPoint.Y); }
        }
        public System.Windows.Media.LineGeometry HDimHorizontalLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_hdDimLeftPoint, _hdDimRightPoint); }
        }

        /// <summary>
        /// The top arrow's barbs go down from the tip (Y + LNum), so it points up toward the top
        /// extension line; the bottom arrow's barbs use Y - LNum instead.
        /// </summary>
        public string VDimTopArrowLeftLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _vdDimTopPoint.X, _vdDimTopPoint.Y,
                _vdDimTopPoint.X - SNum, _vdDimTopPoint.Y + LNum); }
        }
        public System.Windows.Media.LineGeometry VDimTopArrowLeftLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_vdDimTopPoint, new Point(_vdDimTopPoint.X - SNum, _vdDimTopPoint.Y + LNum)); }
        }
        public string VDimTopArrowRightLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _vdDimTopPoint.X, _vdDimTopPoint.Y,
                _vdDimTopPoint.X + SNum, _vdDimTopPoint.Y + LNum); }
        }
        public System.Windows.Media.LineGeometry VDimTopArrowRightLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_vdDimTopPoint, new Point(_vdDimTopPoint.X + SNum, _vdDimTopPoint.Y + LNum)); }
        }
        public string VDimBottomArrowLeftLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _vdDimBottomPoint.X, _vdDimBottomPoint.Y,
                _vdDimBottomPoint.X - SNum, _vdDimBottomPoint.Y - LNum); }
        }
        public System.Windows.Media.LineGeometry VDimBottomArrowLeftLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_vdDimBottomPoint, new Point(_vdDimBottomPoint.X - SNum, _vdDimBottomPoint.Y - LNum)); }
        }
        public string VDimBottomArrowRightLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _vdDimBottomPoint.X, _vdDimBottomPoint.Y,
                _vdDimBottomPoint.X + SNum, _vdDimBottomPoint.Y - LNum); }
        }
        public System.Windows.Media.LineGeometry VDimBottomArrowRightLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_vdDimBottomPoint, new Point(_vdDimBottomPoint.X + SNum, _vdDimBottomPoint.Y - LNum)); }
        }

        /// <summary>
        /// Horizontal arrows swap axes: barbs run LNum along X (rightward for the left tip,
        /// leftward for the right tip) and SNum across in Y.
        /// </summary>
        public string HDimLeftArrowTopLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _hdDimLeftPoint.X, _hdDimLeftPoint.Y,
                _hdDimLeftPoint.X + LNum, _hdDimLeftPoint.Y - SNum); }
        }
        public System.Windows.Media.LineGeometry HDimLeftArrowTopLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_hdDimLeftPoint, new Point(_hdDimLeftPoint.X + LNum, _hdDimLeftPoint.Y - SNum)); }
        }
        public string HDimLeftArrowBottomLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _hdDimLeftPoint.X, _hdDimLeftPoint.Y,
                _hdDimLeftPoint.X + LNum, _hdDimLeftPoint.Y + SNum); }
        }
        public System.Windows.Media.LineGeometry HDimLeftArrowBottomLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_hdDimLeftPoint, new Point(_hdDimLeftPoint.X + LNum, _hdDimLeftPoint.Y + SNum)); }
        }
        public string HDimRightArrowTopLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _hdDimRightPoint.X, _hdDimRightPoint.Y,
                _hdDimRightPoint.X - LNum, _hdDimRightPoint.Y - SNum); }
        }
        public System.Windows.Media.LineGeometry HDimRightArrowTopLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_hdDimRightPoint, new Point(_hdDimRightPoint.X - LNum, _hdDimRightPoint.Y - SNum)); }
        }
        public string HDimRightArrowBottomLine
        {
            get { return string.Format("M {0},{1} L {2},{3}", _hdDimRightPoint.X, _hdDimRightPoint.Y,
                _hdDimRightPoint.X - LNum, _hdDimRightPoint.Y + SNum); }
        }
        public System.Windows.Media.LineGeometry HDimRightArrowBottomLineGeometry
        {
            get { return new System.Windows.Media.LineGeometry(_hdDimRightPoint, new Point(_hdDimRightPoint.X - LNum, _hdDimRightPoint.Y + SNum)); }
        }

        /// <summary>
        /// Rounds the measured text width up to whole pixels; the text properties halve it to
        /// centre a label on its anchor point.
        /// </summary>
        private double GetWordWidth(string word, string fontFamily, double FontSize)
        {
            return Math.Ceiling((double)PlayDesigner.Utilities.Utilities.GetStringlengthInPixels(word, fontFamily, FontSize).Width);
        }

        /// <summary>
        /// Centres the vertical label on _vdDimTextPoint.X: with the point at X 60 and text 40
        /// wide, the left edge is 40. The text and its width are recomputed on every read.
        /// </summary>
        public string VDimTextLeftPosition
        {
            get 
            {
                 double DimTextLeftPos= GetWordWidth(VerticalDimTextValue(), PlayDesignerUserExt.DefaultOutputFont, _FontSize);

                return string.Format("{0}", _vdDimTextPoint.X - (DimTextLeftPos / 2));
            }
        }

        public double VDimTextLeftPositionValue
        {
            get 
            {
                double DimTextLeftPos = GetWordWidth(VerticalDimTextValue(), PlayDesignerUserExt.DefaultOutputFont, _FontSize);

                double DimTextLeftPosVal = _vdDimTextPoint.X - (DimTextLeftPos / 2);


                return DimTextLeftPosVal;
            }
        }
        /// <summary>
        /// Midpoint of the measured height minus 8: with top 100 and bottom 300 this gives 100 +
        /// 100 - 8 = 192.
        /// </summary>
        public string VDimTextTopPosition
        {
            get
            {
                return (Math.Abs(_vertDimTopPoint.Y - _vertDimBottomPoint.Y) / 2 + _vertDimTopPoint.Y - 8).ToString();
            }
        }
        /// <summary>
        /// Same midpoint, but lifted by 10 instead of 8, so the same inputs give 190;
        /// GenerateCanvas places the label with this value.
        /// </summary>
        public double VDimTextTopPositionValue
        {
            get
            {
                double UnitCenteredVert = Math.Abs(_vertDimTopPoint.Y - _vertDimBottomPoint.Y) / 2;
                double VTextTopPosValue = UnitCenteredVert + _vertDimTopPoint.Y - 10;

                return VTextTopPosValue;
            }
        }
        public string VertDimTextContent
        {
            get { return _vDimTextContent; }
            set { _vDimTextContent = value; }
        }

        /// <summary>
        /// Centres the horizontal label on the X halfway between the two extension line ends, as
        /// VDimTextLeftPosition does for the vertical one.
        /// </summary>
        public string HDimTextLeftPosition
        {
            get 
            {
                double DimTextLeftPos = GetWordWidth(HorizontalDimTextValue(),PlayDesignerUserExt.DefaultOutputFont, _FontSize);

                return string.Format("{0}", _hdDimTextPoint.X - (DimTextLeftPos / 2));
            }
        }

        public double HDimTextLeftPositionValue
        {
            get 
            {
                double DimTextLeftPos = GetWordWidth(HorizontalDimTextValue(), PlayDesignerUserExt.DefaultOutputFont, _FontSize);

                double DimTextLeftPosVal = (_hdDimTextPoint.X - (DimTextLeftPos / 2));

                return DimTextLeftPosVal;
            }
        }
        /// <summary>
        /// Raises the text by 5 only while dimBackOff equals 10; with any other backoff the text
        /// stays at the Y of the extension line ends.
        /// </summary>
        public string HDimTextTopPosition
        {
            get
            {
                int Backoff = 0;
                if (dimBackOff == 10)
                {
                    Backoff = 5;
                }
                return (_hdDimTextPoint.Y - Backoff).ToString();
            }
        }
        public double HDimTextTopPositionValue
        {
            get
            {
                int hold = 0;
                if (dimBackOff == 10)
                {
                    hold = 5;
                }
               return (_hdDimTextPoint.Y - hold);
            }
        }
        public string HorizDimTextContent
        {
            get { return _hDimTextContent; }
            set { _hDimTextContent = value; }
        }
        #endregion
        public bool MetricUnits
        {
            get { return _metricUnits; }
            set { _metricUnits = value; }
        }
        
        public bool FOTFeet
        {
            get { return _FOTFeet; }
            set { _FOTFeet = value; }
        }

        /// <summary>
        /// Derives every drawn point from the four measured points. Extension lines end 40 out from
        /// PathBounds, and dimension lines sit 40 - dimBackOff out. Example: bounds Left 100 and
        /// top point X 150 give sum1 90 and sum2 80, so the extension line ends at X 60 and the
        /// dimension line sits at X 70. Must run before any geometry, arrow or text property is
        /// read; it always returns true.
        /// </summary>
        private bool GeneratePoints()
        {
            double dimlineOffset = 40.0;

            ScaleTransform TG = new ScaleTransform((1 / _appliedScale), (1 / _appliedScale));

            // Math.Abs measures the gap from the bounds edge whichever side the point is on, so
            // only a point at or right of Left ends up exactly 40 left of Left.
            double sum1 = System.Math.Abs( this._vertDimTopPoint.X - _pathBounds.Left) + dimlineOffset;
            double sum2 = System.Math.Abs(this._vertDimTopPoint.X - _pathBounds.Left) + dimlineOffset - dimBackOff;


            double sum3 = System.Math.Abs(this._vertDimBottomPoint.X - _pathBounds.Left) + dimlineOffset;
            double sum4 = System.Math.Abs(this._vertDimBottomPoint.X - _pathBounds.Left) + dimlineOffset - dimBackOff;

            // The horizontal sums do the same upward from PathBounds.Top, using each measured
            // point's Y.
            double sum5 = System.Math.Abs(this._horizDimRightPoint.Y - _pathBounds.Top) + dimlineOffset;
            double sum6 = System.Math.Abs(this._horizDimRightPoint.Y - _pathBounds.Top) + dimlineOffset - dimBackOff;

            double sum7 = System.Math.Abs(this._horizDimLeftPoint.Y - _pathBounds.Top) + dimlineOffset;
            double sum8 = System.Math.Abs(this._horizDimLeftPoint.Y - _pathBounds.Top) + dimlineOffset - dimBackOff;


            // Dimension line endpoints keep the measured Y and only move left; the extension lines
            // run from the measured points to the further-out end points set below.
            _vdDimTopPoint = new Point(this._vertDimTopPoint.X - sum2, this._vertDimTopPoint.Y);                     //points for vertical dimension line
            _vdDimBottomPoint = new Point(this._vertDimBottomPoint.X - sum4, this._vertDimBottomPoint.Y);            //points for vertical dimension line 
            _vdDimTopLineEndPoint = new Point(this._vertDimTopPoint.X - sum1, this._vertDimTopPoint.Y);              //points for vertical top arrows
            _vdDimBottomLineEndPoint = new Point(this._vertDimBottomPoint.X - sum3, this._vertDimBottomPoint.Y);     //points for vertical bottom arrows
            // Text anchor sits at the X of the top extension end and halfway between the two ends
            // in Y; ends at Y 100 and 300 give Y 200.
            _vdDimTextPoint = new Point(_vdDimTopLineEndPoint.X, _vdDimTopLineEndPoint.Y + (Math.Abs(_vdDimTopLineEndPoint.Y - _vdDimBottomLineEndPoint.Y) / 2));

            _hdDimLeftPoint = new Point(this._horizDimLeftPoint.X, this._horizDimLeftPoint.Y - sum8);  //points for horiz dimension line
            _hdDimRightPoint = new Point(this._horizDimRightPoint.X, this._horizDimRightPoint.Y - sum6);
            _hdDimLeftLineEndPoint = new Point(this._horizDimLeftPoint.X, this._horizDimLeftPoint.Y - sum7);         //points for horiz left arrows
            _hdDimRightLineEndPoint = new Point(this._horizDimRightPoint.X, this._horizDimRightPoint.Y - sum5);      //points for horiz right arrows
            // Text anchor sits halfway between the two extension ends in X, at the left end's Y.
            _hdDimTextPoint = new Point(_hdDimLeftLineEndPoint.X + (Math.Abs(_hdDimLeftLineEndPoint.X - _hdDimRightLineEndPoint.X) / 2), _hdDimLeftLineEndPoint.Y);

            return true;
        }

        /// <summary>
        /// Wraps one segment in a stroked Path and appends it. The list passed in is the one
        /// returned, so the reassignments in GenerateCanvas keep a single list. Debug tooltips show
        /// endpoints rounded to whole units.
        /// </summary>
        private List<Path> AddPath(List<Path> dimLines, Brush color, double lineWeight, LineGeometry lGeometry)
        {
            Path newLine = new Path();
            newLine.Stroke = color;
            newLine.StrokeThickness = lineWeight;
            newLine.Data = lGeometry;
            if (_Debug)
            {
                double startX = Math.Round(lGeometry.StartPoint.X, 0);
                double startY = Math.Round(lGeometry.StartPoint.Y, 0);
                double endX = Math.Round(lGeometry.EndPoint.X, 0);
                double endY = Math.Round(lGeometry.EndPoint.Y, 0);

                newLine.ToolTip = "X1, Y1 = (" + startX.ToString() + ", " + startY.ToString() + ")" + Environment.NewLine
                    + "X2, Y2 = (" + endX.ToString() + ", " + endY.ToString() + ")";
            }

            dimLines.Add(newLine);
            return dimLines;
        }

        /// <summary>
        /// Returns false without touching the stored canvas when CheckDimensions fails. Otherwise
        /// it replaces _dimensionCanvas with a new one holding 14 line paths and two labels, and
        /// returns true.
        /// </summary>
        private bool GenerateCanvas(double ArrowThickness, double LineThickness, SolidColorBrush DimColor)
        {
            int toolTipVal = 0;

            if (CheckDimensions())
            {
                _dimensionCanvas = new Canvas();
                _dimensionCanvas.Name = "DimInfoCanvas";

                // Size comes only from the measured spans; child coordinates are not shifted to
                // fit inside it, and a Canvas does not clip its children by default.
                _dimensionCanvas.Height = (_vertDimBottomPoint.Y - _vertDimTopPoint.Y) + toolTipVal;
                _dimensionCanvas.Width = (_horizDimRightPoint.X - _horizDimLeftPoint.X) + toolTipVal;

                // Must come before the geometry properties below are read, since they use the
                // points it writes.
                GeneratePoints();
                List<System.Windows.Shapes.Path> dimLines = new List<System.Windows.Shapes.Path>();

                // In debug mode the three long lines of each dimension get red, green and blue so
                // they can be told apart; arrowheads always use DimColor at ArrowThickness.
                if(_Debug)
                    dimLines = AddPath(dimLines, Brushes.Red, LineThickness, VDimTopHorizLineGeometry);
                else
                    dimLines = AddPath(dimLines, DimColor, LineThickness, VDimTopHorizLineGeometry);

                dimLines = AddPath(dimLines, DimColor, ArrowThickness, VDimTopArrowLeftLineGeometry);
                dimLines = AddPath(dimLines, DimColor, ArrowThickness, VDimTopArrowRightLineGeometry);

                if(_Debug)
                    dimLines = AddPath(dimLines, Brushes.Green, LineThickness, VDimVerticalLineGeometry);
                else
                    dimLines = AddPath(dimLines, DimColor, LineThickness, VDimVerticalLineGeometry);

                dimLines = AddPath(dimLines, DimColor, ArrowThickness, VDimBottomArrowLeftLineGeometry);
                dimLines = AddPath(dimLines, DimColor, ArrowThickness, VDimBottomArrowRightLineGeometry);

                if(_Debug)
                    dimLines = AddPath(dimLines, Brushes.Blue, LineThickness, VDimBottomHorizLineGeometry);
                else
                    dimLines = AddPath(dimLines, DimColor, LineThickness, VDimBottomHorizLineGeometry);



                if(_Debug)
                    dimLines = AddPath(dimLines, Brushes.Red, LineThickness, HDimLeftVertLineGeometry);
                else
                    dimLines = AddPath(dimLines, DimColor, LineThickness, HDimLeftVertLineGeometry);

                dimLines = AddPath(dimLines, DimColor, ArrowThickness, HDimLeftArrowBottomLineGeometry);
                dimLines = AddPath(dimLines, DimColor, ArrowThickness, HDimLeftArrowTopLineGeometry);

                if(_Debug)
                    dimLines = AddPath(dimLines, Brushes.Green, LineThickness, HDimHorizontalLineGeometry);
                else
                    dimLines = AddPath(dimLines, DimColor, LineThickness, HDimHorizontalLineGeometry);

                dimLines = AddPath(dimLines, DimColor, ArrowThickness, HDimRightArrowBottomLineGeometry);
                dimLines = AddPath(dimLines, DimColor, ArrowThickness, HDimRightArrowTopLineGeometry);

                if(_Debug)
                    dimLines = AddPath(dimLines, Brushes.Blue, LineThickness, HDimRightVertLineGeometry);
                else
                    dimLines = AddPath(dimLines, DimColor, LineThickness, HDimRightVertLineGeometry);

                // Children are drawn in the order added, so labels added afterwards sit on top of
                // the lines with their background.
                foreach (System.Windows.Shapes.Path line in dimLines)
                {
                    _dimensionCanvas.Children.Add(line);
                }

                ScaleTransform TG = new ScaleTransform((1 / _appliedScale), (1 / _appliedScale));

                Label vertLabel = new Label();
                vertLabel.Content = VerticalDimTextValue();
                vertLabel.FontSize = _FontSize;
                vertLabel.FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                // Tags mark the two labels so they can be picked out among the canvas children.
                vertLabel.Tag = "DIM_VERTICAL";
                if (_Debug)
                {
                    vertLabel.ToolTip = VerticalDimTextValue() + " - (Left: " + VDimTextLeftPositionValue.ToString() + ", Top: " + VDimTextTopPositionValue.ToString() + ")";
                    vertLabel.Opacity = 0.5;
                    vertLabel.Background = System.Windows.Media.Brushes.LightSkyBlue;
                }
                else
                {
                    vertLabel.Opacity = 1.0;
                    vertLabel.Background= System.Windows.Media.Brushes.White;
                }

                double toolTipValBackoff = 0;
                if (_appliedScale > 1)
                    toolTipValBackoff = _appliedScale * 10;

                // The vertical label is shifted 25 to the right of the position centred on the
                // extension line ends' X.
                vertLabel.SetValue(Canvas.LeftProperty, VDimTextLeftPositionValue + 25);
                vertLabel.SetValue(Canvas.TopProperty, VDimTextTopPositionValue);
                _dimensionCanvas.Children.Add(vertLabel);

                Label horizLabel = new Label();
                horizLabel.Content = HorizontalDimTextValue();
                horizLabel.FontSize = _FontSize;
                horizLabel.FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                horizLabel.Tag = "DIM_HORIZONTAL";
                if (_Debug)
                {
                    horizLabel.ToolTip = HorizontalDimTextValue() + " - (Left: " + HDimTextLeftPositionValue.ToString() + ", Top: " + HDimTextTopPositionValue.ToString() + ")";
                    horizLabel.Opacity = 0.5;
                    horizLabel.Background = System.Windows.Media.Brushes.LightSkyBlue;
                }
                else
                {
                    horizLabel.Opacity = 1.0;
                    horizLabel.Background = System.Windows.Media.Brushes.White;
                }
                toolTipValBackoff = 0;
                if (_appliedScale > 1)
                    toolTipValBackoff = _appliedScale * 5;

                // The horizontal label keeps its centred left edge and moves 2 down from
                // HDimTextTopPositionValue.
                horizLabel.SetValue(Canvas.LeftProperty, HDimTextLeftPositionValue);
                horizLabel.SetValue(Canvas.TopProperty, HDimTextTopPositionValue + 2);

                _dimensionCanvas.Children.Add(horizLabel);

                double thisValR = (double)vertLabel.GetValue(Canvas.RightProperty);
                double thisValL = (double)vertLabel.GetValue(Canvas.LeftProperty);
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Passes the measured height to the converters as inches; the sign follows bottom minus
        /// top, so a bottom point above the top gives a negative value.
        /// </summary>
        private string VerticalDimTextValue()
        {
            double height = (_vertDimBottomPoint.Y - _vertDimTopPoint.Y);
            if (!_metricUnits)
                return PlayDesigner.Utilities.Utilities.ConvertInchesToArchitectural(height, false);
            else
                return PlayDesigner.Utilities.Utilities.ConvertInchesToMetricUnits(height);
        }
        private string HorizontalDimTextValue()
        {
            double width = (_horizDimRightPoint.X - _horizDimLeftPoint.X);
            if (!_metricUnits)
                return PlayDesigner.Utilities.Utilities.ConvertInchesToArchitectural(width, false);
            else
                return PlayDesigner.Utilities.Utilities.ConvertInchesToMetricUnits(width);
        }

        /// <summary>
        /// Treats any endpoint within 0.01 of (0,0) as unset, so a point truly at the origin is
        /// rejected the same way. DistFromTopPoint must be non-zero, and PathBounds is not checked.
        /// </summary>
        private bool CheckDimensions()
        {
            Point emptyPoint = new Point(0,0);
            double tolerance = 0.01;

            if (PlayDesigner.Utilities.Utilities.ComparePointsWithTolerance(this._vertDimTopPoint, emptyPoint, tolerance) ||
                PlayDesigner.Utilities.Utilities.ComparePointsWithTolerance(this._vertDimBottomPoint, emptyPoint, tolerance) ||
                _distFromTopPoint == 0 ||
                PlayDesigner.Utilities.Utilities.ComparePointsWithTolerance(this._horizDimLeftPoint, emptyPoint, tolerance)||
                PlayDesigner.Utilities.Utilities.ComparePointsWithTolerance(this._horizDimRightPoint, emptyPoint, tolerance))
            {
                return false;
            }
            else
                return true;
        }
        private static readonly DimensionInformation _Instance = new DimensionInformation();
    }
}
