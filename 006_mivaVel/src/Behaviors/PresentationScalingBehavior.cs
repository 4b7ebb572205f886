using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Table.Utilities;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Behavior that maximizes the size of the parent container of an interactive element when it is scaled enough.
    /// </summary>
    public class PresentationScalingBehavior : Behavior<InteractiveFrameworkElement>
    {
        private const double AccelerationRatio = 0.1;
        private const double DecelerationRatio = 0.9;
        private const double AnimationDuration = 400;
        private const double MaxScaleOffset = 0.1;

        private Point m_originalScale = new Point(1.0, 1.0);
        private FrameworkElement m_element;
        private Dictionary<int, TouchContact> m_capturedTouchContacts;

        public void SetOriginalScaleTransform(double scaleX, double scaleY)
        {
            m_originalScale.X = scaleX;
            m_originalScale.Y = scaleY;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = this.AssociatedObject.FrameworkElement;
            m_capturedTouchContacts = this.AssociatedObject.CapturedTouchContacts;

            TouchInputManager.AddTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);
        }

        protected override void OnDetaching()
        {
            TouchInputManager.RemoveTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);
        }

        /// <summary>
        /// Implements maximize of parent container of the behavior's associated object.
        /// </summary>
        private void FrameworkElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // we need to make sure that there are no remaining touch contacts captured on the element being scaled
            if (m_capturedTouchContacts.Count > 1)
            {
                return;
            }

            // calculate current relative maximum to see if it approached enough to do ending scale
            // comparing current scale with maximum scale to see if enough for end scaling
            if (this.AssociatedObject.ScaleTransform.ScaleX < this.AssociatedObject.MaxScale - MaxScaleOffset 
                && this.AssociatedObject.ScaleTransform.ScaleY < this.AssociatedObject.MaxScale - MaxScaleOffset)
            {
                return;
            }

            FrameworkElement parent = m_element.Parent as FrameworkElement;
            if (parent == null)
            {
                return;
            }

            // calculate rotate target
            double dRotateAngle = this.AssociatedObject.RotateTransform.Angle % 360;
            if (dRotateAngle > 180)
            {
                dRotateAngle -= 360;
            }
            else if (dRotateAngle < -180)
            {
                dRotateAngle += 360;
            }

            if (dRotateAngle > 90)
            {
                dRotateAngle = -180 + dRotateAngle;
            }
            else if (dRotateAngle < -90)
            {
                dRotateAngle = 180 + dRotateAngle;
            }
            // The target subtracts the offset from the current angle; for example 100 folds to
            // -80, and the target becomes 180.
            dRotateAngle = this.AssociatedObject.RotateTransform.Angle - dRotateAngle;

            // calculate translate target
            double dTranslateX = parent.ActualWidth / 2 - m_element.ActualWidth / 2;
            double dTranslateY = parent.ActualHeight / 2 - m_element.ActualHeight / 2;

            // calculate scale target
            Rect screenRect = Display.GetScreenRectInBackgroundCoords();
            double fDestWidth = screenRect.Width;
            double fDestHeight = Display.GetScreenRectInBackgroundCoords().Height;

            double fScreenRatio = fDestWidth / fDestHeight;

            // estimate width
            double fOriginalWidth = m_element.ActualWidth / m_originalScale.X;
            double fOriginalHeight = m_element.ActualHeight / m_originalScale.Y;

            // calculate scale ratio
            double fScaleRatio = Math.Min(fDestWidth / fOriginalWidth, fDestHeight / fOriginalHeight);

            double fDestScaleX = fScaleRatio;
            double fDestScaleY = fScaleRatio;

            fDestScaleX = fScaleRatio / m_originalScale.X;
            fDestScaleY = fScaleRatio / m_originalScale.Y;

            this.AssociatedObject.AnimateRotateScaleTranslate(dRotateAngle,
                                                          fDestScaleX,
                                                          fDestScaleY,
                                                          dTranslateX,
                                                          dTranslateY,
                                                          AccelerationRatio,
                                                          DecelerationRatio,
                                                          TimeSpan.FromMilliseconds(AnimationDuration));


        }
    }
}
