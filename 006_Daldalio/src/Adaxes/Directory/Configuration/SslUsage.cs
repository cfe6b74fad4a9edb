/*
 * SSL usage setting; Undefined is -1, so default(SslUsage) is 0, ForSensitiveOperationsOnly.
 */
namespace Daldalio.Adaxes.Directory.Configuration;

internal enum SslUsage
{
    Undefined = -1,
    ForSensitiveOperationsOnly,
    Always
}
