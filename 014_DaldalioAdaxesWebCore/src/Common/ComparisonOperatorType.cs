/*
 * Comparison operators; each plain form is paired with its negation, except LessOrEqual and
 * GreaterOrEqual.
 */
namespace Daldalio.Adaxes.Web.Core.Common
{
	public enum ComparisonOperatorType
	{
		Equal,
		NotEqual,
		StartWith,
		NotStartWith,
		EndWith,
		NotEndWith,
		Empty,
		NotEmpty,
		Contain,
		NotContain,
		MatchRegexp,
		NotMatchRegexp,
		LessOrEqual,
		GreaterOrEqual
	}
}
