/*
 * Maps the daldalio.adaxes/smsSender configuration section and exposes its trace element, which
 * the SMS tracer factory reads.
 */
using Daldalio.Adaxes.Utils.Tracing;
using System.Configuration;

namespace Daldalio.Adaxes.Utils;

public class SmsSenderSettingsSection : ConfigurationSection
{
	public const string SectionPath = "daldalio.adaxes/smsSender";

	public static SmsSenderSettingsSection Instance
	{
		get
		{
			// Returns null when the configuration has no such section.
			return (SmsSenderSettingsSection)ConfigurationManager.GetSection(SectionPath);
		}
	}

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
