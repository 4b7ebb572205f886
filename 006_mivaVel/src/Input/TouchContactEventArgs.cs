/*
 * Routed event arguments that carry one touch contact. The routed event can be given to the
 * constructor or set later through RoutedEventEx, as RaiseTouchContactEvent does before it raises
 * the event.
 */
using BrataLio.Windows.Eventing;

namespace mivaVel.Input
{
    public class TouchContactEventArgs : RoutedEventArgsEx
    {
        private TouchContact m_touchContact;

        public TouchContactEventArgs(TouchContact touchContact) 
        {
            m_touchContact = touchContact;
        }

        public TouchContactEventArgs(RoutedEventEx routedEvent, TouchContact touchContact)
        {
            this.RoutedEvent = routedEvent;
            m_touchContact = touchContact;
        }

        public TouchContact TouchContact
        {
            get { return m_touchContact; }
        }

        /// <summary>
        /// Exposes the base RoutedEvent under this name so callers can choose which routed event
        /// these arguments travel as.
        /// </summary>
        public RoutedEventEx RoutedEventEx
        {
            get { return this.RoutedEvent; }
            set { this.RoutedEvent = value; }
        }

    }
}
