/*
 * Edits one quiz question in place. The constructor snapshots the caller's question, fills the
 * text boxes, image slots and correct-answer options from it, and asks ContentManager to load each
 * image part; a Loaded callback then sets that slot's Source. Checkbox and image-picker handlers
 * write straight into the shared question, and CheckDataEntryStatus enables OK only when all four
 * texts are filled and an option is chosen. OK validates, saves the images, records the correct
 * answer and refreshes a list on the main page. Cancel copies the snapshot back. In hidden-image
 * mode the image checkboxes are hidden and OK refreshes the reveal image list instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Printing;
using System.Windows.Resources;
using libSMARTCustomization;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Documents;

namespace ImageReveal
{
    public partial class QuestionWindow : ChildWindow
    {
        /// <summary>
        /// Shared with the opener: the checkbox and picker handlers change the caller's question
        /// at once, and Cancel puts back the values it had when the window opened.
        /// </summary>
        public Question currentQuestion;
        /// <summary>
        /// A separate instance, so the snapshot is not the caller's object; Cancel copies it back
        /// over currentQuestion.
        /// </summary>
        private Question openedQuestion = new Question();
        /// <summary>
        /// Cast to MainPage in the constructor and in OK, so any other object type throws
        /// InvalidCastException there.
        /// </summary>
        private object opener;
        /// <summary>
        /// Chooses which branch OK runs and, in the constructor, whether the image checkboxes are
        /// shown.
        /// </summary>
        private bool hiddenImage;

        public QuestionWindow()
        {
            InitializeComponent();            
            
        }

        /// <summary>
        /// Opens the window for the given question. The opener is the main page; isHiddenImage
        /// switches the window to editing the hidden image.
        /// </summary>
        public QuestionWindow(Question selectedQuestion, object opener,  bool isHiddenImage)
            : this()
        {
            this.hiddenImage = isHiddenImage;
            this.opener = opener;
            currentQuestion = selectedQuestion;
            // The snapshot is taken before any handler can write into currentQuestion, so it holds
            // the values as opened.
            CopyQuestion(currentQuestion, openedQuestion);
            ContentManager cm = new ContentManager();

            // For an image part the text field holds the image's file name. That name is passed to
            // LoadImage and also kept in the hidden text box, so CheckDataEntryStatus sees it as
            // filled.
            if (currentQuestion.ImageQuestion)
            {
                cm.Loaded += delegate(object s, ContentEventArgs ev)
                {
                    // A cancelled or failed load leaves Source null, and OK then stops with "You
                    // must choose an image." until a picture is chosen.
                    if (!ev.Cancelled && ev.Error == null)
                    {


                        BitmapImage q = ev.Content as BitmapImage;
                        // If the content is not a BitmapImage, the as cast gives null and the slot
                        // stays empty, as for a failed load.
                        ImageQuestion.Source = q;



                    }

                };
                cm.LoadImage(currentQuestion.QuestionText);
                ChangeImage.Visibility = Visibility.Visible;
                TextQuestion.Visibility = Visibility.Collapsed;
                TextQuestion.Text = currentQuestion.QuestionText;
                CheckBox_ImageQuestion.IsChecked = currentQuestion.ImageQuestion;

            }
            else
            {
                TextQuestion.Text = currentQuestion.QuestionText;
            }


            if (currentQuestion.ImageAnswer1)
            {
                // Each image part gets its own ContentManager and handler, so the handler that
                // fills AnswerImageA is not attached to the manager used for the question image.
                cm = null;
                cm = new ContentManager();
                cm.Loaded += delegate(object s, ContentEventArgs ev)
                {
                    if (!ev.Cancelled && ev.Error == null)
                    {


                        BitmapImage aA = ev.Content as BitmapImage;
                        AnswerImageA.Source = aA;



                    }

                };
                cm.LoadImage(currentQuestion.Answer1);
                AnswerImageAButton.Visibility = Visibility.Visible;
                AnswerA.Visibility = Visibility.Collapsed;
                AnswerA.Text = currentQuestion.Answer1;
                CheckBox_ImageAnswer1.IsChecked = currentQuestion.ImageAnswer1;
            }
            else
            {
                AnswerA.Text = currentQuestion.Answer1;
            }

            if (currentQuestion.ImageAnswer2)
            {
                cm = null;
                cm = new ContentManager();
                cm.Loaded += delegate(object s, ContentEventArgs ev)
                {
                    if (!ev.Cancelled && ev.Error == null)
                    {


                        BitmapImage aB = ev.Content as BitmapImage;
                        AnswerImageB.Source = aB;


                    }

                };
                cm.LoadImage(currentQuestion.Answer2);
                AnswerImageBButton.Visibility = Visibility.Visible;
                AnswerB.Visibility = Visibility.Collapsed;
                AnswerB.Text = currentQuestion.Answer2;
                CheckBox_ImageAnswer2.IsChecked = currentQuestion.ImageAnswer2;
            }
            else
            {
                AnswerB.Text = currentQuestion.Answer2;
            }

            if (currentQuestion.ImageAnswer3)
            {
                cm = null;
                cm = new ContentManager();
                cm.Loaded += delegate(object s, ContentEventArgs ev)
                {
                    if (!ev.Cancelled && ev.Error == null)
                    {


                        BitmapImage aC = ev.Content as BitmapImage;
                        AnswerImageC.Source = aC;



                    }

                };
                cm.LoadImage(currentQuestion.Answer3);
                AnswerImageCButton.Visibility = Visibility.Visible;
                AnswerC.Visibility = Visibility.Collapsed;
                AnswerC.Text = currentQuestion.Answer3;
                CheckBox_ImageAnswer3.IsChecked = currentQuestion.ImageAnswer3;
            }
            else
            {
                AnswerC.Text = currentQuestion.Answer3;
            }

            // The correct answer is stored as "1", "2" or "3". Any other value, null included,
            // leaves every option unchecked, and OK then asks for an answer.
            if (currentQuestion.CorrectAnswer == "1")
            { AOption.IsChecked = true; }
            else if (currentQuestion.CorrectAnswer == "2")
            { BOption.IsChecked = true; }
            else if (currentQuestion.CorrectAnswer == "3")
            { COption.IsChecked = true; }
            MainPage mp = (MainPage)opener;
            // Hidden-image mode hides all four image checkboxes, so the image flags cannot change
            // while it is open.
            if (isHiddenImage)
            {
                this.Title = "Hidden Image";
                CheckBox_ImageAnswer1.Visibility = Visibility.Collapsed;
                CheckBox_ImageAnswer2.Visibility = Visibility.Collapsed;
                CheckBox_ImageAnswer3.Visibility = Visibility.Collapsed;
                CheckBox_ImageQuestion.Visibility = Visibility.Collapsed;
                this.QuestionWinInstructions.Text = mp.hiddenImgWinInst;

            }
            else
            {
                this.QuestionWinInstructions.Text = mp.questionWinInst;
            }

        }
        /// <summary>
        /// A click handler for the OK button.
        /// </summary>

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // A ContentManager is made up front for the question image; each answer image below
            // gets a new one.
            MainPage mp = (MainPage)opener;
            ContentManager cm = new ContentManager();
            if (!hiddenImage)
            {

                // IsChecked is a nullable bool, so this test matches only options that are
                // explicitly unchecked.
                if (AOption.IsChecked == false && BOption.IsChecked == false && COption.IsChecked == false)
                {
                    System.Windows.MessageBox.Show("You must select an answer.", "Error", MessageBoxButton.OK);
                    return;

                }

                // An image flag is set but no picture ever arrived, either from the load in the
                // constructor or from a picker.
                if ((currentQuestion.ImageQuestion && ImageQuestion.Source == null) ||
                    (currentQuestion.ImageAnswer1 && AnswerImageA.Source == null) ||
                    (currentQuestion.ImageAnswer2 && AnswerImageB.Source == null) ||
                    (currentQuestion.ImageAnswer3 && AnswerImageC.Source == null))
                {
                    System.Windows.MessageBox.Show("You must choose an image.", "Error", MessageBoxButton.OK);
                    return;
                }

                if (currentQuestion.ImageQuestion)
                {
                    // The save name is the file name minus its last four characters, e.g.
                    // "cat.jpg" gives "cat". A name shorter than four characters makes Substring
                    // throw ArgumentOutOfRangeException.
                    cm.Save(ImageQuestion.Source, currentQuestion.QuestionText.Substring(0, currentQuestion.QuestionText.Length - 4));
                    // The cache is keyed by the full file name, extension included, unlike the
                    // save name above.
                    mp.AddImageToCache((BitmapImage)ImageQuestion.Source, currentQuestion.QuestionText);

                }
                else
                {
                    // Text parts are copied from the boxes only here. Image parts already got
                    // their file name from the picker handlers.
                    currentQuestion.QuestionText = TextQuestion.Text;
                }
                if (currentQuestion.ImageAnswer1)
                {
                    cm = new ContentManager();
                    cm.Save(AnswerImageA.Source, currentQuestion.Answer1.Substring(0, currentQuestion.Answer1.Length - 4));
                    mp.AddImageToCache((BitmapImage)AnswerImageA.Source, currentQuestion.Answer1);
                }
                else
                {
                    currentQuestion.Answer1 = AnswerA.Text;
                }
                if (currentQuestion.ImageAnswer2)
                {
                    cm = new ContentManager();
                    cm.Save(AnswerImageB.Source, currentQuestion.Answer2.Substring(0, currentQuestion.Answer2.Length - 4));
                    mp.AddImageToCache((BitmapImage)AnswerImageB.Source, currentQuestion.Answer2);
                }
                else
                {
                    currentQuestion.Answer2 = AnswerB.Text;
                }
                if (currentQuestion.ImageAnswer3)
                {
                    cm = new ContentManager();
                    cm.Save(AnswerImageC.Source, currentQuestion.Answer3.Substring(0, currentQuestion.Answer3.Length - 4));
                    mp.AddImageToCache((BitmapImage)AnswerImageC.Source, currentQuestion.Answer3);
                }
                else
                {
                    currentQuestion.Answer3 = AnswerC.Text;
                }
                // CorrectAnswerDisplay copies the chosen answer after the answers were written
                // above, so it matches what was saved. For an image answer it is the file name.
                if (AOption.IsChecked == true)
                {
                    currentQuestion.CorrectAnswer = "1";
                    currentQuestion.CorrectAnswerDisplay = currentQuestion.Answer1;
                }
                else if (BOption.IsChecked == true)
                {
                    currentQuestion.CorrectAnswer = "2";
                    currentQuestion.CorrectAnswerDisplay = currentQuestion.Answer2;
                }
                else if (COption.IsChecked == true)
                {
                    currentQuestion.CorrectAnswer = "3";
                    currentQuestion.CorrectAnswerDisplay = currentQuestion.Answer3;
                }
                // Refreshes the main page's question list so the edited values show there before
                // the window closes.
                mp.UpdateQuestionListBinding(false);
                mp.QuestionList.UpdateLayout();
                this.DialogResult = true;
                return;

            }
            else
            {
                if (AOption.IsChecked == false && BOption.IsChecked == false && COption.IsChecked == false)
                {
                    System.Windows.MessageBox.Show("You must select an answer.", "Error", MessageBoxButton.OK);
                    return;

                }

                // Answer texts are written back only inside this branch, after the image is saved
                // under its trimmed name.
                if (currentQuestion.ImageQuestion)
                {
                    cm = new ContentManager();
                    cm.Save(ImageQuestion.Source, currentQuestion.QuestionText.Substring(0, currentQuestion.QuestionText.Length - 4));
                    currentQuestion.Answer1 = AnswerA.Text;
                    currentQuestion.Answer2 = AnswerB.Text;
                    currentQuestion.Answer3 = AnswerC.Text;
                    mp.AddImageToCache((BitmapImage)ImageQuestion.Source, currentQuestion.QuestionText);
                }

                // In this mode CorrectAnswerDisplay takes the Answer fields as they stand, which
                // hold the box texts only when the branch above ran.
                if (AOption.IsChecked == true)
                {
                    currentQuestion.CorrectAnswer = "1";
                    currentQuestion.CorrectAnswerDisplay = currentQuestion.Answer1;
                }
                else if (BOption.IsChecked == true)
                {
                    currentQuestion.CorrectAnswer = "2";
                    currentQuestion.CorrectAnswerDisplay = currentQuestion.Answer2;
                }
                else if (COption.IsChecked == true)
                {
                    currentQuestion.CorrectAnswer = "3";
                    currentQuestion.CorrectAnswerDisplay = currentQuestion.Answer3;
                }


                // Clearing DataContext first forces the bindings to re-read the list. Assigning
                // the same reference again would not count as a change.
                mp.RevealImageList.DataContext = null;
                mp.RevealImageList.DataContext = mp.revealImageList;

                this.DialogResult = true;
                return;
            }

        }

        /// <summary>
        /// A click handler for the Cancel button.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Restores every property from the snapshot. This undoes checkbox and picker changes
            // already written into the caller's question, since those took effect at once.
            CopyQuestion(openedQuestion, currentQuestion);
            this.DialogResult = false;
        }

        /// <summary>
        /// Copies each public property of Question through reflection by get then set; fields are
        /// not copied.
        /// </summary>
        private static void CopyQuestion(Question from, Question to)
        {
            foreach (var property in typeof(Question).GetProperties())
                property.SetValue(to, property.GetValue(from, null), null);
        }

        private void ChangeImage_Click(object sender, RoutedEventArgs e)
        {
            // An empty list leaves the question unchanged. With several images each one overwrites
            // the last, so the final one wins.
            List<BitmapImage> bmpList = ContentManager.LoadImageOpenFileDialog("All Image Files (*.jpg,*.png) | *.jpg;*.png", true);
            foreach (BitmapImage bmp in bmpList)
            {
                Image img = new Image();
                img.Source = bmp;
                ImageQuestion.Source = bmp;
                // The file name becomes the question text, which OK later uses both as the cache
                // key and, trimmed, as the save name.
                currentQuestion.QuestionText = ContentManager.GetFileName(bmp);
                TextQuestion.Text = currentQuestion.QuestionText;
                // Runs after the text box is updated so the new name counts as filled.
                CheckDataEntryStatus();

            }


        }

        /// <summary>
        /// Same as ChangeImage_Click, but for answer A, with the file name stored in Answer1.
        /// </summary>
        private void AnswerImageAButton_Click(object sender, RoutedEventArgs e)
        {
            List<BitmapImage> bmpList = ContentManager.LoadImageOpenFileDialog("All Image Files (*.jpg,*.png) | *.jpg;*.png", true);
            foreach (BitmapImage bmp in bmpList)
            {
                Image img = new Image();
                img.Source = bmp;
                AnswerImageA.Source = bmp;
                currentQuestion.Answer1 = ContentManager.GetFileName(bmp);
                AnswerA.Text = currentQuestion.Answer1;
                CheckDataEntryStatus();
            }

        }
        /// <summary>
        /// Same as ChangeImage_Click, but for answer B, with the file name stored in Answer2.
        /// </summary>
        private void AnswerImageBButton_Click(object sender, RoutedEventArgs e)
        {
            List<BitmapImage> bmpList = ContentManager.LoadImageOpenFileDialog("All Image Files (*.jpg,*.png) | *.jpg;*.png", true);
            foreach (BitmapImage bmp in bmpList)
            {
                Image img = new Image();
                img.Source = bmp;
                AnswerImageB.Source = bmp;
                currentQuestion.Answer2 = ContentManager.GetFileName(bmp);
                AnswerB.Text = currentQuestion.Answer2;
                CheckDataEntryStatus();
            }
        }
        /// <summary>
        /// Same as ChangeImage_Click, but for answer C, with the file name stored in Answer3.
        /// </summary>
        private void AnswerImageCButton_Click(object sender, RoutedEventArgs e)
        {
            List<BitmapImage> bmpList = ContentManager.LoadImageOpenFileDialog("All Image Files (*.jpg,*.png) | *.jpg;*.png", true);
            foreach (BitmapImage bmp in bmpList)
            {
                Image img = new Image();
                img.Source = bmp;
                AnswerImageC.Source = bmp;
                currentQuestion.Answer3 = ContentManager.GetFileName(bmp);
                AnswerC.Text = currentQuestion.Answer3;
                CheckDataEntryStatus();
            }

        }

        /// <summary>
        /// Only the flag and the visible control change. QuestionText keeps any typed text until an
        /// image is picked, and OK refuses while the image slot is empty.
        /// </summary>
        private void CheckBox_ImageQuestion_Checked(object sender, RoutedEventArgs e)
        {
            ChangeImage.Visibility = Visibility.Visible;
            TextQuestion.Visibility = Visibility.Collapsed;
            currentQuestion.ImageQuestion = true;
        }

        /// <summary>
        /// The box may still hold a picked file name; selecting it all lets typing replace it.
        /// </summary>
        private void CheckBox_ImageQuestion_Unchecked(object sender, RoutedEventArgs e)
        {
            ChangeImage.Visibility = Visibility.Collapsed;
            TextQuestion.Visibility = Visibility.Visible;
            currentQuestion.ImageQuestion = false;
            TextQuestion.Focus();
            TextQuestion.SelectAll();


        }

        /// <summary>
        /// Like the question checkbox, this sets only the flag and visibility for answer A.
        /// </summary>
        private void CheckBox_ImageAnswer1_Checked(object sender, RoutedEventArgs e)
        {
            AnswerImageAButton.Visibility = Visibility.Visible;
            AnswerA.Visibility = Visibility.Collapsed;
            currentQuestion.ImageAnswer1 = true;
        }

        /// <summary>
        /// Like unchecking the question checkbox, this returns answer A to text entry with its old
        /// text selected.
        /// </summary>
        private void CheckBox_ImageAnswer1_Unchecked(object sender, RoutedEventArgs e)
        {
            AnswerImageAButton.Visibility = Visibility.Collapsed;
            AnswerA.Visibility = Visibility.Visible;
            currentQuestion.ImageAnswer1 = false;
            AnswerA.Focus();
            AnswerA.SelectAll();
        }

        /// <summary>
        /// Sets the image flag and visibility for answer B.
        /// </summary>
        private void CheckBox_ImageAnswer2_Checked(object sender, RoutedEventArgs e)
        {
            AnswerImageBButton.Visibility = Visibility.Visible;
            AnswerB.Visibility = Visibility.Collapsed;
            currentQuestion.ImageAnswer2 = true;
        }

        /// <summary>
        /// Returns answer B to text entry with its old text selected.
        /// </summary>
        private void CheckBox_ImageAnswer2_Unchecked(object sender, RoutedEventArgs e)
        {
            AnswerImageBButton.Visibility = Visibility.Collapsed;
            AnswerB.Visibility = Visibility.Visible;
            currentQuestion.ImageAnswer2 = false;
            AnswerB.Focus();
            AnswerB.SelectAll();
        }

        /// <summary>
        /// Sets the image flag and visibility for answer C.
        /// </summary>
        private void CheckBox_ImageAnswer3_Checked(object sender, RoutedEventArgs e)
        {
            AnswerImageCButton.Visibility = Visibility.Visible;
            AnswerC.Visibility = Visibility.Collapsed;
            currentQuestion.ImageAnswer3 = true;
        }

        /// <summary>
        /// Returns answer C to text entry with its old text selected.
        /// </summary>
        private void CheckBox_ImageAnswer3_Unchecked(object sender, RoutedEventArgs e)
        {
            AnswerImageCButton.Visibility = Visibility.Collapsed;
            AnswerC.Visibility = Visibility.Visible;
            currentQuestion.ImageAnswer3 = false;
            AnswerC.Focus();
            AnswerC.SelectAll();

        }

        /// <summary>
        /// OK is enabled only when all four boxes are non-empty and an option is explicitly
        /// checked.
        /// </summary>
        private void CheckDataEntryStatus()
        {
            // Hidden boxes still count here; an image part passes once its file name has been
            // placed in the box.
            if (TextQuestion.Text == string.Empty || AnswerA.Text == string.Empty ||
                AnswerB.Text == string.Empty || AnswerC.Text == string.Empty)
            {
                OKButton.IsEnabled = false;
                return;
            }

            if (AOption.IsChecked == true || BOption.IsChecked == true || COption.IsChecked == true)
            {
                OKButton.IsEnabled = true;
                return;

            }
            else
            {
                OKButton.IsEnabled = false;
                return;
            }
        }

        /// <summary>
        /// Any text edit re-runs the check, so clearing a box disables OK at once.
        /// </summary>
        private void QuestionInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckDataEntryStatus();
        }

        /// <summary>
        /// Choosing an option re-runs the check so OK can turn on.
        /// </summary>
        private void Answer_Option_Checked(object sender, RoutedEventArgs e)
        {
            CheckDataEntryStatus();
        }

    }
}
