/*
 * Adds horizontal swiping to DraggableBorder through a single HorizontalSwipeBehavior, which is
 * attached or detached as IsSwipeEnabled changes. The swipe events, settings and animation calls
 * all forward to that behavior.
 */
using System;
using System.Linq;
using mivaVel.Behaviors;
using System.Windows;
using mivaVel.Input;
using static mivaVel.Resources.ImageLibrary.Controls;
using mivaVel.Extensions;
using System.Windows.Interactivity;
using mivaVel.Table.Utilities;

namespace mivaVel.Controls
{
    public class SwipeableBorder : DraggableBorder
    {
        public static readonly DependencyProperty IsSwipeEnabledProperty =
            DependencyProperty.Register("IsSwipeEnabled", typeof(bool),
            typeof(SwipeableBorder), new PropertyMetadata(false));

        /// <summary>
        /// One instance is kept for the border's lifetime, so its settings and event subscribers
        /// survive being detached and attached again.
        /// </summary>
        protected HorizontalSwipeBehavior m_swipeBehavior = new HorizontalSwipeBehavior();

        public SwipeableBorder()
        {
            // Calls the base version explicitly so that only the inherited behaviors are turned
            // off. The flag is still false here, so setting it to true attaches the swipe
            // behavior.
            base.DisableAllBehaviours();
            IsSwipeEnabled = true;
        }

        #region Events

        /// <summary>
        /// Handlers are stored on the behavior itself, so a subscription made while swiping is
        /// disabled still fires after it is enabled again.
        /// </summary>
        public event EventHandler<DataEventArgs<TouchContact>> SwipeAborted
        {
            add
            {
                m_swipeBehavior.SwipeAborted += value;
            }
            remove
            {
                m_swipeBehavior.SwipeAborted -= value;
            }
        }

        /// <summary>
        /// Event fired when a swipe completes
        /// </summary>
        public event EventHandler<HorizontalSwipeBehavior.SwipeEventArg> SwipeGesture
        {
            add
            {
                m_swipeBehavior.SwipeGesture += value;
            }
            remove
            {
                m_swipeBehavior.SwipeGesture -= value;
            }
        }

        public event EventHandler<HorizontalSwipeBehavior.SwipeEventArg> SwipeAnimationComplete
        {
            add
            {
                m_swipeBehavior.SwipeAnimationComplete += value;
            }
            remove
            {
                m_swipeBehavior.SwipeAnimationComplete -= value;
            }
        }
        #endregion

        #region Properties

        // Returns true when the border is displaced from the swipe offset
        // or is animating.
        public Boolean IsSwiping
        {
            // For example, with SwipeOffset 0 and the transform at X = -40, this returns true even
            // when no animation is running.
            get { return TranslateTransform.X != SwipeOffset || IsAnimating; }
        }

        /// <summary>
        /// Turns off the base behaviors first, then detaches swiping through the property setter.
        /// </summary>
        public override void DisableAllBehaviours()
        {
            base.DisableAllBehaviours();
            IsSwipeEnabled = false;
        }

        public Boolean IsSwipeEnabled
        {
            get
            {
                return (bool)GetValue(IsSwipeEnabledProperty);
            }
            set
            {
                var oldValue = (bool)GetValue(IsSwipeEnabledProperty);

                // Attach and Detach run only on a real change, so setting true twice does not
                // attach the behavior twice; the stored value is written either way.
                if (oldValue != value)
                {
                    if (value)
                    {
                        Attach(m_swipeBehavior);
                    }
                    else
                    {
                        Detach(m_swipeBehavior);
                    }
                }

                SetValue(IsSwipeEnabledProperty, value);
            }
        }

        public Boolean IsSwipeForwardEnabled
        {
            get { return m_swipeBehavior.IsSwipeForwardEnabled; }
            set { m_swipeBehavior.IsSwipeForwardEnabled = value; }
        }

        public Boolean IsSwipeBackwardEnabled
        {
            get { return m_swipeBehavior.IsSwipeBackwardEnabled; }
            set { m_swipeBehavior.IsSwipeBackwardEnabled = value; }
        }

        public Double SwipeWidth
        {
            get { return m_swipeBehavior.SwipeWidth; }
            set { m_swipeBehavior.SwipeWidth = value; }
        }

        public Double SwipeOffset
        {
            get { return m_swipeBehavior.SwipeOffset; }
            set { m_swipeBehavior.SwipeOffset = value; }
        }

        // Returns or sets the TimeSpan controlling how fast the Border is swiped.
        public TimeSpan SwipeDuration
        {
            get { return m_swipeBehavior.SwipeDuration; }
            set { m_swipeBehavior.SwipeDuration = value; }
        }

        #endregion

        #region Methods

        // Animates a swipe of the content to the left.
        public Boolean AnimateSwipeLeft()
        { 
			// Returns whatever the behavior reports for starting the animation.
			return m_swipeBehavior.AnimateSwipeLeft(); 
		}

        // Animates a swipe of the content to the right.
        public Boolean AnimateSwipeRight()
        {
            return m_swipeBehavior.AnimateSwipeRight();
        }

        #endregion Methods

    }
    
}
