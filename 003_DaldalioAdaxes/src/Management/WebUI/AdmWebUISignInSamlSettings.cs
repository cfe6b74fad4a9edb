/*
 * Holds SAML sign-in settings as plain get/set properties that XmlSerializer maps to child
 * elements of a samlSettings root in Constants.NamespaceUri; values are stored exactly as given,
 * with no validation or trimming.
 */
using System;
using System.Xml.Serialization;


namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRootAttribute("samlSettings", Namespace = Constants.NamespaceUri)]
	[Serializable]
	public class AdmWebUISignInSamlSettings : Interop.Adsi.Management.WebUI.IAdmWebUISignInSamlSettings
	{
		private const string DefaultEntityId = "https://webui.example/saml2";


		#region properties

		/// <summary>
		/// Starts at the default constant rather than null, so a new instance, or one deserialized
		/// from XML that lacks an entityId element, still carries that default.
		/// </summary>
		private string entityId = AdmWebUISignInSamlSettings.DefaultEntityId;
		[XmlElement(ElementName = "entityId", Namespace = Constants.NamespaceUri)]
		public string EntityId
		{
			get { return entityId; }
			set { entityId = value; }
		}

		/// <summary>
		/// Provider fields start as null, and XmlSerializer writes no element for a null string, so
		/// unset values round-trip as null.
		/// </summary>
		private string providerEntityId;
		[XmlElement(ElementName = "providerEntityId", Namespace = Constants.NamespaceUri)]
		public string ProviderEntityId
		{
			get { return providerEntityId; }
			set { providerEntityId = value; }
		}

		private string providerSignInUrl;
		[XmlElement(ElementName = "providerSignInUrl", Namespace = Constants.NamespaceUri)]
		public string ProviderSignInUrl
		{
			get { return providerSignInUrl; }
			set { providerSignInUrl = value; }
		}

		private string providerSignOutUrl;
		[XmlElement(ElementName = "providerSignOutUrl", Namespace = Constants.NamespaceUri)]
		public string ProviderSignOutUrl
		{
			get { return providerSignOutUrl; }
			set { providerSignOutUrl = value; }
		}

		private string providerCertificate;
		[XmlElement(ElementName = "providerCertificate", Namespace = Constants.NamespaceUri)]
		public string ProviderCertificate
		{
			get { return providerCertificate; }
			set { providerCertificate = value; }
		}

		#endregion
	}
}
