/*
 * Describes the operations available for one Exchange recipient. Read-only properties give its
 * type, location, Exchange version and mailbox type. Asynchronous methods mail-enable or
 * mail-disable it, read and write its full mail parameters, and fetch individual parts of them.
 * Write operations report their outcome as an OperationResult.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    public interface IExchangeRecipientOps
    {
        /// <summary>
        /// Gets the type of the recipient.
        /// </summary>
        ADM_EXCHANGERECIPIENTTYPE_ENUM RecipientType { get; }

        /// <summary>
        /// Gets the recipient location.
        /// </summary>
        ADM_EXCHANGERECIPIENTLOCATION_ENUM RecipientLocation { get; }

        /// <summary>
        /// Gets the recipient Exchange version.
        /// </summary>
        ADM_EXCHANGE_VERSION ExchangeVersion { get; }

        /// <summary>
        /// Gets the recipient mailbox type if recipient is a mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_ENUM MailboxType { get; }

        Task<OperationResult> MailEnableAsync(ExchangeMailEnableParameters parameters);

        Task<OperationResult> MailDisableAsync();

        /// <summary>
        /// Returns the full parameter set. SetMailParametersAsync takes the same
        /// ExchangeMailParameters type, so a read-modify-write round trip uses one DTO.
        /// </summary>
        Task<ExchangeMailParameters> GetMailParametersAsync();

        /// <summary>
        /// This getter and the later keyed getters take a string parametersKey instead of loading
        /// everything. Each returns one part, such as usage info, auto-replies or mobile devices.
        /// </summary>
        Task<ExchangeUsageInfoParameter> GetUsageInfoAsync(string parametersKey);

        Task<ExchangeAutomaticRepliesParameter> GetAutoReplyAsync(string parametersKey);

        Task<ExchangeDirectoryObjectReferencesParameter> GetSendAsAsync(string parametersKey);

        Task<ExchangeCalendarPermissionsParameter> GetCalendarPermissionAsync(string parametersKey);

        /// <summary>
        /// Beyond the key, this takes two switches: whether inherited permissions are included and
        /// whether auto-mapping data is loaded.
        /// </summary>
        Task<ExchangeFullAccessPermissionsParameter> GetFullAccessPermissionsAsync(string parametersKey,
                                                                                   bool includeInheritedPermissions,
                                                                                   bool loadAutoMapping);

        Task<OperationResult> SetMailParametersAsync(ExchangeMailParameters value);

        Task<ExchangeMailboxMobileDevice[]> GetMobileDevicesAsync(string parametersKey);

        /// <summary>
        /// Returns only a key for the linked mailbox, not a resolved object.
        /// </summary>
        Task<DirectoryObjectKey> GetLinkedMailboxKey();
    }
}
