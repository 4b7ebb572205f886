/*
 * Runs table applications in a separate host process over generated content, drives them with text
 * commands (wait, tap, drag, finger), and asserts on the screen, which HostProcess.Tree returns as
 * a list of lines. Table holds the shared steps: it builds a content folder whose files sit under
 * "saved/", polls until a text appears, drags and then waits, and counts only the lines that are
 * not collapsed. Each test opens its own host in a using block, reads the screen after a wait, and
 * judges each step by how many visible lines show a given text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>AdditionPlus (008) and Addition (014) from stubs/Host, and two fingers on a Media item.</summary>
    static class Table
    {
        public static string Content(params (string Path, byte[] Bytes)[] files)
        {
            // Each path gets the "saved/" prefix before Files.Folder builds the folder; the folder
            // path it returns is what HostProcess and TableServer.Server are handed.
            return Files.Folder(files.Select(f => ("saved/" + f.Path, f.Bytes)).ToArray());
        }

        /// <summary>The screen once it shows a line with the text, looking every 250 ms up to the time given.</summary>
        public static List<string> Until(HostProcess host, string text, int ms)
        {
            // t counts only the waits this loop requests, not wall time; with ms = 10000 the tree
            // is read at t = 0, 250, …, 10000, which is 41 reads and 40 waits at most.
            for (int t = 0; ; t += 250)
            {
                var tree = host.Tree();
                // At the limit the last tree is returned whether or not the text showed, so the
                // caller's own assertion is what fails.
                if (tree.Any(l => l.Contains(text)) || t >= ms) return tree;
                host.Send("wait 250");
            }
        }

        public static void Drag((int X, int Y) from, int x, int y, HostProcess host)
        {
            host.Send($"drag {from.X} {from.Y} {x} {y}");
            // The 500 ms of host time after each drag lets the next tree read see the dropped
            // piece.
            host.Send("wait 500");
        }

        /// <summary>
        /// Lines marked "collapsed" are skipped, so hidden copies of a text do not add to the
        /// count.
        /// </summary>
        public static int Count(List<string> tree, string text) { return tree.Count(l => l.Contains(text) && !l.Contains("collapsed")); }

        /// <summary>
        /// The text attribute the tests look for once a question or equation has been completed.
        /// </summary>
        public const string Compliment = "text=\"% % % % %\"";
    }

    public class AdditionPlusTests
    {
        /// <summary>
        /// Three questions of different item types (US, Europe, Block); only the first question's
        /// 25 carries audio (q.wav). Its picture, a.png at 1024x768, differs in size from b.png, so
        /// the background line shows which picture is loaded.
        /// </summary>
        static string Content()
        {
            // Builds one AddPlusQuestion element; coins is inserted raw, so it holds the
            // Denomination elements themselves.
            string q(string text, int answer, string type, string coins, string picture) =>
                $"<AddPlusQuestion><questionString>{text}</questionString><answerFloat>{answer}</answerFloat><countItemType>{type}</countItemType>" +
                $"<usesDenominations>{coins}</usesDenominations><backgroundImage>{picture}</backgroundImage></AddPlusQuestion>";
            return Table.Content(
                ("AdditionPlus/config.xml", Files.Text("<TableApplication name=\"AdditionPlus\"><Instructions>Pay.</Instructions>" +
                    q("Make 35 cents.", 35, "US", "<Denomination audioMode=\"File\" audioContent=\"q.wav\">25</Denomination><Denomination>10</Denomination>", "a.png") +
                    q("Make 70 cents.", 70, "Europe", "<Denomination>50</Denomination><Denomination>20</Denomination>", "b.png") +
                    q("Make 16.", 16, "Block", "<Denomination>10</Denomination><Denomination>5</Denomination>", "a.png") + "</TableApplication>")),
                ("AdditionPlus/a.png", Png.Bytes(1024, 768)), ("AdditionPlus/b.png", Png.Bytes(800, 600)), ("AdditionPlus/q.wav", Files.Wav(500)));
        }

        /// <summary>The bottom seat's strip, left to right (25 then 10 in the first question), and the toolbar arrows.</summary>
        static (List<(int X, int Y)> Strip, (int X, int Y) Next, (int X, int Y) Previous) Start(HostProcess host)
        {
            host.Send("wait 3500");
            var tree = host.Tree();
            // The first question's text shows on two visible lines.
            Assert.Equal(2, Table.Count(tree, "text=\"Make 35 cents.\""));
            Assert.Contains(tree, l => l.Contains("background=ImageBrush stream 1024x768"));
            var strip = tree.Where(l => l.Contains("TouchCloner")).ToList();
            Assert.Equal(6, strip.Count);
            // Of the six TouchCloner lines, only those whose bounds start below Y = 600 form the
            // strip; ordering by X makes strip[0] the 25 and strip[1] the 10.
            return (strip.Where(l => HostProcess.Bounds(l).Y > 600).Select(HostProcess.Centre).OrderBy(c => c.X).ToList(),
                HostProcess.Centre(tree.Single(l => l.Contains("toolbar_right_arrow"))),
                HostProcess.Centre(tree.Single(l => l.Contains("toolbar_left_arrow"))));
        }

        [Fact]
        public void CoinsDraggedOntoThePictureMakeTheTotalAndTheRightOneHeldBringsTheNextQuestion()
        {
            using (var host = new HostProcess("AdditionPlus", Content()))
            {
                var (strip, next, previous) = Start(host);
                // The 25 is dropped on the picture, and the total then reads $0.25 on three
                // visible lines.
                Table.Drag(strip[0], 450, 400, host);
                var tree = host.Tree();
                Assert.Equal(3, Table.Count(tree, "text=\"$0.25\""));
                // Picks the one DraggableDenomination line whose preceding tree line is not a
                // Border line; Single throws if no line or more than one line matches.
                var coin = HostProcess.Centre(tree.Single(l => l.Contains("DraggableDenomination") && !tree[tree.IndexOf(l) - 1].Contains("Border")));
                Assert.DoesNotContain(tree, l => l.Contains("media=Playing"));
                // Tapping the dropped coin starts its audio, and media=Playing appears only after
                // it.
                host.Send($"tap {coin.X} {coin.Y}");
                host.Send("wait 100");
                Assert.Contains(host.Tree(), l => l.Contains("media=Playing"));

                // Off the picture: the copy fades away and the total falls.
                Table.Drag(coin, 250, 730, host);
                // The extra 1200 ms after the drag gives the copy time to fade before the totals
                // and pieces are counted.
                host.Send("wait 1200");
                tree = host.Tree();
                Assert.Equal(3, Table.Count(tree, "text=\"$0.00\""));
                // The faded copy's line is gone, leaving six DraggableDenomination lines.
                Assert.Equal(6, tree.Count(l => l.Contains("DraggableDenomination")));

                Table.Drag(strip[0], 450, 400, host);
                Table.Drag(strip[1], 560, 400, host);
                // 25 + 10 = 35 matches the first question's answer of 35.
                Assert.Equal(3, Table.Count(host.Tree(), "text=\"$0.35\""));
                host.Send("wait 2000");
                Assert.Contains(host.Tree(), l => l.Contains(Table.Compliment));
                // The second question uses Europe coins, so its totals read "0,00 €"; \s lets the
                // space before the euro sign be any whitespace character.
                tree = Table.Until(host, "Make 70 cents.", 10000);
                Assert.Equal(3, tree.Count(l => Regex.IsMatch(l, "text=\"0,00\\s€\"") && !l.Contains("collapsed")));

                // The right arrow shows the third question (Block), whose totals read plain "0";
                // the left arrow then returns to the second.
                host.Send($"tap {next.X} {next.Y}");
                host.Send("wait 200");
                tree = host.Tree();
                Assert.Equal(2, Table.Count(tree, "text=\"Make 16.\""));
                Assert.Equal(3, Table.Count(tree, "text=\"0\""));
                host.Send($"tap {previous.X} {previous.Y}");
                host.Send("wait 200");
                Assert.Equal(2, Table.Count(host.Tree(), "text=\"Make 70 cents.\""));
            }
        }

        [Fact]
        public void AQuestionLeftOrShownAgainWithinTheHoldDoesNotComplete()
        {
            using (var host = new HostProcess("AdditionPlus", Content()))
            {
                var (strip, next, previous) = Start(host);
                Table.Drag(strip[0], 450, 400, host);
                Table.Drag(strip[1], 560, 400, host);
                host.Send($"tap {next.X} {next.Y}");
                // Next and previous are tapped with no wait between them, so the first question is
                // shown again while the 35 would still be held.
                host.Send($"tap {previous.X} {previous.Y}");
                host.Send("wait 2500");
                var tree = host.Tree();
                Assert.Equal(2, Table.Count(tree, "text=\"Make 35 cents.\""));
                // Leaving and returning set the total back to $0.00, and even after 2500 ms,
                // longer than the 2000 ms that brought the compliment in the first test, none
                // shows.
                Assert.Equal(3, Table.Count(tree, "text=\"$0.00\""));
                Assert.DoesNotContain(tree, l => l.Contains(Table.Compliment));

                // A question left within the hold no longer completes over the next one.
                Table.Drag(strip[0], 450, 400, host);
                Table.Drag(strip[1], 560, 400, host);
                host.Send($"tap {next.X} {next.Y}");
                // After the same 2500 ms the second question is still shown and no compliment
                // appears, so the answer placed on the first question did not carry over.
                host.Send("wait 2500");
                tree = host.Tree();
                Assert.Equal(2, Table.Count(tree, "text=\"Make 70 cents.\""));
                Assert.DoesNotContain(tree, l => l.Contains(Table.Compliment));
            }
        }
    }

    public class AdditionTests
    {
        /// <summary>
        /// The activity type element is passed in: "&lt;ActivityType&gt;Block&lt;/ActivityType&gt;"
        /// gives draggable pieces, and an empty string gives the equation answered with fingers.
        /// The one denomination has value 1, count 5 and audio a.wav.
        /// </summary>
        static string Content(string type) =>
            Table.Content(("Addition/config.xml", Files.Text("<TableApplication name=\"Addition\" version=\"2.5\"><Instructions>Go.</Instructions>" + type +
                "<Denominations><Denomination count=\"5\" audioMode=\"File\" audioContent=\"a.wav\">1</Denomination></Denominations></TableApplication>")),
                ("Addition/a.wav", Files.Wav(500)));

        /// <summary>The equation's answer, from the first line that shows "A + B" or "A - B".</summary>
        static int Answer(List<string> tree)
        {
            // The first line matching "A + B" or "A - B" decides; First throws if no line matches.
            // For text="7 - 3" the answer is 4.
            Match m = tree.Select(l => Regex.Match(l, "text=\"(\\d+) ([-+]) (\\d+)")).First(x => x.Success);
            int a = int.Parse(m.Groups[1].Value), b = int.Parse(m.Groups[3].Value);
            return m.Groups[2].Value == "+" ? a + b : a - b;
        }

        [Fact]
        public void BlocksDraggedIntoTheCentreMakeTheAnswerAndTheHoldBringsANewEquation()
        {
            using (var host = new HostProcess("Addition", Content("<ActivityType>Block</ActivityType>")))
            {
                host.Send("wait 3500");
                var tree = host.Tree();
                int answer = Answer(tree);
                Assert.Equal(2, Table.Count(tree, "text=\"0\""));
                var pieces = tree.Where(l => l.Contains("DraggableDenomination")).Select(HostProcess.Centre).ToList();
                Assert.Equal(5, pieces.Count);
                // All five pieces start outside the centre rectangle, X 200 to 824 and Y 180 to
                // 588.
                Assert.All(pieces, p => Assert.False(p.X > 200 && p.X < 824 && p.Y > 180 && p.Y < 588));

                host.Send($"tap {pieces[4].X} {pieces[4].Y}");
                host.Send("wait 100");
                Assert.Contains(host.Tree(), l => l.Contains("media=Playing"));

                // Piece i is dropped at (300 + 80i, 384); with an answer of 3 the drops land at X
                // 300, 380 and 460, all inside that rectangle.
                for (int i = 0; i < answer; i++)
                    Table.Drag(pieces[i], 300 + 80 * i, 384, host);
                Assert.Equal(2, Table.Count(host.Tree(), $"text=\"{answer}\""));
                host.Send("wait 3000");
                Assert.Contains(host.Tree(), l => l.Contains(Table.Compliment));
                // A total of 0 on two lines again marks the new equation.
                Assert.Equal(2, Table.Count(Table.Until(host, "text=\"0\"", 10000), "text=\"0\""));
            }
        }

        [Fact]
        public void HoldingTheAnswersNumberOfFingersBringsANewEquation()
        {
            using (var host = new HostProcess("Addition", Content("")))
            {
                host.Send("wait 3500");
                var tree = host.Tree();
                Assert.Equal(2, tree.Count(l => Regex.IsMatch(l, "text=\"\\d+ [-+] \\d+ = 0\"")));
                int answer = Answer(tree);
                // Finger i goes down at (200 + 20i, 300 + 20·(i % 5)); for i = 1 that is (220,
                // 320) and for i = 5 it is (300, 300), so every finger has its own point.
                for (int i = 1; i <= answer; i++)
                    host.Send($"finger {i} down {200 + 20 * i} {300 + 20 * (i % 5)}");
                host.Send("wait 100");
                Assert.Equal(2, host.Tree().Count(l => Regex.IsMatch(l, $"text=\"\\d+ [-+] \\d+ = {answer}\"")));
                // The fingers stay down through these 1600 ms and are lifted only after the
                // compliment is checked.
                host.Send("wait 1600");
                Assert.Contains(host.Tree(), l => l.Contains(Table.Compliment));
                for (int i = 1; i <= answer; i++)
                    host.Send($"finger {i} up {200 + 20 * i} {300 + 20 * (i % 5)}");
                // The new equation shows "= 0" at the end of its text.
                tree = Table.Until(host, "= 0\"", 10000);
                Assert.Equal(2, tree.Count(l => Regex.IsMatch(l, "text=\"\\d+ [-+] \\d+ = 0\"")));
            }
        }
    }

    public class TwoFingerTests
    {
        [Fact]
        public void TwoFingersRotateAndScaleAMediaItemWithinItsLimits()
        {
            // MaxScale 2 and MinScale 0.5 bound the item's scale; the picture is 200x120.
            string content = Table.Content(
                ("Media/config.xml", Files.Text("<TableApplication name=\"Media\" version=\"2.5\"><Instructions>Go.</Instructions><MaxScale>2</MaxScale><MinScale>0.5</MinScale>" +
                    "<ArrayOfFileXML><FileXML><FileName>a.png</FileName></FileXML></ArrayOfFileXML></TableApplication>")),
                ("Media/a.png", Png.Bytes(200, 120)));
            using (var host = new HostProcess("Media", content))
            {
                // The instruction, shown with the item, takes the touches until it has faded (about 3.2 s).
                Table.Until(host, "DraggableImage", 10000);
                host.Send("wait 3500");
                (int X, int Y, int W, int H) Item() => HostProcess.Bounds(host.Tree().Single(l => l.Contains("DraggableImage")));
                var start = Item();
                int x = start.X + start.W / 2, y = start.Y + start.H / 2;
                // Both fingers at distance r from the centre, at angle a and opposite.
                void Fingers(string action, double r, double a)
                {
                    // The :0 format rounds each coordinate to a whole pixel.
                    host.Send($"finger 1 {action} {x - r * Math.Cos(a):0} {y - r * Math.Sin(a):0}");
                    host.Send($"finger 2 {action} {x + r * Math.Cos(a):0} {y + r * Math.Sin(a):0}");
                }
                Fingers("down", 30, 0);
                // The fingers spread from 30 to 330 in steps of 15, eleven times the start, so the
                // size stops at MaxScale: twice the start, within 4 px.
                for (int s = 1; s <= 20; s++) Fingers("move", 30 + 15 * s, 0);
                var big = Item();
                Assert.InRange(big.W, 2 * start.W - 4, 2 * start.W + 4);
                Assert.InRange(big.H, 2 * start.H - 4, 2 * start.H + 4);
                // The fingers close from 330 back to 30, and the width is expected to stop at
                // MinScale, half the start within 3 px.
                for (int s = 1; s <= 20; s++) Fingers("move", 330 - 15 * s, 0);
                var small = Item();
                Assert.InRange(small.W, start.W / 2 - 3, start.W / 2 + 3);
                // The radius stays 30 so only the angle changes: steps of π/36 (5 degrees), nine
                // of them making 45 degrees, then up to eighteen making 90.
                for (int s = 1; s <= 9; s++) Fingers("move", 30, Math.PI / 2 * s / 18);
                var eighth = Item();
                for (int s = 10; s <= 18; s++) Fingers("move", 30, Math.PI / 2 * s / 18);
                var turned = Item();
                // Whatever the start tilt, a quarter turn swaps the bounds' width and height; where they are
                // nearly square (a tilt near 45 degrees), an eighth turn leaves them clearly not square.
                Assert.True(Math.Abs(turned.W - small.H) <= 5 && Math.Abs(turned.H - small.W) <= 5, $"{turned} after a quarter turn of {small}");
                Assert.True(Math.Abs(small.W - small.H) > 10 || Math.Abs(eighth.W - eighth.H) > 10, $"{eighth} after an eighth turn of {small}");
                // The fingers are lifted at the quarter-turn angle where they last were.
                Fingers("up", 30, Math.PI / 2);
            }
        }
    }
}
