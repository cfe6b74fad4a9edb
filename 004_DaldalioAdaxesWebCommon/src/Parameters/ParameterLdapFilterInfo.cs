using JetBrains.Annotations;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Provides information about a parameter of an LDAP filter type.
    /// </summary>
    public class ParameterLdapFilterInfo : ParameterInfo
    {
        /// <summary>
        /// Fixed at construction, so the flag cannot change after the field description has been
        /// handed out.
        /// </summary>
        private readonly bool allowEmptyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterLdapFilterInfo"/> class.
        /// </summary>
        /// <param name="id">Parameter ID.</param>
        public ParameterLdapFilterInfo([NotNull] string id, string name, string displayName, object defaultValue,
            string hint, string helpText, bool allowEmptyValue)
            : base(id, name, displayName, defaultValue, hint, helpText)
        {
            this.allowEmptyValue = allowEmptyValue;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public override ADM_PARAMETERTYPE_ENUM Type
        {
            // Constant per subclass; callers can switch on Type to tell this field kind apart from
            // the other parameter infos.
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LDAPFILTER; }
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
