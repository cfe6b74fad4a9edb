/*
 * Gives access to a client app container's REST API client application. The wrapped object is
 * viewed as IAdmClientAppContainer, and its RestApi value is wrapped by the context's object
 * creator so callers receive an IRestApiClientApplication adapter.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
    [ServiceRegistration(typeof(IClientAppContainer))]
    public class ClientAppContainer : DirectoryObject<IAdmTop>, IClientAppContainer
    {
        public ClientAppContainer(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        public IRestApiClientApplication RestApi
        {
            get
            {
                // With false, an object that lacks this interface raises an error instead of
                // yielding null.
                var client = GetAdapteeAs<IAdmClientAppContainer>(
                    x => x.PingIAdmClientAppContainer(),
                    false)
                    .RestApi;

                return Context.ObjectCreator.Create<IRestApiClientApplication>(
                    client,
                    Context);
            }
        }
    }
}
