/*
 * A touch-driven arrow that picks a random slot before each spin and, when flicked, animates so it
 * comes to rest on that slot, then raises SpinnerStopped with the slot index. ContactDown captures
 * the touch and records the starting angle around the centre. ContactMove turns the arrow by each
 * change in that angle and feeds the step in degrees to a Speedometer. ContactUp calls Spin only
 * if the measured speed is defined and above MinimumSpinnerSpeed. Spin animates whole turns plus
 * FinalAngle, and storyboard_Completed snaps to the slot, notifies, and draws the next result.
 * Show and Hide fade the canvas and gate touches.
 */
namespace NarrowItDown.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using mivaVel;
    using mivaVel.Extensions;
    using mivaVel.Input;
    using mivaVel.Table;
    using Resources;

    public class Spinner : UserControl {
        private Canvas mCanvas;
        private RotateTransform mRotateTransform;
        private BitmapImage mArrowBmp;
        private BitmapImage mBlurredArrowBmp;

        /// <summary>
        /// Subscribers receive the index of the slot the arrow stopped on, from 0 to MaxNumPlayers
        /// - 1.
        /// </summary>
        public delegate void SpinnerStoppedHandler(object sender, int iValue);
        public event SpinnerStoppedHandler SpinnerStopped;

        private Image mArrow;
        /// <summary>
        /// For four players with iResult 1, the arrow ends at 180 + 90 = 270 degrees.
        /// </summary>
        private double FinalAngle { get { return 180 + Slots[iResult]; } }
        private Storyboard _ShowAnimation;
        private Storyboard _HideAnimation;
        private Storyboard _SpinAnimation;
        private DoubleAnimation _AngleAnimation;

        private int iResult;

        private double _fLastAngle;
        private Speedometer _angleSpeedometer;

        /// <summary>
        /// Slot angles in degrees, one table per player count; each table holds exactly as many
        /// entries as that count.
        /// </summary>
        private double[] Slots2 = { 0, 180 };
        private double[] Slots3 = { 0, 90, 180 };
        private double[] Slots4 = { 0, 90, 180, 270 };
        private double[] Slots5 = { -30, 30, 90, 180, 270 };
        private double[] Slots6 = { -30, 30, 90, 150, 210, 270 };
        private double[] Slots7 = { -30, 30, 60, 120, 150, 210, 270 };
        private double[] Slots8 = { -30, 30, 60, 120, 150, 210, 240, 300 };
        private double[] Slots;

        public Spinner() {
            Slots = AssignSlots();

            // Setting up
            mCanvas = new Canvas();
            mCanvas.Background = ImageLibrary.Spinner.Background.BrushFromBitmap();
            mCanvas.SizeChanged += new SizeChangedEventHandler(mCanvas_SizeChanged);
            Content = mCanvas;
            mArrowBmp = new BitmapImage(ImageLibrary.Spinner.Arrow);
            mArrow = new Image();
            mArrow.Source = mArrowBmp;
            mArrow.IsHitTestVisible = false;
            mBlurredArrowBmp = new BitmapImage(ImageLibrary.Spinner.ArrowBlur);

            // Setup the rotation transform to rotate the arrow around its center
            mRotateTransform = new RotateTransform();
            mRotateTransform.Angle = 0;
            mArrow.RenderTransform = mRotateTransform;

            mCanvas.Children.Add(mArrow);
            Canvas.SetLeft(mArrow, 0);
            Canvas.SetTop(mArrow, 0);

            // -1 never equals a drawn index, so the first NewResult cannot treat its draw as a
            // repeat.
            iResult = -1;
            NewResult();


            TouchInputManager.AddTouchContactDownHandler(this, ContactDown);
            TouchInputManager.AddTouchContactMoveHandler(this, ContactMove);
            TouchInputManager.AddTouchContactUpHandler(this, ContactUp);

            BuildAnimations();
            _angleSpeedometer = new Speedometer();

        }

        void mCanvas_SizeChanged(object sender, SizeChangedEventArgs e) {
            // The arrow is stretched over the whole canvas at 0,0, so turning about the canvas
            // centre turns it about its own middle.
            mArrow.Width = e.NewSize.Width;
            mArrow.Height = e.NewSize.Height;
        }



        private double[] AssignSlots() {
            switch (Params.sParams.MaxNumPlayers) {
                case 2: return Slots2;
                case 3: return Slots3;
                case 4: return Slots4;
                case 5: return Slots5;
                case 6: return Slots6;
                case 7: return Slots7;
                case 8: return Slots8;
                // For any other player count, Slots is null.
                default: return null;
            }
        }

        private void BuildAnimations() {
            _ShowAnimation = Extensions.BuildFadeInStoryboard(Params.sParams.SpinnerFadeInTime, mCanvas, Show_Completed);
            _HideAnimation = Extensions.BuildFadeOutStoryboard(Params.sParams.SpinnerFadeOutTime, mCanvas, Dissolve_Completed);
            _SpinAnimation = new Storyboard();
            _AngleAnimation = new DoubleAnimation();
            _AngleAnimation.From = 0;
            // From is overwritten by each Spin; every spin lasts 1.5 s, and HoldEnd keeps the end
            // angle once it finishes.
            _AngleAnimation.Duration = new Duration(TimeSpan.FromSeconds(1.5));
            _AngleAnimation.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(_AngleAnimation, mArrow);
            // This path reaches mRotateTransform through the arrow's RenderTransform, so animated
            // spins and finger drags change the same angle.
            Storyboard.SetTargetProperty(_AngleAnimation, new PropertyPath("(UIElement.RenderTransform).Angle"));
            _SpinAnimation.Children.Add(_AngleAnimation);
            _SpinAnimation.Completed += storyboard_Completed;

        }

        private void ContactDown(object sender, TouchContactEventArgs e) {
            // The centre is read from the current canvas size at each new touch.
            mRotateTransform.CenterX = mCanvas.ActualWidth / 2;
            mRotateTransform.CenterY = mCanvas.ActualHeight / 2;

            e.TouchContact.Capture(this);

            Point point = e.TouchContact.GetPosition(mCanvas);
            // The angle is in radians, while later steps are in degrees; only the steps matter to
            // the speed, because Reset clears the last step.
            _fLastAngle = Math.Atan2((point.Y - this.Width / 2), (point.X - this.Height / 2));
            _angleSpeedometer.Reset(_fLastAngle);
        }
        private void ContactUp(object sender, TouchContactEventArgs e) {
            if (e.TouchContact.CapturedElement == this) {
                e.TouchContact.Release();
                // The speed is the last move step in degrees divided by the time since the move
                // before it.
                if (_angleSpeedometer.SpeedDefined && Math.Abs(_angleSpeedometer.CurrentSpeed) > Params.sParams.MinimumSpinnerSpeed) {
                    Spin(_angleSpeedometer.CurrentSpeed);
                }
            }
        }

        private void ContactMove(object sender, TouchContactEventArgs e) {
            if (e.TouchContact.CapturedElement == this) {
                Point point = e.TouchContact.GetPosition(mCanvas);
                double fCurrentAngle = Math.Atan2((point.Y - this.Width / 2), (point.X - this.Height / 2));

                double fDeltaAngle = Extensions.Rad2Deg(fCurrentAngle - _fLastAngle);

                // Atan2 jumps by 360 degrees where it crosses its branch cut, so the step is
                // folded into -180..180; for example, going from 170 to -170 gives -340, corrected
                // to +20.
                if (fDeltaAngle > 180) {
                    fDeltaAngle -= 360;
                } else if (fDeltaAngle < -180) {
                    fDeltaAngle += 360;
                }
                _angleSpeedometer.UpdateIncrement(fDeltaAngle);
                double fNewAngle = mRotateTransform.Angle + fDeltaAngle;
                // Keeps the manual angle within 0..360.
                if (fNewAngle < 0) {
                    fNewAngle += 360;
                } else if (fNewAngle > 360) {
                    fNewAngle -= 360;
                }
                mRotateTransform.Angle = fNewAngle;
                point = e.TouchContact.GetPosition(mCanvas);
                _fLastAngle = Math.Atan2((point.Y - this.Width / 2), (point.X - this.Height / 2));
            }
        }

        private void Spin(double fSpeed) {
            // The blurred bitmap is swapped back in storyboard_Completed or Stop.
            if (Math.Abs(fSpeed) > Params.sParams.SpinnerBlurThreshold) {
                mArrow.Source = mBlurredArrowBmp;
            }
            // Touches stay off after the spin; in this class only Show_Completed turns them back
            // on.
            IsHitTestVisible = false;
            double fCurrentAngle = mRotateTransform.Angle;
            while (fCurrentAngle > 360) fCurrentAngle -= 360;
            while (fCurrentAngle < -360) fCurrentAngle += 360;
            _AngleAnimation.From = fCurrentAngle;

            // The number of whole turns is the distance the speed would cover in 1.5 s, in turns:
            // at 720 deg/s that is round(720 * 1.5 / 360) = 3, so the arrow ends at 1080 +
            // FinalAngle.
            double iAngleModifier = Math.Round(fSpeed * _AngleAnimation.Duration.TimeSpan.TotalSeconds / 360);
            double fEndAngle = iAngleModifier * 360 + FinalAngle;
            // A backward flick gets one extra turn back; at -720 deg/s with FinalAngle 270 the end
            // is -1080 + 270 - 360 = -1170.
            if (fSpeed < 0) {
                fEndAngle -= 360;
            }

            _AngleAnimation.To = fEndAngle;
            _SpinAnimation.Begin();
        }

        private void NewResult() {
            // Next gives 0..MaxNumPlayers - 1; a repeat moves on to the next slot, so with four
            // players a repeated 3 becomes 0 and two results in a row always differ.
            int iNewValue = TableManager.Random.Next(Params.sParams.MaxNumPlayers);
            if (iNewValue == iResult) {
                iNewValue = (iNewValue + 1) % Params.sParams.MaxNumPlayers; ;
            }
            iResult = iNewValue;
        }

        void storyboard_Completed(object sender, EventArgs e) {
            mArrow.Source = mArrowBmp;
            // The pose returns to the plain slot angle instead of the accumulated multi-turn
            // value.
            mRotateTransform.Angle = FinalAngle;

            // Subscribers are notified before NewResult replaces iResult, so they get the slot the
            // arrow points at.
            if (SpinnerStopped != null) {
                SpinnerStopped(this, iResult);  // Inform the subscribers, if any, that the Spinner has stopped
            }

            NewResult();
        }

        public void Hide() {
            // Touches are cut at once; Dissolve_Completed collapses the control after the fade.
            IsHitTestVisible = false;
            _HideAnimation.Begin();
        }
        void Dissolve_Completed(object sender, EventArgs e) {
            Visibility = Visibility.Collapsed;
        }

        public void Show() {
            // The control becomes visible immediately, but touches return only when the fade-in
            // completes.
            _ShowAnimation.Begin();
            Visibility = Visibility.Visible;
        }
        void Show_Completed(object sender, EventArgs e) {
            IsHitTestVisible = true;
        }

        public void Stop() {
            // Stopping raises no event and keeps the current result for the next spin.
            _SpinAnimation.Stop();
            mArrow.Source = mArrowBmp;
            mRotateTransform.Angle = 0;
        }
    }
}
