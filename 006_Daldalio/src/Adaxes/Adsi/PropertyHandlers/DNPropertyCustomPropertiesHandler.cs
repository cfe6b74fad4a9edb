/*
 * Supplies calculated properties whose values are read from another object, which the target
 * references through a DN attribute; each subclass covers one reference attribute. PrepareRead
 * takes the handled names out of the explicitly requested set and keeps them as handler state.
 * ReadProperties then binds the referenced object, loads the mapped properties in one GetInfoEx
 * call and copies each value under the calculated name. When the reference attribute itself is
 * written, the calculated values are dropped from the target's property cache.
 */
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal abstract class DNPropertyCustomPropertiesHandler : ExternalObjectPropertiesHandler
    {
        /// <summary>
        /// Map value that GetReferencedObjectProperty replaces with
        /// ExternalObjectPropertiesHandler.GetMobilePropertyName().
        /// </summary>
        protected const string MobilePropertyPlaceholder = "#mobilePlaceholder";

        /// <summary>
        /// One shared instance of each of the four subclasses.
        /// </summary>
        internal static DNPropertyCustomPropertiesHandler[] AllHandlers = new DNPropertyCustomPropertiesHandler[]
        {
            new AdmManagerPropertiesHandler(),
            new AdmSecretaryPropertiesHandler(),
            new AdmAssistantPropertiesHandler(),
            new AdmManagedByPropertiesHandler(),
        };

        /// <summary>
        /// Name of the attribute on the target that holds the referenced object's DN.
        /// </summary>
        internal abstract string GetReferencedObjectDNProperty();

        /// <summary>
        /// Maps each calculated property name to a property of the referenced object, or to
        /// MobilePropertyPlaceholder.
        /// </summary>
        protected abstract Dictionary<string, string> GetPropertyMap();

        public override IEnumerable<string> GetPropertyNames()
        {
            return GetPropertyMap().Keys;
        }

        public override void PrepareRead(ReadPropertiesContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            List<string> requestedProperties = null;

            // move the handled properties from explicitly requested to the handler state
            foreach (string propertyName in GetPropertyNames())
            {
                if (!context.ExplicitlyRequestedProperties.ContainsKey(propertyName))
                {
                    continue;
                }

                if (requestedProperties == null)
                {
                    requestedProperties = new List<string>();
                }

                requestedProperties.Add(propertyName);
                context.ExplicitlyRequestedProperties.Remove(propertyName);
            }

            if (requestedProperties != null)
            {
                context.SaveCustomPropertyHandlerState(this, requestedProperties);
            }
        }

        public override void ReadProperties(ReadPropertiesContext context)
        {
            // Builds the requested properties using values from the object specified by
            // DN in the referenced object DN property
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            // Subclasses returning false from TargetObjectMustBeBound let unbound targets
            // continue.
            if (TargetObjectMustBeBound() && !context.TargetObject.ObjectInfo.Bound)
            {
                return;
            }

            // Null when PrepareRead found none of the handled names requested.
            var requestedProperties = (List<string>)context.LoadCustomPropertyHandlerState(this);
            if (requestedProperties == null)
            {
                return;
            }

            var referencedObject = GetReferencedObject(context.TargetObject);
            if (referencedObject == null)
            {
                return;
            }

            // Keys compare without case. Names whose mapped value is missing or empty are dropped,
            // and if none remain nothing is loaded.
            var str2str = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string propertyName in requestedProperties)
            {
                var referencedObjectProperty = GetReferencedObjectProperty(propertyName);
                if (!string.IsNullOrEmpty(referencedObjectProperty))
                {
                    str2str.Add(propertyName, referencedObjectProperty);
                }
            }

            if (str2str.Count == 0)
            {
                return;
            }

            // load dependent properties
            referencedObject.GetInfoEx(str2str.Values.ToArray(), 0);

            // add calculated values
            foreach (var p in str2str)
            {
                FetchExternalObjectPropertyValue(referencedObject, context, p.Value, p.Key);
            }
        }

        public override void PrepareWrite(WritePropertiesContext context)
        {
        }

        public override void WriteProperties(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // Checked against OriginalPropertiesToWrite because handlers such as
            // CustomAttributesPropertyHandler remove entries from PropertiesToWrite during
            // PrepareWrite.
            if (context.OriginalPropertiesToWrite.ContainsKey(GetReferencedObjectDNProperty()))
            {
                // ensure all dependent properties are updated
                RemoveAllProperties(context.TargetObject.PropertyList, GetPropertyNames());
            }
        }

        /// <summary>
        /// When the referenced object has no displayName value, the value of the leaf of its DN is
        /// reported instead. Other empty properties are returned as they are.
        /// </summary>
        protected override IADsPropertyEntry GetExternalObjProperty(IAdmObject externalObject, string externalObjectPropertyName)
        {
            IADsPropertyEntry entry = base.GetExternalObjProperty(externalObject, externalObjectPropertyName);
            if (entry == null || ((object[])entry.Values).Length == 0)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals("displayName", externalObjectPropertyName))
                {
                    entry = new AdsPropertyEntry(externalObjectPropertyName,
                        ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE,
                        new string[] { externalObject.ObjectInfo.DN.Leaf.Value });
                }
            }
            return entry;
        }

        /// <summary>
        /// Returns null for names not in the map, since TryGetValue then sets the out value to
        /// null.
        /// </summary>
        internal string GetReferencedObjectProperty(string requestedProperty)
        {
            string valueStr;
            if (GetPropertyMap().TryGetValue(requestedProperty, out valueStr)
                && !string.IsNullOrEmpty(valueStr)
                && StringComparer.OrdinalIgnoreCase.Equals(valueStr, MobilePropertyPlaceholder))
            {
                return ExternalObjectPropertiesHandler.GetMobilePropertyName();
            }

            return valueStr;
        }

        /// <summary>
        /// Returns null, so no values are produced, when the target is null, no reference attribute
        /// is named, the attribute is empty, or binding throws a COMException. Other exceptions
        /// propagate.
        /// </summary>
        protected virtual IAdmObject GetReferencedObject(IAdmObject admObject)
        {
            if (admObject == null)
            {
                return null;
            }

            string referencedObjectDNProperty = GetReferencedObjectDNProperty();
            if (string.IsNullOrEmpty(referencedObjectDNProperty))
            {
                return null;
            }

            // Loads only the reference attribute, so the DN read below comes from the directory
            // rather than from an older cached value.
            admObject.GetInfoEx(new[] { referencedObjectDNProperty }, 0);
            var managerDnValue = AdsiHelper.GetAttributeValue<string>((IADsPropertyList)admObject, referencedObjectDNProperty);
            if (string.IsNullOrEmpty(managerDnValue))
            {
                return null;
            }

            var managerPath = new AdsPath(null, managerDnValue);
            try
            {
                return AdmObjectBinder.BindToObject(managerPath);
            }
            catch (COMException)
            {
                return null;
            }
        }

        protected virtual bool TargetObjectMustBeBound()
        {
            return true;
        }
    }
}
