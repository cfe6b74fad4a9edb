/*
 * Serves msExchResourceCapacity and publicDelegates for room and equipment mailboxes in Exchange
 * Online, and otherwise hands the request unchanged to the next handler in the chain. When it
 * takes over, it removes the names it will answer from the caller's set, lets the next handler
 * fill the rest, then adds its own values to that same result. Mailbox properties are fetched at
 * most once for both values, and delegates without a known DN are resolved together through the
 * key resolver.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    [ServiceRegistration]
    public class ExchangeOnlinePropertiesHandler : DirectoryPropertyValueHandler
    {
        /// <summary>
        /// Resolves delegate keys that carry no DN; used only by the public delegates branch.
        /// </summary>
        private IDirectoryObjectKeyResolver keyResolver;

        public ExchangeOnlinePropertiesHandler(IDirectoryPropertyValueHandler next,
            IDirectoryObjectKeyResolver keyResolver) : base(next)
        {
            this.keyResolver = keyResolver;
        }

        public async override Task<GetPropertyValuesResultDto> GetValuesAsync(IDirectoryObject obj,
            ISet<string> properties)
        {
            ArgumentNullException.ThrowIfNull(obj);
            ArgumentNullException.ThrowIfNull(properties);

            // In the case of non-exchange mailboxes, have the next handler to fetch all requested props
            if (!properties.Contains("msExchResourceCapacity") &&
                !properties.Contains("publicDelegates"))
                return await Next.GetValuesAsync(obj, properties);

            IExchangeMailboxOps? exchMailboxObj;
            try
            {
                // As throws InappropriateDirectoryObjectException for objects that are not
                // Exchange mailboxes; those go to the next handler with the set untouched.
                exchMailboxObj = obj.As<IExchangeMailboxOps>();
            }
            catch (InappropriateDirectoryObjectException)
            {
                // In the case of non-exchange mailboxes, have the next handler to fetch all requested props
                return await Next.GetValuesAsync(obj, properties);
            }

            // Only an Exchange Online room or equipment mailbox continues; e.g. an online user
            // mailbox or an on-premises room mailbox goes straight to the next handler.
            ExchangeRecipientInfoDto recipientInfo = exchMailboxObj.GetRecipientInfo();

            // In the case of non-EXO mailboxes, have the next handler to fetch all requested props
            // In the case of non-resource mailboxes, have the next handler to fetch all requested props
            if (recipientInfo.RecipientLocation != ExchangeRecipientLocation.ExchangeOnline ||
                (recipientInfo.RecipientType != ExchangeRecipientType.RoomMailbox &&
                recipientInfo.RecipientType != ExchangeRecipientType.EquipmentMailbox))
                return await Next.GetValuesAsync(obj, properties);

            // Remove tests for and consumes the name so the next handler is not asked for it; by
            // short-circuit, publicDelegates stays in the set for objects that are not AzureAD and
            // is left to the next handler.
            bool fetchResourceCapacity = properties.Remove("msExchResourceCapacity");
            var fetchPublicDelegates = obj.DirectoryType == Adaxes.Directory.DirectoryType.AzureAD &&
                properties.Remove("publicDelegates");

            // Fetch all properties that haven't been retrieved yet from the core directory object implementation
            var result = await Next.GetValuesAsync(obj, properties);

            ExchangePropertiesDto? mailboxProps = null;

            // Fetch resource capacity
            if (fetchResourceCapacity)
            {
                // Kept in mailboxProps so the delegate branch reuses it instead of fetching again.
                mailboxProps = (await exchMailboxObj.GetPropertiesAsync()).GetCore().Value;

                // Null and negative capacities fail this pattern, so e.g. 10 is returned as a
                // one-element array while -1 leaves the name out of the result.
                if (mailboxProps.AsResource?.ResourceCapacity is >= 0)
                    result.Values["msExchResourceCapacity"] =
                        [mailboxProps.AsResource?.ResourceCapacity!];
            }

            // Fetch public delegates
            if (fetchPublicDelegates)
            {
                mailboxProps ??= (await exchMailboxObj.GetPropertiesAsync()).GetCore().Value;

                if (mailboxProps.AsResource?.ResourceDelegates != null)
                {
                    var publicDelegates = new List<object>(mailboxProps.AsResource.ResourceDelegates.Objects.Length);

                    List<DirectoryObjectKey>? keysToResolve = null;

                    foreach (var @ref in mailboxProps.AsResource.ResourceDelegates.Objects)
                    {
                        if (@ref.Reference is not
                            Models.Directory.DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto
                            concreteRef)
                            continue;

                        // Other reference kinds were skipped above; a concrete reference with a DN
                        // is used directly, and one without is queued by Id for a single resolver
                        // call after the loop.
                        DN? objDN = concreteRef.GetObjectDN();

                        if (objDN is not null)
                            publicDelegates.Add(objDN.ToString()!);
                        else
                        {
                            keysToResolve ??= [];
                            keysToResolve.Add(concreteRef.Id);
                        }
                    }

                    if (keysToResolve is not null)
                    {
                        var resolvedObjs =
                            await keyResolver.ResolveObjectKeysAsync(keysToResolve,
                                new CreateDirectoryObjectDtoParameters());

                        // Resolved DNs are appended after the directly known ones, so the output
                        // order can differ from the delegate list.
                        publicDelegates.AddRange(resolvedObjs.Select(x => x.Value.DN));
                    }

                    // No delegates leaves publicDelegates absent instead of set to an empty array.
                    if (publicDelegates.Count > 0)
                        result.Values["publicDelegates"] = publicDelegates.ToArray();
                }
            }

            return result;
        }

        public override void SetModifications(
            IDictionary<string, Models.Directory.DirectoryPropertyModificationDto> modifications,
            IDirectoryObject obj)
        {
            // Boilerplate. No change in behaviour at the moment.
            Next.SetModifications(modifications, obj);
        }
    }
}
