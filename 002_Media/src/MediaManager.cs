/*
 * Loads a configuration and scatters its media across a fixed canvas as draggable images. Loading
 * is a chain of asynchronous steps: when the control loads, config.xml is requested; its document
 * is parsed by ContentLoader and the background image named there is requested next;
 * PostBackgroundLoaded then copies the settings, places each media entry and plays any
 * instructions. The loader field carries the parsed settings between these steps and is cleared at
 * the end.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using mivaVel;
using mivaVel.Overlay;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Preview;
using mivaVel.Resources;
using mivaVel.Table;

namespace Media
{
    public class MediaManager : TableApplicationManager, INavigable
    {
        private const int TARGET_WIDTH = 200;
        private const int TARGET_HEIGHT = 200;

        private const int ANGLE_RANDOM = 100;
        private const int ANGLE_ADJUSTMENT = 50;

        // Video load
        private const int VIDEO_LOAD_WAIT_COUNT = 250;
        private const int VIDEO_LOAD_SLEEP = 20;

        // Testing mode
        private const int TESTING_RESTPOSITION_TOLERANCE = 15;
        private const int TESTING_RESTANGLE_TOLERANCE = 10;




        private Canvas m_MediaCanvas;
        private bool m_Presentation;
        private double m_MinScale;
        private double m_MaxScale;

        private ContentLoader mLoader;

        public MediaManager()
        {
            // Equal minimum and maximum pin the canvas at 1024 by 768, the size the random
            // placement ranges below are derived from.
            m_MediaCanvas = new Canvas();
            m_MediaCanvas.MinWidth = 1024;
            m_MediaCanvas.MinHeight = 768;
            m_MediaCanvas.MaxWidth = 1024;
            m_MediaCanvas.MaxHeight = 768;

            Children.Add(m_MediaCanvas);

            Loaded += new RoutedEventHandler(MediaManager_Loaded);
        }

        void MediaManager_Loaded(object sender, RoutedEventArgs e)
        {
            // Load config.xml here.
            ContentManager contentManager = new ContentManager();
            contentManager.Loaded += new ContentEventHandler(Content_Loaded);
            contentManager.LoadXml("config.xml");
        }

        void MediaManager_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void Content_Loaded(object sender, ContentEventArgs e)
        {
            // Anything other than an XDocument stops the chain here, so no background or media is
            // loaded.
            XDocument root = e.Content as XDocument;

            if (root == null)
            {
                return;
            }

            mLoader = new ContentLoader(root);

            ContentManager contentManager = new ContentManager();
            contentManager.Loaded += new ContentEventHandler(Background_Loaded);
            // The loaded image goes to Background_Loaded; mLoader must stay set until
            // PostBackgroundLoaded has read it.
            contentManager.LoadImage(mLoader.Background);
        }

        protected override void PostBackgroundLoaded()
        {
            // Settings are copied into fields because the image callbacks in LoadModel run later,
            // after mLoader has been cleared.
            m_Presentation = mLoader.Presentation;
            m_MinScale = mLoader.MinScale;
            m_MaxScale = mLoader.MaxScale;

            foreach (MediaModel model in mLoader.MediaModels)
            {
                LoadModel(model);
            }

            // Instructions play when there is text or an audio mode, even if the other is missing.
            if (mLoader.InstructionsAudioMode != AudioMode.None || mLoader.InstructionsText != null)
            {
                TableManager.PlayInstruction(mLoader.InstructionsText, mLoader.InstructionsAudioMode, mLoader.InstructionsAudioContent);
            }

            mLoader = null;
        }

        private void LoadModel(MediaModel model)
        {
            // Position and angle
            var position = new System.Windows.Point(TableManager.Random.Next(824), TableManager.Random.Next(568));
            // The position ranges are the canvas size minus the target size, 1024 - 200 = 824 and
            // 768 - 200 = 568, so coordinates run from 0 to 823 and from 0 to 567.
            var size = new Size(TARGET_WIDTH, TARGET_HEIGHT);
            // Next(100) yields 0 to 99, so the angle runs from -50 to 49.
            var angle = TableManager.Random.Next(ANGLE_RANDOM) - ANGLE_ADJUSTMENT;

            // MediaModel lowercases FileName, so "Photo.JPG" matches here; files with any other
            // extension add nothing to the canvas.
            if (model.FileName.EndsWith(".jpg") || model.FileName.EndsWith(".png") || model.FileName.EndsWith(".gif"))
            {
                ContentManager contentManager = new ContentManager();
                // Images arrive asynchronously, so they are added in load order rather than config
                // order; the lambda keeps the position, angle and model chosen above.
                contentManager.Loaded += (sender, e) =>
                {
                    var image = e.Content as BitmapImage;
                    // A failed or non-bitmap load still adds an item, showing the
                    // unsupported-content image.
                    if (image == null)
                    {
                        image = ResourceHelper.UnsupportedContentImage;
                    }

                    DraggableImage draggableImage = new DraggableImage(position, size, angle, image, m_Presentation, m_MinScale, m_MaxScale);

                    draggableImage.AudioMode = model.AudioMode;
                    draggableImage.AudioContent = model.AudioContent;
                    draggableImage.SetScaleTransformForPresentation(HorizontalRecovery, VerticalRecovery);
                    draggableImage.RestPositionReached += new EventHandler(Image_RestPositionReached);

                    // Add it to the m_MediaCanvas.
                    m_MediaCanvas.Children.Add(draggableImage);
                };
                contentManager.LoadImage(model.FileName);

            }
            else if (model.FileName.EndsWith(".avi") || model.FileName.EndsWith(".wmv"))
            {
                // Video files appear only as a fixed icon, with no audio settings and no
                // rest-position handler.
                BitmapImage videoIcon = new BitmapImage(Media.Resources.ImageLibrary.VideoIcon);
                DraggableImage draggableImage = new DraggableImage(position, size, angle, videoIcon, m_Presentation, m_MinScale, m_MaxScale);

                draggableImage.SetScaleTransformForPresentation(HorizontalRecovery, VerticalRecovery);
                m_MediaCanvas.Children.Add(draggableImage);
            }

        }


        private void Image_RestPositionReached(object sender, EventArgs e)
        {
        }

        private void Video_RestPositionReached(object sender, EventArgs e)
        {
        }

        public bool IsNextQuestionSupported
        {
            // Question navigation is not supported, so NextQuestion and PrevQuestion do nothing.
            get { return false; }
        }

        public bool IsPrevQuestionSupported
        {
            get { return false; }
        }

        public void NextQuestion()
        {
        }

        public void PrevQuestion()
        {
        }
    }
}
