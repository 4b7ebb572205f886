namespace mivaVel.Table.Utilities
{
    /// <summary>
    /// Class that provides debugging utility functions when at a development table.
    /// </summary>
    public class Diagnostics
    {
        /// <summary>
        /// Captures the current stack trace with source locations.
        /// </summary>
        public static void DisplaySourceLocation()
        {
            var st = new System.Diagnostics.StackTrace(true);  //true says to look for line numbers, etc.
            // Frame 1 is the caller of this method.
            var sf = st.GetFrame(1);
            var stArray = st.GetFrames();
        }
    }
}
