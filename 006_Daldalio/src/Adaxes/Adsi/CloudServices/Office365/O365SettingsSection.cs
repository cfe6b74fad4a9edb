/*
 * Binds the "daldalio.adaxes/office365" configuration section: an optional top container RDN
 * defaulting to "CN=Office 365", and a nested trace element. Instance asks ConfigurationManager on
 * each access and yields null when the section isn't present.
 */
using System.Configuration;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	public class O365SettingsSection : ConfigurationSection
	{
		public const string SectionPath = "daldalio.adaxes/office365";

		public static O365SettingsSection Instance
		{
			get { return (O365SettingsSection)ConfigurationManager.GetSection(SectionPath); }
		}

		[ConfigurationProperty("topContainerRdn", IsRequired = false, DefaultValue = "CN=Office 365")]
		public string TopContainerRdn
		{
			get { return (string)this["topContainerRdn"]; }
			set { this["topContainerRdn"] = value; }
		}

		[ConfigurationProperty("trace")]
		public TraceConfigurationElement Trace
		{
			get { return (TraceConfigurationElement)this["trace"]; }
			set { this["trace"] = value; }
		}
	}
}
