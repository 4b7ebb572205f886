/*
 * Parses an activity XML element into a name, feedback text, an evaluation rule, a
 * correct-required flag, one question and a list of answers. Question and answer parsing is handed
 * to QuestionModel and AnswerModel. The constructor sets defaults, and Deserialize overrides each
 * one only when its attribute is present. The bool returned by Deserialize reports whether the
 * mandatory question and answers were parsed; the properties only read the result.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace MultipleChoice {
    public class ActivityModel {

        #region constants
        private const string ACTIVITY = "activity";
        private const string IMAGE = "image";
        private const string TEXT = "text";
        private const string NAME = "name";
        private const string FEEDBACK = "feedback";
        private const string RULES = "rules";
        private const string ALL_MUST_AGREE = "allmustagree";
        private const string MAJORITY_RULES = "majorityrules";
        private const string CORRECT_REQUIRED = "correctrequired";
        private const string TRUE = "true";
        private const string QUESTION = "question";
        private const string ANSWERS = "answers";
        private const string ANSWER = "answer";
        #endregion

        #region member_variables
        private string m_Name;
        private string m_Feedback;
        /// <summary>
        /// Chosen from the rules attribute; it stays AllMustAgree, the constructor default, when
        /// the attribute is missing or matches neither known value.
        /// </summary>
        private ActivityRules m_Rules;
        private bool m_CorrectRequired;
        private QuestionModel m_QuestionModel;
        /// <summary>
        /// Filled by Deserialize in document order and never cleared, so a second Deserialize call
        /// on the same instance appends to the answers it already holds.
        /// </summary>
        private List<AnswerModel> m_AnswerModels;
        #endregion

        #region properties
        public string Name {
            get { return m_Name; }
        }

        public string Feedback {
            get { return m_Feedback; }
        }

        public ActivityRules Rules {
            get { return m_Rules; }
        }

        public bool CorrectRequired {
            get { return m_CorrectRequired; }
        }

        public QuestionModel QuestionModel {
            get { return m_QuestionModel; }
        }

        public List<AnswerModel> AnswerModels {
            get { return m_AnswerModels; }
        }

        #endregion

        public ActivityModel()
        {
            m_AnswerModels = new List<AnswerModel>();

            // Defaults.
            m_Rules = ActivityRules.AllMustAgree;
            m_CorrectRequired = true;
        }

        public bool Deserialize(XElement root)
        {
            XAttribute nameAttribute = root.Attribute(NAME);
            if (nameAttribute != null)
                m_Name = nameAttribute.Value;

            XAttribute feedbackAttribute = root.Attribute(FEEDBACK);
            if (feedbackAttribute != null)
                m_Feedback = feedbackAttribute.Value;

            XAttribute rulesAttribute = root.Attribute(RULES);
            if (rulesAttribute != null) {
                // Both comparisons are exact and case-sensitive: a differently cased or spaced
                // value matches neither, and the previous rule is kept.
                if (rulesAttribute.Value == ALL_MUST_AGREE)
                    m_Rules = ActivityRules.AllMustAgree;
                if (rulesAttribute.Value == MAJORITY_RULES)
                    m_Rules = ActivityRules.MajorityRules;
            }

            XAttribute correctAttribute = root.Attribute(CORRECT_REQUIRED);
            if (correctAttribute != null) {
                // Any value other than exactly "true" turns the flag off; for example "True" or
                // "yes" gives false. Only a missing attribute keeps the default true.
                if (correctAttribute.Value == TRUE)
                    m_CorrectRequired = true;
                else
                    m_CorrectRequired = false;
            }

            // Retrieve question.
            XElement questionElement = root.Element(QUESTION);
            if (questionElement == null)
                return false;

            m_QuestionModel = new QuestionModel();
            if (!m_QuestionModel.Deserialize(questionElement))
                return false;

            // Retrieve answers.
            XElement answersElement = root.Element(ANSWERS);
            if (answersElement == null) return false;

            // An empty answers element succeeds with zero answers. A failing answer returns false
            // at once, and the answers parsed before it stay in the list.
            foreach (XElement answerElement in answersElement.Elements(ANSWER)) {
                AnswerModel answerModel = new AnswerModel();
                if (!answerModel.Deserialize(answerElement)) return false;
                m_AnswerModels.Add(answerModel);
            }


            return true;
        }
    }
}
