using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Input;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Behavior to raise an element to the top of the z-index when a touch contact is started on the element's surface.
    /// </summary>
    public class MoveToTopOnTouchBehavior : Behavior<InteractiveFrameworkElement>
    {

        private FrameworkElement m_element;

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = this.AssociatedObject.FrameworkElement;

            TouchInputManager.AddTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
            TouchInputManager.AddTouchContactCapturedHandler(m_element, FrameworkElement_TouchContactCaptured);
        }

        protected override void OnDetaching()
        {
            TouchInputManager.RemoveTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
            TouchInputManager.RemoveTouchContactCapturedHandler(m_element, FrameworkElement_TouchContactCaptured);
        }

        /// <summary>
        /// Assigns a new z-index to the interactive element.
        /// </summary>
        private void FrameworkElement_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            AssociatedObject.AssignNextZIndex();
        }

        /// <summary>
        /// Assigns a new z-index to the interactive element.
        /// </summary>
        private void FrameworkElement_TouchContactCaptured(object sender, TouchContactEventArgs e)
        {
            AssociatedObject.AssignNextZIndex();
        }

    }
}
