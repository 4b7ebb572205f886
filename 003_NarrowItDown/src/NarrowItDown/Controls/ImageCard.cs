/*
 * Builds a touch card for the table from a picture, a label or both: a stack of black shadow
 * rectangles sized from Params.sParams.ShadowRects, then a white face, then either the picture
 * with its label or two copies of the text, one turned 180 degrees so it reads from the other end.
 * TouchDown and TouchUp widen and restore the shadow and mark a let-go. The rest-position handler
 * turns that mark into a single OnDropped call. GlowTarget recolours the shadow layers to show the
 * card is a drop target, and the static counter behind NextZIndex is shared by every card.
 */
using System;
using mivaVel.Controls;
using JalriLia;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Shapes;
using mivaVel.Input;
using mivaVel.Extensions;

namespace NarrowItDown.Controls
{
    /// <summary>
    /// Draggable card showing a picture, a label or both, with a stack of shadow rectangles behind
    /// a white face; it glows as a drop target and raises OnDropped once a finger has let it go
    /// and it comes to rest.
    /// </summary>
    public class ImageCard : mivaVel.Controls.DraggableBorder
    {
        /// <summary>
        /// Backing flag read by both touch handlers; the constructor sets it to true, so shadows
        /// expand unless a caller turns it off afterwards.
        /// </summary>
        bool m_bIsShadowExpandOnTouchEnabled = false;
        public bool IsShadowExpandOnTouchEnabled
        {
            get { return m_bIsShadowExpandOnTouchEnabled; }
            set { m_bIsShadowExpandOnTouchEnabled = value; }
        }
        /// <summary>
        /// First value handed out by NextZIndex.
        /// </summary>
        private const int kStartImageCardZOrder = 1000;
        private int mID;

        private ImageSource m_Bmp;
        private string m_LabelText;
        private Rectangle[] m_shadow;
        // Set when a finger lets the card go; a card coming to rest from a toss is no drop.
        private bool m_bLetGo;

        public int ID { get { return mID; } }

        public string Label { get { return m_LabelText; } }
        public bool IsImageOnly { get { return string.IsNullOrEmpty(Label); } }
        public ImageSource Image { get { return m_Bmp; } }


        /// <summary>
        /// Returns the value and then increments a static counter, so each call across all cards
        /// gets a value one higher: the first call gives 1000, the next 1001.
        /// </summary>
        public int NextZIndex { get { return mZOrderIndex++; } }

        private static int mZOrderIndex = kStartImageCardZOrder;

        private static Brush mBlackBrush = new SolidColorBrush(Colors.Black);
        private static Brush mWhiteBrush = new SolidColorBrush(Colors.White);
 
        /// <summary>
        /// Created by the first card constructed, from TargetBrushColor at that moment, and then
        /// shared by all cards.
        /// </summary>
        private static Brush mGlowBrush = null;

        private Brush mFillBrush;

        public ImageCard(ImageSource bitmap, string labelText,
            int iID, double fX, double fY, double fAngle)
        {
            if (mGlowBrush == null)
            {
                mGlowBrush = new SolidColorBrush(Params.sParams.TargetBrushColor);
            }

            mID = iID;

            m_LabelText = labelText;
            m_Bmp = bitmap;

            Grid grid = new Grid();
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            grid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            // One rectangle per shadow layer; ShadowRects must hold at least
            // ImageCardShadowGradient entries, since this loop and both touch handlers index it up
            // to that count.
            m_shadow = new Rectangle[Params.sParams.ImageCardShadowGradient];

            for (int i = 0; i < Params.sParams.ImageCardShadowGradient; i++)
            {
                Params.ShadowRect shadow = Params.sParams.ShadowRects[i];

                m_shadow[i] = new Rectangle();
                m_shadow[i].Margin = new Thickness(shadow.Thickness);
                m_shadow[i].Fill = mBlackBrush;
                m_shadow[i].Opacity = shadow.Opacity;
                m_shadow[i].RadiusX = shadow.Radius;
                m_shadow[i].RadiusY = shadow.Radius;

                m_shadow[i].HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                m_shadow[i].VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                // Layers are added in order, so later ones draw over earlier ones, and the white
                // face added after them sits on top.
                grid.Children.Add(m_shadow[i]);
            }

            // With the inner indicator, the last shadow layer becomes an opaque white band, which
            // GlowTarget later recolours on its own; otherwise every layer stays black and all of
            // them change on glow.
            if (Params.sParams.UseInnerDropIndicator)
            {
                mFillBrush = mWhiteBrush;
                m_shadow[Params.sParams.ImageCardShadowGradient - 1].Fill = mFillBrush;
                m_shadow[Params.sParams.ImageCardShadowGradient - 1].Opacity = 1;
            }
            else
            {
                mFillBrush = mBlackBrush;
            }

            Rectangle whiteRect = new Rectangle();
            whiteRect.Margin = new Thickness(Params.sParams.ImageCardBackgroundMargin);
            whiteRect.RadiusX = Params.sParams.ImageCardBackgroundMarginRadius;
            whiteRect.RadiusY = Params.sParams.ImageCardBackgroundMarginRadius;
            whiteRect.Fill = mWhiteBrush;
            whiteRect.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            whiteRect.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            grid.Children.Add(whiteRect);

            // A null picture gives a text-only card; any other picture takes the image path, with
            // the label shown only if it is non-empty.
            if (m_Bmp == null)
            {
                BuildTextCard(grid, labelText);
            }
            else
            {
                BuildImageCard(grid, bitmap, labelText);
            }

            Child = grid;

            TranslateTransform.X = fX;
            TranslateTransform.Y = fY;
            RotateTransform.Angle = fAngle;

            // Width is the picture size plus a margin on each side, so size 200 with margin 10
            // gives 220. Only a card with both a picture and a label gets the taller
            // ImageCardHeight; image-only and text-only cards are square.
            this.Width = Params.sParams.ImageCardSize + 2 * Params.sParams.ImageCardHMargin;
            if (bitmap != null && !IsImageOnly)
            {
                this.Height = Params.sParams.ImageCardHeight;
            }
            else
            {
                this.Height = this.Width;
            }

            MinScale = Params.sParams.MinCardSize;
            MaxScale = Params.sParams.MaxCardSize;

            IsMoveToTopOnTouchEnabled = true;
            IsTouchBounceEnabled = true;
            IsRadialOrientEnabled = false;

            IsFlickEnabled = true;
            IsRSTEnabled = true;

            IsSnapZoomBackEnabled = true;

            IsShadowExpandOnTouchEnabled = true;
            // These handlers only change shadow geometry and the let-go flag; the drop itself is
            // decided later, when the base control reports that the card has come to rest.
            this.TouchDown += new TouchContactEventHandler(ImageCard_TouchDown);
            this.TouchUp += new TouchContactEventHandler(ImageCard_TouchUp);

            RestPositionReached += new EventHandler(ImageCard_RestPositionReached);

            // Starts un-glowing to match the brushes just assigned, so a first GlowTarget(false)
            // returns at once.
            mbGlowing = false;
        }

        /// <summary>
        /// Centres the picture and scales it uniformly; the pixel-size check reads the source as a
        /// BitmapSource.
        /// </summary>
        private void BuildImageCard(Grid grid, ImageSource bitmap, string labelText)
        {
            m_Bmp = bitmap;

            TableImage image = new TableImage();
            image.Source = m_Bmp;

            image.Margin = new Thickness(Params.sParams.ImageCardImageMargin);
            image.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            image.Stretch = Stretch.Uniform;


            BitmapSource bitMapSrc = bitmap as BitmapSource;
            // A portrait picture gets its height pinned to ImageCardSize; a landscape or square
            // one is sized by Uniform stretch within its margin.
            if (bitMapSrc.PixelHeight > bitMapSrc.PixelWidth)
            {
                image.Height = Params.sParams.ImageCardSize;
            }
           
            grid.Children.Add(image);

            if (!string.IsNullOrEmpty(m_LabelText) )
            {
                TextBlock label = new TextBlock();
                label.Text = m_LabelText;

                label.FontSize = Params.sParams.LabelFontSize;
                label.TextAlignment = TextAlignment.Center;

                label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                label.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                // Only this top copy is hooked to label_SizeChanged, so it is drawn upside down
                // while the bottom copy stays upright, making the label readable from either end
                // of the card.
                label.SizeChanged += new SizeChangedEventHandler(label_SizeChanged);

                grid.Children.Add(label);
#region shadow text
                // Despite the region name, this second TextBlock is an ordinary upright copy of
                // the label, pinned to the bottom edge.
                TextBlock shadow = new TextBlock();
                shadow.Text = m_LabelText;

                shadow.FontSize = Params.sParams.LabelFontSize;
                shadow.TextAlignment = TextAlignment.Center;

                shadow.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                shadow.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                grid.Children.Add(shadow);
#endregion
            }
        }

        private void BuildTextCard(Grid grid, string labelText)
        {
            m_Bmp = null;

            // Stacks two copies of the text vertically, above and below a blank spacer.
            StackPanel panel = new StackPanel();
            panel.Orientation = System.Windows.Controls.Orientation.Vertical;

            //Horizontal alignment of text in the *picture* is not an issue here
            //since turning the card over guarantees that
            //the text is rotated AND the spacing is in the correct place

            double textHeight = Params.sParams.ImageCardSize * (1 - Params.sParams.TextOnlyCardSpacerSize) / 2;

            TextBlock label = new TextBlock();
            label.Text = m_LabelText;
            label.FontSize = Params.sParams.TextCardFontSize;
            label.TextWrapping = TextWrapping.Wrap;
            label.FontWeight = Params.sParams.TextCardFontWeight;
            label.TextAlignment = TextAlignment.Center;
            label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // Each text block gets half of what the spacer leaves. With ImageCardSize 200 and
            // TextOnlyCardSpacerSize 0.2, textHeight is 200 * 0.8 / 2 = 80 and the spacer is 40,
            // so 80 + 40 + 80 fills the 200.
            label.Height = textHeight;

            // Only the upper copy turns 180 degrees; label2 below it stays upright.
            label.SizeChanged += new SizeChangedEventHandler(label_SizeChanged);

            panel.Children.Add(label);

            Canvas spacer = new Canvas();
            spacer.Height = Params.sParams.ImageCardSize * Params.sParams.TextOnlyCardSpacerSize;
            panel.Children.Add(spacer);

            TextBlock label2 = new TextBlock();
            label2.Text = m_LabelText;
            label2.FontSize = Params.sParams.TextCardFontSize;
            label2.TextWrapping = TextWrapping.Wrap;
            label2.FontWeight = Params.sParams.TextCardFontWeight;
            label2.TextAlignment = TextAlignment.Center;
            label2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            label2.Height = textHeight;
            panel.Children.Add(label2);

            grid.Children.Add(panel);
        }

        void ImageCard_TouchDown(object sender, TouchContactEventArgs e)
        {
            // Scales each layer's margin and corner radius by ShadowRectExpand from the base
            // values in ShadowRects rather than from the current ones, so repeated touches do not
            // compound.
            if (IsShadowExpandOnTouchEnabled)
            {
                for (int i = 0; i < Params.sParams.ImageCardShadowGradient; i++)
                {
                    Params.ShadowRect shadow = Params.sParams.ShadowRects[i];

                    m_shadow[i].Margin = new Thickness(shadow.Thickness * Params.sParams.ShadowRectExpand);
                    m_shadow[i].RadiusX = shadow.Radius * Params.sParams.ShadowRectExpand;
                    m_shadow[i].RadiusY = shadow.Radius * Params.sParams.ShadowRectExpand;
                }
            }
        }

        void ImageCard_TouchUp(object sender, TouchContactEventArgs e)
        {
            // Set even when shadow expansion is off, because drop detection depends on it.
            m_bLetGo = true;
            if (IsShadowExpandOnTouchEnabled)
            {
                for (int i = 0; i < Params.sParams.ImageCardShadowGradient; i++)
                {
                    Params.ShadowRect shadow = Params.sParams.ShadowRects[i];

                    // Restores the same base values the constructor used.
                    m_shadow[i].Margin = new Thickness(shadow.Thickness);
                    m_shadow[i].RadiusX = shadow.Radius;
                    m_shadow[i].RadiusY = shadow.Radius;
                }
            }
        }

        void label_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TextBlock label = sender as TextBlock;

            // Rebuilt on every size change so the 180-degree turn stays centred on the current
            // ActualWidth and ActualHeight; turning about the top-left corner would move the text
            // out of place.
            RotateTransform rotT = new RotateTransform();
            rotT.Angle = 180;
            rotT.CenterX = label.ActualWidth / 2;
            rotT.CenterY = label.ActualHeight / 2;
            label.RenderTransform = rotT;
        }

        /// <summary>
        /// This delegate is invoked on a card when it is dropped and has reached it's rest position
        /// </summary>
        /// <param name="sender">The card</param>
        /// <param name="pt">The CENTER of the card</param>
        public delegate void CardDropped(object sender, Point pt);


        public event CardDropped OnDropped;
        void ImageCard_RestPositionReached(object sender, EventArgs e)
        {
            // Reading and clearing the flag means one let-go produces at most one OnDropped, and a
            // later rest reached without a new TouchUp raises nothing.
            bool bLetGo = m_bLetGo;
            m_bLetGo = false;
            // Nothing is raised without a subscriber or once the card has no parent.
            if (bLetGo && OnDropped != null && this.Parent != null)
            {
                OnDropped(this, Center);
            }
        }

        /// <summary>
        /// Computed from Width and Height only, so this is the centre in the card's own coordinates
        /// and ignores TranslateTransform and RotateTransform; a 220 by 220 card gives (110, 110).
        /// </summary>
        public Point Center { get { return new System.Windows.Point(Width / 2, Height / 2); } }

        private bool mbGlowing;

        public void GlowTarget(bool bGlow)
        {
            // Does nothing if the card is already in the requested state. Switching on uses the
            // shared glow brush; switching off restores white or black, the same fill the
            // constructor chose.
            if (mbGlowing == bGlow) { return; } //already in desired state

            Brush newBrush = null;
            if (bGlow)
            {
                newBrush = mGlowBrush;
            }
            else
            {
                if (Params.sParams.UseInnerDropIndicator)
                {
                    newBrush = mWhiteBrush;
                }
                else
                {
                    newBrush = mBlackBrush;
                }
            }
            // In inner mode only the last, white layer changes; otherwise every shadow layer takes
            // the brush and keeps its own opacity, so the glow stays partly see-through.
            if (Params.sParams.UseInnerDropIndicator)
            {
                m_shadow[Params.sParams.ImageCardShadowGradient - 1].Fill = newBrush;
            }
            else
            {
                foreach (Rectangle shadow in m_shadow)
                {
                    shadow.Fill = newBrush;
                }
            }

            mbGlowing = bGlow;

        }

    }
}
