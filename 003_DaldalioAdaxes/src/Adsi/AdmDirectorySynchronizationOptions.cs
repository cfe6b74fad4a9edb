using System;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Options of directory synchronization.
    /// </summary>
    [Flags]
    public enum AdmDirectorySynchronizationOptions
    {
        None = 0,
        ObjectSecurity = 1,
        ParentsFirst = 2048,
        PublicDataOnly = 8192,
        /// <summary>
        /// int.MinValue sets only the sign bit, 0x80000000, so this flag overlaps none of the
        /// others when combined.
        /// </summary>
        IncrementalValues = int.MinValue,
    }
}
