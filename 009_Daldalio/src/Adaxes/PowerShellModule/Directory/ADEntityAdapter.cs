using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
    /// <summary>
    /// Provide the <see cref="ADEntity"/> objects with an extended adapted object model of
    /// Windows PowerShell.
    /// </summary>
    public class ADEntityAdapter : PSPropertyAdapter
    {
        /// <summary>
        /// When overridden in a derived class, gets a collection of <see cref="T:System.Management.Automation.PSAdaptedProperty" /> objects based on the
        /// adapted .NET object.
        /// </summary>
        /// <param name="baseObject">Base object to adapt and get properties from.</param>
        /// <returns>
        /// A collection of <see cref="T:System.Management.Automation.PSAdaptedProperty" />
        /// objects based on the adapted .NET object.
        /// </returns>
        public override Collection<PSAdaptedProperty> GetProperties(object baseObject)
        {
            if (baseObject == null)
            {
                throw new ArgumentNullException("baseObject");
            }

            ADEntity entity = GetBaseObject(baseObject);

            Collection<PSAdaptedProperty> result = new Collection<PSAdaptedProperty>();
            foreach (ADProperty property in entity.Properties)
            {
                // Values are left null here; they are read later through GetPropertyValue so the
                // descriptor's multi-value rule applies.
                result.Add(new PSAdaptedProperty(property.Name, null));
            }
            return result;
        }

        /// <summary>
        /// When overridden in a derived class, gets a single property based on the adapted .NET
        /// object.
        /// </summary>
        /// <param name="baseObject">Base object to adapt and get the property from.</param>
        /// <param name="propertyName">Overridden name of the property.</param>
        /// <returns>
        /// A <see cref="T:System.Management.Automation.PSAdaptedProperty" /> which represents the
        /// specified property on the adapted .NET object or null if no such property is found.
        /// </returns>
        public override PSAdaptedProperty GetProperty(object baseObject, string propertyName)
        {
            if (baseObject == null)
            {
                throw new ArgumentNullException("baseObject");
            }

            ADEntity entity = GetBaseObject(baseObject);
            ADProperty property = entity.Properties[propertyName];
            if (property != null)
            {
                // Only loaded properties carry their value here, as a single value.
                return new PSAdaptedProperty(property.Name, property.Values.Value);
            }
            if (ADEntityTypeDescriptor.GetTypeDescriptor(entity.GetType()).ADEntityTypeMethodNames.Contains(propertyName))
            {
                // Returning null for the type's method names lets the shell resolve them as
                // methods rather than as empty properties.
                return null;
            }
            // Any other unknown name still gets a null-valued property, so reading an unloaded
            // attribute gives null instead of an error.
            return new PSAdaptedProperty(propertyName, null);
        }

        /// <summary>
        /// When overridden in a derived class, returns a value that indicates whether the adapted
        /// property can be set.
        /// </summary>
        /// <param name="adaptedProperty">
        /// A <see cref="T:System.Management.Automation.PSAdaptedProperty" /> that is returned by
        /// <see
        ///     cref="M:System.Management.Automation.PSPropertyAdapter.GetProperty(System.Object,System.String)" />.
        /// </param>
        /// <returns>
        /// True if the property of the object can be set, false otherwise.
        /// </returns>
        public override bool IsSettable(PSAdaptedProperty adaptedProperty)
        {
            if (adaptedProperty == null)
            {
                throw new ArgumentNullException("adaptedProperty");
            }

            return GetPropertyDescriptor(adaptedProperty).HasSetter;
        }

        /// <summary>
        /// When overridden in a derived class, returns a value that indicates whether the adapted
        /// property can be retrieved.
        /// </summary>
        /// <param name="adaptedProperty">
        /// A <see cref="T:System.Management.Automation.PSAdaptedProperty" /> that is returned by
        /// <see
        ///     cref="M:System.Management.Automation.PSPropertyAdapter.GetProperty(System.Object,System.String)" />.
        /// </param>
        /// <returns>
        /// True if the property of the object can be obtained, false otherwise.
        /// </returns>
        public override bool IsGettable(PSAdaptedProperty adaptedProperty)
        {
            if (adaptedProperty == null)
            {
                throw new ArgumentNullException("adaptedProperty");
            }

            return GetPropertyDescriptor(adaptedProperty).HasGetter;
        }

        /// <summary>
        /// When overridden in a derived class, returns the property of the adapted object. The
        /// property that is received from <see cref="M:System.Management.Automation.PSPropertyAdapter.GetProperty(System.Object,System.String)" />.
        /// </summary>
        /// <param name="adaptedProperty">
        /// A <see cref="T:System.Management.Automation.PSAdaptedProperty" /> that is returned by
        /// <see
        ///     cref="M:System.Management.Automation.PSPropertyAdapter.GetProperty(System.Object,System.String)" />.
        /// </param>
        /// <returns>
        /// The object that is the value of property for the adapted object.
        /// </returns>
        public override object GetPropertyValue(PSAdaptedProperty adaptedProperty)
        {
            if (adaptedProperty == null)
            {
                throw new ArgumentNullException("adaptedProperty");
            }

            return GetBaseObject(adaptedProperty.BaseObject)
                .GetPropertyValue(adaptedProperty.Name);
        }

        /// <summary>
        /// When overridden in a derived class, sets the value of the property of the adapted
        /// .NET object.
        /// </summary>
        /// <param name="adaptedProperty">
        /// A <see cref="T:System.Management.Automation.PSAdaptedProperty" /> that is returned by
        /// <see
        ///     cref="M:System.Management.Automation.PSPropertyAdapter.GetProperty(System.Object,System.String)" />.
        /// </param>
        /// <param name="value">Value that is to be set for the property.</param>
        public override void SetPropertyValue(PSAdaptedProperty adaptedProperty, object value)
        {
            if (adaptedProperty == null)
            {
                throw new ArgumentNullException("adaptedProperty");
            }

            // Read-only properties are refused before any value conversion happens.
            if (!IsSettable(adaptedProperty))
            {
                throw new NotSupportedException(Strings.PropertyIsReadOnly);
            }

            ADEntity entity = GetBaseObject(adaptedProperty.BaseObject);
            // The value is converted with the property's own processor, so shell input such as
            // strings is turned into the stored type before being set.
            object newValue = GetPropertyDescriptor(adaptedProperty).ValueProcessor.ConvertFromArbitraryValue(value);
            entity.SetPropertyValue(adaptedProperty.Name, newValue);
        }

        /// <summary>
        /// When overridden in a derived class, returns the actual underlying SystemType of the
        /// property in the adapted object; returns null if the underlying type cannot be
        /// determined, or there is no PropertyInfo information in the underlying type.
        /// </summary>
        /// <param name="adaptedProperty">
        /// A <see cref="T:System.Management.Automation.PSAdaptedProperty" /> that is returned by
        /// <see
        ///     cref="M:System.Management.Automation.PSPropertyAdapter.GetProperty(System.Object,System.String)" />.
        /// </param>
        /// <returns>
        /// Actual underlying SystemType of the property in the adapted object; null if the
        /// underlying type cannot be determined, or there is no PropertyInfo information in the
        /// underlying type.
        /// </returns>
        public override string GetPropertyTypeName(PSAdaptedProperty adaptedProperty)
        {
            if (adaptedProperty == null)
            {
                throw new ArgumentNullException("adaptedProperty");
            }

            ADPropertyDescriptor propertyDescriptor = GetPropertyDescriptor(adaptedProperty);
            if (propertyDescriptor != null)
            {
                return propertyDescriptor.PropertyType.FullName;
            }

            ADEntity entity = GetBaseObject(adaptedProperty.BaseObject);
            ADProperty property = entity.Properties[adaptedProperty.Name];
            if (property != null)
            {
                // With no descriptor, the type comes from the first non-null stored value, or
                // object when every value is null.
                foreach (object propertyValue in property.Values)
                {
                    if (propertyValue != null)
                    {
                        return propertyValue.GetType().FullName;
                    }
                }
            }

            return typeof(object).FullName;
        }

        private static ADEntity GetBaseObject(object baseObject)
        {
            ADEntity entity = baseObject as ADEntity;
            // Anything that is not an ADEntity is rejected with a message naming the one type this
            // adapter supports.
            if (baseObject is ADEntity == false)
            {
                throw new NotSupportedException(String.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.ErrorAdapterCanBeUsedTemplate,
                        typeof(ADEntity).FullName));
            }
            return entity;
        }

        private static ADPropertyDescriptor GetPropertyDescriptor(PSAdaptedProperty adaptedProperty)
        {
            return ADEntityTypeDescriptor.GetTypeDescriptor(GetBaseObject(adaptedProperty.BaseObject).GetType())
                .GetPropertyDescriptor(adaptedProperty.Name);
        }
    }
}
