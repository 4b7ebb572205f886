/*
 * Runs a TableServer.Server on port 12389 over a temporary folder and drives a ContentManager
 * against it: one image is loaded, then three files are saved. Results arrive through the Loaded
 * and Saved events, which the test waits on by pumping the dispatcher with RunUntil under a
 * timeout. The saved bytes are checked on disk under saved/ImageReveal, and the finally block
 * removes the folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using libSMARTCustomization;
using Xunit;

namespace Tests
{
    public class ContentManagerTests
    {
        [Fact]
        public void LoadsFromAndSavesToTheTableServerInChunks()
        {
            new ImageReveal.App();
            var dispatcher = Deployment.Current.Dispatcher;
            dispatcher.Attach();
            // The file's byte length is what GetByteSize is expected to report for the loaded
            // image.
            byte[] picture = Png.Bytes(64, 32, filler: 100);
            string dir = Files.Folder(("saved/ImageReveal/cat.photo.png", picture));
            string saved = Path.Combine(dir, "saved", "ImageReveal");
            try
            {
                using (var server = new TableServer.Server(dir, 12389))
                {
                    server.Start();
                    var manager = new ContentManager();
                    ContentEventArgs loaded = null;
                    int savedCount = 0;
                    manager.Loaded += (s, e) => loaded = e;
                    manager.Saved += (s, e) => savedCount++;

                    Assert.True(manager.LoadImage("cat.photo.png"));
                    Assert.True(dispatcher.RunUntil(() => loaded != null, 5000));
                    Assert.Null(loaded.Error);
                    var image = Assert.IsType<BitmapImage>(loaded.Content);
                    Assert.Equal(64, image.PixelWidth);
                    Assert.Equal("cat.photo.png", ContentManager.GetFileName(image));
                    Assert.Equal(".png", ContentManager.GetFileExtension(image));
                    Assert.Equal(picture.Length, ContentManager.GetByteSize(image));

                    // A bit over one chunk: sent as "new" then "append".
                    var big = new byte[1048576 + 1000];
                    // A fixed seed gives the same bytes on each run.
                    new Random(5).NextBytes(big);
                    Assert.True(manager.Save(big, "big.bin"));
                    // A loaded object is saved under the new name with its own extension and bytes.
                    Assert.True(manager.Save(image, "copy"));
                    // XML picked in the dialog is saved under its own file name.
                    string notes = Path.Combine(dir, "notes.xml");
                    File.WriteAllText(notes, "<notes><note>Owl</note></notes>");
                    System.Windows.Controls.OpenFileDialog.Pick(notes);
                    Assert.True(manager.Save(ContentManager.LoadXmlOpenFileDialog("XML (*.xml)|*.xml", false)[0]));
                    // Three saves were started, so three Saved events are awaited, up to 10000 ms.
                    Assert.True(dispatcher.RunUntil(() => savedCount == 3, 10000));
                    Assert.Equal(big, File.ReadAllBytes(Path.Combine(saved, "big.bin")));
                    Assert.Equal(picture, File.ReadAllBytes(Path.Combine(saved, "copy.png")));
                    Assert.Equal(File.ReadAllBytes(notes), File.ReadAllBytes(Path.Combine(saved, "notes.xml")));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the folder with its written files is
                // always deleted.
                Directory.Delete(dir, true);
            }
        }
    }
}
