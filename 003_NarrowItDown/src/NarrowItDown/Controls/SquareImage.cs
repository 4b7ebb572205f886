/*
 * A StackPanel that letterboxes a bitmap into a square of side m_Size by placing the image between
 * two empty UserControls used as spacers. Recalculate chooses the layout from the bitmap's pixel
 * aspect ratio and sizes the image and both spacers. SetImage must come before SetSize, since
 * Recalculate reads the pixel size of the stored bitmap.
 */
namespace NarrowItDown.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    class SquareImage : StackPanel {

        double m_Size;

        UserControl m_Margin1;
        UserControl m_Margin2;
        BitmapSource m_BmpSource;
        Image m_Image;

        public SquareImage(double size) {
            m_Size = size;
            m_Margin1 = new UserControl();
            Children.Add(m_Margin1);
            m_Image = new Image();
            Children.Add(m_Image);
            m_Margin2 = new UserControl();
            Children.Add(m_Margin2);
            m_BmpSource = null;
        }

        public void SetImage(BitmapSource bitmapSource) {
            m_BmpSource = bitmapSource;
            m_Image.Source = m_BmpSource;
            Recalculate();
        }

        public Boolean HasImage {
            get {
                return !(m_BmpSource == null);
            }
        }


        public void SetSize(double size) {
            m_Size = size;
            Recalculate();
        }

        private void Recalculate() {

            // Width over height in pixels, for example 2 for a 200x100 bitmap.
            double pixelRatio = (double)m_BmpSource.PixelWidth / (double)m_BmpSource.PixelHeight;

            double marginSize = 0;
            double marginSizeOffset = 0;

            double imgW = 0;
            double imgH = 0;

            // Wide images stack vertically with spacers above and below; with m_Size 100 and ratio
            // 2, the image is 100x50 and each spacer is 100 wide and 25 tall.
            if (pixelRatio > 1) {
                Orientation = Orientation.Vertical;

                imgW = m_Size;
                imgH = m_Size / pixelRatio;

                marginSize = m_Size;

                marginSizeOffset = (m_Size - imgH) / 2;
            } else {
                // Tall or square images stack side by side; with ratio 0.5, the image is 50x100
                // and each spacer is 25 wide and 100 tall, while a square gives zero-width
                // spacers.
                Orientation = Orientation.Horizontal;

                imgH = m_Size;
                imgW = m_Size * pixelRatio;

                marginSizeOffset = m_Size;

                marginSize = (m_Size - imgW) / 2;
            }

            m_Image.Source = m_BmpSource;
            m_Image.Width = imgW;
            m_Image.Height = imgH;
            m_Margin1.Width = marginSize;
            m_Margin1.Height = marginSizeOffset;
            m_Margin2.Width = marginSize;
            m_Margin2.Height = marginSizeOffset;
        }
    }


}
