using System.Windows;
using System.Windows.Controls;
using mivaVel.Preview;
using NarrowItDown;

namespace NarrowItDownPreview
{
    public partial class MainPage : UserControl
    {
        // This is standard Preview code to set up device simulation, with the 
        // exception of the generic argument passed to the Container<T>. This is 
        // the type of our application's "main" (and only) control:
        Container<TableControl> m_PreviewContainer;

        public MainPage()
        {
            InitializeComponent();

            // Subscribe to SizeChanged event to correctly size the preview container.
            this.SizeChanged += new SizeChangedEventHandler(MainPage_SizeChanged);

            // Since we're simulating a table device, create an instance of the Container control to host the content.
            m_PreviewContainer = new Container<TableControl>((Control)this);

            // For client-side use only, load our content.
            // As with initialization, the main program is responsible for loading content.
            ((TableControl)(m_PreviewContainer.Controller)).LoadParams();
        }

        void MainPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The container is resized to match the page on every size change.
            m_PreviewContainer.HandleSizeChanged(e.NewSize);
        }
    }
}
