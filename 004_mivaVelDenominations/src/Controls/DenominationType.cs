namespace mivaVel.Denominations.Controls
{
    /// <summary>
    /// Country coin sets, or a plain block with no currency.
    /// </summary>
    public enum DenominationType
    {
        Australia,
        China,
        Russia,
        Brazil,
        Mexico,
        Canada,
        Europe,
        US,
        UK,
        Block
    }
}
