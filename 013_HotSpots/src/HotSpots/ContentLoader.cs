/*
 * Reads the application's XML document into instruction text, instruction audio settings and an
 * ordered list of activities, all inside the constructor; the properties only expose what it
 * found. The document is read only when the TableApplication element carries version exactly
 * "2.5". Otherwise every property keeps its default: an empty activity list, null strings and the
 * default audio mode. HotSpotsManager builds one from the loaded config and then reads
 * ActivityModels and the instruction properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using mivaVel.Overlay;

namespace HotSpots
{
    /// <summary>
    /// This class is reponsible for pulling out the xml data out of the provided file.
    /// </summary>
    public class ContentLoader
    {
        #region Private

        #region Constants

        private const string TABLE_APPLICATION = "TableApplication";
        private const string NAME = "name";
        private const string VERSION = "version";
        private const string VERSION_NUMBER = "2.5";

        private const string AUDIO = "audio";
        private const string INSTRUCTIONS = "Instructions";
        private const string AUDIOMODE = "audioMode";
        private const string AUDIOCONTENT = "audioContent";

        private const string QUESTIONS = "questions";
        private const string MAPPING = "mapping";

        #endregion

        private string m_InstructionsText;
        private AudioMode m_InstructionsAudioMode;
        private string m_InstructionsAudioContent;
        private List<ActivityModel> m_ActivityModels;

        #endregion

        #region Public

        #region Properties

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

        public List<ActivityModel> ActivityModels
        {
            get { return m_ActivityModels; }
        }

        #endregion

        #region Constructor

        public ContentLoader(XDocument root)
        {
            m_ActivityModels = new List<ActivityModel>();

            XElement app = root.Element(TABLE_APPLICATION);
            XAttribute version = app.Attribute(VERSION);
            // A missing or different version returns before anything is read. For example, version
            // "2.4" yields no instructions and no activities.
            if (version == null || version.Value != VERSION_NUMBER)
            {
                return;
            }

            XElement instructions = app.Element(INSTRUCTIONS);
            if (instructions != null)
            {
                // Empty instruction text leaves m_InstructionsText null, which HotSpotsManager
                // treats as no text to play.
                if (instructions.Value.Length > 0)
                {
                    this.m_InstructionsText = instructions.Value;
                }

                XAttribute audioMode = instructions.Attribute(AUDIOMODE);
                if (audioMode != null)
                { 
                    // Parsing ignores case, so "none" matches None. A name that is not an
                    // AudioMode member makes Enum.Parse throw out of the constructor. audioContent
                    // is read only when audioMode is present.
                    m_InstructionsAudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), audioMode.Value, true);

                    XAttribute audioContent = instructions.Attribute(AUDIOCONTENT);
                    if (audioContent != null)
                    {
                        m_InstructionsAudioContent = audioContent.Value;
                    }
                }
            }

            XElement questions = app.Element(QUESTIONS);
            if (questions == null)
            {
                return;
            }

            foreach (XElement mapping in questions.Elements(MAPPING))
            {
                ActivityModel activityModel = new ActivityModel();
                // The first mapping that fails to deserialize ends loading: the activities before
                // it are kept, and it and every later mapping are dropped.
                if (!activityModel.Deserialize(mapping))
                {
                    return;
                }

                m_ActivityModels.Add(activityModel);
            }
        }

        #endregion

        #endregion
    }
}
