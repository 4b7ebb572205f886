using System;
using System.Collections.Generic;
using System.Linq;
using mivaVel.Overlay;
using mivaVel.Content;
using System.Xml.Linq;
using System.IO;

namespace AdditionPlus
{
    public class AdditionPlusActivity
    {
        // config.xml instruction audio atttributes.
        const string kAudioMode = "audioMode";
        const string kAudioContent = "audioContent";
        const string kNone = "none";
        const string kSpeak = "speak";
        const string kSpell = "spell";
        const string kFile = "file";

        public event ContentEventHandler Loaded;

        private List<AdditionPlusQuestion> m_questions = new List<AdditionPlusQuestion>();

        /// <summary>
        /// -1 means no question has been shown yet. The first NextQuestion call moves to index 0.
        /// </summary>
        int m_iCurrentQuestionIndex = -1;
        string m_sApplicationName;
        string m_sVersion;
        string m_sInstruction;
        int m_iQuestionsToLoad;
        int m_iQuestionsLoaded;
        AudioMode m_instructionAudioMode;
        string m_instructionAudioContent;


        #region Properties

        /// <summary>
        /// The name of the application being run.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return m_sApplicationName;
            }
        }

        /// <summary>
        /// The version number of the current app being run.
        /// </summary>
        public string Version
        {
            get
            {
                return m_sVersion;
            }
        }

        /// <summary>
        /// Instructions to be displayed the user.
        /// </summary>
        public string Instruction
        {
            get
            {
                return m_sInstruction;
            }
        }

        /// <summary>
        /// Current question being displayed in the game.
        /// </summary>
        public AdditionPlusQuestion Question
        {
            get
            {
                // The index starts at -1 and can reach Count, so both ends return null rather than
                // throwing.
                if (m_iCurrentQuestionIndex >= 0 && m_iCurrentQuestionIndex < m_questions.Count)
                    return m_questions[m_iCurrentQuestionIndex];
                else
                    return null;
            }
        }

        /// <summary>
        /// <para>Defines the type of audio that should be played back when the instructions are first displayed.</para>
        /// 
        /// <para>The valid values include:</para>
        /// <list type="table">
        /// <listheader>
        /// <term>Value</term>
        /// <description>Description</description>
        /// </listheader>
        /// <item>
        /// <term>NONE</term>
        /// <description>No audio to be played.</description>
        /// </item>
        /// <item>
        /// <term>SPEAK</term>
        /// <description>The instruction text should be spoken.</description>
        /// </item>
        /// <item>
        /// <term>SPELL</term>
        /// <description>The instruction text should be spelled.</description>
        /// </item>
        /// <item>
        /// <term>FILE</term>
        /// <description>A file path to the audio file will be stored in the InstructionAudio property.</description>
        /// </item>
        /// </list>
        /// </summary>
        public AudioMode InstructionAudioMode
        {
            get { return m_instructionAudioMode; }
        }

        /// <summary>
        /// Audio to be played associated with the instructions.
        /// </summary>
        public string InstructionAudioContent
        {
            get { return m_instructionAudioContent; }
        }

        /// <summary>
        /// Gets the total number of questions in the config.xml file.
        /// </summary>
        public int QuestionsCount
        {
            get
            {
                return m_questions.Count;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the next question in the config.xml file.
        /// </summary>
        /// <returns></returns>
        public AdditionPlusQuestion NextQuestion()
        {
            // The index can go one past the last question. Question then returns null, which marks
            // the end of the list. Further calls stay there, since the index never goes beyond
            // Count.
            if (m_iCurrentQuestionIndex < m_questions.Count)
            {
                m_iCurrentQuestionIndex++;
            }

            return Question;
        }

        /// <summary>
        /// Returns the previous question in the config.xml file.
        /// </summary>
        /// <returns></returns>
        public AdditionPlusQuestion PreviousQuestion()
        {
            // The index never goes below 0, so calling this on the first question returns that
            // question again. Before the first NextQuestion call it returns null.
            if (m_iCurrentQuestionIndex > 0)
            {
                m_iCurrentQuestionIndex--;
            }

            return Question;
        }

        /// <summary>
        /// Load the config.xml file that contains the information
        /// and data for the current activity.
        /// </summary>
        /// <returns></returns>
        public bool LoadConfig()
        {
            ContentManager contentMgr = new ContentManager();

            contentMgr.Loaded += new ContentEventHandler(Config_Loaded);
            contentMgr.LoadXml("config.xml");

            // This always returns true. The load runs asynchronously, and success or failure is
            // reported later through Loaded.
            return true;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Callback that gets fired when the config file has completed loading.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Config_Loaded(object sender, ContentEventArgs e)
        {
            // Every early exit reports failure through Loaded with an exception, so listeners
            // always hear back once config.xml has finished loading.
            if (e.Cancelled || e.Error != null)
            {
                if (Loaded != null)
                    Loaded(this, new ContentEventArgs(new Exception()));
                return;
            }

            XDocument xmlConfig = e.Content as XDocument;
            if (xmlConfig == null)
            {
                if (Loaded != null)
                    Loaded(this, new ContentEventArgs(new Exception()));
                return;
            }

            XElement xmlTableApplication = xmlConfig.Element("TableApplication");
            if (xmlTableApplication == null)
            {
                if (Loaded != null)
                    Loaded(this, new ContentEventArgs(new Exception()));
                return;
            }

            // A missing name or version attribute leaves the property null.
            if (xmlTableApplication.Attribute("name") != null)
                m_sApplicationName = xmlTableApplication.Attribute("name").Value;

            if (xmlTableApplication.Attribute("version") != null)
                m_sVersion = xmlTableApplication.Attribute("version").Value;

            ContentManager cm = new ContentManager();
            string content_path = cm.GetContentFolderForApp();

            // The instruction audio is set by a chain where each later source overrides the one
            // before: an intro.mp3 file, then intro.wav, then the TableApplication "audio"
            // attribute, then the Instructions "audioMode" and "audioContent" attributes. If none
            // of these is present, the mode keeps its default value.
            if( File.Exists(content_path + "intro.mp3"))
            {
                m_instructionAudioContent = "intro.mp3";
                m_instructionAudioMode = AudioMode.File;
            }
            else if( File.Exists(content_path + "intro.wav"))
            {
                m_instructionAudioContent = "intro.wav";
                m_instructionAudioMode = AudioMode.File;
            }

            if (xmlTableApplication.Attribute("audio") != null)
            {
                m_instructionAudioContent = xmlTableApplication.Attribute("audio").Value;
                m_instructionAudioMode = AudioMode.File;
            }

            XElement xmlInstructions = xmlTableApplication.Element("Instructions");
            if (xmlInstructions != null)
            {
                m_sInstruction = xmlInstructions.Value;
                if (xmlInstructions.Attribute(kAudioMode) != null)
                {
                    // The mode name is matched ignoring case, so "speak" and "SPEAK" both parse. A
                    // name that is not in AudioMode is reported through Loaded as the error.
                    try
                    {
                        m_instructionAudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), xmlInstructions.Attribute(kAudioMode).Value, true);
                    }
                    catch (ArgumentException ex)
                    {
                        if (Loaded != null)
                            Loaded(this, new ContentEventArgs(ex));
                        return;
                    }
                    // In Speak mode the instruction text itself is the audio content, unless an
                    // "audioContent" attribute is given, which replaces it.
                    if (AudioMode.Speak == m_instructionAudioMode)
                        m_instructionAudioContent = m_sInstruction;

                    if (xmlInstructions.Attribute(kAudioContent) != null)
                        m_instructionAudioContent = xmlInstructions.Attribute(kAudioContent).Value;
                }
            }

            IEnumerable<XElement> additionquestions = xmlConfig.Descendants("AddPlusQuestion");
            List<XElement> additionQuestionList = new List<XElement>(additionquestions);

            // Make sure questions are loaded before we fire the event's handler.
            m_iQuestionsToLoad = additionQuestionList.Count;
            m_iQuestionsLoaded = 0;

            // If there are more than 1 question we need to wait until they are loaded.
            // Otherwise if there is only 1 question, it may trigger the Loaded event and handler
            // before all or any questions have been loaded.
            foreach (XElement additionquestion in additionQuestionList)
            {
                AdditionPlusQuestion newQuestion = new AdditionPlusQuestion();
                // Questions are added in document order before their load is started. This keeps
                // indexes stable for NextQuestion and PreviousQuestion, whatever order the loads
                // finish in.
                m_questions.Add(newQuestion);

                newQuestion.Loaded += new ContentEventHandler(AdditionPlusQuestion_Loaded);
                newQuestion.LoadConfig(additionquestion);
            }
        }

        /// <summary>
        /// Event handler for when an AdditionPlusQuestion (question model) is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdditionPlusQuestion_Loaded(object sender, ContentEventArgs e)
        {
            // Only events from question models are counted. Any other sender is ignored, so it
            // cannot push the count toward the total.
            AdditionPlusQuestion aq = sender as AdditionPlusQuestion;
            if (aq == null)
                return;

            // Each question raises Loaded once per load it reports. Any completion, failed or not,
            // counts toward the total, because the args are not checked.
            m_iQuestionsLoaded++;

            // Loaded fires only when the count of finished questions equals the count found in
            // config.xml. The question list is built before any load is counted, so handlers see
            // every question present.
            if (m_iQuestionsToLoad == m_iQuestionsLoaded)
            {
                if (Loaded != null)
                    Loaded(this, new ContentEventArgs());
            }
        }

        #endregion


    }
}
