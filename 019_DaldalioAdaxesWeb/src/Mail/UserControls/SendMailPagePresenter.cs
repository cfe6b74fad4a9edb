/*
 * Drives a send-mail page. Load remembers the page to return to and, on the first request,
 * pre-fills the To field; SendMail builds the sender from the signed-in user, reads the service
 * mail settings and sends the message. Load must run on every request before SendMail, because
 * SendMail redirects to the returnUrl that Load stores. Failures are shown on the page as
 * operation results instead of redirecting.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Mail;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Mail.UserControls
{
    public class SendMailPagePresenter : AuthenticatedUserPresenter<ISendMailPageView>
    {
        /// <summary>
        /// COM error code that SendMail treats as a missing mail value on the user; any other COM
        /// error from reading the user is rethrown.
        /// </summary>
        private const int PropertyNotFoundError = unchecked((int)0x8000500D);

        /// <summary>
        /// Set by Load on every request, postbacks included, and used by SendMail as the redirect
        /// target after a successful send.
        /// </summary>
        private string returnUrl;

        public SendMailPagePresenter(ISendMailPageView view)
            : base(view)
        {
        }

        public void Load()
        {
            this.returnUrl = this.GetOriginalPageUrl();
            this.View.CancelButtonUrl = this.returnUrl;

            // Pre-filling only on the first request keeps the user's edits to To across postbacks.
            // A non-empty key takes precedence over the email parameter: if the key is present but
            // its cache entry is gone, To stays empty and email is ignored.
            if (!this.View.Page.IsPostBack)
            {
                string key = this.View.Context.Request.QueryString["key"];

                if (!string.IsNullOrEmpty(key))
                {
                    string[] addresses = (string[])this.View.Context.Cache.Get(key);

                    if (addresses != null)
                    {
                        this.View.To = string.Join(",", addresses);
                        return;
                    }
                }
                else
                {
                    string email = this.View.Context.Request.QueryString["email"];

                    if (!string.IsNullOrEmpty(email))
                    {
                        this.View.To = email;
                    }
                }
            }
        }

        public void SendMail()
        {
            try
            {
                // Stays null when the current user has no directory object or no mail value, so
                // the message is then sent with a null sender.
                string from = null;

                try
                {
                    if (this.CurrentUserInfo.AdmObject != null)
                    {
                        IADsUser user =
                            (IADsUser)this.CurrentUserInfo.AdmObject;
                        string effectiveEmail = (string)user.Get("mail");
                        // The display name comes from the name part of the user's ADsPath, not
                        // from a directory attribute.
                        string effectiveDisplayName =
                            AdsiHelper.ExtractObjectName(user.ADsPath);
                        from =
                            new MailAddress(effectiveEmail, effectiveDisplayName)
                                .ToString();
                    }
                }
                catch (COMException e)
                {
                    if (e.ErrorCode != PropertyNotFoundError)
                    {
                        throw;
                    }

                    // If a user hasn't email set.
                }

                IAdmServiceSettings settings;

                // Get mail settings.
                try
                {
                    string servicePath =
                        this.NearestService.Backend.
                            GetConfigurationContainerPath(
                                "ServiceSettings");

                    settings =
                        AdmObjectFactory.GetObject<IAdmServiceSettings>(
                            servicePath, this.View.Context);
                }
                catch (COMException e)
                {
                    // Wrapping the COM error attaches the not-allowed-email message; the outer
                    // catch-all then shows it as an error result.
                    throw new DirectoryComException(
                        Strings.ErrorNotAllowedEmail, e);
                }

                string cc = null;

                // Empty CC and Bcc values are passed on as null rather than as empty strings.
                if (!string.IsNullOrEmpty(this.View.CC))
                {
                    cc = this.View.CC;
                }
                string bcc = null;

                if (!string.IsNullOrEmpty(this.View.Bcc))
                {
                    bcc = this.View.Bcc;
                }

                // Send message.
                settings.MailSettings.SendMail(
                    this.View.To, this.View.Subject,
                    this.View.Text, null, from, cc, bcc);

                OperationResult result =
                    new OperationResult(Strings.EmailWasSent,
                        OperationResultType.Success);
                this.View.Page.DisplayResult(result);
            }
            catch (InvalidMailSettingsException exc)
            {
                // Mail-settings errors get a help link to the page for changing the service mail
                // settings, in addition to the error text.
                OperationResult failureResult =
                    OperationResult.CreateErrorOperationResult(
                        exc, null);
                failureResult.HelpArticle =
                    new HelpArticleInfo(
                        AdaxesSiteInfo.ChangeServiceMailSettingsPageUrl,
                        Strings.ChangeServiceMailSettings);
                this.View.Page.DisplayResult(failureResult);
                return;
            }
            catch (Exception exc)
            {
                OperationResult failureResult =
                    OperationResult.CreateErrorOperationResult(exc, null);
                this.View.Page.DisplayResult(failureResult);
                return;
            }

            // Reached only after a successful send. Keeping the redirect outside the try stops the
            // catch-all from turning the exception Response.Redirect raises to end the response
            // into an error result.
            this.View.Context.Response.Redirect(this.returnUrl);
        }
    }
}
