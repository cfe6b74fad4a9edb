/*
 * Handles the adspath property, whose value comes from the search result's AdsPath and not from a
 * fetched attribute. The property cannot be used in a search filter.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class AdspathPropertyValueProcessor : StringPropertyValueProcessor
    {
        public AdspathPropertyValueProcessor() : base("adspath") { }

        public override ADProperty BuildADProperty(Adsi.Search.AdmSearchResult searchResult, AdsConnection connection)
        {
            // The value is the path's string form, stored under the descriptor's property name.
            return new ADProperty(PropertyDescriptor.PropertyName, searchResult.AdsPath.ToString());
        }

        protected override object ConvertSearchFilterValue(object value, AdsConnection connection)
        {
            // Any search filter on this property throws NotSupportedException naming the property.
            throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                                                          Strings.ErrorSearchAttrNotSupportTemplate,
                                                          PropertyDescriptor.PropertyName));
        }
    }
}
