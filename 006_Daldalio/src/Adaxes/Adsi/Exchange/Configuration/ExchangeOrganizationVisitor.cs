/*
 * Walks an Exchange organization's configuration tree depth first, visiting each object before its
 * children. The order is the organization; then, for on-premise organizations only, each
 * administrative group with its servers and their mailbox databases; then the policy collections,
 * dial plans and UM mailbox policies in a fixed order. Any Visit method returning false stops the
 * whole walk, because each level passes false up to its caller and VisitOrganization returns at
 * once. Subclasses override VisitObject to act on every node, or a specific method to act on one
 * kind.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal abstract class ExchangeOrganizationVisitor
{
    public virtual void VisitOrganization(ExchangeOrganization organization)
    {
        if (!VisitObject(organization))
        {
            return;
        }

        // The cast relies on an OnPremise location meaning the object is an
        // OnPremiseExchangeOrganization; any other type here raises InvalidCastException.
        if (organization.Location == ExchangeLocation.OnPremise)
        {
            foreach (ExchangeAdministrativeGroup administrativeGroup in ((OnPremiseExchangeOrganization)organization).AdministrativeGroups)
            {
                if (!VisitAdministrativeGroup(administrativeGroup))
                {
                    return;
                }
            }
        }

        // Collections are read with suppressException true, so a kind whose query failed is walked
        // as empty rather than throwing. Address-book, managed-folder, OWA and role-assignment
        // policies all go through VisitMailboxPolicy, so the visit method alone does not tell them
        // apart.
        foreach (MailboxPolicy policy in organization.GetAddressBookPolicies(true))
        {
            if (!VisitMailboxPolicy(policy))
            {
                return;
            }
        }

        foreach (MailboxPolicy policy in organization.GetManagedFolderPolicies(true))
        {
            if (!VisitMailboxPolicy(policy))
            {
                return;
            }
        }

        foreach (MobileDevicesMailboxPolicy policy in organization.GetMobileDevicesPolicies(true))
        {
            if (!VisitMobileDevicesMailboxPolicy(policy))
            {
                return;
            }
        }

        foreach (MailboxPolicy policy in organization.GetOwaPolicies(true))
        {
            if (!VisitMailboxPolicy(policy))
            {
                return;
            }
        }

        foreach (RetentionPolicy policy in organization.GetRetentionPolicies(true))
        {
            if (!VisitRentionPolicy(policy))
            {
                return;
            }
        }

        foreach (MailboxPolicy policy in organization.GetRoleAssignmentPolicies(true))
        {
            if (!VisitMailboxPolicy(policy))
            {
                return;
            }
        }

        foreach (SharingPolicy policy in organization.GetSharingPolicies(true))
        {
            if (!VisitSharingPolicy(policy))
            {
                return;
            }
        }

        foreach (UMDialPlan dialPlan in organization.GetUMDialPlans(true))
        {
            if (!VisitUMDialPlan(dialPlan))
            {
                return;
            }
        }

        foreach (UMMailboxPolicy policy in organization.GetUMMailboxPolicies(true))
        {
            if (!VisitUMMailboxPolicy(policy))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Returns false, stopping the caller's walk, when either the group itself or any of its
    /// servers asks to stop; the server loop ends at the first false.
    /// </summary>
    protected virtual bool VisitAdministrativeGroup(ExchangeAdministrativeGroup administrativeGroup)
    {
        if (!VisitObject(administrativeGroup))
        {
            return false;
        }

        foreach (ExchangeServer server in administrativeGroup.Servers)
        {
            if (!VisitServer(server))
            {
                return false;
            }
        }

        return true;
    }

    protected virtual bool VisitServer(ExchangeServer server)
    {
        if (!VisitObject(server))
        {
            return false;
        }

        foreach (ExchangeMailboxDatabase database in server.Databases)
        {
            if (!VisitMailboxDatabase(database))
            {
                return false;
            }
        }
        return true;
    }

    protected virtual bool VisitMailboxDatabase(ExchangeMailboxDatabase mailboxDatabase)
    {
        if (!VisitObject(mailboxDatabase))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each specific policy visit defaults to VisitMailboxPolicy, so overriding that one method
    /// reaches all policy kinds unless a specific method is also overridden.
    /// </summary>
    protected virtual bool VisitMobileDevicesMailboxPolicy(MobileDevicesMailboxPolicy mailboxPolicy)
    {
        if (!VisitMailboxPolicy(mailboxPolicy))
        {
            return false;
        }
        return true;
    }

    protected virtual bool VisitRentionPolicy(RetentionPolicy mailboxPolicy)
    {
        if (!VisitMailboxPolicy(mailboxPolicy))
        {
            return false;
        }
        return true;
    }

    protected virtual bool VisitSharingPolicy(SharingPolicy mailboxPolicy)
    {
        if (!VisitMailboxPolicy(mailboxPolicy))
        {
            return false;
        }
        return true;
    }

    protected virtual bool VisitUMMailboxPolicy(UMMailboxPolicy mailboxPolicy)
    {
        if (!VisitMailboxPolicy(mailboxPolicy))
        {
            return false;
        }
        return true;
    }

    protected virtual bool VisitMailboxPolicy(MailboxPolicy mailboxPolicy)
    {
        if (!VisitObject(mailboxPolicy))
        {
            return false;
        }
        return true;
    }

    protected virtual bool VisitUMDialPlan(UMDialPlan umDialPlan)
    {
        if (!VisitObject(umDialPlan))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The default accepts every object, so the base walk covers the whole tree and does nothing.
    /// </summary>
    protected virtual bool VisitObject(ExchangeConfigurationObject configurationObject)
    {
        return true;
    }
}
