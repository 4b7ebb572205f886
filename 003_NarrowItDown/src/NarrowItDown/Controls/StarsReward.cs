/*
 * A reward panel with every DraggableBorder gesture switched off, holding a canvas on which
 * PlaceStars spreads copies of the lit star image evenly around an ellipse. Positions scale with
 * the control's Width and Height, so those must be set before PlaceStars. Each call adds stars
 * without removing earlier ones.
 */
namespace NarrowItDown.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Controls;
    using mivaVel.Controls;
    using mivaVel.Extensions;
    using mivaVel;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using Resources;

    /// <summary>
    /// Reward panel added at the end of the minigame.
    /// </summary>
    public class StarsReward : DraggableBorder {
        Canvas mCanvas;

        public StarsReward() {
            mCanvas = new Canvas();
            Content = mCanvas;

            IsRotateEnabled = false;
            IsScaleEnabled = false;
            IsRNTEnabled = false;
            IsRSTEnabled = false;
            IsTranslateEnabled = false;
            IsFlickEnabled = false;
            IsRadialOrientEnabled = false;
            IsStayInboundsEnabled = false;
            IsTouchBounceEnabled = false;
            IsPresentationScalingEnabled = false;
            IsMoveToTopOnTouchEnabled = false;
            IsSnapZoomBackEnabled = false;
        }

        public void PlaceStars(int numStars) {
            double angle = 0;
            // With four stars the step is π/2, giving angles 0, π/2, π and 3π/2; zero stars skips
            // the loop.
            double deltaAngle = 2 * Math.PI / numStars;
            BitmapImage bmp = new BitmapImage(ImageLibrary.Star.Lit);

            for (int iStar = 0; iStar < numStars; iStar++) {
                Image image = new Image();
                image.Source = bmp;
                mCanvas.Children.Add(image);
                // The sine drives left and the cosine drives top, so angle 0 puts a star's
                // top-left corner at bottom centre (W/2, H), π/2 at right middle (W, H/2), and π
                // at top centre (W/2, 0).
                Canvas.SetLeft(image, ((Math.Sin(angle)+1) * Width / 2));
                Canvas.SetTop(image, ((Math.Cos(angle)+1) * Height / 2));
                RotateTransform rotate = new RotateTransform();
                // Each star turns by minus its angle in degrees (0, -90, -180, -270 for four
                // stars), about its top-left corner.
                rotate.Angle = Extensions.Rad2Deg(-angle);
                image.RenderTransform = rotate;
                angle += deltaAngle;
            }
        }


    }
}
