/*
 * Edits an Exchange byte-quantified size on top of NumberEditor's nullable-double text box,
 * showing it in kilobytes or gigabytes according to DisplayMode. Value, MinValue and MaxValue
 * convert between IAdmByteQuantifiedSize and the doubles held by RawValue and the validator, using
 * the current mode for each conversion. The mode must therefore be right before these are read or
 * written. Kilobyte mode is whole-number only: it sets the validator's integer flag and formats
 * with "G". Gigabyte mode allows up to four decimals.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using DaldalioAdsi = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	public class ByteQuantifiedSizeEditor : NumberEditor, IByteQuantifiedSizeEditor
	{
		#region Constants

		private const int DoublePrecision = 4;

		#endregion

		#region Public properties

		/// <summary>
		/// Stored in view state and defaults to KBytes. A change reads the value and both bounds in
		/// the old unit, switches the mode, then writes them back so they are converted into the
		/// new unit. Setting the same mode again does nothing.
		/// </summary>
		public ByteQuantifiedSizeEditorDisplayMode DisplayMode
		{
			get
			{
				return ViewStateAccessor.GetValue<ByteQuantifiedSizeEditorDisplayMode>(
					"DisplayMode", ByteQuantifiedSizeEditorDisplayMode.KBytes);
			}
			set
			{
				if (DisplayMode != value)
				{
					IAdmByteQuantifiedSize currentValue = Value;
					IAdmByteQuantifiedSize minValue = MinValue;
					IAdmByteQuantifiedSize maxValue = MaxValue;

					ViewStateAccessor.SetValue("DisplayMode", value);

					Value = currentValue;
					MinValue = minValue;
					MaxValue = maxValue;

					Validator.IsIntegerRequired = IsInIntegerValueMode();
				}
			}
		}

		#endregion

		#region IByteQuantifiedSizeEditor members

		/// <summary>
		/// Gets or sets byte quantified size value
		/// </summary>
		public IAdmByteQuantifiedSize Value
		{
			get
			{
				return this.ConvertToByteQuantifiedSize(this.RawValue);
			}
			set
			{
				this.RawValue = this.ConvertToNullableDouble(value);
			}
		}

		public IAdmByteQuantifiedSize MinValue
		{
			get
			{
				return this.ConvertToByteQuantifiedSize(this.Validator.MinValue);
			}
			set
			{
				this.Validator.MinValue = this.ConvertToDouble(value);
			}
		}

		public IAdmByteQuantifiedSize MaxValue
		{
			get
			{
				return this.ConvertToByteQuantifiedSize(this.Validator.MaxValue);
			}
			set
			{
				this.Validator.MaxValue = this.ConvertToDouble(value);
			}
		}

		#endregion

		#region NumberEditor members

		/// <summary>
		/// With NumberPrecision 4 this yields "0.####", so 1.5 shows as "1.5" and 2 shows as "2";
		/// with precision 0 the format is "G".
		/// </summary>
		protected override string ValueFormat
		{
			get
			{
				if (NumberPrecision == 0)
				{
					return "G";
				}

				StringBuilder result = new StringBuilder();
				result.Append("0.");
				for (int i = 0; i < NumberPrecision; i++)
				{
					result.AppendFormat("#");
				}

				return result.ToString();
			}
		}

		protected override int NumberPrecision
		{
			get
			{
				if (IsInIntegerValueMode())
				{
					return 0;
				}
				else
				{
					return DoublePrecision;
				}
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Validator.IsIntegerRequired = IsInIntegerValueMode();
		}

		#endregion

		#region Private members

		private bool IsInIntegerValueMode()
		{
			return (DisplayMode == ByteQuantifiedSizeEditorDisplayMode.KBytes);
		}

		private IAdmByteQuantifiedSize ConvertToByteQuantifiedSize(double? source)
		{
			if (source == null)
			{
				return null;
			}

			DaldalioAdsi.Exchange.AdmByteQuantifiedSize result = new DaldalioAdsi.Exchange.AdmByteQuantifiedSize();

			switch (DisplayMode)
			{
				case ByteQuantifiedSizeEditorDisplayMode.KBytes:
					// The cast drops any fraction, so 12.7 becomes 12 kilobytes.
					result.SetKBytes((int)source.Value);
					break;
				case ByteQuantifiedSizeEditorDisplayMode.GBytes:
					result.SetGBytes(source.Value);
					break;
				// Any mode other than KBytes or GBytes throws, here and in ConvertToDouble.
				default:
					throw new InvalidOperationException();
			}

			return result;
		}

		private double? ConvertToNullableDouble(IAdmByteQuantifiedSize source)
		{
			if (source == null)
			{
				return null;
			}

			return this.ConvertToDouble(source);
		}

		/// <summary>
		/// Null gives 0 here, not null, so setting MinValue or MaxValue to null sets a bound of 0.
		/// Value goes through ConvertToNullableDouble instead, so a null value stays null and
		/// leaves the box unchecked.
		/// </summary>
		private double ConvertToDouble(IAdmByteQuantifiedSize source)
		{
			if (source == null)
			{
				return 0;
			}

			switch (DisplayMode)
			{
				case ByteQuantifiedSizeEditorDisplayMode.KBytes:
					return (double)source.GetKBytes();
				case ByteQuantifiedSizeEditorDisplayMode.GBytes:
					return source.GetGBytes();
				default:
					throw new InvalidOperationException();
			}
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
