/*
 * Contract for a bezel frame: its root element, grids for inner content and for an icon, and
 * write-only target width and height, which Container sets when the size changes.
 */
using System.Windows.Controls;
using System.Windows;
using static mivaVel.Resources.ImageLibrary;

namespace mivaVel.Preview
{
    public interface IBezel
    {
        UIElement Self { get; }
        Grid InnerContent { get; }
        Grid IconContent { get; }

        double TargetWidth { set; }
        double TargetHeight { set; }
    }
}
