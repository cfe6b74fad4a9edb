using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Formats the values of value references for a template that is an LDAP filter
	/// (ADM_VALUETARGET_SEARCHFILTER): each value is written in the filter form of its property's
	/// syntax, so the characters that have a meaning in a filter are escaped.
	/// </summary>
	internal class LdapFilterPropertyValueFormatter : PropertyValueFormatter
	{
		public static readonly LdapFilterPropertyValueFormatter Instance = new LdapFilterPropertyValueFormatter();

		public override string ConvertToString(string propertyName, object val, IPropertySyntaxDetector syntaxDetector)
		{
			ExceptionHelper.ThrowIfNull(syntaxDetector, "syntaxDetector");

			Syntax syntax = syntaxDetector.DetectSyntax(propertyName);
			if (val is null)
			{
				return syntax.ToLdapFilter(null, EscapeLdapFilterOptions.None);
			}

			// The value is first brought to the property's syntax, so that ToLdapFilter gets the
			// type it expects.
			val = syntax.FromAny(val, LocalizationContext.Current);
			return syntax.ToLdapFilter(val, EscapeLdapFilterOptions.None);
		}
	}
}
