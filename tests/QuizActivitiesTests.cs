/*
 * Runs three quiz activities end to end through a HostProcess and checks what ends up on screen.
 * Each test uses the Files helpers to build a temporary content folder holding a config.xml and
 * any image or sound files, then starts the host on it. It drives the host with text commands
 * (tap, drag, down, move, up, wait) and reads the screen back as a list of indented lines.
 * Assertions search those lines for element types, text, opacity, colours, " collapsed" and
 * "media=Playing". Holder finds the element that holds a given text by walking up the indentation,
 * and Until polls in 100 ms steps. Positions are always read from a fresh or settled tree before a
 * drag, because starts and animations move things.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>MultipleChoice (007), HotSpaces (010) and HotSpots (013) run from stubs/Host.</summary>
    public class QuizActivitiesTests
    {
        /// <summary>The nearest line above the element with this text whose type is the given one (the element that holds it).</summary>
        static string Holder(List<string> tree, string text, string type, int nth = 0)
        {
            // One entry is added for each line that contains the text. A text shown several times,
            // such as one answer copy per learner, therefore yields several holders, in tree
            // order.
            var found = new List<string>();
            for (int i = 0; i < tree.Count; i++)
            {
                if (!tree[i].Contains(text)) continue;
                // Depth is the count of leading whitespace, so a holder must be strictly less
                // indented than the text line.
                int depth = tree[i].Length - tree[i].TrimStart().Length;
                // Walks upward and keeps only the first line of the right type, so the innermost
                // holder wins; if there is none, that occurrence adds nothing.
                for (int j = i - 1; j >= 0; j--)
                    if (tree[j].TrimStart().StartsWith(type + " ") && tree[j].Length - tree[j].TrimStart().Length < depth) { found.Add(tree[j]); break; }
            }
            // Collapsed holders are dropped before counting, so nth counts only visible elements.
            // If fewer than nth+1 remain, ElementAt throws, and the test fails with that exception
            // rather than with an assertion.
            return found.Where(l => !l.Contains(" collapsed")).ElementAt(nth);
        }

        /// <summary>The screen once it shows what is awaited (the clock is real: starts and animations take their time), or after 8 s.</summary>
        static List<string> Until(HostProcess host, Func<List<string>, bool> seen)
        {
            // Reads the tree at waited 0, 100, … 8000, which is at most 81 reads and 80 waits.
            // After the limit the last tree is returned anyway, and the caller's assertion
            // decides.
            for (int waited = 0; ; waited += 100)
            {
                var tree = host.Tree();
                if (seen(tree) || waited >= 8000) return tree;
                host.Send("wait 100");
            }
        }

        /// <summary>
        /// True as soon as any element on screen reports its media as Playing.
        /// </summary>
        static bool Playing(List<string> tree) { return tree.Any(l => l.Contains("media=Playing")); }

        /// <summary>Every copy of every answer has reached its place on the ring.</summary>
        static bool Ringed(List<string> tree)
        {
            // Every AnswerControl line counts here, collapsed copies included.
            var answers = tree.Where(l => l.Contains(" AnswerControl (")).Select(HostProcess.Centre).ToList();
            // An answer counts as placed when its centre is more than 250 px from x 512 or more
            // than 200 px from y 384, where the card sits. For example, (700,400) is 188 and 16
            // away, so it is not placed yet; (800,384) is 288 away in x, so it is. An empty list
            // is false, so a screen with no answers never passes.
            return answers.Count > 0 && answers.All(a => Math.Abs(a.X - 512) > 250 || Math.Abs(a.Y - 384) > 200);
        }

        /// <summary>The screen once the label with this text rests at the point.</summary>
        static List<string> Settled(HostProcess host, string text, int x, int y)
        {
            // Quoting the whole attribute keeps "Sun" from matching a longer text that merely
            // starts with it.
            text = "text=\"" + text + "\"";
            // The Any check runs first because Holder would throw if the text were not on screen
            // yet. The label must then lie within 3 px of the point on both axes.
            return Until(host, t => t.Any(l => l.Contains(text)) && HostProcess.Centre(Holder(t, text, "LabelControl")) is var c && Math.Abs(c.X - x) <= 3 && Math.Abs(c.Y - y) <= 3);
        }

        /// <summary>
        /// Starts the drag at the centre of the given element line. The default 600 ms wait lets
        /// the drop animation finish before the next read.
        /// </summary>
        static void Drag(HostProcess host, string line, int x, int y, int wait = 600)
        {
            var from = HostProcess.Centre(line);
            host.Send($"drag {from.X} {from.Y} {x} {y}");
            host.Send($"wait {wait}");
        }

        /// <summary>
        /// Both bounds are inclusive: with within 3, x may lie anywhere from x-3 to x+3.
        /// </summary>
        static void Near((int X, int Y) at, int x, int y, int within = 3)
        {
            Assert.InRange(at.X, x - within, x + within);
            Assert.InRange(at.Y, y - within, y + within);
        }

        /// <summary>
        /// Single throws if the arrow is missing or appears more than once. The 700 ms wait covers
        /// the change of question.
        /// </summary>
        static void Toolbar(HostProcess host, string arrow)
        {
            var at = HostProcess.Centre(host.Tree().Single(l => l.Contains("toolbar_" + arrow + "_arrow")));
            host.Send($"tap {at.X} {at.Y}");
            host.Send("wait 700");
        }

        const string Card = "QuestionControl";

        /// <summary>
        /// Extra files go under saved/MultipleChoice, and config.xml is appended last. The
        /// activities are wrapped in a version 2.5 TableApplication.
        /// </summary>
        static string MultipleChoice(string activities, params (string Path, byte[] Bytes)[] more)
        {
            return Files.Folder(more.Select(f => ("saved/MultipleChoice/" + f.Path, f.Bytes)).Append(("saved/MultipleChoice/config.xml",
                Files.Text("<TableApplication version=\"2.5\">" + activities + "</TableApplication>"))).ToArray());
        }

        /// <summary>
        /// A trailing "*" marks an answer correct and is trimmed. For example, "Apple*" becomes
        /// &lt;answer text="Apple" correct="true" /&gt; and "Pear" becomes &lt;answer text="Pear"
        /// /&gt;. Attributes are inserted as given.
        /// </summary>
        static string Activity(string attributes, string question, params string[] answers)
        {
            return "<activity " + attributes + "><question text=\"" + question + "\" /><answers>" +
                string.Concat(answers.Select(a => "<answer text=\"" + a.TrimEnd('*') + "\"" + (a.EndsWith("*") ? " correct=\"true\"" : "") + " />")) + "</answers></activity>";
        }

        static void Vote(HostProcess host, params string[] answers)
        {
            // The tree is re-read before each drag because a docked vote collapses the copy it
            // came from. Holder then skips that copy, so a repeated name such as "Blue", "Blue"
            // takes a copy that is still visible.
            foreach (string a in answers) Drag(host, Holder(host.Tree(), "text=\"" + a + "\"", "AnswerControl"), 512, 384, 300);
        }

        [Fact]
        public void MultipleChoiceDocksVotesOnTheCardAndJudgesThemWhenAllHaveVoted()
        {
            // The first activity is written out in full so that its question and its correct
            // answer carry audio files of 1.5 s and 1 s. The second is built with Activity.
            string content = Files.Folder(
                ("saved/MultipleChoice/config.xml", Files.Text("<TableApplication version=\"2.5\"><Instructions>Go.</Instructions><activities>" +
                    "<activity rules=\"allmustagree\"><question text=\"Sky?\" audioMode=\"File\" audioContent=\"q.wav\" /><answers>" +
                    "<answer text=\"Blue\" correct=\"true\" audioMode=\"File\" audioContent=\"a.wav\" /><answer text=\"Red\" /><answer text=\"Green\" /></answers></activity>" +
                    Activity("rules=\"allmustagree\"", "Fruit?", "Apple*", "Pear", "Plum") + "</activities></TableApplication>")),
                ("saved/MultipleChoice/q.wav", Files.Wav(1500)), ("saved/MultipleChoice/a.wav", Files.Wav(1000)));
            using (var host = new HostProcess("MultipleChoicePreview", content))
            {
                // The instructions, and the question's audio only once they have faded.
                var tree = Until(host, Playing);
                // Until returns after 8 s even without playback, so this assertion is what fails
                // if the question audio never starts.
                Assert.True(Playing(tree));
                // The instruction text must appear on four elements.
                Assert.Equal(4, tree.Count(l => l.Contains("text=\"Go.\"")));
                Assert.Contains("opacity=0 ", tree.Single(l => l.Contains("EdgeDockPanel")));

                // The card in the centre and one copy of every answer for each of the three learners.
                Near(HostProcess.Centre(Holder(tree, "text=\"Sky?\"", Card)), 512, 384);
                // Three copies of each of the three answers, which gives the nine AnswerControls
                // counted below.
                foreach (string a in new[] { "Blue", "Red", "Green" })
                    Assert.Equal(3, tree.Count(l => l.Contains("text=\"" + a + "\"")));
                Assert.Equal(9, tree.Count(l => l.Contains("AnswerControl (")));

                // An answer with audio plays it on a tap.
                tree = Until(host, t => !Playing(t) && Ringed(t));
                // The test waits for the question audio to stop and the ring to form, so that
                // Playing afterwards can only come from this tap.
                var blue = HostProcess.Centre(Holder(tree, "text=\"Blue\"", "AnswerControl"));
                host.Send($"tap {blue.X} {blue.Y}");
                Assert.True(Playing(Until(host, Playing)));

                // A vote dropped on the card docks in it; pressing the docked vote brings it back
                // out under the finger, and it follows the finger off the card.
                Vote(host, "Blue");
                tree = host.Tree();
                string docked = Holder(tree, "text=\"Blue\"", "DockedAnswerControl");
                // The docked vote's line must come after the card's line in the tree.
                Assert.True(tree.IndexOf(docked) > tree.FindIndex(l => l.Contains(Card)));
                // The copy that was dragged in stays in the tree but collapsed.
                Assert.Contains(tree, l => l.Contains("AnswerControl (") && l.Contains(" collapsed"));
                var at = HostProcess.Centre(docked);
                host.Send($"down {at.X} {at.Y}");
                host.Send("wait 100");
                tree = host.Tree();
                Assert.DoesNotContain(tree, l => l.Contains("DockedAnswerControl"));
                // The freed answer must appear within 2 px of the press point.
                Assert.Contains(tree, l => l.Contains("AnswerControl (") && !l.Contains(" collapsed") && Math.Abs(HostProcess.Centre(l).X - at.X) <= 2 && Math.Abs(HostProcess.Centre(l).Y - at.Y) <= 2);
                // Ten moves of (30,25) carry the finger 300 px right and 250 px down before it
                // lifts there.
                for (int i = 1; i <= 10; i++) host.Send($"move {at.X + 30 * i} {at.Y + 25 * i}");
                host.Send($"up {at.X + 300} {at.Y + 250}");
                host.Send("wait 300");
                Assert.DoesNotContain(host.Tree(), l => l.Contains("DockedAnswerControl"));

                // A split vote: every answer flies back to its place and the card is empty.
                Vote(host, "Blue", "Blue", "Red");
                // Three votes with a split: the test waits until the answers are back on the ring,
                // then requires no docked vote and all nine copies visible.
                tree = Until(host, Ringed);
                Assert.DoesNotContain(tree, l => l.Contains("DockedAnswerControl"));
                // Nine visible copies means every collapsed copy was restored.
                Assert.Equal(9, tree.Count(l => l.Contains("AnswerControl (") && !l.Contains(" collapsed")));

                // All agree on the right answer: the compliment (it takes the instructions' place),
                // then the next question.
                Vote(host, "Blue", "Blue", "Blue");
                // A unanimous correct vote replaces both the question and the instructions.
                tree = Until(host, t => t.Any(l => l.Contains("text=\"Fruit?\"")) && Ringed(t));
                Assert.DoesNotContain(tree, l => l.Contains("text=\"Sky?\"") || l.Contains("text=\"Go.\""));

                // Previous and Next on the toolbar.
                Toolbar(host, "left");
                // Previous goes back to the first question even though it was already answered.
                Assert.Contains(host.Tree(), l => l.Contains("text=\"Sky?\""));
                Toolbar(host, "right");
                Assert.Contains(host.Tree(), l => l.Contains("text=\"Fruit?\""));
            }
        }

        [Fact]
        public void MultipleChoiceGoesByTheMajorityAndOnWhenTheRightAnswerIsNotRequiredThenEnds()
        {
            // The first activity goes by majority. The second requires agreement but not the right
            // answer.
            string content = MultipleChoice("<activities>" + Activity("rules=\"majorityrules\"", "Fruit?", "Apple*", "Pear", "Plum") +
                Activity("rules=\"allmustagree\" correctrequired=\"false\"", "Moon?", "Yes*", "No", "Maybe") + "</activities>");
            using (var host = new HostProcess("MultipleChoicePreview", content))
            {
                // Votes are cast only once the answers are on the ring, so their positions are
                // stable.
                Until(host, Ringed);
                // Two of three votes for the correct Apple are enough under majority rules to move
                // to Moon?.
                Vote(host, "Apple", "Apple", "Pear");
                Assert.True(Ringed(Until(host, t => t.Any(l => l.Contains("text=\"Moon?\"")) && Ringed(t))));

                // A wrong vote moves on all the same; after the last question the activity ends.
                Vote(host, "No", "No", "No");
                // After the last activity the card and every answer are removed, not just hidden.
                var tree = Until(host, t => !t.Any(l => l.Contains(Card)));
                Assert.DoesNotContain(tree, l => l.Contains(Card) || l.Contains("AnswerControl"));
            }
        }

        [Fact]
        public void MultipleChoiceGivesALongAnswerTheSmallFont()
        {
            // 13 letters: too wide for a 64-pixel docked vote at 9 points, one line of 52 pixels at 8.
            string content = MultipleChoice("<activities>" + Activity("", "Cell?", "Mitochondrion*", "Wall", "Leaf") + "</activities>");
            using (var host = new HostProcess("MultipleChoicePreview", content))
            {
                Until(host, Ringed);
                Vote(host, "Mitochondrion");
                var tree = Until(host, t => t.Any(l => l.Contains("DockedAnswerControl")));
                // SkipWhile starts the search at the docked vote, so the match is its own text
                // line and not one of the ring copies.
                var text = HostProcess.Bounds(tree.SkipWhile(l => !l.Contains("DockedAnswerControl")).First(l => l.Contains("text=\"Mitochondrion\"")));
                // The expected 52 by 10 px is the one-line size at the smaller font.
                Assert.Equal((52, 10), (text.W, text.H));
            }
        }

        /// <summary>
        /// Same layout as MultipleChoice but under saved/HotSpaces, and with no version attribute.
        /// </summary>
        static string HotSpaces(string questions, params (string Path, byte[] Bytes)[] more)
        {
            return Files.Folder(more.Select(f => ("saved/HotSpaces/" + f.Path, f.Bytes)).Append(("saved/HotSpaces/config.xml",
                Files.Text("<TableApplication><questions>" + questions + "</questions></TableApplication>"))).ToArray());
        }

        [Fact]
        public void HotSpacesRegionsTakeTheirLabelsAndCompleteTheQuestion()
        {
            // Question one has four blocks starting at x 800. Its regions are sky, a rectangle
            // spanning x 100–400 and y 60–260; pond, an ellipse centred at (250,375); and hill, a
            // triangle. Question two holds a single block, Cup, and uses a background of a
            // different size.
            string content = HotSpaces(
                "<HotSpacesQuestion showHints=\"true\"><backgroundImage>one.png</backgroundImage><Blocks>" +
                "<Block text=\"Sun\" X=\"800\" Y=\"150\" endRegion=\"sky\" /><Block text=\"Cloud\" X=\"800\" Y=\"300\" endRegion=\"sky\" />" +
                "<Block text=\"Fish\" X=\"800\" Y=\"450\" endRegion=\"pond\" /><Block text=\"Goat\" X=\"800\" Y=\"600\" endRegion=\"hill\" audioMode=\"File\" audioContent=\"goat.wav\" />" +
                "</Blocks><Regions><Rectangle regionID=\"sky\" X=\"100\" Y=\"60\" width=\"300\" height=\"200\" />" +
                "<Ellipse regionID=\"pond\" X=\"100\" Y=\"300\" width=\"300\" height=\"150\" /><Polygon regionID=\"hill\" Points=\"100,720,250,480,400,720\" /></Regions></HotSpacesQuestion>" +
                "<HotSpacesQuestion><backgroundImage>two.png</backgroundImage><Blocks><Block text=\"Cup\" X=\"800\" Y=\"200\" endRegion=\"box\" /></Blocks>" +
                "<Regions><Rectangle regionID=\"box\" X=\"100\" Y=\"300\" width=\"300\" height=\"200\" /></Regions></HotSpacesQuestion>",
                ("one.png", Png.Bytes(1024, 768)), ("two.png", Png.Bytes(800, 600)), ("goat.wav", Files.Wav(1000)));
            using (var host = new HostProcess("HotSpaces", content))
            {
                // Goat is the last block, so once it rests at (800,600) the layout has settled.
                var tree = Settled(host, "Goat", 800, 600);
                Assert.Contains(tree, l => l.Contains("background=ImageBrush stream 1024x768"));
                // The polygon region must show up as a Path, alongside the Rectangle and Ellipse,
                // each with a white stroke.
                foreach (var region in new[] { "Rectangle", "Ellipse", "Path" })
                    Assert.Contains(tree, l => l.TrimStart().StartsWith(region + " ") && l.Contains("stroke=#FFFFFFFF"));
                Near(HostProcess.Centre(Holder(tree, "text=\"Sun\"", "LabelControl")), 800, 150);
                // A region's shapes: its glow, its dark backdrop and its dashed outline.
                string Glow(List<string> t, string kind) { return t[t.FindIndex(l => l.Contains(kind + "RegionControl")) + 1]; }
                // Glow and Outline depend on the fixed order glow, backdrop, outline directly
                // after the region's line.
                string Outline(List<string> t, string kind) { return t[t.FindIndex(l => l.Contains(kind + "RegionControl")) + 3]; }

                var goat = HostProcess.Centre(Holder(tree, "text=\"Goat\"", "LabelControl"));
                host.Send($"tap {goat.X} {goat.Y}");
                Assert.True(Playing(Until(host, Playing)));

                // Over a region the label's backdrop turns orange; dropped there it joins the region,
                // which hints while it holds only some of its labels.
                host.Send("down 800 150");
                // Each step moves 8 px and waits 10 ms, from x 792 down to 208: 74 moves that end
                // inside the sky rectangle.
                for (int x = 792; x > 200; x -= 8) host.Send($"move {x} 150\nwait 10");
                // The orange fill is the backdrop shown while a label is over a region.
                Assert.Contains(Until(host, t => t.Any(l => l.Contains("fill=#FFFFA500"))), l => l.Contains("fill=#FFFFA500"));
                host.Send("up 200 150");
                // A joined label drops to opacity 0.7.
                tree = Until(host, t => Holder(t, "text=\"Sun\"", "LabelControl").Contains("opacity=0.7"));
                Assert.Contains("opacity=0.7", Holder(tree, "text=\"Sun\"", "LabelControl"));
                // The sky holds one of its two labels, so its glow shows while its outline stays
                // white. The pond holds none, so its glow stays collapsed.
                Assert.DoesNotContain(" collapsed", Glow(tree, "Rectangle"));
                Assert.Contains("stroke=#FFFFFFFF", Outline(tree, "Rectangle"));
                Assert.Contains(" collapsed", Glow(tree, "Ellipse"));

                // With exactly its right labels a region is complete.
                Drag(host, Holder(tree, "text=\"Cloud\"", "LabelControl"), 300, 200);
                // Cloud at (300,200) lies inside the sky, which now holds exactly Sun and Cloud.
                tree = host.Tree();
                // Magenta is the complete outline.
                Assert.Contains("stroke=#FFFF00FF", Outline(tree, "Rectangle"));
                // (250,375) is the centre of the pond ellipse.
                Drag(host, Holder(tree, "text=\"Fish\"", "LabelControl"), 250, 375);
                Assert.Contains("stroke=#FFFF00FF", Outline(host.Tree(), "Ellipse"));

                // All complete: the compliment and the next question with its own background.
                Drag(host, Holder(tree, "text=\"Goat\"", "LabelControl"), 250, 650, 3000);
                // Goat lands at (250,650) inside the hill triangle, and the 3000 ms wait covers
                // the compliment and the change of question.
                tree = host.Tree();
                Assert.Contains(tree, l => l.Contains("background=ImageBrush stream 800x600"));
                Assert.Contains(tree, l => l.Contains("text=\"Cup\""));
                Assert.DoesNotContain(tree, l => l.Contains("text=\"Sun\""));

                // Going back shows question one again with its labels at their start points rather
                // than in their regions.
                Toolbar(host, "left");
                tree = host.Tree();
                Assert.Contains(tree, l => l.Contains("background=ImageBrush stream 1024x768"));
                Near(HostProcess.Centre(Holder(tree, "text=\"Sun\"", "LabelControl")), 800, 150);
                Toolbar(host, "right");
                Assert.Contains(host.Tree(), l => l.Contains("text=\"Cup\""));
            }
        }

        /// <summary>
        /// The version parameter lets a test swap the default 2.5 for 2.0.
        /// </summary>
        static string HotSpots(string mappings, string version = "2.5", params (string Path, byte[] Bytes)[] more)
        {
            return Files.Folder(more.Select(f => ("saved/HotSpots/" + f.Path, f.Bytes)).Append(("saved/HotSpots/config.xml",
                Files.Text("<TableApplication version=\"" + version + "\"><questions>" + mappings + "</questions></TableApplication>"))).ToArray());
        }

        /// <summary>
        /// Two start labels and two end dots. The drags below show North belongs to the dot at
        /// (512,120) and South to the dot at (512,650).
        /// </summary>
        const string NorthAndSouth = "<mapping><start Background=\"one.png\"><block Text=\"North\" X=\"150\" Y=\"150\" />" +
            "<block Text=\"South\" X=\"150\" Y=\"600\" audioMode=\"File\" audioContent=\"south.wav\" /></start>" +
            "<end><block X=\"512\" Y=\"120\" /><block X=\"512\" Y=\"650\" /></end></mapping>";

        [Fact]
        public void HotSpotsLabelsLockAtTheirDots()
        {
            string content = HotSpots(NorthAndSouth + "<mapping><start Background=\"two.png\"><block Text=\"Head\" X=\"150\" Y=\"200\" /></start>" +
                "<end><block X=\"512\" Y=\"150\" /></end></mapping>", "2.5",
                ("one.png", Png.Bytes(1024, 768)), ("two.png", Png.Bytes(800, 600)), ("south.wav", Files.Wav(1000)));
            using (var host = new HostProcess("HotSpotsPreview", content))
            {
                // South is the last block, so once it rests at (150,600) the layout has settled.
                var tree = Settled(host, "South", 150, 600);
                Assert.Contains(tree, l => l.Contains("background=ImageBrush stream 1024x768"));
                Near(HostProcess.Centre(Holder(tree, "text=\"North\"", "LabelControl")), 150, 150);
                // The dots are taken in tree order and compared with the end blocks in the same
                // order.
                var dots = tree.Where(l => l.Contains("HotSpotControl")).Select(HostProcess.Centre).ToList();
                Near(dots[0], 512, 120);
                Near(dots[1], 512, 650);

                // (150,600) is South's start point, and South carries the audio.
                host.Send("tap 150 600");
                Assert.True(Playing(Until(host, Playing)));

                // Dropped away from its dot a label stays where it fell.
                Drag(host, Holder(tree, "text=\"South\"", "LabelControl"), 300, 400);
                // (300,400) is far more than 60 px from South's dot, so the label stays where it
                // fell; the 30 px tolerance allows for drift.
                Near(HostProcess.Centre(Holder(host.Tree(), "text=\"South\"", "LabelControl")), 300, 400, 30);

                // Within 60 pixels of its dot it snaps there and locks: it no longer moves.
                Drag(host, Holder(tree, "text=\"North\"", "LabelControl"), 540, 150);
                // (540,150) lies about 41 px from (512,120), since sqrt(28²+30²) ≈ 41, so North
                // snaps to its dot.
                string north = Holder(host.Tree(), "text=\"North\"", "LabelControl");
                Near(HostProcess.Centre(north), 512, 120, 1);
                Assert.Contains("opacity=0.7", north);
                Drag(host, north, 300, 300);
                // The line must be identical after the drag, so neither position nor any other
                // attribute changed.
                Assert.Equal(north, Holder(host.Tree(), "text=\"North\"", "LabelControl"));

                // All locked: the compliment and the next mapping.
                Drag(host, Holder(host.Tree(), "text=\"South\"", "LabelControl"), 500, 640, 3000);
                // (500,640) is about 16 px from South's dot, so it locks too. Both locked brings
                // the next mapping after the 3000 ms wait.
                tree = host.Tree();
                Assert.Contains(tree, l => l.Contains("background=ImageBrush stream 800x600"));
                Assert.Contains(tree, l => l.Contains("text=\"Head\""));

                Toolbar(host, "left");
                Near(HostProcess.Centre(Holder(host.Tree(), "text=\"North\"", "LabelControl")), 150, 150);
                Toolbar(host, "right");
                Assert.Contains(host.Tree(), l => l.Contains("text=\"Head\""));
            }
        }

        [Fact]
        public void HotSpotsPushesAStartTooNearItsEndOutAlongTheLine()
        {
            // End (100,100), start (130,140): 50 apart, so the start moves out to 61, at (136.6,148.8).
            string content = HotSpots("<mapping><start><block Text=\"Near\" X=\"130\" Y=\"140\" /></start><end><block X=\"100\" Y=\"100\" /></end></mapping>");
            using (var host = new HostProcess("HotSpotsPreview", content))
            {
                // Settled accepts 3 px around the rounded point, and the next line then tightens
                // that to 1 px.
                Settled(host, "Near", 137, 149);
                Near(HostProcess.Centre(Holder(host.Tree(), "text=\"Near\"", "LabelControl")), 137, 149, 1);
            }
        }

        [Fact]
        public void HotSpotsDotLiesBelowALabelDroppedOverIt()
        {
            string content = HotSpots(NorthAndSouth, "2.5", ("south.wav", Files.Wav(1000)));
            using (var host = new HostProcess("HotSpotsPreview", content))
            {
                // South is dropped on North's dot, which is 530 px from its own, so it stays there
                // on top of the dot.
                Drag(host, Holder(Settled(host, "South", 150, 600), "text=\"South\"", "LabelControl"), 512, 120, 700);
                // The test first waits for South's drop audio to end, so Playing afterwards must
                // come from the tap, which hits the label.
                Until(host, t => !Playing(t));
                host.Send("tap 512 120");
                Assert.True(Playing(Until(host, Playing)));
            }
        }

        [Fact]
        public void WithNothingToAskHotSpacesAndHotSpotsShowAnEmptyCanvas()
        {
            // HotSpaces gets no questions, and HotSpots gets a mapping with version 2.0; the test
            // expects both to show no labels.
            foreach (var (app, content) in new[] { ("HotSpaces", HotSpaces("")), ("HotSpotsPreview", HotSpots(NorthAndSouth, "2.0")) })
            {
                using (var host = new HostProcess(app, content))
                {
                    // Gives the start time to pass before Next is tapped.
                    host.Send("wait 800");
                    Toolbar(host, "right");
                    var tree = host.Tree();
                    // The canvas is the Manager element with the purple default background.
                    Assert.Contains(tree, l => l.Contains("Manager (") && l.Contains("Backgrounds/purple_4x3.png"));
                    Assert.DoesNotContain(tree, l => l.Contains("LabelControl"));
                    // A substring check: the host's collected error text must not contain "Error".
                    Assert.DoesNotContain("Error", host.Errors);
                }
            }
        }
    }
}
