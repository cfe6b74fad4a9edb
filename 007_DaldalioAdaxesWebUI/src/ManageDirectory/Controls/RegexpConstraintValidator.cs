using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Web;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Represents a validator for a value of a directory object property that allows to
    /// check the property value (which must be a string) for matching a given regular
    /// expression.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class RegexpConstraintValidator : BaseConstraintValidator
    {
        /// <summary>
		/// The regular expression.
		/// </summary>
        private readonly string regularExpression;

        /// <summary>
		/// The custom error message.
		/// </summary>
		private readonly string customErrorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegexpConstraintValidator"/> class.
        /// </summary>
        /// <param name="constraint">The regular expression constraint to be enforced.</param>
        /// <param name="propertyName">The name of the property to apply constraint to.</param>
        /// <param name="propertySyntax">The syntax of the property to apply constraint to.</param>
		/// <exception cref="ArgumentNullException"><c>constraint</c> is null.</exception>
        /// <seealso cref="Daldalio.Adaxes.Directory.DirectoryObject.Constraints[NtdsSyntax] Constraints[NtdsSyntax]"/>
        public RegexpConstraintValidator(RegexpConstraintInfo constraint,
			string propertyName, NtdsSyntax propertySyntax)
            : base(constraint, propertyName, propertySyntax)
        {
			if (constraint == null)
			{
				throw new ArgumentNullException("constraint");
			}

            regularExpression = constraint.RegularExpression;
            customErrorMessage = constraint.CustomErrorMessage;
        }

		#region Validator implementation
		/// <summary>
		/// Gets the custom error description of this validator.
		/// </summary>
		public override string ErrorDescription
		{
			get
			{
				if (!string.IsNullOrEmpty(customErrorMessage))
				{
					return customErrorMessage;
				}
				else
				{
					return base.ErrorDescription;
				}
			}
		}

        /// <summary>
        /// Gets the name of the JavaScript function which performs client-side
        /// validation.
        /// </summary>
        protected override string ClientScriptValidationFunction
        {
            get
            {
                return "Daldalio.Adaxes.RegexpConstraintValidator._validate";
            }
        }

        /// <summary>
        /// Adds Daldalio.Adaxes.RegexpConstraintValidator specific parameters
        /// to the specified dictionary.
        /// </summary>
        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            base.AddClientScriptParameters(initParameters);
            initParameters.Add("regularexpression", regularExpression);
        } 
		#endregion

		#region BaseConstraintValidator implementation
		/// <summary>
		/// Evaluates the value of the property accroding this constraint.
		/// </summary>
        protected override bool EvaluateIsValid()
        {
            // Only string syntaxes can be matched; any other property type always fails
            // validation.
            if (PropertyType != ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING
                && PropertyType != ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING
                && PropertyType != ADSTYPEENUM.ADSTYPE_DN_STRING
                && PropertyType != ADSTYPEENUM.ADSTYPE_NUMERIC_STRING
                && PropertyType != ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING)
            {
                return false;
            }

			string value = GetControlValidationValue(ControlToValidate);

			// An empty value passes, so a required-field rule must be enforced by a separate
			// validator.
			if (string.IsNullOrEmpty(value))
			{
				// Can't enforce the constraint on empty value
				return true;
			}

            // The pattern is compiled on every evaluation and is case-sensitive even for
            // case-ignore string syntaxes; the client-side check receives the same pattern.
            Regex regex = new Regex(regularExpression); // case is not ignored

            return regex.IsMatch(value);
        }
		#endregion
    }
}
