/*
 * Preview page that hosts the multiple-choice game manager inside a preview container and passes
 * each new page size on to that container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MultipleChoice;
using mivaVel.Input;
using mivaVel.Preview;

namespace MultipleChoicePreview
{
    public partial class Main : UserControl
    {
        Container<MultipleChoiceManager> m_PreviewContainer;
        public Main()
        {
            InitializeComponent();
            SizeChanged += Main_SizeChanged;

            m_PreviewContainer = new Container<MultipleChoiceManager>(this);
        }

        void Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_PreviewContainer.HandleSizeChanged(e.NewSize);
        }
    }
}
