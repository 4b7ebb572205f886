/*
 * Tracks the denomination pieces resting inside the central answer zone and their summed value,
 * showing the question and the running total in text blocks at the top and bottom edges. Adding or
 * removing a piece updates the sum, refreshes both texts and raises AnswerUpdated with the new
 * total. It also sets the piece's z-index, so pieces dropped later stack above earlier ones and
 * removed pieces fall to the bottom. Reset clears the sum and counted pieces before the base class
 * shows the new equation.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using mivaVel.Controls;
using mivaVel.Denominations.Controls;
using mivaVel.Extensions;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System;

namespace Addition
{
	public class DenominationQuestionControl : QuestionControl
	{
		const double RECTANGLE_OPACITY = 0.5;
		const double FONT_SIZE = 70; //pt
		const int SMALLEST_Z_INDEX = -1;
		const double ACCELERATION_RATIO = 0.1;
		const double DECELERATION_RATIO = 0.9;
		const double BOUNDARY_OFFSET = 20; //px
		const double ANIMATION_DURATION = 200;//ms

		EdgeDockPanel m_QuestionEdgeDockPanel;
		EdgeDockPanel m_AnswerEdgeDockPanel;
		TextBlock m_QuestionTopTextBlock;
		TextBlock m_QuestionBottomTextBlock;
		TextBlock m_AnswerTopTextBlock;
		TextBlock m_AnswerBottomTextBlock;
		Rectangle m_Rectangle;
		List<DenominationControl> m_DenominationControls;

		/// <summary>
		/// Total value of counted pieces, in the minor units that GetAnswerString divides by 100.
		/// </summary>
		int m_DenominationSum;
		/// <summary>
		/// Z-index handed to the next piece; grows with each add or remove while any piece is
		/// counted, and returns to 0 when none are.
		/// </summary>
		int m_NumberInDenomination;
		public override event AnswerUpdatedEvent AnswerUpdated;

		public EdgeDockPanel AnswerEdgeDockPanel { get { return m_AnswerEdgeDockPanel; } }

		public DenominationQuestionControl(ActivityType type)
			: base(type)
		{
			m_DenominationControls = new List<DenominationControl>();
			m_DenominationSum = 0;
			m_NumberInDenomination = 0;
			m_Rectangle = new Rectangle();
			m_QuestionEdgeDockPanel = new EdgeDockPanel();
			m_AnswerEdgeDockPanel = new EdgeDockPanel();
			m_QuestionTopTextBlock = new TextBlock();
			m_QuestionBottomTextBlock = new TextBlock();
			m_AnswerTopTextBlock = new TextBlock();
			m_AnswerBottomTextBlock = new TextBlock();
			Loaded += DenominationQuestionControl_Loaded;
		}

		private void DenominationQuestionControl_Loaded(object sender, RoutedEventArgs e)
		{
			// These margins match AdditionManager's answer margins, so the grey rectangle marks
			// exactly the zone where pieces count.
			m_Rectangle.Margin = new Thickness(200, 180, 200, 180);
			m_Rectangle.Fill = new SolidColorBrush(Colors.Gray);
			m_Rectangle.Opacity = RECTANGLE_OPACITY;
			Children.Add(m_Rectangle);

			Children.Add(m_QuestionEdgeDockPanel);

			// The answer panel is sized to the area inside those margins: 1024 minus 400 gives 624
			// wide, and 768 minus 360 gives 408 high.
			m_AnswerEdgeDockPanel.Margin = new Thickness(200, 180, 200, 180);
			//subtract margins
			m_AnswerEdgeDockPanel.Width = 1024 - 400;
			m_AnswerEdgeDockPanel.Height = 768 - 360;

			m_QuestionTopTextBlock.FontSize = FONT_SIZE;
			m_QuestionTopTextBlock.Foreground = new SolidColorBrush(Colors.White);
			m_QuestionTopTextBlock.Effect = new DropShadowEffect();
			m_QuestionEdgeDockPanel.Children.Add(m_QuestionTopTextBlock);
			EdgeDockPanel.SetEdgeDock(m_QuestionTopTextBlock, EdgeDock.Top);

			m_QuestionBottomTextBlock.FontSize = FONT_SIZE;
			m_QuestionBottomTextBlock.Foreground = new SolidColorBrush(Colors.White);
			m_QuestionBottomTextBlock.Effect = new DropShadowEffect();
			m_QuestionEdgeDockPanel.Children.Add(m_QuestionBottomTextBlock);
			EdgeDockPanel.SetEdgeDock(m_QuestionBottomTextBlock, EdgeDock.Bottom);

			m_AnswerTopTextBlock.FontSize = FONT_SIZE;
			m_AnswerTopTextBlock.Foreground = new SolidColorBrush(Colors.White);
			m_AnswerTopTextBlock.Effect = new DropShadowEffect();
			m_AnswerEdgeDockPanel.Children.Add(m_AnswerTopTextBlock);
			EdgeDockPanel.SetEdgeDock(m_AnswerTopTextBlock, EdgeDock.Top);

			m_AnswerBottomTextBlock.FontSize = FONT_SIZE;
			m_AnswerBottomTextBlock.Foreground = new SolidColorBrush(Colors.White);
			m_AnswerBottomTextBlock.Effect = new DropShadowEffect();
			m_AnswerEdgeDockPanel.Children.Add(m_AnswerBottomTextBlock);
			EdgeDockPanel.SetEdgeDock(m_AnswerBottomTextBlock, EdgeDock.Bottom);

            // Neither panel takes input, so touches reach the pieces beneath the text.
            m_AnswerEdgeDockPanel.IsHitTestVisible = false;
            m_QuestionEdgeDockPanel.IsHitTestVisible = false;
		}

		/// <summary>
		/// A piece already counted leaves the sum unchanged, but the z-index counter still
		/// advances; for example, a first add gives z-index 1 and a second gives 2.
		/// </summary>
		public override void AddDenomination(DraggableDenomination control)
		{
			if (!m_DenominationControls.Contains(control))
			{
				m_DenominationControls.Add(control);
				m_DenominationSum += control.Value;
				UpdateText();
				UpdateAnswer();
			}
			UpdateNumberInDenomination();
			UpdateZIndex(control, m_NumberInDenomination);
		}

		/// <summary>
		/// A piece that is not counted leaves the sum alone but is still sent to SMALLEST_Z_INDEX.
		/// </summary>
		public override void RemoveDenomination(DraggableDenomination control)
		{
			if (m_DenominationControls.Contains(control))
			{
				m_DenominationSum -= control.Value;
				m_DenominationControls.Remove(control);
				UpdateText();
				UpdateAnswer();
			}
			UpdateNumberInDenomination();
			UpdateZIndex(control, SMALLEST_Z_INDEX);
		}

		private void UpdateZIndex(DraggableDenomination control, int zIndex)
		{
			//BUG_ADDITIONMANAGER91: This block is to work around a test harness bug.
			//The bug gets the test to set the DenominationQuestionControl's parent to be the Background Image
			//instead of the DenominationQuestionControl's parent, which should be the TableRectangle
			//We can't set the Canvas's Z-Index unless there is a parent element that is a Canvas
			if (Parent is Canvas)
				Canvas.SetZIndex(control, zIndex);
		}

		/// <summary>
		/// While counted pieces remain, the counter increments even after a removal; it only resets
		/// once the list is empty.
		/// </summary>
		private void UpdateNumberInDenomination()
		{
			if (m_DenominationControls.Count <= 0)
			{
				m_NumberInDenomination = 0;
				return;
			}
			m_NumberInDenomination++;
		}

		public bool IsDenominationCounting(DraggableDenomination control)
		{
			return m_DenominationControls.Contains(control);
		}

		protected override void UpdateText()
		{
			//update question
			var questionString = GetQuestionString();
			m_QuestionTopTextBlock.Text = questionString;
			m_QuestionBottomTextBlock.Text = questionString;

			//update answer
			var answerString = GetAnswerString(m_DenominationSum);
			m_AnswerTopTextBlock.Text =  answerString;
			m_AnswerBottomTextBlock.Text = answerString;
		}

		/// <summary>
		/// CurrentAnswer is assigned only when a handler is attached; AdditionManager's timer later
		/// compares it with the equation's answer.
		/// </summary>
		private void UpdateAnswer()
		{
			if (AnswerUpdated != null)
			{
				CurrentAnswer = m_DenominationSum;
				AnswerUpdated(m_DenominationSum);
			}

		}

		/// <summary>
		/// The sum and list are cleared first because base.Reset calls UpdateText, which then shows
		/// a zero total.
		/// </summary>
		public override void Reset(MathEquation equation)
		{
			m_DenominationSum = 0;
			m_DenominationControls.Clear();

			base.Reset(equation);
		}
	}
}
