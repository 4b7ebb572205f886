/*
 * Root control of the preview. It wraps a HotSpotsManager in a Container built around this control
 * and passes the new size from each SizeChanged event on to that container.
 */
using System.Windows;
using System.Windows.Controls;
using mivaVel.Preview;


namespace HotSpotsPreview
{
    public partial class Main : UserControl
    {

        #region Vars

        Container<HotSpots.HotSpotsManager> m_PreviewMaster;

        #endregion

        #region Constructors

        public Main()
        {
            this.InitializeComponent();
            // The handler reads m_PreviewMaster, which the constructor assigns right after this
            // subscription.
            this.SizeChanged += Main_SizeChanged;

            m_PreviewMaster =
                new Container<HotSpots.HotSpotsManager>(this);
        }

        private void Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
          m_PreviewMaster.HandleSizeChanged(e.NewSize);
        }

        #endregion

		#region Methods

        #endregion

        #region Event Handlers

        #endregion

        #region Properties

        #endregion

        #region Structures

        #endregion
    }
}
