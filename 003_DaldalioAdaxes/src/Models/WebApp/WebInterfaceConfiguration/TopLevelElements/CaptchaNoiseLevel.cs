/*
 * Captcha noise levels with explicit values, None 0 through High 3.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	public enum CaptchaNoiseLevel
	{
		None = 0,
		Low = 1,
		Medium = 2,
		High = 3,
	}
}
