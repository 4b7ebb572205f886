/*
 * Runs a single Canvas that is added to the given layout collection and holds the game's moving
 * pieces: a spinner, an activity chooser, image cards, floating bank words, and the end-of-game
 * image with an optional star reward. Cards come from SetCards. They are then tossed along a
 * phyllotactic spiral, shrunk, or sunk into a player panel's well, where a timer creates a secret
 * card once the sink animation has had time to finish. iCardCount is raised and lowered by the
 * class's own add and remove methods and is exposed as CardsLeft. The recovery factors from
 * SetRecovery are folded into the scale and centring of the spinner, chooser, cards, end-of-game
 * image and reward. SetActivityChooser must run before the canvas first changes size, and SetCards
 * before any card method that indexes mCards.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows;
using mivaVel.Controls;
using mivaVel.Table;
using System.Windows.Media;
using NarrowItDown.Controls;
using mivaVel.Extensions;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NarrowItDown.Resources;

namespace NarrowItDown.Controls
{
    public class MainBoard
    {
        #region Constants
        // constants dealing with main board arrangement
        const double kPhyllotacticAngle = 137.5 * Math.PI / 180; // phyllotactic angle = 360/(GR^2) degrees, where GR = (1+sqrt(5))/2, the golden ratio, in radians for Math.Sin/Cos
        /// <summary>
        /// The spiral's horizontal radius is this width / 2.1 less CardDropRadius (640 / 2.1 ≈
        /// 304.8 before the subtraction), and the vertical radius uses the height the same way, so
        /// the spread is elliptical.
        /// </summary>
        const double kTossAreaWidth = 640.0;
        const double kTossAreaHeight = 480.0;
        #endregion Constants

        #region Private Variables

        /// <summary>
        /// Both factors stay 1.0 (no extra scaling) until SetRecovery changes them; they multiply
        /// element scales and the widths used when centring.
        /// </summary>
        private double m_HorizontalRecovery = 1.0;
        private double m_VerticalRecovery = 1.0;

        Canvas mCanvas;
        /// <summary>
        /// Null until SetCards is called; AddItems, AnimateSecretImage and the indexed TossCard use
        /// it by position.
        /// </summary>
        ImageCard[] mCards;  /// we keep the cards in the array for touch calibration
        Spinner mSpinner;
        ActivityChooserBase m_activityChooser;
        StarsReward m_reward;
        BankWord[] m_BankWords;
        Storyboard mSinkStoryboard;
        DispatcherTimer mCreateSecretCardTimer;
        DispatcherTimer mEnableEOGtimer;
        EOG mEndOfGame;
        /// <summary>
        /// Reset to mCards.Length by ShuffleCards; RemoveCard decrements it only when the card was
        /// really on the canvas.
        /// </summary>
        int iCardCount;
        #endregion Private Variables

        #region Constructors
        /// <summary>
        /// The spinner is the first child of the canvas and starts collapsed; cards arrive later
        /// through SetCards.
        /// </summary>
        public MainBoard(UIElementCollection layout)
        {
            mCanvas = new Canvas();
            mCanvas.SizeChanged += new SizeChangedEventHandler(this.mCanvas_SizeChanged);
            layout.Add(mCanvas);
            mCards = null;
            mSpinner = new Spinner();
            mSpinner.SpinnerStopped += new Spinner.SpinnerStoppedHandler(mSpinner_SpinnerStopped);
            mSpinner.Visibility = Visibility.Collapsed;
            mCanvas.Children.Add(mSpinner);
            iCardCount = 0;
        }
        #endregion

        #region Events

        /// <summary>
        /// Any resize of the canvas re-centres the spinner and the activity chooser.
        /// </summary>
        private void mCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {          
            TransformCanvas(e.NewSize);
        }	

        /// <summary>
        /// The ScaleTransform has no centre, so it scales from the element's top-left corner; that
        /// is why the centring offsets use width times recovery. For example, a 1024x768 canvas
        /// with recovery 1 gives a 614.4 spinner at left 204.8 and top 76.8.
        /// </summary>
        public void TransformCanvas(Size newSize)
        {
            ScaleTransform s = new ScaleTransform();
            s.ScaleX = m_HorizontalRecovery;
            s.ScaleY = m_VerticalRecovery;
            double size = Math.Min(newSize.Width, newSize.Height) * 0.8;
            mSpinner.Width = size;
            mSpinner.Height = size;
            mSpinner.RenderTransform = s;
            Canvas.SetLeft(mSpinner, (newSize.Width - (mSpinner.Width * m_HorizontalRecovery)) / 2);
            Canvas.SetTop(mSpinner, (newSize.Height - (mSpinner.Height * m_VerticalRecovery)) / 2);

            // this awkward call is due to the fact that actal size info of m_activityChooser
            // doesn't become available until after it has become a child of the main board
            m_activityChooser.Control.RenderTransform = s;
            // Dereferences m_activityChooser, so SetActivityChooser must have run before the first
            // SizeChanged; the chooser shares the same transform instance as the spinner.
            Canvas.SetLeft(m_activityChooser.Control, (newSize.Width - (m_activityChooser.Width() * m_HorizontalRecovery)) / 2);
            Canvas.SetTop(m_activityChooser.Control, (newSize.Height - (m_activityChooser.Height() * m_VerticalRecovery)) / 2);
        }
        #endregion Events

        #region Properties
        public System.Windows.UIElement UIElement { get { return mCanvas; } }
        #endregion

        #region Event handlers
        /// <summary>
        /// Hides the spinner first and then forwards the stopped value; with no subscriber the
        /// value is simply dropped.
        /// </summary>
        private void mSpinner_SpinnerStopped(object sender, int iValue)
        {
            mSpinner.Hide();
            if (SpinnerStopped != null)
            {
                SpinnerStopped(this, iValue);
            }
        }
        #endregion EventHandlers

        #region Public Functions
        public bool Contains(ImageCard card)
        {
            return mCanvas.Children.Contains(card);
        }

        /// <summary>
        /// Maps sourcePoint from the source element's coordinate space into the canvas's space
        /// before placing the card.
        /// </summary>
        public void AddCardAt(ImageCard card, System.Windows.UIElement source, System.Windows.Point sourcePoint)
        {
            GeneralTransform gt = source.TransformToVisual(this.mCanvas);
            System.Windows.Point boardPoint = gt.Transform(sourcePoint);
            AddCardAt(card, boardPoint);
        }

        /// <summary>
        /// Subtracting half of DisplaySize centres a card of that size on the given point.
        /// </summary>
        private void AddCardAt(ImageCard card, System.Windows.Point boardPoint)
        {
            card.TranslateTransform.X = boardPoint.X - Params.sParams.DisplaySize / 2;
            card.TranslateTransform.Y = boardPoint.Y - Params.sParams.DisplaySize / 2;
            mCanvas.Children.Add(card);
            ++iCardCount;
        }

        public void AddCard(ImageCard card)
        {
            mCanvas.Children.Add(card);
            ++iCardCount;
        }

        /// <summary>
        /// The membership check keeps the count right, so removing the same card twice decrements
        /// only once.
        /// </summary>
        public void RemoveCard(ImageCard card)
        {
            if (mCanvas.Children.Contains(card))
            {
                mCanvas.Children.Remove(card);
                --iCardCount;
            }
        }

        /// <summary>
        /// Each entry is an index into mCards. Because imageradius equals DisplaySize, the two
        /// terms cancel, so X is just Next(xdimension). With DisplaySize 100, X falls in 0..823 and
        /// Y in 0..567, and the angle is a whole number of degrees from 0 to 359.
        /// </summary>
        public void AddItems(int[] discardedItems)
        {
            double screenWidth = 1024;
            double screenHeight = 768;
            double imageradius = Params.sParams.DisplaySize;
            int xdimension = (int)(screenWidth - (2 * imageradius));
            int ydimension = (int)(screenHeight - (2 * imageradius));
            foreach (int i in discardedItems)
            {
                mCards[i].TranslateTransform.X = TableManager.Random.Next(xdimension) + imageradius - Params.sParams.DisplaySize;
                mCards[i].TranslateTransform.Y = TableManager.Random.Next(ydimension) + imageradius - Params.sParams.DisplaySize;
                mCards[i].RotateTransform.Angle = TableManager.Random.Next(360);
                mCanvas.Children.Add(mCards[i]);
                ++iCardCount;
            }
        }

        public int CardsLeft { get { return iCardCount; } }

        /// <summary>
        /// Goes through RemoveCard so that cards already off the canvas leave the count alone.
        /// </summary>
        public void RemoveAllCards()
        {
            if (mCards == null) return; // this is the scenario when we're just using metaphone and game cards are only generated when needed..
            foreach (ImageCard card in mCards)
            {
                RemoveCard(card);
            }
        }

        /// <summary>
        /// Removes the card at iSelectedItem from the board through RemoveCard, which also adjusts
        /// the count.
        /// </summary>
        private void AnimateSecretImage(int iSelectedItem)
        {
            ImageCard card = mCards[iSelectedItem];
            RemoveCard(card);
        }

        public void ShowSpinner()
        {
            mSpinner.Show();
        }
        /// <summary>
        /// Collapses the spinner directly rather than calling its Hide, as the stopped handler
        /// does.
        /// </summary>
        public void HideSpinner()
        {
            mSpinner.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The label ignores touches and gets a random tilt. It drifts from Canvas.Left 0 to 1024
        /// while its top moves between two random heights over BankWordAnimationDuration, and it
        /// removes itself from the canvas when the storyboard completes.
        /// </summary>
        public void ShowBankWord(string bankWord)
        {
            TextBlock label = new TextBlock();
            label.IsHitTestVisible = false;
            label.Text = bankWord;
            label.Foreground = new SolidColorBrush(Colors.White);
            label.Opacity = Params.sParams.BankWordOpacity;
            label.FontSize = Params.sParams.BankWordSize;
            RotateTransform rt = new RotateTransform();
            rt.Angle = TableManager.Random.NextDouble() * 360;
            label.RenderTransform = rt;
            Storyboard moveOnScreenStoryboard = new Storyboard();
            DoubleAnimation horizAnimation = new DoubleAnimation();
            horizAnimation.From = 0.0;
            horizAnimation.To = 1024;
            horizAnimation.Duration = new Duration(TimeSpan.FromSeconds(Params.sParams.BankWordAnimationDuration));
            DoubleAnimation vertAnimation = new DoubleAnimation();
            vertAnimation.From = TableManager.Random.NextDouble() * 768;
            vertAnimation.To = TableManager.Random.NextDouble() * 768;
            vertAnimation.Duration = new Duration(TimeSpan.FromSeconds(Params.sParams.BankWordAnimationDuration));
            mCanvas.Children.Add(label);
            Storyboard.SetTarget(horizAnimation, label);
            // Canvas.Left and Canvas.Top are attached properties, so the animation only moves the
            // label because it was added to mCanvas above.
            Storyboard.SetTargetProperty(horizAnimation, new PropertyPath("(Canvas.Left)"));
            moveOnScreenStoryboard.Children.Add(horizAnimation);

            Storyboard.SetTarget(vertAnimation, label);
            Storyboard.SetTargetProperty(vertAnimation, new PropertyPath("(Canvas.Top)"));
            moveOnScreenStoryboard.Children.Add(vertAnimation);

            moveOnScreenStoryboard.Completed += new EventHandler(delegate(object sender, EventArgs e) {
                mCanvas.Children.Remove(label);
            });
            moveOnScreenStoryboard.Begin();
        }

        /// <summary>
        /// Every card is reset to an upright, centred start and then thrown to its spiral slot; the
        /// count becomes mCards.Length because each card is put on the canvas below if missing.
        /// </summary>
        public void ShuffleCards()
        {
            double delay = 0;
            iCardCount = mCards.Length;
            double index = 0;
            // num starts at 1, so the radius factor is sqrt(num/n). With 4 cards the factors are
            // 0.5, 0.707, 0.866 and 1.0, at angles 0, 2.4, 4.8 and 7.2 radians.
            double num = 1;
            double x = mCanvas.ActualWidth / 2;
            double y = mCanvas.ActualHeight / 2;
            foreach (ImageCard card in mCards)
            {
                card.IsRSTEnabled = false; // disctivate Silverlight controls
                card.ScaleTransform.ScaleX = m_HorizontalRecovery;
                card.ScaleTransform.ScaleY = m_VerticalRecovery;
                card.TranslateTransform.X = (Params.sParams.ScreenWidth - card.Width) / 2;
                card.TranslateTransform.Y = (Params.sParams.ScreenHeight - card.Height) / 2;
                card.RotateTransform.Angle = 0;
                if (!mCanvas.Children.Contains(card))
                {
                    mCanvas.Children.Add(card);
                    card.SetZIndex(card.NextZIndex);
                }
                // Now and then a card is lifted in z-order so the pile does not always stack in
                // array order.
                if (TableManager.Random.NextDouble() < Params.sParams.CardShuffleZReorderProbability)
                {
                    card.AssignNextZIndex();
                }
                System.Windows.Point destination = new System.Windows.Point();
                // Subtracting half the card size puts the card's centre, not its corner, on the
                // spiral point around the canvas centre.
                destination.X = Math.Sin(index) * Math.Sqrt(num / iCardCount) * (kTossAreaWidth / 2.1 - Params.sParams.CardDropRadius) + x - card.Width / 2;
                destination.Y = Math.Cos(index) * Math.Sqrt(num / iCardCount) * (kTossAreaHeight / 2.1 - Params.sParams.CardDropRadius) + y - card.Height / 2;
                index += kPhyllotacticAngle;
                num += 1;
                TossCard(delay, destination, card);
                // Each card leaves CardShuffleDelay seconds after the previous one.
                delay += Params.sParams.CardShuffleDelay;
                card.IsHitTestVisible = false;
                // When the last card is reached, delay already equals n times CardShuffleDelay.
                // The timer below therefore fires after the last toss (started at (n-1) times the
                // delay and lasting CardShuffleTime) has ended, and only then are the cards
                // touchable again.
                if (card == mCards.Last())
                {
                    // last card has just been tossed
                    DispatcherTimer shuffleTimer = new DispatcherTimer();
                    shuffleTimer.Interval = TimeSpan.FromSeconds(delay + Params.sParams.CardShuffleTime);
                    shuffleTimer.Tick += delegate(object s, EventArgs e)
                    {
                        var dt = s as DispatcherTimer;
                        // Stopping inside the tick makes the timer fire only once.
                        dt.Stop();
                        foreach (ImageCard c in mCards)
                        {
                            c.IsHitTestVisible = true;
                        }
                    };
                    shuffleTimer.Start();
                }
            }
        }

        private void TossCard(double delay, System.Windows.Point targetLocation, ImageCard card)
        {
            // Picks a final angle between -180 and 180 degrees; the card animates there over
            // CardShuffleTime, starting after the given delay.
            double targetRotation = TableManager.Random.NextDouble() * 360 - 180;
            card.AnimateRotateTranslate(targetRotation, targetLocation.X, targetLocation.Y, 0, 0, TimeSpan.FromSeconds(Params.sParams.CardShuffleTime), TimeSpan.FromSeconds(delay));
        }

        /// <summary>
        /// Every card other than chosenCard loses touch capture, shrinks to zero over
        /// CardShrinkTime and stops taking touches; HoldEnd keeps it at zero afterwards. Passing
        /// null, as RevealSecretCard does, shrinks them all.
        /// </summary>
        public void ShrinkRemainigCards(ImageCard chosenCard)
        {
            foreach (ImageCard card in mCards)
            {
                if (card != chosenCard)
                {
                    card.ReleaseTouchCapture();
                    Storyboard storyboard = new Storyboard();
                    storyboard.FillBehavior = FillBehavior.HoldEnd;
                    card.BuildScaleAnimation(storyboard, 0, Params.sParams.CardShrinkTime, 0);
                    card.IsHitTestVisible = false;
                    storyboard.Begin();
                }
            }
        }

        public void SinkCard(ImageCard card, PlayerPanel panel, double panelOrientation)
        {
            Well well = panel.Well;
            mSinkStoryboard = new Storyboard();
            // With FillBehavior.Stop the animated values fall back when the storyboard ends, so
            // the sunk card does not stay in its flipped state.
            mSinkStoryboard.FillBehavior = FillBehavior.Stop;
            card.NormalizeRotation();
            // Picks the shorter turn. For example, with the card at 10 degrees and the panel at
            // 270, the difference is 260, so the target becomes -90 and the card turns -100
            // degrees instead of +260.
            double rotationValue = panelOrientation - card.RotateTransform.Angle;
            if (rotationValue > 180)
            {
                panelOrientation -= 360;
            }
            else if (rotationValue < -180)
            {
                panelOrientation += 360;
            }
            card.BuildRotationAnimation(mSinkStoryboard, panelOrientation, Params.sParams.SinkRotationTime, 0);
            System.Windows.Point well_center_point = panel.WellCenter(mCanvas);
            well_center_point.X -= card.Width / 2;
            well_center_point.Y -= card.Height / 2;
            card.BuildTranslateAnimation(mSinkStoryboard, well_center_point, Params.sParams.SinkRotationTime, 0);
            bool is_vertical = false;
            // After that adjustment, an orientation within one degree of ±90 or ±270 counts as a
            // side panel.
            if (Math.Abs(Math.Abs(panelOrientation) - 90) < 1)
            {
                is_vertical = true;
            }
            else if (Math.Abs(Math.Abs(panelOrientation) - 270) < 1)
            {
                is_vertical = true;
            }
            // A side panel collapses ScaleX and any other collapses ScaleY, so the card appears to
            // flip edge-on toward the well; the flip starts once the rotation and shrink time has
            // passed.
            if (is_vertical)
            {
                card.BuildScaleXAnimation(mSinkStoryboard, 0, Params.sParams.SinkFlipTime, Params.sParams.SinkShrinkTime + Params.sParams.SinkRotationTime);
            }
            else
            {
                card.BuildScaleYAnimation(mSinkStoryboard, 0, Params.sParams.SinkFlipTime, Params.sParams.SinkShrinkTime + Params.sParams.SinkRotationTime);
            }
            card.IsHitTestVisible = false;
            mSinkStoryboard.Begin();
            // The delay equals the flip's start plus its duration, so the secret card appears as
            // the flip finishes.
            CreateSecretCard(card.Image, card.Label, well, Params.sParams.SinkFlipTime + Params.sParams.SinkShrinkTime + Params.sParams.SinkRotationTime);
        }

        /// <summary>
        /// The timer is kept in a field so that StopSinking can cancel a pending secret card; the
        /// closure carries the image, label and well until the tick.
        /// </summary>
        void CreateSecretCard(ImageSource bitmapImage, string label, Controls.Well well, double delay)
        {
            this.mCreateSecretCardTimer = new DispatcherTimer();
            this.mCreateSecretCardTimer.Interval = TimeSpan.FromSeconds(delay);
            this.mCreateSecretCardTimer.Tick += new EventHandler(
                delegate(object sender, EventArgs e)
                {
                    this.mCreateSecretCardTimer.Stop();
                    SecretCard card = new SecretCard(bitmapImage, label);
                    well.SetSecretCard(card);
                    card.Place();
                } );
            this.mCreateSecretCardTimer.Start();
        }

        /// <summary>
        /// Shrinks every card, opens the well, and builds the end-of-game piece from the image
        /// (drawn as a circle through the mask) or from the label when there is no image.
        /// </summary>
        public void RevealSecretCard(ImageSource bitmapImage, string label, PlayerPanel panel, double panelOrientation, int numStars)
        {
            ShrinkRemainigCards(null);
            panel.Well.Reveal();

            // create end of game image
            if (bitmapImage != null)
            {
                mEndOfGame = new EOG(string.Empty);
                mEndOfGame.Background = bitmapImage.BrushFromBitmap();
                mEndOfGame.OpacityMask  = ImageLibrary.CircleMask.BrushFromBitmap();
            }
            else
            {   // if there is no bitmap, put the actual label
                mEndOfGame = new EOG(label);
            }

            mEndOfGame.Width = Params.sParams.ImageCardSize;
            mEndOfGame.Height = Params.sParams.ImageCardSize;
            // Fits the image's aspect inside the square. For example, an 800x600 bitmap with
            // ImageCardSize 200 gives a size of 200x150.
            if (bitmapImage != null)
            {
                BitmapSource bmap = bitmapImage as BitmapSource;
                if (bmap.PixelWidth > bmap.PixelHeight)
                {
                    mEndOfGame.Height = mEndOfGame.Height * bmap.PixelHeight / bmap.PixelWidth;
                }
                else
                {
                    mEndOfGame.Width = mEndOfGame.Width * bmap.PixelWidth / bmap.PixelHeight;
                }
            }
            // The piece starts at the well, turned like the panel. It then glides to the canvas
            // centre over RevealSecretCardTime, scales up only after that, and spins 1800 degrees
            // (five turns) meanwhile.
            mEndOfGame.RotateTransform.Angle = panelOrientation;
            System.Windows.Point well_center_point = panel.WellCenter(mCanvas);
            mEndOfGame.TranslateTransform.X = well_center_point.X - mEndOfGame.Width / 2;
            mEndOfGame.TranslateTransform.Y = well_center_point.Y - mEndOfGame.Height / 2;
            mCanvas.Children.Add(mEndOfGame);
            Storyboard storyboard = new Storyboard();
            mEndOfGame.BuildTranslateAnimation(storyboard, new System.Windows.Point((mCanvas.ActualWidth - mEndOfGame.Width) / 2, (mCanvas.ActualHeight - mEndOfGame.Height) / 2), Params.sParams.RevealSecretCardTime, 0);
            mEndOfGame.BuildScaleXAnimation(storyboard, Params.sParams.RevealSecretCardScale*m_HorizontalRecovery, Params.sParams.RevealSecretCardScaleTime, Params.sParams.RevealSecretCardTime);
            mEndOfGame.BuildScaleYAnimation(storyboard, Params.sParams.RevealSecretCardScale*m_VerticalRecovery, Params.sParams.RevealSecretCardScaleTime, Params.sParams.RevealSecretCardTime);
            mEndOfGame.BuildRotationAnimation(storyboard, 1800, Params.sParams.RevealSecretCardRotationTime, 0);
            mEndOfGame.IsHitTestVisible = false; // until the animation finishes

            // Touch is turned back on after EOGTouchDelay, so an early tap cannot dismiss the
            // reveal.
            mEnableEOGtimer = new DispatcherTimer();
            mEnableEOGtimer.Interval = TimeSpan.FromSeconds(Params.sParams.EOGTouchDelay);
            mEnableEOGtimer.Tick += new EventHandler(delegate(object sender, EventArgs e)
            {
                mEndOfGame.IsHitTestVisible = true;
                mEnableEOGtimer.Stop();
            });
            mEnableEOGtimer.Start();

            mEndOfGame.TouchDownEOG += new EOG.TouchDownHandler(endOfGame_TouchDown);

            // The stars fade in from opacity 0 and counter-rotate by -1800 degrees in the same
            // storyboard, so they move in step with the image.
            if (numStars > 0)
            {
                m_reward = new StarsReward();
                m_reward.IsHitTestVisible = false; // stop it from receiving touches
                m_reward.Width = Params.sParams.ImageCardSize * Params.sParams.StarsScale;
                m_reward.Height = Params.sParams.ImageCardSize * Params.sParams.StarsScale;
                m_reward.TranslateTransform.X = (mCanvas.ActualWidth - m_reward.Width) / 2;
                m_reward.TranslateTransform.Y = (mCanvas.ActualHeight - m_reward.Height) / 2;
                m_reward.ScaleTransform.ScaleX = m_HorizontalRecovery;
                m_reward.ScaleTransform.ScaleY = m_VerticalRecovery;
                m_reward.PlaceStars(numStars);
                m_reward.Opacity = 0;
                mCanvas.Children.Add(m_reward);
                DoubleAnimation opacityAnimation = new DoubleAnimation();
                opacityAnimation.From = 0;
                opacityAnimation.To = 1;
                opacityAnimation.Duration = TimeSpan.FromSeconds(Params.sParams.RevealSecretCardScaleTime);
                Storyboard.SetTarget(opacityAnimation, m_reward);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));
                storyboard.Children.Add(opacityAnimation);
                m_reward.BuildRotationAnimation(storyboard, -1800, Params.sParams.RevealSecretCardRotationTime, 0);
            }
            storyboard.Begin();
        }

        /// <summary>
        /// Removes the touched end-of-game piece and any star reward, then raises EndOfGamePressed
        /// for subscribers.
        /// </summary>
        void endOfGame_TouchDown(object sender)
        {
            mCanvas.Children.Remove(sender as UIElement);
            if (m_reward != null)
            {
                mCanvas.Children.Remove(m_reward);
                m_reward = null;
            }
            if (this.EndOfGamePressed != null)
            {
                EndOfGamePressed(this);
            }
        }

        /// <summary>
        /// Converts the point from the parking control's coordinates to the canvas's; parking must
        /// be a UIElement for the cast to succeed.
        /// </summary>
        public void TossCard(System.Windows.Point cardPoint, CardParking parking, int index, double delay)
        {
            GeneralTransform gt = ((System.Windows.UIElement)parking).TransformToVisual(mCanvas);
            System.Windows.Point boardPoint = gt.Transform(cardPoint);
            TossCard(boardPoint, index, delay);
        }

        /// <summary>
        /// The card starts at boardPoint with recovery scaling and is added to the canvas, so it
        /// must not already be a child there.
        /// </summary>
        private void TossCard(System.Windows.Point boardPoint, int index, double delay)
        {
            double x = mCanvas.ActualWidth / 2;
            double y = mCanvas.ActualHeight / 2;
            ImageCard card = mCards[index];
            card.TranslateTransform.X = boardPoint.X;
            card.TranslateTransform.Y = boardPoint.Y;
            card.ScaleTransform.ScaleX = m_HorizontalRecovery;
            card.ScaleTransform.ScaleY = m_VerticalRecovery;
            mCanvas.Children.Add(card);
            ++iCardCount;
            System.Windows.Point destination = new System.Windows.Point();
            // Unlike ShuffleCards, the radius factor is sqrt(index/n), so index 0 lands exactly on
            // the centre. With 4 cards, index 2 goes to angle 4.8 radians at factor 0.707.
            destination.X = Math.Sin(kPhyllotacticAngle * index) * Math.Sqrt(index / (double)mCards.Length) * (kTossAreaWidth / 2.1 - Params.sParams.CardDropRadius) + x - card.Width / 2;
            destination.Y = Math.Cos(kPhyllotacticAngle * index) * Math.Sqrt(index / (double)mCards.Length) * (kTossAreaHeight / 2.1 - Params.sParams.CardDropRadius) + y - card.Height / 2;
            TossCard(delay, destination, card);
        }

        /// <summary>
        /// Stores the array reference as given; the count is not changed until cards are added.
        /// </summary>
        public void SetCards(ImageCard[] cards)
        {
            mCards = cards;
        }

        /// <summary>
        /// Adds the chooser's control to the canvas; TransformCanvas, IsChoosingActivity and the
        /// show/hide methods all depend on this having run.
        /// </summary>
        public void SetActivityChooser(ActivityChooserBase activityChooser)
        {
            m_activityChooser = activityChooser;
            mCanvas.Children.Add(m_activityChooser.Control);
        }

        public void ShowActivityChooser()
        {
            m_activityChooser.Show();
        }

        public void HideActivityChooser()
        {
            m_activityChooser.Hide();
        }
        #endregion

        public bool IsChoosingActivity
        {
            get
            {
                return m_activityChooser.IsVisible;
            }
        }

        /// <summary>
        /// Each word gets a random spot within its margin plus range and a random angle, and starts
        /// at scale 0. The words sit at z-order 100, 101 and so on, and zoom to full size together
        /// in one shared storyboard.
        /// </summary>
        public void CreateBankWords(string[] bankWords)
        {
            m_BankWords = new BankWord[bankWords.Length];
            Storyboard storyboard = new Storyboard();
            for (int i = 0; i < bankWords.Length; i++)
            {
                BankWord bw = new BankWord();
                bw.Text = bankWords[i];
                bw.TranslateTransform.X = Params.sParams.BankWordTossHMargin + TableManager.Random.NextDouble() * Params.sParams.BankWordTossHRange;
                bw.TranslateTransform.Y = Params.sParams.BankWordTossVMargin + TableManager.Random.NextDouble() * Params.sParams.BankWordTossVRange;
                bw.RotateTransform.Angle = TableManager.Random.NextDouble() * 360;
                bw.ScaleTransform.ScaleX = 0.0;
                bw.ScaleTransform.ScaleY = 0.0;
                mCanvas.Children.Add(bw);
                bw.SetZIndex(100 + i);
                bw.BuildScaleAnimation(storyboard, 1.0, Params.sParams.BankWordZoomInTime, 0);
                m_BankWords[i] = bw;
            }
            storyboard.Begin();
        }

        /// <summary>
        /// All stored words zoom out together and leave the canvas only when that storyboard
        /// completes; with no words ever created it does nothing.
        /// </summary>
        public void RemoveBankWords()
        {
            if (m_BankWords != null)
            {
                Storyboard storyboard = new Storyboard();
                foreach (BankWord bw in m_BankWords)
                {
                    bw.BuildScaleAnimation(storyboard, 0.0, Params.sParams.BankWordZoomOutTime, 0);
                }
                storyboard.Completed += new EventHandler(
                    delegate(object sender, EventArgs e)
                    {
                        foreach (BankWord bw in m_BankWords)
                        {
                            mCanvas.Children.Remove(bw);
                        }
                        storyboard = null;
                    }
                );
                storyboard.Begin();
            }
        }

        public void StopSpinner()
        {
            mSpinner.Stop();
        }

        /// <summary>
        /// Halts a sink in progress and cancels the pending secret-card creation; either may be
        /// null if no sink has happened yet.
        /// </summary>
        public void StopSinking()
        {
            if (mSinkStoryboard != null)
            {
                mSinkStoryboard.Stop();
            }
            if (mCreateSecretCardTimer != null)
            {
                mCreateSecretCardTimer.Stop();
            }
        }

        /// <summary>
        /// Stopping the enabling timer matters because its tick uses mEndOfGame, which is null
        /// after this.
        /// </summary>
        public void HideEOG()
        {
            if (mEndOfGame != null)
            {
                mCanvas.Children.Remove(mEndOfGame);
                mEndOfGame = null;
            }
            if (m_reward != null)
            {
                mCanvas.Children.Remove(m_reward);
                m_reward = null;
            }
            if (mEnableEOGtimer != null)
            {
                mEnableEOGtimer.Stop();
            }
        }

        /// <summary>
        /// The canvas scales about the point GameEngine.WIDTH / 2, GameEngine.HEIGHT / 2, with
        /// independent horizontal and vertical factors.
        /// </summary>
        public void SetScaleTransform(double scalex, double scaley)
        {
            double scale = Math.Min(scalex, scaley);
            ScaleTransform transform = new ScaleTransform();
            transform.CenterX = GameEngine.WIDTH / 2;
            transform.CenterY = GameEngine.HEIGHT / 2;
            transform.ScaleX = scalex;
            transform.ScaleY = scaley;
            mCanvas.RenderTransform = transform;
        }

        /// <summary>
        /// Only later layout and animation calls read these values; elements already placed keep
        /// their current scale.
        /// </summary>
        public void SetRecovery(double horiRecov, double vertRecov)
        {
            m_HorizontalRecovery = horiRecov;
            m_VerticalRecovery = vertRecov;
        }

        /// <summary>
        /// Raised from the spinner-stopped handler with the value the spinner reported.
        /// </summary>
        public event Spinner.SpinnerStoppedHandler SpinnerStopped;
        /// <summary>
        /// Raised after the end-of-game piece is touched and removed.
        /// </summary>
        public event EndOfGameHandler EndOfGamePressed;
        public delegate void EndOfGameHandler(object sender);
    }
}
