/*
 * Contracts for touch drag and drop: a handler delegate over the standard DragEventArgs, an
 * interface whose members receive preview, enter, over, leave and drop calls on a target, and a
 * write-only setter through which an implementer is given the indicator mode.
 */
using System.Windows;
using System.Windows.Controls;

using mivaVel.Input;

namespace mivaVel.Input.DragAndDrop
{
    public delegate void TouchDragAndDropHandler(object sender, DragEventArgs e);

    public interface IDropTarget
    {
        void TouchPreviewDrag(object sender, DragEventArgs e);
        void TouchDragOver(object sender, DragEventArgs e);
        void TouchDragEnter(object sender, DragEventArgs e);
        void TouchDragLeave(object sender, DragEventArgs e);
        void TouchDrop(object sender, DragEventArgs e);
    }

    public interface IIndicatorSupport
    {
        DragAndDropData.IndicatorMode Indicator { set; }
    }
}
