using System.ComponentModel;
using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
    /// <summary>
    ///   Provides values that specify the type of an Exchange recipient.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    [Description("RecipentType")]
    public enum RecipientType
    {
        /// <summary>
        ///   Specifies a mailbox-enabled user.
        /// </summary>
        MailboxEnabledUser = 1,

        /// <summary>
        ///   Specifies a mail-enabled user.
        /// </summary>
        MailEnabledUser = 2,

        /// <summary>
        ///   Specifies a mail-enabled contact.
        /// </summary>
        MailEnabledContact = 3,

        /// <summary>
        ///   Specifies a mail-enabled group.
        /// </summary>
        MailEnabledGroup = 4,

        /// <summary>
        ///   Specifies a mail-enabled user and contact.
        /// </summary>
        MailEnabledUserAndContact = 5
    }
}
