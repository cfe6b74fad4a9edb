/*
 * Defines the contract each custom property handler follows. A handler reports the property names
 * it serves, then runs a prepare step and a perform step for reading and for writing. A helper
 * turns a search result property into a property cache entry.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    public abstract class CustomPropertyHandler
    {
        public abstract IEnumerable<string> GetPropertyNames();

        public abstract void PrepareRead(ReadPropertiesContext context);

        public abstract void ReadProperties(ReadPropertiesContext context);

        public abstract void PrepareWrite(WritePropertiesContext context);

        public abstract void WriteProperties(WritePropertiesContext context);

        /// <summary>
        /// Each value is converted by the AdsType for the property's ADSI type. The entry is built
        /// with ADS_PROPERTY_NONE, so it carries no pending operation.
        /// </summary>
        protected static AdsPropertyEntry ConvertToPropertyListEntry(AdmSearchResultProperty searchResultProperty)
        {
            if (searchResultProperty == null)
            {
                throw new ArgumentNullException(nameof(searchResultProperty));
            }

            var adsType = AdsType.GetAdsType(searchResultProperty.AdsType);
            var values = new List<object>(searchResultProperty.Values.Count);
            foreach (var value in searchResultProperty.Values)
            {
                var preparedValue = adsType.PrepareForPropertyCache(value);
                values.Add(preparedValue);
            }

            return new AdsPropertyEntry(
                searchResultProperty.Name,
                searchResultProperty.AdsType,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE,
                values.ToArray());
        }
    }
}
