// Plain stand-in for the Silverlight runtime: keyboard focus. A press focuses the nearest control
// under it that takes focus (text boxes, buttons, combo boxes, tab headers, data grids); Focus()
// moves it in code. The element that loses focus gets LostFocus, the one that gains it GotFocus.
using System;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    internal static class FocusTracker
    {
        internal static Control Focused;

        static bool TakesFocus(UIElement e)
        {
            return e is Control c && c.IsEnabled && c.Visibility == Visibility.Visible
                && (c is TextBox || c is ButtonBase || c is ComboBox || c is TabItem || c is DataGrid);
        }

        internal static bool Contains(UIElement ancestor, UIElement e)
        {
            for (; e != null; e = e.VisualParent) if (e == ancestor) return true;
            return false;
        }

        /// <summary>The host's press at an element: focus goes to the nearest control above it that takes it.</summary>
        internal static void Press(UIElement target)
        {
            for (UIElement e = target; e != null; e = e.VisualParent)
                if (TakesFocus(e)) { Move((Control)e); return; }
        }

        /// <summary>Control.Focus(): a control that already holds the focus inside it keeps it there.</summary>
        internal static bool Focus(Control c)
        {
            if (!TakesFocus(c)) return false;
            if (!Contains(c, Focused)) Move(c);
            return true;
        }

        internal static void Move(Control c)
        {
            Control old = Focused;
            if (old == c) return;
            Focused = c;
            old?.RaiseFocus(false);
            c?.RaiseFocus(true);
            for (UIElement e = old; e != null; e = e.VisualParent)
                if (e is DataGrid g && !Contains(g, c)) g.CommitEdit();
        }
    }
}
