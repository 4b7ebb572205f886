/*
 * Drives an element's rotation, scale and translation through one TransformGroup that it installs
 * as the element's RenderTransform, and animates those three transforms toward target values with
 * storyboards. Each Animate method builds and begins its own storyboard and keeps it as the only
 * tracked entry in m_activeStoryboards. IsAnimating reads that list. Each storyboard's completion
 * handler removes its storyboard and raises the change events. The Build helpers instead add timed
 * animations to a storyboard that the caller owns and begins, with no tracking and no events.
 * NormalizeRotation and OnRestPositionReached act on the current state directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace mivaVel
{
    /// <summary>
    /// Derives from DependencyObject, which lets InteractiveTransform be registered as a dependency
    /// property; all other state lives in plain fields tied to the single element passed to the
    /// constructor.
    /// </summary>
    public class TransformableObject : DependencyObject
    {
        /// <summary>
        /// The default value in this metadata is a single TransformGroup instance; the constructor
        /// always replaces it, so each instance's property holds the group built for its own
        /// element.
        /// </summary>
        public static readonly DependencyProperty InteractiveTransformProperty = DependencyProperty.Register("InteractiveTransform", typeof(TransformGroup),
            typeof(TransformableObject), new PropertyMetadata(new TransformGroup()));

        private UIElement m_element;
        public TransformGroup InteractiveTransform { get { return (TransformGroup)GetValue(InteractiveTransformProperty); } set { SetValue(InteractiveTransformProperty, value); } }
        /// <summary>
        /// The three transforms are created once per instance and are the targets of every
        /// animation below; only the translate transform can later be swapped, through the
        /// TranslateTransform setter.
        /// </summary>
        private RotateTransform m_rotateTransform = new RotateTransform();
        private ScaleTransform m_scaleTransform = new ScaleTransform();
        private TranslateTransform m_translateTransform = new TranslateTransform();
        /// <summary>
        /// Storyboards started by the Animate methods. Each of those methods clears the list before
        /// adding, so it holds at most one entry, and a completion handler only ever removes its
        /// own storyboard.
        /// </summary>
        private List<Storyboard> m_activeStoryboards = new List<Storyboard>();
        /// <summary>
        /// Backing delegates for the public events below; each stays null until a handler is added,
        /// which is why every raise checks for null first.
        /// </summary>
        private event EventHandler m_onRestPositionReached;
        private event EventHandler m_onRotateTransformUpdated;
        private event EventHandler m_onScaleTransformUpdated;
        private event EventHandler m_onTranslateTransformUpdated;
        private event EventHandler m_onInteractiveTransformAnimated;

        /// <summary>
        /// Builds the group and assigns that same object to both InteractiveTransform and the
        /// element's RenderTransform, so later changes to its children show on screen.
        /// </summary>
        public TransformableObject(UIElement element)
        {
            m_element = element;
            TransformGroup transformGroup = new TransformGroup();

            // Children apply in this order: rotate, then scale, then translate. Because
            // translation comes last it is neither rotated nor scaled, so with ScaleX 2 and X 10
            // the element still moves 10 units, not 20.
            transformGroup.Children.Add(m_rotateTransform);
            transformGroup.Children.Add(m_scaleTransform);
            transformGroup.Children.Add(m_translateTransform);
            this.InteractiveTransform = transformGroup;

            m_element.RenderTransform = transformGroup;
            // An origin of (0.5, 0.5) is relative to the element's size, so rotation and scaling
            // pivot on its centre rather than its top-left corner.
            m_element.RenderTransformOrigin = new Point(0.5, 0.5);
        }

        public UIElement UIElement { get { return m_element; } }
        public RotateTransform RotateTransform { get { return m_rotateTransform; } }
        public ScaleTransform ScaleTransform { get { return m_scaleTransform; } }
        /// <summary>
        /// Puts the new transform at the index the current one holds in InteractiveTransform's
        /// children (2 after the constructor), so the element renders with it and later animations
        /// target it. The current translate must still be a child of that group, otherwise IndexOf
        /// returns -1 and the indexer throws.
        /// </summary>
        public TranslateTransform TranslateTransform { get { return m_translateTransform; } set { InteractiveTransform.Children[InteractiveTransform.Children.IndexOf(m_translateTransform)] = value; m_translateTransform = value; } }
        /// <summary>
        /// True while a tracked storyboard remains. Because each Animate method keeps only its
        /// latest storyboard, this reflects that storyboard alone. It also covers the delay period
        /// in AnimateRotateTranslate, and it never counts storyboards that a caller fills with the
        /// Build helpers and begins itself.
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                if (m_activeStoryboards.Count == 0)
                    return false;
                return true;
            }
        }

        public event EventHandler RestPositionReached
        {
            add { m_onRestPositionReached += value; }
            remove { m_onRestPositionReached -= value; }
        }

        public event EventHandler RotateTransformUpdated
        {
            add { m_onRotateTransformUpdated += value; }
            remove { m_onRotateTransformUpdated -= value; }
        }

        public event EventHandler ScaleTransformUpdated
        {
            add { m_onScaleTransformUpdated += value; }
            remove { m_onScaleTransformUpdated -= value; }
        }

        public event EventHandler TranslateTransformUpdated
        {
            add { m_onTranslateTransformUpdated += value; }
            remove { m_onTranslateTransformUpdated -= value; }
        }

        public event EventHandler InteractiveTransformAnimated
        {
            add { m_onInteractiveTransformAnimated += value; }
            remove { m_onInteractiveTransformAnimated -= value; }
        }

        /// <summary>
        /// Raises the event with this object as sender and empty EventArgs; the Scale and Translate
        /// variants below work the same way, and completion handlers call them after the final
        /// values are in place.
        /// </summary>
        public void NotifyRotateTransformUpdated()
        {
            if (m_onRotateTransformUpdated != null)
                m_onRotateTransformUpdated(this, new EventArgs());
        }

        public void NotifyScaleTransformUpdated()
        {
            if (m_onScaleTransformUpdated != null)
                m_onScaleTransformUpdated(this, new EventArgs());
        }

        public void NotifyTranslateTransformUpdated()
        {
            if (m_onTranslateTransformUpdated != null)
                m_onTranslateTransformUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Called from every Animate completion handler after that handler's storyboard has left
        /// the list. RestPositionReached fires first, and only when no tracked storyboard remains;
        /// InteractiveTransformAnimated follows in either case. Example: a lone AnimateScale
        /// finishes, the list drops from 1 to 0, both events fire, and then ScaleTransformUpdated
        /// fires.
        /// </summary>
        public void NotifyInteractiveTransformAnimated()
        {
            if (m_onRestPositionReached != null && IsAnimating == false)
                m_onRestPositionReached(this, new EventArgs());
            if (m_onInteractiveTransformAnimated != null)
                m_onInteractiveTransformAnimated(this, new EventArgs());
        }

        /// <summary>
        /// Rotates toward angle, in degrees, over duration. Only To is set, so the animation starts
        /// from the property's current value.
        /// </summary>
        public void AnimateRotate(double angle, double acceleration, double deceleration, TimeSpan duration)
        {
            DoubleAnimation rotationAnimation = new DoubleAnimation();
            Storyboard storyboard = new Storyboard();

            rotationAnimation.To = angle;
            rotationAnimation.Duration = duration;

            // Targets the transform object directly rather than by name, so no name scope or
            // registered names are needed.
            Storyboard.SetTarget(rotationAnimation, m_rotateTransform);
            Storyboard.SetTargetProperty(rotationAnimation, new PropertyPath(RotateTransform.AngleProperty));

            storyboard.Children.Add(rotationAnimation);

            // The handler closes over this call's storyboard and angle, so each call restores and
            // reports its own target when it finishes.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // A storyboard whose FillBehavior is Stop drops its animated value on completion;
                // writing the target into the base property then keeps the element at its end
                // position. With the default HoldEnd the animation keeps holding the final value
                // and this branch is skipped.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    m_rotateTransform.Angle = angle;
                }
                // Removing before notifying makes IsAnimating count only storyboards still
                // pending. If a newer Animate call has already replaced this storyboard in the
                // list, Remove finds nothing, IsAnimating stays true and RestPositionReached is
                // not raised.
                m_activeStoryboards.Remove(storyboard);
                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
            };

            // Begin comes before the list is reset. Clear does not stop earlier storyboards; it
            // only drops them from tracking.
            storyboard.Begin();

            //Remove all other storyboards, only 1 storyboard is allowed to 
            //run at any given time.
            m_activeStoryboards.Clear(); 
            m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Animates ScaleX and ScaleY in one storyboard with one duration, so both axes reach their
        /// targets together, and raises ScaleTransformUpdated at the end.
        /// </summary>
        public void AnimateScale(double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration)
        {
            DoubleAnimation scaleXAnimation = new DoubleAnimation();
            DoubleAnimation scaleYAnimation = new DoubleAnimation();
            Storyboard storyboard = new Storyboard();

            scaleXAnimation.To = scaleX;
            scaleYAnimation.To = scaleY;

            scaleXAnimation.Duration = duration;
            scaleYAnimation.Duration = duration;

            Storyboard.SetTarget(scaleXAnimation, m_scaleTransform);
            Storyboard.SetTarget(scaleYAnimation, m_scaleTransform);

            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));

            storyboard.Children.Add(scaleXAnimation);
            storyboard.Children.Add(scaleYAnimation);

            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    m_scaleTransform.ScaleX = scaleX;
                    m_scaleTransform.ScaleY = scaleY;
                }
                m_activeStoryboards.Remove(storyboard);
                NotifyInteractiveTransformAnimated();
                NotifyScaleTransformUpdated();
            };

            storyboard.Begin();

            //Remove all other storyboards, only 1 storyboard is allowed to 
            //run at any given time.
            m_activeStoryboards.Clear(); 
            m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Same pattern for the translate offsets; because translate is the last child, these
        /// offsets are not affected by the current rotation or scale.
        /// </summary>
        public void AnimateTranslate(double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            DoubleAnimation translateXAnimation = new DoubleAnimation();
            DoubleAnimation translateYAnimation = new DoubleAnimation();
            Storyboard storyboard = new Storyboard();

            translateXAnimation.To = translateX;
            translateYAnimation.To = translateY;
            translateXAnimation.Duration = duration;
            translateYAnimation.Duration = duration;

            Storyboard.SetTarget(translateXAnimation, m_translateTransform);
            Storyboard.SetTarget(translateYAnimation, m_translateTransform);

            Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath(TranslateTransform.YProperty));

            storyboard.Children.Add(translateXAnimation);
            storyboard.Children.Add(translateYAnimation);
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // The handler reads m_translateTransform when it runs, so if the transform was
                    // swapped through the setter in the meantime, the target is written to the new
                    // transform.
                    m_translateTransform.X = translateX;
                    m_translateTransform.Y = translateY;
                }
                m_activeStoryboards.Remove(storyboard);
                NotifyInteractiveTransformAnimated();
                NotifyTranslateTransformUpdated();
            };

            storyboard.Begin();

            //Remove all other storyboards, only 1 storyboard is allowed to 
            //run at any given time.
            m_activeStoryboards.Clear(); 
            m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Rotates and scales in one storyboard; on completion it raises all three per-transform
        /// events, including TranslateTransformUpdated, although translation is not animated here.
        /// </summary>
        public void AnimateRotateScale(double angle, double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration)
        {
            DoubleAnimation rotationAnimation = new DoubleAnimation();
            DoubleAnimation scaleXAnimation = new DoubleAnimation();
            DoubleAnimation scaleYAnimation = new DoubleAnimation();
            Storyboard storyboard = new Storyboard();

            rotationAnimation.To = angle;
            scaleXAnimation.To = scaleX;
            scaleYAnimation.To = scaleY;

            rotationAnimation.Duration = duration;
            scaleXAnimation.Duration = duration;
            scaleYAnimation.Duration = duration;

            Storyboard.SetTarget(rotationAnimation, m_rotateTransform);
            Storyboard.SetTarget(scaleXAnimation, m_scaleTransform);
            Storyboard.SetTarget(scaleYAnimation, m_scaleTransform);

            Storyboard.SetTargetProperty(rotationAnimation, new PropertyPath(RotateTransform.AngleProperty));
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));

            storyboard.Children.Add(rotationAnimation);
            storyboard.Children.Add(scaleXAnimation);
            storyboard.Children.Add(scaleYAnimation);

            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    m_rotateTransform.Angle = angle;
                    m_scaleTransform.ScaleX = scaleX;
                    m_scaleTransform.ScaleY = scaleY;
                }
                m_activeStoryboards.Remove(storyboard);
                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyScaleTransformUpdated();
                NotifyTranslateTransformUpdated();
            };

            storyboard.Begin();

            //Remove all other storyboards, only 1 storyboard is allowed to 
            //run at any given time.
            m_activeStoryboards.Clear(); 
            m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Scales and translates together; its completion handler likewise raises all three
        /// per-transform events, RotateTransformUpdated included.
        /// </summary>
        public void AnimateScaleTranslate(double scaleX, double scaleY, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            DoubleAnimation scaleXAnimation = new DoubleAnimation();
            DoubleAnimation scaleYAnimation = new DoubleAnimation();
            DoubleAnimation translateXAnimation = new DoubleAnimation();
            DoubleAnimation translateYAnimation = new DoubleAnimation();
            Storyboard storyboard = new Storyboard();

            scaleXAnimation.To = scaleX;
            scaleYAnimation.To = scaleY;
            translateXAnimation.To = translateX;
            translateYAnimation.To = translateY;

            scaleXAnimation.Duration = duration;
            scaleYAnimation.Duration = duration;
            translateXAnimation.Duration = duration;
            translateYAnimation.Duration = duration;

            Storyboard.SetTarget(scaleXAnimation, m_scaleTransform);
            Storyboard.SetTarget(scaleYAnimation, m_scaleTransform);
            Storyboard.SetTarget(translateXAnimation, m_translateTransform);
            Storyboard.SetTarget(translateYAnimation, m_translateTransform);

            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));
            Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath(TranslateTransform.YProperty));

            storyboard.Children.Add(scaleXAnimation);
            storyboard.Children.Add(scaleYAnimation);
            storyboard.Children.Add(translateXAnimation);
            storyboard.Children.Add(translateYAnimation);

            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    m_scaleTransform.ScaleX = scaleX;
                    m_scaleTransform.ScaleY = scaleY;
                    m_translateTransform.X = translateX;
                    m_translateTransform.Y = translateY;
                }
                m_activeStoryboards.Remove(storyboard);
                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyScaleTransformUpdated();
                NotifyTranslateTransformUpdated();
            };

            storyboard.Begin();


            //Remove all other storyboards, only 1 storyboard is allowed to 
            //run at any given time.
            m_activeStoryboards.Clear(); 
            m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// The only Animate method with a start delay. The storyboard starts after delay, yet it is
        /// tracked at once, so IsAnimating is already true while it waits. Completion raises the
        /// rotate and translate updates but not the scale one.
        /// </summary>
        public void AnimateRotateTranslate(double angle, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration, TimeSpan delay)

        {
            DoubleAnimation rotationAnimation = new DoubleAnimation();
            DoubleAnimation translateXAnimation = new DoubleAnimation();
            DoubleAnimation translateYAnimation = new DoubleAnimation();
            Storyboard storyboard = new Storyboard();

            rotationAnimation.To = angle;
            translateXAnimation.To = translateX;
            translateYAnimation.To = translateY;

            rotationAnimation.Duration = duration;
            translateXAnimation.Duration = duration;
            translateYAnimation.Duration = duration;

            Storyboard.SetTarget(rotationAnimation, m_rotateTransform);
            Storyboard.SetTarget(translateXAnimation, m_translateTransform);
            Storyboard.SetTarget(translateYAnimation, m_translateTransform);

            Storyboard.SetTargetProperty(rotationAnimation, new PropertyPath(RotateTransform.AngleProperty));
            Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath(TranslateTransform.YProperty));

            storyboard.Children.Add(rotationAnimation);
            storyboard.Children.Add(translateXAnimation);
            storyboard.Children.Add(translateYAnimation);


            // BeginTime on the storyboard offsets all three child animations together;
            // TimeSpan.Zero starts them immediately.
            storyboard.BeginTime = delay;

            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    m_rotateTransform.Angle = angle;
                    m_translateTransform.X = translateX;
                    m_translateTransform.Y = translateY;
                }
                m_activeStoryboards.Remove(storyboard);
                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyTranslateTransformUpdated();
            };

            storyboard.Begin();

            //Remove all other storyboards, only 1 storyboard is allowed to 
            //run at any given time.
            m_activeStoryboards.Clear(); 
            m_activeStoryboards.Add(storyboard);
        }
        //-------------------------------------------------------
        // Animation Helpers
        public void BuildRotationAnimation(Storyboard storyboard, double angle, double duration, double delay)
        {
            // Adds a rotation to the caller's storyboard, with duration and delay in seconds:
            // duration 0.5 with delay 0.2 starts 200 ms after the storyboard begins and ends at
            // 700 ms. The caller must begin the storyboard; nothing here tracks it or raises
            // events.
            DoubleAnimation daRotation = new DoubleAnimation();
            daRotation.To = angle;
            daRotation.Duration = new Duration(TimeSpan.FromSeconds(duration));
            daRotation.BeginTime = TimeSpan.FromSeconds(delay);
            Storyboard.SetTarget(daRotation, m_rotateTransform);
            Storyboard.SetTargetProperty(daRotation, new PropertyPath(RotateTransform.AngleProperty));
            storyboard.Children.Add(daRotation);

            // Completion is watched on this child animation, while the check reads the caller's
            // storyboard FillBehavior; when it is Stop, the final angle is written as the base
            // value so it remains once the animation is removed.
            daRotation.Completed += delegate(object sender, EventArgs e)
            {
                if (storyboard.FillBehavior == FillBehavior.Stop)
                {
                    m_rotateTransform.Angle = angle;
                }
            };
        }

        /// <summary>
        /// Uniform scale: the same factor and timing go to both axes, so scale 1.5 over 0.3 seconds
        /// enlarges width and height by half at the same rate.
        /// </summary>
        public void BuildScaleAnimation(Storyboard storyboard, double scale, double duration, double delay)
        {
            DoubleAnimation daScaleX = new DoubleAnimation();
            DoubleAnimation daScaleY = new DoubleAnimation();
            daScaleX.To = scale;
            daScaleY.To = scale;
            daScaleX.Duration = new Duration(TimeSpan.FromSeconds(duration));
            daScaleY.Duration = new Duration(TimeSpan.FromSeconds(duration));
            // Building a TimeSpan from the ticks of TimeSpan.FromSeconds(delay) gives the same
            // value the other helpers assign directly.
            daScaleX.BeginTime = new TimeSpan(TimeSpan.FromSeconds(delay).Ticks);
            daScaleY.BeginTime = new TimeSpan(TimeSpan.FromSeconds(delay).Ticks);
            Storyboard.SetTarget(daScaleX, m_scaleTransform);
            Storyboard.SetTarget(daScaleY, m_scaleTransform);
            Storyboard.SetTargetProperty(daScaleX, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(daScaleY, new PropertyPath(ScaleTransform.ScaleYProperty));
            storyboard.Children.Add(daScaleX);
            storyboard.Children.Add(daScaleY);

            // Only the X animation carries the handler, and it sets both axes; this relies on both
            // animations sharing the same duration and begin time.
            daScaleX.Completed += delegate(object sender, EventArgs e)
            {
                if (storyboard.FillBehavior == FillBehavior.Stop)
                {
                    m_scaleTransform.ScaleX = scale;
                    m_scaleTransform.ScaleY = scale;
                }
            };
        }

        /// <summary>
        /// Animates one axis only, so pairing it with BuildScaleYAnimation on the same storyboard
        /// lets X and Y use different durations or delays.
        /// </summary>
        public void BuildScaleXAnimation(Storyboard storyboard, double scaleX, double duration, double delay)
        {
            DoubleAnimation daScaleX = new DoubleAnimation();
            daScaleX.To = scaleX;
            daScaleX.Duration = new Duration(TimeSpan.FromSeconds(duration));
            daScaleX.BeginTime = TimeSpan.FromSeconds(delay);
            Storyboard.SetTarget(daScaleX, m_scaleTransform);
            Storyboard.SetTargetProperty(daScaleX, new PropertyPath(ScaleTransform.ScaleXProperty));
            storyboard.Children.Add(daScaleX);

            daScaleX.Completed += delegate(object sender, EventArgs e)
            {
                if (storyboard.FillBehavior == FillBehavior.Stop)
                    m_scaleTransform.ScaleX = scaleX;
            };
        }

        public void BuildScaleYAnimation(Storyboard storyboard, double scaleY, double duration, double delay)
        {
            DoubleAnimation daScaleY = new DoubleAnimation();
            daScaleY.To = scaleY;
            daScaleY.Duration = new Duration(TimeSpan.FromSeconds(duration));
            daScaleY.BeginTime = TimeSpan.FromSeconds(delay);
            Storyboard.SetTarget(daScaleY, m_scaleTransform);
            Storyboard.SetTargetProperty(daScaleY, new PropertyPath(ScaleTransform.ScaleYProperty));
            storyboard.Children.Add(daScaleY);

            daScaleY.Completed += delegate(object sender, EventArgs e)
            {
                if (storyboard.FillBehavior == FillBehavior.Stop)
                    m_scaleTransform.ScaleY = scaleY;
            };
        }

        /// <summary>
        /// The target arrives as a Point; X and Y get identical timing, and the handler attached to
        /// daX writes both coordinates.
        /// </summary>
        public void BuildTranslateAnimation(Storyboard storyboard, Point targetPoint, double duration, double delay)
        {
            DoubleAnimation daX = new DoubleAnimation();
            daX.To = targetPoint.X;
            daX.Duration = new Duration(TimeSpan.FromSeconds(duration));
            daX.BeginTime = TimeSpan.FromSeconds(delay);

            DoubleAnimation daY = new DoubleAnimation();
            daY.To = targetPoint.Y;
            daY.Duration = new Duration(TimeSpan.FromSeconds(duration));
            daY.BeginTime = TimeSpan.FromSeconds(delay);

            Storyboard.SetTarget(daX, m_translateTransform);
            Storyboard.SetTarget(daY, m_translateTransform);
            Storyboard.SetTargetProperty(daX, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(daY, new PropertyPath(TranslateTransform.YProperty));
            storyboard.Children.Add(daX);
            storyboard.Children.Add(daY);

            daX.Completed += delegate(object sender, EventArgs e)
            {
                if (storyboard.FillBehavior == FillBehavior.Stop)
                {
                    m_translateTransform.X = targetPoint.X;
                    m_translateTransform.Y = targetPoint.Y;
                }
            };
        }

        /// <summary>
        /// Animates all five values in one storyboard with one duration, so every component arrives
        /// together; completion raises InteractiveTransformAnimated and then all three
        /// per-transform events.
        /// </summary>
        public void AnimateRotateScaleTranslate(double angle, double scaleX, double scaleY, 
                                                double translateX, double translateY, 
                                                double acceleration, double deceleration, 
                                                TimeSpan duration)

        {
            DoubleAnimation rotationAnimation = new DoubleAnimation();
            DoubleAnimation scaleXAnimation = new DoubleAnimation();
            DoubleAnimation scaleYAnimation = new DoubleAnimation();
            DoubleAnimation translateXAnimation = new DoubleAnimation();
            DoubleAnimation translateYAnimation = new DoubleAnimation();
            Storyboard storyboard = new Storyboard();

            rotationAnimation.To = angle;
            scaleXAnimation.To = scaleX;
            scaleYAnimation.To = scaleY;
            translateXAnimation.To = translateX;
            translateYAnimation.To = translateY;

            rotationAnimation.Duration = duration;
            scaleXAnimation.Duration = duration;
            scaleYAnimation.Duration = duration;
            translateXAnimation.Duration = duration;
            translateYAnimation.Duration = duration;

            Storyboard.SetTarget(rotationAnimation, m_rotateTransform);
            Storyboard.SetTarget(scaleXAnimation, m_scaleTransform);
            Storyboard.SetTarget(scaleYAnimation, m_scaleTransform);
            Storyboard.SetTarget(translateXAnimation, m_translateTransform);
            Storyboard.SetTarget(translateYAnimation, m_translateTransform);

            Storyboard.SetTargetProperty(rotationAnimation, new PropertyPath(RotateTransform.AngleProperty));
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));
            Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath(TranslateTransform.XProperty));
            Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath(TranslateTransform.YProperty));

            storyboard.Children.Add(rotationAnimation);
            storyboard.Children.Add(scaleXAnimation);
            storyboard.Children.Add(scaleYAnimation);
            storyboard.Children.Add(translateXAnimation);
            storyboard.Children.Add(translateYAnimation);

            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    m_rotateTransform.Angle = angle;
                    m_scaleTransform.ScaleX = scaleX;
                    m_scaleTransform.ScaleY = scaleY;
                    m_translateTransform.X = translateX;
                    m_translateTransform.Y = translateY;
                }
                m_activeStoryboards.Remove(storyboard);
                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyScaleTransformUpdated();
                NotifyTranslateTransformUpdated();
            };
            storyboard.Begin();

            //Remove all other storyboards, only 1 storyboard is allowed to 
            //run at any given time.
            m_activeStoryboards.Clear(); 
            m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Folds the current angle into the range -180 to 180 by whole turns, leaving the visible
        /// orientation unchanged. For example, 450 becomes 90 and -190 becomes 170, while exactly
        /// 180 or -180 stays as it is.
        /// </summary>
        public void NormalizeRotation()
        {
            double angle = m_rotateTransform.Angle;
            while (angle > 180)
            {
                angle -= 360;
            }
            while (angle < -180)
            {
                angle += 360;
            }
            // This sets the local value. While a storyboard holds Angle at its end value under the
            // default HoldEnd fill, the held animated value is the one that renders.
            m_rotateTransform.Angle = angle;
        }

        /// <summary>
        /// Raises RestPositionReached directly, without the IsAnimating check that
        /// NotifyInteractiveTransformAnimated applies.
        /// </summary>
        public void OnRestPositionReached()
        {
            if (m_onRestPositionReached != null)
            {
                m_onRestPositionReached(this, new EventArgs());
            }
        }
    }
}
