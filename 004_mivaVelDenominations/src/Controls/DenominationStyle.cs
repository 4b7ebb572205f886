/*
 * Two denomination styles, Single and Collection; Lite and AssetPack are alias names that share
 * their values.
 */
using System;

namespace mivaVel.Denominations.Controls
{
    public enum DenominationStyle
    { 
        Single,
        Collection,
        Lite = Single,
        AssetPack = Collection,
    }
}
