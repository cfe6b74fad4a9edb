/*
 * Base class for parameters whose value is a collection of modifications to a multi-valued
 * directory property. A collection is either in override mode, where its items replace all old
 * values, or in modification mode, where each item appends or deletes one value. SetValue and the
 * ControlCode setter normalise empty collections. The property-list methods store each item as a
 * string, with an operation prefix in modification mode, and ResolveValueReferences rebuilds the
 * collection from resolved items. Subclasses supply the empty collection and the per-item
 * conversion and resolution.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    internal abstract class MultiValuedExchangeParameter<T> : ExchangeParameter where T : ICloneable
    {
        /// <summary>
        /// These prefixes mark the operation of each stored string in modification mode; an APPEND
        /// of item text abc is stored as ##ADD##abc, and a DELETE as ##DELETE##abc.
        /// </summary>
        const string OperationPrefixAdd = "##ADD##";
        const string OperationPrefixDelete = "##DELETE##";
        protected abstract MultiValuedParameterModificationCollection<T>
            CreateEmptyCollection();
        protected abstract string ConvertItemToPropertyListValue(
            object itemValue, PropertyListSerializationContext context);
        protected abstract object ConvertPropertyListValueToItem(
            string propertyListValue, PropertyListSerializationContext context);
        protected abstract object ResolveValueReferencesInValue(
            object item, Adaxes.Utils.ValueReferences.ResolveValueReferenceContext context,
            string parameterDisplayNameArg, List<string> warnings);
        protected MultiValuedExchangeParameter(string directoryPropertyName)
            : base(directoryPropertyName)
        {
        }
        public override ADS_PROPERTY_OPERATION_ENUM ControlCode
        {
            get
            {
                return base.ControlCode;
            }
            // An empty override list has no values to write, so CLEAR is what removes every value;
            // any other code, or a non-empty collection, passes through unchanged.
            set
            {
                // change update operation to clear operation for the empty MV collection with override old values flag on
                if (value == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    MultiValuedParameterModificationCollection<T> collection =
                        GetValue() as MultiValuedParameterModificationCollection<T>;
                    if (collection != null && collection.OverrideOldValues && collection.Count == 0)
                    {
                        value = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
                    }
                }
                base.ControlCode = value;
            }
        }
        /// <summary>
        /// In override mode an empty collection is not stored at all. In modification mode the
        /// empty collection is stored, but the control code is set to NONE so that no operation
        /// results. Non-empty collections and other values are stored as given.
        /// </summary>
        protected override void SetValue(object newValue)
        {
            MultiValuedParameterModificationCollection<T>
            coll = newValue as MultiValuedParameterModificationCollection<T>;
            if (coll != null && coll.Count == 0)
            {
                // remove control code for empty MV collection in add mode
                if (coll.OverrideOldValues)
                {
                    base.SetValue(null);
                    return;
                }
                else
                {
                    base.SetValue(newValue);
                    ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;
                    return;
                }
            }
            base.SetValue(newValue);
        }
        /// <summary>
        /// Two collections match only when they have the same mode and the same modifications in
        /// the same order, so {append a, append b} and {append b, append a} are unequal. Non-null
        /// values of another type throw InvalidCastException.
        /// </summary>
        protected override bool AreValuesEqual(object x, object y)
        {
            if (x == null)
            {
                return (y == null);
            }
            if (y == null)
            {
                return false;
            }
            MultiValuedParameterModificationCollection<T> bx =
                (MultiValuedParameterModificationCollection<T>)x;
            MultiValuedParameterModificationCollection<T> by =
                (MultiValuedParameterModificationCollection<T>)y;
            if (bx.OverrideOldValues != by.OverrideOldValues)
            {
                return false;
            }
            if (bx.Count != by.Count)
            {
                return false;
            }
            for (int i = 0; i < bx.Count; i++)
            {
                if (!Equals(bx[i], by[i]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds a collection from stored strings. A null or empty list, or any entry that is not
        /// a string, yields false with no value.
        /// </summary>
        protected override bool TryConvertValueFromPropertyEntry(
            object[] propertyListValues, PropertyListSerializationContext context, out object value)
        {
            if (propertyListValues == null || propertyListValues.Length == 0)
            {
                value = null;
                return false;
            }
            MultiValuedParameterModificationCollection<T>
                result = CreateEmptyCollection();
            // The collection starts in modification mode, and one entry without a prefix switches
            // the whole collection to override mode, even if other entries carry prefixes. For
            // example, [##ADD##a, ##DELETE##b] gives modification mode with APPEND a and DELETE b,
            // while [a, b] gives override mode with APPEND a and APPEND b.
            result.OverrideOldValues = false;
            for (int i = 0; i < propertyListValues.Length; i++)
            {
                string propertyListValue = propertyListValues[i] as string;
                if (propertyListValue == null)
                {
                    value = null;
                    return false;
                }
                MultiValuedParameterModification<T> pm;
                if (propertyListValue.StartsWith(OperationPrefixAdd, StringComparison.Ordinal))
                {
                    propertyListValue = propertyListValue.Substring(OperationPrefixAdd.Length);
                    T valueData = (T)ConvertPropertyListValueToItem(propertyListValue, context);
                    pm = new MultiValuedParameterModification<T>(
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, valueData);
                }
                else if (propertyListValue.StartsWith(OperationPrefixDelete, StringComparison.Ordinal))
                {
                    propertyListValue = propertyListValue.Substring(OperationPrefixDelete.Length);
                    T valueData = (T)ConvertPropertyListValueToItem(propertyListValue, context);
                    pm = new MultiValuedParameterModification<T>(
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, valueData);
                }
                else
                {
                    result.OverrideOldValues = true;
                    T valueData = (T)ConvertPropertyListValueToItem(propertyListValue, context);
                    pm = new MultiValuedParameterModification<T>(
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, valueData);
                }
                // Modifications already present, as judged by Contains, are kept only once, so [a,
                // a] yields a single APPEND a.
                if (!result.Contains(pm))
                {
                    result.Add(pm);
                }
            }
            value = result;
            return true;
        }
        /// <summary>
        /// Reverses TryConvertValueFromPropertyEntry. Override mode writes bare item strings and
        /// drops each operation, while modification mode prefixes each string, and any operation
        /// other than APPEND gets the DELETE prefix. For a non-empty collection, reading the result
        /// back gives the same mode.
        /// </summary>
        protected override object[] ConvertToPropertyListValues(object value,
            PropertyListSerializationContext context)
        {
            MultiValuedParameterModificationCollection<T> coll =
                (MultiValuedParameterModificationCollection<T>)value;
            object[] propertyListValues = new object[coll.Count];
            if (coll.OverrideOldValues)
            {
                for (int i = 0; i < coll.Count; i++)
                {
                    propertyListValues[i] = ConvertItemToPropertyListValue(
                        coll[i].Value, context);
                }
            }
            else
            {
                for (int i = 0; i < coll.Count; i++)
                {
                    MultiValuedParameterModification<T> pm = coll[i];
                    string propertyListValue =
                        ConvertItemToPropertyListValue(pm.Value, context);
                    if (pm.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                    {
                        propertyListValue = OperationPrefixAdd + propertyListValue;
                    }
                    else
                    {
                        propertyListValue = OperationPrefixDelete + propertyListValue;
                    }
                    propertyListValues[i] = propertyListValue;
                }
            }
            return propertyListValues;
        }
        /// <summary>
        /// Multi-valued parameters have no serialized default, so both directions yield null.
        /// </summary>
        protected override string SerializeDefaultValue(object defaultValueToSerialize)
        {
            return null;
        }
        protected override object DeserializeDefaultValue(string serializedDefaultValue)
        {
            return null;
        }
        /// <summary>
        /// Resolves every item through the subclass and keeps only items whose result is not
        /// default(T), which is null for reference types. The incoming collection is emptied along
        /// the way, and a fresh collection with the original mode is returned.
        /// </summary>
        protected override object ResolveValueReferences(
            object valueToResolve, Adaxes.Utils.ValueReferences.ResolveValueReferenceContext context,
            string parameterDisplayNameArg, List<string> warnings)
        {
            if (valueToResolve == null)
            {
                return null;
            }
            MultiValuedParameterModificationCollection<T> collection =
                (MultiValuedParameterModificationCollection<T>)valueToResolve;
            MultiValuedParameterModification<T>[] modifications =
                new MultiValuedParameterModification<T>[collection.Count];
            collection.CopyTo(modifications, 0);
            bool overrideOldValues = collection.OverrideOldValues;
            collection.Clear();
            List<MultiValuedParameterModification<T>> validModifications =
                new List<MultiValuedParameterModification<T>>(modifications.Length);
            for (int i = 0; i < modifications.Length; ++i)
            {
                MultiValuedParameterModification<T> mod = modifications[i];
                T resolvedModValue = (T)ResolveValueReferencesInValue(
                    mod.Value, context, parameterDisplayNameArg, warnings);
                if (!Equals(resolvedModValue, default(T)))
                {
                    validModifications.Add(new MultiValuedParameterModification<T>(
                        mod.Operation, resolvedModValue));
                }
            }
            // In override mode with no items left, the result is null, meaning no value; in
            // modification mode an empty collection is returned instead.
            if (overrideOldValues && validModifications.Count == 0)
            {
                return null;
            }
            MultiValuedParameterModificationCollection<T> resolvedCollection =
                CreateEmptyCollection();
            resolvedCollection.Init(validModifications.ToArray());
            resolvedCollection.OverrideOldValues = overrideOldValues;
            return resolvedCollection;
        }
        /// <summary>
        /// True for any control code with a non-zero numeric value. Enabling sets UPDATE through
        /// the overridden setter, so the code becomes CLEAR when the stored collection is an empty
        /// override-mode one.
        /// </summary>
        public bool ModificationsEnabled
        {
            get { return ControlCode != 0; }
            set
            {
                if (value)
                {
                    ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                    return;
                }
                ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE;
            }
        }
        protected virtual bool AreItemsEqual(object itemX, object itemY)
        {
            return Equals(itemX, itemY);
        }
    }
}
