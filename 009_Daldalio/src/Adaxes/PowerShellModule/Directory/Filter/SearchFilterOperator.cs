namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// Describes search filter operators.
/// </summary>
enum SearchFilterOperator
{
    /// <summary>
    /// Equal.
    /// </summary>
    Eq,

    /// <summary>
    /// Less than or equal.
    /// </summary>
    Le,

    /// <summary>
    /// Greater than or equal.
    /// </summary>
    Ge,

    /// <summary>
    /// Less than.
    /// </summary>
    Lt,

    /// <summary>
    /// Greater than.
    /// </summary>
    Gt,

    /// <summary>
    /// Approximately equal.
    /// </summary>
    Approx,

    /// <summary>
    /// Recursive match.
    /// </summary>
    RecursiveMatch,
    
    /// <summary>
    /// Unlike the operators above, these have explicit names only. Not, And and Or combine other
    /// filter terms instead of comparing a property with a value.
    /// </summary>
    Ne, Band, Bor, Like, NotLike, Not, And, Or
}
