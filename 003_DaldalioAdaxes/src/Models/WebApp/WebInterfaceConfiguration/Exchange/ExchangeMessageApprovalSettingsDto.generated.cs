/*
 * Holds four message-approval flags in the base settings store under camel-case keys.
 * MergeWithCore ORs another instance's flags into this one, so the union of enabled options
 * survives and nothing enabled is lost.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeMessageApprovalSettingsDto : ExchangePropertiesSettingsContainer {
        public bool ModerationSwitchEnabled {
            get
            {
                return GetSettings("moderationSwitchEnabled");
            }
            set
            {
                SetSettings("moderationSwitchEnabled", value);
            }
        }
        public bool ModeratorsEnabled {
            get
            {
                return GetSettings("moderatorsEnabled");
            }
            set
            {
                SetSettings("moderatorsEnabled", value);
            }
        }
        public bool DoNotRequireMsgApprovalEnabled {
            get
            {
                return GetSettings("doNotRequireMsgApprovalEnabled");
            }
            set
            {
                SetSettings("doNotRequireMsgApprovalEnabled", value);
            }
        }
        public bool NotificationsEnabled {
            get
            {
                return GetSettings("notificationsEnabled");
            }
            set
            {
                SetSettings("notificationsEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // Direct cast: any container that is not an ExchangeMessageApprovalSettingsDto throws
            // InvalidCastException.
            ExchangeMessageApprovalSettingsDto dtoInstance = (ExchangeMessageApprovalSettingsDto)instance;
            // Example: moderation switch off here and on there ends on; notifications on here stay
            // on even if the other has them off.
            ModerationSwitchEnabled |= dtoInstance.ModerationSwitchEnabled;
            DoNotRequireMsgApprovalEnabled |= dtoInstance.DoNotRequireMsgApprovalEnabled;
            ModeratorsEnabled |= dtoInstance.ModeratorsEnabled;
            NotificationsEnabled |= dtoInstance.NotificationsEnabled;
        }
    }
}
