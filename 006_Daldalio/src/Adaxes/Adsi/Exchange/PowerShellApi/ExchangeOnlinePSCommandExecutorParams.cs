/*
 * Holds the tenant id, an optional initial domain, the credential and the national cloud settings
 * used to run Exchange Online PowerShell commands. It also turns them into an executor identity.
 * The three constructors fill the same four fields from explicit values, from an Azure AD managed
 * domain, or from a tenant record. CreateExecutorId combines the tenant id, the credential's hash
 * code and the IpPsSession flag into the nested id type. That type's equality and hashing use
 * exactly those three values, so parameter objects that agree on them produce equal ids.
 */
using System;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    class ExchangeOnlinePSCommandExecutorParams : PSCommandExecutorParams
    {
        private readonly Guid tenantId;
        /// <summary>
        /// In the M365Tenant constructor this is the name of the verified initial domain, and null
        /// when the tenant has none.
        /// </summary>
        private readonly string tenantInitialDomain; // maybe null
        private readonly M365TenantCredential credential;
        private readonly M365NationalCloudInfo nationalCloud;

        public ExchangeOnlinePSCommandExecutorParams(Guid tenantId, string tenantInitialDomain, M365TenantCredential credential, M365NationalCloudInfo nationalCloud)
        {
            this.tenantId = tenantId;
            this.tenantInitialDomain = tenantInitialDomain;
            this.credential = credential;
            this.nationalCloud = nationalCloud;
        }

        public ExchangeOnlinePSCommandExecutorParams(AzureADManagedDomain domain)
        {
            // This is a direct cast, so a credential of any other type fails here with an
            // InvalidCastException instead of becoming null.
            AzureAppDomainCredential credential = (AzureAppDomainCredential)domain.GetCredential(throwIfNotSet: true);

            this.tenantId = domain.Guid;
            this.tenantInitialDomain = domain.Name;
            // The app's id, its secret converted to a secure string, the credential's tenant id
            // and the domain name are repacked as an app-secret tenant credential.
            this.credential = new M365AppSecretTenantCredential(credential.ApplicationId, AdsiConvert.ConvertToSecureString(credential.Secret), credential.TenantId, domain.Name);
            this.nationalCloud = new M365NationalCloudInfo(domain.Settings.NationalCloud);
        }

        public ExchangeOnlinePSCommandExecutorParams(M365Tenant tenant)
        {
            // The check runs before any field is assigned, so a tenant without a credential never
            // yields a half-built object.
            if (tenant.Credential == null)
                throw new ArgumentException(Microsoft365Strings.ErrorNoCredentialForTenant);

            this.tenantId = tenant.Id;
            // The first domain that is both initial and verified is taken; if none qualifies, the
            // null-conditional leaves the field null.
            this.tenantInitialDomain = tenant.Domains.FirstOrDefault(domain => domain.IsInitial && domain.Status == M365DomainStatus.Verified)?.Name;
            this.credential = tenant.Credential;
            this.nationalCloud = new M365NationalCloudInfo(tenant.NationalCloud);
        }

        public override PSCommandExecutorId CreateExecutorId()
        {
            // The credential enters the id only as its hash code. Two parameter objects share an
            // id when the tenant, that hash and the IpPsSession flag all match.
            return new ExchangeOnlinePSCommandExecutorId(this.tenantId, this.credential.GetHashCode(), this.IpPsSession);
        }

        public Guid TenantId
        {
            get { return this.tenantId; }
        }

        public string TenantInitialDomain
        {
            get { return this.tenantInitialDomain; }
        }

        public M365TenantCredential Credential
        {
            get { return this.credential; }
        }

        public M365NationalCloudInfo NationalCloud
        {
            get { return this.nationalCloud; }
        }

        /// <summary>
        /// This flag is init-only and defaults to false. Because it is part of the executor id,
        /// true and false produce different ids for the same tenant and credential.
        /// </summary>
        public bool IpPsSession { get; init; } = false;

        internal class ExchangeOnlinePSCommandExecutorId : PSCommandExecutorId
        {
            private readonly Guid tenantId;
            private readonly int credentialHash;
            private readonly bool ipPsSession;

            public ExchangeOnlinePSCommandExecutorId(Guid tenantId, int credentialHash, bool ipPsSession)
            {
                this.tenantId = tenantId;
                this.credentialHash = credentialHash;
                this.ipPsSession = ipPsSession;
            }

            public override Guid OrganizationId
            {
                get { return this.tenantId; }
            }

            /// <summary>
            /// Ids of any other PSCommandExecutorId subtype never compare equal to this one.
            /// </summary>
            protected override bool Equals(PSCommandExecutorId other)
            {
                var otherId = other as ExchangeOnlinePSCommandExecutorId;
                if (otherId == null)
                {
                    return false;
                }

                return this.tenantId.Equals(otherId.tenantId) && this.credentialHash == otherId.credentialHash && this.ipPsSession == otherId.ipPsSession;
            }

            protected override int GetHashCodeCore()
            {
                // This combines the same three values that Equals compares, so equal ids hash
                // alike.
                return HashCode.Combine(this.tenantId, this.credentialHash, this.ipPsSession);
            }
        }
    }
}
