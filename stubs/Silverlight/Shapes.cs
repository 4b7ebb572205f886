// Plain stand-in for the Silverlight runtime: shapes hold their geometry and brushes; they hit-test on
// their filled area. Nothing is drawn.
using System;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Framework("Fill", typeof(Brush), typeof(Shape), null, LayoutEffect.Render);
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Framework("Stroke", typeof(Brush), typeof(Shape), null, LayoutEffect.Render);
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Framework("StrokeThickness", typeof(double), typeof(Shape), 1.0, LayoutEffect.Render);
        public static readonly DependencyProperty StrokeDashOffsetProperty = DependencyProperty.Framework("StrokeDashOffset", typeof(double), typeof(Shape), 0.0, LayoutEffect.Render);
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Framework("Stretch", typeof(Stretch), typeof(Shape), Stretch.None);
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Framework("StrokeDashArray", typeof(DoubleCollection), typeof(Shape), null, LayoutEffect.Render);

        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Brush Stroke { get { return (Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
        public double StrokeDashOffset { get { return (double)GetValue(StrokeDashOffsetProperty); } set { SetValue(StrokeDashOffsetProperty, value); } }
        public DoubleCollection StrokeDashArray { get { return (DoubleCollection)GetValue(StrokeDashArrayProperty); } set { SetValue(StrokeDashArrayProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }

        /// <summary>A shape takes the room it is given, or none when it has no size of its own.</summary>
        protected override Size MeasureOverride(Size availableSize) { return new Size(); }

        /// <summary>
        /// A stroke alone makes the whole interior hit here; in Silverlight a shape with a stroke
        /// but no fill is hit only along its outline.
        /// </summary>
        internal override bool HitTestCore(Point local) { return (Fill != null || Stroke != null) && InShape(local); }
        internal virtual bool InShape(Point local) { return InBounds(local); }
    }

    /// <summary>
    /// RadiusX and RadiusY are stored but not used in hit tests, so the corners that Silverlight
    /// rounds off still take hits here.
    /// </summary>
    public sealed class Rectangle : Shape
    {
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Framework("RadiusX", typeof(double), typeof(Rectangle), 0.0, LayoutEffect.Render);
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Framework("RadiusY", typeof(double), typeof(Rectangle), 0.0, LayoutEffect.Render);
        public Rectangle() { Stretch = Stretch.Fill; }
        public double RadiusX { get { return (double)GetValue(RadiusXProperty); } set { SetValue(RadiusXProperty, value); } }
        public double RadiusY { get { return (double)GetValue(RadiusYProperty); } set { SetValue(RadiusYProperty, value); } }
    }

    public sealed class Ellipse : Shape
    {
        public Ellipse() { Stretch = Stretch.Fill; }

        internal override bool InShape(Point local)
        {
            double rx = RenderSize.Width / 2, ry = RenderSize.Height / 2;
            if (rx <= 0 || ry <= 0) return false;
            double dx = (local.X - rx) / rx, dy = (local.Y - ry) / ry;
            return dx * dx + dy * dy <= 1;
        }
    }

    public sealed class Polygon : Shape
    {
        public PointCollection Points { get; set; } = new PointCollection();

        protected override Size MeasureOverride(Size availableSize)
        {
            return Points.Count == 0 ? new Size() : new Size(Points.Max(p => p.X), Points.Max(p => p.Y));
        }

        internal override bool InShape(Point local) { return PointCollection.PolygonContains(Points, local); }
    }

    public sealed class Path : Shape
    {
        /// <summary>
        /// Data is a plain property here, not a dependency property as in Silverlight, so replacing
        /// it does not by itself trigger a new measure or render.
        /// </summary>
        public Geometry Data { get; set; }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (Data == null) return new Size();
            Rect b = Data.Bounds;
            return new Size(Math.Max(0, b.Right), Math.Max(0, b.Bottom));
        }

        internal override bool InShape(Point local) { return Data != null && Data.Contains(local); }
    }
}

namespace System.Windows.Media
{
    public sealed class DoubleCollection : System.Collections.Generic.List<double> { }
}
