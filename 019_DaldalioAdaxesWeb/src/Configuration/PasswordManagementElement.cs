/*
 * Groups the password settings: optional custom message texts for the change and reset screens,
 * and a password encryption flag that defaults to false.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class PasswordManagementElement : ConfigurationElement
    {
        [ConfigurationProperty("changePasswordCustomMessage", IsRequired = false)]
        public TextElement ChangePasswordCustomMessage
        {
            // The as cast yields null instead of throwing when the stored value is not a
            // TextElement.
            get { return this["changePasswordCustomMessage"] as TextElement; }
            set { this["changePasswordCustomMessage"] = value; }
        }

        [ConfigurationProperty("resetPasswordCustomMessage", IsRequired = false)]
        public TextElement ResetPasswordCustomMessage
        {
            get { return this["resetPasswordCustomMessage"] as TextElement; }
            set { this["resetPasswordCustomMessage"] = value; }
        }

        [ConfigurationProperty("encryptPasswords", DefaultValue = false)]
        public bool EncryptPasswords
        {
            // The direct cast works because the declared default fills an absent attribute, so it
            // reads as false rather than null.
            get { return (bool)this["encryptPasswords"]; }
            set { this["encryptPasswords"] = value; }
        }
    }
}
