/*
 * Builds and drives one player's WPF panel: a root vertical stack holding a spacer canvas above a
 * bordered player area, which stacks a horizontal chooser row (well and lives counter), a
 * close-your-eyes image, a garbage can and a card parking strip. SetState switches which of these
 * parts are visible and which brushes they use for each game phase. Card parking events update the
 * garbage can state and the spacer width, and removed images are re-raised with their release
 * point mapped into PlayersArea coordinates. Hit tests such as InParking and IsAtWell take points
 * in PlayersArea coordinates. The static brushes are created by the first constructor call and
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using mivaVel.Extensions;
using NarrowItDown.Controls;
using NarrowItDown.Resources;
using JalriLia;

namespace NarrowItDown
{
    public class PlayerPanel
    {
        /// <summary>
        /// Root element exposed as PlayersArea; its children are the spacer first and the border
        /// second, so the spacer pushes the bordered area down.
        /// </summary>
        StackPanel mMainPanel;
        /// <summary>
        /// Starts at width 0 and is only ever animated through mSpacerResize, which ResizeSpacer
        /// starts only when HasSpacer is true.
        /// </summary>
        Canvas mSpacer;
        Border mBorder;
        StackPanel mPlayerArea;
        StackPanel mChooserPanel;
        /// <summary>
        /// Its Element sits first in the chooser row; HideSelection and PickItem cast that Element
        /// to Border to recolour it.
        /// </summary>
        Well mLocker;
        Image mCloseYourEyes;
        GarbageCan mGarbageCan;
        CardParking mCardParking;
        LifesLeft mLifesLeft;

        /// <summary>
        /// Fade storyboards use FillBehavior.Stop, so their completed handlers must write the final
        /// opacity as a local value.
        /// </summary>
        Storyboard m_fadeIn;
        Storyboard m_fadeOut;
        /// <summary>
        /// Animates mSpacer.Width; To and BeginTime are rewritten on each ResizeSpacer call.
        /// </summary>
        Storyboard mSpacerResize;
        DoubleAnimation mSpacerAnimation;

        /// <summary>
        /// Phases handled by SetState; GameOver has no branch there, so passing it only turns hit
        /// testing back on and leaves the layout as it was.
        /// </summary>
        public enum DisplayState
        {
            Spinning,
            CloseYourEyes,
            PickItem,
            AskQuestion,
            Guesser,
            HideSelection,
            ChooseActivity,
            GameOver,
        }

        public event CardParking.ImageRemovedHandler ImageRemoved;

        /// <summary>
        /// Static and built lazily by the first constructor, so every panel shares these instances
        /// and reads Params only at that first construction.
        /// </summary>
        static SolidColorBrush mPulsingBorderBrush;
        static Brush mGuesserBorderBrush;
        static Brush mGuesserFillBrush;
        /// <summary>
        /// Built once in BuildAnimations and pulses from AskerBorderColor1 to AskerBorderColor2 and
        /// back, forever.
        /// </summary>
        static ColorAnimation mAskerBorderAnimation;
        static Brush mTransparentBrush;
        /// <summary>
        /// Only the two spacer width types enable it; for the other types UpdateSpacer and
        /// SweepCards never resize, so the spacer keeps width 0.
        /// </summary>
        bool HasSpacer {  get { return mWidthType == WidthType.MediumWithSpacer || mWidthType == WidthType.NarrowWithSpacer;} }

        public event ToggleButtonPressed CheckPressed;

        public delegate void ToggleButtonPressed(object sender);

        /// <summary>
        /// Reads the remaining count straight from the lives control.
        /// </summary>
        public int LifesLeft { get { return mLifesLeft.Lifes; } }

        /// <summary>
        /// Takes the well's centre in its own element's coordinates and maps it into the coordinate
        /// space of the given element, so both must share a visual tree.
        /// </summary>
        public Point WellCenter(UIElement element)
        {
            Point inElement = mLocker.GetCenter();

            GeneralTransform lockerToScreen = mLocker.Element.TransformToVisual(element);
            Point inPanel = lockerToScreen.Transform(inElement);

            return inPanel;
        }

        public Well Well { get { return mLocker; } }

        /// <summary>
        /// Picks the carousel width in the constructor; the WithSpacer variants also turn on the
        /// animated spacer through HasSpacer.
        /// </summary>
        public enum WidthType
        {
            Full,
            Medium,
            MediumWithSpacer,
            Narrow,
            NarrowWithSpacer
        }
        WidthType mWidthType;

        /// <summary>
        /// The order of the Children.Add calls below fixes the layout: chooser row, then
        /// close-your-eyes image, then garbage can, then card parking, stacked top to bottom inside
        /// the border.
        /// </summary>
        public PlayerPanel(WidthType widthType, int iID)
        {
            mWidthType = widthType;

            if (mPulsingBorderBrush == null)
            {
                mPulsingBorderBrush = new SolidColorBrush(Params.sParams.AskerBorderColor1);
            }
            if (mGuesserBorderBrush == null)
            {
                mGuesserBorderBrush = Extensions.BuildGradientBrush(Params.sParams.GuesserBorderColor1, Params.sParams.GuesserBorderColor2, 90);
            }
            if (mGuesserFillBrush == null)
            {
                mGuesserFillBrush = Extensions.BuildGradientBrush(Params.sParams.GuesserFillColor1, Params.sParams.GuesserFillColor2, 90);
            }
            if (mTransparentBrush == null)
            {
                // Fully transparent colour, used in HideSelection so the well's border keeps its
                // space but shows nothing.
                mTransparentBrush = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            }

            //--------------------------------------

            mMainPanel = new StackPanel();
            mMainPanel.Orientation = Orientation.Vertical;

            mSpacer = new Canvas();
            // Starts collapsed to nothing; the first UpdateSpacer call from SetState animates it
            // to its target width.
            mSpacer.Width = 0;
            mMainPanel.Children.Add(mSpacer);

            mBorder = new Border();
            mBorder.BorderThickness = new Thickness(Params.sParams.PlayerAreaBorderThickness);
            // The corner radius reuses the border thickness value, so both change together.
            mBorder.CornerRadius = new CornerRadius(Params.sParams.PlayerAreaBorderThickness);

            mPlayerArea = new StackPanel();
            mPlayerArea.Orientation = Orientation.Vertical;

            mPlayerArea.Visibility = Visibility.Visible;

            mBorder.Child = mPlayerArea;
            mMainPanel.Children.Add(mBorder);

            //--------------------------------------


            double carouselWidth = 0;
            // Medium and MediumWithSpacer share CarouselMediumWidth, and the narrow pair shares
            // CarouselNarrowWidth; the value is passed to the close-your-eyes image and the card
            // parking as their width.
            switch (widthType)
            {
                case WidthType.Full:
                    carouselWidth = Params.sParams.CarouselFullWidth;
                    break;
                case WidthType.Medium:
                case WidthType.MediumWithSpacer:
                    carouselWidth = Params.sParams.CarouselMediumWidth;
                    break;
                case WidthType.Narrow:
                case WidthType.NarrowWithSpacer:
                    carouselWidth = Params.sParams.CarouselNarrowWidth;
                    break;
            }
            //--------------------------------------

            mChooserPanel = new StackPanel();
            mChooserPanel.Orientation = Orientation.Horizontal;
            mPlayerArea.Children.Add(mChooserPanel);

            mLocker = new Well();

            // The well is square, with side WellHeight plus border thickness plus locker margin;
            // for example, 100 + 4 + 6 gives 110 for both width and height.
            mLocker.Element.Width = Params.sParams.WellHeight + Params.sParams.PlayerAreaBorderThickness + Params.sParams.LockerMarginSize;
            mLocker.Element.Height = Params.sParams.WellHeight + Params.sParams.PlayerAreaBorderThickness + Params.sParams.LockerMarginSize;

            mChooserPanel.Children.Add(mLocker.Element);

            //--------------------------------------

            BuildCloseYourEyes(carouselWidth);

            //--------------------------------------

            BuildGarbageCan();

            //--------------------------------------

            BuildCardParking(carouselWidth);

            //--------------------------------------

            mLifesLeft = new LifesLeft(0);

            // Added after the well, so it sits to the well's right in the horizontal chooser row.
            mChooserPanel.Children.Add(mLifesLeft);

            //--------------------------------------

            BuildAnimations();
        }

        /// <summary>
        /// Chooses the picture from Params.sParams.CloseYourEyesImage. Value 4 gets a fixed 80 by
        /// 80 size, while 1, 2, 3 and any other value use the carousel width and DisplaySize
        /// height; unknown values fall back to the same image as 1.
        /// </summary>
        private void BuildCloseYourEyes(double fWidth)
        {
            mCloseYourEyes = new Image();

            BitmapImage choice = null;
            switch (Params.sParams.CloseYourEyesImage)
            {
                case 1:
                    choice = new BitmapImage(ImageLibrary.CardParking.EyesClosed);
                    mCloseYourEyes.Width = fWidth;
                    mCloseYourEyes.Height = Params.sParams.DisplaySize;
                    break;
                case 2:
                    choice = new BitmapImage(ImageLibrary.CardParking.TurnAroundRounded);
                    mCloseYourEyes.Width = fWidth;
                    mCloseYourEyes.Height = Params.sParams.DisplaySize;
                    break;
                case 3:
                    choice = new BitmapImage(ImageLibrary.CardParking.TurnAroundSquare);
                    mCloseYourEyes.Width = fWidth;
                    mCloseYourEyes.Height = Params.sParams.DisplaySize;
                    break;
                case 4:
                    choice = new BitmapImage(ImageLibrary.CardParking.Eyes_Closed);
                    mCloseYourEyes.Width = 80;
                    mCloseYourEyes.Height = 80;
                    break;
                default:
                    choice = new BitmapImage(ImageLibrary.CardParking.EyesClosed);
                    mCloseYourEyes.Width = fWidth;
                    mCloseYourEyes.Height = Params.sParams.DisplaySize;
                    break;

            }

            mCloseYourEyes.Source = choice;
            mPlayerArea.Children.Add(mCloseYourEyes);
        }

        /// <summary>
        /// Parking starts at width 0 with a cap of the carousel width; its removed and confirmed
        /// events are routed back into this panel.
        /// </summary>
        private void BuildCardParking(double fWidth)
        {
            mCardParking = new CardParking();

            mCardParking.SetMaximumWidth(fWidth);

            mCardParking.Width = 0;
            mCardParking.Height = Params.sParams.DisplaySize;

            mCardParking.ImageRemoved += mCardParking_ImageRemoved;
            mCardParking.ImageConfirmed += mCardParking_ImageConfirmed;
            mPlayerArea.Children.Add(mCardParking);
        }

        /// <summary>
        /// The can is DisplaySize wide, and its height adds the parking margin on both sides; for
        /// example, 80 + 2 × 5 gives 90.
        /// </summary>
        private void BuildGarbageCan()
        {
            mGarbageCan = new GarbageCan();
            mGarbageCan.Width = Params.sParams.DisplaySize;
            mGarbageCan.Height = Params.sParams.DisplaySize + Params.sParams.CardParkingMarginSize * 2;
            mPlayerArea.Children.Add(mGarbageCan);

            mGarbageCan.CanClosed += new GarbageCan.CanClosedHandler(mGarbageCan_CanClosed);
        }

        /// <summary>
        /// Confirming an image can move the can from OpenDisabled to OpenEnabled through
        /// UpdateGarbageState.
        /// </summary>
        void mCardParking_ImageConfirmed(object sender)
        {
            UpdateGarbageState();
        }

        /// <summary>
        /// Re-raises the can's close as CheckPressed, passing the can as sender; nothing happens
        /// when no handler is attached.
        /// </summary>
        void mGarbageCan_CanClosed(object sender)
        {
            if (CheckPressed != null)
            {
                CheckPressed(sender);
            }
        }

        private void BuildAnimations()
        {
            // With FillBehavior.Stop the animated opacity is dropped when the storyboard ends. The
            // completed handlers therefore write the final opacity, and for fade-out the Collapsed
            // state, as local values.
            m_fadeIn = Extensions.BuildFadeInStoryboard(Params.sParams.PlayerAreaFadeInTime, mPlayerArea, m_fadeIn_Completed);
            m_fadeIn.FillBehavior = FillBehavior.Stop;

            m_fadeOut = Extensions.BuildFadeOutStoryboard(Params.sParams.PlayerAreaFadeOutTime, mPlayerArea, m_fadeOut_Completed);
            m_fadeOut.FillBehavior = FillBehavior.Stop;

            // From is never set, so each run starts from the spacer's current, possibly still
            // animating, width.
            mSpacerResize = new Storyboard();
            mSpacerAnimation = new DoubleAnimation();
            mSpacerAnimation.Duration = TimeSpan.FromSeconds(Params.sParams.CardParkingResizeTime);

            mSpacerResize.Children.Add(mSpacerAnimation);


            Storyboard.SetTarget(mSpacerAnimation, mSpacer);
            Storyboard.SetTargetProperty(mSpacerAnimation, new PropertyPath(Canvas.WidthProperty));

            // Shared static animation, so only the first panel builds it.
            if (mAskerBorderAnimation == null)
            {
                mAskerBorderAnimation = new ColorAnimation();
                mAskerBorderAnimation.From = Params.sParams.AskerBorderColor1;
                mAskerBorderAnimation.To = Params.sParams.AskerBorderColor2;
                mAskerBorderAnimation.Duration = TimeSpan.FromSeconds(Params.sParams.AskerBorderPulseTime);
                mAskerBorderAnimation.AutoReverse = true;
                mAskerBorderAnimation.RepeatBehavior = RepeatBehavior.Forever;
            }

        }

        void m_fadeOut_Completed(object sender, EventArgs e)
        {
            mPlayerArea.Opacity = 0;
            mPlayerArea.Visibility = Visibility.Collapsed;
        }

        void m_fadeIn_Completed(object sender, EventArgs e)
        {
            mPlayerArea.Opacity = 1;
        }

        /// <summary>
        /// Garbage state and spacer are updated first. The release point is then mapped from the
        /// sender's coordinates into PlayersArea coordinates before re-raising, which requires
        /// sender to be a UIElement in the same visual tree.
        /// </summary>
        private void mCardParking_ImageRemoved(object sender, CardParking.ImageRemovedArgs args)
        {
            UpdateGarbageState();
            UpdateSpacer();

            if (ImageRemoved != null)
            {
                GeneralTransform transform = ((UIElement)sender).TransformToVisual(PlayersArea);
                CardParking.ImageRemovedArgs playerAreaArgs = new CardParking.ImageRemovedArgs(args.ID, transform.Transform(args.ReleasePoint));

                ImageRemoved(this, playerAreaArgs);
            }
        }

        /// <summary>
        /// The order of checks matters. An empty parking closes the can (ClosedEnabled); any
        /// unconfirmed card opens it disabled; otherwise it opens enabled.
        /// </summary>
        private void UpdateGarbageState()
        {
            if (Parking.IsEmpty)
            {
                GarbageReset(GarbageCan.State.ClosedEnabled);
                return;
            }

            if (Parking.ContainsUnconfirmed)
            {
                GarbageReset(GarbageCan.State.OpenDisabled);
                return;
            }

            GarbageReset(GarbageCan.State.OpenEnabled);
        }

        /// <summary>
        /// Root element the host places on screen; InParking, IsAtWell and ImageRemoved all use its
        /// coordinate space.
        /// </summary>
        public UIElement PlayersArea { get { return mMainPanel; } }

        /// <summary>
        /// Each call re-enables hit testing, undoing Disable, then sets every part's visibility and
        /// brushes for the phase. Spinning, CloseYourEyes, HideSelection, PickItem and
        /// ChooseActivity clear the parking; AskQuestion and Guesser keep the cards. Every handled
        /// branch ends with UpdateSpacer so the spacer matches the parking's column count.
        /// </summary>
        public void SetState(DisplayState state)
        {
            mMainPanel.IsHitTestVisible = true;

            switch (state)
            {
                case DisplayState.Spinning:
                    mChooserPanel.Visibility = Visibility.Visible;
                    mLocker.Element.Visibility = Visibility.Visible;
                    mGarbageCan.Visibility = Visibility.Collapsed;
                    mGarbageCan.state = GarbageCan.State.ClosedEnabled;
                    mCloseYourEyes.Visibility = Visibility.Collapsed;
                    mCardParking.Visibility = Visibility.Collapsed;
                    mCardParking.Clear();
                    mLifesLeft.Visibility = Visibility.Collapsed;
                    mGarbageCan.Effect = null;
                    mBorder.Visibility = Visibility.Visible;
                    mBorder.BorderBrush = null;
                    mPlayerArea.Background = null;

                    UpdateSpacer();
                    
                    break;
                case DisplayState.AskQuestion:
                    mChooserPanel.Visibility = Visibility.Collapsed;
                    mLocker.Element.Visibility = Visibility.Collapsed;
                    mGarbageCan.Visibility = Visibility.Visible;
                    mGarbageCan.state = GarbageCan.State.ClosedEnabled;
                    mCloseYourEyes.Visibility = Visibility.Collapsed;
                    mCardParking.Visibility = Visibility.Visible;
                    mLifesLeft.Visibility = Visibility.Collapsed;
                    mBorder.Visibility = Visibility.Visible;
                    // The asker gets the shared pulsing brush as border, while the guesser branch
                    // uses the gradient border; both use the guesser fill.
                    mBorder.BorderBrush = mPulsingBorderBrush;
                    mPlayerArea.Background = mGuesserFillBrush;

                    UpdateSpacer();
                    
                    break;
                
                case DisplayState.CloseYourEyes:
                    mChooserPanel.Visibility = Visibility.Collapsed;
                    mLocker.Element.Visibility = Visibility.Collapsed;
                    mCloseYourEyes.Visibility = Visibility.Visible;
                    mGarbageCan.Visibility = Visibility.Collapsed;
                    mGarbageCan.state = GarbageCan.State.ClosedEnabled;
                    mCardParking.Visibility = Visibility.Collapsed;
                    mCardParking.Clear();
                    mLifesLeft.Visibility = Visibility.Collapsed;
                    mGarbageCan.Effect = null;
                    mBorder.Visibility = Visibility.Visible;
                    mBorder.BorderBrush = null;
                    mPlayerArea.Background = null;

                    UpdateSpacer();
                    break;
                
                case DisplayState.Guesser:
                    mChooserPanel.Visibility = Visibility.Collapsed;
                    mLocker.Element.Visibility = Visibility.Collapsed;
                    mGarbageCan.Visibility = Visibility.Visible;
                    mGarbageCan.state = GarbageCan.State.ClosedEnabled;
                    mCloseYourEyes.Visibility = Visibility.Collapsed;
                    mCardParking.Visibility = Visibility.Visible;
                    mLifesLeft.Visibility = Visibility.Collapsed;
                    mGarbageCan.Effect = null;
                    mBorder.Visibility = Visibility.Visible;
                    mBorder.BorderBrush = mGuesserBorderBrush;
                    mPlayerArea.Background = mGuesserFillBrush;

                    UpdateSpacer();

                    break;
                
                case DisplayState.HideSelection:
                    mChooserPanel.Visibility = Visibility.Visible;
                    // Throws InvalidCastException if the well's Element is not a Border.
                    var border = (Border)mLocker.Element;
                    border.BorderBrush = mTransparentBrush;
                    mLocker.Element.Visibility = Visibility.Visible;
                    mCloseYourEyes.Visibility = Visibility.Collapsed;
                    mGarbageCan.Visibility = Visibility.Collapsed;
                    mGarbageCan.state = GarbageCan.State.ClosedEnabled;
                    mCardParking.Visibility = Visibility.Collapsed;
                    mCardParking.Clear();
                    mLifesLeft.Visibility = Visibility.Visible;
                    mGarbageCan.Effect = null;
                    mBorder.Visibility = Visibility.Visible;
                    mBorder.BorderBrush = null;
                    mPlayerArea.Background = null;

                    UpdateSpacer();
                    
                    break;
                
                case DisplayState.PickItem:
                    mChooserPanel.Visibility = Visibility.Visible;
                    // Sets the drop-zone background before showing the well so the player sees
                    // where to drop the item.
                    OpenWell();
                    mLocker.Element.Visibility = Visibility.Visible;
                    mCloseYourEyes.Visibility = Visibility.Collapsed;
                    mGarbageCan.Visibility = Visibility.Collapsed;
                    mGarbageCan.state = GarbageCan.State.ClosedEnabled;
                    mCardParking.Visibility = Visibility.Collapsed;
                    mCardParking.Clear();
                    mLifesLeft.Visibility = Visibility.Visible;
                    mGarbageCan.Effect = null;
                    mBorder.Visibility = Visibility.Visible;
                    mBorder.BorderBrush = null;
                    border = (Border)mLocker.Element;
                    border.BorderBrush = mPulsingBorderBrush;
                    mPlayerArea.Background = null;

                    UpdateSpacer();
                    
                    break;
                case DisplayState.ChooseActivity:
                    mChooserPanel.Visibility = Visibility.Collapsed;
                    mLocker.Element.Visibility = Visibility.Collapsed;
                    mGarbageCan.Visibility = Visibility.Collapsed;
                    mGarbageCan.state = GarbageCan.State.ClosedEnabled;
                    mCloseYourEyes.Visibility = Visibility.Collapsed;
                    mCardParking.Visibility = Visibility.Collapsed;
                    mCardParking.Clear();
                    mLifesLeft.Visibility = Visibility.Collapsed;
                    mGarbageCan.Effect = null;
                    // Collapsing the border hides the whole player area, leaving only the spacer
                    // inside the root stack.
                    mBorder.Visibility = Visibility.Collapsed;
                    mBorder.BorderBrush = null;
                    mPlayerArea.Background = null;

                    UpdateSpacer();

                    break;
            }
        }

        public CardParking Parking { get { return mCardParking; } }

        /// <summary>
        /// Returns false whenever the can is hidden, which among SetState's phases leaves only
        /// AskQuestion and Guesser able to return true. The point is first tested against the can's
        /// rectangle, then against the parking's rectangle, each in the target's own coordinates
        /// and widened by radius through the Contains overload.
        /// </summary>
        public bool InParking(Point panelPoint, double radius)
        {
            if (mGarbageCan.Visibility != Visibility.Visible)
                return false;

            GeneralTransform trans = this.PlayersArea.TransformToVisual(mGarbageCan);
            Point pt = trans.Transform(panelPoint);

            var can = new Rect(new Point(0, 0), new Point(mGarbageCan.Width, mGarbageCan.Height));
            
            if (can.Contains(pt, radius))
            {
                return true;
            }
            else
            {
                trans = this.PlayersArea.TransformToVisual(mCardParking);
                Point pt2 = trans.Transform(panelPoint);
                // The rectangle uses the Width property, which starts at 0 in BuildCardParking.
                var card = new Rect(new Point(0, 0), new Point(mCardParking.Width, mCardParking.Height));
                if (card.Contains(pt2, radius))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Writes the state directly, with no check of the parking contents.
        /// </summary>
        public void GarbageReset(GarbageCan.State state)
        {
            mGarbageCan.state = state;
        }

        /// <summary>
        /// True only when the can's state is ClosedConfirmed.
        /// </summary>
        public bool GarbageIsConfirmed { get { return (mGarbageCan.state == GarbageCan.State.ClosedConfirmed); } }

        /// <summary>
        /// The spacer is updated before the garbage state, mirroring the order in
        /// mCardParking_ImageRemoved, though here no ImageRemoved event is raised.
        /// </summary>
        public void RemoveImage(int iID)
        {
            mCardParking.RemoveImage(iID);
            UpdateSpacer();

            UpdateGarbageState();
        }

        /// <summary>
        /// True when the parking holds a card with this id.
        /// </summary>
        public bool DiscardedItem(int iSelectedItem)
        {
            return mCardParking.ContainsCard(iSelectedItem);
        }

        public List<int> GetDiscarded()
        {
            return mCardParking.GetDiscardedIds();
        }


        public void ClearParking()
        {
            mCardParking.Clear();
        }

        /// <summary>
        /// Fade-out only; mPlayerArea is collapsed by m_fadeOut_Completed when the storyboard ends.
        /// </summary>
        public void Hide()
        {
            m_fadeOut.Begin();
        }

        /// <summary>
        /// The local opacity of 0 and Visible are set right after Begin. The animation overrides
        /// the local 0 while it runs, and m_fadeIn_Completed then writes 1.
        /// </summary>
        public void Show()
        {
            m_fadeIn.Begin();
            mPlayerArea.Opacity = 0;
            mPlayerArea.Visibility = Visibility.Visible;
        }

        public void SetNumOfTries(int NumOfTries)
        {
            // Resets the lives control to the given count, replacing the 0 it was built with.
            mLifesLeft.Reset(NumOfTries);
        }

        public void LifeLost()
        {
            mLifesLeft.LifeLost();
        }
        public void LifeBack()
        {
            mLifesLeft.LifeWon();
        }

        /// <summary>
        /// After the sweep the spacer grows back to full PanelSpacerSize, with its start delayed by
        /// CardSweepTime seconds.
        /// </summary>
        public void SweepCards()
        {
            mCardParking.SweepCards();

            if (HasSpacer)
            {
                ResizeSpacer(Params.sParams.PanelSpacerSize, Params.sParams.CardSweepTime);
            }
        }

        /// <summary>
        /// Manual bounds test on the well's element, widened by radius on all sides; for example,
        /// with width 110 and radius 10, X from -10 to 120 passes. Unlike InParking it does not
        /// check visibility.
        /// </summary>
        public bool IsAtWell(Point panelPoint, double radius)
        {
            GeneralTransform toLocker = PlayersArea.TransformToVisual(mLocker.Element);
            Point inLocker = toLocker.Transform(panelPoint);

            if (inLocker.X < -radius)
                return false;
            if (inLocker.Y < -radius)
                return false;
            if (inLocker.X > mLocker.Element.Width + radius)
                return false;
            if (inLocker.Y > mLocker.Element.Height + radius)
                return false;
             
            return true;
        }

        public void OpenWell()
        {
            // Shows the drop-zone bitmap as the well's background; PickItem calls this on entry.
            mLocker.SetBackground(Extensions.BrushFromBitmap(Well.DropZoneResource));
        }

        public void AddOthersCard(ImageCard card)
        {
            Parking.AddOthersCard(card);
            UpdateSpacer();

            // When confirmation is required, another player's card keeps the can open but disabled
            // until UpdateGarbageState sees no unconfirmed cards.
            if (Params.sParams.RequireImageConfirm)
            {
                mGarbageCan.state = GarbageCan.State.OpenDisabled;
            }
        }

        public void AddOwnCard(ImageCard card)
        {
            Parking.AddOwnCard(card);
            UpdateSpacer();

            // An own card opens the can but does not override an OpenDisabled state left by a
            // pending confirmation.
            if (mGarbageCan.state != GarbageCan.State.OpenDisabled)
            {
                mGarbageCan.state = GarbageCan.State.OpenEnabled;
            }
        }

        /// <summary>
        /// The spacer shrinks as parking columns grow: 0 columns gives PanelSpacerSize, 1 gives
        /// half of it, and 2 or more give MinimumSpacerSize. For example, with PanelSpacerSize 120,
        /// one column gives 60. All use zero delay.
        /// </summary>
        public void UpdateSpacer()
        {
            if (HasSpacer)
            {
                switch (mCardParking.ColumnsCount)
                {
                    case 0:
                        ResizeSpacer(Params.sParams.PanelSpacerSize, 0);
                        break;
                    case 1:
                        ResizeSpacer(Params.sParams.PanelSpacerSize / 2, 0);
                        break;
                    default:
                        ResizeSpacer(Params.sParams.MinimumSpacerSize, 0);
                        break;
                }
            }
        }

        void ResizeSpacer(double newWidth, double delay)
        { 
            // Differences of 1 unit or less are ignored, so repeated calls with the same target do
            // not restart the storyboard.
            if(Math.Abs(mSpacer.Width-newWidth) > 1)
            {
                mSpacerAnimation.BeginTime = TimeSpan.FromSeconds(delay); // allows cards to sweep away before changing size of card parking area
                mSpacerAnimation.To = newWidth;
                mSpacerResize.Begin();
            }
        }

        public void Disable()
        {
            // Lasts only until the next SetState call, which turns hit testing back on.
            mMainPanel.IsHitTestVisible = false;
        }

        public bool HasAllLifes()
        {
            // Delegates the check to the lives control.
            return mLifesLeft.HasAllLifes();
        }
    }
}
