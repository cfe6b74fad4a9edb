/*
 * Runs the page where a user changes their password and then signs in with the new one. The
 * constructor hooks the view's Init and Load events. Load fills in and locks the username when the
 * query string supplies one, and it configures brute force protection. Init wires the Change
 * button. On a valid click, ChangePassword hands the old password and a nested validator to the
 * brute force protection control. The validator changes the password through the newest interface
 * the service answers to, then signs in with the new password and keeps the credential for
 * SucceedAuthentication.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Authentication.Pages
{
    #region ChangePasswordPresenter

    /// <summary>
    /// The presenter for the "change password" page.
    /// </summary>
    public class ChangePasswordPresenter : AuthenticationPagePresenter<IChangePasswordPage>
    {
        /// <summary>
        /// Only these two events are attached here, so the Click handler and the username setup
        /// take effect only if the view raises Init and Load after construction.
        /// </summary>
        public ChangePasswordPresenter(IChangePasswordPage view)
            : base(view)
        {
            View.Init += new EventHandler(View_Init);
            View.Load += new EventHandler(View_Load);
        }

        #region Username options

        private UsernameOptions usernameOptions;

        private UsernameOptions UsernameOptions
        {
            get
            {
                // Built from the sign-in configuration on first read and then reused, so View_Load
                // and ChangePassword see the same default domain and username properties.
                if (usernameOptions == null)
                {
                    usernameOptions = Daldalio.Adaxes.Web.Authentication.UsernameOptions.Create(View.Context, WebInterfaceSection.ReadOnlyInstance.SignInOptions);
                }
                return usernameOptions;
            }
        }

        #endregion

        /// <summary>
        /// This class implements Brute Force Protection interface.
        /// </summary>
        private class ChangePasswordBruteForseProtectionValidator : IBruteForceProtectionValidator
        {
            /// <summary>
            /// AdmTop of service.
            /// </summary>
            private IAdmTop backendRootDse;

            /// <summary>
            /// Retrieved credential.
            /// </summary>
            private NetworkCredential credential;

            /// <summary>
            /// Unencoded new password.
            /// </summary>
            private string newPassword;

            /// <summary>
            /// Username options.
            /// </summary>
            private UsernameOptions usernameOptions;

            /// <summary>
            /// Initializes a new instance of the ChangePasswordBruteForseProtectionValidator class.
            /// </summary>
            /// <param name="newPassword">New password.</param>
            public ChangePasswordBruteForseProtectionValidator(string newPassword,
                UsernameOptions usernameOptions)
            {
                // The new password is stored here because Validate receives only the username, the
                // old password, the security question options and the context.
                this.newPassword = newPassword;
                this.usernameOptions = usernameOptions;
            }

            /// <summary>
            /// Checks credentials.
            /// </summary>
            /// <param name="username">Username.</param>
            /// <param name="password">Password.</param>
            /// <param name="context">The current context.</param>
            /// <exception cref="ArgumentNullException"><paramref name="context"/> parameter is <see langword="null"/>.</exception>
            /// <exception cref="COMException">Failed to check credentials.</exception>
            public void Validate(string username, string password, SecurityQuestionOptions securityQuestionOptions, IHttpContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                // The RootDse is opened with ADS_NO_AUTHENTICATION, so the user is identified to
                // the service only by the username and old password given to the change call. It
                // is kept in a field so that ChangePassword can read the last operation info from
                // it after a COMException.
                IAdmService nearestService = AdaxesServiceFactory.Instance.GetNearestService(context);
                AdsPath rootDsePath = BackendExtender.GetRootDsePath(nearestService.Backend);

                this.backendRootDse = (IAdmTop)nearestService.OpenObject(rootDsePath.ToString(), null, null, (int)ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION);
                IAdmChangePasswordOps3 admChangePasswordOps3Interface = null;
                // The security-question variant is tried only when options were supplied. With
                // null options the code goes straight to the older interfaces.
                if (securityQuestionOptions != null)
                {
                    // The cast and the ping test whether the service object supports this
                    // interface. Any exception, such as a failed cast or ping, clears the
                    // reference so the next interface is tried.
                    try
                    {
                        admChangePasswordOps3Interface = (IAdmChangePasswordOps3)this.backendRootDse;
                        admChangePasswordOps3Interface.PingIAdmChangePasswordOps3();
                    }
                    catch (Exception)
                    {
                        admChangePasswordOps3Interface = null;
                    }
                }
                if (admChangePasswordOps3Interface != null)
                {
                    // The default domain and username properties let the service resolve a
                    // username given in a non-standard form. The answer template and the user's
                    // answer are sent along with them.
                    admChangePasswordOps3Interface.ChangeUserPasswordEx2(username, this.usernameOptions.DefaultDomainName,
                        this.usernameOptions.UsernameProperties.ToArray(), securityQuestionOptions.SecurityAnswerTemplate, securityQuestionOptions.SecurityUserAnswer, password, newPassword);
                }
                else
                {
                    // The same probe is done for the interface without a security question. This
                    // branch is also reached when the security-question interface is unsupported,
                    // and in that case the supplied answer is not sent.
                    IAdmChangePasswordOps2 admChangePasswordOps2interface = null;
                    try
                    {
                        admChangePasswordOps2interface = (IAdmChangePasswordOps2)this.backendRootDse;
                        admChangePasswordOps2interface.PingIAdmChangePasswordOps2();
                    }
                    catch (Exception)
                    {
                        admChangePasswordOps2interface = null;
                    }
                    if (admChangePasswordOps2interface != null)
                    {
                        admChangePasswordOps2interface.ChangeUserPasswordEx(username, this.usernameOptions.DefaultDomainName,
                            this.usernameOptions.UsernameProperties.ToArray(), password, newPassword);
                    }
                    else
                    {
                        // This is the last resort, used without a ping. This interface takes only
                        // the username and the two passwords, so the default domain and username
                        // properties play no part on this path.
                        IAdmChangePasswordOps admChangePasswordOpsInterface = (IAdmChangePasswordOps)this.backendRootDse;
                        admChangePasswordOpsInterface.ChangeUserPassword(username, password, newPassword);
                    }
                }


                // This runs only after a change call returned without throwing. The credential it
                // yields is what ChangePassword passes to SucceedAuthentication.
                this.credential = AuthenticationUtils.SignIn(username, newPassword, new ValidateCredentialOptions { UsernameOptions = usernameOptions }, context);
            }

            /// <summary>
            /// Gets the <see cref="IAdmTop"/> object of backend's RootDse.
            /// </summary>
            public IAdmTop BackendRootDse
            {
                // This stays null if the exception came before the RootDse was opened, so error
                // handling must check it before use.
                get { return this.backendRootDse; }
            }

            /// <summary>
            /// Gets the credential of the user signed in with the new password.
            /// </summary>
            public NetworkCredential Credential
            {
                get
                {
                    // This is set only as the last step of Validate, so it stays null if any
                    // earlier step threw.
                    return this.credential;
                }
            }
        }

        private void ChangePassword()
        {
            string username = View.UsernameTextBox.Text;
            string oldPasswordEncoded = View.OldPasswordTextBox.Text;
            string newPasswordEncoded = View.NewPasswordTextBox.Text;

            ChangePasswordBruteForseProtectionValidator validator = new ChangePasswordBruteForseProtectionValidator(newPasswordEncoded, this.UsernameOptions);
            try
            {
                // The control receives the old password and the validator. Credential is read
                // afterwards and is only set if the validator's Validate ran to completion.
                View.BruteForceProtectionControl.Validate(username, oldPasswordEncoded, validator);
            }
            catch (ValidationIncompleteException)
            {
                // When validation is incomplete, the change-password panel is hidden and the
                // method stops without displaying a result.
                View.ChangePasswordPanel.Visible = false;
                return;
            }
            catch (InvalidCaptchaException)
            {
                // Captcha and security answer failures return without displaying a result here and
                // without signing in.
                return;
            }
            catch (InvalidSecurityAnswerException)
            {
                return;
            }
            catch (COMException exception)
            {
                OperationResult operationResult;
                // When brute force protection is enabled and set to show generic errors, the
                // service's error detail is replaced by one fixed message, so the displayed text
                // is the same whatever failed.
                if (WebInterfaceSection.ReadOnlyInstance.BruteForceProtection.Enabled
                    && WebInterfaceSection.ReadOnlyInstance.BruteForceProtection.ShowGenericErrorMessage)
                {
                    operationResult = new OperationResult(Strings.GenericChangePasswordError, OperationResultType.Error);
                }
                else
                {
                    IAdmOperationInfo operationInfo = null;
                    // Without an opened RootDse there is no operation info to attach, and the
                    // result is built from the exception alone.
                    if (validator.BackendRootDse != null)
                    {
                        operationInfo = AdsiHelper.GetLastOperationInfo(validator.BackendRootDse);
                    }
                    operationResult = OperationResult.CreateErrorOperationResult(exception, operationInfo);
                }
                View.DisplayResult(operationResult);
                return;
            }
            catch (FormatException exception)
            {
                OperationResult operationResult;
                if (WebInterfaceSection.ReadOnlyInstance.BruteForceProtection.Enabled
                    && WebInterfaceSection.ReadOnlyInstance.BruteForceProtection.ShowGenericErrorMessage)
                {
                    operationResult = new OperationResult(Strings.GenericChangePasswordError, OperationResultType.Error);
                }
                else
                {
                    // A FormatException follows the same generic-message rule but never carries
                    // operation info.
                    operationResult = OperationResult.CreateErrorOperationResult(exception, null);
                }
                View.DisplayResult(operationResult);
                return;
            }

            SucceedAuthentication(validator.Credential);
        }

        /// <summary>
        /// Called on View.Init event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Arguments of event.</param>
        private void View_Init(object sender, EventArgs e)
        {
            // The handler is attached during Init, before the page raises postback events, so a
            // click on the button reaches ChangeButton_Click.
            View.ChangeButton.Click += new EventHandler(ChangeButton_Click);
        }

        /// <summary>
        /// Called on View.Load event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Arguments of event.</param>
        private void View_Load(object sender, EventArgs e)
        {
            // When the query string has a userName value, the box is filled and disabled. Its
            // required and format validators are switched off because the user cannot edit the
            // value.
            string username = View.Context.Request.QueryString["userName"];
            if (!string.IsNullOrEmpty(username))
            {
                View.UsernameTextBox.Text = username;
                View.UsernameTextBox.Enabled = false;
                View.UsernameRequiredValidator.Enabled = false;
                View.UsernameRegExpValidator.Enabled = false;
            }
            else
            {
                // Autocomplete is disabled when username disclosure must be prevented. The format
                // validator runs only when neither a default domain nor username properties are
                // configured.
                View.UsernameTextBox.AutoCompleteEnabled = !UsernameOptions.PreventUsernameDisclosure;
                View.UsernameRegExpValidator.Enabled = UsernameOptions.OnlyStandardUsernameIsAllowed;
            }

            // The configuration is applied first, so the service capability check below can switch
            // off a security question that the configuration enabled.
            View.BruteForceProtectionControl.Configure(WebInterfaceSection.ReadOnlyInstance.BruteForceProtection);


            // Check whether the service supports the "change password" operation with a security question and answer.
            if (!CredentialChecker.DoesServiceSupportChangePasswordSecurityQuestion(View.Context))
            {
                View.BruteForceProtectionControl.SecurityQuestionEnabled = false;
            }
        }

        /// <summary>
        /// Called on ChangeButton.Click event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Arguments of event.</param>
        private void ChangeButton_Click(object sender, EventArgs e)
        {
            // This stops when any page validator failed, so ChangePassword never runs on input the
            // page rejected.
            if (!View.Page.IsValid)
            {
                return;
            }

            ChangePassword();
        }
    }

    #endregion
}
