/*
 * Hosts a fixed 1024x768 design surface and fits it to the screen with a centred ScaleTransform
 * once a background image is known. Elements added through Children go into an inner canvas.
 * Background_Loaded attaches that canvas again and paints it with the loaded image, or with a
 * default resource image loaded asynchronously, or with a built-in green image.
 * ApplyStretchOrScale then picks scale factors, stores recovery factors from Display and reports
 * the background size, and PostBackgroundLoaded runs last as a subclass hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using mivaVel.Table;
using mivaVel.Table.Utilities;

namespace mivaVel.Controls
{
    using Content;
    using Resources;

    public class TableApplicationManager : Canvas
    {
        public const int WIDTH = 1024;
        public const int HEIGHT = 768;
        public const string CONFIG_FILE = "config.xml";

        // used if no background is specified
        protected Uri m_defaultBackground;

        public Uri DefaultBackground
        {
            get { return m_defaultBackground; }
            set { m_defaultBackground = value; }
        }

        /// <summary>
        /// Hides Canvas.Children, so callers add elements to the inner canvas that carries the
        /// background; the outer canvas's own children are reached only through base.Children.
        /// </summary>
        public UIElementCollection Children
        {
            get { return m_MainCanvas.Children; }
        }

        /// <summary>
        /// Both recovery factors stay 1 until ApplyStretchOrScale replaces them with Display's
        /// values for the chosen on-screen size.
        /// </summary>
        protected double m_HorizontalRecovery;
        public double HorizontalRecovery
        {
            get { return m_HorizontalRecovery; }
        }

        protected double m_VerticalRecovery;
        public double VerticalRecovery
        {
            get { return m_VerticalRecovery; }
        }

        protected ScaleTransform m_ScaleTransform;
        public ScaleTransform ScaleTransform
        {
            get { return m_ScaleTransform; }
        }

        private Canvas m_MainCanvas = new Canvas();

        public TableApplicationManager()
        {
            m_HorizontalRecovery = 1;
            m_VerticalRecovery = 1;

            // Pinning min and max to the same values locks layout to the design size, so on-screen
            // size comes only from the render transform, which is centred at 512,384, the middle
            // of that size.
            MinWidth = WIDTH;
            MinHeight = HEIGHT;
            MaxWidth = WIDTH;
            MaxHeight = HEIGHT;

            m_ScaleTransform = new ScaleTransform();
            m_ScaleTransform.CenterX = 512;
            m_ScaleTransform.CenterY = 384;

            RenderTransform = m_ScaleTransform;
        }

        protected virtual void PostBackgroundLoaded()
        {
        }

        /// <summary>
        /// The inner canvas is removed first when already attached, because adding an element that
        /// already has this parent throws; on first attachment it is sized by the current scale
        /// instead.
        /// </summary>
        protected void Background_Loaded(object sender, ContentEventArgs e)
        {
            if (base.Children.Contains(m_MainCanvas))
                base.Children.Remove(m_MainCanvas);
            else
            {
                this.m_MainCanvas.Width = ScaleTransform.ScaleX * WIDTH;
                this.m_MainCanvas.Height = ScaleTransform.ScaleY * HEIGHT;
            }

            BitmapImage bi = e.Content as BitmapImage;
            base.Children.Add(m_MainCanvas);
            if (bi == null)
            {
                // A missing or non-bitmap result falls back to the default resource image; this
                // method then returns and OnResourceBackgroundLoaded finishes the setup. Without a
                // default, the built-in green image is used.
                if (m_defaultBackground != null)
                {
                    ResourceHelper.LoadImageFromResources(m_defaultBackground,  OnResourceBackgroundLoaded);
                    return;
                }
                
                bi = new BitmapImage(ImageLibrary.Backgrounds.Green);
            }

            ImageBrush b = new ImageBrush();
            b.ImageSource = bi;
            b.Stretch = Stretch.Fill;

            m_MainCanvas.Background = b;

            SetValue(BackgroundProperty, new SolidColorBrush(Colors.White));

            Width = ScaleTransform.ScaleX * WIDTH;
            Height = ScaleTransform.ScaleY * HEIGHT;

            ApplyStretchOrScale(bi.PixelWidth, bi.PixelHeight);
            PostBackgroundLoaded();
        }

        /// <summary>
        /// Sender must be the loaded BitmapImage or the cast throws; unlike Background_Loaded, this
        /// paints the control's own Background rather than the inner canvas.
        /// </summary>
        public void OnResourceBackgroundLoaded(object sender, EventArgs e)
        {
            BitmapImage bg = (BitmapImage)sender;

            ImageBrush b = new ImageBrush();
            b.ImageSource = bg;
            b.Stretch = Stretch.Fill;

            Background = b;

            ApplyStretchOrScale(bg.PixelWidth, bg.PixelHeight);
            PostBackgroundLoaded();
        }

        public void ApplyStretchOrScale(int backgroundWidth, int backgroundHeight)
        {
            bool stretch = false;
            double screenWidth = 0;
            double screenHeight = 0;

            // first determine ratios (just to make sure there is no discrepancy)
            // e.g. the provided background is actually 1024x764 yet we assume the ratios
            // to be the same as 1024x768
            if (((backgroundWidth * Display.GetScreenHeight()) / (backgroundHeight * Display.GetScreenWidth())) == 1)
                stretch = true;
                // then determine if we are stretching or scaling
            else
                stretch = (TableManager.StretchOrScale == TableManager.DisplayType.Stretch);

            // When the background and screen aspect ratios agree, stretch is used whatever the
            // TableManager setting says.
            if (stretch)
            {
                screenWidth = Display.GetScreenWidth();
                screenHeight = Display.GetScreenHeight();

                m_ScaleTransform.ScaleX = Display.GetScreenWidth() / WIDTH;
                m_ScaleTransform.ScaleY = Display.GetScreenHeight() / HEIGHT;
            }
            else
            {
                // Scale mode keeps the background aspect, and the height is derived from width
                // 1024 in integer arithmetic: a 1280x1024 background gives 1024*1024/1280 = 819.
                // On a 1920x1080 screen, scaleX = 1.875 and scaleY = 1080/819 ≈ 1.319, so minscale
                // ≈ 1.319. ScaleY then becomes 1.319 * 819/768 = 1.40625, which fills the screen
                // height.
                screenWidth = WIDTH;
                screenHeight = WIDTH * backgroundHeight / backgroundWidth;

                // Compute what the scale ratios would be for width to height.
                double scaleX = Display.GetScreenWidth() / screenWidth;
                double scaleY = Display.GetScreenHeight() / screenHeight;

                // Find the smallest scale ratio of the two so the application will fit within the screen.
                double minscale = Math.Min(scaleX, scaleY);

                // Set the matrix
                m_ScaleTransform.ScaleX = minscale;
                m_ScaleTransform.ScaleY = minscale * (screenHeight / HEIGHT);
            }

           

            m_HorizontalRecovery = Display.GetHorizontalStretchRecovery(screenWidth, WIDTH, screenHeight, HEIGHT);
            m_VerticalRecovery = Display.GetVerticalStretchRecovery(screenWidth, WIDTH, screenHeight, HEIGHT);

            Display.SetBackgroundSize(backgroundWidth, backgroundHeight, false);
        }
    }
}
