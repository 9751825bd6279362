/*
 * A sealed FrameworkElement subclass that adds only a parameterless constructor.
 */
using System.Windows;

namespace PlayDesigner.UI
{
    public sealed class BulletChrome : FrameworkElement
    {
        public BulletChrome() : base()
        {
        }
    }
}
