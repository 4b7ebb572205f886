using System;
using System.Linq;

namespace mivaVel.Content
{
    /// <summary>
    /// This class is raised from the content library when a request to
    /// load or save content via XAP files, Isolated Storage, or the DAP framework
    /// has reported progress.
    /// </summary>
    public sealed class ContentEventArgs : EventArgs
    {
        private object m_content;
        private string m_sContentFileName;
        private Exception m_error;
        private bool m_bCancelled;

        #region Constructors

        /// <summary>
        /// With no arguments, every property is null or false, which consumers cannot tell apart
        /// from a successful empty result.
        /// </summary>
        public ContentEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Carries only the failure; Content and ContentFileName stay null and Cancelled is false.
        /// </summary>
        public ContentEventArgs(Exception error)
            : base()
        {
            m_error = error;
        }

        /// <summary>
        /// Error and Cancelled may both be set; nothing here enforces that a successful result has
        /// non-null content.
        /// </summary>
        public ContentEventArgs(object content, string contentFileName, Exception error, bool cancelled)
            : base()
        {
            m_content = content;
            m_sContentFileName = contentFileName;
            m_error = error;
            m_bCancelled = cancelled;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The content of the file which was either loaded from the file system or from a XAP file.
        /// </summary>
        public object Content { get { return m_content; } }

        /// <summary>
        /// The path name (URI) of the file which was the source or destination of the content.
        /// </summary>
        public string ContentFileName { get { return m_sContentFileName; } }
        
        /// <summary>
        /// The error (if any) that occurred as a result of the load or save operation.
        /// </summary>
        public Exception Error { get { return m_error; } }

        /// <summary>
        /// The flag indicating whether the operation was cancelled.
        /// </summary>
        public bool Cancelled { get { return m_bCancelled; } }

        #endregion
    }
}
