/*
 * An Exchange multi-valued parameter whose value is a collection of calendar permission
 * modifications. Value hands out and takes in clones, so callers never share the stored
 * collection, while ValueInternal reads and writes the stored object directly through
 * GetValue/SetValue. Each permission is turned to and from property-list text with
 * AdmExchangeCalendarPermission.Serialize/Deserialize, and trustees read back are recorded in the
 * serialization context. When value references are resolved, the trustee is resolved and the
 * permission is rebuilt around the result.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    internal class AdmExchangeCalendarPermissionsValueParameter : MultiValuedExchangeParameter<AdmExchangeCalendarPermission>
    {
        public AdmExchangeCalendarPermissionsValueParameter(string directoryPropertyName) : base(directoryPropertyName)
        {
        }

        public IAdmExchangeCalendarPermissionModificationCollection Value
        {
            get
            {
                AdmExchangeCalendarPermissionModificationCollection value;
                AdmExchangeCalendarPermissionModificationCollection storedValue = this.ValueInternal;

                // An unset value is reported as a new empty collection, so this getter never
                // returns null.
                if (storedValue == null)
                {
                    value = new AdmExchangeCalendarPermissionModificationCollection();
                }
                else
                {
                    value = (AdmExchangeCalendarPermissionModificationCollection)storedValue.Clone();
                }

                return value;
            }

            set
            {
                if (value == null)
                {
                    this.ValueInternal = null;
                }
                else
                {
                    // The double cast requires the concrete collection class; any other
                    // implementation of the interface causes InvalidCastException.
                    AdmExchangeCalendarPermissionModificationCollection copy =
                        (AdmExchangeCalendarPermissionModificationCollection)(((AdmExchangeCalendarPermissionModificationCollection)value).Clone());
                    this.ValueInternal = copy;
                }
            }
        }

        public AdmExchangeCalendarPermissionModificationCollection ValueInternal
        {
            get
            {
                return (AdmExchangeCalendarPermissionModificationCollection)GetValue();
            }

            set
            {
                SetValue(value);
            }
        }

        protected override string ConvertItemToPropertyListValue(object itemValue, PropertyListSerializationContext context)
        {
            // Each item is expected to be an AdmExchangeCalendarPermission, and it is written in
            // the "right|trustee" form that Deserialize reads back.
            AdmExchangeCalendarPermission permission = (AdmExchangeCalendarPermission)itemValue;
            return AdmExchangeCalendarPermission.Serialize(permission);
        }

        protected override object ConvertPropertyListValueToItem(string propertyListValue, PropertyListSerializationContext context)
        {
            if (propertyListValue == null)
            {
                throw new ArgumentNullException("propertyListValue");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            AdmExchangeCalendarPermission permission = AdmExchangeCalendarPermission.Deserialize(propertyListValue);

            // Only a trustee that is present is added to DeserializedObjectReferences; permissions
            // that come back without one add nothing.
            if (permission.TrusteeInternal != null)
            {
                context.DeserializedObjectReferences.Add(permission.TrusteeInternal);
            }

            return permission;
        }

        protected override object ResolveValueReferencesInValue(object item, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
        {
            // Items that are not permissions, and permissions without a trustee, come back
            // unchanged.
            AdmExchangeCalendarPermission permission = item as AdmExchangeCalendarPermission;
            if (permission == null)
            {
                return item;
            }

            if (permission.TrusteeInternal == null)
            {
                return permission;
            }

            // The trustee is resolved with the resolver for AdmObjectReference, which may add
            // messages to warnings.
            AdmObjectReference itemObjRef = (AdmObjectReference)ExchangeParameterValueReferenceResolver.Create(typeof(AdmObjectReference))
                                                .ResolveValueReferences(permission.TrusteeInternal,
                                                                        context,
                                                                        parameterDisplayNameArg,
                                                                        warnings);

            if (itemObjRef == null)
            {
                // When the trustee does not resolve, the whole permission is replaced by null.
                return null;
            }

            // A new permission keeps the original access right around the resolved trustee, and
            // the input permission is not modified.
            return new AdmExchangeCalendarPermission(itemObjRef, permission.AccessRight);
        }

        protected override MultiValuedParameterModificationCollection<AdmExchangeCalendarPermission> CreateEmptyCollection()
        {
            return new AdmExchangeCalendarPermissionModificationCollection();
        }
    }
}
