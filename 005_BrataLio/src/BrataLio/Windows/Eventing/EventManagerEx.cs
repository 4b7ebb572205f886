/*
 * Keeps two static registries for the whole process: every event made by RegisterRoutedEvent, and
 * class handlers keyed by the class type they were registered for. GetForType gathers a type's
 * class handlers along with those of its base types. RaiseAgainst in Extensions calls it at each
 * element it visits, so a class handler also fires for instances of subclasses. Nothing is ever
 * removed from either registry.
 */
using System;
using System.Collections.Generic;

using SilverlightEventing.BrataLio.Windows.Eventing;


namespace BrataLio.Windows.Eventing
{
    public class EventManagerEx
    {
        #region Variables
        static List<RoutedEventEx> _globalList = new List<RoutedEventEx>();
        static Dictionary<Type, RoutedEventHandlerDataCollection> _globalTypeList = new Dictionary<Type, RoutedEventHandlerDataCollection>();
        #endregion


        #region Static Methods
        public static RoutedEventEx[] GetRoutedEvents()
        {
            return _globalList.ToArray();
        }

        /// <summary>
        /// Matches events owned by ownerType itself or by any subclass of it, in registration
        /// order.
        /// </summary>
        public static RoutedEventEx[] GetRoutedEventsForOwner(Type ownerType)
        {
            List<RoutedEventEx> retVal = new List<RoutedEventEx>();

            foreach (RoutedEventEx item in _globalList)
            {
                if (CheckIsOfOwnerType(item, ownerType))
                {
                    retVal.Add(item);
                }
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Walks up the BaseType chain from ownerType, appending each type's entries, so handlers
        /// of the derived type come first. Example: C derives from B, B derives from A, and
        /// handlers exist on C and A; the result holds C's entries, then A's, and B adds nothing. A
        /// null ownerType gives an empty collection, never null.
        /// </summary>
        public static RoutedEventHandlerDataCollection GetForType(Type ownerType)
        {
            RoutedEventHandlerDataCollection retVal = new RoutedEventHandlerDataCollection();

            Type currentType = ownerType;

            while (currentType != null)
            {
                if (_globalTypeList.ContainsKey(currentType))
                {
                    retVal.AddRange(_globalTypeList[currentType]);
                }

                Type lastType = currentType;
                currentType = currentType.BaseType;
                // Ends the walk if a type reports itself as its own base; for object, BaseType is
                // null, which ends it too.
                if (currentType == lastType)
                {
                    currentType = null;
                }
            }

            return retVal;
        }

        protected static bool CheckIsOfOwnerType(RoutedEventEx evnt, Type ownerType)
        {
            bool retVal = false;

            // IsSubclassOf is false for the type itself, hence the separate equality test.
            if (evnt.OwnerType == ownerType || evnt.OwnerType.IsSubclassOf(ownerType))
            {
                retVal = true;
            }

            return retVal;
        }

        public static void RegisterClassHandler(Type classType, RoutedEventEx routedEvent, Delegate handler)
        {
            RegisterClassHandler(classType, routedEvent, handler, false);
        }

        public static void RegisterClassHandler(Type classType, RoutedEventEx routedEvent, Delegate handler, bool handlesEventsToo)
        {
            RoutedEventHandlerDataCollection data = null;

            if (!_globalTypeList.ContainsKey(classType))
            {
                data = new RoutedEventHandlerDataCollection();
                _globalTypeList.Add(classType, data);
            }
            else
            {
                data = _globalTypeList[classType];
            }

            // A null element marks a class handler, which RaiseAgainstEvent matches by event, not
            // by element. AddEntry skips only the same data object, and each call builds a new
            // one, so registering a handler twice adds two entries that both fire.
            data.AddEntry(new RoutedEventHandlerData(routedEvent, null, handler, handlesEventsToo));
        }

        /// <summary>
        /// Register a <see cref="RoutedEventEx"/> with a <see cref="RoutingStrategy"/>, a handlerType, and an ownerType.
        /// </summary>
        /// <param name="name">The name to associate with the given <see cref="RoutedEventEx"/>.</param>
        /// <param name="routingStrategy">The <see cref="RoutingStrategy"/> to associate with the <see cref="RoutedEventEx"/>.</param>
        /// <param name="handlerType">The <see cref="Type"/> to associate with the <see cref="RoutedEventEx"/> for it's handler.</param>
        /// <param name="ownerType">The <see cref="Type"/> to mark as the `owner` of the given <see cref="RoutedEventEx"/>.</param>
        public static RoutedEventEx RegisterRoutedEvent(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            // Each call appends a new event, even for a name already used. Events are compared by
            // reference when raised, so callers must keep and reuse the returned instance.
            RoutedEventEx evnt = new RoutedEventEx(name, routingStrategy, handlerType, ownerType);
            _globalList.Add(evnt); 
            return evnt;
        }
        #endregion
    }
}
