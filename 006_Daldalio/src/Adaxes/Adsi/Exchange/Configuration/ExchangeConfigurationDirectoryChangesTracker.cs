/*
 * Watches the Exchange configuration of on-premise organizations for directory changes, with one
 * DirectoryChangesTracker per registered organization. AddOrganization roots a tracker at the
 * organization's DN on its replica server and limits it to a fixed list of Exchange object
 * classes. HasChanged then polls every registered tracker, reloads each stale one, and reports
 * whether any was stale.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class ExchangeConfigurationDirectoryChangesTracker : ExchangeConfigurationChangesTracker
{
    public override bool HasChanged()
    {
        bool isOutDated = false;
        // The loop does not stop at the first stale tracker, so every stale tracker is reloaded in
        // one pass and is current for the next poll.
        foreach (DirectoryChangesTracker tracker in directoryTrackers)
        {
            if (!tracker.IsUpToDate)
            {
                isOutDated = true;
                tracker.Reload();
            }
        }
        return isOutDated;
    }

    public void AddOrganization(OnPremiseExchangeOrganization organization)
    {
        AdsPath path = new(AdsiHelper.GetObjectReplicaServerName(organization.DN), organization.DN.ToString());
        // An organization whose replica server can't be resolved is left untracked, and the method
        // returns without error.
        if (path.Server.IsNullOrEmpty())
        {
            return;
        }

        string[] objectClasses = new string[]
        {
            "msExchOrganizationContainer",
            "msExchAdminGroup",
            "msExchExchangeServer",
            "msExchWebServicesVirtualDirectory",
            "msExchPrivateMDB",
            "msExchUMDialPlan",
            "msExchAddressBookMailboxPolicy",
            "msExchMailboxRecipientTemplate",
            "msExchMobileMailboxPolicy",
            "msExchOWAMailboxPolicy",
            "msExchRBACPolicy",
            "msExchSharingPolicy",
            "msExchFedOrgId",
            "msExchUMRecipientTemplate",
        };
        DirectoryChangesTracker tracker = new(path, objectClasses, true);
        directoryTrackers.Add(tracker);
    }

    private readonly List<DirectoryChangesTracker> directoryTrackers = new();
}
