using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Browser;
using System.Threading;
using System.Globalization;
using mivaVel.Table.Utilities;

namespace NarrowItDownPreview
{
    public partial class App : Application
    {

        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Track the initial params.
            Display.SetInitParams(e.InitParams);

            // Look for any interesting init params.
            foreach (var initParam in e.InitParams)
            {
                // Look for the ToolkitCulture init parameter, indicating 
                // to which culture the current thread should be initialized.
                if (initParam.Key == "ToolkitCulture")
                {
                    // Set the current thread culture.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(initParam.Value);
                }
            }

            // Load the main control.
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                // For production applications this error handling should be replaced with something that will 
                // report the error to the website and stop the application.
                e.Handled = true;
                // Reporting is deferred to the dispatcher so that the handler returns at once.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Backslashes are escaped first, then quotes are swapped and line breaks turned
                // into \n, so the message stays valid inside the JavaScript string literal.
                errorMsg = errorMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", @"\n").Replace("\n", @"\n").Replace("\r", @"\n");

                // Any failure while reporting, such as no browser DOM access, is caught and
                // ignored so that reporting cannot raise a second error.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
