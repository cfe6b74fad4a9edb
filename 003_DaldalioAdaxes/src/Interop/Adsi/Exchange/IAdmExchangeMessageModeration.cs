using Daldalio.Adaxes.Interop.Adsi.Cache;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Dual COM interface; its GUID is the identity clients bind to, so it must stay unchanged.
    /// Each setting is paired with a ModificationEnabled flag, and only settings whose flag is true
    /// are applied, so setting a value without enabling its flag changes nothing.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("2A592DDE-D11D-4C70-8C73-4E3F94AD7ED6")]
    public interface IAdmExchangeMessageModeration
        : IAdmExchangeParametersContainer
    {
        /// <summary>
        /// Gets or sets people whose messages bypass moderation.
        /// </summary>
        IAdmObjectReferenceModificationCollection BypassModerationFrom { get; set; }
        /// <summary>
        /// Gets or sets value indicating whether modification of <see cref="BypassModerationFrom"/> is enabled.
        /// </summary>
        bool BypassModerationFromModificationEnabled { get; set; }
        /// <summary>
        /// Gets or sets value indicating whether moderation is enabled.
        /// </summary>
        bool ModerationEnabled { get; set; }
        /// <summary>
        /// Gets or sets value indicating whether modification of <see cref="ModerationEnabled"/> is enabled.
        /// </summary>
        bool ModerationEnabledModificationEnabled { get; set; }
        /// <summary>
        /// Gets or sets managers, security groups, and email addresses of people who are moderators in a federated organization.
        /// </summary>
        /// <remarks>
        /// Setting this property automatically sets <see cref="ModerationEnabled"/> to <b>true</b>.
        /// </remarks>
        IAdmObjectReferenceModificationCollection ModeratedBy { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether modification of the list of managers, security groups, and email addresses
        /// of people who are moderators in a federated organization is enabled.
        /// </summary>
        bool ModeratedByModificationEnabled { get; set; }
        /// <summary>
        /// Gets or sets which messages generate notification of pending moderation.
        /// </summary>
        ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM SendModerationNotificationType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether modification of <see cref="SendModerationNotificationType"/> is enabled.
        /// </summary>
        bool SendModerationNotificationTypeModificationEnabled { get; set; }
    }
}
