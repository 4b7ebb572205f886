// Plain stand-in for the Silverlight runtime: UIElement and FrameworkElement, the tree (parents and
// visual children, Loaded when an element joins the live tree), a simple measure/arrange pass, the
// transform from an element to the root, and mouse events bubbled from the element under the point.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception e) { ErrorException = e; }
        public Exception ErrorException { get; private set; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Framework("Visibility", typeof(Visibility), typeof(UIElement), Visibility.Visible);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Framework("Opacity", typeof(double), typeof(UIElement), 1.0, LayoutEffect.Render);
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Framework("RenderTransform", typeof(Transform), typeof(UIElement), null, LayoutEffect.Render);
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Framework("RenderTransformOrigin", typeof(Point), typeof(UIElement), new Point(), LayoutEffect.Render);
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Framework("IsHitTestVisible", typeof(bool), typeof(UIElement), true, LayoutEffect.Render);
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Framework("Clip", typeof(Geometry), typeof(UIElement), null, LayoutEffect.Render);
        public static readonly DependencyProperty EffectProperty = DependencyProperty.Framework("Effect", typeof(Effect), typeof(UIElement), null, LayoutEffect.Render);
        public static readonly DependencyProperty OpacityMaskProperty = DependencyProperty.Framework("OpacityMask", typeof(Brush), typeof(UIElement), null, LayoutEffect.Render);

        internal UIElement VisualParent;
        internal bool IsLive;
        internal Point VisualOffset;
        internal Size RenderSizeValue;
        internal bool Measured;

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Point RenderTransformOrigin { get { return (Point)GetValue(RenderTransformOriginProperty); } set { SetValue(RenderTransformOriginProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }
        public Effect Effect { get { return (Effect)GetValue(EffectProperty); } set { SetValue(EffectProperty, value); } }
        public Brush OpacityMask { get { return (Brush)GetValue(OpacityMaskProperty); } set { SetValue(OpacityMaskProperty, value); } }

        public Size DesiredSize { get; internal set; }
        public Size RenderSize { get { return RenderSizeValue; } }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;

        // ---- the tree ----

        internal virtual IEnumerable<UIElement> VisualChildren { get { yield break; } }

        /// <summary>This element and all below it, depth first; with shownOnly, no collapsed subtree.</summary>
        internal IEnumerable<UIElement> Descendants(bool shownOnly = false)
        {
            if (shownOnly && Visibility != Visibility.Visible) yield break;
            yield return this;
            foreach (var c in VisualChildren)
                foreach (var d in c.Descendants(shownOnly)) yield return d;
        }

        internal void AttachChild(UIElement child)
        {
            if (child == null) return;
            if (child.VisualParent != null && child.VisualParent != this)
                throw new InvalidOperationException("Element is already the child of another element.");
            child.VisualParent = this;
            LayoutManager.Invalidate();
            if (IsLive) child.SetLive(true);
        }

        internal void DetachChild(UIElement child)
        {
            if (child == null || child.VisualParent != this) return;
            child.VisualParent = null;
            LayoutManager.Invalidate();
            if (child.IsLive) child.SetLive(false);
        }

        internal void SetLive(bool live)
        {
            if (IsLive == live) return;
            IsLive = live;
            foreach (var c in new List<UIElement>(VisualChildren)) c.SetLive(live);
            if (this is FrameworkElement fe)
            {
                if (live) Dispatcher.BeginInvoke(new Action(() => { if (IsLive) fe.RaiseLoaded(); }));
            }
            if (!live && Mouse.Captured == this) Mouse.Captured = null;
        }

        // ---- layout ----

        public void Measure(Size availableSize)
        {
            // Every call runs MeasureCore again, unlike Silverlight, which skips the measure when
            // the element's last measure is still valid for the same available size.
            DesiredSize = Visibility == Visibility.Collapsed ? new Size() : MeasureCore(availableSize);
            Measured = true;
        }

        public void Arrange(Rect finalRect)
        {
            if (Visibility == Visibility.Collapsed) { VisualOffset = new Point(finalRect.X, finalRect.Y); return; }
            ArrangeCore(finalRect);
        }

        internal virtual Size MeasureCore(Size availableSize) { return new Size(); }

        internal virtual void ArrangeCore(Rect finalRect)
        {
            VisualOffset = new Point(finalRect.X, finalRect.Y);
            RenderSizeValue = new Size(finalRect.Width, finalRect.Height);
        }

        public void UpdateLayout() { LayoutManager.UpdateLayout(); }

        // ---- transforms ----

        /// <summary>This element's coordinates to its parent's: layout offset and render transform about its origin.</summary>
        internal Matrix LocalMatrix
        {
            get
            {
                Matrix m = Matrix.Identity;
                Transform rt = RenderTransform;
                if (rt != null)
                {
                    Point o = RenderTransformOrigin;
                    double ox = o.X * RenderSizeValue.Width, oy = o.Y * RenderSizeValue.Height;
                    m = Matrix.Multiply(Matrix.Multiply(Matrix.Translation(-ox, -oy), rt.Value), Matrix.Translation(ox, oy));
                }
                return Matrix.Multiply(m, Matrix.Translation(VisualOffset.X, VisualOffset.Y));
            }
        }

        /// <summary>This element's coordinates to the root's (the top of its tree).</summary>
        internal Matrix RootMatrix
        {
            get
            {
                Matrix m = Matrix.Identity;
                for (UIElement e = this; e != null; e = e.VisualParent) m = Matrix.Multiply(m, e.LocalMatrix);
                return m;
            }
        }

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            Matrix m = RootMatrix;
            if (visual != null)
            {
                Matrix other = visual.RootMatrix;
                other.Invert();
                m = Matrix.Multiply(m, other);
            }
            return new MatrixTransform { Matrix = m };
        }

        /// <summary>Whether a point in this element's coordinates falls on what it draws itself.</summary>
        internal virtual bool HitTestCore(Point local) { return false; }

        internal bool InBounds(Point local)
        {
            return local.X >= 0 && local.Y >= 0 && local.X <= RenderSizeValue.Width && local.Y <= RenderSizeValue.Height;
        }

        // ---- mouse ----

        public bool CaptureMouse()
        {
            if (!Mouse.LeftButtonDown || !IsLive) return false;
            Mouse.Captured = this;
            return true;
        }

        public void ReleaseMouseCapture()
        {
            if (Mouse.Captured == this) Mouse.Captured = null;
        }

        internal bool RaiseMouse(string name, MouseEventArgs e)
        {
            Delegate d = name switch
            {
                "Down" => MouseLeftButtonDown,
                "Up" => MouseLeftButtonUp,
                _ => MouseMove,
            };
            if (d == null) return false;
            d.DynamicInvoke(this, e);
            return true;
        }

        internal virtual void OnMouseDownCore(MouseButtonEventArgs e) { }
        internal virtual void OnMouseUpCore(MouseButtonEventArgs e) { }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Framework("Width", typeof(double), typeof(FrameworkElement), double.NaN);
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Framework("Height", typeof(double), typeof(FrameworkElement), double.NaN);
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Framework("MinWidth", typeof(double), typeof(FrameworkElement), 0.0);
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Framework("MinHeight", typeof(double), typeof(FrameworkElement), 0.0);
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Framework("MaxWidth", typeof(double), typeof(FrameworkElement), double.PositiveInfinity);
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Framework("MaxHeight", typeof(double), typeof(FrameworkElement), double.PositiveInfinity);
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Framework("Margin", typeof(Thickness), typeof(FrameworkElement), new Thickness());
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Framework("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), HorizontalAlignment.Stretch);
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Framework("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), VerticalAlignment.Stretch);
        public static readonly DependencyProperty NameProperty = DependencyProperty.Framework("Name", typeof(string), typeof(FrameworkElement), "", LayoutEffect.None);
        public static readonly DependencyProperty TagProperty = DependencyProperty.Framework("Tag", typeof(object), typeof(FrameworkElement), null, LayoutEffect.None);
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Framework("DataContext", typeof(object), typeof(FrameworkElement), null, LayoutEffect.None);

        ResourceDictionary resources;
        Size lastSize;
        internal Markup.NameScope NameScope;

        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }

        public object DataContext
        {
            get
            {
                for (FrameworkElement e = this; e != null; e = e.VisualParent as FrameworkElement)
                {
                    object v = e.ReadLocalValue(DataContextProperty);
                    if (v != DependencyProperty.UnsetValue) return v;
                }
                return null;
            }
            set { SetValue(DataContextProperty, value); }
        }

        public double ActualWidth { get { return RenderSizeValue.Width; } }
        public double ActualHeight { get { return RenderSizeValue.Height; } }

        /// <summary>
        /// Parent gives the visual parent, so a part that a control builds for itself reports that
        /// control, unlike Silverlight, where Parent is the logical parent and is null for template
        /// parts.
        /// </summary>
        public DependencyObject Parent { get { return VisualParent; } }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            Data.BindingOperations.Changed(this, dp, newValue);
        }

        internal void RaiseLoaded() { Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }

        internal void CheckSizeChanged()
        {
            if (lastSize == RenderSizeValue) return;
            Size old = lastSize;
            lastSize = RenderSizeValue;
            SizeChanged?.Invoke(this, new SizeChangedEventArgs(old, RenderSizeValue) { OriginalSource = this });
        }

        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (e is FrameworkElement fe && fe.NameScope != null)
                {
                    object found = fe.NameScope.Find(name);
                    if (found != null) return found;
                }
            }
            // When no name scope on the way up holds the name, this stub also searches this
            // element's own subtree by Name, depth first, and returns the first match.
            // Silverlight's FindName looks only in name scopes and gives null here.
            return FindByName(this, name);
        }

        static object FindByName(UIElement e, string name)
        {
            if (e is FrameworkElement fe && fe.Name == name) return fe;
            foreach (var c in e.VisualChildren)
            {
                object found = FindByName(c, name);
                if (found != null) return found;
            }
            return null;
        }

        protected virtual Size MeasureOverride(Size availableSize)
        {
            Size desired = new Size();
            foreach (var c in VisualChildren)
            {
                c.Measure(availableSize);
                desired.Width = Math.Max(desired.Width, c.DesiredSize.Width);
                desired.Height = Math.Max(desired.Height, c.DesiredSize.Height);
            }
            return desired;
        }

        protected virtual Size ArrangeOverride(Size finalSize)
        {
            foreach (var c in VisualChildren) c.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }

        static double Clamp(double v, double min, double max) { return Math.Max(min, Math.Min(max, v)); }

        internal override Size MeasureCore(Size availableSize)
        {
            Thickness m = Margin;
            double w = Width, h = Height;
            Size avail = new Size(
                Math.Max(0, double.IsNaN(w) ? availableSize.Width - m.Left - m.Right : w),
                Math.Max(0, double.IsNaN(h) ? availableSize.Height - m.Top - m.Bottom : h));
            avail.Width = Clamp(avail.Width, MinWidth, MaxWidth);
            avail.Height = Clamp(avail.Height, MinHeight, MaxHeight);
            Size desired = MeasureOverride(avail);
            if (!double.IsNaN(w)) desired.Width = w;
            if (!double.IsNaN(h)) desired.Height = h;
            desired.Width = Clamp(desired.Width, MinWidth, MaxWidth);
            desired.Height = Clamp(desired.Height, MinHeight, MaxHeight);
            return new Size(Math.Max(0, desired.Width + m.Left + m.Right), Math.Max(0, desired.Height + m.Top + m.Bottom));
        }

        internal override void ArrangeCore(Rect finalRect)
        {
            Thickness m = Margin;
            double slotW = Math.Max(0, finalRect.Width - m.Left - m.Right);
            double slotH = Math.Max(0, finalRect.Height - m.Top - m.Bottom);
            Size desired = DesiredSize;
            double dw = Math.Max(0, desired.Width - m.Left - m.Right), dh = Math.Max(0, desired.Height - m.Top - m.Bottom);
            double w = !double.IsNaN(Width) ? Width : HorizontalAlignment == HorizontalAlignment.Stretch && !double.IsInfinity(slotW) ? Math.Max(slotW, dw) : dw;
            double h = !double.IsNaN(Height) ? Height : VerticalAlignment == VerticalAlignment.Stretch && !double.IsInfinity(slotH) ? Math.Max(slotH, dh) : dh;
            w = Clamp(w, MinWidth, MaxWidth);
            h = Clamp(h, MinHeight, MaxHeight);
            Size size = ArrangeOverride(new Size(w, h));
            if (!double.IsNaN(Width)) size.Width = Width;
            if (!double.IsNaN(Height)) size.Height = Height;
            double x = finalRect.X + m.Left, y = finalRect.Y + m.Top;
            if (!double.IsInfinity(slotW))
            {
                if (HorizontalAlignment == HorizontalAlignment.Center) x += (slotW - size.Width) / 2;
                else if (HorizontalAlignment == HorizontalAlignment.Stretch) x += Math.Max(0, (slotW - size.Width) / 2);
                else if (HorizontalAlignment == HorizontalAlignment.Right) x += slotW - size.Width;
            }
            if (!double.IsInfinity(slotH))
            {
                if (VerticalAlignment == VerticalAlignment.Center) y += (slotH - size.Height) / 2;
                else if (VerticalAlignment == VerticalAlignment.Stretch) y += Math.Max(0, (slotH - size.Height) / 2);
                else if (VerticalAlignment == VerticalAlignment.Bottom) y += slotH - size.Height;
            }
            VisualOffset = new Point(x, y);
            RenderSizeValue = size;
        }
    }
}
