// Plain stand-in for the Silverlight runtime: a button clicks when the mouse is pressed and released on it.
using System;
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        public bool IsPressed { get; protected set; }

        protected virtual void OnClick() { Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }

        internal override void OnMouseDownCore(MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            IsPressed = true;
            CaptureMouse();
            e.Handled = true;
        }

        internal override void OnMouseUpCore(MouseButtonEventArgs e)
        {
            if (!IsPressed) return;
            IsPressed = false;
            ReleaseMouseCapture();
            e.Handled = true;
            Point p = e.GetPosition(this);
            // Clicks only on release inside the bounds; Silverlight's ClickMode, which also allows
            // Press or Hover, is absent here.
            if (InBounds(p)) OnClick();
        }

        internal override bool HitTestCore(Point local) { return InBounds(local); }
    }
}

namespace System.Windows.Controls
{
    public class Button : Primitives.ButtonBase { }
}
