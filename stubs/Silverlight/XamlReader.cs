// Plain stand-in for the Silverlight runtime: the XAML reader behind Application.LoadComponent.
// Elements become objects of their types, attributes are converted to the properties' types (attached
// properties too), property elements and content properties take children, x:Name goes into the
// component's name scope, x:Key into resources, event attributes bind to the component's methods,
// and {StaticResource}, {x:Null}, {Binding} and DataTemplate are understood.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    internal sealed class NameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        internal void Register(string name, object o) { names[name] = o; }
        internal object Find(string name) { return names.TryGetValue(name, out var o) ? o : null; }
    }

    public static class XamlReader
    {
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging",
            "System.Windows.Media.Effects", "System.Windows.Documents",
        };

        sealed class Context
        {
            public object Component;
            public Assembly Assembly;
            public NameScope Scope = new NameScope();
            public List<object> Stack = new List<object>();
        }

        internal static void LoadInto(object component, string xaml, Assembly assembly)
        {
            var doc = XDocument.Parse(xaml);
            var ctx = new Context { Component = component, Assembly = assembly ?? component.GetType().Assembly };
            if (component is FrameworkElement fe) fe.NameScope = ctx.Scope;
            Fill(component, doc.Root, ctx);
        }

        internal static Type ResolveType(XName name, Assembly local)
        {
            string ns = name.NamespaceName, local0 = name.LocalName;
            if (ns.StartsWith("clr-namespace:"))
            {
                string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
                string clrNs = parts[0];
                string asm = parts.Length > 1 ? parts[1].Substring(parts[1].IndexOf('=') + 1) : null;
                Type t = asm == null ? local.GetType(clrNs + "." + local0) : null;
                if (t != null) return t;
                // The assembly= name only decides whether the local assembly is tried first. The
                // type is then taken from whichever already loaded assembly has it, and an
                // assembly that is not loaded yet is never loaded. Silverlight loads the named
                // assembly instead.
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = a.GetType(clrNs + "." + local0);
                    if (t != null) return t;
                }
                throw new XamlParseException("Unknown type " + clrNs + "." + local0);
            }
            foreach (string n in PresentationNamespaces)
            {
                Type t = typeof(XamlReader).Assembly.GetType(n + "." + local0);
                if (t != null) return t;
            }
            throw new XamlParseException("Unknown element " + local0);
        }

        static object Create(XElement e, Context ctx)
        {
            Type t = ResolveType(e.Name, ctx.Assembly);
            if (t == typeof(string)) return e.Value;
            if (t == typeof(DataTemplate))
            {
                // The content is made anew from the XAML each time; its handlers stay the component's.
                XElement content = e.Elements().First();
                var template = new DataTemplate { Create = () => Create(content, new Context { Component = ctx.Component, Assembly = ctx.Assembly }) };
                string key = (string)e.Attribute(XName.Get("Name", XamlNs));
                if (key != null) ctx.Scope.Register(key, template);
                return template;
            }
            object o = Activator.CreateInstance(t);
            Fill(o, e, ctx);
            return o;
        }

        static void Fill(object o, XElement e, Context ctx)
        {
            ctx.Stack.Add(o);
            try
            {
                Type t = o.GetType();
                foreach (var a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration) continue;
                    if (a.Name.NamespaceName == XamlNs)
                    {
                        if (a.Name.LocalName == "Name") Name(o, a.Value, ctx);
                        continue;
                    }
                    if (a.Name.LocalName == "Name" && o is FrameworkElement) { Name(o, a.Value, ctx); continue; }
                    SetMember(o, a.Name.LocalName, a.Value, ctx);
                }
                string content = ContentName(t);
                foreach (var n in e.Nodes())
                {
                    if (n is XText text)
                    {
                        if (content != null && !string.IsNullOrWhiteSpace(text.Value)) SetMember(o, content, text.Value.Trim(), ctx);
                        continue;
                    }
                    if (!(n is XElement c)) continue;
                    int dot = c.Name.LocalName.IndexOf('.');
                    if (dot > 0)
                    {
                        string prop = c.Name.LocalName.Substring(dot + 1);
                        foreach (var child in c.Elements()) AddTo(o, prop, child, ctx);
                    }
                    else if (content != null) AddTo(o, content, c, ctx);
                    else throw new XamlParseException(t.Name + " takes no content");
                }
            }
            finally { ctx.Stack.RemoveAt(ctx.Stack.Count - 1); }
        }

        static void Name(object o, string name, Context ctx)
        {
            ctx.Scope.Register(name, o);
            if (o is FrameworkElement fe && o != ctx.Component) fe.Name = name;
        }

        static string ContentName(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                var a = t.GetCustomAttribute<ContentPropertyAttribute>(false);
                if (a != null) return a.Name;
            }
            return null;
        }

        /// <summary>A child element of a property: added where the property holds a collection, else set.</summary>
        static void AddTo(object o, string prop, XElement child, Context ctx)
        {
            PropertyInfo p = o.GetType().GetProperty(prop);
            if (p == null) throw new XamlParseException("No property " + prop + " on " + o.GetType().Name);
            object current = p.GetValue(o);
            object value = Create(child, ctx);
            string key = (string)child.Attribute(XName.Get("Key", XamlNs));
            if (current is IDictionary dict)
            {
                // An entry without x:Key is stored here under its value's type name. Silverlight
                // requires a key, apart from an implicit Style, which it keys by TargetType.
                dict[key ?? value.GetType().FullName] = value;
                if (key != null) ctx.Scope.Register(key, value);
            }
            else if (current is IList list && !(value is IList)) list.Add(value);
            else p.SetValue(o, value);
        }

        static void SetMember(object o, string name, string text, Context ctx)
        {
            Type t = o.GetType();
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                // The owner of an attached property is looked up among the presentation namespaces
                // whatever the attribute's prefix, so one on a clr-namespace type is not found, as
                // it would be in Silverlight.
                Type owner = ResolveType(XName.Get(name.Substring(0, dot), "http://schemas.microsoft.com/winfx/2006/xaml/presentation"), ctx.Assembly);
                DependencyProperty dp = DependencyProperty.Find(owner, name.Substring(dot + 1));
                if (dp == null) throw new XamlParseException("No attached property " + name);
                ((DependencyObject)o).SetValue(dp, Value(text, dp.PropertyType, ctx));
                return;
            }
            EventInfo ev = t.GetEvent(name);
            if (ev != null)
            {
                var target = ctx.Component;
                var method = target.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, target, method));
                return;
            }
            PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (p == null) throw new XamlParseException("No property " + name + " on " + t.Name);
            if (text.StartsWith("{Binding"))
            {
                var binding = Data.Binding.Parse(text);
                if (p.PropertyType == typeof(Data.Binding)) p.SetValue(o, binding);
                else
                {
                    Data.BindingOperations.Set((FrameworkElement)o, DependencyProperty.Find(t, name), binding);
                }
                return;
            }
            p.SetValue(o, Value(text, p.PropertyType, ctx));
        }

        static object Value(string text, Type type, Context ctx)
        {
            if (text.StartsWith("{StaticResource"))
            {
                string key = text.Trim('{', '}').Substring("StaticResource".Length).Trim();
                for (int i = ctx.Stack.Count - 1; i >= 0; i--)
                    if (ctx.Stack[i] is FrameworkElement fe && fe.Resources.Contains(key)) return fe.Resources[key];
                if (ctx.Component is Application app && app.Resources.Contains(key)) return app.Resources[key];
                if (Application.Current != null && Application.Current.Resources.Contains(key)) return Application.Current.Resources[key];
                throw new XamlParseException("No resource " + key);
            }
            // Only {StaticResource}, {x:Null} and {Binding} are understood here. Other markup
            // extensions, such as {TemplateBinding}, go on to Coerce as plain text, where
            // Silverlight evaluates them.
            if (text == "{x:Null}") return null;
            return Coerce(text, type);
        }

        /// <summary>A value converted to a property's type: strings as XAML writes them, numbers widened.</summary>
        internal static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (!(value is string s))
            {
                if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal)))
                    return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                return value;
            }
            s = s.Trim();
            var inv = CultureInfo.InvariantCulture;
            double[] Nums() { return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, inv)).ToArray(); }
            if (target == typeof(object)) return s;
            if (target == typeof(double)) return s == "Auto" ? double.NaN : double.Parse(s, inv);
            if (target.IsEnum) return Enum.Parse(target, s, true);
            if (target.IsPrimitive) return Convert.ChangeType(s, target, inv);
            if (target == typeof(Thickness)) { var n = Nums(); return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]); }
            if (target == typeof(Point)) { var n = Nums(); return new Point(n[0], n[1]); }
            if (target == typeof(Rect)) { var n = Nums(); return new Rect(n[0], n[1], n[2], n[3]); }
            if (target == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), inv), GridUnitType.Star);
                return new GridLength(double.Parse(s, inv));
            }
            if (target == typeof(Color)) return Color.Parse(s);
            if (target == typeof(Brush) || target == typeof(SolidColorBrush)) return new SolidColorBrush(Color.Parse(s));
            if (target == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (target == typeof(ImageSource)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (target == typeof(FontFamily)) return new FontFamily(s);
            // Any weight other than Bold gives Normal here, whereas Silverlight also reads names
            // such as SemiBold or Light and rejects unknown ones.
            if (target == typeof(FontWeight)) return s == "Bold" ? FontWeights.Bold : FontWeights.Normal;
            if (target == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (target == typeof(Duration)) return s == "Automatic" ? Duration.Automatic : new Duration(TimeSpan.Parse(s, inv));
            // Types without a case above throw here, such as CornerRadius or path Geometry data,
            // which Silverlight converts from their attribute text.
            throw new XamlParseException("Cannot convert '" + s + "' to " + target.Name);
        }
    }

    /// <summary>
    /// Carries only a message, whereas Silverlight's XamlParseException also gives LineNumber and
    /// LinePosition.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }
}

namespace System.Windows
{
    public class ResourceDictionary : Dictionary<object, object>
    {
        public bool Contains(object key) { return ContainsKey(key); }
    }
}
