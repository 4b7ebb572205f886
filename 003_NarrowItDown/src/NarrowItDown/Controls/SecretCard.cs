/*
 * A square card that starts face-down, showing the card-back brush with its label or picture
 * collapsed, and turns face-up when its background becomes white and that content is shown. A Well
 * drives it by touch. StartRevealing records where a horizontal drag began and how wide the slide
 * is. Each Reveal(position) then maps the drag distance to a horizontal squash that looks like a
 * flip. TurnBack returns the card to face-down at full width. Place plays a separate entrance
 * animation on the vertical scale.
 */
namespace NarrowItDown.Controls {
    using Controls;
    using mivaVel.Controls;
    using mivaVel.Extensions;
    using mivaVel;
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Resources;

    public class SecretCard : DraggableBorder {
        /// <summary>
        /// Reveal and Hide compare Background to these two brushes by reference to tell which face
        /// is currently showing.
        /// </summary>
        private Brush mWhiteBrush;
        private Brush mCardBrush;

        public SecretCard(ImageSource bitmap, string label) {
            mWhiteBrush = new SolidColorBrush(Colors.White);
            // Every gesture flag inherited from DraggableBorder is switched off, so the card is
            // driven only through its public methods.
            base.IsRotateEnabled = false;
            base.IsScaleEnabled = false;
            base.IsRNTEnabled = false;
            base.IsTranslateEnabled = false;
            base.IsRSTEnabled = false;
            base.IsFlickEnabled = false;
            base.IsRadialOrientEnabled = false;
            base.IsStayInboundsEnabled = false;
            base.IsTouchBounceEnabled = false;
            base.IsPresentationScalingEnabled = false;
            base.IsMoveToTopOnTouchEnabled = false;
            base.IsSnapZoomBackEnabled = false;

            Width = Params.sParams.SecretCardSize;
            Height = Params.sParams.SecretCardSize;

            mCardBrush = ImageLibrary.CardBlackBlueSmall.BrushFromBitmap();
            Background = mCardBrush;

            BuildContent(bitmap, label);

            // Until StartRevealing is called, Reveal(position) ignores every move.
            bIsRevealing = false;
        }

        private void BuildContent(ImageSource bitmap, string label) {
            // A null bitmap selects a text label; any other image is shown letterboxed on white
            // through SquareImage.
            if (bitmap == null) {
                BuildLabelContent(label);
            } else {
                BuildImageContent(bitmap);
            }
            // The face content starts collapsed, so the card is face-down until Reveal makes it
            // visible.
            Child.Visibility = Visibility.Collapsed;
        }


        private void BuildLabelContent(string label) {
            TextBlock textBlock = new TextBlock();
            textBlock.Width = Params.sParams.SecretCardSize;
            textBlock.FontSize = Params.sParams.SecretCardFontSize;
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.TextAlignment = TextAlignment.Center;
            textBlock.Text = label;
            textBlock.TextWrapping = TextWrapping.Wrap;

            Child = textBlock;
            textBlock.Visibility = Visibility.Collapsed;
        }

        private void BuildImageContent(ImageSource bitmap) {
            SquareImage image = new SquareImage(Params.sParams.SecretCardSize);
            image.Background = new SolidColorBrush(Colors.White);
            image.SetImage(bitmap as BitmapSource);

            Child = image;
        }


        public void Place() {
            Storyboard sb = new Storyboard();
            InteractiveUIElement.ScaleTransform.ScaleX = Params.sParams.SinkShrinkTarget;
            // ScaleX starts at the full SinkShrinkTarget and ScaleY at 0, so the card begins
            // flattened before the storyboard from BuildScaleYAnimation runs over SinkFlipTime.
            InteractiveUIElement.ScaleTransform.ScaleY = 0f;

            BuildScaleYAnimation(sb, InteractiveUIElement.ScaleTransform.ScaleX, Params.sParams.SinkFlipTime, 0);
            sb.Begin();
        }

        public void Reveal() {
            // Comparing against the white brush makes repeated calls during a drag do nothing once
            // the face is up; Hide does the same with the card brush.
            if (Background != mWhiteBrush) {
                Background = mWhiteBrush;
                Child.Visibility = Visibility.Visible;
            }
        }

        public void Hide() {
            if (Background != mCardBrush) {
                Background = mCardBrush;
                Child.Visibility = Visibility.Collapsed;
            }
        }

        public void TurnBack() {
            // Restores full width, shows the back and ends the drag, so later moves are ignored
            // until StartRevealing is called again.
            InteractiveUIElement.ScaleTransform.ScaleX = Params.sParams.SinkShrinkTarget;
            Hide();
            bIsRevealing = false;
        }

        private bool bIsRevealing;
        private double mOriginalPosition;
        private double mSlideWidth;

        public void StartRevealing(double position, double slideWidth) {
            bIsRevealing = true;
            mOriginalPosition = position;
            mSlideWidth = slideWidth;
        }

        public void Reveal(double position) {
            if (bIsRevealing) {
                double dPosition = position - mOriginalPosition;
                // fScale is 1 at the start point, 0 at half the slide width and negative beyond
                // it. With mSlideWidth 200, a 50-unit drag gives 0.5 (still face-down) and a
                // 150-unit drag gives -0.5 (face-up); both are drawn at half width.
                double fScale = 1 - Math.Abs(2 * dPosition / mSlideWidth);
                if (fScale < 0) {
                    Reveal();
                } else {
                    Hide();
                }
                // Taking the absolute value widens the card again past the midpoint, and the cap
                // holds full width from a whole slide width on; a 300-unit drag gives -2, drawn at
                // 1.
                fScale = Math.Abs(fScale);
                if (fScale > 1) {
                    fScale = 1;
                }
                InteractiveUIElement.ScaleTransform.ScaleX = Math.Abs(fScale) * Params.sParams.SinkShrinkTarget;
            }
        }

    }
}
