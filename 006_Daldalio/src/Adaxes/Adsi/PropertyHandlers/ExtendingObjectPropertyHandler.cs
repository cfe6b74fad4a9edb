/*
 * Serves one property stored on the target's extending object rather than on the target. When the
 * property is requested, its name is added to the set loaded for the extending object. Its value
 * is later taken from that object's search result and converted for the property cache. Writes go
 * through the base handler and then straight to the extending object.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    public class ExtendingObjectPropertyHandler : SingleCustomPropertyHandler
    {
        public ExtendingObjectPropertyHandler(string propertyName, bool isReadOnly, ADSTYPEENUM adsPropertyType)
            : base(propertyName, isReadOnly, adsPropertyType)
        {
        }

        protected override void OnPropertyRequesting(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            base.OnPropertyRequesting(context);

            // The name serves as both key and value. The check keeps repeated requests for the
            // same property from adding it twice.
            if (!context.ExtendingObjectRequestedProperties.ContainsKey(PropertyName))
            {
                context.ExtendingObjectRequestedProperties.Add(PropertyName, PropertyName);
            }
        }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // Null is returned for an unbound target, a missing search result, an absent property
            // and a property with no values, so all of these read as unset.
            if (!context.TargetObject.ObjectInfo.Bound)
            {
                return null;
            }

            if (context.ExtendingObjectSearchResult == null)
            {
                return null;
            }

            if (!context.ExtendingObjectSearchResult.Properties.Contains(PropertyName))
            {
                return null;
            }

            var searchResultProperty = context.ExtendingObjectSearchResult.Properties[PropertyName];
            if (searchResultProperty.Values.Count == 0)
            {
                return null;
            }

            var preparedValues = new List<object>();
            // Each raw value is converted by the AdsType for the property's ADSI type, the same
            // conversion ConvertToPropertyListEntry uses.
            var adsType = AdsType.GetAdsType(searchResultProperty.AdsType);
            foreach (var value in searchResultProperty.Values)
            {
                preparedValues.Add(adsType.PrepareForPropertyCache(value));
            }

            return preparedValues.ToArray();
        }

        protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
        {
            if (propertyModification == null)
            {
                throw new ArgumentNullException(nameof(propertyModification));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // The base call runs first; the modification is then written to the extending object,
            // not to the target.
            base.WriteProperty(propertyModification, context);
            context.ExtendingObject.ModifyObjectInDirectory(new[] { propertyModification });
        }
    }
}
