// Plain stand-in for the Silverlight runtime: {Binding Path[, Mode=TwoWay]} on a dependency property
// reads the path from the element's DataContext (again whenever a DataContext above it changes) and,
// two-way, writes the property's new value back; DataTemplate makes its content anew on each call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, OneTime, TwoWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path { get; set; }
        public BindingMode Mode { get; set; }

        /// <summary>The markup extension's text: {Binding}, {Binding Name} or {Binding Name, Mode=TwoWay}.</summary>
        internal static Binding Parse(string text)
        {
            var b = new Binding();
            foreach (string part in text.Trim('{', '}').Substring("Binding".Length).Split(','))
            {
                string p = part.Trim();
                if (p.StartsWith("Mode=")) b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), p.Substring(5));
                else if (p.StartsWith("Path=")) b.Path = p.Substring(5);
                else if (p.Length > 0) b.Path = p;
            }
            return b;
        }
    }

    internal static class BindingOperations
    {
        static readonly ConditionalWeakTable<FrameworkElement, Dictionary<DependencyProperty, Binding>> bindings =
            new ConditionalWeakTable<FrameworkElement, Dictionary<DependencyProperty, Binding>>();
        static bool applying;

        internal static void Set(FrameworkElement e, DependencyProperty dp, Binding b)
        {
            bindings.GetOrCreateValue(e)[dp] = b;
            Apply(e, dp, b);
        }

        static void Apply(FrameworkElement e, DependencyProperty dp, Binding b)
        {
            object source = e.DataContext, value = source;
            if (source != null && !string.IsNullOrEmpty(b.Path)) value = source.GetType().GetProperty(b.Path)?.GetValue(source);
            applying = true;
            try { e.SetValue(dp, value ?? dp.Metadata.DefaultValue); }
            finally { applying = false; }
        }

        /// <summary>Reads every binding in the element and below it again.</summary>
        internal static void Refresh(UIElement e)
        {
            if (e is FrameworkElement fe && bindings.TryGetValue(fe, out var list))
                foreach (var pair in new List<KeyValuePair<DependencyProperty, Binding>>(list)) Apply(fe, pair.Key, pair.Value);
            foreach (var c in new List<UIElement>(e.VisualChildren)) Refresh(c);
        }

        /// <summary>A property changed: a new DataContext refreshes the bindings below; a two-way bound value goes back to its source.</summary>
        internal static void Changed(FrameworkElement e, DependencyProperty dp, object value)
        {
            if (dp == FrameworkElement.DataContextProperty) { Refresh(e); return; }
            if (applying || !bindings.TryGetValue(e, out var list) || !list.TryGetValue(dp, out var b) || b.Mode != BindingMode.TwoWay) return;
            object source = e.DataContext;
            var p = source == null || string.IsNullOrEmpty(b.Path) ? null : source.GetType().GetProperty(b.Path);
            p?.SetValue(source, Markup.XamlReader.Coerce(value, p.PropertyType));
        }
    }
}

namespace System.Windows
{
    public class DataTemplate : DependencyObject
    {
        internal Func<object> Create;

        public DependencyObject LoadContent() { return (DependencyObject)Create?.Invoke(); }
    }
}
