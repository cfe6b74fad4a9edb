namespace Daldalio.Adaxes.Web.Core.Localization;

/// <summary>
/// Contains constants with resource strings keys.
/// </summary>
public static partial class StringKeys
{
    #region ApprovalRequests

    /// <summary>
    /// Resource key for the displayed status of an approval request that was approved.
    /// </summary>
    public const string Approved = "ApprovalRequests.Approved_Srv";

    /// <summary>
    /// Resource key for the displayed status of an approval request that was denied.
    /// </summary>
    public const string Denied = "ApprovalRequests.Denied_Srv";

    /// <summary>
    /// Resource key for the displayed status of an approval request that was cancelled.
    /// </summary>
    public const string Cancelled = "ApprovalRequests.Cancelled_Srv";

    /// <summary>
    /// Resource key for the displayed status of an approval request that is still waiting for a
    /// decision.
    /// </summary>
    public const string Pending = "ApprovalRequests.Pending_Srv";

    #endregion ApprovalRequests

    #region Common

    /// <summary>
    /// Resource key for common error message if an operation cannot be performed because of an
    /// insufficient permissions.
    /// </summary>
    public const string AccessIsDenied = "Common.AccessIsDenied_Srv";

    /// <summary>
    /// Resource key for common text in format of n days ago
    /// </summary>
    public const string DateTimeDaysAgo = "Common.DateTimeDaysAgo_Srv";

    /// <summary>
    /// Resource key for common text Today.
    /// </summary>
    public const string DateTimeToday = "Common.DateTimeToday_Srv";

    /// <summary>
    /// Resource key for common text Yesterday.
    /// </summary>
    public const string DateTimeYesterday = "Common.DateTimeYesterday_Srv";

    /// <summary>
    /// Resource key for common text N/A.
    /// </summary>
    public const string NA = "Common.NA";

    /// <summary>
    /// Resource key for error message if an object with the specified distinguished name
    /// is not found.
    /// </summary>
    public const string ErrorObjectNotFound = "Common.ErrorObjectNotFound_Srv";

    /// <summary>
    /// Resource key for message to tell user that long running operation was canceled by him.
    /// </summary>
    public const string OperationCanceledByUser = "Common.OperationCanceledByUser_Srv";

    /// <summary>
    /// Resource key for main navigational section name of Reports page.
    /// </summary>
    public const string Reports = "Common.Reports";

    /// <summary>
    /// Resource key for the navigational section name of an overview page.
    /// </summary>
    public const string Overview = "Common.Overview";

    /// <summary>
    /// Resource key for navigational section name of schedule of Report page.
    /// </summary>
    public const string Schedule = "Common.Schedule";

    /// <summary>
    /// Resource keys shared across pages. Each value is a lookup key that must match a key in the
    /// translation resources exactly.
    /// </summary>
    public const string CustomCommands = "Common.CustomCommands_Srv";
    public const string Unspecified = "Common.Unspecified";
    public const string Columns = "Common.Columns";
    public const string Email = "Common.Email";
    public const string ErrorInvalidEmail = "Common.ErrorInvalidEmail";
    public const string ErrorInvalidPhone = "Common.ErrorInvalidPhone_Srv";
    public const string TheTemplateLowercase = "Common.TheTemplateLowercase_Srv";
    /// <summary>
    /// Resource keys for the page text shown when the browser has scripts turned off.
    /// </summary>
    public const string NoScriptTitle = "Common.NoScriptTitle_Srv";
    public const string NoScriptSubtitle = "Common.NoScriptSubtitle_Srv";
    public const string NoScriptTryAgain = "Common.NoScriptTryAgain_Srv";

    #endregion Common

    #region Directory

    /// <summary>
    /// Resource key for word 'Business units'.
    /// </summary>
    public const string BusinessUnits = "Directory.BusinessUnits";

    /// <summary>
    /// Resource key for error message if a user's email is not specified.
    /// </summary>
    public const string ErrorEmailNotSpecified = "Directory.ErrorEmailNotSpecified_Srv";

    /// <summary>
    /// Resource key for error message if resolving value references produced an empty result.
    /// </summary>
    public const string ErrorResolvingValRefsIsEmpty = "Directory.ErrorResolvingValRefsIsEmpty_Srv";
    public const string Default = "Directory.Default";

    /// <summary>
    /// Resource key for error message if an Exchange alias is empty.
    /// </summary>
    public const string InvalidExchangeAliasEmpty = "Directory.InvalidExchangeAliasEmpty_Srv";

    /// <summary>
    /// Resource key for error message if a modification sets a property to a value equal to its
    /// current one.
    /// </summary>
    public const string ModifyErrorPropertyWithEqualValues = "Directory.ModifyErrorPropertyWithEqualValues_Srv";
    public const string RecycleBinDisabledError = "Directory.RecycleBinDisabledError_Srv";
    /// <summary>
    /// This key lives under the "Webui." prefix although it sits in the Directory region, so moving
    /// or renaming it must keep that prefix.
    /// </summary>
    public const string UserHasNoMailbox = "Webui.UserHasNoMailbox_Srv";

    /// <summary>
    /// Resource key for error message if an object with the specified distinguished name
    /// does not exist.
    /// </summary>
    public const string ObjectDoesNotExist = "Directory.ErrorObjectDoesNotExist";

    /// <summary>
    /// Resource key for error message when no value reference belongs to correct type.
    /// </summary>
    public const string InvalidValRefSpecified = "Directory.InvalidValRefSpecified_Srv";

    /// <summary>
    /// Resource key for the 'Add &lt;Group&gt; to group' template for object's commands menu creation.
    /// </summary>
    public const string AddToGroupTemplate = "Directory.AddToGroupTemplate_Srv";

    /// <summary>
    /// Resource key for the 'Add &lt;Item&gt; to &lt;Group&gt;' template for object's commands menu creation.
    /// </summary>
    public const string AddMemberTemplate = "Directory.AddMemberTemplate_Srv";

    /// <summary>
    /// Resource keys for lowercase object type names. Only the system mailbox key carries the
    /// "_Srv" suffix, so the suffix cannot be assumed from the naming pattern.
    /// </summary>
    public const string TypeComputerLowercase = "Directory.TypeComputerLowercase";
    public const string TypeContactLowercase = "Directory.TypeContactLowercase";
    public const string TypeDomainLowercase = "Directory.TypeDomainLowercase";
    public const string TypeEquipmentMailboxLowercase = "Directory.TypeEquipmentMailboxLowercase";
    public const string TypeGroupLowercase = "Directory.TypeGroupLowercase";
    public const string TypeLinkedMailboxLowercase = "Directory.TypeLinkedMailboxLowercase";
    public const string TypeOrganizationalUnitLowercase = "Directory.TypeOrganizationalUnitLowercase";
    public const string TypePrinterLowercase = "Directory.TypePrinterLowercase";
    public const string TypePublicFolderMailboxLowercase = "Directory.TypePublicFolderMailboxLowercase";
    public const string TypeRoomMailboxLowercase = "Directory.TypeRoomMailboxLowercase";
    public const string TypeSystemMailboxLowercase = "Directory.TypeSystemMailboxLowercase_Srv";
    public const string TypeUserLowercase = "Directory.TypeUserLowercase";
    public const string TypeSharedFolderLowercase = "Directory.TypeSharedFolderLowercase";
    public const string TypeObjectLowercase = "Directory.TypeObjectLowercase";
    public const string TypeRoles = "Directory.TypeRoles";
    public const string TypeBusinessRules = "Directory.TypeBusinessRules";

    /// <summary>
    /// Resource key for "Policies" general entity name.
    /// </summary>
    public const string Policies = "Directory.Policies";

    /// <summary>
    /// Resource key for "Propert patterns" general entity name.
    /// </summary>
    public const string PropertyPatterns = "Admc.PropertyPatterns";

    /// <summary>
    /// Resource key for "Scheduled Tasks" general entity name.
    /// </summary>
    public const string ScheduledTasks = "Admc.ScheduledTasks";

    /// <summary>
    /// Resource key for "Managed Domains" general entity name.
    /// </summary>
    public const string ManagedDomains = "Directory.TypeManagedDomains";

    /// <summary>
    /// Resource key for "Web interface" general entity name.
    /// </summary>
    public const string WebInterface = "Directory.TypeWebUiTypeConfiguration";

    #endregion Directory

    #region PSS

    /// <summary>
    /// Resource key for error message if the response to Captcha is incorrect.
    /// </summary>
    public const string ErrorCaptchaNotSolved = "Pss.ErrorCaptchaNotSolved_Srv";

    /// <summary>
    /// Resource key for error message if user tries to enroll qith no password policy specified.
    /// </summary>
    public const string ErrorEnrollNoEffectivePolicy = "Pss.ErrorEnrollNoEffectivePolicy_Srv";

    /// <summary>
    /// Resource keys for self-service password reset messages shown by the server.
    /// </summary>
    public const string IncorrectRequestKeyMessage = "Pss.IncorrectRequestKeyMessage_Srv";
    public const string PhoneNumber = "Pss.PhoneNumber_Srv";
    public const string SelfPasswordResetSessionExpired = "Pss.SelfPasswordResetSessionExpired_Srv";
    public const string SelfPwdResetServiceUnavailable = "Pss.SelfPwdResetServiceUnavailable";

    #endregion PSS

    #region Reports

    /// <summary>
    /// Resource key with format 'CSV column separated (*.csv)'
    /// </summary>
    public const string DocumentFormatCsv = "Reports.DocumentFormatCsv_Srv";

    /// <summary>
    /// Resource key with format 'Web page (*.html)'
    /// </summary>
    public const string DocumentFormatHtml = "Reports.DocumentFormatHtml_Srv";

    /// <summary>
    /// Resource key with format 'Portable document (*.pdf)'
    /// </summary>
    public const string DocumentFormatPdf = "Reports.DocumentFormatPdf_Srv";

    /// <summary>
    /// Resource key with format 'Rich text (*.rtf)'
    /// </summary>
    public const string DocumentFormatRtf = "Reports.DocumentFormatRtf_Srv";

    /// <summary>
    /// Resource key with format 'Excel sheet (*.xls 5.0)'
    /// </summary>
    public const string DocumentFormatXlsx = "Reports.DocumentFormatXlsx_Srv";

    /// <summary>
    /// Resource key for error message if a scheduled task is not a self-scheduling template.
    /// </summary>
    public const string ErrorScheduledTaskNotSelfSchedulingTemplate = "Reports.ErrorScheduledTaskNotSelfSchedulingTemplate_Srv";

    /// <summary>
    /// Resource key for warning message that there are some errors during report generation process
    /// and the result can contain not all data.
    /// </summary>
    public const string PartialResultWarning = "Reports.PartialResultWarning_Srv";

    /// <summary>
    /// Resource key for error message if a report chart is disabled.
    /// </summary>
    public const string ReportChartDisabledErrorMessage = "Reports.ReportChartDisabledErrorMessage_Srv";

    /// <summary>
    /// Resource key for log message for report's chart drawing.
    /// </summary>
    public const string ReportChartLog = "Reports.ReportChartLog_Srv";

    /// <summary>
    /// Resource key for log message for retrieving report's data from Active Directory.
    /// </summary>
    public const string ReportDataRetrievalLog = "Reports.ReportDataRetrievalLog_Srv";

    /// <summary>
    /// Resource key for log message for report document generation.
    /// </summary>
    public const string ReportGenerationLog = "Reports.ReportGenerationLog_Srv";

    /// <summary>
    /// Resource key for message that reports generation has been disabled
    /// </summary>
    public const string ReportsCannotBeGeneratedDisabled = "Reports.ReportsCannotBeGeneratedDisabled_Srv";

    /// <summary>
    /// Resource key for warning message that no e-mail recipients specified for scheduled report.
    /// </summary>
    public const string ScheduledReportsNoEmailWarning = "Reports.ScheduledReportsNoEmailWarning_Srv";

    /// <summary>
    /// Resource key for message title that there are must be some e-mail recipients specified.
    /// </summary>
    public const string ScheduledReportsNoEmailTitle = "Reports.ScheduledReportsNoEmailTitle_Srv";

    /// <summary>
    /// Resource key for error message if scheduled report file path contains one invalid value reference.
    /// </summary>
    public const string ScheduledReportsPathInvalidValueReferenceTemplate = "Reports.ScheduledReportsPathInvalidValueReferenceTemplate_Srv";

    /// <summary>
    /// Resource key for error message if scheduled report file path contains some invalid value references.
    /// </summary>
    public const string ScheduledReportsPathInvalidValueReferencesTemplate = "Reports.ScheduledReportsPathInvalidValueReferencesTemplate_Srv";

    /// <summary>
    /// Resource key for error message if scheduled report fiel path is empty.
    /// </summary>
    public const string ScheduledReportsPathEmpty = "Reports.ScheduledReportsPathEmpty_Srv";

    /// <summary>
    /// Resource key for error message if scheduled report file path contains value reference.
    /// </summary>
    public const string ScheduledReportsPathInvalidTemplate = "Reports.ScheduledReportsPathInvalidTemplate_Srv";

    #endregion Reports

    #region Sign in

    /// <summary>
    /// Resource key for the generic error shown when a password reset fails at sign-in.
    /// </summary>
    public const string GenericResetPwdError = "SignIn.GenericResetPwdError_Srv";

    #endregion Sign in

    #region Prefixes


    /// <summary>
    /// Prefixes are joined with a name to form a full key, so they keep their trailing dot.
    /// </summary>
    public const string CountriesPrefix = "Countries.";

    /// <summary>
    /// The trailing dot separates the prefix from the configuration item name.
    /// </summary>
    public const string ConfigurationPrefix = "Configuration.";


    #endregion Prefixes

    #region Keys with predefined values

    /// <summary>
    /// Keys required for UI in pss_win_logon mode.
    /// </summary>
    /// <remarks>Can't use C# 12 colection expresssions here because Visual Studio doesn't play well with the way constants are 
    /// embedded into Razor@ files.</remarks>
    public static string[] PssWinLogonRequiredKeys = new string[]
    {
        Common.GetStarted.Key,
        Common.Example.Key,
        Common.NA.Key,
        Common.AndTemplate.Key,
        Common.Next.Key,
        Common.Finish.Key,
            Common.Ok.Key,
            Common.VerificationCode.Key,
            Common.Continue.Key,
            Common.ErrorUnexpected.Key,
            Common.Error.Key,
            Common.Cancel.Key,
            Common.ErrorConnectWebServer.Key,
            Common.Password.Key,
            Common.PasswordIsEmpty.Key,
            Common.NotAvailable.Key,
            Common.ErrorInvalidUsernameFormat.Key,
            Common.Verify.Key,
            Common.ErrorFieldRequired.Key,
            Common.Generate.Key,
            Common.SpellOut.Key,
            Common.Username.Key,
            Common.Success.Key,
            Common.AwaitingApproval.Key,
            Common.Close.Key,
            OperationNames.EnterVerificationCodeSentToTemplate.Key,
            OperationNames.SuccessUnlockMessage.Key,
            OperationNames.SuccessResetMessage.Key,
            OperationNames.EnterCodeGeneratedByTemplate.Key,
            OperationNames.UnlockAccountOnly.Key,
            OperationNames.ResetPasswordUnlockAccount.Key,
            OperationNames.ErrorInvalidVerificationCode.Key,
            OperationNames.ErrorAnswerInvalid.Key,
            OperationNames.PssResetIntro.Key,
            Webui.Checked.Key,
            Directory.ErrorInfoOperationResultExpired.Key,
            SignIn.SelfPwdResetIsDisabled.Key,
            SignIn.UsernameExampleDomainless.Key,
            SignIn.UsernameExample.Key,
            SignIn.ErrorHumanVerification.Key,
            SignIn.ErrorAccountNotFound.Key,
            SignIn.ErrorUsernameAmbiguous.Key,
            SignIn.ErrorAccountBlocked.Key,
            SignIn.ErrorAccountNotEnrolled.Key,
            SignIn.ErrorNoMobileNumber.Key,
            SignIn.ErrorNoEmailForVerification.Key,
            SignIn.ErrorAccountDisabled.Key,
            SignIn.ErrorAccountExpired.Key,
            SignIn.SelfPwdResetServiceUnavailable.Key,
            SignIn.ErrorInvalidRequestKey.Key,
            SignIn.VerifyingYouHuman.Key,
            SignIn.ResetPwdWaitingApproval.Key,
            SignIn.UnlockAccountWaitingApproval.Key,
            Pss.FatalError.Key,
            Pss.ErrorResponseTypeIsInvalid.Key,
            Pss.PasswordPolicyRestrictions.Key,
            Pss.NoRestrictionsApplied.Key,
            Pss.NoPwdPolicyApplied.Key,
            Pss.ConfirmPassword.Key,
            Pss.CompanyLogo.Key,
            Pss.RequiredPassword.Key,
            Pss.PasswordPolicy.Key,
            Pss.UsernameRequiredErrorMessage.Key,
            Pss.NewPasswordLabel.Key,
            Pss.PasswordCompareValidatorDescription.Key,
            Pss.ResetPassword.Key,
            Pss.QuestionOutOfStartTemplate.Key,
            Pss.QuestionOutOfEndTemplate.Key,
            Pss.SecurityQuestionsTitle.Key,
            Pss.ResendSuccessMessage.Key,
            Pss.Congratulations.Key,
            Pss.PasswordConfirmation.Key,
            Pss.Resend.Key,
            Pss.ResetPasswordUnlockDescription.Key,
            Pss.ResetPasswordDescription.Key
    };

    #endregion Keys with predefined values
}
