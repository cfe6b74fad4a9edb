/*
 * Converts DN-with-binary pairs. FromAny turns ADSI objects, parsed pairs and strings into the
 * ADSI interface, and LDAP carries the pair's string form. Reading from LDAP yields the parsed
 * DNWithBinary type rather than the ADSI wrapper.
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
	/// Represents a "distinguished name" + HEX string pair syntax.
	/// </summary>
	internal class DNWithBinarySyntax : Syntax
	{
		public override SyntaxType Type => SyntaxType.DNWithBinary;

		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY;
		}

		public override object FromAny(object value, LocalizationContext context)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			if (value is IADsDNWithBinary)
				return (IADsDNWithBinary)value;

			if (value is DNWithBinary)
				return new AdsDNWithBinary((DNWithBinary) value);

			if (value is string)
				return new AdsDNWithBinary((string) value);

			// Any other type, including numbers and byte arrays, throws a conversion exception.
			throw CreateCanNotConvertException(value.GetType(),
				typeof (IADsDNWithBinary));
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

			return new DNWithBinary(LdapValueToString(value));
		}

		protected override string ToStringCore(object value, LocalizationContext context)
		{
			IADsDNWithBinary pair = (IADsDNWithBinary)FromAny(value, context);

			// Interface implementations not created here are rewrapped, so the text always comes
			// from AdsDNWithBinary.ToString.
			return (pair as AdsDNWithBinary ?? new AdsDNWithBinary(pair)).ToString();
		}
	}
}
