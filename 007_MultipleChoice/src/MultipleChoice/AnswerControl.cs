using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using JalriLia;
using System;
using System.Windows.Media.Effects;
using mivaVel.Content;


namespace MultipleChoice {
    /// <summary>
    /// Draggable answer piece showing either the model's image or, when there is none, a coloured
    /// drop with the answer text over it; docked copies reuse it through DockedAnswerControl.
    /// </summary>
    public class AnswerControl : mivaVel.Controls.DraggableBorder {

        #region constants
        /// <summary>
        /// Not const so a subclass can shrink them; DockedAnswerControl sets 64 in its constructor,
        /// before Loaded runs and reads them.
        /// </summary>
        protected int WIDTH = 128;
        protected int HEIGHT = 128;
        // acceleration
        private const double ACCELERATION = 0.1;
        // deceleration
        private const double DECELERATION = 0.9;
        // half a second is a nice runtime for the reset
        private const int DURATION = 500;
        // number of different images for drops (since there are 6, we can assume that
        // there will be six colors)
        private const int DROP_IMAGE_COUNT = 6;
        //margins around the text
        protected double ANSWERTEXT_MARGIN = 10.0;
        //text's initial font size
        protected double ANSWERTEXT_FONT_SIZE_LARGE = 18.0;
        //font size after resizing, if needed, for fitting within image
        protected double ANSWERTEXT_FONT_SIZE_SMALL = 16.0;

        #endregion

        #region member_variables

        protected bool m_IsDocked;
        private int m_ID;
        private AnswerModel m_Model;
        private int m_Color;
        private Point m_Origin;
        private BitmapImage m_Image; // The drop image
        private TableImage m_ImageControl;
        private TextBlock m_TextBlock; // The text displayed in the drop
        private Grid m_LayoutRoot;
        #endregion

        #region properties

        /// <summary>
        /// Get the unique ID of this answer control. This ID corresponds to the 1-based 
        /// index of this item in the model. It MUST match the model index.
        /// </summary>
        public int ID {
            get { return m_ID; }
        }

        /// <summary>
        /// Get the model of this answer control.
        /// </summary>
        public AnswerModel Model {
            get { return m_Model; }
        }

        /// <summary>
        /// Get the color of this answer control.
        /// </summary>
        public int Color {
            get { return m_Color; }
        }

        /// <summary>
        /// Get or set the center point of the rectangle.
        /// </summary>
        public Point Center {
            get {
                // TranslateTransform holds the top-left corner, so the centre adds half the size;
                // e.g. X=100 and ActualWidth=128 gives centre X 164.
                return new Point(TranslateTransform.X + (ActualWidth / 2.0), TranslateTransform.Y +
                    (ActualHeight / 2.0));
            }
            set {
                // Inverse of the getter; before layout ActualWidth is 0, so the point is taken as
                // the top-left corner.
                TranslateTransform.X = value.X - (ActualWidth / 2.0);
                TranslateTransform.Y = value.Y - (ActualHeight / 2.0);
            }
        }

        /// <summary>
        /// Get the origin point for this drop.
        /// </summary>
        public Point Origin {
            get { return m_Origin; }
            set {
                // Stored as a top-left corner so Reset can pass it straight to AnimateTranslate;
                // like Center, it needs the control to be laid out first.
                m_Origin = new Point(value.X - (ActualWidth / 2.0), value.Y - (ActualHeight / 2.0));
            }
        }

        /// <summary>
        /// Get the actual image this control uses.
        /// </summary>
        public BitmapImage Image {
            get { return m_Image; }
        }

        #endregion

        /// <summary>
        /// The id must equal the 1-based model index; color picks the fallback drop image by modulo
        /// 6.
        /// </summary>
        public AnswerControl(int id, AnswerModel model, int color)
        {
            m_ID = id;
            m_Model = model;
            m_Color = color;

            // Answers can be dragged and oriented toward the user but keep their size and angle.
            IsScaleEnabled = false;
            IsRotateEnabled = false;
            IsTouchBounceEnabled = true;
            IsRadialOrientEnabled = true;
            
            m_LayoutRoot = new Grid();
            Content = m_LayoutRoot;
            // Children are built on Loaded so that a subclass's constructor has already set sizes
            // and font values.
            Loaded += AnswerControl_Loaded;
        }

        private void AnswerControl_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Must run before the loader and Text_Loaded, which both write to the controls it
            // creates.
            AddTextAndImageControlsInUI();

            mivaVel.Content.ContentManager imageLoader = new mivaVel.Content.ContentManager();
            imageLoader.Loaded += Image_Loaded;
            // A null image path becomes an empty string so the loader is still called and
            // Image_Loaded still fires, giving the drop fallback.
            string imagePath = m_Model.Image == null ? string.Empty : m_Model.Image;
            imageLoader.LoadImage(imagePath);

            AudioMode = m_Model.AudioMode;
            AudioContent = m_Model.AudioContent;
        }

        private void Image_Loaded(object sender, ContentEventArgs e)
        {
            // WIDTH is read here, after construction, so a docked control gets 64.
            Width = WIDTH;
            m_Image = e.Content as BitmapImage;
            if(m_Image == null)
            { // There is no image in the model, so we have to use a gumdrop.
                // Any color maps into 0..5; e.g. color 7 gives index 1 and Drop2. A negative color
                // gives a negative index and falls to the default, Drop1.
                int index = m_Color % DROP_IMAGE_COUNT;
                switch(index)
                {
                    case 1:
                        m_Image = new BitmapImage(MultipleChoice.Resources.ImageLibrary.Gumdrops.Drop2);
                        break;
                    case 2:
                        m_Image = new BitmapImage(MultipleChoice.Resources.ImageLibrary.Gumdrops.Drop3);
                        break;
                    case 3:
                        m_Image = new BitmapImage(MultipleChoice.Resources.ImageLibrary.Gumdrops.Drop4);
                        break;
                    case 4:
                        m_Image = new BitmapImage(MultipleChoice.Resources.ImageLibrary.Gumdrops.Drop5);
                        break;
                    case 5:
                        m_Image = new BitmapImage(MultipleChoice.Resources.ImageLibrary.Gumdrops.Drop6);
                        break;
                    case 0:
                    default:
                        m_Image = new BitmapImage(MultipleChoice.Resources.ImageLibrary.Gumdrops.Drop1);
                        break;
                }
            }

            //make the image 128x128 if it's not a docked answer control
            if (!m_IsDocked)
            {
                // Docked controls skip this and keep the 64x64 size set on the control itself.
                m_ImageControl.Height = HEIGHT;
                m_ImageControl.Width = WIDTH;
            }

            //else height and width will be set by extending class
            
            m_ImageControl.Source = m_Image;
            m_ImageControl.Stretch = Stretch.Uniform;
        }

        private void Text_Loaded()
        {
            // A missing text leaves the block empty, which is the case for image-only answers.
            if (m_Model.Text != null)
            {
                m_TextBlock.Text = m_Model.Text;
            }
        }

        private void AddTextAndImageControlsInUI()
        {
            m_ImageControl = new TableImage();
            m_LayoutRoot.Children.Add(m_ImageControl);

            m_TextBlock = new TextBlock();
            // Margin and font sizes come from fields so docked controls get their smaller values.
            m_TextBlock.Margin = new Thickness(ANSWERTEXT_MARGIN);
            m_TextBlock.Foreground = new SolidColorBrush(Colors.White);
            m_TextBlock.FontSize = ANSWERTEXT_FONT_SIZE_LARGE;
            m_TextBlock.TextAlignment = TextAlignment.Center;
            m_TextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            m_TextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            m_TextBlock.Effect = new DropShadowEffect();

            // Measured with its text: an answer wider than the control gets the small font.
            Text_Loaded();
            m_TextBlock.Measure(new Size(double.MaxValue, double.MaxValue));

            if(m_TextBlock.DesiredSize.Width > WIDTH)
                m_TextBlock.FontSize = ANSWERTEXT_FONT_SIZE_SMALL;

            m_TextBlock.TextWrapping = TextWrapping.Wrap;
            // Text stays hidden until ShowText, which Reset and the docked subclass call.
            m_TextBlock.Visibility = Visibility.Collapsed;
            m_LayoutRoot.Children.Add(m_TextBlock);
        }

        protected void ShowText()
        {
            m_TextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// When this drop is used incorrectly, it should flend back at the bottom of the
        /// publishing area. This is the function that accomplishes that.
        /// </summary>
        public void Reset()
        {
            // Text is shown before the control becomes visible and animates home to Origin over
            // 500 ms.
            ShowText();

            // Set new visibility.
            Visibility = Visibility.Visible;

            // Assign a new z-index.
            AssignNextZIndex();

            // Translate back to origin.
            AnimateTranslate(m_Origin.X, m_Origin.Y, ACCELERATION, DECELERATION,
                TimeSpan.FromMilliseconds(DURATION));
        }

        /// <summary>
        /// Set the scale transform of this drop.
        /// </summary>
        /// <param name="scaleX">The x-scale coefficient.</param>
        /// <param name="scaleY">The y-scale coefficient.</param>
        public void SetScaleTransform(double scaleX, double scaleY)
        {
            ScaleTransform.ScaleX = scaleX;
            ScaleTransform.ScaleY = scaleY;
        }
    }
}
