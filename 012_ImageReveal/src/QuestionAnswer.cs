/*
 * Pairs an answer identifier string with its answer value string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ImageReveal
{
    public	class QuestionAnswer
    {
        public string AnswerId { get; set; }
        public string AnswerValue { get; set; }
    }
}
