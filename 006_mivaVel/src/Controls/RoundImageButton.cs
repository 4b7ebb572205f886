/*
 * Shows a round touch button built from one canvas that stacks a glow rectangle, an icon image, a
 * glass overlay, an image holding curved label text and a centered text block that starts hidden.
 * A touch down on the icon captures the contact and swaps the glass and glow to their pressed
 * brushes; the matching touch up restores them, raises Click and releases the capture. Size
 * changes lay out every layer as a fraction of the control size and resize the curved text
 * renderer. Rendering the curved label waits for Loaded: calls made earlier only set a flag that
 * OnLoaded acts on.
 */
using mivaVel.Extensions;
using mivaVel.Input;
using static mivaVel.Resources.ImageLibrary.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using ImageLibrary = mivaVel.Resources.ImageLibrary;

namespace mivaVel.Controls
{
    /// <summary>
    /// A button is an image with text underneath it
    /// </summary>
    public class RoundImageButton : UserControl
    {
        #region Fields
        /// <summary>
        /// Width and Height both start at this value, so a new button is square at 175 until a size
        /// change arrives.
        /// </summary>
        private const int BUTTON_RADIUS = 175;
        private const int CENTER_TEXT_SIZE = 30;
        private const int CENTER_TEXT_X = 62;
        private const int CENTER_TEXT_Y = 65;
        private const int CENTER_TEXT_W = 50;
        private const int CENTER_TEXT_H = 45;
        /// <summary>
        /// Glow and glass take 85% of each dimension, centered: at 175 wide they are 148.75 wide
        /// with a left offset of 175 * 0.15 / 2 = 13.125.
        /// </summary>
        private const double glowSize = 0.85;
        /// <summary>
        /// The icon takes 70%, centered: at 175 wide it is 122.5 wide with a left offset of 26.25.
        /// </summary>
        private const double iconSize = 0.7;
        private const double blurSize = 5d;
        private const double blurInTime = 0.5;
        private const double blurRemainTime = 1.0;
        private const double blurOutTime = 0.5;

        private const double glowEffectSize = 27d;

        //class properties
        private Canvas m_canvas = new Canvas();
        private Rectangle m_glow = new Rectangle();
        private TextBlock m_centerTextBlock = new TextBlock();
        private Rectangle m_glass = new Rectangle();
        private Image m_icon = new Image();
        private Image m_label = new Image();

        private CurvedText m_curve = new CurvedText();

        private string m_text = "";

        /// <summary>
        /// These brushes are static, so every button shares one set, created by the first
        /// instance's constructor.
        /// </summary>
        private static ImageBrush m_brushMask;
        private static ImageBrush m_brushGlassUp;
        private static ImageBrush m_brushGlassDown;
        private static ImageBrush m_brushGlowUp;
        private static ImageBrush m_brushGlowDown;

        /// <summary>
        /// Set when a label render is requested before Loaded, so that OnLoaded can render it once.
        /// </summary>
        private bool m_invalid = false;
        private bool m_loaded = false;

        #endregion

        #region Events
        public event TouchContactEventHandler
            Click;
        #endregion

        /// <summary>
        /// The touch handlers sit only on the icon; the glow, glass and label layers are made
        /// hit-test invisible in InitializeComponents, so touches on them reach the icon
        /// underneath.
        /// </summary>
        public RoundImageButton()
        {
            //Grab down/up events
            TouchInputManager.AddTouchContactDownHandler(m_icon, OnTouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(m_icon, OnTouchContactUp);
            SizeChanged += OnSizeChanged;
            Loaded += OnLoaded;
            //Systemic initalizations
            Width = BUTTON_RADIUS;
            Height = BUTTON_RADIUS;
			
			// Resources must come first, because InitializeComponents assigns the static up
			// brushes as fills; on the first instance they would still be null otherwise.
			InitializeResources();
            InitializeComponents();
			
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (m_invalid)
            {
                RenderCurvedLabel();
            }
            m_loaded = true;
        }

        /// <summary>
        /// Runs after layout. Each layer is placed from the new size, so a button resized to 200
        /// gets a 170-wide glow and a 140-wide icon.
        /// </summary>
        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Width = e.NewSize.Width;
            Height = e.NewSize.Height;

            m_canvas.Width = Width;
            m_canvas.Height = Height;

            m_label.Width = Width;
            m_label.Height = Height;

            //Size the outline
            Canvas.SetLeft(m_glow, Width * (1 - glowSize) / 2);
            Canvas.SetTop(m_glow, Height * (1 - glowSize) / 2);

            m_glow.Width = Width * glowSize;
            m_glow.Height = Height * glowSize;

            Canvas.SetLeft(m_glass, Width * (1 - glowSize) / 2);
            Canvas.SetTop(m_glass, Height * (1 - glowSize) / 2);

            m_glass.Width = Width * glowSize;
            m_glass.Height = Height * glowSize;

            Canvas.SetLeft(m_icon, Width * (1 - iconSize) / 2);
            Canvas.SetTop(m_icon, Height * (1 - iconSize) / 2);

            m_icon.Width = Width * iconSize;
            m_icon.Height = Height * iconSize;

            // The curve renderer works on a square twice the larger side, for example 350 for a
            // 175 button.
            m_curve.Size = (int)(2 * Math.Max(Width, Height));
            SetFontScale();
            InvalidateCurvedLabel();
        }
        /// <summary>
        /// The font size is the renderer size divided by a divisor that grows with text length: up
        /// to 26 characters uses 24, 27–29 uses 28, 30–32 uses 31, and 33 or more uses 36. With a
        /// renderer size of 360, short text gets 360 / 24 = 15 and long text gets 360 / 36 = 10.
        /// </summary>
        private void SetFontScale()
        {
            var desiredFontSize = 24;
            if(m_text.Length > 26)
            {
                desiredFontSize = 28; //2 lines
            }
            if(m_text.Length > 29)
            {
                desiredFontSize = 31; //2 lines
            }
            if(m_text.Length > 32)
            {
                desiredFontSize = 36;// 3 lines
            }

            m_curve.FontSize = m_curve.Size/desiredFontSize;
            m_curve.ShadowSize = m_curve.Size;
        }
        private void InitializeComponents()
        {
            //Iitialize effects
            BuildEffect();

            //Set categortical properties
            m_icon.Stretch = Stretch.Fill;
            // The icon is clipped to the round shape by an opacity mask made from the Mask image.
            m_icon.OpacityMask = ImageLibrary.Controls.RoundImageButton.Mask.CreateImageBrush();
            //Set outline properties
            m_glow.Stretch = Stretch.UniformToFill;
            m_glow.Fill = m_brushGlowUp;
            m_glow.IsHitTestVisible = false;


            m_glass.Stretch = Stretch.UniformToFill;
            m_glass.Fill = m_brushGlassUp;
            m_glass.IsHitTestVisible = false;


            //Create the label
            m_label.Stretch = Stretch.UniformToFill;
            m_label.IsHitTestVisible = false;


            //Add all
            m_canvas.Children.Add(m_glow);
            m_canvas.Children.Add(m_icon);
            m_canvas.Children.Add(m_glass);
            m_canvas.Children.Add(m_label);
            //Add the text block in the same position as the real label
            m_centerTextBlock.Visibility = Visibility.Collapsed;
            m_centerTextBlock.TextAlignment = TextAlignment.Center;
            m_centerTextBlock.FontSize = 30;
            m_centerTextBlock.VerticalAlignment = VerticalAlignment.Center;
            m_centerTextBlock.Foreground = new SolidColorBrush(Colors.White);
            // The center text block uses fixed coordinates and sizes, so it does not follow
            // OnSizeChanged.
            Canvas.SetLeft(m_centerTextBlock, CENTER_TEXT_X);
            Canvas.SetTop(m_centerTextBlock, CENTER_TEXT_Y);
            m_centerTextBlock.Width = CENTER_TEXT_W;
            m_centerTextBlock.Height = CENTER_TEXT_H;
            m_canvas.Children.Add(m_centerTextBlock);

            //Add the canvas
            Content = m_canvas;

        }

        private void BuildEffect()
        {
        }

        private void InitializeResources()
        {

            // Each null check means a brush is built once and is then reused by every later
            // instance.
            if (m_brushMask == null)
            {
                m_brushMask = ImageLibrary.Controls.RoundImageButton.Mask.CreateImageBrush();
            }

            if (m_brushGlassUp == null)
            {
    			m_brushGlassUp = ImageLibrary.Controls.RoundImageButton.GlassOverlay.CreateImageBrush();
            }

            if (m_brushGlassDown == null)
            {
                m_brushGlassDown = ImageLibrary.Controls.RoundImageButton.GlassOverlayDown.CreateImageBrush();
            }

            if (m_brushGlowUp == null)
            {
                m_brushGlowUp = ImageLibrary.Controls.RoundImageButton.OuterGlow.CreateImageBrush();
            }

            if (m_brushGlowDown == null)
            {
                m_brushGlowDown = ImageLibrary.Controls.RoundImageButton.OuterGlowDown.CreateImageBrush();
            }

        }


        #region Touch Down/Up
        void OnTouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Capture marks this press as belonging to the icon; OnTouchContactUp acts only on
            // contacts captured by the icon.
            e.TouchContact.Capture(m_icon);

            m_glass.Fill = m_brushGlassDown;
            m_glow.Fill = m_brushGlowDown;
        }
        void OnTouchContactUp(object sender, TouchContactEventArgs e)
        {
            if (e.TouchContact.CapturedElement == m_icon)
            {
                m_glass.Fill = m_brushGlassUp;
                m_glow.Fill = m_brushGlowUp;

                // Click is raised only for a press that began on this icon. It runs before the
                // capture is released, so handlers still see the captured contact.
                if (Click != null)
                {
                    Click(this, e);
                }

                e.TouchContact.Release();
            }
        }

        /// <summary>
        /// Lets a caller cancel a press that is still down or moving. It restores the released look
        /// and releases the capture without raising Click.
        /// </summary>
        public void ReleaseTouchDownAnimation(TouchContact t)
        {
            if (t.CapturedElement == m_icon)
            {
                if (t.State == TouchContactState.TouchContactDown || t.State == TouchContactState.TouchContactMove)
                {
                    m_glass.Fill = m_brushGlassUp;
                    m_glow.Fill = m_brushGlowUp;
                    t.Release();
                }
            }
        }
        #endregion


        public ImageSource Source
        {
            get
            {
                return m_icon.Source;
            }
            set
            {
                m_icon.Source = value;
            }
        }


        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value;
                SetFontScale();
                this.InvalidateCurvedLabel();
            }
        }
        /// <summary>
        /// This also sets the renderer's font size, but SetFontScale replaces that value on the
        /// next text or size change.
        /// </summary>
        public new double FontSize
        {
            get
            {
                return base.FontSize;
            }

            set
            {
                base.FontSize = value;
                m_curve.FontSize = value;
                this.InvalidateCurvedLabel();
            }
        }

        /// <summary>
        /// Before Loaded this only records the request; after Loaded it renders at once.
        /// </summary>
        private void InvalidateCurvedLabel()
        {
            if (!m_loaded)
            {
                m_invalid = true;
                return;
            }
            RenderCurvedLabel();
            
        }
        private void RenderCurvedLabel()
        {
            // Empty text skips rendering, so the label image keeps whatever source it already had.
            if (m_text != string.Empty)
            {
                var label = m_curve.RenderCurvedText(m_text);
                m_label.Source = label;
            }

        }

        /// <summary>
        /// Write-only; it shows or hides the center text block.
        /// </summary>
        public Visibility InnerTextVisbility
        {
            set
            {
                m_centerTextBlock.Visibility = value;
            }
        }

        public String InnerText
        {
            get
            {
                return m_centerTextBlock.Text;
            }
            set
            {
                m_centerTextBlock.Text = value;
            }

        }
    }
}
