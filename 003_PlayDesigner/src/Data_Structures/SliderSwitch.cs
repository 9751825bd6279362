/*
 * Draws a 40 by 20 on/off toggle built entirely in code. The constructor replaces the default look
 * with a template: a rounded Border track that holds an Ellipse knob. Triggers on IsChecked and
 * IsEnabled recolour or dim the track and move the knob, so what is shown follows the toggle
 * button's own state and click handling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// An on/off switch: a toggle button drawn as a rounded track whose knob sits left when off
    /// and right when on.
    /// </summary>
    public class SliderSwitch : ToggleButton
    {
        public SliderSwitch()
        {
            Width = 40;
            Height = 20;
            Cursor = System.Windows.Input.Cursors.Hand;
            Template = CreateTemplate();
        }

        /// <summary>
        /// The names Track and Knob are what the trigger setters target, so renaming either one
        /// breaks the triggers.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory track = new FrameworkElementFactory(typeof(Border), "Track");
            // A radius of 10 is half the height of 20, which gives the track fully round ends.
            track.SetValue(Border.CornerRadiusProperty, new CornerRadius(10));
            track.SetValue(Border.BackgroundProperty, Brushes.LightGray);
            track.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            track.SetValue(Border.BorderThicknessProperty, new Thickness(1));

            FrameworkElementFactory knob = new FrameworkElementFactory(typeof(Ellipse), "Knob");
            // The knob is 16 plus a margin of 1 on each side, which fills the 18 units left inside
            // the 1-unit border of the 20-high track.
            knob.SetValue(FrameworkElement.WidthProperty, 16.0);
            knob.SetValue(FrameworkElement.HeightProperty, 16.0);
            knob.SetValue(FrameworkElement.MarginProperty, new Thickness(1));
            // Left is the off position; the checked trigger switches it to Right.
            knob.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            knob.SetValue(Shape.FillProperty, Brushes.White);
            knob.SetValue(Shape.StrokeProperty, Brushes.Gray);
            track.AppendChild(knob);

            ControlTemplate template = new ControlTemplate(typeof(SliderSwitch));
            template.VisualTree = track;

            // When checked, the track turns steel blue and the knob moves right. When unchecked,
            // the setters lapse and the template's own values return.
            Trigger on = new Trigger { Property = IsCheckedProperty, Value = true };
            on.Setters.Add(new Setter(Border.BackgroundProperty, Brushes.SteelBlue, "Track"));
            on.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right, "Knob"));
            template.Triggers.Add(on);

            // Dimming the track also dims the knob, because the knob is drawn inside it.
            Trigger disabled = new Trigger { Property = IsEnabledProperty, Value = false };
            disabled.Setters.Add(new Setter(UIElement.OpacityProperty, 0.5, "Track"));
            template.Triggers.Add(disabled);

            return template;
        }
    }
}
