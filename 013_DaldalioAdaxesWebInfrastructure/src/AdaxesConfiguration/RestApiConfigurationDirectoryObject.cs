/*
 * Exposes the REST API configuration as a web interface configuration DTO, readable through the
 * same reader interface as web interface configurations. GetConfiguration asks the adaptee for
 * JSON, deserializes it against the service version, then sets the name and enabled state.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
    [ServiceRegistration(typeof(IRestApiConfigurationDirectoryObject))]
    public class RestApiConfigurationDirectoryObject
        : AdaxesConfigurationObject<IAdmRestApiConfiguration>,
            IRestApiConfigurationDirectoryObject,
            IWebInterfaceConfigurationDtoReader
    {
        public RestApiConfigurationDirectoryObject(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        public WebInterfaceConfigurationDtoBase GetConfiguration(string[] elements, bool includeReferencedObjects)
        {
            WebInterfaceConfigJsonParams? parameters = null;
            // Parameters are built only when there is something to ask for; for example elements =
            // [] with includeReferencedObjects = false leaves parameters null, so ToJson receives
            // null.
            if (elements?.Length > 0 || includeReferencedObjects)
            {
                parameters = new WebInterfaceConfigJsonParams
                {
                    Elements = elements,
                    IncludeReferencedObjects = includeReferencedObjects
                };
            }

            WebInterfaceConfigurationDto result = JsonSerializationHelper.Deserialize<WebInterfaceConfigurationDto>(
                ToJson(parameters?.ToJson()), Context.Service.Version);
            // These two values are set whatever the JSON holds, so the result always reads as an
            // enabled configuration named "<REST API>".
            result.Name = "<REST API>";
            result.Enabled = true;

            return result;
        }
    }
}
