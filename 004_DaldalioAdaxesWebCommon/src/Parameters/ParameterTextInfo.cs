using JetBrains.Annotations;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Describes a simple text-type parameter.
    /// </summary>
    public class ParameterTextInfo : ParameterInfo
    {
        private readonly bool numeric;
        /// <summary>
        /// Only meaningful when numeric is true. Min and max are not checked against each other, so
        /// an inverted range is accepted as given.
        /// </summary>
        private readonly int minNumericValue;
        private readonly int maxNumericValue;
        /// <summary>
        /// Length limit for textual input. Nothing here restricts its sign or interprets zero
        /// specially, so such values pass through as supplied.
        /// </summary>
        private readonly int limitText;
        private readonly bool allowEmptyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTextInfo"/> class.
        /// </summary>
        /// <param name="id">Parameter ID.</param>
        public ParameterTextInfo([NotNull] string id, string name, string displayName, object defaultValue,
            string hint, string helpText, bool numeric, int minNumericValue, int maxNumericValue,
            bool allowEmptyValue, int limitText)
            : base(id, name, displayName, defaultValue, hint, helpText)
        {
            // Fields are assigned in a different order than the constructor parameters;
            // allowEmptyValue comes before limitText in the signature, so positional callers must
            // follow the signature.
            this.numeric = numeric;
            this.minNumericValue = minNumericValue;
            this.maxNumericValue = maxNumericValue;
            this.allowEmptyValue = allowEmptyValue;
            this.limitText = limitText;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public override ADM_PARAMETERTYPE_ENUM Type
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT; }
        }

        /// <summary>
        /// Gets a value indicating whether value should be a number.
        /// </summary>
        public bool Numeric
        {
            get { return this.numeric; }
        }

        /// <summary>
        /// Gets the minimum value allowed for the parameter if it's <see cref="Numeric"/>.
        /// </summary>
        public int MinNumericValue
        {
            get { return this.minNumericValue; }
        }

        /// <summary>
        /// Gets the maximum value allowed for the parameter if it's <see cref="Numeric"/>.
        /// </summary>
        public int MaxNumericValue
        {
            get { return this.maxNumericValue; }
        }

        /// <summary>
        /// Gets the maximum length of the value if it's textual.
        /// </summary>
        public int LimitText
        {
            get { return this.limitText; }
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
