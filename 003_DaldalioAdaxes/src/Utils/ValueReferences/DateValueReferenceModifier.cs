using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Modifies date and time values in <see cref="ValueReference"/>.
    /// </summary>
    public class DateValueReferenceModifier : ValueReferenceModifier
    {
        /// <summary>
        /// The six offsets are fixed at construction, and Equals, GetHashCode and ToString all read
        /// them; only the time of day and the UTC flag can change later.
        /// </summary>
        private readonly int addYears;
        private readonly int addMonths;
        private readonly int addDays;
        private readonly int addHours;
        private readonly int addMinutes;
        private readonly int addSeconds;
        /// <summary>
        /// Null means the time of day is kept. When set it holds only hours and minutes, with
        /// seconds always zero.
        /// </summary>
        private TimeSpan? setTimeSpan;
        private bool convertToUtc;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateValueReferenceModifier"/> class.
        /// </summary>
        /// <param name="addYears">The value that should be added to the years part of the date.</param>
        /// <param name="addMonths">The value that should be added to the months part of the date.</param>
        /// <param name="addDays">The value that should be added to the days part of the date.</param>
        /// <param name="addHours">The value that should be added to the hours part of the date.</param>
        /// <param name="addMinutes">The value that should be added to the minutes part of the date.</param>
        /// <param name="addSeconds">The value that should be added to the seconds part of the date.</param>
        public DateValueReferenceModifier(int addYears, int addMonths, int addDays, int addHours, int addMinutes, int addSeconds)
        {
            this.addYears = addYears;
            this.addMonths = addMonths;
            this.addDays = addDays;
            this.addHours = addHours;
            this.addMinutes = addMinutes;
            this.addSeconds = addSeconds;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Only non-zero offsets are written, in the order y, M, d, h, m, s. For example +1y
            // -2d with 08:30 and UTC gives "+1y-2d,08:30,utc".
            StringBuilder result = new StringBuilder();
            AddModificationPart(this.addYears, 'y', result);
            AddModificationPart(this.addMonths, 'M', result);
            AddModificationPart(this.addDays, 'd', result);
            AddModificationPart(this.addHours, 'h', result);
            AddModificationPart(this.addMinutes, 'm', result);
            AddModificationPart(this.addSeconds, 's', result);
            if (this.setTimeSpan.HasValue)
            {
                result.Append(',');
                result.Append(this.setTimeSpan.Value.Hours.ToString("00", CultureInfo.InvariantCulture));
                result.Append(':');
                result.Append(this.setTimeSpan.Value.Minutes.ToString("00", CultureInfo.InvariantCulture));
            }
            if (this.convertToUtc)
            {
                // With no time of day, an extra comma leaves an empty slot, so UTC always sits in
                // the third comma-separated field. For example +1d with UTC gives "+1d,,utc".
                if (!this.setTimeSpan.HasValue)
                {
                    result.Append(',');
                }
                result.Append(',');
                result.Append("utc");
            }
            return result.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            DateValueReferenceModifier other = obj as DateValueReferenceModifier;
            if (other == null)
            {
                return false;
            }

            // Nullable Equals is true when both time spans are null, or when both hold the same
            // value.
            return (this.addYears == other.addYears &&
                    this.addMonths == other.addMonths &&
                    this.addDays == other.addDays &&
                    this.addHours == other.addHours &&
                    this.addMinutes == other.addMinutes &&
                    this.addSeconds == other.addSeconds &&
                    this.setTimeSpan.Equals(other.setTimeSpan) &&
                    this.convertToUtc == other.convertToUtc);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so the time-span hash is scaled by 7 before
            // it is combined. Different weights keep swapped offsets, such as +1y versus +1M, from
            // hashing alike in most cases.
            return -382777800 
                            ^ (this.addYears * 6)
                            ^ (this.addMonths * 5)
                            ^ (this.addDays * 4)
                            ^ (this.addHours * 3)
                            ^ (this.addMinutes * 2)
                            ^ this.addSeconds
                            ^ this.setTimeSpan.GetHashCode() * 7
                            ^ this.convertToUtc.GetHashCode();
        }

        /// <summary>
        /// Performs a value reference modification before the value (of an attribute when formatting an attribute value,
        /// or of an expression when implementing details) is formatted according to the <see cref="ValueReferenceFormatter"/>s.
        /// </summary>
        /// <param name="propertyName">Name of an entry attribute, which value should be modified.</param>
        /// <param name="value">
        /// Attribute's to modify value. The value is not formatted to the attribute's syntax, i.e. as if it was taken via ADSI. 
        /// For example, this may be a <see cref="string"/> or an <see cref="int"/> value depending on what is specified or defaulted to
        /// as the attribute's syntax. It can also be an <see cref="UnknownValue"/> instance if the attribute's value type can't be determined.
        /// Another useful type is a <see cref="byte"/> array - attribute's raw value.  
        /// </param>
        /// <param name="context">The context that provides <see cref="SyntaxDetector"/> and other means. 
        /// All properies are guaranteed to be non-null.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="propertyName"/>, or <paramref name="value"/>, or <paramref name="context"/> parameter is null.</exception>
        /// <exception cref="ArgumentException">Either <paramref name="propertyName"/> or <paramref name="context"/> parameter is empty or contains incorrect data.</exception>
        /// <exception cref="NoSuchAttributeSyntaxException">The syntax of the attribute (either speicified or defaulted to by <see cref="SyntaxDetector"/>) is not known to <see cref="AdsiManager"/>.</exception>
        /// <exception cref="InvalidCastException">
        /// The value can not be cast into the <see cref="DateTime"/> type.
        /// </exception>
        /// <returns>A result of the modification.</returns>
        public override object ModifyBeforeFormatting(string propertyName, object value, ResolveValueReferenceContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The detected syntax picks the branch that turns the value into a UTC DateTime. The
            // same syntax turns the result back into the attribute's own type at the end.
            Syntax attributeSyntax = context.SyntaxDetector.DetectSyntax(propertyName);

            DateTime utcDateTime;
            bool convertUtcTimeToLocal = false;
            // Int64 attributes hold file times, which count 100 ns ticks since 1601 in UTC, so
            // they need no zone conversion here.
            if (attributeSyntax.Type.GetBaseSyntax() == SyntaxType.Int64)
            {
                //value is in UTC already

                IADsLargeInteger ia = (IADsLargeInteger)attributeSyntax.FromAny(value, LocalizationContext.Current);
                // The "never" and "unspecified" markers are not real times, so they are returned
                // unshifted as large integers.
                if (AdsLargeInteger.IsNever(ia) || AdsLargeInteger.IsUnspecified(ia))
                {
                    return ia; // we can not process the 0x7FFFFFFFFFFFFFFF case
                }

                utcDateTime = DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(ia));
            }
            else if (attributeSyntax.Type.GetBaseSyntax() == SyntaxType.DateTime)
            {
                object valueFormatted = attributeSyntax.FromAny(value, LocalizationContext.Current);
                // A null conversion result is treated as "no date", and the original value is
                // passed through unchanged.
                if (valueFormatted == null)
                {
                    return value;
                }
                utcDateTime = (DateTime)valueFormatted;
            }
            else
            {
                //here values can be not utc
                convertUtcTimeToLocal = true;
                // Any conversion failure is rethrown as InvalidCastException, as the XML
                // documentation states. The inner exception is not kept.
                try
                {
                    utcDateTime = LocalizationContext.Current.ConverToUtcDateTime(Convert.ToDateTime(value, CultureInfo.CurrentCulture));
                }
                catch (Exception)
                {
                    throw new InvalidCastException(string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ErrorCanNotConvertTypeTemplate,
                                value.GetType(),
                                typeof(DateTime)));
                }
            }

            // The offsets are applied from largest to smallest unit, so a month step clamps to the
            // month's last day before days are added. For example 31 Jan plus 1 month plus 1 day
            // gives 1 Mar in a non-leap year.
            if (this.addYears != 0)
            {
                utcDateTime = utcDateTime.AddYears(this.addYears);
            }
            if (this.addMonths != 0)
            {
                utcDateTime = utcDateTime.AddMonths(this.addMonths);
            }
            if (this.addDays != 0)
            {
                utcDateTime = utcDateTime.AddDays(this.addDays);
            }
            if (this.addHours != 0)
            {
                utcDateTime = utcDateTime.AddHours(this.addHours);
            }
            if (this.addMinutes != 0)
            {
                utcDateTime = utcDateTime.AddMinutes(this.addMinutes);
            }
            if (this.addSeconds != 0)
            {
                utcDateTime = utcDateTime.AddSeconds(this.addSeconds);
            }
            if (this.setTimeSpan.HasValue)
            {
                // An Unspecified kind is treated as UTC, so that the conversion to local time
                // shifts the value instead of leaving it as is.
                if (utcDateTime.Kind == DateTimeKind.Unspecified)
                {
                    utcDateTime = DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc);
                }

                // The time of day is set in local time: convert to local, keep the date, add the
                // span, then convert back to UTC. For example 08:30 means 08:30 on the local wall
                // clock.
                utcDateTime = LocalizationContext.Current.ConvertToLocalDateTime(utcDateTime);
                utcDateTime = utcDateTime.Date.Add(this.setTimeSpan.Value);
                utcDateTime = LocalizationContext.Current.ConverToUtcDateTime(utcDateTime);
            }

            // Values parsed from other syntaxes were converted from local time on input, so they
            // go back to local time before the syntax converts them.
            if (convertUtcTimeToLocal)
            {
                utcDateTime = LocalizationContext.Current.ConvertToLocalDateTime(utcDateTime);
            }
            return attributeSyntax.FromAny(utcDateTime, LocalizationContext.Current);
        }

        /// <summary>
        /// Performs a value reference modification after the value (of an attribute when formatting an attribute value,
        /// or of an expression when implementing details) was formatted according to the <see cref="ValueReferenceFormatter"/>s.
        /// </summary>
        /// <param name="propertyName">Name of an entry attribute, which value should be modified.</param>
        /// <param name="value">
        /// Attribute's to modify value. The value is the result of '%attribute%' formatting, 
        /// i.e. is has passed all the formatters already and is a <see cref="string"/>.
        /// </param>
        /// <param name="context">The context that provides <see cref="SyntaxDetector"/> and other means. 
        /// All properies are guaranteed to be non-null.</param>
        /// <returns>A result of the modification.</returns>
        public override string ModifyAfterFormatting(string propertyName, string value, ResolveValueReferenceContext context)
        {
            return value;
        }

        /// <summary>
        /// Updates the specified array of <see cref="ValueReferenceFormatter"/>s, which the value is to be
        /// took through, in any possible way. When formatting an attribute value,
        /// all of the <see cref="ValueReferenceModifier"/>s attached to this value reference
        /// can update the collection of formatters before it's applied.
        /// </summary>
        /// <param name="formatters">Collection of formatters, which the value is to be went through.
        /// Can be empty, but is always non-null.</param>
        /// <returns>Updated array of formatters.</returns>
        public override ValueReferenceFormatter[] UpdateFormatters(ValueReferenceFormatter[] formatters)
        {
            // Without UTC conversion, the formatters are passed on untouched.
            if (!this.ConvertToUtc)
            {
                return base.UpdateFormatters(formatters);
            }

            bool updatedExistingFormatter = false;

            if (!formatters.IsNullOrEmpty())
            {
                // Only the first FormatValueReferenceFormatter is changed, and the shared instance
                // is mutated in place.
                foreach (ValueReferenceFormatter formatter in formatters)
                {
                    FormatValueReferenceFormatter vrf = formatter as FormatValueReferenceFormatter;
                    if (vrf != null)
                    {
                        vrf.ConvertToUtc = this.ConvertToUtc;
                        updatedExistingFormatter = true;
                        break;
                    }
                }
            }

            // If there is no format formatter, a default one is appended that carries only the UTC
            // flag, so the flag still takes effect.
            if (!updatedExistingFormatter)
            {
                formatters = new List<ValueReferenceFormatter>(formatters ?? new ValueReferenceFormatter[] { })
                {
                    new FormatValueReferenceFormatter { ConvertToUtc = this.ConvertToUtc }
                }.ToArray();
            }

            return base.UpdateFormatters(formatters);
        }

        /// <summary>
        /// Gets the value that should be added to the years part of the date.
        /// </summary>
        public int AddYears
        {
            get { return this.addYears; }
        }

        /// <summary>
        /// Gets the value that should be added to the months part of the date.
        /// </summary>
        public int AddMonths
        {
            get { return this.addMonths; }
        }

        /// <summary>
        /// Gets the value that should be added to the days part of the date.
        /// </summary>
        public int AddDays
        {
            get { return this.addDays; }
        }

        /// <summary>
        /// Gets the value that should be added to the hours part of the date.
        /// </summary>
        public int AddHours
        {
            get { return this.addHours; }
        }

        /// <summary>
        /// Gets the value that should be added to the minutes part of the date.
        /// </summary>
        public int AddMinutes
        {
            get { return this.addMinutes; }
        }

        /// <summary>
        /// Gets the value that should be added to the seconds part of the date.
        /// </summary>
        public int AddSeconds
        {
            get { return this.addSeconds; }
        }

        /// <summary>
        /// Sets the timespan for the time part of the date and time.
        /// </summary>
        /// <param name="hours">A number between <c>0</c> and <c>23</c>, inclusive, representing the new time's hour.</param>
        /// <param name="minutes">A number between <c>0</c> and <c>59</c>, inclusive, representing the new time's minute.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="hours"/> is less than 0 or greater than 23, 
        /// or <paramref name="minutes"/> is less than 0 or greater than 59.
        /// </exception>
        public void SetTimeModification(int hours, int minutes)
        {
            // The range checks keep the span below one day, so adding it to a date never rolls
            // into the next day.
            if (hours < 0 || hours > 23) 
            {
                throw new ArgumentOutOfRangeException("hours");
            }

            if (minutes < 0 || minutes > 59)
            {
                throw new ArgumentOutOfRangeException("minutes");
            }

            this.setTimeSpan = new TimeSpan(hours, minutes, 0);
        }

        /// <summary>
        /// Gets the timespan for the time part of the date and time. Returns null if the date and time should not
        /// be set.
        /// </summary>
        public TimeSpan? SetTimeSpan
        {
            get { return this.setTimeSpan; }
        }

        /// <summary>
        /// Gets or sets whether the value should be converted to utc. 
        /// If it doesn't have an utc syntax it will be convrted to local time by ADSI
        /// </summary>
        public bool ConvertToUtc
        {
            get { return this.convertToUtc; }
            set { this.convertToUtc = value; }
        }

        private static void AddModificationPart(int value, char valueType, StringBuilder resultBuilder)
        {
            // Zero writes nothing, so the ToString output omits offsets that do nothing.
            if (value < 0)
            {
                resultBuilder.Append('-');
            }
            else if (value == 0)
            {
                return;
            }
            else
            {
                resultBuilder.Append('+');
            }
            resultBuilder.Append(Math.Abs(value).ToString(CultureInfo.InvariantCulture));
            resultBuilder.Append(valueType);
        }
    }
}
