using mivaVel.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace mivaVel.Controls
{
	/// <summary>
	/// This class represents a user control for a table-based application
	/// This class will contain a grid and every application will contain an instance of this user control.
	/// 
	/// The class will contain a few member variables that will then handle everything specifically the layout of a table-based app.
	/// 
	/// User will have to handle a lot more, therefore, when programmer instantiates this class, he/she has to be familiar with 
	/// the layout grid, etc.
	/// </summary>
	public class TableApplicationControl : UserControl
	{
		private Grid m_layoutRoot = new Grid();
		private Grid m_tableLayoutRoot = new Grid();
		private CornerDockPanel m_cornerDockPanel = new CornerDockPanel();
		private CornerCloseButton m_cornerCloseButton = new CornerCloseButton();
		private TouchEffectCanvas m_touchEffectCanvas = new TouchEffectCanvas();
		private TableEffectControl m_tableEffectControl = new TableEffectControl();
		private TableToolbar m_tableToolbar = new TableToolbar();

		public TableApplicationControl()
		{
			// The children of a single-cell Grid stack in the order they are added. The table
			// layout is at the bottom, then the close-button corner panel, effects and toolbar.
			m_layoutRoot.Children.Add(m_tableLayoutRoot);
			m_cornerDockPanel.Children.Add(m_cornerCloseButton);
			m_layoutRoot.Children.Add(m_cornerDockPanel);

			m_layoutRoot.Children.Add(m_tableEffectControl);
			m_layoutRoot.Children.Add(m_tableToolbar);

			//Put the touch effect canvas on top
			m_layoutRoot.Children.Add(m_touchEffectCanvas);

			// The Background property below hides the UserControl one and paints only the table
			// layout grid, not the whole control.
			Content = m_layoutRoot;
		}

		public Grid TableLayoutRoot
		{
			get
			{
				return m_tableLayoutRoot;
			}
		}

		public TableEffectControl TableEffectControl
		{
			get
			{
				return m_tableEffectControl;
			}
		}

		public TableToolbar TableToolbar
		{
			get
			{
				return m_tableToolbar;
			}
		}

		public Brush Background
		{
			get
			{
				return m_tableLayoutRoot.Background;
			}
			set
			{
				m_tableLayoutRoot.Background = value;
			}
		}

		public CornerCloseButton CornerCloseButton
		{
			get
			{
				return m_cornerCloseButton;
			}
		}
		
		public void SetBackgroundImage(byte[] bmp)
		{
			// The bytes are passed straight to BitmapImage.SetSource. Each call replaces the table
			// layout background with a new brush.
			var bi = new BitmapImage();
			bi.SetSource( bmp );
			var imageBrush = new ImageBrush();
			imageBrush.ImageSource = bi;
    		this.TableLayoutRoot.Background = imageBrush;
		}
	}	
}
