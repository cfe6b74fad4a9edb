/*
 * Represents a relative date-time change for a value reference. It holds offsets in years, months,
 * days, hours, minutes and seconds, an optional fixed time of day, and a UTC flag. ModifyValue
 * reads the property value as a DateTime according to its detected syntax and applies the offsets
 * in that order. It then optionally sets the time of day in local time and passes the result back
 * through the same converter. ToString renders the same settings as text, and UpdateFormatting
 * hands the UTC flag on to a DateTimeValueReferenceFormatting.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public class DateTimeValueReferenceModification : ValueReferenceModification
	{
		#region Construction

		public DateTimeValueReferenceModification(int addYears, int addMonths,
			int addDays, int addHours, int addMinutes, int addSeconds)
		{			
			this.addYears = addYears;
			this.addMonths = addMonths;
			this.addDays = addDays;
			this.addHours = addHours;
			this.addMinutes = addMinutes;
			this.addSeconds = addSeconds;
		}
		#endregion

		#region Public methods

		public override string ToString()
		{
			StringBuilder resultBuilder = new StringBuilder();
			
			// Only non-zero offsets are written, each with a sign, in the order y, M, d, h, m, s.
			// For example, 1 year, -2 days and time 09:05 give "+1y-2d,09:05".
			AddModificationPart(this.addYears, 'y', resultBuilder);
			AddModificationPart(this.addMonths, 'M', resultBuilder);
			AddModificationPart(this.addDays, 'd', resultBuilder);
			AddModificationPart(this.addHours, 'h', resultBuilder);
			AddModificationPart(this.addMinutes, 'm', resultBuilder);
			AddModificationPart(this.addSeconds, 's', resultBuilder);
			
			if (SetTimeSpan.HasValue)
			{
				resultBuilder.Append(',');
				resultBuilder.Append(
					SetTimeSpan.Value.Hours.ToString("00", CultureInfo.InvariantCulture));
				resultBuilder.Append(':');
				resultBuilder.Append(
					SetTimeSpan.Value.Minutes.ToString("00", CultureInfo.InvariantCulture));
			}
			
			// The UTC flag always sits in the third comma-separated slot, so without a time part
			// an empty slot is left: "+1y,,utc" versus "+1y,09:05,utc".
			if (this.convertToUtc)
			{
				if (!SetTimeSpan.HasValue)
					resultBuilder.Append(',');
				resultBuilder.Append(',');
				resultBuilder.Append("utc");
			}

			return resultBuilder.ToString();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj == this)
				return true;

			DateTimeValueReferenceModification dateModification =
				obj as DateTimeValueReferenceModification;
			
			if (dateModification == null)
				return false;

			return
				this.addYears == dateModification.addYears &&
				this.addMonths == dateModification.addMonths &&
				this.addDays == dateModification.addDays &&
				this.addHours == dateModification.addHours &&
				this.addMinutes == dateModification.addMinutes &&
				this.addSeconds == dateModification.addSeconds &&
				this.setTimeSpan.Equals(dateModification.setTimeSpan) &&
				this.convertToUtc == dateModification.convertToUtc;
		}

		public override int GetHashCode()
		{
			// Each field gets a different multiplier, so moving the same offset from one field to
			// another changes the hash. Unchecked lets the hex constant and the products wrap
			// instead of overflowing.
			return
				unchecked(((int) 0xE92F4638) ^
				(this.addYears * 6) ^
				(this.addMonths * 5) ^
				(this.addDays * 4) ^
				(this.addHours * 3) ^
				(this.addMinutes * 2) ^
				(this.addSeconds) ^
				(this.setTimeSpan.GetHashCode() * 7) ^
				(this.convertToUtc.GetHashCode()));
		}

		public override object ModifyValue(string propertyName, object propertyValue,
			ResolveValueReferenceContext context)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (propertyValue == null)
				throw new ArgumentNullException("propertyValue");
			if (context == null)
				throw new ArgumentNullException("context");

			// The property's syntax decides how the value is read. LargeInteger is read as a file
			// time, UTC or generalized time goes through the converter, and anything else goes
			// through Convert.ToDateTime in the current culture.
			NtdsSyntax propertySyntax = context.SyntaxDetector.DetectPropertySyntax(propertyName);
			Utils.PropertyValueConverter propertyConverter =
				Utils.PropertyValueConverter.GetConverter(propertyName, propertySyntax);
			
			DateTime propertyValueDateTime;
			bool convertFromLocalTime = false;
			if (propertySyntax == NtdsSyntax.LargeInteger)
			{
				IADsLargeInteger largeInteger =
					(IADsLargeInteger) propertyConverter.ConvertFromOtherAdsType(propertyValue);
				// Never and unspecified large integers are returned unmodified, since they carry
				// no date to shift.
				if (Adsi.AdsLargeInteger.IsNever(largeInteger) ||
					Adsi.AdsLargeInteger.IsUnspecified(largeInteger))
					return largeInteger;
				propertyValueDateTime =
					DateTime.FromFileTimeUtc(Adsi.AdsLargeInteger.ToInt64(largeInteger));
			}
			else if (propertySyntax == NtdsSyntax.UniversalCoordinatedTime ||
				propertySyntax == NtdsSyntax.GeneralizedTime)
			{
				object converted =
					propertyConverter.ConvertFromOtherAdsType(propertyValue);
				// If the converter yields null, the original value is returned unchanged.
				if (converted == null)
					return propertyValue;

				propertyValueDateTime = (DateTime) converted;
			}
			else
			{
				// Values of other syntaxes are treated as local time and converted to UTC for the
				// arithmetic. This flag converts the result back to local time at the end.
				convertFromLocalTime = true;
				try
				{
					propertyValueDateTime = LocalizationContext.Current.ConverToUtcDateTime(
						Convert.ToDateTime(propertyValue, CultureInfo.CurrentCulture));
				}
				catch (Exception)
				{
					// Any failure in parsing or conversion is reported as an InvalidCastException
					// that names the source type and DateTime.
					throw new InvalidCastException(
						string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorCanNotConvertTypeTemplate, propertyValue.GetType(), typeof(DateTime)));
				}
			}
			
			// Offsets are applied largest unit first, and the order matters at month ends. For
			// example, 30 January 2023 with +1 month and +1 day gives 28 February and then 1
			// March. Applying days first would give 31 January and then 28 February, because
			// AddMonths clamps the day.
			if (this.addYears != 0)
				propertyValueDateTime = propertyValueDateTime.AddYears(this.addYears);

			if (this.addMonths != 0)
				propertyValueDateTime = propertyValueDateTime.AddMonths(this.addMonths);

			if (this.addDays != 0)
				propertyValueDateTime = propertyValueDateTime.AddDays(this.addDays);

			if (this.addHours != 0)
				propertyValueDateTime = propertyValueDateTime.AddHours(this.addHours);

			if (this.addMinutes != 0)
				propertyValueDateTime = propertyValueDateTime.AddMinutes(this.addMinutes);

			if (this.addSeconds != 0)
				propertyValueDateTime = propertyValueDateTime.AddSeconds(this.addSeconds);
			
			// The time of day is set in local time. The value is first marked as UTC if its kind
			// is unspecified, then converted to local time, truncated to midnight, given the fixed
			// hours and minutes, and converted back to UTC.
			if (SetTimeSpan.HasValue)
			{
				if (propertyValueDateTime.Kind == DateTimeKind.Unspecified)
					propertyValueDateTime =
						DateTime.SpecifyKind(propertyValueDateTime, DateTimeKind.Utc);

				propertyValueDateTime =
					LocalizationContext.Current.ConvertToLocalDateTime(propertyValueDateTime);

				propertyValueDateTime = propertyValueDateTime.Date.Add(SetTimeSpan.Value);

				propertyValueDateTime =
					LocalizationContext.Current.ConverToUtcDateTime(propertyValueDateTime);
			}

			if (convertFromLocalTime)
				propertyValueDateTime =
					LocalizationContext.Current.ConvertToLocalDateTime(propertyValueDateTime);

			// The result goes through the same converter that was chosen from the property's
			// syntax.
			return propertyConverter.ConvertFromOtherAdsType(propertyValueDateTime);
		}

		/// <summary>
		/// Without the UTC flag the formatting is returned as it is. Otherwise a null formatting
		/// becomes a new DateTimeValueReferenceFormatting, and an existing one has its ConvertToUtc
		/// set on the passed object itself. Formattings of any other type are returned unchanged.
		/// </summary>
		public override ValueReferenceFormatting UpdateFormatting(ValueReferenceFormatting formatting)
		{
			if (!this.ConvertToUtc)
				return base.UpdateFormatting(formatting);

			DateTimeValueReferenceFormatting dateFormatting = null;
			
			if (formatting == null)
				dateFormatting = new DateTimeValueReferenceFormatting();
			else
			{
				dateFormatting = formatting as DateTimeValueReferenceFormatting;
				if (dateFormatting == null)
					return formatting;
			}

			dateFormatting.ConvertToUtc = this.ConvertToUtc;
			return dateFormatting;
		}
		#endregion

		#region Public properties

		public int AddYears
		{
			get { return this.addYears; }
		}

		public int AddMonths
		{
			get { return this.addMonths; }
		}

		public int AddDays
		{
			get { return this.addDays; }
		}

		public int AddHours
		{
			get { return this.addHours; }
		}

		public int AddMinutes
		{
			get { return this.addMinutes; }
		}

		public int AddSeconds
		{
			get { return this.addSeconds; }
		}

		public TimeSpan? SetTimeSpan
		{
			get { return this.setTimeSpan; }
		}

		public bool ConvertToUtc
		{
			get { return this.convertToUtc; }
			set { this.convertToUtc = value; }
		}

		#endregion

		#region Public methods
		
		/// <summary>
		/// Hours must be 0 to 23 and minutes 0 to 59. The seconds of the stored time are always
		/// zero.
		/// </summary>
		public void SetTimeModification(int hours, int minutes)
		{
			if (hours < 0 || hours > 23)
				throw new ArgumentOutOfRangeException("hours");
			if (minutes < 0 || minutes > 59)
				throw new ArgumentOutOfRangeException("minutes");
			this.setTimeSpan = new TimeSpan(hours, minutes, 0);
		}
		#endregion

		#region Private methods

		/// <summary>
		/// A zero value adds nothing. Otherwise the method writes a sign, the absolute value in
		/// invariant digits and the unit letter, so -3 with 'h' gives "-3h".
		/// </summary>
		static void AddModificationPart(int value, char valueType, StringBuilder resultBuilder)
		{
			if (value == 0)
				return;

			if (value < 0)
				resultBuilder.Append('-');
			else
				resultBuilder.Append('+');
			
			resultBuilder.Append(Math.Abs(value).ToString(CultureInfo.InvariantCulture));
			resultBuilder.Append(valueType);
		}

		#endregion

		#region Private fields

		private int addYears;
		private int addMonths;
		private int addDays;
		private int addHours;
		private int addMinutes;
		private int addSeconds;
		private TimeSpan? setTimeSpan;
		private bool convertToUtc = false;

		#endregion
	}
}
