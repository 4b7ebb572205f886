using System.Linq;

using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows;
using mivaVel.Behaviors;
using mivaVel.Input;

namespace mivaVel.Controls
{
    /// <summary>
    /// Hosts one instance of each gesture behavior and attaches or detaches it as the matching
    /// switch changes, so only enabled gestures take part in touch handling.
    /// </summary>
    public class DraggableBorder : InteractiveBorder
    {
        #region Attached Properties

        public static readonly DependencyProperty IsRotateEnabledProperty = DependencyProperty.Register("IsRotateEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(true));
        /// <summary>
        /// This property indicates whether or not the rotate component of the custom
        /// radial drag/rotate behavior is enabled.
        /// </summary>
        public bool IsRotateEnabled
        {
            get { return (bool)GetValue(IsRotateEnabledProperty); }
            set { 
                // Rotation is a flag inside the RNT, RST and flick behaviors rather than a
                // behavior of its own, so all three must be told; nothing is attached or detached
                // here.
                m_rntBehavior.IsRotateEnabled = value;
                m_rstBehavior.IsRotateEnabled = value;
                m_flickBehavior.IsRotateEnabled = value;
                SetValue(IsRotateEnabledProperty, value); 
            }
        }

        public static readonly DependencyProperty IsScaleEnabledProperty = DependencyProperty.Register("IsScaleEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(true));
        /// <summary>
        /// This property indicates whether or not the element can be scaled.
        /// </summary>
        public bool IsScaleEnabled
        {
            get { return (bool)GetValue(IsScaleEnabledProperty); }
            set { 
                m_rstBehavior.IsScaleEnabled = value;
                // Touch bounce only ever acts while scaling, so turning scale off also takes the
                // bounce behavior off while bounce is switched on. IsTouchBounceEnabled itself
                // keeps its value, so turning scale back on reattaches bounce.
                if (value == false && IsTouchBounceEnabled == true)
                {
                    Detach(m_touchBounceBehavior);
                }
                else if(value == true && IsTouchBounceEnabled == true)
                {
                    Attach(m_touchBounceBehavior);
                }
                SetValue(IsScaleEnabledProperty, value); 
            }
        }

        public static readonly DependencyProperty IsTranslateEnabledProperty = DependencyProperty.Register("IsTranslateEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(true));
        /// <summary>
        /// This property indicates whether or not the translate component of the custom
        /// radial drag/rotate behavior is enabled.
        /// </summary>
        public bool IsTranslateEnabled
        {
            get { return (bool)GetValue(IsTranslateEnabledProperty); }
            set { 
                m_rntBehavior.IsTranslateEnabled = value;
                m_rstBehavior.IsTranslateEnabled = value;
                m_flickBehavior.IsTranslateEnabled = value;
                // Plain dragging stands in for translation only while RNT is off; when RNT is on,
                // translation is handled through the flag on the RNT behavior and the drag
                // behavior is left alone.
                if (value == false && IsRNTEnabled == false)
                {
                    Detach(m_dragBehavior);
                }
                else if(value == true && IsRNTEnabled == false)
                {
                    Attach(m_dragBehavior);
                }
                SetValue(IsTranslateEnabledProperty, value); 
            }
        }

        /// <summary>
        /// RNT and plain drag are mutually exclusive: enabling RNT swaps the drag behavior out, and
        /// disabling it swaps drag back in.
        /// </summary>
        public static readonly DependencyProperty IsRNTEnabledProperty = DependencyProperty.Register("IsRNTEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// This property indicates whether or not the radial drag/rotate component
        /// of the custom radial drag/rotate behavior is enabled.
        /// </summary>
        public bool IsRNTEnabled
        {
            get { return (bool)GetValue(IsRNTEnabledProperty); }
            set { 
                // Comparing with the stored value keeps a repeated assignment from attaching the
                // same behavior twice or detaching one that is not attached.
                bool oldValue = (bool)GetValue(IsRNTEnabledProperty);
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        // Detach runs before Attach so the two behaviors are never attached
                        // together and never both react to one contact.
                        Detach(m_dragBehavior);
                        Attach(m_rntBehavior);
                    }
                    else
                    {
                        // Drag is restored even when IsTranslateEnabled is false; the translate
                        // flag is not checked here.
                        Detach(m_rntBehavior);
                        Attach(m_dragBehavior);
                    }
                }

                SetValue(IsRNTEnabledProperty, value); 
            }
        }

        public static readonly DependencyProperty IsRSTEnabledProperty = DependencyProperty.Register("IsRSTEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// This property indicates whether or not the RST component of the custom
        /// radial scale/translate/rotate behavior is enabled.
        /// </summary>
        public bool IsRSTEnabled
        {
            get { return (bool)GetValue(IsRSTEnabledProperty); }
            set
            {
                // Same old/new check as IsRNTEnabled, so Attach and Detach run only on a real
                // change.
                bool oldValue = (bool)GetValue(IsRSTEnabledProperty);
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_rstBehavior);
                    }
                    else
                    {
                        Detach(m_rstBehavior);
                    }
                }

                SetValue(IsRSTEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsFlickEnabledProperty = DependencyProperty.Register("IsFlickEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// This property indicates whether or not the flick component of the custom 
        /// radial scale/translate/rotate behavior is enabled.
        /// </summary>
        public bool IsFlickEnabled
        {
            get { return (bool)GetValue(IsFlickEnabledProperty); }
            set
            {
                bool oldValue = (bool)GetValue(IsFlickEnabledProperty);
                // Same old/new check as IsRNTEnabled, so Attach and Detach run only on a real
                // change.
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_flickBehavior);
                    }
                    else
                    {
                        Detach(m_flickBehavior);
                    }
                }

                SetValue(IsFlickEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsRadialOrientEnabledProperty = DependencyProperty.Register("IsRadialOrientEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// This property indicates whether or not the element can have its 
        /// rotation angle constrained based on its distance from a center point.
        /// </summary>
        public bool IsRadialOrientEnabled
        {
            get { return (bool)GetValue(IsRadialOrientEnabledProperty); }
            set
            {
                bool oldValue = (bool)GetValue(IsRadialOrientEnabledProperty);
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_radialOrientBehavior);
                    }
                    else
                    {
                        Detach(m_radialOrientBehavior);
                    }
                    // The flick behavior is told as well, so the orientation constraint also
                    // applies while an element coasts after release, not only while it is held.
                    m_flickBehavior.IsRadialOrientEnabled = value;
                }
                SetValue(IsRadialOrientEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsStayInboundsEnabledProperty = DependencyProperty.Register("IsStayInboundsEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// This property indicates whether or not the element can have its 
        /// position constrained between two points such that it cannot be
        /// transformed past the defined bounding points.
        /// </summary>
        public bool IsStayInboundsEnabled
        {
            get { return (bool)GetValue(IsStayInboundsEnabledProperty); }
            set
            {
                var oldValue = (bool)(GetValue(IsStayInboundsEnabledProperty));
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_stayInboundsBehavior);
                    }
                    else
                    {
                        Detach(m_stayInboundsBehavior);
                    }
                    // The flick behavior is told as well, so the bounds also apply to movement
                    // that continues after release.
                    m_flickBehavior.IsStayInBoundsEnabled = value;
                }
                SetValue(IsStayInboundsEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsTouchBounceEnabledProperty = DependencyProperty.Register("IsTouchBounceEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// This property indicates whether or not the scale bounding effect will
        /// cause an element to "bounce" back when being scaled past a boundary point.
        /// </summary>
        public bool IsTouchBounceEnabled
        {
            get { return (bool)GetValue(IsTouchBounceEnabledProperty); }
            set
            {
                bool oldValue = (bool)GetValue(IsTouchBounceEnabledProperty);
                // Scale is not consulted here, so enabling bounce attaches it even while
                // IsScaleEnabled is false.
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_touchBounceBehavior);
                    }
                    else
                    {
                        Detach(m_touchBounceBehavior);
                    }
                }

                SetValue(IsTouchBounceEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsPresentationScalingEnabledProperty = DependencyProperty.Register("IsPresentationScalingEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// Defines whether or not the element is an element within presenation mode,
        /// which adjusts the translation constraints and the scale respectively.
        /// </summary>
        public bool IsPresentationScalingEnabled
        {
            get { return (bool)GetValue(IsPresentationScalingEnabledProperty); }
            set
            {
                bool oldValue = (bool)GetValue(IsPresentationScalingEnabledProperty);
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_presentationScalingBehavior);
                    }
                    else
                    {
                        Detach(m_presentationScalingBehavior);
                    }
                }

                SetValue(IsPresentationScalingEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsMoveToTopOnTouchEnabledProperty = DependencyProperty.Register("IsMoveToTopOnTouchEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// Defines whether or not the element should be added as a child of the main
        /// "layered canvas" when touched. This effectively moves it to the top of the 
        /// Z depth.
        /// </summary>
        public bool IsMoveToTopOnTouchEnabled
        {
            get { return (bool)GetValue(IsMoveToTopOnTouchEnabledProperty); }
            set
            {
                bool oldValue = (bool)GetValue(IsMoveToTopOnTouchEnabledProperty);
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_moveToTopOnTouchBehavior);
                    }
                    else
                    {
                        Detach(m_moveToTopOnTouchBehavior);
                    }
                }

                SetValue(IsMoveToTopOnTouchEnabledProperty, value);
            }
        }
        public static readonly DependencyProperty IsSnapZoomBackEnabledProperty = DependencyProperty.Register("IsSnapZoomBackEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        /// <summary>
        /// Defines whether or not the element should snap back to its original scale
        /// when released
        /// </summary>
        public bool IsSnapZoomBackEnabled
        {
            get { return (bool)GetValue(IsSnapZoomBackEnabledProperty); }
            set {
                // No Attach or Detach here; snap-back is only a flag on the RST behavior, passed
                // on whether or not RST is currently attached.
                SetValue(IsSnapZoomBackEnabledProperty, value);
                m_rstBehavior.IsZoomSnapBackEnabled = value;
            }
        }
        /// <summary>
        /// The property is registered as "IsRotateAroundCenterEnabled", which matches the CLR
        /// property name rather than the field name, so bindings and styles must use that name.
        /// </summary>
        public static readonly DependencyProperty IsRotateAroundCenterProperty = DependencyProperty.Register("IsRotateAroundCenterEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        public bool IsRotateAroundCenterEnabled
        {
            get { return (bool)GetValue(IsRotateAroundCenterProperty); }
            set
            {
                bool oldValue = (bool)GetValue(IsRotateAroundCenterProperty);
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_rotateAroundCenterBehaviour);
                    }
                    else
                    {
                        Detach(m_rotateAroundCenterBehaviour);
                    }
                }

                SetValue(IsRotateAroundCenterProperty, value);
            }
        }

        public static readonly DependencyProperty IsDoubleTapEnabledProperty = DependencyProperty.Register("IsDoubleTapEnabled", typeof(bool), typeof(DraggableBorder), new PropertyMetadata(false));
        public bool IsDoubleTapEnabled
        {
            get { return (bool)GetValue(IsDoubleTapEnabledProperty); }
            set
            {
                bool oldValue = (bool)GetValue(IsDoubleTapEnabledProperty);
                if (oldValue != value)
                {
                    if (value == true)
                    {
                        Attach(m_doubleTapBehavior);
                    }
                    else
                    {
                        Detach(m_doubleTapBehavior);
                    }
                }

                SetValue(IsDoubleTapEnabledProperty, value);
            }
        }
        #endregion 

        #region Properties
        /// <summary>
        /// Defines the RSTBehavior that is attached to this object.
        /// </summary>
        public RSTBehavior RSTBehavior
        {
            get { return m_rstBehavior; }
        }

        /// <summary>
        /// Defines the DoubleTap behavior that is attached to this object.
        /// </summary>
        public DoubleTapBehavior DoubleTapBehavior
        {
            get { return m_doubleTapBehavior; }
        }

        /// <summary>
        /// Defines the PresentationScalingBehavior that is attached to this object.
        /// </summary>
        public PresentationScalingBehavior M_PresentationBehavior
        {
            get { return m_presentationScalingBehavior; }
        }

        #endregion

        #region member vars

        /// <summary>
        /// One behavior instance per gesture is created up front and reused across every attach and
        /// detach, so settings pushed into it survive being switched off and back on.
        /// </summary>
        protected DragBehavior m_dragBehavior = new DragBehavior();

        protected RNTBehavior m_rntBehavior = new RNTBehavior();

        protected RSTBehavior m_rstBehavior = new RSTBehavior();

        protected FlickBehavior m_flickBehavior = new FlickBehavior();

        protected RadialOrientBehavior m_radialOrientBehavior = new RadialOrientBehavior();

        protected StayInboundsBehavior m_stayInboundsBehavior = new StayInboundsBehavior();

        protected TouchBounceBehavior m_touchBounceBehavior = new TouchBounceBehavior();

        protected PresentationScalingBehavior m_presentationScalingBehavior = new PresentationScalingBehavior();

        protected MoveToTopOnTouchBehavior m_moveToTopOnTouchBehavior = new MoveToTopOnTouchBehavior();

        protected RotateAroundCenterBehavior m_rotateAroundCenterBehaviour = new RotateAroundCenterBehavior();

        protected DoubleTapBehavior m_doubleTapBehavior = new DoubleTapBehavior();

        

        #endregion

        #region Constructors

        /// <summary>
        /// Each default below is false, so each assignment goes through the change branch and
        /// attaches its behavior. Drag is not attached here; the later RNT assignment would swap it
        /// out anyway.
        /// </summary>
        public DraggableBorder()
        {
            this.IsRNTEnabled = true;
            this.IsRSTEnabled = true;
            this.IsFlickEnabled = true;
            this.IsStayInboundsEnabled = true;
            this.IsMoveToTopOnTouchEnabled = true;
            
        }
        #endregion

        #region public methods

        /// <summary>
        /// Disables all behaviours. Can be used when an element has been locked.
        /// </summary>
        public virtual void DisableAllBehaviours()
        {
            this.IsRotateEnabled = false;
            // Turning scale off while touch bounce is on also detaches the bounce behavior,
            // through the IsScaleEnabled setter.
            this.IsScaleEnabled = false;
            // IsRNTEnabled is cleared before IsTranslateEnabled: clearing RNT reattaches drag, and
            // the translate setter that follows then detaches it again. With the order reversed,
            // drag would stay attached.
            this.IsRNTEnabled = false;
            this.IsTranslateEnabled = false;
            this.IsRSTEnabled = false;
            this.IsStayInboundsEnabled = false;
            this.IsFlickEnabled = false;
            IsDoubleTapEnabled = false;
        }

        #endregion
    }
}
