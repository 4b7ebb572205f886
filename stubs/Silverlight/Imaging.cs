// Plain stand-in for the Silverlight runtime: bitmaps and media. BitmapImage reads its pixel size from
// the PNG or JPEG header (from a component URI, a site-of-origin or http URI, or SetSource) and raises
// ImageOpened or ImageFailed on the dispatcher; MediaElement keeps its state and raises MediaOpened,
// then MediaEnded after the media's length where its header gives it. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }

        public void SetSource(Stream streamSource)
        {
            if (!ReadSize(streamSource, out int w, out int h))
            {
                OnDecoded(false);
                return;
            }
            PixelWidth = w;
            PixelHeight = h;
            OnDecoded(true);
        }

        internal virtual void OnDecoded(bool ok) { }

        /// <summary>Width and height from a PNG's IHDR or a JPEG's SOF marker.</summary>
        internal static bool ReadSize(Stream s, out int width, out int height)
        {
            width = height = 0;
            var r = new BinaryReader(s);
            try
            {
                if (s.CanSeek) s.Position = 0;
                byte[] head = r.ReadBytes(24);
                if (head.Length >= 24 && head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                {
                    width = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
                    height = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
                    return true;
                }
                if (head.Length < 4 || head[0] != 0xFF || head[1] != 0xD8) return false;
                s.Position = 2;
                while (true)
                {
                    int b;
                    do b = s.ReadByte(); while (b == 0xFF);
                    if (b < 0) return false;
                    int len = (s.ReadByte() << 8) | s.ReadByte();
                    if (b >= 0xC0 && b <= 0xCF && b != 0xC4 && b != 0xC8 && b != 0xCC)
                    {
                        s.ReadByte();
                        height = (s.ReadByte() << 8) | s.ReadByte();
                        width = (s.ReadByte() << 8) | s.ReadByte();
                        return true;
                    }
                    s.Position += len - 2;
                }
            }
            catch (IOException) { return false; }
            catch (NotSupportedException) { return false; }
            finally { if (s.CanSeek) s.Position = 0; }
        }
    }

    public enum BitmapCreateOptions { None, DelayCreation, IgnoreImageCache }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapCreateOptions CreateOptions { get; set; }

        Uri uriSource;

        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                if (value != null) Load(value);
            }
        }

        internal override void OnDecoded(bool ok)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ok) ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                else ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs(new Exception("AG_E_NETWORK_ERROR")) { OriginalSource = this });
                LayoutManager.Invalidate();
            }));
        }

        void Load(Uri uri)
        {
            Stream local = System.Windows.Resources.ResourceLocator.Open(uri);
            if (local != null || !BrowserHttp.IsRemote(uri))
            {
                if (local == null) { OnDecoded(false); return; }
                SetSource(local);
                return;
            }
            BrowserHttp.Fetch(uri, bytes =>
            {
                if (bytes == null) OnDecoded(false);
                else SetSource(new MemoryStream(bytes));
            });
        }

        public override string ToString() { return uriSource != null ? uriSource.OriginalString : "stream " + PixelWidth + "x" + PixelHeight; }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[Math.Max(0, pixelWidth * pixelHeight)];
        }

        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)element.RenderSize.Width, (int)element.RenderSize.Height) { }

        public int[] Pixels { get; private set; }
        public void Render(UIElement element, Transform transform) { }
        public void Invalidate() { }
        public override string ToString() { return "WriteableBitmap " + PixelWidth + "x" + PixelHeight; }
    }
}

namespace System.Windows.Controls
{
    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Framework("Stretch", typeof(Stretch), typeof(Image), Stretch.Uniform);

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (Image)d;
            if (e.OldValue is BitmapImage old)
            {
                old.ImageOpened -= image.Opened;
                old.ImageFailed -= image.Failed;
            }
            if (e.NewValue is BitmapImage b)
            {
                b.ImageOpened += image.Opened;
                b.ImageFailed += image.Failed;
            }
            LayoutManager.Invalidate();
        }

        void Opened(object sender, RoutedEventArgs e) { LayoutManager.Invalidate(); ImageOpened?.Invoke(this, e); }
        void Failed(object sender, ExceptionRoutedEventArgs e) { ImageFailed?.Invoke(this, e); }

        /// <summary>The bitmap's size, stretched into the room given as its Stretch says.</summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var b = Source as BitmapSource;
            if (b == null || b.PixelWidth == 0 || b.PixelHeight == 0) return new Size();
            double w = b.PixelWidth, h = b.PixelHeight;
            if (Stretch == Stretch.None) return new Size(w, h);
            double sx = double.IsInfinity(availableSize.Width) ? double.PositiveInfinity : availableSize.Width / w;
            double sy = double.IsInfinity(availableSize.Height) ? double.PositiveInfinity : availableSize.Height / h;
            if (double.IsInfinity(sx) && double.IsInfinity(sy)) return new Size(w, h);
            if (Stretch == Stretch.Fill) return new Size(double.IsInfinity(sx) ? w * sy : availableSize.Width, double.IsInfinity(sy) ? h * sx : availableSize.Height);
            double s = Stretch == Stretch.Uniform ? Math.Min(sx, sy) : (double.IsInfinity(sx) ? sy : double.IsInfinity(sy) ? sx : Math.Max(sx, sy));
            return new Size(w * s, h * s);
        }

        protected override Size ArrangeOverride(Size finalSize) { return MeasureOverride(finalSize); }

        internal override bool HitTestCore(Point local) { return Source != null && InBounds(local); }
    }
}
