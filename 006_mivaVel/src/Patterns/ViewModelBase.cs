using System;
using System.ComponentModel;

namespace mivaVel.Patterns
{
    /// <summary>
    /// This class wraps the default implementation of the [groan] INotifyPropertyChanged interface.
    /// You can extend this class to implement your own ViewModel.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no handler is subscribed. propertyName is passed unchanged into
        /// PropertyChangedEventArgs.
        /// </summary>
        public void RaisePropertyChanged( String propertyName )
        {
            if ( PropertyChanged != null )
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
