/*
 * Hosts the activity: the page creates a preview container for HotSpacesManager and forwards every
 * size change of the page to it.
 */
using System.Windows;
using System.Windows.Controls;
using mivaVel.Preview;

namespace HotSpaces
{
    public partial class Main : UserControl
    {
        private Container<HotSpacesManager> m_PreviewMaster;
        
        public Main()
        {
            InitializeComponent();

            SizeChanged += new SizeChangedEventHandler( Main_SizeChanged );

            m_PreviewMaster = new Container<HotSpacesManager>( this );
        }

        private void Main_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            m_PreviewMaster.HandleSizeChanged( e.NewSize );
        }
    }
}
