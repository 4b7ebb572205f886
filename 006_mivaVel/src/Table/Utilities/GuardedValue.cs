/*
 * Holds one value of type T whose getter and setter each lock on the wrapper instance, so reads
 * and writes of the stored field never overlap.
 */
namespace mivaVel.Table.Utilities
{
    public class GuardedValue<T>
    {
        T m_Value;
        public T Value
        {
            get
            {
                lock(this)
                {
                    return m_Value;
                }
            }
            set
            {
                lock(this)
                {
                    m_Value = value;
                }
            }
        }
        public bool IsSet
        {
            // This reads Value through the locked getter; when T is a non-nullable value type, the
            // comparison with null is always true.
            get { return Value != null; }
        }
        public GuardedValue(T v)
        {
            this.Value = v;
        }
    }
}
