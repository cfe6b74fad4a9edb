/*
 * Resolves value references inside a set of multi-valued property values and returns the resulting
 * values. The constructor parses each raw value into a PropertyValueWithValueReferences object. It
 * then builds a ResolveValueReferenceQueue, which maps every property to its values, marks
 * circular references, records which values depend on which main values, and orders the values so
 * that providers come ahead of their dependents. A worker walks that queue and stores each result,
 * so later values can read earlier results. Enabling or disabling generation for a property
 * rebuilds the queue from the parsed values and the shared disabled set.
 */
using Daldalio.Adaxes.Adsi.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// <para>
    /// Supports resolving of value references in a set of multi-valued properties.
    /// </para>
    /// <para>
    /// Use the DisableGenerationForProperty method to make a property value non-resolvable and non-accessible for
    /// other properties.
    /// </para>
    /// </summary>
    public class ValueReferenceResolver
    {
        /// <summary>
        /// Used to indicate that a value is not resolved and resolving of the value failed.
        /// </summary>
        public static readonly object UnresolvedValue = new object();

        /// <summary>
        /// A context for resolving of a value reference.
        /// </summary>
        private readonly ResolveValueReferenceContext context;

        /// <summary>
        /// Contains property properties that will be resolved.
        /// </summary>
        private readonly Dictionary<string, PropertyValueWithValueReferences[]> valuesWithValueReferences;

        /// <summary>
        /// Properties with generation disabled (includes properties with empty value as they cannot be resolved by definition.)
        /// </summary>
        private readonly HashSet<string> disableGenerationProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A queue of values that will be resolved.
        /// </summary>
        private readonly ResolveValueReferenceQueue resolvingQueue;

        /// <summary>
        /// Raised when value reference resolver does not resolved a value reference because of an exception.
        /// </summary>
        public event EventHandler<ResolveValueReferenceErrorEventArgs>? FailResolveValueReference;

        /// <summary>
        /// Creates the resolver for a provided set of properties.
        /// </summary>
        /// <param name="valuesWithValueReferences">A dictionary of property names and their multi-values.</param>
        /// <param name="context">A context for resolving of value references.</param>
        public ValueReferenceResolver(IDictionary<string, object?[]> valuesWithValueReferences, ResolveValueReferenceContext context)
        {
            if (valuesWithValueReferences == null)
            {
                throw new ArgumentNullException(nameof(valuesWithValueReferences));
            }

            // A null context throws here, so both constructor arguments are required.
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            // Order matters: the values are parsed with the context first. The queue is then built
            // from the parsed dictionary and the same disabled-properties set that
            // DisableGenerationForProperty and EnableGenerationForProperty later change, so a
            // rebuild can reuse both.
            this.valuesWithValueReferences = ParseValues(valuesWithValueReferences, this.context);
            this.resolvingQueue = new ResolveValueReferenceQueue(this.valuesWithValueReferences, this.disableGenerationProperties);
        }

        /// <summary>
        /// Gets a collection of properties with values that was successfully parsed.
        /// </summary>
        public IDictionary<string, PropertyValueWithValueReferences[]> ValuesWithValueReferences
        {
            get
            {
                // Holds only properties that had at least one value; properties with null or empty
                // arrays were dropped by ParseValues.
                return this.valuesWithValueReferences;
            }
        }

        /// <summary>
        /// Gets the context of the resolver.
        /// </summary>
        protected ResolveValueReferenceContext Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Disables generation for all values of the given property making
        /// it accessible to other properties.
        /// </summary>
        /// <param name="propertyName"></param>
        public void DisableGenerationForProperty(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            // The queue is rebuilt only when the name was not already in the set. The set ignores
            // case, so disabling cn and then CN costs one rebuild. After the rebuild the property
            // is left out of the queue and becomes a placeholder when another value references it,
            // so its value is then read through the context's value retriever.
            if (this.disableGenerationProperties.Add(propertyName))
            {
                resolvingQueue.RebuildQueue(this.valuesWithValueReferences, this.disableGenerationProperties);
            }
        }

        /// <summary>
        /// Enables generation for the given property after it has been disabled by the DisableGenerationForProperty.
        /// </summary>
        /// <param name="propertyName"></param>
        public void EnableGenerationForProperty(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            // The queue is rebuilt only when the name was actually in the disabled set, so
            // enabling a property that was never disabled does nothing.
            if (this.disableGenerationProperties.Remove(propertyName))
            {
                resolvingQueue.RebuildQueue(this.valuesWithValueReferences, this.disableGenerationProperties);
            }
        }

        /// <summary>
        /// Returns a boolean value that indicates whether the given valie reference is circular.
        /// </summary>
        /// <param name="valueReference"></param>
        /// <returns></returns>
        public bool IsValueReferenceCircular(ValueReference valueReference)
        {
            if (valueReference == null)
            {
                throw new ArgumentNullException(nameof(valueReference));
            }
            // Only references found in a main value are stored as circular, so a reference from a
            // non-main value returns false here even when it loops back. The lookup uses the
            // equality that ValueReference defines.
            return this.resolvingQueue.CircularValueReferences.Contains(valueReference);
        }

        /// <summary>
        /// Resolves the value references in all properties and returns a dictionary of sucessfully resolved values
        /// and their property names.
        /// </summary>
        /// <param name="skipEmptyValues">whether to should values with empty string value from resulted collection.</param>
        /// <returns>A dictionary of sucessfully resolved values and their property names.</returns>
        public IDictionary<string, object?[]> ResolveAllValueReferences(bool skipEmptyValues)
        {
            // A new worker is created on each call, so results from earlier calls are not reused.
            // The worker resolves every queued value in queue order.
            ResolveAllValueReferencesWorker worker = new ResolveAllValueReferencesWorker(this);
            worker.Resolve();

            Dictionary<string, object?[]> resultValues = new Dictionary<string, object?[]>(worker.ResolvedValues.Count, StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object?[]> kv in worker.ResolvedValues)
            {
                List<object?> valuesForProperty = new List<object?>(kv.Value.Length);
                foreach (object? resolvedValue in kv.Value)
                {
                    // The UnresolvedValue sentinel counts as empty here. With skipEmptyValues
                    // true, both null results and sentinel entries are dropped; with it false,
                    // every entry is kept as the worker stored it. Example: values ["a", null]
                    // give ["a"] when skipping and ["a", null] otherwise.
                    object? actualResolvedValue = resolvedValue;
                    if (actualResolvedValue == UnresolvedValue)
                    {
                        actualResolvedValue = null;
                    }
                    if ((actualResolvedValue != null) || !skipEmptyValues)
                    {
                        valuesForProperty.Add(resolvedValue);
                    }
                }
                // A property whose entries were all dropped is left out of the result entirely
                // rather than mapped to an empty array.
                if (valuesForProperty.Count > 0)
                {
                    resultValues.Add(kv.Key, valuesForProperty.ToArray());
                }
            }

            return resultValues;
        }

        /// <summary>
        /// Resolves and returns all values that are dependent on the given property value.
        /// </summary>
        /// <param name="propertyName">The property name which initial value was modified.</param>
        /// <param name="valueIndex">The index of the property value.</param>
        /// <param name="resolveInitValue">Whether the initial value of a property should be retrieved, otherwise the other value resolved.</param>
        /// <returns>A dictionary of resolved dependent value references.</returns>
        public IDictionary<string, object?[]> ResolveDependentValueReferences(
            string propertyName,
            int valueIndex,
            bool resolveInitValue)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            // The worker finds the value with this name and index in the queue and resolves only
            // the values after it that depend on it. If no such value is queued, the returned
            // dictionary is empty.
            ResolveValueDependentValueReferencesWorker worker = new ResolveValueDependentValueReferencesWorker(
                propertyName, valueIndex, resolveInitValue, this);
            worker.Resolve();

            return worker.ResolvedValues;
        }

        protected virtual void OnFailResolveValueReference(ResolveValueReferenceErrorEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // Raises FailResolveValueReference with this resolver as the sender; with no
            // subscribers nothing happens beyond the null result the failing reference already
            // yields.
            if (FailResolveValueReference != null)
            {
                FailResolveValueReference(this, args);
            }
        }

        /// <summary>
        /// Converts the given dictionary of property names mapped to an array of values into the dictionary where
        /// an array of values is converted to the array of PropertyValueWithValueReferences instances.
        /// </summary>
        /// <param name="valuesWithValueReferencesArg"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private static Dictionary<string, PropertyValueWithValueReferences[]> ParseValues(
                    IDictionary<string, object?[]> valuesWithValueReferencesArg,
            ResolveValueReferenceContext context)
        {
            // Keys are compared ignoring case, so input keys that differ only by case make Add
            // throw an ArgumentException.
            Dictionary<string, PropertyValueWithValueReferences[]> parsedValues
                = new Dictionary<string, PropertyValueWithValueReferences[]>(valuesWithValueReferencesArg.Count, StringComparer.OrdinalIgnoreCase);

            foreach (KeyValuePair<string, object?[]> kv in valuesWithValueReferencesArg)
            {
                // Properties with a null or empty value array are skipped. They never own values
                // in the queue, and references to them are resolved through the value retriever
                // instead.
                if ((kv.Value != null) && (kv.Value.Length > 0))
                {
                    List<PropertyValueWithValueReferences> parsedValuesForProperty
                        = new List<PropertyValueWithValueReferences>(kv.Value.Length);

                    foreach (object? propertyValue in kv.Value)
                    {
                        // Each raw value, including null, goes to the factory together with the
                        // property name and context. The resulting array keeps the original value
                        // order, which the later index-based writes rely on.
                        PropertyValueWithValueReferences parsedValue = PropertyValueWithValueReferencesFactory.Create(kv.Key, propertyValue, context);
                        parsedValuesForProperty.Add(parsedValue);
                    }

                    parsedValues.Add(kv.Key, parsedValuesForProperty.ToArray());
                }
            }

            return parsedValues;
        }

        /// <summary>
        /// Returns the main value index for the given property.
        /// Main property is the first one (index = 0) except objectClass.
        /// Main objectClass is the most derived one (its index = Length - 1).
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="valueCount"></param>
        /// <returns></returns>
        private static int GetMainValueIndex(string propertyName, int valueCount)
        {
            // Example: objectClass with the values top, person and user has three values, so index
            // 2 (user) is the main value; any other property with three values uses index 0. The
            // name comparison ignores case.
            if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "objectClass"))
            {
                return valueCount - 1;
            }
            return 0;
        }

        /// <summary>
        /// Holds the resolution order and the set of circular references, both recomputed from
        /// scratch on every RebuildQueue call. The resolver and its workers read these collections
        /// directly.
        /// </summary>
        private class ResolveValueReferenceQueue
        {
            private readonly List<PropertyValueInfo> values;
            private readonly HashSet<ValueReference> circularValueReferences;

            public ResolveValueReferenceQueue(Dictionary<string, PropertyValueWithValueReferences[]> valuesWithValueReferences, HashSet<string> disabledGenerationProperties)
            {
                this.values = new List<PropertyValueInfo>();
                this.circularValueReferences = new HashSet<ValueReference>();

                // The two collections are created once and then refilled in place by every later
                // rebuild.
                RebuildQueue(valuesWithValueReferences, disabledGenerationProperties);
            }

            public List<PropertyValueInfo> Values
            {
                get
                {
                    return this.values;
                }
            }

            public HashSet<ValueReference> CircularValueReferences
            {
                get
                {
                    return this.circularValueReferences;
                }
            }

            public void RebuildQueue(Dictionary<string, PropertyValueWithValueReferences[]> valuesWithValueReferences, HashSet<string> disabledGenerationProperties)
            {
                // Both collections are cleared first, so a rebuild reflects only the current
                // values and the current disabled set.
                this.values.Clear();
                this.circularValueReferences.Clear();

                Dictionary<string, PropertyInfo> map = CreatePropertiesMap(valuesWithValueReferences, disabledGenerationProperties);
                foreach (KeyValuePair<string, PropertyInfo> kv in map)
                {
                    PropertyInfo propertyInfo = kv.Value;
                    foreach (PropertyValueInfo valueInfo in propertyInfo.Values)
                    {
                        // Placeholder values for referenced-only properties have a null Value and
                        // contribute no references.
                        if (valueInfo.Value != null)
                        {
                            ReadOnlyCollection<ValueReference> valueReferences = valueInfo.Value.FindAllValueReferences();
                            foreach (ValueReference valueReference in valueReferences)
                            {
                                // References from a property to itself are skipped, so they
                                // neither count as circular nor create a dependency on the
                                // property's own main value.
                                if (!StringComparer.OrdinalIgnoreCase.Equals(
                                            valueReference.ResolvedPropertyName, propertyInfo.PropertyName))
                                {
                                    // A fresh set for each reference collects the transitive
                                    // closure of properties reached through main values. It serves
                                    // both for the cycle test and as the list of properties this
                                    // value depends on. Example: if title references %department%
                                    // and department's main value references %company%, the set
                                    // holds department and company.
                                    HashSet<string> referencedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                    // A cycle is recorded only when the referencing value is the
                                    // main value. A non-main value whose reference loops back is
                                    // instead registered as a dependent of every property in the
                                    // closure.
                                    if (IsValueReferenceCircular(kv.Key, valueReference, referencedProperties, map) && valueInfo.IsMain)
                                    {
                                        this.circularValueReferences.Add(valueReference);
                                    }
                                    else
                                    {
                                        AddValueToDependent(valueInfo, referencedProperties, map);
                                    }
                                }
                            }
                        }
                    }
                }

                // Collects every value, placeholders included, in map order before sorting.
                List<PropertyValueInfo> unsorted = new List<PropertyValueInfo>();
                foreach (KeyValuePair<string, PropertyInfo> kv in map)
                {
                    foreach (PropertyValueInfo propertyValueInfo in kv.Value.Values)
                    {
                        unsorted.Add(propertyValueInfo);
                    }
                }

                // Capacity is set up front because each collected value is inserted exactly once.
                this.values.Capacity = unsorted.Count;
                foreach (PropertyValueInfo valueInfo in unsorted)
                {
                    // Insertion sort: each value goes just before the first already placed value
                    // that it has registered as a dependent, and otherwise at the end. Example: if
                    // B depends on A and B is placed first, A is inserted before B. If A is placed
                    // first, B finds nothing depending on it and is appended after A.
                    int index = 0;
                    for (; index < this.values.Count; index++)
                    {
                        PropertyValueInfo position = this.values[index];
                        if (valueInfo.IsDependentValue(position))
                        {
                            break;
                        }
                    }
                    this.values.Insert(index, valueInfo);
                }
            }

            private static Dictionary<string, PropertyInfo> CreatePropertiesMap(
                Dictionary<string, PropertyValueWithValueReferences[]> valuesWithValueReferences,
                HashSet<string> disabledGenerationProperties)
            {
                // Only properties that have values and are not disabled get full entries here;
                // referenced properties missing from that set are added afterwards as
                // placeholders.
                Dictionary<string, PropertyInfo> map = new Dictionary<string, PropertyInfo>(valuesWithValueReferences.Count, StringComparer.OrdinalIgnoreCase);
                HashSet<string> referencedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (KeyValuePair<string, PropertyValueWithValueReferences[]> kv in valuesWithValueReferences)
                {
                    if (kv.Value != null && kv.Value.Length > 0 && !disabledGenerationProperties.Contains(kv.Key))
                    {
                        PropertyInfo pi = new PropertyInfo(kv.Key, kv.Value);
                        map.Add(kv.Key, pi);
                    }
                }

                // Referenced names go into a separate set and are added after this loop, because
                // adding to the map while enumerating it would throw. The set also removes
                // duplicates, so each placeholder is added once.
                foreach (KeyValuePair<string, PropertyInfo> kv in map)
                {
                    foreach (PropertyValueInfo valueInfo in kv.Value.Values)
                    {
                        foreach (ValueReference valueReference in valueInfo.Value!.FindAllValueReferences())
                        {
                            if (!map.ContainsKey(valueReference.ResolvedPropertyName))
                            {
                                referencedProperties.Add(valueReference.ResolvedPropertyName);
                            }
                        }
                    }
                }

                foreach (string referencedProperty in referencedProperties)
                {
                    // A placeholder has a single main value at index 0 with a null Value, so it
                    // can receive dependents but is never resolved itself.
                    PropertyInfo pi = new PropertyInfo(referencedProperty);
                    map.Add(referencedProperty, pi);
                }

                return map;
            }

            private static bool IsValueReferenceCircular(string propertyName,
                ValueReference valueReference, HashSet<string> referencedProperties, Dictionary<string, PropertyInfo> propertiesMap)
            {
                // Fills referencedProperties with every property reachable from the referenced
                // property and reports a cycle when the owning property is among them. Example: a
                // mail value referencing %cn%, while cn's main value references %mail%, gives the
                // set {cn, mail}, which contains mail.
                AddReferencedProperties(valueReference.ResolvedPropertyName, referencedProperties, propertiesMap);
                if (referencedProperties.Contains(propertyName))
                {
                    return true;
                }

                return false;
            }

            private static void AddReferencedProperties(string propertyName,
                HashSet<string> referencedProperties, Dictionary<string, PropertyInfo> propertiesMap)
            {
                // Stops on names already visited, which also ends the recursion when main values
                // reference each other in a loop.
                if (referencedProperties.Contains(propertyName))
                {
                    return;
                }

                PropertyInfo property;
                // Names missing from the map end the walk without being added to the set.
                if (!propertiesMap.TryGetValue(propertyName, out property))
                {
                    return;
                }

                referencedProperties.Add(propertyName);

                foreach (PropertyValueInfo valueInfo in property.Values)
                {
                    // Only the property's main value is followed, and the loop then stops;
                    // references in other values of the same property do not extend the closure.
                    if (valueInfo.IsMain)
                    {
                        if (valueInfo.Value != null)
                        {
                            ReadOnlyCollection<ValueReference> valueReferences = valueInfo.Value.FindAllValueReferences();
                            foreach (ValueReference valueReference in valueReferences)
                            {
                                if (!StringComparer.OrdinalIgnoreCase.Equals(
                                            property.PropertyName, valueReference.ResolvedPropertyName))
                                {
                                    AddReferencedProperties(valueReference.ResolvedPropertyName, referencedProperties, propertiesMap);
                                }
                            }
                        }
                        break;
                    }
                }
            }

            private static void AddValueToDependent(PropertyValueInfo dependentValue, ICollection<string> propertiesToAdd, Dictionary<string, PropertyInfo> propertiesMap)
            {
                // The dependent is registered on the main value of every property in the closure,
                // not only the directly referenced one, so a change anywhere along the chain
                // reaches it.
                foreach (string propertyToAdd in propertiesToAdd)
                {
                    PropertyInfo property;
                    if (propertiesMap.TryGetValue(propertyToAdd, out property))
                    {
                        foreach (PropertyValueInfo valueInfo in property.Values)
                        {
                            if (valueInfo.IsMain)
                            {
                                valueInfo.AddDependentValue(dependentValue);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one property's parsed values as PropertyValueInfo entries and marks the main one
        /// according to GetMainValueIndex.
        /// </summary>
        private class PropertyInfo
        {
            private readonly string propertyName;
            private readonly PropertyValueInfo[] values;

            public PropertyInfo(string propertyName, PropertyValueWithValueReferences[] values)
            {
                this.propertyName = propertyName;
                this.values = new PropertyValueInfo[values.Length];
                // Exactly one value becomes main, because the map builds this only for non-empty
                // arrays. Each value also keeps its original index, so its result can be written
                // back to the same position.
                int mainValueIndex = GetMainValueIndex(propertyName, values.Length);
                for (int i = 0; i < values.Length; i ++)
                {
                    this.values[i] = new PropertyValueInfo(propertyName, values[i], mainValueIndex == i, i);
                }
            }

            public PropertyInfo(string propertyName)
            {
                this.propertyName = propertyName;
                this.values = new PropertyValueInfo[] { new PropertyValueInfo(propertyName, null, true, 0) };
            }

            public string PropertyName
            {
                get
                {
                    return this.propertyName;
                }
            }

            public PropertyValueInfo[] Values
            {
                get
                {
                    return this.values;
                }
            }
        }

        /// <summary>
        /// One value of a property, together with the values that depend on it, keyed by the
        /// dependent's property name and listing the dependents' value indexes.
        /// </summary>
        private class PropertyValueInfo
        {
            private readonly string propertyName;
            private readonly PropertyValueWithValueReferences? value;
            private readonly Dictionary<string, List<int>> dependentValues;
            private readonly bool isMain;
            private readonly int index;

            public PropertyValueInfo(string propertyName, PropertyValueWithValueReferences? value, bool isMain, int index)
            {
                this.propertyName = propertyName;
                this.value = value;
                this.isMain = isMain;
                this.index = index;
                this.dependentValues = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
            }

            public string PropertyName
            {
                get
                {
                    return this.propertyName;
                }
            }

            public PropertyValueWithValueReferences? Value
            {
                get
                {
                    return this.value;
                }
            }

            public bool IsMain
            {
                get
                {
                    return this.isMain;
                }
            }

            public int Index
            {
                get
                {
                    return this.index;
                }
            }

            public bool IsDependentValue(PropertyValueInfo valueInfo)
            {
                List<int>? dependentIndices;
                // True when the given value was registered through AddDependentValue, that is,
                // when it depends on this value. Matching uses the property name ignoring case
                // plus the value index.
                if (!this.dependentValues.TryGetValue(valueInfo.PropertyName, out dependentIndices))
                {
                    return false;
                }
                return dependentIndices.Contains(valueInfo.Index);
            }

            public void AddDependentValue(PropertyValueInfo valueInfo)
            {
                List<int>? dependentIndices;
                if (!this.dependentValues.TryGetValue(valueInfo.PropertyName, out dependentIndices))
                {
                    // A value registered twice is stored twice in the index list; IsDependentValue
                    // only checks membership, so duplicates do not change any result.
                    dependentIndices = new List<int>();
                    this.dependentValues.Add(valueInfo.PropertyName, dependentIndices);
                }

                dependentIndices.Add(valueInfo.index);
            }
        }

        /// <summary>
        /// Base for both resolution strategies. It acts as the expression resolver for each value
        /// and holds the results dictionary that GetPropertyValue reads before falling back to the
        /// value retriever, so values resolved earlier in the queue feed later ones.
        /// </summary>
        private abstract class ResolveValueReferenceWorker : IValueReferenceExpressionResolver
        {
            private readonly ValueReferenceResolver owner;
            private readonly Dictionary<string, object?[]> resolvedValues;

            public abstract void Resolve();

            protected ResolveValueReferenceWorker(ValueReferenceResolver owner)
            {
                this.owner = owner;
                // Results are keyed by property name ignoring case, matching the parsed values
                // dictionary.
                this.resolvedValues = new Dictionary<string, object?[]>(this.owner.valuesWithValueReferences.Count, StringComparer.OrdinalIgnoreCase);
            }

            public string? ResolveExpression(ValueReferenceExpression expression)
            {
                if (expression == null)
                {
                    throw new ArgumentNullException(nameof(expression));
                }

                StringBuilder text = new StringBuilder();
                foreach (ValueReferenceExpressionItem item in expression.Items)
                {
                    // Invalid items are left out of the text. Valid plain items are copied, and
                    // valid references are replaced by their resolved text, or by nothing when
                    // resolution yields null.
                    if (item.IsValid)
                    {
                        if (item.PlainString != null)
                        {
                            text.Append(item.PlainString);
                        }
                        else
                        {
                            Debug.Assert(item.ValueReference != null);

                            string? resolvedValue = this.ResolveValueReference(item.ValueReference!);
                            if (resolvedValue != null)
                            {
                                text.Append(resolvedValue);
                            }
                        }
                    }
                }
                string fullString = text.ToString();
                // A result that is empty or only whitespace becomes null. Example: "%givenName%
                // %sn%" with both references resolving to null leaves a single space, so null is
                // returned.
                if (string.IsNullOrEmpty(fullString.Trim()))
                {
                    // This value remains null.
                    return null;
                }

                return fullString;
            }

            public Dictionary<string, object?[]> ResolvedValues
            {
                get
                {
                    return this.resolvedValues;
                }
            }

            protected ValueReferenceResolver Owner
            {
                get
                {
                    return this.owner;
                }
            }

            protected void ResolvePropertyValue(PropertyValueInfo valueInfo)
            {
                // Placeholder entries have no value to store, so they are skipped.
                if (valueInfo.Value == null)
                {
                    // dependency only value, skip it
                    return;
                }

                // Passes this worker, which implements IValueReferenceExpressionResolver, to the
                // parsed value to obtain its result.
                object? resolvedValue = valueInfo.Value.GetValue(this);
                object?[]? values;
                if (!this.ResolvedValues.TryGetValue(valueInfo.PropertyName, out values))
                {
                    // On the first result for a property, an array sized to its original value
                    // count is created and filled with UnresolvedValue. Values not yet resolved,
                    // or not touched by a dependent-only pass, stay marked with it.
                    values = new object[this.Owner.valuesWithValueReferences[valueInfo.PropertyName].Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = UnresolvedValue;
                    }
                    this.ResolvedValues.Add(valueInfo.PropertyName, values);
                }

                // An index past the array length is ignored rather than written.
                if (valueInfo.Index >= values.Length)
                {
                    return;
                }

                values[valueInfo.Index] = resolvedValue;
            }

            /// <summary>
            /// Resolves the given value reference into string.
            /// </summary>
            /// <param name="valueReference"></param>
            /// <returns>null if the value cannot be resolved.</returns>
            private string? ResolveValueReference(ValueReference valueReference)
            {
                if (valueReference == null)
                {
                    throw new ArgumentNullException(nameof(valueReference));
                }

                // Circular references resolve to null, which ResolveExpression leaves out of the
                // text.
                if (this.owner.resolvingQueue.CircularValueReferences.Contains(valueReference))
                {
                    // if value reference cannot be resolved, it is replaced to empty string in generation
                    return null;
                }

                try
                {
                    // Reads the main value of the referenced property, preferring a result this
                    // worker already resolved over the retriever.
                    object? propertyValue = this.GetPropertyValue(valueReference.ResolvedPropertyName);
                    // A missing value still goes through ConvertToString with null, so the
                    // configured value formatter decides what text an empty value yields.
                    // Modifiers and formatters are not applied in this case.
                    if (propertyValue == null)
                    {
                        // Detect syntax and convert to appropriate string. May return empty string.
                        return ValueReferenceFormatter.ConvertToString(valueReference.ResolvedPropertyName, null, this.owner.Context);
                    }

                    if (valueReference.Modifier != null)
                    {
                        // The modifier may replace the raw value before formatting; a null from it
                        // is handled like a missing value.
                        propertyValue = valueReference.Modifier.ModifyBeforeFormatting(
                            valueReference.ResolvedPropertyName, propertyValue, this.owner.Context);

                        if (propertyValue == null)
                        {
                            return ValueReferenceFormatter.ConvertToString(valueReference.ResolvedPropertyName, null, this.owner.Context);
                        }
                    }

                    ValueReferenceFormatter[]? formatters = valueReference.Formatters;

                    // References written as username, matched ignoring case, get a
                    // FormatValueReferenceFormatter with the name format when none is present. The
                    // list is copied to a new array before adding and sorting, so the reference's
                    // own Formatters array stays unchanged.
                    if (valueReference.PropertyNameOrAlias.Equals("username", StringComparison.OrdinalIgnoreCase))
                    {
                        if (formatters == null || !formatters.Any(f => f is FormatValueReferenceFormatter))
                        {
                            formatters = new List<ValueReferenceFormatter>(formatters ?? Array.Empty<ValueReferenceFormatter>()) { new FormatValueReferenceFormatter() { Format = "name" } }.ToArray();
                            ValueReference.SortFormatters(formatters);
                        }
                    }

                    string? result;
                    // When formatters exist, they run in their stored order, each receiving the
                    // previous output. FormatValue returns a string, so the final value is already
                    // text and is cast rather than converted again. Without formatters, the value
                    // is converted through the context's syntax detection.
                    if (!formatters.IsNullOrEmpty())
                    {
                        foreach (ValueReferenceFormatter formatter in formatters!)
                        {
                            propertyValue = formatter.FormatValue(valueReference.ResolvedPropertyName, propertyValue, this.owner.Context);
                        }
                        // Skip string conversion because it will not change the string content after that.
                        result = (string?)propertyValue;
                    }
                    else
                    {
                        // Detect syntax and convert to appropriate string. May return empty string.
                        result = ValueReferenceFormatter.ConvertToString(valueReference.ResolvedPropertyName, propertyValue, this.owner.Context);
                    }

                    // The after-formatting step of the modifier applies to both paths and can
                    // replace the final text.
                    if (valueReference.Modifier != null)
                    {
                        result = valueReference.Modifier.ModifyAfterFormatting(valueReference.ResolvedPropertyName, result, this.owner.Context);
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // An exception thrown in the code of conditional logic formatter or a modifier
                    ResolveValueReferenceErrorEventArgs args
                        = new ResolveValueReferenceErrorEventArgs(valueReference, ex);
                    // An exception from retrieval, a modifier or a formatter is reported through
                    // the owner's event. The reference then resolves to null, so the rest of the
                    // expression is still built.
                    this.owner.OnFailResolveValueReference(args);

                    return null;
                }
            }

            /// <summary>
            /// Returns an actual property value. This method looks for the value in the resolved values dictionary first.
            /// </summary>
            /// <param name="propertyName"></param>
            /// <returns></returns>
            private object? GetPropertyValue(string propertyName)
            {
                object?[]? values;
                // Results from this worker take precedence, so a property resolved earlier in the
                // queue supplies its generated value rather than what the retriever returns.
                if (!this.resolvedValues.TryGetValue(propertyName, out values))
                {
                    values = this.owner.context.ValueRetriever.GetPropertyValues(propertyName);
                }

                if (values == null || values.Length == 0)
                {
                    return null;
                }

                // Only the main value is used: the last one for objectClass, otherwise the first.
                return values[GetMainValueIndex(propertyName, values.Length)];
            }
        }

        private class ResolveAllValueReferencesWorker : ResolveValueReferenceWorker
        {
            public ResolveAllValueReferencesWorker(ValueReferenceResolver owner)
                : base(owner)
            {
            }

            public override void Resolve()
            {
                // Clearing makes Resolve repeatable on the same worker.
                this.ResolvedValues.Clear();

                // Values are processed in queue order, so each value is computed after the values
                // the queue placed ahead of it.
                foreach (PropertyValueInfo valueInfo in this.Owner.resolvingQueue.Values)
                {
                    if (valueInfo.Value != null)
                    {
                        this.ResolvePropertyValue(valueInfo);
                    }
                }
            }
        }

        private class ResolveValueDependentValueReferencesWorker : ResolveValueReferenceWorker
        {
            private readonly string propertyName;
            private readonly int valueIndex;
            private readonly bool resolveInitialValue;

            public ResolveValueDependentValueReferencesWorker(string propertyName,
                int valueIndex,
                bool resolveInitialValue,
                ValueReferenceResolver owner)
                : base(owner)
            {
                this.propertyName = propertyName;
                this.valueIndex = valueIndex;
                this.resolveInitialValue = resolveInitialValue;
            }

            public override void Resolve()
            {
                this.ResolvedValues.Clear();

                int startIndex = 0;
                PropertyValueInfo? initialValue = null;
                // Finds the queue position of the changed value. startIndex stays there, so the
                // later scan only looks at values from that position on.
                for (; startIndex < this.Owner.resolvingQueue.Values.Count; startIndex++)
                {
                    PropertyValueInfo pvi = this.Owner.resolvingQueue.Values[startIndex];
                    // Name matching ignores case; the index is the position in the original value
                    // array.
                    if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, pvi.PropertyName) && pvi.Index == this.valueIndex)
                    {
                        initialValue = pvi;
                        break;
                    }
                }

                // An unknown name or index, or a property excluded from the queue, yields an empty
                // result.
                if (initialValue == null)
                {
                    return;
                }

                List<PropertyValueInfo> addedValues = new List<PropertyValueInfo>();
                // With resolveInitialValue false, the changed value is not recomputed. Only its
                // dependents are, and they read it through the value retriever because nothing for
                // it is stored here.
                if (resolveInitialValue)
                {
                    if (initialValue.Value != null)
                    {
                        this.ResolvePropertyValue(initialValue);
                    }
                }

                // value initialValue is never dependent upon other values
                addedValues.Add(initialValue);

                // Walks the rest of the queue. A value is resolved when any collected value lists
                // it as a dependent, and it is then collected so its own dependents are found
                // later in the scan. Example: in the queue A, B, C, where B depends on A and C on
                // B, starting at A resolves B and then C.
                for (; startIndex < this.Owner.resolvingQueue.Values.Count; startIndex++)
                {
                    PropertyValueInfo pvi = this.Owner.resolvingQueue.Values[startIndex];

                    bool isDependent = false;
                    foreach (PropertyValueInfo pv in addedValues)
                    {
                        if (pv.IsDependentValue(pvi))
                        {
                            isDependent = true;
                            break;
                        }
                    }

                    if (isDependent)
                    {
                        this.ResolvePropertyValue(pvi);
                        addedValues.Add(pvi);
                    }
                }
            }
        }
    }
}
