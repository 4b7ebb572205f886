using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using mivaVel.Table.Utilities;

namespace Media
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
            Display.SetInitParams(e.InitParams);
            this.RootVisual = new Main();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Errors are marked handled only outside a debugger, so they still break into an attached
        /// debugger.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!System.Diagnostics.Debugger.IsAttached)
            {

                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                e.Handled = true;
                // Reported on a later dispatcher pass so the handler returns before the browser
                // script runs.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes and CRLF are escaped because the message is inserted into a
                // JavaScript string literal below.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", "\\n");

                // The thrown script error shows the message in the browser. Any failure while
                // reporting is swallowed.
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
