/*
 * Builds a leader arrow as three WPF Path shapes: a straight line from BasePoint to ArrowPoint and
 * two short arms meeting at ArrowPoint. Callers set the points and sizes first, then read Arrow,
 * which builds the shapes on first read and caches them. The arm template is drawn pointing along
 * +Y from the tip and is then rotated about ArrowPoint so it points back along the line toward
 * BasePoint.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class LeaderInformation
    {
        private Point _basePoint = new Point(0, 0);
        private Point _arrowPoint = new Point(0, 0);
        /// <summary>
        /// Line and arm colours have no setters here, so both stay black.
        /// </summary>
        private Brush _LeaderColor = Brushes.Black;
        private double _LeaderThickness = 0.8;
        private Brush _ArrowColor = Brushes.Black;
        private double _ArrowThickness = 1.25;
        private double _ArrowXOffset = 2;
        private double _ArrowYOffset = 6;
        private Path _leaderLine;
        private Path _leftArrowLine;
        private Path _rightArrowLine;
        
        /// <summary>
        /// Stays null until both points are away from the origin and Arrow is read; once built,
        /// later changes to points, thicknesses or offsets do not rebuild it.
        /// </summary>
        private List<Path> _Arrow = null;

        public Point BasePoint
        {
            get
            {
                return _basePoint;
            }
            set
            {
                _basePoint = value;
            }

        }

        public Point ArrowPoint
        {
            get
            {
                return _arrowPoint;
            }
            set
            {
                _arrowPoint = value;
            }
        }

        /// <summary>
        /// Returns null while either point is still at (0,0), because the build is skipped and then
        /// retried on the next read.
        /// </summary>
        public List<Path> Arrow
        {
            get
            {
                if (_Arrow == null)
                    CalculateArrow();

                return _Arrow;
            }
        }

        public double LeaderThickness
        {
            get
            {
                return _LeaderThickness;
            }
            set
            {
                _LeaderThickness = value;
            }
        }

        public double ArrowThickness
        {
            get
            {
                return _ArrowThickness;
            }
            set
            {
                _ArrowThickness = value;
            }
        }

        public double ArrowXOffset
        {
            get
            {
                return _ArrowXOffset;
            }
            set
            {
                _ArrowXOffset = value;
            }
        }

        public double ArrowYOffset
        {
            get
            {
                return _ArrowYOffset;
            }
            set
            {
                _ArrowYOffset = value;
            }
        }

        private void CalculateArrow()
        {
            if (CheckPoints())
            {
                // v runs from the tip back to the base, and angle is the signed angle in degrees
                // from v to +Y. For example, base (10,20) and tip (10,10) give v = (0,10) and
                // angle 0, so the arms stay at (8,16) and (12,16) with the default offsets.
                Vector v = Point.Subtract(_basePoint, _arrowPoint);
                double angle = Vector.AngleBetween(v, new Vector(0, 1));

                _Arrow = new List<Path>();

                _leaderLine = new Path();
                _leaderLine.Stroke = _LeaderColor;
                _leaderLine.StrokeThickness = _LeaderThickness;
                _leaderLine.StrokeStartLineCap = PenLineCap.Round;
                _leaderLine.StrokeEndLineCap = PenLineCap.Round;
                _leaderLine.Data = LeaderLine;
                _Arrow.Add(_leaderLine);

                _leftArrowLine = new Path();
                _leftArrowLine.Stroke = _ArrowColor;
                _leftArrowLine.StrokeThickness = _ArrowThickness;
                _leftArrowLine.StrokeStartLineCap = PenLineCap.Round;
                _leftArrowLine.StrokeEndLineCap = PenLineCap.Round;
                _leftArrowLine.Data = LeftArrowLine;
                // Rotating the +Y arm template by the negated angle about the tip turns it onto v.
                // The right arm below uses the same transform, so the two arms stay symmetric
                // about the line.
                _leftArrowLine.RenderTransform = new RotateTransform(angle * -1, _arrowPoint.X, _arrowPoint.Y);
                _Arrow.Add(_leftArrowLine);

                _rightArrowLine = new Path();
                _rightArrowLine.Stroke = _ArrowColor;
                _rightArrowLine.StrokeThickness = _ArrowThickness;
                _rightArrowLine.StrokeStartLineCap = PenLineCap.Round;
                _rightArrowLine.StrokeEndLineCap = PenLineCap.Round;
                _rightArrowLine.Data = RightArrowLine;
                _rightArrowLine.RenderTransform = new RotateTransform(angle * -1, _arrowPoint.X, _arrowPoint.Y);
                _Arrow.Add(_rightArrowLine);
            }
        }

        /// <summary>
        /// A point exactly at the origin counts as unset, so no leader is built with an end at
        /// (0,0).
        /// </summary>
        private bool CheckPoints()
        {
            if (!Point.Equals(_basePoint, new Point(0, 0))
                && !Point.Equals(_arrowPoint, new Point(0, 0)))
            {
                return true;
            }

            return false;
        }

        private LineGeometry LeaderLine
        {
            get
            {
                Vector aux = Point.Subtract(_arrowPoint, _basePoint);
                double len = 1;

                // A factor of 1 leaves the vector unchanged, so the line ends exactly on
                // ArrowPoint.
                Vector aux2 = Vector.Multiply(len, aux);

                return new LineGeometry(new Point(_basePoint.X, _basePoint.Y), new Point(_basePoint.X, _basePoint.Y) + aux2);
            }
        }

        private LineGeometry LeftArrowLine
        {
            get
            {
                return new LineGeometry(new Point(_arrowPoint.X, _arrowPoint.Y), CalculateLeftArrowLine());
            }
        }

        private LineGeometry RightArrowLine
        {
            get
            {
                return new LineGeometry(new Point(_arrowPoint.X, _arrowPoint.Y), CalculateRightArrowLine());
            }
        }

        private Point CalculateLeftArrowLine()
        {
            // Before rotation the arm ends ArrowXOffset to the left and ArrowYOffset along +Y from
            // the tip. With the defaults 2 and 6, a tip at (10,10) gives (8,16).
            return new Point(_arrowPoint.X - _ArrowXOffset, _arrowPoint.Y + _ArrowYOffset);
        }

        private Point CalculateRightArrowLine()
        {
            // Mirror of the left arm: with the defaults, a tip at (10,10) gives (12,16).
            return new Point(_arrowPoint.X + _ArrowXOffset, _arrowPoint.Y + _ArrowYOffset);
        }

    }
}
