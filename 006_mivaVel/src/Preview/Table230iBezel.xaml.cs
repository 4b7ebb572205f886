/*
 * Code-behind for a bezel control that gives IBezel users its content and icon grids. It scales
 * its whole layout to a requested size by dividing that size by the root's design size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace mivaVel.Preview
{
    public partial class Table230iBezel : UserControl, IBezel
    {
        public Table230iBezel()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        public UIElement Self
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Grid into which callers place the framed content.
        /// </summary>
        public Grid InnerContent
        {
            get
            {
                return BezelContent;
            }
        }

        public Grid IconContent
        {
            get
            {
                return BezelIcon;
            }
        }

        /// <summary>
        /// The scale is the requested width over the root's design width; 400 on an 800-wide root,
        /// for example, gives ScaleX 0.5. The value can only be set, not read back.
        /// </summary>
        public double TargetWidth
        {
            set
            {
                BezelScaleTransform.ScaleX = value / BezelRoot.Width;
            }
        }

        public double TargetHeight
        {
            set
            {
                BezelScaleTransform.ScaleY = value / BezelRoot.Height;
            }
        }
    }
}
