/*
 * Wraps one web interface configuration and moves its settings as JSON: SetConfiguration
 * serializes a WebInterfaceConfigurationDto against the service version and passes it to
 * FromJsonAsync, while GetConfiguration reads JSON from the adaptee, optionally narrowed to chosen
 * elements or widened with referenced objects, and deserializes it into that DTO.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebInterface
{
    [ServiceRegistration(typeof(IWebInterfaceConfigurationDirectoryObject))]
    public class WebInterfaceConfigurationDirectoryObject
        : WebInterfaceConfigurationDirectoryObjectBase
            <IAdmWebInterfaceConfiguration>,
            IWebInterfaceConfigurationDirectoryObject
    {
        public WebInterfaceConfigurationDirectoryObject(
            IAdmTop admTop,
            AdmTopAdapterContext context,
            IEmbeddedTranslationProvider embeddedTranslationProvider)
            : base(admTop, context, embeddedTranslationProvider)
        {
        }

        /// <inheritdoc />
        public Task<OperationResult> SetConfiguration(WebInterfaceConfigurationDto config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            string json;
            try
            {
                // The serializer is given the service version; when it throws
                // NotSupportedException the caller gets a ServiceNotSupportFeatureException naming
                // the service's DNS host instead.
                json = JsonSerializationHelper.Serialize(config, Context.Service.Version);
            }
            catch (NotSupportedException)
            {
                throw ServiceNotSupportFeatureException.CreateFor(Context.Service.DnsHostName);
            }

            return FromJsonAsync(null, json);
        }

        /// <summary>
        /// Marks this wrapper as an ordinary web interface configuration, as opposed to the common
        /// sign-in one.
        /// </summary>
        public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.WebInterface;

        public override WebInterfaceConfigurationDtoBase GetConfiguration(
            string[]? elements, bool includeReferencedObjects)
        {
            WebInterfaceConfigJsonParams? parameters = null;
            // For example elements = ["a"] builds parameters carrying those elements, while
            // elements = [] with includeReferencedObjects = false sends null to ToJson, so the
            // adaptee is read with no parameters.
            if (elements?.Length > 0 || includeReferencedObjects)
            {
                parameters = new WebInterfaceConfigJsonParams
                {
                    Elements = elements,
                    IncludeReferencedObjects = includeReferencedObjects
                };
            }

            return JsonSerializationHelper.Deserialize<WebInterfaceConfigurationDto>(
                ToJson(parameters?.ToJson()),
                Context.Service.Version);
        }
    }
}
