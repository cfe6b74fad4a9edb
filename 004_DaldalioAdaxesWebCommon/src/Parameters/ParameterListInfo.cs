using System.Collections.Generic;
using JetBrains.Annotations;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Provides information about a parameter with a list of predefined values.
    /// </summary>
    public class ParameterListInfo : ParameterInfo
    {
        /// <summary>
        /// The caller's array is stored without copying, so changes the caller later makes to it
        /// show through Values.
        /// </summary>
        private readonly ParameterPredefinedValue[] values;
        private readonly bool allowCustomValue;
        private readonly bool allowEmptyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListInfo"/> class.
        /// </summary>
        /// <param name="id">Parameter ID.</param>
        public ParameterListInfo([NotNull] string id, string name, string displayName, object defaultValue,
            string hint, string helpText, ParameterPredefinedValue[] values, bool allowCustomValue, bool allowEmptyValue)
            : base(id, name, displayName, defaultValue, hint, helpText)
        {
            this.values = values;
            // Independent of allowEmptyValue; a field may accept custom entries and still require
            // some value.
            this.allowCustomValue = allowCustomValue;
            this.allowEmptyValue = allowEmptyValue;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public override ADM_PARAMETERTYPE_ENUM Type
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST; }
        }

        /// <summary>
        /// Gets the list of predefined values.
        /// </summary>
        public IReadOnlyCollection<ParameterPredefinedValue> Values
        {
            // The array is exposed as IReadOnlyCollection, but a caller can still cast it back to
            // an array and modify it. A null array passed in is returned as null, not as an empty
            // collection.
            get { return this.values; }
        }

        /// <summary>
        /// Gets a value indicating whether user can specify another value, if none of the predefined ones are suitable.
        /// </summary>
        public bool AllowCustomValue
        {
            get { return this.allowCustomValue; }
        }

        /// <summary>
        /// Gets a value indicating whether the parameter value may be empty.
        /// </summary>
        public bool AllowEmptyValue
        {
            get { return this.allowEmptyValue; }
        }
    }
}
