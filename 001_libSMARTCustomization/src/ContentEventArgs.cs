/*
 * Read-only result of a load or save, passed through ContentManager's Loaded and Saved events: the
 * content, which is null when a download failed or was cancelled, its file name, any error and the
 * cancel flag. Saved always passes a null error and false.
 */
using System;

namespace libSMARTCustomization
{
    public sealed class ContentEventArgs : EventArgs
    {
        private object m_content;
        private string m_sContentFileName;
        private Exception m_error;
        private bool m_bCancelled;

        public ContentEventArgs(object content, string contentFileName,
            Exception error, bool cancelled)
        {
            m_content = content;
            m_sContentFileName = contentFileName;

            m_error = error;
            m_bCancelled = cancelled;
        }

        public object Content
        {
            get { return m_content; }
        }

        public string ContentFileName
        {
            get { return m_sContentFileName; }
        }

        public Exception Error
        {
            get { return m_error; }
        }

        public bool Cancelled
        {
            get { return m_bCancelled; }
        }
    }
}
