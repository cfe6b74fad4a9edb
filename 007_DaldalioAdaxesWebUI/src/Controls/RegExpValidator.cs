using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;
using F = Daldalio.Adaxes.Web.UI.Utils.JavaScriptUtils;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Validates the value of the validated control using a regular expression.
	/// </summary>
	[
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand,
		Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand,
		Level = AspNetHostingPermissionLevel.Minimal)
	]
	public class RegExpValidator : BaseValidator
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets the validation expression.
		/// </summary>
		[DefaultValue("")]
		public string ValidationExpression
		{
			get { return ViewStateAccessor.GetValue("ValidationExpression", string.Empty); }
			set { ViewStateAccessor.SetValue("ValidationExpression", value); }
		}

		#endregion

		#region BaseValidator overrides

		/// <summary>
		/// Gets the name of the client side JavaScript function that performs client side validation.
		/// </summary>
		protected override string ClientScriptValidationFunction
		{
			get { return "Daldalio.Adaxes.RegExpValidator._validate"; }
		}

		/// <summary>
		/// Adds validation parameters to the client control initialization parameters collection.
		/// </summary>
		/// <param name="initParameters">Initialization parameters collection to add parameters to.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="initParameters"/> is a null reference.
		/// </exception>
		protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
		{
			if (initParameters == null)
			{
				throw new ArgumentNullException("initParameters");
			}

			base.AddClientScriptParameters(initParameters);
			initParameters.Add("regexp", ValidationExpression);
		}

		/// <summary>
		/// Determines whether or not the value of the validated control is valid.
		/// </summary>
		/// <returns><c>true</c> if valid; otherwise, <c>false</c>.</returns>
		protected override bool EvaluateIsValid()
		{
			// An empty value always passes. Requiring a value is left to a separate validator.
			string text = GetControlValidationValue(ControlToValidate);
			if (string.IsNullOrEmpty(text))
			{
				return true;
			}

			try
			{
				// Both checks are needed. Index 0 and full length together turn a partial match
				// into a whole-value match, for example a pattern "\d+" rejects "12a".
				Match match = Regex.Match(text, ValidationExpression);

				// "^(?:pattern)$" should be a valid regex
				// "(?:pattern)" will match "ErrorPattern", that's why we need full match only
				return (match.Success && match.Index == 0 && match.Length == text.Length);
			}
			catch (ArgumentException)
			{
				// An invalid pattern makes the validation pass instead of raising an error.
				return true;
			}
		}

		#endregion
	}
}
