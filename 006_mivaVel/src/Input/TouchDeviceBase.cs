using System.Collections.ObjectModel;

namespace mivaVel.Input
{
    /// <summary>
    /// The base class for all input devices.
    /// </summary>
    public abstract class TouchDeviceBase
    {
        /// <summary>
        /// Prototype of what an extra touch device needs to implement
        /// </summary>
        /// <param name="record"></param>
        public delegate void DeviceInput(TouchContact record);

        /// <summary>
        /// Event for outgoing TouchContacts
        /// </summary>
        public event DeviceInput OnDeviceInput;


        /// <summary>
        /// Gets the touch contacts.
        /// </summary>
        public abstract ReadOnlyCollection<TouchContact> TouchContacts { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        public abstract bool IsInitialized { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        public abstract bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the max touch count.
        /// </summary>
        public abstract int MaxTouchCount { get; }

        /// <summary>
        /// Every contact is forwarded to this framework, so it must not be null.
        /// </summary>
        protected InputFrameworkBase m_framework;

        public TouchDeviceBase(InputFrameworkBase framework)
        {
            this.m_framework = framework;
        }

        /// <summary>
        /// Raises the touch contact event.
        /// </summary>
        /// <param name="touchContact">The touch contact.</param>
        protected bool RaiseTouchContactEvent(TouchContact touchContact)
        {
            // Pass it into the application
            if (OnDeviceInput != null &&
                 (  touchContact.State == TouchContactState.TouchContactDown
                 || touchContact.State == TouchContactState.TouchContactMove
                 || touchContact.State == TouchContactState.TouchContactUp)
               )
                OnDeviceInput(touchContact);

            // Handle the touch contact within the framework
            return m_framework.RaiseTouchContactEvent(touchContact);
        }
    }
}
