using System;

namespace mivaVel.Table
{
    /// <summary>
    /// Event arguments for the table effect.
    /// </summary>
    public sealed class TableEffectEventArgs : EventArgs
    {
        /// <summary>
        /// Table effect.
        /// </summary>
        private TableEffect m_effect;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TableEffectEventArgs(TableEffect effect)
        {
            // No null check; the effect is kept by reference, so later changes to it are visible
            // to handlers.
            m_effect = effect;
        }

        /// <summary>
        /// Gets value of table effect.
        /// </summary>
        public TableEffect TableEffect
        {
            get { return m_effect; }
        }
    }
}
