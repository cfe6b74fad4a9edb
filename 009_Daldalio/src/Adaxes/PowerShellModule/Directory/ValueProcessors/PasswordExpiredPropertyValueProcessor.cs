/*
 * Computes the password-expired bit from userAccountControl, pwdLastSet and the domain's maxPwdAge
 * rather than reading it from the account flags; searching on it is rejected. The checks run in a
 * fixed order, and the domain naming context is fetched only after the per-user tests have not
 * settled the answer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class PasswordExpiredPropertyValueProcessor : UserAccountControlPropertyValueProcessor
    {
        public PasswordExpiredPropertyValueProcessor()
            : base(ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED, false)
        {
        }

        protected override void AddDirectoryAttributes(List<string> directoryAttributes)
        {
            base.AddDirectoryAttributes(directoryAttributes);

            directoryAttributes.Add("pwdLastSet");
        }

        public override SearchFilterNode BuildSearchFilter(
            SearchFilterOperator searchFilterOperator,
            object value,
            AdsConnection connection)
        {
            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorSearchAttributeNotSupportedTemplate,
                    "PasswordExpired"));
        }

        protected override int CustomCalculateValue(
            AdmSearchResult searchResult,
            AdsConnection connection)
        {
            ADS_USER_FLAG_ENUM userAccountControl = 0;
            if (searchResult.Properties.Contains("userAccountControl"))
            {
                userAccountControl = (ADS_USER_FLAG_ENUM)searchResult.Properties["userAccountControl"].Value;
            }

            // A password marked never to expire counts as not expired, whatever pwdLastSet holds.
            if ((int)(userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
            {
                return 0;
            }

            long lastSet = 0;
            if (searchResult.Properties.Contains("pwdLastSet"))
            {
                lastSet = (long)searchResult.Properties["pwdLastSet"].Value;
            }
            // A zero or absent pwdLastSet is reported as expired before any domain lookup.
            if (lastSet == 0)
            {
                return (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED;
            }

            ADObject defaultNamingContext = FetchDefaultNamingContext(searchResult, connection);

            if (!defaultNamingContext.Properties.Contains("maxPwdAge"))
            {
                return 0;
            }

            long maxPwdAge = (long)defaultNamingContext.Properties["maxPwdAge"].Values.Value;
            // Zero and long.MinValue for maxPwdAge both mean no maximum age, as does the missing
            // attribute above.
            if (maxPwdAge == 0 || maxPwdAge == long.MinValue)
            {
                return 0;
            }

            var lastSetDateTime = DateTime.FromFileTimeUtc(lastSet);
            // maxPwdAge is a negative tick count; 42 days is -36288000000000. With that value, a
            // password set 41 days ago is not expired and one set 43 days ago is.
            var pwdAgeSpan = new TimeSpan(Math.Abs(maxPwdAge));
            if (lastSetDateTime.Add(pwdAgeSpan) < DateTime.UtcNow)
            {
                return (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED;
            }

            return 0;
        }
    }
}
