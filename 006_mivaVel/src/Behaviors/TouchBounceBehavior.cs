using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

using mivaVel.Input;
using mivaVel.Extensions;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// The TouchBounceBehavior adds a "bounce" effect to a UIElement when 
    /// touch down and up events occur. The bounce effect is a slight jump
    /// from normal scale to look like the button is depressed in when the
    /// user is pressing it.
    /// </summary>
    public class TouchBounceBehavior : Behavior<InteractiveUIElement>
    {
        // Element on which the behavior is executing
        private UIElement m_element;

        // Storyboard members for touch down and up events.
        private DoubleAnimationUsingKeyFrames m_xTouchDownAnimation = new DoubleAnimationUsingKeyFrames();
        /// <summary>
        /// All animations and storyboards are built once in OnAttached and reused on every touch.
        /// </summary>
        private DoubleAnimationUsingKeyFrames m_yTouchDownAnimation = new DoubleAnimationUsingKeyFrames();
        private Storyboard m_touchDownStoryboard = new Storyboard();
        private DoubleAnimationUsingKeyFrames m_xTouchUpAnimation = new DoubleAnimationUsingKeyFrames();
        private DoubleAnimationUsingKeyFrames m_yTouchUpAnimation = new DoubleAnimationUsingKeyFrames();
        private Storyboard m_touchUpStoryboard = new Storyboard();

        // ScaleTransform for animating when the on down and up events.
        private ScaleTransform m_bounceTransform;

        /// <summary>
        /// Called from base to initialize the behavior.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Store an instance of the element we're executing on
            m_element = AssociatedObject.UIElement;

            // Add render transform to element
            TransformGroup group = new TransformGroup();
            // The bounce scale is placed first in the group so it is applied before any transform
            // the element already had.
            m_bounceTransform = new ScaleTransform();
            group.Children.Add(m_bounceTransform);

            /* If there is an existing transform, preserve it by adding it to 
             * the transform group. */
            if (m_element.RenderTransform != null)
            {
                // An existing transform is kept as a child rather than replaced, so layout offsets
                // or other effects still apply.
                group.Children.Add(m_element.RenderTransform);
            }


            m_element.RenderTransform = group;

            TouchInputManager.AddTouchContactDownHandler(m_element, 
                UIElement_TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(m_element, 
                UIElement_TouchContactUp);

            // On Touch Down Storyboard
            Extensions.Extensions.KeyFramePair[] kfp =
            {
                new Extensions.Extensions.KeyFramePair(1.217, 200),
                new Extensions.Extensions.KeyFramePair(1.140, 300),
                new Extensions.Extensions.KeyFramePair(1.199, 400)
            };

            // The same frames drive X and Y so the element scales uniformly.
            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(
                m_xTouchDownAnimation.KeyFrames, kfp);
            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(
                m_yTouchDownAnimation.KeyFrames, kfp);

            m_touchDownStoryboard.Children.Add(m_xTouchDownAnimation);
            m_touchDownStoryboard.Children.Add(m_yTouchDownAnimation);

            // On Touch Up Storyboard
            Extensions.Extensions.KeyFramePair[] kfp2 = 
            {
                new Extensions.Extensions.KeyFramePair(1.199, 0),
                new Extensions.Extensions.KeyFramePair(0.951, 200),
                new Extensions.Extensions.KeyFramePair(1.1, 300),
                new Extensions.Extensions.KeyFramePair(1, 500)
            };

            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(
                m_xTouchUpAnimation.KeyFrames, kfp2);
            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(
                m_yTouchUpAnimation.KeyFrames, kfp2);

            m_touchUpStoryboard.Children.Add(m_xTouchUpAnimation);
            m_touchUpStoryboard.Children.Add(m_yTouchUpAnimation);

            // Target our ScaleTransforms
            Storyboard.SetTarget(m_xTouchDownAnimation, m_bounceTransform);
            Storyboard.SetTarget(m_yTouchDownAnimation, m_bounceTransform);
            Storyboard.SetTargetProperty(m_xTouchDownAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(m_yTouchDownAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));

            Storyboard.SetTarget(m_xTouchUpAnimation, m_bounceTransform);
            Storyboard.SetTarget(m_yTouchUpAnimation, m_bounceTransform);
            Storyboard.SetTargetProperty(m_xTouchUpAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(m_yTouchUpAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));
        }

        /// <summary>
        /// Called from base to uninitialize the behavior.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Get a handle to the transform group
            TransformGroup group = m_element.RenderTransform as TransformGroup;
            // Only the transform this behavior added is removed; if the element's transform was
            // replaced since, nothing is touched.
            if (group != null && group.Children.Contains(m_bounceTransform))
            {
                // If our transform is on the TransformGroup, remove it
                group.Children.Remove(m_bounceTransform);

                // If the TransformGroup only has a single transform left,
                // replace it with the default RenderTransform
                if (group.Children.Count == 1)
                {
                    m_element.RenderTransform = group.Children[0];
                }
            }

            TouchInputManager.RemoveTouchContactDownHandler(m_element,
                UIElement_TouchContactDown);
            TouchInputManager.RemoveTouchContactUpHandler(m_element,
                UIElement_TouchContactUp);
        }

        /// <summary>
        /// Begins the OnTouchDown storyboard animation.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Event information.</param>
        private void UIElement_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Begin restarts the storyboard, so repeated presses replay the bounce from its first
            // frame.
            m_touchDownStoryboard.Begin();
        }

        /// <summary>
        /// Begins the OnTouchUp storyboard animation.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Event information.</param>
        private void UIElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            m_touchUpStoryboard.Begin();
        }

    }
}
