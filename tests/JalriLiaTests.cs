/*
 * Tests two parts of JalriLia: the TableImage control, given bitmaps of known size and one
 * unreadable stream under an ImageReveal app, and TTSUtility, whose currency rewriting is checked
 * amount by amount and inside running text. The image test attaches Deployment.Current.Dispatcher
 * and runs it until the ImageFailed handler has fired, and only then reads sizes and Stretch
 * values.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JalriLia;
using Xunit;

namespace Tests
{
    public class JalriLiaTests
    {
        /// <summary>
        /// Adds a 400 by 300 TableImage to the root, showing a bitmap read from the stream. A
        /// Stretch is set only when one is given, so the other images keep the control's own
        /// default.
        /// </summary>
        static TableImage Show(Grid root, Stream stream, Stretch? stretch = null)
        {
            var image = new TableImage { Width = 400, Height = 300 };
            if (stretch.HasValue) image.Stretch = stretch.Value;
            var bitmap = new BitmapImage();
            bitmap.SetSource(stream);
            image.Source = bitmap;
            root.Children.Add(image);
            return image;
        }

        [Fact]
        public void TableImageFitsItsImageAndPassesImageFailedOn()
        {
            var dispatcher = Deployment.Current.Dispatcher;
            dispatcher.Attach();
            var app = new ImageReveal.App();
            var root = new Grid();
            app.RootVisual = root;
            var wide = Show(root, Png.Stream(100, 50));
            var fixedFill = Show(root, Png.Stream(100, 50), Stretch.Fill);
            var broken = Show(root, new MemoryStream(new byte[] { 1, 2, 3 }));
            ExceptionRoutedEventArgs failed = null;
            broken.ImageFailed += (s, e) => failed = e;

            Assert.True(dispatcher.RunUntil(() => failed != null, 3000));
            dispatcher.Run(50);

            // Smaller than the control: it grows to fill it, keeping its shape.
            var inner = (Image)wide.FindName("mainImage");
            Assert.Equal(Stretch.Uniform, wide.Stretch);
            // The 100 by 50 bitmap scales by the lesser of 400/100 = 4 and 300/50 = 6, which is 4,
            // giving 400 by 200.
            Assert.Equal(new Size(400, 200), new Size(inner.ActualWidth, inner.ActualHeight));
            // A Stretch that the caller set is kept.
            Assert.Equal(Stretch.Fill, fixedFill.Stretch);
            Assert.NotNull(failed.ErrorException);
        }

        [Fact]
        public void TtsRewritesTheCurrencyAmountsItKnows()
        {
            Assert.Equal("12 euro and 50 cent", TTSUtility.GetTTSFriendlyString("", "12,50 €"));
            Assert.Equal("50 cent", TTSUtility.GetTTSFriendlyString("", "0,50€"));
            Assert.Equal("1 real and 1 centavo", TTSUtility.GetTTSFriendlyString("", "R$ 1,01"));
            Assert.Equal("5 rubles", TTSUtility.GetTTSFriendlyString("", "5,00р."));
            Assert.Equal("12 yuan 5 fen", TTSUtility.GetTTSFriendlyString("", "￥12.05"));
            Assert.Equal("0 yuan", TTSUtility.GetTTSFriendlyString("", "¥0.00"));
            // A dollar sign is read as pesos only for Mexico.
            Assert.Equal("$ 3.50", TTSUtility.GetTTSFriendlyString("", "$ 3.50"));

            int changes = 0;
            // With MXN the $ amount becomes pesos, and ¥0.30 turns into 3 jiao, while ¥0.00 above
            // kept 0 yuan. All five amounts count, so changes ends at 5.
            string text = TTSUtility.ReplaceCurrencyValuesWithTTSFriendlyString("MXN",
                "12,50 € to pay $ 3.50, R$ 2,00, 100,50р. or ¥0.30.", ref changes);
            Assert.Equal("12 euro and 50 cent to pay 3 pesos and 50 centavos, 2 reais, 100 rubles and 50 kopeks or 3 jiao.", text);
            Assert.Equal(5, changes);
        }

        [Fact]
        public void TtsKeepsTheTextAroundEachAmount()
        {
            // The space before an amount stays, and a shorter amount inside a longer one is not rewritten.
            Assert.Equal("Pay 12 euro and 50 cent now",
                TTSUtility.ReplaceCurrencyValuesWithTTSFriendlyString("", "Pay 12,50 € now"));
            // Here 1,50р. is also the tail of 11,50р., and each amount is rewritten once, not
            // twice.
            Assert.Equal("1 ruble and 50 kopeks or 11 rubles and 50 kopeks",
                TTSUtility.ReplaceCurrencyValuesWithTTSFriendlyString("", "1,50р. or 11,50р."));
            // Only the ruble sign becomes a Latin p; the same Cyrillic letter in a word stays.
            Assert.Equal("Сыр 1 ruble and 50 kopeks", TTSUtility.ReplaceCurrencyValuesWithTTSFriendlyString("", "Сыр 1,50р."));
        }
    }
}
