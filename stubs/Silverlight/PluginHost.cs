// Plain stand-in for the Silverlight plug-in: what the browser plug-in does for a program, as one call
// for stubs/Host and the tests. The calling thread becomes the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Threading;

namespace Silverlight.Hosting
{
    public static class PluginHost
    {
        /// <summary>Sets the program's URL and the plug-in's size, raises Startup with the init params and runs the work it queued.</summary>
        public static void Start(Application app, Uri source, IDictionary<string, string> initParams, double width, double height)
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            dispatcher.Attach();
            app.Host.Source = source;
            app.Host.Content.ActualWidth = width;
            app.Host.Content.ActualHeight = height;
            dispatcher.BeginInvoke(() => app.RaiseStartup(initParams ?? new Dictionary<string, string>()));
            dispatcher.Run(50);
        }

        /// <summary>Raises Exit, as the plug-in does when the page closes.</summary>
        public static void Stop(Application app)
        {
            app.RaiseExit();
        }
    
        /// <summary>The screen as text: an element a line, indented by depth, with its type, x:Name, bounds in root coordinates, visibility, opacity, and its text, image or brush.</summary>
        public static string Tree()
        {
            var sb = new StringBuilder();
            UIElement root = Application.Current?.RootVisual;
            if (root != null) Dump(root, 0, sb);
            return sb.ToString();
        }

        static void Dump(UIElement e, int depth, StringBuilder sb)
        {
            var inv = CultureInfo.InvariantCulture;
            sb.Append(' ', depth * 2).Append(e.GetType().Name);
            if (e is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name)) sb.Append(" #").Append(fe.Name);
            Rect b = e.TransformToVisual(null).TransformBounds(new Rect(0, 0, e.RenderSize.Width, e.RenderSize.Height));
            sb.AppendFormat(inv, " ({0:0},{1:0} {2:0}x{3:0})", b.X, b.Y, b.Width, b.Height);
            if (e.Visibility != Visibility.Visible) sb.Append(" collapsed");
            if (e.Opacity != 1) sb.AppendFormat(inv, " opacity={0:0.##}", e.Opacity);
            if (e is Control ctl && !ctl.IsEnabled) sb.Append(" disabled");
            if (e is System.Windows.Controls.Primitives.ToggleButton tb && tb.IsChecked == true) sb.Append(" checked");
            switch (e)
            {
                case TextBox x: sb.Append(" text=\"").Append(x.Text.Replace("\n", "\\n")).Append('"'); break;
                case TextBlock t: sb.Append(" text=\"").Append(t.Text.Replace("\n", "\\n")).Append('"'); break;
                case Image i when i.Source != null: sb.Append(" image=").Append(i.Source); break;
                case Shape sh:
                    if (sh.Fill != null) sb.Append(" fill=").Append(sh.Fill);
                    if (sh.Stroke != null) sb.Append(" stroke=").Append(sh.Stroke);
                    break;
                case Panel p when p.Background != null: sb.Append(" background=").Append(p.Background); break;
                case Border bd when bd.Background != null: sb.Append(" background=").Append(bd.Background); break;
                case Control c when c.Background != null: sb.Append(" background=").Append(c.Background); break;
                case MediaElement m: sb.Append(" media=").Append(m.CurrentState); break;
            }
            sb.Append('\n');
            foreach (var c in e.VisualChildren) Dump(c, depth + 1, sb);
        }
    }
}
