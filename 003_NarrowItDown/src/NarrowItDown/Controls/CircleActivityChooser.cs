/*
 * Arranges one round image button per label evenly around a circle on a square canvas and reports
 * a clicked button's index through OnItemSelected. SetData clears the canvas and rebuilds the
 * buttons, keeping button i paired with label i and image i. The click handler recovers that index
 * by searching mButtons for the sender. Show and Hide toggle the canvas's visibility, and Width
 * and Height return its fixed size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using mivaVel.Input;

namespace NarrowItDown.Controls
{
    public class CircleActivityChooser : ActivityChooserBase
    {
        Canvas mCanvas;
        BitmapImage[] mImages;
        string[] mLabels;
        mivaVel.Controls.RoundImageButton[] mButtons;
        bool mbUseSimpleTouchButton;
        /// <summary>
        /// Static, so the first constructed instance creates the brush and later instances reuse
        /// it.
        /// </summary>
        static Brush labelForeground;

        public CircleActivityChooser(bool bUseSimpleTouchButton)
        {
            mCanvas = new Canvas();

            mCanvas.Width = Params.sParams.CircleActivityChooserSize;
            mCanvas.Height = Params.sParams.CircleActivityChooserSize;

            mbUseSimpleTouchButton = bUseSimpleTouchButton;

            if (labelForeground == null)
                labelForeground = new SolidColorBrush( Params.sParams.ActivityChooserLabelColor );

        }

        override public UIElement Control
        {
            get { return mCanvas; }
        }

        override public void SetData(BitmapImage[] images, string[] labels)
        {
            mCanvas.Children.Clear();

            mImages = images;
            mLabels = labels;

            // The button count comes from the labels, so images needs at least as many entries.
            mButtons = new mivaVel.Controls.RoundImageButton[mLabels.Length];

            double fPos = 0.0;
            // The angle between neighbours. With 4 labels the step is π/2, and the buttons land at
            // the top, right, bottom and left, going clockwise because screen Y points down.
            double fStep = 2 * System.Math.PI / mLabels.Length;

            Point pt_centre = new Point();
            pt_centre.X = Params.sParams.CircleActivityChooserSize / 2;
            pt_centre.Y = pt_centre.X;

            for (int i = 0; i < mLabels.Length; i++)
            {

                mivaVel.Controls.RoundImageButton btn = new mivaVel.Controls.RoundImageButton();

                BitmapSource image = mImages[i];
                
                // A missing image falls back to the default icon.
                if (image == null)
                    image = new BitmapImage(NarrowItDown.Resources.ImageLibrary.DefaultIcon);

                btn.Text = mLabels[i];
                btn.Source = image;

                btn.Width = Params.sParams.ActivityChooserItemWidth;
                btn.Height = Params.sParams.ActivityChooserItemWidth;
              
                btn.Click += ActivityButton_Click;

                mCanvas.Children.Add(btn);

                mButtons[i] = btn;

				Point pt = new Point();
                // Sin and negative cosine start the first button at the top of the circle, whose
                // radius is half the canvas size.
                pt.X = System.Math.Sin(fPos) * Params.sParams.CircleActivityChooserSize * 0.5;
                pt.Y = -System.Math.Cos(fPos) * Params.sParams.CircleActivityChooserSize * 0.5;

                // Subtracting half the item width centres each button on its point on the circle
                // instead of placing its corner there.
                pt.X += pt_centre.X - (Params.sParams.ActivityChooserItemWidth/2);
                pt.Y += pt_centre.Y - (Params.sParams.ActivityChooserItemWidth/2);

                Canvas.SetLeft(btn, pt.X);
                Canvas.SetTop(btn, pt.Y);

                fPos += fStep;
            }
        }

        private void ActivityButton_Click(object sender, TouchContactEventArgs e)
        {
            for (int i = 0; i < mButtons.Length; i++)
            {
                // Reference comparison finds which button raised the click, and its position in
                // the array is the reported index.
                if (mButtons[i] == sender)
                {
                    OnItemSelected(i);
                    return;
                }
            }
        }

        public override void Show()
        {
            mCanvas.Visibility = Visibility.Visible;
        }

        public override void Hide()
        {
            mCanvas.Visibility = Visibility.Collapsed;
        }

        public override bool IsVisible
        {
            get { return (mCanvas.Visibility == Visibility.Visible);  }
        }

        public override double Width()
        {
            return mCanvas.Width;
        }

        public override double Height()
        {
            return mCanvas.Height;
        }
    }
}
