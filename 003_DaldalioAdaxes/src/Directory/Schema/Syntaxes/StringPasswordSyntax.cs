/*
 * Password strings are stored as case-ignore strings, and their display form is a fixed mask
 * whatever the value; the other conversions are inherited from StringBaseSyntax.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	class StringPasswordSyntax: StringBaseSyntax
	{
		public override SyntaxType Type { get { return SyntaxType.StringPassword; } }

		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			 return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
		}

		protected override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			return "******";
		}
	}
}
