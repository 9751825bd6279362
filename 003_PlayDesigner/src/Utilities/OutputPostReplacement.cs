/*
 * A TextBox paired with an ellipse marker. Both are hidden once the hidden-id list is as long as
 * the dependent-id list, and shown otherwise. Clone builds a new box from this one's layout and
 * text, and gives it a separate copy of the ellipse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.IO;
using System.Windows.Markup;
using System.Xml;

namespace PlayDesigner.Utilities
{
	public class OutputPostReplacement : TextBox
    {
        public List<Guid> DependentComponents
        {
            get { return _dependentComponents; }
            set { _dependentComponents = value; }
        }

        public Ellipse PostCircle
        {
            get { return _postCircle; }
            set { _postCircle = value; }
        }

        public List<Guid> HiddenDependentComponents
        {
            get { return _hiddenDependentComponents; }
        }

        /// <summary>
        /// Sets the box and its ellipse together, so the marker never shows without its text or the
        /// reverse.
        /// </summary>
        public void SetVisiblility(Visibility vis)
        {
            this.Visibility = vis;
            _postCircle.Visibility = vis;
        }

        public void AddHiddenDependentComponent(Guid guid)
        {
            _hiddenDependentComponents.Add(guid);

            // Only the counts are compared, not which ids are listed. For example, with 3
            // dependents, hiding the third id makes 3 == 3 and hides the box.
            if (_dependentComponents.Count == _hiddenDependentComponents.Count)
                SetVisiblility(Visibility.Hidden);
            else
                SetVisiblility(Visibility.Visible);
        }

        public void RemoveHiddenDependentComponent(Guid guid)
        {
            // Remove drops only the first matching id and does nothing if the id is absent. The
            // count test then runs regardless.
            _hiddenDependentComponents.Remove(guid);

            if (_dependentComponents.Count == _hiddenDependentComponents.Count)
                SetVisiblility(Visibility.Hidden);
            else
                SetVisiblility(Visibility.Visible);
        }

        public void ClearHiddenDependentComponents()
        {
            // Unhiding everything always shows the box, even when it has no dependents.
            _hiddenDependentComponents.Clear();
            SetVisiblility(Visibility.Visible);
        }

        public OutputPostReplacement Clone()
        {
            OutputPostReplacement tb = new OutputPostReplacement();
            tb.Tag = this.Tag;
            tb.SetValue(Canvas.TopProperty, this.GetValue(Canvas.TopProperty));
            tb.SetValue(Canvas.LeftProperty, this.GetValue(Canvas.LeftProperty));
            tb.Height = PostCircle.Height;
            tb.Width = PostCircle.Width;
            tb.BorderThickness = this.BorderThickness;
            tb.TextAlignment = TextAlignment;
            tb.Background = this.Background;
            tb.IsReadOnly = true;
            tb.SetValue(Panel.ZIndexProperty, this.GetValue(Panel.ZIndexProperty));
            tb.Text = Text;
            // Assigns the same list instance, so both boxes see later changes to it. The clone's
            // hidden list starts empty.
            tb.DependentComponents = DependentComponents;

            // A XAML save-and-load round trip yields a distinct Ellipse with the same properties.
            // This method adds it to no panel.
            string xaml = System.Windows.Markup.XamlWriter.Save(PostCircle);
            StringReader stringReader = new StringReader(xaml);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            tb.PostCircle = (Ellipse)XamlReader.Load(xmlReader);
            

            return tb;
        }

        private Ellipse _postCircle = new Ellipse();
        private List<Guid> _hiddenDependentComponents = new List<Guid>();
        private List<Guid> _dependentComponents = new List<Guid>(); 

    }
}
