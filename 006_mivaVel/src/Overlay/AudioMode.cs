/*
 * Enumerates audio modes: none, speak, spell, file or random, with None as the zero default; the
 * file declares only this enumeration.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using System.Windows.Media.Animation;

using mivaVel.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using static mivaVel.Resources.ImageLibrary;
using mivaVel.Resources ;
using mivaVel.Table.Utilities;

using mivaVel.TextToSpeech;

namespace mivaVel.Overlay
{
    public enum AudioMode
    {
		None = 0,
        Speak,
        Spell,
		File,
		Random,
    }
   
}
