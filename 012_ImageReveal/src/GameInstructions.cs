/*
 * Carries a single instruction text as a settable string property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ImageReveal
{
    public	class GameInstructions
    {
        public string InstText { get; set; }
    }
}
