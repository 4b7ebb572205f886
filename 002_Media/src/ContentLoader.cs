/*
 * Reads a TableApplication configuration document into read-only settings and a list of media
 * entries, all inside the constructor. Defaults are set first, and each failed check returns
 * early, so a loader built from an unsuitable document still gives scale 1.0, no presentation
 * mode, no audio and an empty media list. The name attribute may be absent, but the version must
 * be present and read exactly "2.5". Each FileXML child is handed to MediaModel.Deserialize, and
 * callers read the results through the properties once construction ends.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using mivaVel.Overlay;

namespace Media
{
    public class ContentLoader
    {
        private const string TABLE_APPLICATION = "TableApplication";
        private const string NAME = "name";
        private const string MEDIA = "Media";
        private const string VERSION = "version";
        private const string VERSION_NUMBER = "2.5";

        private const string INSTRUCTIONS = "Instructions";
        private const string AUDIO_MODE = "audioMode";
        private const string AUDIO_CONTENT = "audioContent";
        private const string AUDIO = "audio";
        private const string INTRO_MP3 = "intro.mp3";
        private const string INTRO_WAV = "intro.wav";

        private const string BACKGROUND = "background";
        private const string MAX_SCALE = "MaxScale";
        private const string MIN_SCALE = "MinScale";
        private const string PRESENTATION = "Presentation";
        private const string ARRAY_OF_FILE_XML = "ArrayOfFileXML";
        private const string FILE_XML = "FileXML";
        private const string FILE_NAME = "FileName";

        /// <summary>
        /// Stays null when the Instructions element is missing or empty; MediaManager treats null
        /// as no text.
        /// </summary>
        private string m_InstructionsText;
        private AudioMode m_InstructionsAudioMode;
        private string m_InstructionsAudioContent;

        /// <summary>
        /// Null when the background attribute is absent.
        /// </summary>
        private string m_Background;
        private bool m_Presentation;
        private double m_MinScale;
        private double m_MaxScale;
        private List<MediaModel> m_MediaModels;


        public string InstructionsText
        {
            get
            {
                return m_InstructionsText;
            }
        }

        public AudioMode InstructionsAudioMode
        {
            get
            {
                return m_InstructionsAudioMode;
            }
        }

        public string InstructionsAudioContent
        {
            get
            {
                return m_InstructionsAudioContent;
            }
        }

        public string Background
        {
            get
            {
                return m_Background;
            }
        }

        public bool Presentation
        {
            get
            {
                return m_Presentation;
            }
        }

        public double MinScale
        {
            get
            {
                return m_MinScale;
            }
        }

        public double MaxScale
        {
            get
            {
                return m_MaxScale;
            }
        }

        public List<MediaModel> MediaModels
        {
            get
            {
                return m_MediaModels;
            }
        }

        public ContentLoader(XDocument root)
        {
            // These defaults must come before any early return, because each return below leaves
            // the object with whatever has been assigned so far.
            m_InstructionsAudioMode = AudioMode.None;
            m_MaxScale = 1.0;
            m_MinScale = 1.0;
            m_Presentation = false;
            m_MediaModels = new List<MediaModel>();

            XElement tableApplication = root.Element(TABLE_APPLICATION);

            if (tableApplication == null)
            {
                return;
            }

            XAttribute name = tableApplication.Attribute(NAME);

            // A missing name attribute passes; only a name that is present and other than "Media"
            // rejects the document.
            if (name != null && name.Value != MEDIA)
            {
                return;
            }

            XAttribute version = tableApplication.Attribute(VERSION);

            // Exact string match: "2.5" passes, while "2.50" or "2.4" stop parsing with all
            // defaults in place.
            if (version == null || version.Value != VERSION_NUMBER)
            {
                return;
            }

            XAttribute background = tableApplication.Attribute(BACKGROUND);

            if (background != null)
            {
                m_Background = background.Value;
            }

            XElement instructions = tableApplication.Element(INSTRUCTIONS);

            if (instructions != null)
            {
                // An empty element keeps the text null rather than an empty string.
                if (instructions.Value.Length > 0)
                {
                    m_InstructionsText = instructions.Value;
                }

                XAttribute audioMode = instructions.Attribute(AUDIO_MODE);

                if (audioMode != null)
                {
                    // Parsed ignoring case, so "none" and "None" give the same value; a name that
                    // is not an AudioMode member throws.
                    m_InstructionsAudioMode = (AudioMode)System.Enum.Parse(typeof(AudioMode), audioMode.Value, true);

                    // Audio content is read only when an audio mode is given; on its own it is
                    // ignored.
                    XAttribute audioContent = instructions.Attribute(AUDIO_CONTENT);

                    if (audioContent != null)
                    {
                        m_InstructionsAudioContent = audioContent.Value;
                    }
                }
            }

            XElement maxScale = tableApplication.Element(MAX_SCALE);

            if (maxScale != null)
            {
                // Parsed with the invariant culture, so the decimal separator is always a dot.
                // Bad text throws.
                m_MaxScale = double.Parse(maxScale.Value, CultureInfo.InvariantCulture);
            }

            XElement minScale = tableApplication.Element(MIN_SCALE);

            if (minScale != null)
            {
                m_MinScale = double.Parse(minScale.Value, CultureInfo.InvariantCulture);
            }

            XElement presentation = tableApplication.Element(PRESENTATION);

            if (presentation != null)
            {
                // bool.Parse accepts "true" or "false" in any case and throws on anything else,
                // such as "1".
                m_Presentation = bool.Parse(presentation.Value);
            }

            XElement media = tableApplication.Element(ARRAY_OF_FILE_XML);

            // Without the ArrayOfFileXML element the media list stays empty.
            if (media == null)
            {
                return;
            }

            // Only direct FileXML children are taken, in document order.
            List<XElement> models = new List<XElement>(media.Elements(FILE_XML));

            foreach (XElement model in models)
            {
                MediaModel mediaModel = new MediaModel();

                // The first entry that fails to deserialize ends the loop: earlier entries stay
                // and later ones are dropped, so with three entries where the second lacks
                // FileName only the first is kept.
                if (!mediaModel.Deserialize(model))
                {
                    return;
                }

                m_MediaModels.Add(mediaModel);
            }
        }
    }
}
