/*
 * Serves as the base for processors bound to exactly one directory attribute. BuildADProperty
 * converts each search-result value through ConvertFromDirectoryValue. AddModificationToAdsObject
 * converts the entity's pending values through ConvertToDirectoryValue and writes them with PutEx,
 * using the operation chosen by GetControlCode. BuildSearchFilter compares the same attribute
 * against either raw text or a converted value. Subclasses supply only the two value conversions
 * and may override writing or filter conversion.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a base abstract class for value processors for properties that are bound to exactly one directory attribute.
    /// </summary>
    internal abstract class SingleDirectoryAttributePropertyValueProcessor : PropertyValueProcessor
    {
        private readonly string _directoryAttribute;

        protected string DirectoryAttribute
        {
            get
            {
                return this._directoryAttribute;
            }
        }

        protected SingleDirectoryAttributePropertyValueProcessor(string directoryAttribute)
        {
            this._directoryAttribute = directoryAttribute;
        }

        /// <summary>
        /// Contributes only this attribute, so DirectoryAttributes holds exactly one name unless a
        /// subclass adds more.
        /// </summary>
        protected override void AddDirectoryAttributes(List<string> directoryAttributes)
        {
            directoryAttributes.Add(this._directoryAttribute);
        }

        /// <summary>
        /// Acts only when the entity's entry for this property is an ADModification. Otherwise the
        /// ADSI object is left untouched.
        /// </summary>
        public override void AddModificationToAdsObject(ADEntity entity, IADs adsObject, AdsConnection connection)
        {
            var tmpPropertyModification = entity.Properties[this.PropertyDescriptor.PropertyName] as ADModification;

            if (tmpPropertyModification == null)
                return;

            // Converted values keep the positions of the modification's values.
            var tmpValues = new object[tmpPropertyModification.Values.Count];

            for (var tmpI = 0; tmpI < tmpPropertyModification.Values.Count; tmpI++)
            {
                var tmpConvertedValue = this.ConvertToDirectoryValue(tmpPropertyModification.Values[tmpI], connection);
                tmpValues[tmpI] = tmpConvertedValue;
            }

            // A Delete with no values produces an empty array, which GetControlCode turns into
            // CLEAR.
            this.AddModificationToAdsObject(tmpValues, GetControlCode(tmpPropertyModification), adsObject);
        }

        /// <summary>
        /// Returns null when the attribute is missing or when every converted value is null. The
        /// caller then sees no property instead of an empty one.
        /// </summary>
        public override ADProperty BuildADProperty(AdmSearchResult searchResult, AdsConnection connection)
        {
            if (!searchResult.Properties.Contains(this.DirectoryAttribute))
                return null;

            var tmpResult = new ADProperty(this.PropertyDescriptor.PropertyName);

            foreach (var tmpDirectoryValue in searchResult.Properties[this.DirectoryAttribute].Values)
            {
                var tmpValue = this.ConvertFromDirectoryValue(tmpDirectoryValue, connection);

                if (tmpValue != null)
                    tmpResult.Values.Add(tmpValue);
            }

            if (tmpResult.Values.Count == 0)
                return null;
            
            return tmpResult;
        }

        /// <summary>
        /// For Like and NotLike with a string, the pattern goes into a text node unconverted. Any
        /// other operator or value type is first passed through ConvertSearchFilterValue. For
        /// example, Like "adm*" stays text, while an equality test on a SID string is converted.
        /// </summary>
        public override SearchFilterNode BuildSearchFilter(SearchFilterOperator searchFilterOperator, object value, AdsConnection connection)
        {
            if ((searchFilterOperator == SearchFilterOperator.Like || searchFilterOperator == SearchFilterOperator.NotLike) &&
                value as string != null)
            {
                string tmpValue = (string)value;

                return new BinarySearchFilterNode(
                    new PropertySearchFilterNode(this.DirectoryAttribute),
                    searchFilterOperator,
                    new TextSearchFilterNode(tmpValue, false),
                    true);
            }
            else
            {
                value = this.ConvertSearchFilterValue(value, connection);

                return new BinarySearchFilterNode(
                    new PropertySearchFilterNode(this.DirectoryAttribute),
                    searchFilterOperator,
                    new ObjectSearchFilterNode(value, true),
                    true);
            }
        }

        protected abstract object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection);

        protected abstract object ConvertToDirectoryValue(object propertyValue, AdsConnection connection);

        /// <summary>
        /// This is virtual so subclasses can change how values are written. By default it issues
        /// one PutEx with the operation, the attribute and all values.
        /// </summary>
        protected virtual void AddModificationToAdsObject(object[] values, ADS_PROPERTY_OPERATION_ENUM controlCode, IADs adsObject)
        {
            adsObject.PutEx(controlCode, this.DirectoryAttribute, values);
        }

        /// <summary>
        /// Normalizes the value, then converts it to directory form. If either step throws, the
        /// current value is returned. When the failure is in the second step, that is already the
        /// normalized value, not the original input.
        /// </summary>
        protected virtual object ConvertSearchFilterValue(object value, AdsConnection connection)
        {
            try
            {
                value = this.ConvertFromArbitraryValue(value);
                return this.ConvertToDirectoryValue(value, connection);
            }            
            catch (Exception)
            {
                return value;
            }
        }
    }
}
