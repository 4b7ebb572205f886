/*
 * Reads an activity configuration from an XDocument into read-only values: instructions text and
 * audio, a background, the ActivityType with its read-out flag, and a list of DenominationModel
 * entries. All parsing happens in the ContentLoader constructor. It sets defaults first, then
 * returns early at the first header check that fails, so a rejected document yields a loader
 * holding only those defaults. Each Denomination element is handed to
 * DenominationModel.Deserialize, which reads its value, its count and its optional audio settings,
 * and reports through its return value whether the entry was complete.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using mivaVel.Overlay;

namespace Addition
{
    /// <summary>
    /// Names accepted in the ActivityType element, matched case-insensitively by Enum.Parse.
    /// Pennies shares the underlying value of CAD, so parsing "Pennies" yields a value equal to
    /// CAD, and ToString on that value can come back as either name.
    /// </summary>
    public enum ActivityType
    {
        CAD,
        USD,
        EUR,
        GBP,
        BRL,
        RUB,
        AUD,
        MXN,
        CNY,
        Block,
        Fingers,
        Pennies = CAD,
    }

    public class ContentLoader
    {
        #region Constants
        /// <summary>
        /// Root element name and header attributes. The name, if present, must equal ADDITION, and
        /// the version must equal VERSION_NUMBER exactly as a string, so "2.50" is rejected.
        /// </summary>
        private const string TABLE_APPLICATION = "TableApplication";
        private const string NAME = "name";
        private const string ADDITION = "Addition";
        private const string VERSION = "version";
        private const string VERSION_NUMBER = "2.5";

        private const string INSTRUCTIONS = "Instructions";
        private const string AUDIO_MODE = "audioMode";
        private const string AUDIO_CONTENT = "audioContent";

        private const string AUDIO = "audio";
        private const string BACKGROUND = "background";

        private const string ACTIVITY_TYPE = "ActivityType";
        private const string READ_OUT_QUESTION = "readOutQuestion";
        private const string DENOMINATIONS = "Denominations";
        private const string DENOMINATION = "Denomination";
        #endregion

        #region Member Variables
        private string m_InstructionsText;
        private AudioMode m_InstructionsAudioMode;
        private string m_InstructionsAudioContent;
        private string m_Background;
        private ActivityType m_ActivityType;
        private bool m_ReadOutQuestion;
        /// <summary>
        /// Created in the constructor before any check, so callers get an empty list rather than
        /// null when the document is rejected.
        /// </summary>
        private List<DenominationModel> m_DenominationModels;
        #endregion

        #region Properties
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

        public ActivityType ActivityType
        {
            get
            {
                return m_ActivityType;
            }
        }

        public bool ReadOutQuestion
        {
            get
            {
                return m_ReadOutQuestion;
            }
        }

        public List<DenominationModel> DenominationModels
        {
            get
            {
                return m_DenominationModels;
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Defaults are set before any validation because each failed check returns straight away.
        /// For example, a version attribute reading "2.4" leaves Fingers, AudioMode.None, no
        /// read-out and an empty denomination list.
        /// </summary>
        public ContentLoader(XDocument root)
        {
            m_InstructionsAudioMode = AudioMode.None;
            m_ActivityType = ActivityType.Fingers;
            m_DenominationModels = new List<DenominationModel>();
            m_ReadOutQuestion = false;

            XElement tableApplication = root.Element(TABLE_APPLICATION);
            if (tableApplication == null)
            {
                return;
            }

            XAttribute activityNameAttribute = tableApplication.Attribute(NAME);
            // A missing name attribute is accepted; only a name that is present and differs from
            // ADDITION rejects the document.
            if (activityNameAttribute != null && activityNameAttribute.Value != ADDITION)
            {
                return;
            }

            XAttribute activityVersionAttribute = tableApplication.Attribute(VERSION);
            // Unlike name, the version attribute is required: a missing one rejects the document
            // too.
            if (activityVersionAttribute == null || activityVersionAttribute.Value != VERSION_NUMBER)
            {
                return;
            }

            XAttribute backgroundAttribute = tableApplication.Attribute(BACKGROUND);
            if (backgroundAttribute != null)
            {
                m_Background = backgroundAttribute.Value;
            }

            // Instructions *optional
            XElement instructionsElement = tableApplication.Element(INSTRUCTIONS);
            if (instructionsElement != null)
            {
                // An empty Instructions element leaves InstructionsText null rather than an empty
                // string.
                if (instructionsElement.Value.Length > 0)
                {
                    m_InstructionsText = instructionsElement.Value;
                }

                XAttribute instructionsAudioModeAttribute = instructionsElement.Attribute(AUDIO_MODE);
                if (instructionsAudioModeAttribute != null)
                {
                    // Enum.Parse throws for an unknown mode name, so a bad audioMode ends
                    // construction with an exception instead of falling back to a default.
                    m_InstructionsAudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), instructionsAudioModeAttribute.Value, true);

                    // audioContent is read only when audioMode is present; on its own it is
                    // ignored.
                    XAttribute instructionsAudioContentAttribute = instructionsElement.Attribute(AUDIO_CONTENT);
                    if (instructionsAudioContentAttribute != null)
                    {
                        m_InstructionsAudioContent = instructionsAudioContentAttribute.Value;
                    }
                }
            }

            // Activity Type *optional
            XElement activityTypeElement = tableApplication.Element(ACTIVITY_TYPE);
            if (activityTypeElement != null)
            {
                // Case-insensitive, so "fingers" parses to Fingers; an unknown name throws an
                // ArgumentException.
                m_ActivityType = (ActivityType)Enum.Parse(typeof(ActivityType), activityTypeElement.Value, true);
				
				XAttribute readOutQuestionAttribute = activityTypeElement.Attribute(READ_OUT_QUESTION);
				if (readOutQuestionAttribute != null)
				{
					// bool.Parse accepts "true" or "false" in any letter case and throws a
					// FormatException on anything else.
					m_ReadOutQuestion = bool.Parse(readOutQuestionAttribute.Value);
				}
			}

            // Denominations
            XElement denominationsElement = tableApplication.Element(DENOMINATIONS);
            if (denominationsElement != null)
            {
                foreach (XElement denominationElement in denominationsElement.Elements(DENOMINATION))
                {
                    DenominationModel denominationModel = new DenominationModel();
                    // A denomination that fails to deserialize ends both the loop and the
                    // constructor, and entries already added stay in the list. With three entries
                    // where the second lacks a count, DenominationModels ends up holding only the
                    // first.
                    if (!denominationModel.Deserialize(denominationElement))
                    {
                        return;
                    }
                    m_DenominationModels.Add(denominationModel);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// One kind of unit from a Denomination element: its integer value taken from the element text
    /// and how many are available from the count attribute. MathEquation sums Value times Count
    /// over these to get the total on offer.
    /// </summary>
    public class DenominationModel
    {
        #region Constants
        private const string COUNT ="count";

        private const string AUDIO_MODE = "audioMode";
        private const string AUDIO_CONTENT = "audioContent";
        #endregion

        #region Member Variables
        private int m_Value;
        private int m_Count;

        /// <summary>
        /// Keeps the enum's default value when no audioMode attribute is given.
        /// </summary>
        private AudioMode m_AudioMode;
        private string m_AudioContent;
        #endregion

        #region Properties
        public int Value
        {
            get
            {
                return m_Value;
            }
        }

        public int Count
        {
            get
            {
                return m_Count;
            }
        }

        public AudioMode AudioMode
        {
            get
            {
                return m_AudioMode;
            }
        }

        public string AudioContent
        {
            get
            {
                return m_AudioContent;
            }
        }
        #endregion

        #region Initialize
        public DenominationModel()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false when the count attribute is missing; malformed numbers or mode names make
        /// int.Parse or Enum.Parse throw instead. Fields set before a failure keep their values, so
        /// the value is already stored when the count check fails.
        /// </summary>
        public bool Deserialize(XElement root)
        {
            if (root.Value == null)
            {
                return false;
            }
            // The element text must be a plain integer such as "25"; empty text makes int.Parse
            // throw.
            m_Value = int.Parse(root.Value);

            XAttribute countAttribute = root.Attribute(COUNT);
            if (countAttribute == null)
            {
                return false;
            }
            m_Count = int.Parse(countAttribute.Value);

            XAttribute audioModeAttribute = root.Attribute(AUDIO_MODE);
            if (audioModeAttribute != null)
            {
                m_AudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), audioModeAttribute.Value, true);

                XAttribute audioContentAttribute = root.Attribute(AUDIO_CONTENT);
                if (audioContentAttribute != null)
                {
                    m_AudioContent = audioContentAttribute.Value;
                }
            }

            return true;
        }
        #endregion
    }
}
