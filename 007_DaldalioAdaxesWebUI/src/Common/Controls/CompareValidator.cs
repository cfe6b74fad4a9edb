/*
 * Validator that compares one control's value with another's. On the server this runs in
 * EvaluateIsValid; in the browser a named client function runs, fed by AddClientScriptParameters.
 * Values are read as objects, so non-string types such as dates compare by their own ordering. A
 * null or empty string on either side counts as valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class CompareValidator : BaseValidator
	{
		#region Properties

		protected override string ClientScriptValidationFunction
		{
			get
			{
				// Name of the client function run for browser-side validation; the parameters
				// added below are its input.
				return "Daldalio.Adaxes.CompareValidator._validate";
			}
		}

		[DefaultValue("")]
		[Category("Behavior")]
		[TypeConverter(typeof(ValidatedControlConverter))]
		[Themeable(false)]
		public string ControlToCompare
		{
			get
			{
				return ViewStateAccessor.GetValue("ControlToCompare", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("ControlToCompare", value);
			}
		}

		public CompareValidatorOperator CompareOperator
		{
			get
			{
				return ViewStateAccessor.GetValue("CompareOperator", CompareValidatorOperator.Equal);
			}
			set
			{
				ViewStateAccessor.SetValue("CompareOperator", value);
			}
		}

		#endregion Properties

		#region Methods

		protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
		{
			if (initParameters == null)
			{
				throw new ArgumentNullException("initParameters");
			}

			base.AddClientScriptParameters(initParameters);

			if (!string.IsNullOrEmpty(ControlToCompare))
			{
				// The server ID is turned into the rendered client ID so the script can find the
				// element.
				initParameters.Add("controltocompare", GetControlRenderID(ControlToCompare));
			}

			// Equal is the server default and is not sent, so this key appears only for other
			// operators, as the enum's integer value.
			if (CompareOperator != CompareValidatorOperator.Equal)
			{
				initParameters.Add("compareoperator", (int)CompareOperator);
			}
		}

		protected override bool ControlPropertiesValid()
		{
			if (!base.ControlPropertiesValid())
			{
				return false;
			}

			string controlToCompare = ControlToCompare;
			// ControlToCompare is mandatory here: an empty value makes the property check throw
			// instead of returning false.
			if (controlToCompare.Length == 0)
			{
				throw new HttpException();
			}

			// Verify ControlToCompare exists and is of
			// the correct type
			CheckControlValidationProperty(controlToCompare, "ControlToCompare");
				
			return true;
		}

		protected override bool EvaluateIsValid()
		{
			// We fetch values as object instead of converting to string, because we need to be able
			// to compare dates.

			object controlValue = GetControlValidationValueAsObject(ControlToValidate);
			object valueToCompare = GetControlValidationValueAsObject(ControlToCompare);

			if (controlValue == null || valueToCompare == null)
			{
				return true; // Equal(Any, Null) is always true
			}

			// If RequiredFieldValidator is empty, then shortcut the compare.  Just return true - if
			// we don't then errors will be registered on the CompareValidator as well as the
			// RequiredFieldValidator.
			if (IsValueEmptyString(controlValue) || IsValueEmptyString(valueToCompare))
			{
				return true;
			}

			// Comparer.Default relies on IComparable and compares strings as culture-sensitive
			// text. So "10" against "9" gives a negative result, and Less would pass.
			int result = Comparer.Default.Compare(controlValue, valueToCompare);
			switch (CompareOperator)
			{
			case CompareValidatorOperator.Equal:
				return result == 0;
			case CompareValidatorOperator.Less:
				return result < 0;
			case CompareValidatorOperator.LessOrEqual:
				return result <= 0;
			case CompareValidatorOperator.Greater:
				return result > 0;
			case CompareValidatorOperator.GreaterOrEqual:
				return result >= 0;
			// Any operator not listed above throws instead of passing.
			default:
				throw new InvalidOperationException();
			}
		}

		#endregion Methods

		#region Private Methods

		/// <summary>
		/// Only a string can count as empty; any other object, such as a date, gives false.
		/// </summary>
		private static bool IsValueEmptyString(object value)
		{
			var str = value as string;
			if (str == null)
			{
				return false;
			}
			return string.IsNullOrEmpty(str);
		}

		#endregion Private Methods
	}
}
