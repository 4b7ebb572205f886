/*
 * Enumerates the table kinds, with None as the zero default.
 */
namespace mivaVel.Table
{
    public enum TableType
    {
        None = 0,
        Table230i,
        Table442i,
        Surface,
    }
}
