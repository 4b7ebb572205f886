/*
 * A Canvas that acts as a touch button. Pressing lays a half-transparent gray rectangle over the
 * whole control, and lifting the same contact removes it and raises Click. The press handler
 * captures the contact, so on release CapturedElement shows the contact started here; other
 * contacts are ignored.
 */
namespace mivaVel.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using mivaVel.Input;

	/// <summary>
	/// SimpleButton provides visual feedback to a touch contact when the user hits up on this element.
	/// </summary>
	public class SimpleTouchButton : Canvas
	{
		public delegate void ClickHandler(object sender, EventArgs e);
		public event ClickHandler Click;

		private Rectangle pressedShape;
		/// <summary>
		/// Shared by every instance and created during the first construction; alpha 128 of 255
		/// makes the gray overlay about half transparent.
		/// </summary>
		private static Brush pressedBrush;

		public SimpleTouchButton()
		{
			if (pressedBrush == null)
			{
				pressedBrush = new SolidColorBrush(Color.FromArgb(128, 192, 192, 192));
			}

			pressedShape = new Rectangle();
			pressedShape.Fill = pressedBrush;

			TouchInputManager.AddTouchContactDownHandler(this, TouchContactDown);
			TouchInputManager.AddTouchContactUpHandler(this, TouchContactUp);
		}
		private void TouchContactDown(object sender, TouchContactEventArgs e)
		{
			e.TouchContact.Capture(this);

			// The check stops a repeated press from adding the same child twice, which a WPF panel
			// rejects.
			if (!Children.Contains(pressedShape))
			{
				Children.Add(pressedShape);
			}
			// Sized from the rendered size at each press, so size changes between presses are
			// picked up.
			pressedShape.Width = this.ActualWidth;
			pressedShape.Height = this.ActualHeight;
			SetLeft(pressedShape, 0);
			SetTop(pressedShape, 0);

			e.Handled = true;
		}

		private void TouchContactUp(object sender, TouchContactEventArgs e)
		{
			if (e.TouchContact.CapturedElement == this)
			{
				Children.Remove(pressedShape);
				// Click is raised while the contact is still captured; release happens afterwards.
				OnClick();
				e.TouchContact.Release();
				e.Handled = true;
			}
		}

		protected void OnClick()
		{
			if (Click != null)
			{
				Click(this, new EventArgs());
			}
		}

		/// <summary>
		/// Private and declared with new, so it hides base Width only for code inside this class;
		/// callers outside still reach base.Width.
		/// </summary>
		private new double Width
		{
			get
			{
				return base.Width;
			}

			set
			{
				pressedShape.Width = value;
				base.Width = value;
			}
		}

		private new double Height
		{
			get
			{
				return base.Height;
			}

			set
			{
				pressedShape.Height = value;
				base.Height = value;
			}
		}
	}
}
