/*
 * Hosts a preview control inside a bezel frame that matches the screen. The constructor picks the
 * bezel and its aspect ratio from the screen width, and a scale or stretch icon from
 * TableManager's display type. It then places the bezel in the Preview panel and creates the
 * PreviewClass control inside the bezel's inner grid. TableManager is initialized on that grid,
 * and a toolbar is added whose buttons call the control's next and previous question methods.
 * HandleSizeChanged later resizes the panel and fits the bezel to the new size while keeping the
 * chosen ratio.
 */
using System.Windows.Controls;

using System.Windows;
using System.Windows.Media.Imaging;
using mivaVel.Table;
using mivaVel.Table.Utilities;
using mivaVel.Controls;

namespace mivaVel.Preview
{
    public class Container<PreviewClass> where PreviewClass : FrameworkElement, INavigable, new()
    {
        /// <summary>
        /// Exactly this screen width selects the 16:9 bezel; every other width gets the 4:3 bezel.
        /// </summary>
        private const double k442iWidth = 1920;

        private double fAspectRatio = 1.0;
        private IBezel m_BezelControl = null;
        private PreviewClass m_Control = null;
        private Panel m_Preview = null;
        
        public Container(Control mainWidget)
        {
            Image bezelIcon = new Image();

            // mainWidget must contain a Panel named Preview; if the name is missing, m_Preview
            // stays null and the later Children.Add throws.
            m_Preview = (Panel)mainWidget.FindName("Preview");

            if (Display.GetScreenWidth() == k442iWidth)
            {
                m_BezelControl = new Table442iBezel();
                fAspectRatio = (16.0/9.0);
                
                if (TableManager.StretchOrScale == TableManager.DisplayType.Scale)
				{
					bezelIcon.Source = new BitmapImage(Resources.ImageLibrary.Preview.ScaleIcon442i);
				}
				else
				{
					bezelIcon.Source = new BitmapImage(Resources.ImageLibrary.Preview.StretchIcon442i);
				}
            }
            else
            {
                m_BezelControl = new Table230iBezel();
                fAspectRatio = (4.0 / 3.0);

                if (TableManager.StretchOrScale == TableManager.DisplayType.Scale)
				{
					bezelIcon.Source = new BitmapImage(Resources.ImageLibrary.Preview.ScaleIcon230i);
				}
				else
				{
					bezelIcon.Source = new BitmapImage(Resources.ImageLibrary.Preview.StretchIcon230i);
				}
            }

            // Set background size to be same as Emulator.  In plug-ins, we want to fit the screen
            Display.SetBackgroundSize( 1024, 768, false );       

            m_Preview.Children.Add(m_BezelControl.Self);

            // The new() constraint lets the container build the preview control itself before
            // placing it in the bezel.
            m_Control = new PreviewClass();

            m_BezelControl.InnerContent.Children.Add(m_Control);
            m_BezelControl.IconContent.Children.Add(bezelIcon);

            // TableManager is initialized after the control is placed, with the bezel's inner grid
            // as the table area.
            TableManager.Initialize(mainWidget, m_BezelControl.InnerContent);

            TableToolbar ctrlPreviewToolbar = new TableToolbar();
            // The enabled states are read once here, so later changes to the control's support
            // flags do not reach the toolbar.
            ctrlPreviewToolbar.IsNextButtonEnabled = m_Control.IsNextQuestionSupported;
            ctrlPreviewToolbar.IsPreviousButtonEnabled = m_Control.IsPrevQuestionSupported;
            ctrlPreviewToolbar.NextButtonClick += ((s,e) => { m_Control.NextQuestion(); });
            ctrlPreviewToolbar.PreviousButtonClick += ((s, e) => { m_Control.PrevQuestion(); });
            m_Preview.Children.Add(ctrlPreviewToolbar);
        }

        public void HandleSizeChanged(System.Windows.Size size)
        {
            m_Preview.Width = size.Width;
            m_Preview.Height = size.Height;

            // With the 16:9 bezel, 1000 by 400 gives a ratio of 2.5, which exceeds 1.78, so the
            // target is about 711 by 400; 800 by 800 gives 1.0, so the target is 800 by 450. A
            // zero height or a zero size yields a 0 by 0 target in either branch.
            double CurrentRatio = size.Width / size.Height;

            if (CurrentRatio > fAspectRatio)
            {
                // too wide, limit by height
                m_BezelControl.TargetWidth = size.Height * fAspectRatio;
                m_BezelControl.TargetHeight = size.Height;
            }
            else 
            {
                // too tall, limit by width
                m_BezelControl.TargetWidth = size.Width;
                m_BezelControl.TargetHeight = size.Width / fAspectRatio;
            }
        }

        public Panel InnerContent
        {
            // The same grid that was passed to TableManager.Initialize.
            get { return m_BezelControl.InnerContent; }
        }

        public FrameworkElement Controller
        {
            // The preview control created in the constructor.
            get { return (FrameworkElement)m_Control; }
        }

    }

}
