/*
 * Runs an addition activity on a 1024 by 768 surface: it loads config.xml, then an optional
 * background image, and builds either a fingers question control or a denomination question
 * control with one draggable piece per counted unit. Pieces are scattered into edge bands around a
 * central answer zone. When a piece comes to rest, its centre decides whether it is added to or
 * removed from the question control's running sum. A matching sum completes the question at once
 * for fingers, or after a three-second recheck for denominations, and a compliment then leads to a
 * new random equation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using mivaVel.Content;
using mivaVel.Denominations.Controls;
using mivaVel.Overlay;
using mivaVel.Extensions;
using mivaVel.Controls;
using mivaVel.Preview;
using mivaVel.Table;
using System.Windows.Threading;
using System.Windows.Media;
using System.Xml.Linq;
using JalriLia;

namespace Addition
{
	public class AdditionManager : TableApplicationManager, INavigable
	{
		/// <summary>
		/// Z-index given to the answer overlay in PostBackgroundLoaded so it draws above every
		/// piece.
		/// </summary>
		public const int MAX_Z_VALUE = 32766;
		/// <summary>
		/// Together the four margins define the central answer zone: a piece counts when its centre
		/// lies between 200 and 824 horizontally and between 180 and 588 vertically on the 1024 by
		/// 768 surface.
		/// </summary>
		public const double LEFT_ANSWER_MARGIN = 200; //px
		public const double BOTTOM_ANSWER_MARGIN = 180; //px
		public const double TOP_ANSWER_MARGIN = 180; //px
		public const double RIGHT_ANSWER_MARGIN = 200; //px
		public const double ACCELERATION = 0;
		public const double DECELERATION = 0;
		public const double DURATION = 500;
		/// <summary>
		/// How long a correct denomination sum waits before it is checked again and accepted.
		/// </summary>
		private const int ANSWER_DELAY = 3000; //ms
		/// <summary>
		/// Upper bound on the fingers answer, applied in GenerateQuestion.
		/// </summary>
		private const int MAX_TOUCH_POINTS = 40;
		private const int DECREMENT_ZINDEX_AMOUNT = 1;
		private const int FINGERS_PER_LEARNER = 10; //finger

		/// <summary>
		/// Last piece that was added on coming to rest inside the zone; a second rest of that same
		/// piece inside the zone clears this instead of adding it again.
		/// </summary>
		private DraggableDenomination m_AlreadyBounced;
		private ActivityType m_ActivityType;
		private bool m_ReadOutQuestion;
		private MathEquation m_MathEquation;
		private QuestionControl m_QuestionControl;
		private List<DenominationModel> m_DenominationModels;
		/// <summary>
		/// Holds one entry per unit of each configured model's Count; stays empty in fingers mode.
		/// </summary>
		private List<DraggableDenomination> m_DenominationControls;
		/// <summary>
		/// Holds the parsed configuration only until PostBackgroundLoaded finishes, when it is set
		/// to null.
		/// </summary>
		private ContentLoader mLoader;
		/// <summary>
		/// Restarted on each correct denomination sum; its tick rechecks the sum before completing.
		/// </summary>
		private DispatcherTimer m_AnswerUpdatedTimer = new DispatcherTimer();

		public AdditionManager()
		{
			m_ActivityType = ActivityType.Fingers;
			m_ReadOutQuestion = false;
			m_DenominationControls = new List<DraggableDenomination>();
			m_AlreadyBounced = null;
            this.Loaded += AdditionManager_Loaded;
		}

        void AdditionManager_Loaded(object sender, RoutedEventArgs e)
        {
            var mgr = new ContentManager();
            mgr.Loaded += Content_Loaded;
            mgr.LoadXml("config.xml");

			m_AnswerUpdatedTimer.Interval = TimeSpan.FromMilliseconds(ANSWER_DELAY);
			m_AnswerUpdatedTimer.Tick += AnswerUpdatedTimer_Tick;
        }

		/// <summary>
		/// Fires ANSWER_DELAY after the latest correct sum and stops itself so it fires once;
		/// pieces may have moved in between, so it completes only if the current answer still
		/// matches.
		/// </summary>
		private void AnswerUpdatedTimer_Tick(object sender, EventArgs e)
		{
			m_AnswerUpdatedTimer.Stop();
			if(m_QuestionControl.CurrentAnswer == m_MathEquation.Answer)
				OnComplete();
		}

        /// <summary>
        /// Content that is not an XDocument stops setup here, so no question control is ever built.
        /// </summary>
        private void Content_Loaded(object sender, ContentEventArgs e)
        {
            var xdoc = e.Content as XDocument;
            if (xdoc == null)
            {
                return;
            }
        	mLoader = new ContentLoader(xdoc);
			m_ActivityType = mLoader.ActivityType;
			m_ReadOutQuestion = mLoader.ReadOutQuestion;
			// Kept in a field because GenerateQuestion needs the models for later questions, after
			// mLoader has been cleared.
			m_DenominationModels = mLoader.DenominationModels;

        	// Without a background image the same handler is called directly, so setup continues
        	// along one path either way.
        	if(mLoader.Background != null)
			{
				var mgr = new ContentManager();
				mgr.Loaded += Background_Loaded;
				mgr.LoadImage(mLoader.Background);
			}
			else
			{
				Background_Loaded(this, new ContentEventArgs());
			}
        }

        /// <summary>
        /// Builds the question control for the configured activity, poses the first question, then
        /// plays the instructions, passing PlayQuestionAudio as the follow-up, or calls
        /// PlayQuestionAudio directly when there are no instructions.
        /// </summary>
        protected override void PostBackgroundLoaded()
        {
            if (m_ActivityType != ActivityType.Fingers)
            {
                m_QuestionControl = new DenominationQuestionControl(m_ActivityType);
                m_QuestionControl.AnswerUpdated += QuestionControl_AnswerUpdated;
                // The answer overlay is added to this panel rather than to the question control,
                // and raised to MAX_Z_VALUE so it stays above all pieces.
                var edgeDockPanel = (m_QuestionControl as DenominationQuestionControl).AnswerEdgeDockPanel;
                Children.Add(edgeDockPanel);
                Children.Add(m_QuestionControl);
                Canvas.SetZIndex(edgeDockPanel, MAX_Z_VALUE);

				// Maps the activity type to the matching denomination type; any activity not
				// listed keeps Pennies.
				var type = DenominationType.Pennies;
				if (m_ActivityType == ActivityType.Pennies)
					type = DenominationType.Pennies;
				else if (m_ActivityType == ActivityType.USD)
					type = DenominationType.USD;
				else if (m_ActivityType == ActivityType.EUR)
					type = DenominationType.EUR;
				else if (m_ActivityType == ActivityType.GBP)
					type = DenominationType.GBP;
				else if (m_ActivityType == ActivityType.BRL)
					type = DenominationType.BRL;
				else if (m_ActivityType == ActivityType.RUB)
					type = DenominationType.RUB;
				else if (m_ActivityType == ActivityType.AUD)
					type = DenominationType.AUD;
				else if (m_ActivityType == ActivityType.MXN)
					type = DenominationType.MXN;
				else if (m_ActivityType == ActivityType.CNY)
					type = DenominationType.CNY;
				else if(m_ActivityType == ActivityType.Block)
					type = DenominationType.Block;

				//create denominations
				foreach (var dm in mLoader.DenominationModels)
				{
					// A model with Count 3 yields three identical pieces of the same value; Count
					// 0 yields none.
					for (int i = 0; i < dm.Count; i++)
					{
						var control = new DraggableDenomination(dm.Value, type);
						if (dm.AudioMode != AudioMode.None)
						{
							control.AudioMode = dm.AudioMode;
							//escape TTS unfriendly characters in configuration files as TTS input
							var content = TTSUtility.ReplaceCurrencyValuesWithTTSFriendlyString(m_ActivityType.ToString(), dm.AudioContent);
							control.AudioContent = content;
						}
						// Each piece reports when it stops moving, which drives adding to and
						// removing from the sum.
						control.RestPositionReached += DraggableDenomination_RestPositionReached;
						control.SetScaleTransform(HorizontalRecovery, VerticalRecovery);
						m_DenominationControls.Add(control);
						Children.Add(control);
					}
				}
            }
            else
            {
                m_QuestionControl = new FingersQuestionControl();
                m_QuestionControl.AnswerUpdated += QuestionControl_AnswerUpdated;
                Children.Add(m_QuestionControl);
            }
			EdgeDockPanel.SetScaleTransform(HorizontalRecovery, VerticalRecovery);

            // GenerateQuestion must run before LoadActivity, since LoadActivity does nothing while
            // no equation exists.
            GenerateQuestion();

            LoadActivity();

			if(mLoader.InstructionsText != null || mLoader.InstructionsAudioMode != AudioMode.None)
				TableManager.PlayInstruction(mLoader.InstructionsText, mLoader.InstructionsAudioMode, mLoader.InstructionsAudioContent, PlayQuestionAudio);
			else
				PlayQuestionAudio();

			// Nothing after this point may read mLoader; the models stay available through
			// m_DenominationModels.
			mLoader = null;
        }

        /// <summary>
        /// Scatters the pieces and resets the question control with the new equation.
        /// </summary>
        void LoadActivity()
        {
			if (m_MathEquation == null)
				return;

            RandomizeDenominationPositions();
            m_QuestionControl.Reset(m_MathEquation);
        }

        /// <summary>
        /// Callback after the compliment: poses a fresh question with all pieces scattered again.
        /// </summary>
        void LoadNextActivity()
        {
            GenerateQuestion();
            LoadActivity();
			PlayQuestionAudio();
        }

        private void GenerateQuestion()
        {
            // The fingers bound is ten per learner, capped at 40: three learners give 30, while
            // five give 50, which is capped to 40.
            if (m_ActivityType == ActivityType.Fingers)
                m_MathEquation = MathEquation.GetRandomEquation(Math.Min(MAX_TOUCH_POINTS, TableManager.TotalLearners * FINGERS_PER_LEARNER));
            else
                m_MathEquation = MathEquation.GetRandomEquation(m_DenominationModels);
        }

        private void PlayQuestionAudio()
        {
        }

        /// <summary>
        /// Each piece picks one of four edge bands at random and a random spot within it, so a
        /// piece smaller than the band starts with its centre outside the answer zone.
        /// </summary>
        private void RandomizeDenominationPositions()
        {
            foreach (var control in m_DenominationControls)
            {
                double left = 0;
                double top = 0;
                var width = control.GetProbableWidth();
                var height = control.GetProbableHeight();
                // Next(4) yields 0 to 3; a value that matches no case below leaves the piece at 0,
                // 0.
                EdgeDock randomCorner = (EdgeDock)TableManager.Random.Next(4);
                switch (randomCorner)
                {
                    case EdgeDock.Left:
                        // For a piece 80 wide, left falls between 0 and 120, so its centre stays
                        // left of x = 200.
                        left = TableManager.Random.NextDouble() * (LEFT_ANSWER_MARGIN - width);
                        top = TableManager.Random.NextDouble() * (768 - height);
                        break;
                    case EdgeDock.Bottom:
                        left = TableManager.Random.NextDouble() * (1024 - width);
                        // Offsets into the bottom 180 px: for a piece 60 high, top falls between
                        // 588 and 708.
                        top = TableManager.Random.NextDouble() * (BOTTOM_ANSWER_MARGIN - height) + 768 - BOTTOM_ANSWER_MARGIN; ;
                        break;
                    case EdgeDock.Right:
                        left = TableManager.Random.NextDouble() * (LEFT_ANSWER_MARGIN - width) + 1024 - LEFT_ANSWER_MARGIN;
                        top = TableManager.Random.NextDouble() * (768 - height);
                        break;
                    case EdgeDock.Top:
                        left = TableManager.Random.NextDouble() * (1024 - width);
                        top = TableManager.Random.NextDouble() * (BOTTOM_ANSWER_MARGIN - height);
                        break;
                }
                //randomize the position with in each corner
                control.AnimateTranslate(left, top, ACCELERATION, DECELERATION, TimeSpan.FromMilliseconds(DURATION));
            }
        }

        /// <summary>
        /// Tests the piece's centre against the answer zone; for example, X 300 with width 100
        /// gives a centre of 350, which is inside horizontally.
        /// </summary>
        private void DraggableDenomination_RestPositionReached(object sender, EventArgs e)
        {
            var control = sender as DraggableDenomination;
            if (control == null)
                return;

            var posX = (control.TranslateTransform.X + (control.GetProbableWidth() / 2));
            var posY = (control.TranslateTransform.Y + (control.GetProbableHeight() / 2));

            if (posX >= LEFT_ANSWER_MARGIN && posX <= (1024 - RIGHT_ANSWER_MARGIN) &&
                posY >= TOP_ANSWER_MARGIN && posY <= (768 - BOTTOM_ANSWER_MARGIN))
            {
                // The first rest inside the zone adds the piece and remembers it; a repeat rest of
                // the same piece only clears the memory, so the one after adds again, and
                // AddDenomination ignores pieces already counted.
                if (control != m_AlreadyBounced)
                {
                    m_QuestionControl.AddDenomination(control);
                    m_AlreadyBounced = control;
                }
                else
                {
                    m_AlreadyBounced = null;
                }
                return;
            }

            // Outside the zone the piece leaves the sum and drops to the lowest z-index, while
            // each other uncounted piece moves one step down.
            m_QuestionControl.RemoveDenomination(control);
            DecrementNonDenominations(control);
			m_AlreadyBounced = null;
        }

        /// <summary>
        /// Counted pieces keep their stacking; only the other uncounted pieces are lowered by
        /// DECREMENT_ZINDEX_AMOUNT.
        /// </summary>
        private void DecrementNonDenominations(DraggableDenomination control)
        {
            foreach (DraggableDenomination other in m_DenominationControls)
            {
                if (other != control && !IsDenominationCounting(other))
                    DecrementZIndex(other);
            }
        }

        /// <summary>
        /// The cast holds because pieces exist only in denomination mode, whose question control is
        /// a DenominationQuestionControl.
        /// </summary>
        private bool IsDenominationCounting(DraggableDenomination unmoved_denomination)
        {
            return (m_QuestionControl as DenominationQuestionControl).IsDenominationCounting(unmoved_denomination);
        }

        private void DecrementZIndex(DraggableDenomination other)
        {
            Canvas.SetZIndex(other, Canvas.GetZIndex(other) - DECREMENT_ZINDEX_AMOUNT);
        }

        /// <summary>
        /// Called by the question control whenever its total changes; when read-out is enabled it
        /// speaks the total formatted for the activity.
        /// </summary>
        void QuestionControl_AnswerUpdated(int answer)
        {
            if (m_ReadOutQuestion)
            {
                string answerString = m_QuestionControl.GetAnswerString(answer);
				TableManager.PlayAudio(AudioMode.Speak, answerString);
            }

            if (answer == m_MathEquation.Answer)
            {
                // Each new correct sum restarts the countdown through Stop then Start, so
                // completion waits ANSWER_DELAY from the latest one; fingers completes at once.
                if (m_QuestionControl is DenominationQuestionControl)
                {
					m_AnswerUpdatedTimer.Stop();
					m_AnswerUpdatedTimer.Start();
                }
                else
                {
                    OnComplete();
                }
            }
        }

        /// <summary>
        /// Freezes the question control and plays a compliment that calls LoadNextActivity when it
        /// finishes.
        /// </summary>
        private void OnComplete()
        {
            m_QuestionControl.ScreenFrozen = true;
            TableManager.PlayCompliment(LoadNextActivity);
        }

        /// <summary>
        /// Question navigation is reported as unsupported, and NextQuestion and PrevQuestion do
        /// nothing.
        /// </summary>
        public bool IsNextQuestionSupported
        {
            get { return false; }
        }

        public bool IsPrevQuestionSupported
        {
            get { return false; }
        }

        public void NextQuestion()
        {
        }

        public void PrevQuestion()
        {
        }
	}
}
