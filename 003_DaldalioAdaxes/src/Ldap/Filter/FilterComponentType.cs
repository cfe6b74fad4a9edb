using System.Linq;

namespace Daldalio.Adaxes.Ldap.Filter
{
	/// <summary>
	/// Represents a type of LDAP filter condition.
	/// </summary>
	public enum FilterComponentType
	{
		/// <summary>
		/// The type of a composite condition that joins other conditions with the 'and' operator.
		/// </summary>
		And,
		/// <summary>
		/// The type of a composite condition that joins other conditions with the 'or' operator.
		/// </summary>
		Or,
		/// <summary>
		/// The type of a unary condition that inverts the sub-condition.
		/// </summary>
		Not,
		/// <summary>
		/// The atomic condition for matching a property's value against a given assertion value.
		/// </summary>
		Match
	}

	/// <summary>
	/// Specifies the matching used to compare attributes to their assertion values.
	/// </summary>
	public enum MatchingType
	{
		/// <summary>
		/// Determines whether the values are equal.
		/// </summary>
		EqualityMatch,
		/// <summary>
		/// Determines whether the values conform to an ordering rule and whether the attribute value is greater than
		/// or equal to the assertion value specified in the match filter.
		/// </summary>
		GreaterOrEqual,
		/// <summary>
		/// Determines whether the values conform to an ordering rule and whether the attribute value is less than
		/// or equal to the assertion value specified in the match filter.
		/// </summary>
		LessOrEqual,
		/// <summary>
		/// Determines whether the values identify objects that are similar to the assertion value.
		/// </summary>
		ApproximateMatch,
		/// <summary>
		/// Determines whether the values from a structured syntax match portions defined in the assertion value.
		/// </summary>
		ExtensibleMatch,
		/// <summary>
		/// Determines whether the values match parts of the assertion value. With this match, star (*) characters
		/// represent zero or more characters in the attribute value. Each star character in the attribute value
		/// represents any zero or more characters. For example, if the substring search filter is chr*ian*, then any
		/// attribute value that starts with the chr prefix, has the substring ian somewhere in the middle and also with
		/// a suffix string, is considered a match.
		/// </summary>
		Substring,
		/// <summary>
		/// Determines whether the attribute has any values. All values in Active Directory, including empty type values,
		/// are considered present.
		/// </summary>
		Present
	}
}
