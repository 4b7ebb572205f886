/*
 * Drives NarrowItDownPreview through a HostProcess by sending text commands (wait, tap, drag,
 * down/move/up, finger) and reading the screen back through Tree(), one text line per element
 * whose indentation gives its depth. Content builds the served folder from pictures, sounds, the
 * shipped strings and optional default.xml and config.xml. Panels cuts that tree into the three
 * player panels, so lines can be found per player. Choose plays from the menu through the spinner
 * to the secret card, and Discard and CloseRound then play a question round. Steps are paced by
 * explicit waits rather than by events, so the tests depend on their timings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>NarrowItDown started by NarrowItDownPreview: three players (top, left, bottom), four cards, the mouse as a finger.</summary>
    public class NarrowItDownTests
    {
        /// <summary>
        /// Fruit is the first activity, with four cards, and Grape has no picture. The second
        /// activity, Two, is why the menu shows two buttons. The tests expect a chooser to start
        /// with three lit stars.
        /// </summary>
        const string Config = "<TableApplication name=\"NarrowItDown\" version=\"2.5\"><Activities>" +
            "<Activity ActivityName=\"Fruit\" ActivityImage=\"fruit.png\" Tries=\"3\"><Cards>" +
            "<Card><File>apple.png</File><Label>Apple</Label></Card><Card><File>pear.png</File><Label>Pear</Label></Card>" +
            "<Card><File>plum.png</File><Label>Plum</Label></Card><Card><Label>Grape</Label></Card></Cards></Activity>" +
            "<Activity ActivityName=\"Two\" ActivityImage=\"fruit.png\" Tries=\"3\"><Cards><Card><Label>One</Label></Card><Card><Label>Two</Label></Card></Cards></Activity>" +
            "</Activities></TableApplication>";

        /// <summary>The shipped localized strings (the end messages).</summary>
        static readonly string Strings = Path.Combine(HostProcess.Root, "content", "Plugins", "NarrowItDown", "en", "application.strings");

        /// <summary>A content folder: default.xml (none when null) and config.xml, pictures, long instruction sounds.</summary>
        static string Content(string defaultXml = "<Params />", string config = Config)
        {
            // The instruction sounds last 2 s and 4 s, long enough that the tests can find a
            // MediaElement still in the Playing state.
            var files = new List<(string, byte[])>
            {
                ("saved/NarrowItDown/fruit.png", Png.Bytes(200, 200)), ("saved/NarrowItDown/apple.png", Png.Bytes(200, 200)),
                ("saved/NarrowItDown/pear.png", Png.Bytes(200, 200)), ("saved/NarrowItDown/plum.png", Png.Bytes(200, 200)),
                ("Plugins/NarrowItDown/en/ChooseACard.wav", Files.Wav(2000)), ("Plugins/NarrowItDown/en/AskAQuestion.wav", Files.Wav(4000)),
                ("Plugins/NarrowItDown/en/application.strings", File.ReadAllBytes(Strings)),
            };
            // Passing null leaves default.xml out, so the built-in defaults are used.
            if (defaultXml != null) files.Add(("saved/NarrowItDown/default.xml", Files.Text(defaultXml)));
            // Passing null leaves config.xml out, so the run without any activities can be
            // checked.
            if (config != null) files.Add(("saved/NarrowItDown/config.xml", Files.Text(config)));
            return Files.Folder(files.ToArray());
        }

        /// <summary>The player panels in build order (top, left, bottom), each as its lines of `tree`.</summary>
        static List<List<string>> Panels(List<string> tree)
        {
            // Each panel starts at a StackPanel indented 18 spaces, and panels are taken in tree
            // order: 0 top, 1 left, 2 bottom.
            var starts = Enumerable.Range(0, tree.Count).Where(i => tree[i].StartsWith(new string(' ', 18) + "StackPanel")).ToList();
            // The last panel ends at the first Canvas indented 16 spaces at or after its start.
            int end = tree.FindIndex(starts.Last(), l => l.StartsWith(new string(' ', 16) + "Canvas"));
            // Each earlier panel ends where the next begins. Example: starts [40, 70, 100] and end
            // 130 give the ranges 40..69, 70..99 and 100..129.
            return starts.Select((s, k) => tree.GetRange(s, (k + 1 < starts.Count ? starts[k + 1] : end) - s)).ToList();
        }

        /// <summary>Asserts that, the given time after the first screen, no menu shows and every panel has faded out.</summary>
        static void FadedWithNoMenu(HostProcess host, int ms)
        {
            // The first 1500 ms and Tree read mark the first screen. That tree is not checked;
            // only the one read ms later is.
            host.Send("wait 1500");
            host.Tree();
            host.Send("wait " + ms);
            var tree = host.Tree();
            Assert.DoesNotContain(tree, l => l.Contains("RoundImageButton ("));
            // The fifth line (index 4) of every panel must carry collapsed.
            Assert.All(Panels(tree), p => Assert.Contains("collapsed", p[4]));
        }

        /// <summary>
        /// First throws when no line holds the key, which fails the test at that step.
        /// </summary>
        static string Line(List<string> lines, string key) { return lines.First(l => l.Contains(key)); }

        /// <summary>The board's card that shows the label.</summary>
        static string Card(List<string> tree, string label)
        {
            // A card matches when its label text appears within the 16 lines after its ImageCard
            // line. First throws if no card shows the label.
            return tree.Where((l, i) => l.Contains("ImageCard") && tree.Skip(i + 1).Take(16).Any(t => t.Contains("text=\"" + label + "\""))).First();
        }

        /// <summary>
        /// Visibility is read only from the collapsed marker in the element's line.
        /// </summary>
        static bool Shown(string line) { return !line.Contains("collapsed"); }

        /// <summary>A point inside an element, clear of the preview's toolbar on the left edge.</summary>
        static (int X, int Y) Inside(string line)
        {
            var b = HostProcess.Bounds(line);
            // Only elements reaching past x 90 are pushed to at least x 80. Example: X 0 and W 120
            // give centre 60, which becomes 80; with W 80 the element ends before 90, so its
            // centre 40 is kept.
            return (b.X + b.W > 90 ? Math.Max(b.X + b.W / 2, 80) : b.X + b.W / 2, b.Y + b.H / 2);
        }

        static void Tap(HostProcess host, string line)
        {
            // Each tap is followed by a 200 ms wait before the next command.
            host.Send($"tap {Inside(line).X} {Inside(line).Y}");
            host.Send("wait 200");
        }

        static void Drag(HostProcess host, string from, string to, int wait = 1500)
        {
            // The drag starts at the card's centre and ends at a point on the target that is clear
            // of the toolbar. 2000 ms then pass before the method returns.
            var a = HostProcess.Centre(from);
            var b = Inside(to);
            host.Send($"drag {a.X} {a.Y} {b.X} {b.Y}");
            host.Send("wait 2000");
        }

        /// <summary>The screen once it shows what is awaited (checked every 300 ms, for at most 9 s).</summary>
        static List<string> Until(HostProcess host, Func<List<string>, bool> shown)
        {
            List<string> tree = null;
            // The tree is read before each check, and the wait follows a failed check, so there
            // are at most 30 reads and 30 waits of 300 ms. If the condition never holds, the last
            // tree is still returned and the caller's assertions fail on it.
            for (int i = 0; i < 30 && !shown(tree = host.Tree()); i++) host.Send("wait 300");
            return tree;
        }

        /// <summary>Chooses the first activity in the menu and flicks the spinner; returns the chooser's panel index.</summary>
        static int Spin(HostProcess host)
        {
            host.Send("wait 1500");
            // Waits for the menu, then taps its first RoundImageButton, which chooses the first
            // activity (Fruit).
            Tap(host, Until(host, t => t.Any(l => l.Contains("RoundImageButton ("))).First(l => l.Contains("RoundImageButton (")));
            host.Send("wait 1500");
            // A drag from right of centre up towards the top edge is the flick that sets the
            // spinner going.
            host.Send("drag 800 384 512 100");
            // The others are told to close their eyes.
            return Panels(Until(host, t => Panels(t).Count(p => Shown(Line(p, "Turn-Around"))) == 2)).FindIndex(p => !Shown(Line(p, "Turn-Around")));
        }

        /// <summary>From the start to the asker's turn: Apple is the secret card. Returns the chooser and the asker.</summary>
        static (int Chooser, int Asker) Choose(HostProcess host)
        {
            int chooser = Spin(host);
            host.Send("wait 2000");
            var tree = host.Tree();
            // Apple is dropped on the chooser's Drop-Zone-Square. The Until below waits for
            // SecretCard to appear in that panel.
            Drag(host, Card(tree, "Apple"), Line(Panels(tree)[chooser], "Drop-Zone-Square"), 0);
            Until(host, t => Panels(t)[chooser].Any(l => l.Contains("SecretCard")));
            host.Send("wait 300");
            // The asker is the next panel in build order: chooser 2 gives asker 0.
            return (chooser, (chooser + 1) % 3);
        }

        static void Discard(HostProcess host, int panel, string label)
        {
            var tree = host.Tree();
            // The tree is read afresh, because earlier drags have moved cards.
            Drag(host, Card(tree, label), Line(Panels(tree)[panel], "GarbageCan"));
        }

        /// <summary>A point on a can 40 px off its centre, away from the board, where the shadow of a card turned towards it never reaches.</summary>
        static (int X, int Y) OnCan(string can)
        {
            // Computes a point 40 px from the can's centre, along the line leading away from the
            // screen centre (512, 384).
            var (x, y) = HostProcess.Centre(can);
            double d = Math.Sqrt((x - 512) * (x - 512) + (y - 384) * (y - 384)) / 40;
            // Example: a can centred at (512, 700) is 316 px away, so d is 7.9 and the point
            // becomes (512, 740).
            return ((int)Math.Round(x + (x - 512) / d), (int)Math.Round(y + (y - 384) / d));
        }

        /// <summary>Every player but the chooser ticks the others' discards and closes their can.</summary>
        static void CloseRound(HostProcess host, int chooser)
        {
            // Everyone but the chooser takes part: with chooser 1, that is panels 0 and 2.
            var others = new[] { 0, 1, 2 }.Where(i => i != chooser).ToList();
            // All the ticks use positions from this single tree, read before any tap.
            var tree = host.Tree();
            foreach (int i in others)
                foreach (string l in Panels(tree)[i].Where(l => l.Contains("IndexedImage") && Shown(l))) Tap(host, l);
            // The tree is read again after the ticks, before the cans are tapped.
            tree = host.Tree();
            foreach (int i in others)
            {
                var (x, y) = OnCan(Line(Panels(tree)[i], "GarbageCan"));
                // Each remaining player taps their own can, and 2000 ms follow the last tap.
                host.Send($"tap {x} {y}");
                host.Send("wait 200");
            }
            host.Send("wait 2000");
        }

        /// <summary>
        /// Uses the same match as Card, but returns whether any card shows the label instead of
        /// throwing.
        /// </summary>
        static bool HasCard(List<string> tree, string label) { return tree.Where((l, i) => l.Contains("ImageCard") && tree.Skip(i + 1).Take(16).Any(t => t.Contains("text=\"" + label + "\""))).Any(); }

        static int LitStars(List<string> panel)
        {
            // Stars with a 0x0 size are left out of the count.
            return panel.Count(l => l.Contains("star_lit.png") && !l.Contains("0x0"));
        }

        [Fact]
        public void SettingsComeFromDefaultXmlElseTheBuiltInDefaultAndAWrongConfigShowsNoMenu()
        {
            // CircleActivityChooserSize 400 gives a 400x400 chooser centred on (512, 384): 312 +
            // 200 = 512 and 184 + 200 = 384.
            using (var host = new HostProcess("NarrowItDownPreview", Content("<Params><CircleActivityChooserSize>400</CircleActivityChooserSize></Params>")))
            {
                host.Send("wait 1500");
                var tree = host.Tree();
                // There is one menu button for each activity in Config.
                Assert.Equal(2, tree.Count(l => l.Contains("RoundImageButton (")));
                Assert.Contains(tree, l => l.Contains("Canvas (312,184 400x400)"));
            }
            // Without default.xml the chooser is 500x500, still centred.
            using (var host = new HostProcess("NarrowItDownPreview", Content(null)))
            {
                host.Send("wait 1500");
                Assert.Contains(host.Tree(), l => l.Contains("Canvas (262,134 500x500)"));
            }
            // With version 2.4 in place of 2.5, no menu appears and the panels fade.
            using (var host = new HostProcess("NarrowItDownPreview", Content(config: Config.Replace("version=\"2.5\"", "version=\"2.4\""))))
            {
                FadedWithNoMenu(host, 1000);
            }
        }

        [Fact]
        public void WithoutConfigThePanelsFadeOutInTheirOwnTime()
        {
            // PlayerAreaFadeInTime is 20 and there is no config.xml. The panels must be collapsed
            // once 1500 + 3500 ms have passed.
            using (var host = new HostProcess("NarrowItDownPreview", Content("<Params><PlayerAreaFadeInTime>20</PlayerAreaFadeInTime></Params>", null)))
            {
                FadedWithNoMenu(host, 3500);
            }
        }

        [Fact]
        public void TheMenuStartsTheSpinnerWhichPicksTheChooserAndSpreadsTheCards()
        {
            using (var host = new HostProcess("NarrowItDownPreview", Content()))
            {
                int chooser = Spin(host);
                var tree = host.Tree();
                var panels = Panels(tree);
                Assert.InRange(chooser, 0, 2);
                Assert.Equal(2, panels.Count(p => Shown(Line(p, "Turn-Around"))));
                // The chooser is the one player whose Turn-Around stays hidden.
                Assert.False(Shown(Line(panels[chooser], "Turn-Around")));
                // Some MediaElement reaches Playing after the spin.
                Assert.Contains(Until(host, t => t.Any(l => l.Contains("MediaElement") && l.Contains("media=Playing"))), l => l.Contains("media=Playing"));
                // The cards are tossed on a spiral around the centre: some land right of it, some left.
                host.Send("wait 1500");
                // The screen centre is at x 512, so centres past 560 and below 460 show that cards
                // landed on both sides.
                var x = host.Tree().Where(l => l.Contains("ImageCard")).Select(l => HostProcess.Centre(l).X).ToList();
                Assert.Equal(4, x.Count);
                Assert.Contains(x, v => v > 560);
                Assert.Contains(x, v => v < 460);
            }
        }

        [Fact]
        public void TheChosenCardBecomesTheSecretThatASlideAcrossTheWellReveals()
        {
            // Inserting Lemon before Grape makes five cards.
            using (var host = new HostProcess("NarrowItDownPreview", Content(config: Config.Replace("<Card><Label>Grape", "<Card><Label>Lemon</Label></Card><Card><Label>Grape"))))
            {
                var (chooser, asker) = Choose(host);
                var tree = host.Tree();
                var panels = Panels(tree);
                Assert.Contains(panels[chooser], l => l.Contains("SecretCard"));
                // The five cards that land from the reshuffle are not dropped: all are on the board, every strip is empty.
                host.Send("wait 2500");
                var landed = host.Tree();
                // All five ImageCards are on the board, Apple included, and no strip shows a card.
                Assert.Equal(5, landed.Count(l => l.Contains("ImageCard")));
                Assert.DoesNotContain(landed, l => l.Contains("IndexedImage") && Shown(l));
                Assert.True(Shown(Line(panels[asker], "GarbageCan")));
                Assert.Contains(tree, l => l.Contains("MediaElement") && l.Contains("media=Playing"));

                // The secret's face is the first SquareImage in the chooser's panel, read from a
                // fresh tree on each call.
                string SecretFace() { return Panels(host.Tree())[chooser].First(l => l.Contains("SquareImage")); }
                Assert.Contains("collapsed", SecretFace());
                // Across the card as its player sees it (the left player's runs down the edge, clear of the toolbar).
                var b = HostProcess.Bounds(Line(panels[chooser], "SecretCard"));
                (int X, int Y) At(int i) { return chooser == 1 ? (b.X + b.W - 10, b.Y + 2 + i * (b.H - 4) / 8) : (b.X + 2 + i * (b.W - 4) / 8, b.Y + b.H / 2); }
                // For the left player (panel 1), the slide runs down 10 px inside the card's right
                // edge; for the others it runs across the middle. Example: b.X 300 and W 100 give
                // x = 302 + 12i, from 302 to 398.
                host.Send($"down {At(0).X} {At(0).Y}");
                for (int i = 1; i <= 8; i++) host.Send($"move {At(i).X} {At(i).Y}");
                host.Send("wait 100");
                // The face shows once the finger has crossed the card while still down.
                Assert.DoesNotContain("collapsed", SecretFace());
                host.Send($"up {At(8).X} {At(8).Y}");
                host.Send("wait 1000");
                // Within 1000 ms of lifting the finger, the face is hidden again.
                Assert.Contains("collapsed", SecretFace());
            }
        }

        [Fact]
        public void DiscardsAreTickedByOthersAndABadQuestionCostsAStar()
        {
            using (var host = new HostProcess("NarrowItDownPreview", Content()))
            {
                var (chooser, asker) = Choose(host);
                // Panel indices sum to 3, so the guesser is the panel left over: chooser 0 and
                // asker 1 give 2.
                int guesser = 3 - chooser - asker;
                Discard(host, asker, "Pear");
                Discard(host, asker, "Plum");
                var tree = host.Tree();
                Assert.False(HasCard(tree, "Pear"));
                // The guesser's strip shows a question mark on the discard until it is tapped, and
                // then a check mark.
                Assert.Contains(Panels(tree)[guesser], l => l.Contains("question_mark"));
                Tap(host, Panels(tree)[guesser].First(l => l.Contains("IndexedImage")));
                Assert.Contains(Panels(host.Tree())[guesser], l => l.Contains("check_mark"));

                // The asker's own discard dragged off the parking is carried back onto the board.
                var own = Inside(Panels(tree)[asker].Last(l => l.Contains("IndexedImage")));
                // Dragging the asker's last parked discard to the screen centre returns it to the
                // board: four cards, minus two discards, plus one, is three.
                host.Send($"drag {own.X} {own.Y} 512 384");
                host.Send("wait 2000");
                tree = host.Tree();
                Assert.Equal(3, tree.Count(l => l.Contains("ImageCard")));
                Assert.Single(Panels(tree)[asker], l => l.Contains("IndexedImage"));

                // Two fingers held on the asker's can light it once, over the whole can.
                string can = Line(Panels(tree)[asker], "GarbageCan");
                var on = OnCan(can);
                // Both fingers go down on the same point of the asker's can.
                host.Send($"finger 1 down {on.X} {on.Y}");
                host.Send($"finger 2 down {on.X} {on.Y}");
                host.Send("wait 100");
                tree = host.Tree();
                // The highlight is the line right after the GarbageCan line whose bounds match the
                // can's.
                int lit = tree.FindIndex(l => l.Contains("GarbageCan") && HostProcess.Bounds(l) == HostProcess.Bounds(can)) + 1;
                Assert.Contains("Rectangle", tree[lit]);
                Assert.Equal(HostProcess.Bounds(can), HostProcess.Bounds(tree[lit]));
                // There must be exactly one Rectangle, and it must cover the whole can.
                Assert.DoesNotContain("Rectangle", tree[lit + 1]);
                host.Send($"finger 1 up {on.X} {on.Y}");
                host.Send($"finger 2 up {on.X} {on.Y}");

                // One discard of four is a bad question: swept, and the chooser loses a star.
                CloseRound(host, chooser);
                tree = host.Tree();
                Assert.Equal(3, tree.Count(l => l.Contains("ImageCard")));
                // The discard is swept, leaving three cards, and the chooser falls from three lit
                // stars to two.
                Assert.Equal(2, LitStars(Panels(tree)[chooser]));
            }
        }

        [Fact]
        public void AGoodQuestionNeverCostsAStar()
        {
            // With these settings one discard of four counts as a good question: Pear is swept,
            // and all three stars stay lit.
            using (var host = new HostProcess("NarrowItDownPreview", Content("<Params><MinTotalForReward>2</MinTotalForReward><MinDiscardFactor>0.2</MinDiscardFactor></Params>")))
            {
                var (chooser, asker) = Choose(host);
                Discard(host, asker, "Pear");
                CloseRound(host, chooser);
                var tree = host.Tree();
                Assert.Equal(3, tree.Count(l => l.Contains("ImageCard")));
                Assert.Equal(3, LitStars(Panels(tree)[chooser]));
            }
        }

        [Fact]
        public void TheSecretCardDiscardedSendsTheCardsBackAndCostsAStar()
        {
            using (var host = new HostProcess("NarrowItDownPreview", Content()))
            {
                var (chooser, asker) = Choose(host);
                // Discarding the secret Apple together with Grape sends both back to the board.
                Discard(host, asker, "Apple");
                Discard(host, asker, "Grape");
                CloseRound(host, chooser);
                var tree = host.Tree();
                Assert.True(HasCard(tree, "Apple") && HasCard(tree, "Grape"));
                Assert.DoesNotContain(tree, l => l.Contains("IndexedImage") && Shown(l));
                // Every strip is left empty, and the chooser loses one star.
                Assert.Equal(2, LitStars(Panels(tree)[chooser]));
            }
        }

        [Fact]
        public void OneCardLeftWinsWithAStarPerLifeAndATapReturnsToTheMenu()
        {
            string settings = "<Params><EOGTouchDelay>1</EOGTouchDelay><RevealSecretCardScale>0.5</RevealSecretCardScale><RevealSecretCardScaleTime>10</RevealSecretCardScaleTime></Params>";
            using (var host = new HostProcess("NarrowItDownPreview", Content(settings)))
            {
                var (chooser, asker) = Choose(host);
                // Discarding every card except the secret Apple wins.
                foreach (string card in new[] { "Pear", "Plum", "Grape" }) Discard(host, asker, card);
                CloseRound(host, chooser);
                var tree = host.Tree();
                Assert.Contains(tree, l => l.Contains("text=\"Excellent questions!\""));
                var eog = HostProcess.Centre(Line(tree, "EOG"));
                // The end card is centred on the screen to within 3 px.
                Assert.InRange(eog.X, 509, 515);
                Assert.InRange(eog.Y, 381, 387);
                int stars = tree.FindIndex(l => l.Contains("StarsReward"));
                // Counts lit stars among the lines indented 20 spaces directly after StarsReward:
                // one per remaining life, so three here.
                Assert.Equal(3, tree.Skip(stars + 1).TakeWhile(l => l.StartsWith(new string(' ', 20))).Count(l => l.Contains("star_lit")));
                // The stars fade in over the scale time, not over the scale.
                Assert.Contains("opacity=0.", tree[stars]);
                // The end card takes a tap once the "Excellent Questions" border has faded.
                host.Send("wait 4000");
                // After the 4000 ms wait, a tap on the end card brings back the menu with both
                // activity buttons.
                Tap(host, Line(host.Tree(), "EOG"));
                host.Send("wait 1500");
                tree = host.Tree();
                Assert.Equal(2, tree.Count(l => l.Contains("RoundImageButton (")));
                Assert.DoesNotContain(tree, l => l.Contains("EOG"));
            }
        }

        [Fact]
        public void OnlyTheSecretCardDiscardedLosesAndNextSwitchesActivity()
        {
            using (var host = new HostProcess("NarrowItDownPreview", Content()))
            {
                var (chooser, asker) = Choose(host);
                // Discarding only Apple gives the losing message and no stars reward.
                Discard(host, asker, "Apple");
                CloseRound(host, chooser);
                var tree = host.Tree();
                Assert.Contains(tree, l => l.Contains("EOG"));
                Assert.Contains(tree, l => l.Contains("text=\"Secret card! Play again.\""));
                Assert.DoesNotContain(tree, l => l.Contains("StarsReward"));

                // The toolbar's right arrow clears the end card and the board and shows the menu
                // again.
                Tap(host, Line(tree, "toolbar_right_arrow"));
                host.Send("wait 1500");
                tree = host.Tree();
                Assert.DoesNotContain(tree, l => l.Contains("EOG") || l.Contains("ImageCard"));
                Assert.Equal(2, tree.Count(l => l.Contains("RoundImageButton (") && Shown(l)));
            }
        }
    }
}
