using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

using mivaVel.Input;
using mivaVel.Input.DragAndDrop;
using mivaVel.Controls;
using mivaVel.Table;
using mivaVel.Extensions;


namespace mivaVel.Input
{
	/// <summary>
	/// Represents a single touch contact made by either a finger or hand.
	/// </summary>
	public class TouchContact
	{
		#region Private Variables

		/// <summary>
		/// A reference to the TouchDevice that the TouchContact is currently contacting.
		/// </summary>
		private TouchDeviceBase m_touchDevice;

		/// <summary>
		/// The ID of the contact.
		/// </summary>
		private int m_iID;

		/// <summary>
		/// The size of the recognized TouchContact.
		/// </summary>
		private Size m_size;

		/// <summary>
		/// The size of the recognized TouchContact in the coordinate space aligned with the screen.
		/// </summary>
		private Size m_axisAlignedSize;

		/// <summary>
		/// The central position of the recognized TouchContact.
		/// </summary>
		private Point m_position;

		/// <summary>
		/// The velocity vector of the recognized TouchContact.
		/// </summary>
		private Point m_velocity;

		/// <summary>
		/// The intensity of the contact.
		/// </summary>
		private double m_dIntensity;

		/// <summary>
		/// The raw angle of the contact.
		/// </summary>
		private double m_dAngle;

		/// <summary>
		/// The current state of the recognized TouchContact.
		/// </summary>
		private TouchContactState m_state;

		/// <summary>
		/// The element capturing this TouchContact.
		/// </summary>
		private UIElement m_capturedElement;

		/// <summary>
		/// The capture mode the TouchContact is using.
		/// </summary>
		private TouchContactCaptureMode m_captureMode;

		/// <summary>
		/// The time stamp of the contact in ticks.
		/// </summary>
		private long m_timeStampTicks;

		/// <summary>
		/// Null whenever the contact is not dragging. IsDragAndDrop is derived from this field
		/// alone.
		/// </summary>
		private DragAndDropData m_dndData;



		#endregion Private Variables

		/// <summary>
		/// Initializes a new instance of the <see cref="TouchContact"/> class.
		/// </summary>
		/// <param name="touchDevice">The touch device.</param>
		/// <param name="id">The id.</param>
		public TouchContact(TouchDeviceBase touchDevice, int id)
		{
			m_touchDevice = touchDevice;
			m_iID = id;
			m_dIntensity = 0;
			m_dAngle = 0;
			m_position = new Point();
			m_velocity = new Point();
			m_size = new Size();
			m_axisAlignedSize = new Size();
			// A new contact starts undetermined, and Capture refuses it until its state is moved
			// on.
			m_state = TouchContactState.TouchContactUndetermined;
			m_capturedElement = null;
			m_captureMode = TouchContactCaptureMode.None;
			m_timeStampTicks = 0;
			m_dndData = null;
		}

		#region Accessors

		/// <summary>
		/// Gets the contact device.
		/// </summary>
		/// <value>The contact device.</value>
		public TouchDeviceBase TouchDevice
		{
			get
			{
				return m_touchDevice;
			}
		}

		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		public int ID
		{
			get
			{
				return m_iID;
			}
		}

		/// <summary>
		/// Gets or sets the intensity.
		/// </summary>
		/// <value>The intensity.</value>
		public double Intensity
		{
			get
			{
				return m_dIntensity;
			}
			set
			{
				m_dIntensity = value;
			}
		}

		/// <summary>
		/// Gets or sets the angle.
		/// </summary>
		/// <value>The angle.</value>
		public double Angle
		{
			get
			{
				return m_dAngle;
			}
			set
			{
				m_dAngle = value;
			}
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public Point Position
		{
			get
			{
				return m_position;
			}
			set
			{
				m_position = value;
			}
		}

		/// <summary>
		/// Gets or sets the velocity.
		/// </summary>
		/// <value>The velocity.</value>
		public Point Velocity
		{
			get
			{
				return m_velocity;
			}
			set
			{
				m_velocity = value;
			}
		}

		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		/// <value>The size.</value>
		public Size Size
		{
			get
			{
				return m_size;
			}
			set
			{
				m_size = value;
			}
		}

		/// <summary>
		/// True if this TouchContact is a DragAndDrop TouchContact, else False.
		/// </summary>
		public bool IsDragAndDrop
		{
			get
			{
				return (null != m_dndData);
			}
		}

		/// <summary>
		/// Gets the DragAndDrop data. Null if this TouchContact is not a DragAndDrop contact.
		/// </summary>
		public DragAndDropData DragAndDropData
		{
			get
			{
				return m_dndData;
			}
		}

		/// <summary>
		/// Contains the AxisAlignedSize of this touch contact
		/// </summary>
		public Size AxisAlignedSize
		{
			get
			{
				return m_axisAlignedSize;
			}
			set
			{
				m_axisAlignedSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the state.
		/// </summary>
		/// <value>The state.</value>
		public TouchContactState State
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
			}
		}

		/// <summary>
		/// Gets the element capturing this TouchContact.
		/// </summary>
		public UIElement CapturedElement
		{
			get
			{
				return m_capturedElement;
			}
		}

		/// <summary>
		/// Gets the capture mode the TouchContact is using.
		/// </summary>
		public TouchContactCaptureMode CaptureMode
		{
			get
			{
				return m_captureMode;
			}
		}

		/// <summary>
		/// Gets or sets the TimeStamp of this contact.
		/// </summary>
		public long TimeStampTicks
		{
			get
			{
				return m_timeStampTicks;
			}
			set
			{
				m_timeStampTicks = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Captures the specified element using normal TouchContactCaptureMode.
		/// 
		/// If this contact is already captured, the call will return false.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		public bool Capture(UIElement element)
		{
			// Capture is refused while the contact is already held by an element, and also while
			// its state is still undetermined or already up. A contact can therefore only be
			// captured between down and up, and only by one element at a time. A caller must
			// Release before another element can take it.
			if ((null != m_capturedElement) || (TouchContactState.TouchContactUndetermined == m_state) || (TouchContactState.TouchContactUp == m_state))
			{
				return false;
			}

			// The field is set before the event is raised, so handlers of TouchContactCaptured
			// already see this element as CapturedElement. The element must not be null, because
			// the event is raised on it straight after.
			m_capturedElement = element;
			m_captureMode = TouchContactCaptureMode.Element;

			// Send the captured event
			m_capturedElement.RaiseEvent(new TouchContactEventArgs(TouchInputManager.TouchContactCapturedEvent, this));

			return true;
		}

		/// <summary>
		/// Captures the specified element.
		/// 
		/// If this contact is already captured, the call will return false.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="captureMode">The capture mode.</param>
		/// <returns></returns>
		public bool Capture(UIElement element, TouchContactCaptureMode captureMode)
		{
			if ((null != m_capturedElement) || (TouchContactState.TouchContactUndetermined == m_state) || (TouchContactState.TouchContactUp == m_state))
			{
				return false;
			}

			// Any capture mode is stored as given, including None. A non-null CapturedElement then
			// blocks further captures until Release, whatever the mode.
			m_capturedElement = element;
			m_captureMode = captureMode;

			// Send the captured event
			m_capturedElement.RaiseEvent(new TouchContactEventArgs(TouchInputManager.TouchContactCapturedEvent, this));

			return true;
		}

		/// <summary>
		/// Releases this contact's capture and ends any drag and drop.
		/// </summary>
		public void Release()
		{
			// The mode is reset even when nothing is captured, so Release can be called on any
			// contact at any time and leaves it in the uncaptured state.
			m_captureMode = TouchContactCaptureMode.None;

			if (null != m_capturedElement)
			{
				// CaptureLost is raised while m_capturedElement still points at the element, so
				// handlers reading CapturedElement still see the element losing capture. It is
				// cleared straight afterwards, which lets a later Capture succeed.
				m_capturedElement.RaiseEvent(new TouchContactEventArgs(TouchInputManager.TouchContactCaptureLostEvent, this));
				m_capturedElement = null;
			}

			// Releasing always ends any drag and drop too, so a contact never keeps drag data
			// after losing capture.
			EndDragAndDrop();
		}

		/// <summary>
		/// Transforms the TouchContacts position relative to the specified UIElement.
		/// </summary>
		/// <param name="relativeTo">The UIElement to transform the position to.</param>
		/// <returns></returns>
		public Point GetPosition(UIElement relativeTo)
		{
			// Position is held in root-control coordinates, so it is translated from
			// TableManager.RootControl to the requested element.
			return TableManager.RootControl.TranslatePoint(m_position, relativeTo);
		}

		/// <summary>
		/// End the drag and drop operation
		/// </summary>
		public void EndDragAndDrop()
		{
			// Calling this with no drag in progress does nothing, so it may be called repeatedly.
			if (IsDragAndDrop)
			{
				if (null != DragAndDropData.Feedback)
				{
					// The feedback visual lives on the shared TouchEffectCanvas, so it has to be
					// taken off there, or it stays on screen after the drag ends.
					TouchEffectCanvas.Instance.Children.Remove(DragAndDropData.Feedback);
				}

				// Clearing the data makes IsDragAndDrop false from here on.
				m_dndData = null;
			}
		}

		/// <summary>
		/// Update the drag and drop visual feedback for the given touch contact
		/// </summary>
		/// <param name="indicator"></param>
		public void UpdateDnDFeedback(DragAndDropData.IndicatorMode indicator)
		{
			// DragAndDropData is used without a null check, so this must only be called while
			// IsDragAndDrop is true.
			if (null != DragAndDropData.Feedback)
			{
				TranslateTransform xform = DragAndDropData.Feedback.RenderTransform as TranslateTransform;
				// The position is mapped into TouchEffectCanvas space because the feedback is
				// translated within that canvas, not within the root control.
				Point pos = GetPosition(TouchEffectCanvas.Instance);
				xform.X = pos.X;
				// An element with no explicit Width reports NaN. In that case its left edge goes
				// at the contact point. Otherwise it is centred: with X = 300 and Width = 80, the
				// left edge lands at 260.
				if (!double.IsNaN(DragAndDropData.Feedback.Width))
				{
					xform.X -= DragAndDropData.Feedback.Width / 2;
				}

				xform.Y = pos.Y;
				if (!double.IsNaN(DragAndDropData.Feedback.Height))
				{
					xform.Y -= DragAndDropData.Feedback.Height / 2;
				}
			}

			// The indicator is optional. Without one, only the feedback position is updated.
			if (null != DragAndDropData.Indicators)
			{
				DragAndDropData.Indicators.Indicator = indicator;
			}
		}

		#endregion
	}
}
