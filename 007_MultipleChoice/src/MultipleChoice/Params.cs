/*
 * Default text settings that QuestionControl reads when it builds the question text: wrapped
 * yellow text, size 15, at most 200 wide.
 */
using System.Windows.Media;
using System.Windows;

namespace MultipleChoice
{
    public class Params
    {
        public class QuestionControlFeedbackTextParams
        {
            public double FontSize = 15;
            public double MaxWidth = 200;
            public Thickness Margin = new Thickness(20);
            public TextWrapping TextWrapping = TextWrapping.Wrap;
            public Color Foreground = Colors.Yellow;
        }
    }
}
