using System;
using System.Windows;
using mivaVel.Extensions;
using System.Windows.Browser;


namespace mivaVel.Input.DragAndDrop
{
    /// <summary>
    /// Class to keep together all informations of a the dragged item.
    /// </summary>
    public class DragAndDropData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DragAndDropData"/> class.
        /// </summary>
        /// <param name="source">The drop source.</param>
        /// <param name="obj">The data object (serialized reflection metadata about our object)</param>
        /// <param name="feedback">The drag and drop feedback item (just a visual indicator)</param>
        public DragAndDropData(DependencyObject source,
                               IDataObject obj,
                               FrameworkElement feedback)
        {
            // Indicators is null whenever feedback does not implement IIndicatorSupport.
            Source = source;
            DataObject = obj;
            // No element has been hovered yet; the drag logic fills this in.
            PreviousElement = null;
            Feedback = feedback;
            Indicators = Feedback as IIndicatorSupport;
        }

        /// <summary>
        /// Gets or sets a reference to the previous element we have hovered above (is assigned inside the drag logic)
        /// </summary>
        public UIElement PreviousElement
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a reference to the feedback image that is shown during DnD
        /// </summary>
        public FrameworkElement Feedback
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a reference to the drop source
        /// </summary>
        public DependencyObject Source
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a reference to the serialized reflection data object
        /// </summary>
        public IDataObject DataObject
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the indicator mode.
        /// </summary>
        public IndicatorMode Indicator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the indicators.
        /// </summary>
        public IIndicatorSupport Indicators
        {
            get;
            private set;
        }

        /// <summary>
        /// Invoked when DnD operation terminated and the drop has been accepted
        /// </summary>
        public event EventHandler<DropAcceptedEventArgs> DropAccepted;

        /// <summary>
        /// Makes the DropAccepted invokation from sideness
        /// </summary>
        /// <param name="bAccepted"></param>
        public void Dropped(bool bAccepted)
        {
            // Fire the event
            if (DropAccepted != null)
                DropAccepted(this, new DropAcceptedEventArgs(DataObject, bAccepted, Source));
        }

        /// <summary>
        /// Event args for the dropped event
        /// </summary>
        public class DropAcceptedEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DropAcceptedEventArgs"/> class.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <param name="bAccepted">if set to <c>true</c> [accepted].</param>
            /// <param name="source">The source.</param>
            public DropAcceptedEventArgs(IDataObject obj, bool bAccepted, DependencyObject source)
            {
                Obj = obj;
                IsAccepted = bAccepted;
                Source = source;
            }

            /// <summary>
            /// Gets the Data that was dragged/dropped
            /// </summary>
            public IDataObject Obj
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets a value indicating whether handler has accepted the drop
            /// </summary>
            public bool IsAccepted
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the source.
            /// </summary>
            public DependencyObject Source
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Enumaration that holds the possible indicator modes
        /// </summary>
        public enum IndicatorMode
        {
            /// <summary>
            /// None is the default value, and it is what a new DragEventArgs starts with.
            /// </summary>
            None,                // No indicator
            Plus,                // Plus - copy mode
            MoveRight,           // Move mode
            MoveLeft,            // Move mode, mirrored
            NoEntry              // Dragging cannot be done
        }

    }
}
