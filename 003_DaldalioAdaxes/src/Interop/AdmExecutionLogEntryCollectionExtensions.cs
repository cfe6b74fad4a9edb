using System;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// Copying between execution logs known only by their COM interface.
    /// </summary>
    public static class AdmExecutionLogEntryCollectionExtensions
    {
        /// <summary>
        /// Adds the entries of <paramref name="source"/> to <paramref name="target"/>, in order.
        /// </summary>
        public static void CopyTo(this IAdmExecutionLogEntryCollection source, IAdmExecutionLogEntryCollection target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            foreach (IAdmExecutionLogEntry entry in source)
            {
                target.Add(entry);
            }
        }
    }
}
