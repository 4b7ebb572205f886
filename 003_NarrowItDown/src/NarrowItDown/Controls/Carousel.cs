/*
 * Shows a horizontal strip of square images on a clipped canvas that one touch contact drags
 * sideways, and raises ItemSelected when the same item is tapped twice within a time window.
 * ContactDown captures the contact and records its starting X. ContactMove turns each X change
 * into a new base offset for SetPosition, and ContactUp releases the capture. SetPosition places
 * every image at the base plus whole slot widths, where a slot is the display size times one plus
 * the internal margin. In normal mode it clamps the base between fMinBase and 0, and in cyclic
 * mode it wraps the base by the strip length. LoadImages fills mItems, which layout and hit
 * testing read, and RecalculateRange does nothing until mItems is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using mivaVel.Input;

namespace NarrowItDown.Controls
{
    public class Carousel : UserControl
    {
        /// <summary>
        /// Holds the ID of the contact that is dragging; moves from any other contact are ignored.
        /// </summary>
        private TouchCapture touchCapture;
        /// <summary>
        /// Left edge of item 0's slot in canvas coordinates; 0 puts the first item at the left edge
        /// and negative values scroll the strip left.
        /// </summary>
        private double fBase;
        private double fMinBase;
        private double fMaxBase;
        /// <summary>
        /// Item hit by the first tap of a possible double tap, or -1 at start and after a double
        /// tap has fired.
        /// </summary>
        private int iSelectedItem;

        private Canvas canvas;
        private Transform mTransformToRoot;
        private Image[] mItems;

        /// <summary>
        /// Time of the last first tap, used to measure the gap to the next touch.
        /// </summary>
        DateTime PrevTouchTime;

        private bool bCyclic;
        public bool Cyclic
        {
            get { return bCyclic; }
            set { bCyclic = value; }
        }

        public event ItemSelectedHandler ItemSelected;

        public Carousel()
        {
            canvas = new Canvas();

            this.Content = canvas;
            TouchInputManager.AddTouchContactDownHandler(this, this.Carousel_ContactDown);
            TouchInputManager.AddTouchContactMoveHandler(this, this.Carousel_ContactMove);
            TouchInputManager.AddTouchContactUpHandler(this, this.Carousel_ContactUp);

            canvas.Background = new SolidColorBrush(Colors.Blue);
            this.SizeChanged += Carousel_SizeChanged;

            fBase = 0;
            iSelectedItem = -1;
            // touchCapture is a struct field, so it only needs its flag reset, not construction.
            touchCapture.bCapturing = false;
            mTransformToRoot = mivaVel.Extensions.Extensions.IdentityTransform();
            PrevTouchTime = DateTime.Now;
            Cyclic = false;
        }

        private int ImageCount { get { return mItems.Length; } }

        void Carousel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecalculateRange();

            // Clipping to the new size keeps images that have scrolled past either side from
            // drawing outside the control.
            RectangleGeometry mask = new RectangleGeometry();
            mask.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
            canvas.Clip = mask;
        }

        private void RecalculateRange()
        {
            // depends on size of control and how many images we have loaded
            if (mItems != null)
            {
                fMaxBase = 0;
                // Puts the last image's right edge on the canvas's right edge. With a width of
                // 300, a slot of 110 (size 100, margin 0.1) and 5 images, this gives 300 - 440 -
                // 100 = -240, and the last image ends at -240 + 440 + 100 = 300.
                fMinBase = canvas.ActualWidth - ((ImageCount - 1) * Params.sParams.DisplaySize * (1 + Params.sParams.CarouselInternalMargin)) - Params.sParams.DisplaySize;
                // Reapplying the current base re-clamps it to the new range and lays the items out
                // again.
                SetPosition(fBase);
            }
        }

        private void SetPosition(double fNewBase)
        {
            // Slot width: the distance between the left edges of neighbouring items.
            double val = Params.sParams.DisplaySize * (1 + Params.sParams.CarouselInternalMargin);

            if (! Cyclic)
            {
                if (fNewBase < fMinBase)
                {
                    fNewBase = fMinBase;
                }
                else if (fNewBase > fMaxBase)
                {
                    fNewBase = fMaxBase;
                }

                fBase = fNewBase;

                double pos = fBase;
                for (int i = 0; i < mItems.Length; i++)
                {
                    Canvas.SetLeft(mItems[i], pos);
                    pos += val;
                }
            }
            else // circular mode
            {
                // Wraps once by the full strip length. With 5 slots of 110 (mod 550), a base of
                // -600 becomes -50 and a base of 20 becomes -530, so each drag step must stay
                // under one strip length.
                double mod = (double)ImageCount * val;
                if (fNewBase < -mod)
                {
                    fNewBase += mod;
                }
                else if (fNewBase > 0)
                {
                    fNewBase -= mod;
                }
                fBase = fNewBase;
                
                // impose natural ordering on items (minimise max item |offset|)
                int iIndex = (int)Math.Round((-fBase / val) - 0.5);
                Double fStartPos = fBase + (val * iIndex);
                if (iIndex < 0)
                    iIndex += mItems.Length;
                else if (iIndex >= mItems.Length)
                    iIndex -= mItems.Length;

                Double fStartPos2 = fStartPos;
                for (int i = 0; i < mItems.Length; i++)
                {
                    // The items after iIndex wrap back to item 0, so all items follow one another
                    // without a gap.
                    int iWhich = i + iIndex;
                    if (iWhich >= mItems.Length)
                        iWhich -= mItems.Length;
                    Canvas.SetLeft(mItems[iWhich], fStartPos2);
                    fStartPos2 += val;
                }
            }
        }

        private void Carousel_ContactDown(object sender, TouchContactEventArgs e)
        {
            // Capturing keeps move and up events arriving after the finger leaves the control.
            e.TouchContact.Capture(this);
            fPrevPos = e.TouchContact.GetPosition(this).X;
            // looking for double-tap to initiate some action
            DateTime Now = DateTime.Now;
            TimeSpan TimeSincePreviousTouch = Now - PrevTouchTime;

            int iContactIndex = GetItemAt(e.TouchContact.GetPosition(this).X);
            // A double tap needs a gap between the minimum and maximum double-click times
            // (parameters in seconds, compared in milliseconds) and must land on the same item as
            // the first tap.
            if ((TimeSincePreviousTouch.TotalMilliseconds < (int)(Params.sParams.MaxDblClickTime * 1000))
                && TimeSincePreviousTouch.TotalMilliseconds > (int)(Params.sParams.MinDblClickTime * 1000)
                && iContactIndex == iSelectedItem )
            {
                // Double click detected.
                SelectItem();
                // Resetting means a third tap starts a new pair instead of firing again.
                iSelectedItem = -1;
            }
            else // looking for first click     
            {
                // Only a first tap starts a drag; the second tap of a double tap does not capture.
                PrevTouchTime = Now;
                iSelectedItem = iContactIndex;

                touchCapture.bCapturing = true;
                touchCapture.iContact = e.TouchContact.ID;
                
            }
        }

        double fPrevPos;
        private void Carousel_ContactMove(object sender, TouchContactEventArgs e)
        {
            if (touchCapture.bCapturing && e.TouchContact.ID == touchCapture.iContact)
            {
                double fNewPos = e.TouchContact.GetPosition(this).X;

                // The change is added to fBase even after clamping, so reversing direction at an
                // end moves the strip at once.
                double fDiff = fNewPos - fPrevPos;
                double fDest = fBase + fDiff;
                SetPosition(fDest);

                // This leaves fPrevPos equal to fNewPos for the next move.
                fPrevPos += fDiff;
            }
        }
        private void Carousel_ContactUp(object sender, TouchContactEventArgs e)
        {
            if (touchCapture.bCapturing && e.TouchContact.ID == touchCapture.iContact)
            {
                e.TouchContact.Release();
                touchCapture.bCapturing = false;
            }
        }
        private void SelectItem()
        {
            if (ItemSelected != null)
            {
                // Passes the item index recorded by the first tap.
                ItemSelected(this, iSelectedItem);
            }
        }

        private struct TouchCapture
        {
            public int iContact;
            public bool bCapturing;
        }

        public delegate void ItemSelectedHandler(object sender, int iItem);

        private int GetItemAt(double fX)
        {
            // assume all items are same size, that there are no gaps, no overlaps
            // that none are hidden (z-order), that this control is big enough to show them all

            double fRelPos = fX - fBase;
            // Truncating division gives the slot under fX. For example, with a base of -50 and a
            // slot of 110, fX = 200 gives 250 / 110, which is slot 2. One added or subtracted
            // count wraps indexes that are just outside the range in cyclic mode.
            int iIndex = (int)(fRelPos / (Params.sParams.DisplaySize * (1 + Params.sParams.CarouselInternalMargin)));
            if (iIndex < 0)
                iIndex += ImageCount;
            else if (iIndex >= ImageCount)
                iIndex -= ImageCount;
            return iIndex;
        }

        public void LoadImages(BitmapImage[] imgs)
        {
            mItems = new Image[imgs.Length];

            for (int i = 0; i < mItems.Length; i++)
            {
                try
                {
                    mItems[i] = new Image();
                    mItems[i].Source = imgs[i];
                    // Each image is a square of the display size, which is what the slot
                    // arithmetic assumes.
                    mItems[i].Width = Params.sParams.DisplaySize;
                    mItems[i].Height = Params.sParams.DisplaySize;
                    this.canvas.Children.Add(mItems[i]);

                }
                catch (Exception e)
                {
                    if (e.Message.Length == 0) // dummy thing to use local variable
                    {
                        return;
                    }
                }
            }

            // Sets the scroll range for the new count and lays the images out.
            RecalculateRange();
        }
    }
}
