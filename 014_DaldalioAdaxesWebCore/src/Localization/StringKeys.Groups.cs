/*
 * Declares the client string keys as typed constants, with one nested class per resource group, in
 * this part of the partial StringKeys class. Each field's text is its group name, a dot and the
 * field name, and code reads it through Key or ToString. StringKey does not override equality, so
 * two instances with the same text compare unequal; compare keys by Key.
 */
namespace Daldalio.Adaxes.Web.Core.Localization;

public static partial class StringKeys
{
    /// <summary>
    /// Typed keys of the client strings in the "Common" group.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Each field is built once, when Common is first used. Lookups get the text, not the field
        /// name, so renaming a field leaves its key unchanged, while editing the string makes it a
        /// different key.
        /// </summary>
        public static readonly StringKey GetStarted = new("Common.GetStarted");
        public static readonly StringKey Example = new("Common.Example");
        /// <summary>
        /// NA and NotAvailable are two separate keys, Common.NA and Common.NotAvailable.
        /// </summary>
        public static readonly StringKey NA = new("Common.NA");
        public static readonly StringKey AndTemplate = new("Common.AndTemplate");
        public static readonly StringKey Next = new("Common.Next");
        public static readonly StringKey Finish = new("Common.Finish");
        public static readonly StringKey Ok = new("Common.Ok");
        public static readonly StringKey VerificationCode = new("Common.VerificationCode");
        public static readonly StringKey Continue = new("Common.Continue");
        /// <summary>
        /// ErrorUnexpected, Error and ErrorConnectWebServer are three distinct keys of the same
        /// group.
        /// </summary>
        public static readonly StringKey ErrorUnexpected = new("Common.ErrorUnexpected");
        public static readonly StringKey Error = new("Common.Error");
        public static readonly StringKey Cancel = new("Common.Cancel");
        public static readonly StringKey ErrorConnectWebServer = new("Common.ErrorConnectWebServer");
        /// <summary>
        /// Common.Password differs from Pss.NewPasswordLabel, Pss.RequiredPassword and
        /// Pss.ConfirmPassword; the group prefix is part of the key.
        /// </summary>
        public static readonly StringKey Password = new("Common.Password");
        public static readonly StringKey PasswordIsEmpty = new("Common.PasswordIsEmpty");
        public static readonly StringKey NotAvailable = new("Common.NotAvailable");
        public static readonly StringKey ErrorInvalidUsernameFormat = new("Common.ErrorInvalidUsernameFormat");
        public static readonly StringKey Verify = new("Common.Verify");
        public static readonly StringKey ErrorFieldRequired = new("Common.ErrorFieldRequired");
        public static readonly StringKey Generate = new("Common.Generate");
        public static readonly StringKey SpellOut = new("Common.SpellOut");
        public static readonly StringKey Username = new("Common.Username");
        public static readonly StringKey Success = new("Common.Success");
        public static readonly StringKey AwaitingApproval = new("Common.AwaitingApproval");
        /// <summary>
        /// A key added here should keep the pattern: the Common prefix plus the exact field name.
        /// </summary>
        public static readonly StringKey Close = new("Common.Close");
    }

    /// <summary>
    /// Typed keys of the client strings in the "OperationNames" group.
    /// </summary>
    public static class OperationNames
    {
        /// <summary>
        /// Every key in this group starts with OperationNames, including PssResetIntro, whose field
        /// name begins like the Pss group but whose text does not.
        /// </summary>
        public static readonly StringKey EnterVerificationCodeSentToTemplate = new("OperationNames.EnterVerificationCodeSentToTemplate");
        public static readonly StringKey SuccessUnlockMessage = new("OperationNames.SuccessUnlockMessage");
        public static readonly StringKey SuccessResetMessage = new("OperationNames.SuccessResetMessage");
        public static readonly StringKey EnterCodeGeneratedByTemplate = new("OperationNames.EnterCodeGeneratedByTemplate");
        public static readonly StringKey UnlockAccountOnly = new("OperationNames.UnlockAccountOnly");
        public static readonly StringKey ResetPasswordUnlockAccount = new("OperationNames.ResetPasswordUnlockAccount");
        public static readonly StringKey ErrorInvalidVerificationCode = new("OperationNames.ErrorInvalidVerificationCode");
        /// <summary>
        /// ErrorAnswerInvalid and ErrorInvalidVerificationCode are OperationNames keys, separate
        /// from the error keys of the SignIn and Pss groups.
        /// </summary>
        public static readonly StringKey ErrorAnswerInvalid = new("OperationNames.ErrorAnswerInvalid");
        public static readonly StringKey PssResetIntro = new("OperationNames.PssResetIntro");
    }

    /// <summary>
    /// Typed keys of the client strings in the "Webui" group.
    /// </summary>
    public static class Webui
    {
        /// <summary>
        /// This group holds a single key; a new Webui key belongs here with the Webui prefix.
        /// </summary>
        public static readonly StringKey Checked = new("Webui.Checked");
    }

    /// <summary>
    /// Typed keys of the client strings in the "Directory" group.
    /// </summary>
    public static class Directory
    {
        /// <summary>
        /// Also a single-key group; its text is Directory.ErrorInfoOperationResultExpired.
        /// </summary>
        public static readonly StringKey ErrorInfoOperationResultExpired = new("Directory.ErrorInfoOperationResultExpired");
    }

    /// <summary>
    /// Typed keys of the client strings in the "SignIn" group.
    /// </summary>
    public static class SignIn
    {
        /// <summary>
        /// SelfPwdResetIsDisabled and SelfPwdResetServiceUnavailable are distinct keys, as are
        /// UsernameExample and UsernameExampleDomainless.
        /// </summary>
        public static readonly StringKey SelfPwdResetIsDisabled = new("SignIn.SelfPwdResetIsDisabled");
        public static readonly StringKey UsernameExampleDomainless = new("SignIn.UsernameExampleDomainless");
        public static readonly StringKey UsernameExample = new("SignIn.UsernameExample");
        public static readonly StringKey ErrorHumanVerification = new("SignIn.ErrorHumanVerification");
        public static readonly StringKey ErrorAccountNotFound = new("SignIn.ErrorAccountNotFound");
        public static readonly StringKey ErrorUsernameAmbiguous = new("SignIn.ErrorUsernameAmbiguous");
        public static readonly StringKey ErrorAccountBlocked = new("SignIn.ErrorAccountBlocked");
        /// <summary>
        /// Each SignIn error key carries its own text, for example SignIn.ErrorAccountDisabled and
        /// SignIn.ErrorAccountExpired.
        /// </summary>
        public static readonly StringKey ErrorAccountNotEnrolled = new("SignIn.ErrorAccountNotEnrolled");
        public static readonly StringKey ErrorNoMobileNumber = new("SignIn.ErrorNoMobileNumber");
        public static readonly StringKey ErrorNoEmailForVerification = new("SignIn.ErrorNoEmailForVerification");
        public static readonly StringKey ErrorAccountDisabled = new("SignIn.ErrorAccountDisabled");
        public static readonly StringKey ErrorAccountExpired = new("SignIn.ErrorAccountExpired");
        public static readonly StringKey SelfPwdResetServiceUnavailable = new("SignIn.SelfPwdResetServiceUnavailable");
        public static readonly StringKey ErrorInvalidRequestKey = new("SignIn.ErrorInvalidRequestKey");
        public static readonly StringKey VerifyingYouHuman = new("SignIn.VerifyingYouHuman");
        public static readonly StringKey ResetPwdWaitingApproval = new("SignIn.ResetPwdWaitingApproval");
        /// <summary>
        /// ResetPwdWaitingApproval and UnlockAccountWaitingApproval live in SignIn, while the
        /// similarly named AwaitingApproval key is in Common.
        /// </summary>
        public static readonly StringKey UnlockAccountWaitingApproval = new("SignIn.UnlockAccountWaitingApproval");
    }

    /// <summary>
    /// Typed keys of the client strings in the "Pss" group.
    /// </summary>
    public static class Pss
    {
        /// <summary>
        /// Keys of this group start with Pss; Pss.ResetPassword and
        /// OperationNames.ResetPasswordUnlockAccount are different texts.
        /// </summary>
        public static readonly StringKey FatalError = new("Pss.FatalError");
        public static readonly StringKey ErrorResponseTypeIsInvalid = new("Pss.ErrorResponseTypeIsInvalid");
        public static readonly StringKey PasswordPolicyRestrictions = new("Pss.PasswordPolicyRestrictions");
        public static readonly StringKey NoRestrictionsApplied = new("Pss.NoRestrictionsApplied");
        public static readonly StringKey NoPwdPolicyApplied = new("Pss.NoPwdPolicyApplied");
        /// <summary>
        /// ConfirmPassword and PasswordConfirmation are two different keys in this same group.
        /// </summary>
        public static readonly StringKey ConfirmPassword = new("Pss.ConfirmPassword");
        public static readonly StringKey CompanyLogo = new("Pss.CompanyLogo");
        public static readonly StringKey RequiredPassword = new("Pss.RequiredPassword");
        public static readonly StringKey PasswordPolicy = new("Pss.PasswordPolicy");
        public static readonly StringKey UsernameRequiredErrorMessage = new("Pss.UsernameRequiredErrorMessage");
        public static readonly StringKey NewPasswordLabel = new("Pss.NewPasswordLabel");
        public static readonly StringKey PasswordCompareValidatorDescription = new("Pss.PasswordCompareValidatorDescription");
        public static readonly StringKey ResetPassword = new("Pss.ResetPassword");
        /// <summary>
        /// QuestionOutOfStartTemplate and QuestionOutOfEndTemplate are two separate keys, each with
        /// its own text.
        /// </summary>
        public static readonly StringKey QuestionOutOfStartTemplate = new("Pss.QuestionOutOfStartTemplate");
        public static readonly StringKey QuestionOutOfEndTemplate = new("Pss.QuestionOutOfEndTemplate");
        public static readonly StringKey SecurityQuestionsTitle = new("Pss.SecurityQuestionsTitle");
        /// <summary>
        /// ResendSuccessMessage and Resend are separate keys.
        /// </summary>
        public static readonly StringKey ResendSuccessMessage = new("Pss.ResendSuccessMessage");
        public static readonly StringKey Congratulations = new("Pss.Congratulations");
        public static readonly StringKey PasswordConfirmation = new("Pss.PasswordConfirmation");
        public static readonly StringKey Resend = new("Pss.Resend");
        public static readonly StringKey ResetPasswordUnlockDescription = new("Pss.ResetPasswordUnlockDescription");
        /// <summary>
        /// ResetPasswordDescription and ResetPasswordUnlockDescription are separate keys. The group
        /// ends here, and this part declares no keys outside these six groups.
        /// </summary>
        public static readonly StringKey ResetPasswordDescription = new("Pss.ResetPasswordDescription");
    }
}
