using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
    /// <summary>
    /// Adapter for the client application container, giving access to its REST API configuration.
    /// </summary>
    [ServiceRegistration(typeof(IClientAppDirectoryContainer))]
    public class ClientAppDirectoryContainer
        : DirectoryObject<IAdmTop>, IClientAppDirectoryContainer
    {
        public ClientAppDirectoryContainer(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        /// <summary>
        /// Gets REST API configurations.
        /// </summary>
        public IRestApiConfigurationDirectoryObject RestApi
        {
            // The adaptee is cast to IAdmClientAppContainer, with a ping on that interface, before
            // RestApi is read.
            get
            {
                // A check to ensure there won't be any exceptions because the RestApi is null in earlier versions (<9.2):
                IAdmRestApiConfiguration restApiConfig = GetAdapteeAs<IAdmClientAppContainer>(
                    x => x.PingIAdmClientAppContainer()).RestApi;
                // A new adapter is created on every get, so callers should not rely on reference
                // equality between reads.
                return Context.ObjectCreator.Create<IRestApiConfigurationDirectoryObject>(restApiConfig, Context);
            }
        }
    }
}
