/*
 * A UserControl that gets its touch, transform, z-order, animation and behavior support from an
 * InteractiveFrameworkElement built around itself. The constructor subscribes to each of that
 * element's eight events and re-raises them from this control, so listeners see the control as the
 * sender. Nearly every other member is a one-line pass-through to that same element, which is
 * exposed under both interface views. An AudioBehavior is kept alongside it and is attached or
 * detached only through the AudioMode setter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using mivaVel.Input;
using mivaVel.Overlay;
using mivaVel.Behaviors;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows.Interactivity;

namespace mivaVel.Controls
{
    public class InteractiveControl : UserControl, IInteractiveFrameworkElement, IInteractiveUIElement
    {
        /// <summary>
        /// Holds all interactive state; it is created in the constructor and never reassigned, so
        /// every forwarding member and both interface properties refer to the same object.
        /// </summary>
        private InteractiveFrameworkElement m_element;

        public InteractiveControl() : base()
        {
            // Passing this binds the helper to this control. It must exist before the
            // subscriptions below.
            m_element = new InteractiveFrameworkElement(this);
            // Each subscription routes a helper event to a private handler that raises the
            // matching public event. Removing one silently stops that event from reaching this
            // control's listeners.
            m_element.TouchDown += new TouchContactEventHandler(InteractiveFrameworkElement_TouchDown);
            m_element.TouchMove += new TouchContactEventHandler(InteractiveFrameworkElement_TouchMove);
            m_element.TouchUp += new TouchContactEventHandler(InteractiveFrameworkElement_TouchUp);
            m_element.RestPositionReached += new EventHandler(InteractiveFrameworkElement_RestPositionReached);
            m_element.RotateTransformUpdated += new EventHandler(InteractiveFrameworkElement_RotateTransformUpdated);
            m_element.ScaleTransformUpdated += new EventHandler(InteractiveFrameworkElement_ScaleTransformUpdated);
            m_element.TranslateTransformUpdated += new EventHandler(InteractiveFrameworkElement_TranslateTransformUpdated);
            m_element.InteractiveTransformAnimated += new EventHandler(InteractiveFrameworkElement_InteractiveTransformAnimated);
            // Created here but not attached; nothing attaches it until AudioMode is assigned.
            // Until then, values set through AudioMode and AudioContent are only stored on it.
            m_AudioBehavior = new AudioBehavior();
        }

        private AudioBehavior m_AudioBehavior;
        
        public AudioMode AudioMode
        {
            get
            {
                return m_AudioBehavior.AudioMode;
            }
            set
            {
                // The mode is stored before attaching, so the behavior already carries it when it
                // is handed to the element. Assigning None detaches it instead, and each non-None
                // assignment calls Attach again.
                m_AudioBehavior.AudioMode = value;
                if (value == AudioMode.None)
                {
                    this.Detach(m_AudioBehavior);
                }
                else
                {
                    this.Attach(m_AudioBehavior);
                }
            }
        }

        public string AudioContent
        {
            get
            {
                return m_AudioBehavior.AudioContent;
            }
            set
            {
                // Stored on the behavior whether or not it is currently attached; the getter reads
                // it back from there.
                m_AudioBehavior.AudioContent = value;
            }
        }
        public void ReleaseTouchCapture()
        {
            // The helper's plural-named method does the releasing; this is the control's single
            // public entry for it.
            m_element.ReleaseTouchCaptures();
            
        }
        
        #region InteractiveFrameworkElement Event Handling
        
        private void InteractiveFrameworkElement_TouchDown(object sender, TouchContactEventArgs e)
        {
            // The null check skips raising when no listener is subscribed. The helper's event args
            // pass through unchanged; only the sender is replaced by this control.
            if (TouchDown != null)
                TouchDown(this, e);
        }

        private void InteractiveFrameworkElement_TouchMove(object sender, TouchContactEventArgs e)
        {
            if (TouchMove != null)
                TouchMove(this, e);
        }

        private void InteractiveFrameworkElement_TouchUp(object sender, TouchContactEventArgs e)
        {
            if (TouchUp != null)
                TouchUp(this, e);
        }

        private void InteractiveFrameworkElement_RestPositionReached(object sender, EventArgs e)
        {
            // This and the transform handlers below carry plain EventArgs and are re-raised the
            // same way as the touch events.
            if (RestPositionReached != null)
                RestPositionReached(this, e);
        }

        private void InteractiveFrameworkElement_RotateTransformUpdated(object sender, EventArgs e)
        {
            if (RotateTransformUpdated != null)
                RotateTransformUpdated(this, e);
        }

        private void InteractiveFrameworkElement_ScaleTransformUpdated(object sender, EventArgs e)
        {
            if (ScaleTransformUpdated != null)
                ScaleTransformUpdated(this, e);
        }

        private void InteractiveFrameworkElement_TranslateTransformUpdated(object sender, EventArgs e)
        {
            if (TranslateTransformUpdated != null)
                TranslateTransformUpdated(this, e);
        }

        private void InteractiveFrameworkElement_InteractiveTransformAnimated(object sender, EventArgs e)
        {
            if (InteractiveTransformAnimated != null)
                InteractiveTransformAnimated(this, e);
        }
        
        #endregion

        #region IInteractiveFrameworkElement
        /// <summary>
        /// Exposes the helper itself, so callers can reach members this class does not forward.
        /// </summary>
        public InteractiveFrameworkElement InteractiveFrameworkElement
        {
            get { return m_element; }
        }

        public void Attach(Behavior<InteractiveFrameworkElement> behavior)
        {
            m_element.Attach(behavior);
        }
        
        public void Detach(Behavior<InteractiveFrameworkElement> behavior)
        {
            m_element.Detach(behavior);
        }
        
        /// <summary>
        /// Z-order calls all go to the helper. SetZIndex maps to its AssignZIndex, while
        /// AssignNextZIndex and ResetZIndex keep their names.
        /// </summary>
        public void AssignNextZIndex()
        {
            m_element.AssignNextZIndex();
        }
        
        public void SetZIndex(int zIndex)
        {
            m_element.AssignZIndex(zIndex);
        }
        
        public void ResetZIndex()
        {
            m_element.ResetZIndex();
        }

        /// <summary>
        /// Raised only from the private handlers above, always with this control as the sender.
        /// </summary>
        public event TouchContactEventHandler TouchDown;
        public event TouchContactEventHandler TouchMove;
        public event TouchContactEventHandler TouchUp;
        public event EventHandler RestPositionReached;
        public event EventHandler RotateTransformUpdated;
        public event EventHandler ScaleTransformUpdated;
        public event EventHandler TranslateTransformUpdated;
        public event EventHandler InteractiveTransformAnimated;

        #endregion

        #region InteractiveUIElement
        
        /// <summary>
        /// Returns the same helper instance as InteractiveFrameworkElement, typed for callers that
        /// use only the UI-element view.
        /// </summary>
        public InteractiveUIElement InteractiveUIElement
        {
            get { return m_element; }
        }
        
        /// <summary>
        /// The transform properties return the helper's transform objects. TranslateTransform alone
        /// has a setter, which hands the new transform to the helper.
        /// </summary>
        public TransformGroup InteractiveTransform
        {
            get { return m_element.InteractiveTransform; }
        }
        
        public RotateTransform RotateTransform
        {
            get { return m_element.RotateTransform; }
        }
        
        public ScaleTransform ScaleTransform
        {
            get { return m_element.ScaleTransform; }
        }
        
        public TranslateTransform TranslateTransform
        {
            get { return m_element.TranslateTransform; }
            set { m_element.TranslateTransform = value; }
        }
        
        public Dictionary<int, TouchContact> CapturedTouchContacts
        {
            get { return m_element.CapturedTouchContacts; }
        }
        
        public bool IsAnimating
        {
            get { return m_element.IsAnimating; }
        }
        
        /// <summary>
        /// The scale limits live on the helper and this control keeps no copy, so reads reflect the
        /// helper's current values.
        /// </summary>
        public double MinScale
        {
            get { return m_element.MinScale; }
            set { m_element.MinScale = value; }
        }
        
        public double MaxScale
        {
            get { return m_element.MaxScale; }
            set { m_element.MaxScale = value; }
        }
        
        /// <summary>
        /// There is one Attach and one Detach overload per behavior type. The compiler picks one
        /// from the argument's static type, and both pass the behavior to the helper.
        /// </summary>
        public void Attach(Behavior<InteractiveUIElement> behavior)
        {
            m_element.Attach(behavior);
        }
        
        public void Detach(Behavior<InteractiveUIElement> behavior)
        {
            m_element.Detach(behavior);
        }
        
        /// <summary>
        /// Forwards to the helper's method of the same name. Any event the helper raises in
        /// response reaches this control's listeners through the handlers above.
        /// </summary>
        public void NotifyRotateTransformUpdated()
        {
            m_element.NotifyRotateTransformUpdated();
        }
        
        public void NotifyScaleTransformUpdated()
        {
            m_element.NotifyScaleTransformUpdated();
        }
        
        public void NotifyTranslateTransformUpdated()
        {
            m_element.NotifyTranslateTransformUpdated();
        }
        
        public void NotifyInteractiveTransformAnimated()
        {
            m_element.NotifyInteractiveTransformAnimated();
        }
        
        /// <summary>
        /// Each Animate method passes its targets, acceleration, deceleration and duration to the
        /// helper unchanged; this class adds no validation or clamping.
        /// </summary>
        public void AnimateRotate(double angle, double acceleration, double deceleration, TimeSpan duration)
        {
            m_element.AnimateRotate(angle,acceleration,deceleration,duration);
        }
        
        public void AnimateScale(double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_element.AnimateScale(scaleX,scaleY,acceleration,deceleration,duration);
        }


        public void AnimateTranslate(double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_element.AnimateTranslate(translateX,translateY,acceleration,deceleration,duration);
        }


        public void AnimateRotateScale(double angle, double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_element.AnimateRotateScale(angle,scaleX,scaleY,acceleration,deceleration,duration);
        }


        public void AnimateScaleTranslate(double scaleX, double scaleY, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_element.AnimateScaleTranslate(scaleX,scaleY,translateX,translateY,acceleration,deceleration,duration);
        }


        public void AnimateRotateTranslate(double angle, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            // Same as the seven-argument overload with a delay of TimeSpan.FromSeconds(0).
            AnimateRotateTranslate(angle, translateX, translateY, acceleration, deceleration, duration, TimeSpan.FromSeconds(0));
        }

        public void AnimateRotateTranslate(double angle, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration, TimeSpan delay)
        {
            m_element.AnimateRotateTranslate(angle, translateX, translateY, acceleration, deceleration, duration, delay);
        }

        public void AnimateRotateScaleTranslate(double angle, double scaleX, double scaleY, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_element.AnimateRotateScaleTranslate(angle,scaleX,scaleY,translateX,translateY,acceleration,deceleration,duration);
        }


        /// <summary>
        /// Unlike the Animate methods, the Build methods take duration and delay as doubles and
        /// pass a caller-supplied Storyboard to the helper.
        /// </summary>
        public void BuildRotationAnimation(Storyboard storyboard, double angle, double duration, double delay)
        {
            m_element.BuildRotationAnimation(storyboard,angle,duration,delay);
        }

        public void BuildScaleAnimation(Storyboard storyboard, double scale, double duration, double delay)
        {
            m_element.BuildScaleAnimation(storyboard, scale, duration, delay);
        }

        public void BuildScaleXAnimation(Storyboard storyboard, double scaleX, double duration, double delay)
        {
            m_element.BuildScaleXAnimation(storyboard, scaleX, duration, delay);
        }

        public void BuildScaleYAnimation(Storyboard storyboard, double scaleY, double duration, double delay)
        {
            m_element.BuildScaleYAnimation(storyboard, scaleY, duration, delay);
        }

        /// <summary>
        /// Takes a single target point rather than separate X and Y values.
        /// </summary>
        public void BuildTranslateAnimation(Storyboard storyboard, System.Windows.Point targetPoint, double duration, double delay)
        {
            m_element.BuildTranslateAnimation(storyboard, targetPoint, duration, delay);
        }

        public void NormalizeRotation()
        {
            m_element.NormalizeRotation();
        }

        #endregion

    }
}
