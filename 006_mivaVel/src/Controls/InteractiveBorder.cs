/*
 * Shows a Border as the entire content of an interactive control, set in the constructor. Child,
 * CornerRadius, BorderBrush, BorderThickness and Background read and write that inner Border. The
 * last three hide the inherited control properties of the same name, so they style the Border
 * rather than the control.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace mivaVel.Controls
{
    public class InteractiveBorder : InteractiveControl
    {
        /// <summary>
        /// Created once with the instance and never replaced; subclasses reach it through the
        /// protected border property.
        /// </summary>
        private Border m_border = new Border();
        protected Border border { get { return m_border; } }

        public InteractiveBorder()
            : base()
        {
            this.Content = m_border;
        }

        public UIElement Child
        {
            get { return m_border.Child; }
            set { m_border.Child = value; }
        }
        
        public CornerRadius CornerRadius
        {
            get { return m_border.CornerRadius; }
            set { m_border.CornerRadius = value; }
        }
        
        public Brush BorderBrush
        {
            get { return m_border.BorderBrush; }
            set { m_border.BorderBrush = value; }
        }
        
        public Thickness BorderThickness
        {
            get { return m_border.BorderThickness; }
            set { m_border.BorderThickness = value; }
        }
        
        public Brush Background
        {
            get { return m_border.Background; }
            set { m_border.Background = value; }
        }

    }
}
