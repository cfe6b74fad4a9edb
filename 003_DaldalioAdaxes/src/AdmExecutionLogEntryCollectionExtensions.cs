using System;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// Copying between execution logs known only by their COM interface. In the root namespace, so
    /// that every caller under it finds it without a using directive.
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
