/*
 * Represents a two-operand addition or subtraction and produces random ones, either from a set of
 * denominations or under a maximum answer. Answer is never assigned directly: each operand setter
 * recalculates it from the current operator, so the factory methods set MathOperator first and the
 * operands after it. The ToString overloads render the equation as plain integers or, with a
 * currency format, as amounts in hundredths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using mivaVel.Table;

using System.Threading;

namespace Addition
{
	public enum MathOperator
	{
		Addition,
		Subtraction,
        /// <summary>
        /// Not an operator: its value equals the number of real operators. It serves as the
        /// exclusive bound for the random pick, so Random.Next yields only Addition or Subtraction.
        /// </summary>
        COUNT
	}

	public class MathEquation
	{
        #region Constants
        /// <summary>
        /// Each unit joins the answer when NextDouble exceeds this value, which happens roughly
        /// half the time.
        /// </summary>
        private const double SELECTION_THRESHOLD = 0.5;
        #endregion

        #region Member Variables
        private MathOperator m_MathOperator;
		private int m_LeftOperand;
		private int m_RightOperand;
		private int m_Answer;
		#endregion

		#region Initialize
        /// <summary>
        /// Builds an answer from a random subset of the available units, then an equation that
        /// yields it. With units 25 x2 and 10 x1 the total is 60; if one 25 and the 10 are picked,
        /// the answer is 35. An empty list returns a default Addition equation with both operands
        /// and the answer at 0.
        /// </summary>
        public static MathEquation GetRandomEquation(List<DenominationModel> denominations)
        {
            MathEquation mathEquation = new MathEquation();

            if (denominations.Count == 0)
            {
                return mathEquation;
            }

            int totalMoney = 0;
            foreach (DenominationModel denominationModel in denominations)
            {
                totalMoney += denominationModel.Value * denominationModel.Count;
            }

            int answer = 0;
            foreach (DenominationModel denominationModel in denominations)
            {
                for (int i = 0; i < denominationModel.Count; i++)
                {
                    if (TableManager.Random.NextDouble() > SELECTION_THRESHOLD)
                    {
                        answer += denominationModel.Value;
                    }
                }
            }

            // When no unit was picked, one denomination's value is used so the answer is not left
            // at zero.
            if (answer == 0)
            {
                answer = denominations[TableManager.Random.Next(denominations.Count)].Value;
            }

            mathEquation.MathOperator = (MathOperator)TableManager.Random.Next((int)MathOperator.COUNT);

            switch (mathEquation.MathOperator)
            {
                case MathOperator.Addition:
                {
                    // Left is drawn from 1 to answer and right is the remainder, so right can be
                    // 0. For an answer of 35, a left of 20 gives 20 + 15.
                    mathEquation.LeftOperand = TableManager.Random.Next(1, answer + 1);
                    mathEquation.RightOperand = (answer) - mathEquation.LeftOperand;
                    break;
                }

                case MathOperator.Subtraction:
                {
                    // Left is drawn from answer to total*3/2 (integer division), and right is the
                    // difference. For a total of 60 and an answer of 35 the range is 35 to 90; a
                    // left of 50 gives 50 - 15 = 35.
                    mathEquation.LeftOperand = TableManager.Random.Next(((totalMoney * 3) / 2) - answer + 1) + answer;
                    mathEquation.RightOperand = mathEquation.LeftOperand - answer;
                    break;
                }
            }

            return mathEquation;
        }

        /// <summary>
        /// Left is drawn from 1 to answerMaxValue. Addition keeps the sum at or below
        /// answerMaxValue by drawing right from 0 to max-left. Subtraction draws right from 0 to
        /// left-1, so the answer is at least 1. With a max of 10 and a left of 7, addition gives a
        /// right of 0 to 3 and subtraction gives answers from 1 to 7.
        /// </summary>
        public static MathEquation GetRandomEquation(int answerMaxValue)
        {
            MathEquation mathEquation = new MathEquation();
            
            mathEquation.MathOperator = (MathOperator)TableManager.Random.Next((int)MathOperator.COUNT);
			mathEquation.LeftOperand = TableManager.Random.Next(1, answerMaxValue + 1);

			switch (mathEquation.MathOperator)
			{
				case MathOperator.Addition:
				{
					mathEquation.RightOperand = TableManager.Random.Next(answerMaxValue - mathEquation.LeftOperand + 1);
					break;
				}

				case MathOperator.Subtraction:
				{
                    mathEquation.RightOperand = TableManager.Random.Next(mathEquation.m_LeftOperand);
					break;
				}
			}

			return mathEquation;
		}
		#endregion

		#region Overrides
		public override string ToString()
		{
			// Uses the enum name rather than a sign, e.g. "3 Addition 4 = 7".
			return m_LeftOperand + " " + m_MathOperator + " " + m_RightOperand + " = " + m_Answer;
		}

		public string ToString(string format)
		{
			return ToString(format, System.Threading.Thread.CurrentThread.CurrentCulture, true);
		}

		public string ToString(bool showAnswer)
		{
			return ToString("", System.Threading.Thread.CurrentThread.CurrentCulture, showAnswer);
		}

		public string ToString(string format, bool showAnswer)
		{
			return ToString(format, System.Threading.Thread.CurrentThread.CurrentCulture, showAnswer);
		}

		public string ToString(string format, IFormatProvider culture, bool showAnswer)
		{
			string leftOperand = "";
			string rightOperand = "";
			string answer = "";
			string sign = "";
            
            switch (m_MathOperator)
            {
                case MathOperator.Addition:
					{
						sign = "+";
						break;
					}

                case MathOperator.Subtraction:
					{
						sign = "-";
						break;
					}
            }

            // Only "c" or "C" apply the format and culture. Values are divided by 100 first, so
            // 250 prints as 2.50 in the culture's currency form. Any other format, including empty
            // or null, ignores both and prints plain integers.
            switch (format)
			{
				case "c":
				case "C":
					{
						double leftOperandFormatted = ((double)m_LeftOperand) / 100.0;
						leftOperand = leftOperandFormatted.ToString(format, culture);

						double rightOperandFormatted = ((double)m_RightOperand) / 100.0;
						rightOperand = rightOperandFormatted.ToString(format, culture);

						double answerFormatted = ((double)m_Answer) / 100.0;
						answer = answerFormatted.ToString(format, culture);
						break;
					}

				default:
					{
						leftOperand = m_LeftOperand.ToString();
						rightOperand = m_RightOperand.ToString();
						answer = m_Answer.ToString();
						break;
					}
			}
			
			// With showAnswer false the " = answer" part is left off, giving e.g. "7 + 4".
			if (showAnswer)
			{
				return leftOperand + " " + sign + " " + rightOperand + " = " + answer;
			}
			else
			{
				return leftOperand + " " + sign + " " + rightOperand;
			}
		}
		#endregion

		#region Member Properties
		public MathOperator MathOperator
		{
			get
			{
				return m_MathOperator;
			}
			// Changing the operator does not recompute Answer; only the operand setters do.
			set
			{
				m_MathOperator = value;
			}
		}

		public int LeftOperand
		{
			get
			{
				return m_LeftOperand;
			}
			set
			{
				m_LeftOperand = value;
                CalculateAnswer();
            }
        }

		public int RightOperand
		{
			get
			{
				return m_RightOperand;
			}
			set
			{
				m_RightOperand = value;
                CalculateAnswer();
            }
        }

		public int Answer
		{
			get
			{
				return m_Answer;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Any other operator value, such as COUNT, leaves the previous answer in place.
		/// </summary>
		private void CalculateAnswer()
		{
            switch (m_MathOperator)
            {
                case MathOperator.Addition:
                    {
                        m_Answer = m_LeftOperand + m_RightOperand;
                        break;
                    }

                case MathOperator.Subtraction:
                    {
                        m_Answer = m_LeftOperand - m_RightOperand;
                        break;
                    }
            }
        }
        #endregion
    }
}
