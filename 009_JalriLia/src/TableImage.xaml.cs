using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace JalriLia
{
    /// <summary>
    /// A Silverlight UserControl that is, essentially, a styled Image control
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <c>JalriLia.TableImage</c> subclasses the Silverlight
    /// <c>UserControl</c> class to implement a styled wrapper for an image 
    /// control.
    /// </para>
    /// </remarks>
    public partial class TableImage : UserControl
    {
        #region Event handling

        /// <summary>
        /// The event that is raised when the image fails to load correctly.
        /// </summary>
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        #endregion

        #region Initialization

        /// <summary>
        /// Create a new instance of the TableImage control.
        /// </summary>
        public TableImage()
        {
            // The named children in the XAML must exist before RegisterImageEvents subscribes to
            // mainImage, so this call has to come first.
            InitializeComponent();

            // Wire up any child control events.
            RegisterImageEvents();
        }

        /// <summary>
        /// Add any necessary events for the contained image control to see and act on.
        /// </summary>
        /// <remarks>The class will wire up events to capture when the image size changes and when it has finished loading 
        /// or if it fails to load. Handling the ImageFailed event provides an opportunity to replace the image with 
        /// an alternate image, if one is available, that displays a message to the user.
        /// </remarks>
        private void RegisterImageEvents()
        {
            // ImageFailed is forwarded unchanged to this control's own ImageFailed event so
            // consumers can react without reaching the inner Image.
            this.mainImage.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(mainImagemainImageFailed);
            // The image's ActualWidth and ActualHeight only become meaningful once it has opened,
            // so the stretch rule is computed again at that point.
            this.mainImage.ImageOpened += new EventHandler<RoutedEventArgs>(mainImage_ImageLoaded);

            // UpdateStretchRule itself sets mainImage.Height or Width, which raises SizeChanged
            // and runs the rule again; the rule then settles on the same values.
            this.mainImage.SizeChanged += new SizeChangedEventHandler(mainImage_SizeChanged);
        }

        #endregion

        #region Properties
  
        /// <summary>
        /// NaN means no height has been resolved yet. The first non-NaN result is cached and only
        /// the Height setter replaces it afterwards.
        /// </summary>
        private double m_controlHeight = double.NaN;
        /// <summary>
        /// Gets the height of the control.
        /// </summary>
        private double ControlHeight
        {
            get
            {
                // Once a value is cached, a later layout change to ActualHeight is not picked up
                // here.
                if (Double.IsNaN(m_controlHeight))
                {
                    // An explicit Height wins over the laid-out ActualHeight. A zero ActualHeight
                    // is ignored, so the value stays NaN until layout gives a positive size.
                    if (!double.IsNaN(Height)) 
                    {
                        m_controlHeight = Height;
                    }
                    else if (ActualHeight > 0)
                    {
                        m_controlHeight = this.ActualHeight;
                    }
                    
                }

                return m_controlHeight;
            }
        }

        /// <summary>
        /// Unlike the height, the width is resolved again on every read. The field only keeps the
        /// last value when neither Width nor a positive ActualWidth is available.
        /// </summary>
        private double m_controlWidth = double.NaN;
        /// <summary>
        /// Gets the width of the control.
        /// </summary>
        public double ControlWidth
        {
            get
            {

                // An explicit Width wins over the laid-out ActualWidth, as it does for the height.
                if (!double.IsNaN(Width))
                {
                    m_controlWidth = Width;
                }
                else if(ActualWidth > 0)
                {
                    m_controlWidth = this.ActualWidth;
                }

                return m_controlWidth;
            }
        }

        /// <summary>
        /// Gets or sets the height of the image control.
        /// </summary>
        /// <value>A <see cref="System.Double"/> value representing the height of the image control.</value>
        /// <remarks>The value must be greater than or equal to zero. The default value is <b>NaN</b>.</remarks>
        public new double Height
        {
            get { return base.Height; }
            set 
            {
                base.Height = value; 
                // The cache is refreshed here because the ControlHeight getter never overwrites a
                // value it has already resolved.
                m_controlHeight = value;
                // The stretch rule is reapplied as soon as the size changes.
                UpdateStretchRule();
            }
        }

        /// <summary>
        /// Gets or sets the width of the image control.
        /// </summary>
        /// <value>A <see cref="System.Double"/> value representing the width of the image control.</value>
        /// <remarks>The value must be greater than or equal to zero. The default value is <b>NaN</b>.</remarks>
        public new double Width
        {
            get { return base.Width; }
            set 
            { 
                base.Width = value; 
                // The width is also written to the field so it matches the value last set.
                m_controlWidth = value;
                UpdateStretchRule();
            }
        }

        /// <summary>
        /// Gets or sets the source for the image.
        /// </summary>
        /// <value>An <see cref="ImageSource"/> value that is the source for the <c>Image</c> control.</value>
        public ImageSource Source
        {
            get { return mainImage.Source; }
            set 
            { 
                mainImage.Source = value;
                // A new image can need a different stretch. UpdateStretchRule returns early while
                // the source is null.
                UpdateStretchRule();
            }
        }

        private bool m_canUpdateStretchRule = true;
        /// <summary>
        /// Gets or sets a value that describes how an <c>Image</c> should be stretced to fill the destination rectangle.
        /// </summary>
        /// <value>The stretch to use for the image. The default value is <see cref="Stretch.Uniform"/></value>
        public Stretch Stretch
        {
            get { return mainImage.Stretch; }
            set 
            { 
                mainImage.Stretch = value;
                // Setting Stretch directly turns off the automatic rule for good; nothing in this
                // class sets the flag back to true.
                m_canUpdateStretchRule = false;
            }
        }

        #endregion

        #region UI Interaction

        /// <summary>
        /// Handles the SizeChanged event for the main image control.
        /// </summary>
        /// <param name="sender">The sending control.</param>
        /// <param name="e">Any exceptional event case handling details.</param>
        /// <remarks>On this event we set the stretch rule that we want to use for the underlying image.</remarks>
        void mainImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateStretchRule();
        }

        /// <summary>
        /// Handles the ImageOpened event for the main image control.
        /// </summary>
        /// <param name="sender">The sending control.</param>
        /// <param name="e">Any exceptional event case handling details.</param>
        /// <remarks>On this event we set the stretch rule that we want to use for the underlying image.</remarks>
        void mainImage_ImageLoaded(object sender, RoutedEventArgs e)
        {
            UpdateStretchRule();
        }

        /// <summary>
        /// Handles the ImageFailed event for the main image control.
        /// </summary>
        /// <param name="sender">The sending control.</param>
        /// <param name="e">Any exceptional event case handling details.</param>
        /// <remarks>On this event we notify any bound event handlers that something about loading the image has gone wrong.</remarks>
        void mainImagemainImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // The handler is raised only when at least one subscriber is attached.
            if (ImageFailed != null)
            {
                ImageFailed(sender, e);
            }
        }

        private double ActualImageHeight
        {
            get
            {
                return this.mainImage.ActualHeight;
            }
        }

        private double ActualImageWidth
        {
            get
            {
                return this.mainImage.ActualWidth;
            }
        }

        /// <summary>
        /// Handles the actual adjustment of the stretch rule for the image.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The method will correctly set the Stretch rule for the image depending on the relative size
        /// of the image and the relative value of the Height and Width properties.
        /// </para>
        /// <para>
        /// If the image is smaller than the specified control Height or Width properties then we actually want the image 
        /// to <i>grow</i> to fill the control Height or Width. So we allow this to happen with this check.
        /// </para>
        /// </remarks>
        private void UpdateStretchRule()
        {
            // can we update the stretch rule, this will be false if the 
            // Stretch property is set directly by a consumer
            if(!m_canUpdateStretchRule)
            {
                // A Stretch set by a consumer is never overwritten.
                return;
            }  
            // we need to have an image
            if (mainImage.Source == null)
            {
                // Without a source there are no image dimensions to compare against.
                return;
            }
            // and the control needs to have a height or a width
            if(double.IsNaN(ControlHeight) && double.IsNaN(ControlWidth))
            {
                // With neither dimension known there is nothing to size the image to.
                return;
            }

            // If the control is larger than the image along the known dimensions, the image is
            // shown at its natural size. Otherwise it is scaled uniformly to fit.
            if ((!double.IsNaN(ControlHeight) && ControlHeight > ActualImageHeight && !double.IsNaN(ControlHeight) && ControlWidth > ActualImageWidth) ||
                (!double.IsNaN(ControlHeight) && ControlHeight > ActualImageHeight && double.IsNaN(ControlWidth)) ||
                (double.IsNaN(ControlHeight) && !double.IsNaN(ControlWidth) && ControlWidth > ActualImageWidth))
            {
                // Stretch.None keeps the image's own pixels, with no enlargement.
                mainImage.Stretch = Stretch.None;
            }
            else
            {
                // Uniform keeps the aspect ratio while scaling the image down to fit.
                mainImage.Stretch = Stretch.Uniform;
            }

            // Only one dimension of the inner image is set, so the other follows from the aspect
            // ratio.
            if (!double.IsNaN(ControlHeight) )
            {
                if (!double.IsNaN(ControlWidth) )
                {

                    // When both control dimensions are known, the image's longer side is bound to
                    // the matching control dimension; a square image is bound by width.
                    if ((ActualImageHeight > ActualImageWidth))
                    {
                        mainImage.Height = ControlHeight;
                    }
                    else
                    {
                        mainImage.Width = ControlWidth;
                    } 


                }
                else
                {
                    // image has height and width and control has height.
                        mainImage.Height = ControlHeight;

                }
            }
            else if (ActualImageWidth > ActualImageHeight)
            {
                        // When only the control width is known and the image is wider than it is
                        // tall, the image takes that width.
                        mainImage.Width = ControlWidth;
                    }
            else
            {
                // Example: an image 100 wide and 200 tall gives a ratio of 0.5.
                double ratio =  ActualImageWidth / ActualImageHeight;

                // Continuing the example, a control width of 300 gives an image height of 300 /
                // 0.5 = 600.
                mainImage.Height = ControlWidth / ratio;
            }


        }

        #endregion
    }
}
