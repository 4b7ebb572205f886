/*
 * A transparent Canvas that claims touch contacts for itself and its subtree. It keeps a
 * dictionary, keyed by contact ID, of every contact it has captured. A contact is captured when it
 * lands on the canvas or first moves over it. It is dropped when capture is lost. Each change
 * raises CapturedTouchContactsUpdated so listeners can reread CapturedTouchContacts.
 */
namespace mivaVel.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using mivaVel.Input;

	public class TouchCanvas : Canvas
	{
		Dictionary<int, TouchContact> m_capturedTouchContacts = new Dictionary<int, TouchContact>();

        public event EventHandler CapturedTouchContactsUpdated;

		public TouchCanvas()
		{
			// A transparent brush, unlike a null background, makes empty areas of the canvas
			// hit-testable, so touches between children still arrive.
			Background = new SolidColorBrush(Colors.Transparent);
			TouchInputManager.AddTouchContactDownHandler(this, TouchCanvas_TouchContactDown);
			TouchInputManager.AddTouchContactMoveHandler(this, TouchCanvas_TouchContactMove);
			TouchInputManager.AddTouchContactCaptureLostHandler(this, TouchCanvas_TouchContactCaptureLost);
		}

		/// <summary>
		/// Returns the live dictionary itself, so callers see later additions and removals and can
		/// change it.
		/// </summary>
		public Dictionary<int, TouchContact> CapturedTouchContacts
		{
			get
			{
				return m_capturedTouchContacts;
			}
		}


        void TouchCanvas_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                // SubTree mode keeps children reachable while the canvas holds the contact; the
                // contact is recorded only when Capture reports success.
                if (e.TouchContact.Capture(this, TouchContactCaptureMode.SubTree))
                {
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);

                    if (CapturedTouchContactsUpdated != null)
                    {
                        CapturedTouchContactsUpdated(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Also captures contacts that began outside and then slid onto the canvas; the key check
        /// prevents a duplicate Add, which Dictionary rejects.
        /// </summary>
        void TouchCanvas_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                if (e.TouchContact.Capture(this, TouchContactCaptureMode.SubTree))
                {
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);

                    if (CapturedTouchContactsUpdated != null)
                    {
                        CapturedTouchContactsUpdated(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Removal happens here rather than on touch up, so any loss of capture keeps the
        /// dictionary accurate.
        /// </summary>
        void TouchCanvas_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            if (m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                m_capturedTouchContacts.Remove(e.TouchContact.ID);

				if (CapturedTouchContactsUpdated != null)
				{
					CapturedTouchContactsUpdated(this, new EventArgs());
				}
            }
        }
	}
}
