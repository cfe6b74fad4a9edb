/*
 * Converts an array of IAdmEntraIdIntegrationDomainSettings to and from an XML document whose
 * domains element holds add elements. Each add element carries a domain name and the Windows and
 * Mac device policy flags and ids as attributes. Serialize copies each entry that has a domain
 * name into the nested settings class and serializes the document, and Deserialize parses it and
 * converts each element back. Empty input gives null on the way out and an empty array on the way
 * back.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management;

[XmlRoot(ElementName = "entraIdIntegrationDomains", Namespace = AdaxesXml.NamespaceUri)]
public class EntraIdIntegrationDomainsDocument
{
	// do not allow NULL
	private EntraIdIntegrationDomainSettings[] domains;

	[XmlArray("domains", Namespace = AdaxesXml.NamespaceUri)]
	[XmlArrayItem("add", typeof(EntraIdIntegrationDomainSettings))]
	public EntraIdIntegrationDomainSettings[] Domains
	{
		// Both accessors turn null into an empty array, so XmlSerializer and callers never see
		// null.
		get => domains ?? [];
		set => domains = value ?? [];
	}


	/// <summary>
	/// Entries with a null or empty DomainName are dropped. If none remain, the method returns null
	/// rather than an empty document; for example, entries named "" and null give null.
	/// </summary>
	public static string Serialize(IAdmEntraIdIntegrationDomainSettings[] settingsList)
	{
		if (settingsList is null)
			return null;

		var domains = new List<EntraIdIntegrationDomainSettings>();
		for (var i = 0; i < settingsList.Length; ++i)
		{
			var domain = settingsList[i];
			if (string.IsNullOrEmpty(domain.DomainName))
				continue;

			var adaxesDomain = new EntraIdIntegrationDomainSettings();
			adaxesDomain.FromAdmEntraIdIntegrationDomainSettings(domain);
			domains.Add(adaxesDomain);
		}

		if (domains.Count == 0)
			return null;

		var document = new EntraIdIntegrationDomainsDocument
		{
			Domains = domains.ToArray()
		};

		return XmlSerializationHelper.SerializeObjectByXmlSerializer(document);
	}

	public static IAdmEntraIdIntegrationDomainSettings[] Deserialize(string xml)
	{
		if (string.IsNullOrEmpty(xml))
			return [];

		var document = XmlSerializationHelper.DeserializeObjectByXmlSerializer<EntraIdIntegrationDomainsDocument>(xml);
		if (document.Domains.Length == 0)
			return [];

		var result = new List<IAdmEntraIdIntegrationDomainSettings>();
		// Nothing is filtered here, so elements without a domainName are still converted.
		foreach (var domain in document.Domains)
		{
			var converted = domain.ToAdmEntraIdIntegrationDomainSettings();
			result.Add(converted);
		}

		return [.. result];
	}


	/// <summary>
	/// XML form of one domain; each property maps to an attribute of an add element.
	/// </summary>
	public class EntraIdIntegrationDomainSettings
	{
		private string domainName;
		private bool winDevicePolicyEnabled;
		private string winDevicePolicyId;
		private bool macDevicePolicyEnabled;
		private string macDevicePolicyId;

		[XmlAttribute("domainName")]
		public string DomainName { get => domainName; set => domainName = value; }

		[XmlAttribute("winDevicePolicyEnabled")]
		public bool WinDevicePolicyEnabled { get => winDevicePolicyEnabled; set => winDevicePolicyEnabled = value; }

		[XmlAttribute("winDevicePolicyId")]
		public string WinDevicePolicyId { get => winDevicePolicyId; set => winDevicePolicyId = value; }

		[XmlAttribute("macDevicePolicyEnabled")]
		public bool MacDevicePolicyEnabled { get => macDevicePolicyEnabled; set => macDevicePolicyEnabled = value; }

		[XmlAttribute("macDevicePolicyId")]
		public string MacDevicePolicyId { get => macDevicePolicyId; set => macDevicePolicyId = value; }


		/// <summary>
		/// Empty policy ids are not copied, so they stay null and XmlSerializer leaves their
		/// attributes out.
		/// </summary>
		public void FromAdmEntraIdIntegrationDomainSettings(IAdmEntraIdIntegrationDomainSettings settings)
		{
			DomainName = settings.DomainName;
			WinDevicePolicyEnabled = settings.WinDevicePolicyEnabled;
			if (!string.IsNullOrEmpty(settings.WinDevicePolicyId))
				WinDevicePolicyId = settings.WinDevicePolicyId;
			MacDevicePolicyEnabled = settings.MacDevicePolicyEnabled;
			if (!string.IsNullOrEmpty(settings.MacDevicePolicyId))
				MacDevicePolicyId = settings.MacDevicePolicyId;
		}

		/// <summary>
		/// Mirrors the copy above; an empty id leaves the new object's own default for that id
		/// unchanged.
		/// </summary>
		public IAdmEntraIdIntegrationDomainSettings ToAdmEntraIdIntegrationDomainSettings()
		{
			var result = new AdmEntraIdIntegrationDomainSettings(this.DomainName);
			result.WinDevicePolicyEnabled = this.WinDevicePolicyEnabled;
			if (!string.IsNullOrEmpty(this.WinDevicePolicyId))
				result.WinDevicePolicyId = this.WinDevicePolicyId;
			result.MacDevicePolicyEnabled = this.MacDevicePolicyEnabled;
			if (!string.IsNullOrEmpty(this.MacDevicePolicyId))
				result.MacDevicePolicyId = this.MacDevicePolicyId;
			return result;
		}
	}
}
