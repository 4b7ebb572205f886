/*
 * Draws a translucent white ellipse under every active touch contact, follows the contact as it
 * moves, and removes the ellipse when the contact lifts. The constructor subscribes to down, move
 * and up events on TouchInputManager.RootControl and turns off hit testing, so the canvas shows
 * feedback without taking touches from the controls beneath it. The three handlers share
 * m_ellipses, which is keyed by contact ID. SetupEllipse sizes, rotates and positions an ellipse
 * on each down and move.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Shapes;
using mivaVel.Input;

namespace mivaVel.Controls
{
    public class TouchEffectCanvas : Canvas
    {
        /// <summary>
        /// Refers to the most recently constructed canvas.
        /// </summary>
        public static TouchEffectCanvas Instance { get; private set; }

        /// <summary>
        /// Holds one ellipse for each contact ID that is currently down. An entry lasts from its
        /// down event until its up event.
        /// </summary>
        Dictionary<int, Ellipse> m_ellipses = new Dictionary<int, Ellipse>();

        private const double EllipseMinSize = 20;
        private const double EllipseSizeScale = 1.5;

        public TouchEffectCanvas()
        {
            Instance = this;
            this.IsHitTestVisible = false;
            this.Background = new SolidColorBrush(Colors.Transparent);
            TouchInputManager.AddTouchContactDownHandler(TouchInputManager.RootControl, RootControl_TouchContactDown);
            TouchInputManager.AddTouchContactMoveHandler(TouchInputManager.RootControl, RootControl_TouchContactMove);
            TouchInputManager.AddTouchContactUpHandler(TouchInputManager.RootControl, RootControl_TouchContactUp);
        }

        void RootControl_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            Ellipse ellipse = new Ellipse();
            ellipse.Fill = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
            ellipse.RenderTransformOrigin = new Point(0.5, 0.5);

            SetupEllipse(ellipse, e.TouchContact);

            // A second down for an ID that is already tracked leaves the first ellipse in place
            // and drops the new one.
            if (!m_ellipses.ContainsKey(e.TouchContact.ID))
            {
                m_ellipses.Add(e.TouchContact.ID, ellipse);
                this.Children.Add(ellipse);
            }
        }

        void SetupEllipse(Ellipse ellipse, TouchContact touchContact)
        {
            // A contact that reports no size gets a fixed 20×20 ellipse. Otherwise the contact's
            // size is enlarged by 1.5, so 10×14 becomes 15×21.
            if (0 == touchContact.Size.Width || 0 == touchContact.Size.Height)
            {
                ellipse.Width = EllipseMinSize;
                ellipse.Height = EllipseMinSize;
            }
            else
            {
                ellipse.Width = touchContact.Size.Width * EllipseSizeScale;
                ellipse.Height = touchContact.Size.Height * EllipseSizeScale;
            }

            TransformGroup transform = new TransformGroup();
            RotateTransform rotateTransform = new RotateTransform();
            TranslateTransform translateTransform = new TranslateTransform();

            // Rotation runs first, about the ellipse's own center (RenderTransformOrigin 0.5,
            // 0.5), and turns it by 90 minus the contact angle before the ellipse is moved.
            rotateTransform.Angle = 90 - touchContact.Angle;

            Point point = touchContact.GetPosition(this);
            // Offsets by half the size so the ellipse's center lands on the contact. A 20-wide
            // ellipse at (100, 50) gets X = 90 and Y = 40.
            translateTransform.X = point.X - ellipse.Width / 2d;
            translateTransform.Y = point.Y - ellipse.Height / 2d;

            transform.Children.Add(rotateTransform);
            transform.Children.Add(translateTransform);

            ellipse.RenderTransform = transform;
        }

        void RootControl_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            // Moves from contacts whose down event was not recorded are ignored.
            if (m_ellipses.ContainsKey(e.TouchContact.ID))
            {
                Ellipse ellipse = m_ellipses[e.TouchContact.ID];

                SetupEllipse(ellipse, e.TouchContact);
            }
        }

        void RootControl_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            if (m_ellipses.ContainsKey(e.TouchContact.ID))
            {
                // Removes the ellipse from both the canvas and the map, so a later contact can
                // reuse the ID.
                this.Children.Remove(m_ellipses[e.TouchContact.ID]);
                m_ellipses.Remove(e.TouchContact.ID);
            }
        }
    }
}
