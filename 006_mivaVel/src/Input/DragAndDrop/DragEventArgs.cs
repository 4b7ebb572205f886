using System.Windows;


namespace mivaVel.Input.DragAndDrop
{
    /// <summary>
    /// Our custom drag event arguments.
    /// </summary>
    public class DragEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DragEventArgs"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="dropSource">The element where we started the drag-n-drop.</param>
        public DragEventArgs(IDataObject data, DependencyObject dropSource)
        {
            // A drop starts out refused and with no indicator until a handler changes that.
            Data = data;
            IsDropAccepted = false;
            DropSource = dropSource;
            Indicator = DragAndDropData.IndicatorMode.None;
        }

        /// <summary>
        /// Gets the drag and drop data.
        /// </summary>
        public IDataObject Data
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the handler element.
        /// It receives the event first and handle it accordingly.
        /// X and Y offset are relative to this.
        /// </summary>
        public UIElement Handler
        {
            // Positions carried with this event are relative to Handler, so a handler that
            // reassigns it changes what those positions mean.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [the drop is accepted].
        /// </summary>
        public bool IsDropAccepted
        {
            // Handlers set this to true to accept the drop.
            get;
            set;
        }

        /// <summary>
        /// Gets the drop source element.
        /// </summary>
        public DependencyObject DropSource
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the indicator mode.
        /// </summary>
        public DragAndDropData.IndicatorMode Indicator
        {
            get;
            set;
        }
    }
}
