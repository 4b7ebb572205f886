/*
 * Drives single-finger rotate-and-drag of an interactive element from touch moves. On its first
 * move, a contact is captured, added to the shared captured-contacts dictionary and the baseline
 * is cleared. Later moves from that same contact, while it is the only one captured, are compared
 * with the previous position in the parent's coordinates. A touch far from the element's centre
 * spins the element about its centre and slides it radially, while a touch near the centre only
 * drags it. Losing capture of any contact clears the baseline, so the next move starts fresh.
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
    public class RNTBehavior : Behavior<InteractiveFrameworkElement>
    {
        private bool m_bIsRotateEnabled = true;
        public bool IsRotateEnabled
        {
            get { return m_bIsRotateEnabled; }
            set { m_bIsRotateEnabled = value; }
        }

        private bool m_bIsTranslateEnabled = true;
        public bool IsTranslateEnabled
        {
            get { return m_bIsTranslateEnabled; }
            set { m_bIsTranslateEnabled = value; }
        }

        /// <summary>
        /// The one contact this behavior follows; it is null until a move event claims one, and is
        /// reset to null when that contact loses capture.
        /// </summary>
        private TouchContact m_touchContact;
        /// <summary>
        /// Last position of the tracked contact in the parent's coordinates; null means there is no
        /// baseline yet, so the next move only records a position and moves nothing.
        /// </summary>
        private double? m_dPreviousPositionX = null;
        private double? m_dPreviousPositionY = null;
        private UIElement m_previousParent = null;

        private FrameworkElement m_element;
        /// <summary>
        /// This is the same dictionary the other behaviors take from AssociatedObject, so its count
        /// reflects every finger captured on the element, not only the one this behavior tracks.
        /// </summary>
        private Dictionary<int, TouchContact> m_capturedTouchContacts;
        private RotateTransform m_rotateTransform;
        private ScaleTransform m_scaleTransform;
        private TranslateTransform m_translateTransform;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Caches the element, its three transforms and the contact dictionary once; the
            // handlers below change these transform objects in place.
            m_element = AssociatedObject.FrameworkElement;
            m_rotateTransform = AssociatedObject.RotateTransform;
            m_scaleTransform = AssociatedObject.ScaleTransform;
            m_translateTransform = AssociatedObject.TranslateTransform;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            // Handlers are registered on the element, so only moves and capture losses routed to
            // it reach this behavior; OnDetaching removes the same two.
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
            // With no contact tracked yet, this move only claims a contact and sets no baseline,
            // so movement begins on later events.
            if (m_touchContact == null)
            {
                // Captures a contact nobody holds; a contact already captured by another element
                // fails the next check and is ignored.
                if (e.TouchContact.CapturedElement == null)
                    e.TouchContact.Capture(m_element);

                if (e.TouchContact.CapturedElement != m_element)
                    return;

                // The add is guarded because another behavior on the same element may already have
                // registered this ID.
                if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);

                m_touchContact = e.TouchContact;
                m_dPreviousPositionX = null;
                m_dPreviousPositionY = null;
                m_previousParent = null;
            }
            else
            {
                // Acts only while a single finger is captured on the element and it is the tracked
                // one; with two or more, this behavior does nothing.
                if ((1 != m_capturedTouchContacts.Count) || (e.TouchContact.ID != m_touchContact.ID))
                    return;

                UIElement parent = m_element.Parent as UIElement;

                if (m_previousParent != null && parent != m_previousParent)
                {
                    m_previousParent = parent;
                    parent = null;
                }

                if (parent == null)
                    return;

                // Positions are taken in the parent's space because the element's own space
                // rotates and moves with the transforms being changed here.
                Point position = e.TouchContact.GetPosition(parent);

                if (m_dPreviousPositionX.HasValue && m_dPreviousPositionY.HasValue)
                {
                    // The centre of the element in its own coordinates is mapped into the parent,
                    // so it reflects the current rotation, scale and translation.
                    Point centerPosition = new Point();
                    centerPosition.X = m_element.ActualWidth / 2;
                    centerPosition.Y = m_element.ActualHeight / 2;

                    centerPosition = m_element.TranslatePoint(centerPosition, parent);

                    // These are the vectors from the centre to the previous and current touch;
                    // both are normalized below so the dot product is the cosine of the turn.
                    double vPrevX = (double)m_dPreviousPositionX.Value - centerPosition.X;
                    double vPrevY = (double)m_dPreviousPositionY.Value - centerPosition.Y;

                    double vTouchX = position.X - centerPosition.X;
                    double vTouchY = position.Y - centerPosition.Y;

                    // If the previous touch sat exactly on the centre, the division gives NaN and
                    // the angle becomes NaN, which fails the range test below, so that event does
                    // not rotate.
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

                    // only rotate when the touch is far enough from the center
                    double diag = Math.Min(m_element.ActualWidth * m_scaleTransform.ScaleX * .45,
                                           m_element.ActualHeight * m_scaleTransform.ScaleY * .45);
                    // Example: a 200 by 100 element at scale 1 gives diag = min(90, 45) = 45, so
                    // the finger must be more than 45 units from the centre to rotate; closer in,
                    // the else branch drags instead.
                    if (m_bIsRotateEnabled && vTouchLength > diag)
                    {
                        // Example: previous vector (1, 0) and current (0, 1) give dp = 0, angle =
                        // 90 and cross z = 1, so the rotation grows by 90; swapping the two gives
                        // z = -1 and subtracts 90.
                        if (angle > 0 && angle <= 180)
                        {
                            if (vResultZ > 0)
                                m_rotateTransform.Angle += angle;
                            else
                                m_rotateTransform.Angle -= angle;

                            AssociatedObject.NotifyRotateTransformUpdated();

                            // diffLength is how much farther the finger is from the centre than
                            // before; moving the element that far along the new direction follows
                            // the finger radially, so going from 100 to 110 units shifts the
                            // element 10 units outward.
                            if (m_bIsTranslateEnabled)
                            {
                                // translate image when rotating to keep it from "jumping"
                                double diffLength = vTouchLength - vPrevLength;
                                m_translateTransform.X += vTouchX * diffLength;
                                m_translateTransform.Y += vTouchY * diffLength;

                                AssociatedObject.NotifyTranslateTransformUpdated();
                            }
                        }
                    }
                    else
                    {
                        // not rotating, just translate
                        if (m_bIsTranslateEnabled)
                        {
                            // A plain drag adds the finger's parent-space movement since the last
                            // event.
                            m_translateTransform.X += position.X - (double)m_dPreviousPositionX.Value;
                            m_translateTransform.Y += position.Y - (double)m_dPreviousPositionY.Value;

                            AssociatedObject.NotifyTranslateTransformUpdated();
                        }
                    }
                }

                // The baseline updates on every handled move, even when rotation was skipped, so
                // each delta is measured from the event just before.
                m_dPreviousPositionX = position.X;
                m_dPreviousPositionY = position.Y;
            }
        }

        /// <summary>
        /// Runs whenever any contact loses capture from this element, whether or not it is the
        /// tracked one.
        /// </summary>
        private void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            // Keeps the shared dictionary in step so the single-contact check above sees the true
            // count.
            if (m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                m_capturedTouchContacts.Remove(e.TouchContact.ID);

            if (m_touchContact != null)
            {
                if (e.TouchContact.ID == m_touchContact.ID)
                    m_touchContact = null;
            }

            // The baseline is cleared on every loss, so after fingers change, the next move
            // re-records a position instead of applying a jump.
            m_dPreviousPositionX = null;
            m_dPreviousPositionY = null;
            m_previousParent = null;
        }
    }
}
