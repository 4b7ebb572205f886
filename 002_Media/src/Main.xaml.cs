/*
 * Hosts the app's content: the constructor wraps this control in a Container of MediaManager, and
 * every size change is passed on to that container with the new size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using mivaVel.Preview;

namespace Media
{
    public partial class Main : UserControl
    {
        private Container<MediaManager> m_PreviewContainer;

        public Main()
        {
            InitializeComponent();

            SizeChanged += new SizeChangedEventHandler(Main_SizeChanged);

            m_PreviewContainer = new Container<MediaManager>(this);
        }


        private void Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_PreviewContainer.HandleSizeChanged(e.NewSize);
        }


    }
}
