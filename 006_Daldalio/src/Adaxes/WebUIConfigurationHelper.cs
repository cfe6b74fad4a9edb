using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;

namespace Daldalio.Adaxes
{
	/// <summary>
	/// Access to the container that holds the web interface configurations.
	/// </summary>
	internal static class WebUIConfigurationHelper
	{
		/// <summary>
		/// Binds to the well-known container of the web interface configurations
		/// in the context of the service.
		/// </summary>
		public static IAdmWebInterfaceConfigurationContainer GetConfigurationContainer()
		{
			return (IAdmWebInterfaceConfigurationContainer)AdmObjectBinder.BindToBackendContainer(
				BackendContainerAlias.WebUIConfigurationContainer, PipelineProcessor.ServiceClientContext, false, null);
		}
	}
}
