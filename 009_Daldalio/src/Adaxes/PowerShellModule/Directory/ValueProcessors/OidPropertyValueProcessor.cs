/*
 * Presents an OID attribute as a read-only ADObjectIdentifier that pairs the stored OID with a
 * display name from a caller-supplied map. Converting input values, writing and searching all
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class OidPropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        private readonly IDictionary<String, String> oid2DisplayNameMap;

        public OidPropertyValueProcessor(
            IDictionary<String, String> oid2DisplayNameMap,
            string directoryAttribute)
            : base(directoryAttribute)
        {
            this.oid2DisplayNameMap = oid2DisplayNameMap;
        }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            throw new NotSupportedException();
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            string oid = (String)directoryValue;
            String displayName;
            // The TryGetValue result is ignored, so an OID missing from the map leaves displayName
            // null. The identifier is then built with a null display name, and no exception is
            // raised.
            oid2DisplayNameMap.TryGetValue(oid, out displayName);
            return new ADObjectIdentifier(oid, displayName);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            throw new NotSupportedException();
        }

        protected override object ConvertSearchFilterValue(object value, AdsConnection connection)
        {
            throw new NotSupportedException();
        }
    }
}
