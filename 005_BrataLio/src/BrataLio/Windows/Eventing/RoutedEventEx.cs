using System;


namespace BrataLio.Windows.Eventing
{
    /// <summary>
    /// Handlers of this type are called directly; other delegate types go through DynamicInvoke.
    /// </summary>
    public delegate void RoutedEventHandlerEx(object sender, RoutedEventArgsEx e);


    /// <summary>
    /// The strategy for the given <see cref="RoutedEventEx"/>.
    /// </summary>
    public enum RoutingStrategy
    {
        /// <summary>
        /// The Event is handled/passed down the tree first. (Before the Control fires the same event)
        /// </summary>
        Tunnel = 0,
        /// <summary>
        /// The Event is handled/passed up the tree once it is handled by a Control.
        /// </summary>
        Bubble = 1,
        /// <summary>
        /// THe Event is handled once.
        /// </summary>
        Direct = 2
    }


    /// <summary>
    /// An Event used by the EventSystem.
    /// </summary>
    public class RoutedEventEx
    {
        #region Variables
        Type _HandlerType;
        string _Name;
        Type _OwnerType;

        /// <summary>
        /// Overwritten by the constructor; this default only shows for subclasses that skip it.
        /// </summary>
        RoutingStrategy _RoutingStrategy = RoutingStrategy.Bubble;
        #endregion


        #region Constructors

        /// <summary>
        /// Construct a new <see cref="RoutedEventEx"/>.
        /// </summary>
        /// <param name="name">The name of this <see cref="RoutedEventEx"/>.</param>
        /// <param name="routingStrategy">The <see cref="RoutingStrategy"/> of this <see cref="RoutedEventEx"/>.</param>
        /// <param name="handlerType">The Type of Delegate/Event <see cref="Delegate"/>Handler this <see cref="RoutedEventEx"/> supports.</param>
        /// <param name="ownerType">The Type that is marked as the `onwer` of this <see cref="RoutedEventEx"/></param>
        public RoutedEventEx(string name, RoutingStrategy routingStrategy, Type handlerType, Type ownerType)
        {
            Name = name;
            RoutingStrategy = routingStrategy;
            HandlerType = handlerType;
            OwnerType = ownerType;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Returns itself, letting code that expects a RoutedEvent property read it from the event
        /// directly.
        /// </summary>
        public RoutedEventEx RoutedEvent { get { return this; } }

        /// <summary>
        /// The Type of Handler that this <see cref="RoutedEventEx"/> supports.
        /// </summary>
        public Type HandlerType
        {
            get { return _HandlerType; }
            protected set { _HandlerType = value; }
        }

        /// <summary>
        /// The name of this <see cref="RoutedEventEx"/>.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            protected set { _Name = value; }
        }

        /// <summary>
        /// The <see cref="Type"/> that is marked as the owner of this <see cref="RoutedEventEx"/>.
        /// </summary>
        public Type OwnerType
        {
            get { return _OwnerType; }
            protected set { _OwnerType = value; }
        }

        /// <summary>
        /// The <see cref="RoutingStrategy"/> of this <see cref="RoutedEventEx"/>.
        /// </summary>
        public RoutingStrategy RoutingStrategy
        {
            get { return _RoutingStrategy; }
            protected set { _RoutingStrategy = value; }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Not yet implemented; always returns null.
        /// </summary>
        public RoutedEventEx AddOwner(Type ownerType)
        {
            return null;
        }

        /// <summary>
        /// Null when the event was registered with a null name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
