/*
 * Runs the password self-service enrollment form for the signed-in user. On Load it gets the
 * user's effective policy and fills the view: a description, a hidden policy GUID, a repeater of
 * question and answer rows, and optional mobile and email fields. Any exception during loading is
 * shown as an error, and the user is sent back to the original page. On Save it enrolls the
 * answers, writes any mobile or email changes, shows all results together, and redirects unless
 * enrollment failed. SaveButton_Click and IsUnlockAccountEnabled read fields that LoadView sets,
 * so they depend on Load having run first in the same request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using IDirectoryObjectFormView = Daldalio.Adaxes.Web.ManageDirectory.Controls.IDirectoryObjectFormView;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.PasswordSelfService.UserControls
{
	public class EnrollFormViewPresenter : AuthenticatedUserPresenter<EnrollFormViewPresenter._IEnrollFormView>
	{
        /// <summary>
        /// Set by LoadView from the effective policy and read only by IsUnlockAccountEnabled.
        /// There, a null or malformed value makes the Guid constructor throw, which is swallowed
        /// and gives false.
        /// </summary>
        private string policyGuid;
        /// <summary>
        /// Set only when questions and answers are enabled, the policy requires a mobile number the
        /// user may not change, and the user has none. On save, it turns a successful enrollment
        /// into a warning.
        /// </summary>
        private bool mobileIsRequiredButCannotBeChanged;
        /// <summary>
        /// Same rule as the mobile flag, for the email address. On save it is checked only when the
        /// mobile flag is not set.
        /// </summary>
        private bool emailIsRequiredButCannotBeChanged;

		/// <summary>
		/// The Save click handler is attached later, in View_Init, not here.
		/// </summary>
		public EnrollFormViewPresenter(_IEnrollFormView view) : base(view)
        {
            View.Init += View_Init;
            View.Load += View_Load;
        }

        private void LoadView()
        {
            // Throws FeatureNotSupportedException when the user or their self-service info is
            // unavailable. View_Load catches it, shows the error and redirects.
            PssUserInfo pssUser = GetCurrentUserAsPssOps();

            var enrollmentParams = pssUser.EffectivePolicyParameters;
            // With no effective policy the control is hidden and the method returns without
            // throwing. Because nothing is thrown, View_Load does not redirect in this case.
            if (enrollmentParams == null)
            {
                OperationResult noEffectivePolicy = new OperationResult(
                    Strings.ErrorEnrollNoEffectivePolicy,
                    OperationResultType.Error);

                View.Page.DisplayResult(noEffectivePolicy);
                View.Visible = false;
                return;
            }

            policyGuid = enrollmentParams.PolicyGuid;
            // This default text can be replaced by the SMS branch and then by the email branch.
            // When questions are disabled and both methods are enabled, the email text wins.
            View.GeneralDescriptionLabel.Text = Strings.PssEnrollFormGeneralDescription;
            View.PolicyGuidField.Value = enrollmentParams.PolicyGuid;

            InitAnswersDescriptionPanel(enrollmentParams);

            // Throws InvalidOperationException when the policy requires more questions than it
            // asks the user to answer.
            BindQuestionsAndAnswersData(enrollmentParams);

            // Hidden unless TryAddField below reports that the field was added.
            View.MobileNumberFormViewPanel.Visible = false;
            if (enrollmentParams.SmsVerificationEnabled)
            {
                if (!enrollmentParams.QuestionsAndAnswersEnabled)
                {
                    View.GeneralDescriptionLabel.Text = Strings.PssEnrollFormSpecifyMobileDescription;
                }
                MobileNumberFormViewInitializer initializer =
                    new MobileNumberFormViewInitializer((IAdmTop)CurrentUserInfo.AdmObject, enrollmentParams, View.MobileNumberFormView);
                try
                {
                    // With questions enabled, the mobile number is an extra method, so the
                    // AddIfOnlyPropertyIsEmpty option is passed. With questions disabled, no
                    // options are passed, and a field that is not added leaves nothing to enroll,
                    // which is treated as an error.
                    TryAddFieldOptions flags = TryAddFieldOptions.None;
                    if (enrollmentParams.QuestionsAndAnswersEnabled)
                    {
                        flags |= TryAddFieldOptions.AddIfOnlyPropertyIsEmpty;
                    }
                    if (initializer.TryAddField(flags))
                    {
                        View.MobileNumberFormViewPanel.Visible = true;
                    }
                    else if (!enrollmentParams.QuestionsAndAnswersEnabled)
                    {
                        // This throw ends LoadView before the email section runs. View_Load then
                        // shows the message and redirects.
                        throw new FeatureNotSupportedException(Strings.ErrorEnrollQandADisabled);
                    }
                }
                catch (RequiredPropertyNotAllowedModifyException exc)
                {
                    // When questions are enabled the exception is tolerated, and the flag is set
                    // only if the user lacks the property. When questions are disabled it is
                    // rethrown, and the message depends on whether the user already has a value.
                    if (enrollmentParams.QuestionsAndAnswersEnabled)
                    {
                        if (!exc.DoesCurrentUserContainProperty)
                        {
                            mobileIsRequiredButCannotBeChanged = true;
                        }
                    }
                    else
                    {
                        if (!exc.DoesCurrentUserContainProperty)
                        {
                            throw new RequiredPropertyNotAllowedModifyException(
                                false,
                                Strings.ErrorUsePssCannotUpdateMobile);
                        }
                        else
                        {
                            throw new RequiredPropertyNotAllowedModifyException(true,
                                Strings.ErrorYouAreNotAllowedModifyMobile);
                        }
                    }
                }
            }

            // Hidden by default, like the mobile panel. It is shown only when the email field is
            // added.
            View.EmailFormViewPanel.Visible = false;

            // Email verification settings exist only on the second parameters interface. If the
            // policy object does not implement it, the email section is skipped.
            var paramsEx2 = enrollmentParams as IAdmPasswordSelfServiceEnrollmentParameters2;
            if (paramsEx2 != null &&
                paramsEx2.EmailVerificationEnabled)
            {
                if (!enrollmentParams.QuestionsAndAnswersEnabled)
                {
                    View.GeneralDescriptionLabel.Text = Strings.PssEnrollFormSpecifyEmailDescription;
                }
                var emailInitializer = new EmailAddressFormViewInitializer((IAdmTop)CurrentUserInfo.AdmObject, 
                    paramsEx2, View.EmailFormView);
                try
                {
                    // Same option rule as for the mobile number: the field becomes optional only
                    // when questions and answers are enabled.
                    TryAddFieldOptions flags = TryAddFieldOptions.None;
                    if (enrollmentParams.QuestionsAndAnswersEnabled)
                    {
                        flags |= TryAddFieldOptions.AddIfOnlyPropertyIsEmpty;
                    }
                    if (emailInitializer.TryAddField(flags))
                    {
                        View.EmailFormViewPanel.Visible = true;
                    }
                    else if (!enrollmentParams.QuestionsAndAnswersEnabled)
                    {
                        throw new FeatureNotSupportedException(Strings.ErrorEnrollQandADisabled);
                    }
                }
                catch (RequiredPropertyNotAllowedModifyException exc)
                {
                    // Same handling as the mobile catch, with email-specific messages and flag.
                    if (enrollmentParams.QuestionsAndAnswersEnabled)
                    {
                        if (!exc.DoesCurrentUserContainProperty)
                        {
                            emailIsRequiredButCannotBeChanged = true;
                        }
                    }
                    else
                    {
                        if (!exc.DoesCurrentUserContainProperty)
                        {
                            throw new RequiredPropertyNotAllowedModifyException(
                                false, Strings.ErrorUsePssCannotUpdateEmailAddress);
                        }
                        else
                        {
                            throw new RequiredPropertyNotAllowedModifyException(true,
                                Strings.ErrorYouAreNotAllowedModifyEmail);
                        }
                    }
                }
            }
            // Reached only when no step above threw and a policy exists.
            View.CancelButtonUrl = GetOriginalPageUrl();
        }

        private PssUserInfo GetCurrentUserAsPssOps()
        {
            // The directory object is checked before the self-service info, so users who are
            // missing or in an unmanaged domain get the more specific message.
            if (CurrentUserInfo.AdmObject == null)
            {
                string errorMessage = GetCurrentUserUnavailableMessage();
                throw new FeatureNotSupportedException(errorMessage);
            }

            if (null == CurrentUserInfo.PssUserInfo)
            {
                throw FeatureNotSupportedException.Create(NearestService);
            }

            return CurrentUserInfo.PssUserInfo;
        }

        private string GetCurrentUserUnavailableMessage()
        {
            // For a user from an unmanaged domain, the message names their normalized domain,
            // taken from the authenticated user name. Any other user gets the generic
            // no-permissions text.
            if (CurrentUserInfo.IsUserFromUnmanagedDomain)
            {
                PrincipalCracker currentUserDomainCracker = new PrincipalCracker(View.Context.CurrentUser.Name);
                return string.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorFeatureNotAvailableUnmanagedDomainTemplate,
                    currentUserDomainCracker.NormalizedDomainName);
            }

            return Strings.ErrorFeatureNotAvailableNoPermissions;
        }

        /// <summary>
        /// Builds the hint shown above the answers. For example, min length enabled at 5 with
        /// case-sensitive answers gives the case-and-length template filled with 5. A min length of
        /// 1 is not mentioned. With neither setting, the panel is hidden.
        /// </summary>
        private void InitAnswersDescriptionPanel(IAdmPasswordSelfServiceEnrollmentParameters enrollmentParams)
        {
            string description;
            if (enrollmentParams.AnswerMinLengthEnabled && enrollmentParams.AnswerMinLength > 1)
            {
                if (enrollmentParams.AnswersAreCaseSensitive)
                {
                    description = string.Format(CultureInfo.CurrentCulture,
                        Strings.AnswersDescCaseAndLengthTemplate,
                        enrollmentParams.AnswerMinLength);
                }
                else
                {
                    description = string.Format(CultureInfo.CurrentCulture,
                        Strings.AnswersDescLengthTemplate,
                        enrollmentParams.AnswerMinLength);
                }
            }
            else if (enrollmentParams.AnswersAreCaseSensitive)
            {
                description = Strings.AnswersDescCaseSensitive;
            }
            else
            {
                description = null;
            }

            // Also hides the panel if a resource string resolves to empty.
            if (string.IsNullOrEmpty(description))
            {
                View.AnswersDescriptionPanel.Visible = false;
                return;
            }

            View.AnswersDescriptionPanel.Visible = true;
            View.AnswersDescriptionLabel.Text = description;
        }

        /// <summary>
        /// Builds one repeater row per question to answer. For example, with
        /// NumberQuestionsToAnswer 3 and one required question, there is one row with fixed text
        /// and two blank rows. The blank rows are filled from OptionalQuestions or from questions
        /// the user writes.
        /// </summary>
        private void BindQuestionsAndAnswersData(IAdmPasswordSelfServiceEnrollmentParameters enrollmentParams)
        {
            View.NumberAllowedUserQuestions = enrollmentParams.NumberUserQuestions;

            var requiredQuestions = new List<string>();
            var optionalQuestions = new List<string>();

            foreach (IAdmPasswordSelfServiceQuestion question in enrollmentParams.Questions)
            {
                if (question.Required)
                {
                    requiredQuestions.Add(question.Question);
                }
                else
                {
                    optionalQuestions.Add(question.Question);
                }
            }

            // With two required questions but only one to answer, the policy cannot be satisfied,
            // so the form refuses to load.
            if (requiredQuestions.Count > enrollmentParams.NumberQuestionsToAnswer)
            {
                throw new InvalidOperationException(Strings.ErrorEffectivePolicyInvalid);
            }

            // The page will show a textbox for each question user must answer
            var items = new List<EnrollDataItem>(enrollmentParams.NumberQuestionsToAnswer);

            // Uses 0 when the check is disabled. Unlike the description, a minimum of 1 is passed
            // through here unchanged.
            int minAnswerLength = 0;
            if (enrollmentParams.AnswerMinLengthEnabled)
            {
                minAnswerLength = enrollmentParams.AnswerMinLength;
            }
            foreach (string question in requiredQuestions)
            {
                EnrollDataItem item = new EnrollDataItem(
                    true,
                    question,
                    enrollmentParams.AnswerCannotBePartOfQuestion,
                    minAnswerLength,
                    enrollmentParams.IdenticalAnswersAllowed,
                    enrollmentParams.UserQuestionMinLength);
                items.Add(item);
            }

            // Add empty lines for optional questions
            int numberOptionalQuestionsToManage = enrollmentParams.NumberQuestionsToAnswer -
                                                  requiredQuestions.Count;
            // Never runs when required questions fill every slot, because the count is then zero.
            for (int i = 0; i < numberOptionalQuestionsToManage; i++)
            {
                EnrollDataItem item = new EnrollDataItem(
                    false,
                    null,
                    enrollmentParams.AnswerCannotBePartOfQuestion,
                    minAnswerLength,
                    enrollmentParams.IdenticalAnswersAllowed,
                    enrollmentParams.UserQuestionMinLength);
                items.Add(item);
            }

            View.OptionalQuestions = optionalQuestions.ToArray();
            View.QuestionsAndAnswersRepeater.DataSource = items;
            View.QuestionsAndAnswersRepeater.DataBind();
        }

        #region Overrides

        /// <summary>
        /// The Save handler is attached at Init so the click event can reach it on postback.
        /// </summary>
        private void View_Init(object sender, EventArgs e)
        {
            View.SaveButton.Click += SaveButton_Click;
        }
        
        /// <summary>
        /// Any failure during loading is shown to the user and followed by a redirect, so a broken
        /// form is never left on screen.
        /// </summary>
        private void View_Load(object sender, EventArgs args)
        {
            try
            {
                LoadView();
            }
            catch (Exception exception)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(exception, null);

                View.Page.DisplayResult(result);

                RedirectToOriginalPage();
            }
        }

        #endregion

        /// <summary>
        /// Saves answers, mobile and email in that order, and collects one result per step that ran
        /// so they can be displayed together.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs args)
        {
            // Validate entire user control
            if (!View.Page.IsValid)
            {
                return;
            }

            var operationResultsList = new List<OperationResult>();
            bool redirectToOriginalPage = true;
            string pssEnrollMessage = null;

            #region Save answers

            // This panel's visibility is not set by this presenter, so whether answers are saved
            // depends on the view.
            if (View.QuestionsAndAnswersPanel.Visible)
            {
                IDictionary<string, string> answeredQuestions = View.GetAnsweredQuestions();

                PssUserInfo pssUser = CurrentUserInfo.PssUserInfo;
                if (pssUser == null)
                {
                    // Returns silently, showing no result and not redirecting.
                    return;
                }

                IAdmPasswordSelfServiceEnrollmentInfo enrollInfo =
                    new AdmPasswordSelfServiceEnrollmentInfo();
                // Reads the GUID from the hidden field rather than policyGuid, so the value
                // rendered with the form is the one sent.
                enrollInfo.PolicyGuid = View.PolicyGuidField.Value;

                // The array is sized to the dictionary count, and its order follows the
                // dictionary's enumeration order.
                var questionsWithAnswers =
                    new IAdmPasswordSelfServiceQuestionWithAnswer[answeredQuestions.Count];
                int i = 0;
                foreach (var pair in answeredQuestions)
                {
                    var questionWithAnswer = new AdmPasswordSelfServiceQuestionWithAnswer(
                        pair.Key /*question*/, pair.Value /*answer*/);
                    questionsWithAnswers[i] = questionWithAnswer;
                    i++;
                }

                enrollInfo.QuestionsWithAnswers = questionsWithAnswers;

                OperationResult operationResult = pssUser.EnrollUser(enrollInfo);
                // On success, a missing mobile warning takes precedence over a missing email
                // warning. On error, the user stays on the page to correct the answers.
                if (operationResult.ResultType != OperationResultType.Error)
                {
                    if (mobileIsRequiredButCannotBeChanged)
                    {
                        operationResult.ResultMessage =
                            Strings.WarningPssEnrollSuccessNoMobile;
                        operationResult.ResultType =
                            OperationResultType.Warning;
                    }
                    else if (emailIsRequiredButCannotBeChanged)
                    {
                        operationResult.ResultMessage =
                            Strings.WarningPssEnrollSuccessNoEmailAddress;
                        operationResult.ResultType =
                            OperationResultType.Warning;
                    }
                    else
                    {
                        // The unlock-aware message is chosen only for a success without warnings.
                        bool unlockAccount = IsUnlockAccountEnabled();
                        pssEnrollMessage = unlockAccount
                            ? View.PssAndUnlockAccountEnrolledMsg
                            : View.PssEnrolledMsg;
                    }
                }
                else
                {
                    // Stops the redirect, but the mobile and email changes below are still
                    // applied.
                    redirectToOriginalPage = false;
                }

                operationResultsList.Add(operationResult);
            }

            #endregion

            // Runs even if enrollment failed. An empty modification set adds no result.
            if (View.MobileNumberFormViewPanel.Visible)
            {
                IDictionary<string, PropertyModification> modifications = View.MobileNumberFormView.GetModifications();
                if (modifications.Count != 0)
                {
                    string objectShortDescriptionTemplate;
                    OperationResult setMobileResult = AdsiHelper.ModifyObject((IAdmTop)CurrentUserInfo.AdmObject,
                        modifications.Values, false, Strings.SetMobileNumber,
                        out objectShortDescriptionTemplate);
                    operationResultsList.Add(setMobileResult);
                }
            }

            // Same as the mobile step, using the email form view.
            if (View.EmailFormViewPanel.Visible)
            {
                IDictionary<string, PropertyModification> modifications = View.EmailFormView.GetModifications();
                if (modifications.Count != 0)
                {
                    string objectShortDescriptionTemplate;
                    OperationResult setEmailResult = AdsiHelper.ModifyObject((IAdmTop)CurrentUserInfo.AdmObject,
                        modifications.Values, false, Strings.SetEmailAddress,
                        out objectShortDescriptionTemplate);
                    operationResultsList.Add(setEmailResult);
                }
            }

            // Shows every collected result, together with the enrollment message when one was set.
            DisplayResults(operationResultsList, pssEnrollMessage);

            if (redirectToOriginalPage)
            {
                RedirectToOriginalPage();
            }
        }

        /// <summary>
        /// Builds an ADS path from the backend host and port and the stored policy GUID, then reads
        /// UnlockAccountEnabled from that policy. Any exception, including a bad GUID, is swallowed
        /// and yields false.
        /// </summary>
        private bool IsUnlockAccountEnabled()
        {
            try
            {
                var policyPath = new AdsPath(
                    "Adaxes",
                    BackendExtender.GetHostPort(NearestService.Backend),
                    new Guid(policyGuid));

                IAdmPasswordSelfServicePolicy policyOps = AdmObjectFactory.GetObject<IAdmPasswordSelfServicePolicy>(
                    policyPath, View.Context);

                return policyOps.UnlockAccountEnabled;
            }
            catch (Exception)
            {
                // ignore default value = false
            }

            return false;
        }
        #region View Type

        /// <summary>
        /// Type that must be implemented by an EnrollFormView user control
        /// this presenter works with.
        /// </summary>
		public interface _IEnrollFormView : IView2
        {
            #region View Interface

            ILabel GeneralDescriptionLabel { get; }

            IPanel AnswersDescriptionPanel { get; }

            ILabel AnswersDescriptionLabel { get; }

            /// <summary>
            /// Carries the policy GUID from page load to the Save postback.
            /// </summary>
            IHiddenField PolicyGuidField { get; }

            IPanel QuestionsAndAnswersPanel { get; }

            IRepeater QuestionsAndAnswersRepeater { get; }

            /// <summary>
            /// Receives the policy's NumberUserQuestions.
            /// </summary>
            int NumberAllowedUserQuestions { get; set; }

            /// <summary>
            /// Question texts that are not required, offered for the blank rows.
            /// </summary>
            string[] OptionalQuestions { get; set; }

            IPanel MobileNumberFormViewPanel { get; }

            IDirectoryObjectFormView MobileNumberFormView { get; }

            IPanel EmailFormViewPanel { get; }

            IDirectoryObjectFormView EmailFormView { get; }

            IButton SaveButton { get; }

            string CancelButtonUrl { get; set; }

            string PssEnrolledMsg { get; }

            string PssAndUnlockAccountEnrolledMsg { get; }

            /// <summary>
            /// Returns the answers keyed by question text. Enrollment sends one question-answer
            /// pair per entry.
            /// </summary>
            IDictionary<string,string> GetAnsweredQuestions();

            #endregion
        }

        #endregion
    }
}
