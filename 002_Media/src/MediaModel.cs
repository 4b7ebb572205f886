/*
 * Holds one media entry read from a FileXML element: a file name plus an optional audio mode and
 * audio content. Deserialize returns false only when FileName is missing, which makes
 * ContentLoader stop reading entries.
 */
using System.Xml.Linq;
using mivaVel.Overlay;
using System;

namespace Media
{
    public class MediaModel
    {
        private const string FILE_NAME = "FileName";
        private const string AUDIO_MODE = "audioMode";
        private const string AUDIO_CONTENT = "audioContent";

        public MediaModel()
        {
            m_AudioMode = AudioMode.None;
        }

        private string m_FileName;

        public string FileName
        {
            get
            {
                return m_FileName;
            }
        }

        private AudioMode m_AudioMode;

        public AudioMode AudioMode
        {
            get
            {
                return m_AudioMode;
            }
        }

        private string m_AudioContent;

        public string AudioContent
        {
            get
            {
                return m_AudioContent;
            }
        }

        public bool Deserialize(XElement root)
        {
            XElement fileName = root.Element(FILE_NAME);

            if (fileName == null)
            {
                return false;
            }

            // Lowercased so the extension checks in MediaManager match regardless of case;
            // "Clip.WMV" becomes "clip.wmv".
            m_FileName = fileName.Value.ToLower();

            XAttribute audioMode = root.Attribute(AUDIO_MODE);

            if (audioMode != null)
            {
                // Parsed ignoring case; an unknown name throws instead of returning false.
                m_AudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), audioMode.Value, true);

                // Audio content is read only when audioMode is present.
                XAttribute audioContent = root.Attribute(AUDIO_CONTENT);

                if (audioContent != null)
                {
                    m_AudioContent = audioContent.Value;
                }
            }

            return true;
        }
    }
}
