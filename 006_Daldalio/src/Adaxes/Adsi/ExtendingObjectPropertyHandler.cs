using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    ///   Encapsulates logic of operations with custom attributes of extending object.
    /// </summary>
    public class ExtendingObjectPropertyHandler : SingleCustomPropertyHandler
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="ExtendingObjectPropertyHandler" /> class.
        /// </summary>
        /// <param name="propertyName">
        ///   Name of the handled property.
        /// </param>
        /// <param name="isReadOnly">
        ///   <see langword="true" /> if <paramref name="propertyName" /> is a read only property; otherwise, <see langword="false" />.
        /// </param>
        /// <param name="adsPropertyType">
        ///   Identifies the syntax used to read and write the attribute value.
        /// </param>
        public ExtendingObjectPropertyHandler(string propertyName, bool isReadOnly, ADSTYPEENUM adsPropertyType)
            : base(propertyName, isReadOnly, adsPropertyType)
        {
        }

        #region ---- Overrides of SingleCustomPropertyHandler methods ----

        /// <summary>
        ///   See <see cref="SingleCustomPropertyHandler.OnPropertyRequesting" />.
        /// </summary>
        protected override void OnPropertyRequesting(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Runs the base hook first, then queues the attribute for the extending object search.
            base.OnPropertyRequesting(context);

            // Several handlers may ask for the same attribute; the check avoids a duplicate-key
            // exception on Add.
            if (!context.ExtendingObjectRequestedProperties.ContainsKey(PropertyName))
            {
                context.ExtendingObjectRequestedProperties.Add(PropertyName, PropertyName);
            }
        }

        /// <summary>
        ///   See <see cref="SingleCustomPropertyHandler.FetchPropertyValues" />.
        /// </summary>
        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // if the target object is not bound then exit
            if (!context.TargetObject.ObjectInfo.Bound)
            {
                return null;
            }

            // No extending object was found, so the property reads as absent.
            if (context.ExtendingObjectSearchResult == null)
            {
                return null;
            }

            if (!context.ExtendingObjectSearchResult.Properties.Contains(PropertyName))
            {
                return null;
            }

            AdmSearchResultProperty prop = context.ExtendingObjectSearchResult.Properties[PropertyName];

            // An empty value list is treated the same as a missing attribute, so no empty entry
            // reaches the target.
            if (prop.Values.Count == 0)
            {
                return null;
            }

            List<object> result = new List<object>();
            // The syntax comes from the search result, not from AdsPropertyType, so stored values
            // are converted by their real type.
            AdsType adsType = AdsType.GetAdsType(prop.AdsType);
            foreach (object value in prop.Values)
            {
                result.Add(adsType.ConvertToPropertyCache(value));
            }

            return result.ToArray();
        }

        /// <summary>
        ///   See <see cref="SingleCustomPropertyHandler.WriteProperty" />.
        /// </summary>
        protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
        {
            if (propertyModification == null)
            {
                throw new ArgumentNullException("propertyModification");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The base hook runs before the directory write so that overriders' work happens
            // first.
            base.WriteProperty(propertyModification, context);

            // Writes land on the extending object, not on the target object itself.
            context.ExtendingObject.ModifyObjectInDirectory(new[] { propertyModification });
        }

        #endregion ---- Overrides of SingleCustomPropertyHandler methods ----
    }
}
