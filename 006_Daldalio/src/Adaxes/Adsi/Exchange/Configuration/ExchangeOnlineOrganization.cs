/*
 * The Exchange Online kind of organization: its location is fixed to ExchangeOnline, it is not
 * reachable over LDAP, and it reports ADM_EXCHANGE_ONLINE as its only server version. It reports
 * every policy kind and unified messaging as supported. Tenant ID, display name and Azure domain
 * name are copied from the builder in PreInit. One constructor takes only the builder; the other
 * also forwards dial plan and policy builders to the base class.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class ExchangeOnlineOrganization : ExchangeOrganization
{
    public ExchangeOnlineOrganization(ExchangeOnlineOrganizationBuilder objectBuilder) : base(objectBuilder)
    {
    }

    public ExchangeOnlineOrganization(
        ExchangeOnlineOrganizationBuilder objectBuilder,
        IList<UMDialPlanBuilder> dialPlanBuilders,
        IList<UMMailboxPolicyBuilder>? umMailboxPolicyBuilders,
        IList<MailboxPolicyBuilder>? addressBookPolicyBuilders,
        IList<MailboxPolicyBuilder>? managedFolderPolicyBuilders,
        IList<MobileDevicesMailboxPolicyBuilder>? mobileDevicesMailboxPolicyBuilders,
        IList<MailboxPolicyBuilder>? owaPolicyBuilders,
        IList<RetentionPolicyBuilder>? retentionPolicyBuilders,
        IList<MailboxPolicyBuilder>? roleAssignmentPolicyBuilders,
        IList<SharingPolicyBuilder>? sharingPolicyBuilders) : base(objectBuilder, dialPlanBuilders, umMailboxPolicyBuilders, addressBookPolicyBuilders, managedFolderPolicyBuilders, mobileDevicesMailboxPolicyBuilders, owaPolicyBuilders, retentionPolicyBuilders, roleAssignmentPolicyBuilders, sharingPolicyBuilders)
    {
    }

    public override ExchangeLocation Location => ExchangeLocation.ExchangeOnline;

    public override bool IsAccessibleViaLdap => false;

    public override bool AreAddressBookPoliciesSupported() => true;

    public override bool AreManagedFolderMailboxPoliciesSupported() => true;

    public override bool AreSharingPoliciesSupported() => true;

    public override bool AreRoleAssignmentPoliciesSupported() => true;

    public override bool AreRetentionPoliciesSupported() => true;

    public override bool AreMobileDevicesMailboxPoliciesSupported() => true;

    public override bool AreOwaMailboxPoliciesSupported() => true;

    public override ADM_EXCHANGE_VERSION[] GetServerVersions() => new ADM_EXCHANGE_VERSION[] { ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE };

    public override bool IsUnifiedMessagingSupported() => true;

    public Guid TenantId => tenantId;

    public string AzureDomainName => azureDomainName;

    /// <summary>
    /// The display name is the tenant name taken from the builder as is, not derived from other
    /// fields.
    /// </summary>
    protected override string BuildDisplayName() => displayName;

    /// <summary>
    /// The builder must be an ExchangeOnlineOrganizationBuilder, or the cast below throws.
    /// </summary>
    protected override void PreInit(ExchangeOrganizationBuilder builder)
    {
        // The base class state is set up before the Exchange Online fields are copied.
        base.PreInit(builder);
        ExchangeOnlineOrganizationBuilder buildr = (ExchangeOnlineOrganizationBuilder)builder;
        tenantId = buildr.TenantId;
        displayName = buildr.DisplayName;
        azureDomainName = buildr.AzureDomainName;
    }


    /// <summary>
    /// These fields are assigned in PreInit rather than in a constructor, hence the null-forgiving
    /// initializers.
    /// </summary>
    private string displayName = null!;
    private Guid tenantId;
    private string azureDomainName = null!;
}
