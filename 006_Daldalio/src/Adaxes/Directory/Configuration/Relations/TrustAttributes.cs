/*
 * Bit flags for a trust's attributes, combinable by OR; for example NonTransitive |
 * QuarantinedDomain gives 5.
 */
#nullable enable
using System;

namespace Daldalio.Adaxes.Directory.Configuration.Relations;

[Flags]
internal enum TrustAttributes
{
    NonTransitive = 1,
    UplevelOnly = 2,
    QuarantinedDomain = 4,
    ForestTransitive = 8,
    CrossOrganization = 0x10,
    WithinForest = 0x20,
    TreatAsExternal = 0x40,
    UsesRc4Encryption = 0x80,
    CrossOrganizationNoTgtDelegation = 0x200,
    PimTrust = 0x400
}
