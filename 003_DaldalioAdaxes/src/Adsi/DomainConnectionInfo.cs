/*
 * Describes how to connect to an Azure AD domain. The abstract DomainConnectionInfoBase exposes a
 * credential through DomainCredential, and the Azure subclass returns its AzureAppDomainCredential
 * there. Each credential carries an optional Guid id that is fixed at construction, so SetId
 * returns a new copy rather than changing the current object. ToString masks the secret.
 */
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;


namespace Daldalio.Adaxes.Adsi
{
	public class AzureADDomainConnectionInfo : DomainConnectionInfoBase
	{
		private AzureNationalCloud nationCloud;
		private AzureAppDomainCredential domainCredential;

		public AzureADDomainConnectionInfo() { }
		public AzureADDomainConnectionInfo(AzureNationalCloud nationCloud, AzureAppDomainCredential domainCredential)
		{
			this.nationCloud = nationCloud;
			this.domainCredential = domainCredential;
		}

		/// <inheritdoc />
		public override DomainCredentialBase DomainCredential { get { return domainCredential; } }
		public AzureNationalCloud NationalCloud { get { return nationCloud; } set { nationCloud = value; } }
		public AzureAppDomainCredential AzureDomainCredential { get { return domainCredential; } set { domainCredential = value; } }

	}


	public class AzureAppDomainCredential : DomainCredentialBase
	{
		private string tenantId;
		private string applicationId;
		private string secret;
		public AzureAppDomainCredential(
			string tenantId,
			string applicationId,
			string secret,
			System.Guid? id = null
		) : base(id)
		{
			this.tenantId = tenantId;
			this.applicationId = applicationId;
			this.secret = secret;
		}

		public override DomainCredentialType Type { get { return DomainCredentialType.AzureApplicationCredential; } }
		/// <summary>
		/// The logon name is the application id alone; the tenant id and secret are not part of it.
		/// </summary>
		public override string LogonName { get { return applicationId; } }

		public override DomainCredentialBase SetId(System.Guid id)
		{
			// The base id is readonly, so assigning an id builds a new credential with the same
			// tenant, application and secret, and the original keeps its old id.
			return new AzureAppDomainCredential(tenantId, applicationId, secret, id);
		}

		public string TenantId { get { return tenantId; } set { tenantId = value; } }
		public string ApplicationId { get { return applicationId; } set { applicationId = value; } }
		public string Secret { get { return secret; } set { secret = value; } }

		public override string ToString()
		{
			// The secret is never passed to Format; the asterisks are fixed text.
			return string.Format(CultureInfo.CurrentCulture, "TenantId: {0}. ApplicationId: {1}. Secret: ******.", tenantId, applicationId
			);
		}
	}


	public abstract class DomainConnectionInfoBase
	{
		public abstract DomainCredentialBase DomainCredential { get; }
	}
	
	public abstract class DomainCredentialBase
	{
		/// <summary>
		/// Null when no id was passed to the constructor.
		/// </summary>
		private readonly System.Guid? id;

		public System.Guid? Id { get { return id; } }
		public abstract DomainCredentialType Type { get; }
		public abstract string LogonName { get; }

		public abstract DomainCredentialBase SetId(System.Guid id);

		protected DomainCredentialBase(System.Guid? id)
		{
			this.id = id;
		}
	}
}
