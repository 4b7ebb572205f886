// Plain stand-in for the Silverlight runtime: Application (Current, Startup with InitParams, Exit,
// UnhandledException, RootVisual, Host, GetResourceStream, LoadComponent), Deployment and the
// layout pass that runs over RootVisual after each piece of dispatcher work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Interop;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs(IDictionary<string, string> initParams) { InitParams = initParams; }
        public IDictionary<string, string> InitParams { get; private set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        UIElement rootVisual;
        ResourceDictionary resources;

        public Application()
        {
            BrowserHttp.Register();
            Current = this;
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        /// <summary>Exceptions that reached no handler (the plug-in would show them as an error).</summary>
        internal static readonly List<Exception> Unhandled = new List<Exception>();

        public SilverlightHost Host { get; private set; }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                if (rootVisual != null) throw new InvalidOperationException("RootVisual can be set only once.");
                rootVisual = value;
                rootVisual.SetLive(true);
                LayoutManager.Invalidate();
            }
        }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void RaiseStartup(IDictionary<string, string> initParams) { Startup?.Invoke(this, new StartupEventArgs(initParams)); }
        internal void RaiseExit() { Exit?.Invoke(this, EventArgs.Empty); }

        internal static void ReportUnhandled(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e, false);
            try { Current?.UnhandledException?.Invoke(Current, args); }
            catch (Exception inner) { e = inner; }
            if (!args.Handled)
            {
                lock (Unhandled) Unhandled.Add(e);
                Console.Error.WriteLine("Unhandled: " + e);
            }
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            using (Stream s = System.Windows.Resources.ResourceLocator.Open(resourceLocator))
            {
                if (s == null) throw new ArgumentException("No component at " + resourceLocator);
                Markup.XamlReader.LoadInto(component, new StreamReader(s).ReadToEnd(), System.Windows.Resources.ResourceLocator.AssemblyOf(resourceLocator));
            }
        }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Stream s = System.Windows.Resources.ResourceLocator.Open(uriResource);
            return s == null ? null : new StreamResourceInfo(s, null);
        }
    }

    public static class Deployment
    {
        static readonly DeploymentInstance current = new DeploymentInstance();
        public static DeploymentInstance Current { get { return current; } }
    }

    public sealed class DeploymentInstance
    {
        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }
    }

    /// <summary>The layout pass over RootVisual at the host's size; SizeChanged and LayoutUpdated after it.</summary>
    internal static class LayoutManager
    {
        static bool dirty;
        static bool running;

        internal static void Invalidate() { dirty = true; }

        internal static void UpdateLayout()
        {
            if (running) return;
            running = true;
            try
            {
                for (int pass = 0; dirty && pass < 10; pass++)
                {
                    dirty = false;
                    UIElement root = Application.Current?.RootVisual;
                    if (root == null) return;
                    Content host = Application.Current.Host.Content;
                    root.Measure(new Size(host.ActualWidth, host.ActualHeight));
                    root.Arrange(new Rect(0, 0, host.ActualWidth, host.ActualHeight));
                    var elements = new List<FrameworkElement>();
                    Collect(root, elements);
                    foreach (var fe in elements) fe.CheckSizeChanged();
                }
            }
            finally { running = false; }
        }

        static void Collect(UIElement e, List<FrameworkElement> into)
        {
            if (e is FrameworkElement fe) into.Add(fe);
            foreach (var c in e.VisualChildren) Collect(c, into);
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        internal SilverlightHost() { Content = new Content(); }
        public Uri Source { get; internal set; }
        public Content Content { get; private set; }
    }

    public sealed class Content
    {
        bool fullScreen;
        public double ActualWidth { get; internal set; }
        public double ActualHeight { get; internal set; }
        public bool IsFullScreen
        {
            get { return fullScreen; }
            // Setting this here always switches the mode and raises FullScreenChanged, whereas
            // Silverlight enters full-screen mode only in response to a user-initiated action such
            // as a click or key press and otherwise leaves it off.
            set
            {
                if (fullScreen == value) return;
                fullScreen = value;
                FullScreenChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler FullScreenChanged;
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }

    /// <summary>Finds what a component URI (/Assembly;component/path) names among an assembly's embedded resources.</summary>
    internal static class ResourceLocator
    {
        internal static Assembly AssemblyOf(Uri uri)
        {
            string s = uri.OriginalString.TrimStart('/');
            int semi = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            string name = semi >= 0 ? s.Substring(0, semi) : null;
            if (name == null) return Application.Current?.GetType().Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase)) return a;
            try { return Assembly.Load(new AssemblyName(name)); } catch (IOException) { return null; }
        }

        internal static Stream Open(Uri uri)
        {
            if (uri.IsAbsoluteUri) return null;
            string s = uri.OriginalString.TrimStart('/');
            int semi = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            string path = semi >= 0 ? s.Substring(semi + ";component/".Length) : s;
            Assembly a = AssemblyOf(uri);
            if (a == null) return null;
            path = Uri.UnescapeDataString(path).Replace('\\', '/');
            foreach (string r in a.GetManifestResourceNames())
                if (string.Equals(r.Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase)) return a.GetManifestResourceStream(r);
            return null;
        }
    }
}
