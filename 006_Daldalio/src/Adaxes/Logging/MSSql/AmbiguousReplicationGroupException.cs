/*
 * Exception thrown when an MSSQL database belongs to more than one replication group, with a
 * message built from that database. It derives from COMException and sets a fixed HResult, so COM
 * callers receive an error code. Its serialization constructor rebuilds the exception from
 * serialized data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Logging.MSSql
{
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1058:TypesShouldNotExtendCertainBaseTypes", Justification = "It is for backward compatibility")]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "It is for backward compatibility")]
    public class AmbiguousReplicationGroupException : COMException
    {
        internal AmbiguousReplicationGroupException(MSSqlDatabase database)
            : base(BuildMessage(database))
        {
            // Set after the base constructor, so it replaces the HResult that COMException would
            // otherwise carry.
            HResult = unchecked((int)0x80004005);
        }

        protected AmbiguousReplicationGroupException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string BuildMessage(MSSqlDatabase database)
        {
            // The database is formatted into the template as a format argument, under the current
            // culture.
            return String.Format(
                CultureInfo.CurrentCulture,
                LoggingStrings.ErrorDBBelongManyReplicationGroupsTemplate,
                database
            );
        }
    }
}
