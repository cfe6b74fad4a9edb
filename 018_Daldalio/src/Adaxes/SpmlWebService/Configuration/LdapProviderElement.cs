/*
 * Binds an LDAP provider element with a disabled flag that defaults to false, a required domain
 * name and an optional default container DN; HomeController reads Disabled and DomainName to fill
 * sample requests.
 */
using System.Configuration;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
	public class LdapProviderElement : ConfigurationElement
	{
		[ConfigurationProperty("disabled", DefaultValue = false)]
		public bool Disabled
		{
			get
			{
				return (bool) this["disabled"];
			}

			set
			{
				this["disabled"] = value;
			}
		}

		[ConfigurationProperty("domainName", IsRequired = true)]
		public string DomainName
		{
			get
			{
				return (string) this["domainName"];
			}

			set
			{
				this["domainName"] = value;
			}
		}

		[ConfigurationProperty("defaultContainerDn")]
		public string DefaultContainerDN
		{
			get
			{
				return (string) this["defaultContainerDn"];
			}

			set
			{
				this["defaultContainerDn"] = value;
			}
		}
	}
}
