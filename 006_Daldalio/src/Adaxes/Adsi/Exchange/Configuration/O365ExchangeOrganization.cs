using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
    /// <summary>
    /// Exchange organization backed by a single hosted tenant; every policy kind is reported as
    /// supported and the server version list holds only the hosted value.
    /// </summary>
    class O365ExchangeOrganization : ExchangeOrganization
    {
        /// <summary>
        /// Set in PreInit from the builder; BuildDisplayName and Tenant read it, so it must be
        /// assigned before either is used.
        /// </summary>
        private O365Tenant tenant;

        /// <summary>
        /// Builds the organization without any policy builder lists.
        /// </summary>
        public O365ExchangeOrganization(O365ExchangeOrganizationBuilder objectBuilder)
            : base (objectBuilder)
        {

        }

        /// <summary>
        /// Passes each policy builder list through to the base constructor unchanged.
        /// </summary>
        public O365ExchangeOrganization(O365ExchangeOrganizationBuilder objectBuilder,
            IList<UMDialPlanBuilder> dialPlanBuilders,
            IList<UMMailboxPolicyBuilder> umMailboxPolicyBuilders,
            IList<MailboxPolicyBuilder> addressBookPolicyBuilders,
            IList<MailboxPolicyBuilder> managedFolderPolicyBuilders,
            IList<MobileDevicesMailboxPolicyBuilder> mobileDevicesMailboxPolicyBuilders,
            IList<MailboxPolicyBuilder> owaPolicyBuilders,
            IList<RetentionPolicyBuilder> retentionPolicyBuilders,
            IList<MailboxPolicyBuilder> roleAssignmentPolicyBuilders,
            IList<SharingPolicyBuilder> sharingPolicyBuilders)
            : base(objectBuilder,
            dialPlanBuilders,
            umMailboxPolicyBuilders,
            addressBookPolicyBuilders,
            managedFolderPolicyBuilders,
            mobileDevicesMailboxPolicyBuilders,
            owaPolicyBuilders,
            retentionPolicyBuilders,
            roleAssignmentPolicyBuilders,
            sharingPolicyBuilders)
        {

        }

        /// <summary>
        /// Gets the Exchange Organization location (On-premises or Office 365).
        /// </summary>        
        public override ExchangeLocation Location
        {
            get
            {
                return ExchangeLocation.ExchangeOnline;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this Exchange Organization's objects can be accessed via LDAP or not.
        /// </summary>        
        public override bool IsAccessibleViaLdap
        {
            get
            {
                // Hosted organization objects are not reachable via LDAP, so callers must use
                // another access path.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an Exchange Server Organization has Address Book Policies (Address Lists)
        /// </summary>        
        public override bool AreAddressBookPoliciesSupported()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether an Exchange Server Organization has Managed Folder Mailbox Policies
        /// </summary>        
        public override bool AreManagedFolderMailboxPoliciesSupported()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether an Exchange Server Organization has Sharing Policies
        /// </summary>        
        public override bool AreSharingPoliciesSupported()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether an Exchange Server Organization has Role Assignment Policies.
        /// </summary>        
        public override bool AreRoleAssignmentPoliciesSupported()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether an Exchange Server Organization has Retention Policies.
        /// </summary>        
        public override bool AreRetentionPoliciesSupported()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether an Exchange Server Organization has Mobile Devices Mailbox Policies.
        /// </summary>        
        public override bool AreMobileDevicesMailboxPoliciesSupported()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether an Exchange Server Organization has OWA Mailbox Policies.
        /// </summary>        
        public override bool AreOwaMailboxPoliciesSupported()
        {
            return true;
        }

        /// <summary>
        /// Gets an array of Exchange server versions installed on a Organization.
        /// </summary>
        /// <returns>Array of Exchange server versions installed on a Organization.</returns>
        public override ADM_EXCHANGE_VERSION[] GetServerVersions()
        {            
            // A single-element array, so callers checking for any on-premises version find none.
            return new ADM_EXCHANGE_VERSION[] { ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE };
        }

        /// <summary>
        /// Indicates whether the Exchange supports Unified Messaging policies.
        /// </summary>
        public override bool IsUnifiedMessagingSupported()
        {
            return true;
        }

        /// <summary>
        /// Dereferences tenant, so this relies on PreInit having assigned it first.
        /// </summary>
        protected override string BuildDisplayName()
        {
            // The display name is the tenant's name, so renaming the tenant changes it.
            return tenant.Name;
        }

        /// <summary>
        /// Runs with the generic builder type; the cast throws InvalidCastException if any other
        /// builder type is passed.
        /// </summary>
        protected override void PreInit(ExchangeOrganizationBuilder builder)
        {
            O365ExchangeOrganizationBuilder objectBuilder = (O365ExchangeOrganizationBuilder)builder;
            // Copies the tenant reference from the builder, so both share the same tenant
            // instance.
            tenant = objectBuilder.Tenant;            
        }

        public O365Tenant Tenant
        {
            get { return tenant; }
        }
    }
}
