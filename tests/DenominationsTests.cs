using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using mivaVel.Denominations.Controls;
using mivaVel.Overlay;
using Xunit;

namespace Tests
{
    public class DenominationsTests
    {
        /// <summary>The size the piece takes on the table; it is drawn as one picture of that size.</summary>
        static (double, double) Shown(DraggableDenomination piece)
        {
            var picture = (BitmapSource)((ImageBrush)piece.Background).ImageSource;
            Assert.Equal((piece.ActualWidth, piece.ActualHeight), ((double)picture.PixelWidth, (double)picture.PixelHeight));
            return (piece.ActualWidth, piece.ActualHeight);
        }

        [Fact]
        public void CoinsAndBlocksShowOneOrAStackOfTheirValueAndClone() => Probe.App.Run(app =>
        {
            var coin = new DraggableDenomination(25, DenominationType.US);
            var stack = new DraggableDenomination(25, DenominationType.US, DenominationStyle.Collection);
            var block = new DraggableDenomination(25, DenominationType.Block);
            var bigBlock = new DraggableDenomination(25, DenominationType.Block, DenominationStyle.Collection);
            var moved = new DraggableDenomination(25, DenominationType.US, DenominationStyle.Single, AudioMode.File, "quarter.wav");
            moved.IsStayInBoundsEnabled = false;
            moved.TranslateTransform.X = 40;
            moved.RotateTransform.Angle = 90;
            var copy = (DraggableDenomination)((mivaVel.ICloneable)moved).Clone();
            foreach (var piece in new[] { coin, stack, block, bigBlock, copy })
            {
                piece.HorizontalAlignment = HorizontalAlignment.Left;
                piece.VerticalAlignment = VerticalAlignment.Top;
                app.Layout.Children.Add(piece);
            }
            Deployment.Current.Dispatcher.Run(50);

            // A quarter is 24.26 mm across at 3 px a mm, with 7 px for its shadow; a stack of three is a fifth taller.
            Assert.Equal((79.0, 79.0), Shown(coin));
            Assert.Equal((79.0, 94.0), Shown(stack));
            // 25 unit blocks of 30 px in rows of five; as a collection, one large block.
            Assert.Equal((150.0, 150.0), Shown(block));
            Assert.Equal((54.0, 54.0), Shown(bigBlock));

            // A copy is the same piece where the original was, with its audio and its bounds rule.
            Assert.Equal((25, DenominationType.US, DenominationStyle.Single), (copy.Value, copy.Type, copy.Style));
            Assert.Equal((79.0, 79.0), Shown(copy));
            Assert.Equal((40.0, 90.0), (copy.TranslateTransform.X, copy.RotateTransform.Angle));
            Assert.Equal((AudioMode.File, "quarter.wav"), (copy.AudioMode, copy.AudioContent));
            Assert.False(copy.IsStayInBoundsEnabled);
        });
    }
}
