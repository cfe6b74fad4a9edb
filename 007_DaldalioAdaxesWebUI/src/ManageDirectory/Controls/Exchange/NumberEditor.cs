/*
 * Abstract web control that edits an optional number. A check box says whether a value exists, and
 * a text box holds it, checked by a NumberRangeValidator with a callout popup. RawValue is the
 * single point of exchange: it returns null when the box is unchecked or the text does not parse,
 * and setting it updates the check, the text and the enabled state together. Subclasses supply the
 * display format and precision, and the precision is also sent to the client-side NumberEditor
 * script. ValidationProperty makes validators that target this control read RawValue.
 */
using System;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Resources;
using System.Web.UI.WebControls;
using System.Globalization;

using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Editor control for numeric values
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.NumberEditor")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/NumberEditor.js")]
	[ValidationProperty("RawValue")]
	public abstract class NumberEditor : ScriptControlBase, INumberEditor
	{
		#region Constants

		private const string DefaultCssClass = "numberEditor";

		#endregion

		#region Child controls

		private CheckBox switchCheckBox;
		private TextBox valueTextBox;
		private NumberRangeValidator validator;

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets text beside flag's CheckBox control
		/// </summary>
		public string Text
		{
			get
			{
				EnsureChildControls();

				return switchCheckBox.Text;
			}
			set
			{
				EnsureChildControls();

				switchCheckBox.Text = value;
			}
		}

		/// <summary>
		/// The text box stays enabled only while the editor is enabled and the box is checked; the
		/// check box follows Enabled alone.
		/// </summary>
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;

				EnsureChildControls();

				switchCheckBox.Enabled = value;
				valueTextBox.Enabled = value && switchCheckBox.Checked;
			}
		}

		#endregion

		#region ControlBase members

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		protected override bool IsClientSideInjectionEnabled
		{
			get
			{
				return true;
			}
		}

		protected abstract string ValueFormat
		{
			get;
		}

		/// <summary>
		/// The validator and callout IDs come from the fixed text box ID "TBox", giving "TBoxVal"
		/// and "TBoxVal_Ex", and ControlToValidate points back to "TBox". Changing that ID means
		/// keeping all three in step.
		/// </summary>
		protected override void CreateChildControls()
		{
			switchCheckBox = new CheckBox();
			Controls.Add(switchCheckBox);
			switchCheckBox.CssClass = "checkbox inline-block";

			valueTextBox = new TextBox();
			valueTextBox.ID = "TBox";
			Controls.Add(valueTextBox);
			valueTextBox.CssClass = "textBox inline-block";
			// The new check box is unchecked, so the text box starts disabled; only the RawValue
			// and Enabled setters change that.
			valueTextBox.Enabled = Enabled && switchCheckBox.Checked;

			validator = new NumberRangeValidator();
			validator.ID = valueTextBox.ID + "Val";
			
			validator.ControlToValidate = valueTextBox.ID;
			// Display None hides the inline message, and the callout extender added below shows it
			// instead.
			validator.Display = ValidatorDisplay.None;
			validator.SetFocusOnError = true;
			validator.ErrorMessage = Strings.InvalidValue;
			validator.IsRequired = true;
			validator.RequiredMessage = ManageDirectoryStrings.RequiredFieldMessage;
			validator.InvalidValueMessage = ManageDirectoryStrings.OnlyNumberMessage;

			Controls.Add(validator);

			ValidatorCalloutExtender callout = new ValidatorCalloutExtender();
			callout.ID = validator.ID + "_Ex";
			callout.TargetControlID = validator.ID;
			callout.Width = new Unit(300, UnitType.Pixel);

			this.Controls.Add(callout);

			base.CreateChildControls();
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			HtmlUtils.AddCssClass(cssClassBuilder, "clear");
		}

		/// <summary>
		/// Enabled is forced to true for the base call, so the wrapper div is rendered as for an
		/// enabled control. The finally block restores it even if rendering throws. The setter also
		/// resets the child controls, and the restore puts them back to the enabled-and-checked
		/// rule.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			bool enabled = this.Enabled;
			try
			{
				this.Enabled = true;
				base.AddAttributesToRender(writer);
			}
			finally
			{
				this.Enabled = enabled;
			}
		}

		/// <summary>
		/// Sends NumberPrecision to the client component as numberPrecision, after the base
		/// properties.
		/// </summary>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);
			descriptor.AddProperty("numberPrecision", NumberPrecision);
		}

		#endregion

		#region INumberEditor members

		public string ValidationGroup
		{
			get
			{
				return Validator.ValidationGroup;
			}
			set
			{
				Validator.ValidationGroup = value;
			}
		}

		public string OutOfRangeValueMessage
		{
			get
			{
				return Validator.OutOfRangeMessage;
			}
			set
			{
				Validator.OutOfRangeMessage = value;
			}
		}

		/// <summary>
		/// Calls EnsureChildControls, so ValidationGroup, OutOfRangeValueMessage and subclasses can
		/// configure the validator before the tree is built.
		/// </summary>
		protected NumberRangeValidator Validator
		{
			get
			{
				EnsureChildControls();

				return this.validator;
			}
		}

		/// <summary>
		/// Gets or sets value from text box
		/// </summary>
		public double? RawValue
		{
			get
			{
				EnsureChildControls();
				if (switchCheckBox.Checked)
				{
					double result;

					// Tries the current culture and then the invariant culture without group
					// separators, and only then the current culture with them, so "1.5"
					// parses even where the comma is the decimal separator. Text that fits none
					// gives null, the same as an unchecked box.
					if(double.TryParse(valueTextBox.Text, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result) ||
						double.TryParse(valueTextBox.Text, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result) ||
						double.TryParse(valueTextBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out result))
					{
						return result;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}
			// Null unchecks the box and disables and clears the text box. A value checks the box
			// and enables the text box only if the editor itself is enabled.
			set
			{
				EnsureChildControls();

				if (value == null)
				{
					switchCheckBox.Checked = false;
					valueTextBox.Enabled = false;

					valueTextBox.Text = string.Empty;
				}
				else
				{
					switchCheckBox.Checked = true;
					valueTextBox.Enabled = Enabled;
					// Formatted in the current culture, so it round-trips through a current-culture
					// parse attempt in the getter.
					valueTextBox.Text = value.Value.ToString(ValueFormat, CultureInfo.CurrentCulture);
				}
			}
		}

		protected abstract int NumberPrecision
		{
			get;
		}

		#endregion

		#region IControl Members

		event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Init
		{
			add
			{
				Init += value;
			}
			remove
			{
				Init -= value;
			}
		}

		event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Load
		{
			add
			{
				Load += value;
			}
			remove
			{
				Load -= value;
			}
		}

		event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.PreRender
		{
			add
			{
				PreRender += value;
			}
			remove
			{
				PreRender -= value;
			}
		}

		#endregion
	}
}
