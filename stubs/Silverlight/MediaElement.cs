// Plain stand-in for the Silverlight runtime: MediaElement keeps its source and state; nothing plays.
// MediaOpened follows SetSource on the dispatcher, and MediaEnded follows Play after the media's length
// where its header gives it (WAV, or a MediaStreamSource that reports it), else on the next pass.
using System;
using System.IO;
using System.Windows.Media;

namespace System.Windows.Media
{
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped, Individualizing, AcquiringLicense }

    /// <summary>A source of media samples; the stand-in asks it only for the media's length.</summary>
    public abstract class MediaStreamSource
    {
        /// <summary>The media's length, once the source has read its header.</summary>
        protected internal abstract TimeSpan? MediaDuration { get; }
    }
}

namespace System.Windows.Controls
{
    public sealed class MediaElement : FrameworkElement
    {
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Framework("Volume", typeof(double), typeof(MediaElement), 0.5, LayoutEffect.None);

        TimeSpan? length;
        Threading.DispatcherOperation ending;
        MediaElementState state = MediaElementState.Closed;
        Uri source;
        long playedFrom;
        TimeSpan playedBefore;

        public bool AutoPlay { get; set; } = true;
        public bool IsMuted { get; set; }
        public double Volume { get { return (double)GetValue(VolumeProperty); } set { SetValue(VolumeProperty, value); } }
        public Stretch Stretch { get; set; }
        public int NaturalVideoWidth { get; private set; }
        public int NaturalVideoHeight { get; private set; }
        public MediaElementState CurrentState { get { return state; } }
        public Duration NaturalDuration { get { return length.HasValue ? new Duration(length.Value) : Duration.Automatic; } }

        public TimeSpan Position
        {
            get
            {
                TimeSpan p = playedBefore;
                if (state == MediaElementState.Playing) p += TimeSpan.FromMilliseconds(Dispatcher.Now - playedFrom);
                return length.HasValue && p > length.Value ? length.Value : p;
            }
            // Setting Position here only moves the clock, even while Closed or Opening, and a
            // MediaEnded already scheduled by Play keeps its time; in Silverlight a seek also
            // changes when playback ends.
            set { playedBefore = value; playedFrom = Dispatcher.Now; }
        }

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                // A null Source only clears the stored URI here; state, length and any scheduled
                // MediaEnded stay as they were, whereas Silverlight closes the media.
                if (value == null) return;
                Stream local = System.Windows.Resources.ResourceLocator.Open(value);
                if (local != null) { Open(Length(local)); return; }
                BrowserHttp.Fetch(value, bytes =>
                {
                    if (bytes == null) Fail();
                    else Open(Length(new MemoryStream(bytes)));
                });
            }
        }

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;

        public void SetSource(Stream stream) { Open(Length(stream)); }

        /// <summary>A Windows Media file's length and video size from its header, else a WAV file's length.</summary>
        TimeSpan? Length(Stream s)
        {
            if (!AsfHeader.Read(s, out TimeSpan? length, out int width, out int height)) return WaveLength(s);
            NaturalVideoWidth = width;
            NaturalVideoHeight = height;
            return length;
        }

        public void SetSource(MediaStreamSource mediaStreamSource) { Open(mediaStreamSource.MediaDuration); }

        void Open(TimeSpan? mediaLength)
        {
            Cancel();
            length = mediaLength;
            playedBefore = TimeSpan.Zero;
            state = MediaElementState.Opening;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                state = MediaElementState.Stopped;
                MediaOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                if (AutoPlay) Play();
            }));
        }

        void Fail()
        {
            state = MediaElementState.Closed;
            MediaFailed?.Invoke(this, new ExceptionRoutedEventArgs(new Exception("AG_E_NETWORK_ERROR")) { OriginalSource = this });
        }

        public void Play()
        {
            if (state == MediaElementState.Closed || state == MediaElementState.Playing) return;
            if (state == MediaElementState.Opening) { AutoPlay = true; return; }
            if (length.HasValue && playedBefore >= length.Value) playedBefore = TimeSpan.Zero;
            playedFrom = Dispatcher.Now;
            state = MediaElementState.Playing;
            long remaining = length.HasValue ? (long)(length.Value - playedBefore).TotalMilliseconds : 0;
            ending = Dispatcher.Schedule(remaining, () =>
            {
                ending = null;
                playedBefore = length ?? TimeSpan.Zero;
                state = MediaElementState.Paused;
                MediaEnded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            });
        }

        public void Pause()
        {
            if (state != MediaElementState.Playing) return;
            playedBefore = Position;
            Cancel();
            state = MediaElementState.Paused;
        }

        public void Stop()
        {
            if (state == MediaElementState.Closed || state == MediaElementState.Opening) return;
            Cancel();
            playedBefore = TimeSpan.Zero;
            state = MediaElementState.Stopped;
        }

        void Cancel()
        {
            ending?.Cancel();
            ending = null;
        }

        /// <summary>A WAV file's length from its RIFF header (byte rate and data chunk size); null for other media.</summary>
        internal static TimeSpan? WaveLength(Stream s)
        {
            try
            {
                var r = new BinaryReader(s);
                if (s.CanSeek) s.Position = 0;
                if (new string(r.ReadChars(4)) != "RIFF") return null;
                r.ReadInt32();
                if (new string(r.ReadChars(4)) != "WAVE") return null;
                int byteRate = 0;
                while (true)
                {
                    string id = new string(r.ReadChars(4));
                    int size = r.ReadInt32();
                    if (id == "fmt ")
                    {
                        r.ReadInt16(); r.ReadInt16(); r.ReadInt32();
                        byteRate = r.ReadInt32();
                        s.Position += size - 12;
                    }
                    else if (id == "data")
                        return byteRate > 0 ? TimeSpan.FromSeconds((double)size / byteRate) : (TimeSpan?)null;
                    else s.Position += size;
                }
            }
            catch (Exception e) when (e is IOException || e is NotSupportedException || e is ArgumentException) { return null; }
            finally { if (s.CanSeek) s.Position = 0; }
        }

        /// <summary>A video's frame takes hits; a sound has none.</summary>
        internal override bool HitTestCore(Point local) { return NaturalVideoWidth > 0 && InBounds(local); }

        public override string ToString() { return source?.OriginalString ?? "MediaElement"; }
    }
}
