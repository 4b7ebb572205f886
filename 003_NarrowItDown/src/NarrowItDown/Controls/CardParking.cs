/*
 * Keeps a strip of image cards on a clipped canvas, lays them out in one or two overlapping rows,
 * and handles touch input to confirm them or drag them out. Each add or remove re-runs
 * AdjustLayout, which gets a card size and spacing from CalculateImageSpacing, places each card
 * and its mark with PlaceCardAndMark, and animates the control's width to fit. A touch down
 * captures the contact and confirms the card under it; a move either detaches an owned card
 * dragged far enough upward, raising ImageRemoved, or carries confirmation across other cards; a
 * touch up releases the contact. The card list, the canvas children and the mark array (looked up
 * by card Index) are shared state that must stay in step. SetMaximumWidth should be called before
 * cards are added, because layout scales against that width.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using mivaVel.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace NarrowItDown.Controls
{
    public class CardParking : UserControl
    {
        /// <summary>
        /// Sets the size of the mark array; only cards whose Index is below this value ever get a
        /// mark.
        /// </summary>
        const int kMaxCardsInParking = 100;

        Canvas mCanvas;

        /// <summary>
        /// Backing flag for the clip; the canvas SizeChanged handler reads it to decide whether to
        /// rebuild the clip rectangle for the new size.
        /// </summary>
        bool mbCanvasClipping;
        /// <summary>
        /// When on, cards are clipped to the canvas bounds; SweepCards turns it off so cards stay
        /// visible while they slide past the left edge.
        /// </summary>
        bool CanvasClipping
        {
            set
            {
                mbCanvasClipping = value;
                if (mbCanvasClipping)
                {
                    RectangleGeometry clipRect = new RectangleGeometry();
                    clipRect.Rect = new Rect( 0, 0, mCanvas.Width, mCanvas.Height );
                    mCanvas.Clip = clipRect;
                }
                else
                {
                    mCanvas.Clip = null;
                }
            }
        }



        /// <summary>
        /// Card under the active touch contact, or null when the contact is over empty space or has
        /// ended.
        /// </summary>
        IndexedImage mDragged;

        /// <summary>
        /// Widest the card row may grow; layout shrinks cards and spacing to stay within it. It
        /// starts at zero.
        /// </summary>
        Double mMaximumWidth;

        /// <summary>
        /// Marks sit above cards in z-order, so a mark stays visible over an overlapping neighbour
        /// card.
        /// </summary>
        int mMarkZOrder = 100;
        int mCardZOrder = -100;

        Double fTop;                        // vertical margin of the top row, within the parking area

        /// <summary>
        /// Pre-built mark images, indexed by card Index rather than by position in mCards.
        /// </summary>
        Image[] mMarks;

        List<IndexedImage> mCards;

        /// <summary>
        /// Shared by all instances and loaded once, by the first constructor that finds them null.
        /// </summary>
        static BitmapImage mCheckmark;
        static BitmapImage mQuestionMark;

        /// <summary>
        /// Number of columns in the current layout, reset to zero whenever the parking is emptied.
        /// </summary>
        int mColumnsCount;

        public event ImageRemovedHandler ImageRemoved;

        public event ImageConfirmedHandler ImageConfirmed;

        /// <summary>
        /// The canvas must exist before CanvasClipping is set, because the setter reads and writes
        /// mCanvas.
        /// </summary>
        public CardParking()
        {
            mCanvas = new Canvas();

            CanvasClipping = true;
            mCanvas.SizeChanged += mCanvas_SizeChanged;
            Content = mCanvas;
            
            mDragged = null;

            fTop = 0;

            mColumnsCount = 0;

            // All marks are added to the canvas up front and collapsed; layout only toggles their
            // visibility and position.
            mMarks = new Image[kMaxCardsInParking];
            for( int i = 0; i < kMaxCardsInParking; ++i )
            {
                mMarks[i] = new Image();
                mMarks[i].Width = Params.sParams.ConfirmMarkSize;
                mMarks[i].Height = Params.sParams.ConfirmMarkSize;
                mCanvas.Children.Add(mMarks[i]);
                Canvas.SetZIndex(mMarks[i], mMarkZOrder);
                mMarks[i].Visibility = Visibility.Collapsed;
            }

            mCards = new List<IndexedImage>();

            if (mCheckmark == null)
                mCheckmark = new BitmapImage(NarrowItDown.Resources.ImageLibrary.CardParking.CheckMark);
            if (mQuestionMark == null)
                mQuestionMark = new BitmapImage(NarrowItDown.Resources.ImageLibrary.CardParking.QuestionMark);

            // Touch handlers drive confirming and dragging; see the contact down, move and up
            // handlers below.
            TouchInputManager.AddTouchContactDownHandler(this, CardParking_ContactDown);
            TouchInputManager.AddTouchContactMoveHandler(this, CardParking_ContactMove);
            TouchInputManager.AddTouchContactUpHandler(this, CardParking_ContactUp);
        }

        void mCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (mbCanvasClipping)
            {
                RectangleGeometry clipRect = new RectangleGeometry();
                clipRect.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
                mCanvas.Clip = clipRect;
            }
        }

        /// <summary>
        /// A card that shows its bitmap inside a black border, or its text label when there is no
        /// bitmap. Owned and IsConfirmed decide how the parking treats touches on it.
        /// </summary>
        public class IndexedImage : UserControl
        {
            const double kDefaultSize = 1.0;


            int iIndex;
            bool bOwned;
            bool bConfirmed;

            static Brush borderBrush;
            Border border;

            SquareImage squareImage;

            TextBox mBlock;

            public int Index
            {
                get { return iIndex; }
                set { iIndex = value; }
            }

            public bool Owned
            {
                get { return bOwned; }
                set { bOwned = value; }
            }

            public bool IsConfirmed
            {
                get { return bConfirmed; }
                set { bConfirmed = value; }
            }


            /// <summary>
            /// The label gets styling only when it is non-empty; with a null bitmap the text box
            /// becomes the content either way.
            /// </summary>
            public IndexedImage(ImageSource bitmap, string label)
            {
                mBlock = new TextBox();
                
                if( !String.IsNullOrEmpty(label) )
                {
                    mBlock.Text = label;
                    mBlock.FontWeight = FontWeights.Bold;
                    mBlock.FontSize = Params.sParams.ParkingLabelSize;
                    mBlock.TextAlignment = TextAlignment.Left;
                    mBlock.TextWrapping = TextWrapping.Wrap;
                    mBlock.Width = Params.sParams.DisplaySize;
                    mBlock.Background = new SolidColorBrush( Colors.White );
                }


                if (borderBrush == null)
                    borderBrush = new SolidColorBrush(Colors.Black);

                border = new Border();
                border.BorderBrush = borderBrush;
                border.BorderThickness = new Thickness(2);


                squareImage = new SquareImage(kDefaultSize);
                squareImage.Background = new SolidColorBrush(Colors.White);

                border.Child = squareImage;
                
                SetSource(bitmap);
            }

            /// <summary>
            /// Scales the label font by the same ratio as the card. For example, a size of half
            /// DisplaySize gives half of ParkingLabelSize.
            /// </summary>
            public void SetSize(double size)
            {
                double fRatio = size / Params.sParams.DisplaySize;
                double fFontSize = fRatio * Params.sParams.ParkingLabelSize;
                mBlock.FontSize = fFontSize;
                mBlock.Width = size;
                
                Width = size;
                Height = size;

                if (squareImage.HasImage)
                    squareImage.SetSize(size);
            }

            public void ToggleIsConfirmed()
            {
                IsConfirmed = !IsConfirmed;
            }

            private void SetSource(ImageSource bitmapImage)
            {
                if (bitmapImage != null)
                {
                    squareImage.SetImage(bitmapImage as BitmapSource);
                    Content = border;
                }
                else
                    Content = mBlock;
            }
            
            /// <summary>
            /// The point must already be in this card's own coordinates; the edges count as inside.
            /// </summary>
            public bool Contains(Point pt)
            {
                if (pt.X < 0) return false;
                if (pt.Y < 0) return false;
                if (pt.X > ActualWidth) return false;
                if (pt.Y > ActualHeight) return false;

                return true;
            }

        }

        /// <summary>
        /// Carries the removed card's ID and the point where the drag left the parking, in this
        /// control's coordinates.
        /// </summary>
        public class ImageRemovedArgs : EventArgs
        {
            int mID;
            Point mPoint;

            public ImageRemovedArgs(int iID, Point point)
            {
                mID = iID;
                mPoint = point;
            }

            public int ID
            {
                get { return mID; }
            }

            public Point ReleasePoint
            {
                get { return mPoint; }
            }
        }
        public delegate void ImageRemovedHandler(object sender, ImageRemovedArgs args);
        public delegate void ImageConfirmedHandler(object sender);

        public bool IsEmpty
        {
            get { return CardsCount == 0; }
        }

        public int CardsCount
        {
            get { return mCards.Count; }
        }

        public int ColumnsCount
        {
            get { return mColumnsCount; }
        }

        /// <summary>
        /// Always false when confirmation is not required. Owned cards start confirmed, so in
        /// practice only other players' cards can make this true.
        /// </summary>
        public bool ContainsUnconfirmed
        {
            get
            {
                if (Params.sParams.RequireImageConfirm)
                {
                    foreach (IndexedImage card in mCards)
                    {
                        if (!card.IsConfirmed)
                            return true;
                    }
                    return false;
                }
                else
                    return false;
            }
        }

        /* Returns the new image */
        public IndexedImage AddOthersCard(ImageCard card)
        {
            // Other players' cards start unconfirmed and not owned, so they get a question mark
            // and can be confirmed by touch.
            IndexedImage image = new IndexedImage(card.Image, card.Label);
            image.Index = card.ID;
            image.Owned = false;
            image.IsConfirmed = false;

            mCanvas.Children.Add(image);
            Canvas.SetZIndex(image, mCardZOrder);

            mCards.Add(image);

            AdjustLayout();

            return image;
        }

        /* Returns the new image */
        public IndexedImage AddOwnCard(ImageCard card)
        {
            // Own cards start confirmed and owned. They never get a mark, and only they can be
            // dragged out of the parking.
            IndexedImage image = new IndexedImage(card.Image, card.Label);
            image.Index = card.ID;
            image.Owned = true;
            image.IsConfirmed = true;

            mCanvas.Children.Add(image);
            Canvas.SetZIndex(image, mCardZOrder);
            
            mCards.Add(image);

            AdjustLayout();

            return image;
        }

        /// <summary>
        /// Hides every mark first; SetMark then shows the marks only for cards placed in this pass.
        /// </summary>
        private void AdjustLayout()
        {
            foreach (var mark in mMarks)
                mark.Visibility = Visibility.Collapsed;

            // With no cards, the width animates down to the margin alone.
            if (mCards.Count == 0)
            {
                AnimateWidth(0);
                mColumnsCount = 0;
                return;
            }

            else if (mCards.Count == 1)
            {
                // A single card is shown at full DisplaySize in the top-left corner.
                AnimateWidth(Params.sParams.DisplaySize);

                PlaceCardAndMark(Params.sParams.DisplaySize, 0, 0, mCards[0]);

                fTop = 0;

                mColumnsCount = 1;
            }
            else
            {
                Double dSpacing, targetWidth, fSize;
                // Tries a single row whose card height is limited by the control's Height.
                CalculateImageSpacing(mCards.Count, Height, out targetWidth, out dSpacing, out fSize);

                // If one row would shrink cards below half the height, two rows give larger cards.
                if (fSize < Height / 2)
                {
                    PackInTwoRows();
                    // Integer half of the card count.
                    mColumnsCount = mCards.Count / 2;
                }
                else
                {
                    // Centres the single row vertically within DisplaySize. For example,
                    // DisplaySize 200 and size 150 give a top of 25.
                    fTop = (Params.sParams.DisplaySize - fSize) / 2;

                    AnimateWidth(targetWidth);

                    double left = 0;

                    foreach (IndexedImage image in mCards)
                    {
                        PlaceCardAndMark(fSize, left, fTop, image);
                        left += dSpacing;
                    }

                    mColumnsCount = mCards.Count;
                }
            }
        }

        private void PlaceCardAndMark( double fSize, double fLeft, double fTop, IndexedImage item )
        {
            item.SetSize(fSize);
            Canvas.SetLeft(item, fLeft);
            Canvas.SetTop(item, fTop);

            SetMark( new Point(fLeft, fTop), item, fSize);
        }

        /// <summary>
        /// Cards overlap, each showing only WellCardSpacing of its width before the next. Example:
        /// DisplaySize 200, maxSize 300, spacing 0.3 and 5 cards give fSize 200, dSpacing 60 and
        /// targetWidth (1 + 4 × 0.3) × 200 = 440. With mMaximumWidth 220 the ratio is 0.5, giving
        /// dSpacing 30, fSize 100 and targetWidth 220.
        /// </summary>
        private void CalculateImageSpacing(int cards, double maxSize, out Double targetWidth, out Double dSpacing, out Double fSize)
        {
            fSize = Params.sParams.DisplaySize;
            if (fSize > maxSize)
                fSize = maxSize;

            targetWidth = (1.0 + (cards - 1) * Params.sParams.WellCardSpacing) * fSize;
            dSpacing = fSize * Params.sParams.WellCardSpacing;                                          // each card need only Params.sParams.WellCardSpacing to be visible

            if (targetWidth > mMaximumWidth)                                                            // if it won't fit, then scale down the spacing and the card size
            {
                Double fRatio = mMaximumWidth / targetWidth;

                dSpacing = dSpacing * fRatio;
                fSize = fSize * fRatio;

                targetWidth = mMaximumWidth;
            }

        }

        /// <summary>
        /// Cards alternate between the top and bottom rows in list order, and the column advances
        /// after each bottom-row card. A row holds the count divided by two, rounded up, so 5 cards
        /// give 3 columns.
        /// </summary>
        private void PackInTwoRows()
        {
            double fNewSize;
            double dSpacing;
            double targetWidth;

            int numberOfCardsPerRow = mCards.Count / 2;
            if (1 == mCards.Count % 2)
                numberOfCardsPerRow++;

            CalculateImageSpacing(numberOfCardsPerRow, Height / 2, out targetWidth, out dSpacing, out fNewSize);

            // Leaves equal gaps above, between and below the two rows. For example, DisplaySize
            // 200 and size 50 give a top of about 33.3, and the bottom row then starts at about
            // 116.7.
            fTop = (Params.sParams.DisplaySize - 2 * fNewSize) / 3;
            
            AnimateWidth(targetWidth);

            double left = 0;

            bool bOddRow = true;

            for (int i = 0; i < mCards.Count; ++i)
            {
                IndexedImage item = mCards[i];

                PlaceCardAndMark(fNewSize, left, (bOddRow ? fTop : fTop * 2 + fNewSize), item);

                if (!bOddRow)
                    left += dSpacing;

                bOddRow = !bOddRow;
            }

        }

        /// <summary>
        /// Shows a mark only when confirmation is required, is not shown by an effect, the card is
        /// not owned and its Index fits the array. The mark goes in the card's top-right corner.
        /// </summary>
        private void SetMark(Point position, IndexedImage item, double fItemWidth)
        {
            if (Params.sParams.RequireImageConfirm && !Params.sParams.UseEffectForConfirm && !item.Owned && item.Index < mMarks.Length)
            {
                Image image = mMarks[item.Index];
                image.Visibility = Visibility.Visible;

                if (item.IsConfirmed)
                    image.Source = mCheckmark;
                else
                    image.Source = mQuestionMark;

                    Canvas.SetLeft(image, position.X + fItemWidth - Params.sParams.ConfirmMarkSize);
                    Canvas.SetTop(image, position.Y);            
            }
        }

        /// <summary>
        /// Removes cards from the canvas and the list, then shrinks the control. Marks and clipping
        /// are left as they are.
        /// </summary>
        public void Clear()
        {
            // remove all the cards
            foreach (IndexedImage image in mCards)
            {
                mCanvas.Children.Remove(image);
            }

            mCards.Clear();

            mColumnsCount = 0;

            AnimateWidth(0);

            mDragged = null;
        }

        /// <summary>
        /// Capturing keeps move and up events coming to this control even after the finger leaves
        /// it. Touching a card confirms it at once.
        /// </summary>
        void CardParking_ContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(this);

            mDragged = ImageAtPoint( e.TouchContact.GetPosition(this) );

            if (mDragged != null)
            {
                ConfirmImage(mDragged);
            }
        }

        /// <summary>
        /// The point is in this control's coordinates and is transformed into each card's space.
        /// Canvas children are checked in insertion order and the first hit wins. Touching a card's
        /// mark counts as touching the card, using strict bounds.
        /// </summary>
        IndexedImage ImageAtPoint( Point canvasPoint)
        {
            foreach (UIElement el in mCanvas.Children)
            {
                if (el is IndexedImage)
                {
                    IndexedImage item = el as IndexedImage;

                    GeneralTransform trans = TransformToVisual(item);
                    Point pt = trans.Transform(canvasPoint);

                    if (item.Contains(pt))
                        return item;
                    else if (item.Index < mMarks.Length)
                    {
                        Image mark = mMarks[item.Index];
                        trans = TransformToVisual(mark);
                        pt = trans.Transform(canvasPoint);

                        if (pt.X > 0 && pt.Y > 0 && pt.X < mark.Width && pt.Y < mark.Height)
                            return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ends the drag; the next contact starts fresh.
        /// </summary>
        void CardParking_ContactUp(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Release();
            mDragged = null;
        }

        /// <summary>
        /// Confirmation only goes one way: owned or already confirmed cards are ignored, so
        /// ImageConfirmed fires at most once per card.
        /// </summary>
        private void ConfirmImage(IndexedImage mDragged)
        {
            if (!mDragged.Owned)
                if (!mDragged.IsConfirmed)
                {
                    mDragged.ToggleIsConfirmed();

                    UpdateMark(mDragged);

                    if (ImageConfirmed != null)
                        ImageConfirmed(this);
                }
        }

        /// <summary>
        /// Only swaps the mark's bitmap. Position and visibility stay as the last SetMark left
        /// them.
        /// </summary>
        private void UpdateMark(IndexedImage item)
        {
            if (!Params.sParams.UseEffectForConfirm && item.Index < mMarks.Length)
            {
                Image image = mMarks[item.Index];
                if (item.IsConfirmed)
                    image.Source = mCheckmark;
                else
                    image.Source = mQuestionMark;
            }
        }

        void CardParking_ContactMove(object sender, TouchContactEventArgs e)
        {
            // Only handle contacts captured by this control
            if (e.TouchContact.CapturedElement != this)
                return;

            // Position relative to this control, the same space ImageAtPoint expects.
            Point pt = e.TouchContact.GetPosition(this);

            if (mDragged != null)
            {

                GeneralTransform trans = TransformToVisual(mDragged);

                // Card-local Y is negative above the card's top edge. For example, with
                // ParkingDetachThreshold 20 and fTop 25, the finger must rise more than 5 units
                // above the card before an owned card detaches.
                if (trans.Transform(pt).Y < Params.sParams.ParkingDetachThreshold - fTop)
                {
                    if (mDragged.Owned)
                    {
                        // The drag then ends here; the contact is released so the receiver of
                        // ImageRemoved can handle it.
                        DetachImage(mDragged, pt);
                        mDragged = null;
                        e.TouchContact.Release();
                        return;
                    }
                }

                // Sliding from another player's card onto other cards moves the drag to them. It
                // confirms an unconfirmed card only when AllowFastConfirm is set.
                if (!mDragged.Owned)
                {
                    IndexedImage imgHit = ImageAtPoint(pt);

                    // Don't allow us to drag from an unconfirmed image to another unconfirmed image unless the flag is set
                    if (imgHit != mDragged && imgHit != null)
                    {
                        if (!imgHit.Owned && !imgHit.IsConfirmed && Params.sParams.AllowFastConfirm)
                        {
                            ConfirmImage(imgHit);
                        }

                        mDragged = imgHit;
                    }
                }
            }
            else
            {
                // A contact that began over empty space picks up a card once it slides onto one,
                // without confirming it.
                mDragged = ImageAtPoint(pt);
            }
        }

        /// <summary>
        /// The card is taken out before the event is raised. Its Index can still be read afterwards
        /// because the object is still held here.
        /// </summary>
        private void DetachImage(IndexedImage mDragged, Point canvasPoint)
        {
            RemoveImage(mDragged.Index);

            if (ImageRemoved != null)
                ImageRemoved(this, new ImageRemovedArgs(mDragged.Index, canvasPoint));
        }

        /// <summary>
        /// Removes the first card with this ID. The break matters because changing mCards inside
        /// the foreach would throw on the next step. Layout is redone even when no card matches.
        /// </summary>
        public void RemoveImage(int iID)
        {
            foreach (IndexedImage item in mCards)
                if (item.Index == iID)
                {
                    mCards.Remove(item);
                    mCanvas.Children.Remove(item);
                    break;
                }

            AdjustLayout();
        }

        /// <summary>
        /// Matches on card ID, not on position.
        /// </summary>
        public bool ContainsCard(int iSelectedItem)
        {
            foreach (IndexedImage item in mCards)
            {
                if (item.Index == iSelectedItem)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the IDs of all parked cards in the order they were added.
        /// </summary>
        public List<int> GetDiscardedIds()
        {
            List<int> list = new List<int>();

            foreach (IndexedImage item in mCards)
                list.Add(item.Index);

            return list;
        }

        /// <summary>
        /// Each card starts 0.05 s after the one before. Cards leave mCards only as each animation
        /// completes, so CardsCount stays above zero until the last one finishes.
        /// </summary>
        public void SweepCards()
        {
            foreach (var image in mMarks)
                image.Visibility = Visibility.Collapsed;

            CanvasClipping = false;
            mDragged = null;
            
            Double delay = 0;

            foreach (IndexedImage image in mCards)
            {
                SweepCard(image, delay);
                delay += 0.05;
            }
        }

        /// <summary>
        /// Moves the card to the left, past the edge, and to the vertical centre while shrinking it
        /// to zero size; all four animations share the delay and duration. The local fTop hides the
        /// field of the same name.
        /// </summary>
        private void SweepCard(IndexedImage img, Double delay)
        {
            Storyboard story = new Storyboard();

            DoubleAnimation animL = new DoubleAnimation();
            animL.From = Canvas.GetLeft(img);
            animL.To = -Params.sParams.DisplaySize / 2;
            animL.BeginTime = TimeSpan.FromSeconds(delay);
            animL.Duration = new Duration(TimeSpan.FromSeconds(Params.sParams.CardSweepTime));
            Storyboard.SetTarget(animL, img);
            Storyboard.SetTargetProperty(animL, new PropertyPath("(Canvas.Left)"));
            story.Children.Add(animL);

            Double fTop = Canvas.GetTop(img);
            DoubleAnimation animT = new DoubleAnimation();
            animT.From = fTop;
            animT.To = Height / 2;
            animT.BeginTime = TimeSpan.FromSeconds(delay);
            animT.Duration = new Duration(TimeSpan.FromSeconds(Params.sParams.CardSweepTime));
            Storyboard.SetTarget(animT, img);
            Storyboard.SetTargetProperty(animT, new PropertyPath("(Canvas.Top)"));
            story.Children.Add(animT);

            DoubleAnimation animW = new DoubleAnimation();
            animW.From = img.Width;
            animW.To = 0;
            animW.BeginTime = TimeSpan.FromSeconds(delay);
            animW.Duration = new Duration(TimeSpan.FromSeconds(Params.sParams.CardSweepTime));
            Storyboard.SetTarget(animW, img);
            Storyboard.SetTargetProperty(animW, new PropertyPath(UserControl.WidthProperty));
            story.Children.Add(animW);

            DoubleAnimation animH = new DoubleAnimation();
            animH.From = img.Height;
            animH.To = 0;
            animH.BeginTime = TimeSpan.FromSeconds(delay);
            animH.Duration = new Duration(TimeSpan.FromSeconds(Params.sParams.CardSweepTime));
            Storyboard.SetTarget(animH, img);
            Storyboard.SetTargetProperty(animH, new PropertyPath(UserControl.HeightProperty));
            story.Children.Add(animH);

            // When the last card is gone, the control shrinks to its margin and clipping comes
            // back on.
            story.Completed += ((object sender, EventArgs e) =>
            {
                mCanvas.Children.Remove(img);
                mCards.Remove(img);

                if (mCards.Count == 0)
                {
                    AnimateWidth(0); // Resize the control after all these images have been removed
                    CanvasClipping = true;
                }
            });

            story.Begin();
        }

        /// <summary>
        /// Animates from the current Width to the target plus CardParkingMarginSize. With
        /// FillBehavior.Stop the animated value is dropped when the animation ends, so the
        /// Completed handler sets the final Width directly.
        /// </summary>
        private void AnimateWidth(Double targetWidth)
        {
            Storyboard story = new Storyboard();

            DoubleAnimation anim = new DoubleAnimation();
            anim.From = Width;
            anim.To = (targetWidth + Params.sParams.CardParkingMarginSize);
            anim.Duration = TimeSpan.FromSeconds(Params.sParams.CardParkingResizeTime);
            Storyboard.SetTarget(anim, this);
            Storyboard.SetTargetProperty(anim, new PropertyPath(UserControl.WidthProperty));
            anim.FillBehavior = FillBehavior.Stop;

            story.Children.Add(anim);

            story.Completed += ((object sender, EventArgs e) =>
            {
                // This will prevent the animation retreating the size of the control when left-aligned
                Width = (targetWidth + Params.sParams.CardParkingMarginSize);
            });

            story.Begin();
        }

        /// <summary>
        /// Only stored; it takes effect at the next layout, when a card is added or removed.
        /// </summary>
        public void SetMaximumWidth(Double fMaximumWidth)
        {
            mMaximumWidth = fMaximumWidth;
        }

        public IndexedImage GetFirstImage()
        {
            if (mCards.Count > 0)
                return mCards[0];
            else
                return null;
        }

        /// <summary>
        /// Returns the centre of the card with this ID in canvas coordinates, or (0,0) when no card
        /// has that ID.
        /// </summary>
        public Point ImageLocation(int index)
        {
            Point pt = new Point();

            foreach( IndexedImage item in mCards)
                if (item.Index == index)
                {
                    pt.X = Canvas.GetLeft(item) + item.Width / 2;
                    pt.Y = Canvas.GetTop(item) + item.Height / 2;
                    return pt;
                }

            return pt;
        }
    }
}
