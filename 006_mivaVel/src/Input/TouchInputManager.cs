using System.Collections.Generic; 
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel; 
using System.Diagnostics.CodeAnalysis;

using BrataLio.Windows.Eventing;

using mivaVel.Input;
using mivaVel.Extensions;

namespace mivaVel.Input
{
    /// <summary>
    /// Manages the events and states of the MultiTouch input framework. This class also handles MultiTouch device setup.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Required Functionality")]
    public sealed class TouchInputManager
    {
        #region Data
        /// <summary>
        /// A reference to the InputFramework used by the manager
        /// </summary>
        private static InputFrameworkBase m_framework;

        #endregion

        #region Events
        /// <summary>
        /// An event fired when a TouchDevice detects a new TouchContact.
        /// This event follows normal event routing procedures.
        /// </summary> 
        public static readonly RoutedEventEx TouchContactDownEvent = EventManagerEx.RegisterRoutedEvent("TouchContactDown", RoutingStrategy.Bubble, typeof(TouchContactEventHandler), typeof(TouchInputManager));

        /// <summary>
        /// An event fired when a TouchDevice gets a repeat update from a TouchContact.
        /// This event follows normal event routing procedures.
        /// </summary> 
        public static readonly RoutedEventEx TouchContactMoveEvent = EventManagerEx.RegisterRoutedEvent("TouchContactMove", RoutingStrategy.Bubble, typeof(TouchContactEventHandler), typeof(TouchInputManager));

        /// <summary>
        /// An event fired when a TouchDevice loses tracking of a TouchContact.
        /// This event follows normal event routing procedures.
        /// </summary> 
        public static readonly RoutedEventEx TouchContactUpEvent = EventManagerEx.RegisterRoutedEvent("TouchContactUp", RoutingStrategy.Bubble, typeof(TouchContactEventHandler),typeof(TouchInputManager));

        /// <summary>
        /// An event fired when a TouchContact is captured by a UIElement.
        /// This event follows direct event routing procedures.
        /// </summary> 
        public static readonly RoutedEventEx TouchContactCapturedEvent = EventManagerEx.RegisterRoutedEvent("TouchContactCaptured", RoutingStrategy.Direct, typeof(TouchContactEventHandler), typeof(TouchInputManager));

        /// <summary>
        /// An event fired when a TouchContact capture is lost by a UIElement.
        /// This event follows direct event routing procedures.
        /// </summary> 
        public static readonly RoutedEventEx TouchContactCaptureLostEvent = EventManagerEx.RegisterRoutedEvent("TouchContactCaptureLost", RoutingStrategy.Direct, typeof(TouchContactEventHandler), typeof(TouchInputManager));

        #endregion Events

        
        #region Properties

        /// <summary>
        /// Gets or sets whether or not input event processing should be done.
        /// </summary>
        public static bool SupressInputEvents
        {
            get
            {
                // Every property here just passes through to the single framework instance, so all
                // callers share one set of flags.
                return m_framework.SupressInputEvents;
            }
            set
            {
                m_framework.SupressInputEvents = value;
            }
        }

        /// <summary>
        /// Gets a reference to the collection of TouchDevices.
        /// </summary>
        /// <value>The touch devices.</value>
        public static List<TouchDeviceBase> TouchDevices
        {
            get
            {
                return m_framework.TouchDevices;
            }
        }

        /// <summary>
        /// Gets a reference to the root control.
        /// </summary>
        /// <value>The root control.</value>
        public static Control RootControl
        {
            get
            {
                return m_framework.RootControl;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether touch input is enabled.
        /// </summary>
        /// <value><c>true</c> if touch input is enabled; otherwise, <c>false</c>.</value>
        public static bool IsTouchEnabled
        {
            get
            {
                return m_framework.IsTouchEnabled;
            }
            set
            {
                m_framework.IsTouchEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [using mouse touch emulation].
        /// </summary>
        /// <value><c>true</c> if [using mouse touch emulation]; otherwise, <c>false</c>.</value>
        public static bool IsMouseTouchEmulationEnabled
        {
            get
            {
                return m_framework.IsMouseTouchEmulationEnabled;
            }
            set
            {
                m_framework.IsMouseTouchEmulationEnabled = value;
            }
        }

      /// <summary>
      /// Gets or sets a value indicating whether [using multi-mouse touch emulation].
      /// </summary>
      /// <value><c>true</c> if [using multi-mouse touch emulation]; otherwise, <c>false</c>.</value>
      public static bool IsMultiMouseEnabled
      {
         get
         {
            return m_framework.IsMultiMouseEnabled;
         }
         set
         {
            m_framework.IsMultiMouseEnabled = value;
         }
      }

        /// <summary>
        /// Gets or sets a value indicating whether [flip horizontal coords].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [flip horizontal coords]; otherwise, <c>false</c>.
        /// </value>
        public static bool IsFlipHorizontalCoords
        {
            get
            {
                return m_framework.IsFlipHorizontalCoords;
            }
            set
            {
                m_framework.IsFlipHorizontalCoords = value;
            }
        }

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Static initializer for the TouchInputManager. Sets up the input framework.
        /// </summary>
        static TouchInputManager()
        {
                // The framework is created in the static constructor, so it exists before any
                // property or method below can reach m_framework. InitializeTouchDevices still has
                // to be called before devices are set up for a root control.
                m_framework = new InputFrameworkSL3();
        }


        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes the TouchDevices for the given root control.
        /// </summary>
        public static void InitializeTouchDevices(Control rootControl)
        {
            // The root control given here is handed to the framework, which owns the device setup
            // for it.
            m_framework.InitializeTouchDevices(rootControl);
        }

        /// <summary>
        /// Gets a collection of live TouchContacts captured by the specific element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>A collection of TouchContacts captured by element.</returns>
        public static ReadOnlyCollection<TouchContact> GetTouchContactsCaptured(UIElement element)
        {
            // The returned collection is read-only. Callers cannot add or remove contacts through
            // it.
            return m_framework.GetTouchContactsCaptured(element);
        } 

        /// <summary>
        /// Returns all of the current TouchContacts that exist between all TouchDevices.
        /// </summary>
        /// <returns>A collection of all current TouchContacts</returns>
        public static ReadOnlyCollection<TouchContact> GetAllTouchContacts()
        {
           return m_framework.GetAllTouchContacts();
        } 

        /// <summary>
        /// Releases all the touch contacts currently on the TouchDevices.
        /// </summary>
        public static void ReleaseAllTouchContacts()
        {
           // This goes through the framework for all devices at once, rather than through each
           // contact's own Release.
           m_framework.ReleaseAllTouchContacts();
        }

      /// <summary>
      /// Adds a touch contact down handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void AddTouchContactDownHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            // Handlers can only be attached to UIElements. For any other DependencyObject,
            // including null, the call does nothing and raises no error.
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.AddHandlerEx(TouchContactDownEvent, handler);
        }

      /// <summary>
      /// Removes a touch contact down handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void RemoveTouchContactDownHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            // The removal has to use the same event and handler instance that were added, or the
            // handler stays attached.
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.RemoveHandlerEx(TouchContactDownEvent, handler);
        }

      /// <summary>
      /// Adds a touch contact move handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void AddTouchContactMoveHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.AddHandlerEx(TouchContactMoveEvent, handler);
        }

      /// <summary>
      /// Removes a touch contact move handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void RemoveTouchContactMoveHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.RemoveHandlerEx(TouchContactMoveEvent, handler);
        }

      /// <summary>
      /// Adds a touch contact up handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void AddTouchContactUpHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.AddHandlerEx(TouchContactUpEvent, handler);
        }

      /// <summary>
      /// Removes a touch contact up handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void RemoveTouchContactUpHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.RemoveHandlerEx(TouchContactUpEvent, handler);
        }

      /// <summary>
      /// Adds a touch contact captured handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void AddTouchContactCapturedHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            // Captured and CaptureLost are Direct events. Their handlers only run when attached to
            // the element that gains or loses capture, not to its ancestors.
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.AddHandlerEx(TouchContactCapturedEvent, handler);
        }

      /// <summary>
      /// Removes a touch contact captured handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void RemoveTouchContactCapturedHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.RemoveHandlerEx(TouchContactCapturedEvent, handler);
        }

      /// <summary>
      /// Adds a touch contact capture lost handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void AddTouchContactCaptureLostHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.AddHandlerEx(TouchContactCaptureLostEvent, handler);
        }

      /// <summary>
      /// Removes a touch contact capture lost handler.
      /// </summary>
      /// <param name="element">The element.</param>
      /// <param name="handler">The handler.</param>
      public static void RemoveTouchContactCaptureLostHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uie = element as UIElement;
            if (uie != null)
                uie.RemoveHandlerEx(TouchContactCaptureLostEvent, handler);
        }
        #endregion Public Methods
    }
}
