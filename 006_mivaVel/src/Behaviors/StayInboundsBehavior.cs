/*
 * Pulls an interactive element back inside a bounding area with a short translate animation when
 * it ends up outside. By default the area is the screen rectangle in background coordinates;
 * otherwise it is the parent's bounding rectangle. Either the element's centre or all four of its
 * corners must lie within that area. A check runs when a touch lifts with at most one contact
 * captured, when the element raises InteractiveTransformAnimated while not animating, when the
 * size changes in whole-area mode, or on request through EnforceBoundsNow. Each check computes a
 * corrected translation and animates to it only if it differs from the current one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interactivity;
using mivaVel.Input;
using mivaVel.Extensions;
using mivaVel.Table.Utilities;

namespace mivaVel.Behaviors
{
    public class StayInboundsBehavior : Behavior<InteractiveFrameworkElement>
    {
        /// <summary>
        /// Easing ratios and length, in milliseconds, of the animation that moves the element back.
        /// </summary>
        private const double AccelerationRatio = 0.1;
        private const double DecelerationRatio = 0.9;
        private const double AnimationDuration = 200;

        /// <summary>
        /// By default the bound is the screen, and only the centre must stay inside it.
        /// </summary>
        private bool m_boundToScreenNotParent = true;
        private bool m_boundCenter = true;

        private FrameworkElement m_element;
        private Dictionary<int, TouchContact> m_capturedTouchContacts;

        public void SetBoundToScreenNotParent(bool val)
        {
            m_boundToScreenNotParent = val;
        }

        public void SetBoundCenter(bool val)
        {
            m_boundCenter = val;
        }

        public void EnforceBoundsNow()
        {
            EnforceBounds();
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = AssociatedObject.FrameworkElement;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            AssociatedObject.InteractiveTransformAnimated += new EventHandler(InteractiveFrameworkElement_InteractiveTransformAnimated);
            TouchInputManager.AddTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);

            m_element.SizeChanged += new SizeChangedEventHandler(m_element_SizeChanged);
        }

        void m_element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A size change can push corners out of bounds, so whole-area mode rechecks here;
            // centre mode does not.
            if (!m_boundCenter)
                EnforceBounds();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Removing a new delegate for the same target and method detaches the handler that
            // OnAttached added.
            AssociatedObject.InteractiveTransformAnimated -= new EventHandler(InteractiveFrameworkElement_InteractiveTransformAnimated);
            TouchInputManager.RemoveTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);
            m_element.SizeChanged -= new SizeChangedEventHandler(m_element_SizeChanged);
        }

        private void InteractiveFrameworkElement_InteractiveTransformAnimated(object sender, EventArgs e)
        {
            // Checks only when the element reports that no animation is running.
            if (!AssociatedObject.IsAnimating)
                EnforceBounds();
        }

        private void FrameworkElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Waits until at most one contact remains captured, so bounds are not enforced in the
            // middle of a multi-finger gesture.
            if (m_capturedTouchContacts.Count > 1)
                return;

            if (!AssociatedObject.IsAnimating)
                EnforceBounds();
        }

        /// <summary>
        /// Takes into account whether the element's center or its whole area is to be kept
        /// within the screen or the parent container, and returns the translation that keeps it there
        /// </summary>
        private Point CalculatePossibleBoundsTranslation()
        {
            // Returned as is when there is no parent, which means a zero translation rather than
            // an unchanged one; IsItOutOfBounds checks for the parent first, so this value is
            // never compared.
            Point returnTranslate = new Point(0, 0);

            FrameworkElement parent = m_element.Parent as FrameworkElement;

            if (parent == null)
                return returnTranslate;

            Rect bound = Extensions.Extensions.GetBoundingRect(parent);

            // Screen mode replaces the parent rectangle entirely.
            if (m_boundToScreenNotParent)
                bound = mivaVel.Table.Utilities.Display.GetScreenRectInBackgroundCoords();

            double newTranslationX = AssociatedObject.TranslateTransform.X;
            double newTranslationY = AssociatedObject.TranslateTransform.Y;

            if(m_boundCenter)
            {
                Point center = new Point(m_element.ActualWidth / 2, m_element.ActualHeight / 2);
                center = m_element.TranslatePoint(center, parent);

                // The element's centre in parent space is checked against the bound with a 20-unit
                // argument, and both translation values are adjusted in place.
                Display.FixTranslateForClipRect(ref newTranslationX, ref newTranslationY, center, bound, 20);
            }
            else
            {
                Point[] corners = new Point[4];
                corners[0] = m_element.TranslatePoint(new Point(0, 0), parent);
                corners[1] = m_element.TranslatePoint(new Point(m_element.ActualWidth, 0), parent);
                corners[2] = m_element.TranslatePoint(new Point(m_element.ActualWidth, m_element.ActualHeight), parent);
                corners[3] = m_element.TranslatePoint(new Point(0, m_element.ActualHeight), parent);

                // Each corner is corrected in turn, and every corner is then shifted by that
                // correction, so later corners are checked against the position already moved by
                // earlier ones.
                for(int i=0; i<4; ++i)
                {
                    double prevTranslateX = newTranslationX;
                    double prevTranslateY = newTranslationY;

                    // boundAmount: 0 prevents the object from being pushed off the display
                    Display.FixTranslateForClipRect(ref newTranslationX, ref newTranslationY, corners[i], bound, 0);
                    for(int j=0; j<4; ++j)
                    {
                        corners[j].X += newTranslationX - prevTranslateX;
                        corners[j].Y += newTranslationY - prevTranslateY;
                    }
                }
            }

            returnTranslate.X = newTranslationX;
            returnTranslate.Y = newTranslationY;
            return returnTranslate;
        }

        /// <summary>
        /// Determines if object is out of bounds
        /// </summary>
        public bool IsItOutOfBounds()
        {
            FrameworkElement parent = m_element.Parent as FrameworkElement;
            if (parent == null) return false;

            Point newTranslation = CalculatePossibleBoundsTranslation();
            // Any difference from the current translation, however small, counts as out of bounds.
            if (newTranslation.X != AssociatedObject.TranslateTransform.X ||
                newTranslation.Y != AssociatedObject.TranslateTransform.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if the user-touched object is out of bounds and animates it back to the
        /// closest bounds.
        /// </summary>
        private void EnforceBounds()
        {
            FrameworkElement parent = m_element.Parent as FrameworkElement;
            if (parent == null)
                return;

            // The corrected translation is computed twice, once inside this check and again below.
            if (IsItOutOfBounds())
            {
                // move image so it's wholly onscreen
                Point newTranslation = CalculatePossibleBoundsTranslation();
                // Animates to the absolute corrected translation over 200 ms, spending most of
                // that time decelerating.
                AssociatedObject.AnimateTranslate(
                    newTranslation.X,
                    newTranslation.Y,
                    AccelerationRatio,
                    DecelerationRatio,
                    TimeSpan.FromMilliseconds(AnimationDuration));
            }
        }
    }
}
