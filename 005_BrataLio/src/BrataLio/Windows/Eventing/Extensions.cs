using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using SilverlightEventing.BrataLio.Windows.Eventing;


namespace BrataLio.Windows.Eventing
{
    /// <summary>
    /// Extensions to UIElement to support the methods defined in this project.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Element handlers keyed by the routed event's hash code; RoutedEventEx does not override
        /// GetHashCode, so each event instance gets its own key.
        /// </summary>
        static Dictionary<int, RoutedEventHandlerDataCollection> _GlobalHandlers = new Dictionary<int, RoutedEventHandlerDataCollection>();


        /// <summary>
        /// Add a <see cref="RoutedEventHandlerEx"/> to a given <see cref="RoutedEventEx"/>.
        /// </summary>
        /// <param name="fe">The <see cref="UIElement"/> to add the <see cref="RoutedEventHandlerEx" /> to.</param>
        /// <param name="routedEvent">The <see cref="RoutedEventEx"/> to add the <see cref="Delegate"/> handler to.</param>
        /// <param name="handler">The <see cref="Delegate"/> to add a entry for.</param>
        public static void AddHandlerEx(this UIElement fe, RoutedEventEx routedEvent, Delegate handler)
        {
            // Defaults to skipping events already marked Handled.
            AddHandlerEx(fe, routedEvent, handler, false);
        }

        /// <summary>
        /// Add a <see cref="RoutedEventHandlerEx"/> to a given <see cref="RoutedEventEx"/>.
        /// </summary>
        /// <param name="fe">The <see cref="UIElement"/> to add the <see cref="RoutedEventHandlerEx" /> to.</param>
        /// <param name="routedEvent">The <see cref="RoutedEventEx"/> to add the <see cref="Delegate"/> handler to.</param>
        /// <param name="handler">The <see cref="Delegate"/> to add a entry for.</param>
        /// <param name="handledEventsToo">Specifies wheter this <see cref="RoutedEventHandlerEx"/> will handle events even if they are marked as previously handled.</param>
        public static void AddHandlerEx(this UIElement fe, RoutedEventEx routedEvent, Delegate handler, bool handledEventsToo)
        {
            RoutedEventHandlerDataCollection coll = null;

            // Two distinct events with equal hash codes would share one list; only the element
            // check, not the event, filters inside RaiseAgainstElement.
            int id = routedEvent.GetHashCode();

            if (_GlobalHandlers.ContainsKey(id))
            {
                coll = _GlobalHandlers[id];
            }
            else
            {
                coll = new RoutedEventHandlerDataCollection();
                _GlobalHandlers.Add(id, coll);
            }


            // Each call adds a new entry, so adding the same handler twice makes it run twice per
            // raise.
            coll.AddEntry(new RoutedEventHandlerData(routedEvent, fe, handler, handledEventsToo));
        }

        /// <summary>
        /// Raise a <see cref="RoutedEventEx"/> for the given <see cref="UIElement"/>.
        /// </summary>
        /// <param name="fe">The <see cref="UIElement"/> to raise the event against.</param>
        /// <param name="args">The type of <see cref="RoutedEventArgsEx" /> to pass to the <see cref="RoutedEventEx" /> being raised.</param>
        public static void RaiseEventEx(this UIElement fe, RoutedEventArgsEx args)
        {
            RoutedEventHandlerDataCollection coll = null;

            // A null RoutedEvent on the args throws here.
            int id = args.RoutedEvent.GetHashCode();

            // coll stays null when no element handler was ever added for this event; class
            // handlers can still run.
            if (_GlobalHandlers.ContainsKey(id))
            {
                coll = _GlobalHandlers[id];
            }

            // Tunnel falls to default and raises nothing at all.
            switch (args.RoutingStrategy)
            {
                case RoutingStrategy.Direct:
                    {
                        RaiseAgainst(fe, args, coll);
                        break;
                    }
                case RoutingStrategy.Bubble:
                    {
                        UIElement fe2 = fe;

                        // Walks from the raising element up through visual parents, calling
                        // handlers at each level; Handled does not stop the walk, it only filters
                        // handlers lacking HandledEventsToo.
                        while (fe2 != null)
                        {
                            RaiseAgainst(fe2, args, coll);
                            UIElement lastfe2 = fe2;
                            fe2 = VisualTreeHelper.GetParent(fe2) as UIElement;

                            // Guards against a parent lookup returning the same element, which
                            // would otherwise loop forever.
                            if (fe2 == lastfe2)
                            {
                                fe2 = null;
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // Restores Source to the first element it was set to once routing ends, so the caller
            // sees the origin.
            args.Source = args.OriginalSource;
        }

        private static void RaiseAgainst(UIElement fe, RoutedEventArgsEx args, RoutedEventHandlerDataCollection coll)
        {
            if (coll != null)
            {
                coll.RaiseAgainstElement(fe, args);
            }

            // Class handlers are looked up on every visit, walking the whole base-type chain of
            // this element's type each time.
            RoutedEventHandlerDataCollection discoll = EventManagerEx.GetForType(fe.GetType());
            if (discoll != null)
            {
                // Class handlers always run after element handlers at the same element.
                discoll.RaiseAgainstEvent(fe, args);
            }
        }

        /// <summary>
        /// Remove a <see cref="RoutedEventHandlerEx"/> from a given <see cref="RoutedEventEx"/>.
        /// </summary>
        /// <param name="fe">The <see cref="UIElement"/> to remove the <see cref="Delegate"/> handler from.</param>
        /// <param name="routedEvent">The <see cref="RoutedEventEx"/> to remove the <see cref="Delegate"/> handler from.</param>
        /// <param name="handler">The <see cref="Delegate"/> to find and remove.</param>
        public static void RemoveHandlerEx(this UIElement fe, RoutedEventEx routedEvent, Delegate handler)
        {
            RoutedEventHandlerDataCollection coll = null;

            int id = routedEvent.GetHashCode();

            if (_GlobalHandlers.ContainsKey(id))
            {
                coll = _GlobalHandlers[id];
            }

            if (coll != null)
            {
                // Matches by element and handler, so the same delegate stays on other elements.
                var entry = coll.GetFor(fe, handler);
                if (entry != null)
                {
                    coll.RemoveEntry(entry);
                }
            }
        }
    }
}
