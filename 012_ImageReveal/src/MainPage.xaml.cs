/*
 * Edits the content of a quiz game that is stored as XML files: a list of subjects, a question set
 * for each subject, a set of hidden "reveal" images that each have three answers, and a
 * configuration holding instruction text, a background choice and an intro sound. Tab handlers
 * call ContentManager.LoadXml, and its Loaded callbacks parse the XML with LINQ to XML into
 * Subject, Question and Sound objects held in observable collections. Questions are kept per
 * subject in question_cache, keyed by subject ID, and referenced images are kept in image_cache.
 * Saving is a chain: SaveConfiguration writes config.xml, then SaveRevealImages writes
 * GameImages.xml, then SaveSubjects writes Subjects.xml, then SaveSubjectQuestions writes one
 * SubjectN.xml per subject. totalActive and IsDirty are shared state that many handlers update;
 * IsDirty is cleared only when the question files save successfully.
 */
using libSMARTCustomization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Collections.ObjectModel;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ImageReveal
{
    public partial class MainPage : UserControl
    {

        /// <summary>
        /// The subject row last chosen in SubjectList. Its ID is the key into question_cache for
        /// adding, removing and numbering questions, so those paths need it to be set.
        /// </summary>
        public Subject selectedSubject = null;
        /// <summary>
        /// Remembered so SaveSubjectQuestions can put the grid back on this row when it sends the
        /// user back to fix an empty subject name.
        /// </summary>
        public int selectedSubjectIndex = 0;
        /// <summary>
        /// Shared by both editors. It is set by question list selection and EditQuestionRow, and
        /// also by EditImageRow to a reveal image. SetPreview and the AnswersList handlers read
        /// whatever it holds at the time.
        /// </summary>
        public Question selectedQuestion = null;
        public int selectedQuestionIndex = 0;
        /// <summary>
        /// The reveal image that EditImageRow passes to QuestionWindow.
        /// </summary>
        public Question selectedRevealImage = null;
        public int selectedRevealImageIndex = 0;


        /// <summary>
        /// Subjects in display order. That order also sets the positional ids written to
        /// Subjects.xml and the numbers of the SubjectN.xml files.
        /// </summary>
        public ObservableCollection<Subject> subjectList = new ObservableCollection<Subject>();

        /// <summary>
        /// Hidden images reuse the Question type. QuestionText holds the image path, which is
        /// written as the "path" attribute.
        /// </summary>
        public ObservableCollection<Question> revealImageList = new ObservableCollection<Question>();
        /// <summary>
        /// Sounds read from config.xml. SaveConfiguration writes them back with ids renumbered by
        /// position.
        /// </summary>
        public ObservableCollection<Sound> soundList = new ObservableCollection<Sound>();

        /// <summary>
        /// Help text for the hidden-image editing window, built in MainPage_Loaded.
        /// </summary>
        public string hiddenImgWinInst = "";
        /// <summary>
        /// Help text for the question editing window, built in MainPage_Loaded.
        /// </summary>
        public string questionWinInst = "";
        /// <summary>
        /// Rebuilt for each subject inside the SaveSubjectQuestions loop; only the document for the
        /// last subject remains afterwards.
        /// </summary>
        XDocument xmlQuestions;

        /// <summary>
        /// Set by nearly every edit handler. It is cleared in the constructor and after
        /// SaveSubjectQuestions reports success.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Keyed by the file name that ContentManager reports as ContentFileName. A later load of
        /// the same name replaces the earlier bitmap.
        /// </summary>
        private Dictionary<string, BitmapImage> image_cache = new Dictionary<string, BitmapImage>(); 

        /// <summary>
        /// One collection per subject ID. Subjects_Loaded and cmdAddSubject create entries and
        /// cmdRemoveSubject removes them. SaveSubjectQuestions indexes this dictionary for every
        /// subject in subjectList.
        /// </summary>
        private Dictionary<int, ObservableCollection<Question>> question_cache = 
            new Dictionary<int, ObservableCollection<Question>>();

       
        /// <summary>
        /// Gives a 200 ms window in which a second click counts as a double click (see
        /// TextBlock_MouseLeftButtonDown).
        /// </summary>
        private DispatcherTimer _doubleClickTimer;

        public Sound currentSound;
        /// <summary>
        /// Number of subjects flagged Active. Subjects_Loaded, cmdAddSubject, cmdRemoveSubject and
        /// CheckBox_Click keep it in step, and the limit checked against it is 3.
        /// </summary>
        int totalActive = 0;
        /// <summary>
        /// Set when the name box is edited or loses focus. SubjectList_CellEditEnded runs its
        /// duplicate-name check only while this is true, and resets it afterwards.
        /// </summary>
        bool subjectTextChanged = false;
        /// <summary>
        /// The name a subject had before editing began, captured in SubjectList_BeginningEdit. A
        /// rejected duplicate name is put back to this value.
        /// </summary>
        private string currentSubjectName = "";

        /// <summary>
        /// The timer is created here but not started; clicks start it, and its Tick stops it after
        /// one interval.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            _doubleClickTimer = new DispatcherTimer();
            // Days, hours, minutes, seconds, milliseconds: 200 ms is the double-click window.
            _doubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            _doubleClickTimer.Tick += DoubleClick_Timer;
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
            IsDirty = false;
            
        }

        /// <summary>
        /// Builds the two instruction strings for the editing windows and selects the first
        /// background option.
        /// </summary>
        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {

            StringBuilder sb = new StringBuilder("To select a hidden image, click the image below or click the button labeled 'Click here to select an image'. ");
            sb.Append("Type the answers for the hidden image in the fields below. After you have selected your hidden image " );
            sb.Append("and entered your answers, check the correct answer below. The Save button will be enabled if all the information has been entered/selected.");
            
            hiddenImgWinInst = sb.ToString();

            sb = new StringBuilder("Type in the fields below to create questions and answers. For image based ");
            sb.Append(" questions or answers, check the boxes above the field. After you have checked the boxes, click the image area and add an image. ");
            sb.Append("After you have written your questions and answers or loaded your images, check the correct answer below. The Save button will be enabled if all the information has been entered/selected.");
            
            questionWinInst = sb.ToString();
            sb = null;
            AnswerOptions.SelectedIndex = 0; 
           
        }


      

        /// <summary>
        /// Inserts or overwrites by file name, so caching the same file twice never throws a
        /// duplicate-key exception.
        /// </summary>
        public void AddImageToCache(BitmapImage img, string filename)
        {
            if (image_cache.ContainsKey(filename))
                image_cache[filename] = img;
            else
                image_cache.Add(filename, img);
        }

        /// <summary>
        /// Returns null when the file name has not been cached, whether because its load has not
        /// completed or because it failed.
        /// </summary>
        public BitmapImage GetImageFromCache(string filename)
        {
            if (image_cache == null)
                return null;
                
            if (image_cache.ContainsKey(filename))
                return image_cache[filename];
            else
                return null;
        }
        /// <summary>
        /// Records the chosen subject and enables the row buttons. It then binds QuestionList to
        /// that subject's cached questions and selects the first question, which in turn drives the
        /// preview.
        /// </summary>
        private void SubjectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (SubjectList.SelectedIndex != -1)
                {
                    selectedSubjectIndex = SubjectList.SelectedIndex;
                    selectedSubject = (Subject)SubjectList.SelectedItem;
                    // A subject with an empty name can be removed but cannot receive questions
                    // until it is named.
                    if (selectedSubject.Name.Length == 0)
                    {
                        cmdAddRow.IsEnabled = false;
                        cmdRemoveRow.IsEnabled = false;
                        cmdRemoveSubject.IsEnabled = true;
                    }
                    else
                    {
                        cmdAddRow.IsEnabled = true;
                        cmdRemoveRow.IsEnabled = true;
                        cmdRemoveSubject.IsEnabled = true;
                    }

                    // Passing false leaves SubjectList's binding alone. The true path rebinds the
                    // grid and has to save and restore its selected index around that.
                    UpdateQuestionListBinding(false);

                // Selecting index 0 raises QuestionList_SelectionChanged, so the preview shows the
                // first question straight away.
                if ((QuestionList.ItemsSource as ObservableCollection<Question>).Count > 0)
                    QuestionList.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // Any failure here appears as a queued alert rather than stopping the page.
                displayStatusMessage("Error retrieving questions information. " + ex.Message, 0L, MessageAlert.messageType.ERROR);
            }
        }

        /// <summary>
        /// Parses Subjects.xml into Subject objects and recounts active subjects. For each named
        /// subject it creates an empty question collection and requests that subject's question
        /// file, which Questions_Loaded fills in.
        /// </summary>
        private void Subjects_Loaded(object sender, libSMARTCustomization.ContentEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
                return;

            XDocument doc = e.Content as XDocument;
            if (doc == null)
                return;

            // The count is rebuilt from the file alone, so counting from earlier edits is
            // discarded on reload.
            totalActive = 0;
            // Convert the response to a usable structure
            var items = from subject in doc.Root.Descendants("subject")
                        select new Subject
                        {
                            // An explicit int or bool conversion of a missing XAttribute throws,
                            // while a string conversion gives null. Every subject element
                            // therefore needs id and Active, but Name and Count may be absent.
                            ID = (int)(subject.Attribute("id")),
                            Name = (string)(subject.Attribute("Name")),
                            Count = (string)(subject.Attribute("Count")),
                            Active = (bool)(subject.Attribute("Active"))
                        };

            SubjectList.SelectedIndex = -1;

            // A single manager serves all subject files. Questions_Loaded works out which subject
            // a result belongs to from its file name.
            ContentManager cm = new ContentManager();
            cm.Loaded += Questions_Loaded;
            foreach (var x in items)
            {
                // Active subjects with an empty name are counted here even though the next check
                // skips adding them.
                if (x.Active)
                    totalActive++;
                // Add them to a collection
                if (x.Name != "")
                {
                    subjectList.Add(x);
                    // The cache entry must exist before the file load is requested, because
                    // Questions_Loaded adds a question only when its subject ID is already a key.
                    // Assigning the entry also replaces any stale collection left from an earlier
                    // load.
                    question_cache[x.ID] = new ObservableCollection<Question>();
                    // For example, subject ID 2 requests "Subject2.xml".
                    cm.LoadXml("Subject" + x.ID + ".xml");
                }
            }

            // Rebinding the grid makes it show the newly added subjects.
            UpdateSubjectListBinding();
        }

        /// <summary>
        /// Handles one SubjectN.xml file. It recovers N from the file name, parses the questions
        /// into that subject's cache entry, and requests every image that a question or answer
        /// refers to.
        /// </summary>
        void Questions_Loaded(object sender, ContentEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
                return;

            int subjectID = 0;
            
            // TrimStart and TrimEnd remove any run of the listed characters, not the literal word.
            // For "Subject12.xml", TrimStart leaves "12.xml" and TrimEnd removes '.', 'x', 'm' and
            // 'l', leaving "12".
            string temp = e.ContentFileName.TrimStart("Subject".ToCharArray());            
            temp = temp.TrimEnd(".xml".ToCharArray());
            // This parse sits outside the try block, so a file name that does not reduce to digits
            // throws a FormatException out of the handler.
            subjectID = Int32.Parse(temp);

            XDocument doc = e.Content as XDocument;
            if (doc == null)
                return;

            try
            {
                // CorrectAnswer holds "1", "2" or "3", and CorrectAnswerDisplay copies the
                // matching answer text. For example, CorrectAnswer "2" with Ans2 "Paris" gives
                // "Paris". Any other value gives an empty display string.
                var items = from question in doc.Root.Descendants("question")
                            select new Question
                            {
                                ID = question.Attribute("id").Value,
                                SubjectID = subjectID,
                                ImageQuestion = (bool)(question.Attribute("ImageQuestion")),
                                QuestionText = (string)(question.Attribute("Question")),
                                ImageAnswer1 = (bool)(question.Attribute("ImageAns1")),
                                ImageAnswer2 = (bool)(question.Attribute("ImageAns2")),
                                ImageAnswer3 = (bool)(question.Attribute("ImageAns3")),
                                Answer1 = (string)(question.Attribute("Ans1")),
                                Answer2 = (string)(question.Attribute("Ans2")),
                                Answer3 = (string)(question.Attribute("Ans3")),
                                CorrectAnswer = (string)(question.Attribute("CorrectAnswer")),
                                CorrectAnswerDisplay = (string)(question.Attribute("CorrectAnswer")) == "1" ?
                                (string)(question.Attribute("Ans1")) :
                                (string)(question.Attribute("CorrectAnswer")) == "2" ?
                                (string)(question.Attribute("Ans2")) :
                                (string)(question.Attribute("CorrectAnswer")) == "3" ?
                                (string)(question.Attribute("Ans3")) :
                                string.Empty
                            };


                // Image results are cached under their file name as they arrive, so later lookups
                // through GetImageFromCache can find them.
                ContentManager cm = new ContentManager();
                cm.Loaded += new ContentManager.ContentEventHandler((object s, ContentEventArgs ev) =>
                    {
                        if (!ev.Cancelled && ev.Error == null)
                        {
                            BitmapImage img = ev.Content as BitmapImage;
                            AddImageToCache(img, ev.ContentFileName);
                        }
                    });
                // The LINQ query runs lazily here, so attribute conversion errors are thrown
                // during this loop and are caught below.
                foreach (var x in items)
                {
                    // Add them to a collection
                    if (question_cache.ContainsKey(x.SubjectID))
                    {
                        question_cache[x.SubjectID].Add(x);
                        // When an image flag is set, the matching text field holds an image file
                        // name rather than text, so that name is loaded.
                        if (x.ImageQuestion)
                            cm.LoadImage(x.QuestionText);
                        if (x.ImageAnswer1)
                            cm.LoadImage(x.Answer1);
                        if (x.ImageAnswer2)
                            cm.LoadImage(x.Answer2);
                        if (x.ImageAnswer3)
                            cm.LoadImage(x.Answer3);
                    }
                }

                // true also rebinds the subject grid, because each subject's question Count
                // changes as its file arrives.
                UpdateQuestionListBinding(true);
                    
            }
            catch (Exception ex)
            {
                displayStatusMessage("Error retrieving questions information. " + ex.Message, 0L, MessageAlert.messageType.ERROR);
            }
        }

        /// <summary>
        /// Parses GameImages.xml into revealImageList. The "path" attribute goes into QuestionText
        /// and ImageQuestion comes from the file. Each image is requested and cached, and the list
        /// is rebound whenever an image arrives.
        /// </summary>
        private void RevealImages_Loaded(object sender, libSMARTCustomization.ContentEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
                return;

            XDocument doc = e.Content as XDocument;
            if (doc == null)
                return;

            try
            {

                // Convert the response to a usable structure
                var items = from question in doc.Root.Descendants("image")
                            select new Question
                            {
                                ID = question.Attribute("id").Value,
                                ImageQuestion = (bool)(question.Attribute("ImageQuestion")),
                                QuestionText = (string)(question.Attribute("path")),
                                Answer1 = (string)(question.Attribute("Ans1")),
                                Answer2 = (string)(question.Attribute("Ans2")),
                                Answer3 = (string)(question.Attribute("Ans3")),
                                CorrectAnswer = (string)(question.Attribute("CorrectAnswer")),
                                CorrectAnswerDisplay = (string)(question.Attribute("CorrectAnswer")) == "1" ?
                                (string)(question.Attribute("Ans1")) :
                                (string)(question.Attribute("CorrectAnswer")) == "2" ?
                                (string)(question.Attribute("Ans2")) :
                                (string)(question.Attribute("CorrectAnswer")) == "3" ?
                                (string)(question.Attribute("Ans3")) :
                                string.Empty
                            };

                // The list is cleared again here because the tab handler's clear happens before
                // the asynchronous result comes back.
                revealImageList.Clear();
                ContentManager cm = new ContentManager();
               
                foreach (var x in items)
                {
                    revealImageList.Add(x);
                    // A handler is added to the same manager on every pass. When that manager
                    // raises Loaded, every handler attached so far runs, and each one caches the
                    // image and rebinds the list.
                    cm.Loaded += new ContentManager.ContentEventHandler((object s, ContentEventArgs ev) =>
                        {
                            if (!ev.Cancelled && ev.Error == null)
                            {
                                BitmapImage img = ev.Content as BitmapImage;
                                AddImageToCache(img, ev.ContentFileName);
                                // Reassigning the same collection would not refresh the binding,
                                // so clearing DataContext first forces the item templates to
                                // rebind and pick up the newly cached image.
                                RevealImageList.DataContext = null;
                                RevealImageList.DataContext = revealImageList;
                            }
                        });
                    cm.LoadImage(x.QuestionText);                   

                }
            }
            catch (Exception ex)
            {
                displayStatusMessage("Error retrieving reveal images. " + ex.Message, 0L, MessageAlert.messageType.ERROR);
            }
        }

        /// <summary>
        /// Appends a blank question with the next free ID to the selected subject, selects it, and
        /// opens the edit window in creating mode. If that window closes with a false result,
        /// EditQuestionRow removes the question again.
        /// </summary>
        private void cmdAddRow_Click(object sender, RoutedEventArgs e)
        {
            // The guard stops only when both no row is selected and no subject is remembered. A
            // remembered subject is enough to add to.
            if (SubjectList.SelectedIndex == -1 && selectedSubject == null)
            {
                displayStatusMessage("Please select a subject first.", 0L, MessageAlert.messageType.ERROR);
                return;
            }
            IsDirty = true;


            // Add a new blank question to the list
            Question question = new Question();
            // The ID is one more than the highest numeric ID already in this subject. For example,
            // if the IDs are "1", "2" and "5", the new ID is "6".
            question.ID = GenerateNewQuestionID();
            question.QuestionText = "";
            question.ImageQuestion = false;
            question.Answer1 = "";
            question.Answer2 = "";
            question.Answer3 = "";
            question.CorrectAnswer = "";

            // Each new question goes on the end of the collection, which the next two steps rely
            // on to find it.
            question_cache[selectedSubject.ID].Add(question);
            UpdateQuestionListBinding(true);

            // Open edit question window for newly created question
            QuestionList.SelectedIndex = question_cache[selectedSubject.ID].Count - 1;
            EditQuestionRow(true);
        }
      

        /// <summary>
        /// Starts the save chain at the configuration; reveal images, subjects and question files
        /// follow in that order.
        /// </summary>
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            
            SaveConfiguration();

        }

        /// <summary>
        /// Writes Subjects.xml, giving each subject a positional id, unless a subject name is blank
        /// or more than 3 subjects are active. Only after a successful write does it go on to
        /// SaveSubjectQuestions. The grid is rebound however the method ends.
        /// </summary>
        public void SaveSubjects()
        {
            bool isEmptySubject = false;
            Subject subj;
            for (int i = 0; i < subjectList.Count; i++)
            {
                subj = subjectList.ElementAt(i);
                // Trim means a name made only of spaces counts as empty.
                if (subj.Name.Trim().Length == 0)
                {
                    isEmptySubject = true;
                    break;
                }
                               
            }

            if (isEmptySubject == true)
            {
                cmdAddRow.IsEnabled = false;
                displayStatusMessage("One of the subjects contain an empty name. Information was not saved.", 0L, MessageAlert.messageType.ERROR);
                return;
            }
            try
            {
                XDocument xdoc = new XDocument();

                XElement subjectsElement = new XElement("subjects");
                xdoc.Add(subjectsElement);

                for (int i = 0; i < subjectList.Count; i++)
                {
                    subj = subjectList.ElementAt(i);

                    XElement columnElement = new XElement("subject");
                    // Ids are renumbered by position. For example, subjects with IDs 1 and 4 are
                    // written as ids 1 and 2.
                    columnElement.SetAttributeValue("id", i + 1);
                    columnElement.SetAttributeValue("Name", subj.Name);
                    columnElement.SetAttributeValue("Count", subj.Count);
                    columnElement.SetAttributeValue("Active", subj.Active);


                    subjectsElement.Add(columnElement);
                }

                // This limit is checked after the document is built. When it is exceeded, nothing
                // is written and the question files are not saved either.
                if (totalActive > 3)
                {
                    displayStatusMessage("You can only select 3 active subjects at a time. The data was not saved.", 0L, MessageAlert.messageType.ERROR);
                }
                else
                {
                // Publish to the Subjects.xml file
                ContentManager cm = new ContentManager();

                // ContentManager.Save reports failure by returning false, and in that case the
                // question files are not attempted.
                bool result = cm.Save(xdoc, "Subjects.xml");
                if (!result)
                    displayStatusMessage("Error saving your data. Please try again.  Otherwise, contact your administrator.", 0L, MessageAlert.messageType.ERROR);
                else
                    SaveSubjectQuestions();
                }
            }
            catch (Exception ex)
            {
                displayStatusMessage("Error saving data. Please try again.  Otherwise, contact your administrator. " + ex.Message, 0L, MessageAlert.messageType.ERROR);
            }
            finally
            {
                // The grid is rebound even after an error, so it shows any Count values changed
                // during saving.
                UpdateSubjectListBinding();
            }
        }

        /// <summary>
        /// Writes one SubjectN.xml per subject, numbered by position to match SaveSubjects. It
        /// counts the questions written so it can warn when there are too few for a game. It clears
        /// IsDirty only if every file saved.
        /// </summary>
        public void SaveSubjectQuestions()
        {
            // With no subjects it shows a message and returns without writing anything.
            if(subjectList.Count == 0)
            {
                displayStatusMessage("No subjects will be saved", 0L, MessageAlert.messageType.ERROR);
                return;
            }

            bool isEmptySubject = false;
            Subject subj;
            for (int i = 0; i < subjectList.Count; i++)
            {
                subj = subjectList.ElementAt(i);
                if (subj.Name.Trim().Length == 0)
                {
                    isEmptySubject = true;
                    break;
                }

            }
            if (isEmptySubject == true)
            {
                cmdAddRow.IsEnabled = false;
                displayStatusMessage("One of the subjects contain an empty name.  Please correct it and try again.", 0L, MessageAlert.messageType.ERROR);
                // Selects the remembered subject again, moves to column 1 and starts an edit, so
                // the user lands on the name cell that needs fixing.
                SubjectList.SelectedIndex = selectedSubjectIndex;
                SubjectList.CurrentColumn = SubjectList.Columns[1];
                SubjectList.Focus();
                SubjectList.BeginEdit();
                return;
            }

            // A running total of questions written across all subjects, compared with the
            // game-size thresholds after the loop.
            int questionID = 0;
            try
            {
               
                // Publish to the Subject xml files
                ContentManager cm = new ContentManager();

                bool result = true;
                int subjectIndex = 0;

                
                // ToDictionary throws an ArgumentException if two subjects share an ID, and a
                // KeyNotFoundException if a subject has no cache entry. Either one ends in the
                // catch below, with no further files written.
                foreach (var item in subjectList.ToDictionary(s => s.ID, s => question_cache[s.ID])) 
                {
                    xmlQuestions = new XDocument();

                    XElement QuestionsElement = new XElement("questions");
                    xmlQuestions.Add(QuestionsElement);

                    Question question;
                    for (int i = 0; i < question_cache[item.Key].Count; i++)
                    {
                        question = question_cache[item.Key].ElementAt(i);
                        // Only questions whose text is null are skipped; an empty string is still
                        // written. The id stays at i + 1, so a skipped second question leaves ids
                        // 1 and 3.
                        if (question.QuestionText != null)
                        {
                            XElement questionElement = new XElement("question");
                            questionElement.SetAttributeValue("id", i + 1);
                            questionElement.SetAttributeValue("ImageQuestion", question.ImageQuestion);
                            questionElement.SetAttributeValue("Question", question.QuestionText);
                            questionElement.SetAttributeValue("Ans1", question.Answer1);
                            questionElement.SetAttributeValue("Ans2", question.Answer2);
                            questionElement.SetAttributeValue("Ans3", question.Answer3);
                            questionElement.SetAttributeValue("ImageAns1", question.ImageAnswer1);
                            questionElement.SetAttributeValue("ImageAns2", question.ImageAnswer2);
                            questionElement.SetAttributeValue("ImageAns3", question.ImageAnswer3);
                            questionElement.SetAttributeValue("CorrectAnswer", question.CorrectAnswer);

                            QuestionsElement.Add(questionElement);
                            questionID++;
                        }
                    }

                    // The file number is this loop's position in subjectList, not the dictionary
                    // key, as SaveSubjects writes subject ids as positions too (i + 1).
                    subjectIndex++;
                    // One failed file marks the result false, but the loop still tries to save the
                    // remaining subjects.
                    if (!cm.Save(xmlQuestions, "Subject" + subjectIndex + ".xml"))
                        result = false;

                }
                // Totals under 6 get the short-game warning and totals from 6 to 11 get the
                // long-game warning. For example, 8 questions gives the long-game warning and 12
                // or more gives none.
                if (questionID < 6)
                {
                    displayStatusMessage("Warning: There are not enough questions in the content for a short game. Consider adding more questions and re-saving your content.", 0L, MessageAlert.messageType.ERROR);
                }
                else if (questionID < 12)
                {
                    displayStatusMessage("Warning: There are not enough questions in the content for a long game. Consider adding more questions and re-saving your content.", 0L, MessageAlert.messageType.ERROR);

                }

                // The failure alert is sent with display time 10 and NOTIFICATION type, while the
                // success alert uses 0 and ERROR type.
                if (!result)
                    displayStatusMessage("Error saving subject information. Please try again.  Otherwise, contact your adminitrator.", 10L, MessageAlert.messageType.NOTIFICATION);
                else
                {
                    // The only place outside the constructor where IsDirty goes back to false.
                    IsDirty = false;
                    displayStatusMessage("Content has been successfully saved.", 0L, MessageAlert.messageType.ERROR);
                }
            }
            catch (Exception ex)
            {
                displayStatusMessage("Error saving data. Please try again.  Otherwise, contact your adminitrator. " + ex.Message, 0L, MessageAlert.messageType.ERROR);
            }
            finally
            {
                UpdateSubjectListBinding();
            } 
        }

        /// <summary>
        /// The head of the chain of alerts, shared by every MainPage instance because it is static.
        /// </summary>
        private static MessageAlert lastMessage = null;

        /// <summary>
        /// Shows the alert straight away when no alert is open. Otherwise it hands the new alert to
        /// the open one through AddAWindow. When an alert closes, lastMessage moves to that alert's
        /// NextWindow, so queued alerts take over the head one after another.
        /// </summary>
        private void displayStatusMessage(string messageText, long displayFor, MessageAlert.messageType messageType)
        {
            var message = new MessageAlert(messageText, (int)messageType, displayFor);

            if (lastMessage == null || lastMessage.IsClosed)
            {
                lastMessage = message;
                message.Show();
            }
            else
            {
                lastMessage.AddAWindow(message);
            }
            // Each alert moves the chain on to its own next alert when it closes.
            message.Closed += (s, e) =>
            {
                lastMessage = message.NextWindow;
            };
        }

        /// <summary>
        /// Keeps selectedQuestion in step with the list, including null when nothing is selected,
        /// and redraws the preview either way.
        /// </summary>
        private void QuestionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (QuestionList.SelectedIndex != -1)
            {
                cmdRemoveRow.IsEnabled = true;
               selectedQuestion = (Question)QuestionList.SelectedItem;
            }
            else
                selectedQuestion = null;

            // SetPreview treats a null question as the empty state, so it is also called after a
            // deselection.
            SetPreview();
        }

        /// <summary>
        /// Fills the preview pane with the selected question and its three answers, each shown as
        /// text or as an image. Images are loaded again through ContentManager rather than taken
        /// from image_cache. Each image element is assigned when its load completes, while
        /// visibility switches at once. Any exception leaves the preview partly updated.
        /// </summary>
        void SetPreview()
        {
            if (selectedQuestion == null)
            {
                PreviewAnswerA.Text = "";
                PreviewAnswerB.Text = "";
                PreviewAnswerC.Text = "";
                PreviewAnswerImageA.Source = null;
                PreviewAnswerImageB.Source = null;
                PreviewAnswerImageC.Source = null;
                PreviewImageQuestion.Source = null;
                // The null branch resets text and images but leaves visibility as the last
                // question set it.
                PreviewTextQuestion.Text = "You are seeing this text because you have not selected a question.";

            }
            else
            {
                try
                {
                    ContentManager cm = new ContentManager();
                    if (selectedQuestion.ImageQuestion)
                    {
                        cm.Loaded += new ContentManager.ContentEventHandler((object s, ContentEventArgs ev) =>
                            {
                                if (!ev.Cancelled && ev.Error == null)
                                {
                                    BitmapImage img = ev.Content as BitmapImage;
                                    PreviewImageQuestion.Source = img;
                                }
                            });
                        // The image appears only when the Loaded callback runs; the visibility
                        // switch below happens at once.
                        cm.LoadImage(selectedQuestion.QuestionText);
                        PreviewImageQuestion.Visibility = Visibility.Visible;
                        PreviewTextQuestion.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        PreviewTextQuestion.Text = selectedQuestion.QuestionText;
                        PreviewImageQuestion.Visibility = Visibility.Collapsed;
                        PreviewTextQuestion.Visibility = Visibility.Visible;
                    }

                    if (selectedQuestion.ImageAnswer1)
                    {
                        // A fresh manager for each image keeps each Loaded handler tied to one
                        // Image element. On a shared manager, every attached handler would run
                        // whenever it raised Loaded.
                        cm = null;
                        cm = new ContentManager();
                        cm.Loaded += new ContentManager.ContentEventHandler((object s, ContentEventArgs ev) =>
                            {
                                if (!ev.Cancelled && ev.Error == null)
                                {
                                    BitmapImage img = ev.Content as BitmapImage;
                                    PreviewAnswerImageA.Source = img;
                                }
                            });
                        cm.LoadImage(selectedQuestion.Answer1);
                        // For an image answer the button wrapping the image is shown and the text
                        // block is hidden; the else branch does the reverse.
                        PreviewAnswerImageAButton.Visibility = Visibility.Visible;
                        PreviewAnswerA.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        PreviewAnswerA.Text = selectedQuestion.Answer1;
                        PreviewAnswerImageAButton.Visibility = Visibility.Collapsed;
                        PreviewAnswerA.Visibility = Visibility.Visible;
                    }

                    if (selectedQuestion.ImageAnswer2)
                    {
                        cm = null;
                        cm = new ContentManager();
                        cm.Loaded += new ContentManager.ContentEventHandler((object s, ContentEventArgs ev) =>
                            {
                                if (!ev.Cancelled && ev.Error == null)
                                {
                                    BitmapImage img = ev.Content as BitmapImage;
                                    PreviewAnswerImageB.Source = img;
                                }
                            });
                        cm.LoadImage(selectedQuestion.Answer2);
                        PreviewAnswerImageBButton.Visibility = Visibility.Visible;
                        PreviewAnswerB.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        PreviewAnswerB.Text = selectedQuestion.Answer2;
                        PreviewAnswerImageBButton.Visibility = Visibility.Collapsed;
                        PreviewAnswerB.Visibility = Visibility.Visible;
                    }

                    if (selectedQuestion.ImageAnswer3)
                    {
                        cm = null;
                        cm = new ContentManager();
                        cm.Loaded += new ContentManager.ContentEventHandler((object s, ContentEventArgs ev) =>
                            {
                                if (!ev.Cancelled && ev.Error == null)
                                {
                                    BitmapImage img = ev.Content as BitmapImage;
                                    PreviewAnswerImageC.Source = img;
                                }
                            });
                        cm.LoadImage(selectedQuestion.Answer3);
                        PreviewAnswerImageCButton.Visibility = Visibility.Visible;
                        PreviewAnswerC.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        PreviewAnswerC.Text = selectedQuestion.Answer3;
                        PreviewAnswerImageCButton.Visibility = Visibility.Collapsed;
                        PreviewAnswerC.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Any selection change, including clearing the selection, enables the remove button;
        /// cmdRemoveRevealImage_Click checks the index itself.
        /// </summary>
        private void RevealImageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmdRemoveRevealImage.IsEnabled = true;
        }

      
        /// <summary>
        /// Reloads the subject list from Subjects.xml each time the tab loads. subjectList is
        /// cleared first so subjects are not duplicated, while question_cache keeps its entries
        /// until Subjects_Loaded reassigns them.
        /// </summary>
        private void Tab_Question_Loaded(object sender, RoutedEventArgs e)
        {
            ContentManager cm = new ContentManager();
            cm.Loaded += new ContentManager.ContentEventHandler(Subjects_Loaded);
            subjectList.Clear();
            cm.LoadXml("Subjects.xml");
        }

        /// <summary>
        /// Reloads the hidden images from GameImages.xml. The list is cleared both here and again
        /// in RevealImages_Loaded.
        /// </summary>
        private void Tab_Images_Loaded(object sender, RoutedEventArgs e)
        {
            ContentManager cm = new ContentManager();
            cm.Loaded += new ContentManager.ContentEventHandler(RevealImages_Loaded);
            revealImageList.Clear();
            cm.LoadXml("GameImages.xml");
        }

        /// <summary>
        /// Writes GameImages.xml from revealImageList with positional ids, then continues the chain
        /// with SaveSubjects. An empty list only produces a warning, and an empty images file is
        /// still written.
        /// </summary>
        public void SaveRevealImages()
        {
            int i;
            try
            {
                if (revealImageList.Count == 0)
                    displayStatusMessage("Warning: There are no Hidden Images added.", 0L, MessageAlert.messageType.ERROR);

                XDocument xdoc = new XDocument();

                XElement QuestionsElement = new XElement("images");
                xdoc.Add(QuestionsElement);

                Question question;
                for (i = 0; i < revealImageList.Count; i++)
                {
                    question = revealImageList.ElementAt(i);

                    XElement questionElement = new XElement("image");
                    // Ids are renumbered 1..n on every save, so IDs in memory and in the file can
                    // differ after removals.
                    questionElement.SetAttributeValue("id", i + 1);
                    questionElement.SetAttributeValue("ImageQuestion", question.ImageQuestion);
                    questionElement.SetAttributeValue("path", question.QuestionText);
                    questionElement.SetAttributeValue("Ans1", question.Answer1);
                    questionElement.SetAttributeValue("Ans2", question.Answer2);
                    questionElement.SetAttributeValue("Ans3", question.Answer3);
                    questionElement.SetAttributeValue("CorrectAnswer", question.CorrectAnswer);

                    QuestionsElement.Add(questionElement);
                }

                // Publish to the GameImages.xml file
                ContentManager cm = new ContentManager();

                // The chain goes on to SaveSubjects whatever this Save returns.
                cm.Save(xdoc, "GameImages.xml");
                
                SaveSubjects();

            }
            catch (Exception ex)
            {
                displayStatusMessage("Error saving your data. Please try again.  Otherwise, contact your adminitrator. " + ex.Message, 0L, MessageAlert.messageType.ERROR);
            }
            finally
            {
                // Clearing and resetting DataContext forces the list to rebind after a save, even
                // after an error.
                RevealImageList.DataContext = null;

                RevealImageList.DataContext = revealImageList;
                
            }
        }

        /// <summary>
        /// Appends a blank hidden image, selects it and opens the editor in creating mode. If the
        /// editor closes with a false result, EditImageRow removes the image again.
        /// </summary>
        private void cmdAddRevealImage_Click(object sender, RoutedEventArgs e)
        {
            IsDirty = true;
            // Add a new blank hidden image to the list
            Question question = new Question();
            // The ID is Count + 1; for example, with 3 images the new one gets "4".
            question.ID = (revealImageList.Count + 1).ToString();
            question.QuestionText = "";
            question.ImageQuestion = true;
            question.Answer1 = "";
            question.Answer2 = "";
            question.Answer3 = "";
            question.CorrectAnswer = ""; 

            revealImageList.Add(question);

            RevealImageList.DataContext = null;
            RevealImageList.DataContext = revealImageList;
            // The new image is last, so selecting Count - 1 lets EditImageRow pick it up from
            // RevealImageList.SelectedItem.
            RevealImageList.SelectedIndex = revealImageList.Count - 1;
            EditImageRow(true);
        }

        /// <summary>
        /// After confirmation it removes the question at the list's selected index from the
        /// selected subject's collection. This works because QuestionList is bound to that same
        /// collection in the same order. Rebinding with true refreshes the subject's Count in the
        /// grid.
        /// </summary>
        private void cmdRemoveRow_Click(object sender, RoutedEventArgs e)
        {
            if (QuestionList.SelectedIndex != -1)
            {
                MessageBoxResult result = MessageBox.Show("This will remove the selected question. Do you want to continue?", "Remove Question", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    IsDirty = true;
                    
                    int index = QuestionList.SelectedIndex;
                    question_cache[selectedSubject.ID].RemoveAt(index);
                    UpdateQuestionListBinding(true);

                    // Clearing the selection raises QuestionList_SelectionChanged, which resets
                    // the preview to its empty state.
                    QuestionList.SelectedIndex = -1;
                    cmdRemoveRow.IsEnabled = false;
                  


                }
            }
        }

        /// <summary>
        /// Removes the selected hidden image after confirmation and rebinds the list. The change is
        /// stored only when the content is next saved.
        /// </summary>
        private void cmdRemoveRevealImage_Click(object sender, RoutedEventArgs e)
        {
            if (RevealImageList.SelectedIndex != -1)
            {
                MessageBoxResult result = MessageBox.Show("This will remove the selected Hidden Image. Do you want to continue?", "Remove Question", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    IsDirty = true;
                    int index = RevealImageList.SelectedIndex;
                    revealImageList.RemoveAt(index);

                    RevealImageList.DataContext = null;
                    RevealImageList.DataContext = revealImageList;

                    cmdRemoveRevealImage.IsEnabled = false;
                }
            }
        }

      

        /// <summary>
        /// Gives the correct-answer ComboBox three items taken from selectedQuestion's answers.
        /// Their AnswerIds "1" to "3" use the same encoding as CorrectAnswer in the XML files.
        /// </summary>
        private void AnswersList_Loaded(object sender, RoutedEventArgs e)
        {
             IList<QuestionAnswer> answerList = new List<QuestionAnswer>();
              

                    for (int i = 0; i < 3; i++)
                    {

                        QuestionAnswer answer = new QuestionAnswer();
                        if(i == 0)
                            answer.AnswerValue = selectedQuestion.Answer1;
                        if (i == 1)
                            answer.AnswerValue = selectedQuestion.Answer2;
                        if (i == 2)
                            answer.AnswerValue = selectedQuestion.Answer3;


                        answer.AnswerId = (i + 1).ToString();
                        answerList.Add(answer);
                    }



                    ComboBox combo = (ComboBox)sender;    
                    // The ComboBox displays AnswerValue, while AnswerId is what gets stored when
                    // the user chooses an item.
                    combo.ItemsSource = answerList as IEnumerable;
                    combo.DisplayMemberPath = "AnswerValue";
        }

        /// <summary>
        /// Copies the chosen item into the question's CorrectAnswer and CorrectAnswerDisplay, the
        /// same pair the loaders derive from the file. For example, choosing the second item stores
        /// "2" and the text of Answer2.
        /// </summary>
        private void AnswersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = (ComboBox)sender;
            QuestionAnswer answer = (QuestionAnswer)combo.SelectedItem;
            
            selectedQuestion.CorrectAnswer = answer.AnswerId;
            selectedQuestion.CorrectAnswerDisplay = answer.AnswerValue;
        }
          
        /// <summary>
        /// Appends a subject with a blank name and a new ID, making it active only while fewer than
        /// 3 subjects are active. It gives the subject an empty question collection, then selects
        /// the new row and opens its name cell for editing.
        /// </summary>
        private void cmdAddSubject_Click(object sender, RoutedEventArgs e)
        {
            IsDirty = true;
            Subject subject = new Subject();
            subject.Name = "";
            subject.ID = GenerateNewSubjectID();
            subject.Count = "0";
            // With 3 subjects already active the new one starts inactive; with 2 it becomes the
            // third active one.
            if (totalActive < 3)
            {
                subject.Active = true;
                totalActive++;
            }
            else
                subject.Active = false;
            subjectList.Add(subject);

            // An entry can already exist for this ID because question_cache is not cleared when
            // the subject list is reloaded. It is emptied so the new subject starts with no
            // questions.
            if (question_cache.ContainsKey(subject.ID))
                question_cache[subject.ID].Clear();
            else
            {
                question_cache.Add(subject.ID, new ObservableCollection<Question>());
                QuestionList.DataContext = question_cache[subject.ID];
            }
            QuestionList.UpdateLayout();
            UpdateSubjectListBinding();
            SubjectList.UpdateLayout();

            // With more than four subjects, the new last row is scrolled into view at the name
            // column.
            if (subjectList.Count > 4)
            {
                SubjectList.ScrollIntoView(subject, SubjectList.Columns[1]);
            }
            
            SubjectList.SelectedIndex = subjectList.Count - 1;
            // Column 1 is the name column that the edit handlers work with.
            SubjectList.CurrentColumn = SubjectList.Columns[1];
            SubjectList.Focus();
            SubjectList.BeginEdit();
        }
   

        /// <summary>
        /// After confirmation it removes the selected subject and its question collection, and
        /// adjusts totalActive if the subject was active. Buttons that need a selected subject are
        /// disabled. The files change only on the next save.
        /// </summary>
        private void cmdRemoveSubject_Click(object sender, RoutedEventArgs e)
        {
            if (SubjectList.SelectedIndex != -1)
            {
                MessageBoxResult result = MessageBox.Show("This will remove the selected subject. Do you want to continue?", "Remove Subject", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    IsDirty = true;
                    // Keeps the active count in step, so that removing an active subject makes
                    // room for another under the limit of 3.
                    if (selectedSubject.Active)
                        totalActive--;
                    question_cache[selectedSubject.ID].Clear();
                    question_cache.Remove(selectedSubject.ID);
                    QuestionList.UpdateLayout();

                    // subjectList is the grid's source, so the grid's selected index matches the
                    // position in the list.
                    subjectList.RemoveAt(SubjectList.SelectedIndex);

                    SubjectList.SelectedIndex = -1;
                    selectedSubject = null;

                    cmdRemoveSubject.IsEnabled = false;
                    cmdAddRow.IsEnabled = false;
                    cmdRemoveRow.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Parses config.xml. Every sound is added to soundList, and sound ID 1 is loaded into the
        /// player slot in InstSoundSection. The instruction text and the background option index
        /// come from the first Instructions and AnswerOptions elements. No try block wraps this
        /// handler.
        /// </summary>
        private void Config_Loaded(object sender, libSMARTCustomization.ContentEventArgs e)
        {
            if (e.Cancelled || e.Error != null)                
                return;

            XDocument doc = e.Content as XDocument;
            if (doc == null)
                return;

            var soundFiles = from sound in doc.Root.Descendants("sound")
                        select new Sound
                        {
                            ID = (int)(sound.Attribute("id")),
                            Name = (string)(sound.Attribute("Name")),
                            SoundFile = (string)(sound.Attribute("SoundFile"))
                        };




            foreach (var x in soundFiles)
            {
                // Add them to a collection
                soundList.Add(x);
                ContentManager cm = new ContentManager();
                // Only the sound with ID 1 is loaded and played; any other sounds are only kept in
                // the list so they are saved again.
                if (x.ID == 1)
                {

                    cm.Loaded += new ContentManager.ContentEventHandler((object s, ContentEventArgs ev) =>
                        {
                            if (!ev.Cancelled && ev.Error == null)
                            {
                                MediaElement mEle = ev.Content as MediaElement;
                                mEle.MediaEnded += me_MediaEnded;
                                // stop and remove current media element
                                try
                                {
                                    // Child index 4 of InstSoundSection is the player slot. Any
                                    // existing player there is removed before the new one is
                                    // added, so the section holds at most one.
                                    if (InstSoundSection.Children.Count > 4)
                                        InstSoundSection.Children.RemoveAt(4);
                                }
                                catch (Exception) 
                                { 
                                }
                                // display new media element
                                InstSoundSection.Children.Add(mEle);
                                // Starts the new player at the beginning.
                                mEle.Position = new TimeSpan(0);

                            }
                        });



                    cm.LoadAudio(x.SoundFile);
                }

            }
           
            var instructionList = from Instructions in doc.Root.Descendants("Instructions")
                        select new GameInstructions
                        {                            
                            InstText = (string)(Instructions.Value)                            
                        };

            // ElementAt(0) throws ArgumentOutOfRangeException when the file has no Instructions
            // element.
            GameInstructions instruction = instructionList.ElementAt(0);
            InstructionsText.Text = (string)(instruction.InstText);


            var answerOptions =
                from AnswerOptions in doc.Root.Descendants("AnswerOptions")
                select(string)(AnswerOptions.Value);
            // The value is stored as the index in text form, as SaveConfiguration writes it; for
            // example, "2" selects the third option.
            AnswerOptions.SelectedIndex = Convert.ToInt16(answerOptions.ElementAt(0).ToString());
        
        }
        /// <summary>
        /// Writes config.xml with the instruction text, the background option index and the sounds
        /// (with positional ids), then continues the save chain with SaveRevealImages. Errors from
        /// anywhere in the chain that are not caught further down end up in the catch here.
        /// </summary>
        public void SaveConfiguration()
        {
            int i;
            try
            {
                XDocument xdoc = new XDocument();
               
                XElement configElement = new XElement("TableApplication");
           
                XElement instructionElement = new XElement("Instructions");
                instructionElement.SetValue(InstructionsText.Text);                
                configElement.Add(instructionElement);

                instructionElement = new XElement("AnswerOptions");
                // Stored as the index in text form so Config_Loaded can read it back with
                // Convert.ToInt16.
                instructionElement.SetValue(AnswerOptions.SelectedIndex.ToString());
                configElement.Add(instructionElement);

              

                XElement soundsElement = new XElement("sounds");
                configElement.Add(soundsElement);

                for (i = 0; i < soundList.Count; i++)
                {

                    Sound sound = soundList.ElementAt(i);

                    XElement soundElement = new XElement("sound");
                    soundElement.SetAttributeValue("id", i + 1);
                    soundElement.SetAttributeValue("Name", sound.Name);
                    soundElement.SetAttributeValue("SoundFile", sound.SoundFile);
                    soundsElement.Add(soundElement);
                }

                xdoc.Add(configElement);

                
                ContentManager cm = new ContentManager();
                cm.Save(xdoc, "config.xml");          
                // The chain continues whatever the Save call above returned.
                SaveRevealImages();

            }
            catch (Exception ex)
            {
                displayStatusMessage("Error saving your data. Please try again.  Otherwise, contact your adminitrator. " + ex.Message, 0L, MessageAlert.messageType.ERROR);
            }    
        }

        /// <summary>
        /// Plays the intro sound from the start if a player occupies child slot 4; otherwise it
        /// does nothing.
        /// </summary>
        private void InstrSoundButton_Click(object sender, RoutedEventArgs e)
        {
            // get media element
            try
            {
                if (InstSoundSection.Children.Count > 4)
                {
                    MediaElement mEle = (MediaElement)InstSoundSection.Children.ElementAt(4);
                    mEle.Stop();
                    mEle.Position = new TimeSpan(0);
                    mEle.Play();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rewinds a finished sound so that the next Play starts from the beginning.
        /// </summary>
        void me_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                MediaElement mEle = (MediaElement)sender;
                mEle.Position = new TimeSpan(0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops the current intro sound and lets the user choose an mp3. It saves the choice as
        /// "intro", adds an Introduction entry to soundList if there was no player yet, and swaps
        /// the new MediaElement into child slot 4.
        /// </summary>
        private void InstSoundChange_Click(object sender, RoutedEventArgs e)
        {
            // stop any currently playing sounds
            try
            {
                if (InstSoundSection.Children.Count > 4)
                {
                    MediaElement mEle = (MediaElement)InstSoundSection.Children.ElementAt(4);
                    mEle.Stop();
                    mEle.Position = new TimeSpan(0);
                }
            }
            catch (Exception)
            {

            }
            // open new sound file
            try
            {
                IsDirty = true;
                List<MediaElement> myLoadedMediaElement;
                myLoadedMediaElement = ContentManager.LoadAudioOpenFileDialog("All Audio Files (*.mp3) | *.mp3", false);
                foreach (MediaElement mEle in myLoadedMediaElement)
                {
                    ContentManager cm = new ContentManager();
                    // Shows the chosen file's name next to the sound controls.
                    SelectedFileName.Text = ContentManager.GetFileName(mEle);

                    cm.Save(mEle, "intro");

                    // if there were no sounds in the list before, add this to the sound list
                    if (InstSoundSection.Children.Count < 5)
                    {
                        var newSound = new Sound();
                        newSound.ID = 1;
                        newSound.Name = "Introduction";
                        newSound.SoundFile = "intro.mp3";
                        soundList.Add(newSound);


                    }
                    // stop and remove current media element
                    try
                    {
                        // The old player is removed before the new one is added, so slot 4 holds
                        // only the latest sound.
                        if (InstSoundSection.Children.Count > 4)
                            InstSoundSection.Children.RemoveAt(4);
                    }
                    catch (Exception)
                    { }
                    mEle.MediaEnded += me_MediaEnded;
                    // display new media element
                    InstSoundSection.Children.Add(mEle);



                }

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Stopping on the first Tick closes the double-click window: a click that comes later
        /// starts a new one.
        /// </summary>
        void DoubleClick_Timer(object sender, EventArgs e)
        {
            _doubleClickTimer.Stop();
        }

        /// <summary>
        /// Opens QuestionWindow on the question selected in QuestionList. In creating mode, a false
        /// DialogResult removes the last question of the selected subject, which is the one
        /// cmdAddRow appended. The preview is refreshed as the window opens, not when it closes.
        /// </summary>
        private void EditQuestionRow(bool creating)
        {
            if (QuestionList.SelectedIndex != -1)
            {
                selectedQuestion = (Question)QuestionList.SelectedItem;
               
                selectedQuestionIndex = QuestionList.SelectedIndex;

                if ((QuestionList.SelectedItem != null))
                {                    
                    selectedQuestion = (Question)QuestionList.SelectedItem;

                    QuestionWindow qw = new QuestionWindow(selectedQuestion, this, false);

                    qw.Closed += (object sender, EventArgs args) =>
                        {                            
                            if (creating)
                            {
                                // A null DialogResult keeps the new question; only an explicit
                                // false removes it.
                                if (qw.DialogResult != null)
                                {
                                    if (!(bool)qw.DialogResult)
                                    {
                                        question_cache[selectedSubject.ID].RemoveAt(question_cache[selectedSubject.ID].Count - 1);
                                        UpdateQuestionListBinding(true);
                                    }
                                }
                            }
                        };
                    qw.Show();
                }
            }
            // This runs right after Show, without waiting for the window, so the preview shows the
            // question as it was before editing.
            SetPreview();
        }

        /// <summary>
        /// Opens QuestionWindow in image mode on the selected hidden image. It also points
        /// selectedQuestion at that image, because the correct-answer handlers edit
        /// selectedQuestion. In creating mode, a false DialogResult removes the image again.
        /// </summary>
        private void EditImageRow(bool creating)
        {
            selectedQuestion = (Question)RevealImageList.SelectedItem;

            selectedRevealImageIndex = RevealImageList.SelectedIndex;
                  

            if (RevealImageList.SelectedItem != null)
            {
                selectedRevealImage = (Question)RevealImageList.SelectedItem;
                QuestionWindow qw = new QuestionWindow(selectedRevealImage, this, true);

                qw.Closed += (object sender, EventArgs args) =>
                {
                    if (creating)
                    {
                        if (qw.DialogResult != null)
                        {
                            // The image is removed by reference, taken from the selectedQuestion
                            // field as it stands when the window closes.
                            if (!(bool)qw.DialogResult)
                                revealImageList.Remove(selectedQuestion);
                           
                        }
                    }                    
                };

                qw.Show();
            }
        }

        /// <summary>
        /// Treats two clicks within the timer's 200 ms as a double click. The first click starts
        /// the timer, and a second click while it is still running stops it and opens the question
        /// editor.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._doubleClickTimer.IsEnabled)
            {
                this._doubleClickTimer.Stop();
                EditQuestionRow(false);
                IsDirty = true;
            }
            else
            {
                this._doubleClickTimer.Start();
            }
        }
        /// <summary>
        /// The same double-click detection as the question list, but it opens the hidden-image
        /// editor. Both lists share the one timer.
        /// </summary>
        private void TextBlock2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._doubleClickTimer.IsEnabled)
            {
                this._doubleClickTimer.Stop();
                EditImageRow(false);
                IsDirty = true;
            }
            else
            {
                this._doubleClickTimer.Start();
            }
        }

        /// <summary>
        /// The chosen item's Tag becomes part of the background resource name. For example, Tag "2"
        /// loads "Resources/background2.png" as an ImageBrush for MainCanvas.
        /// </summary>
        private void AnswerOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
                        var combo = (ComboBox)sender;
            ComboBoxItem item = (ComboBoxItem)combo.SelectedItem;
            string background = item.Tag.ToString();
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = new BitmapImage(new Uri("Resources/background"+ background + ".png", UriKind.RelativeOrAbsolute));
            MainCanvas.Background = brush;
            IsDirty = true;

        }

        /// <summary>
        /// Stops and rewinds the intro sound when the configuration tab loses focus.
        /// </summary>
        private void Tab_AppConfig_LostFocus(object sender, RoutedEventArgs e)
        {
            // stop sound if playing
            try
            {
                if (InstSoundSection.Children.Count > 4)
                {
                    MediaElement mEle = (MediaElement)InstSoundSection.Children.ElementAt(4);
                    mEle.Stop();
                    mEle.Position = new TimeSpan(0);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Reloads config.xml every time the configuration tab gains focus. soundList is cleared
        /// first so Config_Loaded does not add the sounds twice.
        /// </summary>
        private void Tab_AppConfig_GotFocus(object sender, RoutedEventArgs e)
        {
            ContentManager cm = new ContentManager();
            cm.Loaded += new ContentManager.ContentEventHandler(Config_Loaded);
            soundList.Clear();
            cm.LoadXml("config.xml");
        }

        /// <summary>
        /// Each move to another cell starts editing, so the user can type straight into the grid.
        /// </summary>
        private void SubjectList_CurrentCellChanged(object sender, EventArgs e)
        {
            SubjectList.BeginEdit();
        }

       

        /// <summary>
        /// Marks the name as edited for the duplicate check in CellEditEnded. A non-blank name
        /// enables adding questions; a blank one shows an alert and returns focus to the box, so
        /// every keystroke that leaves it blank queues another alert.
        /// </summary>
        private void SubjectNameEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (TextBox)sender;
            subjectTextChanged = true;
            IsDirty = true;
            if (box.Text.Trim().Length > 0)
            {

                cmdAddRow.IsEnabled = true;
                
            }
            else
            {
               displayStatusMessage("You must enter a subject name.", 0, MessageAlert.messageType.ERROR);
               box.Focus();   
            }
            
        }

        /// <summary>
        /// After the Subject column is edited, it checks the name against every subject without
        /// regard to case. On a duplicate, the edited row's name goes back to the value captured
        /// when editing began, or to blank, and the cell is reopened for editing.
        /// </summary>
        private void SubjectList_CellEditEnded(object sender, DataGridCellEditEndedEventArgs e)
        {
            
            Subject s = (Subject)SubjectList.SelectedItem;


            //  check for already exisiting subject
            if (e.Column.Header.ToString() == "Subject")
            {
                if ((s != null) && (s.Name.Trim().Length > 0) && subjectTextChanged)
                {
                    bool validate = false;
                    int count = 0;

                    // The edited subject is in subjectList too and matches itself, so a count of 2
                    // or more means another subject has the same name. For example, "Math" and
                    // "math" give a count of 2.
                    foreach (var res in subjectList)
                    {
                        if (res.Name.ToLower() == s.Name.ToLower())
                        {
                            count = count + 1;
                        }
                    }
                    if (count >= 2)
                    {
                        validate = true;
                    }

                   


                    if (validate)
                    {
                        displayStatusMessage("Subject already exists. Please choose a different subject name.", 0L, MessageAlert.messageType.ERROR);
                        // The row that was edited, whose name is put back below.
                        Subject subj = (Subject)e.Row.DataContext; 
                        if(subj.Name.Trim().Length > 0)
                        {
                            if (currentSubjectName.Trim().Length ==0)
                            {
                                subj.Name = "";
                            }
                            else
                            {
                                subj.Name = currentSubjectName;
                            }
                        }
                        subjectTextChanged = false;
                        SubjectList.CurrentColumn = SubjectList.Columns[1];
                        SubjectList.Focus();
                        SubjectList.BeginEdit();
                    }
                    else
                    {
                        cmdAddRow.IsEnabled = true;
                        cmdRemoveSubject.IsEnabled = true;
                        subjectTextChanged = false;
                     
                    }

                }   // end if 
            }
        }
        
        
        /// <summary>
        /// Keeps totalActive in step with the Active checkbox and enforces the limit of 3. For
        /// example, with 3 active, checking a fourth raises the count to 4, so the box is unchecked
        /// and the count goes back to 3. Setting IsChecked in code does not raise Click, so that
        /// rollback is not counted twice.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            if (box.IsChecked == true)
                totalActive++;
            else
                totalActive--;

            if (totalActive > 3)
            {
                displayStatusMessage("You can only have 3 Active Subjects.", 0L, MessageAlert.messageType.ERROR);
                box.IsChecked = false;
                totalActive--;
            }
            IsDirty = true;
        }

        /// <summary>
        /// Captures the name before editing so a rejected duplicate can be put back.
        /// </summary>
        private void SubjectList_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            Subject s = (Subject)e.Row.DataContext;
            currentSubjectName = s.Name;
            IsDirty = true;
        }

        /// <summary>
        /// Sets the edited flag even when the text did not change, so CellEditEnded still runs its
        /// duplicate check. A blank name disables adding questions.
        /// </summary>
        private void SubjectNameEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            var box = (TextBox)sender;
            subjectTextChanged = true;
            if (box.Text.Trim().Length == 0)
            {
                cmdAddRow.IsEnabled = false;
                displayStatusMessage("Enter the subject name.", 0, MessageAlert.messageType.ERROR);


            }
        }

        

        /// <summary>
        /// Returns one more than the highest subject ID, or 1 for an empty list. For example, IDs 1
        /// and 4 give 5.
        /// </summary>
        private int GenerateNewSubjectID()
        {
            int highestID = 0;
            foreach (var subj in subjectList)
            {
                if (subj.ID > highestID)
                {
                    highestID = subj.ID;
                }
            }
            highestID = highestID + 1;

            return highestID;
        }

        /// <summary>
        /// Returns one more than the highest numeric question ID in the selected subject, as a
        /// string; for example, "1", "2" and "7" give "8". It needs selectedSubject to be set, and
        /// an ID that is not numeric throws a FormatException.
        /// </summary>
        private string GenerateNewQuestionID()
        {
            int highestID = 0;
            foreach (var question in question_cache[selectedSubject.ID])
            {
                int id = Int32.Parse(question.ID);
                if (id > highestID)
                {
                    highestID = id;
                }
            }
            highestID = highestID + 1;

            return highestID.ToString();
        }

        /// <summary>
        /// Binds QuestionList to the selected subject's collection and copies its size into the
        /// subject's Count. With updateSubjects true it also rebinds the subject grid, keeping the
        /// selected row.
        /// </summary>
        public void UpdateQuestionListBinding(bool updateSubjects)
        {
            // Clearing the source first forces a real change even when the same collection is
            // reassigned. With no subject selected, the list stays empty.
            QuestionList.ItemsSource = null;
            if (selectedSubject != null)
            {
                QuestionList.ItemsSource = question_cache[selectedSubject.ID];
                // Count is kept as a string; for example, 5 questions give "5", which the grid
                // shows and SaveSubjects writes.
                selectedSubject.Count = question_cache[selectedSubject.ID].Count.ToString();
            }

            if (updateSubjects)
            {
                // Rebinding the grid can clear its selection, so the index is saved here and
                // restored afterwards.
                int index = SubjectList.SelectedIndex;
                UpdateSubjectListBinding();
                SubjectList.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Clearing and resetting DataContext forces the subject grid to rebind to subjectList.
        /// </summary>
        private void UpdateSubjectListBinding()
        {
            SubjectList.DataContext = null;            
            SubjectList.DataContext = subjectList;
        }

        /// <summary>
        /// Any change to the instruction text marks the content as unsaved.
        /// </summary>
        private void InstructionsText_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsDirty = true;
        }

       
    } // end main class
} // end namespace
