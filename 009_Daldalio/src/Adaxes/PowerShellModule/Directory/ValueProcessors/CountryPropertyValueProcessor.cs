/*
 * Writes the c attribute and keeps co and countryCode in step with it whenever the entity holds a
 * modification for the property. The value is upper-cased first. An empty value clears c and co
 * and sets countryCode to 0. A non-empty value writes c, a numeric countryCode from the code map,
 * and a localized name in co. countryCode is never touched when the default naming context is
 * Azure AD.
 */
using System;
using System.DirectoryServices;
using System.Globalization;
using System.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
	internal class CountryPropertyValueProcessor : StringPropertyValueProcessor
	{
		public CountryPropertyValueProcessor()
			: base("c")
		{
		}

		public override void AddModificationToAdsObject(ADEntity entity, IADs adsObject, AdsConnection connection)
		{
			var propertyModification = entity.Properties[this.PropertyDescriptor.PropertyName] as ADModification;
			// Only an ADModification entry triggers writes; any other kind of property value
			// leaves the object unchanged.
			if (propertyModification == null)
				return;

			var controlCode = GetControlCode(propertyModification);

			string countryCode3 = ((string) propertyModification.Values.Value)?.ToUpperInvariant();
			if (string.IsNullOrEmpty(countryCode3))
			{
				AddModificationToAdsObject(null, controlCode, adsObject);
				adsObject.PutEx(controlCode, "co", null);

				// The zero countryCode is written with an update operation rather than the
				// modification's control code.
				if (connection.DefaultNamingContext.DirectoryType != Adaxes.Directory.DirectoryType.AzureAD)
					adsObject.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
						"countryCode", new object[] { 0 });
			}
			else
			{
				AddModificationToAdsObject(new object[] { countryCode3 }, controlCode, adsObject);

				if (connection.DefaultNamingContext.DirectoryType != Adaxes.Directory.DirectoryType.AzureAD)
				{
					int countryCode;
					// An unknown three-letter code still gets written, with 0 as its numeric code.
					if (!CountryCodeMap.Instance.IsoNameToCountryCode(countryCode3, out countryCode))
						countryCode = 0;

					adsObject.PutEx(controlCode, "countryCode", new object[] { countryCode });
				}

				// When the Countries resource has no entry for the current culture, the code
				// itself becomes the co value.
				string countryName = countryResourceManager.GetString(countryCode3, CultureInfo.CurrentCulture) ?? countryCode3;
				adsObject.PutEx(controlCode, "co", new object[] { countryName });
			}
		}

		private static readonly ResourceManager countryResourceManager =
			new ResourceManager("Daldalio.Adaxes.PowerShellModule.Resources.Countries", typeof (CountryPropertyValueProcessor).Assembly);
	}
}
