/*
 * Converts DN-with-string pairs the same way as the binary variant. FromAny turns input into the
 * ADSI interface, LDAP uses the pair's string form, and FromLdap parses into DNWithString.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	/// <summary>
	/// Represents a "distinguished name" + string pair syntax.
	/// </summary>
	internal class DNWithStringSyntax : Syntax
	{
      public override SyntaxType Type => SyntaxType.DNWithString;

	   protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_DN_WITH_STRING;
		}

		public override object FromAny(object value, LocalizationContext context)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			if (value is IADsDNWithString)
				return (IADsDNWithString)value;

			if (value is DNWithString)
				return new AdsDNWithString((DNWithString) value);

			// A string is handed to the AdsDNWithString constructor for parsing; types that are
			// not pairs fall through to the conversion exception.
			if (value is string)
				return new AdsDNWithString((string) value);

			throw CreateCanNotConvertException(value.GetType(), 
				typeof (IADsDNWithString));
		}

		public override object ToLdap(object value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			return value.ToString();
		}

		public override object FromLdap(object value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			return new DNWithString(LdapValueToString(value));
		}

		protected override string ToStringCore(object value, LocalizationContext context)
		{
			// Unlike the binary variant, an incoming IADsDNWithString is not rewrapped, so its own
			// ToString decides the text.
			return FromAny(value, context).ToString();
		}
	}
}
