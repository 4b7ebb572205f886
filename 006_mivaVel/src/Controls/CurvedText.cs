/*
 * Renders a text label into a bitmap bent by the CurvedEffect pixel shader and returns it stacked
 * above a copy rotated 180 degrees. RenderCurvedText drives the chain. RenderText draws the string
 * into a width×height bitmap, RenderCurve re-renders that bitmap through the shader, and the
 * curved result is placed twice in a grid with a drop shadow. Size, FontSize and the colors live
 * in fields that every render step reads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using mivaVel.Effects;
using mivaVel.Extensions;

namespace mivaVel.Controls
{
    public class CurvedText
    {
        /// <summary>
        /// Holds twice the public FontSize value, so the default 25 makes FontSize report 12.5
        /// while the TextBlock is drawn at 25.
        /// </summary>
        private double m_fontSize = 25;
        private int m_shadowSize = 100;
        private int m_width = 256;
        private int m_height = 128;
        private Color m_fontColor = Colors.White;
        private Color m_shadowColor = Colors.Black;

        public CurvedText() { }

        public int ShadowSize
        {
            get { return m_shadowSize; }
            set { m_shadowSize = value; }
        }

        public double FontSize
        {
            get { return m_fontSize/2; }
            // Doubles the value on the way in: setting 20 stores 40, the text is drawn at 40, and
            // the getter halves it back to 20.
            set { m_fontSize = value*2; }
        }

        public Color FontColor
        {
            get { return m_fontColor; }
            set { m_fontColor = value; }
        }

        public Color ShadowColor
        {
            get { return m_shadowColor; }
            set { m_shadowColor = value; }
        }

        public int Size
        {
            get { return m_width; }
            set 
            {             
                m_width = value;
                // Height is always half the width by integer division, so Size 256 gives 256×128
                // and Size 301 gives 301×150.
                m_height = value/2;
            }
        }

        protected BitmapSource RenderText(string label_text)
        {
            TextBlock tb = new TextBlock();
            tb.Text = label_text;
            tb.FontSize = m_fontSize;
            tb.Foreground = new SolidColorBrush(m_fontColor);

            double measured_text_width = tb.GetProbableWidth();
            double measured_text_height = tb.GetProbableHeight() + 2;

            TranslateTransform translate = new TranslateTransform();
            // Centers the text horizontally and puts its bottom one pixel above the bitmap's
            // bottom edge. With a 256×128 bitmap, text 100 wide and a measured height of 30 (32
            // after padding), X = 78 and Y = 95.
            translate.X = (m_width - measured_text_width)/2;
            translate.Y = m_height - measured_text_height - 1;

            ScaleTransform scale = new ScaleTransform();
            scale.ScaleY = 2;

            TransformGroup group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(translate);
            tb.RenderTransform = translate;
            // The translate offset is passed to GetBitmap along with the target size, so the
            // returned bitmap is m_width×m_height.
            return tb.GetBitmap(m_width, m_height,translate);
        }

        protected BitmapSource RenderCurve(BitmapSource bmpIn)
        {
            CurvedEffect curverEffect = new CurvedEffect();

            // The image is sized to the bitmap's dimensions so the shader works on the same pixel
            // area the text was drawn into, and the shaded result is captured back at that size.
            Image imgCouve = new Image();
            imgCouve.Width = m_width;
            imgCouve.Height = m_height;
            imgCouve.Effect = curverEffect;
            imgCouve.Source = bmpIn;

            return imgCouve.GetBitmap(m_width, m_height);
        }

        public BitmapSource RenderCurvedText(string label_text)
        {
            BitmapSource bmp = RenderText(label_text);

            BitmapSource bmpOut = RenderCurve(bmp);

            // Rotating 180 degrees about the bottom-center point (width/2, height) flips the image
            // both ways and moves it into the band from height to 2×height, directly below the
            // unrotated copy.
            RotateTransform rt = new RotateTransform();
            rt.Angle = 180;
            rt.CenterX = m_width / 2;
            rt.CenterY = m_height;

            // Overwrites the stored shadow size, so the blur radius here is always 12 and
            // ShadowSize reads 12 after any call.
            m_shadowSize = 12;

            // Zero direction and zero depth keep the shadow centered under the glyphs, so it
            // becomes a blurred halo in the shadow color. Both images share this one effect
            // instance.
            DropShadowEffect d = new DropShadowEffect();
            d.Direction = 0;
            d.ShadowDepth = 0;
            d.BlurRadius = m_shadowSize;
            d.Color = m_shadowColor;
            d.Opacity = 0.99;

            Image imgTop = new Image();
            imgTop.Width = m_width;
            imgTop.Height = m_height;
            imgTop.Source = bmpOut;
            imgTop.Effect = d;

            Image imgBot = new Image();
            imgBot.Width = m_width;
            imgBot.Height = m_height;
            imgBot.Source = bmpOut;
            imgBot.Effect = d;
            imgBot.RenderTransform = rt;

            Grid parentGrid = new Grid();
            parentGrid.Width = m_width;
            parentGrid.Height = m_height * 2;
            RowDefinition top = new RowDefinition();
            RowDefinition bottom = new RowDefinition();
            top.Height = GridLength.Auto;
            bottom.Height = GridLength.Auto;

            parentGrid.Children.Add(imgTop);
            parentGrid.Children.Add(imgBot);
            Grid.SetColumn(imgTop, 0);
            Grid.SetColumn(imgBot, 1);
            parentGrid.RowDefinitions.Add(top);
            parentGrid.RowDefinitions.Add(bottom);

            // The capture is 2×height tall so that it includes the rotated copy below the
            // original.
            return parentGrid.GetBitmap(m_width, m_height * 2);
        }
    }
}
