/*
 * Attribute syntax for SIDs held as strings, tagged to ADSI as case-ignore strings. FromAny turns
 * a byte array into a Sid read from offset 0 and returns its string form. Every other non-null
 * value goes to the base string handling.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate", Justification = "Internal fields caching")]
	internal class SidSddlSyntax : StringBaseSyntax
	{
		public override SyntaxType Type
		{
			get { return SyntaxType.SidSddl; }
		}

		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			// The value travels to ADSI as a case-ignore string, not as a binary octet string.
			return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
		}

		public override object FromAny(object value, LocalizationContext context)
		{
			if(value == null)
			{
				// Null is rejected here, before the type test, instead of being passed on to the
				// base class.
				throw new ArgumentNullException(nameof(value));
			}

			var attrValue = value as byte[];
			if(attrValue != null)
			{
				var adsSid = new Sid(attrValue, 0);
				return adsSid.ToString();
			}

			// Values that are not byte arrays, such as SID strings, fall through to the base
			// string conversion.
			return base.FromAny(value, context);
		}
	}
}
