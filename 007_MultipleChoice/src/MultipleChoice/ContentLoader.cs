/*
 * Turns a loaded configuration XDocument into instruction text and audio, a background path and an
 * ordered activity list, which the game manager reads through read-only properties once the
 * constructor returns. All the work happens in the constructor. A failed check simply stops
 * reading, so each property keeps whatever was filled in so far, and null, AudioMode.None or an
 * empty list otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using mivaVel.Overlay;


namespace MultipleChoice
{
    public class ContentLoader
    {

        private const string TABLE_APPLICATION = "TableApplication";
        private const string NAME = "name";
        private const string VERSION = "version";
        private const string VERSION_NUMBER = "2.5";
        private const string INSTRUCTIONS = "Instructions";
        private const string AUDIOMODE = "audioMode";
        private const string AUDIOCONTENT = "audioContent";
        private const string BACKGROUND = "background";
        private const string ACTIVITIES = "activities";
        private const string ACTIVITY = "activity";
        private const string QUESTIONS = "questions";
        private const string QUESTION = "question";
        private const string QUESTION_ANSWER_ANCHOR = "AnswerDock";
        private const string BOTTOM = "bottom";
        private const string TOP = "top";
        private const string LEFT = "left";
        private const string RIGHT = "right";
        private const string CORRECT_ANSWER_REQUIRED = "CorrectAnswerRequired";
        private const string TRUE = "true";
        private const string FALSE = "false";
        private const string WIN_RULES = "Rules";
        private const string MAJORITY_RULES = "majorityrules";
        private const string ALL_MUST_AGREE = "allmustagree";
        private const string FIRST_WINS = "firstwins";
        private const string ANSWER_TEXT = "answer";
        private const string ANSWER_IMAGE = "answerImage";

        private string m_InstructionsText = null;
        private AudioMode m_InstructionsAudioMode = AudioMode.None;
        private string m_InstructionsAudioContent = null;
        private string m_Background = null;
        private List<ActivityModel> m_ActivityModels = null;

        public string InstructionsText
        {
            get { return m_InstructionsText; }
        }

        public AudioMode InstructionsAudioMode
        {
            get { return m_InstructionsAudioMode; }
        }

        public string InstructionsAudioContent
        {
            get { return m_InstructionsAudioContent; }
        }

        public string Background
        {
            get { return m_Background; }
        }

        public List<ActivityModel> ActivityModels
        {
            get { return m_ActivityModels; }
        }

        public ContentLoader(XDocument root)
        {
            // Created before any check so ActivityModels is an empty list, not null, even when the
            // version test below returns early.
            m_ActivityModels = new List<ActivityModel>();

            XElement table = root.Element(TABLE_APPLICATION);

            // Validate version
            XAttribute version = table.Attribute(VERSION);
            // Only an exact string match passes: a version of "2.50", or no version attribute,
            // returns with no instructions, background or activities loaded.
            if (version == null || version.Value != VERSION_NUMBER)
            {
                return;
            }

            // Load instructions from XML
            XElement instructions = table.Element(INSTRUCTIONS);
            if (instructions != null)
            {
				// An empty Instructions element leaves the text null, which the manager treats as
				// having no text instruction to play.
				if (instructions.Value.Length > 0)
				{
					m_InstructionsText = instructions.Value;
				}

                XAttribute instructionsAudioMode = instructions.Attribute(AUDIOMODE);
                if (instructionsAudioMode != null)
                {
                    // Parsed ignoring case; a value that names no AudioMode member makes
                    // Enum.Parse throw out of the constructor.
                    m_InstructionsAudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), instructionsAudioMode.Value, true);

                    // Audio content is read only when a mode is given; without audioMode it stays
                    // null even if the attribute is present.
                    XAttribute instructionsAudioContent = instructions.Attribute(AUDIOCONTENT);
                    if (instructionsAudioContent != null)
                    {
                        m_InstructionsAudioContent = instructionsAudioContent.Value;
                    }
                }
            }

            // Load background from XML
            XAttribute background = table.Attribute(BACKGROUND);
            if (background != null)
            {
                m_Background = background.Value;
            }

            // Load activities from XML
            XElement activities = table.Element(ACTIVITIES);
            if (activities != null)
            {
                // Only direct activity children are read, in document order, and that order is the
                // order the manager steps through them.
                foreach (XElement activity in activities.Elements(ACTIVITY))
                {
                    ActivityModel model = new ActivityModel();
                    // The first activity that fails to deserialize ends loading: with three
                    // activities where the second fails, ActivityModels keeps only the first.
                    if (!model.Deserialize(activity))
                    {
						return;
                    }

                    m_ActivityModels.Add(model);
                }
            }
        }
    }
}
