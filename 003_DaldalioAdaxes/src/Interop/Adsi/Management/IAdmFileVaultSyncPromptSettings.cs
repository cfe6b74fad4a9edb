/*
 * Declares a COM-visible dual interface of read-write properties that hold the texts, labels and
 * one reminder interval for a FileVault password sync prompt and its dialogs. It only carries
 * values and has no methods, so whatever shows the prompt reads them through this interface.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid fixes the COM identity, so callers bound to this identifier stop matching if it
    /// changes.
    /// </summary>
    [ComVisible(true),
        InterfaceType(ComInterfaceType.InterfaceIsDual),
        Guid("817B4AE3-0802-4516-BC59-F17FD1EF6E7E")]
    public interface IAdmFileVaultSyncPromptSettings
    {
        string Title { get; set; }
        string Text { get; set; }
        string SkipButtonText { get; set; }
        string RemindLaterButtonText { get; set; }
        /// <summary>
        /// The interval is a plain int named in minutes, and the interface sets no range on it.
        /// </summary>
        int RemindLaterIntervalMins { get; set; }
        string DialogText1 { get; set; }
        string DialogText2 { get; set; }
        string DialogUsernameLabel { get; set; }
        string DialogPasswordLabel { get; set; }
        string DialogCancelButtonText { get; set; }
        string DialogSkipButtonText { get; set; }
        string DialogContinueButtonText { get; set; }
        string DialogNotSecureTokenEnabledError { get; set; }
        string DialogFileVaultPasswordNotInSyncError { get; set; }
        string PasswordDialogText { get; set; }
        string PasswordDialogPasswordLabel { get; set; }
        string PasswordDialogCancelButtonText { get; set; }
        string PasswordDialogOkButtonText { get; set; }
        string PasswordDialogInvalidPasswordError { get; set; }
    }
}
