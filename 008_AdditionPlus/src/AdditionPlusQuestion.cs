/*
 * Holds one addition question read from an XML element. The element supplies the prompt text and
 * its audio, the target total, the denomination type, and the distinct denomination values.
 * LoadConfig parses all of this and deals the values out to the bottom, top, left and right
 * positions, according to the distribution and TableManager.TotalLearners. It then raises Loaded,
 * either at once or after the background image arrives. UpdateAnswer recomputes the total from the
 * board, raises AnswerUpdated, and starts a two-second timer when the total matches. If that timer
 * ticks, the question is marked complete and QuestionCompleted fires. Reset undoes completion and
 * drops all subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Threading;
using System.Xml.Linq;

using mivaVel.Content;
using mivaVel.Denominations;
using mivaVel.Denominations.Controls;
using mivaVel.Resources;
using mivaVel.Table;

using AdditionPlus.Resources;

namespace AdditionPlus
{
    /// <summary>
    /// Class that represents a denominations addition question.
    /// </summary>
    public class AdditionPlusQuestion
    {
        #region Private Member Events

        /// <summary>
        /// Occurs when the question has finished loading.
        /// </summary>
        public event ContentEventHandler Loaded;

        /// <summary>
        /// Occurs when the entire question is correctly completed by the 
        /// user.
        /// </summary>
        public event EventHandler QuestionCompleted;

        /// <summary>
        /// Occurs when the user has updated his answer - that is dragged or
        /// removed denominations onto the board.
        /// </summary>
        public event EventHandler AnswerUpdated;

        #endregion Private Member Events

        #region Private Member Timers
        /// <summary>
        /// Three places stop this timer: every UpdateAnswer call, Reset and its own tick. Only a
        /// matching total starts it, so completion needs the correct total to stay unchanged for
        /// the whole interval.
        /// </summary>
        private DispatcherTimer m_AnswerTimer = new DispatcherTimer();
        #endregion Private Member Timers

        #region Private Member Variables

        /// <summary>
        /// Read from questionName; nothing else in this class reads it.
        /// </summary>
        private string m_sQuestionName;
        private string m_sQuestionText;
        /// <summary>
        /// Target total parsed from answerFloat. It is 0 when that element is missing or its text
        /// does not convert to an int. For example, "12" gives 12, while "3.5" throws inside
        /// Convert.ToInt32, so the value stays 0.
        /// </summary>
        private int m_iCorrectAnswer;
        /// <summary>
        /// Sum of the in-use pieces on the board. UpdateAnswer rebuilds it from scratch on each
        /// call, and Reset sets it back to 0.
        /// </summary>
        private int m_iAnswer;
        /// <summary>
        /// Set only when countItemType matches one of the listed names exactly. Otherwise it keeps
        /// its current value.
        /// </summary>
        private DenominationType m_questionType;
        private DenominationDistribution m_distribution;

        /// <summary>
        /// Distinct denomination values in the order they first appear under usesDenominations.
        /// GetDenominationIndex returns positions in this list.
        /// </summary>
        private List<int> m_fullDenominationSet = new List<int>();

        /// <summary>
        /// Parallel to m_fullDenominationSet: entry i describes the audio for value i. LoadConfig
        /// adds to both audio lists once per value added to the set, so the three lists stay the
        /// same length.
        /// </summary>
        private List<mivaVel.Overlay.AudioMode> m_fullDenominationAudioMode = new List<mivaVel.Overlay.AudioMode>();
        private List<string> m_fullDenominationAudioContent = new List<string>();

        /// <summary>
        /// Per-position lists. Under the All distribution they are assigned the same List instance
        /// as m_fullDenominationSet, so changing one changes all. Under Subset they keep their own
        /// instances and LoadConfig appends to them.
        /// </summary>
        private List<int> m_leftDenominationSet = new List<int>();
        private List<int> m_bottomDenominationSet = new List<int>();
        private List<int> m_rightDenominationSet = new List<int>();
        private List<int> m_topDenominationSet = new List<int>();

        private BitmapImage m_backgroundImage;

        /// <summary>
        /// Set only by the timer tick. While it is true, UpdateAnswer returns without touching the
        /// total; only Reset clears it.
        /// </summary>
        private bool m_bIsQuestionCompleted = false;

        /// <summary>
        /// Audio mode for the question text. It is taken from the audioMode attribute of
        /// questionString, if that attribute is present.
        /// </summary>
        private mivaVel.Overlay.AudioMode m_audioMode;
        // Audio handling
        private string m_audioContent = "";
        #endregion Private Member Variables

        #region Public Properties

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public AdditionPlusQuestion()
        {
            // Set the timer interval to exactly 2 seconds.
            m_AnswerTimer.Interval = new TimeSpan(ANSWER_TIMER_INTERVAL_TICKS);
            // Add the timer event handler.
            m_AnswerTimer.Tick += new EventHandler(AnswerTimer_Tick);
        }

        /// <summary>
        /// Stops the two-second hold and clears the completed flag, the running total and every
        /// QuestionCompleted and AnswerUpdated subscriber. Callers must subscribe again after a
        /// reset if they still want those events.
        /// </summary>
        public void Reset()
        {
            // The timer is stopped first so that a pending tick cannot mark the question complete
            // after the reset. The correct answer and the denomination lists are left as loaded.
            m_AnswerTimer.Stop();
            m_bIsQuestionCompleted = false;
            QuestionCompleted = null;
            AnswerUpdated = null;
            m_iAnswer = 0;
        }

        /// <summary>
        /// Gets the background image for the question.
        /// </summary>
        public BitmapImage BackgroundImage
        {
            get { return m_backgroundImage; }
        }

        /// <summary>
        /// Gets the question to be displayed.
        /// </summary>
        public string QuestionText
        {
            get { return m_sQuestionText; }
        }

        /// <summary>
        /// Gets the type of denominations used for the question.
        /// </summary>
        public DenominationType QuestionType
        {
            get { return m_questionType; }
        }

        /// <summary>
        /// Gets the centered left denominations.
        /// </summary>
        public List<int> LeftDenominationSet
        {
            // Returns the live list rather than a copy. Under All it is the same instance as the
            // full set.
            get { return m_leftDenominationSet; }
        }

        /// <summary>
        /// Gets the centered right denominations.
        /// </summary>
        public List<int> RightDenominationSet
        {
            get { return m_rightDenominationSet; }
        }

        /// <summary>
        /// Gets the centered top denominations.
        /// </summary>
        public List<int> TopDenominationSet
        {
            get { return m_topDenominationSet; }
        }

        /// <summary>
        /// With one learner this holds every value, whichever distribution is used. With more
        /// learners it is filled as described in LoadConfig.
        /// </summary>
        public List<int> BottomDenominationSet
        {
            get { return m_bottomDenominationSet; }
        }

        /// <summary>
        /// The total from the last UpdateAnswer call that ran before completion. It is 0 after
        /// Reset.
        /// </summary>
        public int Answer
        {
            get { return m_iAnswer; }
        }

        /// <summary>
        /// Empty unless questionString carries an audioMode attribute. In Speak mode it starts as
        /// the question text, and an audioContent attribute replaces it in any mode.
        /// </summary>
        public string AudioContent
        {
            get { return m_audioContent; }
        }

        /// <summary>
        /// Returns -1 for a value that is not in the set. A valid result indexes
        /// DenominationAudioMode and DenominationAudioContent.
        /// </summary>
        public int GetDenominationIndex(int value)
        {
            return m_fullDenominationSet.IndexOf(value);
        }

        /// <summary>
        /// Same length and order as the denomination set: None for values that lacked both audio
        /// attributes.
        /// </summary>
        public List<mivaVel.Overlay.AudioMode> DenominationAudioMode
        {
            get { return m_fullDenominationAudioMode; }
        }

        /// <summary>
        /// Holds an empty string for values that lacked both audio attributes.
        /// </summary>
        public List<string> DenominationAudioContent
        {
            get { return m_fullDenominationAudioContent; }
        }

        /// <summary>
        /// Audio mode for the question text, as parsed in LoadConfig.
        /// </summary>
        public mivaVel.Overlay.AudioMode AudioMode
        {
            get { return m_audioMode; }
        }
        #endregion Public Properties

        #region Private Member Constants

        // Constants
        const int ANSWER_TIMER_INTERVAL_TICKS = 20000000;
        /// <summary>
        /// Attribute names read from both the questionString element and each Denomination element.
        /// </summary>
        const string kAudioMode = "audioMode";
        const string kAudioContent = "audioContent";

        const string kNone = "none";
        const string kSpeak = "speak";
        const string kSpell = "spell";
        const string kFile = "file";
        #endregion Private Member Constants

        #region Protected Methods

        /// <summary>
        /// Read the configuration file and apply those settings to the board.
        /// </summary>
        public void LoadConfig(XElement questionElement)
        {
            // Every child element is optional. A missing one leaves the matching field as it was.
            XElement _name = questionElement.Element("questionName");
            if (_name != null)
            {
                m_sQuestionName = _name.Value;
            }

            XElement _question = questionElement.Element("questionString");
            if (_question != null)
            {
                m_sQuestionText = _question.Value;
                if (_question.Attribute(kAudioMode) != null)
                {
                    // Enum.Parse ignores case here, but a name that matches no AudioMode member
                    // throws, and this method does not catch it.
                    m_audioMode = (mivaVel.Overlay.AudioMode)Enum.Parse(typeof(mivaVel.Overlay.AudioMode), _question.Attribute(kAudioMode).Value, true);

                    // Check to see if there is additional audio to play.
                    if (mivaVel.Overlay.AudioMode.Speak == m_audioMode)
                    {
                        // The order matters: Speak first copies the question text, then an
                        // explicit audioContent attribute overrides it. Without an audioMode
                        // attribute, audioContent is never read.
                        m_audioContent = m_sQuestionText;
                    }

                    if (_question.Attribute(kAudioContent) != null)
                    {
                        m_audioContent = _question.Attribute(kAudioContent).Value;
                    }
                }
            }

            XElement _answer = questionElement.Element("answerFloat");
            if (_answer != null)
            {
                // Zeroed before parsing so that a failed conversion yields 0 rather than a value
                // from an earlier load.
                m_iCorrectAnswer = 0;
                try
                {
                    m_iCorrectAnswer = Convert.ToInt32(_answer.Value);
                }
                catch (Exception _exception)
                {
                    // The exception is discarded, leaving the target at 0.
                    _exception.ToString();
                }
            }

            XElement _type = questionElement.Element("countItemType");
            if (_type != null)
            {
                // Matching is exact and case-sensitive. An unrecognised name leaves m_questionType
                // unchanged.
                switch (_type.Value)
                {
                    case "Mexico":
                        m_questionType = DenominationType.Mexico;
                        break;
                    case "China":
                        m_questionType = DenominationType.China;
                        break;
                    case "Australia":
                        m_questionType = DenominationType.Australia;
                        break;
                    case "Russia":
                        m_questionType = DenominationType.Russia;
                        break;
                    case "Brazil":
                        m_questionType = DenominationType.Brazil;
                        break;
                    case "Canada":
                        m_questionType = DenominationType.Canada;
                        break;
                    case "Europe":
                        m_questionType = DenominationType.Europe;
                        break;
                    case "US":
                        m_questionType = DenominationType.US;
                        break;
                    case "UK":
                        m_questionType = DenominationType.UK;
                        break;
                    case "Block":
                        m_questionType = DenominationType.Block;
                        break;
                }
            }

            XElement _distribution = questionElement.Element("tokenDistribution");
            if (_distribution != null)
            {
                // Only "All" and "Subset" are recognised. Any other text leaves m_distribution
                // unchanged.
                switch (_distribution.Value)
                {
                    case "All":
                        m_distribution = DenominationDistribution.All;
                        break;
                    case "Subset":
                        m_distribution = DenominationDistribution.Subset;
                        break;
                }
            }

            XElement _usesDenominations = questionElement.Element("usesDenominations");
            if (_usesDenominations != null)
            {
                // Descendants also finds Denomination elements nested at any depth under
                // usesDenominations.
                IEnumerable<XElement> _denominations = _usesDenominations.Descendants("Denomination");
                foreach (XElement _denominationElem in _denominations)
                {
                    // Text that does not convert to an int becomes the value 0, which is then
                    // added like any other value.
                    int _denomination = 0;
                    try
                    {
                        _denomination = Convert.ToInt32(_denominationElem.Value);
                    }
                    catch (Exception _exception)
                    {
                        _exception.ToString();
                    }

                    // A repeated value is skipped along with its audio attributes, so the first
                    // occurrence's audio wins.
                    if (!m_fullDenominationSet.Contains(_denomination))
                    {
                        m_fullDenominationSet.Add(_denomination);

                        // Audio is recorded only when both attributes are present. Otherwise None
                        // and an empty string are added so the parallel lists stay aligned.
                        if (_denominationElem.Attribute(kAudioMode) != null && _denominationElem.Attribute(kAudioContent) != null)
                        {
                            m_fullDenominationAudioMode.Add((mivaVel.Overlay.AudioMode)Enum.Parse(typeof(mivaVel.Overlay.AudioMode), _denominationElem.Attribute(kAudioMode).Value, true));
                            m_fullDenominationAudioContent.Add(_denominationElem.Attribute(kAudioContent).Value);
                        }
                        else
                        {
                            m_fullDenominationAudioMode.Add(mivaVel.Overlay.AudioMode.None);
                            m_fullDenominationAudioContent.Add("");

                        }
                    }
                }
            }


            // A new, time-seeded Random is created on each call, so each load can deal a different
            // subset.
            Random _randomizer = new Random();
            switch (m_distribution)
            {
                case DenominationDistribution.All:
                    // Every active position shares the full set: 1 learner fills bottom only, 2
                    // adds top, 3 adds left. Any other count, including 0, fills all four.
                    switch (TableManager.TotalLearners)
                    {
                        case 1:
                            m_bottomDenominationSet = m_fullDenominationSet;
                            break;
                        case 2:
                            m_bottomDenominationSet = m_fullDenominationSet;
                            m_topDenominationSet = m_fullDenominationSet;
                            break;
                        case 3:
                            m_bottomDenominationSet = m_fullDenominationSet;
                            m_topDenominationSet = m_fullDenominationSet;
                            m_leftDenominationSet = m_fullDenominationSet;
                            break;
                        default:
                            m_bottomDenominationSet = m_fullDenominationSet;
                            m_topDenominationSet = m_fullDenominationSet;
                            m_leftDenominationSet = m_fullDenominationSet;
                            m_rightDenominationSet = m_fullDenominationSet;
                            break;
                    }
                    break;
                case DenominationDistribution.Subset:
                    {
                        // Each active position receives this many picks, rounded up. For example,
                        // 5 values give ceil(2.5) = 3 and 4 values give 2.
                        int _halfSubsetSize = (int)Math.Ceiling((float)m_fullDenominationSet.Count / 2);

                        switch (TableManager.TotalLearners)
                        {
                            // A single learner gets the whole set even under Subset.
                            case 1:
                                m_bottomDenominationSet = m_fullDenominationSet;
                                break;
                            case 2:
                                {
                                    // completeSubsetBottom is a pool shared by both positions:
                                    // each value taken from it is gone for the other position, so
                                    // values are dealt without overlap until it runs out. After
                                    // that, each position draws from its own pool, which lacks
                                    // every value that position already holds. For example, with
                                    // {1,2,5,10} and two picks each, both learners together hold
                                    // all four values once. With {1,2,5}, bottom takes two and top
                                    // takes the third plus one of bottom's.
                                    List<int> completeSubsetBottom = new List<int>(m_fullDenominationSet);
                                    List<int> completeSubsetTop = new List<int>(m_fullDenominationSet);
                                    List<int> deficitSubset = new List<int>(m_fullDenominationSet);

                                    for (int _i = 0; _i < _halfSubsetSize; _i++)
                                    {
                                        int _rndSelection = 0;

                                        if (completeSubsetBottom.Count > 0)
                                        {
                                            _rndSelection = completeSubsetBottom[_randomizer.Next(completeSubsetBottom.Count)];
                                            // Removing the value from deficitSubset too keeps
                                            // bottom's own pool free of values it already has.
                                            m_bottomDenominationSet.Add(_rndSelection); completeSubsetBottom.Remove(_rndSelection); deficitSubset.Remove(_rndSelection);
                                        }
                                        else if (deficitSubset.Count > 0)
                                        {
                                            _rndSelection = deficitSubset[_randomizer.Next(deficitSubset.Count)];
                                            m_bottomDenominationSet.Add(_rndSelection); deficitSubset.Remove(_rndSelection);
                                        }
                                        else
                                        {
                                            // A last resort that picks any value at random, which
                                            // may duplicate one this position already holds.
                                            m_bottomDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }

                                        if (completeSubsetBottom.Count > 0)
                                        {
                                            _rndSelection = completeSubsetBottom[_randomizer.Next(completeSubsetBottom.Count)];
                                            // completeSubsetTop drops the value as well, so top
                                            // never draws it again from its own pool.
                                            m_topDenominationSet.Add(_rndSelection); completeSubsetBottom.Remove(_rndSelection); completeSubsetTop.Remove(_rndSelection);
                                        }
                                        else if (completeSubsetTop.Count > 0)
                                        {
                                            _rndSelection = completeSubsetTop[_randomizer.Next(completeSubsetTop.Count)];
                                            m_topDenominationSet.Add(_rndSelection); completeSubsetTop.Remove(_rndSelection);
                                        }
                                        else
                                        {
                                            m_topDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }
                                    }
                                }
                                break;
                            case 3:
                                {
                                    //subsetBottom contains all available Denomination values that need to appear on the bottom player
                                    List<int> subsetBottom = new List<int>(m_fullDenominationSet);
                                    //subsetTop contains all available Denomination values that need to appear on the top player
                                    List<int> subsetTop = new List<int>(m_fullDenominationSet);
                                    //subsetLeft contains all available Denomination values that need to appear on the left player
                                    List<int> subsetLeft = new List<int>(m_fullDenominationSet);
                                    //subsetDeficit contains all available Denomination values because there may not be enough left to fulfil a subset set 
                                    //those remaining Denomination values will be pulled from these values.
                                    List<int> subsetDeficit = new List<int>(m_fullDenominationSet);

                                    for (int _i = 0; _i < _halfSubsetSize; _i++)
                                    {
                                        int rndSelection = 0;

                                        if (subsetBottom.Count > 0)
                                        {
                                            rndSelection = subsetBottom[_randomizer.Next(subsetBottom.Count)];
                                            // subsetDeficit serves as bottom's own pool, so it
                                            // loses every value bottom takes.
                                            m_bottomDenominationSet.Add(rndSelection); subsetBottom.Remove(rndSelection); subsetDeficit.Remove(rndSelection);
                                        }
                                        else if (subsetDeficit.Count > 0)
                                        {
                                            rndSelection = subsetDeficit[_randomizer.Next(subsetDeficit.Count)];
                                            m_bottomDenominationSet.Add(rndSelection); subsetDeficit.Remove(rndSelection);
                                        }
                                        else
                                        {
                                            m_bottomDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }

                                        if (subsetBottom.Count > 0)
                                        {
                                            rndSelection = subsetBottom[_randomizer.Next(subsetBottom.Count)];
                                            m_topDenominationSet.Add(rndSelection); subsetBottom.Remove(rndSelection); subsetTop.Remove(rndSelection);
                                        }
                                        else if (subsetTop.Count > 0)
                                        {
                                            rndSelection = subsetTop[_randomizer.Next(subsetTop.Count)];
                                            m_topDenominationSet.Add(rndSelection); subsetTop.Remove(rndSelection);
                                        }
                                        else
                                        {
                                            m_topDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }

                                        if (subsetBottom.Count > 0)
                                        {
                                            rndSelection = subsetBottom[_randomizer.Next(subsetBottom.Count)];
                                            m_leftDenominationSet.Add(rndSelection); subsetBottom.Remove(rndSelection); subsetLeft.Remove(rndSelection);
                                        }
                                        else if (subsetLeft.Count > 0)
                                        {
                                            rndSelection = subsetLeft[_randomizer.Next(subsetLeft.Count)];
                                            m_leftDenominationSet.Add(rndSelection); subsetLeft.Remove(rndSelection);
                                        }
                                        else
                                        {
                                            m_leftDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }
                                    }
                                }
                                break;
                            default:
                                {
                                    //subsetBottom contains all available Denomination values that need to appear on the bottom player
                                    List<int> subsetBottom = new List<int>(m_fullDenominationSet);
                                    //subsetTop contains all available Denomination values that need to appear on the top player
                                    List<int> subsetTop = new List<int>(m_fullDenominationSet);
                                    //subsetLeft contains all available Denomination values that need to appear on the left player
                                    List<int> subsetLeft = new List<int>(m_fullDenominationSet);
                                    //subsetRight contains all available Denomination values that need to appear on the right player
                                    List<int> subsetRight = new List<int>(m_fullDenominationSet);
                                    //subsetDeficit contains all available Denomination values because there may not be enough left to fulfil a subset set 
                                    //those remaining Denomination values will be pulled from these values.
                                    List<int> subsetDeficit = new List<int>(m_fullDenominationSet);

                                    for (int _i = 0; _i < _halfSubsetSize; _i++)
                                    {
                                        int rndSelection = 0;

                                        if (subsetBottom.Count > 0)
                                        {
                                            rndSelection = subsetBottom[_randomizer.Next(subsetBottom.Count)];
                                            m_bottomDenominationSet.Add(rndSelection); subsetBottom.Remove(rndSelection); subsetDeficit.Remove(rndSelection);
                                        }
                                        else if (subsetDeficit.Count > 0)
                                        {
                                            rndSelection = subsetDeficit[_randomizer.Next(subsetDeficit.Count)];
                                            m_bottomDenominationSet.Add(rndSelection); subsetDeficit.Remove(rndSelection);
                                        }
                                        else
                                        {
                                            m_bottomDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }

                                        if (subsetBottom.Count > 0)
                                        {
                                            rndSelection = subsetBottom[_randomizer.Next(subsetBottom.Count)];
                                            m_topDenominationSet.Add(rndSelection); subsetBottom.Remove(rndSelection); subsetTop.Remove(rndSelection);
                                        }
                                        else if (subsetTop.Count > 0)
                                        {
                                            rndSelection = subsetTop[_randomizer.Next(subsetTop.Count)];
                                            m_topDenominationSet.Add(rndSelection); subsetTop.Remove(rndSelection);
                                        }
                                        else
                                        {
                                            m_topDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }

                                        if (subsetBottom.Count > 0)
                                        {
                                            rndSelection = subsetBottom[_randomizer.Next(subsetBottom.Count)];
                                            m_leftDenominationSet.Add(rndSelection); subsetBottom.Remove(rndSelection); subsetLeft.Remove(rndSelection);
                                        }
                                        else if (subsetLeft.Count > 0)
                                        {
                                            rndSelection = subsetLeft[_randomizer.Next(subsetLeft.Count)];
                                            m_leftDenominationSet.Add(rndSelection); subsetLeft.Remove(rndSelection);
                                        }
                                        else
                                        {
                                            m_leftDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }

                                        if (subsetBottom.Count > 0)
                                        {
                                            rndSelection = subsetBottom[_randomizer.Next(subsetBottom.Count)];
                                            // Right is served last in each round, so it is the
                                            // first position to fall back to its own pool once the
                                            // shared pool is empty.
                                            m_rightDenominationSet.Add(rndSelection); subsetBottom.Remove(rndSelection); subsetRight.Remove(rndSelection);
                                        }
                                        else if (subsetRight.Count > 0)
                                        {
                                            rndSelection = subsetRight[_randomizer.Next(subsetRight.Count)];
                                            m_rightDenominationSet.Add(rndSelection); subsetRight.Remove(rndSelection);
                                        }
                                        else
                                        {
                                            m_rightDenominationSet.Add(m_fullDenominationSet[_randomizer.Next(m_fullDenominationSet.Count)]);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }

            // Load the background image in the question.
            XElement _backgroundImage = questionElement.Element("backgroundImage");
            // The image loads through ContentManager, and Loaded is raised from
            // BackgroundImage_Loaded. If LoadImage throws one of the two caught file exceptions,
            // Loaded is not raised from this method.
            if (_backgroundImage != null)
            {
                try
                {
                    ContentManager _content = new ContentManager();
                    _content.Loaded += new ContentEventHandler(this.BackgroundImage_Loaded);
                    _content.LoadImage(_backgroundImage.Value);
                }
                catch (System.IO.FileNotFoundException _exception)
                {
                    _exception.ToString();
                }
                catch (System.IO.FileLoadException _exception)
                {
                    _exception.ToString();
                }
            }
            else
            {
                // Without a background, Loaded fires before LoadConfig returns, so callers must
                // subscribe before calling it.
                if (Loaded != null)
                {
                    Loaded(this, new ContentEventArgs());
                }
            }
        }

        /// <summary>
        /// Stores the loaded background image and signals that the question has loaded.
        /// </summary>
        private void BackgroundImage_Loaded(object sender, ContentEventArgs e)
        {
            // A cancelled or failed load keeps the previous image (null if none), but Loaded is
            // still raised so the caller can proceed.
            if (!e.Cancelled && e.Error == null)
            {
                m_backgroundImage = e.Content as BitmapImage;
            }

            if (Loaded != null)
            {
                Loaded(this, new ContentEventArgs());
            }
        }

        public void UpdateAnswer(UIElementCollection elementCollection)
        {
            // Stopping first means any board change restarts the two-second window, or cancels it
            // if the total no longer matches.
            m_AnswerTimer.Stop();

            // Once complete, further board changes neither alter the total nor raise events.
            if (m_bIsQuestionCompleted)
            {
                return;
            }

            m_iAnswer = 0;

            // Only DraggableDenomination elements marked InUse count; all other children are
            // ignored. For example, in-use pieces 5, 2 and 2 plus an unused 10 give 9.
            foreach (UIElement _generalElement in elementCollection)
            {
                DraggableDenomination _draggable = _generalElement as DraggableDenomination;
                if (_draggable != null)
                {
                    if (_draggable.InUse)
                    {
                        m_iAnswer += _draggable.Value;
                    }
                }
            }

            // Raised on every call before completion, whether or not the total matches.
            if (AnswerUpdated != null)
            {
                AnswerUpdated(this, new EventArgs());
            }

            // A matching total starts the timer from a full interval, because it was stopped
            // above.
            if (m_iCorrectAnswer == m_iAnswer)
            {
                m_AnswerTimer.Start();
            }
        }

        private void AnswerTimer_Tick(object sender, EventArgs e)
        {
            // Stopped so the tick fires once. The flag is set before raising the event, so
            // handlers that call UpdateAnswer see the question as complete.
            m_AnswerTimer.Stop();
            m_bIsQuestionCompleted = true;

            if (QuestionCompleted != null)
            {
                QuestionCompleted(this, new EventArgs());
            }
        }
        #endregion Protected Methods
    }
}
