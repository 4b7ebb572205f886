/*
 * Creates the root user control, hands it to a Container<AdditionManager> built in the
 * constructor, and forwards each new size to that container.
 */
using System.Windows;
using System.Windows.Controls;

using mivaVel.Preview;
using System.Windows.Controls.Primitives;

namespace Addition
{
    public partial class Main : UserControl
    {
        #region Member Variables
        private Container<AdditionManager> m_PreviewContainer = null;
        #endregion

        #region Initialize
        public Main()
        {
            this.InitializeComponent();
            this.SizeChanged += new SizeChangedEventHandler(Main_SizeChanged);

            m_PreviewContainer = new Container<AdditionManager>(this);
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs on every resize of this control.
        /// </summary>
        private void Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_PreviewContainer.HandleSizeChanged(e.NewSize);
        }
        #endregion
    }
}
