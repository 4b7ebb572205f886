/*
 * Enumerations for a dock corner, a direction around the corners, and whether a corner dock is
 * open or closed; the corners are listed counterclockwise from the top left.
 */
namespace mivaVel.Controls
{
    public enum CornerDock
    {
        TopLeftCorner,
        BottomLeftCorner,
        BottomRightCorner,
        TopRightCorner,
    }

    public enum CornerDockDirection
    {
        CounterClockwise,
        Clockwise,
    }

    public enum CornerDockState
    {
        CornerDockOpen,
        CornerDockClosed,
    }
}
