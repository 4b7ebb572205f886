// Plain stand-in for the Silverlight runtime: mouse input from the host. A press, move or release at
// a point in root coordinates goes to the captured element or the topmost element under it, and
// bubbles up to the root until a handler marks it handled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        readonly Point rootPoint;
        internal MouseEventArgs(Point rootPoint) { this.rootPoint = rootPoint; }

        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null) return rootPoint;
            Matrix m = relativeTo.RootMatrix;
            m.Invert();
            return m.Transform(rootPoint);
        }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point rootPoint) : base(rootPoint) { }
        public bool Handled { get; set; }
    }

    /// <summary>The mouse's state, and the host's way in: Down, Move and Up at a point in root coordinates.</summary>
    public static class Mouse
    {
        internal static UIElement Captured;
        internal static bool LeftButtonDown;

        public static void Down(Point p)
        {
            LeftButtonDown = true;
            Raise("Down", p, new MouseButtonEventArgs(p));
        }

        public static void Move(Point p)
        {
            Raise("Move", p, new MouseButtonEventArgs(p));
        }

        public static void Up(Point p)
        {
            Raise("Up", p, new MouseButtonEventArgs(p));
            LeftButtonDown = false;
            Captured = null;
        }

        static void Raise(string name, Point p, MouseButtonEventArgs e)
        {
            UIElement root = Application.Current?.RootVisual;
            if (root == null) return;
            UIElement target = Captured ?? VisualTreeHelper.FindElementsInHostCoordinates(p, root).FirstOrDefault();
            if (target == null) return;
            e.OriginalSource = target;
            try
            {
                if (name == "Down") Controls.FocusTracker.Press(target);
                for (UIElement el = target; el != null && !e.Handled; el = el.VisualParent)
                {
                    el.RaiseMouse(name, e);
                    if (name == "Down" && !e.Handled) el.OnMouseDownCore(e);
                    if (name == "Up" && !e.Handled) el.OnMouseUpCore(e);
                }
            }
            catch (Reflection.TargetInvocationException x) { Application.ReportUnhandled(x.InnerException ?? x); }
            catch (Exception x) { Application.ReportUnhandled(x); }
        }
    }
}
