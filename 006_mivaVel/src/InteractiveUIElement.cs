using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Interactivity;

using mivaVel.Input;

namespace mivaVel
{
    /// <summary>
    /// Wraps a UIElement and re-raises its touch contact events with this wrapper as sender.
    /// Signals rest once no captured contacts remain and no animation is running.
    /// </summary>
    public class InteractiveUIElement : TransformableObject
    {

        #region Member Variables

        /// <summary>
        /// The defaults of 0 and double.MaxValue leave scaling effectively unbounded until MinScale
        /// or MaxScale is set.
        /// </summary>
        private double m_dMinScale = 0.0;

        private double m_dMaxScale = double.MaxValue;

        /// <summary>
        /// Keyed by TouchContact.ID. An empty dictionary is one half of the rest condition.
        /// </summary>
        private Dictionary<int, TouchContact> m_capturedTouchContacts = new Dictionary<int, TouchContact>();

        public event TouchContactEventHandler TouchDown;
        public event TouchContactEventHandler TouchMove;
        public event TouchContactEventHandler TouchUp;


        #endregion

        #region Constructors

        public InteractiveUIElement( UIElement element )
            : base( element )
        {
            // Add our own internal event handlers - we will then uses these to raise our own more abstract events
            TouchInputManager.AddTouchContactDownHandler( this.UIElement, UIElement_TouchContactDown );
            TouchInputManager.AddTouchContactMoveHandler( this.UIElement, UIElement_TouchContactMove );
            TouchInputManager.AddTouchContactUpHandler( this.UIElement, UIElement_TouchContactUp );
            TouchInputManager.AddTouchContactCaptureLostHandler( this.UIElement, UIElement_TouchContactCaptureLost );

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This will attach the specified behavior to this IMT element
        /// </summary>
        /// <param name="behavior"></param>
        public void Attach( Behavior<InteractiveUIElement> behavior )
        {
            behavior.Attach( this );
        }

        /// <summary>
        /// This will detach the specified behavior from this IMT element
        /// </summary>
        /// <param name="behavior"></param>
        public void Detach( Behavior<InteractiveUIElement> behavior )
        {
            // This acts on the behavior alone, so it detaches it from whichever element it is
            // attached to, not necessarily this one.
            behavior.Detach();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it count toward the
        /// rest check.
        /// </summary>
        public Dictionary<int, TouchContact> CapturedTouchContacts
        {
            get { return m_capturedTouchContacts; }
        }

        /// <summary>
        /// This is the minimum or smallest scale allowed to be applied to this UIElement
        /// </summary>
        public double MinScale
        {
            get { return m_dMinScale; }
            set { m_dMinScale = value; }
        }

        /// <summary>
        /// This is the maximum or largest scale allowed to be applied to this UIElement
        /// </summary>
        public double MaxScale
        {
            get { return m_dMaxScale; }
            set { m_dMaxScale = value; }
        }

        #endregion

        #region Private Methods

        private void UIElement_TouchContactDown( object sender, TouchContactEventArgs e )
        {
            if ( TouchDown != null )
                TouchDown( this, e );
        }

        private void UIElement_TouchContactMove( object sender, TouchContactEventArgs e )
        {
            if ( TouchMove != null )
                TouchMove( this, e );
        }

        private void UIElement_TouchContactUp( object sender, TouchContactEventArgs e )
        {

            // TouchUp handlers run before the count check, so any contacts they remove are already
            // reflected in it.
            if ( TouchUp != null )
                TouchUp( this, e );

            // Raise an event if no more contacts are on the UIElement,
            // As long as the animation has finished running
            if ( ( m_capturedTouchContacts.Count == 0 ) && ( !IsAnimating ) )
            {
                OnRestPositionReached();
            }
        }

        /// <summary>
        /// The rest check also runs here, because a contact can leave the dictionary on capture
        /// loss rather than on touch up.
        /// </summary>
        private void UIElement_TouchContactCaptureLost( object sender, TouchContactEventArgs e )
        {

            // A contact was released, we need to make sure we remove it from our cached data
            if ( m_capturedTouchContacts.ContainsKey( e.TouchContact.ID ) )
                m_capturedTouchContacts.Remove( e.TouchContact.ID );

            // Raise an event if no more contacts are on the UIElement,
            // As long as the animation has finished running
            if ( ( m_capturedTouchContacts.Count == 0 ) && ( !IsAnimating ) )
            {
                OnRestPositionReached();
            }
        }

        public void ReleaseTouchCaptures()
        {
            // Iterates a snapshot because entries may be removed while releasing, for example by
            // the capture-lost handler. A Dictionary modified during its own enumeration throws.
            foreach ( KeyValuePair<int, TouchContact> capturedTouchContact in m_capturedTouchContacts.ToArray() )
            {
                capturedTouchContact.Value.Release();
            }
        }

        #endregion

    }
}
