/*
 * Maps groupType to ADGroupCategory for on-premises directories and Azure AD. On-premises, only
 * the sign bit (int.MinValue) counts: set means Security, clear means Distribution, and writes and
 * filters touch that bit alone. Azure AD keeps the category as a small integer in
 * adm-AzureGroupType; GetAzureType and ConvertFromDirectoryValue are inverse tables. The directory
 * type comes from adm-DirectoryType when the search result has it, otherwise from the connection's
 * default naming context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
	internal class GroupCategoryPropertyValueProcessor : FlagsPropertyValueProcessor<ADGroupCategory>
	{
		public GroupCategoryPropertyValueProcessor()
			: base("groupType")
		{
		}

		protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
		{
			// A string is parsed by enum name ignoring case, so "security" gives Security; a name
			// that matches no member makes Enum.Parse throw ArgumentException.
			if (arbitraryValue.GetType() == typeof (ADGroupCategory))
				return (ADGroupCategory) arbitraryValue;

			string valueString = arbitraryValue as string;
			if (valueString != null)
				return (ADGroupCategory) Enum.Parse(typeof (ADGroupCategory), valueString, true);

			throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
				Strings.ErrorConvertToTypeTemplate, arbitraryValue.GetType().FullName, typeof (ADGroupCategory).FullName));
		}

		public override ADProperty BuildADProperty(AdmSearchResult searchResult, AdsConnection connection)
		{
			var groupTypeAttribute = FlagsDirectoryAttribute;
			// When neither attribute came back, no property is built and the caller gets null
			// rather than a default category.
			if (!searchResult.Properties.Contains(groupTypeAttribute) && !searchResult.Properties.Contains("adm-AzureGroupType"))
				return null;

			var groupTypeValue = GetMaskValueFromSearchResult(searchResult, connection);
			DirectoryType directoryType = searchResult.Properties.Contains("adm-DirectoryType")
				? (DirectoryType) searchResult.Properties["adm-DirectoryType"].Value
				: connection.DefaultNamingContext.DirectoryType;
			ADGroupCategory groupType = ConvertFromDirectoryValue(groupTypeValue, directoryType);
			return new ADProperty(PropertyDescriptor.PropertyName, new object[] { groupType });
		}

		protected override void AddDirectoryAttributes(List<string> directoryAttributes)
		{
			base.AddDirectoryAttributes(directoryAttributes);
			directoryAttributes.Add("adm-AzureGroupType");
		}

		protected override ADGroupCategory ConvertFromDirectoryValue(int directoryValue, DirectoryType directoryType)
		{
			if (directoryType == DirectoryType.AzureAD)
			{
				switch (directoryValue)
				{
					// Azure values map as 1 Microsoft365, 2 Distribution, 3 MailEnabledSecurity, 4
					// Security; anything else, including the 0 returned for a missing value, gives
					// Unknown.
					case 2:
						return ADGroupCategory.Distribution;
					case 3:
						return ADGroupCategory.MailEnabledSecurity;
					case 1:
						return ADGroupCategory.Microsoft365;
					case 4:
						return ADGroupCategory.Security;
					default:
						return ADGroupCategory.Unknown;
				}
			}

			// Example: 0x80000002, which is -2147483646 as an int, has the sign bit set and maps
			// to Security; 2 has it clear and maps to Distribution.
			bool securityGroup = (directoryValue & int.MinValue) == int.MinValue;
			return securityGroup ? ADGroupCategory.Security : ADGroupCategory.Distribution;
		}

		protected override string CreateSearchLdapFilter(string directoryAttribute, SearchFilterOperator filterOperator, ADGroupCategory propertyValue, AdsConnection connection)
		{
			// Security with Eq and Distribution with Ne keep the bit test; every other pairing
			// negates it, so Security with Ne matches groups without the bit.
			string bitAnd = FilterBuilder.CreateBitAndMatch(directoryAttribute, int.MinValue);
			if ((propertyValue == ADGroupCategory.Security && filterOperator == SearchFilterOperator.Eq) ||
				(propertyValue == ADGroupCategory.Distribution && filterOperator == SearchFilterOperator.Ne))
				return bitAnd;

			return FilterBuilder.CreateNegation(bitAnd);
		}

		protected override MaskDirectoryValueModification GetDirectoryValueModification(ADGroupCategory propertyValue)
		{
			// The mask covers only the sign bit; Security supplies that bit as the new value, and
			// any other category supplies 0.
			var groupType = propertyValue == ADGroupCategory.Security ? int.MinValue : 0;
			return new MaskDirectoryValueModification(int.MinValue, groupType);
		}

		protected override void AddValueToPropertyList(string directoryAttributeName, ADGroupCategory propertyValue,
			ADS_PROPERTY_OPERATION_ENUM controlCode, IADsPropertyList adsPropertyList, DirectoryType directoryType)
		{
			// For Azure AD the category is written to adm-AzureGroupType as an integer, and the
			// passed attribute name goes unused.
			if (directoryType == DirectoryType.AzureAD)
			{
				int valueInt = GetAzureType(propertyValue);
				var property = AdsiUtils.CreatePropertyEntry("adm-AzureGroupType",
					controlCode, ADSTYPEENUM.ADSTYPE_INTEGER, valueInt);
				adsPropertyList.PutPropertyItem(property);
				return;
			}

			base.AddValueToPropertyList(directoryAttributeName, propertyValue, controlCode, adsPropertyList, directoryType);
		}

		protected override int GetMaskValueFromSearchResult(AdmSearchResult searchResult, AdsConnection connection)
		{
			DirectoryType directoryType;
			if (searchResult.Properties.Contains("adm-DirectoryType"))
				directoryType = (DirectoryType) searchResult.Properties["adm-DirectoryType"].Value;
			else
				directoryType = connection.DefaultNamingContext.DirectoryType;

			string propertyName;
			if (directoryType == DirectoryType.AzureAD)
				propertyName = "adm-AzureGroupType";
			else
				propertyName = FlagsDirectoryAttribute;

			// A missing or null value gives 0, which reads as Distribution on-premises and as
			// Unknown in Azure AD.
			if (!searchResult.Properties.Contains(propertyName))
				return 0;

			object directoryValue = searchResult.Properties[propertyName].Value;
			if (directoryValue == null)
				return 0;

			return (int) directoryValue;
		}

		private static int GetAzureType(ADGroupCategory propertyValue)
		{
			switch (propertyValue)
			{
				case ADGroupCategory.Distribution:
					return 2;
				case ADGroupCategory.MailEnabledSecurity:
					return 3;
				case ADGroupCategory.Microsoft365:
					return 1;
				case ADGroupCategory.Security:
					return 4;
				default:
					// Unknown and any unlisted category map to 0, which ConvertFromDirectoryValue
					// reads back as Unknown.
					return 0;
			}
		}
	}
}
