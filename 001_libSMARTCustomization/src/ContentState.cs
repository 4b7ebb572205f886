/*
 * Carries one upload request through the asynchronous callbacks: the request, the item being sent,
 * its total size, and how many bytes earlier chunks have written.
 */
using System.Net;

namespace libSMARTCustomization
{
    sealed class ContentState
    {        
        HttpWebRequest m_request;
        ContentInfo m_info;
        long m_iTotalBytes;
        long m_iBytesWritten;        

        public ContentState(HttpWebRequest request, ContentInfo info)
        {
            m_request = request;
            m_info = info;
            // TotalBytes is fixed from the data length here. BytesWritten starts at 0 and is the
            // only settable value; the write callback advances it, and it is copied into the state
            // of each follow-up request.
            m_iTotalBytes = m_info.BinaryData.Length;
        }

        public HttpWebRequest Request
        {
            get { return m_request; }
        }

        public ContentInfo Info
        {
            get { return m_info; }
        }

        public long TotalBytes
        {
            get { return m_iTotalBytes; }
        }

        public long BytesWritten
        {
            get { return m_iBytesWritten; }
            set { m_iBytesWritten = value; }
        }
    }
}
