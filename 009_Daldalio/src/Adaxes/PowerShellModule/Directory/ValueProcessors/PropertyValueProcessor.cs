/*
 * Defines the base for processors that translate one entity property to and from directory
 * attributes. A descriptor calls Init to bind itself, after which subclasses read
 * PropertyDescriptor for the property name. DirectoryAttributes is built on first use from the
 * subclass's AddDirectoryAttributes. Subclasses supply reading from search results, writing
 * modifications to an ADSI object, filter building and single-value conversion.
 * ConvertFromArbitraryValue first normalizes nulls and multiple values, then hands each value to
 * ConvertFromArbitraryValueCore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a base handler for specific properties in AD entities.
    /// </summary>
    internal abstract class PropertyValueProcessor
    {
        /// <summary>
        /// Stays null until Init runs, so members that use PropertyDescriptor need Init called
        /// first.
        /// </summary>
        private ADPropertyDescriptor _propertyDescriptor;
        /// <summary>
        /// Holds the cached read-only list, filled the first time DirectoryAttributes is read.
        /// </summary>
        private ReadOnlyCollection<string> _directoryAttributes;

        protected ADPropertyDescriptor PropertyDescriptor
        {
            get
            {
                return this._propertyDescriptor;
            }
        }

        public IList<string> DirectoryAttributes
        {
            get
            {
                // After the first fill, the same wrapped list is returned. AsReadOnly prevents
                // callers from adding attributes to it.
                if (null == this._directoryAttributes)
                {
                    List<string> tmpResult = new List<string>();
                    this.AddDirectoryAttributes(tmpResult);
                    this._directoryAttributes = tmpResult.AsReadOnly();
                }

                return this._directoryAttributes;
            }
        }

        public abstract void AddModificationToAdsObject(ADEntity entity, IADs adsObject, AdsConnection connection);

        public abstract ADProperty BuildADProperty(Daldalio.Adaxes.Adsi.Search.AdmSearchResult searchResult, AdsConnection connection);

        /// <summary>
        /// Assigns the input to an ADPropertyValueCollection and branches on the count it reports.
        /// Zero values give null, and one value gives null or its converted form. Several values
        /// give an array of the converted non-null ones; for example, {"a", null, "b"} yields a
        /// two-element array.
        /// </summary>
        public object ConvertFromArbitraryValue(object arbitraryValue)
        {
            var tmpValues = new ADPropertyValueCollection() { Value = arbitraryValue };

            if (tmpValues.Count == 0)
                return null;

            if (tmpValues.Count == 1)
            {
                if (tmpValues[0] == null)
                    return null;

                return this.ConvertFromArbitraryValueCore(tmpValues[0]);
            }

            // Capacity is the full count even though null entries are skipped, so the list may end
            // up shorter.
            List<object> tmpResult = new List<object>(tmpValues.Count);

            foreach (object tmpValue in tmpValues)
            {
                if (tmpValue != null)
                {
                    var tmpConvertedValue = this.ConvertFromArbitraryValueCore(tmpValue);
                    tmpResult.Add(tmpConvertedValue);
                }
            }

            // When every element was null, null is returned instead of an empty array.
            if (tmpResult.Count == 0)
                return null;

            return tmpResult.ToArray();
        }

        public abstract Daldalio.Adaxes.PowerShellModule.Directory.Filter.SearchFilterNode BuildSearchFilter(Daldalio.Adaxes.PowerShellModule.Directory.Filter.SearchFilterOperator searchFilterOperator, object value, AdsConnection connection);

        public void Init(ADPropertyDescriptor propertyDescriptorArg)
        {
            this._propertyDescriptor = propertyDescriptorArg;
        }

        protected abstract void AddDirectoryAttributes(List<string> attributes);

        protected abstract object ConvertFromArbitraryValueCore(object arbitraryValue);

        /// <summary>
        /// A boxed bool is unboxed directly. Other IConvertible values use ToBoolean with the
        /// current culture, so the string "True" gives true, int 0 gives false, and a string such
        /// as "yes" throws FormatException. Anything else throws NotSupportedException. The value
        /// must not be null, because GetType is called on it first.
        /// </summary>
        protected static bool ConvertToBoolean(object value)
        {
            if (value.GetType() == typeof(bool))
                return (bool)value;

            var tmpConvertible = value as IConvertible;

            if (tmpConvertible != null)
            {
                return tmpConvertible.ToBoolean(CultureInfo.CurrentCulture);
            }

            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorConvertToTypeTemplate,
                    value.GetType().FullName,
                    typeof(bool).FullName));
        }

        /// <summary>
        /// Maps the modification code to an ADSI operation: Update becomes UPDATE and Add becomes
        /// APPEND. Delete becomes CLEAR when it has no values, removing the whole attribute, and
        /// DELETE when it has values, removing only those. Any other code throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected static ADS_PROPERTY_OPERATION_ENUM GetControlCode(ADModification propertyModification)
        {
            switch (propertyModification.ControlCode)
            {
                case ADModificationControlCode.Update:
                    return ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                case ADModificationControlCode.Add:
                    return ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;
                case ADModificationControlCode.Delete:
                    return propertyModification.Values.Count == 0
                        ? ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR
                        : ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE;
                default:
                    throw new ArgumentOutOfRangeException("propertyModification");
            }
        }

        /// <summary>
        /// The protected constructor means only subclasses create processors.
        /// </summary>
        protected PropertyValueProcessor()
        {
        }
    }
}
