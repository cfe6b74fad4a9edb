/*
 * Connection info for an Azure AD domain, made of a national cloud and an app credential, both
 * settable after construction. DomainCredential returns the same field as AzureDomainCredential,
 * typed as the base credential, so setting one changes what both return.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	public class AzureADDomainConnectionInfo : DomainConnectionInfoBase
	{
		private AzureNationalCloud nationCloud;
		private AzureAppDomainCredential domainCredential;

		public AzureADDomainConnectionInfo()
		{
		}

		public AzureADDomainConnectionInfo(AzureNationalCloud nationCloud, AzureAppDomainCredential domainCredential)
		{
			this.nationCloud = nationCloud;
			this.domainCredential = domainCredential;
		}

		public override DomainCredentialBase DomainCredential
		{
			get { return this.domainCredential; }
		}

		public AzureNationalCloud NationalCloud
		{
			get { return this.nationCloud; }
			set { this.nationCloud = value; }
		}

		public AzureAppDomainCredential AzureDomainCredential
		{
			get { return this.domainCredential; }
			set { this.domainCredential = value; }
		}
	}
}
