// Plain stand-in for the WaveMSS library: a MediaStreamSource over WAV data. It reads the RIFF/WAVE
// header so that MediaElement knows the sound's length; no samples are decoded, since nothing plays.
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;

namespace WaveMSS
{
    public class WaveMediaStreamSource : MediaStreamSource, IDisposable
    {
        Stream stream;
        readonly TimeSpan? duration;

        public WaveMediaStreamSource(Stream stream)
        {
            this.stream = stream;
            duration = MediaElement.WaveLength(stream);
        }

        protected internal override TimeSpan? MediaDuration { get { return duration; } }

        public void Dispose()
        {
            stream?.Dispose();
            stream = null;
        }
    }
}
