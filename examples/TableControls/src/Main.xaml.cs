/*
 * Builds a demo screen. Once TableManager is initialized, it creates a TableApplicationControl,
 * puts a Canvas board into its TableLayoutRoot and lays the controls on that board at fixed
 * coordinates through Place. Each handler passes an event name to Show, which appends it to
 * m_shown and rewrites the Events text. The swipeable page and the toolbar's next and previous
 * buttons share one pair of swipe animations, and the page text changes only when an animation
 * completes. The video joins the board from the ContentManager's Loaded handler, not directly in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using mivaVel.Behaviors;
using mivaVel.Content;
using mivaVel.Controls;
using mivaVel.Resources;
using mivaVel.Table;

namespace TableControls
{
    /// <summary>
    /// One of each of mivaVel's controls that no activity uses, in a TableApplicationControl. Each
    /// event they raise is written to the Events line.
    /// </summary>
    public partial class Main : UserControl
    {
        private static readonly string[] Pages = { "Page 1 of 3", "Page 2 of 3", "Page 3 of 3" };

        private TableApplicationControl m_shell;
        private Canvas m_board = new Canvas();
        private TextBlock m_events = new TextBlock { Text = "Events:" };
        private SwipeableBorder m_pages = new SwipeableBorder();
        private TextBlock m_pageText = new TextBlock { Text = Pages[0], FontSize = 24 };
        /// <summary>
        /// Index into Pages of the text shown, kept in 0..Pages.Length-1 by the modulo in
        /// Pages_SwipeAnimationComplete.
        /// </summary>
        private int m_page;
        /// <summary>
        /// Every event name shown so far; the list only grows, and Show displays just its last
        /// three.
        /// </summary>
        private List<string> m_shown = new List<string>();

        public Main()
        {
            InitializeComponent();

            // As Container does: the table (mouse as touch, TouchInputManager.RootControl) is set up
            // before the controls that need it are built.
            TableManager.Initialize(this, LayoutRoot);
            TableManager.CloseRequested += (s, e) => { Show("CloseRequested"); return true; };

            m_shell = new TableApplicationControl();
            m_shell.Background = new ImageBrush { ImageSource = new BitmapImage(ImageLibrary.Backgrounds.Green) };
            LayoutRoot.Children.Add(m_shell);
            // Place puts every control below onto this board, so they sit in the shell's layout
            // root and use Canvas coordinates.
            m_shell.TableLayoutRoot.Children.Add(m_board);

            m_pages.Content = m_pageText;
            m_pages.Background = new SolidColorBrush(Colors.White);
            m_pages.Width = 300;
            m_pages.Height = 150;
            m_pages.SwipeGesture += Pages_SwipeGesture;
            m_pages.SwipeAnimationComplete += Pages_SwipeAnimationComplete;
            m_pages.SwipeAborted += (s, e) => Show("SwipeAborted");
            // The pages are swiped within their own frame: a finger that leaves it ends the swipe.
            var frame = new Canvas { Width = 300, Height = 150 };
            frame.Children.Add(m_pages);
            Place(frame, 100, 60);
            // Both toolbar buttons are enabled and start the same animations as a swipe, so a
            // completed animation turns the page either way.
            m_shell.TableToolbar.IsNextButtonEnabled = true;
            m_shell.TableToolbar.IsPreviousButtonEnabled = true;
            m_shell.TableToolbar.NextButtonClick += (s, e) => m_pages.AnimateSwipeLeft();
            m_shell.TableToolbar.PreviousButtonClick += (s, e) => m_pages.AnimateSwipeRight();

            var picture = new BitmapImage(new Uri("/TableControls;component/Images/picture.png", UriKind.Relative));
            // The cloner gets one DraggableImage of the picture and a Copies source that builds
            // further DraggableImages of the same BitmapImage at the same 160 by 120 size.
            var cloner = new TouchCloner(new DraggableImage(new Point(), new Size(160, 120), 0, picture, false, 1, 1), new Copies(picture));
            cloner.CloneAdded += (s, e) => Show("CloneAdded");
            Place(cloner, 450, 60);

            // ToggleTouchButton takes its two images as byte arrays, read from the package by
            // Bytes.
            var toggle = new ToggleTouchButton(Bytes("Images/off.png"), Bytes("Images/on.png")) { Width = 64, Height = 64 };
            toggle.Click += (s, e) => Show("Toggle " + (toggle.IsOn ? "on" : "off"));
            Place(toggle, 100, 300);

            var button = new TouchButton { Content = "Touch", Width = 100, Height = 40 };
            button.Click += (s, e) => Show("Click TouchButton");
            Place(button, 200, 300);

            var imageButton = new TouchImageButton(
                new BitmapImage(new Uri("/TableControls;component/Images/up.png", UriKind.Relative)),
                new BitmapImage(new Uri("/TableControls;component/Images/down.png", UriKind.Relative)), 64, 64);
            imageButton.Click += (s, e) => Show("Click TouchImageButton");
            Place(imageButton, 340, 300);

            var curved = new CurvedText { Size = 256 };
            Place(new Image { Source = curved.RenderCurvedText("Table controls") }, 450, 300);

            var doubleTap = new DraggableBorder { Width = 160, Height = 80, Background = new SolidColorBrush(Colors.White) };
            doubleTap.Content = new TextBlock { Text = "Double tap" };
            doubleTap.IsDoubleTapEnabled = true;
            doubleTap.DoubleTapBehavior.DoubleTapped += sender => Show("DoubleTapped");
            Place(doubleTap, 750, 300);

            var touchCanvas = new TouchCanvas { Width = 200, Height = 150 };
            touchCanvas.CapturedTouchContactsUpdated += (s, e) => Show("Captured " + touchCanvas.CapturedTouchContacts.Count);
            Place(touchCanvas, 100, 560);

            Place(m_events, 350, 700);

            var content = new ContentManager();
            content.Loaded += (s, e) =>
            {
                // Only content that arrives as a MediaElement is sized and placed; any other
                // loaded content is ignored.
                var video = e.Content as MediaElement;
                if (video != null)
                {
                    video.Width = 200;
                    video.Height = 150;
                    Place(new DraggableVideo(new Point(), new Size(200, 150), 0, video, false, 1, 1), 750, 60);
                }
            };
            content.LoadVideo("clip.wmv");

            m_shell.TableEffectControl.PlayInstruction("Try them.");
        }

        /// <summary>
        /// The gesture only reports a direction; the page moves because this handler starts the
        /// matching animation, left for Left and right for anything else.
        /// </summary>
        private void Pages_SwipeGesture(object sender, HorizontalSwipeBehavior.SwipeEventArg e)
        {
            Show("SwipeGesture " + e.Direction);
            if (e.Direction == HorizontalSwipeBehavior.SwipeDirection.Left)
                m_pages.AnimateSwipeLeft();
            else
                m_pages.AnimateSwipeRight();
        }

        /// <summary>
        /// A page swiped out comes back with the next (left) or previous (right) text.
        /// </summary>
        private void Pages_SwipeAnimationComplete(object sender, HorizontalSwipeBehavior.SwipeEventArg e)
        {
            Show("SwipeAnimationComplete " + e.Direction);
            // A completion with no direction leaves the page index and its text as they are.
            if (e.Direction == HorizontalSwipeBehavior.SwipeDirection.None)
                return;
            // Adding Pages.Length - 1 steps back one without going negative: from page 0, a right
            // swipe gives (0 + 2) % 3 = 2, "Page 3 of 3"; a left swipe from 2 gives (2 + 1) % 3 =
            // 0.
            m_page = (m_page + (e.Direction == HorizontalSwipeBehavior.SwipeDirection.Left ? 1 : Pages.Length - 1)) % Pages.Length;
            m_pageText.Text = Pages[m_page];
            m_pages.TranslateTransform.X = m_pages.SwipeOffset;
        }

        private void Place(UIElement element, double left, double top)
        {
            // The attached Left and Top values take effect because the board the element joins is
            // a Canvas.
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            m_board.Children.Add(element);
        }

        /// <summary>
        /// The Events line holds the last three events.
        /// </summary>
        private void Show(string what)
        {
            m_shown.Add(what);
            // Skip drops all but the last three: after five events it skips two, and with fewer
            // than three Math.Max keeps the skip at zero.
            m_events.Text = "Events: " + string.Join(", ", m_shown.Skip(Math.Max(0, m_shown.Count - 3)));
        }

        /// <summary>
        /// The path is relative to the package root: "Images/off.png" becomes
        /// "/TableControls;component/Images/off.png", and its whole stream is copied into memory
        /// before the bytes are returned.
        /// </summary>
        private static byte[] Bytes(string path)
        {
            var stream = new MemoryStream();
            Application.GetResourceStream(new Uri("/TableControls;component/" + path, UriKind.Relative)).Stream.CopyTo(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The TouchCloner's source: a new DraggableImage of the picture for each copy.
        /// </summary>
        private sealed class Copies : mivaVel.ICloneable
        {
            private BitmapImage m_picture;

            public Copies(BitmapImage picture)
            {
                m_picture = picture;
            }

            public object Clone()
            {
                return new DraggableImage(new Point(), new Size(160, 120), 0, m_picture, false, 1, 1);
            }
        }
    }
}
