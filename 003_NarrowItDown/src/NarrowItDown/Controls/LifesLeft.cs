/*
 * Shows remaining lives as a row of star images inside a rounded, coloured border. Reset builds
 * the row with every star lit, and LifeLost and LifeWon move the lit count down or up, playing one
 * shared scale-bounce storyboard on the affected star. A timer fires halfway through the bounce to
 * swap that star between the lit and dim pictures. Reset must run before either life call, since
 * the star images exist only after it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using static NarrowItDown.Resources.ImageLibrary;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows;
using mivaVel.Extensions;

namespace NarrowItDown.Controls
{
    /// <summary>
    /// Stars 0 to iStarsOn - 1 are lit and the rest are dim; star i sits at i * StarSize from the
    /// left.
    /// </summary>
    public class LifesLeft : UserControl
    {
        BitmapImage m_LifeOn;
        BitmapImage m_LifeOff;
        /// <summary>
        /// The picture and star index that the timer tick applies; LifeLost and LifeWon set them
        /// just before starting the timer.
        /// </summary>
        BitmapImage mNewFace;
        int faceChanged;
        Border m_border;
        Canvas m_panel;

        Brush mBorderBrush;


        int iTotalStars;
        int iStarsOn;

        Image[] mImages;

        DoubleAnimationUsingKeyFrames xScaleAnimation;
        DoubleAnimationUsingKeyFrames yScaleAnimation;

        Storyboard lifeAnimation;

        bool hasRan;

        System.Windows.Threading.DispatcherTimer replaceFaceTimer;

        public LifesLeft(int iNumOfTries) 
        {
            m_panel = new Canvas();
            // Width comes from the tries count; Reset later resizes it to its own count.
            m_panel.Width = iNumOfTries * Params.sParams.StarSize;
            m_panel.Height = Params.sParams.StarSize;

            mBorderBrush = new SolidColorBrush(Params.sParams.LifesLeftBackgroundColor);

            m_border = new Border();
            m_border.Background = mBorderBrush;
            m_border.BorderBrush = mBorderBrush;
            m_border.BorderThickness = new Thickness(2);
            m_border.CornerRadius = new CornerRadius(10);

            m_border.Child = m_panel;
            this.Content = m_border;

            m_LifeOn = new BitmapImage(Star.Lit);
            m_LifeOff = new BitmapImage(Star.Dim);

            iTotalStars = 0;
            iStarsOn = 0;

            Extensions.KeyFramePair[] pairs = new Extensions.KeyFramePair[Params.sParams.LifeStarBounceCount];
            // Frame i takes its scale from LifeStarSizeFrames[i] at a time of i *
            // LifeStarFrameLength, scaled by 1000 for KeyFramePair; LifeStarSizeFrames needs at
            // least LifeStarBounceCount entries.
            for (int i = 0; i < pairs.Length; i++) { pairs[i] = new Extensions.KeyFramePair(Params.sParams.LifeStarSizeFrames[i], i * Params.sParams.LifeStarFrameLength * 1000); }

            // Half the span from the first to the last key frame, in seconds: with 5 frames of
            // 0.1, the last frame is at 0.4 and the face swaps at 0.2.
            double iCenterDelay = (Params.sParams.LifeStarFrameLength * (pairs.Length - 1)) / 2.0;

            replaceFaceTimer = new System.Windows.Threading.DispatcherTimer();
            replaceFaceTimer.Interval = TimeSpan.FromSeconds(iCenterDelay);
            replaceFaceTimer.Tick += new EventHandler(replaceFaceTimer_Tick);

            xScaleAnimation = new DoubleAnimationUsingKeyFrames();
            yScaleAnimation = new DoubleAnimationUsingKeyFrames();

            // X and Y share the same frames, so the star scales evenly.
            Extensions.BuildFrames<SplineDoubleKeyFrame>(xScaleAnimation.KeyFrames, pairs);
            Extensions.BuildFrames<SplineDoubleKeyFrame>(yScaleAnimation.KeyFrames, pairs);
            

            lifeAnimation = new Storyboard();

            lifeAnimation.Children.Add(xScaleAnimation);
            lifeAnimation.Children.Add(yScaleAnimation);

            hasRan = false;
        }

        void replaceFaceTimer_Tick(object sender, EventArgs e)
        {
            // Swaps the picture mid-bounce, then stops, so the timer fires once per life change.
            mImages[faceChanged].Source = mNewFace as ImageSource;
            replaceFaceTimer.Stop();
        }

        public void LifeLost()
        {
            // Decrements first, so the star animated is the rightmost lit one: with 3 lit, index 2
            // dims and two stay lit.
            iStarsOn--;

            // One storyboard is reused for every star, so a running bounce is stopped before it is
            // retargeted.
            if (hasRan)
                lifeAnimation.Stop();

            Image lifeImage = mImages[iStarsOn];

            // Targets the star's own ScaleTransform, created in Reset.
            Storyboard.SetTarget(xScaleAnimation, lifeImage.RenderTransform);
            Storyboard.SetTarget(yScaleAnimation, lifeImage.RenderTransform);

            Storyboard.SetTargetProperty(xScaleAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
            Storyboard.SetTargetProperty(yScaleAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));

            faceChanged = iStarsOn;
            mNewFace = m_LifeOff;
            lifeAnimation.Begin();

            hasRan = true;
            replaceFaceTimer.Start();
        }

        public void LifeWon()
        {
            // At full lives nothing happens; otherwise the first dim star, at index iStarsOn, is
            // relit and the count then moves past it.
            if (iStarsOn < iTotalStars)
            {
                if (hasRan)
                    lifeAnimation.Stop();

                Image lifeImage = mImages[iStarsOn];

                Storyboard.SetTarget(xScaleAnimation, lifeImage.RenderTransform);
                Storyboard.SetTarget(yScaleAnimation, lifeImage.RenderTransform);

                Storyboard.SetTargetProperty(xScaleAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(yScaleAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));

                faceChanged = iStarsOn;
                mNewFace = m_LifeOn;

                lifeAnimation.Begin();

                hasRan = true;
                replaceFaceTimer.Start();

                iStarsOn++;
            }
        }

        public int Lifes { get { return iStarsOn; } }

        public void Reset(int iNumOfLifes)
        {
            m_panel.Children.Clear();
            // Rebuilds the images from scratch so a new count replaces the old row, with all stars
            // starting lit.
            mImages = new Image[iNumOfLifes];
            iTotalStars = iNumOfLifes;
            iStarsOn = iTotalStars;
            m_panel.Width = iNumOfLifes * Params.sParams.StarSize;
            for (int i = 0; i < iTotalStars; i++)
            {
                mImages[i] = new Image();
                mImages[i].Height = Params.sParams.StarSize;
               
                mImages[i].Source = m_LifeOn;

                ScaleTransform tform = new ScaleTransform();
                // Centring the scale on the star's middle makes the bounce grow and shrink in
                // place rather than from the top-left corner.
                tform.CenterX = Params.sParams.StarSize / 2.0;
                tform.CenterY = Params.sParams.StarSize / 2.0;
                tform.ScaleX = 1.0;
                tform.ScaleY = 1.0;

                mImages[i].RenderTransform = tform;

                m_panel.Children.Add(mImages[i]);
                Canvas.SetLeft(mImages[i], i * Params.sParams.StarSize);
                Canvas.SetTop(mImages[i], 0);
            }
        }

        public bool HasAllLifes() { return iStarsOn == iTotalStars; }


    }
}
