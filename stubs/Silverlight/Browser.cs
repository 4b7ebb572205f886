// Plain stand-in for the Silverlight runtime: there is no browser, so HtmlPage.Window.Eval writes the
// script that it is given to standard error.
using System;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        static readonly HtmlWindow window = new HtmlWindow();
        public static HtmlWindow Window { get { return window; } }
    }

    public sealed class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.Error.WriteLine("HtmlPage.Window.Eval: " + code);
            return null;
        }
    }
}

namespace System.Windows
{
    /// <summary>Data carried by a drag and drop.</summary>
    public interface IDataObject { }
}
