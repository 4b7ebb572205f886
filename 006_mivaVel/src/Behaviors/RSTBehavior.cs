/*
 * Turns gestures of two or more fingers on an interactive element into rotation, pinch scaling and
 * dragging. A move from a contact not yet in the shared captured-contacts dictionary captures it,
 * makes it the key contact and clears every baseline. Once at least two contacts are captured,
 * each move computes the centroid of all contacts and their mean distance from it in the parent's
 * coordinates. It then rotates by the turn of the key-to-centroid direction, scales by the ratio
 * of mean distances within limits set relative to a stored original scale, and drags by the
 * centroid's movement. On capture loss, the contact is removed, a new key contact is picked when
 * needed, and the baselines are cleared.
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
    public class RSTBehavior : Behavior<InteractiveFrameworkElement>
    {
        private bool m_bIsRotateEnabled = true;
        public bool IsRotateEnabled
        {
            get { return m_bIsRotateEnabled; }
            set { m_bIsRotateEnabled = value; }
        }

        private bool m_bIsScaleEnabled = true;
        public bool IsScaleEnabled
        {
            get { return m_bIsScaleEnabled; }
            set { m_bIsScaleEnabled = value; }
        }

        private bool m_bIsTranslateEnabled = true;
        public bool IsTranslateEnabled
        {
            get { return m_bIsTranslateEnabled; }
            set { m_bIsTranslateEnabled = value; }
        }

        /// <summary>
        /// When on, losing the key contact animates the scale back to the stored original over half
        /// a second.
        /// </summary>
        private bool m_bIsZoomSnapBackEnabled = false;
        public bool IsZoomSnapBackEnabled
        {
            get { return m_bIsZoomSnapBackEnabled; }
            set { m_bIsZoomSnapBackEnabled = value; }
        }

        /// <summary>
        /// The contact whose direction toward the centroid measures rotation; it is replaced when a
        /// new contact is captured or when it loses capture.
        /// </summary>
        private TouchContact m_keyTouchContact;
        /// <summary>
        /// The key contact's previous position in parent space, used as the start of the previous
        /// rotation vector.
        /// </summary>
        private double? m_dPreviousKeyPositionX = null;
        private double? m_dPreviousKeyPositionY = null;
        /// <summary>
        /// The previous centroid in parent space; it serves both the rotation vector and the drag
        /// delta.
        /// </summary>
        private double? m_dPreviousPositionX = null;
        private double? m_dPreviousPositionY = null;
        /// <summary>
        /// The previous mean distance of the contacts from the centroid; each scale ratio is taken
        /// against it.
        /// </summary>
        private double? m_dPreviousDistance = null;
        private UIElement m_previousParent = null;

        private FrameworkElement m_element;
        private Dictionary<int, TouchContact> m_capturedTouchContacts;
        private RotateTransform m_rotateTransform;
        private ScaleTransform m_scaleTransform;
        private TranslateTransform m_translateTransform;
        /// <summary>
        /// The reference scale for the MinScale and MaxScale limits and the snap-back target; it is
        /// taken from the current scale in OnAttached and can be replaced through
        /// SetOriginalScaleTransform.
        /// </summary>
        private Point m_originalScale;

        /// <summary>
        /// Changes only the reference used by later clamping and snap-back; the current scale is
        /// left as it is.
        /// </summary>
        public void SetOriginalScaleTransform(double scaleX, double scaleY)
        {
            m_originalScale.X = scaleX;
            m_originalScale.Y = scaleY;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = AssociatedObject.FrameworkElement;
            m_rotateTransform = AssociatedObject.RotateTransform;
            m_scaleTransform = AssociatedObject.ScaleTransform;
            m_translateTransform = AssociatedObject.TranslateTransform;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            m_originalScale = new Point(m_scaleTransform.ScaleX, m_scaleTransform.ScaleY);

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
            // if touch contact has not yet being captured
            if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                if (e.TouchContact.CapturedElement == null)
                    e.TouchContact.Capture(m_element);

                if (e.TouchContact.CapturedElement != m_element)
                    return;

                if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);

                // Each newly captured contact becomes the key contact, and all baselines are
                // cleared because adding a finger shifts the centroid and mean radius; without
                // this reset, the shift would be applied as a sudden drag and zoom.
                m_keyTouchContact = e.TouchContact;
                m_dPreviousKeyPositionX = null;
                m_dPreviousKeyPositionY = null;
                m_dPreviousPositionX = null;
                m_dPreviousPositionY = null;
                m_dPreviousDistance = null;
                m_previousParent = null;
            }
            else
            {
                // A lone captured finger does nothing in this behavior.
                if (m_capturedTouchContacts.Count < 2)
                    return;

                // get parent element; convert position and rect to its coordinate system
                UIElement parent = AssociatedObject.FrameworkElement.Parent as UIElement;

                if (m_previousParent != null && parent != m_previousParent)
                {
                    m_previousParent = parent;
                    parent = null;
                }

                if (parent == null)
                {
                    return;
                }

                // The centroid is averaged in the element's own coordinates, so the same local
                // point can be mapped into the parent again after scaling to measure how far it
                // drifted.
                Point centerPosition = new Point(0, 0);

                foreach (TouchContact tc in m_capturedTouchContacts.Values)
                {
                    Point pos = tc.GetPosition(m_element);
                    centerPosition.X += pos.X;
                    centerPosition.Y += pos.Y;
                }
                centerPosition.X /= m_capturedTouchContacts.Count;
                centerPosition.Y /= m_capturedTouchContacts.Count;

                Point centerPositionOuter = m_element.TranslatePoint(centerPosition, parent);

                // Mean distance of the contacts from the centroid in parent space; for example,
                // two fingers 100 units apart give a radius of 50.
                double dCenterRadius = 0;
                foreach (TouchContact tc in m_capturedTouchContacts.Values)
                {
                    Point pos = tc.GetPosition(parent);
                    dCenterRadius += Math.Sqrt((pos.X - centerPositionOuter.X) * (pos.X - centerPositionOuter.X) +
                                               (pos.Y - centerPositionOuter.Y) * (pos.Y - centerPositionOuter.Y));
                }
                dCenterRadius /= m_capturedTouchContacts.Count;

                Point keyPosition = m_keyTouchContact.GetPosition(parent);

                // Rotation needs both a previous centroid and a previous key position, so it first
                // happens on the second move after any baseline reset.
                if (m_dPreviousPositionX.HasValue && m_dPreviousPositionY.HasValue &&
                    m_dPreviousKeyPositionX.HasValue && m_dPreviousKeyPositionY.HasValue &&
                    (m_capturedTouchContacts.Count >= 2))
                {
                    // Both vectors run from the key contact to the centroid, before and now, and
                    // are normalized so the dot product is the cosine of the turn.
                    double vPrevX = (double)m_dPreviousPositionX.Value - (double)m_dPreviousKeyPositionX.Value;
                    double vPrevY = (double)m_dPreviousPositionY.Value - (double)m_dPreviousKeyPositionY.Value;

                    double vTouchX = centerPositionOuter.X - keyPosition.X;
                    double vTouchY = centerPositionOuter.Y - keyPosition.Y;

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

                    // Example: a key-to-centroid direction turning from (1, 0) to (0, 1) gives an
                    // angle of 90 and cross z = 1, so 90 is added; a NaN angle from a zero-length
                    // vector fails the test and skips rotation.
                    if (m_bIsRotateEnabled && angle > 0 && angle <= 180)
                    {
                        if (vResultZ > 0)
                            m_rotateTransform.Angle += angle;
                        else
                            m_rotateTransform.Angle -= angle;

                        AssociatedObject.NotifyRotateTransformUpdated();
                    }
                }

                // The key position is recorded whether or not rotation ran, so the next event
                // measures only its own turn.
                m_dPreviousKeyPositionX = keyPosition.X;
                m_dPreviousKeyPositionY = keyPosition.Y;
                
                if (m_bIsScaleEnabled && m_dPreviousDistance.HasValue)
                {
                    // Example: a radius of 50 followed by 75 gives a ratio of 1.5, multiplying
                    // both scale factors by 1.5 unless that crosses a limit.
                    double dRatio = dCenterRadius / (double)m_dPreviousDistance.Value;

                    // Clamps to the lower limit only while shrinking; with original 1, MinScale
                    // 0.5, current 0.6 and ratio 0.8 the result would be 0.48, so the scale is set
                    // to 0.5 instead. A scale already below the limit can still grow, because a
                    // ratio above 1 falls through to the multiply branch.
                    if ((m_scaleTransform.ScaleX * dRatio < m_originalScale.X * AssociatedObject.MinScale ||
                         m_scaleTransform.ScaleY * dRatio < m_originalScale.Y * AssociatedObject.MinScale) &&
                        dRatio < 1)
                    {
                        m_scaleTransform.ScaleX = m_originalScale.X * AssociatedObject.MinScale;
                        m_scaleTransform.ScaleY = m_originalScale.Y * AssociatedObject.MinScale;
                    }
                    else if ((m_scaleTransform.ScaleX * dRatio > m_originalScale.X * AssociatedObject.MaxScale ||
                              m_scaleTransform.ScaleY * dRatio > m_originalScale.Y * AssociatedObject.MaxScale) &&
                             dRatio > 1)
                    {
                        m_scaleTransform.ScaleX = m_originalScale.X * AssociatedObject.MaxScale;
                        m_scaleTransform.ScaleY = m_originalScale.Y * AssociatedObject.MaxScale;
                    }
                    else
                    {
                        m_scaleTransform.ScaleX *= dRatio;
                        m_scaleTransform.ScaleY *= dRatio;
                    }

                    // due to a difference in	coordinate systems after the image has
                    // been scaled, we need to reposition it so that the center position
                    // hasn't changed after the scaling operation
                    Point scaledCenterPositionOuter = m_element.TranslatePoint(centerPosition, parent);
                    // Shifts the translation by how far the same local centroid moved, so the
                    // point between the fingers stays in place; this runs even when translation is
                    // disabled.
                    m_translateTransform.X += centerPositionOuter.X - scaledCenterPositionOuter.X;
                    m_translateTransform.Y += centerPositionOuter.Y - scaledCenterPositionOuter.Y;

                    AssociatedObject.NotifyScaleTransformUpdated();
                }

                // Stored on every event, so the next ratio compares consecutive moves only.
                m_dPreviousDistance = dCenterRadius;

                
                if (m_bIsTranslateEnabled &&
                    m_dPreviousPositionX.HasValue && m_dPreviousPositionY.HasValue)
                {
                    // Drags by how far the centroid moved in parent space since the last event, on
                    // top of any scale compensation above.
                    m_translateTransform.X += centerPositionOuter.X - (double)m_dPreviousPositionX.Value;
                    m_translateTransform.Y += centerPositionOuter.Y - (double)m_dPreviousPositionY.Value;

                    AssociatedObject.NotifyTranslateTransformUpdated();
                }

                // The previous centroid is stored last, after the rotation and drag steps have
                // read the old value.
                m_dPreviousPositionX = centerPositionOuter.X;
                m_dPreviousPositionY = centerPositionOuter.Y;
            }
        }

        private void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            // Removal comes first, so the replacement key contact below is drawn only from the
            // contacts that remain.
            if (m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                m_capturedTouchContacts.Remove(e.TouchContact.ID);

            if (m_keyTouchContact != null)
            {
                if (e.TouchContact.ID == m_keyTouchContact.ID)
                {
                    // The new key contact is the last entry in the dictionary's enumeration; when
                    // no contacts are left, it becomes null.
                    if (m_capturedTouchContacts.Count > 0)
                        m_keyTouchContact = m_capturedTouchContacts.Last().Value;
                    else
                        m_keyTouchContact = null;

                    // Snap-back fires only when the key contact is lost, not when other fingers
                    // lift.
                    if (IsZoomSnapBackEnabled)
                        AssociatedObject.AnimateScale(m_originalScale.X, m_originalScale.Y, 0, 0, TimeSpan.FromSeconds(0.5));
                }
            }

            // Every baseline is cleared on any loss, because the centroid and radius jump when a
            // finger leaves.
            m_dPreviousKeyPositionX = null;
            m_dPreviousKeyPositionY = null;
            m_dPreviousPositionX = null;
            m_dPreviousPositionY = null;
            m_dPreviousDistance = null;
            m_previousParent = null;
        }
    }
}
