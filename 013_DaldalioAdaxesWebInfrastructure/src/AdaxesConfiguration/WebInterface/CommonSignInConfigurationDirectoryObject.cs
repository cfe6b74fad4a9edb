/*
 * Wraps the common sign-in configuration and moves its settings as JSON in both directions:
 * SetConfiguration serializes a CommonSignInConfigurationDto against the service version and
 * passes it to FromJsonAsync, while GetConfiguration reads JSON from the adaptee and deserializes
 * it into that DTO type. IsConditionMet passes a redirection condition's Id to the adaptee's
 * sign-in condition test.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebInterface
{
    [ServiceRegistration(typeof(ICommonSignInConfigurationDirectoryObject))]
    public class CommonSignInConfigurationDirectoryObject
        : WebInterfaceConfigurationDirectoryObjectBase
            <IAdmCommonSignInConfiguration>,
            ICommonSignInConfigurationDirectoryObject
    {
        public CommonSignInConfigurationDirectoryObject(
            IAdmTop admTop,
            AdmTopAdapterContext context,
            IEmbeddedTranslationProvider embeddedTranslationProvider)
            : base(admTop, context, embeddedTranslationProvider)
        {
        }

        public Task<OperationResult> SetConfiguration(CommonSignInConfigurationDto configDto)
        {
            if (configDto == null)
            {
                throw new ArgumentNullException(nameof(configDto));
            }

            // The serializer is given the service version, so the JSON is produced for that
            // service; FromJsonAsync is called with null as its first argument.
            string json = JsonSerializationHelper.Serialize(configDto, Context.Service.Version);
            return FromJsonAsync(null, json);
        }

        /// <summary>
        /// Determines whether a given redirection condition is met at the current moment by the current domain controller.
        /// </summary>
        public bool IsConditionMet(RedirectionConditionDtoBase condition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException(nameof(condition));
            }

            // Only the condition's Id reaches the service; the test runs on the adaptee viewed as
            // IAdmWebInterfaceSignInConditionTest and none of the DTO's other fields are used.
            return GetAdapteeAs<IAdmWebInterfaceSignInConditionTest>().IsConditionMet(condition.Id);
        }

        /// <summary>
        /// Lets callers holding the base interface tell this configuration apart from an ordinary
        /// web interface configuration.
        /// </summary>
        public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.CommonSignIn;

        public override WebInterfaceConfigurationDtoBase GetConfiguration(
            string[]? elements, bool includeReferencedObjects)
        {
            // Parameters are built only when elements are chosen or referenced objects are asked
            // for, so Elements may be null with includeReferencedObjects set to true.
            WebInterfaceConfigJsonParams? parameters = null;
            if (elements?.Length > 0 || includeReferencedObjects)
            {
                parameters = new WebInterfaceConfigJsonParams
                {
                    Elements = elements,
                    IncludeReferencedObjects = includeReferencedObjects
                };
            }

            // The JSON is deserialized as CommonSignInConfigurationDto, although the declared
            // return type is the base DTO.
            return JsonSerializationHelper.Deserialize<CommonSignInConfigurationDto>(
                ToJson(parameters?.ToJson()), Context.Service.Version);
        }
    }
}
