/*
 * Trust direction flags; Disabled is 0, and Bidirectional 3 equals Inbound | Outbound.
 */
#nullable enable
using System;

namespace Daldalio.Adaxes.Directory.Configuration.Relations;

[Flags]
internal enum TrustDirection
{
    Disabled = 0,
    Inbound = 1,
    Outbound = 2,
    Bidirectional = 3
}
