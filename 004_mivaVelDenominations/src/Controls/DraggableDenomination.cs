/*
 * A denomination control that can be dragged, flicked, oriented and bounced, and is raised on
 * touch, all through behavior objects attached in its constructor. Stay-in-bounds can be switched
 * at run time. Each switch changes three things together: the enabled flag, the flick behavior's
 * own stay-in-bounds setting, and whether the stay-in-bounds behavior is attached. Clone builds a
 * new instance through the same constructor, then copies the transforms, audio settings and
 * stay-in-bounds choice.
 */
using mivaVel.Behaviors;
using mivaVel.Overlay;
using System;

namespace mivaVel.Denominations.Controls
{
    public class DraggableDenomination : DenominationControl, ICloneable
    {
        #region Private Fields
        /// <summary>
        /// These two behaviors are kept in fields because toggling stay-in-bounds has to reach them
        /// after construction. The other behaviors stay local to the constructor.
        /// </summary>
        private Behaviors.StayInboundsBehavior m_StayInboundsBehavior;
        private Behaviors.FlickBehavior m_FlickBehavior;
        #endregion

        #region Constructor/Deconstructors
        public DraggableDenomination()
            : this(1, DenominationType.Block, DenominationStyle.Single)
        { }

        public DraggableDenomination(int value)
            : this(value, DenominationType.Block, DenominationStyle.Single)
        { }

        public DraggableDenomination(int value, DenominationType type)
            : this(value, type, DenominationStyle.Single)
        { }

        /// <summary>
        /// Starts true because the constructor attaches the stay-in-bounds behavior and enables it
        /// on the flick behavior.
        /// </summary>
        private bool m_EnableStayInbounds = true;
        /// <summary>
        /// Every behavior is created new for each instance, so a clone never shares behavior
        /// objects with its source.
        /// </summary>
        public DraggableDenomination(int value, DenominationType type, DenominationStyle style)
            : base(value, type, style)
        {
            DragBehavior dragBehavior = new DragBehavior();
            m_FlickBehavior = new FlickBehavior();
            RadialOrientBehavior radialOrientBehavior = new RadialOrientBehavior();
            TouchBounceBehavior touchBounceBehavior = new TouchBounceBehavior();
            m_StayInboundsBehavior = new StayInboundsBehavior();
            MoveToTopOnTouchBehavior moveToTopOnTouchBehavior = new MoveToTopOnTouchBehavior();

            m_FlickBehavior.IsRadialOrientEnabled = true;
            m_FlickBehavior.IsStayInBoundsEnabled = true;

            this.Attach(dragBehavior);
            this.Attach(m_FlickBehavior);
            this.Attach(radialOrientBehavior);
            this.Attach(touchBounceBehavior);
            this.Attach(m_StayInboundsBehavior);

            this.Attach(moveToTopOnTouchBehavior);
        }

        /// <summary>
        /// Determines whether the denomination will stay within the bounds during a flick
        /// </summary>
        public bool IsStayInBoundsEnabled
        {
            get
            {
                return m_EnableStayInbounds;
            }
            set
            {
                // The setter acts only when the value changes, so setting the current value again
                // never attaches or detaches the behavior twice.
                if (value == false && m_EnableStayInbounds == true)
                {
                    DetachStayInbounds();
                }
                else if (value == true && m_EnableStayInbounds == false)
                {
                    AttachStayInbounds();
                }
            }
        }

        private void AttachStayInbounds()
        {
            // If either behavior is null, nothing changes, including the flag.
            if (m_StayInboundsBehavior != null && m_FlickBehavior != null)
            {
                m_FlickBehavior.IsStayInBoundsEnabled = true;
                this.Attach(m_StayInboundsBehavior);
                m_EnableStayInbounds = true;
            }
        }

        private void DetachStayInbounds()
        {
            if (m_StayInboundsBehavior != null && m_FlickBehavior != null)
            {
                m_FlickBehavior.IsStayInBoundsEnabled = false;
                this.Detach(m_StayInboundsBehavior);
                m_EnableStayInbounds = false;
            }
        }

        /// <summary>
        /// The three-argument constructor runs first, so all behaviors are attached before the
        /// audio settings are assigned.
        /// </summary>
        public DraggableDenomination(int value, DenominationType type, DenominationStyle style, AudioMode audioMode, string audioContent)
            : this(value, type, style)
        {
            this.AudioMode = audioMode;
            this.AudioContent = audioContent;
        }
        #endregion
        #region ICloneable Members

        public object Clone()
        {
            DraggableDenomination temp = new DraggableDenomination(this.Value, this.Type, this.Style);
            // A new instance starts with stay-in-bounds enabled, so only the disabled case needs a
            // call.
            if (!m_EnableStayInbounds)
            {
                temp.DetachStayInbounds();
            }

            // The numeric transform values are copied one by one onto the clone's own transform
            // objects.
            temp.TranslateTransform.X = this.TranslateTransform.X;
            temp.TranslateTransform.Y = this.TranslateTransform.Y;
            temp.ScaleTransform.ScaleX = this.ScaleTransform.ScaleX;
            temp.ScaleTransform.ScaleY = this.ScaleTransform.ScaleY;
            temp.RotateTransform.Angle = this.RotateTransform.Angle;

            temp.AudioContent = this.AudioContent;
            temp.AudioMode = this.AudioMode;           

            return temp;
        }
        #endregion
    }
}
