/*
 * Keeps the attached element rotated according to where its centre sits around the centre of its
 * parent. On every translate update it takes the vector from the parent centre to the element's
 * centre and turns it into an angle. It writes that angle straight to the rotate transform, with
 * no animation. An element without a FrameworkElement parent is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Extensions;
using mivaVel.Input;

namespace mivaVel.Behaviors
{
    public class RadialOrientBehavior : Behavior<InteractiveFrameworkElement>
    {

        private const double AccelerationRatio = 0.1;
        private const double DecelerationRatio = 0.9;
        private const double AnimationDuration = 300;
        private FrameworkElement m_element;
        private Dictionary<int, TouchContact> m_capturedTouchContacts;

        protected override void OnAttached()
        {
            base.OnAttached();
            m_element = AssociatedObject.FrameworkElement;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            AssociatedObject.TranslateTransformUpdated += InteractiveFrameworkElement_TranslateTransformUpdated;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.TranslateTransformUpdated -= InteractiveFrameworkElement_TranslateTransformUpdated;
        }


        private void InteractiveFrameworkElement_TranslateTransformUpdated(object sender, EventArgs e)
        {
            FrameworkElement parent = m_element.Parent as FrameworkElement;
            if (parent == null)
            {
                return;
            }

            // The probable size from the extension methods, not ActualWidth, gives the centre used
            // here.
            double dWidth = m_element.GetProbableWidth();
            double dHeight = m_element.GetProbableHeight();

            Point ptCenterPosition = new Point(dWidth / 2, dHeight / 2);
            ptCenterPosition = m_element.TranslatePoint(ptCenterPosition, parent);

            // Example: a parent of 800 by 600 and an element centre at (400,500) give (0,200),
            // which is normalized to (0,1).
            double v0 = ptCenterPosition.X - parent.ActualWidth / 2;
            double v1 = ptCenterPosition.Y - parent.ActualHeight / 2;

            // sin = opposite/hyp; cos = adjacent/hyp; tan = opposite/adjacent = sin/cos

            double vectorMagnitude = Math.Sqrt((v0 * v0) + (v1 * v1));

            v0 /= vectorMagnitude;
            v1 /= vectorMagnitude;

            double dotProduct = v0 * 1 + v1 * 0;
            double crossProduct = v0 * 0 + -1 * v1;

            double dAngle = (Math.Acos(dotProduct) * 180.0 / Math.PI);

            if (dAngle < 0.0 || dAngle > 180.0)
            {
                return;
            }

            // For (0,1), Acos gives 90 and the cross term is -1, so the angle becomes 0; a centre
            // right of the parent centre gives -90, and one above gives -180.
            if (crossProduct < 0)
            {
                dAngle -= 90.0;
            }
            else
            {
                dAngle = -dAngle - 90.0;
            }

            AssociatedObject.RotateTransform.Angle = dAngle;
        }
    }
}
