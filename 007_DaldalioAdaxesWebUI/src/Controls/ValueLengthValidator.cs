using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;
using F = Daldalio.Adaxes.Web.UI.Utils.JavaScriptUtils;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Validates the value of the validated control using the specified minimum and maximum length.
	/// </summary>
	[
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand,
		Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand,
		Level = AspNetHostingPermissionLevel.Minimal)
	]
	public class ValueLengthValidator : BaseValidator
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets the minimum length.
		/// </summary>
		public int MinLength
		{
			// A value of 0 means no lower limit, and the same holds for MaxLength with no upper
			// limit.
			get { return ViewStateAccessor.GetValue("MinLength", 0); }
			set { ViewStateAccessor.SetValue("MinLength", value); }
		}

		/// <summary>
		/// Gets or sets the maximum length.
		/// </summary>
		public int MaxLength
		{
			get { return ViewStateAccessor.GetValue("MaxLength", 0); }
			set { ViewStateAccessor.SetValue("MaxLength", value); }
		}

		#endregion

		#region BaseValidator overrides

		/// <summary>
		/// Gets the name of the client side JavaScript function that performs client side validation.
		/// </summary>
		protected override string ClientScriptValidationFunction
		{
			get { return "Daldalio.Adaxes.ValueLengthValidator._validate"; }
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

			initParameters.Add("minlength", MinLength);
			initParameters.Add("maxlength", MaxLength);
		}

		/// <summary>
		/// Determines whether or not the value of the validated control is valid.
		/// </summary>
		/// <returns><c>true</c> if valid; otherwise, <c>false</c>.</returns>
		protected override bool EvaluateIsValid()
		{
			string text = GetControlValidationValue(ControlToValidate);
			// An empty value always passes, whatever MinLength is. For example, with MinLength 3,
			// "" is valid but "ab" is not.
			if (string.IsNullOrEmpty(text))
			{
				return true;
			}
			else
			{
				return CheckLength(text.Length);
			}
		}

		#endregion

		#region Non-Public Methods

		/// <summary>
		/// Checks the given length against the minimum and maximum length.
		/// </summary>
		/// <param name="length">The value length.</param>
		/// <returns><c>true</c> if the given length is between the specified minimum and maximum length; otherwise, <c>false</c>.</returns>
		private bool CheckLength(int length)
		{
			// Both bounds are inclusive. With MinLength 2 and MaxLength 5, lengths 2 through 5
			// pass.
			if (MinLength != 0 && length < MinLength)
			{
				return false;
			}
			else if (MaxLength != 0 && length > MaxLength)
			{
				return false;
			}
			return true;
		}

		#endregion
	}
}
