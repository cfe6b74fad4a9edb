using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors
{
	/// <summary>
	/// Provider of configuration restrictor for specific configuration
	/// </summary>
	public interface IConfigurationRestrictorProvider
	{
		/// <summary>
		/// Creates an <see cref="IConfigurationRestrictor"/> instance.
		/// </summary>
		/// <param name="configuration">A <see cref="WebInterfaceConfigurationBase"/> object from which restrictor is created.</param>
		/// <returns>A configuration restirctor instance.</returns>
		IConfigurationRestrictor GetRestrictor(WebInterfaceConfigurationBase configuration);
	}
}
