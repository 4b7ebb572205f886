/*
 * At startup it hands the page's init parameters to Display before it builds Main as the root
 * visual.
 */
using System.Windows;
using mivaVel.Table.Utilities;

namespace TableControls
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Display.SetInitParams(e.InitParams);
            this.RootVisual = new Main();
        }
    }
}
