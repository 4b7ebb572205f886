/*
 * Carries one snapshot of a content transfer's progress to event handlers: the content, its file
 * name and byte counts, with the completion ratio worked out once in the constructor and exposed
 * through read-only properties.
 */
using System;

namespace mivaVel.Content
{
    public sealed class ContentProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Every field is assigned only in the constructor, so an instance never changes after it
        /// is created.
        /// </summary>
        private object m_content;
        private string m_sContentFileName;
        private long m_lBytesReceived;
        private long m_lTotalBytesToReceive;
        private double m_dProgressPercentage;

        public ContentProgressEventArgs(object content, string contentFileName, long bytesReceived, long totalBytesToReceive)
        {
            m_content = content;
            m_sContentFileName = contentFileName;
            m_lBytesReceived = bytesReceived;
            m_lTotalBytesToReceive = totalBytesToReceive;
            // The value is a fraction, not a percent: 512 of 2048 bytes gives 0.25. Because the
            // division is done in double, a zero total gives NaN or infinity instead of throwing.
            m_dProgressPercentage =
                (double)m_lBytesReceived /
                            (double)m_lTotalBytesToReceive;
        }

        public object Content
        {
            get
            {
                return m_content;
            }
        }

        public string ContentFileName
        {
            get
            {
                return m_sContentFileName;
            }
        }

        public long BytesReceived
        {
            get
            {
                return m_lBytesReceived;
            }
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
