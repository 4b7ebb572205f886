/*
 * Wraps a FrameworkElement in the touch-aware base element and adds stacking control for elements
 * placed on a Canvas. A static counter shared by every instance hands out rising z-indexes, so the
 * element most recently promoted through AssignNextZIndex draws above the others. ResetZIndex
 * drops an element to the bottom.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace mivaVel
{
    public class InteractiveFrameworkElement : InteractiveUIElement
    {

        #region Member Variables

        private const int StartingZIndex = 1000;
        private const int LOWEST_Z_INDEX = -1;

        #endregion

        #region Member Variables

        private FrameworkElement m_element;

        #endregion

        #region Public Static Properties

        private static int m_iCurrentZIndex = StartingZIndex;

        public static int CurrentZIndex
        {
            get { return m_iCurrentZIndex; }
        }

        #endregion

        #region Constructors

        public InteractiveFrameworkElement( FrameworkElement element )
            : base( element )
        {
            m_element = element;
        }

        #endregion

        #region Public Properties

        public FrameworkElement FrameworkElement
        {
            get { return m_element; }
        }

        #endregion

        #region Public Methods

        public void Attach( Behavior<InteractiveFrameworkElement> behavior )
        {
            behavior.Attach( this );
        }

        public void Detach( Behavior<InteractiveFrameworkElement> behavior )
        {
            behavior.Detach();
        }

        public void AssignNextZIndex()
        {
            // The counter is post-incremented, so the first call assigns 1000 and leaves the
            // counter at 1001 for the next element.
            AssignZIndex( m_iCurrentZIndex++ );
        }

        public void AssignZIndex( int zIndex )
        {
            // Only a Canvas parent honors the attached ZIndex, and an equal value skips the write.
            if ( m_element.Parent is Canvas && zIndex != Canvas.GetZIndex( m_element ) )
            {
                Canvas.SetZIndex( m_element, zIndex );
            }
        }


        public void ResetZIndex()
        {
            // A value of -1 sits below any sibling left at the default ZIndex of 0.
            if ( m_element.Parent is Canvas )
                Canvas.SetZIndex( m_element, LOWEST_Z_INDEX );
        }

        #endregion

    }
}
