/*
 * Routes touch contacts into the visual tree for a Silverlight host, where a single mouse device
 * emulates touch. InitializeTouchDevices must run first: it stores the root control, creates the
 * device list and adds the mouse device with the emulation flag set so far. RaiseTouchContactEvent
 * then picks a target element from the contact's capture mode and position by hit testing. It
 * raises the down, move or up routed event on that element and returns whether an event was
 * raised. An up contact is released after its event is raised.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;


using BrataLio.Windows.Eventing;
using mivaVel.Table;

namespace mivaVel.Input
{
    internal sealed class InputFrameworkSL3 : InputFrameworkBase
    {
        /// <summary>
        /// Null until InitializeTouchDevices runs, so TouchDevices returns null before then.
        /// </summary>
        private List<TouchDeviceBase> m_touchDevices; 
        private MouseTouchDevice m_mouseTouchDevice; 
        private Control m_rootControl;
        private bool m_bIsTouchEnabled;
        /// <summary>
        /// Defaults to true; a value set before initialization is kept here and copied onto the
        /// mouse device when it is created.
        /// </summary>
        private bool m_bIsMouseTouchEmulationEnabled = true;
        private bool m_bIsMultiMouseEnabled;
        /// <summary>
        /// When true, RaiseTouchContactEvent raises nothing and returns false for every contact.
        /// </summary>
        private bool m_supressInputEvents;
         
        public override List<TouchDeviceBase> TouchDevices
        {
            get { return m_touchDevices; }
        }

        public override Control RootControl
        {
            get { return m_rootControl; }
        }

        public override bool IsTouchEnabled
        {
            get { return m_bIsTouchEnabled; }
            set { m_bIsTouchEnabled = value; }
        }

        public override bool IsMouseTouchEmulationEnabled
        {
            get { return m_bIsMouseTouchEmulationEnabled;  }
            set
            {
                // The mouse device exists only after InitializeTouchDevices; before that only the
                // flag is stored, and initialization applies it.
                if (m_mouseTouchDevice != null)
                    m_mouseTouchDevice.IsEnabled = value;
                m_bIsMouseTouchEmulationEnabled = value;
            }
        }

        public override bool IsMultiMouseEnabled
        {
            get { return m_bIsMultiMouseEnabled; }
            set { m_bIsMultiMouseEnabled = value; }
        }

        public override bool SupressInputEvents
        {
            get { return m_supressInputEvents; }
            set { m_supressInputEvents = value; }
        }

        //This is a glass device option
        //for a non-glass device, this option should be false
        public override bool IsFlipHorizontalCoords
        {
            // Always reports false and ignores assignments, so this framework never flips
            // coordinates.
            get { return false; }
            set { }
        }

        public override void InitializeTouchDevices(Control rootControl)
        {
            m_rootControl = rootControl;
            m_touchDevices = new List<TouchDeviceBase>();
            // The mouse device is the only entry in the list, and its enabled state takes whatever
            // emulation flag has been set up to now.
            m_mouseTouchDevice = new MouseTouchDevice(this);
            m_mouseTouchDevice.IsEnabled = m_bIsMouseTouchEmulationEnabled;
            m_touchDevices.Add(m_mouseTouchDevice);
        }

        public override bool RaiseTouchContactEvent(TouchContact touchContact)
        {
            if (m_supressInputEvents)
            {
                return false;
            }

            UIElement targetElement = null;

            // Hit testing uses the root control held by TableManager, not the m_rootControl field
            // set at initialization.
            Control rootControl = TableManager.RootControl; 

            // None hit tests from the root; Element sends to the captured element while it is set
            // and visible; SubTree hit tests inside the captured element and falls back to it.
            // Each mode hit tests from the root when there is no visible captured element.
            switch (touchContact.CaptureMode)
            {
                case TouchContactCaptureMode.None:
                
                    // FindElementsInHostCoordinates lists elements topmost first, so index 0 is
                    // the element drawn on top at the contact's position.
                    List<UIElement> hitTestResults = VisualTreeHelper.FindElementsInHostCoordinates(touchContact.Position, rootControl) as List<UIElement>; 
                    if ( hitTestResults.Count > 0 )
                    {
                        targetElement = hitTestResults[0];
                    }
                    
                    break;
 
                case TouchContactCaptureMode.Element:
                   
                    // A captured element that is null or not visible stops receiving input, and
                    // the contact falls back to a hit test from the root.
                    if ( touchContact.CapturedElement != null && touchContact.CapturedElement.Visibility == Visibility.Visible )
                    {
                        targetElement = touchContact.CapturedElement; 
                    }
                    else
                    {
                        hitTestResults = VisualTreeHelper.FindElementsInHostCoordinates(touchContact.Position, rootControl) as List<UIElement>;
                        if ( hitTestResults.Count > 0 )
                        {
                            targetElement = hitTestResults[0]; 
                        }
                    }
                    break;
 
                case TouchContactCaptureMode.SubTree:

                    if (touchContact.CapturedElement != null && touchContact.CapturedElement.Visibility == Visibility.Visible)
                    {
                        hitTestResults = VisualTreeHelper.FindElementsInHostCoordinates(
                            touchContact.Position, touchContact.CapturedElement) as List<UIElement>; 
                        if ( hitTestResults.Count > 0 )
                        {
                            targetElement = hitTestResults[0]; 
                        }

                        // When nothing visible in the captured subtree lies under the point, the
                        // captured element itself receives the event, so a contact that moves off
                        // it still reaches it.
                        if (targetElement == null || targetElement.Visibility != Visibility.Visible)
                        {
                            targetElement = touchContact.CapturedElement;
                        }

                    }
                    else
                    {
                        hitTestResults = VisualTreeHelper.FindElementsInHostCoordinates(
                            touchContact.Position, rootControl) as List<UIElement>; 
                        if ( hitTestResults.Count > 0 )
                        {
                            targetElement = hitTestResults[0]; 
                        }
                    }

                    break;
 
                default:
                    // An unknown capture mode raises nothing.
                    return false;
            }
 
            // Nothing under the point means no event, and the caller gets false.
            if (targetElement == null)
            {
                return false;
            }

            TouchContactEventArgs e = new TouchContactEventArgs(touchContact);

            // The contact's state selects which TouchInputManager routed event is set on the
            // arguments; TouchContactUndetermined raises nothing and returns false.
            switch (touchContact.State)
            {
                case TouchContactState.TouchContactDown:
                    e.RoutedEventEx = TouchInputManager.TouchContactDownEvent;
                    targetElement.RaiseEventEx(e);
                    break;

                case TouchContactState.TouchContactMove:
                    e.RoutedEventEx = TouchInputManager.TouchContactMoveEvent;
                    targetElement.RaiseEventEx(e);
                    break;

                case TouchContactState.TouchContactUp:
                    e.RoutedEventEx = TouchInputManager.TouchContactUpEvent;
                    targetElement.RaiseEventEx(e);

                    // Release follows the up event, so up handlers run before the contact is
                    // released.
                    touchContact.Release();

                    break; 
 
                default: 
                    return false; 
            }

            return true;
        }

    }
 }
