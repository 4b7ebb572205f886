using System;

namespace mivaVel.Table.Utilities
{
    /// <summary>
    /// Generic EventArgs to carry data.
    /// </summary>
    /// <typeparam name="TData">Event data.</typeparam>
    public class DataEventArgs<TData> : System.EventArgs
    {
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value> The data.</value>
        public TData Data { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataEventArgs{TData}"/> class.
        /// </summary>
        /// <param name="data">Event data.</param>
        public DataEventArgs(TData data)
        {
            // The data is set only here and cannot be changed afterwards.
            Data = data;
        }
    }
}
