/*
 * Gathers, in one object, the operation restrictions and UI switches that the web app and mobile
 * apps read before offering an action. Most operations are plain restrictors whose IsAllowed gives
 * the whole answer. Create, Modify, ExecuteCustomCommand, ConvertMailbox and ExchangeProperties
 * return richer restrictors with per-type, per-property or per-item checks. The analyze and report
 * methods answer read access to object types and properties.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Core.Common.Settings
{
    /// <summary>
    /// Operations settings for web app and Host mobile apps (AMC mobile and SMS).
    /// </summary>
    public interface IHostAppOperationsSettings
    {
        #region Restrictions

        #region General

        IConfigurationRestrictorOperation AddMember { get; }
        IConfigurationRestrictorOperation RemoveMember { get; }
        IConfigurationRestrictorOperation ChangePassword { get; }
        IConfigurationRestrictorOperation ResetPassword { get; }
        IConfigurationRestrictorOperation Copy { get; }
        IConfigurationRestrictorOperation Export { get; }
        /// <summary>
        /// Returns the create-specific restrictor, so callers can ask about one object type through
        /// IsAllowedFor as well as through the overall IsAllowed.
        /// </summary>
        IConfigurationRestrictorCreateOperation Create { get; }
        IConfigurationRestrictorOperation EnableAccount { get; }
        IConfigurationRestrictorOperation DisableAccount { get; }
        IConfigurationRestrictorOperation Delete { get; }
        /// <summary>
        /// Adds per-property and Microsoft 365 property checks to the overall modify switch.
        /// </summary>
        IConfigurationRestrictorModifyOperation Modify { get; }
        IConfigurationRestrictorOperation ModifyUserAdvancedParams { get; }
        /// <summary>
        /// Carries the allowed custom command ids as well as the overall switch.
        /// </summary>
        IConfigurationRestrictorCustomCommandOperation ExecuteCustomCommand { get; }
        #endregion

        #region Exchange

        IConfigurationRestrictorOperation CreateMailbox { get; }
        IConfigurationRestrictorOperation DeleteMailbox { get; }
        IConfigurationRestrictorOperation MoveMailbox { get; }
        IConfigurationRestrictorOperation EnableEmailAddress { get; }
        IConfigurationRestrictorOperation DeleteEmailAddress { get; }
        IConfigurationRestrictorConvertMailboxOperation ConvertMailbox { get; }
        /// <summary>
        /// Besides the overall switch, this restrictor filters Exchange property DTOs and exposes a
        /// nested restrictor for mailbox storages.
        /// </summary>
        IConfigurationRestrictorExchangePropertiesOperation ExchangeProperties { get; }
        
        #endregion
        
        #region Google Workspace

        /// <summary>
        /// Listed under Google Workspace, and separate from the Exchange MoveMailbox restrictor.
        /// </summary>
        IConfigurationRestrictorOperation Move { get; }

        #endregion

        #region M365

        IConfigurationRestrictorOperation ResetAccount { get; }

        #endregion

        #region SMS service

        IConfigurationRestrictorOperation SendMail { get; }

        IConfigurationRestrictorOperation SendSms { get; }
        #endregion

        IConfigurationRestrictorOperation UnlockAccount { get; }

        IConfigurationRestrictorOperation RestoreDeletedObjects { get; }

        IConfigurationRestrictorOperation ExportVCard { get; }

        IConfigurationRestrictorOperation AddToBasket { get; }

        IConfigurationRestrictorOperation ResetMfa { get; }

        #endregion

        #region UI

        /// <summary>
        /// UI feature switches; unlike the restrictors above, they are plain booleans with no
        /// per-item checks.
        /// </summary>
        bool PasswordSelfServiceEnabled { get; }
        bool ReportsEnabled { get; }
        bool BasketEnabled { get; }
        bool FavoritesEnabled { get; }
        bool ApprovalsEnabled { get; }
        bool ServiceNotificationsEnabled { get; }
        IConfigurationRestrictorReportsSettings ReportsSettings { get; }
        /// <summary>
        /// Holds the name of the directory property used for user pictures, as a string rather than
        /// a restrictor.
        /// </summary>
        string UserImageProperty { get; }

        #endregion

        #region Analyze operation

        /// <summary>
        /// Analyze operation for the specified object type.
        /// </summary>
        bool IsObjectTypeReadable(string objectType);

        /// <summary>
        /// Analyze property of the object.
        /// </summary>
        bool IsPropertyAllowed(string propertyName);

        /// <summary>
        /// Analyze properties of the mailbox storages.
        /// </summary>
        bool IsMailboxStoragesAllowed();

        #endregion

        #region Reports

        /// <summary>
        /// Gets readable object types recorded in the configuration.
        /// </summary>
        string[] GetReadableObjectTypes();

        #endregion
    }
}
