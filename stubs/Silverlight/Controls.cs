// Plain stand-in for the Silverlight runtime: panels and controls as plain elements with their
// children, their layout (Canvas, Grid rows and columns, StackPanel, Border, ContentControl and
// UserControl) and what they hit-test on. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;
        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            owner.AttachChild(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            UIElement item = this[index];
            base.RemoveItem(index);
            owner.DetachChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            UIElement old = this[index];
            base.SetItem(index, item);
            owner.DetachChild(old);
            owner.AttachChild(item);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            foreach (var e in old) owner.DetachChild(e);
        }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Framework("Background", typeof(Brush), typeof(Panel), null, LayoutEffect.Render);

        protected Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
        internal override bool HitTestCore(Point local) { return Background != null && InBounds(local); }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Framework("Left", typeof(double), typeof(Canvas), 0.0, LayoutEffect.Measure, true);
        public static readonly DependencyProperty TopProperty = DependencyProperty.Framework("Top", typeof(double), typeof(Canvas), 0.0, LayoutEffect.Measure, true);
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Framework("ZIndex", typeof(int), typeof(Canvas), 0, LayoutEffect.Render, true);

        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static double GetTop(UIElement element) { return (double)element.GetValue(TopProperty); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
        public static int GetZIndex(UIElement element) { return (int)element.GetValue(ZIndexProperty); }
        public static void SetZIndex(UIElement element, int value) { element.SetValue(ZIndexProperty, value); }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var c in Children) c.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var c in Children)
                c.Arrange(new Rect(GetLeft(c), GetTop(c), c.DesiredSize.Width, c.DesiredSize.Height));
            return finalSize;
        }
    }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Framework("Orientation", typeof(Orientation), typeof(StackPanel), Orientation.Vertical);
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool h = Orientation == Orientation.Horizontal;
            Size avail = h ? new Size(double.PositiveInfinity, availableSize.Height) : new Size(availableSize.Width, double.PositiveInfinity);
            double along = 0, across = 0;
            foreach (var c in Children)
            {
                c.Measure(avail);
                along += h ? c.DesiredSize.Width : c.DesiredSize.Height;
                across = Math.Max(across, h ? c.DesiredSize.Height : c.DesiredSize.Width);
            }
            return h ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool h = Orientation == Orientation.Horizontal;
            double at = 0;
            foreach (var c in Children)
            {
                if (h) { c.Arrange(new Rect(at, 0, c.DesiredSize.Width, finalSize.Height)); at += c.DesiredSize.Width; }
                else { c.Arrange(new Rect(0, at, finalSize.Width, c.DesiredSize.Height)); at += c.DesiredSize.Height; }
            }
            return finalSize;
        }
    }

    public class RowDefinition : DependencyObject
    {
        /// <summary>
        /// Height is a plain property here, so changing it starts no layout pass, whereas in
        /// Silverlight it is a dependency property and a change lays the Grid out again.
        /// </summary>
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
        public double ActualHeight { get; internal set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        /// <summary>
        /// As with RowDefinition.Height, a new Width here does not invalidate layout as
        /// Silverlight's dependency property does.
        /// </summary>
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
        public double ActualWidth { get; internal set; }
    }

    /// <summary>
    /// These are plain lists, so adding or removing a definition here does not invalidate the
    /// Grid's layout; in Silverlight the Grid lays out again after such a change.
    /// </summary>
    public sealed class RowDefinitionCollection : List<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.Framework("Row", typeof(int), typeof(Grid), 0, LayoutEffect.Measure, true);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Framework("Column", typeof(int), typeof(Grid), 0, LayoutEffect.Measure, true);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.Framework("RowSpan", typeof(int), typeof(Grid), 1, LayoutEffect.Measure, true);
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.Framework("ColumnSpan", typeof(int), typeof(Grid), 1, LayoutEffect.Measure, true);

        public Grid()
        {
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        public RowDefinitionCollection RowDefinitions { get; private set; }
        public ColumnDefinitionCollection ColumnDefinitions { get; private set; }

        /// <summary>
        /// Rows have only GetRow here and neither span has a static setter, while Silverlight's
        /// Grid also has SetRow, SetRowSpan and SetColumnSpan; here those values are set through
        /// SetValue with the matching property.
        /// </summary>
        public static int GetRow(UIElement element) { return (int)element.GetValue(RowProperty); }
        public static int GetColumn(UIElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetColumn(UIElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static int GetRowSpan(UIElement element) { return (int)element.GetValue(RowSpanProperty); }
        public static int GetColumnSpan(UIElement element) { return (int)element.GetValue(ColumnSpanProperty); }

        List<GridLength> Lengths(bool rows)
        {
            var l = rows ? RowDefinitions.Select(r => r.Height).ToList() : ColumnDefinitions.Select(c => c.Width).ToList();
            if (l.Count == 0) l.Add(new GridLength(1, GridUnitType.Star));
            return l;
        }

        static int Index(UIElement c, bool rows, int count)
        {
            return Math.Max(0, Math.Min(count - 1, rows ? GetRow(c) : GetColumn(c)));
        }

        static int Span(UIElement c, bool rows, int index, int count)
        {
            return Math.Max(1, Math.Min(count - index, rows ? GetRowSpan(c) : GetColumnSpan(c)));
        }

        /// <summary>Sizes of the rows or columns: pixels as given, Auto from the children in them, Star sharing what is left.</summary>
        double[] Sizes(bool rows, double available)
        {
            var lengths = Lengths(rows);
            var sizes = new double[lengths.Count];
            for (int i = 0; i < lengths.Count; i++)
            {
                if (lengths[i].IsAbsolute) sizes[i] = lengths[i].Value;
                else if (lengths[i].IsAuto)
                    sizes[i] = Children.Where(c => Index(c, rows, lengths.Count) == i && Span(c, rows, i, lengths.Count) == 1)
                        .Select(c => rows ? c.DesiredSize.Height : c.DesiredSize.Width).DefaultIfEmpty(0).Max();
            }
            double stars = lengths.Where(l => l.IsStar).Sum(l => l.Value);
            double left = Math.Max(0, available - sizes.Sum());
            for (int i = 0; i < lengths.Count; i++)
            {
                if (!lengths[i].IsStar) continue;
                if (double.IsInfinity(available))
                    sizes[i] = Children.Where(c => Index(c, rows, lengths.Count) == i)
                        .Select(c => rows ? c.DesiredSize.Height : c.DesiredSize.Width).DefaultIfEmpty(0).Max();
                else sizes[i] = stars > 0 ? left * lengths[i].Value / stars : 0;
            }
            return sizes;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            int rowCount = Lengths(true).Count, colCount = Lengths(false).Count;
            foreach (var c in Children) c.Measure(availableSize);
            double[] rows = Sizes(true, availableSize.Height), cols = Sizes(false, availableSize.Width);
            foreach (var c in Children)
            {
                int r = Index(c, true, rowCount), k = Index(c, false, colCount);
                c.Measure(new Size(cols.Skip(k).Take(Span(c, false, k, colCount)).Sum(), rows.Skip(r).Take(Span(c, true, r, rowCount)).Sum()));
            }
            rows = Sizes(true, double.PositiveInfinity);
            cols = Sizes(false, double.PositiveInfinity);
            return new Size(cols.Sum(), rows.Sum());
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double[] rows = Sizes(true, finalSize.Height), cols = Sizes(false, finalSize.Width);
            for (int i = 0; i < RowDefinitions.Count; i++) RowDefinitions[i].ActualHeight = rows[i];
            for (int i = 0; i < ColumnDefinitions.Count; i++) ColumnDefinitions[i].ActualWidth = cols[i];
            foreach (var c in Children)
            {
                int r = Index(c, true, rows.Length), k = Index(c, false, cols.Length);
                c.Arrange(new Rect(cols.Take(k).Sum(), rows.Take(r).Sum(),
                    cols.Skip(k).Take(Span(c, false, k, cols.Length)).Sum(), rows.Skip(r).Take(Span(c, true, r, rows.Length)).Sum()));
            }
            return finalSize;
        }
    }

    /// <summary>An element with at most one child, laid out inside a padding (Border, ContentControl, UserControl).</summary>
    public abstract class Decorator : FrameworkElement
    {
        internal UIElement SingleChild;

        internal void SetChild(UIElement value)
        {
            if (SingleChild == value) return;
            DetachChild(SingleChild);
            SingleChild = value;
            AttachChild(value);
        }

        internal virtual Thickness Inset { get { return new Thickness(); } }

        internal static Thickness Sum(Thickness b, Thickness p)
        {
            return new Thickness(b.Left + p.Left, b.Top + p.Top, b.Right + p.Right, b.Bottom + p.Bottom);
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { if (SingleChild != null) yield return SingleChild; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Thickness t = Inset;
            if (SingleChild == null) return new Size(t.Left + t.Right, t.Top + t.Bottom);
            SingleChild.Measure(new Size(Math.Max(0, availableSize.Width - t.Left - t.Right), Math.Max(0, availableSize.Height - t.Top - t.Bottom)));
            return new Size(SingleChild.DesiredSize.Width + t.Left + t.Right, SingleChild.DesiredSize.Height + t.Top + t.Bottom);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Thickness t = Inset;
            SingleChild?.Arrange(new Rect(t.Left, t.Top, Math.Max(0, finalSize.Width - t.Left - t.Right), Math.Max(0, finalSize.Height - t.Top - t.Bottom)));
            return finalSize;
        }
    }

    [ContentProperty("Child")]
    public class Border : Decorator
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Framework("Background", typeof(Brush), typeof(Border), null, LayoutEffect.Render);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Framework("BorderBrush", typeof(Brush), typeof(Border), null, LayoutEffect.Render);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Framework("BorderThickness", typeof(Thickness), typeof(Border), new Thickness());
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Framework("Padding", typeof(Thickness), typeof(Border), new Thickness());
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Framework("CornerRadius", typeof(CornerRadius), typeof(Border), new CornerRadius(), LayoutEffect.Render);

        public UIElement Child { get { return SingleChild; } set { SetChild(value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public CornerRadius CornerRadius { get { return (CornerRadius)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }

        internal override Thickness Inset { get { return Sum(BorderThickness, Padding); } }

        /// <summary>
        /// A border with only a BorderBrush is hit anywhere inside its bounds here, whereas in
        /// Silverlight a null Background leaves the interior unhittable and only the drawn stroke
        /// takes input.
        /// </summary>
        internal override bool HitTestCore(Point local) { return (Background != null || BorderBrush != null) && InBounds(local); }
    }

    /// <summary>
    /// Control here lays out one child inside BorderThickness plus Padding and has no Template,
    /// whereas Silverlight's Control derives straight from FrameworkElement and takes its look and
    /// hit-testing from its ControlTemplate.
    /// </summary>
    public class Control : Decorator
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Framework("Background", typeof(Brush), typeof(Control), null, LayoutEffect.Render);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Framework("Foreground", typeof(Brush), typeof(Control), new SolidColorBrush(Colors.Black), LayoutEffect.Render);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Framework("BorderBrush", typeof(Brush), typeof(Control), null, LayoutEffect.Render);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Framework("BorderThickness", typeof(Thickness), typeof(Control), new Thickness());
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Framework("Padding", typeof(Thickness), typeof(Control), new Thickness());
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Framework("FontSize", typeof(double), typeof(Control), 11.0);
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Framework("FontFamily", typeof(FontFamily), typeof(Control), new FontFamily("Portable User Interface"));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Framework("FontWeight", typeof(FontWeight), typeof(Control), FontWeights.Normal);
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Framework("IsEnabled", typeof(bool), typeof(Control), true, LayoutEffect.Render);

        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        public bool Focus() { return FocusTracker.Focus(this); }

        internal void RaiseFocus(bool got) { (got ? GotFocus : LostFocus)?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }

        internal override Thickness Inset { get { return Sum(BorderThickness, Padding); } }

        internal override bool HitTestCore(Point local) { return Background != null && InBounds(local); }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public UIElement Content { get { return SingleChild; } set { SetChild(value); } }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;

        /// <summary>An element is the child; any other content is shown as its text.</summary>
        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                // Non-element content always becomes a TextBlock of its ToString text here; there
                // is no ContentTemplate, whereas Silverlight's ContentControl can show such
                // content through a DataTemplate.
                SetChild(value as UIElement ?? (value == null ? null : new TextBlock { Text = value.ToString() }));
            }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Framework("Text", typeof(string), typeof(TextBlock), "");
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Framework("FontSize", typeof(double), typeof(TextBlock), 11.0);
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Framework("FontFamily", typeof(FontFamily), typeof(TextBlock), new FontFamily("Portable User Interface"));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Framework("FontWeight", typeof(FontWeight), typeof(TextBlock), FontWeights.Normal);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Framework("Foreground", typeof(Brush), typeof(TextBlock), new SolidColorBrush(Colors.Black), LayoutEffect.Render);
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Framework("TextAlignment", typeof(TextAlignment), typeof(TextBlock), TextAlignment.Left, LayoutEffect.Render);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Framework("Padding", typeof(Thickness), typeof(TextBlock), new Thickness());
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Framework("TextWrapping", typeof(TextWrapping), typeof(TextBlock), TextWrapping.NoWrap);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }

        /// <summary>Text is measured as if each character were half the font size wide and a line 1.2 font sizes high.</summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Silverlight measures with the font's real glyph widths and line height and wraps at
            // word breaks, so sizes here only approximate it: "Hello" at font size 11 gives 5 ×
            // 5.5 = 27.5 wide and 13.2 high, and wrapping splits each line by character count
            // alone.
            double charWidth = FontSize * 0.5, lineHeight = FontSize * 1.2;
            string[] lines = Text.Split('\n');
            double width = lines.Max(l => l.Length) * charWidth;
            int count = lines.Length;
            if (TextWrapping == TextWrapping.Wrap && !double.IsInfinity(availableSize.Width) && availableSize.Width > 0)
            {
                count = lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * charWidth / availableSize.Width)));
                width = Math.Min(width, availableSize.Width);
            }
            Thickness p = Padding;
            return new Size(width + p.Left + p.Right, count * lineHeight + p.Top + p.Bottom);
        }

        internal override bool HitTestCore(Point local) { return InBounds(local); }
    }
}
