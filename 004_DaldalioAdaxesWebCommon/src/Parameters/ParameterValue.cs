using JetBrains.Annotations;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Contains generic information about a parameter with value and its <see cref="ParameterBaseValue.Name"/>.
    /// </summary>
    public class ParameterValue<T> : ParameterBaseValue
    {
        /// <summary>
        /// Typed storage; GetValue boxes it as object so mixed parameter values can be handled
        /// through the base class.
        /// </summary>
        private readonly T value;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterValue{T}"/> class.
        /// </summary>
        /// <param name="type">Type of the parameter.</param>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="value">Parameter value.</param>
        public ParameterValue(ADM_PARAMETERTYPE_ENUM type, [NotNull] string name, T value) : base(type, name)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        /// <returns>
        /// The parameter value.
        /// </returns>
        public override object GetValue()
        {
            // For a value type T this returns a boxed copy, so changes made to the result do not
            // reach the stored value.
            return this.value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public T Value
        {
            get { return this.value; }
        }
    }
}
