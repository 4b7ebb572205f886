/*
 * Holds one loaded or saved item with its file name, the extension derived from that name, and the
 * raw bytes that an upload sends.
 */
using System;

namespace libSMARTCustomization
{
    sealed class ContentInfo
    {
        private object m_content;
        private string m_sFileName;
        private string m_sFileExtension;
        private byte[] m_abyBinaryData;

        public ContentInfo(object content, string fileName, byte[] binaryData)
        {
            m_content = content;
            m_sFileName = fileName;

            // The extension starts at the last dot and keeps it: "clip.mp3" gives ".mp3" and
            // "a.b.xml" gives ".xml", while a name with no dot gives "". The name must not be
            // null, since Contains is called on it.
            if (m_sFileName.Contains("."))
            {
                m_sFileExtension = m_sFileName.Substring(
                    m_sFileName.LastIndexOf('.'));
            }
            else
            {
                m_sFileExtension = "";
            }

            m_abyBinaryData = binaryData;
        }

        public object Content
        {
            get { return m_content; }
        }

        public string FileName
        {
            get { return m_sFileName; }
        }

        public string FileExtension
        {
            get { return m_sFileExtension; }
        }

        public byte[] BinaryData
        {
            get { return m_abyBinaryData; }
        }
    }
}
