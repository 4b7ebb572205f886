using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Browser;
namespace mivaVel.Extensions
{
    /// <summary>
    /// Static helpers for bitmaps, brushes, geometry, fade storyboards and key-frame time warping
    /// used across the library.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Sets the source from the specified byte stream.
        /// </summary>
        /// <param name="bitmapImage">The bitmap image.</param>
        /// <param name="streamSource">The stream source.</param>
        public static void SetSource(this BitmapImage bitmapImage, byte[] streamSource)
        {
            // The MemoryStream wraps the array without copying it, so changing the array before
            // decoding finishes changes the image.
            bitmapImage.SetSource(new MemoryStream(streamSource));
        }

        /// <summary>
        /// Gets the probable width.
        /// </summary>
        /// <param name="frameworkElement">The framework element.</param>
        public static double GetProbableWidth(this FrameworkElement frameworkElement)
        {
            // Measuring with infinite space makes DesiredSize the element's natural size,
            // unconstrained by any parent.
            Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            frameworkElement.Measure(availableSize);
            // ActualWidth is 0 until layout has run, so the larger of the laid-out and measured
            // widths is taken; a stretched element reports its layout width.
            return Math.Max(frameworkElement.ActualWidth, frameworkElement.DesiredSize.Width);
        }

        /// <summary>
        /// Gets the probable height.
        /// </summary>
        /// <param name="frameworkElement">The framework element.</param>
        public static double GetProbableHeight(this FrameworkElement frameworkElement)
        {
            Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            frameworkElement.Measure(availableSize);
            // Same rule as the width: ActualHeight is 0 before layout, so the measured height
            // covers that case.
            return Math.Max(frameworkElement.ActualHeight, frameworkElement.DesiredSize.Height);
        }

        /// <summary>
        /// Gets the bounding rect.
        /// </summary>
        /// <param name="frameworkElement">The framework element.</param>
        public static Rect GetBoundingRect(this FrameworkElement frameworkElement)
        {
            // The rect always starts at the origin, so it is in the element's own coordinates, not
            // its parent's.
            return new Rect(new Point(0, 0), new Size(frameworkElement.GetProbableWidth(),
                                                      frameworkElement.GetProbableHeight()));
        }

        /// <summary>
        /// Returns a random double inside range.
        /// </summary>
        /// <param name="random">The random.</param>
        /// <param name="range">The range.</param>
        public static double NextDouble(this Random random, double range)
        {
            // Result lies in [0, range); a negative range gives (range, 0] instead, and zero
            // always gives 0.
            return random.NextDouble() * range;
        }

        /// <summary>
        /// Creates a brush from byte array
        /// </summary>
        /// <param name="bmp">The bmp.</param>
        public static Brush BrushFromBitmap(byte[] bmp)
        {
            BitmapImage bitmap = new BitmapImage();
            // Resolves to the byte[] extension above, which decodes straight away and throws on
            // data that is not a supported image.
            bitmap.SetSource(bmp);

            ImageBrush brush = new ImageBrush();
            brush.ImageSource = bitmap;
            return brush;
        }

        /// <summary>
        /// Creates a brush from a bitmap object
        /// </summary>
        /// <param name="bmp">The BMP.</param>
        public static ImageBrush BrushFromBitmap(this Uri uri)
        {
            // Loading from a URI is asynchronous; the brush shows nothing until the download
            // completes, and a failed load surfaces through ImageFailed rather than an exception
            // here.
            BitmapImage bitmap = new BitmapImage(uri);

            ImageBrush brush = new ImageBrush();
            brush.ImageSource = bitmap;
            return brush;
        }

        /// <summary>
        /// Creates a brush from a bitmap object
        /// </summary>
        /// <param name="bmp">The BMP.</param>
        public static Brush BrushFromBitmap(this ImageSource bmpImage)
        {
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = bmpImage;
            return brush;
        }

        /// <summary>
        /// Creates a single brush from the defined uri.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public static ImageBrush CreateImageBrush(this Uri uri)
        {
            BitmapImage bitmap = new BitmapImage(uri);
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = bitmap;
            // Fill ignores the aspect ratio, so the image is stretched to the exact bounds of the
            // painted area.
            brush.Stretch = Stretch.Fill;
            return brush;
        }
              
        // Time warping will shift negative times (which are really after
        // the animation loops) to the front of the animation, so that the
        // animation starts and ends at the same key frame
        #region TimeWarping

        /// <summary>
        /// Structure containing value and time of a key frame
        /// </summary>
        public class KeyFramePair
        {
            /// <summary>
            /// Time is in milliseconds and may be negative for keys that belong to the end of a
            /// loop.
            /// </summary>
            private double fValue;
            private double fTimeMs;

            /// <summary>
            /// Gets the value.
            /// </summary>
            /// <value>The value.</value>
            public double Value
            {
                get { return fValue; }
            }

            /// <summary>
            /// Gets the time MS.
            /// </summary>
            /// <value>The time MS.</value>
            public double TimeMS
            {
                get { return fTimeMs; }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KeyFramePair"/> class.
            /// </summary>
            /// <param name="val">The val.</param>
            /// <param name="timeMS">The time MS.</param>
            public KeyFramePair(double val, double timeMS)
            {
                fValue = val;
                fTimeMs = timeMS;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KeyFramePair"/> class.
            /// </summary>
            /// <param name="source">The source.</param>
            public KeyFramePair(KeyFramePair source)
            {
                // Copy constructor so a warped array never shares instances with the input array;
                // ShiftTime on one cannot move the other.
                this.fValue = source.Value;
                this.fTimeMs = source.TimeMS;
            }

            /// <summary>
            /// Shifts the time.
            /// </summary>
            /// <param name="shift">The shift.</param>
            public void ShiftTime(double shift)
            {
                fTimeMs += shift;
            }
        }


        /// <summary>
        /// Builds the frames.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="frames">The frames.</param>
        /// <param name="keys">The keys.</param>
        public static void BuildFrames<T>(this DoubleKeyFrameCollection frames, KeyFramePair[] keys)
            where T : DoubleKeyFrame, new()
        {
            // Keys are added in array order; the caller must pass them sorted by time, because
            // TimeWarp assumes that order.
            foreach (KeyFramePair kfp in keys)
            {
                T newFrame = new T();
                newFrame.Value = kfp.Value;
                // For example TimeMS 1500 becomes a key time of 1.5 seconds.
                newFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(kfp.TimeMS));
                frames.Add(newFrame);
            }
        }

        /// <summary>
        /// Times the warp.
        /// </summary>
        /// <param name="keys">The keys.</param>
        public static KeyFramePair[] TimeWarp(KeyFramePair[] keys)
        {
            // No warping needed if they're not negative times
            if (keys[0].TimeMS >= 0)
                return keys;

            // Curve duration is last key-frame time - first key-frame time
            double keyFramesDuration = keys.Last().TimeMS - keys.First().TimeMS;

            // Our new array of key frames will be one bigger
            KeyFramePair[] newKeys = new KeyFramePair[keys.Length + 1];

            // Find point where curve "loops" (found when key time becomes positive)
            int loopingPointIndex = -1;
            // Keys must be sorted ascending; the first non-negative time marks where the loop
            // wraps round.
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i].TimeMS >= 0)
                {
                    loopingPointIndex = i;
                    break;
                }
            }

            // Make sure we found a looping point
            if (-1 == loopingPointIndex)
                return null;

            // Find value a loop point (we will linearly interpolate this easily enough)
            double valueDelta = keys[loopingPointIndex].Value - keys[loopingPointIndex - 1].Value;
            // keys[0] is negative here, so loopingPointIndex is at least 1 and the index
            // loopingPointIndex - 1 is valid.
            double timeDelta = keys[loopingPointIndex].TimeMS - keys[loopingPointIndex - 1].TimeMS;
            // Fraction of the gap from the previous key to time 0. Example: previous key at -100
            // ms and this key at 300 ms give timeDelta 400 and factor 1 - 300/400 = 0.25, a
            // quarter of the way along.
            double timeDeltaFactor = 1.0 - (keys[loopingPointIndex].TimeMS / timeDelta);
            // Continuing that example, values 10 and 50 give 10 + 40 * 0.25 = 20 at time 0.
            double loopingValue = keys[loopingPointIndex - 1].Value + (valueDelta * timeDeltaFactor);

            // Create and add loop 
            newKeys[0] = new KeyFramePair(loopingValue, 0);

            // Insert keyframes
            int destIndex = 1;
            // The last key is skipped because the closing key added at the end replaces it.
            for (int i = loopingPointIndex; i < keys.Length - 1; i++)
            {
                newKeys[destIndex] = new KeyFramePair(keys[i]);
                destIndex++;
            }
            // Negative keys move to the end, shifted by the whole duration. Example: duration 1000
            // turns -100 into 900.
            for (int i = 0; i < loopingPointIndex; i++)
            {
                // The new array has keys.Length + 1 slots: the opening key, keys.Length - 1 copied
                // keys, and the closing key.
                newKeys[destIndex] =
                    new KeyFramePair(keys[i].Value, keys[i].TimeMS + keyFramesDuration);
                destIndex++;
            }

            // Create and add end
            newKeys[newKeys.Length - 1] =
                new KeyFramePair(newKeys[0].Value, keyFramesDuration);

            // Return now-shifted values
            return newKeys;
        }
        #endregion

        /// <summary>
        /// Builds the fade in storyboard.
        /// </summary>
        /// <param name="timeS">The time S.</param>
        /// <param name="target">The target.</param>
        /// <param name="completed">The completed.</param>
        public static Storyboard BuildFadeInStoryboard(double timeS,
                    DependencyObject target, EventHandler completed)
        {
            // The storyboard is returned unstarted; the caller must call Begin.
            Storyboard storyboard = new Storyboard();

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 0;
            doubleAnimation.To = 1;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(timeS));
            Storyboard.SetTarget(doubleAnimation, target);
            Storyboard.SetTargetProperty(doubleAnimation,
                new PropertyPath("Opacity"));

            storyboard.Children.Add(doubleAnimation);
            // The handler is subscribed without a null check, so a null handler throws here.
            storyboard.Completed += new EventHandler(completed);

            return storyboard;
        }

        /// <summary>
        /// Builds the fade out storyboard.
        /// </summary>
        /// <param name="timeS">The time S.</param>
        /// <param name="target">The target.</param>
        /// <param name="completed">The completed.</param>
        public static Storyboard BuildFadeOutStoryboard(double timeS,
            DependencyObject target, EventHandler completed)
        {
            // Mirror of the fade-in: Opacity goes from 1 to 0 over timeS seconds.
            Storyboard storyboard = new Storyboard();

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 1;
            doubleAnimation.To = 0;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(timeS));
            Storyboard.SetTarget(doubleAnimation, target);
            Storyboard.SetTargetProperty(doubleAnimation,
                new PropertyPath("Opacity"));

            storyboard.Children.Add(doubleAnimation);
            // As with fade-in, completed must not be null.
            storyboard.Completed += new EventHandler(completed);

            return storyboard;
        }

        /// <summary>
        /// Rad2s the degree.
        /// </summary>
        /// <param name="fAngleRadian">The f angle radian.</param>
        public static double Rad2Deg( double fAngleRadian )
        {
             // Example: PI / 2 gives 90.
             return fAngleRadian * 180.0 / Math.PI;
        }

        /// <summary>
        /// Deg2s the rad.
        /// </summary>
        /// <param name="fAngleDegree">The f angle degree.</param>
        public static double Deg2Rad( double fAngleDegree )
        {
             return fAngleDegree * Math.PI / 180.0;
        }

        /// <summary>
        /// Extension function for 'Contains'
        /// </summary>
        /// <param name="rect">The rect.</param>
        /// <param name="point">The point.</param>
        /// <param name="radius">The radius.</param>
        public static bool Contains(this Rect rect, Point point, double radius)
        {
            // Left
            if (point.X < rect.Left - radius)
                return false;

            // Right
            if (point.X > rect.Right + radius)
                return false;

            // top
            if (point.Y < rect.Top - radius)
                return false;

            // bottom
            if (point.Y > rect.Bottom + radius)
                return false;

            // we're good
            return true;
        }

        /// <summary>
        /// Extension function for 'Contains'
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="point">The point.</param>
        /// <param name="radius">The radius.</param>
        public static bool Contains(this FrameworkElement element, Point point, double radius)
        {
            // Left
            if (point.X < -radius)
                return false;

            // top
            if (point.Y < -radius)
                return false;

            // right
            if (point.X > element.ActualWidth + radius)
                return false;

            // bottom
            if (point.Y > element.ActualHeight + radius)
                return false;

            // we're good
            return true;
        }

        /// <summary>
        /// Extension function for 'Length'
        /// </summary>
        /// <param name="point">The point.</param>
        public static double Length(this Point point)
        {
            // Euclidean length. Example: (3, 4) gives 5.
            return Math.Sqrt(point.X * point.X + point.Y * point.Y);
        }

        /// <summary>
        /// Extension function for 'Normalize'
        /// </summary>
        /// <param name="point">The point.</param>
        public static Point Normalize(this Point point, double epsilon)
        {
            double dLen = Length(point);
            // Vectors shorter than epsilon return (0, 0) instead of dividing by a near-zero
            // length.
            if (dLen < epsilon)
                return new Point(0, 0);

            return new Point(point.X / dLen, point.Y / dLen);
        }

        /// <summary>
        /// Extension function for 'Distance'
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="other">The other.</param>
        public static double Distance(this Point point, Point other)
        {
            Point p = new Point(point.X - other.X, point.Y - other.Y);
            return mivaVel.Extensions.Extensions.Length(p);
        }

        /// <summary>
        /// Extension function for 'Placement'
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="placement">The placement.</param>
        /// <param name="masterSize">Size of the master.</param>
        public static void Place(this FrameworkElement element, Rect placement, Size masterSize)
        {
            // placement holds fractions of masterSize. Example: Left 0.25 inside a master width of
            // 800 puts the element at x = 200.
            Canvas.SetLeft(element, (masterSize.Width * placement.Left));
            Canvas.SetTop(element, (masterSize.Height * placement.Top));
            // The element is only placed correctly when its parent is a Canvas, since it is
            // positioned through Canvas.Left and Canvas.Top.
            element.Width = masterSize.Width * placement.Width;
            element.Height = masterSize.Height * placement.Height;
        }


        /// <summary>
        /// Gets the angle (radians) between the two specified lines.
        /// </summary>
        public static double AngleBetween(Point line1, Point line2)
        {
             // A line shorter than 0.001 becomes (0, 0), its dot product is 0, and the result is
             // then PI/2.
             Point vector1 = Normalize( line1, 0.001 );
             Point vector2 = Normalize( line2, 0.001 );
             double dot = vector1.X * vector2.X + vector1.Y * vector2.Y;

             // Range is [0, PI] with no sign, so the turn direction is lost. Example: (1, 0) and
             // (0, 1) give PI/2.
             return Math.Acos( dot );
        }

        /// <summary>
        /// Sets the background.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="uri">The URI.</param>
        public static bool SetBackground(this Control control, Uri uri)
        {
            try
            {
                // Only exceptions thrown synchronously are caught here; an image that fails to
                // download later still returns true.
                control.Background = BrushFromBitmap(uri);
                return true;
            }
            catch (Exception)
            {
                // Fail silently
            }
            return false;
        }

        /// <summary>
        /// Determines whether [contains RTL chars] [the specified s].
        /// </summary>
        /// <param name="s">The s.</param>
        public static bool ContainsRTLChars(this string s)
        {
            // Matches Arabic, Hebrew, Syriac or Thaana script; one such character is enough. A
            // null string makes Match throw.
            var regEx = new Regex(@"\p{IsArabic}|\p{IsHebrew}|\p{IsSyriac}|\p{IsThaana}");

            return (regEx.Match(s) != Match.Empty);
        }


        /// <summary>
        /// Builds the gradient brush.
        /// </summary>
        /// <param name="color1">The color1.</param>
        /// <param name="color2">The color2.</param>
        /// <param name="angle">The angle.</param>
        public static Brush BuildGradientBrush(Color color1, Color color2, double angle)
        {
            // angle is not read; the gradient always runs top to bottom, from color1 to color2.
            LinearGradientBrush gradientBrush = new LinearGradientBrush();

            // StartPoint and EndPoint are relative to the painted box, so (0,0) to (0,1) is the
            // full height.
            gradientBrush.StartPoint = new Point(0.0, 0.0);
            gradientBrush.EndPoint = new Point(0.0, 1.0);
            GradientStop gradientStop1 = new GradientStop();
            gradientStop1.Color = color1;
            gradientStop1.Offset = 0;
            gradientBrush.GradientStops.Add(gradientStop1);
            GradientStop gradientSTop2 = new GradientStop();
            gradientSTop2.Color = color2;
            gradientSTop2.Offset = 1;
            gradientBrush.GradientStops.Add(gradientSTop2);

            return gradientBrush;
        }

        /// <summary>
        /// Builds an identity transform that doesn't actually transform at all
        /// </summary>
        public static Transform IdentityTransform()
        {
            // A translate of (0, 0) leaves points unchanged and serves as the identity.
            return new TranslateTransform();
        }

        /// <summary>
        /// Builds a brush with the specified bitmap resource
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="stretch"></param>
        public static Brush BrushFromResource(string resource, Stretch stretch = Stretch.Fill)
        {
            // Get the image using a project resource file uri
            var src = new BitmapImage();
            // resource is appended as-is, so it must be a path relative to the application root.
            src.UriSource = new Uri(@"/" + resource, UriKind.Relative);

            return new ImageBrush
            {
                Stretch = stretch,
                ImageSource = src
            };
        }
    }
}
