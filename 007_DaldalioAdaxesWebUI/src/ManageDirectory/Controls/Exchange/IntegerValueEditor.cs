namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Provides controls that allows to pick an integer value.
	/// </summary>
	public class IntegerValueEditor: NumberEditor, Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange.IIntegerValueEditor
	{
		/// <summary>
		/// Gets or sets an integer value.
		/// </summary>
		public int? Value
		{
			get
			{
				double? result = RawValue;
				// Casting double to int cuts off toward zero, for example 3.9 becomes 3 and -3.9
				// becomes -3. The validator requires whole numbers, so this only matters for
				// values it did not check.
				return result != null ? (int?)result.Value : null;
			}
			set
			{
				if (value == null)
				{
					RawValue = null;
					return;
				}

				RawValue = value.Value;
			}
		}

		/// <summary>
		/// Gets or sets a minimum value of the integer to be entered.
		/// </summary>
		public int MinValue
		{
			get
			{
				// The bounds are stored on the validator as numbers and cast back to int on read,
				// so a bound above int range would not read back correctly.
				return (int)Validator.MinValue;
			}
			set
			{
				Validator.MinValue = value;
			}
		}

		/// <summary>
		/// Gets or sets a maximum value of the integer to be entered.
		/// </summary>
		public int MaxValue
		{
			get
			{
				return (int)Validator.MaxValue;
			}
			set
			{
				Validator.MaxValue = value;
			}
		}

		/// <summary>
		/// Gets a string that is used to convert numeric value to string.
		/// </summary>
		protected override string ValueFormat
		{
			get
			{
				// The "G" format writes a whole value without a fixed decimal part, for example 42
				// rather than 42.00.
				return "G";
			}
		}

		/// <summary>
		/// Gets a number of decimal digits that are significant.
		/// </summary>
		protected override int NumberPrecision
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Creates the child controls and requires the entered value to be an integer.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// This is set after base.CreateChildControls, because that call is what creates the
			// Validator.
			Validator.IsIntegerRequired = true;
		}
	}
}
