/*
 * Holds one handler entry: the routed event, the element it is attached to (null for class
 * handlers from EventManagerEx), the delegate, and whether it still runs once the event is marked
 * handled. RoutedEventHandlerDataCollection stores these entries and calls InvokeEventHandler
 * while raising.
 */
using System;

using System.Windows;

using BrataLio.Windows.Eventing;


namespace SilverlightEventing.BrataLio.Windows.Eventing
{
    public class RoutedEventHandlerData
    {
        #region Variables
        RoutedEventEx _routedEvent;
        System.Windows.UIElement _uiElement;
        Delegate _handler;
        bool _handledEventsToo;
        #endregion


        #region Constructors
        public RoutedEventHandlerData(RoutedEventEx routedEvent, UIElement uiElement, Delegate handler, bool handledEventsToo)
        {
            Handler = handler;
            HandledEventsToo = handledEventsToo;
            UIElement = uiElement;
            RoutedEvent = routedEvent;
        }
        #endregion


        #region Properties
        public RoutedEventEx RoutedEvent
        {
            get { return _routedEvent; }
            set { _routedEvent = value; }
        }

        public UIElement UIElement
        {
            get { return _uiElement; }
            protected set { _uiElement = value; }
        }

        public Delegate Handler
        {
            get { return _handler; }
            protected set { _handler = value; }
        }

        public bool HandledEventsToo
        {
            get { return _handledEventsToo; }
            set { _handledEventsToo = value; }
        }
        #endregion


        #region Methods
        public void InvokeEventHandler(object target, RoutedEventArgsEx routedEventArgs)
        {
            // Skips the call once an earlier handler has set Handled, unless this entry opted in
            // through HandledEventsToo.
            if (!routedEventArgs.Handled || HandledEventsToo)
            {
                if (Handler is RoutedEventHandlerEx)
                {
                    (Handler as RoutedEventHandlerEx)(target, routedEventArgs);
                }
                else
                {
                    // Other delegate types go through the args object's virtual
                    // InvokeEventHandler. Its base version calls DynamicInvoke with (target,
                    // args), so the delegate must accept those two arguments.
                    routedEventArgs.InvokeEventHandler(Handler, target);
                }
            }
        }
        #endregion
    }
}
