/*
 * Credential for an Azure application made of a tenant ID, an application ID and a secret; the
 * application ID serves as the logon name.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Configuration
{
    public class AzureAppDomainCredential : DomainCredentialBase
    {
        private string tenantId;
        private string applicationId;
        private string secret;

        public AzureAppDomainCredential(string tenantId, string applicationId, string secret, Guid? id = null)
            : base(id)
        {
            this.tenantId = tenantId;
            this.applicationId = applicationId;
            this.secret = secret;
        }

        public override DomainCredentialType Type
        {
            get { return DomainCredentialType.AzureApplicationCredential; }
        }

        public override string LogonName
        {
            get { return applicationId; }
        }

        public override DomainCredentialBase SetId(Guid id)
        {
            // Returns a copy with the new ID; this instance keeps its ID because the base field is
            // readonly.
            return new AzureAppDomainCredential(tenantId, applicationId, secret, id);
        }

        public string TenantId
        {
            get { return tenantId; }
            set { tenantId = value; }
        }

        public string ApplicationId
        {
            get { return applicationId; }
            set { applicationId = value; }
        }

        public string Secret
        {
            get { return secret; }
            set { secret = value; }
        }

        public override string ToString()
        {
            // The secret is replaced by asterisks, so the formatted string never contains it; the
            // tenant and application IDs are shown as they are.
            return string.Format(CultureInfo.CurrentCulture, "TenantId: {0}. ApplicationId: {1}. Secret: ******.", tenantId, applicationId);
        }
    }
}
