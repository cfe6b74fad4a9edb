namespace Daldalio.Adaxes.Management.WebInterface.SignIn
{
	using System.Xml.Serialization;

	/// <summary>
	/// SAML settings
	/// </summary>
	[XmlRoot("samlSettings", Namespace = "http://daldalio.com/adaxes")]
	public class SignInSamlSettings
	{
		/// <summary>
		/// New instances start with this service-provider id. XmlSerializer keeps it when the
		/// entityId element is missing.
		/// </summary>
		private const string defaultEntityId = "https://sp.example/saml2";

		private string entityId = defaultEntityId;
		private string providerEntityId;
		private string providerSignInUrl;
		private string providerSignOutUrl;
		private string providerCertificate;

		/// <summary>
		/// Gets or sets identifier of current system as Service Provider.
		/// </summary>
		[XmlElement("entityId", Namespace = "http://daldalio.com/adaxes")]
		public string EntityId
		{
			get { return entityId; }
			set { entityId = value; }
		}

		/// <summary>
		/// Gets or sets identifier of external Identity Provider used for signing in.
		/// </summary>
		[XmlElement("providerEntityId", Namespace = "http://daldalio.com/adaxes")]
		public string ProviderEntityId
		{
			get { return providerEntityId; }
			set { providerEntityId = value; }
		}

		/// <summary>
		/// Gets or sets URL of external Identity Provider used for signing in.
		/// </summary>
		[XmlElement("providerSignInUrl", Namespace = "http://daldalio.com/adaxes")]
		public string ProviderSignInUrl
		{
			get { return providerSignInUrl; }
			set { providerSignInUrl = value; }
		}

		/// <summary>
		/// Gets or sets URL of external Identity Provider used for sign out.
		/// </summary>
		[XmlElement("providerSignOutUrl", Namespace = "http://daldalio.com/adaxes")]
		public string ProviderSignOutUrl
		{
			get { return providerSignOutUrl; }
			set { providerSignOutUrl = value; }
		}

		/// <summary>
		/// Gets or sets X509-formatted Base64-encoded certificate of Identity Provider.
		/// </summary>
		[XmlElement("providerCertificate", Namespace = "http://daldalio.com/adaxes")]
		public string ProviderCertificate
		{
			get { return providerCertificate; }
			set { providerCertificate = value; }
		}
	}
}
