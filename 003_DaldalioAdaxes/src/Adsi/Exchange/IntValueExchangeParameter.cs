/*
 * Wraps a single-valued integer property, where -1 in the public Value means "no value" and is
 * stored as null.
 */
using System.Globalization;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [System.Serializable]
    internal class IntValueExchangeParameter : SingleValueExchangeParameter
    {
        public const int NoValue = -1;
        public IntValueExchangeParameter(string directoryPropertyName)
            : base(directoryPropertyName)
        {
        }
        /// <summary>
        /// Defaults are written and read with the invariant culture, so 1500 is stored as "1500"
        /// without group separators, whatever the current culture is.
        /// </summary>
        protected override string SerializeDefaultValue(object defaultValueToSerialize)
        {
            return ((int)defaultValueToSerialize).ToString(CultureInfo.InvariantCulture);
        }
        protected override object DeserializeDefaultValue(string serializedDefaultValue)
        {
            return int.Parse(serializedDefaultValue, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Integers carry no value references, so the value is returned unchanged.
        /// </summary>
        protected override object ResolveValueReferences(
            object valueToResolve, Adaxes.Utils.ValueReferences.ResolveValueReferenceContext context,
            string parameterDisplayNameArg, List<string> warnings)
        {
            return valueToResolve;
        }
        public int Value
        {
            get
            {
                int? valueInternal = ValueInternal;
                if (!valueInternal.HasValue)
                {
                    return NoValue;
                }
                return valueInternal.Value;
            }
            // Assigning -1 clears the stored value, so a real -1 can only be stored through
            // ValueInternal; reading an empty value gives -1 back.
            set
            {
                if (value == NoValue)
                {
                    SetValue(null);
                    return;
                }
                SetValue(value);
            }
        }
        internal int? ValueInternal
        {
            get
            {
                return (int?)GetValue();
            }
            set
            {
                SetValue(value);
            }
        }
    }
}
