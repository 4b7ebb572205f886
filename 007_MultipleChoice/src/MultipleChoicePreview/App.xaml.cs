using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using mivaVel.Input;
using mivaVel.Preview;
using mivaVel.Table.Utilities;

namespace MultipleChoicePreview
{
    public partial class App : Application
    {

        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            this.InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Passes the host's start-up parameters on before the display is built.
            Display.SetInitParams(e.InitParams);
            this.RootVisual = new Main();
        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the 
            // exception using the browser's exception mechanism. 
            // On IE this will display it a yellow alert icon in the status 
            // bar. 
            // Firefox will display a script error. 
            if (!Debugger.IsAttached)
            {

                // NOTE: This will allow the application to continue running 
                // after an exception has been thrown but not handled. 
                // For production applications this error handling should 
                // be replaced with something that will report the error to 
                // the website and stop the application. 
                e.Handled = true;
                // Reported later on the dispatcher so the handler returns at once.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                String errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Quotes and line breaks are escaped so the message fits inside the script string
                // literal.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
