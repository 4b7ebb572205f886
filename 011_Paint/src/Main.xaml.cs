/*
 * Root control that creates a Container for PaintManager bound to itself and forwards each new
 * size of the control to that container.
 */
using mivaVel.Preview;
using mivaVel.Table.Utilities;
using System.Windows.Controls;
using mivaVel.Resources;
using System.Windows;

namespace Paint
{
	public partial class Main : UserControl
	{
		private Container<PaintManager> m_PreviewContainer;

		public Main()
		{
			this.InitializeComponent();

			this.SizeChanged += new System.Windows.SizeChangedEventHandler( Main_SizeChanged );

			//Initialize preview container.
			m_PreviewContainer = new Container<PaintManager>( this );
		}

		private void Main_SizeChanged( object sender, System.Windows.SizeChangedEventArgs e )
		{
			m_PreviewContainer.HandleSizeChanged( e.NewSize );
		}
	}
}
