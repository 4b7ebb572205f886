// Plain stand-in for the Silverlight runtime: a path's geometry as figures of line segments. It holds
// its points for bounds and hit tests (a closed, filled figure is a polygon). Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    /// <summary>
    /// PolyLineSegment is the only segment type this stub defines; Silverlight's line, arc and
    /// Bézier segments have no counterpart here.
    /// </summary>
    public abstract class PathSegment : DependencyObject
    {
        internal abstract IEnumerable<Point> EndPoints { get; }
    }

    public sealed class PolyLineSegment : PathSegment
    {
        public PointCollection Points { get; set; } = new PointCollection();
        internal override IEnumerable<Point> EndPoints { get { return Points; } }
    }

    public sealed class PathSegmentCollection : List<PathSegment> { }

    public sealed class PathFigure : DependencyObject
    {
        public Point StartPoint { get; set; }
        public PathSegmentCollection Segments { get; set; } = new PathSegmentCollection();
        public bool IsClosed { get; set; }
        public bool IsFilled { get; set; } = true;

        internal List<Point> Outline()
        {
            var points = new List<Point> { StartPoint };
            foreach (var s in Segments) points.AddRange(s.EndPoints);
            return points;
        }
    }

    public sealed class PathFigureCollection : List<PathFigure> { }

    public sealed class PathGeometry : Geometry
    {
        public PathFigureCollection Figures { get; set; } = new PathFigureCollection();

        internal override bool Contains(Point p)
        {
            return Figures.Any(f => f.IsFilled && PointCollection.PolygonContains(f.Outline(), p));
        }

        internal override Rect BoundsCore()
        {
            var points = Figures.SelectMany(f => f.Outline()).ToList();
            if (points.Count == 0) return Rect.Empty;
            double l = points.Min(q => q.X), t = points.Min(q => q.Y);
            return new Rect(l, t, points.Max(q => q.X) - l, points.Max(q => q.Y) - t);
        }
    }
}
