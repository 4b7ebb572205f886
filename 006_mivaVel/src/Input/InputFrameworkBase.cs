using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;


namespace mivaVel.Input
{
    /// <summary>
    /// Base class for all Input frameworks. It supports to convert automatically generated mouse events to touch events
    /// </summary>
    public abstract class InputFrameworkBase
    {
        /// <summary>
        /// Gets/sets whether or not to supress input events
        /// </summary>
        public abstract bool SupressInputEvents { get; set; }

        /// <summary>
        /// Gets the touch device list.
        /// </summary>
        public abstract List< TouchDeviceBase > TouchDevices { get; }

        /// <summary>
        /// Gets the root control.
        /// </summary>
        public abstract Control RootControl { get; }

        /// <summary>
        /// Gets or sets a value indicating whether touch input is enabled.
        /// </summary>
        public abstract bool IsTouchEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether mouse touch emulation is enabled.
        /// </summary>
        public abstract bool IsMouseTouchEmulationEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is multi mouse supported].
        /// </summary>
        public abstract bool IsMultiMouseEnabled { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether [is flip horizontal].
        /// </summary>
        public abstract bool IsFlipHorizontalCoords { get; set; }

        /// <summary>
        /// Initializes the touch devices.
        /// </summary>
        /// <param name="rootControl">The root control.</param>
        public abstract void InitializeTouchDevices(Control rootControl);


        /// <summary>
        /// Sends a touch contact to the event sink
        /// </summary>
        /// <param name="touchContact"></param>
        public abstract bool RaiseTouchContactEvent(TouchContact touchContact);

        /// <summary>
        /// Gets the touch contacts captured by the element passed
        /// </summary>
        /// <remarks>Makes an alloc of a list object, so this is not suited for method that is already
        /// running within a contention phase</remarks>
        /// <param name="element">The element that owns to requested touches</param>
        /// <returns>All captured touches for the given element</returns>
        public virtual ReadOnlyCollection<TouchContact> GetTouchContactsCaptured(UIElement element)
        {
            // Contacts are matched by reference against CapturedElement.
            List<TouchContact> result = new List<TouchContact>();
            foreach (TouchDeviceBase device in TouchDevices)
            {
                foreach (TouchContact contact in device.TouchContacts)
                {
                    if (element == contact.CapturedElement) 
                    {
                        result.Add(contact);
                    }
                }
            }
            // A snapshot: contacts added or released afterwards are not reflected in it.
            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets the touch contacts of all devices
        /// </summary>
        /// <returns></returns>
        public virtual ReadOnlyCollection<TouchContact> GetAllTouchContacts()
        {
            List<TouchContact> result = new List<TouchContact>();
            foreach (TouchDeviceBase device in TouchDevices)
            {
                // Each device's TouchContacts is expected to be a snapshot, so later changes do
                // not alter this list.
                result.AddRange(device.TouchContacts);
            }
            return result.AsReadOnly();
        }

        /// <summary>
        /// Releases all active touch contacts. Very useful for demos closures. If your application closes with a touch
        /// contact still active, the application will be instable.
        /// </summary>
        public virtual void ReleaseAllTouchContacts()
        {
            foreach (TouchDeviceBase device in TouchDevices)
            {
                foreach (TouchContact contact in device.TouchContacts)
                {
                    // Each device returns its own snapshot, so releasing a contact while iterating
                    // does not modify the collection being looped over.
                    contact.Release();
                }
            }
        }
    }
}
