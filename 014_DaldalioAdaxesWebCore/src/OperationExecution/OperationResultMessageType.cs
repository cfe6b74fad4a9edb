namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    /// <summary>
    /// No values are set explicitly, so the members are numbered 0 to 4 in declaration order.
    /// Reordering or inserting a member changes the numbers that anything storing or sending them
    /// as integers relies on.
    /// </summary>
    public enum OperationResultMessageType
    {
        /// <summary>
        /// Represents an error message.
        /// </summary>
        Error,

        /// <summary>
        /// Represents a warning message.
        /// </summary>
        Warning,

        /// <summary>
        /// Represents an informational message.
        /// </summary>
        Information,

        /// <summary>
        /// Represents a message about a triggered operation.
        /// </summary>
        TriggeredOperation,

        /// <summary>
        /// Operation requires the attached approval request to be approved.
        /// (The attachment must be provided on command execution).
        /// </summary>
        ApprovalRequired
    }
}
