/*
 * Turns AnswerControl into a fixed 64-pixel tile for the answer panel. The constructor overrides
 * the base size and text settings before the base Loaded handler uses them, turns off movement,
 * and shows the text once loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace MultipleChoice {
    public class DockedAnswerControl : AnswerControl {

        public DockedAnswerControl(int id, AnswerModel model, int color) : base(id, model, color) 
        {
            WIDTH = 64;
            HEIGHT = 64;

            //smaller font size and margin as docked answer controls are displayed in 64x64 size
            ANSWERTEXT_MARGIN = 5.0;
            ANSWERTEXT_FONT_SIZE_LARGE = 9.0;
            ANSWERTEXT_FONT_SIZE_SMALL = 8.0;

            Width = WIDTH;
            Height = HEIGHT;
            IsRadialOrientEnabled = false;
            IsTranslateEnabled = false;
            IsRotateEnabled = false;
            IsScaleEnabled = false;
            m_IsDocked = true;

            Loaded += DockedAnswerControl_Loaded;
        }

        private void DockedAnswerControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs after the base Loaded handler, which was added first and has already
            // created the text block.
            ShowText();
        }

    }
}
