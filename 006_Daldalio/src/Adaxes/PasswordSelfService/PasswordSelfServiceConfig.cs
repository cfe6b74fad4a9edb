/*
 * Holds password self-service settings read from the application's configuration section, with
 * field initializers setting starting values. Current loads the section on first access using
 * double-checked locking, then returns that cached object for the rest of the process. A missing
 * section, or one that is not this type, throws ConfigurationSectionMissingException.
 */
using System.Configuration;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
    [XmlRoot("passwordSelfService", Namespace = "http://daldalio.com/adaxes/config")]
    [XmlType(Namespace = "http://daldalio.com/adaxes/config", TypeName = "PasswordSelfServiceSection")]
    public class PasswordSelfServiceConfig
    {
        /// <summary>
        /// Path of the section inside its configuration section group.
        /// </summary>
        const string sectionName = "daldalio.adaxes/passwordSelfService";

        /// <summary>
        /// Starting values: 15 idle minutes, a limit of 10000 cached entries, -1 for the attempt
        /// lifetime, and 0 for the SMS code length.
        /// </summary>
        int resetPasswordIdleTimeMinutes = 15;
        int resetPasswordCacheMaxLimit = 10000;

        /// <summary>
        /// Keeps the element name in one constant so the XmlElement mapping and other code use the
        /// same text.
        /// </summary>
        internal const string SmsVerificationCodeLengthElementName = "smsVerificationCodeLength";
        int smsVerificationCodeLength;

        int selfPasswordResetAttemptLifetimeDays = -1;

        /// <summary>
        /// Cached section object; null until the first successful read.
        /// </summary>
        static PasswordSelfServiceConfig current;

        static readonly object syncRoot = new object();



        #region Static Members

        public static PasswordSelfServiceConfig Current
        {
            get
            {
                // Checked once without the lock so later reads skip locking, then again inside it
                // so two first callers load the section only once.
                if (current == null)
                {
                    lock (syncRoot)
                    {
                        if (current == null)
                        {
                            current = ConfigurationManager.GetSection(sectionName) as PasswordSelfServiceConfig;
                            // Also null when the section exists but is another type, because of
                            // the "as" cast.
                            if (current == null)
                            {
                                throw new ConfigurationSectionMissingException(sectionName);
                            }
                        }
                    }
                }

                return current;
            }
        }
        #endregion



        #region XML Schema Elements

        [XmlElement("resetPasswordIdleTimeMinutes")]
        public int ResetPasswordIdleTimeMinutes
        {
            get { return resetPasswordIdleTimeMinutes; }
            set { resetPasswordIdleTimeMinutes = value; }
        }

        /// <summary>
        /// Limit on password reset tokens cache size
        /// </summary>
        [XmlElement("resetPasswordCacheMaxLimit")]
        public int ResetPasswordCacheMaxLimit
        {
            get { return resetPasswordCacheMaxLimit; }
            set { resetPasswordCacheMaxLimit = value; }
        }

        [XmlElement(SmsVerificationCodeLengthElementName)]
        public int SmsVerificationCodeLength
        {
            get { return smsVerificationCodeLength; }
            set { smsVerificationCodeLength = value; }
        }



        [XmlElement("selfPasswordResetAttemptLifetimeDays")]
        public int SelfPasswordResetAttemptLifetimeDays
        {
            get { return selfPasswordResetAttemptLifetimeDays; }
            set { selfPasswordResetAttemptLifetimeDays = value; }
        }
        #endregion
    }
}
