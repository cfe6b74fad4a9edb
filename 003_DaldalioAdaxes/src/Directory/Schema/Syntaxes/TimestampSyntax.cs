/*
 * Presents 64-bit large-integer attributes as points in time, reading the integer as a UTC file
 * time. Input is parsed first as a raw number and then as a date. Output handles the never and
 * unspecified sentinels before converting to the context's local time.
 */
using System;
using System.Collections;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	class TimestampSyntax: Int64Syntax
	{
		public override SyntaxType Type { get { return SyntaxType.Timestamp; } }

		public override IComparer ValueComparer
		{
			get { return AdsLargeIntegerComparer.InstanceTimestamp; }
		}

		/// <summary>
		/// A numeric parse takes priority over a date parse. A parsed date is converted to UTC by
		/// the context and stored as a file time; for example, 1970-01-01 00:00 UTC becomes
		/// 116444736000000000.
		/// </summary>
		protected override IADsLargeInteger FromOtherNonInt64Type(object value, LocalizationContext context)
		{
			long longValue;
			if (TryParseTimestamp(value, context.CultureInfo, out longValue))
			{
				return new AdsLargeInteger(longValue);
			}
			DateTime dateTime;
			if (TryParseDateTime(value, context.CultureInfo, out dateTime))
			{
				return new AdsLargeInteger(context.ConverToUtcDateTime(dateTime).ToFileTimeUtc());
			}
			throw CreateCanNotConvertException(value.GetType(), typeof(IADsLargeInteger));
		}

		/// <summary>
		/// Sentinel values return fixed strings before any date conversion. FromFileTimeUtc throws
		/// ArgumentOutOfRangeException, which is an ArgumentException, for negative or too-large
		/// values; those values fall back to the inherited numeric text.
		/// </summary>
		protected override string ToString(IADsLargeInteger value, LocalizationContext context)
		{
			if (AdsLargeInteger.IsNever(value))
			{
				return NeverString;
			}
			if (AdsLargeInteger.IsUnspecified(value))
			{
				return UnspecifiedString;
			}
			try
			{
				DateTime utcDateTime = DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(value));
				DateTime localDateTime = context.ConvertToLocalDateTime(utcDateTime);
				return localDateTime.ToString(context.CultureInfo);
			}
			catch (ArgumentException)
 			{
  				return base.ToString(value, context);
 			}
		}

		/// <summary>
		/// Follows the same path as ToString but uses the context's localized strings and
		/// ToDisplayString. The cast throws InvalidCastException if value is not an
		/// IADsLargeInteger.
		/// </summary>
		protected override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			IADsLargeInteger lValue = (IADsLargeInteger)value;
			if (AdsLargeInteger.IsNever(lValue))
			{
				return context.GetString(InjectableResourceId.Never);
			}
			if (AdsLargeInteger.IsUnspecified(lValue))
			{
				return context.GetString(InjectableResourceId.Unspecified);
			}
			try
			{
				DateTime utcDateTime = DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(lValue));
				return context.ConvertToLocalDateTime(utcDateTime).ToDisplayString(context.CultureInfo);
			}
			catch (ArgumentException)
			{
				return base.ToDisplayStringCore(value, context);
			}
		}
	}
}
