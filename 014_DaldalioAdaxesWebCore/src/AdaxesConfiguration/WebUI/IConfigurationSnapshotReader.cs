/*
 * Reads a Web interface configuration as a WebUIConfigurationSnapshot through a single method.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public interface IConfigurationSnapshotReader
	{
		WebUIConfigurationSnapshot ReadSnapshot();
	}
}
