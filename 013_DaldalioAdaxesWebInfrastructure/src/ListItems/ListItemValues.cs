/*
 * Holds one list item's column values in a search-result property collection and answers the "dn"
 * column from an optional ADS path instead of that collection. Reads return null for columns that
 * are absent. Writes replace any property of the same name with a new one whose ADS type comes
 * from the first value. The single-value setter goes through the multi-value setter, so both
 * follow the same replace-then-add steps. The parameterless constructor starts with an empty
 * collection and no path, so "dn" reads as null there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems
{
    using Core.ListItems;
    using Core.Utils.DI;

    [ServiceRegistration(typeof(IListItemValues))]
    public class ListItemValues : IListItemValues
    {
        /// <summary>
        /// The setters change this collection in place, so a caller that passed it to the
        /// constructor sees the changes.
        /// </summary>
        private readonly AdmSearchResultPropertyCollection properties;
        /// <summary>
        /// May be null. It is read only for the "dn" column.
        /// </summary>
        private readonly AdsPath adsPath;

        public ListItemValues()
            : this(new AdmSearchResultPropertyCollection(), null)
        {
        }

        public ListItemValues(AdmSearchResultPropertyCollection properties, AdsPath adsPath)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            this.properties = properties;
            this.adsPath = adsPath;
        }

        public object GetColumnValue(string columnName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");
            // "dn" is matched case-insensitively and checked before the collection, so a stored
            // property under that name is never returned by this method.
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "dn"))
            {
                return GetDistinguishedNameValue();
            }
            else if (properties.Contains(columnName))
            {
                return properties[columnName].Value;
            }
            else
            {
                return null;
            }
        }

        public void SetColumnValue(string columnName, object value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");
            // A null value is rejected here, although SetColumnValues accepts a null array and
            // treats it as empty.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            SetColumnValues(columnName, new object[] { value });
        }

        public object[] GetColumnValues(string columnName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");
            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "dn"))
            {
                var dnValue = GetDistinguishedNameValue();
                // A null or empty DN gives null, the same result as an absent column, rather than
                // a one-element array.
                if (string.IsNullOrEmpty(dnValue))
                {
                    return null;
                }
                else
                {
                    return new object[] { dnValue };
                }
            }
            else if (properties.Contains(columnName))
            {
                // The values are copied into a new array, so changes to the returned array's slots
                // do not reach the stored property.
                var result = new object[properties[columnName].Values.Count];
                properties[columnName].Values.CopyTo(result, 0);
                return result;
            }
            else
            {
                return null;
            }
        }

        public void SetColumnValues(string columnName, object[] values)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");
            // Any existing property with this name is removed first, so the new values replace the
            // old ones.
            if (properties.Contains(columnName))
            {
                properties.Remove(columnName);
            }
            ADSTYPEENUM adsType;
            if (values.IsNullOrEmpty())
            {
                adsType = ADSTYPEENUM.ADSTYPE_UNKNOWN;
            }
            else
            {
                // The type comes from the first element only. For example, values { "a", 5 } are
                // all stored under the ADS type of "a".
                adsType = AdsType.GetAdsType(values[0]).Type;
            }

            var prop = new AdmSearchResultProperty(columnName, adsType, values ?? new object[] { });
            properties.Add(prop);            
        }

        /// <summary>
        /// Yields the DN only when a path exists and its type is DN. Any other path type yields
        /// null.
        /// </summary>
        private string GetDistinguishedNameValue()
        {
            if (adsPath != null && adsPath.PathType == AdsPathType.DN)
            {
                return adsPath.DN;
            }
            else
            {
                return null;
            }
        }
    }
}
