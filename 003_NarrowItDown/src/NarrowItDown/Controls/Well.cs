/*
 * A floor slot made of a Border with a Canvas inside that can hold one SecretCard, exposed through
 * Element for layout. With no card, the border shows the drop-zone image picked by DropZoneImage.
 * SetSecretCard centres the card and clears that image, and RemoveSecretCard restores it. Touch
 * handlers on the border turn a horizontal drag into the card's reveal. ContactDown captures the
 * touch and starts revealing from its X, using the border width as the slide width. ContactMove
 * passes later X values to the card, or starts from the current one when a touch arrives
 * uncaptured. ContactUp turns the card back and releases.
 */
namespace NarrowItDown.Controls {
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows;
    using mivaVel.Input;
    using Controls;
    using mivaVel.Extensions;
    using mivaVel;
    using Resources;

    public class Well {
        private Border mBorder;
        private Canvas mCanvas;
        private SecretCard mSecretCard;

        public static Uri DropZoneResource {
            get {
                // 1 gives the square image, 2 the rounded one, and 3 or any other value the
                // default drop zone.
                switch (Params.sParams.DropZoneImage) {
                    case 1: return ImageLibrary.DropZoneSquare;
                    case 2: return ImageLibrary.DropZoneRounded;
                    case 3: return ImageLibrary.DropZone;
                    default: return ImageLibrary.DropZone;
                }
            }
        }

        public FrameworkElement Element {
            get { return mBorder; }
        }

        /// <summary>
        /// Class representing each well / locker on the floor.
        /// </summary>
        public Well() {
            mBorder = new Border();
            TouchInputManager.AddTouchContactDownHandler(mBorder, ContactDown);
            TouchInputManager.AddTouchContactUpHandler(mBorder, ContactUp);
            TouchInputManager.AddTouchContactMoveHandler(mBorder, ContactMove);

            ImageBrush imageBrush = DropZoneResource.BrushFromBitmap();
            mBorder.Background = imageBrush;
            // The same parameter sets both the border thickness and the corner radius.
            mBorder.BorderThickness = new Thickness(Params.sParams.PlayerAreaBorderThickness);
            mBorder.CornerRadius = new CornerRadius(Params.sParams.PlayerAreaBorderThickness);
            mBorder.Margin = new Thickness(Params.sParams.LockerMarginSize);
            mCanvas = new Canvas();
            mBorder.Child = mCanvas;
        }

        public void SetSecretCard(SecretCard secretCard) {
            mSecretCard = secretCard;
            // Only the latest card is tracked; calling this again adds another child to the
            // canvas.
            mCanvas.Children.Add(mSecretCard);

            Point point = GetCenter();

            // The card's centre sits on GetCenter, so the border and the card both need explicit
            // Width and Height.
            Canvas.SetLeft(secretCard, point.X - secretCard.Width / 2);
            Canvas.SetTop(secretCard, point.Y - secretCard.Height / 2);

            // With a card in place, the drop-zone image is removed.
            mBorder.Background = null;
        }

        private void ContactUp(object sender, TouchContactEventArgs e) {
            if (mSecretCard != null) {
                // The card flips back face-down as soon as the finger lifts, so a reveal lasts
                // only while touched.
                mSecretCard.TurnBack();
            }
            e.TouchContact.Release();
        }

        private void ContactDown(object sender, TouchContactEventArgs e) {
            e.TouchContact.Capture(mBorder);

            if (mSecretCard != null) {
                // Reveal distances are measured in border coordinates, with the border's full
                // width as the slide width.
                mSecretCard.StartRevealing(e.TouchContact.GetPosition(mBorder).X, mBorder.Width);
            }
        }
        private void ContactMove(object secner, TouchContactEventArgs e) {
            if (mSecretCard != null) {
                // A touch that slid in without being captured is taken over here, and its reveal
                // starts from where it entered.
                if (e.TouchContact.CapturedElement == null) {
                    e.TouchContact.Capture(mBorder);
                    mSecretCard.StartRevealing(e.TouchContact.GetPosition(mBorder).X, mBorder.Width);
                } else if (e.TouchContact.CapturedElement == mBorder) {
                    mSecretCard.Reveal(e.TouchContact.GetPosition(mBorder).X);
                }
            }
        }

        public void RemoveSecretCard() {
            mCanvas.Children.Remove(mSecretCard);
            mSecretCard = null;

            ImageBrush imageBrush = DropZoneResource.BrushFromBitmap();
            mBorder.Background = imageBrush;
        }

        public void Reveal() {
            // This needs a card to be set.
            mSecretCard.Reveal();
        }

        public void SetBackground(System.Windows.Media.Brush brush) {
            mBorder.Background = brush;
        }

        //Finds the center of the locker.
        public Point GetCenter() {
            // The canvas sits inside the border, so the thickness is subtracted to convert to
            // canvas coordinates; for a 200-wide border with thickness 10, x is 90.
            Point point = new Point(mBorder.Width / 2 - Params.sParams.PlayerAreaBorderThickness, mBorder.Height / 2 - Params.sParams.PlayerAreaBorderThickness);
            return point;
        }

    }
}
