using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Helper class for working with user account control value
    /// </summary>
    public static class UserAccountControlHelper
    {
        /// <summary>
        /// Gets the user account control value and its mask from the modified user
        /// </summary>
        /// <param name="value">The user account control value</param>
        /// <param name="mask">The user account control mask</param>
        /// <returns>The instance of the <see cref="UserAccountControlModifications"/> class</returns>
        public static UserAccountControlModifications GetModifications(ADS_USER_FLAG_ENUM value, ADS_USER_FLAG_ENUM? mask)
        {
            // A null mask means the value covers every flag; otherwise only the flags in the mask
            // are being changed.
            var userAccountControlModifications = new UserAccountControlModifications
            {
                UserAccountControlValue = value,
                UserAccountControlValueMask = mask
            };

            // Do not allow password changing
            if (userAccountControlModifications.IsFlagBeingModified(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE))
            {
                // "Cannot change password" is carried separately and then taken out of the flags
                // written to userAccountControl.
                userAccountControlModifications.CannotChangePasswordValue =
                    userAccountControlModifications.IsFlagSet(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                userAccountControlModifications.ResetModification(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
            }

            // Must change password at next logon
            if (userAccountControlModifications.IsFlagBeingModified(ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON))
            {
                // Setting "must change at next logon" writes pwdLastSet as a default
                // AdsLargeInteger. It also clears "password never expires", since that flag would
                // stop this setting from being detected when the value is read back.
                if (userAccountControlModifications.IsFlagSet(ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON))
                {
                    userAccountControlModifications.PwdLastSetValue = new AdsLargeInteger();
                    userAccountControlModifications.ResetFlags(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);
                }
                else
                {
                    // Clearing the setting writes pwdLastSet with both 32-bit halves set to all
                    // ones (-1 as a 64-bit value).
                    userAccountControlModifications.PwdLastSetValue = new AdsLargeInteger(unchecked((int)0xFFFFFFFF), unchecked((int)0xFFFFFFFF));
                }

                // Remove virtual flag
                userAccountControlModifications.ResetModification(ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON);
            }
            return userAccountControlModifications;
        }

        /// <summary>
        /// The reverse of GetModifications: it turns pwdLastSet and adm-CanNotChangePassword back
        /// into the flags in the returned value.
        /// </summary>
        public static ADS_USER_FLAG_ENUM LoadValue(IADsPropertyList propertyList)
        {
            ExceptionHelper.ThrowIfNull(propertyList, "propertyList");

            var value = (ADS_USER_FLAG_ENUM)propertyList.GetPropertyValue<int>("userAccountControl");

            var pwdLastSetValueContainer = propertyList.GetPropertyValue<IADsLargeInteger>("pwdLastSet");
            // A missing or unspecified pwdLastSet is read as "must change" only when "password
            // never expires" is clear. This matches the clearing done in GetModifications.
            bool isUnspecified = (pwdLastSetValueContainer == null || AdsLargeInteger.IsUnspecified(pwdLastSetValueContainer));
            bool isPasswordExpired = ((value & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == 0);
            if (isUnspecified && isPasswordExpired)
            {
                value |= ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON;
            }

            if (propertyList.GetPropertyValue<bool>("adm-CanNotChangePassword"))
            {
                value |= ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
            }

            return value;
        }
        
        /// <summary>
        /// The same rules as LoadValue, taken from a lookup by property name. Missing values count
        /// as 0 for the flags, an unspecified timestamp, or false.
        /// </summary>
        public static ADS_USER_FLAG_ENUM LoadValueFromDto(System.Func<string, object> valueProvider)
        {
            ExceptionHelper.ThrowIfNull(valueProvider, nameof(valueProvider));

            var value = (ADS_USER_FLAG_ENUM)((int?)valueProvider("userAccountControl")).GetValueOrDefault();

            TimestampDto pwdLastSetValueContainer = ((TimestampDto?)valueProvider("pwdLastSet")).GetValueOrDefault(new TimestampDto(TimestampKind.Unspecified));
            bool isUnspecified = pwdLastSetValueContainer.Kind == TimestampKind.Unspecified;
            bool isPasswordExpired = (value & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == 0;
            if (isUnspecified && isPasswordExpired)
            {
                value |= ADS_USER_FLAG_ENUM.ADAXES_UF_MUST_CHANGE_PASSWD_AT_LOGON;
            }

            if (((bool?)valueProvider("adm-CanNotChangePassword")).GetValueOrDefault())
            {
                value |= ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
            }

            return value;
        }

        /// <summary>
        /// Properties that must be loaded along with userAccountControl for LoadValue and
        /// LoadValueFromDto.
        /// </summary>
        public static IReadOnlyList<string> AdditionalProps = new[] { "adm-CanNotChangePassword", "pwdLastSet" };
    }

    /// <summary>
    /// Class represents modifications of the user account control value
    /// </summary>
    public class UserAccountControlModifications
    {
        /// <summary>
        /// Gets or sets the user account control value
        /// </summary>
        public ADS_USER_FLAG_ENUM UserAccountControlValue { get; set; }

        /// <summary>
        /// Gets or sets the user account control mask
        /// </summary>
        public ADS_USER_FLAG_ENUM? UserAccountControlValueMask { get; set; }

        /// <summary>
        /// Gets or sets the pwd last set value
        /// </summary>
        public AdsLargeInteger PwdLastSetValue { get; set; }

        /// <summary>
        /// Gets or sets the value of the Cannot change password flag
        /// </summary>
        public bool? CannotChangePasswordValue { get; set; }

        /// <summary>
        /// Checks if the user account control flag is set
        /// </summary>
        /// <param name="flag">The user account control flag</param>
        /// <returns><see langword="true"/> if the flag is set, otherwise - <see langword="false"/></returns>
        public bool IsFlagSet(ADS_USER_FLAG_ENUM flag)
        {
            return (UserAccountControlValue & flag) == flag;
        }

        /// <summary>
        /// Checks if the user account control flag is being modified
        /// </summary>
        /// <param name="flag">The user account control flag</param>
        /// <returns><see langword="true"/> if the flag is being modified, otherwise - <see langword="false"/></returns>
        public bool IsFlagBeingModified(ADS_USER_FLAG_ENUM flag)
        {
            if (UserAccountControlValueMask == null)
            {
                // value was set for all flags
                return true;
            }

            return (UserAccountControlValueMask.Value & flag) == flag;
        }

        /// <summary>
        /// Reset the flags
        /// </summary>
        /// <param name="flags">The user account control flags</param>
        public void ResetFlags(ADS_USER_FLAG_ENUM flags)
        {
            ADS_USER_FLAG_ENUM resettedFlags = UserAccountControlValue & flags;

            // checks are set the flags
            if ((int)resettedFlags == 0)
            {
                return;
            }

            UserAccountControlValue = UserAccountControlValue & ~flags;

            // if the flags are set, they are being modified.
            if (UserAccountControlValueMask != null)
            {
                UserAccountControlValueMask = UserAccountControlValueMask.Value | resettedFlags;
            }
        }

        /// <summary>
        /// Resets the modification status of the user account control flags
        /// </summary>
        /// <param name="flags">The user account control flags</param>
        public void ResetModification(ADS_USER_FLAG_ENUM flags)
        {
            // Clears the flags and drops them from the mask. By De Morgan, ~(~mask | flags) equals
            // mask & ~flags. With a null mask only the value changes, so the flags are written as
            // cleared.
            UserAccountControlValue = UserAccountControlValue & ~flags;
            if (UserAccountControlValueMask != null)
            {
                UserAccountControlValueMask = ~(~UserAccountControlValueMask.Value | flags);
            }
        }
    }
}
