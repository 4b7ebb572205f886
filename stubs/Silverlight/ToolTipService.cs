// Plain stand-in for the Silverlight runtime: a tool tip is held as an attached value; nothing shows it.
namespace System.Windows.Controls
{
    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Framework("ToolTip", typeof(object), typeof(ToolTipService), null, LayoutEffect.None, true);

        public static void SetToolTip(DependencyObject element, object value) { element.SetValue(ToolTipProperty, value); }
    }
}
