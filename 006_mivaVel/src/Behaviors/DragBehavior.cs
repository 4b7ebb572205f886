/*
 * Moves the attached element with one finger by adding each move's change, in parent coordinates,
 * to the element's translate transform. The first move event claims a contact as primary, captures
 * it to the element and records it in the contact table the element shares with other behaviors.
 * Later moves drag only while that table holds exactly one contact and the event comes from the
 * primary one. Losing capture of any contact removes it from the table and clears the baseline, so
 * the next qualifying move starts fresh rather than jumping.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using mivaVel.Input;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Behavior for an interative element that allows it to be dragged by a single finger.
    /// </summary>
    public class DragBehavior : Behavior<InteractiveFrameworkElement>
    {

        // Touch contact that is associated with the "primary" finger.
        private TouchContact m_touchContact = null;
        private UIElement m_previousParent = null;
        private FrameworkElement m_element;
        /// <summary>
        /// Shared with the associated element and the other behaviors attached to it; its count
        /// decides whether a drag step runs.
        /// </summary>
        private Dictionary<int, TouchContact> m_capturedTouchContacts;
        private TranslateTransform m_dragTransform;
        /// <summary>
        /// Last position of the primary contact in parent coordinates; null means the next move
        /// only sets the baseline, which avoids a jump on the first step.
        /// </summary>
        private double? m_dPreviousPositionX = null;
        private double? m_dPreviousPositionY = null;

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = this.AssociatedObject.FrameworkElement;
            m_dragTransform = this.AssociatedObject.TranslateTransform;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            TouchInputManager.AddTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
            TouchInputManager.AddTouchContactCaptureLostHandler(m_element, FrameworkElement_TouchContactCaptureLost);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            TouchInputManager.RemoveTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
            TouchInputManager.RemoveTouchContactCaptureLostHandler(m_element, FrameworkElement_TouchContactCaptureLost);
        }

        /// <summary>
        /// Implements dragging of the behavior's associated object.
        /// </summary>
        private void FrameworkElement_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            if (m_touchContact == null)
            {
                if (e.TouchContact.CapturedElement != m_element)
                {
                    e.TouchContact.Release();
                    e.TouchContact.Capture(m_element);
                }
                if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                {
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);
                }

                // The claiming move itself produces no translation; dragging begins on the
                // following move.
                m_touchContact = e.TouchContact;
                m_dPreviousPositionX = null;
                m_dPreviousPositionY = null;
                m_previousParent = null;
            }
            else if (1 == m_capturedTouchContacts.Count && e.TouchContact == m_touchContact)
            {
                UIElement parent = m_element.Parent as UIElement;
                // When the parent has changed, this move is skipped, the new parent is remembered
                // and the baseline is cleared, because positions in the old and new parent
                // coordinates cannot be subtracted.
                if (m_previousParent != null && parent != m_previousParent)
                {
                    m_previousParent = parent;
                    m_dPreviousPositionX = null;
                    m_dPreviousPositionY = null;
                    parent = null;
                }
                if (parent != null)
                {
                    Point position = e.TouchContact.GetPosition(parent);

                    if (m_dPreviousPositionX != null && m_dPreviousPositionY != null)
                    {
                        // Example: a baseline of (100,50) and a new position of (112,47) shift the
                        // transform by (12,-3).
                        m_dragTransform.X += position.X - m_dPreviousPositionX.Value;
                        m_dragTransform.Y += position.Y - m_dPreviousPositionY.Value;

                        // Raised only when the transform actually changed, not on moves that only
                        // set the baseline.
                        AssociatedObject.NotifyTranslateTransformUpdated();
                    }

                    m_dPreviousPositionX = position.X;
                    m_dPreviousPositionY = position.Y;
                    m_previousParent = parent;
                }
            }
        }

        /// <summary>
        /// Called when the touch contact capture is lost.
        /// </summary>
        private void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            if (m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                m_capturedTouchContacts.Remove(e.TouchContact.ID);
            }
            if (e.TouchContact == m_touchContact)
            {
                m_touchContact = null;
            }
            // The baseline is cleared for any contact, including a second finger, so when the drag
            // resumes with one contact the first move re-baselines instead of applying the
            // distance moved meanwhile.
            m_dPreviousPositionX = null;
            m_dPreviousPositionY = null;
            m_previousParent = null;
        }

    }
}
