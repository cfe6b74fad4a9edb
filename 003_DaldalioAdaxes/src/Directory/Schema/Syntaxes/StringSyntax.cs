/*
 * One string syntax class serves several SyntaxType values chosen at construction, and the stored
 * type selects the matching ADSI string type.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	class StringSyntax : StringBaseSyntax
	{
		readonly SyntaxType type;

		internal StringSyntax(SyntaxType type)
		{
			this.type = type;
		}

		public override SyntaxType Type { get { return type; } }

		/// <summary>
		/// Checks NumericString, PrintableString and CaseExactString in turn. Any other type, such
		/// as plain String, falls through to case-ignore.
		/// </summary>
		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			if (type == SyntaxType.NumericString)
			{
				return ADSTYPEENUM.ADSTYPE_NUMERIC_STRING;
			}
			if (type == SyntaxType.PrintableString)
			{
				return ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING;
			}
			if (type == SyntaxType.CaseExactString)
			{
				return ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING;
			}
			return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
		}
	}
}
