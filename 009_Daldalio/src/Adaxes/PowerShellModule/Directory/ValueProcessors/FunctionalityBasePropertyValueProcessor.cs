/*
 * Base class for read-only processors of integer-valued functionality attributes. It requests one
 * directory attribute and reads it from the search result as a string. The string is parsed with
 * the invariant culture, and the number is passed to the derived ConvertToPropertyValue; null is
 * passed when the attribute is absent. Writing values, converting arbitrary input and building
 * search filters all throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
	internal abstract class FunctionalityBasePropertyValueProcessor : PropertyValueProcessor
	{
		protected FunctionalityBasePropertyValueProcessor(string directoryAttribute)
		{
			this.directoryAttribute = directoryAttribute;
		}

		protected override void AddDirectoryAttributes(List<string> directoryAttributes)
		{
			directoryAttributes.Add(this.directoryAttribute);
		}

		public override void AddModificationToAdsObject(ADEntity entity, IADs adsObject, AdsConnection connection)
		{
			throw new NotSupportedException();
		}

		public override ADProperty BuildADProperty(AdmSearchResult searchResult, AdsConnection connection)
		{
			string directoryValue = null;
			if (searchResult.Properties.Contains(this.directoryAttribute))
				directoryValue = (string) searchResult.Properties[this.directoryAttribute].Value;

			object propertyValue;
			// A value that is present but null is handled the same as a missing attribute.
			if (directoryValue == null)
				propertyValue = ConvertToPropertyValue(null);
			else
			{
				int intDirectoryValue = int.Parse(directoryValue, CultureInfo.InvariantCulture);
				propertyValue = ConvertToPropertyValue(intDirectoryValue);
			}

			return new ADProperty(PropertyDescriptor.PropertyName, propertyValue);
		}

		protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
		{
			throw new NotSupportedException();
		}

		protected abstract object ConvertToPropertyValue(int? intPropertyValue);

		public override SearchFilterNode BuildSearchFilter(SearchFilterOperator searchFilterOperator, object value, AdsConnection connection)
		{
			throw new NotSupportedException();
		}

		private readonly string directoryAttribute;
	}
}
