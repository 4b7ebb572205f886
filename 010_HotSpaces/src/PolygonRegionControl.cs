/*
 * Wraps a polygon region model in a region control. The outline, background and glow are each a
 * closed Path through the model's points, and containment is tested by counting edge crossings
 * (even-odd rule).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace HotSpaces
{
    public class PolygonRegionControl : RegionControl
    {
        private const int MIN_NUMBER_OF_POINTS = 3;

        private PolygonRegionModel m_Model;

        public PolygonRegionControl(PolygonRegionModel model) : base(model)
        {
            m_Model = model;

            m_Outline = CreateRegion();
            m_OutlineBackground = CreateRegion();
            m_GlowShape = CreateRegion();

        }

        /// <summary>
        /// Casts a horizontal ray from the label's center and flips inRegion for each edge it
        /// crosses. Vertices are offset by the model position because the points are local to the
        /// translated control. An edge counts only when the center's Y lies between its ends, and
        /// cross-multiplying avoids dividing by the edge's height. Example: a square
        /// (0,0),(10,0),(10,10),(0,10) at position (0,0) with the center at (5,5). Only the edge
        /// from (0,10) to (0,0) toggles, so the result is true.
        /// </summary>
        public override bool PointInRegion(LabelControl control)
        {
            bool inRegion = false;
            PolygonRegionModel polygon = m_Model;
            for (int i = 0; i < polygon.Points.Count; i++) {
                Point vertex1 = new Point(polygon.Points[i].X + polygon.Position.X, polygon.Points[i].Y + polygon.Position.Y);
                Point vertex2 = new Point(polygon.Points[(i + 1) % polygon.Points.Count].X + polygon.Position.X, polygon.Points[(i + 1) % polygon.Points.Count].Y + polygon.Position.Y);

                bool vertex1InPoly = control.Center.Y >= vertex1.Y;
                bool vertex2InPoly = control.Center.Y >= vertex2.Y;
                if (vertex1InPoly != vertex2InPoly) {
                    double leftSide = (vertex2.Y - control.Center.Y) * (vertex1.X - vertex2.X);
                    double rightSide = (vertex2.X - control.Center.X) * (vertex1.Y - vertex2.Y);
                    if ((leftSide >= rightSide) == vertex2InPoly) {
                            inRegion = !inRegion;
                    }
                }
            }
                        
            return inRegion;
        }

        private Shape CreateRegion()
        {
            // With fewer than three points no shape is built. All three shapes are then null, and
            // the base class's Loaded handler adds no visuals or animations.
            if (m_Model.Points.Count < MIN_NUMBER_OF_POINTS)
            {
                return null;
            }

            Path fullShape = new Path();

            PathGeometry geometry = new PathGeometry();
            PathFigure path = new PathFigure();
            PolyLineSegment segment = new PolyLineSegment();

            //define the polygon by connecting a series of polylines
            path.IsClosed = true;
            path.IsFilled = true;
            path.StartPoint = m_Model.Points[0];

            foreach (Point point in m_Model.Points)
            {
                segment.Points.Add(point);
            }
            path.Segments.Add(segment);
            geometry.Figures.Add(path);
            fullShape.Data = geometry;

            return fullShape;
        }

    }
}
