/*
 * Organizational-unit entity. It adds nothing to ADObject beyond its type descriptor attribute and
 * constants naming OU properties, such as address fields, linked policy objects, managers and
 * owners. The path constructor hands the path to ADObject, which rejects null.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	[TypeDescriptor(typeof(ADOrganizationalUnitTypeDescriptor))]
	public class ADOrganizationalUnit : ADObject
	{
		public ADOrganizationalUnit()
		{ }

		public ADOrganizationalUnit(AdsPath adsPath)
			: base(adsPath)
		{ }

		internal const string CityPropertyName = "City";
		internal const string CountryPropertyName = "Country";
		internal const string LinkedGroupPolicyObjectsPropertyName = "LinkedGroupPolicyObjects";
		internal const string ManagedByPropertyName = "ManagedBy";
		internal const string ManagedByListPropertyName = "ManagedByList";
		internal const string PostalCodePropertyName = "PostalCode";
		internal const string StatePropertyName = "State";
		internal const string StreetAddressPropertyName = "StreetAddress";
		internal const string OwnersPropertyName = "Owners";
	}
}
