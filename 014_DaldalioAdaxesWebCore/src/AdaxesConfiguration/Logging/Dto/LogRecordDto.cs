using System;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;

/// <summary>
/// Represents stored information about an operation that was executed.
/// </summary>
public class LogRecordDto
{
    /// <summary>
    /// Gets or sets the result code of the operation.
    /// </summary>
    public OperationResultType ResultType { get; set; }

    /// <summary>
    /// Gets or sets the human-readable description of the operation.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the XML-formatted description of the operation.
    /// </summary>
    public string DescriptionXml { get; set; }

    /// <summary>
    /// Gets or sets information about the object that initiated the operation.
    /// </summary>
    public LogRecordObjectDto Initiator { get; set; }

    /// <summary>
    /// Gets or sets the name of the host, where the operation was initiated.
    /// </summary>
    public string InitiatorHost { get; set; }

    /// <summary>
    /// Gets or sets the start time of the operation.
    /// </summary>
    public DateTime StartTime { get; set; }

    /// <summary>
    /// Gets or sets the completion time of the operation.
    /// </summary>
    public DateTime CompleteTime { get; set; }

    /// <summary>
    /// Gets or sets the object the operation acted upon.
    /// </summary>
    public LogRecordObjectDto Object { get; set; }

    /// <summary>
    /// Gets the name of the component managing the operation, that generated the log record.
    /// </summary>
    public string Sender { get; set; }

    /// <summary>
    /// Gets or sets the collection of the operation type names associated with the log record.
    /// </summary>
    public string[] OperationTypeNames { get; set; }

    /// <summary>
    /// Gets or sets the reason of the operation.
    /// </summary>
    public OperationReasonDto OperationReason { get; set; }

    /// <summary>
    /// Gets or sets the executed operation log.
    /// </summary>
    public OperationResultMessageDto[] ExecutionLog { get; set; }
}
