/*
 * These tests run the TableControls example through a HostProcess, send it text commands (tap,
 * drag, down, move, up, wait) and check substrings of the visual tree it reports as a list of
 * lines. Line, Below and Events find lines by a substring, so each substring must match the
 * intended element only. Most tests call Start so the touches reach the controls and not the
 * instruction. A wait follows each gesture whose result animates, so the tree is read after the
 * motion has settled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The TableControls example started from the Host on its own content, as its README shows.</summary>
    public class TableControlsTests
    {
        /// <summary>
        /// Most tests share this folder; the sound-only video test builds its own temporary folder
        /// instead.
        /// </summary>
        static readonly string Content = Path.Combine(HostProcess.Root, "content");

        /// <summary>The example, once its instruction has faded and no longer takes the touches.</summary>
        static HostProcess Start()
        {
            var host = new HostProcess("TableControls", Content);
            // 4500 ms matches the later check in the shell test, which finds the instruction at
            // opacity 0 after 300 + 4200 ms.
            host.Send("wait 4500");
            return host;
        }

        /// <summary>
        /// Single throws when no line or more than one line matches, so a vague substring fails the
        /// test rather than picking an element.
        /// </summary>
        static string Line(List<string> tree, string part) { return tree.Single(l => l.Contains(part)); }

        /// <summary>
        /// Gives the line just after the first match; with no match FindIndex gives -1, so this
        /// returns the first line of the tree.
        /// </summary>
        static string Below(List<string> tree, string part) { return tree[tree.FindIndex(l => l.Contains(part)) + 1]; }

        /// <summary>
        /// Each test checks the order of entries in this one text line, either with Contains or
        /// with EndsWith on its closing quote.
        /// </summary>
        static string Events(HostProcess host) { return Line(host.Tree(), "text=\"Events:"); }

        [Fact]
        public void AFingerDraggedAcrossTheSwipeableBorderPagesItAndAShortOrHeldTouchSpringsBack()
        {
            using (var host = Start())
            {
                var (x, y) = HostProcess.Centre(Line(host.Tree(), "SwipeableBorder"));
                // Swipes 200 pixels leftwards through the centre, which should move to page 2; the
                // next drag goes back the other way.
                host.Send($"drag {x + 100} {y} {x - 100} {y}");
                host.Send("wait 600");
                Assert.Contains("\"Page 2 of 3\"", Below(host.Tree(), "SwipeableBorder"));
                Assert.Contains("SwipeGesture Left, SwipeAnimationComplete Left", Events(host));
                host.Send($"drag {x - 100} {y} {x + 100} {y}");
                host.Send("wait 600");
                Assert.Contains("\"Page 1 of 3\"", Below(host.Tree(), "SwipeableBorder"));

                // A 30-pixel drag and then a 700 ms held touch must both spring back. The border's
                // left edge stays at x - 150, the page stays 1, and the log ends with two plain
                // completions around one abort.
                host.Send($"drag {x} {y} {x - 30} {y}");
                host.Send("wait 600");
                host.Send($"down {x} {y}");
                host.Send("wait 700");
                host.Send($"up {x} {y}");
                host.Send("wait 600");
                var tree = host.Tree();
                Assert.Contains($"SwipeableBorder ({x - 150},", Line(tree, "SwipeableBorder"));
                Assert.Contains("\"Page 1 of 3\"", Below(tree, "SwipeableBorder"));
                Assert.EndsWith("SwipeAnimationComplete None, SwipeAborted, SwipeAnimationComplete None\"", Events(host));
            }
        }

        [Fact]
        public void TheShellShowsItsInstructionThenItsToolbarPagesAndTheCurvedTextIsABitmapOfItsSize()
        {
            using (var host = new HostProcess("TableControls", Content))
            {
                host.Send("wait 300");
                var tree = host.Tree();
                // At 300 ms four text elements read "Try them."; 4200 ms later the line above the
                // first of them shows opacity 0.
                Assert.Equal(4, tree.Count(l => l.Contains("text=\"Try them.\"")));
                // The curved title is shown as a 256x256 WriteableBitmap.
                Assert.Contains(tree, l => l.Contains("256x256) image=WriteableBitmap 256x256 \"Table controls\""));
                host.Send("wait 4200");
                tree = host.Tree();
                Assert.Contains("opacity=0 ", tree[tree.FindIndex(l => l.Contains("text=\"Try them.\"")) - 1]);
                // The toolbar's right arrow pages the SwipeableBorder, just as a left swipe does.
                var next = HostProcess.Centre(Line(tree, "toolbar_right_arrow"));
                host.Send($"tap {next.X} {next.Y}");
                host.Send("wait 600");
                Assert.Contains("\"Page 2 of 3\"", Below(host.Tree(), "SwipeableBorder"));
            }
        }

        [Fact]
        public void ATapOnTheVideoPlaysItAnotherPausesItAndItDrags()
        {
            using (var host = Start())
            {
                var video = Line(host.Tree(), "DraggableVideo");
                var (x, y) = HostProcess.Centre(video);
                // The media state is on the second line below the video's own line and is read 100
                // ms after each tap.
                string Media() { host.Send("wait 100"); var tree = host.Tree(); return tree[tree.FindIndex(l => l.Contains("DraggableVideo")) + 2]; }
                host.Send($"tap {x} {y}");
                Assert.Contains("media=Playing", Media());
                host.Send($"tap {x} {y}");
                Assert.Contains("media=Paused", Media());
                host.Send($"drag {x} {y - 50} {x - 200} {y + 150}");
                host.Send("wait 1000");
                // The drag starts 50 pixels above the centre; only a change of bounds is checked,
                // not where the video ends up.
                Assert.NotEqual(HostProcess.Bounds(video), HostProcess.Bounds(Line(host.Tree(), "DraggableVideo")));
            }
        }

        [Fact]
        public void AVideoFileWithOnlySoundOpensAtTheSizeItWasGiven()
        {
            // A silent one-second WAV is saved under a .wmv name in the example's saved folder, so
            // the clip holds sound and no picture.
            string dir = Files.Folder(("saved/TableControls/clip.wmv", Files.Wav(1000)));
            using (var host = new HostProcess("TableControls", dir))
            {
                host.Send("wait 500");
                // With no picture size to go by, the video keeps its given place and size, 750,60
                // and 200x150, and no unhandled error is logged.
                Assert.Contains("DraggableVideo (750,60 200x150)", Line(host.Tree(), "DraggableVideo"));
                Assert.DoesNotContain("Unhandled", host.Errors);
            }
            // The folder is removed only when every assertion above has passed.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DraggingFromTheClonerLeavesACopyWhereTheFingerLifts()
        {
            using (var host = Start())
            {
                var (x, y) = HostProcess.Centre(Line(host.Tree(), "TouchCloner"));
                host.Send($"drag {x} {y} 600 500");
                host.Send("wait 300");
                var tree = host.Tree();
                Assert.Contains("CloneAdded", Events(host));
                // The original stays at the cloner's centre; the copy's centre must lie within 25
                // pixels of 600,500, where the drag ended.
                var pictures = tree.Where(l => l.Contains("DraggableImage")).ToList();
                Assert.Equal(2, pictures.Count);
                Assert.Equal((x, y), HostProcess.Centre(pictures[0]));
                var copy = HostProcess.Centre(pictures[1]);
                Assert.InRange(copy.X, 575, 625);
                Assert.InRange(copy.Y, 475, 525);
            }
        }


        [Fact]
        public void TheTouchButtonsToggleClickAndShowTheirDownImage()
        {
            using (var host = Start())
            {
                var tree = host.Tree();
                var toggle = HostProcess.Centre(Line(tree, "ToggleTouchButton"));
                // The leading space keeps ToggleTouchButton from matching this substring as well.
                var button = HostProcess.Centre(Line(tree, " TouchButton ("));
                var image = HostProcess.Centre(Line(tree, "TouchImageButton"));
                // The toggle's image stream is 64x48 when off and 64x64 when on.
                Assert.Contains("stream 64x48", Line(tree, "ToggleTouchButton"));
                host.Send($"tap {toggle.X} {toggle.Y}");
                host.Send($"tap {button.X} {button.Y}");
                // The tree is read while the finger is still down, so the image button shows its
                // down image; after the up it shows the up image.
                host.Send($"down {image.X} {image.Y}");
                tree = host.Tree();
                Assert.Contains("stream 64x64", Line(tree, "ToggleTouchButton"));
                Assert.Contains("Images/down.png", Below(tree, "TouchImageButton"));
                host.Send($"up {image.X} {image.Y}");
                host.Send($"tap {toggle.X} {toggle.Y}");
                tree = host.Tree();
                Assert.Contains("Images/up.png", Below(tree, "TouchImageButton"));
                Assert.Contains("stream 64x48", Line(tree, "ToggleTouchButton"));
                // The expected log starts with the TouchButton click, so the first toggle tap adds
                // no entry and only the second one logs "Toggle off".
                Assert.Contains("Events: Click TouchButton, Click TouchImageButton, Toggle off\"", Events(host));
            }
        }

        [Fact]
        public void TheCornerCloseButtonRequestsTheCloseAfterOneTapALearner()
        {
            using (var host = Start())
            {
                // The button's position is read again before each tap because it moves: from 0,0
                // to 0,704 and then to 960,0. The close is requested only after the third tap.
                string Tap()
                {
                    var (x, y) = HostProcess.Centre(Line(host.Tree(), "CornerCloseButton"));
                    host.Send($"tap {x} {y}");
                    host.Send("wait 600");
                    return Line(host.Tree(), "CornerCloseButton");
                }
                Assert.Contains("CornerCloseButton (0,0 ", Tap());
                Assert.Contains("CornerCloseButton (0,704 ", Tap());
                Assert.DoesNotContain("CloseRequested", Events(host));
                Assert.Contains("CornerCloseButton (960,0 ", Tap());
                Assert.Contains("CloseRequested", Events(host));
            }
        }

        [Fact]
        public void AFingerShowsASpotThatFollowsItAndTheTouchCanvasCapturesIt()
        {
            using (var host = Start())
            {
                var (x, y) = HostProcess.Centre(Line(host.Tree(), "TouchCanvas"));
                host.Send($"down {x} {y}");
                host.Send($"move {x + 20} {y + 10}");
                var tree = host.Tree();
                // The spot is the line below TouchEffectCanvas and its centre follows the move, 20
                // right and 10 down.
                Assert.Equal((x + 20, y + 10), HostProcess.Centre(Below(tree, "TouchEffectCanvas")));
                Assert.Contains("Captured 1\"", Events(host));
                host.Send($"up {x + 20} {y + 10}");
                tree = host.Tree();
                // After the up, TouchEffectCanvas is the last line in the tree, so no spot remains
                // below it; the log also ends with Captured 0.
                Assert.Equal("TouchEffectCanvas", tree.Last().Trim().Split(' ')[0]);
                Assert.Contains("Captured 1, Captured 0\"", Events(host));
            }
        }

        [Fact]
        public void ADoubleTapIsTwoTapsCloseInTime()
        {
            using (var host = Start())
            {
                var (x, y) = HostProcess.Centre(Line(host.Tree(), "DraggableBorder ("));
                host.Send($"tap {x} {y}");
                // Taps 600 ms apart do not make a double tap; the third tap, sent right after the
                // second, does.
                host.Send("wait 600");
                host.Send($"tap {x} {y}");
                Assert.DoesNotContain("DoubleTapped", Events(host));
                host.Send($"tap {x} {y}");
                Assert.EndsWith("DoubleTapped\"", Events(host));
            }
        }
    }
}
