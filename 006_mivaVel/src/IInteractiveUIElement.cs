using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;

using mivaVel.Input;

namespace mivaVel
{
    /// <summary>
    /// Contract for touch-manipulated elements: touch events, a rotate, scale and translate
    /// transform group, captured contacts and eased animations.
    /// </summary>
    public interface IInteractiveUIElement
    {
        #region Events
        event TouchContactEventHandler TouchDown;
        event TouchContactEventHandler TouchMove;
        event TouchContactEventHandler TouchUp;
        /// <summary>
        /// Raised when the element reaches its rest position.
        /// </summary>
        event EventHandler RestPositionReached;
        event EventHandler RotateTransformUpdated;
        event EventHandler ScaleTransformUpdated;
        event EventHandler TranslateTransformUpdated;
        event EventHandler InteractiveTransformAnimated;
        #endregion

        #region Properties
        InteractiveUIElement InteractiveUIElement { get; }
        /// <summary>
        /// Group holding the rotate, scale and translate parts exposed below.
        /// </summary>
        TransformGroup InteractiveTransform { get; }
        RotateTransform RotateTransform { get; }
        ScaleTransform ScaleTransform { get; }
        TranslateTransform TranslateTransform { get; }
        /// <summary>
        /// Contacts currently captured by this element.
        /// </summary>
        Dictionary<int, mivaVel.Input.TouchContact> CapturedTouchContacts { get; }
        bool IsAnimating { get; }

        /// <summary>
        /// Bounds on the scale factor.
        /// </summary>
        double MinScale { get; set; }
        double MaxScale { get; set; }
        #endregion

        #region Methods
        void Attach(Behavior<InteractiveUIElement> behavior);
        void Detach(Behavior<InteractiveUIElement> behavior);
        /// <summary>
        /// These notify methods raise the matching Updated or Animated event.
        /// </summary>
        void NotifyRotateTransformUpdated();
        void NotifyScaleTransformUpdated();
        void NotifyTranslateTransformUpdated();
        void NotifyInteractiveTransformAnimated();
        #endregion

        #region Animation Methods
        /// <summary>
        /// Animate this item using specified rotate settings.
        /// </summary>
        /// <param name="angle">Animating rotate angle.</param>
        /// <param name="acceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is increasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="deceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is decreasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="duration">Length of time to animate using current settings.</param>
        void AnimateRotate(double angle, double acceleration, double deceleration, TimeSpan duration);

        /// <summary>
        /// Animate this item using specified scale settings.
        /// </summary>
        /// <param name="scaleX">Animating scale x-axis value.</param>
        /// <param name="scaleY">Animating scale y-axis value.</param>
        /// <param name="acceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is increasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="deceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is decreasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="duration">Length of time to animate using current settings.</param>
        void AnimateScale(double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration);

        /// <summary>
        /// Animate this item using specified translate settings.
        /// </summary>
        /// <param name="translateX">Animating translate x-axis value.</param>
        /// <param name="translateY">Animating translate y-axis value.</param>
        /// <param name="acceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is increasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="deceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is decreasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="duration">Length of time to animate using current settings.</param>
        void AnimateTranslate(double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration);

        /// <summary>
        /// Animate this item using specified rotate and scale settings.
        /// </summary>
        /// <param name="angle">Animating rotate angle.</param>
        /// <param name="scaleX">Animating scale x-axis value.</param>
        /// <param name="scaleY">Animating scale y-axis value.</param>
        /// <param name="acceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is increasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="deceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is decreasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="duration">Length of time to animate using current settings.</param>
        void AnimateRotateScale(double angle, double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration);

        /// <summary>
        /// Animate this item using specified scale and translate settings.
        /// </summary>
        /// <param name="scaleX">Animating scale x-axis value.</param>
        /// <param name="scaleY">Animating scale y-axis value.</param>
        /// <param name="translateX">Animating translate x-axis value.</param>
        /// <param name="translateY">Animating translate y-axis value.</param>
        /// <param name="acceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is increasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="deceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is decreasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="duration">Length of time to animate using current settings.</param>
        void AnimateScaleTranslate(double scaleX, double scaleY, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration);

        /// <summary>
        /// Animate this item using specified rotate and translate settings.
        /// </summary>
        /// <param name="angle">Animating rotate angle.</param>
        /// <param name="translateX">Animating translate x-axis value.</param>
        /// <param name="translateY">Animating translate y-axis value.</param>
        /// <param name="acceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is increasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="deceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is decreasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="duration">Length of time to animate using current settings.</param>
        void AnimateRotateTranslate(double angle, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration);

        /// <summary>
        /// Animate this item using specified rotate, scale and translate settings.
        /// </summary>
        /// <param name="angle">Animating rotate angle.</param>
        /// <param name="scaleX">Animating scale x-axis value.</param>
        /// <param name="scaleY">Animating scale y-axis value.</param>
        /// <param name="translateX">Animating translate x-axis value.</param>
        /// <param name="translateY">Animating translate y-axis value.</param>
        /// <param name="acceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is increasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="deceleration">A double value between 0 and 1 that represents the 
        /// proportion of the duration over which the animation occurs, during which 
        /// its rate of change is decreasing. The sum of the values of acceleration and decceleration cannot be greater than 1.</param>
        /// <param name="duration">Length of time to animate using current settings.</param>
        void AnimateRotateScaleTranslate(double angle, double scaleX, double scaleY, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration);
        #endregion
    }
}
