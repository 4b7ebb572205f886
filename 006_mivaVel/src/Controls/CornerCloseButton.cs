using mivaVel.Resources;
using mivaVel.Table;
using System;
using System.Windows;
using System.Windows.Controls;
using mivaVel.Input;
using System.Windows.Media.Imaging;

namespace mivaVel.Controls
{
    /// <summary>
    /// A CornerButton that closes the app once it has been tapped the required number of times.
    /// </summary>
    public class CornerCloseButton : CornerButton
    {
        /// <summary>
        /// Automatically closes the application if true
        /// </summary>
        private bool m_autoclose = true;

        /// <summary>
        /// Initializes a new instance of the CornerCloseButton class
        /// </summary>
        public CornerCloseButton()
        {
            // The number of taps equals the learner count, clamped by RequiredClicks to 1 to 4.
            // With four learners, for example, the button visits each corner once before the app
            // closes.
            RequiredClicks = TableManager.TotalLearners;
            StartingDock = CornerDock.TopRightCorner;
            SetImage(new BitmapImage(ImageLibrary.CornerCloseButton));

            ClickComplete += OnClickComplete;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the application should close when clicked the required amount of times
        /// </summary>
        public bool AutoClose
        {
            get
            {
                return m_autoclose;
            }
            set
            {
                m_autoclose = value;
            }
        }

        /// <summary>
        /// Handles the sequence getting all of the clicks and attempts to close the application
        /// </summary>
        /// <param name="sender">object that called this method</param>
        /// <param name="e">event parameters</param>
        void OnClickComplete(object sender, EventArgs e)
        {
            // If AutoClose is false, completing the sequence only resets the button, and other
            // ClickComplete handlers still run.
            if(m_autoclose)
            {
                TableManager.Close();
            }
        }
    }
}
