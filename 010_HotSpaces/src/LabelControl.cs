/*
 * Builds a draggable label that shows text, an image or both over a layered rounded backdrop, and
 * reflects its region state visually. The constructor only creates the child elements; they are
 * assembled when the control loads, and an image arrives later through a ContentManager callback.
 * InRegion and OverRegion each reapply opacity and backdrop colour through Update, and Reset sends
 * the label back to its model position. Image labels keep a transparent backdrop until
 * SetBackDropColour shows it, and RemoveBackdrops hides it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using mivaVel.Controls;
using mivaVel.Content;
using mivaVel.Resources;
using JalriLia;

namespace HotSpaces
{
    public class LabelControl : DraggableBorder
    {
        #region TextBlock

        #region Constants

        private const int TEXT_BLOCK_FONT_SIZE = 30;

        private const int TEXT_BLOCK_MARGIN_LEFT = 10;
        private const int TEXT_BLOCK_MARGIN_TOP = 0;
        private const int TEXT_BLOCK_MARGIN_RIGHT = 10;
        private const int TEXT_BLOCK_MARGIN_BOTTOM = 0;

        /// <summary>
        /// The four rectangles form concentric rounded layers. The more negative a layer's margin,
        /// the further it spreads past the grid and the fainter it is, from -10 at 0.06 opacity
        /// down to -3 fully opaque.
        /// </summary>
        private const int RECTANGLE_1_MARGIN = -10;
        private const int RECTANGLE_1_RADIUS = 12;
        private const double RECTANGLE_1_OPACITY = 0.06;

        private const int RECTANGLE_2_MARGIN = -7;
        private const int RECTANGLE_2_RADIUS = 9;
        private const double RECTANGLE_2_OPACITY = 0.1;

        private const int RECTANGLE_3_MARGIN = -5;
        private const int RECTANGLE_3_RADIUS = 7;
        private const double RECTANGLE_3_OPACITY = 0.2;

        private const int RECTANGLE_4_MARGIN = -3;
        private const int RECTANGLE_4_RADIUS = 5;
        private const double RECTANGLE_4_OPACITY = 1;

        /// <summary>
        /// Applied to the backdrop grid in addition to each rectangle's own margin, so the
        /// outermost layer reaches 13 units past the label's content.
        /// </summary>
        private const int BACKDROP_MARGIN = -3;

        #endregion

        #region Members

        private Grid m_Grid;

        /// <summary>
        /// Holds the four backdrop rectangles. It is added to m_Grid before the image and the text
        /// so that it draws beneath them.
        /// </summary>
        private Grid m_BlockBackdrop;

        private TextBlock m_TextBlock;

        private TableImage m_Image;

        private Rectangle m_Rectangle1;
        private Rectangle m_Rectangle2;
        private Rectangle m_Rectangle3;
        private Rectangle m_Rectangle4;

        private LabelModel m_Model;

        private bool m_InRegion;

        private bool m_OverRegion;

        #endregion

        #region Properties

        public LabelModel Model
        {
            get
            {
                return m_Model;
            }
        }

        /// <summary>
        /// Assigning either flag always reruns Update, even when the value is unchanged, so opacity
        /// and backdrop colour follow at once.
        /// </summary>
        public bool InRegion
        {
            get
            {
                return m_InRegion;
            }
            set
            {
                m_InRegion = value;
                Update();
            }
        }

        public bool OverRegion
        {
            get
            {
                return m_OverRegion;
            }
            set
            {
                m_OverRegion = value;
                Update();
            }
        }

        public Point Center
        {
            get
            {
                // The label's position lives in the inherited TranslateTransform as its top-left
                // offset, so the center adds half the rendered size. For a 100 by 40 label
                // translated to (50, 20), Center is (100, 40).
                return new Point(TranslateTransform.X + ActualWidth / 2, TranslateTransform.Y + ActualHeight / 2);
            }
            set
            {
                // The setter inverts the getter. Before the first layout ActualWidth and
                // ActualHeight are 0, so the given center becomes the top-left offset.
                TranslateTransform.X = value.X - ActualWidth / 2;
                TranslateTransform.Y = value.Y - ActualHeight / 2;
            }
        }

        #endregion

        #region Constructor

        public LabelControl(LabelModel model)
        {
            m_Model = model;
            m_InRegion = false;
            m_OverRegion = false;

            IsFlickEnabled = true;
            IsRadialOrientEnabled = true;

            IsScaleEnabled = false;
            IsRNTEnabled = false;

            // Only m_Grid is attached here. The backdrop, image and text are created now but are
            // added and styled in LabelControl_Loaded.
            m_Grid = new Grid();
            Child = m_Grid;

            m_BlockBackdrop = new Grid();
            m_Rectangle1 = new Rectangle();
            m_Rectangle2 = new Rectangle();
            m_Rectangle3 = new Rectangle();
            m_Rectangle4 = new Rectangle();

            m_Image = new TableImage();
            m_TextBlock = new TextBlock();

            this.Loaded += new RoutedEventHandler(LabelControl_Loaded);
        }

        #endregion

        #region Initialization

        private void LabelControl_Loaded(System.Object sender, RoutedEventArgs e)
        {
            // The add order sets the stacking: backdrop at the bottom, image above it, text on
            // top.
            m_Grid.Children.Add(m_BlockBackdrop);
            m_Grid.Children.Add(m_Image);
            m_Grid.Children.Add(m_TextBlock);

            //deal w image
            Backdrop_Loaded();
            // Every label gets a backdrop. An image is then requested asynchronously and shown by
            // Image_Loaded once the ContentManager raises Loaded.
            if (m_Model.Image != null)
            {
                ContentManager imageContentManager = new ContentManager();
                imageContentManager.Loaded += new ContentEventHandler(Image_Loaded);
                imageContentManager.LoadImage(m_Model.Image);
            }

            //deal w text
            if (m_Model.Text != null)
            {
                Text_Loaded();
            }

            // Audio settings are copied from the model onto the inherited audio properties.
            AudioMode = m_Model.AudioMode;
            AudioContent = m_Model.AudioContent;

        }

        /// <summary>
        /// Sizes and stacks the four backdrop rectangles, then colours them by label kind. Image
        /// labels start fully transparent; text-only labels get black halos around a gray core with
        /// a gray outline.
        /// </summary>
        private void Backdrop_Loaded()
        {
            //make a skewmorphic backdrop
            m_Rectangle1.Margin = new Thickness(RECTANGLE_1_MARGIN);
            m_Rectangle1.RadiusX = RECTANGLE_1_RADIUS;
            m_Rectangle1.RadiusY = RECTANGLE_1_RADIUS;
            m_Rectangle1.Opacity = RECTANGLE_1_OPACITY;
            m_BlockBackdrop.Children.Add(m_Rectangle1);

            m_Rectangle2.Margin = new Thickness(RECTANGLE_2_MARGIN);
            m_Rectangle2.RadiusX = RECTANGLE_2_RADIUS;
            m_Rectangle2.RadiusY = RECTANGLE_2_RADIUS;
            m_Rectangle2.Opacity = RECTANGLE_2_OPACITY;
            m_BlockBackdrop.Children.Add(m_Rectangle2);

            m_Rectangle3.Margin = new Thickness(RECTANGLE_3_MARGIN);
            m_Rectangle3.RadiusX = RECTANGLE_3_RADIUS;
            m_Rectangle3.RadiusY = RECTANGLE_3_RADIUS;
            m_Rectangle3.Opacity = RECTANGLE_3_OPACITY;
            m_BlockBackdrop.Children.Add(m_Rectangle3);

            m_Rectangle4.Margin = new Thickness(RECTANGLE_4_MARGIN);
            m_Rectangle4.RadiusX = RECTANGLE_4_RADIUS;
            m_Rectangle4.RadiusY = RECTANGLE_4_RADIUS;
            m_Rectangle4.Opacity = RECTANGLE_4_OPACITY;
            m_BlockBackdrop.Children.Add(m_Rectangle4);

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

            m_BlockBackdrop.Margin = new Thickness(BACKDROP_MARGIN);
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
            // Content that is not a BitmapImage is replaced by the unsupported-content image. If
            // that is also null, the image element is left without a source.
            BitmapImage image = e.Content as BitmapImage;
            if (image == null)
            {
                image = ResourceHelper.UnsupportedContentImage;
                if (image == null)
                {
                    return;
                }
            }
            m_Image.Source = image;
        }

        /// <summary>
        /// Affects only image labels. It makes their backdrop visible and picks the core colour
        /// from OverRegion: orange when over a region and gray otherwise. Text labels are left
        /// alone because Update already colours them.
        /// </summary>
        public void SetBackDropColour()
        {
            if (m_Model.Image != null)
            {
                m_Rectangle1.Fill = new SolidColorBrush(Colors.Black);
                m_Rectangle2.Fill = new SolidColorBrush(Colors.Black);
                m_Rectangle3.Fill = new SolidColorBrush(Colors.Black);
                m_Rectangle4.Stroke = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));

                if (m_OverRegion)
                {
                    m_Rectangle4.Fill = new SolidColorBrush(Colors.Orange);
                }
                else
                {
                    m_Rectangle4.Fill = new SolidColorBrush(Colors.Gray);
                }
            }
        }

        /// <summary>
        /// Undoes SetBackDropColour for image labels, also clearing the outline stroke. Text labels
        /// keep their backdrop.
        /// </summary>
        public void RemoveBackdrops()
        {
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

        #region Interface

        /// <summary>
        /// Clears both flags without going through the setters, so Update runs only once. It then
        /// raises the label's z-order and animates it back over 500 ms using the class's
        /// acceleration and deceleration ratios.
        /// </summary>
        public void Reset()
        {
            m_InRegion = false;
            m_OverRegion = false;
            Update();
            AssignNextZIndex();
            // The model position is treated as the label's center, so half the rendered size is
            // subtracted to get the translate offset the animation targets.
            double x = m_Model.Position.X - this.ActualWidth / 2;
            double y = m_Model.Position.Y - this.ActualHeight / 2;
            AnimateTranslate(x, y, ACCELERATION, DECELERATION, TimeSpan.FromMilliseconds(DURATION));
        }

        /// <summary>
        /// Dims the label to 0.7 opacity while InRegion is set and restores 1.0 otherwise. The
        /// orange or gray core is applied only to text labels, so an image label's core changes
        /// only when SetBackDropColour is called again.
        /// </summary>
        private void Update()
        {
            const double NOT_IN_REGION_OPACITY = 1.0;
            const double IN_REGION_OPACITY = 0.7;

            if (m_InRegion)
            {
                this.Opacity = IN_REGION_OPACITY;
            }
            else
            {
                this.Opacity = NOT_IN_REGION_OPACITY;
            }

            if (m_OverRegion)
            {
                if (m_Model.Image == null)
                {
                    m_Rectangle4.Fill = new SolidColorBrush(Colors.Orange);
                }
            }
            else
            {
                if (m_Model.Image == null)
                {
                    m_Rectangle4.Fill = new SolidColorBrush(Colors.Gray);
                }
            }
        }

        #endregion

        #endregion

        #region ScaleTransform

        #region Constants

        /// <summary>
        /// Used by the AnimateTranslate call in Reset; DURATION is in milliseconds.
        /// </summary>
        private const double ACCELERATION = 0.1;
        private const double DECELERATION = 0.9;
        private const int DURATION = 500;

        #endregion

        #region Methods

        public void SetScaleTransform(double scaleX, double scaleY)
        {
            ScaleTransform.ScaleX = scaleX;
            ScaleTransform.ScaleY = scaleY;
        }

        #endregion

        #endregion
    }
}
