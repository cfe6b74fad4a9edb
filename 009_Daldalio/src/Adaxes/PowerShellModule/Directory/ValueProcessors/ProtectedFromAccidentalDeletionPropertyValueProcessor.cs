/*
 * Handles the boolean stored in adm-ProtectedFromDeletion. It reads the value from the search
 * result when present, otherwise opens the object and reads it directly. Search filters on this
 * property are rejected.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a value processor of the ProtectedFromAccidentalDeletion property.
    /// </summary>
    internal class ProtectedFromAccidentalDeletionPropertyValueProcessor : BooleanPropertyValueProcessor
    {
        public ProtectedFromAccidentalDeletionPropertyValueProcessor()
            : base("adm-ProtectedFromDeletion")
        {
        }

        /// <summary>
        /// Prefers the value already in the search result and opens the object only when it is
        /// absent. Either way the value is cast to bool, so any other type throws
        /// InvalidCastException.
        /// </summary>
        public override ADProperty BuildADProperty(AdmSearchResult searchResult, AdsConnection connection)
        {
            bool tmpRawValue;

            if (searchResult.Properties.Contains("adm-ProtectedFromDeletion"))
                tmpRawValue = (bool)searchResult.Properties["adm-ProtectedFromDeletion"].Value;
            else
            {
                // The opened object is disposed by the using block as soon as the single read
                // finishes.
                using (var tmpAdsObject = connection.OpenObject(searchResult.AdsPath.Path))
                {
                    try
                    {
                        tmpRawValue = (bool)tmpAdsObject.Get("adm-ProtectedFromDeletion");
                    }
                    catch (COMException)
                    {
                        // A COM failure while reading yields null, so the entity gets no
                        // ProtectedFromAccidentalDeletion property instead of an error.
                        return null;
                    }
                }
            }

            return new ADProperty(this.PropertyDescriptor.PropertyName, tmpRawValue);
        }

        /// <summary>
        /// Always throws NotSupportedException naming the property, so converting a filter value
        /// for this property fails.
        /// </summary>
        protected override Object ConvertSearchFilterValue(object value, AdsConnection connection)
        {
            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorSearchAttrNotSupportTemplate,
                    this.PropertyDescriptor.PropertyName));
        }
    }
}
