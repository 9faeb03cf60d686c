// FlagUtils.cs
using UnityEngine;

namespace SimpleAI
{
    /// <summary>
    /// Flags are bit masks in an int, and flag may hold several bits. TestFlag is true if any of
    /// them is set; for example, TestFlag(6, 3) is true. SetFlag and ClearFlag return the new
    /// value, which callers must assign.
    /// </summary>
    public static class FlagUtils
    {
        /// <summary>
        /// check if a specific flag is set
        /// </summary>
        public static bool TestFlag(int flags, int flag)
        {
            // bitwise "and"
            // bitwise "and" the two values and
            // check if the result is non-zero
            // if it is non-zero then the flag is set to 1
            // therefore return true
            return ((flags & flag) != 0);
        }

        /// <summary>
        /// set the flag
        /// </summary>
        public static int SetFlag(int flags, int flag)
        {
            // "or" the two values (the flags and the flag)
            return (flags = flags | flag);
        }

        /// <summary>
        /// clear a flag
        /// </summary>
        public static int ClearFlag(int flags, int flag)
        {
            // use "and" to clear the bit
            return (flags & ~flag);
        }
    }
}
