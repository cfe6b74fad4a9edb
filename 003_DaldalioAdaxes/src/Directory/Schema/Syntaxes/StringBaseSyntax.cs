/*
 * Shared base for string-valued syntaxes. Values pass to LDAP unchanged, come back through
 * LdapValueToString, and other input is converted with the caller's culture.
 */
using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	abstract class StringBaseSyntax : Syntax
	{
		public override object FromAny(object value, LocalizationContext context)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// Culture matters for non-string input; for example, 1.5 becomes "1,5" under a culture
			// that uses a comma as its decimal separator.
			return Convert.ToString(value, context.CultureInfo);
		}

		public override object ToLdap(object value)
		{
			return value;
		}

		public override object FromLdap(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			return LdapValueToString(value);
		}

		protected override string ToStringCore(object value, LocalizationContext context)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// Expects a string, as produced by FromAny or FromLdap; any other type throws
			// InvalidCastException.
			return (string) value;
		}
	}
}
