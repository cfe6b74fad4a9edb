using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Contains information about a parameter and its <see cref="Name"/>.
    /// </summary>
    public abstract class ParameterBaseValue
    {
        private readonly ADM_PARAMETERTYPE_ENUM type;
        private readonly string name;
        /// <summary>
        /// The only mutable member, so validation can attach an error after construction; null
        /// means no error has been recorded.
        /// </summary>
        private string validationError;

        /// <summary>
        /// Lets callers read values of any ParameterValue&lt;T&gt; without knowing T.
        /// </summary>
        public abstract object GetValue();

        protected ParameterBaseValue(ADM_PARAMETERTYPE_ENUM type, string name)
        {
            this.type = type;
            this.name = name;
        }

        /// <summary>
        /// Gets the type of the parameter.
        /// </summary>
        public ADM_PARAMETERTYPE_ENUM Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets or sets an error, if the parameter is invalid.
        /// </summary>
        public string ValidationError
        {
            get { return this.validationError; }
            set { this.validationError = value; }
        }
    }
}
