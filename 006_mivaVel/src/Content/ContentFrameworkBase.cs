using System;
using System.Linq;
using System.Windows.Controls;

namespace mivaVel.Content
{
    /// <summary>
    /// This class serves as the base class for implementations of an 
    /// APPLICATION-agnostic content library. The class provides
    /// core dispatching and event handling for operations in a content library.
    /// </summary>
    public abstract class ContentFrameworkBase
    {
        #region Abstract Methods

        /// <summary>
        /// The Load methods return whether the request was accepted; the result itself is delivered
        /// later through Loaded.
        /// </summary>
        public abstract bool LoadImage(string fileName);

        public abstract bool LoadSound(string fileName);

        public abstract bool LoadVideo(string fileName);

        public abstract bool LoadXml(string fileName);

        public abstract bool LoadText(string fileName);

        /// <summary>
        /// No return value: completion and any failure are reported through the events.
        /// </summary>
        public abstract void Deserialize(Type type, string fileName);

        public abstract string GetContentFolderForApp();

        /// <summary>
        /// callback is supplied by the caller to run once playback finishes; its exact timing
        /// depends on the derived class.
        /// </summary>
        public abstract void PlaySound(string fileName, MediaElement audioPlayer, Action callback);

        public abstract void StopSound(MediaElement audioPlayer);

        #endregion

        #region Events

        /// <summary>
        /// This event is raised when a file (XML or media) is asynchronously loaded and
        /// is notifying an event consumer that the content is available or that the async content
        /// load has failed.
        /// </summary>
        public event ContentEventHandler Loaded;

        /// <summary>
        /// This event is raised when an asynchronous file save operation has completed and is
        /// notifying an event consumer (or the operation requestor) that the operation has
        /// either succeeded or failed.
        /// </summary>
        public event ContentEventHandler Saved;

        /// <summary>
        /// This event is raised when an operation to asynchronously load a file reports progress.
        /// </summary>
        public event ContentProgressEventHandler LoadingProgressChanged;

        /// <summary>
        /// This event is raised when an operation to asynchronously save a file reports progress.
        /// </summary>
        public event ContentProgressEventHandler SavingProgressChanged;
        
        #endregion

        #region Protected Methods

        /// <summary>
        /// This method is called from a derived class to notify an event consumer that
        /// an asynchronous load operation has completed.
        /// </summary>
        /// <param name="e">Event information about the operation.</param>
        protected void OnLoaded(ContentEventArgs e)
        {
            // With no subscribers the notification is silently dropped, so a derived class cannot
            // rely on it to signal completion.
            if (Loaded != null)
            {
                Loaded(this, e);
            }
        }

        /// <summary>
        /// This method is called from a derived class to notify an event consumer that
        /// an asynchronous save operation has completed.
        /// </summary>
        /// <param name="e">Event information about the operation.</param>
        protected void OnSaved(ContentEventArgs e)
        {
            // Handlers run synchronously on the caller's thread; a derived class must raise this
            // on the UI thread if handlers touch controls.
            if (Saved != null)
            {
                Saved(this, e);
            }
        }

        /// <summary>
        /// This method is called from a derived class to notify an event consumer that
        /// an asynchronous load operation is reporting progress.
        /// </summary>
        /// <param name="e">Event information about the operation.</param>
        protected void OnLoadingProgressChanged(ContentProgressEventArgs e)
        {
            // Progress is only reported, never required; a derived class may finish without
            // raising it.
            if (LoadingProgressChanged != null)
            {
                LoadingProgressChanged(this, e);
            }
        }

        /// <summary>
        /// This method is called from a derived class to notify an event consumer that
        /// an asynchronous save operation is reporting progress.
        /// </summary>
        /// <param name="e">Event information about the operation.</param>
        protected void OnSavingProgressChanged(ContentProgressEventArgs e)
        {
            if (SavingProgressChanged != null)
            {
                SavingProgressChanged(this, e);
            }
        }

        #endregion
    }
}
