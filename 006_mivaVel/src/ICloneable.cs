using System;

namespace mivaVel
{
    /// <summary>
    /// Project-local clone contract in the mivaVel namespace.
    /// </summary>
    public interface ICloneable
    {
        object Clone();
    }
}
