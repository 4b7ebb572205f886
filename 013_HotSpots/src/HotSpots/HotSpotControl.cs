/*
 * Draws a fixed-size yellow circle with a black outline, centred on a label's end point, to mark
 * where that label must be dropped. HotSpotsManager creates one for each label and scales it with
 * the same factors it gives the label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using HotSpots.Resources;
using mivaVel.Content;
using mivaVel.Overlay;
using mivaVel.Table;
using JalriLia;

namespace HotSpots
{
    /// <summary>
    /// This controls is displays the ellipse colored target under every label
    /// </summary>
    public class HotSpotControl : UserControl
    {
        #region Private

        #region Constants

        private const double TARGET_SIZE = 30;

        #endregion

        private Ellipse m_Ellipse;
        private TranslateTransform m_TranslateTransform;

        private ScaleTransform m_ScaleTransform;

        #endregion

        #region Public

        #region Properties

        public LabelModel Model { get; private set; }

        public TranslateTransform TranslateTransform
        {
            get { return m_TranslateTransform; }
        }

        #endregion

        public void SetScaleTransform(double scaleX, double scaleY)
       {
            m_ScaleTransform.ScaleX = scaleX;
            m_ScaleTransform.ScaleY = scaleY;
        }
        
	#endregion
        public HotSpotControl(LabelModel model)
        {
            this.Model = model;

            Width = TARGET_SIZE;
            Height = TARGET_SIZE;

            m_Ellipse = new Ellipse();
            m_Ellipse.Stroke = new SolidColorBrush(Colors.Black);
            m_Ellipse.StrokeThickness = 2;
            m_Ellipse.Fill = new SolidColorBrush(Colors.Yellow);

            m_ScaleTransform = new ScaleTransform();

            this.Content = m_Ellipse;
            // The scale is applied to the ellipse rather than to the control. With the default
            // transform origin, the ellipse grows from its top-left corner while the control's
            // translation stays computed from the unscaled size.
            m_Ellipse.RenderTransform = m_ScaleTransform;


            m_TranslateTransform = new TranslateTransform();
            // Subtracting half the size centres the circle on End: End (400, 300) puts the
            // top-left corner at (385, 285).
            m_TranslateTransform.X = model.End.X - TARGET_SIZE / 2;
            m_TranslateTransform.Y = model.End.Y - TARGET_SIZE / 2;

            RenderTransform = m_TranslateTransform;

            // Draw it below Labels (their z starts at 1000) but above Manager
            Canvas.SetZIndex(this, 999);
        }
    }
}
