/*
 * Converts UTC date-time attributes between many input forms, LDAP time strings and local text.
 * The options bitmask chosen at construction decides whether LDAP values use the UTC-time or the
 * generalized-time format, and ToLdap and FromLdap both branch on that flag. Values going out to
 * text are shifted from UTC to the context's local time first.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   /// <summary>
   /// Represents a point in time, expressed in UTC.
   /// </summary>
   internal class DateTimeSyntax : Syntax
   {
      private int options;

      public DateTimeSyntax(int options)
      {
         this.options = options;
      }

      /// <summary>
      /// Gets the type of the syntax.
      /// </summary>
      /// <value>Syntax type.</value>
      public override SyntaxType Type => SyntaxType.DateTime;

      internal override int Options => options;

      /// <summary>
      /// Gets ADSI equivalent type.
      /// </summary>
      /// <returns>Corresponding ADSI type</returns>
      protected override ADSTYPEENUM GetAdsTypeEnum()
      {
         return ADSTYPEENUM.ADSTYPE_UTC_TIME;
      }
      
      public override object FromAny(object value, LocalizationContext context)
      {
	      if (value == null)
		      throw new ArgumentNullException("value");

	      // Date parsing is tried before the large-integer and numeric timestamp forms, so a value
	      // accepted by both parsers is taken as a date and converted to UTC by the context.
	      if (Syntax.TryParseDateTime(value, context.CultureInfo, out DateTime dateTime))
	      {
		      return context.ConverToUtcDateTime(dateTime);
	      }

	      if (value is IADsLargeInteger li)
	      {
		      // The never and unspecified markers map to null rather than a date; other values are
		      // read as Windows file times in UTC.
		      if (AdsLargeInteger.IsNever(li) || AdsLargeInteger.IsUnspecified(li))
			      return null;

		      return DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(li));
	      }

	      if (Syntax.TryParseTimestamp(value, context.CultureInfo, out long timestamp))
	      {
		      if (AdsLargeInteger.IsNever(timestamp) || AdsLargeInteger.IsUnspecified(timestamp))
			      return null;

		      return DateTime.FromFileTimeUtc(timestamp);
	      }

	      throw CreateCanNotConvertException(value.GetType(), typeof(DateTime));
      }

      public override object ToLdap(object value)
	   {
		   var dt = (DateTime)value;

		   // With options 1 the UtcTime bit is set and ToUtcTime is used; with 0 the
		   // generalized-time form is written.
		   return (options & OptionFlags.UtcTime) == 0
					? Transform.ToGeneralizedTime(dt)
					: Transform.ToUtcTime(dt);
	   }

	   public override object FromLdap(object value)
	   {
		   if (value == null)
			   throw new ArgumentNullException(nameof(value));

		   string sValue = LdapValueToString(value);

		   if ((options & OptionFlags.UtcTime) == 0)
		   {
			   // A value that fails to parse is returned as the original string, so callers may
			   // receive a string instead of a DateTime.
			   return Transform.TryParseGeneralizedTime(sValue, out DateTime dtValue)
					  ? (object)dtValue
					  : sValue;
		   }

		   return Transform.TryParseUtcTime(sValue, out DateTime utcValue)
				  ? (object)utcValue
				  : sValue;
	   }
		
	   protected override string ToStringCore(object value, LocalizationContext context)
      {
         if (value == null)
            throw new ArgumentNullException("value");

         var dateTime = (DateTime)value;

	      // Only Utc-kind values are shifted; Local and Unspecified values are formatted as they
	      // are.
	      if (dateTime.Kind == DateTimeKind.Utc)
		      dateTime = context.ConvertToLocalDateTime(dateTime);

         return dateTime.ToString(context.CultureInfo);
      }

      protected override string ToDisplayStringCore(object value, LocalizationContext context)
      {
         if (value == null)
            throw new ArgumentNullException("value");

         var dateTime = (DateTime)value;

	      if (dateTime.Kind == DateTimeKind.Utc)
		      dateTime = context.ConvertToLocalDateTime(dateTime);

         return dateTime.ToDisplayString(context.CultureInfo);
      }

      internal class OptionFlags
      {
	      public const int UtcTime = 0x00000001;
      }
   }
}
