using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using System.Windows;

namespace PlayDesigner.Utilities
{
	/// <summary>
	/// Represents text of a component in a play (e.g. text labeling defenders in a play)
	/// </summary>
	public class QuavivanTextBox : TextBox
    {
        /// <summary>
        /// Is this text displayed in a bubble or in the form affiliated with its layer?
        /// </summary>
        private bool _displayBubble = false;

        /// <summary>
        /// The Ellipse displayed under this TextBox that forms the base of the bubble, may not be displayed at all times
        /// </summary>
        private Ellipse _bubble = null;

        /// <summary>
        /// The diameter of the '_bubble'
        /// </summary>
        private double _bubbleDiameter = 14;

        /// <summary>
        /// The height to be displayed when this TextBox's media is displayed 
        /// </summary>
        private double _bubbleTextHeight = 14;

        /// <summary>
        /// The width to be displayed when this TextBox's media is displayed 
        /// </summary>
        private double _bubbleTextWidth = 14;

        /// <summary>
        /// The X position of this TextBox's media, adjusted for equivilence between display bubble and non-display bubble
        /// </summary>
        private double _centerX = 0;

        /// <summary>
        /// The Y position of the Canvas.Top property of this TextBox's media adjusted for equivilence between display bubble and non-display bubble
        /// </summary>
        private double _centerY = 0;

        /// <summary>
        /// The Unique ID of this QuavivanTextBox
        /// </summary>
        private Guid _ID = Guid.NewGuid();

        /// <summary>
        /// The text to be displayed in the form of this QuavivanTextBox
        /// </summary>
        private string _displayText = string.Empty;

        /// <summary>
        /// Is this TextBox hidden from view
        /// </summary>
        private bool _Hidden = false;

        /// <summary>
        /// Current if this QuavivanTextBox's border is visible, useful when trying to conciliate borders around them
        /// </summary>
        private bool _borderVisible = false;

        /// <summary>
        /// The string text to be written in this TextBox's bubble form
        /// </summary>
        private string _bubbleText = string.Empty;

        /// <summary>
        /// The alignment of this QuavivanTextBox
        /// </summary>
        private TextAlignment _normalTextAlignment = TextAlignment.Left;

        /// <summary>
        /// Some formatting must occur in terms of the Text actually displayed in this QuavivanTextBox, always use this text when want to display
        /// </summary>
        private string _standardText = string.Empty;

        /// <summary>
        /// A second copy of the standard text. Nothing in this class reads or writes it apart from
        /// the property.
        /// </summary>
        private string _standardTextBackup = string.Empty;

        /// <summary>
        /// The position and size of this QuavivanTextBox in its non-bubble form
        /// </summary>
        private Rect _textSize = new Rect();

        /// <summary>
        /// The unique ID of this QuavivanTextBox
        /// </summary>
        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// The Leader of a QuavivanTextBox
        /// </summary>
        public LeaderInformation Leader { get; set; }

        /// <summary>
        /// The location of this TextBox that represents its start point, used when TextBox follows mouse-over mechanisms.       
        /// </summary>
        public Point OriginalBasePoint { get; set; }

        /// <summary>
        /// GUID of a component that this QuavivanTextBox is dependent on, IF the component does NOT Exist, this TextBox must be removed
        /// </summary>
        public Guid DependentComponent { get; set; }

        /// <summary>
        /// Store Whether this QuavivanTextBox is a deck or not
        /// </summary>
        public bool Deck { get; set; }

        /// <summary>
        /// Is this TextBox hidden
        /// </summary>
        public bool Hidden
        {
            get { return _Hidden; }
            set { _Hidden = value; }
        }

        /// <summary>
        /// Is this QuavivanTextBox Border Visible (Formatting)
        /// </summary>
        public bool BorderVisible
        {
            get { return _borderVisible; }
            set { _borderVisible = value; }
        }

        /// <summary>
        /// This is the text of the QuavivanTextBox in its bubble form (which is a form kept so-as to label defensive and offensive players and never changes)
        /// </summary>
        public string BubbleText
        {
            get { return _bubbleText; }
            set { _bubbleText = value; }
        }

        /// <summary>
        /// This is the defaul alignment of the TextBox's text, items are center aligned in bubble form and this property describes what to RETURN to when not bubbled.
        /// </summary>
        public TextAlignment NormalTextAlignment
        {
            get { return _normalTextAlignment; }
            set { _normalTextAlignment = value; }
        }

        /// <summary>
        /// The standard text for this QuavivanTextBox. 
        /// </summary>
        public string StandardText
        {
            get { return _standardText; }
            set { _standardText = value; }
        }

        /// <summary>
        /// A backup copy of the standard text
        /// </summary>
        public string StandardTextBackup
        {
            get { return _standardTextBackup; }
            set { _standardTextBackup = value; }
        }

        /// <summary>
        /// The position and size of this QuavivanTextBox in its non-bubble form
        /// </summary>
        public Rect TextBoxSize
        {
            get { return _textSize; }
            set { _textSize = value; }
        }

        /// <summary>
        /// Is this QuavivanTextBox display-mode bubbled?
        /// </summary>
        public bool DisplayBubble
        {
            get { return _displayBubble; }
            set
            {
                // The bubble can only be built once the box has a parent Canvas. Until then it
                // stays null, and the null checks below let bubble mode apply to the text box
                // alone.
                if(_bubble == null)
                    GenerateBubble();
                else
                {
                    // This treats the current Canvas.Left and Top as the bubble's corner. With
                    // Left 100 and a diameter of 14, the center is 107 and the bubble goes back to
                    // 100.
                    _centerX = (double)this.GetValue(Canvas.LeftProperty) + this._bubbleDiameter / 2;
                    _centerY = (double)this.GetValue(Canvas.TopProperty) + this._bubbleDiameter / 2;
                    _bubble.SetValue(Canvas.LeftProperty, _centerX - _bubbleDiameter / 2);
                    _bubble.SetValue(Canvas.TopProperty, _centerY - _bubbleDiameter / 2);
                }
                // Canvas.Left and Top are unboxed as double. If they were never set, the casts may
                // fail, and the empty catch then leaves the change half applied. _displayBubble is
                // still updated afterwards.
                try
                {
                    if (value)
                    {
                        this.BorderThickness = new Thickness(0);
                        if(_bubble != null)
                        {
                            _bubble.Fill = Brushes.White;
                            _bubble.StrokeThickness = 1.2;
                        }
                        Text = _bubbleText;
                        // The free-box rectangle is saved before the box shrinks to the bubble
                        // size, so leaving bubble mode can restore it. Turning bubble mode on
                        // while it is already on keeps the saved rectangle.
                        if (!_displayBubble)
                            _textSize = new Rect((double)this.GetValue(Canvas.LeftProperty), (double)this.GetValue(Canvas.TopProperty), this.Width, this.Height);
                        this.SetValue(Canvas.LeftProperty, _centerX - _bubbleDiameter / 2);
                        this.SetValue(Canvas.TopProperty, _centerY - _bubbleDiameter / 2);
                        this.Height = _bubbleTextHeight;
                        this.Width = _bubbleTextWidth;
                        this.VerticalContentAlignment = VerticalAlignment.Center;
                        this.Background = Brushes.Transparent;
                        this.Opacity = 1;
                    }
                    else
                    {
                        this.BorderThickness =  new Thickness(0.5);
                        if (_bubble != null)
                            _bubble.StrokeThickness = 0;
                        DisplayText = _standardText;
                        // A zero height means no rectangle was ever saved. In that case the
                        // current position and size are kept and recorded instead.
                        if (_textSize.Height > 0)
                        {
                            this.SetValue(Canvas.LeftProperty, _textSize.Left);
                            this.SetValue(Canvas.TopProperty, _textSize.Top);
                            this.Width = _textSize.Width;
                            this.Height = _textSize.Height;
                        }
                        else
                        {
                            _textSize = new Rect((double)this.GetValue(Canvas.LeftProperty), (double)this.GetValue(Canvas.TopProperty), this.Width, this.Height);
                        }
                        this.VerticalContentAlignment = VerticalAlignment.Top;
                        this.Background = Brushes.Transparent;
                        this.Opacity = 1;
                        if(_bubble != null)
                            _bubble.Fill = Brushes.Transparent;
                    }
                }
                catch
                {

                }
                // This is set last, so the setter above always runs its body, even when the value
                // has not changed.
                _displayBubble = value;
            }
        }

        /// <summary>
        /// THE text to be displayed at any given time
        /// </summary>
        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                _displayText = value;
                Text = _displayText;
                // Every assignment through this property switches multi-line entry on.
                this.AcceptsReturn = true;
            }
        }

        /// <summary>
        /// Recenters the X and Y offsets from the position of the QuavivanTextBox, used when dynamic motion has occured on page. Not used often.
        /// </summary>
        public void Update()
        {
            if (_displayBubble)
            {
                // Unlike the setter, this uses the box's own Width and Height to find the center.
                // When the box matches the 14 by 14 bubble, the two results are the same.
                _centerX = (double)this.GetValue(Canvas.LeftProperty) + this.Width / 2;
                _centerY = (double)this.GetValue(Canvas.TopProperty) + this.Height / 2;
                // Only the position of the saved rectangle is updated. Its size is kept, so
                // switching back restores the free-box size at the new place.
                _textSize = new Rect((double)this.GetValue(Canvas.LeftProperty), (double)this.GetValue(Canvas.TopProperty), _textSize.Width, _textSize.Height);
                // The bubble may be missing if bubble mode was turned on before the box had a
                // parent; only an existing bubble is moved.
                if (_bubble != null)
                {
                    _bubble.SetValue(Canvas.LeftProperty, _centerX - _bubbleDiameter / 2);
                    _bubble.SetValue(Canvas.TopProperty, _centerY - _bubbleDiameter / 2);
                }
            }
        }

        /// <summary>
        /// Sets the visibility of the QuavivanTextBox and its Leader and Bubble
        /// </summary>
        /// <param name="vis">The Visibility level to set (Collapsed, Hidden, Visible)</param>
        public void SetVisiblility(Visibility vis)
        {
            this.Visibility = vis;
            // The empty catch covers a bubble that was never created.
            try
            {
                _bubble.Visibility = vis;
            }
            catch
            {

            }
            if (Leader != null)
            {
                // Leader arrows follow the same visibility as the box and its bubble.
                foreach (Path p in Leader.Arrow)
                {
                    p.Visibility = vis;
                }
            }
        }
        
        /// <summary>
        /// Generates the ellipse under this QuavivanTextBox under the General Guidelines of a Bubble.
        /// </summary>
        private void GenerateBubble()
        {
            if (this.Parent != null)
            {
                _bubble = new Ellipse();
                _bubble.Stroke = Brushes.Black;
                _bubble.Fill = Brushes.White;
                _bubble.StrokeThickness = 1.2d;
                _bubble.Width = _bubbleDiameter;
                _bubble.Height = _bubbleDiameter;
                _centerX = (double)this.GetValue(Canvas.LeftProperty) + _bubbleDiameter / 2;
                _centerY = (double)this.GetValue(Canvas.TopProperty) + _bubbleDiameter / 2;
                _bubble.SetValue(Canvas.LeftProperty, _centerX - _bubbleDiameter / 2);
                _bubble.SetValue(Canvas.TopProperty, _centerY - _bubbleDiameter / 2);
                // The high Z index keeps the bubble drawn above other canvas children. The text
                // box needs a higher index of its own to appear on top.
                _bubble.SetValue(Panel.ZIndexProperty, 9002);
                (this.Parent as Canvas).Children.Add(_bubble);
            }
        }

        /// <summary>
        /// Moves the TextBox back to its set OriginalBasePoint
        /// </summary>
        public void MoveToOrigin()
        {
            if (_displayBubble)
            {
                // Bubble mode is left first so the saved free-box rectangle is restored before
                // moving. The move then happens in free-box coordinates, and bubble mode is
                // re-entered from the new corner.
                this.DisplayBubble = false;
                // In bubble mode, the rectangle saved on re-entry is this new position, so the
                // free-box layout follows the move.
                this.SetValue(Canvas.LeftProperty, this.OriginalBasePoint.X);
                this.SetValue(Canvas.TopProperty, this.OriginalBasePoint.Y);
                this.DisplayBubble = true;
            }
            else
            {
                this.SetValue(Canvas.LeftProperty, this.OriginalBasePoint.X);
                this.SetValue(Canvas.TopProperty, this.OriginalBasePoint.Y);
            }
        }
        
        /// <summary>
        /// Moves the TextBox to a passed in X and Y position
        /// </summary>
        /// <param name="x">The new X position</param>
        /// <param name="y">The new Y position</param>
        public void MoveTo(double x, double y)
        {
            if (_displayBubble)
            {
                // This follows the same order as MoveToOrigin: leave bubble mode, move, then
                // recompute the bubble from the new corner.
                this.DisplayBubble = false;
                this.SetValue(Canvas.LeftProperty, x);
                this.SetValue(Canvas.TopProperty, y);
                this.DisplayBubble = true;
            }
            else
            {
                this.SetValue(Canvas.LeftProperty, x);
                this.SetValue(Canvas.TopProperty, y);
            }
        }
    }
}
