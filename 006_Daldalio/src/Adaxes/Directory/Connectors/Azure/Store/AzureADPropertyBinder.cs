/*
 * Binds the properties of a Graph directory object type to the attributes of a backend ADSI-style
 * object, in both directions. The constructor indexes property descriptors by Azure AD wire name
 * and by backend attribute name, and it indexes relationship descriptors by wire name. Every
 * public method finds descriptors through these maps and hands the work to them. Syncing from
 * Azure AD goes through CopyToBackendObject and SaveRelationships. Writes from the ADSI side use
 * GetPropertiesToLoadBeforeUpdate to find which current values are needed, and then
 * ApplyModification to change the Graph object. Relationship values pass through id-to-GUID and
 * DN-to-id maps; AddReferencedObjectIds and AddReferencedObjectDNs seed these maps with null
 * values, and entries still null when saving or copying are skipped.
 */
using Microsoft.Graph;
using Microsoft.Graph.Beta.Models;
using Microsoft.Kiota.Abstractions.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;
using Daldalio.Adaxes.Directory.Connectors.Azure.Models;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using CollectionExtensions = Daldalio.Adaxes.Utils.CollectionExtensions;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    internal partial class AzureADPropertyBinder<TAzureADObject> 
        where TAzureADObject : DirectoryObject
    {
        /// <summary>
        /// Win32 code raised when an attribute has no mapped descriptor, or when an append or
        /// delete hits an attribute that several descriptors share.
        /// </summary>
        private const int ERROR_DS_ILLEGAL_MOD_OPERATION = 8311;
        /// <summary>
        /// Win32 code raised when a single-valued property is given more than one value, or is
        /// given a different value by an append.
        /// </summary>
        private const int ERROR_DS_SINGLE_VALUE_CONSTRAINT = 8321;
        /// <summary>
        /// ADSI HRESULT raised for an unknown modification control code and for date values of an
        /// unsupported type.
        /// </summary>
        private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

        /// <summary>
        /// Maps an Azure AD wire name to its descriptor. Lookups ignore case, and two descriptors
        /// claiming the same name make the constructor throw.
        /// </summary>
        private readonly Dictionary<string, AzureADPropertyInfo> azureADName2PropMap;
        /// <summary>
        /// Maps a backend attribute to every descriptor that reads or writes it. Several
        /// descriptors may share one attribute, which affects how ApplyModification treats append
        /// and delete.
        /// </summary>
        private readonly Dictionary<string, List<AzureADPropertyInfo>> backendName2PropMap;
        /// <summary>
        /// Maps a relationship by its wire name. Methods that accept both kinds of name check
        /// azureADName2PropMap first, so a name present in both maps resolves to the property.
        /// </summary>
        private readonly Dictionary<string, IAzureADRelationshipInfo> relationshipMap;
        /// <summary>
        /// Backend attributes that feed a composite descriptor. A CLEAR on one of these still goes
        /// through the current-value check in GetPropertiesToLoadBeforeUpdate.
        /// </summary>
        private readonly HashSet<string> backendNamesOfCompositeParts;
        /// <summary>
        /// Builds the lookup maps. A duplicate wire name among properties, or among relationships,
        /// throws ArgumentException from Dictionary.Add. Duplicate backend names are allowed and
        /// are collected into lists.
        /// </summary>
        protected AzureADPropertyBinder(AzureADPropertyInfo[] properties, IAzureADRelationshipInfo[] relationships)
        {
            this.azureADName2PropMap = new Dictionary<string, AzureADPropertyInfo>(
                properties.Length, StringComparer.OrdinalIgnoreCase);
            this.backendName2PropMap = new Dictionary<string, List<AzureADPropertyInfo>>(
                properties.Length, StringComparer.OrdinalIgnoreCase);
            this.backendNamesOfCompositeParts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (AzureADPropertyInfo prop in properties)
            {
                foreach (string azureADName in prop.AzureADPropertyNames)
                {
                    this.azureADName2PropMap.Add(azureADName, prop);
                }
                foreach (string backendName in prop.BackendPropertyNames)
                {
                    List<AzureADPropertyInfo> props;
                    if (!this.backendName2PropMap.TryGetValue(backendName, out props))
                    {
                        props = new List<AzureADPropertyInfo>(3);
                        this.backendName2PropMap.Add(backendName, props);
                    }
                    props.Add(prop);
                    if (prop.IsComposite)
                    {
                        this.backendNamesOfCompositeParts.Add(backendName);
                    }
                }
            }
            this.relationshipMap = new Dictionary<string, IAzureADRelationshipInfo>(
                relationships.Length, StringComparer.OrdinalIgnoreCase);
            foreach (IAzureADRelationshipInfo rel in relationships)
            {
                this.relationshipMap.Add(rel.AzureADPropertyName, rel);
            }
        }

        /// <summary>
        /// Turns Azure AD names into backend attributes and then into the names returned by
        /// FromBackendAttribute, and passes them to the backend store. Names known to neither map
        /// are ignored. The store is not called when no name survives.
        /// </summary>
        public void MarkPropertiesAsPendingForSync(
            IEnumerable<string> properties, IAdmObject backendObj)
        {
            List<string> backendProps = new List<string>();
            foreach (string property in properties)
            {
                AzureADPropertyInfo propInfo;
                if (this.azureADName2PropMap.TryGetValue(property, out propInfo))
                {
                    backendProps.AddRange(propInfo.BackendPropertyNames);
                    continue;
                }
                IAzureADRelationshipInfo relationshipInfo;
                if (this.relationshipMap.TryGetValue(property, out relationshipInfo))
                {
                    backendProps.Add(relationshipInfo.BackendPropertyName);
                }
            }
            for (int i = 0; i < backendProps.Count; i++)
            {
                backendProps[i] = AzureADAttributeMap.FromBackendAttribute(backendProps[i]);
                // Removing an entry in place and stepping i back keeps the next entry from being
                // skipped. For [a, "", b], the empty entry at index 1 is removed, and b, now at
                // index 1, is still converted.
                if (string.IsNullOrEmpty(backendProps[i]))
                {
                    backendProps.RemoveAt(i);
                    i--;
                }
            }
            if (backendProps.Count > 0)
            {
                AzureADObjectBackendStore.MarkPropertiesAsPendingForSync(
                    backendObj, backendProps);
            }
        }

        /// <summary>
        /// Collects the distinct descriptors for the dictionary's keys, so a descriptor reached
        /// through several of its names copies only once. Each descriptor gets the whole dictionary
        /// and picks out its own relative paths. Relationship names are not handled here;
        /// SaveRelationships writes those.
        /// </summary>
        public void CopyToBackendObject(TAzureADObject azureADObj,
            IDictionary<string, IList<string>> properties, IAdmObject backendObj)
        {
            HashSet<AzureADPropertyInfo> propInfos = new HashSet<AzureADPropertyInfo>();
            foreach (var property in properties)
            {
                string azureProp = property.Key;
                AzureADPropertyInfo propInfo;
                if (!this.azureADName2PropMap.TryGetValue(azureProp, out propInfo))
                {
                    continue;
                }

                propInfos.Add(propInfo);
            }
            foreach (AzureADPropertyInfo propInfo in propInfos)
            {
                propInfo.CopyToBackendObject(azureADObj, properties, backendObj);
            }
        }

        /// <summary>
        /// Offers every descriptor the chance to refresh a deleted backend object; by default a
        /// descriptor copies only when initialSync is true. A descriptor registered under several
        /// wire names is called once per name.
        /// </summary>
        public void CopyToDeletedBackendObject(TAzureADObject azureADObj,
            IAdmObject backendObj, bool initialSync)
        {
            foreach (var kvp in this.azureADName2PropMap)
            {
                kvp.Value.CopyToDeletedBackendObject(azureADObj, backendObj, initialSync);
            }
        }

        /// <summary>
        /// Adds every Azure AD id referenced by any relationship as a key with a null value.
        /// SaveRelationships later skips an id whose value is still null.
        /// </summary>
        public void AddReferencedObjectIds(TAzureADObject azureADObj, Dictionary<string, Guid?> container)
        {
            foreach (var kvp in this.relationshipMap)
            {
                kvp.Value.AddReferencedObjectIds(azureADObj, container);
            }
        }

        /// <summary>
        /// Adds each DN held in a relationship attribute of the search result as a key with a null
        /// value. This is the map shape that CopyToAzureADObject later resolves DNs through.
        /// </summary>
        public void AddReferencedObjectDNs(AdmSearchResult searchResult, Dictionary<string, string> container)
        {
            foreach (var kvp in this.relationshipMap)
            {
                kvp.Value.AddReferencedObjectDNs(searchResult, container);
            }
        }

        /// <summary>
        /// Each relationship writes and commits its own backend attribute, so one relationship's
        /// attribute is already saved before the next relationship runs.
        /// </summary>
        public void SaveRelationships(TAzureADObject azureADObj, IAdmObject backendObj,
            Dictionary<string, Guid?> objectIdMap)
        {
            foreach (var kvp in this.relationshipMap)
            {
                kvp.Value.SaveToBackendObject(azureADObj, backendObj, objectIdMap);
            }
        }

        /// <summary>
        /// Returns the wire names whose current values must be loaded before the modifications are
        /// applied, or null when none are needed. The list can hold duplicates when several
        /// modifications touch the same descriptor.
        /// </summary>
        public List<string> GetPropertiesToLoadBeforeUpdate(IEnumerable<PropertyModification> mods)
        {
            List<string> azureProps = null;
            foreach (PropertyModification mod in mods)
            {
                // A modification whose control code is the enum's zero value carries no operation
                // and needs nothing loaded.
                if (mod.ControlCode == default(ADS_PROPERTY_OPERATION_ENUM))
                {
                    continue;
                }
                string backendAttr = AzureADAttributeMap.ToBackendAttribute(mod.PropertyName);
                // A plain CLEAR does not depend on the old value. The exception is an attribute
                // that feeds a composite descriptor, which falls through to the descriptor check.
                if ((mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR) &&
                    !this.backendNamesOfCompositeParts.Contains(backendAttr))
            {
                    continue;
                }

                List<AzureADPropertyInfo> propInfos;
                if (!this.backendName2PropMap.TryGetValue(backendAttr, out propInfos))
                {
                    continue;
                }

                foreach (AzureADPropertyInfo propInfo in propInfos)
                {
                    // APPEND and DELETE compare against the current value, so they always need it
                    // loaded. UPDATE and composite CLEAR need it only when the descriptor asks for
                    // it.
                    bool appendOrDelete = (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                        || (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE);
                    if (!appendOrDelete
                        && !propInfo.IsCurrentValueRequiredForModification(mod.PropertyName))
                    {
                        continue;
                    }
                    if (azureProps == null)
                    {
                        azureProps = new List<string>();
                    }
                    azureProps.AddRange(propInfo.AzureADPropertyNames);
                }
            }
            return azureProps;
        }

        /// <summary>
        /// Applies one ADSI-style modification to the Graph object through every descriptor mapped
        /// to the attribute. Returns the wire names that changed, or null when nothing changed.
        /// CLEAR and UPDATE always count as a change; APPEND and DELETE count only when the
        /// descriptor reports one.
        /// </summary>
        public IList<string> ApplyModification(TAzureADObject obj, PropertyModification mod)
        {
            ExceptionHelper.ThrowIfNull(obj, nameof(obj));
            string backendAttr = AzureADAttributeMap.ToBackendAttribute(mod.PropertyName);
            List<AzureADPropertyInfo> propInfos;
            if (!this.backendName2PropMap.TryGetValue(backendAttr, out propInfos))
            {
                // An attribute that no descriptor owns cannot be modified at all, and relationship
                // attributes are not in this map.
                throw new ComExceptionBuilder(ComHresult.FromWin32(ERROR_DS_ILLEGAL_MOD_OPERATION)).
                    CreateException();
            }
            List<string> modifiedAzureProps = null;
            foreach (AzureADPropertyInfo propInfo in propInfos)
            {
                bool modified;
                switch (mod.ControlCode)
                {
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                        propInfo.SetAdsiValue(obj, mod.PropertyName, null);
                        modified = true;
                        break;
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                        propInfo.SetAdsiValue(obj, mod.PropertyName, mod.Values);
                        modified = true;
                        break;
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                        // Append and delete need a single owner of the attribute. With two
                        // descriptors, the check fails on the first pass of the loop, before
                        // either descriptor is touched.
                        if (1 != propInfos.Count)
                        {
                            throw new ComExceptionBuilder(ComHresult.FromWin32(ERROR_DS_ILLEGAL_MOD_OPERATION)).
                                CreateException();
                        }
                        if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                        {
                            modified = propInfo.AppendAdsiValues(obj, mod.PropertyName, mod.Values);
                        }
                        else
                        {
                            modified = propInfo.DeleteAdsiValues(obj, mod.PropertyName, mod.Values);
                        }
                        break;
                    // Any other control code, including zero, is rejected.
                    default:
                        throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER).
                            CreateException();
                }
                if (modified)
                {
                    if (modifiedAzureProps == null)
                    {
                        modifiedAzureProps = new List<string>();
                    }
                    modifiedAzureProps.AddRange(propInfo.AzureADPropertyNames);
                }
            }
            return modifiedAzureProps;
        }

        /// <summary>
        /// Fills the requested Azure AD properties of obj from a backend search result. A
        /// descriptor receives the values of each of its backend attributes in turn, keyed by the
        /// ADSI name, or by the backend name when FromBackendAttribute gives null. Relationship
        /// properties resolve their DNs through resolveDNsMap. Unknown names are ignored.
        /// </summary>
        public void CopyToAzureADObject(AdmSearchResult searchResult, IEnumerable<string> azureProperties,
            Dictionary<string, string> resolveDNsMap, TAzureADObject obj)
        {
            foreach (string azureProp in azureProperties)
            {
                AzureADPropertyInfo propInfo;
                if (this.azureADName2PropMap.TryGetValue(azureProp, out propInfo))
                {
                    foreach (string backendProp in propInfo.BackendPropertyNames)
                    {
                        object[] values = searchResult.GetValues<object>(backendProp);
                        string adsiProp = AzureADAttributeMap.FromBackendAttribute(backendProp) ?? backendProp;
                        propInfo.SetAdsiValue(obj, adsiProp, values);
                    }
                    continue;
                }
                IAzureADRelationshipInfo relationship;
                if (this.relationshipMap.TryGetValue(azureProp, out relationship))
                {
                    relationship.CopyToAzureADObject(searchResult, obj, resolveDNsMap);
                }
            }
        }

        /// <summary>
        /// Pulls the selected member names out of the expression and maps them as the overload
        /// below does.
        /// </summary>
        public string[] ToBackendProperties(Expression<Func<TAzureADObject, object>> selectExpression)
        {
            IEnumerable<string> azureADProps = AzureADExtensions.ExtractPropertyNames(selectExpression, false);
            return ToBackendProperties(azureADProps);
        }

        /// <summary>
        /// Returns the distinct backend attributes, compared without case, that are needed to read
        /// the given Azure AD names. A name matching neither map adds nothing, and the order of the
        /// array is not defined.
        /// </summary>
        public string[] ToBackendProperties(IEnumerable<string> azureADProps)
        {
            HashSet<string> backendProps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string azureADProp in azureADProps)
            {
                AzureADPropertyInfo propInfo;
                if (this.azureADName2PropMap.TryGetValue(azureADProp, out propInfo))
                {
                    backendProps.UnionWith(propInfo.BackendPropertyNames);
                    continue;
                }
                IAzureADRelationshipInfo relationshipInfo;
                if (this.relationshipMap.TryGetValue(azureADProp, out relationshipInfo))
                {
                    backendProps.Add(relationshipInfo.BackendPropertyName);
                }
            }
            return backendProps.ToArray();
        }

        /// <summary>
        /// Maps an ADSI attribute name to the wire names of every descriptor that uses its backend
        /// attribute, or null when none does. Relationship attributes are not looked up here.
        /// </summary>
        public string[] AdsiToAzurePropertyNames(string adsiPropertyName)
        {
            String adsLdapParts = AzureADAttributeMap.ToBackendAttribute(adsiPropertyName);
            if (!this.backendName2PropMap.TryGetValue(adsLdapParts, out var propInfos))
            {
                return null;
            }

            List<String> paths = new List<string>();
            foreach (var prop in propInfos)
            {
                paths.AddRange(prop.AzureADPropertyNames);
            }

            return paths.ToArray();
        }

        /// <summary>
        /// Uses the JsonPropertyName attribute when it has a non-blank name; otherwise the member
        /// name is converted to lower camel case by StringHelper.
        /// </summary>
        protected static string GetMemberWireName(MemberExpression expression)
        {
            MemberInfo memberInfo = expression.Member;
            var jsonAttr = memberInfo.GetCustomAttribute<JsonPropertyNameAttribute>();
            if (jsonAttr != null && !string.IsNullOrWhiteSpace(jsonAttr.Name))
            {
                return jsonAttr.Name;
            }
            return StringHelper.ConvertIdentifierToLowerCamelCase(memberInfo.Name);
        }

        /// <summary>
        /// Queues one value in the backend object's property cache under the given control code. A
        /// missing entry, or one with a zero code, is replaced by a new single-value entry. An
        /// entry already queued with the same code gets the value added. An entry queued with a
        /// different code is left as it is, and the value is dropped.
        /// </summary>
        protected static void AddPropertyValueChange(IAdmObject backendObject, string propertyName,
            ADS_PROPERTY_OPERATION_ENUM controlCode, object value)
        {
            IAdmPropertyList propList = (IAdmPropertyList)backendObject;
            IADsPropertyEntry entry;
            // A COMException from Item is treated the same as having no pending entry for the
            // property.
            try
            {
                entry = (IADsPropertyEntry)((IADsPropertyList)propList).Item(propertyName);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                entry = null;
            }
            if ((null == entry) || (default(ADS_PROPERTY_OPERATION_ENUM) == entry.ControlCode))
            {
                // The ADSI type of a new entry is taken from this first value; later additions
                // keep the entry's existing ADsType.
                entry = new AdsPropertyEntry(propertyName,
                    AdsType.GetAdsType(value).Type, controlCode, new object[] { value });
            }
            else if (entry.ControlCode != controlCode)
            {
                return;
            }
            else
            {
                // For example, an entry holding [x, y] is rewritten as [x, y, value] under the
                // same code and ADsType.
                object[] values = AdsPropertyEntry.ExtractRawValues<object>(entry);
                object[] newValues = new object[values.Length + 1];
                values.CopyTo(newValues, 0);
                newValues[newValues.Length - 1] = value;
                entry = new AdsPropertyEntry(propertyName, entry.ADsType, controlCode,
                    newValues);
            }
            ((IADsPropertyList)propList).PutPropertyItem(entry);
        }

        /// <summary>
        /// Builds the setter (obj, v) =&gt; obj.Member = v by reusing the getter's body as the
        /// assignment target. The body must be assignable, such as a writable property access, or
        /// building or compiling the lambda fails. Expression.Variable returns a
        /// ParameterExpression, so it can serve as the second lambda parameter.
        /// </summary>
        private static Expression<Action<TAzureADObject,TPropValue>> MakeSet<TPropValue>(
            Expression<Func<TAzureADObject,TPropValue>> propertyExpression)
        {
            var p = propertyExpression.Parameters[0];
            var v = Expression.Variable(typeof(TPropValue), "v");
            return Expression.Lambda<Action<TAzureADObject,TPropValue>>(
                Expression.Assign(propertyExpression.Body, v), p, v);
        }

        #region AzureADPropertyInfo classes

        /// <summary>
        /// Base descriptor: it links one or more Azure AD names to one or more backend attributes
        /// and converts values both ways. Subclasses supply the names and the set, append and
        /// delete behaviour.
        /// </summary>
        protected abstract class AzureADPropertyInfo
        {
            public abstract IList<string> AzureADPropertyNames { get; }
            public abstract IList<string> BackendPropertyNames { get; }

            public virtual bool IsComposite
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// relativePaths maps wire names to requested sub-paths. It may be null, as it is when
            /// CopyToDeletedBackendObject calls this method.
            /// </summary>
            public abstract void CopyToBackendObject(TAzureADObject obj,
                IDictionary<string, IList<string>> relativePaths, IAdmObject backendObj);

            public virtual bool IsCurrentValueRequiredForModification(string adsiPropertyName)
            {
                return false;
            }

            /// <summary>
            /// ApplyModification passes null values for CLEAR, so implementations treat null as
            /// clearing the property.
            /// </summary>
            public abstract void SetAdsiValue(TAzureADObject obj, string adsiPropertyName,
                IReadOnlyCollection<object> values);

            /// <summary>
            /// Returns true only when the object really changed, because the binder builds its list
            /// of modified names from this result.
            /// </summary>
            public abstract bool AppendAdsiValues(TAzureADObject obj, string adsiPropertyName,
                IReadOnlyCollection<object> values);

            public abstract bool DeleteAdsiValues(TAzureADObject obj, string adsiPropertyName,
                IReadOnlyCollection<object> values);

            public virtual void CopyToDeletedBackendObject(TAzureADObject obj, IAdmObject backendObj, bool initialSync)
            {
                if (!initialSync)
                {
                    return;
                }
                // Copy only during initial sync.
                CopyToBackendObject(obj, null, backendObj);
            }
        }

        /// <summary>
        /// Descriptor with exactly one wire name. It picks that name's relative paths out of the
        /// dictionary, or passes null, and hands them to the typed overload.
        /// </summary>
        protected abstract class SingleAzureADPropertyInfo : AzureADPropertyInfo
        {
            protected abstract string AzureADPropertyName { get; }

            public override IList<string> AzureADPropertyNames
            {
                get
                {
                    return new string[] { this.AzureADPropertyName };
                }
            }

            public override void CopyToBackendObject(TAzureADObject obj, IDictionary<string, IList<string>> relativePaths,
                IAdmObject backendObj)
            {
                IList<string> paths = null;
                if (relativePaths != null)
                {
                    relativePaths.TryGetValue(this.AzureADPropertyName, out paths);
                }
                this.CopyToBackendObject(obj, paths, backendObj);
            }

            protected abstract void CopyToBackendObject(TAzureADObject obj, IList<string> relativePaths,
                IAdmObject backendObj);
        }

        /// <summary>
        /// Maps one Graph property, given as a member-access lambda, to one backend attribute.
        /// Values pass through unchanged unless a subclass overrides ConvertToAdsiValue or
        /// ConvertToAzureValue.
        /// </summary>
        protected class SimpleAzureADPropertyInfo<TPropValue> : SingleAzureADPropertyInfo
        {
            private readonly Func<TAzureADObject, TPropValue> propertyGetter;
            private readonly Action<TAzureADObject, TPropValue> propertySetter;
            private readonly string azureADPropertyName;
            private readonly string backendProperty;
            /// <summary>
            /// When set, a deleted backend object gets this value on every sync, not only on the
            /// initial one.
            /// </summary>
            private readonly bool alwaysUpdateDeletedObject;

            public SimpleAzureADPropertyInfo(Expression<Func<TAzureADObject, TPropValue>> propertyExpression,
                string backendProperty, bool alwaysUpdateDeletedObject = false)
            {
                // The cast on the expression body requires a member access such as x => x.Prop;
                // any other body throws InvalidCastException here.
                this.propertyGetter = propertyExpression.Compile();
                this.propertySetter = AzureADPropertyBinder<TAzureADObject>.MakeSet(propertyExpression).Compile();
                this.azureADPropertyName = GetMemberWireName((MemberExpression)propertyExpression.Body);
                this.backendProperty = backendProperty;
                this.alwaysUpdateDeletedObject = alwaysUpdateDeletedObject;
            }

            protected override string AzureADPropertyName
            {
                get
                {
                    return this.azureADPropertyName;
                }
            }

            public override IList<string> BackendPropertyNames
            {
                get
                {
                    return new string[] { this.backendProperty };
                }
            }

            /// <summary>
            /// relativePaths is ignored, because a simple property is copied whole.
            /// </summary>
            protected override void CopyToBackendObject(TAzureADObject obj, IList<string> relativePaths,
                IAdmObject backendObj)
            {
                var value = this.propertyGetter(obj);
                this.SetValueToBackendObject(value, backendObj);
            }

            public override void CopyToDeletedBackendObject(TAzureADObject obj, IAdmObject backendObj, bool initialSync)
            {
                if (!initialSync && !this.alwaysUpdateDeletedObject)
                {
                    return;
                }
                // Copy only during initial sync or if property is forced to always update in the deleted object
                this.CopyToBackendObject(obj, null, backendObj);
            }

            /// <summary>
            /// Clearing puts an explicit null under the wire name in AdditionalData, creating a
            /// case-insensitive dictionary if none exists, and sets the typed property to its
            /// default. Setting a value removes that null marker again and drops AdditionalData
            /// once it is empty.
            /// </summary>
            public override void SetAdsiValue(TAzureADObject obj, string adsiPropertyName,
                IReadOnlyCollection<object> values)
            {
                if (null == values)
                {
                    obj.AdditionalData ??= new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    obj.AdditionalData[this.azureADPropertyName] = null;
                    this.propertySetter(obj, default(TPropValue));
                }
                else
                {
                    var value = ConvertToAzureValue(values);
                    this.propertySetter(obj, value);
                    var additionalData = obj.AdditionalData;
                    if (additionalData != null)
                    {
                        if (additionalData.ContainsKey(this.azureADPropertyName))
                        {
                            additionalData.Remove(this.azureADPropertyName);
                            if (additionalData.Count == 0)
                            {
                                obj.AdditionalData = null;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Append on a single-valued property. An empty collection or a lone null does nothing.
            /// More than one value fails. A property at its default takes the value. Appending the
            /// value already held returns false, and a different value fails with the single-value
            /// constraint.
            /// </summary>
            public override bool AppendAdsiValues(TAzureADObject obj, string adsiPropertyName,
                IReadOnlyCollection<object> values)
            {
                // Ignore one null value which is considered equivalent to empty collection.
                if (CollectionExtensions.IsNullOrEmpty(values)
                    || ((1 == values.Count) && (null == values.ElementAt(0))))
                {
                    return false;
                }
                if (values.Count > 1)
                {
                    throw new ComExceptionBuilder(ComHresult.FromWin32(ERROR_DS_SINGLE_VALUE_CONSTRAINT)).CreateException();
                }
                TPropValue currentValue = this.PropertyGetter(obj);
                // Example: when the current value is the default, appending A sets A and returns
                // true. When it is A, appending A returns false. When it is A, appending B throws.
                if (AzureADPropertyValueComparer<TPropValue>.Instance.Equals(currentValue, default(TPropValue)))
                {
                    this.SetAdsiValue(obj, adsiPropertyName, values);
                    return true;
                }
                TPropValue newValue = this.ConvertToAzureValue(values);
                if (!AzureADPropertyValueComparer<TPropValue>.Instance.Equals(newValue, currentValue))
                {
                    throw new ComExceptionBuilder(ComHresult.FromWin32(ERROR_DS_SINGLE_VALUE_CONSTRAINT)).CreateException();
                }
                return false;
            }

            /// <summary>
            /// Converts each given value on its own and clears the property when any of them equals
            /// the current value. For example, with current A, deleting [B, A] clears the property
            /// and returns true, while deleting [B] returns false.
            /// </summary>
            public override bool DeleteAdsiValues(TAzureADObject obj, string adsiPropertyName, IReadOnlyCollection<object> values)
            {
                // Ignore one null value which is considered equivalent to empty collection. 
                if (CollectionExtensions.IsNullOrEmpty(values)
                    || ((1 == values.Count) && (null == values.ElementAt(0))))
                {
                    return false;
                }

                TPropValue currentValue = this.PropertyGetter(obj);
                if (values.Any(v => AzureADPropertyValueComparer<TPropValue>.Instance.Equals(
                    ConvertToAzureValue(new object[] { v }), currentValue)))
                {
                    this.SetAdsiValue(obj, adsiPropertyName, null);
                    return true;
                }
                return false;
            }

            protected Func<TAzureADObject, TPropValue> PropertyGetter
            {
                get
                {
                    return this.propertyGetter;
                }
            }

            protected Action<TAzureADObject, TPropValue> PropertySetter
            {
                get
                {
                    return this.propertySetter;
                }
            }

            /// <summary>
            /// A null Azure AD value is written as the converted default. A value that is not a
            /// TPropValue is skipped, and nothing is written.
            /// </summary>
            protected virtual void SetValueToBackendObject(object azureADValue, IAdmObject backendObj)
            {
                if (null == azureADValue)
                {
                    backendObj.Put(this.backendProperty, this.ConvertToAdsiValue(default(TPropValue)));
                    return;
                }
                if (azureADValue is TPropValue typedValue)
                {
                    object adsiValue = this.ConvertToAdsiValue(typedValue);
                    backendObj.Put(this.backendProperty, adsiValue);
                }
            }

            protected virtual object ConvertToAdsiValue(TPropValue value)
            {
                return value;
            }

            /// <summary>
            /// Only the first value is used. A null or empty collection, or a first value of
            /// another type, gives the default of TPropValue.
            /// </summary>
            protected virtual TPropValue ConvertToAzureValue(IReadOnlyCollection<object> values)
            {
                object adsValue = values?.FirstOrDefault();
                if (adsValue is TPropValue typedValue)
                {
                    return typedValue;
                }
                return default(TPropValue);
            }
        }

        /// <summary>
        /// Binds the display name to the backend name attribute, which receives an RDN value built
        /// from the whole object. Reading back extracts the display name from that RDN value.
        /// </summary>
        protected class DisplayNameAzureADPropertyInfo : SimpleAzureADPropertyInfo<string>
        {
            public DisplayNameAzureADPropertyInfo(Expression<Func<TAzureADObject, string>> propertyExpression)
                : base(propertyExpression, "name")
            {
            }

            protected override void CopyToBackendObject(TAzureADObject obj, IList<string> relativePaths,
                IAdmObject backendObj)
            {
                // When no RDN value can be built, the name attribute is left unchanged.
                var rdnValue = AzureADRdnValue.Create(obj);
                if (null == rdnValue)
                {
                    return;
                }

                backendObj.Put("name", rdnValue.ToString());
            }

            protected override string ConvertToAzureValue(IReadOnlyCollection<object> values)
            {
                return AzureADRdnValue.ExtractDisplayName(base.ConvertToAzureValue(values));
            }
        }

        /// <summary>
        /// Binds a nullable DateTimeOffset to a backend attribute that stores a date-time, or a
        /// large integer when the attribute's schema base syntax is Int64.
        /// </summary>
        protected class DateTimeAzureADPropertyInfo : SimpleAzureADPropertyInfo<DateTimeOffset?>
        {
            private readonly bool backendPropertyLargeInt;

            public DateTimeAzureADPropertyInfo(Expression<Func<TAzureADObject, DateTimeOffset?>> propertyExpression,
                string backendProperty)
                : base(propertyExpression, backendProperty)
            {
                // The backend schema is read here, in the constructor, so backend server info must
                // be available when the descriptor is built.
                var serverInfo = ServerInfoFactory.GetBackendServerInfo();
                var attributeSyntax = serverInfo.DirectorySchema.GetAttributeSyntax(backendProperty);
                if (attributeSyntax.Type.GetBaseSyntax() == SyntaxType.Int64)
                {
                    this.backendPropertyLargeInt = true;
                }
            }

            protected override object ConvertToAdsiValue(DateTimeOffset? value)
            {
                if (!value.HasValue)
                {
                    return null;
                }

                var date = value.Value.UtcDateTime.Date;
                // A UTC date equal to the minimum date, or to the day after it, is written as
                // null, the same as having no value.
                if ((date == DateTimeOffset.MinValue.Date) || (date == DateTimeOffset.MinValue.Date.AddDays(1)))
                {
                    return null;
                }

                var utcDt = value.Value.UtcDateTime;

                if (this.backendPropertyLargeInt)
                {
                    return AdsiConvert.ToAdsLargeInteger(utcDt);
                }

                return utcDt;
            }

            /// <summary>
            /// Reads the first value only. A long or an IADsLargeInteger is converted through
            /// AdsiConvert, a DateTime is wrapped directly, and any other type throws
            /// E_ADS_BAD_PARAMETER.
            /// </summary>
            protected override DateTimeOffset? ConvertToAzureValue(IReadOnlyCollection<object> values)
            {
                if (null == values)
                {
                    return null;
                }
                var value = values.ElementAt(0);
                return value switch
                {
                    long l => new DateTimeOffset(AdsiConvert.ToDateTime(l)),
                    System.DateTime dt => new DateTimeOffset(dt),
                    IADsLargeInteger largeInteger => new DateTimeOffset(AdsiConvert.ToDateTime(largeInteger)),
                    _ => throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER).CreateException()
                };
            }
        }

        /// <summary>
        /// Same as the simple binding to onPremisesDomainName, except that a null Azure AD value
        /// leaves the backend attribute untouched instead of writing a default.
        /// </summary>
        protected class OnPremisesDomainPropertyInfo : SimpleAzureADPropertyInfo<string>
        {
            public OnPremisesDomainPropertyInfo(Expression<Func<TAzureADObject, string>> propertyExpression)
                : base(propertyExpression, "onPremisesDomainName")
            {
            }

            protected override void SetValueToBackendObject(object azureADValue, IAdmObject backendObj)
            {
                if (null == azureADValue)
                {
                    return;
                }
                base.SetValueToBackendObject(azureADValue, backendObj);
            }
        }

        /// <summary>
        /// Stores the on-premises SID string in its binary form. A null, empty or unparsable string
        /// is written as null. Reading back takes the first value as a byte array and formats it as
        /// a SID string.
        /// </summary>
        protected abstract class OnPremisesSecurityIdentifierPropertyInfoBase : SimpleAzureADPropertyInfo<string>
        {
            protected OnPremisesSecurityIdentifierPropertyInfoBase(Expression<Func<TAzureADObject, string>> propertyExpression)
                : base(propertyExpression, "onPremisesSecurityIdentifier")
            {
            }

            protected override object ConvertToAdsiValue(string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }
                if (!Sid.TryParse(value, out var sid))
                {
                    return null;
                }
                return sid.GetBinaryForm();
            }

            protected override string ConvertToAzureValue(IReadOnlyCollection<object> values)
            {
                if (CollectionExtensions.IsNullOrEmpty(values))
                {
                    return null;
                }
                Sid sid = new Sid((byte[])values.ElementAt(0), 0);
                return sid.ToString();
            }
        }

        /// <summary>
        /// Binds a Graph list property to a backend attribute and converts each element through the
        /// TValue overloads. With backendSingleValued, only the first converted element is written
        /// to the backend.
        /// </summary>
        protected class MultiValuedAzureADPropertyInfo<TValue>
            : SimpleAzureADPropertyInfo<List<TValue>>
        {
            private readonly bool backendSingleValued;
            public MultiValuedAzureADPropertyInfo(
                Expression<Func<TAzureADObject, List<TValue>>> propertyExpression,
                string backendProperty, bool backendSingleValued = false)
                : base(propertyExpression, backendProperty)
            {
                this.backendSingleValued = backendSingleValued;
            }

            public override void SetAdsiValue(TAzureADObject obj,
                string adsiPropertyName, IReadOnlyCollection<object> values)
            {
                // Clearing sets an empty list, not null, and unlike the base class it does not
                // touch AdditionalData.
                if (null == values)
                {
                    this.PropertySetter(obj, new List<TValue>());
                }
                else
                {
                    base.SetAdsiValue(obj, adsiPropertyName, values);
                }
            }

            /// <summary>
            /// Merges the values into the current list and skips any already present by the
            /// comparer, including repeats within the appended values. For example, [a, b] with [b,
            /// c, c] appended becomes [a, b, c] and returns true.
            /// </summary>
            public override bool AppendAdsiValues(TAzureADObject obj, string adsiPropertyName,
                IReadOnlyCollection<object> values)
            {
                if (CollectionExtensions.IsNullOrEmpty(values))
                {
                    return false;
                }
                bool modified = false;
                var existingValues = this.PropertyGetter(obj);
                var appendingValues = values.Select(this.ConvertToAzureValue);
                var newValues = new List<TValue>();
                if (existingValues != null)
                {
                    newValues.AddRange(existingValues);
                }
                foreach (var appendingValue in appendingValues)
                {
                    if (!newValues.Contains(appendingValue, AzureADPropertyValueComparer<TValue>.Instance))
                    {
                        newValues.Add(appendingValue);
                        modified = true;
                    }
                }
                if (modified)
                {
                    // The merged list is converted back to ADSI values and stored through
                    // SetAdsiValue, so it takes the same path that removes any null marker in
                    // AdditionalData.
                    this.SetAdsiValue(obj, adsiPropertyName,
                        newValues.ConvertAll(this.ConvertToAdsiValue).ToArray());
                }
                return modified;
            }

            /// <summary>
            /// Keeps every existing element that matches none of the deleted values. For example,
            /// [a, b, c] minus [b, x] becomes [a, c]. When nothing remains, SetAdsiValue receives
            /// null, which sets an empty list.
            /// </summary>
            public override bool DeleteAdsiValues(TAzureADObject obj, string adsiPropertyName, IReadOnlyCollection<object> values)
            {
                if (CollectionExtensions.IsNullOrEmpty(values))
                {
                    return false;
                }
                var existingValues = this.PropertyGetter(obj);
                if (existingValues == null)
                {
                    return false;
                }

                var deletingValues = values.Select(this.ConvertToAzureValue).ToArray();

                bool modified = false;
                List<TValue> newValues = null;
                foreach (var existingValue in existingValues)
                {
                    if (deletingValues.Contains(existingValue, AzureADPropertyValueComparer<TValue>.Instance))
                    {
                        modified = true;
                        continue;
                    }
                    newValues ??= new List<TValue>();
                    newValues.Add(existingValue);
                }
                if (modified)
                {
                    this.SetAdsiValue(obj, adsiPropertyName, CollectionExtensions.IsNullOrEmpty(newValues)
                        ? null
                        : newValues.ConvertAll(this.ConvertToAdsiValue).ToArray());
                }
                return modified;
            }

            /// <summary>
            /// A null or empty list becomes null in the backend. With backendSingleValued, [a, b]
            /// is written as just a.
            /// </summary>
            protected override object ConvertToAdsiValue(List<TValue> value)
            {
                if (null == value)
                {
                    return null;
                }
                var adsValues = value.Select(this.ConvertToAdsiValue).ToArray();
                if (0 == adsValues.Length)
                {
                    return null;
                }
                if (this.backendSingleValued)
                {
                    return adsValues[0];
                }
                return adsValues;
            }

            /// <summary>
            /// A null or empty input gives null rather than an empty list.
            /// </summary>
            protected override List<TValue> ConvertToAzureValue(IReadOnlyCollection<object> values)
            {
                if (CollectionExtensions.IsNullOrEmpty(values))
                {
                    return null;
                }
                else
                {
                    return values.Select(this.ConvertToAzureValue).ToList();
                }
            }

            protected virtual object ConvertToAdsiValue(TValue value)
            {
                return value;
            }

            /// <summary>
            /// This is a plain cast, so a value of another type throws InvalidCastException.
            /// </summary>
            protected virtual TValue ConvertToAzureValue(object value)
            {
                return (TValue)value;
            }
        }

        #endregion AzureADPropertyInfo classes

        #region AzureADRelationshipInfo classes

        protected abstract class AzureADRelationshipInfo<TPropValue> : IAzureADRelationshipInfo
        {
            private readonly Func<TAzureADObject, TPropValue> propGetter;
            private readonly Action<TAzureADObject, TPropValue> propertySetter;
            private readonly string azureADPropertyName;
            private readonly string backendPropertyName;

            protected AzureADRelationshipInfo(Expression<Func<TAzureADObject, TPropValue>> propertyExpression,
                string backendProperty)
            {
                this.propGetter = propertyExpression.Compile();
                this.propertySetter = AzureADPropertyBinder<TAzureADObject>.MakeSet(propertyExpression).Compile();
                this.azureADPropertyName = GetMemberWireName((MemberExpression)propertyExpression.Body);
                this.backendPropertyName = backendProperty;
            }

            public string AzureADPropertyName
            {
                get
                {
                    return this.azureADPropertyName;
                }
            }

            public string BackendPropertyName
            {
                get
                {
                    return this.backendPropertyName;
                }
            }

            /// <summary>
            /// When the delta key exists, only its entries are used, whether stored as an array or
            /// as an untyped node readable as a list. The method returns even when the delta value
            /// has neither shape, so the typed property is never read in that case.
            /// </summary>
            public void AddReferencedObjectIds(TAzureADObject azureADObj, Dictionary<string, Guid?> container)
            {
                if (azureADObj.AdditionalData != null)
                {
                    string additionalDataKey = this.GetAdditionalDataKey();
                    if (azureADObj.AdditionalData.TryGetValue(additionalDataKey, out var deltaValue))
                    {
                        if (deltaValue is AzureADRelationshipValue[] deltaRelationships)
                        {
                            AzureADRelationshipInfo<TPropValue>.AddReferencedObjectIds(deltaRelationships, container);
                        }
                        else if (deltaValue is UntypedNode node && node.TryGetValue(out List<AzureADRelationshipValue> deltaList))
                        {
                            AzureADRelationshipInfo<TPropValue>.AddReferencedObjectIds(deltaList, container);
                        }
                        return;
                    }
                }
                var azureValue = this.propGetter(azureADObj);
                if (null != azureValue)
                {
                    if (azureValue is DirectoryObject relObj)
                    {
                        AzureADRelationshipInfo<TPropValue>.AddReferencedObjectIds(relObj, container);
                    }
                    else if (azureValue is IList<DirectoryObject> relList)
                    {
                        foreach (var obj in relList)
                        {
                            AzureADRelationshipInfo<TPropValue>.AddReferencedObjectIds(obj, container);
                        }
                    }
                }
            }

            /// <summary>
            /// Empty ids, and ids already present, are skipped. Container keys stay unique, and
            /// values already resolved are not reset to null.
            /// </summary>
            private static void AddReferencedObjectIds(IList<AzureADRelationshipValue> azureADValue,
                Dictionary<string, Guid?> container)
            {
                if (azureADValue == null)
                {
                    return;
                }
                foreach (AzureADRelationshipValue listedValue in azureADValue)
                {
                    if (!string.IsNullOrEmpty(listedValue.Id) && !container.ContainsKey(listedValue.Id))
                    {
                        container.Add(listedValue.Id, null);
                    }
                }
            }

            /// <summary>
            /// A referenced object with an empty id, or with an id already in the container, adds
            /// nothing.
            /// </summary>
            private static void AddReferencedObjectIds(DirectoryObject azureADValue,
                 Dictionary<string, Guid?> container)
            {
                if (string.IsNullOrEmpty(azureADValue.Id))
                {
                    return;
                }
                if (container.ContainsKey(azureADValue.Id))
                {
                    return;
                }
                container.Add(azureADValue.Id, null);
            }

            /// <summary>
            /// Keys already present are left untouched, which keeps any DN that was already
            /// resolved.
            /// </summary>
            public void AddReferencedObjectDNs(AdmSearchResult searchResult, Dictionary<string, string> container)
            {
                var values = searchResult.GetValues<string>(this.BackendPropertyName);
                if (null != values)
                {
                    foreach (var value in values)
                    {
                        if (!container.ContainsKey(value))
                        {
                            container.Add(value, null);
                        }
                    }
                }
            }

            /// <summary>
            /// Uses the same precedence as AddReferencedObjectIds. AfterSaveToBackendObject runs
            /// only after one of the recognized value shapes was saved, not for a null or
            /// unrecognized value.
            /// </summary>
            public void SaveToBackendObject(TAzureADObject azureADObj, IAdmObject backendObj,
                Dictionary<string, Guid?> objectIdMap)
            {
                if (azureADObj.AdditionalData != null)
                {
                    string additionalDataKey = this.GetAdditionalDataKey();
                    if (azureADObj.AdditionalData.TryGetValue(additionalDataKey, out var deltaValue))
                    {
                        if (deltaValue is AzureADRelationshipValue[] deltaRelationships)
                        {
                            this.SaveToBackendObject(deltaRelationships, backendObj, objectIdMap);
                            this.AfterSaveToBackendObject(azureADObj, backendObj);
                        }
                        else if (deltaValue is UntypedNode node && node.TryGetValue(out List<AzureADRelationshipValue> deltaList))
                        {
                            this.SaveToBackendObject(deltaList, backendObj, objectIdMap);
                            this.AfterSaveToBackendObject(azureADObj, backendObj);
                        }
                        return;
                    }
                }
                var azureValue = this.propGetter(azureADObj);
                if (null != azureValue)
                {
                    if (azureValue is DirectoryObject relObj)
                    {
                        this.SaveToBackendObject(relObj, backendObj, objectIdMap);
                        this.AfterSaveToBackendObject(azureADObj, backendObj);
                    }
                    else if (azureValue is IList<DirectoryObject> relList)
                    {
                        this.SaveToBackendObject(relList, backendObj, objectIdMap);
                        this.AfterSaveToBackendObject(azureADObj, backendObj);
                    }
                }
            }

            /// <summary>
            /// Delta entries with Removed null become appends, and the others become deletes. Ids
            /// without a resolved GUID are skipped. Deletes are committed before appends, so an id
            /// both removed and added in one delta ends up present.
            /// </summary>
            private void SaveToBackendObject(IList<AzureADRelationshipValue> azureADValue,
                IAdmObject backendObj, Dictionary<string, Guid?> objectIdMap)
            {
                if (azureADValue == null)
                {
                    return;
                }
                List<string> appendDNs = null;
                List<string> deleteDNs = null;
                foreach (AzureADRelationshipValue relValue in azureADValue)
                {
                    if (string.IsNullOrEmpty(relValue.Id))
                    {
                        continue;
                    }
                    string relDN = ConvertToBackendValue(relValue.Id, objectIdMap);
                    if (relDN == null)
                    {
                        continue;
                    }
                    List<string> valuesToUpdate;
                    if (null == relValue.Removed)
                    {
                        appendDNs ??= new List<string>();
                        valuesToUpdate = appendDNs;
                    }
                    else
                    {
                        deleteDNs ??= new List<string>();
                        valuesToUpdate = deleteDNs;
                    }
                    valuesToUpdate.Add(relDN);
                }
                if (null != deleteDNs)
                {
                    backendObj.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                        this.backendPropertyName, deleteDNs.ToArray());
                    backendObj.SetInfoEx(new string[] { this.backendPropertyName });
                }
                if (null != appendDNs)
                {
                    backendObj.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                        this.backendPropertyName, appendDNs.ToArray());
                    backendObj.SetInfoEx(new string[] { this.backendPropertyName });
                }
            }

            /// <summary>
            /// Replaces the attribute with one DN and commits it. An empty or unresolved id leaves
            /// the attribute unchanged.
            /// </summary>
            private void SaveToBackendObject(DirectoryObject azureADValue, IAdmObject backendObj,
                Dictionary<string, Guid?> objectIdMap)
            {
                if (string.IsNullOrEmpty(azureADValue.Id))
                {
                    return;
                }

                string backendValue = ConvertToBackendValue(azureADValue.Id, objectIdMap);
                if (null == backendValue)
                {
                    return;
                }

                backendObj.Put(this.backendPropertyName, backendValue);
                backendObj.SetInfoEx(new string[] { this.backendPropertyName });
            }

            /// <summary>
            /// Appends rather than replaces, so backend values missing from the list are kept. For
            /// example, four objects with one unresolved id yield three values, and Array.Resize
            /// trims the unused slot.
            /// </summary>
            private void SaveToBackendObject(IList<DirectoryObject> azureObjects, IAdmObject backendObj,
                Dictionary<string, Guid?> objectIdMap)
            {
                object[] values = new object[azureObjects.Count];
                int i = 0;
                foreach (DirectoryObject azureObj in azureObjects)
                {
                    if (string.IsNullOrEmpty(azureObj.Id))
                    {
                        continue;
                    }
                    string backendValue = ConvertToBackendValue(azureObj.Id, objectIdMap);
                    if (null == backendValue)
                    {
                        continue;
                    }
                    values[i] = backendValue;
                    i++;
                }
                if (i == 0)
                {
                    return;
                }
                Array.Resize(ref values, i);
                backendObj.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                    this.backendPropertyName, values);
                backendObj.SetInfoEx(new object[] { this.backendPropertyName });
            }

            /// <summary>
            /// Returns the GUID-based path for the id, or null when the id is absent from the map
            /// or still maps to null.
            /// </summary>
            private static string ConvertToBackendValue(string azureADValue, Dictionary<string, Guid?> objectIdMap)
            {
                if (!objectIdMap.TryGetValue(azureADValue, out Guid? guid) || guid == null)
                {
                    return null;
                }
                return new AdsPath(guid.Value).Path;
            }

            /// <summary>
            /// The property is always assigned with the subclass's result. Whatever it held before
            /// is overwritten, even when no DN resolves.
            /// </summary>
            public void CopyToAzureADObject(AdmSearchResult searchResult, TAzureADObject azureADObject,
                Dictionary<string, string> resolveDNsMap)
            {
                var adsValues = searchResult.GetValues<string>(this.backendPropertyName);
                TPropValue propValue = this.ConvertToAzureValue(adsValues, resolveDNsMap);
                this.propertySetter(azureADObject, propValue);
            }

            /// <summary>
            /// Hook that runs after a successful save; by default it does nothing.
            /// </summary>
            protected virtual void AfterSaveToBackendObject(TAzureADObject azureADObj, IAdmObject backendObj)
            {
            }

            /// <summary>
            /// For a wire name such as members, the key is members@delta.
            /// </summary>
            private string GetAdditionalDataKey()
            {
                return this.azureADPropertyName + "@delta";
            }

            protected abstract TPropValue ConvertToAzureValue(string[] adsValues,
                Dictionary<string, string> resolveDNsMap);
        }

        /// <summary>
        /// Non-generic view of a relationship binding, which lets the binder keep relationships
        /// with different value types in one map.
        /// </summary>
        protected interface IAzureADRelationshipInfo
        {
            string AzureADPropertyName { get; }
            string BackendPropertyName { get; }
            void AddReferencedObjectIds(TAzureADObject azureADObj, Dictionary<string, Guid?> container);
            void AddReferencedObjectDNs(AdmSearchResult searchResult, Dictionary<string, string> container);
            void SaveToBackendObject(TAzureADObject azureADObj, IAdmObject backendObj, Dictionary<string, Guid?> objectIdMap);
            void CopyToAzureADObject(AdmSearchResult searchResult, TAzureADObject azureADObject, 
                Dictionary<string, string> resolveDNsMap);
        }

        #endregion AzureADRelationshipInfo classes
    }
}
