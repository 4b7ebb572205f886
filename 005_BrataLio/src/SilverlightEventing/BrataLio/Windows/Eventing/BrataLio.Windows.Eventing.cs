using System.Collections.Generic;

using System.Windows;

using BrataLio.Windows.Eventing;


namespace SilverlightEventing.BrataLio.Windows.Eventing
{
/// <summary>
/// Holds handler registrations; one list per routed event for element handlers, and one per class
/// type for class handlers.
/// </summary>
public class RoutedEventHandlerDataCollection : List<RoutedEventHandlerData>
{
    /// <summary>
    /// Get the <see cref="RoutedEventHandlerData"/> for the given Handler on the given element.
    /// </summary>
    public RoutedEventHandlerData GetFor(UIElement uielement, System.Delegate handler)
    {
        // Null when no entry holds this handler for this element; only the first match is
        // returned.
        RoutedEventHandlerData data = null;

        foreach (RoutedEventHandlerData d in this)
        {
            // Delegate equality compares target and method, so an equal delegate created anew
            // still matches.
            if (d.UIElement == uielement && d.Handler == handler)
            {
                data = d;
                break;
            }
        }

        return data;
    }

    /// <summary>
    /// Raise the Event against a particular <see cref="UIElement"/>.
    /// </summary>
    /// <param name="uielement">The UIElement to raise the Event against.</param>
    /// <param name="args">The <see cref="RoutedEventArgsEx"/> related to the Event.</param>
    public void RaiseAgainstElement(UIElement uielement, RoutedEventArgsEx args)
    {
        for (int i = 0; i < this.Count; i++)
        {
            // Only entries registered for exactly this element run; class-handler entries carry a
            // null element and never match here.
            if (this[i].UIElement == uielement)
            {
                // Source is set before each handler so it reports the element currently being
                // visited; the first assignment also fixes OriginalSource.
                args.Source = uielement;
                this[i].InvokeEventHandler(uielement, args);
            }
        }
    }

    /// <summary>
    /// Raise the Event against a particular Event.
    /// </summary>
    /// <param name="uielement">The UIElement to raise the Event against.</param>
    /// <param name="args">The <see cref="RoutedEventArgsEx"/> related to the Event.</param>
    public void RaiseAgainstEvent(UIElement uielement, RoutedEventArgsEx args)
    {
        for (int i = 0; i < this.Count; i++)
        {
            // Matches on event only, so every class handler for this event runs for any element
            // whose type reached this list.
            if (this[i].RoutedEvent == args.RoutedEvent)
            {
                args.Source = uielement;
                this[i].InvokeEventHandler(uielement, args);
            }
        }
    }

    /// <summary>
    /// Add an entry to this collection.
    /// </summary>
    /// <param name="data">The <see cref="RoutedEventHandlerData"/> to add.</param>
    public void AddEntry(RoutedEventHandlerData data)
    {
        // Contains uses reference equality on entry objects, and callers always pass a new entry,
        // so this check never blocks a repeat registration.
        if (!this.Contains(data))
        {
            this.Add(data);
        }
    }

    /// <summary>
    /// Remove an entry from this collection.
    /// </summary>
    /// <param name="data">The <see cref="RoutedEventHandlerData"/> to remove.</param>
    public void RemoveEntry(RoutedEventHandlerData data)
    {
        if (this.Contains(data))
        {
            this.Remove(data);
        }
    }
}
}
