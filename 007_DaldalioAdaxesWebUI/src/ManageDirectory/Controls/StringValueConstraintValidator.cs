using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Represents a validator for a value of a directory object property that allows to
    /// check the property value (which must be a string) for presence of a particular
    /// substring in a particular position.
    /// </summary>
    /// <remarks>
    /// A substring can be specified as either start with, not start with,
    /// end with, not end with, contain, or not contain.
    /// There are possibly several substring constraints in effect at a time.
    /// </remarks>
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class StringValueConstraintValidator : BaseConstraintValidator
    {
        private readonly string startWith;
        private readonly string notStartWith;
        private readonly string contain;
        private readonly string notContain;
        private readonly string endWith;
        private readonly string notEndWith;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringValueConstraintValidator"/> class.
        /// </summary>
        /// <param name="constraint">The string value constraint to be enforced.</param>
        /// <param name="propertyName">The name of the property to apply constraint to.</param>
        /// <param name="propertySyntax">The syntax of the property to apply constraint to.</param>
        /// <seealso cref="Daldalio.Adaxes.Directory.DirectoryObject.Constraints[NtdsSyntax] Constraints[NtdsSyntax]"/>
        public StringValueConstraintValidator(StringValueConstraintInfo constraint,
			string propertyName, NtdsSyntax propertySyntax)
			: base(constraint, propertyName, propertySyntax)
        {
			if (constraint == null)
			{
				throw new ArgumentNullException("constraint");
			}

            this.startWith = constraint.StartWith;
            this.notStartWith = constraint.NotStartWith;
            this.contain = constraint.Contain;
            this.notContain = constraint.NotContain;
            this.endWith = constraint.EndWith;
            this.notEndWith = constraint.NotEndWith;
        }

		#region Validator implementation
		/// <summary>
        /// Gets the name of the JavaScript function which performs client-side
        /// validation.
        /// </summary>
        protected override string ClientScriptValidationFunction
        {
            get
            {
                return "Daldalio.Adaxes.StringValueConstraintValidator._validate";
            }
        }

        /// <summary>
        /// Adds Daldalio.Adaxes.StringValueConstraintValidator specific parameters
        /// to the specified dictionary.
        /// </summary>
        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            base.AddClientScriptParameters(initParameters);

            // Empty rules are not sent to the client, while the server still checks any non-null
            // rule, so an empty string rule counts on the server side only.
            if (!string.IsNullOrEmpty(this.startWith))
            {
                initParameters.Add("startwith", this.startWith);
            }

            if (!string.IsNullOrEmpty(this.notStartWith))
            {
                initParameters.Add("notstartwith", this.notStartWith);
            }

            if (!string.IsNullOrEmpty(this.contain))
            {
                initParameters.Add("contain", this.contain);
            }

            if (!string.IsNullOrEmpty(this.notContain))
            {
                initParameters.Add("notcontain", this.notContain);
            }

            if (!string.IsNullOrEmpty(this.endWith))
            {
                initParameters.Add("endwith", this.endWith);
            }

            if (!string.IsNullOrEmpty(this.notEndWith))
            {
                initParameters.Add("notendwith", this.notEndWith);
            }
        }
		#endregion

		#region BaseConstraintValidator implementation
		/// <summary>
		/// Evaluates the value of the property accroding this constraint.
		/// </summary>
		protected override bool EvaluateIsValid()
        {
            StringComparison stringComparison;

            // The comparison mode follows the property syntax: exact, numeric and printable
            // strings are case-sensitive; case-ignore and DN strings are not.
            if (PropertyType == ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING
                || PropertyType == ADSTYPEENUM.ADSTYPE_NUMERIC_STRING
                || PropertyType == ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING)
            {
                stringComparison = StringComparison.Ordinal;
            }
            else if (PropertyType == ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING
                || PropertyType == ADSTYPEENUM.ADSTYPE_DN_STRING)
            {
                stringComparison = StringComparison.OrdinalIgnoreCase;
            }
			else
			{
				// Other types not supported
				return false;
			}

			string value = GetControlValidationValue(ControlToValidate);

			// An empty value passes all substring rules.
			if (string.IsNullOrEmpty(value))
			{
				// Can't enforce the constraint on empty value
				return true;
			}
			
			// Every rule that is set must hold, so the first failing rule rejects the value; order
			// only changes which rule fails first, not the result.
			if (this.startWith != null && !value.StartsWith(this.startWith, stringComparison))
			{
				return false;
			}

			if (this.notStartWith != null && value.StartsWith(this.notStartWith, stringComparison))
			{
				return false;
			}

			if (this.endWith != null && !value.EndsWith(this.endWith, stringComparison))
			{
				return false;
			}

			if (this.notEndWith != null && value.EndsWith(this.notEndWith, stringComparison))
			{
				return false;
			}

			if (this.contain != null && value.IndexOf(this.contain, stringComparison) == -1)
			{
				return false;
			}

			if (this.notContain != null && value.IndexOf(this.notContain, stringComparison) != -1)
			{
				return false;
			}

			return true;
        }
		#endregion
    }
}
