/*
 * Abstract base for the question displays: it keeps the activity type, a culture chosen from that
 * type, and the current equation, and formats question and answer strings from them. Subclasses
 * provide the AnswerUpdated event, the adding and removing of pieces, and UpdateText. Reset calls
 * UpdateText after fixing the size to 1024 by 768 and storing the new equation.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using mivaVel.Denominations.Controls;

namespace Addition
{
    public abstract class QuestionControl : Grid
    {
        private ActivityType m_ActivityType;
        private CultureInfo m_CultureInfo;
        private MathEquation m_MathEquation;
        public bool ScreenFrozen;
        private int m_CurrentAnswer;
        private ScaleTransform m_ScaleTransform;

        public delegate void AnswerUpdatedEvent(int answer);
        public abstract event AnswerUpdatedEvent AnswerUpdated;
		public abstract void AddDenomination(DraggableDenomination control);
		public abstract void RemoveDenomination(DraggableDenomination control);
		protected abstract void UpdateText();

        /// <summary>
        /// Last total published by a subclass; AdditionManager reads it when its answer timer
        /// fires.
        /// </summary>
        public int CurrentAnswer { get { return m_CurrentAnswer; } set { m_CurrentAnswer = value; } }

        public QuestionControl(ActivityType type)
        {
            m_ActivityType = type;
			m_ScaleTransform = new ScaleTransform();
            // An ArgumentException from an unavailable culture is swallowed, leaving m_CultureInfo
            // null, so formatting falls back to the current culture.
            try
            {
                // Fingers, Block and any type not listed here also keep a null culture.
                switch (m_ActivityType)
                {
                    case ActivityType.MXN: m_CultureInfo = new CultureInfo("es-MX"); break;
                    case ActivityType.CNY: m_CultureInfo = new CultureInfo("zh-CN"); break;
                    case ActivityType.AUD: m_CultureInfo = new CultureInfo("en-AU"); break;
                    case ActivityType.RUB: m_CultureInfo = new CultureInfo("ru-RU"); break;
                    case ActivityType.BRL: m_CultureInfo = new CultureInfo("pt-BR"); break;
                    case ActivityType.CAD: m_CultureInfo = new CultureInfo("en-CA"); break;
                    case ActivityType.USD: m_CultureInfo = new CultureInfo("en-US"); break;
                    case ActivityType.EUR: m_CultureInfo = new CultureInfo("fr-FR"); break;
                    case ActivityType.GBP: m_CultureInfo = new CultureInfo("en-GB"); break;
                    /* Blocks isn't an actual currency. Use the en-US ..NumberFormatInfo as a catch-all */
                    case ActivityType.Block: break;
                }
            }
            catch (ArgumentException)
            {
            }
        }

        public virtual void Reset(MathEquation equation)
        {
            MinWidth = 1024;
            MinHeight = 768;
            MaxWidth = 1024;
            MaxHeight = 768;

            m_MathEquation = equation;
            UpdateText();
        }

        /// <summary>
        /// Returns an empty string before any equation is set; Block and Fingers use the "I"
        /// format, and other types use the "C" format with their culture when one exists.
        /// </summary>
        public virtual string GetQuestionString()
        {
            if (m_MathEquation == null)
                return "";
            var question = m_MathEquation.ToString("C", false);
            if (m_ActivityType == ActivityType.Block || m_ActivityType == ActivityType.Fingers)
                question = m_MathEquation.ToString("I", false);
            else if(m_CultureInfo != null)
                question = m_MathEquation.ToString("C", m_CultureInfo, false);
            else
                question = m_MathEquation.ToString("C", false);
            return question;
        }

        public virtual string GetAnswerString(int value)
        {
            string answer;
            // Values are held in minor units: 250 under en-US formats as $2.50, while Block and
            // Fingers show the plain integer 250.
            answer = (value / 100.0).ToString("C");
            if (m_ActivityType == ActivityType.Block || m_ActivityType == ActivityType.Fingers)
                answer = value.ToString();
            else if(m_CultureInfo != null)
                answer = (value / 100.0).ToString("C", m_CultureInfo);
            else
                answer = (value / 100.0).ToString("C");
            return answer;
        }

        public void SetScaleTransform(double scaleX, double scaleY)
        {
            m_ScaleTransform.ScaleX = scaleX;
            m_ScaleTransform.ScaleY = scaleY;
        }
    }
}
