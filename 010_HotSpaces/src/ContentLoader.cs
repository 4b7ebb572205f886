/*
 * Reads the top-level TableApplication XML into instruction text, an instruction audio mode and
 * content, and the list of hot-space questions. The constructor does all the work in order:
 * application-level audio first, then an Instructions element that may override its mode and
 * content, then each HotSpacesQuestion under questions, turned into an ActivityModel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using mivaVel.Overlay;
using mivaVel.Table.Utilities;

namespace HotSpaces
{
    public class ContentLoader
    {
        private const string TABLE_APPLICATION = "TableApplication";
        private const string NAME = "name";
        private const string VERSION = "version";
        private const string VERSION_NUMBER = "2.5";
        private const string AUDIO = "audio";
        private const string INSTRUCTIONS = "Instructions";
        private const string AUDIOMODE = "audioMode";
        private const string AUDIOCONTENT = "audioContent";
        private const string QUESTIONS = "questions";
        private const string HOTSPACESQUESTION = "HotSpacesQuestion";

        private string m_InstructionsText;
        public string InstructionsText { get { return m_InstructionsText; } }

        private AudioMode m_InstructionsAudioMode = AudioMode.None;
        public AudioMode InstructionsAudioMode { get { return m_InstructionsAudioMode; } }

        private string m_InstructionsAudioContent;
        public string InstructionsAudioContent { get { return m_InstructionsAudioContent; } }

        private List<ActivityModel> m_ActivityModels = new List<ActivityModel>();
        public List<ActivityModel> ActivityModels { get { return m_ActivityModels; } }

        public ContentLoader( XDocument root )
        {
            XElement application = root.Element( TABLE_APPLICATION );

            // A non-empty audio attribute on the application selects file audio; an audioMode on
            // Instructions, read afterwards, replaces that mode.
            XAttribute appAudio = application.Attribute( AUDIO );
            if ( appAudio != null && appAudio.Value.Length > 0 )
            {
                m_InstructionsAudioMode = AudioMode.File;
                m_InstructionsAudioContent = appAudio.Value;
            }

            XElement instructionsElement = application.Element( INSTRUCTIONS );
            if ( instructionsElement != null )
            {
                if ( instructionsElement.Value.Length > 0 )
                    m_InstructionsText = instructionsElement.Value;

                XAttribute audioMode = instructionsElement.Attribute( AUDIOMODE );
                // Enum.Parse ignores case here but throws on a name that is not an AudioMode
                // member. If audioMode is given without audioContent, any content taken from the
                // application's audio attribute is kept.
                if ( audioMode != null )
                {
                    m_InstructionsAudioMode = (AudioMode) Enum.Parse( typeof( AudioMode ), audioMode.Value, true );
                    XAttribute audioContent = instructionsElement.Attribute( AUDIOCONTENT );
                    if ( audioContent != null )
                    {
                        m_InstructionsAudioContent = audioContent.Value;
                    }
                }
            }

            XElement questionsElement = application.Element( QUESTIONS );
            // Without a questions element the loader finishes with an empty question list.
            if ( questionsElement == null )
                return;

            ActivityModel model;
            foreach ( XElement element in questionsElement.Elements( HOTSPACESQUESTION ) )
            {
                model = new ActivityModel();
                // A question that fails to parse stops loading: it and all later questions are
                // dropped, while earlier ones stay in the list.
                if ( !model.Deserialize( element ) )
                    return;

                m_ActivityModels.Add( model );
            }
        }
    }
}
