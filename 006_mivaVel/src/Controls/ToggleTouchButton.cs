/*
 * A touch button that flips between off and on each time it is clicked. It has two modes, chosen
 * by constructor. One swaps background brushes built from image bytes. The other swaps text
 * content. The null and empty checks let each mode ignore the state the other mode leaves unset.
 */
namespace mivaVel.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using mivaVel.Input;
    using mivaVel.Extensions;

    public class ToggleTouchButton : TouchButton
    {
        private bool isOn;

        private string mTextOn;
        private string mTextOff;

        protected Brush mBGOffBrush;
        protected Brush mBGOnBrush;

        public ToggleTouchButton(byte[] bgOff, byte[] bgOn)
            : base()
        {
            this.isOn = false;

            // Each byte array is turned into a brush by Extensions.BrushFromBitmap; the button
            // starts with the off brush.
            mBGOffBrush = Extensions.BrushFromBitmap(bgOff);
            mBGOnBrush = Extensions.BrushFromBitmap(bgOn);

            this.Background = mBGOffBrush;
        }

        public ToggleTouchButton(string textOff, string textOn)
            : base()
        {
            this.isOn = false;

            mTextOff = textOff;
            mTextOn = textOn;

            this.Content = mTextOff;
        }

        protected override void OnClick()
        {
            // The state is flipped before base.OnClick raises Click, so handlers reading IsOn see
            // the new value.
            this.isOn = !this.isOn;
            base.OnClick();

            // The visuals are updated after the Click handlers have run.
            if (this.isOn)
            {
                if (mBGOnBrush != null)
                {
                    this.Background = mBGOnBrush;
                }

                if (!String.IsNullOrEmpty(mTextOn))
                {
                    this.Content = mTextOn;
                }
            }
            else
            {
                if (mBGOffBrush != null)
                {
                    this.Background = mBGOffBrush;
                }

                if (!String.IsNullOrEmpty(mTextOff))
                {
                    this.Content = mTextOff;
                }
            }
        }

        public bool IsOn { get { return this.isOn; } }

        /// <summary>
        /// Sets the off state without raising Click; only the off background is reapplied.
        /// </summary>
        public void Reset()
        {
            this.isOn = false;
            if (mBGOffBrush != null)
            {
                this.Background = mBGOffBrush;
            }
        }

    }
}
