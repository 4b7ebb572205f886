using System.Linq;

using System.Windows.Interactivity;

namespace mivaVel
{
    /// <summary>
    /// Interactive element that also supports framework-element behaviors and z ordering.
    /// </summary>
    public interface IInteractiveFrameworkElement : IInteractiveUIElement
    {
        InteractiveFrameworkElement InteractiveFrameworkElement { get; }

        /// <summary>
        /// Attaches the listed behavior to the interactive Framework Element.
        /// </summary>
        void Attach(Behavior<InteractiveFrameworkElement> behavior);

        /// <summary>
        /// Detaches the listed behavior from the interactive Framework Element.
        /// </summary>
        void Detach(Behavior<InteractiveFrameworkElement> behavior);

        /// <summary>
        /// Moves this element above previously ordered elements.
        /// </summary>
        void AssignNextZIndex();
    }
}
