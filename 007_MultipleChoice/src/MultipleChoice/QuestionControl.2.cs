/*
 * A question panel built from a QuestionModel: a grid stacks the question image and text, and
 * later also holds answers docked onto the question. The manager calls Add when an answer lands on
 * the panel, Contains to refuse a second copy of the same answer ID, Remove when a learner picks a
 * docked answer back up, and Clear when the activity resets. Whether the grid holds any docked
 * answer decides the inherited StopRotation flag.
 */
using System.Windows;
using System.Windows.Controls;
using mivaVel.Controls;
using mivaVel.Helpers;
using mivaVel.Input;
using System.Collections.Generic;
using mivaVel.Helpers.Annotations;
using MultipleChoice.Controls;

namespace MultipleChoice
{
    public class QuestionControl : InteractiveControl
    {
        private QuestionModel m_Model = null;
        private Grid m_FeedbackGrid = null;
        private FeedbackControl m_TotalFeedbackStatus = null;

        public QuestionAnchor Anchor
        {
            get { return m_Model.Anchor; }
        }

        public QuestionControl(QuestionModel model)
            : base(true)
        {
            m_Model = model;

            // Create the grid that will hold the image, text and answer dock
            m_FeedbackGrid = new Grid();
            Children.Add(m_FeedbackGrid);

            if (m_Model.Image != null)
            {
                // Attempt to load the main image
                ImageControl questionImage = new ImageControl();
                questionImage.Source = m_Model.Image;
                m_FeedbackGrid.Children.Add(questionImage);
                
            }

            if (m_Model.Text != null)
            {
                // Attempt to load the main text
                Border textBorder = new Border();
                textBorder.Opacity = 0;
                textBorder.CornerRadius = new CornerRadius(5.0);
                textBorder.Padding = new Thickness(5.0);
                m_FeedbackGrid.Children.Add(textBorder);

                var parameters = new Params.QuestionControlFeedbackTextParams();
                AnnotationBlock feedbackText = new AnnotationBlock(parameters.FontSize, parameters.MaxWidth, parameters.Foreground);
                feedbackText.Margin = parameters.Margin;
                feedbackText.TextWrapping = parameters.TextWrapping;
                feedbackText.Draw(m_Model.Text);
                textBorder.Child = feedbackText;

                // Expand borders on load
                textBorder.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
                {
                    Border border = sender as Border;
                    border.Height = border.ActualHeight;
                    border.Width = border.ActualWidth;
                };
            }

            // More than one child at this point means both image and text were added, so index 1
            // is the text border, which is raised above the image.
            if (m_FeedbackGrid.Children.Count > 1)
            {
                // Draw the text on top of the image
                Canvas.SetZIndex(m_FeedbackGrid.Children[1], 1);
            }
        }

        public void Add(DockedAnswerControl answer)
        {
            m_FeedbackGrid.Children.Add(answer);

            // Forces a layout pass so ActualWidth and ActualHeight are measured before they are
            // copied into the minimum sizes; before layout they would still be zero.
            UpdateLayout();

            answer.MinWidth = answer.ActualWidth;
            answer.MinHeight = answer.ActualHeight;

            // Stop spinning
            StopRotation = true;
        }

        public void Remove(DockedAnswerControl answer)
        {
            m_FeedbackGrid.Children.Remove(answer);

            // Any docked answer still in the grid keeps the rotation stopped.
            foreach (UIElement child in m_FeedbackGrid.Children)
            {
                if (child is DockedAnswerControl)
                {
                    // We still have a submitted answer left
                    return;
                }
            }

            // Reset spinning
            StopRotation = false;
        }

        public void Clear()
        {
            // One child is taken to mean the question content alone; with both image and text the
            // check falls through, and RemoveWhere simply finds no docked answers.
            if (m_FeedbackGrid.Children.Count == 1)
            {
                // Nothing needs to be removed
                return;
            }

            // Remove all docked answers, keeping the question image and text
            m_FeedbackGrid.Children.RemoveWhere(child => child is DockedAnswerControl);

            // Reset spinning
            StopRotation = false;
        }

        /// <summary>
        /// Matches on the answer control ID, not the model, so copies of the same answer given to
        /// different learners, each with its own ID, count as distinct.
        /// </summary>
        public bool Contains(int id)
        {
            foreach (UIElement child in m_FeedbackGrid.Children)
            {
                DockedAnswerControl answerControl = child as DockedAnswerControl;

                if (answerControl == null)
                {
                    continue;
                }

                if (answerControl.ID == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
