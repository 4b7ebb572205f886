/*
 * Progress snapshot for a download or an upload: bytes done, bytes expected, and their ratio,
 * computed once when it is built.
 */
using System;

namespace libSMARTCustomization
{
    public sealed class ContentProgressEventArgs : EventArgs
    {
        /// <summary>
        /// These fields have no modifier and are therefore private. No member changes them after
        /// construction.
        /// </summary>
        object m_content;
        string m_sContentFileName;
        long m_lBytesReceived;
        long m_lTotalBytesToReceive;
        double m_dProgressPercentage;

        public ContentProgressEventArgs(object content, string contentFileName,
            long bytesReceived, long totalBytesToReceive)
        {
            m_content = content;
            m_sContentFileName = contentFileName;
            m_lBytesReceived = bytesReceived;
            m_lTotalBytesToReceive = totalBytesToReceive;
            // ProgressPercentage is a fraction, not a percentage: 262144 of 1048576 gives 0.25.
            // Double division does not throw, so a total of 0 gives NaN when 0 bytes are done and
            // positive infinity otherwise.
            m_dProgressPercentage = (double)m_lBytesReceived /
                (double)m_lTotalBytesToReceive;
        }

        public object Content
        {
            get { return m_content; }
        }

        public string ContentFileName
        {
            get { return m_sContentFileName; }
        }

        public long BytesReceived
        {
            get { return m_lBytesReceived; }
        }

        public long TotalBytesToReceive
        {
            get { return m_lTotalBytesToReceive; }
        }

        public double ProgressPercentage
        {
            get { return m_dProgressPercentage; }
        }
    }
}
