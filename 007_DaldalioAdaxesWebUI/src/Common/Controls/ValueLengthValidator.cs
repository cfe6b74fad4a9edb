using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Validates a value specifying a minimum and maximum value of its length.
	/// </summary>
	[
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
	]
	public class ValueLengthValidator : BaseValidator
	{
		/// <summary>
		/// The minimum value of the value's length.
		/// </summary>
		public int MinLength
		{
			// Zero is the default when nothing has been stored, and CheckLength reads zero as "no
			// lower bound".
			get
			{
				return ViewStateAccessor.GetValue<int>("MinLength", 0);
			}
			set
			{
				ViewStateAccessor.SetValue<int>("MinLength", value);
			}
		}

		/// <summary>
		/// The maximum value of the value's length.
		/// </summary>
		public int MaxLength
		{
			// Zero is the default when nothing has been stored, and CheckLength reads zero as "no
			// upper bound".
			get
			{
				return ViewStateAccessor.GetValue<int>("MaxLength", 0);
			}
			set
			{
				ViewStateAccessor.SetValue<int>("MaxLength", value);
			}
		}

		#region Base class members overrides
		/// <summary>
		/// Gets a reference to the client side validation function.
		/// </summary>
		protected override string ClientScriptValidationFunction
		{
			get
			{
				return "Daldalio.Adaxes.ValueLengthValidator._validate";
			}
		}

		/// <summary>
		/// Adds client script parameters to the client script component during the first initialization.
		/// </summary>
		/// <param name="initParameters">The dictionary, where init parameters will be added.</param>
		protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
		{
			if (initParameters == null)
			{
				throw new ArgumentNullException("initParameters");
			}
			base.AddClientScriptParameters(initParameters);
			// The client script receives the same bounds that CheckLength uses on the server, so
			// both sides apply one rule.
			initParameters.Add("minlength", MinLength);
			initParameters.Add("maxlength", MaxLength);
		}

		/// <summary>
		/// Checks the value of the specified <see cref="ControlToValidate"/>  and determines whether it is valid.
		/// </summary>
		/// <returns>
		/// <strong>true</strong> if the control's value is valid, otherwise – <strong>false</strong>.
		/// </returns>
		protected override bool EvaluateIsValid()
		{
			// An empty or null value is accepted here, so a required field needs its own
			// RequiredFieldValidator.
			string value = base.GetControlValidationValue(ControlToValidate);
			if (String.IsNullOrEmpty(value))
			{
				//	Just let a RequiredFieldValidator check for an empty value.
				return true;
			}
			return CheckLength(value.Length);
		}
		#endregion


		/// <summary>
		/// Checks a specified value length.
		/// </summary>
		/// <param name="length">The value length to check.</param>
		/// <returns>
		/// <strong>true</strong> if the value is valid, otherwise – <strong>false</strong>.
		/// </returns>
		private bool CheckLength(int length)
		{
			// A bound of zero disables that side of the check. With MinLength 3 and MaxLength 0, a
			// 2-character value fails and a 500-character value passes.
			if (MinLength != 0 && length < MinLength)
			{
				return false;
			}
			// Both bounds are inclusive. With MaxLength 10, a length of 10 passes and 11 fails.
			if (MaxLength != 0 && length > MaxLength)
			{
				return false;
			}
			return true;
		}
	}
}
