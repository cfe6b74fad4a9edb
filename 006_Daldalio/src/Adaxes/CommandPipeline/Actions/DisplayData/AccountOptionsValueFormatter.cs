/*
 * Converts two user account control values into a list of display items, one per option that is
 * selected: the mask selects which options appear and the value decides whether each one is set.
 * CreateItems checks the known options in a fixed order and records each handled bit in a running
 * total. It builds each item through CreateAccountOptionItem and then lists any masked bits those
 * checks did not handle by their hex value. CreateAccountOptionItem chooses a text format from the
 * mode and line-format settings, and CreateItem attaches userAccountControl item data when
 * requested. The instance's fields are never reassigned, so one instance can serve several calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

using static AccountOptionsValueFormatMode;

/// <summary>
/// Turns a user account control value plus mask into one display item per option the mask covers,
/// in a fixed order, each saying whether that option is set or cleared.
/// </summary>
internal class AccountOptionsValueFormatter(
    bool singleLineFormat,
    bool itemDataShouldBeAdded,
    AccountOptionsValueFormatMode mode,
    OperationNameFormatter formatter
)
{
    /// <summary>
    /// The sign bit (0x80000000) is not a real account control flag; it marks the
    /// must-change-password option so that it can take part in the same mask bookkeeping as the
    /// genuine flags.
    /// </summary>
    private const ADS_USER_FLAG_ENUM MustChangePasswordAtLogonFlag = unchecked((ADS_USER_FLAG_ENUM)int.MinValue);

    /// <summary>
    /// Copies the single-line, item-data and formatter settings from the context. The formatter
    /// object is shared, not created, and disposing the context disposes it, so this object should
    /// not outlive its context.
    /// </summary>
    public static AccountOptionsValueFormatter Create(AccountOptionsValueFormatMode mode, BuildDisplayDataContext context)
        => new(context.SingleLineFormat, context.ItemDataShouldBeAdded, mode, context.Formatter);

    /// <summary>
    /// Returns a new list on each call. Only the mask decides which options appear, and the value
    /// only decides Yes or No for each. Example: a mask with PasswordNotExpired and AccountDisable,
    /// a value with only AccountDisable set, and CapitalizeFist. The first item is
    /// PasswordNeverExpired with No and the capitalize request, and the second is AccountDisabled
    /// with Yes and no capitalize request.
    /// </summary>
    public IList<OperationItemDto> CreateItems(
        UserAccountControlFlags value,
        UserAccountControlFlags mask,
        CapitalizeMode capitalizeMode
        )
    {
        var accountOptionItems = new List<OperationItemDto>();
        // CapitalizeFist capitalizes only the first item actually emitted, whichever option that
        // turns out to be; CapitalizeAll capitalizes every item.
        bool shouldCapitalize = capitalizeMode is CapitalizeMode.CapitalizeAll or CapitalizeMode.CapitalizeFist;
        // Any other CapitalizeMode leaves shouldCapitalize false from the start, so no item is
        // capitalized.
        bool capitalizeOnlyFirstItem = capitalizeMode is CapitalizeMode.CapitalizeFist;

        // Flag value will be checked later to understand if we missed any account options that should be presented.
        int flagValue = 0;

        // Branch order, not bit order, fixes the output order, so moving these blocks reorders the
        // displayed list. When masked, must-change-password always comes first.
        if (mask.MustChangePasswordAtLogon)
        {
            // The cast back to int keeps the sign bit, so flagValue holds it exactly as mask.Flags
            // would if that option's bit is stored there.
            flagValue |= unchecked((int)MustChangePasswordAtLogonFlag);
            // The pseudo flag is passed as the item's bit, so its item data carries int.MinValue
            // (0x80000000) as the mask and also as the value when the option is set.
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.MustChangePassword,
                value.MustChangePasswordAtLogon,
                MustChangePasswordAtLogonFlag);

            // shouldCapitalize is read for this item before the reset below, so the first emitted
            // item keeps the capitalize request.
            accountOptionItems.Add(itemDto);
            // Every branch repeats this reset, so after the first emitted item no further item is
            // capitalized in first-only mode.
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.PasswordCanNotChange)
        {
            // Each branch ORs in its bit, so by the end flagValue holds exactly the bits that
            // received an item. The unknown-bit pass relies on this to avoid listing an option
            // twice.
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
            // The Yes or No comes only from the value's property for this option. Other masked
            // options do not affect it.
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.UserCanNotChangePassword,
                value.PasswordCanNotChange,
                ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.PasswordNotExpired)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.PasswordNeverExpired,
                value.PasswordNotExpired,
                ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.EncryptedTextPasswordAllowed)
        {
            // The enum values are cast to int so they combine with flagValue and can be compared
            // with the int mask.Flags after the last branch.
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.StorePasswordReversible,
                value.EncryptedTextPasswordAllowed,
                ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        // With item data requested, a set AccountDisable gives data whose Value and Mask are both
        // the ADS_UF_ACCOUNTDISABLE bit. A cleared one gives Value 0 with the same Mask.
        if (mask.AccountDisable)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.AccountDisabled,
                value.AccountDisable,
                ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.SmartCardRequired)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.SmartCardRequiredForLogon,
                value.SmartCardRequired,
                ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.NotDelegated)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.AccountSensitive,
                value.NotDelegated,
                ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.UseDesKeyOnly)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.UseDESForAccount,
                value.UseDesKeyOnly,
                ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.NoPreAuthRequired)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.NotRequireKerboresPreauth,
                value.NoPreAuthRequired,
                ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.PasswordNotRequired)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.NoPasswordRequired,
                value.PasswordNotRequired,
                ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.LockOut)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.AccountLockedOut,
                value.LockOut,
                ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.NormalAccount)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.NormalAccount,
                value.NormalAccount,
                ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.Script)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_SCRIPT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.LogonScriptIsExecuted,
                value.Script,
                ADS_USER_FLAG_ENUM.ADS_UF_SCRIPT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.HomeDirectoryRequired)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_HOMEDIR_REQUIRED;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.HomeDirectoryRequired,
                value.HomeDirectoryRequired,
                ADS_USER_FLAG_ENUM.ADS_UF_HOMEDIR_REQUIRED);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.DuplicatedAccount)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_TEMP_DUPLICATE_ACCOUNT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.TmpDuplicatedAccount,
                value.DuplicatedAccount,
                ADS_USER_FLAG_ENUM.ADS_UF_TEMP_DUPLICATE_ACCOUNT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.InterDomainTrustAccount)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.InterdomainTrustAccount,
                value.InterDomainTrustAccount,
                ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.WorkstationTrustAccount)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.WorkstationTrustAccount,
                value.WorkstationTrustAccount,
                ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.ServerTrustAccount)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.ServerTrustAccount,
                value.ServerTrustAccount,
                ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.MnsLogonAccount)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.MnsLogonAccount,
                value.MnsLogonAccount,
                ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.TrustedForDelegation)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.AccountTrustedForDelegation,
                value.TrustedForDelegation,
                ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.PasswordExpired)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.PasswordHasExpired,
                value.PasswordExpired,
                ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.TrustedToAuthenticateForDelegation)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.AccountTrustedAuthDelegation,
                value.TrustedToAuthenticateForDelegation,
                ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        if (mask.NoAuthDataRequired)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_NO_AUTH_DATA_REQUIRED;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.PacMustNotBeIncludedKerberos,
                value.NoAuthDataRequired,
                ADS_USER_FLAG_ENUM.ADS_UF_NO_AUTH_DATA_REQUIRED);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        // This is the last known option checked. Any other masked bit can only produce an item
        // through the unknown-bit pass below.
        if (mask.PartialSecretsAccount)
        {
            flagValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT;
            var itemDto = CreateAccountOptionItem(
                shouldCapitalize,
                AccountOptionsStrings.PartialSecretsAccount,
                value.PartialSecretsAccount,
                ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT);

            accountOptionItems.Add(itemDto);
            if (capitalizeOnlyFirstItem)
                shouldCapitalize = false;
        }

        // Any bit in the mask that no branch above accounted for is reported under a generic name
        // holding its hex value.
        if (flagValue != mask.Flags)
        {
            // Walks all 32 bits; shifting 0x80000000 left gives 0, which ends the loop after the
            // sign bit.
            for (var maskFlag = 1; maskFlag != 0; maskFlag <<= 1)
            {
                // Unknown bits are listed only when both masked and set in the value; a masked but
                // cleared unknown bit produces no item.
                if ((flagValue & maskFlag) == 0 && (mask.Flags & maskFlag) == maskFlag && (value.Flags & maskFlag) == maskFlag)
                {
                    // Example: if bit 0x400 is set in both mask.Flags and value.Flags but no
                    // branch handled it, maskFlag.ToString("X8") yields "00000400", which fills
                    // the template. For the sign bit it would yield "80000000". The invariant
                    // culture keeps the hex text the same in every locale.
                    string unknownFlagName = string.Format(
                        CultureInfo.InvariantCulture,
                        ActionNameTemplates.UnknownAccountOptionsFlagTemplate,
                        maskFlag.ToString("X8", CultureInfo.InvariantCulture));

                    // Always true here, because the condition above already requires the bit to be
                    // set in the value.
                    bool flagIsSet = (value.Flags & maskFlag) != 0;

                    // No flag is passed, so unknown bits never carry item data, even when item
                    // data is requested.
                    var itemDto = CreateAccountOptionItem(shouldCapitalize, unknownFlagName, flagIsSet, null);
                    // Unknown items follow all known ones, in ascending bit order from 0x1,
                    // because the loop shifts left.
                    accountOptionItems.Add(itemDto);
                    // The same shouldCapitalize carries over from the known options. In first-only
                    // mode an unknown item is therefore capitalized only when no known option was
                    // emitted before it.
                    if (capitalizeOnlyFirstItem)
                        shouldCapitalize = false;
                }
            }
        }

        // Items appear in emission order: known options in branch order, then unknown bits in
        // ascending order.
        return accountOptionItems;
    }

    /// <summary>
    /// Builds the display text for one option; a null flag means the option has no known
    /// userAccountControl bit and the item gets Xml only.
    /// </summary>
    private OperationItemDto CreateAccountOptionItem(bool isCapitalized, string name, bool value, ADS_USER_FLAG_ENUM? flag)
    {
        // isCapitalized only matters in SingleAccountOption mode. The other format ignores it, so
        // CapitalizeMode changes nothing there.
        string format;

        // In single-option mode a localized "set property" template is used; otherwise the line is
        // "name: Yes/No" on one line or name and value separated by a tab.
        if (mode == SingleAccountOption)
        {
            // Both templates receive the same two arguments: the enclosed name first and the
            // enclosed Yes or No second.
            format = isCapitalized
                ? ActionNameTemplates.SetPropertyPresentSpecificCapitalized
                : ActionNameTemplates.SetPropertyPresentSpecific;
        }
        else
        {
            // Example: with singleLineFormat true, name N and value false, the text is the
            // enclosed N, then ": ", then the enclosed No. Otherwise a tab takes the place of ":
            // ".
            string propertyValueSep = singleLineFormat ? ": " : "\t";
            format = "{0}" + propertyValueSep + "{1}";
        }

        // Item text uses the current culture, unlike the invariant culture used to build unknown
        // flag names.
        string xml = string.Format(
            CultureInfo.CurrentCulture,
            format,
            formatter.EnclosePropertyName(name),
            formatter.EnclosePropertyValue(value ? Strings.Yes : Strings.No));

        // Casting the nullable flag to int keeps the sign bit, so the must-change-password pseudo
        // flag reaches CreateItem as int.MinValue.
        return flag != null ? CreateItem(xml, value, (int)flag) : new OperationItemDto { Xml = xml };
    }

    /// <summary>
    /// Item data is attached only when the context asks for it; the value is the flag's bit when
    /// set and 0 when cleared, with the bit also serving as the mask.
    /// </summary>
    private OperationItemDto CreateItem(string xml, bool value, int mask)
    {
        // Xml is always filled. Data stays unset when item data is not requested.
        var item = new OperationItemDto { Xml = xml };

        // When the object is built through Create, this comes from the context's
        // ItemDataShouldBeAdded, which is true unless SkipItemData is among the options.
        if (itemDataShouldBeAdded)
        {
            // The property name is fixed, so every known option, including the
            // must-change-password pseudo flag, is reported against userAccountControl.
            item.Data = new OperationItemDataDto
            {
                Property = "userAccountControl",
                Value = [
                    new Models.Directory.DirectoryValueDto
                    {
                        // Example: for mask 0x20, a set option gives Value 0x20 and a cleared one
                        // gives Value 0, with Mask 0x20 either way, so each item covers only its
                        // own bit.
                        Type = Models.DirectoryValueType.Integer,
                        Value = value ? mask : 0
                    }
                ],
                Mask = mask
            };
        }

        return item;
    }
}
