/*
 * Names the two kinds of table effect, instruction and compliment; the file declares only this
 * enumeration.
 */
using System.Windows;
using System.Windows.Media.Animation;


using System.Windows.Threading;

using mivaVel.Content;
using System.Windows.Controls;
using mivaVel.Input;
using mivaVel.Controls;

namespace mivaVel.Table
{
    public enum TableEffectType
    {
        Instruction,
        Compliment,
    }
}
