/*
 * Checks mail settings by building a mailer from MailerFactory and letting it try a connection or
 * an authentication, so any failure reaches the caller as an exception from those calls.
 * ValidateAuthentication picks the check by auth type: Basic goes through ValidatePlainAuth and
 * Entra ID goes to GraphApiMailHelper. ValidateFromMail acts only for Entra ID auth. It first
 * checks mailbox rights, then turns any authentication failure into a permission error that names
 * the application.
 */
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Class for mail service settings validation.
    /// </summary>
    internal class AdmServiceMailSettingsValidator
    {
        /// <summary>
        /// Validate smtp server.
        /// </summary>
        /// <param name="mailSettings">Mail settings to validate.</param>
        public static void ValidateSmtpServer(MailSettings mailSettings)
        {
            if (mailSettings == null)
            {
                throw new System.ArgumentNullException(nameof(mailSettings));
            }

            IMailer mailer = MailerFactory.Instance.Create(mailSettings);
            mailer.TryConnect();
        }

        /// <summary>
        /// Validate an authentication.
        /// </summary>
        /// <param name="mailSettings">Mail settings to validate.</param>
        public static void ValidateAuthentication(MailSettings mailSettings)
        {
            // With no auth object set, nothing is checked and the method returns quietly.
            IAdmSmtpAuth smtpAuth = mailSettings.SmtpAuth;
            if (smtpAuth == null)
            {
                return;
            }

            // Only the Basic and EntraId types are checked; any other auth type falls through
            // without a test.
            if (smtpAuth.AuthType == SmtpAuthType.Basic)
            {
                ValidatePlainAuth(mailSettings);
            }
            else if (smtpAuth.AuthType == SmtpAuthType.EntraId)
            {
                Daldalio.Adaxes.Management.GraphApiMailHelper.ValidateEntraIdAuth(
                    (IAdmSmtpEntraIdAuth)smtpAuth);
            }
        }

        /// <summary>
        /// Validate the sender mail.
        /// </summary>
        /// <param name="mailSettings">Mail settings to validate.</param>
        public static void ValidateFromMail(MailSettings mailSettings)
        {
            if (mailSettings == null)
            {
                throw new System.ArgumentNullException(nameof(mailSettings));
            }

            // For Basic auth, for no auth and for any other type, the sender address is not
            // checked here.
            if (mailSettings.SmtpAuth != null && mailSettings.SmtpAuth.AuthType == SmtpAuthType.EntraId)
            {
                // The out flag is read only in the catch below, where it chooses which permission
                // error is reported.
                Daldalio.Adaxes.Management.GraphApiMailHelper.ValidateMailboxRightsFullAccess(
                    (IAdmSmtpEntraIdAuth)mailSettings.SmtpAuth,
                    mailSettings.From,
                    out bool isMailToAppEx);

                IMailer mailer = MailerFactory.Instance.Create(mailSettings);
                try
                {
                    // Any exception from TryAuth is replaced by a DirectoryComException, and the
                    // original exception is not kept.
                    mailer.TryAuth();
                }
                catch(System.Exception)
                {
                    // When the flag is set, the error reports a missing Exchange ManageAsApp
                    // permission; otherwise it reports missing Send As permissions.
                    if(isMailToAppEx)
                    {
                        throw new DirectoryComException(
                            string.Format(
                                System.Globalization.CultureInfo.CurrentCulture,
                                Microsoft365Strings.ErrorAppDoesNotHaveExchangeManageAsAppPermission,
                                Daldalio.Adaxes.Management.GraphApiMailHelper.GetAppDisplayName(
                                    (IAdmSmtpEntraIdAuth)mailSettings.SmtpAuth)));
                    }

                    throw new DirectoryComException(
                        string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Microsoft365Strings.ErrorApplicationDoesNotHaveSendAsPermissions,
                            Daldalio.Adaxes.Management.GraphApiMailHelper.GetAppDisplayName(
                                (IAdmSmtpEntraIdAuth)mailSettings.SmtpAuth)));
                }
            }
        }

        private static void ValidatePlainAuth(MailSettings mailSettings)
        {
            // The cast relies on the caller, which reaches this method only when AuthType is
            // Basic.
            IAdmSmtpBasicAuth basicAuth = (IAdmSmtpBasicAuth)mailSettings.SmtpAuth;
            if (!string.IsNullOrEmpty(basicAuth.UserName))
            {
                // This replaces SmtpAuth on the caller's own settings object with a new basic auth
                // that carries only the user name and password, and the mailer created below uses
                // it.
                mailSettings.SmtpAuth =
                    new AdmSmtpBasicAuth()
                    {
                        UserName = basicAuth.UserName,
                        Password = basicAuth.Password
                    };
            }
            else
            {
                // Without a user name the password is dropped as well, so the mailer tries
                // authentication with an empty basic auth.
                mailSettings.SmtpAuth = new AdmSmtpBasicAuth();
            }

            IMailer mailer = MailerFactory.Instance.Create(mailSettings);
            mailer.TryAuth();
        }
    }
}
