/*
 * Intercepts the userAccountControl property in the chain of property value handlers. On read it
 * fetches the extra properties UserAccountControlHelper needs, rebuilds one userAccountControl
 * value from them and drops the extras it added. On write, for user and inetOrgPerson objects, it
 * turns a single integer userAccountControl modification into modifications of
 * adm-CanNotChangePassword, pwdLastSet and userAccountControl, puts them on the object directly
 * and removes the original before the next handler runs. Every other case goes to the next handler
 * unchanged.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    [ServiceRegistration]
    public class UserAccountControlHandler : DirectoryPropertyValueHandler
    {
        public UserAccountControlHandler(IDirectoryPropertyValueHandler next)
            : base(next)
        {
        }

        public async override Task<GetPropertyValuesResultDto> GetValuesAsync(IDirectoryObject obj, ISet<string> properties)
        {
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));
            ArgumentNullException.ThrowIfNull(properties, nameof(properties));

            // Without userAccountControl in the request this handler adds nothing and just
            // delegates.
            if (!properties.Contains("userAccountControl"))
            {
                return await Next.GetValuesAsync(obj, properties);
            }

            // The returned addedProps is what RemoveProperties later strips from the result.
            var addedProps = AddMissingProperties(properties, UserAccountControlHelper.AdditionalProps);

            GetPropertyValuesResultDto result = await Next.GetValuesAsync(obj, properties);

            // The helper pulls each property it needs through this callback, which yields the
            // first fetched value of that property.
            object userAccountControl = (int)UserAccountControlHelper.LoadValueFromDto(propName =>
            {
                result.Values.TryGetFirstValue(propName, out object value);
                return value;
            });

            RemoveProperties(result.Values, addedProps);

            // The combined value replaces whatever Next returned for userAccountControl.
            result.Values["userAccountControl"] = [userAccountControl];
            return result;
        }

        public override void SetModifications(IDictionary<string, DirectoryPropertyModificationDto> modifications, IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(modifications, nameof(modifications));
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));

            string dirClass = obj.Class;
            // Only user and inetOrgPerson objects, matched case-insensitively, get the split;
            // other classes pass the raw value on.
            if (StringComparer.OrdinalIgnoreCase.Equals(dirClass, "user") || StringComparer.OrdinalIgnoreCase.Equals(dirClass, "inetOrgPerson"))
            {
                if (modifications.TryGetValue("userAccountControl", out DirectoryPropertyModificationDto modification))
                {
                    // On success the key is removed so Next does not apply the raw value again; on
                    // failure it stays for Next.
                    if (TrySetUserAccountControlModification(modification, obj))
                    {
                        modifications.Remove("userAccountControl");
                    }
                }
            }

            Next.SetModifications(modifications, obj);
        }

        private bool TrySetUserAccountControlModification(DirectoryPropertyModificationDto modification, IDirectoryObject obj)
        {
            // Anything other than exactly one integer value is left to the next handler by
            // returning false.
            if (modification.Values.Length != 1)
            {
                return false;
            }

            if (modification.PropertyType != DirectoryValueType.Integer)
            {
                return false;
            }

            ADS_USER_FLAG_ENUM flags = (ADS_USER_FLAG_ENUM)modification.Values[0];

            // A mask sent with the modification is used as the set of initially known flags.
            ADS_USER_FLAG_ENUM? initialFlags = modification.Mask.HasValue
                ? (ADS_USER_FLAG_ENUM)modification.Mask.GetValueOrDefault()
                : null;

            // Without a mask, on-premise objects fall back to a fixed set of flags; other
            // directory types keep null.
            if (initialFlags is not { } && obj.DirectoryType == Adaxes.Directory.DirectoryType.OnPremise)
            {
                initialFlags = ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE | ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD | unchecked((ADS_USER_FLAG_ENUM)0x80000000);
            }

            UserAccountControlModifications modifications = UserAccountControlHelper.GetModifications(flags, initialFlags);

            var newModifications = new List<DirectoryPropertyModificationDto>();

            if (modifications.CannotChangePasswordValue is { } cannotChangePassword)
            {
                newModifications.Add(new DirectoryPropertyModificationDto(
                    "adm-CanNotChangePassword", cannotChangePassword));
            }

            // pwdLastSet is written in three cases: the object has no current value; the new value
            // is unspecified while the current one is not; the new value is specified while the
            // current one is unspecified. For example, a specified new value over a specified
            // current value adds nothing.
            if (modifications.PwdLastSetValue is { } pwdLastSet)
            {
                var initialPwdLastSet = obj.GetPropertyValue<TimestampDto?>("pwdLastSet");
                var newPwdLastSetWin32Dto = new LargeIntegerDto(Adaxes.Adsi.AdsLargeInteger.ToInt64(pwdLastSet));

                if (initialPwdLastSet is null)
                {
                    newModifications.Add(new DirectoryPropertyModificationDto(
                        "pwdLastSet", DirectoryValueType.LargeInteger, [newPwdLastSetWin32Dto]));
                }
                else if (Adaxes.Adsi.AdsLargeInteger.IsUnspecified(pwdLastSet))
                {
                    if (initialPwdLastSet.Value.Kind != Adaxes.Models.Directory.TimestampKind.Unspecified)
                    {
                        newModifications.Add(new DirectoryPropertyModificationDto(
                            "pwdLastSet", DirectoryValueType.LargeInteger, [newPwdLastSetWin32Dto]));
                    }
                }
                else if (initialPwdLastSet.Value.Kind == Adaxes.Models.Directory.TimestampKind.Unspecified)
                {
                    newModifications.Add(new DirectoryPropertyModificationDto(
                        "pwdLastSet", DirectoryValueType.LargeInteger, [newPwdLastSetWin32Dto]));
                }
            }

            // A mask of zero means no userAccountControl bits change, so nothing is written; a
            // null mask writes the whole value without a mask.
            if (modifications.UserAccountControlValueMask is { } newUserAccountControlMask)
            {
                if (newUserAccountControlMask != 0)
                {
                    newModifications.Add(new DirectoryPropertyModificationDto(
                        "userAccountControl",
                        (int)modifications.UserAccountControlValue,
                        (int)newUserAccountControlMask));
                }
            }
            else
            {
                newModifications.Add(new DirectoryPropertyModificationDto(
                    "userAccountControl", DirectoryValueType.Integer, [(int)modifications.UserAccountControlValue]));
            }

            // All derived modifications go to the object in one call; returning true tells
            // SetModifications the original was handled.
            obj.PutModifications(newModifications);

            return true;
        }
    }
}
