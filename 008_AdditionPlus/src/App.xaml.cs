/*
 * Entry point of the Silverlight application. On startup it passes the host's init parameters to
 * Display and shows AdditionPlusMain as the root visual. When no debugger is attached, unhandled
 * exceptions are marked handled and reported to the host page as a JavaScript error.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using mivaVel.Table.Utilities;

namespace AdditionPlus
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
            this.RootVisual = new AdditionPlusMain();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                e.Handled = true;
                // BeginInvoke defers the report to the dispatcher, so it runs after this handler
                // has returned.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string _errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Backslashes are doubled first so that the "\\n" added afterwards is not doubled
                // again. Double quotes become single quotes so they cannot close the string
                // literal built for Eval.
                _errorMsg = _errorMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", "\\n");

                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + _errorMsg + "\");");
            }
            catch (Exception ex)
            {
            }
        }
    }
}
