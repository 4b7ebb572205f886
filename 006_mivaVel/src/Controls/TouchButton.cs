/*
 * A Button driven by touch contacts instead of mouse input. On touch down it captures the contact
 * and marks itself pressed. On touch up with the capture still held, it clears the pressed state
 * and clicks. When AutoRepeat is on, a 0.5 s start timer arms a 0.05 s repeat timer that clicks on
 * each tick while the button stays pressed. For example, a one-second hold gives about ten repeat
 * clicks from 0.55 s to 1.0 s, plus the release click.
 */
namespace mivaVel.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using mivaVel.Input;

	/// <summary>
	/// TouchButton exposed AutoRepeat allowing to fire the click event again as long as the button stays pressed.
	/// </summary>
	public class TouchButton : Button
	{
		private bool	bAutoRepeat;

		DispatcherTimer repeatTimer;
		/// <summary>
		/// One-shot delay before repeating begins; its tick stops itself and hands over to
		/// repeatTimer.
		/// </summary>
		DispatcherTimer startRepeatTimer;

		public TouchButton()
		{
			TouchInputManager.AddTouchContactDownHandler(this, TouchButton_TouchContactDown);
			TouchInputManager.AddTouchContactUpHandler(this, TouchButton_TouchContactUp);

			repeatTimer = new DispatcherTimer();
			repeatTimer.Interval = TimeSpan.FromSeconds(0.05);
			repeatTimer.Tick += new EventHandler(repeatTimer_Tick);

			startRepeatTimer = new DispatcherTimer();
			startRepeatTimer.Interval = TimeSpan.FromSeconds(0.5);
			startRepeatTimer.Tick += new EventHandler(startRepeatTimer_Tick);

			// Auto-repeat is off unless a caller sets it.
			AutoRepeat = false;
		}

		private void startRepeatTimer_Tick(object sender, EventArgs e)
		{
			// Stop the timer.
			startRepeatTimer.Stop();

			// Start the repeat timer.
			repeatTimer.Start();
		}

		/// <summary>
		/// The IsPressed check stops the click once a release or ReleaseTouchDownAnimation has
		/// cleared the pressed state.
		/// </summary>
		private void repeatTimer_Tick(object sender, EventArgs e)
		{
			// Check if the button is still pressed.
			if (IsPressed)
			{
				OnClick();
			}
		}

		private void TouchButton_TouchContactDown(object sender, TouchContactEventArgs e)
		{
			e.TouchContact.Capture(this);
			// Sets the pressed look that Button templates show, because the contact does not reach
			// Button's own mouse handling.
			IsPressed = true;

			if (AutoRepeat)
			{
				startRepeatTimer.Start();
			}

			e.Handled = true;
		}

		private void TouchButton_TouchContactUp(object sender, TouchContactEventArgs e)
		{
			if (e.TouchContact.CapturedElement == this)
			{
				IsPressed = false;
				// The release always clicks once, whether or not repeats already fired.
				OnClick();
				e.TouchContact.Release();

				if (AutoRepeat)
				{
					startRepeatTimer.Stop();
					repeatTimer.Stop();
				}

				e.Handled = true;
			}
		}

        /// <summary>
        /// Cancels a press that is still down or moving without clicking. It clears the pressed
        /// look, releases the contact and stops any repeat timers; contacts not captured by this
        /// button are ignored.
        /// </summary>
        public void ReleaseTouchDownAnimation(TouchContact t)
        {
            if(t.CapturedElement == this)
            {
                if (t.State == TouchContactState.TouchContactDown || t.State == TouchContactState.TouchContactMove)
                {
                    IsPressed = false;
                    t.Release();

                    if (AutoRepeat)
                    {
                        startRepeatTimer.Stop();
                        repeatTimer.Stop();
                    }
                }
            }
        }

        #region Public properties
		public bool AutoRepeat
		{
			get{	return bAutoRepeat;		}
			set{	bAutoRepeat = value;	}
		}
		#endregion
	}
}
