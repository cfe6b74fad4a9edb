using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Resources;

using Label = System.Web.UI.WebControls.Label;
using Panel = System.Web.UI.WebControls.Panel;
using TextBox = System.Web.UI.WebControls.TextBox;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Base for reports with a single option: a number of days, entered in a text box and
	/// validated as a whole non-negative number. The value round-trips through LoadState and
	/// SaveState.
	/// </summary>
	public abstract class DaysNumberReport : Report
	{
		#region Fields
		private Label captionLabel;
		private TextBox daysNumberTextBox;
		private RequiredValidator requiredValidator;
		private RegExpValidator numberValidator;
		private string daysNumberTextBoxCssClass;
		private string validatorsValidationGroup;
		#endregion

		#region Properties
		/// <summary>
		/// The number of days shown in the text box when the report is first opened.
		/// </summary>
		public virtual int DefaultValue
		{
			get { return 30; }
		}

		/// <summary>
		/// The number of days entered; the default value when the box holds no valid number.
		/// </summary>
		protected int DaysNumber
		{
			get
			{
				int daysNumber;
				if (Int32.TryParse(DaysNumberTextBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out daysNumber))
					return daysNumber;
				return DefaultValue;
			}
		}

		/// <summary>
		/// The options controls are created on first access.
		/// </summary>
		protected Label CaptionLabel
		{
			get
			{
				EnsureOptionsControlCreated();
				return captionLabel;
			}
		}

		/// <summary>
		/// The options controls are created on first access.
		/// </summary>
		protected TextBox DaysNumberTextBox
		{
			get
			{
				EnsureOptionsControlCreated();
				return daysNumberTextBox;
			}
		}

		/// <summary>
		/// The CSS class of the days text box.
		/// </summary>
		public string DaysNumberTextBoxCssClass
		{
			get { return daysNumberTextBoxCssClass; }
			set
			{
				daysNumberTextBoxCssClass = value;
				if (daysNumberTextBox != null)
					daysNumberTextBox.CssClass = value;
			}
		}

		/// <summary>
		/// The validation group of the validators of the days text box.
		/// </summary>
		public string ValidatorsValidationGroup
		{
			get { return validatorsValidationGroup; }
			set
			{
				validatorsValidationGroup = value;
				if (requiredValidator != null)
				{
					requiredValidator.ValidationGroup = value;
					numberValidator.ValidationGroup = value;
				}
			}
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		protected override Control CreateOptionsControl()
		{
			Panel panel = new Panel();

			captionLabel = new Label();
			panel.Controls.Add(captionLabel);

			daysNumberTextBox = new TextBox();
			panel.Controls.Add(daysNumberTextBox);
			daysNumberTextBox.ID = "DaysNumberTextBox";
			daysNumberTextBox.Width = new Unit(50, UnitType.Pixel);
			daysNumberTextBox.CssClass = daysNumberTextBoxCssClass;

			panel.Controls.Add(new LiteralControl("&nbsp;" + ReportsEmbeddedStrings.Days));

			requiredValidator = new RequiredValidator();
			panel.Controls.Add(requiredValidator);
			requiredValidator.ID = daysNumberTextBox.ID + "RVal";
			requiredValidator.ErrorMessage = ReportsEmbeddedStrings.SpecifyDaysNumber;
			requiredValidator.ControlToValidate = daysNumberTextBox.ID;
			requiredValidator.Display = ValidatorDisplay.None;
			requiredValidator.SetFocusOnError = true;
			requiredValidator.ValidationGroup = validatorsValidationGroup;
			AddValidatorCallout(panel, requiredValidator, ReportsEmbeddedStrings.SpecifyDaysNumber);

			numberValidator = new RegExpValidator();
			panel.Controls.Add(numberValidator);
			numberValidator.ID = daysNumberTextBox.ID + "NVal";
			numberValidator.ErrorMessage = ReportsEmbeddedStrings.SpecifyValidNumber;
			numberValidator.ControlToValidate = daysNumberTextBox.ID;
			numberValidator.ValidationExpression = @"^\d+$";
			numberValidator.Display = ValidatorDisplay.None;
			numberValidator.SetFocusOnError = true;
			numberValidator.ValidationGroup = validatorsValidationGroup;
			AddValidatorCallout(panel, numberValidator, ReportsEmbeddedStrings.SpecifyValidNumber);

			return panel;
		}

		/// <summary>
		/// See <see cref="Report.Dispose(bool)"/>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// The controls exist only after CreateOptionsControl.
				if (!Disposed && disposing && captionLabel != null)
				{
					captionLabel.Dispose();
					captionLabel = null;

					daysNumberTextBox.Dispose();
					daysNumberTextBox = null;

					requiredValidator.Dispose();
					requiredValidator = null;

					numberValidator.Dispose();
					numberValidator = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The saved state is just the text box contents.
		/// </summary>
		protected override void LoadState(string state)
		{
			DaysNumberTextBox.Text = state;
		}

		/// <summary>
		/// See <see cref="Report.SaveState"/>.
		/// </summary>
		protected override string SaveState()
		{
			return DaysNumberTextBox.Text;
		}
		#endregion

		#region Private Methods
		private static void AddValidatorCallout(Control container, Control validator, string errorDescription)
		{
			ValidatorCalloutExtender validatorCalloutExt = new ValidatorCalloutExtender();
			container.Controls.Add(validatorCalloutExt);
			validatorCalloutExt.ID = validator.ID + "Ex";
			validatorCalloutExt.TargetControlID = validator.ID;
			validatorCalloutExt.ErrorDescription = errorDescription;
		}
		#endregion
	}
}
