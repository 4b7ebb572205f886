/*
 * Rotates an interactive element about its centre by following one finger around it. The first
 * move event captures a free contact, records it in the shared captured-contacts dictionary and
 * clears the baseline. Later moves from that contact, while it is the only one captured, measure
 * the angle it swept around the element's centre in the parent's coordinates and add or subtract
 * it from the rotation. Nothing is translated or scaled. Losing capture of any contact clears the
 * baseline and the remembered parent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interactivity;
using mivaVel.Input;
using mivaVel.Extensions;

namespace mivaVel.Behaviors
{
    public class RotateAroundCenterBehavior : Behavior<InteractiveFrameworkElement>
    {
        private bool m_bIsRotateEnabled = true;
        public bool IsRotateEnabled
        {
            get { return m_bIsRotateEnabled; }
            set { m_bIsRotateEnabled = value; }
        }

        /// <summary>
        /// The one contact being followed; it is null until claimed and is cleared when it loses
        /// capture.
        /// </summary>
        private TouchContact m_touchContact;
        private double? m_dPreviousPositionX = null;
        private double? m_dPreviousPositionY = null;
        /// <summary>
        /// The parent seen on the last handled move; it is stored at the end of each move so that a
        /// later reparent can be detected.
        /// </summary>
        private UIElement m_previousParent = null;

        private FrameworkElement m_element;
        private Dictionary<int, TouchContact> m_capturedTouchContacts;
        private RotateTransform m_rotateTransform;

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = AssociatedObject.FrameworkElement;
            m_rotateTransform = AssociatedObject.RotateTransform;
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

        private void FrameworkElement_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            // The first move only claims the contact; rotation starts once a baseline position has
            // been recorded on a later move.
            if (m_touchContact == null)
            {
                if (e.TouchContact.CapturedElement == null)
                    e.TouchContact.Capture(m_element);

                if (e.TouchContact.CapturedElement != m_element)
                    return;

                if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);

                m_touchContact = e.TouchContact;
                m_dPreviousPositionX = null;
                m_dPreviousPositionY = null;
                m_previousParent = null;
            }
            else
            {
                // Ignores other fingers, and stops rotating entirely while two or more contacts
                // are captured on the element.
                if ((1 != m_capturedTouchContacts.Count) || (e.TouchContact.ID != m_touchContact.ID))
                    return;

                UIElement parent = m_element.Parent as UIElement;

                // Skips one event after reparenting and clears the baseline, so the old and new
                // coordinate spaces are not mixed.
                if (m_previousParent != null && parent != m_previousParent)
                {
                    m_previousParent = parent;
                    m_dPreviousPositionX = null;
                    m_dPreviousPositionY = null;
                    parent = null;
                }

                if (parent == null)
                    return;

                // Parent-space positions are used because the element's own space turns with the
                // rotation being changed.
                Point position = e.TouchContact.GetPosition(parent);

                if (m_dPreviousPositionX.HasValue && m_dPreviousPositionY.HasValue)
                {
                    // The centre of the element is mapped into the parent, so the pivot follows
                    // the element's current position.
                    Point centerPosition = new Point();
                    centerPosition.X = m_element.ActualWidth / 2;
                    centerPosition.Y = m_element.ActualHeight / 2;

                    centerPosition = m_element.TranslatePoint(centerPosition, parent);

                    double vPrevX = (double)m_dPreviousPositionX.Value - centerPosition.X;
                    double vPrevY = (double)m_dPreviousPositionY.Value - centerPosition.Y;

                    double vTouchX = position.X - centerPosition.X;
                    double vTouchY = position.Y - centerPosition.Y;

                    // Normalizing both vectors makes the dot product the cosine of the swept
                    // angle; a zero length yields NaN, which the range test below rejects.
                    double vPrevLength = Math.Sqrt(vPrevX * vPrevX + vPrevY * vPrevY);
                    double vTouchLength = Math.Sqrt(vTouchX * vTouchX + vTouchY * vTouchY);
                    vPrevX /= vPrevLength;
                    vPrevY /= vPrevLength;
                    vTouchX /= vTouchLength;
                    vTouchY /= vTouchLength;

                    // compute cosine of angle between two vectors, which is then simplified
                    // to a dot product
                    double dp = vPrevX * vTouchX + vPrevY * vTouchY;

                    // vector cross product
                    double vResultZ = vPrevX * vTouchY - vTouchX * vPrevY;

                    // because of floating point precision, dp might slightly exceed 1 or -1,
                    // which will cause Acos() to barf
                    double angle = Math.Acos(dp) * 180.0 / Math.PI;

                    // There is no minimum distance from the centre, so small moves close to it
                    // produce large angles. Example: going from (1, 0) to (0, 1) gives 90 degrees
                    // with cross z = 1, so the rotation grows by 90.
                    if (angle > 0 && angle <= 180)
                    {
                        if (vResultZ > 0)
                            m_rotateTransform.Angle += angle;
                        else
                            m_rotateTransform.Angle -= angle;

                        AssociatedObject.NotifyRotateTransformUpdated();
                    }
                }

                // The baseline and parent are updated on every handled move, including the first
                // one after claiming the contact.
                m_dPreviousPositionX = position.X;
                m_dPreviousPositionY = position.Y;
                m_previousParent = parent;
            }
        }

        /// <summary>
        /// Clears the baseline on any capture loss, so the next move re-records a start position.
        /// </summary>
        private void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            if (m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                m_capturedTouchContacts.Remove(e.TouchContact.ID);

            if (m_touchContact != null)
            {
                if (e.TouchContact.ID == m_touchContact.ID)
                    m_touchContact = null;
            }

            m_dPreviousPositionX = null;
            m_dPreviousPositionY = null;
            m_previousParent = null;
        }
    }
}
