/*
 * Wraps a bitmap in an Image inside a DraggableBorder and sizes the element so the image's longer
 * side matches the target size. The same touch behaviors as the base constructor are switched on,
 * presentation scaling is optional, and the starting scale is clamped into the MinScale to
 * MaxScale range. SetScaleTransformForPresentation is how a presentation layout applies a new
 * scale. It also passes that scale to both scaling behaviors.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using mivaVel.Behaviors;
using mivaVel.Input;

namespace mivaVel.Controls
{
    /// <summary>
    /// Defines a DraggableBorder that has an Image as its content.
    /// </summary>
    public class DraggableImage : DraggableBorder
    {
        public DraggableImage(Point position, Size targetSize, double angle, 
            BitmapImage bmpImg, bool presentation, double minScale, double maxScale) : base()
        {
            IsMoveToTopOnTouchEnabled = true;
            IsRNTEnabled = true;
            IsRSTEnabled = true;
            IsFlickEnabled = true;
            IsPresentationScalingEnabled = presentation;
            MaxScale = maxScale;
            MinScale = minScale;

            // When presentation scaling is on and the range has no width (for example 1.0 to 1.0),
            // MaxScale is raised to 1.2.
            if (MaxScale == MinScale && IsPresentationScalingEnabled)
            {
                MaxScale = MinScale + 0.2;
            }
            
            Image img = new Image() { Source = bmpImg };
            Content = img;

            // Sizing happens here and not through the scale transform, so the clamp below still
            // works on the transform's own values.
            Size size = GetImageScale(bmpImg.PixelWidth, bmpImg.PixelHeight, targetSize.Width, targetSize.Height);

            this.Width = size.Width;
            this.Height = size.Height;

            this.TranslateTransform.X = position.X ;
            this.TranslateTransform.Y = position.Y ;

            this.RotateTransform.Angle = angle;

            // Only one bound is applied, and both axes get the same value.
            if (ScaleTransform.ScaleX < MinScale || ScaleTransform.ScaleY < MinScale)
            {
                this.ScaleTransform.ScaleX = MinScale;
                this.ScaleTransform.ScaleY = MinScale;
            }
            else
                if (ScaleTransform.ScaleX > MaxScale || ScaleTransform.ScaleY > MaxScale)
                {
                    this.ScaleTransform.ScaleX = MaxScale;
                    this.ScaleTransform.ScaleY = MaxScale;
                }

        }

        /// <summary>
        /// Fits the longer side to its target. An 800x600 image with a 400 target width gives scale
        /// 0.5 and 400x300. A 600x800 image with a 300 target height gives 0.375 and 225x300.
        /// Square images use the width path.
        /// </summary>
        private Size GetImageScale(double srcWidth, double srcHeight, double targetWidth, double targetHeight)
        {
            double scale = 0;
            if (srcHeight > srcWidth)
            {
                scale = targetHeight / (srcHeight) ;
            }
            else
            {
                scale = targetWidth / (srcWidth) ;
            }

            return new Size(srcWidth * scale, srcHeight * scale);
        }

        public void SetScaleTransformForPresentation(double scaleX, double scaleY)
        {
            this.ScaleTransform.ScaleX = scaleX;
            this.ScaleTransform.ScaleY = scaleY;
            // Both behaviors are given the same values through SetOriginalScaleTransform.
            this.RSTBehavior.SetOriginalScaleTransform(scaleX, scaleY);
            this.M_PresentationBehavior.SetOriginalScaleTransform(scaleX, scaleY);
        }

    }
}
