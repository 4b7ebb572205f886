/*
 * A vertical toolbar with previous, full-screen and next image buttons, framed by a cap image
 * above and a flipped copy below. Each button captures the contact on touch down. On touch up it
 * checks that the same button still holds the capture before acting, so a contact that started
 * elsewhere does nothing. Previous and next only raise this toolbar's events. The full-screen
 * button flips the static TableManager.IsFullScreen flag, and the icon changes only when
 * TableManager's static FullScreenChanged event reports the new state back.
 */
namespace mivaVel.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using mivaVel.Input;
	using static mivaVel.Resources.ImageLibrary.Controls;
    using mivaVel.Extensions;

	/// <summary>
	/// Toolbar to pan Table Visualization items
	/// </summary>
	public class TableToolbar : StackPanel
	{
		#region Member data
		/// <summary>
		/// Both caps show the same bitmap; the bottom one is mirrored vertically in the constructor
		/// so the two frame the buttons symmetrically.
		/// </summary>
		Image m_topCap = new Image();
		Image m_bottomCap = new Image();
		/// <summary>
		/// Inner panel that holds the three buttons and carries the tiled background image.
		/// </summary>
		StackPanel m_toolbar = new StackPanel();

		Image m_nextButton = new Image();
		Image m_previousButton = new Image();
        Image m_fullScreenButton = new Image();

		/// <summary>
		/// Each of these initial empty bitmaps is replaced by a loaded image in the constructor.
		/// </summary>
		BitmapImage m_leftArrowImage = new BitmapImage();
		BitmapImage m_rightArrowImage = new BitmapImage();
		BitmapImage m_fullScreenImage = new BitmapImage();
		/// <summary>
		/// Shown on the full-screen button while the table is in full-screen mode.
		/// </summary>
		BitmapImage m_normalScreenImage = new BitmapImage();

		/// <summary>
		/// Backing flags for the visibility properties; each mirrors whether its element is Visible
		/// or Collapsed.
		/// </summary>
		bool m_bIsEnabled = true;
		bool m_bIsNextButtonEnabled = true;
		bool m_bIsPreviousButtonEnabled = true;
        bool m_bIsFullScreenButtonEnabled = true;
		#endregion

		#region Public events
		public event EventHandler NextButtonClick;
		public event EventHandler PreviousButtonClick;
        #endregion

		#region Initialization
        public TableToolbar()
		{
			BitmapImage capImage = new BitmapImage(Toolbar.Cap);
			m_topCap.Source = capImage;
			m_topCap.Stretch = Stretch.None;

			m_bottomCap.Source = capImage;
            m_bottomCap.Stretch = Stretch.None;

			// ScaleY of -1 around the centre origin (0.5, 0.5) flips the bottom cap in place
			// instead of moving it above its layout slot.
			ScaleTransform scale = new ScaleTransform();
			scale.ScaleX = 1;
			scale.ScaleY = -1;

			m_bottomCap.RenderTransformOrigin = new Point(0.5, 0.5);
			m_bottomCap.RenderTransform = scale;

			ImageBrush background = new ImageBrush();
            background.ImageSource = new BitmapImage(Toolbar.Background);
			m_toolbar.Background = background;
			
			m_leftArrowImage = new BitmapImage(Toolbar.LeftArrow);
			m_rightArrowImage = new BitmapImage(Toolbar.RightArrow);
            m_fullScreenImage = new BitmapImage(Toolbar.FullscreenIcon);
            m_normalScreenImage = new BitmapImage(Toolbar.NormalIcon);

			m_nextButton.Source = m_rightArrowImage;
			m_nextButton.Stretch = Stretch.None;
			m_nextButton.Margin = new Thickness(0, 5, 0, 5);
			TouchInputManager.AddTouchContactDownHandler(m_nextButton, NextButton_TouchContactDown);
			TouchInputManager.AddTouchContactUpHandler(m_nextButton, NextButton_TouchContactUp);

			m_previousButton.Source = m_leftArrowImage;
			m_previousButton.Stretch = Stretch.None;
			m_previousButton.Margin = new Thickness(0, 5, 0, 5);
			TouchInputManager.AddTouchContactDownHandler(m_previousButton, PreviousButton_TouchContactDown);
			TouchInputManager.AddTouchContactUpHandler(m_previousButton, PreviousButton_TouchContactUp);

            m_fullScreenButton.Source = m_fullScreenImage;
            m_fullScreenButton.Stretch = Stretch.None;
            m_fullScreenButton.Margin = new Thickness(0, 5, 0, 5);
            TouchInputManager.AddTouchContactDownHandler(m_fullScreenButton, FullScreenButton_TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(m_fullScreenButton, FullScreenButton_TouchContactUp);

			// The toolbar learns about full-screen changes through this static event, whether or
			// not its own button started the change.
			mivaVel.Table.TableManager.FullScreenChanged += new EventHandler(Content_FullScreenChanged);

			// Child order sets the on-screen order from top to bottom: previous, full-screen,
			// next.
			m_toolbar.Children.Add(m_previousButton);
			m_toolbar.Children.Add(m_fullScreenButton);
			m_toolbar.Children.Add(m_nextButton);

			Children.Add(m_topCap);
			Children.Add(m_toolbar);
			Children.Add(m_bottomCap);

			HorizontalAlignment = HorizontalAlignment.Left;
			VerticalAlignment = VerticalAlignment.Center;

            // Next and previous start hidden until the owner enables them through the properties.
            IsNextButtonEnabled = false;
            IsPreviousButtonEnabled = false;
		}
		#endregion

        #region Public properties
		/// <summary>
		/// Disabling collapses the whole toolbar instead of graying it out; setting true makes it
		/// visible again.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return m_bIsEnabled;
			}

			set
			{
				m_bIsEnabled = value;

				if (m_bIsEnabled)
				{
					Visibility = Visibility.Visible;
				}
				else
				{
					Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Collapsed rather than Hidden, so the remaining buttons close up the space.
		/// </summary>
		public bool IsNextButtonEnabled
		{
			get
			{
				return m_bIsNextButtonEnabled;
			}

			set
			{
				m_bIsNextButtonEnabled = value;

				if (m_bIsNextButtonEnabled)
				{
					m_nextButton.Visibility = Visibility.Visible;
				}
				else
				{
					m_nextButton.Visibility = Visibility.Collapsed;
				}
			}
		}

		public bool IsPreviousButtonEnabled
		{
			get
			{
                return m_bIsPreviousButtonEnabled;
			}

			set
			{
                m_bIsPreviousButtonEnabled = value;

                if (m_bIsPreviousButtonEnabled)
				{
                    m_previousButton.Visibility = Visibility.Visible;
				}
				else
				{
                    m_previousButton.Visibility = Visibility.Collapsed;
				}
			}
		}

        public bool IsFullScreenButtonEnabled
        {
            get
            {
                return m_bIsFullScreenButtonEnabled;
            }

            set
            {
                m_bIsFullScreenButtonEnabled = value;

                if (m_bIsFullScreenButtonEnabled)
                {
                    m_fullScreenButton.Visibility = Visibility.Visible;
                }
                else
                {
                    m_fullScreenButton.Visibility = Visibility.Collapsed;
                }
            }
        }
		#endregion

        #region Event handlers
		/// <summary>
		/// Capture ties the contact to this button, and the matching up handler relies on that.
		/// </summary>
		void NextButton_TouchContactDown(object sender, TouchContactEventArgs e)
		{
			e.TouchContact.Capture(m_nextButton);
		}

		/// <summary>
		/// The event fires only if the contact is still captured by this button when it lifts.
		/// </summary>
		void NextButton_TouchContactUp(object sender, TouchContactEventArgs e)
		{
			if (m_nextButton == e.TouchContact.CapturedElement)
			{
				if (NextButtonClick != null)
				{
					NextButtonClick(this, new EventArgs());
				}
			}
		}

		void PreviousButton_TouchContactDown(object sender, TouchContactEventArgs e)
		{
			e.TouchContact.Capture(m_previousButton);
		}

		void PreviousButton_TouchContactUp(object sender, TouchContactEventArgs e)
		{
			if (m_previousButton == e.TouchContact.CapturedElement)
			{
				if (PreviousButtonClick != null)
				{
					PreviousButtonClick(this, new EventArgs());
				}
			}
		}

        void FullScreenButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(m_fullScreenButton);
        }

        void FullScreenButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            if (m_fullScreenButton == e.TouchContact.CapturedElement)
            {
                // Only the shared flag is toggled here; the icon swap waits for
                // Content_FullScreenChanged.
                mivaVel.Table.TableManager.IsFullScreen = !mivaVel.Table.TableManager.IsFullScreen;
            }
        }

        /// <summary>
        /// The full-screen icon is shown in normal mode and the normal-screen icon in full-screen
        /// mode, so the button shows the state it will switch to.
        /// </summary>
        void Content_FullScreenChanged(object sender, EventArgs e)
        {
            if (mivaVel.Table.TableManager.IsFullScreen)
            {
                this.m_fullScreenButton.Source = this.m_normalScreenImage;
            }
            else
            {
                this.m_fullScreenButton.Source = this.m_fullScreenImage;
            }
        }
		#endregion
	}
}
