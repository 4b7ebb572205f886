/*
 * Shows an image button that swaps between an up picture and a down picture in response to touch,
 * and reports presses through events. The picture is an ImageBrush painted as the background of a
 * Border, which is the control's content. A touch-down captures the contact, marks the control
 * pressed, raises ButtonDown and shows the down image. The matching touch-up, handled only for a
 * contact this control captured, releases it, raises ButtonUp and then Click, and restores the up
 * image. Initialize must run before any image is set, because the image setters write to the brush
 * and border it creates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using mivaVel.Input;

namespace mivaVel.Controls
{
    public class TouchImageButton : UserControl
    {
        public event EventHandler Click;
        public event EventHandler ButtonUp;
        public event EventHandler ButtonDown;
        
        /// <summary>
        /// Decides which image setter repaints at once: UpImage while false, DownImage while true.
        /// </summary>
        private bool m_pressed = false;
        private Border m_border;
        private ImageBrush m_brush;
        private ImageSource m_imageUp;
        private ImageSource m_imageDown;
        private RotateTransform m_rotation;

        public TouchImageButton()
        {
            this.Initialize();
        }

        public TouchImageButton(BitmapImage image, double width, double height)
        {
            // The up image is assigned before the size, so its setter copies the control's size as
            // it stands then. The explicit width and height below then overwrite the border's
            // size.
            this.Initialize();
            this.UpImage = image;

            m_border.Width = width;
            m_border.Height = height;
            base.Width = width;
            base.Height = height;
        }

        public TouchImageButton(BitmapImage up, BitmapImage down)
        {
            this.Initialize();
            this.UpImage = up;
            this.DownImage = down;
        }

        public TouchImageButton(BitmapImage up, BitmapImage down, double width, double height)
        {
            this.Initialize();
            this.UpImage = up;
            this.DownImage = down;

            m_border.Width = width;
            m_border.Height = height;
            base.Width = width;
            base.Height = height;
        }

        protected void Initialize()
        {
            m_rotation = new RotateTransform();

            m_brush = new ImageBrush();
            m_brush.Stretch = Stretch.UniformToFill;

            m_border = new Border();
            this.Content = m_border;

            // Only down and up events are subscribed, so moves are not tracked.
            TouchInputManager.AddTouchContactDownHandler(this, TouchImageButton_TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(this, TouchImageButton_TouchContactUp);
        }

        private void TouchImageButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Capturing ties the later up event to this control, and the up handler checks for
            // that capture.
            e.TouchContact.Capture(this);
            m_pressed = true;

            if (null != ButtonDown)
            {
                ButtonDown(this, new EventArgs());
            }

            // Without a down image, the up image stays visible during the press.
            if (null != m_imageDown)
            {
                m_brush.ImageSource = m_imageDown;
            }

            e.Handled = true;
        }

        private void TouchImageButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Ups from contacts this control did not capture are ignored. Click fires on every
            // matching up, with no check of where the contact was lifted.
            if (Object.ReferenceEquals(this, e.TouchContact.CapturedElement))
            {
                m_pressed = false;
                e.TouchContact.Release();
                
                if (null != ButtonUp)
                {
                    ButtonUp(this, new EventArgs());
                }

                if (null != Click)
                {
                    Click(this, new EventArgs());
                }

                m_brush.ImageSource = m_imageUp;
                e.Handled = true;
            }            
        }
        
        public bool IsPressed
        {
            get { return m_pressed; }
            // Changes only the flag. The shown image stays the same until the next touch or image
            // assignment.
            set { m_pressed = value; }
        }

        public ImageSource UpImage
        {
            get { return m_imageUp; }
            set 
            { 
                m_imageUp = value;
                if(!m_pressed)
                {
                    m_brush.ImageSource = m_imageUp;
                    m_border.Width = this.Width;
                    m_border.Height = this.Height;
                    m_border.Background = m_brush;
                }      
            }
        }

        public ImageSource DownImage
        {
            get { return m_imageDown; }
            set 
            {            
                m_imageDown = value;         
                // Setting the down image while not pressed only stores it, and it first appears on
                // the next touch-down.
                if(m_pressed)
                {
                    m_brush.ImageSource = m_imageDown;
                    m_border.Width = this.Width;
                    m_border.Height = this.Height;
                    m_border.Background = m_brush;
                }           
            }
        }

        public Stretch Stretch
        {
            get { return m_brush.Stretch; }
            // The default is UniformToFill, set in Initialize.
            set { m_brush.Stretch = value; }
        }

        public void SetScaleTransform(double scaleX, double scaleY)
        {
            ScaleTransform t = new ScaleTransform();
            t.ScaleX = scaleX;
            t.ScaleY = scaleY;
            // Each call replaces the border's render transform with a new scale.
            m_border.RenderTransform = t;
        }
    }
}
