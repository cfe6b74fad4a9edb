/*
 * Exposes HTTP endpoints that read and change the mail settings of a directory object, together
 * with two small immutable parameter holders. Most read actions first check the key and return
 * early when the configuration restrictor turns the feature off. They then resolve a recipient
 * operations object through the base class's GetExchangeRecipientOps and await one call on it. A
 * NotReadyException from that call becomes a WebApiException carrying the mailbox-is-being-created
 * text, and some results then pass through ConfigurationRestrictor.ExchangeProperties filters.
 * Writes are checked against the same restrictor before an operation is built and given to the
 * operation executor.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api.Exchange;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl.Operations;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
    /// <summary>
    /// Wraps the getting of the Exchange-specific parameters.
    /// </summary>
    public class GetNextMailboxStorageParameters
    {
        /// <summary>
        /// Strategy value stored exactly as passed and returned unchanged by SelectionType.
        /// </summary>
        private readonly PropertyPatternMailboxStorageSelectionType selectionType;
        /// <summary>
        /// Kept by reference with no null check or copy, so readers of AllowedStorages see the
        /// caller's array, including any later changes to it.
        /// </summary>
        private readonly Guid[] allowedStorages;

        /// <summary>
        /// Initializes a new instance of <see cref="GetNextMailboxStorageParameters"/> parameters to get the next mailbox storage.
        /// </summary>
        /// <param name="selectionType">Storage selection type.</param>
        /// <param name="allowedStorages">Allowed storages IDs (sID).</param>
        public GetNextMailboxStorageParameters (
            PropertyPatternMailboxStorageSelectionType selectionType,
            Guid[] allowedStorages)
        {
            this.selectionType = selectionType;
            this.allowedStorages = allowedStorages;
        }

        /// <summary>
        /// Storage selection type.
        /// </summary>
        public PropertyPatternMailboxStorageSelectionType SelectionType => selectionType;

        /// <summary>
        /// Allowed storages IDs (sID).
        /// </summary>
        public Guid[] AllowedStorages => allowedStorages;
    }

    /// <summary>
    /// Wraps the getting of the Exchange-specific parameters.
    /// </summary>
    public class GetExchangeServerVersionsParameters
    {
        /// <summary>
        /// Initializes a new instance of <see cref="GetExchangeServerVersionsParameters"/> parameters to get server version.
        /// </summary>
        /// <param name="keys">The keys of the directory objects</param>
        /// <param name="returnRecipientVersionsOnly">A flag that shows if a method has to return recipient versions only instead of both recipient and server versions</param>
        public GetExchangeServerVersionsParameters(
            DirectoryObjectKey[] keys,
            bool returnRecipientVersionsOnly)
        {
            // Neither value is validated, so a null keys array passes straight through to whoever
            // reads Keys.
            this.keys = keys;
            this.returnRecipientVersionsOnly = returnRecipientVersionsOnly;
        }

        public DirectoryObjectKey[] Keys => keys;

        public bool ReturnRecipientVersionsOnly => returnRecipientVersionsOnly;

        /// <summary>
        /// The backing fields are declared after the properties that expose them; both are assigned
        /// once, in the constructor.
        /// </summary>
        private readonly DirectoryObjectKey[] keys;
        private readonly bool returnRecipientVersionsOnly;
    }

    /// <summary>
    /// Provides Exchange parameters operations.
    /// </summary>
    [ExchangeMailParametersFilter]
    public class PropertiesController : ExchangeController
    {
        /// <summary>
        /// Used only by LoadAutoMappingCannotEnabledReasons; the null check in the constructor
        /// means that action never calls through a null reference.
        /// </summary>
        private readonly IExchangeAutoMappingUtils autoMappingUtils;

        /// <summary>
        /// Initializes a new instance of <see cref="PropertiesController"/>.
        /// </summary>
        /// <param name="directoryObjectProvider">Directory object provider.</param>
        /// <param name="configurationRestrictor">Configuration restrictions to apply.</param>
        /// <param name="operationExecutor">Operation executor.</param>
        /// <param name="autoMappingUtils">Auto-mapping utils.</param>
        public PropertiesController(
            IDirectoryObjectProvider directoryObjectProvider,
            IAppConfigurationRestrictor configurationRestrictor,
            IDirectoryOperationExecutor operationExecutor,
            IExchangeAutoMappingUtils autoMappingUtils)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
            // The other three dependencies go to the base controller; only this one is checked
            // here, and a null one throws ArgumentNullException when the controller is
            // constructed.
            this.autoMappingUtils =
                autoMappingUtils ?? throw new ArgumentNullException(nameof(autoMappingUtils));
        }

        /// <summary>
        /// Returns Exchange mail parameters.
        /// </summary>
        /// <param name="directoryObject">A reference to the object to operate on.</param>
        /// <remarks>
        /// User-specific configuration restrictions are honored.
        /// </remarks>
        [HttpGet]
        [ActionName("Parameters")]
        public async Task<ExchangeMailParameters> GetExchangeProperties(DirectoryObjectKey directoryObject)
        {
            // The key is checked before any recipient lookup is attempted.
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            // Each recipient action resolves its operations object through this base-class helper
            // before it reads any mail data.
            var operations = await GetExchangeRecipientOps(directoryObject);
            // Set to null first so the variable is definitely assigned after the catch, because
            // the compiler cannot tell that ThrowWebApiException never returns.
            ExchangeMailParameters mailParameters = null;
            try
            {
                mailParameters = await operations.GetMailParametersAsync();
            }
            catch (NotReadyException)
            {
                // ThrowWebApiException always throws, so the filtering below never runs when the
                // recipient is not ready.
                ThrowWebApiException();
            }

            // A null result is returned as is. The filter's return value is discarded, so any
            // restriction has to act on the passed object itself.
            if(mailParameters != null)
            {
                ConfigurationRestrictor.ExchangeProperties.FilterExchangeProperties(mailParameters);
            }

            return mailParameters;
        }

        /// <summary>
        /// Returns Exchange usage info.
        /// </summary>
        /// <param name="directoryObject">Mail user or mail contact.</param>
        /// <param name="parametersKey">Tab who initialized the load.</param>
        [HttpGet]
        [ActionName("UsageInfo")]
        public async Task<ExchangeUsageInfoParameter> GetUsageInfo(DirectoryObjectKey directoryObject, string parametersKey = null)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            var operations = await GetExchangeRecipientOps(directoryObject);

            ExchangeUsageInfoParameter usageInfo = null;
            try
            {
                // parametersKey is forwarded unchanged, including the default null when the caller
                // leaves it out.
                usageInfo = await operations.GetUsageInfoAsync(parametersKey);
            }
            catch (NotReadyException)
            {
                ThrowWebApiException();
            }

            // The null-conditional check covers both a null result and a result with no mailbox
            // usage data. Only the MailboxUsageInfo part is filtered; the rest of the object is
            // returned as loaded.
            if(usageInfo?.MailboxUsageInfo != null)
            {
                ConfigurationRestrictor.ExchangeProperties.FilterMailboxUsageInfo(usageInfo.MailboxUsageInfo);
            }

            return usageInfo;
        }

        /// <summary>
        /// Returns auto-reply.
        /// </summary>
        /// <param name="directoryObject">Mail user or mail contact.</param>
        /// <param name="parametersKey">Tab who initialized the load.</param>
        [HttpGet]
        [ActionName("AutoReply")]
        public async Task<ExchangeAutomaticRepliesParameter> GetAutoReply(DirectoryObjectKey directoryObject, string parametersKey = null)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            var operations = await GetExchangeRecipientOps(directoryObject);

            ExchangeAutomaticRepliesParameter autoReply = null;
            try
            {
                autoReply = await operations.GetAutoReplyAsync(parametersKey);
            }
            catch (NotReadyException)
            {
                ThrowWebApiException();
            }

            // The same pattern as usage info: only the AutoReplyConfiguration part is passed to
            // the restrictor, and a null result or a null part skips filtering.
            if(autoReply?.AutoReplyConfiguration != null)
            {
                ConfigurationRestrictor.ExchangeProperties.FilterAutoReplyConfiguration(autoReply.AutoReplyConfiguration);
            }
            return autoReply;
        }

        /// <summary>
        /// Returns calendar permission.
        /// </summary>
        /// <param name="directoryObject">Mail user or mail contact.</param>
        /// <param name="parametersKey">Tab who initialized the load.</param>
        [HttpGet]
        [ActionName("CalendarPermissions")]
        public async Task<ExchangeCalendarPermissionsParameter> GetCalendarPermissions(DirectoryObjectKey directoryObject, string parametersKey = null)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            // When calendar permissions are disabled, the action returns null without resolving
            // the recipient at all. That is why this check comes before GetExchangeRecipientOps.
            if(!ConfigurationRestrictor.ExchangeProperties.IsCalendarPermissionEnabled())
            {
                return null;
            }

            var operations = await GetExchangeRecipientOps(directoryObject);

            ExchangeCalendarPermissionsParameter calendarPermissions = null;
            try
            {
                calendarPermissions = await operations.GetCalendarPermissionAsync(parametersKey);
            }
            catch (NotReadyException)
            {
                ThrowWebApiException();
            }

            return calendarPermissions;
        }

        /// <summary>
        /// Returns Send As permissions.
        /// </summary>
        /// <param name="directoryObject">Mail user or mail contact.</param>
        /// <param name="parametersKey">Tab who initialized the load.</param>
        [HttpGet]
        [ActionName("SendAs")]
        public async Task<ExchangeDirectoryObjectReferencesParameter> GetSendAs(DirectoryObjectKey directoryObject, string parametersKey = null)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            // A disabled Send As feature yields null before any recipient lookup, as with calendar
            // permissions.
            if(!ConfigurationRestrictor.ExchangeProperties.IsSendAsEnabled())
            {
                return null;
            }

            var operations = await GetExchangeRecipientOps(directoryObject);

            ExchangeDirectoryObjectReferencesParameter sendAs = null;
            try
            {
                sendAs = await operations.GetSendAsAsync(parametersKey);
            }
            catch (NotReadyException)
            {
                ThrowWebApiException();
            }

            return sendAs;
        }

        /// <summary>
        /// Returns Full Access permissions.
        /// </summary>
        /// <param name="directoryObject">Mail user or mail contact.</param>
        /// <param name="parametersKey">Tab who initialized the load.</param>
        /// <param name="includeInheritedPermissions">Include inherited permissions.</param>
        /// <param name="loadAutoMapping">Indicates that automapping reasons should be filled.</param>
        [HttpGet]
        [ActionName("FullAccessTrustees")]
        public async Task<ExchangeFullAccessPermissionsParameter> GetFullAccessTrustees(
            DirectoryObjectKey directoryObject,
            string parametersKey = null,
            bool includeInheritedPermissions = true,
            bool loadAutoMapping = true)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            // A disabled Full Access feature yields null. The same switch also gates
            // LoadAutoMappingCannotEnabledReasons.
            if (!ConfigurationRestrictor.ExchangeProperties.IsFullAccessEnabled())
            {
                return null;
            }

            var operations = await GetExchangeRecipientOps(directoryObject);

            ExchangeFullAccessPermissionsParameter fullAccessPermissionsParameter = null;
            try
            {
                // Both flags are bound from the request URI and default to true, so a plain
                // request asks for inherited permissions and auto-mapping data.
                fullAccessPermissionsParameter = await operations.GetFullAccessPermissionsAsync(
                    parametersKey,
                    includeInheritedPermissions,
                    loadAutoMapping);
            }
            catch (NotReadyException)
            {
                ThrowWebApiException();
            }

            return fullAccessPermissionsParameter;
        }

        /// <summary>
        /// Loads auto-mapping cannot be enabled reasons.
        /// </summary>
        /// <param name="keys">Mailboxes, with which auto-mapping is enabled.</param>
        [HttpPost]
        [ActionName("AutoMappingCannotEnabledReasons")]
        public async Task<ExchangeAutoMappingCannotEnabledReason[]> LoadAutoMappingCannotEnabledReasons(
            DirectoryObjectKey[] keys)
        {
            EnsureThatNotNull(keys, nameof(keys));

            // Auto-mapping reasons are gated by the Full Access switch, not by a switch of their
            // own. When it is off, the caller gets null rather than an empty array.
            if (!ConfigurationRestrictor.ExchangeProperties.IsFullAccessEnabled())
            {
                return null;
            }

            // Unlike the other actions, this one never resolves recipient operations, so it has no
            // NotReadyException handling. The keys go straight to the auto-mapping utility.
            return await autoMappingUtils.GetAutoMappingCannotEnabledReasons(keys);
        }

        /// <summary>
        /// Returns mailbox members.
        /// </summary>
        /// <param name="directoryObject">Mail user or mail contact.</param>
        /// <param name="parametersKey">Tab who initialized the load.</param>
        [HttpGet]
        [ActionName("MailboxMembers")]
        public async Task<ExchangeDirectoryObjectReferencesParameter> GetMailboxMembers(
            DirectoryObjectKey directoryObject,
            string parametersKey = null)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            // Unlike the other gated actions, a disabled feature here gives an empty parameter
            // object, with no references and no warnings, instead of null.
            if (!ConfigurationRestrictor.ExchangeProperties.IsMailboxMembersEnabled())
            {
                return new ExchangeDirectoryObjectReferencesParameter(
                    Array.Empty<Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceDto>(),
                    Array.Empty<string>());
            }

            var operations = await GetExchangeRecipientOps(directoryObject);

            ExchangeFullAccessPermissionsParameter permissions;
            try
            {
                // Members are taken from Full Access permissions loaded with both flags false, so
                // inherited permissions are excluded and no auto-mapping data is requested.
                permissions = await operations.GetFullAccessPermissionsAsync(
                    parametersKey,
                    false,
                    false);
            }
            catch (NotReadyException)
            {
                // Throws directly rather than through ThrowWebApiException. That lets the compiler
                // see that permissions is assigned on every path that reaches the code below.
                throw GetMailboxNotCreatedException();
            }

            // A missing level at either step gives an empty reference list, but the warnings
            // produced by the load are still passed on.
            if(permissions.FullAccessPermissions == null || permissions.FullAccessPermissions.FullAccessItems == null)
            {
                return new ExchangeDirectoryObjectReferencesParameter(
                    Array.Empty<Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceDto>(),
                    permissions.Warnings);
            }

            // Each Full Access item contributes its trustee at the same index, and duplicates are
            // kept. For example, three items with trustees A, B and A become references [A, B, A].
            var references = new Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceDto[
                permissions.FullAccessPermissions.FullAccessItems.Length];
            for (var i = 0; i < permissions.FullAccessPermissions.FullAccessItems.Length; i++)
            {
                references[i] = permissions.FullAccessPermissions.FullAccessItems[i].Trustee;
            }

            return new ExchangeDirectoryObjectReferencesParameter(
                references,
                permissions.Warnings);
        }

        /// <summary>
        /// Modifies Exchange mail parameters.
        /// </summary>
        [HttpPatch]
        [ActionName("Properties")]
        public async Task<OperationResult> ModifyExchangeProperties(ModifyExchangePropertiesRequest request)
        {
            EnsureThatNotNull(request, nameof(request));
            if (request == null)
            {
                throw new WebApiException(
                    Strings.NoModificationsError, System.Net.HttpStatusCode.BadRequest);
            }

            // Modifications are checked against the configuration restrictor before the recipient
            // is resolved or any operation is built.
            ConfigurationRestrictor.ExchangeProperties.EnsureExchangePropertiesRestrictions(request.Modifications);

            var operations = await GetExchangeRecipientOps(request.DirectoryObject);
            try
            {
                // The operation bundles the recipient operations with the requested modifications.
                // Running it through OperationExecutor produces the OperationResult sent back to
                // the client.
                var operation = new ModifyExchangePropertiesOperation(operations, request.Modifications);
                return await OperationExecutor.ExecuteOperationAsync(operation);
            }
            catch (InappropriateDirectoryObjectException e)
            {
                // Only errors from building or running the operation are mapped here, to 400
                // BadRequest with the exception's own message. An error thrown while resolving the
                // recipient above is not caught.
                throw new WebApiException(e.Message, System.Net.HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// Returns mailbox mobile devices.
        /// </summary>
        /// <param name="directoryObject">Mail user or mail contact.</param>
        /// <param name="parametersKey">Tab who initialized the load.</param>
        [HttpGet]
        [ActionName("MobileDevices")]
        public async Task<Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures.ExchangeMailboxMobileDevice[]> GetMobileDevices(
            DirectoryObjectKey directoryObject,
            string parametersKey = null)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            // A disabled mobile devices feature yields null before any recipient lookup.
            if(!ConfigurationRestrictor.ExchangeProperties.IsMobileDevicesEnabled())
            {
                return null;
            }

            var operations = await GetExchangeRecipientOps(directoryObject);

            Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures.ExchangeMailboxMobileDevice[] mobileDevice = 
                null;
            try
            {
                mobileDevice = await operations.GetMobileDevicesAsync(parametersKey);
            }
            catch (NotReadyException) 
            {
                ThrowWebApiException(); 
            }
            
            return mobileDevice;
        }

        /// <summary>
        /// Never returns normally; it lets each catch block raise the not-ready error in one
        /// statement.
        /// </summary>
        private static void ThrowWebApiException()
        {
            throw GetMailboxNotCreatedException();
        }

        /// <summary>
        /// Builds the not-ready error from a resource string with status 204 NoContent. It is
        /// shared by ThrowWebApiException and GetMailboxMembers.
        /// </summary>
        private static WebApiException GetMailboxNotCreatedException()
            => new WebApiException(Strings.MailboxIsBeingCreated, System.Net.HttpStatusCode.NoContent);
    }
}
