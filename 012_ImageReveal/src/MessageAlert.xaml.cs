/*
 * Shows a message in a child window and chains further messages so they appear one after another.
 * The constructor sets the text and picks buttons by a numeric type: 1 hides both buttons and
 * closes on a timer, 2 shows only OK, and 3 shows OK and Cancel. Closing marks the window closed
 * and shows the next window in the chain, which AddAWindow extends at its tail.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ImageReveal
{
    public partial class MessageAlert : ChildWindow
    {
        private bool _isclosed;

        /// <summary>The kinds of message: a notification closes on its timer, an error waits for OK.</summary>
        public enum messageType { NOTIFICATION = 1, ERROR = 2 }
        private MessageAlert _nextWindow;

        public bool IsClosed
        {
            get { return _isclosed; }
            set { _isclosed = value; }
        }

        public MessageAlert NextWindow
        {
            get { return _nextWindow; }
            set { _nextWindow = value; }
        }

        public MessageAlert()
        {
            InitializeComponent();
        }

        public MessageAlert(string messageText, int messageType, long displayFor)
            : this()
        {
            // Intialise to null as we are not sure if this message has any child messages
            NextWindow = null;
            IsClosed = false;

            MessageText.Text = messageText;

            // Any type other than 1, 2 or 3 leaves the buttons as the XAML defines them.
            if (messageType == 1)
            {
                OKButton.Visibility = Visibility.Collapsed;
                CancelButton.Visibility = Visibility.Collapsed;

                // displayFor is the delay, in ticks, before we hide the message.
                System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
                _timer.Tick += new System.EventHandler(_timer_Tick);
                // TimeSpan(long) counts 100-nanosecond ticks, so a displayFor of 30,000,000 gives
                // a three-second display.
                _timer.Interval = new System.TimeSpan(displayFor);
                _timer.Start();
            }
            else if (messageType == 2)
            {
                CancelButton.Visibility = Visibility.Collapsed;
                OKButton.Visibility = Visibility.Visible;
            }
            else if (messageType == 3)
            {
                CancelButton.Visibility = Visibility.Visible;
                OKButton.Visibility = Visibility.Visible;
            }

            this.Closed += new System.EventHandler(MessageAlert_Closed);
        }

        /// <summary>
        /// Only the next window is shown here; each later window shows its own successor when it
        /// closes.
        /// </summary>
        private void MessageAlert_Closed(object sender, System.EventArgs e)
        {
            this.IsClosed = true;

            // If there is another window, show it.
            if (this.NextWindow != null)
            {
                this.NextWindow.Show();
            }
        }

        /// <summary>
        /// Walks the chain recursively and attaches the window at its end, so A.AddAWindow(B)
        /// followed by A.AddAWindow(C) shows A, then B, then C.
        /// </summary>
        public void AddAWindow(MessageAlert _window)
        {
            if (this.NextWindow == null)
            {
                this.NextWindow = _window;
            }
            else
            {
                this.NextWindow.AddAWindow(_window);
            }
        }

        private void _timer_Tick(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes the ChildWindow, which raises Closed and so shows the
            // next queued window.
            this.DialogResult = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
