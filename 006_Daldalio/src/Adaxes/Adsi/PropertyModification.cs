using System;
using System.Collections.ObjectModel;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    ///   Encapsulates logic for the property modification request.
    /// </summary>
    public class PropertyModification
    {
        private string propertyName;
        private ADSTYPEENUM propertyType;
        private ADS_PROPERTY_OPERATION_ENUM controlCode;
        private ReadOnlyCollection<object> values;

        /// <summary>
        ///   Initializes a new instance of the <see cref="PropertyModification" /> class.
        /// </summary>
        /// <param name="propertyName">
        ///   Property name.
        /// </param>
        /// <param name="propertyType">
        ///   Identifies the syntax used to read and write the attribute value.
        /// </param>
        /// <param name="controlCode">
        ///   Identifies the update operation. Determines whether to append the value, remove the value, or replace the entire attribute.
        /// </param>
        /// <param name="values">
        ///   An array of <see cref="Object" />s that contains new values of the property.
        /// </param>
        public PropertyModification(
            string propertyName, ADSTYPEENUM propertyType, ADS_PROPERTY_OPERATION_ENUM controlCode, params object[] values)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            // Clear is refused; clearing is expressed as Delete with no values.
            if (controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                throw new ArgumentOutOfRangeException("controlCode");
            }

            // Delete carries no values, so Values throws for it and ToPropertyEntry passes null.
            if (controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
            {
                this.values = null;
            }
            else
            {
                // Every other operation needs at least one value.
                if (values == null || values.Length == 0)
                {
                    throw new ArgumentException(AdsiStrings.ErrorNoValuesForModification);
                }
                this.values = new ReadOnlyCollection<object>(values);
            }

            this.propertyName = propertyName;
            this.propertyType = propertyType;
            this.controlCode = controlCode;
        }

        /// <summary>
        ///   Gets name of the modified property.
        /// </summary>
        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }
        }

        /// <summary>
        ///   Gets type of the modifies properties.
        /// </summary>
        public ADSTYPEENUM PropertyType
        {
            get
            {
                return this.propertyType;
            }
        }

        /// <summary>
        ///   Gets control code of the operations.
        /// </summary>
        public ADS_PROPERTY_OPERATION_ENUM ControlCode
        {
            get
            {
                return this.controlCode;
            }
        }

        /// <summary>
        ///   Gets new values of the property.
        /// </summary>
        public ReadOnlyCollection<object> Values
        {
            get
            {
                // Only a Delete modification has no values.
                if (this.values == null)
                {
                    throw new InvalidOperationException(AdsiStrings.ErrorNoValuesForModification);
                }

                return this.values;
            }
        }

        /// <summary>
        /// Gets new value of the property.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <returns><see cref="Values"/>[0].</returns>
        public T GetValue<T>()
        {
            // Throws for Delete, and an out-of-range error cannot occur otherwise since values is
            // never empty.
            return (T)this.Values[0];
        }

        /// <summary>
        /// Creates an instance of the <see cref="AdsPropertyEntry"/> class that contains info from this instance.
        /// </summary>
        /// <returns>
        /// <see cref="AdsPropertyEntry"/>.
        /// </returns>
        public AdsPropertyEntry ToPropertyEntry()
        {
            return new AdsPropertyEntry(
                this.propertyName, this.propertyType, this.controlCode, this.values != null ? this.values.ToArray() : null);
        }
    }
}
