/*
 * Comparison operators for search criteria: positive matches, their negations, two range
 * comparisons, and a custom option.
 */
namespace Daldalio.Adaxes.Web.Search
{
    public enum SearchCondition
    {
        Equals,
        StartWith,
        EndsWith,
        Contains,
        IsEmpty,

        DoesNotEqual,
        DoesNotStartWith,
        DoesNotEndWith,
        DoesNotContain,
        IsNotEmpty,

        IsLessOrEqual,
        IsGreaterOrEqual,

        Custom
    }
}
