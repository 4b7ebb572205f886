// Plain stand-in for the Silverlight runtime: transforms with real matrix maths, brushes and colours
// that hold their values, geometry for clips and hit tests, and VisualTreeHelper over the element tree
// (hit testing from the arranged bounds and the render transforms). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Matrix
    {
        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        { M11 = m11; M12 = m12; M21 = m21; M22 = m22; OffsetX = offsetX; OffsetY = offsetY; }
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public static Matrix Identity { get { return new Matrix(1, 0, 0, 1, 0, 0); } }
        internal static Matrix Translation(double x, double y) { return new Matrix(1, 0, 0, 1, x, y); }

        /// <summary>a then b (row vectors: p * a * b).</summary>
        internal static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21, a.M11 * b.M12 + a.M12 * b.M22,
                a.M21 * b.M11 + a.M22 * b.M21, a.M21 * b.M12 + a.M22 * b.M22,
                a.OffsetX * b.M11 + a.OffsetY * b.M21 + b.OffsetX, a.OffsetX * b.M12 + a.OffsetY * b.M22 + b.OffsetY);
        }

        internal void Invert()
        {
            double det = M11 * M22 - M12 * M21;
            if (det == 0) { this = Identity; return; }
            var m = new Matrix(M22 / det, -M12 / det, -M21 / det, M11 / det,
                (M21 * OffsetY - M22 * OffsetX) / det, (M12 * OffsetX - M11 * OffsetY) / det);
            this = m;
        }

        public Point Transform(Point p) { return new Point(p.X * M11 + p.Y * M21 + OffsetX, p.X * M12 + p.Y * M22 + OffsetY); }

        public static bool operator ==(Matrix a, Matrix b) { return a.M11 == b.M11 && a.M12 == b.M12 && a.M21 == b.M21 && a.M22 == b.M22 && a.OffsetX == b.OffsetX && a.OffsetY == b.OffsetY; }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
        public override bool Equals(object o) { return o is Matrix m && m == this; }
        public override int GetHashCode() { return M11.GetHashCode() ^ OffsetX.GetHashCode(); }
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public abstract GeneralTransform Inverse { get; }
        public abstract bool TryTransform(Point inPoint, out Point outPoint);
        public Point Transform(Point point) { TryTransform(point, out Point p); return p; }

        public Rect TransformBounds(Rect rect)
        {
            Point[] corners = { Transform(new Point(rect.Left, rect.Top)), Transform(new Point(rect.Right, rect.Top)),
                Transform(new Point(rect.Left, rect.Bottom)), Transform(new Point(rect.Right, rect.Bottom)) };
            double l = corners.Min(c => c.X), t = corners.Min(c => c.Y), r = corners.Max(c => c.X), b = corners.Max(c => c.Y);
            return new Rect(l, t, r - l, b - t);
        }
    }

    public abstract class Transform : GeneralTransform
    {
        internal abstract Matrix Value { get; }
        public override bool TryTransform(Point inPoint, out Point outPoint) { outPoint = Value.Transform(inPoint); return true; }
        public override GeneralTransform Inverse
        {
            get { Matrix m = Value; m.Invert(); return new MatrixTransform { Matrix = m }; }
        }
        internal static DependencyProperty Prop(string name, Type owner, double def = 0)
        {
            return DependencyProperty.Framework(name, typeof(double), owner, def, LayoutEffect.Render);
        }
    }

    public sealed class MatrixTransform : Transform
    {
        public static readonly DependencyProperty MatrixProperty = DependencyProperty.Framework("Matrix", typeof(Matrix), typeof(MatrixTransform), Matrix.Identity, LayoutEffect.Render);
        public Matrix Matrix { get { return (Matrix)GetValue(MatrixProperty); } set { SetValue(MatrixProperty, value); } }
        internal override Matrix Value { get { return Matrix; } }
    }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = Prop("X", typeof(TranslateTransform));
        public static readonly DependencyProperty YProperty = Prop("Y", typeof(TranslateTransform));
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
        internal override Matrix Value { get { return Matrix.Translation(X, Y); } }
    }

    public sealed class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = Prop("ScaleX", typeof(ScaleTransform), 1);
        public static readonly DependencyProperty ScaleYProperty = Prop("ScaleY", typeof(ScaleTransform), 1);
        public static readonly DependencyProperty CenterXProperty = Prop("CenterX", typeof(ScaleTransform));
        public static readonly DependencyProperty CenterYProperty = Prop("CenterY", typeof(ScaleTransform));
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
        internal override Matrix Value
        {
            get { return new Matrix(ScaleX, 0, 0, ScaleY, CenterX - ScaleX * CenterX, CenterY - ScaleY * CenterY); }
        }
    }

    public sealed class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = Prop("Angle", typeof(RotateTransform));
        public static readonly DependencyProperty CenterXProperty = Prop("CenterX", typeof(RotateTransform));
        public static readonly DependencyProperty CenterYProperty = Prop("CenterY", typeof(RotateTransform));
        public double Angle { get { return (double)GetValue(AngleProperty); } set { SetValue(AngleProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
        internal override Matrix Value
        {
            get
            {
                double r = Angle * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
                return Matrix.Multiply(Matrix.Multiply(Matrix.Translation(-CenterX, -CenterY), new Matrix(c, s, -s, c, 0, 0)), Matrix.Translation(CenterX, CenterY));
            }
        }
    }


    public sealed class TransformCollection : List<Transform> { }

    public sealed class TransformGroup : Transform
    {
        public TransformGroup() { Children = new TransformCollection(); }
        public TransformCollection Children { get; set; }
        internal override Matrix Value
        {
            get
            {
                Matrix m = Matrix.Identity;
                foreach (var t in Children) m = Matrix.Multiply(m, t.Value);
                return m;
            }
        }
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
        public static bool operator ==(Color a, Color b) { return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }

        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
            {
                string h = s.Substring(1);
                if (h.Length == 6) h = "FF" + h;
                if (h.Length == 3) h = "FF" + string.Concat(h.Select(c => new string(c, 2)));
                if (h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
                uint v = uint.Parse(h, NumberStyles.HexNumber);
                return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            var p = typeof(Colors).GetProperty(s, Reflection.BindingFlags.Public | Reflection.BindingFlags.Static | Reflection.BindingFlags.IgnoreCase);
            if (p == null) throw new FormatException("Unknown colour " + s);
            return (Color)p.GetValue(null);
        }
    }

    /// <summary>
    /// Cyan and DarkGray are missing here, though Silverlight's Colors has them, so Color.Parse
    /// throws FormatException for those names.
    /// </summary>
    public static class Colors
    {
        static Color C(uint v) { return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v); }
        public static Color Black { get { return C(0xFF000000); } }
        public static Color White { get { return C(0xFFFFFFFF); } }
        public static Color Transparent { get { return C(0x00FFFFFF); } }
        public static Color Red { get { return C(0xFFFF0000); } }
        public static Color Green { get { return C(0xFF008000); } }
        public static Color Blue { get { return C(0xFF0000FF); } }
        public static Color Yellow { get { return C(0xFFFFFF00); } }
        public static Color Orange { get { return C(0xFFFFA500); } }
        public static Color Purple { get { return C(0xFF800080); } }
        public static Color Gray { get { return C(0xFF808080); } }
        public static Color LightGray { get { return C(0xFFD3D3D3); } }
        public static Color Brown { get { return C(0xFFA52A2A); } }
        public static Color Magenta { get { return C(0xFFFF00FF); } }
    }

    public abstract class Brush : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Framework("Opacity", typeof(double), typeof(Brush), 1.0, LayoutEffect.Render);
        public static readonly DependencyProperty TransformProperty = DependencyProperty.Framework("Transform", typeof(Transform), typeof(Brush), null, LayoutEffect.Render);
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform Transform { get { return (Transform)GetValue(TransformProperty); } set { SetValue(TransformProperty, value); } }
    }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Framework("Color", typeof(Color), typeof(SolidColorBrush), new Color(), LayoutEffect.Render);
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public override string ToString() { return Color.ToString(); }
    }

    public abstract class TileBrush : Brush
    {
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Framework("Stretch", typeof(Stretch), typeof(TileBrush), Stretch.Fill, LayoutEffect.Render);
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
    }

    public sealed class ImageBrush : TileBrush
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Framework("ImageSource", typeof(ImageSource), typeof(ImageBrush), null, LayoutEffect.Render);
        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }
        public override string ToString() { return "ImageBrush " + ImageSource; }
    }


    public sealed class GradientStop : DependencyObject
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Framework("Color", typeof(Color), typeof(GradientStop), new Color(), LayoutEffect.Render);
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Framework("Offset", typeof(double), typeof(GradientStop), 0.0, LayoutEffect.Render);
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public double Offset { get { return (double)GetValue(OffsetProperty); } set { SetValue(OffsetProperty, value); } }
    }

    public sealed class GradientStopCollection : List<GradientStop> { }

    public abstract class GradientBrush : Brush
    {
        protected GradientBrush() { GradientStops = new GradientStopCollection(); }
        public GradientStopCollection GradientStops { get; set; }
        public override string ToString() { return GetType().Name + " " + string.Join(" ", GradientStops.Select(g => g.Color)); }
    }

    /// <summary>
    /// StartPoint and EndPoint are plain properties here, unlike Silverlight's dependency
    /// properties, so they cannot be bound or animated.
    /// </summary>
    public sealed class LinearGradientBrush : GradientBrush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; } = new Point(1, 1);
    }

    public sealed class RadialGradientBrush : GradientBrush
    {
        public Point Center { get; set; } = new Point(0.5, 0.5);
        public Point GradientOrigin { get; set; } = new Point(0.5, 0.5);
        public double RadiusX { get; set; } = 0.5;
        public double RadiusY { get; set; } = 0.5;
    }

    public abstract class ImageSource : DependencyObject { }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
    }

    public abstract class Geometry : DependencyObject
    {
        public Transform Transform { get; set; }
        internal abstract bool Contains(Point p);
        public Rect Bounds { get { return BoundsCore(); } }
        internal abstract Rect BoundsCore();
    }

    public sealed class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
        /// <summary>
        /// Ignores Transform, RadiusX and RadiusY: a point in a rounded-off corner still counts as
        /// inside the plain Rect, unlike Silverlight, which applies both the transform and the
        /// corner radii.
        /// </summary>
        internal override bool Contains(Point p) { return Rect.Contains(p); }
        internal override Rect BoundsCore() { return Rect; }
    }


    public sealed class PointCollection : List<Point>
    {
        public PointCollection() { }
        public PointCollection(IEnumerable<Point> points) : base(points) { }

        internal static bool PolygonContains(IList<Point> pts, Point p)
        {
            bool inside = false;
            for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
            {
                if ((pts[i].Y > p.Y) != (pts[j].Y > p.Y) &&
                    p.X < (pts[j].X - pts[i].X) * (p.Y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            return (reference as UIElement)?.VisualParent;
        }

        /// <summary>Elements under a point in root coordinates, topmost first, ancestors included.</summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var hits = new List<UIElement>();
            if (subtree != null)
            {
                Matrix parent = subtree.VisualParent?.RootMatrix ?? Matrix.Identity;
                Hit(subtree, parent, intersectingPoint, hits);
            }
            return hits;
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
        {
            var hits = new List<UIElement>();
            // Only the rectangle's centre point is tested, so an element that overlaps the
            // rectangle but not its centre is left out; Silverlight lists every element that
            // intersects the rectangle.
            var center = new Point(intersectingRect.X + intersectingRect.Width / 2, intersectingRect.Y + intersectingRect.Height / 2);
            foreach (var e in FindElementsInHostCoordinates(center, subtree)) hits.Add(e);
            return hits;
        }

        static bool Hit(UIElement e, Matrix parentToRoot, Point p, List<UIElement> hits)
        {
            if (e.Visibility != Visibility.Visible || !e.IsHitTestVisible || !e.Measured) return false;
            Matrix toRoot = Matrix.Multiply(e.LocalMatrix, parentToRoot);
            Matrix inverse = toRoot;
            inverse.Invert();
            Point local = inverse.Transform(p);
            if (e.Clip != null && !e.Clip.Contains(local)) return false;
            bool any = false;
            var children = e.VisualChildren.Select((c, i) => (c, i))
                .OrderByDescending(t => System.Windows.Controls.Canvas.GetZIndex(t.c)).ThenByDescending(t => t.i);
            foreach (var (c, _) in children)
            {
                // Stops at the first child that is hit, so siblings overlapped beneath it are left
                // out; Silverlight lists every element under the point.
                if (Hit(c, toRoot, p, hits)) { any = true; break; }
            }
            if (any || e.HitTestCore(local))
            {
                hits.Add(e);
                return true;
            }
            return false;
        }
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject { }

    public sealed class DropShadowEffect : Effect
    {
        public double BlurRadius { get; set; } = 5;
        public Color Color { get; set; } = Colors.Black;
        public double Direction { get; set; } = 315;
        public double Opacity { get; set; } = 1;
        public double ShadowDepth { get; set; } = 5;
    }


    public sealed class PixelShader : DependencyObject
    {
        public Uri UriSource { get; set; }
    }

    public abstract class ShaderEffect : Effect
    {
        protected PixelShader PixelShader { get; set; }
        /// <summary>
        /// The sampler register index is ignored and a plain Brush property is registered; no
        /// shader input is bound.
        /// </summary>
        protected static DependencyProperty RegisterPixelShaderSamplerProperty(string dpName, Type ownerType, int samplerRegisterIndex)
        {
            return DependencyProperty.Register(dpName, typeof(Brush), ownerType, new PropertyMetadata(null));
        }
        /// <summary>
        /// Does nothing here, unlike Silverlight, which pushes the property's value to the shader
        /// register.
        /// </summary>
        protected void UpdateShaderValue(DependencyProperty dp) { }
    }
}
