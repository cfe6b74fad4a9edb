using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    /// <summary>
    /// Defines a set of Exchange-specific operations that can be performed on a recipient.
    /// </summary>
    public interface IExchangeRecipientOps
    {
        /// <summary>
        /// Indicates whether this recipient has a mailbox (UserMailbox, SharedMailbox, RoomMailbox, EquipmentMailbox).
        /// </summary>
        bool HasMailbox
        {
            get;
        }

        /// <summary>
        /// Indicates whether this recipient is mail enabled.
        /// </summary>
        bool IsMailEnabled
        {
            get;
        }

        /// <summary>
        /// Tells whether the recipient lives on-premises or in the cloud, which decides which
        /// operations apply.
        /// </summary>
        ExchangeRecipientLocation RecipientLocation { get; }

        /// <summary>
        /// Returns Exchange version as retrieved from msExchVersion attribute.
        /// </summary>
        ExchangeVersion ExchangeVersion { get; }

        /// <summary>
        /// Returns summary information about the recipient for display.
        /// </summary>
        ExchangeRecipientInfoDto GetRecipientInfo();

        /// <summary>
        /// Enables the mail on this recipient.
        /// </summary>
        /// <param name="alias">Mail alias for the recipient.</param>
        /// <param name="mailAddress">Primary email address for the recipient.</param>
        /// <param name="mailAddressType">Email address type</param>
        Task<OperationResult> MailEnableAsync(string alias, string mailAddress, string mailAddressType);

        /// <summary>
        /// Removes mail attributes from the recipient; this is the reverse of MailEnableAsync.
        /// </summary>
        Task<OperationResult> MailDisableAsync();

        Task<IExchangeProperties> GetPropertiesAsync();

        /// <summary>
        /// Applies changes made through a properties object obtained from GetPropertiesAsync.
        /// </summary>
        Task<OperationResult> SetPropertiesAsync(IExchangeProperties props);

        /// <summary>
        /// Lists, per property, what the current user may do with it.
        /// </summary>
        ExchangePropertyPermission[] GetPropertyPermissions();
    }
}
