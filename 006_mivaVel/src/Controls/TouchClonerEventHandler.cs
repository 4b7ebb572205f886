/*
 * Declares the handler delegate for touch cloner events, taking TouchClonerEventArgs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using mivaVel.Input;

namespace mivaVel.Controls
{
    public delegate void TouchClonerEventHandler(object sender, TouchClonerEventArgs e);
}
