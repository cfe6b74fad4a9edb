using System;
using System.Collections;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
    /// <summary>
    /// Represents the Active Directory entity class.
    /// </summary>
    [TypeDescriptor(typeof(ADEntityTypeDescriptor))]
    public class ADEntity
    {
        private readonly ADPropertyCollection properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="ADEntity"/> class.
        /// </summary>
        public ADEntity()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADEntity"/> class using the specified
        /// source.
        /// </summary>
        /// <param name="source">The AD entity to copy.</param>
        public ADEntity(ADEntity source)
        {
            // The copy holds the same property objects as the source, so changing a property's
            // values through one entity also affects the other.
            this.properties = new ADPropertyCollection();
            if (source != null)
            {
                foreach (ADProperty property in source.Properties)
                {
                    this.properties.Add(property);
                }
            }
        }

        /// <summary>
        /// Gets the AD object properties.
        /// </summary>
        /// <value>
        /// The <see cref="ADPropertyCollection"/> object containing AD properties.
        /// </value>
        public ADPropertyCollection Properties
        {
            get { return this.properties; }
        }

        /// <summary>
        /// Gets the value of the specified single-valued or multi-valued property.
        /// </summary>
        /// <param name="propertyName">The name of the property to get the value of.</param>
        /// <returns>
        /// The value of the specified property or <c>null</c> if the property is not found. If the
        /// property is multi-valued, the method may return an <see cref="Array"/> even if the
        /// property contains just a single value.
        /// </returns>
        public object GetPropertyValue(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            ADProperty property = Properties[propertyName];
            if (property == null)
            {
                return null;
            }

            // For properties flagged as multi-valued, the whole value array is returned even when
            // there is one value, so callers get a consistent type.
            if (ADEntityTypeDescriptor.GetTypeDescriptor(GetType()).GetPropertyDescriptor(propertyName).ForceReturnMultiValues)
            {
                return property.Values.Values;
            }

            return property.Values.Value;
        }

        /// <summary>
        /// Sets the value of the specified property with the specified name.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">
        /// The value to set the property to. If the value is <c>null</c>, the property will be
        /// cleared.
        /// </param>
        public void SetPropertyValue(string propertyName, object value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            ADModification modification;
            if (value == null)
            {
                // A null value becomes a Delete modification, which clears the property rather
                // than storing null.
                modification = new ADModification(propertyName, ADModificationControlCode.Delete);
            }
            else
            {
                modification = new ADModification(propertyName, ADModificationControlCode.Update);
                modification.Values.Value = value;
            }
            Properties.SetProperty(modification);
        }

        /// <summary>
        /// Makes modifications for the properties of the AD entity according to the specified
        /// control code.
        /// </summary>
        /// <param name="modifications">
        /// The modifications, the key specifies a property name, the value specifies property
        /// value(s) to process.
        /// </param>
        /// <param name="controlCode">The control code.</param>
        /// <remarks>
        /// The <paramref name="modifications"/> should contain entries, where key type is
        /// <see cref="String"/>, and value type is <see cref="String"/> or a multi-valued
        /// collection or mapping. If the value has <c>null</c> value, the corresponding
        /// property will be deleted.
        /// </remarks>
        internal void AddModifications(IDictionary modifications, ADModificationControlCode controlCode)
        {
            if (modifications == null)
            {
                throw new System.ArgumentNullException("modifications");
            }

            ADEntityTypeDescriptor typeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(GetType());
            foreach (DictionaryEntry entry in modifications)
            {
                string propertyName = entry.Key as string;
                if (propertyName == null)
                {
                    // Every key must be a string; the first key of another type stops processing,
                    // and earlier entries stay applied.
                    string message = String.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Resources.Strings.ErrorArgHasKeyInvalidTypeTemplate,
                        entry.Key.GetType().FullName);

                    throw new System.ArgumentException(message, "modifications");
                }
                if (entry.Value == null)
                {
                    // Null cannot be added as a value, but for any other code a null value means
                    // clearing the property.
                    if (controlCode == ADModificationControlCode.Add)
                    {
                        string message = String.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Resources.Strings.ErrorPropertyValueNullTemplate,
                            propertyName);

                        throw new ArgumentException(message, "modifications");
                    }

                    SetPropertyValue(propertyName, null);
                }
                else
                {
                    object convertedValue = typeDescriptor.GetPropertyDescriptor(propertyName).ValueProcessor.ConvertFromArbitraryValue(entry.Value);
                    // When the value processor converts a value to null, the entry is skipped
                    // silently rather than clearing the property.
                    if (convertedValue != null)
                    {
                        ADModification modifprop = new ADModification(propertyName, controlCode);
                        modifprop.Values.Value = convertedValue;
                        Properties.SetProperty(modifprop);
                    }
                }
            }
        }
    }
}
