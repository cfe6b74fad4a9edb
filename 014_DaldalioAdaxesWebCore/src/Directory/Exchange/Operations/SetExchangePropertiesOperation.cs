/*
 * Applies a client's Exchange property changes to one recipient through the operation executor.
 * ExecuteAsync keeps only the modification block matching the recipient type, creating an empty
 * one if it is absent. It then checks the host app's restrictions, loads the properties, applies
 * the changes and saves them. When the request has a session id, the properties come from a holder
 * cached per session and principal. Otherwise they are read fresh from the recipient.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations;

/// <summary>
/// Wraps a single property update of a mail recipient so it can run through the operation executor.
/// </summary>
[ServiceRegistration]
public class SetExchangePropertiesOperation : DirectoryRequestOperation<SetExchangePropertiesRequest>
{
    private readonly          IExchangePropertiesCache             cache;
    private readonly          HttpRequestState                     requestState;

    public SetExchangePropertiesOperation(
        SetExchangePropertiesRequest          request,
        IExchangePropertiesCache              cache,
        HttpRequestState                      requestState)
        : base(request)
    {
        this.cache                                                                 = cache;
        this.requestState                                                          = requestState;
    }

    protected override void EnsureOperationIsAllowed()
    {
        // The operation is gated by the host app's Exchange properties settings, the same settings
        // object whose restrictions ExecuteAsync checks later.
        EnsureOperationIsAllowed(Context.HostAppOperationsSettings.ExchangeProperties);
    }

    protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
    {
        var recipientOps = obj.As<IExchangeRecipientOps>();
        var modifications = Request.Modifications;

        // Only the modification block matching the recipient's actual type is kept; the others are
        // cleared so a client cannot apply mailbox, contact, resource or group settings to the
        // wrong kind of recipient.
        switch (recipientOps.GetRecipientInfo().RecipientType)
        {
            case ExchangeRecipientType.MailGroup:
            case ExchangeRecipientType.UnifiedGroup:
                modifications.AsMailbox = null;
                modifications.AsContact = null;
                modifications.AsResource = null;
                // The ??= keeps a client-supplied group block and only creates an empty one when
                // none was sent, so the matching block is non-null before restrictions and
                // ApplyModifications see it.
                modifications.AsGroup ??= new ExchangeMailGroupPropertiesDto();
                break;

            case ExchangeRecipientType.MailContact:
            case ExchangeRecipientType.MailUser:
                modifications.AsMailbox = null;
                modifications.AsContact ??= new ExchangeMailContactPropertiesDto();
                modifications.AsResource = null;
                modifications.AsGroup = null;
                break;

            case ExchangeRecipientType.UserMailbox:
            case ExchangeRecipientType.LinkedMailbox:
            case ExchangeRecipientType.SharedMailbox:
                modifications.AsMailbox ??= new ExchangeMailboxPropertiesDto();
                modifications.AsContact = null;
                modifications.AsResource = null;
                modifications.AsGroup = null;
                break;

            case ExchangeRecipientType.RoomMailbox:
            case ExchangeRecipientType.EquipmentMailbox:
                modifications.AsMailbox = null;
                modifications.AsContact = null;
                modifications.AsResource ??= new ExchangeResourceMailboxPropertiesDto();
                modifications.AsGroup = null;
                break;

            default:
                // Any recipient type not listed above ends the operation here, before restrictions
                // are checked or properties are loaded.
                throw new InappropriateDirectoryObjectException();
        }

        // This runs after the filtering, so the restrictions are checked only against the block
        // that will actually be applied.
        Context.HostAppOperationsSettings.ExchangeProperties.EnsureExchangePropertiesRestrictions(modifications);

        // Modifications are applied to the same cached properties instance the session has been
        // reading, so the saved state builds on what the user was shown.
        IExchangeProperties properties = await GetExchangePropertiesAsync(recipientOps);
        properties.ApplyModifications(modifications);

        // The outcome of the save is returned directly as the operation result.
        return await recipientOps.SetPropertiesAsync(properties);
    }

    private Task<IExchangeProperties> GetExchangePropertiesAsync(IExchangeRecipientOps recipientOps)
    {
        // Both null and empty session ids skip the cache, so each such request reads the
        // properties again.
        if (string.IsNullOrEmpty(Request.SessionId))
        {
            return recipientOps.GetPropertiesAsync();
        }

        // The key combines the session id with the current principal, so two users presenting the
        // same session id get separate holders.
        var key = new UserSpecificContainerKey(Request.SessionId, requestState.Principal);
        if (!cache.TryGetValue(key, out ExchangePropertiesHolder holder))
        {
            // The holder returned by TryAdd is the one used, not necessarily the instance built on
            // this line.
            holder = cache.TryAdd(key, new ExchangePropertiesHolder(recipientOps));
        }

        return holder.GetResultAsync();
    }
}
