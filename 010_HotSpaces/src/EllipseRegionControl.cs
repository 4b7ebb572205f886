/*
 * Wraps an ellipse region model in a region control, supplying the base class's three shapes and
 * an elliptical containment test.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace HotSpaces
{
    public class EllipseRegionControl : RegionControl
    {
        private EllipseRegionModel m_Model;

        public EllipseRegionControl(EllipseRegionModel model) : base(model)
        {
            m_Model = model;

            // m_Model must be set first because CreateRegion reads its size. Each call returns a
            // fresh Ellipse because the base class adds all three to its Children, and a WPF
            // element can have only one parent.
            m_Outline = CreateRegion();
            m_OutlineBackground = CreateRegion();
            m_GlowShape = CreateRegion();

        }

        public Point Center
        {
            get
            {
                return new Point(Model.Position.X + this.ActualWidth / 2, Model.Position.Y + this.ActualHeight / 2);
            }
        }

        /// <summary>
        /// Applies the ellipse inequality with semi-axes of half the model size. For a 200 by 100
        /// ellipse, a label 50 right of Center on the same row gives 50²/100² = 0.25, so it is
        /// inside. The boundary counts as inside.
        /// </summary>
        public override bool PointInRegion(LabelControl control)
        {
            EllipseRegionModel ellipse = m_Model;

            //((x-h)^2)/(a/2)^2 + ((y-k)^2)/(b/2)^2 <= 1
            Double sumOfTheWhatnots = (Math.Pow((control.Center.X - this.Center.X), 2) / Math.Pow((ellipse.Size.Width / 2), 2)) + (Math.Pow((control.Center.Y - this.Center.Y), 2) / Math.Pow((ellipse.Size.Height / 2), 2)); 

            return sumOfTheWhatnots <= 1;
        }

        private Shape CreateRegion()
        {
            return new Ellipse() { Width = m_Model.Size.Width, Height = m_Model.Size.Height };
        }

    }
}
