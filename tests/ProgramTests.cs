/*
 * Runs the Paint and Media programs in a HostProcess on content folders built by Content, drives
 * them with tap, drag and wait commands, and checks the element lines that Tree() returns. Paint
 * is checked for stepping through its configured backgrounds with the toolbar and for the
 * fullscreen toggle. Media is checked for laying out draggable items, moving one by drag and
 * playing another's sound on a tap.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        /// <summary>A content folder with the files under saved/.</summary>
        static string Content(params (string Path, byte[] Bytes)[] files)
        {
            // Each path is put under saved/: Paint/one.png becomes saved/Paint/one.png.
            return Files.Folder(files.Select(f => ("saved/" + f.Path, f.Bytes)).ToArray());
        }

        [Fact]
        public void PaintStepsThroughItsBackgroundsWithTheToolbar()
        {
            // Three backgrounds are listed, but missing.png has no file in the folder.
            string content = Content(
                ("Paint/config.xml", Files.Text("<TableApplication><Instructions audioMode=\"File\" audioContent=\"intro.wav\">Colour it in.</Instructions><Backgrounds>" +
                    "<Background Path=\"one.png\" /><Background Path=\"two.png\" /><Background Path=\"missing.png\" /></Backgrounds></TableApplication>")),
                ("Paint/one.png", Png.Bytes(1024, 768)), ("Paint/two.png", Png.Bytes(800, 600)), ("Paint/intro.wav", Files.Wav(2000)));
            using (var host = new HostProcess("Paint", content))
            {
                host.Send("wait 1000");
                var tree = host.Tree();
                Assert.Contains("background=ImageBrush stream 1024x768", tree.Single(l => l.Contains("PaintManager")));
                // The instruction text appears on four elements.
                Assert.Equal(4, tree.Count(l => l.Contains("text=\"Colour it in.\"")));
                Assert.Contains(tree, l => l.Contains("media=Playing"));
                var next = HostProcess.Centre(tree.Single(l => l.Contains("toolbar_right_arrow")));
                var previous = HostProcess.Centre(tree.Single(l => l.Contains("toolbar_left_arrow")));
                var full = HostProcess.Centre(tree.Single(l => l.Contains("toolbar_fullscreen")));

                // Each check waits 300 ms after the tap and then reads the single PaintManager
                // line.
                string Background() { host.Send("wait 300"); return host.Tree().Single(l => l.Contains("PaintManager")); }
                host.Send($"tap {next.X} {next.Y}");
                Assert.Contains("stream 800x600", Background());
                host.Send($"tap {next.X} {next.Y}");
                // The third step shows the packaged Backgrounds/green_4x3.png rather than a served
                // stream.
                Assert.Contains("Backgrounds/green_4x3.png", Background());
                host.Send($"tap {next.X} {next.Y}");
                // One step further the background is plain black. Previous then goes back to the
                // green picture.
                Assert.Contains("background=#FF000000", Background());
                host.Send($"tap {previous.X} {previous.Y}");
                Assert.Contains("Backgrounds/green_4x3.png", Background());

                // Tapping the fullscreen button swaps its icon for the normal-screen one.
                host.Send($"tap {full.X} {full.Y}");
                Assert.Contains(host.Tree(), l => l.Contains("toolbar_normal_screen"));
            }
        }

        [Fact]
        public void MediaScattersDraggableItemsThatPlayTheirAudio()
        {
            // There are three items: a.png with sound a.wav, b.png, and c.wmv, which has no file
            // and is shown with the video icon.
            string content = Content(
                ("Media/config.xml", Files.Text("<TableApplication name=\"Media\" version=\"2.5\" background=\"back.png\">" +
                    "<Instructions>Move them.</Instructions><ArrayOfFileXML>" +
                    "<FileXML audioMode=\"File\" audioContent=\"a.wav\"><FileName>a.png</FileName></FileXML>" +
                    "<FileXML><FileName>b.png</FileName></FileXML><FileXML><FileName>c.wmv</FileName></FileXML></ArrayOfFileXML></TableApplication>")),
                ("Media/back.png", Png.Bytes(1024, 768)), ("Media/a.png", Png.Bytes(200, 150)), ("Media/b.png", Png.Bytes(150, 200)),
                ("Media/a.wav", Files.Wav(500)));
            using (var host = new HostProcess("Media", content))
            {
                host.Send("wait 1000");
                var tree = host.Tree();
                Assert.Contains(tree, l => l.Contains("background=ImageBrush stream 1024x768"));
                Assert.Equal(3, tree.Count(l => l.Contains("DraggableImage")));
                Assert.Contains(tree, l => l.Contains("image=/Media;component/Resources/Images/video_icon.png"));
                Assert.Equal(4, tree.Count(l => l.Contains("text=\"Move them.\"")));

                // The instructions fade after their reading time; until then they take the touches.
                host.Send("wait 9500");
                tree = host.Tree();
                // The trailing space in the match means opacity must be exactly 0 and not a value
                // such as 0.5.
                Assert.Contains("opacity=0 ", tree.Single(l => l.Contains("EdgeDockPanel")));

                // Drag the silent item to the side away from the other one: it follows the finger and
                // comes to rest there.
                var a = HostProcess.Bounds(tree[tree.FindIndex(l => l.Contains("image=stream 200x150")) - 1]);
                // Each item's DraggableImage line is the line just before its image line.
                string bLine = tree[tree.FindIndex(l => l.Contains("image=stream 150x200")) - 1];
                var b = HostProcess.Bounds(bLine);
                var others = tree.Where(l => l.Contains("DraggableImage") && l != bLine).Select(HostProcess.Bounds).ToList();
                // Nine points at 30, 50 and 70 percent of b are sorted by how many other items
                // cover them. OrderBy is stable, so among ties the first listed point, the centre,
                // is used.
                var from = (from i in new[] { 5, 3, 7 } from j in new[] { 5, 3, 7 }
                            let x = b.X + b.W * i / 10 let y = b.Y + b.H * j / 10
                            orderby others.Count(o => x >= o.X && x <= o.X + o.W && y >= o.Y && y <= o.Y + o.H)
                            select (X: x, Y: y)).First();
                // b is sent to the side away from a: if a's centre is left of 512, the target is x
                // 850; otherwise it is 170.
                int toX = a.X + a.W / 2 < 512 ? 850 : 170;
                host.Send($"drag {from.X} {from.Y} {toX} 400");
                host.Send("wait 2500");
                tree = host.Tree();
                string moved = tree[tree.FindIndex(l => l.Contains("image=stream 150x200")) - 1];
                var to = HostProcess.Centre(moved);
                // The item's centre must land within 60 px of the target.
                Assert.InRange(to.X, toX - 60, toX + 60);
                Assert.InRange(to.Y, 340, 460);
                host.Send("wait 500");
                // The line is unchanged 500 ms later, so the item has come to rest.
                Assert.Contains(moved, host.Tree());

                // A tap on the item with audio plays its sound.
                host.Send($"tap {a.X + a.W / 2} {a.Y + a.H / 2}");
                // a's centre from before the drag is tapped. Its 500 ms sound is playing, and 800
                // ms later it is no longer playing.
                host.Send("wait 100");
                Assert.Contains(host.Tree(), l => l.Contains("media=Playing"));
                host.Send("wait 800");
                Assert.DoesNotContain(host.Tree(), l => l.Contains("media=Playing"));
            }
        }
    }
}
