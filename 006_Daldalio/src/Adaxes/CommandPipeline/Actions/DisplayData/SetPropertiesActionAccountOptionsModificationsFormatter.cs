/*
 * Formats a set-properties action whose only properties are userAccountControl,
 * adm-CanNotChangePassword and pwdLastSet as a list of account option changes. CanFormat decides
 * whether an action qualifies. BuildDisplayData then collects two masks: setFlags for the new
 * option values and resetFlags for the options being changed. It hands them to an account-options
 * formatter, or builds a single enable or disable item when the disable bit is the only change. A
 * pwdLastSet change is carried in the top bit of the same flag word, so all three properties flow
 * through one pair of masks.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils.DisplayData;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal class SetPropertiesActionAccountOptionsModificationsFormatter
    : SetPropertiesActionFormatter
{
    /// <summary>
    /// int.MinValue casts to 0x80000000, the highest bit, which this class uses to mark a
    /// pwdLastSet change inside the user flags.
    /// </summary>
    private const ADS_USER_FLAG_ENUM MustChangePasswordFlag = unchecked((ADS_USER_FLAG_ENUM)int.MinValue);

    /// <summary>
    /// Returns true only when the action has properties, at least one option bit is marked as
    /// changed, and the number of handled entries equals the list's property count; any other
    /// property in the list makes it return false.
    /// </summary>
    public override bool CanFormat(SetPropertiesAction action,
        IAdmObject obj)
    {
        if (((IADsPropertyList)action.PropertyList).PropertyCount == 0)
        {
            return false;
        }

        int enties = 0;
        UserAccountControlFlags flags = new UserAccountControlFlags(0);

        if (action.AdmPropertyList.ContainsEntry("userAccountControl"))
        {
            IADsPropertyEntry userAccountControlEntry = action.AdmPropertyList.GetEntryWithoutCloning("userAccountControl");
            if ((userAccountControlEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
                userAccountControlEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND) &&
                AdsPropertyEntry.TryExtractValue(userAccountControlEntry, out int userAccountControl))
            {
                var currentAccountOptions = (ADS_USER_FLAG_ENUM)userAccountControl;
                if (action.AdmPropertyList.ContainsMask("userAccountControl"))
                {
                    flags = new UserAccountControlFlags(
                        (ADS_USER_FLAG_ENUM)action.AdmPropertyList.GetPropertyItemMask("userAccountControl"));
                }
                else
                {
                    // Without a stored mask, ~x ^ x sets every bit, so every option counts as
                    // changed and flags becomes non-zero.
                    var oldAccountOptions = ~currentAccountOptions;
                    flags = new UserAccountControlFlags(oldAccountOptions ^ currentAccountOptions);
                }
            }
            // The entry counts as handled even when its operation or value does not qualify, so on
            // its own it never makes the count check fail.
            ++enties;
        }

        if (action.AdmPropertyList.ContainsEntry("adm-CanNotChangePassword"))
        {
            IADsPropertyEntry canNotChangePassword = action.AdmPropertyList.GetEntryWithoutCloning("adm-CanNotChangePassword");
            if (canNotChangePassword.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
                AdsPropertyEntry.TryExtractValue(canNotChangePassword, out bool value))
            {
                flags = flags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
            }
            ++enties;
        }

        if (action.AdmPropertyList.ContainsEntry("pwdLastSet"))
        {
            IADsPropertyEntry passwordLastSet = action.AdmPropertyList.GetEntryWithoutCloning("pwdLastSet");
            if (passwordLastSet.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
                AdsPropertyEntry.TryExtractValue(passwordLastSet, out IADsLargeInteger largeIntegerValue))
            {
                var longValue = AdsLargeInteger.ToInt64(largeIntegerValue);
                bool? requiredPasswordChange = null;
                // Only 0 (password must change) and -1 (no change required) mark the pwdLastSet
                // bit; any other value leaves flags unchanged.
                if (longValue == 0)
                {
                    requiredPasswordChange = true;
                }
                else if (longValue == -1)
                {
                    requiredPasswordChange = false;
                }
                if (requiredPasswordChange.HasValue)
                {
                    flags = flags.Or(MustChangePasswordFlag);
                }
            }
            ++enties;
        }

        if (flags.Flags == 0)
        {
            return false;
        }

        if (action.AdmPropertyList.PropertyCount != enties)
        {
            return false;
        }

        return true;
    }

    public override bool CanOperationNameContainAdditionalData()
    {
        return true;
    }

    public override void BuildDisplayData(SetPropertiesAction action,
        BuildDisplayDataContext context)
    {
        // A bit is on in setFlags when the new value turns it on, and on in resetFlags when it is
        // part of the change.
        UserAccountControlFlags setFlags = new UserAccountControlFlags(0);
        UserAccountControlFlags resetFlags = new UserAccountControlFlags(0);

        if (action.AdmPropertyList.ContainsEntry("userAccountControl"))
        {
            IADsPropertyEntry userAccountControlEntry = action.AdmPropertyList.GetEntryWithoutCloning("userAccountControl");
            if ((userAccountControlEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
                userAccountControlEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND) &&
                AdsPropertyEntry.TryExtractValue(userAccountControlEntry, out int userAccountControl))
            {
                var currentAccountOptions = (ADS_USER_FLAG_ENUM)userAccountControl;
                setFlags = setFlags.Or(currentAccountOptions);

                if (action.AdmPropertyList.ContainsMask("userAccountControl"))
                {
                    resetFlags = new UserAccountControlFlags(
                        (ADS_USER_FLAG_ENUM)action.AdmPropertyList.GetPropertyItemMask("userAccountControl"));
                }
                else
                {
                    // With a stored mask, the changed bits are read directly. Otherwise the
                    // target's current userAccountControl is XORed with the new value: old 0x200
                    // and new 0x202 give 0x2, the disable bit alone. Without a target object,
                    // every bit is treated as changed.
                    var oldAccountOptions = context.TargetObject != null
                        ? (ADS_USER_FLAG_ENUM)AdsiHelper.GetAttributeValue<int>(context.TargetObject, "userAccountControl", 0, false)
                        : ~currentAccountOptions;
                    resetFlags = new UserAccountControlFlags(oldAccountOptions ^ currentAccountOptions);
                }
            }
        }

        if (action.AdmPropertyList.ContainsEntry("adm-CanNotChangePassword") &&
           action.AdmPropertyList.GetEntryWithoutCloning("adm-CanNotChangePassword") is { ControlCode: ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE } canNotChangePassword &&
            AdsPropertyEntry.TryExtractValue(canNotChangePassword, out bool value))
        {
            // The checkbox value sets or clears the bit in setFlags, and the bit always goes into
            // resetFlags, so the option counts as changed either way.
            if (value)
            {
                setFlags = setFlags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
            }
            else
            {
                setFlags = setFlags.Reset(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
            }
            resetFlags = resetFlags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
        }

        if (action.AdmPropertyList.ContainsEntry("pwdLastSet") &&
            action.AdmPropertyList.GetEntryWithoutCloning("pwdLastSet") is { ControlCode: ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE } passwordLastSet &&
            AdsPropertyEntry.TryExtractValue(passwordLastSet, out IADsLargeInteger largeIntegerValue))
        {
            var longValue = AdsLargeInteger.ToInt64(largeIntegerValue);
            bool? requiredPasswordChange = null;
            if (longValue == 0)
            {
                requiredPasswordChange = true;
            }
            else if (longValue == -1)
            {
                requiredPasswordChange = false;
            }
            // As in CanFormat, only 0 and -1 are recognised; 0 sets the must-change bit, -1 clears
            // it, and in both cases the bit joins resetFlags.
            if (requiredPasswordChange.HasValue)
            {
                if (requiredPasswordChange.Value)
                {
                    setFlags = setFlags.Or(MustChangePasswordFlag);
                }
                else
                {
                    setFlags = setFlags.Reset(MustChangePasswordFlag);
                }
                resetFlags = resetFlags.Or(MustChangePasswordFlag);
            }
        }

        var itemGroupBuilder = context.ResultBuilder.CreateItemGroup(null);

        // When the disable bit is the only changed option, as in the 0x200 to 0x202 example, a
        // single item is built; it uses the enable template when setFlags lacks the disable bit.
        if (resetFlags.Flags == (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)
        {
            var item = SetPropertiesActionFormatter.CreateItem(
                GetDisableAccountTemplate(false, !setFlags.AccountDisable),
                "userAccountControl", setFlags.AccountDisable, (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, context);
            itemGroupBuilder.AddItem(item);
        }
        else
        {
            // For any other combination, the account-options formatter builds the items from both
            // masks, in lower case.
            var valueFormatter = AccountOptionsValueFormatter.Create(AccountOptionsValueFormatMode.ModifyObject, context);

            foreach (var newItem in valueFormatter.CreateItems(setFlags, resetFlags, CapitalizeMode.LowerCase))
            {
                itemGroupBuilder.AddItem(newItem);
            }
        }

        if (!itemGroupBuilder.IsEmpty())
        {
            itemGroupBuilder.AddFirstToParent();
        }

        string template;

        // Without object-type format, the primary text names the target object; with it, a fixed
        // modify-account-options text is used. In single-line mode with detail items present, " -
        // " is appended so the details follow on the same line.
        if (!context.ObjTypeFormat)
        {
            template = string.Format(null, ActionNameTemplates.UpdatePropertiesCapitalized,
                context.GetTargetObjectDisplayName());
        }
        else
        {
            template = ActionNameTemplates.ModifyAccountOptionsCapitalized;
        }

        if (context.SingleLineFormat && context.ResultBuilder.IsDetailItemsSpecified)
        {
            template = string.Format(null, "{0} - ", template);
        }

        context.ResultBuilder.SetPrimaryItem(template, null);
    }

    /// <summary>
    /// Chooses among four templates by capitalization and direction, with enable true selecting the
    /// enable text; in this file it is only called with isCapitalized false.
    /// </summary>
    private static string GetDisableAccountTemplate(bool isCapitalized, bool enable)
    {
        if (isCapitalized)
        {
            if (!enable)
            {
                return ActionNameTemplates.UserAccountDisablePresentSpecificCapitalized;
            }
            else
            {
                return ActionNameTemplates.UserAccountEnablePresentSpecificCapitalized;
            }
        }
        else
        {
            if (!enable)
            {
                return ActionNameTemplates.UserAccountDisablePresentSpecific;
            }
            else
            {
                return ActionNameTemplates.UserAccountEnablePresentSpecific;
            }
        }
    }
}
