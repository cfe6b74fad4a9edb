/*
 * Carries three boolean switches for message approval settings: moderators, the
 * do-not-require-approval option and notifications. All default to true through their attributes,
 * so an element left empty in the config enables every switch.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyMessageApprovalElement : ConfigurationElement
    {
        [ConfigurationProperty("moderatorsEnabled", DefaultValue = true)]
        public bool ModeratorsEnabled
        {
            get
            {
                return (bool)this["moderatorsEnabled"];
            }
            set
            {
                this["moderatorsEnabled"] = value;
            }
        }

        /// <summary>
        /// The attribute name uses the shortened Msg, so the config file must spell it
        /// dontRequireMsgApprovalEnabled exactly.
        /// </summary>
        [ConfigurationProperty("dontRequireMsgApprovalEnabled", DefaultValue = true)]
        public bool DontRequireMsgApprovalEnabled
        {
            get
            {
                return (bool)this["dontRequireMsgApprovalEnabled"];
            }
            set
            {
                this["dontRequireMsgApprovalEnabled"] = value;
            }
        }

        [ConfigurationProperty("notificationsEnabled", DefaultValue = true)]
        public bool NotificationsEnabled
        {
            get
            {
                return (bool)this["notificationsEnabled"];
            }
            set
            {
                this["notificationsEnabled"] = value;
            }
        }
    }
}
