// Plain stand-in for the Silverlight runtime: its value types and enums.
using System;
using System.Globalization;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y); }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public override bool Equals(object o) { return o is Point p && p == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    }

    public struct Size
    {
        /// <summary>
        /// Negative sizes are accepted here; Silverlight's Size throws ArgumentException for a
        /// negative width or height.
        /// </summary>
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty { get { return new Size(double.NegativeInfinity, double.NegativeInfinity); } }
        public bool IsEmpty { get { return Width < 0; } }
        public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
        public override bool Equals(object o) { return o is Size s && s == this; }
        public override int GetHashCode() { return Width.GetHashCode() ^ Height.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height); }
    }

    public struct Rect
    {
        /// <summary>
        /// Negative width or height is kept as given, where Silverlight's Rect throws
        /// ArgumentException.
        /// </summary>
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rect(Point a, Point b)
        {
            X = Math.Min(a.X, b.X); Y = Math.Min(a.Y, b.Y);
            Width = Math.Abs(a.X - b.X); Height = Math.Abs(a.Y - b.Y);
        }
        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public static Rect Empty { get { return new Rect(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity); } }
        public bool IsEmpty { get { return Width < 0; } }
        public bool Contains(Point p) { return p.X >= X && p.X <= X + Width && p.Y >= Y && p.Y <= Y + Height; }
        public void Intersect(Rect r)
        {
            double l = Math.Max(X, r.X), t = Math.Max(Y, r.Y), ri = Math.Min(Right, r.Right), b = Math.Min(Bottom, r.Bottom);
            if (ri < l || b < t) { this = Empty; return; }
            X = l; Y = t; Width = ri - l; Height = b - t;
        }
        public static bool operator ==(Rect a, Rect b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object o) { return o is Rect r && r == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Width.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height); }
    }

    public struct Thickness
    {
        public Thickness(double uniform) { Left = Top = Right = Bottom = uniform; }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static bool operator ==(Thickness a, Thickness b) { return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom; }
        public static bool operator !=(Thickness a, Thickness b) { return !(a == b); }
        public override bool Equals(object o) { return o is Thickness t && t == this; }
        public override int GetHashCode() { return Left.GetHashCode() ^ Top.GetHashCode(); }
    }

    /// <summary>
    /// Only a uniform radius exists here; Silverlight's CornerRadius also has a four-value
    /// constructor and TopLeft, TopRight, BottomRight and BottomLeft properties.
    /// </summary>
    public struct CornerRadius
    {
        readonly double uniform;
        public CornerRadius(double uniform) { this.uniform = uniform; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    /// <summary>
    /// Unlike Silverlight's GridLength, this stub defines no == or != operator, so code that
    /// compares two lengths with == will not compile against it.
    /// </summary>
    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public bool IsAuto { get { return GridUnitType == GridUnitType.Auto; } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }
        public bool IsAbsolute { get { return GridUnitType == GridUnitType.Pixel; } }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public struct Duration
    {
        readonly TimeSpan? span;
        public Duration(TimeSpan timeSpan) { span = timeSpan; }
        public bool HasTimeSpan { get { return span.HasValue; } }
        /// <summary>
        /// With no time span this gives TimeSpan.Zero, where Silverlight throws
        /// InvalidOperationException; Duration.Forever is also absent here.
        /// </summary>
        public TimeSpan TimeSpan { get { return span ?? TimeSpan.Zero; } }
        public static Duration Automatic { get { return new Duration(); } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
        public static bool operator ==(Duration a, Duration b) { return a.span == b.span; }
        public static bool operator !=(Duration a, Duration b) { return !(a == b); }
        public override bool Equals(object o) { return o is Duration d && d == this; }
        public override int GetHashCode() { return span.GetHashCode(); }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum TextWrapping { Wrap, NoWrap }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public struct FontWeight
    {
        internal int Weight;
        public override string ToString() { return Weight.ToString(); }
    }

    /// <summary>
    /// Only Normal and Bold exist here, out of Silverlight's full set of named weights.
    /// </summary>
    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }
}
