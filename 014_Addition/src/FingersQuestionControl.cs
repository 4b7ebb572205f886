/*
 * Turns the number of fingers touching the screen into an answer to a question. Touch-down and
 * touch-up handlers keep a list of the active contacts. After each change they rewrite the
 * equation text on two oppositely docked text blocks and restart a timer. AnswerUpdated then fires
 * with the contact count once the count has stayed the same for FINGERS_DELAY milliseconds.
 * ScreenFrozen, from the base class, stops both text and timer updates until Reset clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

using mivaVel.Controls;
using mivaVel.Denominations.Controls;
using mivaVel.Input;
using mivaVel.Table;

namespace Addition
{
    public class FingersQuestionControl : QuestionControl
    {
        #region Constants
        private const double FONT_SIZE = 70.0;
        private const int LEFT_MARGIN = 0;
        private const int TOP_MARGIN = 280;
        private const int RIGHT_MARGIN = 0;
        private const int BOTTOM_MARGIN = 280;
        /// <summary>
        /// Debounce period, in milliseconds, before the contact count is reported.
        /// </summary>
        private const int FINGERS_DELAY = 1500;
        #endregion

        #region Member Variables
        private EdgeDockPanel m_EdgeDockPanel;
        private TextBlock m_TopTextBlock;
        private TextBlock m_BottomTextBlock;
        private System.Windows.Threading.DispatcherTimer m_AnswerUpdatedTimer;
        /// <summary>
        /// Contacts currently down, each held at most once; their Count is the answer shown and
        /// reported.
        /// </summary>
        private List<TouchContact> m_TouchContacts;
        #endregion

        #region Events
        public override event QuestionControl.AnswerUpdatedEvent AnswerUpdated;
        #endregion

        #region Initialize
        public FingersQuestionControl()
            : base(ActivityType.Fingers)
        {
            m_AnswerUpdatedTimer = new System.Windows.Threading.DispatcherTimer();
            m_TouchContacts = new List<TouchContact>();

            m_EdgeDockPanel = new EdgeDockPanel();
            m_TopTextBlock = new TextBlock();
            m_BottomTextBlock = new TextBlock();

            Loaded += new RoutedEventHandler(FingersQuestionControl_Loaded);

            // Registered on the shared root control rather than on this control, so contacts
            // anywhere under that root are counted.
            TouchInputManager.AddTouchContactDownHandler(TouchInputManager.RootControl, FingersQuestionControl_TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(TouchInputManager.RootControl, FingersQuestionControl_TouchContactUp);
        }
        #endregion

        #region Events
        private void FingersQuestionControl_Loaded(object sender, RoutedEventArgs e)
        {
            Background = new SolidColorBrush(Colors.Transparent);

            m_EdgeDockPanel.Margin = new Thickness(LEFT_MARGIN, TOP_MARGIN, RIGHT_MARGIN, BOTTOM_MARGIN);
            Children.Add(m_EdgeDockPanel);

            // Add Top Question Text
            m_TopTextBlock.FontSize = FONT_SIZE;
            m_TopTextBlock.Foreground = new SolidColorBrush(Colors.White);
            m_TopTextBlock.Effect = new DropShadowEffect();
            m_EdgeDockPanel.Children.Add(m_TopTextBlock);
            // The same equation is written to both blocks, which are docked to opposite edges.
            EdgeDockPanel.SetEdgeDock(m_TopTextBlock, EdgeDock.Right);

            // Add Bottom Question Text
            m_BottomTextBlock.FontSize = FONT_SIZE;
            m_BottomTextBlock.Foreground = new SolidColorBrush(Colors.White);
            m_BottomTextBlock.Effect = new DropShadowEffect();
            m_EdgeDockPanel.Children.Add(m_BottomTextBlock);
            EdgeDockPanel.SetEdgeDock(m_BottomTextBlock, EdgeDock.Left);

            m_AnswerUpdatedTimer.Interval = TimeSpan.FromMilliseconds(FINGERS_DELAY);
            // The tick handler is attached here, so answers are reported only once the control has
            // loaded.
            m_AnswerUpdatedTimer.Tick += new EventHandler(AnswerUpdatedTimer_Tick);
        }

        /// <summary>
        /// Empty: in this mode the answer comes from touch contacts, not from dragged
        /// denominations.
        /// </summary>
        public override void AddDenomination(DraggableDenomination control)
        {
        }

        public override void RemoveDenomination(DraggableDenomination control)
        {
        }

        private void FingersQuestionControl_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // A repeated down event for a contact that is already counted is ignored, so the count
            // cannot double.
            if (!m_TouchContacts.Contains(e.TouchContact))
            {
                m_TouchContacts.Add(e.TouchContact);
                e.TouchContact.Capture(this);

                this.UpdateText();
                this.UpdateAnswer();
            }
        }

        private void FingersQuestionControl_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Only contacts that were counted are removed and released; an up event for an unknown
            // contact changes nothing.
            if (m_TouchContacts.Contains(e.TouchContact))
            {
                m_TouchContacts.Remove(e.TouchContact);
                e.TouchContact.Release();

                this.UpdateText();
                this.UpdateAnswer();
            }
        }

        /// <summary>
        /// GetQuestionString and GetAnswerString come from the base class; with three contacts
        /// down, the answer part is built from 3.
        /// </summary>
        protected override void UpdateText()
        {
            if (ScreenFrozen)
            {
                return;
            }
            string question = GetQuestionString();
            string answer = GetAnswerString(m_TouchContacts.Count);
            string equation = question + " = " + answer;

            m_TopTextBlock.Text = equation;
            m_BottomTextBlock.Text = equation;
        }

        /// <summary>
        /// Clears the frozen flag and the contact list before the base reset runs, so the new
        /// question starts from a count of zero with updates allowed again.
        /// </summary>
        public override void Reset(MathEquation equation)
        {
            ScreenFrozen = false;
            m_TouchContacts.Clear();
            base.Reset(equation);
        }
        #endregion

        #region Methods
        private void UpdateAnswer()
        {
            if (ScreenFrozen)
            {
                return;
            }

            // Stop followed by Start restarts the full interval. Contacts going down at 0, 400 and
            // 900 ms give one report at about 2400 ms with a count of 3, not three separate
            // reports.
            m_AnswerUpdatedTimer.Stop();
            m_AnswerUpdatedTimer.Start();
        }
        #endregion

        #region Timer Events
        private void AnswerUpdatedTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so that each burst of changes produces a single AnswerUpdated call;
            // the next change starts the timer again.
            m_AnswerUpdatedTimer.Stop();
            
            if (AnswerUpdated != null)
            {
                AnswerUpdated(m_TouchContacts.Count);
            }
        }
        #endregion
    }
}
