/*
 * Parses one answer element into an optional image path, text, audio mode and audio content, and a
 * correct flag. The result of Deserialize reports whether the answer has at least an image or text
 * to display. Unset strings stay null, and Correct defaults to false.
 */
using System;
using System.Xml.Linq;

namespace MultipleChoice {
    public class AnswerModel
    {
        #region constants
        private const string ANSWER = "answer";
        private const string IMAGE = "image";
        private const string TEXT = "text";
        private const string AUDIOMODE = "audioMode";
        private const string AUDIOCONTENT = "audioContent";
        private const string CORRECT = "correct";
        private const string TRUE = "true";
        private const string FALSE = "false";
        #endregion

        #region member_variables
        private string m_Image;
        private string m_Text;
        private mivaVel.Overlay.AudioMode m_AudioMode;
        private string m_AudioContent;
        private bool m_Correct; 
        #endregion

        #region properties
        public string Image {
            get { return m_Image; }
        }

        public string Text {
            get { return m_Text; }
        }

        public mivaVel.Overlay.AudioMode AudioMode {
            get { return m_AudioMode; }
        }

        public string AudioContent {
            get { return m_AudioContent; }
        }

        public bool Correct {
            get { return m_Correct; }
        } 
        #endregion

        public AnswerModel()
        {

        }

        public bool Deserialize(XElement root)
        {

            XAttribute imageAttribute = root.Attribute(IMAGE);
            if (imageAttribute != null)
                m_Image = imageAttribute.Value;

            XAttribute textAttribute = root.Attribute(TEXT);
            if (textAttribute != null)
                m_Text = textAttribute.Value;

            XAttribute audioModeAttribute = root.Attribute(AUDIOMODE);
            if (audioModeAttribute != null)
            {
                // Enum.Parse ignores case here, but it throws on a name the enum lacks, so a bad
                // audioMode ends in an exception rather than a false result.
                m_AudioMode = (mivaVel.Overlay.AudioMode)
                    Enum.Parse(typeof(mivaVel.Overlay.AudioMode), audioModeAttribute.Value, true);

                // audioContent is read only inside this branch, so it is ignored when audioMode is
                // missing.
                XAttribute audioContentAttribute = root.Attribute(AUDIOCONTENT);
                if (audioContentAttribute != null)
                    m_AudioContent = audioContentAttribute.Value;
            }

            XAttribute correctAttribute = root.Attribute(CORRECT);
            if (correctAttribute != null)
            {
                // This is an exact, case-sensitive match: "True" leaves the answer marked not
                // correct.
                if (correctAttribute.Value == TRUE)
                    m_Correct = true;
                else
                    m_Correct = false;
            }

            // An empty attribute still counts as present, so text="" passes this check; the check
            // fails only when both image and text are missing.
            if (m_Image == null && m_Text == null)
                return false;

            return true;
        }

    }
}
