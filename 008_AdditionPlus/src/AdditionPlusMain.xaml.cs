/*
 * Builds a user control that wraps itself in a Container of AdditionPlusControl, sets that
 * container's inner content to a stretched black background image, and passes each new size of the
 * control on to the container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using mivaVel.Preview;

namespace AdditionPlus
{
    public partial class AdditionPlusMain : UserControl
    {
        private Container<AdditionPlusControl> m_PreviewMaster;

        public AdditionPlusMain()
        {
            InitializeComponent();

            this.SizeChanged += new SizeChangedEventHandler(AdditionPlusMain_SizeChanged);

            m_PreviewMaster = new Container<AdditionPlusControl>(this);

            // Stretch.Fill scales the image to fill the inner content's bounds without keeping its
            // aspect ratio.
            m_PreviewMaster.InnerContent.Background = new ImageBrush() { ImageSource = new BitmapImage(AdditionPlus.Resources.ImageLibrary.Backgrounds.Black), Stretch = Stretch.Fill };
        }

        private void AdditionPlusMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_PreviewMaster.HandleSizeChanged(e.NewSize);
        }
    }
}
