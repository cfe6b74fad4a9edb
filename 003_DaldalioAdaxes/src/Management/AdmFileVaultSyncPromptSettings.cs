/*
 * Stores texts and a reminder interval for a prompt, a dialog and a new-password dialog as strings
 * in one case-insensitive dictionary. Each value sits under a key made of a section prefix and a
 * suffix. Init copies in only the known keys found in a caller's settings, and SaveToKeywords
 * copies every stored entry back out under the same keys. Getters throw a COM exception when their
 * key was never set or initialized, so Init or a setter must run first. The dictionary is an
 * internal field, so other code in the assembly can read or change it directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management;

[Serializable]
[System.Runtime.InteropServices.Guid("48F257FF-CF5A-4BE3-B6CC-AD56299DFAC2")]
[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.ProgId("Adaxes.AdmFileVaultSyncPromptSettings")]
public class AdmFileVaultSyncPromptSettings : IAdmFileVaultSyncPromptSettings
{
    #region Prompt

    public string Title
    {
        get => GetPropertyValue(KeyTitle);
        set => Values[KeyTitle] = value;
    }

    public string Text
    {
        get => GetPropertyValue(KeyText);
        set => Values[KeyText] = value;
    }

    public string SkipButtonText
    {
        get => GetPropertyValue(KeySkipButtonText);
        set => Values[KeySkipButtonText] = value;
    }

    public string RemindLaterButtonText
    {
        get => GetPropertyValue(KeyLaterButtonText);
        set => Values[KeyLaterButtonText] = value;
    }

    public int RemindLaterIntervalMins
    {
        // Parsing uses the invariant culture; a stored non-numeric or out-of-range value throws
        // FormatException or OverflowException.
        get => int.Parse(GetPropertyValue(KeyRemindIntervalMins), CultureInfo.InvariantCulture);
        set => Values[KeyRemindIntervalMins] = value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Keys are composed at compile time, so KeyTitle is "FileVaultSyncPrompt.Title". Changing a
    /// prefix or suffix changes the stored key names, and previously stored values would then no
    /// longer match.
    /// </summary>
    internal const string KeyPromptPrefix = "FileVaultSyncPrompt.";
    internal const string KeyTitle = $"{KeyPromptPrefix}Title";
    internal const string KeyText = $"{KeyPromptPrefix}Text";
    internal const string KeySkipButtonText = $"{KeyPromptPrefix}SkipButtonText";
    /// <summary>
    /// The stored suffix is RemindLaterButtonText, matching the property name rather than this
    /// constant's name.
    /// </summary>
    internal const string KeyLaterButtonText = $"{KeyPromptPrefix}RemindLaterButtonText";
    internal const string KeyRemindIntervalMins = $"{KeyPromptPrefix}RemindLaterIntervalMins";

    #endregion

    #region Dialog

    public string DialogText1
    {
        get => GetPropertyValue(KeyDialogText1);
        set => Values[KeyDialogText1] = value;
    }

    public string DialogText2
    {
        get => GetPropertyValue(KeyDialogText2);
        set => Values[KeyDialogText2] = value;
    }

    public string DialogUsernameLabel
    {
        get => GetPropertyValue(KeyDialogUsernameLabel);
        set => Values[KeyDialogUsernameLabel] = value;
    }

    public string DialogPasswordLabel
    {
        get => GetPropertyValue(KeyDialogPasswordLabel);
        set => Values[KeyDialogPasswordLabel] = value;
    }

    public string DialogCancelButtonText
    {
        get => GetPropertyValue(KeyDialogCancelButtonText);
        set => Values[KeyDialogCancelButtonText] = value;
    }

    public string DialogSkipButtonText
    {
        get => GetPropertyValue(KeyDialogSkipButtonText);
        set => Values[KeyDialogSkipButtonText] = value;
    }

    public string DialogContinueButtonText
    {
        get => GetPropertyValue(KeyDialogContinueButtonText);
        set => Values[KeyDialogContinueButtonText] = value;
    }

    public string DialogNotSecureTokenEnabledError
    {
        get => GetPropertyValue(KeyDialogSecureTokenError);
        set => Values[KeyDialogSecureTokenError] = value;
    }

    public string DialogFileVaultPasswordNotInSyncError
    {
        get => GetPropertyValue(KeyDialogFileVaultPasswordNotInSyncError);
        set => Values[KeyDialogFileVaultPasswordNotInSyncError] = value;
    }

    internal const string KeyDialogPrefix = "FileVaultSyncDialog.";
    internal const string KeyDialogText1 = $"{KeyDialogPrefix}Text1";
    internal const string KeyDialogText2 = $"{KeyDialogPrefix}Text2";
    internal const string KeyDialogUsernameLabel = $"{KeyDialogPrefix}UsernameLabel";
    internal const string KeyDialogPasswordLabel = $"{KeyDialogPrefix}PasswordLabel";
    internal const string KeyDialogCancelButtonText = $"{KeyDialogPrefix}CancelButtonText";
    internal const string KeyDialogSkipButtonText = $"{KeyDialogPrefix}SkipButtonText";
    internal const string KeyDialogContinueButtonText = $"{KeyDialogPrefix}ContinueButtonText";
    /// <summary>
    /// The stored suffix NotSecureTokenEnabledError follows the property name, not the name of this
    /// constant.
    /// </summary>
    internal const string KeyDialogSecureTokenError = $"{KeyDialogPrefix}NotSecureTokenEnabledError";
    /// <summary>
    /// The stored suffix PasswordNotInSyncError omits the FileVault part of the property name.
    /// </summary>
    internal const string KeyDialogFileVaultPasswordNotInSyncError = $"{KeyDialogPrefix}PasswordNotInSyncError";
    #endregion

    #region New password dialog

    public string PasswordDialogText
    {
        get => GetPropertyValue(KeyNewPasswordDialogText);
        set => Values[KeyNewPasswordDialogText] = value;
    }

    public string PasswordDialogPasswordLabel
    {
        get => GetPropertyValue(KeyNewPasswordDialogPasswordLabel);
        set => Values[KeyNewPasswordDialogPasswordLabel] = value;
    }

    public string PasswordDialogCancelButtonText
    {
        get => GetPropertyValue(KeyNewPasswordDialogCancelButtonText);
        set => Values[KeyNewPasswordDialogCancelButtonText] = value;
    }

    public string PasswordDialogOkButtonText
    {
        get => GetPropertyValue(KeyNewPasswordDialogOkButtonText);
        set => Values[KeyNewPasswordDialogOkButtonText] = value;
    }

    public string PasswordDialogInvalidPasswordError
    {
        get => GetPropertyValue(KeyNewPasswordDialogInvalidPasswordError);
        set => Values[KeyNewPasswordDialogInvalidPasswordError] = value;
    }

    internal const string KeyNewPasswordDialogPrefix = "FileVaultSyncNewPasswordDialog.";
    internal const string KeyNewPasswordDialogText = $"{KeyNewPasswordDialogPrefix}Text";
    internal const string KeyNewPasswordDialogPasswordLabel = $"{KeyNewPasswordDialogPrefix}PasswordLabel";
    internal const string KeyNewPasswordDialogCancelButtonText = $"{KeyNewPasswordDialogPrefix}CancelButtonText";
    internal const string KeyNewPasswordDialogOkButtonText = $"{KeyNewPasswordDialogPrefix}OkButtonText";
    internal const string KeyNewPasswordDialogInvalidPasswordError = $"{KeyNewPasswordDialogPrefix}InvalidPasswordError";
    #endregion

    /// <summary>
    /// Only keys listed in allKeys are copied; other entries in settings are ignored. Values
    /// already stored for keys missing from settings are kept. The lookup uses the settings
    /// dictionary's own comparer, so with a case-sensitive dictionary the key case must match
    /// exactly.
    /// </summary>
    internal void Init(IDictionary<string, string> settings)
    {
        foreach (var key in allKeys)
        {
            if (settings.ContainsKey(key))
            {
                Values[key] = settings[key];
            }
        }
    }

    /// <summary>
    /// Every stored entry is written, including any added directly to Values under keys outside
    /// allKeys, and existing entries in keywords are overwritten. No prefix is added, because the
    /// keys already carry their section prefix.
    /// </summary>
    internal void SaveToKeywords(Dictionary<string, string> keywords)
    {
        foreach (var pair in Values)
        {
            keywords[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// Throws a COM exception with the fixed error code rather than returning a default, so an
    /// unset text cannot be mistaken for an empty one.
    /// </summary>
    private string GetPropertyValue(string key)
    {
        if (!Values.TryGetValue(key, out var result))
        {
            throw new Adsi.ComExceptionBuilder(PropertyNotFoundErrorCode, null).CreateException();
        }

        return result;
    }

    private const int PropertyNotFoundErrorCode = unchecked((int)0x8000500D);

    /// <summary>
    /// Case-insensitive keys make lookups ignore the case differences that a caller's dictionary
    /// may contain.
    /// </summary>
    internal Dictionary<string, string> Values = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// All 19 key constants appear here. A key left out of this list could still be set and saved,
    /// but Init would never load it.
    /// </summary>
    private static readonly string[] allKeys =
    [
        KeyTitle,
        KeyText,
        KeySkipButtonText, KeyLaterButtonText, KeyRemindIntervalMins,
        KeyDialogText1, KeyDialogText2,
        KeyDialogUsernameLabel, KeyDialogPasswordLabel,
        KeyDialogCancelButtonText, KeyDialogSkipButtonText, KeyDialogContinueButtonText,
        KeyDialogSecureTokenError, KeyDialogFileVaultPasswordNotInSyncError,
        KeyNewPasswordDialogText, KeyNewPasswordDialogPasswordLabel, KeyNewPasswordDialogCancelButtonText,
        KeyNewPasswordDialogOkButtonText, KeyNewPasswordDialogInvalidPasswordError
    ];
}
