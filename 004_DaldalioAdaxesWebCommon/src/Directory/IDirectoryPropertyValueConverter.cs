/*
 * Converts property types and values between ADSI form and DirectoryPropertyType form, in both
 * directions. The value methods also receive the property name, and each has a single-value and an
 * array version.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IDirectoryPropertyValueConverter
    {
        DirectoryPropertyType FromAdsType(ADSTYPEENUM adsType);

        ADSTYPEENUM ToAdsType(DirectoryPropertyType propertyType);
        
        object[] FromAdsiValues(string propertyName, ADSTYPEENUM adsType, object[] values);

        object FromAdsiValue(string propertyName, ADSTYPEENUM adsType, object value);

        object ToAdsiValue(string propertyName, DirectoryPropertyType propertyType, object value);

        object[] ToAdsiValues(string propertyName, DirectoryPropertyType propertyType, object[] values);
    }
}
