/*
 * Maps the user account control directory attribute to and from one integer that also carries two
 * extra flags. The cannot-change-password bit is stored in AdmCanNotChangePassword, and a
 * must-change-password bit is stored through pwdLastSet. LoadValues merges the three attributes
 * that AddRequiredProperties asks for into one integer. SaveValues splits an incoming integer and
 * optional mask back into writes on those attributes, and removes each separately stored bit from
 * both value and mask before the remaining bits are written.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory {
    [ServiceRegistration(typeof(IDirectoryPropertyCustomPersister))]
    public class UserAccountControlPropertyCustomPersister : DirectoryPropertyCustomPersister {
        /// <summary>
        /// The sign bit of int, cast to the flag enum; unchecked is needed because int.MinValue is
        /// negative.
        /// </summary>
        private const ADS_USER_FLAG_ENUM MustChangePasswordFlag = unchecked((ADS_USER_FLAG_ENUM)int.MinValue);

        public override string PropertyName
        {
            get { return AttributeNames.UserAccountControl; }
        }
        /// <summary>
        /// These are exactly the attributes LoadValues reads, so they must be fetched before it
        /// runs.
        /// </summary>
        public override void AddRequiredProperties(HashSet<string> container) {

            if (container == null) {
                throw new ArgumentNullException("container");
            }

            container.Add(AttributeNames.UserAccountControl);
            container.Add(AttributeNames.AdmCanNotChangePassword);
            container.Add(AttributeNames.PwdLastSet);
        }

        public override object[] LoadValues(IAdmPropertyList propertyList) {

            if (propertyList == null) {
                throw new ArgumentNullException("propertyList");
            }

            ADS_USER_FLAG_ENUM userAccountControl = (ADS_USER_FLAG_ENUM)GetPropertyValue<int>(propertyList, AttributeNames.UserAccountControl);

            IADsLargeInteger pwdLastSet = GetPropertyValue<IADsLargeInteger>(propertyList, AttributeNames.PwdLastSet);
            bool pwdLastSetIsUnspecified = (pwdLastSet != null) && AdsLargeInteger.IsUnspecified(pwdLastSet);
            bool doNotExpirePassword = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == 0;

            // The must-change bit is reported only when pwdLastSet is present and counts as
            // unspecified and the don't-expire-password flag is clear; a missing pwdLastSet never
            // sets it.
            if (pwdLastSetIsUnspecified && doNotExpirePassword) {
                userAccountControl |= MustChangePasswordFlag;
            }

            if (GetPropertyValue<bool>(propertyList, AttributeNames.AdmCanNotChangePassword)) {
                userAccountControl |= ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
            }

            return new object[] { (int)userAccountControl };
        }

        public override void SaveValues(DirectoryPropertyModification modification, IAdmTop admTop) {

            if (modification == null) {
                throw new ArgumentNullException("modification");
            }

            if (admTop == null) {
                throw new ArgumentNullException("admTop");
            }

            // An empty value list clears the attribute and skips all flag handling.
            if (modification.Values.Length == 0)
            {
                admTop.Put(AttributeNames.UserAccountControl, null);
                return;
            }

            ADS_USER_FLAG_ENUM userAccountControl = (ADS_USER_FLAG_ENUM)modification.Values[0];
            ADS_USER_FLAG_ENUM? mask = (ADS_USER_FLAG_ENUM?)modification.Mask;

            // With no mask on an on-premise directory, only the disable, don't-expire and
            // must-change bits are treated as changed, so the can't-change block below is skipped.
            if (mask == null && admTop.DirectoryType == DirectoryType.OnPremise) {
                mask = ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE | ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD | MustChangePasswordFlag;
            }

            // The can't-change bit goes to its own attribute and is stripped from value and mask,
            // so it never reaches userAccountControl itself.
            if (mask == null || (mask & ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != 0) {
                bool canNotChangePassword = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != 0;
                admTop.Put(AttributeNames.AdmCanNotChangePassword, canNotChangePassword);

                if (mask != null) {
                    mask = mask & ~ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
                }

                userAccountControl = userAccountControl & ~ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE;
            }

            // The must-change bit is turned into a pwdLastSet write and likewise stripped from
            // value and mask.
            if (mask == null || (mask & MustChangePasswordFlag) != 0) {
                bool mustChangePwd = (userAccountControl & MustChangePasswordFlag) != 0;
                PutPwdLastSetForMustChangePassword(mustChangePwd, admTop);

                if (mask != null) {
                    mask = mask & ~MustChangePasswordFlag;
                }

                userAccountControl &= ~MustChangePasswordFlag;
            }

            // A mask emptied above leaves nothing for userAccountControl: mask =
            // MustChangePasswordFlag becomes 0, so only pwdLastSet changes. With no mask the whole
            // value is written; otherwise the mask limits which bits apply.
            if (mask == null || mask != 0)
            {
                admTop.Put(AttributeNames.UserAccountControl, (int)userAccountControl);

                if (mask != null) {
                    ((IAdmPropertyList)admTop).PutPropertyItemMask(AttributeNames.UserAccountControl, (int)mask);
                }
            }
        }

        /// <summary>
        /// Writes 0 for must-change, otherwise the (-1, -1) large integer. It writes only when
        /// pwdLastSet is absent or its unspecified state disagrees with the request, so a value
        /// that already matches is kept.
        /// </summary>
        private static void PutPwdLastSetForMustChangePassword(bool mustChangePwdValue, IAdmTop admTop) {

            IADsLargeInteger pwdLastSet = admTop.GetPropertyValue<IADsLargeInteger>(AttributeNames.PwdLastSet);
            
            AdsLargeInteger putPwdValue = mustChangePwdValue
                ? new AdsLargeInteger(0L)
                : new AdsLargeInteger(-1, -1);

            if (pwdLastSet == null) {
                admTop.Put(AttributeNames.PwdLastSet, putPwdValue);
            }
            else {
                if (mustChangePwdValue) {
                    if (!AdsLargeInteger.IsUnspecified(pwdLastSet)) {
                        admTop.Put(AttributeNames.PwdLastSet, putPwdValue);
                    }
                }
                else {
                    if (AdsLargeInteger.IsUnspecified(pwdLastSet)) {
                        admTop.Put(AttributeNames.PwdLastSet, putPwdValue);
                    }
                }
            }
        }
    }
}
