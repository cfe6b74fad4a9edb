/*
 * Turns a userAccountControl value stored as a decimal string into a bracketed list of readable
 * flag names, for display in a property editor. ConvertValueToDisplayString first checks the text
 * with CanConvert and then parses it with ConvertToEnum. It names each known flag found in the
 * value, and shows any bits left over in hex.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UserAccountControl
{
    internal static class Helper
    {
        /// <summary>
        /// Only flags listed here get a name. Any other set bit ends up in the hex remainder of the
        /// display string.
        /// </summary>
        private static readonly Dictionary<ADS_USER_FLAG_ENUM, string> flagNames = new Dictionary<ADS_USER_FLAG_ENUM, string>
        {
            { ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED, "ChangePasswordAtLogon" },
            { ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE, "CannotChangePassword" },
            { ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, "PasswordNeverExpires" },
            { ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED, "AllowReversiblePasswordEncryption" },
            { ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, "Disabled" },
            { ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED, "SmartcardLogonRequired" },
            { ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION, "TrustedForDelegation" },
            { ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED, "AccountNotDelegated" },
            { ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY, "UseDesEncryptionTypes" },
            { ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH, "DontRequireKerberosPreAuth" },
            { ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT, "WorkstationTrustAccount" },
            { ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT, "ServerTrustAccount" },
            { ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT, "MSNLogonAccount" },
            { ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT, "PartialSecretsAccount" },
        };

        /// <summary>
        /// Empty or null text counts as convertible, so callers treat a blank value as valid.
        /// NumberStyles.Any accepts signs, thousands separators and currency symbols, but not hex
        /// text.
        /// </summary>
        internal static bool CanConvert(string data)
        {
            if (string.IsNullOrEmpty(data)) return true;

            if (int.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out var outValue))
            {
                return true;
            }

            return false;
        }

        internal static string ConvertValueToDisplayString(string data)
        {
            if (string.IsNullOrEmpty(data)) return string.Empty;

            if (!CanConvert(data)) return data;

            var flag = ConvertToEnum(data);

            var resultValues = new List<string>();
            // Ascending numeric order keeps the list of names in the same order whatever the
            // dictionary order is.
            foreach (var i in flagNames.Keys.Select(i => i).OrderBy(i => i).ToArray())
            {
                if (flag.Has(i))
                {
                    resultValues.Add(flagNames[i]);
                    // Clearing each named bit leaves only unnamed bits in flag for the remainder
                    // check.
                    flag &= ~i;
                }
            }

            var resultString = "[" + string.Join(", ", resultValues.ToArray());
            // For example, "514" (0x202) names Disabled (0x2) and leaves 0x200, giving "[Disabled
            // ??? (0x200)]".
            if (flag > 0)
            {
                resultString += " ??? (0x" + ((int)flag).ToString("X", CultureInfo.InvariantCulture) + ")";
            }

            resultString += "]";

            return resultString;
        }

        internal static ADS_USER_FLAG_ENUM ConvertToEnum(string data)
        {
            // Text that fails to parse becomes 0, which has no flags set.
            if (!int.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out var val))
            {
                val = 0;
            }

            return (ADS_USER_FLAG_ENUM) val;
        }
    }
}
