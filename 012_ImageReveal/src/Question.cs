/*
 * Holds one quiz question's data as settable properties: its ID, subject number and name, question
 * text and image source, three answers each paired with an Image flag, and the correct answer
 * alongside a separate display form.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ImageReveal
{
    public	class Question
    {
        public string ID { get; set; }
        public int SubjectID { get; set; }
        public string Subject { get; set; }
        public bool ImageQuestion { get; set; }
        public string QuestionText { get; set; }
        public bool ImageAnswer1 { get; set; }
        public bool ImageAnswer2 { get; set; }
        public bool ImageAnswer3 { get; set; }
        public string Answer1 { get; set; }
        public string Answer2 { get; set; }
        public string Answer3 { get; set; }
        public string CorrectAnswer { get; set; }
        public string CorrectAnswerDisplay { get; set; }
        public string QuestionImageSource { get; set; } 
    }
}
