using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using mivaVel.Input;
using mivaVel.Table;
using mivaVel.Resources;

namespace mivaVel.Controls
{
    /// <summary>
    /// A button that must be tapped RequiredClicks times, hopping to another corner after each tap
    /// that does not finish the sequence. It returns to StartingDock after five idle seconds.
    /// </summary>
    public class CornerButton : UserControl
    {
        /// <summary>
        /// The border that holds our image
        /// </summary>
        private Border m_border;

        /// <summary>
        /// The starting corner
        /// </summary>
        private CornerDock m_start = CornerDock.TopRightCorner;

        /// <summary>
        /// The total clicks required
        /// </summary>
        private int m_totalClicks;

        /// <summary>
        /// the remaining clicks still required
        /// </summary>
        private int m_remainingClicks;

        /// <summary>
        /// The amount in which we increment the clicks for corners
        /// </summary>
        private int m_cornerIncrement;

        /// <summary>
        /// The forcastable direction of the button
        /// </summary>
        private CornerDockDirection m_direction;

        /// <summary>
        /// Resets state to home after keeping it still for 5 seconds
        /// </summary>
        DispatcherTimer m_ResetTimer;

        /// <summary>
        /// Event fired when the total amount of clicks have been satisfied
        /// </summary>
        public event EventHandler ClickComplete;

        /// <summary>
        /// Default the size to 64 units
        /// </summary>
        const int DEFAULT_SIZE = 64;

        /// <summary>
        /// Minimum required clicks for activation
        /// </summary>
        const int MIN_CLICKS = 1;

        /// <summary>
        /// Maximum clicks allowed
        /// </summary>
        const int MAX_CLICKS = 4; 

        /// <summary>
        /// Initializes a new instance of the CornerButton class
        /// </summary>
        public CornerButton()
        {
            m_border = new Border();
            m_border.Width = DEFAULT_SIZE;
            m_border.Height = DEFAULT_SIZE;
            Content = m_border;

            // For the Corner logic
            m_ResetTimer = new DispatcherTimer();
            m_ResetTimer.Interval = TimeSpan.FromSeconds(5);
            // The timer runs only once per idle period. AdvanceToNextCorner starts it and this
            // handler stops it.
            m_ResetTimer.Tick += (sender, e) =>
            {
                Reset();
                m_ResetTimer.Stop();
            };

            // For input from the TouchInputManager
            TouchInputManager.AddTouchContactDownHandler(this, OnTouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(this, OnTouchContactUp);

            // The StartingDock setter does not call Reset, but the RequiredClicks setter does, so
            // set the start corner first.
            StartingDock = CornerDock.TopRightCorner;
            RequiredClicks = MIN_CLICKS;
            Reset();
            CornerDockPanel.SetCornerDock(this, CornerDock.TopRightCorner, false);
        }

        /// <summary>
        /// Gets or sets the total required clicks
        /// </summary>
        public int RequiredClicks
        {
            get
            {
                return m_totalClicks;
            }

            set
            {
                // The value is clamped to 1 to 4, so 0 or a negative number means one tap and 7
                // means four.
                m_totalClicks = Math.Max(1, Math.Min(MAX_CLICKS, value));

                switch(m_totalClicks)
                {
                case 2:
                    // With two taps the button moves to the opposite corner, so the second tap is
                    // made from across the table.
                    m_cornerIncrement = 2; // Only do diagonals
                    break;

                default:
                    m_cornerIncrement = 1;
                    break;
                }

                // Changing the count restarts the sequence and moves the button back to
                // StartingDock.
                Reset();
            }
        }

        /// <summary>
        /// Gets or sets the remaining amount of required clicks remaining
        /// </summary>
        public int RemainingClicks
        {
            get
            {
                return m_remainingClicks;
            }

            set
            {
                // This is not clamped and does not reset. Setting 0 makes the next Default-state
                // tap complete the sequence.
                m_remainingClicks = value;
            }
        }

        /// <summary>
        /// Gets or sets the starting corner
        /// </summary>
        public CornerDock StartingDock
        {
            get
            {
                return m_start;
            }

            set
            {
                m_start = value;
            }
        }

        /// <summary>
        /// Gets or sets the current dock
        /// </summary>
        public CornerDockState DockState
        {
            get
            {
                return CornerDockPanel.GetCornerDockState(this);
            }

            set
            {
                CornerDockPanel.SetCornerDockState(this, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the direction of the button travel
        /// </summary>
        public CornerDockDirection Direction
        {
            get
            {
                return m_direction;
            }

            set
            {
                m_direction = value;
            }
        }

        /// <summary>
        /// Sets the image for the button
        /// </summary>
        /// <param name="bitmap">the image to use for the button</param>
        public void SetImage(BitmapImage bitmap)
        {
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = bitmap;
            m_border.Background = brush;
        }

        /// <summary>
        /// Set the image brush to use as the background of the border
        /// </summary>
        /// <param name="brush">An imagebrush to use for the background</param>
        public void SetImage(ImageBrush brush)
        {
            m_border.Background = brush;
        }

        /// <summary>
        /// Resets the button back to its initial state
        /// </summary>
        public void Reset()
        {
            m_remainingClicks = m_totalClicks;
            CornerDockPanel.SetCornerDock(this, m_start, true);
        }

        /// <summary>
        /// Applies a scale transform
        /// </summary>
        /// <param name="scaleX">The amount to scale in the X axis</param>
        /// <param name="scaleY">The amount to scale in the Y axis</param>
        public void SetScaleTransform(double scaleX, double scaleY)
        {
            ScaleTransform transform = new ScaleTransform();
            transform.ScaleX = scaleX;
            transform.ScaleY = scaleY;
            m_border.RenderTransform = transform;
        }

        /// <summary>
        /// Moves the button onto the next corner depending on the correction direction
        /// </summary>
        private void AdvanceToNextCorner()
        {
            int start = (int)CornerDockPanel.GetCornerDock(this);
            m_ResetTimer.Stop();

            switch(m_direction)
            {
            case CornerDockDirection.CounterClockwise:
                // The final "% 4 + 4) % 4" keeps the index between 0 and 3 even when it goes
                // negative. This assumes the CornerDock values run 0 to 3 in order. For example,
                // Clockwise from 0 with step 1 gives -1, which wraps to 3.
                CornerDockPanel.SetCornerDock(this, (CornerDock)(((start + m_cornerIncrement) % 4 + 4) % 4), true);
                break;

            case CornerDockDirection.Clockwise:
                CornerDockPanel.SetCornerDock(this, (CornerDock)(((start - m_cornerIncrement) % 4 + 4) % 4), true);
                break;
            }

            m_ResetTimer.Start();
        }

        /// <summary>
        /// Handles all touchcontacts going in contact with the button and captures ownership
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The touch event</param>
        private void OnTouchContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(this);
        }

        /// <summary>
        /// Handles all touchcontacts going up from the button and releases ownership
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The touch event</param>
        private void OnTouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Only a contact captured on touch-down counts, so a finger that slides on from
            // elsewhere is ignored.
            if(this != e.TouchContact.CapturedElement)
            {
                return;
            }

            // The distance is measured from the border's top-left corner, not its middle. A
            // release counts only within 0.85 of ActualWidth of that point.
            Point center = new Point(0D, 0D);
            Point touchPoint = e.TouchContact.GetPosition(m_border);
            Point vectorPoint = new Point(center.X - touchPoint.X, center.Y - touchPoint.Y);

            double hypotenuse = Math.Sqrt(vectorPoint.X * vectorPoint.X + vectorPoint.Y * vectorPoint.Y);
            if(hypotenuse < ActualWidth * 0.85)
            {
                CornerDockState state = CornerDockPanel.GetCornerDockState(this);

                switch(state)
                {
                case CornerDockState.CornerDockOpen:
                    m_remainingClicks--;
                    // ClickComplete is raised before Reset, so handlers see RemainingClicks at
                    // zero or below and the button still in its current corner.
                    if(m_remainingClicks <= 0)
                    {
                        if(ClickComplete != null)
                        {
                            ClickComplete(this, new EventArgs());
                        }
                        e.TouchContact.Release();
                        Reset();
                        return;
                    }
                    else
                    {
                        this.AdvanceToNextCorner();
                    }
                    break;

                // Taps while the dock reads closed (sliding between corners) do not count toward the sequence.
                case CornerDockState.CornerDockClosed:
                    break;
                }
            }

            e.TouchContact.Release();
        }
    }
}
