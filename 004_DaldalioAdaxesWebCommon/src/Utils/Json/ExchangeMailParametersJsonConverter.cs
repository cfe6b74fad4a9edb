/*
 * Two converters built on AbstractClassConverter each pick a concrete class from a discriminator
 * enum. One handles Exchange mail parameters, read from ParametersType; the other handles mailbox
 * features, read from FeatureType. Each overrides only the property name and a switch from enum
 * value to type. The MailboxFeatures alias points at Properties.MailboxFeatures, so the feature
 * classes named through it come from there.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using MailboxFeatures = Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
    /// <summary>
    /// Handles the ExchangeMailParameters hierarchy, where the subclass is chosen per recipient
    /// kind: mailbox, mail-enabled contact, mail-enabled group or resource mailbox.
    /// </summary>
    public class ExchangeMailParametersJsonConverter : AbstractClassConverter<ExchangeMailParameters, ADM_EXCHANGE_MAILPARAMSTYPE_ENUM>
    {
        /// <summary>
        /// JSON property that holds the enum value. Renaming it on only one side leaves the base
        /// converter without the value it selects on.
        /// </summary>
        protected override string PropertyName => "ParametersType";

        /// <summary>
        /// Each of the four recognised values returns the parameters class for that recipient kind.
        /// </summary>
        protected override Type TryDetermineType(ADM_EXCHANGE_MAILPARAMSTYPE_ENUM typeId)
        {
            switch (typeId)
            {
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
                    return typeof (ExchangeMailboxParameters);
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
                    return typeof (ExchangeMailContactParameters);
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
                    return typeof (ExchangeMailGroupParameters);
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
                    return typeof (ExchangeResourceMailboxParameters);

                // Values outside these four map to null, so the base converter gets no concrete
                // type.
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Handles ExchangeMailboxFeature, with one subclass for each feature the switch names,
    /// thirteen in all.
    /// </summary>
    public class ExchangeMailboxFeatureConverter : AbstractClassConverter<MailboxFeatures.ExchangeMailboxFeature, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM>
    {
        /// <summary>
        /// Discriminator property for features. Its value is a member of
        /// ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.
        /// </summary>
        protected override string PropertyName => "FeatureType";

        /// <summary>
        /// Each case returns a class from the aliased namespace. A new feature type needs both an
        /// enum value and a case here; otherwise it falls through to null.
        /// </summary>
        protected override Type TryDetermineType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM typeId)
        {
            switch (typeId)
            {
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA:
                    return typeof(MailboxFeatures.ExchangeMailboxOwaFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
                    return typeof(MailboxFeatures.ExchangeMailboxActiveSyncFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING:
                    return typeof(MailboxFeatures.ExchangeMailboxUMFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI:
                    return typeof(MailboxFeatures.ExchangeMailboxMapiFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3:
                    return typeof(MailboxFeatures.ExchangeMailboxPop3Feature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP:
                    return typeof(MailboxFeatures.ExchangeMailboxImapFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE:
                    return typeof(MailboxFeatures.ExchangeMailboxArchiveFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA:
                    return typeof(MailboxFeatures.ExchangeMailboxOmaFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS:
                    return typeof(MailboxFeatures.ExchangeMailboxUisFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN:
                    return typeof(MailboxFeatures.ExchangeMailboxUdnFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP:
                    return typeof(MailboxFeatures.ExchangeMailboxOutlookAppFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD:
                    return typeof(MailboxFeatures.ExchangeMailboxRetentionHoldFeature);
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD:
                    return typeof(MailboxFeatures.ExchangeMailboxLitigationHoldFeature);

                // Feature types not listed return null for the base converter to handle.
                default:
                    return null;
            }
        }
    }
}
