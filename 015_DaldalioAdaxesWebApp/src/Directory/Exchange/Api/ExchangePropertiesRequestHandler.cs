/*
 * Serves the web API's reads and writes of a directory object's Exchange properties through
 * MediatR, with one class handling every listed request type. Read handlers resolve the object to
 * IExchangeRecipientOps, load its IExchangeProperties either directly or through a holder cached
 * per session and caller principal, and run an extractor delegate over the result. Several reads
 * return an empty value when configuration switches the feature off, without touching the
 * directory at all. A NotReadyException while loading becomes a FetchingMailboxFeatures status.
 * Unavailability errors in a session evict the cached holder and retry once. The write handler
 * prunes modifications to the recipient type, checks restrictions, merges them into the loaded
 * properties and runs SetExchangePropertiesOperation through the executor.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Exchange.Operations;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.Restrictions;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Models.ExchangeProperties.PropertyPermissions.Results;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using SearchItemResultDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceDto;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Api;

// The eleven registration attributes name the same request/response pairs as the eleven interfaces
// the class implements, so a new Handle overload goes into both lists.
[ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangePropertiesDto>,
    ExchangePropertiesResultDto<ExchangePropertiesDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangeMailboxUsageInfo>,
    ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>>))]
[ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangeAutoReplyValueDto>,
    ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetExchangePropertiesRequest<ExchangeCalendarPermissionDto[]>,
    ExchangePropertiesResultDto<ExchangeCalendarPermissionDto[]>>))]
[ServiceRegistration(typeof(IRequestHandler<GetSendAsPropertyRequest,
    ExchangePropertiesResultDto<SearchItemResultDto[]>>))]
[ServiceRegistration(typeof(IRequestHandler<GetFullAccessPropertyRequest,
    ExchangePropertiesResultDto<ExchangeFullAccessPermissionsDto>>))]
[ServiceRegistration(typeof(IRequestHandler<CanSetAutomappingRequest, ExchangeNoAutomappingReason?[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetMailboxMembersPropertyRequest,
    ExchangePropertiesResultDto<SearchItemResultDto[]>>))]
[ServiceRegistration(typeof(IRequestHandler<GetExchangeMobileDevicesRequest,
    ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>>))]
[ServiceRegistration(typeof(IRequestHandler<GetExchangePropertyPermissionsRequest, ExchangePropertyPermission[]>))]
[ServiceRegistration(typeof(IRequestHandler<SetExchangePropertiesRequest, OperationResult>))]
public class ExchangePropertiesRequestHandler(
    IDirectoryObjectRequestHandlerContext context,
    IExchangePropertiesCache cache,
    HttpRequestState requestState,
    IDirectoryOperationExecutor operationExecutor)
    : AppDirectoryObjectRequestHandlerBase(context),
        IRequestHandler<GetExchangePropertiesRequest<ExchangePropertiesDto>, ExchangePropertiesResultDto<ExchangePropertiesDto>>,
        IRequestHandler<GetExchangePropertiesRequest<ExchangeMailboxUsageInfo>, ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>>,
        IRequestHandler<GetExchangePropertiesRequest<ExchangeAutoReplyValueDto>, ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>>,
        IRequestHandler<GetExchangePropertiesRequest<ExchangeCalendarPermissionDto[]>, ExchangePropertiesResultDto<ExchangeCalendarPermissionDto[]>>,
        IRequestHandler<GetSendAsPropertyRequest, ExchangePropertiesResultDto<SearchItemResultDto[]>>,
        IRequestHandler<GetFullAccessPropertyRequest, ExchangePropertiesResultDto<ExchangeFullAccessPermissionsDto>>,
        IRequestHandler<CanSetAutomappingRequest, ExchangeNoAutomappingReason?[]>,
        IRequestHandler<GetMailboxMembersPropertyRequest, ExchangePropertiesResultDto<SearchItemResultDto[]>>,
        IRequestHandler<GetExchangeMobileDevicesRequest, ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>>,
        IRequestHandler<GetExchangePropertyPermissionsRequest, ExchangePropertyPermission[]>,
        IRequestHandler<SetExchangePropertiesRequest, OperationResult>
{
    // Holds ExchangePropertiesHolder entries keyed by UserSpecificContainerKey (session id plus
    // requestState.Principal); both GetExchangeProperties overloads read, add and evict entries
    // through it.
    private readonly IExchangePropertiesCache                         cache           = cache;
    private readonly HttpRequestState                                 requestState    = requestState;
    private readonly IDirectoryOperationExecutor                      operationExecutor = operationExecutor;

    public async Task<ExchangePropertiesResultDto<ExchangePropertiesDto>> Handle(
        GetExchangePropertiesRequest<ExchangePropertiesDto> request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId, p => p.GetCore());
        // Configuration filtering runs on whatever the shared read path returned, including a
        // result produced by its single retry; only Value is passed in, so Status and Warnings are
        // returned as they were.
        ConfigurationRestrictor.ExchangeProperties.FilterExchangeProperties(res.Value);

        return res;
    }

    public async Task<ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>> Handle(
        GetExchangePropertiesRequest<ExchangeMailboxUsageInfo> request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId, p => p.GetUsageInfo());
        ConfigurationRestrictor.ExchangeProperties.FilterMailboxUsageInfo(res.Value);

        return res;
    }

    public async Task<ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>> Handle(
        GetExchangePropertiesRequest<ExchangeAutoReplyValueDto> request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId, p => p.GetAutoReply());
        ConfigurationRestrictor.ExchangeProperties.FilterAutoReplyConfiguration(res.Value);

        return res;
    }

    public async Task<ExchangePropertiesResultDto<ExchangeCalendarPermissionDto[]>> Handle(
        GetExchangePropertiesRequest<ExchangeCalendarPermissionDto[]> request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        // When calendar permissions are disabled, the object is never resolved, so the caller gets
        // an empty array with the default status even for an object that does not exist or is not
        // ready.
        if (!ConfigurationRestrictor.ExchangeProperties.IsCalendarPermissionEnabled())
        {
            return new ExchangePropertiesResultDto<ExchangeCalendarPermissionDto[]>
            {
                Value = Array.Empty<ExchangeCalendarPermissionDto>(),
            };
        }

        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId, p => p.GetCalendarPermission());

        return res;
    }

    public async Task<ExchangePropertiesResultDto<SearchItemResultDto[]>> Handle(
        GetSendAsPropertyRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        if (!ConfigurationRestrictor.ExchangeProperties.IsSendAsEnabled())
        {
            return new ExchangePropertiesResultDto<SearchItemResultDto[]>
            {
                Value = Array.Empty<SearchItemResultDto>(),
            };
        }

        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId, p => p.GetSendAs());

        return res;
    }

    public async Task<ExchangePropertiesResultDto<ExchangeFullAccessPermissionsDto>> Handle(
        GetFullAccessPropertyRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        if (!ConfigurationRestrictor.ExchangeProperties.IsFullAccessEnabled())
        {
            return new ExchangePropertiesResultDto<ExchangeFullAccessPermissionsDto>
            {
                Value = new ExchangeFullAccessPermissionsDto
                {
                    Items = Array.Empty<ExchangeFullAccessItemDto>(),
                },
            };
        }

        // The extractor closes over IncludeInherited and AutoMapping, so the retry in the shared
        // read path calls it again with the same flags.
        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId, p => p.GetFullAccessPermissions(request.IncludeInherited, request.AutoMapping));

        return res;
    }

    // Returns an array parallel to DirectoryObjects in which a null entry means automapping can be
    // set for that object; an empty input gives an empty array. Objects are looked up one after
    // another through Context.DirectoryObjectProvider, with no configuration check and no cache.
    // Example: inputs [a group, a user with a mailbox, a key that fails to resolve] give [IsGroup,
    // null, NoMailbox].
    public async Task<ExchangeNoAutomappingReason?[]> Handle(CanSetAutomappingRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        var result = new ExchangeNoAutomappingReason?[request.DirectoryObjects.Length];

        for (int i = 0; i < request.DirectoryObjects.Length; i++)
        {
            DirectoryObjectKey key = request.DirectoryObjects[i];
            try
            {
                IDirectoryObject obj = await Context.DirectoryObjectProvider.GetObjectAsync(key);

                // The class is compared case-insensitively before the As<IExchangeRecipientOps>
                // conversion, so groups are never converted and always report IsGroup rather than
                // NoMailbox.
                if (obj.Class.Equals("group", StringComparison.OrdinalIgnoreCase))
                {
                    result[i] = ExchangeNoAutomappingReason.IsGroup;
                    continue;
                }

                var recipient = obj.As<IExchangeRecipientOps>();

                if (!recipient.HasMailbox)
                {
                    result[i] = ExchangeNoAutomappingReason.NoMailbox;
                }
            }
            catch (Exception)
            {
                // Any failure for one key, whether lookup, conversion or the HasMailbox check, is
                // recorded as NoMailbox for that slot so the rest of the batch still gets
                // evaluated.
                result[i] = ExchangeNoAutomappingReason.NoMailbox;
            }
        }

        return result;
    }

    public async Task<ExchangePropertiesResultDto<SearchItemResultDto[]>> Handle(
        GetMailboxMembersPropertyRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        if (!ConfigurationRestrictor.ExchangeProperties.IsMailboxMembersEnabled())
        {
            return new ExchangePropertiesResultDto<SearchItemResultDto[]>
            {
                Value = Array.Empty<SearchItemResultDto>()
            };
        }

        // Members are read from the full-access permissions with both flags false, the values that
        // GetFullAccessPropertyRequest would pass as IncludeInherited and AutoMapping.
        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId,
            p =>
            {
                var permissions = p.GetFullAccessPermissions(false, false);

                // IsNullOrEmpty covers a null Items as well as an empty one; in both branches only
                // Value and Warnings carry over from the permissions result.
                if (permissions.Value.Items.IsNullOrEmpty())
                {
                    return new ExchangePropertiesResultDto<SearchItemResultDto[]>
                    {
                        Value = Array.Empty<SearchItemResultDto>(),
                        Warnings = permissions.Warnings,
                    };
                }

                return new ExchangePropertiesResultDto<SearchItemResultDto[]>
                {
                    Value = Array.ConvertAll(permissions.Value.Items, x => x.Trustee),
                    Warnings = permissions.Warnings,
                };
            });

        return res;
    }

    public async Task<ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>> Handle(
        GetExchangeMobileDevicesRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        if (!ConfigurationRestrictor.ExchangeProperties.IsMobileDevicesEnabled())
        {
            return new ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>
            {
                Value = Array.Empty<ExchangeMobileDeviceDto>(),
            };
        }

        var res = await GetExchangeProperties(request.DirectoryObject, request.SessionId,
            props => props.GetMobileDevices());

        return res;
    }

    public async Task<ExchangePropertyPermission[]> Handle(
        GetExchangePropertyPermissionsRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        // Property permissions bypass the session cache and the configuration switches and are
        // read straight from the recipient operations.
        var recipientOps = await GetExchangeRecipientOps(request.DirectoryObject);

        return recipientOps.GetPropertyPermissions();
    }

    public async Task<OperationResult> Handle(
        SetExchangePropertiesRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);

        var recipientOps = await GetExchangeRecipientOps(request.DirectoryObject);
        ExchangeRecipientInfoDto recipientInfo = recipientOps.GetRecipientInfo();

        // Keeps only the modification section that matches the recipient type, clears the other
        // three and creates an empty section if the request lacked one. Example: a RoomMailbox
        // request carrying AsMailbox and no AsResource leaves AsMailbox null and AsResource as a
        // new empty DTO, so the mailbox fields are dropped without an error.
        switch (recipientInfo.RecipientType)
        {
            case ExchangeRecipientType.MailUniversalDistributionGroup:
            case ExchangeRecipientType.MailUniversalSecurityGroup:
                request.Modifications.AsMailbox = null;
                request.Modifications.AsContact = null;
                request.Modifications.AsResource = null;
                request.Modifications.AsGroup ??= new ExchangeMailGroupPropertiesDto();
                break;

            case ExchangeRecipientType.MailContact:
            case ExchangeRecipientType.MailUser:
                request.Modifications.AsMailbox = null;
                request.Modifications.AsContact ??= new ExchangeMailContactPropertiesDto();
                request.Modifications.AsResource = null;
                request.Modifications.AsGroup = null;
                break;

            case ExchangeRecipientType.UserMailbox:
            case ExchangeRecipientType.LinkedMailbox:
            case ExchangeRecipientType.SharedMailbox:
            case ExchangeRecipientType.LegacyMailbox:
            case ExchangeRecipientType.RemoteUserMailbox:
            case ExchangeRecipientType.RemoteSharedMailbox:
                request.Modifications.AsMailbox ??= new ExchangeMailboxPropertiesDto();
                request.Modifications.AsContact = null;
                request.Modifications.AsResource = null;
                request.Modifications.AsGroup = null;
                break;

            case ExchangeRecipientType.RoomMailbox:
            case ExchangeRecipientType.EquipmentMailbox:
                request.Modifications.AsMailbox = null;
                request.Modifications.AsContact = null;
                request.Modifications.AsResource ??= new ExchangeResourceMailboxPropertiesDto();
                request.Modifications.AsGroup = null;
                break;

            default:
                // Recipient types outside the cases above throw here; this is before the try block
                // below, so the exception is not turned into a BadRequest by this method.
                throw new InappropriateDirectoryObjectException();
        }

        // Restrictions run after pruning, so they only see the single section that will be
        // applied.
        ConfigurationRestrictor.ExchangeProperties.EnsureExchangePropertiesRestrictions(request.Modifications);

        // With a session id, this loads through the same cached holder the reads use; a
        // NotReadyException here is not caught and propagates to the caller.
        IExchangeProperties properties = await GetExchangeProperties(recipientOps, request.SessionId);

        // The operation receives the loaded properties with the request's changes already merged
        // in, together with the recipient operations it writes through.
        properties.ApplyModifications(request.Modifications);

        try
        {
            var setExchangePropertiesOperation = new SetExchangePropertiesOperation(
                recipientOps, properties);
            OperationResult result = await operationExecutor.ExecuteOperationAsync(setExchangePropertiesOperation);
            return result;
        }
        catch (InappropriateDirectoryObjectException ex)
        {
            // Only InappropriateDirectoryObjectException raised while executing the operation
            // becomes an HTTP 400 carrying its message; other exceptions pass through unchanged.
            throw new WebApiException(ex.Message, System.Net.HttpStatusCode.BadRequest);
        }
    }

    private async Task<IExchangeRecipientOps> GetExchangeRecipientOps(DirectoryObjectKey key)
    {
        // GetDirectoryObjectAsync comes from the base class; As<IExchangeRecipientOps> then gives
        // the Exchange view that every handler except CanSetAutomapping works through.
        IDirectoryObject obj = await GetDirectoryObjectAsync(key);
        return obj.As<IExchangeRecipientOps>();
    }

    private Task<IExchangeProperties> GetExchangeProperties(IExchangeRecipientOps recipientOps, string sessionId)
    {
        // Without a session id, properties are loaded fresh on every call and nothing is cached.
        if (string.IsNullOrEmpty(sessionId))
        {
            return recipientOps.GetPropertiesAsync();
        }

        // The key holds the session id and principal but no directory object, so within one
        // session and principal a holder created for the first object asked about is what later
        // calls receive.
        var key = new UserSpecificContainerKey(sessionId, requestState.Principal);
        if (!cache.TryGetValue(key, out ExchangePropertiesHolder userHolder))
        {
            // The holder returned by TryAdd is the one used from here on, and GetResultAsync on it
            // is what may throw the NotReadyException that the generic overload turns into a
            // status.
            userHolder = cache.TryAdd(key, new ExchangePropertiesHolder(recipientOps));
        }

        return userHolder.GetResultAsync();
    }

    // Shared read path for most handlers: resolve the object, load properties, run the extractor,
    // and recover once from remote or service unavailability when a session cache is in play.
    private async Task<ExchangePropertiesResultDto<T>> GetExchangeProperties<T>(
        DirectoryObjectKey directoryObject, string sessionId,
        Func<IExchangeProperties, ExchangePropertiesResultDto<T>> extractor)
    {
        IExchangeRecipientOps recipientOps = await GetExchangeRecipientOps(directoryObject);

        IExchangeProperties properties;
        try
        {
            properties = await GetExchangeProperties(recipientOps, sessionId);
        }
        catch (NotReadyException)
        {
            // Only Status is set, so Value and Warnings keep their defaults; the calling handler
            // still passes that Value to its configuration filter.
            return new ExchangePropertiesResultDto<T>
            {
                Status = GetExchangePropertiesStatus.FetchingMailboxFeatures,
            };
        }

        try
        {
            return extractor(properties);
        }
        catch (RemoteObjectUnavailableException)
        {
            // Without a session id there is no cached holder to discard, so a retry would only
            // repeat the same uncached load and the exception is rethrown.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw;
            }
        }
        catch (ServiceUnavailableException)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw;
            }
        }

        // The key is rebuilt the same way as in the loader so Remove evicts exactly the entry that
        // produced the failing properties.
        var key = new UserSpecificContainerKey(sessionId, requestState.Principal);
        cache.Remove(key);
        // The reload builds a new holder for this object's recipient operations. The retry happens
        // only once: a second unavailability error from the extractor, or a NotReadyException from
        // this reload, propagates to the caller.
        properties = await GetExchangeProperties(recipientOps, sessionId);
        return extractor(properties);
    }
}
