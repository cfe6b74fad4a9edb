/*
 * Resets configuration cache state through one parameterless Reset method.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	public interface IConfigurationCacheResetter
	{
		void Reset();
	}
}
