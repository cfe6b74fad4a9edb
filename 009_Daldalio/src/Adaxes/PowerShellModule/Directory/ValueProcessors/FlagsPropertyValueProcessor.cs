/*
 * Serves as the base for properties kept in bits of one integer attribute. Reading takes that
 * attribute from a search result, with null counting as 0, and lets the subclass map the whole
 * integer to a T. Searching allows only Eq and Ne and asks the subclass for the LDAP filter text.
 * Writing converts the first modification value, reloads the current integer with GetInfoEx,
 * merges in the subclass's MaskDirectoryValueModification, and puts the whole integer back as an
 * update. The three abstract members are the only places where subclasses decide how bits and T
 * values match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a base handler for properties kept as some bits of an integer flags attribute
    /// (groupType, userAccountControl). Reading maps the whole attribute value to the property
    /// value; writing changes only the bits that belong to the property.
    /// </summary>
    internal abstract class FlagsPropertyValueProcessor<T> : PropertyValueProcessor
    {
        /// <summary>
        /// This is the one attribute that every read, write and filter of the property goes
        /// through.
        /// </summary>
        private readonly string flagsDirectoryAttribute;

        protected FlagsPropertyValueProcessor(string flagsDirectoryAttribute)
        {
            this.flagsDirectoryAttribute = flagsDirectoryAttribute;
        }

        protected string FlagsDirectoryAttribute
        {
            get { return this.flagsDirectoryAttribute; }
        }

        protected override void AddDirectoryAttributes(List<string> directoryAttributes)
        {
            // Only the flags attribute needs to be loaded for this property, whatever T is.
            directoryAttributes.Add(this.flagsDirectoryAttribute);
        }

        public override ADProperty BuildADProperty(AdmSearchResult searchResult, AdsConnection connection)
        {
            // A result without the attribute gives no property at all, instead of a value mapped
            // from 0.
            if (!searchResult.Properties.Contains(this.flagsDirectoryAttribute))
                return null;

            int directoryValue = GetMaskValueFromSearchResult(searchResult, connection);
            // The directory type of the default naming context is passed on so that a subclass can
            // read the same bits differently for each kind of directory.
            T value = ConvertFromDirectoryValue(directoryValue, connection.DefaultNamingContext.DirectoryType);
            return new ADProperty(PropertyDescriptor.PropertyName, new object[] { value });
        }

        /// <summary>
        /// Only the first value is written; a property modified to no value leaves the flags as
        /// they are.
        /// </summary>
        public override void AddModificationToAdsObject(ADEntity entity, IADs adsObject, AdsConnection connection)
        {
            var modification = entity.Properties[PropertyDescriptor.PropertyName] as ADModification;
            if (modification == null || modification.Values.Count == 0)
                return;

            // The converted value must be a T, or this cast throws InvalidCastException.
            var value = (T)ConvertFromArbitraryValue(modification.Values[0]);
            // The attribute is written as an update of the whole integer, made from the current
            // value plus this property's bits, never as an append or delete.
            AddValueToPropertyList(this.flagsDirectoryAttribute, value, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                (IADsPropertyList)adsObject, connection.DefaultNamingContext.DirectoryType);
        }

        /// <summary>
        /// Flags can only be compared for equality.
        /// </summary>
        public override SearchFilterNode BuildSearchFilter(SearchFilterOperator searchFilterOperator, object value, AdsConnection connection)
        {
            // Any other operator throws NotSupportedException, and the message names the operator,
            // the property and the two operators that are allowed.
            if (searchFilterOperator != SearchFilterOperator.Eq && searchFilterOperator != SearchFilterOperator.Ne)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorOperatorNotSupportedPropertyTemplate,
                        SearchFilterNode.ConvertOperatorToString(searchFilterOperator),
                        PropertyDescriptor.PropertyName,
                        SearchFilterNode.ConvertOperatorsToString(
                            new[] { SearchFilterOperator.Eq, SearchFilterOperator.Ne })));
            }

            // The search value is converted the same way as a written value, so searches accept
            // the same input forms as modifications.
            var propertyValue = (T)ConvertFromArbitraryValue(value);
            return new LdapSearchFilterNode(
                CreateSearchLdapFilter(this.flagsDirectoryAttribute, searchFilterOperator, propertyValue, connection));
        }

        protected abstract T ConvertFromDirectoryValue(int directoryValue, DirectoryType directoryType);

        protected abstract string CreateSearchLdapFilter(string directoryAttribute, SearchFilterOperator filterOperator, T propertyValue, AdsConnection connection);

        protected abstract MaskDirectoryValueModification GetDirectoryValueModification(T propertyValue);

        /// <summary>
        /// Reads the attribute into the property cache first, so the bits outside the mask are
        /// written back as the directory holds them; an attribute not set yet counts as 0.
        /// </summary>
        protected virtual void AddValueToPropertyList(string directoryAttributeName, T propertyValue,
            ADS_PROPERTY_OPERATION_ENUM controlCode, IADsPropertyList adsPropertyList, DirectoryType directoryType)
        {
            MaskDirectoryValueModification modification = GetDirectoryValueModification(propertyValue);

            // The value starts at 0, so an attribute that cannot be read is merged as if no bits
            // were set. For example, mask 0x2 with value 0x2 then writes 0x2.
            int directoryValue = 0;
            try
            {
                ((IADs)adsPropertyList).GetInfoEx(new object[] { directoryAttributeName }, 0);
                var entry = (IADsPropertyEntry)adsPropertyList.GetPropertyItem(directoryAttributeName, ADSTYPEENUM.ADSTYPE_INTEGER);
                object current = AdsiUtils.GetPropertyValue(entry);
                if (current != null)
                    directoryValue = Convert.ToInt32(current, CultureInfo.InvariantCulture);
            }
            catch (COMException)
            {
                // Not set yet.
            }

            // Apply keeps the bits outside the mask. For example, stored 0x202 with mask 0x2 and
            // value 0 gives 0x200.
            var property = AdsiUtils.CreatePropertyEntry(directoryAttributeName, controlCode,
                ADSTYPEENUM.ADSTYPE_INTEGER, modification.Apply(directoryValue));
            adsPropertyList.PutPropertyItem(property);
        }

        protected virtual int GetMaskValueFromSearchResult(AdmSearchResult searchResult, AdsConnection connection)
        {
            if (!searchResult.Properties.Contains(this.flagsDirectoryAttribute))
                return 0;

            object directoryValue = searchResult.Properties[this.flagsDirectoryAttribute].Value;
            // A present but null value counts as 0, and any other value must be a boxed int, or
            // the cast throws.
            return directoryValue == null ? 0 : (int)directoryValue;
        }
    }
}
