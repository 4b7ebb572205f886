/*
 * Holds one question's image path, text, audio settings and answer-dock anchor, read from the
 * attributes of a single XML element by Deserialize. The question control and the manager read
 * these values only through getters, so within this class Deserialize is the one place they are
 * set.
 */
using System;
using mivaVel.Overlay;
using System.Xml.Linq;
using System.Windows;


namespace MultipleChoice
{
    public enum QuestionAnchor
    {
        Top,
        Left,
        Right,
        Bottom,
    }

    public class QuestionModel
	{
        private const string QUESTION = "question";
        private const string IMAGE = "image";
        private const string TEXT = "text";
        private const string AUDIOMODE = "audioMode";
        private const string AUDIOCONTENT = "audioContent";
        private const string ANCHOR = "anchor";
        private const string TOP = "top";
        private const string LEFT = "left";
        private const string RIGHT = "right";
        private const string BOTTOM = "bottom";

		private string m_Image = null;
        private string m_Text = null;
        private AudioMode m_AudioMode = AudioMode.None;
        private string m_AudioContent = null;
        /// <summary>
        /// Top is kept when the anchor attribute is missing or unrecognised.
        /// </summary>
        private QuestionAnchor m_Anchor = QuestionAnchor.Top;

		public string Image
        {
            get { return m_Image; }
        }

        public string Text
        {
            get { return m_Text; }
        }

        public AudioMode AudioMode
        {
            get { return m_AudioMode; }
        }

        public string AudioContent
        {
            get { return m_AudioContent; }
        }

        public QuestionAnchor Anchor
        {
            get { return m_Anchor; }
        }

		public QuestionModel()
		{
		}

        public bool Deserialize(XElement root)
        {
            XAttribute image = root.Attribute(IMAGE);
            if (image != null)
            {
                m_Image = image.Value;
            }

            XAttribute text = root.Attribute(TEXT);
            if (text != null)
            {
                m_Text = text.Value;
            }

            XAttribute audioMode = root.Attribute(AUDIOMODE);
            if (audioMode != null)
            {
                // Mode names match ignoring case, so "none" and "NONE" both work; an unknown name
                // makes Enum.Parse throw instead of Deserialize returning false.
                m_AudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), audioMode.Value, true);

                // Content is read only alongside a mode, so an audioContent attribute on its own
                // is ignored.
                XAttribute audioContent = root.Attribute(AUDIOCONTENT);
                if (audioContent != null)
                {
                    m_AudioContent = audioContent.Value;
                }
            }

            // Parse the answer dock location
            XAttribute anchor = root.Attribute(ANCHOR);
            if (anchor != null)
            {

                // Unlike the mode, anchors compare case-sensitively against lower-case names:
                // "Left" matches nothing and the anchor stays Top.
                if (anchor.Value == TOP)
                {
                    m_Anchor = QuestionAnchor.Top;
                }
                else if (anchor.Value == LEFT)
                {
                    m_Anchor = QuestionAnchor.Left;
                }
                else if (anchor.Value == RIGHT)
                {
                    m_Anchor = QuestionAnchor.Right;
                }
                else if (anchor.Value == BOTTOM)
                {
                    m_Anchor = QuestionAnchor.Bottom;
                }
            }

            // Fail if either content items are missing
            if (m_Image == null && m_Text == null)
            {
                return false;
            }

            return true;
        }
    }
}
