/*
 * Immutable description of one change to a directory property: its name, ADSI value type,
 * operation code and the values to apply. The constructor enforces that only ClearProperty may
 * come without values, and ToPropertyEntry turns the description into an AdsPropertyEntry for the
 * ADSI layer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

using ADSTYPEENUM = Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM;
using ADS_PROPERTY_OPERATION_ENUM =
    Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM;

namespace Daldalio.Adaxes.Adsi.Utils
{
    public class PropertyModification
    {
        #region FIELDS

        private readonly string propertyName;
        private readonly ADSTYPEENUM propertyType;
        private readonly ADS_PROPERTY_OPERATION_ENUM controlCode;
        private readonly ReadOnlyCollection<object> values;

        #endregion

        #region LIFECYCLE

        public PropertyModification(
            string propertyName, ADSTYPEENUM propertyType, ADS_PROPERTY_OPERATION_ENUM controlCode,
            params object[] values)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            // Unknown is rejected so every instance carries a concrete operation.
            if (controlCode == ADS_PROPERTY_OPERATION_ENUM.Unknown)
            {
                throw new ArgumentOutOfRangeException(nameof(controlCode));
            }

            if (controlCode == ADS_PROPERTY_OPERATION_ENUM.ClearProperty)
            {
                // ClearProperty discards any values passed in, so the Values getter later throws
                // for such an instance.
                this.values = null;
            }
            else
            {
                if (values.IsNullOrEmpty())
                {
                    throw new ArgumentException(AdsiStrings.ErrorNoValuesForModification);
                }

                // ReadOnlyCollection wraps the params array rather than copying it, so a caller
                // that later changes its own array also changes these values.
                this.values = new ReadOnlyCollection<object>(values);
            }

            this.propertyName = propertyName;
            this.propertyType = propertyType;
            this.controlCode = controlCode;
        }

        #endregion

        #region PROPERTIES

        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }
        }

        public ADSTYPEENUM PropertyType
        {
            get
            {
                return this.propertyType;
            }
        }

        public ADS_PROPERTY_OPERATION_ENUM ControlCode
        {
            get
            {
                return this.controlCode;
            }
        }

        public ReadOnlyCollection<object> Values
        {
            get
            {
                if (this.values == null)
                {
                    throw new InvalidOperationException(AdsiStrings.ErrorNoValuesForModification);
                }

                return this.values;
            }
        }

        #endregion

        #region METHODS

        public T GetValue<T>()
        {
            // Returns the first value cast to T. It throws InvalidOperationException for
            // ClearProperty and InvalidCastException when the stored value is of another type.
            return (T)this.Values[0];
        }

        public AdsPropertyEntry ToPropertyEntry()
        {
            // Reads the field rather than Values, so ClearProperty yields a null value array
            // instead of throwing; every other code gets a fresh array copy.
            return new AdsPropertyEntry(this.propertyName, this.propertyType, this.controlCode,
                this.values?.ToArray());
        }

        #endregion
    }
}
