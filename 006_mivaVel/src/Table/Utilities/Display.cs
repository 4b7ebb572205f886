using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace mivaVel.Table.Utilities
{
    /// <summary>
    /// Static methods for simplifying screen related operations.
    /// </summary>
    public class Display
    {
        /// <summary>
        /// Screen resolution presets.
        /// </summary>
        public enum AspectRatio
        {
            /// <summary>
            /// 4:3
            /// </summary>
            Standard,
            /// <summary>
            /// 16:9
            /// </summary>
            Widescreen,
            /// <summary>
            /// Detect the ratio at runtime.
            /// </summary>
            AutoDetect
        }

        /// <summary>
        /// Holds the width and height provided by IndexSD.html
        /// </summary>
        public class StartupData
        {
            /// <summary>
            /// These are the keys read from the host's init parameters.
            /// </summary>
            const string kWidth = "width";
            const string kHeight = "height";
            const string kScale = "scale";
            const int kFullHDWidth = 1920;
            const int kFullHDHeight = 1080;
            const int kFullSDWidth = 1024;
            const int kFullSDHeight = 768;
            const int kDefaultWidth = 1024;
            const int kDefaultHeight = 768;
            /// <summary>
            /// A height of 576 is taken as the high definition request.
            /// </summary>
            const int kDefaultHDHeight = 576;
            const string kDefaultScale = "scale";
            

            int mScreenWidth;
            int mScreenHeight;
            string mScaleMode;

            public StartupData(IDictionary<String, String> initParams)
            {
                mScreenWidth = TryLoad(initParams, kWidth, kDefaultWidth);
                mScreenHeight = TryLoad(initParams, kHeight, kDefaultHeight);
                // A missing scale key gives "scale", which parses as DisplayType.Scale.
                mScaleMode = TryLoad(initParams, kScale, kDefaultScale);  
              
                try
                {
                    // Parsing ignores case, so "Stretch" and "stretch" both work.
                    TableManager.StretchOrScale =
                        (TableManager.DisplayType)
                        Enum.Parse(typeof(TableManager.DisplayType), ScaleMode, true);
                }
                catch (ArgumentException)
                {

                    // An unknown scale name falls back to Scale.
                    TableManager.StretchOrScale = TableManager.DisplayType.Scale ;
                }

                // The loaded width is discarded: only the height picks the layout, so 576 gives
                // 1920x1080 and any other value gives 1024x768.
                if (mScreenHeight == kDefaultHDHeight)
                {
                    mScreenWidth = kFullHDWidth;
                    mScreenHeight = kFullHDHeight;
                }
                else
                {
                    mScreenWidth = kFullSDWidth;
                    mScreenHeight = kFullSDHeight;
                }

            }

            private string TryLoad(System.Collections.Generic.IDictionary<string, string> initParams, string key, string defaultValue)
            {
                if(initParams.ContainsKey(key))
                {
                    return initParams[key];
                }
                else
                {
                    return defaultValue;
                }
            }

            private int TryLoad(System.Collections.Generic.IDictionary<string, string> initParams, string key, int defaultValue)
            {
                int value;
                // A missing key returns the default without trying to parse.
                if(initParams.ContainsKey(key))
                {
                    try
                    {
                        value = Int32.Parse(initParams[key]);
                    }
                    catch (SystemException) //Handles: OverflowException, ArgumentException, and the odd FormatException
                    {
                        // A value that cannot be parsed, such as "abc" or one that overflows
                        // Int32, falls back to the default.
                        value = defaultValue;
                    }
                }
                else
                {
                    return defaultValue;
                }
                return value;

            }

            public int ScreenWidth
            {
                get { return mScreenWidth; }
                
            }
            public int ScreenHeight
            {
                get { return mScreenHeight; }
            }

            public String ScaleMode
            {
                get { return this.mScaleMode; }
            }
        }
        #region Const definitions

        /// <summary>
        /// SD definition, 4:3 at 1024 x 768
        /// </summary>
        public static Point SDDimension
        {
            // This equals 1024 x 768.
            get { return new Point(TEMPLATE_SCREEN_WIDTH, TEMPLATE_SCREEN_HEIGHT); }
        }

        /// <summary>
        /// HD definition, 16:9 at 1920 x 1080
        /// </summary>
        public static Point HDDimension
        {
            get { return new Point(1920, 1080); }
        }

        /// <summary>
        /// dimension of current display
        /// </summary>
        public static Point CurrentResolution
        {
            // This reads startup data, so SetInitParams must run first or a null reference is
            // thrown.
            get { return new Point(GetScreenWidth(), GetScreenHeight()); }
        }

        public static void SetInitParams(IDictionary<string, string> initParams)
        {
            // Each call replaces the startup data, but a cached aspect ratio is kept.
            m_StartupData = new StartupData(initParams);
        }

        /// <summary>
        /// The 4:3 exact ratio, which is 1.33333....
        /// </summary>
        public const double STANDARD_ASPECT_RATIO = 4.0 / 3.0;

        /// <summary>
        /// The 16:9 exact ratio, which is 1.77777...
        /// </summary>
        public const double WIDESCREEN_ASPECT_RATIO = 16.0 / 9.0;

        /// <summary>
        /// static backing store for the AcquireZoomFactor member
        /// </summary>
        public static double m_zoomX = DEFAULT_ZOOM_X;

        /// <summary>
        /// static backing store for the AcquireZoomFactor member
        /// </summary>
        public static double m_zoomY = DEFAULT_ZOOM_Y;

        /// <summary>
        /// Gets the current screen dimension.
        /// </summary>
        /// <returns>Screen Dimension.</returns>
        public static double GetScreenWidth()
        {
            return m_StartupData.ScreenWidth;
        }

        /// <summary>
        /// Gets the current screen dimension.
        /// </summary>
        /// <returns>Screen Dimension</returns>
        public static double GetScreenHeight()
        {
            return m_StartupData.ScreenHeight;
        }
        public static AspectRatio ScreenAspectRatio
        {
            get
            {
                // The ratio is worked out once and cached; a later change of screen size does not
                // update it.
                if (m_AspectRatio == AspectRatio.AutoDetect)
                {
                    // 1024/768 is 1.3333 and counts as Standard; 1920/1080 is 1.7778, and any
                    // ratio that is not 4:3 counts as Widescreen.
                    if (Math.Abs(((GetScreenWidth()/GetScreenHeight())) - STANDARD_ASPECT_RATIO) < 0.001)
                    {
                        m_AspectRatio = AspectRatio.Standard;
                    }
                    else
                    {
                        m_AspectRatio = AspectRatio.Widescreen;
                    }
                }
                return m_AspectRatio;
            }
        }

        public static AspectRatio ScreenAspectRadio // Do not use - deprecated
        {
            get
            {
                return ScreenAspectRatio;
            }
        }

        /// <summary>
        /// Gets the horizontal stretch recovery.
        /// </summary>
        /// <param name="targetWidth">Width of the target.</param>
        /// <param name="sourceWidth">Width of the source.</param>
        /// <param name="targetHeight">Height of the target.</param>
        /// <param name="sourceHeight">Height of the source.</param>
        /// <returns>horizontal strech recovery</returns>
        public static double GetHorizontalStretchRecovery(double targetWidth, double sourceWidth, double targetHeight, double sourceHeight)
        {
            // For example, a 1920x1080 target over a 1024x768 source gives Xs 1.875 and Ys 1.406.
            double Xs = targetWidth / sourceWidth;
            double Ys = targetHeight / sourceHeight;

            double hx = 1.0;
            if (Xs > Ys)
            {
                // For that example the ratio is 1080*1024/(1920*768), or 0.75, which narrows X so
                // it matches the smaller Y scale.
                double ratio = targetHeight * sourceWidth / (targetWidth * sourceHeight);
                hx = ratio;
            }
            // The result is 1.0 unless the width is stretched more than the height.
            return hx;
        }

        /// <summary>
        /// Gets the vertical stretch recovery.
        /// </summary>
        /// <param name="targetWidth">Width of the target.</param>
        /// <param name="sourceWidth">Width of the source.</param>
        /// <param name="targetHeight">Height of the target.</param>
        /// <param name="sourceHeight">Height of the source.</param>
        /// <returns>vertical strech recovery</returns>
        public static double GetVerticalStretchRecovery(double targetWidth, double sourceWidth, double targetHeight, double sourceHeight)
        {
            double Xs = targetWidth / sourceWidth;
            double Ys = targetHeight / sourceHeight;

            double vy = 1.0;
            if (Xs < Ys)
            {
                // The result is below 1 only when the height is stretched more than the width;
                // otherwise it stays 1.0.
                double ratio = targetWidth * sourceHeight / (targetHeight * sourceWidth);
                vy = ratio;
            }
            return vy;
        }

        private static ScaleTransform m_ScaleTransform = new ScaleTransform();

        /// <summary>
        /// Gets the new screen scale transform after applying stretch or scale.
        /// </summary>
        /// <param name="backgroundWidth">Width of the background.</param>
        /// <param name="backgroundHeight">Height of the background.</param>
        /// <returns>m_ScaleTransform (in the static class Display)</returns>
        public static ScaleTransform ApplyStretchOrScale(int backgroundWidth, int backgroundHeight)
        {
            bool bScaleMode;
            // A background with the same aspect as the screen always takes the direct-fit branch.
            if (backgroundWidth*GetScreenHeight()/(backgroundHeight*GetScreenWidth()) == 1.0)
            {
                // no need to scale if the backgrounds with both sides matched, the the screen
                bScaleMode = true;
            }
            else
            {
                // The flag is true for Stretch, so the true branch fills the screen on each axis
                // separately.
                bScaleMode = (TableManager.StretchOrScale == TableManager.DisplayType.Stretch);
            }

            double newWidth = 0;
            double newHeight= 0;

            if (!bScaleMode)
            {
                newWidth = TEMPLATE_SCREEN_WIDTH;
                // The background's aspect is kept at template width; for example, a 1024x1024
                // background gives newHeight 1024.
                newHeight = TEMPLATE_SCREEN_WIDTH*backgroundHeight/backgroundWidth;
                double Xs = GetScreenWidth()/newWidth;
                double Ys = GetScreenHeight()/newHeight;
                // The smaller factor fits the whole background on screen without cropping.
                var S = Math.Min(Xs, Ys);
                m_ScaleTransform.ScaleX = S;
                // ScaleY is expressed against the 768 template height, so content laid out at
                // 1024x768 stretches to the background's aspect.
                m_ScaleTransform.ScaleY = S*newHeight/TEMPLATE_SCREEN_HEIGHT;
            }
            else
            {
                newWidth = GetScreenWidth();
                newHeight = GetScreenHeight();
                // For example, a 1920x1080 screen gives ScaleX 1.875 and ScaleY 1.40625.
                m_ScaleTransform.ScaleX = GetScreenWidth()/TEMPLATE_SCREEN_WIDTH;
                m_ScaleTransform.ScaleY = GetScreenHeight()/TEMPLATE_SCREEN_HEIGHT;
            }
            // The recovery values are measured against the 1024x768 template and kept for later
            // reads.
            m_HorizontalRecovery = GetHorizontalStretchRecovery(newWidth,TEMPLATE_SCREEN_WIDTH,newHeight,TEMPLATE_SCREEN_HEIGHT);
            m_VerticalRecovery = GetVerticalStretchRecovery(newWidth,TEMPLATE_SCREEN_WIDTH,newHeight,TEMPLATE_SCREEN_HEIGHT);
            return m_ScaleTransform;
        }

        /// <summary>
        /// Gets the scale transform.
        /// </summary>
        /// <value>The scale transform.</value>
        public static ScaleTransform ScaleTransform
        {
            get { return m_ScaleTransform; }
        }

        /// <summary>
        /// Gets the horizontal recovery.
        /// </summary>
        /// <value>The horizontal recovery.</value>
        public static double HorizontalRecovery
        {
            get { return m_HorizontalRecovery; }
        }

        /// <summary>
        /// Gets the vertical recovery.
        /// </summary>
        /// <value>The vertical recovery.</value>
        public static double VerticalRecovery
        {
            get { return m_VerticalRecovery; }
        }

        private static double m_HorizontalRecovery = 1.0;
        private static double m_VerticalRecovery = 1.0;

        /// <summary>
        /// The background is assumed to have size 1024 x 768.
        /// If the content has a larger size, this will return a rectangle within the content with
        /// the correct aspect ratio, to show exactly what is shown by the background.
        /// </summary>
        /// <returns>Rect with region to display</returns>
        public static Rect GetScreenRectInBackgroundCoords()
        {
            // A zero height means SetBackgroundSize has never run, so the whole template is
            // returned.
            if (m_screenRectInBackgroundCoords.Height == 0)
            {
                return new Rect(0, 0, TEMPLATE_SCREEN_WIDTH, TEMPLATE_SCREEN_HEIGHT);
            }
            else
            {
                return m_screenRectInBackgroundCoords;
            }
        }


        /// <summary>
        /// Sets the size of the background. Needed to properly implement GetScreenRectInBackgroundCoords.
        /// This overwrites the static m_screenRectInBackgroundCoords member
        /// </summary>
        /// <param name="backgroundWidth">Width of content seen in background</param>
        /// <param name="backgroundHeight">Height of content seen in background</param>
        /// <param name="bForceScale">Force scale.</param>
        public static void SetBackgroundSize(double backgroundWidth, double backgroundHeight, bool bForceScale = false)
        {
            double width = TEMPLATE_SCREEN_WIDTH;
            double height = TEMPLATE_SCREEN_HEIGHT;
            
            // In Stretch mode, unless scale is forced, the rectangle is the whole template.
            if ((TableManager.StretchOrScale != TableManager.DisplayType.Stretch) || bForceScale)
            {
                var resolutionRatio = (double)GetScreenWidth() / (double)GetScreenHeight();
                var videoRatio = backgroundWidth/backgroundHeight;
                // For example, a 16:9 screen with a 4:3 background gives width 1024*1.778/1.333,
                // or 1365.3, which is centred at x -170.7.
                if (videoRatio < resolutionRatio)
                {
                    width = width * resolutionRatio/videoRatio;
                }
                else
                {
                    // A background wider than the screen makes the rectangle taller than 768
                    // instead.
                    height = height*(1.0/resolutionRatio)/(1.0/videoRatio);
                }
            }

            var centerX = TEMPLATE_SCREEN_WIDTH/2;
            var centerY = TEMPLATE_SCREEN_HEIGHT/2;

            var halfW = width/2;
            var halfH = height/2;

            // The rectangle is always centred on the template centre (512, 384).
            m_screenRectInBackgroundCoords = new Rect(centerX - halfW, centerY - halfH, width, height);
        }

        private static Rect m_screenRectInBackgroundCoords = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Returns updated (translateX, translateY) such that the point is translated by
        /// these (possibly zero) amounts so that the center (given in background coordinates)
        /// lies within the Rect rBounds (also in background coords). Intended to be for use
        /// with GetScreenRectInBackgroundCoords. If the center lies outside rBounds it is
        /// moved so that the center is within rBounds + BoundaryOffset
        /// </summary>
        /// <param name="translateX">translate x</param>
        /// <param name="translateY">translate y</param>
        /// <param name="center">center</param>
        /// <param name="rBounds">rBounds</param>
        /// <param name="BoundaryOffset">BoundaryOffset, default 20.0</param>
        /// <returns></returns>
        public static void FixTranslateForClipRect(ref double translateX, ref double translateY, Point center, Rect rBounds, double BoundaryOffset = 20.0)
        {
            
            if (center.X < rBounds.Left)       // center is outside of viewable area
            {
                // The point is pushed past the bound by BoundaryOffset; for example, center.X -10
                // with Left 0 adds 30.
                translateX = translateX + ((rBounds.Left - center.X) + BoundaryOffset);
            }
            else if (center.X > rBounds.Right)
            {
                // Each axis is corrected on its own, and a point inside the bounds is left as it
                // is.
                translateX = translateX + ((rBounds.Right - center.X) - BoundaryOffset);
            }
            if (center.Y < rBounds.Top)       // center is outside of viewable area
            {
                translateY = translateY + ((rBounds.Top - center.Y) + BoundaryOffset);
            }
            else if (center.Y > rBounds.Bottom)
            {
                translateY = translateY + ((rBounds.Bottom - center.Y) - BoundaryOffset);
            }
        }

        /// <summary>
        /// Acquires the width and height zoom factors; currently leaves them unchanged.
        /// </summary>
        public static void AcquireZoomFactor()
        {
        }

        public static double WidthZoomFactor
        {
            get{ return m_zoomX; }
        }

        public static double HeightZoomFactor
        {
            get { return m_zoomY; }
        }

        /// <summary>
        /// Gets the current screen dimension with the screen zoom factor.
        /// </summary>
        public static double GetScreenWidthWithZoomFactor()
        {
            // Both zoom factors stay 1.0 unless m_zoomX or m_zoomY is set directly, since
            // AcquireZoomFactor changes nothing.
            return WidthZoomFactor * mivaVel.Table.Utilities.Display.GetScreenWidth();
        }

        /// <summary>
        /// Gets the current screen dimension with the screen zoom factor.
        /// </summary>
        public static double GetScreenHeightWithZoomFactor()
        {
            return HeightZoomFactor * mivaVel.Table.Utilities.Display.GetScreenHeight();
        }
        #endregion

        /// <summary>
        /// This field is public, so setting it to anything but AutoDetect skips detection.
        /// </summary>
        public static AspectRatio m_AspectRatio = AspectRatio.AutoDetect;
        
        
        #region Startup data and template dimensions
        private static StartupData m_StartupData;
        public const double DEFAULT_ZOOM_X = 1.0;
        public const double DEFAULT_ZOOM_Y = 1.0;


        /// <summary>
        /// SD definition width, 1024.
        /// </summary>
        public const double TEMPLATE_SCREEN_WIDTH = 1024.0;

        /// <summary>
        /// SD definition height, 768.
        /// </summary>
        public const double TEMPLATE_SCREEN_HEIGHT = 768.0;
        #endregion
    }
}
