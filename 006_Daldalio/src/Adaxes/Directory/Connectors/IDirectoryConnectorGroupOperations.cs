/*
 * Group operations for a connector: member listing, filtering DNs by membership, domain checks,
 * and the setting for whether a manager can update membership with native tools.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorGroupOperations
{
    /// <summary>
    /// Members come back keyed by GUID, so each GUID appears at most once; includeAdsPath and
    /// removeSelfFromResult shape the result, and the token lets long listings be cancelled.
    /// </summary>
    IDictionary<Guid, AdsPath> GetGroupMembers(AdsPath groupPath, bool directOnly, bool includeAdsPath, bool removeSelfFromResult, DirectoryConnectorOperationContext context, CancellationToken cancellationToken);
    ICollection<string> FilterByMembership(AdsPath groupPath, ICollection<string> distinguishedNames, bool directOnly, DirectoryConnectorOperationContext context);
    bool CanHaveMembersInDomain(AdsPath groupPath, string domainName, DirectoryConnectorOperationContext context);
    bool GetManagerCanUpdateMembersViaNativeTools(AdsPath objectPath, DirectoryConnectorOperationContext context);
    /// <summary>
    /// Takes both the old and new managedBy values, either of which may be null, along with the
    /// flag to apply.
    /// </summary>
    void SetManagerCanUpdateMembershipViaNativeTools(AdsPath objectPath, string? oldManagedBy, string? newManagedBy, bool value, DirectoryConnectorOperationContext context);
}
