using System;
using System.Windows;
using System.Xml.Linq;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Overlay;
using mivaVel.Preview;
using mivaVel.Table;
using System.Collections.Generic;
using System.Windows.Media;
using MultipleChoice.Resources;

namespace MultipleChoice
{
	/// <summary>
	/// Runs the quiz: loads the settings, lays out one shuffled copy of every answer per learner in
	/// a ring and judges answers once each learner has docked one.
	/// </summary>
	public class MultipleChoiceManager : TableApplicationManager, INavigable
	{
		private List<ActivityModel> m_ActivityModels = null;
		private QuestionControl m_QuestionControl = null;
		private List<AnswerControl> m_AnswerControls = null;
		private int m_CurrentActivity = 0;
		private List<AnswerModel> m_SelectedAnswers = null;
		private ContentLoader m_Loader = null;

		/// <summary>
		/// Ellipse the answers sit on, centred in a 1024 by 768 table.
		/// </summary>
		public const int SAFE_WIDTH = 819;
        public const int SAFE_HEIGHT = 614;

		public MultipleChoiceManager()
		{
			m_ActivityModels = new List<ActivityModel>();
			m_AnswerControls = new List<AnswerControl>();
			m_SelectedAnswers = new List<AnswerModel>();
			m_CurrentActivity = 0;

			DefaultBackground = ImageLibrary.Backgrounds.Purple;

			Loaded += MultipleChoiceManager_Loaded;
		}

		/// <summary>
		/// Loads the XML Activity Resource file to build the Activity
		/// </summary>
		void MultipleChoiceManager_Loaded(object sender, RoutedEventArgs e)
		{
			ContentManager contentManager = new ContentManager();
			contentManager.Loaded += Content_Loaded;
			contentManager.LoadXml("config.xml");
		}

		/// <summary>
		/// Initialize the configuration and load the background
		/// </summary>
		private void Content_Loaded(object sender, ContentEventArgs e)
		{
			// Get the XDocument of the xml file
			XDocument xDocument = e.Content as XDocument;

			if (xDocument == null)
			{
				// Failed to load the xml, return
				return;
			}

			// Create and deserialize the MultipleChoice XML
			m_Loader = new ContentLoader(xDocument);

			m_ActivityModels = m_Loader.ActivityModels;

            // Set the background
            if (!string.IsNullOrEmpty(m_Loader.Background))
            {
                ContentManager contentManager = new ContentManager();
                contentManager.Loaded += Background_Loaded;
                contentManager.LoadImage(m_Loader.Background);
            }
            else
            {
                // Continues setup with no custom image so the same path runs either way.
                Background_Loaded(this, new ContentEventArgs());
            }
        }

		/// <summary>
		/// Handle any manager initialization for after the background is loaded and all the visuals are setup
		/// </summary>
        protected override void PostBackgroundLoaded()
        {
			// Builds the first question before any audio so the question audio has something to
			// read.
			LoadActivity();

            if (m_Loader.InstructionsText != null || m_Loader.InstructionsAudioMode != AudioMode.None)
            {
                // Play the instructions on load and when finished, read the question
                TableManager.PlayInstruction(m_Loader.InstructionsText, m_Loader.InstructionsAudioMode, m_Loader.InstructionsAudioContent, PlayQuestionAudio);
            }
            else
            {
                PlayQuestionAudio();
            }
        }

		/// <summary>
		/// Loads the current activity, and sets it as the current active question
		/// </summary>
		private void LoadActivity()
		{
			// Clear out any lefover answers
			m_SelectedAnswers.Clear();

			// Clear out any remaining questions, answers or docked answers
			Children.Clear();
			// Cleared after Children so nothing refers to controls from the previous activity.
			m_QuestionControl = null;

			foreach (AnswerControl answerControl in m_AnswerControls)
			{
				// Unhooked before the list is dropped so old controls cannot fire into the new
				// activity.
				answerControl.RestPositionReached -= Answer_RestPositionReached;
			}
			m_AnswerControls.Clear();

			// Past the last activity the table closes; with no activities at all it stays open on
			// an empty screen.
			if (m_CurrentActivity >= m_ActivityModels.Count)
			{
				// The game is over, die
                if (m_ActivityModels.Count > 0)
                {
                    TableManager.Close();
                }
				return;
			}

			// Create our question
			m_QuestionControl = new QuestionControl(m_ActivityModels[m_CurrentActivity].QuestionModel);
			m_QuestionControl.SizeChanged += QuestionControl_SizeChanged;
			m_QuestionControl.SetScaleTransform(HorizontalRecovery, VerticalRecovery);
			// Add the question to the base layer
			Children.Add(m_QuestionControl);

			List<AnswerModel> answerRandomizer = new List<AnswerModel>();

			// Randomize the answers
			List<AnswerModel> copyList = new List<AnswerModel>(m_ActivityModels[m_CurrentActivity].AnswerModels);
			// Draws without replacement, giving a uniform shuffle that every learner's ring shares
			// in the same order.
			while (copyList.Count > 0)
			{
				int random = TableManager.Random.Next(copyList.Count);

				answerRandomizer.Add(copyList[random]);
				copyList.RemoveAt(random);
			}

			int i = 0;
            // IDs run on across learners: with 3 learners and 4 answers, IDs are 0 to 11, and each
            // learner's set starts at 0, 4 or 8.
            for (int j = 0; j < TableManager.TotalLearners; j++)
			{
                int baseAngle = i;

                foreach (AnswerModel answerModel in answerRandomizer)
				{
                    AnswerControl answerControl = new AnswerControl(i, answerModel, i - baseAngle);
					answerControl.SizeChanged += AnswerControl_SizeChanged;
					answerControl.RestPositionReached += Answer_RestPositionReached;
					answerControl.SetScaleTransform(HorizontalRecovery, VerticalRecovery);

					m_AnswerControls.Add(answerControl);

					// Add the answer to the base layer
                    Children.Add(answerControl);

                    ++i;
				}
			}
		}

		/// <summary>
		/// Loads the next activity and sets it as the current active question
		/// </summary>
		public void LoadNextActivity()
		{
			// Move to the next activity
			m_CurrentActivity++;

			// Capping at Count, not Count - 1, lets LoadActivity see the end and close the table.
			if (m_CurrentActivity > m_ActivityModels.Count)
			{
				m_CurrentActivity = m_ActivityModels.Count;
			}

			// Load the next activity
			LoadActivity();

			// Play the question audio
			PlayQuestionAudio();
		}

		/// <summary>
		/// Loads the previous activity and sets it as the current active question
		/// </summary>
		public void LoadPreviousActivity()
		{
			// Move to the previous activity
			m_CurrentActivity--;

			if (m_CurrentActivity < 0)
			{
				m_CurrentActivity = 0;
			}

			// Load the previous activity
			LoadActivity();

			// Play the question audio
			PlayQuestionAudio();
		}

		/// <summary>
		/// Resets the current activity to its original state
		/// </summary>
		private void ResetActivity()
		{
            // Unselect any selected answers
            m_SelectedAnswers.Clear();

			// Unsnap the question
			m_QuestionControl.Clear();
	
			foreach (AnswerControl answerControl in m_AnswerControls)
			{
                // Unsnap the answers
				answerControl.Reset();
			}
		}

		/// <summary>
		/// Reads the question contents immediately
		/// </summary>
		private void PlayQuestionAudio()
		{
			// Stop any lingering audio
			TableManager.StopAudio();

			if (m_CurrentActivity >= m_ActivityModels.Count)
			{
				// Completion sound effects are already finished
				return;
			}

			// Play the question audio
			TableManager.PlayAudio(m_ActivityModels[m_CurrentActivity].QuestionModel.AudioMode, m_ActivityModels[m_CurrentActivity].QuestionModel.AudioContent);
		}

		/// <summary>
		/// Positions the question panel as more answers are loaded
		/// </summary>
		private void QuestionControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
            // Keeps the question centred on the 1024 by 768 table whenever docked answers resize
            // it.
            m_QuestionControl.TranslateTransform.X = ((1024 - m_QuestionControl.ActualWidth) / 2);
            m_QuestionControl.TranslateTransform.Y = ((768 - m_QuestionControl.ActualHeight) / 2);
		}

		/// <summary>
		/// Positions the current answer in the table
		/// </summary>
		private void AnswerControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			AnswerControl answerControl = sender as AnswerControl;
			if (answerControl == null || answerControl.Image == null)
			{
                // Element not yet loaded
				return;
			}

            // Calculate the correct angle
            int answerCount = (TableManager.TotalLearners * m_ActivityModels[m_CurrentActivity].AnswerModels.Count);
            // Spreads every copy evenly round the circle: with 12 copies ID 3 sits at 90 degrees.
            double angle =  (answerControl.ID * 360.0) / answerCount;

            // Calculate the x/y based on the angle and center offsets
            double xPosition = 512 + SAFE_WIDTH * Math.Cos(angle * Math.PI / 180) / 2;
            double yPosition = 384 + SAFE_HEIGHT  * Math.Sin(angle * Math.PI / 180) / 2;

            // Seed the answer at the starting x/y
            answerControl.Center = new Point(512, 384);
            answerControl.Origin = new Point(xPosition, yPosition);

            // Eject the answer so it snaps to the new anchor location
            answerControl.Reset();

			// Positioning is done once, on the first size that has an image.
			answerControl.SizeChanged -= AnswerControl_SizeChanged;
		}

		/// <summary>
		/// Checks if the answer has been released over the dock or if it should spring back to its anchor
		/// </summary>
		private void Answer_RestPositionReached(object sender, EventArgs e)
		{
			AnswerControl answerControl = sender as AnswerControl;

			if (answerControl == null)
			{
				return;
			}

			// Stops a further drop once every learner has an answer docked.
			if (m_SelectedAnswers.Count >= TableManager.TotalLearners)
			{
				// Max answers selected, no more
				return;
			}

			// Translate the answer to the question
			Point point = ExtensionsSL3.TranslatePoint(this, answerControl.Center, m_QuestionControl);

			// Check whether or not it resides within the boundries
			if (point.X >= 0 && point.X <= m_QuestionControl.ActualWidth && point.Y >= 0 && point.Y <= m_QuestionControl.ActualHeight)
			{
				// Each copy has a unique ID, so this only rejects docking the same copy twice.
				if (m_QuestionControl.Contains(answerControl.ID))
				{
					// Do not add 2 of the same answers
					return;
				}

				// Create a placeholder for the answer in the question Grid
				DockedAnswerControl answerPlaceHolder = new DockedAnswerControl(answerControl.ID, answerControl.Model, answerControl.Color);
				answerPlaceHolder.TouchDown += Placeholder_TouchDown;

				// Hide the answer from the table
				answerControl.Visibility = Visibility.Collapsed;

				// Add the answer to the dock
				m_QuestionControl.Add(answerPlaceHolder);

				// Remember the answer chosen
				m_SelectedAnswers.Add(answerPlaceHolder.Model);

				// Check the selected answers against the rules of the game
				CheckAnswers();
			}
		}

		/// <summary>
		/// Allows the selected answers to re-enter the table space
		/// </summary>
		private void Placeholder_TouchDown(object sender, TouchContactEventArgs e)
		{
			DockedAnswerControl dockedAnswerControl = sender as DockedAnswerControl;

			if (dockedAnswerControl == null)
			{
				return;
			}

			// Find the correct anchor
			foreach (AnswerControl answerControl in m_AnswerControls)
			{
				if (answerControl.ID == dockedAnswerControl.ID)
				{
					// Remove the answer from the list of selected answers
					m_SelectedAnswers.Remove(dockedAnswerControl.Model);

					// Remove the placeholder from the question
					dockedAnswerControl.TouchDown -= Placeholder_TouchDown;
					m_QuestionControl.Remove(dockedAnswerControl);

					// Reveal the answer in the table
					answerControl.Visibility = Visibility.Visible;

					// Position the answer underneath the finger
					answerControl.Center = ExtensionsSL3.TranslatePoint(TableManager.RootControl, e.TouchContact.Position, this);
					// Hands the touch to the restored answer so the learner keeps dragging it
					// straight off the question.
					e.TouchContact.Release();
					e.TouchContact.Capture(answerControl);

					// Check the remaining selected answers against the rules of the game
					CheckAnswers();

					break;
				}
			}
		}

		/// <summary>
		/// Checks the selected answers to see if they are correct
		/// </summary>
		private void CheckAnswers()
		{
			// Judged only when the docked count equals the number of learners.
			if (m_SelectedAnswers.Count == 0 || m_SelectedAnswers.Count != TableManager.TotalLearners)
			{
				// Not enough answers selected
				return;
			}
			
			switch (m_ActivityModels[m_CurrentActivity].Rules)
			{
				case ActivityRules.AllMustAgree:
				{
					AnswerModel model = m_SelectedAnswers[0];

					foreach (AnswerModel answerModel in m_SelectedAnswers)
					{
						// Reference comparison: copies of one answer share a model, so equality
						// means the same choice.
						if (model != answerModel)
						{
							// Not all answers agree
							ResetActivity();

							return;
						}
					}

					OnCompletion(model.Correct);
				
					break;
				}

				case ActivityRules.MajorityRules:
				{
					// Count the occurrences of the answers
					Dictionary<AnswerModel, int> tabulatedResults = new Dictionary<AnswerModel, int>();						

					foreach (AnswerModel answerModel in m_SelectedAnswers)
					{	
						if (!tabulatedResults.ContainsKey(answerModel))
						{	
							tabulatedResults.Add(answerModel, 1);
						}	
						else
						{	
							tabulatedResults[answerModel]++;
						}						
					}

					// Determine a winner by half the table+
					AnswerModel winner = null;			
					foreach (KeyValuePair<AnswerModel, int> keyValuePair in tabulatedResults)
					{
						// Needs a strict majority: with 4 learners an answer needs 3 votes, with 5
						// also 3.
						if (keyValuePair.Value > TableManager.TotalLearners / 2)
						{
							winner = keyValuePair.Key;
							break;
						}
					}
				
					if (winner == null)
					{
						// No winners, try again
						ResetActivity();
					}
					else
					{
						OnCompletion(winner.Correct);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Plays the sound effect and dumps all the answers back into the corrals, or if the activity is completed, the next activity is loaded
		/// </summary>
		private void OnCompletion(bool won)
		{
			if (won)
			{
				TableManager.PlayCompliment(LoadNextActivity);
			}
			else
			{
				// A wrong answer either restarts this question or moves on, set per activity.
				if (m_ActivityModels[m_CurrentActivity].CorrectRequired)
				{
					// Attempt to answer correctly again
					ResetActivity();
				}
				else
				{
					// Load the next activity
					LoadNextActivity();
				}
			}
		}

        public bool IsNextQuestionSupported
        {
            get { return true; }
        }

        public bool IsPrevQuestionSupported
        {
            get { return true; }
        }

        public void NextQuestion()
        {
            LoadNextActivity();
        }

        public void PrevQuestion()
        {
            LoadPreviousActivity();
        }

	}
}
