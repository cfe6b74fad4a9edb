/*
 * Derives the lockout bit of the user account flags from lockoutTime and the domain's
 * lockoutDuration instead of a stored flag, and unlocks accounts when the property is set to
 * false. lockoutTime is added to the base attribute list so it is present in search results. The
 * domain naming context is fetched only when lockoutTime is positive, and searching on this
 * property is rejected.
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
    internal class LockedOutPropertyValueProcessor : UserAccountControlPropertyValueProcessor
    {
        public LockedOutPropertyValueProcessor()
            : base(ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT, false)
        {
        }

        protected override void AddDirectoryAttributes(List<string> directoryAttributes)
        {
            base.AddDirectoryAttributes(directoryAttributes);

            directoryAttributes.Add("lockoutTime");
        }

        /// <summary>
        /// Acts only on an Update of LockedOut whose new value is false; setting true or clearing
        /// the property leaves the object untouched here. Writing zero to lockoutTime is what
        /// unlocks the account.
        /// </summary>
        public override void AddModificationToAdsObject(ADEntity entity, IADs adsObject, AdsConnection connection)
        {
            if (PropertyDescriptor.PropertyName != "LockedOut")
            {
                return;
            }

            if (entity == null)
            {
                return;
            }

            ADModification modification = entity.Properties["LockedOut"] as ADModification;

            if (modification == null)
            {
                return;
            }

            if (modification.ControlCode != ADModificationControlCode.Update)
            {
                return;
            }

            if (!(bool)modification.Values.Value)
            {
                if (adsObject == null)
                {
                    return;
                }

                // Unlock user account
                adsObject.Put("lockoutTime", 0);
            }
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
                    "LockedOut"));
        }

        protected override int CustomCalculateValue(
            AdmSearchResult searchResult,
            AdsConnection connection)
        {
            long lockoutTime = 0;
            if (searchResult.Properties.Contains("lockoutTime"))
            {
                lockoutTime = Convert.ToInt64(searchResult.Properties["lockoutTime"].Value, CultureInfo.InvariantCulture);
            }

            // A zero or absent lockoutTime means the account is not locked, so no domain lookup is
            // made.
            if (lockoutTime > 0)
            {
                ADObject defaultNamingContext = FetchDefaultNamingContext(searchResult, connection);

                long lockoutDuration = 0;
                if (defaultNamingContext.Properties.Contains("lockoutDuration"))
                {
                    lockoutDuration = (long)defaultNamingContext.Properties["lockoutDuration"].Values.Value;
                }
                if (lockoutDuration == long.MinValue)
                {
                    // Locked until an administrator unlocks the account.
                    return (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT;
                }
                // lockoutDuration is stored as a negative interval in 100-nanosecond ticks, so its
                // absolute value is the span. For example, -18000000000 becomes 30 minutes.
                lockoutDuration = Math.Abs(lockoutDuration);

                DateTime unlockDateTime = DateTime.UtcNow;

                var lockoutDurationSpan = new TimeSpan(lockoutDuration);

                // lockoutTime is a FILETIME, and the account stays locked while lock time plus
                // duration lies in the future. Locked at 10:00 with a 30-minute duration, it reads
                // as locked at 10:20 and unlocked at 10:40.
                if (DateTime.FromFileTimeUtc(lockoutTime).Add(lockoutDurationSpan) > unlockDateTime)
                {
                    return (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT;
                }
            }

            return 0;
        }
    }
}
