/*
 * Converts boolean attribute values: LDAP stores them as upper-case TRUE or FALSE, programmatic
 * text uses bool.ToString, and display text comes from localized resources.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   internal class BooleanSyntax : Syntax
   {
      public override SyntaxType Type => SyntaxType.Boolean;

		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_BOOLEAN;
		}

		public override object FromAny(object value, LocalizationContext context)
      {
         if (value == null)
            throw new ArgumentNullException("value");

         // Convert.ToBoolean accepts booleans, numbers (non-zero is true) and the strings
         // True/False in any case; other input throws FormatException or InvalidCastException.
         return Convert.ToBoolean(value, context.CultureInfo);
      }

      public override object ToLdap(object value)
      {
         return (bool)value ? "TRUE" : "FALSE";
      }

      public override object FromLdap(object value)
      {
         if (value == null)
            throw new ArgumentNullException("value");

         // bool.Parse ignores case, so it reads back the upper-case form that ToLdap writes.
         return bool.Parse(LdapValueToString(value));
      }
		
      protected override string ToStringCore(object value, LocalizationContext context)
      {
         if (value == null)
            throw new ArgumentNullException("value");

         return value.ToString();
      }

      protected override string ToDisplayStringCore(object value, LocalizationContext context)
      {
         if (value == null)
            throw new ArgumentNullException("value");

         bool boolValue = (bool)value;

         return context.GetString(boolValue ? InjectableResourceId.True : InjectableResourceId.False);
      }
   }
}
