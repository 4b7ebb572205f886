using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using mivaVel.Content;
using mivaVel.Table;
using mivaVel.Table.Utilities;
using Xunit;

namespace Probe
{
    // The table server's folders are named after the app's namespace: saved/Probe/ and Plugins/Probe/<locale>/.
    class App : Application
    {
        public readonly UserControl Main = new UserControl();
        public readonly Grid Layout = new Grid();
        public readonly List<Exception> Errors = new List<Exception>();

        App()
        {
            Startup += (s, e) => { Display.SetInitParams(e.InitParams); Main.Content = Layout; RootVisual = Main; };
            UnhandledException += (s, e) => Errors.Add(e.ExceptionObject);
        }

        // mivaVel keeps the first start's server address, so every test serves on this port.
        const int Port = 12391;

        /// <summary>Serves the files (paths under the content folder), starts the program as the plug-in does on a 1024x768 screen, runs the test.</summary>
        public static void Run(Action<App> test, params (string Path, byte[] Bytes)[] files)
        {
            string dir = Tests.Files.Folder(files);
            try
            {
                using (var server = new TableServer.Server(dir, Port))
                {
                    server.Start();
                    var app = new App();
                    Silverlight.Hosting.PluginHost.Start(app, new Uri("http://localhost:" + Port + "/Plugins/Probe/Probe.xap"),
                        new Dictionary<string, string> { { "width", "1024" }, { "height", "768" } }, 1024, 768);
                    test(app);
                    Xunit.Assert.Empty(app.Errors);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    public class Settings { public string Title { get; set; } public int Rounds { get; set; } }
}

namespace Tests
{
    public class MivaVelTests
    {
        static Dictionary<string, string> Init(params string[] pairs)
            => Enumerable.Range(0, pairs.Length / 2).ToDictionary(i => pairs[2 * i], i => pairs[2 * i + 1]);

        // Items are counter-scaled by the recovery, so they keep their shape on any screen.
        static void Fits(ScaleTransform t, double scaleX, double scaleY, double recoverX, double recoverY)
        {
            Assert.Equal((scaleX, scaleY), (t.ScaleX, t.ScaleY));
            Assert.Equal((recoverX, recoverY), (Display.HorizontalRecovery, Display.VerticalRecovery));
            Assert.Equal(t.ScaleX * Display.HorizontalRecovery, t.ScaleY * Display.VerticalRecovery, 9);
        }

        [Fact]
        public void DisplayReadsTheInitParamsAndFitsBackgroundsToTheScreen()
        {
            // A height of 576 asks for the 1920x1080 table, whatever the width; the scale name ignores case.
            Display.SetInitParams(Init("width", "800", "height", "576", "scale", "STRETCH"));
            Display.m_AspectRatio = Display.AspectRatio.AutoDetect; // detected once, then kept
            Assert.Equal(new Point(1920, 1080), Display.CurrentResolution);
            Assert.Equal(Display.AspectRatio.Widescreen, Display.ScreenAspectRatio);
            Assert.Equal(15, TableManager.TapRadius);
            Assert.Equal(TableManager.DisplayType.Stretch, TableManager.StretchOrScale);
            // Stretch fills each axis; the whole template is in view.
            Fits(Display.ApplyStretchOrScale(800, 600), 1.875, 1.40625, 0.75, 1);
            Display.SetBackgroundSize(800, 600);
            Assert.Equal(new Rect(0, 0, 1024, 768), Display.GetScreenRectInBackgroundCoords());

            // Without a scale key it scales: the 4:3 background keeps its shape, centred, with the sides beyond it in view.
            Display.SetInitParams(Init("height", "576"));
            Assert.Equal(TableManager.DisplayType.Scale, TableManager.StretchOrScale);
            Fits(Display.ApplyStretchOrScale(1024, 768), 1.40625, 1.40625, 1, 1);
            // A background of the screen's own shape fills it.
            Fits(Display.ApplyStretchOrScale(1280, 720), 1.875, 1.40625, 0.75, 1);
            Display.SetBackgroundSize(1024, 768);
            Rect view = Display.GetScreenRectInBackgroundCoords();
            Assert.Equal(-512.0 / 3, view.X, 6);
            Assert.Equal(4096.0 / 3, view.Width, 6);
            Assert.Equal((0.0, 768.0), (view.Y, view.Height));

            // Any other height, or none that parses, is the 1024x768 table; an unknown scale name scales.
            Display.SetInitParams(Init("height", "abc", "scale", "zoom"));
            Display.m_AspectRatio = Display.AspectRatio.AutoDetect;
            Assert.Equal(new Point(1024, 768), Display.CurrentResolution);
            Assert.Equal(Display.AspectRatio.Standard, Display.ScreenAspectRatio);
            Assert.Equal(10, TableManager.TapRadius);
            Assert.Equal(TableManager.DisplayType.Scale, TableManager.StretchOrScale);
            // A square background is shown 768 wide on the 768 high screen.
            Fits(Display.ApplyStretchOrScale(1024, 1024), 0.75, 1, 1, 0.75);
        }

        [Fact]
        public void ScalingHelperMapsPointsBetweenTheTables()
        {
            // Scale: one factor, the 4:3 picture centred in the 16:9 one.
            var scale = new ScalingHelper(Display.SDDimension, Display.HDDimension, TableManager.DisplayType.Scale);
            Assert.Equal(new Point(1, 1), scale.Recovery);
            Assert.Equal(new Point(240, 1080), scale.MapPoint(new Point(0, 768)));
            Assert.Equal(new Point(1680, 0), scale.MapPoint(new Point(1024, 0)));
            Assert.Equal(new Point(512, 384), scale.InverseMapPoint(new Point(960, 540)));

            // Stretch: corner to corner, with the recovery that keeps items' shape.
            var stretch = new ScalingHelper(Display.SDDimension, Display.HDDimension, TableManager.DisplayType.Stretch);
            Assert.Equal(new Point(0.75, 1), stretch.Recovery);
            Assert.Equal(new Point(1920, 1080), stretch.MapPoint(new Point(1024, 768)));

            // The other way, the 16:9 picture is banded top and bottom.
            var back = new ScalingHelper(Display.HDDimension, Display.SDDimension, TableManager.DisplayType.Scale);
            Point corner = back.MapPoint(new Point(1920, 1080));
            Assert.Equal((96.0, 1024.0, 672.0), (back.MapPoint(new Point(0, 0)).Y, Math.Round(corner.X, 9), Math.Round(corner.Y, 9)));
        }

        [Fact]
        public void LocalizedStringsComeFromTheTableServerForTheTableLocale()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-CA");
            try
            {
                Probe.App.Run(app =>
                {
                    TableManager.Initialize(app.Main, app.Layout);
                    Assert.Equal("Hello", TableManager.GetLocalizedString("Hello"));
                    TableManager.BuildLocalizedStrings();
                    Assert.True(Deployment.Current.Dispatcher.RunUntil(() => TableManager.GetLocalizedString("Hello") != "Hello", 5000));
                    // No fr-CA folder: the language's folder comes before the default en.
                    Assert.Equal("Bonjour", TableManager.GetLocalizedString("Hello"));
                    Assert.Equal("Dites \"oui\"", TableManager.GetLocalizedString("Say \"yes\""));
                    Assert.Equal("Goodbye", TableManager.GetLocalizedString("Goodbye"));
                },
                ("Plugins/Probe/fr/application.strings", Files.Text("// Probe\n\"Hello\" = \"Bonjour\"\n\"Say \\\"yes\\\"\" = \"Dites \\\"oui\\\"\"\nnot a pair\n")),
                ("Plugins/Probe/en/application.strings", Files.Text("\"Hello\" = \"Hi\"\n")));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ContentManagerLoadsAPictureASoundAndXmlAndDeserializes()
        {
            Probe.App.Run(app =>
            {
                var loaded = new Dictionary<string, ContentEventArgs>();
                var manager = new ContentManager();
                manager.Loaded += (s, e) => loaded[e.ContentFileName] = e;
                Assert.True(manager.LoadImage("cat.png") && manager.LoadSound("ding.wav") && manager.LoadXml("config.xml"));
                // Each Deserialize on its own manager, as callers do; its result carries no file name.
                foreach (string file in new[] { "config.xml", "missing.xml" })
                {
                    var reader = new ContentManager();
                    reader.Loaded += (s, e) => loaded["object from " + file] = e;
                    reader.Deserialize(typeof(Probe.Settings), file);
                }
                Assert.True(Deployment.Current.Dispatcher.RunUntil(() => loaded.Count == 5, 5000));
                Deployment.Current.Dispatcher.Run(50);

                var image = Assert.IsType<BitmapImage>(loaded["cat.png"].Content);
                Assert.Equal((64, 32), (image.PixelWidth, image.PixelHeight));
                // The sound is ready to play, and loading did not start it.
                var sound = Assert.IsType<MediaElement>(loaded["ding.wav"].Content);
                Assert.Equal(TimeSpan.FromMilliseconds(500), sound.NaturalDuration.TimeSpan);
                Assert.Equal(MediaElementState.Stopped, sound.CurrentState);
                Assert.Equal("Coins", Assert.IsType<XDocument>(loaded["config.xml"].Content).Root.Element("Title").Value);
                var read = Assert.IsType<Probe.Settings>(loaded["object from config.xml"].Content);
                Assert.Equal(("Coins", 3), (read.Title, read.Rounds));
                Assert.Null(loaded["object from missing.xml"].Content);
                Assert.NotNull(loaded["object from missing.xml"].Error);
            },
            ("saved/Probe/cat.png", Png.Bytes(64, 32, filler: 100)),
            ("saved/Probe/ding.wav", Files.Wav(500)),
            ("saved/Probe/config.xml", Files.Text("<Settings><Title>Coins</Title><Rounds>3</Rounds></Settings>")));
        }
    }
}
