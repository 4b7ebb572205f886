// Plain stand-in for the Silverlight runtime: a blur effect holds its radius and draws nothing.
namespace System.Windows.Media.Effects
{
    public sealed class BlurEffect : Effect
    {
        public double Radius { get; set; } = 5;
    }
}
