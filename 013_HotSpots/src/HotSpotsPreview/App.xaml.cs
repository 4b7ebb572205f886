using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using mivaVel.Table.Utilities;


namespace HotSpotsPreview
{
    /// <summary>
    /// Preview for the HotSpots Clientapplication.
    /// </summary>
    public partial class App : Application
    {

        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += Application_UnhandledException;

            // The handlers are attached before InitializeComponent, so Startup and
            // UnhandledException are caught from the start.
            this.InitializeComponent();
        }

        /// <summary>
        /// Trigger method for Startup Event of Application.
        /// Load the root / main visual of the application.
        /// </summary>
        /// <param name="sender">Object that calls the event.</param>
        /// <param name="e">Startup parameters of the event.</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Init params must be handed to Display before Main is built, since Main creates the
            // preview container.
            Display.SetInitParams(e.InitParams);
            this.RootVisual = new Main();
        }

        /// <summary>
        /// Trigger method for the Exit Event of the Application.
        /// </summary>
        /// <param name="sender">Object that calls the event.</param>
        /// <param name="e">Exit parameters of the event.</param>
        private void Application_Exit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Trigger method for the UnhandledException Event of the Application.
        /// </summary>
        /// <param name="sender">Object that calls the event.</param>
        /// <param name="e">UnhandledException parameters of the event.</param>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With a debugger attached the exception is left unhandled so the debugger stops on
            // it.
            if (!Debugger.IsAttached)
            {
                e.Handled = true;

                // The report runs later on the dispatcher, after the current handler has returned.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        /// <summary>
        /// Reports an unhandled exception to the Deployment DOM. 
        /// </summary>
        /// <param name="e">Exception that occured.</param>
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                String errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes and CRLF are replaced so the message stays inside the quoted
                // JavaScript string literal below.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", "\\n");

                // This throws a JavaScript error in the hosting page so the browser shows the
                // crash. Any failure while doing so is swallowed to avoid a second unhandled
                // exception.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {

            }
        }
    }
}
