/*
 * Names the four screen edges; each short name is an alias with the same value as its Edge form.
 */
namespace mivaVel.Controls
{
    public enum EdgeDock
    {
        LeftEdge,
        BottomEdge,
        RightEdge,
        TopEdge,
        Left = LeftEdge,
        Bottom = BottomEdge,
        Right = RightEdge,
        Top = TopEdge,
    }
}
