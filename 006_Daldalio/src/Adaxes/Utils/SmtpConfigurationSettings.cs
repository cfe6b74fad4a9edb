/*
 * Holds the SMTP trace settings, read once when the type is first used from the
 * daldalio.adaxes/smtp section, with smtp.trace.txt passed as the file name.
 */
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Utils;

internal class SmtpConfigurationSettings
{
	private static readonly SmtpConfigurationSettings instance =
		new SmtpConfigurationSettings(SmtpSettingsSection.Instance);

	private readonly TraceConfigurationSettings traceSettings;

	public SmtpConfigurationSettings(SmtpSettingsSection configSection)
	{
		this.traceSettings = new TraceConfigurationSettings(
			configSection.Trace, "smtp.trace.txt");
	}

	public TraceConfigurationSettings TraceSettings
	{
		get
		{
			return traceSettings;
		}
	}

	public static SmtpConfigurationSettings Instance
	{
		get
		{
			return instance;
		}
	}
}
