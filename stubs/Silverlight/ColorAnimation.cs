// Plain stand-in for the Silverlight runtime: a colour animation moves each channel from From to To.
namespace System.Windows.Media.Animation
{
    public sealed class ColorAnimation : Timeline
    {
        public Color? From { get; set; }
        public Color? To { get; set; }

        internal override object ValueAt(double progress, object baseValue)
        {
            Color from = From ?? (Color)baseValue, to = To ?? (Color)baseValue;
            byte Mix(byte a, byte b) { return (byte)Math.Round(a + (b - a) * progress); }
            return Color.FromArgb(Mix(from.A, to.A), Mix(from.R, to.R), Mix(from.G, to.G), Mix(from.B, to.B));
        }
    }
}
