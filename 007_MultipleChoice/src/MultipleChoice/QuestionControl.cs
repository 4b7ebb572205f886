/*
 * Displays a question as a bordered, rounded card holding the question text, an optional image and
 * an AnswerPanel where answer controls are docked. The constructor only stores the model and
 * styles the border. The child panels are built in the Loaded handler, with the answer panel
 * placed on the side given by the model's Anchor. Contains, Add, Remove and Clear pass straight
 * through to that AnswerPanel, so they need Loaded to have run first. The image arrives through a
 * ContentManager callback and is added below the text.
 */
using System.Collections.Generic;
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
using mivaVel.Controls;

namespace MultipleChoice
{
    public class QuestionControl : DraggableBorder
    {
        #region constants
        /// <summary>
        /// Border thickness is 2 pixels.
        /// </summary>
        private const double BORDER_THICKNESS = 2.0;

        /// <summary>
        /// Corners are rounded, with a radius of 5 pixels.
        /// </summary>
        private const double CORNER_RADIUS = 5.0;

        /// <summary>
        /// Specify the font family of the question text.
        /// </summary>
        private const string QUESTIONTEXT_FONT_FAMILY = "Comic Sans MS";

        /// <summary>
        /// Specify the font size of the question text.
        /// </summary>
        private const double QUESTIONTEXT_FONT_SIZE = 20.0;

        /// <summary>
        /// Specify the maximum width of the question text.
        /// </summary>
        private const double QUESTIONTEXT_MAX_WIDTH = 200;

        /// <summary>
        /// Specify the minimum width of the question text.
        /// </summary>
        private const double QUESTIONTEXT_MIN_WIDTH = 100;

        /// <summary>
        /// Specify the minimum height of the question text.
        /// </summary>
        private const double QUESTIONTEXT_MIN_HEIGHT = 65;

        /// <summary>
        /// Uniform margin around question text.
        /// </summary>
        private const double QUESTIONTEXT_MARGIN = 10.0;

        /// <summary>
        /// Use word wrapping.
        /// </summary>
        private const TextWrapping QUESTIONTEXT_TEXT_WRAPPING = TextWrapping.Wrap;

        /// <summary>
        /// The text is aligned left.
        /// </summary>
        private const TextAlignment QUESTIONTEXT_TEXT_ALIGNMENT = TextAlignment.Left;

        /// <summary>
        /// Horizontally stretch the text.
        /// </summary>
        private const HorizontalAlignment QUESTIONTEXT_HORIZONTAL_ALIGNMENT = HorizontalAlignment.Stretch;

        /// <summary>
        /// Vertically stretch the text.
        /// </summary>
        private const VerticalAlignment QUESTIONTEXT_VERTICAL_ALIGNMENT = VerticalAlignment.Stretch;

        /// <summary>
        /// Specify a uniform margin around the question image.
        /// </summary>
        private const double QUESTIONIMAGE_MARGIN = -1.0;

        /// <summary>
        /// Horizontally center the image.
        /// </summary>
        private const HorizontalAlignment QUESTIONIMAGE_HORIZONTAL_ALIGNMENT = HorizontalAlignment.Center;

        /// <summary>
        /// Vertically align the image to the bottom.
        /// </summary>
        private const VerticalAlignment QUESTIONIMAGE_VERTICAL_ALIGNMENT = VerticalAlignment.Bottom;

        /// <summary>
        /// The maximum width is 250 pixels.
        /// </summary>
        private const double IMAGE_MAX_WIDTH = 250;
        #endregion

        #region member_variables
        private QuestionModel m_Model;
        private StackPanel m_Panel;
        private StackPanel m_QuestionPanel;
        private AnswerPanel m_AnswerPanel;
        private TableImage m_Image;
        private TextBlock m_TextBlock;
        /// <summary>
        /// These are instance fields rather than constants because Color is a struct and cannot be
        /// const; they are read once in the constructor.
        /// </summary>
        private Color BORDER_BRUSH = Colors.Black;
        private Color BACKGROUND = Color.FromArgb(0xFF, 0xAD, 0xD8, 0xE6);
        #endregion

        #region properties
        /// <summary>
        /// Get the model of the question control.
        /// </summary>
        public QuestionModel Model {
            get { return m_Model; }
        }
        #endregion

        public QuestionControl(QuestionModel model)
        {
            m_Model = model;
            IsRNTEnabled = false;
            IsTranslateEnabled = false;
            IsScaleEnabled = false;
            IsMoveToTopOnTouchEnabled = false;
            IsRotateAroundCenterEnabled = true;
            BorderBrush = new SolidColorBrush(BORDER_BRUSH);
            BorderThickness = new Thickness(BORDER_THICKNESS);
            CornerRadius = new CornerRadius(CORNER_RADIUS);
            Background = new SolidColorBrush(BACKGROUND);

            // Because the content is built in Loaded rather than here, m_AnswerPanel stays null
            // until the control is loaded.
            Loaded += QuestionControl_Loaded;
        }

        private void QuestionControl_Loaded(object sender, RoutedEventArgs e)
        {
            
            m_Panel = new StackPanel();
            // If Loaded fires again, as WPF allows when a control re-enters the tree, a fresh
            // m_Panel with a new, empty AnswerPanel replaces the previous child.
            Child = m_Panel;

            m_QuestionPanel = new StackPanel();
            m_QuestionPanel.Orientation = Orientation.Vertical;
            // The text is added before the image load starts, so any image follows the text in
            // this vertical panel.
            Text_Loaded();

            AudioMode = m_Model.AudioMode;
            AudioContent = m_Model.AudioContent;

            // With no image path, no loader or callback is created; a load that yields no
            // BitmapImage is dropped in Image_Loaded.
            if (m_Model.Image != null)
            {
                mivaVel.Content.ContentManager imageLoader = new mivaVel.Content.ContentManager();
                imageLoader.Loaded += Image_Loaded;
                imageLoader.LoadImage(m_Model.Image);
            }

            // A new AnswerPanel already defaults to Bottom, so setting Bottom below causes no
            // relayout, while each of the other anchors triggers one.
            m_AnswerPanel = new AnswerPanel();
            // The answer panel goes on the anchor's side: before the question for Left and Top,
            // after it for Right and Bottom. Any other anchor value leaves m_Panel empty.
            switch (m_Model.Anchor)
            {
                case QuestionAnchor.Bottom:
                    m_AnswerPanel.AnswerOrientation = AnswerPanelOrientation.Bottom;
                    m_Panel.Orientation = Orientation.Vertical;
                    m_Panel.Children.Add(m_QuestionPanel);
                    m_Panel.Children.Add(m_AnswerPanel);
                    break;
                case QuestionAnchor.Left:
                    m_AnswerPanel.AnswerOrientation = AnswerPanelOrientation.Left;
                    m_Panel.Orientation = Orientation.Horizontal;
                    m_Panel.Children.Add(m_AnswerPanel);
                    m_Panel.Children.Add(m_QuestionPanel);
                    break;
                case QuestionAnchor.Right:
                    m_AnswerPanel.AnswerOrientation = AnswerPanelOrientation.Right;
                    m_Panel.Orientation = Orientation.Horizontal;
                    m_Panel.Children.Add(m_QuestionPanel);
                    m_Panel.Children.Add(m_AnswerPanel);
                    break;
                case QuestionAnchor.Top:
                    m_AnswerPanel.AnswerOrientation = AnswerPanelOrientation.Top;
                    m_Panel.Orientation = Orientation.Vertical;
                    m_Panel.Children.Add(m_AnswerPanel);
                    m_Panel.Children.Add(m_QuestionPanel);
                    break;
                default:
                    break;
            }
        }

        private void Image_Loaded(object sender, ContentEventArgs e)
        {
            BitmapImage image = e.Content as BitmapImage;
            if (image == null) return;

            m_Image = new TableImage();
            m_Image.Source = image;
            m_Image.Stretch = Stretch.Uniform;
            m_Image.MaxWidth = IMAGE_MAX_WIDTH;
            m_Image.MaxHeight = IMAGE_MAX_WIDTH;
            // Negating the -1 constant gives a uniform 1-pixel margin. The width cap of 250 also
            // serves as the height cap, so the image fits within 250 by 250 and keeps its aspect
            // ratio through Uniform stretch.
            m_Image.Margin = new Thickness(-QUESTIONIMAGE_MARGIN);
            m_QuestionPanel.Children.Add(m_Image);

        }

        private void Text_Loaded()
        {
            // A null text adds no block, leaving m_TextBlock null and the question panel holding
            // only the image, if one loads.
            if (m_Model.Text == null) return;

            m_TextBlock = new TextBlock();
            m_TextBlock.Text = m_Model.Text;
            m_TextBlock.FontFamily = new FontFamily(QUESTIONTEXT_FONT_FAMILY);
            m_TextBlock.FontSize = QUESTIONTEXT_FONT_SIZE;
            // The width is held between 100 and 200, so wrapping breaks a long question into
            // lines; MinHeight gives even a one-line question at least 65 pixels of height.
            m_TextBlock.MaxWidth = QUESTIONTEXT_MAX_WIDTH;
            m_TextBlock.MinWidth = QUESTIONTEXT_MIN_WIDTH;
            m_TextBlock.MinHeight = QUESTIONTEXT_MIN_HEIGHT;
            m_TextBlock.Margin = new Thickness(QUESTIONTEXT_MARGIN);
            m_TextBlock.TextWrapping = QUESTIONTEXT_TEXT_WRAPPING;
            m_QuestionPanel.Children.Add(m_TextBlock);
        }

        /// <summary>
        /// Looks up an AnswerControl ID among the docked answers. Like Add, Remove and Clear, it
        /// relies on m_AnswerPanel, which is created in the Loaded handler.
        /// </summary>
        public bool Contains(int controlId)
        {
            return m_AnswerPanel.Contains(controlId);
        }

        /// <summary>
        /// AnswerPanel ignores a control that is already docked, and puts the fifth and later
        /// controls in its second row or column.
        /// </summary>
        public void Add(AnswerControl control)
        {
            m_AnswerPanel.Add(control);
        }

        public void Remove(AnswerControl control)
        {
            m_AnswerPanel.Remove(control);
        }

        public void Clear()
        {
            m_AnswerPanel.Clear();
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
