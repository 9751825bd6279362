using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PlayDesigner.UI.Help
{
    /// <summary>
    /// The keyboard shortcuts of the main window: each key binding of the window with the name
    /// of the command it runs. The window builds its own content.
    /// </summary>
    public class QuickHelpWindow : Window
    {
        public QuickHelpWindow(MainWindow mw)
        {
            Owner = mw;
            Title = "Quick Help";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            FieldInfo[] commandFields = typeof(MainWindow).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => typeof(ICommand).IsAssignableFrom(f.FieldType)).ToArray();

            StackPanel stack = new StackPanel { Margin = new Thickness(12) };
            foreach (KeyBinding binding in mw.InputBindings.OfType<KeyBinding>())
            {
                FieldInfo field = commandFields.FirstOrDefault(f => f.GetValue(null) == binding.Command);
                string commandName = field != null ? field.Name : binding.Command.ToString();
                stack.Children.Add(new TextBlock { Text = $"{binding.Key}\t{commandName}" });
            }
            Content = stack;
        }
    }
}
