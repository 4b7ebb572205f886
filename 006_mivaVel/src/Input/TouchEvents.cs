/*
 * Contact lifecycle states, capture modes for routing contacts, and the touch contact handler
 * delegate; TouchContactUndetermined and None are the zero defaults.
 */
using System.Windows;

using System.Windows.Interactivity;
using BrataLio.Windows.Eventing;

namespace mivaVel.Input
{
    public enum TouchContactState
    {
		TouchContactUndetermined = 0,
        TouchContactDown,
        TouchContactMove,
        TouchContactUp
    }

    public enum TouchContactCaptureMode
    {
        None = 0,
        Element,
        SubTree,
    }

    public delegate void TouchContactEventHandler(object sender, TouchContactEventArgs e);
    
}
