namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    /// <summary>
    /// Criteria logical operator
    /// </summary>
    public enum LogicalOperator
    {
        /// <summary>
        /// And operator
        /// </summary>
        And = 0,
        /// <summary>
        /// Or operator
        /// </summary>
        Or = 1
    }
}
