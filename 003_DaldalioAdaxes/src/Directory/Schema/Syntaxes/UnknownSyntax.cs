/*
 * Fallback syntax that passes values through unchanged when reading. When writing or producing
 * strings, it finds a syntax from the value's runtime type and delegates to it if one is found;
 * otherwise it calls ToString on the value.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	internal class UnknownSyntax : Syntax
	{
		public override SyntaxType Type
		{
			get
			{
				return SyntaxType.Unknown;
			}
		}


		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_UNKNOWN;
		}


		public override object FromAny(object value, LocalizationContext context)
		{
			return value;
		}


		public override object ToLdap(object value)
		{
			if (value == null)
			{
				return value;
			}

			// The syntax is looked up from the value itself. The Unknown check prevents delegating
			// back into this class, which would recurse without end.
			Syntax syntax = Syntax.GetSyntaxForValue(value, false);
			if (syntax.Type != SyntaxType.Unknown)
			{
				return syntax.ToLdap(value);
			}

			return value.ToString();
		}


		public override object FromLdap(object value)
		{
			return value;
		}


		protected override String ToStringCore(object value, LocalizationContext context)
		{
			Syntax syntax = Syntax.GetSyntaxForValue(value, false);
			if (syntax.Type != SyntaxType.Unknown)
			{
				return syntax.ToString(value, context);
			}

			return value.ToString();
		}


		protected override String ToDisplayStringCore(object value, LocalizationContext context)
		{
			Syntax syntax = Syntax.GetSyntaxForValue(value, false);
			if (syntax.Type != SyntaxType.Unknown)
			{
				return syntax.ToDisplayString(value, context);
			}

			return value.ToString();
		}
	}
}
