/*
 * Converts the account expiration date for writing by wrapping the base handler's file time in an
 * AdsLargeInteger, and turns both a clear and an update with no values into a Put of
 * AdsLargeInteger.NeverValue, leaving all other writes to the base handler.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents the handler of AccountExpirationDate (accountExpires). Dates are written as
    /// large integers; clearing the property makes the account never expire.
    /// </summary>
    internal class AccountExpirationDatePropertyValueProcessor : DateTimeLargeIntegerPropertyValueProcessor
    {
        public AccountExpirationDatePropertyValueProcessor()
            : base("accountExpires")
        { }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            // The base handler returns a boxed long from DateTime.ToFileTimeUtc, so this cast
            // unboxes it before it is wrapped in the large-integer COM value.
            return new AdsLargeInteger((long)base.ConvertToDirectoryValue(propertyValue, connection));
        }

        protected override void AddModificationToAdsObject(object[] values, ADS_PROPERTY_OPERATION_ENUM controlCode, IADs adsObject)
        {
            // A clear writes a value here instead of removing the attribute, so after a clear or
            // an empty update the attribute still holds the never value.
            if (controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR || values.Length == 0)
            {
                adsObject.Put(DirectoryAttribute, new AdsLargeInteger(AdsLargeInteger.NeverValue));
                return;
            }

            base.AddModificationToAdsObject(values, controlCode, adsObject);
        }
    }
}
