/*
 * Wraps a rectangle region model in a region control. It uses three rectangles of the model's size
 * and an axis-aligned containment test on the label's center.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace HotSpaces
{
    public class RectangleRegionControl : RegionControl
    {
        private RectangleRegionModel m_Model;

        public RectangleRegionControl(RectangleRegionModel model) : base(model)
        {
            m_Model = model;

            m_Outline = CreateRegion();
            m_OutlineBackground = CreateRegion();
            m_GlowShape = CreateRegion();

        }

        /// <summary>
        /// Position is the top-left corner, so the center adds half the rendered size.
        /// </summary>
        public Point Center
        {
            get
            {
                return new Point(Model.Position.X + this.ActualWidth / 2, Model.Position.Y + this.ActualHeight / 2);
            }
        }

        /// <summary>
        /// Bounds are exclusive, so a center exactly on an edge is outside. With Position (100, 50)
        /// and size 200 by 100, X must lie strictly between 100 and 300 and Y strictly between 50
        /// and 150.
        /// </summary>
        public override bool PointInRegion(LabelControl control)
        {
            RectangleRegionModel rectangle = m_Model;
            if ((control.Center.X > rectangle.Position.X) && (control.Center.X < rectangle.Position.X + rectangle.Size.Width))
            {
                if ((control.Center.Y > rectangle.Position.Y) && (control.Center.Y < rectangle.Position.Y + rectangle.Size.Height))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private Shape CreateRegion()
        {
            return new Rectangle() { Width = m_Model.Size.Width, Height = m_Model.Size.Height };
        }

    }

}
