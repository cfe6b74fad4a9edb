using Daldalio.Adaxes.Utils.Tracing;
using System.Configuration;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Describes the configuration settings for Adaxes SMTP operations.
/// </summary>
public class SmtpSettingsSection : ConfigurationSection
{
	/// <summary>
	/// Path passed to the ConfigurationManager.GetSection method.
	/// </summary>
	public const string SectionPath = "daldalio.adaxes/smtp";

	/// <summary>
	/// Returns null when the section is absent, which makes SmtpConfigurationSettings fail on first
	/// use.
	/// </summary>
	public static SmtpSettingsSection Instance
	{
		get
		{
			return (SmtpSettingsSection)ConfigurationManager.GetSection(SectionPath);

		}
	}

	/// <summary>
	/// Trace output goes to smtp.trace.txt unless the element says otherwise.
	/// </summary>
	[ConfigurationProperty("trace")]
	public TraceConfigurationElement Trace
	{
		get
		{
			return (TraceConfigurationElement)this["trace"];
		}
		set
		{
			this["trace"] = value;
		}
	}
}
