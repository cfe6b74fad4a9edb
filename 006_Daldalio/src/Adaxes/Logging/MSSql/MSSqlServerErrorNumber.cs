/*
 * Named SQL Server error numbers for invalid object name and unique key violation.
 */
using System.Resources;

namespace Daldalio.Adaxes.Logging.MSSql;

internal class MSSqlServerErrorNumber
{
    public const int InvalidObjectName = 208;
    public const int UniqueKeyViolation = 2627;
}
