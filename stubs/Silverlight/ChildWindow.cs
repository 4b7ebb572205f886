// Plain stand-in for the Silverlight SDK's ChildWindow: Show puts the window, centred, on a modal layer
// over the page (the last child of the page's top panel, so it is drawn and hit first); setting
// DialogResult or Close takes the layer away and raises Closed.
using System;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class ChildWindow : ContentControl
    {
        sealed class ModalLayer : Grid { }

        ModalLayer layer;
        bool? dialogResult;

        public object Title { get; set; }
        public event EventHandler Closed;

        public bool? DialogResult
        {
            get { return dialogResult; }
            set { dialogResult = value; Close(); }
        }

        public void Show()
        {
            if (layer != null) return;
            UIElement top = Application.Current.RootVisual;
            while (!(top is Panel) && top is Decorator d) top = d.SingleChild;
            layer = new ModalLayer { Background = new SolidColorBrush(Color.FromArgb(0x40, 0, 0, 0)) };
            layer.SetValue(Grid.RowSpanProperty, 100);
            layer.SetValue(Grid.ColumnSpanProperty, 100);
            if (Background == null) Background = new SolidColorBrush(Colors.White);
            layer.Children.Add(this);
            ((Panel)top).Children.Add(layer);
        }

        public void Close()
        {
            if (layer == null) return;
            ((Panel)layer.VisualParent).Children.Remove(layer);
            layer.Children.Remove(this);
            layer = null;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
