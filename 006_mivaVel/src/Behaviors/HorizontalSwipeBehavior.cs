using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interactivity;

using mivaVel.Input;
using mivaVel.Table.Utilities;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// This class represents a behavior which converts touch contact movement 
    /// into a horizontal translate when the initial touch begins on an element.
    /// </summary>
    public class HorizontalSwipeBehavior : Behavior<InteractiveFrameworkElement>
    {
        #region Constants

        /// <summary>
        /// Fraction of the animation spent accelerating, passed straight to AnimateTranslate along
        /// with DECELERATION and SwipeDuration for every swipe and home animation.
        /// </summary>
        private const double ACCELERATION = 0.1;
        private const double DECELERATION = 0.7;
        /// <summary>
        /// Default SwipeDuration in milliseconds, so a swipe or return home takes 400 ms unless a
        /// consumer sets SwipeDuration.
        /// </summary>
        private const double DURATION = 400;
        /// <summary>
        /// On release, a last translate step of at least 5 px in magnitude counts as a directional
        /// flick regardless of how far the element has travelled.
        /// </summary>
        private const double MinSwipeVectorLength = 5;
        /// <summary>
        /// Size of the ring buffer of recent translate points; once full, the oldest entry is
        /// overwritten.
        /// </summary>
        private const int MaxTranslateHistorySize = 5;
        private const double TranslateSpeed = 6;
        /// <summary>
        /// How far in pixels the element may be dragged in a disabled direction before it is sent
        /// home, so a small overshoot the wrong way is tolerated.
        /// </summary>
        private const double WrongDirectionMaxSwipe = 50;

        /// <summary>
        /// A contact that has not moved kMaxIgnorableDrag pixels within this time is released and
        /// SwipeAborted is raised, passing the touch down to other handlers.
        /// </summary>
        private double kDefaultAbortTimeout = 0.5; //seconds
        /// <summary>
        /// Horizontal movement from the start point below this is ignored: the element does not
        /// translate and the abort timer keeps running.
        /// </summary>
        private double kMaxIgnorableDrag = 15; //px

        #endregion
        #region Events

        /// <summary>
        /// The SwipeAborted event arg is raised after a touch contact
        /// has been dismissed by pass-down. SwipeGestures are not raised
        /// after SwipeAborted.
        /// </summary>
        public event EventHandler<DataEventArgs<TouchContact>> SwipeAborted;

        /// <summary>
        /// Raised on release when the drag qualifies as a swipe; the element is not moved here, so
        /// the handler is expected to animate it.
        /// </summary>
        public event EventHandler<SwipeEventArg> SwipeGesture;

        /// <summary>
        /// Raised whenever an interactive transform animation ends, carrying the direction that was
        /// in progress (None for a return home).
        /// </summary>
        public event EventHandler<SwipeEventArg> SwipeAnimationComplete;

        #endregion

        #region Classes & Enumerations

        public class SwipeEventArg : EventArgs
        {
            public SwipeDirection Direction { get; private set; }

            public SwipeEventArg(SwipeDirection direction)
            {
                Direction = direction;
            }
        }

        public enum SwipeDirection { Right, Left, None };

        #endregion Classes & Enumerations

        /// <summary>
        /// The touch contact being tracked by the gesture.
        /// </summary>
        private TouchContact m_touchContact;

        /// <summary>
        /// Used to track any modifications to the visual parent of our element.
        /// The visual parent may change while our touch contact is captured.
        /// </summary>
        private UIElement m_previousParent;

        /// <summary>
        /// Pointer to the translate transform used by this behavior.
        /// </summary>
        private TranslateTransform m_translateTransform;
        
        /// <summary>
        /// Pointer to the framework element, this behavior is attached to.
        /// </summary>
        private FrameworkElement m_element;

        /// <summary>
        /// The X-Position of the latest touch event.
        /// </summary>
        private Nullable<double> m_dPreviousPositionX = null;

        /// <summary>
        /// The start position of the current touch.
        /// </summary>
        private Point m_startPosition;

        /// <summary>
        /// The X-Component of the swipe.
        /// </summary>
        private Nullable<double> m_dSwipeVectorX = 0;

        /// <summary>
        /// Array of the last <see cref="MaxTranslateHistorySize"/> translate points.
        /// </summary>
        private Point[] m_aTranslateHistory;

        /// <summary>
        /// The current last translate point.
        /// </summary>
        private int m_iTranslateHistoryFront;

        /// <summary>
        /// The earliest translate point.
        /// </summary>
        private int m_iTranslateHistoryRear;

        /// <summary>
        /// Zero means "use the element's ActualWidth"; see SwipeWidth.
        /// </summary>
        private double m_swipeWidth;

        /// <summary>
        /// Indicates whether the element is currently animating.
        /// We should not perform any swipe operations while animating.
        /// </summary>
        private SwipeDirection m_swiping = SwipeDirection.None;

        /// <summary>
        /// Started on touch down and stopped on touch up or once the drag passes kMaxIgnorableDrag.
        /// </summary>
        private DispatcherTimer m_abortTimer;

        #region Public-Properties

        /// <summary>
        /// This flag indicates whether forward-swipe is permitted.
        /// A forward-swipe causes the element to translate left.
        /// </summary>
        public bool IsSwipeForwardEnabled { get; set; }

        /// <summary>
        /// This flag indicates whether backward-swipe is permitted.
        /// A backward-swipe causes the element to translate right.
        /// </summary>
        public bool IsSwipeBackwardEnabled { get; set; }

        /// <summary>
        /// The width on the screen to use for a swipe. This is how far the user must 
        /// drag the element before removing the element from the screen and starting
        /// the swipe forward.
        /// </summary>
        public double SwipeWidth
        {
            get
            {
                // Falls back to the element's current width while no explicit width is set;
                // m_element is only assigned after OnAttached, so this getter must not run before
                // attaching.
                if (m_swipeWidth == 0)
                {
                    return m_element.ActualWidth;
                }
                return m_swipeWidth;
            }
            set
            {
                m_swipeWidth = value;
            }
        }

        /// <summary>
        /// How much the element is from the "home" position from when it is swiped out
        /// and the forward swipe is completed.
        /// </summary>
        public double SwipeOffset { get; set; }

        /// <summary>
        /// The duration of the forward swipe in MS.
        /// </summary>
        public TimeSpan SwipeDuration { get; set; }

        #endregion
        
        /// <summary>
        /// Both directions start enabled and the abort timer is created once and reused for every
        /// contact.
        /// </summary>
        public HorizontalSwipeBehavior()
        {
            IsSwipeBackwardEnabled = true;
            IsSwipeForwardEnabled = true;

            m_abortTimer = new DispatcherTimer();
            m_abortTimer.Interval = TimeSpan.FromSeconds(kDefaultAbortTimeout);
            m_abortTimer.Tick += new EventHandler(AbortTimeout);

            SwipeDuration = TimeSpan.FromMilliseconds(DURATION);
        }

        private void AbortTimeout(object sender, EventArgs e)
        {
            m_abortTimer.Stop();
            // A contact that has already lifted is left alone so a late tick cannot release it
            // twice.
            if (m_touchContact != null && 
                m_touchContact.State != TouchContactState.TouchContactUp)
            {
                // The touch is only taken away when someone listens for SwipeAborted; with no
                // subscriber the contact keeps its capture until it lifts.
                if (SwipeAborted != null)
                {
                    // Kept because m_touchContact is cleared before the event is raised.
                    TouchContact tc = m_touchContact;

                    m_touchContact.Release();

                    AnimateHome();
                    m_touchContact = null;
                    m_dPreviousPositionX = null;
                    m_previousParent = null;

                    SwipeAborted(this, new DataEventArgs<TouchContact>(tc));
                }
            }
        }

        /// <summary>
        /// This is a method that can be used to animate a swipe right for external classes.
        /// * Discussion which spawned this code; it's better if this behavior remain
        /// independant from the content it is controlling. Hence, AnimateSwipe methods
        /// should be tied to the content via events which trigger the operation.
        /// </summary>
        /// <remarks>
        /// * Discussion which spawned this code; it's better if this behavior remain
        /// independant from the content it is controlling. Hence, AnimateSwipe methods
        /// should be tied to the content via events which trigger the operation.
        /// 
        /// Operation can be performed iff no swipes are taking place.
        /// </remarks>
        public bool AnimateSwipeRight()
        {
            // m_swiping is cleared only in the animation-complete handler, so a second call during
            // an animation returns false.
            if (m_swiping == SwipeDirection.None)
            {
                m_swiping = SwipeDirection.Right;
                // Target is measured from the home position, e.g. width 800 and offset 20 moves to
                // 820.
                AnimateTo(SwipeWidth + SwipeOffset);
                return true;
            }
            return false;
        }
        /// <summary>
        /// This is a method that can be used to animate a swipe left for external classes.
        /// * Discussion which spawned this code; it's better if this behavior remain
        /// independant from the content it is controlling. Hence, AnimateSwipe methods
        /// should be tied to the content via events which trigger the operation.
        /// </summary>
        /// <remarks>
        /// * Discussion which spawned this code; it's better if this behavior remain
        /// independant from the content it is controlling. Hence, AnimateSwipe methods
        /// should be tied to the content via events which trigger the operation.
        /// 
        /// Operation can be performed iff no swipes are taking place.
        /// </remarks>
        public bool AnimateSwipeLeft()
        {
            if (m_swiping == SwipeDirection.None)
            {
                m_swiping = SwipeDirection.Left;
                // Mirror of the right swipe, e.g. width 800 and offset 20 moves to -780.
                AnimateTo(-SwipeWidth + SwipeOffset);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Animates the element back to "home" (aka zero).
        /// </summary>
        protected void AnimateHome()
        {
            // Home is SwipeOffset rather than zero, so consumers can park the element off-centre.
            AnimateTo(SwipeOffset);
        }

        /// <summary>
        /// Animates the element to the specified translation.
        /// </summary>
        /// <param name="translation">The destination translation.</param>
        protected void AnimateTo(double translation)
        {
            AssociatedObject.AnimateTranslate(translation, 0,
                ACCELERATION, DECELERATION, SwipeDuration);
        }

        /// <summary>
        /// Called from base to initialize the behavior.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            m_element = AssociatedObject.FrameworkElement;
            m_translateTransform = AssociatedObject.TranslateTransform;

            // Front and rear of -1 mark an empty history; a null swipe vector means no movement
            // has been recorded yet.
            m_aTranslateHistory = new Point[MaxTranslateHistorySize];
            m_iTranslateHistoryFront = -1;
            m_iTranslateHistoryRear = -1;
            m_dSwipeVectorX = null;
            m_swiping = SwipeDirection.None;

            AssociatedObject.TranslateTransformUpdated += FrameworkElement_TranslateTransformInvalidated;
            AssociatedObject.InteractiveTransformAnimated += FrameworkElement_InteractiveTransformAnimated;
            TouchInputManager.AddTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
            TouchInputManager.AddTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
            TouchInputManager.AddTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);
        }

        /// <summary>
        /// Called from base to uninitialize the behavior.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.TranslateTransformUpdated -= FrameworkElement_TranslateTransformInvalidated;
            AssociatedObject.InteractiveTransformAnimated -= FrameworkElement_InteractiveTransformAnimated;
            TouchInputManager.RemoveTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
            TouchInputManager.RemoveTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
            TouchInputManager.RemoveTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);
            m_element = null;
        }

        /// <summary>
        /// Event handler for TranslateTransformInvalidated in order to maintain a history
        /// of the translation for use in animating a "swipe" which finishes the gesture.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Event information.</param>
        private void FrameworkElement_TranslateTransformInvalidated(object sender, EventArgs e)
        {
            Point p = new Point();
            p.X = AssociatedObject.TranslateTransform.X;
            p.Y = AssociatedObject.TranslateTransform.Y;

            // The swipe vector is the X change since the previous recorded point, e.g. 120 then
            // 112 gives -8, a leftward flick.
            if (-1 != m_iTranslateHistoryFront)
            {
                m_dSwipeVectorX = p.X - m_aTranslateHistory[m_iTranslateHistoryFront].X;
            }

            // Advance front around the ring; the first entry lands at index 0 because front starts
            // at -1.
            m_iTranslateHistoryFront = (m_iTranslateHistoryFront + 1) % MaxTranslateHistorySize;

            if (-1 == m_iTranslateHistoryRear)
            {
                m_iTranslateHistoryRear = m_iTranslateHistoryFront;
            }
            else if (m_iTranslateHistoryFront == m_iTranslateHistoryRear)
            {
                m_iTranslateHistoryRear = (m_iTranslateHistoryRear + 1) % MaxTranslateHistorySize;
            }

            m_aTranslateHistory[m_iTranslateHistoryFront] = p;
        }

        /// <summary>
        /// Resets the translate history and the swipe vector array. This prevents
        /// a switch from back to forward swiping if a direction reversal occurs
        /// in the middle of a touch.
        /// </summary>
        /// <remarks>
        /// Without the reset (which unconditionally sets the swipe vector to zero)
        /// a reverse direction swipe can cause the swipe vector to remain negative
        /// and unable to switch to the alternate swipe direction when the touch
        /// is up. To prevent this, we must reset manually.
        /// </remarks>
        private void FrameworkElement_InteractiveTransformAnimated(object sender, EventArgs e)
        {
            // Clearing the vector here means a release after an animation only acts on drags that
            // happen afterward.
            m_iTranslateHistoryFront = -1;
            m_iTranslateHistoryRear = -1;
            m_dSwipeVectorX = null;
            SwipeDirection dir = m_swiping;
            m_swiping = SwipeDirection.None;
            
            if (SwipeAnimationComplete != null)
            {
                SwipeAnimationComplete(this, new SwipeEventArg(dir));
            }
        }

        /// <summary>
        /// Event handler for capturing and managing a touch contact
        /// which starts on the element.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Event information.</param>
        private void FrameworkElement_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Only one contact is tracked at a time, and new touches are ignored while a swipe
            // animation is running.
            if (m_touchContact == null && m_swiping == SwipeDirection.None)
            {
                try
                {
                    // A contact already captured by another element is left to it.
                    if (sender is UIElement && e.TouchContact.CapturedElement == null)
                    {
                        UIElement captureElement = (UIElement)sender;
                        e.TouchContact.Capture(captureElement);
                        m_touchContact = e.TouchContact;
                        m_startPosition = m_touchContact.Position;
                        m_abortTimer.Start();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Event handler for releasing the touch contact whose down event
        /// was raised on the element.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Event information.</param>
        private void FrameworkElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Released before the ID check so any captured contact reaching this handler loses its
            // capture, even if it is not the tracked one.
            m_abortTimer.Stop();
            if (e.TouchContact.CapturedElement != null)
            {
                e.TouchContact.Release();
            }

            if (m_touchContact == null || m_touchContact.ID != e.TouchContact.ID)
            {
                return;
            }

            /*
            // If swipe back only, return home animation
            // If swipe offscreen (left only) then check if you've swiped passed left edge
            // Else animate home and raise event SwipeGesture. Consuming class/behavior
            // is expected to move this element offscreen and complete animation of
            // element offscreen to "home" and then animate element back onscreen.          
            */
            if (m_dSwipeVectorX.HasValue)
            {
                // Order matters: a disabled direction always wins, then a fast flick, then
                // distance past half the swipe width, otherwise the element returns home.
                if (((double)m_dSwipeVectorX.Value > 0) && (!IsSwipeBackwardEnabled))
                {
                    AnimateHome();
                }
                else if (((double)m_dSwipeVectorX.Value < 0) && (!IsSwipeForwardEnabled))
                {
                    AnimateHome();
                }
                else if (Math.Abs((double)m_dSwipeVectorX.Value) >= MinSwipeVectorLength)
                {
                    // Swiping in a direction
                    if ((double)m_dSwipeVectorX.Value < 0)
                    {
                        OnSwipeLeft();
                    }
                    else
                    {
                        OnSwipeRight();
                    }
                }
                else if (Math.Abs(m_translateTransform.X - SwipeOffset) > (SwipeWidth / 2))
                {
                    if (m_translateTransform.X - SwipeOffset < 0)
                    {
                        OnSwipeLeft();
                    }
                    else
                    {
                        OnSwipeRight();
                    }
                }
                else
                {
                    AnimateHome();
                }
            }

            // Cleanup
            m_touchContact = null;
            // Reset for the next contact; otherwise the first move of the next touch would use a
            // stale previous X.
            m_dPreviousPositionX = null;
            m_previousParent = null;
        }

        private void OnSwipeRight()
        {
            // Swipe Right
            if (SwipeGesture != null)
            {
                SwipeGesture(this, new SwipeEventArg(SwipeDirection.Right));
            }
        }

        private void OnSwipeLeft()
        {
            // Swipe Left
            if (SwipeGesture != null)
            {
                SwipeGesture(this, new SwipeEventArg(SwipeDirection.Left));
            }
        }

        /// <summary>
        /// Event handler for tracking the touch contact whose down event
        /// was raised on the element.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Event information.</param>
        private void FrameworkElement_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            if ((m_touchContact == null) || (m_touchContact.ID != e.TouchContact.ID))
            {
                return;
            }

            // Positions are measured in the parent's coordinates, so an element with no UIElement
            // parent is never dragged.
            UIElement parent = m_element.Parent as UIElement;

            /* Swipeable Glossary.
             * 
             * Track any changes in the parent element while the touch contact is captured.
             * This tends to occur when the element within the parent are reordered but, the
             * parent remains the same, in which case no change would have been made to the 
             * parent reference.
             * 
             * Once the parent change is detected, we should: 
             * [1] stop packing parent; 
             * [2] Set the new previous parent. 
             * [3] Process the touch as normal.*/
            if (m_previousParent != null && parent != m_previousParent)
            {
                m_previousParent = parent;
                parent = null;
            }

            /* Don't do any drag processing if there's no parent. */
            if (parent == null)
            {
                return;
            }

            Point currentPos = e.TouchContact.GetPosition(parent);
            // Leaving the 0..SwipeWidth band in the parent ends the gesture as if the finger had
            // lifted.
            if (currentPos.X < 0 || currentPos.X > SwipeWidth)
            {
                //user may have thrown it off screen. Treat as up
                FrameworkElement_TouchContactUp(sender, e);
                return;
            }

            if (m_dPreviousPositionX.HasValue)
            {
                // Delta is applied to the current translate rather than the start point, so
                // animations between moves are built upon.
                double dDeltaX = (currentPos.X - (double)m_dPreviousPositionX.Value);
                double dNewX = m_translateTransform.X + dDeltaX;

                /* Cannot swipe left (forwards) when swipe-forward is disabled and 
                 * vice-versa for swipe-back. */

                double touchDelta = Math.Abs(m_startPosition.X - e.TouchContact.Position.X);
                // Once the drag passes the ignorable distance, the touch is committed to the swipe
                // and can no longer be aborted.
                if (touchDelta >= kMaxIgnorableDrag)
                {
                    m_abortTimer.Stop();
                }

                // Exceeding WrongDirectionMaxSwipe from home in a disabled direction snaps the
                // element back and drops the history.
                if (((dNewX - SwipeOffset) > WrongDirectionMaxSwipe) && (!IsSwipeBackwardEnabled)
                 || ((dNewX - SwipeOffset) < -WrongDirectionMaxSwipe) && (!IsSwipeForwardEnabled))
                {
                    AnimateHome();
                    ResetTranslateHistory();
                }
                else if (touchDelta >= kMaxIgnorableDrag)
                {
                    m_translateTransform.X = dNewX;
                    // Raises TranslateTransformUpdated so the history handler records this point.
                    AssociatedObject.NotifyTranslateTransformUpdated();
                }
            }

            // Updated even when the move was ignored, so the next delta is relative to this move.
            m_dPreviousPositionX = currentPos.X;
        }

        private void ResetTranslateHistory()
        {
            m_iTranslateHistoryFront = -1;
            m_iTranslateHistoryRear = -1;
        }
    }
}
