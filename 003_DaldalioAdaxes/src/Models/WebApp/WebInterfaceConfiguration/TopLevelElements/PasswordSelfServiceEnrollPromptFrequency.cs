/*
 * How often the enrollment prompt appears: EveryLogin is 0, OncePerDey is 1.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	public enum PasswordSelfServiceEnrollPromptFrequency // WI_SSPENROLLPROMPTFREQUENCY_ENUM
	{
		EveryLogin = 0,
		OncePerDey
	}
}
