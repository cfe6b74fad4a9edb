/*
 * Decides whether Exchange auto-mapping can be enabled for a directory object and, if not, why. A
 * reference is judged first from its attached info: missing info, groups and foreign references
 * are settled without a lookup. Any other reference is resolved by key through the directory
 * object provider. The batch method runs that same key path for each key, so both public entry
 * points check for a group before they check for a mailbox.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    [ServiceRegistration(typeof(IExchangeAutoMappingUtils))]
    public class ExchangeAutoMappingUtils : IExchangeAutoMappingUtils
    {
        private readonly IDirectoryObjectProvider objectProvider;

        public ExchangeAutoMappingUtils(IDirectoryObjectProvider objectProvider)
        {
            this.objectProvider = objectProvider ?? throw new ArgumentNullException(nameof(objectProvider));
        }

        public async Task<ExchangeAutoMappingCannotEnabledReason> GetAutoMappingCannotEnabledReason(DirectoryObjectReferenceDto directoryObjectReference)
        {
            if (directoryObjectReference == null)
            {
                throw new ArgumentNullException(nameof(directoryObjectReference));
            }

            if (directoryObjectReference.RefObjectInfo == null)
            {
                return ExchangeAutoMappingCannotEnabledReason.NotMailboxEnabled;
            }

            // Groups are reported as GroupType before any mailbox check, so a group never reaches
            // the mailbox test.
            if (directoryObjectReference.RefObjectInfo.ObjectType.Equals("group", StringComparison.OrdinalIgnoreCase))
            {
                return ExchangeAutoMappingCannotEnabledReason.GroupType;
            }

            // Foreign references are never looked up; the decision rests only on the UserMailbox
            // bit of the recipient type details, so a value with that bit set among others still
            // gives None.
            if (directoryObjectReference.ReferenceType == DirectoryObjectReferenceType.Foreign)
            {
                if ((directoryObjectReference.RefObjectInfo.RecipientTypeDetails & (long)ExchangeRecipientTypeDetails.UserMailbox) > 0)
                {
                    return ExchangeAutoMappingCannotEnabledReason.None;
                }
                else
                {
                    return ExchangeAutoMappingCannotEnabledReason.NotMailboxEnabled;
                }
            }

            // Past this point the reference is expected to be concrete; any other subtype makes
            // the cast throw InvalidCastException.
            ConcreteDirectoryObjectReferenceDto conDirObjRef = (ConcreteDirectoryObjectReferenceDto)directoryObjectReference;

            return await GetAutoMappingCannotEnabledReasonByKey(conDirObjRef.Key);
        }

        public async Task<ExchangeAutoMappingCannotEnabledReason[]> GetAutoMappingCannotEnabledReasons(DirectoryObjectKey[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }

            // Results line up by index with the keys; an empty array yields an empty result.
            ExchangeAutoMappingCannotEnabledReason[] result = new ExchangeAutoMappingCannotEnabledReason[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                // Keys are resolved one after another, each awaited before the next starts.
                result[i] = await GetAutoMappingCannotEnabledReasonByKey(keys[i]);
            }

            return result;
        }

        private async Task<ExchangeAutoMappingCannotEnabledReason> GetAutoMappingCannotEnabledReasonByKey(DirectoryObjectKey key)
        {
            IDirectoryObject radObject;
            try
            {
                radObject = await this.objectProvider.GetObjectAsync(key);
            }
            catch (Exception)
            {
                // If an exception occurs when getting an object, it means that we do not have access to it.
                // Do not delete all-catch, because it is impossible to predict all exceptions.
                return ExchangeAutoMappingCannotEnabledReason.NotMailboxEnabled;
            }

            // The class is compared case-insensitively, so "Group" and "group" both give
            // GroupType.
            if (radObject.Class.Equals("group", StringComparison.OrdinalIgnoreCase))
            {
                return ExchangeAutoMappingCannotEnabledReason.GroupType;
            }

            // Only the user mailbox recipient type passes; any other recipient type counts as not
            // mailbox-enabled.
            if (radObject.As<IExchangeRecipientOps>().RecipientType != Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTTYPE_ENUM.RECIP_TYPE_USER_MAILBOX)
            {
                return ExchangeAutoMappingCannotEnabledReason.NotMailboxEnabled;
            }

            return ExchangeAutoMappingCannotEnabledReason.None;
        }
    }
}
