/*
 * Raises DoubleTapped when two contact downs on the attached element land less than TAP_TIME
 * seconds apart and less than ten units apart. Only down events are watched. Each down moves the
 * time baseline, but the position baseline moves only when that down is not reported as a double
 * tap.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Extensions;
using mivaVel.Input;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Behavior that identifies double tap events and notifices through the event handler
    /// </summary>
    public class DoubleTapBehavior : Behavior<InteractiveFrameworkElement>
    {
        private const double TAP_TIME = 0.5; // in seconds
        /// <summary>
        /// Compared against the squared distance so no square root is needed: offsets (6,7) give 85
        /// and count, while (8,7) give 113 and do not.
        /// </summary>
        private const double TAP_RADIUS_SQUARED = 100.0;//radius is 10;

        public delegate void DoubleTappedHandler(Object sender);
        public event DoubleTappedHandler DoubleTapped;
        protected void OnDoubleTapped(Object sender)
        {
             if (DoubleTapped != null)
                 DoubleTapped(sender);
        }

        private FrameworkElement m_element;
        private DateTime m_prevStartTime;
        private Point m_prevPosition;

        protected override void OnAttached()
        {
            base.OnAttached();
            m_element = this.AssociatedObject.FrameworkElement;
            m_prevStartTime = DateTime.Now;
            TouchInputManager.AddTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            TouchInputManager.RemoveTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
            m_element = null;
        }

        private void FrameworkElement_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            DateTime currentTime = DateTime.Now;
            TimeSpan diffTime = currentTime - m_prevStartTime;
            // The time baseline is moved before the test, so each down is timed against the one
            // just before it.
            m_prevStartTime = currentTime;
            if (diffTime.TotalSeconds < TAP_TIME)
            {
                Point currentPosition = e.TouchContact.Position;
                double diffX = m_prevPosition.X - currentPosition.X;
                double diffY = m_prevPosition.Y - currentPosition.Y;
                if (diffX * diffX + diffY * diffY < TAP_RADIUS_SQUARED)
                {
                    OnDoubleTapped(m_element);
                    // Returning skips the position update, so a third quick down is measured from
                    // the position of the first.
                    return;
                }
            }
            m_prevPosition = e.TouchContact.Position;
        }
    }
}
