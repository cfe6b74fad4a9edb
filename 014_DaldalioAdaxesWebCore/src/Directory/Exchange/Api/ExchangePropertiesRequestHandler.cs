/*
 * Answers MediatR requests that read a directory object's Exchange properties, plus one request
 * that writes them. Most read handlers first check a feature switch in HostAppOperationsSettings
 * and return an empty value when it is off. Otherwise they pass an extractor lambda to the generic
 * GetExchangeProperties, which resolves the object, loads its properties and applies the
 * extractor. When a session id is given, the loaded properties are cached under the session id and
 * current principal so later requests in that session reuse them. If extraction fails because the
 * remote object or service is unavailable, the entry is dropped and the properties are loaded and
 * extracted once more.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api
{
    [ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangePropertiesDto>, ExchangePropertiesResultDto<ExchangePropertiesDto>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangeMailboxUsageInfo>, ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangeAutoReplyValueDto>, ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangeCalendarAccessValueDto>, ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetSendAsPropertyRequest, ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetFullAccessPropertyRequest, ExchangePropertiesResultDto<ExchangeFullAccessValueDto>>))]
    [ServiceRegistration(typeof(IRequestHandler<CanSetAutomappingRequest, ExchangeNoAutomappingReason?[]>))]
    [ServiceRegistration(typeof(IRequestHandler<GetMailboxMembersPropertyRequest, ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetExchangeMobileDevicesRequest, ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetExchangePropertyPermissionsRequest, ExchangePropertyPermission[]>))]
    [ServiceRegistration(typeof(IRequestHandler<SetExchangePropertiesRequest, OperationResult>))]
    public class ExchangePropertiesRequestHandler : DirectoryObjectRequestHandlerBase,
        IRequestHandler<GetExchangePropertiesRequest<ExchangePropertiesDto>, ExchangePropertiesResultDto<ExchangePropertiesDto>>,
        IRequestHandler<GetExchangePropertiesRequest<ExchangeMailboxUsageInfo>, ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>>,
        IRequestHandler<GetExchangePropertiesRequest<ExchangeAutoReplyValueDto>, ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>>,
        IRequestHandler<GetExchangePropertiesRequest<ExchangeCalendarAccessValueDto>, ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto>>,
        IRequestHandler<GetSendAsPropertyRequest, ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>>,
        IRequestHandler<GetFullAccessPropertyRequest, ExchangePropertiesResultDto<ExchangeFullAccessValueDto>>,
        IRequestHandler<CanSetAutomappingRequest, ExchangeNoAutomappingReason?[]>,
        IRequestHandler<GetMailboxMembersPropertyRequest, ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>>,
        IRequestHandler<GetExchangeMobileDevicesRequest, ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>>,
        IRequestHandler<GetExchangePropertyPermissionsRequest, ExchangePropertyPermission[]>,
        IRequestHandler<SetExchangePropertiesRequest, OperationResult>
    {
        // Per-session property holders, keyed by session id plus principal; an entry is evicted on
        // NotReadyException and before a reload after an unavailable remote object or service.
        private readonly IExchangePropertiesCache cache;

        // Supplies the current principal for cache keys, so callers with different principals but
        // the same session id get separate cache entries.
        private readonly HttpRequestState requestState;

        // Runs SetExchangePropertiesOperation for write requests and reports failures through the
        // returned result rather than by throwing.
        private readonly IDirectoryOperationExecutor operationExecutor;


        public ExchangePropertiesRequestHandler(IDirectoryObjectRequestHandlerContext context,
            IExchangePropertiesCache cache,
            HttpRequestState requestState,
            IDirectoryOperationExecutor operationExecutor)
        : base(context)
        {
            this.cache = cache;
            this.requestState = requestState;
            this.operationExecutor = operationExecutor;
        }

        // Extracts the core property set through the shared path, then lets the host settings
        // filter the extracted value before it is returned.
        public async Task<ExchangePropertiesResultDto<ExchangePropertiesDto>> Handle(GetExchangePropertiesRequest<ExchangePropertiesDto> request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var result = await GetExchangeProperties(request.DirectoryObject, request.SessionId, properties => properties.GetCore());
            // Filtering happens after extraction, so it works on the value handed back to this
            // caller.
            HostAppOperationsSettings.ExchangeProperties.FilterExchangeProperties(result.Value);
            return result;
        }

        public async Task<ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>> Handle(GetExchangePropertiesRequest<ExchangeMailboxUsageInfo> request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var result = await GetExchangeProperties(request.DirectoryObject, request.SessionId, properties => properties.GetUsageInfo());
            HostAppOperationsSettings.ExchangeProperties.FilterMailboxUsageInfo(result.Value);
            return result;
        }

        public async Task<ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>> Handle(GetExchangePropertiesRequest<ExchangeAutoReplyValueDto> request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var result = await GetExchangeProperties(request.DirectoryObject, request.SessionId, properties => properties.GetAutoReply());
            HostAppOperationsSettings.ExchangeProperties.FilterAutoReplyConfiguration(result.Value);
            return result;
        }

        public async Task<ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto>> Handle(GetExchangePropertiesRequest<ExchangeCalendarAccessValueDto> request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            // When calendar permissions are disabled the caller gets an empty value with the
            // default status, and no directory lookup or cache access happens.
            if (!HostAppOperationsSettings.ExchangeProperties.IsCalendarPermissionEnabled())
            {
                return new ExchangePropertiesResultDto<ExchangeCalendarAccessValueDto> { Value = new ExchangeCalendarAccessValueDto() };
            }

            return await GetExchangeProperties(request.DirectoryObject, request.SessionId, properties => properties.GetCalendarPermission());
        }

        public async Task<ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>> Handle(GetSendAsPropertyRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            if (!HostAppOperationsSettings.ExchangeProperties.IsSendAsEnabled())
            {
                return new ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto> { Value = new ExchangeDirectoryObjectsValueDto() };
            }

            return await GetExchangeProperties(request.DirectoryObject, request.SessionId, properties => properties.GetSendAs());
        }

        public async Task<ExchangePropertiesResultDto<ExchangeFullAccessValueDto>> Handle(GetFullAccessPropertyRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            if (!HostAppOperationsSettings.ExchangeProperties.IsFullAccessEnabled())
            {
                return new ExchangePropertiesResultDto<ExchangeFullAccessValueDto> { Value = new ExchangeFullAccessValueDto() };
            }

            // The lambda captures this request's IncludeInherited and AutoMapping flags, so
            // callers sharing one cached properties object can still ask for different views of
            // full access.
            return await GetExchangeProperties(request.DirectoryObject, request.SessionId,
                properties => properties.GetFullAccessPermissions(request.IncludeInherited, request.AutoMapping));
        }

        // Builds one slot per input key, in the same order: null means automapping can be set,
        // ObjectTypeGroup marks groups, NotUserMailbox marks objects without a mailbox or that
        // fail to load. For example [group, user with mailbox, unknown key] gives
        // [ObjectTypeGroup, null, NotUserMailbox].
        public async Task<ExchangeNoAutomappingReason?[]> Handle(CanSetAutomappingRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var result = new ExchangeNoAutomappingReason?[request.DirectoryObjects.Length];
            for (var i = 0; i < request.DirectoryObjects.Length; i++)
            {
                var key = request.DirectoryObjects[i];
                try
                {
                    var definitiveObject = await Context.DirectoryObjectProvider.GetObjectAsync(key);
                    // The class name is compared case-insensitively, and groups are rejected
                    // before their mailbox is checked.
                    if (definitiveObject.Class.Equals("group", StringComparison.OrdinalIgnoreCase))
                    {
                        result[i] = ExchangeNoAutomappingReason.ObjectTypeGroup;
                        continue;
                    }

                    if (!definitiveObject.As<IExchangeRecipientOps>().HasMailbox) result[i] = ExchangeNoAutomappingReason.NotUserMailbox;
                }
                catch (Exception)
                {
                    // Any failure for one key, such as a lookup or cast error, is reported as
                    // NotUserMailbox for that key only, so the rest of the batch is still
                    // evaluated.
                    result[i] = ExchangeNoAutomappingReason.NotUserMailbox;
                }

            }

            return result;
        }

        public async Task<ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>> Handle(GetMailboxMembersPropertyRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            if (!HostAppOperationsSettings.ExchangeProperties.IsMailboxMembersEnabled())
            {
                return new ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto> { Value = new ExchangeDirectoryObjectsValueDto() };
            }

            return await GetExchangeProperties(request.DirectoryObject, request.SessionId,
                properties =>
                {
                    // Mailbox members are the full-access holders, read with inherited entries and
                    // automapping both off; only the object list and the warnings are carried over
                    // into the result.
                    var fullAccessResult = properties.GetFullAccessPermissions(false, false);
                    return new ExchangePropertiesResultDto<ExchangeDirectoryObjectsValueDto>
                    {
                        Value = new ExchangeDirectoryObjectsValueDto
                        {
                            Objects = fullAccessResult.Value.Objects
                        },
                        Warnings = fullAccessResult.Warnings
                    };
                });
        }

        public async Task<ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>> Handle(GetExchangeMobileDevicesRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            if (!HostAppOperationsSettings.ExchangeProperties.IsMobileDevicesEnabled())
            {
                return new ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]> { Value = Array.Empty<ExchangeMobileDeviceDto>() };
            }

            return await GetExchangeProperties(request.DirectoryObject,
                request.SessionId,
                props => props.GetMobileDevices());
        }

        // No feature switch or session cache applies here; the permissions come straight from the
        // resolved recipient ops.
        public async Task<ExchangePropertyPermission[]> Handle(GetExchangePropertyPermissionsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var recipientOps = await GetExchangeRecipientOps(request.DirectoryObject);

            return recipientOps.GetPropertyPermissions();
        }

        public async Task<OperationResult> Handle(SetExchangePropertiesRequest request, CancellationToken cancellationToken)
        {
            try
            {
                // The executor returns a result that carries any exception instead of throwing it.
                var operationResult = await operationExecutor.ExecuteOperationAsync<SetExchangePropertiesRequest, SetExchangePropertiesOperation>(request);

                if (operationResult.Exception != null)
                {
                    // The exception is rethrown so that an InappropriateDirectoryObjectException
                    // reaches the catch below; other exceptions propagate unchanged.
                    throw operationResult.Exception;
                }

                return operationResult;
            }
            catch (Common.Errors.InappropriateDirectoryObjectException e)
            {
                // Converts an unsuitable-object error into an HTTP 400 response that keeps the
                // original message.
                throw new WebApiException(e.Message, HttpStatusCode.BadRequest);
            }
        }

        private async Task<IExchangeRecipientOps> GetExchangeRecipientOps(DirectoryObjectKey key)
        {
            var directoryObject = await GetDirectoryObjectAsync(key);
            return directoryObject.As<IExchangeRecipientOps>();
        }

        // Without a session id the properties are loaded fresh on every call and never cached.
        // With one, a holder wrapping the recipient ops is created only when no entry exists, and
        // the holder returned by TryAdd is the one awaited.
        private async Task<IExchangeProperties> GetExchangeProperties(IExchangeRecipientOps recipientOps, string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return await recipientOps.GetPropertiesAsync();
            }

            var cacheKey = new Utils.UserSpecificContainerKey(sessionId, requestState.Principal);
            if (!cache.TryGetValue(cacheKey, out var exchangePropertiesHolder))
            {
                var newHolder = new ExchangePropertiesHolder(recipientOps);
                exchangePropertiesHolder = cache.TryAdd(cacheKey, newHolder);
            }
            try
            {
                return await exchangePropertiesHolder.GetResultAsync();
            }
            catch (NotReadyException)
            {
                // Evicting the entry stops later requests from reusing a holder that failed
                // because the mailbox was not ready; the rethrow lets the caller report
                // MailboxNotReady.
                cache.Remove(cacheKey);
                throw;
            }
        }

        // Resolves the recipient ops, loads the properties through the cache-aware overload and
        // applies the extractor. Loading errors are mapped to a result status or a more specific
        // exception, and an unavailable-remote failure during extraction gets one reload when a
        // session id is present.
        private async Task<ExchangePropertiesResultDto<T>> GetExchangeProperties<T>(DirectoryObjectKey directoryObject, string sessionId,
            Func<IExchangeProperties, ExchangePropertiesResultDto<T>> extractor)
        {
            var recipientOps = await GetExchangeRecipientOps(directoryObject);
            IExchangeProperties higherLevelProperties;
            try
            {
                higherLevelProperties = await GetExchangeProperties(recipientOps, sessionId);
            }
            catch (UnwillingToPerformException e)
            {
                // UnwillingToPerformException on an object whose recipient type is None is turned
                // into InappropriateDirectoryObjectException, which the write handler maps to HTTP
                // 400. For other recipients the original exception propagates.
                if (recipientOps.GetRecipientInfo().RecipientType == ExchangeRecipientType.None)
                {
                    throw new Common.Errors.InappropriateDirectoryObjectException(
                                                                                  e.Message,
                                                                                  e.InnerException);
                }
                throw;
            }
            catch (NotReadyException)
            {
                // A mailbox that is not ready yet is reported as a status with no value rather
                // than as an error.
                return new ExchangePropertiesResultDto<T>
                {
                    Status = GetExchangePropertiesStatus.MailboxNotReady
                };
            }

            ExchangePropertiesResultDto<T> result = null;
            var reloadProperties = false;
            try
            {
                result = extractor(higherLevelProperties);
            }
            catch (RemoteObjectUnavailableException)
            {
                // Without a session id nothing was cached and the properties were just loaded, so
                // a reload could not help; the error propagates. With a session id the cached
                // properties may be stale, so a reload is flagged.
                if (string.IsNullOrEmpty(sessionId)) throw;
                reloadProperties = true;
            }
            catch (ServiceUnavailableException)
            {
                if (string.IsNullOrEmpty(sessionId)) throw;
                reloadProperties = true;
            }

            // The reload happens once. For example, session "abc" for principal P fails with
            // RemoteObjectUnavailableException: entry (abc, P) is removed, a new holder loads the
            // properties, and the extractor runs again. Any exception from this second attempt
            // propagates.
            if (reloadProperties)
            {
                var requestKey = new Utils.UserSpecificContainerKey(sessionId, requestState.Principal);
                cache.Remove(requestKey);
                higherLevelProperties = await GetExchangeProperties(recipientOps, sessionId);
                result = extractor(higherLevelProperties);
            }

            return result;
        }
    }
}
