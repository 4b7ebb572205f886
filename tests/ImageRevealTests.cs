/*
 * Drives the ImageReveal authoring tool end to end: each test starts it through a Tool on a folder
 * of content, sends taps and typed text as text commands, reads the screen back as a `tree`
 * listing, and checks both that listing and the XML files the tool writes under saved/ImageReveal.
 * Tool keeps the last listing in Screen, and Line and Tap search that stored listing, so a test
 * must call Tree after anything that changes the screen before it taps or asserts on new elements.
 * Commands such as `pick` and `answer` are sent before the tap that opens a file dialog or a
 * confirmation, so the choice is already queued when the dialog appears. Some tests open a second
 * Tool on the first one's folder to check that what was saved is read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>ImageReveal, the authoring tool, started by the host on a copy of its shipped content; 001 reads and saves at port 12389.</summary>
    public class ImageRevealTests
    {
        /// <summary>
        /// Wraps one running tool process together with its content folder and the most recent
        /// screen listing.
        /// </summary>
        sealed class Tool : IDisposable
        {
            readonly HostProcess host;
            public readonly string Dir;
            /// <summary>
            /// Only Tree sets this, so it stays null until the first Tree call and then keeps
            /// describing an older screen until the next one.
            /// </summary>
            public List<string> Screen;

            public Tool(string dir = null)
            {
                if (dir == null)
                {
                    // With no folder given, each shipped file is paired with its path under
                    // saved/ImageReveal/ and passed to Files.Folder, so tests edit a copy and
                    // never the project's own content.
                    string from = Path.Combine(HostProcess.Root, "content", "saved", "ImageReveal");
                    dir = Files.Folder(Directory.GetFiles(from).Select(f => ("saved/ImageReveal/" + Path.GetFileName(f), File.ReadAllBytes(f))).ToArray());
                }
                Dir = dir;
                // The port is fixed, so only one Tool can run at a time; the using blocks make
                // sure each one is disposed before the next starts.
                host = new HostProcess("ImageReveal", dir, 12389);
                // Gives the tool time to load its content before the first command.
                Send("wait 1500");
            }

            public void Send(string command) { host.Send(command); }

            /// <summary>
            /// Waits first so the tool can settle after earlier commands, then reads the listing
            /// and stores it in Screen for Line and Tap; the longer waits of 500 or 1000 ms come
            /// after loads and saves.
            /// </summary>
            public List<string> Tree(int wait = 300)
            {
                Send("wait " + wait);
                return Screen = host.Tree();
            }

            /// <summary>
            /// Returns the nth line, counting from 0, that contains the text; ElementAt throws when
            /// fewer lines match, which makes the test fail.
            /// </summary>
            public string Line(string contains, int nth = 0) { return Screen.Where(l => l.Contains(contains)).ElementAt(nth); }

            /// <summary>
            /// Taps the centre of the matched element's bounds; every repeat uses the same point,
            /// so times: 2 acts as a double click.
            /// </summary>
            public void Tap(string contains, int nth = 0, int times = 1)
            {
                var c = HostProcess.Centre(Line(contains, nth));
                for (int i = 0; i < times; i++) Send($"tap {c.X} {c.Y}");
            }

            /// <summary>
            /// Reads the file straight from the content folder, which is how the tests see what a
            /// save actually wrote.
            /// </summary>
            public string Saved(string file) { return File.ReadAllText(Path.Combine(Dir, "saved", "ImageReveal", file)); }

            /// <summary>
            /// Errors the tool reports on standard error, used where a failure shows no message on
            /// screen.
            /// </summary>
            public string Errors { get { return host.Errors; } }

            public void Dispose() { host.Dispose(); }
        }

        [Fact]
        public void ListsTheContentInItsTabsAndPreviewsAQuestion()
        {
            using (var tool = new Tool())
            {
                tool.Tree();
                Assert.Contains(tool.Screen, l => l.Contains("text=\"owl.png\""));
                Assert.Contains(tool.Screen, l => l.Contains("text=\"Boat\""));

                tool.Tap("text=\"Questions\"");
                tool.Tree();
                // The first subject comes active and the second does not, going by which CheckBox
                // lines carry `checked`.
                Assert.Contains("checked", tool.Line("CheckBox", 0));
                Assert.DoesNotContain("checked", tool.Line("CheckBox", 1));
                tool.Tap("text=\"Shapes\"");
                tool.Tree();
                Assert.Contains(tool.Screen, l => l.Contains("text=\"How many sides has a triangle?\""));
                Assert.DoesNotContain(tool.Screen, l => l.Contains("Which animal barks?"));

                tool.Tap("text=\"Configuration\"");
                tool.Tree(500);
                Assert.Contains("text=\"Tap the tiles", tool.Line("#InstructionsText"));
                // The tree lists the selected background two lines below the #AnswerOptions line.
                Assert.Contains("text=\"Background 2\"", tool.Screen[tool.Screen.FindIndex(l => l.Contains("#AnswerOptions")) + 2]);
                Assert.Contains(tool.Screen, l => l.Contains("MediaElement") && l.Contains("media=Stopped"));

                // The preview shows the selected question on the chosen background.
                tool.Tap("text=\"Preview\"");
                tool.Tree();
                Assert.Contains("background=ImageBrush Resources/background2.png", tool.Line("#MainCanvas"));
                Assert.Contains("text=\"How many sides has a triangle?\"", tool.Line("#PreviewTextQuestion"));
                Assert.Contains("text=\"Three\"", tool.Line("#PreviewAnswerB"));
            }
        }

        [Fact]
        public void AddsEditsAndRemovesHiddenImagesAndSavesThem()
        {
            using (var tool = new Tool())
            {
                string kite = Path.Combine(tool.Dir, "kite.png");
                File.WriteAllBytes(kite, Png.Bytes(300, 200, filler: 50));
                tool.Tree();
                // The added row opens a window, so Tree must run before its controls can be
                // tapped; `pick` queues the file that the #ChangeImage dialog returns.
                tool.Tap("#cmdAddRevealImage");
                tool.Tree();
                tool.Send("pick " + kite);
                tool.Tap("#ChangeImage");
                tool.Send("type AnswerA Kite");
                tool.Send("type AnswerB Plane");
                tool.Send("type AnswerC Bird");
                // Choosing B is saved as CorrectAnswer="2", so the options are numbered from 1.
                tool.Tap("#BOption");
                tool.Tap("#OKButton");
                tool.Tree(500);
                Assert.DoesNotContain(tool.Screen, l => l.Contains("QuestionWindow"));
                Assert.Contains(tool.Screen, l => l.Contains("text=\"kite.png\""));
                Assert.Contains(tool.Screen, l => l.Contains("text=\"Plane\""));
                // The picked picture is copied byte for byte into the saved folder.
                Assert.Equal(File.ReadAllBytes(kite), File.ReadAllBytes(Path.Combine(tool.Dir, "saved", "ImageReveal", "kite.png")));

                // A double click opens the row in the window; OK changes it.
                tool.Tap("text=\"owl.png\"", times: 2);
                tool.Tree();
                Assert.Contains("text=\"Owl\"", tool.Line("#AnswerA"));
                Assert.Contains("checked", tool.Line("#AOption"));
                tool.Send("type AnswerA Eagle");
                tool.Tap("#OKButton");
                tool.Tree();
                Assert.Contains(tool.Screen, l => l.Contains("text=\"Eagle\""));

                // Removing asks first: Cancel keeps the row, OK removes it.
                tool.Tap("text=\"boat.png\"");
                tool.Send("answer cancel");
                tool.Tap("#cmdRemoveRevealImage");
                tool.Tree();
                Assert.Contains(tool.Screen, l => l.Contains("text=\"boat.png\""));
                tool.Send("answer ok");
                tool.Tap("#cmdRemoveRevealImage");
                tool.Tree();
                Assert.DoesNotContain(tool.Screen, l => l.Contains("text=\"boat.png\""));

                tool.Tap("#cmdSaveRevealImage");
                // The long wait lets the save finish before GameImages.xml is read.
                tool.Tree(1000);
                string images = tool.Saved("GameImages.xml");
                Assert.Contains("path=\"owl.png\" Ans1=\"Eagle\"", images);
                Assert.Contains("path=\"kite.png\" Ans1=\"Kite\" Ans2=\"Plane\" Ans3=\"Bird\" CorrectAnswer=\"2\"", images);
                Assert.DoesNotContain("boat.png", images);
            }
        }

        [Fact]
        public void SavingFromTheHiddenImagesTabKeepsTheConfiguration()
        {
            using (var tool = new Tool())
            {
                string config = tool.Saved("config.xml");
                tool.Tree();
                tool.Tap("#cmdSaveRevealImage");
                tool.Tree(1000);
                // Saving images must leave config.xml as it was; TrimEnd ignores whitespace at the
                // end of the shipped file.
                Assert.Equal(config.TrimEnd(), tool.Saved("config.xml"));
            }
        }

        [Fact]
        public void AddsRenamesActivatesAndRemovesSubjects()
        {
            using (var tool = new Tool())
            {
                tool.Tree();
                tool.Tap("text=\"Questions\"");
                tool.Tree();
                tool.Tap("#cmdAddSubject");
                // Types the name into the control that has focus after adding; tapping another
                // subject then commits it.
                tool.Send("type focused Science");
                tool.Tap("text=\"Shapes\"");
                tool.Tree();
                // The new subject is third in the list and comes active, with its name two lines
                // below its CheckBox.
                Assert.Contains("checked", tool.Line("CheckBox", 2));
                Assert.Contains("text=\"Science\"", tool.Screen[tool.Screen.IndexOf(tool.Line("CheckBox", 2)) + 2]);

                // Another subject's name is refused and the old one comes back.
                tool.Send("type focused animals");
                tool.Tap("text=\"Science\"");
                tool.Tree();
                Assert.Contains("text=\"Subject already exists.", tool.Line("#MessageText"));
                tool.Tap("#OKButton");
                tool.Tree();
                Assert.DoesNotContain(tool.Screen, l => l.Contains("MessageAlert"));
                Assert.Contains(tool.Screen, l => l.Contains("text=\"Shapes\""));

                // A third active subject is taken, a fourth refused.
                tool.Tap("CheckBox", 1);
                tool.Tap("#cmdAddSubject");
                tool.Send("type focused History");
                tool.Tree();
                Assert.Contains("checked", tool.Line("CheckBox", 1));
                Assert.DoesNotContain("checked", tool.Line("CheckBox", 3));
                // History, added fourth and unticked, is refused when ticked because three
                // subjects are already active.
                tool.Tap("CheckBox", 3);
                tool.Tree();
                Assert.Contains("text=\"You can only have 3 Active Subjects.\"", tool.Line("#MessageText"));
                Assert.DoesNotContain("checked", tool.Line("CheckBox", 3));
                tool.Tap("#OKButton");

                // The queued OK confirms removing the selected subject, History, which leaves the
                // original three CheckBoxes.
                tool.Send("answer ok");
                tool.Tap("#cmdRemoveSubject");
                tool.Tree();
                Assert.DoesNotContain(tool.Screen, l => l.Contains("History"));
                Assert.Equal(3, tool.Screen.Count(l => l.Contains("CheckBox")));
            }
        }

        [Fact]
        public void AddsTextAndPictureQuestionsAndChangesTheAnswerInTheGrid()
        {
            using (var tool = new Tool())
            {
                string wolf = Path.Combine(tool.Dir, "wolf.png");
                File.WriteAllBytes(wolf, Png.Bytes(100, 80));
                tool.Tree();
                tool.Tap("text=\"Questions\"");
                tool.Tree();
                tool.Tap("text=\"Animals\"");
                // Animals is selected first, so the new rows go into that subject's questions.
                tool.Tap("#cmdAddRow");
                tool.Send("type TextQuestion Which one flies?");
                tool.Send("type AnswerA Bat");
                tool.Send("type AnswerB Bee");
                tool.Send("type AnswerC Bird");
                tool.Tree();
                // Choosing C makes Bird the right answer, which the grid shows at 313.
                tool.Tap("#COption");
                tool.Tap("#OKButton");

                tool.Tap("#cmdAddRow");
                tool.Send("type TextQuestion Which is the wolf?");
                tool.Tree();
                tool.Tap("#CheckBox_ImageAnswer1");
                tool.Tree();
                tool.Send("pick " + wolf);
                // The empty picture button has no width (the stand-in draws no chrome): its left edge, at a half pixel, takes the tap.
                var edge = HostProcess.Bounds(tool.Line("#AnswerImageAButton"));
                // FormattableString.Invariant writes the half pixel with a dot whatever the
                // current culture, so the host can parse it.
                tool.Send(FormattableString.Invariant($"tap {edge.X - 0.5} {edge.Y + edge.H / 2}"));
                tool.Send("type AnswerB Owl");
                tool.Send("type AnswerC Cat");
                tool.Tap("#AOption");
                tool.Tree();
                // The space after the name keeps #AnswerImageAButton from matching.
                Assert.Contains("image=stream 100x80", tool.Line("#AnswerImageA "));
                tool.Tap("#OKButton");
                tool.Tree();
                // Two lines below each question's row the tree shows its right answer: the text
                // answer Bird, or a picture answer's file name.
                Assert.Contains("text=\"Bird\"", tool.Screen[tool.Screen.FindIndex(l => l.Contains("text=\"Which one flies?\"")) + 2]);
                Assert.Contains("text=\"wolf.png\"", tool.Screen[tool.Screen.FindIndex(l => l.Contains("text=\"Which is the wolf?\"")) + 2]);
                Assert.True(File.Exists(Path.Combine(tool.Dir, "saved", "ImageReveal", "wolf.png")));

                // The right answer changes in the grid's combo box.
                tool.Tap("text=\"Dog\"", times: 2);
                tool.Tree();
                tool.Tap("ComboBox");
                tool.Tree();
                tool.Tap("text=\"Cow\"");
                tool.Tree();
                tool.Tap("text=\"Which one flies?\"");
                tool.Tree();
                Assert.Contains("text=\"Cow\"", tool.Screen[tool.Screen.FindIndex(l => l.Contains("text=\"Which animal barks?\"")) + 2]);

                // Cancel takes back a picture answer ticked and picked in the window.
                tool.Tap("text=\"Which animal barks?\"", times: 2);
                tool.Tree();
                tool.Tap("#CheckBox_ImageAnswer1");
                tool.Tree();
                tool.Send("pick " + wolf);
                edge = HostProcess.Bounds(tool.Line("#AnswerImageAButton"));
                tool.Send(FormattableString.Invariant($"tap {edge.X - 0.5} {edge.Y + edge.H / 2}"));
                tool.Tap("#CancelButton");

                // The saved line for the barks question shows Cow as answer 2 and all ImageAns
                // values false, proving both the grid edit and the cancelled picture answer.
                tool.Tap("#cmdSave");
                tool.Tree(1000);
                string saved = tool.Saved("Subject1.xml");
                Assert.Contains("Question=\"Which animal barks?\" Ans1=\"Dog\" Ans2=\"Cow\" Ans3=\"Hen\" ImageAns1=\"false\" ImageAns2=\"false\" ImageAns3=\"false\" CorrectAnswer=\"2\"", saved);
                Assert.Contains("Question=\"Which one flies?\" Ans1=\"Bat\" Ans2=\"Bee\" Ans3=\"Bird\"", saved);
                Assert.Contains("Question=\"Which is the wolf?\" Ans1=\"wolf.png\" Ans2=\"Owl\" Ans3=\"Cat\" ImageAns1=\"true\" ImageAns2=\"false\"", saved);
            }
        }

        /// <summary>
        /// Nothing on screen reports this case, so the test reads the message from the tool's
        /// standard error instead.
        /// </summary>
        [Fact]
        public void APictureAnswerTickedWithNoPictureChosenIsAskedFor()
        {
            using (var tool = new Tool())
            {
                tool.Tree();
                tool.Tap("text=\"Questions\"");
                tool.Tree();
                tool.Tap("text=\"Animals\"");
                tool.Tap("#cmdAddRow");
                tool.Send("type TextQuestion Which is the wolf?");
                tool.Send("type AnswerA Wolf");
                tool.Send("type AnswerB Owl");
                tool.Send("type AnswerC Cat");
                tool.Tree();
                tool.Tap("#CheckBox_ImageAnswer1");
                tool.Tree();
                tool.Tap("#AOption");
                tool.Tree();
                tool.Tap("#OKButton");
                tool.Tree();
                Assert.Contains("You must choose an image.", tool.Errors);
            }
        }

        /// <summary>
        /// The second Tool runs on the same folder, so it reads what the first one saved.
        /// </summary>
        [Fact]
        public void PicksAndPlaysTheIntroSoundAndSavesTheConfigurationOneMessageAtATime()
        {
            string dir;
            using (var tool = new Tool())
            {
                dir = tool.Dir;
                string sound = Path.Combine(dir, "fanfare.mp3");
                // Wave data saved under an .mp3 name; the tool copies it as intro.mp3 whatever its
                // source name was.
                File.WriteAllBytes(sound, Files.Wav(1000));
                tool.Tree();
                tool.Tap("text=\"Configuration\"");
                tool.Tree(500);
                tool.Send("pick " + sound);
                tool.Tap("#InstSoundChange");
                tool.Tree(500);
                Assert.Contains("text=\"fanfare.mp3\"", tool.Line("#SelectedFileName"));
                Assert.Equal(File.ReadAllBytes(sound), File.ReadAllBytes(Path.Combine(dir, "saved", "ImageReveal", "intro.mp3")));
                tool.Tap("#InstrSoundButton");
                // The short wait reads the screen while the 1000 ms sound can still be playing.
                tool.Tree(100);
                Assert.Contains(tool.Screen, l => l.Contains("media=Playing"));

                tool.Send("type InstructionsText Find the picture behind the tiles.");
                tool.Tap("#cmdSaveConfig");
                tool.Tree(1000);
                // Assert.Single checks that only one alert is open: the warning must be dismissed
                // before the success message appears.
                Assert.Single(tool.Screen, l => l.Contains("MessageAlert"));
                Assert.Contains("text=\"Warning: There are not enough questions", tool.Line("#MessageText"));
                tool.Tap("#OKButton");
                tool.Tree();
                Assert.Single(tool.Screen, l => l.Contains("MessageAlert"));
                Assert.Contains("text=\"Content has been successfully saved.\"", tool.Line("#MessageText"));
                Assert.Contains("<Instructions>Find the picture behind the tiles.</Instructions>", tool.Saved("config.xml"));
                Assert.Contains("<AnswerOptions>1</AnswerOptions>", tool.Saved("config.xml"));
                Assert.Contains("SoundFile=\"intro.mp3\"", tool.Saved("config.xml"));
            }
            using (var tool = new Tool(dir))
            {
                tool.Tree();
                tool.Tap("text=\"Configuration\"");
                tool.Tree(500);
                Assert.Contains("text=\"Find the picture behind the tiles.\"", tool.Line("#InstructionsText"));

                // A subject without a name stops the save.
                string subjects = tool.Saved("Subjects.xml");
                // Saves the current Subjects.xml first, so the test can show the refused save left
                // it untouched.
                tool.Tap("text=\"Questions\"");
                tool.Tree();
                tool.Tap("#cmdAddSubject");
                tool.Tap("#cmdSave");
                // Two alerts follow one after the other: the missing name first and then the
                // refusal to save, each dismissed with OK.
                tool.Tree(500);
                Assert.Contains("text=\"Enter the subject name.\"", tool.Line("#MessageText"));
                tool.Tap("#OKButton");
                tool.Tree();
                Assert.Contains("text=\"One of the subjects contain an empty name. Information was not saved.\"", tool.Line("#MessageText"));
                Assert.Equal(subjects, tool.Saved("Subjects.xml"));
            }
        }

        /// <summary>
        /// Checks that removing a subject does not move its questions onto the subject added after
        /// it.
        /// </summary>
        [Fact]
        public void SavesEachSubjectWithItsOwnQuestionsAfterOneIsRemovedAndAnotherAdded()
        {
            string dir;
            using (var tool = new Tool())
            {
                dir = tool.Dir;
                tool.Tree();
                tool.Tap("text=\"Questions\"");
                tool.Tree();
                tool.Tap("text=\"Animals\"");
                // Confirms removing Animals, leaving Shapes with its own questions and the new
                // Colours with none.
                tool.Send("answer ok");
                tool.Tap("#cmdRemoveSubject");
                tool.Tap("#cmdAddSubject");
                tool.Send("type focused Colours");
                tool.Tap("#cmdSave");
                tool.Tree(1000);
                // Only the warning text is checked, since the save goes on after it.
                Assert.Contains("Warning", tool.Line("#MessageText"));
            }
            // After reopening, Shapes keeps its triangle question and Colours has none.
            using (var tool = new Tool(dir))
            {
                tool.Tree();
                tool.Tap("text=\"Questions\"");
                tool.Tree();
                tool.Tap("text=\"Shapes\"");
                tool.Tree();
                Assert.Contains(tool.Screen, l => l.Contains("text=\"How many sides has a triangle?\""));
                tool.Tap("text=\"Colours\"");
                tool.Tree();
                Assert.DoesNotContain(tool.Screen, l => l.Contains("triangle"));
            }
        }
    }
}
