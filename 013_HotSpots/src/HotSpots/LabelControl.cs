/*
 * A draggable, flickable card that shows one label model's text or image over a layered rounded
 * backdrop. The constructor only sets flags and creates the child elements. Their content is
 * filled in when the control raises Loaded, and images arrive later through an asynchronous
 * ContentManager load. HotSpotsManager drives the card: SetBackDropColour on touch, Lock when it
 * is dropped on target, RemoveBackdrops when it is not, and Reset to send it back to its start
 * point. Locked is true only between a Lock call and the next Reset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using mivaVel.Resources;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Input;
using mivaVel.Table;
using JalriLia;

namespace HotSpots
{
    /// <summary>
    /// This control is the movable label object 
    /// </summary>
    public class LabelControl : DraggableBorder
    {
        #region Private

        #region Constants

        /// <summary>
        /// Passed, with DURATION in milliseconds, to AnimateTranslate in Reset.
        /// </summary>
        private const double ACCELERATION = .1;
        private const double DECELERATION = .9;
        private const int DURATION = 500;

        /// <summary>
        /// Lock dims the label to LOCKED_OPACITY, and Reset restores UNLOCKED_OPACITY.
        /// </summary>
        private const double UNLOCKED_OPACITY = 1.0;
        private const double LOCKED_OPACITY = .7;

        private const int TEXT_BLOCK_FONT_SIZE = 30;
        private const int TEXT_BLOCK_MARGIN_LEFT = 10;
        private const int TEXT_BLOCK_MARGIN_TOP = 0;
        private const int TEXT_BLOCK_MARGIN_RIGHT = 10;
        private const int TEXT_BLOCK_MARGIN_BOTTOM = 0;

        /// <summary>
        /// Four stacked rounded rectangles. Their margins get less negative and their opacity rises
        /// from the outermost (-10, 0.06) to the innermost (-3, 1.0), so the faint outer layers
        /// form a soft dark edge around the solid gray fourth plate.
        /// </summary>
        private const int RECTANGLE_1_MARGIN = -10;
        private const int RECTANGLE_1_RADIUS = 12;
        private const double RECTANGLE_1_OPACITY = .06;
        private const int RECTANGLE_2_MARGIN = -7;
        private const int RECTANGLE_2_RADIUS = 9;
        private const double RECTANGLE_2_OPACITY = .1;
        private const int RECTANGLE_3_MARGIN = -5;
        private const int RECTANGLE_3_RADIUS = 7;
        private const double RECTANGLE_3_OPACITY = .2;
        private const int RECTANGLE_4_MARGIN = -3;
        private const int RECTANGLE_4_RADIUS = 5;
        private const double RECTANGLE_4_OPACITY = 1.0;


        private const int BACKDROP_MARGIN = -3;

        #endregion

        private Grid m_Grid;
        private Grid m_BlockBackdrop;
        private TextBlock m_TextBlock;
        private TableImage m_Image;
        private Rectangle m_Rectangle1;
        private Rectangle m_Rectangle2;
        private Rectangle m_Rectangle3;
        private Rectangle m_Rectangle4;
        private LabelModel m_Model;
        /// <summary>
        /// Set only by Lock and cleared by Reset. HotSpotsManager reads it to decide whether every
        /// label is placed.
        /// </summary>
        private bool m_Locked;

        #endregion

        #region Public

        #region Properties


        public LabelModel Model
        {
            get { return m_Model; }
        }

        public bool Locked
        {
            get { return m_Locked; }
        }

        public Point Center
        {
            // The centre is the translated top-left corner plus half the rendered size: X 100 with
            // ActualWidth 80 gives 140. ActualWidth and ActualHeight are 0 before layout, so until
            // then the getter and setter treat the top-left corner as the centre.
            get { return new Point(TranslateTransform.X + ActualWidth / 2, TranslateTransform.Y + ActualHeight / 2); }
            set
            {
                TranslateTransform.X = value.X - ActualWidth / 2;
                TranslateTransform.Y = value.Y - ActualHeight / 2;
            }
        }

        #endregion

	   public void SetScaleTransform(double scaleX, double scaleY)
        {
            // Sets the base class's ScaleTransform. HotSpotsManager passes the same factors to
            // each HotSpotControl.
            ScaleTransform.ScaleX = scaleX;
            ScaleTransform.ScaleY = scaleY;
        }

	#endregion

        #region Constructor

        public LabelControl(LabelModel model)
        {
            this.m_Model = model;
            this.m_Locked = false;

            IsFlickEnabled = true;
            IsRadialOrientEnabled = true;
            IsScaleEnabled = false;
            IsRNTEnabled = false;

            m_Grid = new Grid();
            Child = m_Grid;

            m_BlockBackdrop = new Grid();

            m_Rectangle1 = new Rectangle();
            m_Rectangle2 = new Rectangle();
            m_Rectangle3 = new Rectangle();
            m_Rectangle4 = new Rectangle();
            m_Image = new TableImage();
            m_TextBlock = new TextBlock();

            // Building the visual tree waits for Loaded; until then the grid is empty and the
            // model has not been read.
            this.Loaded += LabelControl_Loaded;
        }

        #endregion

        #region Loaders

        private void LabelControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Child order sets drawing order: the backdrop at the back, then the image, then the
            // text on top.
            m_Grid.Children.Add(m_BlockBackdrop);

            m_Grid.Children.Add(m_Image);
            m_Grid.Children.Add(m_TextBlock);

            Backdrop_Loaded();

            if (m_Model.Image != null)
            {
                ContentManager imageLoader = new ContentManager();
                imageLoader.Loaded += Image_Loaded;
                imageLoader.LoadImage(m_Model.Image);
            }

            if (m_Model.Text != null)
            {
                Text_Loaded();
            }

            AudioMode = m_Model.AudioMode;
            AudioContent = m_Model.AudioContent;
        }

        private void Backdrop_Loaded()
        {
            m_Rectangle1.Margin = new System.Windows.Thickness(RECTANGLE_1_MARGIN);
            m_Rectangle1.Fill = new SolidColorBrush(Colors.Black);
            m_Rectangle1.RadiusX = RECTANGLE_1_RADIUS;
            m_Rectangle1.RadiusY = RECTANGLE_1_RADIUS;
            m_Rectangle1.Opacity = RECTANGLE_1_OPACITY;
            m_BlockBackdrop.Children.Add(m_Rectangle1);

            m_Rectangle2.Margin = new System.Windows.Thickness(RECTANGLE_2_MARGIN);
            m_Rectangle2.Fill = new SolidColorBrush(Colors.Black);
            m_Rectangle2.RadiusX = RECTANGLE_2_RADIUS;
            m_Rectangle2.RadiusY = RECTANGLE_2_RADIUS;
            m_Rectangle2.Opacity = RECTANGLE_2_OPACITY;
            m_BlockBackdrop.Children.Add(m_Rectangle2);

            m_Rectangle3.Margin = new System.Windows.Thickness(RECTANGLE_3_MARGIN);
            m_Rectangle3.Fill = new SolidColorBrush(Colors.Black);
            m_Rectangle3.RadiusX = RECTANGLE_3_RADIUS;
            m_Rectangle3.RadiusY = RECTANGLE_3_RADIUS;
            m_Rectangle3.Opacity = RECTANGLE_3_OPACITY;
            m_BlockBackdrop.Children.Add(m_Rectangle3);

            m_Rectangle4.Margin = new System.Windows.Thickness(RECTANGLE_4_MARGIN);
            m_Rectangle4.Fill = new SolidColorBrush(Colors.Gray);
            m_Rectangle4.RadiusX = RECTANGLE_4_RADIUS;
            m_Rectangle4.RadiusY = RECTANGLE_4_RADIUS;
            m_Rectangle4.Opacity = RECTANGLE_4_OPACITY;
            m_Rectangle4.Stroke = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));
            m_BlockBackdrop.Children.Add(m_Rectangle4);

            // Image labels start with every layer transparent, so only the picture shows until
            // touched. Text labels keep the black layers and the gray plate behind their white
            // text.
            if (m_Model.Image != null)
            {
                m_Rectangle1.Fill = new SolidColorBrush(Colors.Transparent);
                m_Rectangle2.Fill = new SolidColorBrush(Colors.Transparent);
                m_Rectangle3.Fill = new SolidColorBrush(Colors.Transparent);

                m_Rectangle4.Fill = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                m_Rectangle1.Fill = new SolidColorBrush(Colors.Black);
                m_Rectangle2.Fill = new SolidColorBrush(Colors.Black);
                m_Rectangle3.Fill = new SolidColorBrush(Colors.Black);

                m_Rectangle4.Fill = new SolidColorBrush(Colors.Gray);
                m_Rectangle4.Stroke = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));
            }

            m_BlockBackdrop.Margin = new System.Windows.Thickness(BACKDROP_MARGIN);
        }

        private void Text_Loaded()
        {
            m_TextBlock.Text = m_Model.Text;

            m_TextBlock.Foreground = new SolidColorBrush(Colors.White);
            m_TextBlock.FontSize = TEXT_BLOCK_FONT_SIZE;

            m_TextBlock.Margin = new Thickness(TEXT_BLOCK_MARGIN_LEFT, TEXT_BLOCK_MARGIN_TOP, TEXT_BLOCK_MARGIN_RIGHT, TEXT_BLOCK_MARGIN_BOTTOM);
        }

        private void Image_Loaded(object sender, ContentEventArgs e)
        {
            BitmapImage imageSource = e.Content as BitmapImage;
            if (imageSource == null)
            {
                // Content that is not a BitmapImage is replaced by the shared unsupported-content
                // image. If that is also null, the image stays empty.
                imageSource = ResourceHelper.UnsupportedContentImage;

                if (imageSource == null)
                {
                    return;
                }
            }

            m_Image.Source = imageSource;

            m_Image.Stretch = Stretch.Uniform;
            // The image is sized to its native pixel dimensions.
            m_Image.Height = imageSource.PixelHeight;
            m_Image.Width = imageSource.PixelWidth;
        }

        public void SetBackDropColour()
        {
            // Only image labels change: the black layers, the gray plate and its stroke come back
            // while the label is touched or moved. Text labels already show them.
            if (m_Model.Image != null)
            {
                m_Rectangle1.Fill = new SolidColorBrush(Colors.Black);
                m_Rectangle2.Fill = new SolidColorBrush(Colors.Black);
                m_Rectangle3.Fill = new SolidColorBrush(Colors.Black);

                m_Rectangle4.Stroke = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));
                m_Rectangle4.Fill =  new SolidColorBrush(Colors.Gray);
            }
        }

        /// <summary>
        /// Removes the highlighting behind image labels
        /// </summary>
        public void RemoveBackdrops()
        {
            // Undoes SetBackDropColour and also clears the plate's stroke, which the initial setup
            // leaves gray.
            if (m_Model.Image != null)
            {
                m_Rectangle1.Fill = new SolidColorBrush(Colors.Transparent);
                m_Rectangle2.Fill = new SolidColorBrush(Colors.Transparent);
                m_Rectangle3.Fill = new SolidColorBrush(Colors.Transparent);

                m_Rectangle4.Fill = new SolidColorBrush(Colors.Transparent);
                m_Rectangle4.Stroke = new SolidColorBrush(Colors.Transparent);
            }
        }

        #endregion

        #region Methods

        public void Lock()
        {
            // Orange marks a placed label. Turning off hit testing stops further drags, so a
            // locked label stays where it is until Reset.
            m_Rectangle4.Fill = new SolidColorBrush(Colors.Orange);


            this.Opacity = LOCKED_OPACITY;
            m_Locked = true;
            IsHitTestVisible = false;

            // ResetZIndex comes from the base class and runs before the snap that puts the centre
            // exactly on End, at whatever distance within the threshold the label stopped.
            ResetZIndex();

            Center = m_Model.End;
        }

        public void Reset()
        {
            IsHitTestVisible = true;
            m_Locked = false;
            this.Opacity = UNLOCKED_OPACITY;
            // The plate goes back to gray for both kinds of label, so an image label's plate shows
            // again after Reset.
            m_Rectangle4.Fill = new SolidColorBrush(Colors.Gray);

            AssignNextZIndex();

            double gotoX;
            double gotoY;

            // Subtracting half the size makes the centre, not the corner, land on Start: Start
            // (300, 200) with a 100 by 40 card targets (250, 180).
            gotoX = m_Model.Start.X - ActualWidth / 2;
            gotoY = m_Model.Start.Y - ActualHeight / 2;

            AnimateTranslate(gotoX, gotoY, ACCELERATION, DECELERATION, TimeSpan.FromMilliseconds(DURATION));
        }

        #endregion
    }
}
