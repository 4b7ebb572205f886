/*
 * Declares a two-valued enum for choosing a denomination distribution.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using mivaVel.Denominations;

namespace AdditionPlus
{
    public enum DenominationDistribution
    {
        /// <summary>
        /// Because All is zero, it is the default value of any unset field of this type.
        /// </summary>
        All = 0,
        Subset = 1
    }
}
