using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JalriLia;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class Probe
    {
        readonly ITestOutputHelper o;
        public Probe(ITestOutputHelper o) { this.o = o; }
        static MemoryStream Png(int w, int h)
        {
            var b = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            b[16] = (byte)(w >> 24); b[17] = (byte)(w >> 16); b[18] = (byte)(w >> 8); b[19] = (byte)w;
            b[20] = (byte)(h >> 24); b[21] = (byte)(h >> 16); b[22] = (byte)(h >> 8); b[23] = (byte)h;
            return new MemoryStream(b);
        }
        [Theory]
        [InlineData(100, 50, true)] [InlineData(1000, 800, true)] [InlineData(100, 50, false)] [InlineData(1000, 800, false)]
        public void Run(int w, int h, bool live)
        {
            var d = Deployment.Current.Dispatcher; d.Attach();
            var app = new Application();
            var ti = new TableImage { Width = 400, Height = 300 };
            var mi = (Image)ti.FindName("mainImage");
            mi.SizeChanged += (s, e) => o.WriteLine($"  size {mi.ActualWidth}x{mi.ActualHeight} {mi.Stretch} w={mi.Width} h={mi.Height}");
            if (live) { var g = new Grid(); g.Children.Add(ti); app.RootVisual = g; }
            var bmp = new BitmapImage(); bmp.SetSource(Png(w, h));
            bool opened = false; bmp.ImageOpened += (s, e) => opened = true;
            ti.Source = bmp;
            o.WriteLine($"after source: {mi.Stretch} w={mi.Width} h={mi.Height}");
            d.RunUntil(() => opened, 2000); d.Run(100);
            o.WriteLine($"{w}x{h} live={live}: {mi.Stretch} {mi.ActualWidth}x{mi.ActualHeight} w={mi.Width} h={mi.Height}");
        }
    }
}
