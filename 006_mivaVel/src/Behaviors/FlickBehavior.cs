/*
 * Turns the last step of a manipulation into a short animated flick when the finger lifts. The
 * element's rotate and translate update events feed two small ring buffers. From these, only the
 * difference between the newest value and the one stored before it is read, and the animated event
 * clears both. On contact up, with at most one contact left in the shared table, the stored
 * rotation step and translation step are scaled and handed to the element's animation methods.
 * Targets can be clamped to the parent or screen bounds. In radial mode the move is paired with a
 * rotation that orients the element by where it lands around the parent centre.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Table;
using mivaVel.Table.Utilities;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Behavior for an interative element that allows it to be flicked by a single finger.
    /// </summary>
    public class FlickBehavior : Behavior<InteractiveFrameworkElement>
    {
        /// <summary>
        /// Acceleration and deceleration fractions passed to each flick animation, which runs for
        /// FlickDuration milliseconds.
        /// </summary>
        private const double AccelerationRatio = 0.1;
        private const double DecelerationRatio = 0.9;
        private const double FlickDuration = 400;
        /// <summary>
        /// Smallest rotation step in degrees, and smallest translation step length, that count as a
        /// flick; smaller steps animate nothing on that axis.
        /// </summary>
        private const double MinFlickAngle = 5;
        private const double MinFlickVectorLength = 10;
        private const int MaxRotateHistorySize = 5;
        private const int MaxTranslateHistorySize = 5;
        /// <summary>
        /// Multipliers applied to the last step: a 6 degree step becomes a 30 degree flick, and an
        /// (8,6) step becomes a (48,36) offset.
        /// </summary>
        private const double RotateSpeed = 5;
        private const double TranslateSpeed = 6;

        private bool m_bIsRotateEnabled = true;
        private bool m_bIsTranslateEnabled = true;
        private bool m_bIsRadialOrientEnabled = false;
        private bool m_bIsStayInBoundsEnabled = false;
        /// <summary>
        /// Defaults to true, so bounds checks use the screen rectangle unless
        /// SetBoundToScreenNotParent(false) selects the parent's bounding rectangle.
        /// </summary>
        private bool m_boundToScreenNotParent = true;
        private FrameworkElement m_element;
        private Dictionary<int, TouchContact> m_capturedTouchContacts;

        private double[] m_aRotateHistory;
        /// <summary>
        /// Index of the newest entry, or -1 when the buffer is empty.
        /// </summary>
        private int m_iRotateHistoryFront;
        /// <summary>
        /// Index of the oldest entry, or -1 when empty; it advances when the front wraps onto it.
        /// </summary>
        private int m_iRotateHistoryRear;
        /// <summary>
        /// Newest angle minus the previous one; null until two rotate updates have arrived since
        /// the last reset.
        /// </summary>
        private double? m_dFlickAngle;

        private Point[] m_aTranslateHistory;
        private int m_iTranslateHistoryFront;
        private int m_iTranslateHistoryRear;
        /// <summary>
        /// Translation step between the two most recent translate updates; X and Y are always set
        /// together and stay null until a second update.
        /// </summary>
        private double? m_dFlickVectorX;
        private double? m_dFlickVectorY;

        public void SetBoundToScreenNotParent(Boolean val)
        {
            m_boundToScreenNotParent = val;
        }

        public bool IsRotateEnabled
        {
            get { return m_bIsRotateEnabled; }
            set { m_bIsRotateEnabled = value; }
        }

        public bool IsTranslateEnabled
        {
            get { return m_bIsTranslateEnabled; }
            set { m_bIsTranslateEnabled = value; }
        }

        public bool IsRadialOrientEnabled
        {
            get { return m_bIsRadialOrientEnabled; }
            set { m_bIsRadialOrientEnabled = value; }
        }

        public bool IsStayInBoundsEnabled
        {
            get { return m_bIsStayInBoundsEnabled; }
            set { m_bIsStayInBoundsEnabled = value; }
        }

        /// <summary>
        /// Perfrom initialization when behavior is attached to an interactive user interface element.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = AssociatedObject.FrameworkElement;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            m_aRotateHistory = new double[MaxRotateHistorySize];
            m_iRotateHistoryFront = -1;
            m_iRotateHistoryRear = -1;
            // Buffers start empty, so the first update after attaching stores a value without
            // producing a step.
            m_dFlickAngle = null;

            m_aTranslateHistory = new Point[MaxTranslateHistorySize];
            m_iTranslateHistoryFront = -1;
            m_iTranslateHistoryRear = -1;
            m_dFlickVectorX = null;
            m_dFlickVectorY = null;

            AssociatedObject.RotateTransformUpdated += InteractiveUIElement_RotateTransformInvalidated;
            AssociatedObject.TranslateTransformUpdated += InteractiveUIElement_TranslateTransformInvalidated;
            AssociatedObject.InteractiveTransformAnimated += InteractiveUIElement_InteractiveTransformAnimated;

            // Only contact up is watched; the flick data come entirely from the transform update
            // events.
            TouchInputManager.AddTouchContactUpHandler(m_element, UIElement_TouchContactUp);
        }

        /// <summary>
        /// Perform uninitialization when behavior is detached.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.RotateTransformUpdated -= InteractiveUIElement_RotateTransformInvalidated;
            AssociatedObject.TranslateTransformUpdated -= InteractiveUIElement_TranslateTransformInvalidated;
            AssociatedObject.InteractiveTransformAnimated -= InteractiveUIElement_InteractiveTransformAnimated;

            TouchInputManager.RemoveTouchContactUpHandler(m_element, UIElement_TouchContactUp);
        }

        /// <summary>
        /// Called when the element's rotation is changed, so the behavior can keep track of the element's rotate transform
        /// history in order to determine rotation velocity.
        /// </summary>
        private void InteractiveUIElement_RotateTransformInvalidated(object sender, EventArgs e)
        {
            double dAngle = AssociatedObject.RotateTransform.Angle;

            if (-1 != m_iRotateHistoryFront)
            {
                // Example: stored angles 10 then 13 give a step of 3; a third update of 18 gives
                // 5, replacing the previous step rather than summing.
                m_dFlickAngle = dAngle - m_aRotateHistory[m_iRotateHistoryFront];
            }

            // With five slots the front goes 0, 1, 2, 3, 4 and then wraps to 0.
            m_iRotateHistoryFront = (m_iRotateHistoryFront + 1) % MaxRotateHistorySize;

            if (-1 == m_iRotateHistoryRear)
            {
                m_iRotateHistoryRear = m_iRotateHistoryFront;
            }
            else if (m_iRotateHistoryFront == m_iRotateHistoryRear)
            {
                // When the wrapped front lands on the oldest slot, that slot is about to be
                // overwritten, so the rear moves to the next oldest.
                m_iRotateHistoryRear = (m_iRotateHistoryRear + 1) % MaxRotateHistorySize;
            }

            m_aRotateHistory[m_iRotateHistoryFront] = dAngle;
        }

        /// <summary>
        /// Called when the element's translation is changed, so the behavior can keep track of the element's translate
        /// transform history in order to determine translation velocity.
        /// </summary>
        private void InteractiveUIElement_TranslateTransformInvalidated(object sender, EventArgs e)
        {
            // Copies the current offsets into a Point so one array slot holds both axes.
            Point position = new Point();
            position.X = AssociatedObject.TranslateTransform.X;
            position.Y = AssociatedObject.TranslateTransform.Y;

            // Same ring-buffer steps as the rotate history, applied to the translate offsets; a
            // move from (0,0) to (8,6) leaves a step of (8,6).
            if (-1 != m_iTranslateHistoryFront)
            {
                m_dFlickVectorX = position.X - m_aTranslateHistory[m_iTranslateHistoryFront].X;
                m_dFlickVectorY = position.Y - m_aTranslateHistory[m_iTranslateHistoryFront].Y;
            }

            m_iTranslateHistoryFront = (m_iTranslateHistoryFront + 1) % MaxTranslateHistorySize;

            if (-1 == m_iTranslateHistoryRear)
            {
                m_iTranslateHistoryRear = m_iTranslateHistoryFront;
            }
            else if (m_iTranslateHistoryFront == m_iTranslateHistoryRear)
            {
                m_iTranslateHistoryRear = (m_iTranslateHistoryRear + 1) % MaxTranslateHistorySize;
            }

            m_aTranslateHistory[m_iTranslateHistoryFront] = position;
        }

        /// <summary>
        /// Called when the element is no longer being manipulated by the user, so the velocity could have been reset to an
        /// indeterminate state
        /// </summary>
        private void InteractiveUIElement_InteractiveTransformAnimated(object sender, EventArgs e)
        {
            // Clearing both histories means a contact up with no manipulation since the animation
            // finds null steps and starts no new flick.
            m_iRotateHistoryFront = -1;
            m_iRotateHistoryRear = -1;
            m_dFlickAngle = null;

            m_iTranslateHistoryFront = -1;
            m_iTranslateHistoryRear = -1;
            m_dFlickVectorX = null;
            m_dFlickVectorY = null;
        }

        private void FixTranslateForBounds(ref double translateX, ref double translateY)
        {
            // Callers pass the already scaled target offsets; the flick step is added again here
            // to the element's current centre to find where that centre will land.
            FrameworkElement parent = m_element.Parent as FrameworkElement;

            if (m_bIsStayInBoundsEnabled)
            {
                // Determine the position of the center of the object being flicked, relative to its parent panel, before it is flicked.
                Point ptCenterPosition = new Point(m_element.ActualWidth / 2, m_element.ActualHeight / 2);
                ptCenterPosition = m_element.TranslatePoint(ptCenterPosition, parent);

                // Determine the final position of the center of the object being flicked (now), relative to its parent panel, after
                // it has been flicked.
                ptCenterPosition.X += (double)m_dFlickVectorX * TranslateSpeed;
                // The casts assume the flick step is set, which each caller checks before calling.
                ptCenterPosition.Y += (double)m_dFlickVectorY * TranslateSpeed;

                // Determine the bouding rect of the parent panel.
                Rect rParentBoundingRect = parent.GetBoundingRect();
                if (m_boundToScreenNotParent)
                {
                    rParentBoundingRect = Display.GetScreenRectInBackgroundCoords();
                }

                // Display adjusts translateX and translateY against the chosen rectangle, using
                // the landing centre and a threshold of 20.
                Display.FixTranslateForClipRect(ref translateX, ref translateY, ptCenterPosition, rParentBoundingRect, 20 /*fThreshold*/);
            }
        }

        /// <summary>
        /// Called when the touch contact is released from the interactive UI element, so validate the behavior's recognition
        /// of a flick gesture.
        /// </summary>
        private void UIElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // we need to make sure that there are no remaining touch contacts captured on the element being flicked
            if (m_capturedTouchContacts.Count > 1)
            {
                return;
            }

            // In radial mode every path that finds a parent returns before the ordinary branches,
            // so a rotation flick alone never animates; without a parent the ordinary branches
            // below still run.
            if (m_bIsRadialOrientEnabled)
            {
                FrameworkElement element = m_element;
                if (element != null)
                {
                    FrameworkElement parent = element.Parent as FrameworkElement;
                    if (parent != null)
                    {
                        if (m_dFlickVectorX == null || m_dFlickVectorY == null)
                        {
                            return;
                        }

                        double distance = Math.Sqrt((double)m_dFlickVectorX * (double)m_dFlickVectorX + (double)m_dFlickVectorY * (double)m_dFlickVectorY);
                        // A translation step shorter than MinFlickVectorLength ends the handler
                        // without any animation in radial mode.
                        if (m_bIsTranslateEnabled && distance >= MinFlickVectorLength)
                        {
                            Point ptCenterPosition = new Point(element.ActualWidth / 2, element.ActualHeight / 2);
                            ptCenterPosition = element.TranslatePoint(ptCenterPosition, parent);
                            ptCenterPosition.X += (double)m_dFlickVectorX * TranslateSpeed;
                            ptCenterPosition.Y += (double)m_dFlickVectorY * TranslateSpeed;

                            // Vector from the parent centre to the landing centre, normalized next
                            // so that its X is the cosine of its angle from the positive X axis.
                            double v0 = ptCenterPosition.X - parent.ActualWidth / 2;
                            double v1 = ptCenterPosition.Y - parent.ActualHeight / 2;

                            // sin = opposite/hyp; cos = adjacent/hyp; tan = opposite/adjacent = sin/cos

                            double vectorMagnitude = Math.Sqrt((v0 * v0) + (v1 * v1));

                            v0 /= vectorMagnitude;
                            v1 /= vectorMagnitude;

                            // The dot product with (1,0) gives that cosine; the cross term with
                            // (1,0) is -v1, whose sign says whether the point lies above or below
                            // the parent centre in screen coordinates, where Y grows downward.
                            double dotProduct = v0 * 1 + v1 * 0;
                            double crossProduct = v0 * 0 + -1 * v1;

                            // Acos returns 0 to 180 degrees, so the sign test below chooses
                            // between the two half planes.
                            double dAngle = (Math.Acos(dotProduct) * 180.0 / Math.PI);

                            if (dAngle < 0.0 || dAngle > 180.0)
                            {
                                return;
                            }

                            // Traced results: landing below the parent centre gives 0, to the
                            // right -90, above -180 and to the left -270.
                            if (crossProduct < 0)
                            {
                                dAngle -= 90.0;
                            }
                            else
                            {
                                dAngle = -dAngle - 90.0;
                            }

                            // The translation target is the current offset plus the scaled step,
                            // while the rotation target replaces the current angle rather than
                            // adding to it.
                            double dX = AssociatedObject.TranslateTransform.X + (double)m_dFlickVectorX * TranslateSpeed;
                            double dY = AssociatedObject.TranslateTransform.Y + (double)m_dFlickVectorY * TranslateSpeed;
                            FixTranslateForBounds(ref dX, ref dY);
                            // Rotation and translation are started together through one call.
                            AssociatedObject.AnimateRotateTranslate(dAngle, dX, dY, AccelerationRatio, DecelerationRatio,
                                TimeSpan.FromMilliseconds(FlickDuration), TimeSpan.FromSeconds(0));
                            return;
                        }
                        return;
                    }
                }
            }

            // Rotation only; the MinFlickAngle test uses the size of the angle, so rotation
            // flicks in either direction animate.
            if (m_dFlickAngle != null && m_dFlickVectorX == null && m_dFlickVectorY == null)
            {
                // Example: a step of -6 degrees passes the size test and targets the current angle
                // minus 30.
                if (m_bIsRotateEnabled && m_dFlickAngle != null && Math.Abs((double)m_dFlickAngle) >= MinFlickAngle)
                {
                    double dAngle = AssociatedObject.RotateTransform.Angle + ((double)m_dFlickAngle * RotateSpeed);
                    AssociatedObject.AnimateRotate(dAngle, AccelerationRatio, DecelerationRatio,
                        TimeSpan.FromMilliseconds(FlickDuration));
                }
            }
            else if (m_dFlickAngle == null && m_dFlickVectorX != null && m_dFlickVectorY != null)
            {
                double distance = Math.Sqrt((double)m_dFlickVectorX * (double)m_dFlickVectorX + (double)m_dFlickVectorY * (double)m_dFlickVectorY);
                if (m_bIsTranslateEnabled && distance >= MinFlickVectorLength)
                {
                    double dX = AssociatedObject.TranslateTransform.X + ((double)m_dFlickVectorX * TranslateSpeed);
                    double dY = AssociatedObject.TranslateTransform.Y + ((double)m_dFlickVectorY * TranslateSpeed);
                    FixTranslateForBounds(ref dX, ref dY);
                    AssociatedObject.AnimateTranslate(dX, dY, AccelerationRatio, DecelerationRatio,
                        TimeSpan.FromMilliseconds(FlickDuration));
                }
            }
            else if (m_dFlickAngle != null && m_dFlickVectorX != null && m_dFlickVectorY != null)
            {
                // With both steps present, a rotation that passes its test animates together with
                // the translation when that also qualifies, and alone otherwise, including when
                // translation is disabled.
                if (m_bIsRotateEnabled && m_dFlickAngle != null && Math.Abs((double)m_dFlickAngle) >= MinFlickAngle)
                {
                    double distance = Math.Sqrt((double)m_dFlickVectorX * (double)m_dFlickVectorX + (double)m_dFlickVectorY * (double)m_dFlickVectorY);
                    if (m_bIsTranslateEnabled && distance >= MinFlickVectorLength)
                    {
                        double dAngle = AssociatedObject.RotateTransform.Angle + ((double)m_dFlickAngle * RotateSpeed);
                        double dX = AssociatedObject.TranslateTransform.X + ((double)m_dFlickVectorX * TranslateSpeed);
                        double dY = AssociatedObject.TranslateTransform.Y + ((double)m_dFlickVectorY * TranslateSpeed);
                        FixTranslateForBounds(ref dX, ref dY);
                        AssociatedObject.AnimateRotateTranslate(dAngle, dX, dY, AccelerationRatio, DecelerationRatio,
                            TimeSpan.FromMilliseconds(FlickDuration), TimeSpan.FromSeconds(0));
                        return;
                    }
                    else
                    {
                        double dAngle = AssociatedObject.RotateTransform.Angle + ((double)m_dFlickAngle * RotateSpeed);
                        AssociatedObject.AnimateRotate(dAngle, AccelerationRatio, DecelerationRatio,
                            TimeSpan.FromMilliseconds(FlickDuration));
                    }
                }
                else
                {
                    double distance = Math.Sqrt((double)m_dFlickVectorX * (double)m_dFlickVectorX + (double)m_dFlickVectorY * (double)m_dFlickVectorY);
                    if (m_bIsTranslateEnabled && distance >= MinFlickVectorLength)
                    {
                        double dX = AssociatedObject.TranslateTransform.X + ((double)m_dFlickVectorX * TranslateSpeed);
                        double dY = AssociatedObject.TranslateTransform.Y + ((double)m_dFlickVectorY * TranslateSpeed);
                        FixTranslateForBounds(ref dX, ref dY);
                        AssociatedObject.AnimateTranslate(dX, dY, AccelerationRatio, DecelerationRatio,
                            TimeSpan.FromMilliseconds(FlickDuration));
                    }
                }
            }
        }

    }
}
