/*
 * A draggable bordered card that shows a label centred in a square text block of the card size,
 * with an empty spacer before it in a horizontal stack. The spacer's height follows the card's
 * height. Any touch down on the card raises TouchDownEOG with the card as sender.
 */
using System.Windows;
using System.Windows.Controls;
using mivaVel.Input;

namespace NarrowItDown.Controls
{
    class EOG : mivaVel.Controls.DraggableBorder
    {
        public event TouchDownHandler TouchDownEOG;

        StackPanel mStack;
        UserControl mSeparator;
        TextBlock mBlock;

        public EOG( string label )
        {
            mStack = new StackPanel();
            mStack.Orientation = Orientation.Horizontal;

			mSeparator = new UserControl();
            mStack.Children.Add(mSeparator);

            mBlock = new TextBlock();
            mBlock.Width = Params.sParams.ImageCardSize;
            mBlock.Height = Params.sParams.ImageCardSize;
            mBlock.FontSize = Params.sParams.TextCardFontSize;
            mBlock.FontWeight = Params.sParams.TextCardFontWeight;
            mBlock.Text = label;

            mBlock.TextAlignment = TextAlignment.Center;
            mBlock.TextWrapping = TextWrapping.Wrap;
            mBlock.VerticalAlignment = VerticalAlignment.Center;

            mStack.Children.Add(mBlock);

            this.Child = mStack;

            TouchInputManager.AddTouchContactDownHandler(this, Contact_TouchDown);
            this.SizeChanged += EOG_SizeChanged;
        }

        void EOG_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The spacer is a fraction of the card's height. For example, a height of 200 and a
            // spacer size of 0.1 give 20.
            mSeparator.Height = e.NewSize.Height * Params.sParams.EOG_LabelSpacerSize;
        }

        void Contact_TouchDown(object sender, TouchContactEventArgs e)
        {
            if (TouchDownEOG != null)
            {
                // No event data is passed; handlers tell cards apart by sender.
                TouchDownEOG(this);
            }
        }

        public delegate void TouchDownHandler(object sender);
    }
}
