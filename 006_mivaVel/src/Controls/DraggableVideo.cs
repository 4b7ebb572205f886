/*
 * Hosts a MediaElement in a grid under a translucent black circle with a white triangle as a play
 * overlay. The element stays collapsed until the media opens. Reset then shows a still frame: it
 * mutes the media, plays it, seeks to one second and pauses shortly after on the UI thread. A
 * touch-up near the centre toggles between play and pause. The m_playing and m_stopped flags
 * decide whether playback resumes or restarts. If the media fails, a blocked image replaces the
 * overlay and the touch handler is removed.
 */
using System;
using System.Collections.Generic;

using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using mivaVel.Behaviors;
using mivaVel.Input;
using mivaVel.Extensions;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace mivaVel.Controls
{
    /// <summary>
    /// Defines a DraggableBorder that has a MediaElement as its content.
    /// </summary>
    public class DraggableVideo : DraggableBorder
    {
        /// <summary>
        /// Position in seconds of the frame that Reset leaves showing as a thumbnail.
        /// </summary>
        private const int THUMBNAIL_SECONDS = 1;
        private Ellipse m_ellipse;
        private Polygon m_PlayButton;

        /// <summary>
        /// Children are added in this order: media, circle, triangle. Later children draw on top,
        /// so the overlay covers the video.
        /// </summary>
        Grid m_grid = new Grid();

        private MediaElement m_element;
        public MediaElement MediaElement { get { return m_element; } }

        bool m_playing;
        /// <summary>
        /// True while the element shows the thumbnail frame. The next play then rewinds to zero
        /// instead of resuming.
        /// </summary>
        bool m_stopped = true;
        public bool IsVideoLoaded { get { return m_loaded; } }
        /// <summary>
        /// Set by both _ResetCallback and OnMediaFailed, so IsVideoLoaded also reports true after a
        /// failure.
        /// </summary>
        bool m_loaded;

        /// <summary>
        /// Kept in a field so that OnMediaFailed can remove the same delegate instance it
        /// registered.
        /// </summary>
        TouchContactEventHandler m_handler;        

        public DraggableVideo(Point position, Size targetSize, double angle,
            MediaElement element, bool presentation, double minScale, double maxScale)
            : base()
        {
            this.IsMoveToTopOnTouchEnabled = true;
            this.IsRNTEnabled = true;
            this.IsRSTEnabled = true;
            this.IsFlickEnabled = true;
            IsPresentationScalingEnabled = presentation;
            
            MaxScale = maxScale;
            MinScale = minScale;

            // A zero-width scale range in presentation mode becomes MinScale to MinScale + 0.2.
            if (MaxScale == MinScale && IsPresentationScalingEnabled)
            {
                MaxScale = MinScale + 0.2;
            }

            this.m_element = element;
            ExtensionsSL3.SetManualPlayback(this.m_element, true);

            // These handlers drive the flow. Opened makes the control visible, Ended returns to
            // the thumbnail and Failed swaps in the blocked view.
            m_element.MediaEnded += OnMediaEnded;
            m_element.MediaOpened += OnMediaOpened;
            m_element.MediaFailed += OnMediaFailed;

            m_grid.Children.Add(this.m_element);


            m_ellipse = new Ellipse
            {
                Width = 50,
                Height = 50,
                MaxWidth = 120,
                MaxHeight = 120,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Visible,
                Fill = new SolidColorBrush(Colors.Black)
            };
            m_ellipse.Fill.Opacity = 0.5;

            m_PlayButton = new Polygon
            {
                Points =
                {
                    new Point(0, 0),
                    new Point(0, 30),
                    new Point(20, 15)
                },
                
                Visibility = Visibility.Visible,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Fill = new SolidColorBrush(Colors.White),
                
            };

            m_PlayButton.Fill.Opacity = 0.5;
            m_grid.Children.Add(m_ellipse);
            m_grid.Children.Add(m_PlayButton);

            Content = m_grid;

            // Hidden until OnMediaOpened sets Visibility back to Visible.
            this.Visibility = Visibility.Collapsed;

         
            m_handler = OnTouchUp;
            // Touch-up is the only input that controls playback; the tap test is in OnTouchUp.
            TouchInputManager.AddTouchContactUpHandler(this, m_handler);

            // Sizing uses the element's set Width and Height, not its natural video size.
            // OnMediaOpened overrides the result once the media opens.
            Size size = GetVideoScale(element.Width, element.Height, targetSize.Width, targetSize.Height);

            this.Width = size.Width;
            this.Height = size.Height;

            this.TranslateTransform.X = position.X;
            this.TranslateTransform.Y = position.Y;

            this.RotateTransform.Angle = angle;

            if (ScaleTransform.ScaleX < MinScale || ScaleTransform.ScaleY < MinScale)
            {
                this.ScaleTransform.ScaleX = MinScale;
                this.ScaleTransform.ScaleY = MinScale;
            }
            else if (ScaleTransform.ScaleX > MaxScale || ScaleTransform.ScaleY > MaxScale)
            {
                this.ScaleTransform.ScaleX = MaxScale;
                this.ScaleTransform.ScaleY = MaxScale;
            }

            // Starts the thumbnail sequence straight away, so the frame at one second is ready
            // when the media opens.
            Reset();
        }

        /// <summary>
        /// Switches to a fixed 200x150 blocked view. The view is a half-transparent black rectangle
        /// (alpha 128) with the blocked image on top. The play overlay and the touch handler are
        /// removed, so taps no longer try to play.
        /// </summary>
        private void OnMediaFailed(object sender, RoutedEventArgs e)
        {
            m_loaded = true;
            this.Width = 200;
            this.Height = 150;
            this.m_grid.Children.Add(new Rectangle {Width = 200, Height = 150,Fill = new SolidColorBrush(Color.FromArgb(128,0,0,0)) });
            var img = new BitmapImage(mivaVel.Resources.ImageLibrary.AccessBlocked);
            m_grid.Children.Add(new TouchImageButton(img, img.PixelWidth, img.PixelHeight));
            m_grid.Children.Remove(m_PlayButton);
            m_grid.Children.Remove(m_ellipse);
            TouchInputManager.RemoveTouchContactUpHandler(this, m_handler);
        }

        private void OnMediaOpened(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Visible; 
            Width = 200;
            // Fixes the width at 200 and keeps the aspect ratio. For example, a 640x360 video
            // gives a height of 112. Media with no video track keeps the height it was given.
            if (m_element.NaturalVideoWidth > 0)
                Height = 200 * m_element.NaturalVideoHeight / m_element.NaturalVideoWidth;
        }

        private void OnMediaEnded(object sender, RoutedEventArgs e)
        {
            // Returning to the thumbnail also sets m_stopped through _ResetCallback, so the next
            // tap plays from the start.
            Reset();

        }

        /// <summary>
        /// Mute comes first so the short playback used to reach the thumbnail frame makes no sound.
        /// Stop then Play then seek puts the media at one second before the delayed pause.
        /// </summary>
        private void Reset()
        {
            this.m_ellipse.Visibility = System.Windows.Visibility.Visible;
            this.m_PlayButton.Visibility = System.Windows.Visibility.Visible;
            m_element.IsMuted = true;
            TimeSpan time = TimeSpan.FromSeconds(THUMBNAIL_SECONDS);
            m_element.Stop();
            m_element.Play();
            m_element.Position = time;

            // The wait runs on a thread-pool task so the UI thread is not blocked.
            Action act = _ResetSleep;
            System.Threading.Tasks.Task.Run(act);
        }

        private void _ResetSleep()
        {
            System.Threading.Thread.Sleep(10);
            // MediaElement belongs to the UI thread, so the pause is marshalled back through its
            // Dispatcher.
            m_element.Dispatcher.BeginInvoke(_ResetCallback);
        }

        /// <summary>
        /// Ends the thumbnail sequence. It pauses on the frame, restores sound and marks the state
        /// stopped, not playing and loaded.
        /// </summary>
        private void _ResetCallback()
        {      

            m_element.Pause();
            m_element.IsMuted = false;
            m_stopped = true;
            m_playing = false;
            m_loaded = true;
        }

        /// <summary>
        /// The tap test uses a 25-pixel radius, which is the radius of the 50-pixel circle. For a
        /// 200x112 control the centre is (100, 56). A touch at (110, 70) is about 17.2 away, so it
        /// toggles playback. A touch at (130, 56) is 30 away and is ignored.
        /// </summary>
        private void OnTouchUp(Object sender, TouchContactEventArgs e)
        {
            Point MyCenter = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            Point touchPoint = e.TouchContact.GetPosition((UIElement)sender);

            if (GetDistance(touchPoint, MyCenter) < 25)
            {
                if (m_playing)
                {
                    MediaElement.Pause();
                    m_playing = false;
                    m_ellipse.Visibility = System.Windows.Visibility.Visible;
                    m_PlayButton.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Coming from the thumbnail, playback rewinds to zero so it starts at the
                    // beginning and not at one second.
                    if(m_stopped == true)
                    {
                        m_stopped = false;
                        m_element.Position = TimeSpan.Zero;
                    }
                    MediaElement.Play();
                    m_playing = true;
                    m_ellipse.Visibility = System.Windows.Visibility.Collapsed;
                    m_PlayButton.Visibility = System.Windows.Visibility.Collapsed;
                    
                }
            }
        }

        /// <summary>
        /// Straight-line (Euclidean) distance between the two points.
        /// </summary>
        private double GetDistance(Point pt1, Point pt2)
        {
            return Math.Sqrt((pt1.X - pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y));
        }

        /// <summary>
        /// Same fitting rule as images: the longer side matches its target. A 320x240 element with
        /// a 200 target width gives 200x150.
        /// </summary>
        private Size GetVideoScale(double srcWidth, double srcHeight, double targetWidth, double targetHeight)
        {
            double scale = 0;
            if (srcHeight > srcWidth)
            {
                scale = targetHeight / srcHeight;
            }
            else
            {
                scale = targetWidth / srcWidth;
            }

            return new Size(srcWidth * scale, srcHeight * scale);
        }


        /// <summary>
        /// Sets the scale and passes the same values to both behaviors' SetOriginalScaleTransform.
        /// </summary>
        public void SetScaleTransformForPresentation(double scaleX, double scaleY)
        {
            this.ScaleTransform.ScaleX = scaleX;
            this.ScaleTransform.ScaleY = scaleY;
            this.RSTBehavior.SetOriginalScaleTransform(scaleX, scaleY);
            this.M_PresentationBehavior.SetOriginalScaleTransform(scaleX, scaleY);
        }
    }
}
