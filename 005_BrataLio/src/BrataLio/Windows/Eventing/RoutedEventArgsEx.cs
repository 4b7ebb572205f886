using System;


namespace BrataLio.Windows.Eventing
{
    /// <summary>
    /// The event data for a <see cref="RoutedEventEx"/>.
    /// </summary>
    public class RoutedEventArgsEx : EventArgs
    {
        #region Variables
        bool _Handled;
        object _OriginalSource;
        RoutedEventEx _RoutedEvent;
        object _Source;
        /// <summary>
        /// Routing uses this value; setting RoutedEvent copies the event's RoutingStrategy into it,
        /// and a caller may still change it afterwards.
        /// </summary>
        RoutingStrategy _RoutingStrategy = RoutingStrategy.Bubble;
        #endregion


        #region Constructors
        /// <summary>
        /// Leaves RoutedEvent null; raising such args throws when the hash code is read.
        /// </summary>
        public RoutedEventArgsEx()
        { }

        public RoutedEventArgsEx(RoutedEventEx routedEvent)
        {
            RoutedEvent = routedEvent;
        }

        public RoutedEventArgsEx(RoutedEventEx routedEvent, object source)
        {
            RoutedEvent = routedEvent;
            // Also fixes OriginalSource through the Source setter.
            Source = source;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Gets or sets a value that declares whether the event handling of the <see cref="RoutedEventArgsEx"/> has been handled.
        /// </summary>
        public bool Handled
        {
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Gets the original reporting source for this <see cref="RoutedEventArgsEx"/>.
        /// </summary>
        public object OriginalSource
        {
            get { return _OriginalSource; }
            protected set { _OriginalSource = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="RoutedEventEx"/> that is raising this <see cref="RoutedEventArgsEx"/>.
        /// </summary>
        public RoutedEventEx RoutedEvent
        {
            get { return _RoutedEvent; }
            protected set { _RoutedEvent = value; _RoutingStrategy = value.RoutingStrategy; }
        }

        /// <summary>
        /// Gets the reporting source for this <see cref="RoutedEventArgsEx"/>.
        /// </summary>
        public object Source
        {
            get { return _Source; }
            set 
            {
                // OriginalSource is set once, by the first non-null Source, and never changed
                // after; setting null first leaves it open.
                if (OriginalSource == null)
                    OriginalSource = value;

                // Subclasses see the new value before the field changes, so Source still returns
                // the old one inside the hook.
                OnSetSource(value); 
                _Source = value; 
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="RoutingStrategy"/> of this <see cref="RoutedEventArgsEx"/>.
        /// </summary>
        public RoutingStrategy RoutingStrategy
        {
            get { return _RoutingStrategy; }
            set { _RoutingStrategy = value; }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Invokes the given handler with the given target and this <see cref="RoutedEventArgsEx"/>.
        /// </summary>
        /// <param name="genericHandler">The handler to invoke.</param>
        /// <param name="genericTarget">The target passed as the sender.</param>
        public virtual void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            if (genericHandler is RoutedEventHandlerEx)
            {
                ((RoutedEventHandlerEx)genericHandler).Invoke(genericTarget, this);
            }
            else
            {
                // DynamicInvoke checks argument types at run time and wraps handler exceptions in
                // TargetInvocationException.
                genericHandler.DynamicInvoke(genericTarget, this);
            }
        }

        protected virtual void OnSetSource(object source)
        {
        }
        #endregion
    }
}
