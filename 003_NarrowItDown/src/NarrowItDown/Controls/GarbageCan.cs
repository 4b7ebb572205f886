/*
 * A touch button that shows one of four trash-can images as its background according to its state.
 * The state setter swaps the brush whenever the state changes. A click moves the can to
 * ClosedConfirmed and raises CanClosed only when it is OpenEnabled, or ClosedEnabled with
 * AllowEmptyDiscard set. Any other state change must come from outside through the public state
 * property.
 */
using System;
using System.Windows;
using mivaVel.Extensions;

namespace NarrowItDown.Controls
{
    public class GarbageCan : mivaVel.Controls.SimpleTouchButton
    {
        public event CanClosedHandler CanClosed;

        public enum State
        {
            ClosedEnabled,
            OpenEnabled,
            OpenDisabled,
            ClosedConfirmed,
            /// <summary>
            /// Only sizes the brush array; it has no brush of its own, so it is not a valid value
            /// for state.
            /// </summary>
            count
        }
        State m_state;
        public State state
        {
            get { return m_state; }
            set
            {
                m_state = value;
                // The enum value indexes m_brushes directly, so enum order and array slots must
                // match.
                Background = m_brushes[(int)m_state];
            }
        }

        System.Windows.Media.Brush[] m_brushes;
        public GarbageCan()
        {
            m_brushes = new System.Windows.Media.Brush[(int)State.count];
            m_brushes[(int)State.ClosedEnabled] = NarrowItDown.Resources.ImageLibrary.TrashCan.ClosedEnabled.BrushFromBitmap();
            m_brushes[(int)State.OpenEnabled] = NarrowItDown.Resources.ImageLibrary.TrashCan.OpenEnabled.BrushFromBitmap();
            m_brushes[(int)State.OpenDisabled] = NarrowItDown.Resources.ImageLibrary.TrashCan.OpenDisabled2.BrushFromBitmap();
            m_brushes[(int)State.ClosedConfirmed] = NarrowItDown.Resources.ImageLibrary.TrashCan.ClosedConfirmed.BrushFromBitmap();

            // Going through the property, not the field, also sets the first background.
            state = State.ClosedEnabled;

            Click += GarbageCan_Click;
        }

        void GarbageCan_Click(object sender, EventArgs e)
        {
            // Clicks in OpenDisabled or ClosedConfirmed do nothing, so a confirmed can does not
            // raise CanClosed again until something outside changes its state.
            if (state == State.OpenEnabled || (state == State.ClosedEnabled && Params.sParams.AllowEmptyDiscard))
            {
                // successfully dumped stuff in the can
                state = State.ClosedConfirmed;

                if (CanClosed != null)
                {
                    CanClosed(this);
                }
            }
        }

        public delegate void CanClosedHandler(object sender);
    }
}
